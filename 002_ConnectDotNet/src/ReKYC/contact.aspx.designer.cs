namespace Connect_DotNet.ReKYC
{
    public partial class contact
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl hFullName;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanUCC;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanDOB;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanPan;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanAadhaar;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanMobile;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanEmail;
        protected global::System.Web.UI.UpdatePanel UpdatePanel2;
        protected global::System.Web.UI.WebControls.Button btnRequest;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnBtnRequestClicked;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divMobile;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtMobile;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divMobileNew;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtMobileNew;
        protected global::System.Web.UI.WebControls.DropDownList cmbMobileDependancy;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divEmail;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtEmail;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divEmailNew;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtEmailNew;
        protected global::System.Web.UI.WebControls.DropDownList cmbEmailDependancy;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divButton;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl smMsg;
        protected global::System.Web.UI.HtmlControls.HtmlButton btnSendOTP;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divOTP;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl msgOTPSentSuccessfully;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtMobileOTP;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtEmailOTP;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanDebugOTP;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divPreviousSteps;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkChooseParameters;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkDigiLocker;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkManuallyProcessing;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanManuallyProcessing;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkCapturePhoto;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkIncomeProfile;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkTradingPreference;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkBankDetails;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkNomination;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkDematAccount;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkAuthorizedRepresentative;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkUploadDocuments;
    }
}
