/*
 * Drives a logged-in individual client's request to close their trading account, one or more
 * depository accounts, or both. On first load, Page_Load checks login, licence, client category
 * and any earlier request. getDPDetailsDataTable and populateData then fill the account choices
 * and build per-account HTML with holdings and upload fields. On submit, saveCloserRequest stores
 * the request and generatePDF turns the filled templates into a PDF, putting its path and the
 * request id in session. btnOTP_Click sends an OTP, checks it on the next click and redirects to
 * the eSign page with those session values.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data;
using System.IO;
using System.Text;
using garvaNor;
using System.Collections.Specialized;
using Connect_DotNet.eKYC;
using System.Text.RegularExpressions;

namespace Connect_DotNet.ReKYC
{
    public partial class accountClosure : commonPageClass
    {
        /// <summary>
        /// HTML built up by populateData on first load: one block per ticked depository account,
        /// holding the holder fields, the holdings table and the target-account inputs, all named
        /// with the DPID plus ClientId suffix.
        /// </summary>
        public string cDpDetailsHtml;
        /// <summary>
        /// Terms text set by AddtermsandconditionsHTML; as a plain field it is empty on every new
        /// request until that method runs, which is why both first load and the submit handler call
        /// it.
        /// </summary>
        public string termsandconditionsHTML;
        /// <summary>
        /// Values of the two chblAccountType items; the same strings are written to the type column
        /// of REKYC_CLOSUREDET and looked up there when an earlier request is checked.
        /// </summary>
        public const string typeTrading = "Trading";
        public const string typeDepository = "Depository";
        /// <summary>
        /// Swaps the form for the error panel; every caller returns right after it, so the rest of
        /// the page setup or submit work is skipped.
        /// </summary>
        void showErrorMsg(string cErrorMsg)
        {
            divMain.Visible = false; //Hide 
            divMainErrorMsg.Style.Add("display", "block"); // Show 
            spanError.InnerHtml = cErrorMsg;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // All eligibility checks and data loading happen only on the first request; postbacks
            // keep the check list items through view state.
            if (!this.Page.IsPostBack)
            {
                // Subcd is the client key used by every query below, so nothing can be looked up
                // without it.
                if (String.IsNullOrEmpty(ssApp.oApp.SessionVars.Subcd))
                {
                    showErrorMsg("You must Login to close your account!");
                    return;
                }

                // The licence check is bypassed while a debugger is attached, so local runs work
                // without a licence.
                if (!ssFunctions.IsLicenseAvailable("REKYC") && !System.Diagnostics.Debugger.IsAttached)
                {
                    showErrorMsg("You do not have licence for ReKYC! Please contact Brightline Tech for support. !!!");
                    return;
                }

                string client = ssApp.oApp.SessionVars.oDbEngine.GetSingleField(ssFunctions.GetDbTableName("dlmast"), "CLIENTCAT", "subcd = '" + ssApp.oApp.SessionVars.Subcd + "'").Trim();
                // Only a trimmed CLIENTCAT of exactly "01" counts as individual; any other value,
                // including an empty result, is refused below.
                bool isIndividual = client == "01"; // for individual client 01 ; non  individual client IF company or other then 01

                if (!isIndividual)
                {
                    showErrorMsg("Non-individual client not allowed to make ReKYC request! Individual client only can make ReKYC request.");
                    return;
                }

                // Trading can be offered only when a trading user name is in session; it is later
                // shown as the UCC.
                chblAccountType.Items.FindByValue(typeTrading).Enabled = !String.IsNullOrEmpty(ssApp.oApp.SessionVars.UserName);

                // Finds an earlier request at status 1 or 2 and returns it as "closureid#status",
                // e.g. "57#2", which is split into its two parts below.
                String cOldClosureIdAndStatus = ssApp.oApp.SessionVars.oDbEngine.GetSingleField(ssFunctions.GetDbTableName("REKYC_CLOSURE"), "CAST(closureid as varchar(200)) + '#' +  CAST(status as varchar(10))", "subcd = '" + ssApp.oApp.SessionVars.Subcd + "' AND status IN (1,2)");
                String oldclosureId = String.Empty;  // if old closure request (with status=1)
                String oldclosureStatus = String.Empty;
                if (!String.IsNullOrEmpty(cOldClosureIdAndStatus))
                {
                    String[] oldClosureIdAndStatusArr = cOldClosureIdAndStatus.Split('#');
                    oldclosureId = oldClosureIdAndStatusArr[0];
                    oldclosureStatus = oldClosureIdAndStatusArr[1];
                }

                // Status 1 blocks a new request entirely; status 2 lets the client go on, but the
                // accounts already in that request are no longer offered.
                if (oldclosureStatus == "1" && !String.IsNullOrEmpty(oldclosureId))
                {
                    showErrorMsg("Your old closure request [" + oldclosureId + "] still processing! Please wait until further update.!!!");
                    return;
                }
                else if(oldclosureStatus == "2" && !String.IsNullOrEmpty(oldclosureId))
                {
                    // Trading stays enabled only if it was enabled already and the status-2
                    // request has no Trading detail row; the lookup returns "Trading" exactly when
                    // such a row exists.
                    chblAccountType.Items.FindByValue(typeTrading).Enabled = chblAccountType.Items.FindByValue(typeTrading).Enabled && !(typeTrading == ssApp.oApp.SessionVars.oDbEngine.GetSingleField(ssFunctions.GetDbTableName("REKYC_CLOSUREDET"), "type", "closureID = '" + oldclosureId + "' AND type='Trading'").Trim());
                }

                // With a status-2 request its depository accounts are left out of these rows, so
                // Depository is enabled only while some other open DP account remains.
                DataTable dtDpDetails = getDPDetailsDataTable(ssApp.oApp.SessionVars.Subcd, oldclosureId, oldclosureStatus);
                chblAccountType.Items.FindByValue(typeDepository).Enabled = (dtDpDetails.Rows.Count > 0);

                // Every enabled type starts ticked and every disabled one unticked, so
                // populateData and the submit code can test Selected alone.
                chblAccountType.Items.FindByValue(typeTrading).Selected = chblAccountType.Items.FindByValue(typeTrading).Enabled;
                chblAccountType.Items.FindByValue(typeDepository).Selected = chblAccountType.Items.FindByValue(typeDepository).Enabled;

                // An unticked type shows its explanatory message in place of its card.
                if (!chblAccountType.Items.FindByValue(typeTrading).Selected)
                {
                    divTradingMsg.Style.Add("display", "block"); // Show
                    divtradingcard.Style.Add("display", "none"); //Hide 
                }
                if (!chblAccountType.Items.FindByValue(typeDepository).Selected)
                {
                    divdepositoryMsg.Style.Add("display", "block"); // Show
                    divdepositorycard.Style.Add("display", "none"); //Hide 
                }

                // populateData must run after the Selected flags are set, because it fills only
                // the ticked types.
                populateData(dtDpDetails);
                AddtermsandconditionsHTML();
            }
        }

        /// <summary>
        /// Returns the client's open depository accounts with DP name and holder names; when the
        /// earlier request is at status 2, the accounts it lists as Depository are excluded.
        /// </summary>
        DataTable getDPDetailsDataTable(string cSubcd, string oldclosureId, string oldclosureStatus)
        {
            // DPMAST is left-joined, but DPMAST.DPID<>'' is not true for NULL, so rows without a
            // DPMAST match are dropped and only accounts with a non-empty DPID remain.
            String cQuery = @"
                            USE [" + ssApp.oApp.SessionVars.cDbName + @"]  
                                select
                                LTRIM(RTRIM(DPMAST.DPID)) + LTRIM(RTRIM(CDMAST.CLIENTID)) as ID,
                                LTRIM(RTRIM(CDMAST.TYPE)) as TYPE,
                                LTRIM(RTRIM(CDMAST.CLIENTID)) as CLIENTID,
                                LTRIM(RTRIM(DPMAST.DPID)) as DPID,
                                LTRIM(RTRIM(DPMAST.DESCR)) as DPName,
                                CDMAST.SUBCD,
                                CDMAST.DPCODE,
                                CDMAST.POA_RECVD,
                                CDMAST.NBFC_POA,
                                CDMAST.RegPending,
                                CDMAST.Closed,
                                CLLIST.CO,
                                CLLIST.BRANCHID,
                                CLLIST.BENTYPE,
                                CLLIST.BEN1HOLDER,
                                CLLIST.BEN2HOLDER,
                                CLLIST.BEN3HOLDER
                                FROM CDMAST 
                                LEFT JOIN DPMAST on CDMAST.DPCODE=DPMAST.DPCODE
                                LEFT JOIN " + ssFunctions.GetDbTableName("COLIST") + @" on DPMAST.DPID = COLIST.DPID
                                LEFT JOIN CLLIST on CDMAST.CLIENTID=CLLIST.BENACNUM 
                                WHERE CDMAST.SUBCD=@subcd AND CDMAST.Closed=0 AND DPMAST.DPID<>''";

            // The extra filter and its parameter are added under the same flag, so the command
            // never refers to an unbound @oldclosureId.
            bool excludeOldClosure = !String.IsNullOrEmpty(oldclosureId) && oldclosureStatus == "2";
            if (excludeOldClosure)
            {
                // The subquery takes the ClientIds of the earlier request's Depository rows, so
                // those accounts drop out while the others stay.
                cQuery += " AND CDMAST.CLIENTID NOT IN (select CLIENTID from " + ssFunctions.GetDbTableName("REKYC_CLOSUREDET") + " where closureId=@oldclosureId and type='Depository') ";
            }

            SqlCommand cmdDpDetails = new SqlCommand(cQuery, ssConnApp.oApp.oDbEngine.oConnection);
            // A null Subcd is sent as an empty string, which matches no rows, instead of leaving
            // the parameter without a value.
            cmdDpDetails.Parameters.AddWithValue("@subcd", ssApp.oApp.SessionVars.Subcd ?? String.Empty);
            if (excludeOldClosure)
            {
                cmdDpDetails.Parameters.AddWithValue("@oldclosureId", oldclosureId);
            }
            SqlDataAdapter dtDpDetails = new SqlDataAdapter(cmdDpDetails);
            DataTable dt = new DataTable();
            dtDpDetails.Fill(dt);
            return dt;
        }

        /// <summary>
        /// Fills the trading fields when Trading is ticked and adds one ticked chblDepositories
        /// item per DP row when Depository is ticked. Then, for each item, it queries the holdings
        /// and appends that account's HTML block to cDpDetailsHtml.
        /// </summary>
        void populateData(DataTable dtDpDetails)// Add client Dpid and CLIENTID int Depository grid Items
        {

            if (chblAccountType.Items.FindByValue(typeTrading).Selected)
            {
                // These inputs carry the UCC, name and balance to the submit postback, where
                // replaceVariablesInHtmlTemplate and generatePDF read them.
                tradingucc.Value = ssApp.oApp.SessionVars.UserName;
                tradingname.Value = ssApp.oApp.SessionVars.oDbEngine.GetSingleField(ssFunctions.GetDbTableName("DLMAST"), "DESCR", "SUBCD = '" + ssApp.oApp.SessionVars.Subcd + "' ");
                chblAccountType.Items.FindByValue(typeTrading).Text = "Trading account - " + tradingname.Value + " [" + tradingucc.Value + "]";

                // Debits minus credits for account code 62 of this client; an empty result means
                // there are no ledger rows.
                String cLedgerBalance = ssApp.oApp.SessionVars.oDbEngine.GetSingleField(@"SELECT sum(ISNULL(Amtdr, 0) - ISNULL(Amtcr, 0)) as NetAmt 
                                                    from " + ssFunctions.GetDbTableName("V_BALANCES") + @"
                                                    where accd in ('62') AND subcode = '" + ssApp.oApp.SessionVars.Subcd + "'");
                // Zero or positive nets show as debit and negative ones as credit in absolute
                // value, with "00" when there are no rows: 1500.50 gives "1500.50 Dr" and -200
                // gives "200 Cr".
                tradingLedgerbalance.Value = String.IsNullOrEmpty(cLedgerBalance) ? "00" : (Convert.ToDecimal(cLedgerBalance) >= 0 ? string.Format("{0} Dr", Convert.ToDecimal(cLedgerBalance)) : string.Format("{0} Cr", Math.Abs(Convert.ToDecimal(cLedgerBalance))));
            }
            if (chblAccountType.Items.FindByValue(typeDepository).Selected)
            {
                foreach (DataRow drDpDetails in dtDpDetails.Rows)
                {
                    // The item value is "DPID#CLIENTID", e.g. "IN300001#10000001"; later code
                    // splits it on '#' to rebuild the field-name suffix.
                    ListItem listItemVal = new ListItem(string.Format("DPId: {0} ClientId: {1}", drDpDetails["DPID"], drDpDetails["CLIENTID"]), string.Format("{0}#{1}", drDpDetails["DPID"], drDpDetails["CLIENTID"]), true);
                    listItemVal.Selected = true;
                    // The value is copied to a data-value attribute so client script can read it
                    // from the rendered checkbox.
                    listItemVal.Attributes.Add("data-value", listItemVal.Value);
                    chblDepositories.Items.Add(listItemVal);
                }
            }

            foreach (ListItem cItem in chblDepositories.Items)
            {
                if (!chblAccountType.Items.FindByValue(typeDepository).Selected)
                {
                    cItem.Selected = false;
                }

                if (cItem.Selected == false)
                {
                    return;
                }
                // The two parts joined without a separator, e.g. "IN30000110000001", form the
                // suffix of every field name in this account's block.
                string[] cItemVal = cItem.Value.ToString().Split('#');
                String cDPID = cItemVal[0];
                String cCLIENTID = cItemVal[1];

                // Gets this account's own row for the holder names; the match exists because the
                // item was built from the same table, and CopyToDataTable throws when no rows
                // match.
                DataTable dtDpDetailsfilteredView = dtDpDetails.Select("DPID = '" + cDPID + "' AND CLIENTID = '" + cCLIENTID + "'").CopyToDataTable();

                // Holding Details
                string CO = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("colist"), "co", "dpid = @cDPID AND [SYSTEM] in ('NSDL', 'CDSL')", new Dictionary<string, Object>()
                {
                    { "@cDPID", cDPID }
                });

                // Works in three steps: find the latest holding date up to now for this company
                // code, then the latest price date up to that date for each listed company, then
                // this client's holdings on that date. FreeBal is balance minus ERM, lock-in and
                // pledged balances. holdingvalue is balance times close rate, e.g. 100 × 250.50 =
                // 25050.00, and is NULL when no price row joins.
                string cHoldingQuery = @"
                                        declare @HoldForDate datetime
                                        select top 1 @HoldForDate = HOLDDATE from " + ssFunctions.GetDbTableName("HOLD") + @" where co= @co and HOLDDATE<=GETDATE() order by HOLDDATE desc

                                        declare @tLastDates TABLE (co Char(2),closedt Datetime)
			                            insert into @tLastDates
			                            select co,lastdate.closedt
				                            from " + ssFunctions.GetDbTableName("colist") + @" 
				                            CROSS APPLY (select top 1 closedt
								                            from " + ssFunctions.GetDbTableName("DPPRICE") + @" dpprice
								                            where co=colist.co and CloseDt <= @HoldForDate 
								                            order by closedt desc
								                            ) LASTDATE
				                            where system in ('NSDL','CDSL') 

			                            SELECT  HOLD.CO,BRANCHID,convert(varchar, HOLDDATE, 105) as HOLDDATE,HOLDTIME,BRANCHCD,HOLD.BENACNUM,BENACCAT,HOLD.ISINCD,HOLD.BENTYPE,
				                                BALANCE AS HOLDQTY,CURBAL,FRZBAL,LOCINBAL,PLDGBAL,DPVBAL,DPCBAL,RPCBAL,ELMBAL,ERMBAL,REMLOCBAL,CCID,
				                                HOLD.MKTTYPE,HOLD.STNO,BLLOCK,BLLOCKCD,LOCKRELDT,HOLD.RATE,HOLD.DESCR,NEWBENTYPE,PldgeeBal,RpldgBal,
				                                (BALANCE-ErmBal-locinbal-PldgBal) AS FreeBal,
					                            DPPRICE.Rate AS CLOSERATE, convert(varchar, tLastDates.CloseDt, 105) as CloseDt, 
					                            LTRIM(ISINLIST.COMPNAME) + ' '+ LTRIM(ISINLIST.ISINSHORT) AS COMPNAME,
                                                (BALANCE*DPPRICE.Rate) as holdingvalue
			                            FROM " + ssFunctions.GetDbTableName("HOLD") + @"
                                        JOIN  @tLastDates  as tLastDates ON	HOLD.CO=tLastDates.CO
			                            LEFT JOIN  " + ssFunctions.GetDbTableName("DPPRICE") + @" dpprice ON  HOLD.co=dpprice.co and hold.isincd=dpprice.isincd and Dpprice.closeDt = tLastDates.CloseDt 
			                            JOIN " + ssFunctions.GetDbTableName("ISINLIST") + @" ON  HOLD.ISINCD = ISINLIST.ISINCD

			                            WHERE HOLD.co = @co and HOLD.holddate=@HoldForDate and benacnum=@cCLIENTID";


                DataTable cHoldingDataTable = new DataTable();
                // @co falls back to an empty string when the DPID has no company row; that returns
                // no holdings, so the "not available" text is kept.
                using (SqlCommand objSqlCommand = new SqlCommand(cHoldingQuery, ssConnApp.oApp.oDbEngine.oConnection))
                {
                    objSqlCommand.Parameters.AddWithValue("@co", CO ?? String.Empty);
                    objSqlCommand.Parameters.AddWithValue("@cCLIENTID", cCLIENTID);
                    SqlDataAdapter sda = new SqlDataAdapter(objSqlCommand);
                    sda.Fill(cHoldingDataTable);
                }

                // Commom html field string
                String cHtmlDepositoryHeaderFieldsHtml = String.Empty;
                // Defaults for an account with no holdings: no table, and a message instead of the
                // target-account inputs, so target details can be entered only for accounts that
                // hold something.
                String cHtmlDepositoryHeaderFieldsHtmlTargetAccount = @" <p>Holding not available...</p> ";
                // Sum of holdingvalue over the rows that have one; it goes into a hidden input for
                // the PDF step.
                Decimal cTotalHoldingValue = 0;
                if (cHoldingDataTable.Rows.Count > 0)
                {
                    cHtmlDepositoryHeaderFieldsHtml = @"
                                                  <h3>Holding details</h3>
                                                  <div class='table-responsive'>  
                                                      <table class='table'>
                                                        <thead>
                                                          <tr>
                                                            <th>Date</th>
                                                            <th>ISIN</th>
                                                            <th>ISIN Name</th>
                                                            <th>Total Balance</th>
                                                            <th>Pledged Balance</th>
                                                            <th>Lockin Balance</th>
                                                            <th>Free Balance</th>
                                                            <th>Close Rate</th>
                                                            <th>Close Date</th>
                                                            <th>Holding Value</th>
                                                          </tr>
                                                        </thead>
                                                        <tbody>";

                    foreach (DataRow drHort in cHoldingDataTable.Rows)
                    {
                        cHtmlDepositoryHeaderFieldsHtml += string.Format(@"      <tr>
                                                            <td>{0}</td>
                                                            <td>{1}</td>
                                                            <td>{2}</td>
                                                            <td>{3}</td>
                                                            <td>{4}</td>
                                                            <td>{5}</td>
                                                            <td>{6}</td>
                                                            <td>{7}</td>
                                                            <td>{8}</td>
                                                            <td>{9}</td>
                                                        </tr>", drHort["HOLDDATE"], drHort["ISINCD"], drHort["COMPNAME"], drHort["HOLDQTY"], drHort["PLDGBAL"], drHort["LOCINBAL"], drHort["FreeBal"], drHort["CLOSERATE"], drHort["CloseDt"], drHort["holdingvalue"]);
                        // NULL holding values from rows without a close price convert to an empty
                        // string and are left out of the total.
                        if (!String.IsNullOrEmpty(Convert.ToString(drHort["holdingvalue"])))
                        {
                            cTotalHoldingValue += Convert.ToDecimal(drHort["holdingvalue"]);
                        }
                    }

                    // The hidden total is named hdntotalholdingvalue plus the suffix so
                    // replaceVariablesInHtmlTemplate can read it back from the posted form.
                    cHtmlDepositoryHeaderFieldsHtml += string.Format(@" </tbody>
                                                      </table>
                                                     <input type='hidden' id='hdntotalholdingvalue{0}' name='hdntotalholdingvalue{1}' value='{2}'>
                                                </div>
                                                <br/>
                                                ", cDPID + cCLIENTID, cDPID + cCLIENTID, cTotalHoldingValue);

                    // The target DPID, target ClientId and target DP master image use the names
                    // that saveCloserRequest and replaceVariablesInHtmlTemplate look up. The
                    // oninput script cuts typed text to maxlength, which a number input does not
                    // enforce itself. The runat attribute inside this string is only literal text
                    // in the output.
                    cHtmlDepositoryHeaderFieldsHtmlTargetAccount = @"<input type='text' name='txtdpTargetDPID" + cDPID + cCLIENTID + @"' id='txtdpTargetDPID" + cDPID + cCLIENTID + @"' runat='server' value='' placeholder='Enter DPID' maxlength='8' oninput='javascript: if (this.value.length > this.maxLength) this.value = this.value.slice(0, this.maxLength);'/>
                                            <input type='number' name='txtTargetClientId" + cDPID + cCLIENTID + @"' id='txtTargetClientId" + cDPID + cCLIENTID + @"' runat='server' value='' placeholder='Enter ClientId' maxlength='8' oninput='javascript: if (this.value.length > this.maxLength) this.value = this.value.slice(0, this.maxLength);'/>
                                            <label for='targetDPmasterFile" + cDPID + cCLIENTID + @"'>Upload client master mapped and signed by target DP:</label>
                                            <span style='color:red; font-size:9px'>*Select file in JPG, PNG format</span>
                                            <input type='file' id='targetDPmasterFile" + cDPID + cCLIENTID + @"' name='targetDPmasterFile" + cDPID + cCLIENTID + @"' accept='.jpg,.png'>
                                            ";

                }

                // Placeholders run from {0} to {22}. The suffix fills the ids and names, {3} and
                // {6} take the DPID and ClientId, {9}, {12} and {15} the three holder names, {19}
                // the target-account inputs and {20} the holdings table. The readonly inputs are
                // posted back for the PDF.
                cDpDetailsHtml += String.Format(@"<div id='divDepository{0}'>
                                        <hr style='height:1px;background-color:black'>
                                        <div class='row'>
                                            <div class='form-group col-md-6'>
                                                <label for='txtdepositoryDPID{1}' class='control-label col-sm-2'>DPID:</label>
                                                <div class='col-sm-10'>
                                                    <input type='text' class='form-control' name='txtdepositoryDPID{2}' readonly='readonly' value='{3}' placeholder='DPID'/>
                                                </div>
                                            </div>
                                            <div class='form-group col-md-6'>
                                                <label for='txtdepositoryClientId{4}' class='control-label col-sm-2'>ClientId:</label>
                                                <div class='col-sm-10'>
                                                    <input type='text' class='form-control' name='txtdepositoryClientId{5}' readonly='readonly' value='{6}' placeholder='ClientId'/>
                                                </div>
                                            </div>
                                        </div>
                                        <div class='row'>
                                            <div class='col-md-6'>
                                                <div class='form-group'>
                                                    <label for='txtdepositoryFirstHolder{7}' class='control-label col-sm-2'>First Holder:</label>
                                                    <div class='col-sm-10'>
                                                        <input type='text' class='form-control' name='txtdepositoryFirstHolder{8}' readonly='readonly' value='{9}' placeholder='First Holder'/>
                                                    </div>
                                                </div>
                                                <div class='form-group'>
                                                    <label for='txtdepositorySecondHolder{10}' class='control-label col-sm-2'>Second Holder:</label>
                                                    <div class='col-sm-10'>
                                                        <input type='text' class='form-control' name='txtdepositorySecondHolder{11}' readonly='readonly' value='{12}' placeholder='NA'/>
                                                    </div>
                                                </div>
                                                <div class='form-group'>
                                                    <label for='txtdepositoryThirdHolder{13}' class='control-label col-sm-2'>Third Holder:</label>
                                                    <div class='col-sm-10'>
                                                        <input type='text' class='form-control' name='txtdepositoryThirdHolder{14}' readonly='readonly' value='{15}' placeholder='NA'/>
                                                    </div>
                                                </div>
                                                <div class='form-group' style='margin-left:10px'>
                                                    <label for='DPClientSignatureimage{16}'>Upload client Signature:</label>
                                                    <span style='color:red; font-size:9px'>*Select file in JPG, PNG format</span>
                                                    <input type='file' id='DPClientSignatureimage{17}' name='DPClientSignatureimage{18}' accept='.jpg,.png'>
                                                </div>
                                            </div>
                                            <div class='col-md-6'>
                                                <h3 class='fs-title'>Target Account</h3>
                                                {19}
                                            </div>
                                        </div>
                                        {20}
                                        <textarea class='form-control' required='required' rows='3' name='depositoryClosureReason{21}' id='depositoryClosureReason{22}' runat='server' placeholder='Reason for Closure'></textarea>
                                    </div>
                                    ", cDPID + cCLIENTID, cDPID + cCLIENTID, cDPID + cCLIENTID, dtDpDetailsfilteredView.Rows[0]["DPID"], cDPID + cCLIENTID, cDPID + cCLIENTID, dtDpDetailsfilteredView.Rows[0]["CLIENTID"], cDPID + cCLIENTID, cDPID + cCLIENTID, dtDpDetailsfilteredView.Rows[0]["BEN1HOLDER"], cDPID + cCLIENTID, cDPID + cCLIENTID, dtDpDetailsfilteredView.Rows[0]["BEN2HOLDER"], cDPID + cCLIENTID, cDPID + cCLIENTID, dtDpDetailsfilteredView.Rows[0]["BEN3HOLDER"], cDPID + cCLIENTID, cDPID + cCLIENTID, cDPID + cCLIENTID, cHtmlDepositoryHeaderFieldsHtmlTargetAccount, cHtmlDepositoryHeaderFieldsHtml, cDPID + cCLIENTID, cDPID + cCLIENTID);
            }
        }

        /// <summary>
        /// The hidden hdnBtnSubmiClicked value picks the action: "1" saves the request and builds
        /// the PDF, and "2" sends the PDF built earlier as a download.
        /// </summary>
        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            if (hdnBtnSubmiClicked.Value == "1")
            {
                // Latitude, longitude and timestamp must all be set before saving; they are stored
                // on the closure row and printed in the PDF.
                if (String.IsNullOrEmpty(hdnLatitude.Value) || String.IsNullOrEmpty(hdnLongitude.Value) || String.IsNullOrEmpty(hdnTimestamp.Value) )
                {
                    showErrorMsg("Error: Location permission denied! Please allow location permission to access your current location.");
                    return;
                }
                // An empty id means saveCloserRequest caught an error, so no PDF is built.
                string closureId = saveCloserRequest();

                if (String.IsNullOrEmpty(closureId))
                {
                    showErrorMsg("Error: Unable to save closure request! Please try again.");
                    return;
                }
                // generatePDF leaves the request id and PDF path in session for the OTP step and
                // the download action.
                generatePDF(closureId);
                AddtermsandconditionsHTML();
                // Queues the client-side showFinal call to run when the response loads.
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Message", "showFinal();", true);

            }
            else if (hdnBtnSubmiClicked.Value == "2")
            {
                //  Load your PDF 
                Response.Clear();
                // The file path comes from session, where generatePDF set it; octet-stream with an
                // attachment header makes the browser save the file as preview.pdf.
                Response.ContentType = "application/octet-stream";
                Response.AddHeader("Content-Disposition", "attachment; filename=\"preview.pdf\"");
                Response.WriteFile(CommonFunctions.getSessionToString(Session["Pdfpath"]));
                // Response.End stops the page so nothing else is written after the file.
                Response.End();
            }
        }

        /// <summary>
        /// Reads one upload into keys fileName, fileExtension (no dot, case kept, e.g. "sign.PNG"
        /// gives "PNG"), fileContentBase64 and fileContentEncodingDefault. A missing field, an
        /// empty file or any read error gives an empty collection, so callers must allow null
        /// entries.
        /// </summary>
        private NameValueCollection getHttpPostedFileInfo(String fileName)
        {
            NameValueCollection httpPostedFile = new NameValueCollection();
            if (Request.Files[fileName] != null)
            {
                HttpPostedFile file = Request.Files[fileName];
                try
                {
                    if (file.ContentLength > 0)
                    {
                        string fileName1 = file.FileName;
                        byte[] fileContent = null;
                        // Disposing the reader also disposes the upload's input stream, so the
                        // same upload cannot be read again through that stream later.
                        using (var binaryReader = new BinaryReader(file.InputStream))
                        {
                            fileContent = binaryReader.ReadBytes(file.ContentLength);
                        }
                        string fileExtension = Path.GetExtension(fileName1).Replace(".", string.Empty);

                        if (fileContent != null)
                        {
                            httpPostedFile.Add("fileName", fileName1);
                            httpPostedFile.Add("fileExtension", fileExtension);
                            httpPostedFile.Add("fileContentBase64", Convert.ToBase64String(fileContent));
                            // The bytes are also kept as text in the system default code page;
                            // that text is what saveCloserRequest stores in attachedFileContent.
                            httpPostedFile.Add("fileContentEncodingDefault", Encoding.Default.GetString(fileContent));
                        }
                    }
                }
                catch (Exception exInner)
                {
                }
            }

            return httpPostedFile;
        }

        /// <summary>
        /// Saves the closure header at status 0 and one detail row per ticked account, and returns
        /// the new closureId, or an empty string if anything throws.
        /// </summary>
        private String saveCloserRequest()
        {
            String closureId = String.Empty; // For error irror receving when not able to save closure request
            String cDate = ssFunctions.GetServerDateTime();
            try
            {
                // delete if any closure request status =0 (user not login) 
                string cQueryDelete = ssFunctions.GetDbTableName("REKYC_CLOSURE") + " WHERE subcd = '" + ssApp.oApp.SessionVars.Subcd + "' AND status IN (0) ";
                // Detail rows are deleted first because their subquery needs the status-0 headers
                // that the next statement removes; this also clears rows left by an earlier save
                // that failed part way.
                ssApp.oApp.SessionVars.oDbEngine.ExecuteSql("DELETE FROM " + ssFunctions.GetDbTableName("REKYC_CLOSUREDET") + " WHERE closureId IN (SELECT closureId FROM " + cQueryDelete + " )");
                ssApp.oApp.SessionVars.oDbEngine.ExecuteSql("DELETE FROM " + cQueryDelete);

                // The always-false where clause loads no rows, so the table holds only the row
                // appended below, which ssUpdate then saves.
                ssDataFilter dfFilter = new ssDataFilter();
                dfFilter.TableName = "REKYC_CLOSURE";
                dfFilter.AddWhere("1=2");
                ssDataTable dt = dfFilter.getDataTable(true);
                dt.ssAppendBlank();

                dt.ssReplace("date", cDate);
                dt.ssReplace("subcd", ssApp.oApp.SessionVars.Subcd);
                dt.ssReplace("status", 0); // Default status = 0
                dt.ssReplace("Latitude", hdnLatitude.Value);
                dt.ssReplace("Longitude", hdnLongitude.Value);
                dt.ssReplace("Timestamp", hdnTimestamp.Value);
                dt.ssUpdate();

                // The new id is read back by subcd and the same date string just written, which
                // picks out the row inserted above.
                closureId = ssApp.oApp.SessionVars.oDbEngine.GetSingleField(ssFunctions.GetDbTableName("REKYC_CLOSURE"), "closureId", "subcd = '" + ssApp.oApp.SessionVars.Subcd + "' AND  date = '" + cDate + "'");

                // Trading gets a single detail row with no DP columns.
                if (chblAccountType.Items.FindByValue(typeTrading).Selected)
                    insertToCLOSUREDET(closureId, typeTrading);

                if (chblAccountType.Items.FindByValue(typeDepository).Selected)
                {
                    // Each ticked depository item adds a row with its target DPID, target
                    // ClientId, reason and target DP master file, all read from form fields named
                    // with the DPID plus ClientId suffix.
                    foreach (ListItem cItem in chblDepositories.Items)
                    {
                        if (!cItem.Selected)
                        {
                            continue;
                        }
                        string[] cItemVal = cItem.Value.ToString().Split('#');
                        String cDPID = cItemVal[0];
                        String cCLIENTID = cItemVal[1];

                        string cTargetDPID = Request.Form["txtdpTargetDPID" + cDPID + cCLIENTID];
                        string cTargetClientid = Request.Form["txtTargetClientId" + cDPID + cCLIENTID];
                        string crejectClosureReason = Request.Form["depositoryClosureReason" + cDPID + cCLIENTID];

                        NameValueCollection TargetDPmasterFileCollection = getHttpPostedFileInfo("targetDPmasterFile" + cDPID + cCLIENTID);
                        // When no file was uploaded, both values become empty strings instead of
                        // null.
                        string cTargetDPmasterFileName = setEmptyDefaultValue(TargetDPmasterFileCollection["fileName"], string.Empty);
                        string cTargetDPmasterFileContent = setEmptyDefaultValue(TargetDPmasterFileCollection["fileContentEncodingDefault"], string.Empty);

                        insertToCLOSUREDET(closureId, typeDepository, crejectClosureReason, cDPID, cCLIENTID, cTargetDPID, cTargetClientid, cTargetDPmasterFileName, cTargetDPmasterFileContent);
                    }
                }
            }
            catch (Exception inEx)
            {
                // Any failure returns an empty id; rows already written stay at status 0 and are
                // deleted at the start of the next save.
                closureId = String.Empty;
            }

            return closureId;
        }

        /// <summary>
        /// Appends one REKYC_CLOSUREDET row. Non-trading rows also get the DP, target and
        /// attachment columns; a trading row stores only closureId, type and reason.
        /// </summary>
        void insertToCLOSUREDET(String closureId, string type = typeTrading, string reason = "", String dpid = "", String clientid = "", String targetDpid = "", String targetClientid = "", String attachedFileName = "", String attachedFileContent = "")
        {
            ssDataFilter dfFilter = new ssDataFilter();
            dfFilter.TableName = "REKYC_CLOSUREDET";
            dfFilter.AddWhere("1=2");
            ssDataTable dt = dfFilter.getDataTable(true);
            dt.ssAppendBlank();

            dt.ssReplace("closureId", closureId);
            dt.ssReplace("type", type);
            dt.ssReplace("reason", reason);

            if (type != typeTrading)
            {
                dt.ssReplace("dpid", dpid);
                dt.ssReplace("clientid", clientid);
                dt.ssReplace("targetDpid", targetDpid);
                dt.ssReplace("targetClientid", targetClientid);
                dt.ssReplace("attachedFileName", attachedFileName);
                dt.ssReplace("attachedFileContent", attachedFileContent);
            }
            dt.ssUpdate();
        }

        /// <summary>
        /// Returns defaultValue for null or empty input and the input unchanged otherwise: "" gives
        /// "NA", but "  " stays "  ", so callers trim first where blanks matter.
        /// </summary>
        String setEmptyDefaultValue(string cValue, string defaultValue = "NA")
        {
            return String.IsNullOrEmpty(cValue) ? defaultValue : cValue;
        }
        /// <summary>
        /// Builds the full closure form HTML: the main template with the request id and a local
        /// logo path, a trading part when Trading is ticked, one depository part per ticked item,
        /// then the date and location values.
        /// </summary>
        String replaceVariablesInHtmlTemplate(string baseFolderPath, string closureId)
        {
            String cTempletsFolder = CommonFunctions.getFolder(baseFolderPath + "\\ReKYC\\Closure\\Templates");
            string finalHTML = eKYCfunctions.replaceHTMLTemplateHEADBODY(eKYCfunctions.getMsgTemplate("CLOSURE_MAIN_FORM"));
            finalHTML = eKYCfunctions.replaceTemplateVar(finalHTML, "requestId", closureId);
            // Both regexes replace an image pointing at your_logo_large.png with the logo file
            // under the eKYC Templates folder; the pattern is greedy, so the match runs to the
            // last such file name on the line.
            finalHTML = Regex.Replace(finalHTML, "<CENTER><IMG src=\".+your_logo_large.png\"> </CENTER>", "<CENTER><IMG src=\"" + CommonFunctions.getFolder(baseFolderPath + "\\eKYC\\Templates") + "\\logo.png\"> </CENTER>");
            finalHTML = Regex.Replace(finalHTML, "<img src=\".+your_logo_large.png\">", "<img src=\"" + CommonFunctions.getFolder(baseFolderPath + "\\eKYC\\Templates") + "\\logo.png\">");

            String cTradingAccountHTML = String.Empty;
            String cDepositoryAccountHTML = String.Empty;
            String cClosureRequestedForHtml = String.Empty;
            String cAllConcernForClosureDpIdClientIdVarHTML = String.Empty;

            // Trading Account 
            if (chblAccountType.Items.FindByValue(typeTrading).Selected)
            {
                cTradingAccountHTML = eKYCfunctions.replaceTemplateVar(eKYCfunctions.replaceHTMLTemplateHEADBODY(eKYCfunctions.getMsgTemplate("CLOSURE_TR_FORM")), "requestId", closureId);
                cTradingAccountHTML = eKYCfunctions.replaceTemplateVar(cTradingAccountHTML, "UCC", HttpUtility.HtmlEncode(tradingucc.Value));
                cTradingAccountHTML = eKYCfunctions.replaceTemplateVar(cTradingAccountHTML, "Name", HttpUtility.HtmlEncode(tradingname.Value));
                cTradingAccountHTML = eKYCfunctions.replaceTemplateVar(cTradingAccountHTML, "LedgerBalance", HttpUtility.HtmlEncode(tradingLedgerbalance.Value));
                // The reason is read from the textarea as posted back and trimmed; a blank one
                // prints as "NA".
                cTradingAccountHTML = eKYCfunctions.replaceTemplateVar(cTradingAccountHTML, "ClosureReason", setEmptyDefaultValue(tradingClosureReason.InnerHtml.Trim()));
                cClosureRequestedForHtml += "<p><span style=\"font-size:11pt\"><span style=\"font-family:Arial\"><span style=\"color:#000000\">&#10003; Trading Account&nbsp;</span></span></span></p>";
            }

            // Depository  Account 
            if (chblAccountType.Items.FindByValue(typeDepository).Selected)
            {
                // Counts only ticked accounts: with A ticked, B unticked and C ticked, A is
                // numbered 1 and C is numbered 2.
                int accountIndex = 0;
                foreach (ListItem cItem in chblDepositories.Items)
                {
                    // A fresh copy of the depository template is taken for every item, so values
                    // filled in for one account never carry over to the next.
                    String cHtmlDepositoryAccount = eKYCfunctions.replaceTemplateVar(eKYCfunctions.replaceHTMLTemplateHEADBODY(eKYCfunctions.getMsgTemplate("CLOSURE_DP_FORM")), "requestId", closureId);

                    if (cItem.Selected)
                    {
                        string[] cItemVal = cItem.Value.ToString().Split('#');
                        String cDPID = cItemVal[0];
                        String cCLIENTID = cItemVal[1];
                        // Holder names, target details, reason and total holding value are read
                        // back from the form fields that populateData named with this suffix.
                        string firstHolder = Request.Form["txtdepositoryFirstHolder" + cDPID + cCLIENTID];
                        string secondHolder = Request.Form["txtdepositorySecondHolder" + cDPID + cCLIENTID];
                        string thirdHolder = Request.Form["txtdepositoryThirdHolder" + cDPID + cCLIENTID];
                        string cTargetDPID = Request.Form["txtdpTargetDPID" + cDPID + cCLIENTID];
                        string cTargetClientid = Request.Form["txtTargetClientId" + cDPID + cCLIENTID];
                        string depositoryClosureReason = Request.Form["depositoryClosureReason" + cDPID + cCLIENTID];
                        string cTotalHoldingValue = Request.Form["hdntotalholdingvalue" + cDPID + cCLIENTID];

                        cAllConcernForClosureDpIdClientIdVarHTML += (cDPID + cCLIENTID);
                        if (chblDepositories.Items[chblDepositories.Items.Count - 1].Value != cItem.Value)
                            cAllConcernForClosureDpIdClientIdVarHTML += ", ";

                        // Each ticked account adds a check-marked line to the list of accounts the
                        // closure is requested for.
                        cClosureRequestedForHtml += "<p><span style=\"font-size:11pt\"><span style=\"font-family:Arial\"><span style=\"color:#000000\">&#10003; Depository Account: DPID: " + cDPID + " , ClientId: " + cCLIENTID + "</span></span></span></p>";
                        accountIndex++;
                        cHtmlDepositoryAccount = eKYCfunctions.replaceTemplateVar(cHtmlDepositoryAccount, "DepositoryAccountNo", Convert.ToString(accountIndex));
                        cHtmlDepositoryAccount = eKYCfunctions.replaceTemplateVar(cHtmlDepositoryAccount, "DPID", cDPID);
                        cHtmlDepositoryAccount = eKYCfunctions.replaceTemplateVar(cHtmlDepositoryAccount, "ClientId", cCLIENTID);
                        cHtmlDepositoryAccount = eKYCfunctions.replaceTemplateVar(cHtmlDepositoryAccount, "FirstHolder", HttpUtility.HtmlEncode(firstHolder));
                        cHtmlDepositoryAccount = eKYCfunctions.replaceTemplateVar(cHtmlDepositoryAccount, "SecondHolder", setEmptyDefaultValue(HttpUtility.HtmlEncode(secondHolder.Trim())));
                        cHtmlDepositoryAccount = eKYCfunctions.replaceTemplateVar(cHtmlDepositoryAccount, "ThirdHolder", setEmptyDefaultValue(HttpUtility.HtmlEncode(thirdHolder.Trim())));

                        // The ledger account code depends on the DPID: one starting with "IN",
                        // e.g. "IN300001", uses 63, and any other, e.g. "12000100", uses 64.
                        string cDPLedgerbalance = "";
                        string cAccCode = "64";
                        if (cDPID.StartsWith("IN"))
                            cAccCode = "63";

                        // Same debit-minus-credit sum as for trading, but keyed by ClientId and
                        // passed as parameters; the raw sum is printed without Dr or Cr, and as
                        // "NA" when empty.
                        cDPLedgerbalance = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(@"SELECT sum(ISNULL(Amtdr, 0) - ISNULL(Amtcr, 0)) as NetAmt 
                                                            from " + ssFunctions.GetDbTableName("V_BALANCES") + @"
                                                            where accd in (@accd) AND subcode = @cCLIENTID", new Dictionary<string, Object>()
                        {
                            { "@accd", cAccCode },
                            { "@cCLIENTID", cCLIENTID }
                        });

                        cHtmlDepositoryAccount = eKYCfunctions.replaceTemplateVar(cHtmlDepositoryAccount, "LedgerBalance", setEmptyDefaultValue(HttpUtility.HtmlEncode(cDPLedgerbalance.Trim())));
                        // TotalHoldings is the hidden total written by populateData; accounts
                        // without holdings have no such input and show "NA".
                        cHtmlDepositoryAccount = eKYCfunctions.replaceTemplateVar(cHtmlDepositoryAccount, "TotalHoldings", setEmptyDefaultValue(HttpUtility.HtmlEncode(cTotalHoldingValue)));

                        cHtmlDepositoryAccount = eKYCfunctions.replaceTemplateVar(cHtmlDepositoryAccount, "ClosureReason", setEmptyDefaultValue(HttpUtility.HtmlEncode(depositoryClosureReason.Trim())));
                        cHtmlDepositoryAccount = eKYCfunctions.replaceTemplateVar(cHtmlDepositoryAccount, "TargetDPID", setEmptyDefaultValue(HttpUtility.HtmlEncode(cTargetDPID)));
                        cHtmlDepositoryAccount = eKYCfunctions.replaceTemplateVar(cHtmlDepositoryAccount, "TargetClientId", setEmptyDefaultValue(HttpUtility.HtmlEncode(cTargetClientid)));

                        if (Request.Files["targetDPmasterFile" + cDPID + cCLIENTID] != null)
                        {
                            HttpPostedFile targetDPmasterFile = Request.Files["targetDPmasterFile" + cDPID + cCLIENTID];
                            string cTargetDPmasterFileName = targetDPmasterFile.FileName;

                            string fileExtension = Path.GetExtension(cTargetDPmasterFileName).Replace(".", string.Empty);
                            // The target DP master image comes from the attachedFileContent that
                            // saveCloserRequest stored, matched on closureId, DPID, ClientId and
                            // file name, and base64-encoded again; it is not read from the upload
                            // stream.
                            string cTargetDPmasterFilebase64myString = getTargetDPmasterFileFromDatabase(closureId, cDPID, cCLIENTID, cTargetDPmasterFileName);

                            // When no file was chosen the name is empty, so the extension is
                            // cleared and no image is inserted.
                            if (String.IsNullOrEmpty(cTargetDPmasterFileName))
                                fileExtension = String.Empty;

                            // Only jpg or png, in any letter case, are embedded as a data URI,
                            // with the extension as written; e.g. "map.PNG" gives
                            // "data:image/PNG;base64, ...".
                            if (fileExtension.ToLower() == "jpg".ToLower() || fileExtension.ToLower() == "png".ToLower())
                            {
                                cHtmlDepositoryAccount = eKYCfunctions.replaceTemplateVar(cHtmlDepositoryAccount, "targetDPmasterAttachedImage", "<img style=\"width:100%\" src=\"data:image/" + fileExtension + ";base64, " + cTargetDPmasterFilebase64myString + "\" />");
                            }
                        }

                        if (Request.Files["DPClientSignatureimage" + cDPID + cCLIENTID] != null)
                        {
                            HttpPostedFile dpClientSignatureImageFile = Request.Files["DPClientSignatureimage" + cDPID + cCLIENTID];
                            string dpClientSignatureImageFileName = dpClientSignatureImageFile.FileName;

                            string fileExtension = Path.GetExtension(dpClientSignatureImageFileName).Replace(".", string.Empty);

                            if (String.IsNullOrEmpty(dpClientSignatureImageFileName))
                                fileExtension = String.Empty;
                            
                            // This is the first read of the signature upload, so its stream has
                            // not been consumed yet.
                            NameValueCollection DPClientSignatureimageCollection = getHttpPostedFileInfo("DPClientSignatureimage" + cDPID + cCLIENTID);
                            string cDPClientSignatureimagebase64myString = setEmptyDefaultValue(DPClientSignatureimageCollection["fileContentBase64"], string.Empty);

                            if (fileExtension.ToLower() == "jpg".ToLower() || fileExtension.ToLower() == "png".ToLower())
                            {
                                cHtmlDepositoryAccount = eKYCfunctions.replaceTemplateVar(cHtmlDepositoryAccount, "DPClientSignatureAttachedImage", "<img style=\"width:100%\" src=\"data:image/" + fileExtension + ";base64, " + cDPClientSignatureimagebase64myString + "\" />");
                            }
                        }
                        // Clears the target-image placeholder when it was not filled above, so no
                        // raw placeholder is left in the PDF.
                        cHtmlDepositoryAccount = eKYCfunctions.replaceTemplateVar(cHtmlDepositoryAccount, "targetDPmasterAttachedImage", "");
                        cDepositoryAccountHTML += cHtmlDepositoryAccount;
                    }
                }
            }

            // The collected parts go into the main template only after all accounts are done;
            // empty strings remove the parts for unticked types.
            finalHTML = eKYCfunctions.replaceTemplateVar(finalHTML, "ClosureRequestedFor", cClosureRequestedForHtml);
            finalHTML = eKYCfunctions.replaceTemplateVar(finalHTML, "TemplatesTradingAccountPart", cTradingAccountHTML);
            finalHTML = eKYCfunctions.replaceTemplateVar(finalHTML, "TemplateDepositoryAccountPart", cDepositoryAccountHTML);
            // Any "00:00:00" time text is removed from the printed date.
            finalHTML = eKYCfunctions.replaceTemplateVar(finalHTML, "Date", ssFunctions.GetServerDateTime(true).Replace("00:00:00", ""));
            finalHTML = eKYCfunctions.replaceTemplateVar(finalHTML, "Latitude", HttpUtility.HtmlEncode(hdnLatitude.Value));
            finalHTML = eKYCfunctions.replaceTemplateVar(finalHTML, "Longitude", HttpUtility.HtmlEncode(hdnLongitude.Value));
            finalHTML = eKYCfunctions.replaceTemplateVar(finalHTML, "Timestamp", HttpUtility.HtmlEncode(hdnTimestamp.Value));

            return finalHTML;
        }

        /// <summary>
        /// Reads a stored attachment back by closure, DPID, ClientId and file name. The stored text
        /// is turned back into bytes with the default code page and base64-encoded unless
        /// convertToBase64 is false; an empty result is returned unchanged.
        /// </summary>
        private String getTargetDPmasterFileFromDatabase(string closureId, string cDPID, string cCLIENTID, string fileName, bool convertToBase64 = true)
        {
            Dictionary<string, Object> namedParameters = new Dictionary<string, Object>();
            namedParameters.Add("@closureId", ssFunctions.getVarcharParam(closureId));
            namedParameters.Add("@cDPID", ssFunctions.getVarcharParam(cDPID));
            namedParameters.Add("@cCLIENTID", ssFunctions.getVarcharParam(cCLIENTID));
            namedParameters.Add("@fileName", ssFunctions.getVarcharParam(fileName));

            String returnValue;
            returnValue = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("REKYC_CLOSUREDET"), "attachedFileContent", @"closureId = @closureId AND DPID=@cDPID AND CLIENTID=@cCLIENTID AND attachedFileName = @fileName ", namedParameters);

            if (!String.IsNullOrEmpty(returnValue) & convertToBase64)
            {
                returnValue = Convert.ToBase64String(Encoding.Default.GetBytes(returnValue));
            }
            return returnValue;
        }

        void AddtargetDPmasterAttachedfiles(string generatedPDFpath)
        {
            byte[] generatedPDF = File.ReadAllBytes(generatedPDFpath);
            List<byte[]> allPDFFileBytes = new List<byte[]>();
            allPDFFileBytes.Add(generatedPDF);

            foreach (ListItem cItem in chblDepositories.Items)
            {
                if (!cItem.Selected)
                {
                    continue;
                }
                string[] cItemVal = cItem.Value.ToString().Split('#');
                String cDPID = cItemVal[0];
                String cCLIENTID = cItemVal[1];

                if (Request.Files["targetDPmasterFile" + cDPID + cCLIENTID] != null)
                {
                    HttpPostedFile targetDPmasterFile = Request.Files["targetDPmasterFile" + cDPID + cCLIENTID];
                    try
                    {
                        if (targetDPmasterFile.ContentLength > 0)
                        {
                            string targetDPmasterFileName = targetDPmasterFile.FileName;
                            int fileLength = targetDPmasterFile.ContentLength;
                            byte[] fileContent = new Byte[fileLength];
                            targetDPmasterFile.InputStream.Read(fileContent, 0, fileLength);
                            string fileExtension = Path.GetExtension(targetDPmasterFileName).Replace(".", string.Empty);

                            allPDFFileBytes.Add(fileContent);
                        }
                    }
                    catch (Exception exInner)
                    {
                    }
                }
            }

        }

        /// <summary>
        /// Fills the terms template with the broker description from the admin database COLIST row
        /// for company code 01.
        /// </summary>
        void AddtermsandconditionsHTML()
        {
            termsandconditionsHTML = eKYCfunctions.replaceHTMLTemplateHEADBODY(eKYCfunctions.getMsgTemplate("CLOSURE_TERMS"));
            termsandconditionsHTML = eKYCfunctions.replaceTemplateVar(termsandconditionsHTML, "BrokerName", ssCon.Db().GetSingleField(ssCon.vars().AdminDbName + "..COLIST", "DESCR", "CO='01'").Trim());
        }
        /// <summary>
        /// Writes the merged HTML to a timestamped .htm file under the closure log folder and
        /// converts it to a .pdf beside it. Only on success does it store the closureId and PDF
        /// path in session for the download and OTP steps.
        /// </summary>
        Boolean generatePDF(string closureId)
        {
            INIFile cAppSetting = new INIFile("shrdbms_web.ini");
            string cBaseFolder = cAppSetting.Read("KYC", "BASE_FOLDER");

            string htmlString = replaceVariablesInHtmlTemplate(cBaseFolder, closureId);
            string closureBaseFolder = CommonFunctions.getFolder(cBaseFolder + "\\ReKYC\\Closure\\log");

            // The log folder is created on first use so the file writes below do not fail.
            if (!Directory.Exists(closureBaseFolder))
            {
                DirectoryInfo di = Directory.CreateDirectory(closureBaseFolder);
            }

            // The base name is the trading name with invalid file-name characters turned into '_',
            // then the user name and the server time without colons: name "A/B" and user "U1" give
            // "A_B_U1_" plus that time. An empty trading name makes the name start with "_".
            String logPath = closureBaseFolder + "\\" + String.Join("_", (tradingname.Value ?? String.Empty).Split(Path.GetInvalidFileNameChars())) + "_" + ssApp.oApp.SessionVars.UserName + "_" + ssFunctions.GetServerDateTime().Replace(":", "");
            String htmlfilepath = logPath + ".htm"; //html file
            // AppendAllText creates the file, or adds to it if a file of the same name already
            // exists.
            File.AppendAllText(htmlfilepath, htmlString);
            string targetPDFfilepath = logPath + ".pdf"; // generated pdf path
            ssHtmlToPdf cs_pdf = new ssHtmlToPdf();
            cs_pdf.nHtml2PdfConvMethod = 2;
            Boolean isSuccess = cs_pdf.ConvertHtmlToPdf(htmlfilepath, targetPDFfilepath);

            if (!isSuccess)
            {
                // On failure neither session key is set by this call.
                return false;
            }

            Session["closureId"] = closureId;
            Session["Pdfpath"] = targetPDFfilepath;
            return true;
        }

        /// <summary>
        /// Prepares a PKCS7 eSign request for the PDF and replies with an auto-submitting form that
        /// posts it to the eSign service; it returns false if any step throws. Settings come from
        /// the KYC section of the given INI file and from key data.
        /// </summary>
        Boolean pdfEsignByNSDL(string cTargetPDFFilepath, string closureId, INIFile inif)
        {
            string cBaseFolder = inif.Read("KYC", "BASE_FOLDER");
            string inputPdfPath = cTargetPDFFilepath; // generated pdf path


            //##   Esigning preparation
            string cBaseeSignService = CommonFunctions.getFolder(cBaseFolder + "\\eSignRequiredFiles");
            string pdfEsignJarfilename = cBaseeSignService + "\\Runnable2_eSign2.1_Single.jar";
            string outputPdfPath = "";  // not required
            string ASPID = ssFunctions.GetKeyData("NSDL_ESIGN_ASPID", "", 0).Trim();
            string cReqVersion = "1"; // 1.0, 1.1 etc.
            // The return URL is this page's URL with everything from accountclosure.aspx onward,
            // matched in any case, replaced by success.aspx. qsdata is appended, carrying the PDF
            // path, closureId and connect session id joined by "####".
            string cReseturl = Regex.Replace(HttpContext.Current.Request.Url.AbsoluteUri, "accountclosure.aspx.*$", "success.aspx", RegexOptions.IgnoreCase) + "?qsdata=" + eKYCfunctions.getQSdata(inputPdfPath + @"####" + closureId + @"####" + Convert.ToString(Session["connectSessionid"]));

            //Path to .pfx  file					
            string cPfxFileName = inif.Read("KYC", "NSDL_ESIGN_CERT_FILE");
            string pfxFilename = cBaseeSignService + "\\" + cPfxFileName;
            string pfxPassword = ssFunctions.GetKeyData("NSDL_ESIGN_CERTPWD", "", 0).Trim();

            string cTickFile = cBaseeSignService + "\\" + inif.Read("KYC", "CLOSURESIGNATURE_tickImage");
            string cCoordinateX = inif.Read("KYC", "CLOSURESIGNATURE_XCOORDINATE");
            string cCoordinateY = inif.Read("KYC", "CLOSURESIGNATURE_YCOORDINATE");
            int nZoomPercentage = 15;
            int nWidth = Convert.ToInt32(inif.Read("KYC", "CLOSURESIGNATURE_WIDTH"));
            int nHeight = Convert.ToInt32(inif.Read("KYC", "CLOSURESIGNATURE_HEIGHT"));
            string aliasname = ssFunctions.GetKeyData("NSDL_ESIGN_CERTALIAS", "", 0).Trim();
            // The signature goes on the last page unless CLOSURESIGNATURE_PAGELOC holds a positive
            // number: a 3-page PDF is signed on page 3 when the setting is empty or 0, and on page
            // 1 when it is "1".
            int nPage = CommonFunctions.getNumberOfPdfPages(inputPdfPath);
            string cPageLocation = inif.Read("KYC", "CLOSURESIGNATURE_PAGELOC");
            if (!String.IsNullOrEmpty(cPageLocation))
            {
                if (Convert.ToInt32(cPageLocation) > 0)
                    nPage = Convert.ToInt32(cPageLocation);
            }
            String cname = tradingname.Value;
            String ccity = ssApp.oApp.SessionVars.oDbEngine.GetSingleField(ssFunctions.GetDbTableName("DLMAST"), "CITY", "SUBCD = '" + ssApp.oApp.SessionVars.Subcd + "' "); // Client city name

            string cReasonForSigning = "Account closure in " + ssApp.oApp.SessionVars.oDbEngine.GetSingleField(ssFunctions.GetDbTableName("COLIST"), "DESCR", "CO='01'");
            String cGender = "";
            String cDOB = "";

            int noofSignatures = 1;
            string cPdfJreFolderPath = inif.Read("KYC", "Jrebinfolderpath");
            string eSignFunctionName = "pkcs7pdf";

            //##  Signing changes
            try
            {
                PKCS7PDF_Signature.Pkcs7pdfEsign p7obj = new PKCS7PDF_Signature.Pkcs7pdfEsign();

                string FinalXmlEsign = p7obj.CreateRequestXml(inputPdfPath, pdfEsignJarfilename, outputPdfPath, ASPID, cReqVersion, cReseturl, pfxFilename, pfxPassword, cTickFile, cCoordinateX, cCoordinateY, nZoomPercentage, aliasname, nPage, cname, ccity, cReasonForSigning, nWidth, nHeight, cGender, cDOB, eSignFunctionName, cPdfJreFolderPath, noofSignatures);


                //##       -  Now coping the xml content back to localhost folder, since it is in seperate context we cannot use it

                string cTargetPdfSourceFilePath = Path.GetDirectoryName(inputPdfPath);
                // The request XML is read from "<pdf name>_eSignRequestXml.txt" in the input PDF's
                // folder, and the loop below waits for that file to appear.
                string cFilename = Path.GetFileNameWithoutExtension(inputPdfPath);
                String cFileExt = cFilename + "_eSignRequestXml.txt";

                int waitedSeconds = 0; // the request file missing after 30 seconds fails the reading below
                // The post-increment lets the check run with counts 0 to 29, so there are at most
                // 30 one-second sleeps before the read is tried anyway.
                while (!File.Exists(cTargetPdfSourceFilePath + @"\" + cFileExt) && waitedSeconds++ < 30)
                {
                    System.Threading.Thread.Sleep(1000);
                }
                string cReqXmlContent = null;

                using (StreamReader sr = new StreamReader(cTargetPdfSourceFilePath + @"\" + cFileExt))
                {
                    cReqXmlContent = sr.ReadToEnd();
                }


                //##       -  It will be post binding , passing url and data

                var collection = new NameValueCollection(); //For Xml posting 
                {
                    // The whole request XML is sent as the single form field msg.
                    collection.Add("msg", cReqXmlContent);
                }

                // A NSDL_ESIGN_UAT value of "yes", in any case, selects the test endpoint instead
                // of the production one.
                bool isNsdlTestApplicable = inif.Read("KYC", "NSDL_ESIGN_UAT").ToUpper() == "yes".ToUpper();
                string targetActionURL = @"https://esign.egov.proteantech.in/nsdl-esp/authenticate/esign-doc/";

                if (isNsdlTestApplicable)
                    targetActionURL = "https://pregw.esign.egov.proteantech.in/nsdl-esp/authenticate/esign-doc/"; // For Class 2 only

                // The page submits its only form as soon as it loads, so the browser posts the
                // request XML straight to the chosen endpoint.
                string s = "<html><head>";
                s += "</head><body onload='document.forms[0].submit()'>";

                s += string.Format("<form name='PostForm' method='POST' action='{0}' enctype='multipart/form-data'>", targetActionURL);
                foreach (string key in collection.Keys)
                {
                    s += string.Format("<input name='{0}' type='text' value='{1}'>", key, collection[key]);
                }

                s += "</form></body></html>";

                Response.Clear();
                // The response is cleared, sent as ISO-8859-1 and then ended, so no normal page
                // output follows the form.
                Response.ContentEncoding = Encoding.GetEncoding("ISO-8859-1");
                Response.HeaderEncoding = Encoding.GetEncoding("ISO-8859-1");
                Response.Charset = "ISO-8859-1";
                Response.Write(s);
                Response.End();

                return true;
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
                return false;
            }
        }

        /// <summary>
        /// Returns the closure Templates folder under the INI BASE_FOLDER, or a file inside it:
        /// templateFile "a.htm" gives "&lt;folder&gt;\a.htm", and an empty name gives the folder
        /// itself.
        /// </summary>
        String getBaseReKYCTemplatesFolderPath(string templateFile = "")
        {
            INIFile cAppSetting = new INIFile("shrdbms_web.ini");
            string cBaseFolder = cAppSetting.Read("KYC", "BASE_FOLDER");
            string cBaseReKYCTemplatesFolderPath = CommonFunctions.getFolder(cBaseFolder + "\\ReKYC\\Closure\\Templates");
            return String.IsNullOrEmpty(templateFile) ? cBaseReKYCTemplatesFolderPath : cBaseReKYCTemplatesFolderPath + @"\" + templateFile;
        }

        String getTemplateString(String fileName)
        {
            // Reads the whole template file from that folder; a missing file makes ReadAllText
            // throw.
            return System.IO.File.ReadAllText(getBaseReKYCTemplatesFolderPath(fileName));
        }

        /// <summary>
        /// hdnBtnOTPClicked picks the step: "1" creates a 6-digit OTP and sends it by SMS and
        /// email, and "2" checks the entered OTP and, on a match, redirects to the eSign page.
        /// </summary>
        protected void btnOTP_Click(object sender, EventArgs e)
        {
            if (hdnBtnOTPClicked.Value == "1")
            {
                divOTPValidate.Style.Add("display", "block");// Show
                divLoading.Style.Add("display", "none");// hide 

                String cOTP = CommonFunctions.GenerateOTP(6);

                // Client rows in MAILMAST use the id 'C' plus Subcd; the email and mobile come
                // back as "email#mobile", and a missing mobile part becomes empty.
                String cEmailAndNumber = ssApp.oApp.SessionVars.oDbEngine.GetSingleField(ssFunctions.GetDbTableName("MAILMAST"), "email+'#'+mobileno", "MAILMAST.id = 'C" + ssApp.oApp.SessionVars.Subcd + "'");
                string[] cEmailAndNumberArr = (cEmailAndNumber ?? String.Empty).Split('#');
                string cEmailId = cEmailAndNumberArr[0].Trim();
                string cMobileNo = cEmailAndNumberArr.Length > 1 ? cEmailAndNumberArr[1].Trim() : String.Empty;

                String cBrokerName = ssCon.Db().GetSingleField(ssCon.vars().cAdminDbName + "..colist", "descr", "co='01'").Trim();
                string cOTPTemplate = eKYCfunctions.getMsgTemplate("CLOSURE_OTP", true);
                cOTPTemplate = eKYCfunctions.replaceTemplateVar(cOTPTemplate, "BrokerName", cBrokerName);
                cOTPTemplate = eKYCfunctions.replaceTemplateVar(cOTPTemplate, "OTP", cOTP);
                cOTPTemplate = eKYCfunctions.replaceTemplateVar(cOTPTemplate, "Name", ssApp.oApp.SessionVars.UserFullName.ToUpper());
                cOTPTemplate = eKYCfunctions.replaceTemplateVar(cOTPTemplate, "SUBCD", ssApp.oApp.SessionVars.Subcd);
                cOTPTemplate = eKYCfunctions.replaceTemplateVar(cOTPTemplate, "UCC", ssApp.oApp.SessionVars.UserName);

                // The SMS is sent with the template id registered for CLOSURE_OTP.
                string cTemplateCID = eKYCfunctions.getSMSTemplateDLTCID("CLOSURE_OTP");

                // Under a debugger the OTP is shown on the page and both recipients are replaced
                // with fixed test values, so nothing reaches the client's own contacts.
                spanOTP.Style.Add("display", "none");   // don't display otp by device
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    spanOTP.Style.Add("display", "block");  // to display otp
                    spanOTP.InnerHtml = "OTP: " + cOTP;

                    cEmailId = "developer@mail.example";
                    cMobileNo = "9999999999";
                }


                CommonFunctions.sendInstantSMS(cMobileNo, cOTPTemplate, cTemplateCID);

                // Email Template
                string cOTPEmailTemplate = eKYCfunctions.getMsgTemplate("CLOSURE_OTP", false);
                cOTPEmailTemplate = eKYCfunctions.replaceTemplateVar(cOTPEmailTemplate, "BrokerName", cBrokerName);
                cOTPEmailTemplate = eKYCfunctions.replaceTemplateVar(cOTPEmailTemplate, "OTP", cOTP);
                cOTPEmailTemplate = eKYCfunctions.replaceTemplateVar(cOTPEmailTemplate, "Name", ssApp.oApp.SessionVars.UserFullName.ToUpper());
                cOTPEmailTemplate = eKYCfunctions.replaceTemplateVar(cOTPEmailTemplate, "SUBCD", ssApp.oApp.SessionVars.Subcd);
                cOTPEmailTemplate = eKYCfunctions.replaceTemplateVar(cOTPEmailTemplate, "UCC", ssApp.oApp.SessionVars.UserName);

                CommonFunctions.sendInstantEmail("Account closure request", cOTPEmailTemplate, cEmailId, "");

                // To show the sent messge message to user
                spanMsg.InnerHtml = "OTP successfully sent to your mobile number [" + Regex.Replace(cMobileNo, @"(^.).+(.$)", @"$1********$2") + "] and email id [" + Regex.Replace(cEmailId, @"(^..).+(....$)", @"$1**********$2") + "].";

                // The OTP is kept in session only base64-encoded; step 2 decodes it before
                // comparing.
                Session["closureOTP"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(cOTP));
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Message", "document.getElementById('divLoading').style.display = 'none';", true);

            }
            else if (hdnBtnOTPClicked.Value == "2")
            {
                // A missing session value becomes an empty string, which the test below always
                // rejects, even against an empty entry.
                string cOTPInSession = String.IsNullOrEmpty(Convert.ToString(Session["closureOTP"])) ? "" : Encoding.UTF8.GetString(Convert.FromBase64String(Convert.ToString(Session["closureOTP"])));
                if (!(txtOTP.Value == cOTPInSession) || String.IsNullOrEmpty(cOTPInSession))
                {
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Message", "setErrorMsg('Invalid OTP entered!');", true);
                }
                else
                {

                    divOTPValidate.Style.Add("display", "none");// hide 
                    divLoading.Style.Add("display", "block");// Show

                    // Without a PDF path from generatePDF, the step stops here with the loading
                    // panel still shown.
                    if (String.IsNullOrEmpty(CommonFunctions.getSessionToString(Session["Pdfpath"])))
                        return;
                    // The eSign page gets "CLOSURE####closureId####pdfPath" packed by getQSdata.
                    // Both session keys are cleared before the redirect, so repeating this step
                    // afterwards stops at the check above.
                    string qsData = "pdfEsign.aspx?qsdata=" + eKYCfunctions.getQSdata(@"CLOSURE####" + CommonFunctions.getSessionToString(Session["closureId"]) + @"####" + CommonFunctions.getSessionToString(Session["Pdfpath"]));
                    Session["closureId"] = null;
                    Session["Pdfpath"] = null;
                    Response.Redirect(qsData); // continue e sign
                }


            }
        }
    }
}
