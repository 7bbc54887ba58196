/*
 * Page_Load and the continue button's handler send the browser to ConfirmDetails.aspx. bindData
 * holds the page's logic for a reactivation request whose address is entered by hand. It reads the
 * customer's open request row and, when the request does not call for a manual address, redirects
 * to ConfirmDetails.aspx or to the photo-capture page. Otherwise it fills the identity labels from
 * that row and from the master table kept in Session["dtMast"]. On first load it binds the state
 * and country lists, then populateData fills the address form.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using garvaNor;
using System.Data.SqlClient;
using Connect_DotNet.eKYC;

namespace Connect_DotNet.ReActivation
{
    public partial class manuallyProcessing : commonPageClass
    {
        /// <summary>
        /// Set by bindData from the first open request row; populateData filters REACT_Address by
        /// it, so bindData must run first or the lookup uses an empty id.
        /// </summary>
        private string requestId = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.Redirect("ConfirmDetails.aspx");
        }
        private void bindData()
        {
            // Single quotes in the session code are doubled so the value stays inside the quoted
            // filter literal; rows with status 2 are left out, and only the first remaining row is
            // read below.
            garvaNor.ssDataTable dtReq = ssFunctions.getDataTable("REACT_REQUESTS", "subcd='" + Convert.ToString(oApp.SessionVars.Subcd).Replace("'", "''") + "' AND status<>2", "");
            if (dtReq.Rows.Count < 1)
            {
                Response.Redirect("ConfirmDetails.aspx");
            }
            else
            {
                requestId = Convert.ToString(dtReq.Rows[0]["requestId"]);
                string step = Convert.ToString(dtReq.Rows[0]["step"]).Trim();
                string inactiveDuration = Convert.ToString(dtReq.Rows[0]["inactiveDuration"]);
                // Convert.ToBoolean throws on a DBNull column, so the request row is expected to
                // hold a value here.
                bool isInfoCorrect = Convert.ToBoolean(dtReq.Rows[0]["isInfoCorrect"]);
                string changes = Convert.ToString(dtReq.Rows[0]["changes"]);
                string mobile = Convert.ToString(dtReq.Rows[0]["mobile"]).Trim();
                string email = Convert.ToString(dtReq.Rows[0]["email"]).Trim();
                string fetchDataFrom = Convert.ToString(dtReq.Rows[0]["fetchDataFrom"]).Trim();

                // Back to ConfirmDetails.aspx when there is no session code or no master table, or
                // when no changes are recorded and the inactive duration is anything other than
                // "More than 2 years".
                if (String.IsNullOrEmpty(oApp.SessionVars.Subcd) || (String.IsNullOrEmpty(changes) && inactiveDuration != "More than 2 years") || Session["dtMast"] == null)
                {
                    Response.Redirect("ConfirmDetails.aspx");
                }
                else if (step!= "DigiLockerKYC" && step!= "manuallyProcessing" && String.IsNullOrEmpty(fetchDataFrom))
                {
                    Response.Redirect(Connect_DotNet.eKYC.ReKYCFunctions.getRedirectPage("capturePhoto"));
                }
                else if (!changes.Contains("Address") && inactiveDuration != "More than 2 years")
                {
                    Response.Redirect(Connect_DotNet.eKYC.ReKYCFunctions.getRedirectPage("capturePhoto"));
                }
                else
                {
                    spanUCC.InnerHtml = oApp.SessionVars.Username;
                    spanBrokerName.InnerHtml = ssCon.Db().GetSingleField(ssCon.vars().cAdminDbName + "..colist", "descr", "co='01'");

                    DataTable dtMast = Session["dtMast"] as DataTable;
                    string pan = Convert.ToString(dtMast.Rows[0]["PAN_NO"]);
                    string aadhaar = Convert.ToString(dtMast.Rows[0]["UID"]).Trim();
                    // Everything before the last four characters becomes exactly eight x's
                    // whatever its length, e.g. "123456789012" gives "xxxxxxxx9012"; a value of
                    // four characters or fewer does not match and is shown unchanged.
                    string aadhaarMasked = System.Text.RegularExpressions.Regex.Replace(aadhaar, @"^.+(....$)", "xxxxxxxx$1"); // show only last 4 digit of aadhaar number + masked rest numbers
                    hFullName.InnerHtml = Convert.ToString(dtMast.Rows[0]["DESCR"]);
                    strongAadhaar.InnerHtml = aadhaarMasked;
                    strongPAN.InnerHtml = pan;
                    spanAadhaar.InnerHtml = aadhaarMasked;
                    spanPAN.InnerHtml = pan;
                    spanAadhaar2.InnerHtml = aadhaarMasked;
                    spanPAN2.InnerHtml = pan;
                    spanMobile.InnerHtml = Convert.ToString(dtReq.Rows[0]["mobile"]).Trim();
                    spanEmail.InnerHtml = Convert.ToString(dtReq.Rows[0]["email"]).Trim();
                    // Lists and form values are filled only on first load, so on a postback the
                    // user's edits, restored from view state, are not overwritten.
                    if (!this.Page.IsPostBack)
                    {
                        bindStatesCountry(cmbState);
                        bindStatesCountry(cmbCountry, "COUNTRY", "DESCR", "CODE");
                        // Must follow the two bind calls, because setting SelectedValue needs the
                        // list items to exist already.
                        populateData();
                    }
                }

            }
        }
        /// <summary>
        /// Reads the code list of type cType from KRA_CKYC and always binds it on its DESCR and
        /// CODE columns.
        /// </summary>
        private void bindStatesCountry(DropDownList cmbStateCountry, string cType = "STATE", string cTextField = "DESCR", string cValueField = "CODE")
        {
            var dtCombo = eKYCfunctions.getKRAMASTERCodeList("KRA_CKYC", cType);
            cmbStateCountry.DataSource = dtCombo;
            cmbStateCountry.DataTextField = "DESCR";
            cmbStateCountry.DataValueField = "CODE";
            cmbStateCountry.DataBind();
            // Selection and the placeholder are applied after DataBind, because binding rebuilds
            // the item list.
            if (cType == "COUNTRY")
                cmbStateCountry.SelectedValue = "IN";
            if (cType == "STATE")
                cmbStateCountry.Items.Insert(0, new ListItem("Please select", ""));
        }
        /// <summary>
        /// A saved address for the request wins over the master record's address.
        /// </summary>
        private void populateData()
        {
            divChangeNewAddress.Style.Add("display", "none");
            // requestId must already hold the id that bindData set.
            ssDataTable dtAddress = ssFunctions.getDataTable("REACT_Address", "requestId='" + Convert.ToString(requestId).Replace("'", "''") + "'", "");
            DataTable dtMast = Session["dtMast"] as DataTable;

            if (dtAddress.Rows.Count > 0)
            {
                txtAdd1.Value = Convert.ToString(dtAddress.Rows[0]["Add1"]).Trim();
                txtAdd2.Value = Convert.ToString(dtAddress.Rows[0]["Add2"]).Trim();
                txtAdd3.Value = Convert.ToString(dtAddress.Rows[0]["Add3"]).Trim();
                txtCity.Value = Convert.ToString(dtAddress.Rows[0]["City"]).Trim();
                txtPincode.Value = Convert.ToString(dtAddress.Rows[0]["Pin"]).Trim();
                // A saved code that is not in the bound list makes the SelectedValue assignment
                // throw ArgumentOutOfRangeException.
                cmbState.SelectedValue = Convert.ToString(dtAddress.Rows[0]["State"]).Trim();
                cmbCountry.SelectedValue  = Convert.ToString(dtAddress.Rows[0]["Country"]).Trim();
            }
            else if (dtMast.Rows.Count > 0)
            {
                // The new-address section, hidden above, is shown only when the form starts from
                // the master record's address.
                divChangeNewAddress.Style.Add("display", "block");
                txtAdd1.Value = Convert.ToString(dtMast.Rows[0]["ADD1"]).Trim();
                txtAdd2.Value = Convert.ToString(dtMast.Rows[0]["ADD2"]).Trim();
                txtAdd3.Value = Convert.ToString(dtMast.Rows[0]["ADD3"]).Trim();
                txtCity.Value = Convert.ToString(dtMast.Rows[0]["CITY"]).Trim();
                txtPincode.Value = Convert.ToString(dtMast.Rows[0]["PIN"]).Trim();
                cmbState.SelectedValue  = Convert.ToString(dtMast.Rows[0]["STATECD"]).Trim();
                cmbCountry.SelectedValue  = Convert.ToString(dtMast.Rows[0]["COUNTRY"]).Trim();
            }
            
        }
        protected void btnContinueClick_Click(object sender, EventArgs e)
        {
            Response.Redirect("ConfirmDetails.aspx");
            return;
        }
    }
}
