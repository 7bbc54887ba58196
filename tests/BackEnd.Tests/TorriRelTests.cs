using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Http;
using Connect_DotNet;
using garvaNor;
using Newtonsoft.Json.Linq;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>TorriRelAPIController as POST api/torrirel/{prog} reaches it: JSON body with the API key.</summary>
    [Collection("database")]
    public class TorriRelTests
    {
        const string Key = "TESTTORRIRELKEY";

        static HttpResponseMessage Post(string prog, string body)
        {
            ssFunctions.SetKeyData("API_TORRIRELRESTAPI_APIKEY", Key);
            var request = new HttpRequestMessage(HttpMethod.Post, "http://localhost/api/torrirel/" + prog)
            {
                Content = new StringContent(body, Encoding.UTF8, "application/json")
            };
            var config = new HttpConfiguration();
            Global.RegisterRoutes(config);
            request.SetConfiguration(config);
            return new TorriRelAPIController { Request = request }.Post(prog);
        }

        static string Text(HttpResponseMessage response) => response.Content.ReadAsStringAsync().Result;

        /// <summary>Runs T-SQL statements on the rows a test makes (table names: program's names, through GetDbTableName).</summary>
        static void Sql(params string[] statements)
        {
            foreach (string sql in statements)
                CommonFunctions.executeParameterized(Regex.Replace(sql, @"\{(\w+)\}", m => ssFunctions.GetDbTableName(m.Groups[1].Value)), new Dictionary<string, object>());
        }

        static string Body(string fields) => "{\"key\":\"" + Key + "\"," + fields + "}";

        [Fact]
        public void RequestWithoutBodyOrWithWrongKeyIsRefused()
        {
            var noBody = Post("getStateCodeList", "");
            Assert.Equal(HttpStatusCode.Unauthorized, noBody.StatusCode);
            Assert.Contains("Data is not provided!", Text(noBody));

            var wrongKey = Post("getStateCodeList", "{\"key\":\"wrong\"}");
            Assert.Equal(HttpStatusCode.Unauthorized, wrongKey.StatusCode);
            Assert.Contains("Invalid API Key.", Text(wrongKey));
        }

        [Fact]
        public void UnknownOperationIsABadRequest()
        {
            var response = Post("noSuchOperation", "{\"key\":\"" + Key + "\"}");
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        }

        [Fact]
        public void StateCodeListSearchesByName()
        {
            CommonFunctions.executeParameterized("delete from " + ssFunctions.GetDbTableName("STATES") + " where STATECD = @cd", new Dictionary<string, object> { { "@cd", "ZQ" } });
            CommonFunctions.executeParameterized("insert into " + ssFunctions.GetDbTableName("STATES") + " (STATECD, DESCR, GSTSTATECD, GSTSTATENO) values (@cd, 'Zedquest', 'ZQ', '99')",
                new Dictionary<string, object> { { "@cd", "ZQ" } });

            var response = Post("getStateCodeList", "{\"key\":\"" + Key + "\",\"cSearch\":\"edques\"}");

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var rows = JArray.Parse(Text(response));
            Assert.Single(rows);
            Assert.Equal("99", (string)rows[0]["GSTSTATENO"]);
        }

        [Fact]
        public void KraCountryListFiltersOnTheSearchField()
        {
            // the handler read its fields as JsonToString(jContent, "cSearch"), which failed at run time (417)
            CommonFunctions.executeParameterized("delete from " + ssFunctions.GetDbTableName("KRAMASTER") + " where SYSTEM = 'TESTSYS'", new Dictionary<string, object>());
            CommonFunctions.executeParameterized("insert into " + ssFunctions.GetDbTableName("KRAMASTER") + " (SYSTEM, TYPE, CODE, DESCR) values ('TESTSYS', 'COUNTRY', '1', 'India'), ('TESTSYS', 'COUNTRY', '2', 'Nepal')",
                new Dictionary<string, object>());

            var response = Post("getKRACountryCodeList", "{\"key\":\"" + Key + "\",\"cSystem\":\"TESTSYS\",\"cSearch\":\"epa\"}");

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var rows = JArray.Parse(Text(response));
            Assert.Single(rows);
            Assert.Equal("2", (string)rows[0]["CODE"]);
        }

        [Fact]
        public void NewClientRegistrationAddsTheClientOnceOnly()
        {
            foreach (var t in new[] { "DLMAST:SUBCD", "DLAGREE:SUBCD", "MAILMAST:ID" })
                CommonFunctions.executeParameterized("delete from " + ssFunctions.GetDbTableName(t.Split(':')[0]) + " where " + t.Split(':')[1] + " in (@ucc, @cucc)",
                    new Dictionary<string, object> { { "@ucc", "ZTREG1" }, { "@cucc", "CZTREG1" } });
            string body = "{\"key\":\"" + Key + "\",\"cUcc\":\"ZTREG1\",\"cClientName\":\"Test Client\",\"cPan_No\":\"ZZZZZ1234Z\",\"cMobile\":\"9000000001\"}";

            var first = JObject.Parse(Text(Post("NewClientRegistration", body)));
            Assert.Equal(1, (int)first["success"]);
            Assert.Equal(1, (int)JObject.Parse(Text(Post("ClientUCCCheck", "{\"key\":\"" + Key + "\",\"ucc\":\"ZTREG1\"}")))["code"]);

            var again = JObject.Parse(Text(Post("NewClientRegistration", body)));
            Assert.Equal(0, (int)again["success"]);
            Assert.Contains("already exists", (string)again["message"]);
        }

        [Fact]
        public void DpHoldingOfAClientNetsItsTransactions()
        {
            // the stand-in once refused the leading "default" arguments of dbo.genDpHoldingData(default, @SubCd, @Date)
            Sql("delete from {DLMAST} where SUBCD = 'ZTDP1'", "delete from {CDMAST} where SUBCD = 'ZTDP1'", "delete from {DPTXN} where BENACNUM = 'ZT00000000000001'",
                "insert into {DLMAST} (SUBCD, NSE_ALIAS) values ('ZTDP1', 'ZTDP1')", "insert into {CDMAST} (SUBCD, CLIENTID) values ('ZTDP1', 'ZT00000000000001')",
                "insert into {DPTXN} (CO, BENACNUM, DATE, ISIN, TXNTYPE, QTY) values ('ZT', 'ZT00000000000001', '2025-05-02', 'INE000Z01010', 'CREDIT', 10), " +
                "('ZT', 'ZT00000000000001', '2025-05-03', 'INE000Z01010', 'DEBIT', 4)");

            var rows = JArray.Parse(Text(Post("genDpHoldingData", Body("\"ucc\":\"ZTDP1\""))));

            Assert.Single(rows);
            Assert.Equal(6m, (decimal)rows[0]["qty"]);
        }

        [Fact]
        public void KycDocumentsAreTheClientsImages()
        {
            // SCANIMAGE rows belong to the client by id = DLMAST.SUBCD
            string scanImage = ssConnApp.oApp.GetSSMailDbname("SCANIMAGE");
            Sql("delete from {DLMAST} where SUBCD = 'ZTDOC1'", "delete from " + scanImage + " where ID = 'ZTDOC1'",
                "insert into {DLMAST} (SUBCD, NSE_ALIAS) values ('ZTDOC1', 'ZTDOCU1')",
                "insert into " + scanImage + " (ID, CATEGORY, FILENAME, IMG) values ('ZTDOC1', 'PAN', 'pan.jpg', 'image')");

            var rows = JArray.Parse(Text(Post("getDocument", Body("\"UCC\":\"ZTDOCU1\",\"documentType\":\"KYC\""))));

            Assert.Equal("pan.jpg", (string)Assert.Single(rows)["FileName"]);
            Assert.Equal("aW1hZ2U=", (string)rows[0]["FileData"]);
        }

        [Fact]
        public void IncomeRangeUpdatesTheClientsIncome()
        {
            Sql("delete from {DLMAST} where SUBCD = 'ZTINC1'", "delete from {DLAGREE} where SUBCD = 'ZTINC1'",
                "insert into {DLMAST} (SUBCD, NSE_ALIAS) values ('ZTINC1', 'ZTINC1')", "insert into {DLAGREE} (SUBCD) values ('ZTINC1')");

            Assert.Equal(HttpStatusCode.BadRequest, Post("updateIncomeRange", Body("\"UCC\":\"ZTINC1\",\"incomeRange\":\"2\"")).StatusCode);
            Assert.Equal(1, (int)JObject.Parse(Text(Post("updateIncomeRange", Body("\"UCC\":\"ZTINC1\",\"incomeRange\":\"8\""))))["Status"]);

            Assert.Equal("04", ssConnApp.oApp.oDbEngine.GetSingleField("select GROSSINCOME from " + ssFunctions.GetDbTableName("DLAGREE") + " where SUBCD = 'ZTINC1'"));
            Assert.Equal("Rs. 1000000 - 2500000", ssConnApp.oApp.oDbEngine.GetSingleField("select ANNINCOME from " + ssFunctions.GetDbTableName("DLMAST") + " where SUBCD = 'ZTINC1'"));
        }

        [Fact]
        public void ApCommissionAndLedgerOfAnAp()
        {
            Sql("delete from {SBMAST} where SBCODE = 'ZTAP1'", "delete from {TRCOMMISSION} where COMMCODE = 'ZTAP1'", "delete from {LEDGER} where SUBCD = 'ZTAP1'",
                "insert into {SBMAST} (SBCODE, SHORTCODE) values ('ZTAP1', 'ZTAPS')",
                "insert into {TRCOMMISSION} (TRDT, SUBCD, COMMCODE, QTY, BRKG_TO, COMMISSION) values ('2025-05-06', 'X', 'ZTAP1', 100, 1, 0.25)",
                "insert into {LEDGER} (CO, SUBCD, DATE, NARRATION, CREDIT) values ('01', 'ZTAP1', '2025-03-31', 'March', 800), ('01', 'ZTAP1', '2025-05-31', 'May', 40)");
            string period = "\"datefrom\":\"2025-04-01\",\"dateto\":\"2025-06-30\"";

            var commission = Assert.Single(JArray.Parse(Text(Post("ap_getCommission", Body("\"shortcode\":\"ZTAPS\",\"type\":\"summary\"," + period)))));
            Assert.Equal(25m, (decimal)commission["commission_accrued"]);

            var ledger = JArray.Parse(Text(Post("ap_getLedger", Body("\"apcode\":\"ZTAP1\"," + period))));
            Assert.Equal(new[] { "Open", "Voucher" }, ledger.Select(r => (string)r["type"]));
            Assert.Equal(800m, (decimal)ledger[0]["amountCredit"]);
        }

        [Fact]
        public void NomineeRepliesNameTheirParts()
        {
            // Web API's resolver wrote the Tuple parts by their fields (m_Item1)
            Sql("delete from {BOMAST} where BOCODE = 'ZT00000000000009'",
                "insert into {BOMAST} (BOCODE, CO, BENACNUM, UCC, BONAME) values ('ZT00000000000009', 'ZT', 'ZT00000000000009', 'ZTNOM1', 'Nom')");

            var reply = JObject.Parse(Text(Post("getClientNomineeCDSL", Body("\"BoCode\":\"ZT00000000000009\""))));

            Assert.Equal("BO Details", (string)reply["Details"]["Item1"]);
        }

        [Fact]
        public void BackOfficeEntryAndReportsOfAClient()
        {
            // the *.ssnp endpoints of the back office (its stand-in)
            ssConnApp.oApp.cRootUrl = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("BACKOFFICE_PORT") ?? "8098");
            Sql("delete from {DLMAST} where SUBCD = 'ZTBO1'", "delete from {BCFILE} where BANKREF = 'ZTUTR1'", "delete from {LEDGER} where SUBCD = 'ZTBO1'",
                "insert into {DLMAST} (SUBCD, NSE_ALIAS) values ('ZTBO1', 'ZTBO1')",
                "insert into {COLIST} (CO, SYSTEM) select 'ZB', 'ZTSEG' where not exists (select 1 from {COLIST} where CO = 'ZB')");
            string voucher = Body("\"Segment\":\"ZTSEG\",\"UCC\":\"ZTBO1\",\"PR\":\"R\",\"Vrdt\":\"2025-06-10\",\"Amount\":\"2500\",\"BankRef\":\"ZTUTR1\"");

            Assert.Equal(1, (int)JObject.Parse(Text(Post("GenerateCashBankVoucher", voucher)))["code"]);
            Assert.Contains("duplicate entry", (string)JObject.Parse(Text(Post("GenerateCashBankVoucher", voucher)))["status"]);

            var ledger = JObject.Parse(Text(Post("clientLedgerData", Body("\"ucc\":\"ZTBO1\",\"datefrom\":\"2025-04-01\",\"dateto\":\"2026-03-31\""))));
            Assert.Equal(-2500m, (decimal)ledger["rows"].Last["balance"]);
        }

        [Fact]
        public void CazaayanRegistrationIsImported()
        {
            Sql("delete from {DLMAST} where ADD_USER = 'CazREG1001'",
                "insert into {COLIST} (CO, SYSTEM) select 'ZB', 'ZTSEG' where not exists (select 1 from {COLIST} where CO = 'ZB')");
            var request = new HttpRequestMessage(HttpMethod.Post, "http://localhost/api/CazaayanEKyc");
            request.SetConfiguration(new HttpConfiguration());
            var data = new PostData { RegId = "REG1001", DataTokenId = "DT-1001-a7", DocTokenId = "DOC-1001-b3", StatusTokenId = "ST-1001-c9" };
            Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "CazaayanEKyc_Log"));

            Assert.Equal(HttpStatusCode.OK, new CazaayanEKycController { Request = request }.Post(data).StatusCode);
            Assert.Equal("Asha Rao", ssConnApp.oApp.oDbEngine.GetSingleField("select DESCR from " + ssFunctions.GetDbTableName("DLMAST") + " where ADD_USER = 'CazREG1001'"));
        }
    }

    /// <summary>HDFCBankAPIController as POST api/HDFCBankAPI/{prog} reaches it.</summary>
    [Collection("database")]
    public class HdfcBankApiTests
    {
        [Fact]
        public void ECmsAlertWithoutLicenceIsRefused()
        {
            var request = new HttpRequestMessage(HttpMethod.Post, "http://localhost/api/HDFCBankAPI/eCMSAlert")
            {
                Content = new StringContent("{\"GenericCorporateAlertRequest\":[]}", Encoding.UTF8, "application/json")
            };
            request.SetConfiguration(new HttpConfiguration());

            var response = new Connect_DotNet.HDFC.HDFCBankAPIController { Request = request }.Post("eCMSAlert");

            Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
            Assert.Contains("licence", response.Content.ReadAsStringAsync().Result);
        }
    }
}
