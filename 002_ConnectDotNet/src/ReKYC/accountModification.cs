/*
 * Fills the authorized-representative placeholders of a Word document for one request. It reads
 * the REKYCMOD_AUTHREP row for the request ID and runs the Word macro "replaceText" once per
 * placeholder. When a row is found, it also puts the file names and byte contents of the
 * representative's photo, signature, PAN and Aadhaar into Session, and sets the page's gender
 * combo box along the way. When no row is found, every placeholder becomes "NA".
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using garvaNor;
using System.Text;
using DevExpress.Web;
using DevExpress.Web.ASPxPivotGrid;
using DevExpress.Data.PivotGrid;
using Microsoft.Office.Interop.Word;
using DocumentFormat.OpenXml.Bibliography;
using DocumentFormat.OpenXml.Wordprocessing;
using System.Management.Instrumentation;
using System.Data.OleDb;
using System.Data;
using DocumentFormat.OpenXml.Spreadsheet;

namespace Connect_DotNet.ReKYC
{
    public partial class accountModification : commonPageClass
    {
        /// <summary>
        /// The caller passes a Word Application that already holds the target document. Only the
        /// first matching row is used, even if several rows share the request ID.
        /// </summary>
        private void replaceAddAuthorizedRepresentativeVariables(Application wordApp, string requestId, bool isAddAuthorizedRepresentative)
        {
            ssDataFilter myAuthRepFilter = new ssDataFilter();
            myAuthRepFilter.TableName = "REKYCMOD_AUTHREP";
            // Single quotes in the ID are doubled so the value stays inside the SQL literal; for
            // example, O'Neil becomes O''Neil. A null ID is turned into an empty string first, so
            // the filter then matches an empty requestId.
            myAuthRepFilter.AddWhere("requestId='" + (requestId ?? string.Empty).Replace("'", "''") + "'");
            ssDataTable myAuthRepDataTable = myAuthRepFilter.getDataTable(true);
            string s64Content;
            if (myAuthRepDataTable.Rows.Count > 0)
            {
                // Each value is trimmed before it replaces its ##...## marker.
                wordApp.Run("replaceText", "##AuthRepNAME##", Convert.ToString(myAuthRepDataTable.Rows[0]["NAME"]).Trim());
                wordApp.Run("replaceText", "##AuthRepMobile##", Convert.ToString(myAuthRepDataTable.Rows[0]["Mobile"]).Trim());
                wordApp.Run("replaceText", "##AuthRepEmail##", Convert.ToString(myAuthRepDataTable.Rows[0]["Email"]).Trim());
                wordApp.Run("replaceText", "##AuthRepKYCNO##", Convert.ToString(myAuthRepDataTable.Rows[0]["KYCNO"]).Trim());
                wordApp.Run("replaceText", "##AuthRepFatherSpouseName##", Convert.ToString(myAuthRepDataTable.Rows[0]["FatherSpouseName"]).Trim());
                wordApp.Run("replaceText", "##AuthRepMotherName##", Convert.ToString(myAuthRepDataTable.Rows[0]["MotherName"]).Trim());
                // The date is written as day-month-year with dashes; for example, 5 March 1990
                // becomes 05-03-1990.
                wordApp.Run("replaceText", "##AuthRepDOB##", Convert.ToDateTime(myAuthRepDataTable.Rows[0]["DOB"]).ToString("dd-MM-yyyy").Trim());
                // The stored gender code is set on the combo box so that its display text can be
                // read on the next line. The selection must be set before SelectedItem is read.
                cmbAuthorizedRepresentativeGender.SelectedValue = Convert.ToString(myAuthRepDataTable.Rows[0]["Gender"]).Trim();
                wordApp.Run("replaceText", "##AuthRepGender##", cmbAuthorizedRepresentativeGender.SelectedItem.Text);
                wordApp.Run("replaceText", "##AuthRepNationality##", Convert.ToString(myAuthRepDataTable.Rows[0]["Nationality"]).Trim());
                wordApp.Run("replaceText", "##AuthRepAddress##", Convert.ToString(myAuthRepDataTable.Rows[0]["Address"]).Trim());
                wordApp.Run("replaceText", "##AuthRepPAN##", Convert.ToString(myAuthRepDataTable.Rows[0]["PAN"]).Trim());
                wordApp.Run("replaceText", "##AuthRepAADHAAR##", Convert.ToString(myAuthRepDataTable.Rows[0]["AADHAAR"]).Trim());
                // Values of four characters or fewer are used whole. Longer values keep only their
                // last four characters; for example, 123456789012 gives 9012.
                wordApp.Run("replaceText", "##AuthRepAADHAARLast4digits##", 4 >= Convert.ToString(myAuthRepDataTable.Rows[0]["AADHAAR"]).Trim().Length ? Convert.ToString(myAuthRepDataTable.Rows[0]["AADHAAR"]).Trim() : Convert.ToString(myAuthRepDataTable.Rows[0]["AADHAAR"]).Trim().Substring(Convert.ToString(myAuthRepDataTable.Rows[0]["AADHAAR"]).Trim().Length - 4).Trim());
                s64Content = String.IsNullOrEmpty(Convert.ToString(myAuthRepDataTable.Rows[0]["PhotoFileContent"]).Trim()) ? string.Empty : Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(Convert.ToString(myAuthRepDataTable.Rows[0]["PhotoFileContent"])));
                // Session.Add replaces any value already stored under the same key, so each call
                // with a found row overwrites the previous request's files. The file contents are
                // stored as bytes converted from the column's string.
                Session.Add("AuthRepPhotoFileName", Convert.ToString(myAuthRepDataTable.Rows[0]["PhotoFileName"]));
                Session.Add("AuthRepPhotoFileContent", getBytesFromEncodingDefault(Convert.ToString(myAuthRepDataTable.Rows[0]["PhotoFileContent"])));
                Session.Add("AuthRepSignatureFileName", Convert.ToString(myAuthRepDataTable.Rows[0]["SignatureFileName"]));
                Session.Add("AuthRepSignatureFileContent", getBytesFromEncodingDefault(Convert.ToString(myAuthRepDataTable.Rows[0]["SignatureFileContent"])));
                Session.Add("AuthRepPANFileName", Convert.ToString(myAuthRepDataTable.Rows[0]["PANFileName"]));
                Session.Add("AuthRepPANFileContent", getBytesFromEncodingDefault(Convert.ToString(myAuthRepDataTable.Rows[0]["PANFileContent"])));
                Session.Add("AuthRepAadhaarFileName", Convert.ToString(myAuthRepDataTable.Rows[0]["AadhaarFileName"]));
                Session.Add("AuthRepAadhaarFileContent", getBytesFromEncodingDefault(Convert.ToString(myAuthRepDataTable.Rows[0]["AadhaarFileContent"])));
            }
            else
            {
                // In this branch Session is left as it is, so file entries from an earlier call
                // stay in place. The gender combo box is not changed either.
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
