/*
 * CommonFunctions members called by the TorriRelAPI folder (MetaAPI, IntegratedAPI and
 * PaymentGatewayAPI controllers, ShareProReportAPI, WhatsappMessage) and by eKYCfunctions.getQSdata
 * that the WhatsApp bot uses for its ReKYC links.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using garvaNor;
using Newtonsoft.Json.Linq;

namespace Connect_DotNet
{
    public partial class CommonFunctions
    {
        /// <summary>
        /// A JSON value (JToken, dynamic or plain) as text; a blank number or flag ("Int", "Double",
        /// "Boolean") gives "0".
        /// </summary>
        public static string JsonToString(object value, string cType = "String")
        {
            string result = Convert.ToString(value);
            if (string.IsNullOrEmpty(result))
            {
                result = (cType == "Int" || cType == "Double" || cType == "Boolean") ? "0" : "";
            }
            return result;
        }

        public static string getErrorWithInnerException(Exception ex)
        {
            return ssFunctions.getErrorWithInnerException(ex);
        }

        public static bool IsValidJson(string value)
        {
            value = (value ?? "").Trim();
            if (!(value.StartsWith("{") && value.EndsWith("}")) && !(value.StartsWith("[") && value.EndsWith("]"))) return false;
            try
            {
                JToken.Parse(value);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Runs an INSERT/UPDATE with parameters on the app's engine; the rows it touched.
        /// </summary>
        public static int executeParameterized(string sql, Dictionary<string, object> parameters)
        {
            SqlConnection connection = ssConnApp.oApp.oDbEngine.oConnection;
            if (connection.State == ConnectionState.Closed) connection.Open();
            using (var cmd = new SqlCommand(sql, connection))
            {
                foreach (KeyValuePair<string, object> item in parameters)
                    cmd.Parameters.AddWithValue(item.Key, item.Value ?? "");
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Logs an outgoing or incoming API call (request and response at once) in APICALLSLOG.
        /// </summary>
        public static string SaveApiCallsLog(string api, string inOut, string sourceUrl, string apiUrl, string hostAddress,
            string requestHeader, string requestData, string responseJson, string responseData, string encryptedResponse,
            string reference, string reqType = "", string reqId = "")
        {
            string logId = SaveApiCallsRequestLog(reference, api, inOut, sourceUrl, apiUrl, hostAddress, requestHeader, requestData, reqType, reqId);
            SaveApiCallsResponseLog(reference, api, inOut, string.IsNullOrEmpty(responseData) ? responseJson : responseData, logId, encryptedResponse);
            return logId;
        }

        /// <summary>
        /// Logs the request of an API call in APICALLSLOG; gives back the log id that its response is logged under.
        /// </summary>
        public static string SaveApiCallsRequestLog(string reference, string apiName, string direction, string sourceUrl, string apiUrl,
            string hostAddress, string requestHeader, string requestData = "", string reqType = "", string reqId = "")
        {
            string logId = Guid.NewGuid().ToString("N");
            try
            {
                executeParameterized("insert into " + ssFunctions.GetDbTableName("APICALLSLOG") +
                    " (LogId, Reference, ApiName, Direction, SourceUrl, ApiUrl, HostAddress, RequestHeader, RequestData, ReqType, ReqId, RequestTime)" +
                    " values (@logId, @reference, @apiName, @direction, @sourceUrl, @apiUrl, @hostAddress, @requestHeader, @requestData, @reqType, @reqId, getdate())",
                    new Dictionary<string, object> { { "@logId", logId }, { "@reference", reference }, { "@apiName", apiName }, { "@direction", direction },
                        { "@sourceUrl", sourceUrl }, { "@apiUrl", apiUrl }, { "@hostAddress", hostAddress }, { "@requestHeader", requestHeader },
                        { "@requestData", requestData }, { "@reqType", reqType }, { "@reqId", reqId } });
            }
            catch (Exception)
            {
            }
            return logId;
        }

        public static void SaveApiCallsResponseLog(string reference, string apiName, string direction, string responseData, string logId, string encryptedResponse = "")
        {
            try
            {
                executeParameterized("update " + ssFunctions.GetDbTableName("APICALLSLOG") +
                    " set ResponseData = @responseData, EncryptedResponse = @encryptedResponse, ResponseTime = getdate()" +
                    " where LogId = @logId and Reference = @reference and ApiName = @apiName and Direction = @direction",
                    new Dictionary<string, object> { { "@responseData", responseData }, { "@encryptedResponse", encryptedResponse }, { "@logId", logId },
                        { "@reference", reference }, { "@apiName", apiName }, { "@direction", direction } });
            }
            catch (Exception)
            {
            }
        }

        public static HttpResponseMessage getHttpPlainTextResponseMessage(HttpRequestMessage request, string text, HttpStatusCode httpStatusCode = HttpStatusCode.OK)
        {
            HttpResponseMessage response = request.CreateResponse(httpStatusCode);
            response.Content = new StringContent(text, Encoding.UTF8, "text/plain");
            return response;
        }

        public static string getHostUserIPAddress(HttpRequestMessage request)
        {
            if (request.Properties.ContainsKey("MS_HttpContext"))
                return ((HttpContextBase)request.Properties["MS_HttpContext"]).Request.UserHostAddress;
            return HttpContext.Current != null ? HttpContext.Current.Request.UserHostAddress : "";
        }

        /// <summary>
        /// The client's open bank account with this number (of the client subcd when given):
        /// "subcd####bankcd####acno", with blanks when there is none.
        /// </summary>
        public static string getActiveClientBankByAcno(string acNo, string subCd)
        {
            DataTable dt = ssConnApp.oApp.oDbEngine.getDtParameterizedQuery("select top 1 SUBCD, BANKCD, ACNO from " + ssFunctions.GetDbTableName("BKMAST") +
                " where ACNO = @acno and Closed = 0 and (@subcd = '' or SUBCD = @subcd)",
                new Dictionary<string, object> { { "@acno", acNo ?? "" }, { "@subcd", (subCd ?? "").Trim() } });
            if (dt.Rows.Count == 0) return "########";
            return Convert.ToString(dt.Rows[0]["SUBCD"]).Trim() + "####" + Convert.ToString(dt.Rows[0]["BANKCD"]).Trim() + "####" + Convert.ToString(dt.Rows[0]["ACNO"]).Trim();
        }

        /// <summary>
        /// Indian grouping with two decimals: 12,34,567.50
        /// </summary>
        public static string formattedAmount(decimal amount)
        {
            NumberFormatInfo nfi = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
            nfi.NumberGroupSizes = new[] { 3, 2 };
            return amount.ToString("#,0.00", nfi);
        }

        /// <summary>
        /// A ledger amount for the client: positive is a debit (Dr, payable by the client), negative a credit (Cr).
        /// </summary>
        public static string decimalAmountToDebitCreditDescription(decimal amount, bool absolute, bool formatted, bool drCr, bool description)
        {
            decimal value = absolute ? Math.Abs(amount) : amount;
            string result = formatted ? formattedAmount(value) : value.ToString("0.00", CultureInfo.InvariantCulture);
            if (drCr && amount != 0) result += amount > 0 ? " Dr" : " Cr";
            if (description && amount != 0) result += amount > 0 ? " (payable by you)" : " (receivable by you)";
            return result;
        }

        /// <summary>
        /// Makes sure LIVEDRCR has its unique index on (bank_txnid, gateway): creating it again fails and is ignored.
        /// </summary>
        public static void createUXliveDrCr()
        {
            try
            {
                ssConnApp.oApp.oDbEngine.ExecuteSql("create unique index UX_LIVEDRCR on " + ssFunctions.GetDbTableName("LIVEDRCR") + " (bank_txnid, gateway)");
            }
            catch (Exception)
            {
            }
        }

        public static DateTime UNIXtimestampToIndianStandardTime(long unixTimestamp)
        {
            DateTime utc = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(unixTimestamp);
            TimeZoneInfo ist;
            try { ist = TimeZoneInfo.FindSystemTimeZoneById("Asia/Kolkata"); }
            catch (TimeZoneNotFoundException) { ist = TimeZoneInfo.FindSystemTimeZoneById("India Standard Time"); }
            return TimeZoneInfo.ConvertTimeFromUtc(utc, ist);
        }

        public static string PostForm(string url, NameValueCollection values)
        {
            using (WebClient client = new WebClient())
            {
                return Encoding.UTF8.GetString(client.UploadValues(url, "POST", values));
            }
        }

        /// <summary>
        /// The values of the key data whose keys start with the prefix.
        /// </summary>
        public static IEnumerable<string> GetSysdataList(string prefix)
        {
            DataTable dt = ssConnApp.oApp.oDbEngine.getDtParameterizedQuery("select cdata from " + ssConnApp.oApp.cAdminDbName + "..sysdata where cdataid like @prefix",
                new Dictionary<string, object> { { "@prefix", prefix + "%" } });
            List<string> list = new List<string>();
            foreach (DataRow dr in dt.Rows) list.Add(Convert.ToString(dr["cdata"]).Trim());
            return list;
        }

        /// <summary>
        /// Logs the client in to the back office (shrdbms) and gives back its session id, or "" when that fails.
        /// </summary>
        public static string getShrdbmsSessionIdByAutoLogin(string ucc, string password, bool newSession, string baseUrl)
        {
            try
            {
                return PostForm(baseUrl + "/shrdbms/autologin.ssnp", new NameValueCollection { { "ucc", ucc }, { "password", password }, { "newsession", newSession ? "1" : "0" } }).Trim();
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// AES-256-CBC with a key and IV derived from the key text; the result is base64.
        /// </summary>
        public static string aesEncryptString(string plainText, string keyText)
        {
            using (Aes aes = aesFromKey(keyText))
            using (ICryptoTransform enc = aes.CreateEncryptor())
            {
                byte[] data = Encoding.UTF8.GetBytes(plainText);
                return Convert.ToBase64String(enc.TransformFinalBlock(data, 0, data.Length));
            }
        }

        public static string aesDecryptString(string cipherText, string keyText)
        {
            using (Aes aes = aesFromKey(keyText))
            using (ICryptoTransform dec = aes.CreateDecryptor())
            {
                byte[] data = Convert.FromBase64String(cipherText);
                return Encoding.UTF8.GetString(dec.TransformFinalBlock(data, 0, data.Length));
            }
        }

        private static Aes aesFromKey(string keyText)
        {
            Aes aes = Aes.Create();
            using (SHA256 sha = SHA256.Create())
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(keyText));
            using (MD5 md5 = MD5.Create())
                aes.IV = md5.ComputeHash(Encoding.UTF8.GetBytes(keyText));
            return aes;
        }

        public static string getWebIniValue(string section, string key)
        {
            return new INIFile("shrdbms_web.ini").Read(section, key);
        }

        public static string getKYCbaseFolderPath()
        {
            return getWebIniValue("KYC", "BASE_FOLDER").Trim();
        }

        public static void CopyFolder(string sourceFolder, string targetFolder)
        {
            if (!Directory.Exists(sourceFolder)) return;
            Directory.CreateDirectory(targetFolder);
            foreach (string file in Directory.GetFiles(sourceFolder))
                File.Copy(file, Path.Combine(targetFolder, Path.GetFileName(file)), true);
            foreach (string folder in Directory.GetDirectories(sourceFolder))
                CopyFolder(folder, Path.Combine(targetFolder, Path.GetFileName(folder)));
        }
    }
}
