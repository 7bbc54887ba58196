/*
 * Wraps a message, a success flag and an HTTP status into a JSON reply shaped {success, message};
 * called with no arguments it sends 200, success 1 and a save confirmation.
 */
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Net.Http.Formatting;

namespace Connect_DotNet
{
    public partial class TorriRelAPIController : ApiController
    {
        private HttpResponseMessage createJsonResponse(string resMsg = "Data save Successfully in SharePro", int successStatus = 1,
          HttpStatusCode httpStatusCode = HttpStatusCode.OK)
        {
            return Request.CreateResponse(httpStatusCode, new { success = successStatus, message = resMsg }, JsonMediaTypeFormatter.DefaultMediaType);
        }
    }
}
