namespace Connect_DotNet
{
    public partial class Notification
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm frmBroadcast;

        protected global::System.Web.UI.WebControls.HiddenField hdnLoginUserName;

        protected global::System.Web.UI.WebControls.HiddenField hdnLoginUserId;

        protected global::System.Web.UI.WebControls.HiddenField hdnLoginType;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divSender;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divReceiver;
    }
}
