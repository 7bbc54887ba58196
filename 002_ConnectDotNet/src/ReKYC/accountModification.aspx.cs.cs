/*
 * Builds the HTML for an account-modification document by reading a main template and per-section
 * templates from the ReKYC\Modification\Templates\htmlpdf folder and filling their ##Name##
 * placeholders. replaceVariablesInHtmlTemplate walks the request's modification rows and fills
 * single-record sections (mobile, email, address, date of birth, income, nomination opt-out,
 * authorized representative) straight away. For bank and nominee rows it only sets flags, then
 * calls getTemplatesBanks and getTemplatesNomination once per flagged operation; those render one
 * block for each matching table row. Values come from the session, the page's posted controls and
 * REKYCMOD_* tables, and state, country and ID-type codes become display text by selecting them in
 * populated dropdowns. getHttpPostedFileInfo turns an uploaded file into its name, extension,
 * Base64 content and default-encoding text.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections.Specialized;

using garvaNor;
using ssApp;
using System.IO;
using System.Data;
using System.Text.RegularExpressions;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using PKCS7PDF.Signature;
using System.IO.Compression;
using DevExpress.Utils.Drawing;
using DevExpress.XtraPrinting.Drawing;

namespace Connect_DotNet.ReKYC
{
    public partial class accountModification : commonPageClass
    {
        /// <summary>
        /// Each constant is compared against the modType column of the rows passed to
        /// replaceVariablesInHtmlTemplate. The bank and nominee constants are also the reqType keys
        /// that getTemplatesBanks and getTemplatesNomination map to an Operation code and a
        /// template file.
        /// </summary>
        public const string typeUpdateMobile = "Update Mobile";
        public const string typeUpdateEmail = "Update Email";
        public const string typeUpdateAddress = "Update Address";
        public const string typeUpdateDOB = "Update DOB";
        public const string typeUpdateIncomeRange = "Update Income Range";
        /// <summary>
        /// Matched with == in replaceVariablesInHtmlTemplate, so the modType must equal this text
        /// exactly.
        /// </summary>
        public const string typeOptoutNomination = "Opt out of Nomination";
        public const string typeRemoveNominee = "Remove Nominee";
        public const string typeUpdateNominee = "Update Nominee";
        public const string typeAddNominee = "Add Nominee";
        public const string typeAddBank = "Add Bank";
        public const string typeUpdateBank = "Update Bank";
        public const string typeSetPrimaryBank = "Set Primary Bank";
        public const string typeRemoveBank = "Remove Bank";
        /// <summary>
        /// Matched exactly. The section is filled only when REKYCMOD_AUTHREP has a row for the
        /// request.
        /// </summary>
        public const string typeAddAuthorizedRepresentative = "Add Authorized Representative";
        
        /// <summary>
        /// Page controls holding the current values. Their posted Value is written into the
        /// document as the "old" side of a change, while the new value comes from elsewhere.
        /// </summary>
        protected HtmlInputGenericControl txtMobileOld;
        protected HtmlInputText txtEmailOld;

        /// <summary>
        /// Lists for the permanent and correspondence addresses. The proof lists are read for their
        /// current selection; the state and country lists are used to turn stored codes into
        /// display text.
        /// </summary>
        protected DropDownList cmbAddressProof, cmbAddressState, cmbAddressCountry;
        protected DropDownList cmbCorrAddressProof, cmbCorrAddressState, cmbCorrAddressCountry;
      
        /// <summary>
        /// dtDateofBirthOld and dtDateofBirth give the old and new dates, and cmbDateofBirthProof
        /// gives the proof type. All three are read from the posted page, not from REKYCMOD_DOB.
        /// </summary>
        protected HtmlInputGenericControl dtDateofBirthOld;
        protected DropDownList cmbDateofBirthProof;
        protected HtmlInputGenericControl dtDateofBirth;

        /// <summary>
        /// The selected proof and range texts are copied into the income section. The
        /// REKYCMOD_INCOME row only supplies the proof file.
        /// </summary>
        protected DropDownList cmbIncomeProof;
        protected DropDownList cmbIncomeRange;

        
        /// <summary>
        /// Hidden inputs whose values are posted from the browser and copied, HTML-encoded, into
        /// the ##Latitude##, ##Longitude## and ##Timestamp## placeholders of the main template.
        /// </summary>
        protected HtmlInputHidden hdnLatitude;
        protected HtmlInputHidden hdnLongitude;
        protected HtmlInputHidden hdnTimestamp;

        /// <summary>
        /// Lists used only to translate nominee and guardian state, country and ID-type codes into
        /// their item text. Their items must be loaded before getTemplatesNomination runs.
        /// </summary>
        protected DropDownList cmbNomState, cmbNomCountry, cmbNomIdType;
        protected DropDownList cmbNomMinorGuardianState, cmbNomMinorGuardianCountry, cmbNomMinorGuardianIdType;

        /// <summary>
        /// Doubles every single quote so the value can sit inside a single-quoted literal of a
        /// where clause. For example, O'Neil becomes O''Neil. Null is passed through as null.
        /// </summary>
        private static string escapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns the finished document HTML for one request. Single-record sections are built as
        /// the rows are read; a repeated modType rebuilds its section and keeps the last result.
        /// Bank and nominee sections are built after the loop so that each operation is rendered
        /// once from its table, however many rows name it. Every section placeholder is then
        /// replaced, and sections that were not built become empty strings, which removes them from
        /// the page.
        /// </summary>
        private string replaceVariablesInHtmlTemplate(string baseFolderPath, string requestId, DataTable dtAccountModification)
        {
            string baseReKYCTemplatesFolderPath = CommonFunctions.getFolder(baseFolderPath + "\\ReKYC\\Modification\\Templates\\htmlpdf");
            // The main template is read from disk on every call. A missing Main.Htm makes
            // File.ReadAllText throw, and the method returns nothing.
            string htmlcode = System.IO.File.ReadAllText(baseReKYCTemplatesFolderPath + "\\Main.Htm");

            // User-supplied text is HTML-encoded before insertion so characters such as < or &
            // appear as text in the output.
            htmlcode = htmlcode.Replace("##Name##", HttpUtility.HtmlEncode(ssApp.oApp.SessionVars.UserFullName));
            htmlcode = htmlcode.Replace("##UCC##", HttpUtility.HtmlEncode(ssApp.oApp.SessionVars.UserName));

            // Every section starts empty so an unrequested section's placeholder is replaced with
            // nothing at the end.
            string strMobile = string.Empty, strEmail = string.Empty, strAddress = string.Empty, strDOB = string.Empty, strIncomeRange = string.Empty;
            string strAddBank = string.Empty, strSetPrimaryBank = string.Empty, strRemoveBank = string.Empty;
            string strOptOutNomination = string.Empty, strAddNomination = string.Empty, strUpdateNomination = string.Empty, strRemoveNomination = string.Empty;
            // No branch below assigns these, so their placeholders are always replaced with empty
            // text.
            string strNewDP = string.Empty, strSetPrimaryDP = string.Empty;
            string strAdditionAuthorizedRepresentative = string.Empty;
            string strDDPIAdditionRevocation = string.Empty;
            string strUpdateSegments = string.Empty;
            // Flags only record that a type appears. The section text is built later, once per
            // type, from the bank and nominee tables.
            bool blnAddBank = false, blnUpdateBank = false, blnSetPrimaryBank = false, blnDelBank = false;
            bool blnAddNomination = false, blnUpdateNomination = false, blnDelNomination = false;

            // The rows are only examined through their modType column. Everything else comes from
            // the tables keyed by requestId, the session or the page controls.
            foreach (DataRow dr in dtAccountModification.Rows)
            {
                // Exact matches are used here, while the bank and nominee branches below use
                // Contains. A modType such as "Add Bank 2" therefore still reaches the add-bank
                // branch. The first branch that matches wins.
                if (Convert.ToString(dr["modType"]) == accountModification.typeUpdateMobile)
                {
                    strMobile = System.IO.File.ReadAllText(baseReKYCTemplatesFolderPath + "\\TemplatesUpdateMobile.Htm");
                    strMobile = strMobile.Replace("##OldMobile##", HttpUtility.HtmlEncode(txtMobileOld.Value));
                    // The new mobile comes from the session key newMobile. Convert.ToString turns
                    // a missing key into an empty string, so the placeholder is blanked rather
                    // than left in place.
                    strMobile = strMobile.Replace("##NewMobile##", HttpUtility.HtmlEncode(Convert.ToString(Session["newMobile"])));
                }
                else if (Convert.ToString(dr["modType"]) == accountModification.typeUpdateEmail)
                {
                    strEmail = System.IO.File.ReadAllText(baseReKYCTemplatesFolderPath + "\\TemplatesUpdateEmail.Htm");
                    strEmail = strEmail.Replace("##OldEmail##", HttpUtility.HtmlEncode(txtEmailOld.Value));
                    strEmail = strEmail.Replace("##NewEmail##", HttpUtility.HtmlEncode(Convert.ToString(Session["newEmail"])));
                }
                else if (Convert.ToString(dr["modType"]) == accountModification.typeUpdateAddress)
                {
                    // The address section is filled only from the first REKYCMOD_ADDRESS row for
                    // this request. With no rows, strAddress stays empty and the section
                    // disappears.
                    ssDataFilter filter = new ssDataFilter()
                    {
                        TableName = "REKYCMOD_ADDRESS"
                    };
                    filter.AddWhere("requestId='" + escapeSqlValue(requestId) + "'");
                    ssDataTable dt = filter.getDataTable(true);

                    if (dt.Rows.Count > 0)
                    {
                        strAddress = System.IO.File.ReadAllText(baseReKYCTemplatesFolderPath + "\\TemplatesUpdateAddress.Htm");
                        // Proof types come from the dropdowns' current selection, not from the
                        // table row.
                        strAddress = strAddress.Replace("##AddPrf##", HttpUtility.HtmlEncode(cmbAddressProof.SelectedItem.Text));
                        strAddress = strAddress.Replace("##ADD1##", HttpUtility.HtmlEncode(Convert.ToString(dt.Rows[0]["ADD1"])));
                        strAddress = strAddress.Replace("##ADD2##", HttpUtility.HtmlEncode(Convert.ToString(dt.Rows[0]["ADD2"])));
                        strAddress = strAddress.Replace("##ADD3##", HttpUtility.HtmlEncode(Convert.ToString(dt.Rows[0]["ADD3"])));
                        strAddress = strAddress.Replace("##CITY##", HttpUtility.HtmlEncode(Convert.ToString(dt.Rows[0]["CITY"])));
                        strAddress = strAddress.Replace("##PIN##", HttpUtility.HtmlEncode(Convert.ToString(dt.Rows[0]["PIN"])));
                        // Selecting the stored code turns it into its display text through
                        // SelectedItem. This also changes the dropdown's selection on the page,
                        // and the code must exist among the list's items.
                        cmbAddressState.SelectedValue = Convert.ToString(dt.Rows[0]["STATE"]);
                        strAddress = strAddress.Replace("##STATE##", HttpUtility.HtmlEncode(cmbAddressState.SelectedItem.Text));
                        cmbAddressCountry.SelectedValue = Convert.ToString(dt.Rows[0]["COUNTRY"]);
                        strAddress = strAddress.Replace("##COUNTRY##", HttpUtility.HtmlEncode(cmbAddressCountry.SelectedItem.Text));

                        // The correspondence half repeats the same steps with the COR_ columns and
                        // the correspondence dropdowns.
                        strAddress = strAddress.Replace("##COR_AddPrf##", HttpUtility.HtmlEncode(cmbCorrAddressProof.SelectedItem.Text));
                        strAddress = strAddress.Replace("##COR_ADD1##", HttpUtility.HtmlEncode(Convert.ToString(dt.Rows[0]["COR_ADD1"])));
                        strAddress = strAddress.Replace("##COR_ADD2##", HttpUtility.HtmlEncode(Convert.ToString(dt.Rows[0]["COR_ADD2"])));
                        strAddress = strAddress.Replace("##COR_ADD3##", HttpUtility.HtmlEncode(Convert.ToString(dt.Rows[0]["COR_ADD3"])));
                        strAddress = strAddress.Replace("##COR_CITY##", HttpUtility.HtmlEncode(Convert.ToString(dt.Rows[0]["COR_CITY"])));
                        strAddress = strAddress.Replace("##COR_PIN##", HttpUtility.HtmlEncode(Convert.ToString(dt.Rows[0]["COR_PIN"])));
                        cmbCorrAddressState.SelectedValue = Convert.ToString(dt.Rows[0]["COR_STATE"]);
                        strAddress = strAddress.Replace("##COR_STATE##", HttpUtility.HtmlEncode(cmbCorrAddressState.SelectedItem.Text));
                        cmbCorrAddressCountry.SelectedValue = Convert.ToString(dt.Rows[0]["COR_COUNTRY"]);
                        strAddress = strAddress.Replace("##COR_COUNTRY##", HttpUtility.HtmlEncode(cmbCorrAddressCountry.SelectedItem.Text));

                        // Whitespace-only or empty content gives an empty string. Otherwise the
                        // stored text is turned back into bytes with Encoding.Default, the same
                        // encoding getHttpPostedFileInfo uses for its text form, and
                        // Base64-encoded. Base64 output uses only letters, digits, +, / and =, so
                        // it is inserted without HTML encoding.
                        string strAddPrfFileContent = string.IsNullOrEmpty(Convert.ToString(dt.Rows[0]["AddPrfFileContent"]).Trim()) ? string.Empty : Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(Convert.ToString(dt.Rows[0]["AddPrfFileContent"])));
                        strAddress = strAddress.Replace("##AddPrfFileContent##", strAddPrfFileContent);
                        string strAddPrfFileName = Convert.ToString(dt.Rows[0]["AddPrfFileName"]);
                        // The extension has its dot removed. "proof.pdf" gives "pdf", "a.tar.gz"
                        // gives "gz", and a name without a dot gives an empty string.
                        string strAddPrfFileType = Path.GetExtension(strAddPrfFileName).Replace(".", "");
                        strAddress = strAddress.Replace("##AddPrfFileName##", HttpUtility.HtmlEncode(strAddPrfFileName));
                        strAddress = strAddress.Replace("##AddPrfFileExtension##", HttpUtility.HtmlEncode(strAddPrfFileType));

                        string strCOR_AddPrfFileContent = string.IsNullOrEmpty(Convert.ToString(dt.Rows[0]["COR_AddPrfFileContent"]).Trim()) ? string.Empty : Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(Convert.ToString(dt.Rows[0]["COR_AddPrfFileContent"])));
                        strAddress = strAddress.Replace("##COR_AddPrfFileContent##", strCOR_AddPrfFileContent);
                        string strCOR_AddPrfFileName = Convert.ToString(dt.Rows[0]["COR_AddPrfFileName"]);
                        string strCOR_AddPrfFileType = Path.GetExtension(strCOR_AddPrfFileName).Replace(".", "");
                        strAddress = strAddress.Replace("##COR_AddPrfFileName##", HttpUtility.HtmlEncode(strCOR_AddPrfFileName));
                        strAddress = strAddress.Replace("##COR_AddPrfFileExtension##", HttpUtility.HtmlEncode(strCOR_AddPrfFileType));
                    }
                }
                else if (Convert.ToString(dr["modType"]) == accountModification.typeUpdateDOB)
                {
                    // The REKYCMOD_DOB row only gates the section and supplies the proof file. The
                    // dates themselves come from the page controls.
                    ssDataFilter filter = new ssDataFilter()
                    {
                        TableName = "REKYCMOD_DOB"
                    };
                    filter.AddWhere("requestId='" + escapeSqlValue(requestId) + "'");
                    ssDataTable dt = filter.getDataTable(true);

                    if (dt.Rows.Count > 0)
                    {
                        strDOB = System.IO.File.ReadAllText(baseReKYCTemplatesFolderPath + "\\TemplatesUpdateDOB.Htm");
                        strDOB = strDOB.Replace("##OldDOB##", HttpUtility.HtmlEncode(dtDateofBirthOld.Value));
                        strDOB = strDOB.Replace("##NewDOB##", HttpUtility.HtmlEncode(dtDateofBirth.Value));
                        strDOB = strDOB.Replace("##DOBPrf##", HttpUtility.HtmlEncode(cmbDateofBirthProof.SelectedItem.Text));
                        string strDOBPrfFileContent = string.IsNullOrEmpty(Convert.ToString(dt.Rows[0]["DOBPrfFileContent"]).Trim()) ? string.Empty : Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(Convert.ToString(dt.Rows[0]["DOBPrfFileContent"])));
                        strDOB = strDOB.Replace("##DOBPrfFileContent##", strDOBPrfFileContent);
                        string strDOBPrfFileName = Convert.ToString(dt.Rows[0]["DOBPrfFileName"]);
                        string strDOBPrfFileType = Path.GetExtension(strDOBPrfFileName).Replace(".", "");
                        strDOB = strDOB.Replace("##DOBPrfFileName##", HttpUtility.HtmlEncode(strDOBPrfFileName));
                        strDOB = strDOB.Replace("##DOBPrfFileExtension##", HttpUtility.HtmlEncode(strDOBPrfFileType));
                    }
                }
                else if (Convert.ToString(dr["modType"]) == accountModification.typeUpdateIncomeRange)
                {
                    // Same pattern as the DOB branch: a row must exist, and the proof and range
                    // shown are the dropdowns' selected texts.
                    ssDataFilter filter = new ssDataFilter()
                    {
                        TableName = "REKYCMOD_INCOME"
                    };
                    filter.AddWhere("requestId='" + escapeSqlValue(requestId) + "'");
                    ssDataTable dt = filter.getDataTable(true);

                    if (dt.Rows.Count > 0)
                    {
                        strIncomeRange = System.IO.File.ReadAllText(baseReKYCTemplatesFolderPath + "\\TemplatesUpdateIncomeRange.Htm");
                        strIncomeRange = strIncomeRange.Replace("##IncomeProof##", HttpUtility.HtmlEncode(cmbIncomeProof.SelectedItem.Text));
                        strIncomeRange = strIncomeRange.Replace("##IncomeRange##", HttpUtility.HtmlEncode(cmbIncomeRange.SelectedItem.Text));
                        string strIncomePrfFileContent = string.IsNullOrEmpty(Convert.ToString(dt.Rows[0]["IncomePrfFileContent"]).Trim()) ? string.Empty : Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(Convert.ToString(dt.Rows[0]["IncomePrfFileContent"])));
                        strIncomeRange = strIncomeRange.Replace("##IncomePrfFileContent##", strIncomePrfFileContent);
                        string strIncomePrfFileName = Convert.ToString(dt.Rows[0]["IncomePrfFileName"]);
                        string strIncomePrfFileType = Path.GetExtension(strIncomePrfFileName).Replace(".", "");
                        strIncomeRange = strIncomeRange.Replace("##IncomePrfFileName##", HttpUtility.HtmlEncode(strIncomePrfFileName));
                        strIncomeRange = strIncomeRange.Replace("##IncomePrfFileExtension##", HttpUtility.HtmlEncode(strIncomePrfFileType));
                    }
                }
                else if (Convert.ToString(dr["modType"]).Contains(accountModification.typeAddBank))
                {
                    blnAddBank = true;
                }
                else if (Convert.ToString(dr["modType"]).Contains(accountModification.typeUpdateBank))
                {
                    blnUpdateBank = true;
                }
                else if (Convert.ToString(dr["modType"]).Contains(accountModification.typeSetPrimaryBank))
                {
                    blnSetPrimaryBank = true;
                }
                else if (Convert.ToString(dr["modType"]).Contains(accountModification.typeRemoveBank))
                {
                    blnDelBank = true;
                }
                else if (Convert.ToString(dr["modType"]) == accountModification.typeOptoutNomination)
                {
                    // Opt-out needs no table lookup. Its template is filled only with the session
                    // user's name and UCC.
                    strOptOutNomination = System.IO.File.ReadAllText(baseReKYCTemplatesFolderPath + "\\TemplatesOptOutNomination.Htm");
                    strOptOutNomination = strOptOutNomination.Replace("##Name##", HttpUtility.HtmlEncode(ssApp.oApp.SessionVars.UserFullName));
                    strOptOutNomination = strOptOutNomination.Replace("##UCC##", HttpUtility.HtmlEncode(ssApp.oApp.SessionVars.UserName));
                }
                else if (Convert.ToString(dr["modType"]).Contains(accountModification.typeRemoveNominee))
                {
                    blnDelNomination = true;
                }
                else if (Convert.ToString(dr["modType"]).Contains(accountModification.typeAddNominee))
                {
                    blnAddNomination = true;
                }
                else if (Convert.ToString(dr["modType"]).Contains(accountModification.typeUpdateNominee))
                {
                    blnUpdateNomination = true;
                }
                else if (Convert.ToString(dr["modType"]) == accountModification.typeAddAuthorizedRepresentative)
                {
                    // Only the first matching REKYCMOD_AUTHREP row is rendered. Every text value
                    // in this section comes from that row.
                    ssDataFilter filter = new ssDataFilter()
                    {
                        TableName = "REKYCMOD_AUTHREP"
                    };
                    filter.AddWhere("requestId='" + escapeSqlValue(requestId) + "'");
                    ssDataTable dt = filter.getDataTable(true);

                    if (dt.Rows.Count > 0)
                    {
                        strAdditionAuthorizedRepresentative = System.IO.File.ReadAllText(baseReKYCTemplatesFolderPath + "\\TemplatesAdditionAuthorizedRepresentative.Htm");
                        strAdditionAuthorizedRepresentative = strAdditionAuthorizedRepresentative.Replace("##requestId##", HttpUtility.HtmlEncode(Convert.ToString(dt.Rows[0]["requestId"])));
                        strAdditionAuthorizedRepresentative = strAdditionAuthorizedRepresentative.Replace("##subcd##", HttpUtility.HtmlEncode(Convert.ToString(dt.Rows[0]["subcd"])));
                        strAdditionAuthorizedRepresentative = strAdditionAuthorizedRepresentative.Replace("##ucc##", HttpUtility.HtmlEncode(Convert.ToString(dt.Rows[0]["ucc"])));

                        strAdditionAuthorizedRepresentative = strAdditionAuthorizedRepresentative.Replace("##NAME##", HttpUtility.HtmlEncode(Convert.ToString(dt.Rows[0]["NAME"])));
                        strAdditionAuthorizedRepresentative = strAdditionAuthorizedRepresentative.Replace("##KYCNO##", HttpUtility.HtmlEncode(Convert.ToString(dt.Rows[0]["KYCNO"])));
                        strAdditionAuthorizedRepresentative = strAdditionAuthorizedRepresentative.Replace("##FatherSpouseName##", HttpUtility.HtmlEncode(Convert.ToString(dt.Rows[0]["FatherSpouseName"])));
                        strAdditionAuthorizedRepresentative = strAdditionAuthorizedRepresentative.Replace("##MotherName##", HttpUtility.HtmlEncode(Convert.ToString(dt.Rows[0]["MotherName"])));
                        strAdditionAuthorizedRepresentative = strAdditionAuthorizedRepresentative.Replace("##DOB##", HttpUtility.HtmlEncode(Convert.ToString(dt.Rows[0]["DOB"])));
                        strAdditionAuthorizedRepresentative = strAdditionAuthorizedRepresentative.Replace("##Gender##", HttpUtility.HtmlEncode(Convert.ToString(dt.Rows[0]["Gender"])));
                        strAdditionAuthorizedRepresentative = strAdditionAuthorizedRepresentative.Replace("##Nationality##", HttpUtility.HtmlEncode(Convert.ToString(dt.Rows[0]["Nationality"])));
                        strAdditionAuthorizedRepresentative = strAdditionAuthorizedRepresentative.Replace("##Address##", HttpUtility.HtmlEncode(Convert.ToString(dt.Rows[0]["Address"])));
                        strAdditionAuthorizedRepresentative = strAdditionAuthorizedRepresentative.Replace("##PAN##", HttpUtility.HtmlEncode(Convert.ToString(dt.Rows[0]["PAN"])));
                        strAdditionAuthorizedRepresentative = strAdditionAuthorizedRepresentative.Replace("##AADHAAR##", HttpUtility.HtmlEncode(Convert.ToString(dt.Rows[0]["AADHAAR"])));

                        // The photo, signature, PAN and Aadhaar attachments follow the same steps:
                        // Base64 of the stored text, or empty when it is blank, plus the
                        // HTML-encoded file name and its dotless extension.
                        string strPhotoFileContent = string.IsNullOrEmpty(Convert.ToString(dt.Rows[0]["PhotoFileContent"]).Trim()) ? string.Empty : Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(Convert.ToString(dt.Rows[0]["PhotoFileContent"])));
                        strAdditionAuthorizedRepresentative = strAdditionAuthorizedRepresentative.Replace("##PhotoFileContent##", strPhotoFileContent);
                        string strPhotoFileName = Convert.ToString(dt.Rows[0]["PhotoFileName"]);
                        string strPhotoFileType = Path.GetExtension(strPhotoFileName).Replace(".", "");
                        strAdditionAuthorizedRepresentative = strAdditionAuthorizedRepresentative.Replace("##PhotoFileName##", HttpUtility.HtmlEncode(strPhotoFileName));
                        strAdditionAuthorizedRepresentative = strAdditionAuthorizedRepresentative.Replace("##PhotoFileExtension##", HttpUtility.HtmlEncode(strPhotoFileType));

                        string strSignatureFileContent = string.IsNullOrEmpty(Convert.ToString(dt.Rows[0]["SignatureFileContent"]).Trim()) ? string.Empty : Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(Convert.ToString(dt.Rows[0]["SignatureFileContent"])));
                        strAdditionAuthorizedRepresentative = strAdditionAuthorizedRepresentative.Replace("##SignatureFileContent##", strSignatureFileContent);
                        string strSignatureFileName = Convert.ToString(dt.Rows[0]["SignatureFileName"]);
                        string strSignatureFileType = Path.GetExtension(strSignatureFileName).Replace(".", "");
                        strAdditionAuthorizedRepresentative = strAdditionAuthorizedRepresentative.Replace("##SignatureFileName##", HttpUtility.HtmlEncode(strSignatureFileName));
                        strAdditionAuthorizedRepresentative = strAdditionAuthorizedRepresentative.Replace("##SignatureFileExtension##", HttpUtility.HtmlEncode(strSignatureFileType));

                        string strPANFileContent = string.IsNullOrEmpty(Convert.ToString(dt.Rows[0]["PANFileContent"]).Trim()) ? string.Empty : Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(Convert.ToString(dt.Rows[0]["PANFileContent"])));
                        strAdditionAuthorizedRepresentative = strAdditionAuthorizedRepresentative.Replace("##PANFileContent##", strPANFileContent);
                        string strPANFileName = Convert.ToString(dt.Rows[0]["PANFileName"]);
                        string strPANFileType = Path.GetExtension(strPANFileName).Replace(".", "");
                        strAdditionAuthorizedRepresentative = strAdditionAuthorizedRepresentative.Replace("##PANFileName##", HttpUtility.HtmlEncode(strPANFileName));
                        strAdditionAuthorizedRepresentative = strAdditionAuthorizedRepresentative.Replace("##PANFileExtension##", HttpUtility.HtmlEncode(strPANFileType));

                        string strAadhaarFileContent = string.IsNullOrEmpty(Convert.ToString(dt.Rows[0]["AadhaarFileContent"]).Trim()) ? string.Empty : Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(Convert.ToString(dt.Rows[0]["AadhaarFileContent"])));
                        strAdditionAuthorizedRepresentative = strAdditionAuthorizedRepresentative.Replace("##AadhaarFileContent##", strAadhaarFileContent);
                        string strAadhaarFileName = Convert.ToString(dt.Rows[0]["AadhaarFileName"]);
                        string strAadhaarFileType = Path.GetExtension(strAadhaarFileName).Replace(".", "");
                        strAdditionAuthorizedRepresentative = strAdditionAuthorizedRepresentative.Replace("##AadhaarFileName##", HttpUtility.HtmlEncode(strAadhaarFileName));
                        strAdditionAuthorizedRepresentative = strAdditionAuthorizedRepresentative.Replace("##AadhaarFileExtension##", HttpUtility.HtmlEncode(strAadhaarFileType));
                    }
                }
            }

            // Each helper call re-reads the template and queries the table for one Operation code,
            // returning the concatenated blocks or an empty string when no rows match.
            if (blnAddBank == true)
                strAddBank = getTemplatesBanks(baseReKYCTemplatesFolderPath, requestId, accountModification.typeAddBank);

            // Update-bank blocks are appended to the add-bank text because the main template has a
            // ##TemplatesAddBank## placeholder but none for updates. With both flags set, add
            // blocks come first and update blocks follow.
            if (blnUpdateBank == true)
                strAddBank += getTemplatesBanks(baseReKYCTemplatesFolderPath, requestId, accountModification.typeUpdateBank);

            if (blnSetPrimaryBank == true)
                strSetPrimaryBank = getTemplatesBanks(baseReKYCTemplatesFolderPath, requestId, accountModification.typeSetPrimaryBank);

            if (blnDelBank == true)
                strRemoveBank = getTemplatesBanks(baseReKYCTemplatesFolderPath, requestId, accountModification.typeRemoveBank);

            // The nominee helpers query REKYCMOD_NOMINEE with the operation codes A, M and D.
            if (blnAddNomination == true)
                strAddNomination = getTemplatesNomination(baseReKYCTemplatesFolderPath, requestId, accountModification.typeAddNominee);

            if (blnUpdateNomination == true)
                strUpdateNomination = getTemplatesNomination(baseReKYCTemplatesFolderPath, requestId, accountModification.typeUpdateNominee);

            if (blnDelNomination == true)
                strRemoveNomination = getTemplatesNomination(baseReKYCTemplatesFolderPath, requestId, accountModification.typeRemoveNominee);

            // Section bodies are inserted after the header placeholders have been replaced. A
            // ##Name## or ##UCC## inside a section body is therefore not filled here; the opt-out
            // template fills its own copies.
            htmlcode = htmlcode.Replace("##TemplatesUpdateMobile##", strMobile);
            htmlcode = htmlcode.Replace("##TemplatesUpdateEmail##", strEmail);
            htmlcode = htmlcode.Replace("##TemplatesUpdateAddress##", strAddress);
            htmlcode = htmlcode.Replace("##TemplatesUpdateDOB##", strDOB);
            htmlcode = htmlcode.Replace("##TemplatesUpdateIncomeRange##", strIncomeRange);
            htmlcode = htmlcode.Replace("##TemplatesAddBank##", strAddBank);
            htmlcode = htmlcode.Replace("##TemplatesSetPrimaryBank##", strSetPrimaryBank);
            htmlcode = htmlcode.Replace("##TemplatesRemoveBank##", strRemoveBank);
            htmlcode = htmlcode.Replace("##TemplatesOptOutNomination##", strOptOutNomination);
            htmlcode = htmlcode.Replace("##TemplatesAddNomination##", strAddNomination);
            htmlcode = htmlcode.Replace("##TemplatesUpdateNomination##", strUpdateNomination);
            htmlcode = htmlcode.Replace("##TemplatesRemoveNomination##", strRemoveNomination);
            htmlcode = htmlcode.Replace("##TemplatesAddNewDP##", strNewDP);
            htmlcode = htmlcode.Replace("##TemplatesSetPrimaryDP##", strSetPrimaryDP);
            htmlcode = htmlcode.Replace("##TemplatesAdditionAuthorizedRepresentative##", strAdditionAuthorizedRepresentative);
            htmlcode = htmlcode.Replace("##TemplatesDDPIAdditionRevocation##", strDDPIAdditionRevocation);
            htmlcode = htmlcode.Replace("##TemplatesUpdateSegments##", strUpdateSegments);

            // The date is the server date-time text with any "00:00:00" removed, for example
            // "15/03/2024 00:00:00" becomes "15/03/2024 " with a trailing space.
            htmlcode = htmlcode.Replace("##Date##", ssFunctions.GetServerDateTime(true).Replace("00:00:00", ""));
            htmlcode = htmlcode.Replace("##Latitude##", HttpUtility.HtmlEncode(hdnLatitude.Value));
            htmlcode = htmlcode.Replace("##Longitude##", HttpUtility.HtmlEncode(hdnLongitude.Value));
            htmlcode = htmlcode.Replace("##Timestamp##", HttpUtility.HtmlEncode(hdnTimestamp.Value));

            return htmlcode;
        }

        /// <summary>
        /// Returns defaultValue ("NA" unless given) for null, empty or whitespace-only input. Any
        /// other value is returned untrimmed, so " Mumbai " stays " Mumbai ".
        /// </summary>
        private string setEmptyDefaultValue(string cValue, string defaultValue = "NA")
        {
            if (!string.IsNullOrEmpty(cValue))
            {
                if (!string.IsNullOrEmpty(cValue.Trim()))
                    return cValue;
                else
                    return defaultValue;
            }
            else
                return defaultValue;
        }

        /// <summary>
        /// Maps reqType to an Operation code and template file: Add gives A, Update gives M, Set
        /// Primary gives P and Remove gives D. Any other value keeps the defaults, A with
        /// TemplatesAddBank.Htm. Each REKYCMOD_BANK row for the session's Subcd, this requestId and
        /// that code becomes one filled copy of the template. The copies are joined in row order,
        /// and the result is empty when nothing matches.
        /// </summary>
        private string getTemplatesBanks(string baseReKYCTemplatesFolderPath, string requestId, string reqType = accountModification.typeAddBank)
        {
            string strBanks = string.Empty;
            string nHtmlFilename = "TemplatesAddBank.Htm", strOperation = "A";
            if (reqType == accountModification.typeAddBank)
            {
                strOperation = "A";
                nHtmlFilename = "TemplatesAddBank.Htm";
            }
            else if (reqType == accountModification.typeUpdateBank)
            {
                strOperation = "M";
                nHtmlFilename = "TemplatesUpdateBank.Htm";
            }
            else if (reqType == accountModification.typeSetPrimaryBank)
            {
                strOperation = "P";
                nHtmlFilename = "TemplatesSetPrimaryBank.Htm";
            }
            else if (reqType == accountModification.typeRemoveBank)
            {
                strOperation = "D";
                nHtmlFilename = "TemplatesRemoveBank.Htm";
            }

            ssDataFilter filter = new ssDataFilter()
            {
                TableName = "REKYCMOD_BANK"
            };
            // Rows are limited to the logged-in session's Subcd as well as the requestId.
            // strOperation is always one of the fixed letters above, so it is not escaped.
            filter.AddWhere("subcd='" + escapeSqlValue(Convert.ToString(ssApp.oApp.SessionVars.Subcd)) + "' AND requestId='" + escapeSqlValue(requestId) + "'  AND Operation = '" + strOperation + "'");
            ssDataTable dt = filter.getDataTable(true);

            foreach (DataRow dr in dt.Rows)
            {
                // The template is read from disk again for every row, so each row gets a clean
                // copy with all placeholders intact.
                string strBank = System.IO.File.ReadAllText(baseReKYCTemplatesFolderPath + "\\" + nHtmlFilename);
                strBank = strBank.Replace("##Type##", HttpUtility.HtmlEncode(Convert.ToString(dr["TYPE"])));
                strBank = strBank.Replace("##Bank##", HttpUtility.HtmlEncode(Convert.ToString(dr["BANK"])));
                // The ##IFSC## placeholder is filled from the RTGS column.
                strBank = strBank.Replace("##IFSC##", HttpUtility.HtmlEncode(Convert.ToString(dr["RTGS"])));
                strBank = strBank.Replace("##MICR##", HttpUtility.HtmlEncode(Convert.ToString(dr["MICR"])));
                strBank = strBank.Replace("##AccountNumber##", HttpUtility.HtmlEncode(Convert.ToString(dr["ACNO"])));
                strBank = strBank.Replace("##AccountName##", HttpUtility.HtmlEncode(Convert.ToString(dr["ACNAME"])));
                strBank = strBank.Replace("##Validation##", HttpUtility.HtmlEncode(Convert.ToString(dr["Validation"])));

                // The validation attachment uses the same Base64 handling as the address proof
                // files: empty when the stored text is blank.
                string strBankValidationFileContent = string.IsNullOrEmpty(Convert.ToString(dr["BankValidationFileContent"]).Trim()) ? string.Empty : Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(Convert.ToString(dr["BankValidationFileContent"])));
                strBank = strBank.Replace("##BankValidationFileContent##", strBankValidationFileContent);
                string strBankValidationFileName = Convert.ToString(dr["BankValidationFileName"]);
                string strBankValidationFileType = Path.GetExtension(strBankValidationFileName).Replace(".", "");
                strBank = strBank.Replace("##BankValidationFileName##", HttpUtility.HtmlEncode(strBankValidationFileName));
                strBank = strBank.Replace("##BankValidationFileExtension##", HttpUtility.HtmlEncode(strBankValidationFileType));

                strBanks += strBank;
            }
            return strBanks;
        }

        /// <summary>
        /// Works like getTemplatesBanks against REKYCMOD_NOMINEE. Add gives A, Update gives M,
        /// Remove gives D and opt-out gives O, and unknown values fall back to A. One filled
        /// template is produced per nominee row and the copies are concatenated in row order.
        /// replaceVariablesInHtmlTemplate calls it only with the add, update and remove types.
        /// </summary>
        private string getTemplatesNomination(string baseReKYCTemplatesFolderPath, string requestId, string reqType = accountModification.typeAddNominee)
        {
            string strNomination = string.Empty;
            string nHtmlFilename = "TemplatesAddNomination.Htm", strOperation = "A";
            if (reqType == accountModification.typeAddNominee)
            {
                strOperation = "A";
                nHtmlFilename = "TemplatesAddNomination.Htm";
            }
            else if (reqType == accountModification.typeUpdateNominee)
            {
                strOperation = "M";
                nHtmlFilename = "TemplatesUpdateNomination.Htm";
            }
            else if (reqType == accountModification.typeRemoveNominee)
            {
                strOperation = "D";
                nHtmlFilename = "TemplatesRemoveNomination.Htm";
            }
            else if (reqType == accountModification.typeOptoutNomination)
            {
                strOperation = "O";
                nHtmlFilename = "TemplatesOptOutNomination.Htm";
            }

            ssDataFilter filter = new ssDataFilter()
            {
                TableName = "REKYCMOD_NOMINEE"
            };
            // Rows are filtered by the session's Subcd, the requestId and the fixed operation
            // letter, as in getTemplatesBanks.
            filter.AddWhere("subcd='" + escapeSqlValue(Convert.ToString(ssApp.oApp.SessionVars.Subcd)) + "' AND requestId='" + escapeSqlValue(requestId) + "'  AND Operation = '" + strOperation + "'");
            ssDataTable dt = filter.getDataTable(true);

            foreach (DataRow dr in dt.Rows)
            {
                string strNominee = System.IO.File.ReadAllText(baseReKYCTemplatesFolderPath + "\\" + nHtmlFilename);
                strNominee = strNominee.Replace("##requestId##", HttpUtility.HtmlEncode(Convert.ToString(dr["requestId"])));
                strNominee = strNominee.Replace("##subcd##", HttpUtility.HtmlEncode(Convert.ToString(dr["subcd"])));
                strNominee = strNominee.Replace("##ucc##", HttpUtility.HtmlEncode(Convert.ToString(dr["ucc"])));
                strNominee = strNominee.Replace("##Operation##", HttpUtility.HtmlEncode(Convert.ToString(dr["Operation"])));
                strNominee = strNominee.Replace("##NomineeNo##", HttpUtility.HtmlEncode(Convert.ToString(dr["NomineeNo"])));
                strNominee = strNominee.Replace("##Descr##", HttpUtility.HtmlEncode(Convert.ToString(dr["Descr"])));
                strNominee = strNominee.Replace("##Prefix##", HttpUtility.HtmlEncode(Convert.ToString(dr["Prefix"])));
                strNominee = strNominee.Replace("##Relation##", HttpUtility.HtmlEncode(Convert.ToString(dr["Relation"])));
                strNominee = strNominee.Replace("##Percent##", HttpUtility.HtmlEncode(Convert.ToString(dr["Percent"])));
                strNominee = strNominee.Replace("##Add1##", HttpUtility.HtmlEncode(Convert.ToString(dr["Add1"])));
                strNominee = strNominee.Replace("##Add2##", HttpUtility.HtmlEncode(Convert.ToString(dr["Add2"])));
                strNominee = strNominee.Replace("##Add3##", HttpUtility.HtmlEncode(Convert.ToString(dr["Add3"])));
                strNominee = strNominee.Replace("##City##", HttpUtility.HtmlEncode(Convert.ToString(dr["City"])));
                strNominee = strNominee.Replace("##Pincode##", HttpUtility.HtmlEncode(Convert.ToString(dr["Pincode"])));
                // A blank state code leaves "NA" without touching the dropdown. A non-blank code
                // must be one of cmbNomState's items so that SelectedItem gives its text.
                string strNomineeState = "NA";
                if (!string.IsNullOrEmpty(Convert.ToString(dr["State"]).Trim()))
                {
                    cmbNomState.SelectedValue = Convert.ToString(dr["State"]);
                    strNomineeState = cmbNomState.SelectedItem.Text;
                }
                strNominee = strNominee.Replace("##State##", HttpUtility.HtmlEncode(strNomineeState));
                string strNomineeCountry = "NA";
                if (!string.IsNullOrEmpty(Convert.ToString(dr["Country"]).Trim()))
                {
                    cmbNomCountry.SelectedValue = Convert.ToString(dr["Country"]);
                    strNomineeCountry = cmbNomCountry.SelectedItem.Text;
                }
                strNominee = strNominee.Replace("##Country##", HttpUtility.HtmlEncode(strNomineeCountry));
                strNominee = strNominee.Replace("##Mobile##", HttpUtility.HtmlEncode(Convert.ToString(dr["Mobile"])));
                strNominee = strNominee.Replace("##Phone##", HttpUtility.HtmlEncode(Convert.ToString(dr["Phone"])));
                strNominee = strNominee.Replace("##Email##", HttpUtility.HtmlEncode(Convert.ToString(dr["Email"])));
                string strNomineeIdType = "NA";
                if (!string.IsNullOrEmpty(Convert.ToString(dr["IdType"]).Trim()))
                {
                    cmbNomIdType.SelectedValue = Convert.ToString(dr["IdType"]);
                    strNomineeIdType = cmbNomIdType.SelectedItem.Text;
                }
                strNominee = strNominee.Replace("##IdType##", HttpUtility.HtmlEncode(strNomineeIdType));
                // When the ID type code is "E", the number is masked to eight x's plus its last
                // four characters. For example, "123456789012" becomes "xxxxxxxx9012". The pattern
                // needs at least five characters, so "1234" is left as it is.
                string strNomineeId = Convert.ToString(dr["IdNumber"]);
                if (Convert.ToString(dr["IdType"]) == "E")
                {
                    strNomineeId = Regex.Replace(strNomineeId, @"^.+(....$)", "xxxxxxxx$1");
                }
                strNominee = strNominee.Replace("##IdNumber##", HttpUtility.HtmlEncode(strNomineeId));
                string strIDFileContent = string.IsNullOrEmpty(Convert.ToString(dr["IDFileContent"]).Trim()) ? string.Empty : Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(Convert.ToString(dr["IDFileContent"])));
                strNominee = strNominee.Replace("##IDFileContent##", strIDFileContent);
                string strIDFileName = Convert.ToString(dr["IDFileName"]);
                string strIDFileType = Path.GetExtension(strIDFileName).Replace(".", "");
                strNominee = strNominee.Replace("##IDFileName##", HttpUtility.HtmlEncode(strIDFileName));
                strNominee = strNominee.Replace("##IDFileExtension##", HttpUtility.HtmlEncode(strIDFileType));
                strNominee = strNominee.Replace("##DOB##", HttpUtility.HtmlEncode(Convert.ToString(dr["DOB"])));
                // IsMinor is converted with Convert.ToBoolean and rendered as "Yes" or "No".
                string strIsMinor = "No";
                if (Convert.ToBoolean(dr["IsMinor"]))
                    strIsMinor = "Yes";
                strNominee = strNominee.Replace("##IsMinor##", strIsMinor);
                // Guardian fields pass through setEmptyDefaultValue, so a blank value shows as
                // "NA" instead of an empty cell.
                strNominee = strNominee.Replace("##GdPrefix##", HttpUtility.HtmlEncode(setEmptyDefaultValue(Convert.ToString(dr["GdPrefix"]))));
                strNominee = strNominee.Replace("##GdDescr##", HttpUtility.HtmlEncode(setEmptyDefaultValue(Convert.ToString(dr["GdDescr"]))));
                strNominee = strNominee.Replace("##GdRelation##", HttpUtility.HtmlEncode(setEmptyDefaultValue(Convert.ToString(dr["GdRelation"]))));
                strNominee = strNominee.Replace("##GdAdd1##", HttpUtility.HtmlEncode(setEmptyDefaultValue(Convert.ToString(dr["GdAdd1"]))));
                strNominee = strNominee.Replace("##GdAdd2##", HttpUtility.HtmlEncode(setEmptyDefaultValue(Convert.ToString(dr["GdAdd2"]))));
                strNominee = strNominee.Replace("##GdAdd3##", HttpUtility.HtmlEncode(setEmptyDefaultValue(Convert.ToString(dr["GdAdd3"]))));
                strNominee = strNominee.Replace("##GdCity##", HttpUtility.HtmlEncode(setEmptyDefaultValue(Convert.ToString(dr["GdCity"]))));
                strNominee = strNominee.Replace("##GdPincode##", HttpUtility.HtmlEncode(setEmptyDefaultValue(Convert.ToString(dr["GdPincode"]))));
                // Guardian state, country and ID type are resolved through their own dropdowns in
                // the same way as the nominee's, with "NA" when the code is blank.
                string strGdState = "NA";
                if (!string.IsNullOrEmpty(Convert.ToString(dr["GdState"]).Trim()))
                {
                    cmbNomMinorGuardianState.SelectedValue = Convert.ToString(dr["GdState"]);
                    strGdState = cmbNomMinorGuardianState.SelectedItem.Text;
                }
                strNominee = strNominee.Replace("##GdState##", HttpUtility.HtmlEncode(strGdState));
                string strGdCountry = "NA";
                if (!string.IsNullOrEmpty(Convert.ToString(dr["GdCountry"]).Trim()))
                {
                    cmbNomMinorGuardianCountry.SelectedValue = Convert.ToString(dr["GdCountry"]);
                    strGdCountry = cmbNomMinorGuardianCountry.SelectedItem.Text;
                }
                strNominee = strNominee.Replace("##GdCountry##", HttpUtility.HtmlEncode(strGdCountry));
                strNominee = strNominee.Replace("##GdMobile##", HttpUtility.HtmlEncode(setEmptyDefaultValue(Convert.ToString(dr["GdMobile"]))));
                strNominee = strNominee.Replace("##GdPhone##", HttpUtility.HtmlEncode(setEmptyDefaultValue(Convert.ToString(dr["GdPhone"]))));
                strNominee = strNominee.Replace("##GdEmail##", HttpUtility.HtmlEncode(setEmptyDefaultValue(Convert.ToString(dr["GdEmail"]))));
                string strGdIdType = "NA";
                if (!string.IsNullOrEmpty(Convert.ToString(dr["GdIdType"]).Trim()))
                {
                    cmbNomMinorGuardianIdType.SelectedValue = Convert.ToString(dr["GdIdType"]);
                    strGdIdType = cmbNomMinorGuardianIdType.SelectedItem.Text;
                }
                strNominee = strNominee.Replace("##GdIdType##", HttpUtility.HtmlEncode(strGdIdType));
                // The guardian number is masked like the nominee's, then defaulted. A blank number
                // becomes "NA", and a masked one keeps its x's.
                string strGdIdNumber = Convert.ToString(dr["GdIdNumber"]);
                if (Convert.ToString(dr["GdIdType"]) == "E")
                {
                    strGdIdNumber = Regex.Replace(strGdIdNumber, @"^.+(....$)", "xxxxxxxx$1");
                }
                strNominee = strNominee.Replace("##GdIdNumber##", HttpUtility.HtmlEncode(setEmptyDefaultValue(Convert.ToString(strGdIdNumber))));
                // Guardian ID attachments are not defaulted: a blank file leaves empty content,
                // name and extension.
                string strGdIdFileContent = string.IsNullOrEmpty(Convert.ToString(dr["GdIdFileContent"]).Trim()) ? string.Empty : Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(Convert.ToString(dr["GdIdFileContent"])));
                strNominee = strNominee.Replace("##GdIdFileContent##", strGdIdFileContent);
                string strGdIdFileName = Convert.ToString(dr["GdIdFileName"]);
                string strGdIdFileType = Path.GetExtension(strGdIdFileName).Replace(".", "");
                strNominee = strNominee.Replace("##GdIdFileName##", HttpUtility.HtmlEncode(strGdIdFileName));
                strNominee = strNominee.Replace("##GdIdFileExtension##", HttpUtility.HtmlEncode(strGdIdFileType));

                // Each nominee block is appended in the order the query returns rows.
                strNomination += strNominee;
            }
            return strNomination;
        }

        #region File Functions


        /// <summary>
        /// Returns an empty collection when no file is posted under fileIdName, when it has zero
        /// length, or when reading throws. Otherwise it holds four keys: fileName, fileExtension,
        /// fileContentBase64 and fileContentEncodingDefault.
        /// </summary>
        private NameValueCollection getHttpPostedFileInfo(string fileIdName)
        {
            NameValueCollection n = new NameValueCollection();
            // The upload is looked up by the form field name. A missing field gives null, and the
            // empty collection is returned.
            if (Request.Files[fileIdName] != null)
            {
                HttpPostedFile file = Request.Files[fileIdName];

                try
                {
                    // A zero-length upload, such as a file input left empty, adds nothing.
                    if (file.ContentLength > 0)
                    {
                        string fileName = file.FileName;
                        byte[] fileAsByteArray = null;

                        // Exactly ContentLength bytes are read from the upload stream, and the
                        // reader is disposed once the bytes are in memory.
                        using (var br = new BinaryReader(file.InputStream))
                        {
                            fileAsByteArray = br.ReadBytes(file.ContentLength);
                        }

                        // The extension is stored without its dot, for example "jpg" for
                        // "photo.jpg", which matches the ...FileExtension values written into the
                        // templates.
                        string fileExtension = Path.GetExtension(fileName).Replace(".", "");
                        if (fileAsByteArray != null)
                        {
                            n.Add("fileName", fileName);
                            n.Add("fileExtension", fileExtension);
                            // The same bytes are kept in two forms: Base64 text, and text decoded
                            // with Encoding.Default. The template code Base64-encodes stored file
                            // text after converting it back with Encoding.Default.
                            n.Add("fileContentBase64", Convert.ToBase64String(fileAsByteArray));
                            n.Add("fileContentEncodingDefault", System.Text.Encoding.Default.GetString(fileAsByteArray));
                        }
                    }
                }
                catch (Exception)
                {

                }
            }
            // A caught exception leaves the collection without the four keys, so callers can
            // detect a failed read by a missing fileName.
            return n;
        }


        #endregion
    }
}
