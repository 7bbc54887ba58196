/*
 * Saves one account-modification submission and turns it into a form PDF. The change list the
 * client built is read from the session as a table with one row per requested change. One header
 * request row is written first, and the request id read back from it ties together every detail
 * row saved after it. Each change row is then routed by its modType text to a matching detail
 * table or save helper. Finally a form PDF is rendered from a template, the uploaded proof files
 * are merged into it, and the request id and PDF path are left in the session for the next step.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Connect_DotNet.eKYC;
using garvaNor;
using System.IO;
using System.Data;
using PdfSharp.Pdf.IO;
using System.Collections.Specialized;
using Newtonsoft.Json;
using System.Web.UI.HtmlControls;

namespace Connect_DotNet.ReKYC
{
    public partial class accountModification : commonPageClass
    {
        /// <summary>
        /// Request-type code passed to the HTML-to-PDF generator, so the rendered file is tied to
        /// this modification flow.
        /// </summary>
        public const string reqTypeREKYCMOD = "REKYCMOD";


        /// <summary>
        /// Receives "heading####message" text when merging the uploaded files into the PDF fails.
        /// An empty value means no error is pending.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdnErrorMsgModalOpen;
        /// <summary>
        /// Any non-empty value switches the address, DOB and KRA proofs to files whose paths were
        /// stored in the session, instead of files posted with this request.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdnDigiLockerOpenTab;
        protected System.Web.UI.WebControls.DropDownList cmbAddressProof;
        protected System.Web.UI.HtmlControls.HtmlInputFile AddressProofFile;
        protected System.Web.UI.WebControls.DropDownList cmbCorrAddressProof;
        protected System.Web.UI.HtmlControls.HtmlInputFile corrAddressProofFile;
        protected System.Web.UI.HtmlControls.HtmlInputText txtCorrAddress1;
        protected System.Web.UI.HtmlControls.HtmlInputText txtCorrAddress2;
        protected System.Web.UI.HtmlControls.HtmlInputText txtCorrAddress3;
        protected System.Web.UI.HtmlControls.HtmlInputText txtCorrAddressCity;
        protected System.Web.UI.HtmlControls.HtmlInputText txtCorrAddressPincode;
        protected System.Web.UI.HtmlControls.HtmlInputCheckBox chkCorrAddrSameAsPerm;
        protected System.Web.UI.WebControls.DropDownList cmbDateofBirthProof;
        protected System.Web.UI.WebControls.DropDownList cmbIncomeProof;
        protected HtmlInputText authorizedRepresentativeKYCNo;
        protected HtmlInputText authorizedRepresentativeRelation;
        protected HtmlInputText authorizedRepresentativeFatherSpouseName;
        protected HtmlInputText authorizedRepresentativeMotherName;
        protected HtmlInputText authorizedRepresentativeDOB;
        protected DropDownList cmbAuthorizedRepresentativeGender;
        protected HtmlInputText authorizedRepresentativeNationality;
        protected HtmlTextArea authorizedRepresentativeAddress;
        protected HtmlInputText authorizedRepresentativeMobile;
        protected HtmlInputText authorizedRepresentativeEmail;
        protected HtmlInputText authorizedRepresentativePanCard;
        protected HtmlInputText authorizedRepresentativeAadhaar;
        /// <summary>
        /// Latitude, longitude and timestamp are copied unchanged from these hidden inputs onto the
        /// request header row.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdnLatitude;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdnLongitude;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdnTimestamp;
        /// <summary>
        /// Cleared as soon as the submission is taken up, so a leftover value cannot trigger the
        /// save again.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdnBtnSubmitModificationRequestsClicked;

        /// <summary>
        /// Copied into Session["coordinatesPath"] together with the PDF path once the PDF is ready.
        /// </summary>
        string coordinatesPath;

        /// <summary>
        /// Persists every pending change, builds the form PDF and attaches the proofs. The order is
        /// fixed: header row, then the optional KRA row, then one detail write per change row, then
        /// the PDF. Each detail row needs the requestId read back from the header. If the change
        /// table is missing, the page reloads. If the table is empty, nothing is written.
        /// </summary>
        private void saveRequestsAndGeneratePDF()
        {
            if (Session["dtAccountModification"] == null)
            {
                // With no change table in the session there is nothing to save, so the same URL is
                // requested again.
                Response.Redirect(HttpContext.Current.Request.Url.AbsoluteUri);
            }
            else
            {
                DataTable dtAccountModification = Session["dtAccountModification"] as DataTable;
                // The session copy is cleared before any saving starts. A second submit in the
                // same session then finds it null and takes the redirect branch instead of saving
                // the rows again.
                Session["dtAccountModification"] = null;
                hdnBtnSubmitModificationRequestsClicked.Value = string.Empty;
                // An empty table returns here, before any header row exists, so no request id is
                // created.
                if (dtAccountModification.Rows.Count == 0)
                    return;
                
                string requestId = string.Empty;
                string date = ssFunctions.GetServerDateTime(false);

                ssDataFilter df = new ssDataFilter();
                df.TableName = "REKYCMOD_REQUESTS";
                // "1=2" matches no rows, so the fetched table starts empty and carries only the
                // column layout. The single row appended next is the only one ssUpdate has to
                // write. Every detail table below uses the same pattern.
                df.AddWhere("1=2");
                ssDataTable dtReKYCModRequest = df.getDataTable(true);

                dtReKYCModRequest.ssAppendBlank();
                dtReKYCModRequest.ssReplace("date", date); ;
                dtReKYCModRequest.ssReplace("subcd", ssApp.oApp.SessionVars.Subcd);
                dtReKYCModRequest.ssReplace("ucc", ssApp.oApp.SessionVars.UserName);
                // Every new header row starts with status 0.
                dtReKYCModRequest.ssReplace("status", 0);

                // fetchDataFrom is set only on the DigiLocker path. Otherwise the column is left
                // as the blank row had it.
                if (!string.IsNullOrEmpty(hdnDigiLockerOpenTab.Value))
                    dtReKYCModRequest.ssReplace("fetchDataFrom", "DigiLocker");

                dtReKYCModRequest.ssReplace("Latitude", hdnLatitude.Value);
                dtReKYCModRequest.ssReplace("Longitude", hdnLongitude.Value);
                dtReKYCModRequest.ssReplace("Timestamp", hdnTimestamp.Value);

                // isKRA becomes true if at least one change is a mobile, email, address or DOB
                // update. Income, bank, nominee and the other types do not set it. The loop stops
                // at the first matching row, so it only tests whether any row matched.
                bool isKRA = false;
                var rows = dtAccountModification.Select("modType = '" + typeUpdateMobile + "' OR " +
                    "modType = '" + typeUpdateEmail + "' OR " +
                    "modType = '" + typeUpdateAddress + "' OR " +
                    "modType = '" + typeUpdateDOB + "'");
                // For example, a change list of Update Email and Add Nominee yields one match, so
                // isKRA is true. A list of only Update Income Range yields none, so isKRA is
                // false.
                foreach (DataRow row in rows)
                {
                    isKRA = true;
                    break;
                }
                dtReKYCModRequest.ssReplace("isKRA", isKRA);

                dtReKYCModRequest.ssUpdate();

                requestId = ssApp.oApp.SessionVars.oDbEngine.GetSingleField(ssFunctions.GetDbTableName("REKYCMOD_REQUESTS"), "requestId", "subcd = '" + ssApp.oApp.SessionVars.Subcd + "' AND  date = '" + date + "'");

                if (isKRA)
                {
                    ssDataFilter dfKRA = new ssDataFilter();
                    dfKRA.TableName = "REKYCMOD_KRA";
                    dfKRA.AddWhere("requestId='" + requestId + "'");
                    // The KRA row is looked up by requestId and a row is appended only when none
                    // exists, so this step adds at most one row per request.
                    ssDataTable dtReKYCModKRA = dfKRA.getDataTable(true);
                    if (dtReKYCModKRA.Rows.Count < 1)
                    {
                        dtReKYCModKRA.ssAppendBlank();
                        dtReKYCModKRA.ssReplace("requestId", requestId);
                    }
                    dtReKYCModKRA.ssReplace("subcd", ssApp.oApp.SessionVars.Subcd);
                    dtReKYCModKRA.ssReplace("ucc", ssApp.oApp.SessionVars.UserName);

                    // On the DigiLocker path, the Aadhaar, e-Aadhaar and photo files are read from
                    // the paths in the session. Their bytes are turned into text with
                    // Encoding.Default and stored with the bare file names.
                    if (!string.IsNullOrEmpty(hdnDigiLockerOpenTab.Value))
                    {
                        // Aadhaar, e-Aadhaar and photo are read without any check, so each of
                        // these session paths must point at an existing file here.
                        string AadhaarFileContent = Encoding.Default.GetString(File.ReadAllBytes(Convert.ToString(Session["aadhaarFilePath"])));
                        string AadhaarFileName = Path.GetFileName(Convert.ToString(Session["aadhaarFilePath"]));

                        string eAadhaarFileContent = Encoding.Default.GetString(File.ReadAllBytes(Convert.ToString(Session["eAadhaarFilePath"])));
                        string eAadhaarFileName = Path.GetFileName(Convert.ToString(Session["eAadhaarFilePath"]));

                        string eAadhaarPhotoFileContent = Encoding.Default.GetString(File.ReadAllBytes(Convert.ToString(Session["photoFilePath"])));
                        string eAadhaarPhotoFileName = Path.GetFileName(Convert.ToString(Session["photoFilePath"]));

                        // PAN is optional. With no path in the session, empty content and name are
                        // still written.
                        string panFileContent = "", panFileName = "";
                        if (!string.IsNullOrEmpty(Convert.ToString(Session["panFilePath"])))
                        {
                            panFileContent = Encoding.Default.GetString(File.ReadAllBytes(Convert.ToString(Session["panFilePath"])));
                            panFileName = Path.GetFileName(Convert.ToString(Session["panFilePath"]));
                        }
                        dtReKYCModKRA.ssReplace("PANFileContent", panFileContent);
                        dtReKYCModKRA.ssReplace("PANFileName", panFileName);

                        // e-PAN columns are written only when a path exists. Otherwise they keep
                        // whatever the row already held.
                        if (!string.IsNullOrEmpty(Convert.ToString(Session["ePanFilePath"])))
                        {
                            string ePanFileContent = Encoding.Default.GetString(File.ReadAllBytes(Convert.ToString(Session["ePanFilePath"])));
                            string ePanFileName = Path.GetFileName(Convert.ToString(Session["ePanFilePath"]));
                            dtReKYCModKRA.ssReplace("ePanFileContent", ePanFileContent);
                            dtReKYCModKRA.ssReplace("ePanFileName", ePanFileName);
                        }

                        dtReKYCModKRA.ssReplace("AadhaarFileContent", AadhaarFileContent);
                        dtReKYCModKRA.ssReplace("AadhaarFileName", AadhaarFileName);

                        dtReKYCModKRA.ssReplace("eAadhaarFileContent", eAadhaarFileContent);
                        dtReKYCModKRA.ssReplace("eAadhaarFileName", eAadhaarFileName);

                        dtReKYCModKRA.ssReplace("eAadhaarPhotoFileContent", eAadhaarPhotoFileContent);
                        dtReKYCModKRA.ssReplace("eAadhaarPhotoFileName", eAadhaarPhotoFileName);
                    }

                    dtReKYCModKRA.ssUpdate();
                }

                // Each change row is routed by its modType through an ordered else-if chain, and
                // the first matching branch wins. Exact comparisons come before the Contains
                // checks. A label containing "Bank" therefore goes to saveBank even if it also
                // contains a nominee word.
                foreach (DataRow dr in dtAccountModification.Rows)
                {
                    if (Convert.ToString(dr["modType"]) == typeUpdateMobile)
                    {
                        ssDataFilter dfMob = new ssDataFilter();
                        dfMob.TableName = "REKYCMOD_MOBILE";
                        dfMob.AddWhere("1=2");
                        ssDataTable dtReKYCModMob = dfMob.getDataTable(true);

                        dtReKYCModMob.ssAppendBlank();
                        dtReKYCModMob.ssReplace("requestId", requestId);
                        dtReKYCModMob.ssReplace("subcd", ssApp.oApp.SessionVars.Subcd);
                        dtReKYCModMob.ssReplace("ucc", ssApp.oApp.SessionVars.UserName);
                        // The new mobile comes from Session["newMobile"], not from a field on this
                        // page, so it must be set before submitting.
                        dtReKYCModMob.ssReplace("newMobile", Convert.ToString(Session["newMobile"]));

                        dtReKYCModMob.ssUpdate();
                    }
                    else if (Convert.ToString(dr["modType"]) == typeUpdateEmail)
                    {
                        ssDataFilter dfEmail = new ssDataFilter();
                        dfEmail.TableName = "REKYCMOD_EMAIL";
                        dfEmail.AddWhere("1=2");
                        ssDataTable dtReKYCModEmail = dfEmail.getDataTable(true);

                        dtReKYCModEmail.ssAppendBlank();
                        dtReKYCModEmail.ssReplace("requestId", requestId);
                        dtReKYCModEmail.ssReplace("subcd", ssApp.oApp.SessionVars.Subcd);
                        dtReKYCModEmail.ssReplace("ucc", ssApp.oApp.SessionVars.UserName);
                        // The new email likewise comes from Session["newEmail"].
                        dtReKYCModEmail.ssReplace("newEmail", Convert.ToString(Session["newEmail"]));

                        dtReKYCModEmail.ssUpdate();
                    }
                    else if (Convert.ToString(dr["modType"]) == typeUpdateAddress)
                    {
                        ssDataFilter dfAdd = new ssDataFilter();
                        dfAdd.TableName = "REKYCMOD_ADDRESS";
                        dfAdd.AddWhere("1=2");
                        ssDataTable dtReKYCModAdd = dfAdd.getDataTable(true);

                        dtReKYCModAdd.ssAppendBlank();
                        dtReKYCModAdd.ssReplace("requestId", requestId);
                        dtReKYCModAdd.ssReplace("subcd", ssApp.oApp.SessionVars.Subcd);
                        dtReKYCModAdd.ssReplace("ucc", ssApp.oApp.SessionVars.UserName);
                        dtReKYCModAdd.ssReplace("AddPrf", cmbAddressProof.SelectedItem.Value);
                        string AddPrfFileContent = "", AddPrfFileName = "";
                        // On the DigiLocker path, the permanent address proof is the Aadhaar file
                        // from the session. Otherwise it is the file posted in the
                        // AddressProofFile field.
                        if (!string.IsNullOrEmpty(hdnDigiLockerOpenTab.Value))
                        {
                            var filePath = Convert.ToString(Session["aadhaarFilePath"]);
                            AddPrfFileContent = Encoding.Default.GetString(File.ReadAllBytes(filePath));
                            AddPrfFileName = Path.GetFileName(filePath);
                        }
                        else
                        {
                            NameValueCollection afileInfo = CommonFunctions.getHttpPostedFileInfo(Request.Files["AddressProofFile"]);
                            // The name and content come from getHttpPostedFileInfo, with
                            // string.Empty passed as the default for each key.
                            AddPrfFileContent = CommonFunctions.setEmptyDefaultValue(afileInfo["fileContentEncodingDefault"], string.Empty);
                            AddPrfFileName = CommonFunctions.setEmptyDefaultValue(afileInfo["fileName"], string.Empty);
                        }
                        dtReKYCModAdd.ssReplace("AddPrfFileContent", AddPrfFileContent);
                        dtReKYCModAdd.ssReplace("AddPrfFileName", AddPrfFileName);
                        dtReKYCModAdd.ssReplace("ADD1", txtAddress1.Value);
                        dtReKYCModAdd.ssReplace("ADD2", txtAddress2.Value);
                        dtReKYCModAdd.ssReplace("ADD3", txtAddress3.Value);
                        dtReKYCModAdd.ssReplace("CITY", txtAddressCity.Value);
                        dtReKYCModAdd.ssReplace("PIN", txtAddressPincode.Value);
                        dtReKYCModAdd.ssReplace("STATE", cmbAddressState.SelectedItem.Value);
                        dtReKYCModAdd.ssReplace("COUNTRY", cmbAddressCountry.SelectedItem.Value);

                        // When the box is unchecked, correspondence details and their proof come
                        // from their own fields and the corrAddressProofFile upload, even on the
                        // DigiLocker path. When it is checked, the permanent values are copied
                        // over, including the same proof content and name.
                        if (!chkCorrAddrSameAsPerm.Checked)
                        {
                            dtReKYCModAdd.ssReplace("COR_AddPrf", cmbCorrAddressProof.SelectedItem.Value);
                            NameValueCollection cfileInfo = CommonFunctions.getHttpPostedFileInfo(Request.Files["corrAddressProofFile"]);
                            dtReKYCModAdd.ssReplace("COR_AddPrfFileContent", CommonFunctions.setEmptyDefaultValue(cfileInfo["fileContentEncodingDefault"], string.Empty));
                            dtReKYCModAdd.ssReplace("COR_AddPrfFileName", CommonFunctions.setEmptyDefaultValue(cfileInfo["fileName"], string.Empty));
                            dtReKYCModAdd.ssReplace("COR_ADD1", txtCorrAddress1.Value);
                            dtReKYCModAdd.ssReplace("COR_ADD2", txtCorrAddress2.Value);
                            dtReKYCModAdd.ssReplace("COR_ADD3", txtCorrAddress3.Value);
                            dtReKYCModAdd.ssReplace("COR_CITY", txtCorrAddressCity.Value);
                            dtReKYCModAdd.ssReplace("COR_PIN", txtCorrAddressPincode.Value);
                            dtReKYCModAdd.ssReplace("COR_STATE", cmbCorrAddressState.SelectedItem.Value);
                            dtReKYCModAdd.ssReplace("COR_COUNTRY", cmbCorrAddressCountry.SelectedItem.Value);
                        }
                        else
                        {
                            dtReKYCModAdd.ssReplace("COR_AddPrf", cmbAddressProof.SelectedItem.Value);
                            dtReKYCModAdd.ssReplace("COR_AddPrfFileContent", AddPrfFileContent);
                            dtReKYCModAdd.ssReplace("COR_AddPrfFileName", AddPrfFileName);
                            dtReKYCModAdd.ssReplace("COR_ADD1", txtAddress1.Value);
                            dtReKYCModAdd.ssReplace("COR_ADD2", txtAddress2.Value);
                            dtReKYCModAdd.ssReplace("COR_ADD3", txtAddress3.Value);
                            dtReKYCModAdd.ssReplace("COR_CITY", txtAddressCity.Value);
                            dtReKYCModAdd.ssReplace("COR_PIN", txtAddressPincode.Value);
                            dtReKYCModAdd.ssReplace("COR_STATE", cmbAddressState.SelectedItem.Value);
                            dtReKYCModAdd.ssReplace("COR_COUNTRY", cmbAddressCountry.SelectedItem.Value);
                        }

                        dtReKYCModAdd.ssUpdate();
                    }
                    else if (Convert.ToString(dr["modType"]) == typeUpdateDOB)
                    {
                        ssDataFilter dfDob = new ssDataFilter();
                        dfDob.TableName = "REKYCMOD_DOB";
                        dfDob.AddWhere("1=2");
                        ssDataTable dtReKYCModDob = dfDob.getDataTable(true);

                        dtReKYCModDob.ssAppendBlank();
                        dtReKYCModDob.ssReplace("requestId", requestId);
                        dtReKYCModDob.ssReplace("subcd", ssApp.oApp.SessionVars.Subcd);
                        dtReKYCModDob.ssReplace("ucc", ssApp.oApp.SessionVars.UserName);
                        dtReKYCModDob.ssReplace("DOBPrf", cmbDateofBirthProof.SelectedItem.Value);
                        string DOBPrfFileContent = "", DOBPrfFileName = "";
                        // The DOB proof follows the same rule as the address proof: the session
                        // Aadhaar file on the DigiLocker path, otherwise the DOBProofFile upload.
                        if (!string.IsNullOrEmpty(hdnDigiLockerOpenTab.Value))
                        {
                            var filePath = Convert.ToString(Session["aadhaarFilePath"]);
                            DOBPrfFileContent = Encoding.Default.GetString(File.ReadAllBytes(filePath));
                            DOBPrfFileName = Path.GetFileName(filePath);
                        }
                        else
                        {
                            NameValueCollection afileInfo = CommonFunctions.getHttpPostedFileInfo(Request.Files["DOBProofFile"]);
                            DOBPrfFileContent = CommonFunctions.setEmptyDefaultValue(afileInfo["fileContentEncodingDefault"], string.Empty);
                            DOBPrfFileName = CommonFunctions.setEmptyDefaultValue(afileInfo["fileName"], string.Empty);
                        }
                        dtReKYCModDob.ssReplace("DOBPrfFileContent", DOBPrfFileContent);
                        dtReKYCModDob.ssReplace("DOBPrfFileName", DOBPrfFileName);
                        // DOB is stored as the raw text of the date input.
                        dtReKYCModDob.ssReplace("DOB", dtDateofBirth.Value);

                        dtReKYCModDob.ssUpdate();
                    }
                    else if (Convert.ToString(dr["modType"]) == typeUpdateIncomeRange)
                    {
                        ssDataFilter dfInc = new ssDataFilter();
                        dfInc.TableName = "REKYCMOD_INCOME";
                        dfInc.AddWhere("1=2");
                        ssDataTable dtReKYCModInc = dfInc.getDataTable(true);

                        dtReKYCModInc.ssAppendBlank();
                        dtReKYCModInc.ssReplace("requestId", requestId);
                        dtReKYCModInc.ssReplace("subcd", ssApp.oApp.SessionVars.Subcd);
                        dtReKYCModInc.ssReplace("ucc", ssApp.oApp.SessionVars.UserName);
                        dtReKYCModInc.ssReplace("IncomePrf", cmbIncomeProof.SelectedItem.Value);

                        // The first income proof is always written, using string.Empty as the
                        // default when nothing was posted.
                        NameValueCollection afileInfo = CommonFunctions.getHttpPostedFileInfo(Request.Files["IncomeProofFile"]);
                        dtReKYCModInc.ssReplace("IncomePrfFileContent", CommonFunctions.setEmptyDefaultValue(afileInfo["fileContentEncodingDefault"], string.Empty));
                        dtReKYCModInc.ssReplace("IncomePrfFileName", CommonFunctions.setEmptyDefaultValue(afileInfo["fileName"], string.Empty));

                        NameValueCollection afileInfo2 = CommonFunctions.getHttpPostedFileInfo(Request.Files["IncomeProofFile2"]);
                        // The second income proof is written only when getHttpPostedFileInfo
                        // returns entries. With none, its columns stay as the blank row had them.
                        if (afileInfo2.Count > 0)
                        {
                            dtReKYCModInc.ssReplace("IncomePrfFile2Content", CommonFunctions.setEmptyDefaultValue(afileInfo2["fileContentEncodingDefault"], string.Empty));
                            dtReKYCModInc.ssReplace("IncomePrfFile2Name", CommonFunctions.setEmptyDefaultValue(afileInfo2["fileName"], string.Empty));
                        }

                        dtReKYCModInc.ssReplace("IncomeRange", cmbIncomeRange.SelectedItem.Value);

                        dtReKYCModInc.ssUpdate();
                    }
                    else if (Convert.ToString(dr["modType"]).Contains("Bank"))
                        saveBank(requestId);
                    else if (Convert.ToString(dr["modType"]) == typeOptoutNomination)
                    {
                        ssDataFilter dfNom = new ssDataFilter();
                        dfNom.TableName = "REKYCMOD_NOMINEE";
                        dfNom.AddWhere("1=2");
                        ssDataTable dtReKYCModNom = dfNom.getDataTable(true);

                        dtReKYCModNom.ssAppendBlank();
                        dtReKYCModNom.ssReplace("requestId", requestId);
                        dtReKYCModNom.ssReplace("subcd", ssApp.oApp.SessionVars.Subcd);
                        dtReKYCModNom.ssReplace("ucc", ssApp.oApp.SessionVars.UserName);
                        // Opting out writes a single nominee row with operation "O" and no nominee
                        // details.
                        dtReKYCModNom.ssReplace("Operation", "O");

                        dtReKYCModNom.ssUpdate();
                    }
                    else if (Convert.ToString(dr["modType"]).Contains(typeRemoveNominee))
                    {
                        // The nominee number to remove is carried in the change row's
                        // ModificationValue. Each nominee row marked Remove with that number gives
                        // one delete row holding its number and name.
                        var dtNominees = (Session["dtNominees"] as DataTable);
                        // The spacing in "modStatus  =" is harmless, because DataTable.Select
                        // ignores extra whitespace in a filter expression.
                        var rows1 = dtNominees.Select("modStatus  = 'Remove' AND NomineeNo = '" + Convert.ToString(dr["ModificationValue"]) + "'");
                        foreach (DataRow row in rows1)
                        {
                            ssDataFilter dfNom = new ssDataFilter();
                            dfNom.TableName = "REKYCMOD_NOMINEE";
                            dfNom.AddWhere("1=2");
                            ssDataTable dtReKYCModNom = dfNom.getDataTable(true);

                            dtReKYCModNom.ssAppendBlank();
                            dtReKYCModNom.ssReplace("requestId", requestId);
                            dtReKYCModNom.ssReplace("subcd", ssApp.oApp.SessionVars.Subcd);
                            dtReKYCModNom.ssReplace("ucc", ssApp.oApp.SessionVars.UserName);
                            dtReKYCModNom.ssReplace("Operation", "D");
                            dtReKYCModNom.ssReplace("NomineeNo", row["NomineeNo"]);
                            dtReKYCModNom.ssReplace("Descr", row["Descr"]);

                            dtReKYCModNom.ssUpdate();
                        }
                    }
                    else if (Convert.ToString(dr["modType"]).Contains(typeAddNominee) ||
                        Convert.ToString(dr["modType"]).Contains(typeUpdateNominee))
                    {
                        var dtNominees = (Session["dtNominees"] as DataTable);
                        DataRow[] rows2 = null;
                        // Add and Update rows are taken from Session["dtNominees"] by status and
                        // by the number in ModificationValue. For example, "Update Nominee" with
                        // ModificationValue 2 picks the rows where modStatus is Update and
                        // NomineeNo is 2.
                        if (Convert.ToString(dr["modType"]).Contains(typeAddNominee))
                            rows2 = dtNominees.Select("modStatus  = 'Add' AND NomineeNo = '" + Convert.ToString(dr["ModificationValue"]) + "'");
                        else if (Convert.ToString(dr["modType"]).Contains(typeUpdateNominee))
                            rows2 = dtNominees.Select("modStatus  = 'Update' AND NomineeNo = '" + Convert.ToString(dr["ModificationValue"]) + "'");

                        foreach (DataRow row in rows2)
                        {
                            ssDataFilter dfNom = new ssDataFilter();
                            dfNom.TableName = "REKYCMOD_NOMINEE";
                            dfNom.AddWhere("1=2");
                            ssDataTable dtReKYCModNom = dfNom.getDataTable(true);

                            dtReKYCModNom.ssAppendBlank();
                            dtReKYCModNom.ssReplace("requestId", requestId);
                            dtReKYCModNom.ssReplace("subcd", ssApp.oApp.SessionVars.Subcd);
                            dtReKYCModNom.ssReplace("ucc", ssApp.oApp.SessionVars.UserName);
                            // An added nominee is saved with operation "A" and an empty NomineeNo.
                            // An updated one is saved with "M" and keeps its existing number.
                            dtReKYCModNom.ssReplace("Operation", Convert.ToString(row["modStatus"]) == statusAdd ? "A" : "M");
                            dtReKYCModNom.ssReplace("NomineeNo", Convert.ToString(row["modStatus"]) == statusAdd ? string.Empty : row["NomineeNo"]);
                            dtReKYCModNom.ssReplace("Descr", row["Descr"]);
                            dtReKYCModNom.ssReplace("Prefix", row["Prefix"]);
                            dtReKYCModNom.ssReplace("Relation", row["Relation"]);
                            dtReKYCModNom.ssReplace("Percent", row["Percent"]);

                            dtReKYCModNom.ssReplace("Add1", row["Add1"]);
                            dtReKYCModNom.ssReplace("Add2", row["Add2"]);
                            dtReKYCModNom.ssReplace("Add3", row["Add3"]);
                            dtReKYCModNom.ssReplace("City", row["City"]);
                            dtReKYCModNom.ssReplace("Pincode", row["Pincode"]);
                            dtReKYCModNom.ssReplace("State", row["State"]);
                            dtReKYCModNom.ssReplace("Country", row["Country"]);
                            dtReKYCModNom.ssReplace("Mobile", row["Mobile"]);
                            dtReKYCModNom.ssReplace("Phone", row["Phone"]);
                            dtReKYCModNom.ssReplace("Email", row["Email"]);

                            dtReKYCModNom.ssReplace("IdType", row["IdType"]);
                            dtReKYCModNom.ssReplace("IdNumber", row["IdNumber"]);
                            var dtNomDocFiles = (Session["dtNomDocFilesUpload"] as DataTable);
                            // Uploaded ID files are matched to the nominee by NomineeNo, and only
                            // the first match is stored because of the break.
                            DataRow[] rows4 = dtNomDocFiles.Select("NomineeNo = '" + Convert.ToString(row["NomineeNo"]) + "'");
                            foreach (DataRow drNomDocFiles in rows4)
                            {
                                dtReKYCModNom.ssReplace("IDFileContent", drNomDocFiles["fileContent"]);
                                dtReKYCModNom.ssReplace("IDFileName", drNomDocFiles["fileName"]);
                                break;
                            }

                            dtReKYCModNom.ssReplace("DOB", row["DOB"]);
                            dtReKYCModNom.ssReplace("IsMinor", row["IsMinor"]);

                            // Guardian details and the guardian ID file are copied only for a
                            // minor. IsMinor must convert to a boolean, or Convert.ToBoolean
                            // throws.
                            if (Convert.ToBoolean(row["IsMinor"]))
                            {
                                
                                dtReKYCModNom.ssReplace("GdPrefix", row["GdPrefix"]);
                                dtReKYCModNom.ssReplace("GdDescr", row["GdDescr"]);
                                dtReKYCModNom.ssReplace("GdRelation", row["GdRelation"]);

                                dtReKYCModNom.ssReplace("GdAdd1", row["GdAdd1"]);
                                dtReKYCModNom.ssReplace("GdAdd2", row["GdAdd2"]);
                                dtReKYCModNom.ssReplace("GdAdd3", row["GdAdd3"]);
                                dtReKYCModNom.ssReplace("GdCity", row["GdCity"]);
                                dtReKYCModNom.ssReplace("GdPincode", row["GdPincode"]);
                                dtReKYCModNom.ssReplace("GdState", row["GdState"]);
                                dtReKYCModNom.ssReplace("GdCountry", row["GdCountry"]);
                                dtReKYCModNom.ssReplace("GdMobile", row["GdMobile"]);
                                dtReKYCModNom.ssReplace("GdPhone", row["GdPhone"]);
                                dtReKYCModNom.ssReplace("GdEmail", row["GdEmail"]);

                                dtReKYCModNom.ssReplace("GdIdType", row["GdIdType"]);
                                dtReKYCModNom.ssReplace("GdIdNumber", row["GdIdNumber"]);
                                var dtNomGuardianDocFiles = (Session["dtNomGuardianDocFilesUpload"] as DataTable);
                                // As for the nominee's own ID, only the first guardian file with
                                // the same NomineeNo is stored.
                                DataRow[] rows3 = dtNomGuardianDocFiles.Select("NomineeNo = '" + Convert.ToString(row["NomineeNo"]) + "'");
                                foreach (DataRow drNomGuardianDocFiles in rows3)
                                {
                                    dtReKYCModNom.ssReplace("GdIdFileContent", drNomGuardianDocFiles["fileContent"]);
                                    dtReKYCModNom.ssReplace("GdIdFileName", drNomGuardianDocFiles["fileName"]);
                                    break;
                                }
                            }

                            dtReKYCModNom.ssUpdate();
                        }
                    }
                    else if (Convert.ToString(dr["modType"]) == typeAddAuthorizedRepresentative)
                    {
                        ssDataFilter dfAuthRep = new ssDataFilter();
                        dfAuthRep.TableName = "REKYCMOD_AUTHREP";
                        dfAuthRep.AddWhere("1=2");
                        ssDataTable dtReKYCModAuthRep = dfAuthRep.getDataTable(true);

                        dtReKYCModAuthRep.ssAppendBlank();
                        dtReKYCModAuthRep.ssReplace("requestId", requestId);
                        dtReKYCModAuthRep.ssReplace("subcd", ssApp.oApp.SessionVars.Subcd);
                        dtReKYCModAuthRep.ssReplace("ucc", ssApp.oApp.SessionVars.UserName);
                        // Representative details are read straight from the page inputs. The four
                        // uploads below each go through getHttpPostedFileInfo with string.Empty as
                        // the default.
                        dtReKYCModAuthRep.ssReplace("NAME", authorizedRepresentativeName.Value);
                        dtReKYCModAuthRep.ssReplace("KYCNO", authorizedRepresentativeKYCNo.Value);
                        dtReKYCModAuthRep.ssReplace("Relation", authorizedRepresentativeRelation.Value);
                        dtReKYCModAuthRep.ssReplace("FatherSpouseName", authorizedRepresentativeFatherSpouseName.Value);
                        dtReKYCModAuthRep.ssReplace("MotherName", authorizedRepresentativeMotherName.Value);
                        dtReKYCModAuthRep.ssReplace("DOB", authorizedRepresentativeDOB.Value);
                        dtReKYCModAuthRep.ssReplace("Gender", cmbAuthorizedRepresentativeGender.SelectedItem.Value);
                        dtReKYCModAuthRep.ssReplace("Nationality", authorizedRepresentativeNationality.Value);
                        dtReKYCModAuthRep.ssReplace("Address", authorizedRepresentativeAddress.Value);
                        dtReKYCModAuthRep.ssReplace("PAN", authorizedRepresentativePanCard.Value);
                        dtReKYCModAuthRep.ssReplace("AADHAAR", authorizedRepresentativeAadhaar.Value);
                        dtReKYCModAuthRep.ssReplace("Mobile", authorizedRepresentativeMobile.Value);
                        dtReKYCModAuthRep.ssReplace("Email", authorizedRepresentativeEmail.Value);

                        NameValueCollection photoFileInfo = CommonFunctions.getHttpPostedFileInfo(Request.Files["authorizedRepresentativePassportSizePhotoFile"]);
                        dtReKYCModAuthRep.ssReplace("PhotoFileContent", CommonFunctions.setEmptyDefaultValue(photoFileInfo["fileContentEncodingDefault"], string.Empty));
                        dtReKYCModAuthRep.ssReplace("PhotoFileName", CommonFunctions.setEmptyDefaultValue(photoFileInfo["fileName"], string.Empty));

                        NameValueCollection signatureFileInfo = CommonFunctions.getHttpPostedFileInfo(Request.Files["authorizedRepresentativeSignatureImageFile"]);
                        dtReKYCModAuthRep.ssReplace("SignatureFileContent", CommonFunctions.setEmptyDefaultValue(signatureFileInfo["fileContentEncodingDefault"], string.Empty));
                        dtReKYCModAuthRep.ssReplace("SignatureFileName", CommonFunctions.setEmptyDefaultValue(signatureFileInfo["fileName"], string.Empty));

                        NameValueCollection panFileInfo = CommonFunctions.getHttpPostedFileInfo(Request.Files["authorizedRepresentativePANFile"]);
                        dtReKYCModAuthRep.ssReplace("PANFileContent", CommonFunctions.setEmptyDefaultValue(panFileInfo["fileContentEncodingDefault"], string.Empty));
                        dtReKYCModAuthRep.ssReplace("PANFileName", CommonFunctions.setEmptyDefaultValue(panFileInfo["fileName"], string.Empty));

                        NameValueCollection aadhaarFileInfo = CommonFunctions.getHttpPostedFileInfo(Request.Files["authorizedRepresentativeAadhaarFile"]);
                        dtReKYCModAuthRep.ssReplace("AadhaarFileContent", CommonFunctions.setEmptyDefaultValue(aadhaarFileInfo["fileContentEncodingDefault"], string.Empty));
                        dtReKYCModAuthRep.ssReplace("AadhaarFileName", CommonFunctions.setEmptyDefaultValue(aadhaarFileInfo["fileName"], string.Empty));

                        dtReKYCModAuthRep.ssUpdate();
                    }
                    else if (Convert.ToString(dr["modType"]).Contains(" DP"))
                        saveDP(requestId);
                    else if (Convert.ToString(dr["modType"]).Contains(typeDDPI))
                    {
                        saveDDPI(requestId); 
                    }
                    else if (Convert.ToString(dr["modType"]).Contains(Segment))
                    {
                        // Unlike the other helpers, saveSegment also receives the change row
                        // itself.
                        saveSegment(requestId, dr);
                    }
                }
                // All change rows are saved before any PDF work starts. The base folder and the
                // rendering route are read from the KYC section of shrdbms_web.ini.
                INIFile ini = new INIFile("shrdbms_web.ini");
                string folder = ini.Read("KYC", "BASE_FOLDER");
                string pdfFile = string.Empty;
                // Only the exact value "Y" selects the HTML template route. Any other value,
                // including "y" or a blank, uses the Word template.
                bool htmlToPDF = (ini.Read("KYC", "HTMLtoPDF") == "Y");
                if (htmlToPDF)
                {
                    string sourceFile = replaceVariablesInHtmlTemplate(folder, requestId, dtAccountModification);
                    pdfFile = CommonFunctions.generateRekycHTMLtoPDF(folder, sourceFile, reqTypeREKYCMOD);
                }
                else
                {
                    pdfFile = WordDocToPDF(ini, requestId, dtAccountModification);
                }
                // Uploaded proof files are merged into the generated PDF. A failure leaves the
                // saved rows in place and shows an error instead of moving on.
                try
                {
                    insertFilesintoPDF(folder, requestId, pdfFile);
                }
                catch(Exception ex)
                {
                    // A failure whose message contains "PDF document is protected" gets a fixed
                    // message about password-protected uploads. Any other failure shows its own
                    // message. Both return before the session hand-off below.
                    if (ex.Message.Contains("PDF document is protected"))
                    {
                        hdnErrorMsgModalOpen.Value = "Error in PDF file" + "####" + "PDF document is password protected with an encryption that we not accepted! Please do not upload password protected pdf file.";
                        return;
                    }
                    else
                    {
                        hdnErrorMsgModalOpen.Value = "Error in PDF file" + "####" + ex.Message;
                        return;
                    }
                }

                // The session is prepared only after a successful merge: pending data is cleared,
                // then requestId, the PDF path and coordinatesPath are stored for the next step.
                clearSessionsData();
                Session["requestId"] = requestId;
                Session["Pdfpath"] = pdfFile;
                Session["coordinatesPath"] = coordinatesPath;
            }
            
        }

        /// <summary>
        /// Fills the Word modification template and converts it to PDF, returning the PDF path. The
        /// template is copied to a temp file with a unique name, and the LibreOffice or Office
        /// Interop route converts that copy. The temp copy is deleted afterwards.
        /// </summary>
        private string WordDocToPDF(INIFile inif, string requestId, DataTable dtAccountModification)
        {
            string pdfFile = String.Empty;
            string folder = inif.Read("KYC", "BASE_FOLDER");

            string templateFolder = CommonFunctions.getFolder(folder + "\\ReKYC\\Modification\\Templates\\");
            // LibreOffice is used unless the setting is "no" in any letter case. For example, "NO"
            // turns it off, while "N" or a blank keeps it on.
            bool isLibreOfficeWordtoPDF = inif.Read("KYC", "LibreOfficeWordtoPDF").ToLower() != "No".ToLower();
            // The conversion route is passed along, so the template file returned can differ by
            // route.
            string orgFile = eKYCfunctions.getEkycSetupFile("REKYC_MODIFICATION_KIT_TEMPLATE", isLibreOfficeWordtoPDF, "");
            string tempSrcFolder = CommonFunctions.getFolder(folder + "\\ReKYC\\Modification\\temp\\");
            // The temp name joins requestId, a timestamp down to ten-thousandths of a second and
            // the template file name. For example, request 57 becomes temp_57_202401011230451234_
            // followed by the template's file name, so concurrent requests do not collide.
            string tempSrcFile = "temp_" + requestId + "_" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + "_" + Path.GetFileName(orgFile);
            string srcFile = tempSrcFolder + "\\" + tempSrcFile;
            // The copy overwrites any file of the same name. The source is deleted only after the
            // copy has succeeded, so the temp file is then the only one left.
            File.Copy(orgFile, srcFile, true);
            File.Delete(orgFile);

            if (isLibreOfficeWordtoPDF)
                pdfFile = DocToPDFUsingLibreOffice(inif, requestId, dtAccountModification, srcFile);
            else
                pdfFile = DocToPDFUsingMicrosoftOfficeInterop(inif, requestId, dtAccountModification, srcFile);

            // The temp source is removed once the conversion helper has returned.
            CommonFunctions.deleteFile(srcFile);
            return pdfFile;
        }
    }
}
