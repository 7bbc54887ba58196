/*
 * CommonFunctions members called by the classes and pages of the top folder: error
 * text, JSON values as text, the JSON answer of AJAX saves, the status log STFINACTIVELOG, the log of outgoing/incoming API calls (table ApiCallsLog), Base64
 * test, the CVL KRA AES helpers, SHA256Encode, the TorriRel cloud URL, statements run by the
 * DP / trading-member / KYC cross-verification pages (ExecQuery) and the first-load test of a page.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Text;
using garvaNor;
using Newtonsoft.Json.Linq;

namespace Connect_DotNet
{
    public partial class CommonFunctions
    {
        /// <summary>SHA-256 of the UTF-8 text as lower-case hex (the signedData of the TorriRel cloud calls).</summary>
        public static string SHA256Encode(string cText)
        {
            using (SHA256 sha = SHA256.Create())
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(cText))).Replace("-", "").ToLower();
        }

        /// <summary>Base URL of the TorriRel cloud (key TORRIREL_CLOUD_URL), ending in "/".</summary>
        public static string getTorriRelCloudBaseURL()
        {
            return ssFunctions.GetKeyData("TORRIREL_CLOUD_URL", "", 0).Trim().TrimEnd('/') + "/";
        }

        /// <summary>The message of the exception followed by those of its inner exceptions.</summary>
        public static string getErrorWithInnerException(Exception ex)
        {
            string cRet = ex.Message;
            for (Exception inner = ex.InnerException; inner != null; inner = inner.InnerException)
                cRet += " ---> " + inner.Message;
            return cRet;
        }

        /// <summary>A JSON value as text; a missing/empty number or boolean gives "0".</summary>
        public static string JsonToString(JToken jValue, string cType = "String")
        {
            string cRet = Convert.ToString(jValue);
            if (string.IsNullOrEmpty(cRet))
                cRet = (cType == "Int" | cType == "Double" | cType == "Boolean") ? "0" : "";
            return cRet;
        }

        public static bool IsBase64String(string cText)
        {
            if (string.IsNullOrEmpty(cText) || cText.Length % 4 != 0) return false;
            try { Convert.FromBase64String(cText); return true; }
            catch (FormatException) { return false; }
        }

        /// <summary>Answered calls of the API under the reference, newest first; an empty argument does not filter.</summary>
        public static ssDataTable getApiCallsLog(string direction, string apiName, string hitTime, string reference, string apiUrl, string reqType, string reqId)
        {
            return new ssDataTable("ApiCallsLog", "SELECT * FROM " + ssFunctions.GetDbTableName("ApiCallsLog") +
                " WHERE Direction = @direction AND ApiName = @apiName AND Reference = @reference AND ResponseTime IS NOT NULL" +
                " AND (@hitTime = '' OR CONVERT(varchar(19), HitTime, 120) = @hitTime) AND (@apiUrl = '' OR ApiUrl = @apiUrl)" +
                " AND (@reqType = '' OR ReqType = @reqType) AND (@reqId = '' OR ReqId = @reqId) ORDER BY ResponseTime DESC", false,
                new Dictionary<string, object> { { "@direction", direction ?? "" }, { "@apiName", apiName ?? "" }, { "@hitTime", hitTime ?? "" },
                    { "@reference", reference ?? "" }, { "@apiUrl", apiUrl ?? "" }, { "@reqType", reqType ?? "" }, { "@reqId", reqId ?? "" } });
        }

        /// <summary>CVL KRA (key CVL_KRA_AESKEY): AES-CBC with a fresh IV, given as "base64(IV):base64(data)"; the key is Base64.</summary>
        public static string aesEncryptCVLKRA(string plainText, string base64Key)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Convert.FromBase64String(base64Key.Trim());
                aes.GenerateIV();
                byte[] data = Encoding.UTF8.GetBytes(plainText);
                byte[] enc = aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length);
                return Convert.ToBase64String(aes.IV) + ":" + Convert.ToBase64String(enc);
            }
        }

        public static string aesDecryptCVLKRA(string encryptedText, string base64Key)
        {
            string[] parts = encryptedText.Split(':');
            using (Aes aes = Aes.Create())
            {
                aes.Key = Convert.FromBase64String(base64Key.Trim());
                aes.IV = Convert.FromBase64String(parts[0]);
                byte[] data = Convert.FromBase64String(parts[1]);
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>Answers an AJAX save (?buttonclicked) with {"success": …, "message": …} in place of the page.</summary>
        public void GetJson(System.Web.HttpResponse response, string cMessage, bool lSuccess = false)
        {
            response.Clear();
            response.ContentType = "application/json";
            response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(new { success = lSuccess, message = cMessage }));
            response.Flush();
            response.SuppressContent = true;
            System.Web.HttpContext.Current.ApplicationInstance.CompleteRequest();
        }

        /// <summary>Adds a status row for an entity (client, lead …) to STFINACTIVELOG; escalation date/time may be empty.</summary>
        public void InsertSTFInactivelog(string cLogCd, string cOrgCode, string cEntityType, string cEntityCd, string cLogDate,
            string cStatusCd, string cBooked, string cRemarks, string cEscalateDateTime)
        {
            ExecuteApiLog("INSERT INTO " + ssFunctions.GetDbTableName("STFINACTIVELOG") +
                " (LOGCD, ORGCODE, ENTITYTYPE, ENTITYCD, LOGDATE, STATUSCD, BOOKED, REMARKS, ESCALATEDATETIME)" +
                " VALUES (@logCd, @orgCode, @entityType, @entityCd, @logDate, @statusCd, @booked, @remarks, @escalate)",
                new Dictionary<string, object> { { "@logCd", cLogCd }, { "@orgCode", cOrgCode ?? "" }, { "@entityType", cEntityType },
                    { "@entityCd", cEntityCd ?? "" }, { "@logDate", cLogDate }, { "@statusCd", (cStatusCd ?? "").Trim() },
                    { "@booked", Convert.ToBoolean(cBooked) }, { "@remarks", cRemarks ?? "" }, { "@escalate", cEscalateDateTime ?? "" } });
        }

        /// <summary>Runs a statement (INSERT/UPDATE …) on the program's database (ssConnApp.oApp's engine); the rows it touched.</summary>
        public int ExecQuery(string cSql)
        {
            SqlConnection oConnection = ssConnApp.oApp.oDbEngine.oConnection;
            if (oConnection.State == System.Data.ConnectionState.Closed) oConnection.Open();
            return SqlHelper.ExecuteNonQuery(oConnection, System.Data.CommandType.Text, cSql);
        }

        public int ExecuteQuery(string cSql) { return ExecQuery(cSql); }

        /// <summary>The Fusion EMS client table (FUSION_CLTMAS_EMSONLY) is kept in the program's database too.</summary>
        public int ExecQuery_ODBC(string cSql) { return ExecQuery(cSql); }

        /// <summary>True on a page's first request: neither a postback nor a callback.</summary>
        public object hasPageLoadedForTheFirstTime()
        {
            System.Web.UI.Page oPage = System.Web.HttpContext.Current.Handler as System.Web.UI.Page;
            return oPage != null && !oPage.IsPostBack && !oPage.IsCallback;
        }

        private static void ExecuteApiLog(string cSql, Dictionary<string, object> parameters)
        {
            using (SqlCommand oCmd = new SqlCommand(cSql, garvaNor.ssApp.oApp.oDbEngine.oConnection))
            {
                foreach (var p in parameters) oCmd.Parameters.AddWithValue(p.Key, p.Value);
                oCmd.ExecuteNonQuery();
            }
        }
    }
}
