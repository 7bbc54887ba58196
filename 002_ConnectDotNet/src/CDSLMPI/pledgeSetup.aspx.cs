/*
 * Runs a two-step pledge request page for the signed-in user's CDSL holdings. On first load it
 * checks login and licence, then fills the pledgor and pledgee lists from the database. On the
 * "SecDtls" postback it reads the pledgor's free holdings, keeps them in ViewState and builds one
 * checkbox and quantity box per ISIN. On the "Confirm" postback it checks the chosen quantities
 * and builds a JSON request, encrypted with the API key. It saves an order row, then writes a form
 * that makes the browser post the request to the live or mock endpoint. Dynamic controls are
 * rebuilt from ViewState on every postback, so posted checkbox and textbox values can be read back
 * by ID.
 */
using Connect_DotNet.CDSLMPI;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Connect_DotNet.CDSLMPI
{
    public partial class pledgeSetup : commonPageClass
    {
        /// <summary>
        /// Key types accepted by GetNewMPISerial; each selects a different serial counter and
        /// output format.
        /// </summary>
        public const string keyTypeIntReff = "IntReff";
        public const string keyTypeRequestReference = "RequestReference";
        public const string keyTypeOrderId = "OrderId";
        public const string keyTypePledgorReff = "PledgorReff";

        /// <summary>
        /// Hides the base Page_Load with new, so the base version is called explicitly first.
        /// </summary>
        protected new void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            if (!this.Page.IsPostBack)
            {
                // Trim is called on UserName directly, so this check expects the session to hold a
                // non-null string.
                if (string.IsNullOrEmpty(ssApp.oApp.SessionVars.UserName.Trim()))
                {
                    this.showErrorMsg("You are trying to make pledge request without login !!! Please Login......");
                    return;
                }

                // The licence check is bypassed only while a debugger is attached.
                if (!garvaNor.ssFunctions.IsLicenseAvailable("CDSLMPIAPI") && !Debugger.IsAttached)
                {
                    showErrorMsg("You do not have licence for CDSL MPI API! Please contact Contoso Systems for support!!!");
                    return;
                }

                // Shows the user's full name followed by the login name in brackets.
                hNameUCC.InnerHtml = ssApp.oApp.SessionVars.UserFullName.Trim() + " [" + ssApp.oApp.SessionVars.UserName + "]";

                getPledgorDetails();
                getPledgeeDetails();
            }

            // Securities rows are stored in ViewState by the "SecDtls" step. Rebuilding the
            // controls here, before the click handler runs, is what lets the "Confirm" step find
            // chk_ and txtQty_ controls and read their posted state; without it FindControl
            // returns null and no row counts as selected.
            if (this.IsPostBack && this.ViewState["Securities"] != null)
            {
                CreateDynamicControls((DataTable)this.ViewState["Securities"]);
            }
        }

        /// <summary>
        /// Hides the main panel, shows the message in the label, and raises a browser alert; the
        /// text is JavaScript-encoded so quotes in it cannot break the script string.
        /// </summary>
        private void showErrorMsg(string cError)
        {
            this.divMain.Style.Add("display", "none");
            this.lblmsg.Visible = true;
            this.lblmsg.Text = cError;
            ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "alertMessage", "alert('" + HttpUtility.JavaScriptStringEncode(this.lblmsg.Text) + "')", true);
        }

        /// <summary>
        /// Loads the user's primary depository accounts (matched on Subcd) whose DP code is an
        /// active CDSL entry in the admin COLIST table.
        /// </summary>
        private void getPledgorDetails()
        {
            string query = @"USE [" + ssApp.oApp.SessionVars.cDbName + @"] 
                                select cdmast.clientid,cdmast.[TYPE] as CDType,cdmast.DPCODE,cdmast.POA_RECVD,
				                                (RTRIM(LTRIM(cdmast.clientid)) + ' - ' + RTRIM(LTRIM(dpmast.DESCR)) + ' - ' + RTRIM(LTRIM(dpmast.dpid)) + ' - ' + RTRIM(LTRIM(cdmast.dpcode))) as dpclientDescr,
				                                (dpmast.dpid + '#' + cdmast.clientid + '#' + cdmast.dpcode) as dpclientid,
				                                dpmast.dpid, dpmast.DESCR as DPDescr,
				                                dlmast.*
	                                            from dlmast 
	                                            join cdmast on dlmast.subcd=cdmast.subcd
	                                            join dpmast on cdmast.dpcode=dpmast.DPCODE 
	                                            where dlmast.subcd =@Subcd
	                                            AND	CDMAST.[TYPE]='Primary'
	                                            AND CDMAST.dpcode<>''
	                                            AND CDMAST.DPCODE IN (SELECT DPCODE from " + ssApp.oApp.SessionVars.cAdminDbName + @"..COLIST where SYSTEM='CDSL' AND Inactive=0)";

            DataTable dt = new DataTable();
            // Only Subcd is a parameter; the database names are joined into the SQL text from
            // session values.
            using (SqlCommand cmd = new SqlCommand(query, ssConnApp.oApp.oDbEngine.oConnection))
            {
                cmd.Parameters.AddWithValue("@Subcd", ssApp.oApp.SessionVars.Subcd);
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                da.Fill(dt);
            }

            cboPledgor.DataSource = dt;
            cboPledgor.DataValueField = "dpclientid";
            cboPledgor.DataTextField = "dpclientDescr";
            cboPledgor.DataBind();
        }

        /// <summary>
        /// Loads pledgee accounts from DPACMAST whose TYPE matches any of the three CMPA patterns.
        /// It keeps only active rows whose DPID does not start with "IN" and whose DP code is a
        /// primary DP code of the current Subcd.
        /// </summary>
        private void getPledgeeDetails()
        {

            string query = @"USE [" + ssApp.oApp.SessionVars.cDbName + @"] 
                                select DPMAST.DPID, substring(DPMAST.DPID, 1, 2) as DPF2,
				                (DPMAST.DPID +'#'+PledgeeMain.CLIENTID + '#' + RTRIM(LTRIM(PledgeeMain.CLIENTNAME)) + '#' + RTRIM(LTRIM(PledgeeMain.DPCODE))) as DPclientid, 
				                (RTRIM(LTRIM(PledgeeMain.CLIENTID)) + ' - ' + RTRIM(LTRIM(PledgeeMain.CLIENTNAME)) + ' - ' + RTRIM(LTRIM(DPMAST.DPID)) + ' - ' + RTRIM(LTRIM(PledgeeMain.DPCODE))) as PledgeeClient, PledgeeMain.* 
                                from (select * from DPACMAST 
                                where TYPE like '%TMCM-CMPA%' or TYPE like '%TM-CMPA%' or TYPE like '%CM-CMPA%') as PledgeeMain
                                join DPMAST on DPMAST.DPCODE=PledgeeMain.DPCODE 
                                join cdmast on DPMAST.DPCODE=cdmast.DPCODE 
                                where 1=1 
                                AND substring(DPMAST.DPID, 1, 2)<>'IN' 
                                AND PledgeeMain.inActive=0 
                                AND cdmast.[type]='Primary' 
                                AND cdmast.subcd=@Subcd 
	                             ";
            DataTable dt = new DataTable();
            using (SqlCommand cmd = new SqlCommand(query, ssConnApp.oApp.oDbEngine.oConnection))
            {
                cmd.Parameters.AddWithValue("@Subcd", ssApp.oApp.SessionVars.Subcd);
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                da.Fill(dt);
            }

            cboPledgee.DataSource = dt;
            cboPledgee.DataValueField = "DPclientid";
            cboPledgee.DataTextField = "PledgeeClient";
            cboPledgee.DataBind();
        }


        /// <summary>
        /// Returns the pledgor's free quantity per ISIN from the latest holding date, scaled by
        /// 1000 to an integer. Pending pledges raised today are subtracted, and rows with nothing
        /// left are dropped.
        /// </summary>
        private DataTable getSecDtlsDataTable()
        {
            string pledgorDpId = this.cboPledgor.SelectedItem.Value.ToString().Split('#')[0].Trim();
            string pledgorClientId = this.cboPledgor.SelectedItem.Value.ToString().Split('#')[1].Trim();
            string pledgorDpCode = this.cboPledgor.SelectedItem.Value.ToString().Split('#')[2].Trim();
            // The company code for the pledgor's DPID comes from the admin COLIST table and scopes
            // the holding query.
            string pledgorCoId = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized("select CO from " + ssConnApp.oApp.cAdminDbName + "..COLIST where Inactive=0 AND [SYSTEM] ='CDSL' AND DPID =@PledgorDpId", new Dictionary<string, object> { { "@PledgorDpId", pledgorDpId } });

            // A timestamp down to milliseconds makes the temp table name distinct per call, e.g.
            // "#Pendingdtl15032024101530123".
            string pendPldgTable = "#Pendingdtl" + DateTime.Now.ToString("ddMMyyyyHHmmssfff");

            string QrySecurity = @"
                            USE [" + ssApp.oApp.SessionVars.cDbName + @"]  

                            declare @dMaxHoldDate Datetime
                            select @dMaxHoldDate=max(holddate)
                            from hold 
                            where co=@co

                            CREATE TABLE " + pendPldgTable + @" (
                                benacnum VARCHAR(20),
                                isincd VARCHAR(20),
                                PendPldgQty DECIMAL(18,2)
                            )

                        INSERT INTO " + pendPldgTable + @" (benacnum, isincd, PendPldgQty)
                        SELECT 
                            clientid as benacnum,
                            isincd,
                            SUM(Qty) AS PendPldgQty 
                        FROM PLEDGEBATCH 
                        WHERE 
                            typeofPldg = 'PLEDGE' 
                            AND type IN ('OT') 
                            AND pldgstatus = 'PENDING' 
                            AND Slipdt >= DATEADD(dd, 0, DATEDIFF(dd, 0, GETDATE()))
                            AND qty > 0 
                            AND clientid = @PledgorClientId
                        GROUP BY 
                            clientid, 
                            isincd

                            SELECT HOLD.ISINCD as isin,
                                    Balance,
                                    ISNULL(PendPldgQty,0) as PendPldgQty , 
                                    CAST(((BALANCE - LOCINBAL - PLDGBAL - ERMBAL - ISNULL(p.PendPldgQty, 0)) * 1000) AS BIGINT) AS quantity 
                            FROM hold 
                            LEFT OUTER JOIN " + pendPldgTable + @" p ON HOLD.Benacnum = p.Benacnum 
                                                                AND HOLD.isincd = p.isincd 
                            WHERE co=@co 
                                AND holddate=@dMaxHoldDate 
                                AND hold.benacnum=@PledgorClientId 
                                AND (BALANCE-LOCINBAL-PLDGBAL-ERMBAL)>0

                            DROP TABLE " + pendPldgTable + @"
                            ";
            DataTable dt = new DataTable();
            using (SqlCommand cmd = new SqlCommand(QrySecurity, ssConnApp.oApp.oDbEngine.oConnection))
            {
                cmd.Parameters.AddWithValue("@co", pledgorCoId);
                cmd.Parameters.AddWithValue("@PledgorClientId", pledgorClientId);

                SqlDataAdapter da = new SqlDataAdapter(cmd);
                da.Fill(dt);
            }

            // Rows are collected first and removed afterwards, because removing from dt.Rows while
            // enumerating it would throw. Example: balance 100, pledged 20, pending 80 gives 0, so
            // the row is dropped. A null quantity is kept and later becomes 0.
            List<DataRow> rowsToRemove = new List<DataRow>();
            foreach (DataRow secRow in dt.Rows)
            {
                if (!string.IsNullOrEmpty(Convert.ToString(secRow["quantity"])) && Convert.ToInt64(secRow["quantity"]) <= 0) rowsToRemove.Add(secRow);
            }

            rowsToRemove.ForEach(x => dt.Rows.Remove(x));
            DataTable filteredTbl = dt;

            return filteredTbl;
        }

        /// <summary>
        /// Turns the raw holding rows into the ISIN, ISINName and Quantity table that the dynamic
        /// controls and ViewState use, with one ISINLIST lookup per row.
        /// </summary>
        private DataTable GetSecuritiesDataTable(DataTable dataTableSecDtls)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("ISIN");
            dt.Columns.Add("ISINName");
            dt.Columns.Add("Quantity", typeof(int));

            foreach (DataRow dr in dataTableSecDtls.Rows)
            {
                string isinName = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized("select (COMPNAME + ' ' + ISINSHORT) isinName from " + ssApp.oApp.SessionVars.cDbName + ".dbo.ISINLIST where ISINCD=@isin", new Dictionary<string, object> { { "@isin", dr["isin"] } });
                // Names over 100 characters are cut to 96 plus "...", giving 99 characters.
                if (isinName.Length > 100)
                {
                    isinName = isinName.Substring(0, 96) + "...";
                }

                long quantity = 0;
                if (!string.IsNullOrEmpty(Convert.ToString(dr["quantity"])))
                {
                    // Integer division undoes the x1000 scaling and drops any fraction. Example:
                    // 10500 becomes 10 and 12999 becomes 12.
                    quantity = Convert.ToInt64(dr["quantity"]) / 1000;
                }
                dt.Rows.Add(dr["isin"], isinName, quantity);
            }

            return dt;
        }

        /// <summary>
        /// A single button serves both steps; hdnBtnRequestClicked tells them apart ("SecDtls"
        /// shows securities, "Confirm" submits the pledge). Any other value does nothing.
        /// </summary>
        protected void btnPledgeRequest_Click(object sender, EventArgs e)
        {
            if (this.hdnBtnRequestClicked.Value== "SecDtls")
            {
                DataTable dataTableSecDtls = this.getSecDtlsDataTable();
                if (dataTableSecDtls.Rows.Count == 0)
                {
                    this.showErrorMsg("You are trying to make pledge request without having Securities quantity!!!");
                }
                else
                {
                    // Switches the visible panel from the setup fields to the securities grid.
                    this.divSeting.Style.Add("display", "none");
                    this.divSecurities.Style.Add("display", "block");

                    DataTable dt = GetSecuritiesDataTable(dataTableSecDtls);
                    
                    // The table is kept in ViewState so Page_Load can rebuild the same controls on
                    // the Confirm postback.
                    this.ViewState["Securities"] = dt;

                    CreateDynamicControls(dt);
                }
            }
            else if (this.hdnBtnRequestClicked.Value == "Confirm")
            {
                // Null here means the securities step was never done; the loop is then skipped and
                // the "No securities selected." branch is hit.
                DataTable dtSecurities = this.ViewState["Securities"] as DataTable;

                bool isRowChecked = false;


                INIFile ini = new INIFile("shrdbms_web.ini");
                // UAT mode is on when the CDSLMPI/UAT INI value, trimmed and upper-cased, is "Y"
                // or "YES".
                bool isUAT = "Y,Yes".ToUpper().Split(',').Contains(ini.Read("CDSLMPI", "UAT").Trim().ToUpper());

                string uccId = ssApp.oApp.SessionVars.UserName;
                string pledgorDpId = this.cboPledgor.SelectedItem.Value.ToString().Split('#')[0].Trim();
                string pledgorClientId = this.cboPledgor.SelectedItem.Value.ToString().Split('#')[1].Trim();
                string pledgorDpCode = this.cboPledgor.SelectedItem.Value.ToString().Split('#')[2].Trim();
                string pledgeeDpId = this.cboPledgee.SelectedItem.Value.ToString().Split('#')[0].Trim();
                string pledgeeClientId = this.cboPledgee.SelectedItem.Value.ToString().Split('#')[1].Trim();
                string pledgeeDpCode = this.cboPledgee.SelectedItem.Value.ToString().Split('#')[3].Trim();

                // The broker DP ID sent to the service drops the first three characters of the
                // pledgor DPID when it is longer than three, e.g. "ABC12345" becomes "12345".
                string brokerDPID = pledgorDpId.Length>3? pledgorDpId.Substring(3):pledgorDpId;
                string pledgeidentifier = "MP";
                // BO IDs are DPID followed by client ID for both sides.
                string pledgorBOID = pledgorDpId + pledgorClientId;
                string pledgeeBOID = pledgeeDpId + pledgeeClientId;
                string entityidentifier = "TM";
                string expirydate = "01012099";
                string remarks = "";

                string url = Regex.Replace(System.Web.HttpContext.Current.Request.Url.AbsoluteUri, "pledgeSetup.aspx", "response.aspx", RegexOptions.IgnoreCase);
                string co = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized("select CO from " + ssConnApp.oApp.cAdminDbName + "..COLIST where Inactive=0 AND [SYSTEM] ='CDSL' AND DPID =@PledgorDpId", new Dictionary<string, object> { { "@PledgorDpId", pledgorDpId } });
                string cmId = garvaNor.ssFunctions.GetKeyData("CmIdKEY", "", 0);
                string tmId = garvaNor.ssFunctions.GetKeyData("TmIdKEY", "", 0);
                // The API key is looked up per company code, so each CDSL company needs its own
                // CDSL_EP_API_KEY_<co> entry.
                string soapApiKey = garvaNor.ssFunctions.GetKeyData("CDSL_EP_API_KEY_" + co, "", 0);

                string postUrl = "https://api.cdslindia.com/APIServices/pledgeapi/pledgesetup";

                string exchange = this.cboExchange.SelectedItem.Value;
                string reasoncode = "04";
                // In UAT every identity, key and exchange value is replaced from the INI, and the
                // request goes to the mock endpoint. All eight values must be present or the
                // request stops.
                if (isUAT)
                {
                    uccId = ini.Read("CDSLMPI", "ucc");
                    brokerDPID = ini.Read("CDSLMPI", "dpid");
                    pledgorBOID = ini.Read("CDSLMPI", "pledgorboid");
                    pledgeeBOID = ini.Read("CDSLMPI", "pledgeeboid");
                    cmId = ini.Read("CDSLMPI", "cmid");
                    tmId = ini.Read("CDSLMPI", "tmid");
                    soapApiKey = ini.Read("CDSLMPI", "apiKey");
                    exchange = ini.Read("CDSLMPI", "exid");

                    if (string.IsNullOrEmpty(uccId) || string.IsNullOrEmpty(brokerDPID) || string.IsNullOrEmpty(pledgorBOID) || string.IsNullOrEmpty(pledgeeBOID) || string.IsNullOrEmpty(cmId) || string.IsNullOrEmpty(tmId) || string.IsNullOrEmpty(soapApiKey) || string.IsNullOrEmpty(exchange))
                    {
                        this.showErrorMsg("❗ Missing UAT details. Provide: ucc, dpid, pledgorboid, pledgeeboid, cmid, tmid, apiKey, exid");
                        return;
                    }


                    postUrl = "https://mockapiweb.cdslindia.com/APIServices/pledgeapi/pledgesetup";
                }

                // These checks matter mostly outside UAT, where the IDs and key come from key data
                // and may be empty.
                if (string.IsNullOrEmpty(cmId) || string.IsNullOrEmpty(tmId))
                {
                    this.showErrorMsg("❗ TMID and CMID not available in setup. Please provide TMID and CMID");
                    return;
                }

                if (string.IsNullOrEmpty(soapApiKey))
                {
                    this.showErrorMsg("❗ API Key missing. Please provide the API Key");
                    return;
                }

                Debug.WriteLine("DP ID: " + brokerDPID);
                Debug.WriteLine("UCC: " + uccId);

                Debug.WriteLine("Pledgor DP ID: " + pledgorDpId);
                Debug.WriteLine("Pledgor IN: " + pledgorDpCode);
                Debug.WriteLine("Pledgor Client: " + pledgorClientId);
                Debug.WriteLine("Pledgor BOID: " + pledgorBOID);

                Debug.WriteLine("Pledgee DP ID: " + pledgeeDpId);
                Debug.WriteLine("Pledgee IN: " + pledgeeDpCode);
                Debug.WriteLine("Pledgee BOID: " + pledgeeBOID);

                Debug.WriteLine("CC ID: " + cmId);
                Debug.WriteLine("TM ID: " + tmId);

                string pledgeDetails = "";
                int numOfSecurities = 0;
                if (dtSecurities != null)
                {
                    // Only checked rows are processed; unchecked rows are skipped without changing
                    // any counter.
                    foreach (DataRow row in dtSecurities.Rows)
                    {
                        string isin = row["ISIN"].ToString();
                        string isinName = row["ISINName"].ToString();
                        int quantity = (int)row["Quantity"];

                        // IDs follow the chk_<ISIN> and txtQty_<ISIN> pattern set in
                        // CreateDynamicControls.
                        CheckBox chk = (CheckBox)phSecurities.FindControl("chk_" + isin);
                        TextBox txt = (TextBox)phSecurities.FindControl("txtQty_" + isin);

                        if (chk != null && chk.Checked && txt != null)
                        {
                            isRowChecked = true;

                            int reqQty = 0;

                            // The quantity must parse as a positive int and not exceed the
                            // available amount. The first failing row shows an error and returns,
                            // so nothing is saved or sent for the whole request.
                            if (int.TryParse(txt.Text.Trim(), out reqQty) && reqQty > 0)
                            {
                                if (reqQty <= quantity)
                                {
                                    numOfSecurities++;

                                    // Each included security gets its own internal reference and
                                    // pledgor reference from separate serial counters.
                                    string NewRequestPledgeOrderId = GetNewMPISerial(keyTypeIntReff); // Unique Order Id - should be at security level
                                    string NewPledgorReff = GetNewMPISerial(keyTypePledgorReff);
                                    // The per-ISIN request ID is a timestamp to ten-thousandths of
                                    // a second plus the running count. Example: the second
                                    // security gets "...20240315101530123" + "4" + "2" style
                                    // suffixes, ending in "2".
                                    string isinrequestid = DateTime.Now.ToString("yyyyMMddHHmmssffff") + numOfSecurities.ToString();
                                    // Uses the latest RATE for the ISIN from DPPRICE by ACTDATE;
                                    // an empty result counts as 0 below.
                                    string rate = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized("select top 1 RATE from " + ssConnApp.oApp.cDbName + "..DPPRICE where ISINCD=@ISINCD order by ACTDATE desc", new Dictionary<string, object> { { "@ISINCD", isin } });


                                    string testIsin = "";
                                    string testIsinRate = "";

                                    if (isUAT)
                                    {
                                        testIsin = ini.Read("CDSLMPI", "isin");
                                        testIsinRate = ini.Read("CDSLMPI", "isinRate");

                                        // INI test values override the real ISIN and rate only
                                        // when they are non-empty.
                                        isin = string.IsNullOrEmpty(testIsin) ? isin : testIsin;
                                        rate = string.IsNullOrEmpty(testIsinRate) ? rate : testIsinRate;
                                    }

                                    // Value is rate times requested quantity. Example: rate 250.5
                                    // and quantity 10 give 2505.0. A missing or zero rate gives 0,
                                    // which stops the whole request.
                                    decimal val = (string.IsNullOrEmpty(rate) ? 0 : Convert.ToDecimal(rate)) * reqQty;
                                    if (val <= 0)
                                    {
                                        this.showErrorMsg($"❗ {isinName}: Rate not found in Database, quantity available ({quantity})");
                                        return;
                                    }
                                    // Entries are comma-joined so they can be placed inside the
                                    // isindtls JSON array.
                                    if (!string.IsNullOrEmpty(pledgeDetails)) pledgeDetails += ",";
                                    pledgeDetails += "{\"prfnumber\":\"" + NewRequestPledgeOrderId + "\",\"pledgorintref\":\"" + NewPledgorReff + "\",\"isinreqid\":\"" + isinrequestid + "\",\"isin\":\"" + isin + "\",\"quantity\":\"" + reqQty.ToString() + "\",\"value\":\"" + val.ToString() + "\",\"segmentid\":\"" + this.cboSegment.SelectedItem.Value + "\",\"cmid\":\"" + cmId + "\",\"reasoncode\":\"" + reasoncode + "\"}";

                                    // With a test ISIN set, only the first valid selected security
                                    // is sent and the loop stops.
                                    if (!string.IsNullOrEmpty(testIsin))
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    this.showErrorMsg($"❗ {isinName}: Quantity exceeds available ({quantity})");
                                    return;
                                }
                            }
                            else
                            {
                                this.showErrorMsg("❗ " + isinName + ": Invalid pledge quantity");
                                return;
                            }
                        }
                    }
                }

                // Reaching this point with a checked row means at least one entry was added,
                // because every other checked-row path returns early.
                if (!isRowChecked)
                {
                    this.showErrorMsg("No securities selected.");
                    return;
                }

                // reqtime is formatted ddMMyyyyHHmmss and is also saved with the order.
                string reqtime = DateTime.Now.ToString("ddMMyyyyHHmmss");
                // The request JSON is built by string concatenation around the values gathered
                // above; the executiondate is today's date as ddMMyyyy.
                string jsonstring = "{\"pledgeidentifier\":\"" + pledgeidentifier + "\",\"reqtime\":\"" + reqtime + "\",\"pledgorboid\":\"" + pledgorBOID + "\",\"pledgeeboid\":\"" + pledgeeBOID + "\",\"executiondate\":\"" + DateTime.Now.ToString("ddMMyyyy") + "\",\"expirydate\":\"" + expirydate + "\",\"uccid\":\"" + uccId + "\",\"exid\":\"" + exchange + "\",\"entityidentifier\":\"" + entityidentifier + "\",\"tmid\":\"" + tmId + "\",\"remarks\":\"" + remarks + "\",\"returnurl\":\"" + url + "\",\"isindtls\": [" + pledgeDetails + "]}";

                // The whole JSON is encrypted with the API key, and the result is placed
                // HTML-encoded in the pledgedtls field.
                string encData = CommonFunctions.aesEncryptString(jsonstring, soapApiKey, false);
                // The request reference is drawn only after validation, so failed requests use up
                // no PLEDGE serial.
                string reqid = GetNewMPISerial(keyTypeRequestReference);

                // This markup replaces the page response: a hidden form with dpid, reqid, version
                // and the encrypted details that script submits to postUrl at once.
                string strform = @"
                            <form id='frmpledge' name='frmpledge' method='post' action='" + postUrl + @"'>
                                <input type='hidden' name='dpid' value='" + brokerDPID + @"' />
                                <input type='hidden' name='reqid' value='" + reqid + @"' />
                                <input type='hidden' name='version' value='1.0' />
                                <input type='hidden' name='pledgedtls' value='" + HttpUtility.HtmlEncode(encData) + @"' />
                            </form>
                            <script type='text/javascript'>
                                document.forms['frmpledge'].submit();
                            </script>";

                // The order row is written before the browser is sent on. If the insert fails, the
                // user sees an error and no request is posted.
                bool isSave = Save_Transaction(reqid, pledgeidentifier, brokerDPID, reqtime, numOfSecurities, jsonstring, pledgorDpId, pledgorDpCode, pledgorClientId, pledgeeDpId, pledgeeDpCode, pledgeeClientId, postUrl, tmId, cmId);
                if (!isSave)
                {
                    this.showErrorMsg("❗ Unable to save data");
                    return;
                }
                Response.Write(strform);
                // Response.End stops the rest of the page lifecycle, so only the auto-submit form
                // reaches the browser.
                Response.End();
            }
        }
        /// <summary>
        /// Inserts one MPIAPIOrders row holding the plain request JSON and the party details. Any
        /// exception is caught and reported as false.
        /// </summary>
        private bool Save_Transaction(string reqid, string pledgeidentifier, string brockerDPID, string reqtime, int numOfSecurities, string reqJson, string pledgorDpId, string pledgorDpCode, string pledgorClientId, string pledgeeDpId, string pledgeeDpCode, string pledgeeClientId, string url, string tmId, string cmId)
        {
            try
            {
                string query = @"INSERT INTO " + ssApp.oApp.SessionVars.cDbName + @"..MPIAPIOrders 
 (requestReference,subcd,transactionType,requestorId,channel,requestTime,exchange,segment,numOfSecurities,secDtls,pledgorDpId,pledgorDpCode,pledgorClientId,pledgorUCC,pledgeeDpId,pledgeeDpCode,pledgeeClientId,tmId,cmId,execDt,sessionid)
VALUES 
 (@requestReference,@subcd,@transactionType,@requestorId,@channel,@requestTime,@exchange,@segment,@numOfSecurities,@secDtls,@pledgorDpId,@pledgorDpCode,@pledgorClientId,@pledgorUCC,@pledgeeDpId,@pledgeeDpCode,@pledgeeClientId,@tmId,@cmId,@execDt,@sessionid)";
                using (SqlCommand cmd = new SqlCommand(query, ssConnApp.oApp.oDbEngine.oConnection))
                {
                    cmd.Parameters.AddWithValue("@requestReference", reqid);
                    cmd.Parameters.AddWithValue("@subcd", ssApp.oApp.SessionVars.Subcd);
                    cmd.Parameters.AddWithValue("@transactionType", pledgeidentifier);
                    cmd.Parameters.AddWithValue("@requestorId", brockerDPID);
                    cmd.Parameters.AddWithValue("@channel", "CDSL");
                    cmd.Parameters.AddWithValue("@requestTime", reqtime);
                    // Exchange and segment are read from the dropdowns, so in UAT they can differ
                    // from the INI exid sent in the JSON.
                    cmd.Parameters.AddWithValue("@exchange", cboExchange.Text);
                    cmd.Parameters.AddWithValue("@segment", cboSegment.Text);
                    cmd.Parameters.AddWithValue("@numOfSecurities", numOfSecurities);
                    cmd.Parameters.AddWithValue("@secDtls", reqJson);
                    cmd.Parameters.AddWithValue("@pledgorDpId", pledgorDpId);
                    cmd.Parameters.AddWithValue("@pledgorDpCode", pledgorDpCode);
                    cmd.Parameters.AddWithValue("@pledgorClientId", pledgorClientId);
                    cmd.Parameters.AddWithValue("@pledgorUCC", ssApp.oApp.SessionVars.UserName);
                    cmd.Parameters.AddWithValue("@pledgeeDpId", pledgeeDpId);
                    cmd.Parameters.AddWithValue("@pledgeeDpCode", pledgeeDpCode);
                    cmd.Parameters.AddWithValue("@pledgeeClientId", pledgeeClientId);
                    cmd.Parameters.AddWithValue("@tmId", tmId);
                    cmd.Parameters.AddWithValue("@cmId", cmId);
                    cmd.Parameters.AddWithValue("@SignData", url);
                    cmd.Parameters.AddWithValue("@execDt", garvaNor.ssFunctions.GetServerDateTime(false));
                    cmd.Parameters.AddWithValue("@sessionid", ssApp.oApp.SessionVars.cSessionId);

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
        /// Draws the next number from the GetNewSerial stored procedure, using a counter chosen by
        /// key type. The IntReff and OrderId counters are per year and return values such as
        /// "2425_17".
        /// </summary>
        private string GetNewMPISerial(string KeyType)
        {
            // Takes the last four digits of a database name like "DATA2425", giving "2425". A name
            // without four trailing digits is returned unchanged.
            string fiscalYear = Regex.Replace(ssApp.oApp.SessionVars.cDbName, @"^.+(\d{4})$", "$1");
            string SerialKey = "";
            if (KeyType == keyTypeRequestReference)
            {
                SerialKey = "PLEDGE";
            }

            if (KeyType == keyTypePledgorReff)
            {
                SerialKey = "PLEDGORREF";
            }

            // A key type that matches none of these checks leaves SerialKey empty and still calls
            // the procedure with it.
            if (KeyType == keyTypeIntReff) SerialKey = "PLDGINIT_" + fiscalYear;

            if (KeyType == keyTypeOrderId)
            {
                SerialKey = "MPIOrderId_" + fiscalYear;
            }

            // The procedure is called with an increment of 1, and its output serial is selected as
            // the single returned field.
            string SerialNew = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(@"USE [" + ssApp.oApp.SessionVars.cDbName + @"]

                                                                            DECLARE @RC int
                                                                            DECLARE @cSerialKey varchar(200) = @newSerialKey
                                                                            DECLARE @nAutoIncrement int = 1
                                                                            DECLARE @nReturnSerial int

                                                                            EXECUTE @RC = [dbo].[GetNewSerial] 
                                                                               @cSerialKey
                                                                              ,@nAutoIncrement
                                                                              ,@nReturnSerial OUTPUT

                                                                          select @nReturnSerial", new Dictionary<string, object> { { "@newSerialKey", SerialKey } });

            if (KeyType == keyTypeIntReff || KeyType == keyTypeOrderId)
            {
                return fiscalYear + "_" + SerialNew;
            }
            else
            {
                return SerialNew;
            }
        }

        /// <summary>
        /// Builds the securities grid: a header row, then one row per ISIN with a checkbox, name,
        /// ISIN, available quantity and a pledge quantity textbox. It runs on the first "SecDtls"
        /// click and again on each postback.
        /// </summary>
        private void CreateDynamicControls(DataTable dtSecurities)
        {
            // Clearing first stops a second call in the same request from adding duplicate
            // chk_/txtQty_ IDs, which ASP.NET rejects.
            phSecurities.Controls.Clear(); // Remove old controls to prevent UniqueID issues

            // Create Table
            Table tbl = new Table();
            tbl.CssClass = "table table-hover table-bordered table-striped";

            // Table Header
            TableHeaderRow headerRow = new TableHeaderRow();
            headerRow.Cells.Add(new TableHeaderCell { Text = "Select" });
            headerRow.Cells.Add(new TableHeaderCell { Text = "ISIN Name" });
            headerRow.Cells.Add(new TableHeaderCell { Text = "ISIN" });
            headerRow.Cells.Add(new TableHeaderCell { Text = "Available Quantity" });
            headerRow.Cells.Add(new TableHeaderCell { Text = "Pledge Quantity" });
            tbl.Rows.Add(headerRow);


            // Table Rows
            foreach (DataRow row in dtSecurities.Rows)
            {
                TableRow tableRow = new TableRow();

                string isin = row["ISIN"].ToString();
                string isinName = row["ISINName"].ToString();
                int quantity = (int)row["Quantity"];

                // Control IDs come from the ISIN, so each ISIN must appear only once in the table.
                CheckBox chk = new CheckBox
                {
                    ID = "chk_" + isin
                };
                // The checkbox's client onchange passes the ISIN and available quantity to the
                // page script function handleCheckboxChange.
                chk.Attributes.Add("onchange", "handleCheckboxChange('" + isin + "','" + quantity.ToString() + "')");

                TableCell selectCell = new TableCell();
                selectCell.Controls.Add(chk);
                tableRow.Cells.Add(selectCell);

                tableRow.Cells.Add(new TableCell { Text = isinName });
                tableRow.Cells.Add(new TableCell { Text = isin });
                tableRow.Cells.Add(new TableCell { Text = quantity.ToString() });

                TextBox txt = new TextBox { ID = "txtQty_" + isin, CssClass = "form-control input-sm", Width = 80 };
                TableCell qtyCell = new TableCell();
                qtyCell.Controls.Add(txt);
                tableRow.Cells.Add(qtyCell);

                tbl.Rows.Add(tableRow);
            }

            this.phSecurities.Controls.Add(tbl);
        }
        /// <summary>
        /// Renders a control into an HTML string through a StringWriter-backed HtmlTextWriter.
        /// </summary>
        private string GetControlHtml(Control ctrl)
        {
            using (var sw = new System.IO.StringWriter())
            {
                var htw = new System.Web.UI.HtmlTextWriter(sw);
                ctrl.RenderControl(htw);
                return sw.ToString();
            }
        }
    }
}
