/*
 * Fills placeholder tokens in an open Word document with the signed-in user's details. For each
 * token it runs the Word macro "replaceText", passing the token and its value. The user's name and
 * UCC come from the session, and every other value comes from the first row that getMastData
 * returns. This method is part of the accountModification page class.
 */
using System;
using DevExpress.Web;
using Newtonsoft.Json;
using System.Web.UI;
using DevExpress.Web.Internal;
using System.IO.Compression;
using Microsoft.Office.Interop.Word;
using System.Drawing.Imaging;
using System.Security.Policy;
using Connect_DotNet.pages.appform;

namespace Connect_DotNet.ReKYC
{
    public partial class accountModification : commonPageClass
    {
        /// <summary>
        /// The Word application must already have a document loaded that holds the replaceText
        /// macro. The method reads only row 0, so if getMastData returns no rows, the first Rows[0]
        /// access throws before any table fields are written.
        /// </summary>
        private void replaceMastTableVariables(Microsoft.Office.Interop.Word.Application wordApp)
        {
            wordApp.Run("replaceText", "##Name##", ssApp.oApp.SessionVars.UserFullName);
            wordApp.Run("replaceText", "##UCC##", ssApp.oApp.SessionVars.UserName);
            // The table is fetched once here and reused for every later token, so there is only
            // one data call per document.
            var MastData = getMastData();
            var UID = Convert.ToString(MastData.Rows[0]["UID"]);
            wordApp.Run("replaceText", "##UID##", UID);

            // This keeps the final four characters, so "ABCDEFGH" becomes "EFGH". A UID of four
            // characters or fewer is used whole, which keeps Substring from getting a negative
            // start index.
            var lastFourUID = UID.Length <= 4 ? UID : UID.Substring(UID.Length - 4);
            wordApp.Run("replaceText", "##lastFourUID##", lastFourUID);
            // Convert.ToString turns a DBNull column into an empty string, so empty columns blank
            // out their tokens instead of failing.
            wordApp.Run("replaceText", "##DESCR##", Convert.ToString(MastData.Rows[0]["DESCR"]));
            wordApp.Run("replaceText", "##NSE_ALIAS##", Convert.ToString(MastData.Rows[0]["NSE_ALIAS"]));
            wordApp.Run("replaceText", "##ADD1##", Convert.ToString(MastData.Rows[0]["ADD1"]));
            wordApp.Run("replaceText", "##ADD2##", Convert.ToString(MastData.Rows[0]["ADD2"]));
            wordApp.Run("replaceText", "##ADD3##", Convert.ToString(MastData.Rows[0]["ADD3"]));
            wordApp.Run("replaceText", "##CITY##", Convert.ToString(MastData.Rows[0]["CITY"]));
            wordApp.Run("replaceText", "##PIN##", Convert.ToString(MastData.Rows[0]["PIN"]));
            wordApp.Run("replaceText", "##STATE##", Convert.ToString(MastData.Rows[0]["STATE"]));
            wordApp.Run("replaceText", "##COUNTRY##", Convert.ToString(MastData.Rows[0]["COUNTRY"]));
            // A missing or empty birth date is printed as "NA" rather than left blank.
            string BirthData = "NA";
            if (!string.IsNullOrEmpty(Convert.ToString(MastData.Rows[0]["BIRTH_DATE"])))
            {
                // A stored date of 5 March 1990 becomes "05-03-1990". Text that cannot be parsed
                // as a date throws here.
                BirthData = Convert.ToDateTime(MastData.Rows[0]["BIRTH_DATE"]).ToString("dd-MM-yyyy");
            }
            wordApp.Run("replaceText", "##BIRTH_DATE##", BirthData);
            wordApp.Run("replaceText", "##PAN_NO##", Convert.ToString(MastData.Rows[0]["PAN_NO"]));
            wordApp.Run("replaceText", "##AnnIncome##", Convert.ToString(MastData.Rows[0]["AnnIncome"]));
            wordApp.Run("replaceText", "##GENDER##", Convert.ToString(MastData.Rows[0]["GENDER"]));
            // Each contact value is followed by its matching Stat column, and each pair is filled
            // independently.
            wordApp.Run("replaceText", "##email##", Convert.ToString(MastData.Rows[0]["email"]));
            wordApp.Run("replaceText", "##emailStat##", Convert.ToString(MastData.Rows[0]["emailStat"]));
            wordApp.Run("replaceText", "##cc1##", Convert.ToString(MastData.Rows[0]["cc1"]));
            wordApp.Run("replaceText", "##cc1Stat##", Convert.ToString(MastData.Rows[0]["cc1Stat"]));
            wordApp.Run("replaceText", "##cc2##", Convert.ToString(MastData.Rows[0]["cc2"]));
            wordApp.Run("replaceText", "##cc2Stat##", Convert.ToString(MastData.Rows[0]["cc2Stat"]));
            wordApp.Run("replaceText", "##mobileno##", Convert.ToString(MastData.Rows[0]["mobileno"]));
            wordApp.Run("replaceText", "##mobStat##", Convert.ToString(MastData.Rows[0]["mobStat"]));
            wordApp.Run("replaceText", "##mobileno1##", Convert.ToString(MastData.Rows[0]["mobileno1"]));
            wordApp.Run("replaceText", "##mob1Stat##", Convert.ToString(MastData.Rows[0]["mob1Stat"]));
            wordApp.Run("replaceText", "##mobileno2##", Convert.ToString(MastData.Rows[0]["mobileno2"]));
            wordApp.Run("replaceText", "##mob2Stat##", Convert.ToString(MastData.Rows[0]["mob2Stat"]));
        }
    }
}
