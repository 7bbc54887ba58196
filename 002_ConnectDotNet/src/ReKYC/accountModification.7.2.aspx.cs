/*
 * Fills ##-delimited placeholders in an OpenXml Word body with before-and-after values for a
 * client's bank accounts and nominees, plus an opt-out nomination block, through
 * CommonFunctions.ReplaceTextInWordDocumentBody. Existing values come from getBanksTable and
 * getNomineesTable. New values come from the DataTables kept in Session under "dtBanks" and
 * "dtNominees", skipping rows whose modStatus is 'Remove'. Slots with no data are written as empty
 * text or "NA". The nominee and opt-out helpers both write ##NewNominee1Name##, so the order in
 * which a caller runs them on one body affects that field.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Linq;
using System.Net.Http;
using Razorpay.Api;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Security.Cryptography.X509Certificates;
using DocumentFormat.OpenXml.Wordprocessing;
using garvaNor;
using DevExpress.Web;

namespace Connect_DotNet.ReKYC
{
    public partial class accountModification : commonPageClass
    {
        /// <summary>
        /// Writes bank placeholders in three passes. First, numbered secondary slots for the
        /// existing and new accounts, only when isChangesInBank is true. Second, the six primary
        /// fields for each side. Third, a sweep over slot numbers 0 to 5 that blanks
        /// existing-secondary placeholders and sets new-secondary ones to "NA". When
        /// isChangesInBank is false no table is read, so existing primary fields become empty
        /// strings and new primary fields go through setEmptyDefaultValue with "NA". The split
        /// between primary and secondary rests on comparing each row's TYPE to the selectPrimary
        /// member.
        /// </summary>
        private void replaceBankVariables(Body body, bool isChangesInBank)
        {
            // Existing primary values stay empty unless a row of the current bank table matches
            // selectPrimary, and they are written below without any "NA" fallback.
            string existingPrimaryBankType = "";
            string existingPrimaryBankName = "";
            string existingPrimaryBankMICR = "";
            string existingPrimaryBankRTGS = "";
            string existingPrimaryBankACNO = "";
            string existingPrimaryBankACName = "";

            // New primary values are filled from the session table; empty ones are handed to
            // setEmptyDefaultValue with "NA" further down.
            string newPrimaryBankType = "";
            string newPrimaryBankName = "";
            string newPrimaryBankMICR = "";
            string newPrimaryBankRTGS = "";
            string newPrimaryBankACNO = "";
            string newPrimaryBankACName = "";
            if (isChangesInBank)
            {
                // Current bank accounts; the empty-string argument is passed to getBanksTable as
                // is.
                DataTable dt1 = getBanksTable("");
                // Counts only non-primary rows, so the first secondary row gets slot 1 whatever
                // position the primary row holds. Example: rows with TYPE equal to selectPrimary,
                // then X, then Y, give X slot 1 and Y slot 2.
                int ib = 0;
                foreach (DataRow dr in dt1.Rows)
                {
                    // If more than one row matches, each overwrites the previous one, so the last
                    // matching row supplies the existing primary fields.
                    if (Convert.ToString(dr["TYPE"]) == selectPrimary)
                    {
                        existingPrimaryBankType = Convert.ToString(dr["TYPE"]);
                        existingPrimaryBankName = Convert.ToString(dr["BANK"]);
                        existingPrimaryBankMICR = Convert.ToString(dr["MICR"]);
                        existingPrimaryBankRTGS = Convert.ToString(dr["RTGS"]);
                        existingPrimaryBankACNO = Convert.ToString(dr["ACNO"]);
                        existingPrimaryBankACName = Convert.ToString(dr["CLIENTNAME"]);
                    }
                    else
                    {
                        // Incremented before use, so numbering starts at 1. The cleanup loop below
                        // covers 0 to 5, so a sixth secondary row writes
                        // ##ExistingSecondaryBank6...## names that loop never touches.
                        ib++;
                        // Each secondary row fills six placeholders built from its slot number.
                        // For example, slot 2 yields ##ExistingSecondaryBank2Type## through
                        // ##ExistingSecondaryBank2ACName##, and ACName takes the CLIENTNAME
                        // column.
                        CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryBank" + ib.ToString() + "Type##", Convert.ToString(dr["TYPE"]));
                        CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryBank" + ib.ToString() + "BankName##", Convert.ToString(dr["BANK"]));
                        CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryBank" + ib.ToString() + "MICR##", Convert.ToString(dr["MICR"]));
                        CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryBank" + ib.ToString() + "RTGS##", Convert.ToString(dr["RTGS"]));
                        CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryBank" + ib.ToString() + "ACNO##", Convert.ToString(dr["ACNO"]));
                        CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryBank" + ib.ToString() + "ACName##", Convert.ToString(dr["CLIENTNAME"]));
                    }
                }

                // Edited bank list kept in session. The "as" cast gives null if the entry is
                // missing or not a DataTable, and Select is then called on it with no check, so
                // the session entry must be set before this runs.
                DataTable dt = Session["dtBanks"] as DataTable;
                // Leaves out rows marked 'Remove', so the new side lists only accounts that remain
                // after the change.
                DataRow[] loDr = dt.Select("modStatus <> 'Remove'");

                // Separate counter for new secondary slots, numbered from 1 in the same way as the
                // existing side.
                int ja = 0;
                foreach (DataRow dr in loDr)
                {
                    // The new side is matched against the same selectPrimary value as the existing
                    // side, so both primaries are found by one TYPE.
                    if (Convert.ToString(dr["TYPE"]) == selectPrimary)
                    {
                        newPrimaryBankType = Convert.ToString(dr["TYPE"]);
                        newPrimaryBankName = Convert.ToString(dr["BANK"]);
                        newPrimaryBankMICR = Convert.ToString(dr["MICR"]);
                        newPrimaryBankRTGS = Convert.ToString(dr["RTGS"]);
                        newPrimaryBankACNO = Convert.ToString(dr["ACNO"]);
                        newPrimaryBankACName = Convert.ToString(dr["CLIENTNAME"]);
                    }
                    else
                    {
                        // Slot numbers follow the filtered order, so removing an account shifts
                        // every later account down one slot on the new side.
                        ja++;
                        CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryBank" + ja.ToString() + "Type##", Convert.ToString(dr["TYPE"]));
                        CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryBank" + ja.ToString() + "BankName##", Convert.ToString(dr["BANK"]));
                        CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryBank" + ja.ToString() + "MICR##", Convert.ToString(dr["MICR"]));
                        CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryBank" + ja.ToString() + "RTGS##", Convert.ToString(dr["RTGS"]));
                        CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryBank" + ja.ToString() + "ACNO##", Convert.ToString(dr["ACNO"]));
                        CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryBank" + ja.ToString() + "ACName##", Convert.ToString(dr["CLIENTNAME"]));
                    }
                }
            }
            // Existing primary fields are written even when isChangesInBank is false; in that case
            // all six become empty strings.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingPrimaryBankType##", existingPrimaryBankType);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingPrimaryBankName##", existingPrimaryBankName);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingPrimaryBankMICR##", existingPrimaryBankMICR);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingPrimaryBankRTGS##", existingPrimaryBankRTGS);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingPrimaryBankACNO##", existingPrimaryBankACNO);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingPrimaryBankACName##", existingPrimaryBankACName);

            // setEmptyDefaultValue is given "NA" as the fallback for each new primary field. This
            // covers both no bank change and no session row matching selectPrimary.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewPrimaryBankType##", CommonFunctions.setEmptyDefaultValue(newPrimaryBankType, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewPrimaryBankName##", CommonFunctions.setEmptyDefaultValue(newPrimaryBankName, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewPrimaryBankMICR##", CommonFunctions.setEmptyDefaultValue(newPrimaryBankMICR, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewPrimaryBankRTGS##", CommonFunctions.setEmptyDefaultValue(newPrimaryBankRTGS, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewPrimaryBankACNO##", CommonFunctions.setEmptyDefaultValue(newPrimaryBankACNO, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewPrimaryBankACName##", CommonFunctions.setEmptyDefaultValue(newPrimaryBankACName, "NA"));

            // This sweep must come after the numbered fills. It targets the same placeholder
            // names, so running it first would write defaults over slots that have data. Its range
            // 0 to 5 also includes slot 0, which the counters above never produce.
            for (int i = 0; i <= 5; i++)
            {
                // Unused existing secondary slots become blank rather than "NA".
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryBank" + i.ToString() + "Type##", string.Empty);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryBank" + i.ToString() + "BankName##", string.Empty);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryBank" + i.ToString() + "MICR##", string.Empty);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryBank" + i.ToString() + "RTGS##", string.Empty);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryBank" + i.ToString() + "ACNO##", string.Empty);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryBank" + i.ToString() + "ACName##", string.Empty);

                // Unused new secondary slots show "NA", in line with the new primary default.
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryBank" + i.ToString() + "Type##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryBank" + i.ToString() + "BankName##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryBank" + i.ToString() + "MICR##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryBank" + i.ToString() + "RTGS##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryBank" + i.ToString() + "ACNO##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryBank" + i.ToString() + "ACName##", "NA");
            }
        }
        /// <summary>
        /// Writes up to three existing and three new nominees into numbered placeholders. Existing
        /// nominees are read from getNomineesTable when either isChangesInNominee or
        /// isOptoutNomination is true. New nominees, with contact, ID, date-of-birth and guardian
        /// details, are read from Session["dtNominees"] only when isChangesInNominee is true.
        /// Header fields and cDate are written only for a nominee change and are blanked otherwise.
        /// Rows past the third in either table are counted but never written. As a side effect, the
        /// two ID-type combos are left holding the last processed row's values.
        /// </summary>
        private void replaceNomineeVariables(Body body, string cDate, bool isChangesInNominee, bool isOptoutNomination)
        {
            // Existing nominee 1 defaults to "NA" while nominees 2 and 3 default to empty. With no
            // existing nominees, the first row therefore reads NA and the other two stay blank.
            string existingNominee1Name = "NA";
            string existingNominee1Address = "NA";
            string existingNominee1Relation = "NA";
            string existingNominee1Percent = "NA";

            string existingNominee2Name = "";
            string existingNominee2Address = "";
            string existingNominee2Relation = "";
            string existingNominee2Percent = "";

            string existingNominee3Name = "";
            string existingNominee3Address = "";
            string existingNominee3Relation = "";
            string existingNominee3Percent = "";

            // New nominee fields. Only name, address, relation and percentage get an "NA" fallback
            // below; the rest are written as they are, so an unused slot leaves them blank.
            string newNominee1Name = "";
            string newNominee1Address = "";
            string newNominee1Relation = "";
            string newNominee1Percent = "";
            string newNominee1Mobile = "";
            string newNominee1Email = "";
            string newNominee1Pincode = "";
            string newNominee1IdProof = "";
            string newNominee1DOB = "";
            string newNominee1IdNumber = "";
            string newNomineeMinor1DOB = "";
            string newNominee1GdDescr = "";
            string newNominee1GdAddress = "";
            string newNominee1GdPincode = "";
            string newNominee1GdMobile = "";
            string newNominee1GdEmail = "";
            string newNominee1GdRelation = "";
            string newNominee1GdIdProof = "";
            string newNominee1GdIdNumber = "";

            string newNominee2Name = "";
            string newNominee2Address = "";
            string newNominee2Relation = "";
            string newNominee2Percent = "";
            string newNominee2Mobile = "";
            string newNominee2Email = "";
            string newNominee2Pincode = "";
            string newNominee2IdProof = "";
            string newNominee2IdNumber = "";
            string newNominee2DOB = "";
            string newNomineeMinor2DOB = "";
            string newNominee2GdDescr = "";
            string newNominee2GdAddress = "";
            string newNominee2GdPincode = "";
            string newNominee2GdMobile = "";
            string newNominee2GdEmail = "";
            string newNominee2GdRelation = "";
            string newNominee2GdIdProof = "";
            string newNominee2GdIdNumber = "";

            string newNominee3Name = "";
            string newNominee3Address = "";
            string newNominee3Relation = "";
            string newNominee3Percent = "";
            string newNominee3Mobile = "";
            string newNominee3Email = "";
            string newNominee3Pincode = "";
            string newNominee3IdProof = "";
            string newNominee3IdNumber = "";
            string newNominee3DOB = "";
            string newNomineeMinor3DOB = "";
            string newNominee3GdDescr = "";
            string newNominee3GdAddress = "";
            string newNominee3GdPincode = "";
            string newNominee3GdMobile = "";
            string newNominee3GdEmail = "";
            string newNominee3GdRelation = "";
            string newNominee3GdIdProof = "";
            string newNominee3GdIdNumber = "";


            // Existing nominees are also loaded for an opt-out, so their details are written even
            // when isChangesInNominee is false.
            if (isChangesInNominee || isOptoutNomination)
            {
                // Current nominees, taken in the order getNomineesTable returns them.
                DataTable dtnew = getNomineesTable();
                int ib = 0;
                // Position in the table decides the slot: the first row goes to nominee 1, the
                // second to 2 and the third to 3. Any later rows are skipped.
                foreach (DataRow dr in dtnew.Rows)
                {
                    ib++;
                    if (ib == 1)
                    {
                        existingNominee1Name = Convert.ToString(dr["Descr"]);
                        // The address is seven columns joined with ", ". Every two-space run is
                        // then removed, and the result is passed to removingExtraCharacters with
                        // 255. Empty columns still leave their separators: Add1 "12 Park Road"
                        // with Add2 and Add3 empty gives "12 Park Road, , , " before City. Replace
                        // deletes the two spaces outright rather than collapsing them, so "Flat 4
                        // Block A" becomes "Flat 4Block A".
                        existingNominee1Address = removingExtraCharacters((Convert.ToString(dr["Add1"]) + ", " + Convert.ToString(dr["Add2"]) + ", " + Convert.ToString(dr["Add3"]) + ", " + Convert.ToString(dr["City"]) + ", " + Convert.ToString(dr["Pincode"]) + ", " + Convert.ToString(dr["State"]) + ", " + Convert.ToString(dr["Country"])).Replace("  ", ""), 255);
                        existingNominee1Relation = Convert.ToString(dr["Relation"]);
                        existingNominee1Percent = Convert.ToString(dr["Percent"]);
                    }
                    else if (ib == 2)
                    {
                        existingNominee2Name = Convert.ToString(dr["Descr"]);
                        existingNominee2Address = removingExtraCharacters((Convert.ToString(dr["Add1"]) + ", " + Convert.ToString(dr["Add2"]) + ", " + Convert.ToString(dr["Add3"]) + ", " + Convert.ToString(dr["City"]) + ", " + Convert.ToString(dr["Pincode"]) + ", " + Convert.ToString(dr["State"]) + ", " + Convert.ToString(dr["Country"])).Replace("  ", ""), 255);
                        existingNominee2Relation = Convert.ToString(dr["Relation"]);
                        existingNominee2Percent = Convert.ToString(dr["Percent"]);
                    }
                    else if (ib == 3)
                    {
                        existingNominee3Name = Convert.ToString(dr["Descr"]);
                        existingNominee3Address = removingExtraCharacters((Convert.ToString(dr["Add1"]) + ", " + Convert.ToString(dr["Add2"]) + ", " + Convert.ToString(dr["Add3"]) + ", " + Convert.ToString(dr["City"]) + ", " + Convert.ToString(dr["Pincode"]) + ", " + Convert.ToString(dr["State"]) + ", " + Convert.ToString(dr["Country"])).Replace("  ", ""), 255);
                        existingNominee3Relation = Convert.ToString(dr["Relation"]);
                        existingNominee3Percent = Convert.ToString(dr["Percent"]);
                    }
                }
            }

            if (isChangesInNominee)
            {
                // Same session-table rule as for banks: the entry must exist, and rows marked
                // 'Remove' are left out before numbering.
                DataTable dt = Session["dtNominees"] as DataTable;
                DataRow[] loDr = dt.Select("modStatus <> 'Remove'");

                int ia = 0;
                foreach (DataRow dr in loDr)
                {
                    // Slot numbering follows the filtered order, so a removed nominee moves the
                    // ones after it up a slot.
                    ia++;
                    if (ia == 1)
                    {
                        newNominee1Name = Convert.ToString(dr["Descr"]);
                        newNominee1Address = removingExtraCharacters((Convert.ToString(dr["Add1"]) + ", " + Convert.ToString(dr["Add2"]) + ", " + Convert.ToString(dr["Add3"]) + ", " + Convert.ToString(dr["City"]) + ", " + Convert.ToString(dr["Pincode"]) + ", " + Convert.ToString(dr["State"]) + ", " + Convert.ToString(dr["Country"])).Replace("  ", ""), 255);
                        newNominee1Relation = Convert.ToString(dr["Relation"]);
                        newNominee1Percent = Convert.ToString(dr["Percent"]);
                        newNominee1Mobile = Convert.ToString(dr["Mobile"]);
                        newNominee1Email = Convert.ToString(dr["Email"]);
                        newNominee1Pincode = Convert.ToString(dr["Pincode"]);
                        // The ID type combo serves as a lookup from the stored code to its display
                        // text. The stored IdType must match one of the combo's item values for
                        // SelectedItem.Text to be read. The combo keeps the last nominee's type
                        // after this loop.
                        cmbNomIdType.SelectedValue = Convert.ToString(dr["IdType"]);
                        newNominee1IdProof = cmbNomIdType.SelectedItem.Text;
                        // DOB is required for every new nominee row, because Convert.ToDateTime
                        // throws on DBNull. For example, 5 March 2010 is written as "05-03-2010".
                        newNominee1DOB = Convert.ToDateTime(dr["DOB"]).ToString("dd-MM-yyyy");
                        newNominee1IdNumber = Convert.ToString(dr["IdNumber"]);
                        // When IdType is "E", the number is masked before it reaches the document.
                        if (Convert.ToString(dr["IdType"]) == "E")
                        {
                            // Keeps the last four characters and replaces everything before them
                            // with exactly eight x's, whatever the length. For example,
                            // "123456789012" becomes "xxxxxxxx9012". The pattern needs at least
                            // five characters, so a value of four characters or fewer does not
                            // match and is written unchanged.
                            newNominee1IdNumber = Regex.Replace(newNominee1IdNumber, "^.+(....$)", "xxxxxxxx$1");
                        }
                        // Guardian fields and the minor DOB are filled only when ISMINOR is the
                        // string "1"; for other nominees they stay empty.
                        if (Convert.ToString(dr["ISMINOR"]) == "1")
                        {
                            // The same DOB as the nominee, copied into the minor-specific
                            // placeholder.
                            newNomineeMinor1DOB = Convert.ToDateTime(dr["DOB"]).ToString("dd-MM-yyyy");
                            newNominee1GdDescr = Convert.ToString(dr["GdDescr"]);
                            // The guardian address uses the same seven-part join and double-space
                            // removal, built from the Gd columns.
                            newNominee1GdAddress = removingExtraCharacters((Convert.ToString(dr["GdAdd1"]) + ", " + Convert.ToString(dr["GdAdd2"]) + ", " + Convert.ToString(dr["GdAdd3"]) + ", " + Convert.ToString(dr["GdCity"]) + ", " + Convert.ToString(dr["GdPincode"]) + ", " + Convert.ToString(dr["GdState"]) + ", " + Convert.ToString(dr["GdCountry"])).Replace("  ", ""), 255);
                            newNominee1GdPincode = Convert.ToString(dr["GdPincode"]);
                            newNominee1GdMobile = Convert.ToString(dr["GdMobile"]);
                            newNominee1GdEmail = Convert.ToString(dr["GdEmail"]);
                            newNominee1GdRelation = Convert.ToString(dr["GdRelation"]);
                            // Same lookup pattern with the guardian ID type combo, and the same
                            // masking rule applies when GdIdType is "E".
                            cmbNomMinorGuardianIdType.SelectedValue = Convert.ToString(dr["GdIdType"]);
                            newNominee1GdIdProof = cmbNomMinorGuardianIdType.SelectedItem.Text;
                            newNominee1GdIdNumber = Convert.ToString(dr["GdIdNumber"]);
                            if (Convert.ToString(dr["GdIdType"]) == "E")
                            {
                                newNominee1GdIdNumber = Regex.Replace(newNominee1GdIdNumber, "^.+(....$)", "xxxxxxxx$1");
                            }
                        }
                    }
                    else if (ia == 2)
                    {
                        newNominee2Name = Convert.ToString(dr["Descr"]);
                        newNominee2Address = removingExtraCharacters((Convert.ToString(dr["Add1"]) + ", " + Convert.ToString(dr["Add2"]) + ", " + Convert.ToString(dr["Add3"]) + ", " + Convert.ToString(dr["City"]) + ", " + Convert.ToString(dr["Pincode"]) + ", " + Convert.ToString(dr["State"]) + ", " + Convert.ToString(dr["Country"])).Replace("  ", ""), 255);
                        newNominee2Relation = Convert.ToString(dr["Relation"]);
                        newNominee2Percent = Convert.ToString(dr["Percent"]);
                        newNominee2Mobile = Convert.ToString(dr["Mobile"]);
                        newNominee2Email = Convert.ToString(dr["Email"]);
                        newNominee2Pincode = Convert.ToString(dr["Pincode"]);
                        // The shared ID type combo is reassigned for each nominee, so the text
                        // read here belongs to this row's IdType.
                        cmbNomIdType.SelectedValue = Convert.ToString(dr["IdType"]);
                        newNominee2IdProof = cmbNomIdType.SelectedItem.Text;
                        newNominee2DOB = Convert.ToDateTime(dr["DOB"]).ToString("dd-MM-yyyy");
                        newNominee2IdNumber = Convert.ToString(dr["IdNumber"]);
                        if (Convert.ToString(dr["IdType"]) == "E")
                        {
                            newNominee2IdNumber = Regex.Replace(newNominee2IdNumber, "^.+(....$)", "xxxxxxxx$1");
                        }
                        if (Convert.ToString(dr["ISMINOR"]) == "1")
                        {
                            newNomineeMinor2DOB = Convert.ToDateTime(dr["DOB"]).ToString("dd-MM-yyyy");
                            newNominee2GdDescr = Convert.ToString(dr["GdDescr"]);
                            newNominee2GdAddress = removingExtraCharacters((Convert.ToString(dr["GdAdd1"]) + ", " + Convert.ToString(dr["GdAdd2"]) + ", " + Convert.ToString(dr["GdAdd3"]) + ", " + Convert.ToString(dr["GdCity"]) + ", " + Convert.ToString(dr["GdPincode"]) + ", " + Convert.ToString(dr["GdState"]) + ", " + Convert.ToString(dr["GdCountry"])).Replace("  ", ""), 255);
                            newNominee2GdPincode = Convert.ToString(dr["GdPincode"]);
                            newNominee2GdMobile = Convert.ToString(dr["GdMobile"]);
                            newNominee2GdEmail = Convert.ToString(dr["GdEmail"]);
                            newNominee2GdRelation = Convert.ToString(dr["GdRelation"]);
                            cmbNomMinorGuardianIdType.SelectedValue = Convert.ToString(dr["GdIdType"]);
                            newNominee2GdIdProof = cmbNomMinorGuardianIdType.SelectedItem.Text;
                            newNominee2GdIdNumber = Convert.ToString(dr["GdIdNumber"]);
                            if (Convert.ToString(dr["GdIdType"]) == "E")
                            {
                                newNominee2GdIdNumber = Regex.Replace(newNominee2GdIdNumber, "^.+(....$)", "xxxxxxxx$1");
                            }
                        }
                    }
                    else if (ia == 3)
                    {
                        // Nominee 3 mirrors slots 1 and 2 field for field, so any change to the
                        // field mapping must be made in all three branches.
                        newNominee3Name = Convert.ToString(dr["Descr"]);
                        newNominee3Address = removingExtraCharacters((Convert.ToString(dr["Add1"]) + ", " + Convert.ToString(dr["Add2"]) + ", " + Convert.ToString(dr["Add3"]) + ", " + Convert.ToString(dr["City"]) + ", " + Convert.ToString(dr["Pincode"]) + ", " + Convert.ToString(dr["State"]) + ", " + Convert.ToString(dr["Country"])).Replace("  ", ""), 255);
                        newNominee3Relation = Convert.ToString(dr["Relation"]);
                        newNominee3Percent = Convert.ToString(dr["Percent"]);
                        newNominee3Mobile = Convert.ToString(dr["Mobile"]);
                        newNominee3Email = Convert.ToString(dr["Email"]);
                        newNominee3Pincode = Convert.ToString(dr["Pincode"]);
                        cmbNomIdType.SelectedValue = Convert.ToString(dr["IdType"]);
                        newNominee3IdProof = cmbNomIdType.SelectedItem.Text;
                        newNominee3DOB = Convert.ToDateTime(dr["DOB"]).ToString("dd-MM-yyyy");
                        newNominee3IdNumber = Convert.ToString(dr["IdNumber"]);
                        if (Convert.ToString(dr["IdType"]) == "E")
                        {
                            newNominee3IdNumber = Regex.Replace(newNominee3IdNumber, "^.+(....$)", "xxxxxxxx$1");
                        }
                        if (Convert.ToString(dr["ISMINOR"]) == "1")
                        {
                            newNomineeMinor3DOB = Convert.ToDateTime(dr["DOB"]).ToString("dd-MM-yyyy");
                            newNominee3GdDescr = Convert.ToString(dr["GdDescr"]);
                            newNominee3GdAddress = removingExtraCharacters((Convert.ToString(dr["GdAdd1"]) + ", " + Convert.ToString(dr["GdAdd2"]) + ", " + Convert.ToString(dr["GdAdd3"]) + ", " + Convert.ToString(dr["GdCity"]) + ", " + Convert.ToString(dr["GdPincode"]) + ", " + Convert.ToString(dr["GdState"]) + ", " + Convert.ToString(dr["GdCountry"])).Replace("  ", ""), 255);
                            newNominee3GdPincode = Convert.ToString(dr["GdPincode"]);
                            newNominee3GdMobile = Convert.ToString(dr["GdMobile"]);
                            newNominee3GdEmail = Convert.ToString(dr["GdEmail"]);
                            newNominee3GdRelation = Convert.ToString(dr["GdRelation"]);
                            cmbNomMinorGuardianIdType.SelectedValue = Convert.ToString(dr["GdIdType"]);
                            newNominee3GdIdProof = cmbNomMinorGuardianIdType.SelectedItem.Text;
                            newNominee3GdIdNumber = Convert.ToString(dr["GdIdNumber"]);
                            if (Convert.ToString(dr["GdIdType"]) == "E")
                            {
                                newNominee3GdIdNumber = Regex.Replace(newNominee3GdIdNumber, "^.+(....$)", "xxxxxxxx$1");
                            }
                        }
                    }
                }
            }
            // Client header fields come from the session user and are filled only when nominees
            // change; an opt-out alone leaves them empty.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NominationUCC##", isChangesInNominee ? ssApp.oApp.SessionVars.UserName : string.Empty);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NominationClientName##", isChangesInNominee ? ssApp.oApp.SessionVars.UserFullName : string.Empty);
            // A null or empty BenAcNum becomes an empty string.
            string DPClientId = (string.IsNullOrEmpty(ssApp.oApp.SessionVars.BenAcNum) ? "" : ssApp.oApp.SessionVars.BenAcNum);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NominationDPClientId##", isChangesInNominee ? DPClientId : string.Empty);
            // Existing nominees are written without a fallback, so their initial defaults (NA for
            // slot 1, blank for slots 2 and 3) show when no rows were read.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee1Name##", existingNominee1Name);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee1Address##", existingNominee1Address);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee1Relationship##", existingNominee1Relation);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee1Percentage##", existingNominee1Percent);

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee2Name##", existingNominee2Name);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee2Address##", existingNominee2Address);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee2Relationship##", existingNominee2Relation);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee2Percentage##", existingNominee2Percent);

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee3Name##", existingNominee3Name);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee3Address##", existingNominee3Address);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee3Relationship##", existingNominee3Relation);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee3Percentage##", existingNominee3Percent);

            // setEmptyDefaultValue is given "NA" for the four core fields of each new nominee
            // slot.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee1Name##", CommonFunctions.setEmptyDefaultValue(newNominee1Name, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee1Address##", CommonFunctions.setEmptyDefaultValue(newNominee1Address, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee1Relationship##", CommonFunctions.setEmptyDefaultValue(newNominee1Relation, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee1Percentage##", CommonFunctions.setEmptyDefaultValue(newNominee1Percent, "NA"));

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee2Name##", CommonFunctions.setEmptyDefaultValue(newNominee2Name, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee2Address##", CommonFunctions.setEmptyDefaultValue(newNominee2Address, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee2Relationship##", CommonFunctions.setEmptyDefaultValue(newNominee2Relation, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee2Percentage##", CommonFunctions.setEmptyDefaultValue(newNominee2Percent, "NA"));

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee3Name##", CommonFunctions.setEmptyDefaultValue(newNominee3Name, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee3Address##", CommonFunctions.setEmptyDefaultValue(newNominee3Address, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee3Relationship##", CommonFunctions.setEmptyDefaultValue(newNominee3Relation, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee3Percentage##", CommonFunctions.setEmptyDefaultValue(newNominee3Percent, "NA"));

            // Contact, ID and guardian fields follow and are written as they are, so an empty slot
            // or an adult nominee leaves them blank.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee1Mobile##", newNominee1Mobile);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee2Mobile##", newNominee2Mobile);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee3Mobile##", newNominee3Mobile);

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee1Email##", newNominee1Email);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee2Email##", newNominee2Email);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee3Email##", newNominee3Email);

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee1Pincode##", newNominee1Pincode);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee2Pincode##", newNominee2Pincode);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee3Pincode##", newNominee3Pincode);

            // The display text is taken from the ID type combo above, not the stored code.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee1IdProof##", newNominee1IdProof);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee2IdProof##", newNominee2IdProof);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee3IdProof##", newNominee3IdProof);


            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee1DOB##", newNominee1DOB);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee2DOB##", newNominee2DOB);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee3DOB##", newNominee3DOB);

            // Minor DOB placeholders hold a date only for minors, whereas the plain DOB
            // placeholders above are filled for every new nominee.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNomineeMinor1DOB##", newNomineeMinor1DOB);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNomineeMinor2DOB##", newNomineeMinor2DOB);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNomineeMinor3DOB##", newNomineeMinor3DOB);


            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee1GdDescr##", newNominee1GdDescr);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee2GdDescr##", newNominee2GdDescr);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee3GdDescr##", newNominee3GdDescr);

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee1GdAddress##", newNominee1GdAddress);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee2GdAddress##", newNominee2GdAddress);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee3GdAddress##", newNominee3GdAddress);

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee1GdPincode##", newNominee1GdPincode);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee2GdPincode##", newNominee2GdPincode);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee3GdPincode##", newNominee3GdPincode);

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee1GdMobile##", newNominee1GdMobile);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee2GdMobile##", newNominee2GdMobile);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee3GdMobile##", newNominee3GdMobile);

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee1GdEmail##", newNominee1GdEmail);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee2GdEmail##", newNominee2GdEmail);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee3GdEmail##", newNominee3GdEmail);

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee1GdRelation##", newNominee1GdRelation);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee2GdRelation##", newNominee2GdRelation);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee3GdRelation##", newNominee3GdRelation);

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee1GdIdProof##", newNominee1GdIdProof);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee2GdIdProof##", newNominee2GdIdProof);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee3GdIdProof##", newNominee3GdIdProof);

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee1IdNumber##", newNominee1IdNumber);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee2IdNumber##", newNominee2IdNumber);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee3IdNumber##", newNominee3IdNumber);

            // These placeholder names spell GD in capitals, unlike the other guardian
            // placeholders, so the template's markers must use the same spelling.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee1GDIdNumber##", newNominee1GdIdNumber);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee2GDIdNumber##", newNominee2GdIdNumber);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee3GDIdNumber##", newNominee3GdIdNumber);

            // cDate is stamped only when nominees change; the opt-out date is written by
            // replaceOptoutNominationVariables under its own placeholder.
            if (isChangesInNominee)
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NominationDate##", cDate);
            else
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NominationDate##", "");
        }
        /// <summary>
        /// Fills the opt-out block. For an opt-out it writes the session user's name fields, cDate,
        /// BenAcNum, and typeOptoutNomination into ##NewNominee1Name##. Otherwise the four opt-out
        /// fields become "NA". replaceNomineeVariables also writes ##NewNominee1Name##, so which of
        /// the two runs first on a body decides that text.
        /// </summary>
        private void replaceOptoutNominationVariables(Body body, string cDate, bool isOptoutNomination)
        {
            if (isOptoutNomination)
            {
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##OptoutNominationUCC##", ssApp.oApp.SessionVars.UserName);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##OptoutNominationName##", ssApp.oApp.SessionVars.UserFullName);
                // This placeholder spells OptOut with a capital O in Out, unlike its neighbours,
                // so the template must use the same spelling.
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##OptOutNominationDate##", cDate);
                // A null or empty BenAcNum becomes an empty string, as in replaceNomineeVariables.
                string DPClientId = (string.IsNullOrEmpty(ssApp.oApp.SessionVars.BenAcNum) ? "" : ssApp.oApp.SessionVars.BenAcNum);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##OptoutNominationDPClientId##", DPClientId);
                // Reuses the first new-nominee name slot to show the value held in
                // typeOptoutNomination.
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee1Name##", typeOptoutNomination);
            }
            else
            {
                // ##NewNominee1Name## is not touched here when there is no opt-out, which leaves
                // it to replaceNomineeVariables.
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##OptoutNominationUCC##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##OptoutNominationName##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##OptOutNominationDate##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##OptoutNominationDPClientId##", "NA");
            }
        }
    }
}
