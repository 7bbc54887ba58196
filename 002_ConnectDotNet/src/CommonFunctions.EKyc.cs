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
        public static string getFullName(string cFirstName, string cMiddleName, string cLastName)
        {
            return string.Join(" ", new[] { cFirstName, cMiddleName, cLastName }.Select(x => (x ?? "").Trim()).Where(x => x != ""));
        }

        /// <summary>Ten digits, the first 6 to 9 (Indian mobile number).</summary>
        public static bool IsValidMobileNumber(string cMobile)
        {
            return Regex.IsMatch(cMobile ?? "", @"^[6-9][0-9]{9}$");
        }

        private static Aes aesWithKey(string cKey)
        {
            Aes aes = Aes.Create();
            aes.Key = Encoding.UTF8.GetBytes(cKey);
            aes.IV = aes.Key.Take(16).ToArray();
            return aes;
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

    }
}
