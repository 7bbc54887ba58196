namespace Connect_DotNet
{
    public partial class AddScannedImage
    {
        protected System.Web.UI.HtmlControls.HtmlForm frmScannedImage;
        protected System.Web.UI.ScriptManager ScriptManager1;
        protected DevExpress.Web.ASPxComboBox cboFileType;
        protected DevExpress.Web.ASPxComboBox cboCategory;
        protected garvaNor.Controls.BrowserControls.ASPxTextBox txtImageType;
        protected garvaNor.Controls.BrowserControls.ASPxTextBox txtDescr;
        protected DevExpress.Web.ASPxMemo txtNotes;
        protected System.Web.UI.UpdatePanel UpdatePanel5;
        protected System.Web.UI.WebControls.FileUpload uldImage;
        protected System.Web.UI.WebControls.HiddenField hdnScnImgFolder;
        protected DevExpress.Web.ASPxLabel lblUploadStatus;
        protected DevExpress.Web.ASPxButton btnUpload;
    }
}
