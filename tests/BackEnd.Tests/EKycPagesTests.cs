using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Connect_DotNet;
using Connect_DotNet.eKYC;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>Each page of the account-opening wizard (eKYC/) and of ReActivation/, through its own handler as a request runs it.</summary>
    [Collection("database")]
    public class EKycPagesTests : IDisposable
    {
        const BindingFlags Own = BindingFlags.NonPublic | BindingFlags.Instance;

        // Outside the web host the app's virtual and physical paths are unset, and Response.Redirect's look at the
        // app's configuration fails (and leaves the configuration broken for later pages): give them, as the host does.
        public EKycPagesTests()
        {
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".appPath", Path.GetTempPath());
        }

        public void Dispose()
        {
            HttpContext.Current = null;
            AppDomain.CurrentDomain.SetData(".appVPath", null);
            AppDomain.CurrentDomain.SetData(".appPath", null);
        }

        /// <summary>A POST of a form with files as the browser sends it (multipart/form-data); a field without a file name is a plain field.</summary>
        class Upload : System.Web.Hosting.SimpleWorkerRequest
        {
            const string Boundary = "----ekyc-upload";
            readonly byte[] body;
            public Upload(string page, string query, (string field, string fileName, byte[] content)[] fields) : base("/", Path.GetTempPath(), page, query, new StringWriter())
            {
                var ms = new MemoryStream();
                void Text(string text) { byte[] b = System.Text.Encoding.UTF8.GetBytes(text); ms.Write(b, 0, b.Length); }
                foreach (var (field, fileName, content) in fields)
                {
                    Text("--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + field + "\"" + (fileName == null ? "" : "; filename=\"" + fileName + "\"\r\nContent-Type: application/octet-stream") + "\r\n\r\n");
                    ms.Write(content, 0, content.Length);
                    Text("\r\n");
                }
                Text("--" + Boundary + "--\r\n");
                body = ms.ToArray();
            }
            public override string GetHttpVerbName() => "POST";
            public override byte[] GetPreloadedEntityBody() => body;
            public override int GetPreloadedEntityBodyLength() => body.Length;
            public override bool IsEntireEntityBodyIsPreloaded() => true;
            public override string GetKnownRequestHeader(int index) => index == HeaderContentType ? "multipart/form-data; boundary=" + Boundary : index == HeaderContentLength ? body.Length.ToString() : null;
            public override string MapPath(string virtualPath) => Path.GetTempPath();
        }

        /// <summary>The page as a request to eKYC/ (or <paramref name="folder"/>) sets it up: context, session with <c>ekycId</c>, and each control it declares;
        /// with <paramref name="posted"/>, the request is a POST of those fields and files.</summary>
        static T Open<T>(string ekycId, string query = "", string folder = "eKYC", params (string field, string fileName, byte[] content)[] posted) where T : Page, new()
        {
            var page = new T();
            var context = posted.Length == 0 ? new HttpContext(new HttpRequest("", "http://127.0.0.1/" + folder + "/" + typeof(T).Name + ".aspx", query), new HttpResponse(new StringWriter()))
                : new HttpContext(new Upload(folder + "/" + typeof(T).Name + ".aspx", query, posted));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("aspnet-session-pages", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;
            typeof(HttpContext).GetField("timeout_possible", Own).SetValue(context, 1); // Redirect ends the request, as in the host
            if (ekycId != null) context.Session["ekycId"] = ekycId;
            foreach (var f in new Dictionary<string, object> { { "_context", context }, { "_request", context.Request }, { "_response", context.Response } })
                typeof(Page).GetField(f.Key, Own).SetValue(page, f.Value);
            for (var t = typeof(T); t != typeof(Page); t = t.BaseType)
                foreach (var f in t.GetFields(Own | BindingFlags.DeclaredOnly))
                    if (typeof(Control).IsAssignableFrom(f.FieldType) && f.GetValue(page) == null && f.FieldType.GetConstructor(Type.EmptyTypes) != null)
                        f.SetValue(page, Activator.CreateInstance(f.FieldType));
            // the ScriptManager of its markup, which takes the alerts the code registers
            page.Items[typeof(ScriptManager).GetField("ScriptManagerKey", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)] = new ScriptManager();
            ssApp.oApp.SessionVars = (ssConnectApplication)ssConnApp.oApp;
            return page;
        }

        /// <summary>Runs a handler of the page on a thread of its own, as a request does (Redirect ends it); returns where it redirected ("" if it did not).</summary>
        static string Run(Page page, string handler)
        {
            var context = (HttpContext)typeof(Page).GetField("_context", Own).GetValue(page);
            Exception error = null;
            var thread = new System.Threading.Thread(() =>
            {
                HttpContext.Current = context;
                try { page.GetType().GetMethod(handler, Own | BindingFlags.DeclaredOnly).Invoke(page, new object[] { page, EventArgs.Empty }); }
                catch (System.Threading.ThreadAbortException) { System.Threading.Thread.ResetAbort(); }
                catch (TargetInvocationException e) when (e.InnerException is System.Threading.ThreadAbortException) { System.Threading.Thread.ResetAbort(); }
                catch (TargetInvocationException e) { error = e.InnerException; }
            });
            thread.Start();
            thread.Join();
            if (error != null) throw new Exception(handler + " failed", error);
            return (page.Response.RedirectLocation ?? "").TrimStart('/');
        }

        /// <summary>Fills the page's controls as the browser posts them (a list gets the posted item).</summary>
        static void Set(Page page, params (string name, object value)[] values)
        {
            foreach (var (name, value) in values)
            {
                var field = page.GetType().GetField(name, Own);
                switch (field.GetValue(page))
                {
                    case System.Web.UI.WebControls.ListControl list: list.Items.Add((string)value); list.SelectedValue = (string)value; break;
                    case HtmlSelect select: select.Items.Add((string)value); select.Value = (string)value; break;
                    case HtmlInputCheckBox box: box.Checked = (bool)value; break;
                    case Control control: control.GetType().GetProperty("Value").SetValue(control, value); break;
                    default: field.SetValue(page, value); break;
                }
            }
        }

        static T Get<T>(Page page, string name) => (T)page.GetType().GetField(name, Own).GetValue(page);

        /// <summary>The scripts the page registered to run in the browser (its alerts).</summary>
        static string Scripts(Page page)
        {
            string all = "";
            for (object entry = typeof(ClientScriptManager).GetField("startupScriptBlocks", Own).GetValue(page.ClientScript); entry != null;
                 entry = entry.GetType().GetField("Next", Own | BindingFlags.Public).GetValue(entry))
                all += entry.GetType().GetField("Script", Own | BindingFlags.Public).GetValue(entry);
            return all;
        }

        static void Sql(string sql) =>
            new SqlCommand(sql.Replace("db..", ssConnApp.oApp.cDbName + "..").Replace("adm..", ssConnApp.oApp.cAdminDbName + ".."), ssConnApp.oApp.oDbEngine.oConnection).ExecuteNonQuery();

        /// <summary>A fresh account-opening request at <paramref name="step"/> (nothing else of it kept).</summary>
        static string NewRequest(int id, string step)
        {
            Sql($@"DELETE FROM db..EKYC_REQUESTS WHERE ekycId={id}; DELETE FROM db..EKYC_documents WHERE ekycId={id}; DELETE FROM db..EKYC_Address WHERE ekycId={id};
                INSERT INTO db..EKYC_REQUESTS (ekycId, mobile, firstName, lastName, email, birthdate, step) VALUES ({id}, '9876{id}', 'RAVI', 'TIWARI', 'ravi@example.com', '1985-08-15', '{step}')");
            return id.ToString();
        }

        static string Column(string table, int id, string column) =>
            Convert.ToString(new SqlCommand($"SELECT {column} FROM {ssConnApp.oApp.cDbName}..{table} WHERE ekycId={id}", ssConnApp.oApp.oDbEngine.oConnection).ExecuteScalar()).Trim();

        // A resume link puts its request in the session and opens its page; an expired one's redirect is caught, so it ends on OpenAccount;
        // opened plainly, the page refuses without the eKYC licence.
        [Fact]
        public void OpenAccountFollowsItsLinkAndRefusesWithoutTheLicence()
        {
            string Link(DateTime time) => "qsdata=" + HttpUtility.UrlEncode(eKYCfunctions.getQSdata("990201####" + time.ToString("yyyy-MM-dd HH:mm:ss") + "####capturePhoto.aspx"));
            var page = Open<OpenAccount>(null, Link(DateTime.Now));
            Assert.Equal("capturePhoto.aspx", Run(page, "Page_Load"));
            Assert.Equal("990201", page.Session["ekycId"]);
            Assert.Equal("OpenAccount.aspx", Run(Open<OpenAccount>(null, Link(DateTime.Now.AddHours(-1))), "Page_Load"));

            page = Open<OpenAccount>(null);
            Assert.Equal("", Run(page, "Page_Load"));
            Assert.StartsWith("You do not have licence for eKYC!", Get<HtmlGenericControl>(page, "spanError").InnerHtml);
            Assert.False(Get<Control>(page, "divMain").Visible);
        }

        // The e-mail OTP: Send OTP mails one (kept on the request); a wrong one is refused, the one sent moves the request on to PAN verification.
        [Fact]
        public void YourDetailsTakesOnlyTheOtpItSent()
        {
            var page = Open<YourDetails>(NewRequest(990202, "Validated Mobile OTP"));
            Set(page, ("ekycId", "990202"), ("hdnBtnEmailVerificationClicked", "Sent OTP"), ("txtEmail", "ravi@example.com"), ("txtFirstName", "Ravi"), ("txtLastName", "Tiwari"));
            Assert.Equal("", Run(page, "btnEmailVerification_Click"));
            string otp = Column("EKYC_REQUESTS", 990202, "emailOTP");
            // the next postback, in the session the OTP was sent in
            var session = SessionStateUtility.GetHttpSessionStateFromContext(HttpContext.Current);
            page = Open<YourDetails>("990202");
            SessionStateUtility.RemoveHttpSessionStateFromContext(HttpContext.Current);
            SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, session);
            Set(page, ("ekycId", "990202"), ("hdnBtnEmailVerificationClicked", "Validate OTP"), ("txtEmail", "ravi@example.com"), ("txtEmailOTP", "x"));
            Assert.Equal("", Run(page, "btnEmailVerification_Click"));
            Assert.Contains("Invalid OTP entered!", Scripts(page));

            Set(page, ("txtEmailOTP", otp));
            Assert.Equal("PANVerification.aspx", Run(page, "btnEmailVerification_Click"));
            Assert.Equal("Validated Email OTP", Column("EKYC_REQUESTS", 990202, "step"));
        }

        // A malformed PAN and one of an existing client are refused; one that NSDL (its stand-in) verifies for the applicant's name and birth date
        // is kept, and Continue moves the request on to the segments.
        [Fact]
        public void PanVerificationKeepsThePanNsdlVerifiedAndGoesOn()
        {
            NewRequest(990218, "Validated Email OTP");
            Sql("UPDATE db..EKYC_REQUESTS SET firstName='PRIYA', lastName='SHARMA' WHERE ekycId=990218");
            var page = Open<PANVerification>("990218");
            foreach (var (pan, refusal) in new[] { ("ABC123", "Invalid PAN Card Number."), ("ABCPT1234K", "This PAN [ABCPT1234K] has already been registered by another client") })
            {
                Set(page, ("ekycId", "990218"), ("hdnBtnPANVerificationClicked", "panVerification"), ("txtPAN", pan), ("dtBirthdate", "1990-01-02"));
                Run(page, "btnPANVerification_Click");
                Assert.Contains(refusal, Get<HtmlGenericControl>(page, "divAlertMsg").InnerHtml);
            }

            Set(page, ("txtPAN", "bcdps2345l"));
            string home = garvaNor.ssApp.oApp.cHomeDir;
            garvaNor.ssApp.oApp.cHomeDir = Path.Combine(AppContext.BaseDirectory, "../../../../002_ConnectDotNet");  // the INI's [KYC] BASE_FOLDER, where services.sh made the NSDL certificate
            try
            {
                Set(page, ("dtBirthdate", ""));
                Assert.Equal("", Run(page, "btnPANVerification_Click"));
                Assert.Contains("Please enter a valid date of birth.", Get<HtmlGenericControl>(page, "divAlertMsg").InnerHtml);
                Set(page, ("dtBirthdate", "1990-01-02"));
                Assert.Equal("", Run(page, "btnPANVerification_Click"));
            }
            finally { garvaNor.ssApp.oApp.cHomeDir = home; }
            Assert.Contains("this PAN [BCDPS2345L] successfully verified by NSDL", Get<HtmlGenericControl>(page, "divAlertMsg").InnerHtml);
            Set(page, ("hdnBtnPANVerificationClicked", "panVerificationNext"));
            Assert.Equal("selectSegments.aspx", Run(page, "btnPANVerification_Click"));
            Assert.Equal("BCDPS2345L|PAN verified|1", Column("EKYC_REQUESTS", 990218, "CONCAT(pan, '|', step, '|', panVerified)"));
        }

        [Fact]
        public void SelectSegmentsKeepsTheTickedSegments()
        {
            var page = Open<selectSegments>(NewRequest(990203, "PAN verified"));
            Sql("DELETE FROM db..EKYC_SEGMENTS WHERE ekycId=990203");
            Set(page, ("ekycId", "990203"), ("checkEquity", true), ("checkMF", true));
            Assert.Equal("aadhaarKYC.aspx", Run(page, "btnContinueClick_Click"));
            Assert.Equal("1|0|1", Column("EKYC_SEGMENTS", 990203, "CONCAT(Equity, '|', Derivative, '|', MF)"));
            Assert.Equal("Segments updated", Column("EKYC_REQUESTS", 990203, "step"));
        }

        // Aadhaar: DigiLocker is asked with the request handed over in the session; otherwise the details are typed in.
        [Fact]
        public void AadhaarKycGoesToDigiLockerOrToManualEntry()
        {
            var page = Open<aadhaarKYC>(NewRequest(990204, "Segments updated"));
            Set(page, ("ekycId", "990204"), ("hdnBtnContinueClicked", "DigiLocker"));
            Assert.Equal("digiLockerConnect.aspx", Run(page, "btnContinueClick_Click"));
            Assert.Equal("EKYC|990204", page.Session["digiLockerReqType"] + "|" + page.Session["digiLockerReqId"]);

            page = Open<aadhaarKYC>("990204");
            Set(page, ("ekycId", "990204"), ("hdnBtnContinueClicked", "Manual"));
            Assert.Equal("manuallyProcessing.aspx", Run(page, "btnContinueClick_Click"));
        }

        [Fact]
        public void ManuallyProcessingKeepsTheTypedAddressAndTheAadhaarsLastDigits()
        {
            var page = Open<manuallyProcessing>(NewRequest(990205, "Segments updated"));
            Set(page, ("ekycId", "990205"), ("txtAadhaar", "234567890123"), ("cmbGender", "M"), ("txtNationality", "Indian"), ("txtAdd1", "12 MG Road"),
                ("txtCity", "Pune"), ("txtPincode", "411001"), ("cmbState", "MH"), ("cmbCountry", "IN"));
            Assert.Equal("capturePhoto.aspx", Run(page, "btnContinueClick_Click"));
            Assert.Equal("0123|Manually|Aadhaar KYC", Column("EKYC_REQUESTS", 990205, "CONCAT(aadhaar, '|', fetchDataFrom, '|', step)"));
            Assert.Equal("Pune|MH|Pune", Column("EKYC_Address", 990205, "CONCAT(City, '|', State, '|', cor_City)"));
        }

        // Save without a captured photo is refused; Capture crops the camera's picture to a square, which Save keeps, and the request goes on to the profile.
        [Fact]
        public void CapturePhotoSavesTheCapturedPhoto()
        {
            var page = Open<capturePhoto>(NewRequest(990206, "Aadhaar KYC"));
            Set(page, ("ekycId", "990206"), ("hdnBtnContinueClicked", "Save"));
            Assert.Equal("", Run(page, "btnContinueClick_Click"));
            Assert.Contains("Unable to capture photo", Scripts(page));

            using (var camera = new System.Drawing.Bitmap(60, 40))
            using (var png = new MemoryStream())
            {
                camera.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                Set(page, ("hdnBtnContinueClicked", "Capture"), ("hdnImage", "data:image/png;base64," + Convert.ToBase64String(png.ToArray())), ("hdnActualWidth", "60"),
                    ("hdnActualHeight", "40"), ("hdnActualAspectRatio", "1.5"));
            }
            Assert.Equal("", Run(page, "btnContinueClick_Click"));
            using (var photo = new System.Drawing.Bitmap(new MemoryStream(Convert.FromBase64String((string)page.Session["capturedPhotoBase64String"]))))
                Assert.Equal("32x32", photo.Width + "x" + photo.Height);
            Set(page, ("hdnBtnContinueClicked", "Save"));
            Assert.Equal("profile.aspx", Run(page, "btnContinueClick_Click"));
            Assert.Equal("capturedPhoto_990206.png", Column("EKYC_documents", 990206, "capturePhotoFileName"));
            Assert.Equal("Photo Captured", Column("EKYC_REQUESTS", 990206, "step"));
        }

        [Fact]
        public void ProfileKeepsTheApplicantsDetails()
        {
            var page = Open<profile>(NewRequest(990207, "Photo Captured"));
            Sql("UPDATE db..EKYC_REQUESTS SET BorrowedFundsAmount=5000 WHERE ekycId=990207");
            Set(page, ("ekycId", "990207"), ("rdblMaritalStatus", "M"), ("txtFatherFirstName", " ramesh "), ("cmbIntroducerType", ""), ("txtIntroducerCode", "AP01"),
                ("txtAnnualIncome", "500000"), ("selectFATCAStatus", "No"), ("selectTaxResidentOtherThanIndia", "Yes"), ("txtTaxResidentCountry", "US"),
                ("selectInvestFundsFrom", "Own Funds"), ("txtInvestFromBorrowedFundsAmount", "5000"));
            Assert.Equal("addBank.aspx", Run(page, "btnContinueClick_Click"));
            // no introducer type: the code typed is dropped; no FATCA: no other tax residence; own funds: no borrowed amount
            Assert.Equal("M|RAMESH||500000||0.00", Column("EKYC_REQUESTS", 990207, "CONCAT(maritalStatus, '|', fatherFirstName, '|', introducerCode, '|', annualIncome, '|', TaxResCountry, '|', BorrowedFundsAmount)"));
            Assert.Equal("Profile", Column("EKYC_REQUESTS", 990207, "step"));
        }

        // Continue with the account checked by the bank API (Cashfree's stand-in): the bank's name and MICR from its answer, the bank code
        // of that branch in BANKMAST and the applicant's name the page shows, kept on the request, which goes on to the nomination.
        [Fact]
        public void AddBankKeepsTheAccountTheBankApiVerified()
        {
            Sql("DELETE FROM db..EKYC_Banks WHERE ekycId=990215; DELETE FROM db..BANKMAST WHERE bankcd='TSTC'; INSERT INTO db..BANKMAST (bankcd, descr, rtgs, micrno, branch) VALUES ('TSTC', 'AAA TEST HDFC', 'HDFC0000123', '400240002', 'Fort')");
            var page = Open<addBank>(NewRequest(990215, "Profile"));
            Assert.Equal("", Run(page, "Page_Load"));
            Set(page, ("ekycId", "990215"), ("hdnBankValidation", "API"), ("txtBankIFSC", "HDFC0000123"), ("txtConfirmBankAccountNumber", "50100123456789"));
            try { Assert.Equal("Nomination.aspx", Run(page, "btnContinueClick_Click")); }
            finally { Sql("DELETE FROM db..BANKMAST WHERE bankcd='TSTC'"); }
            Assert.Equal("TSTC|HDFC BANK|400240002|RAVI TIWARI|50100123456789|CashFreeAPI|1", Column("EKYC_Banks", 990215, "CONCAT(bankcd, '|', bank, '|', MICR, '|', acName, '|', acNo, '|', verification, '|', apiSuccess)"));
            Assert.Equal("Added Bank", Column("EKYC_REQUESTS", 990215, "step"));
        }

        // Shares must add up to 100% (a residue is refused); opting out keeps three blank nominees marked opted out.
        [Fact]
        public void NominationRefusesALeftOverShareAndKeepsAnOptOut()
        {
            var page = Open<Nomination>(NewRequest(990208, "Added Bank"));
            Sql("DELETE FROM db..EKYC_Nominees WHERE ekycId=990208");
            Set(page, ("ekycId", "990208"), ("hdnNomResidualPercent", "40"), ("hdnBtnContinueClicked", ""));
            Assert.Equal("", Run(page, "btnContinueClick_Click"));
            Assert.Contains("40 % nominations share available!", Scripts(page));

            Set(page, ("hdnBtnContinueClicked", "Opt Out"));
            Assert.Equal("dematAccount.aspx", Run(page, "btnContinueClick_Click"));
            Assert.Equal("3", Column("EKYC_Nominees", 990208, "SUM(CASE WHEN optOut=1 THEN 1 ELSE 0 END)"));
            Assert.Equal("Nomination", Column("EKYC_REQUESTS", 990208, "step"));
        }

        // An existing demat account needs its client master copy; a new one is kept with its depository and DDPI.
        [Fact]
        public void DematAccountKeepsTheNewAccountAndAsksForTheExistingOnesCopy()
        {
            var page = Open<dematAccount>(NewRequest(990209, "Nomination"));
            Sql("DELETE FROM db..EKYC_DP WHERE ekycId=990209");
            Set(page, ("ekycId", "990209"), ("selectOpenDematAccount", "Yes"), ("selectDepository", "CDSL"), ("selectExistingDematAccount", "Yes"), ("selectDDPI", "Yes"));
            Assert.Equal("", Run(page, "btnContinueClick_Click"));
            Assert.Contains("validateFileExtensionByFileName", Scripts(page));

            Set(page, ("selectExistingDematAccount", "No"));
            Assert.Equal("authRepresentative.aspx", Run(page, "btnContinueClick_Click"));
            Assert.Equal("CDSL", Column("EKYC_DP", 990209, "MAX(depository)"));
            Assert.Equal("1|Demat Account", Column("EKYC_REQUESTS", 990209, "CONCAT(DDPI, '|', step)"));
        }

        [Fact]
        public void AuthRepresentativeRecordsThatThereIsNone()
        {
            var page = Open<authRepresentative>(NewRequest(990210, "Demat Account"));
            Sql("DELETE FROM db..EKYC_AUTHREP WHERE ekycId=990210");
            Set(page, ("ekycId", "990210"));
            Assert.Equal("IPV.aspx", Run(page, "btnContinueClick_Click"));
            Assert.Equal("Skip", Column("EKYC_AUTHREP", 990210, "NAME"));
            Assert.Equal("Authorized Representative", Column("EKYC_REQUESTS", 990210, "step"));
        }

        // Send texts and mails the IPV link (to the stand-ins) and says so; back from the selfie the page goes on.
        [Fact]
        public void IpvSendsItsLink()
        {
            var page = Open<IPV>(NewRequest(990211, "Authorized Representative"));
            Set(page, ("ekycId", "990211"), ("hdnBtnContinueClicked", "Send"));
            Assert.Equal("", Run(page, "btnContinueClick_Click"));
            Assert.Contains("IPV link send successfully to your mobile <b>9876990211</b>", Scripts(page));
            Assert.Equal("uploadDocuments.aspx", Run(Open<IPV>("990211", "res=1"), "Page_Load"));
        }

        // The selfie video posted from the IPV page is kept with where and when it was recorded, and the request is at IPV.
        [Fact]
        public void IpvKeepsTheRecordedVideo()
        {
            Sql("DELETE FROM db..EKYC_IPV WHERE ekycId=990216");
            Assert.Equal("", Run(Open<IPV>(NewRequest(990216, "Authorized Representative")), "Page_Load"));
            var page = Open<IPV>("990216", "", "eKYC", ("video", "ipv.webm", new byte[] { 0x1A, 0x45, 0xDF, 0xA3, 0x42, 0x86 }),
                ("locationandtime", null, System.Text.Encoding.UTF8.GetBytes("18.52####73.85####2026-04-02 10:00:00")));
            Run(page, "Page_Load");
            Assert.Equal("990216_RAVITIWARI.webm|6|18.52|73.85", Column("EKYC_IPV", 990216, "CONCAT(videoFileName, '|', LENGTH(videoFileContent), '|', Latitude, '|', Longitude)"));
            Assert.Equal("IPV", Column("EKYC_REQUESTS", 990216, "step"));
        }

        // Without a signature the page asks for one first; Continue without the income proof is refused; with the documents posted they are
        // kept (the Aadhaar copy masked by the TorriRel cloud, key data AADHAARMASK_MODE=1) and the request goes on to eSign.
        [Fact]
        public void UploadDocumentsKeepsThePostedDocuments()
        {
            Assert.Equal("SignaturePad.aspx", Run(Open<uploadDocuments>(NewRequest(990212, "IPV")), "Page_Load"));
            var page = Open<uploadDocuments>("990212");
            Set(page, ("ekycId", "990212"), ("hdnIncomeProofFile", "Yes"));
            Assert.Equal("", Run(page, "btnContinueClick_Click"));
            Assert.Contains("Please upload Income proof", Get<HtmlInputHidden>(page, "hdnMsgModalOpen").Value);

            byte[] pdf, signature;
            using (var document = new PdfSharp.Pdf.PdfDocument()) using (var ms = new MemoryStream()) { document.AddPage(); document.Save(ms); pdf = ms.ToArray(); }
            using (var image = new System.Drawing.Bitmap(40, 20)) using (var ms = new MemoryStream()) { image.Save(ms, System.Drawing.Imaging.ImageFormat.Png); signature = ms.ToArray(); }
            page = Open<uploadDocuments>("990212", "", "eKYC", ("IncomeProofFile", "itr.pdf", pdf), ("fileSignature", "sign.png", signature), ("filePAN", "pan.pdf", pdf),
                ("fileAadhaar", "aadhaar.txt", System.Text.Encoding.ASCII.GetBytes("Aadhaar 2345 6789 0123")));
            Set(page, ("ekycId", "990212"), ("hdnIncomeProofFile", "Yes"), ("cmbIncomeProof", "ITR"));
            string home = garvaNor.ssApp.oApp.cHomeDir;
            garvaNor.ssApp.oApp.cHomeDir = Path.Combine(AppContext.BaseDirectory, "../../../../002_ConnectDotNet");  // the INI's [KYC] BASE_FOLDER, where PDFs are checked
            try { Assert.Equal("eSign.aspx", Run(page, "btnContinueClick_Click")); }
            finally { garvaNor.ssApp.oApp.cHomeDir = home; }
            Assert.Equal("ITR|itr.pdf|sign.png|pan.pdf|Aadhaar XXXX XXXX 0123", Column("EKYC_documents", 990212, "CONCAT(IncomePrf, '|', IncomePrfFileName, '|', signatureFileName, '|', panFileName, '|', AadhaarFileContent)"));
            Assert.Equal("Upload documents", Column("EKYC_REQUESTS", 990212, "step"));
        }

        // A drawn signature is kept (an empty pad is refused) and the request goes on to eSign.
        [Fact]
        public void SignaturePadKeepsTheDrawnSignature()
        {
            var page = Open<SignaturePad>(NewRequest(990213, "IPV"));
            Set(page, ("ekycId", "990213"));
            Assert.Equal("", Run(page, "btnSave_Click"));
            Assert.Equal("No signature found. Please draw your signature again.", Get<System.Web.UI.WebControls.Label>(page, "lblMessage").Text);

            using (var image = new System.Drawing.Bitmap(200, 80))
            using (var pen = new System.Drawing.Pen(System.Drawing.Color.Black, 3))
            using (var png = new MemoryStream())
            {
                using (var g = System.Drawing.Graphics.FromImage(image)) { g.Clear(System.Drawing.Color.White); g.DrawLine(pen, 10, 60, 190, 20); }
                image.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                Set(page, ("hfSignatureData", "data:image/png;base64," + Convert.ToBase64String(png.ToArray())));
            }
            Assert.Equal("eSign.aspx", Run(page, "btnSave_Click"));
            Assert.StartsWith("drawsignature_", Column("EKYC_documents", 990213, "signatureFileName"));
            Assert.Equal("Upload documents", Column("EKYC_REQUESTS", 990213, "step"));
        }

        // Generate with the location posted fills the opening kit (LibreOffice), puts the photo, signature and documents in it and shows the
        // preview; Continue hands the PDF and its eSign boxes on to ReKYC/pdfEsign. Try request 900005 has the earlier steps' rows but the
        // documents, which capturePhoto (a camera picture captured and saved) and uploadDocuments (the files posted) keep first; they and
        // the request are put back. The applicant has no existing demat account (its row is taken out and put back).
        [Fact]
        public void ESignGeneratesTheKitWithTheDocumentsAndHandsItOnToESign()
        {
            byte[] pdf, png;
            using (var document = new PdfSharp.Pdf.PdfDocument()) using (var ms = new MemoryStream()) { document.AddPage(); document.Save(ms); pdf = ms.ToArray(); }
            using (var image = new System.Drawing.Bitmap(40, 20)) using (var ms = new MemoryStream()) { image.Save(ms, System.Drawing.Imaging.ImageFormat.Png); png = ms.ToArray(); }
            string home = garvaNor.ssApp.oApp.cHomeDir;
            garvaNor.ssApp.oApp.cHomeDir = Path.Combine(AppContext.BaseDirectory, "../../../../002_ConnectDotNet");  // the INI's [KYC] BASE_FOLDER, where services.sh put the NotApplicable mark
            try
            {
                var photo = Open<capturePhoto>("900005");
                Set(photo, ("ekycId", "900005"), ("hdnBtnContinueClicked", "Capture"), ("hdnImage", "data:image/png;base64," + Convert.ToBase64String(png)), ("hdnActualWidth", "40"),
                    ("hdnActualHeight", "20"), ("hdnActualAspectRatio", "2"));
                Run(photo, "btnContinueClick_Click");
                Set(photo, ("hdnBtnContinueClicked", "Save"));
                Run(photo, "btnContinueClick_Click");
                // the Aadhaar copy as a picture: the cloud's masking leaves its bytes as they are
                var upload = Open<uploadDocuments>("900005", "", "eKYC", ("IncomeProofFile", "itr.pdf", pdf), ("fileSignature", "sign.png", png), ("filePAN", "pan.pdf", pdf),
                    ("fileAadhaar", "aadhaar.png", png));
                Set(upload, ("ekycId", "900005"), ("hdnIncomeProofFile", "Yes"), ("cmbIncomeProof", "ITR"));
                Run(upload, "btnContinueClick_Click");

                Sql("DELETE FROM db..EKYC_DP WHERE ekycId=900005 AND type='Existing'");
                var page = Open<eSign>("900005");
                Assert.Equal("", Run(page, "Page_Load"));
                Set(page, ("hdnBtnContinueClicked", "0"), ("hdnLatitude", "13.00"), ("hdnLongitude", "80.25"), ("hdnTimestamp", "1766059200"));
                Assert.Equal("", Run(page, "btnContinueClick_Click"));
                Assert.Equal("", Get<HtmlInputHidden>(page, "hdnMsgModalOpen").Value);
                Assert.Equal("block", Get<HtmlGenericControl>(page, "divPreviewPDF").Style["display"]);
                string kit = (string)page.Session["Pdfpath"];
                using (var generated = PdfSharp.Pdf.IO.PdfReader.Open(kit, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import))
                    Assert.True(generated.PageCount > 3, "the kit and its PAN, Aadhaar and income proof pages: " + generated.PageCount);
                Assert.Equal("13.00|80.25|0", Column("EKYC_REQUESTS", 900005, "CONCAT(Latitude, '|', Longitude, '|', status)"));

                Set(page, ("hdnBtnContinueClicked", "2"));
                string handOff = Run(page, "btnContinueClick_Click");
                Assert.StartsWith("ReKYC/pdfEsign.aspx?qsdata=", handOff);
                string[] esign = eKYCfunctions.getQSdata(HttpUtility.UrlDecode(handOff.Substring(handOff.IndexOf("qsdata=") + 7)), false).Split(new[] { "####" }, StringSplitOptions.None);
                Assert.Equal(new[] { "EKYC", "900005", kit }, esign.Take(3));
                Assert.Contains("400,60,50,150;", File.ReadAllText(esign[3]));
            }
            finally
            {
                garvaNor.ssApp.oApp.cHomeDir = home;
                Sql("DELETE FROM db..EKYC_documents WHERE ekycId=900005; UPDATE db..EKYC_REQUESTS SET Latitude='', Longitude='', Timestamp='' WHERE ekycId=900005; " +
                    "DELETE FROM db..EKYC_DP WHERE ekycId=900005 AND type='Existing'; INSERT INTO db..EKYC_DP (ekycId, type, depository, dptariffscheme) VALUES (900005, 'Existing', '', '')");
            }
        }

        // The plans of EKYCBRKG are offered; Continue without one picked stays, with one keeps it and goes to eSign.
        [Fact]
        public void BrokerageSchemeOffersThePlansAndKeepsThePickedOne()
        {
            Sql("DELETE FROM adm..EKYCBRKG WHERE BasketCd='TESTPLAN'; INSERT INTO adm..EKYCBRKG (BasketCd, Html) VALUES ('TESTPLAN', '<p>Test plan</p>')");
            var page = Open<brokerageScheme>(NewRequest(990214, "Upload documents"));
            Assert.Equal("", Run(page, "Page_Load"));
            Assert.Contains("value=\"TESTPLAN\"", Get<HtmlGenericControl>(page, "schemesGrid").InnerHtml);

            Assert.Equal("eKYC/brokerageScheme.aspx", Run(page, "btnContinueClick_Click"));
            page = Open<brokerageScheme>("990214");
            Set(page, ("ekycId", "990214"), ("hdnSelectedScheme", "TESTPLAN"));
            Assert.Equal("eSign.aspx", Run(page, "btnContinueClick_Click"));
            Assert.Equal("TESTPLAN", Column("EKYC_REQUESTS", 990214, "brokerageScheme"));
        }

        [Fact]
        public void TermsShowsThePickedTermsWithTheBrokersName()
        {
            var page = Open<terms>(null, "type=DDPI");
            Run(page, "Page_Load");
            Assert.Equal("Sell Stocks Without TPIN", Get<HtmlGenericControl>(page, "spanTopHeader").InnerHtml);
            // the try data's DDPI template
            Assert.Contains("I authorise " + new SqlCommand($"SELECT descr FROM {ssConnApp.oApp.cAdminDbName}..colist WHERE co='01'", ssConnApp.oApp.oDbEngine.oConnection).ExecuteScalar(), page.termsandconditionsHTML);
        }

        // ReActivation's pages all send the client back to its ConfirmDetails, which sends on to re-KYC's.
        [Fact]
        public void ReActivationPagesGoBackToConfirmDetails()
        {
            foreach (var page in new Page[] { Open<Connect_DotNet.ReActivation.AuthorizedRepresentative>(null, "", "ReActivation"), Open<Connect_DotNet.ReActivation.BankDetails>(null, "", "ReActivation"),
                Open<Connect_DotNet.ReActivation.DigiLockerKYC>(null, "", "ReActivation"), Open<Connect_DotNet.ReActivation.capturePhoto>(null, "", "ReActivation"),
                Open<Connect_DotNet.ReActivation.contact>(null, "", "ReActivation"), Open<Connect_DotNet.ReActivation.dematAccount>(null, "", "ReActivation"),
                Open<Connect_DotNet.ReActivation.eSign>(null, "", "ReActivation"), Open<Connect_DotNet.ReActivation.manuallyProcessing>(null, "", "ReActivation"),
                Open<Connect_DotNet.ReActivation.profile>(null, "", "ReActivation"), Open<Connect_DotNet.ReActivation.uploadDocuments>(null, "", "ReActivation") })
                Assert.Equal("ConfirmDetails.aspx", Run(page, "Page_Load"));
            Assert.Equal("ReKYC/ConfirmDetails.aspx", Run(Open<Connect_DotNet.ReActivation.ConfirmDetails>(null, "", "ReActivation"), "Page_Load"));
        }
    }
}
