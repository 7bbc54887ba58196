/*
 * Fills the bank-account placeholders of an open Word form with the client's current and edited
 * bank accounts. The method reads the existing accounts from getBanksTable and the edited list
 * from Session["dtBanks"]. In each list, the row whose TYPE equals selectPrimary feeds the primary
 * tokens and every other row feeds a numbered secondary slot. Each "##...##" token is replaced
 * through the Word macro named replaceText, run by wordApp.Run. The order of steps matters:
 * numbered secondary slots are filled first, then the primary tokens, and a final sweep over slots
 * 0 to 5 wipes the leftover tokens.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using System.Data;
using System.Data.OleDb;
using System.Net.Http;
using Microsoft.Office.Interop.Word;
using System.Data.SqlClient;
using Owin;

namespace Connect_DotNet.ReKYC
{
    public partial class accountModification : commonPageClass
    {
        /// <summary>
        /// When isChangesInBank is false, neither table is read, so every existing-bank token ends
        /// up empty and every new-bank token gets "NA" or its setEmptyDefaultValue result.
        /// </summary>
        private void replaceBankVariables(Microsoft.Office.Interop.Word.Application wordApp, bool isChangesInBank)
        {
            //banks modidfication
            string newPrimaryBankType = "";
            // These stay empty if no row's TYPE matches selectPrimary, and are then written out as
            // empty or handed to setEmptyDefaultValue with "NA" further down.
            string newPrimaryBankName = "";
            string newPrimaryBankMICR = "";
            string newPrimaryBankRTGS = "";
            string newPrimaryBankACNO = "";
            string newPrimaryBankACName = "";

            string newSecondaryBank1Type = "";
            string newSecondaryBank1BankName = "";
            string newSecondaryBank1MICR = "";
            string newSecondaryBank1RTGS = "";
            string newSecondaryBank1ACNO = "";
            string newSecondaryBank1ACName = "";

            string existingPrimaryBankType = "";
            string existingPrimaryBankName = "";
            string existingPrimaryBankMICR = "";
            string existingPrimaryBankRTGS = "";
            string existingPrimaryBankACNO = "";
            string existingPrimaryBankACName = "";

            if (isChangesInBank)
            {
                // The row order of this table decides which existing secondary account lands in
                // which numbered slot.
                DataTable dtBankFor1DP = getBanksTable("");

                int secondaryBankCounter = 0;

                foreach (DataRow dr in dtBankFor1DP.Rows)
                {
                    // Each matching row overwrites all six primary fields, so if several rows
                    // match selectPrimary the last one wins.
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
                        // The counter is raised before use, so numbering starts at 1: if the
                        // second and third rows are secondary, they fill the
                        // ##ExistingSecondaryBank1...## and ##ExistingSecondaryBank2...## tokens.
                        secondaryBankCounter++;

                        wordApp.Run("replaceText", "##ExistingSecondaryBank" + secondaryBankCounter.ToString() + "Type##", Convert.ToString(dr["TYPE"]));
                        wordApp.Run("replaceText", "##ExistingSecondaryBank" + secondaryBankCounter.ToString() + "BankName##", Convert.ToString(dr["BANK"]));
                        wordApp.Run("replaceText", "##ExistingSecondaryBank" + secondaryBankCounter.ToString() + "MICR##", Convert.ToString(dr["MICR"]));
                        wordApp.Run("replaceText", "##ExistingSecondaryBank" + secondaryBankCounter.ToString() + "RTGS##", Convert.ToString(dr["RTGS"]));
                        wordApp.Run("replaceText", "##ExistingSecondaryBank" + secondaryBankCounter.ToString() + "ACNO##", Convert.ToString(dr["ACNO"]));
                        wordApp.Run("replaceText", "##ExistingSecondaryBank" + secondaryBankCounter.ToString() + "ACName##", Convert.ToString(dr["CLIENTNAME"]));
                    }
                }

                // This session table carries the user's edited bank list, including the rows they
                // marked for removal.
                DataTable dtTempBanksFor1DP = Session["dtBanks"] as DataTable;

                // Rows with modStatus 'Remove' are dropped, so removed accounts never appear among
                // the new banks; rows with any other status stay.
                DataRow[] drTempBanksFor1DP = dtTempBanksFor1DP.Select("modStatus <> 'Remove'");

                // This counter is separate from the existing-bank one, so new secondary slots are
                // numbered from 1 on their own, whatever the number of existing secondaries.
                int newSecondaryBankCounter = 0;

                foreach (DataRow dr in drTempBanksFor1DP)
                {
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
                        newSecondaryBankCounter++;

                        wordApp.Run("replaceText", "##NewSecondaryBank" + newSecondaryBankCounter.ToString() + "Type##", Convert.ToString(dr["TYPE"]));
                        wordApp.Run("replaceText", "##NewSecondaryBank" + newSecondaryBankCounter.ToString() + "BankName##", Convert.ToString(dr["BANK"]));
                        wordApp.Run("replaceText", "##NewSecondaryBank" + newSecondaryBankCounter.ToString() + "MICR##", Convert.ToString(dr["MICR"]));
                        wordApp.Run("replaceText", "##NewSecondaryBank" + newSecondaryBankCounter.ToString() + "RTGS##", Convert.ToString(dr["RTGS"]));
                        wordApp.Run("replaceText", "##NewSecondaryBank" + newSecondaryBankCounter.ToString() + "ACNO##", Convert.ToString(dr["ACNO"]));
                        wordApp.Run("replaceText", "##NewSecondaryBank" + newSecondaryBankCounter.ToString() + "ACName##", Convert.ToString(dr["CLIENTNAME"]));
                    }
                }
            }

            //Existing Banks

            wordApp.Run("replaceText", "##ExistingPrimaryBankType##", existingPrimaryBankType);
            wordApp.Run("replaceText", "##ExistingPrimaryBankName##", existingPrimaryBankName);
            wordApp.Run("replaceText", "##ExistingPrimaryBankMICR##", existingPrimaryBankMICR);
            wordApp.Run("replaceText", "##ExistingPrimaryBankRTGS##", existingPrimaryBankRTGS);
            wordApp.Run("replaceText", "##ExistingPrimaryBankACNO##", existingPrimaryBankACNO);
            wordApp.Run("replaceText", "##ExistingPrimaryBankACName##", existingPrimaryBankACName);

            //New Banks
            wordApp.Run("replaceText", "##NewPrimaryBankType##", CommonFunctions.setEmptyDefaultValue(newPrimaryBankType, "NA"));
            // Only the new primary fields go through setEmptyDefaultValue with "NA", while the
            // existing primary fields are written as they are, possibly empty.
            wordApp.Run("replaceText", "##NewPrimaryBankName##", CommonFunctions.setEmptyDefaultValue(newPrimaryBankName, "NA"));
            wordApp.Run("replaceText", "##NewPrimaryBankMICR##", CommonFunctions.setEmptyDefaultValue(newPrimaryBankMICR, "NA"));
            wordApp.Run("replaceText", "##NewPrimaryBankRTGS##", CommonFunctions.setEmptyDefaultValue(newPrimaryBankRTGS, "NA"));
            wordApp.Run("replaceText", "##NewPrimaryBankACNO##", CommonFunctions.setEmptyDefaultValue(newPrimaryBankACNO, "NA"));
            wordApp.Run("replaceText", "##NewPrimaryBankACName##", CommonFunctions.setEmptyDefaultValue(newPrimaryBankACName, "NA"));
            // This sweep must run after the numbered filling, because it relies on filled tokens
            // no longer matching once replaced. For example, with two existing secondaries in
            // slots 1 and 2, only the tokens for slots 0, 3, 4 and 5 are still present to be wiped
            // here. Run earlier, it would wipe every slot before any data was written.
            for (int i = 0; i <= 5; i++)
            {
                // Unused existing slots become empty text, so the form shows no account there.
                wordApp.Run("replaceText", "##ExistingSecondaryBank" + i.ToString() + "Type##", string.Empty);
                wordApp.Run("replaceText", "##ExistingSecondaryBank" + i.ToString() + "BankName##", string.Empty);
                wordApp.Run("replaceText", "##ExistingSecondaryBank" + i.ToString() + "MICR##", string.Empty);
                wordApp.Run("replaceText", "##ExistingSecondaryBank" + i.ToString() + "RTGS##", string.Empty);
                wordApp.Run("replaceText", "##ExistingSecondaryBank" + i.ToString() + "ACNO##", string.Empty);
                wordApp.Run("replaceText", "##ExistingSecondaryBank" + i.ToString() + "ACName##", string.Empty);

                // Unused new slots get "NA" instead of empty text, matching how a missing new
                // primary is shown.
                wordApp.Run("replaceText", "##NewSecondaryBank" + i.ToString() + "Type##", "NA");
                wordApp.Run("replaceText", "##NewSecondaryBank" + i.ToString() + "BankName##", "NA");
                wordApp.Run("replaceText", "##NewSecondaryBank" + i.ToString() + "MICR##", "NA");
                wordApp.Run("replaceText", "##NewSecondaryBank" + i.ToString() + "RTGS##", "NA");
                wordApp.Run("replaceText", "##NewSecondaryBank" + i.ToString() + "ACNO##", "NA");
                wordApp.Run("replaceText", "##NewSecondaryBank" + i.ToString() + "ACName##", "NA");
            }
        }
    }
}
