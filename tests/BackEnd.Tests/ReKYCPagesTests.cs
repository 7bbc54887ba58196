using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Connect_DotNet;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// The re-KYC flow's pages driven through their own handlers, as a load or postback of client TRYRK01
    /// (back-office hand-off TRYREKYCSESS0001 of db/trydata.sql) runs them: the master data ConfirmDetails
    /// keeps in the session and the client's open REKYC_REQUESTS row at the page's step. No licence rows:
    /// where a page checks the licence first, the refusal is what it shows.
    /// </summary>
    [Collection("database")]
    public class ReKYCPagesTests : IDisposable
    {
        const BindingFlags Members = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;

        static readonly string TryRequestId;
        static ReKYCPagesTests()
        {
            string id = (string)Sql("SELECT requestId FROM db..REKYC_REQUESTS WHERE subcd = 'TRYRK01' AND status <> 2", true);
            TryRequestId = id == "" ? "DEFAULT" : id;
        }

        public ReKYCPagesTests()
        {
            // read before a context is set (see AccountModificationTests)
            HttpContext.Current = null;
            garvaNor.ssFunctions.GetDbTableName("DLMAST");
            System.Net.ServicePointManager.Expect100Continue.ToString();
            System.Net.WebRequest.Create("http://127.0.0.1/").Proxy.ToString();
            Assert.NotNull(garvaNor.ssApp.oApp.oDbEngine.DataTbl);
        }

        public void Dispose()
        {
            HttpContext.Current = null;
            // the client's open request as db/trydata.sql leaves it for trying, under its id
            Sql("DELETE FROM db..REKYC_REQUESTS WHERE subcd = 'TRYRK01'; INSERT INTO db..REKYC_REQUESTS (requestId, subcd, ucc, status, changes, step) VALUES (" + TryRequestId
                + ", 'TRYRK01', 'TRYRK01', 0, 'Income,Segments', 'IncomeProfile')");
        }

        static object Sql(string cSql, bool scalar = false)
        {
            var cmd = new SqlCommand(cSql.Replace("db..", ssConnApp.oApp.cDbName + ".."), garvaNor.ssApp.oApp.oDbEngine.oConnection);
            return scalar ? Convert.ToString(cmd.ExecuteScalar()) : (object)cmd.ExecuteNonQuery();
        }

        static HttpSessionStateContainer session;

        /// <summary>
        /// The page in a request of TRYRK01's session, its controls in place; with <paramref name="changes"/> the client's open
        /// request is made anew at <paramref name="step"/>, and the master data is in the session as ConfirmDetails leaves it;
        /// <paramref name="sameSession"/>: the next postback in the session of the page opened before.
        /// </summary>
        internal static T Open<T>(string changes = null, string step = "", string query = "", bool master = true, bool sameSession = false) where T : Page, new()
        {
            if (changes != null)
                Sql("DELETE FROM db..REKYC_REQUESTS WHERE subcd = 'TRYRK01'; INSERT INTO db..REKYC_REQUESTS (subcd, ucc, status, changes, step) VALUES ('TRYRK01', 'TRYRK01', 0, '"
                    + changes + "', '" + step + "')");
            // pages are made before the context is set (Page's constructor reads the web configuration then)
            HttpContext.Current = null;
            var page = new T();
            var confirm = new Connect_DotNet.ReKYC.ConfirmDetails();
            var scripts = new ScriptManager();
            // Response.Redirect and SmtpClient read the web configuration of the request's path, which has no host to map it
            // here: the root's, as read without a context, stands for it
            var configPaths = (System.Collections.Hashtable)typeof(System.Web.Configuration.WebConfigurationManager).GetField("configPaths", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            foreach (string path in new[] { "/", "/ReKYC/" + typeof(T).Name + ".aspx" })
                configPaths[path] = Activator.CreateInstance(typeof(System.Web.Configuration.WebConfigurationManager).GetNestedType("ConfigPath", BindingFlags.NonPublic), Members, null, new object[] { "/", false }, null);
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/ReKYC/" + typeof(T).Name + ".aspx", query), new HttpResponse(new StringWriter()));
            if (!sameSession)
                session = new HttpSessionStateContainer("aspnet-session-rkp",
                    new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, session);
            var app = (ssConnectApplication)ssConnApp.oApp;
            Connect_DotNet.ssApp.oApp.SessionVars = app;
            app.cSessionId = "TRYREKYCSESS0001";
            foreach (var f in new[] { ("_context", (object)HttpContext.Current), ("_request", HttpContext.Current.Request), ("_response", HttpContext.Current.Response) })
                typeof(Page).GetField(f.Item1, Members).SetValue(page, f.Item2);
            foreach (FieldInfo field in typeof(T).GetFields(Members | BindingFlags.DeclaredOnly).Where(f => typeof(Control).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract))
                field.SetValue(page, Activator.CreateInstance(field.FieldType));
            page.Items[typeof(ScriptManager).GetField("ScriptManagerKey", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)] = scripts;
            if (master)
                HttpContext.Current.Session["dtMast"] = typeof(Connect_DotNet.ReKYC.ConfirmDetails).GetMethod("getMastData", Members).Invoke(confirm, null);
            return page;
        }

        /// <summary>
        /// Runs the page's handler; gives where it redirects to ("" when it stays). Outside the web host Response.End does not
        /// abort the thread, so a handler goes on after its redirect: the tests take paths that end there.
        /// </summary>
        internal static string Run(Page page, string handler)
        {
            page.GetType().GetMethod(handler, Members | BindingFlags.DeclaredOnly).Invoke(page, new object[] { page, EventArgs.Empty });
            return (HttpContext.Current.Response.RedirectLocation ?? "").TrimStart('/');
        }

        static void Set(object page, string field, object value) => page.GetType().GetField(field, Members).SetValue(page, value);

        /// <summary>The scripts the page registered to run on the browser (its alerts).</summary>
        static string Script(Page page)
        {
            string all = "";
            foreach (string list in new[] { "clientScriptBlocks", "startupScriptBlocks" })
                for (object e = typeof(ClientScriptManager).GetField(list, Members).GetValue(page.ClientScript); e != null; e = e.GetType().GetField("Next").GetValue(e))
                    all += e.GetType().GetField("Script").GetValue(e);
            return all;
        }

        static string Request(string column) => (string)Sql("SELECT CAST(" + column + " AS varchar(200)) FROM db..REKYC_REQUESTS WHERE subcd = 'TRYRK01' AND status <> 2", true);

        /// <summary>A photo as the browser's camera posts it (a data URL of a PNG), its size in the hidden fields.</summary>
        static void Photo(Page page)
        {
            using (var bitmap = new System.Drawing.Bitmap(60, 40))
            using (var ms = new MemoryStream())
            {
                bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                Get<HtmlInputHidden>(page, "hdnImage").Value = "data:image/png;base64," + Convert.ToBase64String(ms.ToArray());
            }
            foreach (var (field, value) in new[] { ("hdnActualWidth", "60"), ("hdnActualHeight", "40"), ("hdnActualAspectRatio", "1.5") })
                Get<HtmlInputHidden>(page, field).Value = value;
        }

        static T Get<T>(object page, string field) => (T)page.GetType().GetField(field, Members).GetValue(page);

        [Fact]
        public void TradingPreferenceKeepsTheSegmentsAndGoesOn()
        {
            var page = Open<Connect_DotNet.ReKYC.TradingPreference>("Segments,Bank", "TradingPreference");
            Get<HtmlInputCheckBox>(page, "checkEquity").Checked = Get<HtmlInputCheckBox>(page, "checkMF").Checked = true;
            Assert.Equal("BankDetails.aspx", Run(page, "btnContinueClick_Click"));
            Assert.Equal("BankDetails", Request("step"));
            Assert.Equal("1 0 1", Sql("SELECT CAST(s.equity AS varchar) + ' ' + CAST(s.derivative AS varchar) + ' ' + CAST(s.mf AS varchar) FROM db..REKYC_SEGMENTS s JOIN db..REKYC_REQUESTS r ON r.requestId = s.requestId WHERE r.subcd = 'TRYRK01' AND r.status <> 2", true));
        }

        [Fact]
        public void IncomeProfileRefusesNoIncomeAndKeepsTheProfile()
        {
            var page = Open<Connect_DotNet.ReKYC.incomeProfile>("Income,Segments", "IncomeProfile");
            Assert.Equal("", Run(page, "btnContinueClick_Click"));
            Assert.Contains("Please enter your Annual Income!", Script(page));
            Get<HtmlInputText>(page, "txtAnnualIncome").Value = "750000";
            var marital = Get<System.Web.UI.WebControls.RadioButtonList>(page, "rdblMaritalStatus");
            marital.Items.Add("M"); marital.SelectedIndex = 0;
            Assert.Equal("TradingPreference.aspx", Run(page, "btnContinueClick_Click"));
            Assert.Equal("750000.00 M TradingPreference", Request("annualIncome") + " " + Request("maritalStatus") + " " + Request("step"));
        }

        [Fact]
        public void NominationAsksAShareUpToAHundredAndKeepsTheNominee()
        {
            var page = Open<Connect_DotNet.ReKYC.Nomination>("Nomination", "Nomination");
            Run(page, "Page_Load");
            Get<HtmlInputText>(page, "txtNomineeName").Value = "Asha Tiwari";
            Get<HtmlInputText>(page, "txtRelation").Value = "Spouse";
            Get<HtmlInputText>(page, "txtPercent").Value = "120";
            Assert.Equal("", Run(page, "btnContinueClick_Click"));
            Assert.Equal("The nominee's share must be more than 0 and at most 100 %.", Get<HtmlGenericControl>(page, "spanMsg").InnerHtml);
            Get<HtmlInputText>(page, "txtPercent").Value = "100";
            Assert.Equal("IPV.aspx", Run(page, "btnContinueClick_Click"));
            Assert.Equal("ASHA TIWARI", Sql("SELECT n.descr FROM db..REKYC_Nominees n JOIN db..REKYC_REQUESTS r ON r.requestId = n.requestId WHERE r.subcd = 'TRYRK01' AND r.status <> 2", true));
        }

        [Fact]
        public void ManuallyProcessingKeepsTheNewAddressAndGoesToThePhoto()
        {
            var page = Open<Connect_DotNet.ReKYC.manuallyProcessing>("Address", "DigiLockerKYC");
            Run(page, "Page_Load");
            Get<HtmlInputText>(page, "txtAdd1").Value = "7 Hill Road";
            Get<HtmlInputText>(page, "txtCity").Value = "Pune";
            foreach (string combo in new[] { "cmbState", "cmbCountry" })
            {
                var list = Get<System.Web.UI.WebControls.DropDownList>(page, combo);
                list.Items.Clear(); list.Items.Add(combo == "cmbState" ? "MH" : "IN");
            }
            Assert.Equal("takePhoto.aspx", Run(page, "btnContinueClick_Click"));
            Assert.Equal("Manually takePhoto", Request("fetchDataFrom") + " " + Request("step"));
            Assert.Equal("7 Hill Road Pune MH", Sql("SELECT a.add1 + ' ' + a.city + ' ' + a.state FROM db..REKYC_Address a JOIN db..REKYC_REQUESTS r ON r.requestId = a.requestId WHERE r.subcd = 'TRYRK01' AND r.status <> 2", true));
        }

        [Fact]
        public void DigiLockerKYCSendsTheClientToDigiLockerOrTheManualForm()
        {
            var page = Open<Connect_DotNet.ReKYC.DigiLockerKYC>("Address,DOB", "DigiLockerKYC");
            Run(page, "Page_Load");
            Get<HtmlInputHidden>(page, "hdnBtnContinueClicked").Value = "DigiLocker";
            Assert.Equal("digiLockerConnect.aspx", Run(page, "btnContinueClick_Click"));
            Assert.Equal("REKYC " + Request("requestId"), HttpContext.Current.Session["digiLockerReqType"] + " " + HttpContext.Current.Session["digiLockerReqId"]);
            page = Open<Connect_DotNet.ReKYC.DigiLockerKYC>();
            Get<HtmlInputHidden>(page, "hdnBtnContinueClicked").Value = "other";
            Assert.Equal("manuallyProcessing.aspx", Run(page, "btnContinueClick_Click"));
        }

        [Fact]
        public void ContactTakesTheNewMobileOnlyWithBothOtps()
        {
            var page = Open<Connect_DotNet.ReKYC.contact>("Mobile", "contact");
            Get<HtmlInputHidden>(page, "hdnBtnRequestClicked").Value = "Sent OTP";
            Get<HtmlInputText>(page, "txtMobileNew").Value = "9876512345";
            Get<HtmlInputText>(page, "txtEmail").Value = "ravi.try@example.com";
            Run(page, "btnRequest_Click");
            Assert.Equal("startCountdown();", Script(page));
            string[] otps = { (string)HttpContext.Current.Session["mo2558544425"], (string)HttpContext.Current.Session["eo7008512281"] };
            foreach (bool right in new[] { false, true })
            {
                // each postback is a page of its own, in the same session
                page = Open<Connect_DotNet.ReKYC.contact>();
                HttpContext.Current.Session["mo2558544425"] = otps[0];
                HttpContext.Current.Session["eo7008512281"] = otps[1];
                Get<HtmlInputHidden>(page, "hdnBtnRequestClicked").Value = "Validate OTP";
                Get<HtmlInputText>(page, "txtMobileNew").Value = "9876512345";
                Get<HtmlInputText>(page, "txtEmail").Value = "ravi.try@example.com";
                Get<System.Web.UI.WebControls.DropDownList>(page, "cmbMobileDependancy").Items.Add("Self");
                Get<HtmlInputText>(page, "txtMobileOTP").Value = right ? otps[0].Split('#')[0] : "x";
                Get<HtmlInputText>(page, "txtEmailOTP").Value = otps[1].Split('#')[0];
                Assert.Equal(right ? "DigiLockerKYC.aspx" : "", Run(page, "btnRequest_Click"));
                if (!right) Assert.Contains("Invalid Mobile OTP entered", Script(page));
            }
            Assert.Equal("9876512345 Self", Request("mobile") + " " + Request("mobileStat"));
        }

        [Fact]
        public void ContactRefusesTheOtpOfAnotherMobile()
        {
            var page = Open<Connect_DotNet.ReKYC.contact>("Mobile", "contact");
            Get<HtmlInputHidden>(page, "hdnBtnRequestClicked").Value = "Sent OTP";
            Get<HtmlInputText>(page, "txtMobileNew").Value = "9876512345";
            Get<HtmlInputText>(page, "txtEmail").Value = "ravi.try@example.com";
            Run(page, "btnRequest_Click");
            string[] otps = { (string)HttpContext.Current.Session["mo2558544425"], (string)HttpContext.Current.Session["eo7008512281"] };
            page = Open<Connect_DotNet.ReKYC.contact>(sameSession: true);
            Get<HtmlInputHidden>(page, "hdnBtnRequestClicked").Value = "Validate OTP";
            Get<HtmlInputText>(page, "txtMobileNew").Value = "9876500000";
            Get<HtmlInputText>(page, "txtEmail").Value = "ravi.try@example.com";
            Get<System.Web.UI.WebControls.DropDownList>(page, "cmbMobileDependancy").Items.Add("Self");
            Get<HtmlInputText>(page, "txtMobileOTP").Value = otps[0].Split('#')[0];
            Get<HtmlInputText>(page, "txtEmailOTP").Value = otps[1].Split('#')[0];
            Assert.Equal("", Run(page, "btnRequest_Click"));
            Assert.Equal("", Request("mobile"));
        }

        [Fact]
        public void IpvIsSkippedWithoutAReactivation()
        {
            var page = Open<Connect_DotNet.ReKYC.IPV>("Income", "IPV");
            Assert.Equal("uploadDocuments.aspx", Run(page, "Page_Load"));
            Assert.Equal("uploadDocuments", Request("step"));
        }

        [Fact]
        public void UploadDocumentsAsksForADrawnSignatureFirst()
        {
            var page = Open<Connect_DotNet.ReKYC.uploadDocuments>("Income", "uploadDocuments");
            Assert.Equal("SignaturePad.aspx", Run(page, "Page_Load"));
        }

        /// <summary>A signature as the pad posts it (a data URL of a PNG), blank or drawn.</summary>
        static string Png(bool drawn)
        {
            using (var bitmap = new System.Drawing.Bitmap(40, 20))
            using (var ms = new MemoryStream())
            {
                using (var g = System.Drawing.Graphics.FromImage(bitmap))
                {
                    g.Clear(System.Drawing.Color.White);
                    if (drawn) g.DrawLine(new System.Drawing.Pen(System.Drawing.Color.Black, 3), 2, 2, 38, 18);
                }
                bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                return "data:image/png;base64," + Convert.ToBase64String(ms.ToArray());
            }
        }

        [Fact]
        public void SignaturePadRefusesABlankSignatureAndKeepsADrawnOne()
        {
            var page = Open<Connect_DotNet.ReKYC.SignaturePad>("Income", "uploadDocuments");
            Get<System.Web.UI.WebControls.HiddenField>(page, "hfSignatureData").Value = Png(false);
            Assert.Equal("", Run(page, "btnSave_Click"));
            Assert.Equal("Signature is blank. Please draw a signature first.", Get<System.Web.UI.WebControls.Label>(page, "lblMessage").Text);
            Get<System.Web.UI.WebControls.HiddenField>(page, "hfSignatureData").Value = Png(true);
            Assert.Equal("eSign.aspx", Run(page, "btnSave_Click"));
            Assert.Equal("eSign", Request("step"));
            Assert.StartsWith("drawsignature_", (string)Sql("SELECT d.signatureFileName FROM db..REKYC_documents d JOIN db..REKYC_REQUESTS r ON r.requestId = d.requestId WHERE r.subcd = 'TRYRK01' AND r.status <> 2", true));
        }

        /// <summary>The posted file (field <paramref name="name"/>) of the page's request, as a browser's multipart form brings it.</summary>
        static void PostFile(string name, string fileName, byte[] content)
        {
            var files = HttpContext.Current.Request.Files;
            var file = (HttpPostedFile)Activator.CreateInstance(typeof(HttpPostedFile), Members, null, new object[] { fileName, "image/png", new MemoryStream(content), 0L, (long)content.Length }, null);
            typeof(HttpFileCollection).GetMethod("AddFile", Members).Invoke(files, new object[] { name, file });
        }

        // A request changing the bank, nominee, demat account and authorised representative: eSign sends the client back to
        // the first step left undone; the steps keep what their forms post (the nominee's id proof copy too), the drawn
        // signature is kept, and eSign's Generate builds the kit from the REKYC_* rows.
        [Fact]
        public void ESignBuildsTheKitOfTheBankNomineeDpAndRepresentativeTheStepsKept()
        {
            var page = Open<Connect_DotNet.ReKYC.eSign>("Bank,Nomination,DP,Authorized Representative", "BankDetails");
            Assert.Equal("BankDetails.aspx", Run(page, "Page_Load"));
            var bank = Open<Connect_DotNet.ReKYC.BankDetails>();
            Run(bank, "Page_Load");
            Get<HtmlInputText>(bank, "txtBankIFSC").Value = (string)Sql("SELECT TOP 1 RTGS FROM db..BANKMAST WHERE RTGS <> ''", true);
            Get<HtmlInputText>(bank, "txtBankAccountNumber").Value = Get<HtmlInputText>(bank, "txtConfirmBankAccountNumber").Value = "5550001234";
            Get<HtmlSelect>(bank, "selectVerification").Items.Add("Cancelled cheque");
            Assert.Equal("Nomination.aspx", Run(bank, "btnContinueClick_Click"));

            var nominee = Open<Connect_DotNet.ReKYC.Nomination>();
            Run(nominee, "Page_Load");
            foreach (var (field, value) in new[] { ("txtNomineeName", "Asha Tiwari"), ("txtRelation", "Daughter"), ("txtPercent", "100"), ("txtAddress", "12 MG Road"), ("txtCity", "Mumbai"),
                ("txtMobile", "9876500033"), ("txtDOB", "2015-06-01"), ("txtGDName", "Ravi Kumar Tiwari"), ("txtGDRelation", "Father") })
                Get<HtmlInputText>(nominee, field).Value = value;
            Get<HtmlSelect>(nominee, "selectIdProof").Items.Add(new System.Web.UI.WebControls.ListItem("UID / AADHAR", "E") { Selected = true });
            Get<HtmlInputCheckBox>(nominee, "checkMinor").Checked = true;
            PostFile("fileIdProof", "nominee-aadhaar.png", Convert.FromBase64String(Png(true).Split(',')[1]));
            Assert.Equal("DematAccount.aspx", Run(nominee, "btnContinueClick_Click"));

            var dp = Open<Connect_DotNet.ReKYC.DematAccount>();
            Run(dp, "Page_Load");
            Get<HtmlInputText>(dp, "txtDPID").Value = "IN300999";
            Get<HtmlInputText>(dp, "txtClientId").Value = "12345678";
            Assert.Equal("AuthorizedRepresentative.aspx", Run(dp, "btnContinueClick_Click"));

            var rep = Open<Connect_DotNet.ReKYC.AuthorizedRepresentative>();
            Run(rep, "Page_Load");
            foreach (var (field, value) in new[] { ("txtName", "Meena Rao"), ("txtPAN", "ABCPR1234K"), ("txtMobile", "9876500044"), ("txtDOB", "1970-01-31"), ("txtAadhaar", "456789012345") })
                Get<HtmlInputText>(rep, field).Value = value;
            Assert.Equal("IPV.aspx", Run(rep, "btnContinueClick_Click"));

            Assert.Equal("uploadDocuments.aspx", Run(Open<Connect_DotNet.ReKYC.IPV>(), "Page_Load"));
            var pad = Open<Connect_DotNet.ReKYC.SignaturePad>();
            Get<System.Web.UI.WebControls.HiddenField>(pad, "hfSignatureData").Value = Png(true);
            Assert.Equal("eSign.aspx", Run(pad, "btnSave_Click"));

            page = Open<Connect_DotNet.ReKYC.eSign>();
            Assert.Equal("", Run(page, "Page_Load"));
            foreach (var (field, value) in new[] { ("hdnBtnContinueClicked", "0"), ("hdnLatitude", "19.07"), ("hdnLongitude", "72.87"), ("hdnTimestamp", "1766000000000") })
                Get<HtmlInputHidden>(page, field).Value = value;
            // the kit's folders come from [KYC] BASE_FOLDER of the INI beside the web root
            string home = garvaNor.ssApp.oApp.cHomeDir;
            garvaNor.ssApp.oApp.cHomeDir = Path.Combine(AppContext.BaseDirectory, "../../../../002_ConnectDotNet");
            try { Run(page, "btnContinueClick_Click"); }
            finally { garvaNor.ssApp.oApp.cHomeDir = home; }
            Assert.Equal("", Get<HtmlInputHidden>(page, "hdnMsgModalOpen").Value);
            Assert.StartsWith("%PDF", File.ReadAllText((string)HttpContext.Current.Session["Pdfpath"]));
            Assert.Equal("19.07 nominee-aadhaar.png 1", Request("latitude") + " " + Sql("SELECT n.IdFileName + ' ' + CAST(n.isMinor AS varchar) FROM db..REKYC_Nominees n JOIN db..REKYC_REQUESTS r ON r.requestId = n.requestId WHERE r.subcd = 'TRYRK01' AND r.status <> 2", true));
        }

        [Fact]
        public void LoginAndConfirmDetailsShowTheLicenceRefusal()
        {
            var login = Open<Connect_DotNet.ReKYC.Login>(master: false);
            Run(login, "Page_Load");
            Assert.StartsWith("You do not have licence for reKYC!", Get<HtmlGenericControl>(login, "spanError").InnerHtml);
            var confirm = Open<Connect_DotNet.ReKYC.ConfirmDetails>(master: false);
            Run(confirm, "Page_Load");
            Assert.StartsWith("You do not have licence for reKYC!", Get<HtmlGenericControl>(confirm, "spanError").InnerHtml);
        }

        // Behind the licence: the UCC or PAN typed at Login gets an OTP by SMS (an unknown one is refused); the OTP typed back
        // logs the client in to the back office (autoLogin of its stand-in at INI RootUrl) and goes on to ConfirmDetails in
        // the back office's new session. A web password changed since the OTP was sent is refused there.
        [Fact]
        public void LoginChecksTheOtpAndLogsTheClientInToTheBackOffice()
        {
            Sql("DELETE FROM admin..logininfo WHERE userid = 'TRYRK01'; INSERT INTO admin..logininfo (userid, type, web_pwd) VALUES ('TRYRK01', 'CLIENT', 'try-pass')");
            string home = Path.Combine(Path.GetTempPath(), "login-home-" + Guid.NewGuid().ToString("N")), oldHome = garvaNor.ssApp.oApp.cHomeDir;
            Directory.CreateDirectory(home);
            File.WriteAllText(Path.Combine(home, "shrdbms_web.ini"), "[Shrdbms]\nServerName=127.0.0.1," + (Environment.GetEnvironmentVariable("SQL_PORT") ?? "14330") +
                "\nAdminDbName=admin\nRootUrl=http://127.0.0.1:" + (Environment.GetEnvironmentVariable("BACKOFFICE_PORT") ?? "8098") + "/shrdbms\n");
            garvaNor.ssApp.oApp.cHomeDir = home;
            try
            {
                SendLoginOtp();
                Sql("UPDATE admin..logininfo SET web_pwd = 'new-pass' WHERE userid = 'TRYRK01'");
                var page = EnterLoginOtp(((string)HttpContext.Current.Session["log35247762118"]).Split('|')[0]);
                Assert.Equal("", Run(page, "btnContinueClicked_Click"));
                Assert.Contains("Unable to create session!", Script(page));
                Sql("UPDATE admin..logininfo SET web_pwd = 'try-pass' WHERE userid = 'TRYRK01'");

                SendLoginOtp();
                page = EnterLoginOtp("x");
                Assert.Equal("", Run(page, "btnContinueClicked_Click"));
                Assert.Contains("Invalid OTP entered", Script(page));
                page = EnterLoginOtp(((string)HttpContext.Current.Session["log35247762118"]).Split('|')[0]);
                Assert.Equal("ConfirmDetails.aspx", Run(page, "btnContinueClicked_Click"));
                string sessionId = Connect_DotNet.ssApp.oApp.SessionVars.cSessionId;
                Assert.Equal("TRYRK01 TRYRK01", Connect_DotNet.ssApp.oApp.SessionVars.Subcd + " " + Sql("SELECT userid FROM admin..wwsession WHERE sessionid = '" + sessionId + "'", true));
                Sql("DELETE FROM admin..wwsession WHERE sessionid = '" + sessionId + "'");
                Connect_DotNet.ssApp.oApp.DeleteSessionVars(HttpContext.Current.Session.SessionID);
                // a web password with a bar in it
                Sql("UPDATE admin..logininfo SET web_pwd = 'try|pass' WHERE userid = 'TRYRK01'");
                HttpContext.Current.Session["log35247762118"] = "123456|" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "|TRYRK01|try|pass";
                Assert.Equal("ConfirmDetails.aspx", Run(EnterLoginOtp("123456"), "btnContinueClicked_Click"));
                Sql("DELETE FROM admin..wwsession WHERE sessionid = '" + Connect_DotNet.ssApp.oApp.SessionVars.cSessionId + "'");
                Connect_DotNet.ssApp.oApp.DeleteSessionVars(HttpContext.Current.Session.SessionID);
            }
            finally
            {
                garvaNor.ssApp.oApp.cHomeDir = oldHome;
                Sql("UPDATE admin..logininfo SET web_pwd = 'try-pass' WHERE userid = 'TRYRK01'");
            }
        }

        /// <summary>Login's postback of the OTP typed, in the session that the OTP was sent in.</summary>
        static Connect_DotNet.ReKYC.Login EnterLoginOtp(string otp)
        {
            var page = Open<Connect_DotNet.ReKYC.Login>(master: false, sameSession: true);
            Get<HtmlInputHidden>(page, "hdnBtnContinueClicked").Value = "ValidateOTP";
            Get<HtmlInputText>(page, "txtOTP").Value = otp;
            return page;
        }

        /// <summary>Login's Continue with an unknown UCC, then with TRYRK01's PAN: the OTP sent, the page waiting for it.</summary>
        static Connect_DotNet.ReKYC.Login SendLoginOtp()
        {
            var page = Open<Connect_DotNet.ReKYC.Login>(master: false);
            Get<HtmlInputHidden>(page, "hdnBtnContinueClicked").Value = "Validating";
            foreach (string user in new[] { "NOSUCHUCC", "ABCPT1234K" })
            {
                Get<HtmlInputText>(page, "txtUserId").Value = user;
                // the placeholder password as the page's script posts it (CryptoJS, with Login's passphrase)
                Get<HtmlInputPassword>(page, "txtPassword").Value = "U2FsdGVkX18qVG6SrYUgXmPlHvb2ynmQM8kX7NjtnUynuo/yPEBV0/MvRk+vyjGy";
                Run(page, "btnContinueClicked_Click");
                if (user == "NOSUCHUCC") Assert.Contains("Invalid UCC/PAN", Script(page));
            }
            Assert.Matches(@"^\d{6}\|.+\|TRYRK01\|try-pass$", (string)HttpContext.Current.Session["log35247762118"]);
            Assert.Equal("XXXXXX0011", Get<HtmlGenericControl>(page, "spanMobileNumber").InnerHtml);
            return page;
        }

        // Behind the licence: the ticked changes open the client's request at the first changed item's step.
        [Fact]
        public void ConfirmDetailsOpensTheRequestAtItsFirstStep()
        {
            Sql("DELETE FROM db..REKYC_REQUESTS WHERE subcd = 'TRYRK01'");
            var page = Open<Connect_DotNet.ReKYC.ConfirmDetails>();
            Get<HtmlInputHidden>(page, "hdnRequestMode").Value = "Modification";
            Get<HtmlInputHidden>(page, "hdnBtnRequestClicked").Value = "Nomination";
            // no trade and no registration status: a reactivation, which starts at the contact step and asks the income
            Assert.Equal("contact.aspx", Run(page, "btnRequest_Click"));
            Assert.Equal("contact Nomination,Income", Request("step") + " " + Request("changes"));
        }
        // A client without nominees and without an opt-out date has no nomination: the change is ticked for him.
        [Fact]
        public void ConfirmDetailsAsksANominationWithoutNomineesOrOptOut()
        {
            var page = Open<Connect_DotNet.ReKYC.ConfirmDetails>();
            page.GetType().GetMethod("BindNominees", Members).Invoke(page, null);
            Assert.Contains("Not available", Get<HtmlGenericControl>(page, "tbodyNominees").InnerHtml);
            Assert.True(Get<HtmlInputCheckBox>(page, "optionNomination").Checked);
        }

        [Fact]
        public void DematAccountKeepsAWellFormedDpAccountWithItsDpName()
        {
            var page = Open<Connect_DotNet.ReKYC.DematAccount>("DP", "DematAccount");
            Run(page, "Page_Load");
            Get<HtmlInputText>(page, "txtDPID").Value = "IN300999";
            Get<HtmlInputText>(page, "txtClientId").Value = "1234";
            Assert.Equal("", Run(page, "btnContinueClick_Click"));
            Assert.StartsWith("Enter the DP id", Get<HtmlGenericControl>(page, "spanMsg").InnerHtml);
            Get<HtmlInputText>(page, "txtClientId").Value = "12345678";
            Assert.Equal("IPV.aspx", Run(page, "btnContinueClick_Click"));
            Assert.Equal("TRY DEPOSITORY PARTICIPANT", Sql("SELECT d.DPName FROM db..REKYC_DP d JOIN db..REKYC_REQUESTS r ON r.requestId = d.requestId WHERE r.subcd = 'TRYRK01' AND r.status <> 2", true));
        }

        [Fact]
        public void AuthorizedRepresentativeAsksAValidPanOrNone()
        {
            var page = Open<Connect_DotNet.ReKYC.AuthorizedRepresentative>("Authorized Representative", "AuthorizedRepresentative");
            Run(page, "Page_Load");
            Get<HtmlInputText>(page, "txtName").Value = "Asha Tiwari";
            Get<HtmlInputText>(page, "txtPAN").Value = "ABC123";
            Get<HtmlInputText>(page, "txtMobile").Value = "9876500022";
            Assert.Equal("", Run(page, "btnContinueClick_Click"));
            Assert.StartsWith("Enter the representative's name, a valid PAN", Get<HtmlGenericControl>(page, "spanMsg").InnerHtml);
            Get<HtmlInputCheckBox>(page, "checkSkip").Checked = true;
            Assert.Equal("IPV.aspx", Run(page, "btnContinueClick_Click"));
            Assert.Equal("Skip", Sql("SELECT a.NAME FROM db..REKYC_AUTHREP a JOIN db..REKYC_REQUESTS r ON r.requestId = a.requestId WHERE r.subcd = 'TRYRK01' AND r.status <> 2", true));
        }

        [Fact]
        public void TakePhotoKeepsTheCroppedPhotoAndGoesOn()
        {
            var page = Open<Connect_DotNet.ReKYC.takePhoto>("Address,Income", "takePhoto");
            Get<HtmlInputHidden>(page, "hdnBtnContinueClicked").Value = "Save";
            Run(page, "btnContinueClick_Click");
            Assert.Contains("Unable to capture photo", Script(page));
            Photo(page);
            Get<HtmlInputHidden>(page, "hdnBtnContinueClicked").Value = "Capture";
            Run(page, "btnContinueClick_Click");
            Get<HtmlInputHidden>(page, "hdnBtnContinueClicked").Value = "Save";
            Assert.Equal("IncomeProfile.aspx", Run(page, "btnContinueClick_Click"));
            Assert.Equal("IncomeProfile Manually", Request("step") + " " + Request("fetchDataFrom"));
            Assert.StartsWith("capturedPhoto_", (string)Sql("SELECT d.capturePhotoFileName FROM db..REKYC_documents d JOIN db..REKYC_REQUESTS r ON r.requestId = d.requestId WHERE r.subcd = 'TRYRK01' AND r.status <> 2", true));
        }

        [Fact]
        public void TakePhotoShowsTheAadhaarMasked()
        {
            var page = Open<Connect_DotNet.ReKYC.takePhoto>("Address", "takePhoto");
            Run(page, "Page_Load");
            Assert.Equal("xxxxxxxx0123", Get<HtmlGenericControl>(page, "spanAadhaar").InnerHtml);
        }

        // The account-modification request's photo (REKYCMOD flow): only a request with KRA changes at status 0 takes one.
        [Fact]
        public void CapturePhotoKeepsTheNewPhotoOfAKraRequest()
        {
            // (another request sends the client back to ~/ReKYC/accountModification.aspx: an application-rooted path, which needs the web host)
            Sql("DELETE FROM db..REKYCMOD_KRA WHERE requestId = 9001; UPDATE db..REKYCMOD_REQUESTS SET status = 0 WHERE requestId = 9001");
            var page = Open<Connect_DotNet.ReKYC.capturePhoto>(query: "qsdata=" + HttpUtility.UrlEncode(Connect_DotNet.eKYC.eKYCfunctions.getQSdata("9001####TRYREKYCSESS0001####1", true)));
            Assert.Equal("", Run(page, "Page_Load"));
            Get<HtmlInputHidden>(page, "hdnBtnContinueClicked").Value = "Save";
            Run(page, "btnContinueClick_Click");
            Assert.Contains("Unable to capture photo", Script(page));
            Photo(page);
            Get<HtmlInputHidden>(page, "hdnBtnContinueClicked").Value = "Capture";
            Run(page, "btnContinueClick_Click");
            Get<HtmlInputHidden>(page, "hdnBtnContinueClicked").Value = "Save";
            Assert.StartsWith("kraDocuments.aspx?qsdata=", Run(page, "btnContinueClick_Click"));
            Assert.Equal("capturedPhoto_9001.png", Sql("SELECT LatestPhotoFileName FROM db..REKYCMOD_KRA WHERE requestId = 9001", true));
        }

        // A rejected request shows its reason's button: the page as its markup builds it (the grid's columns, the status cell's template,
        // the row event wired), served in the client's session after the back office's hand-off, Account Closure picked and posted back.
        [Fact]
        public void ReKYCstatusListsTheClientsClosureRequests()
        {
            const string clear = "DELETE FROM db..REKYC_CLOSUREDET WHERE closureId IN (SELECT closureId FROM db..REKYC_CLOSURE WHERE subcd = 'TRYRK01'); DELETE FROM db..REKYC_CLOSURE WHERE subcd = 'TRYRK01';";
            Sql(clear + "INSERT INTO db..REKYC_CLOSURE (subcd, status, rejectReason) VALUES ('TRYRK01', 3, 'Dues pending');" +
                "INSERT INTO db..REKYC_CLOSUREDET (closureId, type) SELECT closureId, 'Trading' FROM db..REKYC_CLOSURE WHERE subcd = 'TRYRK01'");
            string closures;
            try
            {
                var host = WebHost.Start();
                Assert.StartsWith("302 /shrdbms/dotnet/ReKYC/ReKYCstatus.aspx", host.Request("dotnetConnect.aspx", "sesmithuntest=TRYREKYCSESS0001&redirect=ReKYC/ReKYCstatus.aspx"));
                string page = host.Request("ReKYC/ReKYCstatus.aspx", "");
                string form = string.Join("&", System.Text.RegularExpressions.Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\"").Cast<System.Text.RegularExpressions.Match>()
                    .Select(m => m.Groups[1].Value + "=" + HttpUtility.UrlEncode(HttpUtility.HtmlDecode(m.Groups[2].Value))));
                closures = host.Request("ReKYC/ReKYCstatus.aspx", "", form + "&selectReKYCType=Account+Closure");
            }
            finally { Sql(clear); }
            Assert.Contains("Trading - Account Closure Request", closures);
            Assert.Matches("Rejected\\s*<div id=\"[^\"]*divBtnModalInfo[^\"]*\" style=\"display:block;\">(.|\\n)*Dues pending", closures);
        }

        /// <summary>The web app as the web server runs it (the views' markup compiled, Global.asax, the session cookie), in an application domain
        /// of its own on the web root 002_ConnectDotNet/src at /shrdbms/dotnet, set up as Mono's ApplicationHost sets one up for its host.</summary>
        public class WebHost : MarshalByRefObject
        {
            string cookie = "";

            public static WebHost Start()
            {
                string root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../002_ConnectDotNet/src")) + "/";
                var domain = AppDomain.CreateDomain("webhost", null, new AppDomainSetup { ApplicationBase = root, ConfigurationFile = root + "Web.config", PrivateBinPath = root + "bin",
                    PrivateBinPathProbe = "*", ApplicationName = "webhost", DynamicBase = Path.Combine(Path.GetTempPath(), "webhost-aspnet") });
                foreach (var (key, value) in new[] { (".appDomain", "*"), (".appPath", root), (".appVPath", "/shrdbms/dotnet"), (".appId", "webhost"), (".domainId", "webhost"),
                    (".hostingVirtualPath", "/shrdbms/dotnet"), (".hostingInstallDir", Path.GetDirectoryName(typeof(object).Assembly.Location)), (".:!MonoAspNetHostedApp!:.", "yes") })
                    domain.SetData(key, value);
                Directory.CreateDirectory(domain.DynamicDirectory);
                domain.DoCallBack((CrossAppDomainDelegate)Delegate.CreateDelegate(typeof(CrossAppDomainDelegate),
                    typeof(System.Web.Hosting.ApplicationHost).GetMethod("SetHostingEnvironment", BindingFlags.NonPublic | BindingFlags.Static)));
                return (WebHost)domain.CreateInstanceFromAndUnwrap(typeof(WebHost).Assembly.Location, typeof(WebHost).FullName);
            }

            /// <summary>A browser's request for the page (a POST of the form's fields when given) in its session; gives the answer's status, Location and body.</summary>
            public string Request(string page, string query, string form = null)
            {
                var output = new StringWriter();
                var request = new BrowserRequest(page, query, form, output, cookie);
                HttpRuntime.ProcessRequest(request);
                request.Done.WaitOne(60000);
                cookie = request.SetCookie ?? cookie;
                return request.Status + " " + request.Location + "\n" + output;
            }

            class BrowserRequest : System.Web.Hosting.SimpleWorkerRequest
            {
                readonly byte[] body; readonly string cookie, path;
                public readonly System.Threading.ManualResetEvent Done = new System.Threading.ManualResetEvent(false);
                public int Status; public string Location, SetCookie;
                public BrowserRequest(string page, string query, string form, TextWriter output, string cookie) : base(page, query, output)
                {
                    body = form == null ? null : System.Text.Encoding.UTF8.GetBytes(form);
                    this.cookie = cookie;
                    path = HttpRuntime.AppDomainAppVirtualPath + "/" + page;
                }
                // the page's path as a whole (the base class takes what follows its first folder for path info)
                public override string GetUriPath() => path;
                public override string GetFilePath() => path;
                public override string GetPathInfo() => "";
                public override string GetFilePathTranslated() => MapPath(path);
                public override string GetHttpVerbName() => body == null ? "GET" : "POST";
                public override byte[] GetPreloadedEntityBody() => body;
                public override int GetPreloadedEntityBodyLength() => body == null ? 0 : body.Length;
                public override bool IsEntireEntityBodyIsPreloaded() => body != null;
                public override string GetKnownRequestHeader(int index) => index == HeaderCookie ? cookie : body == null ? null :
                    index == HeaderContentType ? "application/x-www-form-urlencoded" : index == HeaderContentLength ? body.Length.ToString() : null;
                public override void SendStatus(int statusCode, string statusDescription) => Status = statusCode;
                public override void SendKnownResponseHeader(int index, string value)
                {
                    if (index == HeaderLocation) Location = value;
                    if (index == HeaderSetCookie) SetCookie = value.Split(';')[0];
                }
                public override void SendUnknownResponseHeader(string name, string value)
                {
                    if (name == "Set-Cookie") SetCookie = value.Split(';')[0];
                }
                public override void EndOfRequest() => Done.Set();
            }
        }

        // eSign's hand-off and its two returns check the licence first.
        [Fact]
        public void TheESignPagesShowTheLicenceRefusal()
        {
            string link = Connect_DotNet.eKYC.eKYCfunctions.getQSdata("REKYC####1####/tmp/none.pdf", true);
            var pages = new Func<Page>[] { () => Open<Connect_DotNet.ReKYC.pdfEsign>(query: "qsdata=" + HttpUtility.UrlEncode(link)),
                () => Open<Connect_DotNet.ReKYC.pdfEsignSuccess>(master: false), () => Open<Connect_DotNet.ReKYC.success>(master: false) };
            foreach (var open in pages)
            {
                var page = open();
                Run(page, "Page_Load");
                Assert.Matches("^alert\\('You do not have licence for (EKYC/)?ReKYC!", Script(page));
            }
        }

        /// <summary>Runs the action with key data <paramref name="keys"/> (name, value) set and the INI's [KYC] BASE_FOLDER in a home of the
        /// test's own (its eSignRequiredFiles holding the tick image the signature stamp takes); the key data put back after.</summary>
        static void WithESignSetup(string home, Action action, params (string key, string value)[] keys)
        {
            string oldHome = garvaNor.ssApp.oApp.cHomeDir;
            string[] before = keys.Select(k => garvaNor.ssFunctions.GetKeyData(k.key)).ToArray();
            Directory.CreateDirectory(Path.Combine(home, "kyc", "eSignRequiredFiles"));
            File.WriteAllText(Path.Combine(home, "shrdbms_web.ini"), "[KYC]\nBASE_FOLDER=" + Path.Combine(home, "kyc") + "\n");
            using (var tick = new System.Drawing.Bitmap(8, 8)) tick.Save(Path.Combine(home, "kyc", "eSignRequiredFiles", "tick.jpg"), System.Drawing.Imaging.ImageFormat.Jpeg);
            foreach (var (key, value) in keys) garvaNor.ssFunctions.SetKeyData(key, value);
            garvaNor.ssApp.oApp.cHomeDir = home;
            try { action(); }
            finally
            {
                garvaNor.ssApp.oApp.cHomeDir = oldHome;
                for (int i = 0; i < keys.Length; i++) garvaNor.ssFunctions.SetKeyData(keys[i].key, before[i]);
            }
        }

        /// <summary>The form that the client's request has open at eSign: a one-page PDF in a folder of its own; gives the request and the PDF.</summary>
        static (string requestId, string pdf, string home) ESignForm()
        {
            Open<Connect_DotNet.ReKYC.pdfEsign>("Income", "eSign", master: false);
            string requestId = Request("requestId"), home = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "rekyc-esign-" + Guid.NewGuid().ToString("N"))).FullName;
            string pdf = Path.Combine(home, "REKYC_" + requestId + ".pdf");
            using (var document = new PdfSharp.Pdf.PdfDocument()) { document.AddPage(); document.Save(pdf); }
            return (requestId, pdf, home);
        }

        /// <summary>pdfEsign as Page_Load goes on behind the licence: eSign of the qsdata's PDF for the request; gives what the page answered.</summary>
        static string HandOff(string requestId, string pdf)
        {
            var page = Open<Connect_DotNet.ReKYC.pdfEsign>(query: "qsdata=" + HttpUtility.UrlEncode(Connect_DotNet.eKYC.eKYCfunctions.getQSdata("REKYC####" + requestId + "####" + pdf, true)), master: false);
            page.GetType().GetMethod("eSign", Members).Invoke(page, new object[] { pdf, "REKYC", requestId });
            return HttpContext.Current.Response.Output.ToString();
        }

        /// <summary>The fields of the first form of a page, posted (as the browser does) to where the form goes; gives the answer.</summary>
        static string PostForm(string html, params (string name, string value)[] more)
        {
            var form = new System.Collections.Specialized.NameValueCollection();
            foreach (System.Text.RegularExpressions.Match field in System.Text.RegularExpressions.Regex.Matches(html, "name=([\"'])([^\"']+)\\1[^>]*?value=([\"'])(.*?)\\3"))
                form[field.Groups[2].Value] = HttpUtility.HtmlDecode(field.Groups[4].Value);
            foreach (var (name, value) in more) form[name] = value;
            string action = HttpUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Match(html, "action=[\"']([^\"']+)[\"']").Groups[1].Value);
            using (var client = new System.Net.WebClient())
                return System.Text.Encoding.UTF8.GetString(client.UploadValues(action, form));
        }

        // Behind the licence, with key data NSDL_ESIGN_MODE=1: the PDF goes to the TorriRel cloud with a token the cloud gave for the
        // licensee (LICENSEE_LICNAME / LICENSEE_GUID: the licensee's account at the cloud, whose stand-in knows TRYLICENSEE), which signs
        // it and posts it back to pdfEsignSuccess.
        [Fact]
        public void PdfEsignHandsThePdfToTheCloud()
        {
            var (requestId, pdf, home) = ESignForm();
            WithESignSetup(home, () =>
            {
                string answer = HandOff(requestId, pdf);
                Assert.Contains("action=\"http://127.0.0.1:8111/ekyc/eSignNSDL.aspx\"", answer);
                Assert.Contains("action=\"http://127.0.0.1/ReKYC/pdfEsignSuccess.aspx?qsdata=", PostForm(answer));
            }, ("NSDL_ESIGN_MODE", "1"), ("LICENSEE_LICNAME", "TRYLICENSEE"), ("LICENSEE_GUID", "0b7c5e2a-41d3-4c6f-9a8e-5d2f1c3b4a60"));
        }

        // Behind the licences, through Protean: pdfEsign posts the signing request, the client signs with the Aadhaar OTP, and Protean's
        // answer to pdfEsignSuccess (Page_Load goes on to eSign_Final) stamps the signature, keeps the signed form on the request and sets it submitted.
        [Fact]
        public void ESignThroughProteanKeepsTheSignedFormOnTheRequest()
        {
            var (requestId, pdf, home) = ESignForm();
            WithESignSetup(home, () =>
            {
                string request = HandOff(requestId, pdf);
                Assert.Contains("action='http://127.0.0.1:8105/nsdl-esp/authenticate/esign-doc/'", request);
                // the OTP page's form goes to a path of Protean's own address, as the browser takes it
                string signed = PostForm(PostForm(request).Replace("action='/", "action='http://127.0.0.1:8105/"), ("aadhaar", "999900000123"), ("otp", "246810"));
                string back = HttpUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Match(signed, "action='([^']+)'").Groups[1].Value);
                string[] qsdata = Connect_DotNet.eKYC.eKYCfunctions.getQSdata(HttpUtility.ParseQueryString(new Uri(back).Query)["qsdata"], false).Split(new[] { "####" }, StringSplitOptions.None);

                var page = Open<Connect_DotNet.ReKYC.pdfEsignSuccess>(query: new Uri(back).Query.TrimStart('?'), master: false);
                Run(page, "Page_Load");   // Protean's answer reaches the licence check; behind it, Page_Load's values from the qsdata
                Assert.StartsWith("alert('You do not have licence for ReKYC!", Script(page));
                Set(page, "cSessionid", qsdata[3]);
                Set(page, "coordinatesPath", qsdata[5]);
                Set(page, "reference", "Protean");
                CommonFunctions.NewSessionVars(qsdata[3]);
                page.GetType().GetMethod("eSign_Final", Members).Invoke(page, new object[] { HttpUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Match(signed, "name='msg' value='([^']*)'").Groups[1].Value),
                    qsdata[4], qsdata[0], qsdata[1], qsdata[2], false });
                Assert.Equal("Your account Modification request [#" + requestId + "] has been recorded successfully.", Get<HtmlGenericControl>(page, "spanMsg").InnerHtml);
            });
            Assert.Equal("1", Request("status"));
            Assert.StartsWith("%PDF", Request("signedPDF"));
        }
        // success.aspx (Protean's older return for a closure) runs all but its last step inline behind the licence: behind it, the client
        // gets the closure mail from the INI folder's template, the signed PDF attached.
        [Fact]
        public void SuccessMailsTheClientTheSignedClosure()
        {
            string home = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "rekyc-closure-" + Guid.NewGuid().ToString("N"))).FullName;
            Directory.CreateDirectory(Path.Combine(home, "kyc", "ReKYC", "Closure", "Templates"));
            File.WriteAllText(Path.Combine(home, "kyc", "ReKYC", "Closure", "Templates", "closureEmailContentTemplate.Htm"), "<p>Dear ##ClientName##, ##BrokerName## has your closure request ##closureID##.</p>");
            string closureId = "TEST" + DateTime.Now.Ticks % 100000000;
            var page = Open<Connect_DotNet.ReKYC.success>(query: "qsdata=" + HttpUtility.UrlEncode(Connect_DotNet.eKYC.eKYCfunctions.getQSdata(Path.Combine(home, "closure.pdf") + "####" + closureId + "####TRYRK01", true)), master: false);
            Run(page, "Page_Load");   // Protean's return reaches the licence check; behind it, the closure of the qsdata is mailed
            Assert.StartsWith("alert('You do not have licence for ReKYC!", Script(page));
            string[] qsdata = Connect_DotNet.eKYC.eKYCfunctions.getQSdata(page.Request.QueryString["qsdata"], false).Split(new[] { "####" }, StringSplitOptions.None);
            WithESignSetup(home, () => page.GetType().GetMethod("generateMail", Members).Invoke(page, new object[] { qsdata[1], Path.Combine(home, "kyc"), "%PDF-1.4 signed closure", "closure_signedFinal.pdf" }));
            Assert.Equal("<p>Dear RAVI KUMAR TIWARI, " + Sql("SELECT descr FROM admin..colist WHERE co = '" + Connect_DotNet.ssApp.oApp.SessionVars.Co + "'", true) + " has your closure request " + closureId + ".</p>",
                Sql("SELECT bodytext FROM " + garvaNor.ssFunctions.GetDbTableName("ssMail2") + " WHERE subject = 'Request for Account Closure - #" + closureId + "'", true));
            Assert.Equal("closure_signedFinal.pdf %PDF-1.4 signed closure", Sql("SELECT a.filename + ' ' + a.contents FROM " + garvaNor.ssFunctions.GetDbTableName("ssMail2_Attachment") + " a JOIN " +
                garvaNor.ssFunctions.GetDbTableName("ssMail2") + " m ON m.slno = a.slno WHERE m.subject = 'Request for Account Closure - #" + closureId + "'", true));
        }

        // Behind eSignKRA's button: the KRA form is filled from the request and the client's master data.
        [Fact]
        public void ESignKraFillsTheKraFormOfTheRequest()
        {
            var page = Open<Connect_DotNet.ReKYC.eSignKRA>("Address", "eSign");
            var body = new DocumentFormat.OpenXml.Wordprocessing.Body(new DocumentFormat.OpenXml.Wordprocessing.Paragraph(
                new DocumentFormat.OpenXml.Wordprocessing.Run(new DocumentFormat.OpenXml.Wordprocessing.Text("##Name## ##PAN##"))));
            var request = garvaNor.ssFunctions.getDataTable("REKYC_REQUESTS", "subcd='TRYRK01' AND status<>2", "");
            Set(page, "requestId", Request("requestId"));
            page.GetType().GetMethod("replaceVariables", Members).Invoke(page, new object[] { body, request });
            Assert.Equal("TRY REKYC CLIENT ABCPT1234K", body.InnerText);
        }
    }
}
