using System;
using System.Configuration;
using System.Windows.Forms;

namespace CardOnFileProcessor
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application. The gateway credentials come from the
        /// appSettings APK, ClientId and Secret.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new CardOnFileProcessor(ConfigurationManager.AppSettings["APK"],
                ConfigurationManager.AppSettings["ClientId"], ConfigurationManager.AppSettings["Secret"]));
        }
    }
}
