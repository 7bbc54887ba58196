/*
 * Shows the brokerage plans an eKYC applicant can pick and saves the choice. Page_Load first
 * checks the session's ekycId and the stored request row. Unless the request is unfinished and at
 * the "Upload documents" step, it sends the user to OpenAccount.aspx or eSign.aspx. On the first
 * load it renders one card with a radio button for each EKYCBRKG row. The continue handler reads
 * the chosen plan from hdnSelectedScheme, writes it to the request's brokerageScheme column and
 * moves on to eSign.aspx, using the ekycId that Page_Load set earlier in the same postback.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Connect_DotNet.eKYC
{
    public partial class brokerageScheme : System.Web.UI.Page
    {
        private string ekycId = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            ekycId = Convert.ToString(Session["ekycId"]);

            if (String.IsNullOrEmpty(ekycId))
                Response.Redirect("OpenAccount.aspx");
            else
            {
                var dtEKYC_REQUESTS = eKYCfunctions.getEkycRequestDt(ekycId);
                // These checks also run on postbacks, and Response.Redirect ends the request, so a
                // request that has moved past this step is sent away before the button handler can
                // rewrite its plan.
                if (dtEKYC_REQUESTS.Rows.Count < 1)
                    Response.Redirect("OpenAccount.aspx");
                else if (eKYCconst.statusSuccessArray.Contains(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["status"])))
                    Response.Redirect("OpenAccount.aspx");
                else if (Convert.ToString(dtEKYC_REQUESTS.Rows[0]["step"]) != "Upload documents")
                    Response.Redirect("eSign.aspx");
                else
                {
                    if (!Page.IsPostBack)
                    {
                        string schemesHTML = "";

                        string html = "SELECT * FROM " + ssConnApp.oApp.cAdminDbName + ".dbo.EKYCBRKG WHERE BasketCd<>''";
                        System.Data.SqlClient.SqlCommand oCommand = new System.Data.SqlClient.SqlCommand(html, ssConnApp.oApp.oDbEngine.oConnection);
                        // A timeout of 0 lets the query run without a time limit.
                        oCommand.CommandTimeout = 0;
                        System.Data.SqlClient.SqlDataAdapter oAdapter = new System.Data.SqlClient.SqlDataAdapter(oCommand);
                        System.Data.DataTable dt = new System.Data.DataTable();
                        oAdapter.Fill(dt);
                        // With no plans configured, the plan step is skipped and the user goes
                        // straight to eSign.aspx.
                        if (dt.Rows.Count < 1)
                        {
                            Response.Redirect("eSign.aspx");
                        }
                        else
                        {
                            foreach (System.Data.DataRow dr in dt.Rows)
                            {
                                string schemeName = Convert.ToString(dr["BasketCd"]);
                                string header_body = eKYCfunctions.replaceHTMLTemplateHEADBODY(Convert.ToString(dr["Html"]));

                                // BasketCd feeds the card's data-scheme, the radio value and its
                                // id: "Gold" gives id "schemeGold" and the label "Select Gold
                                // Plan". All radios share the name "scheme", so only one can be
                                // checked at a time.
                                string schemeHtml = $@"<div class=""scheme-card"" data-scheme=""{schemeName}"">
                                    {header_body}
                                    <div class=""radio-wrapper"">
                                        <input type=""radio"" name=""scheme"" value=""{schemeName}"" id=""scheme{schemeName}"" class=""radio-input"">
                                        <label for=""scheme{schemeName}"" class=""radio-label"">Select {schemeName} Plan</label>
                                    </div>
                                </div> ";
                                // Cards are appended in the order the query returns the rows.
                                schemesHTML += schemeHtml;
                            }
                            schemesGrid.InnerHtml = schemesHTML;
                        }
                    }
                }
            }
        }

        protected void btnContinueClick_Click(object sender, EventArgs e)
        {
            var dtEKYC_REQUESTS = eKYCfunctions.getEkycRequestDt(ekycId);
            // A missing request or an empty selection reloads the same URL, so the user can choose
            // again.
            if (dtEKYC_REQUESTS.Rows.Count < 1 || String.IsNullOrEmpty(hdnSelectedScheme.Value))
                Response.Redirect(Request.RawUrl);
            else
            {
                dtEKYC_REQUESTS.ssReplace("brokerageScheme", hdnSelectedScheme.Value);
                dtEKYC_REQUESTS.ssUpdate();

                Response.Redirect("eSign.aspx");
            }
        }
    }
}
