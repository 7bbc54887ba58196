/*
 * Records a transfer of a product's stock from the logged-in user to a branch employee, staff
 * member, sub-broker or lead. OnInitComplete works out which receiver types the user may use.
 * Page_Load then lists those types, and cboEntities_SelectedIndexChanged binds branches and shows
 * the stock in hand. The chosen type, or the chosen branch id, is kept in session as FilterId,
 * because the static GetCompletionList web method has no page instance and reads it from there to
 * pick its receiver query. SaveData checks the request against the displayed stock and inserts one
 * InvTrFile row.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web.SessionState;
using DevExpress.Web;
using garvaNor;

using TalmeDex;

namespace Connect_DotNet
{
    public partial class InventoryTransfer : shPageClass
    {
        /// <summary>
        /// FilterId is kept in session so each user's choice is separate and the static web method
        /// can reach it.
        /// </summary>
        private const string FilterIdSessionKey = "InventoryTransfer.FilterId";

        static string FilterId
        {
            get
            {
                HttpSessionState session = HttpContext.Current?.Session;
                // Returns "" when there is no current context or session, so the switch in
                // GetCompletionList falls to its default query.
                return (session?[FilterIdSessionKey] as string) ?? "";
            }
            set
            {
                HttpSessionState session = HttpContext.Current?.Session;
                // With no session the value is dropped. A null value is stored as "".
                if (session != null)
                {
                    session[FilterIdSessionKey] = value ?? "";
                }
            }
        }

        static string UserCode = "";

        bool AccessInvBranch = false;

        bool AccessInvStaff = false;

        bool AccessInvAP = false;
        
        bool AccessInvLead = false;

        /// <summary>
        /// Runs before Page_Load, so the access flags are ready when the receiver types are listed.
        /// </summary>
        protected override void OnInitComplete(EventArgs e)
        {
            base.OnInitComplete(e);

            string lookFor = "STF";

            // Sub-broker logins are checked against "AP" rights, and all other logins against
            // "STF".
            if (ssApp.oApp.SessionVars.cLoginType == "SUB-BROKER")
            {
                lookFor = "AP";
            }

            AccessInvBranch = ssApp.oApp.SessionVars.CanIssueRecieveInv(lookFor, "BRANCH");
            AccessInvStaff = ssApp.oApp.SessionVars.CanIssueRecieveInv(lookFor, "STAFF");
            AccessInvAP = ssApp.oApp.SessionVars.CanIssueRecieveInv(lookFor, "AP");
            AccessInvLead = ssApp.oApp.SessionVars.CanIssueRecieveInv(lookFor, "CLIENT");
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request.QueryString["buttonclicked"] != null)
            {
                SaveData();
            }

            if (Page.IsPostBack) return;

            string cmdText = "";

            cmdText = @"SELECT RTRIM(ProductCd) AS ProductCd,RTRIM(Descr) AS Descr 
					FROM " + CommonFunctions.getCurrentDbTableName("InvProduct") + @"
					WHERE ProductCd=@ProductCd";

            DataTable dt = new DataTable();

            using (SqlCommand cmd = new SqlCommand(cmdText, ssApp.oApp.SessionVars.oDbEngine.oConnection))
            {
                cmd.Parameters.AddWithValue("@ProductCd", Request.QueryString["ProductCd"]);

                SqlDataAdapter da = new SqlDataAdapter(cmd);

                da.Fill(dt);
            }

            txtProduct.Text = dt.Rows[0]["Descr"].ToString();

            txtProduct.Attributes.Add("ProductCd", dt.Rows[0]["ProductCd"].ToString());

            // Adds types in the order Branch, Staff, AP, Lead, each with the value that
            // GetCompletionList and ToType expect. The first one added becomes the default.
            if (AccessInvBranch)
            {
                cboEntities.Items.Add("Branch", "BRANCH");
            }

            if (AccessInvStaff)
            {
                cboEntities.Items.Add("Staff", "CRM");
            }

            if (AccessInvAP)
            {
                cboEntities.Items.Add("AP", "SUB-BROKER");
            }

            if (AccessInvLead)
            {
                cboEntities.Items.Add("Lead", "LEAD");
            }

            cboEntities.SelectedIndex = 0;

            // Called directly with nulls to set up the branch list, FilterId and the stock label
            // for the default type.
            cboEntities_SelectedIndexChanged(null, null);

            AutoCompleteExtender1.CompletionSetCount = 5;
        }

        [System.Web.Script.Services.ScriptMethod()]
        [System.Web.Services.WebMethod(EnableSession = true)]

        public static List<string> GetCompletionList(string prefixText, int count)
        {
            string cmdText = "";

            // Branch-type receivers are handled by the default case, because after a branch is
            // chosen FilterId holds that branch id instead of "BRANCH".
            switch (FilterId)
            {
                // Staff who are not mapped to a branch or sub-broker (MapType '' or 'NONE'). The
                // current user is left out.
                case "CRM":
                    cmdText = @"SELECT TOP " + count.ToString() + @" RTRIM(OrgCode) AS Code,RTRIM(Descr) + ' [' + RTRIM(OrgCode) + ']' AS Descr
							FROM " + CommonFunctions.getCurrentDbTableName("OrgTree") + @"
							WHERE OrgCode<>@UserCode AND (Descr LIKE '%' + @prefixText + '%' OR OrgCode LIKE '%' + @prefixText + '%') AND
							TreeType='STF' AND DesigCd='EMPLOYEE' AND (MapType = '' OR MapType='NONE')
							ORDER BY Descr ASC";
                    break;

                // Leads that have an 'OFFLINE' history entry. GROUP BY removes the duplicates the
                // history join would make. This query has no TOP, so count does not limit it.
                case "LEAD":
                    cmdText = @"SELECT RTRIM(L.LeadCd) AS Code,RTRIM(L.Descr) + ' [' + RTRIM(L.LeadCd) + ']' AS Descr
							FROM " + CommonFunctions.getCurrentDbTableName("LEADMAST") + @" AS L
							JOIN " + CommonFunctions.getCurrentDbTableName("LEADHISTORY") + @" AS LH ON L.LeadCd=LH.LeadCd
							WHERE LH.FormTypeCd='OFFLINE' AND (L.Descr LIKE '%' + @prefixText + '%' OR L.LeadCd LIKE '%' + @prefixText + '%')
							GROUP BY L.LeadCd,L.Descr
							ORDER BY L.Descr ASC";
                    break;

                // For sub-brokers the value returned is MapId, not OrgCode.
                case "SUB-BROKER":
                    cmdText = @"SELECT TOP " + count.ToString() + @" RTRIM(MapId) AS Code,RTRIM(Descr) + ' [' + RTRIM(MapId) + ']' AS Descr
							FROM " + CommonFunctions.getCurrentDbTableName("OrgTree") + @"
							WHERE OrgCode<>@UserCode AND (Descr LIKE '%' + @prefixText + '%' OR OrgCode LIKE '%' + @prefixText + '%') AND
							TreeType='STF' AND DesigCd='EMPLOYEE' AND MapType='SUBBR'
							ORDER BY Descr ASC";
                    break;

                default:
                    cmdText = @"SELECT TOP " + count.ToString() + @" RTRIM(OrgCode) AS Code,RTRIM(Descr) + ' [' + RTRIM(OrgCode) + ']' AS Descr
							FROM " + CommonFunctions.getCurrentDbTableName("OrgTree") + @"
							WHERE OrgCode<>@UserCode AND (Descr LIKE '%' + @prefixText + '%' OR OrgCode LIKE '%' + @prefixText + '%') AND
							TreeType='STF' AND DesigCd='EMPLOYEE' AND MapType='BRANCH' AND MapId=@FilterId
							ORDER BY Descr ASC";
                    break;
            }

            DataTable dt = new DataTable();

            using (SqlCommand cmd = new SqlCommand(cmdText, ssApp.oApp.SessionVars.oDbEngine.oConnection))
            {
                // All three parameters are added whatever the query is. Each query uses only the
                // ones it names.
                cmd.Parameters.AddWithValue("@UserCode", ssApp.oApp.SessionVars.UserCode ?? "");

                cmd.Parameters.AddWithValue("@prefixText", prefixText);

                cmd.Parameters.AddWithValue("@FilterId", FilterId);

                SqlDataAdapter da = new SqlDataAdapter(cmd);

                da.Fill(dt);
            }

            List<string> customers = new List<string>();

            foreach (DataRow dr in dt.Rows)
            {
                // Each entry carries the display text and the code as its value.
                customers.Add(AjaxControlToolkit.AutoCompleteExtender.CreateAutoCompleteItem(dr["Descr"].ToString(), dr["Code"].ToString()));
            }

            return customers;
        }

        protected void cboBranches_SelectedIndexChanged(object sender, EventArgs e)
        {
            txtEntity.Text = "";

            // Replaces the "BRANCH" value set by cboEntities_SelectedIndexChanged with the branch
            // id, so suggestions are limited to that branch's employees.
            FilterId = cboBranches.Value.ToString();
        }

        protected void cboEntities_SelectedIndexChanged(object sender, EventArgs e)
        {
            txtEntity.Text = "";

            lblStockInHand.Text = "";

            // With no permitted types, the cleared fields are left empty and no stock is computed.
            if (cboEntities.Items.Count == 0) return;

            string cmdText = "";

            // The branch picker is shown only for the Branch type.
            lblBranch.Visible = (cboEntities.Value.ToString() == "BRANCH");

            cboBranches.Visible = lblBranch.Visible;



            // FilterId must be set before the branch handler below runs, because that handler then
            // overwrites it with the branch id.
            FilterId = cboEntities.Value.ToString();

            if (cboEntities.Value.ToString() == "BRANCH")
            {
                cmdText = @"SELECT RTRIM(BranchId) AS BranchId,RTRIM(BranchName) AS BranchName 
						FROM " + CommonFunctions.getCurrentDbTableName("Branches") + @"
						WHERE BranchId<>''
						ORDER BY BranchName ASC";

                SqlDataAdapter da = new SqlDataAdapter(cmdText, ssApp.oApp.SessionVars.oDbEngine.oConnection);

                DataTable dt = new DataTable();

                da.Fill(dt);

                cboBranches.TextField = "BranchName";

                cboBranches.ValueField = "BranchId";

                cboBranches.DataSource = dt.DefaultView;

                cboBranches.DataBind();

                cboBranches.SelectedIndex = 0;

                // Sets FilterId to the first listed branch id.
                cboBranches_SelectedIndexChanged(null, null);
            }

            double StockAtHO = 0; double StockAtBranch = 0;

            string table = CommonFunctions.getCurrentDbTableName("InvTrFile");

            string ExtraWhere = " AND [To]=@UserCode";

            string ExtraWhere2 = " AND [From]=@UserCode";

            // Users with branch access are treated as head office. Their stock is all
            // InvProductStock quantity for the product minus every transfer of it. Other users get
            // quantity received minus quantity sent, taken from InvTrFile. For example, 50
            // received and 20 sent gives 30 in hand.
            if (AccessInvBranch)
            {
                table = CommonFunctions.getCurrentDbTableName("InvProductStock");

                ExtraWhere = "";

                ExtraWhere2 = "";
            }

            cmdText = @"SELECT SUM(Qty)
					FROM " + table + @" 
					WHERE ProductCd=@ProductCd " + ExtraWhere;

            SqlCommand cmd = new SqlCommand(cmdText, ssApp.oApp.SessionVars.oDbEngine.oConnection);
            cmd.Parameters.AddWithValue("@ProductCd", txtProduct.Attributes["ProductCd"]);
            cmd.Parameters.AddWithValue("@UserCode", ssApp.oApp.SessionVars.UserCode ?? "");
            object Totals = cmd.ExecuteScalar();
            // SUM gives NULL when no rows match, and this counts it as 0.
            Totals = (Totals == DBNull.Value) ? 0 : Totals;
            StockAtHO = Convert.ToDouble(Totals.ToString());

            cmdText = @"SELECT SUM(Qty) 
					FROM " + CommonFunctions.getCurrentDbTableName("InvTrFile") + @" 
					WHERE ProductCd=@ProductCd " + ExtraWhere2;

            cmd = new SqlCommand(cmdText, ssApp.oApp.SessionVars.oDbEngine.oConnection);
            cmd.Parameters.AddWithValue("@ProductCd", txtProduct.Attributes["ProductCd"]);
            cmd.Parameters.AddWithValue("@UserCode", ssApp.oApp.SessionVars.UserCode ?? "");
            Totals = cmd.ExecuteScalar();
            Totals = (Totals == DBNull.Value) ? 0 : Totals;
            StockAtBranch = Convert.ToDouble(Totals.ToString());

            double StockInHand = StockAtHO - StockAtBranch;

            lblStockInHand.Text = StockInHand.ToString();
        }

        private void SaveData()
        {
            double Available;
            // If the label does not parse, Available stays 0, so any positive quantity is refused.
            double.TryParse(lblStockInHand.Text, out Available);

            CommonFunctions oJSON = new CommonFunctions();

            string strerr = "";

            // The type is required only while its combo is visible.
            if ((cboEntities.Text == "") && (cboEntities.Visible))
            {
                strerr += "Please select a type . . . !<br/>";
            }

            if (txtEntity.Text == "")
            {
                strerr += "Please select a receiver . . . !<br/>";
            }

            double Quantity;
            if (!double.TryParse(txtQuantity.Text, out Quantity) || Quantity <= 0)
            {
                strerr += "Please enter quantity . . . !<br/>";
            }

            // If the quantity did not parse, Quantity is 0 and this check adds nothing. With 30 in
            // hand, a request for 40 is refused here.
            if (Quantity > Available)
            {
                strerr += "Requested quantity cannot be greater than stock in hand . . . !<br/>";
            }

            if (strerr != "")
            {
                oJSON.GetJson(Response, strerr, false);
                return;
            }

            string cmdText = "";

            // "1=2" loads only the InvTrFile columns, so one new row can be added and inserted.
            cmdText = @"SELECT * FROM " + CommonFunctions.getCurrentDbTableName("InvTrFile") + @" WHERE 1=2";

            SqlDataAdapter daData = new SqlDataAdapter(cmdText, ssApp.oApp.SessionVars.oDbEngine.oConnection);

            daData.SqlBuildCommands();

            DataTable dtData = new DataTable();

            daData.Fill(dtData);

            DataRow drData = dtData.NewRow();

            drData["npk"] = 0;

            drData["ProductCd"] = txtProduct.Attributes["ProductCd"];

            drData["TrDate"] = ssFunctions.GetServerDateTime(false);

            drData["From"] = ssApp.oApp.SessionVars.UserCode;

            // The receiver code is read from hdnEntity, not from the text in txtEntity.
            drData["To"] = hdnEntity.Value;

            drData["Qty"] = txtQuantity.Text;

            // Head-office users are recorded as "HO", and others by their login type.
            if (AccessInvBranch)
            {
                drData["FromType"] = "HO";
            }
            else
            {
                drData["FromType"] = ssApp.oApp.SessionVars.cLoginType;
            }

            // ToType is the entity combo value: BRANCH, CRM, SUB-BROKER or LEAD.
            drData["ToType"] = cboEntities.Value;

            dtData.Rows.Add(drData);

            // Success only when exactly one row was inserted, and the form is then reset.
            if (daData.Update(dtData) == 1)
            {
                ClearData();

                oJSON.GetJson(Response, "", true);
            }
            else
            {
                oJSON.GetJson(Response, "Error in saving. Please retry.", false);
            }
        }

        private void ClearData()
        {
            txtProduct.Text = "";

            lblStockInHand.Text = "0";

            cboBranches.SelectedIndex = -1;

            cboEntities.SelectedIndex = -1;

            txtEntity.Text = "";

            txtQuantity.Text = "0";
        }
    }
}
