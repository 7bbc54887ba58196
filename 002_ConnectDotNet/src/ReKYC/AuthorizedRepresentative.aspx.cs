/*
 * Re-KYC step "AuthorizedRepresentative" (ReKYCFunctions.stepAuthorizedRepresentative): the client's
 * authorised representative (name, relation, PAN, mobile, e-mail, address) or none ("Skip", which eSign
 * prints as NA), kept in REKYC_AUTHREP, then the request goes on to its next step. Written after
 * ReActivation/AuthorizedRepresentative, whose handlers only send back to ConfirmDetails.
 */
using System;
using System.Collections.Generic;
using Connect_DotNet.eKYC;
using garvaNor;

namespace Connect_DotNet.ReKYC
{
    public partial class AuthorizedRepresentative : commonPageClass
    {
        protected System.Web.UI.HtmlControls.HtmlInputText txtName, txtRelation, txtPAN, txtMobile, txtEmail, txtAddress;
        protected System.Web.UI.HtmlControls.HtmlInputCheckBox checkSkip;
        protected System.Web.UI.HtmlControls.HtmlGenericControl spanMsg;
        protected System.Web.UI.WebControls.Button btnContinueClick;
        private ssDataTable dtReq;
        private string requestId = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            dtReq = ssFunctions.getDataTable("REKYC_REQUESTS", "subcd=@subcd AND status<>2", new Dictionary<string, object> { { "@subcd", ssApp.oApp.SessionVars.Subcd ?? "" } });
            if (dtReq.Rows.Count < 1 || Session["dtMast"] == null || string.IsNullOrEmpty(ssApp.oApp.SessionVars.Subcd))
            {
                Response.Redirect("ConfirmDetails.aspx");
                return;
            }
            requestId = Convert.ToString(dtReq.Rows[0]["requestId"]);
            ssDataTable dtAuthRep = ssFunctions.getDataTable("REKYC_AUTHREP", "requestId=@id", new Dictionary<string, object> { { "@id", requestId } });
            if (!Page.IsPostBack && !ReKYCFunctions.redirectToLastPage(Response, Convert.ToString(dtReq.Rows[0]["step"]), Request.RawUrl, dtAuthRep.Rows.Count > 0) && dtAuthRep.Rows.Count > 0)
            {
                checkSkip.Checked = Convert.ToString(dtAuthRep.Rows[0]["NAME"]).Trim() == "Skip";
                txtName.Value = checkSkip.Checked ? "" : Convert.ToString(dtAuthRep.Rows[0]["NAME"]).Trim();
                txtRelation.Value = Convert.ToString(dtAuthRep.Rows[0]["Relation"]).Trim();
                txtPAN.Value = Convert.ToString(dtAuthRep.Rows[0]["PAN"]).Trim();
                txtMobile.Value = Convert.ToString(dtAuthRep.Rows[0]["Mobile"]).Trim();
                txtEmail.Value = Convert.ToString(dtAuthRep.Rows[0]["Email"]).Trim();
                txtAddress.Value = Convert.ToString(dtAuthRep.Rows[0]["Address"]).Trim();
            }
        }

        protected void btnContinueClick_Click(object sender, EventArgs e)
        {
            if (!checkSkip.Checked && (txtName.Value.Trim() == "" || !CommonFunctions.IsValidPAN(txtPAN.Value.Trim().ToUpper()) || !CommonFunctions.IsValidMobileNumber(txtMobile.Value.Trim())))
            {
                spanMsg.InnerHtml = "Enter the representative's name, a valid PAN and a 10-digit mobile number (or tick none).";
                return;
            }
            ssDataTable dtAuthRep = ssFunctions.getDataTable("REKYC_AUTHREP", "requestId=@id", new Dictionary<string, object> { { "@id", requestId } });
            if (dtAuthRep.Rows.Count < 1)
            {
                dtAuthRep.ssAppendBlank();
                dtAuthRep.ssReplace("requestId", requestId);
            }
            dtAuthRep.ssReplace("NAME", checkSkip.Checked ? "Skip" : txtName.Value.Trim().ToUpper());
            dtAuthRep.ssReplace("Relation", checkSkip.Checked ? "" : txtRelation.Value.Trim());
            dtAuthRep.ssReplace("PAN", checkSkip.Checked ? "" : txtPAN.Value.Trim().ToUpper());
            dtAuthRep.ssReplace("Mobile", checkSkip.Checked ? "" : txtMobile.Value.Trim());
            dtAuthRep.ssReplace("Email", checkSkip.Checked ? "" : txtEmail.Value.Trim());
            dtAuthRep.ssReplace("Address", checkSkip.Checked ? "" : txtAddress.Value.Trim());
            dtAuthRep.ssReplace("DOB", new DateTime(1900, 1, 1));
            dtAuthRep.ssUpdate();

            string step = Convert.ToString(dtReq.Rows[0]["step"]).Trim();
            if (step == ReKYCFunctions.stepAuthorizedRepresentative)
            {
                step = ReKYCFunctions.getNextStepFromChanges(Convert.ToString(dtReq.Rows[0]["changes"]), step);
                dtReq.ssReplace("step", step);
                dtReq.ssUpdate();
            }
            Response.Redirect(ReKYCFunctions.getRedirectPage(step));
        }
    }
}
