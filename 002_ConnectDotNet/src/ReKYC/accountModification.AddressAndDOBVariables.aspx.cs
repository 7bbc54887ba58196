/*
 * Fills the address and date-of-birth placeholders of an open Word template for one modification
 * request and stores that request's proof files in the session. Each method looks up the request's
 * row by requestId, takes some values from that row and some from the page's dropdowns and date
 * control, and then runs the template's replaceText macro once per placeholder. Dropdown
 * selections are changed as a side effect, so the page shows the stored state and country after a
 * call. When no row exists, every placeholder is still replaced, mostly with empty text, and the
 * session is left unchanged.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using garvaNor;

namespace Connect_DotNet.ReKYC
{
    public partial class accountModification : commonPageClass
    {
        private void replaceUpdateAddressVariables(Microsoft.Office.Interop.Word.Application wordApp, string requestId, bool isUpdateAddress)
        {
            string newAddPrf = "";
            string newADD1 = "";
            string newADD2 = "";
            string newADD3 = "";
            string newCity = "";
            string newPin = "";
            string newState = "";
            string newCountry = "";
            string new_COR_AddPrf = "";
            string new_COR_ADD1 = "";
            string new_COR_ADD2 = "";
            string new_COR_ADD3 = "";
            string new_COR_City = "";
            string new_COR_Pin = "";
            string new_COR_State = "";
            string new_COR_Country = "";

            garvaNor.ssDataFilter dataFilter = new garvaNor.ssDataFilter();
            dataFilter.TableName = "REKYCMOD_ADDRESS";
            // Single quotes in the id are doubled so the id stays inside one quoted literal, and a
            // null id becomes an empty string.
            dataFilter.AddWhere("requestId='" + (requestId ?? "").Replace("'", "''") + "'");

            garvaNor.ssDataTable dt = dataFilter.getDataTable(true);
            // Only the first row is read; with no row, all sixteen values stay empty strings.
            if (dt.Rows.Count > 0)
            {
                // The proof type is taken from the dropdown's current selection, not from the
                // stored row.
                newAddPrf = cmbAddressProof.SelectedItem.Text;
                newADD1 = Convert.ToString(dt.Rows[0]["ADD1"]);
                newADD2 = Convert.ToString(dt.Rows[0]["ADD2"]);
                newADD3 = Convert.ToString(dt.Rows[0]["ADD3"]);
                newCity = Convert.ToString(dt.Rows[0]["CITY"]);
                newPin = Convert.ToString(dt.Rows[0]["PIN"]);

                // Setting SelectedValue to the stored code before reading SelectedItem.Text turns
                // the code into the dropdown's display text; swapping these two steps would read
                // the previous selection instead.
                cmbAddressState.SelectedValue = Convert.ToString(dt.Rows[0]["STATE"]);
                newState = cmbAddressState.SelectedItem.Text;
                cmbAddressCountry.SelectedValue = Convert.ToString(dt.Rows[0]["COUNTRY"]);
                newCountry = cmbAddressCountry.SelectedItem.Text;

                new_COR_AddPrf = cmbCorrAddressProof.SelectedItem.Text;
                new_COR_ADD1 = Convert.ToString(dt.Rows[0]["COR_ADD1"]);
                new_COR_ADD2 = Convert.ToString(dt.Rows[0]["COR_ADD2"]);
                new_COR_ADD3 = Convert.ToString(dt.Rows[0]["COR_ADD3"]);
                new_COR_City = Convert.ToString(dt.Rows[0]["COR_CITY"]);
                new_COR_Pin = Convert.ToString(dt.Rows[0]["COR_PIN"]);
                cmbCorrAddressState.SelectedValue = Convert.ToString(dt.Rows[0]["COR_STATE"]);
                new_COR_State = cmbCorrAddressState.SelectedItem.Text;
                cmbCorrAddressCountry.SelectedValue = Convert.ToString(dt.Rows[0]["COR_COUNTRY"]);
                new_COR_Country = cmbCorrAddressCountry.SelectedItem.Text;

                // HttpSessionState.Add replaces any value already under the key, so a later
                // request's files overwrite an earlier one's.
                Session.Add("AddPrfFileName", Convert.ToString(dt.Rows[0]["AddPrfFileName"]));
                // The stored content is read as a string and turned into bytes by
                // getBytesFromEncodingDefault before it goes into the session.
                Session.Add("AddPrfFileContent", this.getBytesFromEncodingDefault(Convert.ToString(dt.Rows[0]["AddPrfFileContent"])));

                Session.Add("COR_AddPrfFileName", Convert.ToString(dt.Rows[0]["COR_AddPrfFileName"]));
                Session.Add("COR_AddPrfFileContent", this.getBytesFromEncodingDefault(Convert.ToString(dt.Rows[0]["COR_AddPrfFileContent"])));
            }

            // Each call runs the template's replaceText macro with a placeholder and its value, so
            // the template must define that macro and contain these exact tokens.
            wordApp.Run("replaceText", "##newAddPrf##", newAddPrf);
            // Only the first address line of each address goes through setEmptyDefaultValue with
            // "NA"; the other fields are passed as they are.
            wordApp.Run("replaceText", "##newADD1##", CommonFunctions.setEmptyDefaultValue(newADD1, "NA"));
            wordApp.Run("replaceText", "##newADD2##", newADD2);
            wordApp.Run("replaceText", "##newADD3##", newADD3);
            wordApp.Run("replaceText", "##newCITY##", newCity);
            wordApp.Run("replaceText", "##newPIN##", newPin);
            wordApp.Run("replaceText", "##newSTATE##", newState);
            wordApp.Run("replaceText", "##newCOUNTRY##", newCountry);
            wordApp.Run("replaceText", "##newCOR_AddPrf##", new_COR_AddPrf);
            wordApp.Run("replaceText", "##newCOR_ADD1##", CommonFunctions.setEmptyDefaultValue(new_COR_ADD1, "NA"));
            wordApp.Run("replaceText", "##newCOR_ADD2##", new_COR_ADD2);
            wordApp.Run("replaceText", "##newCOR_ADD3##", new_COR_ADD3);
            wordApp.Run("replaceText", "##newCOR_CITY##", new_COR_City);
            wordApp.Run("replaceText", "##newCOR_PIN##", new_COR_Pin);
            wordApp.Run("replaceText", "##newCOR_STATE##", new_COR_State);
            wordApp.Run("replaceText", "##newCOR_COUNTRY##", new_COR_Country);
        }

        private void replaceUpdateDOBVariables(Microsoft.Office.Interop.Word.Application wordApp, string requestId, bool isUpdateDOB)
        {
            string newDob = "";
            string newDobPrf = "";

            garvaNor.ssDataFilter dataFilter = new garvaNor.ssDataFilter();
            dataFilter.TableName = "REKYCMOD_DOB";
            dataFilter.AddWhere("requestId='" + (requestId ?? "").Replace("'", "''") + "'");
            garvaNor.ssDataTable dt = dataFilter.getDataTable(true);
            if (dt.Rows.Count > 0)
            {
                // The date comes from the dtDateofBirth control and the proof from the dropdown,
                // and the table row only decides whether they are used; for example 5 March 1990
                // becomes "05-03-1990".
                newDob = Convert.ToDateTime(dtDateofBirth.Value).ToString("dd-MM-yyyy");
                newDobPrf = cmbDateofBirthProof.SelectedItem.Text;

                Session.Add("DOBPrfFileName", Convert.ToString(dt.Rows[0]["DOBPrfFileName"]));
                Session.Add("DOBPrfFileContent", this.getBytesFromEncodingDefault(Convert.ToString(dt.Rows[0]["DOBPrfFileContent"])));
            }

            // With no matching row, newDob stays empty before it goes through setEmptyDefaultValue
            // with "NA".
            wordApp.Run("replaceText", "##NewDOB##", CommonFunctions.setEmptyDefaultValue(newDob, "NA"));
            wordApp.Run("replaceText", "##NewDOBPrf##", newDobPrf);
        }
    }
}
