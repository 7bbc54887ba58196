/*
 * Code-behind for a page whose load handler does nothing.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalmeDex;
using garvaNor;

namespace Connect_DotNet
{
    public partial class NMFII : TalmeDex.shPageClass
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
