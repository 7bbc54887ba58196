/*
 * Re-KYC step "Nomination" (ReKYCFunctions.stepNomination; eSign also sends here a client who has neither
 * nominee nor opt-out): the new nominee (name, relation, share 1-100 %, address) kept in REKYC_Nominees (as descr, relation, percent, add1: the columns eSign reads),
 * then the request goes on to its next step. Written after eKYC/Nomination (which keeps EKYC_Nominees).
 */
using System;
using System.Collections.Generic;
using Connect_DotNet.eKYC;
using garvaNor;

namespace Connect_DotNet.ReKYC
{
    public partial class Nomination : commonPageClass
    {
        protected System.Web.UI.HtmlControls.HtmlInputText txtNomineeName, txtRelation, txtPercent, txtAddress;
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
            ssDataTable dtNominees = ssFunctions.getDataTable("REKYC_Nominees", "requestId=@id", new Dictionary<string, object> { { "@id", requestId } });
            if (!Page.IsPostBack && !ReKYCFunctions.redirectToLastPage(Response, Convert.ToString(dtReq.Rows[0]["step"]), Request.RawUrl, dtNominees.Rows.Count > 0) && dtNominees.Rows.Count > 0)
            {
                txtNomineeName.Value = Convert.ToString(dtNominees.Rows[0]["descr"]).Trim();
                txtRelation.Value = Convert.ToString(dtNominees.Rows[0]["relation"]).Trim();
                txtPercent.Value = Convert.ToString(Convert.ToDecimal(dtNominees.Rows[0]["percent"]));
                txtAddress.Value = Convert.ToString(dtNominees.Rows[0]["add1"]).Trim();
            }
        }

        protected void btnContinueClick_Click(object sender, EventArgs e)
        {
            decimal percent;
            if (txtNomineeName.Value.Trim() == "" || txtRelation.Value.Trim() == "")
            {
                spanMsg.InnerHtml = "Enter the nominee's name and relation.";
                return;
            }
            if (!decimal.TryParse(txtPercent.Value.Trim(), out percent) || percent <= 0 || percent > 100)
            {
                spanMsg.InnerHtml = "The nominee's share must be more than 0 and at most 100 %.";
                return;
            }
            ssDataTable dtNominees = ssFunctions.getDataTable("REKYC_Nominees", "requestId=@id AND nomineeNo='1'", new Dictionary<string, object> { { "@id", requestId } });
            if (dtNominees.Rows.Count < 1)
            {
                dtNominees.ssAppendBlank();
                dtNominees.ssReplace("requestId", requestId);
                dtNominees.ssReplace("nomineeNo", "1");
            }
            dtNominees.ssReplace("descr", txtNomineeName.Value.Trim().ToUpper());
            dtNominees.ssReplace("relation", txtRelation.Value.Trim());
            dtNominees.ssReplace("percent", percent);
            dtNominees.ssReplace("add1", txtAddress.Value.Trim());
            dtNominees.ssUpdate();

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
