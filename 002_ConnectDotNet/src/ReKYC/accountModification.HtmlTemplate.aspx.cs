/*
 * Builds one HTML document that describes a client's pending account-change request, with any
 * proof files embedded in it. replaceVariablesInHtmlTemplate loads Main.Htm and fills in the
 * session identity, then walks the request's change-type rows. Mobile and email sections are
 * filled from page controls and session values. Address, birth date, income and
 * authorised-representative sections each read one row from a REKYCMOD_* table keyed by request
 * id. Bank and nominee types are only flagged inside the loop; afterwards getTemplatesBanks and
 * getTemplatesNomination render them, adding one template copy per matching row. Dropdowns on the
 * page serve as code-to-text lookups, so building the document leaves their selections changed.
 */
#region

using System;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using garvaNor;

#endregion

namespace Connect_DotNet.ReKYC
{
    public partial class accountModification : commonPageClass
    {
        #region Templates HTML

        /// <summary>
        /// Returns the finished HTML for requestId. dtAccountModification must have a modType
        /// column, with one row per requested change. Every section placeholder in Main.Htm is
        /// replaced on every call, so a change type that was not requested leaves no placeholder
        /// text behind.
        /// </summary>
        private string replaceVariablesInHtmlTemplate(string baseFolderPath, string requestId, DataTable dtAccountModification)
        {
            // All template files, including the bank and nominee ones read later, are loaded from
            // this one folder, so it is passed down to the helper methods.
            string baseReKYCTemplatesFolderPath = CommonFunctions.getFolder(baseFolderPath + @"\ReKYC\Modification\Templates\htmlpdf");
            string replacedHtml = File.ReadAllText(baseReKYCTemplatesFolderPath + @"\Main.Htm");

            // Values are HTML-encoded before going into the template, so characters such as < or &
            // in a name cannot break the markup.
            replacedHtml = replacedHtml.Replace("##Name##", encodeHtml(ssApp.oApp.SessionVars.UserFullName));
            replacedHtml = replacedHtml.Replace("##UCC##", encodeHtml(ssApp.oApp.SessionVars.UserName));

            // Each section starts as an empty string. If its change type never appears, the
            // matching ##Templates...## placeholder is replaced with nothing.
            string modificationString_UpdateMobile = string.Empty;
            string modificationString_UpdateEmail = string.Empty;
            string modificationString_AddBank = string.Empty;
            string modificationString_SetPrimaryBank = string.Empty;
            string modificationString_RemoveBank = string.Empty;
            string modificationString_UpdateAddress = string.Empty;
            string modificationString_UpdateDOB = string.Empty;
            string modificationString_OptOutNomination = string.Empty;

            string modificationString_AddNomination = string.Empty;
            string modificationString_UpdateNomination = string.Empty;
            string modificationString_RemoveNomination = string.Empty;
            string modificationString_AddNewDP = string.Empty;
            string modificationString_SetPrimaryDP = string.Empty;
            string modificationString_AdditionAuthorizedRepresentative = string.Empty;
            string modificationString_UpdateSegments = string.Empty;
            string modificationString_DDPIAdditionRevocation = string.Empty;
            string modificationString_UpdateIncomeRange = string.Empty;

            //nomination value
            bool is_modificationString_AddNomination = false;
            // These flags record that a nominee operation was requested. The rendering waits until
            // after the loop, so several rows of the same type produce a single query and a single
            // rendered block.
            bool is_modificationString_UpdateNomination = false;
            bool is_modificationString_RemoveNomination = false;

            //bank values
            bool is_modificationString_AddBank = false;
            // Bank operations are deferred in the same way as nominee operations and rendered once
            // after the loop.
            bool is_modificationString_UpdateBank = false;
            bool is_modificationString_SetPrimaryBank = false;
            bool is_modificationString_RemoveBank = false;

            // Single-value types are tested with ==, while bank and nominee types are tested with
            // Contains. A modType string that contains more than one type constant goes to
            // whichever branch comes first in this chain, so reordering the branches changes the
            // result.
            foreach (DataRow dr in dtAccountModification.Rows)
            {
                // If the same type appears twice, the section is rebuilt and overwritten. Because
                // it reads the same sources each time, the result does not change.
                if (Convert.ToString(dr["modType"]) == typeUpdateMobile)
                {
                    modificationString_UpdateMobile = File.ReadAllText(baseReKYCTemplatesFolderPath + @"\TemplatesUpdateMobile.Htm");
                    // The old value comes from the page control and the new value from
                    // Session["newMobile"]. A missing session entry becomes an empty string
                    // through Convert.ToString.
                    modificationString_UpdateMobile = modificationString_UpdateMobile.Replace("##OldMobile##", encodeHtml(txtMobileOld.Value));
                    modificationString_UpdateMobile = modificationString_UpdateMobile.Replace("##NewMobile##", encodeHtml(Convert.ToString(Session["newMobile"])));
                }
                else if (Convert.ToString(dr["modType"]) == typeUpdateEmail)
                {
                    modificationString_UpdateEmail = File.ReadAllText(baseReKYCTemplatesFolderPath + @"\TemplatesUpdateEmail.Htm");
                    // The email section follows the same pattern: old value from the page field,
                    // new value from Session["newEmail"].
                    modificationString_UpdateEmail = modificationString_UpdateEmail.Replace("##OldEmail##", encodeHtml(txtEmailOld.Value));
                    modificationString_UpdateEmail = modificationString_UpdateEmail.Replace("##NewEmail##", encodeHtml(Convert.ToString(Session["newEmail"])));
                }
                else if (Convert.ToString(dr["modType"]) == typeUpdateAddress)
                {

                    // The request id has its quotes doubled by escapeSqlLiteral because it is
                    // concatenated inside a quoted SQL literal in the filter.
                    var oSQLDB = new garvaNor.ssDataFilter();
                    oSQLDB.TableName = "REKYCMOD_ADDRESS";
                    oSQLDB.AddWhere("requestId='" + escapeSqlLiteral(requestId) + "'");

                    DataTable dtUpdateAddress = oSQLDB.getDataTable(true);
                    // Only the first returned row is used. With no rows, the address section stays
                    // empty even though the change type was listed.
                    if (dtUpdateAddress.Rows.Count > 0)
                    {
                        modificationString_UpdateAddress = File.ReadAllText(baseReKYCTemplatesFolderPath + @"\TemplatesUpdateAddress.Htm");
                        // The proof type is taken from the dropdown's current selection, not from
                        // the table row.
                        modificationString_UpdateAddress = modificationString_UpdateAddress.Replace("##AddPrf##", encodeHtml(cmbAddressProof.SelectedItem.Text));
                        modificationString_UpdateAddress = modificationString_UpdateAddress.Replace("##ADD1##", encodeHtml(Convert.ToString(dtUpdateAddress.Rows[0]["ADD1"])));
                        modificationString_UpdateAddress = modificationString_UpdateAddress.Replace("##ADD2##", encodeHtml(Convert.ToString(dtUpdateAddress.Rows[0]["ADD2"])));
                        modificationString_UpdateAddress = modificationString_UpdateAddress.Replace("##ADD3##", encodeHtml(Convert.ToString(dtUpdateAddress.Rows[0]["ADD3"])));
                        modificationString_UpdateAddress = modificationString_UpdateAddress.Replace("##CITY##", encodeHtml(Convert.ToString(dtUpdateAddress.Rows[0]["CITY"])));
                        modificationString_UpdateAddress = modificationString_UpdateAddress.Replace("##PIN##", encodeHtml(Convert.ToString(dtUpdateAddress.Rows[0]["PIN"])));
                        // The state is stored as a code. Assigning it to SelectedValue and then
                        // reading SelectedItem.Text turns it into the display name, and the
                        // control is left showing that state.
                        cmbAddressState.SelectedValue = Convert.ToString(dtUpdateAddress.Rows[0]["STATE"]);
                        modificationString_UpdateAddress = modificationString_UpdateAddress.Replace("##STATE##", encodeHtml(cmbAddressState.SelectedItem.Text));
                        cmbAddressCountry.SelectedValue = Convert.ToString(dtUpdateAddress.Rows[0]["COUNTRY"]);
                        modificationString_UpdateAddress = modificationString_UpdateAddress.Replace("##COUNTRY##", encodeHtml(cmbAddressCountry.SelectedItem.Text));

                        // The correspondence address repeats the permanent-address steps using the
                        // COR_ columns and the correspondence dropdowns.
                        modificationString_UpdateAddress = modificationString_UpdateAddress.Replace("##COR_AddPrf##", encodeHtml(cmbCorrAddressProof.SelectedItem.Text));
                        modificationString_UpdateAddress = modificationString_UpdateAddress.Replace("##COR_ADD1##", encodeHtml(Convert.ToString(dtUpdateAddress.Rows[0]["COR_ADD1"])));
                        modificationString_UpdateAddress = modificationString_UpdateAddress.Replace("##COR_ADD2##", encodeHtml(Convert.ToString(dtUpdateAddress.Rows[0]["COR_ADD2"])));
                        modificationString_UpdateAddress = modificationString_UpdateAddress.Replace("##COR_ADD3##", encodeHtml(Convert.ToString(dtUpdateAddress.Rows[0]["COR_ADD3"])));
                        modificationString_UpdateAddress = modificationString_UpdateAddress.Replace("##COR_CITY##", encodeHtml(Convert.ToString(dtUpdateAddress.Rows[0]["COR_CITY"])));
                        modificationString_UpdateAddress = modificationString_UpdateAddress.Replace("##COR_PIN##", encodeHtml(Convert.ToString(dtUpdateAddress.Rows[0]["COR_PIN"])));

                        cmbCorrAddressState.SelectedValue = Convert.ToString(dtUpdateAddress.Rows[0]["COR_STATE"]);
                        modificationString_UpdateAddress = modificationString_UpdateAddress.Replace("##COR_STATE##", encodeHtml(cmbCorrAddressState.SelectedItem.Text));

                        cmbCorrAddressCountry.SelectedValue = Convert.ToString(dtUpdateAddress.Rows[0]["COR_COUNTRY"]);
                        modificationString_UpdateAddress = modificationString_UpdateAddress.Replace("##COR_COUNTRY##", encodeHtml(cmbCorrAddressCountry.SelectedItem.Text));


                        // Blank or whitespace-only stored content produces an empty placeholder.
                        // Otherwise the stored text is turned back into bytes with
                        // Encoding.Default, the same encoding getHttpPostedFileInfo uses to
                        // produce its text form, and then base64-encoded.
                        string addPrfFileContentBase64 = string.IsNullOrEmpty(Convert.ToString(dtUpdateAddress.Rows[0]["AddPrfFileContent"]).Trim()) ? string.Empty : Convert.ToBase64String(Encoding.Default.GetBytes(Convert.ToString(dtUpdateAddress.Rows[0]["AddPrfFileContent"])));
                        modificationString_UpdateAddress = modificationString_UpdateAddress.Replace("##AddPrfFileContent##", addPrfFileContentBase64);
                        string addPrfFileName = Convert.ToString(dtUpdateAddress.Rows[0]["AddPrfFileName"]);
                        // Path.GetExtension returns only the part from the last dot, so removing
                        // "." strips just the leading dot. For example, "scan.v2.PDF" gives ".PDF"
                        // and then "PDF", with case kept. A name with no extension gives an empty
                        // string.
                        string addPrfFileExtension = Path.GetExtension(addPrfFileName).Replace(".", "");
                        modificationString_UpdateAddress = modificationString_UpdateAddress.Replace("##AddPrfFileName##", encodeHtml(addPrfFileName));
                        modificationString_UpdateAddress = modificationString_UpdateAddress.Replace("##AddPrfFileExtension##", encodeHtml(addPrfFileExtension));//png img pdf; 

                        // The correspondence proof file is embedded the same way as the
                        // permanent-address proof.
                        string corAddPrfFileContentBase64 = string.IsNullOrEmpty(Convert.ToString(dtUpdateAddress.Rows[0]["COR_AddPrfFileContent"]).Trim()) ? string.Empty : Convert.ToBase64String(Encoding.Default.GetBytes(Convert.ToString(dtUpdateAddress.Rows[0]["COR_AddPrfFileContent"])));
                        modificationString_UpdateAddress = modificationString_UpdateAddress.Replace("##COR_AddPrfFileContent##", corAddPrfFileContentBase64);
                        string corAddPrfFileName = Convert.ToString(dtUpdateAddress.Rows[0]["COR_AddPrfFileName"]);
                        string corAddPrfFileExtension = Path.GetExtension(corAddPrfFileName).Replace(".", "");
                        modificationString_UpdateAddress = modificationString_UpdateAddress.Replace("##COR_AddPrfFileName##", encodeHtml(corAddPrfFileName));
                        modificationString_UpdateAddress = modificationString_UpdateAddress.Replace("##COR_AddPrfFileExtension##", encodeHtml(corAddPrfFileExtension));
                    }
                }
                else if (Convert.ToString(dr["modType"]) == typeUpdateDOB)
                {
                    var oSQLDB = new garvaNor.ssDataFilter();
                    oSQLDB.TableName = "REKYCMOD_DOB";
                    oSQLDB.AddWhere("requestId='" + escapeSqlLiteral(requestId) + "'");

                    DataTable dtUpdateDOB = oSQLDB.getDataTable(true);
                    // A matching REKYCMOD_DOB row is required for the section to appear. The dates
                    // themselves are read from the page's date controls; the row supplies only the
                    // proof file.
                    if (dtUpdateDOB.Rows.Count > 0)
                    {
                        modificationString_UpdateDOB = File.ReadAllText(baseReKYCTemplatesFolderPath + @"\TemplatesUpdateDOB.Htm");
                        // The old birth date comes from dtDateofBirthOld and the new one from
                        // dtDateofBirth, both page controls.
                        modificationString_UpdateDOB = modificationString_UpdateDOB.Replace("##OldDOB##", encodeHtml(dtDateofBirthOld.Value));
                        modificationString_UpdateDOB = modificationString_UpdateDOB.Replace("##NewDOB##", encodeHtml(dtDateofBirth.Value));
                        modificationString_UpdateDOB = modificationString_UpdateDOB.Replace("##DOBPrf##", encodeHtml(cmbDateofBirthProof.SelectedItem.Text));


                        string dobPrfFileContentBase64 = string.IsNullOrEmpty(Convert.ToString(dtUpdateDOB.Rows[0]["DOBPrfFileContent"]).Trim()) ? string.Empty : Convert.ToBase64String(Encoding.Default.GetBytes(Convert.ToString(dtUpdateDOB.Rows[0]["DOBPrfFileContent"])));
                        modificationString_UpdateDOB = modificationString_UpdateDOB.Replace("##DOBPrfFileContent##", dobPrfFileContentBase64);
                        string dobPrfFileName = Convert.ToString(dtUpdateDOB.Rows[0]["DOBPrfFileName"]);
                        string dobPrfFileExtension = Path.GetExtension(dobPrfFileName).Replace(".", "");
                        modificationString_UpdateDOB = modificationString_UpdateDOB.Replace("##DOBPrfFileName##", encodeHtml(dobPrfFileName));
                        modificationString_UpdateDOB = modificationString_UpdateDOB.Replace("##DOBPrfFileExtension##", encodeHtml(dobPrfFileExtension));//png img pdf;
                    }
                }
                else if (Convert.ToString(dr["modType"]) == typeUpdateIncomeRange)
                {
                    var oSQLDB = new garvaNor.ssDataFilter();
                    oSQLDB.TableName = "REKYCMOD_INCOME";
                    oSQLDB.AddWhere("requestId='" + escapeSqlLiteral(requestId) + "'");

                    DataTable dtUpdateIncome = oSQLDB.getDataTable(true);
                    if (dtUpdateIncome.Rows.Count > 0)
                    {
                        // The proof type and the income range shown come from the page dropdowns.
                        // The REKYCMOD_INCOME row supplies only the attached proof file.
                        modificationString_UpdateIncomeRange = File.ReadAllText(baseReKYCTemplatesFolderPath + @"\TemplatesUpdateIncomeRange.Htm");
                        modificationString_UpdateIncomeRange = modificationString_UpdateIncomeRange.Replace("##IncomeProof##", encodeHtml(cmbIncomeProof.SelectedItem.Text));
                        modificationString_UpdateIncomeRange = modificationString_UpdateIncomeRange.Replace("##IncomeRange##", encodeHtml(cmbIncomeRange.SelectedItem.Text));

                        // The income proof file is embedded with the same blank check, base64 step
                        // and extension handling used for the other proofs.
                        string incomePrfFileContentBase64 = string.IsNullOrEmpty(Convert.ToString(dtUpdateIncome.Rows[0]["IncomePrfFileContent"]).Trim()) ? string.Empty : Convert.ToBase64String(Encoding.Default.GetBytes(Convert.ToString(dtUpdateIncome.Rows[0]["IncomePrfFileContent"])));
                        modificationString_UpdateIncomeRange = modificationString_UpdateIncomeRange.Replace("##IncomePrfFileContent##", incomePrfFileContentBase64);
                        string incomePrfFileName = Convert.ToString(dtUpdateIncome.Rows[0]["IncomePrfFileName"]);
                        string incomePrfFileExtension = Path.GetExtension(incomePrfFileName).Replace(".", "");
                        modificationString_UpdateIncomeRange = modificationString_UpdateIncomeRange.Replace("##IncomePrfFileName##", encodeHtml(incomePrfFileName));
                        modificationString_UpdateIncomeRange = modificationString_UpdateIncomeRange.Replace("##IncomePrfFileExtension##", encodeHtml(incomePrfFileExtension));//png img pdf;
                    }
                }
                else if (Convert.ToString(dr["modType"]).Contains(typeAddBank))
                {
                    // Only the flag is set here; getTemplatesBanks builds the actual rows after
                    // the loop.
                    is_modificationString_AddBank = true;
                }
                else if (Convert.ToString(dr["modType"]).Contains(typeUpdateBank))
                {
                    is_modificationString_UpdateBank = true;
                }
                else if (Convert.ToString(dr["modType"]).Contains(typeSetPrimaryBank))
                {
                    is_modificationString_SetPrimaryBank = true;
                }
                else if (Convert.ToString(dr["modType"]).Contains(typeRemoveBank))
                {
                    is_modificationString_RemoveBank = true;
                }
                else if (Convert.ToString(dr["modType"]) == typeOptoutNomination)
                {
                    // Opting out of nomination needs no table lookup. The section only repeats the
                    // client name and UCC from the session.
                    modificationString_OptOutNomination = File.ReadAllText(baseReKYCTemplatesFolderPath + @"\TemplatesOptOutNomination.Htm");
                    modificationString_OptOutNomination = modificationString_OptOutNomination.Replace("##Name##", encodeHtml(ssApp.oApp.SessionVars.UserFullName));
                    modificationString_OptOutNomination = modificationString_OptOutNomination.Replace("##UCC##", encodeHtml(ssApp.oApp.SessionVars.UserName));
                }
                else if (Convert.ToString(dr["modType"]).Contains(typeRemoveNominee))
                {
                    is_modificationString_RemoveNomination = true;
                }
                else if (Convert.ToString(dr["modType"]).Contains(typeAddNominee))
                {
                    is_modificationString_AddNomination = true;
                }
                else if (Convert.ToString(dr["modType"]).Contains(typeUpdateNominee))
                {
                    is_modificationString_UpdateNomination = true;
                }
                else if (Convert.ToString(dr["modType"]) == typeAddAuthorizedRepresentative)
                {
                    // An authorised representative is read as a single row. Its four attachments
                    // (photo, signature, PAN and Aadhaar files) are each embedded with content,
                    // name and extension.
                    var oSQLDB = new garvaNor.ssDataFilter();
                    oSQLDB.TableName = "REKYCMOD_AUTHREP";
                    oSQLDB.AddWhere("requestId='" + escapeSqlLiteral(requestId) + "'");

                    DataTable dtAddAuthorizedRepresentative = oSQLDB.getDataTable(true);
                    if (dtAddAuthorizedRepresentative.Rows.Count > 0)
                    {
                        modificationString_AdditionAuthorizedRepresentative = File.ReadAllText(baseReKYCTemplatesFolderPath + @"\TemplatesAdditionAuthorizedRepresentative.Htm");
                        // requestId, subcd and ucc are copied from the row itself. requestId
                        // therefore equals the filter value used in the query.
                        modificationString_AdditionAuthorizedRepresentative = modificationString_AdditionAuthorizedRepresentative.Replace("##requestId##", encodeHtml(Convert.ToString(dtAddAuthorizedRepresentative.Rows[0]["requestId"])));
                        modificationString_AdditionAuthorizedRepresentative = modificationString_AdditionAuthorizedRepresentative.Replace("##subcd##", encodeHtml(Convert.ToString(dtAddAuthorizedRepresentative.Rows[0]["subcd"])));
                        modificationString_AdditionAuthorizedRepresentative = modificationString_AdditionAuthorizedRepresentative.Replace("##ucc##", encodeHtml(Convert.ToString(dtAddAuthorizedRepresentative.Rows[0]["ucc"])));
                        modificationString_AdditionAuthorizedRepresentative = modificationString_AdditionAuthorizedRepresentative.Replace("##NAME##", encodeHtml(Convert.ToString(dtAddAuthorizedRepresentative.Rows[0]["NAME"])));
                        modificationString_AdditionAuthorizedRepresentative = modificationString_AdditionAuthorizedRepresentative.Replace("##KYCNO##", encodeHtml(Convert.ToString(dtAddAuthorizedRepresentative.Rows[0]["KYCNO"])));
                        modificationString_AdditionAuthorizedRepresentative = modificationString_AdditionAuthorizedRepresentative.Replace("##FatherSpouseName##", encodeHtml(Convert.ToString(dtAddAuthorizedRepresentative.Rows[0]["FatherSpouseName"])));
                        modificationString_AdditionAuthorizedRepresentative = modificationString_AdditionAuthorizedRepresentative.Replace("##MotherName##", encodeHtml(Convert.ToString(dtAddAuthorizedRepresentative.Rows[0]["MotherName"])));
                        modificationString_AdditionAuthorizedRepresentative = modificationString_AdditionAuthorizedRepresentative.Replace("##DOB##", encodeHtml(Convert.ToString(dtAddAuthorizedRepresentative.Rows[0]["DOB"])));
                        modificationString_AdditionAuthorizedRepresentative = modificationString_AdditionAuthorizedRepresentative.Replace("##Gender##", encodeHtml(Convert.ToString(dtAddAuthorizedRepresentative.Rows[0]["Gender"])));
                        modificationString_AdditionAuthorizedRepresentative = modificationString_AdditionAuthorizedRepresentative.Replace("##Nationality##", encodeHtml(Convert.ToString(dtAddAuthorizedRepresentative.Rows[0]["Nationality"])));
                        modificationString_AdditionAuthorizedRepresentative = modificationString_AdditionAuthorizedRepresentative.Replace("##Address##", encodeHtml(Convert.ToString(dtAddAuthorizedRepresentative.Rows[0]["Address"])));

                        modificationString_AdditionAuthorizedRepresentative = modificationString_AdditionAuthorizedRepresentative.Replace("##PAN##", encodeHtml(Convert.ToString(dtAddAuthorizedRepresentative.Rows[0]["PAN"])));
                        modificationString_AdditionAuthorizedRepresentative = modificationString_AdditionAuthorizedRepresentative.Replace("##AADHAAR##", encodeHtml(Convert.ToString(dtAddAuthorizedRepresentative.Rows[0]["AADHAAR"])));

                        // Each attachment becomes empty when its stored content is blank.
                        // Otherwise it goes through the same Encoding.Default-to-base64 conversion
                        // as the other proofs.
                        string photoFileContentBase64 = string.IsNullOrEmpty(Convert.ToString(dtAddAuthorizedRepresentative.Rows[0]["PhotoFileContent"]).Trim()) ? string.Empty : Convert.ToBase64String(Encoding.Default.GetBytes(Convert.ToString(dtAddAuthorizedRepresentative.Rows[0]["PhotoFileContent"])));
                        modificationString_AdditionAuthorizedRepresentative = modificationString_AdditionAuthorizedRepresentative.Replace("##PhotoFileContent##", photoFileContentBase64);
                        string photoFileName = Convert.ToString(dtAddAuthorizedRepresentative.Rows[0]["PhotoFileName"]);
                        string photoFileExtension = Path.GetExtension(photoFileName).Replace(".", "");
                        modificationString_AdditionAuthorizedRepresentative = modificationString_AdditionAuthorizedRepresentative.Replace("##PhotoFileName##", encodeHtml(photoFileName));
                        modificationString_AdditionAuthorizedRepresentative = modificationString_AdditionAuthorizedRepresentative.Replace("##PhotoFileExtension##", encodeHtml(photoFileExtension));

                        string signatureFileContentBase64 = string.IsNullOrEmpty(Convert.ToString(dtAddAuthorizedRepresentative.Rows[0]["SignatureFileContent"]).Trim()) ? string.Empty : Convert.ToBase64String(Encoding.Default.GetBytes(Convert.ToString(dtAddAuthorizedRepresentative.Rows[0]["SignatureFileContent"])));
                        modificationString_AdditionAuthorizedRepresentative = modificationString_AdditionAuthorizedRepresentative.Replace("##SignatureFileContent##", signatureFileContentBase64);
                        string signatureFileName = Convert.ToString(dtAddAuthorizedRepresentative.Rows[0]["SignatureFileName"]);
                        string signatureFileExtension = Path.GetExtension(signatureFileName).Replace(".", "");
                        modificationString_AdditionAuthorizedRepresentative = modificationString_AdditionAuthorizedRepresentative.Replace("##SignatureFileName##", encodeHtml(signatureFileName));
                        modificationString_AdditionAuthorizedRepresentative = modificationString_AdditionAuthorizedRepresentative.Replace("##SignatureFileExtension##", encodeHtml(signatureFileExtension));


                        string panFileContentBase64 = string.IsNullOrEmpty(Convert.ToString(dtAddAuthorizedRepresentative.Rows[0]["PANFileContent"]).Trim()) ? string.Empty : Convert.ToBase64String(Encoding.Default.GetBytes(Convert.ToString(dtAddAuthorizedRepresentative.Rows[0]["PANFileContent"])));
                        modificationString_AdditionAuthorizedRepresentative = modificationString_AdditionAuthorizedRepresentative.Replace("##PANFileContent##", panFileContentBase64);
                        string panFileName = Convert.ToString(dtAddAuthorizedRepresentative.Rows[0]["PANFileName"]);
                        string panFileExtension = Path.GetExtension(panFileName).Replace(".", "");
                        modificationString_AdditionAuthorizedRepresentative = modificationString_AdditionAuthorizedRepresentative.Replace("##PANFileName##", encodeHtml(panFileName));
                        modificationString_AdditionAuthorizedRepresentative = modificationString_AdditionAuthorizedRepresentative.Replace("##PANFileExtension##", encodeHtml(panFileExtension));


                        string aadhaarFileContentBase64 = string.IsNullOrEmpty(Convert.ToString(dtAddAuthorizedRepresentative.Rows[0]["AadhaarFileContent"]).Trim()) ? string.Empty : Convert.ToBase64String(Encoding.Default.GetBytes(Convert.ToString(dtAddAuthorizedRepresentative.Rows[0]["AadhaarFileContent"])));
                        modificationString_AdditionAuthorizedRepresentative = modificationString_AdditionAuthorizedRepresentative.Replace("##AadhaarFileContent##", aadhaarFileContentBase64);
                        string aadhaarFileName = Convert.ToString(dtAddAuthorizedRepresentative.Rows[0]["AadhaarFileName"]);
                        string aadhaarFileExtension = Path.GetExtension(aadhaarFileName).Replace(".", "");
                        modificationString_AdditionAuthorizedRepresentative = modificationString_AdditionAuthorizedRepresentative.Replace("##AadhaarFileName##", encodeHtml(aadhaarFileName));
                        modificationString_AdditionAuthorizedRepresentative = modificationString_AdditionAuthorizedRepresentative.Replace("##AadhaarFileExtension##", encodeHtml(aadhaarFileExtension));
                    }
                }
            }

            // Each flagged bank or nominee type is rendered exactly once, from all of its rows, no
            // matter how many dtAccountModification rows set the flag.
            if (is_modificationString_AddBank)
            {
                modificationString_AddBank = getTemplatesBanks(baseReKYCTemplatesFolderPath, requestId, reqType: typeAddBank);
            }
            // Updated banks have no section of their own in Main.Htm: they follow the added ones
            if (is_modificationString_UpdateBank)
            {
                modificationString_AddBank += getTemplatesBanks(baseReKYCTemplatesFolderPath, requestId, reqType: typeUpdateBank);
            }
            if (is_modificationString_SetPrimaryBank)
            {
                modificationString_SetPrimaryBank = getTemplatesBanks(baseReKYCTemplatesFolderPath, requestId, reqType: typeSetPrimaryBank);
            }
            if (is_modificationString_RemoveBank)
            {
                modificationString_RemoveBank = getTemplatesBanks(baseReKYCTemplatesFolderPath, requestId, reqType: typeRemoveBank);
            }
            if (is_modificationString_AddNomination)
            {
                modificationString_AddNomination = getTemplatesNomination(baseReKYCTemplatesFolderPath, requestId, reqType: typeAddNominee);
            }
            if (is_modificationString_UpdateNomination)
            {
                modificationString_UpdateNomination = getTemplatesNomination(baseReKYCTemplatesFolderPath, requestId, reqType: typeUpdateNominee);
            }
            if (is_modificationString_RemoveNomination)
            {
                modificationString_RemoveNomination = getTemplatesNomination(baseReKYCTemplatesFolderPath, requestId, reqType: typeRemoveNominee);
            }
            // The section strings are inserted without further encoding because they are already
            // HTML whose field values were encoded when they were filled.
            replacedHtml = replacedHtml.Replace("##TemplatesUpdateMobile##", modificationString_UpdateMobile);
            replacedHtml = replacedHtml.Replace("##TemplatesUpdateEmail##", modificationString_UpdateEmail);
            replacedHtml = replacedHtml.Replace("##TemplatesUpdateAddress##", modificationString_UpdateAddress);
            replacedHtml = replacedHtml.Replace("##TemplatesUpdateDOB##", modificationString_UpdateDOB);
            replacedHtml = replacedHtml.Replace("##TemplatesUpdateIncomeRange##", modificationString_UpdateIncomeRange);
            replacedHtml = replacedHtml.Replace("##TemplatesAddBank##", modificationString_AddBank);
            replacedHtml = replacedHtml.Replace("##TemplatesSetPrimaryBank##", modificationString_SetPrimaryBank);
            replacedHtml = replacedHtml.Replace("##TemplatesRemoveBank##", modificationString_RemoveBank);
            replacedHtml = replacedHtml.Replace("##TemplatesOptOutNomination##", modificationString_OptOutNomination);
            replacedHtml = replacedHtml.Replace("##TemplatesAddNomination##", modificationString_AddNomination);
            replacedHtml = replacedHtml.Replace("##TemplatesUpdateNomination##", modificationString_UpdateNomination);
            replacedHtml = replacedHtml.Replace("##TemplatesRemoveNomination##", modificationString_RemoveNomination);
            replacedHtml = replacedHtml.Replace("##TemplatesAddNewDP##", modificationString_AddNewDP);
            replacedHtml = replacedHtml.Replace("##TemplatesSetPrimaryDP##", modificationString_SetPrimaryDP);
            replacedHtml = replacedHtml.Replace("##TemplatesAdditionAuthorizedRepresentative##", modificationString_AdditionAuthorizedRepresentative);
            replacedHtml = replacedHtml.Replace("##TemplatesDDPIAdditionRevocation##", modificationString_DDPIAdditionRevocation);
            replacedHtml = replacedHtml.Replace("##TemplatesUpdateSegments##", modificationString_UpdateSegments);



            // Any "00:00:00" text in the server date string is removed, so a date carrying a
            // midnight time shows only its date part.
            replacedHtml = replacedHtml.Replace("##Date##", ssFunctions.GetServerDateTime(true).Replace("00:00:00", ""));
            // Latitude, longitude and timestamp come from hidden fields posted with the page and
            // are encoded like the other user-supplied text.
            replacedHtml = replacedHtml.Replace("##Latitude##", encodeHtml(hdnLatitude.Value));
            replacedHtml = replacedHtml.Replace("##Longitude##", encodeHtml(hdnLongitude.Value));
            replacedHtml = replacedHtml.Replace("##Timestamp##", encodeHtml(hdnTimestamp.Value));
            return replacedHtml;
        }


        /// <summary>
        /// Doubles every single quote so the value can sit inside a '...' SQL literal; for example,
        /// O'Neil becomes O''Neil. Null stays null, and concatenating null into the filter produces
        /// requestId=''.
        /// </summary>
        private static string escapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// HtmlEncode turns, for example, "&lt;b&gt;&amp;" into "&amp;lt;b&amp;gt;&amp;amp;". A
        /// null input returns null, and passing null as the new value to string.Replace removes the
        /// placeholder.
        /// </summary>
        private static string encodeHtml(string value)
        {
            return HttpUtility.HtmlEncode(value);
        }

        /// <summary>
        /// Maps the bank change type to an Operation code and a template file. Add is A, update is
        /// M, set primary is P and remove is D; any other value falls back to A with the add-bank
        /// template.
        /// </summary>
        private string getTemplatesBanks(string baseReKYCTemplatesFolderPath, string requestId, string reqType = typeAddBank)
        {
            string modificationString_String = string.Empty;
            string templateHtml = "TemplatesAddBank.Htm";
            string reqTypeCode = "A";//by default
            if (reqType == typeAddBank)
            {
                reqTypeCode = "A";
                templateHtml = "TemplatesAddBank.Htm";
            }
            else if (reqType == typeUpdateBank)
            {
                reqTypeCode = "M";
                templateHtml = "TemplatesUpdateBank.Htm";
            }
            else if (reqType == typeSetPrimaryBank)
            {
                reqTypeCode = "P";
                templateHtml = "TemplatesSetPrimaryBank.Htm";
            }
            else if (reqType == typeRemoveBank)
            {
                reqTypeCode = "D";
                templateHtml = "TemplatesRemoveBank.Htm";
            }

            var oSQLDB = new garvaNor.ssDataFilter();
            oSQLDB.TableName = "REKYCMOD_BANK";
            // Rows are filtered by the session's subcd, the request id and the operation code, so
            // only this client's rows for this one operation are rendered.
            oSQLDB.AddWhere("subcd='" + ssApp.oApp.SessionVars.Subcd + "' AND requestId='" + escapeSqlLiteral(requestId) + @"'  AND Operation = '" + reqTypeCode + "'");
            DataTable dtBanks = oSQLDB.getDataTable(true);
            // With zero matching rows the method returns an empty string. The caller then removes
            // the placeholder as if the operation had not been requested.
            foreach (DataRow dr in dtBanks.Rows)
            {
                // The template is read again for every row because each copy has its placeholders
                // replaced independently. Copies are appended in the order the query returns them.
                string bankTemplate = File.ReadAllText(baseReKYCTemplatesFolderPath + @"\" + templateHtml);
                bankTemplate = bankTemplate.Replace("##Type##", encodeHtml(Convert.ToString(dr["TYPE"])));
                bankTemplate = bankTemplate.Replace("##Bank##", encodeHtml(Convert.ToString(dr["BANK"])));
                // The ##IFSC## placeholder is filled from the RTGS column.
                bankTemplate = bankTemplate.Replace("##IFSC##", encodeHtml(Convert.ToString(dr["RTGS"])));
                bankTemplate = bankTemplate.Replace("##MICR##", encodeHtml(Convert.ToString(dr["MICR"])));
                bankTemplate = bankTemplate.Replace("##AccountNumber##", encodeHtml(Convert.ToString(dr["ACNO"])));
                bankTemplate = bankTemplate.Replace("##AccountName##", encodeHtml(Convert.ToString(dr["ACNAME"])));
                bankTemplate = bankTemplate.Replace("##Validation##", encodeHtml(Convert.ToString(dr["Validation"])));
                // The bank validation file follows the same rule as the other proofs: blank
                // content gives an empty string, and anything else is re-encoded with
                // Encoding.Default and base64.
                string bankValidationFileContentBase64 = string.IsNullOrEmpty(Convert.ToString(dr["BankValidationFileContent"]).Trim()) ? string.Empty : Convert.ToBase64String(Encoding.Default.GetBytes(Convert.ToString(dr["BankValidationFileContent"])));
                bankTemplate = bankTemplate.Replace("##BankValidationFileContent##", bankValidationFileContentBase64);
                string bankValidationFileName = Convert.ToString(dr["BankValidationFileName"]);
                string bankValidationFileExtension = Path.GetExtension(bankValidationFileName).Replace(".", "");
                bankTemplate = bankTemplate.Replace("##BankValidationFileName##", encodeHtml(bankValidationFileName));
                bankTemplate = bankTemplate.Replace("##BankValidationFileExtension##", encodeHtml(bankValidationFileExtension));
                modificationString_String += bankTemplate;
            }
            return modificationString_String;
        }

        /// <summary>
        /// Maps the nominee change type to an Operation code and a template. Add is A, update is M,
        /// remove is D and opt-out is O; any other value falls back to A with the add template.
        /// Rows are filtered by subcd, request id and operation, exactly as for banks.
        /// </summary>
        private string getTemplatesNomination(string baseReKYCTemplatesFolderPath, string requestId, string reqType = typeAddNominee)
        {
            string modificationString_String = string.Empty;
            string templateHtml = "TemplatesAddNomination.Htm";
            string reqTypeCode = "A";//by default
            if (reqType == typeAddNominee)
            {
                reqTypeCode = "A";
                templateHtml = "TemplatesAddNomination.Htm";
            }
            else if (reqType == typeUpdateNominee)
            {
                reqTypeCode = "M";
                templateHtml = "TemplatesUpdateNomination.Htm";
            }
            else if (reqType == typeRemoveNominee)
            {
                reqTypeCode = "D";
                templateHtml = "TemplatesRemoveNomination.Htm";
            }
            else if (reqType == typeOptoutNomination)
            {
                reqTypeCode = "O";
                templateHtml = "TemplatesOptOutNomination.Htm";
            }

            var oSQLDB = new garvaNor.ssDataFilter();
            oSQLDB.TableName = "REKYCMOD_NOMINEE";
            oSQLDB.AddWhere("subcd='" + ssApp.oApp.SessionVars.Subcd + "' AND requestId='" + escapeSqlLiteral(requestId) + @"'  AND Operation = '" + reqTypeCode + "'");
            DataTable dtNomination = oSQLDB.getDataTable(true);
            foreach (DataRow dr in dtNomination.Rows)
            {
                // The nominee template is re-read for each row, so every nominee gets its own
                // filled copy. The copies are concatenated in the order the query returns them.
                string nomineeTemplate = File.ReadAllText(baseReKYCTemplatesFolderPath + @"\" + templateHtml);
                nomineeTemplate = nomineeTemplate.Replace("##requestId##", encodeHtml(Convert.ToString(dr["requestId"])));
                nomineeTemplate = nomineeTemplate.Replace("##subcd##", encodeHtml(Convert.ToString(dr["subcd"])));
                nomineeTemplate = nomineeTemplate.Replace("##ucc##", encodeHtml(Convert.ToString(dr["ucc"])));

                nomineeTemplate = nomineeTemplate.Replace("##Operation##", encodeHtml(Convert.ToString(dr["Operation"])));

                nomineeTemplate = nomineeTemplate.Replace("##NomineeNo##", encodeHtml(Convert.ToString(dr["NomineeNo"])));
                nomineeTemplate = nomineeTemplate.Replace("##Descr##", encodeHtml(Convert.ToString(dr["Descr"])));
                nomineeTemplate = nomineeTemplate.Replace("##Prefix##", encodeHtml(Convert.ToString(dr["Prefix"])));
                nomineeTemplate = nomineeTemplate.Replace("##Relation##", encodeHtml(Convert.ToString(dr["Relation"])));
                nomineeTemplate = nomineeTemplate.Replace("##Percent##", encodeHtml(Convert.ToString(dr["Percent"])));
                nomineeTemplate = nomineeTemplate.Replace("##Add1##", encodeHtml(Convert.ToString(dr["Add1"])));
                nomineeTemplate = nomineeTemplate.Replace("##Add2##", encodeHtml(Convert.ToString(dr["Add2"])));
                nomineeTemplate = nomineeTemplate.Replace("##Add3##", encodeHtml(Convert.ToString(dr["Add3"])));
                nomineeTemplate = nomineeTemplate.Replace("##City##", encodeHtml(Convert.ToString(dr["City"])));
                nomineeTemplate = nomineeTemplate.Replace("##Pincode##", encodeHtml(Convert.ToString(dr["Pincode"])));

                // A blank state code prints "NA". Otherwise the dropdown converts the code to its
                // display text and is left with that selection.
                string state = "NA";
                if (!string.IsNullOrEmpty(Convert.ToString(dr["State"]).Trim()))
                {
                    cmbNomState.SelectedValue = Convert.ToString(dr["State"]);
                    state = cmbNomState.SelectedItem.Text;
                }
                nomineeTemplate = nomineeTemplate.Replace("##State##", encodeHtml(state));

                string country = "NA";
                if (!string.IsNullOrEmpty(Convert.ToString(dr["Country"]).Trim()))
                {
                    cmbNomCountry.SelectedValue = Convert.ToString(dr["Country"]);
                    country = cmbNomCountry.SelectedItem.Text;
                }
                nomineeTemplate = nomineeTemplate.Replace("##Country##", encodeHtml(country));

                nomineeTemplate = nomineeTemplate.Replace("##Mobile##", encodeHtml(Convert.ToString(dr["Mobile"])));
                nomineeTemplate = nomineeTemplate.Replace("##Phone##", encodeHtml(Convert.ToString(dr["Phone"])));
                nomineeTemplate = nomineeTemplate.Replace("##Email##", encodeHtml(Convert.ToString(dr["Email"])));

                string idType = "NA";
                if (!string.IsNullOrEmpty(Convert.ToString(dr["IdType"]).Trim()))
                {
                    cmbNomIdType.SelectedValue = Convert.ToString(dr["IdType"]);
                    idType = cmbNomIdType.SelectedItem.Text;
                }
                nomineeTemplate = nomineeTemplate.Replace("##IdType##", encodeHtml(idType));

                string idNumber = Convert.ToString(dr["IdNumber"]);
                // For IdType "E", the regex keeps the last four characters and replaces everything
                // before them with exactly eight x's. For example, "123456789012" becomes
                // "xxxxxxxx9012" and "123456" becomes "xxxxxxxx3456". Because ^.+ needs at least
                // one character before the final four, a value of four characters or fewer is left
                // unchanged.
                if (Convert.ToString(dr["IdType"]) == "E")
                {
                    idNumber = Regex.Replace(idNumber, @"^.+(....$)", "xxxxxxxx$1");
                }
                nomineeTemplate = nomineeTemplate.Replace("##IdNumber##", encodeHtml(idNumber));

                // A blank nominee ID file produces an empty placeholder; otherwise it is embedded
                // by the same Encoding.Default-to-base64 route as the other proofs.
                string idFileContentBase64 = string.IsNullOrEmpty(Convert.ToString(dr["IDFileContent"]).Trim()) ? string.Empty : Convert.ToBase64String(Encoding.Default.GetBytes(Convert.ToString(dr["IDFileContent"])));
                nomineeTemplate = nomineeTemplate.Replace("##IDFileContent##", idFileContentBase64);
                string idFileName = Convert.ToString(dr["IDFileName"]);
                string idFileExtension = Path.GetExtension(idFileName).Replace(".", "");
                nomineeTemplate = nomineeTemplate.Replace("##IDFileName##", encodeHtml(idFileName));
                nomineeTemplate = nomineeTemplate.Replace("##IDFileExtension##", encodeHtml(idFileExtension));

                nomineeTemplate = nomineeTemplate.Replace("##DOB##", encodeHtml(Convert.ToString(dr["DOB"])));

                string isMinor = "No";
                // Convert.ToBoolean accepts a bit or boolean column value. A DBNull value would
                // throw an InvalidCastException here instead of printing "No".
                if (Convert.ToBoolean(dr["IsMinor"]))
                    isMinor = "Yes";
                // The literal "Yes" or "No" is inserted without encoding because it contains no
                // markup characters.
                nomineeTemplate = nomineeTemplate.Replace("##IsMinor##", isMinor);// Yes / No

                // Guardian fields fall back to "NA" when blank, because a nominee who is not a
                // minor has no guardian data. The nominee's own fields above are inserted as
                // stored, even when blank.
                nomineeTemplate = nomineeTemplate.Replace("##GdPrefix##", encodeHtml(CommonFunctions.setEmptyDefaultValue(Convert.ToString(dr["GdPrefix"]), "NA")));
                nomineeTemplate = nomineeTemplate.Replace("##GdDescr##", encodeHtml(CommonFunctions.setEmptyDefaultValue(Convert.ToString(dr["GdDescr"]), "NA")));
                nomineeTemplate = nomineeTemplate.Replace("##GdRelation##", encodeHtml(CommonFunctions.setEmptyDefaultValue(Convert.ToString(dr["GdRelation"]), "NA")));
                nomineeTemplate = nomineeTemplate.Replace("##GdAdd1##", encodeHtml(CommonFunctions.setEmptyDefaultValue(Convert.ToString(dr["GdAdd1"]), "NA")));
                nomineeTemplate = nomineeTemplate.Replace("##GdAdd2##", encodeHtml(CommonFunctions.setEmptyDefaultValue(Convert.ToString(dr["GdAdd2"]), "NA")));
                nomineeTemplate = nomineeTemplate.Replace("##GdAdd3##", encodeHtml(CommonFunctions.setEmptyDefaultValue(Convert.ToString(dr["GdAdd3"]), "NA")));
                nomineeTemplate = nomineeTemplate.Replace("##GdCity##", encodeHtml(CommonFunctions.setEmptyDefaultValue(Convert.ToString(dr["GdCity"]), "NA")));
                nomineeTemplate = nomineeTemplate.Replace("##GdPincode##", encodeHtml(CommonFunctions.setEmptyDefaultValue(Convert.ToString(dr["GdPincode"]), "NA")));

                // Guardian state, country and ID type use the same code-to-text dropdown lookup as
                // the nominee's, with "NA" when the code is blank.
                string gdstate = "NA";
                if (!string.IsNullOrEmpty(Convert.ToString(dr["GdState"]).Trim()))
                {
                    cmbNomMinorGuardianState.SelectedValue = Convert.ToString(dr["GdState"]);
                    gdstate = cmbNomMinorGuardianState.SelectedItem.Text;
                }
                nomineeTemplate = nomineeTemplate.Replace("##GdState##", encodeHtml(gdstate));

                string gdcountry = "NA";
                if (!string.IsNullOrEmpty(Convert.ToString(dr["GdCountry"]).Trim()))
                {
                    cmbNomMinorGuardianCountry.SelectedValue = Convert.ToString(dr["GdCountry"]);
                    gdcountry = cmbNomMinorGuardianCountry.SelectedItem.Text;
                }
                nomineeTemplate = nomineeTemplate.Replace("##GdCountry##", encodeHtml(gdcountry));

                // These calls rely on the optional parameter, whose default value is also "NA".
                nomineeTemplate = nomineeTemplate.Replace("##GdMobile##", encodeHtml(CommonFunctions.setEmptyDefaultValue(Convert.ToString(dr["GdMobile"]))));
                nomineeTemplate = nomineeTemplate.Replace("##GdPhone##", encodeHtml(CommonFunctions.setEmptyDefaultValue(Convert.ToString(dr["GdPhone"]))));
                nomineeTemplate = nomineeTemplate.Replace("##GdEmail##", encodeHtml(CommonFunctions.setEmptyDefaultValue(Convert.ToString(dr["GdEmail"]))));

                string gdidType = "NA";
                if (!string.IsNullOrEmpty(Convert.ToString(dr["GdIdType"]).Trim()))
                {
                    cmbNomMinorGuardianIdType.SelectedValue = Convert.ToString(dr["GdIdType"]);
                    gdidType = cmbNomMinorGuardianIdType.SelectedItem.Text;
                }
                nomineeTemplate = nomineeTemplate.Replace("##GdIdType##", encodeHtml(gdidType));

                // The guardian ID is masked with the same last-four rule before the blank check
                // runs, so a blank guardian ID still prints "NA".
                string gdIdNumber = Convert.ToString(dr["GdIdNumber"]);
                if (Convert.ToString(dr["GdIdType"]) == "E")
                {
                    gdIdNumber = Regex.Replace(gdIdNumber, @"^.+(....$)", "xxxxxxxx$1");
                }
                nomineeTemplate = nomineeTemplate.Replace("##GdIdNumber##", encodeHtml(CommonFunctions.setEmptyDefaultValue(Convert.ToString(gdIdNumber), "NA")));

                // The guardian ID file is embedded the same way as the nominee's own ID file.
                string gdIdFileContentBase64 = string.IsNullOrEmpty(Convert.ToString(dr["GdIdFileContent"]).Trim()) ? string.Empty : Convert.ToBase64String(Encoding.Default.GetBytes(Convert.ToString(dr["GdIdFileContent"])));
                nomineeTemplate = nomineeTemplate.Replace("##GdIdFileContent##", gdIdFileContentBase64);
                string gdIdFileName = Convert.ToString(dr["GdIdFileName"]);
                string gdIdFileExtension = Path.GetExtension(gdIdFileName).Replace(".", "");
                nomineeTemplate = nomineeTemplate.Replace("##GdIdFileName##", encodeHtml(gdIdFileName));
                nomineeTemplate = nomineeTemplate.Replace("##GdIdFileExtension##", encodeHtml(gdIdFileExtension));
                modificationString_String += nomineeTemplate;
            }
            return modificationString_String;
        }

        #endregion
    }
}
