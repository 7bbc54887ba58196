/*
 * Prepares data for a ReKYC account-modification form built from a Word template.
 * updateCoordinatesFile joins JSON text sections, chosen by the requested changes, into a temp
 * coordinates file and keeps its path in the class field coordinatesPath. The tick helpers put a
 * tick or a blank in place of a placeholder, in three document models: a Word macro run through
 * the application, an Open XML body, and a Word interop Document. Each replace*Variables method
 * reads the saved modification row for a requestId and fills the form's ##…## placeholders, mostly
 * with text taken from page dropdowns. They also store proof file names and bytes in Session.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using garvaNor;
using System.Web.Security;
using System.IO;
using Connect_DotNet.MSoffice;

using MSWORD = Microsoft.Office.Interop.Word;

using System.Web.Services;
using static Connect_DotNet.ReKYC.commonPageClass;
using Newtonsoft.Json;
using AscDocGenAPIClient;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using System.Reflection;

namespace Connect_DotNet.ReKYC
{
    public partial class accountModification : commonPageClass
    {
        /// <summary>
        /// Writes the coordinates text for one request. Only the nominee, opt-out and DDPI-addition
        /// flags change what is written here.
        /// </summary>
        private void updateCoordinatesFile(string requestId, bool isUpdateMobile
            , bool isUpdateEmail
            , bool isUpdateAddress
            , bool isUpdateDOB
            , bool isIncomeRange
            , bool isChangesInBank
            , bool isAddAuthorizedRepresentative
            , bool isOptoutNomination
            , bool isChangesInNominee
            , bool isChangesInDP
            , bool isChangesInSegment
            , bool isDDPIAddition
            , bool isDDPIRevocation)
        {
            INIFile iNIFile = new INIFile("shrdbms_web.ini");
            string baseFolder = iNIFile.Read("KYC", "BASE_FOLDER");
            // The temp folder sits under the KYC BASE_FOLDER setting read from shrdbms_web.ini, at
            // ReKYC\Modification\temp.
            string baseDir = CommonFunctions.getFolder(baseFolder + "\\ReKYC" + "\\Modification\\temp");
            // The name combines the requestId with a timestamp down to ten-thousandths of a
            // second, so repeated runs for the same request get separate files.
            string tempFileName = "temp_" + requestId + "_" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + "_REKYCMOD_Coordinates.txt";
            // Set before the file is written, so the field holds the path even if the key lookup
            // or the write below throws.
            coordinatesPath = baseDir + "\\" + tempFileName;

            string Key_Val = ssFunctions.GetKeyData("REKYC_MOD_COORDINATES_KYC_SETUP", "", 0).Trim();
            // The key data is parsed as a JSON object whose named members hold text sections.
            // Sections are appended in a fixed order: CommonPages, then Nomination,
            // OptOutNomination, DDPIAddition.
            dynamic val = JsonConvert.DeserializeObject<dynamic>(Key_Val);

            string text= val["CommonPages"];

            if(isChangesInNominee){
                text += val["Nomination"];
            }
            if(isOptoutNomination){
                text += val["OptOutNomination"];
            }
            if(isDDPIAddition){
                text += val["DDPIAddition"];
            }

            // WriteAllText creates the file, or overwrites one that already has the same name.
            File.WriteAllText(coordinatesPath, text);
        }
        #region genericfunctions
        /// <summary>
        /// Uses a macro named "replaceText" in the running Word application. It passes the
        /// placeholder and its replacement, and fills the remaining macro argument slots with
        /// Type.Missing.
        /// </summary>
        private void replaceRequestSubmittedTick(Microsoft.Office.Interop.Word.Application wordApp,bool IsRequestSubmitted, string searchVar)
        {
            // True writes a tick followed by a space. False writes a single space, so the
            // placeholder text is removed in both cases.
            if (IsRequestSubmitted)
            {
                wordApp.Run("replaceText", searchVar, @"√ ", Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            }
            else
            {
                wordApp.Run("replaceText", searchVar, @" ", Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            }
        }

        /// <summary>
        /// Same tick-or-blank rule as the macro overload, applied directly to an Open XML document
        /// body.
        /// </summary>
        private void replaceRequestSubmittedTick(DocumentFormat.OpenXml.Wordprocessing.Body body, bool IsRequestSubmitted, string searchVar)
        {
            if (IsRequestSubmitted)
            {
                CommonFunctions.ReplaceTextInWordDocumentBody(body, searchVar, "√ ");
            }
            else
            {
                CommonFunctions.ReplaceTextInWordDocumentBody(body, searchVar, " ");
            }
        }
        /// <summary>
        /// Same tick-or-blank rule, applied to an interop Document through
        /// WordAppServices.FindAndReplace.
        /// </summary>
        private void replaceRequestSubmittedTick(MSWORD.Document newDocument, bool IsRequestSubmitted, string searchVar)
        {
            if (IsRequestSubmitted)
            {
                WordAppServices.FindAndReplace(newDocument, searchVar, "√ ");
            }
            else
            {
                WordAppServices.FindAndReplace(newDocument, searchVar, " ");
            }
        }
        /// <summary>
        /// Fills the permanent and correspondence address placeholders from the first
        /// REKYCMOD_ADDRESS row for the request. If there is no row, every placeholder is replaced
        /// with an empty string, except ADD1 and COR_ADD1, which go through setEmptyDefaultValue
        /// with "NA".
        /// </summary>
        private void replaceUpdateAddressVariables(DocumentFormat.OpenXml.Wordprocessing.Body body,string requestId, bool isUpdateAddress)
        {
            // address
            string newAddrPrf = "";
            string newADD1 = "";
            string newADD2 = "";
            string newADD3 = "";
            string newCITY = "";
            string newPIN = "";
            string newSTATE = "";
            string newCOUNTRY = "";
            //corr address
            string newCOR_AddPrf = "";
            string newCOR_ADD1 = "";
            string newCOR_ADD2 = "";
            string newCOR_ADD3 = "";
            string newCOR_CITY = "";
            string newCOR_PIN = "";
            string newCOR_STATE = "";
            string newCOR_COUNTRY = "";
            ssDataFilter filter = new ssDataFilter();
            filter.TableName = "REKYCMOD_ADDRESS";
            // A null requestId becomes an empty string, and single quotes are doubled so the value
            // stays inside the quoted SQL literal.
            filter.AddWhere("requestId='" + (requestId ?? "").Replace("'", "''") + "'");
            ssDataTable dt = filter.getDataTable(true);
            if (dt.Rows.Count > 0)
            {
                // The proof types come from the current dropdown selections, not from the row.
                newAddrPrf = cmbAddressProof.SelectedItem.Text;
                newADD1 = Convert.ToString(dt.Rows[0]["ADD1"]);
                newADD2 = Convert.ToString(dt.Rows[0]["ADD2"]);
                newADD3 = Convert.ToString(dt.Rows[0]["ADD3"]);
                newCITY = Convert.ToString(dt.Rows[0]["CITY"]);
                newPIN = Convert.ToString(dt.Rows[0]["PIN"]);
                // The stored state and country codes are loaded into the dropdowns so that
                // SelectedItem.Text gives their display names. This changes the page controls as a
                // side effect.
                cmbAddressState.SelectedValue= Convert.ToString(dt.Rows[0]["STATE"]);
                newSTATE = cmbAddressState.SelectedItem.Text;
                cmbAddressCountry.SelectedValue = Convert.ToString(dt.Rows[0]["COUNTRY"]);
                newCOUNTRY = cmbAddressCountry.SelectedItem.Text;
                newCOR_AddPrf = cmbCorrAddressProof.SelectedItem.Text;
                newCOR_ADD1 = Convert.ToString(dt.Rows[0]["COR_ADD1"]);
                newCOR_ADD2 = Convert.ToString(dt.Rows[0]["COR_ADD2"]);
                newCOR_ADD3 = Convert.ToString(dt.Rows[0]["COR_ADD3"]);
                newCOR_CITY = Convert.ToString(dt.Rows[0]["COR_CITY"]);
                newCOR_PIN = Convert.ToString(dt.Rows[0]["COR_PIN"]);
                cmbCorrAddressState.SelectedValue= Convert.ToString(dt.Rows[0]["COR_STATE"]);
                newCOR_STATE = cmbCorrAddressState.SelectedItem.Text;
                cmbCorrAddressCountry.SelectedValue= Convert.ToString(dt.Rows[0]["COR_COUNTRY"]);
                newCOR_COUNTRY = cmbCorrAddressCountry.SelectedItem.Text;

                // HttpSessionState.Add overwrites an existing key. Each call therefore replaces
                // the proof files stored by an earlier request in the same session. The stored
                // content text is turned into bytes by getBytesFromEncodingDefault.
                Session.Add("AddPrfFileName", Convert.ToString(dt.Rows[0]["AddPrfFileName"]));
                Session.Add("AddPrfFileContent", getBytesFromEncodingDefault(Convert.ToString(dt.Rows[0]["AddPrfFileContent"])));
                Session.Add("COR_AddPrfFileName", Convert.ToString(dt.Rows[0]["COR_AddPrfFileName"]));
                Session.Add("COR_AddPrfFileContent", getBytesFromEncodingDefault(Convert.ToString(dt.Rows[0]["COR_AddPrfFileContent"])));
            }

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##newAddPrf##", newAddrPrf);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##newADD1##", CommonFunctions.setEmptyDefaultValue(newADD1, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##newADD2##", newADD2);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##newADD3##", newADD3);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##newCITY##", newCITY);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##newPIN##", newPIN);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##newSTATE##", newSTATE);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##newCOUNTRY##", newCOUNTRY);

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##newCOR_AddPrf##", newCOR_AddPrf);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##newCOR_ADD1##", CommonFunctions.setEmptyDefaultValue(newCOR_ADD1, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##newCOR_ADD2##", newCOR_ADD2);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##newCOR_ADD3##", newCOR_ADD3);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##newCOR_CITY##", newCOR_CITY);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##newCOR_PIN##", newCOR_PIN);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##newCOR_STATE##", newCOR_STATE);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##newCOR_COUNTRY##", newCOR_COUNTRY);
        }

        /// <summary>
        /// Fills the new date-of-birth placeholders. The REKYCMOD_DOB row only decides whether
        /// values are used at all, and supplies the proof file kept in Session.
        /// </summary>
        private void replaceUpdateDOBVariables(DocumentFormat.OpenXml.Wordprocessing.Body body, string requestId, bool isUpdateDOB)
        {
            string newDOB = "";
            string newDOBPrf = "";           
            ssDataFilter filter = new ssDataFilter();
            filter.TableName = "REKYCMOD_DOB";
            filter.AddWhere("requestId='" + (requestId ?? "").Replace("'", "''") + "'");
            ssDataTable dt = filter.getDataTable(true);
            if (dt.Rows.Count > 0)
            {
                // The date comes from the page's dtDateofBirth control, not from the row. It is
                // formatted as a zero-padded day and month with a four-digit year, joined by
                // hyphens.
                newDOB = Convert.ToDateTime(dtDateofBirth.Value).ToString("dd-MM-yyyy");
                newDOBPrf = cmbDateofBirthProof.SelectedItem.Text;
                
                Session.Add("DOBPrfFileName", Convert.ToString(dt.Rows[0]["DOBPrfFileName"]));
                Session.Add("DOBPrfFileContent", getBytesFromEncodingDefault(Convert.ToString(dt.Rows[0]["DOBPrfFileContent"])));
            }

            // If no row exists, NewDOB goes through setEmptyDefaultValue with "NA", while the
            // proof placeholder is emptied.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewDOB##", CommonFunctions.setEmptyDefaultValue(newDOB, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewDOBPrf##", newDOBPrf);
        }

        /// <summary>
        /// Fills the income proof and income range placeholders, using text from the dropdowns,
        /// once a REKYCMOD_INCOME row exists for the request.
        /// </summary>
        private void replaceIncomeRangeVariables(DocumentFormat.OpenXml.Wordprocessing.Body body, string requestId, bool isIncomeRange)
        {
            string newIncomeProof = "";
            string newIncomeRange = "";
            ssDataFilter filter = new ssDataFilter();
            filter.TableName = "REKYCMOD_INCOME";
            filter.AddWhere("requestId='" + (requestId ?? "").Replace("'", "''") + "'");
            ssDataTable dt = filter.getDataTable(true);
            if (dt.Rows.Count > 0)
            {
                newIncomeProof = cmbIncomeProof.SelectedItem.Text;
                newIncomeRange = cmbIncomeRange.SelectedItem.Text;

                Session.Add("IncomePrfFileName", Convert.ToString(dt.Rows[0]["IncomePrfFileName"]));
                Session.Add("IncomePrfFileContent", getBytesFromEncodingDefault(Convert.ToString(dt.Rows[0]["IncomePrfFileContent"])));
                // The second income proof is stored only when its file name is not blank after
                // trimming. Otherwise any IncomePrfFile2 entries already in Session are left as
                // they were.
                if(!String.IsNullOrEmpty(Convert.ToString(dt.Rows[0]["IncomePrfFile2Name"]).Trim()))
                {
                    Session.Add("IncomePrfFile2Name", Convert.ToString(dt.Rows[0]["IncomePrfFile2Name"]));
                    Session.Add("IncomePrfFile2Content", getBytesFromEncodingDefault(Convert.ToString(dt.Rows[0]["IncomePrfFile2Content"])));
                }
            }

            // The income proof has no fallback value, while the income range goes through
            // setEmptyDefaultValue with "NA".
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewIncomeProof##", newIncomeProof);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewIncomeRange##", CommonFunctions.setEmptyDefaultValue(newIncomeRange, "NA"));
        }
        #endregion
    }
}
