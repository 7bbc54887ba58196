/*
 * Runs the same login check and token creation as the other mobile pages, here for the single-view
 * live trades page. token stays empty when the session has no subscriber code.
 */
using System;
using System.Web;
using garvaNor;

namespace Connect_DotNet.Mobile
{
    public partial class livetrades_sngl : commonPageClass
    {
        public string token = "";

        protected new void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            string cSubcd = ssApp.oApp.SessionVars.Subcd;
            if (string.IsNullOrEmpty(cSubcd))
            {
                hTradeRecordsStatus.InnerHtml = "<div class='alert alert-danger' role='alert'><b>You don't have permission to access this page without login.</b></div>";
                System.Web.UI.ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "alertMessage", "alert('You dont have permission to access url without login !!!')", true);
                return;
            }

            // The token is built once per page load, and getSubcd rejects it 60 seconds after this
            // moment.
            token = CommonFunctions.getCommonEncryptData(cSubcd + "|" + DateTime.Now.ToString("yyyyMMddHHmmss"), true);

        }
    }
}
