/*
 * Fills the authorized-representative placeholders in a Word document already open in the given
 * Word instance, running its replaceText macro once per placeholder. The representative row is
 * looked up by request id. When a row exists, its text fields go into the document, the gender
 * code is turned into display text through the page's gender combo, and four attached files are
 * put into session state as name and byte-content pairs. With no row, every placeholder gets "NA"
 * and session state is left as it was.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using garvaNor;
using System.Security.Cryptography;
using System.IO.Compression;
using Newtonsoft.Json;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using DocumentFormat.OpenXml.Packaging;
using System.Security.Cryptography.X509Certificates;
using PdfSharp.Pdf.AcroForms;
using PdfSharp.Drawing;
using Newtonsoft.Json.Linq;
using System.Net.Mail;
using Word = Microsoft.Office.Interop.Word;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using Newtonsoft.Json.Serialization;

namespace Connect_DotNet.ReKYC
{
    public partial class accountModification : commonPageClass
    {
        /// <summary>
        /// Each replaceText call passes the macro a placeholder token and its replacement, so each
        /// token here must match the template's text exactly.
        /// </summary>
        void replaceAddAuthorizedRepresentativeVariables(Word.Application wordApp, string requestId, bool isAddAuthorizedRepresentative)
        {
            ssDataFilter dfAuthRep = new ssDataFilter();
            dfAuthRep.TableName = "REKYCMOD_AUTHREP";
            // Single quotes in the id are doubled before it goes into the quoted filter text, so
            // an id like O'Neil becomes O''Neil; a null id is matched as an empty string.
            dfAuthRep.AddWhere("requestId='" + (requestId ?? string.Empty).Replace("'", "''") + "'");
            ssDataTable dtAuthRep = dfAuthRep.getDataTable(true);
            // Only the first matching row is read; any further rows for the same request are
            // ignored.
            if (dtAuthRep.Rows.Count > 0)
            {
                wordApp.Run("replaceText", "##AuthRepNAME##", Convert.ToString(dtAuthRep.Rows[0]["NAME"]).Trim());
                wordApp.Run("replaceText", "##AuthRepMobile##", Convert.ToString(dtAuthRep.Rows[0]["Mobile"]).Trim());
                wordApp.Run("replaceText", "##AuthRepEmail##", Convert.ToString(dtAuthRep.Rows[0]["Email"]).Trim());
                wordApp.Run("replaceText", "##AuthRepKYCNO##", Convert.ToString(dtAuthRep.Rows[0]["KYCNO"]).Trim());
                wordApp.Run("replaceText", "##AuthRepFatherSpouseName##", Convert.ToString(dtAuthRep.Rows[0]["FatherSpouseName"]).Trim());
                wordApp.Run("replaceText", "##AuthRepMotherName##", Convert.ToString(dtAuthRep.Rows[0]["MotherName"]).Trim());
                // Date of birth is written as day-month-year, so 5 March 1990 becomes 05-03-1990.
                wordApp.Run("replaceText", "##AuthRepDOB##", Convert.ToDateTime(dtAuthRep.Rows[0]["DOB"]).ToString("dd-MM-yyyy").Trim());
                // The stored gender code is selected in the combo so that the item's display text,
                // not the raw code, goes into the document; this also changes the combo's
                // selection on the page.
                cmbAuthorizedRepresentativeGender.SelectedValue= Convert.ToString(dtAuthRep.Rows[0]["Gender"]).Trim();
                wordApp.Run("replaceText", "##AuthRepGender##", cmbAuthorizedRepresentativeGender.SelectedItem.Text);
                wordApp.Run("replaceText", "##AuthRepNationality##", Convert.ToString(dtAuthRep.Rows[0]["Nationality"]).Trim());
                wordApp.Run("replaceText", "##AuthRepAddress##", Convert.ToString(dtAuthRep.Rows[0]["Address"]).Trim());
                wordApp.Run("replaceText", "##AuthRepPAN##", Convert.ToString(dtAuthRep.Rows[0]["PAN"]).Trim());
                wordApp.Run("replaceText", "##AuthRepAADHAAR##", Convert.ToString(dtAuthRep.Rows[0]["AADHAAR"]).Trim());
                // Keeps the last four characters of the trimmed Aadhaar value, so "123456789012"
                // yields "9012". A value of four characters or fewer, such as "12", is used whole.
                wordApp.Run("replaceText", "##AuthRepAADHAARLast4digits##", Convert.ToString(dtAuthRep.Rows[0]["AADHAAR"]).Trim().Length <= 4 ? Convert.ToString(dtAuthRep.Rows[0]["AADHAAR"]).Trim() : Convert.ToString(dtAuthRep.Rows[0]["AADHAAR"]).Trim().Substring(Convert.ToString(dtAuthRep.Rows[0]["AADHAAR"]).Trim().Length - 4).Trim());

                // Session.Add overwrites existing keys, so a repeated call replaces earlier
                // representative files. The content columns are read as text and turned into bytes
                // by getBytesFromEncodingDefault.
                Session.Add("AuthRepPhotoFileName", Convert.ToString(dtAuthRep.Rows[0]["PhotoFileName"]));
                Session.Add("AuthRepPhotoFileContent", getBytesFromEncodingDefault(Convert.ToString(dtAuthRep.Rows[0]["PhotoFileContent"])));
                Session.Add("AuthRepSignatureFileName", Convert.ToString(dtAuthRep.Rows[0]["SignatureFileName"]));
                Session.Add("AuthRepSignatureFileContent", getBytesFromEncodingDefault(Convert.ToString(dtAuthRep.Rows[0]["SignatureFileContent"])));
                Session.Add("AuthRepPANFileName", Convert.ToString(dtAuthRep.Rows[0]["PANFileName"]));
                Session.Add("AuthRepPANFileContent", getBytesFromEncodingDefault(Convert.ToString(dtAuthRep.Rows[0]["PANFileContent"])));
                Session.Add("AuthRepAadhaarFileName", Convert.ToString(dtAuthRep.Rows[0]["AadhaarFileName"]));
                Session.Add("AuthRepAadhaarFileContent", getBytesFromEncodingDefault(Convert.ToString(dtAuthRep.Rows[0]["AadhaarFileContent"])));
            }
            else
            {
                
                wordApp.Run("replaceText", "##AuthRepNAME##", "NA");
                wordApp.Run("replaceText", "##AuthRepMobile##", "NA");
                wordApp.Run("replaceText", "##AuthRepEmail##", "NA");
                wordApp.Run("replaceText", "##AuthRepKYCNO##", "NA");
                wordApp.Run("replaceText", "##AuthRepFatherSpouseName##", "NA");
                wordApp.Run("replaceText", "##AuthRepMotherName##", "NA");
                wordApp.Run("replaceText", "##AuthRepDOB##", "NA");
                wordApp.Run("replaceText", "##AuthRepGender##", "NA");
                wordApp.Run("replaceText", "##AuthRepNationality##", "NA");
                wordApp.Run("replaceText", "##AuthRepAddress##", "NA");
                wordApp.Run("replaceText", "##AuthRepPAN##", "NA");
                wordApp.Run("replaceText", "##AuthRepAADHAAR##", "NA");
                wordApp.Run("replaceText", "##AuthRepAADHAARLast4digits##", "NA");

            }


        }
    }
}
