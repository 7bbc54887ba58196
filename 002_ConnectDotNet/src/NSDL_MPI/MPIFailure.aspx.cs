/*
 * Logs failure callbacks for the MPI flow. It resolves the log folder from shrdbms_web.ini and
 * creates it if missing, reads the raw request body, then appends a timestamp, that body and seven
 * request headers to resdata.txt. The whole write sequence runs under one lock.
 */
using System.Web.UI.HtmlControls;
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Connect_DotNet.NSDL_MPI;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Connect_DotNet.NSDL_MPI
{
    public partial class failure : System.Web.UI.Page
    {
        /// <summary>
        /// Default log folder, replaced in Page_Load when the ini gives a non-blank logPath.
        /// </summary>
        string cFolderPath = @"C:\MPI_Log";
        /// <summary>
        /// Static, so every request in the application shares this one lock, and each request's
        /// lines stay together in resdata.txt instead of interleaving.
        /// </summary>
        private static readonly object logLock = new object();
        public const string TypeString = "String";
        public const string TypeInt = "Int";
        public const string TypeDouble = "Double";
        public const string TypeBoolean = "Boolean";
        protected void Page_Load(object sender, EventArgs e)
        {
            INIFile cINIFile1 = new INIFile("shrdbms_web.ini");
            // Trimming makes a whitespace-only value count as empty, so the default folder is
            // kept.
            string sPath = cINIFile1.Read("NSDLMPI", "logPath").Trim();
            if (!String.IsNullOrEmpty(sPath))
                cFolderPath = sPath;
            DirectoryInfo di;

            // File.AppendAllText does not create missing folders, so the folder must exist before
            // any log write.
            if (!Directory.Exists(cFolderPath))
            {
                di = Directory.CreateDirectory(cFolderPath);
            }

            string inputData = "";
            // Reads the whole body as text; disposing the reader also closes Request.InputStream.
            using (StreamReader inputStreamReader = new StreamReader(Request.InputStream))
            {
                inputData = inputStreamReader.ReadToEnd();
            }
            lock (logLock)
            {
            File.AppendAllText(cFolderPath + "\\resdata.txt", "Error: Date Time: " + garvaNor.ssFunctions.GetServerDateTime(false) + Environment.NewLine);
            File.AppendAllText(cFolderPath + "\\resdata.txt", inputData + Environment.NewLine);
            // A header absent from the request yields null, which concatenates as an empty string,
            // so its label is still logged.
            string transactionType = Request.Headers["transactionType"];
            string requestor = Request.Headers["requestor"];
            string requestorId = Request.Headers["requestorId"];
            string requestReference = Request.Headers["requestReference"];
            string channel = Request.Headers["channel"];
            string requestTime = Request.Headers["requestTime"];
            string digitalSignature = Request.Headers["digitalSignature"];

            File.AppendAllText(cFolderPath + "\\resdata.txt", "transactionType: " + transactionType + Environment.NewLine);
            File.AppendAllText(cFolderPath + "\\resdata.txt", "channel: " + channel + Environment.NewLine);
            File.AppendAllText(cFolderPath + "\\resdata.txt", "requestor: " + requestor + Environment.NewLine);
            File.AppendAllText(cFolderPath + "\\resdata.txt", "requestorId: " + requestorId + Environment.NewLine);
            File.AppendAllText(cFolderPath + "\\resdata.txt", "requestReference: " + requestReference + Environment.NewLine);
            File.AppendAllText(cFolderPath + "\\resdata.txt", "digitalSignature: " + digitalSignature + Environment.NewLine);
            File.AppendAllText(cFolderPath + "\\resdata.txt", "requestTime: " + requestTime + Environment.NewLine);
            }
        }
    }
}
