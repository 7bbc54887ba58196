/*
 * CommonFunctions members called by the eKYC (account opening) and ReActivation pages.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DocumentFormat.OpenXml.Wordprocessing;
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

        /// <summary>The value, or defaultValue when it is null, empty or blank (as eKYCfunctions.setEmptyDefaultValue).</summary>
        public static string setEmptyDefaultValue(string cValue, string defaultValue = "")
        {
            return eKYC.eKYCfunctions.setEmptyDefaultValue(cValue, defaultValue);
        }

        /// <summary>
        /// The posted file's fileName, fileExtension (without the dot), fileContentBase64 and
        /// fileContentEncodingDefault; empty when no file came.
        /// </summary>
        public static System.Collections.Specialized.NameValueCollection getHttpPostedFileInfo(System.Web.HttpPostedFile postedFile)
        {
            var nvcFile = new System.Collections.Specialized.NameValueCollection();
            if (postedFile == null || postedFile.ContentLength < 1) return nvcFile;
            byte[] byteFile;
            using (var sr = new BinaryReader(postedFile.InputStream))
                byteFile = sr.ReadBytes(postedFile.ContentLength);
            nvcFile.Add("fileName", postedFile.FileName);
            nvcFile.Add("fileExtension", Path.GetExtension(postedFile.FileName).Replace(".", ""));
            nvcFile.Add("fileContentBase64", Convert.ToBase64String(byteFile));
            nvcFile.Add("fileContentEncodingDefault", Encoding.Default.GetString(byteFile));
            return nvcFile;
        }

        /// <summary>
        /// Same person when the names agree word for word after upper-casing, dropping dots and
        /// extra blanks (the order of the words may differ).
        /// </summary>
        public static bool IsSamePersonName(string cName1, string cName2)
        {
            Func<string, string> norm = n => string.Join(" ", (n ?? "").ToUpper().Replace(".", " ").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).OrderBy(w => w));
            return norm(cName1) == norm(cName2);
        }

        /// <summary>
        /// Sends the WhatsApp template (WhatsApp Cloud API, WHATSAPP_PHONE_NUMBER_ID / WHATSAPP_ACCESSTOKEN
        /// as in TorriRelAPI/WhatsappMessage) to the mobile, with the name as body parameter and the
        /// link as the URL button's parameter.
        /// </summary>
        public static bool sendLinkInWhatsApp(string cTemplateName, string cMobile, string cUrl, string cName, string cLanguage = "")
        {
            try
            {
                var body = new
                {
                    messaging_product = "whatsapp", to = "91" + cMobile, type = "template",
                    template = new
                    {
                        name = cTemplateName, language = new { code = string.IsNullOrEmpty(cLanguage) ? "en" : cLanguage },
                        components = new object[] {
                            new { type = "body", parameters = new[] { new { type = "text", text = cName } } },
                            new { type = "button", sub_type = "url", index = "0", parameters = new[] { new { type = "text", text = cUrl } } } }
                    }
                };
                var httpClient = new System.Net.Http.HttpClient();
                httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + ssFunctions.GetKeyData("WHATSAPP_ACCESSTOKEN").Trim());
                var response = httpClient.PostAsync("https://graph.facebook.com/v20.0/" + ssFunctions.GetKeyData("WHATSAPP_PHONE_NUMBER_ID").Trim() + "/messages",
                    new System.Net.Http.StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")).Result;
                return response.IsSuccessStatusCode;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Masks the Aadhaar number in the file through the TorriRel cloud (KeyData AADHAARMASK_URL,
        /// key TORRIREL_REPORTSERVER_KEY): [0] the temporary file name, [1] the masked file's name,
        /// [2] its content in base64 ("" when masking failed).
        /// </summary>
        public static List<string> maskingAadhaarNumberWithTorriRelCloud(string cModule, string cRequestId, string cFileName, byte[] fileBytes)
        {
            string cTempName = cModule + "_" + cRequestId + "_" + cFileName;
            try
            {
                var httpClient = new System.Net.Http.HttpClient();
                httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + ssFunctions.GetKeyData("TORRIREL_REPORTSERVER_KEY").Trim());
                string cRequest = Newtonsoft.Json.JsonConvert.SerializeObject(new { fileName = cTempName, fileBase64 = Convert.ToBase64String(fileBytes) });
                string cResult = httpClient.PostAsync(ssFunctions.GetKeyData("AADHAARMASK_URL").Trim(), new System.Net.Http.StringContent(cRequest, Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;
                dynamic json = Newtonsoft.Json.JsonConvert.DeserializeObject(cResult);
                return new List<string> { cTempName, Convert.ToString(json["fileName"]), Convert.ToString(json["fileBase64"]) };
            }
            catch (Exception)
            {
                return new List<string> { cTempName, "", "" };
            }
        }

        /// <summary>True when every pixel of the image is transparent or white (nothing drawn).</summary>
        public static bool IsBlankImage(byte[] imageBytes)
        {
            using (MemoryStream ms = new MemoryStream(imageBytes))
            using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(ms))
            {
                for (int y = 0; y < bmp.Height; y++)
                    for (int x = 0; x < bmp.Width; x++)
                    {
                        System.Drawing.Color c = bmp.GetPixel(x, y);
                        if (c.A != 0 && !(c.R == 255 && c.G == 255 && c.B == 255)) return false;
                    }
            }
            return true;
        }

        /// <summary>The image as PNG, scaled down step by step until it takes at most nMaxBytes.</summary>
        public static byte[] CompressToMaxSize(byte[] imageBytes, int nMaxBytes)
        {
            using (MemoryStream input = new MemoryStream(imageBytes))
            using (System.Drawing.Image img = System.Drawing.Image.FromStream(input))
            {
                byte[] result = imageBytes;
                for (double scale = 1.0; result.Length > nMaxBytes && scale > 0.05; scale *= 0.8)
                {
                    int w = Math.Max(1, (int)(img.Width * scale)), h = Math.Max(1, (int)(img.Height * scale));
                    using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(img, w, h))
                    using (MemoryStream output = new MemoryStream())
                    {
                        bmp.Save(output, System.Drawing.Imaging.ImageFormat.Png);
                        result = output.ToArray();
                    }
                }
                return result;
            }
        }

        // copied as they stand in area AccountModification (CommonFunctions.AccountModification.cs) and ReKYC (saveTempFile): eSign calls them
        /// <summary>
        /// Deletes the file when it is there.
        /// </summary>
        public static void deleteFile(string cFilePath)
        {
            if (File.Exists(cFilePath)) File.Delete(cFilePath);
        }
        /// <summary>
        /// Converts a document to PDF into cOutDir with LibreOffice (soffice --headless; the INI's
        /// libreOfficePath when it is set) and gives back LibreOffice's output or the error.
        /// </summary>
        public static string ConvertToPdf(string cLibreOfficePath, string cDocFile, string cOutDir)
        {
            try
            {
                var psi = new ProcessStartInfo(string.IsNullOrWhiteSpace(cLibreOfficePath) ? "soffice" : cLibreOfficePath,
                    "--headless --convert-to pdf --outdir \"" + cOutDir + "\" \"" + cDocFile + "\"")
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
        /// A new log file path for a request type: BASE_FOLDER\<reqType>\log\<reqType>[_name][_id]_<time><ext>.
        /// </summary>
        public static string getKYCLogFilepath(string cBaseFolder, string cReqType, string cExtension, string cName = "", string cRequestId = "")
        {
            string cFolder = getFolder(cBaseFolder + "\\" + cReqType + "\\log");
            return cFolder + "\\" + cReqType + (string.IsNullOrEmpty(cName) ? "" : "_" + cName) + (string.IsNullOrEmpty(cRequestId) ? "" : "_" + cRequestId) +
                "_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + cExtension;
        }
        /// <summary>
        /// The exception's message followed by those of its inner exceptions.
        /// </summary>
        public static string getErrorWithInnerException(Exception e)
        {
            return e == null ? "" : e.Message + (e.InnerException == null ? "" : " | " + getErrorWithInnerException(e.InnerException));
        }
        /// <summary>
        /// A JSON value as text; a missing or empty number or boolean gives "0".
        /// </summary>
        public static string JsonToString(Newtonsoft.Json.Linq.JToken jValue, string cType = "String")
        {
            string cRet = Convert.ToString(jValue);
            if (string.IsNullOrEmpty(cRet) && (cType == "Int" || cType == "Double" || cType == "Boolean")) cRet = "0";
            return cRet;
        }
        /// <summary>
        /// Writes the bytes to "temp_<id>_<timestamp>_<file name>" in the folder and gives its path.
        /// </summary>
        public static string saveTempFile(string cFolderPath, string cId, string cFileName, byte[] fileBytes)
        {
            string path = getFolder(cFolderPath) + @"\temp_" + cId + "_" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + "_" + Path.GetFileName(cFileName ?? "");
            File.WriteAllBytes(path, fileBytes);
            return path;
        }
    }
}
