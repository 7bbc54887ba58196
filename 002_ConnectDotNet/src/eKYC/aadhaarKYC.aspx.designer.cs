namespace Connect_DotNet.eKYC
{
    public partial class aadhaarKYC
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnMsgModalOpen;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnDetailsModalOpen;
        protected global::System.Web.UI.UpdatePanel UpdatePanel2;
        protected global::System.Web.UI.WebControls.Button btnContinueClick;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnBtnContinueClicked;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanPAN;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanName;
        protected global::System.Web.UI.HtmlControls.HtmlButton btnContinue;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanManuallyProcessing;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanBrokerName;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divAlertMsg;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divAadhaarDetails;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl aadhaarName;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl aadhaarNumber;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl aadhaarDOB;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl aadhaarGender;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl aadhaarAddress;
        protected global::System.Web.UI.HtmlControls.HtmlImage aadhaarPhoto;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divPANDetails;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl panName;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl panNumber;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl panStatus;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl panDOB;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl panGender;
    }
}
