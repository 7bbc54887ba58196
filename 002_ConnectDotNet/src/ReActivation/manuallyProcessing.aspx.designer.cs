namespace Connect_DotNet.ReActivation
{
    public partial class manuallyProcessing
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.UpdatePanel UpdatePanel2;
        protected global::System.Web.UI.WebControls.Button btnContinueClick;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnBtnContinueClicked;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanAadhaarUploadNotes;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl strongPAN;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl strongAadhaar;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divChangeNewAddress;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtAdd1;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtAdd2;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtAdd3;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtCity;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtPincode;
        protected global::System.Web.UI.WebControls.DropDownList cmbState;
        protected global::System.Web.UI.WebControls.DropDownList cmbCountry;
        protected global::System.Web.UI.HtmlControls.HtmlButton btnSaveContinue;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divAlertMsg;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl hFullName;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanUCC;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanPAN2;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanAadhaar2;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanMobile;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanEmail;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanBrokerName;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanAadhaar;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanPAN;
    }
}
