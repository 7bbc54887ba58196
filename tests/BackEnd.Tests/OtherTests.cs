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
        // Mono's ServicePointManager and WebRequest read their configuration through the web configuration
        // while an HttpContext is set, which a test has no host for: they are loaded first.
        public OtherTests()
        {
            HttpContext.Current = null;
            System.Net.ServicePointManager.Expect100Continue.ToString();
            System.Net.WebRequest.Create("http://127.0.0.1/").Proxy.ToString();
        }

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
    
        /// <summary>A posted request as the web server hands it over (form or raw body, extra headers), answered into output.</summary>
        class Posted : System.Web.Hosting.SimpleWorkerRequest
        {
            readonly byte[] body; readonly string[][] headers;
            public Posted(string page, string body, TextWriter output, params string[] headers) : base("/", Path.GetTempPath(), page, "", output)
            {
                this.body = System.Text.Encoding.UTF8.GetBytes(body);
                this.headers = headers.Select(h => h.Split(new[] { ": " }, 2, StringSplitOptions.None)).ToArray();
            }
            public override string GetHttpVerbName() => "POST";
            public override byte[] GetPreloadedEntityBody() => body;
            public override int GetPreloadedEntityBodyLength() => body.Length;
            public override bool IsEntireEntityBodyIsPreloaded() => true;
            public override string GetKnownRequestHeader(int index) => index == HeaderContentType ? "application/x-www-form-urlencoded" : index == HeaderContentLength ? body.Length.ToString() : null;
            public override string[][] GetUnknownRequestHeaders() => headers;
        }

        /// <summary>The page takes the current context as the web server gives it to a page, its controls of the given types made.</summary>
        static T Hosted<T>(T page, params Type[] controls) where T : System.Web.UI.Page
        {
            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(f => controls.Contains(f.FieldType)))
                field.SetValue(page, Activator.CreateInstance(field.FieldType));
            typeof(System.Web.UI.Page).GetMethod("SetContext", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { HttpContext.Current });
            return page;
        }

        static object Field(object page, string name) => page.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);

        static object Scalar(string sql) => new SqlCommand(sql, garvaNor.ssApp.oApp.oDbEngine.oConnection).ExecuteScalar();

        static readonly Type[] WebControls = { typeof(System.Web.UI.WebControls.HiddenField), typeof(System.Web.UI.WebControls.Label), typeof(System.Web.UI.WebControls.TextBox),
            typeof(System.Web.UI.WebControls.Button), typeof(System.Web.UI.HtmlControls.HtmlInputHidden), typeof(System.Web.UI.HtmlControls.HtmlGenericControl),
            typeof(System.Web.UI.HtmlControls.HtmlInputText), typeof(System.Web.UI.HtmlControls.HtmlTable), typeof(System.Web.UI.HtmlControls.HtmlTableRow),
            typeof(System.Web.UI.HtmlControls.HtmlImage), typeof(System.Web.UI.HtmlControls.HtmlAnchor), typeof(System.Web.UI.WebControls.DropDownList),
            typeof(DevExpress.Web.ASPxComboBox), typeof(System.Web.UI.HtmlControls.HtmlInputRadioButton), typeof(System.Web.UI.WebControls.PlaceHolder) };

        static void Pick(System.Web.UI.WebControls.DropDownList list, string text, string value)
        {
            list.Items.Clear();
            list.Items.Add(new System.Web.UI.WebControls.ListItem(text, value) { Selected = true });
        }

        const string Client = "DELETE FROM sh2526..dlmast WHERE subcd IN ('TESTRP1', 'TESTRP2'); DELETE FROM sh2526..bankmast WHERE bankcd = 'TRP1'; DELETE FROM sh2526..bkmast WHERE subcd = 'TESTRP1';" +
            "DELETE FROM sh2526..livedrcr WHERE subcd = 'TESTRP1'; DELETE FROM sh2526..m_atomsetup WHERE co = 'TRP';" +
            "INSERT INTO sh2526..dlmast (subcd, nse_alias, descr, regpending) VALUES ('TESTRP1', 'RPUCC1', 'Razor Client', 0), ('TESTRP2', 'RPUCC2', 'New Client', 1);" +
            "INSERT INTO sh2526..bankmast (bankcd, descr) VALUES ('TRP1', 'Test Bank'); INSERT INTO sh2526..m_atomsetup (co, segment) VALUES ('TRP', 'NSE Cash');" +
            "INSERT INTO sh2526..bkmast (subcd, bankcd, acno, type) VALUES ('TESTRP1', 'TRP1', '123456789', 'Primary')";

        [Fact]
        public void RazorpayOrderSavesTheDepositOfTheOrderItMakes()
        {
            Sql(Client);
            var page = new Connect_DotNet.RazorPay.Order();
            InSession("http://127.0.0.1/RazorPay/Order.aspx", "");
            Hosted(page, WebControls);
            var set = (Action<string, string>)((name, value) => ((System.Web.UI.WebControls.HiddenField)Field(page, name)).Value = value);
            set("hdnSubcd", "TESTRP1");
            ((System.Web.UI.WebControls.TextBox)Field(page, "txtClientCode")).Text = "RPUCC1";
            ((System.Web.UI.WebControls.TextBox)Field(page, "txtAmount")).Text = "2500";
            ((System.Web.UI.WebControls.Button)Field(page, "btnPayment")).Text = Connect_DotNet.RazorPay.Order.MakePayment;
            Pick((System.Web.UI.WebControls.DropDownList)Field(page, "cboSegment"), "NSE Cash", "TRP");
            Pick((System.Web.UI.WebControls.DropDownList)Field(page, "cboMethod"), "Net banking", "netbanking");
            Pick((System.Web.UI.WebControls.DropDownList)Field(page, "cboBank"), "Test Bank", "TRP1#123456789#TRPB0000001");

            Call(page, "btnPayment_Click", page, EventArgs.Empty);

            Assert.Equal("1", ((System.Web.UI.HtmlControls.HtmlInputHidden)Field(page, "hdnRazorpayPaymentClick")).Value);
            Assert.Equal(page.orderId + "|TRP|2500.00|netbanking|Test Bank|0", Convert.ToString(Scalar("SELECT mer_txnid + '|' + co + '|' + CAST(amount AS varchar) + '|' + paymode + '|' + bank_name + '|' + CAST(lsuccess AS varchar) FROM sh2526..livedrcr WHERE subcd = 'TESTRP1'")));
            HttpContext.Current = null;
        }

        [Fact]
        public void RazorpayOrderNewFindsTheClientByItsCodeButNotAnUnregisteredOne()
        {
            Sql(Client);
            var page = new Connect_DotNet.RazorPay.OrderNew();
            InSession("http://127.0.0.1/RazorPay/OrderNew.aspx", "");
            Hosted(page, WebControls);
            var button = (System.Web.UI.WebControls.Button)Field(page, "btnPay");
            var code = (System.Web.UI.HtmlControls.HtmlInputText)Field(page, "txtClientCode");

            button.Text = Connect_DotNet.RazorPay.OrderNew.GotoPayment;
            code.Value = "RPUCC2";
            Call(page, "btnPay_Click", page, EventArgs.Empty);
            Assert.Equal("You are trying to make payment for Client which is not yet registered !!!", ((System.Web.UI.WebControls.Label)Field(page, "lblmsg")).Text);

            code.Value = " RPUCC1 ";
            Call(page, "btnPay_Click", page, EventArgs.Empty);
            Assert.Equal(Connect_DotNet.RazorPay.OrderNew.MakePayment + "|Razor Client [ RPUCC1 ]|NSE Cash|[**789] Test Bank - ", button.Text + "|" + ((System.Web.UI.HtmlControls.HtmlInputText)Field(page, "txtName")).Value + "|" +
                ((System.Web.UI.WebControls.DropDownList)Field(page, "cboSegment")).Items[0].Text + "|" + ((System.Web.UI.WebControls.DropDownList)Field(page, "cboBank")).Items[0].Text);
            HttpContext.Current = null;
        }

        static string Webhook(string json)
        {
            var output = new StringWriter();
            HttpContext.Current = null;
            var page = new Connect_DotNet.RazorPay.webhooks();
            InSession("http://127.0.0.1/RazorPay/webhooks.aspx", "");
            typeof(System.Web.UI.Page).GetMethod("SetContext", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { new HttpContext(HttpContext.Current.Request, new HttpResponse(output)) });
            dynamic data = Newtonsoft.Json.JsonConvert.DeserializeObject<dynamic>(json);
            Call(page, (string)data["event"] == Connect_DotNet.RazorPay.webhooks.eventPaymentCaptured ? "PaymentCaptured" : "VirtualAccountCredited", data);
            page.Response.Flush();
            return output.ToString();
        }

        [Fact]
        public void RazorpayWebhookOfACapturedPaymentMarksItsDepositPaidOnce()
        {
            Sql(Client + "; INSERT INTO sh2526..livedrcr (co, subcd, mer_txnid, amount) VALUES ('TRP', 'TESTRP1', 'order_TESTWH1', 700)");
            string captured = "{\"event\":\"payment.captured\",\"payload\":{\"payment\":{\"entity\":{\"id\":\"pay_TESTWH1\",\"order_id\":\"order_TESTWH1\",\"status\":\"captured\",\"amount\":70000,\"method\":\"upi\"}}}}";

            Assert.Equal("Data updated successfully", Webhook(captured));
            Assert.Equal("1|pay_TESTWH1", Convert.ToString(Scalar("SELECT CAST(lsuccess AS varchar) + '|' + gw_txnid FROM sh2526..livedrcr WHERE mer_txnid = 'order_TESTWH1'")));
            Assert.Equal("Error: Data was already updated !!!", Webhook(captured));
            HttpContext.Current = null;
        }

        [Fact]
        public void RazorpayWebhookOfAVirtualAccountCreditSavesAPaidDepositOfItsClient()
        {
            Sql(Client + "; DELETE FROM sh2526..dlagree2 WHERE subcd = 'TESTRP1'; INSERT INTO sh2526..dlagree2 (subcd, rpay_virtualacid) VALUES ('TESTRP1', 'va_TEST1')");
            string credited = "{\"event\":\"virtual_account.credited\",\"payload\":{\"payment\":{\"entity\":{\"id\":\"pay_TESTVA1\",\"amount\":125050}},\"virtual_account\":{\"entity\":{\"id\":\"va_TEST1\"}}}}";

            Assert.Equal("Data updated successfully", Webhook(credited));
            Assert.Equal("1250.50|bank_transfer|1", Convert.ToString(Scalar("SELECT CAST(amount AS varchar) + '|' + paymode + '|' + CAST(lsuccess AS varchar) FROM sh2526..livedrcr WHERE subcd = 'TESTRP1' AND gw_txnid = 'pay_TESTVA1'")));
            Assert.Equal("Error: Invalid Data !!!", Webhook(credited.Replace("va_TEST1", "va_OTHER")));
            HttpContext.Current = null;
        }
    }
}
