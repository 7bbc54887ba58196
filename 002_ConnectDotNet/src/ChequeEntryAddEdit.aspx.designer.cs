namespace Connect_DotNet
{
    public partial class ChequeEntryAddEdit
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm frmChequeEntries;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::DevExpress.Web.ASPxComboBox cboSegment;
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::DevExpress.Web.ASPxComboBox cboRecvBank;
        protected global::System.Web.UI.UpdatePanel UpdatePanel2;
        protected global::DevExpress.Web.ASPxTextBox txtRecvAcc;
        protected global::AjaxControlToolkit.AutoCompleteExtender AutoCompleteExtender1;
        protected global::System.Web.UI.WebControls.HiddenField hdnSubCd;
        protected global::System.Web.UI.WebControls.TextBox txtClient;
        protected global::System.Web.UI.UpdatePanel UpdatePanel3;
        protected global::DevExpress.Web.ASPxComboBox cboAccNo;
        protected global::DevExpress.Web.ASPxTextBox txtAccNo;
        protected global::System.Web.UI.WebControls.HiddenField hdnBankCd;
        protected global::System.Web.UI.UpdatePanel UpdatePanel4;
        protected global::DevExpress.Web.ASPxTextBox txtBank;
        protected global::DevExpress.Web.ASPxTextBox txtAmount;
        protected global::DevExpress.Web.ASPxTextBox txtChequeNo;
        protected global::DevExpress.Web.ASPxTextBox txtReference;
        protected global::DevExpress.Web.ASPxDateEdit dtCheque;
        protected global::DevExpress.Web.ASPxMemo txtNarration;
        protected global::System.Web.UI.UpdatePanel UpdatePanel5;
        protected global::System.Web.UI.WebControls.FileUpload uldChequeImage;
        protected global::System.Web.UI.WebControls.HiddenField hdnFileName;
        protected global::DevExpress.Web.ASPxLabel lblUploadStatus;
        protected global::DevExpress.Web.ASPxButton btnUpload;
    }
}
