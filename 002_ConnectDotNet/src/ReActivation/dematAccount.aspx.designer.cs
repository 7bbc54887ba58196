namespace Connect_DotNet.ReActivation
{
    public partial class dematAccount
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Button btnContinueClick;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnBtnContinueClicked;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnMsgModalOpen;
        protected global::System.Web.UI.HtmlControls.HtmlSelect selectDDPI;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divdepositoryMsg;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divdepositorycard;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divDpDetailsHtml;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divButton;
        protected global::System.Web.UI.HtmlControls.HtmlButton btnContinue;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divAlertMsg;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl hFullName;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanDOB;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanPAN;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanAadhaar;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanMobile;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanEmail;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanAddress;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanBrokerName;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divPreviousSteps;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkDigiLocker;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkAddress;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkCapturePhoto;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkIncomeProfile;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkTradingPreference;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkBankDetails;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkNomination;
    }
}
