using System;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Connect_DotNet;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>The classes and the Web API of the top folder of 002_ConnectDotNet (area Root).</summary>
    public class RootTests
    {
        const string Key = "MDEyMzQ1Njc4OWFiY2RlZjAxMjM0NTY3ODlhYmNkZWY="; // Base64 of 32 bytes

        [Fact]
        public void CazaayanPostWithoutBodyIsRefused()
        {
            var controller = new CazaayanEKycController { Request = new HttpRequestMessage() };
            controller.Request.SetConfiguration(new HttpConfiguration());

            Assert.Equal(HttpStatusCode.BadRequest, controller.Post(null).StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, controller.Post(new PostData()).StatusCode);
        }

        [Fact]
        public void CvlKraCryptoRoundTripsAndRefusesBadText()
        {
            string enc = CVLKRACrypto.getEncryptDecryptString(Key, "{\"pan\":\"ABCDE1234F\"}", true);

            Assert.Equal("{\"pan\":\"ABCDE1234F\"}", CVLKRACrypto.getEncryptDecryptString(Key, enc, false));
            Assert.Throws<InvalidOperationException>(() => CVLKRACrypto.getEncryptDecryptString(Key, "no-separator", false));
        }

        [Fact]
        public void NsdlEpiCryptoRoundTrips()
        {
            Assert.Equal("dp-request", NsdlEpiCrypto.Decrypt(NsdlEpiCrypto.Encrypt("dp-request", Key), Key));
        }

        [Fact]
        public void MtfMailIsSignedInTheCentre()
        {
            // Client_MtfRequest signs its intimation mail with SignPosition.Center
            Assert.Contains("<SIGNPOSITION>CENTER</SIGNPOSITION>", new garvaNor.ssSignMetadata().GetMetadata(garvaNor.ssSignMetadata.SignPosition.Center));
        }
    }

    [Collection("database")]
    public class RootDatabaseTests
    {
        [Fact]
        public void BankValidationReusesTheLoggedReply()
        {
            string account = "ACC" + Guid.NewGuid().ToString("N").Substring(0, 10), ifsc = "TEST0000001";
            string url = CashFreeBankVerificationAPI.ApiUrl(CashFreeBankVerificationAPI.validationUAT_url) + "?bankAccount=" + account + "&ifsc=" + ifsc;
            string logId = CommonFunctions.SaveApiCallsRequestLog(account + ifsc, BankVerificationAPI.CashFreeAPI, "OUT", "", url, "", "", "", "", "");
            CommonFunctions.SaveApiCallsResponseLog(account + ifsc, BankVerificationAPI.CashFreeAPI, "OUT", "{\"status\":\"SUCCESS\"}", logId);

            // answered from the log: no request goes out (the token is not even looked at)
            Assert.Equal("{\"status\":\"SUCCESS\"}", CashFreeBankVerificationAPI.callBankValidation(account, ifsc, "", true));
        }
    }
}
