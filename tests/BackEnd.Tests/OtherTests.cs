using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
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

        [Fact]
        public void LeadStatusListsTheStatusLogOfTheLeadWithTheUserName()
        {
            var page = new Connect_DotNet.LeadManagement.LeadStatus();
            new SqlCommand("DELETE FROM admin..bd_status_lw WHERE bd_num = 'TESTBD1'; DELETE FROM admin..users WHERE user_id = 'TESTU1';" +
                "INSERT INTO admin..users (user_id, name) VALUES ('TESTU1', 'Test Staff');" +
                "INSERT INTO admin..bd_status_lw (lwdate, bd_num, status, remarks, user_id) VALUES (getdate(), 'TESTBD1', 'Initiated', 'called', 'TESTU1')",
                garvaNor.ssApp.oApp.oDbEngine.oConnection).ExecuteNonQuery();
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/LeadManagement/LeadStatus.aspx", "BD_NUM=TESTBD1"), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer("aspnet-session-lead",
                new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            Connect_DotNet.ssApp.oApp.SessionVars = (ssConnectApplication)ssConnApp.oApp;
            var grid = new DevExpress.Web.ASPxGridView();
            typeof(Connect_DotNet.LeadManagement.LeadStatus).GetField("grdHistoryOfStatus", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, grid);

            typeof(Connect_DotNet.LeadManagement.LeadStatus).GetMethod("Bind_grdHistoryOfStatus", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, null);

            DataRow row = ((DataTable)grid.DataSource).Rows[0];
            Assert.Equal("Test Staff|Initiated", row["NAME"] + "|" + row["STATUS"]);
            HttpContext.Current = null;
        }
    }
}
