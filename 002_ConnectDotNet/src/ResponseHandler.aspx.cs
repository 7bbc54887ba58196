/*
 * Decrypts the posted encResp form field with CCACrypto and the HDFC_WORKING_KEY value, then
 * redirects the browser to the fund transfer response page under the HDFC_REGISTERED_DOMAIN value.
 */
using CCA.Util;
using garvaNor;
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using TalmeDex;

namespace Connect_DotNet
{
    public class ResponseHandler : shPageClass
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        public object HttpHelper { get; private set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            string workingKey = ssFunctions.GetKeyData("HDFC_WORKING_KEY", "", 0);
            CCACrypto ccaCrypto = new CCACrypto();
            string strEncoded = ccaCrypto.Decrypt(Request.Form["encResp"], workingKey);

            // The decrypted text is placed after '?' exactly as it came out of Decrypt, without
            // any further encoding.
            Response.Redirect(ssFunctions.GetKeyData("HDFC_REGISTERED_DOMAIN", "", 0) + "/shrdbms/html/WebFundTransferResponse.swcx?" + strEncoded);
        }
    }
}
