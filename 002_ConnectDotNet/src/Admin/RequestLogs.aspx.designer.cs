namespace Connect_DotNet.Admin
{
    public partial class RequestLog
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.TextBox txtFrom;

        protected global::System.Web.UI.WebControls.TextBox txtTo;

        protected global::System.Web.UI.WebControls.TextBox txtReqId;

        protected global::System.Web.UI.WebControls.TextBox txtScript;

        protected global::System.Web.UI.WebControls.TextBox txtIP;

        protected global::System.Web.UI.WebControls.DropDownList ddlError;

        protected global::System.Web.UI.WebControls.Button btnSearch;

        protected global::System.Web.UI.WebControls.GridView gvLogs;
    }
}
