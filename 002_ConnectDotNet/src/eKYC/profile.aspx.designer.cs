namespace Connect_DotNet.eKYC
{
    public partial class profile
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl hFullName;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanDOB;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanMobile;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanEmail;
        protected global::System.Web.UI.UpdatePanel UpdatePanel2;
        protected global::System.Web.UI.WebControls.Button btnContinueClick;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnBtnContinueClicked;
        protected global::System.Web.UI.WebControls.RadioButtonList rdblMaritalStatus;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtFatherFirstName;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtFatherMiddleName;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtFatherLastName;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtMotherFirstName;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtMotherMiddleName;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtMotherLastName;
        protected global::System.Web.UI.WebControls.DropDownList cmbIntroducerType;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divIntroducerCode;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtIntroducerCode;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtAnnualIncome;
        protected global::System.Web.UI.HtmlControls.HtmlSelect selectOccupation;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtTradingExperience;
        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox checkPoliticallyExposed;
        protected global::System.Web.UI.HtmlControls.HtmlSelect selectFATCAStatus;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divFATCA;
        protected global::System.Web.UI.HtmlControls.HtmlSelect selectTaxResidentOtherThanIndia;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divTaxResidentOtherThanIndia;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtTaxResidentCountry;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtTaxResidentTINNumber;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtPlaceOfBirth;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtCountryOfBirth;
        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox checkTaxResidentOtherThanIndia;
        protected global::System.Web.UI.HtmlControls.HtmlSelect selectAccountStatementRequirement;
        protected global::System.Web.UI.HtmlControls.HtmlSelect selectReceiveAnnualReport;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divActionTakenBySEBIExplain;
        protected global::System.Web.UI.HtmlControls.HtmlTextArea txtActionTakenBySEBIExplain;
        protected global::System.Web.UI.HtmlControls.HtmlSelect selectActionTakenBySEBI;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanBroker;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divRelativeHavingAccount;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtRelativeAccountName;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtRelativeRelationship;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtRelativeUCC;
        protected global::System.Web.UI.HtmlControls.HtmlSelect selectRelativeHavingAccount;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divInvestFromBorrowedFunds;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtInvestFromBorrowedFundsSources;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtInvestFromBorrowedFundsAmount;
        protected global::System.Web.UI.HtmlControls.HtmlSelect selectInvestFundsFrom;
        protected global::System.Web.UI.HtmlControls.HtmlSelect selectSettlementsRunningAccounts;
        protected global::System.Web.UI.HtmlControls.HtmlButton btnContinue;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divAlertMsg;
        protected global::System.Web.UI.HtmlControls.HtmlImage ImgAadhaar;
        protected global::System.Web.UI.HtmlControls.HtmlImage ImgLivePhotoCaptured;
    }
}
