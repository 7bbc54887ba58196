/*
 * Code-behind for the error page; its load handler does nothing.
 */
using garvaNor;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Connect_DotNet
{
    public partial class ErrorPage : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
