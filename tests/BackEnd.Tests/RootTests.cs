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

        [Fact]
        public void FluentWhereStartsAfreshButGoesOnInsideABracket()
        {
            // NewClientEmailActivation reuses one filter: a new Where drops the last query's condition
            var f = new TalmeDex.shDataFilter();
            f.Where("orgcode", "=", "'X'");
            f.Where("subcd", "=", "'C1'").And("accstatus", "<>", "'D'");
            Assert.Equal(" WHERE subcd = 'C1' AND accstatus <> 'D'", f.getWhereClause());
            // KYCEmailVerificationReport: Where right after OpenBracket goes on inside it
            f.Where("statuscode", "=", "'D'").OpenBracket();
            f.Where("stafdesig", "=", "'BA'", TalmeDex.shDataFilterOperands.Like).Or("stafdesig", "=", "'CA'", TalmeDex.shDataFilterOperands.Like).CloseBracket();
            Assert.Equal(" WHERE statuscode = 'D' AND (stafdesig LIKE 'BA' OR stafdesig LIKE 'CA')", f.getWhereClause());
        }

        [Fact]
        public void KycMailIsNotResentWithoutAnAddress()
        {
            Assert.False(KYCEmailVerificationReport.ResendEmail("TRYC01", "Try", "", "TRYUSER", "SB"));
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

        [Fact]
        public void DpListOffersOnlyIndianDpsMatchingTheText()
        {
            string code = "IN" + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper();
            new CommonFunctions().ExecQuery("INSERT INTO ANGEL_DEMAT.DBO.DemConMast (pa_code, pa_name, distrid) VALUES ('" + code + "', 'Test DP " + code + "', 'D9'), ('X" + code + "', 'Test DP X" + code + "', 'D9')");

            var items = AddEdit_DP_Account.GetDPCompletionList(code, 10);

            Assert.Single(items);
            Assert.Contains(code, items[0]);
            Assert.Throws<ArgumentException>(() => DataAccess.GetDataTable("SELECT 1", "Data Source=elsewhere"));
        }

        [Fact]
        public void CrossVerificationRowIsWrittenOnce()
        {
            string refNo = "T" + Guid.NewGuid().ToString("N").Substring(0, 9);
            string insert = "INSERT INTO " + garvaNor.ssFunctions.GetDbTableName("KYC_CROSS_VERIFICATION_MAST") + " (REFNO,NAME,MOB,PAN,EMAIL_ID,REFDATE,USERNAME) VALUES ('" + refNo + "','Try','915550100101','ABCDE1234F','t@example.com',GETDATE(),'WEBKYC')";

            Assert.Equal(1, new CommonFunctions().ExecuteQuery(insert));
            Assert.ThrowsAny<Exception>(() => new CommonFunctions().ExecuteQuery(insert));
        }

        [Fact]
        public void EmailActivationReadsTheOrderConfirmationDatabase()
        {
            string org = "T" + Guid.NewGuid().ToString("N").Substring(0, 9);
            Assert.True(garvaNor.ssFunctions.UpdateData("INSERT INTO mimer.dbo.onlinefororderconf (orgcode, subcd, pan) VALUES ('" + org + "', 'C1', 'ABCDE1234F')"));

            var f = new TalmeDex.shDataFilter();
            f.Fields("*"); f.Table("onlinefororderconf"); f.From("onlinefororderconf"); f.Where("orgcode", "=", "'" + org + "'");
            Assert.Equal("ABCDE1234F", f.GetDataTable("mimer").Rows[0]["pan"]);
            Assert.False(garvaNor.ssFunctions.UpdateData("update " + garvaNor.ssFunctions.GetDbTableName("onlinefororderconf") + " set consent=1 where orgcode='NO" + org + "'"));
        }
    }
}
