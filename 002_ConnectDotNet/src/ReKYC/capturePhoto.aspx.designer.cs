namespace Connect_DotNet.ReKYC
{
    public partial class capturePhoto
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.UpdatePanel UpdatePanel2;
        protected global::System.Web.UI.WebControls.Button btnContinueClick;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnBtnContinueClicked;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divCapturedPhoto;
        protected global::System.Web.UI.HtmlControls.HtmlImage capturedImage;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl span1;
        protected global::System.Web.UI.HtmlControls.HtmlButton btnSaveContinue;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divAlertMsg;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnImage;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnActualWidth;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnActualHeight;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnActualAspectRatio;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnCaptureBoxWidth;
        protected global::System.Web.UI.HtmlControls.HtmlImage ImgAadhaar;
        protected global::System.Web.UI.HtmlControls.HtmlImage ImgLivePhotoCaptured;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl hFullName;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanDOB;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanMobile;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanEmail;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanPermanentAddress;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanCorrespondenceAddress;
    }
}
