/*
 * Calls a report server over HTTP for one client code (ucc), either through GET endpoints that
 * return raw text or through a JSON POST to getReport.api that returns one or more generated
 * files. Callers set the public request properties first and then call a Get method. GetData and
 * GetReport build url from GetRootURL, add a bearer key, hand the call to their Final counterparts
 * and log the exchange with the key masked. Outcomes are kept on the private-set properties as
 * well as returned. fileList is never cleared, so reusing one instance across GetReport calls
 * accumulates files.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Http;
using System.Net;
using garvaNor;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using System.Text.RegularExpressions;
using System.Web;

namespace Connect_DotNet.TorriRelAPI
{
    public class ShareProReportAPI
    {
        public string report { get; set; }
        public string ucc { get; set; }
        /// <summary>
        /// Added to GET urls only when non-empty; lowercased in the POST body.
        /// </summary>
        public string segment { get; set; } = "";
        public string date { get; set; } = "";
        public string datefrom { get; set; } = "";
        public string dateto { get; set; } = "";
        public string dpid { get; set; } = "";
        public string clientid { get; set; } = "";
        public string outputto { get; set; } = "pdf";



        /// <summary>
        /// Built by GetData or GetReport; the Final methods request whatever url was last built.
        /// </summary>
        public string url { get; private set; } = "";
        /// <summary>
        /// reportBaseURL is the base actually requested, while publicBaseUrl is the prefix used to
        /// rewrite returned weblinks.
        /// </summary>
        public string reportBaseURL { get; private set; } = "";
        public string publicBaseUrl { get; private set; } = "";

        /// <summary>
        /// The four file fields come from the single response object, or from the first element
        /// when the server returns an array.
        /// </summary>
        public string filedata { get; private set; } = "";
        public string filename { get; private set; } = "";
        public string message { get; private set; } = "";
        public string weblink { get; private set; } = "";

        /// <summary>
        /// True only when the JSON "success" field reads exactly "1".
        /// </summary>
        public bool success { get; private set; } = false;

        public HttpStatusCode resultStatus { get; private set; }
        public HttpResponseMessage result { get; private set; }

        public List<ShareProReportFile> fileList { get; private set; } = new List<ShareProReportFile>();


        /// <summary>
        /// Set on an empty ucc, a non-200 status or any exception, and cleared after a completed
        /// call.
        /// </summary>
        public bool sendingError { get; private set; } = false;
        public string errorMsg { get; private set; } = "";



        public ShareProReportAPI() { }

        /// <summary>
        /// Each wrapper differs only in the endpoint name, and every query carries just ucc and
        /// segment.
        /// </summary>
        public string GetLastnPaymentsReceipts()
        {
            return GetData("getLastnPaymentsReceipts.api");
        }
        public string GetLedgerBalance()
        {
            return GetData("getLedgerBalance.api");
        }
        public string GetClientRegStatus()
        {
            return GetData("getClientRegStatus.api");
        }

        public string GetContractLastnDates()
        {
            return GetData("getContractLastnDates.api");
        }
        public string getMarginStatementLastnDates()
        {
            return GetData("getMarginStatementLastnDates.api");
        }
        public string GetTradesLastnDates()
        {
            return GetData("getTradesLastnDates.api");
        }

        public string GetDPAccountsWithusList()
        {
            return GetData("getDPAccountsWithusList.api");
        }
        public string GetAvailableSegments()
        {
            return GetData("getAvailableSegments.api");
        }



        public string GetData(string urlEndpoint)
        {
            string authorization = "Bearer " + ssFunctions.GetKeyData("TORRIREL_REPORTSERVER_KEY").Trim();
            // Turns null into "" so the url can be built; GetDataFinal then rejects it without
            // sending. Example: ucc "A1", segment "eq" gives base +
            // "getLedgerBalance.api?ucc=A1&segment=eq".
            if (string.IsNullOrEmpty(ucc)) ucc = "";
             (publicBaseUrl, reportBaseURL) = GetRootURL();
            url = reportBaseURL + urlEndpoint + "?ucc=" + ucc;
            if(!string.IsNullOrEmpty(segment)) url += "&segment=" + segment;
            string reqJsonString = "";

            // The logged request masks the bearer key.
            string reqData = "authorization: Bearer ***, ucc: " + ucc + ", segment:" + segment;
            string resData = GetDataFinal(authorization);
            // Logged whatever the outcome, including error text.
            CommonFunctions.SaveApiCallsLog("SSReportAPI", "OUT", "", url, "", reqData, reqJsonString, "", resData, "", urlEndpoint);

            return resData;
        }


        public string GetDataFinal(string authorization)
        {
            try
            {
                // An empty ucc returns a message as if it were the response, with status
                // BadRequest and no request made.
                if (string.IsNullOrEmpty(ucc))
                {
                    sendingError = true;
                    resultStatus = HttpStatusCode.BadRequest;
                    return "ucc can't be empty!";
                }

                // These ServicePointManager settings are process-wide and affect every later
                // request in the application.
                ServicePointManager.Expect100Continue = true;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
                var httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Add("Authorization", authorization);
                // Blocks on .Result, so the calling thread waits for the whole response.
                var result = httpClient.GetAsync(url).Result;
                this.result = result;
                resultStatus = result.StatusCode;
                string resContent = result.Content.ReadAsStringAsync().Result;
                httpClient.Dispose();
                // A non-200 body is still returned, so callers must check sendingError or
                // resultStatus to tell it from data.
                if (resultStatus != HttpStatusCode.OK)
                {
                    sendingError = true;
                    return resContent;
                }
                sendingError = false;
                return resContent;

            }
            catch (Exception ex)
            {
                // Any exception, such as a failed connection or a timeout, is reported as
                // ServiceUnavailable with the exception text as the result.
                sendingError = true;
                resultStatus = HttpStatusCode.ServiceUnavailable;//ServiceUnavailable
                return CommonFunctions.getErrorWithInnerException(ex);
            }
        }


        public (string publicBaseUrl, string privateBaseUrl) GetRootURL()
        {
            // Kept only when no HTTP request is in progress or its URI lacks "/shrdbms/".
            string publicBaseUrl = "https://test.example:8080/shrdbms/";
            // Private base is cRootUrl plus a slash, or the localhost default when cRootUrl is
            // empty.
            string privateBaseUrl = string.IsNullOrEmpty(ssConnApp.oApp.cRootUrl) ? "http://localhost/shrdbms/" : ssConnApp.oApp.cRootUrl + "/";

            if (HttpContext.Current != null)
            {
                HttpRequest request = HttpContext.Current.Request;
                var authority = request.Url.AbsoluteUri;
                Match match = Regex.Match(authority, @"^.+/shrdbms/");
                if (match.Success) publicBaseUrl = match.Value;
            }
            INIFile otIni = new INIFile("shrdbms_web.ini");
            string usePublicUrl = otIni.Read("WhatsappReport", "usePublicUrl");
            // Only the exact value "Y" makes both bases public.
            if (usePublicUrl == "Y")
                return (publicBaseUrl, publicBaseUrl);
            else
                return (publicBaseUrl, privateBaseUrl);
        }


        /// <summary>
        /// Gives a two-digit day, a two-digit month and a four-digit year separated by slashes,
        /// whatever the current culture is.
        /// </summary>
        public static string getDateAsReportFormat(DateTime date)
        {
            return date.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).Replace("-", "/");
        }

        public string GetReport()
        {
            // Null properties become "", so the body always carries all nine keys.
            string reqJsonString = JsonConvert.SerializeObject(new
            {
                report = report ?? "",
                ucc = ucc ?? "",
                segment = (segment ?? "").ToLower(),
                date = date ?? "",
                datefrom = datefrom ?? "",
                dateto = dateto ?? "",
                dpid = dpid ?? "",
                clientid = clientid ?? "",
                outputto = outputto ?? ""
            });

            string authorization = "Bearer " + ssFunctions.GetKeyData("TORRIREL_REPORTSERVER_KEY").Trim();

            (publicBaseUrl, reportBaseURL) = GetRootURL();
            url = reportBaseURL + "getReport.api";

            string reqData = "authorization: Bearer ***, data: " + reqJsonString;
            string resData = GetReportFinal(authorization, reqJsonString);
            // Successful responses, which hold file data, are left out of the log; failures are
            // logged in full.
            string resData2 = !success ? resData : "";
            CommonFunctions.SaveApiCallsLog("SSReportAPI", "OUT", "", url, "", reqData, "", "", resData2, "", report);

            return resData;

        }

        public string GetReportFinal(string authorization, string reqJsonString)
        {
            string jsonBody = "";
            try
            {
                ServicePointManager.Expect100Continue = true;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;

                var httpClient = new HttpClient();
                // Ten minutes instead of HttpClient's 100-second default, allowing for slow report
                // generation.
                httpClient.Timeout = TimeSpan.FromMinutes(10);
                httpClient.DefaultRequestHeaders.Add("Authorization", authorization);

                var stringContent = new StringContent(reqJsonString, System.Text.Encoding.UTF8, "application/json");
                var result = httpClient.PostAsync(url, stringContent).Result;
                this.result = result;
                resultStatus = result.StatusCode;
                jsonBody = result.Content.ReadAsStringAsync().Result;
                httpClient.Dispose();
                    
                if (resultStatus != HttpStatusCode.OK)
                {
                    sendingError = true;
                    success = false;
                    return jsonBody;
                }

                // The server may answer with one object or with an array of them.
                dynamic dynRes = JsonConvert.DeserializeObject<dynamic>(jsonBody);
                if (dynRes != null)
                {
                    if(dynRes is Newtonsoft.Json.Linq.JArray)
                    {//array
                        foreach(var dynItem in dynRes)
                        {
                            ShareProReportFile spFile = new ShareProReportFile();
                            spFile.filedata = CommonFunctions.JsonToString(dynItem["filedata"]);
                            spFile.filename = CommonFunctions.JsonToString(dynItem["filename"]);
                            spFile.message = CommonFunctions.JsonToString(dynItem["message"]);
                            spFile.success = CommonFunctions.JsonToString(dynItem["success"]) == "1";
                            string weblink = CommonFunctions.JsonToString(dynItem["weblink"]);
                            spFile.weblink = this.publicBaseUrl + Regex.Replace(weblink, @"^.+/shrdbms/(.+$)", "$1"); ;
                            fileList.Add(spFile);
                        }
                        // After the list is filled, the first element feeds the single-file
                        // properties below.
                        if (dynRes.Count > 0) dynRes = dynRes[0];
                    }
                    filedata = CommonFunctions.JsonToString(dynRes.filedata);
                    filename = CommonFunctions.JsonToString(dynRes.filename);
                    message = CommonFunctions.JsonToString(dynRes.message);
                    success = CommonFunctions.JsonToString(dynRes.success) == "1";                 
                    weblink = CommonFunctions.JsonToString(dynRes.weblink);
                    // The top-level link is rewritten only when present, so an empty weblink stays
                    // empty.
                    if (!string.IsNullOrEmpty(weblink))
                    {
                        weblink = this.publicBaseUrl + Regex.Replace(weblink, @"^.+/shrdbms/(.+$)", "$1");
                    }
                }

                // This reports transport success only; whether the server produced the report is
                // in success.
                sendingError = false;
                return jsonBody;

            }
            catch (Exception ex)
            {
                sendingError = true;
                resultStatus = HttpStatusCode.ServiceUnavailable;//ServiceUnavailable
                // Keeps any body already read, for example when a 200 response fails JSON parsing,
                // followed by the exception text.
                return (string.IsNullOrEmpty(jsonBody) ? "" : jsonBody) + ", Exception Msg: " + CommonFunctions.getErrorWithInnerException(ex);
            }

        }






    }
}
