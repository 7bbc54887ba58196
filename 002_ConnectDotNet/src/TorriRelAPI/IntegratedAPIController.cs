/*
 * A Web API controller that takes a JSON body on GET requests and routes it by the `prog` value to
 * the handler for that integration. The caller's IP check runs first, then the licence check, and
 * only then the dispatch, so an unlicensed program never reaches its handler. The program names
 * are matched case-insensitively against the constants below. Any exception thrown inside the
 * dispatch comes back as 417 with the exception message.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Web.Http;

using Connect_DotNet.TorriRelAPI;
using Newtonsoft.Json;
using Connect_DotNet;
using System.Web.UI;

namespace Connect_DotNet.TorriRelAPI
{
    public partial class IntegratedAPIController : ApiController
    {
        /// <summary>
        /// Each key is compared against `prog` after both sides are lowered, so "ODINFW" and
        /// "odinfw" both select the same branch.
        /// </summary>
        public const string odinFW = "odinFW";
        public const string rupeeseedBrokerage = "rupeeseedBrokerage";
        public const string NSDLEPI = "NSDLEPI";
        public const string NSDLCMA = "NSDLCMA";
        public const string CVLKRA = "CVLKRA";
        [HttpGet]
        public HttpResponseMessage Get()
        {
            // Blocks on the body synchronously. Both branches answer 401, so the body only changes
            // which message the caller sees.
            string content = Request.Content.ReadAsStringAsync().Result;
            if (string.IsNullOrEmpty(content))
            {
                return Request.CreateResponse(HttpStatusCode.Unauthorized, "Data is not provided!");
            }

            return Request.CreateResponse(HttpStatusCode.Unauthorized, "Please provide valid API endpoint url!");
        }
        /// <summary>
        /// The NSDL, CVL and rupeeseed programs pass without any address check. Other programs must
        /// match an entry in a comma-separated allow list built from the steps below.
        /// </summary>
        private bool isIPAuthorized(string prog, string userHostAddress)
        {
            if (prog.ToLower() == NSDLEPI.ToLower())
            {
                return true;
            }
            else if (prog.ToLower() == NSDLCMA.ToLower())
            {
                return true;
            }
            else if (prog.ToLower() == rupeeseedBrokerage.ToLower())
            {
                return true;
            }
            else if (prog.ToLower() == CVLKRA.ToLower())
            {
                return true;
            }
            else
            {
                bool _isAuthorized = false;
                string _validIP = "";
                // With a debugger attached, loopback callers are admitted for every program that
                // reaches this branch.
                if (System.Diagnostics.Debugger.IsAttached) _validIP = "::1,127.0.0.1";

                if (prog.ToLower() == odinFW.ToLower())
                {
                    string _ip = ssConnApp.oApp.oDbEngine.GetSingleField(@"select " + ssConnApp.oApp.cAdminDbName + ".dbo.getKeyData('ODINFT_IPRESTRICTION',default,default)");
                    if (!string.IsNullOrEmpty(_ip)) _validIP = _validIP + "," + _ip;

                    _ip = ssConnApp.oApp.oDbEngine.GetSingleField(@"select " + ssConnApp.oApp.cAdminDbName + ".dbo.getKeyData('ODINFW_IPRESTRICTION',default,default)");
                    if (!string.IsNullOrEmpty(_ip)) _validIP = _validIP + "," + _ip;
                }
                string[] authIP = _validIP.Split(new Char[] { ',' });
                foreach (string ip in authIP)
                {
                    // The empty entry never matches, because an empty host address is refused
                    // here. An entry of "*" admits any caller.
                    if ((ip == userHostAddress && !string.IsNullOrEmpty(userHostAddress)) || ip == "*")
                    {
                        _isAuthorized = true;
                        break;
                    }
                }
                return _isAuthorized;
            }
        }
        /// <summary>
        /// Only odinFW and programs outside the fixed set reach the licence lookup. odinFW is
        /// looked up under a different licence name, and an attached debugger overrides a missing
        /// licence.
        /// </summary>
        private bool IsProgLicenseAvailable(string prog)
        {
            if (prog.ToLower() == NSDLEPI.ToLower())
            {
                return true;
            }
            else if (prog.ToLower() == NSDLCMA.ToLower())
            {
                return true;
            }
            else if (prog.ToLower() == CVLKRA.ToLower())
            {
                return true;
            }
            else
            {
                string _prog = prog;
                if (prog.ToLower() == odinFW.ToLower()) _prog = "ODINFUNDSWITHDRAWAL";

                if (prog.ToLower() == rupeeseedBrokerage.ToLower())
                {
                    return true;
                }
                else
                {
                    return garvaNor.ssFunctions.IsLicenseAvailable(_prog) || System.Diagnostics.Debugger.IsAttached;
                }
            }
        }
        [HttpGet]
        public HttpResponseMessage Get(string prog, string optional1 = "", string optional2 = "")
        {
            string content = Request.Content.ReadAsStringAsync().Result;
            if (string.IsNullOrEmpty(content))
            {
                return Request.CreateResponse(HttpStatusCode.Unauthorized, "Data is not provided!");
            }

            string _userHostAddress = CommonFunctions.getHostUserIPAddress(Request);
            // The JSON is parsed before the try block, so a malformed body throws here and is not
            // turned into the 417 response below.
            dynamic data = JsonConvert.DeserializeObject(content);

            try
            {
                // For an unlisted program, the allow list holds only the loopback addresses, and
                // only under a debugger. Remote callers therefore usually stop at this 401.
                if (!isIPAuthorized(prog, _userHostAddress))
                {
                    return Request.CreateResponse(HttpStatusCode.Unauthorized, "Your IP: " + _userHostAddress + ", This ip not registered with us!");
                }
                bool _isLicAvail = IsProgLicenseAvailable(prog);
                if (!_isLicAvail)
                {
                    return Request.CreateResponse(HttpStatusCode.Unauthorized, "You do not have licence to access this API! Please contact Northwind Labs for support.");
                }
                // optional1 is forwarded only to the NSDL and CVL handlers.
                if (prog.ToLower() == odinFW.ToLower())
                {
                    return updateOdinFW(data, _userHostAddress);
                }
                if (prog.ToLower() == rupeeseedBrokerage.ToLower())
                {
                    return displayRupeeseedBrokerage(data, _userHostAddress);
                }
                if (prog.ToLower() == NSDLEPI.ToLower())
                {
                    return handleNsdlEpiResponse(data, _userHostAddress, optional1);
                }
                if (prog.ToLower() == NSDLCMA.ToLower())
                {
                    return handleNsdlCmaResponse(data, _userHostAddress, optional1);
                }
                if (prog.ToLower() == CVLKRA.ToLower())
                {
                    return handleCvlKraResponse(data, _userHostAddress, optional1);
                }
                // Reached only when an unlisted program passed both checks, for example a loopback
                // call made while a debugger is attached.
                return Request.CreateResponse(HttpStatusCode.BadRequest, "This is not a registered API for GET/POST functionality!");
            }
            catch (Exception err)
            {
                // A null `prog` fails at its first ToLower inside the try and also ends here.
                return Request.CreateResponse(HttpStatusCode.ExpectationFailed, err.Message);
            }
        }
    }
}
