/*
 * Routes back-office requests by operation name, holds name lists that sort operations into
 * families and kinds of result, and looks up a sub-broker code from a short code. POST hands its
 * operation name straight to Get, while PUT and DELETE always answer 501 Not Implemented without
 * reading their arguments.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.UI;

namespace Connect_DotNet
{
    public partial class TorriRelAPIController : ApiController
    {
        string getApCodeFromShortCode(string cShortCode)
        {
            return ssConnApp.oApp.oDbEngine.getSingleFieldParameterized("select sbcode from " + ssConnApp.oApp.cDbName + "..sbmast where shortcode=@cShortCode", new Dictionary<string, object>() { { "@cShortCode",cShortCode} });
        }
        // POST api/<controller>
        [HttpPost]
        public HttpResponseMessage Post(string prog)
        {
            // Reuses the GET handling, so a POST with the same prog gets the same response.
            return Get(prog);
        }

        // PUT api/<controller>/5
        [HttpPut]
        public HttpResponseMessage Put(string apiKey, string prog, [FromBody]Client client)
        {
            // Always responds 501 with a fixed message, whatever apiKey, prog or client hold.
            return Request.CreateResponse(HttpStatusCode.NotImplemented, "This feature temporarily unavailable.");
        }

        // DELETE api/<controller>/5
        [HttpDelete]
        public HttpResponseMessage Delete(string apiKey, string prog)
        {
            // Same fixed 501 reply as Put, independent of apiKey and prog.
            return Request.CreateResponse(HttpStatusCode.NotImplemented, "This feature temporarily unavailable.");
        }

        /// <summary>
        /// Operation names grouped by family. The lists overlap rather than partition the names;
        /// for example, ClientUCCCheck is here and also in getScalarValAPIs.
        /// </summary>
        string[] RESTAPI_Lite_APIs = new string[] { "ClientPANCheck", "ClientCredentialCheck", "ClientUCCCheck", "ClientUCCCheckList", "NewClientRegistration", "NewCDSLClientRegistration", "NewNSDLClientRegistration", "InsertClientImage", "ClientUpdatePwd","getStateCodeList", "getKRAPhotoIdProofList","getKRAAddressProofList" ,"getKRAStateCodeList","getKRAStateCityList","getKRACountryCodeList","getBranchesList","getUCCSUBCDbyMobile","getUCCSUBCDbyEmail"};
        string[] RESTAPI_Additional_APIs = new string[] { "GetLedgerData", "GetNsdlDpTxn", "GetCdslDpTxn", "AddOnlineReceipt", "genDpHoldingData", "clientPortfolioCM", "clientFOpl", "clientLedgerData", "GetDpHoldingData", "BrokerageAnalysis","GetClientDetails","GetClientBankDetails","GetClientDPDetails","GetClientLedgerBalances","GetClientSegmentStatus","GetClientLast10Deposits","GetClientLast10Withdrawals","AddPaymentRequest","AddBankAccount","SetPrimaryBank","SetPrimaryDP","GetFirstLastTradedDateSegmentWise","updateMobile","updateEmail","updateClientAddress","updateClientNomineeCM_old","getClientNomineeCM_old","updateClientNomineeCM","getClientNomineeCM","getClientNomineeCDSL","updateClientNomineeCDSL","updateEmailCDSL","updateMobileCDSL","getClientDetailsCDSL","getClientRegStatus","GenerateCashBankVoucher","getDocument","updateIncomeRange"};
        string[] RESTAPI_AP_APIs = new string[] { "ap_getClientsList", "ap_getCommission","ap_getLedger","ap_registerClients","ap_getStatus" };
        /// <summary>
        /// These lists group names by kind of result. All seven names here also appear in
        /// RESTAPI_Additional_APIs.
        /// </summary>
        string[] getClientDataAPIs = new string[] { "GetClientDetails", "GetClientBankDetails", "GetClientDPDetails", "GetClientLedgerBalances", "GetClientSegmentStatus", "GetClientLast10Deposits", "GetClientLast10Withdrawals" };
        string[] getDataAPIs = new string[] { "GetLedgerData", "GetNsdlDpTxn", "GetCdslDpTxn", "genDpHoldingData" };
        string[] getScalarValAPIs = new string[] { "ClientUCCCheck", "ClientCredentialCheck", "ClientPANCheck" };
        string[] getCellPhoneDataAPIs = new string[] { "clientPortfolioCM", "clientFOpl", "BrokerageAnalysis" };
        string[] updateAPIs = new string[] { "ClientUpdatePwd" };
        /// <summary>
        /// The registration and image names also sit in the Lite list, and AddOnlineReceipt and
        /// AddPaymentRequest also sit in the Additional list.
        /// </summary>
        string[] insertAPIs = new string[] { "NewClientRegistration", "NewCDSLClientRegistration", "NewNSDLClientRegistration", "InsertClientImage", "AddOnlineReceipt","AddPaymentRequest" };
        /// <summary>
        /// Empty, so no operation name is classed as a delete.
        /// </summary>
        string[] deleteAPIs = new string[] { };

        /// <summary>
        /// A fixed string held per controller instance, like the name lists above.
        /// </summary>
        string apiKeyId = "API_TORRIRELRESTAPI_APIKEY";
    }
}
