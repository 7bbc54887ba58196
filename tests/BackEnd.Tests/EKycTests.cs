/*
 * Checks the account-opening wizard's helpers: a resume link made by getQSdata decodes back to its
 * data, saved step names map to the next page, and an OTP encrypted in the browser decrypts. The
 * database class first inserts or updates the rows that shouldUploadIncomeProof and isPanBanned
 * read, and only then calls them.
 */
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
            // The link data is three fields joined by "####": an id, a date-time and the page to
            // resume at.
            string data = "900001####2026-12-18 12:00:00####capturePhoto.aspx";
            // Called with one argument, getQSdata encodes; passing false, as below, decodes.
            string link = eKYCfunctions.getQSdata(data);

            Assert.Equal(data, eKYCfunctions.getQSdata(link, false));
            // a link read from a query string has its '+' turned into ' '
            Assert.Equal(data, eKYCfunctions.getQSdata(link.Replace("+", " "), false));
            // Dropping the last 8 characters leaves a broken link, and decoding it must give an
            // empty string rather than partial data or an exception.
            Assert.Equal("", eKYCfunctions.getQSdata(link.Substring(0, link.Length - 8), false));
        }

        [Fact]
        public void EachSavedStepLeadsToTheNextPage()
        {
            Assert.Equal("OpenAccount.aspx", eKYCfunctions.getRedirectPage("OTP Send to Mobile"));
            // The step name keeps its trailing space; the lookup is expected to map that exact
            // text.
            Assert.Equal("YourDetails.aspx", eKYCfunctions.getRedirectPage("Validated Mobile OTP "));
            Assert.Equal("authRepresentative.aspx", eKYCfunctions.getRedirectPage(eKYCconst.stepDematAccount));
            Assert.Equal("eSign.aspx", eKYCfunctions.getRedirectPage("Upload documents"));
            // getStepNo gives each step a position, and IPV must sort before the document upload.
            Assert.True(eKYCfunctions.getStepNo("IPV") < eKYCfunctions.getStepNo("Upload documents"));
        }

        /// <summary>
        /// For this to pass, Decrypt has to read the salt from the Base64 text and derive the key
        /// and IV from the passphrase as the browser library does.
        /// </summary>
        [Fact]
        public void TheOtpTypedInTheBrowserIsDecryptedAsCryptoJsEncryptedIt()
        {
            // CryptoJS.AES.encrypt("482913", "YOUR_OTP_AES_KEY") (OpenSSL salted format, as OpenAccount's page sends it)
            Assert.Equal("482913", crypto.CryptoJsAes.Decrypt("U2KgeLDqQ44/vjA4Lob0CGPWKR4g3JRjPMq2V1e2xYX=", "YOUR_OTP_AES_KEY"));
        }
    }

    /// <summary>
    /// xUnit runs tests that share the "database" collection one at a time, so they do not race on
    /// the same tables.
    /// </summary>
    [Collection("database")]
    public class EKycDatabaseTests
    {
        [Fact]
        public void IncomeProofIsAskedOnlyBeyondEquity()
        {
            var db = garvaNor.ssApp.oApp.oDbEngine;
            // Each row holds an ekycId, an Equity flag and a Derivative flag: 990001 has equity
            // only, 990002 has equity and derivatives.
            foreach (var row in new[] { new[] { "990001", "1", "0" }, new[] { "990002", "1", "1" } })
            {
                var seg = ssFunctions.getDataTable("EKYC_SEGMENTS", "ekycId=@id", new Dictionary<string, object> { { "@id", Convert.ToInt32(row[0]) } });
                // A blank row is appended only when none exists, so a rerun updates the seeded row
                // instead of adding a duplicate.
                if (seg.Rows.Count < 1) { seg.ssAppendBlank(); seg.ssReplace("ekycId", Convert.ToInt32(row[0])); }
                seg.ssReplace("Equity", row[1] == "1");
                seg.ssReplace("Derivative", row[2] == "1");
                seg.ssUpdate();
            }

            Assert.False(eKYCfunctions.shouldUploadIncomeProof("990001"));
            Assert.True(eKYCfunctions.shouldUploadIncomeProof("990002"));
        }

        [Fact]
        public void ADebarredPanIsReportedWithItsOrder()
        {
            // The debarred PAN is inserted only when absent, so repeated runs leave a single row.
            var ban = ssFunctions.getDataTable("SEBI_DEBARRED", "pan=@pan", new Dictionary<string, object> { { "@pan", "ZZZZZ9999Z" } });
            if (ban.Rows.Count < 1)
            {
                ban.ssAppendBlank();
                ban.ssReplace("pan", "ZZZZZ9999Z");
                ban.ssReplace("status", "Debarred");
                ban.ssReplace("orderdate", "01-01-2026");
                ban.ssUpdate();
            }

            // isPanBanned returns five values; only the flag, the status and the order date are
            // checked here.
            var (banned, status, orderDate, _, _) = CommonFunctions.isPanBanned("ZZZZZ9999Z");
            Assert.True(banned);
            Assert.Equal("Debarred", status);
            Assert.Equal("01-01-2026", orderDate);
            // A PAN with no row must come back not banned.
            Assert.False(CommonFunctions.isPanBanned("PQRST6789K").Item1);
        }
    }
}
