/*
 * Three request handlers share one path: getJSONContentFromIncomingRequest parses the body, the
 * handler reads "data" and "key", runs one transform, and writes a success/errorMsg reply through
 * ResponseWriteJSONContent. Any exception from parsing or the transform is caught and reported as
 * success 0 with its message, so every call still returns a reply. The HMAC handler can
 * Base64-decode its input first and returns encodedData. The two cipher handlers take a bool that
 * picks the direction and return responseData.
 */
using System;
using System.Dynamic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using SSCRM;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using System.Web.Script.Serialization;
using FeedbackByEmailProvider;
using Razorpay.Api;
using System.Drawing.Imaging;
using System.Net.Http;
using Connect_DotNet.TorriRelAPI;
using SharePro.BusinessLogicLayer;
using System.ServiceModel.Channels;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Contexts;
using AjaxControlToolkit;
using DevExpress.XtraCharts.Web.Localization;
using System.Security.Cryptography;
using System.Web.Services.Description;
namespace Connect_DotNet.TorriRelAPI
{
    public partial class GenericRestAPI : System.Web.UI.Page
    {
        // For Generate RupeeSeed WS FT
        private void getRupeeSeedWSFtUpdateSignature()
        {
            int success = 1;
            string errormsg = "";
            string datasigned = "";

            try
            {
                dynamic jrequest = getJSONContentFromIncomingRequest();
                string datastr = CommonFunctions.JsonToString(jrequest["data"]);
                // The flag must be exactly the string "1". Decoded bytes are read as UTF-8, so
                // "aGk=" is signed as "hi". Malformed Base64 throws FormatException, which the
                // catch below reports.
                if (CommonFunctions.JsonToString(jrequest["fromBase64encoded"]) == "1")
                    datastr = Encoding.UTF8.GetString(Convert.FromBase64String(datastr));
                string hmackey = CommonFunctions.JsonToString(jrequest["key"]);
                datasigned = SecurityCryptoServices.hmacEncode(datastr, hmackey);
            }
            catch (Exception ex)
            {
                // Only this block resets success from 1, so the reply reports failure exactly when
                // an exception escaped.
                success = 0;
                errormsg = CommonFunctions.getErrorWithInnerException(ex);
            }

            // JsonConvert.ToString quotes and escapes each string, so quotes or newlines in an
            // error message still give valid JSON. Success is written as a bare number, 1 or 0.
            var reponseContent = @"{
    ""success"": " + Convert.ToString(success) + @",
    ""errorMsg"": " + JsonConvert.ToString(errormsg) + @",
    ""encodedData"": " + JsonConvert.ToString(datasigned) + @"
}";
            ResponseWriteJSONContent(reponseContent);
        }

        // For MCX-UCC
        private void getEncodeDecodeStringMcxUCC(bool isEncode)
        {
            int success = 1;
            string errormsg = "";
            string outputdata = "";

            try
            {
                dynamic jrequest = getJSONContentFromIncomingRequest();
                string datastr = Convert.ToString(jrequest["data"]);
                string key = CommonFunctions.JsonToString(jrequest["key"]);
                // The same key argument serves both directions, so a string encrypted with one key
                // must be decrypted with that key.
                outputdata = isEncode ? AesGcmBC.Encrypt(datastr, key) : AesGcmBC.Decrypt(datastr, key);
            }
            catch (Exception ex)
            {
                success = 0;
                errormsg = CommonFunctions.getErrorWithInnerException(ex);
            }

            // Output that parses as JSON is embedded as a nested value; anything else becomes a
            // quoted string. So decrypting to {"a":1} gives "responseData": {"a":1}, while a
            // ciphertext abc gives "responseData": "abc".
            var responseData = CommonFunctions.IsValidJson(outputdata) ? outputdata : JsonConvert.ToString(outputdata);
            var reponseContent = @"{
    ""success"": " + Convert.ToString(success) + @",
    ""errorMsg"": " + JsonConvert.ToString(errormsg) + @",
    ""responseData"": " + responseData + @"
}";
            ResponseWriteJSONContent(reponseContent);
        }

        // For CVLKRA encryption and decryption
        private void getEncryptingDecryptingStringCVLKRA(bool encrypt)
        {
            int success = 1;
            string errormsg = "";
            string outputdata = "";

            try
            {
                dynamic jrequest = getJSONContentFromIncomingRequest();
                string datastr = Convert.ToString(jrequest["data"]);
                string key = CommonFunctions.JsonToString(jrequest["key"]);
                // The flow matches the MCX handler above; only the pair of cipher helpers differs.
                outputdata = encrypt ? CommonFunctions.aesEncryptCVLKRA(datastr, key) : CommonFunctions.aesDecryptCVLKRA(datastr, key);
            }
            catch (Exception ex)
            {
                success = 0;
                errormsg = CommonFunctions.getErrorWithInnerException(ex);
            }

            var responseData = CommonFunctions.IsValidJson(outputdata) ? outputdata : JsonConvert.ToString(outputdata);
            var reponseContent = @"{
    ""success"": " + Convert.ToString(success) + @",
    ""errorMsg"": " + JsonConvert.ToString(errormsg) + @",
    ""responseData"": " + responseData + @"
}";
            ResponseWriteJSONContent(reponseContent);
        }

        
        private object getJSONContentFromIncomingRequest()
        {
            string requestContent = "";
            // This reads the whole request body. Each handler calls it once, before it reads any
            // field.
            using (StreamReader reader = new StreamReader(Request.InputStream))
            {
                requestContent = reader.ReadToEnd();
            }

            // An empty body deserializes to null, so the callers' indexing throws, and their catch
            // blocks report the failure.
            dynamic jsonObject = JsonConvert.DeserializeObject<dynamic>(requestContent);
            return jsonObject;
        }
    }
}
