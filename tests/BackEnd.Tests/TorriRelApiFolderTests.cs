/*
 * Exercises the TorriRelAPI controllers and pages in-process, with no web host. Web API
 * controllers get a POST HttpRequestMessage that carries its own HttpConfiguration, and the .aspx
 * handlers get an HttpContext built over a worker request. Each test then calls either the public
 * action or, through reflection, a non-public method that does the work behind the licence check.
 * Setup rows go straight into the database through guarded inserts and deletes, with table names
 * resolved by ssFunctions.GetDbTableName. Tests that call other local services repoint the
 * process-wide ssConnApp.oApp.cRootUrl and restore it in finally. Outgoing WhatsApp messages are
 * checked through the lines added to SentFile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Web.Http;
using Connect_DotNet;
using Connect_DotNet.TorriRelAPI;
using garvaNor;
using Newtonsoft.Json;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// The API controllers of TorriRelAPI/ (MetaAPI: WhatsApp webhook, proxies and chatbot, IntegratedAPI,
    /// PaymentGatewayAPI) as Web API calls them, and its pages (GenericRestAPI, genQRCode, the API test
    /// form), against the SQL Server stand-in and the outside services' stand-ins.
    /// </summary>
    [Collection("database")]
    public class TorriRelApiFolderTests
    {
        /// <summary>
        /// Wires a controller for a direct call. The request is always a POST whatever action is
        /// invoked, and the body goes in as UTF-8 JSON. The URL's query string is what the action
        /// reads, which the webhook tests rely on. The same instance is returned, so a call can be
        /// chained onto it.
        /// </summary>
        static T Controller<T>(T controller, string url, string body = "") where T : ApiController
        {
            var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new StringContent(body, Encoding.UTF8, "application/json") };
            // Request.CreateResponse needs a configuration attached to the request. Without it the
            // actions could not build their replies outside a Web API host.
            request.SetConfiguration(new HttpConfiguration());
            controller.Request = request;
            return controller;
        }

        /// <summary>
        /// Reads the whole reply body synchronously through .Result, so each assertion sees the
        /// complete text.
        /// </summary>
        static string Text(HttpResponseMessage response) => response.Content.ReadAsStringAsync().Result;

        /// <summary>
        /// Through the public Get entry, the verification call comes back as a 401 with the licence
        /// message, and the challenge 42 is not echoed.
        /// </summary>
        [Fact]
        public void WhatsappWebhookIsRefusedWithoutLicence()
        {
            var meta = Controller(new MetaAPIController(), "http://127.0.0.1/api/MetaAPI/whatsappWebhook?hub.mode=subscribe&hub.verify_token=t&hub.challenge=42");

            HttpResponseMessage response = meta.Get("whatsappWebhook");

            Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
            Assert.StartsWith("You do not have licence", Text(response));
        }

        [Fact]
        public void WebhookSubscriptionEchoesTheChallengeOnlyForTheVerifyToken()
        {
            // The URL ends in hub.verify_token=, so the two controllers below differ only in the
            // token appended to it. The challenge value must come back unchanged.
            string url = "http://127.0.0.1/api/MetaAPI/whatsappWebhook?hub.mode=subscribe&hub.challenge=1158201444&hub.verify_token=";

            var good = Controller(new MetaAPIController(), url + "try-verify-token"); // the try data's token
            // whatsappWebhooksConnect is called directly, past the entry point that refused the
            // previous test. Its arguments are an empty first string, the caller IP and an empty
            // object.
            HttpResponseMessage echoed = good.whatsappWebhooksConnect("", "127.0.0.1", new { });
            var bad = Controller(new MetaAPIController(), url + "other-token");
            HttpResponseMessage refused = bad.whatsappWebhooksConnect("", "127.0.0.1", new { });

            Assert.Equal("1158201444", Text(echoed));
            // The echo is plain text rather than JSON, so the challenge reaches the caller without
            // surrounding quotes.
            Assert.Equal("text/plain", echoed.Content.Headers.ContentType.MediaType);
            Assert.Equal("Verify token mismatch!", Text(refused));
        }

        /// <summary>
        /// Builds a webhook payload as dynamic JSON: one entry, one change, one contact and one
        /// message from the given number, with the send time as a string of Unix seconds. The
        /// message argument is spliced in as raw JSON members, so callers pass the type and its
        /// object, such as a text body or an interactive list reply. For example, a time two days
        /// back gives a timestamp about 172800 below the current one.
        /// </summary>
        static dynamic InboundText(string waMsgId, DateTime sent, string from = "915550100100", string message = "\"type\":\"text\",\"text\":{\"body\":\"Hi\"}") => JsonConvert.DeserializeObject(
            "{\"entry\":[{\"changes\":[{\"value\":{\"contacts\":[{\"profile\":{\"name\":\"Test\"},\"wa_id\":\"" + from + "\"}]," +
            "\"messages\":[{\"from\":\"" + from + "\",\"id\":\"" + waMsgId + "\",\"timestamp\":\"" + new DateTimeOffset(sent).ToUnixTimeSeconds() +
            "\"," + message + "}]}}]}]}");

        [Fact]
        public void ChatbotIgnoresStaleAndRepeatedMessages()
        {
            // A fresh id per run keeps the row inserted below from matching rows left by earlier
            // runs.
            string waMsgId = "wamid.TEST" + Guid.NewGuid().ToString("N");
            var meta = Controller(new MetaAPIController(), "http://127.0.0.1/shrdbms/dotnet/api/MetaAPI/whatsappWebhook");
            // Recording this id in WhatsappResMessages beforehand makes the webhook's next
            // delivery of it a repeat.
            Exec("insert into " + ssFunctions.GetDbTableName("WhatsappResMessages") + " (fromno, wa_msgId) values ('915550100100', '" + waMsgId + "')");

            // Dated two days back, far past the 30-minute window the reply names, so the reply
            // reports the message as expired.
            string stale = Text(meta.whatsappApiWebhooksCall(InboundText("wamid.OLD", DateTime.Now.AddDays(-2))));
            // Sent now, but its id is already stored, so the reply reports the statuses as already
            // updated.
            string repeated = Text(meta.whatsappApiWebhooksCall(InboundText(waMsgId, DateTime.Now)));

            Assert.Contains("expired after 30 minutes", stale);
            Assert.Contains("Statuses already updated", repeated);
        }

        /// <summary>
        /// The file the WhatsApp send path appends one line to per message; SERVICES_DIR overrides
        /// the default folder. Lines are pipe-separated and hold the recipient and the message
        /// type, as the |number|type| fragments in the assertions show.
        /// </summary>
        static string SentFile => System.IO.Path.Combine(Environment.GetEnvironmentVariable("SERVICES_DIR") ?? "/tmp/backend-services", "whatsapp", "sent.txt");

        /// <summary>The back office's root (RootUrl) as the report server's stand-in answers it (nginx.conf passes /shrdbms/*.api on to it).</summary>
        static string ReportRoot => "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("REPORTSERVER_PORT") ?? "8112") + "/shrdbms";

        /// <summary>The test client (UCC TESTUCC01 of the report server's stand-in, mobile 5550100199) sends a message; the lines WhatsApp was sent.</summary>
        static string[] ChatAsTestClient(string waMsgId, string message = "\"type\":\"text\",\"text\":{\"body\":\"Hi\"}")
        {
            // Both inserts are guarded by not exists, so the client and its mail row are made once
            // and reused by every chatbot test. MAILMAST.ID is C followed by the SUBCD, as for the
            // other clients these tests set up. Its mobile number lacks the leading 91 that the
            // inbound sender carries.
            Exec("insert into " + ssFunctions.GetDbTableName("DLMAST") + " (subcd, nse_alias, descr, birth_date) select 'TESTWA01', 'TESTUCC01', 'Test Client', '1980-05-15' where not exists (select 1 from " + ssFunctions.GetDbTableName("DLMAST") + " where subcd = 'TESTWA01')");
            Exec("insert into " + ssFunctions.GetDbTableName("MAILMAST") + " (id, mobileno) select 'CTESTWA01', '5550100199' where not exists (select 1 from " + ssFunctions.GetDbTableName("MAILMAST") + " where id = 'CTESTWA01')");
            // The old root is saved before the call and restored in finally, so a failing webhook
            // call cannot leave the process pointed at the report server.
            string rootUrl = ssConnApp.oApp.cRootUrl;
            var meta = Controller(new MetaAPIController(), "http://127.0.0.1/shrdbms/dotnet/api/MetaAPI/whatsappWebhook");
            ssConnApp.oApp.cRootUrl = ReportRoot;
            // Counting the existing lines first lets the method return only the lines this message
            // caused; a missing file counts as zero lines.
            int before = System.IO.File.Exists(SentFile) ? System.IO.File.ReadAllLines(SentFile).Length : 0;
            // The sender 915550100199 must be matched to MAILMAST's 5550100199 for the client to
            // be found.
            try { meta.whatsappApiWebhooksCall(InboundText(waMsgId, DateTime.Now, "915550100199", message)); }
            finally { ssConnApp.oApp.cRootUrl = rootUrl; }
            return System.IO.File.ReadAllLines(SentFile).Skip(before).ToArray();
        }

        /// <summary>
        /// Reads one column of the WhatsappResMessages row for a message id, passing the id as a
        /// parameter; Trim removes any padding before the comparison.
        /// </summary>
        static string WhatsappResMessage(string column, string waMsgId) => garvaNor.ssApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("WhatsappResMessages"),
            column, "wa_msgId = @id", new Dictionary<string, object> { { "@id", waMsgId } }).Trim();

        /// <summary>
        /// The webhook must resolve the sender to client TESTWA01 and store that code as sscode on
        /// the message's row. It must also answer with an interactive message, one of whose entries
        /// reads Trade Reports.
        /// </summary>
        [Fact]
        public void ChatbotFindsTheClientByMobileAndSendsTheMainMenu()
        {
            string waMsgId = "wamid.TEST" + Guid.NewGuid().ToString("N");

            string[] sent = ChatAsTestClient(waMsgId);

            Assert.Equal("TESTWA01", WhatsappResMessage("sscode", waMsgId));
            Assert.Contains(sent, line => line.Contains("|915550100199|interactive|") && line.Contains("Trade Reports"));
        }

        [Fact]
        public void ChatbotMenuChoiceSendsItsReportAsDocument()
        {
            string waMsgId = "wamid.TEST" + Guid.NewGuid().ToString("N");

            // A list_reply whose id is SummaryStatement stands for a pick from the main menu. It
            // must produce a document message, store the pick as the row's action, and fetch the
            // report from getReport.api under the swapped root.
            string[] sent = ChatAsTestClient(waMsgId, "\"type\":\"interactive\",\"interactive\":{\"type\":\"list_reply\",\"list_reply\":{\"id\":\"SummaryStatement\",\"title\":\"Summary Statement\"}}");

            Assert.Contains(sent, line => line.Contains("|915550100199|document|") && line.Contains("Summary Statement"));
            Assert.Equal("Summary Statement", WhatsappResMessage("action", waMsgId));
            // The newest SSReportAPI log row whose URL ends in getReport.api shows that the report
            // was asked of ReportRoot rather than the usual root.
            Assert.Equal(ReportRoot + "/getReport.api", garvaNor.ssApp.oApp.oDbEngine.GetSingleField("SELECT TOP 1 ApiUrl FROM " + ssFunctions.GetDbTableName("APICALLSLOG") +
                " WHERE ApiName = 'SSReportAPI' AND ApiUrl LIKE '%getReport.api' ORDER BY HitTime DESC").Trim());
        }

        /// <summary>
        /// The first message leaves the client at the main menu. A typed date that follows is not
        /// an answer to any custom-date prompt, so the chatbot replies that it cannot identify the
        /// request.
        /// </summary>
        [Fact]
        public void ChatbotAnswersATypedDateWithoutACustomDateMenu()
        {
            ChatAsTestClient("wamid.TEST" + Guid.NewGuid().ToString("N"));
            string[] sent = ChatAsTestClient("wamid.TEST" + Guid.NewGuid().ToString("N"), "\"type\":\"text\",\"text\":{\"body\":\"01/04/2026\"}");

            Assert.Contains(sent, line => line.Contains("unable to identify your request"));
        }

        [Fact]
        public void ChatbotStatusOfAnUnknownMessageIsOnlySaved()
        {
            var meta = Controller(new MetaAPIController(), "http://127.0.0.1/shrdbms/dotnet/api/MetaAPI/whatsappWebhook");
            // A read status for a message id that no stored row has. The webhook still answers 200
            // and only saves the status.
            dynamic status = JsonConvert.DeserializeObject("{\"entry\":[{\"changes\":[{\"value\":{\"statuses\":[{\"id\":\"wamid.NOSUCH\",\"status\":\"read\",\"timestamp\":\"1\",\"recipient_id\":\"915550100100\"}]}}]}]}");

            HttpResponseMessage response = meta.whatsappApiWebhooksCall(status);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Contains("Statuses saved successfully", Text(response));
        }

        [Fact]
        public void RupeeseedBrokerageNeedsTheUcc()
        {
            // The body has Exchange and Instrument but no UCC_Code. The failure is reported inside
            // the JSON, with status Error and the exact wording checked below.
            var api = Controller(new IntegratedAPIController(), "http://127.0.0.1/api/IntegratedAPI/rupeeseedBrokerage", "{\"Exchange\":\"NSE\",\"Instrument\":\"EQUITY\"}");

            HttpResponseMessage response = api.Get("rupeeseedBrokerage");

            dynamic json = JsonConvert.DeserializeObject(Text(response));
            Assert.Equal("Error", (string)json.status);
            Assert.Equal("UCC_Code is a mandatory parameter. Please make sure to pass it", (string)json.responseData);
        }

        /// <summary>
        /// Runs raw T-SQL on the application's own open connection; here it writes and clears setup
        /// rows only.
        /// </summary>
        static void Exec(string sql) => new System.Data.SqlClient.SqlCommand(sql, garvaNor.ssApp.oApp.oDbEngine.oConnection).ExecuteNonQuery();

        [Fact]
        public void RupeeseedBrokerageAddsTheClientsBrokerageAndTheStatutoryCharges()
        {
            // Seeds client TESTBRK1, an NSE company row if none exists, and exactly one CLBRKG
            // rate row. The delete before the insert keeps reruns from stacking rate rows.
            Exec("insert into " + ssFunctions.GetDbTableName("DLMAST") + " (subcd, nse_alias) select 'TESTBRK1', 'TESTBRK1' where not exists (select 1 from " + ssFunctions.GetDbTableName("DLMAST") + " where subcd = 'TESTBRK1')");
            Exec("insert into " + ssFunctions.GetDbTableName("COLIST") + " (co, system) select 'TN', 'NSE' where not exists (select 1 from " + ssFunctions.GetDbTableName("COLIST") + " where system = 'NSE')");
            Exec("delete from " + ssFunctions.GetDbTableName("CLBRKG") + " where subcd = 'TESTBRK1'");
            Exec("insert into " + ssFunctions.GetDbTableName("CLBRKG") + " (subcd, co, effectdate, delcmbrkg, sqcmbrkg, futbrkg, optbrkg) values ('TESTBRK1', '', '2020-04-01', 0.3, 0.03, 0.03, 50)");
            // An MIS sell worth 200000 on NSE equity. The expected brokerage 60 equals 200000 ×
            // 0.03 / 100, using the seeded row's sqcmbrkg rate. The expected Total_Value 199871.95
            // equals 200000 less the 128.05 of Total_Charges.
            var api = Controller(new IntegratedAPIController(), "http://127.0.0.1/api/IntegratedAPI/rupeeseedBrokerage",
                "{\"UCC_Code\":\"TESTBRK1\",\"Exchange\":\"NSE\",\"Instrument\":\"EQUITY\",\"Order_Value\":\"200000\",\"Lot_Size\":\"0\",\"Product\":\"MIS\",\"Series\":\"EQ\",\"Transaction_Type\":\"S\"}");

            dynamic json = JsonConvert.DeserializeObject(Text(api.Get("rupeeseedBrokerage")));

            Assert.Equal("Success", (string)json.status);
            Assert.Equal(60m, (decimal)json.responseData.Brokerage);
            Assert.Equal(50m, (decimal)json.responseData.STT);
            Assert.Equal(128.05m, (decimal)json.responseData.Total_Charges);
            Assert.Equal(199871.95m, (decimal)json.responseData.Total_Value);
        }

        /// <summary>
        /// Calls the report class directly against ReportRoot, then sends its output as a document
        /// message. The unknown UCC shows the failure path: success stays false and the message
        /// names the UCC.
        /// </summary>
        [Fact]
        public void ChatbotReportComesFromTheReportServerAsPdfAndUploadsToWhatsapp()
        {
            // Both GetReport calls run while the root points at the report server, and the root is
            // put back even if one of them throws.
            string rootUrl = ssConnApp.oApp.cRootUrl;
            ssConnApp.oApp.cRootUrl = ReportRoot;
            var report = new ShareProReportAPI { report = "ledger", ucc = "TRYUCC01", datefrom = "01/04/2026", dateto = "31/03/2027" };
            var unknown = new ShareProReportAPI { report = "ledger", ucc = "NOSUCHUCC" };
            try { report.GetReport(); unknown.GetReport(); }
            finally { ssConnApp.oApp.cRootUrl = rootUrl; }
            var msg = new WhatsappMessage { type = "document", to = "915550100100" };
            // filedata is Base64, as the %PDF check below shows by decoding it. It is passed to
            // the message unchanged, together with the report's file name.
            msg.media.filecontent = report.filedata;
            msg.media.filename = report.filename;

            string reply = msg.SendMessage();

            Assert.True(report.success);
            Assert.StartsWith("%PDF", Encoding.ASCII.GetString(Convert.FromBase64String(report.filedata), 0, 4));
            Assert.False(unknown.success);
            Assert.Equal("No client found with UCC NOSUCHUCC", unknown.message);
            // The send's reply text is the assertion message, so a failed upload shows what came
            // back.
            Assert.True(msg.resultStatus == HttpStatusCode.OK, reply);
            // The request JSON must refer to the document by a numeric media id, so the file was
            // uploaded before the message was sent.
            Assert.Matches("\"document\":\\s*\\{\\s*\"id\": \"[0-9]+\"", msg.reqJsonString);
        }

        [Fact]
        public void OdinWithdrawalFromAnUnregisteredIpIsRefused()
        {
            // No MS_HttpContext property is attached here, unlike in FromRegisteredIp, so the
            // caller is treated as an unregistered IP and refused with 401.
            var api = Controller(new IntegratedAPIController(), "http://127.0.0.1/api/IntegratedAPI/odinFW", "{\"Amount\":\"10\"}");

            HttpResponseMessage response = api.Get("odinFW");

            Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
            Assert.Contains("This ip not registered with us!", Text(response));
        }

        [Fact]
        public void OdinPayInWithoutDataIsRefused()
        {
            // The request has no content, so the pay-in is refused with 401 and the message that
            // no data was provided.
            var api = Controller(new PaymentGatewayAPIController(), "http://127.0.0.1/api/PaymentGatewayAPI/odinFT/RAZOR");

            HttpResponseMessage response = api.Get("odinFT", "RAZOR");

            Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
            Assert.Contains("Data is not provided!", Text(response));
        }

        [Fact]
        public void QrCodePageWritesThePngAsBase64()
        {
            var output = new System.IO.StringWriter();
            // A bare HttpContext over an HttpRequest, with an HttpResponse writing into a
            // StringWriter. getBase64=1 has the page write the image as Base64 text, so the whole
            // output decodes to bytes.
            var context = new System.Web.HttpContext(new System.Web.HttpRequest("genQRCode.aspx", "http://127.0.0.1/TorriRelAPI/genQRCode.aspx", "data=TorriRel&getBase64=1"),
                new System.Web.HttpResponse(output));

            new genQRCode().ProcessRequest(context);

            byte[] png = Convert.FromBase64String(output.ToString());
            // Every PNG file starts with the byte 0x89 followed by the ASCII letters PNG.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, new[] { png[0], png[1], png[2], png[3] });
        }

        /// <summary>
        /// A worker request that carries a POST body, which plain SimpleWorkerRequest does not. It
        /// overrides the verb, the preloaded entity body and its Content-Length, so the page reads
        /// the JSON as its input stream. The virtual root is / and the physical root is /tmp.
        /// </summary>
        class PostRequest : System.Web.Hosting.SimpleWorkerRequest
        {
            readonly byte[] body;
            public PostRequest(string page, string query, string body, System.IO.TextWriter output) : base("/", "/tmp", page, query, output) { this.body = Encoding.UTF8.GetBytes(body); }
            public override string GetHttpVerbName() => "POST";
            public override byte[] GetPreloadedEntityBody() => body;
            public override bool IsEntireEntityBodyIsPreloaded() => true;
            /// <summary>
            /// Only Content-Length is answered from the body; every other known header falls back
            /// to the base class.
            /// </summary>
            public override string GetKnownRequestHeader(int index) => index == HeaderContentLength ? body.Length.ToString() : base.GetKnownRequestHeader(index);
        }

        static dynamic GenericRestApi(string query, object body)
        {
            var output = new System.IO.StringWriter();
            var context = new System.Web.HttpContext(new PostRequest("TorriRelAPI/GenericRestAPI.aspx", query, JsonConvert.SerializeObject(body), output));
            // Response.End stops a page by raising ThreadAbortException. ResetAbort cancels the
            // abort so that the test thread can go on to read the output.
            try { new GenericRestAPI().ProcessRequest(context); } catch (System.Threading.ThreadAbortException) { System.Threading.Thread.ResetAbort(); }
            // Flushing moves buffered output into the StringWriter before it is parsed.
            context.Response.Flush();
            return JsonConvert.DeserializeObject(output.ToString());
        }

        /// <summary>
        /// For each of the three named APIs, the reply must decrypt with AES, taking the key's
        /// UTF-8 bytes as the key and its first 16 characters as the IV. Aes defaults to CBC with
        /// PKCS7 padding, so that combination is what gets checked. Without an API parameter, the
        /// page returns success 0 and an error listing the query parameters it accepts.
        /// </summary>
        [Fact]
        public void GenericRestApiEncryptsThePasswordWithTheKeyForTheApiNamed()
        {
            // 32 ASCII characters, so a 256-bit AES key; its first 16 characters also serve as the
            // IV below.
            const string key = "0123456789abcdef0123456789abcdef";
            foreach (string api in new[] { "NSEWeeklyUploadAPI", "BSEWeeklyUploadAPI", "NSEExtranetDownloadAPI" })
            {
                dynamic reply = GenericRestApi("getEncryptedPassword=1&API=" + api, new { password = "Secret@123", key });
                using (var aes = System.Security.Cryptography.Aes.Create())
                {
                    byte[] cipher = Convert.FromBase64String((string)reply.encryptedPassword);
                    var decryptor = aes.CreateDecryptor(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(key.Substring(0, 16)));
                    Assert.Equal("Secret@123", Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length)));
                }
            }
            dynamic unnamed = GenericRestApi("getEncryptedPassword=1", new { password = "Secret@123", key });
            Assert.Equal(0, (int)unnamed.success);
            Assert.StartsWith("Please provide one of this query string parameter", (string)unnamed.errorMsg);
        }

        [Fact]
        public void GenericRestApiBseUccChecksumIsTheDataHashUnderTheExchangesKey()
        {
            // Loads the RSA key pair from the PEM file in the service data folder and gives the
            // page only the public half, PEM-encoded.
            var keys = (Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair)new Org.BouncyCastle.OpenSsl.PemReader(new System.IO.StreamReader(
                System.IO.Path.Combine(AppContext.BaseDirectory, "../../../../stubs/Services/data/ucc-bse-private.pem"))).ReadObject();
            var publicKey = new System.IO.StringWriter();
            new Org.BouncyCastle.OpenSsl.PemWriter(publicKey).WriteObject(keys.Public);

            // fromBase64encoded 0 marks the data as plain JSON text; the checksum comes back
            // Base64-encoded.
            dynamic reply = GenericRestApi("getChecksumBSEUCCService=1", new { data = "{\"ClientCode\":\"T1\"}", key = publicKey.ToString(), fromBase64encoded = "0" });

            var rsa = new Org.BouncyCastle.Crypto.Encodings.Pkcs1Encoding(new Org.BouncyCastle.Crypto.Engines.RsaEngine());
            // Init(false, ...) sets the engine to decrypt, here with the private key. So the
            // recovered block must be the SHA-256 of the data, under PKCS#1 v1.5 padding.
            rsa.Init(false, keys.Private);
            byte[] checksum = Convert.FromBase64String((string)reply.encodedData);
            Assert.Equal(System.Security.Cryptography.SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("{\"ClientCode\":\"T1\"}")), rsa.ProcessBlock(checksum, 0, checksum.Length));
        }

        [Fact]
        public void GenericRestApiSignsARupeeSeedFundsTransferWithHmacSha256()
        {
            string ft = "{\"clientId\":\"TRYUCC01\",\"amount\":\"100\",\"transRefNo\":\"FT1\"}";

            // The data is sent Base64-encoded and flagged with fromBase64encoded 1. The signature
            // must therefore be computed over the decoded JSON, not over the Base64 text.
            dynamic reply = GenericRestApi("getRupeeSeedWSFtUpdateSignature=1", new { data = Convert.ToBase64String(Encoding.UTF8.GetBytes(ft)), key = "rs-try-secret", fromBase64encoded = "1" });

            using (var hmac = new System.Security.Cryptography.HMACSHA256(Encoding.UTF8.GetBytes("rs-try-secret")))
                Assert.Equal(Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(ft))), (string)reply.encodedData);
        }

        [Fact]
        public void GenericRestApiEncryptsAndDecryptsForMcxUccAndCvlKra()
        {
            // Each flag encrypts when set to 1 and decrypts when set to 0, under the same key. The
            // round trip must give back the original object, and the ciphertext must not contain
            // the PAN in clear.
            foreach (var (flag, key) in new[] { ("encodeDecodeMcxUCC", "9Wdanh6VjVvluFdCzNAV9B3Qb6GCC21t"), ("encrDecrCVLKRA", "MDEyMzQ1Njc4OWFiY2RlZjAxMjM0NTY3ODlhYmNkZWY=") })
            {
                dynamic encrypted = GenericRestApi(flag + "=1", new { data = new { pan = "ABCDE1234F" }, key });
                // The encrypted responseData string is fed back unchanged as the data to decrypt.
                dynamic decrypted = GenericRestApi(flag + "=0", new { data = (string)encrypted.responseData, key });

                Assert.DoesNotContain("ABCDE1234F", (string)encrypted.responseData);
                Assert.Equal("ABCDE1234F", (string)decrypted.responseData.pan);
            }
        }

        static T FromRegisteredIp<T>(T controller) where T : ApiController
        {
            controller.Request.Properties["MS_HttpContext"] = new System.Web.HttpContextWrapper(new System.Web.HttpContext(new PostRequest("api", "", "", new System.IO.StringWriter())));
            return controller;
        }

        /// <summary>
        /// With the IP accepted, both operations get one step further and stop at the licence
        /// check. The licence reply is a JSON string, hence the leading quote in the expected text.
        /// </summary>
        [Fact]
        public void OdinWithdrawalAndPayInFromTheRegisteredIpStopAtTheLicence()
        {
            string body = "{\"FromAccNo\":\"50100012345678\",\"Amount\":\"10\"}";

            HttpResponseMessage withdrawal = FromRegisteredIp(Controller(new IntegratedAPIController(), "http://127.0.0.1/api/IntegratedAPI/odinFW", body)).Get("odinFW");
            HttpResponseMessage payIn = FromRegisteredIp(Controller(new PaymentGatewayAPIController(), "http://127.0.0.1/api/PaymentGatewayAPI/odinFT/RAZOR", body)).Get("odinFT", "RAZOR");

            Assert.StartsWith("\"You do not have licence", Text(withdrawal));
            Assert.StartsWith("\"You do not have licence", Text(payIn));
        }

        /// <summary>
        /// Calls a non-public controller method by name through reflection, running the work that
        /// Get does after its licence check, and parses the reply as JSON. A wrong name makes
        /// GetMethod return null, and the Invoke then throws NullReferenceException.
        /// </summary>
        static dynamic Behind(ApiController controller, string method, params object[] args) => JsonConvert.DeserializeObject(Text((HttpResponseMessage)controller.GetType()
            .GetMethod(method, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(controller, args)));

        [Fact]
        public void OdinWithdrawalIsBookedAndCancelledAndPayInBookedBehindTheLicence()
        {
            // Seeds client TESTOD01 with bank account 5550100111, which must equal FromAccNo
            // below, and company 01 set to NSE. The update also covers an existing 01 row whose
            // system is empty.
            Exec("insert into " + ssFunctions.GetDbTableName("DLMAST") + " (subcd, nse_alias) select 'TESTOD01', 'TESTOD01' where not exists (select 1 from " + ssFunctions.GetDbTableName("DLMAST") + " where subcd = 'TESTOD01')");
            Exec("insert into " + ssFunctions.GetDbTableName("BKMAST") + " (subcd, bankcd, acno) select 'TESTOD01', 'TB', '5550100111' where not exists (select 1 from " + ssFunctions.GetDbTableName("BKMAST") + " where subcd = 'TESTOD01')");
            Exec("insert into " + ssFunctions.GetDbTableName("COLIST") + " (co, system) select '01', 'NSE' where not exists (select 1 from " + ssFunctions.GetDbTableName("COLIST") + " where co = '01')");
            Exec("update " + ssFunctions.GetDbTableName("COLIST") + " set system = 'NSE' where co = '01' and system = ''");
            // Clearing the client's withdrawal requests first leaves only this run's row under its
            // transaction number.
            Exec("delete from " + ssFunctions.GetDbTableName("CHQREQUEST") + " where subcd = 'TESTOD01'");
            // T followed by 12 hex characters. It is used as both TransactionRefNo and BankRefNo,
            // so the CHQREQUEST and LIVEDRCR lookups below find this run's rows.
            string txn = "T" + Guid.NewGuid().ToString("N").Substring(0, 12);
            dynamic request = JsonConvert.DeserializeObject("{\"ClientId\":\"TESTOD01\",\"DateTime\":\"18/12/2026 10:00:00\",\"Amount\":\"500\",\"FromAccNo\":\"5550100111\",\"TransactionRefNo\":\"" + txn + "\",\"BankRefNo\":\"" + txn + "\"}");
            var withdrawal = Controller(new IntegratedAPIController(), "http://127.0.0.1/api/IntegratedAPI/odinFW");

            dynamic requested = Behind(withdrawal, "updateOdinFW", request, "127.0.0.1");
            // The same request object is reused. Adding RequestType FWCancel turns the second call
            // into a cancellation of the withdrawal just booked, and the pay-in then receives the
            // object with that field still set.
            request.RequestType = "FWCancel";
            dynamic cancelled = Behind(withdrawal, "updateOdinFW", request, "127.0.0.1");
            dynamic paidIn = Behind(Controller(new PaymentGatewayAPIController(), "http://127.0.0.1/api/PaymentGatewayAPI/odinFT/RAZOR"), "updateOdinFT", request, "127.0.0.1", "RAZOR");

            Assert.Equal("Success", (string)requested.resMsg);
            Assert.Equal("Fund Withdrawal Cancellation Success", (string)cancelled.resMsg);
            // The cancelled withdrawal stays in CHQREQUEST, with its action set to Rejected.
            Assert.Equal("Rejected", garvaNor.ssApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("CHQREQUEST"), "action", "transactionRefNo = @txn",
                new Dictionary<string, object> { { "@txn", txn } }).Trim());
            Assert.Equal("Success", (string)paidIn.resMsg);
            // The pay-in books a LIVEDRCR row of 500 under the same transaction number, found here
            // by bank_txnid.
            Assert.Equal(500m, Convert.ToDecimal(garvaNor.ssApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("LIVEDRCR"), "amount", "bank_txnid = @txn",
                new Dictionary<string, object> { { "@txn", txn } })));
        }

        [Fact]
        public void NsdlEpiResponseIsDecryptedWithTheCompanysKeyAndSavedByTheBackOffice()
        {
            // Stores the Base64 AES key under NSDL_EP_API_ASEKEY_TS, whose TS suffix matches the
            // route segment NSDLEPI/TS. The body below is encrypted with the same key.
            const string key = "MDEyMzQ1Njc4OWFiY2RlZjAxMjM0NTY3ODlhYmNkZWY=";
            Assert.True(ssFunctions.SetKeyData("NSDL_EP_API_ASEKEY_TS", key));
            string body = JsonConvert.SerializeObject(new { epiresponse = NsdlEpiCrypto.Encrypt("{\"reqId\":\"EPITEST1\",\"status\":\"SUCCESS\"}", key), signature = "" });
            string rootUrl = ssConnApp.oApp.cRootUrl;
            // The final reply depends on the back-office service on BACKOFFICE_PORT, so the root
            // points there only for the call and is restored in finally.
            ssConnApp.oApp.cRootUrl = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("BACKOFFICE_PORT") ?? "8098");
            dynamic reply;
            try { reply = JsonConvert.DeserializeObject(Text(Controller(new IntegratedAPIController(), "http://127.0.0.1/api/IntegratedAPI/NSDLEPI/TS", body).Post("NSDLEPI", "TS"))); }
            finally { ssConnApp.oApp.cRootUrl = rootUrl; }

            Assert.Equal(1, (int)reply.ResStatus);
            Assert.Equal("Data updated successfully in SharePro", (string)reply.ResponseData);
        }

        [Fact]
        public void NsdlCmaAndCvlKraCallbacksAreLogged()
        {
            // Pairs each callback route with the ApiName that its APICALLSLOG row is written
            // under.
            foreach (var (prog, api) in new[] { ("NSDLCMA", "NSDLCMARES"), ("CVLKRA", "NSDLCVLKRARES") })
            {
                // A GUID in the body marks this call's log row; the query below finds the row by
                // searching RequestHeader for the GUID with LIKE.
                string marker = Guid.NewGuid().ToString("N");

                HttpResponseMessage response = Controller(new IntegratedAPIController(), "http://127.0.0.1/api/IntegratedAPI/" + prog, "{\"ref\":\"" + marker + "\"}").Post(prog);

                Assert.Equal("\"Data saved successfully\"", Text(response));
                Assert.Equal("Data saved successfully", garvaNor.ssApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("APICALLSLOG"), "ResponseData",
                    "ApiName = @api and RequestHeader like @marker", new Dictionary<string, object> { { "@api", api }, { "@marker", "%" + marker + "%" } }).Trim());
            }
        }

        [Fact]
        public void WhatsappProxiesSendTheMessageThroughGraph()
        {
            var meta = Controller(new MetaAPIController(), "http://127.0.0.1/api/MetaAPI/whatsappProxy");
            // The simple proxy takes text as a plain string. The complete proxy takes a body
            // already in the WhatsApp message shape, with messaging_product and a text object.
            dynamic simple = JsonConvert.DeserializeObject("{\"to\":\"915550100100\",\"type\":\"text\",\"text\":\"Proxy test\"}");
            dynamic complete = JsonConvert.DeserializeObject("{\"messaging_product\":\"whatsapp\",\"to\":\"915550100100\",\"type\":\"text\",\"text\":{\"body\":\"Complete proxy test\"}}");

            // whatsappProxyConnect is non-public, so it is reached by reflection with the caller
            // IP and the simple body.
            var proxied = (HttpResponseMessage)typeof(MetaAPIController).GetMethod("whatsappProxyConnect", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(meta, new object[] { "127.0.0.1", simple });
            HttpResponseMessage completed = meta.whatsappProxyCompleteConnect("127.0.0.1", complete);

            Assert.Contains("wamid.", Text(proxied));
            Assert.Contains("wamid.", Text(completed));
            // Only the complete proxy's text is looked for in SentFile; the simple message is
            // checked through its reply alone.
            Assert.Contains(System.IO.File.ReadAllLines(SentFile), line => line.Contains("|915550100100|text|") && line.Contains("Complete proxy test"));
        }

        [Fact]
        public void ApiTestFormPostsTheSampleOfTheChosenMethodAndShowsTheReply()
        {
            // The page is created without the ASP.NET page lifecycle, so its control fields stay
            // null. Each field is filled by reflection with a fresh control of the type the
            // handlers use.
            var page = new WebForm1();
            var controls = new Dictionary<string, object> { { "ddlAPIList", new System.Web.UI.WebControls.DropDownList() }, { "txtJson", new System.Web.UI.WebControls.TextBox() }, { "txtOtherAPI", new System.Web.UI.WebControls.TextBox() },
                { "lblFullURL", new System.Web.UI.WebControls.Label() }, { "divResult", new System.Web.UI.HtmlControls.HtmlGenericControl("div") },
                { "pResult", new System.Web.UI.HtmlControls.HtmlGenericControl("p") }, { "DemoDesignModalHeading", new System.Web.UI.HtmlControls.HtmlGenericControl("h4") },
                { "DemoDesignModalbody", new System.Web.UI.HtmlControls.HtmlGenericControl("div") } };
            foreach (var c in controls) typeof(WebForm1).GetField(c.Key, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(page, c.Value);
            var list = (System.Web.UI.WebControls.DropDownList)controls["ddlAPIList"];
            list.Items.Add("ClientPANCheck");
            list.Items.Add("ClientUCCCheck");
            // Items are added by text alone, so each item's value equals its text, and selecting
            // by value picks ClientUCCCheck.
            list.SelectedValue = "ClientUCCCheck";
            ((System.Web.UI.WebControls.Label)controls["lblFullURL"]).Text = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("ODIN_PORT") ?? "8103") + "/ws/FtUpdate";

            // The selection handler fills txtJson with the chosen method's sample body. The post
            // handler sends that body to the URL in lblFullURL, here the local service on
            // ODIN_PORT, and writes the reply into pResult and the modal body.
            foreach (string handler in new[] { "ddlAPIList_SelectedIndexChanged", "btnPost_Click" })
                typeof(WebForm1).GetMethod(handler, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(page, new object[] { list, EventArgs.Empty });

            // The ClientUCCCheck sample carries a ucc member. The service rejects the sample's
            // key, so the page shows an Unauthorized result and the invalid apikey text.
            Assert.Contains("\"ucc\": \"34400\"", ((System.Web.UI.WebControls.TextBox)controls["txtJson"]).Text);
            Assert.StartsWith("Unauthorized :", ((System.Web.UI.HtmlControls.HtmlGenericControl)controls["pResult"]).InnerHtml);
            Assert.Contains("Invalid apikey", ((System.Web.UI.HtmlControls.HtmlGenericControl)controls["DemoDesignModalbody"]).InnerHtml);
        }
    }
}
