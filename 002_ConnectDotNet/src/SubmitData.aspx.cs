/*
 * Encrypts the posted form fields into strEncRequest with CCACrypto and the HDFC_WORKING_KEY
 * value. Merchant ID and access code values read from key data sit beside it in public fields.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using CCA.Util;
using garvaNor;
using TalmeDex;


namespace Connect_DotNet
{
    public class SubmitData : shPageClass
    {

        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.WebControls.Label Label1;
        protected System.Web.UI.WebControls.Label Label2;
        CCACrypto ccaCrypto = new CCACrypto();
        /// <summary>
        /// These initializers read key data each time a page instance is created, before Page_Load
        /// runs.
        /// </summary>
        string workingKey = ssFunctions.GetKeyData("HDFC_WORKING_KEY", "", 0);
        string ccaRequest = "";
        public string strMerchantId = ssFunctions.GetKeyData("HDFC_MERCHANT_ID", "", 0);
        public string strEncRequest = "";
        public string strAccessCode = ssFunctions.GetKeyData("HDFC_ACCESS_CODE", "", 0);


        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {

                foreach (string name in Request.Form)
                {
                    if (name != null)
                    {
                        // Fields whose names begin with an underscore, such as ASP.NET's
                        // __VIEWSTATE, are left out. Each value is URL-encoded, so fields a=1 and
                        // b=x y give a=1&b=x+y&, keeping the trailing ampersand.
                        if (!name.StartsWith("_"))
                        {
                            ccaRequest = ccaRequest + name + "=" + HttpUtility.UrlEncode(Request.Form[name]) + "&";
                        }
                    }

                }

                strEncRequest = ccaCrypto.Encrypt(ccaRequest, workingKey);
                // A posted merchant_id replaces the configured value. Without it, the key-data
                // value stays.
                strMerchantId = Request.Form["merchant_id"] ?? strMerchantId;
            }




        }
    }
}
