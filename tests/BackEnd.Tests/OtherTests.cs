using System;
using System.IO;
using System.Web;
using Connect_DotNet;
using Connect_DotNet.Mobile;
using Xunit;

namespace BackEnd.Tests
{
    [Collection("database")]
    public class OtherTests
    {
        static StringWriter NewRequest()
        {
            var output = new StringWriter();
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/Mobile/LiveTradesService.asmx", ""), new HttpResponse(output));
            return output;
        }

        [Fact]
        public void LiveTradesServiceRefusesATokenOlderThanAMinute()
        {
            StringWriter output = NewRequest();
            new LiveTradesService().GetLiveTrades(CommonFunctions.getCommonEncryptData("TESTCL1|" + DateTime.Now.AddSeconds(-61).ToString("yyyyMMddHHmmss"), true), "", "");
            HttpContext.Current.Response.Flush();

            Assert.Equal("You dont have permission to access API without login !!!", output.ToString());
        }

        [Fact]
        public void OdinChecksumIsTheCharacterSumModulo256InThreeDigits()
        {
            string request = "63=FT1.0|64=303";

            Assert.Equal("136", Connect_DotNet.Odin.UpdatePGLimit.GenerateCheckSum(request.ToCharArray(), request.Length));
        }
    }
}
