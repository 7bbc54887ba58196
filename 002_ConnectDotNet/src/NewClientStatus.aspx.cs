/*
 * Lists clients with RegPending 0 and at least one active company code who are linked through lead
 * history to the current user's staff code. Each row carries the client's ledger balance and trade
 * count and is filtered by the chosen radio button. A postback load and the View button both call
 * FetchData, which runs the query, applies a DataView row filter and rebinds grdStatusReport.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;

using System.Data;
using System.Data.SqlClient;

namespace Connect_DotNet
{
    public partial class NewClientStatus : TalmeDex.shPageClass
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The first request binds nothing; data appears only once the form posts back.
            if (Page.IsPostBack)
            {
                FetchData();
            }
        }

        protected void btnView_Click(object sender, EventArgs e)
        {
            FetchData();
        }

        private void FetchData()
        {
            grdStatusReport.DataSource = null;
            // The CTE joins each client's active company codes (dt_active set, dt_close empty)
            // into one comma list via FOR XML PATH, and SUBSTRING from position 2 drops the
            // leading comma. Clients with no active code get NULL and are removed by the WHERE
            // clause.
            string cSql = @"with ClientActiveCOs AS
							(
								SELECT DISTINCT DL.SUBCD, SUBSTRING(
									(
										SELECT ',' + DR.co AS [text()]
										FROM " + garvaNor.ssFunctions.GetDbTableName("DLMAST_REG") + @" AS DR
										WHERE DR.subcd=DL.SUBCD AND DR.dt_active<>'' AND dr.dt_close=''
										FOR XML PATH ('')
									), 2, 1000) AS 'COs'
								FROM " + garvaNor.ssFunctions.GetDbTableName("DLMAST") + @" AS DL 
							)
							SELECT DISTINCT DL.SUBCD,DL.NSE_ALIAS,DL.DESCR,
								(SELECT " + garvaNor.ssFunctions.GetDbTableName("getLedgerBalance") + @"(CO.[COs],'62',DL.SUBCD,GETDATE())) AS Balance,
								(
									SELECT COUNT(TR.SUBCD)
									FROM " + garvaNor.ssFunctions.GetDbTableName("TRFILE") + @" AS TR 
									WHERE TR.SUBCD=DL.SUBCD
								) AS TradeCount
							FROM " + garvaNor.ssFunctions.GetDbTableName("DLMAST") + @" AS DL
							JOIN " + garvaNor.ssFunctions.GetDbTableName("DLAGREE") + @" AS DA ON DA.Subcd=DL.SUBCD
							JOIN ClientActiveCOs AS CO ON CO.subcd=DL.SUBCD
							JOIN " + garvaNor.ssFunctions.GetDbTableName("STFLEADHISTORY") + @" AS LH ON LH.LeadCd=DA.LeadCd
							WHERE DL.RegPending = 0 AND CO.[COs] IS NOT NULL AND LH.StaffCd=@UserCode AND DA.LeadCd<>''";

            SqlDataAdapter oAdapter = new SqlDataAdapter(cSql, ssApp.oApp.SessionVars.oDbEngine.oConnection);
            oAdapter.SelectCommand.Parameters.AddWithValue("@UserCode", (object)ssApp.oApp.SessionVars.UserCode ?? "");
            DataTable oTable = new DataTable();
            oAdapter.Fill(oTable);

            // Not paid and not traded means a zero balance with no trades; paid and not traded
            // means a negative balance with no trades. With neither button checked, the grid is
            // bound with no data source.
            if (rbnNotPaidNotTraded.Checked)
            {
                grdStatusReport.DataSource = new DataView(oTable, "Balance=0 AND TradeCount=0", "", DataViewRowState.CurrentRows);
            }
            else if (rbnPaidNotTraded.Checked)
            {
                grdStatusReport.DataSource = new DataView(oTable, "Balance<0 AND TradeCount=0", "", DataViewRowState.CurrentRows);
            }
            grdStatusReport.DataBind();
        }

    }
}
