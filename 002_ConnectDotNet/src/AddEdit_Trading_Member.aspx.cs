/*
 * Copies DP details from the logged-in branch's CLTMAS record into several client tables.
 * UpdateTradingMember and InsertTradingMember start the same way: they load CLTMAS rows for
 * Session["Login_Name"], stop when none exist, and take DPID and CLTDPID from the first row. The
 * update path fills the NSDL and BSDL DP ID columns where they are still blank, and the insert
 * path creates default 'Trading Member' rows. Three tables are written through ExecQuery and the
 * fourth through ExecQuery_ODBC, each as its own call.
 */
using DevExpress.Web;
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Services;
using garvaNor;

namespace Connect_DotNet
{
    public class AddEdit_Trading_Member : commonPageClass
    {
        protected System.Web.UI.HtmlControls.HtmlForm frmTradingMemberAddEdit;
        protected System.Web.UI.ScriptManager ScriptManager1;
        protected DevExpress.Web.ASPxLabel ShLabel2;
        protected DevExpress.Web.ASPxTextBox txtOtherSebiRegNo;
        protected DevExpress.Web.ASPxLabel ShLabel4;
        protected DevExpress.Web.ASPxTextBox txtNameOtherTradingMember;
        protected DevExpress.Web.ASPxLabel ShLabel3;
        protected DevExpress.Web.ASPxTextBox txtClientAlias;
        /// <summary>
        /// Shared by both methods to run every statement they build.
        /// </summary>
        CommonFunctions oCommonFunctions = new CommonFunctions();
        /// <summary>
        /// Evaluated once per page instance, when the field initializers run before Page_Load.
        /// </summary>
        DateTime dtCurrentDate = Convert.ToDateTime(ssFunctions.GetServerDateTime(false));

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        private void UpdateTradingMember()
        {
            DataTable oDataTable = new DataTable();
            string query = "SELECT BRANCH_CD,BEN_ACC_TYPE,CLTDPID,DPID,DPNAME,PANNO FROM "+ConfigurationSettings.AppSettings["MINI_TICKER_SQL_DATABASE"]+".DBO.CLTMAS WHERE BRANCH_CD=@BranchCode";
            SqlDataAdapter oAdapter = new SqlDataAdapter(query, ConfigurationSettings.AppSettings.Get("MINI_TICKER_SQL_CONNECT"));
            oAdapter.SelectCommand.Parameters.AddWithValue("@BranchCode", Session["Login_Name"].ToString());
            oAdapter.Fill(oDataTable);
            // With no CLTMAS row for the branch, nothing is written.
            if (oDataTable.Rows.Count == 0)
                return;

            // Only the first row is used, even when the branch has several.
            string strDBDPID = oDataTable.Rows[0]["DPID"].ToString();
            string strDBCLTDPID = oDataTable.Rows[0]["CLTDPID"].ToString();
            string strDBPANNO = oDataTable.Rows[0]["PANNO"].ToString();

            // The NSDLDPID='' condition limits each of these three updates to rows not yet filled,
            // so a repeat run changes nothing in them. The Fusion update below has no such
            // condition and overwrites DPID every time.
            string queryDOM = "UPDATE CLTDOMAIN1 SET NSDLDPID='" + strDBDPID + "', BSDLDPID='" + strDBDPID + "' WHERE DPAC='" + strDBCLTDPID + "' AND NSDLDPID=''";
            oCommonFunctions.ExecQuery(queryDOM);

            string queryUCC = "UPDATE UCCMAP SET NSDLDPID='" + strDBDPID + "', BSDLDPID='" + strDBDPID + "'  WHERE PART_CODE='" + strDBCLTDPID + "' AND NSDLDPID=''";
            oCommonFunctions.ExecQuery(queryUCC);

            string tradingmembers = "UPDATE TRADING_MEMBERS SET NSDLDPID='" + strDBDPID + "', BSDLDPID='" + strDBDPID + "' WHERE DPAC='" + strDBCLTDPID + "' AND NSDLDPID=''";
            oCommonFunctions.ExecQuery(tradingmembers);

            string queryFusion = "UPDATE FUSION_CLTMAS_EMSONLY SET DPID='" + strDBDPID + "' WHERE Client_Code='" + strDBCLTDPID + "'";
            oCommonFunctions.ExecQuery_ODBC(queryFusion);
        }

        private void InsertTradingMember()
        {
            

            DataTable oDataTable = new DataTable();
            string query = "SELECT BRANCH_CD,BEN_ACC_TYPE,CLTDPID,DPID,DPNAME,CL_RATE FROM "+ConfigurationSettings.AppSettings["MINI_TICKER_SQL_DATABASE"]+".DBO.CLTMAS WHERE BRANCH_CD=@BranchCode";

            SqlDataAdapter oAdapter = new SqlDataAdapter(query, ConfigurationSettings.AppSettings.Get("MINI_TICKER_SQL_CONNECT"));
            oAdapter.SelectCommand.Parameters.AddWithValue("@BranchCode", Session["Login_Name"].ToString());
            oAdapter.Fill(oDataTable);
            if (oDataTable.Rows.Count == 0)
                return;

            string strDBDPID = oDataTable.Rows[0]["DPID"].ToString();
            string strDBCLTDPID = oDataTable.Rows[0]["CLTDPID"].ToString();
            // The PAN columns of the new rows receive the fixed text 'TradingMember'.
            string strDBPANNO = "TradingMember";

            // The client DP ID serves as both short name and dpac, with branch code 'ZZ' and blank
            // DP ID columns. UpdateTradingMember can fill those columns later, because it targets
            // rows where NSDLDPID is ''.
            string queryDD = "INSERT INTO [CLTDOMAIN1] ([SHORTNAME],[LONGNAME],[BRANCHCODE],[dpac],[NSDLDPID],[BSDLDPID]) Values ('" + strDBCLTDPID + "','Trading Member Default','ZZ','" + strDBCLTDPID + "','','')";

            oCommonFunctions.ExecQuery(queryDD);

            // The UCC code is 'TM' plus the web server's local date in yyyyMMdd form, so inserts
            // on the same day share a code. BEN_ACC_CODE gets the C# literal 001, which
            // concatenates as 1 and goes into the SQL unquoted.
            string queryUCC = "INSERT INTO [UCCMAP] ([UCC_CODE],[PAN_NO],[PART_CODE],[BEN_ACC_CODE],[NSDLDPID],[BSDLDPID]) Values ('" + "TM" + DateTime.Now.ToString("yyyyMMdd") + "','" + "TradingMember" + "','" + strDBCLTDPID + "'," + 001 + ",'','')";

            oCommonFunctions.ExecQuery(queryUCC);

            // Only the three text boxes come from the user, and each is trimmed, upper-cased and
            // has its single quotes doubled. The other columns are fixed values, NULL, or the DP
            // IDs read above, with AccType 'sh' and AccountType 'T'.
            string queryTM = "INSERT INTO [TRADING_MEMBERS] ([NSEAccessCode],[BSEAccessCode],[UTIAccessCode],[DPAC],[DPCode],[AccType],[NSESEGTBWAccountsNo],[NSDLDPID],[BSDLDPID],[PANNo],[AccountStatus],[WillingToReceiveShare],[TMRegistrationNo],[PMLACompliance],[OtherSEBIRegistrationNo],[Name],[ClientAlias],[PlaceofIncorporation],[CountryofIncorporation],[LocalAgentNetwork],[RoleinTradingSettlement],[AccountType]) Values (NULL,NULL,NULL,'" + strDBCLTDPID + "','" + strDBDPID + "','sh',NULL,'','','" + strDBPANNO + "','Active','NO',NULL,'N','" + txtOtherSebiRegNo.Text.Trim().ToUpper().Replace("'", "''") + "','" + txtNameOtherTradingMember.Text.Trim().ToUpper().Replace("'", "''") + "','" + txtClientAlias.Text.Trim().ToUpper().Replace("'", "''") + "',NULL,NULL,NULL,NULL,'T')";


            oCommonFunctions.ExecQuery(queryTM);

            // Unlike the three statements above, this insert runs through ExecQuery_ODBC.
            // Upload_Date comes from the database's GETDATE(), while the UCC code above used the
            // web server's clock.
            string queryFusion = "INSERT INTO FUSION_CLTMAS_EMSONLY (AP_ID, Upload_Date, Main_Location, Msg_Type, Branch, NSE_ID, BSE_ID, Main_Member, Branch_2, AcCount_No, ACCOUNT_NAME, Branch_Name, Branch_Contact_Person, Sub_Broker, Filler_1, Status, PAN_NO, BANK_NAME, BANK_ACC_TYPE, Bank_AC_NO, MICR_CODE, BRANCH_CD, BRANCH_ADD, DP_CODE, MKT_TYP, DPID, Client_Code) VALUES ('Syvirio Pelnenor Shares & Stock Brokers Pvt.Ltd.',GETDATE(),'129','INSERT','" + strDBCLTDPID + "','NSEEQ','BSECM','996','" + strDBCLTDPID + "',0,'Trading Member Default','','',0,0,0,'" + strDBPANNO + "','','SB','0','','','',NULL,0,'','93','" + strDBDPID + "','" + strDBCLTDPID + "')";

            oCommonFunctions.ExecQuery_ODBC(queryFusion);
        }
    }
}
