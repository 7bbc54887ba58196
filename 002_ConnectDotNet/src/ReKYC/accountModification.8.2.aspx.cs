/*
 * Fills placeholder tokens of the form ##Name## in the body of a Word document for an account
 * modification request, one method per section: authorized representative, depository participants
 * (DP), DDPI and exchange segments. Each method takes the same OpenXml Body and edits it in place
 * through CommonFunctions.ReplaceTextInWordDocumentBody. Data comes from three places: a query on
 * the REKYCMOD_AUTHREP table, the page session (the edited DP list in "dtDP" and the logged-in
 * user's details), and a modification table passed in by the caller. Sections that do not apply
 * still get their tokens replaced, mostly with "NA", so no raw tokens are left in the output.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using garvaNor;
using Utility;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

namespace Connect_DotNet.ReKYC
{
    public partial class accountModification : commonPageClass
    {
        /// <summary>
        /// Looks up the authorized representative row for the request and writes its fields into
        /// the AuthRep tokens, or "NA" into every token when no row exists. When a row is found it
        /// also puts the stored photo, signature, PAN and Aadhaar file names and contents into the
        /// session under AuthRep keys. Only the first row is read if more than one matches the
        /// request id.
        /// </summary>
        private void replaceAddAuthorizedRepresentativeVariables(DocumentFormat.OpenXml.Wordprocessing.Body body, string requestId, bool isAddAuthorizedRepresentative)
        {
            ssDataFilter dataFilter = new ssDataFilter();
            dataFilter.TableName = "REKYCMOD_AUTHREP";
            // A null requestId becomes an empty string, and each single quote is doubled so the
            // value stays inside the quoted literal of the where clause; for example O'Neil
            // becomes O''Neil.
            dataFilter.AddWhere("requestId='" + (requestId ?? string.Empty).Replace("'", "''") + "'");
            ssDataTable dtRequestDetail = dataFilter.getDataTable(true);

            if (dtRequestDetail.Rows.Count > 0)
            {
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepNAME##", Convert.ToString(dtRequestDetail.Rows[0]["NAME"]).Trim());
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepMobile##", Convert.ToString(dtRequestDetail.Rows[0]["Mobile"]).Trim());
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepEmail##", Convert.ToString(dtRequestDetail.Rows[0]["Email"]).Trim());
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepKYCNO##", Convert.ToString(dtRequestDetail.Rows[0]["KYCNO"]).Trim());
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepFatherSpouseName##", Convert.ToString(dtRequestDetail.Rows[0]["FatherSpouseName"]).Trim());
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepMotherName##", Convert.ToString(dtRequestDetail.Rows[0]["MotherName"]).Trim());
                // The stored date is formatted day-month-year with dashes, so 5 March 1990 becomes
                // "05-03-1990".
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepDOB##", Convert.ToDateTime(dtRequestDetail.Rows[0]["DOB"]).ToString("dd-MM-yyyy").Trim());
                // Selects the stored gender code in the gender drop-down and writes the selected
                // item's display text rather than the raw code into the document. This changes the
                // control's selection on the page as a side effect.
                this.cmbAuthorizedRepresentativeGender.SelectedValue = Convert.ToString(dtRequestDetail.Rows[0]["Gender"]).Trim(); CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepGender##", this.cmbAuthorizedRepresentativeGender.SelectedItem.Text);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepNationality##", Convert.ToString(dtRequestDetail.Rows[0]["Nationality"]).Trim());
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepAddress##", Convert.ToString(dtRequestDetail.Rows[0]["Address"]).Trim());
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepPAN##", Convert.ToString(dtRequestDetail.Rows[0]["PAN"]).Trim());
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepAADHAAR##", Convert.ToString(dtRequestDetail.Rows[0]["AADHAAR"]).Trim());
                // Writes only the last four characters of the trimmed Aadhaar value. A value of
                // four characters or fewer is written whole. For example, "123456789012" has
                // length 12, so Substring(8) gives "9012".
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepAADHAARLast4digits##", Convert.ToString(dtRequestDetail.Rows[0]["AADHAAR"]).Trim().Length <= 4 ? Convert.ToString(dtRequestDetail.Rows[0]["AADHAAR"]).Trim() : Convert.ToString(dtRequestDetail.Rows[0]["AADHAAR"]).Trim().Substring(Convert.ToString(dtRequestDetail.Rows[0]["AADHAAR"]).Trim().Length - 4).Trim());

                string base64ImageRepresentationOld = string.IsNullOrEmpty(Convert.ToString(dtRequestDetail.Rows[0]["PhotoFileContent"]).Trim()) ? string.Empty : Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(Convert.ToString(dtRequestDetail.Rows[0]["PhotoFileContent"])));

                // Each name and content pair is stored in the session so later steps in the
                // request can use the representative's files. Contents are converted to bytes
                // through getBytesFromEncodingDefault.
                Session.Add("AuthRepPhotoFileName", Convert.ToString(dtRequestDetail.Rows[0]["PhotoFileName"]));
                Session.Add("AuthRepPhotoFileContent", getBytesFromEncodingDefault(Convert.ToString(dtRequestDetail.Rows[0]["PhotoFileContent"])));
                Session.Add("AuthRepSignatureFileName", Convert.ToString(dtRequestDetail.Rows[0]["SignatureFileName"]));
                Session.Add("AuthRepSignatureFileContent", getBytesFromEncodingDefault(Convert.ToString(dtRequestDetail.Rows[0]["SignatureFileContent"])));
                Session.Add("AuthRepPANFileName", Convert.ToString(dtRequestDetail.Rows[0]["PANFileName"]));
                Session.Add("AuthRepPANFileContent", getBytesFromEncodingDefault(Convert.ToString(dtRequestDetail.Rows[0]["PANFileContent"])));
                Session.Add("AuthRepAadhaarFileName", Convert.ToString(dtRequestDetail.Rows[0]["AadhaarFileName"]));
                Session.Add("AuthRepAadhaarFileContent", getBytesFromEncodingDefault(Convert.ToString(dtRequestDetail.Rows[0]["AadhaarFileContent"])));
            }
            else
            {
                // With no representative row, every AuthRep token gets "NA". The gender drop-down
                // and the session entries are left unchanged in this case.
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepNAME##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepMobile##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepEmail##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepKYCNO##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepFatherSpouseName##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepMotherName##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepDOB##", "NA"); CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepGender##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepNationality##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepAddress##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepPAN##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepAADHAAR##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepAADHAARLast4digits##", "NA");
            }
        }

        /// <summary>
        /// Fills the existing and new DP tokens for both the primary DP and the numbered secondary
        /// DPs. Existing DPs come from getDPTable and new DPs from the session's "dtDP" table. When
        /// isChangesInDP is false, no table is read: the existing primary tokens become empty
        /// strings, the new primary tokens are passed "NA" as the fallback, and the secondary
        /// tokens are handled only by the cleanup loop at the end.
        /// </summary>
        private void replaceDPVariables(DocumentFormat.OpenXml.Wordprocessing.Body body, bool isChangesInDP)
        {
            string DPType = ""; string DPName = ""; string DPID = ""; string CLientID = "";
            string newDPType = ""; string newDPName = ""; string newDPID = ""; string newCLientID = "";
            if (isChangesInDP)
            {
                // A row whose TYPE equals selectPrimary is treated as the primary DP. If several
                // rows match, the last one read wins. Every other row is a secondary DP, numbered
                // 1, 2, 3 and so on in row order.
                System.Data.DataTable dt = getDPTable("");
                int cntr = 0;
                foreach (DataRow dr in dt.Rows)
                {
                    if (Convert.ToString(dr["TYPE"]) == selectPrimary)
                    {
                        DPType = Convert.ToString(dr["TYPE"]);
                        DPName = Convert.ToString(dr["DPName"]);
                        DPID = Convert.ToString(dr["DPID"]);
                        CLientID = Convert.ToString(dr["CLIENTID"]);
                    }
                    else//Secondary
                    {
                        cntr++;

                        // The numbered token for this secondary slot is replaced here. The cleanup
                        // loop below only clears tokens that are still present, so it cannot
                        // overwrite this value.
                        CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryDP" + cntr.ToString() + "Type##", Convert.ToString(dr["TYPE"]));
                        CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryDP" + cntr.ToString() + "DPName##", Convert.ToString(dr["DPName"]));
                        CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryDP" + cntr.ToString() + "DPID##", Convert.ToString(dr["DPID"]));
                        CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryDP" + cntr.ToString() + "CLIENTID##", Convert.ToString(dr["CLIENTID"]));
                    }
                }

                // The session table holds the edited DP list. Rows marked 'Remove' in modStatus
                // are left out, so the new section shows only the DPs that remain.
                DataTable dtDP = Session["dtDP"] as DataTable;

                DataRow[] drDP = dtDP.Select("modStatus <> 'Remove'");
                int cntr1 = 0;
                foreach (DataRow dr in drDP)
                {
                    if (Convert.ToString(dr["TYPE"]) == selectPrimary)
                    {
                        newDPType = Convert.ToString(dr["TYPE"]);
                        newDPName = Convert.ToString(dr["DPName"]);
                        newDPID = Convert.ToString(dr["DPID"]);
                        newCLientID = Convert.ToString(dr["CLIENTID"]);
                    }
                    else//Secondary
                    {
                        // New secondary DPs are numbered separately from existing ones with cntr1,
                        // starting again at 1. Removed rows do not use up a number.
                        cntr1++;
                        CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryDP" + cntr1.ToString() + "Type##", Convert.ToString(dr["TYPE"]));
                        CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryDP" + cntr1.ToString() + "DPName##", Convert.ToString(dr["DPName"]));
                        CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryDP" + cntr1.ToString() + "DPID##", Convert.ToString(dr["DPID"]));
                        CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryDP" + cntr1.ToString() + "CLIENTID##", Convert.ToString(dr["CLIENTID"]));
                    }
                }
            }
            // Existing primary values are written even when empty. This happens when no change was
            // requested or when no row matched selectPrimary.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingPrimaryDPType##", DPType);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingPrimaryDPName##", DPName);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingPrimaryDPID##", DPID);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingPrimaryDPCLIENTID##", CLientID);

            // The new primary values go through setEmptyDefaultValue with "NA" as the fallback.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewPrimaryDPType##", CommonFunctions.setEmptyDefaultValue(newDPType, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewPrimaryDPName##", CommonFunctions.setEmptyDefaultValue(newDPName, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewPrimaryDPID##", CommonFunctions.setEmptyDefaultValue(newDPID, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewPrimaryDPCLIENTID##", CommonFunctions.setEmptyDefaultValue(newCLientID, "NA"));

            // Clears any secondary slot tokens numbered 0 to 5 that were not filled above.
            // Existing slots become empty strings and new slots become "NA". This loop must run
            // after the numbered fills; otherwise it would replace those tokens before the real
            // values were written. Slots numbered above 5 are not covered.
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
        /// Writes the DDPI status and the client identity when a DDPI change is requested, and "NA"
        /// in all three tokens otherwise. isDDPIAddition picks between the added and revoked
        /// wording. requestId is not read here.
        /// </summary>
        private void replaceDDPIVariables(DocumentFormat.OpenXml.Wordprocessing.Body body, string requestId, bool isDDPI, bool isDDPIAddition)
        {
            if (isDDPI)
            {
                string DDPIStatus = isDDPIAddition ? "DDPI to be Added" : "DDPI to be Revoked";

                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##DDPI##", DDPIStatus);
                // The client name and UCC come from the current session user (UserFullName and
                // UserName), not from the request record.
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##DDPIClientName##", ssApp.oApp.SessionVars.UserFullName);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##DDPIUCC##", ssApp.oApp.SessionVars.UserName);
            }
            else
            {
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##DDPI##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##DDPIClientName##", "NA");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##DDPIUCC##", "NA");
            }
        }

        /// <summary>
        /// Lists up to ten added and ten removed exchange segments in numbered tokens. Rows are
        /// taken from dtAccountModification by their recordType text. Unused slots stay as empty
        /// strings, so every one of the twenty tokens is always replaced.
        /// </summary>
        private void replaceSegmentVariables(DocumentFormat.OpenXml.Wordprocessing.Body body, bool isChangesInSegment, DataTable dtAccountModification)
        {
            string SegmentAdded1 = string.Empty;
            string SegmentAdded2 = string.Empty;
            string SegmentAdded3 = string.Empty;
            string SegmentAdded4 = string.Empty;
            string SegmentAdded5 = string.Empty;
            string SegmentAdded6 = string.Empty;
            string SegmentAdded7 = string.Empty;
            string SegmentAdded8 = string.Empty;
            string SegmentAdded9 = string.Empty;
            string SegmentAdded10 = string.Empty;

            string SegmentRemoved1 = string.Empty;
            string SegmentRemoved2 = string.Empty;
            string SegmentRemoved3 = string.Empty;
            string SegmentRemoved4 = string.Empty;
            string SegmentRemoved5 = string.Empty;
            string SegmentRemoved6 = string.Empty;
            string SegmentRemoved7 = string.Empty;
            string SegmentRemoved8 = string.Empty;
            string SegmentRemoved9 = string.Empty;
            string SegmentRemoved10 = string.Empty;

            // The filter value is Activate and Segment joined by one space. Only rows whose
            // recordType matches that exact text are taken.
            DataRow[] newSegment = dtAccountModification.Select("recordType = '" + Activate + " " + Segment + "'");
            int newSegmentCounter = 0;
            foreach (DataRow d in newSegment)
            {
                // ModificationValue is a '#'-separated string. The first field read here is
                // discarded, because the value shown is the fifth field (index 4). For "a#b#c#d#e"
                // the slot gets "e". A value with fewer than five fields makes the index throw.
                string ModificationValue = Convert.ToString(d["ModificationValue"]).Split('#')[0];
                string ExchangeType = Convert.ToString(d["ModificationValue"]).Split('#')[4];
                ModificationValue = ExchangeType;
                newSegmentCounter += 1;
                // The counter maps the nth matching row to the nth variable. Rows after the tenth
                // still advance the counter but are not stored.
                if (newSegmentCounter == 1)
                    SegmentAdded1 = ModificationValue;
                else if (newSegmentCounter == 2)
                    SegmentAdded2 = ModificationValue;
                else if (newSegmentCounter == 3)
                    SegmentAdded3 = ModificationValue;
                else if (newSegmentCounter == 4)
                    SegmentAdded4 = ModificationValue;
                else if (newSegmentCounter == 5)
                    SegmentAdded5 = ModificationValue;
                else if (newSegmentCounter == 6)
                    SegmentAdded6 = ModificationValue;
                else if (newSegmentCounter == 7)
                    SegmentAdded7 = ModificationValue;
                else if (newSegmentCounter == 8)
                    SegmentAdded8 = ModificationValue;
                else if (newSegmentCounter == 9)
                    SegmentAdded9 = ModificationValue;
                else if (newSegmentCounter == 10)
                    SegmentAdded10 = ModificationValue;
            }

            // Same handling as for added segments, but this selects rows whose recordType is
            // Deactivate and Segment joined by a space, and fills the removed slots.
            DataRow[] removeSegment = dtAccountModification.Select("recordType = '" + Deactivate + " " + Segment + "'");
            int removeSegmentCounter = 0;
            foreach (DataRow d in removeSegment)
            {
                string ModificationValue = Convert.ToString(d["ModificationValue"]).Split('#')[0];
                string ExchangeType = Convert.ToString(d["ModificationValue"]).Split('#')[4];
                ModificationValue = ExchangeType;
                removeSegmentCounter += 1;
                if (removeSegmentCounter == 1)
                    SegmentRemoved1 = ModificationValue;
                else if (removeSegmentCounter == 2)
                    SegmentRemoved2 = ModificationValue;
                else if (removeSegmentCounter == 3)
                    SegmentRemoved3 = ModificationValue;
                else if (removeSegmentCounter == 4)
                    SegmentRemoved4 = ModificationValue;
                else if (removeSegmentCounter == 5)
                    SegmentRemoved5 = ModificationValue;
                else if (removeSegmentCounter == 6)
                    SegmentRemoved6 = ModificationValue;
                else if (removeSegmentCounter == 7)
                    SegmentRemoved7 = ModificationValue;
                else if (removeSegmentCounter == 8)
                    SegmentRemoved8 = ModificationValue;
                else if (removeSegmentCounter == 9)
                    SegmentRemoved9 = ModificationValue;
                else if (removeSegmentCounter == 10)
                    SegmentRemoved10 = ModificationValue;
            }

            // All ten added tokens are replaced, including empty ones, so unused slots print as
            // blanks rather than raw tokens.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SegmentAdded1##", SegmentAdded1);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SegmentAdded2##", SegmentAdded2);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SegmentAdded3##", SegmentAdded3);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SegmentAdded4##", SegmentAdded4);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SegmentAdded5##", SegmentAdded5);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SegmentAdded6##", SegmentAdded6);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SegmentAdded7##", SegmentAdded7);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SegmentAdded8##", SegmentAdded8);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SegmentAdded9##", SegmentAdded9);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SegmentAdded10##", SegmentAdded10);

            // The ten removed tokens are handled the same way. Slots with no removed segment
            // become empty strings.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SegmentRemoved1##", SegmentRemoved1);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SegmentRemoved2##", SegmentRemoved2);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SegmentRemoved3##", SegmentRemoved3);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SegmentRemoved4##", SegmentRemoved4);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SegmentRemoved5##", SegmentRemoved5);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SegmentRemoved6##", SegmentRemoved6);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SegmentRemoved7##", SegmentRemoved7);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SegmentRemoved8##", SegmentRemoved8);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SegmentRemoved9##", SegmentRemoved9);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SegmentRemoved10##", SegmentRemoved10);
        }
    }
}
