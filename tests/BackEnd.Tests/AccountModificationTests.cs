using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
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
            HttpContext.Current = null;
            garvaNor.ssFunctions.GetDbTableName("DLMAST");
            System.Net.ServicePointManager.Expect100Continue.ToString();
            System.Net.WebRequest.Create("http://127.0.0.1/").Proxy.ToString();
            Assert.NotNull(garvaNor.ssApp.oApp.oDbEngine.DataTbl);
        }

        public void Dispose()
        {
            HttpContext.Current = null;
        }

        static void HandOff(string cSessionId, string cVars, string cUrl = "http://127.0.0.1/ReKYC/")
        {
            new SqlCommand("DELETE FROM admin..wwsession WHERE sessionid = @id; INSERT INTO admin..wwsession (sessionid, userid, vars) VALUES (@id, 'TRYAM01', @vars)",
                garvaNor.ssApp.oApp.oDbEngine.oConnection) { Parameters = { new SqlParameter("@id", cSessionId), new SqlParameter("@vars", cVars) } }.ExecuteNonQuery();
            HttpContext.Current = new HttpContext(new HttpRequest("", cUrl, ""), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer("aspnet-session-am",
                new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            // The fixture's context takes the session, as CommonFunctions.NewSessionVars does with a new one.
            var app = (ssConnectApplication)ssConnApp.oApp;
            Connect_DotNet.ssApp.oApp.DeleteSessionVars("aspnet-session-am");
            Connect_DotNet.ssApp.oApp.SessionVars = app;
            app.cSessionId = cSessionId;
        }

        static string LoadPage(System.Web.UI.Page page, string divErrorName)
        {
            Type t = page.GetType();
            var spanError = new HtmlGenericControl("span");
            t.GetField("divMain", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, new HtmlGenericControl("div"));
            t.GetField(divErrorName, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, new HtmlGenericControl("div"));
            t.GetField("spanError", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, spanError);
            t.GetMethod("Page_Load", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly).Invoke(page, new object[] { page, EventArgs.Empty });
            return spanError.InnerHtml;
        }

        const BindingFlags Members = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
        static readonly string Kept = Environment.GetEnvironmentVariable("SERVICES_DIR") ?? "/tmp/backend-services";

        static void Set(object page, string field, object value) => page.GetType().GetField(field, Members).SetValue(page, value);

        static object Call(object page, string method, params object[] args) => page.GetType().GetMethod(method, Members).Invoke(page, args);

        static object Sql(string cSql, bool scalar = false)
        {
            var cmd = new SqlCommand(cSql.Replace("db..", Connect_DotNet.ssConnApp.oApp.cDbName + ".."), garvaNor.ssApp.oApp.oDbEngine.oConnection);
            return scalar ? cmd.ExecuteScalar() : cmd.ExecuteNonQuery();
        }

        /// <summary>The broker and a message template the pages fill.</summary>
        static void Templates(string cTempId, string cHtml, string cSms)
        {
            Sql("INSERT INTO admin..COLIST (CO, DESCR) SELECT '01', 'Try Broking Ltd' WHERE NOT EXISTS (SELECT 1 FROM admin..COLIST WHERE CO = '01')");
            Sql("DELETE FROM db..MsgTemplates WHERE TempId = '" + cTempId + "'; INSERT INTO db..MsgTemplates (TempId, Html, Sms) VALUES ('" + cTempId + "', '" + cHtml + "', '" + cSms + "')");
        }

        /// <summary>Runs the action with the INI of a home folder of its own ([KYC] lines given), the KYC base folder in it.</summary>
        static void WithKycFolder(string cKycLines, Action<string> action)
        {
            string home = Path.Combine(Path.GetTempPath(), "am-home-" + Guid.NewGuid().ToString("N")), oldHome = garvaNor.ssApp.oApp.cHomeDir;
            Directory.CreateDirectory(home);
            File.WriteAllText(Path.Combine(home, "shrdbms_web.ini"), "[KYC]\nBASE_FOLDER=" + home + "/kyc\n" + cKycLines + "\n");
            garvaNor.ssApp.oApp.cHomeDir = home;
            try { action(home + "/kyc"); }
            finally { garvaNor.ssApp.oApp.cHomeDir = oldHome; }
        }

        const string ClientVars = "<co>SH</co><accyear>2526</accyear><userfullname>Try Client</userfullname><username>TRYAM01</username><clogintype>CLIENT</clogintype>" +
            "<admindbname>admin</admindbname><dbname>sh2526</dbname><subcd>TRYAM01</subcd>";

        [Fact]
        public void AccountClosureEndsAtTheLicenceRefusal()
        {
            var page = new Connect_DotNet.ReKYC.accountClosure();
            HandOff("TESTAMCLOSE1", ClientVars);
            Assert.StartsWith("You do not have licence for ReKYC!", LoadPage(page, "divMainErrorMsg"));
        }

        [Fact]
        public void AccountModificationAsksABackOfficeUserToLogIn()
        {
            var page = new Connect_DotNet.ReKYC.accountModification();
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
            var body = new Body(new Paragraph(new Run(new Text("Name: ##Na")), new Run(new Text("me## end"))),
                new Paragraph(new Run(new Text("UCC ##UCC##"))));

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Name##", "Asha");
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##UCC##", "TRYAM01");

            Assert.Equal("Name: Asha end", body.Elements<Paragraph>().First().InnerText);
            Assert.Equal("UCC TRYAM01", body.Elements<Paragraph>().Last().InnerText);
        }
        [Fact]
        public void AMobileChangeIsConfirmedOnlyByTheOtpSentToTheNewNumber()
        {
            Templates("REKYC_OTP", "OTP <%= OTP %>", "OTP <%= OTP %> for <%= UCC %>");
            var page = new Connect_DotNet.ReKYC.accountModification();
            HandOff("TESTAMOTP1", ClientVars);
            var step = new HtmlInputHidden { Value = Connect_DotNet.ReKYC.accountModification.sentOTP };
            var typed = new HtmlInputText();
            Set(page, "hdnBtnUpdateMobileClicked", step);
            Set(page, "txtMobile", new HtmlInputText { Value = "9876512345" });
            Set(page, "txtMobileOTP", typed);
            Set(page, "btnSendMobileOTP", new HtmlButton());

            Call(page, "btnUpdateMobile_Click", page, EventArgs.Empty);
            string otp = (string)HttpContext.Current.Session["Jjddshdshjjjdsndffkkxs"];
            Assert.EndsWith("|919876512345||OTP " + otp + " for TRYAM01", File.ReadAllLines(Path.Combine(Kept, "sms", "sent.txt")).Last(l => l.Contains(otp)));

            step.Value = Connect_DotNet.ReKYC.accountModification.validateOTP;
            typed.Value = otp == "000000" ? "111111" : "000000";
            Call(page, "btnUpdateMobile_Click", page, EventArgs.Empty);
            Assert.Equal(otp, HttpContext.Current.Session["Jjddshdshjjjdsndffkkxs"]);
            typed.Value = otp;
            Call(page, "btnUpdateMobile_Click", page, EventArgs.Empty);
            Assert.Null(HttpContext.Current.Session["Jjddshdshjjjdsndffkkxs"]);
        }

        [Fact]
        public void SubmittedChangesAreSavedAndPrintedOnTheFormPdf()
        {
            WithKycFolder("HTMLtoPDF=Y", kyc =>
            {
                CommonFunctions.CopyFolder(Path.Combine(AppContext.BaseDirectory, "../../../../002_ConnectDotNet/db/ReKYC"), kyc + "/ReKYC");
                var page = new Connect_DotNet.ReKYC.accountModification();
                HandOff("TESTAMSAVE1", ClientVars);
                var changes = new DataTable();
                foreach (string column in new[] { "Slno", "modType", "recordType", "Modification", "ModificationValue" }) changes.Columns.Add(column);
                changes.Rows.Add("1", Connect_DotNet.ReKYC.accountModification.typeUpdateMobile, "", "Mobile", "9876512345");
                changes.Rows.Add("2", "DDPI", "DDPI", "DDPI : Addition", "Addition");
                changes.Rows.Add("3", "NSE Segment", "Segment", "NSE : Deactivate", "NSE#SH#Active#Deactivate");
                HttpContext.Current.Session["dtAccountModification"] = changes;
                var ddpi = new System.Web.UI.WebControls.RadioButtonList();
                ddpi.Items.Add("Addition"); ddpi.Items.Add("Revocation"); ddpi.SelectedIndex = 0;
                Set(page, "rblDDPIAdditionRevocation", ddpi);
                HttpContext.Current.Session["newMobile"] = "9876512345";
                foreach (string field in new[] { "hdnDigiLockerOpenTab", "hdnErrorMsgModalOpen", "hdnBtnSubmitModificationRequestsClicked" })
                    Set(page, field, new HtmlInputHidden());
                Set(page, "hdnLatitude", new HtmlInputHidden { Value = "18.52" });
                Set(page, "hdnLongitude", new HtmlInputHidden { Value = "73.85" });
                Set(page, "hdnTimestamp", new HtmlInputHidden { Value = "1766059200" });
                Set(page, "txtMobileOld", new HtmlInputText { Value = "9876500000" });

                Call(page, "saveRequestsAndGeneratePDF");

                string requestId = (string)HttpContext.Current.Session["requestId"], pdf = (string)HttpContext.Current.Session["Pdfpath"];
                Assert.Equal("9876512345", Sql("SELECT newMobile FROM db..REKYCMOD_MOBILE WHERE requestId = " + requestId, true));
                Assert.Equal("1", Convert.ToString(Sql("SELECT COUNT(*) FROM db..REKYCMOD_REQUESTS WHERE requestId = " + requestId + " AND subcd = 'TRYAM01' AND isKRA = 1", true)));
                Assert.Equal("Addition", Sql("SELECT Operation FROM db..REKYCMOD_DDPI WHERE requestId = " + requestId, true));
                Assert.Equal("NSE Deactivate", Sql("SELECT system + ' ' + newStatus FROM db..REKYCMOD_Segment WHERE requestId = " + requestId, true));
                Assert.StartsWith("%PDF", File.ReadAllText(pdf));
                Assert.Contains("<tr><td>Old mobile</td><td>9876500000</td></tr>\n<tr><td>New mobile</td><td>9876512345</td></tr>", File.ReadAllText(Path.ChangeExtension(pdf, ".htm")));
                Assert.Null(HttpContext.Current.Session["dtAccountModification"]);
            });
        }
        [Fact]
        public void TheWordFormIsFilledFromTheMasterDataAndTurnedIntoAPdfByLibreOffice()
        {
            Sql("DELETE FROM db..DLMAST WHERE SUBCD = 'TRYAM01'; DELETE FROM db..DLAGREE WHERE SUBCD = 'TRYAM01'; DELETE FROM db..MAILMAST WHERE id = 'CTRYAM01';" +
                "INSERT INTO db..DLMAST (SUBCD, DESCR, PAN_NO, ADD1, CITY, PIN, BIRTH_DATE) VALUES ('TRYAM01', 'Try Client', 'ABCPT1234K', '12 MG Road', 'Pune', '411001', '1985-08-15');" +
                "INSERT INTO db..DLAGREE (SUBCD) VALUES ('TRYAM01'); INSERT INTO db..MAILMAST (id, email, mobileno) VALUES ('CTRYAM01', 'try@example.com', '9876500000')");
            WithKycFolder("", kyc =>
            {
                var page = new Connect_DotNet.ReKYC.accountModification();
                HandOff("TESTAMWORD1", ClientVars);
                var changes = new DataTable();
                foreach (string column in new[] { "Slno", "modType", "recordType", "Modification", "ModificationValue" }) changes.Columns.Add(column);
                changes.Rows.Add("1", Connect_DotNet.ReKYC.accountModification.typeUpdateMobile, "", "Mobile", "9876512345");
                HttpContext.Current.Session["newMobile"] = "9876512345";
                foreach (string field in new[] { "hdnLatitude", "hdnLongitude", "hdnTimestamp" }) Set(page, field, new HtmlInputHidden { Value = "1" });
                Directory.CreateDirectory(kyc);
                string doc = kyc + "/form.docx";
                File.Copy(Path.Combine(AppContext.BaseDirectory, "../../../../002_ConnectDotNet/db/REKYC_MODIFICATION_KIT_TEMPLATE.docx"), doc);

                string pdf = (string)Call(page, "DocToPDFUsingLibreOffice", new INIFile("shrdbms_web.ini"), "77", changes, doc);

                using (var filled = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Open(doc, false))
                {
                    string text = filled.MainDocumentPart.Document.Body.InnerText;
                    Assert.Contains("Client: Try Client UCC: TRYAM01 PAN: ABCPT1234K Date of birth: 15-08-1985", text);
                    Assert.Contains("New mobile: 9876512345", text);
                }
                Assert.StartsWith("%PDF", File.ReadAllText(pdf));
            });
        }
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
            Templates("CLOSURE_MAIN_FORM", "<h2>Closure <%= requestId %></h2><%= ClosureRequestedFor %><%= TemplatesTradingAccountPart %><p><%= Latitude %></p>", "");
            Templates("CLOSURE_TR_FORM", "<p>UCC <%= UCC %> reason <%= ClosureReason %></p>", "");
            Templates("CLOSURE_TERMS", "<p>Terms of <%= BrokerName %></p>", "");
            WithKycFolder("", kyc =>
            {
                var page = ClosurePage("TESTAMCLOSE2");

                Call(page, "btnSubmit_Click", page, EventArgs.Empty);

                string closureId = Convert.ToString(HttpContext.Current.Session["closureId"]), pdf = (string)HttpContext.Current.Session["Pdfpath"];
                Assert.Equal("Trading", Sql("SELECT type FROM db..REKYC_CLOSUREDET WHERE closureId = " + closureId, true));
                Assert.Contains("<p>UCC TRYAM01 reason Moving abroad</p>", File.ReadAllText(Path.ChangeExtension(pdf, ".htm")));
                Assert.StartsWith("%PDF", File.ReadAllText(pdf));
            });
        }

        [Fact]
        public void OnlyTheRightClosureOtpLeadsToTheESign()
        {
            var page = ClosurePage("TESTAMCLOSE3");
            HttpContext.Current.Session["pdjdjdjldsdkjdsjdshjdshjdhjss"] = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("482913"));
            HttpContext.Current.Session["Pdfpath"] = "/tmp/closure.pdf";
            Set(page, "hdnBtnOTPClicked", new HtmlInputHidden { Value = "2" });
            Set(page, "txtOTP", new HtmlInputText { Value = "482914" });

            Call(page, "btnOTP_Click", page, EventArgs.Empty);

            Assert.Equal("/tmp/closure.pdf", HttpContext.Current.Session["Pdfpath"]);
            Assert.Null(((HtmlGenericControl)page.GetType().GetField("divLoading", Members).GetValue(page)).Style["display"]);

            Set(page, "txtOTP", new HtmlInputText { Value = "482913" });
            Assert.ThrowsAny<Exception>(() => Call(page, "btnOTP_Click", page, EventArgs.Empty));
            Assert.Null(HttpContext.Current.Session["Pdfpath"]);
        }
        [Fact]
        public void ANewBankAccountVerifiedByCashfreeFindsItsBankByIfscAndMicr()
        {
            Sql("DELETE FROM db..BANKMAST WHERE BANKCD IN ('TAM1', 'TAM2');" +
                "INSERT INTO db..BANKMAST (BANKCD, DESCR, RTGS, MICRNO) VALUES ('TAM1', 'HDFC BANK', 'HDFC0000123', '400240001')"); // beside the try data's HDFC branch (MICR 400240002)
            var page = new Connect_DotNet.ReKYC.accountModification();
            HandOff("TESTAMBANK1", ClientVars);
            var banks = new System.Web.UI.WebControls.DropDownList();
            Set(page, "cmbBanks", banks);
            Set(page, "txtBankIFSC", new HtmlInputText { Value = "HDFC0000123" });
            Set(page, "txtBankAcNo", new HtmlInputText { Value = "50100123456789" });
            Set(page, "hdnBankValidation", new HtmlInputHidden { Value = "CashFreeAPI" });

            Call(page, "btnFindBank_Click", page, EventArgs.Empty);

            Assert.Equal("HDFC", Assert.Single(banks.Items.Cast<System.Web.UI.WebControls.ListItem>()).Value);
            Assert.StartsWith("HDFC|HDFC BANK|HDFC0000123|400240002|50100123456789|RAVI KUMAR TIWARI|", (string)HttpContext.Current.Session["BankVerificationAPIdata"]);
        }
        [Fact]
        public void PastTheLicenceThePageShowsTheClientsMasterData()
        {
            Templates("REKYC_INSTRUCTIONS", "<p>Pick the changes</p>", "");
            Sql("DELETE FROM db..DLMAST WHERE SUBCD = 'TRYAM01'; DELETE FROM db..DLAGREE WHERE SUBCD = 'TRYAM01'; DELETE FROM db..MAILMAST WHERE id = 'CTRYAM01';" +
                "INSERT INTO db..DLMAST (SUBCD, DESCR, PAN_NO, ADD1, CITY, PIN, BIRTH_DATE) VALUES ('TRYAM01', 'Try Client', 'ABCPT1234K', '12 MG Road', 'Pune', '411001', '1985-08-15');" +
                "INSERT INTO db..DLAGREE (SUBCD, UID) VALUES ('TRYAM01', '999941057058'); INSERT INTO db..MAILMAST (id, email, mobileno) VALUES ('CTRYAM01', 'try@example.com', '9876500000');" +
                "INSERT INTO db..KRAMASTER (SYSTEM, TYPE, CODE, DESCR) SELECT 'KRA_CKYC', 'COUNTRY', 'IN', 'India' WHERE NOT EXISTS (SELECT 1 FROM db..KRAMASTER WHERE SYSTEM = 'KRA_CKYC' AND TYPE = 'COUNTRY' AND CODE = 'IN')");
            var page = new Connect_DotNet.ReKYC.accountModification();
            HandOff("TESTAMSHOW1", ClientVars);
            foreach (FieldInfo field in page.GetType().GetFields(Members | BindingFlags.DeclaredOnly).Where(f => typeof(System.Web.UI.Control).IsAssignableFrom(f.FieldType)))
                field.SetValue(page, Activator.CreateInstance(field.FieldType));
            var bankType = (HtmlSelect)page.GetType().GetField("selectBankType", Members).GetValue(page);
            bankType.Items.Add("Primary"); bankType.Items.Add("Secondary");

            foreach (string step in new[] { "setInstruction", "AddtermsandconditionsHTML", "populateData", "bindData", "bindBankAcounts", "bindNominees" })
                Call(page, step);

            string Shown(string span) => ((HtmlGenericControl)page.GetType().GetField(span, Members).GetValue(page)).InnerHtml;
            Assert.Equal("Try Client", Shown("spanName"));
            Assert.Equal("xxxxxxxx7058", Shown("spanAadhaar"));
            Assert.Equal("9876500000", ((HtmlInputText)page.GetType().GetField("txtMobileOld", Members).GetValue(page)).Value);
        }
    
        [Fact]
        public void AnEmailChangeIsConfirmedOnlyByTheOtpMailedToTheNewAddress()
        {
            Templates("REKYC_OTP", "Your OTP <%= OTP %> for <%= UCC %>", "");
            var page = new Connect_DotNet.ReKYC.accountModification();
            HandOff("TESTAMMAIL1", ClientVars, "http://127.0.0.1/ReKYC/accountModification.aspx");  // a path whose web configuration no other test has asked for
            var step = new HtmlInputHidden { Value = Connect_DotNet.ReKYC.accountModification.sentOTP };
            var typed = new HtmlInputText();
            Set(page, "hdnBtnUpdateEmailClicked", step);
            Set(page, "txtEmail", new HtmlInputText { Value = "new.try@example.com" });
            Set(page, "txtEmailOTP", typed);
            Set(page, "btnSendEmailOTP", new HtmlButton());

            OtherTests.AsHosted(() => Call(page, "btnUpdateEmail_Click", page, EventArgs.Empty));
            string otp = (string)HttpContext.Current.Session["Jjddshdshjjjdsndffkkxs"];
            string mail = File.ReadAllText(new DirectoryInfo(Path.Combine(Kept, "mail")).GetFiles("*.eml").OrderBy(f => f.Name).Last().FullName);
            Assert.Contains("To: new.try@example.com", mail);
            Assert.Equal("Your OTP " + otp + " for TRYAM01", System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(mail.Substring(mail.IndexOf("\r\n\r\n")).Trim())));

            step.Value = Connect_DotNet.ReKYC.accountModification.validateOTP;
            typed.Value = otp == "000000" ? "111111" : "000000";
            Call(page, "btnUpdateEmail_Click", page, EventArgs.Empty);
            Assert.Equal(otp, HttpContext.Current.Session["Jjddshdshjjjdsndffkkxs"]);
            typed.Value = otp;
            Call(page, "btnUpdateEmail_Click", page, EventArgs.Empty);
            Assert.Null(HttpContext.Current.Session["Jjddshdshjjjdsndffkkxs"]);
        }

        /// <summary>
        /// Saves the changes ("modType|Modification|ModificationValue") as the page's submit does, on the
        /// page's controls as fill sets them, the form printed from the HTML templates; gives the request id
        /// and the printed form (or the error the page shows).
        /// </summary>
        static string[] SaveChanges(Action<Connect_DotNet.ReKYC.accountModification> fill, params string[] changes)
        {
            string[] saved = null;
            HttpContext.Current = null;
            WithKycFolder("HTMLtoPDF=Y", kyc =>
            {
                CommonFunctions.CopyFolder(Path.Combine(AppContext.BaseDirectory, "../../../../002_ConnectDotNet/db/ReKYC"), kyc + "/ReKYC");
                var page = new Connect_DotNet.ReKYC.accountModification();
                HandOff("TESTAMSAVE2", ClientVars);
                foreach (FieldInfo field in page.GetType().GetFields(Members | BindingFlags.DeclaredOnly).Where(f => typeof(System.Web.UI.Control).IsAssignableFrom(f.FieldType)))
                    field.SetValue(page, Activator.CreateInstance(field.FieldType));
                typeof(System.Web.UI.Page).GetMethod("SetContext", Members).Invoke(page, new object[] { HttpContext.Current });
                var table = new DataTable();
                foreach (string column in new[] { "Slno", "modType", "recordType", "Modification", "ModificationValue" }) table.Columns.Add(column);
                foreach (string change in changes) table.Rows.Add(table.Rows.Count + 1, change.Split('|')[0], "", change.Split('|')[1], change.Split('|')[2]);
                HttpContext.Current.Session["dtAccountModification"] = table;
                fill(page);

                Call(page, "saveRequestsAndGeneratePDF");

                string pdf = (string)HttpContext.Current.Session["Pdfpath"], requestId = Convert.ToString(Sql("SELECT MAX(requestId) FROM db..REKYCMOD_REQUESTS WHERE subcd = 'TRYAM01'", true));
                if (pdf == null)
                    saved = new[] { requestId, ((HtmlInputHidden)page.GetType().GetField("hdnErrorMsgModalOpen", Members).GetValue(page)).Value };
                else
                {
                    Assert.StartsWith("%PDF", File.ReadAllText(pdf));
                    saved = new[] { requestId, File.ReadAllText(Path.ChangeExtension(pdf, ".htm")) };
                }
            });
            return saved;
        }

        static void Pick(object page, string list, string text, string value)
        {
            var control = (System.Web.UI.WebControls.ListControl)page.GetType().GetField(list, Members).GetValue(page);
            control.Items.Add(new System.Web.UI.WebControls.ListItem(text, value) { Selected = true });
        }

        static void Type(object page, string field, string value) => ((dynamic)page.GetType().GetField(field, Members).GetValue(page)).Value = value;

        [Fact]
        public void ANewAddressIsSavedAsPermanentAndCorrespondenceAddressAndPrinted()
        {
            string[] saved = SaveChanges(page =>
            {
                Type(page, "txtAddress1", "14 FC Road"); Type(page, "txtAddressCity", "Pune"); Type(page, "txtAddressPincode", "411004");
                foreach (string prefix in new[] { "cmbAddress", "cmbCorrAddress" })
                {
                    Pick(page, prefix + "Proof", "Aadhaar", "12"); Pick(page, prefix + "State", "Maharashtra", "MH"); Pick(page, prefix + "Country", "India", "IN");
                }
                ((HtmlInputCheckBox)page.GetType().GetField("chkCorrAddrSameAsPerm", Members).GetValue(page)).Checked = true;
            }, Connect_DotNet.ReKYC.accountModification.typeUpdateAddress + "|Address|14 FC Road");

            Assert.Equal("14 FC Road|Pune|411004|MH|14 FC Road|12", Sql("SELECT ADD1 + '|' + CITY + '|' + PIN + '|' + STATE + '|' + COR_ADD1 + '|' + COR_AddPrf FROM db..REKYCMOD_ADDRESS WHERE requestId = " + saved[0], true));
            Assert.Equal("1", Convert.ToString(Sql("SELECT CAST(isKRA AS int) FROM db..REKYCMOD_REQUESTS WHERE requestId = " + saved[0], true)));
            Assert.Contains("14 FC Road", saved[1]);
        }

        [Fact]
        public void ANewDateOfBirthIsSavedWithItsProofType()
        {
            string[] saved = SaveChanges(page => { Type(page, "dtDateofBirth", "1985-08-16"); Pick(page, "cmbDateofBirthProof", "PAN card", "PAN"); },
                Connect_DotNet.ReKYC.accountModification.typeUpdateDOB + "|Date of birth|16/08/1985");

            Assert.Equal("1985-08-16|PAN", Sql("SELECT CAST(CAST(DOB AS date) AS varchar) + '|' + DOBPrf FROM db..REKYCMOD_DOB WHERE requestId = " + saved[0], true));
        }

        [Fact]
        public void ANewIncomeRangeIsSavedAsARequestWithoutKraChange()
        {
            string[] saved = SaveChanges(page => { Pick(page, "cmbIncomeRange", "5-10 Lac", "04"); Pick(page, "cmbIncomeProof", "ITR", "ITR"); },
                Connect_DotNet.ReKYC.accountModification.typeUpdateIncomeRange + "|Income range|5-10 Lac");

            Assert.Equal("04|ITR", Sql("SELECT IncomeRange + '|' + IncomePrf FROM db..REKYCMOD_INCOME WHERE requestId = " + saved[0], true));
            Assert.Equal("0", Convert.ToString(Sql("SELECT CAST(isKRA AS int) FROM db..REKYCMOD_REQUESTS WHERE requestId = " + saved[0], true)));
        }

        [Fact]
        public void AnAddedNomineeIsSavedWithItsIdFileAndAnOptOutAsOneRow()
        {
            var nominees = new DataTable();
            foreach (string column in new[] { "modStatus", "NomineeNo", "Descr", "Prefix", "Relation", "Percent", "Add1", "Add2", "Add3", "City", "Pincode", "State", "Country",
                "Mobile", "Phone", "Email", "IdType", "IdNumber", "DOB", "IsMinor" }) nominees.Columns.Add(column);
            nominees.Rows.Add("Add", "1", "Meera Client", "Mrs", "Spouse", "100", "12 MG Road", "", "", "Pune", "411001", "MH", "IN", "9876500001", "", "", "PAN", "ABCPM1234K", "1988-01-02", "false");
            var files = new DataTable();
            foreach (string column in new[] { "NomineeNo", "fileContent", "fileName" }) files.Columns.Add(column);
            var image = new MemoryStream();
            new System.Drawing.Bitmap(40, 20).Save(image, System.Drawing.Imaging.ImageFormat.Png);
            files.Rows.Add("1", System.Text.Encoding.Default.GetString(image.ToArray()), "meera-pan.png");

            string[] saved = SaveChanges(page =>
            {
                HttpContext.Current.Session["dtNominees"] = nominees; HttpContext.Current.Session["dtNomDocFilesUpload"] = files;
                Pick(page, "cmbNomState", "Maharashtra", "MH"); Pick(page, "cmbNomCountry", "India", "IN"); Pick(page, "cmbNomIdType", "PAN", "PAN");
            },
                Connect_DotNet.ReKYC.accountModification.typeAddNominee + "|Nominee|1");
            Assert.Equal("A||Meera Client|100|meera-pan.png", Sql("SELECT Operation + '|' + NomineeNo + '|' + Descr + '|' + CAST(Percent AS varchar) + '|' + IDFileName FROM db..REKYCMOD_NOMINEE WHERE requestId = " + saved[0], true));

            saved = SaveChanges(page => { }, Connect_DotNet.ReKYC.accountModification.typeOptoutNomination + "|Nomination|Opt Out");
            Assert.Equal("O", Sql("SELECT Operation FROM db..REKYCMOD_NOMINEE WHERE requestId = " + saved[0], true));
        }

        [Fact]
        public void ANewBankAccountVerifiedByCashfreeIsSavedAsAnAddition()
        {
            string[] saved = SaveChanges(page =>
            {
                var banks = (DataTable)Call(page, "getBanksTable", "");
                DataRow bank = banks.NewRow();
                foreach (var value in new (string, object)[] { ("ID", "50100123456789TRYAM01"), ("TYPE", "Secondary"), ("BANKCD", "TAM2"), ("BANK", "HDFC BANK"), ("RTGS", "HDFC0000123"),
                    ("MICR", "400240002"), ("ACNO", "50100123456789"), ("CLIENTNAME", "RAVI KUMAR TIWARI"), ("modStatus", "Add"), ("apiValidation", true), ("apiSuccess", true) })
                    bank[value.Item1] = value.Item2;
                banks.Rows.Add(bank);
                HttpContext.Current.Session["dtBanks"] = banks;
            }, Connect_DotNet.ReKYC.accountModification.typeAddBank + "|Bank|50100123456789");

            Assert.Equal("TAM2|50100123456789|CashFreeAPI", Sql("SELECT BANKCD + '|' + ACNO + '|' + Validation FROM db..REKYCMOD_BANK WHERE requestId = " + saved[0], true));
            Assert.Contains("50100123456789", saved[1]);
        }

        [Fact]
        public void ANewDematAccountIsSavedButAClientMasterThatIsNoPdfIsRefused()
        {
            string[] saved = SaveChanges(page =>
            {
                var dps = (DataTable)Call(page, "getDPTable", "");
                dps.Rows.Add("IN3000001234567", "Secondary", "IN300000", "Try DP", "1234567", "Add");
                var files = new DataTable();
                foreach (string column in new[] { "ID", "DPID", "CLIENTID", "mode", "fileContent", "fileName" }) files.Columns.Add(column);
                files.Rows.Add("IN3000001234567", "IN300000", "1234567", "Add", "cml bytes", "cml.pdf");
                HttpContext.Current.Session["dtDP"] = dps;
                HttpContext.Current.Session["dtDPClientMasterAsyncFileUpload"] = files;
            }, Connect_DotNet.ReKYC.accountModification.typeAddDP + "|DP|IN3000001234567");

            Assert.Equal("IN300000|1234567|Try DP|cml.pdf", Sql("SELECT DPID + '|' + CLIENTID + '|' + DPName + '|' + ClientMasterFileName FROM db..REKYCMOD_DP WHERE requestId = " + saved[0], true));
            Assert.Equal("Error in PDF file####The file is not a valid PDF document.", saved[1]);
        }
    
        [Fact]
        public void AnAuthorisedRepresentativeIsSavedAndPrinted()
        {
            string[] saved = SaveChanges(page =>
            {
                Type(page, "authorizedRepresentativeName", "Anil Client"); Type(page, "authorizedRepresentativePanCard", "ABCPA1234K");
                Type(page, "authorizedRepresentativeDOB", "1960-05-04"); Type(page, "authorizedRepresentativeRelation", "Father");
                Pick(page, "cmbAuthorizedRepresentativeGender", "Male", "M");
            }, Connect_DotNet.ReKYC.accountModification.typeAddAuthorizedRepresentative + "|Authorized representative|Anil Client");

            Assert.Equal("Anil Client|ABCPA1234K|M|Father", Sql("SELECT NAME + '|' + PAN + '|' + Gender + '|' + Relation FROM db..REKYCMOD_AUTHREP WHERE requestId = " + saved[0], true));
            Assert.Contains("Anil Client", saved[1]);
        }

        [Fact]
        public void KraDocumentsSendsTheClientToConfirmDetailsWhereTheStepNowIs()
        {
            var page = new Connect_DotNet.ReKYC.kraDocuments();
            HandOff("TESTAMKRA1", ClientVars, "http://127.0.0.1/ReKYC/kraDocuments.aspx");
            typeof(System.Web.UI.Page).GetMethod("SetContext", Members).Invoke(page, new object[] { HttpContext.Current });

            OtherTests.AsHosted(() => Call(page, "Page_Load", page, EventArgs.Empty));

            Assert.EndsWith("/ConfirmDetails.aspx", HttpContext.Current.Response.RedirectLocation);
        }
    }
}
