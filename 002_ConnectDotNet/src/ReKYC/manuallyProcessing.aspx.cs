/*
 * Code-behind for the page where a customer re-enters changed address and date of birth in a
 * re-KYC flow. Each request starts with Page_Load running bindData. That method loads the
 * customer's single open REKYC_REQUESTS row (status not 2) and the "dtMast" master table from
 * session. It then either redirects elsewhere or fills the page: the old and new details, and
 * links back to earlier steps the request has already reached. On a first load it binds the state
 * and country lists, then calls populateData to prefill the address form. btnContinueClick_Click
 * saves the address, the DOB and the "Manually" source flag, clears stale documents and redirects
 * to the next step.
 */
using System;
using System.Linq;
using garvaNor;
using Connect_DotNet.eKYC;
using System.Data;
using System.Web.UI.WebControls;

namespace Connect_DotNet.ReKYC
{
    public partial class manuallyProcessing : commonPageClass
    {
        /// <summary>
        /// This field is not kept across requests. It is set by bindData during Page_Load, so the
        /// click handler only has a value because Page_Load has already run in the same postback.
        /// </summary>
        private string requestId = "";
        /// <summary>
        /// bindData runs on postbacks too, so its redirects can end a request before
        /// btnContinueClick_Click gets to run.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            bindData();      
        }

        /// <summary>
        /// Turns null into "" and doubles each single quote so the value fits inside a quoted SQL
        /// literal, e.g. O'Neil becomes O''Neil.
        /// </summary>
        private static string escapeSql(string value)
        {
            return (value ?? "").Replace("'", "''");
        }

        private void bindData()
        {
            // Only the first matching row is used below. When no row matches, the customer is sent
            // back to ConfirmDetails.aspx.
            ssDataTable dt = ssFunctions.getDataTable("REKYC_REQUESTS", "subcd='" + escapeSql(ssApp.oApp.SessionVars.Subcd) + "' AND status<>2", "");
            if (dt.Rows.Count < 1)
            {
                Response.Redirect("ConfirmDetails.aspx");
            }
            else
            {
                this.requestId = Convert.ToString(dt.Rows[0]["requestId"]);
                string lastStep = Convert.ToString(dt.Rows[0]["step"]).Trim();
                // Convert.ToBoolean accepts a bool or strings like "True". A DBNull value here
                // throws an InvalidCastException.
                Boolean reqForReactivationOnly = Convert.ToBoolean(dt.Rows[0]["reactivationReq"]);
                string changedParameters = Convert.ToString(dt.Rows[0]["changes"]).Trim();
                string fetchDataFrom = Convert.ToString(dt.Rows[0]["fetchDataFrom"]).Trim();
                string kycStatus = Convert.ToString(dt.Rows[0]["status"]);
                

                // The page needs a session subscriber code, a non-empty change list and the master
                // table in session. If any is missing, it goes back to ConfirmDetails.aspx.
                if (string.IsNullOrEmpty(ssApp.oApp.SessionVars.Subcd) || string.IsNullOrEmpty(changedParameters) || Session["dtMast"] == null)
                {
                    Response.Redirect("ConfirmDetails.aspx");
                }
                else if (lastStep != "DigiLockerKYC" && lastStep != "manuallyProcessing" && string.IsNullOrEmpty(fetchDataFrom))
                {//in case from link anyone try to access directly
                    Response.Redirect(ReKYCFunctions.getRedirectPage("takePhoto"));
                }
                else if (!changedParameters.Split(',').Contains("Address")
                    && !changedParameters.Split(',').Contains("DOB")
                    &&
                    (changedParameters.Split(',').Contains("Mobile") || changedParameters.Split(',').Contains("Email")
                     || reqForReactivationOnly))
                {//if nothing to change in this step, redirect to next step
                    // The untrimmed step is compared here. A request still at DigiLockerKYC or
                    // manuallyProcessing is moved on to takePhoto and saved before the redirect.
                    if (Convert.ToString(dt.Rows[0]["step"]) == "DigiLockerKYC" || Convert.ToString(dt.Rows[0]["step"]) == "manuallyProcessing")
                    {
                        dt.ssReplace("step", "takePhoto");
                        dt.ssUpdate();
                        Response.Redirect(ReKYCFunctions.getRedirectPage("takePhoto"));
                    }
                    else
                    {
                        // A request already at eSign first has fetchDataFrom set to "Manually".
                        // Any other step redirects back to itself unchanged.
                        if (Convert.ToString(dt.Rows[0]["step"]) == "eSign")
                        {
                            dt.ssReplace("fetchDataFrom", "Manually");
                            dt.ssUpdate();
                        }
                        Response.Redirect(ReKYCFunctions.getRedirectPage(lastStep));
                    }
                }
                else
                {
                    // Each Split(',').Contains test matches whole items only. Items keep any
                    // spaces, so "Mobile, Address" yields " Address", which does not match
                    // "Address".
                    if (changedParameters.Split(',').Contains("Address"))
                        divAddress.Style.Add("display", "block");
                    else
                        divAddress.Style.Add("display", "none");

                    if (changedParameters.Split(',').Contains("DOB"))
                        divDOB.Style.Add("display", "block");
                    else
                        divDOB.Style.Add("display", "none");
                    // This starts true for status "0" or "3", and each link shown below also sets
                    // it. divPreviousSteps appears only if at least one of these holds.
                    Boolean isDataAvailable = (kycStatus == "0" || kycStatus == "3");
                    // isRenewalKyc is true for a reactivation-only request or when isKRAChanges
                    // reports KRA-relevant changes. It decides whether the photo link is offered.
                    Boolean isRenewalKyc = (reqForReactivationOnly || ReKYCFunctions.isKRAChanges(changedParameters));

                    if ((kycStatus == "0" || kycStatus == "3"))
                        hlinkChooseParameters.Style.Add("display", "block");
                    else
                        hlinkChooseParameters.Style.Add("display", "none");

                    if (changedParameters.Split(',').Contains("Mobile") || changedParameters.Split(',').Contains("Email") || reqForReactivationOnly)
                    {
                        hlinkContact.Style.Add("display", "block");
                        isDataAvailable = true;
                    }
                    else
                        hlinkContact.Style.Add("display", "none");

                    // Each step link shows only when getStepNo(lastStep) is at least getStepNo of
                    // that link's step, i.e. the request has already reached that step.
                    if (isRenewalKyc && ReKYCFunctions.getStepNo(lastStep) >= ReKYCFunctions.getStepNo("takePhoto"))
                    {
                        hlinkCapturePhoto.Style.Add("display", "block");
                        isDataAvailable = true;
                    }
                    else
                        hlinkCapturePhoto.Style.Add("display", "none");

                    if (changedParameters.Split(',').Contains("Income") && ReKYCFunctions.getStepNo(lastStep) >= ReKYCFunctions.getStepNo("IncomeProfile"))
                    {
                        hlinkIncomeProfile.Style.Add("display", "block");
                        isDataAvailable = true;
                    }
                    else
                        hlinkIncomeProfile.Style.Add("display", "none");

                    if (changedParameters.Split(',').Contains("Segments") && ReKYCFunctions.getStepNo(lastStep) >= ReKYCFunctions.getStepNo("TradingPreference"))
                    {
                        hlinkTradingPreference.Style.Add("display", "block");
                        isDataAvailable = true;
                    }
                    else
                        hlinkTradingPreference.Style.Add("display", "none");

                    if (changedParameters.Split(',').Contains("Bank") && ReKYCFunctions.getStepNo(lastStep) >= ReKYCFunctions.getStepNo("BankDetails"))
                    {
                        hlinkBankDetails.Style.Add("display", "block");
                        isDataAvailable = true;
                    }
                    else
                        hlinkBankDetails.Style.Add("display", "none");

                    if (changedParameters.Split(',').Contains("Nomination") && ReKYCFunctions.getStepNo(lastStep) >= ReKYCFunctions.getStepNo("Nomination"))
                    {
                        hlinkNomination.Style.Add("display", "block");
                        isDataAvailable = true;
                    }
                    else
                        hlinkNomination.Style.Add("display", "none");

                    if ((changedParameters.Split(',').Contains("DP") || changedParameters.Split(',').Contains("DDPI")) && ReKYCFunctions.getStepNo(lastStep) >= ReKYCFunctions.getStepNo("DematAccount"))
                    {
                        hlinkDematAccount.Style.Add("display", "block");
                        isDataAvailable = true;
                    }
                    else
                        hlinkDematAccount.Style.Add("display", "none");

                    if (changedParameters.Split(',').Contains("Authorized Representative") && ReKYCFunctions.getStepNo(lastStep) >= ReKYCFunctions.getStepNo("AuthorizedRepresentative"))
                    {
                        hlinkAuthorizedRepresentative.Style.Add("display", "block");
                        isDataAvailable = true;
                    }
                    else
                        hlinkAuthorizedRepresentative.Style.Add("display", "none");

                    // The upload-documents link depends only on the step reached, not on which
                    // parameters changed.
                    if ( ReKYCFunctions.getStepNo(lastStep) >= ReKYCFunctions.getStepNo("uploadDocuments"))
                    {
                        hlinkUploadDocuments.Style.Add("display", "block");
                        isDataAvailable = true;
                    }
                    else
                        hlinkUploadDocuments.Style.Add("display", "none");

                    divPreviousSteps.Style.Add("display", isDataAvailable ? "block" : "none");
                    spanUCC.InnerText = ssApp.oApp.SessionVars.Username;
                    // The master row supplies the old values. dtMast was checked for null above
                    // and is assumed to have at least one row.
                    DataTable dtMast = Session["dtMast"] as DataTable;

                    string oldMobile = Convert.ToString(dtMast.Rows[0]["mobileno"]);
                    string oldEmail = Convert.ToString(dtMast.Rows[0]["email"]);
                    string newMobile = Convert.ToString(dt.Rows[0]["mobile"]).Trim();
                    string newEmail = Convert.ToString(dt.Rows[0]["email"]).Trim();

                    // If the request has no new mobile or email, the master value is shown
                    // instead.
                    newMobile = string.IsNullOrEmpty(newMobile) ? oldMobile : newMobile;
                    newEmail = string.IsNullOrEmpty(newEmail) ? oldEmail : newEmail;

                    string PAN_NO = Convert.ToString(dtMast.Rows[0]["PAN_NO"]);
                    string Aadhaar = Convert.ToString(dtMast.Rows[0]["UID"]).Trim();
                    // Keeps the last four characters and replaces everything before them with
                    // eight x's. For example, "123456789012" becomes "xxxxxxxx9012". A value
                    // shorter than five characters does not match and stays as it is.
                    string maskedAadhar = System.Text.RegularExpressions.Regex.Replace(Aadhaar, "^.+(....$)", "xxxxxxxx$1");
                    hFullName.InnerText = Convert.ToString(dtMast.Rows[0]["DESCR"]);
                    strongAadhaar.InnerText = maskedAadhar;
                    strongPAN.InnerText = PAN_NO;
                    spanAadhaar.InnerText = maskedAadhar;
                    spanPAN.InnerText = PAN_NO;

                    spanMobile.InnerText = newMobile;
                    spanEmail.InnerText = newEmail;

                    string BIRTH_DATE = Convert.ToString(dtMast.Rows[0]["BIRTH_DATE"]);
                    // The old DOB feeds a date input as yyyy-MM-dd; the display copy uses
                    // dd-MM-yyyy, or "NA" when empty. For example, 7 March 1990 becomes
                    // "1990-03-07" for the input and "07-03-1990" for the display.
                    dtDateofBirthOld.Value = CommonFunctions.isDateTimeEmpty(BIRTH_DATE) ? "": Convert.ToDateTime(BIRTH_DATE).ToString("yyyy-MM-dd");
                    BIRTH_DATE = CommonFunctions.isDateTimeEmpty(BIRTH_DATE) ? "NA" : Convert.ToDateTime(BIRTH_DATE).ToString("dd-MM-yyyy");
                    
                    string DOB = Convert.ToString(dt.Rows[0]["DOB"]);
                    // On postback this is skipped so the date the user typed is not overwritten
                    // before the click handler reads it.
                    if(!Page.IsPostBack)
                        dtDateofBirth.Value = CommonFunctions.isDateTimeEmpty(DOB) ? "" : Convert.ToDateTime(DOB).ToString("yyyy-MM-dd");
                    // Shows the requested new DOB if one was saved, otherwise the master date or
                    // "NA".
                    spanDOB.InnerHtml = CommonFunctions.isDateTimeEmpty(DOB) ? BIRTH_DATE : Convert.ToDateTime(DOB).ToString("dd-MM-yyyy");

                    // Joins the master address parts with ", ". Empty parts still add a separator,
                    // so a blank ADD3 yields ", , ".
                    txtOldAddress.InnerText = Convert.ToString(dtMast.Rows[0]["ADD1"]) + ", "
                        + Convert.ToString(dtMast.Rows[0]["ADD2"]) + ", "
                        + Convert.ToString(dtMast.Rows[0]["ADD3"]) + ", "
                        + Convert.ToString(dtMast.Rows[0]["CITY"]) + ", "
                        + Convert.ToString(dtMast.Rows[0]["PIN"]) + ", "
                        + Convert.ToString(dtMast.Rows[0]["STATECD"]) + ", "
                        + Convert.ToString(dtMast.Rows[0]["COUNTRY"]);
                    // Binding the lists comes before populateData so the state and country values
                    // it selects can match the bound items. On postback neither runs, which keeps
                    // the user's entries.
                    if (!Page.IsPostBack)
                    {
                        bindStatesCountry(cmbState, "STATE", "DESCR", "CODE");
                        bindStatesCountry(cmbCountry, "COUNTRY", "DESCR", "CODE");
                        populateData();
                    }
                }
            }
        }

        /// <summary>
        /// The data source is fixed to the KRA_CKYC code list of type cType.
        /// </summary>
        void bindStatesCountry(DropDownList cmbStateCountry, string cType = "STATE", string cTextField = "DESCR", string cValueField = "CODE")
        {
            DataTable dtState = eKYCfunctions.getKRAMASTERCodeList("KRA_CKYC", cType, "");
            cmbStateCountry.DataSource = dtState; ;
            cmbStateCountry.DataTextField = "DESCR";
            cmbStateCountry.DataValueField = "CODE";
            cmbStateCountry.DataBind();
            // Country defaults to "IN". States get a "Please select" item with an empty value at
            // index 0, so an unchosen state posts back "".
            if (cType == "COUNTRY")
                cmbStateCountry.SelectedValue = "IN";
            if (cType == "STATE")
                cmbStateCountry.Items.Insert(0, new ListItem("Please select", ""));
        }
        /// <summary>
        /// A saved REKYC_Address row for this request wins over the master address. The "change new
        /// address" section shows only when the master address is used instead.
        /// </summary>
        void populateData()
        {
            // Hidden first so that only the master-fallback branch below makes it visible.
            divChangeNewAddress.Style.Add("display", "none");
            ssDataTable dt = ssFunctions.getDataTable("REKYC_Address", "requestId='" + escapeSql(this.requestId) + "'", "");
            DataTable dtMast = Session["dtMast"] as DataTable;
            if (dt.Rows.Count > 0)
            {//if address info is already available
                txtAdd1.Value = Convert.ToString(dt.Rows[0]["Add1"]).Trim();
                txtAdd2.Value = Convert.ToString(dt.Rows[0]["Add2"]).Trim();
                txtAdd3.Value = Convert.ToString(dt.Rows[0]["Add3"]).Trim();
                txtCity.Value = Convert.ToString(dt.Rows[0]["City"]).Trim();
                txtPincode.Value = Convert.ToString(dt.Rows[0]["Pin"]).Trim();
                cmbState.SelectedValue = Convert.ToString(dt.Rows[0]["State"]).Trim();
                cmbCountry.SelectedValue = Convert.ToString(dt.Rows[0]["Country"]).Trim();
            }
            else if (dtMast.Rows.Count > 0)
            {// get address info from master reply
                divChangeNewAddress.Style.Add("display", "block");
                txtAdd1.Value = Convert.ToString(dtMast.Rows[0]["ADD1"]).Trim();
                txtAdd2.Value = Convert.ToString(dtMast.Rows[0]["ADD2"]).Trim();
                txtAdd3.Value = Convert.ToString(dtMast.Rows[0]["ADD3"]).Trim();
                txtCity.Value = Convert.ToString(dtMast.Rows[0]["CITY"]).Trim();
                txtPincode.Value = Convert.ToString(dtMast.Rows[0]["PIN"]).Trim();
                cmbState.SelectedValue = Convert.ToString(dtMast.Rows[0]["STATECD"]).Trim();
                cmbCountry.SelectedValue = Convert.ToString(dtMast.Rows[0]["COUNTRY"]).Trim();
            }
        }

        /// <summary>
        /// This re-reads the request row instead of trusting page state. It also uses
        /// this.requestId, which bindData set earlier in this same request.
        /// </summary>
        protected void btnContinueClick_Click(object sender, EventArgs e)
        {
            ssDataTable dt = ssFunctions.getDataTable("REKYC_REQUESTS", "subcd='" + escapeSql(ssApp.oApp.SessionVars.Subcd) + "' AND status<>2", "");
            if (dt.Rows.Count < 1 || string.IsNullOrEmpty(ssApp.oApp.SessionVars.Subcd))
            {
                Response.Redirect("ConfirmDetails.aspx");
            }
            else
            {
                string changedParameters = Convert.ToString(dt.Rows[0]["changes"]).Trim();
                // This change, like the DOB change below, is only held in the row until one of the
                // ssUpdate calls at the end saves it.
                dt.ssReplace("fetchDataFrom", "Manually");
                if (changedParameters.Split(',').Contains("Address"))
                {
                    ssDataTable dtadd = ssFunctions.getDataTable("REKYC_Address", "requestId='" + escapeSql(this.requestId) + "'", "");
                    // With no address row for this request, a blank row is appended and tied to
                    // the requestId. Otherwise the existing row is overwritten.
                    if (dtadd.Rows.Count < 1)
                    {
                        dtadd.ssAppendBlank();
                        dtadd.ssReplace("requestId", this.requestId);
                    }
                    dtadd.ssReplace("Add1", txtAdd1.Value);
                    dtadd.ssReplace("Add2", txtAdd2.Value);
                    dtadd.ssReplace("Add3", txtAdd3.Value);
                    dtadd.ssReplace("City", txtCity.Value);
                    dtadd.ssReplace("Pin", txtPincode.Value);
                    dtadd.ssReplace("State", cmbState.SelectedItem.Value);
                    dtadd.ssReplace("Country", cmbCountry.SelectedItem.Value);
                    dtadd.ssUpdate();

                }
                if (changedParameters.Split(',').Contains("DOB"))
                {
                    // Stores the raw date-input string, normally yyyy-MM-dd, or "" if the field
                    // was left empty.
                    dt.ssReplace("DOB", dtDateofBirth.Value);
                }
                ssDataTable dtDocs = ssFunctions.getDataTable("REKYC_documents", "requestId='" + escapeSql(this.requestId) + "'", "");
                if (dtDocs.Rows.Count > 0 && (changedParameters.Split(',').Contains("Address") || changedParameters.Split(',').Contains("DOB")))
                {//if documents were already saved and the user changed address or dob, the saved documents are no longer valid
                    dtDocs.ssReplace("panFileName", "");
                    dtDocs.ssReplace("panFileContent", "");
                    dtDocs.ssReplace("AadhaarFileName", "");
                    dtDocs.ssReplace("AadhaarFileContent", "");
                    dtDocs.ssReplace("photoFileName", "");
                    dtDocs.ssReplace("photoFileContent", "");
                    dtDocs.ssUpdate();
                }
                // Same step rule as in bindData: DigiLockerKYC or manuallyProcessing moves to
                // takePhoto. Any other step is saved unchanged and revisited.
                if (Convert.ToString(dt.Rows[0]["step"]) == "DigiLockerKYC" || Convert.ToString(dt.Rows[0]["step"]) == "manuallyProcessing")
                {
                    dt.ssReplace("step", "takePhoto");
                    dt.ssUpdate();
                    Response.Redirect(ReKYCFunctions.getRedirectPage("takePhoto"));
                }
                else
                {
                    dt.ssUpdate();
                    Response.Redirect(ReKYCFunctions.getRedirectPage(Convert.ToString(dt.Rows[0]["step"])));
                }
            }
        }
    }
}
