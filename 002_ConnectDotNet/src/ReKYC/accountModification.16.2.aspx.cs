/*
 * Fills the "##Name##" placeholders of an already opened Word Interop document with the details of
 * an account modification request, through repeated WordAppServices.FindAndReplace calls.
 * Depository details are taken from two sources: the rows returned by getDPTable and a DataTable
 * kept in Session["dtDP"]. DDPI text depends on two flags and the logged-in user's session values.
 * Segment slots are filled from the "Activate Segment" and "Deactivate Segment" rows of a
 * DataTable passed in by the caller. Within each method, numbered placeholders are filled before
 * any leftover ones are blanked, because a token that has already been blanked can no longer be
 * found.
 */
using System;
using System.Data;
using System.Web;
using AjaxControlToolkit;
using DevExpress.Web;
using Connect_DotNet.MSoffice;

namespace Connect_DotNet.ReKYC
{
    public partial class accountModification : commonPageClass
    {
        public const string Segment = "Segment";

        /// <summary>
        /// Matched against each row's TYPE column by exact, case-sensitive string equality to tell
        /// the primary depository row from the secondary ones.
        /// </summary>
        public const string selectPrimary = "Primary";

        public const string Activate = "Activate";

        public const string Deactivate = "Deactivate";

        /// <summary>
        /// Method to the detials in new document
        /// </summary>
        /// <param name="newDocument"></param>
        /// <param name="isChangesInDP"></param>
        private void replaceDPVariables(Microsoft.Office.Interop.Word.Document newDocument, bool isChangesInDP)
        {
            #region DP Details
            // used those variable to store the exisiting primary DP details
            string existingPrimaryDPType = string.Empty;
            // These stay empty unless isChangesInDP is true, so the primary placeholders further
            // down are then replaced with blank text.
            string existingPrimaryDPName = string.Empty;
            string existingPrimaryDPID = string.Empty;
            string existingPrimaryCLIENTID = string.Empty;
            //used those variable to store the new primary DP details
            string newPrimaryDPType = string.Empty;
            string newPrimaryDPName = string.Empty;
            string newPrimaryDPID = string.Empty;
            string newPrimaryCLIENTID = string.Empty;

            // When this is false, both tables are skipped and the method only clears every DP
            // placeholder in the template.
            if (isChangesInDP)
            {
                #region  existing variable assignment and replacment first
                // existing details avilable in DB and showignin request grid 
                DataTable dtDPDetails = getDPTable(string.Empty);
                // Numbers secondary rows from 1 in table order and skips primary rows, so Primary,
                // Secondary, Secondary fills slots 1 and 2 of ##ExistingSecondaryDP…##.
                int i = 0;
                foreach (DataRow dr in dtDPDetails.Rows)
                {
                    // If more than one row has the type Primary, each later row overwrites the
                    // values taken from the earlier one, so the last such row is the one printed.
                    if (Convert.ToString(dr["TYPE"]) == selectPrimary)
                    {
                        //saving all the primary dp details to show it in other divs
                        existingPrimaryDPType = Convert.ToString(dr["TYPE"]);
                        existingPrimaryDPName = Convert.ToString(dr["DPName"]);
                        existingPrimaryDPID = Convert.ToString(dr["DPID"]);
                        existingPrimaryCLIENTID = Convert.ToString(dr["CLIENTID"]);
                    }
                    else
                    {
                        // replacing only NON primary details in template 
                        i = i + 1;
                        // Each secondary row replaces four tokens that share one slot number, so
                        // the Type, DPName, DPID and CLIENTID of a row end up in the same slot.
                        WordAppServices.FindAndReplace(newDocument, "##ExistingSecondaryDP" + i + "Type##", Convert.ToString(dr["TYPE"]));
                        WordAppServices.FindAndReplace(newDocument, "##ExistingSecondaryDP" + i + "DPName##", Convert.ToString(dr["DPName"]));
                        WordAppServices.FindAndReplace(newDocument, "##ExistingSecondaryDP" + i + "DPID##", Convert.ToString(dr["DPID"]));
                        WordAppServices.FindAndReplace(newDocument, "##ExistingSecondaryDP" + i + "CLIENTID##", Convert.ToString(dr["CLIENTID"]));
                    }
                }
                #endregion
                #region  new variable assignment  and replacment second
                // changed details available in Datatable inside the session
                DataTable dtDPChanges = Session["dtDP"] as DataTable;
                // Rows marked for removal are left out, so the "new" side of the document shows
                // only the depositories that remain after the request.
                DataRow[] drDPDetails = dtDPChanges.Select("modStatus <> 'Remove'");
                // Counts separately from i, so the new secondary slots are numbered from 1
                // whatever number of existing secondary rows came before.
                int j = 0;
                foreach (DataRow dr in drDPDetails)
                {
                    if (Convert.ToString(dr["TYPE"]) == selectPrimary)
                    {
                        newPrimaryDPType = Convert.ToString(dr["TYPE"]);
                        newPrimaryDPName = Convert.ToString(dr["DPName"]);
                        newPrimaryDPID = Convert.ToString(dr["DPID"]);
                        newPrimaryCLIENTID = Convert.ToString(dr["CLIENTID"]);
                    }
                    else
                    {
                        // replacing only NON primary details in template 
                        j = j + 1;
                        WordAppServices.FindAndReplace(newDocument, "##NewSecondaryDP" + j + "Type##", Convert.ToString(dr["TYPE"]));
                        WordAppServices.FindAndReplace(newDocument, "##NewSecondaryDP" + j + "DPName##", Convert.ToString(dr["DPName"]));
                        WordAppServices.FindAndReplace(newDocument, "##NewSecondaryDP" + j + "DPID##", Convert.ToString(dr["DPID"]));
                        WordAppServices.FindAndReplace(newDocument, "##NewSecondaryDP" + j + "CLIENTID##", Convert.ToString(dr["CLIENTID"]));
                    }
                    #endregion
                }
            }
            // The primary placeholders are replaced here, after both loops, because the loops only
            // store the primary values and do not write them into the document.
            WordAppServices.FindAndReplace(newDocument, "##ExistingPrimaryDPType##", existingPrimaryDPType);
            WordAppServices.FindAndReplace(newDocument, "##ExistingPrimaryDPName##", existingPrimaryDPName);
            WordAppServices.FindAndReplace(newDocument, "##ExistingPrimaryDPID##", existingPrimaryDPID);
            WordAppServices.FindAndReplace(newDocument, "##ExistingPrimaryDPCLIENTID##", existingPrimaryCLIENTID);
            WordAppServices.FindAndReplace(newDocument, "##NewPrimaryDPType##", newPrimaryDPType);
            WordAppServices.FindAndReplace(newDocument, "##NewPrimaryDPName##", newPrimaryDPName);
            WordAppServices.FindAndReplace(newDocument, "##NewPrimaryDPID##", Convert.ToString(newPrimaryDPID));
            WordAppServices.FindAndReplace(newDocument, "##NewPrimaryDPCLIENTID##", Convert.ToString(newPrimaryCLIENTID));
            // removing 5 secondry dp details 
            for (int i = 0; i <= 5; i++)
            {
                WordAppServices.FindAndReplace(newDocument, "##ExistingSecondaryDP" + i + "Type##", string.Empty);
                WordAppServices.FindAndReplace(newDocument, "##ExistingSecondaryDP" + i + "DPName##", string.Empty);
                WordAppServices.FindAndReplace(newDocument, "##ExistingSecondaryDP" + i + "DPID##", string.Empty);
                WordAppServices.FindAndReplace(newDocument, "##ExistingSecondaryDP" + i + "CLIENTID##", string.Empty);
                WordAppServices.FindAndReplace(newDocument, "##NewSecondaryDP" + i + "Type##", string.Empty);
                WordAppServices.FindAndReplace(newDocument, "##NewSecondaryDP" + i + "DPName##", string.Empty);
                WordAppServices.FindAndReplace(newDocument, "##NewSecondaryDP" + i + "DPID##", string.Empty);
                WordAppServices.FindAndReplace(newDocument, "##NewSecondaryDP" + i + "CLIENTID##", string.Empty);
            }
            #endregion
        }

        /// <summary>
        /// Method to the detials in new document
        /// </summary>
        /// <param name="newDocument"></param>
        /// <param name="requestId"></param>
        /// <param name="isDDPI"></param>
        /// <param name="isDDPIAddition"></param>
        private void replaceDDPIVariables(Microsoft.Office.Interop.Word.Document newDocument, string requestId, bool isDDPI, bool isDDPIAddition)
        {
            //if DDPI checkbox clicked mean updation happend
            if (isDDPI)
            {
                //based on flag assigning the ddpi addition or revocation text
                string ddpiType = isDDPIAddition ? "DDPI to be Added" : "DDPI to be Revoked";

                WordAppServices.FindAndReplace(newDocument, "##DDPI##", ddpiType);
                // The client name and UCC come from the session of the logged-in user, not from
                // the request data.
                WordAppServices.FindAndReplace(newDocument, "##DDPIClientName##", ssApp.oApp.SessionVars.UserFullName);
                WordAppServices.FindAndReplace(newDocument, "##DDPIUCC##", ssApp.oApp.SessionVars.UserName);
            }
            else // checkbox not clicked no updation
            {
                // With no DDPI change, all three tokens show "NA" and not blank text.
                WordAppServices.FindAndReplace(newDocument, "##DDPI##", "NA");
                WordAppServices.FindAndReplace(newDocument, "##DDPIClientName##", "NA");
                WordAppServices.FindAndReplace(newDocument, "##DDPIUCC##", "NA");
            }
        }

        /// <summary>
        /// Method to the detials in new document
        /// </summary>
        /// <param name="newDocument"></param>
        /// <param name="isChangesInSegment"></param>
        /// <param name="dtAccountModification"></param>
        private void replaceSegmentVariables(Microsoft.Office.Interop.Word.Document newDocument, bool isChangesInSegment, DataTable dtAccountModification)
        {
            // One holder per template slot. Any slot left without a matching row keeps the empty
            // string and is blanked in the document.
            string addSegment1 = string.Empty;
            string addSegment2 = string.Empty;
            string addSegment3 = string.Empty;
            string addSegment4 = string.Empty;
            string addSegment5 = string.Empty;
            string addSegment6 = string.Empty;
            string addSegment7 = string.Empty;
            string addSegment8 = string.Empty;
            string addSegment9 = string.Empty;
            string addSegment10 = string.Empty;

            string removeSegment1 = string.Empty;
            string removeSegment2 = string.Empty;
            string removeSegment3 = string.Empty;
            string removeSegment4 = string.Empty;
            string removeSegment5 = string.Empty;
            string removeSegment6 = string.Empty;
            string removeSegment7 = string.Empty;
            string removeSegment8 = string.Empty;
            string removeSegment9 = string.Empty;
            string removeSegment10 = string.Empty;

            //getting the added segment details for the request

            DataRow[] dtaddSegment = dtAccountModification.Select("recordType = 'Activate Segment'");
            // Counts matching rows from 1 in the order Select returns them, so the third activated
            // row goes into addSegment3.
            int iAddSegment = 0;
            foreach (DataRow dr in dtaddSegment)
            {
                // Keeps the text before the first '#', so "A#B" gives "A". A value without '#' is
                // kept whole, and a DBNull value becomes an empty string.
                string modificationValue = Convert.ToString(dr["ModificationValue"]).Split('#')[0];
                iAddSegment = iAddSegment + 1;
                // A row past the tenth still raises the counter but matches no branch, so its
                // value does not appear in the document.
                if (iAddSegment == 1)
                {
                    addSegment1 = modificationValue;
                }
                else if (iAddSegment == 2)
                {
                    addSegment2 = modificationValue;
                }
                else if (iAddSegment == 3)
                {
                    addSegment3 = modificationValue;
                }
                else if (iAddSegment == 4)
                {
                    addSegment4 = modificationValue;
                }
                else if (iAddSegment == 5)
                {
                    addSegment5 = modificationValue;
                }
                else if (iAddSegment == 6)
                {
                    addSegment6 = modificationValue;
                }
                else if (iAddSegment == 7)
                {
                    addSegment7 = modificationValue;
                }
                else if (iAddSegment == 8)
                {
                    addSegment8 = modificationValue;
                }
                else if (iAddSegment == 9)
                {
                    addSegment9 = modificationValue;
                }
                else if (iAddSegment == 10)
                {
                    addSegment10 = modificationValue;
                }
            }
            //getting the removed segment details for the request
            DataRow[] drRemoveSegment = dtAccountModification.Select("recordType = 'Deactivate Segment'");
            int iRemoveSegment = 0;

            foreach (DataRow dr in drRemoveSegment)
            {
                // Takes the same part of ModificationValue as the activation pass: the text before
                // the first '#'.
                string modificationValue = Convert.ToString(dr["ModificationValue"]).Split('#')[0];
                iRemoveSegment = iRemoveSegment + 1;

                if (iRemoveSegment == 1)
                {
                    removeSegment1 = modificationValue;
                }
                else if (iRemoveSegment == 2)
                {
                    removeSegment2 = modificationValue;
                }
                else if (iRemoveSegment == 3)
                {
                    removeSegment3 = modificationValue;
                }
                else if (iRemoveSegment == 4)
                {
                    removeSegment4 = modificationValue;
                }
                else if (iRemoveSegment == 5)
                {
                    removeSegment5 = modificationValue;
                }
                else if (iRemoveSegment == 6)
                {
                    removeSegment6 = modificationValue;
                }
                else if (iRemoveSegment == 7)
                {
                    removeSegment7 = modificationValue;
                }
                else if (iRemoveSegment == 8)
                {
                    removeSegment8 = modificationValue;
                }
                else if (iRemoveSegment == 9)
                {
                    removeSegment9 = modificationValue;
                }
                else if (iRemoveSegment == 10)
                {
                    removeSegment10 = modificationValue;
                }
            }

            //replacing the added segment with the values present in the datatable
            WordAppServices.FindAndReplace(newDocument, "##SegmentAdded1##", addSegment1);
            WordAppServices.FindAndReplace(newDocument, "##SegmentAdded2##", addSegment2);
            WordAppServices.FindAndReplace(newDocument, "##SegmentAdded3##", addSegment3);
            WordAppServices.FindAndReplace(newDocument, "##SegmentAdded4##", addSegment4);
            WordAppServices.FindAndReplace(newDocument, "##SegmentAdded5##", addSegment5);
            WordAppServices.FindAndReplace(newDocument, "##SegmentAdded6##", addSegment6);
            WordAppServices.FindAndReplace(newDocument, "##SegmentAdded7##", addSegment7);
            WordAppServices.FindAndReplace(newDocument, "##SegmentAdded8##", addSegment8);
            WordAppServices.FindAndReplace(newDocument, "##SegmentAdded9##", addSegment9);
            WordAppServices.FindAndReplace(newDocument, "##SegmentAdded10##", addSegment10);

            //replacing the removed segment with the values present in the datatable
            WordAppServices.FindAndReplace(newDocument, "##SegmentRemoved1##", removeSegment1);
            WordAppServices.FindAndReplace(newDocument, "##SegmentRemoved2##", removeSegment2);
            WordAppServices.FindAndReplace(newDocument, "##SegmentRemoved3##", removeSegment3);
            WordAppServices.FindAndReplace(newDocument, "##SegmentRemoved4##", removeSegment4);
            WordAppServices.FindAndReplace(newDocument, "##SegmentRemoved5##", removeSegment5);
            WordAppServices.FindAndReplace(newDocument, "##SegmentRemoved6##", removeSegment6);
            WordAppServices.FindAndReplace(newDocument, "##SegmentRemoved7##", removeSegment7);
            WordAppServices.FindAndReplace(newDocument, "##SegmentRemoved8##", removeSegment8);
            WordAppServices.FindAndReplace(newDocument, "##SegmentRemoved9##", removeSegment9);
            WordAppServices.FindAndReplace(newDocument, "##SegmentRemoved10##", removeSegment10);

        }
    }
}
