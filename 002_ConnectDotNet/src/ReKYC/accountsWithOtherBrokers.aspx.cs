/*
 * Fills the placeholders of an account modification form in Word for one request. Both overloads
 * of replaceAccountModificationVariables read the request's rows and set one flag for each kind of
 * change, based on each row's modType. They then use those flags to tick the matching checkboxes,
 * fill the common fields, and call one helper per section with that section's flag. One overload
 * works through the Word application by running its replaceText macro; the other edits a Document
 * directly through FindAndReplace. Both end by passing the same set of flags to
 * updateCoordinatesFile.
 */
using System;
using System.Data;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.Security;
using garvaNor;
using ssSQL;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Net.Http;
using DocumentFormat.OpenXml.Office2010.ExcelAc;
using Exception = System.Exception;

namespace Connect_DotNet.ReKYC
{
    public partial class accountModification : commonPageClass
    {
        /// <summary>
        /// Works through an open Word application, replacing each text placeholder by running the
        /// replaceText macro with the tag and its value. Unlike the Document overload, it also
        /// writes the latitude, longitude and timestamp fields and puts NA in place of an unchanged
        /// mobile or email.
        /// </summary>
        private void replaceAccountModificationVariables(Microsoft.Office.Interop.Word.Application wordApp, string requestId, DataTable dtAccountModification)
        {
            Boolean isUpdateMobile = false;
            Boolean isUpdateEmail = false;
            Boolean isUpdateAddress = false;
            Boolean isUpdateDOB = false;
            Boolean isUpdateIncomeRange = false;
            Boolean isUpdateBank = false;
            Boolean ifAddAuthorizedRepresentative = false;
            Boolean isOptoutNomination = false;
            Boolean isNomination = false;
            Boolean isUpdateDP = false;
            Boolean isDDPISheetIterationRequired = false;
            Boolean isAdditionOrDeletionRequest = false; //false means Deletion
            Boolean isSegmentModification = false;

            // Holds the ModificationValue of the row being read. It is overwritten on every row
            // before the row's type is checked, so it only has meaning inside the DDPI branch.
            string fileType = string.Empty;

            foreach (DataRow dr in dtAccountModification.Rows)
            {
                fileType = Convert.ToString(dr["ModificationValue"]);
                // The branches are tried in order and the first match wins, so each row sets at
                // most one flag. Mobile, email, address, DOB, income, opt-out and authorized
                // representative need an exact modType. Bank, nominee, DP, DDPI and segment match
                // by substring, so any modType containing Bank sets isUpdateBank even if it also
                // contains Nominee.
                if (Convert.ToString(dr["modType"]) == typeUpdateMobile)
                {
                    isUpdateMobile = true;
                }
                else if (Convert.ToString(dr["modType"]) == typeUpdateEmail)
                {
                    isUpdateEmail = true;
                }
                else if (Convert.ToString(dr["modType"]) == typeUpdateAddress)
                {
                    isUpdateAddress = true;
                }
                else if (Convert.ToString(dr["modType"]) == typeUpdateDOB)
                {
                    isUpdateDOB = true;
                }
                else if (Convert.ToString(dr["modType"]) == typeUpdateIncomeRange)
                {
                    isUpdateIncomeRange = true;
                }
                else if (Convert.ToString(dr["modType"]).Contains("Bank"))
                {
                    isUpdateBank = true;
                }
                else if (Convert.ToString(dr["modType"]) == typeOptoutNomination)
                {
                    isOptoutNomination = true;
                }
                else if (Convert.ToString(dr["modType"]).Contains("Nominee") && Convert.ToString(dr["modType"]) != typeOptoutNomination)
                {
                    isNomination = true;
                }
                else if (Convert.ToString(dr["modType"]) == typeAddAuthorizedRepresentative)
                {
                    ifAddAuthorizedRepresentative = true;
                }
                else if (Convert.ToString(dr["modType"]).Contains(" DP"))
                {
                    isUpdateDP = true;
                }
                else if (Convert.ToString(dr["modType"]).Contains(typeDDPI))
                {
                    isDDPISheetIterationRequired = true;
                    // With several DDPI rows, the last one decides: a row with Addition followed
                    // by a row with any other value leaves this false, which is read as a
                    // deletion.
                    isAdditionOrDeletionRequest = (fileType == Addition);
                }
                else if (Convert.ToString(dr["modType"]).Contains(Segment))
                {
                    isSegmentModification = true;
                }
            }


            // Each call ticks or clears one checkbox placeholder according to its flag. A
            // nomination and an opt-out share the ##Nomchk## box.
            replaceRequestSubmittedTick(wordApp, isUpdateMobile, "##Mchk##");
            replaceRequestSubmittedTick(wordApp, isUpdateEmail, "##Emchk##");
            replaceRequestSubmittedTick(wordApp, isUpdateAddress, "##Adchk##");
            replaceRequestSubmittedTick(wordApp, isUpdateDOB, "##DOBchk##");
            replaceRequestSubmittedTick(wordApp, isUpdateBank, "##Bnkchk##");
            replaceRequestSubmittedTick(wordApp, isUpdateIncomeRange, "##Incchk##");
            replaceRequestSubmittedTick(wordApp, (isNomination || isOptoutNomination), "##Nomchk##");
            replaceRequestSubmittedTick(wordApp, isSegmentModification, "##Segchk##");
            replaceRequestSubmittedTick(wordApp, ifAddAuthorizedRepresentative, "##ARchk##");
            replaceRequestSubmittedTick(wordApp, isUpdateDP, "##DPchk##");
            replaceRequestSubmittedTick(wordApp, isDDPISheetIterationRequired, "##DDchk##");

            wordApp.Run("replaceText", "##requestId##", requestId);
            // Server time formatted as two-digit day, two-digit month and four-digit year. It is
            // reused below as the date for the nomination sections.
            string today = Convert.ToDateTime(ssFunctions.GetServerDateTime(true)).ToString("dd/MM/yyyy"); ;
            wordApp.Run("replaceText", "##Date##", today);

            // Taken from the page's hidden fields and written as they stand, so a field left empty
            // gives an empty placeholder.
            wordApp.Run("replaceText", "##Latitude##", hdnLatitude.Value);
            wordApp.Run("replaceText", "##Longitude##", hdnLongitude.Value);
            wordApp.Run("replaceText", "##Timestamp##", hdnTimestamp.Value);

            // The new values are read from session only when the matching flag is set; otherwise
            // the form shows NA.
            wordApp.Run("replaceText", "##NewMobile##", (isUpdateMobile) ? Convert.ToString(Session["newMobile"]) : "NA");
            wordApp.Run("replaceText", "##newEmail##", (isUpdateEmail) ? Convert.ToString(Session["newEmail"]) : "NA");


            // Each section helper gets its flag, which decides whether that section is filled in
            // or left as not requested.
            replaceUpdateAddressVariables(wordApp, requestId, isUpdateAddress);

            replaceUpdateDOBVariables(wordApp, requestId, isUpdateDOB);
            replaceIncomeRangeVariables(wordApp, requestId, isUpdateIncomeRange);
            replaceBankVariables(wordApp, isUpdateBank);

            // The opt-out section is filled before the nominee section, and the nominee helper is
            // also told whether an opt-out was requested.
            replaceOptoutNominationVariables(wordApp, today, isOptoutNomination);
            replaceNomineeVariables(wordApp, today, isNomination, isOptoutNomination);

            replaceAddAuthorizedRepresentativeVariables(wordApp, requestId, ifAddAuthorizedRepresentative);

            replaceDPVariables(wordApp, isUpdateDP);

            replaceDDPIVariables(wordApp, requestId, isDDPISheetIterationRequired, isAdditionOrDeletionRequest);

            replaceSegmentVariables(wordApp, isSegmentModification, dtAccountModification);

            // The last two arguments split DDPI into addition and deletion. Both are false when
            // there is no DDPI row; otherwise exactly one is true.
            updateCoordinatesFile(requestId, isUpdateMobile, isUpdateEmail, isUpdateAddress, isUpdateDOB, isUpdateIncomeRange, isUpdateBank, ifAddAuthorizedRepresentative, isOptoutNomination, isNomination, isUpdateDP,
                isSegmentModification, (isDDPISheetIterationRequired && isAdditionOrDeletionRequest), (isDDPISheetIterationRequired && !isAdditionOrDeletionRequest));
        }
        /// <summary>
        /// Edits a Document object directly through FindAndReplace. It fills no coordinate
        /// placeholders, writes an empty string for an unchanged mobile or email, and calls the
        /// nominee helper before the opt-out helper without passing the opt-out flag.
        /// </summary>
        private void replaceAccountModificationVariables(Microsoft.Office.Interop.Word.Document newDocument, string requestId, DataTable dtAccountModification)
        {
            Boolean isUpdateMobile = false;
            Boolean isUpdateEmail = false;
            Boolean isUpdateAddress = false;
            Boolean isUpdateDOB = false;
            Boolean isUpdateIncomeRange = false;
            Boolean isUpdateBank = false;
            Boolean ifAddAuthorizedRepresentative = false;
            Boolean isOptoutNomination = false;
            Boolean isNomination = false;
            Boolean isUpdateDP = false;
            Boolean isDDPISheetIterationRequired = false;
            Boolean isAdditionOrDeletionRequest = false; //false means Deletion
            Boolean isSegmentModification = false;

            string fileType = string.Empty;

            // Uses the same row classification as the Application overload, so a change to the
            // modType rules needs to be made in both places.
            foreach (DataRow dr in dtAccountModification.Rows)
            {
                fileType = Convert.ToString(dr["ModificationValue"]);
                if (Convert.ToString(dr["modType"]) == typeUpdateMobile)
                {
                    isUpdateMobile = true;
                }
                else if (Convert.ToString(dr["modType"]) == typeUpdateEmail)
                {
                    isUpdateEmail = true;
                }
                else if (Convert.ToString(dr["modType"]) == typeUpdateAddress)
                {
                    isUpdateAddress = true;
                }
                else if (Convert.ToString(dr["modType"]) == typeUpdateDOB)
                {
                    isUpdateDOB = true;
                }
                else if (Convert.ToString(dr["modType"]) == typeUpdateIncomeRange)
                {
                    isUpdateIncomeRange = true;
                }
                else if (Convert.ToString(dr["modType"]).Contains("Bank"))
                {
                    isUpdateBank = true;
                }
                else if (Convert.ToString(dr["modType"]) == typeOptoutNomination)
                {
                    isOptoutNomination = true;
                }
                else if (Convert.ToString(dr["modType"]).Contains("Nominee") && Convert.ToString(dr["modType"]) != typeOptoutNomination)
                {
                    isNomination = true;
                }
                else if (Convert.ToString(dr["modType"]) == typeAddAuthorizedRepresentative)
                {
                    ifAddAuthorizedRepresentative = true;
                }
                else if (Convert.ToString(dr["modType"]).Contains(" DP"))
                {
                    isUpdateDP = true;
                }
                else if (Convert.ToString(dr["modType"]).Contains(typeDDPI))
                {
                    isDDPISheetIterationRequired = true;
                    // As in the other overload, the last DDPI row read decides whether this is an
                    // addition or a deletion.
                    isAdditionOrDeletionRequest = (fileType == Addition);
                }
                else if (Convert.ToString(dr["modType"]).Contains(Segment))
                {
                    isSegmentModification = true;
                }
            }


            replaceRequestSubmittedTick(newDocument, isUpdateMobile, "##Mchk##");
            replaceRequestSubmittedTick(newDocument, isUpdateEmail, "##Emchk##");
            replaceRequestSubmittedTick(newDocument, isUpdateAddress, "##Adchk##");
            replaceRequestSubmittedTick(newDocument, isUpdateDOB, "##DOBchk##");
            replaceRequestSubmittedTick(newDocument, isUpdateBank, "##Bnkchk##");
            replaceRequestSubmittedTick(newDocument, isUpdateIncomeRange, "##Incchk##");
            replaceRequestSubmittedTick(newDocument, (isNomination || isOptoutNomination), "##Nomchk##");
            replaceRequestSubmittedTick(newDocument, isSegmentModification, "##Segchk##");
            replaceRequestSubmittedTick(newDocument, ifAddAuthorizedRepresentative, "##ARchk##");
            replaceRequestSubmittedTick(newDocument, isUpdateDP, "##DPchk##");
            replaceRequestSubmittedTick(newDocument, isDDPISheetIterationRequired, "##DDchk##");

            // Replaces the placeholder text in the document itself rather than through a macro.
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##requestId##", requestId);

            string today = Convert.ToDateTime(ssFunctions.GetServerDateTime(true)).ToString("dd/MM/yyyy"); ;
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##Date##", today);

            // An unchanged mobile or email leaves the field blank here, where the Application
            // overload writes NA.
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewMobile##", (isUpdateMobile) ? Convert.ToString(Session["newMobile"]) : "");
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##newEmail##", (isUpdateEmail) ? Convert.ToString(Session["newEmail"]) : "");

            replaceUpdateAddressVariables(newDocument, requestId, isUpdateAddress);

            replaceUpdateDOBVariables(newDocument, requestId, isUpdateDOB);
            replaceIncomeRangeVariables(newDocument, requestId, isUpdateIncomeRange);
            replaceBankVariables(newDocument, isUpdateBank);
            // The nominee helper gets only its own flag here, unlike the three-argument call in
            // the Application overload.
            replaceNomineeVariables(newDocument, today, isNomination);
            replaceOptoutNominationVariables(newDocument, today, isOptoutNomination);
            replaceAddAuthorizedRepresentativeVariables(newDocument, requestId, ifAddAuthorizedRepresentative);
            replaceDPVariables(newDocument, isUpdateDP);
            replaceDDPIVariables(newDocument, requestId, isDDPISheetIterationRequired, isAdditionOrDeletionRequest);
            replaceSegmentVariables(newDocument, isSegmentModification, dtAccountModification);

            // Passes the same flags, including the addition and deletion split of DDPI, as the
            // Application overload does.
            updateCoordinatesFile(requestId, isUpdateMobile, isUpdateEmail, isUpdateAddress, isUpdateDOB, isUpdateIncomeRange, isUpdateBank, ifAddAuthorizedRepresentative, isOptoutNomination, isNomination, isUpdateDP,
                isSegmentModification, (isDDPISheetIterationRequired && isAdditionOrDeletionRequest), (isDDPISheetIterationRequired && !isAdditionOrDeletionRequest));
        }
    }
}
