/*
 * Records a new inactive-status entry for the entity named by the EntityCD query value and shows
 * that entity's status history. Every request runs LoadCommonData, which filters the status
 * choices by the latest logged status and sets control states, then PopulateData, which binds the
 * history grid. Only a postback whose query string has buttonclicked=ok runs SaveData, which
 * validates and inserts the log row.
 */
using DevExpress.Web;
using garvaNor;
using TalmeDex;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Web.UI;

namespace Connect_DotNet
{
    public partial class UpdateStatus : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Order matters on first load: LoadCommonData may force the block checkbox on, and
            // PopulateData then overwrites it with the newest history row's BOOKED value when that
            // value is present.
            LoadCommonData();
            PopulateData();

            if (IsPostBack)
            {
                if (Request.QueryString["buttonclicked"] == "ok")
                    SaveData();
            }
        }

        private void PopulateData()
        {

            string strEntityCD = Request.QueryString["EntityCD"];
            shDataFilter oDF = new shDataFilter();
            oDF.cTable = ssFunctions.GetDbTableName("STFINACTIVELOG");

            // Sorting by LOGCD descending puts the newest entry first, which the BOOKED check
            // below relies on as row 0.
            oDF.cOrderby = "LOGCD";
            oDF.cOrderbyType = "desc";
            oDF.addField("STFINACTIVELOG.*");
            oDF.addField("RTRIM(STFINACTIVELOG.LOGDATE) AS StatusDate");
            oDF.addField("ORGTREE.DESCR AS STAFFNAME");
            oDF.addField("STFSTATUS.STATUS");
            oDF.addJoin(ssFunctions.GetDbTableName("ORGTREE"), "STFINACTIVELOG.ORGCODE=ORGTREE.ORGCODE", "", "LEFT JOIN", "ORGTREE");
            oDF.addJoin(ssFunctions.GetDbTableName("STFSTATUS"), "STFSTATUS.STATUSCD=STFINACTIVELOG.STATUSCD", "", "LEFT JOIN", "STFSTATUS");
            oDF.addFilter("STFINACTIVELOG.ENTITYCD=@strEntityCD");
            string paramName = "@strEntityCD";
            Dictionary<string, object> dictParams = new Dictionary<string, object>();
            dictParams.Add(paramName, (object)strEntityCD);
            DataTable dt = oDF.GetDataTable(dictParams);
            grdHistoryOfStatus.DataSource = dt;
            grdHistoryOfStatus.DataBind();
            if (!IsPostBack)
            {
                if (dt.Rows.Count != 0)
                {
                    // A null BOOKED reads as an empty string, leaving the checkbox as
                    // LoadCommonData set it.
                    if (!String.IsNullOrEmpty(dt.Rows[0]["BOOKED"].ToString()))
                        chkbxBlock.Checked = (bool)dt.Rows[0]["BOOKED"];
                }
            }
        }

        private void LoadCommonData()
        {
            // Latest status code for the entity, taken from the newest row by LOGCD and trimmed so
            // the comparisons below match.
            string LastStatus = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("STFINACTIVELOG"), "top 1 STATUSCD", "ENTITYCD = @EntityCD order by LOGCD desc",
new Dictionary<string, object>() { { "@EntityCD", Request.QueryString["EntityCD"] } }).Trim();
            shDataFilter oDF = new shDataFilter();
            oDF.cTable = ssFunctions.GetDbTableName("STFSTATUS");
            oDF.addField("*");
            oDF.addFilter("STFSTATUS.TYPE='INACTIVE'");
            // Statuses are listed FS, FA, CA first, then the rest alphabetically by description.
            oDF.cOrderby = " CASE STATUSCD " +
                             " WHEN 'FS' THEN 1 " +
                             " WHEN 'FA' THEN 2 " +
                           " WHEN 'CA' THEN 3 " +
                            " ELSE 4 " +
                           " END, STATUS ";


            // Trace: a last status of FS leaves only FA to choose; any last status other than FS
            // or FA removes FA; a last status of FA applies neither filter, so every inactive
            // status is offered.
            if (LastStatus == "FS")
            {
                oDF.addFilter("STFSTATUS.STATUSCD='FA'");
                btnStatusAdd.Visible = false;
            }
            else
                btnStatusAdd.Visible = true;
            if (LastStatus != "FS" && LastStatus != "FA")
                oDF.addFilter("STFSTATUS.STATUSCD!='FA'");

            cmbStatus.DataSource = oDF.GetDataTable();
            cmbStatus.DataBind();


            lblClient.Text = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("DLMAST"), "DESCR", "SUBCD = @EntityCD ", new Dictionary<string, object>() { { "@EntityCD", Request.QueryString["EntityCD"] } });
            // These checks use the combo's current value after binding, and the button visibility
            // set below overrides the one chosen from LastStatus above.
            if (cmbStatus.Value.ToString().Trim() == "CA")
                trReminder.Visible = true;
            else
                trReminder.Visible = false;

            // FS and FA force the block checkbox on and make it read-only; other statuses unlock
            // it but keep its value.
            if (cmbStatus.Value.ToString().Trim() == "FS" || cmbStatus.Value.ToString().Trim() == "FA")
            {
                btnStatusAdd.Visible = false;
                chkbxBlock.Checked = true;
                chkbxBlock.ReadOnly = true;
            }
            else
            {
                btnStatusAdd.Visible = true;
                chkbxBlock.ReadOnly = false;
            }
        }

        protected void grdHistoryOfStatus_HtmlRowPrepared(object sender, DevExpress.Web.ASPxGridViewTableRowEventArgs e)
        {
            if (e.RowType != GridViewRowType.Data) return;

            bool blockStatus = false;
            if (e.GetValue("BOOKED") != null)
                blockStatus = Convert.ToBoolean(e.GetValue("BOOKED"));

            if (blockStatus)
                e.Row.BackColor = ColorTranslator.FromHtml("#F9F9F9");
        }

        protected void SaveData()
        {
            CommonFunctions oCommon = new CommonFunctions();
            // Checks run in order and stop at the first failure: remarks first, then for CA both
            // reminder date and time.
            if (string.IsNullOrEmpty(MemoRemarks.Text))
                oCommon.GetJson(Response, "Remarks can not be blank !!!");
            else if (cmbStatus.Value.ToString().Trim() == "CA" && (string.IsNullOrEmpty(dtpReminderDate.Text) || string.IsNullOrEmpty(tmpReminderTime.Text)))
                oCommon.GetJson(Response, "Reminder Date and Time are mandatory !!!");
            else
            {
                string EscalateDateTime = "";
                if (cmbStatus.Value.ToString().Trim() == "CA")
                {
                    // Adds the time edit's time of day to the date edit's value: a date of day D
                    // at midnight and a time of 14:30 give D 14:30:00.
                    DateTime ReminderDate = (DateTime)dtpReminderDate.Value + ((DateTime)tmpReminderTime.Value).TimeOfDay;
                    EscalateDateTime = ReminderDate.ToString("yyyy-MM-dd HH:mm:ss");
                }
                // Non-CA statuses pass an empty reminder string, and the block flag is passed as
                // the text "True" or "False".
                oCommon.InsertSTFInactivelog(ssFunctions.GetNewUniqueKey("STFINACTIVELOG", null), ssApp.oApp.SessionVars.UserCode, "CLIENT", Request.QueryString["EntityCD"], ssFunctions.GetServerDateTime(false), cmbStatus.Value.ToString(), chkbxBlock.Checked.ToString(), MemoRemarks.Text, EscalateDateTime);

                oCommon.GetJson(Response, "", true);
            }


        }
    }
}
