/*
 * Fills the "##Tag##" placeholders of an open Word document with account-modification data for
 * three form sections: nominee change, nomination opt-out and authorized representative. Each
 * method calls MSoffice.WordAppServices.FindAndReplace once per tag, with values taken from
 * session variables, from getNomineesTable(), from the "dtNominees" session table or from the
 * REKYCMOD_AUTHREP table. Each method replaces its full tag set on both of its branches, using
 * blanks or "NA" when a section does not apply, so none of its placeholders is left in the
 * document. The methods share the page's dropdowns as code-to-text lookups, which changes their
 * selections as a side effect. The authorized-representative method also writes file names and
 * contents into Session.
 */
using DocumentFormat.OpenXml.Office.CustomUI;
using MultiEsignDLL;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Connect_DotNet.ReKYC
{
    //Aim: This file contains only common methods which are utilised by all pages of AccountModification
    public partial class accountModification : commonPageClass
    {
        /// <summary>
        /// Builds the nominee section in two phases. When isChangesInNominee is true, it reads up
        /// to three existing nominees from getNomineesTable() and up to three live nominees from
        /// Session["dtNominees"] into flat local strings. It then replaces every nominee tag
        /// whatever the flag, so a false flag still clears the template. Rows beyond the third in
        /// either table are walked but ignored. The cDate value is written only to the nomination
        /// date tag.
        /// </summary>
        private void replaceNomineeVariables(Microsoft.Office.Interop.Word.Document newDocument, string cDate,
                                                  bool isChangesInNominee)
        {

            //Aim: These all variables are for existing nominee table i.e Nominee1, Nominee2, Nominee3
            #region Existing Nominee variables..

            string ExistingNominee1Name = "NA";
            // Slot 1 of the existing nominees (name included) starts as "NA", while slots 2 and 3
            // start empty. With no existing nominees, or with the flag false, the document
            // therefore shows "NA" once in the first row and blanks in the other two.
            string ExistingNominee1Address = "NA";
            string ExistingNominee1Relationship = "NA";
            string ExistingNominee1Percentage = "NA";

            // Slot 2 defaults to blank, so a client with a single existing nominee gets empty
            // cells here rather than "NA".
            string ExistingNominee2Name = "";
            string ExistingNominee2Address = "";
            string ExistingNominee2Relationship = "";
            string ExistingNominee2Percentage = "";

            string ExistingNominee3Name = "";
            string ExistingNominee3Address = "";
            string ExistingNominee3Relationship = "";
            string ExistingNominee3Percentage = "";

            #endregion

            //Aim: These all variables are for new nominee''s detail
            #region New Nominee variable..

            string NewNominee1Name = "";
            // The new-nominee fields stay empty unless the flag is true and the session table has
            // at least that many non-removed rows. For example, two live rows leave every
            // NewNominee3 tag blank.
            string NewNominee1Address = "";
            string NewNominee1Relationship = "";
            string NewNominee1Percentage = "";

            string NewNominee2Name = "";
            string NewNominee2Address = "";
            string NewNominee2Relationship = "";
            string NewNominee2Percentage = "";

            string NewNominee3Name = "";
            string NewNominee3Address = "";
            string NewNominee3Relationship = "";
            string NewNominee3Percentage = "";

            //Aim: This variable contains mobile no of new nominee 1, 2 , 3
            string NewNominee1Mobile = "";
            // The mobile, email, pincode, ID proof and DOB fields exist only for new nominees. The
            // existing-nominee table contributes just name, address, relation and percentage.
            string NewNominee2Mobile = "";
            string NewNominee3Mobile = "";

            //Aim: This variable contains Email id of new nominee 1, 2 , 3
            string NewNominee1Email = "";
            string NewNominee2Email = "";
            string NewNominee3Email = "";

            // The pincode is kept separately even though it also appears inside the composed
            // address string, because the template has its own pincode tags.
            string NewNominee1Pincode = "";
            string NewNominee2Pincode = "";
            string NewNominee3Pincode = "";

            string NewNominee1IdProof = "";
            string NewNominee2IdProof = "";
            string NewNominee3IdProof = "";

            // These hold dates already formatted as dd-MM-yyyy. The same strings later fill both
            // the regular DOB tags and the minor DOB tags.
            string NewNominee1DOB = "";
            string NewNominee2DOB = "";
            string NewNominee3DOB = "";

            // Guardian fields are read for every live nominee, minor or not. For an adult nominee
            // whose Gd columns are empty, they end up as blanks or a comma-only address.
            string NewNominee1GdDescr = "";
            string NewNominee1GdAddress = "";
            string NewNominee1GdPincode = "";
            string NewNominee1GdMobile = "";
            string NewNominee1GdEmail = "";
            string NewNominee1GdRelation = "";
            string NewNominee1GdIdProof = "";

            string NewNominee2GdDescr = "";
            string NewNominee2GdAddress = "";
            string NewNominee2GdPincode = "";
            string NewNominee2GdMobile = "";
            string NewNominee2GdEmail = "";
            string NewNominee2GdRelation = "";
            string NewNominee2GdIdProof = "";

            string NewNominee3GdDescr = "";
            string NewNominee3GdAddress = "";
            string NewNominee3GdPincode = "";
            string NewNominee3GdMobile = "";
            string NewNominee3GdEmail = "";
            string NewNominee3GdRelation = "";
            string NewNominee3GdIdProof = "";

            #endregion

            // The flag controls only whether data is loaded. The replacement block below runs in
            // both cases and writes the defaults when nothing was loaded.
            if (isChangesInNominee)
            {
                #region Get Existing Nominee Detail

                // Existing nominees are numbered by their position in the returned table, not by
                // any column value. k counts rows so that the first row fills slot 1.
                DataTable dtExistingNomineeDetails = getNomineesTable();
                int k = 0;

                foreach (DataRow objDr in dtExistingNomineeDetails.Rows)
                {
                    // k is incremented before the test, so the first row is 1. A fourth or later
                    // row increments k but matches no branch, leaving slots 1–3 as set.
                    k++;

                    if (k == 1)
                    {
                        // Aim: Get nominee 1 detail         
                        ExistingNominee1Name = Convert.ToString(objDr["Descr"]);              //nominee name
                        // The address joins seven columns with ", " even when some are empty;
                        // Convert.ToString turns DBNull into "". For example, Add1 "A1", empty
                        // Add2 and Add3, City "C", Pincode "400001", State "S", Country "N" gives
                        // "A1, , , C, 400001, S, N".
                        ExistingNominee1Address = Convert.ToString(objDr["Add1"]) + ", " + Convert.ToString(objDr["Add2"]) + ", " +
                                               Convert.ToString(objDr["Add3"]) + ", " + Convert.ToString(objDr["City"]) + ", " +
                                               Convert.ToString(objDr["Pincode"]) + ", " + Convert.ToString(objDr["State"]) + ", " +
                                               Convert.ToString(objDr["Country"]);                                           //nominee address
                        ExistingNominee1Relationship = Convert.ToString(objDr["Relation"]);                                   //nominee ralationship
                        // The percentage is copied as its string form with no rounding or "%"
                        // sign, so the template decides how it is shown.
                        ExistingNominee1Percentage = Convert.ToString(objDr["Percent"]);

                    }
                    else if (k == 2)
                    {
                        // Aim: Get nominee 2 detail
                        ExistingNominee2Name = Convert.ToString(objDr["Descr"]);              //nominee name
                        ExistingNominee2Address = Convert.ToString(objDr["Add1"]) + ", " + Convert.ToString(objDr["Add2"]) + ", " +
                                               Convert.ToString(objDr["Add3"]) + ", " + Convert.ToString(objDr["City"]) + ", " +
                                               Convert.ToString(objDr["Pincode"]) + ", " + Convert.ToString(objDr["State"]) + ", " +
                                               Convert.ToString(objDr["Country"]);                                           //nominee address
                        // Same extraction as slot 1, written into the slot 2 variables.
                        ExistingNominee2Relationship = Convert.ToString(objDr["Relation"]);                                   //nominee ralationship    
                        ExistingNominee2Percentage = Convert.ToString(objDr["Percent"]);

                    }
                    else if (k == 3)
                    {
                        // Aim: Get nominee 3 detail
                        ExistingNominee3Name = Convert.ToString(objDr["Descr"]);              //nominee name
                        ExistingNominee3Address = Convert.ToString(objDr["Add1"]) + ", " + Convert.ToString(objDr["Add2"]) + ", " +
                                               Convert.ToString(objDr["Add3"]) + ", " + Convert.ToString(objDr["City"]) + ", " +
                                               Convert.ToString(objDr["Pincode"]) + ", " + Convert.ToString(objDr["State"]) + ", " +
                                               Convert.ToString(objDr["Country"]);                                           //nominee address
                        // Same extraction as slot 1, written into the slot 3 variables.
                        ExistingNominee3Relationship = Convert.ToString(objDr["Relation"]);                                  //nominee ralationship    
                        ExistingNominee3Percentage = Convert.ToString(objDr["Percent"]);
                    }
                }

                #endregion

                //Aim: Fetch nominee 1, 2, 3 if new changes made
                #region  Get new Nominee_1, 2, 3 Detail if changes

                DataTable dtSessionNomineeDetails = (Session["dtNominees"] as DataTable);
                // Requires Session["dtNominees"] to hold a DataTable with a modStatus column;
                // otherwise the as cast yields null and Select throws. Rows marked 'Remove' are
                // skipped, so a removed nominee does not take a slot and the ones after it move
                // up.
                DataRow[] dtSessionNomineeLiveRows = dtSessionNomineeDetails.Select("modStatus <> 'Remove'");

                int j = 0;
                //Aim: Fetch new Nominees detail i.e (common) part of both major and minor
                foreach (DataRow objDr in dtSessionNomineeLiveRows)
                {
                    // j numbers only the live rows, so slot numbers in the document follow the
                    // filtered order, not the row positions in the session table.
                    j++;

                    if (j == 1)
                    {
                        // Aim: Get new nominee 1 detail         
                        NewNominee1Name = Convert.ToString(objDr["Descr"]);                                        //nominee name
                        NewNominee1Address = Convert.ToString(objDr["Add1"]) + ", " + Convert.ToString(objDr["Add2"]) + ", " +
                                               Convert.ToString(objDr["Add3"]) + ", " + Convert.ToString(objDr["City"]) + ", " +
                                               Convert.ToString(objDr["Pincode"]) + ", " + Convert.ToString(objDr["State"]) + ", " +
                                               Convert.ToString(objDr["Country"]);                                           //nominee address
                        NewNominee1Relationship = Convert.ToString(objDr["Relation"]);                    //nominee ralationship
                        NewNominee1Percentage = Convert.ToString(objDr["Percent"]);                       //Nominee Percentage
                        NewNominee1Mobile = Convert.ToString(objDr["Mobile"]);                            //mobile number
                        NewNominee1Email = Convert.ToString(objDr["Email"]);                              //email id
                        // This is the same Pincode column already embedded in NewNominee1Address;
                        // here it is stored on its own for the separate pincode tag.
                        NewNominee1Pincode = Convert.ToString(objDr["Pincode"]);                          //pincode

                        /**
                         @code Uses

                         * @step "1" Aim: Assigned the Parameter according to selection done by user  

                        **/

                        //step "1"
                        cmbNomIdType.SelectedValue = Convert.ToString(objDr["IdType"]);
                        // cmbNomIdType is used as a code-to-text lookup. Setting SelectedValue to
                        // the row's IdType code and reading SelectedItem.Text gives the display
                        // name, so the code must exist among the list items. The dropdown keeps
                        // the selection of the last row processed.
                        NewNominee1IdProof = cmbNomIdType.SelectedItem.Text;
                        // Convert.ToDateTime throws on DBNull or on an unparsable value, so every
                        // live nominee row must carry a DOB, even an adult one.
                        NewNominee1DOB = Convert.ToDateTime(objDr["DOB"]).ToString("dd-MM-yyyy");


                        //step "1.1"
                        NewNominee1GdDescr = Convert.ToString(objDr["GdDescr"]);
                        // The guardian address uses the same seven-part join on the Gd columns.
                        // For a nominee with all of them empty, the result is ", , , , , , " (six
                        // separators, no text).
                        NewNominee1GdAddress = Convert.ToString(objDr["GdAdd1"]) + ", " + Convert.ToString(objDr["GdAdd2"]) + ", " +
                                               Convert.ToString(objDr["GdAdd3"]) + ", " + Convert.ToString(objDr["GdCity"]) + ", " +
                                               Convert.ToString(objDr["GdPincode"]) + ", " + Convert.ToString(objDr["GdState"]) + ", " +
                                               Convert.ToString(objDr["GdCountry"]);
                        NewNominee1GdPincode = Convert.ToString(objDr["GdPincode"]);
                        NewNominee1GdMobile = Convert.ToString(objDr["GdMobile"]);
                        NewNominee1GdEmail = Convert.ToString(objDr["GdEmail"]);
                        // Guardian relation is stored as the raw column value; no lookup is
                        // applied, unlike the ID types.
                        NewNominee1GdRelation = Convert.ToString(objDr["GdRelation"]);

                        //step "1.2"
                        cmbNomMinorGuardianIdType.SelectedValue = Convert.ToString(objDr["GdIdType"]);
                        // The guardian ID type goes through its own dropdown,
                        // cmbNomMinorGuardianIdType, in the same way. The GdIdType code must
                        // therefore be present in that list even for an adult nominee.
                        NewNominee1GdIdProof = cmbNomMinorGuardianIdType.SelectedItem.Text;

                    }

                    else if (j == 2)
                    {
                        // Aim: Get new nominee 2 detail           
                        NewNominee2Name = Convert.ToString(objDr["Descr"]);                                        //nominee name
                        NewNominee2Address = Convert.ToString(objDr["Add1"]) + ", " + Convert.ToString(objDr["Add2"]) + ", " +
                                               Convert.ToString(objDr["Add3"]) + ", " + Convert.ToString(objDr["City"]) + ", " +
                                               Convert.ToString(objDr["Pincode"]) + ", " + Convert.ToString(objDr["State"]) + ", " +
                                               Convert.ToString(objDr["Country"]);                                           //nominee address
                        // Slot 2 mirrors slot 1 field for field. Both dropdowns are reused, so
                        // after this row their selections reflect nominee 2 until a third row
                        // overwrites them.
                        NewNominee2Relationship = Convert.ToString(objDr["Relation"]);                                        //nominee ralationship
                        NewNominee2Percentage = Convert.ToString(objDr["Percent"]);                                           //Nominee Percentage
                        NewNominee2Mobile = Convert.ToString(objDr["Mobile"]);
                        NewNominee2Email = Convert.ToString(objDr["Email"]);
                        NewNominee2Pincode = Convert.ToString(objDr["Pincode"]);

                        /**
                             @code Uses

                             * @step "2" Aim: Assigned the Parameter according to selection done by user  

                            **/

                        //step "2"
                        cmbNomIdType.SelectedValue = Convert.ToString(objDr["IdType"]);
                        // Reuses the same ID-type dropdown as slot 1; the earlier selection is
                        // overwritten, which is harmless because slot 1's text was already copied
                        // into a string.
                        NewNominee2IdProof = cmbNomIdType.SelectedItem.Text;
                        NewNominee2DOB = Convert.ToDateTime(objDr["DOB"]).ToString("dd-MM-yyyy");


                        //step "2.1"
                        NewNominee2GdDescr = Convert.ToString(objDr["GdDescr"]);
                        NewNominee2GdAddress = Convert.ToString(objDr["GdAdd1"]) + ", " + Convert.ToString(objDr["GdAdd2"]) + ", " +
                                               Convert.ToString(objDr["GdAdd3"]) + ", " + Convert.ToString(objDr["GdCity"]) + ", " +
                                               Convert.ToString(objDr["GdPincode"]) + ", " + Convert.ToString(objDr["GdState"]) + ", " +
                                               Convert.ToString(objDr["GdCountry"]);
                        NewNominee2GdPincode = Convert.ToString(objDr["GdPincode"]);
                        NewNominee2GdMobile = Convert.ToString(objDr["GdMobile"]);
                        NewNominee2GdEmail = Convert.ToString(objDr["GdEmail"]);
                        NewNominee2GdRelation = Convert.ToString(objDr["GdRelation"]);

                        //step "2.2"
                        cmbNomMinorGuardianIdType.SelectedValue = Convert.ToString(objDr["GdIdType"]);
                        // The guardian ID-type lookup for slot 2 has the same precondition that
                        // GdIdType exists among the dropdown items.
                        NewNominee2GdIdProof = cmbNomMinorGuardianIdType.SelectedItem.Text;

                    }

                    else if (j == 3)
                    {
                        // Aim: Get new nominee 3 detail 
                        NewNominee3Name = Convert.ToString(objDr["Descr"]);                                        //nominee name
                        NewNominee3Address = Convert.ToString(objDr["Add1"]) + ", " + Convert.ToString(objDr["Add2"]) + ", " +
                                               Convert.ToString(objDr["Add3"]) + ", " + Convert.ToString(objDr["City"]) + ", " +
                                               Convert.ToString(objDr["Pincode"]) + ", " + Convert.ToString(objDr["State"]) + ", " +
                                               Convert.ToString(objDr["Country"]);                                           //nominee address
                        // Slot 3 is the last one read. Any further live rows increment j without
                        // matching a branch.
                        NewNominee3Relationship = Convert.ToString(objDr["Relation"]);                                        //nominee ralationship
                        NewNominee3Percentage = Convert.ToString(objDr["Percent"]);                                           //Nominee Percentage
                        NewNominee3Mobile = Convert.ToString(objDr["Mobile"]);
                        NewNominee3Email = Convert.ToString(objDr["Email"]);
                        NewNominee3Pincode = Convert.ToString(objDr["Pincode"]);
                      


                        /**
                             @code Uses

                             * @step "3" Aim: Assigned the Parameter according to selection done by user  

                            **/

                        //step "3"
                        cmbNomIdType.SelectedValue = Convert.ToString(objDr["IdType"]);
                        // After this line, cmbNomIdType stays on nominee 3's ID type. If the page
                        // is rendered afterwards, the dropdown shows that value.
                        NewNominee3IdProof = cmbNomIdType.SelectedItem.Text;
                        NewNominee3DOB = Convert.ToDateTime(objDr["DOB"]).ToString("dd-MM-yyyy");

                        //step "3.1"
                        NewNominee3GdDescr = Convert.ToString(objDr["GdDescr"]);
                        NewNominee3GdAddress = Convert.ToString(objDr["GdAdd1"]) + ", " + Convert.ToString(objDr["GdAdd2"]) + ", " +
                                               Convert.ToString(objDr["GdAdd3"]) + ", " + Convert.ToString(objDr["GdCity"]) + ", " +
                                               Convert.ToString(objDr["GdPincode"]) + ", " + Convert.ToString(objDr["GdState"]) + ", " +
                                               Convert.ToString(objDr["GdCountry"]);
                        NewNominee3GdPincode = Convert.ToString(objDr["GdPincode"]);
                        NewNominee3GdMobile = Convert.ToString(objDr["GdMobile"]);
                        NewNominee3GdEmail = Convert.ToString(objDr["GdEmail"]);
                        NewNominee3GdRelation = Convert.ToString(objDr["GdRelation"]);

                        //step "3.2"
                        cmbNomMinorGuardianIdType.SelectedValue = Convert.ToString(objDr["GdIdType"]);
                        // Likewise, the guardian dropdown is left at nominee 3's guardian ID type.
                        NewNominee3GdIdProof = cmbNomMinorGuardianIdType.SelectedItem.Text;
                    }
                }
            }

            #endregion

            #region Replace Tags with Values

            // Aim: Find and Replace name with value
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NominationUCC##", isChangesInNominee ? ssApp.oApp.SessionVars.UserName : string.Empty);
            // The UCC tag above and the client-name tag here take the logged-in user's session
            // values only when the nominee section applies; otherwise they become empty.
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NominationClientName##", isChangesInNominee ? ssApp.oApp.SessionVars.UserFullName : string.Empty);
            // A null or empty BenAcNum is normalised to "", so the tag is cleared rather than
            // filled with a null.
            var nomineeDPClientId = string.IsNullOrEmpty(ssApp.oApp.SessionVars.BenAcNum) ? "" : ssApp.oApp.SessionVars.BenAcNum;
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NominationDPClientId##", isChangesInNominee ? nomineeDPClientId : string.Empty);

            //Aim: Utilised ExistingNominee Variables with new Nominee Variables by find and Replace name with value
            #region Replacer New Nominee with Existing Nominee value(i.e values updation)..
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingNominee1Name##", ExistingNominee1Name);
            // With the flag false, the slot 1 existing tags receive "NA" and slots 2 and 3 receive
            // blanks, because the defaults above were never overwritten.
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingNominee1Address##", ExistingNominee1Address);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingNominee1Relationship##", ExistingNominee1Relationship);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingNominee1Percentage##", ExistingNominee1Percentage);

            MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingNominee2Name##", ExistingNominee2Name);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingNominee2Address##", ExistingNominee2Address);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingNominee2Relationship##", ExistingNominee2Relationship);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingNominee2Percentage##", ExistingNominee2Percentage);

            MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingNominee3Name##", ExistingNominee3Name);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingNominee3Address##", ExistingNominee3Address);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingNominee3Relationship##", ExistingNominee3Relationship);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingNominee3Percentage##", ExistingNominee3Percentage);
            #endregion

            //Aim: Update primary variables of nominee 1, 2, 3
            #region Replacer Primary Nominee with Existing Nominee value(i.e values updation)..

            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee1Name##", NewNominee1Name);
            // New-nominee tags receive either the values read from the live session rows or "" for
            // any slot with no live row.
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee1Address##", NewNominee1Address);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee1Relationship##", NewNominee1Relationship);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee1Percentage##", NewNominee1Percentage);

            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee2Name##", NewNominee2Name);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee2Address##", NewNominee2Address);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee2Relationship##", NewNominee2Relationship);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee2Percentage##", NewNominee2Percentage);

            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee3Name##", NewNominee3Name);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee3Address##", NewNominee3Address);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee3Relationship##", NewNominee3Relationship);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee3Percentage##", NewNominee3Percentage);

            //Mobile number of nominee
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee1Mobile##", NewNominee1Mobile);
            // Nominee mobile numbers are written exactly as stored; no formatting or masking is
            // applied.
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee2Mobile##", NewNominee2Mobile);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee3Mobile##", NewNominee3Mobile);

            //Email of nominee
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee1Email##", NewNominee1Email);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee2Email##", NewNominee2Email);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee3Email##", NewNominee3Email);

            //pincode
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee1Pincode##", NewNominee1Pincode);
            // These pincode tags duplicate the pincode already present inside each address tag.
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee2Pincode##", NewNominee2Pincode);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee3Pincode##", NewNominee3Pincode);          


            //ID Proof ( PAN, Passport)
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee1IdProof##", NewNominee1IdProof);
            // ID-proof tags receive the display text from the dropdown lookup, not the stored
            // code.
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee2IdProof##", NewNominee2IdProof);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee3IdProof##", NewNominee3IdProof);

            //Nominee dob
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee1DOB##", NewNominee1DOB);
            // DOB tags receive the dd-MM-yyyy string, or "" when that slot had no live nominee.
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee2DOB##", NewNominee2DOB);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee3DOB##", NewNominee3DOB);

            //Nominee minor dob (dd-MM-yyyy)
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNomineeMinor1DOB##", NewNominee1DOB);
            // The minor DOB tags reuse the same DOB strings, so a template may place a nominee's
            // birth date under either tag name. Both are filled for adult nominees too.
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNomineeMinor2DOB##", NewNominee2DOB);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNomineeMinor3DOB##", NewNominee3DOB);

            #endregion

            #region Replacer Nominee Guardian with Existing Nominee's Guardian value(i.e values updation)..

            // guardian name
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee1GdDescr##", NewNominee1GdDescr);
            // Guardian tags are filled whenever the slot has a live nominee, whether or not the
            // template shows them for adults.
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee2GdDescr##", NewNominee2GdDescr);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee3GdDescr##", NewNominee3GdDescr);

            //guadian address
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee1GdAddress##", NewNominee1GdAddress);
            // For a nominee without guardian data, this is the comma-only string built above, not
            // an empty string.
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee2GdAddress##", NewNominee2GdAddress);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee3GdAddress##", NewNominee3GdAddress);

            // guardian pincode
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee1GdPincode##", NewNominee1GdPincode);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee2GdPincode##", NewNominee2GdPincode);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee3GdPincode##", NewNominee3GdPincode);

            // guardian mobile
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee1GdMobile##", NewNominee1GdMobile);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee2GdMobile##", NewNominee2GdMobile);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee3GdMobile##", NewNominee3GdMobile);

            //guardian Email
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee1GdEmail##", NewNominee1GdEmail);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee2GdEmail##", NewNominee2GdEmail);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee3GdEmail##", NewNominee3GdEmail);

            //guardian relation
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee1GdRelation##", NewNominee1GdRelation);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee2GdRelation##", NewNominee2GdRelation);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee3GdRelation##", NewNominee3GdRelation);

            //Guardian Id proof type
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee1GdIdProof##", NewNominee1GdIdProof);
            // These receive the text looked up through cmbNomMinorGuardianIdType.
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee2GdIdProof##", NewNominee2GdIdProof);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee3GdIdProof##", NewNominee3GdIdProof);

            #endregion

            // The nomination date is filled with the caller's cDate only when nominee changes
            // apply; otherwise the tag is cleared.
            if (isChangesInNominee) MSoffice.WordAppServices.FindAndReplace(newDocument, "##NominationDate##", cDate); else MSoffice.WordAppServices.FindAndReplace(newDocument, "##NominationDate##", string.Empty);

            #endregion
        }


        /// <summary>
        /// Fills the four opt-out tags from the session's user name, full name and BenAcNum plus
        /// cDate when isOptoutNomination is true. Otherwise it writes "NA" into all four. Unlike
        /// the nominee section, which clears unused tags to "", this section marks them "NA".
        /// </summary>
        private void replaceOptoutNominationVariables(Microsoft.Office.Interop.Word.Document newDocument, string cDate,
                                                  bool isOptoutNomination)
        {
            if (isOptoutNomination)
            {
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##OptoutNominationUCC##", ssApp.oApp.SessionVars.UserName);
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##OptoutNominationName##", ssApp.oApp.SessionVars.UserFullName);
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##OptOutNominationDate##", cDate);
                // A null or empty BenAcNum becomes "", so the DP client ID tag is blank rather
                // than "NA" even on the opt-out branch.
                var nomDPClientId = string.IsNullOrEmpty(ssApp.oApp.SessionVars.BenAcNum) ? "" : ssApp.oApp.SessionVars.BenAcNum;
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##OptoutNominationDPClientId##", nomDPClientId);
            }
            else
            {
                // The same four tags are replaced here as on the true branch, so no opt-out
                // placeholder remains in either case.
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##OptoutNominationUCC##", "NA");
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##OptoutNominationName##", "NA");
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##OptOutNominationDate##", "NA");
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##OptoutNominationDPClientId##", "NA");
            }


        }

        /// <summary>
        /// Loads the authorized representative saved for requestId and fills the "##AuthRep...##"
        /// tags from the first matching row. It also stores the photo, signature, PAN and Aadhaar
        /// file names and contents in Session. When no row is found, it blanks the same 14 tags and
        /// leaves Session unchanged.
        /// </summary>
        private void replaceAddAuthorizedRepresentativeVariables(Microsoft.Office.Interop.Word.Document newDocument, string requestId, bool isAddAuthorizedRepresentative)
        {
            #region Get Authorized Representative

            // The query is built through garvaNor.ssDataFilter: the table name is set first and a
            // raw WHERE fragment is added before getDataTable runs it.
            garvaNor.ssDataFilter df = new garvaNor.ssDataFilter();
            df.TableName = "REKYCMOD_AUTHREP";
            // requestId is embedded as a quoted literal, with single quotes doubled and null
            // treated as "". For example, a requestId of ab'c becomes requestId='ab''c'.
            df.AddWhere("requestId='" + (requestId ?? string.Empty).Replace("'", "''") + "'");
            garvaNor.ssDataTable dtAuthorizedRepresentative = df.getDataTable(true);

            #endregion

            // Only Rows[0] is used; if several rows share the requestId, the rest are ignored.
            if (dtAuthorizedRepresentative.Rows.Count > 0)
            {

                // Text columns go through Convert.ToString, so DBNull values become "" in the
                // document.
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepNAME##", Convert.ToString(dtAuthorizedRepresentative.Rows[0]["NAME"]));
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepRelation##", Convert.ToString(dtAuthorizedRepresentative.Rows[0]["Relation"]));
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepMobile##", Convert.ToString(dtAuthorizedRepresentative.Rows[0]["Mobile"]));
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepEmail##", Convert.ToString(dtAuthorizedRepresentative.Rows[0]["Email"]));
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepKYCNO##", Convert.ToString(dtAuthorizedRepresentative.Rows[0]["KYCNO"]));
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepFatherSpouseName##", Convert.ToString(dtAuthorizedRepresentative.Rows[0]["FatherSpouseName"]));
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepMotherName##", Convert.ToString(dtAuthorizedRepresentative.Rows[0]["MotherName"]));


                // Convert.ToDateTime throws on DBNull, so a found row must have a DOB. It is
                // written as dd-MM-yyyy to match the nominee dates.
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepDOB##", Convert.ToDateTime(dtAuthorizedRepresentative.Rows[0]["DOB"]).ToString("dd-MM-yyyy"));

                //Aim: Gender 
                cmbAuthorizedRepresentativeGender.SelectedValue = Convert.ToString(dtAuthorizedRepresentative.Rows[0]["Gender"]);
                // The stored gender code is turned into display text through
                // cmbAuthorizedRepresentativeGender, which keeps that selection afterwards. The
                // code must be one of the dropdown's item values.
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepGender##", cmbAuthorizedRepresentativeGender.SelectedItem.Text);




                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepNationality##", Convert.ToString(dtAuthorizedRepresentative.Rows[0]["Nationality"]));
                // The address is a single stored column here, unlike nominee addresses, which are
                // joined from seven parts.
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepAddress##", Convert.ToString(dtAuthorizedRepresentative.Rows[0]["Address"]));
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepPAN##", Convert.ToString(dtAuthorizedRepresentative.Rows[0]["PAN"]));
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepAADHAAR##", Convert.ToString(dtAuthorizedRepresentative.Rows[0]["AADHAAR"]));
                // Takes the last four characters of the stored AADHAAR value, or the whole value
                // if it has four characters or fewer. For example, "123456789012" (length 12)
                // gives Substring(8) = "9012", and "12" stays "12". An empty value yields "".
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepAADHAARLast4digits##", 4 >= Convert.ToString(dtAuthorizedRepresentative.Rows[0]["AADHAAR"]).Length ? Convert.ToString(dtAuthorizedRepresentative.Rows[0]["AADHAAR"]) : Convert.ToString(dtAuthorizedRepresentative.Rows[0]["AADHAAR"]).Substring(Convert.ToString(dtAuthorizedRepresentative.Rows[0]["AADHAAR"]).Length - 4));


                // Each file is stored as a pair of Session entries: the name as a string and the
                // content as bytes from getBytesFromEncodingDefault. These entries are written
                // only when a row exists.
                Session.Add("AuthRepPhotoFileName", Convert.ToString(dtAuthorizedRepresentative.Rows[0]["PhotoFileName"]));
                Session.Add("AuthRepPhotoFileContent", getBytesFromEncodingDefault(Convert.ToString(dtAuthorizedRepresentative.Rows[0]["PhotoFileContent"])));

                Session.Add("AuthRepSignatureFileName", Convert.ToString(dtAuthorizedRepresentative.Rows[0]["SignatureFileName"]));
                // The signature file pair follows the same pattern as the photo, under its own
                // AuthRepSignature keys.
                Session.Add("AuthRepSignatureFileContent", getBytesFromEncodingDefault(Convert.ToString(dtAuthorizedRepresentative.Rows[0]["SignatureFileContent"])));

                Session.Add("AuthRepPANFileName", Convert.ToString(dtAuthorizedRepresentative.Rows[0]["PANFileName"]));
                Session.Add("AuthRepPANFileContent", getBytesFromEncodingDefault(Convert.ToString(dtAuthorizedRepresentative.Rows[0]["PANFileContent"])));

                Session.Add("AuthRepAadhaarFileName", Convert.ToString(dtAuthorizedRepresentative.Rows[0]["AadhaarFileName"]));
                // The Aadhaar file pair is the last one. Code reading these keys must cope with
                // them being missing, because the empty-result branch below does not set them.
                Session.Add("AuthRepAadhaarFileContent", getBytesFromEncodingDefault(Convert.ToString(dtAuthorizedRepresentative.Rows[0]["AadhaarFileContent"])));

            }
            else
            {
                // The no-row branch clears exactly the same 14 tags as the found branch, so the
                // representative section is always blank rather than showing placeholders. Any
                // AuthRep Session entries from an earlier call stay as they were.
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepNAME##", "");
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepRelation##", "");
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepMobile##", "");
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepEmail##", "");
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepKYCNO##", "");
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepFatherSpouseName##", "");
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepMotherName##", "");


                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepDOB##", "");

                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepGender##", "");

                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepNationality##", "");
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepAddress##", "");
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepPAN##", "");
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepAADHAAR##", "");
                // The last-four-digits tag is cleared too, as it is a separate placeholder from
                // the full AADHAAR tag.
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepAADHAARLast4digits##", "");
            }



        }
    }


}
