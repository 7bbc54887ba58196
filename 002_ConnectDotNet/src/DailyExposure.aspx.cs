/*
 * Builds a daily fund-position report for the logged-in user and binds it to a DevExpress grid; a
 * button exports that grid as an xlsx file. On every request bindData queries fundposhist
 * left-joined to DLMAST for rows dated from the server date onward. It narrows the rows with a
 * join or extra conditions chosen by the session's login type, passes values as SQL parameters,
 * fills a DataTable and binds it. Page_Load runs before the click handler on each postback, so the
 * grid is rebound before an export writes it.
 */
using DevExpress.Web;
using DevExpress.XtraPrinting;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI;

namespace Connect_DotNet
{
    public class DailyExposure : commonPageClass
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected ASPxGridView grdDailyExposure;
        protected ASPxGridViewExporter ASPxGridViewExporter1;
        protected ASPxButton btnExport;

        /// <summary>
        /// Runs on every request, postbacks included, so the grid is always rebound rather than
        /// restored from view state.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            bindData();
        }

        private void bindData()
        {
            // Set before the login check, so the page size applies even when the grid stays
            // unbound.
            grdDailyExposure.SettingsPager.PageSize = 15;
            if (string.IsNullOrEmpty(ssApp.oApp.SessionVars.cLoginType))
                return;
            string sEffDt;
            string sWhrCond2 = "";
            string sWhrCond = "";
            List<SqlParameter> sqlParams = new List<SqlParameter>();
            sEffDt = garvaNor.ssFunctions.GetServerDateTime(true);
            // CRM logins are narrowed by an inner join to ORGCLIENT rather than by extra WHERE
            // conditions.
            if (ssApp.oApp.SessionVars.cLoginType == "CRM")
            {
                string dbTableName = CommonFunctions.getCurrentDbTableName("ORGCLIENT");
                // A null OrgList becomes one empty code. For example, "A,B" yields @OrgCode0='A'
                // and @OrgCode1='B', inserted as IN (@OrgCode0,@OrgCode1).
                string[] orgCodes = (ssApp.oApp.SessionVars.OrgList ?? "").Split(',');
                string[] orgParams = new string[orgCodes.Length];
                for (int i = 0; i < orgCodes.Length; i++)
                {
                    orgParams[i] = "@OrgCode" + i;
                    sqlParams.Add(new SqlParameter(orgParams[i], orgCodes[i]));
                }
                // The correlated MAX(EffectDate) subquery keeps only each client's latest
                // ORGCLIENT row, so a client counts for an org only if its most recent assignment
                // is in the list.
                sWhrCond = "JOIN (SELECT O.subcd FROM " + dbTableName + " AS O\r\n\t\t\t\t\t\t\t\t" + "WHERE O.OrgCode IN (" + string.Join(",", orgParams) + ")\r\n" + "\t\t\t\t\t\t\t\tAND O.EffectDate = (SELECT MAX(EffectDate) FROM " + dbTableName + " AS X WHERE X.SubCd = O.SubCd)) AS CL\r\n                                ON CL.subcd = DLMAST.subcd\r\n                              ";
            }
            else if (ssApp.oApp.SessionVars.cLoginType == "BRANCH")
            {
                sWhrCond2 = sWhrCond2 + " AND fundposhist.branchId IN (" + ssApp.oApp.SessionVars.BranchList + ")";
            }
            else if (ssApp.oApp.SessionVars.cLoginType == "DEALER")
            {
                // Dealer, sub-broker and RM logins each filter DLMAST on one code; a null code is
                // sent as an empty string.
                sWhrCond2 = sWhrCond2 + " AND DLMAST.DLRCODE = @DlrCode";
                sqlParams.Add(new SqlParameter("@DlrCode", (object)ssApp.oApp.SessionVars.DlrCode ?? ""));
            }
            else if (ssApp.oApp.SessionVars.cLoginType == "SUB-BROKER")
            {
                sWhrCond2 = sWhrCond2 + " AND DLMAST.SBCODE = @SbCode";
                sqlParams.Add(new SqlParameter("@SbCode", (object)ssApp.oApp.SessionVars.SbCode ?? ""));
            }
            else if (ssApp.oApp.SessionVars.cLoginType == "RM")
            {
                sWhrCond2 = sWhrCond2 + " AND DLMAST.RMCODE = @RmCode";
                sqlParams.Add(new SqlParameter("@RmCode", (object)ssApp.oApp.SessionVars.RmCode ?? ""));
            }
            else
            {
                // Any other login type leaves the grid unbound.
                return;
            }
            sqlParams.Add(new SqlParameter("@EffDt", (object)sEffDt ?? ""));

            // WHERE 1=1 lets sWhrCond2 start with AND whether or not it is empty, and the CRM join
            // must sit before WHERE. TradingBaseCapital is cashComp + shareMrgn - initMargin, so
            // 100 + 50 - 30 gives 120.
            string sQry = "SELECT FUNDPOSHIST.subCd,\r\n                                    RTRIM(DLMAST.NSE_ALIAS) as UCC,\r\n\t\t                            RTRIM(DLMAST.DESCR) as Client,\r\n\t\t                            segment,\r\n\t\t                            toDateBal,\r\n\t\t                            unclcr,\r\n\t\t                            cashMrgn,\r\n\t\t                            unclMrgn,\r\n\t\t                            shareCash,\r\n\t\t                            buyDebit,\r\n\t\t                            cashComp,\r\n\t\t                            shareMrgn,\r\n\t\t                            initMargin,\r\n\t                                (cashComp+shareMrgn-initMargin) as TradingBaseCapital \r\n                    FROM " + CommonFunctions.getCurrentDbTableName("fundposhist") + "\r\n" + "                    LEFT JOIN " + CommonFunctions.getCurrentDbTableName("DLMAST") + " on DLMAST.SUBCD=FUNDPOSHIST.subCd\r\n" + "                    " + sWhrCond + " \r\n" + "                    WHERE 1=1 AND date>=@EffDt \r\n" + "                    " + sWhrCond2;
            SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sQry, ssApp.oApp.SessionVars.oDbEngine.oConnection);
            sqlDataAdapter.SelectCommand.Parameters.AddRange(sqlParams.ToArray());
            DataTable table = new DataTable();
            sqlDataAdapter.Fill(table);
            grdDailyExposure.DataSource = table;
            grdDailyExposure.DataBind();

            // Convert.ToDateTime parses the server date string using the current culture, and the
            // third grid column's caption then shows that date as dd/MM/yy.
            grdDailyExposure.Columns[2].Caption = "Ledger Balance " + Convert.ToDateTime(sEffDt).ToString("dd/MM/yy");
        }

        protected void btnExport_Click(object sender, EventArgs e)
        {
            // A DataAware export writes the rows as an xlsx file named ExportedData directly to
            // the HTTP response.
            ASPxGridViewExporter1.WriteXlsxToResponse("ExportedData", new XlsxExportOptionsEx
            {
                ExportType = DevExpress.Export.ExportType.DataAware
            });
        }
    }
}
