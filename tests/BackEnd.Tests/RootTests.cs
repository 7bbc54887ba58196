/*
 * Tests back-end classes, Web API controllers and staff pages with xUnit. RootTests needs no
 * database and checks input refusal, two encryption round trips, signing metadata, WHERE-clause
 * building and a mail-resend guard. The classes marked Collection("database") run one after
 * another, since xUnit does not run tests of one collection in parallel. They seed rows under
 * GUID-derived keys or fixed TEST keys that are deleted first, so reruns do not collide.
 * StaffPagesTests writes a back-office session row and sets up an HttpContext with session state,
 * then uses reflection to fill private page controls and call private page methods.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using System.Net.Http;
using System.Web.Http;
using Connect_DotNet;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>The classes and the Web API of the top folder of 002_ConnectDotNet.</summary>
    public class RootTests
    {
        const string Key = "MDEyMzQ1Njc4OWFiY2RlZjAxMjM0NTY3ODlhYmNkZWY="; // Base64 of 32 bytes

        [Fact]
        public void CazaayanPostWithoutBodyIsRefused()
        {
            // Responses built from an ApiController's Request need an HttpConfiguration attached
            // to that request, so one is set before Post is called.
            var controller = new CazaayanEKycController { Request = new HttpRequestMessage() };
            controller.Request.SetConfiguration(new HttpConfiguration());

            // A null body and an empty PostData must both be refused with 400.
            Assert.Equal(HttpStatusCode.BadRequest, controller.Post(null).StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, controller.Post(new PostData()).StatusCode);
        }

        [Fact]
        public void CvlKraCryptoRoundTripsAndRefusesBadText()
        {
            // Encrypting with true and decrypting with false under the same key must give back the
            // exact JSON text.
            string enc = CVLKRACrypto.getEncryptDecryptString(Key, "{\"pan\":\"ABCDE1234F\"}", true);

            Assert.Equal("{\"pan\":\"ABCDE1234F\"}", CVLKRACrypto.getEncryptDecryptString(Key, enc, false));
            // Text to decrypt that lacks the separator the decrypt path looks for makes it throw,
            // not return garbage.
            Assert.Throws<InvalidOperationException>(() => CVLKRACrypto.getEncryptDecryptString(Key, "no-separator", false));
        }

        [Fact]
        public void NsdlEpiCryptoRoundTrips()
        {
            // Encrypt and Decrypt take their arguments in the same order (text, key), and a round
            // trip must give back the text.
            Assert.Equal("dp-request", NsdlEpiCrypto.Decrypt(NsdlEpiCrypto.Encrypt("dp-request", Key), Key));
        }

        [Fact]
        public void MtfMailIsSignedInTheCentre()
        {
            // Client_MtfRequest signs its intimation mail with SignPosition.Center
            Assert.Contains("<SIGNPOSITION>CENTER</SIGNPOSITION>", new garvaNor.ssSignMetadata().GetMetadata(garvaNor.ssSignMetadata.SignPosition.Center));
        }

        [Fact]
        public void FluentWhereStartsAfreshButGoesOnInsideABracket()
        {
            // NewClientEmailActivation reuses one filter: a new Where drops the last query's condition
            var f = new TalmeDex.shDataFilter();
            // This condition is later dropped, because the next Where starts a new clause.
            f.Where("orgcode", "=", "'X'");
            f.Where("subcd", "=", "'C1'").And("accstatus", "<>", "'D'");
            // Only the second Where and its And are left, each joined with single spaces after a
            // leading " WHERE".
            Assert.Equal(" WHERE subcd = 'C1' AND accstatus <> 'D'", f.getWhereClause());
            // KYCEmailVerificationReport: Where right after OpenBracket goes on inside it
            f.Where("statuscode", "=", "'D'").OpenBracket();
            // Passing the Like operand writes LIKE in place of the given "=" sign, and the group
            // is joined to the outer clause by AND.
            f.Where("stafdesig", "=", "'BA'", TalmeDex.shDataFilterOperands.Like).Or("stafdesig", "=", "'CA'", TalmeDex.shDataFilterOperands.Like).CloseBracket();
            Assert.Equal(" WHERE statuscode = 'D' AND (stafdesig LIKE 'BA' OR stafdesig LIKE 'CA')", f.getWhereClause());
        }

        [Fact]
        public void KycMailIsNotResentWithoutAnAddress()
        {
            // With an empty address the resend is refused and reports false.
            Assert.False(KYCEmailVerificationReport.ResendEmail("TRYC01", "Try", "", "TRYUSER", "SB"));
        }
    }

    [Collection("database")]
    public class RootDatabaseTests
    {
        [Fact]
        public void BankValidationReusesTheLoggedReply()
        {
            // Ten random hex characters keep the account unique, so a log row left by an earlier
            // run cannot match.
            string account = "ACC" + Guid.NewGuid().ToString("N").Substring(0, 10), ifsc = "TEST0000001";
            // The logged URL uses the same ApiUrl helper and UAT endpoint, with the account and
            // IFSC as query parameters.
            string url = CashFreeBankVerificationAPI.ApiUrl(CashFreeBankVerificationAPI.validationUAT_url) + "?bankAccount=" + account + "&ifsc=" + ifsc;
            // Request and response logs share the account+IFSC key, and the response is tied to
            // the request through the returned logId.
            string logId = CommonFunctions.SaveApiCallsRequestLog(account + ifsc, BankVerificationAPI.CashFreeAPI, "OUT", "", url, "", "", "", "", "");
            CommonFunctions.SaveApiCallsResponseLog(account + ifsc, BankVerificationAPI.CashFreeAPI, "OUT", "{\"status\":\"SUCCESS\"}", logId);

            // answered from the log: no request goes out (the token is not even looked at)
            Assert.Equal("{\"status\":\"SUCCESS\"}", CashFreeBankVerificationAPI.callBankValidation(account, ifsc, "", true));
        }

        [Fact]
        public void DpListOffersOnlyIndianDpsMatchingTheText()
        {
            // The code is "IN" followed by six upper-case hex characters; the second row, prefixed
            // with X, contains the same text but does not start with IN.
            string code = "IN" + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper();
            new CommonFunctions().ExecQuery("INSERT INTO ANGEL_DEMAT.DBO.DemConMast (pa_code, pa_name, distrid) VALUES ('" + code + "', 'Test DP " + code + "', 'D9'), ('X" + code + "', 'Test DP X" + code + "', 'D9')");

            // Ten is the most items asked for; only one is expected.
            var items = AddEdit_DP_Account.GetDPCompletionList(code, 10);

            Assert.Single(items);
            Assert.Contains(code, items[0]);
            // A connection string that points at another data source is refused with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => DataAccess.GetDataTable("SELECT 1", "Data Source=elsewhere"));
        }

        [Fact]
        public void CrossVerificationRowIsWrittenOnce()
        {
            // A 'T' plus nine hex characters gives a fresh ten-character REFNO on each run.
            string refNo = "T" + Guid.NewGuid().ToString("N").Substring(0, 9);
            string insert = "INSERT INTO " + garvaNor.ssFunctions.GetDbTableName("KYC_CROSS_VERIFICATION_MAST") + " (REFNO,NAME,MOB,PAN,EMAIL_ID,REFDATE,USERNAME) VALUES ('" + refNo + "','Try','915550100101','ABCDE1234F','t@example.com',GETDATE(),'WEBKYC')";

            // The first insert reports one affected row.
            Assert.Equal(1, new CommonFunctions().ExecuteQuery(insert));
            // The same REFNO inserted a second time must throw rather than add a second row.
            Assert.ThrowsAny<Exception>(() => new CommonFunctions().ExecuteQuery(insert));
        }

        [Fact]
        public void EmailActivationReadsTheOrderConfirmationDatabase()
        {
            string org = "T" + Guid.NewGuid().ToString("N").Substring(0, 9);
            // UpdateData returns true for the insert that seeds the row.
            Assert.True(garvaNor.ssFunctions.UpdateData("INSERT INTO mimer.dbo.onlinefororderconf (orgcode, subcd, pan) VALUES ('" + org + "', 'C1', 'ABCDE1234F')"));

            var f = new TalmeDex.shDataFilter();
            // The filter builds the select and GetDataTable runs it against the "mimer" database,
            // where the row was inserted.
            f.Fields("*"); f.Table("onlinefororderconf"); f.From("onlinefororderconf"); f.Where("orgcode", "=", "'" + org + "'");
            Assert.Equal("ABCDE1234F", f.GetDataTable("mimer").Rows[0]["pan"]);
            // An update whose WHERE matches no row (an orgcode prefixed with NO) yields false
            // here.
            Assert.False(garvaNor.ssFunctions.UpdateData("update " + garvaNor.ssFunctions.GetDbTableName("onlinefororderconf") + " set consent=1 where orgcode='NO" + org + "'"));
        }
    }

    /// <summary>The top-folder pages DailyExposure, the MF dashboards and NewClientStatus on a staff
    /// session handed off from the back office, and ssDigiLocker against the DigiLocker stand-in.</summary>
    [Collection("database")]
    public class StaffPagesTests : IDisposable
    {
        /// <summary>
        /// HttpContext.Current is static, so it is cleared after each test to stop one test's
        /// session from reaching the next.
        /// </summary>
        public void Dispose() { HttpContext.Current = null; }

        /// <summary>
        /// Runs raw SQL on the application engine's shared connection.
        /// </summary>
        static void Exec(string sql) => new SqlCommand(sql, garvaNor.ssApp.oApp.oDbEngine.oConnection).ExecuteNonQuery();

        /// <summary>A back-office session with these vars, taken over by the fixture's context (as NewSessionVars does).</summary>
        static void HandOff(string vars)
        {
            HttpContext.Current = null;
            garvaNor.ssFunctions.GetDbTableName("DLMAST"); // the data dictionary is read before an HttpContext is set (Mono's ReadXml)
            // The old row is deleted first so reruns replace it; the vars XML fixes company SH,
            // year 2526, branch HO and the admin and sh2526 databases, and the test's own vars are
            // added after these.
            Exec("DELETE FROM admin..wwsession WHERE sessionid = 'TESTROOT2SESS'; INSERT INTO admin..wwsession (sessionid, userid, vars) VALUES ('TESTROOT2SESS', 'TESTU', '" +
                "<co>SH</co><accyear>2526</accyear><branchid>HO</branchid><admindbname>admin</admindbname><dbname>sh2526</dbname>" + vars + "')");
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            // An in-process session container with a 20-minute timeout, marked as new, is attached
            // to that context.
            SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer("aspnet-session-root2",
                new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            var app = (ssConnectApplication)ssConnApp.oApp;
            // Cached vars for the ASP.NET session id are dropped, and the application object is
            // then pointed at the wwsession row inserted above.
            Connect_DotNet.ssApp.oApp.DeleteSessionVars("aspnet-session-root2");
            Connect_DotNet.ssApp.oApp.SessionVars = app;
            app.cSessionId = "TESTROOT2SESS";
        }

        /// <summary>
        /// Finds a non-public instance method by name and invokes it; any exception it throws comes
        /// back wrapped in TargetInvocationException.
        /// </summary>
        static object Call(object page, string method, params object[] args) =>
            page.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, args);

        static T Field<T>(object page, string name) where T : new()
        {
            // A fresh control is stored in the page's private field so the method under test finds
            // an instance, and the test can read what the method puts on it.
            T control = new T();
            page.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, control);
            return control;
        }

        [Fact]
        public void DailyExposureShowsTodaysPositionsOfTheBranchesOnly()
        {
            // Both clients have positions dated today; only TESTDE1 is in branch HO, the branch of
            // the session set up below.
            Exec("DELETE FROM sh2526..fundposhist WHERE subcd LIKE 'TESTDE%'; DELETE FROM sh2526..dlmast WHERE subcd LIKE 'TESTDE%';" +
                "INSERT INTO sh2526..dlmast (subcd, nse_alias, descr) VALUES ('TESTDE1', 'TESTDE1', 'Exposure One'), ('TESTDE2', 'TESTDE2', 'Exposure Two');" +
                "INSERT INTO sh2526..fundposhist (date, subcd, branchid, segment, todatebal, cashcomp, sharemrgn, initmargin) VALUES " +
                "(CAST(GETDATE() AS date), 'TESTDE1', 'HO', 'CASH', 100, 50, 30, 20), (CAST(GETDATE() AS date), 'TESTDE2', 'BR9', 'CASH', 1, 1, 1, 1)");
            var page = new DailyExposure();
            HandOff("<clogintype>BRANCH</clogintype>");
            var grid = Field<DevExpress.Web.ASPxGridView>(page, "grdDailyExposure");

            Call(page, "bindData");

            DataRow[] rows = ((DataTable)grid.DataSource).Select("subCd LIKE 'TESTDE%'");
            // TESTDE2, in branch BR9, must be left out; 60.00 is derived from TESTDE1's seeded
            // balances.
            Assert.Equal("TESTDE1|60.00", string.Join("|", rows.Select(r => r["subCd"] + "|" + r["TradingBaseCapital"])));
            // The third column's caption carries today's date in dd/MM/yy form.
            Assert.Equal("Ledger Balance " + DateTime.Today.ToString("dd/MM/yy"), grid.Columns[2].Caption);
        }

        /// <summary>MF client TESTMF1 of agent TESTAG (category B), 400000 units of a gold scheme whose NAV went 20 → 25.</summary>
        static void MfClient()
        {
            // Delete-then-insert across every table touched; 400000 units were bought for 8000000
            // (20 each), and the NAV is 20 yesterday and 25 today.
            Exec("DELETE FROM sh2526..orgclient WHERE subcd = 'TESTMF1'; DELETE FROM sh2526..mfcllist WHERE mfsubcd = 'TESTMF1'; DELETE FROM sh2526..mffoliomast WHERE foliocd = 'TESTF1';" +
                "DELETE FROM sh2526..mffol_bal WHERE foliocd = 'TESTF1'; DELETE FROM sh2526..mftran WHERE foliocd = 'TESTF1'; DELETE FROM sh2526..mfschplans WHERE mfsplancd = 'TESTP1';" +
                "DELETE FROM sh2526..mfschemes WHERE amfschcode = 'T00001'; DELETE FROM sh2526..mfschememast WHERE mfschmstcd = 'TESTS1'; DELETE FROM gb_mf..mfnav WHERE amfschcode = 'T00001';" +
                "INSERT INTO sh2526..orgclient (subcd, orgcode, treetype) VALUES ('TESTMF1', 'TESTAG', 'MFA');" +
                "INSERT INTO sh2526..mfcllist (mfsubcd, descr, groupcd, cat) VALUES ('TESTMF1', 'Test MF', 'TG1', 'B');" +
                "INSERT INTO sh2526..mffoliomast (foliocd, mfsubcd) VALUES ('TESTF1', 'TESTMF1'); INSERT INTO sh2526..mffol_bal (foliocd, mfsplancd, units) VALUES ('TESTF1', 'TESTP1', 400000);" +
                "INSERT INTO sh2526..mftran (foliocd, mfsplancd, amfschcode, trtype, trdt, qty, amount) VALUES ('TESTF1', 'TESTP1', 'T00001', 'P', GETDATE(), 400000, 8000000);" +
                "INSERT INTO sh2526..mfschplans (mfsplancd, amfschcode) VALUES ('TESTP1', 'T00001'); INSERT INTO sh2526..mfschemes (amfschcode, mfschmstcd) VALUES ('T00001', 'TESTS1');" +
                "INSERT INTO sh2526..mfschememast (mfschmstcd, descr, amfcat) VALUES ('TESTS1', 'Test Gold Fund', 'GOLD ETFs');" +
                "INSERT INTO gb_mf..mfnav (amfschcode, navdate, nav) VALUES ('T00001', DATEADD(dd, -1, CAST(GETDATE() AS date)), 20), ('T00001', CAST(GETDATE() AS date), 25)");
        }

        [Fact]
        public void MfAgentDashboardCountsTheAgentsClientsByCategory()
        {
            MfClient();
            var page = new MfAgentDashboard();
            HandOff("<clogintype>USER</clogintype><orgcode>TESTAG</orgcode>");

            // Category B has one client and A none; group REM has no match, while an empty group
            // argument counts the one client.
            Assert.Equal("1c|0c|0g|1g", Call(page, "GroupOrClientCount", "B", "C") + "|" + Call(page, "GroupOrClientCount", "A", "C") + "|" +
                Call(page, "GroupOrClientCount", "REM", "G") + "|" + Call(page, "GroupOrClientCount", "", "G"));
            // GOLD holdings are 400000 × 25 = 10,000,000, which shows as 1.00 crore; EQUITY has
            // none.
            Assert.Equal("1.00cr|0.00cr", Call(page, "CalculateOthersAmt", "GOLD") + "|" + Call(page, "CalculateOthersAmt", "EQUITY"));
        }

        [Fact]
        public void MfClientDashboardValuesTheClientsUnitsAtTodaysNav()
        {
            MfClient();
            var page = new MfClientDashboard();
            HandOff("<clogintype>CLIENT</clogintype><mfsubcd>TESTMF1</mfsubcd>");

            // Net worth is 400000 × 25 = 10000000; NWC is 2000000, which equals both value minus
            // the 8000000 paid and units times the 5 NAV rise; the one scheme counts as gaining.
            Assert.Equal("10000000|2000000|1 MFs Gaining", Call(page, "CalculateNetWorth", "") + "|" + Call(page, "CalculateNetWorth", "NWC") + "|" + Call(page, "CompareMfRates", "G"));
            // DayGainValue comes back as text with thousands separators and two decimals.
            Assert.Equal("2,000,000.00", ((DataTable)Call(page, "CalculateNetPosition")).Rows[0]["DayGainValue"]); // today's NAV change, not one of 2017
        }

        [Fact]
        public void NewClientStatusSeparatesPaidFromUnpaidClientsOfTheStaffsLeads()
        {
            // Both leads belong to staff TESTSTF, the session's usercode; only TESTNC2 has a
            // ledger credit (500, today).
            Exec("DELETE FROM sh2526..dlmast WHERE subcd LIKE 'TESTNC%'; DELETE FROM sh2526..dlagree WHERE subcd LIKE 'TESTNC%'; DELETE FROM sh2526..dlmast_reg WHERE subcd LIKE 'TESTNC%';" +
                "DELETE FROM sh2526..stfleadhistory WHERE leadcd LIKE 'TESTNCL%'; DELETE FROM sh2526..ledger WHERE subcd LIKE 'TESTNC%';" +
                "INSERT INTO sh2526..dlmast (subcd, nse_alias, descr) VALUES ('TESTNC1', 'TESTNC1', 'Unpaid'), ('TESTNC2', 'TESTNC2', 'Paid');" +
                "INSERT INTO sh2526..dlagree (subcd, leadcd) VALUES ('TESTNC1', 'TESTNCL1'), ('TESTNC2', 'TESTNCL2');" +
                "INSERT INTO sh2526..dlmast_reg (subcd, co, dt_active) VALUES ('TESTNC1', 'SH', '20250401'), ('TESTNC2', 'SH', '20250401');" +
                "INSERT INTO sh2526..stfleadhistory (leadcd, staffcd) VALUES ('TESTNCL1', 'TESTSTF'), ('TESTNCL2', 'TESTSTF');" +
                "INSERT INTO sh2526..ledger (co, subcd, date, credit) VALUES ('SH', 'TESTNC2', GETDATE(), 500)");
            var page = new NewClientStatus();
            HandOff("<clogintype>USER</clogintype><usercode>TESTSTF</usercode>");
            var grid = Field<DevExpress.Web.ASPxGridView>(page, "grdStatusReport");
            // The not-paid button is created unchecked and the paid button checked, so FetchData
            // should list only the client with a credit.
            Field<garvaNor.Controls.BrowserControls.ASPxRadioButton>(page, "rbnNotPaidNotTraded");
            Field<garvaNor.Controls.BrowserControls.ASPxRadioButton>(page, "rbnPaidNotTraded").Checked = true;

            Call(page, "FetchData");
            Assert.Equal("TESTNC2", string.Join(",", ((DataView)grid.DataSource).Cast<DataRowView>().Select(r => r["SUBCD"])));
        }

        [Fact]
        public void DigiLockerSignInGivesTheEAadhaarOfTheUser()
        {
            // The client id, secret and callback are passed into the authorization URL and the
            // token exchange.
            var dl = new ssDigiLocker { clientId = "DLTRYCLIENT01", apiSecret = "dl-try-secret", callbackUrl = "http://127.0.0.1/digiLockerConnect.aspx" };
            string authorize = dl.generateAuthorizationUrl();
            var form = new Dictionary<string, string>();
            // The authorization URL's query pairs become form fields, with each value unescaped.
            foreach (var q in new Uri(authorize).Query.TrimStart('?').Split('&')) form[q.Split('=')[0]] = Uri.UnescapeDataString(q.Split('=')[1]);
            form["username"] = "tryuser"; form["pin"] = "123456";
            // Redirects are not followed, so the Location header that carries the code can be
            // read.
            using (var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            {
                // The form is posted to the authorization URL without its query string.
                var reply = http.PostAsync(authorize.Split('?')[0], new FormUrlEncodedContent(form)).Result;
                dl.code = System.Web.HttpUtility.ParseQueryString(reply.Headers.Location.Query)["code"];
            }

            // The code is exchanged for a token, which the eAadhaar fetch below relies on.
            dl.generateAccessToken();
            var aadhaar = new eAadhaarData { eAadhaarXML = dl.get_eAadhaar() };

            // The uid comes back masked down to its last four digits.
            Assert.Equal("TRY CLIENT|xxxxxxxx7777|400069", aadhaar.name + "|" + aadhaar.uid + "|" + aadhaar.pc);
            Assert.Equal("TRY CLIENT", new eAadhaarData { eAadhaarXML = System.Text.RegularExpressions.Regex.Replace(aadhaar.eAadhaarXML, "<LData[^>]*/>", "") }.name); // the local-language part is optional
            Assert.Equal("", aadhaar.convertToPDF("TRYURI", Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName)); // no template there: no PDF
            // Picks the URI of the issued document whose type is PANCR.
            Assert.Equal("in.gov.pan-PANCR-ABCDE1234F", ssDigiLocker.getDocument_uri(dl.getIssuedDocuments(), "PANCR"));
        }
    }
}
