/*
 * Builds, signs and stores a pledge order request for the logged-in client from their current free
 * holdings. On first load, Page_Load checks login and licence, then fills the pledgor and pledgee
 * combo boxes, each with a first-row default copied into hidden fields. btnMPIOrder_Click parses
 * the chosen accounts, confirms the pledgor belongs to the session's subcd, and loads sellable
 * quantities. Up to 99 rows go straight to JSON. Larger sets go to a checkbox list, and
 * btn99CustomOrderRequest_Click builds the JSON from the ticked items. submitMPIRqst then
 * assembles the request string, signs it, writes it to MPIAPIOrders, and leaves the request values
 * in public fields. The JSON builders set nSeqNo, and submitMPIRqst reads it as numOfSecurities,
 * so they must run first.
 */
namespace Connect_DotNet.NSDL_MPI
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Diagnostics;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using DevExpress.Web;

    public partial class Order : commonPageClass
    {
        /// <summary>
        /// Set on every load from the "api_nsdlPledgeType" key; only the exact trimmed text "UAT"
        /// makes it true, which switches posturl to the test endpoint.
        /// </summary>
        private bool IsTesting = false;
        public string posturl = "https://dematgw.nsdl.com/mpi-service/v1/public/mpi/orders";
        public string transactionType = "MPI";
        public const string keyTypeIntReff = "IntReff";
        public const string keyTypeRequestReference = "RequestReference";
        public const string keyTypeOrderId = "OrderId";
        public string requestor;
        public string requestorId;
        public string requestReference;
        public string channel;
        public string orderReqDtls;
        public string requestTime;
        public string urlSignData;
        public string digitalSignature;
        /// <summary>
        /// Running count of securities written into the secDtls JSON. It is reset and incremented
        /// by the JSON builders and later sent as numOfSecurities, so it is only correct after a
        /// builder has run in the same request.
        /// </summary>
        private int nSeqNo = 0;


        /// <summary>
        /// Hides the base Page_Load with new and calls it first. The session-derived hidden fields
        /// are refreshed on every request, including postbacks, and setup runs only on the first
        /// GET.
        /// </summary>
        protected new void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // The ternary is redundant with the comparison itself: any other value, including an
            // empty key, leaves the production endpoint in place.
            IsTesting = garvaNor.ssFunctions.GetKeyData("api_nsdlPledgeType", "", 0).Trim() == "UAT" ? true : false;
            if (IsTesting)
            {
                posturl = "https://eservices-test.nsdl.com/mpi-service/v1/public/mpi/orders";
            }

            // Rewritten from the session on each request, after posted values are loaded.
            // Ownership checks that read hdnSubcd therefore always use the server-side subcd, not
            // whatever the browser sent back.
            hdnSubcd.Value = ssApp.oApp.SessionVars.Subcd;
            hdnUCC.Value = ssApp.oApp.SessionVars.UserName;

            if (!Page.IsPostBack)
            {
                imgpleasewait.Visible = false;

                // An empty UserName means no session login. The input table is hidden and the
                // method returns before any database lookups or combo binding.
                if (string.IsNullOrEmpty(hdnUCC.Value))
                {
                    imgpleasewait.Visible = false;
                    tblInput.Visible = false;
                    lblmsg.Visible = true;
                    lblmsg.Text = "You are trying to make pledge request without login !!! Please Login......";
                    ScriptManager.RegisterClientScriptBlock(Page, GetType(), "alertMessage", "alert('You are trying to make pledge request without login !!!')", true);
                    return;
                }
                // The licence check is bypassed whenever a debugger is attached, so local
                // debugging works without the MPIAPI licence.
                if (!garvaNor.ssFunctions.IsLicenseAvailable("MPIAPI") && !Debugger.IsAttached)
                {
                    imgpleasewait.Visible = false;
                    tblInput.Visible = false;
                    lblmsg.Visible = true;
                    lblmsg.Text = "You do not have licence for MPI API! Please contact Northwind Systems for support. !!!";
                    ScriptManager.RegisterClientScriptBlock(Page, GetType(), "alertMessage", "alert('" + lblmsg.Text + "')", true);
                    return;
                }

                string cDescr = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(
                    garvaNor.ssFunctions.GetDbTableName("DLMAST"), "DESCR", "SUBCD = @Subcd ",
                    new Dictionary<string, object>() { { "@Subcd", hdnSubcd.Value } }
                );
                // Shows the DLMAST description followed by the login in brackets, e.g. a DESCR of
                // "ABC LTD" and UCC "C001" gives "ABC LTD [ C001 ]".
                txtName.Text = cDescr + " [ " + hdnUCC.Value + " ]";

                #region Pledgor Details
                getPledgorDetails();
                #endregion


                #region Pledgee Details
                getPledgeeDetails("NSDL");
                #endregion
            }
        }

        /// <summary>
        /// Main submit path. A combo value of "IN300001#1234#D01" splits into DP id "IN300001",
        /// client id "1234" and DP code "D01". Without a '#' in the value, the hidden fields keep
        /// the defaults set when the page was first bound.
        /// </summary>
        protected void btnMPIOrder_Click(object sender, EventArgs e)
        {
            if (Regex.Match(Convert.ToString(cboPledgor.Value), @"#").Success)
            {
                hdnPledgorDpId.Value = cboPledgor.Value.ToString().Split('#')[0].Trim();
                hdnPledgorClientId.Value = cboPledgor.Value.ToString().Split('#')[1].Trim();
                hdnPledgorDpCode.Value = cboPledgor.Value.ToString().Split('#')[2].Trim();
            }

            // Pledgee values carry four '#'-separated parts, DPID#CLIENTID#CLIENTNAME#DPCODE. The
            // third part, the pledgee client name, becomes the requestor.
            if (Regex.Match(Convert.ToString(cboPledgee.Value), @"#").Success)
            {
                hdnPledgeeDpId.Value = cboPledgee.Value.ToString().Split('#')[0].Trim();
                hdnPledgeeClientId.Value = cboPledgee.Value.ToString().Split('#')[1].Trim();
                requestor = cboPledgee.Value.ToString().Split('#')[2].Trim();
                hdnPledgeeDpCode.Value = cboPledgee.Value.ToString().Split('#')[3].Trim();
                // A blank client name falls back to the COLIST description for the pledgee DP id.
                if (string.IsNullOrEmpty(requestor))
                {
                    requestor = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(
                                "select DESCR from  " + Connect_DotNet.ssConnApp.oApp.cAdminDbName + "..colist where DPID=@PledgeeDpId ",
                                new Dictionary<string, object>() { { "@PledgeeDpId", hdnPledgeeDpId.Value } }
                                );
                }
            }
            // Persisted so that submitMPIRqst, possibly reached on a later postback from the
            // securities modal, can reload the requestor.
            hdnRequestor.Value = requestor;

            // Rejects the order unless a Primary cdmast row links the session subcd to this DP id
            // and client id. This stops a tampered combo value from pledging another client's
            // account.
            if (!IsPledgorAccountOfSubcd(hdnPledgorDpId.Value, hdnPledgorClientId.Value))
            {
                imgpleasewait.Visible = false;
                tblInput.Visible = false;
                lblmsg.Visible = true;
                lblmsg.Text = "Selected pledgor account does not belong to the logged-in client!!!";
                return;
            }

            // Rows come back with quantity already scaled by 1000, and zero or negative balances
            // already removed.
            DataTable tblSecurities = getSecDtlsDataTable("NSDL");

            if (tblSecurities.Rows.Count == 0)
            {
                imgpleasewait.Visible = false;
                tblInput.Visible = false;
                lblmsg.Visible = true;
                lblmsg.Text = "You are trying to make pledge request without having Securities quantity!!!";
            }
            else if (tblSecurities.Rows.Count > 99)
            {
                // Bind and open Modal for Securities selection for Pledge Transaction
                BindCheckBoxListSecurities(tblSecurities);
                // More than 99 holdings exceed what one request may carry. The list is bound
                // instead, and this flag records that the securities modal should be shown so the
                // user can pick a subset.
                hdnSecuritiesModalOpen.Value = "1";
            }
            else
            {
                // Must run before submitMPIRqst because it sets nSeqNo, which becomes
                // numOfSecurities.
                string secDtls = getSecDtlsJSON_DataTable(tblSecurities);

                submitMPIRqst(secDtls);
            }
        }

        #region Private Methodes
        /// <summary>
        /// Returns true when at least one Primary cdmast row matches. Both btnMPIOrder_Click and
        /// btn99CustomOrderRequest_Click call it before submitting. The database name is
        /// concatenated in, while the identifiers are passed as parameters.
        /// </summary>
        private bool IsPledgorAccountOfSubcd(string dpId, string clientId)
        {
            string qry = @"USE [" + ssApp.oApp.SessionVars.cDbName + @"] 
                                select count(*) from cdmast 
                                join dpmast on cdmast.dpcode=dpmast.DPCODE 
                                where cdmast.subcd=@Subcd AND cdmast.clientid=@ClientId AND dpmast.dpid=@DpId AND cdmast.[TYPE]='Primary'";
            using (SqlCommand cmd = new SqlCommand(qry, Connect_DotNet.ssConnApp.oApp.oDbEngine.oConnection))
            {
                cmd.Parameters.AddWithValue("@Subcd", hdnSubcd.Value);
                cmd.Parameters.AddWithValue("@ClientId", clientId);
                cmd.Parameters.AddWithValue("@DpId", dpId);
                return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
            }
        }

        /// <summary>
        /// Expects secDtls to be a JSON array string and nSeqNo to match its element count. Each
        /// call takes fresh serial numbers from GetNewMPISerial, so repeated clicks consume serials
        /// even if saving later fails.
        /// </summary>
        private void submitMPIRqst(string secDtls)
        {
            requestor = hdnRequestor.Value;

            // One server timestamp feeds both execDt ("dd-MM-yyyy") and requestTime, so the two
            // agree on the date.
            DateTime timeNow = Convert.ToDateTime(garvaNor.ssFunctions.GetServerDateTime(false));
            requestReference = GetNewMPISerial(keyTypeRequestReference);
            channel = cboMethod.Value.ToString();

            requestorId = garvaNor.ssFunctions.GetKeyData("BrokerIdKEY", "", 0);
            string tmId = garvaNor.ssFunctions.GetKeyData("TmIdKEY", "", 0);
            string cmId = garvaNor.ssFunctions.GetKeyData("CmIdKEY", "", 0);
            // Drawn from a year-scoped serial key, giving the form "<year>_<n>".
            string cBrokerOrderNo = GetNewMPISerial(keyTypeOrderId);


            // JSON is assembled by string concatenation. Only isinNm inside secDtls is escaped;
            // the other values are inserted as they are. exchangeCd and segment use the selected
            // item values, while Save_Transaction stores the display Text.
            orderReqDtls = "{\"orderDtls\":"
                                + "{\"brokerOrderNo\":" + "\"" + cBrokerOrderNo + "\","
                                + "\"exchangeCd\":" + "\"" + cboExchange.SelectedItem.Value + "\","
                                + "\"segment\":" + "\"" + cboSegment.SelectedItem.Value + "\","
                                + "\"numOfSecurities\":" + "\"" + nSeqNo + "\","
                                + "\"secDtls\": " + secDtls + "},"
                           + "\"pledgeDtls\":"
                                + "{\"pledgorDpId\":" + "\"" + hdnPledgorDpId.Value + "\","
                                + "\"pledgorClientId\":" + "\"" + hdnPledgorClientId.Value + "\","
                                + "\"pledgorUCC\":" + "\"" + hdnUCC.Value + "\","
                                + "\"pledgeeDpId\":" + "\"" + hdnPledgeeDpId.Value + "\","
                                + "\"pledgeeClientId\":" + "\"" + hdnPledgeeClientId.Value + "\","
                                + "\"tmId\":" + "\"" + tmId + "\","
                                + "\"cmId\":" + "\"" + cmId + "\","
                                + "\"execDt\":" + "\"" + timeNow.ToString("dd-MM-yyyy") + "\"}}";

            // The "+0530" offset is fixed text, not derived from the server's time zone, so the
            // timestamp is correct only when server time is in that offset.
            requestTime = timeNow.ToString("yyyy-MM-dd") + "T" + timeNow.ToString("HH:mm:ss") + "+0530";

            // The signed payload is the endpoint URL with query-style parameters appended in this
            // exact order. Any change to the order or content changes what is signed and stored as
            // SignData.
            string data = posturl + "?transactionType=" + transactionType + "&requestor=" + requestor
                        + "&requestorId=" + requestorId + "&requestReference=" + requestReference
                        + "&channel=" + channel + "&orderReqDtls=" + orderReqDtls
                        + "&requestTime=" + requestTime;

            urlSignData = data;

            // The signer's output is kept in the public digitalSignature field and stored
            // alongside the exact input string in urlSignData.
            digitalSignature = DSCSigner.Encrypt(data);

            // hdnOrderClick is set to "1" only when the insert succeeds. A failed save leaves it
            // unchanged and raises a browser alert.
            bool bSaved = Save_Transaction(cBrokerOrderNo, nSeqNo, secDtls, tmId, cmId);

            if (!bSaved)
            {
                ScriptManager.RegisterClientScriptBlock(Page, GetType(), "alertMessage", "alert('Something went to wrong, Unable to save Data !!!')", true);
            }
            else
                hdnOrderClick.Value = "1";
        }
        /// <summary>
        /// Finds the active COLIST company code for the pledgor DP id and system. It then reads
        /// holdings from the latest hold date for that company.
        /// </summary>
        private DataTable getSecDtlsDataTable(string cSystem = "NSDL")
        {
            string cCo = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(
                        "select CO from " + Connect_DotNet.ssConnApp.oApp.cAdminDbName + "..COLIST where Inactive=0 " +
                        "AND [SYSTEM] =@cSystem AND DPID =@PledgorDpId",
                        new Dictionary<string, object>() { { "@cSystem", cSystem }, { "@PledgorDpId", hdnPledgorDpId.Value } }
                        );

            // quantity = (Balance − today's pending OT pledges) × 1000 as BIGINT. For example,
            // Balance 12.5 with 2 pending gives 10500. Only free (BLLOCK 'F') rows with BENTYPE
            // '11' for this client are returned, and pending pledges count only positive
            // quantities with a slip date of today or later.
            string qry = @"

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
                            where co=@co and holddate=@dMaxHoldDate and hold.benacnum=@PledgorClientId and BLLOCK='F' and BENTYPE='11'";


            DataTable tbl = new DataTable();
            using (SqlCommand cmd = new SqlCommand(qry, Connect_DotNet.ssConnApp.oApp.oDbEngine.oConnection))
            {
                cmd.Parameters.AddWithValue("@co", cCo);
                cmd.Parameters.AddWithValue("@PledgorClientId", hdnPledgorClientId.Value);
                SqlDataAdapter adp = new SqlDataAdapter(cmd);
                adp.Fill(tbl);
            }


            // Rows are collected first and removed afterwards, because removing from tbl.Rows
            // inside the foreach would invalidate the enumeration.
            List<DataRow> rowsToRemove = new List<DataRow>();

            foreach (DataRow row in tbl.Rows)
            {
                // Matches on text: "0" or a leading "-" is dropped. A NULL quantity converts to an
                // empty string and is kept.
                if (Convert.ToString(row["quantity"]) == "0" || Convert.ToString(row["quantity"]).StartsWith("-"))
                    rowsToRemove.Add(row);
            }

            rowsToRemove.ForEach(x => tbl.Rows.Remove(x));

            return tbl;
        }

        /// <summary>
        /// Each list item's value packs "isin##name##scaledQuantity" for getSecDtlsJSON_List to
        /// split later. Each row costs one ISINLIST lookup.
        /// </summary>
        private void BindCheckBoxListSecurities(DataTable tbl)
        {
            foreach (DataRow row in tbl.Rows)
            {
                string isinName = Connect_DotNet.ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(
                            "select (COMPNAME + ' ' + ISINSHORT) isinName from " + ssApp.oApp.SessionVars.cDbName + ".dbo.ISINLIST where ISINCD=@isin",
                            new Dictionary<string, object>() { { "@isin", row["isin"] } });
                // Names over 100 characters are cut to 96 plus "...", giving 99 characters.
                if (isinName.Length > 100)
                {
                    isinName = isinName.Substring(0, 96) + "...";
                }

                long nQty = 0;
                if (!String.IsNullOrEmpty(Convert.ToString(row["quantity"])))
                {
                    // Undoes the ×1000 scaling for display with integer division, so 10500 shows
                    // as 10 and any fractional part is dropped. The value field keeps the unscaled
                    // 10500.
                    nQty = Convert.ToInt64(row["quantity"]) / 1000;
                }

                ListItem secItem = new ListItem(" " + isinName + " - " + row["isin"] + " | Quantity - " + nQty, row["isin"] + "##" + isinName + "##" + row["quantity"], true);
                CheckBoxListSecurities.Items.Add(secItem);
            }
        }

        /// <summary>
        /// Resets nSeqNo and numbers the rows from 1. It emits one JSON object per row with the
        /// scaled quantity and empty lock-in fields. An empty table yields "[]" and nSeqNo 0.
        /// </summary>
        private string getSecDtlsJSON_DataTable(DataTable tbl)
        {
            string secDtls = "";
            this.nSeqNo = 0;
            foreach (DataRow row in tbl.Rows)
            {
                this.nSeqNo++;
                string isinName = Connect_DotNet.ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(
                                        "select (COMPNAME + ' ' + ISINSHORT) isinName from " + ssApp.oApp.SessionVars.cDbName + ".dbo.ISINLIST where ISINCD=@isin",
                                        new Dictionary<string, object>() { { "@isin", row["isin"] } }
                                    );
                if (isinName.Length > 100)
                {
                    isinName = isinName.Substring(0, 96) + "...";
                }

                // Compares by reference to the first row, so every element except the first gets a
                // leading comma.
                if (row != tbl.Rows[0])
                {
                    secDtls += ",";
                }
                secDtls += "{\"seqNo\":" + "\"" + this.nSeqNo + "\","
                                + "\"isin\":" + "\"" + row["isin"] + "\","
                                + "\"isinNm\":" + "\"" + System.Web.HttpUtility.JavaScriptStringEncode(isinName) + "\","
                                + "\"quantity\":" + "\"" + row["quantity"] + "\","
                                + "\"lockInReasonCode\":" + "\"" + "" + "\","
                                + "\"lockInReleaseDate\":" + "\"" + "" + "\"}";
            }
            return "[" + secDtls + "]";
        }

        /// <summary>
        /// Rebuilds the secDtls array from checked list items instead of the database. The ISIN,
        /// name and scaled quantity all come from the item's packed value, so no lookups run here.
        /// </summary>
        private string getSecDtlsJSON_List(List<ListItem> ListSecurities)
        {
            string secDtls = "";
            this.nSeqNo = 0;
            foreach (ListItem li in ListSecurities)
            {
                this.nSeqNo++;
                // Splits on the literal "##". Index 0 is the ISIN, 1 the name and 2 the scaled
                // quantity, so a value without two separators would leave the array too short.
                string[] valSpl = li.Value.Split(new string[] { "##" }, StringSplitOptions.None);
                string isinName = valSpl[1];
                if (isinName.Length > 100)
                {
                    isinName = isinName.Substring(0, 96) + "...";
                }

                if (li != ListSecurities[0])
                {
                    secDtls += ",";
                }
                secDtls += "{\"seqNo\":" + "\"" + this.nSeqNo + "\","
                                + "\"isin\":" + "\"" + valSpl[0] + "\","
                                + "\"isinNm\":" + "\"" + System.Web.HttpUtility.JavaScriptStringEncode(isinName) + "\","
                                + "\"quantity\":" + "\"" + valSpl[2] + "\","
                                + "\"lockInReasonCode\":" + "\"" + "" + "\","
                                + "\"lockInReleaseDate\":" + "\"" + "" + "\"}";
            }
            return "[" + secDtls + "]";
        }

        /// <summary>
        /// Combines the holdings query and JSON building in one pass, skipping zero and negative
        /// quantities inline. Unlike getSecDtlsJSON_DataTable, it does not reset nSeqNo before
        /// counting.
        /// </summary>
        private string getSecDtls(string cSystem = "NSDL")
        {
            string cCo = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(
                        "select CO from " + Connect_DotNet.ssConnApp.oApp.cAdminDbName + "..COLIST where Inactive=0 " +
                        "AND [SYSTEM] =@cSystem AND DPID =@PledgorDpId",
                        new Dictionary<string, object>() { { "@cSystem", cSystem }, { "@PledgorDpId", hdnPledgorDpId.Value } }
                        );

            string secDtls = "";
            string qry = @"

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
                            where co=@co and holddate=@dMaxHoldDate and hold.benacnum=@PledgorClientId and BLLOCK='F' and BENTYPE='11'";


            DataTable tbl = new DataTable();
            using (SqlCommand cmd = new SqlCommand(qry, Connect_DotNet.ssConnApp.oApp.oDbEngine.oConnection))
            {
                cmd.Parameters.AddWithValue("@co", cCo);
                cmd.Parameters.AddWithValue("@PledgorClientId", hdnPledgorClientId.Value);
                SqlDataAdapter adp = new SqlDataAdapter(cmd);
                adp.Fill(tbl);
            }
            foreach (DataRow row in tbl.Rows)
            {
                if (Convert.ToString(row["quantity"]) == "0" || Convert.ToString(row["quantity"]).StartsWith("-"))
                {
                    continue;
                }

                this.nSeqNo++;
                string isinName = Connect_DotNet.ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(
                                        "select (COMPNAME + ' ' + ISINSHORT) isinName from " + ssApp.oApp.SessionVars.cDbName + ".dbo.ISINLIST where ISINCD=@isin",
                                        new Dictionary<string, object>() { { "@isin", row["isin"] } }
                                    );
                if (isinName.Length > 100)
                {
                    isinName = isinName.Substring(0, 96) + "...";
                }

                if (row != tbl.Rows[0])
                {
                    secDtls += ",";
                }
                secDtls += "{\"seqNo\":" + "\"" + this.nSeqNo + "\","
                                + "\"isin\":" + "\"" + row["isin"] + "\","
                                + "\"isinNm\":" + "\"" + System.Web.HttpUtility.JavaScriptStringEncode(isinName) + "\","
                                + "\"quantity\":" + "\"" + row["quantity"] + "\","
                                + "\"lockInReasonCode\":" + "\"" + "" + "\","
                                + "\"lockInReleaseDate\":" + "\"" + "" + "\"}";
            }
            return "[" + secDtls + "]";
        }

        /// <summary>
        /// Loads the subcd's Primary DP accounts into cboPledgor. The value is
        /// "dpid#clientid#dpcode", which btnMPIOrder_Click splits.
        /// </summary>
        private void getPledgorDetails()
        {
            string qryPledgor = @"USE [" + ssApp.oApp.SessionVars.cDbName + @"] 
                                select cdmast.clientid,cdmast.[TYPE] as CDType,cdmast.DPCODE,cdmast.POA_RECVD, (RTRIM(LTRIM(cdmast.clientid)) + ' - ' + RTRIM(LTRIM(dpmast.DESCR)) + ' - ' + RTRIM(LTRIM(dpmast.dpid)) + ' - ' + RTRIM(LTRIM(cdmast.dpcode))) as dpclientDescr, (dpmast.dpid + '#' + cdmast.clientid + '#' + cdmast.dpcode) as dpclientid, dpmast.dpid, dpmast.DESCR as DPDescr,dlmast.*
	                            from dlmast 
	                            join cdmast on dlmast.subcd=cdmast.subcd
	                            join dpmast on cdmast.dpcode=dpmast.DPCODE 
	                            where dlmast.subcd =@Subcd AND CDMAST.[TYPE]='Primary'";
            DataTable tblPledgor = new DataTable();

            using (SqlCommand cmd = new SqlCommand(qryPledgor, Connect_DotNet.ssConnApp.oApp.oDbEngine.oConnection))
            {
                cmd.Parameters.AddWithValue("@Subcd", hdnSubcd.Value);
                SqlDataAdapter adp = new SqlDataAdapter(cmd);
                adp.Fill(tblPledgor);
            }

            // Seeds the hidden fields with the first account so they hold a value even if the
            // combo's value is never split.
            if (tblPledgor.Rows.Count > 0)
            {
                hdnPledgorDpId.Value = tblPledgor.Rows[0]["dpid"].ToString();
                hdnPledgorClientId.Value = tblPledgor.Rows[0]["clientid"].ToString();
            }

            cboPledgor.DataSource = tblPledgor;
            cboPledgor.ValueField = "dpclientid";
            cboPledgor.TextField = "dpclientDescr";
            cboPledgor.DataBind();
        }

        /// <summary>
        /// Lists DPACMAST accounts whose TYPE contains one of the CMPA patterns. They are limited
        /// to DP ids starting with "IN", active, and sharing a DP code with one of the subcd's
        /// Primary cdmast rows.
        /// </summary>
        private void getPledgeeDetails(string type = "NSDL")
        {
            string qryPledgee = @"USE [" + ssApp.oApp.SessionVars.cDbName + @"] 
                                select DPMAST.DPID, substring(DPMAST.DPID, 1, 2) as DPF2, (DPMAST.DPID +'#'+PledgeeMain.CLIENTID + '#' + RTRIM(LTRIM(PledgeeMain.CLIENTNAME)) + '#' + RTRIM(LTRIM(PledgeeMain.DPCODE))) as DPclientid,  (RTRIM(LTRIM(PledgeeMain.CLIENTID)) + ' - ' + RTRIM(LTRIM(PledgeeMain.CLIENTNAME)) + ' - ' + RTRIM(LTRIM(DPMAST.DPID)) + ' - ' + RTRIM(LTRIM(PledgeeMain.DPCODE))) as PledgeeClient, PledgeeMain.*
                                from (select * from DPACMAST 
                                where TYPE like '%TMCM-CMPA%' or TYPE like '%TM-CMPA%' or TYPE like '%CM-CMPA%') as PledgeeMain
                                join DPMAST on DPMAST.DPCODE=PledgeeMain.DPCODE 
                                join cdmast on DPMAST.DPCODE=cdmast.DPCODE 
                                where 1=1 
                                AND substring(DPMAST.DPID, 1, 2)='IN' 
                                AND PledgeeMain.inActive=0 
                                AND cdmast.[type]='Primary' 
                                AND cdmast.subcd=@Subcd ";
            if (type == "NSDL")
            {
                qryPledgee += " AND substring(DPMAST.DPID, 1, 2)='IN' ";
            }

            DataTable tblPledgee = new DataTable();
            using (SqlCommand cmd = new SqlCommand(qryPledgee, Connect_DotNet.ssConnApp.oApp.oDbEngine.oConnection))
            {
                cmd.Parameters.AddWithValue("@Subcd", hdnSubcd.Value);
                SqlDataAdapter adp = new SqlDataAdapter(cmd);
                adp.Fill(tblPledgee);
            }

            if (tblPledgee.Rows.Count > 0)
            {
                // Defaults the hidden pledgee fields to the first row. The DP code is not seeded
                // here and is only set when the combo value is split.
                hdnPledgeeDpId.Value = tblPledgee.Rows[0]["DPID"].ToString();
                hdnPledgeeClientId.Value = tblPledgee.Rows[0]["CLIENTID"].ToString();
            }

            cboPledgee.DataSource = tblPledgee;
            cboPledgee.ValueField = "DPclientid";
            cboPledgee.TextField = "PledgeeClient";
            cboPledgee.DataBind();
        }

        /// <summary>
        /// Inserts one MPIAPIOrders row using the fields set by submitMPIRqst. Any exception,
        /// including a lost connection or constraint failure, is swallowed and reported only as
        /// false.
        /// </summary>
        private bool Save_Transaction(string cBrokerOrderNo, int numOfSecurities, string secDtls, string tmId, string cmId)
        {
            try
            {
                string qry = @"INSERT INTO " + ssApp.oApp.SessionVars.cDbName + @"..MPIAPIOrders 
                                (requestReference,subcd,transactionType,requestor,requestorId,channel,requestTime,digitalSignature,
                                brokerOrderNo,exchange,segment,numOfSecurities,secDtls,pledgorDpId,pledgorDpCode,pledgorClientId,pledgorUCC,
                                pledgeeDpId,pledgeeDpCode,pledgeeClientId,tmId,cmId,execDt,sessionid,SignData)
                                VALUES
                                (@requestReference,@subcd,@transactionType,@requestor,@requestorId,@channel,@requestTime,@digitalSignature,
                                @brokerOrderNo,@exchange,@segment,@numOfSecurities,@secDtls,@pledgorDpId,@pledgorDpCode,@pledgorClientId,
                                @pledgorUCC,@pledgeeDpId,@pledgeeDpCode,@pledgeeClientId,@tmId,@cmId,@execDt,@sessionid,@SignData)";

                using (SqlCommand cmd = new SqlCommand(qry, Connect_DotNet.ssConnApp.oApp.oDbEngine.oConnection))
                {
                    cmd.Parameters.AddWithValue("@requestReference", requestReference);
                    cmd.Parameters.AddWithValue("@subcd", hdnSubcd.Value);
                    cmd.Parameters.AddWithValue("@transactionType", transactionType);
                    cmd.Parameters.AddWithValue("@requestor", requestor);
                    cmd.Parameters.AddWithValue("@requestorId", requestorId);
                    // Channel is stored from the combo's current value, the same source
                    // submitMPIRqst used for the signed string.
                    cmd.Parameters.AddWithValue("@channel", cboMethod.Value);
                    cmd.Parameters.AddWithValue("@requestTime", requestTime);
                    cmd.Parameters.AddWithValue("@digitalSignature", digitalSignature);
                    cmd.Parameters.AddWithValue("@brokerOrderNo", cBrokerOrderNo);
                    cmd.Parameters.AddWithValue("@exchange", cboExchange.Text);
                    cmd.Parameters.AddWithValue("@segment", cboSegment.Text);
                    cmd.Parameters.AddWithValue("@numOfSecurities", numOfSecurities);
                    cmd.Parameters.AddWithValue("@secDtls", secDtls);
                    cmd.Parameters.AddWithValue("@pledgorDpId", hdnPledgorDpId.Value);
                    cmd.Parameters.AddWithValue("@pledgorDpCode", hdnPledgorDpCode.Value);
                    cmd.Parameters.AddWithValue("@pledgorClientId", hdnPledgorClientId.Value);
                    cmd.Parameters.AddWithValue("@pledgorUCC", hdnUCC.Value);
                    cmd.Parameters.AddWithValue("@pledgeeDpId", hdnPledgeeDpId.Value);
                    cmd.Parameters.AddWithValue("@pledgeeDpCode", hdnPledgeeDpCode.Value);
                    cmd.Parameters.AddWithValue("@pledgeeClientId", hdnPledgeeClientId.Value);
                    cmd.Parameters.AddWithValue("@tmId", tmId);
                    cmd.Parameters.AddWithValue("@cmId", cmId);
                    // Takes a second server time reading instead of reusing submitMPIRqst's
                    // timestamp, so it can differ slightly from the signed execDt and requestTime.
                    cmd.Parameters.AddWithValue("@execDt", garvaNor.ssFunctions.GetServerDateTime(false));
                    cmd.Parameters.AddWithValue("@sessionid", Convert.ToString(Session["connectSessionid"]));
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
        /// Takes the next number from the GetNewSerial procedure for the key chosen by KeyType. The
        /// year comes from trailing four digits of the database name, so "XYZ1234" gives "1234". A
        /// name without them is kept whole, because Regex.Replace returns the input unchanged when
        /// nothing matches.
        /// </summary>
        private string GetNewMPISerial(string KeyType)
        {
            string docYear = Regex.Replace(ssApp.oApp.SessionVars.cDbName, @"^.+(\d{4})$", "$1");
            string serialType = "";
            // RequestReference uses the key "PLEDGE" with no year suffix and returns the bare
            // number. An unrecognised KeyType leaves the key as an empty string.
            if (KeyType == keyTypeRequestReference)
            {
                serialType = "PLEDGE";
            }
            if (KeyType == keyTypeIntReff)
                serialType = "PLDGINIT_" + docYear;

            if (KeyType == keyTypeOrderId)
            {
                serialType = "MPIOrderId_" + docYear;
            }

            // Calls the procedure with an increment of 1 and selects its output parameter. The
            // returned serial text is whatever that value converts to.
            string cId = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(@"USE [" + ssApp.oApp.SessionVars.cDbName + @"]

                                                                            DECLARE @RC int
                                                                            DECLARE @cSerialKey varchar(200) = @newSerialKey
                                                                            DECLARE @nAutoIncrement int = 1
                                                                            DECLARE @nReturnSerial int

                                                                            EXECUTE @RC = [dbo].[GetNewSerial] 
                                                                               @cSerialKey
                                                                              ,@nAutoIncrement
                                                                              ,@nReturnSerial OUTPUT

                                                                          select @nReturnSerial",
                        new Dictionary<string, object>() { { "@newSerialKey", serialType } } );

            // Year-scoped keys return "<year>_<serial>", e.g. "1234_57".
            if (KeyType == keyTypeIntReff || KeyType == keyTypeOrderId)
            {
                return docYear + "_" + cId;
            }
            else
            {
                return cId;
            }
        }

        #endregion


        #region 99_CustomOrder_Request
        /// <summary>
        /// Handles the modal's submit. The ticked items must number between 1 and 99, and the
        /// pledgor must still belong to the session subcd, before the JSON is built and submitted.
        /// </summary>
        protected void btn99CustomOrderRequest_Click(object sender, EventArgs e)
        {
            List<ListItem> selected = CheckBoxListSecurities.Items.Cast<ListItem>().Where(li => li.Selected).ToList();

            // Zero ticked items stops here with a message, and nothing is submitted.
            if (selected.Count == 0 || selected == null)
            {
                imgpleasewait.Visible = false;
                tblInput.Visible = false;
                lblmsg.Visible = true;
                lblmsg.Text = "No securities selected! Please select 1 to 99 Securities manually!!!";
            }
            else if (selected.Count > 99)
            {
                imgpleasewait.Visible = false;
                tblInput.Visible = false;
                lblmsg.Visible = true;
                lblmsg.Text = selected.Count + " securities selected! Above 99 securities not allowed by NSDL at a time! Please select 1 to 99 Securities manually!!!";
            }
            else if (!IsPledgorAccountOfSubcd(hdnPledgorDpId.Value, hdnPledgorClientId.Value))
            {
                imgpleasewait.Visible = false;
                tblInput.Visible = false;
                lblmsg.Visible = true;
                lblmsg.Text = "Selected pledgor account does not belong to the logged-in client!!!";
            }
            else
            {
                // Must precede submitMPIRqst so that nSeqNo equals the number of selected items.
                string secDtls = getSecDtlsJSON_List(selected);

                submitMPIRqst(secDtls);
            }
        }
        #endregion
    }
}
