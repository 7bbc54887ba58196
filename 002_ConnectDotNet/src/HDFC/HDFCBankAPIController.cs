/*
 * Handles inbound Web API calls that carry a JSON body, choosing a handler by the prog route
 * value. Get(prog) reads the body, checks the caller's address with isIPAuthorized and the licence
 * with IsProgLicenseAvailable, logs any rejection, and then dispatches to the matching update or
 * format handler. Both checks and the dispatch compare prog case-insensitively against the
 * constants below, so a new prog value needs entries in all three places. Settings come from
 * shrdbms_web.ini, section API, and a debugger being attached loosens both checks.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Linq;
using System.Web;
using System.Web.Http;
using Newtonsoft.Json;

namespace Connect_DotNet.HDFC
{
    public partial class HDFCBankAPIController : ApiController
    {
        /// <summary>
        /// Used as the log key name when prog is eCMSAlert.
        /// </summary>
        public const string UserHDFCCoreAlert = "HDFCeCMS";	//	HDFC Core Banking System
        /// <summary>
        /// These tags are the prog values that Get(prog) matches case-insensitively to pick the
        /// checks and the handler.
        /// </summary>
        public const string eCMSAlert = "eCMSAlert";	//	Document is Executed or Freezed Received from HDFC Core Banking System
        public const string eCollection = "eCollection";	//	ICICI eCollection underwriting case Log API
        public const string eCollAxis = "eCollAxis";	//	Axis eCollection underwriting case Log API
        public const string odinFT = "odinFT";
        public const string ICICIeCollection = "ICICIeCollection";	//	New (Version 1.x) ICICI eCollection underwriting case Log API.

        /// <summary>
        /// Without prog, the call only reports a message: 401 in both branches, with text that
        /// depends on whether a body was sent.
        /// </summary>
        [HttpGet]
        public HttpResponseMessage Get()
        {
            string data = Request.Content.ReadAsStringAsync().Result;
            if (String.IsNullOrEmpty(data))
            {
                return Request.CreateResponse(HttpStatusCode.Unauthorized, "Data is not provided!");
            }
            else
            {
                return Request.CreateResponse(HttpStatusCode.Unauthorized, "Please provide valid API endpoint url!");
            }
        }

        /// <summary>
        /// Decides whether userHostAddress may call prog by building one comma-separated allow list
        /// and looking for an exact match.
        /// </summary>
        bool isIPAuthorized(string prog, string userHostAddress)
        {
            bool isIPAuthorized = false;
            string authorizedIPs = "";
            INIFile ini = new INIFile("shrdbms_web.ini");
            bool isDebug = System.Diagnostics.Debugger.IsAttached;
            // A UAT flag set to yes (trimmed, any case) skips the address check for its prog. The
            // eCollection flag also covers eCollectionGetEncrypted.
            if (ini.Read("API", "ECMS_UAT_Response").Trim().ToLower() == "yes".ToLower() && prog.ToLower() == HDFCBankAPIController.eCMSAlert.ToLower()) return (true);
            else if (ini.Read("API", "ICICIeCol_UAT_Response").Trim().ToLower() == "yes".ToLower() && (prog.ToLower() == HDFCBankAPIController.eCollection.ToLower() || prog.ToLower() == "eCollectionGetEncrypted".ToLower())) return (true);
            else if (ini.Read("API", "ECOLL_UAT_Response").Trim().ToLower() == "yes".ToLower() && prog.ToLower() == HDFCBankAPIController.eCollAxis.ToLower()) return (true);
            else
            {
                bool isTesting = ini.Read("API", "ECMS_Test").Trim().ToLower() == "yes".ToLower();
                // The fixed starting list is used only when a debugger is attached or ECMS_Test is
                // yes. Otherwise the list starts empty and only the entries appended below count.
                if (isDebug || isTesting)
                {
                    authorizedIPs = "::1,127.0.0.1,172.21.16.73,172.21.16.74,172.21.16.75,172.21.16.76,172.21.16.77,172.21.16.78,172.21.16.79,172.21.16.80,172.21.16.81,172.21.16.84";
                }
                // The three configured testing values are joined with commas and appended for
                // every prog, not just the one they are named after.
                string additionalIP = ini.Read("API", "ECMS_Testing_IP");
                additionalIP += "," + ini.Read("API", "ICICIeCol_Testing_IP");
                additionalIP += "," + ini.Read("API", "AXSISECol_Testing_IP");
                if (!String.IsNullOrEmpty(additionalIP) && additionalIP != "0") authorizedIPs = authorizedIPs + "," + additionalIP;
                // The eCMSAlert list is appended on its own; the chain below then adds at most one
                // more list. Repeated addresses do no harm, because the loop stops at the first
                // match.
                if (prog.ToLower() == HDFCBankAPIController.eCMSAlert.ToLower()) authorizedIPs += ",175.100.161.31,175.100.161.48,175.100.161.41,175.100.161.32,175.100.161.42,175.100.161.43,175.100.161.44,175.100.161.45,103.120.107.41,103.120.107.48,103.120.107.31,103.120.107.42,175.100.160.57,175.100.160.70,175.100.161.32,175.100.161.31,175.100.161.32,175.100.160.57,175.100.160.58,175.100.162.154,175.100.162.155,175.100.162.200,175.100.162.162,175.100.162.162,175.100.162.154,175.100.162.155,175.100.161.32,175.100.161.41,175.100.161.48,175.100.161.42,175.100.161.43,103.120.107.48,103.120.107.31,103.120.107.41,103.120.107.42,103.120.107.43,103.120.107.43";
                if (prog.ToLower() == eCollAxis.ToLower())
                {
                    authorizedIPs += ",14.141.15.130,14.141.15.131,14.141.15.132,36.255.30.29,36.255.30.30,36.255.31.29,36.255.31.30,59.144.108.20,59.144.108.23,59.144.108.24,59.144.108.25,59.144.108.26,59.144.108.199,59.144.123.146,59.144.123.147,59.144.123.148,103.208.250.29,103.208.250.30,103.208.251.29,103.208.251.30,115.112.84.23,115.112.84.24,115.112.84.25,115.112.84.26,115.112.84.199,119.226.231.26,119.226.231.27,119.226.231.28,122.15.128.143,122.15.128.144,122.15.128.145,122.15.128.146,122.15.128.199,122.15.183.144";
                }
                else if (prog.ToLower() == eCollection.ToLower())
                {
                    authorizedIPs += ",20.44.35.247,103.87.40.138,103.87.40.139,103.87.40.140,103.87.42.133,103.87.42.135,103.87.42.64,203.171.210.19,203.171.211.144,203.27.235.106,203.27.235.113,203.27.235.5,34.87.124.197,34.87.65.11,34.93.50.173,34.93.82.101,34.93.82.102,34.93.82.103,34.93.82.104,34.93.82.105,34.93.82.106,34.93.82.107,34.93.82.108,35.200.226.246,35.200.243.89,35.200.252.162,34.131.10.240,34.131.115.206,34.131.105.115,34.131.189.245,34.131.120.131,34.131.254.255,34.126.217.8,34.131.211.233,34.131.139.164,34.131.136.35,34.131.91.35,34.131.13.176,34.93.82.103,34.93.82.102,35.200.243.89,34.93.82.101,35.200.252.162,34.93.82.108,34.93.82.107,34.93.82.106,34.93.82.105,34.93.82.104,35.200.226.246,34.93.50.173,34.87.65.11,34.87.124.197,35.200.226.246,34.93.50.173,35.244.54.222,106.213.85.253,136.226.255.24,103.87.43.222,103.87.43.226,101.2.197.181,101.2.197.213,101.2.208.13,101.2.208.45,101.2.198.84,101.2.198.116,20.44.35.247";
                }
                else if (prog.ToLower() == odinFT.ToLower())
                {
                    // For odinFT, extra entries come from the admin database key
                    // ODINFT_IPRESTRICTION as a comma-separated string. An empty result adds
                    // nothing.
                    String newEntries = ssConnApp.oApp.oDbEngine.GetSingleField("select " + ssConnApp.oApp.cAdminDbName + ".dbo.getKeyData('ODINFT_IPRESTRICTION',default,default)");
                    if (!String.IsNullOrEmpty(newEntries)) authorizedIPs += "," + newEntries;
                }
                // Because every append starts with a comma, the split can yield empty items. For
                // example, ",a,b" gives "", "a" and "b".
                String[] authorizedIPList = authorizedIPs.Split(',');
                foreach (String ip in authorizedIPList)
                {
                    // An empty item never matches, since userHostAddress must be non-empty and
                    // equal to it. A "*" entry admits any caller, even one with no address.
                    if ((ip == userHostAddress && !String.IsNullOrEmpty(userHostAddress)) || ip == "*")
                    {
                        isIPAuthorized = true;
                        break;
                    }
                }
                return (isIPAuthorized);
            }
        }

        /// <summary>
        /// Maps prog to its licence module name. An unrecognised prog is checked under its own
        /// name.
        /// </summary>
        bool IsProgLicenseAvailable(string prog)
        {
            String licenseModule = prog;
            if (prog.ToLower() == HDFCBankAPIController.eCMSAlert.ToLower()) licenseModule = "HDFCECMS";
            else if (prog.ToLower() == eCollection.ToLower() || prog.ToLower() == "eCollectionGetEncrypted".ToLower()) licenseModule = "ICICIECOLL";
            else if (prog.ToLower() == eCollAxis.ToLower()) licenseModule = "AXISECOLL";
            else if (prog.ToLower() == odinFT.ToLower()) licenseModule = "ODINFUNDSTRANSFER";
            // An attached debugger passes the licence check whatever the module.
            return (garvaNor.ssFunctions.IsLicenseAvailable(licenseModule) || System.Diagnostics.Debugger.IsAttached);
        }

        [HttpGet]
        public HttpResponseMessage Get(String prog)
        {
            // Reads the request body synchronously. An empty body is rejected with 401 before any
            // check runs.
            string data = Request.Content.ReadAsStringAsync().Result;
            if (String.IsNullOrEmpty(data))
            {
                return Request.CreateResponse(HttpStatusCode.Unauthorized, "Data is not provided!");
            }
            else
            {
                string userHostAddress = CommonFunctions.getHostUserIPAddress(Request);
                // The body is parsed as untyped JSON and handed unchanged to the chosen handler.
                dynamic dataRcvd = JsonConvert.DeserializeObject(data);
                try
                {
                    // apiKeyName is only the name the call is logged under.
                    // eCollectionGetEncrypted, eCollAxis and odinFT keep prog itself.
                    String apiKeyName = prog;
                    if (prog.ToLower() == HDFCBankAPIController.eCMSAlert.ToLower()) apiKeyName = HDFCBankAPIController.UserHDFCCoreAlert;
                    else if (prog.ToLower() == eCollection.ToLower()) apiKeyName = "ICICIeColl";
                    String strErrorMsg = "";
                    // Both checks always run. If both fail, the licence message replaces the
                    // address message, because it is assigned second.
                    if (!isIPAuthorized(prog, userHostAddress)) strErrorMsg = "Your IP: " + userHostAddress + ", This ip not registered with us!";
                    if (!IsProgLicenseAvailable(prog)) strErrorMsg = "You do not have licence to access this API! Please contact Fabrikam Systems for support.";
                    if (!String.IsNullOrEmpty(strErrorMsg))
                    {
                        // A rejected call is logged as direction IN with the URL, caller address,
                        // raw body and error text, and then answered with 401.
                        CommonFunctions.SaveApiCallsLog(apiKeyName, "IN", "", Request.RequestUri.AbsoluteUri, userHostAddress, data, "", "", strErrorMsg, "", "", "", "");
                        return Request.CreateResponse(HttpStatusCode.Unauthorized, strErrorMsg);
                    }
                    // Runs for every call that passes both checks, before any handler.
                    CommonFunctions.createUXliveDrCr();
                    // Exactly one handler returns per recognised prog. The comparisons run in
                    // order, and the first match ends the method.
                    if (prog.ToLower() == HDFCBankAPIController.eCMSAlert.ToLower()) return (updateECMSAlert(dataRcvd, userHostAddress));	//Document is Executed or Freezed Received from HDFC Core Banking System
                    if (prog.ToLower() == eCollection.ToLower()) return (updateICICI_ECollection(dataRcvd, userHostAddress));	//Document is Received from ICICI eCollection product for Underwriting stage
                    if (prog.ToLower() == "eCollectionGetEncrypted".ToLower()) return (getICICIeCollectionEncryptedFormat(dataRcvd));
                    if (prog.ToLower() == eCollAxis.ToLower()) return (updateAxis_eColl(dataRcvd, userHostAddress));	//Document is Received from Axis eCollection product for Underwriting stage
                    if (prog.ToLower() == odinFT.ToLower()) return (updateOdinFT(dataRcvd, userHostAddress));
                    // A prog that passes both checks but matches no handler gets 400.
                    return Request.CreateResponse(HttpStatusCode.BadRequest, "This is not a registered API for GET/POST functionality!");
                }
                catch (Exception e)
                {
                    // Any exception from the checks, the logging or a handler becomes a 417
                    // response carrying only the exception message.
                    return Request.CreateResponse(HttpStatusCode.ExpectationFailed, e.Message);
                }
            }
        }

    }
}
