using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using System.Web.UI.HtmlControls;
using Connect_DotNet;
using DocumentFormat.OpenXml.Wordprocessing;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// The ReKYC account modification and account closure pages, driven through their Page_Load on
    /// a client session handed off from the back office (no licence row: the licence check refuses).
    /// </summary>
    [Collection("database")]
    public class AccountModificationTests : IDisposable
    {
        // Mono's DataSet.ReadXml reads its configuration through the web configuration while an
        // HttpContext is set, which a test has no host for: the data dictionary is loaded first.
        public AccountModificationTests()
        {
            HttpContext.Current = null;
            garvaNor.ssFunctions.GetDbTableName("DLMAST");
            Assert.NotNull(garvaNor.ssApp.oApp.oDbEngine.DataTbl);
        }

        public void Dispose()
        {
            HttpContext.Current = null;
        }

        static void HandOff(string cSessionId, string cVars)
        {
            new SqlCommand("DELETE FROM admin..wwsession WHERE sessionid = @id; INSERT INTO admin..wwsession (sessionid, userid, vars) VALUES (@id, 'TRYAM01', @vars)",
                garvaNor.ssApp.oApp.oDbEngine.oConnection) { Parameters = { new SqlParameter("@id", cSessionId), new SqlParameter("@vars", cVars) } }.ExecuteNonQuery();
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/ReKYC/", ""), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer("aspnet-session-am",
                new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            // The fixture's context takes the session, as CommonFunctions.NewSessionVars does with a new one.
            var app = (ssConnectApplication)ssConnApp.oApp;
            Connect_DotNet.ssApp.oApp.DeleteSessionVars("aspnet-session-am");
            Connect_DotNet.ssApp.oApp.SessionVars = app;
            app.cSessionId = cSessionId;
        }

        static string LoadPage(System.Web.UI.Page page, string divErrorName)
        {
            Type t = page.GetType();
            var spanError = new HtmlGenericControl("span");
            t.GetField("divMain", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, new HtmlGenericControl("div"));
            t.GetField(divErrorName, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, new HtmlGenericControl("div"));
            t.GetField("spanError", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, spanError);
            t.GetMethod("Page_Load", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly).Invoke(page, new object[] { page, EventArgs.Empty });
            return spanError.InnerHtml;
        }

        const string ClientVars = "<co>SH</co><accyear>2526</accyear><username>TRYAM01</username><clogintype>CLIENT</clogintype>" +
            "<admindbname>admin</admindbname><dbname>sh2526</dbname><subcd>TRYAM01</subcd>";

        [Fact]
        public void AccountClosureEndsAtTheLicenceRefusal()
        {
            var page = new Connect_DotNet.ReKYC.accountClosure();
            HandOff("TESTAMCLOSE1", ClientVars);
            Assert.StartsWith("You do not have licence for ReKYC!", LoadPage(page, "divMainErrorMsg"));
        }

        [Fact]
        public void AccountModificationAsksABackOfficeUserToLogIn()
        {
            var page = new Connect_DotNet.ReKYC.accountModification();
            HandOff("TESTAMUSER1", ClientVars.Replace("<clogintype>CLIENT</clogintype>", "<clogintype>USER</clogintype>").Replace("<subcd>TRYAM01</subcd>", ""));
            Assert.Equal("You must Login to modify your account!", LoadPage(page, "divErrorMsg"));
        }

        [Fact]
        public void AccountModificationEndsAtTheLicenceRefusal()
        {
            var page = new Connect_DotNet.ReKYC.accountModification();
            HandOff("TESTAMMODIFY1", ClientVars);
            Assert.StartsWith("You do not have licence for ReKYC!", LoadPage(page, "divErrorMsg"));
        }

        [Fact]
        public void WordTokenSplitOverRunsIsReplaced()
        {
            var body = new Body(new Paragraph(new Run(new Text("Name: ##Na")), new Run(new Text("me## end"))),
                new Paragraph(new Run(new Text("UCC ##UCC##"))));

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Name##", "Asha");
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##UCC##", "TRYAM01");

            Assert.Equal("Name: Asha end", body.Elements<Paragraph>().First().InnerText);
            Assert.Equal("UCC TRYAM01", body.Elements<Paragraph>().Last().InnerText);
        }
    }
}
