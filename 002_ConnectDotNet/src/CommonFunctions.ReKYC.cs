/*
 * CommonFunctions members called by the re-KYC flow (ReKYC/, eKYC/ReKYCFunctions.cs,
 * eKYC/eKYCfunctions.cs). sendInstantEmail, sendInstantSMS, GenerateOTP and getSessionToString
 * are the private copies of ReKYC/accountModification.ChangeHandlers and .Submit, made shared.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using garvaNor;

namespace Connect_DotNet
{
    public partial class CommonFunctions
    {
        /// <summary>
        /// True when the date is blank or the empty date 1900-01-01.
        /// </summary>
        public static bool isDateTimeEmpty(string cDateTime)
        {
            DateTime dt;
            return string.IsNullOrWhiteSpace(cDateTime) || !DateTime.TryParse(cDateTime, out dt) || dt.Date <= new DateTime(1900, 1, 1);
        }

        /// <summary>
        /// The company codes of COLIST joined by commas, each quoted when lQuoted.
        /// </summary>
        public static string getCoListAsCommaSeparated(bool lQuoted)
        {
            ssDataTable dt = ssFunctions.getDataTable("COLIST", "", "co");
            return string.Join(",", dt.Rows.Cast<System.Data.DataRow>().Select(r => lQuoted ? "'" + Convert.ToString(r["co"]).Trim() + "'" : Convert.ToString(r["co"]).Trim()));
        }

        /// <summary>
        /// The mobile number with all but its last four digits masked.
        /// </summary>
        public static string MaskMobile(string cMobile)
        {
            cMobile = (cMobile ?? "").Trim();
            return cMobile.Length <= 4 ? cMobile : new string('X', cMobile.Length - 4) + cMobile.Substring(cMobile.Length - 4);
        }

        /// <summary>
        /// The e-mail address with its name part masked after the first two characters.
        /// </summary>
        public static string MaskEmail(string cEmail)
        {
            cEmail = (cEmail ?? "").Trim();
            int at = cEmail.IndexOf('@');
            if (at <= 2) return cEmail;
            return cEmail.Substring(0, 2) + new string('*', at - 2) + cEmail.Substring(at);
        }

        /// <summary>
        /// Logs the client in to the back office's web login (cBaseUrl/shrdbms/, or the back office's
        /// root RootUrl of the INI when that is set) and gives back the new back-office session id, or
        /// "" on failure.
        /// </summary>
        public static string getShrdbmsSessionIdByAutoLogin(string cUserId, string cPassword, bool lClient, string cBaseUrl)
        {
            try
            {
                string cRootUrl = new INIFile("shrdbms_web.ini").Read("Shrdbms", "RootUrl").Trim();
                if (!string.IsNullOrEmpty(cRootUrl)) cBaseUrl = System.Text.RegularExpressions.Regex.Replace(cRootUrl.TrimEnd('/'), "/shrdbms$", "");
                using (WebClient client = new WebClient())
                {
                    NameValueCollection form = new NameValueCollection();
                    form["userid"] = cUserId;
                    form["password"] = cPassword;
                    form["type"] = lClient ? "CLIENT" : "USER";
                    return Encoding.UTF8.GetString(client.UploadValues(cBaseUrl.TrimEnd('/') + "/shrdbms/autoLogin", form)).Trim();
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// AES-CBC encryption to Base64. The key is the SHA-256 of cKey when lHashKey, else its own
        /// bytes (16, 24 or 32); the IV is the key's first 16 bytes.
        /// </summary>
        public static string aesEncryptString(string cPlainText, string cKey, bool lHashKey = true)
        {
            using (Aes aes = aesFromKey(cKey, lHashKey))
            using (ICryptoTransform enc = aes.CreateEncryptor())
            {
                byte[] bytes = Encoding.UTF8.GetBytes(cPlainText);
                return Convert.ToBase64String(enc.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        /// <summary>
        /// The reverse of aesEncryptString with the same key and flag; "" when the text is no such
        /// cipher text (a spoilt link), which the callers treat as missing data.
        /// </summary>
        public static string aesDecryptString(string cCipherText, string cKey, bool lHashKey = true)
        {
            try
            {
                using (Aes aes = aesFromKey(cKey, lHashKey))
                using (ICryptoTransform dec = aes.CreateDecryptor())
                {
                    byte[] bytes = Convert.FromBase64String(cCipherText);
                    return Encoding.UTF8.GetString(dec.TransformFinalBlock(bytes, 0, bytes.Length));
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        private static Aes aesFromKey(string cKey, bool lHashKey)
        {
            byte[] key = Encoding.UTF8.GetBytes(cKey);
            if (lHashKey)
                using (SHA256 sha = SHA256.Create()) key = sha.ComputeHash(key);
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = key;
            aes.IV = key.Take(16).ToArray();
            return aes;
        }

        /// <summary>
        /// True when every pixel of the image is transparent or white (nothing drawn).
        /// </summary>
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

        /// <summary>
        /// The image as PNG, scaled down step by step until it takes at most nMaxBytes.
        /// </summary>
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

        /// <summary>
        /// Writes the bytes to "temp_<id>_<timestamp>_<file name>" in the folder and gives its path.
        /// </summary>
        public static string saveTempFile(string cFolderPath, string cId, string cFileName, byte[] fileBytes)
        {
            string path = getFolder(cFolderPath) + @"\temp_" + cId + "_" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + "_" + Path.GetFileName(cFileName ?? "");
            File.WriteAllBytes(path, fileBytes);
            return path;
        }

        public static void ReplaceTextInWordDocumentPart(DocumentFormat.OpenXml.Packaging.HeaderPart part, string cFind, string cReplace)
        {
            ReplaceText(part.Header, cFind, cReplace);
        }

        public static void ReplaceTextInWordDocumentPart(DocumentFormat.OpenXml.Packaging.FooterPart part, string cFind, string cReplace)
        {
            ReplaceText(part.Footer, cFind, cReplace);
        }

        private static void ReplaceText(DocumentFormat.OpenXml.OpenXmlElement root, string cFind, string cReplace)
        {
            if (root == null || string.IsNullOrEmpty(cFind)) return;
            foreach (var text in root.Descendants<DocumentFormat.OpenXml.Wordprocessing.Text>())
                if (text.Text.Contains(cFind)) text.Text = text.Text.Replace(cFind, cReplace ?? "");
        }

        /// <summary>
        /// The posted file's name and its content as an Encoding.Default string (keys fileName,
        /// fileExtension, fileContentBase64, fileContentEncodingDefault); empty when nothing came.
        /// </summary>
        public static NameValueCollection getHttpPostedFileInfo(System.Web.HttpPostedFile postedFile)
        {
            NameValueCollection nvcFile = new NameValueCollection();
            if (postedFile != null && postedFile.ContentLength > 0)
            {
                byte[] byteFile;
                using (BinaryReader sr = new BinaryReader(postedFile.InputStream)) byteFile = sr.ReadBytes(postedFile.ContentLength);
                nvcFile.Add("fileName", postedFile.FileName);
                nvcFile.Add("fileExtension", Path.GetExtension(postedFile.FileName).Replace(".", ""));
                nvcFile.Add("fileContentBase64", Convert.ToBase64String(byteFile));
                nvcFile.Add("fileContentEncodingDefault", Encoding.Default.GetString(byteFile));
            }
            return nvcFile;
        }

        /// <summary>
        /// Sends the WhatsApp template (body parameters: name, link) to the mobile through the
        /// WhatsApp Cloud API with the WHATSAPP_PHONE_NUMBER_ID / WHATSAPP_ACCESSTOKEN key data, when
        /// the WHATSAPP licence is there. Gives false when not sent.
        /// </summary>
        public static bool sendLinkInWhatsApp(string cTemplate, string cMobile, string cLink, string cName, string cAppType = "")
        {
            try
            {
                if (!ssFunctions.IsLicenseAvailable("WHATSAPP")) return false;
                string json = Newtonsoft.Json.JsonConvert.SerializeObject(new
                {
                    messaging_product = "whatsapp",
                    to = cMobile,
                    type = "template",
                    template = new
                    {
                        name = cTemplate,
                        language = new { code = "en" },
                        components = new[] { new { type = "body", parameters = new[] { new { type = "text", text = cName }, new { type = "text", text = cLink } } } }
                    }
                });
                using (WebClient client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.Authorization] = "Bearer " + ssFunctions.GetKeyData("WHATSAPP_ACCESSTOKEN").Trim();
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    client.UploadString(TorriRelAPI.WhatsappMessage.GraphUrl + "/v20.0/" + ssFunctions.GetKeyData("WHATSAPP_PHONE_NUMBER_ID").Trim() + "/messages", json);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// True when both names have the same words, whatever their case, order, spacing and dots.
        /// </summary>
        public static bool IsSamePersonName(string cName1, string cName2)
        {
            Func<string, string> words = n => string.Join(" ", System.Text.RegularExpressions.Regex.Split((n ?? "").ToUpper().Replace(".", " "), @"\s+")
                .Where(w => w.Length > 0).OrderBy(w => w));
            return words(cName1) == words(cName2);
        }

        /// <summary>
        /// The subject of the signer's certificate (UserX509Certificate) in a Protean eSign response; "" when none.
        /// </summary>
        public static string getProteanEsignSubject(System.Xml.XmlDocument xmlDoc)
        {
            var nodes = xmlDoc.GetElementsByTagName("UserX509Certificate");
            try { return nodes.Count == 0 ? "" : new System.Security.Cryptography.X509Certificates.X509Certificate2(Convert.FromBase64String(nodes[0].InnerText.Trim())).Subject; }
            catch (Exception) { return ""; }
        }

        /// <summary>
        /// The value of one attribute (CN, T …) of a certificate subject; "" when absent.
        /// </summary>
        public static string getProteanEsignCertificateAttribute(string cSubject, string cAttribute)
        {
            var m = System.Text.RegularExpressions.Regex.Match(cSubject ?? "", @"(?:^|,)\s*" + cAttribute + @"=(""[^""]*""|[^,]*)");
            return m.Success ? m.Groups[1].Value.Trim().Trim('"') : "";
        }
    }
}
