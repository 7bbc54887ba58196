namespace Connect_DotNet.eKYC
{
    public partial class manuallyProcessing
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl hFullName;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanDOB;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanMobile;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanEmail;

        protected global::System.Web.UI.UpdatePanel UpdatePanel2;

        protected global::System.Web.UI.WebControls.Button btnContinueClick;

        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnBtnContinueClicked;

        protected global::System.Web.UI.WebControls.DropDownList cmbGender;

        protected global::System.Web.UI.HtmlControls.HtmlInputText txtNationality;

        protected global::System.Web.UI.HtmlControls.HtmlInputText txtAadhaar;

        protected global::System.Web.UI.HtmlControls.HtmlInputText txtAdd1;

        protected global::System.Web.UI.HtmlControls.HtmlInputText txtAdd2;

        protected global::System.Web.UI.HtmlControls.HtmlInputText txtAdd3;

        protected global::System.Web.UI.HtmlControls.HtmlInputText txtCity;

        protected global::System.Web.UI.HtmlControls.HtmlInputText txtPincode;

        protected global::System.Web.UI.WebControls.DropDownList cmbState;

        protected global::System.Web.UI.WebControls.DropDownList cmbCountry;

        protected global::System.Web.UI.HtmlControls.HtmlButton btnSaveContinue;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divAlertMsg;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanAadhaarUploadNotes;
    }
}
