/*
 * Loads a CSV or Excel sheet of card rows into the upload grid, marks rows whose card number,
 * expiration month or expiration year fail format checks, and, once no row is marked, sends each
 * row to a token service and shows the replies in a result grid that can be saved as
 * comma-separated text. The buttons drive the flow in order. Upload fills dgUploadFile, and its
 * binding handler decides whether Process is shown. Process parses the API key, gets a bearer
 * token, reads the file again and calls GetCardOnFile. Save writes dgResult out. The credentials,
 * the key's parts, the uploaded file's path and one shared request object are kept in static
 * fields.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using CardOnFileProcessor.Forms;
using CardOnFileProcessor.Logic.Token;
using CardOnFileProcessor.Objects.CardOnFile;
using CardOnFileProcessor.Objects.Token;
using Newtonsoft.Json;

namespace CardOnFileProcessor
{
    public partial class CardOnFileProcessor : Form
    {
        /// <summary>
        /// Set by ValidateApk on each Process click and then read by GetToken and GetCardOnFile;
        /// _apk, _clientId and _secret come only from the three-argument constructor.
        /// </summary>
        private static int? _productId = null;
        private static string _environment = null;
        private static string _environmentType = null;
        private static string _apk = null;
        private static string _clientId = null;
        private static string _secret = null;

        /// <summary>
        /// Set on each successful upload. GetCardOnFile reads the file again from filelocation and
        /// picks its reader from filename's extension, so both must still hold the uploaded file
        /// when Process is clicked.
        /// </summary>
        private static string filelocation = null;
        private static string filename = null;

        /// <summary>
        /// One request object is shared by every row; GetCardOnFile gives it a new manual_card_data
        /// before each row's call.
        /// </summary>
        private static CreateTokenRequest _cardOnFileRequest = new CreateTokenRequest();

        public CardOnFileProcessor()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The values go into static fields, so every instance of the form shares them, and the
        /// parameterless constructor leaves whatever an earlier instance stored.
        /// </summary>
        public CardOnFileProcessor(string apk,string clientId, string secret)
        {
            InitializeComponent();
            _apk = apk;
            _clientId = clientId;
            _secret = secret;
        }               

        private void UploadFile_Click(object sender, EventArgs e)
        {
            // Clearing first hides Process, Save and the result grid, so each new upload starts
            // validation again from nothing.
            ClearForm();

            dgUploadFile.Visible = true;

            DataTable dtable = new DataTable();

            OpenFileDialog fileBrowserDialog = new OpenFileDialog();
            fileBrowserDialog.InitialDirectory = "C:\\";
            fileBrowserDialog.Title = "Locate File to Process";
            fileBrowserDialog.CheckFileExists = true;
            fileBrowserDialog.CheckPathExists = true;
            fileBrowserDialog.DefaultExt = "csv";
            fileBrowserDialog.Filter = "Process files (*.csv)|*.csv;";
            fileBrowserDialog.FilterIndex = 2;
            fileBrowserDialog.RestoreDirectory = true;
            fileBrowserDialog.ReadOnlyChecked = true;
            fileBrowserDialog.ShowReadOnly = true;

            // On cancel nothing is loaded, and the grid stays empty because ClearForm has already
            // unbound it.
            if(fileBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                dgUploadFile.DataSource = null;

                 filelocation = fileBrowserDialog.FileName;
                 filename = fileBrowserDialog.SafeFileName;

                lblFileProcess.Text = "Process file: " + fileBrowserDialog.SafeFileName;

                // The extension after the last dot is compared in lower case, so "Cards.CSV" gives
                // "csv". A file with any other extension is named in the label but not loaded.
                if (GetFileType(fileBrowserDialog.SafeFileName).ToLower() == "csv")
                {
                    dtable = GetDataTableFromCSVFile(fileBrowserDialog.FileName);
                    dgUploadFile.DataSource = dtable;
                }
                else if (GetFileType(fileBrowserDialog.SafeFileName).ToLower() == "xls" ||
                    GetFileType(fileBrowserDialog.SafeFileName).ToLower() == "xlsx")
                {
                    dtable = GetDataTableFromExcelFile(fileBrowserDialog.FileName);
                    dgUploadFile.DataSource = dtable;
                } 
            }            
        }
        
        /// <summary>
        /// Runs after each binding of dgUploadFile. It first shows Process as if every row were
        /// valid, then hides it again when any row fails a check, so one bad row keeps the whole
        /// file from being sent.
        /// </summary>
        private void dgUploadFile_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            long number;
            int numberInt;

            if(e.ListChangedType != ListChangedType.ItemDeleted)
            {
                btnProcessFile.Visible = true;
                dgResult.Visible = true;
                lblWarning.Text = String.Empty;
                DataGridViewCellStyle cellStyle = dgUploadFile.DefaultCellStyle.Clone();
                cellStyle.BackColor = Color.Red;
                cellStyle.ForeColor = Color.Yellow;
                cellStyle.Font = new Font("Bold Ariel", 8, System.Drawing.FontStyle.Bold);

                // Columns 3, 4 and 5 hold card number, month and year, so each row needs at least
                // six cells. Checks stop at the first failure. Card "4111111111111111", month "7",
                // year "2027" passes all of them: 16 characters that parse as Int64, 1 character
                // that parses as Int32, 4 characters that parse as Int32. A 20-digit card fails
                // the length check, and a 19-digit card above Int64's maximum fails the parse.
                foreach(DataGridViewRow row in dgUploadFile.Rows)
                {
                    //if credit card number, expiration month or expiration year is empty.
                    if (!(!String.IsNullOrEmpty(row.Cells[3].Value.ToString()) &&
                        !String.IsNullOrEmpty(row.Cells[4].Value.ToString())) ||
                        String.IsNullOrEmpty(row.Cells[5].Value.ToString()))
                    {
                        row.DefaultCellStyle = cellStyle;
                        btnProcessFile.Visible = false;
                        dgResult.Visible = false;
                        lblWarning.Text = "Correct the errors highlighted above before sending the data.";
                    }
                    else if(row.Cells[3].Value.ToString().Length > 19)
                    {
                        row.DefaultCellStyle = cellStyle;
                        btnProcessFile.Visible = false;
                        dgResult.Visible = false;
                        lblWarning.Text = "Correct the errors highlighted above before sending the data.";
                    }                        
                    else if(!Int64.TryParse(row.Cells[3].Value.ToString(), out number))
                    {
                        row.DefaultCellStyle = cellStyle;
                        btnProcessFile.Visible = false;
                        dgResult.Visible = false;
                        lblWarning.Text = "Correct the errors highlighted above before sending the data.";
                    }
                    else if (row.Cells[4].Value.ToString().Length > 2)
                    {
                        row.DefaultCellStyle = cellStyle;
                        btnProcessFile.Visible = false;
                        dgResult.Visible = false;
                        lblWarning.Text = "Correct the errors highlighted above before sending the data.";
                    }
                    else if(!Int32.TryParse(row.Cells[4].Value.ToString(), out numberInt))
                    {
                        row.DefaultCellStyle = cellStyle;
                        btnProcessFile.Visible = false;
                        dgResult.Visible = false;
                        lblWarning.Text = "Correct the errors highlighted above before sending the data.";
                    }
                    else if (row.Cells[5].Value.ToString().Length > 4)
                    {
                        row.DefaultCellStyle = cellStyle;
                        btnProcessFile.Visible = false;
                        dgResult.Visible = false;
                        lblWarning.Text = "Correct the errors highlighted above before sending the data.";
                    }
                    else if (!Int32.TryParse(row.Cells[5].Value.ToString(), out numberInt))
                    {
                        row.DefaultCellStyle = cellStyle;
                        btnProcessFile.Visible = false;
                        dgResult.Visible = false;
                        lblWarning.Text = "Correct the errors highlighted above before sending the data.";
                    } 
                }
            }          
        }

        private void btnClear_Click(object sender, EventArgs e)
        {
            ClearForm();
        }

        //Close the application
        private void btnExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btnProcessFile_Click(object sender, EventArgs e)
        {
            // The main form stays hidden while rows are sent one at a time on the UI thread. It
            // comes back after every row is done, or when a step fails.
            this.Visible = false;
            ProcessingForm processingForm = null;

            try
            {
                // The key is parsed before the processing form opens, so a malformed key throws
                // straight into the catch below and its message is shown in lblWarning.
                ValidateApk(_apk);

                processingForm = new ProcessingForm();

                processingForm.Show();
            
                // GetToken returns an empty string when the token call gives no result, which is
                // the case handled by the else branch below.
                string authorization = GetToken();

                lblFileProcess.Text = "Processing file: " + filename;

                DataTable dtable = new DataTable();

                if (!String.IsNullOrEmpty(authorization))
                {
                    _cardOnFileRequest.Environment = _environment;
                    _cardOnFileRequest.APK = _apk;
                    _cardOnFileRequest.EnvironmentType = _environmentType;
                    _cardOnFileRequest.ClientID = _clientId;
                    _cardOnFileRequest.Secret = _secret;
                }
                else
                {
                    // No token: no row is sent, and the main window comes back with the warning.
                    processingForm.Close();
                    this.Visible = true;
                    lblWarning.Text = "Bad credentials!!";
                    btnProcessFile.Focus();
                    return;
                }            

                dtable = GetCardOnFile(_cardOnFileRequest, authorization);

                dgResult.DataSource = null;

                // Binding fires dgResult_DataBindingComplete, which marks every row whose Status
                // cell is not "Processed".
                dgResult.DataSource = dtable;

                processingForm.Close();

                lblFileProcess.Text = "Processed file: " + filename ;

                this.Visible = true;
                btnSaveFile.Visible = true;            
            }
            catch (Exception ex)
            {
                // A failed step brings the main window back with the reason, and closes the
                // processing form if it is open.
                if (processingForm != null)
                {
                    processingForm.Close();
                }
                this.Visible = true;
                lblWarning.Text = ex.Message;
            }
        }

        /// <summary>
        /// Writes plain comma-separated text whatever extension is chosen in the dialog.
        /// </summary>
        private void btnSaveFile_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();

            saveFileDialog.Filter = "Process files (*.csv,*.xls,*.xlsx)|*.csv;*.xls;*.xlsx";
            saveFileDialog.FilterIndex = 2;
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.Title = @"Save Card on File Result";

            if(saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                // If the delete fails, the error is shown and nothing is written.
                if(File.Exists(saveFileDialog.FileName))
                {
                    try
                    {
                        File.Delete(saveFileDialog.FileName);
                    }
                    catch(IOException ex)
                    {
                        MessageBox.Show("It wasn't possible to write the data to the disk." + ex.Message);
                        return;
                    }
                }

                // Nine columns match a file of seven input columns plus the CardOnFileToken and
                // Status columns that GetProcessedTable adds.
                int columnCount = 9;
                string headerWords = "";
                // One slot per grid row, plus slot 0 for the header line.
                string[] outputWriter = new string[dgResult.RowCount + 1];

                for(int i = 0; i < columnCount; i++)
                {
                    // Each name, the last one included, is followed by a comma, so every line
                    // written ends with a comma.
                    headerWords += dgResult.Columns[i].Name + ",";
                }

                outputWriter[0] += headerWords;

                for(int j = 1; j-1 < dgResult.RowCount; j++)
                {
                    for(int k = 0; k < columnCount; k++)
                    {
                        // A null cell value adds nothing to the string, so it shows up as an empty
                        // field between two commas.
                        outputWriter[j] = outputWriter[j] + dgResult.Rows[j-1].Cells[k].Value + ",";
                    }
                }

                // Encoding.UTF8 writes a byte order mark at the start of the file.
                File.WriteAllLines(saveFileDialog.FileName, outputWriter, Encoding.UTF8);
            }
        }

        //This method extract data from CSV file and returns it to bind the grid view.
        private static DataTable GetDataTableFromCSVFile(string csvFilePath)
        {
            using (StreamReader sr = new StreamReader(csvFilePath))
            {
                // The first line only names the columns and is not added as a row. An empty file
                // makes ReadLine return null, and the Split call then throws.
                string[] headers = sr.ReadLine().Split(',');

                DataTable dtTable = new DataTable();

                foreach(string header in headers)
                {
                    dtTable.Columns.Add(header);
                }

                while(!sr.EndOfStream)
                {
                    string[] row = sr.ReadLine().Split(',');

                    DataRow dRow = dtTable.NewRow();

                    // Only as many fields as there are headers are copied: extra fields on a line
                    // are dropped, and a line with fewer fields throws IndexOutOfRangeException.
                    for(int i=0; i < headers.Length; i++)
                    {
                        dRow[i] = row[i];
                    }

                    dtTable.Rows.Add(dRow);
                }

                return dtTable;
            }
        }

        //This method extract data from Excel file and returns it to bind the grid view.
        private static DataTable GetDataTableFromExcelFile(string excelFilePath)
        {
            string sheetName = null;

            string connectionString = null;

            DataTable excelSchema = new DataTable();

            DataTable dtTable = new DataTable();

            // HDR=No makes the provider read the first sheet row as data and name the columns
            // itself; IMEX=1 makes it read mixed-type columns as text.
            connectionString = "Provider=Microsoft.ACE.OLEDB.12.0;" +
                               "Data Source=" + excelFilePath + ";Extended Properties=\"Excel 12.0;" +
                                "HDR=No;IMEX=1\"";

            using (OleDbConnection excelConnection = new OleDbConnection(connectionString))
            {
                excelConnection.Open();

                // The schema lists every table the workbook exposes, but only the first one listed
                // is read.
                excelSchema = excelConnection.GetSchema("Tables");

                if(excelSchema.Rows.Count > 0)
                {
                    sheetName = excelSchema.Rows[0]["TABLE_NAME"].ToString();
                }

                excelSchema.Clear();
                excelSchema.Dispose();

                // When the workbook lists no table, the empty dtTable is returned and the grid
                // shows nothing.
                if(!String.IsNullOrEmpty(sheetName))
                {
                    using (OleDbCommand excelCommand = excelConnection.CreateCommand())
                    {
                        excelCommand.CommandText = "Select * From [" + sheetName + "]";
                        excelCommand.CommandType = CommandType.Text;

                        using (OleDbDataAdapter excelAdapter = new OleDbDataAdapter(excelCommand))
                        {
                            excelAdapter.Fill(dtTable);
                        }
                    }
                }

                excelConnection.Close();
            }

            return dtTable;
        }

        

        //This method return the type of file
        private static string GetFileType(string filename)
        {
            // "report.v2.xlsx" gives "xlsx". A name with no dot gives LastIndexOf of -1, so
            // Substring(0) returns the whole name.
            return filename.Substring(filename.LastIndexOf('.') + 1);
        }
        
        //This method return the token required to connect to the Melvetix API
        private static string GetToken()
        {
            GetTokenOperation tokenOperation = new GetTokenOperation();            

            TokenResponse result;
            string authorization = String.Empty;                                    

            result = tokenOperation.GetToken(_environmentType, _environment, _productId, _clientId, _secret);
            
            // A null result leaves the empty string, which btnProcessFile_Click treats as bad
            // credentials.
            if (result != null)
            {
                authorization = "Bearer " + result.AccessToken;
            }

            return authorization;
        }             

        //This method mapped the data from table to object.
        private static AddCardInfo MapData(DataRow row)
        {
            AddCardInfo cardOnFileRequest = new AddCardInfo();             

            cardOnFileRequest.UniqueId = row[0].ToString();
            cardOnFileRequest.CardHolderName = row[1].ToString() + " " + row[2].ToString();            
            cardOnFileRequest.CardNumber = row[3].ToString();
            // Year comes before month: year "2027" and month "7" give "27" + "07" = "2707".
            cardOnFileRequest.ExpirationDate = GetTwoDigitYear(row[5].ToString()) + row[4].ToString().PadLeft(2, '0');            
            cardOnFileRequest.ProfileId = row[6].ToString();            

            return cardOnFileRequest;
        }

        //This method remove first two digits from the credit car expiration year
        private static string GetTwoDigitYear(string year)
        {
            // Only a 4-character year is cut: "2027" becomes "27", while "27" or "202" come back
            // unchanged.
            if(year.Length == 4)
            {
                year = year.Substring(2, 2);
            }

            return year;
        }

        //This method appended CardOnFileToken column and Status to gridview to display Card On File token and Status of card.
        private static DataTable GetProcessedTable(DataTable processingTable)
        {
            // Each column is added only when missing, so calling this twice on one table adds
            // nothing the second time.
            if(!processingTable.Columns.Contains("CardOnFileToken"))
            {
                processingTable.Columns.Add("CardOnFileToken", typeof(string));
            }
            if(!processingTable.Columns.Contains("Status"))
            {
                processingTable.Columns.Add("Status", typeof(string));
            }

            return processingTable;
        }

        //This method get card on file token from API
        private static DataTable GetCardOnFile(CreateTokenRequest request, string authorization)
        {
            CreateTokenResponse result = new CreateTokenResponse();

            // These fields are set again on every call, so the request sent always carries the
            // current static credentials and key parts.
            request.ClientID = _clientId;
            request.Secret = _secret;
            request.APK = _apk;
            request.Environment = _environment;
            request.EnvironmentType = _environmentType;

            // The results are built by reading the file again from its saved path, not from the
            // grid shown to the user, with the reader that its type took at upload.
            DataTable processingTable = GetProcessedTable(GetFileType(filename).ToLower() == "csv" ?
                GetDataTableFromCSVFile(filelocation) : GetDataTableFromExcelFile(filelocation));
            

            foreach(DataRow row in processingTable.Rows)
            {
                string expirationYear = String.Empty;

                // A new operation object is created for each row.
                GetCardOnFileOperation tokenOperation = new GetCardOnFileOperation();

                // A 4-digit year is cut to its last two digits. Any other is sent as it is, for the
                // gateway to accept or refuse.
                if (row.ItemArray[5].ToString().Length == 4)
                {
                    expirationYear = row.ItemArray[5].ToString().Substring(2, 2);
                }
                else
                {
                    expirationYear = row.ItemArray[5].ToString();
                }
                
                request.multi_use = true;

                request.manual_card_data = new ManualCardData();
                // For month "7" the value sent is 7. A month or year that is not numeric throws
                // FormatException here, which ends the whole run in the click handler's catch with
                // the rows sent so far discarded.
                request.manual_card_data.ExpirationMonth = Convert.ToInt32(row.ItemArray[4].ToString().PadLeft(2,'0'));
                request.manual_card_data.ExpirationYear = Convert.ToInt32(expirationYear);
                request.manual_card_data.CardNumber = row.ItemArray[3].ToString();
                request.manual_card_data.CardPresent = false;

                result = tokenOperation.GetCardOnFile(request, authorization);

                // An empty ResponseCode marks the row as invalid. A reply with a response code but
                // no token matches neither branch and leaves both new columns empty.
                if (String.IsNullOrEmpty(result.ResponseCode))
                {
                    row["CardOnFileToken"] = "";
                    row["Status"] = "Invalid Card Information";
                    // AcceptChanges commits the whole table, and SetModified then marks only the
                    // row just written, so after the loop only the last updated row is in the
                    // Modified state.
                    processingTable.AcceptChanges();
                    row.SetModified();
                }
                else if(!String.IsNullOrEmpty(result.Token))
                {
                    row["CardOnFileToken"] = result.Token;
                    row["Status"] = "Processed";
                    processingTable.AcceptChanges();
                    row.SetModified();
                }
            }
            return processingTable;
        }
        

        //Colors the row of grid view to red when the response is not success.
        private void dgResult_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            // Column 8 is Status when the file has seven input columns. Rows left with an empty
            // Status are also marked, since "" is not "Processed".
            if (e.ListChangedType != ListChangedType.ItemDeleted)
            {
                // Process is shown again after results are bound, so the same file can be sent a
                // second time without a new upload.
                btnProcessFile.Visible = true;
                dgResult.Visible = true;
                lblWarning.Text = string.Empty;
                DataGridViewCellStyle cellStyle = dgResult.DefaultCellStyle.Clone();
                cellStyle.BackColor = Color.Red;
                cellStyle.ForeColor = Color.Yellow;
                cellStyle.Font = new Font("Bold Ariel", 8, FontStyle.Bold);

                foreach (DataGridViewRow row in dgResult.Rows)
                {
                    if (row.Cells[8].Value.ToString() != "Processed")
                    {
                        row.DefaultCellStyle = cellStyle;
                    }
                }
            }           
        }

        //Clear all the form elements and resets the size of the form.
        private void ClearForm()
        {
            // Unbinding both grids fires their binding handlers, so the hidden buttons and the
            // result grid are set again by the Hide calls that follow.
            lblWarning.Text = "";
            lblFileProcess.Text = "";
            btnSaveFile.Hide();
            dgUploadFile.DataSource = null;
            dgResult.DataSource = null;
            dgResult.Hide();
            btnProcessFile.Hide();
        }

        //This method convert the APK which holds the environment, environemnt type and productId and stores it seperately. 
        //This environment is base required to create request and response URL
        private void ValidateApk(string apk)
        {
            //Melvetix Integration API Key format:
            //Sbx：AIPID-XXXXXXXX-XXXX-XXXX-XXXX-XXXXXXXXXXXX-4-D3
            //Production：AIPID-XXXXXXXX-XXXX-XXXX-XXXX-XXXXXXXXXXXX-41-P1

            var apkItems = apk.Split('-');            

            // The key is split on '-' into eight segments: segment 6 must parse as an integer and
            // segment 7 must be non-empty, or this throws. For a key ending "-41-P1", the product
            // id is 41 and the environment type is "P".
            _environmentType = apkItems[7].Substring(0, 1);
            // The eighth segment must be at least one character long, or Substring(0, 1) throws.
            _productId = int.Parse(apkItems[6]);

            // Only for type "D" is the rest of segment 7 parsed as the environment: "-4-D3" gives
            // product 4, type "D" and environment "3". For any other type _environment keeps the
            // value it already had.
            if (_environmentType == "D")
            {
                _environment = (int.Parse(apkItems[7].Substring(1))).ToString();
            }
        }
    }
}
