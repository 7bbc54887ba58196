namespace Connect_DotNet.ReKYC
{
    public partial class ConfirmDetails
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanType;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl paraTitle;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divMain;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl hName;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanUCC;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanPAN;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl hInactiveMsg;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanLastTradeDate;
        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox optionMobile;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtMobile;
        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox optionEmail;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtEmail;
        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox optionDateofBirth;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtDateofBirth;
        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox optionIncome;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtIncome;
        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox optionAddress;
        protected global::System.Web.UI.HtmlControls.HtmlTextArea txtAddress;
        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox optionSegments;
        protected global::System.Web.UI.HtmlControls.HtmlTextArea txtSegments;
        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox optionBankDetails;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl tbodyBanks;
        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox optionNomination;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl tbodyNominees;
        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox optionDPDetails;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl tbodyDP;
        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox optionDDPI;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanDDPI;
        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox optionAuthorizedRepresentative;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtAuthorizedRepresentative;
        protected global::System.Web.UI.UpdatePanel UpdatePanel2;
        protected global::System.Web.UI.WebControls.Button btnRequest;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnBtnRequestClicked;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnRequestMode;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divErrorMsg;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanError;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divLinkReKYCStatus;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor linkReKYCStatus;
    }
}
