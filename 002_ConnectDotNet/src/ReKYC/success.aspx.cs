/*
 * Completes an account-closure e-sign. It checks the signing response XML posted as 'msg', stamps
 * the signature onto the unsigned PDF, saves the signed result against the closure and mails it to
 * the client. Page_Load first checks the REKYC licence, then decodes qsdata into the PDF path,
 * closure id and sub-code, sets up session variables for that sub-code and reads stamp settings
 * from shrdbms_web.ini. After stamping it polls for the signed file, stores it as a string in
 * REKYC_CLOSURE with status 1, and calls generateMail, whose body comes from an HTML template
 * filled by getAccountClosureContent.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using PKCS7PDF_Signature;
using System.Text.RegularExpressions;
using garvaNor;
using Connect_DotNet.eKYC;
using System.IO;

namespace Connect_DotNet.ReKYC
{
    public partial class success : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The licence check is skipped while a debugger is attached; without a licence the
            // page only registers an alert script and stops.
            if (!ssFunctions.IsLicenseAvailable("REKYC") && !System.Diagnostics.Debugger.IsAttached)
            {
                ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "alertMessage", "alert('You do not have licence for ReKYC! Please contact Brightline Systems for support. !!!')", true);
                return;
            }
            // An empty qsdata stops the page only under a debugger, where the message div is
            // shown; otherwise processing goes on with the empty value.
            if (String.IsNullOrEmpty(Request.QueryString["qsdata"]))
            {
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    divmsg.Visible = true;
                    return;
                }
            }
            string qsdata = eKYCfunctions.getQSdata(Request.QueryString["qsdata"], false);
            // qsdata is read as path####closureId####subCd, and each Replace keeps one group:
            // 'f.pdf####17####S1' gives path 'f.pdf', closureId '17' and SubCd 'S1'. If the
            // pattern does not match, Replace returns the input unchanged, so all three variables
            // get the whole string.
            string closureId = Regex.Replace(qsdata, @"(^.+)####(.+)####(.+$)", "$2");
            string NotEsignPdf = Regex.Replace(qsdata, @"(^.+)####(.+)####(.+$)", "$1");
            string SubCd = Regex.Replace(qsdata, @"(^.+)####(.+)####(.+$)", "$3");

            // Session variables must be set up for the decoded sub-code before the lookups below,
            // because those lookups read ssApp.oApp.SessionVars.
            CommonFunctions.NewSessionVars(SubCd);
            string cName = ssApp.oApp.SessionVars.oDbEngine.GetSingleField(ssFunctions.GetDbTableName("DLMAST"), "DESCR", "SUBCD = '" + sqlSafe(ssApp.oApp.SessionVars.Subcd) + "' ");
            string filePath = NotEsignPdf;

            INIFile iniSubClient = new INIFile("shrdbms_web.ini");

            string baseFolderPath = iniSubClient.Read("KYC", "BASE_FOLDER");
            string eSignFilesPath = CommonFunctions.getFolder(baseFolderPath + @"\eSignRequiredFiles");
            string jarfile = eSignFilesPath + @"\Runnable2_eSign2.1_Single.jar";
            string tickImage = eSignFilesPath + @"\" + iniSubClient.Read("KYC", "CLOSURESIGNATURE_tickImage");
            string x = iniSubClient.Read("KYC", "CLOSURESIGNATURE_XCOORDINATE");
            string y = iniSubClient.Read("KYC", "CLOSURESIGNATURE_YCOORDINATE");
            int w = Convert.ToInt32(iniSubClient.Read("KYC", "CLOSURESIGNATURE_WIDTH"));
            int h = Convert.ToInt32(iniSubClient.Read("KYC", "CLOSURESIGNATURE_HEIGHT"));
            int serverTime = 15;
            // The stamp page defaults to the PDF's last page, and a positive
            // CLOSURESIGNATURE_PAGELOC overrides it. A 5-page PDF stays on page 5 with '' or '0'
            // and moves to page 2 with '2'. A non-numeric value throws here, before the try block.
            int pageNo = CommonFunctions.getNumberOfPdfPages(NotEsignPdf);
            string pgnum = iniSubClient.Read("KYC", "CLOSURESIGNATURE_PAGELOC");
            if (!String.IsNullOrEmpty(pgnum))
            {
                if (Convert.ToInt32(pgnum) > 0)
                    pageNo = Convert.ToInt32(pgnum);
            }
            string pdfHeader = cName;
            string pdfHeader1 = ssApp.oApp.SessionVars.oDbEngine.GetSingleField(ssFunctions.GetDbTableName("DLMAST"), "CITY", "SUBCD = '" + sqlSafe(ssApp.oApp.SessionVars.Subcd) + "' ");
            string pdfHeader2 = "Account closure in " + ssApp.oApp.SessionVars.oDbEngine.GetSingleField(ssFunctions.GetDbTableName("COLIST"), "DESCR", "01");
            string pdfHeader3 = "";
            int logoflagbyte = 1;
            string jrebinfolderpath = iniSubClient.Read("KYC", "Jrebinfolderpath");
            // The response XML, the log and the signed output all go into the unsigned PDF's
            // folder, with names built from its file name without extension.
            string signedpath = Path.GetDirectoryName(NotEsignPdf);
            string unsignpdfname = Path.GetFileNameWithoutExtension(NotEsignPdf);
            string copyfilenamepath = signedpath;

            try
            {
                Pkcs7pdfEsign eSign = new Pkcs7pdfEsign();
                String xmlResp = Request["msg"].ToString();
                XmlDocument xmlDoc = new XmlDocument();
                // Without a resolver the parser does not fetch external resources that the
                // response refers to.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(xmlResp);
                XmlElement root = xmlDoc.DocumentElement;
                // Any status attribute other than '1' means signing failed: the error is logged in
                // the PDF folder, echoed HTML-encoded to the response, and nothing is stored.
                if (root.Attributes != null && root.Attributes["status"].Value != "1")
                {
                    eSign.WriteTextFileLog("errCode: " + root.Attributes["errCode"].Value + " & Error Message: " + root.Attributes["errMsg"].Value, "log", signedpath);
                    Response.Write(cName + " [" + ssApp.oApp.SessionVars.UserName + "] : errCode: " + HttpUtility.HtmlEncode(root.Attributes["errCode"].Value) + " & Error Message: " + HttpUtility.HtmlEncode(root.Attributes["errMsg"].Value));
                    return;
                }
                // stampSignOnDocument reads the response from this file, so the file has to be
                // written before the call.
                string xmlpath = signedpath + @"\" + unsignpdfname + "_responseXML.txt";
                File.WriteAllText(xmlpath, xmlResp);
                string stampsignpath = eSign.stampSignOnDocument(filePath, jarfile, tickImage, x, y, signedpath + @"\" + unsignpdfname + "_responseXML.txt", serverTime, pageNo, pdfHeader, pdfHeader1, pdfHeader2, w, h, pdfHeader3, copyfilenamepath, jrebinfolderpath, logoflagbyte);
                int waitedSeconds = 0;
                // Checks once a second for '<name>_signedFinal.pdf', at most Server.ScriptTimeout
                // times. If the file never appears, ReadAllBytes throws and the catch block
                // reports the error.
                while (!File.Exists(copyfilenamepath + @"\" + unsignpdfname + "_signedFinal.pdf") && waitedSeconds++ < Server.ScriptTimeout)
                {
                    System.Threading.Thread.Sleep(1000);
                }
                byte[] b = File.ReadAllBytes(copyfilenamepath + @"\" + unsignpdfname + "_signedFinal.pdf");
                // The PDF bytes are stored and attached as a string decoded with Encoding.Default,
                // the machine's default code page; readers must encode with that same code page to
                // get the bytes back.
                string signedPDFEncodingDefault = System.Text.Encoding.Default.GetString(b);
                ssDataFilter objDtaFlt = new ssDataFilter();
                objDtaFlt.TableName = "REKYC_CLOSURE";
                objDtaFlt.AddWhere("closureId=@closureId");
                var dt = objDtaFlt.getDataTable(new Dictionary<string, object>{ {"@closureId", closureId}}, true);
                dt.ssReplace("signedPDF", signedPDFEncodingDefault);
                // Status 1 is what the status page lists as 'Pending'.
                dt.ssReplace("status", 1);
                dt.ssUpdate();
                divmsg.Visible = true;
                spanName.InnerHtml = cName + " [" + ssApp.oApp.SessionVars.UserName + "]";
                // The mail goes out after the row is saved. If mailing throws, the record keeps
                // the signed PDF and the catch block still writes an error.
                generateMail(closureId, baseFolderPath, signedPDFEncodingDefault, unsignpdfname + "_signedFinal.pdf"); // E-Sign Final
            }

            catch (Exception ex)
            {
                // Any failure inside the try block ends here, including XML parsing, stamping, the
                // wait, the database update or mailing, and its message is written to the
                // response.
                Response.Write(cName + " [" + ssApp.oApp.SessionVars.UserName + "] : Error: " + ex.Message);
            }

        }
        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal: O'Neil
        /// becomes O''Neil, and null passes through as null.
        /// </summary>
        private static string sqlSafe(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// Reads closureEmailContentTemplate.Htm from BASE_FOLDER\ReKYC\Closure\Templates and
        /// replaces every ##BrokerName##, ##ClientName## and ##closureID## with the company
        /// description, client name and closure id.
        /// </summary>
        private string getAccountClosureContent(string closureId, string baseFolderPath, string cName)
        {
            string htmlFilePath1 = CommonFunctions.getFolder(baseFolderPath + @"\ReKYC\Closure\Templates");
            string closureEmailContentTemplate = System.IO.File.ReadAllText(htmlFilePath1 + @"\closureEmailContentTemplate.Htm");

            closureEmailContentTemplate = closureEmailContentTemplate.Replace("##BrokerName##", ssApp.oApp.SessionVars.oDbEngine.GetSingleField(ssFunctions.GetDbTableName("COLIST"), "descr", "CO='" + ssApp.oApp.SessionVars.Co + @"'"));
            closureEmailContentTemplate = closureEmailContentTemplate.Replace("##ClientName##", cName);
            closureEmailContentTemplate = closureEmailContentTemplate.Replace("##closureID##", closureId);

            return closureEmailContentTemplate;
        }
        /// <summary>
        /// Looks up the client's name and EMAIL1 again by sub-code. It then fills the mail with the
        /// company as sender, a subject carrying the closure id and the templated body, attaches
        /// the signed PDF string under pdfFileName and generates the mail.
        /// </summary>
        private void generateMail(string closureId, string baseFolderPath, string signedPDFEncodingDefault, string pdfFileName)
        {
            string cName = ssApp.oApp.SessionVars.oDbEngine.GetSingleField(ssFunctions.GetDbTableName("DLMAST"), "DESCR", "SUBCD = '" + sqlSafe(ssApp.oApp.SessionVars.Subcd) + "' ");
            string cClientEmailId = ssApp.oApp.SessionVars.oDbEngine.GetSingleField(ssFunctions.GetDbTableName("DLMAST"), "EMAIL1", "SUBCD = '" + sqlSafe(ssApp.oApp.SessionVars.Subcd) + "' ");

            ssGenerateMail objGentMail = new ssGenerateMail();
            objGentMail.cSenderName = ssApp.oApp.SessionVars.oDbEngine.GetSingleField(ssFunctions.GetDbTableName("COLIST"), "descr", "CO='" + ssApp.oApp.SessionVars.Co + @"'");
            objGentMail.cSubject = "Request for Account Closure - #" + closureId;
            objGentMail.cBodyText = getAccountClosureContent(closureId, baseFolderPath, cName);
            objGentMail.cTo = cClientEmailId;
            objGentMail.dDate = Convert.ToDateTime(ssFunctions.GetServerDateTime(false));
            objGentMail.cId = ssApp.oApp.SessionVars.Co;
            objGentMail.cIdType = "Client";
            objGentMail.cIdName = cName;
            objGentMail.cUser = ssApp.oApp.SessionVars.UserCode;
            objGentMail.AddAttachment(pdfFileName, "", signedPDFEncodingDefault, false);
            objGentMail.GenerateMail();

        }

        protected System.Web.UI.HtmlControls.HtmlGenericControl divmsg;
        protected System.Web.UI.HtmlControls.HtmlGenericControl spanName;
    }
}
