/*
 * Runs a two-step pledge request page for a logged-in user. The first load checks the login and
 * the MPIAPI licence, then fills the pledgor and pledgee lists. The "SecDtls" postback reads the
 * pledgor's latest holdings minus today's pending pledges and builds a grid of checkboxes and
 * quantity boxes, keeping the securities table in ViewState. The "Confirm" postback reads that
 * grid and builds the order JSON, the signature input and the hidden auto-submitting form. It
 * saves the order row before the form is written. Every postback after the grid exists must
 * rebuild it in Page_Load so the posted choices can be read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Linq;

namespace Connect_DotNet.NSDL_MPI
{
    public partial class pledgeSetup : commonPageClass
    {
        /// <summary>
        /// Key-type tokens for GetNewMPISerial, which maps each one to its own serial counter key;
        /// the IntReff and OrderId results are also prefixed with the fiscal-year digits.
        /// </summary>
        public const string keyTypeIntReff = "IntReff";
        public const string keyTypeRequestReference = "RequestReference";
        public const string keyTypeOrderId = "OrderId";
        public const string keyTypePledgorReff = "PledgorReff";

        /// <summary>
        /// Hides the base Page_Load with 'new', so the base version is called explicitly first to
        /// keep its setup before this page's checks run.
        /// </summary>
        protected new void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            if (!Page.IsPostBack)
            {
                // Stops the first load when there is no user name; the page then shows only the
                // error and the lists are never filled.
                if (string.IsNullOrEmpty(ssApp.oApp.SessionVars.UserName.Trim()))
                {
                    showErrorMsg("You are trying to make pledge request without login !!! Please Login......");
                    return;
                }

                // The licence check is skipped while a debugger is attached, so local debugging
                // works without the MPIAPI licence.
                if (!garvaNor.ssFunctions.IsLicenseAvailable("MPIAPI") && !System.Diagnostics.Debugger.IsAttached)
                {
                    showErrorMsg("You do not have licence for NSDL MPI API! Please contact Brightline Systems for support!!!");
                    return;
                }
                hNameUCC.InnerHtml = (ssApp.oApp.SessionVars.UserFullName.Trim() + " [" + ssApp.oApp.SessionVars.UserName + "]");
                getPledgorDetails();
                getPledgeeDetails();
            }

            // Rebuilds the securities grid on each postback from the ViewState copy, with the same
            // control IDs. Without this, FindControl in the Confirm branch returns null for every
            // row, so no security counts as selected and the request is refused.
            if (this.IsPostBack && this.ViewState["Securities"] != null)
            {
                CreateDynamicControls((DataTable)this.ViewState["Securities"]);
            }
        }

        /// <summary>
        /// Hides the main form, shows the text in the label and also pops it up as a browser alert.
        /// JavaScriptStringEncode keeps quotes or line breaks in the message from breaking the
        /// script string.
        /// </summary>
        private void showErrorMsg(string cError)
        {
            divMain.Style.Add("display", "none");
            lblmsg.Visible = true;
            lblmsg.Text = cError;

            ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "alertMessage", "alert('" + HttpUtility.JavaScriptStringEncode(lblmsg.Text) + "')", true);
        }

        /// <summary>
        /// Fills the pledgor list with the user's Primary demat accounts. The item value is
        /// "dpid#clientid#dpcode", which both later readers split on '#' and read by position 0, 1
        /// and 2.
        /// </summary>
        private void getPledgorDetails()
        {
            string cSql = "USE [" + ssApp.oApp.SessionVars.cDbName + "] " +
                                " select cdmast.clientid,cdmast.[TYPE] as CDType,cdmast.DPCODE,cdmast.POA_RECVD, " +
                                " (RTRIM(LTRIM(cdmast.clientid)) + ' - ' + RTRIM(LTRIM(dpmast.DESCR)) + ' - ' + RTRIM(LTRIM(dpmast.dpid)) + ' - ' + RTRIM(LTRIM(cdmast.dpcode))) as dpclientDescr, " +
                                " (dpmast.dpid + '#' + cdmast.clientid + '#' + cdmast.dpcode) as dpclientid, dpmast.dpid, dpmast.DESCR as DPDescr,dlmast.* " +
	                            " from dlmast " +
	                            " join cdmast on dlmast.subcd=cdmast.subcd " +
	                            " join dpmast on cdmast.dpcode=dpmast.DPCODE " +
	                            " where dlmast.subcd =@Subcd AND CDMAST.[TYPE]='Primary'";

            DataTable dt = new DataTable();
            // Runs on the shared connection from ssConnApp. The command is disposed here and the
            // adapter fills the table in place.
            using (SqlCommand cmd = new SqlCommand(cSql, ssConnApp.oApp.oDbEngine.oConnection))
            {
                cmd.Parameters.AddWithValue("@Subcd", ssApp.oApp.SessionVars.Subcd);

                SqlDataAdapter adap = new SqlDataAdapter(cmd);
                adap.Fill(dt);
            }

            cboPledgor.DataSource = dt;
            cboPledgor.DataValueField = "dpclientid";
            cboPledgor.DataTextField = "dpclientDescr";
            cboPledgor.DataBind();
        }

        /// <summary>
        /// Fills the pledgee list with active DPACMAST accounts whose TYPE holds one of the three
        /// CMPA patterns, on DPs whose id starts with "IN" and that share a DP code with the user's
        /// Primary account. The item value is "dpid#clientid#clientname#dpcode", so the DP code
        /// sits at index 3, not 2.
        /// </summary>
        private void getPledgeeDetails()
        {
            string cSql = "USE [" + ssApp.oApp.SessionVars.cDbName + "] " +
                                " select DPMAST.DPID, substring(DPMAST.DPID, 1, 2) as DPF2, (DPMAST.DPID +'#'+PledgeeMain.CLIENTID + '#' + RTRIM(LTRIM(PledgeeMain.CLIENTNAME)) + '#' + RTRIM(LTRIM(PledgeeMain.DPCODE))) as DPclientid, " +
                                " (RTRIM(LTRIM(PledgeeMain.CLIENTID)) + ' - ' + RTRIM(LTRIM(PledgeeMain.CLIENTNAME)) + ' - ' + RTRIM(LTRIM(DPMAST.DPID)) + ' - ' + RTRIM(LTRIM(PledgeeMain.DPCODE))) as PledgeeClient, PledgeeMain.* " +
                                " from (select * from DPACMAST where TYPE like '%TMCM-CMPA%' or TYPE like '%TM-CMPA%' or TYPE like '%CM-CMPA%') as PledgeeMain " +
                                " join DPMAST on DPMAST.DPCODE=PledgeeMain.DPCODE " +
                                " join cdmast on DPMAST.DPCODE=cdmast.DPCODE " +
                                " where 1=1 " +
                                " AND substring(DPMAST.DPID, 1, 2)='IN' " +
                                " AND PledgeeMain.inActive=0 " +
                                " AND cdmast.[type]='Primary' " +
                                " AND cdmast.subcd=@Subcd AND substring(DPMAST.DPID, 1, 2)='IN' ";

            DataTable dt = new DataTable();
            using (SqlCommand cmd = new SqlCommand(cSql, ssConnApp.oApp.oDbEngine.oConnection))
            {
                cmd.Parameters.AddWithValue("@Subcd", ssApp.oApp.SessionVars.Subcd);

                SqlDataAdapter adap = new SqlDataAdapter(cmd);
                adap.Fill(dt);
            }

            cboPledgee.DataSource = dt;
            cboPledgee.DataValueField = "DPclientid";
            cboPledgee.DataTextField = "PledgeeClient";
            cboPledgee.DataBind();
        }

        /// <summary>
        /// Returns pledgeable holdings for the selected pledgor. Quantities come back from SQL
        /// scaled by 1000 as bigint, and only rows above zero are kept.
        /// </summary>
        private DataTable getSecDtlsDataTable()
        {
            // Takes the DP id, client id and DP code from the pledgor value by position; the value
            // must hold at least three '#'-separated parts.
            string cPledgorDpId = cboPledgor.SelectedItem.Value.ToString().Split('#')[0].Trim();
            string cPledgorClientId = cboPledgor.SelectedItem.Value.ToString().Split('#')[1].Trim();
            string cPledgorCode = cboPledgor.SelectedItem.Value.ToString().Split('#')[2].Trim();

            // Finds the active NSDL company code for the pledgor's DP id in the admin COLIST
            // table. The HOLD query below filters on it.
            string cColistCo = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized("select CO from "+ ssConnApp.oApp.cAdminDbName + "..COLIST where Inactive=0 AND [SYSTEM] ='NSDL' AND DPID =@PledgorDpId",
                new Dictionary<string, object>{ { "@PledgorDpId",  cPledgorDpId} } );

            // Uses only the newest hold date for that company. The CTE sums positive PENDING 'OT'
            // pledge quantities with a slip date from midnight today onward. The left join turns
            // no pending rows into 0. Example: balance 12.5 with 2 pending gives (12.5-2)*1000 =
            // 10500.
            string cSql = @"
                            USE [" + ssApp.oApp.SessionVars.cDbName + @"]  

                            declare @dMaxHoldDate Datetime
                            select @dMaxHoldDate=max(holddate)
                            from hold 
                            where co=@co

                            ;WITH CTE_Pendingdtl AS  
                            ( 
                            SELECT clientid as benacnum,isincd,SUM(Qty) AS PendPldgQty 
                            FROM PLEDGEBATCH 
                            WHERE typeofPldg ='PLEDGE' AND type IN('OT') AND pldgstatus ='PENDING' AND Slipdt >=DATEADD(dd, 0, DATEDIFF(dd, 0, GETDATE())) 
                            -- For CN type record, only take +qty record.
	                            AND qty> 0 AND clientid =@PledgorClientId
                            GROUP BY clientid ,isincd 
                            ) 

                            select HOLD.ISINCD as isin,Balance,ISNULL(PendPldgQty,0) as PendPldgQty , CAST(((Balance- ISNULL(PendPldgQty,0))*1000) AS BIGINT) AS quantity   --   CAST((BALANCE*1000) AS BIGINT) as quantity,*
                            from hold LEFT OUTER JOIN CTE_Pendingdtl ON HOLD.Benacnum = CTE_Pendingdtl.Benacnum AND HOLD.isincd = CTE_Pendingdtl.isincd 
                            where co=@co and holddate=@dMaxHoldDate and hold.benacnum=@PledgorClientId and BLLOCK='F' and BENTYPE='11'
                            ";

            DataTable dt = new DataTable();
            using (SqlCommand cmd = new SqlCommand(cSql, ssConnApp.oApp.oDbEngine.oConnection))
            {
                cmd.Parameters.AddWithValue("@co", cColistCo);
                cmd.Parameters.AddWithValue("@PledgorClientId", cPledgorClientId);

                SqlDataAdapter adap = new SqlDataAdapter(cmd);
                adap.Fill(dt);
            }

            // Rows are collected first and removed after the loop, because removing rows from
            // dt.Rows while enumerating it throws.
            List<DataRow> rowsToDelete = new List<DataRow>();
            foreach (DataRow dr in dt.Rows)
            {
                // Tests the text form of the scaled quantity: exactly "0" or a leading minus sign
                // drops the row. So a balance of 0.0004 (scaled to 0) or one fully covered by
                // pending pledges never reaches the grid.
                if (Convert.ToString(dr["quantity"]) == "0" || Convert.ToString(dr["quantity"]).StartsWith("-"))
                    rowsToDelete.Add(dr);
            }

            rowsToDelete.ForEach(x => dt.Rows.Remove(x));

            return dt;
        }

        /// <summary>
        /// Builds the table that the grid and ViewState use: ISIN, display name and whole quantity.
        /// It makes one ISINLIST lookup per holding row.
        /// </summary>
        private DataTable GetSecuritiesDataTable(DataTable dataTableSecDtls)
        {
            DataTable dataTableSec = new DataTable();

            dataTableSec.Columns.Add("ISIN");
            dataTableSec.Columns.Add("ISINName");
            dataTableSec.Columns.Add("Quantity", typeof(int));

            foreach (DataRow row in dataTableSecDtls.Rows)
            {
                string cisinName = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized("select (COMPNAME + ' ' + ISINSHORT) isinName from " + ssApp.oApp.SessionVars.cDbName + ".dbo.ISINLIST where ISINCD=@isin",
                new Dictionary<string, object> { { "@isin", row["isin"] } });

                // Caps long names at 99 characters: 96 characters plus "...". A 130-character name
                // therefore becomes 99 characters, while names of 100 or fewer are kept as they
                // are.
                if (cisinName.Length > 100)
                {
                    cisinName = cisinName.Substring(0, 100 - 4) + "...";
                }

                // Convert to long (bigint)
                long dQuantity = 0;
                if (!string.IsNullOrEmpty(Convert.ToString(row["quantity"])))
                {
                    // Undoes the SQL scaling by 1000 with integer division, which drops fractions.
                    // For example, 10500 gives 10, so only whole units can be pledged.
                    dQuantity = Convert.ToInt64(row["quantity"]) / 1000;
                }
                // The long value is stored in the int Quantity column. The grid and the Confirm
                // branch both read it back with an (int) cast.
                dataTableSec.Rows.Add(row["isin"], cisinName, dQuantity);
            }
            return dataTableSec;
        }

        /// <summary>
        /// The hidden field chooses the step. "SecDtls" loads holdings and shows the grid,
        /// "Confirm" builds and sends the order, and any other value does nothing.
        /// </summary>
        protected void btnPledgeRequest_Click(object sender, EventArgs e)
        {
            if (hdnBtnRequestClicked.Value == "SecDtls")
            {
                DataTable dataTableSecDtls = getSecDtlsDataTable();

                // With no holdings left after filtering, the error view replaces the page and no
                // grid is stored.
                if (dataTableSecDtls.Rows.Count == 0)
                {
                    showErrorMsg("You are trying to make pledge request without having Securities quantity!!!");
                    return;
                }
                else
                {
                    divSeting.Style.Add("display", "none");
                    divSecurities.Style.Add("display", "block");
                }

                DataTable dataTableSec = GetSecuritiesDataTable(dataTableSecDtls);
                // The table is kept in ViewState so that Page_Load can rebuild the same controls
                // on the Confirm postback and this branch can check entered amounts against it.
                this.ViewState["Securities"] = dataTableSec;
                CreateDynamicControls(dataTableSec);
            }
            else if (hdnBtnRequestClicked.Value == "Confirm")
            {
                DataTable dtSecurities = this.ViewState["Securities"] as DataTable;
                string exchange = cboExchange.SelectedItem.Value;
                string segment = cboSegment.SelectedItem.Value;
                bool isAnySecuritySelected = false;
                string cUserId = ssApp.oApp.SessionVars.UserName;
                string cPledgorDpId = cboPledgor.SelectedItem.Value.ToString().Split('#')[0].Trim();
                string cPledgorClientId = cboPledgor.SelectedItem.Value.ToString().Split('#')[1].Trim();
                string cPledgorCode = cboPledgor.SelectedItem.Value.ToString().Split('#')[2].Trim();

                string cPledgeeDpId = cboPledgee.SelectedItem.Value.ToString().Split('#')[0].Trim();
                string cPledgeeClientId = cboPledgee.SelectedItem.Value.ToString().Split('#')[1].Trim();
                // The pledgee DP code is read from index 3 because the pledgee value carries the
                // client name at index 2.
                string cPledgeeCode = cboPledgee.SelectedItem.Value.ToString().Split('#')[3].Trim();

                string cPledgorDpCodeOnly = cPledgorDpId.Length > 3 ? cPledgorDpId.Substring(3) : cPledgorDpId;

                // Reads "DESCR|CO" from the admin colist row that matches the pledgor's DP id.
                // DESCR becomes the requestor; when nothing is found, both parts stay empty
                // strings.
                string cPledgerCombId4MPI = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized("select (RTRIM(LTRIM(DESCR)) + '|' + RTRIM(LTRIM(CO))) FROM  " + ssConnApp.oApp.cAdminDbName + "..colist where DPID=@PledgeeDpId ",
                new Dictionary<string, object> { { "@PledgeeDpId", cPledgorDpId } });

                string cRequestor = !string.IsNullOrEmpty(cPledgerCombId4MPI) ? cPledgerCombId4MPI.Split('|')[0] : "";
                string cPledgerCoId = !string.IsNullOrEmpty(cPledgerCombId4MPI) ? cPledgerCombId4MPI.Split('|')[1] : "";

                DateTime dServerDateTime = Convert.ToDateTime(garvaNor.ssFunctions.GetServerDateTime(false));
                // Reserves a new request reference from the PLEDGE serial counter, before the key
                // checks below, so a later early return still uses up that number.
                string cRequestReference = GetNewMPISerial(keyTypeRequestReference);
                string cChannel = "WEB";
                string cBrokerOrderNo;
                int nNumOfSecurities = 0;
                string cSecDtls = "";

                string cRequestorId = garvaNor.ssFunctions.GetKeyData("BrokerIdKEY", "", 0);
                string cTmId = garvaNor.ssFunctions.GetKeyData("TmIdKEY", "", 0);
                string cCmId = garvaNor.ssFunctions.GetKeyData("CmIdKEY", "", 0);

                // TMID, CMID and the requestor id come from key settings, and the order cannot be
                // built without them.
                if (string.IsNullOrEmpty(cCmId) || string.IsNullOrEmpty(cTmId))
                {
                    showErrorMsg("❗ TMID and CMID not available in setup. Please provide TMID and CMID");
                    return;
                }
                if (string.IsNullOrEmpty(cRequestorId))
                {
                    showErrorMsg("❗ BrokerId|requestorId missing. Please provide the BrokerId|requestorId");
                    return;
                }

                // The broker order number is the fiscal-year digits plus '_' plus the next
                // MPIOrderId serial, as built in GetNewMPISerial.
                cBrokerOrderNo = GetNewMPISerial(keyTypeOrderId);

                string api_nsdlPledgeType = garvaNor.ssFunctions.GetKeyData("api_nsdlPledgeType", "", 0);

                // Only the exact value "UAT" (after trimming) selects the test endpoint; any other
                // value, including empty, posts to the production endpoint.
                string cMpiURL = api_nsdlPledgeType.Trim() == "UAT"
                ? "https://eservices-test.nsdl.com/mpi-service/v1/public/mpi/orders"
                : "https://dematgw.nsdl.com/mpi-service/v1/public/mpi/orders";

                DataTable dtCurrentSecurities = new DataTable();
                string cTransactionType = "MPI";
                int serialNoCounter = 0;
                if (dtSecurities != null)
                {
                    // Goes through the ViewState rows in table order and matches each one to its
                    // posted checkbox and textbox by the "chk_"/"txtQty_" + ISIN IDs set in
                    // CreateDynamicControls.
                    foreach (DataRow row in dtSecurities.Rows)
                    {
                        string isin = row["ISIN"].ToString();
                        string isinName = row["ISINName"].ToString();
                        int availableQuantity = (int)row["Quantity"];

                        CheckBox chkSelect = (CheckBox)phSecurities.FindControl("chk_" + isin);
                        TextBox txtQty = (TextBox)phSecurities.FindControl("txtQty_" + isin);

                        if (chkSelect != null && chkSelect.Checked && txtQty != null)
                        {
                            isAnySecuritySelected = true;

                            int enteredQty = 0;
                            // The entered amount must parse as a whole number above zero and not
                            // exceed the available quantity. The first row that fails stops the
                            // whole request with a message, so a partial order is never sent.
                            if (int.TryParse(txtQty.Text.Trim(), out enteredQty) && enteredQty > 0)
                            {
                                if (enteredQty <= availableQuantity)
                                {
                                    // Selected rows are numbered 1, 2, 3 in the order they were
                                    // accepted. The count also becomes numOfSecurities, so the two
                                    // always agree.
                                    serialNoCounter++;
                                    if (!string.IsNullOrEmpty(cSecDtls))
                                        cSecDtls += ",";

                                    cSecDtls += "{" +
                                        "\"seqNo\":\"" + serialNoCounter.ToString() + "\"," +
                                        "\"isin\":\"" + isin + "\"," +
                                        "\"isinNm\":\"" + HttpUtility.JavaScriptStringEncode(isinName) + "\"," +
                                        "\"quantity\":\"" + convertNSDLQuantityValue(Convert.ToString(enteredQty)) + "\"," +
                                        "\"lockInReasonCode\":\"\"," +
                                        "\"lockInReleaseDate\":\"\"" +
                                    "}";
                                }
                                else
                                {
                                    showErrorMsg($"❗ {isinName}: Quantity exceeds available ({availableQuantity})");
                                    return;
                                }
                            }
                            else
                            {
                                showErrorMsg($"❗ {isinName}: Invalid pledge quantity");
                                return;
                            }
                        }
                    }
                }
                if (!isAnySecuritySelected)
                {
                    showErrorMsg("No securities selected.");
                    return;
                }

                // The entries joined by commas are wrapped into a JSON array. The same array text
                // is embedded in orderReqDtls and saved as secDtls.
                cSecDtls = "[" + cSecDtls + "]";

                nNumOfSecurities = serialNoCounter;

                // Builds the order JSON by hand. Only isinNm was escaped above, and the other
                // values are inserted as they are. execDt uses day-month-year.
                string orderReqDtls =
                "{" +
                "\"orderDtls\":{" +
                "\"brokerOrderNo\":\"" + cBrokerOrderNo + "\"," +
                "\"exchangeCd\":\"" + exchange + "\"," +
                "\"segment\":\"" + segment + "\"," +
                "\"numOfSecurities\":\"" + nNumOfSecurities.ToString() + "\"," +
                "\"secDtls\": " + cSecDtls +
                "}," +
                "\"pledgeDtls\":{" +
                "\"pledgorDpId\":\"" + cPledgorDpId + "\"," +
                "\"pledgorClientId\":\"" + cPledgorClientId + "\"," +
                "\"pledgorUCC\":\"" + cUserId + "\"," +
                "\"pledgeeDpId\":\"" + cPledgeeDpId + "\"," +
                "\"pledgeeClientId\":\"" + cPledgeeClientId + "\"," +
                "\"tmId\":\"" + cTmId + "\"," +
                "\"cmId\":\"" + cCmId + "\"," +
                "\"execDt\":\"" + dServerDateTime.ToString("dd-MM-yyyy") + "\"" +
                "}" +
                "}";

                // The request time is the server clock in "yyyy-MM-ddTHH:mm:ss" with a fixed
                // "+0530" appended. The server time is not converted to that offset.
                string cServerRequestTime = dServerDateTime.ToString("yyyy-MM-dd") + "T" + dServerDateTime.ToString("HH:mm:ss") + "+0530";

                // This query string is not sent as a request. It is only the text passed to
                // DSCSigner.Encrypt and stored as SignData, so its field order and values must
                // match the posted form fields.
                string urlString = cMpiURL + "?transactionType=" + cTransactionType +
                    "&requestor=" + cRequestor +
                    "&requestorId=" + cRequestorId +
                    "&requestReference=" + cRequestReference +
                    "&channel=" + cChannel +
                    "&orderReqDtls=" + orderReqDtls +
                    "&requestTime=" + cServerRequestTime;

                string cSignData = urlString;
                string cDigitalSignature = DSCSigner.Encrypt("" + urlString);

                // The hidden form repeats the same values as the signed string and submits itself
                // from the browser through the script. The values with free text are HTML-encoded
                // so that quotes cannot end the attribute.
                string cFormHtml = "" +
                    "<form id='frmpledge' name='frmpledge' method='post' action='" + cMpiURL + "'>" +
                    "<input type='hidden' name='transactionType' value='" + cTransactionType + "' />" +
                    "<input type='hidden' name='requestor' value='" + HttpUtility.HtmlEncode(cRequestor) + "' />" +
                    "<input type='hidden' name='requestorId' value='" + cRequestorId + "' />" +
                    "<input type='hidden' name='requestReference' value='" + cRequestReference + "' />" +
                    "<input type='hidden' name='channel' value='" + cChannel + "' />" +
                    "<input type='hidden' name='orderReqDtls' value='" + HttpUtility.HtmlEncode(orderReqDtls) + "' />" +
                    "<input type='hidden' name='requestTime' value='" + cServerRequestTime + "' />" +
                    "<input type='hidden' name='digitalSignature' value='" + HttpUtility.HtmlEncode(cDigitalSignature) + "' />" +
                    "</form>" +
                    "<script type='text/javascript'>" +
                    "    document.forms['frmpledge'].submit();" +
                    "</script>";

                // The order is saved before anything is sent to the browser. If the insert fails,
                // the form is never written and the user only sees the error.
                bool bResult = Save_Transaction(cBrokerOrderNo, nNumOfSecurities, cSecDtls, cTmId, cCmId, cRequestReference, cTransactionType, cRequestor, cRequestorId, cChannel, cServerRequestTime, cDigitalSignature, cPledgorDpId, cPledgorCode, cPledgorClientId, cPledgeeDpId, cPledgeeCode, cPledgeeClientId, cSignData);

                if (!bResult)
                {
                    showErrorMsg("❗ Unable to save data");
                    return;
                }
                else
                {
                    // Writes the auto-submitting form as the response and ends it at once, so the
                    // normal page markup is not rendered after it.
                    Response.Write(cFormHtml);
                    Response.End();
                }
            }

        }

        /// <summary>
        /// Scales a whole-unit quantity by 1000 using invariant culture, with no decimals. "25"
        /// gives "25000", blank input counts as "0", and non-numeric text makes decimal.Parse
        /// throw.
        /// </summary>
        private string convertNSDLQuantityValue(string quantity)
        {
            quantity = !string.IsNullOrWhiteSpace(quantity) ? quantity.ToString() : "0";
            decimal num = decimal.Parse(quantity, System.Globalization.CultureInfo.InvariantCulture);
            string result = (num * 1000).ToString("0", System.Globalization.CultureInfo.InvariantCulture); ;
            // Round to nearest integer and convert to string
            return result;
        }

        /// <summary>
        /// Inserts one MPIAPIOrders row with the signed data and both parties. Any exception is
        /// swallowed and reported as false, so the caller only knows that saving failed.
        /// </summary>
        private bool Save_Transaction(string cBrokerOrderNo, int numOfSecurities, string secDtls, string tmId, string cmId, string requestReference, string transactionType, string requestor, string requestorId, string method, string requestTime, string digitalSignature, string pledgorDpId, string pledgorDpCode, string pledgorClientId, string pledgeeDpId, string pledgeeDpCode, string pledgeeClientId, string urlSignData)
        {
            try
            {
                string sql = "INSERT INTO " + ssApp.oApp.SessionVars.cDbName + "..MPIAPIOrders " +

                        " (requestReference,subcd,transactionType,requestor,requestorId,channel,requestTime,digitalSignature,brokerOrderNo,exchange,segment,numOfSecurities,secDtls,pledgorDpId,pledgorDpCode,pledgorClientId,pledgorUCC,pledgeeDpId,pledgeeDpCode,pledgeeClientId,tmId,cmId,execDt,sessionid,SignData) " +
                        " VALUES" +
                        " (@requestReference,@subcd,@transactionType,@requestor,@requestorId,@channel,@requestTime,@digitalSignature,@brokerOrderNo,@exchange,@segment,@numOfSecurities,@secDtls,@pledgorDpId,@pledgorDpCode,@pledgorClientId,@pledgorUCC,@pledgeeDpId,@pledgeeDpCode,@pledgeeClientId,@tmId,@cmId,@execDt,@sessionid,@SignData)";

                using (SqlCommand cmd = new SqlCommand(sql, ssConnApp.oApp.oDbEngine.oConnection))
                {
                    cmd.Parameters.AddWithValue("@requestReference", requestReference);
                    cmd.Parameters.AddWithValue("@subcd", ssApp.oApp.SessionVars.Subcd);
                    cmd.Parameters.AddWithValue("@transactionType", transactionType);
                    cmd.Parameters.AddWithValue("@requestor", requestor);
                    cmd.Parameters.AddWithValue("@requestorId", requestorId);
                    cmd.Parameters.AddWithValue("@channel", method);
                    cmd.Parameters.AddWithValue("@requestTime", requestTime);
                    cmd.Parameters.AddWithValue("@digitalSignature", digitalSignature);
                    cmd.Parameters.AddWithValue("@brokerOrderNo", cBrokerOrderNo);
                    // Exchange and segment are read again from the drop-downs here instead of
                    // being passed in. On a DropDownList, Text gives the selected value.
                    cmd.Parameters.AddWithValue("@exchange", cboExchange.Text);
                    cmd.Parameters.AddWithValue("@segment", cboSegment.Text);
                    cmd.Parameters.AddWithValue("@numOfSecurities", numOfSecurities);
                    cmd.Parameters.AddWithValue("@secDtls", secDtls);
                    cmd.Parameters.AddWithValue("@pledgorDpId", pledgorDpId);
                    cmd.Parameters.AddWithValue("@pledgorDpCode", pledgorDpCode);
                    cmd.Parameters.AddWithValue("@pledgorClientId", pledgorClientId);
                    cmd.Parameters.AddWithValue("@pledgorUCC", ssApp.oApp.SessionVars.UserName);
                    cmd.Parameters.AddWithValue("@pledgeeDpId", pledgeeDpId);
                    cmd.Parameters.AddWithValue("@pledgeeDpCode", pledgeeDpCode);
                    cmd.Parameters.AddWithValue("@pledgeeClientId", pledgeeClientId);
                    cmd.Parameters.AddWithValue("@tmId", tmId);
                    cmd.Parameters.AddWithValue("@cmId", cmId);
                    // execDt is taken from a fresh server-time call, so it can differ slightly
                    // from the time that was signed and posted.
                    cmd.Parameters.AddWithValue("@execDt", garvaNor.ssFunctions.GetServerDateTime(false));
                    cmd.Parameters.AddWithValue("@sessionid", ssApp.oApp.SessionVars.cSessionId);
                    cmd.Parameters.AddWithValue("@SignData", urlSignData);

                    cmd.ExecuteNonQuery();

                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the next value from the GetNewSerial procedure for the counter key mapped from
        /// KeyType, and adds the fiscal-year prefix for the IntReff and OrderId types.
        /// </summary>
        private string GetNewMPISerial(string KeyType)
        {
            // Keeps the last four digits of the database name, for example "ABC2024" gives "2024".
            // If the name does not end in four digits, the regex does not match and the whole name
            // is used.
            string fiscalYear = Regex.Replace(ssApp.oApp.SessionVars.cDbName, @"^.+(\d{4})$", "$1");
            string cKeyType = "";

            if (KeyType == keyTypeRequestReference)
            {
                cKeyType = "PLEDGE";
            }
            if (KeyType == keyTypePledgorReff)
            {
                cKeyType = "PLEDGORREF";
            }
            if (KeyType == keyTypeIntReff)
                cKeyType = "PLDGINIT_" + fiscalYear;
            if (KeyType == keyTypeOrderId)
            {
                cKeyType = "MPIOrderId_" + fiscalYear;
            }


            // Calls GetNewSerial with an increment of 1 and selects its output value, so each call
            // moves the counter on by one.
            string sql = @"USE [" + ssApp.oApp.SessionVars.cDbName + @"]

                                                                            DECLARE @RC int
                                                                            DECLARE @cSerialKey varchar(200) = @newSerialKey
                                                                            DECLARE @nAutoIncrement int = 1
                                                                            DECLARE @nReturnSerial int

                                                                            EXECUTE @RC = [dbo].[GetNewSerial] 
                                                                               @cSerialKey
                                                                              ,@nAutoIncrement
                                                                              ,@nReturnSerial OUTPUT

                                                                          select @nReturnSerial";

            string cSerialNo = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(sql, new Dictionary<string, object> { { "@newSerialKey", cKeyType } });

            // Only the IntReff and OrderId types get the "year_" prefix, for example "2024_57".
            // The other types return the bare serial number.
            if (KeyType == keyTypeIntReff || KeyType == keyTypeOrderId)
            {
                return fiscalYear + "_" + cSerialNo;
            }
            else
            {
                return cSerialNo;
            }
        }

        /// <summary>
        /// Builds the selection table from the securities table. The placeholder is cleared first
        /// so that repeated calls within one request do not stack tables.
        /// </summary>
        private void CreateDynamicControls(DataTable dtSecurities)
        {
            phSecurities.Controls.Clear();

            Table tbl = new Table();
            tbl.CssClass = "table table-hover table-bordered table-striped";

            // Header row
            TableHeaderRow headerRow = new TableHeaderRow();
            headerRow.Cells.Add(new TableHeaderCell { Text = "Select" });
            headerRow.Cells.Add(new TableHeaderCell { Text = "ISIN Name" });
            headerRow.Cells.Add(new TableHeaderCell { Text = "ISIN" });
            headerRow.Cells.Add(new TableHeaderCell { Text = "Available Quantity" });
            headerRow.Cells.Add(new TableHeaderCell { Text = "Pledge Quantity" });
            tbl.Rows.Add(headerRow);

            foreach (DataRow row in dtSecurities.Rows)
            {
                TableRow rowWeb = new TableRow();

                string isin = row["ISIN"].ToString();
                string isinName = row["ISINName"].ToString(); int availableQuantity = (int)row["Quantity"];

                // CheckBox
                CheckBox chk = new CheckBox();
                // These IDs must stay equal to the "chk_"/"txtQty_" + ISIN lookups in the Confirm
                // branch. Two rows with the same ISIN would give duplicate control IDs.
                chk.ID = "chk_" + isin;
                // Passes the ISIN and available quantity to the client-side handleCheckboxChange
                // when the box changes.
                chk.Attributes.Add("onchange", "handleCheckboxChange('" + isin + "','" + availableQuantity.ToString() + "')");

                TableCell cell = new TableCell();
                cell.Controls.Add(chk);
                rowWeb.Cells.Add(cell);

                // Labels
                rowWeb.Cells.Add(new TableCell { Text = isinName });
                rowWeb.Cells.Add(new TableCell { Text = isin });
                rowWeb.Cells.Add(new TableCell { Text = availableQuantity.ToString() });

                // NumericUpDown equivalent (TextBox in WebForms)
                TextBox txtQty = new TextBox
                {
                    ID = "txtQty_" + isin,
                    CssClass = "form-control input-sm",
                    Width = 80
                };

                TableCell qtyCell = new TableCell();
                qtyCell.Controls.Add(txtQty);
                rowWeb.Cells.Add(qtyCell);

                tbl.Rows.Add(rowWeb);
            }

            phSecurities.Controls.Add(tbl);
        }

        /// <summary>
        /// Renders a control and its children to an HTML string through an HtmlTextWriter over a
        /// StringWriter, which is disposed afterwards.
        /// </summary>
        private string GetControlHtml(Control ctrl)
        {
            using (StringWriter sw = new StringWriter())
            {
                HtmlTextWriter writer = new HtmlTextWriter(sw);
                ctrl.RenderControl(writer);
                return sw.ToString();
            }
        }
    }
}
