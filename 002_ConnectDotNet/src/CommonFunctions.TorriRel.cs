/*
 * CommonFunctions members called by TorriRelAPIController and HDFCBankAPIController.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Web;
using garvaNor;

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
            string hitTime = SaveApiCallsRequestLog(reference, api, inOut, sourceUrl, apiUrl, hostAddress, requestHeader, requestData, reqType, reqId);
            SaveApiCallsResponseLog(reference, api, inOut, string.IsNullOrEmpty(responseData) ? responseJson : responseData, hitTime, encryptedResponse);
            return hitTime;
        }
        /// <summary>
        /// Logs the request of an API call in APICALLSLOG; gives back its hit time (yyyy-MM-dd HH:mm:ss), which its
        /// response is logged under (callers keep it as hitTime / serverDateTime; pdfEsignSuccess reads it back from the row).
        /// </summary>
        public static string SaveApiCallsRequestLog(string reference, string apiName, string direction, string sourceUrl, string apiUrl,
            string hostAddress, string requestHeader, string requestData = "", string reqType = "", string reqId = "")
        {
            DateTime hitTime = DateTime.Now;
            hitTime = hitTime.AddTicks(-(hitTime.Ticks % TimeSpan.TicksPerSecond));
            try
            {
                executeParameterized("insert into " + ssFunctions.GetDbTableName("APICALLSLOG") +
                    " (HitTime, Reference, ApiName, Direction, SourceUrl, ApiUrl, HostAddress, RequestHeader, RequestData, ReqType, ReqId)" +
                    " values (@hitTime, @reference, @apiName, @direction, @sourceUrl, @apiUrl, @hostAddress, @requestHeader, @requestData, @reqType, @reqId)",
                    new Dictionary<string, object> { { "@hitTime", hitTime }, { "@reference", reference }, { "@apiName", apiName }, { "@direction", direction },
                        { "@sourceUrl", sourceUrl }, { "@apiUrl", apiUrl }, { "@hostAddress", hostAddress }, { "@requestHeader", requestHeader },
                        { "@requestData", requestData }, { "@reqType", reqType }, { "@reqId", reqId } });
            }
            catch (Exception)
            {
            }
            return hitTime.ToString("yyyy-MM-dd HH:mm:ss");
        }
        public static void SaveApiCallsResponseLog(string reference, string apiName, string direction, string responseData, string hitTime, string encryptedResponse = "")
        {
            try
            {
                executeParameterized("update " + ssFunctions.GetDbTableName("APICALLSLOG") +
                    " set ResponseData = @responseData, EncryptedResponse = @encryptedResponse, ResponseTime = getdate()" +
                    " where HitTime = @hitTime and Reference = @reference and ApiName = @apiName and Direction = @direction",
                    new Dictionary<string, object> { { "@responseData", responseData }, { "@encryptedResponse", encryptedResponse }, { "@hitTime", Convert.ToDateTime(hitTime) },
                        { "@reference", reference }, { "@apiName", apiName }, { "@direction", direction } });
            }
            catch (Exception)
            {
            }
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
        public static string getActiveClientBankByAcno(string acNo, string subCd = "")
        {
            DataTable dt = ssConnApp.oApp.oDbEngine.getDtParameterizedQuery("select top 1 SUBCD, BANKCD, ACNO from " + ssFunctions.GetDbTableName("BKMAST") +
                " where ACNO = @acno and Closed = 0 and (@subcd = '' or SUBCD = @subcd)",
                new Dictionary<string, object> { { "@acno", acNo ?? "" }, { "@subcd", (subCd ?? "").Trim() } });
            if (dt.Rows.Count == 0) return "########";
            return Convert.ToString(dt.Rows[0]["SUBCD"]).Trim() + "####" + Convert.ToString(dt.Rows[0]["BANKCD"]).Trim() + "####" + Convert.ToString(dt.Rows[0]["ACNO"]).Trim();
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
        public static string PostForm(string url, NameValueCollection values)
        {
            using (WebClient client = new WebClient())
            {
                return Encoding.UTF8.GetString(client.UploadValues(url, "POST", values));
            }
        }
        public static string getWebIniValue(string section, string key)
        {
            return new INIFile("shrdbms_web.ini").Read(section, key);
        }
    }
}
