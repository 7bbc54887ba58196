namespace Connect_DotNet
{
    public partial class Chat
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm frmChat;

        protected global::System.Web.UI.ScriptManager ScriptManager1;

        protected global::System.Web.UI.WebControls.HiddenField hdnLoginUserName;

        protected global::System.Web.UI.WebControls.HiddenField hdnLoginUserId;

        protected global::System.Web.UI.WebControls.HiddenField hdnLoginType;

        protected global::System.Web.UI.UpdatePanel UpdatePanel1;

        protected global::DevExpress.Web.ASPxListBox lstOnline;

        protected global::System.Web.UI.Timer tmrUpdateOnlineList;

        protected global::DevExpress.Web.ASPxTextBox txtSearch;

        protected global::System.Web.UI.WebControls.Label lblChatUserId;
    }
}
