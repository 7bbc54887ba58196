/*
 * Saves a client's queued account-modification requests and builds the kit PDF for them, as part
 * of the accountModification page class. saveRequestsAndGeneratePDF takes the modification list
 * from session and writes one header row to REKYCMOD_REQUESTS. It reads that row's requestId back
 * and writes one child row per modification into that type's own table, taking values from form
 * controls, uploaded files and other session tables. It then builds the PDF from an HTML template
 * or, through WordDocToPDF, from a Word template, and inserts files into it. Only if that succeeds
 * are the session data cleared and the requestId, PDF path and coordinates path left in session
 * for the next step.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using ssApp;
using garvaNor;
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Web;

namespace Connect_DotNet.ReKYC
{
    public partial class accountModification : commonPageClass
    {
        #region Onetime execution of code
        /// <summary>
        /// Save the requests uploaded by clients in sessions to SharePro and generates rekyc kit in pdf form
        /// </summary>
        private void saveRequestsAndGeneratePDF()
        {
            // The pending modifications exist only in session. When they are missing, nothing is
            // saved and the browser is sent back to the same URL, which reloads the page with a
            // fresh GET.
            if (Session["dtAccountModification"] == null)
            {
                // The page is redirected to the same absolute URL.
                Response.Redirect(HttpContext.Current.Request.Url.AbsoluteUri);
            }
            else
            {
                // The as-cast gives null for a value of another type. Only the null check above
                // guards the row access below.
                DataTable dtAccountModification = Session["dtAccountModification"] as DataTable;
                // The session copy is cleared before any row is written. A second run of this
                // method in the same session then finds null and redirects instead of inserting
                // the same requests again.
                Session["dtAccountModification"] = null;
                hdnBtnSubmitModificationRequestsClicked.Value = string.Empty;    // to avoid duplication of requests

                // The request list is empty, so the method stops with no rows written. The session
                // list has already been cleared by this point.
                if (dtAccountModification.Rows.Count == 0)
                {
                    return;
                }

                // This stays empty until the header row has been saved and read back below. Every
                // child table row is keyed by it.
                string requestId = string.Empty;
                // One timestamp string is taken once and used twice: as the header row's date and
                // as part of the lookup that reads the new requestId back. Both uses must see the
                // same value.
                string currenDateTimeString = ssFunctions.GetServerDateTime();

                // The always-false condition 1=2 makes the fetch match no stored rows. The table
                // only gives the column layout, and the blank row appended next becomes the new
                // record. Every child table below uses the same pattern.
                ssDataFilter ssDataFilterRequests = new ssDataFilter();
                // This is the header table. All child rows written below point back to it through
                // requestId.
                ssDataFilterRequests.TableName = "REKYCMOD_REQUESTS";
                ssDataFilterRequests.AddWhere("1=2");
                // The fetch returns no rows, so the row added next is the only one this table
                // holds.
                ssDataTable ssDataTableRequests = ssDataFilterRequests.getDataTable();
                // The new header row is built here and saved once at ssUpdate below. Every
                // ssReplace in between fills a column of this single row.
                ssDataTableRequests.ssAppendBlank();
                ssDataTableRequests.ssReplace("date", currenDateTimeString);
                // subcd and the session user name form the owner of the request. Every child row
                // below repeats the same pair.
                ssDataTableRequests.ssReplace("subcd", ssApp.oApp.SessionVars.Subcd);
                // The session user name is stored in the ucc column.
                ssDataTableRequests.ssReplace("ucc", ssApp.oApp.SessionVars.UserName);
                // A new request starts with status 0.
                ssDataTableRequests.ssReplace("status", 0);
                // A non-empty DigiLocker hidden field marks that the documents came from
                // DigiLocker. The same test later switches the KRA and proof files from uploads to
                // session file paths.
                if (!string.IsNullOrEmpty(hdnDigiLockerOpenTab.Value))
                {
                    // Only the DigiLocker case sets this column. Otherwise it keeps whatever the
                    // blank row holds.
                    ssDataTableRequests.ssReplace("fetchDataFrom", "DigiLocker");
                }
                // The latitude, longitude and timestamp hidden fields are stored as raw strings,
                // with no parsing or range check here.
                ssDataTableRequests.ssReplace("Latitude", hdnLatitude.Value);
                // The longitude hidden field is copied as posted.
                ssDataTableRequests.ssReplace("Longitude", hdnLongitude.Value);
                // The timestamp hidden field is copied as posted.
                ssDataTableRequests.ssReplace("Timestamp", hdnTimestamp.Value);

                // execute SQL and save accountModification requests after that insert files into pdf
                bool isKRA = false;
                // The filter matches mobile, email, address and DOB changes. If any of those is
                // present, the request is flagged as KRA and a KRA row is written.
                DataRow[] rowsMob = dtAccountModification.Select("modType = '" + typeUpdateMobile + "' OR modType = '" + typeUpdateEmail + "' OR modType = '" + typeUpdateAddress + "' OR modType = '" + typeUpdateDOB + "'");
                // The loop only tests whether the array has any element. It sets the flag on the
                // first match and stops. For example, an email change plus an income change gives
                // one match, so isKRA is true.
                foreach (DataRow r in rowsMob)
                {
                    // One matching row is enough to mark the whole request.
                    isKRA = true;
                    // Further matches cannot change the result, so the loop stops.
                    break;
                }

                // The flag is written before the header row is saved, so it is stored with the
                // same insert.
                ssDataTableRequests.ssReplace("isKRA", isKRA);
                // This saves the header row. The database assigns the requestId that the next
                // statement reads back.
                ssDataTableRequests.ssUpdate();

                // The new requestId is found by subcd plus the exact date string written above.
                // Two requests saved by the same subcd with the same timestamp string would match
                // the same lookup.
                requestId = ssApp.oApp.SessionVars.oDbEngine.GetSingleField(ssFunctions.GetDbTableName("REKYCMOD_REQUESTS"), "requestId", "subcd = '" + ssApp.oApp.SessionVars.Subcd + "' AND  date = '" + currenDateTimeString + "'");

                // One KRA row per request is kept, written only when a mobile, email, address or
                // DOB change is present.
                if (isKRA)
                {
                    // This filter is keyed on requestId, not on 1=2, so any row that already
                    // exists for this request is loaded and updated rather than duplicated.
                    ssDataFilter ssDataFilterKRA = new ssDataFilter();
                    // The KRA rows live in their own table.
                    ssDataFilterKRA.TableName = "REKYCMOD_KRA";
                    // The filter selects only this request's KRA row.
                    ssDataFilterKRA.AddWhere("requestId='" + requestId + "'");
                    // This loads the existing KRA row, if there is one.
                    ssDataTable ssDataTableKRA = ssDataFilterKRA.getDataTable();
                    // A new row is appended, and its requestId set, only when no row exists yet.
                    // Otherwise the loaded row is overwritten.
                    if (ssDataTableKRA.Rows.Count < 1)
                    {
                        // The blank row receives the requestId on the next line.
                        ssDataTableKRA.ssAppendBlank();
                        // The new row is tied to the header request.
                        ssDataTableKRA.ssReplace("requestId", requestId);
                    }
                    // The owner fields are written in both the new-row and existing-row cases.
                    ssDataTableKRA.ssReplace("subcd", ssApp.oApp.SessionVars.Subcd);
                    // The user name goes to the ucc column.
                    ssDataTableKRA.ssReplace("ucc", ssApp.oApp.SessionVars.UserName);

                    // In the DigiLocker case, the Aadhaar, e-Aadhaar and photo files are read from
                    // the paths kept in session. Without that tab, the file columns are left
                    // untouched.
                    if (!string.IsNullOrEmpty(hdnDigiLockerOpenTab.Value))
                    {
                        // The file bytes are turned into a string with the system default encoding
                        // and stored as text. The path comes from session as given.
                        string aadhaarFileContent = Encoding.Default.GetString(File.ReadAllBytes(Convert.ToString(Session["aadhaarFilePath"])));
                        // Only the file name, without its folder, is stored.
                        string aadhaarFileName = Path.GetFileName(Convert.ToString(Session["aadhaarFilePath"]));

                        // The e-Aadhaar file is read with no emptiness check on its session path,
                        // unlike the PAN files below.
                        string eAadhaarFileContent = Encoding.Default.GetString(File.ReadAllBytes(Convert.ToString(Session["eAadhaarFilePath"])));
                        // Only the file name part of the session path is kept.
                        string eAadhaarFileName = Path.GetFileName(Convert.ToString(Session["eAadhaarFilePath"]));

                        // The photo path is also read with no emptiness check.
                        string eAadhaarPhotoFileContent = Encoding.Default.GetString(File.ReadAllBytes(Convert.ToString(Session["photoFilePath"])));
                        // The file name is taken from the session photo path.
                        string eAadhaarPhotoFileName = Path.GetFileName(Convert.ToString(Session["photoFilePath"]));

                        // PAN is optional. When no path is in session, both PAN columns are still
                        // written, as empty strings.
                        string panFileContent = "";
                        // The file name defaults to empty in the same way.
                        string panFileName = "";
                        // A null or empty session value skips the read, and both columns stay
                        // empty.
                        if (!string.IsNullOrEmpty(Convert.ToString(Session["panFilePath"])))
                        {
                            // The content is decoded with the same default encoding as the other
                            // files.
                            panFileContent = Encoding.Default.GetString(File.ReadAllBytes(Convert.ToString(Session["panFilePath"])));
                            // Only the file name is stored.
                            panFileName = Path.GetFileName(Convert.ToString(Session["panFilePath"]));
                        }
                        // This is written in both cases, so any earlier PAN content on an existing
                        // row is replaced, possibly by an empty string.
                        ssDataTableKRA.ssReplace("PANFileContent", panFileContent);
                        // The PAN file name is written in both cases.
                        ssDataTableKRA.ssReplace("PANFileName", panFileName);

                        // The ePAN columns differ from PAN: they are only written when a path
                        // exists. Otherwise, a value already stored on an existing row stays.
                        if (!string.IsNullOrEmpty(Convert.ToString(Session["ePanFilePath"])))
                        {
                            // The content is read only when the path is present.
                            string ePanFileContent = Encoding.Default.GetString(File.ReadAllBytes(Convert.ToString(Session["ePanFilePath"])));
                            // The file name is taken from the ePAN session path.
                            string ePanFileName = Path.GetFileName(Convert.ToString(Session["ePanFilePath"]));
                            // The ePAN content column is set.
                            ssDataTableKRA.ssReplace("ePanFileContent", ePanFileContent);
                            // The ePAN name column is set.
                            ssDataTableKRA.ssReplace("ePanFileName", ePanFileName);
                        }

                        // The Aadhaar content column is set.
                        ssDataTableKRA.ssReplace("AadhaarFileContent", aadhaarFileContent);
                        // The Aadhaar file name column is set.
                        ssDataTableKRA.ssReplace("AadhaarFileName", aadhaarFileName);

                        // The e-Aadhaar content column is set.
                        ssDataTableKRA.ssReplace("eAadhaarFileContent", eAadhaarFileContent);
                        // The e-Aadhaar file name column is set.
                        ssDataTableKRA.ssReplace("eAadhaarFileName", eAadhaarFileName);

                        // The photo content column is set.
                        ssDataTableKRA.ssReplace("eAadhaarPhotoFileContent", eAadhaarPhotoFileContent);
                        // The photo file name column is set.
                        ssDataTableKRA.ssReplace("eAadhaarPhotoFileName", eAadhaarPhotoFileName);
                    }
                    // This saves the KRA row, inserted or updated, before any per-type rows are
                    // written.
                    ssDataTableKRA.ssUpdate();
                }

                // Each modification row is dispatched by its modType. Exact matches are tested
                // first, then substring checks for Bank, nominee, " DP", DDPI and segment types. A
                // modType handled by an earlier branch never reaches a later one, so changing the
                // branch order can change which table a request lands in.
                foreach (DataRow r in dtAccountModification.Rows)
                {
                    // A mobile change stores the new number that was kept in session.
                    if (Convert.ToString(r["modType"]) == typeUpdateMobile)
                    {
                        // A new row is inserted using the 1=2 pattern.
                        ssDataFilter ssDataFilterMobile = new ssDataFilter();
                        // Mobile changes go to their own table.
                        ssDataFilterMobile.TableName = "REKYCMOD_MOBILE";
                        ssDataFilterMobile.AddWhere("1=2");
                        // The fetch returns an empty table shaped like the mobile table.
                        ssDataTable ssDataTableMobile = ssDataFilterMobile.getDataTable();
                        // One blank row is added for the insert.
                        ssDataTableMobile.ssAppendBlank();
                        // The row is linked to the header by requestId.
                        ssDataTableMobile.ssReplace("requestId", requestId);
                        // The subcd is copied from the session.
                        ssDataTableMobile.ssReplace("subcd", ssApp.oApp.SessionVars.Subcd);
                        // The user name goes to the ucc column.
                        ssDataTableMobile.ssReplace("ucc", ssApp.oApp.SessionVars.UserName);
                        // The new number is read from session, not from a form control.
                        // Convert.ToString gives an empty string if the value is missing.
                        ssDataTableMobile.ssReplace("newMobile", Convert.ToString(Session["newMobile"]));
                        // This saves the mobile row.
                        ssDataTableMobile.ssUpdate();
                    }
                    else if (Convert.ToString(r["modType"]) == typeUpdateEmail)
                    {
                        // The email change follows the same insert pattern as mobile, using the
                        // session value.
                        ssDataFilter ssDataFilterEmail = new ssDataFilter();
                        // Email changes go to their own table.
                        ssDataFilterEmail.TableName = "REKYCMOD_EMAIL";
                        ssDataFilterEmail.AddWhere("1=2");
                        // The empty table gives the layout for the new row.
                        ssDataTable ssDataTableEmail = ssDataFilterEmail.getDataTable();
                        // One blank row is added for the insert.
                        ssDataTableEmail.ssAppendBlank();
                        // The row is linked to the header by requestId.
                        ssDataTableEmail.ssReplace("requestId", requestId);
                        // The subcd is copied from the session.
                        ssDataTableEmail.ssReplace("subcd", ssApp.oApp.SessionVars.Subcd);
                        // The user name goes to the ucc column.
                        ssDataTableEmail.ssReplace("ucc", ssApp.oApp.SessionVars.UserName);
                        // The new email comes from session and becomes an empty string if missing.
                        ssDataTableEmail.ssReplace("newEmail", Convert.ToString(Session["newEmail"]));
                        // This saves the email row.
                        ssDataTableEmail.ssUpdate();
                    }
                    else if (Convert.ToString(r["modType"]) == typeUpdateAddress)
                    {
                        // The address change stores both the permanent and the correspondence
                        // address in one row.
                        ssDataFilter ssDataFilterAddress = new ssDataFilter();
                        // Address changes go to their own table.
                        ssDataFilterAddress.TableName = "REKYCMOD_ADDRESS";
                        ssDataFilterAddress.AddWhere("1=2");
                        // The empty table gives the layout for the new row.
                        ssDataTable ssDataTableAddress = ssDataFilterAddress.getDataTable();
                        // One blank row is added for the insert.
                        ssDataTableAddress.ssAppendBlank();
                        // The row is linked to the header by requestId.
                        ssDataTableAddress.ssReplace("requestId", requestId);
                        // The subcd is copied from the session.
                        ssDataTableAddress.ssReplace("subcd", ssApp.oApp.SessionVars.Subcd);
                        // The user name goes to the ucc column.
                        ssDataTableAddress.ssReplace("ucc", ssApp.oApp.SessionVars.UserName);

                        //original address
                        ssDataTableAddress.ssReplace("AddPrf", cmbAddressProof.SelectedItem.Value);
                        // These variables hold the permanent address proof file. They are reused
                        // below when the correspondence address is the same as the permanent one.
                        string aadhaarFileContent = "";
                        // The proof file name starts empty.
                        string aadhaarFileName = "";
                        // DigiLocker requests use the session Aadhaar file as address proof.
                        // Otherwise the file posted in the AddressProofFile field is used.
                        if (!string.IsNullOrEmpty(hdnDigiLockerOpenTab.Value))
                        {
                            // The Aadhaar path is read from session once.
                            string aadhaarFilePath = Convert.ToString(Session["aadhaarFilePath"]);
                            // The file is read and decoded with the default encoding, as for the
                            // KRA row.
                            aadhaarFileContent = Encoding.Default.GetString(File.ReadAllBytes(aadhaarFilePath));
                            // Only the file name is kept.
                            aadhaarFileName = Path.GetFileName(aadhaarFilePath);
                        }
                        else
                        {
                            // The posted file is read into a name-value collection with keys
                            // fileContentEncodingDefault and fileName.
                            System.Collections.Specialized.NameValueCollection myHttpPostedFileInfo = getHttpPostedFileInfo("AddressProofFile");
                            // string.Empty is passed as the fallback for a missing or empty
                            // content value.
                            aadhaarFileContent = setEmptyDefaultValue(myHttpPostedFileInfo["fileContentEncodingDefault"], string.Empty);
                            // The file name gets the same empty fallback.
                            aadhaarFileName = setEmptyDefaultValue(myHttpPostedFileInfo["fileName"], string.Empty);
                        }
                        // The proof content is stored from whichever source was chosen.
                        ssDataTableAddress.ssReplace("AddPrfFileContent", aadhaarFileContent);
                        // The proof file name is stored with it.
                        ssDataTableAddress.ssReplace("AddPrfFileName", aadhaarFileName);

                        // The permanent address lines come straight from the form text fields.
                        ssDataTableAddress.ssReplace("ADD1", txtAddress1.Value);
                        ssDataTableAddress.ssReplace("ADD2", txtAddress2.Value);
                        ssDataTableAddress.ssReplace("ADD3", txtAddress3.Value);
                        // The city is taken from the form.
                        ssDataTableAddress.ssReplace("CITY", txtAddressCity.Value);
                        // The PIN is stored as entered, with no format check here.
                        ssDataTableAddress.ssReplace("PIN", txtAddressPincode.Value);
                        // The state and country store the selected item values of the drop-downs.
                        ssDataTableAddress.ssReplace("STATE", cmbAddressState.SelectedItem.Value);
                        // The country is the selected drop-down value.
                        ssDataTableAddress.ssReplace("COUNTRY", cmbAddressCountry.SelectedItem.Value);

                        //corresponding address
                        if (!chkCorrAddrSameAsPerm.Checked)
                        {
                            // The correspondence proof type is the selected drop-down value.
                            ssDataTableAddress.ssReplace("COR_AddPrf", cmbCorrAddressProof.SelectedItem.Value);
                            // This branch always uses the posted corrAddressProofFile, even for
                            // DigiLocker requests.
                            System.Collections.Specialized.NameValueCollection myHttpPostedFileInfo = getHttpPostedFileInfo("corrAddressProofFile");
                            // The proof content falls back to an empty string.
                            ssDataTableAddress.ssReplace("COR_AddPrfFileContent", setEmptyDefaultValue(myHttpPostedFileInfo["fileContentEncodingDefault"], string.Empty));
                            // The proof file name falls back the same way.
                            ssDataTableAddress.ssReplace("COR_AddPrfFileName", setEmptyDefaultValue(myHttpPostedFileInfo["fileName"], string.Empty));
                            // The correspondence address lines come from their own fields.
                            ssDataTableAddress.ssReplace("COR_ADD1", txtCorrAddress1.Value);
                            ssDataTableAddress.ssReplace("COR_ADD2", txtCorrAddress2.Value);
                            ssDataTableAddress.ssReplace("COR_ADD3", txtCorrAddress3.Value);
                            // The city is taken from the form.
                            ssDataTableAddress.ssReplace("COR_CITY", txtCorrAddressCity.Value);
                            // The PIN is taken from the form.
                            ssDataTableAddress.ssReplace("COR_PIN", txtCorrAddressPincode.Value);
                            // The state is the selected drop-down value.
                            ssDataTableAddress.ssReplace("COR_STATE", cmbCorrAddressState.SelectedItem.Value);
                            // The country is the selected drop-down value.
                            ssDataTableAddress.ssReplace("COR_COUNTRY", cmbCorrAddressCountry.SelectedItem.Value);
                        }
                        else
                        {
                            // Same as permanent: every correspondence column, including the proof
                            // file read above, is copied from the permanent values.
                            ssDataTableAddress.ssReplace("COR_AddPrf", cmbAddressProof.SelectedItem.Value);
                            // The proof content chosen above is reused.
                            ssDataTableAddress.ssReplace("COR_AddPrfFileContent", aadhaarFileContent);
                            // The proof file name chosen above is reused.
                            ssDataTableAddress.ssReplace("COR_AddPrfFileName",aadhaarFileName);
                            // Each correspondence line mirrors the permanent one.
                            ssDataTableAddress.ssReplace("COR_ADD1", txtAddress1.Value);
                            ssDataTableAddress.ssReplace("COR_ADD2", txtAddress2.Value);
                            ssDataTableAddress.ssReplace("COR_ADD3", txtAddress3.Value);
                            // The city is copied from the permanent address.
                            ssDataTableAddress.ssReplace("COR_CITY", txtAddressCity.Value);
                            // The PIN is copied from the permanent address.
                            ssDataTableAddress.ssReplace("COR_PIN", txtAddressPincode.Value);
                            // The state is copied from the permanent address.
                            ssDataTableAddress.ssReplace("COR_STATE", cmbAddressState.SelectedItem.Value);
                            // The country is copied from the permanent address.
                            ssDataTableAddress.ssReplace("COR_COUNTRY", cmbAddressCountry.SelectedItem.Value);
                        }

                        // This saves the address row with both addresses filled.
                        ssDataTableAddress.ssUpdate();
                    }
                    else if (Convert.ToString(r["modType"]) == typeUpdateDOB)
                    {
                        // The date of birth change chooses its proof file the same way as the
                        // address: the session Aadhaar file for DigiLocker, otherwise the
                        // DOBProofFile upload.
                        ssDataFilter ssDataFilterDOB = new ssDataFilter();
                        // DOB changes go to their own table.
                        ssDataFilterDOB.TableName = "REKYCMOD_DOB";
                        ssDataFilterDOB.AddWhere("1=2");
                        // The empty table gives the layout for the new row.
                        ssDataTable ssDataTableDOB = ssDataFilterDOB.getDataTable();
                        // One blank row is added for the insert.
                        ssDataTableDOB.ssAppendBlank();
                        // The row is linked to the header by requestId.
                        ssDataTableDOB.ssReplace("requestId", requestId);
                        // The subcd is copied from the session.
                        ssDataTableDOB.ssReplace("subcd", ssApp.oApp.SessionVars.Subcd);
                        // The user name goes to the ucc column.
                        ssDataTableDOB.ssReplace("ucc", ssApp.oApp.SessionVars.UserName);
                        // The proof type is the selected drop-down value.
                        ssDataTableDOB.ssReplace("DOBPrf", cmbDateofBirthProof.SelectedItem.Value);
                        // The variable names say Aadhaar, but they hold whichever DOB proof file
                        // is chosen below.
                        string aadhaarFileContent = "";
                        // The file name starts empty.
                        string aadhaarFileName = "";
                        // The same DigiLocker test as for the address picks the source.
                        if (!string.IsNullOrEmpty(hdnDigiLockerOpenTab.Value))
                        {
                            // The Aadhaar path is read from session.
                            string aadhaarFilePath = Convert.ToString(Session["aadhaarFilePath"]);
                            // The file is decoded with the default encoding.
                            aadhaarFileContent = Encoding.Default.GetString(File.ReadAllBytes(aadhaarFilePath));
                            // Only the file name is kept.
                            aadhaarFileName = Path.GetFileName(aadhaarFilePath);
                        }
                        else
                        {
                            // Without DigiLocker, the posted DOB proof upload is used.
                            System.Collections.Specialized.NameValueCollection myHttpPostedFileInfo = getHttpPostedFileInfo("DOBProofFile");
                            // The content falls back to an empty string.
                            aadhaarFileContent = setEmptyDefaultValue(myHttpPostedFileInfo["fileContentEncodingDefault"], string.Empty);
                            // The file name falls back to an empty string.
                            aadhaarFileName = setEmptyDefaultValue(myHttpPostedFileInfo["fileName"], string.Empty);
                        }
                        // The chosen proof content is stored.
                        ssDataTableDOB.ssReplace("DOBPrfFileContent", aadhaarFileContent);
                        // The chosen proof file name is stored.
                        ssDataTableDOB.ssReplace("DOBPrfFileName", aadhaarFileName);
                        // The date is stored as the control's raw value, with no parsing here.
                        ssDataTableDOB.ssReplace("DOB", dtDateofBirth.Value);
                        // This saves the DOB row.
                        ssDataTableDOB.ssUpdate();
                    }
                    else if (Convert.ToString(r["modType"]) == typeUpdateIncomeRange)
                    {
                        // An income change takes one required proof upload, an optional second
                        // upload, and the selected income range.
                        ssDataFilter ssDataFilterIncome = new ssDataFilter();
                        // Income changes go to their own table.
                        ssDataFilterIncome.TableName = "REKYCMOD_INCOME";
                        ssDataFilterIncome.AddWhere("1=2");
                        // The empty table gives the layout for the new row.
                        ssDataTable ssDataTableIncome = ssDataFilterIncome.getDataTable();
                        // One blank row is added for the insert.
                        ssDataTableIncome.ssAppendBlank();
                        // The row is linked to the header by requestId.
                        ssDataTableIncome.ssReplace("requestId", requestId);
                        // The subcd is copied from the session.
                        ssDataTableIncome.ssReplace("subcd", ssApp.oApp.SessionVars.Subcd);
                        // The user name goes to the ucc column.
                        ssDataTableIncome.ssReplace("ucc", ssApp.oApp.SessionVars.UserName);

                        // The proof type is the selected drop-down value.
                        ssDataTableIncome.ssReplace("IncomePrf", cmbIncomeProof.SelectedItem.Value);
                        // This always uses the posted IncomeProofFile, whether or not DigiLocker
                        // is open.
                        System.Collections.Specialized.NameValueCollection myHttpPostedFileInfo = getHttpPostedFileInfo("IncomeProofFile");
                        // The content falls back to an empty string.
                        ssDataTableIncome.ssReplace("IncomePrfFileContent", setEmptyDefaultValue(myHttpPostedFileInfo["fileContentEncodingDefault"], string.Empty));
                        // The file name falls back to an empty string.
                        ssDataTableIncome.ssReplace("IncomePrfFileName", setEmptyDefaultValue(myHttpPostedFileInfo["fileName"], string.Empty));

                        // A second income proof file may also have been posted.
                        System.Collections.Specialized.NameValueCollection myHttpPostedFileInfo2 = getHttpPostedFileInfo("IncomeProofFile2");
                        // The second file's columns are written only when the collection has
                        // entries. Otherwise they keep the blank row's values.
                        if (myHttpPostedFileInfo2.Count > 0)
                        {
                            // The second file's content is stored.
                            ssDataTableIncome.ssReplace("IncomePrfFile2Content", setEmptyDefaultValue(myHttpPostedFileInfo2["fileContentEncodingDefault"], string.Empty));
                            // The second file's name is stored.
                            ssDataTableIncome.ssReplace("IncomePrfFile2Name", setEmptyDefaultValue(myHttpPostedFileInfo2["fileName"], string.Empty));
                        }

                        // The income range stores the selected drop-down value.
                        ssDataTableIncome.ssReplace("IncomeRange", cmbIncomeRange.SelectedItem.Value);
                        // This saves the income row.
                        ssDataTableIncome.ssUpdate();
                    }
                    else if (Convert.ToString(r["modType"]).Contains("Bank"))
                    {
                        // Every modType containing "Bank" goes to saveBank with the requestId.
                        // That method does the bank persistence.
                        saveBank(requestId);
                    }
                    else if (Convert.ToString(r["modType"]) == typeOptoutNomination)
                    {
                        // Opting out of nomination writes one nominee row with Operation O and no
                        // nominee details.
                        ssDataFilter ssDataFilterNominee = new ssDataFilter();
                        // Nominee rows of every kind share this table. The Operation code tells
                        // them apart.
                        ssDataFilterNominee.TableName = "REKYCMOD_NOMINEE";
                        ssDataFilterNominee.AddWhere("1=2");
                        // The empty table gives the layout for the new row.
                        ssDataTable ssDataTableNominee = ssDataFilterNominee.getDataTable();
                        // One blank row is added for the insert.
                        ssDataTableNominee.ssAppendBlank();
                        // The row is linked to the header by requestId.
                        ssDataTableNominee.ssReplace("requestId", requestId);
                        // The subcd is copied from the session.
                        ssDataTableNominee.ssReplace("subcd", ssApp.oApp.SessionVars.Subcd);
                        // The user name goes to the ucc column.
                        ssDataTableNominee.ssReplace("ucc", ssApp.oApp.SessionVars.UserName);
                        // Operation is set to O.
                        ssDataTableNominee.ssReplace("Operation", "O");
                        // This saves the opt-out row.
                        ssDataTableNominee.ssUpdate();
                    }
                    else if (Convert.ToString(r["modType"]).Contains(typeRemoveNominee))
                    {
                        // The nominee details live in the session table dtNominees.
                        // ModificationValue on the request row holds the nominee number to act on.
                        DataTable dtNominees = Session["dtNominees"] as DataTable;
                        // This picks the session nominees marked Remove with that number. Each
                        // match becomes one row with Operation D, keeping only the number and
                        // name.
                        DataRow[] rows = dtNominees.Select("modStatus  = 'Remove' AND NomineeNo = '" + Convert.ToString(r["ModificationValue"]) + "'");
                        // Usually one row matches, but every match is written.
                        foreach (DataRow dr in rows)
                        {
                            // Each removal is its own insert.
                            ssDataFilter ssDataFilterNominee = new ssDataFilter();
                            // Removals share the nominee table.
                            ssDataFilterNominee.TableName = "REKYCMOD_NOMINEE";
                            ssDataFilterNominee.AddWhere("1=2");
                            // The empty table gives the layout for the new row.
                            ssDataTable ssDataTableNominee = ssDataFilterNominee.getDataTable();
                            // One blank row is added for the insert.
                            ssDataTableNominee.ssAppendBlank();
                            // The row is linked to the header by requestId.
                            ssDataTableNominee.ssReplace("requestId", requestId);
                            // The subcd is copied from the session.
                            ssDataTableNominee.ssReplace("subcd", ssApp.oApp.SessionVars.Subcd);
                            // The user name goes to the ucc column.
                            ssDataTableNominee.ssReplace("ucc", ssApp.oApp.SessionVars.UserName);
                            // Operation is set to D.
                            ssDataTableNominee.ssReplace("Operation", "D");
                            // The stored nominee number is kept so the existing nominee can be
                            // identified.
                            ssDataTableNominee.ssReplace("NomineeNo", dr["NomineeNo"]);
                            // The nominee description is copied from session.
                            ssDataTableNominee.ssReplace("Descr", dr["Descr"]);
                            // This saves the removal row.
                            ssDataTableNominee.ssUpdate();
                        }
                    }
                    else if (Convert.ToString(r["modType"]).Contains(typeAddNominee) || Convert.ToString(r["modType"]).Contains(typeUpdateNominee))
                    {
                        // Added and updated nominees are handled together. The modType decides
                        // whether rows marked Add or rows marked Update are chosen from the
                        // session nominee table.
                        DataTable dtNominees = Session["dtNominees"] as DataTable;
                        // The outer condition guarantees that one of the two selects below runs.
                        DataRow[] rows = null;
                        // An add request selects rows marked Add.
                        if (Convert.ToString(r["modType"]).Contains(typeAddNominee))
                            rows = dtNominees.Select("modStatus  = 'Add' AND NomineeNo = '" + Convert.ToString(r["ModificationValue"]) + "'");
                        else if (Convert.ToString(r["modType"]).Contains(typeUpdateNominee))
                            rows = dtNominees.Select("modStatus  = 'Update' AND NomineeNo = '" + Convert.ToString(r["ModificationValue"]) + "'");
                        
                        // Each selected nominee becomes a full row with personal, address, contact
                        // and ID details.
                        foreach (DataRow dr in rows)
                        {
                            // Each nominee is its own insert.
                            ssDataFilter ssDataFilterNominee = new ssDataFilter();
                            // Adds and updates share the nominee table.
                            ssDataFilterNominee.TableName = "REKYCMOD_NOMINEE";
                            ssDataFilterNominee.AddWhere("1=2");
                            // The empty table gives the layout for the new row.
                            ssDataTable ssDataTableNominee = ssDataFilterNominee.getDataTable();
                            // One blank row is added for the insert.
                            ssDataTableNominee.ssAppendBlank();
                            // The row is linked to the header by requestId.
                            ssDataTableNominee.ssReplace("requestId", requestId);
                            // The subcd is copied from the session.
                            ssDataTableNominee.ssReplace("subcd", ssApp.oApp.SessionVars.Subcd);
                            // The user name goes to the ucc column.
                            ssDataTableNominee.ssReplace("ucc", ssApp.oApp.SessionVars.UserName);
                            // Operation is A when modStatus equals statusAdd, otherwise M.
                            ssDataTableNominee.ssReplace("Operation", Convert.ToString(dr["modStatus"]) == statusAdd ? "A" : "M");
                            // A new nominee is stored with an empty NomineeNo. The session number
                            // is still used below to match its uploaded ID file.
                            ssDataTableNominee.ssReplace("NomineeNo", Convert.ToString(dr["modStatus"])==statusAdd? string.Empty: dr["NomineeNo"]);
                            // The nominee's details are copied from the session row as they are.
                            ssDataTableNominee.ssReplace("Descr", dr["Descr"]);
                            // The prefix is copied.
                            ssDataTableNominee.ssReplace("Prefix", dr["Prefix"]);
                            // The relation is copied.
                            ssDataTableNominee.ssReplace("Relation", dr["Relation"]);
                            // The percent is copied.
                            ssDataTableNominee.ssReplace("Percent", dr["Percent"]);
                            ssDataTableNominee.ssReplace("Add1", dr["Add1"]);
                            ssDataTableNominee.ssReplace("Add2", dr["Add2"]);
                            ssDataTableNominee.ssReplace("Add3", dr["Add3"]);
                            // The city is copied.
                            ssDataTableNominee.ssReplace("City", dr["City"]);
                            // The pincode is copied.
                            ssDataTableNominee.ssReplace("Pincode", dr["Pincode"]);
                            // The state is copied.
                            ssDataTableNominee.ssReplace("State", dr["State"]);
                            // The country is copied.
                            ssDataTableNominee.ssReplace("Country", dr["Country"]);
                            // The mobile number is copied.
                            ssDataTableNominee.ssReplace("Mobile", dr["Mobile"]);
                            // The phone number is copied.
                            ssDataTableNominee.ssReplace("Phone", dr["Phone"]);
                            // The email is copied.
                            ssDataTableNominee.ssReplace("Email", dr["Email"]);
                            // The ID type is copied.
                            ssDataTableNominee.ssReplace("IdType", dr["IdType"]);
                            // The ID number is copied.
                            ssDataTableNominee.ssReplace("IdNumber", dr["IdNumber"]);

                            // Nominee ID uploads are kept in a separate session table, keyed by
                            // the session NomineeNo.
                            DataTable dtNomDocFilesUpload = Session["dtNomDocFilesUpload"] as DataTable;
                            // This finds the uploads that share this nominee's number.
                            DataRow[] rows1 = dtNomDocFilesUpload.Select("NomineeNo = '" + Convert.ToString(dr["NomineeNo"]) + "'");
                            // Only the first matching upload is used, because the loop breaks
                            // after one. With no match, the ID file columns are not written.
                            foreach (DataRow dr1 in rows1)
                            {
                                // The ID file content is copied from the upload row.
                                ssDataTableNominee.ssReplace("IDFileContent", dr1["fileContent"]);
                                // The ID file name is copied from the upload row.
                                ssDataTableNominee.ssReplace("IDFileName", dr1["fileName"]);
                                // The loop stops after the first file.
                                break;
                            }
                            // The DOB and minor flag are written for every nominee.
                            ssDataTableNominee.ssReplace("DOB", dr["DOB"]);
                            // The minor flag is copied as stored.
                            ssDataTableNominee.ssReplace("IsMinor", dr["IsMinor"]);
                            // The IsMinor value decides whether guardian details and the guardian
                            // ID file are added.
                            if (Convert.ToBoolean(dr["IsMinor"])) //if Nominee's DOB is less than 18 years
                            {
                                // The guardian fields are copied from the same session nominee
                                // row.
                                ssDataTableNominee.ssReplace("GdPrefix", dr["GdPrefix"]);
                                // The guardian description is copied.
                                ssDataTableNominee.ssReplace("GdDescr", dr["GdDescr"]);
                                // The guardian relation is copied.
                                ssDataTableNominee.ssReplace("GdRelation", dr["GdRelation"]);
                                ssDataTableNominee.ssReplace("GdAdd1", dr["GdAdd1"]);
                                ssDataTableNominee.ssReplace("GdAdd2", dr["GdAdd2"]);
                                ssDataTableNominee.ssReplace("GdAdd3", dr["GdAdd3"]);
                                // The guardian city is copied.
                                ssDataTableNominee.ssReplace("GdCity", dr["GdCity"]);
                                // The guardian pincode is copied.
                                ssDataTableNominee.ssReplace("GdPincode", dr["GdPincode"]);
                                // The guardian state is copied.
                                ssDataTableNominee.ssReplace("GdState", dr["GdState"]);
                                // The guardian country is copied.
                                ssDataTableNominee.ssReplace("GdCountry", dr["GdCountry"]);
                                // The guardian mobile number is copied.
                                ssDataTableNominee.ssReplace("GdMobile", dr["GdMobile"]);
                                // The guardian phone number is copied.
                                ssDataTableNominee.ssReplace("GdPhone", dr["GdPhone"]);
                                // The guardian email is copied.
                                ssDataTableNominee.ssReplace("GdEmail", dr["GdEmail"]);
                                // The guardian ID type is copied.
                                ssDataTableNominee.ssReplace("GdIdType", dr["GdIdType"]);
                                // The guardian ID number is copied.
                                ssDataTableNominee.ssReplace("GdIdNumber", dr["GdIdNumber"]);

                                // Guardian ID uploads come from their own session table, matched
                                // by the same NomineeNo.
                                DataTable dtNomDocGuardianFilesUpload = Session["dtNomGuardianDocFilesUpload"] as DataTable;
                                // This finds the guardian uploads with this nominee's number.
                                DataRow[] rows2 = dtNomDocGuardianFilesUpload.Select("NomineeNo = '" + Convert.ToString(dr["NomineeNo"]) + "'");
                                // As with the nominee file, only the first match is used.
                                foreach (DataRow dr1 in rows2)
                                {
                                    // The guardian ID file content is copied.
                                    ssDataTableNominee.ssReplace("GdIdFileContent", dr1["fileContent"]);
                                    // The guardian ID file name is copied.
                                    ssDataTableNominee.ssReplace("GdIdFileName", dr1["fileName"]);
                                    // The loop stops after the first file.
                                    break;
                                }
                            }
                            // This saves the nominee row, with guardian data when present.
                            ssDataTableNominee.ssUpdate();
                        }
                    }
                    else if (Convert.ToString(r["modType"]) == typeAddAuthorizedRepresentative)
                    {
                        // Adding an authorized representative stores the form fields plus four
                        // posted files: photo, signature, PAN and Aadhaar.
                        ssDataFilter ssDataFilterAR = new ssDataFilter();
                        // Representatives have their own table.
                        ssDataFilterAR.TableName = "REKYCMOD_AUTHREP";
                        ssDataFilterAR.AddWhere("1=2");
                        // The empty table gives the layout for the new row.
                        ssDataTable ssDataTableAR = ssDataFilterAR.getDataTable();
                        // One blank row is added for the insert.
                        ssDataTableAR.ssAppendBlank();
                        // The row is linked to the header by requestId.
                        ssDataTableAR.ssReplace("requestId", requestId);
                        // The subcd is copied from the session.
                        ssDataTableAR.ssReplace("subcd", ssApp.oApp.SessionVars.Subcd);
                        // The user name goes to the ucc column.
                        ssDataTableAR.ssReplace("ucc", ssApp.oApp.SessionVars.UserName);

                        // Every representative field is taken from the form controls as entered.
                        ssDataTableAR.ssReplace("NAME", authorizedRepresentativeName.Value);
                        // The KYC number is taken from the form.
                        ssDataTableAR.ssReplace("KYCNO", authorizedRepresentativeKYCNo.Value);
                        // The relation is taken from the form.
                        ssDataTableAR.ssReplace("Relation", authorizedRepresentativeRelation.Value);
                        // The father or spouse name is taken from the form.
                        ssDataTableAR.ssReplace("FatherSpouseName", authorizedRepresentativeFatherSpouseName.Value);
                        // The mother's name is taken from the form.
                        ssDataTableAR.ssReplace("MotherName", authorizedRepresentativeMotherName.Value);
                        // The DOB is stored as the raw control value.
                        ssDataTableAR.ssReplace("DOB", authorizedRepresentativeDOB.Value);
                        // Gender is the selected drop-down value.
                        ssDataTableAR.ssReplace("Gender", cmbAuthorizedRepresentativeGender.SelectedItem.Value);
                        // The nationality is taken from the form.
                        ssDataTableAR.ssReplace("Nationality", authorizedRepresentativeNationality.Value);
                        // The address is taken from the form.
                        ssDataTableAR.ssReplace("Address", authorizedRepresentativeAddress.Value);
                        // The PAN number is taken from the form.
                        ssDataTableAR.ssReplace("PAN", authorizedRepresentativePanCard.Value);
                        // The Aadhaar number is taken from the form.
                        ssDataTableAR.ssReplace("AADHAAR", authorizedRepresentativeAadhaar.Value);
                        // The mobile number is taken from the form.
                        ssDataTableAR.ssReplace("Mobile", authorizedRepresentativeMobile.Value);
                        // The email is taken from the form.
                        ssDataTableAR.ssReplace("Email", authorizedRepresentativeEmail.Value);

                        //Photo
                        System.Collections.Specialized.NameValueCollection myHttpPostedFileInfo = getHttpPostedFileInfo("authorizedRepresentativePassportSizePhotoFile");
                        // Each posted file falls back to empty content and an empty name when
                        // absent.
                        ssDataTableAR.ssReplace("PhotoFileContent", setEmptyDefaultValue(myHttpPostedFileInfo["fileContentEncodingDefault"], string.Empty));
                        // The photo file name is stored.
                        ssDataTableAR.ssReplace("PhotoFileName", setEmptyDefaultValue(myHttpPostedFileInfo["fileName"], string.Empty));

                        //Signature
                        System.Collections.Specialized.NameValueCollection myHttpPostedFileInfo1 = getHttpPostedFileInfo("authorizedRepresentativeSignatureImageFile");
                        // The signature content is stored.
                        ssDataTableAR.ssReplace("SignatureFileContent", setEmptyDefaultValue(myHttpPostedFileInfo1["fileContentEncodingDefault"], string.Empty));
                        // The signature file name is stored.
                        ssDataTableAR.ssReplace("SignatureFileName", setEmptyDefaultValue(myHttpPostedFileInfo1["fileName"], string.Empty));

                        //PAN
                        System.Collections.Specialized.NameValueCollection myHttpPostedFileInfo2 = getHttpPostedFileInfo("authorizedRepresentativePANFile");
                        // The PAN file content is stored.
                        ssDataTableAR.ssReplace("PANFileContent", setEmptyDefaultValue(myHttpPostedFileInfo2["fileContentEncodingDefault"], string.Empty));
                        // The PAN file name is stored.
                        ssDataTableAR.ssReplace("PANFileName", setEmptyDefaultValue(myHttpPostedFileInfo2["fileName"], string.Empty));

                        //Aadhaar
                        System.Collections.Specialized.NameValueCollection myHttpPostedFileInfo3 = getHttpPostedFileInfo("authorizedRepresentativeAadhaarFile");
                        // The Aadhaar file content is stored.
                        ssDataTableAR.ssReplace("AadhaarFileContent", setEmptyDefaultValue(myHttpPostedFileInfo3["fileContentEncodingDefault"], string.Empty));
                        // The Aadhaar file name is stored.
                        ssDataTableAR.ssReplace("AadhaarFileName", setEmptyDefaultValue(myHttpPostedFileInfo3["fileName"], string.Empty));

                        // This saves the representative row.
                        ssDataTableAR.ssUpdate();
                    }
                    else if (Convert.ToString(r["modType"]).Contains(" DP"))
                    {
                        // Any modType containing " DP", with the leading space, is saved by
                        // saveDP.
                        saveDP(requestId);
                    }
                    else if (Convert.ToString(r["modType"]).Contains(typeDDPI))
                    {
                        // Any modType containing typeDDPI is saved by saveDDPI.
                        saveDDPI(requestId);
                    }
                    else if (Convert.ToString(r["modType"]).Contains(Segment))
                    {
                        // Segment requests also pass the current request row to saveSegment.
                        saveSegment(requestId, r);
                    }
                }

                // The KYC section of shrdbms_web.ini supplies the base folder and picks how the
                // PDF is built. This runs only after every request row has been saved.
                INIFile inif = new INIFile("shrdbms_web.ini");
                // The base folder is passed to every PDF step below.
                string SignImageFilePath = inif.Read("KYC", "BASE_FOLDER");
                // The path of the generated PDF is set by whichever branch runs.
                string templatePdfPath = string.Empty;

                // Only the exact value Y selects the HTML route. Any other value, including
                // lower-case y or a missing key, uses the Word template route.
                bool htmlToPDF = inif.Read("KYC", "HTMLtoPDF") == "Y";
                // The HTML route fills the template with this request's data, then converts it to
                // PDF.
                if (htmlToPDF)
                {
                    // generate html template
                    string newHTMLcontent = replaceVariablesInHtmlTemplate(SignImageFilePath, requestId, dtAccountModification);

                    // The HTML is converted to PDF with the REKYCMOD request type, and the
                    // returned path is kept.
                    templatePdfPath = CommonFunctions.generateRekycHTMLtoPDF(SignImageFilePath, newHTMLcontent, reqTypeREKYCMOD);
                }
                else
                {
                    // WordDocToPDF fills a copy of the Word template and returns the PDF path.
                    templatePdfPath = WordDocToPDF(inif, requestId, dtAccountModification);
                }

                // File insertion is the only step with its own error handling. A failure here
                // leaves the saved database rows and the session data in place, and the message
                // appears in the error modal.
                try
                {
                    // The base folder, requestId and generated PDF path are passed to
                    // insertFilesintoPDF.
                    insertFilesintoPDF(SignImageFilePath, requestId, templatePdfPath);
                }
                catch (Exception ex)
                {
                    // Password-protected PDFs are told apart from other errors by their exception
                    // message text.
                    if (ex.Message.Contains("PDF document is protected"))
                    {
                        // The value holds a title and a body separated by four hash signs.
                        hdnErrorMsgModalOpen.Value = "Error in PDF file####PDF document is password protected with an encryption that we not accepted! Please do not upload password protected pdf file.";
                        // The method returns before the session data is cleared.
                        return;
                    }
                    // Any other error shows its own exception message under the same title.
                    hdnErrorMsgModalOpen.Value = "Error in PDF file####" + ex.Message;
                    // The method returns before the session data is cleared.
                    return;
                }

                // These run only after the PDF was built and filled. The next step reads the
                // request id, PDF path and coordinates path from session.
                clearSessionsData();
                // The request id is left in session for the next step.
                Session["requestId"] = requestId;
                // The PDF path is left in session.
                Session["Pdfpath"] = templatePdfPath;
                // The coordinatesPath value is stored in session as is.
                Session["coordinatesPath"] = coordinatesPath;
            }


        }

        /// <summary>
        /// Makes a temporary copy of the modification kit Word template and converts it to PDF with
        /// LibreOffice or with Office interop. It deletes the copy afterwards and returns the PDF
        /// path.
        /// </summary>
        private string WordDocToPDF(INIFile inif, string requestId, DataTable dtAccountModification)
        {
            // This stays empty unless a converter returns a path.
            string PdfpathFilePath = string.Empty;
            // The base folder is read from the same KYC section as the caller.
            string SignImageFilePath = inif.Read("KYC", "BASE_FOLDER");
            // The path under the base folder is passed through CommonFunctions.getFolder.
            string templateFilePath = CommonFunctions.getFolder(SignImageFilePath + @"\ReKYC\Modification\Templates\");
            // LibreOffice is used unless the setting equals "no" in any letter case. For example,
            // "Yes", "NO-thanks" or an empty value all select LibreOffice, and only "No" or "no"
            // select interop.
            bool isLibreOffice = inif.Read("KYC", "LibreOfficeWordtoPDF").ToLower() != "No".ToLower();
            // get original file
            string templateRekycModification = Connect_DotNet.eKYC.eKYCfunctions.getEkycSetupFile("REKYC_MODIFICATION_KIT_TEMPLATE", isLibreOffice);

            // The working copies go into a temp folder under the base folder, not next to the
            // template.
            string tempFolder = CommonFunctions.getFolder(SignImageFilePath + @"\ReKYC\Modification\temp\");
            // The copy's name joins the requestId, a timestamp to ten-thousandths of a second, and
            // the template's file name. Two requests converted at the same moment still get
            // separate files.
            string wordRandomFileName = "temp_" + requestId + "_" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + "_" + Path.GetFileName(templateRekycModification);
            // The temp path is built from the folder and the generated name.
            string wordTemplatefilePath = tempFolder + @"\" + wordRandomFileName;
            // The copy overwrites any file that already has this name.
            File.Copy(templateRekycModification, wordTemplatefilePath, true);
            File.Delete(templateRekycModification); // delete original file from template folder

            // Both converters take the temp copy and the request list and return the PDF path.
            if (isLibreOffice)
                PdfpathFilePath = DocToPDFUsingLibreOffice(inif, requestId, dtAccountModification, wordTemplatefilePath);
            else
                PdfpathFilePath = DocToPDFUsingMicrosoftOfficeInterop(inif, requestId, dtAccountModification, wordTemplatefilePath);

            // The temp copy is removed after conversion, whichever converter ran.
            CommonFunctions.deleteFile(wordTemplatefilePath);
            // The PDF path from the chosen converter is returned.
            return PdfpathFilePath;
        }
        #endregion

    }
}
