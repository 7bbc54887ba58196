/*
 * Builds the signing material for an account-modification request: a coordinates file listing
 * signature positions for the pages the form will contain, and the filled-in Word form itself. The
 * coordinates are JSON fragments read from a setup key and joined in a fixed order depending on
 * which changes were requested. The replace methods fill `##name##` placeholders in the template
 * body from per-request rows in the REKYCMOD tables and from the page's dropdowns. They also put
 * the uploaded proof files into the session as file names and byte arrays. The tick overloads mark
 * a request section as chosen or not, through Word Interop or through OpenXml.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using static garvaNor.ssFunctions;

namespace Connect_DotNet.ReKYC
{
    public partial class accountModification : commonPageClass
    {
        /// <summary>
        /// Only the nominee, opt-out and DDPI-addition flags change the output; every request gets
        /// the common pages first.
        /// </summary>
        private void updateCoordinatesFile(string requestId, bool isUpdateMobile, bool isUpdateEmail
            , bool isUpdateAddress, bool isUpdateDOB, bool isIncomeRange, bool isChangesInBank
            , bool isAddAuthorizedRepresentative, bool isOptoutNomination, bool isChangesInNominee
            , bool isChangesInDP, bool isChangesInSegment, bool isDDPIAddition, bool isDDPIRevocation)
        {
            // create coordinates file
            INIFile iniFile = new INIFile("shrdbms_web.ini");
            string baseFolder = iniFile.Read("KYC", "BASE_FOLDER");
            string folderPath = CommonFunctions.getFolder(baseFolder + @"\ReKYC\Modification\temp");
            // The timestamp runs to ten-thousandths of a second, so two runs for the same request
            // id get different file names.
            string fileName = "temp_" + requestId + "_" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + "_REKYCMOD_Coordinates.txt";
            // The path is stored in the coordinatesPath member rather than returned, so a caller
            // reads it after this method has run.
            coordinatesPath = folderPath + @"\" + fileName;

            // The setup value is trimmed and parsed as dynamic JSON; each property is read as a
            // string fragment.
            dynamic coordinates = JsonConvert.DeserializeObject(garvaNor.ssFunctions.GetKeyData("REKYC_MOD_COORDINATES_KYC_SETUP", "", 0).Trim());
            // Fragments are joined by plain string concatenation with no separator, in the order
            // common pages, nomination, opt-out, DDPI addition.
            string jsonString = coordinates["CommonPages"];


            // changes in nominee information page
            if (isChangesInNominee)
            {
                jsonString += coordinates["Nomination"];
            }


            // changes in optout nominee page
            if (isOptoutNomination)
            {
                jsonString += coordinates["OptOutNomination"];
            }

            // addition of DDPI
            if (isDDPIAddition)
            {
                jsonString += coordinates["DDPIAddition"];
            }


            // write to file
            File.WriteAllText(coordinatesPath, jsonString);
        }

        /// <summary>
        /// Runs the template's own "replaceText" macro through the Word application object. A
        /// chosen section gets a tick followed by a space; an unchosen one gets a single space, so
        /// the placeholder never stays in the form.
        /// </summary>
        private void replaceRequestSubmittedTick(Microsoft.Office.Interop.Word.Application wordApp, bool IsRequestSubmitted, string searchVar)
        {
            if (IsRequestSubmitted)
                wordApp.Run("replaceText", searchVar, "√ ");
            else
                wordApp.Run("replaceText", searchVar, " ");
        }
        /// <summary>
        /// Same tick-or-blank rule as the Interop overload, applied to an OpenXml body.
        /// </summary>
        private void replaceRequestSubmittedTick(DocumentFormat.OpenXml.Wordprocessing.Body body, bool IsRequestSubmitted, string searchVar)
        {
            if (IsRequestSubmitted)
                CommonFunctions.ReplaceTextInWordDocumentBody(body, searchVar, "√ ");
            else
                CommonFunctions.ReplaceTextInWordDocumentBody(body, searchVar, " ");
        }

        /// <summary>
        /// Reads the first address row for the request and fills both the permanent and
        /// correspondence placeholders. Proof type, state and country are taken as dropdown display
        /// text, not as stored codes.
        /// </summary>
        private void replaceUpdateAddressVariables(DocumentFormat.OpenXml.Wordprocessing.Body body, string requestId, bool isUpdateAddress)
        {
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
            // get address
            garvaNor.ssDataFilter dataFilter = new garvaNor.ssDataFilter();
            dataFilter.TableName = "REKYCMOD_ADDRESS";
            // Single quotes are doubled before the id goes into the filter text, so O'Neil becomes
            // O''Neil. A null id is treated as an empty string.
            dataFilter.AddWhere("requestId='" + (requestId ?? "").Replace("'", "''") + "'");
            garvaNor.ssDataTable dtAdd = dataFilter.getDataTable(true);
            // With no row, every placeholder below is still replaced: all with empty strings,
            // except the first address lines, which go through setEmptyDefaultValue with "NA".
            if (dtAdd.Rows.Count > 0)
            {
                // The proof label comes from the dropdown's current selection, not from the
                // address row.
                NewAddPrf = cmbAddressProof.SelectedItem.Text;
                NewADD1 = Convert.ToString(dtAdd.Rows[0]["ADD1"]);
                NewADD2 = Convert.ToString(dtAdd.Rows[0]["ADD2"]);
                NewADD3 = Convert.ToString(dtAdd.Rows[0]["ADD3"]);
                NewCITY = Convert.ToString(dtAdd.Rows[0]["CITY"]);
                NewPIN = Convert.ToString(dtAdd.Rows[0]["PIN"]);
                // Setting SelectedValue to the stored code and then reading SelectedItem.Text
                // turns the state code into its display name. Country and correspondence fields
                // use the same two-step pattern.
                cmbAddressState.SelectedValue = Convert.ToString(dtAdd.Rows[0]["STATE"]);
                NewSTATE = cmbAddressState.SelectedItem.Text;
                cmbAddressCountry.SelectedValue = Convert.ToString(dtAdd.Rows[0]["COUNTRY"]);
                NewCOUNTRY = cmbAddressCountry.SelectedItem.Text;
                NewCOR_AddPrf = cmbCorrAddressProof.SelectedItem.Text;
                NewCOR_ADD1 = Convert.ToString(dtAdd.Rows[0]["COR_ADD1"]);
                NewCOR_ADD2 = Convert.ToString(dtAdd.Rows[0]["COR_ADD2"]);
                NewCOR_ADD3 = Convert.ToString(dtAdd.Rows[0]["COR_ADD3"]);
                NewCOR_CITY = Convert.ToString(dtAdd.Rows[0]["COR_CITY"]);
                NewCOR_PIN = Convert.ToString(dtAdd.Rows[0]["COR_PIN"]);


                cmbCorrAddressState.SelectedValue = Convert.ToString(dtAdd.Rows[0]["COR_STATE"]);
                NewCOR_STATE = cmbCorrAddressState.SelectedItem.Text;

                cmbCorrAddressCountry.SelectedValue = Convert.ToString(dtAdd.Rows[0]["COR_COUNTRY"]);
                NewCOR_COUNTRY = cmbCorrAddressCountry.SelectedItem.Text;


                // store the address proof info in session
                Session.Add("AddPrfFileName", Convert.ToString(dtAdd.Rows[0]["AddPrfFileName"]));
                // The stored file content is a string column, turned back into bytes with
                // getBytesFromEncodingDefault before it goes into the session.
                Session.Add("AddPrfFileContent", getBytesFromEncodingDefault(Convert.ToString(dtAdd.Rows[0]["AddPrfFileContent"])));
                Session.Add("COR_AddPrfFileName", Convert.ToString(dtAdd.Rows[0]["COR_AddPrfFileName"]));
                Session.Add("COR_AddPrfFileContent", getBytesFromEncodingDefault(Convert.ToString(dtAdd.Rows[0]["COR_AddPrfFileContent"])));
            }

            // Placeholder names must match the template exactly, including case, such as
            // `##newADD1##` or `##newCOR_PIN##`.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##newAddPrf##", NewAddPrf);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##newADD1##", CommonFunctions.setEmptyDefaultValue(NewADD1, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##newADD2##", NewADD2);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##newADD3##", NewADD3);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##newCITY##", NewCITY);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##newPIN##", NewPIN);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##newSTATE##", NewSTATE);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##newCOUNTRY##", NewCOUNTRY);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##newCOR_AddPrf##", NewCOR_AddPrf);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##newCOR_ADD1##", CommonFunctions.setEmptyDefaultValue(NewCOR_ADD1, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##newCOR_ADD2##", NewCOR_ADD2);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##newCOR_ADD3##", NewCOR_ADD3);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##newCOR_CITY##", NewCOR_CITY);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##newCOR_PIN##", NewCOR_PIN);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##newCOR_STATE##", NewCOR_STATE);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##newCOR_COUNTRY##", NewCOR_COUNTRY);
        }

        /// <summary>
        /// The date row is read only to see whether one exists and to get its proof file. The date
        /// itself comes from the dtDateofBirth control.
        /// </summary>
        private void replaceUpdateDOBVariables(DocumentFormat.OpenXml.Wordprocessing.Body body, string requestId, bool isUpdateDOB)
        {
            string NewDOB = "";
            string NewDOBPrf = "";
            // get date of birth
            garvaNor.ssDataFilter dataFilter = new garvaNor.ssDataFilter();
            dataFilter.TableName = "REKYCMOD_DOB";
            // Quotes are escaped here the same way as in the address lookup.
            dataFilter.AddWhere("requestId='" + (requestId ?? "").Replace("'", "''") + "'");
            garvaNor.ssDataTable dtDOB = dataFilter.getDataTable(true);
            if (dtDOB.Rows.Count > 0)
            {
                // Formatted as two-digit day, two-digit month and four-digit year, separated by
                // hyphens.
                NewDOB = Convert.ToDateTime(dtDateofBirth.Value).ToString("dd-MM-yyyy");
                NewDOBPrf = cmbDateofBirthProof.SelectedItem.Text;
                Session.Add("DOBPrfFileName", Convert.ToString(dtDOB.Rows[0]["DOBPrfFileName"]));
                Session.Add("DOBPrfFileContent", getBytesFromEncodingDefault(Convert.ToString(dtDOB.Rows[0]["DOBPrfFileContent"])));
            }

            // The date falls back to "NA" when empty; the proof placeholder is cleared to an empty
            // string.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewDOB##", CommonFunctions.setEmptyDefaultValue(NewDOB, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewDOBPrf##", NewDOBPrf);
        }

        /// <summary>
        /// Fills income proof and range from the dropdowns when an income row exists for the
        /// request, and puts up to two proof files into the session.
        /// </summary>
        private void replaceIncomeRangeVariables(DocumentFormat.OpenXml.Wordprocessing.Body body, string requestId, bool isIncomeRange)
        {
            string NewIncomeProof = "";
            string NewIncomeRange = "";
            // get income
            garvaNor.ssDataFilter dataFilter = new garvaNor.ssDataFilter();
            dataFilter.TableName = "REKYCMOD_INCOME";
            dataFilter.AddWhere("requestId='" + (requestId ?? "").Replace("'", "''") + "'");
            garvaNor.ssDataTable dtIncome = dataFilter.getDataTable(true);
            if (dtIncome.Rows.Count > 0)
            {
                NewIncomeProof = cmbIncomeProof.SelectedItem.Text;
                NewIncomeRange = cmbIncomeRange.SelectedItem.Text;
                Session.Add("IncomePrfFileName", Convert.ToString(dtIncome.Rows[0]["IncomePrfFileName"]));
                Session.Add("IncomePrfFileContent", getBytesFromEncodingDefault(Convert.ToString(dtIncome.Rows[0]["IncomePrfFileContent"])));

                // The second proof is added only when its name is non-blank after trimming.
                // Otherwise the IncomePrfFile2 session keys are left as they were.
                if (!string.IsNullOrEmpty(Convert.ToString(dtIncome.Rows[0]["IncomePrfFile2Name"]).Trim()))
                {
                    Session.Add("IncomePrfFile2Name", Convert.ToString(dtIncome.Rows[0]["IncomePrfFile2Name"]));
                    Session.Add("IncomePrfFile2Content", getBytesFromEncodingDefault(Convert.ToString(dtIncome.Rows[0]["IncomePrfFile2Content"])));
                }
            }

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewIncomeProof##", NewIncomeProof);
            // Only the range defaults to "NA"; with no row, the proof placeholder becomes an empty
            // string.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewIncomeRange##", CommonFunctions.setEmptyDefaultValue(NewIncomeRange, "NA"));
        }
    }
}
