/*
 * Checks the re-KYC flow in two parts. A plain check covers step routing. The database checks seed
 * rows in sh2526 tables, build an HttpContext with an in-process session by hand, and set a page's
 * private fields through reflection before calling its private handlers. The static constructor
 * starts the services script once, before any test of the database class runs. Dispose clears
 * HttpContext.Current and the shared application's private _Subcd so the next test in the
 * "database" collection does not inherit a client code. Each seeding test deletes its own rows
 * before inserting them and again at its end.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI.HtmlControls;
using crypto;
using Connect_DotNet;
using Connect_DotNet.eKYC;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// Needs no database or context: the static routing functions of ReKYCFunctions are called
    /// directly.
    /// </summary>
    public class ReKYCTests
    {
        // ConfirmDetails picks the first step from the first change; each step page moves on to the
        // next changed item after it, and to IPV when nothing follows.
        [Fact]
        public void StepsFollowTheChangedItems()
        {
            Assert.Equal("contact", ReKYCFunctions.getStepByChangeItem("Email"));
            Assert.Equal("DigiLockerKYC", ReKYCFunctions.getStepByChangeItem("Address"));
            // The expected values pin the routing table. After IncomeProfile in "Income,Segments"
            // comes TradingPreference, and after TradingPreference in "Segments,DDPI" comes
            // DematAccount, so a change to the step order fails here.
            Assert.Equal("TradingPreference", ReKYCFunctions.getNextStepFromChanges("Income,Segments", "IncomeProfile"));
            Assert.Equal("DematAccount", ReKYCFunctions.getNextStepFromChanges("Segments,DDPI", "TradingPreference"));
            // With "Income" alone nothing follows IncomeProfile, which is the case that falls
            // through to IPV.
            Assert.Equal("IPV", ReKYCFunctions.getNextStepFromChanges("Income", "IncomeProfile"));
            Assert.Equal("IncomeProfile.aspx", ReKYCFunctions.getRedirectPage("IncomeProfile"));
        }
    }

    /// <summary>
    /// The re-KYC steps behind the licence check and the TorriRel cloud they call, on the database
    /// and the services stand-in (key data TORRIREL_CLOUD_URL, AADHAARMASK_URL).
    /// </summary>
    [Collection("database")]
    public class ReKYCDatabaseTests : IDisposable
    {
        static ReKYCDatabaseTests()
        {
            // TrimEnd matters because BaseDirectory ends in a slash, and GetDirectoryName of
            // "/a/b/" returns "/a/b" again, so without it the first pass would not climb a level.
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "BackEnd.sln"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            // The script is started with the argument "start" before any test here calls out to
            // the services.
            GarvaNorTests.Run("bash", Path.Combine(dir, "stubs/Services/services.sh") + " start");
        }

        public void Dispose()
        {
            // HttpContext.Current is shared ambient state, and a context left here would be seen
            // by the next test.
            HttpContext.Current = null;
            // Puts the shared application object's client code back after the tests set it to
            // TESTRKBANK or TESTRKKRA.
            typeof(ssConnectApplication).GetField("_Subcd", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ssConnApp.oApp, "");
        }

        // uploadDocuments has the Aadhaar copy masked by the cloud before keeping it.
        [Fact]
        public void AadhaarCopyComesBackMasked()
        {
            // Arguments are the module, an id, a file name and the raw bytes. Element 2 of the
            // result is the Base64 of the kept copy: here the first eight digits become X and the
            // last four, 0123, remain.
            var result = CommonFunctions.maskingAadhaarNumberWithTorriRelCloud("REKYC", "1", "aadhaar.txt", Encoding.ASCII.GetBytes("Aadhaar 2345 6789 0123"));
            Assert.Equal("Aadhaar XXXX XXXX 0123", Encoding.ASCII.GetString(Convert.FromBase64String(result[2])));
        }

        // The BankDetails step of an open request refuses an IFSC that no bank has (a known one is
        // kept and the page redirects, which needs the web host: tried over HTTP).
        [Fact]
        public void BankDetailsRefusesAnIfscNoBankHas()
        {
            // Uses the back-office engine's own open connection, so the seeded row is seen by the
            // page's queries.
            var db = garvaNor.ssApp.oApp.oDbEngine.oConnection;
            // Deleting first keeps a row left by an aborted earlier run from doubling the request;
            // the row is an open request whose only change is Bank, at step BankDetails.
            new SqlCommand("DELETE FROM sh2526..rekyc_requests WHERE subcd = 'TESTRKBANK'; INSERT INTO sh2526..rekyc_requests (subcd, ucc, changes, step) VALUES ('TESTRKBANK', 'TESTRKBANK', 'Bank', 'BankDetails')", db).ExecuteNonQuery();
            // the data dictionary is loaded before a context is set (see AccountModificationTests)
            garvaNor.ssFunctions.GetDbTableName("DLMAST");
            Assert.NotNull(garvaNor.ssApp.oApp.oDbEngine.DataTbl);
            var page = new Connect_DotNet.ReKYC.BankDetails();
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/ReKYC/BankDetails.aspx", ""), new HttpResponse(new StringWriter()));
            // The container holds 20-minute, new, cookie-mode, in-process session state, and
            // AddHttpSessionStateToContext is what makes HttpContext.Current.Session non-null for
            // the page.
            SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer("aspnet-session-rk",
                new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            // An empty dtMast table gives the page's session lookup a value with no rows.
            HttpContext.Current.Session["dtMast"] = new System.Data.DataTable();
            // the page as the web request sets it up (its context, request and response)
            foreach (var f in new Dictionary<string, object> { { "_context", HttpContext.Current }, { "_request", HttpContext.Current.Request }, { "_response", HttpContext.Current.Response } })
                typeof(System.Web.UI.Page).GetField(f.Key, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, f.Value);
            // SessionVars points at the shared application object, and its private _Subcd is set
            // so the page works on the seeded TESTRKBANK request.
            var app = (ssConnectApplication)ssConnApp.oApp;
            Connect_DotNet.ssApp.oApp.SessionVars = app;
            typeof(ssConnectApplication).GetField("_Subcd", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(app, "TESTRKBANK");
            var fields = new Dictionary<string, HtmlControl> { { "txtBankIFSC", new HtmlInputText() }, { "txtBankAccountNumber", new HtmlInputText() },
                { "txtConfirmBankAccountNumber", new HtmlInputText() }, { "txtAccountName", new HtmlInputText() }, { "spanMsg", new HtmlGenericControl("span") } };
            // The markup parser normally creates these control fields; setting them here means the
            // handlers find non-null controls to read and write.
            foreach (var f in fields) typeof(Connect_DotNet.ReKYC.BankDetails).GetField(f.Key, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, f.Value);
            var args = new object[] { page, EventArgs.Empty };
            // GetMethod returns null for a name that does not exist, so a renamed handler surfaces
            // as a NullReferenceException at Invoke.
            MethodInfo Handler(string name) => typeof(Connect_DotNet.ReKYC.BankDetails).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance);
            // Page_Load runs first, as in a request, so the click handler sees the state the load
            // set up.
            Handler("Page_Load").Invoke(page, args);
            ((HtmlInputText)fields["txtBankAccountNumber"]).Value = ((HtmlInputText)fields["txtConfirmBankAccountNumber"]).Value = "5550001";
            ((HtmlInputText)fields["txtBankIFSC"]).Value = "NONE0000000";
            // Both account numbers match, so the IFSC is the only thing left to refuse.
            Handler("btnContinueClick_Click").Invoke(page, args);
            Assert.Equal("No bank has the IFSC NONE0000000.", ((HtmlGenericControl)fields["spanMsg"]).InnerHtml);
            // Reached only when the assertion passes; a failed run is covered by the DELETE at the
            // start of the next one.
            new SqlCommand("DELETE FROM sh2526..rekyc_requests WHERE subcd = 'TESTRKBANK'", db).ExecuteNonQuery();
        }

        // eSignKRA fills the KRA form template from the client's master data and turns it into a PDF
        // with LibreOffice, whose paths come in the code's Windows form.
        [Fact]
        public void KraFormIsFilledFromTheClientMasterAndTurnedIntoAPdf()
        {
            var db = garvaNor.ssApp.oApp.oDbEngine.oConnection;
            // Seeds the client across dlagree, mailmast (whose id is the subcd prefixed with C),
            // and dlmast with the PAN, name and address the form is filled from. The request is at
            // step eSign for an Address change.
            new SqlCommand(@"DELETE FROM sh2526..rekyc_requests WHERE subcd = 'TESTRKKRA'; DELETE FROM sh2526..dlmast WHERE subcd = 'TESTRKKRA';
                DELETE FROM sh2526..dlagree WHERE subcd = 'TESTRKKRA'; DELETE FROM sh2526..mailmast WHERE id = 'CTESTRKKRA';
                INSERT INTO sh2526..dlagree (subcd) VALUES ('TESTRKKRA'); INSERT INTO sh2526..mailmast (id, mobileno) VALUES ('CTESTRKKRA', '9876500099');
                INSERT INTO sh2526..dlmast (subcd, nse_alias, pan_no, descr, add1, city, pin) VALUES ('TESTRKKRA', 'TESTRKKRA', 'AAAPK1234E', 'KIRAN RAO', '3 HILL ROAD', 'PUNE', '411001');
                INSERT INTO sh2526..rekyc_requests (subcd, ucc, changes, step) VALUES ('TESTRKKRA', 'TESTRKKRA', 'Address', 'eSign')", db).ExecuteNonQuery();
            // read and made before a context is set (the data dictionary, see BankDetails above)
            var request = garvaNor.ssFunctions.getDataTable("REKYC_REQUESTS", "subcd='TESTRKKRA'", "");
            // The page object is created before the context is set, in the same order as the
            // BankDetails test.
            var page = new Connect_DotNet.ReKYC.eSignKRA();
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/ReKYC/eSignKRA.aspx", ""), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer("aspnet-session-kra",
                new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            var app = (ssConnectApplication)ssConnApp.oApp;
            Connect_DotNet.ssApp.oApp.SessionVars = app;
            typeof(ssConnectApplication).GetField("_Subcd", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(app, "TESTRKKRA");
            // The private full name is set as well as the client code, as the session would hold
            // it after login.
            typeof(ssConnectApplication).GetField("_UserFullName", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(app, "Kiran Rao");
            // The "N" Guid format gives 32 hex digits without hyphens, so each run gets its own
            // folder and repeated runs do not collide.
            string dir = Path.Combine(Path.GetTempPath(), "rekyc-kra-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The method receives these backslash names, while the copy and the assertions use
            // Path.Combine. The test therefore passes only if the method maps the backslash names
            // onto the same two files.
            string docFile = dir + "\\kra.docx", pdf = dir + "\\kra-out.pdf";
            // The template is taken from the web project's db folder, four levels above the test
            // binary.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "../../../../002_ConnectDotNet/db/REACT_KRA_FORM_TEMPLATE.docx"), Path.Combine(dir, "kra.docx"));

            // requestId is a private field the method reads, taken from the row fetched before the
            // context existed.
            typeof(Connect_DotNet.ReKYC.eSignKRA).GetField("requestId", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, Convert.ToString(request.Rows[0]["requestId"]));
            // Invoked with the request table, then the document and PDF names, in the method's
            // parameter order.
            typeof(Connect_DotNet.ReKYC.eSignKRA).GetMethod("DocToPDFUsingLibreOffice", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(page, new object[] { request, docFile, pdf });

            // Opened read-only (false). The check finds the PAN from dlmast in the filled text,
            // which shows the template copy itself was filled in place.
            using (var doc = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Open(Path.Combine(dir, "kra.docx"), false))
                Assert.Contains("PAN: AAAPK1234E", doc.MainDocumentPart.Document.Body.InnerText);
            // Only the PDF header is read as text, which is enough to show that LibreOffice wrote
            // a PDF rather than leaving the file empty or missing.
            Assert.StartsWith("%PDF", File.ReadAllText(Path.Combine(dir, "kra-out.pdf")));
            new SqlCommand(@"DELETE FROM sh2526..rekyc_requests WHERE subcd = 'TESTRKKRA'; DELETE FROM sh2526..dlmast WHERE subcd = 'TESTRKKRA';
                DELETE FROM sh2526..dlagree WHERE subcd = 'TESTRKKRA'; DELETE FROM sh2526..mailmast WHERE id = 'CTESTRKKRA'", db).ExecuteNonQuery();
        }
    }
}
