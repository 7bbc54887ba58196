namespace Connect_DotNet
{
    public partial class UpdateStatus
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.ScriptManager ScriptManager1;

        protected global::DevExpress.Web.ASPxLabel lblClient;

        protected global::System.Web.UI.UpdatePanel UpdatePanel2;

        protected global::DevExpress.Web.ASPxComboBox cmbStatus;

        protected global::System.Web.UI.HtmlControls.HtmlButton btnStatusAdd;

        protected global::System.Web.UI.HtmlControls.HtmlTableRow trReminder;

        protected global::DevExpress.Web.ASPxDateEdit dtpReminderDate;

        protected global::DevExpress.Web.ASPxTimeEdit tmpReminderTime;

        protected global::DevExpress.Web.ASPxCheckBox chkbxBlock;

        protected global::DevExpress.Web.ASPxMemo MemoRemarks;

        protected global::DevExpress.Web.ASPxGridView grdHistoryOfStatus;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl hModaltitle;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ifrmInsertStatus; // HtmlIframe: not in Mono's System.Web
    }
}
