namespace Connect_DotNet.ReActivation
{
    public partial class AuthorizedRepresentative
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.UpdatePanel UpdatePanel2;
        protected global::System.Web.UI.WebControls.Button btnContinueClick;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnBtnContinueClicked;
        protected global::System.Web.UI.HtmlControls.HtmlInputText authorizedRepresentativeName;
        protected global::System.Web.UI.HtmlControls.HtmlInputText authorizedRepresentativeKYCNo;
        protected global::System.Web.UI.HtmlControls.HtmlInputText authorizedRepresentativeRelation;
        protected global::System.Web.UI.HtmlControls.HtmlInputText authorizedRepresentativeFatherSpouseName;
        protected global::System.Web.UI.HtmlControls.HtmlInputText authorizedRepresentativeMotherName;
        protected global::System.Web.UI.HtmlControls.HtmlInputText authorizedRepresentativeDOB;
        protected global::System.Web.UI.WebControls.DropDownList cmbAuthorizedRepresentativeGender;
        protected global::System.Web.UI.HtmlControls.HtmlInputText authorizedRepresentativeNationality;
        protected global::System.Web.UI.HtmlControls.HtmlTextArea authorizedRepresentativeAddress;
        protected global::System.Web.UI.HtmlControls.HtmlInputText authorizedRepresentativeMobile;
        protected global::System.Web.UI.HtmlControls.HtmlInputText authorizedRepresentativeEmail;
        protected global::AjaxControlToolkit.AsyncFileUpload authorizedRepresentativePassportSizePhotoFile;
        protected global::AjaxControlToolkit.AsyncFileUpload authorizedRepresentativeSignatureImageFile;
        protected global::System.Web.UI.HtmlControls.HtmlInputText authorizedRepresentativePanCard;
        protected global::AjaxControlToolkit.AsyncFileUpload authorizedRepresentativePANFile;
        protected global::System.Web.UI.HtmlControls.HtmlInputText authorizedRepresentativeAadhaar;
        protected global::AjaxControlToolkit.AsyncFileUpload authorizedRepresentativeAadhaarFile;
        protected global::System.Web.UI.HtmlControls.HtmlButton btnSaveContinue;
        protected global::System.Web.UI.HtmlControls.HtmlButton btnSkipStep;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divAlertMsg;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divAlertInfoMsg;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanAadhaarUploadNotes;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl hFullName;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanDOB;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanPAN;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanAadhaar;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanBrokerName;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divPreviousSteps;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkDigiLocker;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkAddress;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkCapturePhoto;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkIncomeProfile;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkTradingPreference;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkBankDetails;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkNomination;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkDematAccount;
    }
}
