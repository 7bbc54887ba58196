using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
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
            garvaNor.ssFunctions.GetTableColumns("sysdata");  // reads the data dictionaries while there is no web context, which XML reading under Mono needs
            garvaNor.ssFunctions.GetDbTableName("sysdata");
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

        [Fact]
        public void NsdlPledgeRequestIsSignedWithTheStoredCertificateOfTheKeyDataSerial()
        {
            // the broker's signing certificate, made with openssl and put (with its key) where the code looks: Mono's machine trusted roots
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "nsdl-mpi-test")).FullName, keys = "/usr/share/.mono/keypairs";
            string[] keysBefore = Directory.Exists(keys) ? Directory.GetFiles(keys) : new string[0];
            foreach (string cmd in new[] { "openssl req -x509 -newkey rsa:2048 -nodes -subj /CN=TestPledgeSigner -days 2 -set_serial " + (DateTime.Now.Ticks % 1000000000 + 1) + " -keyout key.pem -out cert.pem",
                "openssl pkcs12 -export -in cert.pem -inkey key.pem -out cert.pfx -passout pass:test -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1",
                "openssl x509 -in cert.pem -outform der -out cert.cer", "certmgr -add -c -m Trust cert.cer", "certmgr -importKey -c -m -p test Trust cert.pfx" })
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(cmd.Split(' ')[0], cmd.Substring(cmd.IndexOf(' ') + 1)) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true }).WaitForExit();
            var cert = new X509Certificate2(Path.Combine(dir, "cert.cer"));
            garvaNor.ssFunctions.SetKeyData("PldgServerCertSerialKEY", cert.SerialNumber);
            string homeDir = garvaNor.ssApp.oApp.cHomeDir;
            garvaNor.ssApp.oApp.cHomeDir = Path.GetFullPath("../../../../002_ConnectDotNet");  // shrdbms_web.ini: [NSDLMPI] logPath
            Directory.CreateDirectory(new Connect_DotNet.INIFile("shrdbms_web.ini").Read("NSDLMPI", "logPath"));
            try
            {
                string signature = Connect_DotNet.NSDL_MPI.DSCSigner.Encrypt("https://127.0.0.1/mpi?transactionType=PLEDGE&requestor=TEST");

                Assert.True(Connect_DotNet.NSDL_MPI.DSCSigner.isDecrypt("https://127.0.0.1/mpi?transactionType=PLEDGE&requestor=TEST", signature));
                Assert.False(Connect_DotNet.NSDL_MPI.DSCSigner.isDecrypt("https://127.0.0.1/mpi?transactionType=PLEDGE&requestor=OTHER", signature));
            }
            finally
            {
                var store = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
                store.Open(OpenFlags.ReadWrite);
                store.Remove(cert);
                store.Close();
                foreach (string key in Directory.GetFiles(keys).Except(keysBefore)) File.Delete(key);
                garvaNor.ssApp.oApp.cHomeDir = homeDir;
            }
        }

        [Fact]
        public void OdinPGLimitLogsInToOdinAndUpdatesTheLimitOncePerTransaction()
        {
            var page = new Connect_DotNet.Odin.UpdatePGLimit();
            string transRef = "T" + DateTime.Now.Ticks;
            typeof(Connect_DotNet.Odin.UpdatePGLimit).GetField("cTransReff", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, transRef);
            var odin = new Connect_DotNet.OdinServiceReference.UserCreationClient(new System.ServiceModel.BasicHttpBinding(),
                new System.ServiceModel.EndpointAddress(garvaNor.ssFunctions.GetKeyData("FTODIN_USERCREATIONURL")));

            string login = (string)Call(page, "LoginCreateSession", odin, garvaNor.ssFunctions.GetKeyData("API_FTODINID_USERID"), garvaNor.ssFunctions.GetKeyData("API_FTODINID_PASSWORD"));
            string session = login.Split('|')[4].Substring(2);

            Assert.Contains("PG Limit updated successfully", (string)Call(page, "updatePgLimit", odin, garvaNor.ssFunctions.GetKeyData("API_FTODINID_USERID"), session, "TRY0001", "HO", "5000"));
            Assert.Contains("Transaction No already exist", (string)Call(page, "updatePgLimit", odin, garvaNor.ssFunctions.GetKeyData("API_FTODINID_USERID"), session, "TRY0001", "HO", "5000"));
        }

        [Fact]
        public void Odin63MoonsSilentLoginAcceptsOnlyASessionThat63MoonsConfirms()
        {
            var page = new Connect_DotNet.Odin63Moons.SilentLogin();

            Assert.Equal("", Call(page, "ValidateBackOffice63URL", "TRY0001", "S63TRY0001SESSION", ""));
            Assert.Contains("<Code>10001</Code>", (string)Call(page, "ValidateBackOffice63URL", "TRY0001", "S63OTHER", ""));
        }

        [Fact]
        public void SymphonySilentLoginVerifiesTheTokenOfTheUser()
        {
            var page = new Connect_DotNet.Symphony.BOSilentLogin();
            typeof(System.Web.UI.Page).GetField("_request", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, new HttpRequest("", "http://127.0.0.1/Symphony/BOSilentLogin.aspx", ""));

            Assert.True((bool)Call(page, "VerifyTokenSymphony", "TRY0001", "symphony-try-token"));
            Assert.False((bool)Call(page, "VerifyTokenSymphony", "TRY0002", "symphony-try-token"));
        }

        [Fact]
        public void NsdlAcceptedPledgeIsSavedPerSecurityInUnitsSkippingRejectedOnes()
        {
            Sql("DELETE FROM sh2526..mpiapiorders WHERE requestreference = 'TESTMPI1'; DELETE FROM sh2526..pledgebatch WHERE bo_batch = 'TESTMPI1';" +
                "INSERT INTO sh2526..mpiapiorders (requestreference, subcd, requesttime, pledgorclientid) VALUES ('TESTMPI1', 'TESTCL1', '2026-04-01T11:03:12', 'TESTBO01')");
            var page = new Connect_DotNet.NSDL_MPI.Success();
            InSession("http://127.0.0.1/NSDL_MPI/Success.aspx", "");

            Assert.True((bool)Call(page, "UpdateData", "TESTMPI1", "TX1", "{\"orderDtls\":{\"secDtls\":[{\"isin\":\"INTEST000001\",\"quantity\":\"061400\",\"pledgeStatus\":\"00\"},{\"isin\":\"INTEST000002\",\"quantity\":\"5000\",\"pledgeStatus\":\"13\"}]}}"));

            var saved = new SqlCommand("SELECT isincd, qty, slipdt FROM sh2526..pledgebatch WHERE bo_batch = 'TESTMPI1'", garvaNor.ssApp.oApp.oDbEngine.oConnection).ExecuteReader();
            Assert.True(saved.Read());
            Assert.Equal("INTEST000001|61.400|2026-04-01", saved[0] + "|" + saved[1] + "|" + ((DateTime)saved[2]).ToString("yyyy-MM-dd"));
            Assert.False(saved.Read());
            saved.Close();
            HttpContext.Current = null;
        }

        [Fact]
        public void RazorpayChargeMarksTheDepositOfTheOrderPaid()
        {
            Sql("DELETE FROM sh2526..livedrcr WHERE mer_txnid = 'order_TEST1'; INSERT INTO sh2526..livedrcr (co, subcd, mer_txnid, amount, bank_name) VALUES ('SH', 'TESTCL1', 'order_TEST1', 500, 'Test Bank')");
            var page = new Connect_DotNet.RazorPay.Charge();
            foreach (FieldInfo control in typeof(Connect_DotNet.RazorPay.Charge).GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Where(f => f.FieldType == typeof(System.Web.UI.HtmlControls.HtmlGenericControl)))
                control.SetValue(page, new System.Web.UI.HtmlControls.HtmlGenericControl("div"));
            InSession("http://127.0.0.1/RazorPay/Charge.aspx", "");

            Call(page, "Update_Data", "order_TEST1", "pay_TEST1", true);

            Assert.Equal("1|pay_TEST1", Convert.ToString(new SqlCommand("SELECT CAST(lsuccess AS varchar) + '|' + gw_txnid FROM sh2526..livedrcr WHERE mer_txnid = 'order_TEST1'", garvaNor.ssApp.oApp.oDbEngine.oConnection).ExecuteScalar()));
            HttpContext.Current = null;
        }
    }
}
