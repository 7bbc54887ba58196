/*
 * Fills the ##-delimited placeholder tags of an open Word form with a client's depository
 * accounts, DDPI status and segment changes. Each of the three methods takes the same document and
 * writes only its own group of tags, so their call order does not matter. Current accounts come
 * from getDPTable and requested ones from the session table dtDP. Segment changes come from the
 * passed modification table, and the DDPI client name and code come from session variables. Every
 * tag in a group is written even when there is nothing to report, with an empty string or NA, so
 * no raw tag is left in the form.
 */
using Connect_DotNet.MSoffice;
using DevExpress.XtraPrinting;
using DocumentFormat.OpenXml.EMMA;
using DocumentFormat.OpenXml.Packaging;
using Microsoft.Office.Interop.Word;
using Newtonsoft.Json;
using Org.BouncyCastle.Asn1.Ocsp;
using Razorpay.Api;
using TalmeDex;
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using MSO = Microsoft.Office.Interop.Word;
using Word = Microsoft.Office.Interop.Word;

namespace Connect_DotNet.ReKYC
{
	public partial class accountModification : commonPageClass
	{
		#region GLOBAL VARIABLES

		public  const string Segment = "Segment";
		/// <summary>
		/// The TYPE value that marks a depository row as primary; the comparison with it is exact
		/// and case-sensitive.
		/// </summary>
		public  const string selectPrimary = "Primary";
		public const string Activate = "Activate";
		public const string Deactivate = "Deactivate";

		#endregion GLOBAL VARIABLES

		#region DOCUMENT METHODS


        /// <summary>
        /// Fills the existing and requested primary depository tags, plus numbered tags for up to
        /// five secondary accounts on each side.
        /// </summary>
        private void replaceDPVariables(Microsoft.Office.Interop.Word.Document newDocument, bool isChangesInDP)
        {
            var existingType = "";
            var existingDpName = "";
            var existingDPID = "";
            var existingClientId = "";
            var requestedType = "";
            var requestedDpName = "";
            var requestedDPID = "";
            var requestedClientId = "";

            // When this is false nothing is read, and the code below writes empty strings into all
            // primary tags and blanks secondary slots 0 to 5.
            if (isChangesInDP)
            {
                var dtexistingDp = getDPTable("");

                var dpCount = 0;
                foreach (DataRow dr in dtexistingDp.Rows)
                {
                    // If several rows are primary, each overwrites the four variables, so the last
                    // such row in the table is the one printed.
                    if (Convert.ToString(dr["TYPE"]) == selectPrimary)
                    {
                        existingType= Convert.ToString(dr["TYPE"]);
						existingDpName = Convert.ToString(dr["DPName"]);
						existingDPID = Convert.ToString(dr["DPID"]);
						existingClientId = Convert.ToString(dr["CLIENTID"]);
					}
					else
                    {
                        // The counter rises before use, so secondaries are numbered from 1 in row
                        // order and the primary row is skipped; rows Primary, Secondary, Secondary
                        // fill ExistingSecondaryDP1 and ExistingSecondaryDP2.
                        dpCount++;
						newDocument.FindAndReplace("##ExistingSecondaryDP" + dpCount + "Type##", Convert.ToString(dr["TYPE"]));
						newDocument.FindAndReplace("##ExistingSecondaryDP" + dpCount + "DPName##", Convert.ToString(dr["DPName"]));
						newDocument.FindAndReplace("##ExistingSecondaryDP" + dpCount + "DPID##", Convert.ToString(dr["DPID"]));
						newDocument.FindAndReplace("##ExistingSecondaryDP" + dpCount + "CLIENTID##", Convert.ToString(dr["CLIENTID"]));
					}
                }

                // Precondition: when isChangesInDP is true, the session must hold a DataTable here
                // with a modStatus column, or the Select below throws.
                var dtNewDp = Session["dtDP"] as DataTable;
                // Rows marked Remove are left out, so the requested side lists only the accounts
                // that remain after the change.
                var rows = dtNewDp.Select("modStatus <> 'Remove'");
                var dpCount2 = 0;
				foreach (DataRow dr in rows)
				{
					if (Convert.ToString(dr["TYPE"]) == selectPrimary)
					{
                        requestedType = Convert.ToString(dr["TYPE"]);
						requestedDpName = Convert.ToString(dr["DPName"]);
						requestedDPID = Convert.ToString(dr["DPID"]);
						requestedClientId = Convert.ToString(dr["CLIENTID"]);
					}
					else
					{
                        dpCount2++;
						newDocument.FindAndReplace("##NewSecondaryDP" + dpCount2 + "Type##", Convert.ToString(dr["TYPE"]));
						newDocument.FindAndReplace("##NewSecondaryDP" + dpCount2 + "DPName##", Convert.ToString(dr["DPName"]));
						newDocument.FindAndReplace("##NewSecondaryDP" + dpCount2 + "DPID##", Convert.ToString(dr["DPID"]));
						newDocument.FindAndReplace("##NewSecondaryDP" + dpCount2 + "CLIENTID##", Convert.ToString(dr["CLIENTID"]));
					}
				}
			}

			// Primary tags are written after both loops, with empty strings when no primary row
			// was found or isChangesInDP was false.
			newDocument.FindAndReplace("##ExistingPrimaryDPType##", existingType);
			newDocument.FindAndReplace("##ExistingPrimaryDPName##", existingDpName);
			newDocument.FindAndReplace("##ExistingPrimaryDPID##", existingDPID);
			newDocument.FindAndReplace("##ExistingPrimaryDPCLIENTID##", existingClientId);

			newDocument.FindAndReplace("##NewPrimaryDPType##", requestedType);
			newDocument.FindAndReplace("##NewPrimaryDPName##", requestedDpName);
			newDocument.FindAndReplace("##NewPrimaryDPID##", requestedDPID);
			newDocument.FindAndReplace("##NewPrimaryDPCLIENTID##", requestedClientId);

            // Must run after the fills, because it blanks any tag for indices 0 to 5 still left in
            // the document; with two existing secondaries, slots 3 to 5 on that side are cleared.
            for(int i = 0; i <= 5; i++)
            {
				newDocument.FindAndReplace("##ExistingSecondaryDP" + i + "Type##", string.Empty);
				newDocument.FindAndReplace("##ExistingSecondaryDP" + i + "DPName##", string.Empty);
				newDocument.FindAndReplace("##ExistingSecondaryDP" + i + "DPID##", string.Empty);
				newDocument.FindAndReplace("##ExistingSecondaryDP" + i + "CLIENTID##", string.Empty);
                newDocument.FindAndReplace("##NewSecondaryDP" + i + "Type##", string.Empty);
				newDocument.FindAndReplace("##NewSecondaryDP" + i + "DPName##", string.Empty);
				newDocument.FindAndReplace("##NewSecondaryDP" + i + "DPID##", string.Empty);
				newDocument.FindAndReplace("##NewSecondaryDP" + i + "CLIENTID##", string.Empty);
			}
		}
        /// <summary>
        /// Writes the DDPI action and the client's name and code, or NA in all three tags when no
        /// DDPI change is requested.
        /// </summary>
        private void replaceDDPIVariables(Microsoft.Office.Interop.Word.Document newDocument, string requestId, bool isDDPI, bool isDDPIAddition)
        {
            if (isDDPI)
            {
				// isDDPIAddition only chooses the wording; the client details below are written
				// the same way for addition and revocation.
				string newDp = isDDPIAddition ? "DDPI to be Added" : "DDPI to be Revoked";

				newDocument.FindAndReplace("##DDPI##", newDp);
				newDocument.FindAndReplace("##DDPIClientName##", ssApp.oApp.SessionVars.UserFullName);
				newDocument.FindAndReplace("##DDPIUCC##", ssApp.oApp.SessionVars.UserName);
			}
            else
            {
				newDocument.FindAndReplace("##DDPI##", "NA");
				newDocument.FindAndReplace("##DDPIClientName##", "NA");
				newDocument.FindAndReplace("##DDPIUCC##", "NA");
			}
		}
		/// <summary>
		/// Lists up to ten activated and ten deactivated segments in numbered tags, taking them
		/// from the recordType of each modification row.
		/// </summary>
		private void replaceSegmentVariables(Microsoft.Office.Interop.Word.Document newDocument, bool isChangesInSegment, DataTable dtAccountModification)
        {

			var segmentName1 = string.Empty;
			var segmentName2 = string.Empty;
			var segmentName3 = string.Empty;
			var segmentName4 = string.Empty;
			var segmentName5 = string.Empty;
			var segmentName6 = string.Empty;
			var segmentName7 = string.Empty;
			var segmentName8 = string.Empty;
			var segmentName9 = string.Empty;
			var segmentName10 = string.Empty;

			var deActiveSegmentName1 = string.Empty;
			var deActiveSegmentName2 = string.Empty;
			var deActiveSegmentName3 = string.Empty;
			var deActiveSegmentName4 = string.Empty;
			var deActiveSegmentName5 = string.Empty;
			var deActiveSegmentName6 = string.Empty;
			var deActiveSegmentName7 = string.Empty;
			var deActiveSegmentName8 = string.Empty;
			var deActiveSegmentName9 = string.Empty;
			var deActiveSegmentName10 = string.Empty;

			// Despite the variable name, these are the activation rows, and they feed the
			// SegmentAdded tags.
			var deActiveSegmentSection = dtAccountModification.Select("recordType = 'Activate Segment'");
			var z = 0;
			foreach (DataRow dr in deActiveSegmentSection)
			{
				// Only the text before the first '#' is kept, so "X#Y" gives "X" and a value
				// without '#' is kept whole; a DBNull value gives an empty string.
				var codeValues = Convert.ToString(dr["ModificationValue"]).Split(new char[] { '#' })[0];
				// z counts every row but only the first ten are stored, so an eleventh activation
				// row is silently dropped.
				z++;
				if (z == 1)
					segmentName1 = codeValues;
				else if (z == 2)
					segmentName2 = codeValues;
				else if (z == 3)
					segmentName3 = codeValues;
				else if (z == 4)
					segmentName4 = codeValues;
				else if (z == 5)
					segmentName5 = codeValues;
				else if (z == 6)
					segmentName6 = codeValues;
				else if (z == 7)
					segmentName7 = codeValues;
				else if (z == 8)
					segmentName8 = codeValues;
				else if (z == 9)
					segmentName9 = codeValues;
				else if (z == 10)
					segmentName10 = codeValues;
			}

			// Despite the variable name, these are the deactivation rows, and they feed the
			// SegmentRemoved tags.
			var activeSegmentSection = dtAccountModification.Select("recordType = 'Deactivate Segment'");
			var y = 0;
			foreach (DataRow dr in activeSegmentSection)
			{
				var codeValues = Convert.ToString(dr["ModificationValue"]).Split(new char[] { '#' })[0];
				y++;
				if (y == 1)
					deActiveSegmentName1 = codeValues;
				else if (y == 2)
					deActiveSegmentName2 = codeValues;
				else if (y == 3)
					deActiveSegmentName3 = codeValues;
				else if (y == 4)
					deActiveSegmentName4 = codeValues;
				else if (y == 5)
					deActiveSegmentName5 = codeValues;
				else if (y == 6)
					deActiveSegmentName6 = codeValues;
				else if (y == 7)
					deActiveSegmentName7 = codeValues;
				else if (y == 8)
					deActiveSegmentName8 = codeValues;
				else if (y == 9)
					deActiveSegmentName9 = codeValues;
				else if (y == 10)
					deActiveSegmentName10 = codeValues;
			}

			// All ten tags of each list are always written, with empty strings in unused slots, so
			// no placeholder is left in the form.
			newDocument.FindAndReplace("##SegmentAdded1##", segmentName1);
			newDocument.FindAndReplace("##SegmentAdded2##", segmentName2);
			newDocument.FindAndReplace("##SegmentAdded3##", segmentName3);
			newDocument.FindAndReplace("##SegmentAdded4##", segmentName4);
			newDocument.FindAndReplace("##SegmentAdded5##", segmentName5);
			newDocument.FindAndReplace("##SegmentAdded6##", segmentName6);
			newDocument.FindAndReplace("##SegmentAdded7##", segmentName7);
			newDocument.FindAndReplace("##SegmentAdded8##", segmentName8);
			newDocument.FindAndReplace("##SegmentAdded9##", segmentName9);
			newDocument.FindAndReplace("##SegmentAdded10##", segmentName10);

			newDocument.FindAndReplace("##SegmentRemoved1##", deActiveSegmentName1);
			newDocument.FindAndReplace("##SegmentRemoved2##", deActiveSegmentName2);
			newDocument.FindAndReplace("##SegmentRemoved3##", deActiveSegmentName3);
			newDocument.FindAndReplace("##SegmentRemoved4##", deActiveSegmentName4);
			newDocument.FindAndReplace("##SegmentRemoved5##", deActiveSegmentName5);
			newDocument.FindAndReplace("##SegmentRemoved6##", deActiveSegmentName6);
			newDocument.FindAndReplace("##SegmentRemoved7##", deActiveSegmentName7);
			newDocument.FindAndReplace("##SegmentRemoved8##", deActiveSegmentName8);
			newDocument.FindAndReplace("##SegmentRemoved9##", deActiveSegmentName9);
			newDocument.FindAndReplace("##SegmentRemoved10##", deActiveSegmentName10);
		}
		#endregion DOCUMENT METHODS
	}
}
