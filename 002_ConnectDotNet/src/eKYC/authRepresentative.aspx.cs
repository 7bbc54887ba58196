/*
 * The wizard's step after dematAccount (eKYCfunctions.getRedirectPage("Demat Account")): the
 * authorised representative. The program held no page for it; this one records that the applicant
 * has none (an EKYC_AUTHREP row with NAME "Skip", which eSign reads) and moves the step on to
 * "Authorized Representative", like the other steps do.
 */
using System;
using System.Collections.Generic;

namespace Connect_DotNet.eKYC
{
    public partial class authRepresentative : System.Web.UI.Page
    {
        string ekycId = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            ekycId = Convert.ToString(Session["ekycId"]);
            if (String.IsNullOrEmpty(ekycId)) Response.Redirect(eKYCconst.startPage);
        }

        protected void btnContinueClick_Click(object sender, EventArgs e)
        {
            garvaNor.ssDataTable dtEKYC_REQUESTS = eKYCfunctions.getEkycRequestDt(ekycId);
            if (dtEKYC_REQUESTS.Rows.Count < 1) Response.Redirect(eKYCconst.startPage);

            garvaNor.ssDataTable dtEKYC_AUTHREP = garvaNor.ssFunctions.getDataTable("EKYC_AUTHREP", "ekycId=@ekycId", new Dictionary<string, object>() { { "@ekycId", ekycId } });
            if (dtEKYC_AUTHREP.Rows.Count < 1)
            {
                dtEKYC_AUTHREP.ssAppendBlank();
                dtEKYC_AUTHREP.ssReplace("ekycId", ekycId);
            }
            dtEKYC_AUTHREP.ssReplace("NAME", "Skip");
            dtEKYC_AUTHREP.ssUpdate();

            if (Convert.ToString(dtEKYC_REQUESTS.Rows[0]["step"]) == eKYCconst.stepDematAccount)
            {
                dtEKYC_REQUESTS.ssReplace("step", eKYCconst.stepAuthorizedRepresentative);
                dtEKYC_REQUESTS.ssUpdate();
                Response.Redirect(eKYCfunctions.getRedirectPage(eKYCconst.stepAuthorizedRepresentative));
            }
            else
                Response.Redirect(eKYCfunctions.getRedirectPage(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["step"])));
        }
    }
}
