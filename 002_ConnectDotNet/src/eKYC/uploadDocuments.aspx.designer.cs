namespace Connect_DotNet.eKYC
{
    public partial class uploadDocuments
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl hFullName;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanDOB;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanMobile;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanEmail;
        protected global::System.Web.UI.WebControls.Button btnContinueClick;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnBtnContinueClicked;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnMsgModalOpen;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divIncomeProof;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnIncomeProofFile;
        protected global::System.Web.UI.WebControls.DropDownList cmbIncomeProof;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divSignature;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divPANfile;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divAadhaarFile;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanAadhaarUploadNotes;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divNoteAadhaarUpload;
        protected global::System.Web.UI.HtmlControls.HtmlImage ImgAadhaar;
        protected global::System.Web.UI.HtmlControls.HtmlImage ImgLivePhotoCaptured;
    }
}
