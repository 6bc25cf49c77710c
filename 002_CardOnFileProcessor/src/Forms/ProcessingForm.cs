using System.Windows.Forms;

namespace CardOnFileProcessor.Forms
{
    /// <summary>
    /// Shown while the rows of the file are sent to the gateway.
    /// </summary>
    public partial class ProcessingForm : Form
    {
        public ProcessingForm()
        {
            InitializeComponent();
        }
    }
}
