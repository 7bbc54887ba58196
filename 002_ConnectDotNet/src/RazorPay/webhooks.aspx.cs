/*
 * Receives a Razorpay webhook POST and replies with a plain-text message, stopping early if the
 * body is empty, the payment licence is missing, no webhook secret is configured, or signature
 * verification throws. Only a verified body is parsed as JSON. Virtual-account credits go to
 * VirtualAccountCredited, but only when the smart-pay key is set. Every other event goes to
 * PaymentCaptured.
 */
using garvaNor;
using System;
using System.IO;
using Razorpay.Api;
using Newtonsoft.Json;
using System.Web.UI;
using System.Web;

namespace Connect_DotNet.RazorPay
{
    public partial class webhooks : System.Web.UI.Page
    {
        public const string TypeString = "String";
        public const string TypeInt = "Int";
        public const string TypeDouble = "Double";
        public const string TypeBoolean = "Boolean";

        //Virtual a/c event name
        public const string eventVirtualAccountCredited = "virtual_account.credited";
        public const string eventPaymentCaptured = "payment.captured";
        public const string statusCaptured = "captured";
        public const string method_Netbanking = "netbanking";
        public const string method_BankTransfer = "bank_transfer";

        private ssDataFilter oLivedrcrFilter;
        private ssDataTable oLivedrcrTable;
        #region "Event handler"

        protected void Page_Load(object sender, EventArgs e)
        {
            // a call from the outside service: this session's context (as commonPageClass makes it)
            CommonFunctions.NewSessionVars(Convert.ToString(Session["connectSessionid"]));
            HttpContext oCont = System.Web.HttpContext.Current;
            System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            String cRawContent = String.Empty;
            string cEvent;

            // Rewinding makes ReadToEnd see the whole body even if the stream was already
            // advanced, and the signature is checked against this exact raw text.
            oCont.Request.InputStream.Position = 0;
            using (System.IO.StreamReader reader = new System.IO.StreamReader(HttpContext.Current.Request.InputStream))
            {
                cRawContent = reader.ReadToEnd();
            }

            if (String.IsNullOrEmpty(cRawContent))
            {
                Response.Write("Data is not provided !!!");
                return;
            }

            if (!ssFunctions.IsLicenseAvailable("PAYMENT_RAZORPAY"))
            {
                Response.Write("RazorPay Llicence not available !!!");
                return;
            }

            //Webhook secret
            var webhookSignature = oCont.Request.Headers.Get("x-razorpay-signature");
            String webhookSecret = ssFunctions.GetKeyData("API_RAZOR_WH_SECRETKEY", "", 0);
             
            try {
                if (!String.IsNullOrEmpty(webhookSecret))
                {
                    // Throws when the header signature does not match the body and secret; the
                    // catch writes the message and ends the request, so unverified payloads are
                    // never parsed.
                    Utils.verifyWebhookSignature(cRawContent, webhookSignature, webhookSecret);
                }
                else
                {
                    Response.Write("Webhook secret is not configured !!!");
                    return;
                }
            }
            catch (Exception error) {
                Response.Write(error.Message);
                return;
            }

            var oData = JsonConvert.DeserializeObject<dynamic>(cRawContent);
            cEvent = oData["event"];
            
            if (cEvent == eventVirtualAccountCredited)
            {
                // Only the exact trimmed value "Yes" enables this; otherwise the credit event is
                // dropped without a response body rather than sent to PaymentCaptured.
                Boolean usingSmartPay = ssFunctions.GetKeyData("API_RAZOR_SMARTPAY", "", 0).Trim() == "Yes" ? true : false;
                if (usingSmartPay) { VirtualAccountCredited(oData); }
            }
            else
            {
                // Any event other than a virtual-account credit reaches here, not just
                // payment.captured.
                PaymentCaptured(oData);
            }
        }
        private void updateDataLog(string cContent)
        {
            string path = "D:\\Copy\\info.txt";

            // Append mode adds each entry to the end of the file and creates it if absent.
            using (System.IO.StreamWriter log = new System.IO.StreamWriter(path, true))
            {
                log.WriteLine(System.Convert.ToString(cContent) + "\n");
            }
        }
        #endregion
    }
}
