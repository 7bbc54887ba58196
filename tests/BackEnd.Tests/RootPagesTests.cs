/*
 * Each test drives one page of the web project's top folder. It seeds rows, opens the page through
 * Open, runs handlers through Run, and reads results back through Get, Rows, Table, Scalar and
 * Output. Open writes a back-office session row in admin..wwsession and builds a real HttpContext
 * over the Request worker class with an in-process session. It then points the shared application
 * object at session TESTROOTPAGES and creates every control field the page declares.
 * HttpContext.Current, the output writer and the application object are shared across calls, so
 * each Open replaces the previous page's state. InHost wraps the tests whose code needs MapPath,
 * Redirect or web configuration. The hub tests use a recording Connection instead of a page.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using Connect_DotNet;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>The pages of the top folder of 002_ConnectDotNet, each opened as its request opens it (a back-office
    /// session handed off, the view's controls, query and form) and its handlers run as the load or postback runs them.</summary>
    [Collection("database")]
    public partial class RootPagesTests : IDisposable
    {
        /// <summary>
        /// Used both for fields and for handlers, so private, protected and public instance members
        /// are all found.
        /// </summary>
        const BindingFlags Members = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
        /// <summary>
        /// Created once when the class is first used. The trailing slash is kept because the folder
        /// is handed to the runtime as a physical application path and joined with mapped names.
        /// </summary>
        static readonly string AppDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "rootpages-web")).FullName + "/";
        /// <summary>
        /// The writer of the most recent Open, which Output reads; a later Open replaces it, so
        /// Output always shows the last opened page.
        /// </summary>
        StringWriter output;

        // Mono reads DataSet.ReadXml's, JavaScriptSerializer's and WebRequest's configuration through the web configuration while a context is set: loaded first
        public RootPagesTests()
        {
            // Any context left by a previous test is cleared so the warm-up calls below run
            // without one.
            HttpContext.Current = null;
            garvaNor.ssFunctions.GetDbTableName("DLMAST");
            Assert.NotNull(garvaNor.ssApp.oApp.oDbEngine.DataTbl);
            // The completion item (empty text and value) and the proxy lookup are made only for
            // their side effects; their results are dropped.
            AjaxControlToolkit.AutoCompleteExtender.CreateAutoCompleteItem("", "");
            System.Net.WebRequest.Create("http://127.0.0.1/").Proxy.ToString();
        }

        public void Dispose() { HttpContext.Current = null; }

        /// <summary>
        /// Runs on the back-office engine's shared connection, so several statements joined by
        /// semicolons go as one batch.
        /// </summary>
        static void Exec(string sql) => new SqlCommand(sql, garvaNor.ssApp.oApp.oDbEngine.oConnection).ExecuteNonQuery();

        /// <summary>Runs the action as under the web host: Mono then knows the application's path, so MapPath, Redirect and the web
        /// configuration work (the application's folder is an empty one: no Web.config is read); afterwards it is unknown again.</summary>
        static void InHost(Action action)
        {
            // These AppDomain keys give the runtime its virtual and physical application paths;
            // the finally resets them even when the action throws.
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".appPath", AppDir);
            try { action(); }
            finally { AppDomain.CurrentDomain.SetData(".appVPath", null); AppDomain.CurrentDomain.SetData(".appPath", null); }
        }

        /// <summary>
        /// ExecuteScalar returns the first column of the first row, or null when no row matches.
        /// </summary>
        static object Scalar(string sql) => new SqlCommand(sql, garvaNor.ssApp.oApp.oDbEngine.oConnection).ExecuteScalar();

        class Request : System.Web.Hosting.SimpleWorkerRequest
        {
            readonly byte[] body;
            /// <summary>
            /// A null form means a GET with no body; any form string, even an empty one, is sent as
            /// a UTF-8 POST body.
            /// </summary>
            public Request(string page, string query, string form, TextWriter output) : base("/", AppDir, page, query, output) { body = form == null ? null : Encoding.UTF8.GetBytes(form); }
            /// <summary>
            /// Leading tildes and slashes are stripped before joining, e.g. "~/img/a.png" becomes
            /// AppDir + "img/a.png".
            /// </summary>
            public override string MapPath(string path) => Path.Combine(AppDir, path.TrimStart('~', '/'));
            public override string GetHttpVerbName() => body == null ? "GET" : "POST";
            public override byte[] GetPreloadedEntityBody() => body;
            public override bool IsEntireEntityBodyIsPreloaded() => body != null;
            /// <summary>
            /// Content-Length and the urlencoded content type are reported only when a body exists,
            /// so HttpRequest.Form parses the posted fields; every other header falls back to the
            /// base class.
            /// </summary>
            public override string GetKnownRequestHeader(int index) => body == null ? base.GetKnownRequestHeader(index) :
                index == HeaderContentLength ? body.Length.ToString() : index == HeaderContentType ? "application/x-www-form-urlencoded" : base.GetKnownRequestHeader(index);
        }

        /// <summary>The page T on back-office session TESTROOTPAGES with these vars: its request (a POST when a form is given),
        /// postback or not, and each control its code declares.</summary>
        T Open<T>(string vars, string query = "", bool postBack = false, string form = null) where T : Page, new()
        {
            HttpContext.Current = null;
            var page = new T(); // a page reads its configuration without a context
            // Deleting first makes each Open replace the row. The vars fragment always carries
            // company SH, year 2526, branch HO and the two database names, and the caller's vars
            // are appended, e.g. Manager adds login type BRANCH and user MANAGER.
            Exec("DELETE FROM admin..wwsession WHERE sessionid = 'TESTROOTPAGES'; INSERT INTO admin..wwsession (sessionid, userid, vars) VALUES ('TESTROOTPAGES', 'TESTU', '" +
                "<co>SH</co><accyear>2526</accyear><branchid>HO</branchid><admindbname>admin</admindbname><dbname>sh2526</dbname>" + vars + "')");
            // A fresh writer per Open keeps one page's response out of the next page's Output.
            output = new StringWriter();
            var context = HttpContext.Current = new HttpContext(new Request(typeof(T).Name + ".aspx", query, form, output)) { ApplicationInstance = new HttpApplication() };
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("aspnet-session-rootpages",
                new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            var app = (ssConnectApplication)ssConnApp.oApp;
            // Every Open uses the same ASP.NET session id, so vars kept under it are deleted
            // before the back-office session id is set.
            Connect_DotNet.ssApp.oApp.DeleteSessionVars("aspnet-session-rootpages");
            Connect_DotNet.ssApp.oApp.SessionVars = app;
            app.cSessionId = "TESTROOTPAGES";
            // Setting the private isPostBack field makes Page.IsPostBack report the requested mode
            // without a real form round trip.
            foreach (var f in new Dictionary<string, object> { { "_context", context }, { "_request", context.Request }, { "_response", context.Response }, { "isPostBack", postBack } })
                typeof(Page).GetField(f.Key, Members).SetValue(page, f.Value);
            // DeclaredOnly limits this to fields of T itself. HtmlGenericControl fields get a div;
            // every other control type is built by its parameterless constructor, and a type
            // without one makes Activator throw.
            foreach (FieldInfo f in typeof(T).GetFields(Members | BindingFlags.DeclaredOnly).Where(f => typeof(Control).IsAssignableFrom(f.FieldType)))
                f.SetValue(page, f.FieldType == typeof(System.Web.UI.HtmlControls.HtmlGenericControl) ? new System.Web.UI.HtmlControls.HtmlGenericControl("div") : Activator.CreateInstance(f.FieldType));
            return page;
        }

        /// <summary>
        /// The cast is unchecked until runtime, and a missing field name fails with a
        /// NullReferenceException.
        /// </summary>
        static C Get<C>(object page, string control) => (C)page.GetType().GetField(control, Members).GetValue(page);

        static object Run(object page, string handler, params object[] args)
        {
            // Static is included so that static page methods can be run the same way.
            MethodInfo m = page.GetType().GetMethod(handler, Members | BindingFlags.Static);
            // A two-parameter handler called without arguments gets the page and EventArgs.Empty,
            // as Page_Load does; explicit arguments go through as given. Redirect and End abort
            // the thread, so that abort is reset and null returned, letting the test read the
            // response.
            try { return m.Invoke(page, m.GetParameters().Length == 2 && args.Length == 0 ? new object[] { page, EventArgs.Empty } : args); }
            catch (TargetInvocationException e) when (e.InnerException is System.Threading.ThreadAbortException) { System.Threading.Thread.ResetAbort(); return null; }
        }

        /// <summary>
        /// Filled on the shared connection, so it sees the rows the page just wrote.
        /// </summary>
        static DataTable Table(string sql) { var t = new DataTable(); new SqlDataAdapter(sql, garvaNor.ssApp.oApp.oDbEngine.oConnection).Fill(t); return t; }

        string Output()
        {
            // Flush pushes the buffered response through the worker request into the writer; a
            // response the page already ended throws HttpException, which is ignored.
            try { HttpContext.Current.Response.Flush(); } catch (HttpException) { } // a response the page completed is written already
            return output.ToString();
        }

        /// <summary>
        /// A DataView is first turned into a table so its filter and sort apply. Each row becomes
        /// its named columns trimmed and joined by "|", e.g. reqid TESTPRA1 and script
        /// TestPage.aspx give "TESTPRA1|TestPage.aspx".
        /// </summary>
        static string[] Rows(object dataSource, string columns) => (dataSource is DataView v ? v.ToTable() : (DataTable)dataSource).Select()
            .Select(r => string.Join("|", columns.Split(',').Select(c => Convert.ToString(r[c]).Trim()))).ToArray();

        const string Manager = "<clogintype>BRANCH</clogintype><username>MANAGER</username>";

        [Fact]
        public void PageResponseAnalysisListsTheRequestLogToTheBranchManagerOnly()
        {
            // One log row is dated now and one three days back, so a range of today alone must
            // keep only the first.
            Exec("DELETE FROM admin..wwrequestlog WHERE reqid LIKE 'TESTPRA%'; INSERT INTO admin..wwrequestlog (time, reqid, script) VALUES (GETDATE(), 'TESTPRA1', 'TestPage.aspx'), (DATEADD(dd, -3, GETDATE()), 'TESTPRA0', 'Old.aspx')");
            // A client login gets the access panel and no grid data.
            var page = Open<PageResponseAnalysis>("<clogintype>CLIENT</clogintype><username>TESTCL</username>", postBack: true);
            Run(page, "Page_Load");
            Assert.True(Get<System.Web.UI.WebControls.Panel>(page, "pnlAccessMessage").Visible && Get<DevExpress.Web.ASPxGridView>(page, "grdAnlytics").DataSource == null);

            page = Open<PageResponseAnalysis>(Manager, postBack: true);
            // With from and to both today, the three-day-old row falls outside the range.
            Get<DevExpress.Web.ASPxDateEdit>(page, "dtFrom").Date = Get<DevExpress.Web.ASPxDateEdit>(page, "dtTo").Date = DateTime.Today;
            Run(page, "Page_Load");
            // Only TESTPRA rows are compared, since other log rows from the same day may be listed
            // too.
            Assert.Equal(new[] { "TESTPRA1|TestPage.aspx" }, Rows(Get<DevExpress.Web.ASPxGridView>(page, "grdAnlytics").DataSource, "reqid,script").Where(r => r.StartsWith("TESTPRA")));
        }

        [Fact]
        public void UpdateStatusShowsTheClientsHistoryAndAddsAStatusWithRemarksOnly()
        {
            Exec("DELETE FROM sh2526..stfinactivelog WHERE entitycd = 'TESTUS1'; DELETE FROM sh2526..dlmast WHERE subcd = 'TESTUS1';" +
                "INSERT INTO sh2526..dlmast (subcd, nse_alias, descr) VALUES ('TESTUS1', 'TESTUS1', 'Status Client');" +
                "INSERT INTO sh2526..stfinactivelog (logcd, orgcode, entitytype, entitycd, logdate, statuscd, remarks) VALUES ('TESTUSL1', 'TRY01', 'CLIENT', 'TESTUS1', '2026-01-01', 'NI', 'first call')");
            var page = Open<Connect_DotNet.UpdateStatus>("<clogintype>USER</clogintype><usercode>TRY01</usercode>", "EntityCD=TESTUS1&buttonclicked=ok", true);
            // The combo's text and value fields are set here as the markup would set them.
            Get<DevExpress.Web.ASPxComboBox>(page, "cmbStatus").TextField = "STATUS";
            Get<DevExpress.Web.ASPxComboBox>(page, "cmbStatus").ValueField = "STATUSCD";
            Run(page, "Page_Load");
            Assert.Equal("Status Client", Get<DevExpress.Web.ASPxLabel>(page, "lblClient").Text);
            Assert.Equal(new[] { "Not interested|Try User" }, Rows(Get<DevExpress.Web.ASPxGridView>(page, "grdHistoryOfStatus").DataSource, "STATUS,STAFFNAME"));
            // Without remarks, the history is still bound but the save answers with this failure.
            Assert.Equal("{\"success\":false,\"message\":\"Remarks can not be blank !!!\"}", Output());

            page = Open<Connect_DotNet.UpdateStatus>("<clogintype>USER</clogintype><usercode>TRY01</usercode>", "EntityCD=TESTUS1&buttonclicked=ok", true);
            Get<DevExpress.Web.ASPxComboBox>(page, "cmbStatus").ValueField = "STATUSCD";
            Get<DevExpress.Web.ASPxMemo>(page, "MemoRemarks").Text = "called again";
            Run(page, "Page_Load");
            Assert.Equal("{\"success\":true,\"message\":\"\"}", Output());
            // The logcd filter excludes the seeded history row, so only the row the page added is
            // read.
            Assert.Equal("called again", Scalar("SELECT remarks FROM sh2526..stfinactivelog WHERE entitycd = 'TESTUS1' AND logcd <> 'TESTUSL1'"));
        }

        [Fact]
        public void InventoryStockAddEditShowsTheProductAndSavesAQuantity()
        {
            Exec("DELETE FROM sh2526..invproductstock WHERE productcd = 'TESTSA1'; DELETE FROM sh2526..invproduct WHERE productcd = 'TESTSA1';" +
                "INSERT INTO sh2526..invproduct (productcd, descr) VALUES ('TESTSA1', 'Stock Pen')");
            // A GET without postback, which loads the product for display.
            var page = Open<InventoryStockAddEdit>(Manager, "ProductCd=TESTSA1");
            Run(page, "Page_Load");
            var product = Get<garvaNor.Controls.BrowserControls.ASPxTextBox>(page, "txtProduct");
            Assert.Equal("Stock Pen|TESTSA1|SUP01", product.Text + "|" + product.Attributes["ProductCd"] + "|" + Get<DevExpress.Web.ASPxComboBox>(page, "cboSuppliers").Value);

            // Quantity 0 must be refused and 5 saved, so exactly one stock row results.
            foreach (string quantity in new[] { "0", "5" })
            {
                var save = Open<InventoryStockAddEdit>(Manager, "ProductCd=TESTSA1&buttonclicked=1", true);
                Get<garvaNor.Controls.BrowserControls.ASPxTextBox>(save, "txtProduct").Attributes["ProductCd"] = "TESTSA1";
                // A fresh page's combo has no items, so the supplier chosen in the browser is
                // added here.
                Get<DevExpress.Web.ASPxComboBox>(save, "cboSuppliers").Items.Add("Try Supplier", "SUP01");
                Get<garvaNor.Controls.BrowserControls.ASPxTextBox>(save, "txtQuantity").Text = quantity;
                Run(save, "Page_Load");
                Assert.Equal(quantity == "0" ? "{\"success\":false,\"message\":\"Please enter quantity . . . !<br/>\"}" : "{\"success\":true,\"message\":\"\"}", Output());
            }
            // Single fails if the zero quantity was also saved; ".00" is removed because the
            // decimal column reads back as e.g. "5.00".
            Assert.Equal("SUP01|5", Rows(Table("SELECT suppliercd, qty FROM sh2526..invproductstock WHERE productcd = 'TESTSA1'"), "suppliercd,qty").Single().Replace(".00", ""));
        }

        [Fact]
        public void ClientMtfRegShowsTheAgreementUntilTheClientIsRegistered()
        {
            Exec("DELETE FROM sh2526..dlmast WHERE subcd = 'TESTMR1'; INSERT INTO sh2526..dlmast (subcd, nse_alias, descr) VALUES ('TESTMR1', 'TESTMR1', 'MTF Client')");
            // With reg_mtf 0 the agreement is shown and the hidden field reports T.
            Exec("DELETE FROM sh2526..dlagree WHERE subcd = 'TESTMR1'; INSERT INTO sh2526..dlagree (subcd, reg_mtf) VALUES ('TESTMR1', 0)");
            var page = Open<Client_MtfReg>("<clogintype>CLIENT</clogintype><subcd>TESTMR1</subcd>");
            Run(page, "Page_Load");
            Assert.Equal("<p>MTF agreement text</p>|T", Get<System.Web.UI.HtmlControls.HtmlGenericControl>(page, "divAgreement").InnerHtml + "|" + Get<System.Web.UI.WebControls.HiddenField>(page, "hdnIsAgreementPresent").Value);

            Exec("UPDATE sh2526..dlagree SET reg_mtf = 1 WHERE subcd = 'TESTMR1'"); // the flag that Client_MtfRequest reads
            page = Open<Client_MtfReg>("<clogintype>CLIENT</clogintype><subcd>TESTMR1</subcd>");
            Run(page, "Page_Load");
            Assert.True(Get<System.Web.UI.HtmlControls.HtmlGenericControl>(page, "divSuccessful").Visible && !Get<System.Web.UI.HtmlControls.HtmlGenericControl>(page, "divAgreement").Visible);
        }

        [Fact]
        public void ClientMtfRequestTellsAnUnregisteredClientToRegister()
        {
            Exec("DELETE FROM sh2526..dlagree WHERE subcd = 'TESTMQ1'; INSERT INTO sh2526..dlagree (subcd, reg_mtf) VALUES ('TESTMQ1', 0)");
            var page = Open<Client_MtfRequest>("<clogintype>CLIENT</clogintype><subcd>TESTMQ1</subcd>");
            Run(page, "Page_Load");
            Assert.True(Get<System.Web.UI.HtmlControls.HtmlGenericControl>(page, "divMtfReg").Visible && !Get<System.Web.UI.HtmlControls.HtmlGenericControl>(page, "divGrid").Visible);
            // The page also leaves this session flag for later pages to read.
            Assert.Equal(true, HttpContext.Current.Session["IsNotMtfReg"]);
        }

        [Fact]
        public void ChequeEntryChecksTheLoginAndTheEntryAndSavesTheReceipt()
        {
            var page = Open<ChequeEntryAddEdit>("<clogintype>CLIENT</clogintype><username>TESTCL</username>");
            Run(page, "Page_Load");
            // A client login gets the form hidden through its display style.
            Assert.Equal("none", Get<System.Web.UI.HtmlControls.HtmlForm>(page, "frmChequeEntries").Style["display"]);

            page = Open<ChequeEntryAddEdit>(Manager, "buttonclicked=1", true);
            Run(page, "Page_Load");
            // An empty postback collects every missing-field message joined by <br/>; StartsWith
            // is used because more messages follow.
            Assert.StartsWith("{\"success\":false,\"message\":\"Segment not selected . . . !<br/>The receiving bank account is not selected . . . !<br/>Client not selected", Output());

            // The payer belongs to branch BR7, which the saved receipt must carry.
            Exec("DELETE FROM sh2526..branchq WHERE subcode = 'TESTCQ2'; DELETE FROM sh2526..dlmast WHERE subcd = 'TESTCQ2'; INSERT INTO sh2526..dlmast (subcd, nse_alias, descr, branchid) VALUES ('TESTCQ2', 'TESTCQ2', 'Cheque Payer', 'BR7')");
            page = Open<ChequeEntryAddEdit>(Manager, "buttonclicked=1", true);
            foreach (var (combo, text, value) in new[] { ("cboSegment", "NSE", "SH"), ("cboRecvBank", "Try Bank", "BK - 1001"), ("cboAccNo", "SAV - 5550001", "B01,HDFC Bank") })
                Get<DevExpress.Web.ASPxComboBox>(page, combo).Items.Add(text, value);
            Get<DevExpress.Web.ASPxTextBox>(page, "txtAccNo").Visible = false; // the account is picked from the list (SYS_ACNOWEB Simple)
            Get<System.Web.UI.WebControls.TextBox>(page, "txtClient").Text = "Cheque Payer";
            Get<System.Web.UI.WebControls.HiddenField>(page, "hdnSubCd").Value = "TESTCQ2";
            Get<DevExpress.Web.ASPxTextBox>(page, "txtAmount").Text = "1500";
            Get<DevExpress.Web.ASPxTextBox>(page, "txtChequeNo").Text = "123456";
            Get<DevExpress.Web.ASPxDateEdit>(page, "dtCheque").Value = DateTime.Today;
            Get<DevExpress.Web.ASPxMemo>(page, "txtNarration").Text = "margin money";
            Run(page, "Page_Load");
            Assert.Equal("{\"success\":true,\"message\":\"\"}", Output());
            // The expected row shows the segment SH, the client's branch BR7, the bank code before
            // the comma of the account value, the number after "SAV - ", the amount as 1500.00,
            // and the login type and user from the session vars.
            Assert.Equal(new[] { "SH|BK|62|BR7|B01|5550001|1500.00|BRANCH|MANAGER" }, Rows(Table("SELECT * FROM sh2526..branchq WHERE subcode = 'TESTCQ2'"), "co,tt,accd,branchid,bankcd,acno,amtcr,weblogin,webuser"));

        }

        [Fact]
        public void SubmitDataEncryptsThePostedPaymentRequest()
        {
            // The form also carries an empty __VIEWSTATE, which must not appear in the request the
            // page builds.
            var page = Open<SubmitData>("", form: "merchant_id=M100&order_id=TESTORD1&amount=250.00&__VIEWSTATE=");
            Run(page, "Page_Load");
            Assert.Equal("M100", page.strMerchantId);
            // strEncRequest is read as pairs of hex digits, each pair one byte. The bytes as UTF-8
            // must give the posted fields in order, each followed by "&", without __VIEWSTATE.
            Assert.Equal("merchant_id=M100&order_id=TESTORD1&amount=250.00&", Encoding.UTF8.GetString(Enumerable.Range(0, page.strEncRequest.Length / 2)
                .Select(i => Convert.ToByte(page.strEncRequest.Substring(i * 2, 2), 16)).ToArray()));
            // A plain GET posts no merchant_id, and the field comes back empty.
            page = Open<SubmitData>(""); // a plain GET: no merchant_id posted
            Run(page, "Page_Load");
            Assert.Equal("", page.strMerchantId);
        }

        [Fact]
        public void DotnetConnectTakesOverTheBackOfficeSession()
        {
            // The sesmithuntest query value names the wwsession row that Open wrote.
            var page = Open<dotnetConnect>(Manager, "sesmithuntest=TESTROOTPAGES");
            Run(page, "Page_Load");
            // The hand-off is seen in three places: the session keeps the back-office id, and the
            // login type and user name come from that row's vars.
            Assert.Equal("TESTROOTPAGES|BRANCH|MANAGER", HttpContext.Current.Session["connectSessionid"] + "|" + Connect_DotNet.ssApp.oApp.SessionVars.cLoginType + "|" + Connect_DotNet.ssApp.oApp.SessionVars.UserName);
        }

        [Fact]
        public void CallStatusReportCountsTheCallsOfTheUsersOwnCodesOnly()
        {
            Exec("DELETE FROM sh2526..clickcalllogs WHERE sourceid = 'TESTCS1'; DELETE FROM sh2526..orgtree WHERE orgcode = 'TESTCS1'; DELETE FROM sh2526..dlmast WHERE subcd = 'TESTCSC1';" +
                "INSERT INTO sh2526..orgtree (orgcode, descr) VALUES ('TESTCS1', 'Caller One'); INSERT INTO sh2526..dlmast (subcd, nse_alias, descr) VALUES ('TESTCSC1', 'TESTCSC1', 'Called Client');" +
                "INSERT INTO sh2526..clickcalllogs (sourceid, targetid, targettype, type, success, calltime) VALUES ('TESTCS1', 'TESTCSC1', 'CLIENT', 'CLIENT', 1, CAST(GETDATE() AS date))");
            var page = Open<CallStatusReport>("<clogintype>USER</clogintype><orgcode>TESTCS1</orgcode>");
            Run(page, "Page_Load");
            Get<garvaNor.Controls.BrowserControls.ASPxCheckBox>(page, "chkSuccess").Checked = true;
            // chkSuccess is checked so that only successful calls are counted, giving 1 for the
            // seeded call.
            Run(page, "btnView_Click");
            Assert.Equal(new[] { "TESTCS1|Caller One|1" }, Rows(Get<DevExpress.Web.ASPxGridView>(page, "grdParent").DataSource, "SourceId,CalledBy,Client"));

            // A standalone grid is passed as the sender; the handler binds the grid it is given,
            // so its DataSource is read afterwards.
            var child = new DevExpress.Web.ASPxGridView { ID = "grdChildClient" };
            foreach (string source in new[] { "TESTCS1", "OTHERORG" }) // the "+" of a caller, or of a code not the user's
            {
                Get<System.Web.UI.WebControls.HiddenField>(page, "hdnSourceId").Value = source;
                Run(page, "grdChild_PageIndexChanged", child, EventArgs.Empty);
                // A source code the user does not own gives no rows, even when the hidden field is
                // set by the client.
                Assert.Equal(source == "TESTCS1" ? new[] { "TESTCSC1|Called Client" } : new string[0], Rows(child.DataSource, "TargetId,CalledTo"));
            }
            // A second call at noon today must be counted as well, so the date range covers the
            // whole day and not only midnight.
            Exec("INSERT INTO sh2526..clickcalllogs (sourceid, targetid, targettype, type, success, calltime) VALUES ('TESTCS1', 'TESTCSC1', 'CLIENT', 'CLIENT', 1, '" + DateTime.Today.ToString("yyyy-MM-dd") + " 12:00:00')"); // later in the day
            Run(page, "btnView_Click");
            Assert.Equal(new[] { "TESTCS1|Caller One|2" }, Rows(Get<DevExpress.Web.ASPxGridView>(page, "grdParent").DataSource, "SourceId,CalledBy,Client"));
        }

        [Fact]
        public void InventoryStockHoldingsSumsTheHoldingsOfAHead()
        {
            // TESTIP is a child of head TESTIH. Ten units enter stock, and four move from HO to
            // staff member TESTIS1.
            Exec("DELETE FROM sh2526..invproduct WHERE productcd IN ('TESTIH', 'TESTIP'); DELETE FROM sh2526..invproductstock WHERE productcd = 'TESTIP'; DELETE FROM sh2526..invtrfile WHERE productcd = 'TESTIP';" +
                "DELETE FROM sh2526..orgtree WHERE orgcode = 'TESTIS1'; INSERT INTO sh2526..orgtree (orgcode, descr) VALUES ('TESTIS1', 'Inventory Staff');" +
                "INSERT INTO sh2526..invproduct (productcd, descr, parent) VALUES ('TESTIH', 'Test Head', ''), ('TESTIP', 'Test Pad', 'TESTIH');" +
                "INSERT INTO sh2526..invproductstock (productcd, qty, stockdate) VALUES ('TESTIP', 10, GETDATE());" +
                "INSERT INTO sh2526..invtrfile (productcd, qty, fromtype, \"from\", totype, \"to\") VALUES ('TESTIP', 4, 'HO', 'HO', 'CRM', 'TESTIS1')");
            var page = Open<InventoryStockHoldings>(Manager);
            Run(page, "Page_Load");
            var heads = Get<DevExpress.Web.ASPxComboBox>(page, "cboInventoryHeads");
            heads.Value = "TESTIH";
            Run(page, "btnView_Click");
            Assert.Equal("TESTIH", heads.Value);
            // Worked through: 10 received less 4 sent to staff leaves HO 6; staff holds 4; net 6 +
            // 4 = 10.
            Assert.Equal(new[] { "TESTIP|6|4|10" }, Rows(Get<DevExpress.Web.ASPxGridView>(page, "grdHoldings").DataSource, "ProductCd,HO Holdings,Staff Holdings,Net Holdings"));
        }

        [Fact]
        public void InventoryTransferOffersTheUsersEntitiesAndKeepsToTheStockInHand()
        {
            Exec("DELETE FROM sh2526..sysprop WHERE entityid = 'TESTIT1'; DELETE FROM sh2526..invproduct WHERE productcd = 'TESTIT'; DELETE FROM sh2526..invtrfile WHERE productcd = 'TESTIT';" +
                "INSERT INTO sh2526..sysprop (idtype, optionkey, entityid, cvalue) VALUES ('STF_ACCESS', 'STF_INV_STAFF', 'TESTIT1', 'YES');" +
                "INSERT INTO sh2526..invproduct (productcd, descr) VALUES ('TESTIT', 'Test Diary');" +
                "INSERT INTO sh2526..invtrfile (productcd, qty, fromtype, \"from\", totype, \"to\") VALUES ('TESTIT', 5, 'HO', 'HO', 'CRM', 'TESTIT1')");
            const string staff = "<clogintype>CRM</clogintype><usercode>TESTIT1</usercode>";
            var page = Open<InventoryTransfer>(staff, "ProductCd=TESTIT");
            // OnInitComplete takes one EventArgs argument, passed explicitly, and runs before
            // Page_Load as in the page lifecycle.
            Run(page, "OnInitComplete", EventArgs.Empty);
            Run(page, "Page_Load");
            // Stock in hand 5 equals the five units transferred to TESTIT1.
            Assert.Equal("Staff:CRM|5", string.Join(",", Get<DevExpress.Web.ASPxComboBox>(page, "cboEntities").Items.Select(i => i.Text + ":" + i.Value)) + "|" + Get<DevExpress.Web.ASPxLabel>(page, "lblStockInHand").Text);

            foreach (string quantity in new[] { "9", "-2", "2" }) // more than in hand without a receiver, a negative quantity, then 2 to TESTIT2
            {
                page = Open<InventoryTransfer>(staff, "ProductCd=TESTIT&buttonclicked=1", true);
                Get<DevExpress.Web.ASPxComboBox>(page, "cboEntities").Items.Add("Staff", "CRM");
                // The label is set to the value the page rendered, which is what the save compares
                // the quantity against.
                Get<DevExpress.Web.ASPxLabel>(page, "lblStockInHand").Text = "5";
                Get<garvaNor.Controls.BrowserControls.ASPxTextBox>(page, "txtQuantity").Text = quantity;
                Get<garvaNor.Controls.BrowserControls.ASPxTextBox>(page, "txtProduct").Attributes["ProductCd"] = "TESTIT";
                // For 9 the receiver is left empty, so both the receiver and the quantity messages
                // accumulate.
                Get<System.Web.UI.WebControls.TextBox>(page, "txtEntity").Text = quantity != "9" ? "Other Staff [TESTIT2]" : "";
                Get<System.Web.UI.WebControls.HiddenField>(page, "hdnEntity").Value = "TESTIT2";
                Run(page, "Page_Load");
                Assert.Equal(quantity == "9" ? "{\"success\":false,\"message\":\"Please select a receiver . . . !<br/>Requested quantity cannot be greater than stock in hand . . . !<br/>\"}" :
                    quantity == "-2" ? "{\"success\":false,\"message\":\"Please enter quantity . . . !<br/>\"}" : "{\"success\":true,\"message\":\"\"}", Output());
            }
            // Only the transfer of 2 is saved, from TESTIT1 to TESTIT2 with receiver type CRM.
            Assert.Equal(new[] { "TESTIT1|TESTIT2|CRM|2" }, Rows(Table("SELECT \"from\", \"to\", totype, qty FROM sh2526..invtrfile WHERE productcd = 'TESTIT' AND \"from\" = 'TESTIT1'"), "from,to,totype,qty").Select(r => r.Replace(".00", "")));
        }

        [Fact]
        public void PanDataReadsTheIssuedPanRecord()
        {
            var pan = new PANdata { panXML = "<Certificate language=\"99\" number=\"ABCDE1234F\" status=\"A\"><IssuedTo><Person uid=\"xxxxxxxx7777\" name=\"TRY CLIENT\" dob=\"01-01-1990\" gender=\"M\"><Photo format=\"jpeg\"/></Person></IssuedTo>" +
                "<CertificateData><PAN verifiedOn=\"01-04-2025\"/></CertificateData></Certificate>" };
            Assert.Equal("ABCDE1234F|TRY CLIENT|01-01-1990|M|jpeg|01-04-2025", string.Join("|", pan.number, pan.name, pan.dob, pan.gender, pan.Photo, pan.verifiedOn));
            // Text that does not parse as XML yields an empty number rather than an exception.
            Assert.Equal("", new PANdata { panXML = "not xml" }.number);
        }

        [Fact]
        public void PdfModificationMergesPdfsAndTellsAPdfFromOtherFiles()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "rootpages-pdf")).FullName, merged = Path.Combine(dir, "merged.pdf");
            string[] parts = { Path.Combine(dir, "a.pdf"), Path.Combine(dir, "b.pdf") };
            // Each part is a one-page document, so the merge must have two pages.
            foreach (string part in parts) { var doc = new PdfSharp.Pdf.PdfDocument(); doc.AddPage(); doc.Save(part); }
            // A text file with a .pdf name checks that validity is judged by content, not
            // extension.
            File.WriteAllText(Path.Combine(dir, "note.pdf"), "not a pdf");

            pdfModification.MergeMultiplePDFIntoSinglePDF(merged, parts);
            Assert.Equal(2, pdfModification.getPdfDocumentLastPageNo(merged));
            Assert.True(pdfModification.IsPdfValid(merged) && !pdfModification.IsPdfValid(Path.Combine(dir, "note.pdf")));

            string protectedPdf = pdfModification.pdfEncryption(merged); // no owner password given: none that a reader could guess
            Assert.True(File.Exists(protectedPdf));
            // Opening the protected copy for modification with that password must fail.
            Assert.ThrowsAny<Exception>(() => PdfSharp.Pdf.IO.PdfReader.Open(protectedPdf, "123456", PdfSharp.Pdf.IO.PdfDocumentOpenMode.Modify));
        }

        /// <summary>What the hubs send to the browsers' connections.</summary>
        class Connection : Microsoft.AspNet.SignalR.IConnection
        {
            /// <summary>
            /// Each send is recorded as "signal:method(args)" in call order.
            /// </summary>
            public readonly List<string> Sent = new List<string>();
            public string DefaultSignal => "";
            public System.Threading.Tasks.Task Send(Microsoft.AspNet.SignalR.ConnectionMessage message)
            {
                var call = (Microsoft.AspNet.SignalR.Hubs.ClientHubInvocation)message.Value;
                // String arguments containing a colon are left out, so the recorded line keeps
                // only the plain arguments.
                Sent.Add(message.Signal + ":" + call.Method + "(" + string.Join(",", call.Args.Where(a => !(a is string t && t.Contains(":")))) + ")");
                return System.Threading.Tasks.Task.FromResult(0);
            }
        }

        /// <summary>
        /// The caller context reads its query from the OWIN query-string key. Clients sends through
        /// the recording connection under the hub's type name and the given connection id.
        /// </summary>
        static T Hub<T>(Connection connection, string connectionId, string query) where T : Microsoft.AspNet.SignalR.Hub, new() => new T
        {
            Context = new Microsoft.AspNet.SignalR.Hubs.HubCallerContext(new Microsoft.AspNet.SignalR.Owin.ServerRequest(new Dictionary<string, object> { { "owin.RequestQueryString", query } }), connectionId),
            Clients = new Microsoft.AspNet.SignalR.Hubs.HubConnectionContext((Microsoft.AspNet.SignalR.Hubs.IHubPipelineInvoker)Microsoft.AspNet.SignalR.GlobalHost.DependencyResolver.GetService(typeof(Microsoft.AspNet.SignalR.Hubs.IHubPipelineInvoker)),
                connection, typeof(T).Name, connectionId, new Microsoft.AspNet.SignalR.Hubs.StateChangeTracker())
        };

        [Fact]
        public void HubsSendAChatToItsReceiverOnlyAndANoticeToTheLoginType()
        {
            Exec("DELETE FROM mcadmin..chats WHERE fromid = 'TESTCH1'");
            var connection = new Connection();
            // Connecting registers each user from the query, which later sends need in order to
            // find the receiver's connection.
            Hub<ChatHub>(connection, "conn-ch1", "userId=TESTCH1&userName=Chat+One&userType=CRM").OnConnected().Wait();
            Hub<ChatHub>(connection, "conn-ch2", "userId=TESTCH2&userName=Chat+Two&userType=CRM").OnConnected().Wait();
            // The sending hub carries only the user id of conn-ch1, which is the check for a
            // sender that does not match.
            var hub = Hub<ChatHub>(connection, "conn-ch1", "userId=TESTCH1");
            hub.SendMsgToParticular("TESTCH1", "TESTNOBODY", "CRM", "lost"); // not connected: nothing is sent
            hub.SendMsgToParticular("TESTCH3", "TESTCH2", "CRM", "forged"); // another user than the connection's: nothing is sent
            hub.SendMsgToParticular("TESTCH1", "TESTCH2", "CRM", "hello");
            Hub<NotifyHub>(connection, "conn-n1", "userId=TESTCH1").BroadcastMsgToAll("Manager", "BRANCH", "market closes early");

            // Only the genuine chat reaches conn-ch2; the notice goes to the group named by login
            // type BRANCH.
            Assert.Equal(new[] { "hc-ChatHub.conn-ch2:recieveMessage(TESTCH1,TESTCH2,hello)", "hg-NotifyHub.BRANCH:recieveMessage(Manager,market closes early)" }, connection.Sent);
            // Polls up to 50 times 100 ms, five seconds in all, because the chat row is written
            // without the send waiting for it.
            for (int i = 0; i < 50 && Convert.ToInt32(Scalar("SELECT COUNT(*) FROM mcadmin..chats WHERE fromid = 'TESTCH1'")) == 0; i++) System.Threading.Thread.Sleep(100); // kept without waiting
            Assert.Equal(new[] { "Chat One|TESTCH2|Chat Two|hello" }, Rows(Table("SELECT fromname, toid, toname, msg FROM mcadmin..chats WHERE fromid = 'TESTCH1'"), "fromname,toid,toname,msg"));
        }

        [Fact]
        public void AmfiDataMergesTheSchemeListAndNseDataSendsTheSchemesAsCsv()
        {
            // Deleting the scheme first means the two rows below can only come from this run's
            // merge.
            Exec("DELETE FROM sh2526..mfschplans WHERE amfschcode = '112277'");
            InHost(() => Run(Open<AmfiData>(""), "Page_Load"));
            Assert.Equal("Success", Output());
            // Each ISIN of scheme 112277 is stored with its own plan code.
            Assert.Equal(new[] { "INF846K01172|P001122770", "INF846K01180|P001122771" }, Rows(Table("SELECT isincode, mfsplancd FROM sh2526..mfschplans WHERE amfschcode = '112277' ORDER BY isincode"), "isincode,mfsplancd"));

            InHost(() => Run(Open<NseData>(""), "Page_Load"));
            Assert.Contains("INF846K01164", Output());
            // The scheme list is sent as a CSV attachment named NseData.csv.
            Assert.Equal("attachment;filename=NseData.csv", HttpContext.Current.Response.Headers["content-disposition"]);
        }

        [Fact]
        public void ResponseHandlerPassesTheDecodedReplyToTheBackOffice()
        {
            string reply = "order_id=TRYORD01&order_status=Success&amount=100.00";
            // The reply is encrypted the way the gateway does it and posted as encResp, the field
            // the page decrypts.
            InHost(() => Run(Open<ResponseHandler>("", form: "encResp=" + new CCA.Util.CCACrypto().Encrypt(reply, "")), "Page_Load"));
            // the back office of the try setup (key data HDFC_REGISTERED_DOMAIN), whose page nginx passes to its stand-in
            Assert.Equal("http://127.0.0.1:8080/shrdbms/html/WebFundTransferResponse.swcx?" + reply, HttpContext.Current.Response.RedirectLocation);
        }

        [Fact]
        public void DigiLockerConnectSendsTheUserToSignInAndKeepsTheDocumentsHeComesBackWith()
        {
            string authorize = null, verifier = null;
            // The first load stores a code verifier in the session and redirects to the authorize
            // address.
            InHost(() => Run(Open<digiLockerConnect>(""), "Page_Load"));
            authorize = HttpContext.Current.Response.RedirectLocation;
            verifier = (string)HttpContext.Current.Session["digiLockerCodeVerifier"];
            Assert.StartsWith("http://127.0.0.1:" + (Environment.GetEnvironmentVariable("DIGILOCKER_PORT") ?? "8104"), authorize);

            var form = new Dictionary<string, string> { { "username", "tryuser" }, { "pin", "123456" } };
            // The authorize query parameters are copied into the sign-in form next to the login
            // fields.
            foreach (var q in new Uri(authorize).Query.TrimStart('?').Split('&')) form[q.Split('=')[0]] = Uri.UnescapeDataString(q.Split('=')[1]);
            string back; // the query DigiLocker sends the browser back with
            // AllowAutoRedirect is off so that the Location header of the reply can be read
            // directly.
            using (var http = new System.Net.Http.HttpClient(new System.Net.Http.HttpClientHandler { AllowAutoRedirect = false }))
                back = http.PostAsync(authorize.Split('?')[0], new System.Net.Http.FormUrlEncodedContent(form)).Result.Headers.Location.Query.TrimStart('?');

            InHost(() =>
            {
                var page = Open<digiLockerConnect>("", back);
                // Open attaches a new empty session, so the verifier and the callback address from
                // the first load are put back by hand.
                HttpContext.Current.Session["digiLockerCodeVerifier"] = verifier;
                HttpContext.Current.Session["digiLockerCallbackUrl"] = "http://127.0.0.1/eKYC/aadhaarKYC.aspx";
                Run(page, "Page_Load");
            });
            // After the exchange, the page sends the browser to the callback and keeps the PAN
            // document's URI in the session.
            Assert.Equal("http://127.0.0.1/eKYC/aadhaarKYC.aspx|in.gov.pan-PANCR-ABCDE1234F", HttpContext.Current.Response.RedirectLocation + "|" + HttpContext.Current.Session["uriPAN"]);
            Assert.Contains("TRY CLIENT", (string)HttpContext.Current.Session["eAadhaarXML"]);
        }

        [Fact]
        public void CommonRestApiSendsTheRequestAndGivesTheReply()
        {
            // The port comes from CVLKRA_PORT, or 8100 when it is unset.
            string endpoint = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("CVLKRA_PORT") ?? "8100") + "/int/getToken", reply = null, refused = null;
            InHost(() =>
            {
                // ErrorPage is opened only to set up a context and session for the API class.
                Open<ErrorPage>("");
                foreach (string password in new[] { "cvl-try-pass", "wrong" })
                {
                    var api = new CommonRestAPI { endpoint = endpoint, method = "POST", dataType = "json" };
                    api.addData("{\"username\":\"TRYBROKER01\",\"password\":\"" + password + "\"}");
                    // The refused call's reply is kept together with its result status.
                    if (password == "wrong") refused = api.sendRequest() + "|" + api.resultStatus; else reply = api.sendRequest();
                }
            });
            Assert.Contains("\"token\"", reply);
            Assert.DoesNotContain("\"token\"", refused);
        }

        [Fact]
        public void ChequeEntrySuggestsTheClientsOfTheLogin()
        {
            Exec("DELETE FROM sh2526..dlmast WHERE subcd = 'TESTCQ1'; INSERT INTO sh2526..dlmast (subcd, nse_alias, descr) VALUES ('TESTCQ1', 'UCCCQ1', 'Cheque Client')");
            List<string> items = null;
            InHost(() => { Run(Open<ChequeEntryAddEdit>(Manager), "Page_Load"); items = ChequeEntryAddEdit.GetCompletionList("Cheque Cl", 10); });
            // Each item is a serialized pair: First is the name followed by the subcd and the
            // nse_alias in brackets, and Second is the subcd.
            Assert.Equal(new[] { "{\"First\":\"Cheque Client [TESTCQ1] [UCCCQ1]\",\"Second\":\"TESTCQ1\"}" }, items);
            InHost(() => { Open<ChequeEntryAddEdit>("<clogintype>CLIENT</clogintype><username>TESTCL</username>"); items = ChequeEntryAddEdit.GetCompletionList("Cheque Cl", 10); });
            // A client login gets no suggestions.
            Assert.Empty(items); // a login the page does not let in
        }
    }
}
