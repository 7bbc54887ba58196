/*
 * Fills ##Name## placeholders in an open Word change-request letter with a client's requested
 * changes, using one private method per kind of change. The address, date-of-birth and income
 * methods each read the first REKYCMOD_* row for a request id. They take display texts from the
 * page's dropdowns and date control, and store each proof file's name and converted content in
 * Session under fixed keys before replacing their tokens. The bank method compares the banks
 * returned by getBanksTable with the edited list kept in Session["dtBanks"]. Every method replaces
 * its tokens even when there is no data, using empty strings, so no raw placeholder stays in the
 * letter.
 */
using System;

namespace Connect_DotNet.ReKYC {
    public partial class accountModification : commonPageClass {
        /// <summary>
        /// This function replaces Addsress related variables in letter with their values.
        /// </summary>
        /// <param name="newDocument">Document in which the replacement has to be done</param>
        /// <param name="requestId">Request Id whose details are required for replacing value of the variables</param>
        private void replaceUpdateAddressVariables(Microsoft.Office.Interop.Word.Document newDocument, string requestId, bool isUpdateAddress) {
            // Variables for Address 
            string newAddressProof = "";
            // Every value starts empty, so when the request has no address row the tokens below
            // are still replaced and disappear from the letter instead of showing as raw
            // placeholders.
            string newADD1 = "";
            string newADD2 = "";
            string newADD3 = "";
            string newCITY = "";
            string newPIN = "";
            string newSTATE = "";
            string newCOUNTRY = "";
            string newCorrAddressProof = "";
            string newCOR_ADD1 = "";
            string newCOR_ADD2 = "";
            string newCOR_ADD3 = "";
            string newCOR_CITY = "";
            string newCOR_PIN = "";
            string newCOR_STATE = "";
            string newCOR_COUNTRY = "";
            // End Variables for Address
            // Reading Address details from tables
            garvaNor.ssDataFilter dtRekycmodAddress = new garvaNor.ssDataFilter();
            dtRekycmodAddress.TableName = "REKYCMOD_ADDRESS";
            // The request id is placed inside a quoted literal with each single quote doubled, so
            // an id such as O'B is written as 'O''B'; a null id is treated as an empty string.
            dtRekycmodAddress.AddWhere("requestId='" + (requestId ?? "").Replace("'", "''") + "'");
            garvaNor.ssDataTable dtResult = dtRekycmodAddress.getDataTable(true);
            // Only the first matching row is read. With no row, every address value stays empty
            // and no Session entries are written, so any proof files stored earlier under these
            // keys stay as they were.
            if (dtResult.Rows.Count > 0) {
                // The proof type comes from the current selection of cmbAddressProof, not from the
                // table row, so the dropdown must already show the request's choice; with nothing
                // selected, SelectedItem is null and reading Text throws.
                newAddressProof = cmbAddressProof.SelectedItem.Text;
                newADD1 = Convert.ToString(dtResult.Rows[0]["ADD1"]);
                newADD2 = Convert.ToString(dtResult.Rows[0]["ADD2"]);
                newADD3 = Convert.ToString(dtResult.Rows[0]["ADD3"]);
                newCITY = Convert.ToString(dtResult.Rows[0]["CITY"]);
                newPIN = Convert.ToString(dtResult.Rows[0]["PIN"]);
                // The stored state code is pushed into the dropdown and the selected item's text
                // read back, which turns the code into its display name. This also changes what
                // the page shows as selected, and a code that is not in the list makes the
                // SelectedValue setter throw.
                cmbAddressState.SelectedValue = Convert.ToString(dtResult.Rows[0]["STATE"]);
                newSTATE = cmbAddressState.SelectedItem.Text;
                cmbAddressCountry.SelectedValue = Convert.ToString(dtResult.Rows[0]["COUNTRY"]);
                newCOUNTRY = cmbAddressCountry.SelectedItem.Text;
                // Correspondence Address
                newCorrAddressProof = cmbCorrAddressProof.SelectedItem.Text;
                newCOR_ADD1 = Convert.ToString(dtResult.Rows[0]["COR_ADD1"]);
                newCOR_ADD2 = Convert.ToString(dtResult.Rows[0]["COR_ADD2"]);
                newCOR_ADD3 = Convert.ToString(dtResult.Rows[0]["COR_ADD3"]);
                newCOR_CITY = Convert.ToString(dtResult.Rows[0]["COR_CITY"]);
                newCOR_PIN = Convert.ToString(dtResult.Rows[0]["COR_PIN"]);
                // The correspondence state and country use their own dropdowns for the same
                // code-to-name lookup, so the permanent address selections made above are left
                // alone.
                cmbCorrAddressState.SelectedValue = Convert.ToString(dtResult.Rows[0]["COR_STATE"]);
                newCOR_STATE = cmbCorrAddressState.SelectedItem.Text;
                cmbCorrAddressCountry.SelectedValue = Convert.ToString(dtResult.Rows[0]["COR_COUNTRY"]);
                newCOR_COUNTRY = cmbCorrAddressCountry.SelectedItem.Text;
                // End Correspondence Address

                Session.Add("AddPrfFileName", Convert.ToString(dtResult.Rows[0]["AddPrfFileName"]));
                // The content column is read as a string and passed through
                // getBytesFromEncodingDefault before storing. Name and content are always written
                // as a pair from the same row, and Session.Add replaces any value already held
                // under a key, so a later request overwrites these files.
                Session.Add("AddPrfFileContent", getBytesFromEncodingDefault(Convert.ToString(dtResult.Rows[0]["AddPrfFileContent"])));
                Session.Add("COR_AddPrfFileName", Convert.ToString(dtResult.Rows[0]["COR_AddPrfFileName"]));
                Session.Add("COR_AddPrfFileContent", getBytesFromEncodingDefault(Convert.ToString(dtResult.Rows[0]["COR_AddPrfFileContent"])));
            }
            // Replacement sits outside the if block, so each address token is replaced exactly
            // once per call whether or not a row was found; an empty value simply removes the
            // token.
            Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##newAddPrf##", newAddressProof);
            Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##newADD1##", newADD1);
            Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##newADD2##", newADD2);
            Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##newADD3##", newADD3);
            Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##newCITY##", newCITY);
            Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##newPIN##", newPIN);
            Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##newSTATE##", newSTATE);
            Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##newCOUNTRY##", newCOUNTRY);
            Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##newCOR_AddPrf##", newCorrAddressProof);
            Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##newCOR_ADD1##", newCOR_ADD1);
            Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##newCOR_ADD2##", newCOR_ADD2);
            Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##newCOR_ADD3##", newCOR_ADD3);
            Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##newCOR_CITY##", newCOR_CITY);
            Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##newCOR_PIN##", newCOR_PIN);
            Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##newCOR_STATE##", newCOR_STATE);
            Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##newCOR_COUNTRY##", newCOR_COUNTRY);
        }

        /// <summary>
        /// This function replaces DOB related variables in letter with their values.
        /// </summary>
        /// <param name="newDocument">Document in which the replacement has to be done</param>
        /// <param name="requestId">Request Id whose details are required for replacing value of the variables</param>
        private void replaceUpdateDOBVariables(Microsoft.Office.Interop.Word.Document newDocument, string requestId, bool isUpdateDOB) {
            // Variables for DOB
            string newDOBDate = "";
            // With no REKYCMOD_DOB row both values stay empty and the two DOB tokens are blanked.
            string newDOBPrfFile = "";
            // End Variables for DOB

            // Reading DOB details from tables
            garvaNor.ssDataFilter dtRekycmodDOB = new garvaNor.ssDataFilter();
            dtRekycmodDOB.TableName = "REKYCMOD_DOB";
            dtRekycmodDOB.AddWhere("requestId='" + (requestId ?? "").Replace("'", "''") + "'");
            garvaNor.ssDataTable dtResult = dtRekycmodDOB.getDataTable(true);
            // The row only shows that a DOB change exists for the request; the date itself is read
            // from the page's dtDateofBirth control, not from the table.
            if (dtResult.Rows.Count > 0) {
                // Formatted as two-digit day, two-digit month and four-digit year joined by
                // hyphens, so 5 March 1990 becomes 05-03-1990.
                newDOBDate = Convert.ToDateTime(dtDateofBirth.Value).ToString("dd-MM-yyyy");
                newDOBPrfFile = cmbDateofBirthProof.SelectedItem.Text;
                // These entries are written only when the row exists; otherwise DOBPrfFileName and
                // DOBPrfFileContent keep whatever an earlier call stored.
                Session.Add("DOBPrfFileName", Convert.ToString(dtResult.Rows[0]["DOBPrfFileName"]));
                Session.Add("DOBPrfFileContent", getBytesFromEncodingDefault(Convert.ToString(dtResult.Rows[0]["DOBPrfFileContent"])));
            }
            Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewDOB##", newDOBDate);
            Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewDOBPrf##", newDOBPrfFile);
        }

        /// <summary>
        /// This function replaces Income related variables in letter with their values.
        /// </summary>
        /// <param name="newDocument">Document in which the replacement has to be done</param>
        /// <param name="requestId">Request Id whose details are required for replacing value of the variables</param>
        private void replaceIncomeRangeVariables(Microsoft.Office.Interop.Word.Document newDocument, string requestId, bool isIncomeRange) {
            // Variables for Income
            string newIncomeProof = "";
            string newIncomeRange = "";
            // End Variables for Income

            // Reading Income details from tables
            garvaNor.ssDataFilter dtRekycmodIncome = new garvaNor.ssDataFilter();
            dtRekycmodIncome.TableName = "REKYCMOD_INCOME";
            dtRekycmodIncome.AddWhere("requestId='" + (requestId ?? "").Replace("'", "''") + "'");
            garvaNor.ssDataTable dtResult = dtRekycmodIncome.getDataTable(true);
            if (dtResult.Rows.Count > 0) {
                // Both the proof type and the income range are dropdown texts; the table row
                // supplies only the uploaded proof files.
                newIncomeProof = cmbIncomeProof.SelectedItem.Text;
                newIncomeRange = cmbIncomeRange.SelectedItem.Text;
                Session.Add("IncomePrfFileName", Convert.ToString(dtResult.Rows[0]["IncomePrfFileName"]));
                Session.Add("IncomePrfFileContent", getBytesFromEncodingDefault(Convert.ToString(dtResult.Rows[0]["IncomePrfFileContent"])));
                // The second proof file is optional and stored only when its name is non-blank
                // after trimming, so a name of three spaces is skipped. In that case
                // IncomePrfFile2Name and IncomePrfFile2Content keep any values stored earlier in
                // the session.
                if (!string.IsNullOrEmpty(Convert.ToString(dtResult.Rows[0]["IncomePrfFile2Name"]).Trim())) {
                    Session.Add("IncomePrfFile2Name", Convert.ToString(dtResult.Rows[0]["IncomePrfFile2Name"]));
                    Session.Add("IncomePrfFile2Content", getBytesFromEncodingDefault(Convert.ToString(dtResult.Rows[0]["IncomePrfFile2Content"])));
                }
            }
            // Only the two text tokens are replaced here; the proof files go to Session, not into
            // the letter.
            Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewIncomeProof##", newIncomeProof);
            Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewIncomeRange##", newIncomeRange);
        }

        /// <summary>
        /// This function replaces Bank related variables in letter with their values.
        /// </summary>
        /// <param name="newDocument">Document in which the replacement has to be done</param>
        /// <param name="isChangesInBank">Whether the values of the variables related to Bank are required or not</param>
        private void replaceBankVariables(Microsoft.Office.Interop.Word.Document newDocument, bool isChangesInBank) {
            // Variables for Bank
            string cClientType = "";
            // The c prefix holds the current primary bank and the n prefix the requested one. When
            // isChangesInBank is false all twelve stay empty, so the primary tokens are blanked.
            string cBankName = "";
            string cMicr = "";
            string cRtgs = "";
            string cAcno = "";
            string cClientName = "";
            string nClientType = "";
            string nBankName = "";
            string nMicr = "";
            string nRtgs = "";
            string nAcno = "";
            string nClientName = "";
            // End Variables for Bank

            if (isChangesInBank) {
                // Existing banks come from getBanksTable with an empty argument. A row whose TYPE
                // equals selectPrimary counts as the primary, and every other row as a secondary.
                System.Data.DataTable dtExistingBanks = getBanksTable("");
                int existSecBanksCount = 0;
                // If more than one row matches selectPrimary, each later row overwrites the
                // earlier values, so the last primary row wins.
                foreach (System.Data.DataRow dRow in dtExistingBanks.Rows) {
                    if (Convert.ToString(dRow["TYPE"]) == selectPrimary) {
                        cClientType = Convert.ToString(dRow["TYPE"]);
                        cBankName = Convert.ToString(dRow["BANK"]);
                        cMicr = Convert.ToString(dRow["MICR"]);
                        cRtgs = Convert.ToString(dRow["RTGS"]);
                        cAcno = Convert.ToString(dRow["ACNO"]);
                        cClientName = Convert.ToString(dRow["CLIENTNAME"]);
                    } else {
                        // Secondary slots are numbered from 1 in row order and filled at once. For
                        // example, rows primary, secondary, secondary fill ExistingSecondaryBank1
                        // and ExistingSecondaryBank2 and leave the counter at 2.
                        existSecBanksCount += 1;
                        Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingSecondaryBank" + existSecBanksCount.ToString() + "Type##", Convert.ToString(dRow["TYPE"]));
                        Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingSecondaryBank" + existSecBanksCount.ToString() + "BankName##", Convert.ToString(dRow["BANK"]));
                        Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingSecondaryBank" + existSecBanksCount.ToString() + "MICR##", Convert.ToString(dRow["MICR"]));
                        Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingSecondaryBank" + existSecBanksCount.ToString() + "RTGS##", Convert.ToString(dRow["RTGS"]));
                        Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingSecondaryBank" + existSecBanksCount.ToString() + "ACNO##", Convert.ToString(dRow["ACNO"]));
                        Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingSecondaryBank" + existSecBanksCount.ToString() + "ACName##", Convert.ToString(dRow["CLIENTNAME"]));
                    }
                }
                // When isChangesInBank is true, Session["dtBanks"] must hold a DataTable; if it is
                // missing or of another type, the as-cast gives null and the Select call below
                // throws.
                System.Data.DataTable dt = Session["dtBanks"] as System.Data.DataTable;
                System.Data.DataRow[] foundRows;
                // Rows whose modStatus is Remove are left out, so the new side of the letter lists
                // only banks that are kept or added.
                foundRows = dt.Select("modStatus <> 'Remove'");
                int newSecBanksCount = 0;
                foreach (System.Data.DataRow dRow in foundRows) {
                    // The same selectPrimary test is applied to the edited list, so a bank whose
                    // TYPE moved away from primary shows up in a NewSecondaryBank slot instead.
                    if (Convert.ToString(dRow["TYPE"]) == selectPrimary) {
                        nClientType = Convert.ToString(dRow["TYPE"]);
                        nBankName = Convert.ToString(dRow["BANK"]);
                        nMicr = Convert.ToString(dRow["MICR"]);
                        nRtgs = Convert.ToString(dRow["RTGS"]);
                        nAcno = Convert.ToString(dRow["ACNO"]);
                        nClientName = Convert.ToString(dRow["CLIENTNAME"]);
                    } else {
                        // New secondary slots are counted apart from the existing ones and start
                        // again at 1.
                        newSecBanksCount += 1;
                        Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewSecondaryBank" + newSecBanksCount.ToString() + "Type##", Convert.ToString(dRow["TYPE"]));
                        Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewSecondaryBank" + newSecBanksCount.ToString() + "BankName##", Convert.ToString(dRow["BANK"]));
                        Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewSecondaryBank" + newSecBanksCount.ToString() + "MICR##", Convert.ToString(dRow["MICR"]));
                        Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewSecondaryBank" + newSecBanksCount.ToString() + "RTGS##", Convert.ToString(dRow["RTGS"]));
                        Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewSecondaryBank" + newSecBanksCount.ToString() + "ACNO##", Convert.ToString(dRow["ACNO"]));
                        Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewSecondaryBank" + newSecBanksCount.ToString() + "ACName##", Convert.ToString(dRow["CLIENTNAME"]));
                    }
                }
            }
            // Primary tokens are replaced after both loops, so they receive the last primary row
            // found in each list, or empty strings when none was found or no bank change was
            // requested.
            Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingPrimaryBankType##", cClientType);
            Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingPrimaryBankName##", cBankName);
            Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingPrimaryBankMICR##", cMicr);
            Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingPrimaryBankRTGS##", cRtgs);
            Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingPrimaryBankACNO##", cAcno);
            Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingPrimaryBankACName##", cClientName);
            // If no kept row in dtBanks has the primary type, these new-primary tokens are blanked
            // while the existing-primary tokens above still show the current bank.
            Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewPrimaryBankType##", nClientType);
            Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewPrimaryBankName##", nBankName);
            Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewPrimaryBankMICR##", nMicr);
            Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewPrimaryBankRTGS##", nRtgs);
            Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewPrimaryBankACNO##", nAcno);
            Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewPrimaryBankACName##", nClientName);
            // This blanking pass runs after the filling loops, so slots that received data are
            // filled first and the remaining slot tokens are then emptied. With two existing
            // secondaries, slots 1 and 2 hold data and slots 0, 3, 4 and 5 are blanked. Slot 0 is
            // never filled because counting starts at 1, and slots numbered above 5 are not
            // touched by this loop.
            for (int i = 0; i <= 5; i++) {
                Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingSecondaryBank" + i.ToString() + "Type##", string.Empty);
                Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingSecondaryBank" + i.ToString() + "BankName##", string.Empty);
                Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingSecondaryBank" + i.ToString() + "MICR##", string.Empty);
                Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingSecondaryBank" + i.ToString() + "RTGS##", string.Empty);
                Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingSecondaryBank" + i.ToString() + "ACNO##", string.Empty);
                Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingSecondaryBank" + i.ToString() + "ACName##", string.Empty);
                Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewSecondaryBank" + i.ToString() + "Type##", string.Empty);
                Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewSecondaryBank" + i.ToString() + "BankName##", string.Empty);
                Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewSecondaryBank" + i.ToString() + "MICR##", string.Empty);
                Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewSecondaryBank" + i.ToString() + "RTGS##", string.Empty);
                Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewSecondaryBank" + i.ToString() + "ACNO##", string.Empty);
                Connect_DotNet.MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewSecondaryBank" + i.ToString() + "ACName##", string.Empty);
            }
        }
    }
}
