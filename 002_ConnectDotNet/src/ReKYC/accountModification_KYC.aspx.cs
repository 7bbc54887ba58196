/*
 * Fills the "##Token##" placeholders of a Word document body for an account-modification form. It
 * covers three sections: bank accounts, nominees (including guardians of minor nominees) and
 * opting out of nomination. Each section puts existing records, read through getBanksTable or
 * getNomineesTable, beside the requested records kept in Session under "dtBanks" and "dtNominees";
 * rows whose modStatus is 'Remove' are dropped from the requested set. Every value is written with
 * CommonFunctions.ReplaceTextInWordDocumentBody, and once a token's text has been replaced it no
 * longer matches, so the first write to a token wins. The code fills numbered slots first and then
 * sweeps what is left to blanks or "NA". replaceNomineeVariables and
 * replaceOptoutNominationVariables both write ##NewNominee1Name##, so the order in which they are
 * called decides which value appears there.
 */
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.UI.WebControls;
using garvaNor;
using DevExpress.Web;
using System.Web;
using System.Web.UI.HtmlControls;
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml.Wordprocessing;
using DocumentFormat.OpenXml.Packaging;
using Newtonsoft.Json;
using Connect_DotNet.ReKYC;
using System.Web.UI;
using DocumentFormat.OpenXml;

namespace Connect_DotNet.ReKYC
{
    public partial class accountModification : commonPageClass
    {
        /// <summary>
        /// Writes the primary and numbered secondary bank slots for both the existing and the
        /// requested accounts. When isChangesInBank is false, nothing is read: existing fields
        /// print blank and new fields print "NA". It always ends with a sweep that resolves any
        /// secondary slot tokens still left in the body.
        /// </summary>
        private void replaceBankVariables(Body body, Boolean isChangesInBank)
        {
            // Existing-primary values default to empty, so they print blank when no bank change is
            // requested or when no existing row matches selectPrimary.
            string strBankType = "";
            string strBankName = "";
            string strBankMICR = "";
            string strBankRTGS = "";
            string strBankAC = "";
            string strBankACName = "";
            // New-primary values also start empty, but at the write step an empty value is swapped
            // for "NA". This way the form tells "no new primary" apart from "not filled".
            string strNewBankType = "";
            string strNewBankName = "";
            string strNewBankMICR = "";
            string strNewBankRTGS = "";
            string strNewBankAC = "";
            string strNewBankACName = "";

            if (isChangesInBank)
            {
                // Existing accounts are split by TYPE. The row equal to selectPrimary becomes the
                // primary, and every other row takes the next secondary slot in table order.
                DataTable dt = getBanksTable("");

                // The counter is incremented before use, so the first secondary is slot 1. For
                // example, rows [primary, S, S] fill slots 1 and 2 and leave slot 3 onward for the
                // sweep.
                int bankCount = 0;
                foreach (DataRow row in dt.Rows)
                {
                    // If more than one row matches selectPrimary, each later match overwrites the
                    // earlier one, so the last matching row is printed.
                    if (Convert.ToString(row["TYPE"]) == selectPrimary)
                    {
                        strBankType = Convert.ToString(row["TYPE"]);
                        strBankName = Convert.ToString(row["BANK"]);
                        strBankMICR = Convert.ToString(row["MICR"]);
                        strBankRTGS = Convert.ToString(row["RTGS"]);
                        strBankAC = Convert.ToString(row["ACNO"]);
                        strBankACName = Convert.ToString(row["CLIENTNAME"]);
                    }
                    else
                    {
                        bankCount++;
                        // Each secondary slot is written at once while the row is in hand, rather
                        // than being collected like the primary fields, because the number of
                        // secondaries varies.
                        CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryBank" + bankCount.ToString() + "Type##", Convert.ToString(row["TYPE"]));
                        CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryBank" + bankCount.ToString() + "BankName##", Convert.ToString(row["BANK"]));
                        CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryBank" + bankCount.ToString() + "MICR##", Convert.ToString(row["MICR"]));
                        CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryBank" + bankCount.ToString() + "RTGS##", Convert.ToString(row["RTGS"]));
                        CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryBank" + bankCount.ToString() + "ACNO##", Convert.ToString(row["ACNO"]));
                        CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryBank" + bankCount.ToString() + "ACName##", Convert.ToString(row["CLIENTNAME"]));
                    }
                }
                // Precondition: when isChangesInBank is true, Session["dtBanks"] must hold a
                // DataTable. The "as" cast yields null for a missing or differently typed value,
                // and the Select call below would then throw.
                DataTable dtNewBanks = Session["dtBanks"] as DataTable;
                // Rows marked for removal are left out, so the loop sees only the accounts that
                // remain after the change, whether kept or added.
                DataRow[] dr1 = dtNewBanks.Select("modStatus <> 'Remove'");

                // New secondaries are numbered separately from existing ones. Three existing
                // secondaries and one new one fill Existing slots 1–3 and New slot 1.
                int dr1count = 0;
                foreach (DataRow row in dr1)
                {
                    if (Convert.ToString(row["TYPE"]) == selectPrimary)
                    {
                        strNewBankType = Convert.ToString(row["TYPE"]);
                        strNewBankName = Convert.ToString(row["BANK"]);
                        strNewBankMICR = Convert.ToString(row["MICR"]);
                        strNewBankRTGS = Convert.ToString(row["RTGS"]);
                        strNewBankAC = Convert.ToString(row["ACNO"]);
                        strNewBankACName = Convert.ToString(row["CLIENTNAME"]);
                    }
                    else
                    {
                        dr1count++;
                        CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryBank" + dr1count.ToString() + "Type##", Convert.ToString(row["TYPE"]));
                        CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryBank" + dr1count.ToString() + "BankName##", Convert.ToString(row["BANK"]));
                        CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryBank" + dr1count.ToString() + "MICR##", Convert.ToString(row["MICR"]));
                        CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryBank" + dr1count.ToString() + "RTGS##", Convert.ToString(row["RTGS"]));
                        CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryBank" + dr1count.ToString() + "ACNO##", Convert.ToString(row["ACNO"]));
                        CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryBank" + dr1count.ToString() + "ACName##", Convert.ToString(row["CLIENTNAME"]));
                    }
                }
            }

            // Primary tokens are written even when no change was requested, so none of them is
            // left as literal "##...##" text in the output.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingPrimaryBankType##", strBankType);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingPrimaryBankName##", strBankName);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingPrimaryBankMICR##", strBankMICR);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingPrimaryBankRTGS##", strBankRTGS);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingPrimaryBankACNO##", strBankAC);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingPrimaryBankACName##", strBankACName);
            // Only the new-primary fields go through setEmptyDefaultValue with "NA", matching the
            // "not applicable" wording used for the new secondary sweep below.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewPrimaryBankType##", CommonFunctions.setEmptyDefaultValue(strNewBankType, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewPrimaryBankName##", CommonFunctions.setEmptyDefaultValue(strNewBankName, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewPrimaryBankMICR##", CommonFunctions.setEmptyDefaultValue(strNewBankMICR, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewPrimaryBankRTGS##", CommonFunctions.setEmptyDefaultValue(strNewBankRTGS, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewPrimaryBankACNO##", CommonFunctions.setEmptyDefaultValue(strNewBankAC, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewPrimaryBankACName##", CommonFunctions.setEmptyDefaultValue(strNewBankACName, "NA"));

            // Sweeps secondary slots 0 to 5. Slots already filled above no longer carry their
            // tokens, so only unused ones change. For example, with two existing secondaries and
            // one new one, Existing slots 0 and 3–5 become blank and New slots 0 and 2–5 become
            // "NA". Slot numbers above 5 are filled by the loops but not reached here.
            for (int i = 0; i <= 5; i++)
            {
                // Unused existing slots are cleared to empty text, while unused new slots below
                // get "NA". This keeps the same blank-versus-NA split used for the primary fields.
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryBank" + i.ToString() + "Type##", string.Empty);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryBank" + i.ToString() + "BankName##", string.Empty);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryBank" + i.ToString() + "MICR##", string.Empty);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryBank" + i.ToString() + "RTGS##", string.Empty);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryBank" + i.ToString() + "ACNO##", string.Empty);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryBank" + i.ToString() + "ACName##", string.Empty);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryBank" + i.ToString() + "Type##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryBank" + i.ToString() + "BankName##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryBank" + i.ToString() + "MICR##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryBank" + i.ToString() + "RTGS##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryBank" + i.ToString() + "ACNO##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryBank" + i.ToString() + "ACName##", "NA");
            }
        }
        /// <summary>
        /// Writes up to three existing and three requested nominees into numbered tokens, plus
        /// guardian details for nominees flagged as minors. cDate is printed only when
        /// isChangesInNominee is true. isOptoutNomination only decides whether the existing
        /// nominees are loaded.
        /// </summary>
        private void replaceNomineeVariables(Body body, String cDate, Boolean isChangesInNominee, Boolean isOptoutNomination)
        {
            // Existing nominee 1 defaults to "NA" while nominees 2 and 3 default to empty. When no
            // existing nominees are loaded, the first row therefore reads NA and the other two
            // rows stay blank.
            string strNominee1 = "NA";
            string strNominee1Addr = "NA";
            string strNominee1Relation = "NA";
            string strNominee1Percent = "NA";

            string strNominee2 = "";
            string strNominee2Addr = "";
            string strNominee2Relation = "";
            string strNominee2Percent = "";

            string strNominee3 = "";
            string strNominee3Addr = "";
            string strNominee3Relation = "";
            string strNominee3Percent = "";

            // All requested-nominee values start empty. The name, address, relationship and
            // percentage fields later fall back to "NA", but contact, identity and guardian fields
            // stay blank.
            string strNewNominee1 = "";
            string strNewNominee1Addr = "";
            string strNewNominee1Relation = "";
            string strNewNominee1Percent = "";
            string strNewNominee2 = "";
            string strNewNominee2Addr = "";
            string strNewNominee2Relation = "";
            string strNewNominee2Percent = "";
            string strNewNominee3 = "";
            string strNewNominee3Addr = "";
            string strNewNominee3Relation = "";
            string strNewNominee3Percent = "";
            string strNewNominee1Mobile = "";
            string strNewNominee2Mobile = "";
            string strNewNominee3Mobile = "";
            string strNewNominee1Email = "";
            string strNewNominee2Email = "";
            string strNewNominee3Email = "";
            string strNewNominee1Pincode = "";
            string strNewNominee2Pincode = "";
            string strNewNominee3Pincode = "";
            string strNewNominee1IdProof = "";
            string strNewNominee2IdProof = "";
            string strNewNominee3IdProof = "";
            string strNewNominee1DOB = "";
            string strNewNominee2DOB = "";
            string strNewNominee3DOB = "";
            string strNewNomineeMinor1DOB = "";
            string strNewNomineeMinor2DOB = "";
            string strNewNomineeMinor3DOB = "";
            string strNewNominee1GdDescr = "";
            string strNewNominee2GdDescr = "";
            string strNewNominee3GdDescr = "";
            string strNewNominee1GdAddress = "";
            string strNewNominee2GdAddress = "";
            string strNewNominee3GdAddress = "";
            string strNewNominee1GdPincode = "";
            string strNewNominee2GdPincode = "";
            string strNewNominee3GdPincode = "";
            string strNewNominee1GdMobile = "";
            string strNewNominee2GdMobile = "";
            string strNewNominee3GdMobile = "";
            string strNewNominee1GdEmail = "";
            string strNewNominee2GdEmail = "";
            string strNewNominee3GdEmail = "";
            string strNewNominee1GdRelation = "";
            string strNewNominee2GdRelation = "";
            string strNewNominee3GdRelation = "";
            string strNewNominee1GdIdProof = "";
            string strNewNominee2GdIdProof = "";
            string strNewNominee3GdIdProof = "";
            string strNewNominee1IdNumber = "";
            string strNewNominee2IdNumber = "";
            string strNewNominee3IdNumber = "";
            string strNewNominee1GDIdNumber = "";
            string strNewNominee2GDIdNumber = "";
            string strNewNominee3GDIdNumber = "";

            // Existing nominees are also loaded for an opt-out, so that form still shows who is
            // currently nominated.
            if (isChangesInNominee || isOptoutNomination)
            {
                DataTable dt = getNomineesTable();
                // Nominees are numbered in table order, and only the first three rows are used; a
                // fourth or later row is ignored.
                int nominee = 0;
                foreach (DataRow row in dt.Rows)
                {
                    nominee++;
                    if (nominee == 1)
                    {
                        strNominee1 = Convert.ToString(row["Descr"]);
                        // The address is built from seven columns joined by ", ", each double
                        // space is removed, and the result goes to removingExtraCharacters with
                        // 255. For example, "Flat 2  " + ", " + "MG Road" gives "Flat 2, MG Road"
                        // before that call.
                        strNominee1Addr = removingExtraCharacters((Convert.ToString(row["Add1"]) + ", " + Convert.ToString(row["Add2"]) + ", " + Convert.ToString(row["Add3"]) + ", " + Convert.ToString(row["City"]) + ", " + Convert.ToString(row["Pincode"]) + ", " + Convert.ToString(row["State"]) + ", " + Convert.ToString(row["Country"])).Replace("  ", ""), 255);
                        strNominee1Relation = Convert.ToString(row["Relation"]);
                        strNominee1Percent = Convert.ToString(row["Percent"]);
                    }
                    else if (nominee == 2)
                    {
                        strNominee2 = Convert.ToString(row["Descr"]);
                        strNominee2Addr = removingExtraCharacters((Convert.ToString(row["Add1"]) + ", " + Convert.ToString(row["Add2"]) + ", " + Convert.ToString(row["Add3"]) + ", " + Convert.ToString(row["City"]) + ", " + Convert.ToString(row["Pincode"]) + ", " + Convert.ToString(row["State"]) + ", " + Convert.ToString(row["Country"])).Replace("  ", ""), 255);
                        strNominee2Relation = Convert.ToString(row["Relation"]);
                        strNominee2Percent = Convert.ToString(row["Percent"]);
                    }
                    else if (nominee == 3)
                    {
                        strNominee3 = Convert.ToString(row["Descr"]);
                        strNominee3Addr = removingExtraCharacters((Convert.ToString(row["Add1"]) + ", " + Convert.ToString(row["Add2"]) + ", " + Convert.ToString(row["Add3"]) + ", " + Convert.ToString(row["City"]) + ", " + Convert.ToString(row["Pincode"]) + ", " + Convert.ToString(row["State"]) + ", " + Convert.ToString(row["Country"])).Replace("  ", ""), 255);
                        strNominee3Relation = Convert.ToString(row["Relation"]);
                        strNominee3Percent = Convert.ToString(row["Percent"]);
                    }
                }
            }

            if (isChangesInNominee)
            {
                // Precondition: when isChangesInNominee is true, Session["dtNominees"] must hold a
                // DataTable, or the Select call on a null reference throws.
                DataTable dtNominees = Session["dtNominees"] as DataTable;
                // Nominees flagged 'Remove' are skipped, so slots 1–3 hold the requested final
                // list, whether kept or newly added.
                DataRow[] dr = dtNominees.Select("modStatus <> 'Remove'");

                // Slot numbers follow the filtered row order. If row 1 is removed, the old row 2
                // prints as New Nominee 1.
                int dr_count = 0;
                foreach (DataRow row in dr)
                {
                    dr_count++;
                    if (dr_count == 1)
                    {
                        strNewNominee1 = Convert.ToString(row["Descr"]);
                        strNewNominee1Addr = removingExtraCharacters((Convert.ToString(row["Add1"]) + ", " + Convert.ToString(row["Add2"]) + ", " + Convert.ToString(row["Add3"]) + ", " + Convert.ToString(row["City"]) + ", " + Convert.ToString(row["Pincode"]) + ", " + Convert.ToString(row["State"]) + ", " + Convert.ToString(row["Country"])).Replace("  ", ""), 255);
                        strNewNominee1Relation = Convert.ToString(row["Relation"]);
                        strNewNominee1Percent = Convert.ToString(row["Percent"]);
                        strNewNominee1Mobile = Convert.ToString(row["Mobile"]);
                        strNewNominee1Email = Convert.ToString(row["Email"]);
                        strNewNominee1Pincode = Convert.ToString(row["Pincode"]);
                        // The combo box's item list translates the stored IdType code into display
                        // text. As a side effect, the control is left selected on the last
                        // processed nominee's value.
                        cmbNomIdType.SelectedValue = Convert.ToString(row["IdType"]);
                        strNewNominee1IdProof = cmbNomIdType.SelectedItem.Text;
                        // DOB is printed as dd-MM-yyyy, for example 05-03-2010. Convert.ToDateTime
                        // throws on DBNull or on text it cannot parse, so every kept nominee row
                        // needs a usable DOB.
                        strNewNominee1DOB = Convert.ToDateTime(row["DOB"]).ToString("dd-MM-yyyy");
                        strNewNominee1IdNumber = Convert.ToString(row["IdNumber"]);
                        // For IdType "E", everything before the last four characters becomes a
                        // fixed eight "x" characters, whatever the length. For example,
                        // "123456789012" becomes "xxxxxxxx9012". A value of four characters or
                        // fewer does not match and is printed unchanged.
                        if (Convert.ToString(row["IdType"]) == "E")
                        {
                            strNewNominee1IdNumber = Regex.Replace(strNewNominee1IdNumber, "^.+(....$)", "xxxxxxxx$1");
                        }
                        // Guardian fields and the separate minor-DOB token are filled only when
                        // ISMINOR is set. For adult nominees they stay empty, which blanks the
                        // guardian section.
                        if (Convert.ToBoolean(row["ISMINOR"]))
                        {
                            strNewNomineeMinor1DOB = Convert.ToDateTime(row["DOB"]).ToString("dd-MM-yyyy");
                            strNewNominee1GdDescr = Convert.ToString(row["GdDescr"]);
                            // The guardian address uses the same join, double-space removal and
                            // 255 call as the nominee address, but reads the Gd-prefixed columns.
                            strNewNominee1GdAddress = removingExtraCharacters((Convert.ToString(row["GdAdd1"]) + ", " + Convert.ToString(row["GdAdd2"]) + ", " + Convert.ToString(row["GdAdd3"]) + ", " + Convert.ToString(row["GdCity"]) + ", " + Convert.ToString(row["GdPincode"]) + ", " + Convert.ToString(row["GdState"]) + ", " + Convert.ToString(row["GdCountry"])).Replace("  ", ""), 255);
                            strNewNominee1GdPincode = Convert.ToString(row["GdPincode"]);
                            strNewNominee1GdMobile = Convert.ToString(row["GdMobile"]);
                            strNewNominee1GdEmail = Convert.ToString(row["GdEmail"]);
                            strNewNominee1GdRelation = Convert.ToString(row["GdRelation"]);
                            // The guardian ID type is translated through its own combo box, which
                            // keeps the guardian's selection separate from the nominee ID type.
                            cmbNomMinorGuardianIdType.SelectedValue = Convert.ToString(row["GdIdType"]);
                            strNewNominee1GdIdProof = cmbNomMinorGuardianIdType.SelectedItem.Text;
                            strNewNominee1GDIdNumber = Convert.ToString(row["GdIdNumber"]);
                            if (Convert.ToString(row["GdIdType"]) == "E")
                            {
                                // Guardian ID numbers of type "E" are masked the same way, keeping
                                // only the last four characters behind "xxxxxxxx".
                                strNewNominee1GDIdNumber = Regex.Replace(strNewNominee1GDIdNumber, "^.+(....$)", "xxxxxxxx$1");
                            }
                        }
                    }
                    else if (dr_count == 2)
                    {
                        // Slot 2 repeats the slot 1 logic field for field, including masking and
                        // the minor/guardian branch.
                        strNewNominee2 = Convert.ToString(row["Descr"]);
                        strNewNominee2Addr = removingExtraCharacters((Convert.ToString(row["Add1"]) + ", " + Convert.ToString(row["Add2"]) + ", " + Convert.ToString(row["Add3"]) + ", " + Convert.ToString(row["City"]) + ", " + Convert.ToString(row["Pincode"]) + ", " + Convert.ToString(row["State"]) + ", " + Convert.ToString(row["Country"])).Replace("  ", ""), 255);
                        strNewNominee2Relation = Convert.ToString(row["Relation"]);
                        strNewNominee2Percent = Convert.ToString(row["Percent"]);
                        strNewNominee2Mobile = Convert.ToString(row["Mobile"]);
                        strNewNominee2Email = Convert.ToString(row["Email"]);
                        strNewNominee2Pincode = Convert.ToString(row["Pincode"]);
                        cmbNomIdType.SelectedValue = Convert.ToString(row["IdType"]);
                        strNewNominee2IdProof = cmbNomIdType.SelectedItem.Text;
                        strNewNominee2DOB = Convert.ToDateTime(row["DOB"]).ToString("dd-MM-yyyy");
                        strNewNominee2IdNumber = Convert.ToString(row["IdNumber"]);
                        if (Convert.ToString(row["IdType"]) == "E")
                        {
                            strNewNominee2IdNumber = Regex.Replace(strNewNominee2IdNumber, "^.+(....$)", "xxxxxxxx$1");
                        }
                        if (Convert.ToBoolean(row["ISMINOR"]))
                        {
                            strNewNomineeMinor2DOB = Convert.ToDateTime(row["DOB"]).ToString("dd-MM-yyyy");
                            strNewNominee2GdDescr = Convert.ToString(row["GdDescr"]);
                            strNewNominee2GdAddress = removingExtraCharacters((Convert.ToString(row["GdAdd1"]) + ", " + Convert.ToString(row["GdAdd2"]) + ", " + Convert.ToString(row["GdAdd3"]) + ", " + Convert.ToString(row["GdCity"]) + ", " + Convert.ToString(row["GdPincode"]) + ", " + Convert.ToString(row["GdState"]) + ", " + Convert.ToString(row["GdCountry"])).Replace("  ", ""), 255);
                            strNewNominee2GdPincode = Convert.ToString(row["GdPincode"]);
                            strNewNominee2GdMobile = Convert.ToString(row["GdMobile"]);
                            strNewNominee2GdEmail = Convert.ToString(row["GdEmail"]);
                            strNewNominee2GdRelation = Convert.ToString(row["GdRelation"]);
                            cmbNomMinorGuardianIdType.SelectedValue = Convert.ToString(row["GdIdType"]);
                            strNewNominee2GdIdProof = cmbNomMinorGuardianIdType.SelectedItem.Text;
                            strNewNominee2GDIdNumber = Convert.ToString(row["GdIdNumber"]);
                            if (Convert.ToString(row["GdIdType"]) == "E")
                            {
                                strNewNominee2GDIdNumber = Regex.Replace(strNewNominee2GDIdNumber, "^.+(....$)", "xxxxxxxx$1");
                            }
                        }
                    }
                    else if (dr_count == 3)
                    {
                        // Slot 3 repeats the same logic. Its address is built from the same seven
                        // columns.
                        strNewNominee3 = Convert.ToString(row["Descr"]);
                        strNewNominee3Addr = removingExtraCharacters((Convert.ToString(row["Add1"]) + ", " + Convert.ToString(row["Add2"]) + ", " + Convert.ToString(row["Add3"]) + ", " + Convert.ToString(row["City"]) + ", " + Convert.ToString(row["Pincode"]) + ", " + Convert.ToString(row["State"]) + ", " + Convert.ToString(row["Country"])).Replace("  ", ""), 255);
                        strNewNominee3Relation = Convert.ToString(row["Relation"]);
                        strNewNominee3Percent = Convert.ToString(row["Percent"]);
                        strNewNominee3Mobile = Convert.ToString(row["Mobile"]);
                        strNewNominee3Email = Convert.ToString(row["Email"]);
                        strNewNominee3Pincode = Convert.ToString(row["Pincode"]);
                        cmbNomIdType.SelectedValue = Convert.ToString(row["IdType"]);
                        strNewNominee3IdProof = cmbNomIdType.SelectedItem.Text;
                        strNewNominee3DOB = Convert.ToDateTime(row["DOB"]).ToString("dd-MM-yyyy");
                        strNewNominee3IdNumber = Convert.ToString(row["IdNumber"]);
                        if (Convert.ToString(row["IdType"]) == "E")
                        {
                            strNewNominee3IdNumber = Regex.Replace(strNewNominee3IdNumber, "^.+(....$)", "xxxxxxxx$1");
                        }
                        if (Convert.ToBoolean(row["ISMINOR"]))
                        {
                            strNewNomineeMinor3DOB = Convert.ToDateTime(row["DOB"]).ToString("dd-MM-yyyy");
                            strNewNominee3GdDescr = Convert.ToString(row["GdDescr"]);
                            strNewNominee3GdAddress = removingExtraCharacters((Convert.ToString(row["GdAdd1"]) + ", " + Convert.ToString(row["GdAdd2"]) + ", " + Convert.ToString(row["GdAdd3"]) + ", " + Convert.ToString(row["GdCity"]) + ", " + Convert.ToString(row["GdPincode"]) + ", " + Convert.ToString(row["GdState"]) + ", " + Convert.ToString(row["GdCountry"])).Replace("  ", ""), 255);
                            strNewNominee3GdPincode = Convert.ToString(row["GdPincode"]);
                            strNewNominee3GdMobile = Convert.ToString(row["GdMobile"]);
                            strNewNominee3GdEmail = Convert.ToString(row["GdEmail"]);
                            strNewNominee3GdRelation = Convert.ToString(row["GdRelation"]);
                            cmbNomMinorGuardianIdType.SelectedValue = Convert.ToString(row["GdIdType"]);
                            strNewNominee3GdIdProof = cmbNomMinorGuardianIdType.SelectedItem.Text;
                            strNewNominee3GDIdNumber = Convert.ToString(row["GdIdNumber"]);
                            if (Convert.ToString(row["GdIdType"]) == "E")
                            {
                                strNewNominee3GDIdNumber = Regex.Replace(strNewNominee3GDIdNumber, "^.+(....$)", "xxxxxxxx$1");
                            }
                        }
                    }
                }
            }

            /**  Replacing Nomination Form fields Variables
            ***/
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NominationUCC##", isChangesInNominee ? ssApp.oApp.SessionVars.UserName : string.Empty);
            // The form header (UCC, client name, DP client id) is filled from the session only
            // when nominees change; otherwise these tokens become empty.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NominationClientName##", isChangesInNominee ? ssApp.oApp.SessionVars.UserFullName : string.Empty);
            // A null or empty BenAcNum is normalised to "", so the token is always replaced with a
            // string.
            var bennacc = string.IsNullOrEmpty(ssApp.oApp.SessionVars.BenAcNum) ? "" : ssApp.oApp.SessionVars.BenAcNum;
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NominationDPClientId##", isChangesInNominee ? bennacc : string.Empty);
            // Existing nominee tokens are written as collected, with no "NA" fallback beyond
            // nominee 1's initial default.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee1Name##", strNominee1);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee1Address##", strNominee1Addr);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee1Relationship##", strNominee1Relation);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee1Percentage##", strNominee1Percent);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee2Name##", strNominee2);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee2Address##", strNominee2Addr);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee2Relationship##", strNominee2Relation);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee2Percentage##", strNominee2Percent);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee3Name##", strNominee3);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee3Address##", strNominee3Addr);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee3Relationship##", strNominee3Relation);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee3Percentage##", strNominee3Percent);
            // Core new-nominee fields fall back to "NA" when empty, so unused nominee rows read NA
            // instead of blank.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee1Name##", CommonFunctions.setEmptyDefaultValue(strNewNominee1, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee1Address##", CommonFunctions.setEmptyDefaultValue(strNewNominee1Addr, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee1Relationship##", CommonFunctions.setEmptyDefaultValue(strNewNominee1Relation, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee1Percentage##", CommonFunctions.setEmptyDefaultValue(strNewNominee1Percent, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee2Name##", CommonFunctions.setEmptyDefaultValue(strNewNominee2, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee2Address##", CommonFunctions.setEmptyDefaultValue(strNewNominee2Addr, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee2Relationship##", CommonFunctions.setEmptyDefaultValue(strNewNominee2Relation, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee2Percentage##", CommonFunctions.setEmptyDefaultValue(strNewNominee2Percent, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee3Name##", CommonFunctions.setEmptyDefaultValue(strNewNominee3, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee3Address##", CommonFunctions.setEmptyDefaultValue(strNewNominee3Addr, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee3Relationship##", CommonFunctions.setEmptyDefaultValue(strNewNominee3Relation, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee3Percentage##", CommonFunctions.setEmptyDefaultValue(strNewNominee3Percent, "NA"));
            // Contact, ID, DOB and guardian tokens are written as they are, so an unused slot or
            // an adult nominee's guardian fields print blank.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee1Mobile##", strNewNominee1Mobile);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee2Mobile##", strNewNominee2Mobile);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee3Mobile##", strNewNominee3Mobile);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee1Email##", strNewNominee1Email);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee2Email##", strNewNominee2Email);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee3Email##", strNewNominee3Email);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee1Pincode##", strNewNominee1Pincode);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee2Pincode##", strNewNominee2Pincode);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee3Pincode##", strNewNominee3Pincode);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee1IdProof##", strNewNominee1IdProof);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee2IdProof##", strNewNominee2IdProof);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee3IdProof##", strNewNominee3IdProof);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee1DOB##", strNewNominee1DOB);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee2DOB##", strNewNominee2DOB);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee3DOB##", strNewNominee3DOB);
            // Minor-DOB tokens repeat the nominee's DOB in the minor section and are set only for
            // minors, leaving that section blank otherwise.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNomineeMinor1DOB##", strNewNomineeMinor1DOB);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNomineeMinor2DOB##", strNewNomineeMinor2DOB);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNomineeMinor3DOB##", strNewNomineeMinor3DOB);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee1GdDescr##", strNewNominee1GdDescr);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee2GdDescr##", strNewNominee2GdDescr);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee3GdDescr##", strNewNominee3GdDescr);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee1GdAddress##", strNewNominee1GdAddress);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee2GdAddress##", strNewNominee2GdAddress);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee3GdAddress##", strNewNominee3GdAddress);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee1GdPincode##", strNewNominee1GdPincode);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee2GdPincode##", strNewNominee2GdPincode);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee3GdPincode##", strNewNominee3GdPincode);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee1GdMobile##", strNewNominee1GdMobile);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee2GdMobile##", strNewNominee2GdMobile);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee3GdMobile##", strNewNominee3GdMobile);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee1GdEmail##", strNewNominee1GdEmail);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee2GdEmail##", strNewNominee2GdEmail);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee3GdEmail##", strNewNominee3GdEmail);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee1GdRelation##", strNewNominee1GdRelation);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee2GdRelation##", strNewNominee2GdRelation);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee3GdRelation##", strNewNominee3GdRelation);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee1GdIdProof##", strNewNominee1GdIdProof);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee2GdIdProof##", strNewNominee2GdIdProof);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee3GdIdProof##", strNewNominee3GdIdProof);
            // ID numbers here are already masked when their type is "E"; other types print in
            // full.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee1IdNumber##", strNewNominee1IdNumber);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee2IdNumber##", strNewNominee2IdNumber);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee3IdNumber##", strNewNominee3IdNumber);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee1GDIdNumber##", strNewNominee1GDIdNumber);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee2GDIdNumber##", strNewNominee2GDIdNumber);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee3GDIdNumber##", strNewNominee3GDIdNumber);
            // The nomination date appears only on a nominee change, so an opt-out-only request
            // leaves this form's date empty.
            if (isChangesInNominee)
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NominationDate##", cDate);
            else
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NominationDate##", "");
        }
        /// <summary>
        /// Fills the opt-out section from the session when isOptoutNomination is true, and writes
        /// "NA" to every opt-out token otherwise.
        /// </summary>
        private void replaceOptoutNominationVariables(Body body, String cDate, Boolean isOptoutNomination)
        {
            if (isOptoutNomination)
            {
                // Login name, full name and cDate identify the client on the opt-out declaration.
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##OptoutNominationUCC##", ssApp.oApp.SessionVars.UserName);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##OptoutNominationName##", ssApp.oApp.SessionVars.UserFullName);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##OptOutNominationDate##", cDate);
                // An empty or null BenAcNum prints as empty text rather than being left
                // unresolved.
                var bennacc = string.IsNullOrEmpty(ssApp.oApp.SessionVars.BenAcNum) ? "" : ssApp.oApp.SessionVars.BenAcNum;
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##OptoutNominationDPClientId##", bennacc);
                // This writes typeOptoutNomination into the first new-nominee name. It takes
                // effect only if the token is still present, meaning this method must run before
                // replaceNomineeVariables writes "NA" or a real name there.
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee1Name##", typeOptoutNomination);
            }
            else
            {
                // When there is no opt-out, every opt-out token reads "NA", and
                // ##NewNominee1Name## is left for replaceNomineeVariables to fill.
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##OptoutNominationUCC##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##OptoutNominationName##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##OptOutNominationDate##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##OptoutNominationDPClientId##", "NA");
            }
        }
    }
}
