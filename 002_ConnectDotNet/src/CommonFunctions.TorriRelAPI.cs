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

        public static HttpResponseMessage getHttpPlainTextResponseMessage(HttpRequestMessage request, string text, HttpStatusCode httpStatusCode = HttpStatusCode.OK)
        {
            HttpResponseMessage response = request.CreateResponse(httpStatusCode);
            response.Content = new StringContent(text, Encoding.UTF8, "text/plain");
            return response;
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

        public static DateTime UNIXtimestampToIndianStandardTime(long unixTimestamp)
        {
            DateTime utc = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(unixTimestamp);
            TimeZoneInfo ist;
            try { ist = TimeZoneInfo.FindSystemTimeZoneById("Asia/Kolkata"); }
            catch (TimeZoneNotFoundException) { ist = TimeZoneInfo.FindSystemTimeZoneById("India Standard Time"); }
            return TimeZoneInfo.ConvertTimeFromUtc(utc, ist);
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
        /// The effect date of the client's last activation or reactivation (ReKYC ConfirmDetails and the WhatsApp bot).
        /// </summary>
        public static string GetLastActiveReactivatedReqDate(string subcd, ssConnectApplication oVars)
        {
            string cFunction = "select Top 1 effectdate from " + oVars.cDbName + "..DLMAST_REG2 where subcd='" + subcd + "' AND status in ('REACTIVATED', 'ACTIVE') order by effectdate desc" ;
            return oVars.oDbEngine.GetSingleField(cFunction).Trim();
        }

    }
}
