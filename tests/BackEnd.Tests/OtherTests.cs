/*
 * Integration tests that run pages and services of the web back end against the shared test
 * database, with no web server. Each test seeds and clears its own rows with Sql. It gives the
 * thread an HttpContext through NewRequest, InSession or a Posted worker request, and fills the
 * page's control fields with Hosted. It then calls private handlers through Call and reads results
 * from controls (Field), from the database (Scalar) or from the response writer.
 * HttpContext.Current, key data and cHomeDir are process-wide; several tests put them back in
 * finally blocks or at their end. Pledge tests sign inside WithPledgeSigner and check the stored
 * signature with SignedOrder, while calls that read Mono's web configuration run inside AsHosted.
 */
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
    /// <summary>
    /// xUnit runs no two tests of one collection in parallel, so these tests take turns on the
    /// shared rows and on the static HttpContext.Current.
    /// </summary>
    [Collection("database")]
    public class OtherTests
    {
        // Mono's ServicePointManager and WebRequest read their configuration through the web configuration
        // while an HttpContext is set, which a test has no host for: they are loaded first.
        public OtherTests()
        {
            // xUnit builds a new instance for every test, so this reset runs before each test and
            // drops any context a previous test left behind.
            HttpContext.Current = null;
            System.Net.ServicePointManager.Expect100Continue.ToString();
            System.Net.WebRequest.Create("http://127.0.0.1/").Proxy.ToString();
            new System.Web.Script.Serialization.JavaScriptSerializer().Serialize("");
        }

        /// <summary>
        /// Sets a fresh context addressed to the live trades service and returns the writer its
        /// response goes into. Callers read the writer only after Response.Flush, since the
        /// response is buffered until then.
        /// </summary>
        static StringWriter NewRequest()
        {
            var output = new StringWriter();
            // The response writes into the returned StringWriter, so the test sees the exact text
            // the service wrote.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/Mobile/LiveTradesService.asmx", ""), new HttpResponse(output));
            return output;
        }

        [Fact]
        public void LiveTradesServiceRefusesATokenOlderThanAMinute()
        {
            StringWriter output = NewRequest();
            // The token encrypts the client code and a time stamp 61 seconds old, one second past
            // the minute, so the answer is the login refusal.
            new LiveTradesService().GetLiveTrades(CommonFunctions.getCommonEncryptData("TESTCL1|" + DateTime.Now.AddSeconds(-61).ToString("yyyyMMddHHmmss"), true), "", "");
            HttpContext.Current.Response.Flush();

            Assert.Equal("You dont have permission to access API without login !!!", output.ToString());
        }

        [Fact]
        public void OdinChecksumIsTheCharacterSumModulo256InThreeDigits()
        {
            // The characters of this request sum to 904, and 904 mod 256 is 136, written as three
            // digits.
            string request = "63=FT1.0|64=303";

            Assert.Equal("136", Connect_DotNet.Odin.UpdatePGLimit.GenerateCheckSum(request.ToCharArray(), request.Length));
        }

        /// <summary>
        /// Gives the thread a context for the page and query, with an in-process session so that
        /// Session reads work. It also points the application's SessionVars at the connect
        /// application.
        /// </summary>
        static void InSession(string url, string query, TextWriter output = null)
        {
            garvaNor.ssFunctions.GetTableColumns("sysdata");  // reads the data dictionaries while there is no web context, which XML reading under Mono needs
            garvaNor.ssFunctions.GetDbTableName("sysdata");
            // The response writes to the caller's writer, or to a throwaway one when none is
            // given.
            HttpContext.Current = new HttpContext(new HttpRequest("", url, query), new HttpResponse(output ?? new StringWriter()));
            // Attaches an empty in-process session with a 20-minute timeout, so that indexing
            // Session on the context works without any session module.
            SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer("aspnet-session-other",
                new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            Connect_DotNet.ssApp.oApp.SessionVars = (ssConnectApplication)ssConnApp.oApp;
        }

        [Fact]
        public void LeadStatusListsTheStatusLogOfTheLeadWithTheUserName()
        {
            var page = new Connect_DotNet.LeadManagement.LeadStatus();
            // Seeds one staff user and one status row for lead TESTBD1 logged by that user, so the
            // bound history can show the user's name.
            new SqlCommand("DELETE FROM admin..bd_status_lw WHERE bd_num = 'TESTBD1'; DELETE FROM admin..users WHERE user_id = 'TESTU1';" +
                "INSERT INTO admin..users (user_id, name) VALUES ('TESTU1', 'Test Staff');" +
                "INSERT INTO admin..bd_status_lw (lwdate, bd_num, status, remarks, user_id) VALUES (getdate(), 'TESTBD1', 'Initiated', 'called', 'TESTU1')",
                garvaNor.ssApp.oApp.oDbEngine.oConnection).ExecuteNonQuery();
            // The BD_NUM query value names the lead whose history is bound.
            InSession("http://127.0.0.1/LeadManagement/LeadStatus.aspx", "BD_NUM=TESTBD1");
            var grid = new DevExpress.Web.ASPxGridView();
            // The page is not built from markup, so its grid field starts as null; a new grid is
            // set through reflection for the bind to fill.
            typeof(Connect_DotNet.LeadManagement.LeadStatus).GetField("grdHistoryOfStatus", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, grid);

            // Bind_grdHistoryOfStatus is private and takes no arguments, so it is invoked through
            // reflection with null.
            typeof(Connect_DotNet.LeadManagement.LeadStatus).GetMethod("Bind_grdHistoryOfStatus", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, null);

            // The bind leaves a DataTable as the grid's data source. Its first row holds the
            // user's name from admin..users next to the status.
            DataRow row = ((DataTable)grid.DataSource).Rows[0];
            Assert.Equal("Test Staff|Initiated", row["NAME"] + "|" + row["STATUS"]);
            HttpContext.Current = null;
        }

        /// <summary>
        /// Invokes a non-public instance method by name and returns its result. A missing or
        /// overloaded name ends in a reflection exception rather than a call.
        /// </summary>
        static object Call(object page, string method, params object[] args) =>
            page.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, args);

        /// <summary>
        /// Runs one batch of statements on the application's own connection, so seeded rows are
        /// seen by the pages through the same connection.
        /// </summary>
        static void Sql(string sql) => new SqlCommand(sql, garvaNor.ssApp.oApp.oDbEngine.oConnection).ExecuteNonQuery();

        /// <summary>Runs the action with the broker's signing certificate (made with openssl) and its key where DSCSigner looks: Mono's machine
        /// trusted roots, key data PldgServerCertSerialKEY at its serial; a fixed key, as Mono cannot sign with some keys openssl makes
        /// (a private exponent one byte short: "missing CRT"). The certificate and key go again after.</summary>
        static void WithPledgeSigner(Action action)
        {
            // The temp folder holds the generated files. keys names Mono's machine key-pair
            // folder, whose files are listed first so the key files added by the import can be
            // deleted afterwards.
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "nsdl-mpi-test")).FullName, keys = "/usr/share/.mono/keypairs";
            // The fixed signing key is found two folders above the working directory.
            string signerKey = Path.GetFullPath("../../pledge-signer-key.pem");
            string[] keysBefore = Directory.Exists(keys) ? Directory.GetFiles(keys) : new string[0];
            // Five commands run in order. The first makes a self-signed certificate on the fixed
            // key, with a serial of clock ticks mod 10^9 plus 1, so never zero. The next two make
            // its PKCS#12 bundle (SHA1/3DES protection, password test) and its DER form. The last
            // two have certmgr add the certificate and import the key into the machine Trust
            // store.
            foreach (string cmd in new[] { "openssl req -x509 -key " + signerKey + " -subj /CN=TestPledgeSigner -days 2 -set_serial " + (DateTime.Now.Ticks % 1000000000 + 1) + " -out cert.pem",
                "openssl pkcs12 -export -in cert.pem -inkey " + signerKey + " -out cert.pfx -passout pass:test -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1",
                "openssl x509 -in cert.pem -outform der -out cert.cer", "certmgr -add -c -m Trust cert.cer", "certmgr -importKey -c -m -p test Trust cert.pfx" })
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(cmd.Split(' ')[0], cmd.Substring(cmd.IndexOf(' ') + 1)) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true }).WaitForExit();
            // The certificate is read back for its serial number, which is stored as the key data
            // the signer looks up, and so it can be removed afterwards.
            var cert = new X509Certificate2(Path.Combine(dir, "cert.cer"));
            // PldgServerCertSerialKEY is overwritten with this run's serial and is not set back by
            // the cleanup.
            garvaNor.ssFunctions.SetKeyData("PldgServerCertSerialKEY", cert.SerialNumber);
            string homeDir = garvaNor.ssApp.oApp.cHomeDir;
            garvaNor.ssApp.oApp.cHomeDir = Path.GetFullPath("../../../../002_ConnectDotNet");  // shrdbms_web.ini: [NSDLMPI] logPath
            // The cHomeDir switch above makes the ini come from the project folder; the logPath
            // folder it names is created before the action runs.
            Directory.CreateDirectory(new Connect_DotNet.INIFile("shrdbms_web.ini").Read("NSDLMPI", "logPath"));
            try { action(); }
            finally
            {
                // Cleanup runs even when the action's assertions fail. It removes the certificate
                // from the machine root store, deletes only the key files that did not exist
                // before, and puts cHomeDir back.
                var store = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
                store.Open(OpenFlags.ReadWrite);
                store.Remove(cert);
                store.Close();
                foreach (string key in Directory.GetFiles(keys).Except(keysBefore)) File.Delete(key);
                garvaNor.ssApp.oApp.cHomeDir = homeDir;
            }
        }

        /// <summary>The last order saved for the pledgor's account, its signature checked against the data it signed (as NSDL does); gives its securities.</summary>
        static string SignedOrder(string pledgorClientId)
        {
            // The newest row by id for the pledgor is taken as the order the action just saved.
            var table = new DataTable();
            new SqlDataAdapter(new SqlCommand("SELECT TOP 1 signdata, digitalsignature, secdtls FROM sh2526..mpiapiorders WHERE pledgorclientid = '" + pledgorClientId + "' ORDER BY id DESC", garvaNor.ssApp.oApp.oDbEngine.oConnection)).Fill(table);
            // The signature must verify against signdata and fail once &other is appended, which
            // shows it is bound to that exact data.
            Assert.True(Connect_DotNet.NSDL_MPI.DSCSigner.isDecrypt((string)table.Rows[0]["signdata"], (string)table.Rows[0]["digitalsignature"]));
            Assert.False(Connect_DotNet.NSDL_MPI.DSCSigner.isDecrypt((string)table.Rows[0]["signdata"] + "&other", (string)table.Rows[0]["digitalsignature"]));
            return (string)table.Rows[0]["secdtls"];
        }

        // SecDtls offers the holding less today's pending pledges; Confirm signs the request, saves it and posts it to NSDL.
        [Fact]
        public void NsdlPledgeOffersTheHoldingLessTodaysPendingPledgesAndSignsTheRequest()
        {
            // Seeds holdings of 100 of INTEST000001 and 50 of INTEST000002. It also seeds pending
            // pledges of 30 (today) and 20 (yesterday) on the first, and 50 (today) on the second.
            Sql("DELETE FROM admin..colist WHERE co = 'TNS'; DELETE FROM sh2526..hold WHERE benacnum = 'TESTBO01'; DELETE FROM sh2526..pledgebatch WHERE clientid = 'TESTBO01'; DELETE FROM sh2526..mpiapiorders WHERE pledgorclientid = 'TESTBO01';" +
                "DELETE FROM sh2526..dpmast WHERE dpcode = 'TN01'; DELETE FROM sh2526..dpacmast WHERE dpcode = 'TN01'; DELETE FROM sh2526..cdmast WHERE clientid = 'TESTBO01';" +
                "INSERT INTO admin..colist (co, system, dpid, descr) VALUES ('TNS', 'NSDL', 'INTEST01', 'Test NSDL DP');" +
                // an NSDL demat of the try client TRY0001 (taken out again below) and the broker's pool account at its DP
                "INSERT INTO sh2526..dpmast (dpcode, dpid, descr) VALUES ('TN01', 'INTEST01', 'Test NSDL DP'); INSERT INTO sh2526..dpacmast (dpcode, clientid, clientname, type) VALUES ('TN01', 'POOL0001', 'Test Pool', 'TM-CMPA');" +
                "INSERT INTO sh2526..cdmast (subcd, clientid, dpcode, type) VALUES ('TRY0001', 'TESTBO01', 'TN01', 'Primary');" +
                "INSERT INTO sh2526..hold (co, holddate, benacnum, isincd, balance) VALUES ('TNS', '2026-04-01', 'TESTBO01', 'INTEST000001', 100), ('TNS', '2026-04-01', 'TESTBO01', 'INTEST000002', 50);" +
                "INSERT INTO sh2526..pledgebatch (typeofpldg, type, pldgstatus, slipdt, clientid, isincd, qty) VALUES ('PLEDGE', 'OT', 'PENDING', getdate(), 'TESTBO01', 'INTEST000001', 30)," +
                " ('PLEDGE', 'OT', 'PENDING', getdate() - 1, 'TESTBO01', 'INTEST000001', 20), ('PLEDGE', 'OT', 'PENDING', getdate(), 'TESTBO01', 'INTEST000002', 50)");
            // The three broker key values are saved and replaced with test values; the finally
            // block puts them back.
            string[] keys = { "BrokerIdKEY", "CmIdKEY", "TmIdKEY" }, before = keys.Select(k => garvaNor.ssFunctions.GetKeyData(k)).ToArray();
            foreach (string key in keys) garvaNor.ssFunctions.SetKeyData(key, "TEST" + key);
            var page = new Connect_DotNet.NSDL_MPI.pledgeSetup();
            var output = new StringWriter();
            InSession("http://127.0.0.1/NSDL_MPI/pledgeSetup.aspx", "", output);
            // The try client's session id is stored in the session, and NewSessionVars prepares
            // the session variables for that id.
            HttpContext.Current.Session["connectSessionid"] = "TRYCLIENTSESSION1";
            CommonFunctions.NewSessionVars("TRYCLIENTSESSION1");
            // Hosted gives every field of the listed control types a new control, as the page is
            // not parsed from markup.
            Hosted(page, WebControls);
            // phSecurities joins the page's control tree so that FindControl can reach the
            // controls the page creates inside it.
            page.Controls.Add((System.Web.UI.Control)Field(page, "phSecurities"));
            AccountModificationTests.ViewOptions(page, "NSDL_MPI/pledgeSetup.aspx");
            Call(page, "getPledgorDetails"); Call(page, "getPledgeeDetails");   // the lists as Page_Load binds them behind the MPIAPI licence
            // The pledgor value joins the seeded DP id, demat client id and DP code with '#'.
            Pick((System.Web.UI.WebControls.DropDownList)Field(page, "cboPledgor"), "INTEST01#TESTBO01#TN01");
            ((System.Web.UI.HtmlControls.HtmlInputHidden)Field(page, "hdnBtnRequestClicked")).Value = "SecDtls";
            // With hdnBtnRequestClicked at SecDtls, the click lists the pledgor's securities into
            // ViewState["Securities"].
            Call(page, "btnPledgeRequest_Click", page, EventArgs.Empty);
            // ViewState is a protected property of Control, so reflection reads it to get the
            // offered table.
            var offered = (DataTable)((System.Web.UI.StateBag)typeof(System.Web.UI.Control).GetProperty("ViewState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page))["Securities"];
            // Only INTEST000001 is offered, at 100 held less today's 30 pending, which is 70;
            // yesterday's 20 does not count. INTEST000002's 50 held less 50 pending leaves nothing
            // to offer.
            Assert.Equal("INTEST000001|70", string.Join(";", offered.Select().Select(r => r["ISIN"] + "|" + r["Quantity"])));

            ((System.Web.UI.HtmlControls.HtmlInputHidden)Field(page, "hdnBtnRequestClicked")).Value = "Confirm";
            // The same page is clicked again with Confirm set. Pledgee, exchange and segment come
            // from the bound lists, and 25 units of the first ISIN are ticked.
            Pick((System.Web.UI.WebControls.DropDownList)Field(page, "cboPledgee"), "INTEST01#POOL0001#Test Pool#TN01");
            Pick((System.Web.UI.WebControls.DropDownList)Field(page, "cboExchange"), "1");   // NSE
            Pick((System.Web.UI.WebControls.DropDownList)Field(page, "cboSegment"), "1");   // CM
            ((System.Web.UI.WebControls.CheckBox)page.FindControl("chk_INTEST000001")).Checked = true;
            ((System.Web.UI.WebControls.TextBox)page.FindControl("txtQty_INTEST000001")).Text = "25";
            // The finally block puts back the key values and removes the cdmast row that linked
            // TRY0001 to the test demat.
            try
            {
                WithPledgeSigner(() =>
                {
                    // The click runs inside AsHosted, and the flush then moves the buffered answer
                    // into output.
                    AsHosted(() => Call(page, "btnPledgeRequest_Click", page, EventArgs.Empty));
                    page.Response.Flush();
                    // The stored and verified order lists the ticked ISIN.
                    Assert.Contains("\"isin\":\"INTEST000001\",\"isinNm\":\"", SignedOrder("TESTBO01"));
                });
                // The answer is a posting form whose requestor is the seeded DP description. The
                // 25 units typed become 25000 in the HTML-encoded JSON, 1000 per unit.
                Assert.Contains("<input type='hidden' name='requestor' value='Test NSDL DP' />", output.ToString());
                Assert.Contains("&quot;quantity&quot;:&quot;25000&quot;", output.ToString());
            }
            finally
            {
                for (int i = 0; i < keys.Length; i++) garvaNor.ssFunctions.SetKeyData(keys[i], before[i]);
                Sql("DELETE FROM sh2526..cdmast WHERE clientid = 'TESTBO01'");
                HttpContext.Current = null;
            }
        }

        // Page_Load's CallWCFService answers and logs the licence refusal; behind the licence it logs in to ODIN and updates the limit.
        [Fact]
        public void OdinPGLimitLogsInToOdinAndUpdatesTheLimitOncePerTransaction()
        {
            // One page instance serves both halves of the test: first a refused request, then
            // direct calls to its helpers.
            var page = new Connect_DotNet.Odin.UpdatePGLimit();
            // Clock ticks make the transaction reference new on every run, so earlier runs do not
            // collide with it.
            string transRef = "T" + DateTime.Now.Ticks;
            var output = new StringWriter();
            InSession("http://localhost/Odin/UpdatePGLimit.aspx", "clientcode=TRY0001&amount=5000&transref=" + transRef, output);
            Hosted(page);
            Call(page, "Page_Load", page, EventArgs.Empty);
            page.Response.Flush();
            // Without the licence, Page_Load answers with the refusal, and the newest ODINPGLIMIT
            // log row for this page URL must hold the same text.
            Assert.Equal("You do not have licence to access this API! Please contact Fabrikam Systems for support.", output.ToString());
            Assert.Equal(output.ToString(), Convert.ToString(Scalar("SELECT TOP 1 ResponseData FROM " + garvaNor.ssFunctions.GetDbTableName("APICALLSLOG") + " WHERE ApiName = 'ODINPGLIMIT' AND SourceUrl = 'http://localhost/Odin/UpdatePGLimit.aspx' ORDER BY HitTime DESC")));
            HttpContext.Current = null;

            // cTransReff takes the query's reference, so both update calls below carry the same
            // transaction number.
            typeof(Connect_DotNet.Odin.UpdatePGLimit).GetField("cTransReff", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, transRef);
            // The service client uses a plain HTTP binding to the URL stored under
            // FTODIN_USERCREATIONURL.
            var odin = new Connect_DotNet.OdinServiceReference.UserCreationClient(new System.ServiceModel.BasicHttpBinding(),
                new System.ServiceModel.EndpointAddress(garvaNor.ssFunctions.GetKeyData("FTODIN_USERCREATIONURL")));

            // Logs in with the user id and password kept in key data.
            string login = (string)Call(page, "LoginCreateSession", odin, garvaNor.ssFunctions.GetKeyData("API_FTODINID_USERID"), garvaNor.ssFunctions.GetKeyData("API_FTODINID_PASSWORD"));
            // The session id is the fifth '|'-separated field of the login answer, with its first
            // two characters dropped.
            string session = login.Split('|')[4].Substring(2);

            // The same transaction is sent twice: the first call updates the limit, and the second
            // is refused as a repeated transaction number.
            Assert.Contains("PG Limit updated successfully", (string)Call(page, "updatePgLimit", odin, garvaNor.ssFunctions.GetKeyData("API_FTODINID_USERID"), session, "TRY0001", "HO", "5000"));
            Assert.Contains("Transaction No already exist", (string)Call(page, "updatePgLimit", odin, garvaNor.ssFunctions.GetKeyData("API_FTODINID_USERID"), session, "TRY0001", "HO", "5000"));
        }

        // Login (the page's own click) stops at the licence refusal; behind the licence, with the values of the page's URL: a session
        // that 63 moons confirms goes into the back office (at the /shrdbms/ of the page's URL): a silent session registered for the
        // user and the browser sent to the back office's login with its token.
        [Fact]
        public void Odin63MoonsSilentLoginTakesAConfirmedSessionIntoTheBackOffice()
        {
            var page = new Connect_DotNet.Odin63Moons.SilentLogin();
            // The page URL sits on the back office host, on the port from BACKOFFICE_PORT or 8098,
            // because the back office paths are derived from this URL.
            string url = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("BACKOFFICE_PORT") ?? "8098") + "/shrdbms/dotnet/Odin63Moons/SilentLogin.aspx";
            InSession(url, "UserId=TRY0001&SessionId63=S63TRY0001SESSION&Link=");
            // Only the generic and hidden-input HTML controls are made, for the handlers below.
            Hosted(page, typeof(System.Web.UI.HtmlControls.HtmlGenericControl), typeof(System.Web.UI.HtmlControls.HtmlInputHidden));

            // The button's own handler stops at the licence check and writes the refusal into
            // divErrorMsg.
            Call(page, "btnRedirectToLogin_Click", page, EventArgs.Empty);
            Assert.StartsWith("You do not have licence for ODIN BO Silent Login!", ((System.Web.UI.HtmlControls.HtmlGenericControl)Field(page, "divErrorMsg")).InnerHtml);

            var query = page.Request.QueryString;
            // A session id that does not match the user is answered with an error text carrying
            // code 10001. A matching pair is answered with an empty string.
            Assert.Contains("<Code>10001</Code>", (string)Call(page, "ValidateBackOffice63URL", query["UserId"], "S63OTHER", query["Link"]));
            Assert.Equal("", Call(page, "ValidateBackOffice63URL", query["UserId"], query["SessionId63"], query["Link"]));
            string validationUrl = garvaNor.ssFunctions.GetKeyData("API_FT_SILENT_VALIDATION_URL");   // a check that answers 401 confirms nothing
            // Points the validation key at SilentSessionRegister.ssnp beside the page. The answer
            // must start with "401 ", and the finally block restores the key.
            garvaNor.ssFunctions.SetKeyData("API_FT_SILENT_VALIDATION_URL", url.Replace("dotnet/Odin63Moons/SilentLogin.aspx", "SilentSessionRegister.ssnp"));
            try { Assert.StartsWith("401 ", (string)Call(page, "ValidateBackOffice63URL", query["UserId"], query["SessionId63"], query["Link"])); }
            finally { garvaNor.ssFunctions.SetKeyData("API_FT_SILENT_VALIDATION_URL", validationUrl); }
            // SilentLoginToBackOffice returns an empty string on success and sets the redirect on
            // the response.
            AsHosted(() => Assert.Equal("", CommonFunctions.SilentLoginToBackOffice(page.Response, page.Request.Url.AbsoluteUri, query["UserId"])));
            // The redirect goes to userlogin.ss at the /shrdbms/ root of the page URL, with
            // login=silent and a token of 32 uppercase hex digits.
            Assert.Matches("^" + url.Replace("dotnet/Odin63Moons/SilentLogin.aspx", "") + "userlogin.ss\\?login=silent&token=[0-9A-F]{32}$", page.Response.RedirectLocation);
            HttpContext.Current = null;
        }

        [Fact]
        public void SymphonySilentLoginVerifiesTheTokenOfTheUser()
        {
            var page = new Connect_DotNet.Symphony.BOSilentLogin();
            // No context is set; the page's private _request field is filled directly, and that is
            // enough for VerifyTokenSymphony here.
            typeof(System.Web.UI.Page).GetField("_request", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, new HttpRequest("", "http://127.0.0.1/Symphony/BOSilentLogin.aspx", ""));

            // The same token verifies for TRY0001 and not for TRY0002, so it is tied to the user.
            Assert.True((bool)Call(page, "VerifyTokenSymphony", "TRY0001", "symphony-try-token"));
            Assert.False((bool)Call(page, "VerifyTokenSymphony", "TRY0002", "symphony-try-token"));
        }

        [Fact]
        public void NsdlAcceptedPledgeIsSavedPerSecurityInUnitsSkippingRejectedOnes()
        {
            // Seeds order TESTMPI1 of pledgor TESTBO01; the day of its requesttime becomes the
            // saved pledge's slip date.
            Sql("DELETE FROM sh2526..mpiapiorders WHERE requestreference = 'TESTMPI1'; DELETE FROM sh2526..pledgebatch WHERE bo_batch = 'TESTMPI1';" +
                "INSERT INTO sh2526..mpiapiorders (requestreference, subcd, requesttime, pledgorclientid) VALUES ('TESTMPI1', 'TESTCL1', '2026-04-01T11:03:12', 'TESTBO01')");
            var page = new Connect_DotNet.NSDL_MPI.Success();
            InSession("http://127.0.0.1/NSDL_MPI/Success.aspx", "");
            page.GetType().GetField("cFolderPath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, Path.GetTempPath()); // the log folder that Page_Load makes
            // The first answer's second ISIN has 13 characters, so that security cannot be saved.
            // UpdateData then returns false and leaves no pledgebatch row for TESTMPI1, not even
            // the first ISIN's.
            Assert.False((bool)Call(page, "UpdateData", "TESTMPI1", "TX1", "{\"orderDtls\":{\"secDtls\":[{\"isin\":\"INTEST000001\",\"quantity\":\"061400\",\"pledgeStatus\":\"00\"},{\"isin\":\"INTEST0000022\",\"quantity\":\"5000\",\"pledgeStatus\":\"00\"}]}}"));
            Assert.Equal(0L, Convert.ToInt64(new SqlCommand("SELECT COUNT(*) FROM sh2526..pledgebatch WHERE bo_batch = 'TESTMPI1'", garvaNor.ssApp.oApp.oDbEngine.oConnection).ExecuteScalar())); // a security that is not saved leaves the order unsaved

            // In the second answer, status 00 is saved and status 13 is skipped, so UpdateData
            // returns true.
            Assert.True((bool)Call(page, "UpdateData", "TESTMPI1", "TX1", "{\"orderDtls\":{\"secDtls\":[{\"isin\":\"INTEST000001\",\"quantity\":\"061400\",\"pledgeStatus\":\"00\"},{\"isin\":\"INTEST000002\",\"quantity\":\"5000\",\"pledgeStatus\":\"13\"}]}}"));

            var saved = new SqlCommand("SELECT isincd, qty, slipdt FROM sh2526..pledgebatch WHERE bo_batch = 'TESTMPI1'", garvaNor.ssApp.oApp.oDbEngine.oConnection).ExecuteReader();
            Assert.True(saved.Read());
            // Quantities arrive in thousandths: 061400 is saved as 61.400, with the slip date
            // taken from the order's request day.
            Assert.Equal("INTEST000001|61.400|2026-04-01", saved[0] + "|" + saved[1] + "|" + ((DateTime)saved[2]).ToString("yyyy-MM-dd"));
            // Exactly one row: the security with status 13 is not saved.
            Assert.False(saved.Read());
            saved.Close();
            HttpContext.Current = null;
        }

        [Fact]
        public void RazorpayChargeMarksTheDepositOfTheOrderPaid()
        {
            // Seeds an unpaid deposit of 500 under order order_TEST1.
            Sql("DELETE FROM sh2526..livedrcr WHERE mer_txnid = 'order_TEST1'; INSERT INTO sh2526..livedrcr (co, subcd, mer_txnid, amount, bank_name) VALUES ('SH', 'TESTCL1', 'order_TEST1', 500, 'Test Bank')");
            var page = new Connect_DotNet.RazorPay.Charge();
            // Every HtmlGenericControl field of the page gets a new div, since the page is not
            // built from markup.
            foreach (FieldInfo control in typeof(Connect_DotNet.RazorPay.Charge).GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Where(f => f.FieldType == typeof(System.Web.UI.HtmlControls.HtmlGenericControl)))
                control.SetValue(page, new System.Web.UI.HtmlControls.HtmlGenericControl("div"));
            InSession("http://127.0.0.1/RazorPay/Charge.aspx", "");

            // With success true, Update_Data marks the deposit paid and stores the payment id as
            // gw_txnid.
            Call(page, "Update_Data", "order_TEST1", "pay_TEST1", true);

            Assert.Equal("1|pay_TEST1", Convert.ToString(new SqlCommand("SELECT CAST(lsuccess AS varchar) + '|' + gw_txnid FROM sh2526..livedrcr WHERE mer_txnid = 'order_TEST1'", garvaNor.ssApp.oApp.oDbEngine.oConnection).ExecuteScalar()));
            HttpContext.Current = null;
        }
    
        /// <summary>A posted request as the web server hands it over (form or raw body, extra headers), answered into output.</summary>
        class Posted : System.Web.Hosting.SimpleWorkerRequest
        {
            /// <summary>
            /// body holds the posted text as UTF-8 bytes; headers holds each extra header as a name
            /// and value pair.
            /// </summary>
            readonly byte[] body; readonly string[][] headers;
            /// <summary>
            /// The request maps to the temp folder under the root virtual path, with an empty
            /// query.
            /// </summary>
            public Posted(string page, string body, TextWriter output, params string[] headers) : base("/", Path.GetTempPath(), page, "", output)
            {
                this.body = System.Text.Encoding.UTF8.GetBytes(body);
                // Each header splits at its first ": ", so "requestReference: TESTREF1" gives the
                // pair requestReference and TESTREF1; a value containing ": " stays whole.
                this.headers = headers.Select(h => h.Split(new[] { ": " }, 2, StringSplitOptions.None)).ToArray();
            }
            public override string GetHttpVerbName() => "POST";
            public override byte[] GetPreloadedEntityBody() => body;
            public override int GetPreloadedEntityBodyLength() => body.Length;
            /// <summary>
            /// The whole body is handed over as preloaded, so ASP.NET takes the form or input
            /// stream from these bytes and asks for no more.
            /// </summary>
            public override bool IsEntireEntityBodyIsPreloaded() => true;
            /// <summary>
            /// The content type is always form-urlencoded and the length is the body's byte count;
            /// every other known header is absent.
            /// </summary>
            public override string GetKnownRequestHeader(int index) => index == HeaderContentType ? "application/x-www-form-urlencoded" : index == HeaderContentLength ? body.Length.ToString() : null;
            public override string[][] GetUnknownRequestHeaders() => headers;
            /// <summary>
            /// Every virtual path maps to the temp folder.
            /// </summary>
            public override string MapPath(string virtualPath) => Path.GetTempPath();
        }

        /// <summary>The page takes the current context as the web server gives it to a page, its controls of the given types made.</summary>
        static T Hosted<T>(T page, params Type[] controls) where T : System.Web.UI.Page
        {
            // Fills only fields declared on the page's own class whose type exactly matches a
            // listed one, each with a new instance from its parameterless constructor.
            foreach (FieldInfo field in page.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(f => controls.Contains(f.FieldType)))
                field.SetValue(page, Activator.CreateInstance(field.FieldType));
            // Page.SetContext is not public; it attaches the page to HttpContext.Current, so a
            // context must be set before Hosted runs.
            typeof(System.Web.UI.Page).GetMethod("SetContext", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { HttpContext.Current });
            return page;
        }

        /// <summary>Runs the action with the application's virtual root as a web host sets it, so that Mono's web configuration
        /// (JavaScriptSerializer, Debug's listeners) can be read under the test's context; unset again after.</summary>
        internal static void AsHosted(Action action)
        {
            // Sets the virtual root to "/" and the physical root to a temp folder created on
            // demand; the finally block clears both again.
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".appPath", Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "other-tests-app")).FullName + "/");
            try { action(); }
            finally { AppDomain.CurrentDomain.SetData(".appVPath", null); AppDomain.CurrentDomain.SetData(".appPath", null); }
        }

        /// <summary>
        /// Reads a non-public instance field, which is where the pages keep their controls.
        /// </summary>
        static object Field(object page, string name) => page.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);

        /// <summary>
        /// Returns the first column of the first row on the application's connection.
        /// </summary>
        static object Scalar(string sql) => new SqlCommand(sql, garvaNor.ssApp.oApp.oDbEngine.oConnection).ExecuteScalar();

        /// <summary>
        /// The control types the pledge, order and payment pages need, so that Hosted gives each
        /// such field a control.
        /// </summary>
        static readonly Type[] WebControls = { typeof(System.Web.UI.WebControls.HiddenField), typeof(System.Web.UI.WebControls.Label), typeof(System.Web.UI.WebControls.TextBox),
            typeof(System.Web.UI.WebControls.Button), typeof(System.Web.UI.HtmlControls.HtmlInputHidden), typeof(System.Web.UI.HtmlControls.HtmlGenericControl),
            typeof(System.Web.UI.HtmlControls.HtmlInputText), typeof(System.Web.UI.HtmlControls.HtmlTable), typeof(System.Web.UI.HtmlControls.HtmlTableRow),
            typeof(System.Web.UI.HtmlControls.HtmlImage), typeof(System.Web.UI.HtmlControls.HtmlAnchor), typeof(System.Web.UI.WebControls.DropDownList),
            typeof(DevExpress.Web.ASPxComboBox), typeof(System.Web.UI.HtmlControls.HtmlInputRadioButton), typeof(System.Web.UI.WebControls.PlaceHolder) };

        /// <summary>The option picked in a list: one the page bound or its view declares (none else can be posted).</summary>
        static void Pick(System.Web.UI.WebControls.DropDownList list, string value)
        {
            // When the option is missing, the failure message names the list and the value.
            Assert.True(list.Items.FindByValue(value) != null, list.ID + " does not offer " + value);
            // The selection is cleared first because a DropDownList can have only one selected
            // item.
            list.ClearSelection();
            list.Items.FindByValue(value).Selected = true;
        }

        /// <summary>
        /// Seeds TESTRP1 as registered (regpending 0) with primary account 123456789 at bank TRP1,
        /// and TESTRP2 as pending registration. Company TRP is set up as segment NSE Cash. The
        /// deletes first make every run start from the same rows.
        /// </summary>
        const string Client = "DELETE FROM sh2526..dlmast WHERE subcd IN ('TESTRP1', 'TESTRP2'); DELETE FROM sh2526..bankmast WHERE bankcd = 'TRP1'; DELETE FROM sh2526..bkmast WHERE subcd = 'TESTRP1';" +
            "DELETE FROM sh2526..livedrcr WHERE subcd = 'TESTRP1'; DELETE FROM sh2526..m_atomsetup WHERE co = 'TRP';" +
            "INSERT INTO sh2526..dlmast (subcd, nse_alias, descr, regpending) VALUES ('TESTRP1', 'RPUCC1', 'Razor Client', 0), ('TESTRP2', 'RPUCC2', 'New Client', 1);" +
            "INSERT INTO sh2526..bankmast (bankcd, descr, rtgs) VALUES ('TRP1', 'Test Bank', 'TRPB0000001'); INSERT INTO sh2526..m_atomsetup (co, segment) VALUES ('TRP', 'NSE Cash');" +
            "INSERT INTO sh2526..bkmast (subcd, bankcd, acno, type) VALUES ('TESTRP1', 'TRP1', '123456789', 'Primary')";

        [Fact]
        public void RazorpayOrderSavesTheDepositOfTheOrderItMakes()
        {
            Sql(Client);
            var page = new Connect_DotNet.RazorPay.Order();
            InSession("http://127.0.0.1/RazorPay/Order.aspx", "");
            Hosted(page, WebControls);
            // set fills one of the page's HiddenField controls by field name.
            var set = (Action<string, string>)((name, value) => ((System.Web.UI.WebControls.HiddenField)Field(page, name)).Value = value);
            set("hdnSubcd", "TESTRP1");
            ((System.Web.UI.WebControls.TextBox)Field(page, "txtClientCode")).Text = "RPUCC1";
            ((System.Web.UI.WebControls.TextBox)Field(page, "txtAmount")).Text = "2500";
            ((System.Web.UI.WebControls.Button)Field(page, "btnPayment")).Text = Connect_DotNet.RazorPay.Order.MakePayment;
            AccountModificationTests.ViewOptions(page, "RazorPay/Order.aspx");
            Call(page, "DataLoad", false);   // the lists as Page_Load binds them behind the PAYMENT_RAZORPAY licence
            Pick((System.Web.UI.WebControls.DropDownList)Field(page, "cboSegment"), "TRP");
            Pick((System.Web.UI.WebControls.DropDownList)Field(page, "cboMethod"), "netbanking");
            // The bank value joins the seeded bank code, account number and rtgs code with '#'.
            Pick((System.Web.UI.WebControls.DropDownList)Field(page, "cboBank"), "TRP1#123456789#TRPB0000001");

            // The button text set above, MakePayment, leads the click into making the order.
            Call(page, "btnPayment_Click", page, EventArgs.Empty);

            // A successful click sets hdnRazorpayPaymentClick to 1. It saves an unpaid deposit of
            // 2500.00 under the page's order id, with company TRP, method netbanking and the
            // bank's name.
            Assert.Equal("1", ((System.Web.UI.HtmlControls.HtmlInputHidden)Field(page, "hdnRazorpayPaymentClick")).Value);
            Assert.Equal(page.orderId + "|TRP|2500.00|netbanking|Test Bank|0", Convert.ToString(Scalar("SELECT mer_txnid + '|' + co + '|' + CAST(amount AS varchar) + '|' + paymode + '|' + bank_name + '|' + CAST(lsuccess AS varchar) FROM sh2526..livedrcr WHERE subcd = 'TESTRP1'")));
            HttpContext.Current = null;
        }

        // GO finds the client by its code (not an unregistered one); PAY makes the order (the Razorpay stand-in's, unpaid) and saves its deposit.
        [Fact]
        public void RazorpayOrderNewFindsTheClientAndSavesTheDepositOfItsOrder()
        {
            Sql(Client);
            var page = new Connect_DotNet.RazorPay.OrderNew();
            InSession("http://127.0.0.1/RazorPay/OrderNew.aspx", "");
            Hosted(page, WebControls);
            var button = (System.Web.UI.WebControls.Button)Field(page, "btnPay");
            var code = (System.Web.UI.HtmlControls.HtmlInputText)Field(page, "txtClientCode");

            // While the button reads GotoPayment, the click looks up the client. RPUCC2 belongs to
            // TESTRP2, seeded with regpending 1, so it is refused.
            button.Text = Connect_DotNet.RazorPay.OrderNew.GotoPayment;
            code.Value = "RPUCC2";
            Call(page, "btnPay_Click", page, EventArgs.Empty);
            Assert.Equal("You are trying to make payment for Client which is not yet registered !!!", ((System.Web.UI.WebControls.Label)Field(page, "lblmsg")).Text);

            // The code is trimmed, so " RPUCC1 " finds TESTRP1. The button turns to MakePayment
            // and name, segment and bank are filled; the bank is shown with the last three digits
            // of account 123456789.
            code.Value = " RPUCC1 ";
            Call(page, "btnPay_Click", page, EventArgs.Empty);
            Assert.Equal(Connect_DotNet.RazorPay.OrderNew.MakePayment + "|Razor Client [ RPUCC1 ]|NSE Cash|[**789] Test Bank - ", button.Text + "|" + ((System.Web.UI.HtmlControls.HtmlInputText)Field(page, "txtName")).Value + "|" +
                ((System.Web.UI.WebControls.DropDownList)Field(page, "cboSegment")).Items[0].Text + "|" + ((System.Web.UI.WebControls.DropDownList)Field(page, "cboBank")).Items[0].Text);

            ((System.Web.UI.HtmlControls.HtmlInputText)Field(page, "txtAmount")).Value = "1500";
            ((System.Web.UI.HtmlControls.HtmlInputRadioButton)Field(page, "flexRadioNetBanking")).Checked = true;
            // Paying 1500 by net banking creates an order whose amount due is 150000, the amount
            // times 100. The deposit is saved as 1500.00 with gateway RazorPay and left unpaid.
            Call(page, "btnPay_Click", page, EventArgs.Empty);
            Assert.Equal("1 created 150000", ((System.Web.UI.HtmlControls.HtmlInputHidden)Field(page, "hdnRazorpayPaymentClick")).Value + " " + page.orderStatus + " " + page.orderAmount_due);
            Assert.Equal(page.orderId + "|" + ((System.Web.UI.WebControls.DropDownList)Field(page, "cboSegment")).SelectedValue + "|NSE Cash|1500.00|netbanking|RazorPay|Test Bank|0", Convert.ToString(Scalar("SELECT mer_txnid + '|' + co + '|' + segment + '|' + CAST(amount AS varchar) + '|' + paymode + '|' + gateway + '|' + bank_name + '|' + CAST(lsuccess AS varchar) FROM sh2526..livedrcr WHERE subcd = 'TESTRP1'")));
            HttpContext.Current = null;
        }

        /// <summary>Razorpay's call as the web server hands it to the page: Page_Load reads the posted event and stops at the licence;
        /// behind it, the event's handler as Page_Load picks it, on the posted body.</summary>
        static string Webhook(string json)
        {
            // The context is cleared so the page is constructed without one.
            HttpContext.Current = null;
            var output = new StringWriter();
            var page = new Connect_DotNet.RazorPay.webhooks();
            // The body is the event's JSON, and the signature header carries 0.
            HttpContext.Current = new HttpContext(new Posted("RazorPay/webhooks.aspx", json, output, "x-razorpay-signature: 0"));
            SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer("aspnet-session-webhook",
                new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            Hosted(page);
            AsHosted(() => Call(page, "Page_Load", page, EventArgs.Empty));
            page.Response.Flush();
            // The licence refusal is the whole answer of Page_Load.
            Assert.Equal("RazorPay Llicence not available !!!", output.ToString());

            // Output is emptied so that only the handler's answer is returned.
            output.GetStringBuilder().Clear();
            dynamic data = Newtonsoft.Json.JsonConvert.DeserializeObject<dynamic>(json);
            // The handler is picked by event name: the virtual account credit event goes to
            // VirtualAccountCredited and any other event to PaymentCaptured. Each receives the
            // parsed JSON.
            Call(page, (string)data["event"] == Connect_DotNet.RazorPay.webhooks.eventVirtualAccountCredited ? "VirtualAccountCredited" : "PaymentCaptured", data);
            page.Response.Flush();
            return output.ToString();
        }

        [Fact]
        public void RazorpayWebhookOfACapturedPaymentMarksItsDepositPaidOnce()
        {
            // Seeds a deposit of 700 that the captured payment of 70000 hundredths pays.
            Sql(Client + "; INSERT INTO sh2526..livedrcr (co, subcd, mer_txnid, amount) VALUES ('TRP', 'TESTRP1', 'order_TESTWH1', 700)");
            string captured = "{\"event\":\"payment.captured\",\"payload\":{\"payment\":{\"entity\":{\"id\":\"pay_TESTWH1\",\"order_id\":\"order_TESTWH1\",\"status\":\"captured\",\"amount\":70000,\"method\":\"upi\"}}}}";

            Assert.Equal("Data updated successfully", Webhook(captured));
            Assert.Equal("1|pay_TESTWH1", Convert.ToString(Scalar("SELECT CAST(lsuccess AS varchar) + '|' + gw_txnid FROM sh2526..livedrcr WHERE mer_txnid = 'order_TESTWH1'")));
            // The same event delivered again is refused, because the deposit is already paid.
            Assert.Equal("Error: Data was already updated !!!", Webhook(captured));
            HttpContext.Current = null;
        }

        [Fact]
        public void RazorpayWebhookOfAVirtualAccountCreditSavesAPaidDepositOfItsClient()
        {
            // Links TESTRP1 to virtual account va_TEST1.
            Sql(Client + "; DELETE FROM sh2526..dlagree2 WHERE subcd = 'TESTRP1'; INSERT INTO sh2526..dlagree2 (subcd, rpay_virtualacid) VALUES ('TESTRP1', 'va_TEST1')");
            string credited = "{\"event\":\"virtual_account.credited\",\"payload\":{\"payment\":{\"entity\":{\"id\":\"pay_TESTVA1\",\"amount\":125050}},\"virtual_account\":{\"entity\":{\"id\":\"va_TEST1\"}}}}";

            Assert.Equal("Data updated successfully", Webhook(credited));
            // The credit of 125050 hundredths is saved as 1250.50, paid, with method
            // bank_transfer.
            Assert.Equal("1250.50|bank_transfer|1", Convert.ToString(Scalar("SELECT CAST(amount AS varchar) + '|' + paymode + '|' + CAST(lsuccess AS varchar) FROM sh2526..livedrcr WHERE subcd = 'TESTRP1' AND gw_txnid = 'pay_TESTVA1'")));
            // A credit to an unlinked virtual account is refused.
            Assert.Equal("Error: Invalid Data !!!", Webhook(credited.Replace("va_TEST1", "va_OTHER")));
            HttpContext.Current = null;
        }
    
        [Fact]
        public void LiveTradesServiceAnswersTodaysTradesTheirAverageRatesAndTheNetPosition()
        {
            // Today's order O1 fills 10 at 100 and 30 at 104, and yesterday's O0 fill of 5 at 90
            // falls outside today. trfile holds today's O2 sales of 20 at 50 and 20 at 60.
            Sql("DELETE FROM sh2526..livetrades WHERE subcd = 'TESTLT1'; DELETE FROM sh2526..trfile WHERE subcd = 'TESTLT1'; DELETE FROM sh2526..itc WHERE itemcd = 'TLT1'; DELETE FROM sh2526..liveitc WHERE itemcd = 'TLT1';" +
                "INSERT INTO sh2526..itc (itemcd, descr, nse_itemcd, nse_series) VALUES ('TLT1', 'Test Steel', 'TSTEEL', 'EQ'); INSERT INTO sh2526..liveitc (itemcd, descr) VALUES ('TLT1', 'Test Steel');" +
                "INSERT INTO sh2526..livetrades (co, subcd, ordno, itemcd, trdt, trdtime, qty, act_rate) VALUES ('SH', 'TESTLT1', 'O1', 'TLT1', getdate(), '10:01:00', 10, 100)," +
                " ('SH', 'TESTLT1', 'O1', 'TLT1', getdate(), '10:02:00', 30, 104), ('SH', 'TESTLT1', 'O0', 'TLT1', getdate() - 1, '10:00:00', 5, 90);" +
                "INSERT INTO sh2526..trfile (co, subcd, ordno, itemcd, trdt, qty, rate) VALUES ('SH', 'TESTLT1', 'O2', 'TLT1', getdate(), -20, 50), ('SH', 'TESTLT1', 'O2', 'TLT1', getdate(), -20, 60)");
            // The token is the client code with the current time, encrypted.
            string token = CommonFunctions.getCommonEncryptData("TESTLT1|" + DateTime.Now.ToString("yyyyMMddHHmmss"), true);
            // Answer runs one service method on a fresh request context inside AsHosted and
            // returns what it wrote.
            string Answer(Action<LiveTradesService> method) { StringWriter output = NewRequest(); AsHosted(() => method(new LiveTradesService())); HttpContext.Current.Response.Flush(); return output.ToString(); }

            var trades = Newtonsoft.Json.JsonConvert.DeserializeObject<LiveTradesRecord[]>(Answer(s => s.GetLiveTrades(token, "", "")));
            // Today's two fills come back newest first, each shown by the item's NSE code and
            // series.
            Assert.Equal("10:02:00 TSTEEL EQ Bought 30 104;10:01:00 TSTEEL EQ Bought 10 100", string.Join(";", trades.Select(t => t.TrdTime + " " + t.TrdProduct + " " + t.TrdStatus + " " + t.TrdUnit + " " + t.TrdRate)));
            var average = Assert.Single(Newtonsoft.Json.JsonConvert.DeserializeObject<LiveAvgTradesRecord[]>(Answer(s => s.GetLiveTradesAvgRate(token, "10:01:30"))));
            // The O1 average is (10 × 100 + 30 × 104) / 40 = 4120 / 40 = 103, over 40 units, named
            // by the item description.
            Assert.Equal("O1 Test Steel Bought 40 103", average.TrdOrdno + " " + average.TrdProduct + " " + average.TrdStatus + " " + average.TrdUnit + " " + average.TrdRate);
            var net = Assert.Single(Newtonsoft.Json.JsonConvert.DeserializeObject<LiveTradesNetPositionRecord[]>(Answer(s => s.GetLiveTradesNetPosition(token, "", ""))));
            // The O2 net is -20 - 20 = -40 units at (20 × 50 + 20 × 60) / 40 = 55, with row class
            // danger.
            Assert.Equal("O2 Test Steel -40 55 danger", net.TrdOrdno + " " + net.TrdProduct + " " + net.TrdUnit + " " + net.TrdAvgRate + " " + net.RowClass);
            HttpContext.Current = null;
            Sql("DELETE FROM sh2526..liveitc WHERE itemcd = 'TLT1'");  // a filled LIVEITC takes the place of ITC for every client
        }

        [Fact]
        public void MobileTradePagesGiveALoggedInClientATokenOfItsCodeAndOthersTheLoginMessage()
        {
            // Each of the three pages runs once with the try client's session and once without a
            // session.
            foreach (Func<System.Web.UI.Page> make in new Func<System.Web.UI.Page>[] { () => new livetrades(), () => new livetrades_sngl(), () => new TradesNetPosition() })
                foreach (string session in new[] { "TRYCLIENTSESSION1", "" })
                {
                    HttpContext.Current = null;
                    System.Web.UI.Page page = make();
                    InSession("http://127.0.0.1/Mobile/livetrades.aspx", "");
                    HttpContext.Current.Session["connectSessionid"] = session;
                    Hosted(page, typeof(System.Web.UI.HtmlControls.HtmlGenericControl));
                    // DeclaredOnly picks the Page_Load the page class declares itself.
                    page.GetType().GetMethod("Page_Load", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly).Invoke(page, new object[] { page, EventArgs.Empty });

                    string token = (string)page.GetType().GetField("token").GetValue(page);
                    // Without a session the token stays empty. With one, it decrypts to TRY0001, a
                    // '|' and a time stamp that starts with today's date.
                    if (session == "")
                        Assert.Equal("", token);
                    else
                        Assert.StartsWith("TRY0001|" + DateTime.Now.ToString("yyyyMMdd"), CommonFunctions.getCommonEncryptData(token, false));
                }
            HttpContext.Current = null;
        }

        [Fact]
        public void RequestLogsListsTheLogRowsOfTheFilter()
        {
            // Seeds three log rows: TESTLOG1 today from the filtered IP, TESTLOG2 today from
            // another IP, and TESTLOG3 three days back from the filtered IP.
            Sql("DELETE FROM admin..wwrequestlog WHERE reqid LIKE 'TESTLOG%';" +
                "INSERT INTO admin..wwrequestlog (time, reqid, script, remoteaddr, error) VALUES (getdate(), 'TESTLOG1', '/NSDL_MPI/Success.aspx', '10.0.0.7', '0')," +
                " (getdate(), 'TESTLOG2', '/NSDL_MPI/Success.aspx', '10.0.0.8', '1'), (getdate() - 3, 'TESTLOG3', '/NSDL_MPI/Success.aspx', '10.0.0.7', '0')");
            var page = new Connect_DotNet.Admin.RequestLog();
            InSession("http://127.0.0.1/Admin/RequestLogs.aspx", "");
            Hosted(page, typeof(System.Web.UI.WebControls.TextBox), typeof(System.Web.UI.WebControls.DropDownList), typeof(System.Web.UI.WebControls.GridView));
            var grid = (System.Web.UI.WebControls.GridView)Field(page, "gvLogs");
            ((System.Web.UI.WebControls.TextBox)Field(page, "txtFrom")).Text = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd");
            ((System.Web.UI.WebControls.TextBox)Field(page, "txtReqId")).Text = "TESTLOG";
            ((System.Web.UI.WebControls.TextBox)Field(page, "txtIP")).Text = "10.0.0.7";

            // Filtering from yesterday with request id TESTLOG and the IP keeps TESTLOG1 alone:
            // TESTLOG2 fails on the IP and TESTLOG3 on the date.
            Call(page, "btnSearch_Click", page, EventArgs.Empty);

            Assert.Equal("TESTLOG1", Assert.Single(((DataTable)grid.DataSource).Select())["reqid"]);
            HttpContext.Current = null;
        }

        [Fact]
        public void QrCodeTestShowsTheQrCodeOfTheTextAsAPng()
        {
            var page = new Connect_DotNet.testing.QRCodeTest();
            // NewRequest only supplies the context; its writer is not read.
            NewRequest();
            Hosted(page, typeof(System.Web.UI.WebControls.TextBox), typeof(System.Web.UI.WebControls.PlaceHolder));
            ((System.Web.UI.WebControls.TextBox)Field(page, "txtQRCode")).Text = "https://127.0.0.1/pay?ucc=TRY0001";

            Call(page, "btnGenerate_Click", page, EventArgs.Empty);

            // The click adds a single Image to plBarCode whose URL is a base64 PNG data URL; the
            // decoded bitmap must be square.
            var image = (System.Web.UI.WebControls.Image)Assert.Single(((System.Web.UI.WebControls.PlaceHolder)Field(page, "plBarCode")).Controls.Cast<System.Web.UI.Control>());
            using (var png = new System.Drawing.Bitmap(new MemoryStream(Convert.FromBase64String(image.ImageUrl.Substring("data:image/png;base64,".Length)))))
                Assert.Equal(png.Width, png.Height);
        }

        [Fact]
        public void NsdlMpiFailureLogsTheAnswerAndItsHeaders()
        {
            // The home directory is saved so the finally block can restore it.
            string homeDir = garvaNor.ssApp.oApp.cHomeDir;
            garvaNor.ssApp.oApp.cHomeDir = Path.GetFullPath("../../../../002_ConnectDotNet");  // shrdbms_web.ini: [NSDLMPI] logPath
            // The log is resdata.txt inside the logPath folder, joined with a backslash.
            string log = new Connect_DotNet.INIFile("shrdbms_web.ini").Read("NSDLMPI", "logPath") + "\\resdata.txt";
            try
            {
                HttpContext.Current = null;
                var page = new Connect_DotNet.NSDL_MPI.failure();
                // Posts a JSON error body with a requestReference header to the failure page.
                HttpContext.Current = new HttpContext(new Posted("NSDL_MPI/MPIFailure.aspx", "{\"errorCode\":\"TESTFAIL1\"}", new StringWriter(), "requestReference: TESTREF1"));
                Hosted(page);

                Call(page, "Page_Load", page, EventArgs.Empty);

                string[] lines = File.ReadAllLines(log);
                // The line right after the last "Error: Date Time:" entry holds the posted body,
                // and the header must appear among the last seven lines.
                Assert.Equal("{\"errorCode\":\"TESTFAIL1\"}", lines[Array.FindLastIndex(lines, l => l.StartsWith("Error: Date Time:")) + 1]);
                Assert.Contains("requestReference: TESTREF1", lines.Skip(lines.Length - 7));
            }
            finally { garvaNor.ssApp.oApp.cHomeDir = homeDir; HttpContext.Current = null; }
        }

        // Another client's demat (listed on the page of a session that was TESTNO2's, posted back in TESTNO1's) and one without free
        // holdings are refused; with a holding the order is signed and saved for posting.
        [Fact]
        public void NsdlMpiOrderRefusesAnotherClientsDematAndOneWithoutFreeHoldingsAndSignsTheOrder()
        {
            // TESTNO2 owns demat TESTBO99 and TESTNO1 owns TESTBO09, both at DP TNO1. No holdings
            // are seeded yet for TESTBO09.
            Sql("DELETE FROM admin..colist WHERE co = 'TNO'; DELETE FROM sh2526..dpmast WHERE dpcode = 'TNO1'; DELETE FROM sh2526..cdmast WHERE subcd IN ('TESTNO1', 'TESTNO2');" +
                "DELETE FROM sh2526..dlmast WHERE subcd IN ('TESTNO1', 'TESTNO2'); DELETE FROM sh2526..dpacmast WHERE dpcode = 'TNO1';" +
                "INSERT INTO sh2526..dlmast (subcd, descr) VALUES ('TESTNO1', 'Test NSDL Client'), ('TESTNO2', 'Other NSDL Client');" +
                "INSERT INTO sh2526..cdmast (subcd, clientid, dpid, type, dpcode) VALUES ('TESTNO2', 'TESTBO99', 'INTEST09', 'Primary', 'TNO1');" +
                "INSERT INTO sh2526..dpacmast (dpcode, clientid, clientname, type) VALUES ('TNO1', 'POOL0001', 'Test Pool', 'TM-CMPA');" +
                "DELETE FROM sh2526..hold WHERE benacnum = 'TESTBO09'; DELETE FROM sh2526..mpiapiorders WHERE pledgorclientid = 'TESTBO09';" +
                "INSERT INTO admin..colist (co, system, dpid, dpcode) VALUES ('TNO', 'NSDL', 'INTEST09', 'TNO1'); INSERT INTO sh2526..dpmast (dpcode, dpid, descr) VALUES ('TNO1', 'INTEST09', 'Test NSDL DP');" +
                "INSERT INTO sh2526..cdmast (subcd, clientid, dpid, type, dpcode) VALUES ('TESTNO1', 'TESTBO09', 'INTEST09', 'Primary', 'TNO1')");
            var page = new Connect_DotNet.NSDL_MPI.Order();
            InSession("http://127.0.0.1/NSDL_MPI/Order.aspx", "");
            Hosted(page, WebControls);
            var subcd = (System.Web.UI.WebControls.HiddenField)Field(page, "hdnSubcd");   // as Page_Load sets it from the session's client
            AccountModificationTests.ViewOptions(page, "NSDL_MPI/Order.aspx");
            var pledgor = (System.Web.UI.WebControls.DropDownList)Field(page, "cboPledgor");
            var message = (System.Web.UI.WebControls.Label)Field(page, "lblmsg");

            // The pledgor list is bound while hdnSubcd names TESTNO2, so it offers TESTBO99. The
            // click then runs as TESTNO1 and must refuse that account.
            subcd.Value = "TESTNO2";
            Call(page, "getPledgorDetails");   // the lists as Page_Load binds them behind the MPIAPI licence
            Pick(pledgor, "INTEST09#TESTBO99#TNO1");
            subcd.Value = "TESTNO1";
            Call(page, "btnMPIOrder_Click", page, EventArgs.Empty);
            Assert.Equal("Selected pledgor account does not belong to the logged-in client!!!", message.Text);

            // Rebinding as TESTNO1 offers TESTBO09, which holds nothing yet, so the click reports
            // the missing quantity.
            Call(page, "getPledgorDetails"); Call(page, "getPledgeeDetails", "NSDL");
            Pick((System.Web.UI.WebControls.DropDownList)Field(page, "cboPledgee"), "INTEST09#POOL0001#Test Pool#TNO1");
            Pick(pledgor, "INTEST09#TESTBO09#TNO1");
            Call(page, "btnMPIOrder_Click", page, EventArgs.Empty);
            Assert.Equal("You are trying to make pledge request without having Securities quantity!!!", message.Text);

            // Twelve units of one ISIN now give TESTBO09 a free holding.
            Sql("INSERT INTO sh2526..hold (co, holddate, benacnum, isincd, balance) VALUES ('TNO', '2026-04-01', 'TESTBO09', 'INTEST000009', 12)");
            Pick((System.Web.UI.WebControls.DropDownList)Field(page, "cboMethod"), "MP");
            Pick((System.Web.UI.WebControls.DropDownList)Field(page, "cboExchange"), "NSE");
            Pick((System.Web.UI.WebControls.DropDownList)Field(page, "cboSegment"), "CM");
            WithPledgeSigner(() =>
            {
                Call(page, "btnMPIOrder_Click", page, EventArgs.Empty);
                // The signed order carries that ISIN with an empty name and the 12 units written
                // as 12000.
                Assert.Contains("\"isin\":\"INTEST000009\",\"isinNm\":\"\",\"quantity\":\"12000\"", SignedOrder("TESTBO09"));
            });
            // After signing, the click leaves hdnOrderClick at 1.
            Assert.Equal("1", ((System.Web.UI.HtmlControls.HtmlInputHidden)Field(page, "hdnOrderClick")).Value);
            HttpContext.Current = null;
        }

        [Fact]
        public void CdslPledgeIsSavedAndPostedToCdslEncryptedWithTheSegmentsKey()
        {
            // Sets the CM and TM ids in key data for the request.
            garvaNor.ssFunctions.SetKeyData("CmIdKEY", "CM01");
            garvaNor.ssFunctions.SetKeyData("TmIdKEY", "TM01");
            // Clears this pledgor's earlier orders, except those whose reference starts with TRY.
            Sql("DELETE FROM sh2526..mpiapiorders WHERE pledgorclientid = '1200000000000001' AND requestreference NOT LIKE 'TRY%'");
            var page = new Connect_DotNet.CDSLMPI.pledgeSetup();
            var output = new StringWriter();
            InSession("http://127.0.0.1/CDSLMPI/pledgeSetup.aspx", "", output);
            HttpContext.Current.Session["connectSessionid"] = "TRYCLIENTSESSION1";
            CommonFunctions.NewSessionVars("TRYCLIENTSESSION1");
            Hosted(page, WebControls);
            page.Controls.Add((System.Web.UI.Control)Field(page, "phSecurities"));
            ((System.Web.UI.HtmlControls.HtmlInputHidden)Field(page, "hdnBtnRequestClicked")).Value = "Confirm";
            AccountModificationTests.ViewOptions(page, "CDSLMPI/pledgeSetup.aspx");
            Call(page, "getPledgorDetails"); Call(page, "getPledgeeDetails");   // the lists as Page_Load binds them behind the CDSLMPIAPI licence
            Pick((System.Web.UI.WebControls.DropDownList)Field(page, "cboPledgor"), "12000000#1200000000000001#CD01");
            Pick((System.Web.UI.WebControls.DropDownList)Field(page, "cboPledgee"), "12000000#1200000000009999#Try Broking Pool#CD01");
            Pick((System.Web.UI.WebControls.DropDownList)Field(page, "cboExchange"), "1");   // NSE
            Pick((System.Web.UI.WebControls.DropDownList)Field(page, "cboSegment"), "1");   // CM
            // One ISIN with 100 available is put into ViewState["Securities"].
            // CreateDynamicControls then makes its checkbox and quantity box.
            var securities = new DataTable();
            securities.Columns.Add("ISIN"); securities.Columns.Add("ISINName"); securities.Columns.Add("Quantity", typeof(int));
            securities.Rows.Add("INE000A01011", "Try Industries EQ", 100);
            ((System.Web.UI.StateBag)typeof(System.Web.UI.Control).GetProperty("ViewState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page))["Securities"] = securities;
            Call(page, "CreateDynamicControls", securities);
            ((System.Web.UI.WebControls.CheckBox)page.FindControl("chk_INE000A01011")).Checked = true;
            var quantity = (System.Web.UI.WebControls.TextBox)page.FindControl("txtQty_INE000A01011");

            // 101 exceeds the 100 available, so the click stops with a message naming the security
            // and the limit.
            quantity.Text = "101";
            AsHosted(() => Call(page, "btnPledgeRequest_Click", page, EventArgs.Empty));
            Assert.Equal("❗ Try Industries EQ: Quantity exceeds available (100)", ((System.Web.UI.WebControls.Label)Field(page, "lblmsg")).Text);

            // With 40 the click writes a posting form; reqid and pledgedtls are read back from its
            // hidden inputs.
            quantity.Text = "40";
            AsHosted(() => Call(page, "btnPledgeRequest_Click", page, EventArgs.Empty));
            page.Response.Flush();
            // pledgedtls is HTML-decoded, then AES-decrypted with the same key the response test
            // encrypts with.
            string reqid = System.Text.RegularExpressions.Regex.Match(output.ToString(), "name='reqid' value='([^']*)'").Groups[1].Value,
                sent = CommonFunctions.aesDecryptString(HttpUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Match(output.ToString(), "name='pledgedtls' value='([^']*)'").Groups[1].Value), "TRYCDSLAPIKEY0000000000000000001", false);
            // 40 units of the ISIN are sent, valued at 10020.0000.
            Assert.Contains("\"isin\":\"INE000A01011\",\"quantity\":\"40\",\"value\":\"10020.0000\"", sent);
            // The order saved under that reqid, channel CDSL and the seeded pledgee holds exactly
            // the decrypted JSON.
            Assert.Equal(sent, Scalar("SELECT secdtls FROM sh2526..mpiapiorders WHERE requestreference = '" + reqid + "' AND channel = 'CDSL' AND pledgeeclientid = '1200000000009999'"));
            HttpContext.Current = null;
            Sql("DELETE FROM sh2526..mpiapiorders WHERE pledgorclientid = '1200000000000001' AND requestreference NOT LIKE 'TRY%'");
        }

        [Fact]
        public void CdslResponseSavesThePledgesOfTheAcceptedSecurities()
        {
            // Seeds order TESTCDSL1, whose secdtls tie isinreqid R1 to prfnumber 2526_9.
            Sql("DELETE FROM sh2526..mpiapiorders WHERE requestreference = 'TESTCDSL1'; DELETE FROM sh2526..pledgebatch WHERE bo_batch = 'TESTCDSL1';" +
                "INSERT INTO sh2526..mpiapiorders (requestreference, subcd, requesttime, segment, secdtls, pledgordpid, pledgordpcode, pledgorclientid, pledgeedpcode, pledgeeclientid, sessionid) VALUES" +
                " ('TESTCDSL1', 'TRY0001', '01042026110312', 'CM', '{\"isindtls\":[{\"prfnumber\":\"2526_9\",\"isinreqid\":\"R1\",\"isin\":\"INE000A01011\"}]}', '12000000', 'CD01', '1200000000000001', 'CD01', '1200000000009999', 'TRYCLIENTSESSION1')");
            // The answer accepts R1 (status 0, 40 units) and rejects R2 (status 1, error E1).
            string answer = "{\"pledgeresdtls\":{\"reqid\":\"TESTCDSL1\",\"resid\":\"CDSLRES1\",\"resstatus\":\"0\",\"remarks\":\"\",\"isinresdtls\":[" +
                "{\"isinreqid\":\"R1\",\"isinresid\":\"S1\",\"isin\":\"INE000A01011\",\"quantity\":\"40\",\"status\":\"0\",\"errorcode\":\"\",\"errormsg\":\"\"},{\"isinreqid\":\"R2\",\"isinresid\":\"S2\",\"isin\":\"INE000B01012\",\"quantity\":\"5\",\"status\":\"1\",\"errorcode\":\"E1\",\"errormsg\":\"Not free\"}]}}";
            // Respond posts reqid, MP and the encrypted answer as a form to the response page, and
            // returns the HTML the page puts in divResponse.
            string Respond(string reqid)
            {
                HttpContext.Current = null;
                // The mpiapiorders dictionary is read while no context is set, as InSession does
                // for sysdata.
                garvaNor.ssFunctions.GetTableColumns("mpiapiorders");
                var page = new Connect_DotNet.CDSLMPI.response();
                HttpContext.Current = new HttpContext(new Posted("CDSLMPI/response.aspx", "reqid=" + reqid + "&pledgeidentifier=MP&pledgeresdtls=" +
                    HttpUtility.UrlEncode(CommonFunctions.aesEncryptString(answer, "TRYCDSLAPIKEY0000000000000000001", false)), new StringWriter()));
                SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer("aspnet-session-cdsl",
                    new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
                Hosted(page, typeof(System.Web.UI.HtmlControls.HtmlGenericControl));
                AsHosted(() => Call(page, "Page_Load", page, EventArgs.Empty));
                return ((System.Web.UI.HtmlControls.HtmlGenericControl)Field(page, "divResponse")).InnerHtml;
            }

            // An unknown reqid gets the mismatch error.
            Assert.Equal("<h3>Error: Something went to wrong, Data not match with SharePro!</h3>", Respond("TESTCDSL9"));
            Assert.Contains("<td>INE000A01011</td>", Respond("TESTCDSL1"));
            // Only the accepted ISIN is saved: 40 units, intrefno taken from R1's prfnumber and
            // ref from resid.
            Assert.Equal("INE000A01011|40.000|2526_9|CDSLRES1", Convert.ToString(Scalar("SELECT isincd + '|' + CAST(qty AS varchar) + '|' + intrefno + '|' + ref FROM sh2526..pledgebatch WHERE bo_batch = 'TESTCDSL1'")));
            // The order is marked status 1, with transactionrefno CDSLRES1.
            Assert.Equal("1|CDSLRES1", Convert.ToString(Scalar("SELECT CAST(status AS varchar) + '|' + transactionrefno FROM sh2526..mpiapiorders WHERE requestreference = 'TESTCDSL1'")));
            Respond("TESTCDSL1"); // the same form posted again adds no pledge
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM sh2526..pledgebatch WHERE bo_batch = 'TESTCDSL1'")));
            HttpContext.Current = null;
            // Removes the seeded order and its pledges so the next run starts clean.
            Sql("DELETE FROM sh2526..mpiapiorders WHERE requestreference = 'TESTCDSL1'; DELETE FROM sh2526..pledgebatch WHERE bo_batch = 'TESTCDSL1';");
        }
    }
}
