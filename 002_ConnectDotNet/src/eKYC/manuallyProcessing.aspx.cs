/*
 * Collects an applicant's gender, nationality, Aadhaar digits and address by hand and saves them
 * to the eKYC tables. Page_Load sends users without a session ekycId to OpenAccount.aspx. When the
 * NSDL_PAN_VERIFICATION key is "No", it sends them to aadhaarKYC.aspx. Otherwise bindData fills
 * the form on the first load and the header on every request. The continue handler writes the form
 * back to EKYC_REQUESTS and EKYC_Address, blanks the PAN, Aadhaar and photo document columns, and
 * picks the next page from the request's step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Connect_DotNet.eKYC
{
    public partial class manuallyProcessing : System.Web.UI.Page
    {
        private string ekycId = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            ekycId = Convert.ToString(Session["ekycId"]);
            if (String.IsNullOrEmpty(ekycId))
                Response.Redirect("OpenAccount.aspx");

            // The key is trimmed and compared case-insensitively, and only "no" turns verification
            // off: " NO " goes to aadhaarKYC.aspx, while an empty value keeps this page.
            var isPANverificationRequired = garvaNor.ssFunctions.GetKeyData("NSDL_PAN_VERIFICATION").Trim().ToLower() != "No".ToLower() ? true : false;
            if (isPANverificationRequired == false)
            {
                Response.Redirect("aadhaarKYC.aspx");
            }
            else
                bindData();
        }
        private void bindData()
        {
            var dtEKYC_REQUESTS = eKYCfunctions.getEkycRequestDt(ekycId);
            if (dtEKYC_REQUESTS.Rows.Count < 1)
                Response.Redirect("OpenAccount.aspx");

            if (!Page.IsPostBack)
            {
                // populateData overwrites this default with the stored Nationality, even when that
                // value is blank.
                txtNationality.Value = "Indian";
                // The lists are bound before populateData so the stored state and country can be
                // selected in them.
                bindStatesCountry(cmbState, "STATE", "DESCR", "CODE");
                bindStatesCountry(cmbCountry, "COUNTRY", "DESCR", "CODE");
                populateData(dtEKYC_REQUESTS);
            }

            hFullName.InnerHtml = HttpUtility.HtmlEncode(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["firstName"]) + (String.IsNullOrEmpty(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["middleName"])) ? "" : " " + Convert.ToString(dtEKYC_REQUESTS.Rows[0]["middleName"])) + " " + Convert.ToString(dtEKYC_REQUESTS.Rows[0]["lastName"]));
            spanDOB.InnerHtml = Convert.ToDateTime(dtEKYC_REQUESTS.Rows[0]["Birthdate"]).ToString("dd-MM-yyyy");
            spanMobile.InnerHtml = HttpUtility.HtmlEncode(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["mobile"]).Trim());
            spanEmail.InnerHtml = HttpUtility.HtmlEncode(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["email"]).Trim());
        }

        /// <summary>
        /// Binds DESCR as text and CODE as value from the KRA_CKYC code list of the given cType.
        /// </summary>
        private void bindStatesCountry(DropDownList cmbStateCountry, string cType = "STATE", string cTextField = "DESCR", string cValueField = "CODE")
        {
            System.Data.DataTable dtStateCountry = eKYCfunctions.getKRAMASTERCodeList("KRA_CKYC", cType);
            cmbStateCountry.DataSource = dtStateCountry;
            cmbStateCountry.DataTextField = "DESCR";
            cmbStateCountry.DataValueField = "CODE";
            cmbStateCountry.DataBind();

            if (cType == "COUNTRY")
                cmbStateCountry.SelectedValue = "IN";//INDIA

            // The placeholder is inserted after DataBind, which would otherwise replace the items;
            // its empty value means no state is chosen.
            if (cType == "STATE")
                cmbStateCountry.Items.Insert(0, new ListItem("Please select", ""));
        }

        private void populateData(garvaNor.ssDataTable dtEKYC_REQUESTS)
        {
            // Shows only what getLast4digitsAadhaar returns for the stored number, and the save
            // handler stores the same reduced form.
            txtAadhaar.Value = eKYCfunctions.getLast4digitsAadhaar(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["aadhaar"]).Trim());
            // Setting SelectedValue to a code that is not in the list throws, so the stored
            // gender, state and country must match the list values.
            cmbGender.SelectedValue = Convert.ToString(dtEKYC_REQUESTS.Rows[0]["Gender"]).Trim();
            txtNationality.Value = Convert.ToString(dtEKYC_REQUESTS.Rows[0]["Nationality"]).Trim();

            var dtEKYC_Address = garvaNor.ssFunctions.getDataTable("EKYC_Address", "ekycId=@ekycId", new Dictionary<string, object>() { { "@ekycId", ekycId } }, "");

            // The address fields stay empty when there is no address row.
            if (dtEKYC_Address.Rows.Count > 0)
            {
                txtAdd1.Value = Convert.ToString(dtEKYC_Address.Rows[0]["Add1"]).Trim();
                txtAdd2.Value = Convert.ToString(dtEKYC_Address.Rows[0]["Add2"]).Trim();
                txtAdd3.Value = Convert.ToString(dtEKYC_Address.Rows[0]["Add3"]).Trim();
                txtCity.Value = Convert.ToString(dtEKYC_Address.Rows[0]["City"]).Trim();
                txtPincode.Value = Convert.ToString(dtEKYC_Address.Rows[0]["Pin"]).Trim();
                cmbState.SelectedValue = Convert.ToString(dtEKYC_Address.Rows[0]["State"]).Trim();
                cmbCountry.SelectedValue = Convert.ToString(dtEKYC_Address.Rows[0]["Country"]).Trim();
            }
        }

        protected void btnContinueClick_Click(object sender, EventArgs e)
        {
            var dtEKYC_REQUESTS = eKYCfunctions.getEkycRequestDt(ekycId);
            if (dtEKYC_REQUESTS.Rows.Count < 1)
                Response.Redirect(Request.RawUrl);

            // These request changes are written by the ssUpdate in the step branch below.
            dtEKYC_REQUESTS.ssReplace("aadhaar", eKYCfunctions.getLast4digitsAadhaar(txtAadhaar.Value));
            dtEKYC_REQUESTS.ssReplace("fetchDataFrom", "Manually");

            dtEKYC_REQUESTS.ssReplace("Gender", cmbGender.SelectedItem.Value);
            dtEKYC_REQUESTS.ssReplace("Nationality", txtNationality.Value);

            // PAN is marked unverified each time this form is saved.
            dtEKYC_REQUESTS.ssReplace("panVerified", false);

            var dtEKYC_Address = garvaNor.ssFunctions.getDataTable("EKYC_Address", "ekycId=@ekycId", new Dictionary<string, object>() { { "@ekycId", ekycId } }, "");

            if (dtEKYC_Address.Rows.Count < 1)
            {
                // Creates the address row for this ekycId on the first save.
                dtEKYC_Address.ssAppendBlank();
                dtEKYC_Address.ssReplace("ekycId", ekycId);
            }

            dtEKYC_Address.ssReplace("Add1", txtAdd1.Value);
            dtEKYC_Address.ssReplace("Add2", txtAdd2.Value);
            dtEKYC_Address.ssReplace("Add3", txtAdd3.Value);
            dtEKYC_Address.ssReplace("City", txtCity.Value);
            dtEKYC_Address.ssReplace("Pin", txtPincode.Value);
            dtEKYC_Address.ssReplace("State", cmbState.SelectedItem.Value);
            dtEKYC_Address.ssReplace("Country", cmbCountry.SelectedItem.Value);

            // The correspondence address is set to the same values as the permanent address.
            dtEKYC_Address.ssReplace("cor_Add1", txtAdd1.Value);
            dtEKYC_Address.ssReplace("cor_Add2", txtAdd2.Value);
            dtEKYC_Address.ssReplace("cor_Add3", txtAdd3.Value);
            dtEKYC_Address.ssReplace("cor_City", txtCity.Value);
            dtEKYC_Address.ssReplace("cor_Pin", txtPincode.Value);
            dtEKYC_Address.ssReplace("cor_State", cmbState.SelectedItem.Value);
            dtEKYC_Address.ssReplace("cor_Country", cmbCountry.SelectedItem.Value);
            dtEKYC_Address.ssUpdate();

            var dt_DOCUMENTS = garvaNor.ssFunctions.getDataTable("EKYC_documents", "ekycId=@ekycId", new Dictionary<string, object>() { { "@ekycId", ekycId } }, "");
            // Empties the names and content of the PAN, Aadhaar and photo files; the captured live
            // photo columns are left alone.
            if (dt_DOCUMENTS.Rows.Count > 0)
            {
                dt_DOCUMENTS.ssReplace("panFileName", "");
                dt_DOCUMENTS.ssReplace("panFileContent", "");
                dt_DOCUMENTS.ssReplace("AadhaarFileName", "");
                dt_DOCUMENTS.ssReplace("AadhaarFileContent", "");
                dt_DOCUMENTS.ssReplace("photoFileName", "");
                dt_DOCUMENTS.ssReplace("photoFileContent", "");
                dt_DOCUMENTS.ssUpdate();
            }
            // A request at "Segments updated" moves to "Aadhaar KYC" and goes to that step's page.
            // ssUpdate must run before the redirect because Response.Redirect ends the request.
            if (Convert.ToString(dtEKYC_REQUESTS.Rows[0]["step"]) == "Segments updated")
            {
                dtEKYC_REQUESTS.ssReplace("step", "Aadhaar KYC");
                dtEKYC_REQUESTS.ssUpdate();
                Response.Redirect(eKYCfunctions.getRedirectPage("Aadhaar KYC"));
            }
            else
            {
                dtEKYC_REQUESTS.ssUpdate();
                // Otherwise the step is kept: a step before "Upload documents" returns to its own
                // page, and "Upload documents" or any later step goes to uploadDocuments.aspx.
                if (eKYCfunctions.getStepNo(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["step"])) < eKYCfunctions.getStepNo("Upload documents"))
                    Response.Redirect(eKYCfunctions.getRedirectPage(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["step"])));
                else
                {
                    Response.Redirect("uploadDocuments.aspx");
                }
            }
        }
    }
}
