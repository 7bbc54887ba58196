// The server controls of takePhoto.aspx (written from the names its code uses).
namespace Connect_DotNet.ReKYC
{
    public partial class takePhoto
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.UpdatePanel UpdatePanel2;
        protected global::System.Web.UI.WebControls.Button btnContinueClick;
        protected global::System.Web.UI.HtmlControls.HtmlImage ImgAadhaar;
        protected global::System.Web.UI.HtmlControls.HtmlImage ImgLivePhotoCaptured;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl btnSaveOnly;
        protected global::System.Web.UI.HtmlControls.HtmlImage capturedImage;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divCapturedPhoto;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divContinueNext;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divSaveButtons;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl hFullName;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnActualAspectRatio;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnActualHeight;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnActualWidth;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnBtnContinueClicked;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnImage;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkAuthorizedRepresentative;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkBankDetails;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkChooseParameters;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkContact;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkDematAccount;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkDigiLocker;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkIncomeProfile;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkManuallyProcessing;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkNomination;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkTradingPreference;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkUploadDocuments;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanAadhaar;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanAddress;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanDOB;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanEmail;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanManuallyProcessing;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanMobile;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanPAN;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanUCC;
    }
}
