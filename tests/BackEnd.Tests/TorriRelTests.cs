using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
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
            request.SetConfiguration(new HttpConfiguration());
            return new TorriRelAPIController { Request = request }.Post(prog);
        }

        static string Text(HttpResponseMessage response) => response.Content.ReadAsStringAsync().Result;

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
