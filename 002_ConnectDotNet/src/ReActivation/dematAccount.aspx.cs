/*
 * Lays out a reactivation page about the client's demat (depository) accounts, but Page_Load sends
 * the browser straight to ConfirmDetails.aspx, and the continue button does the same. bindData
 * holds the page logic. It reads the session client's open request from REACT_REQUESTS, sends the
 * user back unless the request, the session master table and the inactivity value all qualify, and
 * sets which earlier-step links are visible. It then fills the identity and contact fields from
 * the request and the master table. On the first load it fills the dtDpDetails field through
 * getDPDetailsDataTable before populateData renders one HTML block per account, with its holdings.
 * The requestId field is set from the request row and keys the REACT_DP and REACT_Address lookups.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.UI;
using Connect_DotNet.eKYC;
using garvaNor;


namespace Connect_DotNet.ReActivation
{
    public partial class dematAccount : commonPageClass
    {
        /// <summary>
        /// Set from the request row in bindData; every later per-request query filters on it.
        /// </summary>
        string requestId = "";
        /// <summary>
        /// Filled by getDPDetailsDataTable in bindData before populateData reads it, so that order
        /// must hold.
        /// </summary>
        DataTable dtDpDetails = new DataTable();
        protected void Page_Load(object sender, EventArgs e)
        {
            // Response.Redirect with only a URL ends the current response, so nothing after it
            // runs for this request.
            Response.Redirect("ConfirmDetails.aspx");
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. O'Neil
        /// becomes O''Neil; null becomes an empty string.
        /// </summary>
        private static string sqlEscape(string value)
        {
            return (value ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Builds the page in stages: load the request, check it, set link visibility, fill
        /// personal fields, render the DP accounts on first load, then show an address. Each
        /// redirect ends the response, so the later stages run only when every check passes.
        /// </summary>
        private void bindData()
        {
            // Takes the client's requests whose status is other than 2; only the first returned
            // row is read below.
            ssDataTable dtReq = ssFunctions.getDataTable("REACT_REQUESTS", $"subcd='{sqlEscape(ssApp.oApp.SessionVars.Subcd)}' AND status<>2", "");
            // With no qualifying request there is nothing to continue, so the user goes back to
            // the confirmation page.
            if (dtReq.Rows.Count < 1)
            {
                Response.Redirect("ConfirmDetails.aspx");
            }
            else
            {
                requestId = Convert.ToString(dtReq.Rows[0]["requestId"]);
                string currentStep = Convert.ToString(dtReq.Rows[0]["step"]).Trim();
                string inactiveDuration = Convert.ToString(dtReq.Rows[0]["inactiveDuration"]);
                bool isInfoCorrect = Convert.ToBoolean(dtReq.Rows[0]["isInfoCorrect"]);
                string changes = Convert.ToString(dtReq.Rows[0]["changes"]);
                string fetchDataFrom = Convert.ToString(dtReq.Rows[0]["fetchDataFrom"]).Trim();

                string mobile = Convert.ToString(dtReq.Rows[0]["mobile"]).Trim();
                string email = Convert.ToString(dtReq.Rows[0]["email"]).Trim();

                // All three conditions must hold to stay: a session subcd, the exact text "More
                // than 2 years" as the inactive duration, and a master table in session. The
                // dtMast reads below depend on that last check.
                if (string.IsNullOrEmpty(ssApp.oApp.SessionVars.Subcd) || inactiveDuration != "More than 2 years" || Session["dtMast"] == null)
                {
                    Response.Redirect("ConfirmDetails.aspx");
                }
                else
                {
                    // When the user has confirmed their details, the panel of earlier-step links
                    // stays hidden; otherwise each link is shown or hidden on its own rule.
                    if (isInfoCorrect)
                    {
                        divPreviousSteps.Style.Add("display", "none");
                    }
                    else
                    {
                        divPreviousSteps.Style.Add("display", "block");
                        // Exactly one of the two address links is shown: the manual address link
                        // when data is fetched manually and either the address changed or the
                        // duration is over two years, otherwise the DigiLocker link.
                        if (fetchDataFrom == "Manually" && (changes.Contains("Address") || inactiveDuration == "More than 2 years"))
                        {
                            hlinkAddress.Style.Add("display", "block");
                            hlinkDigiLocker.Style.Add("display", "none");
                        }
                        else
                        {
                            hlinkDigiLocker.Style.Add("display", "block");
                            hlinkAddress.Style.Add("display", "none");
                        }

                        // The income link appears when the change list mentions Income or the
                        // account has been inactive over two years.
                        if (changes.Contains("Income") || inactiveDuration == "More than 2 years")
                            hlinkIncomeProfile.Style.Add("display", "block");
                        else
                            hlinkIncomeProfile.Style.Add("display", "none");

                        // Trading preference, bank and nomination links share one rule: shown only
                        // for more than two years of inactivity.
                        if (inactiveDuration == "More than 2 years")
                        {
                            hlinkTradingPreference.Style.Add("display", "block");
                            hlinkBankDetails.Style.Add("display", "block");
                            hlinkNomination.Style.Add("display", "block");
                        }
                        else
                        {
                            hlinkTradingPreference.Style.Add("display", "none");
                            hlinkBankDetails.Style.Add("display", "none");
                            hlinkNomination.Style.Add("display", "none");
                        }
                    }

                    // The broker name comes from the admin database's colist, looked up by the
                    // fixed company code in the filter.
                    spanBrokerName.InnerHtml = ssCon.Db().GetSingleField(ssCon.vars().cAdminDbName + "..colist", "descr", $"co='{"01"}'");

                    // Only the first row of the session master table is used for every personal
                    // field.
                    DataTable dtMast = Session["dtMast"] as DataTable;
                    string pan = Convert.ToString(dtMast.Rows[0]["PAN_NO"]);
                    string aadhaar = Convert.ToString(dtMast.Rows[0]["UID"]).Trim();
                    // Keeps the last four characters behind eight x's, whatever the length.
                    // "123412341234" becomes "xxxxxxxx1234". A value of four characters or fewer
                    // does not match, because .+ needs at least one character, so it is shown
                    // unchanged.
                    string aadhaarMaskedNo = Regex.Replace(aadhaar, @"^.+(....$)", "xxxxxxxx$1");
                    string holderName = Convert.ToString(dtMast.Rows[0]["DESCR"]).Trim().ToUpper();
                    string dob = Convert.ToString(dtMast.Rows[0]["BIRTH_DATE"]).Trim();

                    // Runs on postbacks too, so the field is always filled before anything reads
                    // it.
                    dtDpDetails = getDPDetailsDataTable();

                    // The redirect check, the DDPI choice and the DP rendering happen only on the
                    // first request, not on postbacks.
                    if (!Page.IsPostBack)
                    {
                        ssDataTable dtDp = ssFunctions.getDataTable("REACT_DP", $"requestId='{sqlEscape(requestId)}'", "");

                        // Passes the stored step, the current URL, and a flag that is true only
                        // when the duration is over two years and DP rows already exist for this
                        // request.
                        ReKYCFunctions.redirectToLastPage(Response, currentStep, Request.RawUrl, (inactiveDuration == "More than 2 years" && dtDp.Rows.Count > 0));

                        // DDPI is read from the request row, but the dropdown is set only when
                        // saved DP rows exist.
                        if (dtDp.Rows.Count > 0)
                            selectDDPI.Value = Convert.ToBoolean(dtReq.Rows[0]["DDPI"]) ? "Yes" : "No";

                        // populateData renders from the dtDpDetails field filled above, not from
                        // the table passed in.
                        populateData(dtDp);
                    }

                    spanPAN.InnerHtml = pan;
                    hFullName.InnerHtml = holderName;
                    spanAadhaar.InnerHtml = aadhaarMaskedNo;
                    // The stored birth date text is parsed with Convert.ToDateTime and shown day
                    // first, e.g. 1990-03-05 becomes 05-03-1990.
                    spanDOB.InnerHtml = Convert.ToDateTime(dob).ToString("dd-MM-yyyy");
                    spanMobile.InnerHtml = mobile;
                    spanEmail.InnerHtml = email;

                    // An address saved for this request takes precedence over the master address.
                    // Either way the parts are joined with ", ", so empty parts leave consecutive
                    // commas.
                    ssDataTable dtAdd = ssFunctions.getDataTable("REACT_Address", $"requestId='{sqlEscape(requestId)}'", "");
                    if (dtAdd.Rows.Count > 0)
                    {
                        spanAddress.InnerHtml = Server.HtmlEncode($"{Convert.ToString(dtAdd.Rows[0]["Add1"])}, {Convert.ToString(dtAdd.Rows[0]["Add2"])}, {Convert.ToString(dtAdd.Rows[0]["Add3"])}, {Convert.ToString(dtAdd.Rows[0]["City"])}, {Convert.ToString(dtAdd.Rows[0]["Pin"])}, {Convert.ToString(dtAdd.Rows[0]["State"])}, {Convert.ToString(dtAdd.Rows[0]["Country"])}");
                    }
                    else
                    {
                        spanAddress.InnerHtml = $"{Convert.ToString(dtMast.Rows[0]["ADD1"])}, {Convert.ToString(dtMast.Rows[0]["ADD2"])}, {Convert.ToString(dtMast.Rows[0]["ADD3"])}, {Convert.ToString(dtMast.Rows[0]["CITY"])}, {Convert.ToString(dtMast.Rows[0]["PIN"])}, {Convert.ToString(dtMast.Rows[0]["STATECD"])}, {Convert.ToString(dtMast.Rows[0]["COUNTRY"])}";
                    }
                }
            }
        }

        /// <summary>
        /// Hands the field filled in bindData to populateDpDetails.
        /// </summary>
        private void populateData(ssDataTable dtREACT_DP)
        {
            populateDpDetails(dtDpDetails);
        }

        /// <summary>
        /// Returns one row per client id linked to the session subcd, joined to its depository
        /// participant and client list details. Rows whose DPID is empty are left out.
        /// </summary>
        private DataTable getDPDetailsDataTable()
        {
            // USE switches to the session's database before the select. ID concatenates the
            // trimmed DPID and CLIENTID, the same pair that suffixes the element ids rendered
            // later.
            string sqlQuery = $@"
                            USE [{ssApp.oApp.SessionVars.cDbName}]  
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
                                CLLIST.BEN3HOLDER,
                                CLLIST.BOSUSPDT,
	                            CLLIST.BENCLOSEDT,
	                            CLLIST.ACTIVEDT,
	                            CLLIST.BENSTAT
                                FROM CDMAST 
                                JOIN DPMAST on CDMAST.DPCODE=DPMAST.DPCODE
                                JOIN CLLIST on CDMAST.CLIENTID=CLLIST.BENACNUM 
                                WHERE CDMAST.SUBCD=@subcd AND DPMAST.DPID<>''";

            var dataAdapter = new SqlDataAdapter(sqlQuery, ssConnApp.oApp.oDbEngine.oConnection);
            // A null subcd is sent as an empty string, which matches only rows whose SUBCD is
            // empty.
            dataAdapter.SelectCommand.Parameters.AddWithValue("@subcd", ssApp.oApp.SessionVars.Subcd ?? "");
            var dataTable = new DataTable();
            // SqlDataAdapter.Fill opens the connection if it is closed and restores its state
            // afterwards.
            dataAdapter.Fill(dataTable);

            return dataTable;
        }

        /// <summary>
        /// Concatenates one HTML block per DP account into a string and puts it in
        /// divDpDetailsHtml. It also decides whether the continue button is shown.
        /// </summary>
        private void populateDpDetails(DataTable dtDpDetails)
        {
            string appendDpDetails = "";
            // Counts only rows whose Closed flag is true; frozen but open accounts are not
            // counted.
            int closedDpAccounts = 0;

            foreach (DataRow dpRow in dtDpDetails.Rows)
            {
                string dpId = Convert.ToString(dpRow["DPID"]).Trim();
                string depositoryName = Convert.ToString(dpRow["DPName"]).Trim();
                string clientId = Convert.ToString(dpRow["CLIENTID"]).Trim();
                string demat_closed = Convert.ToString(dpRow["Closed"]).Trim();
                string demat_bosuspdt = Convert.ToString(dpRow["BOSUSPDT"]).Trim();
                string demat_benclosedt = Convert.ToString(dpRow["BENCLOSEDT"]).Trim();
                string demat_activedate = Convert.ToString(dpRow["ACTIVEDT"]).Trim();
                string demat_benstat = Convert.ToString(dpRow["BENSTAT"]).Trim();
                if (Convert.ToBoolean(demat_closed))
                    closedDpAccounts++;

                // Active means not closed and both the suspension and closure dates render as
                // exactly "01-01-1900 00:00:00". The dates go through Convert.ToString, which uses
                // the current culture, so a date that renders in another format is treated as not
                // active.
                bool isDematActive = !Convert.ToBoolean(demat_closed) && demat_bosuspdt== "01-01-1900 00:00:00" && demat_benclosedt == "01-01-1900 00:00:00";
                // The filter always matches at least the current row, so CopyToDataTable has rows
                // to copy. When several rows share the pair, the markup below uses the first.
                DataTable dpMastTable = dtDpDetails.Select($"DPID = '{dpId}' AND CLIENTID = '{clientId}'").CopyToDataTable();


                // Finds the company code of this DP ID among the NSDL and CDSL systems. The
                // holdings query uses it as @co, and an empty result triggers the master-copy
                // upload field.
                string nsdl_cdsl_Co = ssApp.oApp.SessionVars.oDbEngine.GetSingleField(ssFunctions.GetDbTableName("colist"), "co", $"dpid = '{sqlEscape(dpId)}' AND [SYSTEM] in ('NSDL', 'CDSL')");


                // The query runs in three steps. It picks the latest hold date not after now for
                // @co. It then finds, for each NSDL or CDSL company, the latest price close date
                // not after that hold date. Finally it returns this client's holdings on that hold
                // date, priced on that close date. Style 105 formats dates as dd-mm-yyyy.
                string sqlQueryHoldings = $@"
                                        declare @HoldForDate datetime
                                        select top 1 @HoldForDate = HOLDDATE from {ssFunctions.GetDbTableName("HOLD")} where co= @co and HOLDDATE<=GETDATE() order by HOLDDATE desc

                                        declare @tLastDates TABLE (co Char(2),closedt Datetime)
			                            insert into @tLastDates
			                            select co,lastdate.closedt
				                            from {ssFunctions.GetDbTableName("colist")} 
				                            CROSS APPLY (select top 1 closedt
								                            from {ssFunctions.GetDbTableName("DPPRICE")} dpprice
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
			                            FROM {ssFunctions.GetDbTableName("HOLD")}
                                        JOIN  @tLastDates  as tLastDates ON	HOLD.CO=tLastDates.CO
			                            LEFT JOIN  {ssFunctions.GetDbTableName("DPPRICE")} dpprice ON  HOLD.co=dpprice.co and hold.isincd=dpprice.isincd and Dpprice.closeDt = tLastDates.CloseDt 
			                            JOIN {ssFunctions.GetDbTableName("ISINLIST")} ON  HOLD.ISINCD = ISINLIST.ISINCD

			                            WHERE HOLD.co = @co and HOLD.holddate=@HoldForDate and benacnum=@benacnum";

                SqlDataAdapter dataAdapter = new SqlDataAdapter(sqlQueryHoldings, ssConnApp.oApp.oDbEngine.oConnection);
                dataAdapter.SelectCommand.Parameters.AddWithValue("@co", nsdl_cdsl_Co ?? "");
                dataAdapter.SelectCommand.Parameters.AddWithValue("@benacnum", clientId ?? "");
                DataTable dtHoldings = new DataTable();
                dataAdapter.Fill(dtHoldings);

                string dpHoldingsTable = string.Empty;
                decimal holdingvalue = 0;
                if (dtHoldings.Rows.Count > 0)
                {
                    // The holdings table is built only when holdings exist, so accounts without
                    // holdings render no table and no hidden total.
                    dpHoldingsTable = $@"
                                                  <h3><u>Holding details</u></h3>
                                                  <div class='table-responsive' style='font-size:10px'>  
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
                    foreach (DataRow holdingRow in dtHoldings.Rows)
                    {
                        // Cell values are inserted as they come from the query.
                        dpHoldingsTable += $@"      <tr>
                                                            <td>{holdingRow["HOLDDATE"]}</td>
                                                            <td>{holdingRow["ISINCD"]}</td>
                                                            <td>{holdingRow["COMPNAME"]}</td>
                                                            <td>{holdingRow["HOLDQTY"]}</td>
                                                            <td>{holdingRow["PLDGBAL"]}</td>
                                                            <td>{holdingRow["LOCINBAL"]}</td>
                                                            <td>{holdingRow["FreeBal"]}</td>
                                                            <td>{holdingRow["CLOSERATE"]}</td>
                                                            <td>{holdingRow["CloseDt"]}</td>
                                                            <td>{holdingRow["holdingvalue"]}</td>
                                                        </tr>";
                        // A holding with no price has a null holdingvalue, which Convert.ToString
                        // turns into an empty string, so it is skipped. For example, 2550 + (no
                        // price) + 300 sums to 2850.
                        if (!string.IsNullOrEmpty(Convert.ToString(holdingRow["holdingvalue"])))
                        {
                            holdingvalue += Convert.ToDecimal(holdingRow["holdingvalue"]);
                        }
                    }

                    // The hidden input carries the summed value per account, named with the DPID
                    // and client id pair so several accounts stay distinct.
                    dpHoldingsTable += $@" </tbody>
                                                      </table>
                                                     <input type='hidden' id='hdntotalholdingvalue{dpId + clientId}' name='hdntotalholdingvalue{dpId + clientId}' value='{holdingvalue}'>
                                                </div>
                                                <br/>
                                                ";
                }
                // One background colour marks active accounts and another marks closed or frozen
                // ones.
                string bg = isDematActive ? "#E8F3D6" : "#E5AAA9";
                string dpHeading = "The Demat account is still Active";
                // Closed takes precedence over frozen. An account that is not closed but fails the
                // date check above is labelled frozen.
                if (Convert.ToBoolean(demat_closed))
                    dpHeading = "The Demat account is Closed";
                else if (!isDematActive)
                    dpHeading = "The Demat account is Frozen";
                string dpMasterCopy = "";
                // Only DPs without an NSDL or CDSL company code get the client master upload
                // field, limited to JPG and PNG.
                if (string.IsNullOrEmpty(nsdl_cdsl_Co.Trim())) {
                    dpMasterCopy = $@"<br><div style='padding-left:10px; background-color:#EAF1FB'>
                                            <label for='DPmasterFile{dpId + clientId}'>Upload Client Master copy duly signed or stamped by depository participant:</label>
                                            <span style='color:red; font-size:9px'>*Select file in JPG, PNG format</span>
                                            <input type='file' id='DPmasterFile{dpId + clientId}' name='DPmasterFile{dpId + clientId}' accept='.jpg,.png'>
                                            </div>";
                }
                // Every id and name carries the DPID and client id suffix, so one form can post
                // several accounts without clashing. The DPID, client id and holder names come
                // from the first matching row in dpMastTable.
                appendDpDetails += $@"<div id='divDepository{dpId + clientId}' style='background-color:{bg}'>
                                        <hr style='height:1px;background-color:black'>
                                        <h4 style='padding-left:10px'>{dpHeading}</h4>
                                        <div class='row'>
                                            <div class='form-group col-md-6'>
                                                <label for='txtdepositoryDPID{dpId + clientId}' class='control-label col-sm-2'>DPID:</label>
                                                <div class='col-sm-10'>
                                                    <input type='text' class='form-control' name='txtdepositoryDPID{dpId + clientId}' readonly='readonly' value='{dpMastTable.Rows[0]["DPID"]}' placeholder='DPID'/>
                                                </div>
                                            </div>
                                            <div class='form-group col-md-6'>
                                                <label for='txtdepositoryClientId{dpId + clientId}' class='control-label col-sm-2'>ClientId:</label>
                                                <div class='col-sm-10'>
                                                    <input type='text' class='form-control' name='txtdepositoryClientId{dpId + clientId}' readonly='readonly' value='{dpMastTable.Rows[0]["CLIENTID"]}' placeholder='ClientId'/>
                                                </div>
                                            </div>
                                        </div>
                                        <div class='row'>
                                            <div class='form-group col-md-12'>
                                                <label for='txtdepositoryDPName{dpId + clientId}' class='control-label col-sm-2'>DP Name:</label>
                                                <div class='col-sm-10'>
                                                    <input type='text' class='form-control' name='txtdepositoryDPName{dpId + clientId}' readonly='readonly' value='{depositoryName}' placeholder='DP Name'/>
                                                </div>
                                            </div>
                                        </div>
                                        <div class='row'>
                                            <div class='form-group col-md-12'>
                                                <label for='txtdepositoryFirstHolder{dpId + clientId}' class='control-label col-sm-2'>First Holder:</label>
                                                <div class='col-sm-10'>
                                                    <input type='text' class='form-control' name='txtdepositoryFirstHolder{dpId + clientId}' readonly='readonly' value='{dpMastTable.Rows[0]["BEN1HOLDER"]}' placeholder='First Holder'/>
                                                </div>
                                            </div>
                                        </div>
                                        <div class='row'>
                                            <div class='form-group col-md-12'>
                                                <label for='txtdepositorySecondHolder{dpId + clientId}' class='control-label col-sm-2'>Second Holder:</label>
                                                <div class='col-sm-10'>
                                                    <input type='text' class='form-control' name='txtdepositorySecondHolder{dpId + clientId}' readonly='readonly' value='{dpMastTable.Rows[0]["BEN2HOLDER"]}' placeholder='NA'/>
                                                </div>
                                            </div>
                                        </div>
                                        <div class='row'>
                                            <div class='form-group col-md-12'>
                                                <label for='txtdepositoryThirdHolder{dpId + clientId}' class='control-label col-sm-2'>Third Holder:</label>
                                                <div class='col-sm-10'>
                                                    <input type='text' class='form-control' name='txtdepositoryThirdHolder{dpId + clientId}' readonly='readonly' value='{dpMastTable.Rows[0]["BEN3HOLDER"]}' placeholder='NA'/>
                                                </div>
                                            </div>
                                        </div>
                                        {dpHoldingsTable}
                                        {dpMasterCopy}
                                    </div>
                                    ";
            }

            // The message and hidden button apply only when there is at least one row and every
            // row is closed. With no rows at all the button stays visible.
            if (dtDpDetails.Rows.Count > 0 && closedDpAccounts == dtDpDetails.Rows.Count)
            {
                appendDpDetails += @"<hr style='height:1px;background-color:black'>
                                                    &nbsp;<h2 class='bg-danger'>Sorry, your all Demat Accounts are <b>Frozen/Closed</b>. You cannot initiate account reactivation request from here, to Unfreeze Demat Account please contact HO.</h2>";
                divButton.Style.Add("display", "none");
            }
            else
            {
                divButton.Style.Add("display", "block");
            }

            // Replaces the whole container content on each call, so nothing from an earlier render
            // is kept.
            divDpDetailsHtml.InnerHtml = appendDpDetails;
        }

        /// <summary>
        /// Like Page_Load, the server side of the continue button only returns the user to the
        /// confirmation page.
        /// </summary>
        protected void btnContinueClick_Click(object sender, EventArgs e)
        {
            Response.Redirect("ConfirmDetails.aspx");
        }

    }
}
