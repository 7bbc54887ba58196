/*
 * Routes each request of the GenericRestAPI page by query-string flag to one handler. It also
 * serves the two handlers that depend on a chosen exchange API: password encryption and the BSE
 * UCC checksum. Page_Load checks the flags in a fixed order, runs only the first match, and falls
 * back to the generic relay when none is set. Each handler reads the JSON body, computes one value
 * and writes a success/errorMsg/value reply, and the Response.End in that writer stops the request
 * there.
 */
using Newtonsoft.Json;
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Connect_DotNet.TorriRelAPI
{
    public partial class GenericRestAPI : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The first three flags select only on the exact value "1". The two read below select
            // on any non-empty value, which then also picks the direction.
            bool getEncryptedPassword = Request.QueryString["getEncryptedPassword"] == "1";
            bool getChecksumBSEUCCService = Request.QueryString["getChecksumBSEUCCService"] == "1";
            bool getRupeeSeedWSFtUpdateSignature = Request.QueryString["getRupeeSeedWSFtUpdateSignature"] == "1";

            string encodeDecodeMcxUCC = Request.QueryString["encodeDecodeMcxUCC"];
            string encrDecrCVLKRA = Request.QueryString["encrDecrCVLKRA"];

            // The order of these checks sets precedence: a URL carrying both
            // getEncryptedPassword=1 and encodeDecodeMcxUCC=1 runs only the password encryption.
            if (getEncryptedPassword)
            {
                this.getEncryptedPassword();
            }
            else if (getChecksumBSEUCCService)
            {
                this.getChecksumBSEUCCService();
            }
            else if (getRupeeSeedWSFtUpdateSignature)
            {
                this.getRupeeSeedWSFtUpdateSignature();
            }
            else if (!string.IsNullOrEmpty(encodeDecodeMcxUCC))
            {
                // encodeDecodeMcxUCC=1 encodes, and any other non-empty value, such as 0, decodes.
                this.getEncodeDecodeStringMcxUCC(encodeDecodeMcxUCC == "1");
            }
            else if (!string.IsNullOrEmpty(encrDecrCVLKRA))
            {
                this.getEncryptingDecryptingStringCVLKRA(encrDecrCVLKRA == "1");
            }
            else
            {
                this.connectGenericRestAPI();
            }
        }
        private void getEncryptedPassword()
        {
            // Either the flag or the API name selects an exchange. Since NSE is tested before BSE
            // below, a URL naming both gets the NSE branch.
            bool isBSEAPI = (Request.QueryString["BSEWeeklyUploadAPI"] == "1") || (Request.QueryString["API"] == "BSEWeeklyUploadAPI");
            bool isNSEAPI = (Request.QueryString["NSEWeeklyUploadAPI"] == "1") || (Request.QueryString["API"] == "NSEWeeklyUploadAPI");
            bool isNSEExtranetDownloadAPI = (Request.QueryString["API"] == "NSEExtranetDownloadAPI");

            int success = 1;
            string errorMsg = "";
            string encryptedPassword = "";

            try
            {
                dynamic json = this.getJSONContentFromIncomingRequest();

                string password = CommonFunctions.JsonToString(json["password"]);
                string key = CommonFunctions.JsonToString(json["key"]);

                // All three branches run the same AES encryption, with the UTF-8 key text as key
                // and its first 16 bytes as IV. The key text must therefore encode to 16, 24 or 32
                // bytes; otherwise setting the key throws and the reply carries that error.
                if (isNSEAPI)
                {
                    encryptedPassword = NSEWeeklyUploadAPI.AES256Encrypt(password, key);
                }
                else if (isBSEAPI)
                {
                    encryptedPassword = BSEWeeklyUploadAPI.passwordEncrypt(password, key);
                }
                else if (isNSEExtranetDownloadAPI)
                {
                    encryptedPassword = NSEExtranetDownloadAPI.Encrypt(password, key);
                }
                else
                {
                    // With no API selected, the reply reports success 0 and an empty
                    // encryptedPassword.
                    errorMsg = "Please provide one of this query string parameter in URL (BSEWeeklyUploadAPI=1, NSEWeeklyUploadAPI=1)";
                    success = 0;
                }
            }
            catch (Exception ex)
            {
                success = 0;
                errorMsg = CommonFunctions.getErrorWithInnerException(ex);
            }

            // JsonConvert.ToString quotes and escapes each string, so error text containing quotes
            // or line breaks still yields valid JSON.
            string contentJSON = "{\r\n"
            + $"    \"success\": {success},\r\n"
            + $"    \"errorMsg\": {JsonConvert.ToString(errorMsg)},\r\n"
            + $"    \"encryptedPassword\": {JsonConvert.ToString(encryptedPassword)}\r\n"
            + "}";

            this.ResponseWriteJSONContent(contentJSON);
        }
        private void getChecksumBSEUCCService()
        {
            int success = 1;
            string errorMsg = "";
            string checksum = "";

            try
            {
                dynamic json = this.getJSONContentFromIncomingRequest();

                string data = CommonFunctions.JsonToString(json["data"]);
                string key = CommonFunctions.JsonToString(json["key"]);
                // Only the exact string "1" marks data as Base64-encoded. This flag and the fixed
                // true are passed to BSEUCCService.GenerateChecksum unchanged.
                bool fromBase64encoded = CommonFunctions.JsonToString(json["fromBase64encoded"]) == "1";

                checksum = BSEUCCService.GenerateChecksum(data, key, fromBase64encoded, true);
            }
            catch (Exception ex)
            {
                success = 0;
                errorMsg = CommonFunctions.getErrorWithInnerException(ex);
            }

            // The checksum goes out under encodedData, the same field name the RupeeSeed signature
            // reply uses.
            string contentJSON = "{\r\n"
            + $"    \"success\": {success},\r\n"
            + $"    \"errorMsg\": {JsonConvert.ToString(errorMsg)},\r\n"
            + $"    \"encodedData\": {JsonConvert.ToString(checksum)}\r\n"
            + "}";

            this.ResponseWriteJSONContent(contentJSON);
        }
    }
}
