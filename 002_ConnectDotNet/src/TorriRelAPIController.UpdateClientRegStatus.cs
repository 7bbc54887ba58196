/*
 * Passes a client registration status change to the application's own updateClientRegStatus.ssnp
 * endpoint with an HTTP GET and reports its answer. ucc and status are required and segments is
 * optional. The reply text decides statusCd: 1 when it contains "Success:", otherwise 0.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Dynamic;
using System.Web;
using System.Web.Http;
using System.Web.UI.WebControls;
using System;
using System.Security.Policy;

namespace Connect_DotNet
{
    public partial class TorriRelAPIController : ApiController
    {
        private HttpResponseMessage updateClientRegStatus(dynamic jContent)
        {
            try
            {
                //DYNAMICURL API CALL STARTS FROM HERE
                string apikey = "YOUR_API_KEY";
                string ucc = JsonToString(jContent["ucc"]);
                string status = JsonToString(jContent["status"]);
                string segment = JsonToString(jContent["segments"]);

                // Missing inputs return 401 Unauthorized, not 400, with a plain string body.
                if (string.IsNullOrEmpty(ucc))
                    return Request.CreateResponse(HttpStatusCode.Unauthorized, "ucc is not provided!");

                if (string.IsNullOrEmpty(status))
                    return Request.CreateResponse(HttpStatusCode.Unauthorized, "status is not provided! The status values can be: Active, Suspended, Dormant, ReActivated, Closed");

                string sURL = ssConnApp.oApp.cRootUrl + "/updateClientRegStatus.ssnp";
                string chkURL = "?apikey=" + apikey;

                // Values are percent-encoded. For example, ucc "AB 12" and status "Active" give
                // "&ucc=AB%2012&status=Active".
                chkURL = chkURL + "&ucc=" + Uri.EscapeDataString(ucc) + "&status=" + Uri.EscapeDataString(status);

                // The body key is segments, but it is forwarded as segment and only when
                // non-empty.
                if (!string.IsNullOrEmpty(segment))
                {
                    chkURL = chkURL + "&segment=" + Uri.EscapeDataString(segment);
                }

                string fullURL = sURL + chkURL;

                // WebRequest.GetResponse throws a WebException on an error HTTP status, which
                // lands in the catch as a 417.
                WebRequest tRequest = WebRequest.Create(fullURL);
                string response;
                using (WebResponse tResponse = tRequest.GetResponse())
                using (StreamReader reader = new StreamReader(tResponse.GetResponseStream()))
                {
                    response = reader.ReadToEnd();
                }


                var resp = new { statusCd = 0, statusMsg = response };
                // Success is judged only by the substring "Success:" in the reply. The reply text
                // is returned either way with HTTP 200.
                if (response.Contains("Success:"))
                {
                    resp = new { statusCd = 1, statusMsg = response };
                }
                return Request.CreateResponse(HttpStatusCode.OK, resp, JsonMediaTypeFormatter.DefaultMediaType);
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.ExpectationFailed, ex.Message);

            }
        }
    }
}
