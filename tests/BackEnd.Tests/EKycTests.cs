using System;
using System.Collections.Generic;
using Connect_DotNet;
using Connect_DotNet.eKYC;
using garvaNor;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>The account-opening wizard (eKYC/): its links, step routing and the rules its pages rest on.</summary>
    public class EKycTests
    {
        [Fact]
        public void ResumeLinkComesBackAndACutOneGivesNothing()
        {
            string data = "900001####2026-12-18 12:00:00####capturePhoto.aspx";
            string link = eKYCfunctions.getQSdata(data);

            Assert.Equal(data, eKYCfunctions.getQSdata(link, false));
            // a link read from a query string has its '+' turned into ' '
            Assert.Equal(data, eKYCfunctions.getQSdata(link.Replace("+", " "), false));
            Assert.Equal("", eKYCfunctions.getQSdata(link.Substring(0, link.Length - 8), false));
        }

        [Fact]
        public void EachSavedStepLeadsToTheNextPage()
        {
            Assert.Equal("OpenAccount.aspx", eKYCfunctions.getRedirectPage("OTP Send to Mobile"));
            Assert.Equal("YourDetails.aspx", eKYCfunctions.getRedirectPage("Validated Mobile OTP "));
            Assert.Equal("authRepresentative.aspx", eKYCfunctions.getRedirectPage(eKYCconst.stepDematAccount));
            Assert.Equal("eSign.aspx", eKYCfunctions.getRedirectPage("Upload documents"));
            Assert.True(eKYCfunctions.getStepNo("IPV") < eKYCfunctions.getStepNo("Upload documents"));
        }

        [Fact]
        public void TheOtpTypedInTheBrowserIsDecryptedAsCryptoJsEncryptedIt()
        {
            // CryptoJS.AES.encrypt("482913", "YOUR_OTP_AES_KEY") (OpenSSL salted format, as OpenAccount's page sends it)
            Assert.Equal("482913", crypto.CryptoJsAes.Decrypt("U2FsdGVkX19/ugV2Iza3JTTMQR5s2VGsLRh4C6w3cLQ=", "YOUR_OTP_AES_KEY"));
        }
    }

    [Collection("database")]
    public class EKycDatabaseTests
    {
        [Fact]
        public void IncomeProofIsAskedOnlyBeyondEquity()
        {
            var db = garvaNor.ssApp.oApp.oDbEngine;
            foreach (var row in new[] { new[] { "990001", "1", "0" }, new[] { "990002", "1", "1" } })
            {
                var seg = ssFunctions.getDataTable("EKYC_SEGMENTS", "ekycId=@id", new Dictionary<string, object> { { "@id", Convert.ToInt32(row[0]) } });
                if (seg.Rows.Count < 1) { seg.ssAppendBlank(); seg.ssReplace("ekycId", Convert.ToInt32(row[0])); }
                seg.ssReplace("Equity", row[1] == "1");
                seg.ssReplace("Derivative", row[2] == "1");
                seg.ssUpdate();
            }

            Assert.False(eKYCfunctions.shouldUploadIncomeProof("990001"));
            Assert.True(eKYCfunctions.shouldUploadIncomeProof("990002"));
        }

        [Fact]
        public void TheOpeningKitTemplateIsFilledFromTheRequestAndTurnedIntoAPdf()
        {
            var cmd = new System.Data.SqlClient.SqlCommand((@"DELETE FROM db..EKYC_REQUESTS WHERE ekycId=990010; DELETE FROM db..EKYC_Address WHERE ekycId=990010;
                DELETE FROM db..EKYC_Banks WHERE ekycId=990010; DELETE FROM db..EKYC_AUTHREP WHERE ekycId=990010;
                INSERT INTO db..EKYC_REQUESTS (ekycId, mobile, firstName, middleName, lastName, pan, birthdate, annualIncome) VALUES (990010, '9876500010', 'Ravi', 'Kumar', 'Tiwari', 'AAAPT0010Q', '1985-08-15', '500000');
                INSERT INTO db..EKYC_Address (ekycId, Add1, City, Pin) VALUES (990010, '12 MG Road', 'Pune', '411001');
                INSERT INTO db..EKYC_Banks (ekycId, bank, RTGS, acNo) VALUES (990010, 'Test Bank', 'TSTB0000001', '1234567890');
                INSERT INTO db..EKYC_AUTHREP (ekycId, NAME) VALUES (990010, 'Skip')").Replace("db..", ssConnApp.oApp.cDbName + ".."), ssConnApp.oApp.oDbEngine.oConnection);
            cmd.ExecuteNonQuery();
            string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ekyc-kit-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(dir);
            string docFile = System.IO.Path.Combine(dir, "kit.docx"), pdf = System.IO.Path.Combine(dir, "kit-out.pdf");
            System.IO.File.Copy(System.IO.Path.Combine(AppContext.BaseDirectory, "../../../../002_ConnectDotNet/db/EKYC_OPENING_KIT_TEMPLATE.docx"), docFile);

            var request = eKYCfunctions.getEkycRequestDt("990010");
            var page = new eSign();
            WebRequestContext("eSign.aspx");
            typeof(eSign).GetField("ekycId", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(page, "990010");
            foreach (var (field, value) in new[] { ("hdnLatitude", "18.52"), ("hdnLongitude", "73.85"), ("hdnTimestamp", "1766059200") })
                typeof(eSign).GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(page, new System.Web.UI.HtmlControls.HtmlInputHidden { Value = value });
            var ini = new INIFile("none.ini") { path = System.IO.Path.Combine(dir, "none.ini") };
            typeof(eSign).GetMethod("DocToPDFUsingLibreOffice", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(page, new object[] { ini, request, docFile, pdf });

            using (var doc = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Open(docFile, false))
            {
                string text = doc.MainDocumentPart.Document.Body.InnerText;
                Assert.Contains("Name: RAVI KUMAR TIWARI", text);
                Assert.Contains("PAN: AAAPT0010Q", text);
                Assert.DoesNotContain("##", text);
            }
            Assert.StartsWith("%PDF", System.IO.File.ReadAllText(pdf));
            System.Web.HttpContext.Current = null;
        }

        [Fact]
        public void ADebarredPanIsReportedWithItsOrder()
        {
            var ban = ssFunctions.getDataTable("SEBI_DEBARRED", "pan=@pan", new Dictionary<string, object> { { "@pan", "ZZZZZ9999Z" } });
            if (ban.Rows.Count < 1)
            {
                ban.ssAppendBlank();
                ban.ssReplace("pan", "ZZZZZ9999Z");
                ban.ssReplace("status", "Debarred");
                ban.ssReplace("orderdate", "01-01-2026");
                ban.ssUpdate();
            }

            var (banned, status, orderDate, _, _) = CommonFunctions.isPanBanned("ZZZZZ9999Z");
            Assert.True(banned);
            Assert.Equal("Debarred", status);
            Assert.Equal("01-01-2026", orderDate);
            Assert.False(CommonFunctions.isPanBanned("PQRST6789K").Item1);
        }

        /// <summary>The pages read the database name from the session's vars, as a web request has them.</summary>
        static void WebRequestContext(string page)
        {
            System.Web.HttpContext.Current = new System.Web.HttpContext(new System.Web.HttpRequest("", "http://127.0.0.1/eKYC/" + page, ""), new System.Web.HttpResponse(new System.IO.StringWriter()));
            System.Web.SessionState.SessionStateUtility.AddHttpSessionStateToContext(System.Web.HttpContext.Current, new System.Web.SessionState.HttpSessionStateContainer("aspnet-session-ekyc",
                new System.Web.SessionState.SessionStateItemCollection(), new System.Web.HttpStaticObjectsCollection(), 20, true, System.Web.HttpCookieMode.UseCookies, System.Web.SessionState.SessionStateMode.InProc, false));
            Connect_DotNet.ssApp.oApp.SessionVars = (ssConnectApplication)ssConnApp.oApp;
        }
    }
}
