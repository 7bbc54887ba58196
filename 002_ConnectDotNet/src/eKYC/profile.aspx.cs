/*
 * Code-behind for the eKYC profile page, which restores and saves the applicant's personal,
 * parental, introducer, financial and FATCA details for the request whose id is held in session.
 * Page_Load reads that id into the ekycId field and calls bindData on every request; ASP.NET runs
 * Page_Load before the Continue click handler, so the handler can rely on the field. bindData
 * fills the form from the saved request row only on the first GET, but shows the header details
 * and photos on every request. btnContinueClick_Click reloads the row, copies the form into it,
 * advances the step from "Photo Captured" to "Profile" when it applies, saves, and redirects to
 * the page for the resulting step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Compression;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using garvaNor;

namespace Connect_DotNet.eKYC
{
    public partial class profile : System.Web.UI.Page
    {
        /// <summary>
        /// Set from session on every request, since a new page instance is created per request; an
        /// empty value never reaches bindData because of the redirect below.
        /// </summary>
        string ekycId = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            ekycId = Convert.ToString(Session["ekycId"]);

            // The one-argument Response.Redirect ends the response, so a missing or empty session
            // id stops processing here.
            if (string.IsNullOrEmpty(ekycId))
                Response.Redirect("OpenAccount.aspx");

            bindData();
        }

        private void bindData()
        {
            // The broker name comes from the "descr" column of the admin database's colist row
            // where co is "01", and is written into the page as HTML.
            string brokerageName = ssCon.Db().getSingleFieldParameterized(ssCon.vars().cAdminDbName + "..colist", "descr", "co=@co", new Dictionary<string, object>() { { "@co", "01" } });
            spanBroker.InnerHtml = brokerageName;

            ssDataTable dt = eKYCfunctions.getEkycRequestDt(ekycId);

            // The request row is required on every request, including postbacks, because the
            // header fields further down read Rows[0].
            if (dt.Rows.Count < 1)
                Response.Redirect("OpenAccount.aspx");

            // Restoring saved values only on the first load keeps postbacks from overwriting what
            // the user has just typed or selected.
            if (!this.Page.IsPostBack)
            {
                string maritalStatus = Convert.ToString(dt.Rows[0]["maritalStatus"]).Trim();

                eKYCfunctions.redirectToLastPage(Response, Convert.ToString(dt.Rows[0]["step"]), Request.RawUrl, maritalStatus);

                eKYCfunctions.bindIntroducerTypesDDL(cmbIntroducerType);

                // Saved fields are restored only when maritalStatus holds a value; a row with an
                // empty maritalStatus leaves every control at its markup default.
                if (!string.IsNullOrEmpty(maritalStatus))
                {
                    // Setting SelectedValue to a value absent from the list throws, so an unknown
                    // stored status is ignored.
                    if (rdblMaritalStatus.Items.FindByValue(maritalStatus) != null)
                        rdblMaritalStatus.SelectedValue = maritalStatus;

                    txtFatherFirstName.Value = Convert.ToString(dt.Rows[0]["fatherFirstName"]);
                    txtFatherMiddleName.Value = Convert.ToString(dt.Rows[0]["fatherMiddleName"]);
                    txtFatherLastName.Value = Convert.ToString(dt.Rows[0]["fatherLastName"]);

                    txtMotherFirstName.Value = Convert.ToString(dt.Rows[0]["motherFirstName"]);
                    txtMotherMiddleName.Value = Convert.ToString(dt.Rows[0]["motherMiddleName"]);
                    txtMotherLastName.Value = Convert.ToString(dt.Rows[0]["motherLastName"]);

                    txtIntroducerCode.Value = Convert.ToString(dt.Rows[0]["introducerCode"]);
                    string introducerType = Convert.ToString(dt.Rows[0]["introducerType"]);
                    // The introducer code box is shown only alongside a saved type; with no type,
                    // the code is also cleared so the two stay in step.
                    if (!string.IsNullOrEmpty(introducerType))
                    {
                        cmbIntroducerType.SelectedValue = introducerType;
                        divIntroducerCode.Style.Add("display", "block");
                    }
                    else
                    {
                        txtIntroducerCode.Value = "";
                        divIntroducerCode.Style.Add("display", "none");
                    }

                    txtAnnualIncome.Value = Convert.ToString(dt.Rows[0]["annualIncome"]);
                    txtTradingExperience.Value = Convert.ToString(dt.Rows[0]["tradingExperience"]);
                    selectOccupation.Value = Convert.ToString(dt.Rows[0]["occupation"]);

                    // The birth-place and tax-residency fields are filled and shown only when the
                    // saved FATCA flag is true; otherwise their section stays hidden and empty.
                    if (Convert.ToBoolean(dt.Rows[0]["FATCAStatus"]))
                    {
                        selectFATCAStatus.Value = "Yes";
                        divFATCA.Style.Add("display", "block");

                        txtPlaceOfBirth.Value = Convert.ToString(dt.Rows[0]["PlaceOfBirth"]).Trim();
                        txtCountryOfBirth.Value = Convert.ToString(dt.Rows[0]["CountryOfBirth"]).Trim();

                        selectTaxResidentOtherThanIndia.Value = Convert.ToBoolean(dt.Rows[0]["taxResOthCountry"]) ? "Yes" : "No";
                        if (selectTaxResidentOtherThanIndia.Value == "Yes")
                        {
                            divTaxResidentOtherThanIndia.Style.Add("display", "block");

                            txtTaxResidentCountry.Value = Convert.ToString(dt.Rows[0]["TaxResCountry"]).Trim();
                            txtTaxResidentTINNumber.Value = Convert.ToString(dt.Rows[0]["TaxResTIN"]).Trim();
                        }
                    }

                    checkPoliticallyExposed.Checked = Convert.ToBoolean(dt.Rows[0]["poltExposed"]);
                    selectAccountStatementRequirement.Value = Convert.ToString(dt.Rows[0]["AcntStmntReq"]).Trim();
                    selectReceiveAnnualReport.Value = Convert.ToString(dt.Rows[0]["annualReportFlag"]).Trim();

                    selectSettlementsRunningAccounts.Value = Convert.ToString(dt.Rows[0]["SettlementsRunAcnt"]).Trim();

                    // Anything other than an exact "Yes" after trimming, such as "" or "yes", is
                    // shown as "No".
                    selectActionTakenBySEBI.Value = (Convert.ToString(dt.Rows[0]["ActionTakenBySEBI"]).Trim() == "Yes") ? "Yes" : "No";
                    // The explanation text is restored either way, but its section becomes visible
                    // only for "Yes".
                    txtActionTakenBySEBIExplain.Value = Convert.ToString(dt.Rows[0]["ActionBySEBIExplain"]).Trim();
                    if (selectActionTakenBySEBI.Value == "Yes") divActionTakenBySEBIExplain.Style.Add("display", "block");

                    selectRelativeHavingAccount.Value = (Convert.ToString(dt.Rows[0]["RelativeHavingAccount"]).Trim() == "Yes") ? "Yes" : "No";
                    txtRelativeAccountName.Value = Convert.ToString(dt.Rows[0]["RelativeName"]).Trim();
                    txtRelativeRelationship.Value = Convert.ToString(dt.Rows[0]["RelativeRelationship"]).Trim();
                    txtRelativeUCC.Value = Convert.ToString(dt.Rows[0]["RelativeUCC"]).Trim();
                    if (selectRelativeHavingAccount.Value == "Yes") divRelativeHavingAccount.Style.Add("display", "block");

                    // Any stored value other than "Borrowed Funds", including an empty one, is
                    // shown as "Own Funds".
                    selectInvestFundsFrom.Value = (Convert.ToString(dt.Rows[0]["InvestFundsFrom"]).Trim() == "Borrowed Funds") ? "Borrowed Funds" : "Own Funds";
                    txtInvestFromBorrowedFundsSources.Value = Convert.ToString(dt.Rows[0]["BorrowedFundsSources"]).Trim();
                    txtInvestFromBorrowedFundsAmount.Value = Convert.ToString(dt.Rows[0]["BorrowedFundsAmount"]);
                    if (selectInvestFundsFrom.Value == "Borrowed Funds") divInvestFromBorrowedFunds.Style.Add("display", "block");
                }
            }

            // The middle name and its leading space are added only when it is non-empty, e.g. "A",
            // "", "B" gives "A B" and "A", "M", "B" gives "A M B".
            hFullName.InnerText = Convert.ToString(dt.Rows[0]["firstName"]) +
                                    (string.IsNullOrEmpty(Convert.ToString(dt.Rows[0]["middleName"])) ? "" : (" " + Convert.ToString(dt.Rows[0]["middleName"]))) + " " +
                                    Convert.ToString(dt.Rows[0]["lastName"]);
            // Shown as day-month-year, e.g. 5 March 1990 becomes "05-03-1990".
            spanDOB.InnerHtml = Convert.ToDateTime(dt.Rows[0]["Birthdate"]).ToString("dd-MM-yyyy");
            spanMobile.InnerText = Convert.ToString(dt.Rows[0]["mobile"]);
            spanEmail.InnerText = Convert.ToString(dt.Rows[0]["email"]);

            ssDataTable dtAddress = ssFunctions.getDataTable("EKYC_Address", "ekycId=@ekycId", new Dictionary<string, object>() { { "@ekycId", ekycId } }, "");

            // Both images start as the placeholder and are replaced only when a documents row
            // exists and the matching field is not blank.
            ImgAadhaar.Src = "images/photo-not-available.png";
            ImgLivePhotoCaptured.Src = "images/photo-not-available.png";
            ssDataTable dtDocuments = ssFunctions.getDataTable("EKYC_documents", "ekycId=@ekycId", new Dictionary<string, object>() { { "@ekycId", ekycId } }, "");
            if (dtDocuments.Rows.Count > 0)
            {
                // The stored field is read as a string, turned into bytes and Base64-encoded into
                // an inline data URI.
                if(!string.IsNullOrEmpty(Convert.ToString(dtDocuments.Rows[0]["photoFileContent"]).Trim())) ImgAadhaar.Src = "data:image/png;base64;base64," + Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(Convert.ToString(dtDocuments.Rows[0]["photoFileContent"])));
                if (!string.IsNullOrEmpty(Convert.ToString(dtDocuments.Rows[0]["capturePhotoFileContent"]).Trim())) ImgLivePhotoCaptured.Src = "data:image/png;base64;base64," + Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(Convert.ToString(dtDocuments.Rows[0]["capturePhotoFileContent"])));
            }
        }

        protected void btnContinueClick_Click(object sender, EventArgs e)
        {
            // The row is reloaded from storage, so the save below starts from current values
            // rather than anything cached by bindData.
            ssDataTable dt = eKYCfunctions.getEkycRequestDt(ekycId);

            if (dt.Rows.Count < 1)
                Response.Redirect(Request.RawUrl);

            dt.ssReplace("maritalStatus", rdblMaritalStatus.SelectedItem.Value);

            // Parent names are trimmed and upper-cased before saving, e.g. " abc " becomes "ABC".
            dt.ssReplace("fatherFirstName", txtFatherFirstName.Value.Trim().ToUpper());
            dt.ssReplace("fatherMiddleName", txtFatherMiddleName.Value.Trim().ToUpper());
            dt.ssReplace("fatherLastName", txtFatherLastName.Value.Trim().ToUpper());

            dt.ssReplace("motherFirstName", txtMotherFirstName.Value.Trim().ToUpper());
            dt.ssReplace("motherMiddleName", txtMotherMiddleName.Value.Trim().ToUpper());
            dt.ssReplace("motherLastName", txtMotherLastName.Value.Trim().ToUpper());

            // With no introducer type, any code is dropped; the type is then saved only when a
            // code remains, so both are saved together or both blank.
            if (string.IsNullOrEmpty(cmbIntroducerType.SelectedItem.Value))
            {
                txtIntroducerCode.Value = "";
            }
            dt.ssReplace("introducerCode", txtIntroducerCode.Value);
            dt.ssReplace("introducerType", (!string.IsNullOrEmpty(txtIntroducerCode.Value)) ? cmbIntroducerType.SelectedItem.Value : "");

            dt.ssReplace("annualIncome", txtAnnualIncome.Value);
            dt.ssReplace("tradingExperience", txtTradingExperience.Value);
            dt.ssReplace("occupation", selectOccupation.Value);

            bool FATCAStatus = (selectFATCAStatus.Value == "Yes");
            // Tax residency elsewhere counts only under FATCA "Yes", e.g. FATCA "No" with tax
            // resident "Yes" stores false and empty country and TIN.
            bool taxResOthCountry = (FATCAStatus && selectTaxResidentOtherThanIndia.Value == "Yes");

            dt.ssReplace("FATCAStatus", FATCAStatus);
            dt.ssReplace("taxResOthCountry", taxResOthCountry);
            dt.ssReplace("TaxResCountry", (taxResOthCountry) ? txtTaxResidentCountry.Value : "");
            dt.ssReplace("TaxResTIN", (taxResOthCountry) ? txtTaxResidentTINNumber.Value : "");

            // Birth place and country are kept only under FATCA "Yes", so values typed into a
            // hidden section are not saved.
            dt.ssReplace("PlaceOfBirth", (FATCAStatus) ? txtPlaceOfBirth.Value : "");
            dt.ssReplace("CountryOfBirth", (FATCAStatus) ? txtCountryOfBirth.Value : "");

            dt.ssReplace("poltExposed", checkPoliticallyExposed.Checked);
            dt.ssReplace("AcntStmntReq", selectAccountStatementRequirement.Value);
            dt.ssReplace("annualReportFlag", selectReceiveAnnualReport.Value);
            dt.ssReplace("SettlementsRunAcnt", selectSettlementsRunningAccounts.Value);

            // Unlike the FATCA group, these values are saved as posted, so an explanation or
            // relative details are stored even when the matching select is "No".
            dt.ssReplace("ActionTakenBySEBI", selectActionTakenBySEBI.Value);
            dt.ssReplace("ActionBySEBIExplain", txtActionTakenBySEBIExplain.Value);

            dt.ssReplace("RelativeHavingAccount", selectRelativeHavingAccount.Value);
            dt.ssReplace("RelativeName", txtRelativeAccountName.Value);
            dt.ssReplace("RelativeRelationship", txtRelativeRelationship.Value);
            dt.ssReplace("RelativeUCC", txtRelativeUCC.Value);

            dt.ssReplace("InvestFundsFrom", selectInvestFundsFrom.Value);
            dt.ssReplace("BorrowedFundsSources", txtInvestFromBorrowedFundsSources.Value);
            // The amount is saved as the posted text only for "Borrowed Funds" with a non-empty
            // box; otherwise 0, e.g. "Own Funds" with "5000" typed stores 0.
            dt.ssReplace("BorrowedFundsAmount", (selectInvestFundsFrom.Value == "Borrowed Funds" && !string.IsNullOrEmpty(txtInvestFromBorrowedFundsAmount.Value)) ? (object)txtInvestFromBorrowedFundsAmount.Value : 0);

            // Only a request at "Photo Captured" moves forward to "Profile"; a request already
            // past that step keeps its step, so editing from a later page does not move it back.
            if (Convert.ToString(dt.Rows[0]["step"]) == "Photo Captured")
            {
                dt.ssReplace("step", "Profile");
                // The update must run before the redirect, because the redirect ends the response
                // and nothing after it executes.
                dt.ssUpdate();
                Response.Redirect(eKYCfunctions.getRedirectPage("Profile"));
            }
            else
            {
                dt.ssUpdate();
                // The redirect target comes from getRedirectPage, which is given the unchanged
                // step name.
                Response.Redirect(eKYCfunctions.getRedirectPage(Convert.ToString(dt.Rows[0]["step"])));
            }
        }
    }
}
