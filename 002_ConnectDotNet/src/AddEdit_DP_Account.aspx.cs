/*
 * Backs a page that records a client's DP account and its account type. On the first request,
 * Page_Load fills the account-type combo from the CConnectSetting row keyed 'AccType' and clears
 * the DP text box, and GetDPCompletionList serves the DP autocomplete as a static web method.
 * _saveData chooses between update and insert. It asks _isPrimaryPresent whether CLTMAS holds an
 * 'SH' row for the logged-in branch, DP ID and client ID, and then writes to DP_ACCT. The branch
 * comes from Session["Login_Name"], so saving needs a session with that key set.
 */
using AjaxControlToolkit;
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using garvaNor;
using System.Linq;
using System.Collections.Generic;
using System.Web.Services;
using System.Web.Script.Serialization;

namespace Connect_DotNet
{
    public class AddEdit_DP_Account : garvaNor.ssPageClass
    {
        protected System.Web.UI.HtmlControls.HtmlForm frmDPAddEdit;
        protected System.Web.UI.ScriptManager ScriptManager1;
        protected DevExpress.Web.ASPxLabel ShLabel1;
        protected DevExpress.Web.ASPxComboBox cboAccType;
        protected DevExpress.Web.ASPxLabel ShLabel40;
        protected AjaxControlToolkit.AutoCompleteExtender AutoCompleteExtenderDP;
        protected System.Web.UI.WebControls.HiddenField hdnDPCode;
        protected System.Web.UI.WebControls.TextBox txtDP;
        protected DevExpress.Web.ASPxLabel ShLabel2;
        protected DevExpress.Web.ASPxTextBox txtDPID;
        protected DevExpress.Web.ASPxLabel ShLabel4;
        protected DevExpress.Web.ASPxTextBox txtClientID;
        protected DevExpress.Web.ASPxLabel ShLabel3;
        protected DevExpress.Web.ASPxTextBox txtClientName;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (IsPostBack)
            {

            }
            else
            {
                ssDataFilter structDataFilter = new ssDataFilter();
                ssJoinClause structJoinClause = new ssJoinClause();

                structDataFilter.Fields("cValue");
                structDataFilter.Table("CConnectSetting");
                structDataFilter.From("CConnectSetting", "A");

                // The join clause carries the cKey = 'AccType' condition, while the filter itself
                // names only the cValue field and the aliased table.
                structJoinClause.Table("CConnectSetting");
                structJoinClause.From("A");
                structJoinClause.Where("cKey", "=", "'AccType'");

                structDataFilter.Join(structJoinClause);

                ssDataTable sdtDPBranches = structDataFilter.GetData();

                // Only the first returned row is used. With no rows, the combo text is left
                // unchanged.
                if (sdtDPBranches.HasRows)
                {
                    DataRow dRow = sdtDPBranches.FirstRow();

                    cboAccType.Text = dRow["cValue"].ToString();
                }

                _clearData();

            }
        }

        private void _saveData()
        {

            // Both checks use the same CLTMAS conditions. _isPrimaryPresent reaches the table
            // through the MINI_TICKER_SQL_DATABASE name, while the query below uses a fixed
            // four-part server name, so the branch taken depends on both results.
            if (_isPrimaryPresent() == true)
            {
                DataTable oDataTable = new DataTable();
                string query = "SELECT BRANCH_CD,BEN_ACC_TYPE,CLTDPID,DPID,DPNAME FROM SYVIRIO_NJ.anandmoney.dbo.CLTMAS WHERE BRANCH_CD=@BranchCode AND DPID=@DPID AND CLTDPID=@ClientID AND BEN_ACC_TYPE='SH' AND DPNAME <> 'TRAD_TM' ";

                SqlDataAdapter oAdapter = new SqlDataAdapter(query, ConfigurationSettings.AppSettings.Get("MINI_TICKER_SQL_CONNECT"));
                oAdapter.SelectCommand.Parameters.AddWithValue("@BranchCode", Session["Login_Name"].ToString());
                oAdapter.SelectCommand.Parameters.AddWithValue("@DPID", txtDPID.Text);
                oAdapter.SelectCommand.Parameters.AddWithValue("@ClientID", txtClientID.Text);
                oAdapter.Fill(oDataTable);


                // A matching CLTMAS row leads to an update of DP_ACCT for this client ID and DP
                // ID. Only ACCOUNTTYPE changes, and no message is set on this path.
                if (oDataTable.Rows.Count > 0)
                {
                    
                    // Each value has its single quotes doubled so it stays inside its SQL string
                    // literal, e.g. O'NEIL becomes O''NEIL.
                    string strupdate = "UPDATE dp_acct SET ACCOUNTTYPE='" + cboAccType.Value.ToString().Replace("'", "''") + "' WHERE CLTDPID='" + txtClientID.Text.Replace("'", "''") + "' AND DPID='" + txtDPID.Text.Replace("'", "''") + "'";

                    CommonFunctions cfunc = new CommonFunctions();

                    cfunc.ExecQuery(strupdate);

                    return;
                }
                else
                {
                    // With no matching row, a new DP_ACCT row is inserted. DPNAME is taken from
                    // hdnDPCode and FLAG is fixed to 'SH'.
                    string strInsert = "Insert into DP_ACCT([CLTDPID],[DPID],[DPNAME],[ACCOUNTTYPE],[FLAG]) Values('" + txtClientID.Text.Replace("'", "''") + "','" + txtDPID.Text.Replace("'", "''") + "','" + hdnDPCode.Value.Replace("'", "''") + "','" + cboAccType.Value.ToString().Replace("'", "''") + "','SH')";

                    CommonFunctions cfunc = new CommonFunctions();

                    cfunc.ExecQuery(strInsert);

                    if (uc_Message.IsValid)
                        uc_Message.Set("Data Inserted Sucessfully ");
                    return;
                }
            }
            else
            {
                // When _isPrimaryPresent finds no CLTMAS row, the same insert runs as in the inner
                // else branch, including the conditional success message.
                string strInsert = "Insert into DP_ACCT([CLTDPID],[DPID],[DPNAME],[ACCOUNTTYPE],[FLAG]) Values('" + txtClientID.Text.Replace("'", "''") + "','" + txtDPID.Text.Replace("'", "''") + "','" + hdnDPCode.Value.Replace("'", "''") + "','" + cboAccType.Value.ToString().Replace("'", "''") + "','SH')";

                CommonFunctions cfunc = new CommonFunctions();

                cfunc.ExecQuery(strInsert);

                if (uc_Message.IsValid)
                    uc_Message.Set("Data Inserted Sucessfully ");
                return;
            }

        }

        [System.Web.Script.Services.ScriptMethod()]
        [System.Web.Services.WebMethod]
        public static List<string> GetDPCompletionList(string prefixText, int count)
        {
            // Matches the typed prefix against either the code or the name, keeps only codes
            // starting with IN, and sorts by name. The prefix is a parameter, so it is matched as
            // text, but % or _ typed by the user still act as LIKE wildcards.
            string query = "SELECT pa_code,pa_name,d.distrid FROM ANGEL_DEMAT.DBO.DemConMast AS d WITH (NOLOCK) WHERE  (pa_code LIKE @SearchTextDocNo + '%' OR pa_name LIKE @SearchTextDocNo + '%') AND pa_code LIKE ('IN%') ORDER BY pa_name";

            ssDataTable sdt = DataAccess.GetDataTable(query, DataAccess.ConnectionStringDEM, DataAccess.ssCommandParameter("@SearchTextDocNo", prefixText));

            List<string> query1 = new List<string>();
            foreach (DataRow row in sdt.Rows)
            {
                // Each item shows pa_name as its text and carries pa_code as its value, one item
                // per returned row.
                query1.Add(AutoCompleteExtender.CreateAutoCompleteItem(row["pa_name"].ToString(),row["pa_code"].ToString()));
            }
            return query1;
        }
        protected void txtDP_TextChanged(object sender, EventArgs e)
        {

        }

        private bool _isPrimaryPresent()
        {
            // Counts CLTMAS rows for the session branch, DP ID and client ID whose account type is
            // 'SH' and whose DPNAME is not 'TRAD_TM'.
            string query = "SELECT COUNT(CLTDPID)AS COUNTS FROM "+ ConfigurationSettings.AppSettings["MINI_TICKER_SQL_DATABASE"]+ ".DBO.CLTMAS WHERE BRANCH_CD='" + Session["Login_Name"].ToString().Replace("'", "''") + "' AND DPID='" + txtDPID.Text.Replace("'", "''") + "' AND CLTDPID='" + txtClientID.Text.Replace("'", "''") + "' AND BEN_ACC_TYPE='SH' AND DPNAME <> 'TRAD_TM'";

            ssDataTable sdt = DataAccess.GetDataTable(query, ConfigurationSettings.AppSettings.Get("MINI_TICKER_SQL_CONNECT"));
          

            // COUNT without GROUP BY always returns one row, so FirstRow has a value. Zero gives
            // false, and one or more gives true.
            if (Convert.ToInt32(sdt.FirstRow()["COUNTS"].ToString()) <= 0)
                return false;
            else
                return true;
        }

        private void _clearData()
        {
            txtDP.Text = "";
        }
    }
}
