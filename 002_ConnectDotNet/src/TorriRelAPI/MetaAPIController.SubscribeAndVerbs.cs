/*
 * Answers the webhook verification handshake for WhatsApp callbacks and holds small request
 * helpers for the controller. whatsappSubscribe reads the hub query parameters, compares the
 * verify token with a stored key, and echoes the challenge as plain text on a match. geJsonContent
 * and IsJsonBlank work as a pair: unusable body text becomes a property-less object, which the
 * blank check then reports as blank. Post routes through Get, and getHeaderValue reads one request
 * header.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using garvaNor;
using System.Net.Http.Formatting;

namespace Connect_DotNet.TorriRelAPI
{
    public partial class MetaAPIController : ApiController
    {
        public HttpResponseMessage whatsappSubscribe(string userHostAddress, NameValueCollection queryParams)
        {
            string hmode = queryParams["hub.mode"];
            string hchallenge = queryParams["hub.challenge"];
            string hverifytoken = queryParams["hub.verify_token"];

            HttpResponseMessage response = new HttpResponseMessage();
            string jsonResponseString = "";
            try
            {
                // Both conditions must hold; a wrong mode or a missing token gets a 401 plain-text
                // reply.
                if (hmode == apiWhatsappSubscribe && !string.IsNullOrEmpty(hverifytoken))
                {
                    string hverifytoken_fetched = ssFunctions.GetKeyData("WHATSAPP_CALLBACK_VERIFICATION_TOKEN").Trim();
                    // The challenge is echoed only on an exact match with a non-empty stored
                    // token; only the stored value is trimmed, so incoming whitespace causes a
                    // mismatch.
                    jsonResponseString = hverifytoken == hverifytoken_fetched && !string.IsNullOrEmpty(hverifytoken_fetched) ? hchallenge : "Verify token mismatch!";
                    response = CommonFunctions.getHttpPlainTextResponseMessage(Request, jsonResponseString);
                }
                else
                {
                    jsonResponseString = "Data is not provided!";
                    response = CommonFunctions.getHttpPlainTextResponseMessage(Request, jsonResponseString, HttpStatusCode.Unauthorized);
                }
            }
            catch (Exception ex)
            {
                jsonResponseString = ex.Message;
                // Any failure, such as the key lookup throwing, becomes a 417 carrying the
                // exception message.
                response = Request.CreateResponse(HttpStatusCode.ExpectationFailed, ex.Message);
            }
            return response;
        }

        private dynamic geJsonContent(string requestData)
        {
            dynamic jContent;
            try
            {
                if (string.IsNullOrEmpty(requestData))
                {
                    // Empty input and malformed JSON both yield this empty anonymous object.
                    jContent = new { };
                }
                else
                {
                    jContent = JsonConvert.DeserializeObject(requestData);
                }
            }
            catch (JsonReaderException)
            {
                jContent = new { };
            }
            return jContent;
        }

        private bool IsJsonBlank(dynamic jContent)
        {
            JObject jsonObject = jContent as JObject;
            if (jsonObject != null)
            {
                return !jsonObject.HasValues;
            }
            else
            {
                // Here a non-JObject counts as blank only if non-null with zero public properties;
                // for example, new { } gives 0, so it is blank.
                return (object)jContent != null && Convert.ToInt32(jContent.GetType().GetProperties().Length) == 0;
            }
        }

        public HttpResponseMessage Post(string endpoint, string prog = "")
        {
            return Get(endpoint, prog);
        }

        public void Put(int id, [FromBody] string value)
        {
        }

        public void Delete(int id)
        {
        }

        public string getHeaderValue(string headerKey)
        {
            string userCode = "";
            try
            {
                // GetValues throws when the header is absent, so the catch leaves the empty
                // string.
                userCode = Request.Headers.GetValues(headerKey).FirstOrDefault();
            }
            catch (Exception )
            {
            }
            return userCode;
        }
    }
}
