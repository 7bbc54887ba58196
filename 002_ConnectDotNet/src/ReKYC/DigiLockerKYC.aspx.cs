/*
 * Runs one step of a re-KYC request: it loads the subscriber's open request, shows links to the
 * steps already reached, and checks identity data fetched from DigiLocker. Page_Load calls
 * bindData on every request, including postbacks, so the requestId field is set before the
 * continue button's handler runs. On a first load with DigiLocker data in session,
 * processDigiLockerData parses the e-Aadhaar and PAN XML and fills a details modal. The continue
 * button then either confirms the data through ConfirmDetails, starts a new DigiLocker fetch, or
 * sends the user to manual processing. Confirming checks PAN and Aadhaar against the master
 * record, saves files and table rows, and moves the request to its next step.
 */
using Connect_DotNet.eKYC;
using Newtonsoft.Json.Linq;
using garvaNor;
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;

namespace Connect_DotNet.ReKYC
{
    public partial class DigiLockerKYC : commonPageClass
    {
        /// <summary>
        /// Request key copied from the open REKYC_REQUESTS row by bindData; it stays empty until
        /// bindData reaches that row, and ConfirmDetails and the DigiLocker branch of the button
        /// handler use it as the key for their writes.
        /// </summary>
        string requestId = "";
        /// <summary>
        /// ASP.NET raises Page_Load before control events, so the request data and requestId are
        /// ready by the time btnContinueClick_Click runs on a postback.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            bindData();
        }

        /// <summary>
        /// Finds the subscriber's open request and sets the display of each previous-step link from
        /// the request's changes and step. It fills the masked identity summary and, on a first
        /// load only, either shows the DigiLocker data or sends the user back to the step they
        /// should be on. Any missing request, changes or master record redirects to
        /// ConfirmDetails.aspx.
        /// </summary>
        private void bindData()
        {
            // Rows with status 2 are left out, and only the first row returned is used below.
            // Single quotes in the subscriber code are doubled so the value stays inside the SQL
            // string literal.
            ssDataTable dtREKYC_REQUESTS = ssFunctions.getDataTable("REKYC_REQUESTS", "subcd='" + Convert.ToString(ssApp.oApp.SessionVars.Subcd).Replace("'", "''") + "' AND status<>2", "");
            if (dtREKYC_REQUESTS.Rows.Count < 1)
            {
                // Response.Redirect with one argument ends the response, so the code after it does
                // not run for this request; the return keeps the method's flow explicit.
                Response.Redirect("ConfirmDetails.aspx");
                return;
            }
            else
            {
                requestId = Convert.ToString(dtREKYC_REQUESTS.Rows[0]["requestId"]).Trim();
                string step = Convert.ToString(dtREKYC_REQUESTS.Rows[0]["step"]).Trim();

                bool reactivationReq = Convert.ToBoolean(dtREKYC_REQUESTS.Rows[0]["reactivationReq"]);
                string changes = Convert.ToString(dtREKYC_REQUESTS.Rows[0]["changes"]).Trim();
                string status = Convert.ToString(dtREKYC_REQUESTS.Rows[0]["status"]);
                string fetchDataFrom = Convert.ToString(dtREKYC_REQUESTS.Rows[0]["fetchDataFrom"]).Trim();

                // A request only counts when a subscriber code is in session and its changes list
                // is not empty; the master table cached in Session["dtMast"] is required as well.
                bool reqExists = !string.IsNullOrEmpty(ssApp.oApp.SessionVars.Subcd) && !string.IsNullOrEmpty(changes);

                if (!reqExists || Session["dtMast"] == null)
                {
                    Response.Redirect("ConfirmDetails.aspx");
                    return;
                }
                // Statuses 0 and 3 show the choose-parameters link, so in those cases the
                // previous-steps container already has something to show.
                bool anyStepsShown = (status == "0" || status == "3");
                bool isKRAChanges = reactivationReq || ReKYCFunctions.isKRAChanges(changes);
                if (status == "0" || status == "3")
                    hlinkChooseParameters.Style.Add("display", "block");
                else
                    hlinkChooseParameters.Style.Add("display", "none");

                // changes is a comma-separated list matched token by token: "Mobile,Bank" contains
                // "Bank", but "Mobile, Bank" would give " Bank" and not match. Reactivation
                // requests always show the contact step.
                if ((changes.Split(',').Contains("Mobile") || changes.Split(',').Contains("Email")) || reactivationReq)
                {
                    hlinkContact.Style.Add("display", "block");
                    anyStepsShown = true;
                }
                else
                    hlinkContact.Style.Add("display", "none");


                // The photo link needs KRA-related changes, or a reactivation, together with a
                // current step at or beyond takePhoto in the order getStepNo defines.
                if ((isKRAChanges && ReKYCFunctions.getStepNo(step) >= ReKYCFunctions.getStepNo("takePhoto")))
                {
                    hlinkCapturePhoto.Style.Add("display", "block");
                    anyStepsShown = true;
                }
                else
                    hlinkCapturePhoto.Style.Add("display", "none");

                // Each of the following optional steps is shown only when its change was requested
                // and the request has already reached that step, so the user can go back to it.
                if (changes.Split(',').Contains("Income") && ReKYCFunctions.getStepNo(step) >= ReKYCFunctions.getStepNo("IncomeProfile"))
                {
                    hlinkIncomeProfile.Style.Add("display", "block");
                    anyStepsShown = true;
                }
                else
                    hlinkIncomeProfile.Style.Add("display", "none");

                if (changes.Split(',').Contains("Segments") && ReKYCFunctions.getStepNo(step) >= ReKYCFunctions.getStepNo("TradingPreference"))
                {
                    hlinkTradingPreference.Style.Add("display", "block");
                    anyStepsShown = true;
                }
                else
                    hlinkTradingPreference.Style.Add("display", "none");

                if (changes.Split(',').Contains("Bank") && ReKYCFunctions.getStepNo(step) >= ReKYCFunctions.getStepNo("BankDetails"))
                {
                    hlinkBankDetails.Style.Add("display", "block");
                    anyStepsShown = true;
                }
                else
                    hlinkBankDetails.Style.Add("display", "none");

                if (changes.Split(',').Contains("Nomination") && ReKYCFunctions.getStepNo(step) >= ReKYCFunctions.getStepNo("Nomination"))
                {
                    hlinkNomination.Style.Add("display", "block");
                    anyStepsShown = true;
                }
                else
                    hlinkNomination.Style.Add("display", "none");

                // Either a DP or a DDPI change leads to the same demat account step.
                if ((changes.Split(',').Contains("DP") || changes.Split(',').Contains("DDPI")) && ReKYCFunctions.getStepNo(step) >= ReKYCFunctions.getStepNo("DematAccount"))
                {
                    hlinkDematAccount.Style.Add("display", "block");
                    anyStepsShown = true;
                }
                else
                    hlinkDematAccount.Style.Add("display", "none");

                if (changes.Split(',').Contains("Authorized Representative") && ReKYCFunctions.getStepNo(step) >= ReKYCFunctions.getStepNo("AuthorizedRepresentative"))
                {
                    hlinkAuthorizedRepresentative.Style.Add("display", "block");
                    anyStepsShown = true;
                }
                else
                    hlinkAuthorizedRepresentative.Style.Add("display", "none");

                // Upload documents does not depend on the changes list, only on the request having
                // reached that step.
                if (ReKYCFunctions.getStepNo(step) >= ReKYCFunctions.getStepNo("uploadDocuments"))
                {
                    hlinkUploadDocuments.Style.Add("display", "block");
                    anyStepsShown = true;
                }
                else
                    hlinkUploadDocuments.Style.Add("display", "none");

                // The whole previous-steps block is hidden when none of the links above, nor the
                // choose-parameters link, is visible.
                divPreviousSteps.Style.Add("display", anyStepsShown ? "block" : "none");
                // Broker name comes from the colist table in the admin database, row co='01'.
                spanBrokerName.InnerHtml = ssCon.Db().GetSingleField(ssCon.vars().cAdminDbName + "..colist", "descr", "co='01'");

                DataTable dtMast = Session["dtMast"] as DataTable;
                string mobile = Convert.ToString(dtMast.Rows[0]["mobileno"]);
                string email = Convert.ToString(dtMast.Rows[0]["email"]);

                string newMobile = Convert.ToString(dtREKYC_REQUESTS.Rows[0]["mobile"]).Trim();
                string newEmail = Convert.ToString(dtREKYC_REQUESTS.Rows[0]["email"]).Trim();

                // When the request has no new mobile or email, the value from the master record is
                // used instead.
                newMobile = string.IsNullOrEmpty(newMobile) ? mobile : newMobile;
                newEmail = string.IsNullOrEmpty(newEmail) ? email : newEmail;

                string PAN_NO = Convert.ToString(dtMast.Rows[0]["PAN_NO"]);
                string UID = Convert.ToString(dtMast.Rows[0]["UID"]).Trim();
                // Masks all but the last four characters: "123456789012" becomes "xxxxxxxx9012". A
                // value of four characters or fewer has nothing before the last four, does not
                // match, and is shown unchanged.
                string AADHAN_NO = Regex.Replace(UID, "^.+(....$)", "xxxxxxxx$1");
                string NAME = Convert.ToString(dtMast.Rows[0]["DESCR"]).Trim().ToUpper();

                spanPAN.InnerHtml = PAN_NO;
                spanName.InnerHtml = NAME;
                spanAadhaar.InnerHtml = AADHAN_NO;

                // Only a first load decides between showing the fetched data and redirecting; on a
                // postback the button handler acts instead, and the modal is not filled again.
                if (!Page.IsPostBack)
                {
                    // Both the e-Aadhaar XML and the issued documents list must be in session; the
                    // DigiLocker callback is expected to have stored them.
                    bool isDataExists = !string.IsNullOrEmpty(Convert.ToString(Session["eAadhaarXML"])) &&
                        !string.IsNullOrEmpty(Convert.ToString(Session["issuedDocuments"]));
                    if (!isDataExists)
                        ReKYCFunctions.redirectToLastPage(Response, step, Request.RawUrl, !string.IsNullOrEmpty(fetchDataFrom));
                    else
                        processDigiLockerData(dtREKYC_REQUESTS);
                }
            }
        }

        /// <summary>
        /// Removes all seven DigiLocker session values. It runs before a new fetch, when no
        /// e-Aadhaar was returned, and at the start of confirming, so old fetched data are never
        /// reused on a later visit.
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
        /// Parses the session's e-Aadhaar and PAN XML and writes the values into the Aadhaar and
        /// PAN sections of the details modal. It has no side effects beyond the page controls and,
        /// on the missing-Aadhaar path, the session. The guards repeat those in bindData because
        /// the method reads the same request row and master table.
        /// </summary>
        private void processDigiLockerData(ssDataTable dtREKYC_REQUESTS)
        {
            if (dtREKYC_REQUESTS.Rows.Count < 1)
            {
                Response.Redirect("ConfirmDetails.aspx");
                return;
            }
            if (Session["dtMast"] == null || String.IsNullOrEmpty(ssApp.oApp.SessionVars.Subcd))
            {
                Response.Redirect("ConfirmDetails.aspx");
                return;
            }
            bool reactivationReq = Convert.ToBoolean(dtREKYC_REQUESTS.Rows[0]["reactivationReq"]);
            string changes = Convert.ToString(dtREKYC_REQUESTS.Rows[0]["changes"]).Trim();


            DataTable dtMast = Session["dtMast"] as DataTable;
            string PAN_NO = Convert.ToString(dtMast.Rows[0]["PAN_NO"]);
            string UID = Convert.ToString(dtMast.Rows[0]["UID"]).Trim();
            string AADHAN_NO = Regex.Replace(UID, "^.+(....$)", "xxxxxxxx$1");
            string NAME = Convert.ToString(dtMast.Rows[0]["DESCR"]).Trim().ToUpper();
            string DOB = Convert.ToString(dtMast.Rows[0]["BIRTH_DATE"]);
            // DOB becomes "NA" when the master birth date is empty, otherwise a dd-MM-yyyy string.
            DOB = CommonFunctions.isDateTimeEmpty(DOB) ? "NA" : Convert.ToDateTime(DOB).ToString("dd-MM-yyyy");
            string gender = Convert.ToString(dtMast.Rows[0]["GENDER"]).Trim();
            string issuedDocuments = Convert.ToString(Session["issuedDocuments"]);
            string eAadhaarXML = Convert.ToString(Session["eAadhaarXML"]);
            string panXML = Convert.ToString(Session["panXML"]);
            string panBase64 = Convert.ToString(Session["panBase64"]);
            string aadhaarBase64 = Convert.ToString(Session["aadhaarBase64"]);
            string uriPAN = Convert.ToString(Session["uriPAN"]);
            string uriADHAR = Convert.ToString(Session["uriADHAR"]);
            // Without e-Aadhaar XML nothing can be shown. The session is cleared and the alert
            // markup is passed to the page through hdnMsgModalOpen, and the method returns before
            // the details modal is requested.
            if (string.IsNullOrEmpty(eAadhaarXML))
            {
                clearDigiLockerDataSessions();
                string msg = "<h4 style='color:red'>Aadhaar is not linked to the DigiLocker account.</h4>";
                msg += "You can link your <b>Aadhaar</b> and <b>PAN</b> through DigiLocker mobile app.";
                msg += "<br><h4>Know how to upload issued documents to DigiLocker</h4>";
                msg += "1. Log in to your DigiLocker account from mobile app";
                msg += "<br>2. Click on the 'issued documents' tab/ section";
                msg += "<br>3. Enter the type of government-issued document you want to add.";
                msg += "<br>4. After selecting the service, you need to enter the details of the document and request the issuer for the document";
                hdnMsgModalOpen.Value = eKYCconst.setAlertMsg("Aadhaar not linked with DigiLocker", msg);
                return;
            }

            // The XML is assigned before any property is read, because the values read below come
            // from this object after that assignment.
            eAadhaarData objEAadhaar = new eAadhaarData();
            objEAadhaar.eAadhaarXML = eAadhaarXML;
            string tkn = objEAadhaar.tkn;
            string nameOnAadhaar = objEAadhaar.name;
            string NAME_APPLICANT = nameOnAadhaar.Trim().ToUpper();

            // ParseExact throws a FormatException if the Aadhaar date is not exactly dd-MM-yyyy,
            // for example "07-03-1990".
            DateTime aadhaarBirthDate = DateTime.ParseExact(objEAadhaar.dob, "dd-MM-yyyy", CultureInfo.InvariantCulture);
            string Add1 = objEAadhaar.house;
            string Add2 = objEAadhaar.street;
            string Add3 = objEAadhaar.lm;
            string City = objEAadhaar.dist;
            string LData_vtc = objEAadhaar.vtc;
            string pinCode = objEAadhaar.pc;
            string state = objEAadhaar.state;
            string country = objEAadhaar.country;

            string LData_house = objEAadhaar.LData_house;
            string LData_street = objEAadhaar.LData_street;
            string LData_lm = objEAadhaar.LData_lm;
            string LData_dist = objEAadhaar.LData_dist;
            string LData_vtc1 = objEAadhaar.LData_vtc;
            string LData_pc = objEAadhaar.LData_pc;
            string LData_state = objEAadhaar.LData_state;
            string LData_country = objEAadhaar.LData_country;

            //---- Showing DigiLocker Fetched Details    ----
            divAadhaarDetails.Style.Add("display", "block");
            aadhaarName.InnerHtml = NAME_APPLICANT;
            aadhaarNumber.InnerHtml = objEAadhaar.uid;
            aadhaarDOB.InnerHtml = aadhaarBirthDate.ToString("dd-MM-yyyy");
            aadhaarGender.InnerHtml = objEAadhaar.gender;
            aadhaarAddress.InnerHtml = objEAadhaar.Add1 + ", " + objEAadhaar.Add2 + ", " + objEAadhaar.Add3 + ", " + objEAadhaar.City + ", " +
                objEAadhaar.pinCode + ", " + objEAadhaar.state + ", " + objEAadhaar.country;
            // The Aadhaar photo is embedded directly in the page as a base64 data URI.
            aadhaarPhoto.Src = "data:image/png;base64;base64," + objEAadhaar.Pht;

            // The PAN object is built even when panXML is empty; its values are shown only when
            // PAN XML exists.
            PANdata doc = new PANdata();
            doc.panXML = panXML;
            string PAN_NUMBER = doc.number;
            string PAN_STATUS = doc.status;
            string PAN_NAME = doc.name;
            string PAN_GENDER = doc.gender;
            string PAN_DOB = doc.dob;

            //---- Showing DigiLocker Fetched Details    ----
            if (!string.IsNullOrEmpty(panXML))
            {
                // PAN details are shown only when PAN XML was fetched. After this block
                // hdnDetailsModalOpen is set to "Show" so the client opens the details modal.
                divPANDetails.Style.Add("display", "block");
                panName.InnerHtml = PAN_NAME;
                panNumber.InnerHtml = PAN_NUMBER;
                panStatus.InnerHtml = PAN_STATUS;
                panDOB.InnerHtml = PAN_DOB;
                panGender.InnerHtml = PAN_GENDER;
            }
            else
                divPANDetails.Style.Add("display", "none");
            //---- End ---

            hdnDetailsModalOpen.Value = "Show";
        }

        /// <summary>
        /// Called when the user confirms the fetched data. It reloads the request, re-parses the
        /// session XML and runs the checks in a fixed order: PAN status, PAN number, PAN name,
        /// master DOB against PAN DOB, then the name and DOB checks between PAN and Aadhaar. The
        /// first failing check raises a client alert and nothing is saved. If all pass, the
        /// documents are written to a temp folder and into REKYC_documents, the address and DOB are
        /// updated when requested, and the user is redirected to the next step.
        /// </summary>
        private void ConfirmDetails()
        {
            // The request is queried again rather than reused from bindData, so the row updated
            // below is the one current at confirmation time.
            ssDataTable dtREKYC_REQUESTS = ssFunctions.getDataTable("REKYC_REQUESTS", "subcd='" + Convert.ToString(ssApp.oApp.SessionVars.Subcd).Replace("'", "''") + "' AND status<>2", "");
            if (dtREKYC_REQUESTS.Rows.Count < 1)
            {
                Response.Redirect("ConfirmDetails.aspx");
                return;
            }
            if (Session["dtMast"] == null || String.IsNullOrEmpty(ssApp.oApp.SessionVars.Subcd))
            {
                Response.Redirect("ConfirmDetails.aspx");
                return;
            }
            bool reactivationReq = Convert.ToBoolean(dtREKYC_REQUESTS.Rows[0]["reactivationReq"]);
            string changes = Convert.ToString(dtREKYC_REQUESTS.Rows[0]["changes"]).Trim();


            DataTable dtMast = Session["dtMast"] as DataTable;
            string PAN_NO = Convert.ToString(dtMast.Rows[0]["PAN_NO"]);
            string UID = Convert.ToString(dtMast.Rows[0]["UID"]).Trim();
            string AADHAN_NO = Regex.Replace(UID, "^.+(....$)", "xxxxxxxx$1");
            string NAME = Convert.ToString(dtMast.Rows[0]["DESCR"]).Trim().ToUpper();
            string DOB = Convert.ToString(dtMast.Rows[0]["BIRTH_DATE"]);
            DOB = CommonFunctions.isDateTimeEmpty(DOB) ? "NA" : Convert.ToDateTime(DOB).ToString("dd-MM-yyyy");
            string gender = Convert.ToString(dtMast.Rows[0]["GENDER"]).Trim();
            string issuedDocuments = Convert.ToString(Session["issuedDocuments"]);
            string eAadhaarXML = Convert.ToString(Session["eAadhaarXML"]);
            string panXML = Convert.ToString(Session["panXML"]);
            string panBase64 = Convert.ToString(Session["panBase64"]);
            string aadhaarBase64 = Convert.ToString(Session["aadhaarBase64"]);
            string uriPAN = Convert.ToString(Session["uriPAN"]);
            string uriADHAR = Convert.ToString(Session["uriADHAR"]);
            if (string.IsNullOrEmpty(eAadhaarXML))
            {
                clearDigiLockerDataSessions();
                string msg = "<h4 style='color:red'>Aadhaar is not linked to the DigiLocker account.</h4>";
                msg += "You can link your <b>Aadhaar</b> and <b>PAN</b> through DigiLocker mobile app.";
                msg += "<br><h4>Know how to upload issued documents to DigiLocker</h4>";
                msg += "1. Log in to your DigiLocker account from mobile app";
                msg += "<br>2. Click on the 'issued documents' tab/ section";
                msg += "<br>3. Enter the type of government-issued document you want to add.";
                msg += "<br>4. After selecting the service, you need to enter the details of the document and request the issuer for the document";
                // The alert markup is placed inside a double-quoted JavaScript string, which is
                // why the message markup uses only single quotes.
                ScriptManager.RegisterStartupScript(this, GetType(), "ShowAlert", "confirmDetailsShowErrorAlert(\"Aadhaar not linked with DigiLocker\", \"" + msg + "\");", true);
                return;
            }

            eAadhaarData objEAadhaar = new eAadhaarData();
            objEAadhaar.eAadhaarXML = eAadhaarXML;
            string tkn = objEAadhaar.tkn;
            string aadhaarName = objEAadhaar.name;

            string NAME_APPLICANT = aadhaarName.Trim().ToUpper();
            DateTime aadhaarDOB = DateTime.ParseExact(objEAadhaar.dob, "dd-MM-yyyy", CultureInfo.InvariantCulture);

            string Add1 = objEAadhaar.house;
            string Add2 = objEAadhaar.street;
            string Add3 = objEAadhaar.lm;
            string City = objEAadhaar.dist;
            string LData_vtc = objEAadhaar.vtc;
            string pinCode = objEAadhaar.pc;
            string state = objEAadhaar.state;
            string country = objEAadhaar.country;

            string LData_house = objEAadhaar.LData_house;
            string LData_street = objEAadhaar.LData_street;
            string LData_lm = objEAadhaar.LData_lm;
            string LData_dist = objEAadhaar.LData_dist;
            string LData_vtc1 = objEAadhaar.LData_vtc;
            string LData_pc = objEAadhaar.LData_pc;
            string LData_state = objEAadhaar.LData_state;
            string LData_country = objEAadhaar.LData_country;

            PANdata doc = new PANdata();
            doc.panXML = panXML;
            string PAN_NUMBER = doc.number;
            string PAN_STATUS = doc.status;
            string PAN_NAME = doc.name;
            string PAN_GENDER = doc.gender;
            string PAN_DOB = doc.dob;


            // The DigiLocker session values are used up here whatever the outcome. After a failed
            // check the next plain load finds no data and redirects, so the user has to fetch
            // again.
            clearDigiLockerDataSessions();
            // Files go under BASE_FOLDER from the KYC section of shrdbms_web.ini, in eKYC\temp;
            // CommonFunctions.getFolder supplies the folder path used below.
            INIFile inifile = new INIFile("shrdbms_web.ini");
            string basefolder = inifile.Read("KYC", "BASE_FOLDER");
            string baseFolder = basefolder + "\\eKYC";
            string targetFolder = CommonFunctions.getFolder(baseFolder + "\\temp");
            // PAN checks run only when a PAN number was fetched. Any status other than "A" is
            // reported as not active, before the number and name comparisons are made.
            if (!string.IsNullOrEmpty(PAN_NUMBER) && PAN_STATUS.Trim() != "A")
            {
                string msg = "<span style='color:red'>Your PAN [" + PAN_NO + "] status is <b>Not Active</b>[" + PAN_STATUS.Trim() + "]!</span>";
                msg += "<br><br>Name on PAN [" + PAN_NAME + "]";
                ScriptManager.RegisterStartupScript(this, GetType(), "ShowAlert", "confirmDetailsShowErrorAlert(\"PAN status is Not Active in DigiLocker\", \"" + msg + "\");", true);
            }
            else if (!string.IsNullOrEmpty(PAN_NUMBER) && PAN_NUMBER.Trim() != PAN_NO.Trim())
            {
                // The fetched PAN number must equal the master PAN_NO once both are trimmed; the
                // comparison is case-sensitive.
                string msg = "<span style='color:red'>Your PAN number [" + PAN_NO + "] - <b>" + NAME + "</b> is mismatch with DigiLocker account [" + PAN_NUMBER.Trim() + "] - <b>" + PAN_NAME + "</b>.</span>";
                msg += "<br><br>The Aadhaar [" + objEAadhaar.uid + "] and the PAN [" + PAN_NO + "] should belong to you, the applicant, if it does not, your application will be rejected.";
                msg += "<br><br>Your name, dob must match in both documents Aadhaar and PAN , if it does not, then you can resolve the name mismatch issue by changing your name on the PAN Card from <a href='https://www.onlineservices.nsdl.com/paam/endUserRegisterContact.html'>NSDL</a>  or on the Aadhaar Card from <a href='https://www.uidai.gov.in'>UIDAI</a>.";
                ScriptManager.RegisterStartupScript(this, GetType(), "ShowAlert", "confirmDetailsShowErrorAlert(\"PAN number is mismatch with DigiLocker account\", \"" + msg + "\");", true);
            }
            else if (!string.IsNullOrEmpty(PAN_NAME) && PAN_NAME.Trim().ToUpper() != NAME)
            {
                // The PAN name is upper-cased and compared exactly with the master DESCR, which
                // was already trimmed and upper-cased.
                string msg = "<span style='color:red'>Your name mismatch between entered pancard [" + PAN_NO + "] - <b>" + NAME + "</b> and digiLocker pancard [" + PAN_NUMBER.Trim() + "] - <b>" + PAN_NAME + "</b>.</span>";
                msg += "<br><br>The Aadhaar [" + objEAadhaar.uid + "] and the PAN [" + PAN_NO + "] should belong to you, the applicant, if it does not, your application will be rejected.";

                msg += "<br><br>Your name, dob must match in both documents Aadhaar and PAN , if it does not, then you can resolve the name mismatch issue by changing your name on the PAN Card from <a href='https://www.onlineservices.nsdl.com/paam/endUserRegisterContact.html'>NSDL</a>  or on the Aadhaar Card from <a href='https://www.uidai.gov.in'>UIDAI</a>.";
                ScriptManager.RegisterStartupScript(this, GetType(), "ShowAlert", "confirmDetailsShowErrorAlert(\"PAN name is mismatch with DigiLocker account\", \"" + msg + "\");", true);
            }
            else
            {
                // A master DOB of "NA" leaves dbDOB at default(DateTime), which formats as
                // "01-01-0001"; the last DOB check below tests for that value.
                DateTime dbDOB = !DOB.Equals("NA") ? DateTime.ParseExact(DOB, "dd-MM-yyyy", CultureInfo.InvariantCulture) : default(DateTime);
                DateTime digiDOB = default(DateTime);
                if (!string.IsNullOrEmpty(PAN_DOB))
                {
                    digiDOB = DateTime.ParseExact(PAN_DOB, "dd-MM-yyyy", CultureInfo.InvariantCulture);

                    // Master DOB is compared with the PAN DOB only when no DOB change was
                    // requested and the master has a DOB. This is the only check that returns
                    // early; the others end the method by falling through the else-if chain.
                    if (!changes.Split(',').Contains("DOB") && !DOB.Equals("NA"))
                    {
                        // dbDOB is already a DateTime, so the conversion keeps its value and this
                        // is a plain equality of two dates.
                        if (digiDOB != Convert.ToDateTime(dbDOB))
                        {
                            string msg = "<span style='color:red'>Your date of birth - <b>" + dbDOB.ToString("dd-MM-yyyy") + "</b> mismatch with digiLocker pancard [" + PAN_NUMBER.Trim() + "] - <b>" + digiDOB.ToString("dd-MM-yyyy") + "</b>.</span>";
                            msg += "<br><br>The Aadhaar [" + objEAadhaar.uid + "] and the PAN [" + PAN_NO + "] should belong to you, the applicant, if it does not, your application will be rejected.";
                            msg += "<br><br>Your date of birth must match in both documents Aadhaar and PAN , if it does not, then you can resolve the date of birth mismatch issue by changing your date of birth on the PAN Card from <a href='https://www.onlineservices.nsdl.com/paam/endUserRegisterContact.html'>NSDL</a>  or on the Aadhaar Card from <a href='https://www.uidai.gov.in'>UIDAI</a>.";
                            ScriptManager.RegisterStartupScript(this, GetType(), "ShowAlert", "confirmDetailsShowErrorAlert(\"PAN Date of birth mismatch with DigiLocker account\", \"" + msg + "\");", true);
                            return;
                        }
                    }
                }

                /* Checks DB Data with Fetched Data */
                bool isCheckReq = ssFunctions.GetSysProp("EKYC", "EKYC_PANAADHAAR_MATCH", "", "", null, "YES").Trim().ToUpper() != "NO";
                // These checks are on unless the EKYC_PANAADHAAR_MATCH system property is "NO";
                // its default is "YES", and any other value keeps them on. Names are compared with
                // IsSamePersonName instead of plain equality.
                if (!CommonFunctions.IsSamePersonName(NAME, NAME_APPLICANT) && isCheckReq)
                {
                    string msg = "<span style='color:red'>Your name mismatch between pan card [" + PAN_NO + "] - <b>" + NAME + "</b>  and aadhar card [" + objEAadhaar.uid + "] - <b>" + NAME_APPLICANT + "</b>.</span>";
                    msg += "<br><br>The Aadhaar [" + objEAadhaar.uid + "] and the PAN [" + PAN_NO + "] should belong to you, the applicant, if it does not, your application will be rejected.";
                    msg += "<br><br>Your name must match in both documents Aadhaar and PAN , if it does not, then you can resolve the name mismatch issue by changing your name on the PAN Card from <a href='https://www.onlineservices.nsdl.com/paam/endUserRegisterContact.html'>NSDL</a>  or on the Aadhaar Card from <a href='https://www.uidai.gov.in'>UIDAI</a>.";
                    ScriptManager.RegisterStartupScript(this, GetType(), "ShowAlert", "confirmDetailsShowErrorAlert(\"Name mismatch between PAN and Aadhaar\", \"" + msg + "\");", true);
                }
                else if (!string.IsNullOrEmpty(PAN_DOB) && digiDOB != aadhaarDOB && isCheckReq)
                {
                    // PAN and Aadhaar dates are compared only when a PAN DOB was fetched;
                    // otherwise digiDOB stays at its default and the check is skipped.
                    string msg = "<span style='color:red'>Your date of birth - <b>" + digiDOB.ToString("dd-MM-yyyy") + "</b> mismatch between pan card [" + PAN_NO + "] and aadhar card [" + objEAadhaar.uid + "] - <b>" + aadhaarDOB.ToString("dd-MM-yyyy") + "</b>.</span>";
                    msg += "<br><br>The Aadhaar [" + objEAadhaar.uid + "] and the PAN [" + PAN_NO + "] should belong to you, the applicant, your application will be rejected.";
                    msg += "<br><br>Your date of birth must match in both documents Aadhaar and PAN , if it does not, then you can resolve the date of birth mismatch issue by changing your date of birth on the PAN Card from <a href='https://www.onlineservices.nsdl.com/paam/endUserRegisterContact.html'>NSDL</a>  or on the Aadhaar Card from <a href='https://www.uidai.gov.in'>UIDAI</a>.";
                    ScriptManager.RegisterStartupScript(this, GetType(), "ShowAlert", "confirmDetailsShowErrorAlert(\"Date of birth mismatch with Aadhaar\", \"" + msg + "\");", true);
                }
                else if (!changes.Split(',').Contains("DOB") && dbDOB.ToString("dd-MM-yyyy") != "01-01-0001" && dbDOB != aadhaarDOB && isCheckReq)
                {
                    // Master DOB is compared with the Aadhaar DOB only when no DOB change was
                    // requested and the master has a DOB, that is, dbDOB is not the "01-01-0001"
                    // default.
                    string msg = "<span style='color:red'>Your date of birth - <b>" + dbDOB.ToString("dd-MM-yyyy") + "</b> mismatch with aadhar card [" + objEAadhaar.uid + "] - <b>" + aadhaarDOB.ToString("dd-MM-yyyy") + "</b>.</span>";
                    msg += "<br><br>The Aadhaar [" + objEAadhaar.uid + "] and the PAN [" + PAN_NO + "] should belong to you, the applicant, your application will be rejected.";
                    msg += "<br><br>Your date of birth must match in both documents Aadhaar and PAN , if it does not, then you can resolve the date of birth mismatch issue by changing your date of birth on the PAN Card from <a href='https://www.onlineservices.nsdl.com/paam/endUserRegisterContact.html'>NSDL</a>  or on the Aadhaar Card from <a href='https://www.uidai.gov.in'>UIDAI</a>.";
                    ScriptManager.RegisterStartupScript(this, GetType(), "ShowAlert", "confirmDetailsShowErrorAlert(\"Date of birth mismatch with Aadhaar\", \"" + msg + "\");", true);
                }
                else
                {

                    // All checks passed. The PAN PDF, the Aadhaar PDF, the Aadhaar XML and the
                    // photo are written to the temp folder, each named after its DigiLocker URI;
                    // for example, a uriADHAR of X gives X.pdf, X.xml and X.png.
                    string panFilePath = "";
                    if (!string.IsNullOrEmpty(panBase64))
                    {
                        panFilePath = targetFolder + "\\" + uriPAN + ".pdf";
                        File.WriteAllBytes(panFilePath, Convert.FromBase64String(panBase64));
                    }
                    string aadhaarFilePath = "";
                    if (!string.IsNullOrEmpty(aadhaarBase64))
                    {
                        aadhaarFilePath = targetFolder + "\\" + uriADHAR + ".pdf";
                        File.WriteAllBytes(aadhaarFilePath, Convert.FromBase64String(aadhaarBase64));
                    }
                    string xmlFilePath = targetFolder + "\\" + uriADHAR + ".xml";
                    File.WriteAllText(xmlFilePath, eAadhaarXML);

                    string photoFileName = uriADHAR + ".png";
                    File.WriteAllBytes(targetFolder + "\\" + photoFileName, Convert.FromBase64String(objEAadhaar.Pht));

                    // When DigiLocker returned no Aadhaar PDF, convertToPDF produces one from
                    // uriADHAR and baseFolder, and its returned path is used below.
                    if (string.IsNullOrEmpty(aadhaarFilePath.Trim()))
                        aadhaarFilePath = objEAadhaar.convertToPDF(uriADHAR, baseFolder);

                    // This change, and the DOB and aadhaarNo changes below, are saved only by the
                    // ssUpdate call just before the redirect.
                    dtREKYC_REQUESTS.ssReplace("fetchDataFrom", "DigiLocker");
                    // This test is a substring search on the whole changes string, not the token
                    // match used elsewhere. It is true, for example, for "Bank,Address".
                    if (changes.Contains("Address"))
                    {
                        // Insert-or-update by requestId: a blank row is added and keyed when none
                        // exists, and the fields below are then written to that single row. State
                        // is stored as the Aadhaar stateCode, not the state name.
                        ssDataTable dtREKYC_Address = ssFunctions.getDataTable("REKYC_Address", "requestId='" + requestId.Replace("'", "''") + "'", "");
                        if (dtREKYC_Address.Rows.Count < 1)
                        {
                            dtREKYC_Address.ssAppendBlank();
                            dtREKYC_Address.ssReplace("requestId", requestId);
                        }
                        dtREKYC_Address.ssReplace("Add1", objEAadhaar.Add1);
                        dtREKYC_Address.ssReplace("Add2", objEAadhaar.Add2);
                        dtREKYC_Address.ssReplace("Add3", objEAadhaar.Add3);
                        dtREKYC_Address.ssReplace("City", objEAadhaar.City);
                        dtREKYC_Address.ssReplace("Pin", objEAadhaar.pinCode);
                        dtREKYC_Address.ssReplace("State", objEAadhaar.stateCode);
                        dtREKYC_Address.ssReplace("Country", objEAadhaar.country);
                        dtREKYC_Address.ssUpdate();
                    }
                    // A requested DOB change takes the Aadhaar date and stores it as yyyy-MM-dd.
                    if (changes.Contains("DOB"))
                        dtREKYC_REQUESTS.ssReplace("DOB", aadhaarDOB.ToString("yyyy-MM-dd"));

                    // Documents follow the same insert-or-update pattern by requestId as the
                    // address.
                    ssDataTable dtREKYC_documents = ssFunctions.getDataTable("REKYC_documents", "requestId='" + requestId.Replace("'", "''") + "'", "");
                    if (dtREKYC_documents.Rows.Count < 1)
                    {
                        dtREKYC_documents.ssAppendBlank();
                        dtREKYC_documents.ssReplace("requestId", requestId);
                    }
                    dtREKYC_documents.ssReplace("photoFileName", photoFileName);
                    // File bytes are kept as text decoded with Encoding.Default, so anything
                    // reading these columns must encode with that same encoding to get the bytes
                    // back.
                    dtREKYC_documents.ssReplace("photoFileContent", Encoding.Default.GetString(Convert.FromBase64String(objEAadhaar.Pht)));
                    if (!string.IsNullOrEmpty(panFilePath))
                    {
                        // Only the file name is stored, because the temp folder prefix is removed
                        // from the full path.
                        dtREKYC_documents.ssReplace("panFileName", panFilePath.Replace(targetFolder + "\\", ""));
                        dtREKYC_documents.ssReplace("panFileContent", Encoding.Default.GetString(File.ReadAllBytes(panFilePath)));
                    }
                    else
                    {
                        // Without a PAN PDF both PAN columns are blanked, so an earlier value in
                        // an existing row is overwritten.
                        dtREKYC_documents.ssReplace("panFileName", "");
                        dtREKYC_documents.ssReplace("panFileContent", "");
                    }
                    if (!string.IsNullOrEmpty(panXML))
                    {
                        dtREKYC_documents.ssReplace("ePanFileName", uriPAN + ".xml");
                        // XML is turned into UTF-8 bytes first and then into text with
                        // Encoding.Default, the same way as the binary files.
                        dtREKYC_documents.ssReplace("ePanFileContent", Encoding.Default.GetString(Encoding.UTF8.GetBytes(panXML)));
                    }

                    dtREKYC_documents.ssReplace("eAadhaarFileName", uriADHAR + ".xml");
                    dtREKYC_documents.ssReplace("eAadhaarFileContent", Encoding.Default.GetString(Encoding.UTF8.GetBytes(eAadhaarXML)));

                    if (!string.IsNullOrEmpty(aadhaarFilePath))
                    {
                        dtREKYC_documents.ssReplace("AadhaarFileName", aadhaarFilePath.Replace(targetFolder + "\\", ""));
                        dtREKYC_documents.ssReplace("AadhaarFileContent", Encoding.Default.GetString(File.ReadAllBytes(aadhaarFilePath)));
                    }

                    dtREKYC_documents.ssUpdate();

                    // The unmasked Aadhaar number from the XML is saved on the request.
                    dtREKYC_REQUESTS.ssReplace("aadhaarNo", objEAadhaar.uid);
                    // A request still at the DigiLockerKYC step moves on to takePhoto. A request
                    // that has already gone further keeps its step, and the user is sent back to
                    // that step's page.
                    if (Convert.ToString(dtREKYC_REQUESTS.Rows[0]["step"]) == "DigiLockerKYC")
                    {
                        dtREKYC_REQUESTS.ssReplace("step", "takePhoto");
                        dtREKYC_REQUESTS.ssUpdate();
                        Response.Redirect(ReKYCFunctions.getRedirectPage("takePhoto"));
                    }
                    else
                    {
                        dtREKYC_REQUESTS.ssUpdate();
                        Response.Redirect(ReKYCFunctions.getRedirectPage(Convert.ToString(dtREKYC_REQUESTS.Rows[0]["step"])));
                    }
                }
            }
        }

        /// <summary>
        /// Client script puts the chosen action in hdnBtnContinueClicked before posting back.
        /// "ConfirmDetails" confirms the fetched data, "DigiLocker" starts a new fetch, and any
        /// other value, including empty, goes to manual processing.
        /// </summary>
        protected void btnContinueClick_Click(object sender, EventArgs e)
        {
            if (hdnBtnContinueClicked.Value == "ConfirmDetails")
            {
                ConfirmDetails();
            }
            else if (hdnBtnContinueClicked.Value == "DigiLocker")
            {
                clearDigiLockerDataSessions();
                // The connect page gets this page's full URL as the callback, along with the
                // request type and the requestId that bindData set earlier in this postback.
                Session["digiLockerCallbackUrl"] = HttpContext.Current.Request.Url.AbsoluteUri;
                Session["digiLockerReqType"] = "REKYC";
                Session["digiLockerReqId"] = requestId;
                Response.Redirect("../digiLockerConnect.aspx");
            }
            else
            {
                // Anything that is neither confirming nor a new DigiLocker fetch leaves the
                // DigiLocker route for manual processing.
                Response.Redirect("manuallyProcessing.aspx");
            }
        }

    }
}
