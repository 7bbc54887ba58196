/*
 * Both Page_Load and the continue button's handler send the browser to ConfirmDetails.aspx.
 * Page_Load does so on every request, before any control is read or filled.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using garvaNor;
using System.Data.SqlClient;
using Connect_DotNet.eKYC;

namespace Connect_DotNet.ReActivation
{
    public partial class uploadDocuments : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.Redirect("ConfirmDetails.aspx");
            return;
        }
        protected void btnContinueClick_Click(object sender, EventArgs e)
        {
            Response.Redirect("ConfirmDetails.aspx");
            return;
        }
    }
}
