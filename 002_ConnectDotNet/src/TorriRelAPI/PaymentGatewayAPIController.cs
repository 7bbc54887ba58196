/*
 * Receives funds-transfer notifications as JSON, checks the caller and the licence, and records
 * each accepted payment as a new row in the live debit/credit table. Post forwards to Get(prog,
 * gateway), which reads the body, checks the caller's IP against a stored list, checks the
 * licence, makes sure the table exists, and then hands the parsed JSON to updateOdinFT.
 * updateOdinFT validates fields, rejects duplicates, resolves the client, bank and segment through
 * database lookups, and inserts the row. Each of its outcomes goes through createOdinResponse,
 * which writes the JSON back with resStatus and resMsg added and logs it under the shared
 * reference field.
 */
using System;
using System.Collections.Generic;
using System.Web.Http;
using System.Web;
using System.Net.Http;
using System.Net;
using Newtonsoft.Json;
using garvaNor;
using Newtonsoft.Json.Linq;
using System.Net.Http.Formatting;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace Connect_DotNet.TorriRelAPI
{
    /// <summary>
    /// Only an odinFT prog value reaches the insert path; any other prog that passes the IP and
    /// licence checks gets BadRequest.
    /// </summary>
    public class PaymentGatewayAPIController : ApiController
    {
        /// <summary>
        /// These values are compared case-insensitively against the route arguments, so "ODINFT" or
        /// "razor" match as well.
        /// </summary>
        public const string odinFT = "odinFT";
        public const string ATOM = "ATOM";
        public const string RAZOR = "RAZOR";

        /// <summary>
        /// With no prog or gateway, this returns Unauthorized either way; only the message depends
        /// on whether a body was sent.
        /// </summary>
        [HttpGet]
        public HttpResponseMessage Get()
        {
            var contentData = Request.Content.ReadAsStringAsync().Result;
            if (String.IsNullOrEmpty(contentData))
            {
                return Request.CreateResponse(HttpStatusCode.Unauthorized, "Data is not provided!");
            }
            else
                return Request.CreateResponse(HttpStatusCode.Unauthorized, "Please provide valid API endpoint url!");
        }

        /// <summary>
        /// Returns true only if the caller's address, or a "*" wildcard, appears in a
        /// comma-separated allow-list built here; with an empty list nobody is allowed.
        /// </summary>
        private bool isIPAuthorized(String prog, String userHostAddress)
        {
            Boolean IsAuthorized = false;
            string iplist = "";
            // With a debugger attached, local loopback callers are allowed without any database
            // entry.
            if (Debugger.IsAttached)
                iplist = "::1,127.0.0.1";
            // Only odinFT reads its stored IP restriction key, so for any other prog the list
            // holds at most the debug loopback entries.
            if (prog.ToLower() == odinFT.ToLower())
            {
                var ipRestList = ssConnApp.oApp.oDbEngine.GetSingleField("select " + ssConnApp.oApp.cAdminDbName + ".dbo.getKeyData('ODINFT_IPRESTRICTION',default,default)");
                if (!String.IsNullOrEmpty(ipRestList))
                    iplist += "," + ipRestList;
            }
            String[] IP_REG_LIST = iplist.Split(',');
            foreach (var ipAdd in IP_REG_LIST)
            {
                // The empty-address check stops that leading empty entry from matching a caller
                // whose address came back empty.
                if ((ipAdd == userHostAddress && !String.IsNullOrEmpty(userHostAddress)) || ipAdd == "*")
                {
                    IsAuthorized = true;
                    break;
                }
            }
            return IsAuthorized;
        }

        /// <summary>
        /// The odinFT prog is mapped to its own licence key; any other prog is checked under its
        /// own name.
        /// </summary>
        private Boolean IsProgLicenseAvailable(String prog)
        {
            String prgLicense = prog;
            if (prog.ToLower() == odinFT.ToLower())
                prgLicense = "ODINFUNDSTRANSFER";
            // A debugger being attached passes this check even without a licence.
            return ssFunctions.IsLicenseAvailable(prgLicense) || Debugger.IsAttached;
        }

        /// <summary>
        /// The body is read synchronously, because routes for both verbs end here.
        /// </summary>
        [HttpGet]
        public HttpResponseMessage Get(string prog, string gateway)
        {
            var contentData = Request.Content.ReadAsStringAsync().Result;
            if (String.IsNullOrEmpty(contentData))
            {
                return Request.CreateResponse(HttpStatusCode.Unauthorized, "Data is not provided!");
            }
            else
            {
                var userHostAddress = CommonFunctions.getHostUserIPAddress(Request);
                // Deserialization runs before the try, so a malformed body is not turned into the
                // ExpectationFailed response below.
                dynamic jContent = JsonConvert.DeserializeObject(contentData);

                try
                {
                    // The IP check runs before the licence check, so an unlisted caller is told
                    // about its IP even when no licence exists.
                    if (!isIPAuthorized(prog, userHostAddress))
                    {
                        return Request.CreateResponse(HttpStatusCode.Unauthorized, "Your IP: " + userHostAddress + ", This ip not registered with us!");
                    }

                    var isLicenseAvai = IsProgLicenseAvailable(prog);
                    if (!isLicenseAvai)
                    {
                        return Request.CreateResponse(HttpStatusCode.Unauthorized, "You do not have licence to access this API! Please contact Contoso Labs for support.");
                    }

                    // Check if the table exist
                    CommonFunctions.createUXliveDrCr();
                    // The table must exist before updateOdinFT inserts into it, which is why the
                    // create call comes first.
                    if (prog.ToLower() == odinFT.ToLower())
                        return updateOdinFT(jContent, userHostAddress, gateway);
                    else
                        return Request.CreateResponse(HttpStatusCode.BadRequest, "This is not a registered API for GET/POST functionality!");
                }
                catch (Exception ex)
                {
                    // Exceptions from the checks above come back as 417 with the exception message
                    // as the body.
                    return Request.CreateResponse(HttpStatusCode.ExpectationFailed, ex.Message);
                }
            }
        }
        /// <summary>
        /// Holds the current request's TransactionRefNo so that createOdinResponse can log the
        /// response under the same key as the request; it stays "" until updateOdinFT sets it.
        /// </summary>
        string reference = "";
        /// <summary>
        /// Field checks and lookups end in a Reject response at the first failure. Business rejects
        /// and exceptions alike come back as HTTP 200 with resStatus set to "Reject".
        /// </summary>
        private HttpResponseMessage updateOdinFT(dynamic jContent, string userHostAddress, string gateway)
        {
            string contentData = "";
            string pgateway = gateway;
            // The gateway value is normalized into the stored name used both for the duplicate
            // check and for the inserted row; values matching neither constant are used unchanged.
            if (gateway.ToUpper() == RAZOR.ToUpper()) pgateway = "RazorPay";
            else if (gateway.ToUpper() == ATOM.ToUpper()) pgateway = "Atom";

            try
            {
                // Each field is read by its JSON key. Several are read but not used in the insert
                // below, so adding a column means adding a ssReplace call too.
                string credPeriodicity = CommonFunctions.JsonToString(jContent["ExchangePeriodictiy"]);

                string productName = CommonFunctions.JsonToString(jContent["ProductName"]);

                string clientID = CommonFunctions.JsonToString(jContent["ClientId"]);

                string groupId = CommonFunctions.JsonToString(jContent["GroupId"]);

                string paymentDateTime = CommonFunctions.JsonToString(jContent["DateTime"]);

                string baseAmt = CommonFunctions.JsonToString(jContent["Amount"]);

                string serviceCharge = CommonFunctions.JsonToString(jContent["ServiceCharge"]);

                string referenceNo = CommonFunctions.JsonToString(jContent["TransactionRefNo"]);

                string bankRefNo = CommonFunctions.JsonToString(jContent["BankRefNo"]);

                string status = CommonFunctions.JsonToString(jContent["Status"]);

                string merRespId = CommonFunctions.JsonToString(jContent["InbRefNo"]);

                string currency = CommonFunctions.JsonToString(jContent["CURRENCY"]);

                string upiId = CommonFunctions.JsonToString(jContent["UPIID"]);

                string upiOrderId = CommonFunctions.JsonToString(jContent["UpiOrderId"]);

                string paymentMode = CommonFunctions.JsonToString(jContent["ProductType"]);

                string fromAcno = CommonFunctions.JsonToString(jContent["FromAccNo"]);

                string toAcno = CommonFunctions.JsonToString(jContent["ToAccNo"]);

                string paymentType = CommonFunctions.JsonToString(jContent["TransactionType"]);

                string respMsg = CommonFunctions.JsonToString(jContent["ResponseMessage"]);

                string remarks = CommonFunctions.JsonToString(jContent["Description"]);

                string bankId = CommonFunctions.JsonToString(jContent["BankId"]);

                string reserved1 = CommonFunctions.JsonToString(jContent["Reserved1"]);

                string reserved2 = CommonFunctions.JsonToString(jContent["Reserved2"]);

                string reserved3 = CommonFunctions.JsonToString(jContent["Reserved3"]);

                string reserved4 = CommonFunctions.JsonToString(jContent["Reserved4"]);

                string reserved5 = CommonFunctions.JsonToString(jContent["Reserved5"]);

                // The reference must be assigned before any createOdinResponse call so the
                // response log matches the request log.
                reference = referenceNo;
                // The request is logged before validation, so rejected calls are recorded too. The
                // value returned here is passed to every response call and reaches the response
                // log.
                contentData = CommonFunctions.SaveApiCallsRequestLog(reference,
                                                        "ODINFT",
                                                        "IN",
                                                        "",
                                                        Request.RequestUri.AbsoluteUri,
                                                        userHostAddress,
                                                        Convert.ToString(jContent));
                // Required fields are checked in this order, and only the first missing one is
                // reported.
                if (String.IsNullOrEmpty(referenceNo))
                {
                    return createOdinResponse(jContent, "Reject", "TransactionRefNo missing", contentData);
                }
                if (String.IsNullOrEmpty(fromAcno))
                {
                    return createOdinResponse(jContent, "Reject", "FromAccNo missing", contentData);
                }
                if (String.IsNullOrEmpty(bankRefNo))
                {
                    return createOdinResponse(jContent, "Reject", "BankRefNo missing", contentData);
                }

                // Expects day/month/year with a 24-hour time; any other shape throws, and the
                // outer catch returns a generic Reject.
                DateTime pDateTime = DateTime.ParseExact(paymentDateTime, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);

                // check if duplicate entry exist
                String checkRepeat = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized("select mer_txnid from " + garvaNor.ssFunctions.GetDbTableName("LIVEDRCR")
                                                            + " where bank_txnid = @bankRefNo AND gateway = @paymentGateway",
                                                            new Dictionary<string, object>
                                                            {
                                                                {"@bankRefNo", bankRefNo},
                                                                {"@paymentGateway", pgateway}
                                                            });
                // A payment counts as a duplicate when the same bank reference already exists for
                // the same normalized gateway; the same bank reference under another gateway is
                // accepted.
                if (!String.IsNullOrEmpty(checkRepeat))
                {
                    return createOdinResponse(jContent, "Reject", "Duplicate entry", contentData);
                }
                else
                {

                    var cAcNo = fromAcno;
                    var dbAcno = toAcno;

                    // With no ClientId, subCd is empty and the bank lookup below goes by account
                    // number alone.
                    var subCd = String.IsNullOrEmpty(clientID) ? ""
                        : ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("DLMAST"),
                                                                "subcd",
                                                                "nse_alias = @clientId ",
                                                                new Dictionary<string, object>
                                                                {
                                                                    { "@clientId", clientID }
                                                                });
                    var bankDetails = CommonFunctions.getActiveClientBankByAcno(cAcNo, subCd);
                    // The lookup result is read as "subcd####bankcd####acno"; positions 0, 1 and 2
                    // are used below.
                    var bankDets = bankDetails.Split(new[] { "####" }, StringSplitOptions.None);

                    // An empty lookup result splits into one empty part, which is rejected here
                    // before the missing bank code and account parts are indexed.
                    subCd = bankDets[0];
                    if (String.IsNullOrEmpty(subCd))
                    {
                        return createOdinResponse(jContent, "Reject", "Client Bank Acno - " + cAcNo + " does not exists in SharePro", contentData);
                    }
                    // A bank name that isn't found is stored as whatever the lookup returns; it
                    // does not reject the request.
                    var bankCd = bankDets[1];
                    var bankName = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("bankmast"),
                                                        "DESCR",
                                                        "BANKCD=@bankCd", new Dictionary<string, object>
                                                        {
                                                            { "@bankCd", bankCd }
                                                        });
                    // The account number stored is the one from the bank record, replacing the
                    // FromAccNo value sent in the request.
                    cAcNo = bankDets[2];

                    // Company code 01 fixes which company's segment is looked up and which company
                    // the row is written under.
                    var co = "01";
                    var cltcd = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("DLMAST"),
                                                                "nse_alias",
                                                                "subcd = @subCd ",
                                                                new Dictionary<string, object>
                                                                {
                                                                    { "@subCd", subCd }
                                                                });
                    var segment = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("COLIST"),
                                                                "system",
                                                                "CO = @cCo ",
                                                                new Dictionary<string, object>
                                                                {
                                                                    { "@cCo", co }
                                                                });
                    // Both lookups run before either result is checked, so a missing client code
                    // is reported before a missing segment.
                    if (String.IsNullOrEmpty(cltcd))
                    {
                        return createOdinResponse(jContent, "Reject", "UCC not found in SharePro", contentData);
                    }

                    if (String.IsNullOrEmpty(segment))
                    {
                        return createOdinResponse(jContent, "Reject", "Segment not found in SharePro", contentData);
                    }

                    // The filter is used only to get an empty, correctly shaped table for the new
                    // row to go into.
                    var livedrcr = new garvaNor.ssDataFilter();
                    livedrcr.TableName = "livedrcr";
                    // The condition 1=2 never holds, so the query returns the table's columns with
                    // no rows.
                    livedrcr.AddWhere("1=2");
                    var drcr = livedrcr.getDataTable(true);
                    drcr.ssAppendBlank();
                    drcr.ssReplace("co", co);
                    drcr.ssReplace("segment", segment);
                    drcr.ssReplace("date", pDateTime);
                    drcr.ssReplace("subcd", subCd);
                    drcr.ssReplace("clientcode", cltcd);
                    drcr.ssReplace("bankcd", bankCd);
                    drcr.ssReplace("acno", cAcNo);
                    // The payment mode is stored as the request's TransactionType, a dash and
                    // "odinFT", so an empty TransactionType gives "-odinFT".
                    drcr.ssReplace("PayMode", paymentType + "-" + odinFT);
                    drcr.ssReplace("gateway", pgateway);
                    drcr.ssReplace("gw_txnid", referenceNo);
                    // The gateway and merchant transaction ids both take TransactionRefNo; the
                    // duplicate check, however, goes by the bank reference.
                    drcr.ssReplace("mer_txnid", referenceNo);
                    drcr.ssReplace("bank_txnid", bankRefNo);
                    drcr.ssReplace("Amount", baseAmt);
                    drcr.ssReplace("bank_name", bankName);
                    drcr.ssReplace("bankid", bankId);
                    drcr.ssReplace("lSuccess", true);
                    // Success time comes from the server clock, not from the payment DateTime in
                    // the request.
                    drcr.ssReplace("SuccessDTTm", Convert.ToDateTime(ssFunctions.GetServerDateTime(false)));
                    drcr.ssReplace("apiRequest", Convert.ToString(jContent));
                    // The signature-match flag is set only for the RAZOR gateway and is left unset
                    // for the others.
                    if (gateway.ToUpper() == RAZOR.ToUpper()) drcr.ssReplace("RSigMatch", true);

                    try
                    {
                        // Only an insert failure gets this specific message; failures in the
                        // earlier lookups fall to the outer catch.
                        drcr.ssUpdate();
                        return createOdinResponse(jContent, "Accept", "Success", contentData);
                    }
                    catch (Exception ex)
                    {
                        return createOdinResponse(jContent, "Reject", "Exception when inserting data..", contentData);
                    }
                }
            }
            catch (Exception ex)
            {
                return createOdinResponse(jContent, "Reject", "Exception", contentData);
            }
        }

        /// <summary>
        /// Mutates the incoming JSON in place, so the caller gets back its own payload plus
        /// resStatus and resMsg. The status defaults to 200 for both Accept and Reject.
        /// </summary>
        HttpResponseMessage createOdinResponse(dynamic eResponseJson, string resStatus, string resMsg, String serverDateTime = "", HttpStatusCode httpStatusCode = HttpStatusCode.OK)
        {
            eResponseJson["resStatus"] = resStatus;
            eResponseJson["resMsg"] = resMsg;

            // Serializing and then parsing again turns the dynamic payload into a JObject for the
            // formatter, and gives the same text to the log.
            String json = Convert.ToString(Newtonsoft.Json.JsonConvert.SerializeObject(eResponseJson));
            // It logs under this.reference, so it must run after updateOdinFT has set that field
            // for the current request.
            CommonFunctions.SaveApiCallsResponseLog(this.reference, "ODINFT", "IN", json, serverDateTime, "");
            return Request.CreateResponse(httpStatusCode, JObject.Parse(json), JsonMediaTypeFormatter.DefaultMediaType);
        }

        // POST api/<controller>
        [HttpPost]
        public HttpResponseMessage Post(string prog, string gateway)
        {
            // POST and GET behave the same: both read the body and run the same checks and insert.
            return Get(prog, gateway);
        }

        // PUT api/<controller>/5
        [HttpPut]
        public HttpResponseMessage Put(int id, [FromBody] string value)
        {
            // PUT and DELETE always answer 501 whatever their arguments.
            return Request.CreateResponse(HttpStatusCode.NotImplemented, "This feature temporarily unavailable.");
        }

        // DELETE api/<controller>/5
        [HttpDelete]
        public HttpResponseMessage Delete(int id)
        {
            return Request.CreateResponse(HttpStatusCode.NotImplemented, "This feature temporarily unavailable.");
        }
    }
}
