/*
 * Two WhatsApp entry points of the controller. The first forwards a caller's complete message JSON
 * unchanged through WhatsappMessage.SendMessage and logs the outbound call. The second serves
 * Meta's webhook URL. It picks subscription verification or event handling from the hub.mode query
 * value, and it logs the inbound request and its response only when the WHATSAPP_WEBHOOKS_SAVELOG
 * key reads Yes.
 */
using System;
using System.Net;
using garvaNor;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json.Converters;
using System.Web.Http;
using System.Net.NetworkInformation;

namespace Connect_DotNet.TorriRelAPI
{
    public partial class MetaAPIController : ApiController
    {
        public HttpResponseMessage whatsappProxyCompleteConnect(string userHostAddress,
            dynamic jContent)
        {
            HttpResponseMessage hrm;

            // A blank or malformed body is answered with 401 before anything is sent.
            if (IsJsonBlank(jContent))
            {
                hrm = Request.CreateResponse(HttpStatusCode.Unauthorized,
                    "Data is not provided or is structured incorrectly!");

                return hrm;
            }

            try
            {
                string jsonString = Convert.ToString(jContent);

                // Only the "to" value is kept, and it fills the raw-request slot of the log.
                string rawRequest = CommonFunctions.JsonToString(
                                        jContent.to);

                WhatsappMessage whatsappMessageObj = new WhatsappMessage();
                whatsappMessageObj.reqJsonString = jsonString;

                string response = whatsappMessageObj.SendMessage();

                //Save API call logs
                CommonFunctions.SaveApiCallsLog(apiWhatsapp, "OUT",
                    Request.RequestUri.AbsoluteUri,
                    whatsappMessageObj.url,
                    userHostAddress, jsonString,
                    whatsappMessageObj.reqJsonString, response, response,
                    "", rawRequest, "", "");

                // The status code is whatsappMessageObj.resultStatus, so the sender's result
                // status is passed back to the caller.
                hrm = CreateResponse(response, whatsappMessageObj.resultStatus, "application/json");
                return hrm;
            }
            catch (HttpRequestException ex)
            {
                // Only HttpRequestException is turned into a 417; any other exception leaves the
                // method.
                hrm = Request.CreateResponse(HttpStatusCode.ExpectationFailed, ex.Message);
                return hrm;
            }

            hrm = Request.CreateResponse(HttpStatusCode.BadRequest,
                "This is not a registered Whatsapp API for GET/POST functionality! Please provide valid API endpoint url!");

            return hrm;
        }

        public HttpResponseMessage whatsappWebhooksConnect(string prog,
            string userHostAddress, dynamic jContent)
        {
            string args = Convert.ToString(jContent);

            HttpResponseMessage response = new HttpResponseMessage();
            var req = Request.RequestUri;
            System.Collections.Specialized.NameValueCollection qrystr = req.ParseQueryString();

            bool isSubscribeMode = qrystr["hub.mode"] == apiWhatsappSubscribe;
            string apiCallFunction = isSubscribeMode ? apiWhatsappSubscribe : "webhook";

            // The setting is trimmed and upper-cased, so " yes " also enables logging.
            bool saveAPILogs = ssFunctions.GetKeyData(
                "WHATSAPP_WEBHOOKS_SAVELOG", "", 0)
                .Trim().ToUpper() == "Yes".ToUpper();

            string apiIDIn = "";

            if (saveAPILogs)
                apiIDIn = CommonFunctions.SaveApiCallsRequestLog(apiCallFunction, apiWhatsapp, "IN",
                    "", Request.RequestUri.AbsoluteUri, userHostAddress,
                    args, "", "", "");

            if (isSubscribeMode)
            {
                response = whatsappSubscribe(userHostAddress, qrystr);
            }
            else
            {
                response = whatsappApiWebhooksCall(jContent);
            }

            // The body is read synchronously from the built response, so the text that is logged
            // is the same text returned to Meta.
            string rawRequest = response.Content.ReadAsStringAsync().Result;

            if (saveAPILogs)
                CommonFunctions.SaveApiCallsResponseLog(apiCallFunction, apiWhatsapp,
                    "IN", rawRequest, apiIDIn, "");

            return response;
        }
    }
}
