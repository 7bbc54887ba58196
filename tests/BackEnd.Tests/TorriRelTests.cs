/*
 * Tests TorriRelAPIController through Post, which sets up each request with the application's own
 * routes, and tests HDFCBankAPIController both over its entry point and behind its licence check.
 * Each test deletes and then reinserts the rows it relies on, mostly under codes beginning ZT,
 * writing table names as {NAME} placeholders that Sql resolves. It then asserts on the JSON reply
 * and, where the operation writes, on the stored values read back with GetSingleField. Most bodies
 * carry the API key through Body. OkText fails with the operation name, status and reply whenever
 * the status is not 200.
 */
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
        const string Key = "TRYAPIKEY0001"; // the try data's API key

        /// <summary>
        /// Builds the request the way Web API routes api/torrirel/{prog}. The configuration gets
        /// the application's routes from Global.RegisterRoutes before it is attached, and
        /// Post(prog) runs on a fresh controller for each call.
        /// </summary>
        static HttpResponseMessage Post(string prog, string body)
        {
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
            // Each {NAME} is replaced by GetDbTableName(NAME), so setup SQL is written with the
            // program's table names. For example, {DLMAST} becomes the configured DLMAST table.
            // Statements run one at a time, each as its own command with no parameters.
            foreach (string sql in statements)
                CommonFunctions.executeParameterized(Regex.Replace(sql, @"\{(\w+)\}", m => ssFunctions.GetDbTableName(m.Groups[1].Value)), new Dictionary<string, object>());
        }

        /// <summary>
        /// Prepends the API key to the given JSON members. fields must be bare members without
        /// braces, such as "ucc":"ZTDP1".
        /// </summary>
        static string Body(string fields) => "{\"key\":\"" + Key + "\"," + fields + "}";

        [Fact]
        public void RequestWithoutBodyOrWithWrongKeyIsRefused()
        {
            // An empty body is refused first, and a body with only a wrong key is refused next;
            // both are 401, and neither reaches getStateCodeList.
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
            // The key is valid but the controller has no such operation, so the reply is 400.
            var response = Post("noSuchOperation", "{\"key\":\"" + Key + "\"}");
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        }

        [Fact]
        public void StateCodeListSearchesByName()
        {
            // Delete then insert keeps exactly one ZQ state across runs.
            CommonFunctions.executeParameterized("delete from " + ssFunctions.GetDbTableName("STATES") + " where STATECD = @cd", new Dictionary<string, object> { { "@cd", "ZQ" } });
            CommonFunctions.executeParameterized("insert into " + ssFunctions.GetDbTableName("STATES") + " (STATECD, DESCR, GSTSTATECD, GSTSTATENO) values (@cd, 'Zedquest', 'ZQ', '99')",
                new Dictionary<string, object> { { "@cd", "ZQ" } });

            // text compares as under SQL Server's default collation (the stand-in once compared case and trailing spaces)
            var response = Post("getStateCodeList", "{\"key\":\"" + Key + "\",\"cSearch\":\"EDQUES\",\"cStateCd\":\"zq \"}");

            // EDQUES matches within Zedquest regardless of case, and the state code "zq " with its
            // trailing space selects ZQ. So one row comes back, with GSTSTATENO 99.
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
            // Two countries under the test's own system. The search epa matches Nepal but not
            // India, so one row with CODE 2 comes back.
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
            // Each entry names a table and its key column, split on the colon. The client's rows
            // are keyed by ZTREG1 and its mail row by CZTREG1, so every delete is given both
            // values.
            foreach (var t in new[] { "DLMAST:SUBCD", "DLAGREE:SUBCD", "MAILMAST:ID" })
                CommonFunctions.executeParameterized("delete from " + ssFunctions.GetDbTableName(t.Split(':')[0]) + " where " + t.Split(':')[1] + " in (@ucc, @cucc)",
                    new Dictionary<string, object> { { "@ucc", "ZTREG1" }, { "@cucc", "CZTREG1" } });
            string body = "{\"key\":\"" + Key + "\",\"cUcc\":\"ZTREG1\",\"cClientName\":\"Test Client\",\"cPan_No\":\"ZZZZZ1234Z\",\"cMobile\":\"9000000001\"}";

            var first = JObject.Parse(Text(Post("NewClientRegistration", body)));
            Assert.Equal(1, (int)first["success"]);
            // ClientUCCCheck by the new UCC answers code 1, confirming the registration is visible
            // to lookups.
            Assert.Equal(1, (int)JObject.Parse(Text(Post("ClientUCCCheck", "{\"key\":\"" + Key + "\",\"ucc\":\"ZTREG1\"}")))["code"]);

            // The same body sent a second time is refused with success 0 and an already-exists
            // message, so a retry cannot create a second client.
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

            // The client's only ISIN was credited 10 and debited 4, so the holding nets to 10 − 4
            // = 6 in a single row.
            var rows = JArray.Parse(Text(Post("genDpHoldingData", Body("\"ucc\":\"ZTDP1\""))));

            Assert.Single(rows);
            Assert.Equal(6m, (decimal)rows[0]["qty"]);
        }

        [Fact]
        public void KycDocumentsAreTheClientsImages()
        {
            // SCANIMAGE rows belong to the client by id = DLMAST.SUBCD
            string scanImage = ssConnApp.oApp.GetSSMailDbname("SCANIMAGE");
            // Client ZTDOC1 has exchange alias ZTDOCU1. The operation is asked by that alias, and
            // its SCANIMAGE rows sit under ID ZTDOC1.
            Sql("delete from {DLMAST} where SUBCD = 'ZTDOC1'", "delete from " + scanImage + " where ID = 'ZTDOC1'",
                "insert into {DLMAST} (SUBCD, NSE_ALIAS) values ('ZTDOC1', 'ZTDOCU1')",
                "insert into " + scanImage + " (ID, CATEGORY, FILENAME, IMG) values ('ZTDOC1', 'PAN', 'pan.jpg', 'image')");

            var rows = JArray.Parse(Text(Post("getDocument", Body("\"UCC\":\"ZTDOCU1\",\"documentType\":\"KYC\""))));

            Assert.Equal("pan.jpg", (string)Assert.Single(rows)["FileName"]);
            // IMG was stored as the text image and comes back Base64-encoded in FileData.
            Assert.Equal("aW1hZ2U=", (string)rows[0]["FileData"]);
        }

        [Fact]
        public void IncomeRangeUpdatesTheClientsIncome()
        {
            Sql("delete from {DLMAST} where SUBCD = 'ZTINC1'", "delete from {DLAGREE} where SUBCD = 'ZTINC1'",
                "insert into {DLMAST} (SUBCD, NSE_ALIAS) values ('ZTINC1', 'ZTINC1')", "insert into {DLAGREE} (SUBCD) values ('ZTINC1')");

            // Income range 2 is refused with 400. Range 8 is accepted and stored as GROSSINCOME 04
            // in DLAGREE and as the text Rs. 1000000 - 2500000 in DLMAST.ANNINCOME.
            Assert.Equal(HttpStatusCode.BadRequest, Post("updateIncomeRange", Body("\"UCC\":\"ZTINC1\",\"incomeRange\":\"2\"")).StatusCode);
            Assert.Equal(1, (int)JObject.Parse(Text(Post("updateIncomeRange", Body("\"UCC\":\"ZTINC1\",\"incomeRange\":\"8\""))))["Status"]);

            Assert.Equal("04", ssConnApp.oApp.oDbEngine.GetSingleField("select GROSSINCOME from " + ssFunctions.GetDbTableName("DLAGREE") + " where SUBCD = 'ZTINC1'"));
            Assert.Equal("Rs. 1000000 - 2500000", ssConnApp.oApp.oDbEngine.GetSingleField("select ANNINCOME from " + ssFunctions.GetDbTableName("DLMAST") + " where SUBCD = 'ZTINC1'"));
            // above 25 lakhs: the 25 lakhs - 1 crore code
            Assert.Equal(1, (int)JObject.Parse(Text(Post("updateIncomeRange", Body("\"UCC\":\"ZTINC1\",\"incomeRange\":\"9\""))))["Status"]);
            Assert.Equal("05", ssConnApp.oApp.oDbEngine.GetSingleField("select GROSSINCOME from " + ssFunctions.GetDbTableName("DLAGREE") + " where SUBCD = 'ZTINC1'"));
        }

        [Fact]
        public void ApCommissionAndLedgerOfAnAp()
        {
            // One commission row inside the period and two ledger credits either side of its
            // start: the 800 before datefrom feeds the opening row, and the 40 inside the period
            // is a voucher.
            Sql("delete from {SBMAST} where SBCODE = 'ZTAP1'", "delete from {TRCOMMISSION} where COMMCODE = 'ZTAP1'", "delete from {LEDGER} where SUBCD = 'ZTAP1'",
                "insert into {SBMAST} (SBCODE, SHORTCODE) values ('ZTAP1', 'ZTAPS')",
                "insert into {TRCOMMISSION} (TRDT, SUBCD, COMMCODE, QTY, BRKG_TO, COMMISSION) values ('2025-05-06', 'X', 'ZTAP1', 100, 1, 0.25)",
                "insert into {LEDGER} (CO, SUBCD, DATE, NARRATION, CREDIT) values ('01', 'ZTAP1', '2025-03-31', 'March', 800), ('01', 'ZTAP1', '2025-05-31', 'May', 40)");
            string period = "\"datefrom\":\"2025-04-01\",\"dateto\":\"2025-06-30\"";

            // The summary accrues 25, which equals QTY 100 × BRKG_TO 1 × COMMISSION 0.25 for the
            // single row.
            var commission = Assert.Single(JArray.Parse(Text(Post("ap_getCommission", Body("\"shortcode\":\"ZTAPS\",\"type\":\"summary\"," + period)))));
            Assert.Equal(25m, (decimal)commission["commission_accrued"]);

            var ledger = JArray.Parse(Text(Post("ap_getLedger", Body("\"apcode\":\"ZTAP1\"," + period))));
            // The rows come back in order Open then Voucher, and the opening row carries the 800
            // credited before datefrom.
            Assert.Equal(new[] { "Open", "Voucher" }, ledger.Select(r => (string)r["type"]));
            Assert.Equal(800m, (decimal)ledger[0]["amountCredit"]);
        }

        [Fact]
        public void NomineeRepliesNameTheirParts()
        {
            // Web API's resolver wrote the Tuple parts by their fields (m_Item1)
            Sql("delete from {BOMAST} where BOCODE = 'ZT00000000000009'",
                "insert into {BOMAST} (BOCODE, CO, BENACNUM, UCC, BONAME) values ('ZT00000000000009', 'ZT', 'ZT00000000000009', 'ZTNOM1', 'Nom')");

            // The BO account is looked up by BoCode, and the reply's Details is a tuple whose
            // Item1 names the section.
            var reply = JObject.Parse(Text(Post("getClientNomineeCDSL", Body("\"BoCode\":\"ZT00000000000009\""))));

            Assert.Equal("BO Details", (string)reply["Details"]["Item1"]);
        }

        [Fact]
        public void BackOfficeEntryAndReportsOfAClient()
        {
            // the *.ssnp endpoints of the back office (its stand-in)
            ssConnApp.oApp.cRootUrl = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("BACKOFFICE_PORT") ?? "8098");
            // Clears client ZTBO1, any voucher with bank reference ZTUTR1 and the client's ledger.
            // Segment ZTSEG is then resolved to company ZB through the guarded COLIST row.
            Sql("delete from {DLMAST} where SUBCD = 'ZTBO1'", "delete from {BCFILE} where BANKREF = 'ZTUTR1'", "delete from {LEDGER} where SUBCD = 'ZTBO1'",
                "insert into {DLMAST} (SUBCD, NSE_ALIAS) values ('ZTBO1', 'ZTBO1')",
                "insert into {COLIST} (CO, SYSTEM) select 'ZB', 'ZTSEG' where not exists (select 1 from {COLIST} where CO = 'ZB')");
            string voucher = Body("\"Segment\":\"ZTSEG\",\"UCC\":\"ZTBO1\",\"PR\":\"R\",\"Vrdt\":\"2025-06-10\",\"Amount\":\"2500\",\"BankRef\":\"ZTUTR1\"");

            // The first post books the receipt with code 1. Posting the same voucher with bank
            // reference ZTUTR1 again is refused as a duplicate entry.
            Assert.Equal(1, (int)JObject.Parse(Text(Post("GenerateCashBankVoucher", voucher)))["code"]);
            Assert.Contains("duplicate entry", (string)JObject.Parse(Text(Post("GenerateCashBankVoucher", voucher)))["status"]);

            // A receipt (PR R) of 2500 leaves the last ledger row at −2500, because the balance
            // runs as debits minus credits.
            var ledger = JObject.Parse(Text(Post("clientLedgerData", Body("\"ucc\":\"ZTBO1\",\"datefrom\":\"2025-04-01\",\"dateto\":\"2026-03-31\""))));
            Assert.Equal(-2500m, (decimal)ledger["rows"].Last["balance"]);
        }

        [Fact]
        public void CazaayanRegistrationIsImported()
        {
            // Rows imported for registration REG1001 carry ADD_USER CazREG1001, which is how they
            // are cleared here and found below.
            Sql("delete from {DLMAST} where ADD_USER = 'CazREG1001'",
                "insert into {COLIST} (CO, SYSTEM) select 'ZB', 'ZTSEG' where not exists (select 1 from {COLIST} where CO = 'ZB')");
            var request = new HttpRequestMessage(HttpMethod.Post, "http://localhost/api/CazaayanEKyc");
            request.SetConfiguration(new HttpConfiguration());
            var data = new PostData { RegId = "REG1001", DataTokenId = "DT-1001-a7", DocTokenId = "DOC-1001-b3", StatusTokenId = "ST-1001-c9" };
            Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "CazaayanEKyc_Log"));

            // The post must answer 200, and the import must give the client row the name held in
            // the registration's data.
            Assert.Equal(HttpStatusCode.OK, new CazaayanEKycController { Request = request }.Post(data).StatusCode);
            Assert.Equal("Asha Rao", ssConnApp.oApp.oDbEngine.GetSingleField("select DESCR from " + ssFunctions.GetDbTableName("DLMAST") + " where ADD_USER = 'CazREG1001'"));

            var nsdlOnly = new System.Xml.XmlDocument(); // an account of the NSDL depository alone is not registered, so it is no success
            // The same registration XML with AC_TYPE changed from 1 to 4. InsertData is private,
            // so it is reached by reflection with the form's ROW node and a new ADD_USER marker;
            // it must return false.
            nsdlOnly.LoadXml(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/Services/data/cazaayan/REG1001.xml")).Replace("<AC_TYPE>1</AC_TYPE>", "<AC_TYPE>4</AC_TYPE>"));
            Assert.False((bool)typeof(CazaayanEKycController).GetMethod("InsertData", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(new CazaayanEKycController(), new object[] { nsdlOnly.SelectSingleNode("/CLIENTDATA/FORM/ROW"), "CazREG1002" }));
        }

        /// <summary>The reply of an operation, which must answer 200.</summary>
        static string OkText(string prog, string fields)
        {
            var response = Post(prog, Body(fields));
            // The failure message includes the operation name, status and reply text, so a refused
            // operation shows why.
            Assert.True(response.StatusCode == HttpStatusCode.OK, prog + ": " + response.StatusCode + " " + Text(response));
            return Text(response);
        }

        static JToken Ok(string prog, string fields) => JToken.Parse(OkText(prog, fields));

        /// <summary>
        /// Reads one trimmed column through a raw where clause, to check what an operation wrote.
        /// </summary>
        static string Field(string table, string column, string where) =>
            ssConnApp.oApp.oDbEngine.GetSingleField("select " + column + " from " + ssFunctions.GetDbTableName(table) + " where " + where).Trim();

        /// <summary>Operations on the rows made here, one case each; the body and the expected part of the reply use ' for ".</summary>
        [Theory]
        [InlineData("getKRAPhotoIdProofList", "'cSystem':'ZTSYS','cSearch':'asspo'", "[{'CODE':'Z1','DESCR':'Passport'}]")]
        [InlineData("getKRAAddressProofList", "'cSystem':'ZTSYS'", "[{'CODE':'Z2','DESCR':'Utility Bill'}]")]
        [InlineData("getKRAStateCodeList", "'cSystem':'ZTSYS','cCode':'Z3'", "[{'CODE':'Z3','DESCR':'Zedland'}]")]
        [InlineData("getKRAStateCityList", "'cSearch':'Zedcity'", "[{'KraStateCity':'ZQ01','DESCR':'Zedcity'}]")]
        [InlineData("getBranchesList", "'cSearch':'Zedtown'", "[{'BranchId':'ZTB1','BranchName':'Main',")]
        [InlineData("ClientPANCheck", "'pan':'ZTDAT1234Z'", "{'code':1,")]
        [InlineData("ClientCredentialCheck", "'ucc':'ZTDAT1','pwd':'pw-1'", "{'code':1,")]
        [InlineData("ClientUpdatePwd", "'cUCC':'ZTDAT1','cOldPwd':'pw-1','cNewPwd':'pw-2'", "{'success':1,")]
        [InlineData("ClientUCCCheckList", "'UCCList':['ZTDAT1','ZTNONE9']", "[{'ucc':'ZTDAT1','code':1,'status':'UCC exists'},{'ucc':'ZTNONE9','code':0,")]
        [InlineData("getUCCSUBCDbyMobile", "'cMobile':'+919100000071'", "[{'UCC':'ZTDAT1','SUBCD':'ZTDAT1','ClientName':'Data Client',")]
        [InlineData("getUCCSUBCDbyEmail", "'cEmail':'zt.dat1@example.com'", "'ClientStatus':'ACTIVE','Email':'zt.dat1@example.com'")]
        [InlineData("getClientRegStatus", "'PAN':'ZTDAT1234Z'", "'RegStatus':'ACTIVE'")]
        [InlineData("GetClientDetails", "'ucc':'ZTDAT1'", "'clientname':'Data Client','pan':'ZTDAT1234Z','mobile':'9100000071'")]
        [InlineData("GetClientBankDetails", "'ucc':'ZTDAT1'", "'bankname':'Zed Data Bank','acno':'ZTAC-D1'")]
        [InlineData("GetClientDPDetails", "'ucc':'ZTDAT1'", "'clientid':'ZT00000000000021'")]
        [InlineData("GetClientLedgerBalances", "'ucc':'ZTDAT1'", "'co':'01','balance':150.00")]
        [InlineData("GetClientSegmentStatus", "'ucc':'ZTDAT1'", "'segment':'ZTSEG','status':'ACTIVE'")]
        [InlineData("GetClientLast10Deposits", "'ucc':'ZTDAT1'", "'gateway':'ZTGW','acno':'ZTAC-D1','amount':500.00")]
        [InlineData("GetClientLast10Withdrawals", "'ucc':'ZTDAT1'", "'acno':'ZTAC-D1','amount':700.00")]
        [InlineData("GetLedgerData", "'ucc':'ZTDAT1'", "'debit':0.00,'credit':50.00,'balance':150.00}]")]
        [InlineData("GetNsdlDpTxn", "'ucc':'ZTDAT1','datefrom':'2025-05-01','dateto':'2025-05-31'", "'isin':'INE000Z01028','descr':'','txntype':'CREDIT','qty':7.000}]")]
        [InlineData("GetCdslDpTxn", "'benacnum':'ZT00000000000021','datefrom':'2025-05-01','dateto':'2025-05-31'", "'txntype':'CREDIT','qty':7.000}]")]
        [InlineData("GetFirstLastTradedDateSegmentWise", "'UCC':'ZTDAT1'", "'FirstTradeDate':'2024-06-10T00:00:00','LastTradeDate':'2025-04-03T00:00:00','Segment':'ZS'}]")]
        [InlineData("GetFirstLastTradedDateSegmentWise", "'UCCList':['ZTNONE9']", "[]")]
        [InlineData("ap_getClientsList", "'shortcode':'ZTAPS2'", "[{'apcode':'ZTAP2','ucc':'ZTDAT1','clientname':'Data Client','mobile':'9100000071',")]
        [InlineData("ap_getStatus", "'shortcode':'ZTAPS2'", "{'apcode':'ZTAP2','status':'ACTIVE'}")]
        public void OperationAnswersFromItsRows(string prog, string fields, string expected)
        {
            // Every case rebuilds the whole data set: the deletes clear each code the inserts use,
            // then rows are written for KRA masters, branches, AP ZTAP2, client ZTDAT1 (mail,
            // registration, bank, DP, ledger, receipt, withdrawal, DP transactions, trade dates)
            // and a second client CZTDT9. COLIST rows are inserted only when missing. The DPTXN
            // insert copies one credit of 7 to every company whose system is NSDL or CDSL, so both
            // DP transaction operations find it. The ledger's debit 200 and credit 50 leave a
            // balance of 150.
            Sql("delete from {KRAMASTER} where SYSTEM = 'ZTSYS' or CODE = 'ZQ01'", "delete from {BRANCHES} where BRANCHID like 'ZTB%'",
                "delete from {DLMAST} where SUBCD in ('ZTDAT1', 'CZTDT9')", "delete from {MAILMAST} where ID = 'CZTDAT1'", "delete from {DLMAST_REG2} where SUBCD = 'ZTDAT1'",
                "delete from {BKMAST} where SUBCD = 'ZTDAT1'", "delete from {CDMAST} where SUBCD = 'ZTDAT1'", "delete from {CLLIST} where BENACNUM = 'ZT00000000000021'",
                "delete from {LEDGER} where SUBCD = 'ZTDAT1'", "delete from {LIVEDRCR} where SUBCD = 'ZTDAT1'", "delete from {CHQREQUEST} where SUBCD = 'ZTDAT1'",
                "delete from {DPTXN} where BENACNUM = 'ZT00000000000021'", "delete from {SETTSUMMARY} where SUBCD in ('ZTDAT1', 'CZTDT9')", "delete from {LY_TRADES} where SUBCD = 'ZTDAT1'",
                "delete from {SBMAST} where SBCODE = 'ZTAP2'", "delete from {BANKMAST} where BANKCD = 'ZTBKD'",
                "insert into {KRAMASTER} (SYSTEM, TYPE, CODE, DESCR, SS_STACITY) values ('ZTSYS', 'IDPROOF', 'Z1', 'Passport', ''), ('ZTSYS', 'IDPROOF', 'Z5', 'Voter Card', ''), " +
                "('ZTSYS', 'ADDPROOF', 'Z2', 'Utility Bill', ''), ('ZTSYS', 'STATE', 'Z3', 'Zedland', ''), ('ZTSYS', 'STATE', 'Z4', 'Otherland', ''), ('UCC_MCXSX', 'STATECITY', 'ZQ01', 'Zedcity', 'ZQ01')",
                "insert into {BRANCHES} (BRANCHID, BRANCHNAME, CITY) values ('ZTB1', 'Main', 'Zedtown'), ('ZTB2', 'Other', 'Elsewhere')",
                "insert into {COLIST} (CO, SYSTEM) select 'ZB', 'ZTSEG' where not exists (select 1 from {COLIST} where CO = 'ZB')",
                "insert into {COLIST} (CO, SYSTEM) select 'ZN', 'NSDL' where not exists (select 1 from {COLIST} where SYSTEM = 'NSDL')",
                "insert into {COLIST} (CO, SYSTEM) select 'ZD', 'CDSL' where not exists (select 1 from {COLIST} where SYSTEM = 'CDSL')",
                "insert into {SBMAST} (SBCODE, SHORTCODE, DT_ACTIVE) values ('ZTAP2', 'ZTAPS2', '2025-01-01')",
                "insert into {DLMAST} (SUBCD, NSE_ALIAS, DESCR, PAN_NO, WEB_PWD, SBCODE) values ('ZTDAT1', 'ZTDAT1', 'Data Client', 'ZTDAT1234Z', 'pw-1', 'ZTAP2'), ('CZTDT9', 'CZTDT9', 'Other Client', '', '', '')",
                "insert into {MAILMAST} (ID, MOBILENO, EMAIL) values ('CZTDAT1', '9100000071', 'zt.dat1@example.com')",
                "insert into {DLMAST_REG2} (SUBCD, STATUS, EFFECTDATE) values ('ZTDAT1', 'ACTIVE', '2025-01-01')",
                "insert into {BANKMAST} (BANKCD, DESCR) values ('ZTBKD', 'Zed Data Bank')", "insert into {BKMAST} (SUBCD, ACNO, BANKCD, TYPE) values ('ZTDAT1', 'ZTAC-D1', 'ZTBKD', 'Primary')",
                "insert into {CDMAST} (SUBCD, CLIENTID, TYPE) values ('ZTDAT1', 'ZT00000000000021', 'Primary')",
                "insert into {CLLIST} (BENACNUM, NSE_ALIAS) values ('ZT00000000000021', 'ZTDAT1')",
                "insert into {LEDGER} (CO, SUBCD, DATE, DEBIT, CREDIT) values ('01', 'ZTDAT1', '2025-05-01', 200, 0), ('01', 'ZTDAT1', '2025-05-02', 0, 50)",
                "insert into {LIVEDRCR} (SUBCD, DATE, GATEWAY, ACNO, AMOUNT) values ('ZTDAT1', '2025-05-03', 'ZTGW', 'ZTAC-D1', 500)",
                "insert into {CHQREQUEST} (SUBCD, DATE, ACNO, AMOUNT) values ('ZTDAT1', '2025-05-04', 'ZTAC-D1', 700)",
                "insert into {DPTXN} (CO, BENACNUM, DATE, ISIN, TXNTYPE, QTY) select CO, 'ZT00000000000021', '2025-05-02', 'INE000Z01028', 'CREDIT', 7 from {COLIST} where SYSTEM in ('NSDL', 'CDSL')",
                "insert into {SETTSUMMARY} (SEGMENT, SUBCD, TRDT) values ('ZS', 'ZTDAT1', '2025-04-03'), ('ZS', 'CZTDT9', '2025-04-04')", "insert into {LY_TRADES} (SEGMENT, SUBCD, TRDT) values ('ZS', 'ZTDAT1', '2024-06-10')");

            // Both strings swap ' for " before use, so the case data stays readable. expected is a
            // fragment checked with Contains: asspo matches Passport but not Voter Card;
            // +919100000071 finds MAILMAST's 9100000071; the first trade date comes from LY_TRADES
            // and the last from SETTSUMMARY; an unknown UCC list gives [].
            Assert.Contains(expected.Replace('\'', '"'), OkText(prog, fields.Replace('\'', '"')));
        }

        [Fact]
        public void BankAccountsPaymentsReceiptsAndImagesOfAClient()
        {
            // Client ZTBNK1 starts with one primary account, ZTAC-OLD at bank ZTBK2, whose IFSC is
            // stored in BANKMAST.RTGS. It also has two DP accounts: 031 primary and 032 secondary.
            Sql("delete from {DLMAST} where SUBCD = 'ZTBNK1'", "delete from {BKMAST} where SUBCD = 'ZTBNK1'", "delete from {CDMAST} where SUBCD = 'ZTBNK1'",
                "delete from {CHQREQUEST} where SUBCD = 'ZTBNK1'", "delete from {LIVEDRCR} where SUBCD = 'ZTBNK1'", "delete from {BANKMAST} where BANKCD = 'ZTBK2'",
                "delete from " + ssConnApp.oApp.GetSSMailDbname("SCANIMAGE") + " where ID = 'ZTBNK1'",
                "insert into {DLMAST} (SUBCD, NSE_ALIAS, DESCR) values ('ZTBNK1', 'ZTBNK1', 'Bank Client')",
                "insert into {BANKMAST} (BANKCD, DESCR, RTGS) values ('ZTBK2', 'Zed Bank', 'ZTBK0000002')",
                "insert into {BKMAST} (SUBCD, ACNO, BANKCD, TYPE) values ('ZTBNK1', 'ZTAC-OLD', 'ZTBK2', 'Primary')",
                "insert into {CDMAST} (SUBCD, CLIENTID, TYPE) values ('ZTBNK1', 'ZT00000000000031', 'Primary'), ('ZTBNK1', 'ZT00000000000032', 'Secondary')",
                "insert into {COLIST} (CO, SYSTEM) select 'ZB', 'ZTSEG' where not exists (select 1 from {COLIST} where CO = 'ZB')");

            // The IFSC sent equals the RTGS value of bank ZTBK2, and bIsPrimary 1 makes the new
            // account the primary one.
            Assert.Equal(1, (int)Ok("AddBankAccount", "\"UCC\":\"ZTBNK1\",\"IFSC\":\"ZTBK0000002\",\"AcType\":\"Savings\",\"Acno\":\"ZTAC-NEW\",\"bIsPrimary\":1")["StatusID"]);
            Assert.Equal("Primary", Field("BKMAST", "TYPE", "ACNO = 'ZTAC-NEW'"));
            // Replacing ZTAC-OLD by the already-added ZTAC-NEW, with bIsDeleteOldAc, is refused
            // with 400.
            Assert.Equal(HttpStatusCode.BadRequest, Post("AddBankAccount", Body("\"UCC\":\"ZTBNK1\",\"IFSC\":\"ZTBK0000002\",\"AcType\":\"Savings\",\"Acno\":\"ZTAC-NEW\",\"bIsDeleteOldAc\":1,\"OldAcno\":\"ZTAC-OLD\"")).StatusCode);
            Assert.Equal("ZTBK2", Field("BKMAST", "BANKCD", "ACNO = 'ZTAC-OLD'")); // a refused replacement keeps the old account
            // Making ZTAC-OLD primary again makes it the account the payment request below draws
            // on, so CHQREQUEST takes its ACNO and BANKCD.
            Assert.Equal(1, (int)Ok("SetPrimaryBank", "\"UCC\":\"ZTBNK1\",\"Acno\":\"ZTAC-OLD\"")["code"]);
            Assert.Equal("Primary", Field("BKMAST", "TYPE", "ACNO = 'ZTAC-OLD'"));
            // Making DP account 032 primary demotes 031 to Secondary.
            Assert.Equal(1, (int)Ok("SetPrimaryDP", "\"UCC\":\"ZTBNK1\",\"ClientID\":\"ZT00000000000032\"")["STATUS"]);
            Assert.Equal("Secondary", Field("CDMAST", "TYPE", "CLIENTID = 'ZT00000000000031'"));
            Assert.Equal(1, (int)Ok("AddPaymentRequest", "\"ucc\":\"ZTBNK1\",\"segment\":\"SEC\",\"amount\":\"1200\"")["code"]);
            Assert.Equal("ZTBK2", Field("CHQREQUEST", "BANKCD", "SUBCD = 'ZTBNK1' and AMOUNT = 1200"));
            Assert.Equal("ZTAC-OLD", Field("CHQREQUEST", "ACNO", "SUBCD = 'ZTBNK1' and AMOUNT = 1200"));
            // The receipt names system ZTSEG and is booked under company ZB, the COLIST row for
            // that system.
            Assert.Equal(1, (int)Ok("AddOnlineReceipt", "\"gateway\":\"ZTGW\",\"ucc\":\"ZTBNK1\",\"system\":\"ZTSEG\",\"amount\":\"321.5\"")["status"]);
            Assert.Equal("ZB", Field("LIVEDRCR", "CO", "SUBCD = 'ZTBNK1' and AMOUNT = 321.5"));
            // cImg is Base64; SCANIMAGE keeps the decoded text image.
            Assert.Equal(1, (int)Ok("InsertClientImage", "\"cUcc\":\"ZTBNK1\",\"cCategory\":\"PAN\",\"cImgFileName\":\"p.jpg\",\"cImg\":\"aW1hZ2U=\"")["cStatus"]);
            Assert.Equal("image", ssConnApp.oApp.oDbEngine.GetSingleField("select IMG from " + ssConnApp.oApp.GetSSMailDbname("SCANIMAGE") + " where ID = 'ZTBNK1'"));
        }

        [Fact]
        public void ContactAddressAndNomineeUpdatesAreKept()
        {
            // Client ZTUPD1 with mail row CZTUPD1 and state ZW. In KRA_CKYC there is a state ZW1
            // with the same description, plus an id type ZTC used by the nominee below.
            Sql("delete from {DLMAST} where SUBCD = 'ZTUPD1'", "delete from {MAILMAST} where ID = 'CZTUPD1'", "delete from {DLAGREE} where SUBCD = 'ZTUPD1'",
                "delete from {DLAGREE2} where SUBCD = 'ZTUPD1'", "delete from {DLMAST_NOMINEE} where SUBCD = 'ZTUPD1'", "delete from {STATES} where STATECD = 'ZW'",
                "delete from {KRAMASTER} where SYSTEM = 'KRA_CKYC' and CODE in ('ZW1', 'ZTC')",
                "insert into {DLMAST} (SUBCD, NSE_ALIAS, DESCR) values ('ZTUPD1', 'ZTUPD1', 'Update Client')", "insert into {DLAGREE} (SUBCD) values ('ZTUPD1')",
                "insert into {MAILMAST} (ID, MOBILENO, EMAIL) values ('CZTUPD1', '9100000081', 'zt.old@example.com')",
                "insert into {STATES} (STATECD, DESCR, GSTSTATECD, GSTSTATENO) values ('ZW', 'Zedwest', 'ZW', '98')",
                "insert into {KRAMASTER} (SYSTEM, TYPE, CODE, DESCR, CODE2) values ('KRA_CKYC', 'STATE', 'ZW1', 'Zedwest', 'IN'), ('KRA_CKYC', 'IDPROOF', 'ZTC', 'ZT PAN', '')");
            string ucc = "\"UCC\":\"ZTUPD1\",";

            // OldMobile is sent with +91, while MAILMAST holds the bare number, and the update is
            // still accepted. The new number lands in DLMAST.MOBILE.
            Assert.Equal(1, (int)Ok("updateMobile", ucc + "\"OldMobile\":\"+919100000081\",\"Mobile\":\"9100000082\"")["status"]);
            Assert.Equal("9100000082", Field("DLMAST", "MOBILE", "SUBCD = 'ZTUPD1'"));
            // The email is changed in MAILMAST, where the old address is held.
            Assert.Equal(1, (int)Ok("updateEmail", ucc + "\"OldEmail\":\"zt.old@example.com\",\"Email\":\"zt.new@example.com\"")["status"]);
            Assert.Equal("zt.new@example.com", Field("MAILMAST", "EMAIL", "ID = 'CZTUPD1'"));
            // The address uses state ZW from STATES, and the country is written to
            // DLAGREE.RES_COUNT.
            Assert.Equal(1, (int)Ok("updateClientAddress", ucc + "\"cResAdd1\":\"1 Zed Road\",\"cResStateCd\":\"ZW\",\"cResCountry\":\"India\"")["result"]);
            Assert.Equal("India", Field("DLAGREE", "RES_COUNT", "SUBCD = 'ZTUPD1'"));
            // The _old nominee operations write and read back the older single-nominee fields. The
            // read passes an empty SUBCD alongside the UCC.
            Assert.Equal(1, (int)Ok("updateClientNomineeCM_old", ucc + "\"NomineeNm\":\"Old Nominee\",\"NomineeCity\":\"Zedtown\"")["ecode"]);
            Assert.Equal("Zedtown", (string)Assert.Single(Ok("getClientNomineeCM_old", ucc + "\"SUBCD\":\"\""))["NomineeCity"]);
            string nomineeFields = "\"EffectDate\":\"2025-06-01\",\"NomineeNo\":1,\"Percent\":\"100\",\"Descr\":\"New Nominee\",\"Add1\":\"2 Zed Road\",\"Pincode\":\"400001\",\"State\":\"ZW\",\"IdType\":\"ZTC\"";
            // The nominee body addressed to SUBCD ZTNONE1, which no client has, is refused with
            // 400.
            Assert.Equal(HttpStatusCode.BadRequest, Post("updateClientNomineeCM", Body("\"SUBCD\":\"ZTNONE1\"," + nomineeFields)).StatusCode);
            Assert.Equal(1, (int)Ok("updateClientNomineeCM", ucc + nomineeFields)["stat"]);
            // The NomineeName "new nominee" in lower case still finds "New Nominee". State comes
            // back as ZW1, the KRA_CKYC state that shares the description Zedwest with the STATES
            // row ZW.
            var nominee = Assert.Single(Ok("getClientNomineeCM", ucc + "\"SUBCD\":\"\",\"NomineeNo\":\"1\",\"NomineeName\":\"new nominee\""));
            Assert.Equal("ZW1", (string)nominee["State"]);
            Assert.Equal("New Nominee", (string)Assert.Single(Ok("getClientNomineeCM", ucc + "\"NomineeNo\":\"1\""))["Descr"]);
        }

        [Fact]
        public void DepositoryAccountsAreOpenedAndKept()
        {
            // Company ZC, with DPID 12099900 under system CDSL, and company ZN under NSDL are
            // added only if missing. One BO account, ZT00000000000041, is written fresh.
            Sql("delete from {BOMAST} where BOCODE = 'ZT00000000000041' or PAN = 'ZTCDS1234Z'", "delete from {BOOTHAC} where BOCODE = 'ZT00000000000041'",
                "delete from {CLLIST} where PAN = 'ZTNSD1234Z'",
                "insert into {COLIST} (CO, SYSTEM, DPID) select 'ZC', 'CDSL', '12099900' where not exists (select 1 from {COLIST} where CO = 'ZC')",
                "insert into {COLIST} (CO, SYSTEM) select 'ZN', 'NSDL' where not exists (select 1 from {COLIST} where CO = 'ZN')",
                "insert into {BOMAST} (BOCODE, CO, BENACNUM, UCC, BONAME, PH1, EMAIL) values ('ZT00000000000041', 'ZT', 'ZT00000000000041', 'ZTCDS1', 'Cdsl', '9100000091', 'zt.cdsl@example.com')");
            string bo = "\"BoCode\":\"ZT00000000000041\",\"CompanyId\":\"ZT\",";

            // Mobile and email are changed on the BO account, and getClientDetailsCDSL then reads
            // both new values back from it.
            Assert.Equal(1, (int)Ok("updateMobileCDSL", bo + "\"OldMobile\":\"9100000091\",\"Mobile\":\"9100000092\"")["status"]);
            Assert.Equal(1, (int)Ok("updateEmailCDSL", bo + "\"OldEmail\":\"zt.cdsl@example.com\",\"Email\":\"zt.cdsl2@example.com\"")["success"]);
            var details = Assert.Single(Ok("getClientDetailsCDSL", bo)["Description"]);
            Assert.Equal("9100000092 zt.cdsl2@example.com", details["Mobile"] + " " + details["Email"]);
            // Nominee 2 is stored in BOOTHAC under the BO code, with the PPCODE that the next line
            // asserts.
            Assert.Equal(1, (int)Ok("updateClientNomineeCDSL", bo + "\"NomineeNo\":\"2\",\"FirstName\":\"Nomi\",\"SharePer\":\"100\"")["success"]);
            Assert.Equal("62", Field("BOOTHAC", "PPCODE", "BOCODE = 'ZT00000000000041' and NAME = 'Nomi'"));
            Assert.Equal(1, (int)Ok("NewCDSLClientRegistration", "\"companyId\":\"ZC\",\"fhFirstName\":\"Zed\",\"fhPan\":\"ZTCDS1234Z\",\"mobile\":\"9100000093\"")["success"]);
            // The new account number is the company's DPID 12099900 followed by 00000001.
            Assert.Equal("1209990000000001", Field("BOMAST", "BENACNUM", "PAN = 'ZTCDS1234Z'"));
            // The NSDL registration writes a CLLIST row whose NAME is the fhName sent.
            Assert.Equal(1, (int)Ok("NewNSDLClientRegistration", "\"companyId\":\"ZN\",\"fhName\":\"Zed N\",\"fhPan\":\"ZTNSD1234Z\"")["success"]);
            Assert.Equal("Zed N", Field("CLLIST", "NAME", "PAN = 'ZTNSD1234Z'"));
        }

        [Fact]
        public void ApRegistersAClient()
        {
            Sql("delete from {DLMAST} where SUBCD = 'ZTAPC1'", "delete from {DLGROUP} where SUBCD = 'ZTAPC1'",
                "insert into {DLMAST} (SUBCD, NSE_ALIAS, DESCR) values ('ZTAPC1', 'ZTAPC1', 'AP Client')");

            // Registering to newAPcode ZTAP9 writes the code to DLMAST.SBCODE and adds a DLGROUP
            // row of type SB.
            Assert.Equal(1, (int)Ok("ap_registerClients", "\"ucc\":\"ZTAPC1\",\"newAPcode\":\"ZTAP9\",\"date\":\"2025-06-01\"")["code"]);
            Assert.Equal("ZTAP9", Field("DLMAST", "SBCODE", "SUBCD = 'ZTAPC1'"));
            Assert.Equal("ZTAP9", Field("DLGROUP", "CODE", "SUBCD = 'ZTAPC1' and TYPE = 'SB'"));

            Sql("delete from {SBMAST} where SBCODE = 'ZTAP8'", "insert into {SBMAST} (SBCODE, SHORTCODE) values ('ZTAP8', 'ZTAPS8')");
            // A move by newShortcode ZTAPS8 resolves through SBMAST to ZTAP8, with oldAPcode
            // naming the AP being left.
            Assert.Equal(1, (int)Ok("ap_registerClients", "\"ucc\":\"ZTAPC1\",\"newShortcode\":\"ZTAPS8\",\"oldAPcode\":\"ZTAP9\"")["code"]);
            Assert.Equal("ZTAP8", Field("DLMAST", "SBCODE", "SUBCD = 'ZTAPC1'"));
        }

        [Fact]
        public void BackOfficeHoldingsPositionsAndBrokerage()
        {
            ssConnApp.oApp.cRootUrl = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("BACKOFFICE_PORT") ?? "8098");
            // Two DP credits of one ISIN, 9 under company ZN and 3 under ZT, and two commission
            // rows with quantities 10 and −5, each at BRKG_TO 2. The guarded DLMAST insert gives
            // TRYUCC01 a client row if it has none.
            Sql("delete from {DLMAST} where SUBCD = 'ZTHLD1'", "delete from {CDMAST} where SUBCD = 'ZTHLD1'", "delete from {DPTXN} where BENACNUM = 'ZT00000000000051'",
                "delete from {TRCOMMISSION} where COMMCODE = 'ZTBRK'",
                "insert into {DLMAST} (SUBCD, NSE_ALIAS) values ('ZTHLD1', 'ZTHLD1')", "insert into {CDMAST} (SUBCD, CLIENTID) values ('ZTHLD1', 'ZT00000000000051')",
                "insert into {DLMAST} (SUBCD, NSE_ALIAS) select 'ZTFO1', 'TRYUCC01' where not exists (select 1 from {DLMAST} where NSE_ALIAS = 'TRYUCC01')",
                "insert into {COLIST} (CO, SYSTEM) select 'ZN', 'NSDL' where not exists (select 1 from {COLIST} where CO = 'ZN')",
                "insert into {DPTXN} (CO, BENACNUM, DATE, ISIN, TXNTYPE, QTY) values ('ZN', 'ZT00000000000051', '2025-05-02', 'INE000Z01036', 'CREDIT', 9), " +
                "('ZT', 'ZT00000000000051', '2025-05-02', 'INE000Z01036', 'CREDIT', 3)",
                "insert into {TRCOMMISSION} (TRDT, SUBCD, COMMCODE, QTY, BRKG_TO) values ('2019-03-05', 'ZTHLD1', 'ZTBRK', 10, 2), ('2019-03-05', 'ZTHLD1', 'ZTBRK', -5, 2)");

            // The portfolio adds both companies' credits: 9 + 3 = 12.
            Assert.Equal(12m, (decimal)Assert.Single(Ok("clientPortfolioCM", "\"ucc\":\"ZTHLD1\"")["rows"])["qty"]);
            // Limited to segment ZN, the holding keeps only that company's 9.
            Assert.Equal(9m, (decimal)Assert.Single(Ok("GetDpHoldingData", "\"ucc\":\"ZTHLD1\",\"segments\":\"ZN\",\"date\":\"2025-06-01\"")["rows"])["qty"]);
            // The booked profit of 5000 for TRYUCC01 is expected back from the back office reached
            // through cRootUrl.
            Assert.Equal(5000m, (decimal)Ok("clientFOpl", "\"ucc\":\"TRYUCC01\"")["rows"][0]["bookedpl"]);
            // The expected brokerage of 30 equals 2 × (10 + 5), the two quantities counted by
            // size.
            Assert.Equal(30m, (decimal)Assert.Single(Ok("BrokerageAnalysis", "\"type\":\"DATE\",\"datefrom\":\"2019-03-05\",\"dateto\":\"2019-03-05\"")["rows"])["brokerage"]);
        }

        [Fact]
        public void DpHoldingOfSeveralDepositoriesTakesEachOnesCompanies()
        {
            // SELECT @tmp = @tmp + co + ', ' gathers the companies of every system named (the stand-in kept only the last row's)
            Sql("delete from {DLMAST} where SUBCD = 'ZTDP2'", "delete from {CDMAST} where SUBCD = 'ZTDP2'", "delete from {DPTXN} where BENACNUM = 'ZT00000000000002'",
                "delete from {COLIST} where CO in ('Z1', 'Z2')",
                "insert into {DLMAST} (SUBCD, NSE_ALIAS) values ('ZTDP2', 'ZTDP2')", "insert into {CDMAST} (SUBCD, CLIENTID) values ('ZTDP2', 'ZT00000000000002')",
                "insert into {COLIST} (CO, SYSTEM) values ('Z1', 'ZTDEP1'), ('Z2', 'ZTDEP2')",
                "insert into {DPTXN} (CO, BENACNUM, DATE, ISIN, TXNTYPE, QTY) values ('Z1', 'ZT00000000000002', '2025-05-02', 'INE000Z01010', 'CREDIT', 10), " +
                "('Z2', 'ZT00000000000002', '2025-05-02', 'INE000Z01010', 'CREDIT', 4)");

            // Asking for systems ZTDEP1 and ZTDEP2 must gather companies Z1 and Z2 alike. The
            // companies are sorted before comparing, so the order of the reply does not matter.
            var rows = JArray.Parse(Text(Post("genDpHoldingData", Body("\"ucc\":\"ZTDP2\",\"co\":\"ZTDEP1,ZTDEP2\""))));

            Assert.Equal(new[] { "Z1", "Z2" }, rows.Select(r => (string)r["co"]).OrderBy(c => c));
        }
    }

    /// <summary>HDFCBankAPIController as POST api/HDFCBankAPI/{prog} reaches it. No licence rows: over the route each operation
    /// is refused; behind the licence each runs as Get(prog) calls it after the check, on a client, its bank account and a
    /// broker account of the test's own.</summary>
    [Collection("database")]
    public class HdfcBankApiTests
    {
        /// <summary>
        /// Over the public Post, each operation is refused with 401 and a message containing
        /// licence, whatever the body.
        /// </summary>
        [Theory]
        [InlineData("eCMSAlert", "{\"GenericCorporateAlertRequest\":[]}")]
        [InlineData("eCollection", "{\"CustomerCode\":\"ZT\"}")]
        [InlineData("eCollectionGetEncrypted", "{\"CustomerCode\":\"ZT\"}")]
        [InlineData("eCollAxis", "{\"UTR\":\"ZTUTR9\"}")]
        [InlineData("odinFT", "{\"ClientId\":\"ZT\"}")]
        public void BankOperationWithoutLicenceIsRefused(string prog, string body)
        {
            // Post is given the same prog as the route, as Web API would pass it.
            var response = Controller(prog, body).Post(prog);

            Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
            Assert.Contains("licence", response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// The same request wiring as the TorriRel tests, but without routes, since the actions are
        /// called directly.
        /// </summary>
        static Connect_DotNet.HDFC.HDFCBankAPIController Controller(string prog, string body)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, "http://localhost/api/HDFCBankAPI/" + prog) { Content = new StringContent(body, Encoding.UTF8, "application/json") };
            request.SetConfiguration(new HttpConfiguration());
            return new Connect_DotNet.HDFC.HDFCBankAPIController { Request = request };
        }

        /// <summary>The operation's method as Get(prog) calls it behind the licence check; its answer as JSON.</summary>
        static JObject Behind(string prog, string method, string body)
        {
            // Runs CommonFunctions.createUXliveDrCr before every operation call.
            CommonFunctions.createUXliveDrCr();
            // getICICIeCollectionEncryptedFormat takes only the body; every other method takes the
            // body and the caller IP.
            var args = method == "getICICIeCollectionEncryptedFormat" ? new object[] { Newtonsoft.Json.JsonConvert.DeserializeObject(body) }
                : new object[] { Newtonsoft.Json.JsonConvert.DeserializeObject(body), "127.0.0.1" };
            var response = (HttpResponseMessage)typeof(Connect_DotNet.HDFC.HDFCBankAPIController).GetMethod(method, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(Controller(prog, body), args);
            return JObject.Parse(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>Client ZTHD1 paying from its account ZT5550001 into the broker's account ZTBRK0001 (virtual ZTVAC0001) of segment ZTHSEG.</summary>
        static void Accounts(string bankTxnId)
        {
            // Removes the receipt for the given bank transaction id, so each test starts with
            // none. The remaining statements rebuild client ZTHD1 (alias ZTHDUCC1), its account
            // ZT5550001, company ZH for segment ZTHSEG, and the broker account ZTBRK0001 with
            // virtual account ZTVAC0001.
            CommonFunctions.executeParameterized("delete from " + ssFunctions.GetDbTableName("LIVEDRCR") + " where BANK_TXNID = @id", new Dictionary<string, object> { { "@id", bankTxnId } });
            foreach (string sql in new[] { "delete from {DLMAST} where SUBCD = 'ZTHD1'", "delete from {BKMAST} where SUBCD = 'ZTHD1'", "delete from {MASTMSFILE} where ACNO = 'ZTBRK0001'",
                "delete from {COLIST} where CO = 'ZH'", "delete from {BCFILE} where SUBCD = 'ZTHD1'", "delete from {LEDGER} where SUBCD = 'ZTHD1'", "insert into {DLMAST} (SUBCD, NSE_ALIAS) values ('ZTHD1', 'ZTHDUCC1')",
                "insert into {BKMAST} (SUBCD, BANKCD, ACNO) values ('ZTHD1', 'ZTB1', 'ZT5550001')", "insert into {COLIST} (CO, SYSTEM) values ('ZH', 'ZTHSEG')",
                "insert into {MASTMSFILE} (TT, ACNO, VACNO, EXCHANGE) values ('ZTT', 'ZTBRK0001', 'ZTVAC0001', 'ZTHSEG')" })
                CommonFunctions.executeParameterized(Regex.Replace(sql, @"\{(\w+)\}", m => ssFunctions.GetDbTableName(m.Groups[1].Value)), new Dictionary<string, object>());
        }

        /// <summary>The LIVEDRCR row of the bank's transaction: co|segment|subcd|clientcode|acno|amount|lsuccess, and its apiRequest.</summary>
        static string[] Receipt(string bankTxnId, string gateway) => (ssConnApp.oApp.oDbEngine.getSingleFieldParameterized("select CO + '|' + SEGMENT + '|' + SUBCD + '|' + CLIENTCODE + '|' + ACNO + '|' + CAST(AMOUNT AS varchar) + '|' + CAST(LSUCCESS AS varchar) + '####' + APIREQUEST from " +
            ssFunctions.GetDbTableName("LIVEDRCR") + " where BANK_TXNID = @id and GATEWAY = @gateway", new Dictionary<string, object> { { "@id", bankTxnId }, { "@gateway", gateway } })).Split(new[] { "####" }, StringSplitOptions.None);

        [Fact]
        public void ECmsAlertOfACreditKeepsTheReceiptOnce()
        {
            Accounts("ZTURN1");
            string alert = "{\"GenericCorporateAlertRequest\":[{\"Alert Sequence No\":\"ZTSEQ1\",\"Remitter Account\":\"ZT5550001\",\"Remitter Bank\":\"ZT Bank\",\"Account number\":\"ZTBRK0001\"," +
                "\"Debit Credit\":\"Credit\",\"Amount\":\"1500\",\"Transaction Date\":\"2026-04-02\",\"User Reference Number\":\"ZTURN1\",\"Mnemonic Code\":\"NEFT\",\"Transaction Description\":\"Fund\"}]}";

            // Properties().Take(2) joins the first two members of the answer in reply order, here
            // the code 0 and the word Success.
            Assert.Equal("0 Success", string.Join(" ", Behind("eCMSAlert", "updateECMSAlert", alert).Properties().Take(2).Select(p => (string)p.Value)));
            string[] row = Receipt("ZTURN1", "HDFCeCMS");
            // The credit into ZTBRK0001 is traced to segment ZTHSEG and company ZH through
            // MASTMSFILE and COLIST, and to client ZTHD1 through the remitter account in BKMAST.
            // Amount 1500 is stored with two decimals and LSUCCESS 1.
            Assert.Equal("ZH|ZTHSEG|ZTHD1|ZTHDUCC1|ZT5550001|1500.00|1", row[0]);
            Assert.Contains("\"UCC\":\"ZTHDUCC1\"", row[1]);
            // Posting the same alert again still answers 0 Success, but the count below shows
            // there is no second row for ZTURN1.
            Assert.Equal("0 Success", string.Join(" ", Behind("eCMSAlert", "updateECMSAlert", alert).Properties().Take(2).Select(p => (string)p.Value)));
            Assert.Equal("1", ssConnApp.oApp.oDbEngine.GetSingleField("select CAST(COUNT(*) AS varchar) from " + ssFunctions.GetDbTableName("LIVEDRCR") + " where BANK_TXNID = 'ZTURN1'"));
        }

        [Fact]
        public void IciciECollectionKeepsTheReceipt()
        {
            Accounts("ZTUTR3");
            // utrn is the bank reference, creditAccNo the broker account and remitterAccNo the
            // client's account. The receipt lands on the same client and segment as in the other
            // bank tests.
            var answer = Behind("eCollection", "updateICICI_ECollection", "{\"utrn\":\"ZTUTR3\",\"remitterAccNo\":\"ZT5550001\",\"creditAccNo\":\"ZTBRK0001\",\"txnAmount\":\"900\",\"payMode\":\"N\",\"txnDate\":\"02/04/2026\"}");

            Assert.Equal("Accept 11", answer["status"] + " " + answer["statusCode"]);
            Assert.Equal("ZH|ZTHSEG|ZTHD1|ZTHDUCC1|ZT5550001|900.00|1", Receipt("ZTUTR3", "ICICIeColl")[0]);
        }

        // The body as ICICI's encrypted format: a random key RSA-encrypted with the PFX of INI [API] ICICIeColPFX (a test certificate of its own,
        // from the fixed key of OtherTests' pledge signer), the key and body AES-encrypted with it.
        [Fact]
        public void IciciECollectionGetEncryptedGivesTheBodyEncryptedForTheBank()
        {
            // A fresh temporary home directory holds the certificate and the INI, so the
            // controller reads the PFX path and password from there. cHomeDir is restored in
            // finally.
            string home = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "hdfc-icici-" + Guid.NewGuid().ToString("N"))).FullName, oldHome = garvaNor.ssApp.oApp.cHomeDir;
            // openssl makes a self-signed certificate from the pledge signer key, valid for two
            // days. It then packs the certificate and that key into a PKCS#12 file with password
            // test, using SHA1 and 3DES protection.
            foreach (string cmd in new[] { "req -x509 -key " + Path.GetFullPath("../../pledge-signer-key.pem") + " -subj /CN=TestIcici -days 2 -out cert.pem",
                "pkcs12 -export -in cert.pem -inkey " + Path.GetFullPath("../../pledge-signer-key.pem") + " -out icici.pfx -passout pass:test -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1" })
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("openssl", cmd) { WorkingDirectory = home, UseShellExecute = false }).WaitForExit();
            File.WriteAllText(Path.Combine(home, "shrdbms_web.ini"), "[API]\nICICIeColPFX=" + Path.Combine(home, "icici.pfx") + "\nICICIeColPFXPWD=test\n");
            garvaNor.ssApp.oApp.cHomeDir = home;
            JObject answer;
            try { answer = Behind("eCollectionGetEncrypted", "getICICIeCollectionEncryptedFormat", "{\"utrn\":\"ZTUTR4\",\"txnAmount\":\"900\"}"); }
            finally { garvaNor.ssApp.oApp.cHomeDir = oldHome; }

            // The answer's key is RSA-encrypted under PKCS#1 v1.5, so decrypting it with the PFX's
            // private key recovers the AES key bytes.
            byte[] key = ((System.Security.Cryptography.RSA)new System.Security.Cryptography.X509Certificates.X509Certificate2(Path.Combine(home, "icici.pfx"), "test").PrivateKey)
                .Decrypt(Convert.FromBase64String((string)answer["key"]), System.Security.Cryptography.RSAEncryptionPadding.Pkcs1);
            using (var aes = System.Security.Cryptography.Aes.Create())
            {
                byte[] data = Convert.FromBase64String((string)answer["encData"]);
                // The same bytes serve as both AES key and IV. The decrypted text starts with the
                // 16-character key itself, followed by the JSON body.
                string plain = Encoding.UTF8.GetString(aes.CreateDecryptor(key, key).TransformFinalBlock(data, 0, data.Length));
                Assert.Equal(Encoding.UTF8.GetString(key), plain.Substring(0, 16));
                Assert.Equal("ZTUTR4 900", JObject.Parse(plain.Substring(16))["utrn"] + " " + JObject.Parse(plain.Substring(16))["txnAmount"]);
            }
            // The answer also names the operation ECollection, next to key and encData.
            Assert.Equal("ECollection", (string)answer["operation"]);
        }

        [Fact]
        public void AxisECollectionKeepsTheReceiptOfItsVirtualAccount()
        {
            Accounts("ZTUTR2");
            // The credit names the virtual account ZTVAC0001, found through MASTMSFILE.VACNO, so
            // the receipt still lands on client ZTHD1 under ZTHSEG. An amount of 2500.50 keeps its
            // fraction.
            var answer = Behind("eCollAxis", "updateAxis_eColl", "{\"UTR\":\"ZTUTR2\",\"Bene_acc_no\":\"ZTVAC0001\",\"Sndr_acnt\":\"ZT5550001\",\"Txn_amnt\":\"2500.50\",\"Req_dt_time\":\"2026-04-02 10:00:00\",\"Pmode\":\"NEFT\"}");

            Assert.Equal("S Success", answer["Stts_flg"] + " " + answer["Message"]);
            Assert.Equal("ZH|ZTHSEG|ZTHD1|ZTHDUCC1|ZT5550001|2500.50|1", Receipt("ZTUTR2", "eCollAxis")[0]);
        }

        [Fact]
        public void OdinFundsTransferKeepsTheReceiptAndPostsItToTheBackOffice()
        {
            // Both bank references are cleared, because the second transfer below uses ZTBNK2.
            Accounts("ZTBNK1");
            Accounts("ZTBNK2");
            string rootUrl = ssConnApp.oApp.cRootUrl;
            ssConnApp.oApp.cRootUrl = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("BACKOFFICE_PORT") ?? "8098");  // GenerateEntry.ssnp: the back office's stand-in
            try
            {
                // A first transfer under TransactionRefNo ZTODIN1 is accepted and kept under bank
                // reference ZTBNK1.
                var answer = Behind("odinFT", "updateOdinFT", "{\"TransactionRefNo\":\"ZTODIN1\",\"FromAccNo\":\"ZT5550001\",\"ToAccNo\":\"ZTBRK0001\",\"BankRefNo\":\"ZTBNK1\",\"DateTime\":\"02/04/2026 10:00:00\",\"Amount\":\"1200\",\"TransactionType\":\"NEFT\"}");

                Assert.Equal("Accept Success", answer["resStatus"] + " " + answer["resMsg"]);
                answer = Behind("odinFT", "updateOdinFT", "{\"TransactionRefNo\":\"ZTODIN1\",\"FromAccNo\":\"ZT5550001\",\"ToAccNo\":\"ZTBRK0001\",\"BankRefNo\":\"ZTBNK2\",\"DateTime\":\"02/04/2026 10:00:00\",\"Amount\":\"1200\",\"TransactionType\":\"NEFT\"}");
                Assert.Equal("Reject Duplicate entry", answer["resStatus"] + " " + answer["resMsg"]); // the same transfer again under another bank reference
            }
            finally { ssConnApp.oApp.cRootUrl = rootUrl; }
            // Only the first transfer is kept, under ZTBNK1, with the usual client, account and
            // segment fields.
            Assert.Equal("ZH|ZTHSEG|ZTHD1|ZTHDUCC1|ZT5550001|1200.00|1", Receipt("ZTBNK1", "odinFT")[0]);
            // LACCOUNTS 1 on that row is what this test takes as the posting to the back office.
            Assert.Equal("1", ssConnApp.oApp.oDbEngine.GetSingleField("select CAST(LACCOUNTS AS varchar) from " + ssFunctions.GetDbTableName("LIVEDRCR") + " where BANK_TXNID = 'ZTBNK1'"));
        }
    }
}
