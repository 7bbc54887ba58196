/*
 * Implements the body-driven crypto endpoints of the GenericRestAPI page. Each handler parses the
 * JSON request body through getJSONContentFromIncomingRequest, runs one transform inside a try
 * block, and writes a fixed three-field JSON reply through ResponseWriteJSONContent. A failure
 * anywhere in parsing or transforming leaves success at 0, puts the exception text in errorMsg and
 * leaves the result field empty, so callers get the same reply shape either way.
 */
#pragma warning disable 1591

using System;
using Newtonsoft.Json;

namespace Connect_DotNet.TorriRelAPI
{
    
    
    public partial class GenericRestAPI : System.Web.UI.Page {
        
        #region ReugluarFunctions

        private void getRupeeSeedWSFtUpdateSignature()
        {
            int successFailure = 1;
            string errorMsg = "";
            string responseStr = "", encodedStr = "";
            try {
                // With fromBase64encoded equal to "1", the data is Base64-decoded and read as
                // UTF-8 before signing. Any other value, or none, signs the text as sent, and
                // malformed Base64 throws into the catch.
                dynamic jsonValues = getJSONContentFromIncomingRequest();
                string data = CommonFunctions.JsonToString(jsonValues["data"]);
                if (CommonFunctions.JsonToString(jsonValues["fromBase64encoded"]) == "1")
                    data = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(data));
                string signingKey = CommonFunctions.JsonToString(jsonValues["key"]);
                // hmacEncode signs with HMAC-SHA256 keyed by the UTF-8 bytes of the key and
                // returns the Base64 digest.
                encodedStr = SecurityCryptoServices.hmacEncode(data, signingKey);
            } catch (Exception ex) {
                successFailure = 0;
                errorMsg = CommonFunctions.getErrorWithInnerException(ex);
            }
            responseStr = "{\r\n    \"success\": " + successFailure.ToString() + ",\r\n    \"errorMsg\": " + JsonConvert.ToString(errorMsg) + ",\r\n    \"encodedData\": " + JsonConvert.ToString(encodedStr) + "\r\n}";
            ResponseWriteJSONContent(responseStr, "", "");
        }

        private void getEncodeDecodeStringMcxUCC(bool isEncode)
        {
            int successFailure = 1;
            string errorMsg = "";
            string responseData = "";
            try {
                dynamic jsonValues = getJSONContentFromIncomingRequest();
                // Convert.ToString is used here instead of JsonToString, so a JSON object or array
                // passed as data reaches AesGcmBC as its JSON text.
                string data = Convert.ToString(jsonValues["data"]);
                string keyStr = CommonFunctions.JsonToString(jsonValues["key"]);
                responseData = isEncode ? AesGcmBC.Encrypt(data, keyStr) : AesGcmBC.Decrypt(data, keyStr);
            } catch (Exception ex) {
                successFailure = 0;
                errorMsg = CommonFunctions.getErrorWithInnerException(ex);
            }
            // A result that already is valid JSON is embedded unquoted, so a decrypted object
            // reaches the caller as an object. Anything else, including the empty string left
            // after a failure, becomes a quoted JSON string.
            string responseValue = CommonFunctions.IsValidJson(responseData) ? responseData : JsonConvert.ToString(responseData);
            var responseStr = "{\r\n    \"success\": " + successFailure.ToString() + ",\r\n    \"errorMsg\": " + JsonConvert.ToString(errorMsg) + ",\r\n    \"responseData\": " + responseValue + "\r\n}";
            ResponseWriteJSONContent(responseStr, "", "");
        }

        private void getEncryptingDecryptingStringCVLKRA(bool encrypt)
        {
            int successFailure = 1;
            string errorMsg = "";
            string responseData = "";
            try {
                dynamic jsonValues = getJSONContentFromIncomingRequest();
                string data = Convert.ToString(jsonValues["data"]);
                string keyStr = CommonFunctions.JsonToString(jsonValues["key"]);
                // The flag comes from Page_Load: encrDecrCVLKRA=1 encrypts, and any other
                // non-empty value decrypts.
                responseData = encrypt ? CommonFunctions.aesEncryptCVLKRA(data, keyStr) : CommonFunctions.aesDecryptCVLKRA(data, keyStr);
            } catch (Exception ex) {
                successFailure = 0;
                errorMsg = CommonFunctions.getErrorWithInnerException(ex);
            }
            string responseValue = CommonFunctions.IsValidJson(responseData) ? responseData : JsonConvert.ToString(responseData);
            var responseStr = "{\r\n    \"success\": " + successFailure.ToString() + ",\r\n    \"errorMsg\": " + JsonConvert.ToString(errorMsg) + ",\r\n    \"responseData\": " + responseValue + "\r\n}";
            ResponseWriteJSONContent(responseStr, "", "");
        }

        #endregion

        private dynamic getJSONContentFromIncomingRequest()
        {
            string content = "";
            using (System.IO.StreamReader reader = new System.IO.StreamReader(this.Request.InputStream))
                content = reader.ReadToEnd();
            // Reads the whole request body and parses it into a dynamic JSON token that the
            // handlers index by field name. A body that is empty or not a JSON object therefore
            // fails at that indexing, inside their try blocks.
            return JsonConvert.DeserializeObject<dynamic>(content);
        }
    }
}

#pragma warning restore 1591
