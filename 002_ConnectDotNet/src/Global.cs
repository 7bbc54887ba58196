/*
 * The application's start (Global.asax): registers the Web API routes and creates the app-wide
 * ssConnectApplication that the API controllers (ssConnApp.oApp) and the garvaNor library
 * (garvaNor.ssApp.oApp: GetDbTableName, the engine's "use <db>") read. Its INI file
 * shrdbms_web.ini lies two folders above the web root (ssApplication.cHomeDir). Each user's own
 * context is made later, at the hand-off from the back office (dotnetConnect →
 * CommonFunctions.NewSessionVars), and dropped here when the ASP.NET session ends.
 */
using System;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.Routing;

namespace Connect_DotNet
{
    public class Global : HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            ssConnectApplication oApp = new ssConnectApplication();
            oApp.InitialApplication();
            // Set before the INI is loaded: LoadIni queries the admin database, and the engine's
            // first open runs "use" with garvaNor.ssApp.oApp.cDbName.
            garvaNor.ssApp.oApp = oApp;
            ssConnApp.oApp = oApp;
            oApp.cIniFile = "shrdbms_web.ini";

            // Last, so that a start that failed on the database (Mono runs Application_Start
            // again on the next request) does not register the routes twice.
            GlobalConfiguration.Configure(RegisterRoutes);
        }

        /// <summary>
        /// The controllers dispatch on an operation name (prog / endpoint) rather than on an id;
        /// every other parameter may also come from the query string through the default route.
        /// Their PUT and DELETE take an int id, so those verbs go on to the default route.
        /// </summary>
        public static void RegisterRoutes(HttpConfiguration config)
        {
            object getOrPost = new { httpMethod = new HttpMethodConstraint(HttpMethod.Get, HttpMethod.Post) };
            // Web API's JSON contract resolver writes [Serializable] types by their fields (Tuple → m_Item1);
            // the replies mean their public properties (Item1, Item2 …)
            ((Newtonsoft.Json.Serialization.DefaultContractResolver)config.Formatters.JsonFormatter.SerializerSettings.ContractResolver).IgnoreSerializableAttribute = true;
            // POST api/torrirel/{prog}: TorriRelAPIController.Post(string prog); its PUT and DELETE
            // take prog too (apiKey from the query string)
            config.Routes.MapHttpRoute("TorriRelAPI", "api/torrirel/{prog}",
                new { controller = "TorriRelAPI" });
            // MetaAPIController.Get/Post(string endpoint, string prog = "")
            config.Routes.MapHttpRoute("MetaAPI", "api/MetaAPI/{endpoint}/{prog}",
                new { controller = "MetaAPI", prog = RouteParameter.Optional }, getOrPost);
            // IntegratedAPIController.Get/Post(string prog, string optional1 = "", string optional2 = "")
            config.Routes.MapHttpRoute("IntegratedAPI", "api/IntegratedAPI/{prog}/{optional1}/{optional2}",
                new { controller = "IntegratedAPI", optional1 = RouteParameter.Optional, optional2 = RouteParameter.Optional }, getOrPost);
            // PaymentGatewayAPIController.Get/Post(string prog, string gateway)
            config.Routes.MapHttpRoute("PaymentGatewayAPI", "api/PaymentGatewayAPI/{prog}/{gateway}",
                new { controller = "PaymentGatewayAPI" }, getOrPost);
            // HDFCBankAPIController.Get/Post(string prog)
            config.Routes.MapHttpRoute("HDFCBankAPI", "api/HDFCBankAPI/{prog}",
                new { controller = "HDFCBankAPI" }, getOrPost);
            // PUT/DELETE api/<controller>/5, GET api/<controller>?enData=… (CazaayanEKycController)
            config.Routes.MapHttpRoute("DefaultApi", "api/{controller}/{id}",
                new { id = RouteParameter.Optional });
        }

        // A session that starts outside the back office's hand-off (the public eKYC pages) works on
        // the app-wide context until dotnetConnect gives it its own.
        protected void Session_Start(object sender, EventArgs e)
        {
            ssApp.oApp.SessionVars = ssConnApp.oApp;
        }

        // Mono's ScriptModule (PostAcquireRequestState) takes every JSON POST to a page for a page
        // method (Page.aspx/Method); a JSON body posted to the page itself (NSDL's callbacks to
        // NSDL_MPI/Success.aspx) is the page's own, so it is not offered to the module as JSON.
        protected void Application_AcquireRequestState(object sender, EventArgs e)
        {
            if (Request.PathInfo.Length == 0 && Request.ContentType.StartsWith("application/json", StringComparison.OrdinalIgnoreCase))
                Request.ContentType = "text/plain";
        }

        protected void Session_End(object sender, EventArgs e)
        {
            ssApp.oApp.DeleteSessionVars(Session.SessionID);
        }
    }
}
