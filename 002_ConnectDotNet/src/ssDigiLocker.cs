/*
 * Implements a client for the DigiLocker OAuth2 service using PKCE, plus a few plain data classes.
 * An instance first builds the authorization URL, which generates and stores a code verifier and
 * challenge. The caller then sets the returned code and calls generateAccessToken on the same
 * instance, so the stored verifier and callback URL match the first request. After that, the
 * instance's access token is sent as a Bearer header by the user, document, XML and file getters.
 * Each instance method wraps a static overload that takes the token or credentials explicitly, and
 * every HTTP call goes through a new HttpClient.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.IO;
using Newtonsoft.Json;

namespace Connect_DotNet
{
    #region EkycModel
    /// <summary>
    /// Plain data holders whose string fields default to empty rather than null; nothing in this
    /// class reads or writes them.
    /// </summary>
    public class PostData
    {
        public string RegId = "";
        public string DataTokenId = "";
        public string DocTokenId = "";
        public string StatusTokenId = "";
    }
    public class EKycRequestParam
    {
        public int Status = 5;
        public int NoOfRows = 0;
        public int RequestType = 1;
        public string Message = "";
        public string RegistrationID = "";
        public string Panno = "";
        public string TerminalCode = "";
        public string UCCCode = "";
        public string RegId = "";
        public string TokenId = "";
    }


    public class EKycResponse
    {
        public string ErrorCode = "";
        public string ErrorMessage = "";
        public string FileName = "";
    }

    #endregion
    public class ssDigiLocker
    {
        /// <summary>Key data DIGILOCKER_URL, when set, takes the place of the scheme and host of the URLs below.</summary>
        static string host { get { string c = garvaNor.ssFunctions.GetKeyData("DIGILOCKER_URL").Trim(); return c == "" ? "https://digilocker.meripehchaan.gov.in" : c; } }
        /// <summary>
        /// These URLs are recomputed from host on each access, so a change to the DIGILOCKER_URL
        /// key data takes effect on the next call without a restart.
        /// </summary>
        public static string authorizationBaseUrl => host + "/public/oauth2/1/authorize";
        public static string accessTokenOpenidConnectURL => host + "/public/oauth2/2/token";
        public static string accessTokenConnectURL => host + "/public/oauth2/1/token";
        public static string revokeTokenURL => host + "/public/oauth2/1/revoke";
        public static string userDetailsURL => host + "/public/oauth2/1/user";
        public static string fileBaseURL => host + "/public/oauth2/1/file/";
        public static string xmlBaseURL => host + "/public/oauth2/1/xml/";
        public static string eAadhaarURL => host + "/public/oauth2/3/xml/eaadhaar";
        public static string issuedDocumentsURL => host + "/public/oauth2/2/files/issued";
        /// <summary>
        /// Compared with the "doctype" field of each issued-document item by getDocument_uri to
        /// find a document's uri.
        /// </summary>
        public const string doctypePANCR = "PANCR";
        public const string doctypeADHAR = "ADHAR";

        #region properties

        private string _clientId = "";
        public string clientId
        {
            get { return _clientId; }
            set { _clientId = value; }
        }


        private string _apiSecret = "";
        public string apiSecret
        {
            get { return _apiSecret; }
            set { _apiSecret = value; }
        }

        private string _callbackUrl = "";
        public string callbackUrl
        {
            get { return _callbackUrl; }
            set { _callbackUrl = value; }
        }

        /// <summary>
        /// Set by generateAuthorizationUrl and sent again by generateAccessToken, so the same
        /// instance (or a restored value) must be used for both steps or the token exchange will
        /// not match the challenge.
        /// </summary>
        private string _codeVerifier = "";
        public string codeVerifier
        {
            get { return _codeVerifier; }
            set { _codeVerifier = value; }
        }

        private string _codeChallenge = "";
        public string codeChallenge
        {
            get { return _codeChallenge; }
            set { _codeChallenge = value; }
        }

        private string _purpose = "";
        public string purpose
        {
            get { return _purpose; }
            set { _purpose = value; }
        }

        private string _serviceName = "";

        public string serviceName
        {
            get { return _serviceName; }
            set { _serviceName = value; }
        }

        /// <summary>
        /// Filled from the token response by generateAccessToken, sent as the Bearer token by the
        /// instance getters, and reset to empty by revocationToken.
        /// </summary>
        private string _access_token = "";
        public string access_token
        {
            get { return _access_token; }
            set { _access_token = value; }
        }

        private string _code = "";
        public string code
        {
            get { return _code; }
            set { _code = value; }
        }

        #endregion

        /// <summary>
        /// Builds the URL the user is sent to for sign-in; if no verifier is given, a random one is
        /// generated, and its SHA-256 challenge is stored alongside it for the later token
        /// exchange.
        /// </summary>
        public string generateAuthorizationUrl(string codeVerifier = "", string state = "oidc_flow")
        {
            string authUrl = "";
            try
            {
                this._codeVerifier = !string.IsNullOrEmpty(codeVerifier) ? codeVerifier : GenerateCodeVerifier();
                this._codeChallenge = GenerateCodeChallenge(this._codeVerifier);
                // With no callback set, the current request URL minus its query string becomes the
                // redirect URI, so this call needs a live ASP.NET request.
                if (String.IsNullOrEmpty(this._callbackUrl))
                    this._callbackUrl = getURLWithoutQuerystring();

                // Only the redirect URI is URL-encoded; the other values are appended as they
                // stand, and the challenge is already URL-safe base64.
                authUrl = authorizationBaseUrl +
                        "?response_type=code" +
                        "&client_id=" + clientId +
                        "&redirect_uri=" + HttpUtility.UrlEncode(this._callbackUrl) +
                        "&state=" + state +
                        "&code_challenge=" + this._codeChallenge +
                        "&code_challenge_method=S256" +
                        "&purpose=" + this._purpose +
                        "&service_name=" + this._serviceName +
                        "&dl_flow=signin";
            }
            catch (Exception) { throw; }

            return authUrl;
        }

        /// <summary>
        /// Any existing token is revoked first, which clears the field, so if the new response
        /// cannot be parsed the instance is left with an empty token.
        /// </summary>
        public string generateAccessToken(bool IsOpenid = false)
        {
            if (!String.IsNullOrEmpty(this._access_token)) this.revocationToken();
            string authResponse = generateAccessToken(this._callbackUrl, this._code, this._clientId, this._apiSecret, this._codeVerifier, IsOpenid);
            try
            {
                dynamic data = JsonConvert.DeserializeObject(authResponse);
                this._access_token = data["access_token"];
            }
            catch (Exception parameter) { }
            return authResponse;
        }

        /// <summary>
        /// Exchanges the authorization code for a token; IsOpenid selects the version 2 token
        /// endpoint instead of version 1, and the raw response body is returned whether or not the
        /// status is a success.
        /// </summary>
        public static string generateAccessToken(string callbackUrl, string code, string clientId, string apiSecret, string codeVerifier, bool IsOpenid = false)
        {
            string authResponse = "";
            try
            {
                // On the callback request the URL carries the code and state in its query, so
                // stripping the query reproduces the redirect URI used in the authorization step.
                if (String.IsNullOrEmpty(callbackUrl))
                    callbackUrl = getURLWithoutQuerystring();
                var dic = new Dictionary<string, string>{
                    { "grant_type" ,"authorization_code"},
                    { "code" , code},
                    {"client_id" , clientId},
                    {"client_secret" , apiSecret},
                    {"code_verifier" , codeVerifier},
                    {"redirect_uri" , callbackUrl}
                };

                using (var httpClient = new HttpClient())
                {
                    // These ServicePointManager settings are process-wide, so each call also
                    // forces TLS 1.2 for every other connection in the process.
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                    var requestContent = new FormUrlEncodedContent(dic);
                    var response = httpClient.PostAsync(IsOpenid ? accessTokenOpenidConnectURL : accessTokenConnectURL, requestContent).Result;

                    authResponse = response.Content.ReadAsStringAsync().Result;

                    if (response.IsSuccessStatusCode)
                    {
                        dynamic data = JsonConvert.DeserializeObject(authResponse);
                    }
                }
            }
            catch (Exception parameter){}
            return authResponse;
        }

        #region public methods

        /// <summary>
        /// The field is cleared even when the revoke call fails, so the instance never reuses a
        /// token it tried to revoke.
        /// </summary>
        public string revocationToken()
        {
            string response = revocationToken(this._access_token, this._clientId, this._apiSecret);
            this._access_token = "";

            return response;
        }

        public static string revocationToken(string token, string clientId, string apiSecret)
        {
            string revokeResponse = "";
            try
            {
                var dic = new Dictionary<string, string> { { "token", token } };
                using (var httpClient = new HttpClient())
                {
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                    // Client credentials go in a Basic header as base64 of "clientId:apiSecret",
                    // not in the form body as the token exchange does.
                    httpClient.DefaultRequestHeaders.Add("Authorization", "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(clientId + ":" + apiSecret)));
                    var requestContent = new FormUrlEncodedContent(dic);
                    var response = httpClient.PostAsync(revokeTokenURL, requestContent).Result;

                    revokeResponse = response.Content.ReadAsStringAsync().Result;

                    if (response.IsSuccessStatusCode)
                    {
                    }
                }
            }
            catch (Exception parameter){}
            return revokeResponse;
        }

        /// <summary>
        /// Uses the version 1 token endpoint with the refresh grant; this method has no try block,
        /// so HTTP or network errors reach the caller.
        /// </summary>
        private string refreshAccessToken(string token, string clientId, string apiSecret)
        {
            var dic = new Dictionary<string, string> { { "refresh_token", token }, { "grant_type", "refresh_token" } };
            using (var httpClient = new HttpClient())
            {
                ServicePointManager.Expect100Continue = true;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                httpClient.DefaultRequestHeaders.Add("Authorization", "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(clientId + ":" + apiSecret)));
                var requestContent = new FormUrlEncodedContent(dic);
                var response = httpClient.PostAsync(accessTokenConnectURL, requestContent).Result;

                var authResponse = response.Content.ReadAsStringAsync().Result;

                if (response.IsSuccessStatusCode)
                {
                }

                return authResponse;
            }
        }

        public string getDataXML(string uri)
        {
            // The uri is appended directly after xmlBaseURL, which already ends in a slash.
            return getData(this._access_token, xmlBaseURL + uri);
        }

        public static string getDataXML(string token, string uri)
        {
            return getData(token, xmlBaseURL + uri);
        }

        public string get_eAadhaar()
        {
            return getData(this._access_token, eAadhaarURL);
        }

        public static string get_eAadhaar(string token)
        {
            return getData(token, eAadhaarURL);
        }

        public string getUserDetails()
        {
            return getUserDetails(this._access_token);
        }

        public static string getUserDetails(string token)
        {
            return getData(token, userDetailsURL);
        }

        public string getIssuedDocuments()
        {
            return getData(this._access_token, issuedDocumentsURL);
        }

        public static string getIssuedDocuments(string token)
        {
            return getData(token, issuedDocumentsURL);
        }

        public string getData(string url)
        {
            return getData(this._access_token, url);
        }

        /// <summary>
        /// Returns the body only for a success status; a non-success status, or a null response
        /// when the request itself failed, yields an empty string. The body is stored before it is
        /// parsed as JSON, so a non-JSON body is still returned.
        /// </summary>
        public static string getData(string token, string url)
        {
            string dataResponse = "";
            try
            {
                var response = getDataResponse(token, url);

                if (response.IsSuccessStatusCode)
                {
                    dataResponse = response.Content.ReadAsStringAsync().Result;
                    dynamic data = JsonConvert.DeserializeObject(dataResponse);
                }
            }
            catch (Exception parameter){}

            return dataResponse;
        }

        public byte[] getFileArray(string uri)
        {
            return getFileArray(this._access_token, uri);

        }

        /// <summary>
        /// Unlike getData, the bytes are returned whatever the status code, so an error body can
        /// come back as the file content; null is returned when the request or read throws.
        /// </summary>
        public static byte[] getFileArray(string token, string uri)
        {
            try
            {
                var response = getDataResponse(token, fileBaseURL + uri);

                return response.Content.ReadAsByteArrayAsync().Result;
            }
            catch (Exception parameter)
            {
                return null;
            }
        }

        public string getFile(string uri, string path)
        {
            return getFile(this._access_token, uri, path);
        }

        public string getFileBase64(string uri)
        {
            return getFileBase64(this._access_token, uri);
        }

        /// <summary>
        /// Returns base64 of the body only when the media type is application/pdf; any other type,
        /// a missing Content-Type header or a failed request gives an empty string.
        /// </summary>
        public static string getFileBase64(string token, string uri)
        {
            string path = "";
            var response = getDataResponse(token, fileBaseURL + uri);

            try
            {
                if (response.Content.Headers.ContentType.MediaType.ToLower() == "application/pdf".ToLower())
                    path = Convert.ToBase64String(response.Content.ReadAsByteArrayAsync().Result);
            }
            catch (Exception parameter){}
            return path;


        }

        /// <summary>
        /// Writes the body to path joined with a backslash and the server's Content-Disposition
        /// file name, adding ".pdf" only for a PDF media type. For path "C:\docs", file name "pan"
        /// and a PDF body, the result is "C:\docs\pan.pdf". Any failure, including a missing
        /// Content-Disposition header, returns an empty string.
        /// </summary>
        public static string getFile(string token, string uri, string path)
        {
            string fileName = "";
            var response = getDataResponse(token, fileBaseURL + uri);

            try
            {
                var tempFile = response.Content.ReadAsByteArrayAsync().Result;
                var ext = response.Content.Headers.ContentType.MediaType.ToLower() == "application/pdf".ToLower() ? ".pdf" : "";

                fileName = path + "\\" + response.Content.Headers.ContentDisposition.FileName + ext;
                System.IO.File.WriteAllBytes(fileName, tempFile);
            }
            catch (Exception parameter){ fileName = ""; }

            return fileName;
        }


        public HttpResponseMessage getFileResponse(string uri)
        {
            return getDataResponse(this._access_token, fileBaseURL + uri);
        }

        public HttpResponseMessage getDataResponse(string url)
        {
            return getDataResponse(this._access_token, url);
        }

        /// <summary>
        /// The HttpClient is disposed on return, but GetAsync buffers the whole body by default, so
        /// callers can still read the content afterwards. Null is returned if the request throws.
        /// </summary>
        public static HttpResponseMessage getDataResponse(string token, string url)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    return httpClient.GetAsync(url).Result;
                }
            }
            catch (Exception parameter){}
            return null;
        }
        #endregion


        #region helpers

        /// <summary>
        /// Sixty-six characters, so each random byte is reduced modulo 66 to pick one; for example
        /// byte 200 gives 200 % 66 = 2, which is 'C'.
        /// </summary>
        private const string UnreservedChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-._~";

        public static string GenerateCodeVerifier()
        {
            // generate a codeVerifier - start

            using (var rng = RandomNumberGenerator.Create())
            {
                // Random.Next excludes its upper bound, so lengths run from 43 to 128 inclusive.
                var codeVerifierLength = new Random().Next(43, 129); // Length between 43 and 128
                var codeVerifierBytes = new byte[codeVerifierLength];
                rng.GetBytes(codeVerifierBytes);

                // Generate random characters
                var sb = new StringBuilder(codeVerifierLength);
                foreach (var b in codeVerifierBytes)
                {
                    sb.Append(UnreservedChars[b % UnreservedChars.Length]);
                }

                // Return the code verifier
                return sb.ToString();
            }
        }

        /// <summary>
        /// Hashes the ASCII bytes of the verifier with SHA-256 and encodes the 32-byte digest in
        /// URL-safe base64. This is the S256 method named in the authorization URL.
        /// </summary>
        public static string GenerateCodeChallenge(string codeVerifier)
        {
            //Generate a code_challenge as a Base64-URL-encoded string

            using (var sha256 = SHA256.Create())
            {
                var challengeBytes = Encoding.ASCII.GetBytes(codeVerifier);
                var hashedChallengeBytes = sha256.ComputeHash(challengeBytes);
                return Base64UrlEncode(hashedChallengeBytes);
            }
        }

        /// <summary>
        /// Standard base64 becomes URL-safe by mapping '+' to '-' and '/' to '_' and dropping '='
        /// padding; a 32-byte hash gives 44 base64 characters with one '=', so the result is 43
        /// characters.
        /// </summary>
        public static string Base64UrlEncode(byte[] bytes)
        {
            // Convert the byte array to a Base64-encoded string
            string base64 = Convert.ToBase64String(bytes);

            // Replace characters that may cause issues in URLs
            string urlSafeBase64 = base64.Replace("+", "-").Replace("/", "_").TrimEnd('=');

            return urlSafeBase64;
        }

        public static string getURLWithoutQuerystring()
        {
            // For an AbsoluteUri ending "/cb?a=1" the Query is "?a=1", and replacing it with
            // nothing leaves a URL ending "/cb"; without a query, AbsoluteUri is returned
            // unchanged.
            return String.IsNullOrEmpty(Convert.ToString(HttpContext.Current.Request.Url.Query)) ? Convert.ToString(HttpContext.Current.Request.Url.AbsoluteUri) : Convert.ToString(HttpContext.Current.Request.Url.AbsoluteUri).Replace(Convert.ToString(HttpContext.Current.Request.Url.Query), "");
        }

        /// <summary>
        /// Expects the issued-documents JSON with an "items" array and returns the "uri" of the
        /// first item whose "doctype" equals the given value, or an empty string when none match;
        /// input without "items" throws.
        /// </summary>
        public static string getDocument_uri(string cIssuedDocuments, string doctype)
        {
            dynamic data = JsonConvert.DeserializeObject(cIssuedDocuments);
            string uri = "";
            foreach (var item in data["items"])
            {
                if (item["doctype"] == doctype) { uri = item["uri"]; break; }
            }

            return uri;
        }

        #endregion

    }
}
