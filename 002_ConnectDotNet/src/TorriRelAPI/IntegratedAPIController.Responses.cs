/*
 * Handles inbound callbacks and builds the logged replies for them. Each handler writes a request
 * log whose returned time goes into the shared hitTime field, and the matching create* helper
 * reads it back when it writes the response log. handleNsdlEpiResponse decrypts the payload,
 * forwards it by form post and reports the result. The CVL KRA and CMA handlers only log the body
 * and acknowledge it. The Odin and brokerage helpers shape JSON replies for other parts of the
 * controller.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.ModelBinding;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data.SqlClient;

namespace Connect_DotNet.TorriRelAPI
{
    public partial class IntegratedAPIController : ApiController
    {
        /// <summary>
        /// Reads the encrypted "epiresponse" value and tries to decrypt it. It logs the request,
        /// then forwards the plain text as the form field "epiresponse" to saveUrl. Every reply,
        /// failures included, goes out with HTTP 200; only a saved result carries ResStatus 1.
        /// </summary>
        private HttpResponseMessage handleNsdlEpiResponse(dynamic jContent, string userHostAddress, string co="")
        {
            try
            {
                //Common
                string jsonData = CommonFunctions.JsonToString(jContent["epiresponse"]);

                string signature = CommonFunctions.JsonToString(jContent["signature"]);
                string epiResponse = "";
                bool successDecrypt = false;
                // With a company code, only that code's key is tried. Without one, each key in the
                // system list is tried in turn until one works.
                if (!string.IsNullOrEmpty(co))
                {
                    string key = garvaNor.ssFunctions.GetKeyData("NSDL_EP_API_ASEKEY_" + co);
                    epiResponse = NsdlEpiCrypto.Decrypt(jsonData, key);
                    // Decryption counts as good only when the output is non-empty and has no
                    // "Decryption Error:" marker.
                    if (!string.IsNullOrEmpty(epiResponse) && !epiResponse.Contains("Decryption Error:")) { successDecrypt = true; }
                }
                else
                {
                    foreach (string key in CommonFunctions.GetSysdataList("NSDL_EP_API_ASEKEY_"))
                    {
                        epiResponse = NsdlEpiCrypto.Decrypt(jsonData, key);
                        // The loop stops at the first key that succeeds. If none does, epiResponse
                        // keeps the output of the last attempt, and that is what gets logged.
                        if (!string.IsNullOrEmpty(epiResponse) && !epiResponse.Contains("Decryption Error:")) { successDecrypt = true; break; }
                    }
                }

                string saveUrl = ssConnApp.oApp.cRootUrl + "/savensdlepresdata.ssnp?apikey=ssrestapi";

                // The request is logged before the decryption check, so a failed attempt is still
                // recorded. The time returned here becomes hitTime for the response log.
                hitTime = CommonFunctions.SaveApiCallsRequestLog(reference, "NSDLEPIRES", "IN", Request.RequestUri.AbsoluteUri, saveUrl, userHostAddress, Convert.ToString(jContent), epiResponse);

                if (!successDecrypt)
                {
                    return createNsdlEpiResponse("Error in decryption of EPI response");
                }

                NameValueCollection nvc = new NameValueCollection();
                nvc.Add("epiresponse", epiResponse);
                string postResult = CommonFunctions.PostForm(saveUrl, nvc);

                // Only an exact "Success:" after trimming counts as saved. Any other reply text is
                // passed back after "Error - ".
                if (postResult.Trim() == "Success:")
                {
                    return createNsdlEpiResponse("Data updated successfully in SharePro", 1);
                }
                else
                {
                    return createNsdlEpiResponse("Error - " + postResult);
                }
            }
            catch (Exception)
            {
                // Any exception, including one from the dynamic lookups, ends in this generic
                // reply with ResStatus 0.
                return createNsdlEpiResponse("Exception Error");
            }
        }

        /// <summary>
        /// The whole body is logged as the request and answered with a fixed message. Nothing else
        /// is parsed or stored here, and co is not consulted.
        /// </summary>
        private HttpResponseMessage handleCvlKraResponse(dynamic jContent, string userHostAddress, string co="")
        {
            string jsonData = CommonFunctions.JsonToString(jContent);
            string reqData = "";

            hitTime = CommonFunctions.SaveApiCallsRequestLog(reference, "NSDLCVLKRARES", "IN", Request.RequestUri.AbsoluteUri, "", userHostAddress, jsonData, reqData);

            string resMsg = "Data saved successfully";

            CommonFunctions.SaveApiCallsResponseLog(reference, "NSDLCVLKRARES", "IN", resMsg, hitTime);

            return Request.CreateResponse(HttpStatusCode.OK, resMsg);
        }

        /// <summary>
        /// Works the same way as the CVL KRA handler, under the log type "NSDLCMARES".
        /// </summary>
        private HttpResponseMessage handleNsdlCmaResponse(dynamic jContent, string userHostAddress, string co="")
        {
            string jsonData = CommonFunctions.JsonToString(jContent);
            hitTime = CommonFunctions.SaveApiCallsRequestLog(reference, "NSDLCMARES", "IN", Request.RequestUri.AbsoluteUri, "", userHostAddress, jsonData);

            string resMsg = "Data saved successfully";
            CommonFunctions.SaveApiCallsResponseLog(reference, "NSDLCMARES", "IN", resMsg, hitTime);
            return Request.CreateResponse(HttpStatusCode.OK, resMsg);
        }

        /// <summary>
        /// Writes resStatus and resMsg into the caller's own object, so the caller sees them too.
        /// The object is then serialised, logged and re-parsed into a JObject, so the formatter
        /// writes a JSON object rather than a quoted string. JObject.Parse throws unless the string
        /// form is a JSON object.
        /// </summary>
        private HttpResponseMessage createOdinResponse(dynamic eResponseJson, string resStatus, string resMsg, HttpStatusCode httpStatusCode = HttpStatusCode.OK)
        {
            eResponseJson["resStatus"] = resStatus;
            eResponseJson["resMsg"] = resMsg;
            string responseStr = Convert.ToString(eResponseJson);
            CommonFunctions.SaveApiCallsResponseLog(reference, "ODINFW", "IN", responseStr, hitTime);
            return Request.CreateResponse(httpStatusCode, JObject.Parse(responseStr), Configuration.Formatters.JsonFormatter);
        }

        private HttpResponseMessage createRupeeseedBrokerageResponse(string responseData, string resStatus, HttpStatusCode httpStatusCode = HttpStatusCode.OK)
        {
            // When responseData is valid JSON it is deserialised and nested as structure. A row
            // serialised by the brokerage method comes out as an object, whereas plain text such
            // as "Exception" stays a string.
            var eResponseJson = new {
                responseData = CommonFunctions.IsValidJson(responseData) ? JsonConvert.DeserializeObject(responseData) : responseData,
                status = resStatus
            };
            CommonFunctions.SaveApiCallsResponseLog(reference, "RupeeseedBrk", "IN", Convert.ToString(eResponseJson), hitTime);
            return Request.CreateResponse(httpStatusCode, eResponseJson, Configuration.Formatters.JsonFormatter);
        }
    }
}
