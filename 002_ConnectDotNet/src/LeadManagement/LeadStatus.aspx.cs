/*
 * Lets a user view and record status changes for the lead identified by oCommonFunctions.getBDNum.
 * On the first request, Bind_Controls fills the status combo from the eeBDStatus enum and fills
 * the KYC form type combo. Each status gets display text looked up per status, and two statuses
 * are relabelled as Re-KYC. Bind_Grdhistoryofstatus then shows the lead's status log joined to
 * user names. SaveData maps the Re-KYC labels back to enum names to read the lead's source from
 * VW_BD_SOURCE_REFER_N, then writes status log rows through addLWData. Changing the status
 * selection enables the add button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using TalmeDex;
using System.Web.Security;
using DevExpress.Web;
using System.Data.SqlClient;
using garvaNor;
using Connect_DotNet.LeadManagement;
namespace Connect_DotNet.LeadManagement
{
    public partial class LeadStatus : shPageClass
    {
        CommonFunctions oCommonFunctions = new CommonFunctions();
        static string cusercode;
        protected void Page_PreInit(object sender, EventArgs e)
        {

        }
        protected void Page_Load(object sender, EventArgs e)
        {
            // Binding only on the first request keeps the user's combo selections and the grid
            // across postbacks; the Items.Clear in Bind_Controls would otherwise reset the chosen
            // status.
            if (!this.IsPostBack)
            {
                Bind_Controls();
                Bind_grdHistoryOfStatus();
            }
        }
        /// <summary>
        /// Binds the controls.
        /// </summary>
        private void Bind_Controls()
        {
            garvaNor.ssDataFilter oDataFilter;
            // populate combo data
            cboStatus.Items.Clear();
            // A blank first item leaves no status chosen until the user picks one.
            cboStatus.Items.Add("");
            foreach (string cName in garvaNor.ssFunctions.EnumArrayToStringArray(typeof(AppEnum.eeBDStatus)))
            {
                DevExpress.Web.ListEditItem objItem = new DevExpress.Web.ListEditItem();
                oDataFilter = new ssDataFilter();
                // The display text is read from the status field of cBDTable, using a filter on
                // descr equal to the enum name; the item value stays the enum name.
                oDataFilter.ssAdd(vars.cBDStatusTable, "descr", cName);
                objItem.Text = ssApp.oApp.Db.GetSingleField(vars.cBDTable, "status", oDataFilter);
                objItem.Value = cName;
                // Two statuses get fixed Re-KYC labels instead of the looked-up text. Only cName
                // is upper-cased, so its case does not matter in the comparison. SaveData depends
                // on these exact labels to map them back.
                if (Convert.ToString(cName).ToUpper() == AppEnum.eeBDStatus.IN_CUSTOMER_ACCOUNT_OPENING_INITIATED.ToString())
                {
                    objItem.Value = cName;
                    objItem.Text = "Re-KYC Initiated";
                }
                else if (Convert.ToString(cName).ToUpper() == AppEnum.eeBDStatus.IN_CUSTOMER_ACCT_OPENING_WAIT_FOR_PAYMENT.ToString())
                {
                    objItem.Value = cName;
                    objItem.Text = "Re-KYC Wait For Payment";
                }
                cboStatus.Items.Add(objItem);
            }
            oDataFilter = new ssDataFilter();
            oDataFilter.ssAdd("name", AppEnum.eXMLDropDowns.KYC_FORM_TY.ToString());
            cboKycFormType.DataSource = ssApp.oApp.Db.GetDataTable(vars.cDropDownMasterTable, oDataFilter);
            cboKycFormType.TextField = "text";
            cboKycFormType.ValueField = "value";
            cboKycFormType.DataBind();
            // Inserted after DataBind so the blank entry sits above the bound rows at index 0.
            cboKycFormType.Items.Insert(0, new DevExpress.Web.ListEditItem("", ""));
        }
        /// <summary>
        /// Binds the grdHistoryOfStatus.
        /// </summary>
        private void Bind_grdHistoryOfStatus()
        {
            garvaNor.ssDataFilter oDataFilter;
            // Single quotes in the BD number are doubled before it goes into the where clause, so
            // O'NEIL becomes O''NEIL; a null number becomes an empty string.
            garvaNor.ssJoinClause joinClause = new ssJoinClause
            {
                fromTable = vars.cAdminDbName + "BD_STATUS_LW BD_STATUS_LW, " + vars.cAdminDbName + "USERS USERS ",
                whereClause = "BD_STATUS_LW.user_id= USERS.user_id and BD_STATUS_LW.BD_NUM= '" + (oCommonFunctions.getBDNum ?? "").Replace("'", "''") + "'"
            };
            joinClause.columnNames.Add("BD_STATUS_LW.LWDATE");
            joinClause.columnNames.Add("BD_STATUS_LW.STATUS");
            joinClause.columnNames.Add("BD_STATUS_LW.REMARKS");
            joinClause.columnNames.Add("USERS.NAME");
            // Grid rows are identified by their LWDATE value.
            grdHistoryOfStatus.KeyFieldName = "LWDATE";
            grdHistoryOfStatus.DataSource = ssApp.oApp.Db.GetDataTable(joinClause.columnNames, joinClause.fromTable, joinClause.whereClause, "");
            grdHistoryOfStatus.DataBind();
        }
        private void SaveData()
        {
            string cStatus = "";
            string cLead_SourceDescription = "";
            string bdnum = oCommonFunctions.getBDNum;
            garvaNor.ssDataFilter oDataFilter;
            garvaNor.ssDataTable oTable;
            string cBrokerDescription = ssApp.oApp.SessionVars.BrokerName;
            ssDataFilter oBDFDDataFilter = new ssDataFilter();
            oBDFDDataFilter.ssAdd("BD_NUM", oCommonFunctions.getBDNum);
            // The selected item's string is its display text. The two Re-KYC labels from
            // Bind_Controls are therefore turned back into enum names for the BD_STATUS filter,
            // while other statuses pass their looked-up text unchanged.
            string strselected = cboStatus.SelectedItem.ToString();
            if (strselected.Equals("Re-KYC Wait For Payment"))
                strselected = "IN_CUSTOMER_ACCT_OPENING_WAIT_FOR_PAYMENT";
            else if (strselected.Equals("Re-KYC Initiated"))
                strselected = "IN_CUSTOMER_ACCOUNT_OPENING_INITIATED";
            oBDFDDataFilter.ssAdd("BD_STATUS", strselected);
            // Requires a selected KYC form type; the blank item gives an empty value.
            oBDFDDataFilter.ssAdd("KYC_FORM_TY", cboKycFormType.SelectedItem.Value.ToString());

            // Get BD_NUM, BD_STATUS and fill the table
            garvaNor.ssDataTable oBDSTTable = garvaNor.ssFunctions.getDataTable("VW_BD_SOURCE_REFER_N", oBDFDDataFilter);
            // Only the first view row is used, and nothing is looked up when the view returns
            // none.
            if (oBDSTTable.Rows.Count > 0)
            {
                cStatus = Convert.ToString(oBDSTTable.Rows[0]["BD_STATUS"]);
                // The view's Source column names a table, which is read with the BD number filter.
                // Its first row's CODE feeds the description lookup, so that table needs at least
                // one row for this BD number.
                oTable = garvaNor.ssFunctions.getDataTable(Convert.ToString(oBDSTTable.Rows[0]["Source"]), oCommonFunctions.getBDNumFilter);
                cLead_SourceDescription = ssFunctions.getDescription(ssApp.oApp.Db.GetSingleField(Convert.ToString(oBDSTTable.Rows[0]["Source"]), "UPPER(TYPE)", "CODE = '01'"), Convert.ToString(oTable.Rows[0]["CODE"]));
            }
                // The log row written below stores the combo's display text as STATUS, not the
                // mapped enum name, together with the typed remarks.
                string cName = ssApp.oApp.SessionVars.UserName;

                // Add data to the BD_STATUS_LW table
                garvaNor.ssFunctions.addLWData(ssApp.oApp.Db, vars.cBDStatusLWTable,
                    "REMARKS", txtRemarks.Text,
                    "STATUS", cboStatus.SelectedItem.ToString(),
                    "BD_NUM", oCommonFunctions.getBDNum);

            // A non-empty hidden entity code adds a second log row for the same status, with
            // remarks naming the broker transfer.
            if (hdnEntityCd.Value != string.Empty)
            {
                garvaNor.ssFunctions.addLWData(ssApp.oApp.Db, vars.cBDStatusLWTable,
                    "REMARKS", "Transferred from Broker " + Convert.ToString(hdnEntityCd.Value),
                    "STATUS", cboStatus.SelectedItem.ToString(),
                    "BD_NUM", bdnum);


            }
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of the cboStatus.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        protected void cboStatus_SelectedIndexChanged(object sender, EventArgs e)
        {
                // Any change of selection enables the add button, including a change back to the
                // blank item.
                btnStatusAdd.Disabled = false;
        }

        [System.Web.Script.Services.ScriptMethod()]
        [System.Web.Services.WebMethod]
        public static List<string> GetStaffCompletionList(string prefixText, int count)
        {
            return null;
        }
        protected void chkbxAssignLead_CheckedChanged(object sender, EventArgs e)
        {
        }

    }
}
