/*
 * Lets a signed-in individual client ask to close a trading account, depository accounts or both,
 * then builds a closure form PDF and passes it on for signing after an OTP check. On the first
 * request Page_Load checks access, reads any earlier closure request, decides which account types
 * can be chosen and builds the depository cards HTML. Both postback handlers branch on a hidden
 * field value. Submit step '1' saves the request and renders the PDF, and step '2' downloads it.
 * The OTP handler sends a code, then redirects using the closure id and PDF path that submit left
 * in session.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using garvaNor;
using System.IO;
using Connect_DotNet.eKYC;
using System.Diagnostics;

namespace Connect_DotNet.ReKYC
{
    /// <summary>
    /// The protected control fields are wired by ASP.NET to the server controls with matching IDs
    /// in the page markup. The public string fields are filled in code on each request, because
    /// plain fields are not kept across postbacks.
    /// </summary>
    public class accountClosure : commonPageClass
    {
        /// <summary>
        /// Gets one HTML card per depository account from populateData. It is built with +=
        /// starting from null, and string concatenation treats null as empty.
        /// </summary>
        public string cDpDetailsHtml;
        /// <summary>
        /// Terms text for the form. AddtermsandconditionsHTML rebuilds it on first load and again
        /// after a successful submit, because the field starts empty on every request.
        /// </summary>
        public string termsandconditionsHTML;
        /// <summary>
        /// Item values of chblAccountType, looked up with FindByValue. typeTrading is also the type
        /// text stored in REKYC_CLOSUREDET rows and compared in Page_Load and insertToCLOSUREDET.
        /// </summary>
        public const string typeTrading = "Trading";
        public const string typeDepository = "Depository";

        protected HtmlForm msform;
        protected HtmlGenericControl divMainErrorMsg;
        protected HtmlGenericControl spanError;
        protected HtmlGenericControl divMain;
        /// <summary>
        /// Has the Trading and Depository items. Their Enabled and Selected flags, set in
        /// Page_Load, decide what populateData builds and what saveCloserRequest saves.
        /// </summary>
        protected CheckBoxList chblAccountType;
        /// <summary>
        /// Filled in code with one pre-checked item per open depository account. Each value has the
        /// form 'DPID#CLIENTID'.
        /// </summary>
        protected CheckBoxList chblDepositories;
        protected HtmlGenericControl divTradingMsg;
        protected HtmlGenericControl divtradingcard;
        /// <summary>
        /// Holds the UCC (the session UserName) once trading is selected. The trading name also
        /// names the temporary form files.
        /// </summary>
        protected HtmlInputText tradingucc;
        protected HtmlInputText tradingname;
        /// <summary>
        /// Shows the trading ledger balance with a Dr or Cr suffix, which is copied as is into the
        /// PDF.
        /// </summary>
        protected HtmlInputText tradingLedgerbalance;
        protected HtmlTextArea tradingClosureReason;
        protected HtmlGenericControl divdepositoryMsg;
        protected HtmlGenericControl divdepositorycard;
        /// <summary>
        /// The three location fields are filled on the client. btnSubmit_Click refuses to save when
        /// any of them is empty, and their values are stored on the closure row and printed on the
        /// form.
        /// </summary>
        protected HtmlInputHidden hdnLatitude;
        protected HtmlInputHidden hdnLongitude;
        protected HtmlInputHidden hdnTimestamp;
        protected HtmlButton btnContinue;
        protected HtmlGenericControl divLoading;
        /// <summary>
        /// '1' means save and generate the PDF, and '2' means download the generated preview. Any
        /// other value makes btnSubmit_Click do nothing.
        /// </summary>
        protected HtmlInputHidden hdnBtnSubmiClicked;
        protected Button btnSubmit;
        protected HtmlGenericControl divOTP;
        protected UpdatePanel UpdatePanel2;
        protected HtmlGenericControl divOTPValidate;
        protected HtmlGenericControl spanMsg;
        protected HtmlGenericControl spanOTP;
        protected HtmlInputText txtOTP;
        protected Button btnOTP;
        /// <summary>
        /// '1' sends a new OTP and '2' checks the entered one. Any other value leaves btnOTP_Click
        /// idle.
        /// </summary>
        protected HtmlInputHidden hdnBtnOTPClicked;
        protected HtmlGenericControl spanOTPErrorMsg;

        /// <summary>
        /// Hides the whole form and shows the message box instead. Every caller returns right after
        /// it, so later setup is skipped. The text goes in as InnerHtml, so it is rendered as
        /// markup.
        /// </summary>
        private void showErrorMsg(string cErrorMsg)
        {
            divMain.Visible = false;
            divMainErrorMsg.Style.Add("display", "block");
            spanError.InnerHtml = cErrorMsg;
        }

        /// <summary>
        /// Does setup only on the first request; on postbacks the button handlers act on the state
        /// saved in view state. Checks run in a fixed order (login, licence, client category,
        /// earlier request), and the first failure shows its message and stops the rest.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                // Subcd is the session's client code, and every lookup below is keyed on it.
                if (string.IsNullOrEmpty(ssApp.oApp.SessionVars.Subcd))
                {
                    showErrorMsg("You must Login to close your account!"); return;
                }
                // The licence check applies only when no debugger is attached.
                if (!ssFunctions.IsLicenseAvailable("REKYC") && !Debugger.IsAttached)
                {
                    showErrorMsg("You do not have licence for ReKYC! Please contact Contoso Systems for support. !!!"); return;
                }
                // Only client category '01' in dlmast may go on. The value is trimmed before
                // comparing, so padding around it does not matter.
                if (ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("dlmast"),
                        "CLIENTCAT", "subcd = @subcd", new Dictionary<string, object> { { "@subcd", ssApp.oApp.SessionVars.Subcd } }).Trim() != "01")
                {
                    showErrorMsg("Non-individual client not allowed to make ReKYC request! Individual client only can make ReKYC request."); return;
                }
                // Trading can be chosen only when the session has a UserName. This flag is set
                // before the closure history is read, and the later test keeps it with an AND.
                chblAccountType.Items.FindByValue(typeTrading).Enabled = !string.IsNullOrEmpty(ssApp.oApp.SessionVars.UserName);

                // Reads a pending (status 1) or accepted (status 2) request for this client as one
                // text value 'closureid#status', for example '57#2'.
                string dataClosureStatusInDB = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("REKYC_CLOSURE"),
                        "CAST(closureid as varchar(200)) + '#' +  CAST(status as varchar(10))", "subcd = @subcd AND status IN (1,2)",
                        new Dictionary<string, object> { { "@subcd", ssApp.oApp.SessionVars.Subcd } });
                string oldclosureId = string.Empty;
                string oldclosureStatus = string.Empty;
                // With no matching row both old values stay empty. The checks below then block
                // nothing, and getDPDetailsDataTable filters out no accounts.
                if (!string.IsNullOrEmpty(dataClosureStatusInDB))
                {
                    // Splitting '57#2' on '#' gives id '57' and status '2'.
                    string[] dataClosureStatusSplits = dataClosureStatusInDB.Split('#');
                    oldclosureId = dataClosureStatusSplits[0];
                    oldclosureStatus = dataClosureStatusSplits[1];
                }

                //status = 1 New - Approval Completed & Pending  |  status = 2 Y - Accepted
                //Pending only one request allowed  then user won't be allowed to submit new closure request until processed
                if (oldclosureStatus == "1" && !string.IsNullOrEmpty(oldclosureId))
                {
                    // A pending request blocks a new one. The page shows that request's id and
                    // stops.
                    showErrorMsg("Your old closure request [" + oldclosureId + "] still processing! Please wait until further update.!!!");return;
                }
                else
                {
                    //if oldclosureId Trading closed then disable trading request
                    if (oldclosureStatus == "2" && !string.IsNullOrEmpty(oldclosureId))
                    {
                        // After an accepted request, trading stays enabled only if it was enabled
                        // before and that request had no Trading detail row. For example, an
                        // accepted request with a Trading row disables the item even when UserName
                        // is set.
                        chblAccountType.Items.FindByValue(typeTrading).Enabled = chblAccountType.Items.FindByValue(typeTrading).Enabled && typeTrading != ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(
                            ssFunctions.GetDbTableName("REKYC_CLOSUREDET"), "type", "closureID = @closureId AND type='Trading'",
                            new Dictionary<string, object> { { "@closureId", oldclosureId } }).Trim();
                    }

                    // Gets the depository accounts still open, leaving out those already in the
                    // accepted request. The Depository choice is enabled only when at least one
                    // row remains.
                    DataTable dtDpDetails = getDPDetailsDataTable(ssApp.oApp.SessionVars.Subcd, oldclosureId, oldclosureStatus);
                    chblAccountType.Items.FindByValue(typeDepository).Enabled = dtDpDetails.Rows.Count > 0;

                    // Every enabled type starts out checked, so populateData fills both sections
                    // by default.
                    chblAccountType.Items.FindByValue(typeTrading).Selected = chblAccountType.Items.FindByValue(typeTrading).Enabled;
                    chblAccountType.Items.FindByValue(typeDepository).Selected = chblAccountType.Items.FindByValue(typeDepository).Enabled;

                    // A type that is not selected shows its message block and hides its input
                    // card.
                    if (!chblAccountType.Items.FindByValue(typeTrading).Selected)
                    {
                        divTradingMsg.Style.Add("display", "block");
                        divtradingcard.Style.Add("display", "none");
                    }
                    if (!chblAccountType.Items.FindByValue(typeDepository).Selected)
                    {
                        divdepositoryMsg.Style.Add("display", "block");
                        divdepositorycard.Style.Add("display", "none");
                    }
                    // This call must follow the Selected flags above, because populateData reads
                    // them to decide what to build.
                    populateData(dtDpDetails);
                    AddtermsandconditionsHTML();
                }
            }
        }

        /// <summary>
        /// Returns one row per open depository account of the session client, with DP id and name,
        /// client id, holder names and flags from CDMAST, DPMAST, COLIST and CLLIST. An accepted
        /// earlier request removes its own depository accounts from the result.
        /// </summary>
        private DataTable getDPDetailsDataTable(string cSubcd, string oldclosureId, string oldclosureStatus)
        {
            // USE switches the connection to the session database first, so the unqualified
            // CDMAST, DPMAST and CLLIST names resolve there. DPMAST.DPID<>'' also drops accounts
            // with no DPMAST match, because the LEFT JOIN then gives NULL, and NULL<>'' is not
            // true.
            string cSQL =
            @"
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

            // Filled by the adapter. An empty table disables the Depository choice in Page_Load.
            DataTable dtDpDetails = new DataTable();
            using (SqlCommand command = new SqlCommand())
            {
                // The client code always comes from the session, and a null value is sent as an
                // empty string.
                command.Parameters.AddWithValue("@subcd", ssApp.oApp.SessionVars.Subcd ?? string.Empty);

                //status = 2 N - Rejected Older rejected DP records will be fetched  OR Closure not done at all earlier
                if (!string.IsNullOrEmpty(oldclosureId) && oldclosureStatus=="2")
                {
                    cSQL += " AND CDMAST.CLIENTID NOT IN (select CLIENTID from " + ssFunctions.GetDbTableName("REKYC_CLOSUREDET") + " where closureId=@oldclosureId and type='Depository') ";
                    command.Parameters.AddWithValue("@oldclosureId", oldclosureId);
                }

                command.CommandText = cSQL;
                // Runs on the shared application connection. SqlDataAdapter.Fill opens a closed
                // connection and closes it again afterwards, but leaves an open one open.
                command.Connection = ssConnApp.oApp.oDbEngine.oConnection;
                SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(command);
                sqlDataAdapter.Fill(dtDpDetails);
            }
            return dtDpDetails;
        }

        /// <summary>
        /// Fills the trading fields and builds the depository list items and cards from the rows of
        /// getDPDetailsDataTable. Later postbacks read chblDepositories and the posted card inputs,
        /// so the item values and input names made here must match what saveCloserRequest and
        /// replaceVariablesInHtmlTemplate look up.
        /// </summary>
        private void populateData(DataTable dtDpDetails)
        {
            if (chblAccountType.Items.FindByValue(typeTrading).Selected) 
            {
                // The UCC shown is the session UserName, and the client name comes from DLMAST for
                // the same Subcd.
                tradingucc.Value = ssApp.oApp.SessionVars.UserName;
                tradingname.Value = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(
                    ssFunctions.GetDbTableName("DLMAST"), "DESCR", "SUBCD = @subcd ",
                    new Dictionary<string, object> { { "@subcd", ssApp.oApp.SessionVars.Subcd } });

                // The item label becomes 'Trading account - NAME [UCC]'.
                chblAccountType.Items.FindByValue(typeTrading).Text = "Trading account - " + tradingname.Value + " [" + tradingucc.Value + "]";
                //Netamt = SUM(AMTDR) - SUM(AMTCR) FROM LEDGER  (AMTDR - AMTCR)
                //Acc code 62 for Equity UCC, Get value for the latest date and all previous dates
                string cTradingBalance = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(
                   @"SELECT sum(ISNULL(Amtdr, 0) - ISNULL(Amtcr, 0)) as NetAmt " +
                                                    @"from " + ssFunctions.GetDbTableName("V_BALANCES") +
                                                    @" where accd in ('62') AND subcode = @subcd",
                                                    new Dictionary<string, object> { { "@subcd", ssApp.oApp.SessionVars.Subcd } });

                // The sign becomes a suffix. 1500.50 gives '1500.50 Dr', -200 gives '200 Cr', and
                // 0 gives '0 Dr'. An empty result shows '00'.
                tradingLedgerbalance.Value = string.IsNullOrEmpty(cTradingBalance) ? "00" : Convert.ToDecimal(cTradingBalance) >= 0 ?
                    $"{Convert.ToDecimal(cTradingBalance)} Dr" : $"{Math.Abs(Convert.ToDecimal(cTradingBalance))} Cr";
            }

            if (chblAccountType.Items.FindByValue(typeDepository).Selected) 
            {
                // Each open account becomes a checked item whose value is 'DPID#CLIENTID', for
                // example 'IN300123#10234567'. The same value is also rendered as a data-value
                // attribute.
                foreach (DataRow datarow in dtDpDetails.Rows)
                {
                    ListItem oListItem = new ListItem($"DPId: {datarow["DPID"]} ClientId: {datarow["CLIENTID"]}",
                        $"{datarow["DPID"]}#{datarow["CLIENTID"]}", true);

                    oListItem.Selected = true;
                    oListItem.Attributes.Add("data-value", oListItem.Value);
                    chblDepositories.Items.Add(oListItem);
                }

                
            }

            // Builds one card per list item. When Depository is not selected the list is empty, so
            // no cards are built. The loop leaves the method at the first unselected item.
            foreach (ListItem oListItem in chblDepositories.Items)
            {
                if (!chblAccountType.Items.FindByValue(typeDepository).Selected) oListItem.Selected = false;
                if (!oListItem.Selected) return;

                // Splits the item value back into its parts. The DPID comes first even though the
                // array name lists the client id first.
                string[] clientIdDpIdSplits = oListItem.Value.ToString().Split('#');
                string cDPID = clientIdDpIdSplits[0]; string cCLIENTID = clientIdDpIdSplits[1];

                // Picks this account's row from the table already loaded. DataTable.Select takes a
                // filter expression, and CopyToDataTable throws when nothing matches.
                DataTable dtDpDetailsOfClientId = dtDpDetails.Select("DPID = '" + cDPID + "' AND CLIENTID = '" + cCLIENTID + "'")
                                                .CopyToDataTable();
                // Finds the company code of this DP among colist rows for the two depository
                // systems listed. That code drives the holdings query below.
                string cDPDBName = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("colist"), "co",
                                            "dpid = @cDPID AND [SYSTEM] in ('NSDL', 'CDSL')", new Dictionary<string, object> { { "@cDPID", cDPID } });
                

                //Fetch Holding Details
                string cHoldingsSQL = @"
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
			                            JOIN " + ssFunctions.GetDbTableName("ISINLIST") +
                                            @" ON  HOLD.ISINCD = ISINLIST.ISINCD

			                            WHERE HOLD.co = @co and HOLD.holddate=@HoldForDate and benacnum=@cCLIENTID";

                // The query takes the latest HOLD date on or before today for the company code.
                // For each depository company it finds the last price date on or before that day,
                // and values each holding as balance times that day's rate. A holding with no
                // price row gets a NULL value. FreeBal is balance less ERM, lock-in and pledged
                // balances, for example 100 - 0 - 10 - 20 = 70.
                DataTable dtHoldings = new DataTable();
                using (SqlCommand command = new SqlCommand(cHoldingsSQL, ssConnApp.oApp.oDbEngine.oConnection))
                {
                    command.Parameters.AddWithValue("@cCLIENTID", cCLIENTID);
                    command.Parameters.AddWithValue("@co", cDPDBName ?? string.Empty);
                    SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(command);
                    sqlDataAdapter.Fill(dtHoldings);
                }

                // Without holdings the card gets only the 'not available' text, with no holdings
                // table and no target-account inputs.
                string cHoldingHTML = string.Empty;
                string divHoldingHTML = " <p>Holding not available...</p> ";
                decimal nTotalHoldingValue = 0;

                if (dtHoldings.Rows.Count > 0)
                {
                    cHoldingHTML =
                      $@"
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

                    // One table row per holding. Values are written into the HTML as the database
                    // returns them.
                    foreach (DataRow dataRow in dtHoldings.Rows)
                    {
                    cHoldingHTML += $@"      <tr>
                                                            <td>{dataRow["HOLDDATE"]}</td>
                                                            <td>{dataRow["ISINCD"]}</td>
                                                            <td>{dataRow["COMPNAME"]}</td>
                                                            <td>{dataRow["HOLDQTY"]}</td>
                                                            <td>{dataRow["PLDGBAL"]}</td>
                                                            <td>{dataRow["LOCINBAL"]}</td>
                                                            <td>{dataRow["FreeBal"]}</td>
                                                            <td>{dataRow["CLOSERATE"]}</td>
                                                            <td>{dataRow["CloseDt"]}</td>
                                                            <td>{dataRow["holdingvalue"]}</td>
                                                        </tr>";

                        // Holdings with a NULL value show an empty cell and are left out of the
                        // total. For example, 1200.5, NULL and 300 give 1500.5.
                        if (!string.IsNullOrEmpty(Convert.ToString(dataRow["holdingvalue"])))
                        {
                        nTotalHoldingValue = nTotalHoldingValue + Convert.ToDecimal(dataRow["holdingvalue"]);
                        }
                    }

                    // The total goes into a hidden input named hdntotalholdingvalue plus DPID plus
                    // CLIENTID. replaceVariablesInHtmlTemplate reads it back from the posted form
                    // as TotalHoldings.
                    cHoldingHTML +=$@" </tbody>
                                                      </table>
                                                     <input type='hidden' id='hdntotalholdingvalue{cDPID + cCLIENTID}' name='hdntotalholdingvalue{cDPID + cCLIENTID}' value='{nTotalHoldingValue}'>
                                                </div>
                                                <br/>
                                                ";
                    // The target DPID input, the target client id input and the target master
                    // upload use the same DPID+CLIENTID suffix. saveCloserRequest and the PDF
                    // builder find them in Request.Form and Request.Files by these names. The
                    // oninput script cuts typed text to maxlength, since browsers ignore maxlength
                    // on number inputs.
                    divHoldingHTML = $"<input type='text' name='txtdpTargetDPID{cDPID + cCLIENTID}' id='txtdpTargetDPID{cDPID + cCLIENTID}' runat='server' value='' placeholder='Enter DPID' maxlength='8' oninput='javascript: if (this.value.length > this.maxLength) this.value = this.value.slice(0, this.maxLength);'/>\r\n" +
                                            $"<input type='number' name='txtTargetClientId{cDPID + cCLIENTID}' id='txtTargetClientId{cDPID + cCLIENTID}' runat='server' value='' placeholder='Enter ClientId' maxlength='8' oninput='javascript: if (this.value.length > this.maxLength) this.value = this.value.slice(0, this.maxLength);'/>\r\n" +
                                            $"<label for='targetDPmasterFile{cDPID + cCLIENTID}'>Upload client master mapped and signed by target DP:</label>\r\n" +
                                            $"<span style='color:red; font-size:9px'>*Select file in JPG, PNG format</span>\r\n" +
                                            $"<input type='file' id='targetDPmasterFile{cDPID + cCLIENTID}' name='targetDPmasterFile{cDPID + cCLIENTID}' accept='.jpg,.png'>\r\n" +
                                            $"";
                }
                
                // Every card input shares the DPID+CLIENTID suffix, for example
                // txtdepositoryFirstHolder followed by 'IN300123' and '10234567'. The holder
                // names, signature upload and closure reason are read back later by these exact
                // names, so a rename on one side breaks the other. Values come from the first
                // matching row of the account.
                cDpDetailsHtml += $@"<div id='divDepository{cDPID + cCLIENTID}'>
                                        <hr style='height:1px;background-color:black'>
                                        <div class='row'>
                                            <div class='form-group col-md-6'>
                                                <label for='txtdepositoryDPID{cDPID + cCLIENTID}' class='control-label col-sm-2'>DPID:</label>
                                                <div class='col-sm-10'>
                                                    <input type='text' class='form-control' name='txtdepositoryDPID{cDPID + cCLIENTID}' readonly='readonly' value='{dtDpDetailsOfClientId.Rows[0]["DPID"]}' placeholder='DPID'/>
                                                </div>
                                            </div>
                                            <div class='form-group col-md-6'>
                                                <label for='txtdepositoryClientId{cDPID + cCLIENTID}' class='control-label col-sm-2'>ClientId:</label>
                                                <div class='col-sm-10'>
                                                    <input type='text' class='form-control' name='txtdepositoryClientId{cDPID + cCLIENTID}' readonly='readonly' value='{dtDpDetailsOfClientId.Rows[0]["CLIENTID"]}' placeholder='ClientId'/>
                                                </div>
                                            </div>
                                        </div>
                                        <div class='row'>
                                            <div class='col-md-6'>
                                                <div class='form-group'>
                                                    <label for='txtdepositoryFirstHolder{cDPID + cCLIENTID}' class='control-label col-sm-2'>First Holder:</label>
                                                    <div class='col-sm-10'>
                                                        <input type='text' class='form-control' name='txtdepositoryFirstHolder{cDPID + cCLIENTID}' readonly='readonly' value='{dtDpDetailsOfClientId.Rows[0]["BEN1HOLDER"]}' placeholder='First Holder'/>
                                                    </div>
                                                </div>
                                                <div class='form-group'>
                                                    <label for='txtdepositorySecondHolder{cDPID + cCLIENTID}' class='control-label col-sm-2'>Second Holder:</label>
                                                    <div class='col-sm-10'>
                                                        <input type='text' class='form-control' name='txtdepositorySecondHolder{cDPID + cCLIENTID}' readonly='readonly' value='{dtDpDetailsOfClientId.Rows[0]["BEN2HOLDER"]}' placeholder='NA'/>
                                                    </div>
                                                </div>
                                                <div class='form-group'>
                                                    <label for='txtdepositoryThirdHolder{cDPID + cCLIENTID}' class='control-label col-sm-2'>Third Holder:</label>
                                                    <div class='col-sm-10'>
                                                        <input type='text' class='form-control' name='txtdepositoryThirdHolder{cDPID + cCLIENTID}' readonly='readonly' value='{dtDpDetailsOfClientId.Rows[0]["BEN3HOLDER"]}' placeholder='NA'/>
                                                    </div>
                                                </div>
                                                <div class='form-group' style='margin-left:10px'>
                                                    <label for='DPClientSignatureimage{cDPID + cCLIENTID}'>Upload client Signature:</label>
                                                    <span style='color:red; font-size:9px'>*Select file in JPG, PNG format</span>
                                                    <input type='file' id='DPClientSignatureimage{cDPID + cCLIENTID}' name='DPClientSignatureimage{cDPID + cCLIENTID}' accept='.jpg,.png'>
                                                </div>
                                            </div>
                                            <div class='col-md-6'>
                                                <h3 class='fs-title'>Target Account</h3>
                                                {divHoldingHTML}
                                            </div>
                                        </div>
                                        {cHoldingHTML}
                                        <textarea class='form-control' required='required' rows='3' name='depositoryClosureReason{cDPID + cCLIENTID}' id='depositoryClosureReason{cDPID + cCLIENTID}' runat='server' placeholder='Reason for Closure'></textarea>
                                    </div>
                                    ";
            }
        }

        /// <summary>
        /// Step '1' needs all three location values. It then saves the request, generates the PDF,
        /// rebuilds the terms and finally runs the client function showFinal. Step '2' serves the
        /// stored PDF.
        /// </summary>
        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            if (hdnBtnSubmiClicked.Value == "1")
            {
                if (string.IsNullOrEmpty(hdnLatitude.Value) || string.IsNullOrEmpty(hdnLongitude.Value) || string.IsNullOrEmpty(hdnTimestamp.Value))
                {
                    showErrorMsg("Error: Location permission denied! Please allow location permission to access your current location."); return;
                }
                // An empty id means the save failed at some point, because saveCloserRequest
                // catches every exception and returns an empty string.
                string closureId = saveCloserRequest();

                if (string.IsNullOrEmpty(closureId))
                {
                    showErrorMsg("Error: Unable to save closure request! Please try again."); return;
                }
                // When conversion succeeds, generatePDF stores the closure id and PDF path in
                // session, and the download and OTP steps read them from there.
                generatePDF(closureId);
                // The terms are rebuilt here because the field is empty on every postback.
                AddtermsandconditionsHTML();
                ScriptManager.RegisterStartupScript(Page, this.GetType(), "Message", "showFinal();", true);
            }
            else if (hdnBtnSubmiClicked.Value == "2")
            {
                // Step '2' streams the file at Session['Pdfpath'] as an attachment named
                // preview.pdf. Response.End then stops the rest of the page lifecycle.
                Response.Clear();
                Response.ContentType = "application/octet-stream";
                Response.AddHeader("Content-Disposition", "attachment; filename=\"preview.pdf\"");
                Response.WriteFile(CommonFunctions.getSessionToString(Session["Pdfpath"], false));
                Response.End();
            }
        }

        /// <summary>
        /// Saves one REKYC_CLOSURE header with status 0 and one REKYC_CLOSUREDET row per chosen
        /// account, then returns the new closureId. Any exception along the way gives an empty
        /// string. Earlier status 0 drafts of the same client are deleted first, so a client has at
        /// most one draft at a time.
        /// </summary>
        private string saveCloserRequest()
        {
            string closureId = "";
            // The same server timestamp is written to the new row and then used to find it again,
            // so the id lookup depends on subcd plus date being unique.
            string dateTime = ssFunctions.GetServerDateTime(false);
            try
            {
                string cDeleteSQLCondition = ssFunctions.GetDbTableName("REKYC_CLOSURE") + " WHERE subcd = '" + ssApp.oApp.SessionVars.Subcd + "' AND status IN (0) ";

                // Detail rows are deleted first, because their closureId sub-query needs the
                // header rows to still exist.
                ssApp.oApp.SessionVars.oDbEngine.ExecuteSql("DELETE FROM " + ssFunctions.GetDbTableName("REKYC_CLOSUREDET") + @" WHERE closureId IN (SELECT closureId FROM " + cDeleteSQLCondition + " )");
                ssApp.oApp.SessionVars.oDbEngine.ExecuteSql("DELETE FROM " + cDeleteSQLCondition);

                ssDataFilter oDataFilter = new ssDataFilter();
                oDataFilter.TableName = "REKYC_CLOSURE";
                // 1=2 matches no rows, which gives an empty table with the REKYC_CLOSURE columns
                // for the new row to be added to.
                oDataFilter.AddWhere("1=2");
                ssDataTable krafiledata = oDataFilter.getDataTable(true);

                krafiledata.ssAppendBlank();
                krafiledata.ssReplace("date", dateTime);
                krafiledata.ssReplace("subcd", ssApp.oApp.SessionVars.Subcd);
                // The status stays 0 until the request is completed elsewhere. Page_Load only
                // treats statuses 1 and 2 as blocking or accepted.
                krafiledata.ssReplace("status", 0);//status = 0 newly entered i.e Created but not Completed Released printed pdf downloaded or pushed to eSign

                krafiledata.ssReplace("Latitude", hdnLatitude.Value);
                krafiledata.ssReplace("Longitude", hdnLongitude.Value);
                krafiledata.ssReplace("Timestamp", hdnTimestamp.Value);

                krafiledata.ssUpdate();

                // Reads back the id created for the row by matching client and timestamp.
                closureId = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("REKYC_CLOSURE"), "closureId", 
                    "subcd = @subcd AND  date = @date",
                    new Dictionary<string, object> { { "@subcd", ssApp.oApp.SessionVars.Subcd }, { "@date", dateTime } });

                // A trading detail gets only closureId, type and an empty reason.
                if (chblAccountType.Items.FindByValue(typeTrading).Selected) insertToCLOSUREDET(closureId, typeTrading);

                if (chblAccountType.Items.FindByValue(typeDepository).Selected) {

                    // Each checked depository item adds its own detail row. The target account,
                    // reason and target master file come from the posted form under the card's
                    // suffixed names.
                    foreach (ListItem oListItem in chblDepositories.Items)
                    {
                        if (oListItem.Selected)
                        {
                            string[] clientIdDpIdSplits = oListItem.Value.ToString().Split('#');
                            string cDPID = clientIdDpIdSplits[0]; string cCLIENTID = clientIdDpIdSplits[1];

                            string cDepositoryTargetDPID = Request.Form["txtdpTargetDPID" + cDPID + cCLIENTID];
                            string cDepositoryTargetClientId = Request.Form["txtTargetClientId" + cDPID + cCLIENTID];
                            string cDepositoryReason = Request.Form["depositoryClosureReason" + cDPID + cCLIENTID];

                            // The uploaded target master file is stored as name and content text.
                            // A missing name or content is saved as an empty string.
                            NameValueCollection httpPostedFileInfo = CommonFunctions.getHttpPostedFileInfo(Request.Files["targetDPmasterFile" + cDPID + cCLIENTID]);
                            string attachedFileName = setEmptyDefaultValue(httpPostedFileInfo["fileName"], string.Empty);
                            string attachedFileContent = setEmptyDefaultValue(httpPostedFileInfo["fileContentEncodingDefault"], string.Empty);

                            insertToCLOSUREDET(closureId, typeDepository, cDepositoryReason, cDPID, cCLIENTID, cDepositoryTargetDPID, cDepositoryTargetClientId, attachedFileName, attachedFileContent);
                        }
                    }
                }
            }
            catch (Exception)
            {
                closureId = string.Empty;
            }
            return closureId;
        }

        /// <summary>
        /// Adds one REKYC_CLOSUREDET row through an empty 1=2 table. The dpid, client id, target
        /// and attachment columns are written only for non-Trading types, so a Trading row leaves
        /// them unset.
        /// </summary>
        private void insertToCLOSUREDET(string closureId, string type = "Trading", string reason = "", string dpid = "", string clientid = "", 
            string targetDpid = "", string targetClientid = "", string attachedFileName = "", string attachedFileContent = "")
        {
            ssDataFilter oFilter = new ssDataFilter();
            oFilter.TableName = "REKYC_CLOSUREDET";
            oFilter.AddWhere("1=2");
            ssDataTable mfkrafiledata = oFilter.getDataTable(true);

            mfkrafiledata.ssAppendBlank();
            mfkrafiledata.ssReplace("closureId", closureId);
            mfkrafiledata.ssReplace("type", type);
            mfkrafiledata.ssReplace("reason", reason);
            if (type != typeTrading)
            {
                mfkrafiledata.ssReplace("dpid", dpid);
                mfkrafiledata.ssReplace("clientid", clientid);
                mfkrafiledata.ssReplace("targetDpid", targetDpid);
                mfkrafiledata.ssReplace("targetClientid", targetClientid);
                mfkrafiledata.ssReplace("attachedFileName", attachedFileName);
                mfkrafiledata.ssReplace("attachedFileContent", attachedFileContent);
            }            
            mfkrafiledata.ssUpdate();
        }

        /// <summary>
        /// Returns the default when the value is null or empty. Whitespace is returned as is, so
        /// callers trim first where that matters.
        /// </summary>
        private string setEmptyDefaultValue(string cValue, string defaultValue = "NA")
        {
            if (!string.IsNullOrEmpty(cValue)) return cValue;
            return defaultValue;
        }


        /// <summary>
        /// Builds the whole closure form HTML from message templates: the main form, an optional
        /// trading part and one part per checked depository account, each tagged with the closure
        /// id. It reads posted form values and uploads, so it only works during the submit postback
        /// that sent them.
        /// </summary>
        private string replaceVariablesInHtmlTemplate(string baseFolderPath, string closureId)
        {
            string templatesFolderPath = CommonFunctions.getFolder(baseFolderPath + @"\ReKYC\Closure\Templates");

            string templateString = eKYCfunctions.replaceTemplateVar(eKYCfunctions.replaceHTMLTemplateHEADBODY(eKYCfunctions.getMsgTemplate("CLOSURE_MAIN_FORM")), "requestId", closureId);
            // Both replacements point the placeholder logo image at logo.png in the eKYC templates
            // folder; the first handles the upper-case CENTER form. The greedy .+ runs up to the
            // last 'your_logo_large.png' on the same line.
            templateString = Regex.Replace(templateString, "<CENTER><IMG src=\".+your_logo_large.png\"> </CENTER>", "<CENTER><IMG src=\"" + 
                CommonFunctions.getFolder(baseFolderPath + @"\eKYC\Templates") + "\\logo.png\"> </CENTER>");
            templateString = Regex.Replace(templateString, "<img src=\".+your_logo_large.png\">", "<img src=\"" + 
                CommonFunctions.getFolder(baseFolderPath + @"\eKYC\Templates") + "\\logo.png\">");
            // These parts start empty, so an unselected type puts nothing in its template tag.
            string templatesTradingAccountPart = "";
            string templateDepositoryAccountPart = "";            
            string templateClosureRequestedFor = "";
            string templateClosedDPIDClientID = "";

            //Trading Account
            if (chblAccountType.Items.FindByValue(typeTrading).Selected)
            {
                templatesTradingAccountPart = eKYCfunctions.replaceTemplateVar(eKYCfunctions.replaceHTMLTemplateHEADBODY(eKYCfunctions.getMsgTemplate("CLOSURE_TR_FORM")), "requestId", closureId);
                // Text values are HTML-encoded before they go into the template.
                templatesTradingAccountPart = eKYCfunctions.replaceTemplateVar(templatesTradingAccountPart, "UCC", HttpUtility.HtmlEncode(tradingucc.Value));
                templatesTradingAccountPart = eKYCfunctions.replaceTemplateVar(templatesTradingAccountPart, "Name", HttpUtility.HtmlEncode(tradingname.Value));
                templatesTradingAccountPart = eKYCfunctions.replaceTemplateVar(templatesTradingAccountPart, "LedgerBalance", HttpUtility.HtmlEncode(tradingLedgerbalance.Value));
                // The trading reason comes from the posted text area. A blank reason prints as
                // 'NA'.
                templatesTradingAccountPart = eKYCfunctions.replaceTemplateVar(templatesTradingAccountPart, "ClosureReason", 
                    setEmptyDefaultValue(tradingClosureReason.InnerHtml.Trim(), "NA"));

                // Each requested account adds a tick line to the ClosureRequestedFor summary.
                templateClosureRequestedFor += @"<p><span style=""font-size:11pt""><span style=""font-family:Arial""><span style=""color:#000000"">&#10003; Trading Account&nbsp;</span></span></span></p>";
                
            }

            //Depository Account
            if (chblAccountType.Items.FindByValue(typeDepository).Selected)
            {
                // Counts only checked accounts, so the numbers run 1, 2 and so on even when items
                // are skipped.
                var nDepositoryTotalCount = 0;
                foreach (ListItem oListItem in chblDepositories.Items)
                {
                     // A fresh copy of the depository template is loaded for every item, checked
                     // or not. Only checked items use it.
                     string templateString2 = eKYCfunctions.replaceTemplateVar(eKYCfunctions.replaceHTMLTemplateHEADBODY(eKYCfunctions.getMsgTemplate("CLOSURE_DP_FORM")), "requestId", closureId); 
                
                    if (oListItem.Selected)
                    {
                        string[] clientIdDpIdSplits = oListItem.Value.ToString().Split('#');
                        string cDPID = clientIdDpIdSplits[0]; string cCLIENTID = clientIdDpIdSplits[1];

                        // Holder names are read back from the read-only card inputs in the posted
                        // form, not from the database.
                        string cDepositoryFirstHolder = Request.Form["txtdepositoryFirstHolder" + cDPID + cCLIENTID];
                        string cDepositorySecondHolder = Request.Form["txtdepositorySecondHolder" + cDPID + cCLIENTID];
                        string cDepositoryThirdHolder = Request.Form["txtdepositoryThirdHolder" + cDPID + cCLIENTID];

                        string cDepositoryTargetDPID = Request.Form["txtdpTargetDPID" + cDPID + cCLIENTID];
                        string cDepositoryTargetClientId = Request.Form["txtTargetClientId" + cDPID + cCLIENTID];
                        string cDepositoryReason = Request.Form["depositoryClosureReason" + cDPID + cCLIENTID];

                        string cDepositoryAccountTotalHoldingValue = Request.Form["hdntotalholdingvalue" + cDPID + cCLIENTID];
                        templateClosedDPIDClientID += cDPID + cCLIENTID;
                        if (chblDepositories.Items[chblDepositories.Items.Count - 1].Value != oListItem.Value) templateClosedDPIDClientID += ", ";

                        templateClosureRequestedFor += @"<p><span style=""font-size:11pt""><span style=""font-family:Arial""><span style=""color:#000000"">&#10003; Depository Account: DPID: "
                            + cDPID + @" , ClientId: " + cCLIENTID + @"</span></span></span></p>";

                        nDepositoryTotalCount++;

                        templateString2 = eKYCfunctions.replaceTemplateVar(templateString2, "DepositoryAccountNo", Convert.ToString(nDepositoryTotalCount));
                        templateString2 = eKYCfunctions.replaceTemplateVar(templateString2, "DPID", cDPID);
                        templateString2 = eKYCfunctions.replaceTemplateVar(templateString2, "ClientId", cCLIENTID);
                        templateString2 = eKYCfunctions.replaceTemplateVar(templateString2, "FirstHolder", HttpUtility.HtmlEncode(cDepositoryFirstHolder));
                        // The second and third holders may be blank. Trimmed empty values become
                        // 'NA'.
                        templateString2 = eKYCfunctions.replaceTemplateVar(templateString2, "SecondHolder", HttpUtility.HtmlEncode(setEmptyDefaultValue(cDepositorySecondHolder.Trim(), "NA")));
                        templateString2 = eKYCfunctions.replaceTemplateVar(templateString2, "ThirdHolder", HttpUtility.HtmlEncode(setEmptyDefaultValue(cDepositoryThirdHolder.Trim(), "NA")));


                        string cDepositoryLedgerBalance = "";
                        //ACCD based on DPID will have 63 & 64   IN* = 63 ELSE 64
                        string cAccd = "64";
                        // A DPID starting with 'IN' uses account code 63 and any other uses 64.
                        // For example, 'IN300123' gives 63 and '12081600' gives 64.
                        if (cDPID.StartsWith("IN")) cAccd = "63";

                        // This ledger sum is keyed by the client id instead of Subcd, and is
                        // printed as returned without the Dr or Cr formatting used for trading.
                        cDepositoryLedgerBalance = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized("SELECT sum(ISNULL(Amtdr, 0) - ISNULL(Amtcr, 0)) as NetAmt " +
                                                            @"from " + ssFunctions.GetDbTableName("V_BALANCES") +
                                                            @" where accd in (@accd) AND subcode = @cCLIENTID", new Dictionary<string, object> { { "@accd", cAccd }, { "@cCLIENTID", cCLIENTID } });
                        templateString2 = eKYCfunctions.replaceTemplateVar(templateString2, "LedgerBalance", HttpUtility.HtmlEncode(setEmptyDefaultValue(cDepositoryLedgerBalance.Trim(), "NA")));
                        // TotalHoldings comes from the hidden input written in populateData. An
                        // account with no holdings has no such input, so it shows 'NA'.
                        templateString2 = eKYCfunctions.replaceTemplateVar(templateString2, "TotalHoldings", HttpUtility.HtmlEncode(setEmptyDefaultValue(cDepositoryAccountTotalHoldingValue, "NA")));
                        templateString2 = eKYCfunctions.replaceTemplateVar(templateString2, "ClosureReason", HttpUtility.HtmlEncode(setEmptyDefaultValue(cDepositoryReason.Trim(), "NA")));

                        // Target DPID and client id come straight from the posted inputs. Empty or
                        // missing values print as 'NA'.
                        templateString2 = eKYCfunctions.replaceTemplateVar(templateString2, "TargetDPID", HttpUtility.HtmlEncode(setEmptyDefaultValue(cDepositoryTargetDPID, "NA")));
                        templateString2 = eKYCfunctions.replaceTemplateVar(templateString2, "TargetClientId", HttpUtility.HtmlEncode(setEmptyDefaultValue(cDepositoryTargetClientId, "NA")));


                        //Put T-master file attachment condition only if file is uploaded, otherwise we will put NA  07th Sep 2022
                        if (Request.Files["targetDPmasterFile" + cDPID + cCLIENTID] != null)
                        {
                            // The target master image is read back from the detail row that
                            // saveCloserRequest saved a moment before, matched on closure id,
                            // account and file name.
                            HttpPostedFile httpPostedFile_targetDPmasterFile = Request.Files["targetDPmasterFile" + cDPID + cCLIENTID];
                            string filename_targetDPmasterFile = httpPostedFile_targetDPmasterFile.FileName;
                            string fileExtn_targetDPmasterFile = Path.GetExtension(filename_targetDPmasterFile).Replace(".", "");

                            string targetMasterFile_base64Image = getTargetDPmasterFileFromDatabase(closureId, cDPID, cCLIENTID, filename_targetDPmasterFile);

                            // The image is embedded as a base64 data URI only for jpg or png
                            // extensions, compared without regard to case.
                            if (fileExtn_targetDPmasterFile.ToLower() == "jpg".ToLower() || fileExtn_targetDPmasterFile.ToLower() == "png".ToLower())
                            {
                                templateString2 = eKYCfunctions.replaceTemplateVar(templateString2, "targetDPmasterAttachedImage", "<img style=\"width:100%\" src=\"data:image/" +
                                    fileExtn_targetDPmasterFile + ";base64, " + targetMasterFile_base64Image + "\" />");
                            }
                        }

                        if (Request.Files["DPClientSignatureimage" + cDPID + cCLIENTID] != null)
                        {
                            // The client signature is not stored in the database. Its base64
                            // content is taken straight from the upload and embedded the same way.
                            HttpPostedFile httpPostedDPClientSignatureimage = Request.Files["DPClientSignatureimage" + cDPID + cCLIENTID];
                            string filenameDPClientSignatureimage = httpPostedDPClientSignatureimage.FileName;
                            string fileExtnDPClientSignatureimageimage = Path.GetExtension(filenameDPClientSignatureimage).Replace(".", "");

                            NameValueCollection DPClientSignatureimage = CommonFunctions.getHttpPostedFileInfo(Request.Files["DPClientSignatureimage" + cDPID + cCLIENTID]);
                            string DPClientSignatureimagebase64 = setEmptyDefaultValue(DPClientSignatureimage["fileContentBase64"], "");

                            if (fileExtnDPClientSignatureimageimage.ToLower() == "jpg".ToLower() || fileExtnDPClientSignatureimageimage.ToLower() == "png".ToLower())
                            {
                                templateString2 = eKYCfunctions.replaceTemplateVar(templateString2, "DPClientSignatureAttachedImage", "<img style=\"width:100%\" src=\"data:image/" +
                                    fileExtnDPClientSignatureimageimage + ";base64, " + DPClientSignatureimagebase64 + "\" />");
                            }
                        }


                        // Clears the image tag if nothing filled it, so the tag text does not
                        // reach the PDF.
                        templateString2 = eKYCfunctions.replaceTemplateVar(templateString2, "targetDPmasterAttachedImage", "");  //If file not selected then empty if in template  07 Sep 2022

                        // Depository parts are joined in list order into one block for the main
                        // template.
                        templateDepositoryAccountPart += templateString2;                        
                    }                    
                }
            }

            //Replace Template Vars
            templateString = eKYCfunctions.replaceTemplateVar(templateString, "ClosureRequestedFor", templateClosureRequestedFor);
            // The main template is filled last, after every part has been built.
            templateString = eKYCfunctions.replaceTemplateVar(templateString, "TemplatesTradingAccountPart", templatesTradingAccountPart);
            templateString = eKYCfunctions.replaceTemplateVar(templateString, "TemplateDepositoryAccountPart", templateDepositoryAccountPart);
            // The date field is the server date with any '00:00:00' time part removed.
            templateString = eKYCfunctions.replaceTemplateVar(templateString, "Date", ssFunctions.GetServerDateTime(true).Replace("00:00:00", ""));
            templateString = eKYCfunctions.replaceTemplateVar(templateString, "Latitude", HttpUtility.HtmlEncode(hdnLatitude.Value));
            templateString = eKYCfunctions.replaceTemplateVar(templateString, "Longitude", HttpUtility.HtmlEncode(hdnLongitude.Value));
            templateString = eKYCfunctions.replaceTemplateVar(templateString, "Timestamp", HttpUtility.HtmlEncode(hdnTimestamp.Value));
            return templateString;
        }

        /// <summary>
        /// Returns the attachedFileContent saved for one account of a closure. By default it turns
        /// the text into bytes with Encoding.Default and base64-encodes them. An empty result is
        /// returned unchanged.
        /// </summary>
        private string getTargetDPmasterFileFromDatabase(string closureId, string cDPID, string cCLIENTID, string fileName, bool convertToBase64 = true)
        {
            Dictionary < string, object> dictionary = new Dictionary<string, object>();
            dictionary.Add("@closureId", ssFunctions.getVarcharParam(closureId, -1));
            dictionary.Add("@cDPID", ssFunctions.getVarcharParam(cDPID, -1));
            dictionary.Add("@cCLIENTID", ssFunctions.getVarcharParam(cCLIENTID, -1));
            dictionary.Add("@fileName", ssFunctions.getVarcharParam(fileName, -1));

            string targetMasterFileContent = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(
                ssFunctions.GetDbTableName("REKYC_CLOSUREDET"), "attachedFileContent",
                "closureId = @closureId AND DPID=@cDPID AND CLIENTID=@cCLIENTID AND attachedFileName = @fileName ", dictionary);
            if (!string.IsNullOrEmpty(targetMasterFileContent) & convertToBase64)
            {
                targetMasterFileContent = Convert.ToBase64String(Encoding.Default.GetBytes(targetMasterFileContent));
            }
            return targetMasterFileContent;
        }

        //No use after merging pdf
        private void AddtargetDPmasterAttachedfiles(string generatedPDFpath)
        {
            byte[] bytes = File.ReadAllBytes(generatedPDFpath);
            List<byte[]> files = new List<byte[]>();
            files.Add(bytes);

            
            foreach (ListItem oListItem in chblDepositories.Items)
            {
                if (oListItem.Selected)
                {
                    string[] clientIdDpIdSplits = oListItem.Value.ToString().Split('#');
                    string cDPID = clientIdDpIdSplits[0]; string cCLIENTID = clientIdDpIdSplits[1];

                    //Put T-master file attachment condition only if file is uploaded, otherwise we will put NA  07th Sep 2022
                    if (Request.Files["targetDPmasterFile" + cDPID + cCLIENTID] != null)
                    {
                        HttpPostedFile httpPostedFile_targetDPmasterFile = Request.Files["targetDPmasterFile" + cDPID + cCLIENTID];
                        try
                        {
                            if (httpPostedFile_targetDPmasterFile.ContentLength > 0)
                            {
                                string filename_targetDPmasterFile = httpPostedFile_targetDPmasterFile.FileName;
                                int filelength_targetDPmasterFile = httpPostedFile_targetDPmasterFile.ContentLength;

                                byte[] targetMasterFile_bytes = new byte[filelength_targetDPmasterFile];
                                httpPostedFile_targetDPmasterFile.InputStream.Read(targetMasterFile_bytes, 0, filelength_targetDPmasterFile);
                                var targetMasterFile_fileExtn = Path.GetExtension(filename_targetDPmasterFile).Replace(".", "");

                                files.Add(targetMasterFile_bytes);
                            }
                        }
                        catch (Exception ex)
                        {
                            //Not required to handle as files are optional and we have fail-safe condidition of appropriate null checks 07th Sep 2022
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills the BrokerName tag of the terms template with the trimmed description of company
        /// '01' from the admin database's COLIST.
        /// </summary>
        private void AddtermsandconditionsHTML() {
            termsandconditionsHTML = eKYCfunctions.replaceHTMLTemplateHEADBODY(eKYCfunctions.getMsgTemplate("CLOSURE_TERMS"));
            termsandconditionsHTML = eKYCfunctions.replaceTemplateVar(termsandconditionsHTML, "BrokerName", 
                ssCon.Db().GetSingleField(ssCon.vars().AdminDbName + "..COLIST", "DESCR", "CO='01'").Trim());
        }



        //Generate PDF from templated html string.
        private bool generatePDF(string closureId)
        {
            // BASE_FOLDER from the KYC section of shrdbms_web.ini is the root for templates and
            // output.
            INIFile inif = new INIFile("shrdbms_web.ini");
            string baseFolderPath = inif.Read("KYC", "BASE_FOLDER");

            string templateStringString = replaceVariablesInHtmlTemplate(baseFolderPath, closureId);

            // The HTML and PDF are written to the Closure log folder, which is created on first
            // use.
            string logFilesFolderPath = CommonFunctions.getFolder(baseFolderPath + @"\ReKYC\Closure\log");
            if (!Directory.Exists(logFilesFolderPath)) Directory.CreateDirectory(logFilesFolderPath);
            // The file name is the client name, UserName and server time with the colons removed.
            // Path.GetFileName keeps only the last path segment of the name text.
            string tempfilenamehtmlpath = logFilesFolderPath + "\\" + Path.GetFileName(tradingname.Value) + "_" + ssApp.oApp.SessionVars.UserName + "_" +
                ssFunctions.GetServerDateTime(false).Replace(":", "");

            // The form HTML is written to a .htm file, and the PDF is created beside it under the
            // same base name.
            string tempfilenamehtml = tempfilenamehtmlpath + ".htm";
            File.AppendAllText(tempfilenamehtml, templateStringString);
            string tempfilenamepdf = tempfilenamehtmlpath + ".pdf";

            ssHtmlToPdf oHtmlToPdf = new ssHtmlToPdf();
            oHtmlToPdf.nHtml2PdfConvMethod = 1;
            bool pdfGenerated = oHtmlToPdf.ConvertHtmlToPdf(tempfilenamehtml, tempfilenamepdf);

            // A failed conversion returns false and leaves the session values as they were.
            if (!pdfGenerated) {
                return false;
            }
            else
            {
                // Session['closureId'] and Session['Pdfpath'] link this submit to the later
                // download and OTP steps.
                Session["closureId"] = closureId;
                Session["Pdfpath"] = tempfilenamepdf;
            }
            return true;            
        }

        private bool pdfEsignByNSDL(string cTargetPDFFilepath, string closureId, INIFile inif)
        {
            string basefolderpath = inif.Read("KYC", "BASE_FOLDER");
            string inputPdf = cTargetPDFFilepath;
            string reKYCfolderpath = CommonFunctions.getFolder(basefolderpath + @"\eSignRequiredFiles"); //BASE_FOLDER
            string jarfilepath = reKYCfolderpath + @"\Runnable2_eSign2.1_Single.jar";
            string msg = "";
            string aspId = ssFunctions.GetKeyData("NSDL_ESIGN_ASPID", "", 0).Trim();
            string accountType = "1";
            string URL = Regex.Replace(System.Web.HttpContext.Current.Request.Url.AbsoluteUri, @"accountclosure.aspx.*$", @"success.aspx", RegexOptions.IgnoreCase) + "?qsdata=" +
                eKYCfunctions.getQSdata(cTargetPDFFilepath + "####" + closureId + "####" + Convert.ToString(HttpContext.Current.Session["connectSessionid"]), true);

            string eSignCertFileName = inif.Read("KYC", "NSDL_ESIGN_CERT_FILE");
            string eSignCertFile = reKYCfolderpath + @"\" + eSignCertFileName;//CertFilePath BASE_FOLDER

            string eSignCertpassword = ssFunctions.GetKeyData("NSDL_ESIGN_CERTPWD", "", 0).Trim();

            string tickImagePath = reKYCfolderpath + @"\" + inif.Read("KYC", "CLOSURESIGNATURE_tickImage");
            string xCoordinate = inif.Read("KYC", "CLOSURESIGNATURE_XCOORDINATE");
            string yCoordinate = inif.Read("KYC", "CLOSURESIGNATURE_YCOORDINATE");
            int width = Convert.ToInt32(inif.Read("KYC", "CLOSURESIGNATURE_WIDTH"));
            int height = Convert.ToInt32(inif.Read("KYC", "CLOSURESIGNATURE_HEIGHT"));
            int eSignHeight = 15;
            string eSignCertAlias = ssFunctions.GetKeyData("NSDL_ESIGN_CERTALIAS", "", 0).Trim();

            int totalNoOfPages = CommonFunctions.getNumberOfPdfPages(inputPdf);
            string pageSignNumber_fixed = inif.Read("KYC", "CLOSURESIGNATURE_PAGELOC");
            //And it is not based on pdf page number so setting it here in code fixed
            if (!string.IsNullOrEmpty(pageSignNumber_fixed))
            {
                if (Convert.ToInt32(pageSignNumber_fixed) > 0) totalNoOfPages = Convert.ToInt32(pageSignNumber_fixed);
            }

            string title = tradingname.Value;
            string sample_city = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("DLMAST"), "CITY",
                "SUBCD = @subcd ", new Dictionary<string, object> { { "@subcd", ssApp.oApp.SessionVars.Subcd } });
            string sample_reason = "Account closure in " + ssApp.oApp.SessionVars.oDbEngine.GetSingleField(ssFunctions.GetDbTableName("COLIST"), "DESCR", "CO='01'");

            string responseUrl_LSP = ""; //responseUrl for LSP
            string lspTransactionId = ""; //Transaction ID    UAT->   txnOrderId  Example  ESMF2120181001162349986  ON
            //PRODUCTION->  txnid   Example  15102015014951874  OFF  IMPORTANT NOTE FROM NSDL DOCU:
            //Custom Transaction Id (If Custom transaction Id needs to be passed from LSP to NSDL e-Gov. 
            //Transaction id passed by LSP must be numeric and must have maximum length of 32 characters. 
            //It should be unique for each transaction. Not a Mandatory field)

            int isaddinSignImageFirstpageORlastpage = 1; //if u want to sign in all pages(1 for first page, 2 for 2 page from back i.e, 2nd last pages )
            string jreInfoFolderPath = inif.Read("KYC", "Jrebinfolderpath");// Library file path value
            string pkcs7PDFFlag = "pkcs7pdf";
            try
            {
                PKCS7PDF_Signature.Pkcs7pdfEsign oPkcs7pdfEsign = new PKCS7PDF_Signature.Pkcs7pdfEsign();
                string requestXMLText = oPkcs7pdfEsign.CreateRequestXml(inputPdf, jarfilepath, msg, aspId, accountType,
                    URL, eSignCertFile, eSignCertpassword, tickImagePath, xCoordinate, yCoordinate,
                    eSignHeight, eSignCertAlias, totalNoOfPages, title, sample_city, sample_reason, width, height,
                    responseUrl_LSP, lspTransactionId, pkcs7PDFFlag, jreInfoFolderPath, isaddinSignImageFirstpageORlastpage);

                string folderpath_path = System.IO.Path.GetDirectoryName(inputPdf);
                string filename_path = System.IO.Path.GetFileNameWithoutExtension(inputPdf);
                string esignrequestxml_paths = filename_path + "_eSignRequestXml.txt";
                int waitedSeconds = 0; // the request file missing after 30 seconds fails the reading below
                while (!System.IO.File.Exists(folderpath_path + "\\" + esignrequestxml_paths) && waitedSeconds++ < 30)
                {
                    System.Threading.Thread.Sleep(1000);
                }

                string esignrequestxml_text1 = null;
                using (StreamReader reader = new StreamReader(folderpath_path + "\\" + esignrequestxml_paths))
                {
                    esignrequestxml_text1 = reader.ReadToEnd();
                }

                NameValueCollection paramCollection = new NameValueCollection
                {
                    { "msg", esignrequestxml_text1}
                };

                bool UAT = (inif.Read("KYC", "NSDL_ESIGN_UAT").ToUpper() == "yes".ToUpper());
                var action = "https://esign.egov.proteantech.in/nsdl-esp/authenticate/esign-doc/";
                if (UAT) action = "https://pregw.esign.egov.proteantech.in/nsdl-esp/authenticate/esign-doc/";

                string esignRequest_0 = "<html><head>";
                esignRequest_0 += "</head><body onload='document.forms[0].submit()'>";
                esignRequest_0 += string.Format("<form name='PostForm' method='POST' action='{0}' enctype='multipart/form-data'>", action);
                foreach (string paramKey in paramCollection.Keys)
                {
                    esignRequest_0 += string.Format("<input name='{0}' type='text' value='{1}'>", paramKey, paramCollection[paramKey]);
                }
                esignRequest_0 += "</form></body></html>";

                Response.Clear();
                Response.ContentEncoding = Encoding.GetEncoding("ISO-8859-1");
                Response.HeaderEncoding = Encoding.GetEncoding("ISO-8859-1");
                Response.Charset = "ISO-8859-1";
                Response.Write(esignRequest_0);
                Response.End();

                return true;
            }
            catch (Exception recievedEx)
            {
                recievedEx.Message.ToString();
            }
            return false;
        }

        private string getBaseReKYCTemplatesFolderPath(string templateFile = "")
        {
            INIFile inif = new INIFile("shrdbms_web.ini");
            string baseFolderPath = inif.Read("KYC", "BASE_FOLDER");
            string templatesFolderPath = CommonFunctions.getFolder(baseFolderPath + @"\ReKYC\Closure\Templates");
            if (string.IsNullOrEmpty(templateFile)) return templatesFolderPath;
             return templatesFolderPath + @"\" + templateFile;
        }

        private string getTemplateString(string fileName)
        {            
            return File.ReadAllText(getBaseReKYCTemplatesFolderPath(fileName));
        }

        /// <summary>
        /// Step '1' makes a 6-character OTP, sends it by SMS and email and keeps it base64-encoded
        /// in Session['closureOTP']. Step '2' compares the entered text with it and, on a match,
        /// redirects to pdfEsign.aspx with the closure id and PDF path packed into qsdata.
        /// </summary>
        protected void btnOTP_Click(object sender, EventArgs e)
        {
            if (hdnBtnOTPClicked.Value == "1")
            {
                // Shows the OTP entry panel and hides the loading panel on the server side; a
                // startup script below hides the loading panel again on the client.
                divOTPValidate.Style.Add("display", "block");
                divLoading.Style.Add("display", "none");
                string cOTP = CommonFunctions.GenerateOTP(6);

                // MAILMAST ids are the client code prefixed with 'C'. Email and mobile come back
                // as 'email#mobile', and a missing mobile part becomes empty.
                string[] cUserEmailMobileSplits = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("MAILMAST"), "email+'#'+mobileno",
                    "MAILMAST.id = @id", new Dictionary<string, object> { { "@id", "C" + ssApp.oApp.SessionVars.Subcd } }).Split('#');
                string userEmail = cUserEmailMobileSplits[0].Trim(); string userMobile = cUserEmailMobileSplits.Length > 1 ? cUserEmailMobileSplits[1].Trim() : string.Empty;

                // The broker name, from company '01' in the admin COLIST, is filled into both
                // messages.
                string brokerName = ssCon.Db().GetSingleField(ssCon.vars().cAdminDbName + "..colist", "descr", "co='01'").Trim();

                // The SMS template is loaded with the second flag set, and the email uses the same
                // template name without it. Both get the same five values.
                string cSMSTemplare = eKYCfunctions.getMsgTemplate("CLOSURE_OTP", true);
                cSMSTemplare = eKYCfunctions.replaceTemplateVar(cSMSTemplare, "BrokerName", brokerName);
                cSMSTemplare = eKYCfunctions.replaceTemplateVar(cSMSTemplare, "OTP", cOTP);
                cSMSTemplare = eKYCfunctions.replaceTemplateVar(cSMSTemplare, "Name", ssApp.oApp.SessionVars.UserFullName.ToUpper());
                cSMSTemplare = eKYCfunctions.replaceTemplateVar(cSMSTemplare, "SUBCD", ssApp.oApp.SessionVars.Subcd);
                cSMSTemplare = eKYCfunctions.replaceTemplateVar(cSMSTemplare, "UCC", ssApp.oApp.SessionVars.UserName);

                // The SMS goes out with the DLT id configured for the CLOSURE_OTP template.
                string cDLT_CID = eKYCfunctions.getSMSTemplateDLTCID("CLOSURE_OTP");
                spanOTP.Style.Add("display", "none");
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    spanOTP.Style.Add("display", "block");
                    spanOTP.InnerHtml = "OTP: " + cOTP;
                    userEmail = "developer@contoso.example"; userMobile = "9000000000";
                }
                CommonFunctions.sendInstantSMS(userMobile, cSMSTemplare, cDLT_CID);

                string cEmailMsgTemplate = eKYCfunctions.getMsgTemplate("CLOSURE_OTP");
                cEmailMsgTemplate = eKYCfunctions.replaceTemplateVar(cEmailMsgTemplate, "BrokerName", brokerName);
                cEmailMsgTemplate = eKYCfunctions.replaceTemplateVar(cEmailMsgTemplate, "OTP", cOTP);
                cEmailMsgTemplate = eKYCfunctions.replaceTemplateVar(cEmailMsgTemplate, "Name", ssApp.oApp.SessionVars.UserFullName.ToUpper());
                cEmailMsgTemplate = eKYCfunctions.replaceTemplateVar(cEmailMsgTemplate, "SUBCD", ssApp.oApp.SessionVars.Subcd);
                cEmailMsgTemplate = eKYCfunctions.replaceTemplateVar(cEmailMsgTemplate, "UCC", ssApp.oApp.SessionVars.UserName);

                CommonFunctions.sendInstantEmail("Account closure request", cEmailMsgTemplate, userEmail, "");

                spanMsg.InnerHtml = "OTP successfully sent to your mobile number [" + Regex.Replace(userMobile, @"(^.).+(.$)", "$1********$2") +
                    "] and email id [" + Regex.Replace(userEmail, @"(^..).+(....$)", "$1**********$2") + "].";
                // Base64 only changes the form of the stored text, and step '2' decodes it before
                // comparing.
                Session["closureOTP"] = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(cOTP));
                ScriptManager.RegisterStartupScript(Page, this.GetType(), "Message", "document.getElementById('divLoading').style.display = 'none';", true);
            }
            else if (hdnBtnOTPClicked.Value == "2")
            {
                // A missing session value becomes an empty string. An empty stored OTP is always
                // rejected, even when the entered box is empty too.
                string cOTPSession = string.IsNullOrEmpty(Convert.ToString(Session["closureOTP"])) ? "" :
                Encoding.UTF8.GetString(Convert.FromBase64String(Convert.ToString(Session["closureOTP"])));

                // The comparison is exact, so spaces or a different case make it fail.
                if (txtOTP.Value != cOTPSession || string.IsNullOrEmpty(cOTPSession))
                {
                    ScriptManager.RegisterStartupScript(Page, this.GetType(), "Message", "setErrorMsg('Invalid OTP entered!');", true);
                }
                else
                {
                    // A correct OTP hides the entry panel and shows loading while the redirect is
                    // prepared.
                    divOTPValidate.Style.Add("display", "none"); divLoading.Style.Add("display", "block");

                    // Without a PDF path in session it returns quietly and leaves the loading
                    // panel showing.
                    if (string.IsNullOrEmpty(CommonFunctions.getSessionToString(Session["Pdfpath"], false))) return;
                    // qsdata carries 'CLOSURE####closureId####pdfPath' packed by
                    // eKYCfunctions.getQSdata and URL-encoded. The session values are cleared
                    // before the redirect, so a second correct entry stops at the path check
                    // above.
                    string URL = "pdfEsign.aspx?qsdata=" + HttpUtility.UrlEncode(eKYCfunctions.getQSdata("CLOSURE####" + CommonFunctions.getSessionToString(Session["closureId"], false) + "####" +
                        CommonFunctions.getSessionToString(Session["Pdfpath"], false), true));
                    Session["closureId"] = null; Session["Pdfpath"] = null;
                    Response.Redirect(URL);                    
                }
            }
        }
    }
}
