// The controls of DigiLockerKYC.aspx (the page came without a designer file).
namespace Connect_DotNet.ReActivation
{
    public partial class DigiLockerKYC
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanBrokerName;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanPAN;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanName;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanAadhaar;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnMsgModalOpen;
    }
}
