/*
 * Renders a terms page chosen by the type query value. A message template is picked, its head and
 * body are processed by replaceHTMLTemplateHEADBODY, and its BrokerName variable is filled from
 * the colist table. The result is left in the public termsandconditionsHTML field.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Web.UI;

namespace Connect_DotNet.eKYC
{
    public partial class terms : Page
    {
        public string termsandconditionsHTML;

        protected void Page_Load(object sender, EventArgs e)
        {
            string Type = Request.QueryString["type"];
            AddtermsandconditionsHTML(Type);
        }

        private void AddtermsandconditionsHTML(String type)
        {
            // A missing or unknown type, null included, falls back to the front-page template;
            // matching is case-sensitive, so ddpi does not select EKYC_DDPI, and bank changes the
            // template but not the header.
            String template = "EKYC_TERMS_FRONTPAGE";
            if (type == "aadhaarconsent")
            {
                spanTopHeader.InnerHtml = "Aadhaar user consent";
                template = "EKYC_AADHAARCONSENT";
            }
            else if (type == "bank")
                template = "EKYC_BANKTERMS";
            else if (type == "DDPI")
            {
                spanTopHeader.InnerHtml = "Sell Stocks Without TPIN";
                template = "EKYC_DDPI";
            }

            this.termsandconditionsHTML = eKYCfunctions.replaceHTMLTemplateHEADBODY(eKYCfunctions.getMsgTemplate(template));

            this.termsandconditionsHTML = eKYCfunctions.replaceTemplateVar(this.termsandconditionsHTML, "BrokerName",
                ssCon.Db().getSingleFieldParameterized(ssCon.vars().cAdminDbName + "..colist", "descr", "co=@co",
                new System.Collections.Generic.Dictionary<string, object> { { "@co", "01" } }));
        }
    }
}
