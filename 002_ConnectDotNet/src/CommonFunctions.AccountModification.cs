/*
 * CommonFunctions members called by the account modification, account closure and KRA document
 * pages of ReKYC/ (and by eKYC/eKYCfunctions.cs, which they use). GenerateOTP, sendInstantEmail
 * and sendInstantSMS are the private copies of ReKYC/accountModification.ChangeHandlers, made shared.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using DocumentFormat.OpenXml.Wordprocessing;
using garvaNor;

namespace Connect_DotNet
{
    public partial class CommonFunctions
    {
        /// <summary>
        /// A string of nDigits random decimal digits from a cryptographic source.
        /// </summary>
        public static string GenerateOTP(int nDigits)
        {
            string chars = "0123456789";
            using (RNGCryptoServiceProvider random = new RNGCryptoServiceProvider())
            {
                byte[] buffer = new byte[4];
                return new string(Enumerable.Repeat(chars, nDigits).Select(s =>
                {
                    random.GetBytes(buffer);
                    return s[(int)(BitConverter.ToUInt32(buffer, 0) % (uint)s.Length)];
                }).ToArray());
            }
        }

        /// <summary>
        /// Sends an HTML mail configured from the SCH_MAIL_ settings and returns SendMail's result.
        /// </summary>
        public static bool sendInstantEmail(string cSubject, string cBody, string cTo, string cCc = "")
        {
            ssMail scMail = new ssMail();

            scMail.nMailSendingMethod = 0;
            scMail.cSenderName = ssFunctions.GetKeyData("SCH_MAIL_SenderName").Trim();
            scMail.cSenderEmail = ssFunctions.GetKeyData("SCH_MAIL_SenderEmail").Trim();
            scMail.cUserName = ssFunctions.GetKeyData("SCH_MAIL_UserName").Trim();
            scMail.cPassword = ssFunctions.GetKeyData("SCH_MAIL_Password").Trim();
            scMail.cMailHost = ssFunctions.GetKeyData("SCH_MAIL_MailHost").Trim();
            scMail.nMailPort = Convert.ToInt32(ssFunctions.GetKeyData("SCH_MAIL_MailPort").Trim());
            scMail.EnableSsl = Convert.ToBoolean(ssFunctions.GetKeyData("SCH_MAIL_EnableSsl").Trim());
            scMail.cSubject = cSubject;
            scMail.cBodyText = cBody;
            scMail.IsBodyHtml = true;
            scMail.cTo = cTo;
            scMail.cCc = cCc;
            return scMail.SendMail();
        }

        /// <summary>
        /// Sends an SMS through the SCH_SMS_ URL, user and password settings with the DLT content id.
        /// </summary>
        public static bool sendInstantSMS(string cMobileNumber, string cContents, string cDltContentId = "")
        {
            ssSMS scSMS = new ssSMS();

            scSMS.cSmsUrl = ssFunctions.GetKeyData("SCH_SMS_SmsUrl").Trim();
            scSMS.cUserID = ssFunctions.GetKeyData("SCH_SMS_UserID").Trim();
            scSMS.cPassword = ssFunctions.GetKeyData("SCH_SMS_Password").Trim();
            return scSMS.SendSMS(cContents, cMobileNumber, cDltContentId);
        }

        /// <summary>
        /// The session value as a string ("" when it is null).
        /// </summary>
        public static string getSessionToString(object oSessionValue, bool destroyIt = false)
        {
            return oSessionValue == null ? "" : Convert.ToString(oSessionValue);
        }

        /// <summary>
        /// The KYC base folder (INI [KYC] BASE_FOLDER).
        /// </summary>
        public static string getKYCbaseFolderPath()
        {
            return getWebIniValue("KYC", "BASE_FOLDER").Trim();
        }

        /// <summary>
        /// Copies a folder with its files and sub-folders, overwriting files that are there.
        /// </summary>
        public static void CopyFolder(string cSource, string cDestination)
        {
            if (!Directory.Exists(cSource)) return;
            Directory.CreateDirectory(cDestination);
            foreach (string file in Directory.GetFiles(cSource))
                File.Copy(file, Path.Combine(cDestination, Path.GetFileName(file)), true);
            foreach (string dir in Directory.GetDirectories(cSource))
                CopyFolder(dir, Path.Combine(cDestination, Path.GetFileName(dir)));
        }

        /// <summary>
        /// Deletes the file when it is there.
        /// </summary>
        public static void deleteFile(string cFilePath)
        {
            if (File.Exists(cFilePath)) File.Delete(cFilePath);
        }

        /// <summary>
        /// The number of pages of a PDF file.
        /// </summary>
        public static int getNumberOfPdfPages(string cPdfPath)
        {
            using (var doc = PdfSharp.Pdf.IO.PdfReader.Open(cPdfPath, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import))
                return doc.PageCount;
        }

        /// <summary>
        /// Converts a document to PDF into cOutDir with LibreOffice (soffice --headless; the INI's
        /// libreOfficePath when it is set) and gives back LibreOffice's output or the error. The callers'
        /// Windows paths are handed to it with this system's separator (Mono maps them only for its own file calls).
        /// </summary>
        public static string ConvertToPdf(string cLibreOfficePath, string cDocFile, string cOutDir)
        {
            try
            {
                var psi = new ProcessStartInfo(string.IsNullOrWhiteSpace(cLibreOfficePath) ? "soffice" : cLibreOfficePath,
                    ("--headless --convert-to pdf --outdir \"" + cOutDir + "\" \"" + cDocFile + "\"").Replace('\\', Path.DirectorySeparatorChar))
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
                using (Process p = Process.Start(psi))
                {
                    string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
                    p.WaitForExit();
                    return output;
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Replaces the token with the value in every paragraph of the Word body. A token split
        /// over several runs is first joined into the paragraph's first text.
        /// </summary>
        public static void ReplaceTextInWordDocumentBody(Body body, string cToken, string cValue)
        {
            foreach (Paragraph para in body.Descendants<Paragraph>())
            {
                if (!para.InnerText.Contains(cToken)) continue;
                var texts = para.Descendants<Text>().ToList();
                if (!texts.Any(t => t.Text.Contains(cToken)))
                {
                    texts[0].Text = string.Concat(texts.Select(t => t.Text));
                    foreach (Text t in texts.Skip(1)) t.Text = "";
                }
                foreach (Text t in texts.Where(t => t.Text.Contains(cToken)))
                {
                    t.Text = t.Text.Replace(cToken, cValue ?? "");
                    t.Space = DocumentFormat.OpenXml.SpaceProcessingModeValues.Preserve;
                }
            }
        }
        /// <summary>
        /// Returns defaultValue for null, empty or whitespace-only input, and otherwise returns the
        /// input untrimmed. For example, "  " gives "NA", while " Pune " stays " Pune ".
        /// </summary>
        public static string setEmptyDefaultValue(string cValue, string defaultValue = "NA")
        {
            return string.IsNullOrWhiteSpace(cValue) ? defaultValue : cValue;
        }

        /// <summary>
        /// A new log file path for a request type: BASE_FOLDER\<reqType>\log\<reqType>[_name][_id]_<time><ext>.
        /// </summary>
        public static string getKYCLogFilepath(string cBaseFolder, string cReqType, string cExtension, string cName = "", string cRequestId = "")
        {
            string cFolder = getFolder(cBaseFolder + "\\" + cReqType + "\\log");
            return cFolder + "\\" + cReqType + (string.IsNullOrEmpty(cName) ? "" : "_" + cName) + (string.IsNullOrEmpty(cRequestId) ? "" : "_" + cRequestId) +
                "_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + cExtension;
        }

        /// <summary>
        /// Writes the HTML to a log file of the request type and converts it to PDF (ssHtmlToPdf's
        /// in-process converter, wkhtmltopdf); gives back the PDF's path, or "" when it failed.
        /// </summary>
        public static string generateRekycHTMLtoPDF(string cBaseFolder, string cHtml, string cReqType)
        {
            string cHtmlFile = getKYCLogFilepath(cBaseFolder, cReqType, ".htm");
            File.WriteAllText(cHtmlFile, cHtml);
            string cPdfFile = Path.ChangeExtension(cHtmlFile, ".pdf");
            ssHtmlToPdf oHtmlToPdf = new ssHtmlToPdf();
            oHtmlToPdf.nHtml2PdfConvMethod = 1;
            return oHtmlToPdf.ConvertHtmlToPdf(cHtmlFile, cPdfFile) ? cPdfFile : "";
        }

        private static void runApiLogSql(string cSql, params string[] values)
        {
            using (var oCmd = new System.Data.SqlClient.SqlCommand(cSql, garvaNor.ssApp.oApp.oDbEngine.oConnection))
            {
                for (int i = 0; i < values.Length; i++) oCmd.Parameters.AddWithValue("@p" + i, values[i] ?? "");
                oCmd.ExecuteNonQuery();
            }
        }
    }
}
