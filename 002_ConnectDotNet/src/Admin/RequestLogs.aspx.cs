/*
 * Lists request-log rows in a grid, filtered by the search fields. Every path, whether first load,
 * search or paging, goes through LoadLogs, which builds the SQL from the current field values,
 * attaches matching parameters and rebinds the grid.
 */
using System;
using System.Data;
using garvaNor;

namespace Connect_DotNet.Admin
{
    public partial class RequestLog : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Postbacks skip this so a user-entered From date is not reset to today; the event
            // handlers do the reloading then.
            if (!IsPostBack)
            {
                txtFrom.Text = DateTime.Now.ToString("yyyy-MM-dd");
                LoadLogs();
            }
        }

        protected void btnSearch_Click(object sender, EventArgs e)
        {
            LoadLogs();
        }

        protected void gvLogs_PageIndexChanging(object sender, System.Web.UI.WebControls.GridViewPageEventArgs e)
        {
            // The grid keeps no data across postbacks, so the new page index is set first and the
            // data is then queried and bound again.
            gvLogs.PageIndex = e.NewPageIndex;
            LoadLogs();
        }

        private void LoadLogs()
        {


            // WHERE 1=1 lets every optional filter be appended as " AND ..." without tracking
            // which one comes first.
            string sql = "SELECT * FROM " + ssFunctions.GetDbTableName("WWREQUESTLOG") + " WHERE 1=1";

            if (!string.IsNullOrEmpty(txtFrom.Text))
                sql += " AND time >= @from";

            if (!string.IsNullOrEmpty(txtTo.Text))
                sql += " AND time <= @to";

            if (!string.IsNullOrEmpty(txtReqId.Text))
                sql += " AND ReqId LIKE @reqid";

            if (!string.IsNullOrEmpty(txtScript.Text))
                sql += " AND script LIKE @script";

            if (!string.IsNullOrEmpty(txtIP.Text))
                sql += " AND remoteaddr LIKE @ip";

            if (!string.IsNullOrEmpty(ddlError.SelectedValue))
                sql += " AND error = @error";

            sql += " ORDER BY time DESC";

                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(sql, ssConnApp.oApp.oDbEngine.oConnection);
                // Each parameter is added under the same emptiness test as its clause above, so
                // the two blocks must change together; a clause whose parameter is missing makes
                // the command fail.
                if (!string.IsNullOrEmpty(txtFrom.Text))
                    cmd.Parameters.AddWithValue("@from", Convert.ToDateTime(txtFrom.Text));

                if (!string.IsNullOrEmpty(txtTo.Text))
                    cmd.Parameters.AddWithValue("@to", Convert.ToDateTime(txtTo.Text).AddDays(1));

                if (!string.IsNullOrEmpty(txtReqId.Text))
                    cmd.Parameters.AddWithValue("@reqid", "%" + txtReqId.Text + "%");

                if (!string.IsNullOrEmpty(txtScript.Text))
                    cmd.Parameters.AddWithValue("@script", "%" + txtScript.Text + "%");

                if (!string.IsNullOrEmpty(txtIP.Text))
                    cmd.Parameters.AddWithValue("@ip", "%" + txtIP.Text + "%");

                if (!string.IsNullOrEmpty(ddlError.SelectedValue))
                    cmd.Parameters.AddWithValue("@error", ddlError.SelectedValue);

                System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter(cmd);
                DataTable dt = new DataTable();
                da.Fill(dt);

                gvLogs.DataSource = dt;
                gvLogs.DataBind();
            }
        }
    }
