/*
 * Fills the address-update placeholders of a Word document opened in the given Word application.
 * It reads the first REKYCMOD_ADDRESS row for the request and turns the stored state and country
 * codes into display text through the page's dropdowns. It also puts both proof files into
 * Session, then runs the "replaceText" macro once per placeholder. If no row matches, every value
 * stays an empty string, except the two first address lines, which go through setEmptyDefaultValue
 * with "NA".
 */
using System;
using System.Collections.Generic;
using System.Data;
using garvaNor;
using Word = Microsoft.Office.Interop.Word;

namespace Connect_DotNet.ReKYC
{
    public partial class accountModification : commonPageClass
    {
        #region ##### Update Address #####
        private void replaceUpdateAddressVariables(Word.Application wordApp, string requestId, bool isUpdateAddress)
        {
            /* Add Address */
            string addProof = "", add1 = "", add2 = "", add3 = "", city = "", pin = "", st = "", ct = "";
            /* Correspondence Address */
            string CorraddProof = "", Corradd1 = "", Corradd2 = "", Corradd3 = "", Corrcity = "", Corrpin = "", Corrst = "", Corrct = "";

            ssDataFilter addressFilter = new ssDataFilter();
            addressFilter.TableName = "REKYCMOD_ADDRESS";
            // Single quotes are doubled so the request id stays inside the SQL string literal, and
            // a null id is sent as an empty string.
            addressFilter.AddWhere("requestId='" + (requestId ?? "").Replace("'", "''") + "'");
            DataTable addressTable = addressFilter.getDataTable(true);
            if (addressTable.Rows.Count > 0)
            {
                // Only the first row is used if several rows share the request id.
                DataRow row = addressTable.Rows[0];
                // The proof type comes from the combo's current selection, not from the row.
                addProof = cmbAddressProof.SelectedItem.Text;
                add1 = Convert.ToString(row["ADD1"]);
                add2 = Convert.ToString(row["ADD2"]);
                add3 = Convert.ToString(row["ADD3"]);
                city = Convert.ToString(row["CITY"]);
                pin = Convert.ToString(row["PIN"]);
                // Setting SelectedValue before reading SelectedItem.Text turns the stored code
                // into its label, and it also leaves the page's dropdown on that state.
                cmbAddressState.SelectedValue = Convert.ToString(row["STATE"]);
                st = cmbAddressState.SelectedItem.Text;
                cmbAddressCountry.SelectedValue = Convert.ToString(row["COUNTRY"]);
                ct = cmbAddressCountry.SelectedItem.Text;

                CorraddProof = cmbCorrAddressProof.SelectedItem.Text;
                Corradd1 = Convert.ToString(row["COR_ADD1"]);
                Corradd2 = Convert.ToString(row["COR_ADD2"]);
                Corradd3 = Convert.ToString(row["COR_ADD3"]);
                Corrcity = Convert.ToString(row["COR_CITY"]);
                Corrpin = Convert.ToString(row["COR_PIN"]);
                cmbCorrAddressState.SelectedValue = Convert.ToString(row["COR_STATE"]);
                Corrst = cmbCorrAddressState.SelectedItem.Text;
                cmbCorrAddressCountry.SelectedValue = Convert.ToString(row["COR_COUNTRY"]);
                Corrct = cmbCorrAddressCountry.SelectedItem.Text;

                // Session.Add overwrites any value already stored under the same key, so the most
                // recent request's files replace earlier ones.
                Session.Add("AddPrfFileName", Convert.ToString(row["AddPrfFileName"]));
                // The stored file content is a string and is turned back into bytes by the page's
                // helper before it is kept.
                Session.Add("AddPrfFileContent", getBytesFromEncodingDefault(Convert.ToString(row["AddPrfFileContent"])));
                Session.Add("COR_AddPrfFileName", Convert.ToString(row["COR_AddPrfFileName"]));
                Session.Add("COR_AddPrfFileContent", getBytesFromEncodingDefault(Convert.ToString(row["COR_AddPrfFileContent"])));
            }

            // Replacements run in list order, one macro call each.
            List<KeyValuePair<string, string>> replacements = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("##newAddPrf##", addProof),
                new KeyValuePair<string, string>("##newADD1##", CommonFunctions.setEmptyDefaultValue(add1, "NA")),
                new KeyValuePair<string, string>("##newADD2##", add2),
                new KeyValuePair<string, string>("##newADD3##", add3),
                new KeyValuePair<string, string>("##newCITY##", city),
                new KeyValuePair<string, string>("##newPIN##", pin),
                new KeyValuePair<string, string>("##newSTATE##", st),
                new KeyValuePair<string, string>("##newCOUNTRY##", ct),
                new KeyValuePair<string, string>("##newCOR_AddPrf##", CorraddProof),
                new KeyValuePair<string, string>("##newCOR_ADD1##", CommonFunctions.setEmptyDefaultValue(Corradd1, "NA")),
                new KeyValuePair<string, string>("##newCOR_ADD2##", Corradd2),
                new KeyValuePair<string, string>("##newCOR_ADD3##", Corradd3),
                new KeyValuePair<string, string>("##newCOR_CITY##", Corrcity),
                new KeyValuePair<string, string>("##newCOR_PIN##", Corrpin),
                new KeyValuePair<string, string>("##newCOR_STATE##", Corrst),
                new KeyValuePair<string, string>("##newCOR_COUNTRY##", Corrct)
            };

            // Run is called through the _Application interface, and the open document or its
            // template must provide a macro named replaceText.
            Word._Application oWord = wordApp;
            foreach (KeyValuePair<string, string> replacement in replacements)
            {
                object findText = replacement.Key;
                object replaceWith = replacement.Value;
                // Run takes its arguments by ref as objects, which is why each key and value is
                // boxed into a local first.
                oWord.Run("replaceText", ref findText, ref replaceWith);
            }
        }
        #endregion
    }
}
