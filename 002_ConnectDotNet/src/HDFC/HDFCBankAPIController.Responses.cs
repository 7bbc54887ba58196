/*
 * Holds the shared response state and the reply builders of HDFCBankAPIController. Each builder
 * shapes a JSON body for one partner, logs it through SaveApiCallsResponseLog under the reference
 * field, and returns it with the JSON formatter. updateOdinFT, for example, sets reference first
 * and then replies only through createOdinResponse. The ICICI builder can also wrap its reply in
 * an RSA/AES envelope. Of the remaining verbs, POST forwards to Get, while PUT and DELETE answer
 * 501 Not Implemented.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Connect_DotNet.HDFC;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Connect_DotNet.HDFC
{
    public partial class HDFCBankAPIController : ApiController
    {
        /// <summary>
        /// Key used by every response log. It stays "" until a handler assigns it, so any reply
        /// sent before that point is logged without a reference.
        /// </summary>
        private string reference = "";

        /// <summary>
        /// serverDateTime only reaches the log, never the reply body.
        /// </summary>
        private HttpResponseMessage createECMSAlertResponse(string cErrorCode, string cErrorMessage, string cUniqueSequenceId, string serverDateTime = "", HttpStatusCode httpStatusCode = HttpStatusCode.OK)
        {
            var data = new { errorCode = cErrorCode, errorMessage = cErrorMessage, uniqueSequenceIdentifier = cUniqueSequenceId };
            CommonFunctions.SaveApiCallsResponseLog(this.reference, UserHDFCCoreAlert, "IN", Convert.ToString(data), serverDateTime);
            return Request.CreateResponse(httpStatusCode, data, Configuration.Formatters.JsonFormatter);
        }

        private HttpResponseMessage createAxisECollResponse(string serverDateTime, string cMessage, string cStts_flg = "F", string cErr_cd = "001", HttpStatusCode httpStatusCode = HttpStatusCode.OK)
        {
            var data = new { Stts_flg = cStts_flg, Err_cd = cErr_cd, Message = cMessage };
            CommonFunctions.SaveApiCallsResponseLog(this.reference, eCollAxis, "IN", Convert.ToString(data), serverDateTime);
            return Request.CreateResponse(httpStatusCode, data, Configuration.Formatters.JsonFormatter);
        }

        /// <summary>
        /// statusCode is "11" only when Status is exactly "Accept" (case-sensitive), and "12"
        /// otherwise. The same test chooses between "Success" and the reject reason in the
        /// encrypted body.
        /// </summary>
        private HttpResponseMessage createICICIeCollectionResponse(dynamic eCollectionResponseJson, string Status, string cRejectReason, bool encryption, string encryptionData, string serverDateTime, HttpStatusCode httpStatusCode = HttpStatusCode.OK)
        {
            eCollectionResponseJson["status"] = Status;
            eCollectionResponseJson["rejReason"] = cRejectReason;
            eCollectionResponseJson["statusCode"] = (Status == "Accept" ? "11" : "12");

            string responseBody = Convert.ToString(eCollectionResponseJson);
            string encryptedResponseBody = responseBody;
            // Encryption runs only when the caller asks for it and the ICICIeCol_EncRes INI value
            // is not "no" in any case. When it runs, the plain body is replaced by the envelope.
            if (encryption && (CommonFunctions.getWebIniValue("API", "ICICIeCol_EncRes").ToLower() != "no".ToLower()))
            {
                // What gets encrypted is a two-field summary, not the full
                // eCollectionResponseJson; the full object is sent only on the plain path.
                encryptedResponseBody = "{\"Response\":\"" + (Status == "Accept" ? "Success" : cRejectReason) + "\",\"Code\":\"" + (Status == "Accept" ? "11" : "12") + "\"}";

                string randomKey = SecurityCryptoController.RandomString(16);

                SecurityCryptoController objSecurityCryptoController = new SecurityCryptoController();

                string certPath = CommonFunctions.getWebIniValue("API", "ICICIeColPublicCer");
                var Rsa2048 = objSecurityCryptoController.getRSAPublicKey_XML(certPath);
                // Passing oaep false selects PKCS#1 v1.5 padding for the RSA-encrypted key.
                var encryptedRequestToIcici = objSecurityCryptoController.EncryptRSA_FromXmlString(Rsa2048, randomKey, false);

                // Same prefix rule as the eCollection format builder: key K and summary S become
                // KS, which Encrypt then AES-encrypts using K as the IV as well.
                encryptedResponseBody = (CommonFunctions.getWebIniValue("API", "ICICIeCol_EncResAddFirst16Bytes").ToLower() == "no".ToLower()) || (CommonFunctions.getWebIniValue("API", "ICICIeCol_IgnoreFirst16Bytes").ToLower() == "no".ToLower()) ? encryptedResponseBody : randomKey + encryptedResponseBody;

                var encrypted = objSecurityCryptoController.Encrypt(randomKey, encryptedResponseBody, "");
                // encryptionData acts as a JSON template: only encryptedKey, encryptedData and iv
                // are overwritten, and all its other fields pass through unchanged.
                dynamic decryptedPayload = JsonConvert.DeserializeObject<dynamic>(encryptionData);
                decryptedPayload["encryptedKey"] = encryptedRequestToIcici;
                decryptedPayload["encryptedData"] = encrypted;
                decryptedPayload["iv"] = "";

                responseBody = Convert.ToString(decryptedPayload);
            }

            // On the encrypted path, the log receives both the envelope and the summary as it was
            // before AES. On the plain path, both arguments are the same text.
            CommonFunctions.SaveApiCallsResponseLog(this.reference, "ICICIeColl", "IN", responseBody, serverDateTime, encryptedResponseBody);

            // The body is parsed back into a JObject so the formatter writes it as JSON rather
            // than as a quoted string.
            return Request.CreateResponse(httpStatusCode, JObject.Parse(responseBody), Configuration.Formatters.JsonFormatter);
        }

        /// <summary>
        /// Adds resStatus and resMsg to the object passed in, changing that object, and returns it
        /// whole. The reply therefore echoes every field of the request.
        /// </summary>
        private HttpResponseMessage createOdinResponse(dynamic eResponseJson, string resStatus, string resMsg, string serverDateTime = "", HttpStatusCode httpStatusCode = HttpStatusCode.OK)
        {
            eResponseJson["resStatus"] = resStatus;
            eResponseJson["resMsg"] = resMsg;
            string responseBody = Convert.ToString(eResponseJson);
            CommonFunctions.SaveApiCallsResponseLog(this.reference, "ODINFT", "IN", responseBody, serverDateTime);
            return Request.CreateResponse(httpStatusCode, JObject.Parse(responseBody), Configuration.Formatters.JsonFormatter);
        }

        [System.Web.Http.HttpPost]
        public HttpResponseMessage Post(string prog)
        {
            // POST is served by the same Get handler with the same prog value.
            return Get(prog);
        }

        /// <summary>
        /// PUT and DELETE always answer 501 with a fixed text.
        /// </summary>
        [System.Web.Http.HttpPut]
        public HttpResponseMessage Put(int id, [FromBody]string value)
        {
            return Request.CreateResponse(HttpStatusCode.NotImplemented, "This feature temporarily unavailable.");
        }

        [System.Web.Http.HttpDelete]
        public HttpResponseMessage Delete(int id)
        {
            return Request.CreateResponse(HttpStatusCode.NotImplemented, "This feature temporarily unavailable.");
        }
    }
}
