namespace Connect_DotNet.ReActivation
{
    public partial class uploadDocuments
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Button btnContinueClick;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnBtnContinueClicked;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnMsgModalOpen;
        protected global::System.Web.UI.WebControls.DropDownList cmbIncomeProof;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divSignature;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divPANfile;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divAadhaarFile;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanAadhaarUploadNotes;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divPhoto;
        protected global::System.Web.UI.HtmlControls.HtmlImage ImgAadhaar;
        protected global::System.Web.UI.HtmlControls.HtmlImage ImgLivePhotoCaptured;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divPreviousSteps;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkDigiLocker;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkAddress;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkCapturePhoto;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkIncomeProfile;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkTradingPreference;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkBankDetails;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkNomination;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkDematAccount;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkAuthorizedRepresentative;
    }
}
