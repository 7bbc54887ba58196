/*
 * Lets an eKYC applicant record up to three nominees, each with guardian details when the nominee
 * is a minor, or opt out of nomination entirely. It loads any saved EKYC_Nominees rows into the
 * form and writes the form back to those rows. Page_Load takes the request id from session, and
 * bindData rejects unknown requests, fills the lists and restores saved rows on the first GET
 * only. Each of the six async upload handlers checks the file, may mask it, and parks it in
 * session under "DT" plus the upload control's ID; saveNominees later takes those entries out, so
 * a file must be uploaded before Continue is clicked. Continue checks that the share left over is
 * zero, saves either blank opt-out rows or the entered nominees, then moves the request's step
 * forward and redirects.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using garvaNor;
using System.IO;
using AjaxControlToolkit;
using System.Text.RegularExpressions;

namespace Connect_DotNet.eKYC
{
    public partial class Nomination : System.Web.UI.Page
    {
        /// <summary>
        /// Request key for the applicant. It is refilled from session on every request, including
        /// postbacks and async upload callbacks, so the save, upload and address handlers can all
        /// rely on it being set.
        /// </summary>
        string ekycId = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            // Convert.ToString turns a missing session entry into an empty string, so the check
            // below catches both a null and an empty id.
            ekycId = Convert.ToString(Session["ekycId"]);
            // Response.Redirect(url) ends the response, so bindData and every later handler are
            // skipped when there is no request id.
            if (string.IsNullOrEmpty(ekycId)) Response.Redirect("OpenAccount.aspx");

            // Runs on every request, not only the first, so the applicant header below is rebuilt
            // on each postback.
            bindData();
        }

        /// <summary>
        /// Loads the eKYC request row and guards against an unknown id. On the first GET it fills
        /// every lookup list before restoring saved nominees, because restoring selects values
        /// inside those lists. On every request it rewrites the applicant's name, birth date,
        /// mobile and email from the request row.
        /// </summary>
        private void bindData()
        {
            ssDataTable dtEKYC_Request = eKYCfunctions.getEkycRequestDt(ekycId);
            // An id in session with no matching request row is sent back to the start page. The
            // redirect ends the response, so Rows[0] below is only read when a row exists.
            if (dtEKYC_Request.Rows.Count < 1) Response.Redirect("OpenAccount.aspx");

            // Lists and saved values are bound only on the first GET. On a postback, view state
            // keeps what the user typed, and rebinding here would wipe those edits.
            if (!this.IsPostBack)
            {
                spanAadhaarUploadNotes.InnerHtml = @"If you’re uploading your Aadhaar card, please ensure:<br/>Combine both sides of the Aadhaar card into a single PDF or image file.<br/>Before uploading, mask (block/blacken) the first 8 digits of your Aadhaar number.<br/>Uploading an unmasked Aadhaar card will result in the rejection of your eKYC request.".Replace("reKYC","eKYC");
                // Both "reKYC" phrases in this text become "eKYC", so the alert reads "rejection
                // of your eKYC request".
                divAlertInfoMsg.InnerHtml = "1. Please ensure that the PDF document(s) to be submitted by you are <b>not password protected</b>. <br>Uploading of password protected PDF file(s) will lead to <b>rejection</b> of your reKYC request.<br><br> 2. Please <b>don't upload corrupted files</b>. This will cause <b>rejection</b> of your reKYC request.".Replace("reKYC", "eKYC");

                ssDataTable dtEKYC_Nominees = ssFunctions.getDataTable("EKYC_Nominees", "ekycId=@ekycId", 
                                                        new Dictionary<string, object> { { "@ekycId", ekycId } });
                // Passes the current workflow step and the number of saved nominee rows to
                // redirectToLastPage. The count is sent as "" when there are none, and as "3" when
                // three rows exist.
                eKYCfunctions.redirectToLastPage(Response, Convert.ToString(dtEKYC_Request.Rows[0]["step"]), Request.RawUrl,
                            dtEKYC_Nominees.Rows.Count < 1 ? "" : Convert.ToString(dtEKYC_Nominees.Rows.Count));
                // Each nominee and guardian prefix select gets the same fixed list, with a blank
                // first entry so that no prefix is chosen by default.
                bindPrefix(selectNom1Prefix);
                bindPrefix(selectNom1MinorGuardianPrefix);
                bindPrefix(selectNom2Prefix);
                bindPrefix(selectNom2MinorGuardianPrefix);
                bindPrefix(selectNom3Prefix);
                bindPrefix(selectNom3MinorGuardianPrefix);
                bindRelation(cmbNom1Relation);
                bindRelation(cmbNom1MinorGuardianRelation);
                bindRelation(cmbNom2Relation);
                bindRelation(cmbNom2MinorGuardianRelation);
                bindRelation(cmbNom3Relation);
                bindRelation(cmbNom3MinorGuardianRelation);
                // The ID type lists carry the codes that later decide masking: a selected value of
                // "E" triggers the masking regex on load, on save and on upload.
                bindIdType(cmbNom1IdType);
                bindIdType(cmbNom1MinorGuardianIdType);
                bindIdType(cmbNom2IdType);
                bindIdType(cmbNom2MinorGuardianIdType);
                bindIdType(cmbNom3IdType);
                bindIdType(cmbNom3MinorGuardianIdType);
                // State lists come from the "STATE" code list with a blank "Please select" item at
                // the top, so a blank stored state still has a matching item.
                bindStatesCountry(cmbNom1State);
                bindStatesCountry(cmbNom1MinorGuardianState);
                bindStatesCountry(cmbNom2State);
                bindStatesCountry(cmbNom2MinorGuardianState);
                bindStatesCountry(cmbNom3State);
                bindStatesCountry(cmbNom3MinorGuardianState);
                // Country lists are bound from the "COUNTRY" code list and preselect "IN" until
                // saved data overrides it.
                bindStatesCountry(cmbNom1Country, "COUNTRY");
                bindStatesCountry(cmbNom1MinorGuardianCountry, "COUNTRY");
                bindStatesCountry(cmbNom2Country, "COUNTRY");
                bindStatesCountry(cmbNom2MinorGuardianCountry, "COUNTRY");
                bindStatesCountry(cmbNom3Country, "COUNTRY");
                bindStatesCountry(cmbNom3MinorGuardianCountry, "COUNTRY");

                // Must run after all lists above are bound, because it sets SelectedValue on them
                // from the stored codes.
                populateData(dtEKYC_Nominees);
            }

            // The name is joined with single spaces. An empty middle name adds nothing, so "A",
            // "", "B" gives "A B" and not "A  B".
            hFullName.InnerHtml = Convert.ToString(dtEKYC_Request.Rows[0]["firstName"]) +
                                        (string.IsNullOrEmpty(Convert.ToString(dtEKYC_Request.Rows[0]["middleName"])) ? 
                                            "" : " " + Convert.ToString(dtEKYC_Request.Rows[0]["middleName"])) + " " +
                                            Convert.ToString(dtEKYC_Request.Rows[0]["lastName"]);
            // Birthdate must hold a convertible date; the value is shown as day-month-year, for
            // example 05-03-1990.
            spanDOB.InnerHtml = Convert.ToDateTime(dtEKYC_Request.Rows[0]["Birthdate"]).ToString("dd-MM-yyyy");
            spanMobile.InnerHtml = Convert.ToString(dtEKYC_Request.Rows[0]["mobile"]).Trim();
            spanEmail.InnerHtml = Convert.ToString(dtEKYC_Request.Rows[0]["email"]).Trim();
        }

        /// <summary>
        /// Shows the nominee section by default and fills the tab for each stored nominee. A
        /// nominee 1 row flagged optOut switches the page to the opt-out view and stops the loop.
        /// Rows with a nomineeNo other than 1, 2 or 3 are ignored.
        /// </summary>
        private void populateData(ssDataTable dtEKYC_Nominees)
        {
            // These defaults also apply when there are no saved rows, so a new applicant sees
            // "Yes" with the nominee tabs open.
            selectMakeNominees.Value = "Yes";
            divNominees.Style.Add("display", "block");
            btnContinue.Style.Add("display", "block");
            divOptOutNominees.Style.Add("display", "none");

            foreach (DataRow row in dtEKYC_Nominees.Rows)
            {
                string nomineeNo = Convert.ToString(row["nomineeNo"]);

                // Opt-out is read from nominee 1 only. saveOptOut flags all three rows, so the
                // first one seen is enough, and break skips filling any tabs.
                if (nomineeNo == "1" && Convert.ToBoolean(row["optOut"]))
                {
                    selectMakeNominees.Value = "No";
                    divNominees.Style.Add("display", "none");
                    btnContinue.Style.Add("display", "none");
                    divOptOutNominees.Style.Add("display", "block");
                    break;
                }

                // An optOut=false row with nomineeNo 1 falls through to here and fills tab 1; rows
                // 2 and 3 fill their own tabs.
                if (nomineeNo == "1") populateNominee1Data(row);
                else if(nomineeNo == "2") populateNominee2Data(row);
                else if (nomineeNo == "3") populateNominee3Data(row);
            }
        }

        /// <summary>
        /// Copies one stored nominee-1 row into tab 1, including guardian fields, and masks ID
        /// numbers of type "E" again before display. Rows written by saveBlankValuesInNominee have
        /// an empty descr and are skipped, so that tab stays empty.
        /// </summary>
        private void populateNominee1Data(DataRow row)
        {
            // Blank placeholder rows (descr "") leave the tab untouched instead of filling it with
            // empty strings and the 1900-01-01 date.
            if (string.IsNullOrEmpty(Convert.ToString(row["descr"]))) return;

            selectNom1Prefix.Value = Convert.ToString(row["prefix"]);
            txtNom1Name.Value = Convert.ToString(row["descr"]);
            cmbNom1Relation.SelectedValue = Convert.ToString(row["relation"]);
            txtNom1Percent.Value = Convert.ToString(row["percent"]);
            txtNom1Add1.Value = Convert.ToString(row["Add1"]);
            txtNom1Add2.Value = Convert.ToString(row["Add2"]);
            txtNom1Add3.Value = Convert.ToString(row["Add3"]);
            txtNom1City.Value = Convert.ToString(row["City"]);
            txtNom1Pincode.Value = Convert.ToString(row["Pin"]);
            cmbNom1State.SelectedValue = Convert.ToString(row["State"]);
            cmbNom1Country.SelectedValue = Convert.ToString(row["Country"]);
            txtNom1Mobile.Value = Convert.ToString(row["mobile"]);
            txtNom1Email.Value = Convert.ToString(row["email"]);
            cmbNom1IdType.SelectedValue = Convert.ToString(row["IdProof"]);

            string idNumber = Convert.ToString(row["IdNumber"]).Trim();
            if (Convert.ToString(row["IdProof"]) == "E")  //Aadhaar masking
            {
                // Keeps only the last four characters behind eight x's: "123456789012" becomes
                // "xxxxxxxx9012", and "12345" becomes "xxxxxxxx2345". Text shorter than five
                // characters does not match and is shown as stored.
                idNumber = Regex.Replace(idNumber, @"^.+(....$)", "xxxxxxxx$1");
            }
            txtNom1IDNo.Value = idNumber;

            // 1900-01-01 is the date saveBlankValuesInNominee writes for "no date", so it is shown
            // as an empty date input. Any other date is formatted yyyy-MM-dd to suit the date
            // field. A null DOB would make Convert.ToDateTime throw.
            dtNom1DateofBirth.Value = Convert.ToDateTime(row["DOB"]).ToString("yyyy-MM-dd") == "1900-01-01" ? "" : Convert.ToDateTime(row["DOB"]).ToString("yyyy-MM-dd");
            // Guardian fields below are loaded whatever isMinor holds. For a non-minor they carry
            // whatever the row last stored, because saveNominees only writes them when the minor
            // box is checked.
            chkNom1IsMinor.Checked = Convert.ToBoolean(row["isMinor"]);
            selectNom1MinorGuardianPrefix.Value = Convert.ToString(row["GDprefix"]);
            txtNom1MinorGuardianName.Value = Convert.ToString(row["GDdescr"]);
            cmbNom1MinorGuardianRelation.SelectedValue = Convert.ToString(row["GDrelation"]);
            txtNom1MinorGuardianAdd1.Value = Convert.ToString(row["GDAdd1"]);
            txtNom1MinorGuardianAdd2.Value = Convert.ToString(row["GDAdd2"]);
            txtNom1MinorGuardianAdd3.Value = Convert.ToString(row["GDAdd3"]);
            txtNom1MinorGuardianCity.Value = Convert.ToString(row["GDCity"]);
            txtNom1MinorGuardianPincode.Value = Convert.ToString(row["GDPin"]);
            cmbNom1MinorGuardianState.SelectedValue = Convert.ToString(row["GDState"]);
            cmbNom1MinorGuardianCountry.SelectedValue = Convert.ToString(row["GDCountry"]);
            txtNom1MinorGuardianMobile.Value = Convert.ToString(row["GDmobile"]);
            txtNom1MinorGuardianEmail.Value = Convert.ToString(row["GDemail"]);
            cmbNom1MinorGuardianIdType.SelectedValue = Convert.ToString(row["GDIdProof"]);

            string gDIdNumber = Convert.ToString(row["GDIdNumber"]).Trim();
            if (Convert.ToString(row["GDIdProof"]) == "E")  //Aadhaar masking
            {
                // Same masking as the nominee's own ID, applied to the guardian's ID when the
                // guardian's ID type is "E".
                gDIdNumber = Regex.Replace(gDIdNumber, @"^.+(....$)", "xxxxxxxx$1");
            }
            txtNom1MinorGuardianIDNo.Value = gDIdNumber;

        }

        /// <summary>
        /// Same mapping as populateNominee1Data, applied to a nomineeNo 2 row and tab 2's controls.
        /// </summary>
        private void populateNominee2Data(DataRow row)
        {
            if (string.IsNullOrEmpty(Convert.ToString(row["descr"]))) return;

            selectNom2Prefix.Value = Convert.ToString(row["prefix"]);
            txtNom2Name.Value = Convert.ToString(row["descr"]);
            cmbNom2Relation.SelectedValue = Convert.ToString(row["relation"]);
            txtNom2Percent.Value = Convert.ToString(row["percent"]);
            txtNom2Add1.Value = Convert.ToString(row["Add1"]);
            txtNom2Add2.Value = Convert.ToString(row["Add2"]);
            txtNom2Add3.Value = Convert.ToString(row["Add3"]);
            txtNom2City.Value = Convert.ToString(row["City"]);
            txtNom2Pincode.Value = Convert.ToString(row["Pin"]);
            cmbNom2State.SelectedValue = Convert.ToString(row["State"]);
            cmbNom2Country.SelectedValue = Convert.ToString(row["Country"]);
            txtNom2Mobile.Value = Convert.ToString(row["mobile"]);
            txtNom2Email.Value = Convert.ToString(row["email"]);
            cmbNom2IdType.SelectedValue = Convert.ToString(row["IdProof"]);

            string idNumber = Convert.ToString(row["IdNumber"]).Trim();
            if (Convert.ToString(row["IdProof"]) == "E")  //Aadhaar masking
            {
                idNumber = Regex.Replace(idNumber, @"^.+(....$)", "xxxxxxxx$1");
            }
            txtNom2IDNo.Value = idNumber;

            dtNom2DateofBirth.Value = Convert.ToDateTime(row["DOB"]).ToString("yyyy-MM-dd") == "1900-01-01" ? "" : Convert.ToDateTime(row["DOB"]).ToString("yyyy-MM-dd");
            chkNom2IsMinor.Checked = Convert.ToBoolean(row["isMinor"]);
            selectNom2MinorGuardianPrefix.Value = Convert.ToString(row["GDprefix"]);
            txtNom2MinorGuardianName.Value = Convert.ToString(row["GDdescr"]);
            cmbNom2MinorGuardianRelation.SelectedValue = Convert.ToString(row["GDrelation"]);
            txtNom2MinorGuardianAdd1.Value = Convert.ToString(row["GDAdd1"]);
            txtNom2MinorGuardianAdd2.Value = Convert.ToString(row["GDAdd2"]);
            txtNom2MinorGuardianAdd3.Value = Convert.ToString(row["GDAdd3"]);
            txtNom2MinorGuardianCity.Value = Convert.ToString(row["GDCity"]);
            txtNom2MinorGuardianPincode.Value = Convert.ToString(row["GDPin"]);
            cmbNom2MinorGuardianState.SelectedValue = Convert.ToString(row["GDState"]);
            cmbNom2MinorGuardianCountry.SelectedValue = Convert.ToString(row["GDCountry"]);
            txtNom2MinorGuardianMobile.Value = Convert.ToString(row["GDmobile"]);
            txtNom2MinorGuardianEmail.Value = Convert.ToString(row["GDemail"]);
            cmbNom2MinorGuardianIdType.SelectedValue = Convert.ToString(row["GDIdProof"]);

            string gDIdNumber = Convert.ToString(row["GDIdNumber"]).Trim();
            if (Convert.ToString(row["GDIdProof"]) == "E")  //Aadhaar masking
            {
                gDIdNumber = Regex.Replace(gDIdNumber, @"^.+(....$)", "xxxxxxxx$1");
            }
            txtNom2MinorGuardianIDNo.Value = gDIdNumber;
        }

        /// <summary>
        /// Same mapping as populateNominee1Data, applied to a nomineeNo 3 row and tab 3's controls.
        /// </summary>
        private void populateNominee3Data(DataRow row)
        {
            if (string.IsNullOrEmpty(Convert.ToString(row["descr"]))) return;

            selectNom3Prefix.Value = Convert.ToString(row["prefix"]);
            txtNom3Name.Value = Convert.ToString(row["descr"]);
            cmbNom3Relation.SelectedValue = Convert.ToString(row["relation"]);
            txtNom3Percent.Value = Convert.ToString(row["percent"]);
            txtNom3Add1.Value = Convert.ToString(row["Add1"]);
            txtNom3Add2.Value = Convert.ToString(row["Add2"]);
            txtNom3Add3.Value = Convert.ToString(row["Add3"]);
            txtNom3City.Value = Convert.ToString(row["City"]);
            txtNom3Pincode.Value = Convert.ToString(row["Pin"]);
            cmbNom3State.SelectedValue = Convert.ToString(row["State"]);
            cmbNom3Country.SelectedValue = Convert.ToString(row["Country"]);
            txtNom3Mobile.Value = Convert.ToString(row["mobile"]);
            txtNom3Email.Value = Convert.ToString(row["email"]);
            cmbNom3IdType.SelectedValue = Convert.ToString(row["IdProof"]);

            string idNumber = Convert.ToString(row["IdNumber"]).Trim();
            if (Convert.ToString(row["IdProof"]) == "E")  //Aadhaar masking
            {
                idNumber = Regex.Replace(idNumber, @"^.+(....$)", "xxxxxxxx$1");
            }
            txtNom3IDNo.Value = idNumber;

            dtNom3DateofBirth.Value = Convert.ToDateTime(row["DOB"]).ToString("yyyy-MM-dd") == "1900-01-01" ? "" : Convert.ToDateTime(row["DOB"]).ToString("yyyy-MM-dd");
            chkNom3IsMinor.Checked = Convert.ToBoolean(row["isMinor"]);
            selectNom3MinorGuardianPrefix.Value = Convert.ToString(row["GDprefix"]);
            txtNom3MinorGuardianName.Value = Convert.ToString(row["GDdescr"]);
            cmbNom3MinorGuardianRelation.SelectedValue = Convert.ToString(row["GDrelation"]);
            txtNom3MinorGuardianAdd1.Value = Convert.ToString(row["GDAdd1"]);
            txtNom3MinorGuardianAdd2.Value = Convert.ToString(row["GDAdd2"]);
            txtNom3MinorGuardianAdd3.Value = Convert.ToString(row["GDAdd3"]);
            txtNom3MinorGuardianCity.Value = Convert.ToString(row["GDCity"]);
            txtNom3MinorGuardianPincode.Value = Convert.ToString(row["GDPin"]);
            cmbNom3MinorGuardianState.SelectedValue = Convert.ToString(row["GDState"]);
            cmbNom3MinorGuardianCountry.SelectedValue = Convert.ToString(row["GDCountry"]);
            txtNom3MinorGuardianMobile.Value = Convert.ToString(row["GDmobile"]);
            txtNom3MinorGuardianEmail.Value = Convert.ToString(row["GDemail"]);
            cmbNom3MinorGuardianIdType.SelectedValue = Convert.ToString(row["GDIdProof"]);

            string gDIdNumber = Convert.ToString(row["GDIdNumber"]).Trim();
            if (Convert.ToString(row["GDIdProof"]) == "E")  //Aadhaar masking
            {
                gDIdNumber = Regex.Replace(gDIdNumber, @"^.+(....$)", "xxxxxxxx$1");
            }
            txtNom3MinorGuardianIDNo.Value = gDIdNumber;
        }

        /// <summary>
        /// Clears first so that calling it twice on one select does not duplicate entries. Item
        /// text doubles as the value, so the stored prefix is the visible text itself, such as
        /// "MRS".
        /// </summary>
        private void bindPrefix(HtmlSelect htmlSelect)
        {
            htmlSelect.Items.Clear();
            htmlSelect.Items.Add("");
            htmlSelect.Items.Add("DR");
            htmlSelect.Items.Add("MD");
            htmlSelect.Items.Add("MISS");
            htmlSelect.Items.Add("MR");
            htmlSelect.Items.Add("MRS");
            htmlSelect.Items.Add("MS");
            htmlSelect.Items.Add("SK");
        }

        /// <summary>
        /// Copies each ListItem from eKYCfunctions.getIdType into the list after clearing it. One
        /// of the values is "E", which this page treats as the masking case.
        /// </summary>
        private void bindIdType(DropDownList dropDownList)
        {
            dropDownList.Items.Clear();
            foreach (ListItem row in eKYCfunctions.getIdType())
            {
                dropDownList.Items.Add(row);
            }
        }

        /// <summary>
        /// Fills a relation list from eKYCfunctions.getNomineeRelation after clearing it. The
        /// selected value is stored as the nominee's relation code.
        /// </summary>
        private void bindRelation(DropDownList dropDownList)
        {
            dropDownList.Items.Clear();
            foreach (ListItem row in eKYCfunctions.getNomineeRelation())
            {
                dropDownList.Items.Add(row);
            }
        }

        /// <summary>
        /// Binds a list to the KRA_CKYC master rows of the given type, with DESCR as the text and
        /// CODE as the value. The cTextField and cValueField arguments do not change these column
        /// names.
        /// </summary>
        private void bindStatesCountry(DropDownList cmbStateCountry, string cType = "STATE",
            string cTextField = "DESCR", string cValueField = "CODE")
        {
            DataTable dtStatesCountry = eKYCfunctions.getKRAMASTERCodeList("KRA_CKYC", cType, "");

            cmbStateCountry.DataSource = dtStatesCountry;
            cmbStateCountry.DataTextField = "DESCR";
            cmbStateCountry.DataValueField = "CODE";
            cmbStateCountry.DataBind();
            // A new country list starts on "IN". A saved code set later by populateData or the
            // address copy replaces it.
            if (cType == "COUNTRY") cmbStateCountry.SelectedValue = "IN";
            // The blank item goes in after DataBind; inserted before, it would be removed when
            // binding replaces the items.
            if (cType == "STATE") cmbStateCountry.Items.Insert(0, new ListItem("Please select", ""));
        }

        /// <summary>
        /// Takes an uploaded document out of session and removes it in the same step, so each
        /// upload can be used by only one save. If a save fails later and the user clicks Continue
        /// again, that file must be uploaded again. Returns null for a missing or empty table,
        /// which the callers report as "upload required".
        /// </summary>
        private DataTable getFileUploadDocDataTable(string cSessionDT)
        {
            DataTable dtDoc = Session[cSessionDT] as DataTable;
            // The session slot is cleared before the emptiness check, so even an unusable table is
            // dropped.
            Session[cSessionDT] = null;
            if (dtDoc == null || dtDoc.Rows.Count <= 0)
            {
                return null;
            }
            return dtDoc;

        }

        /// <summary>
        /// Handles Continue and Opt Out alike; the hidden field tells the two apart. It checks that
        /// the shares total 100, saves, and then either advances the step from "Added Bank" or
        /// returns the user to the page for their current step.
        /// </summary>
        protected void btnContinueClick_Click(object sender, EventArgs e)
        {
            ssDataTable dtEKYC_Request = eKYCfunctions.getEkycRequestDt(ekycId);
            // A missing request row reloads this page. The redirect ends the response, so Rows[0]
            // is never read on an empty table.
            if (dtEKYC_Request.Rows.Count < 1) Response.Redirect(Request.RawUrl);

            // Client script sets this hidden field, and only the exact text "Opt Out" selects the
            // opt-out path.
            bool bOptOut = hdnBtnContinueClicked.Value == "Opt Out";
                
            // The hidden field holds the share still unassigned as integer text. For example, "30"
            // stops the save and shows "30 % nominations share available!". Text such as "12.5" or
            // "" makes Convert.ToInt32 throw. Opt-out skips this check entirely.
            if(Convert.ToInt32(hdnNomResidualPercent.Value) != 0 && !bOptOut)
            {
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Message", "alertModal('Error : Nominations share available!', '" + hdnNomResidualPercent.Value + " % nominations share available! Total nominations share should be made 100%');", true);
                return;
            }

            // saveNominees returns false after it has already shown its own alert, so this returns
            // without changing the step. Nominees written before the failing one stay saved.
            if (bOptOut) saveOptOut();
            else
            {
                if (!saveNominees()) return;
            }

            // Only a request whose step is "Added Bank" advances to "Nomination". A request
            // already further on keeps its step and is sent to the page for that step, so editing
            // nominees later does not roll the workflow back.
            if (Convert.ToString(dtEKYC_Request.Rows[0]["step"]) == "Added Bank")
            {
                dtEKYC_Request.ssReplace("step", "Nomination");  
                dtEKYC_Request.ssUpdate();

                Response.Redirect(eKYCfunctions.getRedirectPage("Nomination"));
            }
            else Response.Redirect(eKYCfunctions.getRedirectPage(Convert.ToString(dtEKYC_Request.Rows[0]["step"])));
        }

        /// <summary>
        /// Writes blank rows for nominees 1 to 3 with optOut true. populateData reads the flag from
        /// nominee 1 on the next load to show the opt-out view.
        /// </summary>
        private void saveOptOut()
        {
            saveBlankValuesInNominee(1, true);
            saveBlankValuesInNominee(2, true);
            saveBlankValuesInNominee(3, true);
        }

        /// <summary>
        /// Upserts the row for one nominee number with every field blanked: an empty descr, "0.00"
        /// percent, an empty file, DOB 1900-01-01 and isMinor false. The optOut argument is the
        /// only thing that differs between the opt-out path and clearing unused nominee slots.
        /// </summary>
        private void saveBlankValuesInNominee(int nomineeNo, bool OptOut = false)
        {
            ssDataTable dtEKYC_Nominees = ssFunctions.getDataTable("EKYC_Nominees", 
                                                "ekycId=@ekycId AND nomineeNo='" + nomineeNo.ToString() + "'",
                                                new Dictionary<string, object> { { "@ekycId", ekycId } });

            // No existing row means a blank row is appended and tied to this request, so the same
            // code path serves both first saves and later overwrites.
            if (dtEKYC_Nominees.Rows.Count < 1)
            {
                dtEKYC_Nominees.ssAppendBlank();
                dtEKYC_Nominees.ssReplace("ekycId", ekycId);
            }

            dtEKYC_Nominees.ssReplace("optOut", OptOut);
            dtEKYC_Nominees.ssReplace("nomineeNo", nomineeNo);
            dtEKYC_Nominees.ssReplace("prefix", "");
            dtEKYC_Nominees.ssReplace("descr", "");
            dtEKYC_Nominees.ssReplace("relation", "");
            dtEKYC_Nominees.ssReplace("percent", "0.00");
            dtEKYC_Nominees.ssReplace("Add1", "");
            dtEKYC_Nominees.ssReplace("Add2", "");
            dtEKYC_Nominees.ssReplace("Add3", "");
            dtEKYC_Nominees.ssReplace("City", "");
            dtEKYC_Nominees.ssReplace("Pin", "");
            dtEKYC_Nominees.ssReplace("State", "");
            dtEKYC_Nominees.ssReplace("Country", "");
            dtEKYC_Nominees.ssReplace("mobile", "");
            dtEKYC_Nominees.ssReplace("email", "");
            dtEKYC_Nominees.ssReplace("IdProof", "");
            dtEKYC_Nominees.ssReplace("IdNumber", "");
            dtEKYC_Nominees.ssReplace("IdFileName", "");
            dtEKYC_Nominees.ssReplace("IdFileContent", "");
            // 1900-01-01 stands for "no date"; populateNominee*Data turns it back into an empty
            // input.
            dtEKYC_Nominees.ssReplace("DOB", "1900-01-01");
            dtEKYC_Nominees.ssReplace("isMinor", false);
            dtEKYC_Nominees.ssReplace("GDprefix", "");
            dtEKYC_Nominees.ssReplace("GDdescr", "");
            dtEKYC_Nominees.ssReplace("GDrelation", "");
            dtEKYC_Nominees.ssReplace("GDAdd1", "");
            dtEKYC_Nominees.ssReplace("GDAdd2", "");
            dtEKYC_Nominees.ssReplace("GDAdd3", "");
            dtEKYC_Nominees.ssReplace("GDCity", "");
            dtEKYC_Nominees.ssReplace("GDPin", "");
            dtEKYC_Nominees.ssReplace("GDState", "");
            dtEKYC_Nominees.ssReplace("GDCountry", "");
            dtEKYC_Nominees.ssReplace("GDmobile", "");
            dtEKYC_Nominees.ssReplace("GDemail", "");
            dtEKYC_Nominees.ssReplace("GDIdProof", "");
            dtEKYC_Nominees.ssReplace("GDIdNumber", "");
            dtEKYC_Nominees.ssReplace("GDIdFileName", "");
            dtEKYC_Nominees.ssReplace("GDIdFileContent", "");

            // One update per nominee number. Each slot is written on its own, so a failure part
            // way through leaves the earlier slots written.
            dtEKYC_Nominees.ssUpdate();
        }

        /// <summary>
        /// Saves nominees in order 1, 2, 3 and writes each row before moving to the next. Nominee 1
        /// is required, and an empty name at slot 2 or 3 clears that slot and every later one. Each
        /// nominee needs an ID proof upload taken from session, and a minor also needs a guardian
        /// upload. Returns false after showing an alert, with earlier slots already written.
        /// </summary>
        private bool saveNominees()
        {
            //Nominee1
            if (string.IsNullOrEmpty(txtNom1Name.Value))
            {
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Message", "alertModal('Error', 'Please upload Nominee1 Name!');", true);
                return false;
            }

            // The slot is keyed by ekycId and nomineeNo, so repeated saves overwrite the same row
            // instead of adding new ones.
            ssDataTable dtEKYC_Nominees = ssFunctions.getDataTable("EKYC_Nominees",
                                                "ekycId=@ekycId AND nomineeNo='1'",
                                                new Dictionary<string, object> { { "@ekycId", ekycId } });

            if (dtEKYC_Nominees.Rows.Count < 1)
            {
                dtEKYC_Nominees.ssAppendBlank();
                dtEKYC_Nominees.ssReplace("ekycId", ekycId);
            }

            dtEKYC_Nominees.ssReplace("optOut", false);
            dtEKYC_Nominees.ssReplace("nomineeNo", 1);
            dtEKYC_Nominees.ssReplace("prefix", selectNom1Prefix.Value.Trim().ToUpper());
            dtEKYC_Nominees.ssReplace("descr", txtNom1Name.Value.Trim().ToUpper());
            dtEKYC_Nominees.ssReplace("relation", cmbNom1Relation.SelectedItem.Value);
            dtEKYC_Nominees.ssReplace("percent", txtNom1Percent.Value);
            dtEKYC_Nominees.ssReplace("Add1", txtNom1Add1.Value);
            dtEKYC_Nominees.ssReplace("Add2", txtNom1Add2.Value);
            dtEKYC_Nominees.ssReplace("Add3", txtNom1Add3.Value);
            dtEKYC_Nominees.ssReplace("City", txtNom1City.Value);
            dtEKYC_Nominees.ssReplace("Pin", txtNom1Pincode.Value);
            dtEKYC_Nominees.ssReplace("State", cmbNom1State.SelectedItem.Value);
            dtEKYC_Nominees.ssReplace("Country", cmbNom1Country.SelectedItem.Value);
            dtEKYC_Nominees.ssReplace("mobile", txtNom1Mobile.Value);
            dtEKYC_Nominees.ssReplace("email", txtNom1Email.Value);
            dtEKYC_Nominees.ssReplace("IdProof", cmbNom1IdType.SelectedItem.Value);

            // The ID is upper-cased before masking, so a masked value shown on the page
            // ("xxxxxxxx9012") becomes "XXXXXXXX9012" and is masked again to "xxxxxxxx9012". An
            // Aadhaar-type number is stored masked even if it comes back unchanged.
            string idNumberTemp = txtNom1IDNo.Value.Trim().ToUpper();
            if (cmbNom1IdType.SelectedItem.Value == "E")  //Aadhaar masking
            {
                idNumberTemp = Regex.Replace(idNumberTemp, @"^.+(....$)", "xxxxxxxx$1");
            }
            dtEKYC_Nominees.ssReplace("IdNumber", idNumberTemp);

            // Requires a nominee-1 ID proof uploaded in this session since the last save. Reading
            // it removes it from session.
            DataTable dtNom1DocAsyncFileUpload = getFileUploadDocDataTable("DTnom1DocAsyncFileUpload");
            if (dtNom1DocAsyncFileUpload == null)
            {
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Message", "alertModal('Oops: Problem with Nominee1', 'Please upload Nominee1 Id Proof with clearly visible details');", true);
                return false;
            }
            else
            {
                // setFileDataInSession stores exactly one row per upload slot, so row 0 is the
                // latest file.
                string nom1IdFileName = Convert.ToString(dtNom1DocAsyncFileUpload.Rows[0]["fileName"]);
                string nom1IdFileContent = Convert.ToString(dtNom1DocAsyncFileUpload.Rows[0]["fileContent"]);

                dtEKYC_Nominees.ssReplace("IdFileName", nom1IdFileName);
                dtEKYC_Nominees.ssReplace("IdFileContent", nom1IdFileContent);
            }

            // The date input's text (yyyy-MM-dd) is stored as entered; an empty input is passed as
            // "".
            dtEKYC_Nominees.ssReplace("DOB", dtNom1DateofBirth.Value);
            dtEKYC_Nominees.ssReplace("isMinor", chkNom1IsMinor.Checked);

            // Guardian fields and the guardian file are written only for a minor. For a nominee
            // who is not a minor, the row keeps whatever guardian values it held before.
            if (chkNom1IsMinor.Checked)
            {
                dtEKYC_Nominees.ssReplace("GDprefix", selectNom1MinorGuardianPrefix.Value.Trim().ToUpper());
                dtEKYC_Nominees.ssReplace("GDdescr", txtNom1MinorGuardianName.Value.Trim().ToUpper());
                dtEKYC_Nominees.ssReplace("GDrelation", cmbNom1MinorGuardianRelation.SelectedItem.Value);
                dtEKYC_Nominees.ssReplace("GDAdd1", txtNom1MinorGuardianAdd1.Value);
                dtEKYC_Nominees.ssReplace("GDAdd2", txtNom1MinorGuardianAdd2.Value);
                dtEKYC_Nominees.ssReplace("GDAdd3", txtNom1MinorGuardianAdd3.Value);
                dtEKYC_Nominees.ssReplace("GDCity", txtNom1MinorGuardianCity.Value);
                dtEKYC_Nominees.ssReplace("GDPin", txtNom1MinorGuardianPincode.Value);
                dtEKYC_Nominees.ssReplace("GDState", cmbNom1MinorGuardianState.SelectedItem.Value);
                dtEKYC_Nominees.ssReplace("GDCountry", cmbNom1MinorGuardianCountry.SelectedItem.Value);
                dtEKYC_Nominees.ssReplace("GDmobile", txtNom1MinorGuardianMobile.Value);
                dtEKYC_Nominees.ssReplace("GDemail", txtNom1MinorGuardianEmail.Value);
                dtEKYC_Nominees.ssReplace("GDIdProof", cmbNom1MinorGuardianIdType.SelectedItem.Value);

                string GDIdNumber = txtNom1MinorGuardianIDNo.Value.Trim().ToUpper();
                if (cmbNom1MinorGuardianIdType.SelectedItem.Value == "E")  //Aadhaar masking
                {
                    GDIdNumber = Regex.Replace(GDIdNumber, @"^.+(....$)", "xxxxxxxx$1");
                }
                dtEKYC_Nominees.ssReplace("GDIdNumber", GDIdNumber);

                // The guardian's upload uses its own session key, so the nominee's and guardian's
                // files for one slot never overwrite each other.
                DataTable dtGD_Doc = getFileUploadDocDataTable("DTnom1MinorGuardianDocAsyncFileUpload");
                if (dtGD_Doc == null)
                {
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Message", "alertModal('Error', 'Please upload Minor Nominee1 Guardian Id Proof with clearly visible details!');", true);
                    return false;
                }
                else
                {
                    string gD_IdFileName = Convert.ToString(dtGD_Doc.Rows[0]["fileName"]);
                    string gD_IdFileContent = Convert.ToString(dtGD_Doc.Rows[0]["fileContent"]);

                    dtEKYC_Nominees.ssReplace("GDIdFileName", gD_IdFileName);
                    dtEKYC_Nominees.ssReplace("GDIdFileContent", gD_IdFileContent);
                }
            }


            // Nominee 1 is committed here, before nominee 2 is checked, so a later failure still
            // leaves nominee 1 saved.
            dtEKYC_Nominees.ssUpdate();

            //Nominee2
            dtEKYC_Nominees = ssFunctions.getDataTable("EKYC_Nominees",
                                                "ekycId=@ekycId AND nomineeNo='2'",
                                                new Dictionary<string, object> { { "@ekycId", ekycId } });
            // No name for nominee 2 means there is no nominee 3 either. Both slots are blanked
            // with optOut false, which clears nominees saved earlier in those slots.
            if (string.IsNullOrEmpty(txtNom2Name.Value))
            {
                saveBlankValuesInNominee(2, false);
                saveBlankValuesInNominee(3, false);
                return true;
            }

            if (dtEKYC_Nominees.Rows.Count < 1)
            {
                dtEKYC_Nominees.ssAppendBlank();
                dtEKYC_Nominees.ssReplace("ekycId", ekycId);
            }

            dtEKYC_Nominees.ssReplace("optOut", false);
            dtEKYC_Nominees.ssReplace("nomineeNo", 2);
            dtEKYC_Nominees.ssReplace("prefix", selectNom2Prefix.Value.Trim().ToUpper());
            dtEKYC_Nominees.ssReplace("descr", txtNom2Name.Value.Trim().ToUpper());
            dtEKYC_Nominees.ssReplace("relation", cmbNom2Relation.SelectedItem.Value);
            dtEKYC_Nominees.ssReplace("percent", txtNom2Percent.Value);
            dtEKYC_Nominees.ssReplace("Add1", txtNom2Add1.Value);
            dtEKYC_Nominees.ssReplace("Add2", txtNom2Add2.Value);
            dtEKYC_Nominees.ssReplace("Add3", txtNom2Add3.Value);
            dtEKYC_Nominees.ssReplace("City", txtNom2City.Value);
            dtEKYC_Nominees.ssReplace("Pin", txtNom2Pincode.Value);
            dtEKYC_Nominees.ssReplace("State", cmbNom2State.SelectedItem.Value);
            dtEKYC_Nominees.ssReplace("Country", cmbNom2Country.SelectedItem.Value);
            dtEKYC_Nominees.ssReplace("mobile", txtNom2Mobile.Value);
            dtEKYC_Nominees.ssReplace("email", txtNom2Email.Value);
            dtEKYC_Nominees.ssReplace("IdProof", cmbNom2IdType.SelectedItem.Value);

            string nom2idNumberTemp = txtNom2IDNo.Value.Trim().ToUpper();
            if (cmbNom2IdType.SelectedItem.Value == "E")  //Aadhaar masking
            {
                nom2idNumberTemp = Regex.Replace(nom2idNumberTemp, @"^.+(....$)", "xxxxxxxx$1");
            }
            dtEKYC_Nominees.ssReplace("IdNumber", nom2idNumberTemp);

            // Nominee 2's ID proof is required just like nominee 1's, using its own session key.
            DataTable dtNom2DocAsyncFileUpload = getFileUploadDocDataTable("DTnom2DocAsyncFileUpload");
            if (dtNom2DocAsyncFileUpload == null)
            {
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Message", "alertModal('Error', 'Please upload Nominee2 Id Proof with clearly visible details!');", true);
                return false;
            }
            else
            {
                string nom2IdFileName = Convert.ToString(dtNom2DocAsyncFileUpload.Rows[0]["fileName"]);
                string nom2IdFileContent = Convert.ToString(dtNom2DocAsyncFileUpload.Rows[0]["fileContent"]);

                dtEKYC_Nominees.ssReplace("IdFileName", nom2IdFileName);
                dtEKYC_Nominees.ssReplace("IdFileContent", nom2IdFileContent);
            }

            dtEKYC_Nominees.ssReplace("DOB", dtNom2DateofBirth.Value);
            dtEKYC_Nominees.ssReplace("isMinor", chkNom2IsMinor.Checked);

            // Same guardian rules as nominee 1, read from tab 2's guardian controls.
            if (chkNom2IsMinor.Checked)
            {
                dtEKYC_Nominees.ssReplace("GDprefix", selectNom2MinorGuardianPrefix.Value.Trim().ToUpper());
                dtEKYC_Nominees.ssReplace("GDdescr", txtNom2MinorGuardianName.Value.Trim().ToUpper());
                dtEKYC_Nominees.ssReplace("GDrelation", cmbNom2MinorGuardianRelation.SelectedItem.Value);
                dtEKYC_Nominees.ssReplace("GDAdd1", txtNom2MinorGuardianAdd1.Value);
                dtEKYC_Nominees.ssReplace("GDAdd2", txtNom2MinorGuardianAdd2.Value);
                dtEKYC_Nominees.ssReplace("GDAdd3", txtNom2MinorGuardianAdd3.Value);
                dtEKYC_Nominees.ssReplace("GDCity", txtNom2MinorGuardianCity.Value);
                dtEKYC_Nominees.ssReplace("GDPin", txtNom2MinorGuardianPincode.Value);
                dtEKYC_Nominees.ssReplace("GDState", cmbNom2MinorGuardianState.SelectedItem.Value);
                dtEKYC_Nominees.ssReplace("GDCountry", cmbNom2MinorGuardianCountry.SelectedItem.Value);
                dtEKYC_Nominees.ssReplace("GDmobile", txtNom2MinorGuardianMobile.Value);
                dtEKYC_Nominees.ssReplace("GDemail", txtNom2MinorGuardianEmail.Value);
                dtEKYC_Nominees.ssReplace("GDIdProof", cmbNom2MinorGuardianIdType.SelectedItem.Value);

                string nom2GDIdNumber = txtNom2MinorGuardianIDNo.Value.Trim().ToUpper();
                if (cmbNom2MinorGuardianIdType.SelectedItem.Value == "E")  //Aadhaar masking
                {
                    nom2GDIdNumber = Regex.Replace(nom2GDIdNumber, @"^.+(....$)", "xxxxxxxx$1");
                }
                dtEKYC_Nominees.ssReplace("GDIdNumber", nom2GDIdNumber);

                DataTable dtNom2GD_Doc = getFileUploadDocDataTable("DTnom2MinorGuardianDocAsyncFileUpload");
                if (dtNom2GD_Doc == null)
                {
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Message", "alertModal('Error', 'Please upload Minor Nominee2 Guardian Id Proof with clearly visible details!');", true);
                    return false;
                }
                else
                {
                    string nom2GD_IdFileName = Convert.ToString(dtNom2GD_Doc.Rows[0]["fileName"]);
                    string nom2GD_IdFileContent = Convert.ToString(dtNom2GD_Doc.Rows[0]["fileContent"]);

                    dtEKYC_Nominees.ssReplace("GDIdFileName", nom2GD_IdFileName);
                    dtEKYC_Nominees.ssReplace("GDIdFileContent", nom2GD_IdFileContent);
                }
            }

            // Nominee 2 is committed before nominee 3 is considered.
            dtEKYC_Nominees.ssUpdate();

            //Nominee3
            dtEKYC_Nominees = ssFunctions.getDataTable("EKYC_Nominees",
                                                "ekycId=@ekycId AND nomineeNo='3'",
                                                new Dictionary<string, object> { { "@ekycId", ekycId } });
            // An empty nominee 3 name blanks only slot 3; slots 1 and 2 are already saved.
            if (string.IsNullOrEmpty(txtNom3Name.Value))
            {
                saveBlankValuesInNominee(3, false);
                return true;
            }

            if (dtEKYC_Nominees.Rows.Count < 1)
            {
                dtEKYC_Nominees.ssAppendBlank();
                dtEKYC_Nominees.ssReplace("ekycId", ekycId);
            }

            dtEKYC_Nominees.ssReplace("optOut", false);
            dtEKYC_Nominees.ssReplace("nomineeNo", 3);
            dtEKYC_Nominees.ssReplace("prefix", selectNom3Prefix.Value.Trim().ToUpper());
            dtEKYC_Nominees.ssReplace("descr", txtNom3Name.Value.Trim().ToUpper());
            dtEKYC_Nominees.ssReplace("relation", cmbNom3Relation.SelectedItem.Value);
            dtEKYC_Nominees.ssReplace("percent", txtNom3Percent.Value);
            dtEKYC_Nominees.ssReplace("Add1", txtNom3Add1.Value);
            dtEKYC_Nominees.ssReplace("Add2", txtNom3Add2.Value);
            dtEKYC_Nominees.ssReplace("Add3", txtNom3Add3.Value);
            dtEKYC_Nominees.ssReplace("City", txtNom3City.Value);
            dtEKYC_Nominees.ssReplace("Pin", txtNom3Pincode.Value);
            dtEKYC_Nominees.ssReplace("State", cmbNom3State.SelectedItem.Value);
            dtEKYC_Nominees.ssReplace("Country", cmbNom3Country.SelectedItem.Value);
            dtEKYC_Nominees.ssReplace("mobile", txtNom3Mobile.Value);
            dtEKYC_Nominees.ssReplace("email", txtNom3Email.Value);
            dtEKYC_Nominees.ssReplace("IdProof", cmbNom3IdType.SelectedItem.Value);

            string nom3idNumberTemp = txtNom3IDNo.Value.Trim().ToUpper();
            if (cmbNom3IdType.SelectedItem.Value == "E")  //Aadhaar masking
            {
                nom3idNumberTemp = Regex.Replace(nom3idNumberTemp, @"^.+(....$)", "xxxxxxxx$1");
            }
            dtEKYC_Nominees.ssReplace("IdNumber", nom3idNumberTemp);


            // Nominee 3's ID proof is taken from its own session key and removed on read.
            DataTable dtNom3DocAsyncFileUpload = getFileUploadDocDataTable("DTnom3DocAsyncFileUpload");
            if (dtNom3DocAsyncFileUpload == null)
            {
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Message", "alertModal('Error', 'Please upload Nominee3 Id Proof with clearly visible details!');", true);
                return false;
            }
            else
            {
                string nom2IdFileName = Convert.ToString(dtNom3DocAsyncFileUpload.Rows[0]["fileName"]);
                string nom2IdFileContent = Convert.ToString(dtNom3DocAsyncFileUpload.Rows[0]["fileContent"]);

                dtEKYC_Nominees.ssReplace("IdFileName", nom2IdFileName);
                dtEKYC_Nominees.ssReplace("IdFileContent", nom2IdFileContent);
            }

            dtEKYC_Nominees.ssReplace("DOB", dtNom3DateofBirth.Value);
            dtEKYC_Nominees.ssReplace("isMinor", chkNom3IsMinor.Checked);

            if (chkNom3IsMinor.Checked)
            {
                dtEKYC_Nominees.ssReplace("GDprefix", selectNom3MinorGuardianPrefix.Value.Trim().ToUpper());
                dtEKYC_Nominees.ssReplace("GDdescr", txtNom3MinorGuardianName.Value.Trim().ToUpper());
                dtEKYC_Nominees.ssReplace("GDrelation", cmbNom3MinorGuardianRelation.SelectedItem.Value);
                dtEKYC_Nominees.ssReplace("GDAdd1", txtNom3MinorGuardianAdd1.Value);
                dtEKYC_Nominees.ssReplace("GDAdd2", txtNom3MinorGuardianAdd2.Value);
                dtEKYC_Nominees.ssReplace("GDAdd3", txtNom3MinorGuardianAdd3.Value);
                dtEKYC_Nominees.ssReplace("GDCity", txtNom3MinorGuardianCity.Value);
                dtEKYC_Nominees.ssReplace("GDPin", txtNom3MinorGuardianPincode.Value);
                dtEKYC_Nominees.ssReplace("GDState", cmbNom3MinorGuardianState.SelectedItem.Value);
                dtEKYC_Nominees.ssReplace("GDCountry", cmbNom3MinorGuardianCountry.SelectedItem.Value);
                dtEKYC_Nominees.ssReplace("GDmobile", txtNom3MinorGuardianMobile.Value);
                dtEKYC_Nominees.ssReplace("GDemail", txtNom3MinorGuardianEmail.Value);
                dtEKYC_Nominees.ssReplace("GDIdProof", cmbNom3MinorGuardianIdType.SelectedItem.Value);

                string nom3GDIdNumber = txtNom3MinorGuardianIDNo.Value.Trim().ToUpper();
                if (cmbNom3MinorGuardianIdType.SelectedItem.Value == "E")  //Aadhaar masking
                {
                    nom3GDIdNumber = Regex.Replace(nom3GDIdNumber, @"^.+(....$)", "xxxxxxxx$1");
                }
                dtEKYC_Nominees.ssReplace("GDIdNumber", nom3GDIdNumber);

                DataTable dtNom3GD_Doc = getFileUploadDocDataTable("DTnom3MinorGuardianDocAsyncFileUpload");
                if (dtNom3GD_Doc == null)
                {
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Message", "alertModal('Error', 'Please upload Minor Nominee3 Guardian Id Proof with clearly visible details!');", true);
                    return false;
                }
                else
                {
                    string nom3GD_IdFileName = Convert.ToString(dtNom3GD_Doc.Rows[0]["fileName"]);
                    string nom3GD_IdFileContent = Convert.ToString(dtNom3GD_Doc.Rows[0]["fileContent"]);

                    dtEKYC_Nominees.ssReplace("GDIdFileName", nom3GD_IdFileName);
                    dtEKYC_Nominees.ssReplace("GDIdFileContent", nom3GD_IdFileContent);
                }
            }

            // The final slot is committed; reaching here means all three nominees were saved with
            // their files.
            dtEKYC_Nominees.ssUpdate();

            return true;
        }

        /// <summary>
        /// Handles one async upload. It derives the nominee number and a readable label from the
        /// control ID, checks PDFs for corruption or encryption, and may replace the file with a
        /// masked copy. It then stores a one-row table in session under "DT" plus the control ID,
        /// which saveNominees reads by the same key.
        /// </summary>
        private void setFileDataInSession(AsyncFileUpload asyncFileUpload, DropDownList dropDownList,string cFileType = "")
        {
            bool isAadhaar = dropDownList.SelectedItem != null &&  dropDownList.SelectedItem.Value == "E";

            // Gives keys such as "DTnom2MinorGuardianDocAsyncFileUpload", the exact strings
            // saveNominees passes to getFileUploadDocDataTable.
            string cSessionDT = "DT" + asyncFileUpload.ID;
            // Clearing first means a failed or rejected upload also drops any earlier file for
            // this slot, so Continue then asks for a new upload.
            Session[cSessionDT] = null;

            // Takes the digit after "nom": "nom3DocAsyncFileUpload" gives "3".
            string nomineeNo = Regex.Replace(asyncFileUpload.ID, @"^nom(\d).+$","$1");
            // The label is built from the control ID whatever was passed in.
            // "nom2MinorGuardianDocAsyncFileUpload" gives "Minor Nominee2 Guardian ID Proof", and
            // "nom1DocAsyncFileUpload" gives "Nominee1 ID Proof".
            cFileType = (Regex.Match(asyncFileUpload.ID, @"nom\dMinor").Success ? "Minor Nominee" + nomineeNo + " Guardian" : "Nominee" + nomineeNo) + " ID Proof";    
            

            if (!asyncFileUpload.HasFile)
            {
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Message", "alertModal('Error', 'Please upload " + cFileType + "!');", true);
                return;
            }
            string fileName = asyncFileUpload.FileName;
            byte[] fileBytes = asyncFileUpload.FileBytes;
            // The bytes are held as a string using Encoding.Default. The same encoding turns them
            // back into bytes for the masking call and decodes the masked result, and the session
            // table stores this string form.
            string fileContent = Encoding.Default.GetString(fileBytes);

            // PDF / corrupt / encrypted pdf file validation
            INIFile objSetting = new INIFile("shrdbms_web.ini");
            string BASE_FOLDER = objSetting.Read("KYC", "BASE_FOLDER");
            string dFolder = CommonFunctions.getFolder(BASE_FOLDER + "\\eKYC\\temp");
            // The temp name joins a timestamp down to ten-thousandths of a second with the bare
            // file name (Path.GetFileName drops any client path). This keeps uploads that arrive
            // at nearly the same moment apart.
            string tempFileName = dFolder + "\\" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + "_" + Path.GetFileName(fileName);

            // Only files ending in .pdf, in any letter case, get the extra check; images pass
            // straight through.
            if (Path.GetExtension(tempFileName).ToLower() == (@".pdf").ToLower())  //additional validation to reject corrupted / encrypt pdf
            {
                // The check works on a file path, so the bytes are written out and the temp file
                // is deleted right after the check.
                File.WriteAllBytes(tempFileName, fileBytes);  //save pdf file in the temp folder to check the file is corrupt or encrypted
                bool isPdfValid = pdfModification.IsPdfValid(tempFileName);
                File.Delete(tempFileName);
                if (!isPdfValid)
                {
                    ScriptManager.RegisterStartupScript(this, GetType(), "alert", "alert('The uploaded PDF file appears to be either corrupted or encrypted! Please upload a valid, unencrypted PDF file. Encrypted or corrupted files cannot be processed');", true);
                    // A rejected PDF is also cleared from the upload control's persisted store,
                    // and the session slot stays empty from the reset above.
                    asyncFileUpload.ClearAllFilesFromPersistedStore();
                    return;
                }
            }

            // Masking runs only when this key reads "1" after trimming. When it does, every upload
            // goes through the masking call, whatever ID type is selected.
            string AadhaarMaskMode = garvaNor.ssFunctions.GetKeyData("AADHAARMASK_MODE", "", 0).Trim();
            if (!string.IsNullOrEmpty(fileName) && !string.IsNullOrEmpty(fileContent) && AadhaarMaskMode == "1")  //masking only if AADHAARMASK_MODE = 1
            {
                // The result list is read by position. Element 1 replaces the file name and
                // element 2 is Base64 content. An empty element 2 counts as a failed masking.
                List<string> listResult = CommonFunctions.maskingAadhaarNumberWithTorriRelCloud("EKYC", ekycId, fileName, Encoding.Default.GetBytes(fileContent));
                string fileTempName = listResult[0];
                string cryptoVector = listResult[1];
                string fileBase64 = listResult[2];

                if (!string.IsNullOrEmpty(fileBase64))
                {
                    // The stored file name becomes element 1 of the masking result instead of the
                    // name the user uploaded.
                    fileName = cryptoVector;
                    fileContent = Encoding.Default.GetString(Convert.FromBase64String(fileBase64));
                }
                else
                {
                    // On a failed masking the session slot stays empty, so the later save asks for
                    // this upload again.
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Message", "alertModal('Error', '" + cFileType + " - Error in masking of Aadhaar card. This may be due to the Aadhaar file not being uploaded or an unclear file being provided.');", true);
                    return;
                }
            }

            

            // The slot was set to null above, so a new three-column table is always built here and
            // holds exactly the one row added below.
            DataTable dtDoc = Session[cSessionDT] as DataTable;
            if (dtDoc == null)
            {
                dtDoc = new DataTable();
                dtDoc.Clear();
                dtDoc.Columns.Add("nomineeNo");
                dtDoc.Columns.Add("fileContent");
                dtDoc.Columns.Add("fileName");
            }
            DataRow newRow = dtDoc.NewRow();
            newRow["nomineeNo"] = nomineeNo;
            newRow["fileContent"] = fileContent;
            newRow["fileName"] = fileName;
            dtDoc.Rows.Add(newRow);

            // Session.Add overwrites any existing entry under the same key.
            Session.Add(cSessionDT, dtDoc);

            // Clears the control's persisted file once its data is in session, so the next upload
            // for this slot starts empty.
            asyncFileUpload.ClearAllFilesFromPersistedStore();


        }

        /// <summary>
        /// The six upload handlers each pair an upload control with the ID type list of the same
        /// nominee or guardian, so the label, session key and nominee number follow from which
        /// control fired.
        /// </summary>
        protected void nom1DocAsyncFileUpload_UploadedComplete(object sender, AsyncFileUploadEventArgs e)
        {
            setFileDataInSession(nom1DocAsyncFileUpload, cmbNom1IdType);
        }

        protected void nom1MinorGuardianDocAsyncFileUpload_UploadedComplete(object sender, AsyncFileUploadEventArgs e)
        {
            setFileDataInSession(nom1MinorGuardianDocAsyncFileUpload, cmbNom1MinorGuardianIdType);
        }

        protected void nom2DocAsyncFileUpload_UploadedComplete(object sender, AsyncFileUploadEventArgs e)
        {
            setFileDataInSession(nom2DocAsyncFileUpload, cmbNom2IdType);
        }

        protected void nom2MinorGuardianDocAsyncFileUpload_UploadedComplete(object sender, AsyncFileUploadEventArgs e)
        {
            setFileDataInSession(nom2MinorGuardianDocAsyncFileUpload, cmbNom2MinorGuardianIdType);
        }

        protected void nom3DocAsyncFileUpload_UploadedComplete(object sender, AsyncFileUploadEventArgs e)
        {
            setFileDataInSession(nom3DocAsyncFileUpload, cmbNom3IdType);
        }

        protected void nom3MinorGuardianDocAsyncFileUpload_UploadedComplete(object sender, AsyncFileUploadEventArgs e)
        {
            setFileDataInSession(nom3MinorGuardianDocAsyncFileUpload, cmbNom3MinorGuardianIdType);
        }

        /// <summary>
        /// The three address checkboxes differ only in the nominee number passed, which picks the
        /// controls by ID.
        /// </summary>
        protected void chkbNom1AddSameAsApplicant_CheckedChanged(object sender, EventArgs e)
        {
            setAddressAsApplicant("1");
        }

        protected void chkbNom2AddSameAsApplicant_CheckedChanged(object sender, EventArgs e)
        {
            setAddressAsApplicant("2");
        }

        protected void chkbNom3AddSameAsApplicant_CheckedChanged(object sender, EventArgs e)
        {
            setAddressAsApplicant("3");
        }

        /// <summary>
        /// Copies or clears one nominee's address from the applicant's EKYC_Address row. Controls
        /// are found by building their IDs from the number, so "2" looks up "txtNom2Add1",
        /// "cmbNom2State" and so on. The hidden tab field is set to the matching tab name, such as
        /// "Nominee2Tab".
        /// </summary>
        private void setAddressAsApplicant(string NomSlNoSpcId)
        {
            hdnActivaTab.Value = "Nominee" + NomSlNoSpcId + "Tab";
            // FindControl is resolved from the page, so these IDs must stay in step with the
            // markup. A renamed control makes the cast result null and fails at first use.
            CheckBox chkbNomAddSameAsApplicant = (CheckBox)this.FindControl("chkbNom" + NomSlNoSpcId + "AddSameAsApplicant");
            HtmlInputText txtNomAdd1 = (HtmlInputText)this.FindControl("txtNom" + NomSlNoSpcId + "Add1");
            HtmlInputText txtNomAdd2 = (HtmlInputText)this.FindControl("txtNom" + NomSlNoSpcId + "Add2");
            HtmlInputText txtNomAdd3 = (HtmlInputText)this.FindControl("txtNom" + NomSlNoSpcId + "Add3");
            HtmlInputText txtNomCity = (HtmlInputText)this.FindControl("txtNom" + NomSlNoSpcId + "City");
            HtmlInputText txtNomPincode = (HtmlInputText)this.FindControl("txtNom" + NomSlNoSpcId + "Pincode");
            DropDownList cmbNomState = (DropDownList)this.FindControl("cmbNom" + NomSlNoSpcId + "State");
            DropDownList cmbNomCountry = (DropDownList)this.FindControl("cmbNom" + NomSlNoSpcId + "Country");

            // Unchecking resets the address fields: state goes back to the blank "Please select"
            // item and country back to "IN".
            if (!chkbNomAddSameAsApplicant.Checked)
            {
                txtNomAdd1.Value = "";
                txtNomAdd2.Value = "";
                txtNomAdd3.Value = "";
                txtNomCity.Value = "";
                txtNomPincode.Value = "";
                cmbNomState.SelectedValue = "";
                cmbNomCountry.SelectedValue = "IN";
            }
            else
            {
                // The applicant's first address row supplies every field except country, which
                // keeps its current selection.
                garvaNor.ssDataTable dtEKYC_Address = garvaNor.ssFunctions.getDataTable("EKYC_Address",
                                                        "ekycId=@ekycId",
                                                        new Dictionary<string, object> { { "@ekycId", ekycId } });
                // With no address row on file, checking the box leaves the fields as they were.
                if (dtEKYC_Address.Rows.Count > 0)
                {
                    txtNomAdd1.Value = Convert.ToString(dtEKYC_Address.Rows[0]["Add1"]).Trim();
                    txtNomAdd2.Value = Convert.ToString(dtEKYC_Address.Rows[0]["Add2"]).Trim();
                    txtNomAdd3.Value = Convert.ToString(dtEKYC_Address.Rows[0]["Add3"]).Trim();
                    txtNomCity.Value = Convert.ToString(dtEKYC_Address.Rows[0]["City"]).Trim();
                    txtNomPincode.Value = Convert.ToString(dtEKYC_Address.Rows[0]["Pin"]).Trim();
                    cmbNomState.SelectedValue = Convert.ToString(dtEKYC_Address.Rows[0]["State"]).Trim();
                }
            }
        }
    }
}
