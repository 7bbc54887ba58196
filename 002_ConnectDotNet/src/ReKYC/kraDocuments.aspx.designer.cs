namespace Connect_DotNet.ReKYC
{
    public partial class kraDocuments
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtName;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divPANcard;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divPhoto;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divAadhaar;
        protected global::System.Web.UI.HtmlControls.HtmlImage ImgAadhaar;
        protected global::System.Web.UI.HtmlControls.HtmlImage ImgLivePhotoCaptured;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divLoading;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnDigiLockerDocs;
        protected global::System.Web.UI.WebControls.Button btnSubmitRequest;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnMsgModalOpen;
    }
}
