/*
 * Re-KYC step "BankDetails" (ReKYCFunctions.stepBankDetails): the client's new bank account (IFSC found in
 * BANKMAST, the account number typed twice, its proof and the proof's copy), kept in REKYC_Banks with the
 * columns eSign puts in the form, then the request goes on to its next step. Written after
 * ReActivation/BankDetails, whose handlers only send back to ConfirmDetails.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using Connect_DotNet.eKYC;
using garvaNor;

namespace Connect_DotNet.ReKYC
{
    public partial class BankDetails : commonPageClass
    {
        protected System.Web.UI.HtmlControls.HtmlInputText txtBankIFSC, txtBankAccountNumber, txtConfirmBankAccountNumber, txtAccountName;
        protected System.Web.UI.HtmlControls.HtmlSelect selectAccountType, selectVerification;
        protected System.Web.UI.HtmlControls.HtmlGenericControl spanMsg;
        protected System.Web.UI.WebControls.Button btnContinueClick;
        private ssDataTable dtReq;
        private string requestId = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            // The request is looked up the same way as on the other Re-KYC pages, and the same
            // checks send the client back to ConfirmDetails.
            dtReq = ssFunctions.getDataTable("REKYC_REQUESTS", "subcd=@subcd AND status<>2", new Dictionary<string, object> { { "@subcd", ssApp.oApp.SessionVars.Subcd ?? "" } });
            if (dtReq.Rows.Count < 1 || Session["dtMast"] == null || string.IsNullOrEmpty(ssApp.oApp.SessionVars.Subcd))
            {
                Response.Redirect("ConfirmDetails.aspx");
                return;
            }
            requestId = Convert.ToString(dtReq.Rows[0]["requestId"]);
            ssDataTable dtBanks = ssFunctions.getDataTable("REKYC_Banks", "requestId=@id", new Dictionary<string, object> { { "@id", requestId } });
            // The form is filled only on the first load, when redirectToLastPage returns false and
            // a bank row exists. This reads the first row of any type.
            if (!Page.IsPostBack && !ReKYCFunctions.redirectToLastPage(Response, Convert.ToString(dtReq.Rows[0]["step"]), Request.RawUrl, dtBanks.Rows.Count > 0) && dtBanks.Rows.Count > 0)
            {
                txtBankIFSC.Value = Convert.ToString(dtBanks.Rows[0]["RTGS"]).Trim();
                // Both boxes get the saved number, so the confirmation matches when the form is
                // sent again unchanged.
                txtBankAccountNumber.Value = txtConfirmBankAccountNumber.Value = Convert.ToString(dtBanks.Rows[0]["acNo"]).Trim();
                txtAccountName.Value = Convert.ToString(dtBanks.Rows[0]["acName"]).Trim();
                selectAccountType.Value = Convert.ToString(dtBanks.Rows[0]["acType"]).Trim();
                selectVerification.Value = Convert.ToString(dtBanks.Rows[0]["verification"]).Trim();
            }
        }

        protected void btnContinueClick_Click(object sender, EventArgs e)
        {
            // The IFSC is upper-cased before the BANKMAST lookup, and the same form is stored in
            // RTGS.
            string ifsc = txtBankIFSC.Value.Trim().ToUpper();
            string acNo = txtBankAccountNumber.Value.Trim();
            DataTable dtBank = ssFunctions.getDataTable("BANKMAST", "RTGS=@ifsc", new Dictionary<string, object> { { "@ifsc", ifsc } }, "BANKCD,DESCR,MICRNO");
            if (dtBank.Rows.Count < 1)
            {
                // The typed IFSC is HTML-encoded because it is echoed into the page.
                spanMsg.InnerHtml = "No bank has the IFSC " + HttpUtility.HtmlEncode(ifsc) + ".";
                return;
            }
            // This rejects an empty account number as well as one that differs from its
            // confirmation.
            if (acNo == "" || acNo != txtConfirmBankAccountNumber.Value.Trim())
            {
                spanMsg.InnerHtml = "The account number and its confirmation differ.";
                return;
            }
            // Only the Primary row is edited. When there is none, a row with this requestId and
            // type Primary is added first.
            ssDataTable dtBanks = ssFunctions.getDataTable("REKYC_Banks", "requestId=@id AND type='Primary'", new Dictionary<string, object> { { "@id", requestId } });
            if (dtBanks.Rows.Count < 1)
            {
                dtBanks.ssAppendBlank();
                dtBanks.ssReplace("requestId", requestId);
                dtBanks.ssReplace("type", "Primary");
            }
            // The bank code, name and MICR come from the first BANKMAST row for the IFSC.
            dtBanks.ssReplace("bankcd", Convert.ToString(dtBank.Rows[0]["BANKCD"]).Trim());
            dtBanks.ssReplace("bank", Convert.ToString(dtBank.Rows[0]["DESCR"]).Trim());
            dtBanks.ssReplace("RTGS", ifsc);
            dtBanks.ssReplace("MICR", Convert.ToString(dtBank.Rows[0]["MICRNO"]).Trim());
            dtBanks.ssReplace("acName", txtAccountName.Value.Trim());
            dtBanks.ssReplace("acNo", acNo);
            dtBanks.ssReplace("acType", selectAccountType.Value);
            dtBanks.ssReplace("verification", selectVerification.Value);
            // The proof copy is optional. With no upload, the stored name and content stay as they
            // were.
            var proof = CommonFunctions.getHttpPostedFileInfo(Request.Files["fileVerification"]);
            if (proof.Count > 0)
            {
                dtBanks.ssReplace("verificationFileName", proof["fileName"]);
                dtBanks.ssReplace("verificationFileContent", proof["fileContentEncodingDefault"]);
            }
            dtBanks.ssUpdate();

            // The step advances only when the request is at this step. Otherwise the client is
            // sent to the page of the step already reached.
            string step = Convert.ToString(dtReq.Rows[0]["step"]).Trim();
            if (step == ReKYCFunctions.stepBankDetails)
            {
                step = ReKYCFunctions.getNextStepFromChanges(Convert.ToString(dtReq.Rows[0]["changes"]), step);
                dtReq.ssReplace("step", step);
                dtReq.ssUpdate();
            }
            Response.Redirect(ReKYCFunctions.getRedirectPage(step));
        }
    }
}
