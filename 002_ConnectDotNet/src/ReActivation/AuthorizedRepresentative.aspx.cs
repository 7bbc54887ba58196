/*
 * Drives the authorized-representative step of a reactivation request, though Page_Load sends
 * every request straight to ConfirmDetails.aspx. bindData reads the open REACT_REQUESTS row for
 * the session subcode. It redirects away unless that row, the subcode, a "More than 2 years"
 * inactive duration and a session dtMast table all exist, then shows links back to earlier steps
 * according to the request's flags. On the first load it lets ReKYCFunctions route to the last
 * step, may skip this step by saving a placeholder REACT_AUTHREP row, and fills the form from a
 * saved row. Each upload handler keeps the latest file as a one-row DataTable in session under
 * "DT" plus the control ID.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using TalmeDex;
using System.Text.RegularExpressions;
using garvaNor;
using Connect_DotNet.eKYC;

namespace Connect_DotNet.ReActivation
{
    public partial class AuthorizedRepresentative : commonPageClass
    {
        /// <summary>
        /// Set in bindData from the open request row and used by skipAuthRep and the REACT_AUTHREP
        /// query. It starts empty on each request because a new page object is created per request.
        /// </summary>
        string requestId = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            // Redirect with only a URL ends the response, so no later page code runs for this
            // page's requests.
            Response.Redirect("ConfirmDetails.aspx");
        }

        private void bindData()
        {
            // clientrequest validation.
            ssDataTable dtREACT_REQUESTS = ssFunctions.getDataTable("REACT_REQUESTS", "subcd='" + (ssApp.oApp.SessionVars.Subcd ?? "").Replace("'", "''") + "' AND status<>2", "");

            // Rows with status 2 are excluded, so no remaining row means no open request and the
            // user goes back to ConfirmDetails.aspx.
            if (dtREACT_REQUESTS.Rows.Count < 1)
            {
                Response.Redirect("ConfirmDetails.aspx");
                return;
            }
            // When several open requests match, only the first row's values are used.
            // Convert.ToBoolean throws if isInfoCorrect holds DBNull.
            requestId = Convert.ToString(dtREACT_REQUESTS.Rows[0]["requestId"]);
            string step = Convert.ToString(dtREACT_REQUESTS.Rows[0]["step"]).Trim();
            string inactiveDuration = Convert.ToString(dtREACT_REQUESTS.Rows[0]["inactiveDuration"]);
            bool isInfoCorrect = Convert.ToBoolean(dtREACT_REQUESTS.Rows[0]["isInfoCorrect"]);
            string changes = Convert.ToString(dtREACT_REQUESTS.Rows[0]["changes"]);
            string fetchDataFrom = Convert.ToString(dtREACT_REQUESTS.Rows[0]["fetchDataFrom"]).Trim();
            string cPhoneNo = Convert.ToString(dtREACT_REQUESTS.Rows[0]["mobile"]).Trim();
            string cEmailAddress = Convert.ToString(dtREACT_REQUESTS.Rows[0]["email"]).Trim();

            // The user stays only if all three hold: a subcode, an inactive duration exactly equal
            // to "More than 2 years", and a dtMast table in session, which the code below reads.
            if ((string.IsNullOrEmpty(ssApp.oApp.SessionVars.Subcd)) || inactiveDuration != "More than 2 years" || Session["dtMast"] == null)
            {
                Response.Redirect("ConfirmDetails.aspx");
                return;
            }

            // When the customer marked the stored details as not correct, the previous-steps panel
            // lists links to steps that may need redoing.
            if (!isInfoCorrect)
            {
                divPreviousSteps.Style.Add("display", "block");
                // Exactly one of the manual address and DigiLocker links is shown. Manual address
                // appears only when data was entered manually and either changes mentions Address
                // or the duration is the long one.
                if ( fetchDataFrom == "Manually" && (changes.Contains("Address") || inactiveDuration == "More than 2 years")  ) {
                    hlinkAddress.Style.Add("display", "block");
                    hlinkDigiLocker.Style.Add("display", "none");
                } else {
                    hlinkDigiLocker.Style.Add("display", "block");
                    hlinkAddress.Style.Add("display", "none");
                }

                // changes is matched by case-sensitive substring, so "Income" must appear with
                // that capitalisation.
                if (changes.Contains("Income") || inactiveDuration == "More than 2 years")
                    hlinkIncomeProfile.Style.Add("display", "block");
                else 
                    hlinkIncomeProfile.Style.Add("display", "none");

                // The trading, bank, nomination and demat links follow the inactive duration
                // alone.
                if (inactiveDuration == "More than 2 years")
                {
                    hlinkTradingPreference.Style.Add("display", "block");
                    hlinkBankDetails.Style.Add("display", "block");
                    hlinkNomination.Style.Add("display", "block");
                    hlinkDematAccount.Style.Add("display", "block");
                }
                else {
                    hlinkTradingPreference.Style.Add("display", "none");
                    hlinkBankDetails.Style.Add("display", "none");
                    hlinkNomination.Style.Add("display", "none");
                    hlinkDematAccount.Style.Add("display", "none");
                }


            }
            else
            {
                divPreviousSteps.Style.Add("display", "none");
            }
            // The broker name is the descr of the colist row with co='01' in the admin database.
            spanBrokerName.InnerHtml = ssCon.Db().GetSingleField(ssCon.vars().cAdminDbName + "..colist", "descr", "co='01'");

            // dtMast was checked non-null above; its first row must exist for the reads below.
            DataTable dtMast = Session["dtMast"] as DataTable;
            string PanNo = Convert.ToString(dtMast.Rows[0]["PAN_NO"]);
            string UIDNo = Convert.ToString(dtMast.Rows[0]["UID"]).Trim();
            // Everything before the last four characters becomes exactly eight x characters
            // whatever its length, so ABCDEFGHIJKL gives xxxxxxxxIJKL. The pattern needs at least
            // five characters, so a shorter value is shown unchanged.
            string UID = Regex.Replace(UIDNo, @"^.+(....$)", "xxxxxxxx$1");
            string FullName = Convert.ToString(dtMast.Rows[0]["DESCR"]).Trim().ToUpper();
            string BirthDate = Convert.ToString(dtMast.Rows[0]["BIRTH_DATE"]).Trim();

            // Notes, routing and loading of saved fields happen only on the first request, so
            // values the user posts back are not overwritten.
            if (!Page.IsPostBack)
            {

                spanAadhaarUploadNotes.InnerHtml = "If you’re uploading your Aadhaar card, please ensure:<br/>Combine both sides of the Aadhaar card into a single PDF or image file.<br/>Before uploading, mask (block/blacken) the first 8 digits of your Aadhaar number.<br/>Uploading an unmasked Aadhaar card will result in the rejection of your eKYC request.";
                divAlertInfoMsg.InnerHtml = "1. Please ensure that the PDF document(s) to be submitted by you are <b>not password protected</b>. <br>Uploading of password protected PDF file(s) will lead to <b>rejection</b> of your reKYC request.<br><br> 2. Please <b>don't upload corrupted files</b>. This will cause <b>rejection</b> of your reKYC request.";

                // get REACT_AuthRep  data.
                ssDataTable dtREACT_AuthRep = ssFunctions.getDataTable("REACT_AUTHREP", "requestId='" + (requestId ?? "").Replace("'", "''") + "'", "");

                // The flag passed is true only when the inactive duration is the long one and a
                // saved REACT_AUTHREP row exists.
                ReKYCFunctions.redirectToLastPage(Response, step, Request.RawUrl, ((inactiveDuration == "More than 2 years") && dtREACT_AuthRep.Rows.Count > 0));


                // skipAuthRep returns true after redirecting, so the form is not filled.
                if (skipAuthRep(dtREACT_REQUESTS, dtREACT_AuthRep))
                    return;

                // populate  REACT_AuthRep  data.
                if (dtREACT_AuthRep.Rows.Count > 0)
                    populateData(dtREACT_AuthRep);
            }

            // These header values are set outside the first-load block, so they are set again on
            // every postback.
            spanPAN.InnerHtml = PanNo;
            hFullName.InnerHtml = FullName;
            spanAadhaar.InnerHtml = UID;
            // BIRTH_DATE is parsed from its string form using the current culture and shown as
            // day-month-year.
            spanDOB.InnerHtml = Convert.ToDateTime(BirthDate).ToString("dd-MM-yyyy");

        }

        /// <summary>
        /// Acts only when system property REACT_SKIP_AUTHREP under REACT trims to YES in any case;
        /// otherwise it returns false and the caller continues. When it acts, it saves a
        /// REACT_AUTHREP row whose NAME is Skip, which populateData checks, then redirects and
        /// returns true.
        /// </summary>
        private bool skipAuthRep(ssDataTable dtREACT_REQUESTS, ssDataTable dtREACT_AuthRep)
        {
            if (ssFunctions.GetSysProp("REACT", "REACT_SKIP_AUTHREP", "", "") .Trim().ToUpper() == "YES".ToUpper())
            {
                // With no saved row, a blank one is appended and tied to the current requestId
                // before the fields are overwritten.
                if (dtREACT_AuthRep.Rows.Count < 1)
                {
                    dtREACT_AuthRep.ssAppendBlank();
                    dtREACT_AuthRep.ssReplace("requestId", requestId);
                }
                dtREACT_AuthRep.ssReplace("NAME", "Skip");
                dtREACT_AuthRep.ssReplace("KYCNO", "");
                dtREACT_AuthRep.ssReplace("Relation", "");
                dtREACT_AuthRep.ssReplace("FatherSpouseName", "");
                dtREACT_AuthRep.ssReplace("MotherName", "");
                // DOB gets the fixed value 1900-01-01 rather than an empty string, while the text
                // and file fields are cleared.
                dtREACT_AuthRep.ssReplace("DOB", "1900-01-01");
                dtREACT_AuthRep.ssReplace("Gender", "");
                dtREACT_AuthRep.ssReplace("Nationality", "");
                dtREACT_AuthRep.ssReplace("Address", "");
                dtREACT_AuthRep.ssReplace("PAN", "");
                dtREACT_AuthRep.ssReplace("AADHAAR", "");
                dtREACT_AuthRep.ssReplace("Mobile", "");
                dtREACT_AuthRep.ssReplace("Email", "");
                dtREACT_AuthRep.ssReplace("PhotoFileContent", string.Empty);
                dtREACT_AuthRep.ssReplace("PhotoFileName", string.Empty);
                dtREACT_AuthRep.ssReplace("SignatureFileContent", string.Empty);
                dtREACT_AuthRep.ssReplace("SignatureFileName", string.Empty);
                dtREACT_AuthRep.ssReplace("PANFileContent", string.Empty);
                dtREACT_AuthRep.ssReplace("PANFileName", string.Empty);
                dtREACT_AuthRep.ssReplace("AadhaarFileContent", string.Empty);
                dtREACT_AuthRep.ssReplace("AadhaarFileName", string.Empty);
                dtREACT_AuthRep.ssUpdate();

                // A request still at this step moves on to uploadDocuments and is saved before
                // redirecting. A request already past it goes to its recorded step unchanged.
                string step = Convert.ToString(dtREACT_REQUESTS.Rows[0]["step"]).Trim();
                if (step == "AuthorizedRepresentative") { 
                    dtREACT_REQUESTS.ssReplace("step", "uploadDocuments");
                    dtREACT_REQUESTS.ssUpdate();
                    Response.Redirect(ReKYCFunctions.getRedirectPage("uploadDocuments"));
                    return true;
                } else {
                    Response.Redirect(ReKYCFunctions.getRedirectPage(step));
                    return true;
                }
            }
            return false;
        }

        private void populateData(ssDataTable dtREACT_AuthRep)
        {

            // A placeholder row written by skipAuthRep is not shown in the form.
            if (Convert.ToString(dtREACT_AuthRep.Rows[0]["NAME"]).Trim() == "Skip")
                return;

            authorizedRepresentativeName.Value = Convert.ToString(dtREACT_AuthRep.Rows[0]["NAME"]).Trim();
            authorizedRepresentativeKYCNo.Value = Convert.ToString(dtREACT_AuthRep.Rows[0]["KYCNO"]).Trim();
            authorizedRepresentativeRelation.Value = Convert.ToString(dtREACT_AuthRep.Rows[0]["Relation"]).Trim();
            authorizedRepresentativeFatherSpouseName.Value = Convert.ToString(dtREACT_AuthRep.Rows[0]["FatherSpouseName"]).Trim();
            authorizedRepresentativeMotherName.Value = Convert.ToString(dtREACT_AuthRep.Rows[0]["MotherName"]).Trim();
            // The stored DOB is written back in yyyy-MM-dd form.
            authorizedRepresentativeDOB.Value = Convert.ToDateTime(dtREACT_AuthRep.Rows[0]["DOB"]).ToString("yyyy-MM-dd");
            cmbAuthorizedRepresentativeGender.SelectedValue = Convert.ToString(dtREACT_AuthRep.Rows[0]["Gender"]).Trim();
            authorizedRepresentativeNationality.Value = Convert.ToString(dtREACT_AuthRep.Rows[0]["Nationality"]).Trim();
            authorizedRepresentativeAddress.Value = Convert.ToString(dtREACT_AuthRep.Rows[0]["Address"]).Trim();
            authorizedRepresentativePanCard.Value = Convert.ToString(dtREACT_AuthRep.Rows[0]["PAN"]).Trim();
            authorizedRepresentativeAadhaar.Value = Convert.ToString(dtREACT_AuthRep.Rows[0]["AADHAAR"]).Trim();
            authorizedRepresentativeMobile.Value = Convert.ToString(dtREACT_AuthRep.Rows[0]["Mobile"]).Trim();
            authorizedRepresentativeEmail.Value = Convert.ToString(dtREACT_AuthRep.Rows[0]["Email"]).Trim();

        }
        
        protected void btnContinueClick_Click(object sender, EventArgs e) {
            Response.Redirect("ConfirmDetails.aspx");
        }

        /// <summary>
        /// Each upload handler passes its own control and a label that appears in the missing-file
        /// alert.
        /// </summary>
        protected void authorizedRepresentativePassportSizePhotoFile_UploadedComplete(object sender, AjaxControlToolkit.AsyncFileUploadEventArgs e) {
            setFileDataInSession(authorizedRepresentativePassportSizePhotoFile, "Authorized representative Passport Size Photo");
        }

        protected void authorizedRepresentativeSignatureImageFile_UploadedComplete(object sender, AjaxControlToolkit.AsyncFileUploadEventArgs e) {
            setFileDataInSession(authorizedRepresentativeSignatureImageFile, "Authorized representative Signature Image");
        }

        protected void authorizedRepresentativePANFile_UploadedComplete(object sender, AjaxControlToolkit.AsyncFileUploadEventArgs e) {
            setFileDataInSession(authorizedRepresentativePANFile, "Authorized representative PAN");
        }

        protected void authorizedRepresentativeAadhaarFile_UploadedComplete(object sender, AjaxControlToolkit.AsyncFileUploadEventArgs e) {
            setFileDataInSession(authorizedRepresentativeAadhaarFile, "Authorized representative Aadhaar");
        }


        // reuseable suppose-private method.
        private void setFileDataInSession(AjaxControlToolkit.AsyncFileUpload asyncFileUpload, string cFileType = "")
        {
            // The key is "DT" plus the control ID, so the PAN upload uses
            // DTauthorizedRepresentativePANFile.
            string key = "DT" + asyncFileUpload.ID;

            // cleanup
            Session[key] = null;

            // With no file, the user is alerted with the label and the key stays cleared, so any
            // earlier upload for this control is dropped.
            if (asyncFileUpload.HasFile == false) {
                System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Message", "alertModal('Error', 'Please upload "+cFileType+"!');", true);
                return;
            }

            // Populate DataTable
            DataTable ls_DataTable = Session[key] as DataTable;
            // Because the key was just cleared, this builds a fresh two-column table, so each key
            // holds only the latest file.
            if (ls_DataTable == null) {
                ls_DataTable = new DataTable();
                ls_DataTable.Clear();
                ls_DataTable.Columns.Add("fileContent");
                ls_DataTable.Columns.Add("fileName");
            }
            DataRow dataRow = ls_DataTable.NewRow();
            // The bytes are stored as a string decoded with Encoding.Default, so a reader must use
            // the same encoding to turn it back into bytes.
            dataRow["fileContent"] = System.Text.Encoding.Default.GetString(asyncFileUpload.FileBytes);
            dataRow["fileName"] = asyncFileUpload.FileName;
            ls_DataTable.Rows.Add(dataRow);

            // Temporarily store in Session.
            Session.Add(key, ls_DataTable);

            // AjaxControlToolkit.AsyncFileUpload - uses its own temp Session/cache. So empty that.
            asyncFileUpload.ClearAllFilesFromPersistedStore();

        }
    }
}
