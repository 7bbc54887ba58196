/*
 * Reformats the JSON text already shown in pResult into line-broken HTML by inserting br tags at
 * object, field and array boundaries.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;


namespace Connect_DotNet.TorriRelAPI
{
    public partial class WebForm1 : System.Web.UI.Page
    {
        protected void LinkBeautify_Click(object sender, EventArgs e)
        {
            string json = pResult.InnerHtml;
            // This and the next replace cover objects joined with or without a space, leaving a
            // blank line between them.
            json = System.Text.RegularExpressions.Regex.Replace(json, "},{", "},<br/><br/>{");
            json = System.Text.RegularExpressions.Regex.Replace(json, "}, {", "},<br/><br/>{");
            // A comma directly before a quote starts a new line, so {"a":1,"b":2} shows "b" on its
            // own line.
            json = System.Text.RegularExpressions.Regex.Replace(json, ",\"", ",<br/>\"");
            json = System.Text.RegularExpressions.Regex.Replace(json, "\\[{", "[<br/>{");
            json = System.Text.RegularExpressions.Regex.Replace(json, "}]", "}<br/>]");
            pResult.InnerHtml= json;
        }

        protected void txtOtherAPI_TextChanged(object sender, EventArgs e)
        {

        }
    }
}
