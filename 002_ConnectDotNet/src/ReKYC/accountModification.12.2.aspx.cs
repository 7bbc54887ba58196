/*
 * Fills the DP placeholders of a Word document that is already open, through a document macro
 * named "replaceText". Existing DP rows come from getDPTable("") and new ones from
 * Session["dtDP"], leaving out rows whose modStatus is 'Remove'. In each set, the row whose TYPE
 * equals selectPrimary feeds the primary placeholders, and every other row takes the next numbered
 * secondary slot. A closing pass then runs on secondary slots 0 to 5, giving existing slots an
 * empty string and new slots "NA". That pass follows the filling loops, so slots filled before it
 * have already taken their real values.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics.SymbolStore;
using System.Drawing.Imaging;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using garvaNor;
using System.Data;
using ssTrans;
using Bdo.ImplementationServices;
using Connect_DotNet.Security;
using Connect_DotNet.PaymentGateway;
using Microsoft.Office.Interop.Word;
using Microsoft.AspNet.SignalR;
using PdfSharp.Xps.XpsModel;
using System.CodeDom;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;
using Table = DocumentFormat.OpenXml.Wordprocessing.Table;
using TableCell = DocumentFormat.OpenXml.Wordprocessing.TableCell;

namespace Connect_DotNet.ReKYC
{
    public partial class accountModification : commonPageClass
    {
        /// <summary>
        /// The wordApp must hold a document that has the "replaceText" macro, because every
        /// placeholder is passed to that macro by name with wordApp.Run.
        /// </summary>
        private void replaceDPVariables(Microsoft.Office.Interop.Word.Application wordApp, bool isChangesInDP)
        {
            // These start empty and change only when a row's TYPE equals selectPrimary. If no row
            // matches, the existing primary fields are written blank and the new ones fall back to
            // "NA".
            string existingPrimaryDPType = "";
            string existingPrimaryDPName = "";
            string existingPrimaryDPID = "";
            string existingPrimaryDPCLIENTID = "";
            string newPrimaryDPType = "";
            string newPrimaryDPName = "";
            string newPrimaryDPID = "";
            string newPrimaryDPCLIENTID = "";

            // When this is false, no table is read. The primary placeholders still get blank or
            // "NA" values, and every secondary slot gets its cleanup value.
            if (isChangesInDP)
            {
                var dt = getDPTable("");

                // The count goes up before it is used, so the first secondary row fills slot 1.
                // For example, rows primary, X, Y put X in slot 1 and Y in slot 2.
                int existingSecondaryDP = 0;

                foreach (System.Data.DataRow dr in dt.Rows)
                {
                    // If more than one row matches selectPrimary, each match overwrites the values
                    // before it, so the last matching row is the one used.
                    if (Convert.ToString(dr["TYPE"]) == selectPrimary)
                    {
                        existingPrimaryDPType = Convert.ToString(dr["TYPE"]);
                        existingPrimaryDPName = Convert.ToString(dr["DPName"]);
                        existingPrimaryDPID = Convert.ToString(dr["DPID"]);
                        existingPrimaryDPCLIENTID = Convert.ToString(dr["CLIENTID"]);
                    }
                    else
                    {
                        existingSecondaryDP = existingSecondaryDP + 1;

                        wordApp.Run("replaceText", "##ExistingSecondaryDP" + existingSecondaryDP.ToString() + "Type##", Convert.ToString(dr["TYPE"]));
                        wordApp.Run("replaceText", "##ExistingSecondaryDP" + existingSecondaryDP.ToString() + "DPName##", Convert.ToString(dr["DPName"]));
                        wordApp.Run("replaceText", "##ExistingSecondaryDP" + existingSecondaryDP.ToString() + "DPID##", Convert.ToString(dr["DPID"]));
                        wordApp.Run("replaceText", "##ExistingSecondaryDP" + existingSecondaryDP.ToString() + "CLIENTID##", Convert.ToString(dr["CLIENTID"]));
                    }
                }

                // The `as` cast gives null when the session entry is missing or is not a
                // DataTable, and the Select call below would then throw.
                var dt1 = Session["dtDP"] as System.Data.DataTable;

                System.Data.DataRow[] dr1 = dt1.Select("modStatus <> 'Remove'");

                // New rows are numbered apart from the existing ones, so the two lists can hold
                // different counts and slot numbers.
                int newSecondaryDP = 0;

                foreach (System.Data.DataRow dr in dr1)
                {
                    if (Convert.ToString(dr["TYPE"]) == selectPrimary)
                    {
                        newPrimaryDPType = Convert.ToString(dr["TYPE"]);
                        newPrimaryDPName = Convert.ToString(dr["DPName"]);
                        newPrimaryDPID = Convert.ToString(dr["DPID"]);
                        newPrimaryDPCLIENTID = Convert.ToString(dr["CLIENTID"]);
                    }
                    else
                    {
                        newSecondaryDP = newSecondaryDP + 1;

                        wordApp.Run("replaceText", "##NewSecondaryDP" + newSecondaryDP.ToString() + "Type##", Convert.ToString(dr["TYPE"]));
                        wordApp.Run("replaceText", "##NewSecondaryDP" + newSecondaryDP.ToString() + "DPName##", Convert.ToString(dr["DPName"]));
                        wordApp.Run("replaceText", "##NewSecondaryDP" + newSecondaryDP.ToString() + "DPID##", Convert.ToString(dr["DPID"]));
                        wordApp.Run("replaceText", "##NewSecondaryDP" + newSecondaryDP.ToString() + "CLIENTID##", Convert.ToString(dr["CLIENTID"]));
                    }
                }
            }

            // These calls run whether or not isChangesInDP is true. Only the new values pass
            // through setEmptyDefaultValue with "NA", so an empty new field prints "NA" while an
            // empty existing field stays blank.
            wordApp.Run("replaceText", "##ExistingPrimaryDPType##", existingPrimaryDPType);
            wordApp.Run("replaceText", "##ExistingPrimaryDPName##", existingPrimaryDPName);
            wordApp.Run("replaceText", "##ExistingPrimaryDPID##", existingPrimaryDPID);
            wordApp.Run("replaceText", "##ExistingPrimaryDPCLIENTID##", existingPrimaryDPCLIENTID);
            wordApp.Run("replaceText", "##NewPrimaryDPType##", CommonFunctions.setEmptyDefaultValue(newPrimaryDPType, "NA"));
            wordApp.Run("replaceText", "##NewPrimaryDPName##", CommonFunctions.setEmptyDefaultValue(newPrimaryDPName, "NA"));
            wordApp.Run("replaceText", "##NewPrimaryDPID##", CommonFunctions.setEmptyDefaultValue(newPrimaryDPID, "NA"));
            wordApp.Run("replaceText", "##NewPrimaryDPCLIENTID##", CommonFunctions.setEmptyDefaultValue(newPrimaryDPCLIENTID, "NA"));

            // The loop runs for i from 0 to 5 inclusive, which is six indices. Index 0 is never
            // filled above, and any secondary slot numbered above 5 gets no cleanup.
            var max = 5;
            for (int i = 0; i <= max; i++)
            {
                wordApp.Run("replaceText", "##ExistingSecondaryDP" + i.ToString() + "Type##", "");
                wordApp.Run("replaceText", "##ExistingSecondaryDP" + i.ToString() + "DPName##", "");
                wordApp.Run("replaceText", "##ExistingSecondaryDP" + i.ToString() + "DPID##", "");
                wordApp.Run("replaceText", "##ExistingSecondaryDP" + i.ToString() + "CLIENTID##", "");
                // Unused new slots read "NA" and unused existing slots go blank, the same split
                // used for the primary fields.
                wordApp.Run("replaceText", "##NewSecondaryDP" + i.ToString() + "Type##", "NA");
                wordApp.Run("replaceText", "##NewSecondaryDP" + i.ToString() + "DPName##", "NA");
                wordApp.Run("replaceText", "##NewSecondaryDP" + i.ToString() + "DPID##", "NA");
                wordApp.Run("replaceText", "##NewSecondaryDP" + i.ToString() + "CLIENTID##", "NA");
            }
        }
    }
}
