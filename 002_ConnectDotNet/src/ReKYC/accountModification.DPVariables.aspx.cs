/*
 * Fills the depository-account placeholders of an open Word document by running the document's
 * "replaceText" macro with a tag and a value. When isChangesInDP is true, existing accounts come
 * from getDPTable("") and new ones from the session table "dtDP", skipping rows marked Remove. A
 * row whose TYPE equals selectPrimary fills the primary slot, and every other row takes the next
 * numbered secondary slot. A final sweep then writes blanks or "NA" into the secondary tags still
 * left, so it must run after the numbered replacements.
 */
#region Using Directives

using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using Word = Microsoft.Office.Interop.Word;

#endregion

namespace Connect_DotNet.ReKYC
{
    public partial class accountModification : commonPageClass
    {
        /// <summary>
        /// Returns nothing; the changes are made in the document that wordApp holds.
        /// </summary>
        private void replaceDPVariables(Microsoft.Office.Interop.Word.Application wordApp, bool isChangesInDP)
        {
            // These stay empty unless a row matches selectPrimary; if several rows match, the last
            // one wins.
            string ExistingPrimaryDPType = "";
            string ExistingPrimaryDPName = "";
            string ExistingPrimaryDPID = "";
            string ExistingPrimaryDPCLIENTID = "";

            string NewPrimaryDPType = "";
            string NewPrimaryDPName = "";
            string NewPrimaryDPID = "";
            string NewPrimaryDPCLIENTID = "";

            if (isChangesInDP)
            {
                DataTable dtDPExisting = getDPTable("");


                // Counts only secondary rows, so slots start at 1: rows Primary, X, Y fill slot 1
                // with X and slot 2 with Y.
                int i = 0;
                foreach (DataRow dr in dtDPExisting.Rows)
                {
                    if (Convert.ToString(dr["TYPE"]) == selectPrimary)
                    {
                        ExistingPrimaryDPType = Convert.ToString(dr["TYPE"]);
                        ExistingPrimaryDPName = Convert.ToString(dr["DPName"]);
                        ExistingPrimaryDPID = Convert.ToString(dr["DPID"]);
                        ExistingPrimaryDPCLIENTID = Convert.ToString(dr["CLIENTID"]);
                    }
                    else
                    {
                        ++i;

                        // Once a tag is replaced it is gone from the document, so the later sweep
                        // cannot overwrite this value.
                        wordApp.Run("replaceText", "##ExistingSecondaryDP" + i.ToString() + "Type##", Convert.ToString(dr["TYPE"]));
                        wordApp.Run("replaceText", "##ExistingSecondaryDP" + i.ToString() + "DPName##", Convert.ToString(dr["DPName"]));
                        wordApp.Run("replaceText", "##ExistingSecondaryDP" + i.ToString() + "DPID##", Convert.ToString(dr["DPID"]));
                        wordApp.Run("replaceText", "##ExistingSecondaryDP" + i.ToString() + "CLIENTID##", Convert.ToString(dr["CLIENTID"]));
                    }
                }

                // Session["dtDP"] must hold a DataTable whenever isChangesInDP is true, because
                // Select is called on it directly.
                DataTable dt = Session["dtDP"] as DataTable;
                // Rows marked Remove are left out, so removed accounts never appear among the new
                // details.
                DataRow[] selectDPForRemove = dt.Select("modStatus <> 'Remove'");

                int l = 0;
                foreach (DataRow dr in selectDPForRemove)
                {
                    if (Convert.ToString(dr["TYPE"]) == selectPrimary)
                    {
                        NewPrimaryDPType = Convert.ToString(dr["TYPE"]);
                        NewPrimaryDPName = Convert.ToString(dr["DPName"]);
                        NewPrimaryDPID = Convert.ToString(dr["DPID"]);
                        NewPrimaryDPCLIENTID = Convert.ToString(dr["CLIENTID"]);
                    }
                    else
                    {
                        // Numbered separately from i, so new slot numbers do not follow the
                        // existing ones.
                        ++l;

                        wordApp.Run("replaceText", "##NewSecondaryDP" + l.ToString() + "Type##", Convert.ToString(dr["TYPE"]));
                        wordApp.Run("replaceText", "##NewSecondaryDP" + l.ToString() + "DPName##", Convert.ToString(dr["DPName"]));
                        wordApp.Run("replaceText", "##NewSecondaryDP" + l.ToString() + "DPID##", Convert.ToString(dr["DPID"]));
                        wordApp.Run("replaceText", "##NewSecondaryDP" + l.ToString() + "CLIENTID##", Convert.ToString(dr["CLIENTID"]));
                    }
                }
            }

            // Existing primary values are written even when empty, which leaves the field blank.
            wordApp.Run("replaceText", "##ExistingPrimaryDPType##", ExistingPrimaryDPType);
            wordApp.Run("replaceText", "##ExistingPrimaryDPName##", ExistingPrimaryDPName);
            wordApp.Run("replaceText", "##ExistingPrimaryDPID##", ExistingPrimaryDPID);
            wordApp.Run("replaceText", "##ExistingPrimaryDPCLIENTID##", ExistingPrimaryDPCLIENTID);
            // New primary values go through setEmptyDefaultValue with "NA" as the default.
            wordApp.Run("replaceText", "##NewPrimaryDPType##", CommonFunctions.setEmptyDefaultValue(NewPrimaryDPType, "NA"));
            wordApp.Run("replaceText", "##NewPrimaryDPName##", CommonFunctions.setEmptyDefaultValue(NewPrimaryDPName, "NA"));
            wordApp.Run("replaceText", "##NewPrimaryDPID##", CommonFunctions.setEmptyDefaultValue(NewPrimaryDPID, "NA"));
            wordApp.Run("replaceText", "##NewPrimaryDPCLIENTID##", CommonFunctions.setEmptyDefaultValue(NewPrimaryDPCLIENTID, "NA"));

            // Covers slot numbers 0 to 5, and this loop leaves tags numbered above 5 untouched.
            // When isChangesInDP is false, every secondary tag is handled here.
            for (int i = 0; i <= 5; i++)
            {
                wordApp.Run("replaceText", "##ExistingSecondaryDP" + i.ToString() + "Type##", string.Empty);
                wordApp.Run("replaceText", "##ExistingSecondaryDP" + i.ToString() + "DPName##", string.Empty);
                wordApp.Run("replaceText", "##ExistingSecondaryDP" + i.ToString() + "DPID##", string.Empty);
                wordApp.Run("replaceText", "##ExistingSecondaryDP" + i.ToString() + "CLIENTID##", string.Empty);

                // Unfilled new slots show "NA", while unfilled existing slots above are left
                // blank.
                wordApp.Run("replaceText", "##NewSecondaryDP" + i.ToString() + "Type##", "NA");
                wordApp.Run("replaceText", "##NewSecondaryDP" + i.ToString() + "DPName##", "NA");
                wordApp.Run("replaceText", "##NewSecondaryDP" + i.ToString() + "DPID##", "NA");
                wordApp.Run("replaceText", "##NewSecondaryDP" + i.ToString() + "CLIENTID##", "NA");
            }
        }
    }
}
