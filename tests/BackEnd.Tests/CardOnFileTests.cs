/*
 * Drives the card-on-file window end to end. Each test starts the program on its own STA thread
 * through RunningProgram and feeds it CSV files written to the temp folder. It clicks buttons and
 * answers file dialogs from the test thread, then reads grids and labels back through Invoke.
 * Click posts the click and returns at once, so a handler that opens a modal dialog does not block
 * the test. AnswerFileDialog, a WaitFor on some visible state, or Settle then holds the test until
 * the UI thread has caught up. Disposing a RunningProgram clicks Exit and waits for the program's
 * thread to end.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CardOnFileProcessor.Logic.Token;
using CardOnFileProcessor.Objects.CardOnFile;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// Runs the program on a UI thread of its own, as Program.Main does, and works its window the
    /// way a user would: buttons clicked, modal file dialogs answered by typing a name.
    /// </summary>
    public sealed class RunningProgram : IDisposable
    {
        /// <summary>
        /// The thread that runs the program's message loop; Exit joins it, and the program is over
        /// once it ends.
        /// </summary>
        readonly Thread _thread;
        /// <summary>
        /// Found once in the constructor, and the target of every Invoke made from the test thread.
        /// </summary>
        public Form Window { get; private set; }

        public RunningProgram(Func<Form> makeForm = null)
        {
            // Running the entry point or Application.Run on this thread makes it the UI thread,
            // which leaves the caller of the constructor free to drive the window.
            _thread = new Thread(() =>
            {
                // With no factory, the assembly's entry point runs with no arguments. A factory
                // lets a test build the window itself, for example with other credentials.
                if (makeForm == null)
                    typeof(global::CardOnFileProcessor.CardOnFileProcessor).Assembly.EntryPoint.Invoke(null, null);
                else
                    Application.Run(makeForm());
            });
            // Windows Forms and its dialogs need a single-threaded apartment, and the apartment
            // state has to be set before Start.
            _thread.SetApartmentState(ApartmentState.STA);
            _thread.Start();
            // The window only counts once it is visible, so the constructor returns only after
            // Main or Application.Run has shown it.
            Window = WaitFor(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is global::CardOnFileProcessor.CardOnFileProcessor && f.Visible));
        }

        /// <summary>
        /// Polls find up to 600 times with 50 ms between tries, about 30 seconds, and returns the
        /// first non-null result. Callers wait on a condition by returning a non-null string for
        /// true and null for false.
        /// </summary>
        public static T WaitFor<T>(Func<T> find) where T : class
        {
            for (int i = 0; i < 600; i++)
            {
                T found = find();
                if (found != null) return found;
                Thread.Sleep(50);
            }
            throw new TimeoutException();
        }

        /// <summary>
        /// Invoke runs read on the window's thread and blocks until it returns. Called from the UI
        /// thread itself, it runs the delegate at once, which is why Control can be used inside
        /// other Ui calls.
        /// </summary>
        public T Ui<T>(Func<T> read) { return (T)Window.Invoke(read); }

        /// <summary>
        /// Find searches child controls at every depth by name. With no match, the [0] throws, so a
        /// misspelt control name fails the test at once instead of timing out.
        /// </summary>
        public T Control<T>(string name) where T : Control { return Ui(() => (T)Window.Controls.Find(name, true)[0]); }

        /// <summary>Clicks a button once it can take the click (the window is enabled again after a dialog).</summary>
        public void Click(string button)
        {
            // CanSelect is false while the button or any parent is disabled or hidden, so this
            // wait also covers a window that is disabled behind a modal dialog.
            WaitFor(() => Ui(() => Control<Button>(button).CanSelect) ? "" : null);
            // BeginInvoke only posts the click. A handler that opens a modal dialog would keep an
            // Invoke from returning, and the test could then never answer the dialog.
            Window.BeginInvoke((Action)(() => Control<Button>(button).PerformClick()));
        }

        /// <summary>Waits for the modal file dialog, types the file name into it and confirms.</summary>
        public void AnswerFileDialog(string path)
        {
            // Any other visible form is taken for the dialog, except a ProcessingForm, which is
            // excluded so that it is never mistaken for the dialog.
            Form dialog = WaitFor(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != Window && f.Visible && !(f is global::CardOnFileProcessor.Forms.ProcessingForm)));
            dialog.Invoke((Action)(() =>
            {
                // All lists the dialog and every nested control, so the search also reaches boxes
                // placed inside panels.
                var controls = All(dialog).ToList();
                // The file name box is the one editable plain combo box of the dialog.
                controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                // The confirming button is found by its caption, so only a dialog whose button
                // reads Open or Save can be answered.
                controls.OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
            }));
        }

        /// <summary>Waits until the window is back after a click and its handler is done.</summary>
        public void Settle() { WaitFor(() => Ui(() => Window.Visible) ? "" : null); Ui(() => 0); }

        /// <summary>
        /// Walks depth-first, root first and each parent before its children, with SelectMany
        /// recursing through All for every child.
        /// </summary>
        static System.Collections.Generic.IEnumerable<Control> All(Control c) { return new[] { c }.Concat(c.Controls.Cast<Control>().SelectMany(All)); }

        /// <summary>Clicks Exit; true once the window is closed and Program.Main has returned.</summary>
        public bool Exit()
        {
            // A thread that has already ended is not clicked again, and Join then returns true at
            // once. So a second Exit, as when Dispose follows a test's own Exit, returns true
            // without a click.
            if (_thread.IsAlive) Click("btnExit");
            // Returns false if the program has not ended within 20 seconds.
            return _thread.Join(20000);
        }

        /// <summary>
        /// The result is dropped, so a program that will not close does not fail the test here.
        /// </summary>
        public void Dispose() { Exit(); }
    }

    public class CardOnFileTests
    {
        const string Header = "UniqueId,FirstName,LastName,CardNumber,ExpirationMonth,ExpirationYear,ProfileId";

        /// <summary>
        /// Writes Header and the given rows to a new temp file named by a GUID, so no two tests
        /// share a file, and returns its path.
        /// </summary>
        internal static string Csv(params string[] rows)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllLines(path, new[] { Header }.Concat(rows));
            return path;
        }

        /// <summary>
        /// The file must hold at least one data row, or the row wait below runs out after about 30
        /// seconds. When the grid still holds rows from an earlier upload, that wait passes at once
        /// and only Settle holds the test back.
        /// </summary>
        internal static void Upload(RunningProgram program, string csv)
        {
            program.Click("UploadFile");
            program.AnswerFileDialog(csv);
            RunningProgram.WaitFor(() => program.Ui(() => program.Control<DataGridView>("dgUploadFile").RowCount > 0) ? "" : null);
            program.Settle();
        }

        /// <summary>
        /// Gives one flag per grid row, in order. Color's == compares how a color was made as well
        /// as its value, so only a back color set to the named Color.Red reads true.
        /// </summary>
        static bool[] RedRows(RunningProgram program, string grid)
        {
            return program.Ui(() => program.Control<DataGridView>(grid).Rows.Cast<DataGridViewRow>().Select(r => r.DefaultCellStyle.BackColor == Color.Red).ToArray());
        }

        [Fact]
        public void UploadFileMarksBadRowsAndHidesProcessFile()
        {
            using (var program = new RunningProgram())
            {
                // Row 1 is valid. Rows 2 to 5 each break one field: a letter in the card number,
                // an empty card number, a three-digit month and a five-digit year.
                Upload(program, Csv("1,Ann,Lee,4111111111111111,3,2030,P1", "2,Bob,Ray,41111X1111111111,3,2030,P2",
                    "3,Cy,Day,,3,2030,P3", "4,Di,Fox,4111111111111111,123,2030,P4", "5,Ed,Gil,4111111111111111,3,20301,P5"));
                Assert.Equal(new[] { false, true, true, true, true }, RedRows(program, "dgUploadFile"));
                Assert.Equal("Correct the errors highlighted above before sending the data.", program.Control<Label>("lblWarning").Text);
                Assert.False(program.Ui(() => program.Control<Button>("btnProcessFile").Visible));

                // A two-digit year is accepted, so a fresh upload of only good rows clears the
                // warning and brings Process File back.
                Upload(program, Csv("1,Ann,Lee,4111111111111111,3,2030,P1", "2,Bob,Ray,5500000000000004,12,30,P2"));
                Assert.Equal(new[] { false, false }, RedRows(program, "dgUploadFile"));
                Assert.Equal("", program.Control<Label>("lblWarning").Text);
                Assert.True(program.Ui(() => program.Control<Button>("btnProcessFile").Visible));
            }
        }

        [Fact]
        public void ClearEmptiesGridsAndLabelsAndExitCloses()
        {
            using (var program = new RunningProgram())
            {
                Upload(program, Csv("1,Ann,Lee,4111111111111111,3,2030,P1"));
                Assert.StartsWith("Process file: ", program.Control<Label>("lblFileProcess").Text);

                program.Click("btnClear");
                program.Settle();
                Assert.Equal(0, program.Ui(() => program.Control<DataGridView>("dgUploadFile").RowCount));
                Assert.Equal("", program.Control<Label>("lblFileProcess").Text);
                Assert.False(program.Ui(() => program.Control<Button>("btnProcessFile").Visible));

                // Exit returns true only once the program's thread has ended, which shows that
                // Exit closes the window and ends the program.
                Assert.True(program.Exit());
            }
        }

        /// <summary>
        /// Save File becoming visible is taken as the end of processing. Each result row is read as
        /// its token and status text, and every such cell must hold a value because ToString is
        /// called on it.
        /// </summary>
        static string[][] ProcessFile(RunningProgram program, string csv)
        {
            Upload(program, csv);
            program.Click("btnProcessFile");
            RunningProgram.WaitFor(() => program.Ui(() => program.Control<Button>("btnSaveFile").Visible) ? "" : null);
            return program.Ui(() => program.Control<DataGridView>("dgResult").Rows.Cast<DataGridViewRow>()
                .Select(r => new[] { r.Cells["CardOnFileToken"].Value.ToString(), r.Cells["Status"].Value.ToString() }).ToArray());
        }

        [Fact]
        public void ProcessFileGetsOneTokenPerCardAndMarksRefusedCards()
        {
            using (var program = new RunningProgram())
            {
                // A one-digit year passes the upload checks and is refused by the gateway, not the run.
                var rows = ProcessFile(program, Csv("1,Ann,Lee,4111111111111111,3,2030,P1", "2,Bob,Ray,4111111111111112,3,2030,P2",
                    "3,Cy,Day,5500000000000004,12,30,P3", "4,Di,Fox,4111111111111111,11,2031,P4", "5,Ed,Gil,5500000000000004,12,7,P5"));

                // Row 2's card number differs from row 1's only in its last digit and is refused
                // for its check digit. Row 5 carries the one-digit year.
                Assert.Equal(new[] { "Processed", "Invalid Card Information", "Processed", "Processed", "Invalid Card Information" }, rows.Select(r => r[1]));
                Assert.Equal(new[] { false, true, false, false, true }, RedRows(program, "dgResult"));
                // A token is 32 upper-case hex digits. Rows 1 and 4 share a card number with
                // different expiry dates and get the same token. Row 3 has another card and gets
                // another token, and a refused row gets an empty token.
                Assert.Matches("^[0-9A-F]{32}$", rows[0][0]);
                Assert.Equal(rows[0][0], rows[3][0]);
                Assert.NotEqual(rows[0][0], rows[2][0]);
                Assert.Equal("", rows[1][0]);
                Assert.StartsWith("Processed file: ", program.Control<Label>("lblFileProcess").Text);
            }

            // The gateway's reason for a refused card comes back in the response.
            var settings = ConfigurationManager.AppSettings;
            // The gateway is called here directly, with the credentials from the test's app
            // settings and outside any running program.
            string token = new GetTokenOperation().GetToken("D", "3", 4, settings["ClientId"], settings["Secret"]).AccessToken;
            var refused = new GetCardOnFileOperation().GetCardOnFile(new CreateTokenRequest { APK = settings["APK"], Environment = "3", EnvironmentType = "D",
                manual_card_data = new ManualCardData { CardNumber = "4111111111111112", ExpirationMonth = 3, ExpirationYear = 30 } }, "Bearer " + token);
            Assert.Contains("CardNumber fails the check digit", refused.ResponseText);
        }

        [Fact]
        public void ProcessFileWithRefusedCredentialsOrAMissingFileSendsNoRow()
        {
            var settings = ConfigurationManager.AppSettings;
            // The factory builds the window with the configured APK and client id but a wrong
            // secret, so the request made with them is refused.
            using (var program = new RunningProgram(() => new global::CardOnFileProcessor.CardOnFileProcessor(settings["APK"], settings["ClientId"], "not-the-secret")))
            {
                Upload(program, Csv("1,Ann,Lee,4111111111111111,3,2030,P1"));
                program.Click("btnProcessFile");
                program.Settle();
                Assert.Equal("Bad credentials!!", program.Control<Label>("lblWarning").Text);
                Assert.Equal(0, program.Ui(() => program.Control<DataGridView>("dgResult").RowCount));
                Assert.False(program.Ui(() => program.Control<Button>("btnSaveFile").Visible));
                // No processing form may be left open once the handler gives up.
                Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f is global::CardOnFileProcessor.Forms.ProcessingForm);
            }

            // A file gone before Process File: the window comes back with the reason.
            using (var program = new RunningProgram())
            {
                string csv = Csv("1,Ann,Lee,4111111111111111,3,2030,P1");
                Upload(program, csv);
                // Deleting the file between upload and processing makes Process File fail to read
                // it.
                File.Delete(csv);
                program.Click("btnProcessFile");
                program.Settle();
                Assert.Contains(Path.GetFileName(csv), program.Control<Label>("lblWarning").Text);
                Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f is global::CardOnFileProcessor.Forms.ProcessingForm);
            }
        }

        [Fact]
        public void SaveFileWritesTheResultGridAsCsv()
        {
            using (var program = new RunningProgram())
            {
                var rows = ProcessFile(program, Csv("1,Ann,Lee,4111111111111111,3,2030,P1", "2,Bob,Ray,4111111111111112,3,2030,P2"));
                // A new temp path that does not exist yet, so the wait below ends only once the
                // program has written the file.
                string saved = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
                program.Click("btnSaveFile");
                program.AnswerFileDialog(saved);
                // The file may appear before it is fully written. The empty Invoke that follows
                // can only run once the UI thread is free after the save handler, and the lines
                // are read afresh for the assertion.
                RunningProgram.WaitFor(() => File.Exists(saved) ? File.ReadAllLines(saved) : null);
                program.Ui(() => 0);

                // Every line, header included, ends in a comma. A refused row leaves its token
                // column empty, which gives two commas in a row.
                Assert.Equal(new[] { Header + ",CardOnFileToken,Status,", "1,Ann,Lee,4111111111111111,3,2030,P1," + rows[0][0] + ",Processed,",
                    "2,Bob,Ray,4111111111111112,3,2030,P2,,Invalid Card Information," }, File.ReadAllLines(saved));
            }
        }
    }
}
