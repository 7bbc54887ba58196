/*
 * Routes Web API requests for WhatsApp-related endpoints. The endpoint name is checked against a
 * license first. The request body is then read, parsed and passed, along with the caller's IP
 * address, to a handler chosen by a case-insensitive match on the endpoint name. Unlicensed
 * endpoints get a 401 response and unknown ones get a 400, both built by CreateResponse.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Script.Serialization;
using System.Web.UI;
using Microsoft.Owin.BuilderProperties;
using QRCoder;

namespace Connect_DotNet.TorriRelAPI
{
    public partial class MetaAPIController : ApiController
    {
        #region InitApiConstants
        public const string apiWhatsappProxy = "whatsappProxy";
        public const string apiWhatsappWebhook = "whatsappWebhook";
        public const string apiWhatsappProxyComplete = "whatsappProxyComplete";
        public const string apiWhatsapp = "whatsapp";
        public const string apiWhatsappSubscribe = "subscribe";

        private const string valueNil = "Nil";
        #endregion

        #region Common functions
        [HttpGet]
        public HttpResponseMessage Get()
        {
            // A request with no endpoint segment always gets this plain-text 401.
            return CommonFunctions.getHttpPlainTextResponseMessage(Request, "Please provide valid API endpoint!", HttpStatusCode.Unauthorized);
        }

        [HttpGet]
        public HttpResponseMessage Get(string endpoint, string prog = "")
        {
            if (!IsLicenseAvailable(endpoint))
            {
                return CreateResponse("You do not have licence to access this API! Please contact Northwind Tools for support.", HttpStatusCode.Unauthorized);
            }

            // The body is read by blocking on the async call, so it is parsed even when the
            // endpoint is reached with GET.
            string content = Request.Content.ReadAsStringAsync().Result;
            dynamic json = geJsonContent(content);
            string ipAddress = CommonFunctions.getHostUserIPAddress(Request);

            // Both sides are lowercased, so "WhatsAppProxy" and "whatsappproxy" reach the same
            // handler.
            if (endpoint.ToLower() == apiWhatsappProxy.ToLower())
            {
                return whatsappProxyConnect(ipAddress, json);
            }
            else if (endpoint.ToLower() == apiWhatsappProxyComplete.ToLower())
            {
                return whatsappProxyCompleteConnect(ipAddress, json);
            }
            else if (endpoint.ToLower() == apiWhatsappWebhook.ToLower())
            {
                return whatsappWebhooksConnect(prog, ipAddress, json);
            }
            else
            {
                return CreateResponse("This is not a registered API for GET/POST functionality! Please provide valid API url!", HttpStatusCode.BadRequest);
            }
        }

        public static bool IsLicenseAvailable(string api)
        {
            string useApi = api;
            // Contains is case-sensitive: "whatsappWebhook" maps to the "WHATSAPP" license key,
            // but "WhatsappWebhook" is looked up under its own name.
            if (api.Contains(apiWhatsapp)) useApi = "WHATSAPP";
            // With a debugger attached, this returns true whatever the license lookup says.
            return garvaNor.ssFunctions.IsLicenseAvailable(useApi) || System.Diagnostics.Debugger.IsAttached;
        }

        private HttpResponseMessage CreateResponse(string responseContent, HttpStatusCode httpStatusCode, string mediaType = "application/json")
        {
            var response = Request.CreateResponse(httpStatusCode);
            // The body is always UTF-8, and it is labelled as JSON unless the caller passes
            // another media type.
            response.Content = new StringContent(responseContent, Encoding.UTF8, mediaType);
            return response;
        }
        #endregion
    }
}
