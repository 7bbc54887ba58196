/*
 * Renders and saves the income-profile step of a re-KYC request for the user in session. On every
 * load, bindData finds the user's open request in REKYC_REQUESTS and uses its change list, status
 * and saved step to decide which links to earlier steps to show. It fills the identity summary
 * from that row and from the master DataTable held in Session["dtMast"]. On the first load only,
 * it also fills the marital status, income, experience, occupation and exposure inputs, from the
 * request row if this step was saved before and from the master record otherwise. The continue
 * handler re-reads the same request, validates annual income, writes the inputs back to the row
 * and redirects, advancing the step only when the request is currently on IncomeProfile.
 */
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using garvaNor;

namespace Connect_DotNet.ReKYC
{
    public class incomeProfile : commonPageClass
    {
        /// <summary>
        /// Controls declared with the same IDs as the markup, so ASP.NET assigns them when the page
        /// is built; the code below only sets their display style, text or values.
        /// </summary>
        protected HtmlForm form1;
        protected HtmlGenericControl hFullName;
        protected HtmlGenericControl spanUCC;
        protected HtmlGenericControl spanDOB;
        protected HtmlGenericControl spanPAN;
        protected HtmlGenericControl spanAadhaar;
        protected HtmlGenericControl spanMobile;
        protected HtmlGenericControl spanEmail;
        protected UpdatePanel UpdatePanel2;
        protected Button btnContinueClick;
        protected HtmlInputHidden hdnBtnContinueClicked;
        protected RadioButtonList rdblMaritalStatus;
        protected HtmlInputText txtAnnualIncome;
        protected DropDownList cmbIncomeRange;
        protected HtmlInputText txtTradingExperience;
        protected HtmlSelect selectOccupation;
        protected HtmlInputCheckBox checkPoliticallyExposed;
        protected HtmlButton btnContinue;
        protected HtmlGenericControl divAlertMsg;
        protected HtmlImage ImgAadhaar;
        protected HtmlImage ImgLivePhotoCaptured;
        protected HtmlGenericControl spanAddress;
        protected HtmlGenericControl divPreviousSteps;
        protected HtmlAnchor hlinkChooseParameters;
        protected HtmlAnchor hlinkContact;
        protected HtmlAnchor hlinkDigiLocker;
        protected HtmlAnchor hlinkManuallyProcessing;
        protected HtmlGenericControl spanManuallyProcessing;
        protected HtmlAnchor hlinkCapturePhoto;
        protected HtmlAnchor hlinkTradingPreference;
        protected HtmlAnchor hlinkBankDetails;
        protected HtmlAnchor hlinkNomination;
        protected HtmlAnchor hlinkDematAccount;
        protected HtmlAnchor hlinkAuthorizedRepresentative;
        protected HtmlAnchor hlinkUploadDocuments;

        /// <summary>
        /// Set from the open request by both bindData and the click handler on each request, then
        /// used as the key for the address and document lookups.
        /// </summary>
        string requestId = "";
        /// <summary>
        /// Runs on every request, postbacks included, so bindData runs before
        /// btnContinueClick_Click and the links and summary are rebuilt each time.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            bindData();
        }

        private void bindData()
        {
            // Loads the user's requests, excluding rows with status 2, and uses the first row
            // returned; single quotes in Subcd are doubled before being placed in the filter.
            ssDataTable dt = ssFunctions.getDataTable(tableName: "REKYC_REQUESTS", cWhere: "subcd='" + Convert.ToString(ssApp.oApp.SessionVars.Subcd).Replace("'", "''") + "' AND status<>2", cColumns: "");
            if (dt.Rows.Count < 1)
                Response.Redirect("ConfirmDetails.aspx");

            requestId = Convert.ToString(dt.Rows[0]["requestId"]).Trim();
            string step = Convert.ToString(dt.Rows[0]["step"]).Trim();
            bool reactivationReq = Convert.ToBoolean(dt.Rows[0]["reactivationReq"]);
            string changes = Convert.ToString(dt.Rows[0]["changes"]).Trim();
            string status = Convert.ToString(dt.Rows[0]["status"]);
            string fetchDataFrom = Convert.ToString(dt.Rows[0]["fetchDataFrom"]).Trim();
            // Without a subscriber code, a non-empty change list or the master table in session,
            // the user is sent back to ConfirmDetails.aspx instead of seeing the page.
            if (string.IsNullOrEmpty(ssApp.oApp.SessionVars.Subcd) || string.IsNullOrEmpty(changes) || Session["dtMast"] == null)
            {
                Response.Redirect("ConfirmDetails.aspx");
            }
            else
            {
                // The panel of previous-step links starts visible only for status "0" or "3";
                // every link shown below also sets this flag, so the panel is hidden only when no
                // link is visible.
                bool isvisibleDivPreviousSteps = (status == "0" || status == "3");

                // True when reactivation was requested or isKRAChanges reports true for the change
                // list; this gates the DigiLocker, manual processing and photo capture links.
                bool RekycDone = (reactivationReq || eKYC.ReKYCFunctions.isKRAChanges(changes));

                if (status == "0" || status == "3")
                    this.hlinkChooseParameters.Style.Add(HtmlTextWriterStyle.Display, "block");
                else
                    this.hlinkChooseParameters.Style.Add(HtmlTextWriterStyle.Display, "none");

                // changes is split on commas and each entry must match exactly, so "Mobile,Email"
                // matches both items but "Mobile, Email" only matches "Mobile".
                if ((changes.Split(',').Contains("Mobile") || changes.Split(',').Contains("Email")) || reactivationReq)
                {
                    this.hlinkContact.Style.Add(HtmlTextWriterStyle.Display, "block");
                    isvisibleDivPreviousSteps = true;
                }
                else
                    this.hlinkContact.Style.Add(HtmlTextWriterStyle.Display, "none");

                if (RekycDone && fetchDataFrom == "DigiLocker")
                {
                    this.hlinkDigiLocker.Style.Add(HtmlTextWriterStyle.Display, "block");
                    isvisibleDivPreviousSteps = true;
                }
                else
                    this.hlinkDigiLocker.Style.Add(HtmlTextWriterStyle.Display, "none");

                if (RekycDone && fetchDataFrom == "Manually" && (changes.Split(',').Contains("Address") || changes.Split(',').Contains("DOB")))
                {
                    this.hlinkManuallyProcessing.Style.Add(HtmlTextWriterStyle.Display, "block");
                    isvisibleDivPreviousSteps = true;
                }
                else
                    this.hlinkManuallyProcessing.Style.Add(HtmlTextWriterStyle.Display, "none");

                // The label reads "Address|DOB" when both are in the change list, "Address" when
                // only Address is, and "DOB" in every other case, including when the manual
                // processing link itself is hidden.
                if (RekycDone && fetchDataFrom == "Manually" && (changes.Split(',').Contains("Address") && changes.Split(',').Contains("DOB")))
                    this.spanManuallyProcessing.InnerHtml = "Address|DOB";
                else if (RekycDone && fetchDataFrom == "Manually" && changes.Split(',').Contains("Address"))
                    this.spanManuallyProcessing.InnerHtml = "Address";
                else
                    this.spanManuallyProcessing.InnerHtml = "DOB";


                if (RekycDone)
                {
                    this.hlinkCapturePhoto.Style.Add(HtmlTextWriterStyle.Display, "block");
                    isvisibleDivPreviousSteps = true;
                }
                else
                    this.hlinkCapturePhoto.Style.Add(HtmlTextWriterStyle.Display, "none");

                // Step-based links compare getStepNo of the request's saved step against the
                // link's step, so a link appears only when the change list includes that item and
                // the user has already reached that step.
                if (changes.Split(',').Contains("Segments") && eKYC.ReKYCFunctions.getStepNo(step) >= eKYC.ReKYCFunctions.getStepNo("TradingPreference"))
                {
                    this.hlinkTradingPreference.Style.Add(HtmlTextWriterStyle.Display, "block");
                    isvisibleDivPreviousSteps = true;
                }
                else
                    this.hlinkTradingPreference.Style.Add(HtmlTextWriterStyle.Display, "none");

                if (changes.Split(',').Contains("Bank") && eKYC.ReKYCFunctions.getStepNo(step) >= eKYC.ReKYCFunctions.getStepNo("BankDetails"))
                {
                    this.hlinkBankDetails.Style.Add(HtmlTextWriterStyle.Display, "block");
                    isvisibleDivPreviousSteps = true;
                }
                else
                    this.hlinkBankDetails.Style.Add(HtmlTextWriterStyle.Display, "none");

                if (changes.Split(',').Contains("Nomination") && eKYC.ReKYCFunctions.getStepNo(step) >= eKYC.ReKYCFunctions.getStepNo("Nomination"))
                {
                    this.hlinkNomination.Style.Add(HtmlTextWriterStyle.Display, "block");
                    isvisibleDivPreviousSteps = true;
                }
                else
                    this.hlinkNomination.Style.Add(HtmlTextWriterStyle.Display, "none");

                if ((changes.Split(',').Contains("DP") || changes.Split(',').Contains("DDPI")) && eKYC.ReKYCFunctions.getStepNo(step) >= eKYC.ReKYCFunctions.getStepNo("DematAccount"))
                {
                    this.hlinkDematAccount.Style.Add(HtmlTextWriterStyle.Display, "block");
                    isvisibleDivPreviousSteps = true;
                }
                else
                    this.hlinkDematAccount.Style.Add(HtmlTextWriterStyle.Display, "none");

                if (changes.Split(',').Contains("Authorized Representative") && eKYC.ReKYCFunctions.getStepNo(step) >= eKYC.ReKYCFunctions.getStepNo("AuthorizedRepresentative"))
                {
                    this.hlinkAuthorizedRepresentative.Style.Add(HtmlTextWriterStyle.Display, "block");
                    isvisibleDivPreviousSteps = true;
                }
                else
                    this.hlinkAuthorizedRepresentative.Style.Add(HtmlTextWriterStyle.Display, "none");

                // The upload documents link depends on the saved step alone, not on the change
                // list.
                if (eKYC.ReKYCFunctions.getStepNo(step) >= eKYC.ReKYCFunctions.getStepNo("uploadDocuments"))
                {
                    this.hlinkUploadDocuments.Style.Add(HtmlTextWriterStyle.Display, "block");
                    isvisibleDivPreviousSteps = true;
                }
                else
                    this.hlinkUploadDocuments.Style.Add(HtmlTextWriterStyle.Display, "none");

                this.divPreviousSteps.Style.Add(HtmlTextWriterStyle.Display, isvisibleDivPreviousSteps ? "block" : "none");

                DataTable dtMast = Session["dtMast"] as DataTable;

                // PAN, UID and name come from the first row of the master table, while the UCC and
                // the request DOB come from the request row.
                string PAN_NO = Convert.ToString(dtMast.Rows[0]["PAN_NO"]);
                string UID = Convert.ToString(dtMast.Rows[0]["UID"]).Trim();
                // Keeps the last four characters and replaces the rest with eight x's:
                // "123456789012" becomes "xxxxxxxx9012"; a value of four characters or fewer is
                // left unchanged because ".+" needs at least one leading character.
                string Aadhaar = Regex.Replace(UID, @"^.+(....$)", "xxxxxxxx$1");
                string FullName = Convert.ToString(dtMast.Rows[0]["DESCR"]).Trim().ToUpper();
                string dob = Convert.ToString(dt.Rows[0]["DOB"]).Trim();
                string dob1 = Convert.ToString(dtMast.Rows[0]["BIRTH_DATE"]).Trim();
                // The request's DOB wins unless isDateTimeEmpty says it is empty, in which case
                // the master BIRTH_DATE is used; the result is parsed by Convert.ToDateTime at
                // display time.
                dob = CommonFunctions.isDateTimeEmpty(dob) ? dob1 : dob;
                this.spanUCC.InnerText = Convert.ToString(dt.Rows[0]["ucc"]).Trim();

                // Inputs are filled only on the first load so that values the user posted back are
                // not overwritten before the click handler reads them.
                if (!this.Page.IsPostBack)
                {
                    // province holds the request's saved marital status; a non-empty value means
                    // this step was saved before, and that flag is passed to redirectToLastPage
                    // with the saved step and current URL before any field is filled.
                    string province = Convert.ToString(dt.Rows[0]["maritalStatus"]).Trim();
                    eKYC.ReKYCFunctions.redirectToLastPage(Response, step, Request.RawUrl, !string.IsNullOrEmpty(province));
                    if (!string.IsNullOrEmpty(province))
                    {
                        this.rdblMaritalStatus.SelectedValue = province;
                        this.txtAnnualIncome.Value = Convert.ToString(dt.Rows[0]["annualIncome"]);
                        this.txtTradingExperience.Value = Convert.ToString(dt.Rows[0]["tradingExperience"]);
                        this.selectOccupation.Value = Convert.ToString(dt.Rows[0]["occupation"]);
                        this.checkPoliticallyExposed.Checked = Convert.ToBoolean(dt.Rows[0]["poltExposed"]);
                    }
                    else
                    {
                        // Falls back to the master record's code: "01" maps to M, "02" to S, and
                        // any other non-empty code leaves the radio list unselected.
                        province = Convert.ToString(dtMast.Rows[0]["MaritalStatus"]).Trim();
                        if (!string.IsNullOrEmpty(province))
                        {
                            if (province == "01") province = "M";
                            else if (province == "02") province = "S";
                            else province = "";

                            if (!string.IsNullOrEmpty(province))
                                this.rdblMaritalStatus.SelectedValue = province;
                        }
                    }
                }

                this.spanPAN.InnerText = PAN_NO;
                this.spanAadhaar.InnerText = Aadhaar;
                this.hFullName.InnerText = FullName;
                // Convert.ToDateTime parses with the current culture and throws if the chosen
                // value is not a date.
                this.spanDOB.InnerHtml = Convert.ToDateTime(dob).ToString("dd-MM-yyyy");

                // Prefers an address saved for this request and otherwise uses the master record;
                // parts are joined with ", " in fixed order, so empty parts still leave their
                // separators, e.g. "Line1, , , City, ...".
                dt = ssFunctions.getDataTable(tableName: "REKYC_Address", cWhere: "requestId='" + requestId.Replace("'", "''") + "'", cColumns: "");
                if (dt.Rows.Count > 0)
                {
                    this.spanAddress.InnerText = Convert.ToString(dt.Rows[0]["Add1"]) + ", " + Convert.ToString(dt.Rows[0]["Add2"]) + ", " + Convert.ToString(dt.Rows[0]["Add3"]) + ", " + Convert.ToString(dt.Rows[0]["City"]) + ", " + Convert.ToString(dt.Rows[0]["Pin"]) + ", " + Convert.ToString(dt.Rows[0]["State"]) + ", " + Convert.ToString(dt.Rows[0]["Country"]);
                }
                else
                {
                    this.spanAddress.InnerText = Convert.ToString(dtMast.Rows[0]["ADD1"]) + ", " + Convert.ToString(dtMast.Rows[0]["ADD2"]) + ", " + Convert.ToString(dtMast.Rows[0]["ADD3"]) + ", " + Convert.ToString(dtMast.Rows[0]["CITY"]) + ", " + Convert.ToString(dtMast.Rows[0]["PIN"]) + ", " + Convert.ToString(dtMast.Rows[0]["STATECD"]) + ", " + Convert.ToString(dtMast.Rows[0]["COUNTRY"]);
                }

                //******Show UID Photo********

                this.ImgAadhaar.Src = "../ekyc/images/photo-not-available.png";
                this.ImgLivePhotoCaptured.Src = "../ekyc/images/photo-not-available.png";
                // Both images start as the placeholder and are replaced only when the request's
                // document row has non-empty content; the stored string is turned into bytes with
                // Encoding.Default and Base64-encoded into a data URI.
                dt = ssFunctions.getDataTable(tableName: "REKYC_documents", cWhere: "requestId='" + requestId.Replace("'", "''") + "'", cColumns: "");
                if (dt.Rows.Count > 0)
                {
                    if (!string.IsNullOrEmpty(Convert.ToString(dt.Rows[0]["photoFileContent"]).Trim()))
                        this.ImgAadhaar.Src = "data:image/png;base64;base64," + Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(Convert.ToString(dt.Rows[0]["photoFileContent"])));

                    if (!string.IsNullOrEmpty(Convert.ToString(dt.Rows[0]["capturePhotoFileContent"]).Trim()))
                        this.ImgLivePhotoCaptured.Src = "data:image/png;base64;base64," + Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(Convert.ToString(dt.Rows[0]["capturePhotoFileContent"])));
                }
            }
        }

        /// <summary>
        /// Re-reads the open request rather than relying on state from bindData, then validates and
        /// saves the inputs.
        /// </summary>
        protected void btnContinueClick_Click(object sender, EventArgs e)
        {
            ssDataTable dt = ssFunctions.getDataTable(tableName: "REKYC_REQUESTS", cWhere: "subcd='" + Convert.ToString(ssApp.oApp.SessionVars.Subcd).Replace("'", "''") + "' AND status<>2", cColumns: "");
            if (dt.Rows.Count < 1)
                Response.Redirect("ConfirmDetails.aspx");

            requestId = Convert.ToString(dt.Rows[0]["requestId"]).Trim();
            string step = Convert.ToString(dt.Rows[0]["step"]).Trim();
            bool reactivationReq = Convert.ToBoolean(dt.Rows[0]["reactivationReq"]);
            string changes = Convert.ToString(dt.Rows[0]["changes"]).Trim();
            string fetchDataFrom = Convert.ToString(dt.Rows[0]["fetchDataFrom"]).Trim();

            // An empty annual income only registers a client alert; nothing is saved and the page
            // re-renders.
            if (string.IsNullOrEmpty(this.txtAnnualIncome.Value))
            {
                ScriptManager.RegisterStartupScript
                (
                    this.Page,
                    this.Page.GetType(),
                    "Message",
                    "alertModal('Error', 'Please enter your Annual Income!');",
                    true
                );
            }
            else if (Convert.ToDouble(txtAnnualIncome.Value) <= 0.0)
            {
                ScriptManager.RegisterStartupScript
                (
                    this.Page,
                    this.Page.GetType(),
                    "Message",
                    "alertModal('Error', 'Annual Income can\\'t be 0 or negetive!');",
                    true
                );
            }
            else
            {
                // ssReplace sets the income-profile columns on the loaded request row; the
                // checkbox is stored as a boolean.
                dt.ssReplace("annualIncome", this.txtAnnualIncome.Value);
                dt.ssReplace("maritalStatus", this.rdblMaritalStatus.SelectedItem.Value);
                dt.ssReplace("tradingExperience", this.txtTradingExperience.Value);
                dt.ssReplace("occupation", this.selectOccupation.Value);
                dt.ssReplace("poltExposed", this.checkPoliticallyExposed.Checked);

                // Only a request currently on IncomeProfile moves forward: getNextStepFromChanges
                // picks the next step from the change list, it is saved, and the user goes to that
                // step's page. When the user revisits this page from a later step, the saved step
                // is kept and they return to its page.
                if (step == "IncomeProfile")
                {
                    string nextStep = eKYC.ReKYCFunctions.getNextStepFromChanges(changes, "IncomeProfile");
                    dt.ssReplace("step", nextStep);
                    // The update runs before Response.Redirect because the redirect ends the
                    // response and nothing after it executes.
                    dt.ssUpdate();
                    Response.Redirect(eKYC.ReKYCFunctions.getRedirectPage(nextStep));
                }
                else
                {
                    dt.ssUpdate();
                    Response.Redirect(eKYC.ReKYCFunctions.getRedirectPage(step));
                }
            }
        }
    }
}
