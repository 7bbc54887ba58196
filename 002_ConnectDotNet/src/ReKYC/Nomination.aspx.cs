/*
 * Re-KYC step "Nomination" (ReKYCFunctions.stepNomination; eSign also sends here a client who has neither
 * nominee nor opt-out): the new nominee (name, relation, share 1-100 %, address, contacts, id proof and its copy, date of
 * birth, a minor's guardian with the same) or the opt-out, kept in REKYC_Nominees in the columns eSign reads, then the
 * request goes on to its next step. Written after eKYC/Nomination (which keeps EKYC_Nominees).
 */
using System;
using System.Collections.Generic;
using Connect_DotNet.eKYC;
using garvaNor;

namespace Connect_DotNet.ReKYC
{
    public partial class Nomination : commonPageClass
    {
        /// <summary>
        /// Names, addresses, contacts and id numbers for the nominee and, with GD in front, for the
        /// guardian.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlInputText txtNomineeName, txtRelation, txtPercent, txtAddress, txtAdd2, txtAdd3, txtCity, txtPin, txtState, txtCountry,
            txtMobile, txtEmail, txtIdNumber, txtDOB, txtGDName, txtGDRelation, txtGDAdd1, txtGDAdd2, txtGDAdd3, txtGDCity, txtGDPin, txtGDState, txtGDCountry,
            txtGDMobile, txtGDEmail, txtGDIdNumber;
        protected System.Web.UI.HtmlControls.HtmlSelect selectPrefix, selectIdProof, selectGDPrefix, selectGDIdProof;
        protected System.Web.UI.HtmlControls.HtmlInputCheckBox checkOptOut, checkMinor;
        protected System.Web.UI.HtmlControls.HtmlGenericControl spanMsg;
        protected System.Web.UI.WebControls.Button btnContinueClick;
        private ssDataTable dtReq;
        private string requestId = "";

        /// <summary>
        /// The request is looked up the same way as on the other Re-KYC pages. Without an open
        /// request or session data, the client goes back to ConfirmDetails.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            dtReq = ssFunctions.getDataTable("REKYC_REQUESTS", "subcd=@subcd AND status<>2", new Dictionary<string, object> { { "@subcd", ssApp.oApp.SessionVars.Subcd ?? "" } });
            if (dtReq.Rows.Count < 1 || Session["dtMast"] == null || string.IsNullOrEmpty(ssApp.oApp.SessionVars.Subcd))
            {
                Response.Redirect("ConfirmDetails.aspx");
                return;
            }
            requestId = Convert.ToString(dtReq.Rows[0]["requestId"]);
            ssDataTable dtNominees = ssFunctions.getDataTable("REKYC_Nominees", "requestId=@id", new Dictionary<string, object> { { "@id", requestId } });
            // The form is filled only on the first load, when redirectToLastPage returns false and
            // a nominee row exists. This reads the first row, whatever its nomineeNo.
            if (!Page.IsPostBack && !ReKYCFunctions.redirectToLastPage(Response, Convert.ToString(dtReq.Rows[0]["step"]), Request.RawUrl, dtNominees.Rows.Count > 0) && dtNominees.Rows.Count > 0)
            {
                txtNomineeName.Value = Convert.ToString(dtNominees.Rows[0]["descr"]).Trim();
                txtRelation.Value = Convert.ToString(dtNominees.Rows[0]["relation"]).Trim();
                // The share is read as a decimal, so the box shows its number form, for example
                // 100 or 50.5.
                txtPercent.Value = Convert.ToString(Convert.ToDecimal(dtNominees.Rows[0]["percent"]));
                txtAddress.Value = Convert.ToString(dtNominees.Rows[0]["add1"]).Trim();
                foreach (var field in Texts()) field.Value.Value = Convert.ToString(dtNominees.Rows[0][field.Key]).Trim();
                foreach (var field in Selects()) field.Value.Value = Convert.ToString(dtNominees.Rows[0][field.Key]).Trim();
                checkOptOut.Checked = Convert.ToBoolean(dtNominees.Rows[0]["optOut"]);
                checkMinor.Checked = Convert.ToBoolean(dtNominees.Rows[0]["isMinor"]);
                // The year 1900 is the "no date" value written by the click handler and is shown
                // as empty.
                txtDOB.Value = Convert.ToDateTime(dtNominees.Rows[0]["DOB"]).Year == 1900 ? "" : Convert.ToDateTime(dtNominees.Rows[0]["DOB"]).ToString("yyyy-MM-dd");
            }
        }

        // the nominee's columns (eSign's names) and the inputs they come from, beside descr, relation, percent and add1
        private Dictionary<string, System.Web.UI.HtmlControls.HtmlInputText> Texts() => new Dictionary<string, System.Web.UI.HtmlControls.HtmlInputText> {
            { "Add2", txtAdd2 }, { "Add3", txtAdd3 }, { "City", txtCity }, { "Pin", txtPin }, { "State", txtState }, { "Country", txtCountry }, { "mobile", txtMobile },
            { "email", txtEmail }, { "IdNumber", txtIdNumber }, { "GDdescr", txtGDName }, { "GDrelation", txtGDRelation }, { "GDAdd1", txtGDAdd1 }, { "GDAdd2", txtGDAdd2 },
            { "GDAdd3", txtGDAdd3 }, { "GDCity", txtGDCity }, { "GDPin", txtGDPin }, { "GDState", txtGDState }, { "GDCountry", txtGDCountry }, { "GDmobile", txtGDMobile },
            { "GDemail", txtGDEmail }, { "GDIdNumber", txtGDIdNumber } };
        /// <summary>
        /// The selects' columns, filled and saved in the same way as Texts.
        /// </summary>
        private Dictionary<string, System.Web.UI.HtmlControls.HtmlSelect> Selects() => new Dictionary<string, System.Web.UI.HtmlControls.HtmlSelect> {
            { "prefix", selectPrefix }, { "IdProof", selectIdProof }, { "GDprefix", selectGDPrefix }, { "GDIdProof", selectGDIdProof } };

        protected void btnContinueClick_Click(object sender, EventArgs e)
        {
            // This stays 0 when opting out, because the share check below is skipped and TryParse
            // never runs.
            decimal percent = 0;
            DateTime dob;
            // The date is parsed once because it is used both by the minor check and by the saved
            // DOB.
            bool haveDob = DateTime.TryParse(txtDOB.Value.Trim(), out dob);
            // Each check runs only when opt-out is not ticked.
            if (!checkOptOut.Checked && (txtNomineeName.Value.Trim() == "" || txtRelation.Value.Trim() == ""))
            {
                spanMsg.InnerHtml = "Enter the nominee's name and relation.";
                return;
            }
            // The share must be a number above 0 and at most 100. For example, "100" and "0.5"
            // pass, while "0", "100.5" and "abc" stop here.
            if (!checkOptOut.Checked && (!decimal.TryParse(txtPercent.Value.Trim(), out percent) || percent <= 0 || percent > 100))
            {
                spanMsg.InnerHtml = "The nominee's share must be more than 0 and at most 100 %.";
                return;
            }
            // A minor nominee needs a date that parses and a guardian's name.
            if (!checkOptOut.Checked && checkMinor.Checked && (!haveDob || txtGDName.Value.Trim() == ""))
            {
                spanMsg.InnerHtml = "Enter the minor nominee's date of birth and guardian.";
                return;
            }
            // Only the row with nomineeNo 1 is edited. When it is missing, it is added with that
            // number and this requestId.
            ssDataTable dtNominees = ssFunctions.getDataTable("REKYC_Nominees", "requestId=@id AND nomineeNo='1'", new Dictionary<string, object> { { "@id", requestId } });
            if (dtNominees.Rows.Count < 1)
            {
                dtNominees.ssAppendBlank();
                dtNominees.ssReplace("requestId", requestId);
                dtNominees.ssReplace("nomineeNo", "1");
            }
            // Only the name is cleared on opt-out. The other columns are stored as typed.
            dtNominees.ssReplace("descr", checkOptOut.Checked ? "" : txtNomineeName.Value.Trim().ToUpper());
            dtNominees.ssReplace("relation", txtRelation.Value.Trim());
            dtNominees.ssReplace("percent", percent);
            dtNominees.ssReplace("add1", txtAddress.Value.Trim());
            foreach (var field in Texts()) dtNominees.ssReplace(field.Key, field.Value.Value.Trim());
            foreach (var field in Selects()) dtNominees.ssReplace(field.Key, field.Value.Value);
            dtNominees.ssReplace("optOut", checkOptOut.Checked);
            dtNominees.ssReplace("isMinor", checkMinor.Checked);
            // A date that does not parse is stored as 1 January 1900.
            dtNominees.ssReplace("DOB", haveDob ? dob : new DateTime(1900, 1, 1));
            // "Id" uses the fileIdProof input and the IdFileName and IdFileContent columns. "GDId"
            // uses fileGDIdProof and the GDId columns. With no upload, the stored copy is kept.
            foreach (string file in new[] { "Id", "GDId" })
            {
                var posted = CommonFunctions.getHttpPostedFileInfo(Request.Files["file" + file + "Proof"]);
                if (posted.Count < 1) continue;
                dtNominees.ssReplace(file + "FileName", posted["fileName"]);
                dtNominees.ssReplace(file + "FileContent", posted["fileContentEncodingDefault"]);
            }
            dtNominees.ssUpdate();

            // The step advances only when the request is at this step. Otherwise the client
            // returns to the page of the step already reached.
            string step = Convert.ToString(dtReq.Rows[0]["step"]).Trim();
            if (step == ReKYCFunctions.stepNomination)
            {
                step = ReKYCFunctions.getNextStepFromChanges(Convert.ToString(dtReq.Rows[0]["changes"]), step);
                dtReq.ssReplace("step", step);
                dtReq.ssUpdate();
            }
            Response.Redirect(ReKYCFunctions.getRedirectPage(step));
        }
    }
}
