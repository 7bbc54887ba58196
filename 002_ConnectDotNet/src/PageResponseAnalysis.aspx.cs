/*
 * Shows request log entries between two dates to a branch manager login only; other users see the
 * access message panel instead. On first load Page_Load sets both dates to today, and on every
 * postback it rebinds the grid by calling btnView_Click directly.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalmeDex;
using DevExpress.Web;
using garvaNor;

using System.Data;
using System.Data.SqlClient;

namespace Connect_DotNet
{
    public partial class PageResponseAnalysis : garvaNor.ssPageClass
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsManagerLogin())
            {
                pnlAccessMessage.Visible = true;
                pnlData.Visible = false;
            }
            if (Page.IsPostBack)
            {
                btnView_Click(null, null);
            }
            else
            {
                dtFrom.Date = DateTime.Today;
                dtTo.Date = DateTime.Today;
            }
        }

        private bool IsManagerLogin()
        {
            // Both checks are case-insensitive through ToUpper: the login type must be BRANCH and
            // the user name MANAGER.
            return ssApp.oApp.SessionVars.cLoginType.ToUpper() == "BRANCH" && ssApp.oApp.SessionVars.UserName.ToUpper() == "MANAGER";
        }

        protected void btnView_Click(object sender, EventArgs e)
        {
            if (!IsManagerLogin())
            {
                return;
            }
            string cSql;
            // Only the date part of R.time is compared, and BETWEEN includes both ends, so equal
            // from and to dates return that whole day, while a from date after the to date returns
            // no rows. Rows come newest day first, then by longest duration and highest memory
            // use.
            cSql = @"SELECT R.* FROM " + garvaNor.ssFunctions.GetDbTableName("WWREQUESTLOG") + @" AS R
							WHERE CONVERT(date,R.time) BETWEEN @dtFrom AND @dtTo 
							ORDER BY CONVERT(date,R.time) DESC, R.duration DESC, R.memused DESC";
            using (SqlCommand oCmd = new SqlCommand(cSql, ssApp.oApp.SessionVars.oDbEngine.oConnection))
            {
                oCmd.Parameters.AddWithValue("@dtFrom", dtFrom.Date);
                oCmd.Parameters.AddWithValue("@dtTo", dtTo.Date);

                SqlDataAdapter oAdapter = new SqlDataAdapter(oCmd);
                DataTable oTable = new DataTable();
                oAdapter.Fill(oTable);
                grdAnlytics.DataSource = oTable.DefaultView;
                grdAnlytics.DataBind();
            }
        }

    }
}
