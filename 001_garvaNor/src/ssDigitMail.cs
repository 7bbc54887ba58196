/*
 * Loads a batch of pending mails and their attachments from SQL Server, splits the mails across
 * one BackgroundWorker per processor core, and has each worker prepare and send its mails and
 * write the results back. SendMail is the entry point: it calls FetchMailsFromServer to fill the
 * shared DataSet, loads the certificate lookup table with FetchCertificateSerialNo, then starts
 * the workers with copies of their slices. In BgwSender_DoWork, each mail's attachments are
 * written to a temp folder; HTML attachments that carry a sign type are converted to PDF and, for
 * signed mails, signed; the files may then be zipped before the mail goes out through ssMail.
 * Progress is reported through Notify, which calls ReceiveNotify on MainWindow by reflection, so
 * MainWindow and the database name properties must be set before SendMail. AfterTaskCompleted is
 * raised when the last worker finishes, or at once when fetching or Outlook setup fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using System.Data.OleDb;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Security;
using Microsoft.CSharp;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace garvaNor
{
    //This is the class used for mail processing
    public class ssDigitMail : ssObject
    {
        #region Private Variables

        /// <summary>
        /// Holds the "SsMail" and "Attachment" tables filled by FetchMailsFromServer; workers
        /// receive copies of slices of these tables, not the tables themselves.
        /// </summary>
        DataSet dstSsMail = new DataSet();
        /// <summary>
        /// Its select command is built in FetchMailsFromServer as the TOP n pending-mail query on
        /// the main connection.
        /// </summary>
        SqlDataAdapter adpSsMail = new SqlDataAdapter();
        /// <summary>
        /// Fills the "Attachment" table with the attachments joined to the same TOP n mail query.
        /// </summary>
        SqlDataAdapter adpSsAttachment = new SqlDataAdapter();
        /// <summary>
        /// Compared against ssConstants.MSOUTLOOK; when equal, SendMail obtains one Outlook
        /// instance and every worker hands it to its ssMail objects.
        /// </summary>
        int _nMailSendingMethod = 1;
        /// <summary>
        /// Copied into each worker's ssHtmlToPdf before any conversion runs.
        /// </summary>
        int _nHtml2PdfConvMethod = 1;
        string _cSenderName = "";
        string _cSenderEmail = "";
        string _cMailHost = "";
        string _cUserName = "";
        string _cPassword = "";
        /// <summary>
        /// Written by the fetch step and by every worker, so after a parallel run it holds
        /// whichever error was stored last.
        /// </summary>
        string _cErrorMsg = "";
        /// <summary>
        /// Must be an object with a public ReceiveNotify method taking one
        /// ssScheduleStatusEventArgs, because Notify finds that method by reflection.
        /// </summary>
        object _MainWindow = null;
        bool _EnableSsl = true;

        /// <summary>
        /// successCount and failCount are raised with Interlocked from the workers; totalCount is
        /// set by FetchMailsFromServer and is the denominator in progress entries such as "7 / 10".
        /// </summary>
        int successCount;
        int failCount;
        int totalCount;

        /// <summary>
        /// One entry per started worker; a worker's index plus one is the thread number shown in
        /// its status messages, and the list count tells the completion handler when all workers
        /// are done.
        /// </summary>
        List<BackgroundWorker> bgwSenderList = new List<BackgroundWorker>();

        /// <summary>
        /// Built in FetchMailsFromServer from a query that matches no rows.
        /// </summary>
        SqlDataAdapter adpAttachments;
        SqlTransaction oTransaction;
        /// <summary>
        /// ssMailFullName and ssAttachmentFullName stay empty until cMailDatabaseName is assigned,
        /// and shUserFullName until cAdminDatabaseName is assigned; all SQL in this class is built
        /// from them.
        /// </summary>
        string ssMailFullName = "";
        string ssAttachmentFullName = "";
        string _cMailDatabaseName = "";
        string shUserFullName = "";
        string _cAdminDatabaseName = "";
        string _cServerName = "";
        string _cConnectString = "";
        /// <summary>
        /// Shared connection used only by the calling thread for fetching and the certificate
        /// lookup; workers open their own connections.
        /// </summary>
        SqlConnection _oConnection = new SqlConnection();
        /// <summary>
        /// Used as the TOP n in the fetch query and subtracted from the pending count; with 0 no
        /// rows are fetched and SendMail ends at once.
        /// </summary>
        int _nMailsToSend = 0;

        /// <summary>
        /// SQL expression text spliced into the fetch filter; by default the server's current time
        /// is used, and dMailFetchDate replaces it with a quoted date literal.
        /// </summary>
        string cMailFetchDate = "GETDATE()";
        int _nMailPort = 0;
        /// <summary>
        /// Zipping only happens for signed mails that end up with at least one attachment file.
        /// </summary>
        bool _ZipAttachments = false;
        #endregion Private Variables

        #region Properties
        /// <summary>
        /// Get or sets the Reference to the Main Window
        /// </summary>
        public object MainWindow
        {
            get { return _MainWindow; }
            set { _MainWindow = value; }
        }
        /// <summary>
        /// Counts finished workers; BgwSender_RunWorkerCompleted compares it with
        /// bgwSenderList.Count to find the last one.
        /// </summary>
        int nCountBgwCompleted = 0;
        /// <summary>
        /// Gets or sets the mails to send
        /// </summary>
        public int nMailsToSend
        {
            get { return _nMailsToSend; }
            set { _nMailsToSend = value; }
        }

        /// <summary>
        /// Gets or sets the Mail sending method
        /// </summary>
        public int nMailSendingMethod
        {
            get { return _nMailSendingMethod; }
            set  { _nMailSendingMethod = value; }
        }

        /// <summary>
        /// Gets or sets the Mail port
        /// </summary>
        public int nMailPort
        {
            get { return _nMailPort; }
            set { _nMailPort = value; }
        }

        /// <summary>
        /// Gets or sets the Html2Pdf convertion method
        /// </summary>
        public int nHtml2PdfConvMethod
        {
            get { return _nHtml2PdfConvMethod; }
            set { _nHtml2PdfConvMethod = value; }
        }

        /// <summary>
        /// Gets or sets the Sender Name
        /// </summary>
        public string cSenderName
        {
            get { return _cSenderName; }
            set { _cSenderName = value; }
        }

        /// <summary>
        /// Gets or sets the Sender's Email Address
        /// </summary>
        public string cSenderEmail
        {
            get { return _cSenderEmail; }
            set { _cSenderEmail = value; }
        }

        /// <summary>
        /// Gets or sets the Outgoing Mail Host
        /// </summary>
        public string cMailHost
        {
            get { return _cMailHost; }
            set { _cMailHost = value; }
        }

        /// <summary>
        /// Gets or sets Username for smtp authentication
        /// </summary>
        public string cUserName
        {
            get { return _cUserName; }
            set { _cUserName = value; }
        }

        /// <summary>
        /// Gets or sets Password for smtp authentication
        /// </summary>
        public string cPassword
        {
            get { return _cPassword; }
            set { _cPassword = value; }
        }

        /// <summary>
        /// Gets the Error Message
        /// </summary>
        public string cErrorMsg
        {
            get { return _cErrorMsg; }
        }

        /// <summary>
        /// Gets or sets the Ssl status of the mail server
        /// </summary>
        public bool EnableSsl
        {
            get { return _EnableSsl; }
            set { _EnableSsl = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the attachment Zip value
        /// </summary>
        public bool ZipAttachments
        {
            get { return _ZipAttachments; }
            set { _ZipAttachments = value; }
        }
        /// <summary>
        /// Gets or sets the Mail database name
        /// </summary>
        public string cMailDatabaseName
        {
            get { return _cMailDatabaseName; }
            set 
            { 
                _cMailDatabaseName = value;
                // Builds both three-part table names from the database name, e.g. "MailDb" gives
                // "MailDb.dbo.SsMail2" and "MailDb.dbo.SsMail2_Attachment".
                ssMailFullName = _cMailDatabaseName + ".dbo.SsMail2";
                ssAttachmentFullName = _cMailDatabaseName + ".dbo.SsMail2_Attachment";
            }
        }

        /// <summary>
        /// Gets or sets the Admin database name
        /// </summary>
        public string cAdminDatabaseName
        {
            get { return _cAdminDatabaseName; }
            set
            {
                _cAdminDatabaseName = value;
                // For example "AdminDb" gives "AdminDb.dbo.ShUser", which FetchCertificateSerialNo
                // reads.
                shUserFullName = _cAdminDatabaseName + ".dbo.ShUser";
            }
        }

        /// <summary>
        /// Gets or sets the Server instance name
        /// </summary>
        public string cServerName
        {
            get { return _cServerName; }
            set { _cServerName = value; }
        }

        /// <summary>
        /// Gets or sets the Database connect string
        /// </summary>
        public string cConnectString
        {
            get
            {
                // The string is built on first read and cached, so changing cServerName or
                // cMailDatabaseName afterwards has no effect unless cConnectString is first set
                // back to empty.
                if (string.IsNullOrEmpty(_cConnectString))
                {
                    // Uses server authentication with fixed login values and the SH_PASSWD
                    // constant, targeting the mail database on cServerName.
                    _cConnectString = ssFunctions.GetConnectionString(ssEnums.ConnectionType.SqlConnection, this._cServerName, ssEnums.AuthenticationType.ServerAuthentication, "ssSchedulerMail", "sh_users", ssConstants.SH_PASSWD, this._cMailDatabaseName);
                }
                return _cConnectString;
            }
            set
            {
                _cConnectString = value;
            }
        }

        /// <summary>
        /// Contains the connection to the database
        /// </summary>
        public SqlConnection oConnection
        {
            get 
            { 
                // Any state other than Open makes the getter reassign the connection string and
                // open the connection, so callers never open it themselves.
                if(_oConnection.State != ConnectionState.Open)
                {
                    _oConnection.ConnectionString = cConnectString;
                    _oConnection.Open();
                }
                return _oConnection; 
            }
            set { _oConnection = value; }
        }

        /// <summary>
        /// Sets the processing date
        /// </summary>
        public DateTime dMailFetchDate
        {
            set
            {
                // The date is formatted as yyyy-MM-dd and wrapped in single quotes because the
                // result is placed straight into the SQL text as a literal.
                cMailFetchDate = "'" + value.ToString("yyyy-MM-dd") + "'";
            }
        }

        /// <summary>
        /// Number of days subtracted from the fetch date's midnight in the fetch filter; for
        /// example 2 picks up mails dated from two days before the fetch date onwards.
        /// </summary>
        int _nPickupDay = 0;
        public int nPickupDay
        {
            set
            {
                _nPickupDay = value;
            }
        }
        #endregion Properties

        #region Public Functions
        /// <summary>
        /// Set in SendMail only for the Outlook sending method, passed to every worker, and cleared
        /// when the last worker completes.
        /// </summary>
        public Microsoft.Office.Interop.Outlook.Application oOutlook;

        /// <summary>
        /// Sends the mails from the database
        /// </summary>
        public void SendMail()
        {
            // A fetch error or an empty batch ends the run here, still raising AfterTaskCompleted
            // so listeners learn the run is over.
            if (!FetchMailsFromServer()) { _AfterTaskCompleted(null); return; }

            DataTable tblSsMail = dstSsMail.Tables["SsMail"];
            DataTable tblAttachment = dstSsMail.Tables["Attachment"];

            // Loaded once before the workers start; every worker only reads it through Rows.Find
            // on user_name.
            DataTable tblCertificateSerialNo = FetchCertificateSerialNo();

            ssScheduleStatusEventArgs eStatus = new ssScheduleStatusEventArgs();
            eStatus.cStatus = "Mail(s) Fetched &nbsp;:&nbsp; " + tblSsMail.Rows.Count + "</br>Attachment(s) Fetched &nbsp;:&nbsp; " + tblAttachment.Rows.Count;
            Notify(eStatus);

            int cores = System.Environment.ProcessorCount;
            // Integer division gives the slice size, e.g. 10 mails on 4 cores gives 2 per slice;
            // the parse only round-trips that quotient.
            int records = int.Parse((tblSsMail.Rows.Count / cores).ToString());

            // With fewer mails than cores a single worker takes them all, e.g. 3 mails on 4 cores
            // gives one slice of 3.
            if (tblSsMail.Rows.Count < cores) { records = tblSsMail.Rows.Count; cores = 1; }

            if (nMailSendingMethod == ssConstants.MSOUTLOOK)
            {
                oOutlook = ssFunctions.GetOutlook();
                // If no Outlook instance can be had, the run ends before any worker starts.
                if (oOutlook == null) { _AfterTaskCompleted(null); return; }
            }

            int skip = 0;

            for (int core = 0; core < cores; core++)
            {
                DataTable dtMails;

                // The last slice takes every remaining row, so 10 mails on 4 cores gives slices of
                // 2, 2, 2 and 4; slices are never empty because the size is at least 1 whenever
                // more than one core is used.
                if (core == cores - 1) { dtMails = tblSsMail.AsEnumerable().Skip(skip).CopyToDataTable(); }
                else { dtMails = tblSsMail.AsEnumerable().Skip(skip).Take(records).CopyToDataTable(); }

                skip += records;

                // Pairs each attachment with the mails of this slice that share its slno;
                // SelectMany then yields the attachment once per match, so attachments of mails in
                // other slices drop out.
                var groupJoinResult = tblAttachment.AsEnumerable().GroupJoin(dtMails.AsEnumerable(),
                                        drwAtt => drwAtt["slno"],
                                        drwMail => drwMail["slno"],
                                        (drwAtt, tblTemp) => new { drwAtt, tblTemp });
                var selectManyResult = Enumerable.SelectMany(groupJoinResult, e => e.tblTemp, (e, drwTemp) => e.drwAtt);

                // An empty clone keeps the schema for a slice without attachments, since
                // CopyToDataTable throws on an empty sequence.
                DataTable tblAttachmentTemp = tblAttachment.Clone();

                if (selectManyResult.Any()) { tblAttachmentTemp = selectManyResult.ToArray().CopyToDataTable(); }

                BackgroundWorker bgw = new BackgroundWorker();

                bgw.DoWork += new DoWorkEventHandler(BgwSender_DoWork);
                bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BgwSender_RunWorkerCompleted);
                bgw.WorkerReportsProgress = true;

                bgwSenderList.Add(bgw);

                // The order here must match the unpacking in BgwSender_DoWork: mails, attachments,
                // certificate table, Outlook instance.
                object[] arguments = new object[] { dtMails, tblAttachmentTemp, tblCertificateSerialNo, oOutlook };
                bgw.RunWorkerAsync(arguments);
            }
        }

        /// <summary>
        /// Runs on a worker thread and handles one slice: for each mail it prepares attachment
        /// files, builds the body, sends through ssMail, then saves the mail and attachment rows
        /// with its own adapters and connection; any failed step stops that mail and reports it
        /// through Notify.
        /// </summary>
        private void BgwSender_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker bgw = (BackgroundWorker)sender;

            object[] arguments = (object[])e.Argument;
            DataTable tblMail = (DataTable)arguments[0];
            DataTable tblAttachment = (DataTable)arguments[1];
            DataTable tblCertificateSerialNo = (DataTable)arguments[2];

            // Each worker opens its own connection so the parallel workers do not share the main
            // one; the using below disposes it when the slice is done.
            SqlConnection oWorkerConnection = new SqlConnection(cConnectString);
            oWorkerConnection.Open();

            SqlDataAdapter adpMail = new SqlDataAdapter();
            // The select matches no rows; it only gives the adapter the table's shape for
            // ssExtensions.SqlBuildCommands, after which the adapter is used only to Update the
            // worker's own copy of the mail rows.
            adpMail.SelectCommand = new SqlCommand("SELECT * FROM " + ssMailFullName + " WHERE 1=2", oWorkerConnection);
            ssExtensions.SqlBuildCommands(adpMail);

            SqlDataAdapter adpAtt = new SqlDataAdapter();
            adpAtt.SelectCommand = new SqlCommand("SELECT * FROM " + ssAttachmentFullName + " WHERE 1=2", oWorkerConnection);
            ssExtensions.SqlBuildCommands(adpAtt);

            Microsoft.Office.Interop.Outlook.Application Outlook = (Microsoft.Office.Interop.Outlook.Application)arguments[3];

            // Start and end time messages are sent only when the application is not in runtime
            // mode.
            if (!ssApp.oApp.IsRuntime)
            {
                ssScheduleStatusEventArgs eStatus = new ssScheduleStatusEventArgs();
                eStatus.cStatus = "Start Time &nbsp;:&nbsp; " + DateTime.Now.ToString();
                eStatus.nThreadIndex = bgwSenderList.IndexOf(bgw) + 1;
                Notify(eStatus);
            }

            // One signer, metadata parser and converter serve every mail of this worker; their
            // properties are overwritten for each signed attachment.
            ssSignPdf oPdf = new ssSignPdf();
            ssSignMetadata oMetadata = new ssSignMetadata();

            ssHtmlToPdf oHtm2Pdf = new ssHtmlToPdf();
            oHtm2Pdf.nHtml2PdfConvMethod = _nHtml2PdfConvMethod;

            using (oWorkerConnection)
            using (ssTempFiles oTempFiles = new ssTempFiles())
            {
                foreach (DataRow drwSsMail in tblMail.Rows)
                {
                    ssScheduleStatusEventArgs eStatus = new ssScheduleStatusEventArgs();
                    eStatus.nThreadIndex = bgwSenderList.IndexOf(bgw) + 1;
                    X509Certificate2 oCertificate = null;

                    string cMessage = drwSsMail["bodytext"].ToString().Trim();
                    string cMetaData = drwSsMail["MetaData"].ToString().Trim();
                    string cSentBy = drwSsMail["user"].ToString().Trim();
                    // A direct cast, so the signed column must hold a non-null boolean.
                    bool lSigned = (bool)drwSsMail["signed"];

                    //Get Certifiate Serial No
                    string cCertificateSerialNo = "";

                    // The certificate serial number is looked up only for signed mails with a
                    // sender; an unknown user leaves it as an empty string.
                    if (lSigned && cSentBy != "")
                    {
                        DataRow drwUser = tblCertificateSerialNo.Rows.Find(cSentBy);
                        if (drwUser != null) { cCertificateSerialNo = drwUser["dcertsrlno"].ToString().Trim(); }
                    }

                    //Create temporary folder per mail to store attachments in disk for processing
                    string cTempFolder = oTempFiles.GetTempFolder(drwSsMail["SlNo"].ToString().Trim());

                    // Suffix counter for renamed duplicate file names within one mail, e.g. a
                    // second "report.htm" becomes "report_1.htm".
                    int i = 0;
                    // All three flags start true; a failure sets one false and breaks out of the
                    // attachment loop, which stops the mail from being sent.
                    Boolean HtmlPdfSuccess,PdfSignSuccess, attemptFileCreation;
                    HtmlPdfSuccess = true;
                    PdfSignSuccess = true;
                    attemptFileCreation = true;

                    // The mail's slno is placed into a DataTable filter expression to pick this
                    // mail's attachments from the slice.
                    DataRow[] drwAttachments = tblAttachment.Select("SlNo=" + drwSsMail["SlNo"]?.ToString());

                    List<string> lstAttachmentFiles = new List<string>();

                    // Set when an attachment file cannot be written; it also stops the mail from
                    // being sent.
                    Boolean IsAtleastOneAttachmentNull = false;

                    foreach (DataRow drwAttachment in drwAttachments)
                    {
                        string cAttachmentFile = Path.Combine(cTempFolder, drwAttachment["filename"].ToString().Trim());

                        //Duplicate File Exists. So Renaming.
                        if (File.Exists(cAttachmentFile))
                        {
                            cAttachmentFile = Path.Combine(Path.GetDirectoryName(cAttachmentFile), Path.GetFileNameWithoutExtension(cAttachmentFile) + "_" + (++i).ToString() + Path.GetExtension(cAttachmentFile));
                        }

                        //Write the contents in table to attachment dir
                        try
                        {
                            // A file name whose resolved path leaves the mail's temp folder, such
                            // as one starting with "..\", is treated as a failed write.
                            if (!IsInsideFolder(cAttachmentFile, cTempFolder))
                            {
                                throw new IOException("Attachment file name is outside the mail folder.");
                            }
                            // Contents are written with Encoding.Default, the same encoding used
                            // to read files back into the signed column further down.
                            File.WriteAllText(cAttachmentFile, drwAttachment["contents"].ToString().Trim(), Encoding.Default);
                        }
                        catch
                        {
                            // Any write error, including the folder check, is reported as a blank
                            // attachment and ends processing of this mail.
                            IsAtleastOneAttachmentNull = true;
                            eStatus.cStatus = "Mail not sent to &nbsp;:&nbsp; <b>" + drwSsMail["to"].ToString().Trim() + "</b> &nbsp;[" + drwSsMail["SlNo"]?.ToString() + "] <i>[ Error &nbsp;:&nbsp; Blank attachment for this mail exists in table ]</i>";
                            Notify(eStatus);
                            break;
                        }

                        // Only the exact, case-sensitive values "SSS" and "PDF" mark an attachment
                        // as signable.
                        bool signed = new String[] { "SSS", "PDF" }.Contains(drwAttachment["SignType"].ToString());
                        // The extension is lower-cased first, so ".HTM" and ".Html" also count as
                        // HTML.
                        bool htmlFileType = new String[] { ".htm", ".html" }.Contains(Path.GetExtension(cAttachmentFile).ToLower());

                        // check whether the attachment is Html & Signable
                        if (signed && htmlFileType)
                        {
                            //Convert the htm to pdf
                            string cOutputFile = Path.ChangeExtension(cAttachmentFile, ".pdf");

                            //Convert HTML content to PDF  
                            eStatus.cStatus = "Mail to &nbsp;:&nbsp; <b>" + drwSsMail["to"].ToString().Trim() + "</b> &nbsp;[" + drwSsMail["SlNo"]?.ToString() + "] <i>[ Trying to convert HTML to PDF ]</i>";
                            Notify(eStatus);

                       
                            // The PDF is written beside the HTML file with the same base name.
                            HtmlPdfSuccess = oHtm2Pdf.ConvertHtmlToPdf(cAttachmentFile, cOutputFile);
                            if (HtmlPdfSuccess == false)
                            {
                                _cErrorMsg = oHtm2Pdf.cErrorMsg;
                                eStatus.cStatus = "Mail not sent to &nbsp;:&nbsp; <b>" + drwSsMail["to"].ToString().Trim() + "</b> &nbsp;[" + drwSsMail["SlNo"]?.ToString() + "] <i>[ PDF conversion failed. Error &nbsp;:&nbsp;[ " + _cErrorMsg + " ]</i>";
                                Notify(eStatus);
                                // Leaving the loop with HtmlPdfSuccess false skips the send for
                                // this mail.
                                break;
                            }
                            else
                            {
                                eStatus.cStatus = "Mail to &nbsp;:&nbsp; <b>" + drwSsMail["to"].ToString().Trim() + "</b> &nbsp;[" + drwSsMail["SlNo"]?.ToString() + "] <i>[ Successfully converted HTML to PDF ]</i>";
                                Notify(eStatus);
                            }

                            //need to sign the pdf file after conversion.
                            if (lSigned)
                            {

                                eStatus.cStatus = "Mail to &nbsp;:&nbsp; <b>" + drwSsMail["to"].ToString().Trim() + "</b> &nbsp;[" + drwSsMail["SlNo"]?.ToString() + "] <i>[ Trying to Sign PDF ]</i>";
                                Notify(eStatus);

                                oPdf.cInputPdfFile = cOutputFile;
                                // Input and output are the same path, so the PDF is signed in
                                // place.
                                oPdf.cOutputPdfFile = cOutputFile;

                                //Fill the sign metadata
                                oMetadata.LoadData(cMetaData);

                                //Use Metadata to Sign the PDF
                                oPdf.cPdfPassword = oMetadata.cPassword;
                                // Signing settings come from the mail's MetaData text, reloaded
                                // for every signed attachment.
                                oPdf.cReason = oMetadata.cReason;
                                oPdf.cContact = oMetadata.cContact;
                                oPdf.cLocation = oMetadata.cLocation;
                                oPdf.lSignVisible = oMetadata.lSignVisible;
                                oPdf.cSignPosition = oMetadata.cSignPosition;
                                // May be empty when the sender has no row in the user table.
                                oPdf.cCertificateSerialNo = cCertificateSerialNo;

                                PdfSignSuccess = oPdf.Sign();
                                if (PdfSignSuccess == false)
                                {
                                    _cErrorMsg = oPdf.cErrorMsg;
                                    eStatus.cStatus = "Mail not sent to &nbsp;:&nbsp; <b>" + drwSsMail["to"].ToString().Trim() + "</b> &nbsp;[" + drwSsMail["SlNo"]?.ToString() + "] <i>[ PDF sign failed. Error &nbsp;:&nbsp;[ " + _cErrorMsg + " ]</i>";
                                    Notify(eStatus);
                                    break;
                                }
                                else
                                {
                                    eStatus.cStatus = "Mail to &nbsp;:&nbsp; <b>" + drwSsMail["to"].ToString().Trim() + "</b> &nbsp;[" + drwSsMail["SlNo"]?.ToString() + "] <i>[ Successfully Sign the PDF ]</i>";
                                    Notify(eStatus);
                                }
                                // Keeps the certificate for the success message; with several
                                // signed attachments the last one is reported.
                                oCertificate = oPdf.oCertificate;
                            }
                            // From here on the PDF replaces the HTML file, so it is what gets
                            // attached and read back.
                            cAttachmentFile = cOutputFile;
                        }

                        // Boolean.Parse accepts only "True" or "False" in any case and throws
                        // FormatException for other text.
                        bool embedd = Boolean.Parse(drwAttachment["embedded"].ToString());
                        // Embedded HTML contents are appended to the body, separated by a red rule
                        // when the body already has text.
                        if (embedd && htmlFileType)
                        {
                            //Attach the html content to message body
                            if (cMessage != "") { cMessage += "\r\n<br/><hr color=red /><br/>\r\n"; }
                            // The raw HTML from the table is embedded, not the converted PDF.
                            cMessage += drwAttachment["contents"].ToString().Trim();
                            eStatus.cStatus = "Mail to &nbsp;:&nbsp; <b>" + drwSsMail["to"].ToString().Trim() + "</b> &nbsp;[" + drwSsMail["SlNo"]?.ToString() + "] <i>[ Content embedded in the mail body ]</i>";
                            Notify(eStatus);
                        }

                        // A file is attached unless it is unsigned embedded HTML: signed embedded
                        // HTML is both in the body and attached as PDF, unsigned embedded HTML is
                        // only in the body, and non-HTML files are always attached.
                        if (signed || !(htmlFileType) || !(embedd))
                        {                            
                            lstAttachmentFiles.Add(cAttachmentFile);
                            eStatus.cStatus = "Mail to &nbsp;:&nbsp; <b>" + drwSsMail["to"].ToString().Trim() + "</b> &nbsp;[" + drwSsMail["SlNo"]?.ToString() + "] <i>[ Add the attachment ]</i>";
                            Notify(eStatus);
                        }

                        //Read the pdf back for saving the attachment to database
                        if (lSigned)
                        {
                            try
                            {
                                // For signed mails every attachment file of the mail, converted or
                                // not, is read back into the signed column so the adapter can save
                                // it.
                                drwAttachment["signed"] = File.ReadAllText(cAttachmentFile, Encoding.Default);
                            }
                            catch (Exception exc)
                            {
                                attemptFileCreation = false;
                                _cErrorMsg = exc.Message;
                                eStatus.cStatus = "Mail not sent to &nbsp;:&nbsp; <b>" + drwSsMail["to"].ToString().Trim() + "</b> &nbsp;[" + drwSsMail["SlNo"]?.ToString() + "] <i>[ PDF read failed. Error &nbsp;:&nbsp;[ " + _cErrorMsg + " ]</i>";
                                Notify(eStatus);
                                break;
                            }
                        }
                    }

                    // The mail is sent only when no attachment step failed.
                    if (!(IsAtleastOneAttachmentNull) && HtmlPdfSuccess && PdfSignSuccess && attemptFileCreation)
                    {
                        // The zip takes the first file's base name, e.g. a first file
                        // "invoice.pdf" leads to folder "invoice" and archive "invoice.zip" in the
                        // temp folder.
                        if (_ZipAttachments && lstAttachmentFiles.Count > 0 && HtmlPdfSuccess && lSigned)
                        {
                            string cAttachmentFileName = Path.GetFileNameWithoutExtension(lstAttachmentFiles[0]);
                            string cAttachmentPath = Path.Combine(cTempFolder, cAttachmentFileName);

                            // Files are moved into this subfolder so that the whole folder can be
                            // compressed into one archive.
                            Directory.CreateDirectory(cAttachmentPath);
                            string zipPath = Path.Combine(cTempFolder, cAttachmentFileName + ".zip");
                            foreach (string itemPath in lstAttachmentFiles)
                            {
                                string FileName = Path.GetFileName(itemPath);
                                string DestinationPath = Path.Combine(cAttachmentPath, FileName);
                                File.Move(itemPath, DestinationPath);
                            }

                            try
                            {
                                ssCompressExtractFiles ssProg = new ssCompressExtractFiles();
                                ssProg.CompressAll(cAttachmentPath, zipPath);
                                // After compressing, the archive is the mail's only attachment.
                                lstAttachmentFiles.Clear();
                                lstAttachmentFiles.Add(zipPath);
                            }
                            catch (Exception ex)
                            {
                                _cErrorMsg = ex.Message;

                                eStatus.cStatus = "ZIP creation failed &nbsp;:&nbsp; <b>SlNo = " + drwSsMail["slno"].ToString().Trim() + "</b> &nbsp;[ " + _cErrorMsg + " ]";
                                Notify(eStatus);
                                // A zip failure skips sending this mail and leaves its row
                                // unchanged.
                                continue;
                            }
                        }

                        //Send the Mail
                        ssMail oMail = new ssMail();
                        oMail.nMailSendingMethod = _nMailSendingMethod;

                        // Starts true so a mail without attachment files is still sent.
                        bool lResult = true;
                        foreach (string cAttachmentFile in lstAttachmentFiles)
                        {
                            // Adding stops at the first failed attachment, and the mail is then
                            // not sent.
                            lResult = oMail.AddAttachment(cAttachmentFile);
                            if (!lResult)
                            {
                                _cErrorMsg = oMail.cErrorMsg;
                                eStatus.cStatus = "Attachment failed &nbsp;:&nbsp; <b>SlNo = " + drwSsMail["slno"].ToString().Trim() + "</b> &nbsp;[ " + _cErrorMsg + " ]";
                                Notify(eStatus);
                                break;
                            }
                        }

                        if (lResult)
                        {
                            if(_nMailSendingMethod == ssConstants.MSOUTLOOK)
                            {
                                // Every worker uses the same Outlook instance created in SendMail.
                                oMail.oOutlook = Outlook;
                            }
                            oMail.cSenderName = _cSenderName;
                            oMail.cSenderEmail = _cSenderEmail;
                            oMail.cUserName = _cUserName;
                            oMail.cPassword = _cPassword;
                            oMail.cMailHost = _cMailHost;
                            oMail.nMailPort = _nMailPort;
                            oMail.EnableSsl = _EnableSsl;

                            // The slno is appended as a tag, e.g. subject "Statement" for slno 42
                            // becomes "Statement [#42#]".
                            oMail.cSubject = drwSsMail["subject"].ToString().Trim() + " [#" + drwSsMail["SlNo"]?.ToString() + "#]";
                            oMail.cBodyText = cMessage;
                            oMail.IsBodyHtml = true;
                            oMail.cTo = drwSsMail["to"].ToString().Trim();
                            oMail.cCc = drwSsMail["cc"].ToString().Trim();

                            // The server time is read before sending and stored in both sentdate
                            // and senttime when the send succeeds.
                            string cSentTime = ssFunctions.GetServerDateTime(false);

                            bool success = oMail.SendMail();
                            int intSentDone = 0, intSentFail = 0;
                            if (success)
                            {
                                drwSsMail["sentdate"] = cSentTime;
                                drwSsMail["senttime"] = cSentTime;
                                drwSsMail["statuscode"] = ssConstants.EmailStatusSent;

                                // Interlocked keeps the shared totals correct while several
                                // workers finish mails at once.
                                Interlocked.Increment(ref successCount);
                                intSentDone = 1;

                                eStatus.cStatus = "Mail sent to &nbsp;:&nbsp; <b>" + drwSsMail["to"].ToString().Trim() + "</b> &nbsp;[" + drwSsMail["SlNo"]?.ToString() + "] [ " + ssExtensions.ToSchTime(cSentTime) + " ]";
                                drwSsMail["message"] = "Email sent successfully to " + drwSsMail["to"].ToString().Trim();

                                //Notify Signature Information
                                if (oCertificate != null)
                                {
                                    eStatus.cStatus += " &nbsp;<i>[ Signed by &nbsp;:&nbsp; " + oCertificate.GetNameInfo(X509NameType.SimpleName, false) + " ]</i>";
                                    oCertificate = null;  // Clear Certificate
                                }
                            }
                            else
                            {
                                // A failed send gets the error status, which the fetch filter
                                // excludes, so the mail is not picked up again by later runs.
                                drwSsMail["sentdate"] = ssConstants.SqlNullDateTime.ToString();
                                drwSsMail["senttime"] = ssConstants.SqlNullDateTime.ToString();
                                drwSsMail["statuscode"] = ssConstants.EmailStatusError;

                                _cErrorMsg = oMail.cErrorMsg;

                                Interlocked.Increment(ref failCount);
                                intSentFail = 1;

                                drwSsMail["message"] = _cErrorMsg;

                                eStatus.cStatus = "Mail not sent to &nbsp;:&nbsp; <b>" + drwSsMail["to"].ToString().Trim() + "</b> &nbsp;[" + drwSsMail["SlNo"]?.ToString() + "] <i>[ Error &nbsp;:&nbsp; " + _cErrorMsg + " ]</i>";
                            }

                            // Update saves the rows changed since the last Update of this worker's
                            // tables, which here are the current mail and its attachments, since
                            // earlier rows were already accepted by their own Update.
                            try
                            {
                                //Update status -UNSENT TO SENDDONE
                                adpMail.Update(tblMail);

                                //Update status -UNSIGNED TO SIGNDONE
                                adpAtt.Update(tblAttachment);
                            }
                            catch (Exception exc)
                            {
                                // When saving fails, interactive mode shows a message box while
                                // runtime mode appends a line to MailLog.txt in the application
                                // home folder.
                                _cErrorMsg = exc.Message;
                                if (!ssApp.oApp.IsRuntime)
                                {
                                    MessageBox.Show("Class : ssDigitMail\r\nFunction : BgwSender_DoWork" + _cErrorMsg + "\r\n slno = " + drwSsMail["slno"]?.ToString(), "TorriRel Mail Service", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                                else
                                {
                                    //Log the error in the MailLog.txt
                                    using (StreamWriter sw = File.AppendText(Path.Combine(ssApp.oApp.cHomeDir, "MailLog.txt")))
                                    {
                                        sw.WriteLine("Mail : slno = " + drwSsMail["slno"]?.ToString() + " [" + ssExtensions.ToSchDateTime(cSentTime) + "] [error : " + _cErrorMsg + "]");
                                    }
                                }
                            }

                            // The first two entries are this mail's 0 or 1 counts; the last two
                            // are running totals such as "7 / 10".
                            eStatus.AddTaskStatus("Sent", intSentDone.ToString(), false);
                            eStatus.AddTaskStatus("Fail", intSentFail.ToString(), false);
                            eStatus.AddTaskStatus("Sending", successCount.ToString() + " / " + totalCount.ToString(), true);
                            eStatus.AddTaskStatus("Failed", failCount.ToString() + " / " + totalCount.ToString(), true);

                            Notify(eStatus);
                        }
                    }
                }
            }
        }
      
        #endregion Public Functions

        #region Internal Functions
        /// <summary>
        /// Fetches pending mails from the server
        /// </summary>
        internal bool FetchMailsFromServer()
        {
            // Counts pending mails for the "Unsent" figure, then fills the "SsMail" table with the
            // top nMailsToSend pending rows and the "Attachment" table with their attachments; it
            // returns false on zero mails or any error.
            ssScheduleStatusEventArgs eStatus = new ssScheduleStatusEventArgs();
            string cLine = "";
            try
            {
                // Pending means empty sentdate, status neither Sent nor Error, a recipient or a
                // signed flag, a user role of 0, 1 or 3 or a verifier, and a date on or after the
                // fetch date's midnight minus the pickup days.
                string cMailRecords = string.Format(
                    @"SSMAIL.[sentdate] = '' AND
									SSMAIL.[statuscode] NOT IN ('{0}','{1}') AND 
									(SSMAIL.[to] <> '' OR SSMAIL.[signed] = 1) AND
									(SSMAIL.[userrole] = 1 OR SSMAIL.[userrole] = 0 OR SSMAIL.[userrole] = 3 OR SSMAIL.[verifyby] <> '') AND
									[date] >= DATEADD(dd, 0, DATEDIFF(dd, 0, {2})) - {3} ", ssConstants.EmailStatusSent, ssConstants.EmailStatusError, cMailFetchDate, _nPickupDay);

                // Higher priority comes first, and equal priorities go in slno order.
                string cSortExpression = "SSMAIL.[priority] Desc, SSMAIL.[slno]";

                SqlCommand cmdCount = new SqlCommand("SELECT COUNT(SSMAIL.slno) FROM " + ssMailFullName + " SSMAIL WHERE " + cMailRecords, oConnection);
                // The count excludes the batch about to be sent and is floored at zero, e.g. 25
                // pending with a batch of 10 shows 15, and 6 pending shows 0.
                int pending = Convert.ToInt32(cmdCount.ExecuteScalar());
                pending = pending - nMailsToSend;
                pending = pending < 0 ? 0 : pending;
                eStatus.AddTaskStatus("Unsent", pending.ToString(), false);
                Notify(eStatus);

                string cMailHeaderSQL = @"SELECT TOP " + nMailsToSend.ToString().Trim() + @" SSMAIL.* 
										FROM " + ssMailFullName + @" SSMAIL 
										WHERE " + cMailRecords + @" 
										ORDER BY " + cSortExpression;

                // cLine keeps the SQL text so a failure message can show the statement that was
                // running.
                cLine = "Mail Fetch SQL : " + cMailHeaderSQL;

                adpSsMail.SelectCommand = new SqlCommand(cMailHeaderSQL, oConnection);
                ssExtensions.SqlBuildCommands(adpSsMail);

                adpAttachments = new SqlDataAdapter(@"SELECT * FROM " + ssAttachmentFullName + " WHERE 1=2", oConnection);
                ssExtensions.SqlBuildCommands(adpAttachments);

                adpSsMail.Fill(dstSsMail, "SsMail");

                totalCount = dstSsMail.Tables["SsMail"].Rows.Count;
                // With no mail rows the attachment query is never run.
                if (totalCount == 0)
                {
                    return false;
                }

                // The attachment query joins on the same TOP n mail query, so only attachments of
                // the fetched mails are loaded.
                string cMailAttachmentSQL = @"SELECT ATTACHMENT.* FROM " + ssAttachmentFullName + @" ATTACHMENT 
							JOIN ( " + cMailHeaderSQL + " ) xSSMAIL ON ATTACHMENT.SlNo = xSSMAIL.SlNo";

                cLine = "Mail Fetch SQL : " + cMailHeaderSQL + "</br></br>Attachment Fetch SQL : " + cMailAttachmentSQL;

                adpSsAttachment.SelectCommand = new SqlCommand(cMailAttachmentSQL, oConnection);
                adpSsAttachment.Fill(dstSsMail, "Attachment");

                CreateRelations();
            }
            catch (Exception exc)
            {
                _cErrorMsg = exc.Message;
                // The error message and the SQL text go to the window in one status message.
                eStatus.cStatus = "SQL Error &nbsp;:&nbsp; <i>" + _cErrorMsg + "</i></br>SQL Syntax &nbsp;:</br><b>" + cLine + "</b>";
                Notify(eStatus);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Creates the relations in the dataset
        /// </summary>
        private void CreateRelations()
        {
            //Get the MailAtt PK relation
            DataRelation drel = new DataRelation("MailAtt",
                dstSsMail.Tables["SsMail"].Columns["SlNo"], //PK column
                dstSsMail.Tables["Attachment"].Columns["SlNo"]); //FK column
            if (drel == null) { dstSsMail.Relations.Add(drel); }

            // SlNo is set to count down from -1, so rows added locally would get -1, -2 and so on.
            dstSsMail.Tables["SsMail"].Columns["SlNo"].AutoIncrement = true;
            dstSsMail.Tables["SsMail"].Columns["SlNo"].AutoIncrementSeed = -1;
            dstSsMail.Tables["SsMail"].Columns["SlNo"].AutoIncrementStep = -1;
        }

        private void UpdateDataTable(DataTable tblSsMail, DataTable tblAttachment, DataRow drwMail)
        {
        }

        /// <summary>
        /// Checks whether a path lies within the given folder
        /// </summary>
        private static bool IsInsideFolder(string cPath, string cFolder)
        {
            // The folder is resolved to a full path (the current directory when empty) and ends in
            // exactly one separator, so a folder "C:\Temp\A" does not match a path under
            // "C:\Temp\AB"; the comparison ignores case.
            string cBase = Path.GetFullPath(string.IsNullOrEmpty(cFolder) ? Directory.GetCurrentDirectory() : cFolder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(cPath).StartsWith(cBase, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Notifies the other objects of any updates that happen in this function
        /// </summary>
        /// <param name="scheduleStatus"></param>
        private void Notify(ssScheduleStatusEventArgs scheduleStatus)
        {
            // Called from worker threads as well, so ReceiveNotify runs synchronously on the
            // caller's thread; a null MainWindow or a missing ReceiveNotify method makes this call
            // throw.
            MainWindow.GetType().GetMethod("ReceiveNotify")
                .Invoke(MainWindow, new object[] { scheduleStatus });
        }

        private DataTable FetchCertificateSerialNo()
        {
            // Reads each user's certificate serial number from the admin database through the main
            // connection.
            SqlDataAdapter adpUsers = new SqlDataAdapter(@"SELECT user_name, dcertsrlno FROM " + shUserFullName, oConnection);
            DataTable tblUsers = new DataTable();

            adpUsers.Fill(tblUsers);

            // The primary key lets workers use Rows.Find by user name; duplicate user names would
            // make this assignment throw.
            tblUsers.PrimaryKey = new DataColumn[] { tblUsers.Columns["user_name"] };

            return tblUsers;
        }

        /// <summary>
        /// Raised once when the run ends, either after the last worker completes or when SendMail
        /// stops early.
        /// </summary>
        public event EventHandler AfterTaskCompleted;
        /// <summary>
        /// Reports any updates to UI
        /// </summary>
        private void BgwSender_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (!ssApp.oApp.IsRuntime)
            {
                BackgroundWorker bgw = (BackgroundWorker)sender;
                ssScheduleStatusEventArgs eStatus = new ssScheduleStatusEventArgs();
                eStatus.cStatus = "End Time &nbsp;:&nbsp; " + DateTime.Now.ToString();
                eStatus.nThreadIndex = bgwSenderList.IndexOf(bgw) + 1;
                Notify(eStatus);
            }
            // Counting happens in the completion handler, and only the handler that brings the
            // count to the list size finishes the run.
            nCountBgwCompleted++;

            if (nCountBgwCompleted == bgwSenderList.Count)
            {
                // The shared Outlook instance is released only after every worker has finished.
                oOutlook = null;

                _AfterTaskCompleted(null);
            }
        }

        /// <summary>
        /// Raises the AfterTaskCompleted event
        /// </summary>
        private void _AfterTaskCompleted(EventArgs e)
        {
            // Copying the delegate to a local first means the null check and the call see the same
            // handler list.
            EventHandler handler = AfterTaskCompleted;
            if (handler != null)
            {
                handler.Invoke(this, e);
            }
        }

        #endregion Internal Functions
    }
}
