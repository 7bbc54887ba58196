/*
 * Fills the nomination placeholders of an open Word document through its replaceText macro, with
 * three slots for existing nominees and three for new ones. Existing nominees come from
 * getNomineesTable when nominees change or nomination is opted out. New ones come from the
 * session's dtNominees table, only when nominees change, and rows marked Remove are skipped. Two
 * page dropdowns act as a lookup from stored id-type codes to display text, and they keep the last
 * nominee's selection afterwards. Every listed token is replaced on each call, with blank or NA
 * text where a slot has no data.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using Microsoft.Office.Interop.Word;
using DevExpress.Web;

using SavedValues = System.Collections.Generic.Dictionary<string, string>;
namespace Connect_DotNet.ReKYC
{
    public partial class accountModification : commonPageClass
    {

        /// <summary>
        /// cDate is written only to the nomination date token, and only when isChangesInNominee is
        /// true. isOptoutNomination alone fills just the existing-nominee slots. For example, an
        /// opt-out with no nominee change writes the existing names, leaves every new slot blank or
        /// NA, and gives empty UCC, client name, DP client id and date.
        /// </summary>
        void replaceNomineeVariables(Microsoft.Office.Interop.Word.Application wordApp, string cDate, Boolean isChangesInNominee, Boolean isOptoutNomination)
        {
            // Only the first existing slot starts as "NA"; slots two and three start blank. A
            // client with no nominee on record therefore shows NA once, not three times. Every
            // new-nominee value starts blank and gets a default only where it is written to the
            // document.
            string ExistingName1 = "NA";
            string ExistingAdd1 = "NA";
            string ExistingRel1 = "NA";
            string ExistingPer1 = "NA";
            string ExistingName2 = "";
            string ExistingAdd2 = "";
            string ExistingRel2 = "";
            string ExistingPer2 = "";
            string ExistingName3 = "";
            string ExistingAdd3 = "";
            string ExistingRel3 = "";
            string ExistingPer3 = "";
            string NewName1 = "";
            string NewName2 = "";
            string NewName3 = "";
            string NewAdd1 = "";
            string NewAdd2 = "";
            string NewAdd3 = "";
            string NewRel1 = "";
            string NewRel2 = "";
            string NewRel3 = "";
            string NewPer1 = "";
            string NewPer2 = "";
            string NewPer3 = "";
            string NewMob1 = "";
            string NewMob2 = "";
            string NewMob3 = "";
            string NewMail1 = "";
            string NewMail2 = "";
            string NewMail3 = "";
            string NewPin1 = "";
            string NewPin2 = "";
            string NewPin3 = "";
            string NewIdProof1 = "";
            string NewIdProof2 = "";
            string NewIdProof3 = "";
            string NewDOB1 = "";
            string NewDOB2 = "";
            string NewDOB3 = "";
            string NewDOBMinor1 = "";
            string NewDOBMinor2 = "";
            string NewDOBMinor3 = "";
            string NewGrdName1 = "";
            string NewGrdName2 = "";
            string NewGrdName3 = "";
            string NewGrdDOB1 = "";
            string NewGrdDOB2 = "";
            string NewGrdDOB3 = "";
            string NewGrdAdd1 = "";
            string NewGrdAdd2 = "";
            string NewGrdAdd3 = "";
            string NewGrdPin1 = "";
            string NewGrdPin2 = "";
            string NewGrdPin3 = "";
            string NewGrdMob1 = "";
            string NewGrdMob2 = "";
            string NewGrdMob3 = "";
            string NewGrdEmail1 = "";
            string NewGrdEmail2 = "";
            string NewGrdEmail3 = "";
            string NewGrdRel1 = "";
            string NewGrdRel2 = "";
            string NewGrdRel3 = "";
            string NewGrdIdProof1 = "";
            string NewGrdIdProof2 = "";
            string NewGrdIdProof3 = "";
            if ((isChangesInNominee) || (isOptoutNomination))
            {
                DataTable dtNominees = getNomineesTable();
                // Rows are numbered in the order getNomineesTable returns them. Only the first
                // three fill slots; any further rows are still walked but change nothing.
                int i = 0;
                foreach (DataRow row in dtNominees.Rows)
                {
                    i += 1;
                    if (i == 1)
                    {
                        ExistingName1 = Convert.ToString(row["Descr"]);
                        // The seven address parts are joined with ", " and each run of two spaces
                        // is deleted before removingExtraCharacters gets the text with 255. Blank
                        // parts keep their separators: Add1 "Flat 2" with Add2 and Add3 empty
                        // gives "Flat 2, , , City, ..." as the start of the address.
                        ExistingAdd1 = removingExtraCharacters((Convert.ToString(row["Add1"]) + ", " + Convert.ToString(row["Add2"]) + ", " + Convert.ToString(row["Add3"]) + ", " + Convert.ToString(row["City"]) + ", " + Convert.ToString(row["Pincode"]) + ", " + Convert.ToString(row["State"]) + ", " + Convert.ToString(row["Country"])).Replace("  ", ""), 255);
                        ExistingRel1 = Convert.ToString(row["Relation"]);
                        ExistingPer1 = Convert.ToString(row["Percent"]);

                    }
                    else if (i == 2)
                    {
                        ExistingName2 = Convert.ToString(row["Descr"]);
                        ExistingAdd2 = removingExtraCharacters((Convert.ToString(row["Add1"]) + ", " + Convert.ToString(row["Add2"]) + ", " + Convert.ToString(row["Add3"]) + ", " + Convert.ToString(row["City"]) + ", " + Convert.ToString(row["Pincode"]) + ", " + Convert.ToString(row["State"]) + ", " + Convert.ToString(row["Country"])).Replace("  ", ""), 255);
                        ExistingRel2 = Convert.ToString(row["Relation"]);
                        ExistingPer2 = Convert.ToString(row["Percent"]);
                    }
                    else if (i == 3)
                    {
                        ExistingName3 = Convert.ToString(row["Descr"]);
                        ExistingAdd3 = removingExtraCharacters((Convert.ToString(row["Add1"]) + ", " + Convert.ToString(row["Add2"]) + ", " + Convert.ToString(row["Add3"]) + ", " + Convert.ToString(row["City"]) + ", " + Convert.ToString(row["Pincode"]) + ", " + Convert.ToString(row["State"]) + ", " + Convert.ToString(row["Country"])).Replace("  ", ""), 255);
                        ExistingRel3 = Convert.ToString(row["Relation"]);
                        ExistingPer3 = Convert.ToString(row["Percent"]);
                    }
                }
            }

            if (isChangesInNominee)
            {
                // The pending nominee list is kept in session, with each row's modStatus. It is
                // only read here, never changed.
                DataTable dt = (DataTable)Session["dtNominees"];
                // Rows whose modStatus is Remove are left out, and slots are numbered over the
                // kept rows in table order. With rows A (Remove), B and C, B fills slot 1, C fills
                // slot 2 and slot 3 stays blank. Existing and new slots are filled independently,
                // so the same slot number need not be the same person.
                DataRow[] dr = dt.Select("modStatus <> 'Remove'");
                int nomineeIndex = 0;
                foreach (DataRow row in dr)
                {
                    nomineeIndex += 1;
                    if (nomineeIndex == 1)
                    {
                        NewName1 = Convert.ToString(row["Descr"]);
                        NewAdd1 = removingExtraCharacters((Convert.ToString(row["Add1"]) + ", " + Convert.ToString(row["Add2"]) + ", " + Convert.ToString(row["Add3"]) + ", " + Convert.ToString(row["City"]) + ", " + Convert.ToString(row["Pincode"]) + ", " + Convert.ToString(row["State"]) + ", " + Convert.ToString(row["Country"])).Replace("  ", ""), 255);
                        NewRel1 = Convert.ToString(row["Relation"]);
                        NewPer1 = Convert.ToString(row["Percent"]);
                        NewMob1 = Convert.ToString(row["Mobile"]);
                        NewMail1 = Convert.ToString(row["Email"]);
                        NewPin1 = Convert.ToString(row["Pincode"]);
                        // The stored IdType code becomes display text by selecting it in
                        // cmbNomIdType and reading the selected item's text, so the control keeps
                        // this selection afterwards. The guardian id type is looked up the same
                        // way through cmbNomMinorGuardianIdType.
                        cmbNomIdType.SelectedValue = Convert.ToString(row["IdType"]);
                        NewIdProof1 = cmbNomIdType.SelectedItem.Text;
                        // DOB must convert: a value Convert.ToDateTime cannot read, DBNull
                        // included, throws before any token of this method is replaced. Dates
                        // print day-month-year, so 7 January 2015 gives "07-01-2015".
                        NewDOB1 = Convert.ToDateTime(row["DOB"]).ToString("dd-MM-yyyy");
                        //minor
                        if (Convert.ToBoolean(row["ISMINOR"]))
                        {
                            // For a minor, the same DOB is written again into the minor date slot,
                            // so both date tokens show one date. For an adult, the minor-date and
                            // guardian slots stay blank.
                            NewDOBMinor1 = Convert.ToDateTime(row["DOB"]).ToString("dd-MM-yyyy");
                            NewGrdName1 = Convert.ToString(row["GdDescr"]);
                            // The guardian address is built like the nominee address, from the
                            // Gd-prefixed columns, including the removal of double spaces.
                            NewGrdAdd1 = removingExtraCharacters((Convert.ToString(row["GdAdd1"]) + ", " + Convert.ToString(row["GdAdd2"]) + ", " + Convert.ToString(row["GdAdd3"]) + ", " + Convert.ToString(row["GdCity"]) + ", " + Convert.ToString(row["GdPincode"]) + ", " + Convert.ToString(row["GdState"]) + ", " + Convert.ToString(row["GdCountry"])).Replace("  ", ""), 255);
                            NewGrdPin1 = Convert.ToString(row["GdPincode"]);
                            NewGrdMob1 = Convert.ToString(row["GdMobile"]);
                            NewGrdEmail1 = Convert.ToString(row["GdEmail"]);
                            NewGrdRel1 = Convert.ToString(row["GdRelation"]);
                            cmbNomMinorGuardianIdType.SelectedValue = Convert.ToString(row["GdIdType"]);
                            NewGrdIdProof1 = cmbNomMinorGuardianIdType.SelectedItem.Text;
                        }

                    }
                    else if (nomineeIndex == 2)
                    {
                        // Slots two and three repeat slot one's reads into their own variables. A
                        // change to a column name or a format must be made in all three branches,
                        // or the slots will differ.
                        NewName2 = Convert.ToString(row["Descr"]);
                        NewAdd2 = removingExtraCharacters((Convert.ToString(row["Add1"]) + ", " + Convert.ToString(row["Add2"]) + ", " + Convert.ToString(row["Add3"]) + ", " + Convert.ToString(row["City"]) + ", " + Convert.ToString(row["Pincode"]) + ", " + Convert.ToString(row["State"]) + ", " + Convert.ToString(row["Country"])).Replace("  ", ""), 255);
                        NewRel2 = Convert.ToString(row["Relation"]);
                        NewPer2 = Convert.ToString(row["Percent"]);
                        NewMob2 = Convert.ToString(row["Mobile"]);
                        NewMail2 = Convert.ToString(row["Email"]);
                        NewPin2 = Convert.ToString(row["Pincode"]);
                        cmbNomIdType.SelectedValue = Convert.ToString(row["IdType"]);
                        NewIdProof2 = cmbNomIdType.SelectedItem.Text;
                        NewDOB2 = Convert.ToDateTime(row["DOB"]).ToString("dd-MM-yyyy");
                        //minor
                        if (Convert.ToBoolean(row["ISMINOR"]))
                        {
                            NewDOBMinor2 = Convert.ToDateTime(row["DOB"]).ToString("dd-MM-yyyy");
                            NewGrdName2 = Convert.ToString(row["GdDescr"]);
                            NewGrdAdd2 = removingExtraCharacters((Convert.ToString(row["GdAdd1"]) + ", " + Convert.ToString(row["GdAdd2"]) + ", " + Convert.ToString(row["GdAdd3"]) + ", " + Convert.ToString(row["GdCity"]) + ", " + Convert.ToString(row["GdPincode"]) + ", " + Convert.ToString(row["GdState"]) + ", " + Convert.ToString(row["GdCountry"])).Replace("  ", ""), 255);
                            NewGrdPin2 = Convert.ToString(row["GdPincode"]);
                            NewGrdMob2 = Convert.ToString(row["GdMobile"]);
                            NewGrdEmail2 = Convert.ToString(row["GdEmail"]);
                            NewGrdRel2 = Convert.ToString(row["GdRelation"]);
                            cmbNomMinorGuardianIdType.SelectedValue = Convert.ToString(row["GdIdType"]);
                            NewGrdIdProof2 = cmbNomMinorGuardianIdType.SelectedItem.Text;
                        }
                    }
                    else if (nomineeIndex == 3)
                    {
                        NewName3 = Convert.ToString(row["Descr"]);
                        NewAdd3 = removingExtraCharacters((Convert.ToString(row["Add1"]) + ", " + Convert.ToString(row["Add2"]) + ", " + Convert.ToString(row["Add3"]) + ", " + Convert.ToString(row["City"]) + ", " + Convert.ToString(row["Pincode"]) + ", " + Convert.ToString(row["State"]) + ", " + Convert.ToString(row["Country"])).Replace("  ", ""), 255);
                        NewRel3 = Convert.ToString(row["Relation"]);
                        NewPer3 = Convert.ToString(row["Percent"]);
                        NewMob3 = Convert.ToString(row["Mobile"]);
                        NewMail3 = Convert.ToString(row["Email"]);
                        NewPin3 = Convert.ToString(row["Pincode"]);
                        cmbNomIdType.SelectedValue = Convert.ToString(row["IdType"]);
                        NewIdProof3 = cmbNomIdType.SelectedItem.Text;
                        NewDOB3 = Convert.ToDateTime(row["DOB"]).ToString("dd-MM-yyyy");
                        //minor
                        if (Convert.ToBoolean(row["ISMINOR"]))
                        {
                            NewDOBMinor3 = Convert.ToDateTime(row["DOB"]).ToString("dd-MM-yyyy");
                            NewGrdName3 = Convert.ToString(row["GdDescr"]);
                            NewGrdAdd3 = removingExtraCharacters((Convert.ToString(row["GdAdd1"]) + ", " + Convert.ToString(row["GdAdd2"]) + ", " + Convert.ToString(row["GdAdd3"]) + ", " + Convert.ToString(row["GdCity"]) + ", " + Convert.ToString(row["GdPincode"]) + ", " + Convert.ToString(row["GdState"]) + ", " + Convert.ToString(row["GdCountry"])).Replace("  ", ""), 255);
                            NewGrdPin3 = Convert.ToString(row["GdPincode"]);
                            NewGrdMob3 = Convert.ToString(row["GdMobile"]);
                            NewGrdEmail3 = Convert.ToString(row["GdEmail"]);
                            NewGrdRel3 = Convert.ToString(row["GdRelation"]);
                            cmbNomMinorGuardianIdType.SelectedValue = Convert.ToString(row["GdIdType"]);
                            NewGrdIdProof3 = cmbNomMinorGuardianIdType.SelectedItem.Text;
                        }
                    }
                }
            }

            // The header fields are filled only for a nominee change. On an opt-out alone they are
            // replaced with empty text, so the tokens still disappear from the document.
            wordApp.Run("replaceText", "##NominationUCC##", (isChangesInNominee ? ssApp.oApp.SessionVars.UserName : string.Empty));
            wordApp.Run("replaceText", "##NominationClientName##", (isChangesInNominee ? ssApp.oApp.SessionVars.UserFullName : string.Empty));

            // A null or empty beneficiary account number becomes an empty string before it is
            // written.
            var ClientBenAcNum = string.IsNullOrEmpty(ssApp.oApp.SessionVars.BenAcNum) ? "" : ssApp.oApp.SessionVars.BenAcNum;
            wordApp.Run("replaceText", "##NominationDPClientId##", (isChangesInNominee ? ClientBenAcNum : string.Empty));

            // Existing values are written exactly as read, with no default applied. With fewer
            // than three nominees on record, slot one shows NA and the unused later slots stay
            // blank.
            wordApp.Run("replaceText", "##ExistingNominee1Name##", ExistingName1);
            wordApp.Run("replaceText", "##ExistingNominee1Address##", ExistingAdd1);
            wordApp.Run("replaceText", "##ExistingNominee1Relationship##", ExistingRel1);
            wordApp.Run("replaceText", "##ExistingNominee1Percentage##", ExistingPer1);
            wordApp.Run("replaceText", "##ExistingNominee2Name##", ExistingName2);
            wordApp.Run("replaceText", "##ExistingNominee2Address##", ExistingAdd2);
            wordApp.Run("replaceText", "##ExistingNominee2Relationship##", ExistingRel2);
            wordApp.Run("replaceText", "##ExistingNominee2Percentage##", ExistingPer2);
            wordApp.Run("replaceText", "##ExistingNominee3Name##", ExistingName3);
            wordApp.Run("replaceText", "##ExistingNominee3Address##", ExistingAdd3);
            wordApp.Run("replaceText", "##ExistingNominee3Relationship##", ExistingRel3);
            wordApp.Run("replaceText", "##ExistingNominee3Percentage##", ExistingPer3);


            // The name, address, relationship and percentage of new nominees go through
            // setEmptyDefaultValue with "NA". The contact, identity, date and guardian tokens
            // further down are written as they stand, so they may be blank.
            wordApp.Run("replaceText", "##NewNominee1Name##", CommonFunctions.setEmptyDefaultValue(NewName1, "NA"));
            wordApp.Run("replaceText", "##NewNominee1Address##", CommonFunctions.setEmptyDefaultValue(NewAdd1, "NA"));
            wordApp.Run("replaceText", "##NewNominee1Relationship##", CommonFunctions.setEmptyDefaultValue(NewRel1, "NA"));
            wordApp.Run("replaceText", "##NewNominee1Percentage##", CommonFunctions.setEmptyDefaultValue(NewPer1, "NA"));

            wordApp.Run("replaceText", "##NewNominee2Name##", CommonFunctions.setEmptyDefaultValue(NewName2, "NA"));
            wordApp.Run("replaceText", "##NewNominee2Address##", CommonFunctions.setEmptyDefaultValue(NewAdd2, "NA"));
            wordApp.Run("replaceText", "##NewNominee2Relationship##", CommonFunctions.setEmptyDefaultValue(NewRel2, "NA"));
            wordApp.Run("replaceText", "##NewNominee2Percentage##", CommonFunctions.setEmptyDefaultValue(NewPer2, "NA"));

            wordApp.Run("replaceText", "##NewNominee3Name##", CommonFunctions.setEmptyDefaultValue(NewName3, "NA"));
            wordApp.Run("replaceText", "##NewNominee3Address##", CommonFunctions.setEmptyDefaultValue(NewAdd3, "NA"));
            wordApp.Run("replaceText", "##NewNominee3Relationship##", CommonFunctions.setEmptyDefaultValue(NewRel3, "NA"));
            wordApp.Run("replaceText", "##NewNominee3Percentage##", CommonFunctions.setEmptyDefaultValue(NewPer3, "NA"));

            wordApp.Run("replaceText", "##NewNominee1Mobile##", NewMob1);
            wordApp.Run("replaceText", "##NewNominee2Mobile##", NewMob2);
            wordApp.Run("replaceText", "##NewNominee3Mobile##", NewMob3);
            wordApp.Run("replaceText", "##NewNominee1Email##", NewMail1);
            wordApp.Run("replaceText", "##NewNominee2Email##", NewMail2);
            wordApp.Run("replaceText", "##NewNominee3Email##", NewMail3);
            wordApp.Run("replaceText", "##NewNominee1Pincode##", NewPin1);
            wordApp.Run("replaceText", "##NewNominee2Pincode##", NewPin2);
            wordApp.Run("replaceText", "##NewNominee3Pincode##", NewPin3);
            wordApp.Run("replaceText", "##NewNominee1IdProof##", NewIdProof1);
            wordApp.Run("replaceText", "##NewNominee2IdProof##", NewIdProof2);
            wordApp.Run("replaceText", "##NewNominee3IdProof##", NewIdProof3);
            wordApp.Run("replaceText", "##NewNominee1DOB##", NewDOB1);
            wordApp.Run("replaceText", "##NewNominee2DOB##", NewDOB2);
            wordApp.Run("replaceText", "##NewNominee3DOB##", NewDOB3);
            // Minor-date and guardian tokens carry data only for nominees flagged ISMINOR. For
            // adult nominees and unused slots they are replaced with empty text.
            wordApp.Run("replaceText", "##NewNomineeMinor1DOB##", NewDOBMinor1);
            wordApp.Run("replaceText", "##NewNomineeMinor2DOB##", NewDOBMinor2);
            wordApp.Run("replaceText", "##NewNomineeMinor3DOB##", NewDOBMinor3);
            wordApp.Run("replaceText", "##NewNominee1GdDescr##", NewGrdName1);
            wordApp.Run("replaceText", "##NewNominee2GdDescr##", NewGrdName2);
            wordApp.Run("replaceText", "##NewNominee3GdDescr##", NewGrdName3);
            wordApp.Run("replaceText", "##NewNominee1GdAddress##", NewGrdAdd1);
            wordApp.Run("replaceText", "##NewNominee2GdAddress##", NewGrdAdd2);
            wordApp.Run("replaceText", "##NewNominee3GdAddress##", NewGrdAdd3);
            wordApp.Run("replaceText", "##NewNominee1GdPincode##", NewGrdPin1);
            wordApp.Run("replaceText", "##NewNominee2GdPincode##", NewGrdPin2);
            wordApp.Run("replaceText", "##NewNominee3GdPincode##", NewGrdPin3);
            wordApp.Run("replaceText", "##NewNominee1GdMobile##", NewGrdMob1);
            wordApp.Run("replaceText", "##NewNominee2GdMobile##", NewGrdMob2);
            wordApp.Run("replaceText", "##NewNominee3GdMobile##", NewGrdMob3);
            wordApp.Run("replaceText", "##NewNominee1GdEmail##", NewGrdEmail1);
            wordApp.Run("replaceText", "##NewNominee2GdEmail##", NewGrdEmail2);
            wordApp.Run("replaceText", "##NewNominee3GdEmail##", NewGrdEmail3);
            wordApp.Run("replaceText", "##NewNominee1GdRelation##", NewGrdRel1);
            wordApp.Run("replaceText", "##NewNominee2GdRelation##", NewGrdRel2);
            wordApp.Run("replaceText", "##NewNominee3GdRelation##", NewGrdRel3);
            wordApp.Run("replaceText", "##NewNominee1GdIdProof##", NewGrdIdProof1);
            wordApp.Run("replaceText", "##NewNominee2GdIdProof##", NewGrdIdProof2);
            wordApp.Run("replaceText", "##NewNominee3GdIdProof##", NewGrdIdProof3);
            // The date is the caller's cDate for a nominee change and empty text otherwise, so the
            // token is replaced in both cases.
            if (isChangesInNominee)
            {
                wordApp.Run("replaceText", "##NominationDate##", cDate);
            }
            else
            {
                wordApp.Run("replaceText", "##NominationDate##", "");
            }

        }
    }
}
