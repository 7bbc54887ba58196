/*
 * Fills placeholder tokens in an already opened Word document by calling a macro named replaceText
 * through the Word application, once for each token and its value. The customer's name and client
 * code come from session variables. Every other value comes from the first row of the table that
 * getMastData returns. The caller must have the template open in wordApp with that macro
 * available, because every substitution goes through wordApp.Run.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.Script.Serialization;
using System.Web.Script.Services;
using System.Data.OleDb;
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.Net.Http;
using System.Web.Http;
using garvaNor;
using System.Data.SqlClient;
using System.Net.Mail;
using DevExpress;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using Microsoft.Office.Interop.Word;
using System.Security.AccessControl;
using System.Data.SqlTypes;
using DocumentFormat.OpenXml.Wordprocessing;
using System.Security.Cryptography.Xml;



namespace Connect_DotNet.ReKYC
{
    public partial class accountModification : commonPageClass
    {
        /// <summary>
        /// Writes each value as plain text as soon as it is read, so tokens already replaced stay
        /// replaced if a later step throws.
        /// </summary>
        private void replaceMastTableVariables(Microsoft.Office.Interop.Word.Application wordApp)
        {

            wordApp.Run("replaceText", "##Name##", ssApp.oApp.SessionVars.UserFullName);
            wordApp.Run("replaceText", "##UCC##", ssApp.oApp.SessionVars.UserName);

            System.Data.DataTable getCData;
            // Only row 0 is used. If the table has no rows, the first Rows[0] access throws after
            // Name and UCC have already been filled.
            getCData = getMastData();

            // Convert.ToString turns a DBNull column into an empty string, so a null field
            // replaces its token with nothing rather than failing.
            string UIDFull = Convert.ToString(getCData.Rows[0]["UID"]);

            wordApp.Run("replaceText", "##UID##", UIDFull);

            // When the identifier has four characters or fewer, it is used whole. For example,
            // "123456789012" (12 characters) gives Substring(8) = "9012", "123" stays "123", and
            // an empty value stays empty.
            string UIDLastFour = 4 >= UIDFull.Length ? UIDFull : UIDFull.Substring(UIDFull.Length - 4);

            wordApp.Run("replaceText", "##lastFourUID##", UIDLastFour);
            wordApp.Run("replaceText", "##DESCR##", Convert.ToString(getCData.Rows[0]["DESCR"]));
            wordApp.Run("replaceText", "##NSE_ALIAS##", Convert.ToString(getCData.Rows[0]["NSE_ALIAS"]));
            wordApp.Run("replaceText", "##ADD1##", Convert.ToString(getCData.Rows[0]["ADD1"]));
            wordApp.Run("replaceText", "##ADD2##", Convert.ToString(getCData.Rows[0]["ADD2"]));
            wordApp.Run("replaceText", "##ADD3##", Convert.ToString(getCData.Rows[0]["ADD3"]));
            wordApp.Run("replaceText", "##CITY##", Convert.ToString(getCData.Rows[0]["CITY"]));
            wordApp.Run("replaceText", "##PIN##", Convert.ToString(getCData.Rows[0]["PIN"]));
            wordApp.Run("replaceText", "##STATE##", Convert.ToString(getCData.Rows[0]["STATE"]));
            wordApp.Run("replaceText", "##COUNTRY##", Convert.ToString(getCData.Rows[0]["COUNTRY"]));

            // Null or empty birth dates print as "NA". Any other value is converted to a DateTime
            // and formatted day-month-year, so 5 March 1990 becomes "05-03-1990". A non-empty
            // value that cannot be converted throws.
            string Birthdate = "NA";
            if (!string.IsNullOrEmpty(Convert.ToString(getCData.Rows[0]["BIRTH_DATE"])))
            {  Birthdate = Convert.ToDateTime(getCData.Rows[0]["BIRTH_DATE"]).ToString("dd-MM-yyyy");}
            wordApp.Run("replaceText", "##BIRTH_DATE##", Birthdate);


            wordApp.Run("replaceText", "##PAN_NO##", Convert.ToString(getCData.Rows[0]["PAN_NO"]));
            wordApp.Run("replaceText", "##AnnIncome##", Convert.ToString(getCData.Rows[0]["AnnIncome"]));
            wordApp.Run("replaceText", "##GENDER##", Convert.ToString(getCData.Rows[0]["GENDER"]));

            // Each contact value is followed by its matching status column, and those tokens are
            // filled in the same pairs.
            wordApp.Run("replaceText", "##email##", Convert.ToString(getCData.Rows[0]["email"]));
            wordApp.Run("replaceText", "##emailStat##", Convert.ToString(getCData.Rows[0]["emailStat"]));

            wordApp.Run("replaceText", "##cc1##", Convert.ToString(getCData.Rows[0]["cc1"]));
            wordApp.Run("replaceText", "##cc1Stat##", Convert.ToString(getCData.Rows[0]["cc1Stat"]));
            wordApp.Run("replaceText", "##cc2##", Convert.ToString(getCData.Rows[0]["cc2"]));
            wordApp.Run("replaceText", "##cc2Stat##", Convert.ToString(getCData.Rows[0]["cc2Stat"]));

            // The three mobile numbers use different naming patterns for their values and statuses
            // ("mobileno1" versus "mob1Stat"), so the token and column names must be kept exactly
            // as written.
            wordApp.Run("replaceText", "##mobileno##", Convert.ToString(getCData.Rows[0]["mobileno"]));
            wordApp.Run("replaceText", "##mobStat##", Convert.ToString(getCData.Rows[0]["mobStat"]));
            wordApp.Run("replaceText", "##mobileno1##", Convert.ToString(getCData.Rows[0]["mobileno1"]));
            wordApp.Run("replaceText", "##mob1Stat##", Convert.ToString(getCData.Rows[0]["mob1Stat"]));
            wordApp.Run("replaceText", "##mobileno2##", Convert.ToString(getCData.Rows[0]["mobileno2"]));
            wordApp.Run("replaceText", "##mob2Stat##", Convert.ToString(getCData.Rows[0]["mob2Stat"]));


        }


    }
}
