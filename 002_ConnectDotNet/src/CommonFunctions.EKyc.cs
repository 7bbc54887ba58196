/*
 * CommonFunctions members called by the eKYC (account opening) and ReActivation pages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using garvaNor;

namespace Connect_DotNet
{
    public partial class CommonFunctions
    {
        /// <summary>
        /// The session value as a string, "" when it is absent. With destroyIt set, the session
        /// key holding this value is cleared after reading.
        /// </summary>
        public static string getSessionToString(object sessionValue, bool destroyIt = false)
        {
            var session = System.Web.HttpContext.Current.Session;
            if (destroyIt && sessionValue != null)
                foreach (string cKey in session.Keys.Cast<string>().ToList())
                    if (ReferenceEquals(session[cKey], sessionValue)) session[cKey] = null;
            return sessionValue == null ? "" : Convert.ToString(sessionValue);
        }

        /// <summary>A string of nDigits decimal digits from a cryptographic random source.</summary>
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

        public static string getFullName(string cFirstName, string cMiddleName, string cLastName)
        {
            return string.Join(" ", new[] { cFirstName, cMiddleName, cLastName }.Select(x => (x ?? "").Trim()).Where(x => x != ""));
        }

        /// <summary>Ten digits, the first 6 to 9 (Indian mobile number).</summary>
        public static bool IsValidMobileNumber(string cMobile)
        {
            return Regex.IsMatch(cMobile ?? "", @"^[6-9][0-9]{9}$");
        }

        /// <summary>Sends an SMS through the SCH_SMS_ URL, user and password settings.</summary>
        public static bool sendInstantSMS(string cMobileNumber, string cContents, string cDltContentId = "")
        {
            ssSMS scSMS = new ssSMS();
            scSMS.cSmsUrl = ssFunctions.GetKeyData("SCH_SMS_SmsUrl").Trim();
            scSMS.cUserID = ssFunctions.GetKeyData("SCH_SMS_UserID").Trim();
            scSMS.cPassword = ssFunctions.GetKeyData("SCH_SMS_Password").Trim();
            return scSMS.SendSMS(cContents, cMobileNumber, cDltContentId);
        }

        /// <summary>A value of the web application's INI file (shrdbms_web.ini).</summary>
        public static string getWebIniValue(string cSection, string cKey)
        {
            return new INIFile("shrdbms_web.ini").Read(cSection, cKey);
        }

        /// <summary>The KYC base folder (INI KYC/BASE_FOLDER).</summary>
        public static string getKYCbaseFolderPath()
        {
            return getWebIniValue("KYC", "BASE_FOLDER").Trim();
        }

        /// <summary>Copies the folder with its sub folders and files; a missing source copies nothing.</summary>
        public static void CopyFolder(string cSourceFolder, string cDestFolder)
        {
            if (!Directory.Exists(cSourceFolder)) return;
            getFolder(cDestFolder);
            foreach (string cFile in Directory.GetFiles(cSourceFolder))
                File.Copy(cFile, Path.Combine(cDestFolder, Path.GetFileName(cFile)), true);
            foreach (string cDir in Directory.GetDirectories(cSourceFolder))
                CopyFolder(cDir, Path.Combine(cDestFolder, Path.GetFileName(cDir)));
        }

        /// <summary>AES-256-CBC with the 32-character key (IV: its first 16 bytes), base64.</summary>
        public static string aesEncryptString(string cData, string cKey)
        {
            using (Aes aes = aesWithKey(cKey))
            {
                byte[] plain = Encoding.UTF8.GetBytes(cData);
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        /// <summary>Reverses aesEncryptString; "" when the text does not decrypt.</summary>
        public static string aesDecryptString(string cData, string cKey)
        {
            try
            {
                using (Aes aes = aesWithKey(cKey))
                {
                    byte[] cipher = Convert.FromBase64String(cData);
                    return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length));
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        private static Aes aesWithKey(string cKey)
        {
            Aes aes = Aes.Create();
            aes.Key = Encoding.UTF8.GetBytes(cKey);
            aes.IV = aes.Key.Take(16).ToArray();
            return aes;
        }

        /// <summary>Sends an HTML mail through the SCH_MAIL_ settings.</summary>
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

        /// <summary>Five letters, four digits, one letter (the PAN's form).</summary>
        public static bool IsValidPAN(string cPan)
        {
            return Regex.IsMatch(cPan ?? "", @"^[A-Z]{5}[0-9]{4}[A-Z]$");
        }

        /// <summary>Whether the PAN is on the SEBI list of debarred PANs (SEBI_DEBARRED), with its status, order date, period and remarks.</summary>
        public static (bool, string, string, string, string) isPanBanned(string cPan)
        {
            ssDataTable dt = ssFunctions.getDataTable("SEBI_DEBARRED", "pan=@pan", new System.Collections.Generic.Dictionary<string, object> { { "@pan", cPan ?? "" } });
            if (dt.Rows.Count < 1) return (false, "", "", "", "");
            var r = dt.Rows[0];
            return (true, Convert.ToString(r["status"]).Trim(), Convert.ToString(r["orderdate"]).Trim(), Convert.ToString(r["period"]).Trim(), Convert.ToString(r["remarks"]).Trim());
        }

        /// <summary>
        /// Writes one call of an outside API (its request and response) to APICALLSLOG.
        /// </summary>
        public static void SaveApiCallsLog(string apiName, string inOut, string currentUrl, string url, string ipAddress,
            string requestData, string requestJson, string responseJson, string responseData, string remarks,
            string reference, string reqType = "", string reqId = "")
        {
            System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("INSERT INTO " + ssFunctions.GetDbTableName("APICALLSLOG") +
                " (apiName,inOut,currentUrl,url,ipAddress,requestData,requestJson,responseJson,responseData,remarks,reference,reqType,reqId,hitTime)" +
                " VALUES (@apiName,@inOut,@currentUrl,@url,@ipAddress,@requestData,@requestJson,@responseJson,@responseData,@remarks,@reference,@reqType,@reqId,GETDATE())",
                ssConnApp.oApp.oDbEngine.oConnection);
            foreach (KeyValuePair<string, object> p in new Dictionary<string, object>() {
                    { "@apiName", apiName }, { "@inOut", inOut }, { "@currentUrl", currentUrl }, { "@url", url },
                    { "@ipAddress", ipAddress }, { "@requestData", requestData }, { "@requestJson", requestJson },
                    { "@responseJson", responseJson }, { "@responseData", responseData }, { "@remarks", remarks },
                    { "@reference", reference }, { "@reqType", reqType }, { "@reqId", reqId } })
                cmd.Parameters.AddWithValue(p.Key, p.Value ?? "");
            cmd.ExecuteNonQuery();
        }
    }
}
