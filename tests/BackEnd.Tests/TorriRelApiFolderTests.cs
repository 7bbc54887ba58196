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
    /// The API controllers of TorriRelAPI/ (MetaAPI: WhatsApp webhook and chatbot, IntegratedAPI,
    /// PaymentGatewayAPI) as Web API calls them, against the SQL Server stand-in; none of these
    /// paths reaches an outside service.
    /// </summary>
    [Collection("database")]
    public class TorriRelApiFolderTests
    {
        static T Controller<T>(T controller, string url, string body = "") where T : ApiController
        {
            var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new StringContent(body, Encoding.UTF8, "application/json") };
            request.SetConfiguration(new HttpConfiguration());
            controller.Request = request;
            return controller;
        }

        static string Text(HttpResponseMessage response) => response.Content.ReadAsStringAsync().Result;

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
            Assert.True(ssFunctions.SetKeyData("WHATSAPP_CALLBACK_VERIFICATION_TOKEN", "test-verify-token"));
            string url = "http://127.0.0.1/api/MetaAPI/whatsappWebhook?hub.mode=subscribe&hub.challenge=1158201444&hub.verify_token=";

            var good = Controller(new MetaAPIController(), url + "test-verify-token");
            HttpResponseMessage echoed = good.whatsappWebhooksConnect("", "127.0.0.1", new { });
            var bad = Controller(new MetaAPIController(), url + "other-token");
            HttpResponseMessage refused = bad.whatsappWebhooksConnect("", "127.0.0.1", new { });

            Assert.Equal("1158201444", Text(echoed));
            Assert.Equal("text/plain", echoed.Content.Headers.ContentType.MediaType);
            Assert.Equal("Verify token mismatch!", Text(refused));
        }

        static dynamic InboundText(string waMsgId, DateTime sent, string from = "915550100100") => JsonConvert.DeserializeObject(
            "{\"entry\":[{\"changes\":[{\"value\":{\"contacts\":[{\"profile\":{\"name\":\"Test\"},\"wa_id\":\"" + from + "\"}]," +
            "\"messages\":[{\"from\":\"" + from + "\",\"id\":\"" + waMsgId + "\",\"timestamp\":\"" + new DateTimeOffset(sent).ToUnixTimeSeconds() +
            "\",\"type\":\"text\",\"text\":{\"body\":\"Hi\"}}]}}]}]}");

        [Fact]
        public void ChatbotIgnoresStaleAndRepeatedMessages()
        {
            string waMsgId = "wamid.TEST" + Guid.NewGuid().ToString("N");
            var meta = Controller(new MetaAPIController(), "http://127.0.0.1/shrdbms/dotnet/api/MetaAPI/whatsappWebhook");
            new System.Data.SqlClient.SqlCommand("insert into " + ssFunctions.GetDbTableName("WhatsappResMessages") + " (fromno, wa_msgId) values ('915550100100', '" + waMsgId + "')",
                garvaNor.ssApp.oApp.oDbEngine.oConnection).ExecuteNonQuery();

            string stale = Text(meta.whatsappApiWebhooksCall(InboundText("wamid.OLD", DateTime.Now.AddDays(-2))));
            string repeated = Text(meta.whatsappApiWebhooksCall(InboundText(waMsgId, DateTime.Now)));

            Assert.Contains("expired after 30 minutes", stale);
            Assert.Contains("Statuses already updated", repeated);
        }

        [Fact]
        public void ChatbotFindsTheClientByMobileAndSendsTheMainMenu()
        {
            Exec("insert into " + ssFunctions.GetDbTableName("DLMAST") + " (subcd, nse_alias, descr, birth_date) select 'TESTWA01', 'TESTUCC01', 'Test Client', '1980-05-15' where not exists (select 1 from " + ssFunctions.GetDbTableName("DLMAST") + " where subcd = 'TESTWA01')");
            Exec("insert into " + ssFunctions.GetDbTableName("MAILMAST") + " (id, mobileno) select 'CTESTWA01', '5550100199' where not exists (select 1 from " + ssFunctions.GetDbTableName("MAILMAST") + " where id = 'CTESTWA01')");
            string waMsgId = "wamid.TEST" + Guid.NewGuid().ToString("N"), rootUrl = ssConnApp.oApp.cRootUrl;
            var meta = Controller(new MetaAPIController(), "http://127.0.0.1/shrdbms/dotnet/api/MetaAPI/whatsappWebhook");
            ssConnApp.oApp.cRootUrl = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("REPORTSERVER_PORT") ?? "8112");
            string sent = System.IO.Path.Combine(Environment.GetEnvironmentVariable("SERVICES_DIR") ?? "/tmp/backend-services", "whatsapp", "sent.txt");
            int before = System.IO.File.Exists(sent) ? System.IO.File.ReadAllLines(sent).Length : 0;
            try { meta.whatsappApiWebhooksCall(InboundText(waMsgId, DateTime.Now, "915550100199")); }
            finally { ssConnApp.oApp.cRootUrl = rootUrl; }

            Assert.Equal("TESTWA01", garvaNor.ssApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("WhatsappResMessages"), "sscode", "wa_msgId = @id",
                new Dictionary<string, object> { { "@id", waMsgId } }).Trim());
            Assert.Contains(System.IO.File.ReadAllLines(sent).Skip(before), line => line.Contains("|915550100199|interactive|") && line.Contains("Trade Reports"));
        }

        [Fact]
        public void ChatbotStatusOfAnUnknownMessageIsOnlySaved()
        {
            var meta = Controller(new MetaAPIController(), "http://127.0.0.1/shrdbms/dotnet/api/MetaAPI/whatsappWebhook");
            dynamic status = JsonConvert.DeserializeObject("{\"entry\":[{\"changes\":[{\"value\":{\"statuses\":[{\"id\":\"wamid.NOSUCH\",\"status\":\"read\",\"timestamp\":\"1\",\"recipient_id\":\"915550100100\"}]}}]}]}");

            HttpResponseMessage response = meta.whatsappApiWebhooksCall(status);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Contains("Statuses saved successfully", Text(response));
        }

        [Fact]
        public void RupeeseedBrokerageNeedsTheUcc()
        {
            var api = Controller(new IntegratedAPIController(), "http://127.0.0.1/api/IntegratedAPI/rupeeseedBrokerage", "{\"Exchange\":\"NSE\",\"Instrument\":\"EQUITY\"}");

            HttpResponseMessage response = api.Get("rupeeseedBrokerage");

            dynamic json = JsonConvert.DeserializeObject(Text(response));
            Assert.Equal("Error", (string)json.status);
            Assert.Equal("UCC_Code is a mandatory parameter. Please make sure to pass it", (string)json.responseData);
        }

        static void Exec(string sql) => new System.Data.SqlClient.SqlCommand(sql, garvaNor.ssApp.oApp.oDbEngine.oConnection).ExecuteNonQuery();

        [Fact]
        public void RupeeseedBrokerageAddsTheClientsBrokerageAndTheStatutoryCharges()
        {
            Exec("insert into " + ssFunctions.GetDbTableName("DLMAST") + " (subcd, nse_alias) select 'TESTBRK1', 'TESTBRK1' where not exists (select 1 from " + ssFunctions.GetDbTableName("DLMAST") + " where subcd = 'TESTBRK1')");
            Exec("insert into " + ssFunctions.GetDbTableName("COLIST") + " (co, system) select 'TN', 'NSE' where not exists (select 1 from " + ssFunctions.GetDbTableName("COLIST") + " where system = 'NSE')");
            Exec("delete from " + ssFunctions.GetDbTableName("CLBRKG") + " where subcd = 'TESTBRK1'");
            Exec("insert into " + ssFunctions.GetDbTableName("CLBRKG") + " (subcd, co, effectdate, delcmbrkg, sqcmbrkg, futbrkg, optbrkg) values ('TESTBRK1', '', '2020-04-01', 0.3, 0.03, 0.03, 50)");
            var api = Controller(new IntegratedAPIController(), "http://127.0.0.1/api/IntegratedAPI/rupeeseedBrokerage",
                "{\"UCC_Code\":\"TESTBRK1\",\"Exchange\":\"NSE\",\"Instrument\":\"EQUITY\",\"Order_Value\":\"200000\",\"Lot_Size\":\"0\",\"Product\":\"MIS\",\"Series\":\"EQ\",\"Transaction_Type\":\"S\"}");

            dynamic json = JsonConvert.DeserializeObject(Text(api.Get("rupeeseedBrokerage")));

            Assert.Equal("Success", (string)json.status);
            Assert.Equal(60m, (decimal)json.responseData.Brokerage);
            Assert.Equal(50m, (decimal)json.responseData.STT);
            Assert.Equal(128.05m, (decimal)json.responseData.Total_Charges);
            Assert.Equal(199871.95m, (decimal)json.responseData.Total_Value);
        }

        [Fact]
        public void ChatbotReportComesFromTheReportServerAsPdfAndUploadsToWhatsapp()
        {
            string rootUrl = ssConnApp.oApp.cRootUrl;
            ssConnApp.oApp.cRootUrl = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("REPORTSERVER_PORT") ?? "8112");
            var report = new ShareProReportAPI { report = "ledger", ucc = "TRYUCC01", datefrom = "01/04/2026", dateto = "31/03/2027" };
            var unknown = new ShareProReportAPI { report = "ledger", ucc = "NOSUCHUCC" };
            try { report.GetReport(); unknown.GetReport(); }
            finally { ssConnApp.oApp.cRootUrl = rootUrl; }
            var msg = new WhatsappMessage { type = "document", to = "915550100100" };
            msg.media.filecontent = report.filedata;
            msg.media.filename = report.filename;

            string reply = msg.SendMessage();

            Assert.True(report.success);
            Assert.StartsWith("%PDF", Encoding.ASCII.GetString(Convert.FromBase64String(report.filedata), 0, 4));
            Assert.False(unknown.success);
            Assert.Equal("No client found with UCC NOSUCHUCC", unknown.message);
            Assert.True(msg.resultStatus == HttpStatusCode.OK, reply);
            Assert.Matches("\"document\":\\s*\\{\\s*\"id\": \"[0-9]+\"", msg.reqJsonString);
        }

        [Fact]
        public void OdinWithdrawalFromAnUnregisteredIpIsRefused()
        {
            var api = Controller(new IntegratedAPIController(), "http://127.0.0.1/api/IntegratedAPI/odinFW", "{\"Amount\":\"10\"}");

            HttpResponseMessage response = api.Get("odinFW");

            Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
            Assert.Contains("This ip not registered with us!", Text(response));
        }

        [Fact]
        public void OdinPayInWithoutDataIsRefused()
        {
            var api = Controller(new PaymentGatewayAPIController(), "http://127.0.0.1/api/PaymentGatewayAPI/odinFT/RAZOR");

            HttpResponseMessage response = api.Get("odinFT", "RAZOR");

            Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
            Assert.Contains("Data is not provided!", Text(response));
        }

        [Fact]
        public void QrCodePageWritesThePngAsBase64()
        {
            var output = new System.IO.StringWriter();
            var context = new System.Web.HttpContext(new System.Web.HttpRequest("genQRCode.aspx", "http://127.0.0.1/TorriRelAPI/genQRCode.aspx", "data=TorriRel&getBase64=1"),
                new System.Web.HttpResponse(output));

            new genQRCode().ProcessRequest(context);

            byte[] png = Convert.FromBase64String(output.ToString());
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, new[] { png[0], png[1], png[2], png[3] });
        }

        class PostRequest : System.Web.Hosting.SimpleWorkerRequest
        {
            readonly byte[] body;
            public PostRequest(string page, string query, string body, System.IO.TextWriter output) : base("/", "/tmp", page, query, output) { this.body = Encoding.UTF8.GetBytes(body); }
            public override string GetHttpVerbName() => "POST";
            public override byte[] GetPreloadedEntityBody() => body;
            public override bool IsEntireEntityBodyIsPreloaded() => true;
            public override string GetKnownRequestHeader(int index) => index == HeaderContentLength ? body.Length.ToString() : base.GetKnownRequestHeader(index);
        }

        [Fact]
        public void GenericRestApiAsksForTheApiWhoseKeyEncryptsThePassword()
        {
            var output = new System.IO.StringWriter();
            var context = new System.Web.HttpContext(new PostRequest("TorriRelAPI/GenericRestAPI.aspx", "getEncryptedPassword=1", "{\"password\":\"Secret@123\",\"key\":\"0123456789abcdef0123456789abcdef\"}", output));

            try { new GenericRestAPI().ProcessRequest(context); } catch (System.Threading.ThreadAbortException) { System.Threading.Thread.ResetAbort(); }
            context.Response.Flush();

            dynamic reply = JsonConvert.DeserializeObject(output.ToString());
            Assert.Equal(0, (int)reply.success);
            Assert.StartsWith("Please provide one of this query string parameter", (string)reply.errorMsg);
        }
    }
}
