/*
 * Base page that, on a page's first load but not on postbacks, sets up new session variables from
 * the connectSessionid session value.
 */
using Newtonsoft.Json;
using garvaNor;
using System;
using System.Web.UI.WebControls;

namespace Connect_DotNet
{
    public class commonPageClass : System.Web.UI.Page
    {
        /// <summary>The application context (its SessionVars hold this session's), as ssApp.oApp.</summary>
        protected ssApp oApp { get { return ssApp.oApp; } }
        
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                CommonFunctions.NewSessionVars(Convert.ToString(Session["connectSessionid"]));
            }
        }
    }
}
