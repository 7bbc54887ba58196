/*
 * The members of TorriRelAPIController that its parts call, written from their callers: the dispatcher Get(prog) that Post(prog) hands to, CheckAccess,
 * the value-type names of JsonToString, sqlDefault, the 3-argument getClientNomineeDT, and the
 * small reply types of the decompiled parts (ab, ac, JsonResult, ssApiReturnData).
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Web.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Connect_DotNet
{
    public partial class TorriRelAPIController : ApiController
    {
        /// <summary>
        /// The type names JsonToString takes as its optional second argument; GetClientData passes
        /// TypeBoolean so that an isOnline flag can be compared with "1".
        /// </summary>
        public const string TypeString = "String", TypeInt = "Int", TypeDouble = "Double", TypeBoolean = "Boolean";

        /// <summary>The T-SQL keyword put in place of a table-valued function argument that is not given.</summary>
        const string sqlDefault = "default";

        /// <summary>The API key of the request being served (body "key", else query string "key").</summary>
        string cApiKey = "";

        /// <summary>
        /// Dispatches one API call: it reads the JSON body, takes the API key, checks access, maps
        /// the requested name onto a handler and returns that handler's response. cApiKey is set
        /// here before any handler runs, and handlers such as NewClientRegistration and
        /// GetClientData call CheckAccess again, which reads that same field.
        /// </summary>
        [HttpGet]
        public HttpResponseMessage Get(string prog)
        {
            // Blocks until the body is read. A request with no body gets 401 before any key is
            // looked at, so a caller that sends the key only in the query string must still send
            // some body.
            string content = Request.Content.ReadAsStringAsync().Result;
            if (string.IsNullOrEmpty(content))
            {
                return Request.CreateResponse(HttpStatusCode.Unauthorized, "Data is not provided!");
            }
            try
            {
                // Parsed as dynamic so that handlers can index fields by name; a body that is not
                // JSON throws and is answered by the catch below with 417.
                dynamic jContent = JsonConvert.DeserializeObject(content);
                // The body's key wins; the query string's key is used only when the body has none
                // or an empty one.
                cApiKey = JsonToString(jContent["key"]);
                if (string.IsNullOrEmpty(cApiKey)) cApiKey = GetQueryString(Request, "key");
                string cMsg;
                if (!CheckAccess(prog, out cMsg))
                {
                    return Request.CreateResponse(HttpStatusCode.Unauthorized, cMsg);
                }
                // Replaces the requested name with the spelling held in the three API lists when
                // one matches ignoring case, so "clientpancheck" becomes "ClientPANCheck" if a
                // list holds that spelling. A name in none of the lists is kept as sent, and
                // because the set test and the switch below compare exactly, a wrongly cased name
                // then falls to the default 400.
                prog = RESTAPI_Lite_APIs.Concat(RESTAPI_Additional_APIs).Concat(RESTAPI_AP_APIs).FirstOrDefault(p => p.ToLower() == prog.ToLower()) ?? prog;
                // Tested before the switch, so a name in getClientDataAPIs takes the table-valued
                // function path even if a case below carries the same name.
                if (getClientDataAPIs.Contains(prog)) return GetClientData(prog, jContent);
                switch (prog)
                {
                    case "ClientPANCheck": return ClientPANCheck(jContent);
                    case "ClientCredentialCheck": return ClientCredentialCheck(jContent);
                    case "ClientUCCCheck": return ClientUCCCheck(jContent);
                    case "ClientUCCCheckList": return ClientUCCCheckList(jContent);
                    // These three names share one handler, which builds the stored procedure name
                    // from prog, so each name reaches its own api.sp_ procedure.
                    case "NewClientRegistration":
                    case "NewCDSLClientRegistration":
                    case "NewNSDLClientRegistration": return NewClientRegistration(prog, jContent);
                    case "InsertClientImage": return InsertClientImage(jContent);
                    case "ClientUpdatePwd": return ClientUpdatePwd(jContent);
                    case "getStateCodeList": return getStateCodeList(jContent);
                    case "getKRAPhotoIdProofList": return getKRAPhotoIdProofList(jContent);
                    case "getKRAAddressProofList": return getKRAAddressProofList(jContent);
                    case "getKRAStateCodeList": return getKRAStateCodeList(jContent);
                    case "getKRAStateCityList": return getKRAStateCityList(jContent);
                    case "getKRACountryCodeList": return getKRACountryCodeList(jContent);
                    case "getBranchesList": return getBranchesList(jContent);
                    case "getUCCSUBCDbyMobile": return getUCCSUBCDbyMobile(jContent);
                    case "getUCCSUBCDbyEmail": return getUCCSUBCDbyEmail(jContent);
                    case "GetLedgerData": return GetLedgerData(jContent);
                    // Both depository names share one handler, which is told which of the two was
                    // asked for.
                    case "GetNsdlDpTxn":
                    case "GetCdslDpTxn": return GetNsdlCdslDpTxn(prog, jContent);
                    case "AddOnlineReceipt": return AddOnlineReceipt(jContent);
                    case "genDpHoldingData": return genDpHoldingData(jContent);
                    // These five names all go to GetFTCellPhoneData and differ only in the report
                    // code passed as the second argument.
                    case "clientPortfolioCM": return GetFTCellPhoneData(jContent, "CLPORT");
                    case "clientFOpl": return GetFTCellPhoneData(jContent, "CLPLPOS");
                    case "clientLedgerData": return GetFTCellPhoneData(jContent, "LEDGER");
                    case "GetDpHoldingData": return GetFTCellPhoneData(jContent, "DPHOLDING");
                    case "BrokerageAnalysis": return GetFTCellPhoneData(jContent, "BRKGANAL");
                    case "AddPaymentRequest": return AddPaymentRequest(jContent);
                    case "AddBankAccount": return AddBankAccount(jContent);
                    case "SetPrimaryBank": return SetPrimaryBank(jContent);
                    case "SetPrimaryDP": return SetPrimaryDP(jContent);
                    case "GetFirstLastTradedDateSegmentWise": return GetFirstLastTradedDateSegmentWise(jContent);
                    case "updateMobile": return updateMobile(jContent);
                    case "updateEmail": return updateEmail(jContent);
                    case "updateClientAddress": return updateClientAddress(jContent);
                    case "updateClientNomineeCM_old": return updateClientNomineeCM_old(jContent);
                    case "getClientNomineeCM_old": return getClientNomineeCM_old(jContent);
                    case "updateClientNomineeCM": return updateClientNomineeCM(jContent);
                    case "getClientNomineeCM": return getClientNomineeCM(jContent);
                    case "getClientNomineeCDSL": return getClientNomineeCDSL(jContent);
                    case "updateClientNomineeCDSL": return updateClientNomineeCDSL(jContent);
                    case "updateEmailCDSL": return updateEmailCDSL(jContent);
                    case "updateMobileCDSL": return updateMobileCDSL(jContent);
                    case "getClientDetailsCDSL": return getClientDetailsCDSL(jContent);
                    case "getClientRegStatus": return getClientRegStatus(jContent);
                    case "GenerateCashBankVoucher": return GenerateCashBankVoucher(jContent);
                    case "getDocument": return getDocument(jContent);
                    case "updateIncomeRange": return updateIncomeRange(jContent);
                    case "ap_getClientsList": return getAPclientsList(jContent);
                    case "ap_getCommission": return getAPcommission(jContent);
                    case "ap_getLedger": return getAPledger(jContent);
                    case "ap_registerClients": return registerAPclient(jContent);
                    case "ap_getStatus": return getAPstatus(jContent);
                    // A name matched neither by the set test nor by a case is answered with 400.
                    default: return Request.CreateResponse(HttpStatusCode.BadRequest, "This is not a registered API for GET/POST functionality!");
                }
            }
            catch (Exception ex)
            {
                // An exception from parsing, from the access check or from a handler that does not
                // catch its own is answered with 417 and the exception's message.
                return Request.CreateResponse(HttpStatusCode.ExpectationFailed, ex.Message);
            }
        }

        /// <summary>
        /// The authentication of an operation: the request's API key against the one stored under apiKeyId.
        /// </summary>
        bool CheckAccess(string name, out string msg)
        {
            // Relies on Get having set cApiKey for this request; both the result and msg come from
            // ValidateApiKey, which checks that key against the one stored under apiKeyId.
            return garvaNor.ssFunctions.ValidateApiKey(apiKeyId, cApiKey, out msg);
        }

        /// <summary>
        /// NewClientRegistration, NewCDSLClientRegistration, NewNSDLClientRegistration: the body's fields (the key
        /// left out) are the parameters of api.sp_&lt;prog&gt; (their names as CazaayanEKycController passes them),
        /// called as InsertClientImage calls api.sp_InsertClientImage; the reply is {success, message} as the
        /// API test page reads it.
        /// </summary>
        private HttpResponseMessage NewClientRegistration(string prog, dynamic jContent)
        {
            string cMsg;
            // Checks access again under the procedure's name before any database work is done.
            if (!CheckAccess("sp_" + prog, out cMsg)) return Request.CreateResponse(HttpStatusCode.Unauthorized, cMsg);
            try
            {
                // The procedure name is the database name, the api schema and sp_ plus prog, for
                // example sp_NewCDSLClientRegistration for prog NewCDSLClientRegistration. The
                // shared application connection is used as it stands and is not opened here.
                SqlCommand cmd = new SqlCommand(ssConnApp.oApp.cDbName + ".api.sp_" + prog, ssConnApp.oApp.oDbEngine.oConnection);
                cmd.CommandType = CommandType.StoredProcedure;
                // Every body property except key, in any casing, becomes a parameter of the same
                // name carrying its string value. For example, {"key":"k","PAN":"X"} adds only
                // @PAN = "X", so the body's field names must match the procedure's parameter
                // names.
                foreach (JProperty field in ((JObject)jContent).Properties())
                    if (field.Name.ToLower() != "key") cmd.Parameters.AddWithValue("@" + field.Name, JsonToString(field.Value as JValue));
                // The procedure reports its outcome through these two outputs; the size -1 makes
                // the message a varchar(max).
                SqlParameter lSuccess = new SqlParameter("@lSuccess", SqlDbType.Bit) { Direction = ParameterDirection.Output };
                SqlParameter cErrorMsg = new SqlParameter("@cErrorMsg", SqlDbType.VarChar, -1) { Direction = ParameterDirection.Output };
                cmd.Parameters.Add(lSuccess);
                cmd.Parameters.Add(cErrorMsg);
                cmd.ExecuteNonQuery();
                // Both anonymous objects have the same property names and types in the same order.
                // They therefore share one compiler type, which lets the failure reply replace the
                // success reply in the same variable.
                var data = new { success = 1, message = "Client registered Successfully in SharePro" };
                // A false @lSuccess turns the reply into success 0 with the procedure's own
                // message; in both cases the HTTP status is 200.
                if (!Convert.ToBoolean(lSuccess.Value)) data = new { success = 0, message = Convert.ToString(cErrorMsg.Value) };
                return Request.CreateResponse(HttpStatusCode.OK, data, JsonMediaTypeFormatter.DefaultMediaType);
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.ExpectationFailed, ex.Message);
            }
        }

        /// <summary>The client's nominees (getClientNomineeDT(SUBCD)) narrowed to a nominee number and name when given.</summary>
        private DataTable getClientNomineeDT(string SUBCD, string NomineeNo, string NomineeName)
        {
            // Starts from every nominee of the client and removes each one that fails a given
            // filter.
            DataTable dt = getClientNomineeDT(SUBCD);
            // Select() returns an array of the rows, so removing rows from dt inside this loop
            // does not disturb the enumeration.
            foreach (DataRow dr in dt.Select())
            {
                // An empty filter keeps every row, and the name is compared with Descr ignoring
                // case. For example, rows numbered 1, 2 and 3 with NomineeNo "2" leave only row 2;
                // adding a NomineeName that differs from row 2's Descr then leaves none.
                if ((!string.IsNullOrEmpty(NomineeNo) && Convert.ToString(dr["NomineeNo"]) != NomineeNo)
                    || (!string.IsNullOrEmpty(NomineeName) && Convert.ToString(dr["Descr"]).ToUpper() != NomineeName.ToUpper()))
                    dt.Rows.Remove(dr);
            }
            return dt;
        }
    }

    /// <summary>The two-field reply of the decompiled handlers ({code, status}, as ClientPANCheck answers).</summary>
    public class ab<T1, T2>
    {
        /// <summary>
        /// These are public fields, so a JSON serializer writes them out as code and status.
        /// </summary>
        public T1 code; public T2 status;
        public ab(T1 code, T2 status) { this.code = code; this.status = status; }
    }

    /// <summary>The reply per UCC of ClientUCCCheckList.</summary>
    public class ac<T1, T2, T3>
    {
        /// <summary>
        /// The same shape as ab, with the UCC the answer belongs to placed first.
        /// </summary>
        public T1 ucc; public T2 code; public T3 status;
        public ac(T1 ucc, T2 code, T3 status) { this.ucc = ucc; this.code = code; this.status = status; }
    }

    /// <summary>
    /// Adds no members: it carries the same two fields as ab under another type name.
    /// </summary>
    public class JsonResult<T1, T2> : ab<T1, T2>
    {
        public JsonResult(T1 code, T2 status) : base(code, status) { }
    }

    /// <summary>
    /// Fixes the two-field reply to an int code and a string status.
    /// </summary>
    public class ssApiReturnData : ab<int, string>
    {
        public ssApiReturnData(int code, string status) : base(code, status) { }
    }

    /// <summary>[ValidateToken] on GetFirstLastTradedDateSegmentWise; a private method is no action, so it only marks it.</summary>
    public class ValidateTokenAttribute : Attribute { }
}
