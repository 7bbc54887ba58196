/*
 * Fills the opt-out-of-nomination placeholders in an open Word document by running its replaceText
 * macro once per placeholder. The values come from session variables and the caller's date text.
 */
using System.Drawing;
using System.Drawing.Printing;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Point = System.Drawing.Point;


namespace Connect_DotNet.ReKYC
{
    public partial class accountModification : commonPageClass
    {

        /// <summary>
        /// Requires the Word document that defines the replaceText macro to be open, because each
        /// call runs that macro by name.
        /// </summary>
        private void replaceOptoutNominationVariables(Microsoft.Office.Interop.Word.Application wordApp, string cDate, bool isOptoutNomination)
        {
            string cDPClient = "";

            if (isOptoutNomination)
            {
                wordApp.Run("replaceText", "##OptoutNominationUCC##", ssApp.oApp.SessionVars.UserName);
                wordApp.Run("replaceText", "##OptoutNominationName##", ssApp.oApp.SessionVars.UserFullName);
                wordApp.Run("replaceText", "##OptOutNominationDate##", cDate);
                // Turns a null or empty account number into an empty string, so the placeholder is
                // cleared rather than being given null.
                cDPClient = (string.IsNullOrEmpty(ssApp.oApp.SessionVars.BenAcNum) ? "" : ssApp.oApp.SessionVars.BenAcNum);
                wordApp.Run("replaceText", "##OptoutNominationDPClientId##", cDPClient);

                // Only the opt-out branch sets this field, and the else branch never touches it.
                wordApp.Run("replaceText", "##NewNominee1Name##", typeOptoutNomination);
            }
            else
            {
                wordApp.Run("replaceText", "##OptoutNominationUCC##", "NA");
                wordApp.Run("replaceText", "##OptoutNominationName##", "NA");
                wordApp.Run("replaceText", "##OptOutNominationDate##", "NA");
                wordApp.Run("replaceText", "##OptoutNominationDPClientId##", "NA");
            }
        }

    }
}
