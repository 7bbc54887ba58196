/*
 * Fills bank-detail placeholders in an open Word document with the client's bank accounts before
 * and after a modification. Each placeholder is swapped by running a macro named replaceText
 * through the Word application. Existing banks come from getBanksTable(""), and the edited list
 * comes from the session table "dtBanks". The row whose TYPE equals selectPrimary feeds the
 * primary-bank placeholders, and every other row feeds numbered secondary-bank placeholders. A
 * final pass then overwrites secondary placeholders that are still unfilled.
 */
using System;
using System.Data;

namespace Connect_DotNet.ReKYC
{
    public partial class accountModification : commonPageClass 
    {
        /// <summary>
        /// When isChangesInBank is false, both tables are skipped and only the primary and cleanup
        /// replacements run, so existing fields become empty strings and new fields are given "NA"
        /// as the fallback value.
        /// </summary>
        private void replaceBankVariables(Microsoft.Office.Interop.Word.Application wordApp, Boolean isChangesInBank)
        {
            // These stay empty unless a row matches selectPrimary, and they are still written out
            // below, so an unmatched primary leaves blank existing fields.
            string beforeBankType = "", beforeBankName = "", beforeBankMICR = "", beforeBankRTGS = "", beforeBankACNO = "", beforeBankACName = "";
            string afterBankType = "", afterBankName = "", afterBankMICR = "", afterBankRTGS = "", afterBankACNO = "", afterBankACName = "";
            if (isChangesInBank == true)
            {
                // Each row's columns go through Convert.ToString, so a DBNull cell becomes an
                // empty string rather than throwing.
                DataTable dtExisting = getBanksTable("");
                int existingCounter = 0;
                foreach (DataRow dr in dtExisting.Rows)
                {
                    // If more than one row matches selectPrimary, later rows overwrite earlier
                    // ones, so the last match wins.
                    if (Convert.ToString(dr["TYPE"]) == selectPrimary)
                    {
                        beforeBankType = Convert.ToString(dr["TYPE"]);
                        beforeBankName = Convert.ToString(dr["BANK"]);
                        beforeBankMICR = Convert.ToString(dr["MICR"]);
                        beforeBankRTGS = Convert.ToString(dr["RTGS"]);
                        beforeBankACNO = Convert.ToString(dr["ACNO"]);
                        beforeBankACName = Convert.ToString(dr["CLIENTNAME"]);
                    }
                    else
                    {
                        // Secondary slots are numbered from 1 in row order and skip the primary
                        // row. For example, with rows P (primary), A and B, A fills the
                        // ##ExistingSecondaryBank1...## placeholders and B fills the
                        // ##ExistingSecondaryBank2...## placeholders.
                        existingCounter = existingCounter + 1;
                        wordApp.Run("replaceText", "##ExistingSecondaryBank" + Convert.ToString(existingCounter) + "Type##", Convert.ToString(dr["TYPE"]));
                        wordApp.Run("replaceText", "##ExistingSecondaryBank" + Convert.ToString(existingCounter) + "BankName##", Convert.ToString(dr["BANK"]));
                        wordApp.Run("replaceText", "##ExistingSecondaryBank" + Convert.ToString(existingCounter) + "MICR##", Convert.ToString(dr["MICR"]));
                        wordApp.Run("replaceText", "##ExistingSecondaryBank" + Convert.ToString(existingCounter) + "RTGS##", Convert.ToString(dr["RTGS"]));
                        wordApp.Run("replaceText", "##ExistingSecondaryBank" + Convert.ToString(existingCounter) + "ACNO##", Convert.ToString(dr["ACNO"]));
                        wordApp.Run("replaceText", "##ExistingSecondaryBank" + Convert.ToString(existingCounter) + "ACName##", Convert.ToString(dr["CLIENTNAME"]));
                    }
                }
                // If the session holds no DataTable under this key, dt is null and the Select call
                // below throws.
                DataTable dt = Session["dtBanks"] as DataTable;
                // Rows marked for removal are left out, so the new-side slots show only the banks
                // that remain.
                DataRow[] results = dt.Select("modStatus <> 'Remove'");
                int counter = 0;
                foreach (DataRow dr in results)
                {
                    // This numbering is independent of the existing-bank counter, so after
                    // removals new slot 1 need not be the same account as existing slot 1.
                    if (Convert.ToString(dr["TYPE"]) == selectPrimary)
                    {
                        afterBankType = Convert.ToString(dr["TYPE"]);
                        afterBankName = Convert.ToString(dr["BANK"]);
                        afterBankMICR = Convert.ToString(dr["MICR"]);
                        afterBankRTGS = Convert.ToString(dr["RTGS"]);
                        afterBankACNO = Convert.ToString(dr["ACNO"]);
                        afterBankACName = Convert.ToString(dr["CLIENTNAME"]);
                    }
                    else
                    {
                        // The counter restarts at 1 for the new list, and its placeholders share
                        // the slot numbers but use the NewSecondaryBank prefix.
                        counter = counter + 1;
                        wordApp.Run("replaceText", "##NewSecondaryBank" + Convert.ToString(counter.ToString()) + "Type##", Convert.ToString(dr["TYPE"]));
                        wordApp.Run("replaceText", "##NewSecondaryBank" + Convert.ToString(counter.ToString()) + "BankName##", Convert.ToString(dr["BANK"]));
                        wordApp.Run("replaceText", "##NewSecondaryBank" + Convert.ToString(counter.ToString()) + "MICR##", Convert.ToString(dr["MICR"]));
                        wordApp.Run("replaceText", "##NewSecondaryBank" + Convert.ToString(counter.ToString()) + "RTGS##", Convert.ToString(dr["RTGS"]));
                        wordApp.Run("replaceText", "##NewSecondaryBank" + Convert.ToString(counter.ToString()) + "ACNO##", Convert.ToString(dr["ACNO"]));
                        wordApp.Run("replaceText", "##NewSecondaryBank" + Convert.ToString(counter.ToString()) + "ACName##", Convert.ToString(dr["CLIENTNAME"]));
                    }
                }
            }
            // These run on both paths, so the template's primary placeholders are always replaced.
            wordApp.Run("replaceText", "##ExistingPrimaryBankType##", beforeBankType);
            wordApp.Run("replaceText", "##ExistingPrimaryBankName##", beforeBankName);
            wordApp.Run("replaceText", "##ExistingPrimaryBankMICR##", beforeBankMICR);
            wordApp.Run("replaceText", "##ExistingPrimaryBankRTGS##", beforeBankRTGS);
            wordApp.Run("replaceText", "##ExistingPrimaryBankACNO##", beforeBankACNO);
            wordApp.Run("replaceText", "##ExistingPrimaryBankACName##", beforeBankACName);
            // Only the new-side values get the "NA" fallback, while the existing-side values are
            // written as they are.
            wordApp.Run("replaceText", "##NewPrimaryBankType##", CommonFunctions.setEmptyDefaultValue(afterBankType, "NA"));
            wordApp.Run("replaceText", "##NewPrimaryBankName##", CommonFunctions.setEmptyDefaultValue(afterBankName, "NA"));
            wordApp.Run("replaceText", "##NewPrimaryBankMICR##", CommonFunctions.setEmptyDefaultValue(afterBankMICR, "NA"));
            wordApp.Run("replaceText", "##NewPrimaryBankRTGS##", CommonFunctions.setEmptyDefaultValue(afterBankRTGS, "NA"));
            wordApp.Run("replaceText", "##NewPrimaryBankACNO##", CommonFunctions.setEmptyDefaultValue(afterBankACNO, "NA"));
            wordApp.Run("replaceText", "##NewPrimaryBankACName##", CommonFunctions.setEmptyDefaultValue(afterBankACName, "NA"));
            // This must run after the real replacements, because it overwrites any slot
            // placeholder still present and would otherwise wipe slots before they were filled. It
            // covers indexes 0 through 5, while the counters above start at 1. For example, with
            // two existing secondaries, slots 0, 3, 4 and 5 are blanked.
            for (int i = 0; i <= 5; i++)
            {
                wordApp.Run("replaceText", "##ExistingSecondaryBank" + Convert.ToString(i) + "Type##", "");
                wordApp.Run("replaceText", "##ExistingSecondaryBank" + Convert.ToString(i) + "BankName##", "");
                wordApp.Run("replaceText", "##ExistingSecondaryBank" + Convert.ToString(i) + "MICR##", "");
                wordApp.Run("replaceText", "##ExistingSecondaryBank" + Convert.ToString(i) + "RTGS##", "");
                wordApp.Run("replaceText", "##ExistingSecondaryBank" + Convert.ToString(i) + "ACNO##", "");
                wordApp.Run("replaceText", "##ExistingSecondaryBank" + Convert.ToString(i) + "ACName##", "");
                // Unused new-side slots read "NA", whereas unused existing-side slots above are
                // left blank.
                wordApp.Run("replaceText", "##NewSecondaryBank" + Convert.ToString(i) + "Type##", "NA");
                wordApp.Run("replaceText", "##NewSecondaryBank" + Convert.ToString(i) + "BankName##", "NA");
                wordApp.Run("replaceText", "##NewSecondaryBank" + Convert.ToString(i) + "MICR##", "NA");
                wordApp.Run("replaceText", "##NewSecondaryBank" + Convert.ToString(i) + "RTGS##", "NA");
                wordApp.Run("replaceText", "##NewSecondaryBank" + Convert.ToString(i) + "ACNO##", "NA");
                wordApp.Run("replaceText", "##NewSecondaryBank" + Convert.ToString(i) + "ACName##", "NA");
            }

        }
    }
}
