/*
 * Fills the income-change placeholders of an open Word document for one request. When a
 * REKYCMOD_INCOME row exists, the displayed text comes from the page's income dropdowns and the
 * stored proof files are staged in session state.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using garvaNor;
using System.Data.SqlClient;
using DocumentFormat.OpenXml.Packaging;
using System.Net.Mail;
using System.Security.Cryptography;

using Microsoft.Office.Interop;

namespace Connect_DotNet.ReKYC
{
    public partial class accountModification : commonPageClass
    {
        private void replaceIncomeRangeVariables(Microsoft.Office.Interop.Word.Application wordApp, string requestId, bool isIncomeRange)
        {
            string newIncomeProof = "";
            string newIncomeRange = "";
            ssDataFilter oData = new ssDataFilter();
            oData.TableName = "REKYCMOD_INCOME";
            // Single quotes are doubled because the id is concatenated into the filter, and a null
            // id becomes an empty-string match.
            oData.AddWhere("requestId='" + (requestId ?? "").Replace("'", "''") + "'");
            ssDataTable oDT = oData.getDataTable(true);

            if (oDT.Rows.Count > 0)
            {
                // The text comes from the page's dropdowns, not from the stored row, and only the
                // first row's files are read.
                newIncomeProof = cmbIncomeProof.SelectedItem.Text;
                newIncomeRange = cmbIncomeRange.SelectedItem.Text;

                Session.Add("IncomePrfFileName", System.Convert.ToString(oDT.Rows[0]["IncomePrfFileName"]));
                Session.Add("IncomePrfFileContent", getBytesFromEncodingDefault(System.Convert.ToString(oDT.Rows[0]["IncomePrfFileContent"])));

                // The second proof file is optional, so its session keys are set only when its
                // stored name is not blank.
                if (!string.IsNullOrEmpty(System.Convert.ToString(oDT.Rows[0]["IncomePrfFile2Name"]).Trim()))
                {
                    Session.Add("IncomePrfFile2Name", System.Convert.ToString(oDT.Rows[0]["IncomePrfFile2Name"]));
                    Session.Add("IncomePrfFile2Content", getBytesFromEncodingDefault(System.Convert.ToString(oDT.Rows[0]["IncomePrfFile2Content"])));
                }
            }

            // Without a matching row, the proof placeholder is replaced with an empty string.
            wordApp.Run("replaceText", "##NewIncomeProof##", newIncomeProof);
            wordApp.Run("replaceText", "##NewIncomeRange##", CommonFunctions.setEmptyDefaultValue(newIncomeRange, "NA"));
        }
    }
}
