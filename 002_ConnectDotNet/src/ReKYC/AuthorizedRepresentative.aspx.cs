/*
 * Re-KYC step "AuthorizedRepresentative" (ReKYCFunctions.stepAuthorizedRepresentative): the client's
 * authorised representative (name, KYC number, relation, parents, date of birth, gender, nationality, PAN,
 * Aadhaar, mobile, e-mail, address; copies of photo, signature, PAN and Aadhaar) or none ("Skip", which eSign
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
        protected System.Web.UI.HtmlControls.HtmlInputText txtName, txtRelation, txtPAN, txtMobile, txtEmail, txtAddress, txtKYCNo, txtFatherSpouseName, txtMotherName,
            txtDOB, txtNationality, txtAadhaar;
        protected System.Web.UI.HtmlControls.HtmlSelect selectGender;
        protected System.Web.UI.HtmlControls.HtmlInputCheckBox checkSkip;
        protected System.Web.UI.HtmlControls.HtmlGenericControl spanMsg;
        protected System.Web.UI.WebControls.Button btnContinueClick;
        /// <summary>
        /// Set in Page_Load and reused by the click handler, so both work on the same open request
        /// row and id.
        /// </summary>
        private ssDataTable dtReq;
        private string requestId = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            // The open request is the session client's row whose status is not 2. A null Subcd is
            // passed as "" so the parameter always has a value.
            dtReq = ssFunctions.getDataTable("REKYC_REQUESTS", "subcd=@subcd AND status<>2", new Dictionary<string, object> { { "@subcd", ssApp.oApp.SessionVars.Subcd ?? "" } });
            // With no open request, no dtMast in the session or no client code, the client is sent
            // back to ConfirmDetails and nothing else on the page runs.
            if (dtReq.Rows.Count < 1 || Session["dtMast"] == null || string.IsNullOrEmpty(ssApp.oApp.SessionVars.Subcd))
            {
                Response.Redirect("ConfirmDetails.aspx");
                return;
            }
            requestId = Convert.ToString(dtReq.Rows[0]["requestId"]);
            ssDataTable dtAuthRep = ssFunctions.getDataTable("REKYC_AUTHREP", "requestId=@id", new Dictionary<string, object> { { "@id", requestId } });
            // Runs only on the first load. The form is filled only when redirectToLastPage returns
            // false and a saved row exists. The last argument tells it whether this step already
            // has data.
            if (!Page.IsPostBack && !ReKYCFunctions.redirectToLastPage(Response, Convert.ToString(dtReq.Rows[0]["step"]), Request.RawUrl, dtAuthRep.Rows.Count > 0) && dtAuthRep.Rows.Count > 0)
            {
                // "Skip" in NAME marks "no representative". The name box is left empty, and the
                // other columns were cleared when it was saved.
                checkSkip.Checked = Convert.ToString(dtAuthRep.Rows[0]["NAME"]).Trim() == "Skip";
                txtName.Value = checkSkip.Checked ? "" : Convert.ToString(dtAuthRep.Rows[0]["NAME"]).Trim();
                txtRelation.Value = Convert.ToString(dtAuthRep.Rows[0]["Relation"]).Trim();
                txtPAN.Value = Convert.ToString(dtAuthRep.Rows[0]["PAN"]).Trim();
                txtMobile.Value = Convert.ToString(dtAuthRep.Rows[0]["Mobile"]).Trim();
                txtEmail.Value = Convert.ToString(dtAuthRep.Rows[0]["Email"]).Trim();
                txtAddress.Value = Convert.ToString(dtAuthRep.Rows[0]["Address"]).Trim();
                foreach (var field in Texts()) field.Value.Value = Convert.ToString(dtAuthRep.Rows[0][field.Key]).Trim();
                selectGender.Value = Convert.ToString(dtAuthRep.Rows[0]["Gender"]).Trim();
                // 1900 is the year the click handler writes when there is no date, so it is shown
                // as an empty box.
                txtDOB.Value = Convert.ToDateTime(dtAuthRep.Rows[0]["DOB"]).Year == 1900 ? "" : Convert.ToDateTime(dtAuthRep.Rows[0]["DOB"]).ToString("yyyy-MM-dd");
            }
        }

        // the representative's columns (eSign's names) and the inputs they come from, beside those kept one by one
        private Dictionary<string, System.Web.UI.HtmlControls.HtmlInputText> Texts() => new Dictionary<string, System.Web.UI.HtmlControls.HtmlInputText> {
            { "KYCNO", txtKYCNo }, { "FatherSpouseName", txtFatherSpouseName }, { "MotherName", txtMotherName }, { "Nationality", txtNationality }, { "AADHAAR", txtAadhaar } };

        protected void btnContinueClick_Click(object sender, EventArgs e)
        {
            DateTime dob;
            // The name, PAN and mobile checks run only when "none" is not ticked.
            if (!checkSkip.Checked && (txtName.Value.Trim() == "" || !CommonFunctions.IsValidPAN(txtPAN.Value.Trim().ToUpper()) || !CommonFunctions.IsValidMobileNumber(txtMobile.Value.Trim())))
            {
                spanMsg.InnerHtml = "Enter the representative's name, a valid PAN and a 10-digit mobile number (or tick none).";
                return;
            }
            // The row is read again here. If there is none, a blank row keyed by requestId is
            // added and then filled in the same way as an existing one.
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
            // When "none" is ticked or the date does not parse, the date is stored as 1 January
            // 1900, which Page_Load shows as empty.
            dtAuthRep.ssReplace("DOB", !checkSkip.Checked && DateTime.TryParse(txtDOB.Value.Trim(), out dob) ? dob : new DateTime(1900, 1, 1));
            foreach (var field in Texts()) dtAuthRep.ssReplace(field.Key, checkSkip.Checked ? "" : field.Value.Value.Trim());
            dtAuthRep.ssReplace("Gender", checkSkip.Checked ? "" : selectGender.Value);
            // Each name maps to an input and two columns, for example "PAN" maps to filePAN,
            // PANFileName and PANFileContent. When no file is posted and "none" is not ticked, the
            // stored copy is kept. When "none" is ticked, the copies are cleared.
            foreach (string file in new[] { "Photo", "Signature", "PAN", "Aadhaar" })
            {
                var posted = CommonFunctions.getHttpPostedFileInfo(Request.Files["file" + file]);
                if (posted.Count < 1 && !checkSkip.Checked) continue;
                dtAuthRep.ssReplace(file + "FileName", checkSkip.Checked ? "" : posted["fileName"]);
                dtAuthRep.ssReplace(file + "FileContent", checkSkip.Checked ? "" : posted["fileContentEncodingDefault"]);
            }
            dtAuthRep.ssUpdate();

            // The step moves on only when the request is still at this step, so a client editing
            // it from a later step is sent back to the step already reached.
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
