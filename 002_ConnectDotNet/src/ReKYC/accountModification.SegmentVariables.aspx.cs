/*
 * Fills the segment placeholders of a Word document that is open in an Interop Word Application.
 * Rows of the modification table whose recordType is 'Activate Segment' or 'Deactivate Segment'
 * are read in table order. Each row's name field goes into one of ten numbered "added" or
 * "removed" slots. Every slot is then sent to the document's replaceText macro, so placeholders
 * with no matching segment are replaced with empty text.
 */
using System;
using System.Data;
using System.Web;
using System.Data.SqlClient;
using Microsoft.Office.Interop.Word;
using System.Net.Mail;
using System.Net.Mime;

namespace Connect_DotNet.ReKYC
{
    public partial class accountModification : commonPageClass
    {
        /// <summary>
        /// wordApp must already have a document loaded that provides a macro named replaceText.
        /// dtAccountModification needs recordType and ModificationValue columns.
        /// </summary>
        private void replaceSegmentVariables(Microsoft.Office.Interop.Word.Application wordApp, Boolean isChangesInSegment, DataTable dtAccountModification)
        {
            string S2AccountOpeningSegmentAdded1 = string.Empty;
            string S2AccountOpeningSegmentAdded2 = string.Empty;
            string S2AccountOpeningSegmentAdded3 = string.Empty;
            string S2AccountOpeningSegmentAdded4 = string.Empty;
            string S2AccountOpeningSegmentAdded5 = string.Empty;
            string S2AccountOpeningSegmentAdded6 = string.Empty;
            string S2AccountOpeningSegmentAdded7 = string.Empty;
            string S2AccountOpeningSegmentAdded8 = string.Empty;
            string S2AccountOpeningSegmentAdded9 = string.Empty;
            string S2AccountOpeningSegmentAdded10 = string.Empty;

            string S2AccountOpeningSegmentRemoved1 = string.Empty;
            string S2AccountOpeningSegmentRemoved2 = string.Empty;
            string S2AccountOpeningSegmentRemoved3 = string.Empty;
            string S2AccountOpeningSegmentRemoved4 = string.Empty;
            string S2AccountOpeningSegmentRemoved5 = string.Empty;
            string S2AccountOpeningSegmentRemoved6 = string.Empty;
            string S2AccountOpeningSegmentRemoved7 = string.Empty;
            string S2AccountOpeningSegmentRemoved8 = string.Empty;
            string S2AccountOpeningSegmentRemoved9 = string.Empty;
            string S2AccountOpeningSegmentRemoved10 = string.Empty;

            // Activated segments fill the ##SegmentAdded1## to ##SegmentAdded10## slots in the
            // order Select returns them.
            DataRow[] dtParsedDocument = dtAccountModification.Select("recordType = 'Activate Segment'");
            int t1 = 0;
            foreach (DataRow dr in dtParsedDocument)
            {
                // ModificationValue must have at least five '#'-separated fields, because index 4
                // is read. For "NFO#01#I#A#Futures", index 0 is "NFO" and index 4 is "Futures".
                string t1parsedSegment = Convert.ToString(dr["ModificationValue"]).Split(new char[] { '#' })[0];
                string t1name = Convert.ToString(dr["ModificationValue"]).Split(new char[] { '#' })[4];

                {
                    // This braced block has no condition, so the index-4 name always replaces the
                    // index-0 value, and the slot receives "Futures" in the example above.
                    t1parsedSegment = t1name;
                }
                t1++;
                // The counter is raised before the test, so the first row lands in slot 1. An
                // eleventh or later row raises t1 but matches no branch and is not stored.
                if(t1 == 1)
                {
                    S2AccountOpeningSegmentAdded1 = t1parsedSegment;
                }
                else if(t1 == 2)
                {
                    S2AccountOpeningSegmentAdded2 = t1parsedSegment;
                }
                else if (t1 == 3)
                {
                    S2AccountOpeningSegmentAdded3 = t1parsedSegment;
                }
                else if (t1 == 4)
                {
                    S2AccountOpeningSegmentAdded4 = t1parsedSegment;
                }
                else if (t1 == 5)
                {
                    S2AccountOpeningSegmentAdded5 = t1parsedSegment;
                }
                else if (t1 == 6)
                {
                    S2AccountOpeningSegmentAdded6 = t1parsedSegment;
                }
                else if (t1 == 7)
                {
                    S2AccountOpeningSegmentAdded7 = t1parsedSegment;
                }
                else if (t1 == 8)
                {
                    S2AccountOpeningSegmentAdded8 = t1parsedSegment;
                }
                else if (t1 == 9)
                {
                    S2AccountOpeningSegmentAdded9 = t1parsedSegment;
                }
                else if (t1 == 10)
                {
                    S2AccountOpeningSegmentAdded10 = t1parsedSegment;
                }
            }

            // Deactivated segments are handled by the same slot logic, filling the ten
            // ##SegmentRemovedN## placeholders.
            DataRow[] dtDeactivatedSegments = dtAccountModification.Select("recordType = 'Deactivate Segment'");
            int t2 = 0;
            foreach (DataRow dr in dtDeactivatedSegments)
            {
                string t2parsedSegment = Convert.ToString(dr["ModificationValue"]).Split(new char[] { '#' })[0];
                string t2name = Convert.ToString(dr["ModificationValue"]).Split(new char[] { '#' })[4];

                {
                    // As above, the index-4 name is always used in place of the first field.
                    t2parsedSegment = t2name;
                }
                t2++;
                if (t2 == 1)
                {
                    S2AccountOpeningSegmentRemoved1 = t2parsedSegment;
                }
                else if (t2 == 2)
                {
                    S2AccountOpeningSegmentRemoved2 = t2parsedSegment;
                }
                else if (t2 == 3)
                {
                    S2AccountOpeningSegmentRemoved3 = t2parsedSegment;
                }
                else if (t2 == 4)
                {
                    S2AccountOpeningSegmentRemoved4 = t2parsedSegment;
                }
                else if (t2 == 5)
                {
                    S2AccountOpeningSegmentRemoved5 = t2parsedSegment;
                }
                else if (t2 == 6)
                {
                    S2AccountOpeningSegmentRemoved6 = t2parsedSegment;
                }
                else if (t2 == 7)
                {
                    S2AccountOpeningSegmentRemoved7 = t2parsedSegment;
                }
                else if (t2 == 8)
                {
                    S2AccountOpeningSegmentRemoved8 = t2parsedSegment;
                }
                else if (t2 == 9)
                {
                    S2AccountOpeningSegmentRemoved9 = t2parsedSegment;
                }
                else if (t2 == 10)
                {
                    S2AccountOpeningSegmentRemoved10 = t2parsedSegment;
                }
            }

            // All twenty calls run even when the matching slot is empty. This is how unused
            // placeholder tokens are removed from the document.
            wordApp.Run("replaceText", "##SegmentAdded1##", S2AccountOpeningSegmentAdded1);
            wordApp.Run("replaceText", "##SegmentAdded2##", S2AccountOpeningSegmentAdded2);
            wordApp.Run("replaceText", "##SegmentAdded3##", S2AccountOpeningSegmentAdded3);
            wordApp.Run("replaceText", "##SegmentAdded4##", S2AccountOpeningSegmentAdded4);
            wordApp.Run("replaceText", "##SegmentAdded5##", S2AccountOpeningSegmentAdded5);
            wordApp.Run("replaceText", "##SegmentAdded6##", S2AccountOpeningSegmentAdded6);
            wordApp.Run("replaceText", "##SegmentAdded7##", S2AccountOpeningSegmentAdded7);
            wordApp.Run("replaceText", "##SegmentAdded8##", S2AccountOpeningSegmentAdded8);
            wordApp.Run("replaceText", "##SegmentAdded9##", S2AccountOpeningSegmentAdded9);
            wordApp.Run("replaceText", "##SegmentAdded10##", S2AccountOpeningSegmentAdded10);
            wordApp.Run("replaceText", "##SegmentRemoved1##", S2AccountOpeningSegmentRemoved1);
            wordApp.Run("replaceText", "##SegmentRemoved2##", S2AccountOpeningSegmentRemoved2);
            wordApp.Run("replaceText", "##SegmentRemoved3##", S2AccountOpeningSegmentRemoved3);
            wordApp.Run("replaceText", "##SegmentRemoved4##", S2AccountOpeningSegmentRemoved4);
            wordApp.Run("replaceText", "##SegmentRemoved5##", S2AccountOpeningSegmentRemoved5);
            wordApp.Run("replaceText", "##SegmentRemoved6##", S2AccountOpeningSegmentRemoved6);
            wordApp.Run("replaceText", "##SegmentRemoved7##", S2AccountOpeningSegmentRemoved7);
            wordApp.Run("replaceText", "##SegmentRemoved8##", S2AccountOpeningSegmentRemoved8);
            wordApp.Run("replaceText", "##SegmentRemoved9##", S2AccountOpeningSegmentRemoved9);
            wordApp.Run("replaceText", "##SegmentRemoved10##", S2AccountOpeningSegmentRemoved10);
        }

    }
}
