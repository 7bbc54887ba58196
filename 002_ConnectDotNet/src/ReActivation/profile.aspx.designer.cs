namespace Connect_DotNet.ReActivation
{
    public partial class profile
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.UpdatePanel UpdatePanel2;
        protected global::System.Web.UI.WebControls.Button btnContinueClick;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnBtnContinueClicked;
        protected global::System.Web.UI.WebControls.RadioButtonList rdblMaritalStatus;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtAnnualIncome;
        protected global::System.Web.UI.WebControls.DropDownList cmbIncomeRange;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtTradingExperience;
        protected global::System.Web.UI.HtmlControls.HtmlSelect selectOccupation;
        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox checkPoliticallyExposed;
        protected global::System.Web.UI.HtmlControls.HtmlButton btnContinue;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divAlertMsg;
        protected global::System.Web.UI.HtmlControls.HtmlImage ImgAadhaar;
        protected global::System.Web.UI.HtmlControls.HtmlImage ImgLivePhotoCaptured;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl hFullName;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanDOB;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanPAN;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanAadhaar;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanAddress;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkContact;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkDigiLocker;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkAddress;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkCapturePhoto;
    }
}
