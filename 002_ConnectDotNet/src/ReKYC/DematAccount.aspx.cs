/*
 * Re-KYC step "DematAccount" (ReKYCFunctions.stepDematAccount, for the changes DP and DDPI): the new demat
 * account (DP id IN + 6 digits or 8 digits, 8-digit client id; DP name from DPMAST; a copy of its client
 * master list) kept in REKYC_DP, and for DDPI the request's DDPI flag with that account, then the request
 * goes on to its next step. Written after ReActivation/dematAccount, whose handlers only send back to
 * ConfirmDetails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Connect_DotNet.eKYC;
using garvaNor;

namespace Connect_DotNet.ReKYC
{
    public partial class DematAccount : commonPageClass
    {
        protected System.Web.UI.HtmlControls.HtmlInputText txtDPID, txtClientId;
        protected System.Web.UI.HtmlControls.HtmlInputCheckBox checkDDPI;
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
            ssDataTable dtDP = ssFunctions.getDataTable("REKYC_DP", "requestId=@id", new Dictionary<string, object> { { "@id", requestId } });
            // Counts as saved data when a DP row exists or the request's DDPI flag is already set.
            bool haveInfo = dtDP.Rows.Count > 0 || Convert.ToBoolean(dtReq.Rows[0]["DDPI"]);
            // There is no row check here. The boxes take the DP row's values when it exists, and
            // otherwise the DDPI account stored on the request.
            if (!Page.IsPostBack && !ReKYCFunctions.redirectToLastPage(Response, Convert.ToString(dtReq.Rows[0]["step"]), Request.RawUrl, haveInfo))
            {
                txtDPID.Value = dtDP.Rows.Count > 0 ? Convert.ToString(dtDP.Rows[0]["DPID"]).Trim() : Convert.ToString(dtReq.Rows[0]["DDPIDPID"]).Trim();
                txtClientId.Value = dtDP.Rows.Count > 0 ? Convert.ToString(dtDP.Rows[0]["clientId"]).Trim() : Convert.ToString(dtReq.Rows[0]["DDPIClientID"]).Trim();
                checkDDPI.Checked = Convert.ToBoolean(dtReq.Rows[0]["DDPI"]);
            }
        }

        protected void btnContinueClick_Click(object sender, EventArgs e)
        {
            // Changes are a comma-separated list, and Contains matches whole items. For example,
            // "DP,DDPI" gives ["DP","DDPI"], and both blocks below run.
            string[] changes = Convert.ToString(dtReq.Rows[0]["changes"]).Split(',');
            string dpId = txtDPID.Value.Trim().ToUpper();
            string clientId = txtClientId.Value.Trim();
            // After upper-casing, "in123456" and "12345678" pass as DP ids. "IN12345" fails, and
            // so does a client id that is not exactly 8 digits.
            if (!Regex.IsMatch(dpId, @"^(IN[0-9]{6}|[0-9]{8})$") || !Regex.IsMatch(clientId, @"^[0-9]{8}$"))
            {
                spanMsg.InnerHtml = "Enter the DP id (IN and 6 digits, or 8 digits) and the 8-digit client id.";
                return;
            }
            if (changes.Contains("DDPI") && !checkDDPI.Checked)
            {
                spanMsg.InnerHtml = "Tick DDPI to give the DDPI you asked for.";
                return;
            }
            // The DP row is written only for the DP change. DPName comes from DPMAST by DP id.
            if (changes.Contains("DP"))
            {
                ssDataTable dtDP = ssFunctions.getDataTable("REKYC_DP", "requestId=@id AND type='Primary'", new Dictionary<string, object> { { "@id", requestId } });
                if (dtDP.Rows.Count < 1)
                {
                    dtDP.ssAppendBlank();
                    dtDP.ssReplace("requestId", requestId);
                    dtDP.ssReplace("type", "Primary");
                }
                dtDP.ssReplace("DPID", dpId);
                dtDP.ssReplace("clientId", clientId);
                dtDP.ssReplace("DPName", ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("DPMAST"), "DESCR", "DPID=@dpid",
                    new Dictionary<string, object> { { "@dpid", dpId } }).Trim());
                dtDP.ssReplace("dpStatus", "Active");
                var clientMaster = CommonFunctions.getHttpPostedFileInfo(Request.Files["fileClientMaster"]);
                if (clientMaster.Count > 0)
                {
                    dtDP.ssReplace("clientMasterFileName", clientMaster["fileName"]);
                    dtDP.ssReplace("clientMasterFileContent", clientMaster["fileContentEncodingDefault"]);
                }
                dtDP.ssUpdate();
            }
            // These DDPI columns are set on dtReq and saved by its ssUpdate below, together with
            // the step.
            if (changes.Contains("DDPI"))
            {
                dtReq.ssReplace("DDPI", true);
                dtReq.ssReplace("DDPIDPID", dpId);
                dtReq.ssReplace("DDPIClientID", clientId);
            }

            // The request is saved on every click, because the DDPI values may have changed even
            // when the step stays the same. The step changes only when the request is at this
            // step.
            string step = Convert.ToString(dtReq.Rows[0]["step"]).Trim();
            if (step == ReKYCFunctions.stepDematAccount)
                step = ReKYCFunctions.getNextStepFromChanges(string.Join(",", changes), step);
            dtReq.ssReplace("step", step);
            dtReq.ssUpdate();
            Response.Redirect(ReKYCFunctions.getRedirectPage(step));
        }
    }
}
