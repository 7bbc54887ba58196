using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web.SessionState;
using System.Web;
using Connect_DotNet;
using Connect_DotNet.Mobile;
using Xunit;

namespace BackEnd.Tests
{
    [Collection("database")]
    public class OtherTests
    {
        static StringWriter NewRequest()
        {
            var output = new StringWriter();
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/Mobile/LiveTradesService.asmx", ""), new HttpResponse(output));
            return output;
        }

        [Fact]
        public void LiveTradesServiceRefusesATokenOlderThanAMinute()
        {
            StringWriter output = NewRequest();
            new LiveTradesService().GetLiveTrades(CommonFunctions.getCommonEncryptData("TESTCL1|" + DateTime.Now.AddSeconds(-61).ToString("yyyyMMddHHmmss"), true), "", "");
            HttpContext.Current.Response.Flush();

            Assert.Equal("You dont have permission to access API without login !!!", output.ToString());
        }

        [Fact]
        public void OdinChecksumIsTheCharacterSumModulo256InThreeDigits()
        {
            string request = "63=FT1.0|64=303";

            Assert.Equal("136", Connect_DotNet.Odin.UpdatePGLimit.GenerateCheckSum(request.ToCharArray(), request.Length));
        }

        static void InSession(string url, string query)
        {
            HttpContext.Current = new HttpContext(new HttpRequest("", url, query), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer("aspnet-session-other",
                new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            Connect_DotNet.ssApp.oApp.SessionVars = (ssConnectApplication)ssConnApp.oApp;
        }

        [Fact]
        public void LeadStatusListsTheStatusLogOfTheLeadWithTheUserName()
        {
            var page = new Connect_DotNet.LeadManagement.LeadStatus();
            new SqlCommand("DELETE FROM admin..bd_status_lw WHERE bd_num = 'TESTBD1'; DELETE FROM admin..users WHERE user_id = 'TESTU1';" +
                "INSERT INTO admin..users (user_id, name) VALUES ('TESTU1', 'Test Staff');" +
                "INSERT INTO admin..bd_status_lw (lwdate, bd_num, status, remarks, user_id) VALUES (getdate(), 'TESTBD1', 'Initiated', 'called', 'TESTU1')",
                garvaNor.ssApp.oApp.oDbEngine.oConnection).ExecuteNonQuery();
            InSession("http://127.0.0.1/LeadManagement/LeadStatus.aspx", "BD_NUM=TESTBD1");
            var grid = new DevExpress.Web.ASPxGridView();
            typeof(Connect_DotNet.LeadManagement.LeadStatus).GetField("grdHistoryOfStatus", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, grid);

            typeof(Connect_DotNet.LeadManagement.LeadStatus).GetMethod("Bind_grdHistoryOfStatus", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, null);

            DataRow row = ((DataTable)grid.DataSource).Rows[0];
            Assert.Equal("Test Staff|Initiated", row["NAME"] + "|" + row["STATUS"]);
            HttpContext.Current = null;
        }

        static object Call(object page, string method, params object[] args) =>
            page.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, args);

        static void Sql(string sql) => new SqlCommand(sql, garvaNor.ssApp.oApp.oDbEngine.oConnection).ExecuteNonQuery();

        [Fact]
        public void NsdlPledgeOffersTheHoldingLessTodaysPendingPledges()
        {
            Sql("DELETE FROM admin..colist WHERE co = 'TNS'; DELETE FROM sh2526..hold WHERE benacnum = 'TESTBO01'; DELETE FROM sh2526..pledgebatch WHERE clientid = 'TESTBO01';" +
                "INSERT INTO admin..colist (co, system, dpid) VALUES ('TNS', 'NSDL', 'INTEST01');" +
                "INSERT INTO sh2526..hold (co, holddate, benacnum, isincd, balance) VALUES ('TNS', '2026-04-01', 'TESTBO01', 'INTEST000001', 100), ('TNS', '2026-04-01', 'TESTBO01', 'INTEST000002', 50);" +
                "INSERT INTO sh2526..pledgebatch (typeofpldg, type, pldgstatus, slipdt, clientid, isincd, qty) VALUES ('PLEDGE', 'OT', 'PENDING', getdate(), 'TESTBO01', 'INTEST000001', 30)," +
                " ('PLEDGE', 'OT', 'PENDING', getdate() - 1, 'TESTBO01', 'INTEST000001', 20), ('PLEDGE', 'OT', 'PENDING', getdate(), 'TESTBO01', 'INTEST000002', 50)");
            var page = new Connect_DotNet.NSDL_MPI.pledgeSetup();
            InSession("http://127.0.0.1/NSDL_MPI/pledgeSetup.aspx", "");
            var pledgor = new System.Web.UI.WebControls.DropDownList();
            pledgor.Items.Add("INTEST01#TESTBO01#TN01");
            typeof(Connect_DotNet.NSDL_MPI.pledgeSetup).GetField("cboPledgor", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, pledgor);

            DataTable securities = (DataTable)Call(page, "getSecDtlsDataTable");

            Assert.Equal("INTEST000001|70000", string.Join(";", securities.Select().Select(r => r["isin"] + "|" + r["quantity"])));
            HttpContext.Current = null;
        }
    }
}
