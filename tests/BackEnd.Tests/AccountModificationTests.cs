/*
 * Drives the ReKYC account modification, account closure and KRA documents pages from tests,
 * without a web server, on a client session handed off from the back office. HandOff writes the
 * session row and builds an HttpContext with an in-process session; LoadPage and ClosurePage give
 * a page the controls its handlers read and call them by reflection. For the modification page,
 * Browse replays one browser request at a time: fresh controls, the shared clientSession, the list
 * items the last request bound, then the page's load and a handler; Change and Submit build on it.
 * Modify wraps a test in its own KYC folder and must run Client and a first Browse(false) before
 * any postback, since postbacks read the lists that first load stored.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.SessionState;
using System.Web.UI.HtmlControls;
using Connect_DotNet;
using DocumentFormat.OpenXml.Wordprocessing;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// The ReKYC account modification and account closure pages, driven through their Page_Load on
    /// a client session handed off from the back office (no licence row: the licence check refuses).
    /// </summary>
    [Collection("database")]
    public class AccountModificationTests : IDisposable
    {
        // Mono's DataSet.ReadXml, ServicePointManager and WebRequest read their configuration through the
        // web configuration while an HttpContext is set, which a test has no host for: they are loaded first.
        public AccountModificationTests()
        {
            // Clears any context an earlier test left, so the warm-up calls below run without one;
            // their results are discarded, only the loading they cause matters.
            HttpContext.Current = null;
            garvaNor.ssFunctions.GetDbTableName("DLMAST");
            System.Net.ServicePointManager.Expect100Continue.ToString();
            System.Net.WebRequest.Create("http://127.0.0.1/").Proxy.ToString();
            // Fails every test of the class early if the application's database engine came up
            // without its table data.
            Assert.NotNull(garvaNor.ssApp.oApp.oDbEngine.DataTbl);
        }

        /// <summary>
        /// Resets the context after each test; the class is in the "database" collection, so xUnit
        /// runs it serially with the other classes of that collection and the static context is not
        /// shared between running tests.
        /// </summary>
        public void Dispose()
        {
            HttpContext.Current = null;
        }

        /// <summary>
        /// Puts a back-office session in place and binds the application to it; the default URL is
        /// the ReKYC folder, and the KRA test passes a page's own URL.
        /// </summary>
        static void HandOff(string cSessionId, string cVars, string cUrl = "http://127.0.0.1/ReKYC/")
        {
            // Deletes before inserting, so the same session id can be handed off again on every
            // run; the user id is always TRYAM01 and the vars come from the caller.
            new SqlCommand("DELETE FROM admin..wwsession WHERE sessionid = @id; INSERT INTO admin..wwsession (sessionid, userid, vars) VALUES (@id, 'TRYAM01', @vars)",
                garvaNor.ssApp.oApp.oDbEngine.oConnection) { Parameters = { new SqlParameter("@id", cSessionId), new SqlParameter("@vars", cVars) } }.ExecuteNonQuery();
            // The request has an empty file name and query string; whatever the page writes goes
            // to a StringWriter that is never read.
            HttpContext.Current = new HttpContext(new HttpRequest("", cUrl, ""), new HttpResponse(new StringWriter()));
            // Attaches an in-process, cookie-mode, 20-minute, new and writable session named
            // "aspnet-session-am" to the context just made; it must come after the context exists.
            SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer("aspnet-session-am",
                new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            // The fixture's context takes the session, as CommonFunctions.NewSessionVars does with a new one.
            var app = (ssConnectApplication)ssConnApp.oApp;
            // The vars kept under the ASP.NET session id are deleted first, then the shared
            // application object becomes the session vars and takes the handed-off id, so nothing
            // from an earlier hand-off stays bound.
            Connect_DotNet.ssApp.oApp.DeleteSessionVars("aspnet-session-am");
            Connect_DotNet.ssApp.oApp.SessionVars = app;
            app.cSessionId = cSessionId;
        }

        /// <summary>
        /// Without a parsed view the page's control fields are null, so divMain, the error div and
        /// spanError are given fresh controls first; the two ReKYC pages name their error div
        /// differently, hence the parameter. Returns what Page_Load put in spanError.
        /// </summary>
        static string LoadPage(System.Web.UI.Page page, string divErrorName)
        {
            Type t = page.GetType();
            var spanError = new HtmlGenericControl("span");
            t.GetField("divMain", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, new HtmlGenericControl("div"));
            t.GetField(divErrorName, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, new HtmlGenericControl("div"));
            t.GetField("spanError", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, spanError);
            // DeclaredOnly finds only the page class's own Page_Load, not one of a base class; the
            // page is passed as the sender.
            t.GetMethod("Page_Load", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly).Invoke(page, new object[] { page, EventArgs.Empty });
            return spanError.InnerHtml;
        }

        /// <summary>
        /// Public and non-public instance members, so the helpers reach the pages' designer fields
        /// and protected handlers alike.
        /// </summary>
        const BindingFlags Members = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
        static readonly string Kept = Environment.GetEnvironmentVariable("SERVICES_DIR") ?? "/tmp/backend-services";

        /// <summary>
        /// A misspelled field name gives a NullReferenceException from GetField's null result
        /// rather than an assertion message.
        /// </summary>
        static void Set(object page, string field, object value) => page.GetType().GetField(field, Members).SetValue(page, value);

        /// <summary>
        /// An exception the method throws arrives wrapped in a TargetInvocationException, which
        /// Browse unwraps for thread aborts and Assert.ThrowsAny accepts as it is.
        /// </summary>
        static object Call(object page, string method, params object[] args) => page.GetType().GetMethod(method, Members).Invoke(page, args);

        /// <summary>
        /// Every "db.." in the text, string literals included, becomes the application's database
        /// name, so "FROM db..BANKMAST" with a database named sh2526 runs as "FROM
        /// sh2526..BANKMAST". Scalar mode returns the first column of the first row (null when
        /// there is none); otherwise the boxed count of affected rows.
        /// </summary>
        static object Sql(string cSql, bool scalar = false)
        {
            var cmd = new SqlCommand(cSql.Replace("db..", Connect_DotNet.ssConnApp.oApp.cDbName + ".."), garvaNor.ssApp.oApp.oDbEngine.oConnection);
            return scalar ? cmd.ExecuteScalar() : cmd.ExecuteNonQuery();
        }

        /// <summary>Runs the action with the INI of a home folder of its own ([KYC] lines given), the KYC base folder in it.</summary>
        static void WithKycFolder(string cKycLines, Action<string> action)
        {
            // Each call gets a new home folder named by a GUID, so tests never share an INI or KYC
            // folder; the old home is kept to be put back.
            string home = Path.Combine(Path.GetTempPath(), "am-home-" + Guid.NewGuid().ToString("N")), oldHome = garvaNor.ssApp.oApp.cHomeDir;
            Directory.CreateDirectory(home);
            // With cKycLines "HTMLtoPDF=Y" the INI reads "[KYC]", "BASE_FOLDER=<home>/kyc",
            // "HTMLtoPDF=Y"; with "" the last line is empty. The kyc folder itself is not created
            // here.
            File.WriteAllText(Path.Combine(home, "shrdbms_web.ini"), "[KYC]\nBASE_FOLDER=" + home + "/kyc\n" + cKycLines + "\n");
            // The home is swapped before the action and restored in the finally, so a failed
            // assertion still leaves the next test with the original home.
            garvaNor.ssApp.oApp.cHomeDir = home;
            try { action(home + "/kyc"); }
            finally { garvaNor.ssApp.oApp.cHomeDir = oldHome; }
        }

        /// <summary>
        /// Session vars of a client login; the back-office user case is made from them by switching
        /// clogintype to USER and dropping subcd.
        /// </summary>
        const string ClientVars = "<co>SH</co><accyear>2526</accyear><userfullname>Try Client</userfullname><username>TRYAM01</username><clogintype>CLIENT</clogintype>" +
            "<admindbname>admin</admindbname><dbname>sh2526</dbname><subcd>TRYAM01</subcd>";

        [Fact]
        public void AccountClosureEndsAtTheLicenceRefusal()
        {
            var page = new Connect_DotNet.ReKYC.accountClosure();
            HandOff("TESTAMCLOSE1", ClientVars);
            // No licence row exists, so the page stops at the licence check; StartsWith allows
            // text after the refusal.
            Assert.StartsWith("You do not have licence for ReKYC!", LoadPage(page, "divMainErrorMsg"));
        }

        [Fact]
        public void AccountModificationAsksABackOfficeUserToLogIn()
        {
            var page = new Connect_DotNet.ReKYC.accountModification();
            // A USER login without a subcd is refused before the licence check, with this exact
            // message.
            HandOff("TESTAMUSER1", ClientVars.Replace("<clogintype>CLIENT</clogintype>", "<clogintype>USER</clogintype>").Replace("<subcd>TRYAM01</subcd>", ""));
            Assert.Equal("You must Login to modify your account!", LoadPage(page, "divErrorMsg"));
        }

        [Fact]
        public void AccountModificationEndsAtTheLicenceRefusal()
        {
            var page = new Connect_DotNet.ReKYC.accountModification();
            HandOff("TESTAMMODIFY1", ClientVars);
            Assert.StartsWith("You do not have licence for ReKYC!", LoadPage(page, "divErrorMsg"));
        }

        [Fact]
        public void WordTokenSplitOverRunsIsReplaced()
        {
            // The first token is split over two runs, "##Na" and "me## end", so a search run by
            // run would miss it; the second lies whole in one run.
            var body = new Body(new Paragraph(new Run(new Text("Name: ##Na")), new Run(new Text("me## end"))),
                new Paragraph(new Run(new Text("UCC ##UCC##"))));

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Name##", "Asha");
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##UCC##", "TRYAM01");

            // InnerText joins the paragraph's runs, so "Name: Asha end" holds only if the token
            // was replaced across the split and no stray "##" was left.
            Assert.Equal("Name: Asha end", body.Elements<Paragraph>().First().InnerText);
            Assert.Equal("UCC TRYAM01", body.Elements<Paragraph>().Last().InnerText);
        }
        /// <summary>
        /// Gives every control the closure handlers read a fresh value: hidden flags and location
        /// "1", text fields "TRYAM01", a reason, Trading ticked, Depository not, and an empty
        /// depository list.
        /// </summary>
        static Connect_DotNet.ReKYC.accountClosure ClosurePage(string cSessionId)
        {
            var page = new Connect_DotNet.ReKYC.accountClosure();
            HandOff(cSessionId, ClientVars);
            foreach (string field in new[] { "hdnBtnSubmiClicked", "hdnBtnOTPClicked", "hdnLatitude", "hdnLongitude", "hdnTimestamp" })
                Set(page, field, new HtmlInputHidden { Value = "1" });
            foreach (string field in new[] { "tradingucc", "tradingname", "tradingLedgerbalance", "txtOTP" }) Set(page, field, new HtmlInputText { Value = "TRYAM01" });
            foreach (string field in new[] { "divMainErrorMsg", "divMain", "spanError", "divOTPValidate", "divLoading", "spanOTP", "spanMsg" }) Set(page, field, new HtmlGenericControl("div"));
            Set(page, "tradingClosureReason", new HtmlTextArea { InnerHtml = "Moving abroad" });
            var types = new System.Web.UI.WebControls.CheckBoxList();
            types.Items.Add("Trading"); types.Items.Add("Depository"); types.Items[0].Selected = true;
            Set(page, "chblAccountType", types);
            Set(page, "chblDepositories", new System.Web.UI.WebControls.CheckBoxList());
            return page;
        }

        [Fact]
        public void ATradingAccountClosureIsSavedWithItsFormPdf()
        {
            // Passes "" so the INI has no HTMLtoPDF line; the test still finds the .htm beside the
            // PDF.
            WithKycFolder("", kyc =>
            {
                var page = ClosurePage("TESTAMCLOSE2");

                Call(page, "btnSubmit_Click", page, EventArgs.Empty);

                // The handler leaves the new closure id and the PDF's path in the session, which
                // is all the test has to find its rows and files.
                string closureId = Convert.ToString(HttpContext.Current.Session["closureId"]), pdf = (string)HttpContext.Current.Session["Pdfpath"];
                Assert.Equal("Trading", Sql("SELECT type FROM db..REKYC_CLOSUREDET WHERE closureId = " + closureId, true));
                // ChangeExtension swaps only the extension, e.g. "/k/1.pdf" gives "/k/1.htm".
                Assert.Contains("reason: Moving abroad</p>", File.ReadAllText(Path.ChangeExtension(pdf, ".htm")));
                // A PDF file begins with the "%PDF" header, which ReadAllText shows as plain
                // characters.
                Assert.StartsWith("%PDF", File.ReadAllText(pdf));
            });
        }

        [Fact]
        public void AClosureWithoutTheLocationSavesNoRequest()
        {
            var page = ClosurePage("TESTAMCLOSE4");
            // An empty latitude is the only difference from a full submit.
            Set(page, "hdnLatitude", new HtmlInputHidden());
            // Comparing the highest closure id before and after shows no row was added;
            // Assert.Equal compares the boxed values, DBNull included when the table is empty.
            object last = Sql("SELECT MAX(closureId) FROM db..REKYC_CLOSURE", true);
            Call(page, "btnSubmit_Click", page, EventArgs.Empty);
            Assert.Equal(last, Sql("SELECT MAX(closureId) FROM db..REKYC_CLOSURE", true));
        }

        [Fact]
        public void OnlyTheRightClosureOtpLeadsToTheESign()
        {
            var page = ClosurePage("TESTAMCLOSE3");
            // The page keeps the OTP as Base64 of its UTF-8 text, so it is stored that way; the
            // wrong entry below differs only in its last digit.
            HttpContext.Current.Session["closureOTP"] = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("482913"));
            HttpContext.Current.Session["Pdfpath"] = "/tmp/closure.pdf";
            Set(page, "hdnBtnOTPClicked", new HtmlInputHidden { Value = "2" });
            Set(page, "txtOTP", new HtmlInputText { Value = "482914" });

            Call(page, "btnOTP_Click", page, EventArgs.Empty);

            // A wrong OTP leaves the PDF path in the session, so the client can try again.
            Assert.Equal("/tmp/closure.pdf", HttpContext.Current.Session["Pdfpath"]);
            // No display style was set on the loading div, i.e. the page did not move on.
            Assert.Null(((HtmlGenericControl)page.GetType().GetField("divLoading", Members).GetValue(page)).Style["display"]);

            Set(page, "txtOTP", new HtmlInputText { Value = "482913" });
            // The right OTP goes past the check into the e-sign step, which throws here; the
            // assertion after it shows the PDF path was taken from the session on that path before
            // the exception.
            Assert.ThrowsAny<Exception>(() => Call(page, "btnOTP_Click", page, EventArgs.Empty));
            Assert.Null(HttpContext.Current.Session["Pdfpath"]);
        }
        [Fact]
        public void ANewBankAccountVerifiedByCashfreeFindsItsBankByIfscAndMicr()
        {
            // Seeds bank TAM1 with the same IFSC but another MICR than the verified account, so
            // finding by IFSC alone would give two candidates.
            Sql("DELETE FROM db..BANKMAST WHERE BANKCD IN ('TAM1', 'TAM2');" +
                "INSERT INTO db..BANKMAST (BANKCD, DESCR, RTGS, MICRNO) VALUES ('TAM1', 'HDFC BANK', 'HDFC0000123', '400240001')"); // beside the try data's HDFC branch (MICR 400240002)
            var page = new Connect_DotNet.ReKYC.accountModification();
            HandOff("TESTAMBANK1", ClientVars);
            var banks = new System.Web.UI.WebControls.DropDownList();
            Set(page, "cmbBanks", banks);
            Set(page, "txtBankIFSC", new HtmlInputText { Value = "HDFC0000123" });
            Set(page, "txtBankAcNo", new HtmlInputText { Value = "50100123456789" });
            Set(page, "hdnBankValidation", new HtmlInputHidden { Value = "CashFreeAPI" });

            // The hidden field names the verification route; the handler fills cmbBanks and the
            // session from its answer.
            Call(page, "btnFindBank_Click", page, EventArgs.Empty);

            // Assert.Single fails unless exactly one bank was bound, then its value is checked, so
            // the MICR must have ruled out TAM1.
            Assert.Equal("HDFC", Assert.Single(banks.Items.Cast<System.Web.UI.WebControls.ListItem>()).Value);
            // The session keeps the verified data pipe-separated: bank code, name, IFSC, MICR,
            // account number, holder name, then more.
            Assert.StartsWith("HDFC|HDFC BANK|HDFC0000123|400240002|50100123456789|RAVI KUMAR TIWARI|", (string)HttpContext.Current.Session["BankVerificationAPIdata"]);
        }
        [Fact]
        public void KraDocumentsSendsTheClientToConfirmDetailsWhereTheStepNowIs()
        {
            var page = new Connect_DotNet.ReKYC.kraDocuments();
            HandOff("TESTAMKRA1", ClientVars, "http://127.0.0.1/ReKYC/kraDocuments.aspx");
            // SetContext binds the page to the current context, so its Response is the one whose
            // redirect location is asserted.
            typeof(System.Web.UI.Page).GetMethod("SetContext", Members).Invoke(page, new object[] { HttpContext.Current });

            OtherTests.AsHosted(() => Call(page, "Page_Load", page, EventArgs.Empty));

            // Only the end is checked, so the redirect may be relative or absolute.
            Assert.EndsWith("/ConfirmDetails.aspx", HttpContext.Current.Response.RedirectLocation);
        }

        // The page past its login and licence checks, as the client's browser drives it: each request a new page (its controls
        // as the view declares them) on the client's session, a postback carrying the posted values and files.

        static SessionStateItemCollection clientSession;

        /// <summary>The items of the lists as the last request left them (a postback's view state gives them back).</summary>
        static System.Collections.Generic.Dictionary<string, System.Web.UI.WebControls.ListItem[]> boundLists;

        /// <summary>A browser request as the web server hands it over: a GET, or a multipart POST with its files.</summary>
        class BrowserRequest : System.Web.Hosting.SimpleWorkerRequest
        {
            /// <summary>
            /// body stays null for a GET; the boundary is written both between the parts and into
            /// the Content-Type header.
            /// </summary>
            readonly byte[] body; const string Boundary = "----amtestboundary";
            /// <summary>
            /// The request maps to the page under "/" with the temporary folder as its physical
            /// root and no query string. Null files means a GET; an empty array still makes a POST
            /// whose body is only "------amtestboundary--\r\n".
            /// </summary>
            public BrowserRequest(TextWriter output, (string name, string fileName, byte[] content)[] files) : base("/", Path.GetTempPath(), "ReKYC/accountModification.aspx", "", output)
            {
                if (files == null) return;
                var ms = new MemoryStream();
                void Write(string text) { byte[] b = System.Text.Encoding.UTF8.GetBytes(text); ms.Write(b, 0, b.Length); }
                foreach (var f in files)
                {
                    // Each file becomes one part headed by its form field name and file name,
                    // typed as raw octets.
                    Write("--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\"; filename=\"" + f.fileName + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
                    ms.Write(f.content, 0, f.content.Length);
                    Write("\r\n");
                }
                // The closing boundary carries the trailing "--" that ends a multipart body.
                Write("--" + Boundary + "--\r\n");
                body = ms.ToArray();
            }
            /// <summary>
            /// The verb follows from whether a body was built, never from the caller directly.
            /// </summary>
            public override string GetHttpVerbName() => body == null ? "GET" : "POST";
            public override byte[] GetPreloadedEntityBody() => body;
            public override int GetPreloadedEntityBodyLength() => body == null ? 0 : body.Length;
            public override bool IsEntireEntityBodyIsPreloaded() => body != null;
            /// <summary>
            /// Only a POST answers the Content-Type and Content-Length headers; every other header
            /// is reported absent.
            /// </summary>
            public override string GetKnownRequestHeader(int index) => body == null ? null : index == HeaderContentType ? "multipart/form-data; boundary=" + Boundary :
                index == HeaderContentLength ? body.Length.ToString() : null;
            /// <summary>
            /// Every virtual path maps to the temporary folder.
            /// </summary>
            public override string MapPath(string virtualPath) => Path.GetTempPath();
        }

        /// <summary>The client TRYAM01 logged in (back-office session <paramref name="cSessionId"/>), a session of its own.</summary>
        static void Client(string cSessionId)
        {
            // A fresh session item collection stands for the browser's session; every Browse until
            // the next Client call reuses it, so OTPs and tables the page stores carry from
            // request to request.
            HandOff(cSessionId, ClientVars);
            clientSession = new SessionStateItemCollection();
        }

        /// <summary>
        /// Loads the page as the browser asks for it (a postback with the values <paramref name="post"/> sets and the files), and
        /// runs what the page's load runs past its login and licence checks and then the handler, if one is named.
        /// </summary>
        static Connect_DotNet.ReKYC.accountModification Browse(bool postBack, Action<Connect_DotNet.ReKYC.accountModification> post = null, string handler = null,
            params (string name, string fileName, byte[] content)[] files)
        {
            // Each call is one request: the old context is cleared so the page is built without
            // one, then a new context gets an HttpApplication instance and the shared
            // clientSession.
            HttpContext.Current = null;
            var page = new Connect_DotNet.ReKYC.accountModification();
            var context = HttpContext.Current = new HttpContext(new BrowserRequest(new StringWriter(), postBack ? files : null)) { ApplicationInstance = new HttpApplication() };
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("aspnet-session-am", clientSession, new HttpStaticObjectsCollection(),
                20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            // Rebinds the application object as the session vars each request, as HandOff first
            // did.
            Connect_DotNet.ssApp.oApp.SessionVars = (ssConnectApplication)ssConnApp.oApp;
            typeof(System.Web.UI.Page).GetMethod("SetContext", Members).Invoke(page, new object[] { context });
            // IsPostBack is forced through the private field, since the request alone does not set
            // it here.
            typeof(System.Web.UI.Page).GetField("isPostBack", Members).SetValue(page, postBack);
            // Every control field of the page class gets a new control of its declared type, named
            // by the field, so no value typed in an earlier request survives. Only the
            // AsyncFileUpload controls are added to the page's control tree.
            foreach (FieldInfo field in page.GetType().GetFields(Members | BindingFlags.DeclaredOnly).Where(f => typeof(System.Web.UI.Control).IsAssignableFrom(f.FieldType)))
            {
                var control = (System.Web.UI.Control)Activator.CreateInstance(field.FieldType);
                control.ID = field.Name;
                if (control is AjaxControlToolkit.AsyncFileUpload) page.Controls.Add(control);
                field.SetValue(page, control);
            }
            // The lists then get their options as the view declares them.
            ViewOptions(page, "ReKYC/accountModification.aspx");
            var lists = page.GetType().GetFields(Members | BindingFlags.DeclaredOnly).Where(f => typeof(System.Web.UI.WebControls.ListControl).IsAssignableFrom(f.FieldType));
            // On a postback the items the last request left replace the declared ones, as view
            // state would. They are copied with text and value only, so no selection carries over.
            // A postback before any Browse in the process would find boundLists null.
            if (postBack)
                foreach (FieldInfo list in lists.Where(l => boundLists.ContainsKey(l.Name)))
                {
                    ((System.Web.UI.WebControls.ListControl)list.GetValue(page)).Items.Clear();
                    ((System.Web.UI.WebControls.ListControl)list.GetValue(page)).Items.AddRange(boundLists[list.Name].Select(i => new System.Web.UI.WebControls.ListItem(i.Text, i.Value)).ToArray());
                }
            // The caller's posted values go in after the lists are restored, so Pick can choose an
            // item a handler bound earlier.
            post?.Invoke(page);
            OtherTests.AsHosted(() =>
            {
                try
                {
                    // Runs the page's load path past its login and licence checks, then the
                    // handler; "…UploadedComplete" handlers get AsyncFileUploadEventArgs, e.g.
                    // "nomDocAsyncFileUpload_UploadedComplete", the others EventArgs.Empty.
                    Call(page, "loadModificationRequests");
                    if (handler != null) Call(page, handler, page, handler.EndsWith("UploadedComplete") ? new AjaxControlToolkit.AsyncFileUploadEventArgs() : EventArgs.Empty);
                }
                catch (TargetInvocationException e) when (e.InnerException is System.Threading.ThreadAbortException) { System.Threading.Thread.ResetAbort(); }
            });
            // The snapshot is taken after the handler, so the banks Find bank bound are offered on
            // the next postback.
            boundLists = lists.ToDictionary(l => l.Name, l => ((System.Web.UI.WebControls.ListControl)l.GetValue(page)).Items.Cast<System.Web.UI.WebControls.ListItem>().ToArray());
            return page;
        }

        /// <summary>
        /// Sets Value through dynamic on whatever control the field holds, hidden or text input
        /// alike; a control without a Value property fails at run time.
        /// </summary>
        static void Type(object page, string field, string value) => ((dynamic)page.GetType().GetField(field, Members).GetValue(page)).Value = value;

        /// <summary>The option the client picked in a list: one the page bound or its view declares (none else can be posted).</summary>
        static void Pick(object page, string list, string value)
        {
            // Refuses an option the list does not offer, as a browser could not post it, with the
            // list and value in the message.
            var control = (System.Web.UI.WebControls.ListControl)page.GetType().GetField(list, Members).GetValue(page);
            Assert.True(control.Items.FindByValue(value) != null, list + " does not offer " + value);
            // Selection is cleared first, so even a CheckBoxList ends with exactly the one picked
            // item.
            control.ClearSelection();
            control.Items.FindByValue(value).Selected = true;
        }

        /// <summary>Gives the page's lists the options that its view (<paramref name="aspx"/>, below the web root) declares.</summary>
        internal static void ViewOptions(object page, string aspx)
        {
            // The view is read from the web project's source, four levels above the test binaries.
            // A list tag matches up to the closing tag of the same name (the \1 back-reference)
            // and must not be self-closing.
            string view = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "../../../../002_ConnectDotNet/src", aspx));
            foreach (Match list in Regex.Matches(view, "<(asp:DropDownList|asp:RadioButtonList|asp:CheckBoxList|dx:ASPxComboBox|select) [^>]*?id=\"(\\w+)\"[^>]*(?<!/)>(.*?)</\\1>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                foreach (Match option in Regex.Matches(list.Groups[3].Value, "<(asp:ListItem|option)([^>]*?)(/>|>([^<]*)</\\1>)", RegexOptions.IgnoreCase))
                {
                    // Attribute names match case-insensitively, so value= and Value= both count.
                    string Attribute(string name) { Match m = Regex.Match(option.Groups[2].Value, name + "=\"([^\"]*)\"", RegexOptions.IgnoreCase); return m.Success ? m.Groups[1].Value : null; }
                    // Text comes from the element's content, else its Text attribute, else ""; the
                    // value from Value, else the text. <option value="IN">India</option> gives
                    // text "India", value "IN"; <asp:ListItem Text="PAN" /> gives "PAN" for both.
                    string text = option.Groups[4].Success ? option.Groups[4].Value.Trim() : Attribute("Text") ?? "";
                    object control = page.GetType().GetField(list.Groups[2].Value, Members).GetValue(page);
                    (control is System.Web.UI.WebControls.ListControl c ? c.Items : ((HtmlSelect)control).Items).Add(new System.Web.UI.WebControls.ListItem(text, Attribute("Value") ?? text));
                }
        }

        /// <summary>Picks a change (the view's addChange): its type and value posted back.</summary>
        static Connect_DotNet.ReKYC.accountModification Change(string modType, Action<Connect_DotNet.ReKYC.accountModification> post = null,
            params (string name, string fileName, byte[] content)[] files) =>
            Browse(true, page => { Type(page, "hdnModType", modType); post?.Invoke(page); }, files.Any(f => f.name.EndsWith("AsyncFileUpload")) ? files.First(f => f.name.EndsWith("AsyncFileUpload")).name + "_UploadedComplete" : null, files);

        /// <summary>
        /// Submit (the view's submitModificationRequests): the listed changes are saved with the form PDF and the page hands it on
        /// to e-sign; gives the request id, the form's text (HTML route) and the hand-off's parts (REKYCMOD, id, PDF, coordinates).
        /// </summary>
        static (string requestId, string form, string[] esign) Submit(Action<Connect_DotNet.ReKYC.accountModification> post = null,
            params (string name, string fileName, byte[] content)[] files)
        {
            // No handler is named: the submit hidden field, the location and the caller's values
            // make the page's load path submit the listed changes.
            var page = Browse(true, p =>
            {
                Type(p, "hdnBtnSubmitModificationRequestsClicked", "1");
                Type(p, "hdnLatitude", "18.52"); Type(p, "hdnLongitude", "73.85"); Type(p, "hdnTimestamp", "2026-12-18T10:00:00Z");
                post?.Invoke(p);
            }, null, files);
            string location = HttpContext.Current.Response.RedirectLocation;
            // When no redirect happened, the message of the page's error dialog is shown in the
            // assertion.
            Assert.True(location != null, "no hand-off: " + ((HtmlInputHidden)page.GetType().GetField("hdnErrorMsgModalOpen", Members).GetValue(page)).Value);
            Assert.Contains("/ReKYC/pdfEsign.aspx?qsdata=", location);
            // Skips the seven characters of "qsdata=", URL-decodes the rest, reads it with
            // getQSdata and splits it on "####"; part 0 is the request type, 1 the request id, 2
            // the PDF path.
            string[] esign = Connect_DotNet.eKYC.eKYCfunctions.getQSdata(HttpUtility.UrlDecode(location.Substring(location.IndexOf("qsdata=") + 7)), false).Split(new[] { "####" }, StringSplitOptions.None);
            Assert.True(esign[0] == "REKYCMOD", location);
            Assert.StartsWith("%PDF", File.ReadAllText(esign[2]));
            // The HTML route leaves the form's .htm beside the PDF; on the Word route there is
            // none and the form text is "".
            string htm = Path.ChangeExtension(esign[2], ".htm");
            return (esign[1], File.Exists(htm) ? File.ReadAllText(htm) : "", esign);
        }

        /// <summary>Runs the test's requests with the HTML form templates (or, with <paramref name="cKycLines"/> "", the Word form).</summary>
        static void Modify(string cSessionId, Action test, string cKycLines = "HTMLtoPDF=Y")
        {
            // By default the INI takes the HTML route; tests passing "" use the Word form.
            WithKycFolder(cKycLines, kyc =>
            {
                // The ReKYC form templates are copied into the KYC folder before any request needs
                // them.
                CommonFunctions.CopyFolder(Path.Combine(AppContext.BaseDirectory, "../../../../002_ConnectDotNet/db/ReKYC"), kyc + "/ReKYC");
                Client(cSessionId);
                // The first load binds the lists and fills boundLists, which every postback of the
                // test needs.
                Browse(false);
                test();
            });
        }

        /// <summary>A value of the saved rows (the query's @id: the request id).</summary>
        static string Saved(string cSql, string requestId) => Convert.ToString(Sql(cSql.Replace("@id", requestId), true));

        /// <summary>
        /// A blank 40 by 20 image saved as PNG, enough for an uploaded proof file.
        /// </summary>
        static byte[] Png()
        {
            var image = new MemoryStream();
            new System.Drawing.Bitmap(40, 20).Save(image, System.Drawing.Imaging.ImageFormat.Png);
            return image.ToArray();
        }

        /// <summary>
        /// A PDF with one empty page; false keeps the stream open for ToArray.
        /// </summary>
        static byte[] Pdf()
        {
            var pdf = new PdfSharp.Pdf.PdfDocument();
            pdf.AddPage();
            var ms = new MemoryStream();
            pdf.Save(ms, false);
            return ms.ToArray();
        }

        [Fact]
        public void TheFirstLoadShowsTheClientsDataAccountsAndSegments()
        {
            // The first load runs without Modify, so it uses the application's own home and INI.
            Client("TESTAMSHOW1");
            var page = Browse(false);

            // Reads the HTML the page put in a span after the load.
            string Shown(string span) => ((HtmlGenericControl)page.GetType().GetField(span, Members).GetValue(page)).InnerHtml;
            Assert.Equal("Try Client", Shown("spanName"));
            Assert.Equal("9876500000", ((HtmlInputText)page.GetType().GetField("txtMobileOld", Members).GetValue(page)).Value);
            Assert.Contains("TRYB0000123-50100000000101-Primary", Shown("spanBankDetails"));
            Assert.StartsWith("Try AM Nominee-100", Shown("spanNomination"));
            Assert.Contains("Pick the details to change", Shown("divInstructionContent"));
            // The client's depository accounts are kept in the session as a table, one row per
            // account; here one Primary account.
            Assert.Equal("IN30099910000101|Primary|TRY DEPOSITORY PARTICIPANT", string.Join(";", ((DataTable)clientSession["dtDP"]).Select().Select(r => r["ID"] + "|" + r["TYPE"] + "|" + r["DPName"])));
            var segments = (System.Web.UI.WebControls.CheckBoxList)page.GetType().GetField("chblSegments", Members).GetValue(page);
            // The segment list offers its items by their encoded values, the form Pick uses later.
            Assert.Contains("NFO#03##FO#NSE", segments.Items.Cast<System.Web.UI.WebControls.ListItem>().Select(i => i.Value));
        }

        [Fact]
        public void ANewMobileConfirmedByItsOtpIsSavedOnTheWordFormAndHandedToESign()
        {
            Modify("TESTAMMOBILE1", () =>
            {
                // The hidden field's value picks the step, sending the OTP or checking it; the
                // sent OTP is read back from the session and from the SMS log.
                Browse(true, p => { Type(p, "hdnBtnUpdateMobileClicked", Connect_DotNet.ReKYC.accountModification.sentOTP); Type(p, "txtMobile", "9876512345"); }, "btnUpdateMobile_Click");
                string otp = (string)clientSession["mobileOTP"];
                Assert.EndsWith("|919876512345||OTP " + otp + " for TRYAM01 - Try Broking Ltd", File.ReadAllLines(Path.Combine(Kept, "sms", "sent.txt")).Last(l => l.Contains(otp)));
                // Whichever of "000000" and "111111" differs from the real OTP is entered, so the
                // wrong one is never right by chance.
                Browse(true, p => { Type(p, "hdnBtnUpdateMobileClicked", Connect_DotNet.ReKYC.accountModification.validateOTP); Type(p, "txtMobileOTP", otp == "000000" ? "111111" : "000000"); }, "btnUpdateMobile_Click");
                // A wrong OTP leaves the OTP in the session for another try; the right one removes
                // it.
                Assert.Equal(otp, clientSession["mobileOTP"]);
                Browse(true, p => { Type(p, "hdnBtnUpdateMobileClicked", Connect_DotNet.ReKYC.accountModification.validateOTP); Type(p, "txtMobileOTP", otp); }, "btnUpdateMobile_Click");
                Assert.Null(clientSession["mobileOTP"]);
                Change(Connect_DotNet.ReKYC.accountModification.typeUpdateMobile);   // addUpdateMobileRequest(), which the right OTP sends back

                // The old mobile is posted again, since every request gets fresh controls.
                var saved = Submit(p => Type(p, "txtMobileOld", "9876500000"));

                // isKRA is cast to int so it reads 1, not a bit, in the joined string.
                Assert.Equal("9876512345|1", Saved("SELECT m.newMobile + '|' + CAST(CAST(r.isKRA AS int) AS varchar) FROM db..REKYCMOD_MOBILE m JOIN db..REKYCMOD_REQUESTS r ON r.requestId = m.requestId WHERE m.requestId = @id", saved.requestId));
                Assert.True(File.Exists(saved.esign[3]));
            }, "");
        }

        // The Word route (the app's INI has no HTMLtoPDF=Y): the kept adult nominee's DOB is the back office's 1900-01-01.
        [Fact]
        public void AWordFormKeepingTheAdultNomineeHoldsTheAddedBankDematAccountAndMinorsGuardian()
        {
            Modify("TESTAMWORD1", () =>
            {
                // Find bank runs first to bind cmbBanks, whose items are then copied into the
                // Change request.
                var found = Browse(true, p => Type(p, "txtBankIFSC", "TRYB0000123"), "btnFindBank_Click");
                var bound = ((System.Web.UI.WebControls.DropDownList)found.GetType().GetField("cmbBanks", Members).GetValue(found)).Items.Cast<System.Web.UI.WebControls.ListItem>().ToArray();
                Change(Connect_DotNet.ReKYC.accountModification.typeAddBank, p =>
                {
                    Type(p, "txtBankIFSC", "TRYB0000123"); Type(p, "txtBankAcNo", "50100000000303"); Type(p, "txtBankAcName", "Try Client");
                    Type(p, "selectBankType", "Secondary"); Type(p, "selectBankValidationType", "Cancelled Cheque");
                    var banks = (System.Web.UI.WebControls.DropDownList)p.GetType().GetField("cmbBanks", Members).GetValue(p);
                    banks.Items.AddRange(bound.Select(i => new System.Web.UI.WebControls.ListItem(i.Text, i.Value)).ToArray());   // the find's list, as the view state gives it back
                    banks.SelectedIndex = 0;
                }, ("bankValidationAsyncFileUpload", "cheque.png", Png()));
                Change(Connect_DotNet.ReKYC.accountModification.typeAddDP, p => { Type(p, "txtDPID", "IN300999"); Type(p, "txtDPClientID", "20000303"); },
                    ("dpClientMasterAsyncFileUpload", "cml.pdf", Pdf()));
                // Both nominee files are uploaded on requests of their own before the nominee is
                // added, as the browser's asynchronous uploads would.
                Browse(true, p => { Type(p, "hdnNomineeMode", "Add"); Type(p, "hdnAddNomineeValue", "1"); }, "nomDocAsyncFileUpload_UploadedComplete", ("nomDocAsyncFileUpload", "meera-pan.png", Png()));
                Browse(true, p => { Type(p, "hdnNomineeMode", "Add"); Type(p, "hdnAddNomineeValue", "1"); }, "nomMinorGuardianDocAsyncFileUpload_UploadedComplete", ("nomMinorGuardianDocAsyncFileUpload", "guardian-pan.png", Png()));
                Change(Connect_DotNet.ReKYC.accountModification.typeAddNominee, p =>
                {
                    Type(p, "hdnAddNomineeValue", "2"); Type(p, "txtNomName", "Meera Client"); Type(p, "txtNomRelation", "Daughter"); Type(p, "txtNomPercent", "50");
                    Type(p, "txtNomIDNo", "ABCPM1234K"); Type(p, "dtNomDateofBirth", "2015-06-01");
                    ((HtmlInputCheckBox)p.GetType().GetField("chkNomIsMinor", Members).GetValue(p)).Checked = true;
                    Type(p, "txtNomMinorGuardianName", "Try Guardian"); Type(p, "txtNomMinorGuardianRelation", "Father"); Type(p, "txtNomMinorGuardianIDNo", "ABCPG1234K");
                    Pick(p, "cmbNomIdType", "PAN"); Pick(p, "cmbNomMinorGuardianIdType", "PAN");   // the view's options
                });

                var saved = Submit(p => Pick(p, "cmbNomIdType", "PAN"));

                string form;   // the PDF's text: the filled Word form, then the pages of the files added to it
                // Reads the text of every page of the handed-on PDF with PdfPig, joined by line
                // breaks.
                using (var pdf = UglyToad.PdfPig.PdfDocument.Open(saved.esign[2])) form = string.Join("\n", pdf.GetPages().Select(page => page.Text));
                Assert.Contains("Nominee 1 new: Try AM Nominee", form);
                Assert.Contains("Secondary bank 1 new: TRY BANK LTD 50100000000303", form);
                Assert.Contains("Secondary DP 1 new: TRY DEPOSITORY PARTICIPANT IN300999 20000303", form);
                Assert.Contains("Nominee 2 a minor born 01-06-2015, guardian: Try Guardian (Father)", form);
            }, "");
        }

        [Fact]
        public void ANewEmailConfirmedByItsOtpIsSavedAndHandedToESign()
        {
            Modify("TESTAMMAIL1", () =>
            {
                Browse(true, p => { Type(p, "hdnBtnUpdateEmailClicked", Connect_DotNet.ReKYC.accountModification.sentOTP); Type(p, "txtEmail", "new.try@example.com"); }, "btnUpdateEmail_Click");
                string otp = (string)clientSession["emailOTP"];
                // The newest mail by file name is taken as the OTP mail.
                string mail = File.ReadAllText(new DirectoryInfo(Path.Combine(Kept, "mail")).GetFiles("*.eml").OrderBy(f => f.Name).Last().FullName);
                Assert.Contains("To: new.try@example.com", mail);
                // The body follows the first blank line of the mail and is Base64-encoded UTF-8
                // text, which is decoded before looking for the OTP.
                Assert.Contains(" is " + otp, System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(mail.Substring(mail.IndexOf("\r\n\r\n")).Trim())));
                Browse(true, p => { Type(p, "hdnBtnUpdateEmailClicked", Connect_DotNet.ReKYC.accountModification.validateOTP); Type(p, "txtEmailOTP", otp); }, "btnUpdateEmail_Click");
                Assert.Null(clientSession["emailOTP"]);
                Change(Connect_DotNet.ReKYC.accountModification.typeUpdateEmail);

                var saved = Submit();

                Assert.Equal("new.try@example.com", Saved("SELECT newEmail FROM db..REKYCMOD_EMAIL WHERE requestId = @id", saved.requestId));
            });
        }

        [Fact]
        public void ANewAddressIsSavedWithItsProofAsPermanentAndCorrespondenceAddress()
        {
            Modify("TESTAMADDR1", () =>
            {
                // The same values are posted on the Change and the Submit request, because each
                // request starts with fresh controls.
                Action<Connect_DotNet.ReKYC.accountModification> address = p =>
                {
                    Type(p, "txtAddress1", "14 FC Road"); Type(p, "txtAddressCity", "Pune"); Type(p, "txtAddressPincode", "411004");
                    Pick(p, "cmbAddressState", "27"); Pick(p, "cmbAddressCountry", "IN"); Pick(p, "cmbAddressProof", "Aadhaar"); Pick(p, "cmbCorrAddressProof", "Aadhaar");
                    ((HtmlInputCheckBox)p.GetType().GetField("chkCorrAddrSameAsPerm", Members).GetValue(p)).Checked = true;
                };
                Change(Connect_DotNet.ReKYC.accountModification.typeUpdateAddress, address);

                var saved = Submit(address, ("AddressProofFile", "light-bill.png", Png()));

                // The correspondence address repeats the permanent one because the
                // same-as-permanent box was ticked.
                Assert.Equal("14 FC Road|Pune|411004|27|14 FC Road|Aadhaar|light-bill.png", Saved("SELECT ADD1 + '|' + CITY + '|' + PIN + '|' + STATE + '|' + COR_ADD1 + '|' + COR_AddPrf + '|' + COR_AddPrfFileName FROM db..REKYCMOD_ADDRESS WHERE requestId = @id", saved.requestId));
                Assert.Contains("14 FC Road", saved.form);
            });
        }

        [Fact]
        public void ANewDateOfBirthIsSavedWithItsProofFile()
        {
            Modify("TESTAMDOB1", () =>
            {
                Change(Connect_DotNet.ReKYC.accountModification.typeUpdateDOB, p => Type(p, "dtDateofBirth", "1985-08-16"));

                // The date and proof are posted again with the file on the Submit request.
                var saved = Submit(p => { Type(p, "dtDateofBirth", "1985-08-16"); Pick(p, "cmbDateofBirthProof", "PAN"); }, ("DOBProofFile", "pan.png", Png()));

                Assert.Equal("1985-08-16|PAN|pan.png", Saved("SELECT CAST(CAST(DOB AS date) AS varchar) + '|' + DOBPrf + '|' + DOBPrfFileName FROM db..REKYCMOD_DOB WHERE requestId = @id", saved.requestId));
            });
        }

        [Fact]
        public void ANewIncomeRangeIsSavedWithItsTwoProofsAsARequestWithoutKraChange()
        {
            Modify("TESTAMINC1", () =>
            {
                Action<Connect_DotNet.ReKYC.accountModification> income = p => { Pick(p, "cmbIncomeRange", "04"); Pick(p, "cmbIncomeProof", "Form 16"); };
                Change(Connect_DotNet.ReKYC.accountModification.typeUpdateIncomeRange, income);

                var saved = Submit(income, ("IncomeProofFile", "form16.png", Png()), ("IncomeProofFile2", "itr.png", Png()));

                // The income request is saved with isKRA 0.
                Assert.Equal("04|Form 16|form16.png|itr.png|0", Saved("SELECT i.IncomeRange + '|' + i.IncomePrf + '|' + i.IncomePrfFileName + '|' + i.IncomePrfFile2Name + '|' + CAST(CAST(r.isKRA AS int) AS varchar) FROM db..REKYCMOD_INCOME i JOIN db..REKYCMOD_REQUESTS r ON r.requestId = i.requestId WHERE i.requestId = @id", saved.requestId));
            });
        }

        [Fact]
        public void ABankAccountFoundByIfscIsAddedWithItsChequeAndTheOldOneRemoved()
        {
            Modify("TESTAMBANK2", () =>
            {
                // Finding by IFSC first binds cmbBanks, so TRYBK1 can be picked on the next
                // request.
                Browse(true, p => Type(p, "txtBankIFSC", "TRYB0000123"), "btnFindBank_Click");
                Change(Connect_DotNet.ReKYC.accountModification.typeAddBank, p =>
                {
                    Type(p, "txtBankIFSC", "TRYB0000123"); Type(p, "txtBankAcNo", "50100000000202"); Type(p, "txtBankAcName", "Try Client");
                    Type(p, "selectBankType", "Secondary"); Type(p, "selectBankValidationType", "Cancelled Cheque");
                    Pick(p, "cmbBanks", "TRYBK1");   // of those Find bank listed
                }, ("bankValidationAsyncFileUpload", "cheque.png", Png()));
                Change(Connect_DotNet.ReKYC.accountModification.typeRemoveBank, p => Type(p, "hdnRemoveBankAcNo", "50100000000101"));

                var saved = Submit();

                // Rows are ordered by account number; the removed account has no cheque, so its
                // trimmed file name is empty.
                Assert.Equal("50100000000101|D|;50100000000202|A|cheque.png", string.Join(";", Saved("SELECT string_agg(ACNO + '|' + Operation + '|' + LTRIM(RTRIM(BankValidationFileName)), ';' ORDER BY ACNO) FROM db..REKYCMOD_BANK WHERE requestId = @id", saved.requestId)));
                Assert.Contains("50100000000202", saved.form);
            });
        }

        [Fact]
        public void ANomineeIsAddedWithItsIdFileTheOldOneRemovedAndAnOptOutIsOneRow()
        {
            Modify("TESTAMNOM1", () =>
            {
                // The nominee's ID file goes up first, under the same add mode and nominee value
                // 1.
                Browse(true, p => { Type(p, "hdnNomineeMode", "Add"); Type(p, "hdnAddNomineeValue", "1"); }, "nomDocAsyncFileUpload_UploadedComplete", ("nomDocAsyncFileUpload", "meera-pan.png", Png()));
                Change(Connect_DotNet.ReKYC.accountModification.typeAddNominee, p =>
                {
                    Type(p, "hdnNomineeMode", "Add"); Type(p, "hdnAddNomineeValue", "2");
                    Type(p, "txtNomName", "Meera Client"); Type(p, "selectNomPrefix", "Mrs"); Type(p, "txtNomRelation", "Spouse"); Type(p, "txtNomPercent", "100");
                    Type(p, "txtNomCity", "Pune"); Type(p, "txtNomIDNo", "ABCPM1234K"); Type(p, "dtNomDateofBirth", "1988-01-02");
                    foreach (var (list, value) in new[] { ("cmbNomState", "27"), ("cmbNomCountry", "IN"), ("cmbNomIdType", "PAN"), ("cmbNomMinorGuardianState", ""), ("cmbNomMinorGuardianCountry", "IN"), ("cmbNomMinorGuardianIdType", "PAN") })
                        Pick(p, list, value);
                });
                // The removal names the kept nominee as its number and name joined by "#".
                Change(Connect_DotNet.ReKYC.accountModification.typeRemoveNominee, p => Type(p, "hdnModTypeValue", "1#Try AM Nominee"));

                var saved = Submit(p => Pick(p, "cmbNomIdType", "PAN"));
                // Ordered by operation, the added nominee (A) comes before the removed one (D).
                Assert.Equal("A||Meera Client|100|meera-pan.png;D|1|Try AM Nominee| |", Saved("SELECT string_agg(Operation + '|' + NomineeNo + '|' + Descr + '|' + COALESCE(CAST(Percent AS varchar), '') + '|' + LTRIM(RTRIM(IDFileName)), ';' ORDER BY Operation) FROM db..REKYCMOD_NOMINEE WHERE requestId = @id", saved.requestId));

                // Opting out is submitted as a request of its own and saved as a single O row.
                Change(Connect_DotNet.ReKYC.accountModification.typeOptoutNomination);
                saved = Submit();
                Assert.Equal("O", Saved("SELECT string_agg(Operation, ';') FROM db..REKYCMOD_NOMINEE WHERE requestId = @id", saved.requestId));
            });
        }

        [Fact]
        public void ADematAccountIsAddedWithItsClientMasterAndTheOldOneMadeSecondary()
        {
            Modify("TESTAMDP1", () =>
            {
                Change(Connect_DotNet.ReKYC.accountModification.typeAddDP, p => { Type(p, "txtDPID", "IN300999"); Type(p, "txtDPClientID", "20000202"); },
                    ("dpClientMasterAsyncFileUpload", "cml.pdf", Pdf()));
                // Marks the existing demat account secondary by its DP id and client id.
                Change(Connect_DotNet.ReKYC.accountModification.typeSetSecondaryDP, p => { Type(p, "txtDPID", "IN300999"); Type(p, "txtDPClientID", "10000101"); });

                var saved = Submit();

                // Ordered by client id, the old account (S) comes before the added one (A).
                Assert.Equal("10000101|S|;20000202|A|cml.pdf", Saved("SELECT string_agg(CLIENTID + '|' + Operation + '|' + LTRIM(RTRIM(ClientMasterFileName)), ';' ORDER BY CLIENTID) FROM db..REKYCMOD_DP WHERE requestId = @id", saved.requestId));
                Assert.Equal("TRY DEPOSITORY PARTICIPANT", Saved("SELECT DPName FROM db..REKYCMOD_DP WHERE CLIENTID = '20000202' AND requestId = @id", saved.requestId));
            });
        }

        [Fact]
        public void TheMobileOtpConfirmsNoNewEmail()
        {
            Modify("TESTAMMAIL2", () =>
            {
                Browse(true, p => { Type(p, "hdnBtnUpdateEmailClicked", Connect_DotNet.ReKYC.accountModification.sentOTP); Type(p, "txtEmail", "new.try@example.com"); }, "btnUpdateEmail_Click");
                Browse(true, p => { Type(p, "hdnBtnUpdateMobileClicked", Connect_DotNet.ReKYC.accountModification.sentOTP); Type(p, "txtMobile", "9876512345"); }, "btnUpdateMobile_Click");
                string otp = (string)clientSession["mobileOTP"];
                // The mobile's OTP is entered in the e-mail step.
                Browse(true, p => { Type(p, "hdnBtnUpdateEmailClicked", Connect_DotNet.ReKYC.accountModification.validateOTP); Type(p, "txtEmailOTP", otp); }, "btnUpdateEmail_Click");
                Assert.Equal(otp, clientSession["mobileOTP"]);   // not taken as the e-mail's
            });
        }

        [Fact]
        public void ADdpiAdditionTakesAStampPaperAndIsHandedToESign()
        {
            Modify("TESTAMDDPI1", () =>
            {
                Action<Connect_DotNet.ReKYC.accountModification> add = p => Pick(p, "rblDDPIAdditionRevocation", "Addition");
                Change(Connect_DotNet.ReKYC.accountModification.typeDDPI, add);
                string requestId = "";
                // Gives the stamp paper a page of the form for this test; the finally removes the
                // setting and frees any stamp taken by this request.
                Sql("INSERT INTO db..sysprop (idtype, optionkey, cvalue) VALUES ('EKYC', 'REKYC_DDPI_STAMP_PAGENO', '1')");   // the form's page that the stamp paper takes
                try
                {
                    var saved = Submit(add);
                    requestId = saved.requestId;
                    Assert.Equal("Addition", Saved("SELECT Operation FROM db..REKYCMOD_DDPI WHERE requestId = @id", saved.requestId));
                    // The request id is quoted here because UserDocId is compared as text.
                    Assert.StartsWith("TRYSTAMP", Saved("SELECT SerialNo FROM db..StampStock WHERE LUsed = 1 AND UsedFor = 'REKYCMOD' AND UserDocId = '@id'", saved.requestId));
                    // The stamp paper's text appears in the PDF read as plain text.
                    Assert.Contains("STAMP PAPER", File.ReadAllText(saved.esign[2]));
                }
                finally
                {
                    Sql("DELETE FROM db..sysprop WHERE idtype = 'EKYC' AND optionkey = 'REKYC_DDPI_STAMP_PAGENO'; " +
                        "UPDATE db..StampStock SET LUsed = 0, UsedFor = '', UserDocId = '' WHERE UsedFor = 'REKYCMOD' AND UserDocId = '" + requestId + "'");
                }
            });
        }

        [Fact]
        public void ATickedDerivativesSegmentIsSavedAsAnActivationWithItsIncomeProofs()
        {
            Modify("TESTAMSEG1", () =>
            {
                Action<Connect_DotNet.ReKYC.accountModification> tick = p =>
                {
                    // Ticking one segment through Pick clears the others.
                    Pick(p, "chblSegments", "NFO#03##FO#NSE");
                    Pick(p, "cmbDerivativesIncomeProof", "Salary Slip");
                };
                Change(Connect_DotNet.ReKYC.accountModification.typeUpdateSegments, tick);

                // The two income proof files are posted with the submit.
                var saved = Submit(tick, ("derivativesIncomeProofFile", "slip.png", Png()), ("derivativesIncomeProofFile2", "slip2.png", Png()));

                Assert.Equal("NFO|03|Activate|Salary Slip|slip.png|slip2.png", Saved("SELECT system + '|' + co + '|' + newStatus + '|' + documentType + '|' + documentFileName + '|' + documentFile2Name FROM db..REKYCMOD_Segment WHERE requestId = @id", saved.requestId));
            });
        }

        [Fact]
        public void AnAuthorisedRepresentativeIsSavedWithTheirFourFiles()
        {
            Modify("TESTAMREP1", () =>
            {
                Action<Connect_DotNet.ReKYC.accountModification> rep = p =>
                {
                    Type(p, "authorizedRepresentativeName", "Anil Client"); Type(p, "authorizedRepresentativePanCard", "ABCPA1234K");
                    Type(p, "authorizedRepresentativeDOB", "1960-05-04"); Type(p, "authorizedRepresentativeRelation", "Father");
                    Pick(p, "cmbAuthorizedRepresentativeGender", "M");
                };
                Change(Connect_DotNet.ReKYC.accountModification.typeAddAuthorizedRepresentative, rep);

                // The four files are posted under the field names the page reads.
                var saved = Submit(rep, ("authorizedRepresentativePassportSizePhotoFile", "photo.png", Png()), ("authorizedRepresentativeSignatureImageFile", "sign.png", Png()),
                    ("authorizedRepresentativePANFile", "pan.png", Png()), ("authorizedRepresentativeAadhaarFile", "aadhaar.png", Png()));

                // The saved row holds the representative's data and the four file names in the
                // order posted.
                Assert.Equal("Anil Client|ABCPA1234K|M|photo.png|sign.png|pan.png|aadhaar.png", Saved("SELECT NAME + '|' + PAN + '|' + Gender + '|' + PhotoFileName + '|' + SignatureFileName + '|' + PANFileName + '|' + AadhaarFileName FROM db..REKYCMOD_AUTHREP WHERE requestId = @id", saved.requestId));
                Assert.Contains("Anil Client", saved.form);
            });
        }
    }
}
