/*
 * Handles a form post that carries a reqid and an encrypted pledgeresdtls value, and records the
 * pledge result against the matching MPIAPIOrders row. The row's pledgor DP id selects a company
 * code, and that code selects the key used to decrypt the payload. The decrypted reqid must equal
 * the posted one. Each ISIN result whose status is not "1" becomes a PENDING row in PLEDGEBATCH.
 * The order row is then updated and the response is rendered by GenerateHtmlFromResponse into
 * divResponse.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace Connect_DotNet.CDSLMPI
{
    using System.Web.Script.Serialization;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;

    /// <summary>
    /// Page code-behind whose Page_Load does all the processing and whose only visible output is
    /// the inner HTML of divResponse.
    /// </summary>
    public class response : System.Web.UI.Page
    {
        protected HtmlForm form1;
        /// <summary>
        /// Receives either one error heading or the response card; every path in Page_Load sets it
        /// at most once and then ends.
        /// </summary>
        protected HtmlGenericControl divResponse;

        /// <summary>
        /// Runs four gates in order: the order row exists, it is not yet processed, a key is found,
        /// and the decrypted reqid matches. A failed gate writes a message and returns before any
        /// insert or update. Rows are inserted only after all four gates pass.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            INIFile iniFile = new INIFile("shrdbms_web.ini");
            // Builds {"Y","YES"} and compares it with the trimmed, upper-cased UAT setting, so
            // "yes" or " y " turns UAT on, while "true" or "1" leaves it off.
            var uat_env = "Y,Yes".ToUpper().Split(',').Contains(iniFile.Read("CDSLMPI", "UAT").Trim().ToUpper());
            string reqid = Request.Form["reqid"];
            string pledgeidentifier = Request.Form["pledgeidentifier"];
            string pledgeresdtls = Request.Form["pledgeresdtls"];

            garvaNor.ssDataFilter dtFilterTemp = new garvaNor.ssDataFilter();
            dtFilterTemp.TableName = "MPIAPIOrders";
            // The extra requestReference<>'' test means an empty posted reqid can never match an
            // order.
            dtFilterTemp.AddWhere("requestReference=@reqid AND requestReference<>''");
            var dt = dtFilterTemp.getDataTable(new Dictionary<string, object>() { { "@reqid", reqid } },true);
            if (dt.Rows.Count < 1)
            {
                divResponse.InnerHtml = "<h3>Error: Something went to wrong, Data not match with SharePro!</h3>";
                return;
            }
            // jTransResp is filled only at the end of a successful run, so a second post for the
            // same reqid stops here and inserts no duplicate batch rows.
            if (!string.IsNullOrEmpty(Convert.ToString(dt.Rows[0]["jTransResp"]).Trim()))
            {
                divResponse.InnerHtml = "<h3>Error: This request has already been processed!</h3>";
                return;
            }

            var sessionid = Convert.ToString(dt.Rows[0]["sessionid"]).Trim();
            // The lookups and inserts below take cDbName and oDbEngine from
            // ssApp.oApp.SessionVars, so this call with the order's stored session id comes before
            // them.
            CommonFunctions.NewSessionVars(sessionid);
            var pledgorDpId = Convert.ToString(dt.Rows[0]["pledgorDpId"]).Trim();
            // Maps the pledgor's DP id to an active company code in the admin database's COLIST,
            // restricted to SYSTEM 'CDSL'.
            var pledgorCo = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized("select CO from "+ ssConnApp.oApp.cAdminDbName + "..COLIST where Inactive=0 AND [SYSTEM] ='CDSL' AND DPID =@PledgorDpId", new Dictionary<string, object>() { { "@PledgorDpId", pledgorDpId } });
            // The key name is the fixed prefix plus that code, so company code "01" reads key
            // CDSL_EP_API_KEY_01. If no company matched, the name ends with whatever the lookup
            // returned.
            var apiKey = garvaNor.ssFunctions.GetKeyData("CDSL_EP_API_KEY_"+ pledgorCo, "", 0);
            // In UAT the per-company key is ignored and the ini value is used instead, so the
            // empty-key check below applies to the ini value.
            if (uat_env == true) apiKey = iniFile.Read("CDSLMPI", "apiKey");

            if (string.IsNullOrEmpty(apiKey))
            {
                divResponse.InnerHtml = "<h3>Error: API Key missing. Please provide the API Key!</h3>";
                return;
            }
            // The decrypted text is JSON whose top-level object wraps the actual result under the
            // "pledgeresdtls" key.
            var decPledgeresdtls = CommonFunctions.aesDecryptString(pledgeresdtls, apiKey,false);
            var serializer1 = new JavaScriptSerializer();
            dynamic resp = serializer1.Deserialize<dynamic>(decPledgeresdtls);
            dynamic pledgeResponse = resp["pledgeresdtls"];
            string responseReqId = pledgeResponse["reqid"];

            // Ties the encrypted payload to the order row: a payload decrypted with the right key
            // but carrying another reqid is rejected before anything is written.
            if (responseReqId != reqid)
            {
                divResponse.InnerHtml = "<h3>Error: Something went to wrong, Invalid Data!</h3>";
                return;
            }


            var subcd = Convert.ToString(dt.Rows[0]["subcd"]).Trim();
                var transactionType = Convert.ToString(dt.Rows[0]["transactionType"]).Trim();
                var requestorId = Convert.ToString(dt.Rows[0]["requestorId"]).Trim();
                var requestTime = Convert.ToString(dt.Rows[0]["requestTime"]).Trim();
                var exchange = Convert.ToString(dt.Rows[0]["exchange"]).Trim();
                var segment = Convert.ToString(dt.Rows[0]["segment"]).Trim();
                var numOfSecurities = Convert.ToString(dt.Rows[0]["numOfSecurities"]).Trim();
                var secDtls = Convert.ToString(dt.Rows[0]["secDtls"]).Trim();
                var pledgorDpCode = Convert.ToString(dt.Rows[0]["pledgorDpCode"]).Trim();
                var pledgorClientId = Convert.ToString(dt.Rows[0]["pledgorClientId"]).Trim();
                var pledgorUCC = Convert.ToString(dt.Rows[0]["pledgorUCC"]).Trim();
                var pledgeeDpId = Convert.ToString(dt.Rows[0]["pledgeeDpId"]).Trim();
                var pledgeeDpCode = Convert.ToString(dt.Rows[0]["pledgeeDpCode"]).Trim();
                var pledgeeClientId = Convert.ToString(dt.Rows[0]["pledgeeClientId"]).Trim();
                var tmId = Convert.ToString(dt.Rows[0]["tmId"]).Trim();
                var cmId = Convert.ToString(dt.Rows[0]["cmId"]).Trim();
                var execDt = Convert.ToString(dt.Rows[0]["execDt"]).Trim();

                // The pledgee's client code, looked up by DP code and client id, goes into the
                // CODE column of every inserted row.
                var pledgeeUCC = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized("select CODE from " + ssApp.oApp.SessionVars.cDbName + "..DPACMAST where DPCODE=@pledgeeDpCode and  clientid=@pledgeeClientId", new Dictionary<string, object>() { { "@pledgeeDpCode", pledgeeDpCode }, { "@pledgeeClientId", pledgeeClientId } });


                var serializer = new JavaScriptSerializer();
                // secDtls holds the request-side security JSON that was stored with the order. Its
                // "isindtls" array supplies the prfnumber for each ISIN.
                dynamic requestDtls = serializer.Deserialize<dynamic>(secDtls);

                string resid = pledgeResponse["resid"];
                string resstatus = pledgeResponse["resstatus"];

                foreach (dynamic isinrd in pledgeResponse["isinresdtls"])
                {
                    // Entries with status "1" are skipped. Any other status value, including "0",
                    // produces a PLEDGEBATCH row.
                    if (isinrd["status"] == "1")
                    {
                        continue;
                    }

                    string prfNumber = "";
                    // An entry matches only when both isinreqid and isin are equal. If several
                    // match, the last one wins. If none match, IntRefNo is stored as an empty
                    // string.
                    foreach (dynamic requestIsin in requestDtls["isindtls"])
                    {
                        if (requestIsin["isinreqid"] == isinrd["isinreqid"] && isinrd["isin"] == requestIsin["isin"])
                        {
                            prfNumber = requestIsin["prfnumber"];
                        }
                    }

                    var itemCd = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized("select ITEMCD from " + ssApp.oApp.SessionVars.cDbName + "..ISINMAST where ISINCD=@ISINCD", new Dictionary<string, object>() { { "@ISINCD", isinrd["isin"] } });
                    var ins = "INSERT INTO " + ssApp.oApp.SessionVars.cDbName + "..PLEDGEBATCH  (BO_Batch,TypeOfPldg,PldgStatus,TYPE,SLIPDT,CODE,SUBCD,DPCODE,CLIENTID,ITEMCD,ISINCD,QTY,REF,REMARKS,PledgSegId,CMID,TMID,IntRefNo,ADD_USER,ADD_APPLICATION) VALUES (@BO_Batch,@TypeOfPldg,@PldgStatus,@TYPE,@SLIPDT,@CODE,@SUBCD,@DPCODE,@CLIENTID,@ITEMCD,@ISINCD,@QTY,@REF,@REMARKS,@PledgSegId,@CMID,@TMID,@IntRefNo,@ADD_USER,@ADD_APPLICATION)";
                    // The insert runs on the ssConnApp connection, while its target database name
                    // comes from the session's cDbName. The rows are not wrapped in a transaction.
                    var cmd = new SqlCommand(ins, ssConnApp.oApp.oDbEngine.oConnection);
                    cmd.Parameters.AddWithValue("@BO_Batch", responseReqId);
                    cmd.Parameters.AddWithValue("@TypeOfPldg", "PLEDGE");
                    cmd.Parameters.AddWithValue("@PldgStatus", "PENDING");
                    cmd.Parameters.AddWithValue("@TYPE", "OT");
                    // The expected shape is two digits of day, two of month, four of year, then
                    // hours, minutes and seconds. Any other shape throws FormatException. In that
                    // case rows from earlier ISINs stay inserted and the order row keeps an empty
                    // jTransResp.
                    cmd.Parameters.AddWithValue("@SLIPDT", DateTime.ParseExact(requestTime, "ddMMyyyyHHmmss", null)); // pledgeSetup keeps it as ddMMyyyyHHmmss
                    cmd.Parameters.AddWithValue("@CODE", pledgeeUCC);
                    cmd.Parameters.AddWithValue("@SUBCD", subcd);
                    cmd.Parameters.AddWithValue("@DPCODE", pledgorDpCode);
                    cmd.Parameters.AddWithValue("@CLIENTID", pledgorClientId);
                    cmd.Parameters.AddWithValue("@ITEMCD", itemCd);
                    cmd.Parameters.AddWithValue("@ISINCD", isinrd["isin"]);
                    cmd.Parameters.AddWithValue("@QTY", isinrd["quantity"]);
                    cmd.Parameters.AddWithValue("@REF", resid); // Transaction reference no.
                    cmd.Parameters.AddWithValue("@REMARKS", "CDSL-MPIAPI");
                    cmd.Parameters.AddWithValue("@PledgSegId", segment);
                    cmd.Parameters.AddWithValue("@CMID", cmId);
                    cmd.Parameters.AddWithValue("@TMID", tmId);
                    cmd.Parameters.AddWithValue("@IntRefNo", prfNumber);
                    cmd.Parameters.AddWithValue("@ADD_USER", "CDSLMPI");
                    cmd.Parameters.AddWithValue("@ADD_APPLICATION", "SharePro@CDSL-MPIAPI");
                    cmd.ExecuteNonQuery();
                }

                // The status column becomes true only when resstatus is "0". Partially failed
                // ISINs do not change this flag.
                dt.ssReplace("status", resstatus == "0");
                dt.ssReplace("transactionRefNo", resid);
                // Storing the decrypted JSON here is what the already-processed check tests on
                // later posts.
                dt.ssReplace("jTransResp", decPledgeresdtls);
                dt.ssUpdate();

                // The page shows every ISIN result, including the status "1" entries that were not
                // inserted.
                divResponse.InnerHtml = GenerateHtmlFromResponse(pledgeResponse);
            
        }

        /// <summary>
        /// Builds a card from the decrypted pledgeresdtls object. A badge shows Success for
        /// resstatus "0" and Fail otherwise. Error and message lines appear only for resstatus "1",
        /// so other non-zero values show Fail with no error text. Remarks appear when non-empty. A
        /// table has one row per isinresdtls entry, and field values are concatenated into the
        /// markup as they come.
        /// </summary>
        public string GenerateHtmlFromResponse(dynamic pledgeresdtls)
        {
            StringBuilder htmlResponse = new StringBuilder();

            htmlResponse.AppendLine("<div class='container mt-4'>");
            htmlResponse.AppendLine("<div class='card shadow-lg'>");
            htmlResponse.AppendLine("<div class='card-header bg-gradient-primary text-white'>");
            htmlResponse.AppendLine("<h5 class='mb-0'><i class='fas fa-file-alt'></i> Pledge Response</h5>");
            htmlResponse.AppendLine("</div>");
            htmlResponse.AppendLine("<div class='card-body'>");

            htmlResponse.AppendLine("<p><strong>Transaction status:</strong> <span class='badge badge-" + (pledgeresdtls["resstatus"] == "0" ? "success" : "danger") + "'>" + (pledgeresdtls["resstatus"] == "0" ? "Success" : "Fail") + "</span></p>");
            if (pledgeresdtls["resstatus"] == "1")
            {
                htmlResponse.AppendLine("<p><strong>Error:</strong> <span class='text-danger'>" + pledgeresdtls["reserror"] + "</span></p>");
                htmlResponse.AppendLine("<p><strong>Error Message:</strong> <span class='text-warning'>" + pledgeresdtls["reserrmsg"] + "</span></p>");
            }
            // String.IsNullOrEmpty accepts a missing-as-null remarks value. It fails at run time
            // if remarks arrives as a non-string JSON value.
            if (!String.IsNullOrEmpty(pledgeresdtls["remarks"]))
            {
                htmlResponse.AppendLine("<p><strong>Remarks:</strong> <span class='text-muted'>" + pledgeresdtls["remarks"] + "</span></p>");
            }
            htmlResponse.AppendLine("<h4>ISIN details</h4>");
           

            htmlResponse.AppendLine("<div class='table-responsive'>");
            htmlResponse.AppendLine("<table class='table table-hover table-bordered table-striped'>");
            htmlResponse.AppendLine("<thead class='bg-info text-white'>");
            htmlResponse.AppendLine("<tr>");
            htmlResponse.AppendLine("<th>ISIN Req ID</th>");
            htmlResponse.AppendLine("<th>ISIN Res ID</th>");
            htmlResponse.AppendLine("<th>ISIN</th>");
            htmlResponse.AppendLine("<th>Quantity</th>");
            htmlResponse.AppendLine("<th>Status</th>");
            htmlResponse.AppendLine("<th>Error Code</th>");
            htmlResponse.AppendLine("<th>Error Message</th>");
            htmlResponse.AppendLine("</tr>");
            htmlResponse.AppendLine("</thead>");
            htmlResponse.AppendLine("<tbody>");

            foreach (dynamic isin in pledgeresdtls["isinresdtls"])
            {
                // Row colour and badge both key on status "0". Any other value, not only "1", is
                // shown in red as Fail.
                string rowClass = (isin["status"] == "0") ? "table-success" : "table-danger";
                htmlResponse.AppendLine("<tr class='" + rowClass + "'>");
                htmlResponse.AppendLine("<td>" + isin["isinreqid"] + "</td>");
                htmlResponse.AppendLine("<td>" + isin["isinresid"] + "</td>");
                htmlResponse.AppendLine("<td>" + isin["isin"] + "</td>");
                htmlResponse.AppendLine("<td>" + isin["quantity"] + "</td>");
                htmlResponse.AppendLine("<td><span class='badge badge-" + (isin["status"] == "0" ? "success" : "danger") + "'>" + (isin["status"] == "0" ? "Success" : "Fail") + "</span></td>");
                htmlResponse.AppendLine("<td>" + isin["errorcode"] + "</td>");
                htmlResponse.AppendLine("<td>" + isin["errormsg"] + "</td>");
                htmlResponse.AppendLine("</tr>");
            }

            htmlResponse.AppendLine("</tbody>");
            htmlResponse.AppendLine("</table>");
            htmlResponse.AppendLine("</div>");

            htmlResponse.AppendLine("</div>");
            htmlResponse.AppendLine("</div>");
            htmlResponse.AppendLine("</div>");
            htmlResponse.AppendLine("</div>");

            return htmlResponse.ToString();
        }
    }
}
