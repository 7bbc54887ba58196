/*
 * Handles the Aadhaar and PAN step of eKYC, using DigiLocker results that other code leaves in
 * session. Every load reads ekycId and fills broker name, PAN and applicant name from the request
 * row. On the first load it either returns the user to the page for the recorded step, when the
 * DigiLocker session values are missing, or parses them into the preview through
 * processDigiLockerData. The Continue button posts back to btnContinueClick_Click, which confirms
 * through ConfirmDetails, restarts the DigiLocker fetch or moves to manual processing.
 * ConfirmDetails validates the DigiLocker PAN against the entered details and PAN against Aadhaar,
 * then writes the files, the address row, the documents row and the request row before
 * redirecting. The session keys are the shared state, and both confirmation and a restart clear
 * them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;

namespace Connect_DotNet.eKYC
{
    public partial class aadhaarKYC : Page
    {
        /// <summary>
        /// Filled from session at the start of every request, before any click handler runs, and
        /// used as the key for every EKYC table lookup here.
        /// </summary>
        private string ekycId = "";

        /// <summary>
        /// Response.Redirect with one argument ends the request, so a missing ekycId never reaches
        /// bindData.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            ekycId = Convert.ToString(Session["ekycId"]);
            if (String.IsNullOrEmpty(ekycId))
                Response.Redirect("OpenAccount.aspx");
            bindData();
        }

        /// <summary>
        /// Runs on every request, postbacks included, so labels are refilled and a vanished request
        /// row redirects before any event handler runs; the DigiLocker preview is built only on the
        /// first load.
        /// </summary>
        private void bindData()
        {
            // The broker name is a single field from the colist table in the admin database,
            // looked up by co.
            spanBrokerName.InnerHtml = ssCon.Db().getSingleFieldParameterized(ssCon.vars().cAdminDbName + "..colist", "descr", "co=@co", new Dictionary<string, object> { { "@co", "01" } });

            garvaNor.ssDataTable dtEKYC_REQUESTS = eKYCfunctions.getEkycRequestDt(ekycId);
            if (dtEKYC_REQUESTS.Rows.Count < 1)
                Response.Redirect("OpenAccount.aspx");

            // PAN is trimmed and upper-cased, and values from the row are HTML-encoded before they
            // go into InnerHtml.
            spanPAN.InnerHtml = HttpUtility.HtmlEncode(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["pan"]).Trim().ToUpper());
            // The middle name adds its space only when it is non-empty: first A, empty middle and
            // last C give A C, and middle B gives A B C.
            string applicantName = Convert.ToString(dtEKYC_REQUESTS.Rows[0]["firstName"]).Trim()
                + (String.IsNullOrEmpty(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["middleName"]).Trim()) ? "" : " " + Convert.ToString(dtEKYC_REQUESTS.Rows[0]["middleName"]).Trim())
                + " " + Convert.ToString(dtEKYC_REQUESTS.Rows[0]["lastName"]).Trim();
            spanName.InnerHtml = HttpUtility.HtmlEncode(applicantName.Trim().ToUpper());

            if (!IsPostBack)
            {
                // Any value other than no, compared trimmed and case-insensitively, counts as
                // enabled, an empty value included; when the setting is disabled the manual
                // processing option is hidden.
                bool NSDL_PAN_VERIFICATION = garvaNor.ssFunctions.GetKeyData("NSDL_PAN_VERIFICATION").Trim().ToLower() != "No".ToLower();
                if (NSDL_PAN_VERIFICATION == false)
                    spanManuallyProcessing.Style.Add("display", "none");

                // Only eAadhaarXML and issuedDocuments are required here; an empty panXML still
                // reaches processDigiLockerData, which handles it.
                bool all3DocIsNotEmpty = !String.IsNullOrEmpty(Convert.ToString(Session["eAadhaarXML"]))
                    && !String.IsNullOrEmpty(Convert.ToString(Session["issuedDocuments"]));

                if (!all3DocIsNotEmpty)
                {
                    // Without DigiLocker data the user is routed by the recorded step, with the
                    // current URL and the fetchDataFrom value passed along.
                    eKYCfunctions.redirectToLastPage(Response, Convert.ToString(dtEKYC_REQUESTS.Rows[0]["step"]), Request.RawUrl,
                        String.IsNullOrEmpty(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["fetchDataFrom"])) ? ""
                        : Convert.ToString(dtEKYC_REQUESTS.Rows[0]["fetchDataFrom"]));
                }
                else
                    processDigiLockerData(dtEKYC_REQUESTS);
            }
        }

        /// <summary>
        /// Clears all seven DigiLocker values that this page reads from session; the callback URL,
        /// request type and request id keys are left alone.
        /// </summary>
        private void clearDigiLockerDataSessions()
        {
            Session["issuedDocuments"] = null;
            Session["eAadhaarXML"] = null;
            Session["panXML"] = null;
            Session["panBase64"] = null;
            Session["aadhaarBase64"] = null;
            Session["uriPAN"] = null;
            Session["uriADHAR"] = null;
        }

        /// <summary>
        /// Builds the preview shown before confirmation and saves nothing to the EKYC tables; the
        /// result reaches the client through hidden inputs, hdnMsgModalOpen for an alert and
        /// hdnDetailsModalOpen for the details modal.
        /// </summary>
        private void processDigiLockerData(garvaNor.ssDataTable dtEKYC_REQUESTS)
        {
            // All seven session values are read, but only eAadhaarXML and panXML decide what is
            // shown.
            string issuedDocuments = Convert.ToString(Session["issuedDocuments"]);
            string eAadhaarXML = Convert.ToString(Session["eAadhaarXML"]);
            string panXML = Convert.ToString(Session["panXML"]);
            string panBase64 = Convert.ToString(Session["panBase64"]);
            string aadhaarBase64 = Convert.ToString(Session["aadhaarBase64"]);
            string uriPAN = Convert.ToString(Session["uriPAN"]);
            string uriADHAR = Convert.ToString(Session["uriADHAR"]);

            INIFile cINI = new INIFile("shrdbms_web.ini");
            string baseFolder = cINI.Read("KYC", "BASE_FOLDER");
            string eKycFolder = baseFolder + "\\eKYC";
            string tempFolder = CommonFunctions.getFolder(eKycFolder + "\\temp");

            if (String.IsNullOrEmpty(eAadhaarXML))
            {
                string modalHTML = "<h4 style='color:red'>Aadhaar is not linked to the DigiLocker account.</h4>";
                modalHTML += "You can link your <b>Aadhaar</b> and <b>PAN</b> through DigiLocker mobile app.";
                modalHTML += "<br><h4>Know how to upload issued documents to DigiLocker</h4>";
                modalHTML += "1. Log in to your DigiLocker account from mobile app";
                modalHTML += "<br>2. Click on the 'issued documents' tab/ section";
                modalHTML += "<br>3. Enter the type of government-issued document you want to add.";
                modalHTML += "<br>4. After selecting the service, you need to enter the details of the document and request the issuer for the document";

                // setAlertMsg combines the title and HTML, and the result is stored in the hidden
                // input rather than written to a label.
                hdnMsgModalOpen.Value = eKYCconst.setAlertMsg("Aadhaar not linked with DigiLocker", modalHTML);
            }
            else
            {
                bool NSDL_PAN_VERIFICATION = garvaNor.ssFunctions.GetKeyData("NSDL_PAN_VERIFICATION").Trim().ToLower() != "No".ToLower();

                // The PAN-not-linked alert appears only when panXML is empty and NSDL verification
                // is off; with verification on, a missing PAN document still shows the details,
                // with the PAN section hidden.
                if (String.IsNullOrEmpty(panXML) && !NSDL_PAN_VERIFICATION)
                {
                    string modalHTML = "<h4 style='color:red'>PAN is not linked to the DigiLocker account.</h4>";
                    modalHTML += "You can link your <b>Aadhaar</b> and <b>PAN</b> through DigiLocker mobile app.";
                    modalHTML += "<br><h4>Know how to upload issued documents to DigiLocker</h4>";
                    modalHTML += "1. Log in to your DigiLocker account from mobile app";
                    modalHTML += "<br>2. Click on the 'issued documents' tab/ section";
                    modalHTML += "<br>3. Enter the type of government-issued document you want to add.";
                    modalHTML += "<br>4. After selecting the service, you need to enter the details of the document and request the issuer for the document";

                    hdnMsgModalOpen.Value = eKYCconst.setAlertMsg("PAN not linked with DigiLocker", modalHTML);
                }
                else
                {
                    #region "Aadhaar data"
                    eAadhaarData aadhaarData = new eAadhaarData();
                    aadhaarData.eAadhaarXML = eAadhaarXML;

                    string aadhaarTOKEN = aadhaarData.tkn;
                    string aadhaarName = aadhaarData.name;
                    string aadhaarNameUP = aadhaarName.Trim().ToUpper();
                    // The Aadhaar birth date must be exactly a two-digit day, a two-digit month
                    // and a four-digit year joined by hyphens; ParseExact throws on anything else.
                    DateTime aadhaarDOB = DateTime.ParseExact(aadhaarData.dob, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture);
                    string aadhaarHouse = aadhaarData.house;
                    string aadhaarStreet = aadhaarData.street;
                    string aadhaarLm = aadhaarData.lm;
                    string aadhaarDist = aadhaarData.dist;
                    string aadhaarVtc = aadhaarData.vtc;
                    string aadhaarPC = aadhaarData.pc;
                    string aadhaarState = aadhaarData.state;
                    string aadhaarCountry = aadhaarData.country;
                    string aadhaarLD_house = aadhaarData.LData_house;
                    string aadhaarLD_street = aadhaarData.LData_street;
                    string aadhaarLD_lm = aadhaarData.LData_lm;
                    string aadhaarLD_dist = aadhaarData.LData_dist;
                    string aadhaarLD_vtc = aadhaarData.LData_vtc;
                    string aadhaarLD_pc = aadhaarData.LData_pc;
                    string aadhaarLD_state = aadhaarData.LData_state;
                    string aadhaarLD_country = aadhaarData.LData_country;

                    divAadhaarDetails.Style.Add("display", "block");
                    this.aadhaarName.InnerHtml = HttpUtility.HtmlEncode(aadhaarNameUP);
                    aadhaarNumber.InnerHtml = HttpUtility.HtmlEncode(aadhaarData.uid);
                    this.aadhaarDOB.InnerHtml = aadhaarDOB.ToString("dd-MM-yyyy");
                    aadhaarGender.InnerHtml = HttpUtility.HtmlEncode(aadhaarData.gender);
                    // Address parts are joined with comma separators whatever they contain, so an
                    // empty part shows as two adjacent commas.
                    aadhaarAddress.InnerHtml = HttpUtility.HtmlEncode(aadhaarData.Add1 + ", " + aadhaarData.Add2 + ", " + aadhaarData.Add3
                        + ", " + aadhaarData.City + ", " + aadhaarData.pinCode + ", " + aadhaarData.state + ", " + aadhaarData.country);
                    aadhaarPhoto.Src = "data:image/png;base64;base64," + aadhaarData.Pht;
                    #endregion

                    #region "PAN data"
                    PANdata panDATA = new PANdata();
                    panDATA.panXML = panXML;
                    // Trim runs on number and name before the panXML check below, so these reads
                    // happen even when panXML is empty.
                    string panNumber = panDATA.number.Trim().ToUpper();
                    string panStatus = panDATA.status;
                    string panName = panDATA.name.Trim().ToUpper();
                    string panGender = panDATA.gender;
                    string panDOB = panDATA.dob;

                    // The PAN section is shown only when PAN XML exists; without it the section is
                    // hidden and the Aadhaar details still show.
                    if (!String.IsNullOrEmpty(panXML))
                    {
                        divPANDetails.Style.Add("display", "block");
                        this.panName.InnerHtml = HttpUtility.HtmlEncode(panName);
                        this.panNumber.InnerHtml = HttpUtility.HtmlEncode(panNumber);
                        this.panStatus.InnerHtml = HttpUtility.HtmlEncode(panStatus);
                        this.panDOB.InnerHtml = HttpUtility.HtmlEncode(panDOB);
                        this.panGender.InnerHtml = HttpUtility.HtmlEncode(panGender);
                    }
                    else
                        divPANDetails.Style.Add("display", "none");
                    #endregion

                    // Set only when Aadhaar data was parsed; both alert branches leave it
                    // unchanged.
                    hdnDetailsModalOpen.Value = "Show";
                }
            }
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, each showing one alert:
        /// DigiLocker PAN status, DigiLocker PAN number against the entered PAN, DigiLocker PAN
        /// name against the entered name, DigiLocker PAN birth date against the stored Birthdate,
        /// and then the entered name and Birthdate against Aadhaar when EKYC_PANAADHAAR_MATCH is
        /// on. Files and rows are saved and the user redirected only when every check passes.
        /// </summary>
        private void ConfirmDetails()
        {
            // The row is read again rather than reused from bindData, and the redirect ends the
            // request when the row is gone.
            garvaNor.ssDataTable dtEKYC_REQUESTS = eKYCfunctions.getEkycRequestDt(ekycId);
            if (dtEKYC_REQUESTS.Rows.Count < 1)
                Response.Redirect("OpenAccount.aspx");

            string issuedDocuments = Convert.ToString(Session["issuedDocuments"]);
            string eAadhaarXML = Convert.ToString(Session["eAadhaarXML"]);
            string panXML = Convert.ToString(Session["panXML"]);
            string panBase64 = Convert.ToString(Session["panBase64"]);
            string aadhaarBase64 = Convert.ToString(Session["aadhaarBase64"]);
            string uriPAN = Convert.ToString(Session["uriPAN"]);
            string uriADHAR = Convert.ToString(Session["uriADHAR"]);

            // An empty eAadhaarXML here means the session values were cleared or never filled, and
            // the details path cannot run without it.
            if (String.IsNullOrEmpty(eAadhaarXML))
            {
                // This failure also clears the session, so a later load finds no DigiLocker data.
                clearDigiLockerDataSessions();

                #region "modal html content"
                string modalHTML = "<h4 style='color:red'>Aadhaar is not linked to the DigiLocker account.</h4>";
                modalHTML += "You can link your <b>Aadhaar</b> and <b>PAN</b> through DigiLocker mobile app.";
                modalHTML += "<br><h4>Know how to upload issued documents to DigiLocker</h4>";
                modalHTML += "1. Log in to your DigiLocker account from mobile app";
                modalHTML += "<br>2. Click on the 'issued documents' tab/ section";
                modalHTML += "<br>3. Enter the type of government-issued document you want to add.";
                modalHTML += "<br>4. After selecting the service, you need to enter the details of the document and request the issuer for the document";
                #endregion

                // Errors are raised by a startup script that calls confirmDetailsShowErrorAlert;
                // JavaScriptStringEncode keeps quotes and line breaks in the HTML from ending the
                // string literal.
                ScriptManager.RegisterStartupScript(this, this.GetType(), "ShowAlert",
                    "confirmDetailsShowErrorAlert(\"Aadhaar not linked with DigiLocker\", \"" + HttpUtility.JavaScriptStringEncode(modalHTML) + "\");", true);
            }
            else
            {
                #region "Aadhaar data"
                eAadhaarData aadhaarData = new eAadhaarData();
                aadhaarData.eAadhaarXML = eAadhaarXML;

                string aadhaarTOKEN = aadhaarData.tkn;
                string aadhaarName = aadhaarData.name;
                string aadhaarNameUP = aadhaarName.Trim().ToUpper();
                // Parsed with the same exact format as in processDigiLockerData, and compared with
                // the stored Birthdate further down.
                DateTime aadhaarDOB = DateTime.ParseExact(aadhaarData.dob, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture);
                string aadhaarHouse = aadhaarData.house;
                string aadhaarStreet = aadhaarData.street;
                string aadhaarLm = aadhaarData.lm;
                string aadhaarDist = aadhaarData.dist;
                string aadhaarVtc = aadhaarData.vtc;
                string aadhaarPC = aadhaarData.pc;
                string aadhaarState = aadhaarData.state;
                string aadhaarCountry = aadhaarData.country;
                string aadhaarLD_house = aadhaarData.LData_house;
                string aadhaarLD_street = aadhaarData.LData_street;
                string aadhaarLD_lm = aadhaarData.LData_lm;
                string aadhaarLD_dist = aadhaarData.LData_dist;
                string aadhaarLD_vtc = aadhaarData.LData_vtc;
                string aadhaarLD_pc = aadhaarData.LData_pc;
                string aadhaarLD_state = aadhaarData.LData_state;
                string aadhaarLD_country = aadhaarData.LData_country;
                #endregion

                #region "PAN data"
                // Entered details come from the request row; Birthdate is turned back into a date
                // with Convert.ToDateTime, which follows the server culture, while DigiLocker
                // dates use ParseExact.
                string panDOB = Convert.ToString(dtEKYC_REQUESTS.Rows[0]["Birthdate"]);
                string panNo = Convert.ToString(dtEKYC_REQUESTS.Rows[0]["pan"]).Trim();
                // The name is assembled as in bindData and upper-cased, so it can be compared with
                // the upper-cased DigiLocker PAN name.
                string panName = (Convert.ToString(dtEKYC_REQUESTS.Rows[0]["firstName"]).Trim()
                                  + (String.IsNullOrEmpty(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["middleName"]).Trim()) ? ""
                                  : " " + Convert.ToString(dtEKYC_REQUESTS.Rows[0]["middleName"]).Trim())
                                  + " " + Convert.ToString(dtEKYC_REQUESTS.Rows[0]["lastName"]).Trim())
                                  .Trim().ToUpper();

                PANdata panDATA = new PANdata();
                panDATA.panXML = panXML;
                string panNumber_digilocker = panDATA.number.Trim().ToUpper();
                string panStatus_digilocker = panDATA.status;
                string panName_digilocker = panDATA.name.Trim().ToUpper();
                string panGender_digilocker = panDATA.gender;
                string panDOB_digilocker = panDATA.dob;
                // Cleared after parsing and before any check, so every outcome below, pass or
                // fail, leaves no DigiLocker data in session.
                clearDigiLockerDataSessions();
                #endregion

                // The temp folder is the KYC BASE_FOLDER setting from shrdbms_web.ini plus
                // eKYC\temp; getFolder returns the path that the files below are written into.
                INIFile cINI = new INIFile("shrdbms_web.ini");
                string baseFolder = cINI.Read("KYC", "BASE_FOLDER");
                string eKycFolder = baseFolder + "\\eKYC";
                string tempFolder = CommonFunctions.getFolder(eKycFolder + "\\temp");

                // The status and number checks need a DigiLocker PAN number and are both skipped
                // when it is empty. Any status other than A, after trimming, is reported as not
                // active.
                if (!String.IsNullOrEmpty(panNumber_digilocker) && panStatus_digilocker.Trim() != "A")
                {
                    #region "modal html content"
                    string modalHTML = "<span style='color:red'>Your PAN [" + HttpUtility.HtmlEncode(panNumber_digilocker) + "] status is <b>Not Active</b>[" + HttpUtility.HtmlEncode(panStatus_digilocker.Trim()) + "]!</span>";
                    modalHTML += "<br><br>Name on PAN [" + HttpUtility.HtmlEncode(panName_digilocker) + "]";
                    #endregion

                    ScriptManager.RegisterStartupScript(this, this.GetType(), "ShowAlert",
                        "confirmDetailsShowErrorAlert(\"PAN status is Not Active in DigiLocker\", \"" + HttpUtility.JavaScriptStringEncode(modalHTML) + "\");", true);
                }
                else if (!String.IsNullOrEmpty(panNumber_digilocker) && panNumber_digilocker.Trim() != panNo.Trim())
                {
                    #region "modal html content"
                    // Each value placed into the alert HTML is HTML-encoded before the whole
                    // string is JavaScript-encoded for the script call.
                    string modalHTML = "<span style='color:red'>Your PAN number [" + HttpUtility.HtmlEncode(panNo) + "] - <b>" + HttpUtility.HtmlEncode(panName) + "</b> is mismatch with DigiLocker account [" + HttpUtility.HtmlEncode(panNumber_digilocker.Trim()) + "] - <b>" + HttpUtility.HtmlEncode(panName_digilocker) + "</b>.</span>";
                    modalHTML += "<br><br>The Aadhaar [" + HttpUtility.HtmlEncode(aadhaarData.uid) + "] and the PAN [" + HttpUtility.HtmlEncode(panNo) + "] should belong to you, the applicant, " +
                                 "if it does not, your application will be rejected.";
                    modalHTML += "<br><br>Your name, dob must match in both documents Aadhaar and PAN , " +
                                 "if it does not, then you can resolve the name mismatch issue by changing your name on " +
                                 "the PAN Card from " + "<a href='https://www.onlineservices.nsdl.com/paam/endUserRegisterContact.html'>NSDL</a>" +
                                 "  or on the Aadhaar Card from " + "<a href='https://www.uidai.gov.in'>UIDAI</a>" + ".";
                    #endregion

                    ScriptManager.RegisterStartupScript(this, this.GetType(), "ShowAlert",
                        "confirmDetailsShowErrorAlert(\"PAN number is mismatch with DigiLocker account\", \"" + HttpUtility.JavaScriptStringEncode(modalHTML) + "\");", true);
                }
                else if (!String.IsNullOrEmpty(panName_digilocker) && panName_digilocker.Trim().ToUpper() != panName)
                {
                    #region "modal html content"
                    // The entered name is upper-cased and the DigiLocker name is trimmed and
                    // upper-cased, so case and outer spaces are ignored but inner spacing must
                    // match: A followed by two spaces and B differs from A B.
                    string modalHTML = "<span style='color:red'>Your name mismatch between entered pancard [" + HttpUtility.HtmlEncode(panNo) + "] - <b>" + HttpUtility.HtmlEncode(panName) + "</b> and digiLocker pancard [" + HttpUtility.HtmlEncode(panNumber_digilocker.Trim()) + "] - <b>" + HttpUtility.HtmlEncode(panName_digilocker) + "</b>.</span>";
                    modalHTML += "<br><br>The Aadhaar [" + HttpUtility.HtmlEncode(aadhaarData.uid) + "] and the PAN [" + HttpUtility.HtmlEncode(panNo) + "] should belong to you, the applicant, " +
                                 "if it does not, your application will be rejected.";
                    modalHTML += "<br><br>Your name, dob must match in both documents Aadhaar and PAN , " +
                                 "if it does not, then you can resolve the name mismatch issue by changing your name on " +
                                 "the PAN Card from " + "<a href='https://www.onlineservices.nsdl.com/paam/endUserRegisterContact.html'>NSDL</a>" +
                                 "  or on the Aadhaar Card from " + "<a href='https://www.uidai.gov.in'>UIDAI</a>" + ".";
                    #endregion

                    ScriptManager.RegisterStartupScript(this, this.GetType(), "ShowAlert",
                        "confirmDetailsShowErrorAlert(\"PAN name is mismatch with DigiLocker account\", \"" + HttpUtility.JavaScriptStringEncode(modalHTML) + "\");", true);
                }
                else
                {
                    // The DigiLocker PAN birth date is checked only when present; a mismatch
                    // returns at once, so the Aadhaar checks run only when it matches or is
                    // absent.
                    if (!String.IsNullOrEmpty(panDOB_digilocker))
                    {
                        DateTime panDOB3 = DateTime.ParseExact(panDOB_digilocker, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture);
                        if (panDOB3 != Convert.ToDateTime(panDOB))
                        {
                            #region "modal html content"
                            // Dates in the alert are printed in the same day-month-year form as
                            // the DigiLocker input.
                            string modalHTML = "<span style='color:red'>Your date of birth - <b>" + (Convert.ToDateTime(panDOB)).ToString("dd-MM-yyyy") + "</b> mismatch with digiLocker pancard [" + HttpUtility.HtmlEncode(panNumber_digilocker.Trim()) + "] - <b>" + panDOB3.ToString("dd-MM-yyyy") + "</b>.</span>";
                            modalHTML += "<br><br>The Aadhaar [" + HttpUtility.HtmlEncode(aadhaarData.uid) + "] and the PAN [" + HttpUtility.HtmlEncode(panNo) + "] should belong to you, the applicant, " +
                                         "if it does not, your application will be rejected.";
                            modalHTML += "<br><br>Your date of birth must match in both documents Aadhaar and PAN , " +
                                         "if it does not, then you can resolve the date of birth mismatch issue by changing your date of birth on " +
                                         "the PAN Card from " + "<a href='https://www.onlineservices.nsdl.com/paam/endUserRegisterContact.html'>NSDL</a>" +
                                         "  or on the Aadhaar Card from " + "<a href='https://www.uidai.gov.in'>UIDAI</a>" + ".";
                            #endregion

                            ScriptManager.RegisterStartupScript(this, this.GetType(), "ShowAlert",
                                "confirmDetailsShowErrorAlert(\"PAN Date of birth mismatch with DigiLocker account\", \"" + HttpUtility.JavaScriptStringEncode(modalHTML) + "\");", true);

                            // return ends the method without saving; the other failures reach the
                            // end through the if-else chain instead.
                            return;
                        }
                    }

                    // Matching stays on for any property value other than NO after trimming and
                    // upper-casing.
                    bool EKYC_PANAADHAAR_MATCH = garvaNor.ssFunctions.GetSysProp("EKYC", "EKYC_PANAADHAAR_MATCH", "", "", null, "YES").Trim().ToUpper() != "NO";
                    // With the non-short-circuit &, IsSamePersonName is called even when matching
                    // is off; it receives the entered PAN name and the Aadhaar name as read.
                    if (!CommonFunctions.IsSamePersonName(panName, aadhaarName) & EKYC_PANAADHAAR_MATCH)
                    {
                        #region "modal html content"
                        string modalHTML = "<span style='color:red'>Your name mismatch between pan card [" + HttpUtility.HtmlEncode(panNo) + "] - <b>" + HttpUtility.HtmlEncode(panName) + "</b>  and aadhar card [" + HttpUtility.HtmlEncode(aadhaarData.uid) + "] - <b>" + HttpUtility.HtmlEncode(aadhaarName) + "</b>.</span>";
                        modalHTML += "<br><br>The Aadhaar [" + HttpUtility.HtmlEncode(aadhaarData.uid) + "] and the PAN [" + HttpUtility.HtmlEncode(panNo) + "] should belong to you, the applicant, " +
                                     "if it does not, your application will be rejected.";
                        modalHTML += "<br><br>Your name must match in both documents Aadhaar and PAN , " +
                                     "if it does not, then you can resolve the name mismatch issue by changing your name on " +
                                     "the PAN Card from " + "<a href='https://www.onlineservices.nsdl.com/paam/endUserRegisterContact.html'>NSDL</a>" +
                                     "  or on the Aadhaar Card from " + "<a href='https://www.uidai.gov.in'>UIDAI</a>" + ".";
                        #endregion

                        ScriptManager.RegisterStartupScript(this, this.GetType(), "ShowAlert",
                            "confirmDetailsShowErrorAlert(\"Name mismatch between PAN and Aadhaar\", \"" + HttpUtility.JavaScriptStringEncode(modalHTML) + "\");", true);
                    }
                    else if (Convert.ToDateTime(panDOB) != aadhaarDOB & EKYC_PANAADHAAR_MATCH)
                    {
                        #region "modal html content"
                        // With matching off, both this branch and the name branch stay false and
                        // the flow goes straight to saving; with matching on, the stored Birthdate
                        // must equal the Aadhaar date.
                        string modalHTML = "<span style='color:red'>Your date of birth - <b>" + (Convert.ToDateTime(panDOB)).ToString("dd-MM-yyyy") + "</b> mismatch with aadhar card [" + HttpUtility.HtmlEncode(aadhaarData.uid) + "] - <b>" + aadhaarDOB.ToString("dd-MM-yyyy") + "</b>.</span>";
                        modalHTML += "<br><br>The Aadhaar [" + HttpUtility.HtmlEncode(aadhaarData.uid) + "] and the PAN [" + HttpUtility.HtmlEncode(panNo) + "] should belong to you, the applicant, " +
                                     "your application will be rejected.";
                        modalHTML += "<br><br>Your date of birth must match in both documents Aadhaar and PAN , " +
                                     "if it does not, then you can resolve the date of birth mismatch issue by changing your date of birth on " +
                                     "the PAN Card from " + "<a href='https://www.onlineservices.nsdl.com/paam/endUserRegisterContact.html'>NSDL</a>" +
                                     "  or on the Aadhaar Card from " + "<a href='https://www.uidai.gov.in'>UIDAI</a>" + ".";
                        #endregion

                        ScriptManager.RegisterStartupScript(this, this.GetType(), "ShowAlert",
                            "confirmDetailsShowErrorAlert(\"Date of birth mismatch with Aadhaar\", \"" + HttpUtility.JavaScriptStringEncode(modalHTML) + "\");", true);
                    }
                    else
                    {
                        #region "Save pan file"
                        // Reached only when every check passed. DigiLocker PDFs are written to the
                        // temp folder under their URIs, so uriPAN X gives X.pdf; missing base64
                        // leaves the path empty.
                        string panFilePath = "";
                        if (!String.IsNullOrEmpty(panBase64))
                        {
                            panFilePath = tempFolder + "\\" + uriPAN + ".pdf";
                            System.IO.File.WriteAllBytes(panFilePath, Convert.FromBase64String(panBase64));
                        }
                        #endregion

                        #region "Save adhaar file"
                        string adhaarFilePath = "";
                        if (!String.IsNullOrEmpty(aadhaarBase64))
                        {
                            adhaarFilePath = tempFolder + "\\" + uriADHAR + ".pdf";
                            System.IO.File.WriteAllBytes(adhaarFilePath, Convert.FromBase64String(aadhaarBase64));
                        }
                        #endregion

                        #region "Save eaadhaar file"
                        // The eAadhaar XML is written in every case, named uriADHAR plus .xml.
                        string adhaarPdfPath = tempFolder + "\\" + uriADHAR + ".xml";
                        System.IO.File.WriteAllText(adhaarPdfPath, eAadhaarXML);
                        #endregion

                        #region "aadhar image"
                        string aadharphotoname = uriADHAR + ".png";
                        // The photo is decoded from the Pht value of the Aadhaar XML and saved as
                        // uriADHAR plus .png.
                        System.IO.File.WriteAllBytes(tempFolder + "\\" + aadharphotoname, Convert.FromBase64String(aadhaarData.Pht));
                        #endregion

                        #region "Save aadhaaar pdf"
                        // Without a DigiLocker Aadhaar PDF, convertToPDF is called with uriADHAR
                        // and the eKYC folder, and its returned path is used for the documents
                        // row.
                        if (String.IsNullOrEmpty(adhaarFilePath.Trim()))
                            adhaarFilePath = aadhaarData.convertToPDF(uriADHAR, eKycFolder);
                        #endregion

                        #region "Replace data"
                        // These request fields are set here but saved only by the ssUpdate near
                        // the end, after the address and documents rows are written.
                        dtEKYC_REQUESTS.ssReplace("aadhaar", aadhaarData.uid);
                        dtEKYC_REQUESTS.ssReplace("fetchDataFrom", "DigiLocker");
                        dtEKYC_REQUESTS.ssReplace("Gender", aadhaarData.gender);
                        dtEKYC_REQUESTS.ssReplace("Nationality", "Indian");
                        #endregion

                        #region "Save Aadhaar address to EKYC_Address"
                        garvaNor.ssDataTable dtEKYC_Address = garvaNor.ssFunctions.getDataTable("EKYC_Address", "ekycId=@ekycId",
                            new Dictionary<string, object> { { "@ekycId", ekycId } });
                        // There is one address row per request: the existing row is reused, or a
                        // blank one is appended and keyed by ekycId, so repeating the step
                        // overwrites it.
                        if (dtEKYC_Address.Rows.Count < 1)
                        {
                            dtEKYC_Address.ssAppendBlank();
                            dtEKYC_Address.ssReplace("ekycId", ekycId);
                        }

                        dtEKYC_Address.ssReplace("Add1", aadhaarData.Add1);
                        dtEKYC_Address.ssReplace("Add2", aadhaarData.Add2);
                        dtEKYC_Address.ssReplace("Add3", aadhaarData.Add3);
                        dtEKYC_Address.ssReplace("City", aadhaarData.City);
                        dtEKYC_Address.ssReplace("Pin", aadhaarData.pinCode);
                        // State takes stateCode, while the preview showed the state value.
                        dtEKYC_Address.ssReplace("State", aadhaarData.stateCode);
                        dtEKYC_Address.ssReplace("Country", aadhaarData.country);
                        // The correspondence address is filled with the same Aadhaar address.
                        dtEKYC_Address.ssReplace("cor_Add1", aadhaarData.Add1);
                        dtEKYC_Address.ssReplace("cor_Add2", aadhaarData.Add2);
                        dtEKYC_Address.ssReplace("cor_Add3", aadhaarData.Add3);
                        dtEKYC_Address.ssReplace("cor_City", aadhaarData.City);
                        dtEKYC_Address.ssReplace("cor_Pin", aadhaarData.pinCode);
                        dtEKYC_Address.ssReplace("cor_State", aadhaarData.stateCode);
                        dtEKYC_Address.ssReplace("cor_Country", aadhaarData.country);

                        // The address row is saved on its own, before the documents and request
                        // rows.
                        dtEKYC_Address.ssUpdate();
                        #endregion

                        #region "Save photo, pan file and aadhaar files to EKYC_documents"
                        garvaNor.ssDataTable dtEKYC_documents = garvaNor.ssFunctions.getDataTable("EKYC_documents", "ekycId=@ekycId",
                            new Dictionary<string, object> { { "@ekycId", ekycId } });
                        // Same reuse-or-append rule as the address row.
                        if (dtEKYC_documents.Rows.Count < 1)
                        {
                            dtEKYC_documents.ssAppendBlank();
                            dtEKYC_documents.ssReplace("ekycId", ekycId);
                        }

                        dtEKYC_documents.ssReplace("photoFileName", aadharphotoname);
                        // Binary content is stored as a string decoded with the system default
                        // encoding.
                        dtEKYC_documents.ssReplace("photoFileContent", System.Text.Encoding.Default.GetString(Convert.FromBase64String(aadhaarData.Pht)));
                        if (!String.IsNullOrEmpty(panFilePath))
                        {
                            // The stored name is the path with the temp folder prefix removed, so
                            // temp\X.pdf becomes X.pdf.
                            dtEKYC_documents.ssReplace("panFileName", panFilePath.Replace(tempFolder + "\\", ""));
                            dtEKYC_documents.ssReplace("panFileContent", System.Text.Encoding.Default.GetString(System.IO.File.ReadAllBytes(panFilePath)));
                        }
                        else
                        {
                            // Without a PAN PDF the PAN columns are blanked, so a PAN from an
                            // earlier pass does not remain.
                            dtEKYC_documents.ssReplace("panFileName", "");
                            dtEKYC_documents.ssReplace("panFileContent", "");
                        }
                        // Without PAN XML the ePan columns keep whatever the row held before.
                        if (!String.IsNullOrEmpty(panXML))
                        {
                            dtEKYC_documents.ssReplace("ePanFileName", uriPAN + ".xml");
                            dtEKYC_documents.ssReplace("ePanFileContent", System.Text.Encoding.Default.GetString(System.Text.Encoding.UTF8.GetBytes(panXML)));
                        }
                        // The XML text is encoded to UTF-8 bytes and then decoded with the default
                        // encoding for storage.
                        dtEKYC_documents.ssReplace("eAadhaarFileName", uriADHAR + ".xml");
                        dtEKYC_documents.ssReplace("eAadhaarFileContent", System.Text.Encoding.Default.GetString(System.Text.Encoding.UTF8.GetBytes(eAadhaarXML)));
                        // The Aadhaar PDF columns are written only when a path exists, either from
                        // DigiLocker or from convertToPDF.
                        if (!String.IsNullOrEmpty(adhaarFilePath))
                        {
                            dtEKYC_documents.ssReplace("AadhaarFileName", adhaarFilePath.Replace(tempFolder + "\\", ""));
                            dtEKYC_documents.ssReplace("AadhaarFileContent", System.Text.Encoding.Default.GetString(System.IO.File.ReadAllBytes(adhaarFilePath)));
                        }

                        dtEKYC_documents.ssUpdate();
                        #endregion

                        // panVerified is set only when a PAN PDF came from DigiLocker; this code
                        // never sets it to false.
                        if (!String.IsNullOrEmpty(panFilePath))
                            dtEKYC_REQUESTS.ssReplace("panVerified", true);

                        // Only a request at Segments updated advances, to Aadhaar KYC; any other
                        // step is kept as it is.
                        if (Convert.ToString(dtEKYC_REQUESTS.Rows[0]["step"]) == "Segments updated")
                        {
                            dtEKYC_REQUESTS.ssReplace("step", "Aadhaar KYC");
                            dtEKYC_REQUESTS.ssUpdate();

                            Response.Redirect(eKYCfunctions.getRedirectPage("Aadhaar KYC"));
                        }
                        else
                        {
                            dtEKYC_REQUESTS.ssUpdate();
                            // A request already at or past Upload documents, per getStepNo, with
                            // no PAN PDF is sent to uploadDocuments.aspx; otherwise the user goes
                            // to the page for the current step.
                            if (eKYCfunctions.getStepNo(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["step"]))
                                >= eKYCfunctions.getStepNo("Upload documents") && String.IsNullOrEmpty(panFilePath))
                            {
                                Response.Redirect("uploadDocuments.aspx");
                            }
                            else
                                Response.Redirect(eKYCfunctions.getRedirectPage(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["step"])));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// One server button serves three actions chosen by hdnBtnContinueClicked: ConfirmDetails,
        /// DigiLocker, and any other value, empty included, for manual processing. Page_Load and
        /// bindData have already run by the time this handler fires.
        /// </summary>
        protected void btnContinueClick_Click(object sender, EventArgs e)
        {
            if (hdnBtnContinueClicked.Value == "ConfirmDetails")
            {
                ConfirmDetails();
            }
            else if (hdnBtnContinueClicked.Value == "DigiLocker")
            {
                // Old DigiLocker values are cleared before a new fetch so that values from an
                // earlier fetch are gone; the callback URL, request type and ekycId are then left
                // in session.
                clearDigiLockerDataSessions();

                // The callback is the full absolute URL of the current request, query string
                // included.
                Session["digiLockerCallbackUrl"] = HttpContext.Current.Request.Url.AbsoluteUri;
                Session["digiLockerReqType"] = "EKYC";
                Session["digiLockerReqId"] = ekycId;
                // The redirect target is relative, one folder above this page.
                Response.Redirect("../digiLockerConnect.aspx");
            }
            else
                Response.Redirect("manuallyProcessing.aspx");
        }
    }
}
