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
        public static string getFullName(string cFirstName, string cMiddleName, string cLastName)
        {
            return string.Join(" ", new[] { cFirstName, cMiddleName, cLastName }.Select(x => (x ?? "").Trim()).Where(x => x != ""));
        }

        /// <summary>Ten digits, the first 6 to 9 (Indian mobile number).</summary>
        public static bool IsValidMobileNumber(string cMobile)
        {
            return Regex.IsMatch(cMobile ?? "", @"^[6-9][0-9]{9}$");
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

        // the other members eSign calls stand in CommonFunctions.AccountModification.cs and CommonFunctions.ReKYC.cs (saveTempFile)
    }
}
