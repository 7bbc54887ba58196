/*
 * Posts a cash/bank voucher to the application's own GenerateEntry.ssnp endpoint, sending the
 * request re-serialised as JSON in one form field. Before posting, it rejects a BankRef that
 * already has a voucher with the same P_R in BCFILE, and an amount that is not a number. These
 * outcomes and the remote result return 200 with a 0 or 1 code and a message. Only a reply that
 * trims to exactly "Success:" counts as success; any other text is returned after "Error - ".
 */
using garvaNor;
using Microsoft.AspNet.SignalR;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Configuration;
using System.Web.Http;
using System.Web.Script.Serialization;
using System.Xml;
using System.Dynamic;
using System.Globalization;
using Newtonsoft.Json.Linq;
using System.Collections.Specialized;
using System.Net.NetworkInformation;
using System.Runtime.Remoting.Contexts;

namespace Connect_DotNet
{
    public partial class TorriRelAPIController : ApiController
    {
        private HttpResponseMessage GenerateCashBankVoucher(dynamic jContent)
        {
            try
            {
                string api = "ssrestapi";
                string segment = JsonToString(jContent["Segment"]);
                string ucc = JsonToString(jContent["UCC"]);
                string trantype = JsonToString(jContent["TT"]);
                string pr = JsonToString(jContent["PR"]);
                string vrdt = JsonToString(jContent["Vrdt"]);
                string narr = JsonToString(jContent["Narr"]);
                string linenarr = JsonToString(jContent["LineNarr"]);
                string amount = JsonToString(jContent["Amount"]);

                string acno = JsonToString(jContent["AcNo"]);
                string cheqno = JsonToString(jContent["CheqNo"]);
                string cheqdt = JsonToString(jContent["CheqDt"]);
                string bankref = JsonToString(jContent["BankRef"]);
                string accd = JsonToString(jContent["ACCD"]);
                string subcode = JsonToString(jContent["SubCode"]);
                string branchid = JsonToString(jContent["BranchId"]);
                string gateway = JsonToString(jContent["gateway"]);
                // A missing gateway is sent as RESTAPI.
                if (string.IsNullOrEmpty(gateway)) { gateway = "RESTAPI"; }

                ab<int, string> oJson = new ab<int, string>(0, "Technical Error");

                // The duplicate check runs only when a BankRef is given, so vouchers without one
                // are never blocked here, and the same BankRef with a different PR is allowed.
                if (!string.IsNullOrEmpty(bankref))
                {
                    var BankCR = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized("select VrNo from " + ssFunctions.GetDbTableName("BCFILE") + " where BankRef = @BankRef AND P_R = @PR", new Dictionary<string, object>()
                        { { "@BankRef", bankref }, { "@PR", pr } });

                    if (!string.IsNullOrEmpty(BankCR))
                    {
                        oJson = new ab<int, string>(0, "Error duplicate entry found - BankRef: " + bankref);
                        return this.Request.CreateResponse(HttpStatusCode.OK, oJson, System.Net.Http.Formatting.JsonMediaTypeFormatter.DefaultMediaType);
                    }
                }

                // apikey and data are fixed in the query string; only the JsonData form field
                // changes from one request to the next.
                string chxUrl = ssConnApp.oApp.cRootUrl + "/GenerateEntry.ssnp";
                string chxData = "?apikey=" + api + "&data=CASHBANK";
                string aaUrl = chxUrl + chxData;

                NameValueCollection al = new NameValueCollection();
                string ConnUrl = ssConnApp.oApp.cRootUrl;

                decimal amountValue;
                // Parsing with InvariantCulture and NumberStyles.Float accepts "1500.75" but
                // rejects "1,500.75", because Float does not allow thousands separators.
                if (!decimal.TryParse(amount, NumberStyles.Float, CultureInfo.InvariantCulture, out amountValue))
                {
                    oJson = new ab<int, string>(0, "Error invalid Amount: " + amount);
                    return this.Request.CreateResponse(HttpStatusCode.OK, oJson, System.Net.Http.Formatting.JsonMediaTypeFormatter.DefaultMediaType);
                }
                // Amount is wrapped in JRaw so that it is written as a bare JSON number in
                // invariant form, e.g. 1500.75 unquoted, while every other field is sent as a
                // string.
                string jsonData = JsonConvert.SerializeObject(new
                {
                    Segment = segment,
                    TT = trantype,
                    PR = pr,
                    Vrdt = vrdt,
                    Narr = narr,
                    LineNarr = linenarr,
                    UCC = ucc,
                    Amount = new JRaw(amountValue.ToString(CultureInfo.InvariantCulture)),
                    AcNo = acno,
                    CheqNo = cheqno,
                    CheqDt = cheqdt,
                    ACCD = accd,
                    SubCode = subcode,
                    BranchId = branchid,
                    gateway = gateway,
                    bankRef = bankref
                });

                al.Add("JsonData", jsonData);
                string res = CommonFunctions.PostForm(aaUrl, al);

                if (res.Trim() == "Success:")
                {
                    oJson = new ab<int, string>(1, "Cash Bank Voucher generated successfully in SharePro");
                }
                else
                {
                    oJson = new ab<int, string>(0, "Error - " + res);
                }

                return this.Request.CreateResponse(HttpStatusCode.OK, oJson, System.Net.Http.Formatting.JsonMediaTypeFormatter.DefaultMediaType);
            }
            catch (Exception ex) { return this.Request.CreateResponse(HttpStatusCode.ExpectationFailed, ex.Message); }
        }
    }
}
