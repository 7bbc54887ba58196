namespace Connect_DotNet.ReKYC
{
    public partial class eSign
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Button btnContinueClick;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnBtnContinueClicked;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnMsgModalOpen;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divReloadPage;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divMainModalContent;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divLoading;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divtermsandconditionsHTML;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnLatitude;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnLongitude;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnTimestamp;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divPreviousSteps;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkChooseParameters;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkContact;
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
