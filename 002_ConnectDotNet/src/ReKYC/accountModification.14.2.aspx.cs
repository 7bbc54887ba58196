/*
 * Fills a Word document's ##name## placeholders with the old and new values of a ReKYC
 * account-modification request. The address, date-of-birth and income methods each read the first
 * row of their own table for the request id. They take some values from that row and some from the
 * page's controls, store the proof file names and contents in Session, and then replace their
 * tokens. The bank method fills primary and numbered secondary bank tokens by comparing the bank
 * list from getBanksTable with the edited list held in Session["dtBanks"]. Any token left without
 * data is replaced with an empty string, so no ## marker survives in the output.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using garvaNor;
using System.Data.SqlClient;
using Microsoft.Office.Interop.Word;
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Linq;

namespace Connect_DotNet.ReKYC
{
    public partial class accountModification : commonPageClass
    {
        #region "Private Functions"
        /// <summary>
        /// Reads the REKYCMOD_ADDRESS row for requestId and writes the permanent (newADD*) and
        /// correspondence (newCOR_*) address tokens into newDocument. If no row exists, every token
        /// is still replaced with the empty defaults below. The proof names come from the page's
        /// dropdowns rather than from the row.
        /// </summary>
        private void replaceUpdateAddressVariables(Document newDocument, string requestId, bool isUpdateAddress)
        {
            // Empty defaults keep the FindAndReplace calls at the end valid when the query returns
            // no rows; those placeholders are then blanked rather than left in the document.
            string NewAddPrf = "";
            string NewADD1 = "";
            string NewADD2 = "";
            string NewADD3 = "";

            string NewCITY = "";
            string NewPIN = "";
            string NewSTATE = "";
            string NewCOUNTRY = "";

            string NewCOR_AddPrf = "";
            string NewCOR_ADD1 = "";
            string NewCOR_ADD2 = "";
            string NewCOR_ADD3 = "";

            string NewCOR_CITY = "";
            string NewCOR_PIN = "";
            string NewCOR_STATE = "";
            string NewCOR_COUNTRY = "";

            ssDataFilter objdata = new ssDataFilter();
            objdata.TableName = "REKYCMOD_ADDRESS";
            // Single quotes are doubled so requestId stays inside the SQL string literal, and a
            // null requestId becomes '', which matches requestId=''. For example, O'Neil becomes
            // O''Neil.
            objdata.AddWhere("requestId='" + (requestId ?? "").Replace("'", "''") + "'");
            ssDataTable dt = objdata.getDataTable(true);
            // Only the first matching row is used; any further rows for the same request are
            // ignored.
            if (dt.Rows.Count > 0)
            {
                // The proof type is the text of the currently selected item in cmbAddressProof,
                // not a column of the row, so it reflects whatever the page has selected at this
                // point.
                NewAddPrf = cmbAddressProof.SelectedItem.Text;
                NewADD1 = Convert.ToString(dt.Rows[0]["ADD1"]);
                NewADD2 = Convert.ToString(dt.Rows[0]["ADD2"]);
                NewADD3 = Convert.ToString(dt.Rows[0]["ADD3"]);

                NewCITY = Convert.ToString(dt.Rows[0]["CITY"]);
                NewPIN = Convert.ToString(dt.Rows[0]["PIN"]);
                // The row stores a state value, and the displayed name is obtained by selecting
                // that value in the dropdown and reading back its text. As a side effect, the
                // dropdown is left showing the stored state. The country, correspondence state and
                // correspondence country below use the same round trip.
                cmbAddressState.SelectedValue = Convert.ToString(dt.Rows[0]["STATE"]);
                NewSTATE = cmbAddressState.SelectedItem.Text;
                cmbAddressCountry.SelectedValue = Convert.ToString(dt.Rows[0]["COUNTRY"]);
                NewCOUNTRY = cmbAddressCountry.SelectedItem.Text;

                NewCOR_AddPrf = cmbCorrAddressProof.SelectedItem.Text;
                NewCOR_ADD1 = Convert.ToString(dt.Rows[0]["COR_ADD1"]);
                NewCOR_ADD2 = Convert.ToString(dt.Rows[0]["COR_ADD2"]);
                NewCOR_ADD3 = Convert.ToString(dt.Rows[0]["COR_ADD3"]);

                NewCOR_CITY = Convert.ToString(dt.Rows[0]["COR_CITY"]);
                NewCOR_PIN = Convert.ToString(dt.Rows[0]["COR_PIN"]);
                cmbCorrAddressState.SelectedValue = Convert.ToString(dt.Rows[0]["COR_STATE"]);
                NewCOR_STATE = cmbCorrAddressState.SelectedItem.Text;
                cmbCorrAddressCountry.SelectedValue = Convert.ToString(dt.Rows[0]["COR_COUNTRY"]);
                NewCOR_COUNTRY = cmbCorrAddressCountry.SelectedItem.Text;

                // The proof file names and contents are kept in Session under fixed keys so code
                // elsewhere on the page can use them. Session.Add replaces any earlier value
                // stored under the same key. Contents are stored as strings in the table and
                // converted to bytes by getBytesFromEncodingDefault.
                Session.Add("AddPrfFileName", Convert.ToString(dt.Rows[0]["AddPrfFileName"]));
                Session.Add("AddPrfFileContent", getBytesFromEncodingDefault(Convert.ToString(dt.Rows[0]["AddPrfFileContent"])));
                Session.Add("COR_AddPrfFileName", Convert.ToString(dt.Rows[0]["COR_AddPrfFileName"]));
                Session.Add("COR_AddPrfFileContent", getBytesFromEncodingDefault(Convert.ToString(dt.Rows[0]["COR_AddPrfFileContent"])));
            }
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##newAddPrf##", NewAddPrf);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##newADD1##", NewADD1);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##newADD2##", NewADD2);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##newADD3##", NewADD3);

            MSoffice.WordAppServices.FindAndReplace(newDocument, "##newCITY##", NewCITY);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##newPIN##", NewPIN);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##newSTATE##", NewSTATE);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##newCOUNTRY##", NewCOUNTRY);

            MSoffice.WordAppServices.FindAndReplace(newDocument, "##newCOR_AddPrf##", NewCOR_AddPrf);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##newCOR_ADD1##", NewCOR_ADD1);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##newCOR_ADD2##", NewCOR_ADD2);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##newCOR_ADD3##", NewCOR_ADD3);

            MSoffice.WordAppServices.FindAndReplace(newDocument, "##newCOR_CITY##", NewCOR_CITY);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##newCOR_PIN##", NewCOR_PIN);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##newCOR_STATE##", NewCOR_STATE);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##newCOR_COUNTRY##", NewCOR_COUNTRY);
        }

        /// <summary>
        /// Reads the REKYCMOD_DOB row for requestId and fills ##NewDOB## and ##NewDOBPrf##. Both
        /// are empty when no row exists.
        /// </summary>
        private void replaceUpdateDOBVariables(Document newDocument, string requestId, bool isUpdateDOB)
        {
            string NewDOB = "";
            string NewDOBPrf = "";

            ssDataFilter objdata = new ssDataFilter();
            objdata.TableName = "REKYCMOD_DOB";
            // Quotes are doubled the same way as in the address query to keep requestId inside the
            // literal.
            objdata.AddWhere("requestId='" + (requestId ?? "").Replace("'", "''") + "'");
            ssDataTable dt = objdata.getDataTable(true);
            if (dt.Rows.Count > 0)
            {
                // The date itself comes from the dtDateofBirth control, not from the row; the row
                // only gates it and supplies the proof file. Convert.ToDateTime parses the control
                // value using the current culture. For example, 5 March 1990 is written as
                // 05-03-1990.
                NewDOB = Convert.ToDateTime(dtDateofBirth.Value).ToString("dd-MM-yyyy");
                NewDOBPrf = cmbDateofBirthProof.SelectedItem.Text;

                // The date-of-birth proof file name and its converted bytes are stored in Session
                // for later use.
                Session.Add("DOBPrfFileName", Convert.ToString(dt.Rows[0]["DOBPrfFileName"]));
                Session.Add("DOBPrfFileContent", getBytesFromEncodingDefault(Convert.ToString(dt.Rows[0]["DOBPrfFileContent"])));
            }
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewDOB##", NewDOB);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewDOBPrf##", NewDOBPrf);
        }

        /// <summary>
        /// Reads the REKYCMOD_INCOME row for requestId and fills the income proof and income range
        /// tokens from the page's dropdowns. Up to two proof files are also stored in Session.
        /// </summary>
        private void replaceIncomeRangeVariables(Document newDocument, string requestId, bool isIncomeRange)
        {
            string NewIncomeProof = "";
            string NewIncomeRange = "";

            ssDataFilter objdata = new ssDataFilter();
            objdata.TableName = "REKYCMOD_INCOME";
            objdata.AddWhere("requestId='" + (requestId ?? "").Replace("'", "''") + "'");
            ssDataTable dt = objdata.getDataTable(true);
            if (dt.Rows.Count > 0)
            {
                // Both values are the selected texts of the dropdowns; the database row only
                // decides whether they are filled.
                NewIncomeProof = cmbIncomeProof.SelectedItem.Text;
                NewIncomeRange = cmbIncomeRange.SelectedItem.Text;

                Session.Add("IncomePrfFileName", Convert.ToString(dt.Rows[0]["IncomePrfFileName"]));
                Session.Add("IncomePrfFileContent", getBytesFromEncodingDefault(Convert.ToString(dt.Rows[0]["IncomePrfFileContent"])));

                // The second proof file is optional. Its Session keys are written only when its
                // name is non-blank after trimming; otherwise any earlier IncomePrfFile2 values in
                // Session are left as they were.
                if (Convert.ToString(dt.Rows[0]["IncomePrfFile2Name"]).Trim().Length > 0)
                {
                    Session.Add("IncomePrfFile2Name", Convert.ToString(dt.Rows[0]["IncomePrfFile2Name"]));
                    Session.Add("IncomePrfFile2Content", getBytesFromEncodingDefault(Convert.ToString(dt.Rows[0]["IncomePrfFile2Content"])));
                }
            }
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewIncomeProof##", NewIncomeProof);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewIncomeRange##", NewIncomeRange);
        }

        /// <summary>
        /// Writes existing and new bank details into newDocument when isChangesInBank is true. Rows
        /// whose TYPE equals selectPrimary fill the primary tokens; every other row fills the next
        /// numbered secondary slot. When isChangesInBank is false, all bank tokens are blanked.
        /// </summary>
        private void replaceBankVariables(Document newDocument, bool isChangesInBank)
        {
            string ExistingPrimaryBankType = "";
            string ExistingPrimaryBankName = "";
            string ExistingPrimaryBankMICR = "";
            string ExistingPrimaryBankRTGS = "";
            string ExistingPrimaryBankACNO = "";
            string ExistingPrimaryBankACName = "";

            string NewPrimaryBankType = "";
            string NewPrimaryBankName = "";
            string NewPrimaryBankMICR = "";
            string NewPrimaryBankRTGS = "";
            string NewPrimaryBankACNO = "";
            string NewPrimaryBankACName = "";

            if (isChangesInBank)
            {
                // getBanksTable("") supplies the existing banks. If several rows match
                // selectPrimary, the last one wins, because each match overwrites the Existing*
                // variables.
                DataTable getBanksTableData = getBanksTable("");
                // i counts only secondary rows, so slots are numbered from 1 in row order
                // regardless of where the primary row sits. For example, the rows secondary,
                // primary, secondary fill slots 1 and 2.
                int i = 0;
                foreach (var row in getBanksTableData.Rows)
                {
                    DataRow dr = (DataRow)row;
                    if (Convert.ToString(dr["TYPE"]) == selectPrimary)
                    {
                        ExistingPrimaryBankType = Convert.ToString(dr["TYPE"]);
                        ExistingPrimaryBankName = Convert.ToString(dr["BANK"]);
                        ExistingPrimaryBankMICR = Convert.ToString(dr["MICR"]);
                        ExistingPrimaryBankRTGS = Convert.ToString(dr["RTGS"]);
                        ExistingPrimaryBankACNO = Convert.ToString(dr["ACNO"]);
                        ExistingPrimaryBankACName = Convert.ToString(dr["CLIENTNAME"]);
                    }
                    else
                    {
                        i++;
                        // Secondary tokens are replaced immediately inside the loop, because their
                        // names depend on i. The primary tokens are replaced once after both
                        // loops.
                        MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingSecondaryBank" + i.ToString() + "Type##", Convert.ToString(dr["TYPE"]));
                        MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingSecondaryBank" + i.ToString() + "BankName##", Convert.ToString(dr["BANK"]));
                        MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingSecondaryBank" + i.ToString() + "MICR##", Convert.ToString(dr["MICR"]));
                        MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingSecondaryBank" + i.ToString() + "RTGS##", Convert.ToString(dr["RTGS"]));
                        MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingSecondaryBank" + i.ToString() + "ACNO##", Convert.ToString(dr["ACNO"]));
                        MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingSecondaryBank" + i.ToString() + "ACName##", Convert.ToString(dr["CLIENTNAME"]));
                    }
                }
                // The edited bank list must already be stored in Session["dtBanks"] as a
                // DataTable; this code calls Select on it without a null check.
                DataTable dt = Session["dtBanks"] as DataTable;
                // Rows marked for removal are left out, so the New* tokens describe the bank list
                // as it will be after the modification.
                DataRow[] drNew = dt.Select("modStatus <> 'Remove'");
                // j numbers the new secondaries from 1 independently of i, so the existing and new
                // slot numbers do not have to line up.
                int j = 0;
                foreach (DataRow dr in drNew)
                {
                    if (Convert.ToString(dr["TYPE"]) == selectPrimary)
                    {
                        NewPrimaryBankType = Convert.ToString(dr["TYPE"]);
                        NewPrimaryBankName = Convert.ToString(dr["BANK"]);
                        NewPrimaryBankMICR = Convert.ToString(dr["MICR"]);
                        NewPrimaryBankRTGS = Convert.ToString(dr["RTGS"]);
                        NewPrimaryBankACNO = Convert.ToString(dr["ACNO"]);
                        NewPrimaryBankACName = Convert.ToString(dr["CLIENTNAME"]);
                    }
                    else
                    {
                        j++;
                        MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewSecondaryBank" + j.ToString() + "Type##", Convert.ToString(dr["TYPE"]));
                        MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewSecondaryBank" + j.ToString() + "BankName##", Convert.ToString(dr["BANK"]));
                        MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewSecondaryBank" + j.ToString() + "MICR##", Convert.ToString(dr["MICR"]));
                        MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewSecondaryBank" + j.ToString() + "RTGS##", Convert.ToString(dr["RTGS"]));
                        MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewSecondaryBank" + j.ToString() + "ACNO##", Convert.ToString(dr["ACNO"]));
                        MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewSecondaryBank" + j.ToString() + "ACName##", Convert.ToString(dr["CLIENTNAME"]));
                    }
                }
            }

            // The primary tokens are replaced last with whatever the loops found. They are empty
            // strings when isChangesInBank is false or when no row matched selectPrimary.
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingPrimaryBankType##", ExistingPrimaryBankType);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingPrimaryBankName##", ExistingPrimaryBankName);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingPrimaryBankMICR##", ExistingPrimaryBankMICR);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingPrimaryBankRTGS##", ExistingPrimaryBankRTGS);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingPrimaryBankACNO##", ExistingPrimaryBankACNO);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingPrimaryBankACName##", ExistingPrimaryBankACName);

            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewPrimaryBankType##", NewPrimaryBankType);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewPrimaryBankName##", NewPrimaryBankName);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewPrimaryBankMICR##", NewPrimaryBankMICR);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewPrimaryBankRTGS##", NewPrimaryBankRTGS);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewPrimaryBankACNO##", NewPrimaryBankACNO);
            MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewPrimaryBankACName##", NewPrimaryBankACName);

            // This runs after the numbered fills and blanks slots 0 to 5 of both lists, so any
            // slot without a bank loses its marker. Slots already filled no longer contain their
            // token and are unaffected. For example, with two existing secondaries, slots 1 and 2
            // keep their data and slots 0 and 3 to 5 are cleared. Secondary rows beyond slot 5 get
            // no cleanup here.
            for (int i = 0; i <= 5; i++)
            {
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingSecondaryBank" + i.ToString() + "Type##", string.Empty);
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingSecondaryBank" + i.ToString() + "BankName##", string.Empty);
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingSecondaryBank" + i.ToString() + "MICR##", string.Empty);
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingSecondaryBank" + i.ToString() + "RTGS##", string.Empty);
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingSecondaryBank" + i.ToString() + "ACNO##", string.Empty);
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##ExistingSecondaryBank" + i.ToString() + "ACName##", string.Empty);

                MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewSecondaryBank" + i.ToString() + "Type##", string.Empty);
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewSecondaryBank" + i.ToString() + "BankName##", string.Empty);
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewSecondaryBank" + i.ToString() + "MICR##", string.Empty);
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewSecondaryBank" + i.ToString() + "RTGS##", string.Empty);
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewSecondaryBank" + i.ToString() + "ACNO##", string.Empty);
                MSoffice.WordAppServices.FindAndReplace(newDocument, "##NewSecondaryBank" + i.ToString() + "ACName##", string.Empty);
            }
        }
        #endregion
    }
}
