using crypto;
using Connect_DotNet;
using Connect_DotNet.eKYC;
using Xunit;

namespace BackEnd.Tests
{
    public class ReKYCTests
    {
        // ConfirmDetails picks the first step from the first change; each step page moves on to the
        // next changed item after it, and to IPV when nothing follows.
        [Fact]
        public void StepsFollowTheChangedItems()
        {
            Assert.Equal("contact", ReKYCFunctions.getStepByChangeItem("Email"));
            Assert.Equal("DigiLockerKYC", ReKYCFunctions.getStepByChangeItem("Address"));
            Assert.Equal("TradingPreference", ReKYCFunctions.getNextStepFromChanges("Income,Segments", "IncomeProfile"));
            Assert.Equal("DematAccount", ReKYCFunctions.getNextStepFromChanges("Segments,DDPI", "TradingPreference"));
            Assert.Equal("IPV", ReKYCFunctions.getNextStepFromChanges("Income", "IncomeProfile"));
            Assert.Equal("IncomeProfile.aspx", ReKYCFunctions.getRedirectPage("IncomeProfile"));
        }

        // The "continue on another device" links and the WhatsApp login link carry qsdata made by
        // getQSdata(…, true); the pages read it back with getQSdata(…, false).
        [Fact]
        public void QueryDataComesBackFromItsLink()
        {
            string qsdata = eKYCfunctions.getQSdata("17####SESSION1####2026-12-18 12:00:00####takePhoto", true);
            Assert.NotEqual("17####SESSION1####2026-12-18 12:00:00####takePhoto", qsdata);
            Assert.Equal("17####SESSION1####2026-12-18 12:00:00####takePhoto", eKYCfunctions.getQSdata(qsdata.Replace("+", " "), false));
        }

        // Login decrypts the password that the browser encrypted with CryptoJS.AES.encrypt(text, key)
        // (OpenSSL "Salted__" format; this one made by `openssl enc -aes-256-cbc -md md5 -k <key> -base64`).
        [Fact]
        public void BrowserEncryptedPasswordIsDecrypted()
        {
            Assert.Equal("secret1", CryptoJsAes.Decrypt("U2FsdGVkX1+A77oPT5pK6dIzMR7W20eJS2hgoTV/DT4=", "<CRYPTOJS_AES_KEY>"));
        }

        // pdfEsignSuccess takes the signer's name (CN) and Aadhaar digits (T) from the subject of the
        // eSign certificate; a quoted value keeps its commas, and a missing attribute gives "".
        [Fact]
        public void SignerComesFromTheEsignCertificateSubject()
        {
            string subject = "CN=\"KUMAR, RAVI\", T=1234, O=Personal, C=IN";
            Assert.Equal("KUMAR, RAVI", CommonFunctions.getProteanEsignCertificateAttribute(subject, "CN"));
            Assert.Equal("1234", CommonFunctions.getProteanEsignCertificateAttribute(subject, "T"));
            Assert.Equal("", CommonFunctions.getProteanEsignCertificateAttribute(subject, "L"));
        }
    }
}
