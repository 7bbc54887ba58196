/*
 * Turns a Word document holding ##Token## placeholders into a filled request by calling
 * MSoffice.WordAppServices.FindAndReplace once per token, with three independent methods for
 * nominee changes, nomination opt-out and the authorised representative. Every branch of each
 * method writes every token it owns, so a section not in use is blanked or set to "NA" instead of
 * showing raw placeholders. Input comes from getNomineesTable, Session["dtNominees"],
 * ssApp.oApp.SessionVars and the REKYCMOD_AUTHREP table keyed by request id. Dropdowns on the page
 * serve as code-to-text lookups, so calling these methods changes their selected items as a side
 * effect.
 */
using System;
using System.Data;
using garvaNor;
using TalmeDex;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Linq;
using Connect_DotNet.CamsKYCService;
using System.Security.Cryptography;
using Newtonsoft.Json;
using System.Linq.Expressions;
using Microsoft.Office.Interop.Word;
using Word = Microsoft.Office.Interop.Word;
using System.Web;

namespace Connect_DotNet.ReKYC
{
    public partial class accountModification : commonPageClass
    {

        /// <summary>
        /// Writes up to three existing and three new nominees, plus guardian details for each new
        /// one, into the document. Values start as defaults and are overwritten only when
        /// isChangesInNominee is true. With the flag off, existing slot 1 reads "NA", every other
        /// nominee token becomes empty, and the UCC, client name, DP id and date tokens are blanked
        /// too. Rows beyond the third in either source are read by the loops but land in no slot.
        /// </summary>
        private void replaceNomineeVariables(Document newDocument, string cDate, bool isChangesInNominee)
        {
            // Slot 1 of the existing nominees defaults to "NA" while slots 2 and 3 default to
            // empty. A client with no nominee on record therefore shows one "NA" line rather than
            // three blank ones, and the same happens whenever isChangesInNominee is false.
            string ExNomineeName1 = "NA";
            string ExNomineeAddress1 = "NA";
            string ExNomineeRelationship1 = "NA";
            string ExNomineePercentage1 = "NA";

            string ExNomineeName2 = "";
            string ExNomineeAddress2 = "";
            string ExNomineeRelationship2 = "";
            string ExNomineePercentage2 = "";

            string ExNomineeName3 = "";
            string ExNomineeAddress3 = "";
            string ExNomineeRelationship3 = "";
            string ExNomineePercentage3 = "";

            // New-nominee values for slots 1 to 3; each stays empty unless a matching non-removed
            // row exists in Session["dtNominees"].
            string NnomineeName1 = "";
            string NnomineeAddress1 = "";
            string NnomineeRelationship1 = "";
            string NnomineePercentage1 = "";
            string NnomineeMobile1 = "";
            string NnomineeEmail1 = "";
            string NnomineePincode1 = "";
            string NnomineeIdProof1 = "";
            string NnomineeDOB1 = "";


            string NnomineeName2 = "";
            string NnomineeAddress2 = "";
            string NnomineeRelationship2 = "";
            string NnomineePercentage2 = "";
            string NnomineeMobile2 = "";
            string NnomineeEmail2 = "";
            string NnomineePincode2 = "";
            string NnomineeIdProof2 = "";
            string NnomineeDOB2 = "";


            string NnomineeName3 = "";
            string NnomineeAddress3 = "";
            string NnomineeRelationship3 = "";
            string NnomineePercentage3 = "";
            string NnomineeMobile3 = "";
            string NnomineeEmail3 = "";
            string NnomineePincode3 = "";
            string NnomineeIdProof3 = "";
            string NnomineeDOB3 = "";

            // Guardian fields for each new-nominee slot are copied from the Gd* columns of the
            // same row, so they are filled whenever that row is, whether or not a guardian
            // applies. A row with empty Gd* values yields empty text, except the address, which
            // keeps its comma separators.
            string NnomineeGdDescr1 = "";
            string NnomineeGdAddress1 = "";
            string NnomineeGdPincode1 = "";
            string NnomineeGdMobile1 = "";
            string NnomineeGdEmail1 = "";
            string NnomineeGdRelation1 = "";
            string NnomineeGdIdType1 = "";

            string NnomineeGdDescr2 = "";
            string NnomineeGdAddress2 = "";
            string NnomineeGdPincode2 = "";
            string NnomineeGdMobile2 = "";
            string NnomineeGdEmail2 = "";
            string NnomineeGdRelation2 = "";
            string NnomineeGdIdType2 = "";

            string NnomineeGdDescr3 = "";
            string NnomineeGdAddress3 = "";
            string NnomineeGdPincode3 = "";
            string NnomineeGdMobile3 = "";
            string NnomineeGdEmail3 = "";
            string NnomineeGdRelation3 = "";
            string NnomineeGdIdType3 = "";

            if (isChangesInNominee)
            {
                // Only the row order and the Descr, Add1 to Country, Relation and Percent columns
                // of this table are used here.
                DataTable dtNominees = getNomineesTable();
                // The counter picks the slot: the first row read goes to slot 1, the second to
                // slot 2 and the third to slot 3, in the table's row order.
                int exRowCount = 0;
                foreach (DataRow oRow in dtNominees.Rows)
                {
                    exRowCount++;
                    if (exRowCount == 1)
                    {
                        ExNomineeName1 = Convert.ToString(oRow["Descr"]);
                        // The address joins seven parts with ", " in the order Add1, Add2, Add3,
                        // City, Pincode, State, Country. Convert.ToString turns a DBNull part into
                        // "", so a row with only Add1 "12 Main St" and City "Town" gives "12 Main
                        // St, , , Town, , , ".
                        ExNomineeAddress1 = Convert.ToString(oRow["Add1"]) + ", " + Convert.ToString(oRow["Add2"]) + ", " + Convert.ToString(oRow["Add3"]) + ", " + Convert.ToString(oRow["City"]) + ", " + Convert.ToString(oRow["Pincode"]) + ", " + Convert.ToString(oRow["State"]) + ", " + Convert.ToString(oRow["Country"]);
                        ExNomineeRelationship1 = Convert.ToString(oRow["Relation"]);
                        ExNomineePercentage1 = Convert.ToString(oRow["Percent"]);
                    }
                    else if (exRowCount == 2)
                    {
                        ExNomineeName2 = Convert.ToString(oRow["Descr"]);
                        ExNomineeAddress2 = Convert.ToString(oRow["Add1"]) + ", " + Convert.ToString(oRow["Add2"]) + ", " + Convert.ToString(oRow["Add3"]) + ", " + Convert.ToString(oRow["City"]) + ", " + Convert.ToString(oRow["Pincode"]) + ", " + Convert.ToString(oRow["State"]) + ", " + Convert.ToString(oRow["Country"]);
                        ExNomineeRelationship2 = Convert.ToString(oRow["Relation"]);
                        ExNomineePercentage2 = Convert.ToString(oRow["Percent"]);
                    }
                    else if (exRowCount == 3)
                    {
                        ExNomineeName3 = Convert.ToString(oRow["Descr"]);
                        ExNomineeAddress3 = Convert.ToString(oRow["Add1"]) + ", " + Convert.ToString(oRow["Add2"]) + ", " + Convert.ToString(oRow["Add3"]) + ", " + Convert.ToString(oRow["City"]) + ", " + Convert.ToString(oRow["Pincode"]) + ", " + Convert.ToString(oRow["State"]) + ", " + Convert.ToString(oRow["Country"]);
                        ExNomineeRelationship3 = Convert.ToString(oRow["Relation"]);
                        ExNomineePercentage3 = Convert.ToString(oRow["Percent"]);
                    }
                }

                // When isChangesInNominee is true, Session["dtNominees"] must already hold a
                // DataTable with a modStatus column. A missing entry casts to null here, and the
                // Select call then throws.
                DataTable nomdtTable = (DataTable)Session["dtNominees"];
                // Rows marked 'Remove' are dropped before slots are assigned, so the remaining
                // rows move up. If the first of three rows is removed, the second fills slot 1,
                // the third fills slot 2, and slot 3 stays empty.
                DataRow[] result = nomdtTable.Select("modStatus <> 'Remove'");
                int nwRowCount = 0;
                foreach (DataRow nomocrow in result)
                {
                    nwRowCount++;
                    if (nwRowCount == 1)
                    {
                        NnomineeName1 = Convert.ToString(nomocrow["Descr"]);
                        NnomineeAddress1 = Convert.ToString(nomocrow["Add1"]) + ", " + Convert.ToString(nomocrow["Add2"]) + ", " + Convert.ToString(nomocrow["Add3"]) + ", " + Convert.ToString(nomocrow["City"]) + ", " + Convert.ToString(nomocrow["Pincode"]) + ", " + Convert.ToString(nomocrow["State"]) + ", " + Convert.ToString(nomocrow["Country"]);
                        NnomineeRelationship1 = Convert.ToString(nomocrow["Relation"]);
                        NnomineePercentage1 = Convert.ToString(nomocrow["Percent"]);
                        NnomineeMobile1 = Convert.ToString(nomocrow["Mobile"]);
                        NnomineeEmail1 = Convert.ToString(nomocrow["Email"]);
                        // The pincode appears both inside the joined address and in its own token.
                        NnomineePincode1 = Convert.ToString(nomocrow["Pincode"]);
                        // cmbNomIdType serves as a lookup from the stored IdType code to its
                        // display text. The code must match one of the control's item values,
                        // because a ListControl throws when SelectedValue is set to a value absent
                        // from a populated list. After the loop, the control keeps the last
                        // nominee's selection.
                        cmbNomIdType.SelectedValue = Convert.ToString(nomocrow["IdType"]);
                        NnomineeIdProof1 = cmbNomIdType.SelectedItem.Text;
                        // The DOB is formatted day-month-year, so 5 March 2010 becomes
                        // "05-03-2010". Convert.ToDateTime throws on a DBNull DOB, so every kept
                        // row needs a date.
                        NnomineeDOB1 = Convert.ToDateTime(nomocrow["DOB"]).ToString("dd-MM-yyyy");

                        NnomineeGdDescr1 = Convert.ToString(nomocrow["GdDescr"]);
                        NnomineeGdAddress1 = Convert.ToString(nomocrow["GdAdd1"]) + ", " + Convert.ToString(nomocrow["GdAdd2"]) + ", " + Convert.ToString(nomocrow["GdAdd3"]) + ", " + Convert.ToString(nomocrow["GdCity"]) + ", " + Convert.ToString(nomocrow["GdPincode"]) + ", " + Convert.ToString(nomocrow["GdState"]) + ", " + Convert.ToString(nomocrow["GdCountry"]);
                        NnomineeGdPincode1 = Convert.ToString(nomocrow["GdPincode"]);
                        NnomineeGdMobile1 = Convert.ToString(nomocrow["GdMobile"]);
                        NnomineeGdEmail1 = Convert.ToString(nomocrow["GdEmail"]);
                        NnomineeGdRelation1 = Convert.ToString(nomocrow["GdRelation"]);
                        // The guardian ID type uses the same lookup through
                        // cmbNomMinorGuardianIdType. GdIdType must hold a value present in that
                        // list, including on rows that have no guardian details.
                        cmbNomMinorGuardianIdType.SelectedValue = Convert.ToString(nomocrow["GdIdType"]);
                        NnomineeGdIdType1 = cmbNomMinorGuardianIdType.SelectedItem.Text;
                    }
                    else if (nwRowCount == 2)
                    {
                        // Slots 2 and 3 repeat slot 1's mapping column for column.
                        NnomineeName2 = Convert.ToString(nomocrow["Descr"]);
                        NnomineeAddress2 = Convert.ToString(nomocrow["Add1"]) + ", " + Convert.ToString(nomocrow["Add2"]) + ", " + Convert.ToString(nomocrow["Add3"]) + ", " + Convert.ToString(nomocrow["City"]) + ", " + Convert.ToString(nomocrow["Pincode"]) + ", " + Convert.ToString(nomocrow["State"]) + ", " + Convert.ToString(nomocrow["Country"]);
                        NnomineeRelationship2 = Convert.ToString(nomocrow["Relation"]);
                        NnomineePercentage2 = Convert.ToString(nomocrow["Percent"]);
                        NnomineeMobile2 = Convert.ToString(nomocrow["Mobile"]);
                        NnomineeEmail2 = Convert.ToString(nomocrow["Email"]);
                        NnomineePincode2 = Convert.ToString(nomocrow["Pincode"]);
                        cmbNomIdType.SelectedValue = Convert.ToString(nomocrow["IdType"]);
                        NnomineeIdProof2 = cmbNomIdType.SelectedItem.Text;
                        NnomineeDOB2 = Convert.ToDateTime(nomocrow["DOB"]).ToString("dd-MM-yyyy");

                        NnomineeGdDescr2 = Convert.ToString(nomocrow["GdDescr"]);
                        NnomineeGdAddress2 = Convert.ToString(nomocrow["GdAdd1"]) + ", " + Convert.ToString(nomocrow["GdAdd2"]) + ", " + Convert.ToString(nomocrow["GdAdd3"]) + ", " + Convert.ToString(nomocrow["GdCity"]) + ", " + Convert.ToString(nomocrow["GdPincode"]) + ", " + Convert.ToString(nomocrow["GdState"]) + ", " + Convert.ToString(nomocrow["GdCountry"]);
                        NnomineeGdPincode2 = Convert.ToString(nomocrow["GdPincode"]);
                        NnomineeGdMobile2 = Convert.ToString(nomocrow["GdMobile"]);
                        NnomineeGdEmail2 = Convert.ToString(nomocrow["GdEmail"]);
                        NnomineeGdRelation2 = Convert.ToString(nomocrow["GdRelation"]);
                        cmbNomMinorGuardianIdType.SelectedValue = Convert.ToString(nomocrow["GdIdType"]);
                        NnomineeGdIdType2 = cmbNomMinorGuardianIdType.SelectedItem.Text;
                    }
                    else if (nwRowCount == 3)
                    {
                        NnomineeName3 = Convert.ToString(nomocrow["Descr"]);
                        NnomineeAddress3 = Convert.ToString(nomocrow["Add1"]) + ", " + Convert.ToString(nomocrow["Add2"]) + ", " + Convert.ToString(nomocrow["Add3"]) + ", " + Convert.ToString(nomocrow["City"]) + ", " + Convert.ToString(nomocrow["Pincode"]) + ", " + Convert.ToString(nomocrow["State"]) + ", " + Convert.ToString(nomocrow["Country"]);
                        NnomineeRelationship3 = Convert.ToString(nomocrow["Relation"]);
                        NnomineePercentage3 = Convert.ToString(nomocrow["Percent"]);
                        NnomineeMobile3 = Convert.ToString(nomocrow["Mobile"]);
                        NnomineeEmail3 = Convert.ToString(nomocrow["Email"]);
                        NnomineePincode3 = Convert.ToString(nomocrow["Pincode"]);
                        cmbNomIdType.SelectedValue = Convert.ToString(nomocrow["IdType"]);
                        NnomineeIdProof3 = cmbNomIdType.SelectedItem.Text;
                        NnomineeDOB3 = Convert.ToDateTime(nomocrow["DOB"]).ToString("dd-MM-yyyy");

                        NnomineeGdDescr3 = Convert.ToString(nomocrow["GdDescr"]);
                        NnomineeGdAddress3 = Convert.ToString(nomocrow["GdAdd1"]) + ", " + Convert.ToString(nomocrow["GdAdd2"]) + ", " + Convert.ToString(nomocrow["GdAdd3"]) + ", " + Convert.ToString(nomocrow["GdCity"]) + ", " + Convert.ToString(nomocrow["GdPincode"]) + ", " + Convert.ToString(nomocrow["GdState"]) + ", " + Convert.ToString(nomocrow["GdCountry"]);
                        NnomineeGdPincode3 = Convert.ToString(nomocrow["GdPincode"]);
                        NnomineeGdMobile3 = Convert.ToString(nomocrow["GdMobile"]);
                        NnomineeGdEmail3 = Convert.ToString(nomocrow["GdEmail"]);
                        NnomineeGdRelation3 = Convert.ToString(nomocrow["GdRelation"]);
                        cmbNomMinorGuardianIdType.SelectedValue = Convert.ToString(nomocrow["GdIdType"]);
                        NnomineeGdIdType3 = cmbNomMinorGuardianIdType.SelectedItem.Text;
                    }
                }
            }

            // The identity tokens at the top of the nominee section take the logged-in client's
            // values from ssApp.oApp.SessionVars only when nominees change; otherwise they are
            // blanked, so the section prints empty.
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NominationUCC##", isChangesInNominee ? ssApp.oApp.SessionVars.UserName : string.Empty);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NominationClientName##", isChangesInNominee ? ssApp.oApp.SessionVars.UserFullName : string.Empty);

            // A null BenAcNum is normalised to "", so the token is always replaced by a string.
            string DPClientId = ((string.IsNullOrEmpty(ssApp.oApp.SessionVars.BenAcNum)) ? "" : ssApp.oApp.SessionVars.BenAcNum);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NominationDPClientId##", isChangesInNominee ? DPClientId : string.Empty);

            // Every token is replaced even when its value is empty. This clears unused slots
            // instead of leaving ##...## text in the output.
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingNominee1Name##", ExNomineeName1);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingNominee1Address##", ExNomineeAddress1);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingNominee1Relationship##", ExNomineeRelationship1);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingNominee1Percentage##", ExNomineePercentage1);

            MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingNominee2Name##", ExNomineeName2);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingNominee2Address##", ExNomineeAddress2);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingNominee2Relationship##", ExNomineeRelationship2);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingNominee2Percentage##", ExNomineePercentage2);

            MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingNominee3Name##", ExNomineeName3);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingNominee3Address##", ExNomineeAddress3);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingNominee3Relationship##", ExNomineeRelationship3);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingNominee3Percentage##", ExNomineePercentage3);

            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee1Name##", NnomineeName1);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee1Address##", NnomineeAddress1);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee1Relationship##", NnomineeRelationship1);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee1Percentage##", NnomineePercentage1);

            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee2Name##", NnomineeName2);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee2Address##", NnomineeAddress2);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee2Relationship##", NnomineeRelationship2);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee2Percentage##", NnomineePercentage2);

            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee3Name##", NnomineeName3);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee3Address##", NnomineeAddress3);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee3Relationship##", NnomineeRelationship3);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee3Percentage##", NnomineePercentage3);

            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee1Mobile##", NnomineeMobile1);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee2Mobile##", NnomineeMobile2);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee3Mobile##", NnomineeMobile3);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee1Email##", NnomineeEmail1);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee2Email##", NnomineeEmail2);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee3Email##", NnomineeEmail3);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee1Pincode##", NnomineePincode1);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee2Pincode##", NnomineePincode2);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee3Pincode##", NnomineePincode3);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee1IdProof##", NnomineeIdProof1);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee2IdProof##", NnomineeIdProof2);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee3IdProof##", NnomineeIdProof3);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee1DOB##", NnomineeDOB1);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee2DOB##", NnomineeDOB2);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee3DOB##", NnomineeDOB3);
            // The same formatted date fills both the NewNominee and NewNomineeMinor DOB tokens, so
            // whichever of the two the template holds receives the same value.
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNomineeMinor1DOB##", NnomineeDOB1);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNomineeMinor2DOB##", NnomineeDOB2);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNomineeMinor3DOB##", NnomineeDOB3);
            
            // Guardian tokens are written for all three slots unconditionally. They are empty only
            // when the slot had no row or the row's Gd* columns are empty; in that case the
            // address holds just its separators.
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee1GdDescr##", NnomineeGdDescr1);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee2GdDescr##", NnomineeGdDescr2);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee3GdDescr##", NnomineeGdDescr3);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee1GdAddress##", NnomineeGdAddress1);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee2GdAddress##", NnomineeGdAddress2);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee3GdAddress##", NnomineeGdAddress3);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee1GdPincode##", NnomineeGdPincode1);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee2GdPincode##", NnomineeGdPincode2);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee3GdPincode##", NnomineeGdPincode3);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee1GdMobile##", NnomineeGdMobile1);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee2GdMobile##", NnomineeGdMobile2);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee3GdMobile##", NnomineeGdMobile3);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee1GdEmail##", NnomineeGdEmail1);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee2GdEmail##", NnomineeGdEmail2);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee3GdEmail##", NnomineeGdEmail3);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee1GdRelation##", NnomineeGdRelation1);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee2GdRelation##", NnomineeGdRelation2);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee3GdRelation##", NnomineeGdRelation3);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee1GdIdProof##", NnomineeGdIdType1);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee2GdIdProof##", NnomineeGdIdType2);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewNominee3GdIdProof##", NnomineeGdIdType3);

            // The date goes in only with a nominee change, matching the blanking of the identity
            // tokens above.
            if (isChangesInNominee)
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##NominationDate##", cDate);
            else
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##NominationDate##", string.Empty);

        }

        /// <summary>
        /// Fills the opt-out section. With isOptoutNomination true it writes the client's UCC, full
        /// name, date and DP id from the session; otherwise it writes "NA" into all four tokens.
        /// The nominee section, by contrast, blanks its unused tokens with empty text.
        /// </summary>
        private void replaceOptoutNominationVariables(Document newDocument, string cDate, bool isOptoutNomination)
        {
            if (isOptoutNomination)
            {
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##OptoutNominationUCC##", ssApp.oApp.SessionVars.UserName);
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##OptoutNominationName##", ssApp.oApp.SessionVars.UserFullName);
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##OptOutNominationDate##", cDate);

                // BenAcNum gets the same null-to-empty normalisation as in the nominee section.
                string DPClientId = ((string.IsNullOrEmpty(ssApp.oApp.SessionVars.BenAcNum)) ? "" : ssApp.oApp.SessionVars.BenAcNum);
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##OptoutNominationDPClientId##", DPClientId);
            }
            else
            {
                // All four opt-out tokens receive "NA", so none is left as a raw placeholder when
                // the client keeps a nomination.
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##OptoutNominationUCC##", "NA");
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##OptoutNominationName##", "NA");
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##OptOutNominationDate##", "NA");
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##OptoutNominationDPClientId##", "NA");
            }
        }

        /// <summary>
        /// Looks up the representative saved for requestId and, when a row exists, fills the
        /// representative tokens from its first row. It also copies that row's file names and
        /// contents into Session under AuthRep* keys. With no row, all tokens are set to "" and the
        /// session is left untouched.
        /// </summary>
        private void replaceAddAuthorizedRepresentativeVariables(Document newDocument, string requestId, bool isAddAuthorizedRepresentative)
        {
            ssDataFilter ssDF1 = new ssDataFilter();
            ssDF1.TableName = "REKYCMOD_AUTHREP";
            // Single quotes in requestId are doubled so the value stays inside the quoted literal,
            // so ab'c becomes ab''c. A null requestId becomes an empty string before the filter
            // text is built.
            ssDF1.AddWhere("requestId='" + (requestId ?? "").Replace("'", "''") + "'");
            ssDataTable ssDT1 = ssDF1.getDataTable(true);
            // Only the first matching row is used; any further rows for the same request are
            // ignored.
            if (ssDT1.Rows.Count > 0)
            {
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepNAME##", Convert.ToString(ssDT1.Rows[0]["NAME"]));
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepRelation##", Convert.ToString(ssDT1.Rows[0]["Relation"]));
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepMobile##", Convert.ToString(ssDT1.Rows[0]["Mobile"]));
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepEmail##", Convert.ToString(ssDT1.Rows[0]["Email"]));
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepKYCNO##", Convert.ToString(ssDT1.Rows[0]["KYCNO"]));
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepFatherSpouseName##", Convert.ToString(ssDT1.Rows[0]["FatherSpouseName"]));
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepMotherName##", Convert.ToString(ssDT1.Rows[0]["MotherName"]));
                // The DOB uses the same dd-MM-yyyy format as the nominee DOBs, and a DBNull value
                // makes Convert.ToDateTime throw.
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepDOB##", Convert.ToDateTime(ssDT1.Rows[0]["DOB"]).ToString("dd-MM-yyyy"));
                // The gender code becomes display text through the
                // cmbAuthorizedRepresentativeGender dropdown, which stays on this selection
                // afterwards. The code must match one of the dropdown's item values.
                cmbAuthorizedRepresentativeGender.SelectedValue = Convert.ToString(ssDT1.Rows[0]["Gender"]);
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepGender##", cmbAuthorizedRepresentativeGender.SelectedItem.Text);
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepNationality##", Convert.ToString(ssDT1.Rows[0]["Nationality"]));
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepAddress##", Convert.ToString(ssDT1.Rows[0]["Address"]));
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepPAN##", Convert.ToString(ssDT1.Rows[0]["PAN"]));
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepAADHAAR##", Convert.ToString(ssDT1.Rows[0]["AADHAAR"]));
                // Uses the whole AADHAAR value when it has four or fewer characters;
                // otherwise Substring(Length - 4) keeps its final four. For example, a
                // 12-character value yields characters 9 to 12 (index 8 onward), and an empty
                // value gives "".
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepAADHAARLast4digits##", 4 >= (Convert.ToString(ssDT1.Rows[0]["AADHAAR"])).Length ? Convert.ToString(ssDT1.Rows[0]["AADHAAR"]) : (Convert.ToString(ssDT1.Rows[0]["AADHAAR"])).Substring((Convert.ToString(ssDT1.Rows[0]["AADHAAR"])).Length - 4));

                // HttpSessionState.Add overwrites an existing key, so each call replaces what an
                // earlier call left. The file contents are stored as the result of
                // getBytesFromEncodingDefault applied to the column's string form.
                Session.Add("AuthRepPhotoFileName", Convert.ToString(ssDT1.Rows[0]["PhotoFileName"]));
                Session.Add("AuthRepPhotoFileContent", getBytesFromEncodingDefault(Convert.ToString(ssDT1.Rows[0]["PhotoFileContent"])));
                Session.Add("AuthRepSignatureFileName", Convert.ToString(ssDT1.Rows[0]["SignatureFileName"]));
                Session.Add("AuthRepSignatureFileContent", getBytesFromEncodingDefault(Convert.ToString(ssDT1.Rows[0]["SignatureFileContent"])));
                Session.Add("AuthRepPANFileName", Convert.ToString(ssDT1.Rows[0]["PANFileName"]));
                Session.Add("AuthRepPANFileContent", getBytesFromEncodingDefault(Convert.ToString(ssDT1.Rows[0]["PANFileContent"])));
                Session.Add("AuthRepAadhaarFileName", Convert.ToString(ssDT1.Rows[0]["AadhaarFileName"]));
                Session.Add("AuthRepAadhaarFileContent", getBytesFromEncodingDefault(Convert.ToString(ssDT1.Rows[0]["AadhaarFileContent"])));
            }
            else
            {
                // With no saved representative, every token is cleared so the template prints
                // blanks. No AuthRep* session keys are written, so any values from an earlier call
                // remain in the session.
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
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##AuthRepAADHAARLast4digits##", "");
            }
        }

    }
}
