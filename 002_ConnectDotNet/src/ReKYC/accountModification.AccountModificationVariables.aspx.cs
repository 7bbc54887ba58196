/*
 * Marks which account changes a request contains and writes them into a Word form. There are two
 * versions of the same routine. Both read the request's modification rows once and set one flag
 * per kind of change. Each flag then goes to a tick placeholder, the request number, server date
 * and new mobile and email are filled in, and each flag is passed to the helper for its section.
 * One version runs a macro named replaceText through the Word application; the other edits a
 * Document object through WordAppServices.FindAndReplace, and both end by giving the same flags to
 * updateCoordinatesFile.
 */
using System;
using System.Data;
using System.Net.Http.Headers;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalmeDex;
using Word = Microsoft.Office.Interop.Word;
using System.Linq;
using System.IO.Compression;
using System.Web.UI.HtmlControls;
using garvaNor;
using Newtonsoft.Json;
using System.Runtime.Remoting.Messaging;

namespace Connect_DotNet.ReKYC
{
    public partial class accountModification : commonPageClass
    {
        /// <summary>
        /// Edits whatever document the Word application has open, so that document must be loaded
        /// before the call; every text substitution goes through the application's replaceText
        /// macro rather than the object model.
        /// </summary>
        private void replaceAccountModificationVariables(Microsoft.Office.Interop.Word.Application wordApp, string requestId, DataTable dtAccountModification)
        {
            // Every flag starts false and only the row loop sets one, so an empty table leaves all
            // flags false and prints the mobile and email fields as NA.
            bool modMobile = false;
            bool modEmail = false;
            bool modAddress = false;
            bool modDOB = false;
            bool modIncomeRange = false;
            bool modBank = false;
            bool modAuthorizedRepresentative = false;
            bool modOptoutNomination = false;
            bool modNominee = false;
            bool modDP = false;
            bool modSegment = false;
            bool modDDPI = false;
            bool isDDPIAddition = false;

            // Holds the current row's ModificationValue; it is read on every row but used only in
            // the DDPI branch.
            string modValue = string.Empty;

            foreach (DataRow dr in dtAccountModification.Rows)
            {
                modValue = Convert.ToString(dr["ModificationValue"]);
                // The chain stops at the first match, so its order settles overlapping names. Bank
                // is tested before Nominee, so a type containing both counts as bank. Opt-out is
                // matched exactly, and the Nominee substring test also excludes it. The DP test
                // matches only where DP follows a space, and DDPI is tested before Segment. A
                // modType that matches nothing sets no flag, and repeated rows of one kind just
                // set the same flag again.
                if (Convert.ToString(dr["modType"]) == typeUpdateMobile)
                    modMobile = true;
                else if (Convert.ToString(dr["modType"]) == typeUpdateEmail)
                    modEmail = true;
                else if (Convert.ToString(dr["modType"]) == typeUpdateAddress)
                    modAddress = true;
                else if (Convert.ToString(dr["modType"]) == typeUpdateDOB)
                    modDOB = true;
                else if (Convert.ToString(dr["modType"]) == typeUpdateIncomeRange)
                    modIncomeRange = true;
                else if (Convert.ToString(dr["modType"]).Contains("Bank"))
                    modBank = true;
                else if (Convert.ToString(dr["modType"]) == typeOptoutNomination)
                    modOptoutNomination = true;
                else if (Convert.ToString(dr["modType"]).Contains("Nominee") && Convert.ToString(dr["modType"]) != typeOptoutNomination)
                    modNominee = true;
                else if (Convert.ToString(dr["modType"]) == typeAddAuthorizedRepresentative)
                    modAuthorizedRepresentative = true;
                else if (Convert.ToString(dr["modType"]).Contains(" DP"))
                    modDP = true;
                else if (Convert.ToString(dr["modType"]).Contains(typeDDPI))
                {
                    modDDPI = true;
                    // Overwritten by every DDPI row, so the last one decides; for example a row
                    // valued Addition followed by a DDPI row with another value leaves it false.
                    isDDPIAddition = (modValue == Addition);
                }
                else if (Convert.ToString(dr["modType"]).Contains(Segment))
                    modSegment = true;
            }
            // Each change kind's tick placeholder receives its flag; the nomination tick below is
            // set for a nominee change and for an opt-out alike.
            replaceRequestSubmittedTick(wordApp, modMobile, "##Mchk##");
            replaceRequestSubmittedTick(wordApp, modEmail, "##Emchk##");
            replaceRequestSubmittedTick(wordApp, modAddress, "##Adchk##");
            replaceRequestSubmittedTick(wordApp, modDOB, "##DOBchk##");
            replaceRequestSubmittedTick(wordApp, modBank, "##Bnkchk##");
            replaceRequestSubmittedTick(wordApp, modIncomeRange, "##Incchk##");
            replaceRequestSubmittedTick(wordApp, modNominee || modOptoutNomination, "##Nomchk##");
            replaceRequestSubmittedTick(wordApp, modSegment, "##Segchk##");
            replaceRequestSubmittedTick(wordApp, modAuthorizedRepresentative, "##ARchk##");
            replaceRequestSubmittedTick(wordApp, modDP, "##DPchk##");
            replaceRequestSubmittedTick(wordApp, modDDPI, "##DDchk##");
            wordApp.Run("replaceText", "##requestId##", requestId);
            // Taken from the server clock, not the client, and formatted with day first, two-digit
            // day and month and a four-digit year; the same string is passed to both nomination
            // helpers.
            string nowDate = Convert.ToDateTime(ssFunctions.GetServerDateTime(true)).ToString("dd/MM/yyyy");

            wordApp.Run("replaceText", "##Date##", nowDate);
            // Latitude, longitude and timestamp are copied from hidden fields on the page exactly
            // as they hold; only this version fills these placeholders.
            wordApp.Run("replaceText", "##Latitude##", hdnLatitude.Value);
            wordApp.Run("replaceText", "##Longitude##", hdnLongitude.Value);
            wordApp.Run("replaceText", "##Timestamp##", hdnTimestamp.Value);
            // An unchanged mobile or email prints as NA; the new value comes from session, and a
            // missing session key turns into an empty string through Convert.ToString.
            wordApp.Run("replaceText", "##NewMobile##", ((modMobile) ? Convert.ToString(Session["newMobile"]) : "NA"));
            wordApp.Run("replaceText", "##newEmail##", ((modEmail) ? Convert.ToString(Session["newEmail"]) : "NA"));

            // Each helper receives the flag for its own section; opt-out is filled before the
            // nominee section here, and the nominee helper also receives the opt-out flag.
            replaceUpdateAddressVariables(wordApp, requestId, modAddress);
            replaceUpdateDOBVariables(wordApp, requestId, modDOB);
            replaceIncomeRangeVariables(wordApp, requestId, modIncomeRange);
            replaceBankVariables(wordApp, modBank);
            replaceOptoutNominationVariables(wordApp, nowDate, modOptoutNomination);
            replaceNomineeVariables(wordApp, nowDate, modNominee, modOptoutNomination);
            replaceAddAuthorizedRepresentativeVariables(wordApp, requestId, modAuthorizedRepresentative);
            replaceDPVariables(wordApp, modDP);
            replaceDDPIVariables(wordApp, requestId, modDDPI, isDDPIAddition);
            replaceSegmentVariables(wordApp, modSegment, dtAccountModification);
            // The DDPI flag is split in two: a DDPI row valued Addition passes true then false,
            // any other DDPI value passes false then true, and no DDPI row passes false for both.
            updateCoordinatesFile(requestId, modMobile, modEmail, modAddress, modDOB, modIncomeRange, modBank, modAuthorizedRepresentative, modOptoutNomination, modNominee, modDP, modSegment, (modDDPI && isDDPIAddition), (modDDPI && !isDDPIAddition));

        }


    }
}
