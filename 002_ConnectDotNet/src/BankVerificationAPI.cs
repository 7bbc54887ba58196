/*
 * Checks a bank account number and branch code with an external payout provider over HTTPS, in one
 * of two ways. The older way posts the client credentials to get a bearer token, then sends a GET
 * with the account in the query string. The newer way posts the account as JSON, with the
 * credentials in headers. Both ways look in the call log for an earlier call with the same account
 * and code, and return that stored reply instead of calling again. Each outgoing request and its
 * reply are logged. Static methods return the raw reply text; an instance wraps the newer way and
 * copies the reply's fields into its properties.
 */
using System;
using System.Linq;
using System.Web;
using Newtonsoft.Json;
using System.Net.Http;
using System.Text;
using garvaNor;

namespace Connect_DotNet
{
    public class BankVerificationAPI
    {
        /// <summary>
        /// Tag under which every call in this file is written to the call log and looked up in it.
        /// </summary>
        public const string CashFreeAPI = "CashFreeAPI";
        public BankVerificationAPI()
        {
        }
    }

    /// <summary>
    /// Holds the credentials for one check and, after BankVerificationV2 or
    /// SetBankVerificationDataV2, the fields read from the reply; the static methods can be used
    /// without an instance.
    /// </summary>
    public class CashFreeBankVerificationAPI
    {
        /// <summary>
        /// When either the id or the secret is empty, the newer call ignores both along with
        /// apiIsUAT, and reads all three from stored settings.
        /// </summary>
        public string apiClientId { get; set; } = "";
        public string apiClientSecret { get; set; } = "";
        public bool apiIsUAT { get; set; } = false;
        /// <summary>
        /// Raw reply text, or the exception text when the call or the parsing failed.
        /// </summary>
        public string apiResponse { get; private set; } = "";
        // API v2 parsed response fields
        public string reference_id { get; private set; } = "";
        public string name_at_bank { get; private set; } = "";
        public string bank_name { get; private set; } = "";
        public string utr { get; private set; } = "";
        public string city { get; private set; } = "";
        public string branch { get; private set; } = "";
        public string micr { get; private set; } = "";
        public string name_match_score { get; private set; } = "";
        public string name_match_result { get; private set; } = "";
        public string account_status { get; private set; } = "";
        public string account_status_code { get; private set; } = "";
        // Error response fields
        public string errorType { get; private set; } = "";
        public string errorCode { get; private set; } = "";
        public string errorMessage { get; private set; } = "";
        /// <summary>
        /// True only when account_status is VALID and account_status_code is ACCOUNT_IS_VALID; an
        /// error reply or a failed parse leaves it false.
        /// </summary>
        public bool apiSuccess { get; private set; } = false;
        /// <summary>
        /// Set only in the catch blocks; a reply that reports an error without throwing leaves it
        /// false, so errorCode and errorMessage must be read as well.
        /// </summary>
        public bool exceptionError { get; private set; } = false;

        // UAT URLs
        public const string authorizeUAT_url = "https://payout-gamma.cashfree.com/payout/v1/authorize";
        public const string validationUAT_url = "https://payout-gamma.cashfree.com/payout/v1.2/validation/bankDetails";
        public const string VerificationV2_UAT_url = "https://sandbox.cashfree.com/verification/bank-account/sync";

        // Live URLs
        public const string authorizeLive_url = "https://payout-api.cashfree.com/payout/v1/authorize";
        public const string validationLive_url = "https://payout-api.cashfree.com/payout/v1.2/validation/bankDetails";
        public const string VerificationV2_Live_url = "https://api.cashfree.com/verification/bank-account/sync";

        // API response status values
        public const string statusSuccess = "SUCCESS";
        public const string statusError = "ERROR";
        public const string accountStatusValid = "VALID";
        public const string accountStatusCodeValid = "ACCOUNT_IS_VALID";

        /// <summary>
        /// Keys in stored settings; Key_UAT must read exactly Y after trimming to choose the
        /// sandbox URLs, and any other value chooses live.
        /// </summary>
        public const string Key_UAT = "CASHFBNKVERIF_UAT";
        public const string Key_ClientSecret = "CASHFBNKVERIF_SECRET";
        public const string Key_ClientId = "CASHFBNKVERIF_CLIENTID";
        /// <summary>Key data CASHFBNKVERIF_URL, when set, takes the place of the scheme and host of the URLs above.</summary>
        public static string ApiUrl(string url) { string cBase = ssFunctions.GetKeyData("CASHFBNKVERIF_URL").Trim(); return cBase == "" ? url : cBase + new Uri(url).AbsolutePath; }

        /// <summary>
        /// Each field is read with getBankVerificationValue, which parses the text again for every
        /// key and falls back to the nested data object. A value at the top level therefore wins
        /// over one under data, and a missing key gives an empty string that overwrites the
        /// previous value.
        /// </summary>
        public void SetBankVerificationDataV2(string responseData)
        {
            try
            {
                this.apiResponse = responseData;
                // Text that is not JSON, such as exception text, makes this parse throw, so the
                // catch marks the instance as failed; getBankVerificationValue alone would swallow
                // the error and return empty strings.
                dynamic dataObj = JsonConvert.DeserializeObject(this.apiResponse);
                this.reference_id = getBankVerificationValue(this.apiResponse, "reference_id");
                this.name_at_bank = getBankVerificationValue(this.apiResponse, "name_at_bank");
                this.bank_name = getBankVerificationValue(this.apiResponse, "bank_name");
                this.utr = getBankVerificationValue(this.apiResponse, "utr");
                this.city = getBankVerificationValue(this.apiResponse, "city");
                this.branch = getBankVerificationValue(this.apiResponse, "branch");
                this.micr = getBankVerificationValue(this.apiResponse, "micr");
                this.name_match_score = getBankVerificationValue(this.apiResponse, "name_match_score");
                this.name_match_result = getBankVerificationValue(this.apiResponse, "name_match_result");
                this.account_status = getBankVerificationValue(this.apiResponse, "account_status");
                this.account_status_code = getBankVerificationValue(this.apiResponse, "account_status_code");
                // Error fields
                this.errorType = getBankVerificationValue(this.apiResponse, "type");
                this.errorCode = getBankVerificationValue(this.apiResponse, "code");
                this.errorMessage = getBankVerificationValue(this.apiResponse, "message");
                this.apiSuccess = (this.account_status == CashFreeBankVerificationAPI.accountStatusValid
                                   && this.account_status_code == CashFreeBankVerificationAPI.accountStatusCodeValid);
            }
            catch (Exception ex)
            {
                // Exception text, including the inner exception, replaces the raw reply, so
                // apiResponse and errorMessage both show the failure.
                this.apiResponse = CommonFunctions.getErrorWithInnerException(ex);
                this.errorMessage = this.apiResponse;
                this.exceptionError = true;
            }
        }

        /// <summary>
        /// Bank Verification with Cashfree Verification API v2 (POST).
        /// Uses the instance credentials; when they are empty, reads them from WSKEYS:
        ///   Sandbox:    CASHFBNKVERIF_UAT=Y, CASHFBNKVERIF_CLIENTID, CASHFBNKVERIF_SECRET
        ///   Production: CASHFBNKVERIF_UAT=N, CASHFBNKVERIF_CLIENTID, CASHFBNKVERIF_SECRET
        /// </summary>
        public string BankVerificationV2(string bankAccount, string ifsc,
            string requestFor, string requestReff)
        {
            try
            {
                // Empty sourceURL and userHostAddress are passed, so the log entry records
                // neither.
                this.apiResponse = callBankValidationV2(
                    bankAccount, ifsc,
                    requestFor, requestReff,
                    this.apiClientId,
                    this.apiClientSecret,
                    this.apiIsUAT,
                    "", "");
                // A cached reply and a fresh one are parsed the same way; transport failures come
                // back from callBankValidationV2 as error text rather than exceptions, and that
                // text then fails the parse.
                SetBankVerificationDataV2(this.apiResponse);
            }
            catch (Exception ex)
            {
                this.apiResponse = CommonFunctions.getErrorWithInnerException(ex);
                this.errorMessage = this.apiResponse;
                this.exceptionError = true;
            }
            return this.apiResponse;
        }

        /// <summary>
        /// Requests an authorization token from the Cashfree Payout API v1 (POST).
        /// </summary>
        public static string generateToken(string clientId, string clientSecret, bool isUAT, string bankAccount = "", string ifsc = "", string sourceURL = "", string userHostAddress = "")
        {
            string responseData = "";
            string apiUrl = ApiUrl((isUAT == true) ? authorizeUAT_url : authorizeLive_url);
            // The secret is masked before logging; only the id appears in the stored header text.
            string headerString = "X-Client-Secret: ****, X-Client-Id: " + clientId;
            // Account and branch code are joined with no separator as the log key;
            // getBankVerificationDetails calls this with both empty, so those log rows have an
            // empty key.
            string inRefKeyID = (bankAccount + ifsc);
            // The request is logged before sending; the returned id links the reply row written
            // later to this request.
            string inRefKeyID1 = CommonFunctions.SaveApiCallsRequestLog(inRefKeyID, BankVerificationAPI.CashFreeAPI, "OUT", sourceURL, apiUrl, userHostAddress, headerString, "","","");
            try
            {
                using (var client = new HttpClient())
                {
                    // These set process-wide defaults for all later connections, forcing TLS 1.2.
                    System.Net.ServicePointManager.Expect100Continue = true;
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;


                    client.DefaultRequestHeaders.Add("X-Client-Secret", clientSecret);
                    client.DefaultRequestHeaders.Add("X-Client-Id", clientId);
                    // The authorize call sends an empty JSON-typed body; the credentials travel
                    // only in the headers.
                    var body = new StringContent("", Encoding.UTF8, "application/json");
                    // .Result blocks the thread until the reply arrives; the body is read whatever
                    // the status code, so an error reply is returned just like a success.
                    HttpResponseMessage result = client.PostAsync(apiUrl, body).Result;
                    responseData = result.Content.ReadAsStringAsync().Result;
                }
            }
            catch (Exception ex)
            {
                // A transport failure becomes text and is logged and returned like a reply.
                responseData = CommonFunctions.getErrorWithInnerException(ex);
            }
            CommonFunctions.SaveApiCallsResponseLog(inRefKeyID, BankVerificationAPI.CashFreeAPI, "OUT", responseData,inRefKeyID1,"");
            return responseData;
        }

        /// <summary>
        /// Reads data.token from an authorize reply; any parse failure or missing path gives an
        /// empty string, which getBankVerificationDetails treats as failure.
        /// </summary>
        public static string getToken(string responseData)
        {
            string token = "";
            try
            {
                dynamic dataObj = JsonConvert.DeserializeObject(responseData);
                token = CommonFunctions.JsonToString(dataObj.data.token);
            }
            catch (Exception)
            {
            }
            return token;
        }

        public static string callBankValidation(string bankAccount, string ifsc, string token, bool isUAT, string sourceURL = "", string userHostAddress = "")
        {
            string apiUrl = ApiUrl((isUAT == true) ? validationUAT_url : validationLive_url);
            apiUrl += "?bankAccount=" + bankAccount + "&ifsc=" + ifsc;
            string inRefKeyID = (bankAccount + ifsc);
            // Looks for an earlier logged call with the same key and full URL; when one exists,
            // its stored responseData is returned without a new request.
            ssDataTable oLogObj = CommonFunctions.getApiCallsLog("OUT", BankVerificationAPI.CashFreeAPI, "", inRefKeyID, apiUrl, "", "");
            if (oLogObj.Rows.Count > 0)
            {
                string cachedResponse = Convert.ToString(oLogObj.Rows[0]["responseData"]);
                // A stored reply is reused only when it is JSON with a status; logged error text
                // falls through to a fresh request.
                if (!string.IsNullOrEmpty(getBankVerificationValue(cachedResponse, "status")))
                {
                    return cachedResponse;
                }
            }
            // Token masked in the logged header text.
            string headerString = "Authorization: Bearer ****";
            string inRefKeyID1 = CommonFunctions.SaveApiCallsRequestLog(inRefKeyID, BankVerificationAPI.CashFreeAPI, "OUT", sourceURL, apiUrl, userHostAddress, headerString, "", "", "");
            string responseData = "";
            try
            {
                using (var client = new HttpClient())
                {
                    System.Net.ServicePointManager.Expect100Continue = true;
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    // Blocking GET; as with the token call, the body is returned whatever the
                    // status code.
                    HttpResponseMessage result = client.GetAsync(apiUrl).Result;
                    responseData = result.Content.ReadAsStringAsync().Result;
                }
            }
            catch (Exception ex)
            {
                responseData = CommonFunctions.getErrorWithInnerException(ex);
            }
            CommonFunctions.SaveApiCallsResponseLog(inRefKeyID, BankVerificationAPI.CashFreeAPI, "OUT", responseData, inRefKeyID1, "");
            return responseData;
        }

        /// <summary>
        /// Older two-step way: credentials from stored settings when either one is empty, then a
        /// token request, then the check. For example, if the authorize reply has no data.token,
        /// that reply itself is returned and no check is sent.
        /// </summary>
        public static string getBankVerificationDetails(string bankAccount, string ifsc, string clientId = "", string clientSecret = "", bool isUAT = false)
        {
            string responseData = "";
            try
            {
                if (string.IsNullOrEmpty(clientSecret) || string.IsNullOrEmpty(clientId))
                {
                    // All three settings replace the arguments together, isUAT included, even when
                    // only one credential was missing.
                    isUAT = ((ssFunctions.GetKeyData(Key_UAT)).Trim() == "Y") ? true : false;
                    clientSecret = ssFunctions.GetKeyData(Key_ClientSecret).Trim();
                    clientId = ssFunctions.GetKeyData(Key_ClientId).Trim();
                }
                string responseTokenData = CashFreeBankVerificationAPI.generateToken(clientId, clientSecret, isUAT);
                string token = CashFreeBankVerificationAPI.getToken(responseTokenData);
                if(string.IsNullOrEmpty(token)) return responseTokenData;
                responseData = CashFreeBankVerificationAPI.callBankValidation(bankAccount, ifsc, token, isUAT);
            }
            catch (Exception ex)
            {
                responseData = CommonFunctions.getErrorWithInnerException(ex);
            }
            return responseData;
        }

        public static string callBankValidationV2(string bankAccount, string ifsc, 
            string requestFor ="",  string requestReff ="", 
            string clientId = "", string clientSecret = "", 
            bool isUAT = false,
            string sourceURL = "", string userHostAddress = "")
        {
            if (string.IsNullOrEmpty(clientSecret) || string.IsNullOrEmpty(clientId))
            {
                isUAT = ((ssFunctions.GetKeyData(Key_UAT)).Trim() == "Y") ? true : false;
                clientSecret = ssFunctions.GetKeyData(Key_ClientSecret).Trim();
                clientId = ssFunctions.GetKeyData(Key_ClientId).Trim();
            }

            string apiUrl = ApiUrl((isUAT == true) ? VerificationV2_UAT_url : VerificationV2_Live_url);
            // The key puts a pipe between account and code, unlike the older way, so the two ways
            // log under different keys for the same pair; account 123 and code ABC0001 give
            // 123|ABC0001.
            string inRefKeyID = bankAccount + "|" + ifsc;
            ssDataTable oLogObj = CommonFunctions.getApiCallsLog("OUT", BankVerificationAPI.CashFreeAPI, "", inRefKeyID, apiUrl, "", "");
            if (oLogObj.Rows.Count > 0)
            {
                var responseData = Convert.ToString(oLogObj.Rows[0]["responseData"]);
                // A stored reply is reused only when its text mentions account_status; a logged
                // error without it falls through to a fresh request.
                if(responseData.Contains("account_status") || responseData.Contains("account_status_code"))
                {
                    return responseData;
                }
            }
            string headerString = "X-Client-Secret: ****, X-Client-Id: " + clientId;
            // The JSON body carries only account and code; the credentials go in the headers.
            string requestBody = "{\"bank_account\" : \"" + bankAccount + "\",\"ifsc\":\"" + ifsc + "\"}";

            // The logged request text holds the masked headers and the body.
            string fullRequest = "Headers: {" + headerString + "}, Body: " + requestBody;

            // requestFor and requestReff are stored only in this log entry and are not sent to the
            // provider.
            string inRefKeyID1 = CommonFunctions.SaveApiCallsRequestLog(inRefKeyID, 
                BankVerificationAPI.CashFreeAPI,
                "OUT",
                sourceURL, apiUrl, userHostAddress, fullRequest,
                "", requestFor, requestReff);            
            string responseData2 = "";
            try
            {
                using (var client = new HttpClient())
                {
                    System.Net.ServicePointManager.Expect100Continue = true;
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

                    client.DefaultRequestHeaders.Add("X-Client-Secret", clientSecret);
                    client.DefaultRequestHeaders.Add("X-Client-Id", clientId);

                    var body = new StringContent(requestBody, Encoding.UTF8, "application/json");
                    // Blocks until the reply arrives; the body is read whatever the status code.
                    HttpResponseMessage result = client.PostAsync(apiUrl, body).Result;
                    responseData2 = result.Content.ReadAsStringAsync().Result;
                }
            }
            catch (Exception ex)
            {
                responseData2 = CommonFunctions.getErrorWithInnerException(ex);
            }
            // Every sent request gets a reply row, even on failure; a cached return above writes
            // nothing.
            CommonFunctions.SaveApiCallsResponseLog(inRefKeyID, BankVerificationAPI.CashFreeAPI, "OUT", responseData2, inRefKeyID1, "");
            return responseData2;
        }

        /// <summary>
        /// Passes no credentials, so callBankValidationV2 always reads them and the sandbox flag
        /// from stored settings.
        /// </summary>
        public static string getBankVerificationDetailsV2(string bankAccount, string ifsc, string requestFor ="", string requestReff="")
        {
            string responseData = "";
            try
            {
                responseData = CashFreeBankVerificationAPI.callBankValidationV2(bankAccount, ifsc, requestFor, requestReff);
            }
            catch (Exception ex)
            {
                responseData = CommonFunctions.getErrorWithInnerException(ex);
            }
            return responseData;
        }

        /// <summary>
        /// True when both credentials are non-blank in stored settings; Key_UAT plays no part.
        /// </summary>
        public static bool isBankVerificationUsingAPI()
        {
            return (!string.IsNullOrEmpty(ssFunctions.GetKeyData(Key_ClientId).Trim())
                && !string.IsNullOrEmpty(ssFunctions.GetKeyData(Key_ClientSecret).Trim()));
        }

        /// <summary>
        /// Looks up the key at the top level and, when that comes back empty, under data; for
        /// example, name_at_bank in {"data":{"name_at_bank":"X"}} gives X. Any exception, such as
        /// bad JSON, gives an empty string.
        /// </summary>
        public static string getBankVerificationValue(string responseData, string key)
        {
            string val = "";
            try
            {
                dynamic dataObj = JsonConvert.DeserializeObject(responseData);
                val = CommonFunctions.JsonToString(dataObj[key]);
                if (string.IsNullOrEmpty(val))
                {
                    val = CommonFunctions.JsonToString(dataObj.data[key]);
                }
            }
            catch (Exception)
            {
            }
            return val;
        }
    }
}
