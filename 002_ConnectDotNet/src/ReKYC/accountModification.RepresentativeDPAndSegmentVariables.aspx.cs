/*
 * Fills placeholder tokens of the form ##Name## in a Word document body by calling
 * CommonFunctions.ReplaceTextInWordDocumentBody, one form section per method. The values come from
 * a database filter, session tables, the logged-in user's session variables and a modification
 * DataTable. Each method handles both outcomes for its section, writing real values when data
 * exists and NA or an empty string otherwise, so none of that section's tokens are left in the
 * output. The DP method reads the edited DP list from session key dtDP, so that table must be in
 * session before the form is built. Numbered slots are filled first and leftover slots are cleared
 * afterwards, because a token that has already been replaced can no longer be matched.
 */
using System;
using System.Data;
using System.Linq;
using System.Web.UI.WebControls;
using System.Security.Cryptography;
using System.Net.NetworkInformation;

using Newtonsoft.Json;
using System.Web.UI.HtmlControls;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;

namespace Connect_DotNet.ReKYC
{
    public partial class accountModification : commonPageClass
    {
        /// <summary>
        /// Looks up the representative row for requestId and writes its fields into the
        /// ##AuthRep...## tokens; if several rows match, only the first is used.
        /// </summary>
        private void replaceAddAuthorizedRepresentativeVariables(Body body,string requestId,bool isAddAuthorizedRepresentative)
        {
            garvaNor.ssDataFilter df = new garvaNor.ssDataFilter();
            df.TableName = "REKYCMOD_AUTHREP";
            // Single quotes in requestId are doubled before the value goes inside the quoted SQL
            // literal, and a null requestId becomes an empty string instead of throwing.
            df.AddWhere("requestId='" + (requestId ?? string.Empty).Replace("'", "''") + "'");
            garvaNor.ssDataTable authRepTable = df.getDataTable(true);
            // When no row is found, the else branch writes NA into every token and leaves any
            // AuthRep session entries from an earlier call unchanged.
            if (authRepTable.Rows.Count > 0)
            {
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepNAME##", Convert.ToString(authRepTable.Rows[0]["NAME"]).Trim());
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepMobile##", Convert.ToString(authRepTable.Rows[0]["Mobile"]).Trim());
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepEmail##", Convert.ToString(authRepTable.Rows[0]["Email"]).Trim());
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepKYCNO##", Convert.ToString(authRepTable.Rows[0]["KYCNO"]).Trim());
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepFatherSpouseName##", Convert.ToString(authRepTable.Rows[0]["FatherSpouseName"]).Trim());
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepMotherName##", Convert.ToString(authRepTable.Rows[0]["MotherName"]).Trim());
                // DOB is printed as day-month-year, so 7 March 1985 becomes 07-03-1985;
                // Convert.ToDateTime throws on DBNull or a non-date value, so the column must hold
                // a real date.
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepDOB##", Convert.ToDateTime(authRepTable.Rows[0]["DOB"]).ToString("dd-MM-yyyy").Trim());
                // Selecting the stored gender code in the dropdown and then reading
                // SelectedItem.Text turns the code into its display label. This also changes the
                // dropdown on the page, and a code that is not in its list makes the SelectedValue
                // setter throw ArgumentOutOfRangeException.
                cmbAuthorizedRepresentativeGender.SelectedValue = Convert.ToString(authRepTable.Rows[0]["Gender"]).Trim();
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepGender##", cmbAuthorizedRepresentativeGender.SelectedItem.Text);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepNationality##", Convert.ToString(authRepTable.Rows[0]["Nationality"]).Trim());
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepAddress##", Convert.ToString(authRepTable.Rows[0]["Address"]).Trim());
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepPAN##", Convert.ToString(authRepTable.Rows[0]["PAN"]).Trim());
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepAADHAAR##", Convert.ToString(authRepTable.Rows[0]["AADHAAR"]).Trim());
                // Only the last four characters are printed, so 123456789012 gives 9012. A value
                // of four characters or fewer, including an empty one, is printed whole, which
                // keeps the Substring start from going negative.
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepAADHAARLast4digits##", (4 >= Convert.ToString(authRepTable.Rows[0]["AADHAAR"]).Trim().Length) ? Convert.ToString(authRepTable.Rows[0]["AADHAAR"]).Trim() : Convert.ToString(authRepTable.Rows[0]["AADHAAR"]).Trim().Substring((Convert.ToString(authRepTable.Rows[0]["AADHAAR"]).Trim().Length) - 4).Trim());

                // Each of the four documents is stored as a name key plus a content key holding
                // the bytes that getBytesFromEncodingDefault returns for the column text.
                // Session.Add replaces an existing key, so a repeat call overwrites the earlier
                // files.
                Session.Add("AuthRepPhotoFileName", Convert.ToString(authRepTable.Rows[0]["PhotoFileName"]));
                Session.Add("AuthRepPhotoFileContent", getBytesFromEncodingDefault(Convert.ToString(authRepTable.Rows[0]["PhotoFileContent"])));
                Session.Add("AuthRepSignatureFileName", Convert.ToString(authRepTable.Rows[0]["SignatureFileName"]));
                Session.Add("AuthRepSignatureFileContent", getBytesFromEncodingDefault(Convert.ToString(authRepTable.Rows[0]["SignatureFileContent"])));
                Session.Add("AuthRepPANFileName", Convert.ToString(authRepTable.Rows[0]["PANFileName"]));
                Session.Add("AuthRepPANFileContent", getBytesFromEncodingDefault(Convert.ToString(authRepTable.Rows[0]["PANFileContent"])));
                Session.Add("AuthRepAadhaarFileName", Convert.ToString(authRepTable.Rows[0]["AadhaarFileName"]));
                Session.Add("AuthRepAadhaarFileContent", getBytesFromEncodingDefault(Convert.ToString(authRepTable.Rows[0]["AadhaarFileContent"])));                
            }
            else
            {
                // Uses the same token set as the branch above, so the form keeps no AuthRep token
                // whether or not a row exists.
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepNAME##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepMobile##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepEmail##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepKYCNO##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepFatherSpouseName##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepMotherName##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepDOB##", "NA");                
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepGender##", "NA");                
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepNationality##", "NA");                
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepAddress##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepPAN##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepAADHAAR##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepAADHAARLast4digits##", "NA");                              
            }
        }
        /// <summary>
        /// Fills the existing and new primary and secondary DP tokens. When isChangesInDP is false,
        /// no tables are read: the existing tokens become empty and all the new ones become NA.
        /// </summary>
        private void replaceDPVariables(Body body, bool isChangesInDP)
        {
            string existingPrimaryDPType = string.Empty;
            string existingPrimaryDPName = string.Empty;
            string existingPrimaryDPID = string.Empty;
            string existingPrimaryDPCLIENTID = string.Empty;
            string newPrimaryDPType = string.Empty;
            string newPrimaryDPName = string.Empty;
            string newPrimaryDPID = string.Empty;
            string newPrimaryDPCLIENTID = string.Empty;

            if (isChangesInDP)
            {
                // A row whose TYPE equals selectPrimary is treated as the primary; every other row
                // is numbered as a secondary.
                DataTable dtExistingReKYCDP = getDPTable(string.Empty);
                int secondaryDPCount = 0;
                foreach (DataRow row in dtExistingReKYCDP.Rows)
                {
                    // If more than one row matches selectPrimary, each match overwrites the four
                    // primary values, so the last one wins.
                    if (Convert.ToString(row["TYPE"]) == selectPrimary)
                    {
                        existingPrimaryDPType = Convert.ToString(row["TYPE"]);
                        existingPrimaryDPName = Convert.ToString(row["DPName"]);
                        existingPrimaryDPID = Convert.ToString(row["DPID"]);
                        existingPrimaryDPCLIENTID = Convert.ToString(row["CLIENTID"]);

                    }
                    else
                    {
                        // The counter is incremented before use, so numbering starts at 1. For
                        // rows primary, A, B, row A fills ##ExistingSecondaryDP1...## and row B
                        // fills ##ExistingSecondaryDP2...##.
                        secondaryDPCount++;
                        CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryDP" + secondaryDPCount.ToString() + "Type##", Convert.ToString(row["TYPE"]));
                        CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryDP" + secondaryDPCount.ToString() + "DPName##", Convert.ToString(row["DPName"]));
                        CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryDP" + secondaryDPCount.ToString() + "DPID##", Convert.ToString(row["DPID"]));
                        CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryDP" + secondaryDPCount.ToString() + "CLIENTID##", Convert.ToString(row["CLIENTID"]));
                    }
                }

                // If the dtDP session entry is missing or is not a DataTable, the cast yields null
                // and the Select below throws NullReferenceException.
                DataTable dtNewReKYCDP = Session["dtDP"] as DataTable;
                // Rows marked Remove are left out, so the new section lists only the DPs that
                // remain after the change.
                DataRow[] filteredRows = dtNewReKYCDP.Select("modStatus <> 'Remove'");
                int newPrimaryDPcount = 0;
                foreach (DataRow row in filteredRows)
                {
                    if (Convert.ToString(row["TYPE"]) == selectPrimary)
                    {
                        newPrimaryDPType = Convert.ToString(row["TYPE"]);
                        newPrimaryDPName = Convert.ToString(row["DPName"]);
                        newPrimaryDPID = Convert.ToString(row["DPID"]);
                        newPrimaryDPCLIENTID = Convert.ToString(row["CLIENTID"]);
                    }
                    else
                    {
                        // This counter counts only non-primary rows, giving the new secondaries
                        // slots 1, 2 and onward in row order.
                        newPrimaryDPcount++;
                        CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryDP" + newPrimaryDPcount.ToString() + "Type##", Convert.ToString(row["TYPE"]));
                        CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryDP" + newPrimaryDPcount.ToString() + "DPName##", Convert.ToString(row["DPName"]));
                        CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryDP" + newPrimaryDPcount.ToString() + "DPID##", Convert.ToString(row["DPID"]));
                        CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryDP" + newPrimaryDPcount.ToString() + "CLIENTID##", Convert.ToString(row["CLIENTID"]));
                    }
                }
            }                        
            // Existing primary tokens become an empty string when no primary was found, while the
            // new primary tokens below fall back to NA through setEmptyDefaultValue.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingPrimaryDPType##", existingPrimaryDPType);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingPrimaryDPName##", existingPrimaryDPName);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingPrimaryDPID##", existingPrimaryDPID);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingPrimaryDPCLIENTID##", existingPrimaryDPCLIENTID);                

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewPrimaryDPType##", CommonFunctions.setEmptyDefaultValue(newPrimaryDPType,"NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewPrimaryDPName##", CommonFunctions.setEmptyDefaultValue(newPrimaryDPName,"NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewPrimaryDPID##", CommonFunctions.setEmptyDefaultValue(newPrimaryDPID,"NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewPrimaryDPCLIENTID##", CommonFunctions.setEmptyDefaultValue(newPrimaryDPCLIENTID,"NA"));            

            // This loop runs after the filling loops so it only touches slots still unmatched.
            // With two secondaries filled, slots 0 and 3 to 5 remain; existing ones become empty
            // and new ones become NA. Running it first would blank slots 1 and 2 before they were
            // filled.
            for (int i = 0; i <= 5; i++)
            {
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryDP" + i.ToString() + "Type##", string.Empty);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryDP" + i.ToString() + "DPName##", string.Empty);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryDP" + i.ToString() + "DPID##", string.Empty);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryDP" + i.ToString() + "CLIENTID##", string.Empty);

                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryDP" + i.ToString() + "Type##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryDP" + i.ToString() + "DPName##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryDP" + i.ToString() + "DPID##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryDP" + i.ToString() + "CLIENTID##", "NA");
            }
        }
        /// <summary>
        /// Writes the DDPI wording and client identity only when isDDPI is set. The name and UCC
        /// come from the session's UserFullName and UserName, not from the request row.
        /// </summary>
        private void replaceDDPIVariables(Body body, string requestId,bool isDDPI,bool isDDPIAddition)
        {            
            if (isDDPI)
            {
                // isDDPIAddition chooses between the two fixed phrases; false means revocation.
                string DDPITemplate = (isDDPIAddition) ? "DDPI to be Added" : "DDPI to be Revoked";
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##DDPI##", DDPITemplate);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##DDPIClientName##", ssApp.oApp.SessionVars.UserFullName);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##DDPIUCC##", ssApp.oApp.SessionVars.UserName);
            }
            else
            {
                // With no DDPI change, all three tokens read NA.
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##DDPI##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##DDPIClientName##",  "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##DDPIUCC##", "NA");
            }           
        }
        /// <summary>
        /// Lists the segments to activate and deactivate in up to ten numbered slots each, picking
        /// rows of dtAccountModification by their recordType.
        /// </summary>
        private void replaceSegmentVariables(Body body, bool isChangesInSegment,DataTable dtAccountModification)
        {
            // Unfilled slots stay as empty strings, so unused ##SegmentAddedN## and
            // ##SegmentRemovedN## tokens vanish from the form instead of showing NA.
            string segmentToBeActivated = string.Empty;
            string segmentToBeActivated2 = string.Empty;
            string segmentToBeActivated3 = string.Empty;
            string segmentToBeActivated4 = string.Empty;
            string segmentToBeActivated5 = string.Empty;
            string segmentToBeActivated6 = string.Empty;
            string segmentToBeActivated7 = string.Empty;
            string segmentToBeActivated8 = string.Empty;
            string segmentToBeActivated9 = string.Empty;
            string segmentToBeActivated10 = string.Empty;

            string segmentToBeDeactivated = string.Empty;
            string segmentToBeDeactivated2 = string.Empty;
            string segmentToBeDeactivated3 = string.Empty;
            string segmentToBeDeactivated4 = string.Empty;
            string segmentToBeDeactivated5 = string.Empty;
            string segmentToBeDeactivated6 = string.Empty;
            string segmentToBeDeactivated7 = string.Empty;
            string segmentToBeDeactivated8 = string.Empty;
            string segmentToBeDeactivated9 = string.Empty;
            string segmentToBeDeactivated10 = string.Empty;

            // The order in which Select returns the rows decides their slot numbers.
            DataRow[] drActivateSegmentList = dtAccountModification.Select("recordType = 'Activate Segment'");
            int segmentActActCount = 0;            
            foreach (DataRow row in drActivateSegmentList)
            {
                // ModificationValue is split on '#', and the printed name is its fifth field; a
                // value with fewer than five fields throws IndexOutOfRangeException at [4]. For
                // example, a#b#c#d#NSE Cash puts NSE Cash in the next slot.
                string labelSegmentAct = Convert.ToString(row["ModificationValue"]).Split('#')[0];
                string newsegNameAct = Convert.ToString(row["ModificationValue"]).Split('#')[4];
                labelSegmentAct = newsegNameAct;
                segmentActActCount++;
                // The eleventh and later rows still advance the counter but match no branch, so
                // only the first ten appear on the form.
                if (segmentActActCount == 1) segmentToBeActivated = labelSegmentAct;
                else if (segmentActActCount == 2) segmentToBeActivated2 = labelSegmentAct;
                else if (segmentActActCount == 3) segmentToBeActivated3 = labelSegmentAct;
                else if (segmentActActCount == 4) segmentToBeActivated4 = labelSegmentAct;
                else if (segmentActActCount == 5) segmentToBeActivated5 = labelSegmentAct;
                else if (segmentActActCount == 6) segmentToBeActivated6 = labelSegmentAct;
                else if (segmentActActCount == 7) segmentToBeActivated7 = labelSegmentAct;
                else if (segmentActActCount == 8) segmentToBeActivated8 = labelSegmentAct;
                else if (segmentActActCount == 9) segmentToBeActivated9 = labelSegmentAct;
                else if (segmentActActCount == 10) segmentToBeActivated10 = labelSegmentAct;
            }

            // Deactivations are gathered the same way, from the same fifth field, into their own
            // ten slots.
            DataRow[] drDeactivateSegmentList = dtAccountModification.Select("recordType = 'Deactivate Segment'");
            int segmentDeActActCount = 0;            
            foreach (DataRow row in drDeactivateSegmentList)
            {
                string labelSegmentAct = Convert.ToString(row["ModificationValue"]).Split('#')[0];
                string newsegNameAct = Convert.ToString(row["ModificationValue"]).Split('#')[4];
                labelSegmentAct = newsegNameAct;
                segmentDeActActCount++;
                if (segmentDeActActCount == 1) segmentToBeDeactivated = labelSegmentAct;
                else if (segmentDeActActCount == 2) segmentToBeDeactivated2 = labelSegmentAct;
                else if (segmentDeActActCount == 3) segmentToBeDeactivated3 = labelSegmentAct;
                else if (segmentDeActActCount == 4) segmentToBeDeactivated4 = labelSegmentAct;
                else if (segmentDeActActCount == 5) segmentToBeDeactivated5 = labelSegmentAct;
                else if (segmentDeActActCount == 6) segmentToBeDeactivated6 = labelSegmentAct;
                else if (segmentDeActActCount == 7) segmentToBeDeactivated7 = labelSegmentAct;
                else if (segmentDeActActCount == 8) segmentToBeDeactivated8 = labelSegmentAct;
                else if (segmentDeActActCount == 9) segmentToBeDeactivated9 = labelSegmentAct;
                else if (segmentDeActActCount == 10) segmentToBeDeactivated10 = labelSegmentAct;
            }
                        
            // All twenty tokens are replaced in every case, so this runs even when no segment
            // changed and still clears the template.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SegmentAdded1##", segmentToBeActivated);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SegmentAdded2##", segmentToBeActivated2);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SegmentAdded3##", segmentToBeActivated3);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SegmentAdded4##", segmentToBeActivated4);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SegmentAdded5##", segmentToBeActivated5);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SegmentAdded6##", segmentToBeActivated6);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SegmentAdded7##", segmentToBeActivated7);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SegmentAdded8##", segmentToBeActivated8);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SegmentAdded9##", segmentToBeActivated9);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SegmentAdded10##", segmentToBeActivated10);

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SegmentRemoved1##", segmentToBeDeactivated);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SegmentRemoved2##", segmentToBeDeactivated2);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SegmentRemoved3##", segmentToBeDeactivated3);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SegmentRemoved4##", segmentToBeDeactivated4);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SegmentRemoved5##", segmentToBeDeactivated5);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SegmentRemoved6##", segmentToBeDeactivated6);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SegmentRemoved7##", segmentToBeDeactivated7);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SegmentRemoved8##", segmentToBeDeactivated8);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SegmentRemoved9##", segmentToBeDeactivated9);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SegmentRemoved10##", segmentToBeDeactivated10);
            
        }       
    }
}
