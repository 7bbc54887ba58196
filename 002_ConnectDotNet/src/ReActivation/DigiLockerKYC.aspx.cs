/*
 * Page code for the DigiLocker step of account reactivation: it checks DigiLocker Aadhaar and PAN
 * data held in session against the client's master record, then stores the resulting documents and
 * address. Page_Load and the continue button both redirect to ConfirmDetails.aspx. bindData loads
 * the open REACT_REQUESTS row, fills the PAN, name and masked Aadhaar labels, and on a first load
 * hands the session data to processDigiLockerData. bindData sets the requestId field, which
 * processDigiLockerData then uses to key the REACT_Address and REACT_documents rows, so bindData
 * must run first. On success the request row is marked as fetched from DigiLocker and the visitor
 * is redirected to the next step.
 */
using Connect_DotNet.eKYC;
using garvaNor;
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Connect_DotNet.ReActivation
{
    public partial class DigiLockerKYC : commonPageClass
    {
        /// <summary>
        /// Request key taken from the REACT_REQUESTS row in bindData; it stays empty until bindData
        /// has run.
        /// </summary>
        string requestId = "";
        /// <summary>
        /// Every request, whether a postback or not, is redirected to ConfirmDetails.aspx, so this
        /// handler renders nothing itself.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.Redirect("ConfirmDetails.aspx");
        }

        /// <summary>
        /// Loads the reactivation request and the master record for the session's Subcd and fills
        /// the labels. It redirects to ConfirmDetails.aspx when the request row, the Subcd, the
        /// change list or dtMast is missing. On a first load it either processes DigiLocker data
        /// from session or sends the visitor back through ReKYCFunctions.redirectToLastPage.
        /// </summary>
        private void bindData()
        {
            // Selects rows for the session Subcd whose status is not 2, with single quotes in
            // Subcd doubled inside the SQL literal.
            ssDataTable dtREACT_REQUESTS = ssFunctions.getDataTable("REACT_REQUESTS",
                                                     string.Format("subcd='{0}' AND status<>2", Convert.ToString(ssApp.oApp.SessionVars.Subcd).Replace("'", "''")), "");

            if (dtREACT_REQUESTS.Rows.Count < 1)
            {
                Response.Redirect("ConfirmDetails.aspx");
                return;
            }

            // Only the first matching row is read; any further rows are ignored.
            requestId = Convert.ToString(dtREACT_REQUESTS.Rows[0]["requestId"]).Trim();
            string step = Convert.ToString(dtREACT_REQUESTS.Rows[0]["step"]).Trim();
            string inactiveDuration = Convert.ToString(dtREACT_REQUESTS.Rows[0]["inactiveDuration"]).Trim();
            bool isInfoCorrect = Convert.ToBoolean(dtREACT_REQUESTS.Rows[0]["isInfoCorrect"]);
            string changes = Convert.ToString(dtREACT_REQUESTS.Rows[0]["changes"]).Trim();
            string fetchDataFrom = Convert.ToString(dtREACT_REQUESTS.Rows[0]["fetchDataFrom"]).Trim();

            // A request with an empty change list passes only when the inactivity period is
            // exactly "More than 2 years"; otherwise there is nothing to reactivate.
            if (string.IsNullOrEmpty(ssApp.oApp.SessionVars.Subcd) || (string.IsNullOrEmpty(changes) && inactiveDuration != "More than 2 years"))
            {
                Response.Redirect("ConfirmDetails.aspx");
                return;
            }

            if (Session["dtMast"] == null)
            {
                Response.Redirect("ConfirmDetails.aspx");
                return;
            }

            // The broker name is the descr field of the colist row with co '01' in the admin
            // database.
            spanBrokerName.InnerHtml = ssCon.Db().GetSingleField(ssCon.vars().cAdminDbName + "..colist", "descr", "co='01'");

            System.Data.DataTable dtMast = Session["dtMast"] as System.Data.DataTable;
            // Every value shown on the page comes from the first row of the dtMast table kept in
            // session.
            string panNo = Convert.ToString(dtMast.Rows[0]["PAN_NO"]);
            string uid = Convert.ToString(dtMast.Rows[0]["UID"]).Trim();
            // Keeps the last four characters and replaces everything before them with eight x's,
            // so "123456789012" becomes "xxxxxxxx9012". A UID of four or fewer characters has
            // nothing before the group and is left unchanged.
            string maskedUID = System.Text.RegularExpressions.Regex.Replace(uid, @"^.+(....$)", "xxxxxxxx$1");
            string descr = Convert.ToString(dtMast.Rows[0]["DESCR"]).Trim().ToUpper();


            spanPAN.InnerHtml = panNo;
            spanName.InnerHtml = descr;
            spanAadhaar.InnerHtml = maskedUID;
            // DigiLocker data is checked only on the first load, not on postbacks.
            if (!Page.IsPostBack)
            {
                // Both the Aadhaar XML and the issued-documents value must be in session.
                // processDigiLockerData clears them, so a later load falls into the
                // redirectToLastPage branch.
                bool hasDigiLockerData = (!string.IsNullOrEmpty(Convert.ToString(Session["eAadhaarXML"])) &&
                                          !string.IsNullOrEmpty(Convert.ToString(Session["issuedDocuments"])));

                if (!hasDigiLockerData)
                {
                    // The last argument tells the helper whether the request already records a
                    // data source in fetchDataFrom.
                    ReKYCFunctions.redirectToLastPage(Response, step, Request.RawUrl,
                                                      !(string.IsNullOrEmpty(fetchDataFrom)));
                }
                else
                {
                    processDigiLockerData(dtREACT_REQUESTS);
                }
            }
        }


        /// <summary>
        /// Checks the DigiLocker Aadhaar and PAN data against dtMast, writes the files to the temp
        /// folder, and saves address and document rows under requestId. It then advances or keeps
        /// the request step and redirects. Each failed check sets hdnMsgModalOpen to an alert and
        /// returns without saving.
        /// </summary>
        private void processDigiLockerData(ssDataTable dtREACT_REQUESTS)
        {
            // These guards repeat bindData's checks, because this method reads dtMast and the
            // request row directly.
            if (dtREACT_REQUESTS.Rows.Count < 1)
            {
                Response.Redirect("ConfirmDetails.aspx");
                return;
            }
            else if (Session["dtMast"] == null || string.IsNullOrEmpty(ssApp.oApp.SessionVars.Subcd))
            {
                Response.Redirect("ConfirmDetails.aspx");
                return;
            }

            string inactiveDuration = Convert.ToString(dtREACT_REQUESTS.Rows[0]["inactiveDuration"]);
            string changes = Convert.ToString(dtREACT_REQUESTS.Rows[0]["changes"]);

            System.Data.DataTable dtMast = Session["dtMast"] as System.Data.DataTable;

            string panNo = Convert.ToString(dtMast.Rows[0]["PAN_NO"]);
            string uid = Convert.ToString(dtMast.Rows[0]["UID"]).Trim();
            string maskedUID = System.Text.RegularExpressions.Regex.Replace(uid, @"^.+(....$)", "xxxxxxxx$1");
            string descr = Convert.ToString(dtMast.Rows[0]["DESCR"]).Trim().ToUpper();
            string birth_date = Convert.ToString(dtMast.Rows[0]["BIRTH_DATE"]).Trim();
            string gender = Convert.ToString(dtMast.Rows[0]["GENDER"]).Trim();

            // The session values are copied into locals before they are cleared, so the rest of
            // the method works on the copies.
            string issuedDocuments = Convert.ToString(Session["issuedDocuments"]);
            string eAadhaarXML = Convert.ToString(Session["eAadhaarXML"]);
            string panXML = Convert.ToString(Session["panXML"]);
            string panBase64 = Convert.ToString(Session["panBase64"]);
            string aadhaarBase64 = Convert.ToString(Session["aadhaarBase64"]);
            string uriPAN = Convert.ToString(Session["uriPAN"]);
            string uriADHAR = Convert.ToString(Session["uriADHAR"]);

            // All DigiLocker session entries are cleared before validation, so they are used at
            // most once even when a check below fails. The visitor must fetch them from DigiLocker
            // again to retry.
            Session["issuedDocuments"] = null;
            Session["eAadhaarXML"] = null;
            Session["panXML"] = null;
            Session["panBase64"] = null;
            Session["aadhaarBase64"] = null;
            Session["uriPAN"] = null;
            Session["uriADHAR"] = null;

            // Files go under BASE_FOLDER from the KYC section of shrdbms_web.ini: the PDFs, XML
            // and photo go to eKYC\temp, and a generated Aadhaar PDF uses eKYC.
            INIFile ini = new INIFile("shrdbms_web.ini");
            string appPath = ini.Read("KYC", "BASE_FOLDER");
            string tempFolder = appPath + "\\eKYC";
            string tempAadhaarFolder = CommonFunctions.getFolder(tempFolder + "\\temp");

            // Without the Aadhaar XML there is nothing to validate, so only an instruction alert
            // is shown and nothing is written.
            if (string.IsNullOrEmpty(eAadhaarXML))
            {
                string errMsg = "<h4 style='color:red'>Aadhaar is not linked to the DigiLocker account.</h4>";
                errMsg += @"You can link your <b>Aadhaar</b> and <b>PAN</b> through DigiLocker mobile app.";
                errMsg += @"<br><h4>Know how to upload issued documents to DigiLocker</h4>";
                errMsg += @"1. Log in to your DigiLocker account from mobile app";
                errMsg += @"<br>2. Click on the 'issued documents' tab/ section";
                errMsg += @"<br>3. Enter the type of government-issued document you want to add.";
                errMsg += @"<br>4. After selecting the service, you need to enter the details of the document and request the issuer for the document";
                hdnMsgModalOpen.Value = eKYCconst.setAlertMsg("Aadhaar not linked with DigiLocker", errMsg);
                return;
            }

            eAadhaarData responseData = new eAadhaarData();
            responseData.eAadhaarXML = eAadhaarXML;
            // The values below are read from eAadhaarData after its eAadhaarXML has been set.
            string tkn = responseData.tkn;
            string name = responseData.name;
            string fullname = name.Trim().ToUpper();
            // The Aadhaar date must be in dd-MM-yyyy form, so "05-03-1990" parses as 5 March 1990;
            // any other form throws a FormatException.
            DateTime responseDOB = DateTime.ParseExact(responseData.dob, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture);

            PANdata panData = new PANdata();
            panData.panXML = panXML;
            string pan_number = panData.number;
            string pan_status = panData.status;
            string pan_fullname = panData.name;
            string pan_gender = panData.gender;
            string pan_dob = panData.dob;

            // The PAN checks form an else-if chain: the number is checked first, then the name,
            // then the date of birth. Each check runs only when the DigiLocker PAN supplies that
            // value. For example, PAN ABCDE1234F in dtMast against ABCDE9999F from DigiLocker
            // stops here.
            if (!string.IsNullOrEmpty(pan_number) && pan_number.Trim() != panNo.Trim())
            {
                string errMsg = @"<span style='color:red'>Your PAN number [" + panNo + "] - <b>" + descr + "</b> is mismatch with DigiLocker account [" + pan_number.Trim() + "] - <b>" + pan_fullname + "</b>.</span>";
                errMsg += @"<br><br>The Aadhaar [" + responseData.uid + "] and the PAN [" + panNo + "] should belong to you, the applicant, if it does not, your application will be rejected.";
                errMsg += @"<br><br>Your name, dob must match in both documents Aadhaar and PAN , if it does not, then you can resolve the name mismatch issue by changing your name on the PAN Card from <a href='https://www.onlineservices.nsdl.com/paam/endUserRegisterContact.html'>NSDL</a>  or on the Aadhaar Card from <a href='https://www.uidai.gov.in'>UIDAI</a>.";
                hdnMsgModalOpen.Value = eKYCconst.setAlertMsg("PAN number is mismatch with DigiLocker account", errMsg);

                return;
            }
            else if (!string.IsNullOrEmpty(pan_fullname) && pan_fullname.Trim().ToUpper() != descr)
            {
                string errMsg = @"<span style='color:red'>Your name mismatch between entered pancard [" + panNo + "] - <b>" + descr + "</b> and digiLocker pancard [" + pan_number.Trim() + "] - <b>" + pan_fullname + "</b>.</span>";
                errMsg += @"<br><br>The Aadhaar [" + responseData.uid + "] and the PAN [" + panNo + "] should belong to you, the applicant, if it does not, your application will be rejected.";
                errMsg += @"<br><br>Your name, dob must match in both documents Aadhaar and PAN , if it does not, then you can resolve the name mismatch issue by changing your name on the PAN Card from <a href='https://www.onlineservices.nsdl.com/paam/endUserRegisterContact.html'>NSDL</a>  or on the Aadhaar Card from <a href='https://www.uidai.gov.in'>UIDAI</a>.";
                hdnMsgModalOpen.Value = eKYCconst.setAlertMsg("PAN name is mismatch with DigiLocker account", errMsg);
                return;
            }
            else if (!string.IsNullOrEmpty(pan_dob))
            {
                DateTime panDOB = DateTime.ParseExact(pan_dob, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture);
                // The PAN date is parsed as dd-MM-yyyy, while birth_date is converted with
                // Convert.ToDateTime under the current culture. Both must give the same DateTime
                // value to pass.
                if (panDOB != Convert.ToDateTime(birth_date))
                {
                    string errMsg = @"<span style='color:red'>Your date of birth - <b>" + Convert.ToDateTime(birth_date).ToString("dd-MM-yyyy") + "</b> mismatch with digiLocker pancard [" + pan_number.Trim() + "] - <b>" + panDOB.ToString("dd-MM-yyyy") + "</b>.</span>";
                    errMsg += @"<br><br>The Aadhaar [" + responseData.uid + "] and the PAN [" + panNo + "] should belong to you, the applicant, if it does not, your application will be rejected.";
                    errMsg += @"<br><br>Your date of birth must match in both documents Aadhaar and PAN , if it does not, then you can resolve the date of birth mismatch issue by changing your date of birth on the PAN Card from <a href='https://www.onlineservices.nsdl.com/paam/endUserRegisterContact.html'>NSDL</a>  or on the Aadhaar Card from <a href='https://www.uidai.gov.in'>UIDAI</a>.";
                    hdnMsgModalOpen.Value = eKYCconst.setAlertMsg("PAN Date of birth mismatch with DigiLocker account", errMsg);
                    return;
                }
            }


            // Only a setting value of "NO" (ignoring case and surrounding spaces) turns this off;
            // any other value, including the "YES" passed last, keeps it on. The flag gates both
            // the Aadhaar name check and the Aadhaar date-of-birth check below.
            bool nameMatch = (ssFunctions.GetSysProp("EKYC", "EKYC_PANAADHAAR_MATCH", "", "", null, "YES").Trim().ToUpper() != "NO");

            // The master name and the Aadhaar name are both trimmed and upper-cased, so they must
            // match character for character.
            if (descr != fullname && nameMatch)
            {
                string errMsg = @"<span style='color:red'>Your name mismatch between pan card [" + panNo + "] - <b>" + descr + "</b>  and aadhar card [" + responseData.uid + "] - <b>" + fullname + "</b>.</span>";
                errMsg += @"<br><br>The Aadhaar [" + responseData.uid + "] and the PAN [" + panNo + "] should belong to you, the applicant, if it does not, your application will be rejected.";
                errMsg += @"<br><br>Your name must match in both documents Aadhaar and PAN , if it does not, then you can resolve the name mismatch issue by changing your name on the PAN Card from <a href='https://www.onlineservices.nsdl.com/paam/endUserRegisterContact.html'>NSDL</a>  or on the Aadhaar Card from <a href='https://www.uidai.gov.in'>UIDAI</a>.";
                hdnMsgModalOpen.Value = eKYCconst.setAlertMsg("Name mismatch between PAN and Aadhaar", errMsg);
                return;
            }
            else if (Convert.ToDateTime(birth_date) != responseDOB && nameMatch)
            {
                string errMsg = @"<span style='color:red'>Your date of birth - <b>" + Convert.ToDateTime(birth_date).ToString("dd-MM-yyyy") + "</b> mismatch with aadhar card [" + responseData.uid + "] - <b>" + responseDOB.ToString("dd-MM-yyyy") + "</b>.</span>";
                errMsg += @"<br><br>The Aadhaar [" + responseData.uid + "] and the PAN [" + panNo + "] should belong to you, the applicant, your application will be rejected.";
                errMsg += @"<br><br>Your date of birth must match in both documents Aadhaar and PAN , if it does not, then you can resolve the date of birth mismatch issue by changing your date of birth on the PAN Card from <a href='https://www.onlineservices.nsdl.com/paam/endUserRegisterContact.html'>NSDL</a>  or on the Aadhaar Card from <a href='https://www.uidai.gov.in'>UIDAI</a>.";
                hdnMsgModalOpen.Value = eKYCconst.setAlertMsg("Date of birth mismatch with Aadhaar", errMsg);

                return;
            }

            string house = responseData.house;
            string street = responseData.street;
            string lm = responseData.lm;
            string dist = responseData.dist;
            string vtc = responseData.vtc;
            string pc = responseData.pc;
            string state = responseData.state;
            string country = responseData.country;

            string LData_house = responseData.LData_house;
            string LData_street = responseData.LData_street;
            string LData_lm = responseData.LData_lm;
            string LData_dist = responseData.LData_dist;
            string LData_vtc = responseData.LData_vtc;
            string LData_pc = responseData.LData_pc;
            string LData_state = responseData.LData_state;
            string LData_country = responseData.LData_country;


            string uriPDFPAN = "";
            // A PAN PDF is written only when DigiLocker returned its base64 content; its full path
            // stays empty otherwise.
            if (!string.IsNullOrEmpty(panBase64))
            {
                uriPDFPAN = tempAadhaarFolder + "\\" + uriPAN + ".pdf";
                File.WriteAllBytes(uriPDFPAN, Convert.FromBase64String(panBase64));
            }

            string uriPDFAadhaar = "";
            if (!string.IsNullOrEmpty(aadhaarBase64))
            {
                uriPDFAadhaar = tempAadhaarFolder + "\\" + uriADHAR + ".pdf";
                File.WriteAllBytes(uriPDFAadhaar, Convert.FromBase64String(aadhaarBase64));
            }

            // The Aadhaar XML and the photo are always written, named after uriADHAR. The photo
            // name is kept without its folder because only the name is stored below.
            string uriXMLAadhaar = tempAadhaarFolder + "\\" + uriADHAR + ".xml";
            File.WriteAllText(uriXMLAadhaar, eAadhaarXML);

            string uriPhotoAadhaar = uriADHAR + ".png";
            File.WriteAllBytes(tempAadhaarFolder + "\\" + uriPhotoAadhaar, Convert.FromBase64String(responseData.Pht));

            // When DigiLocker gave no Aadhaar PDF, convertToPDF builds one from the parsed data
            // under the eKYC folder, and its returned path is used instead.
            if (string.IsNullOrEmpty(uriPDFAadhaar.Trim())) uriPDFAadhaar = responseData.convertToPDF(uriADHAR, tempFolder);
            // fetchDataFrom is only set in memory here; it is saved by whichever ssUpdate call
            // runs at the end.
            dtREACT_REQUESTS.ssReplace("fetchDataFrom", "DigiLocker");

            // The address is saved only for requests inactive for "More than 2 years" or whose
            // change list contains "Address".
            if (inactiveDuration == "More than 2 years" || changes.Contains("Address"))
            {
                ssDataTable dtREACT_Address = ssFunctions.getDataTable("REACT_Address", "requestId='" + requestId + "'", "");
                // When no address row exists for requestId, a blank one is appended and keyed.
                // Existing rows are overwritten field by field, so each request keeps a single
                // address row.
                if (dtREACT_Address.Rows.Count < 1)
                {
                    dtREACT_Address.ssAppendBlank();
                    dtREACT_Address.ssReplace("requestId", requestId);
                }

                dtREACT_Address.ssReplace("Add1", responseData.Add1);
                dtREACT_Address.ssReplace("Add2", responseData.Add2);
                dtREACT_Address.ssReplace("Add3", responseData.Add3);
                dtREACT_Address.ssReplace("City", responseData.City);
                dtREACT_Address.ssReplace("Pin", responseData.pinCode);
                dtREACT_Address.ssReplace("State", responseData.stateCode);
                dtREACT_Address.ssReplace("Country", responseData.country);

                dtREACT_Address.ssUpdate();
            }

            // Like the address row, the document row is found by requestId or appended. Its file
            // contents are stored as text by decoding the bytes with Encoding.Default.
            ssDataTable dtREACT_documents = ssFunctions.getDataTable("REACT_documents", "requestId='" + requestId + "'", "");
            if (dtREACT_documents.Rows.Count < 1)
            {
                dtREACT_documents.ssAppendBlank();
                dtREACT_documents.ssReplace("requestId", requestId);
            }

            dtREACT_documents.ssReplace("photoFileName", uriPhotoAadhaar);
            dtREACT_documents.ssReplace("photoFileContent", System.Text.Encoding.Default.GetString(Convert.FromBase64String(responseData.Pht)));
            // Without a PAN PDF the PAN name and content are set to empty, so a stale file from an
            // earlier run is not kept.
            if (!string.IsNullOrEmpty(uriPDFPAN))
            {
                dtREACT_documents.ssReplace("panFileName", uriPDFPAN.Replace(tempAadhaarFolder + "\\", ""));
                dtREACT_documents.ssReplace("panFileContent", System.Text.Encoding.Default.GetString(File.ReadAllBytes(uriPDFPAN)));
            }
            else
            {
                dtREACT_documents.ssReplace("panFileName", "");
                dtREACT_documents.ssReplace("panFileContent", "");
            }

            // The e-PAN fields are written only when PAN XML is present; otherwise the row keeps
            // its earlier values.
            if (!string.IsNullOrEmpty(panXML))
            {
                dtREACT_documents.ssReplace("ePanFileName", uriPAN + ".xml");
                dtREACT_documents.ssReplace("ePanFileContent", System.Text.Encoding.Default.GetString(System.Text.Encoding.UTF8.GetBytes(panXML)));
            }

            dtREACT_documents.ssReplace("eAadhaarFileName", uriADHAR + ".xml");
            dtREACT_documents.ssReplace("eAadhaarFileContent", System.Text.Encoding.Default.GetString(System.Text.Encoding.UTF8.GetBytes(eAadhaarXML)));
            // The Aadhaar PDF fields are set only when a path exists, either from DigiLocker or
            // from convertToPDF.
            if (!string.IsNullOrEmpty(uriPDFAadhaar))
            {
                dtREACT_documents.ssReplace("AadhaarFileName", uriPDFAadhaar.Replace(tempAadhaarFolder + "\\", ""));
                dtREACT_documents.ssReplace("AadhaarFileContent", System.Text.Encoding.Default.GetString(File.ReadAllBytes(uriPDFAadhaar)));
            }
            dtREACT_documents.ssUpdate();

            // Only a request sitting on the DigiLocker step is moved on to capturePhoto. A request
            // already past it is saved with its step unchanged and sent back to that step's page.
            if (Convert.ToString(dtREACT_REQUESTS.Rows[0]["step"]) == "DigiLockerKYC")
            {
                dtREACT_REQUESTS.ssReplace("step", "capturePhoto");
                dtREACT_REQUESTS.ssUpdate();
                Response.Redirect(ReKYCFunctions.getRedirectPage("capturePhoto"));
            }
            else
            {
                dtREACT_REQUESTS.ssUpdate();
                Response.Redirect(ReKYCFunctions.getRedirectPage(Convert.ToString(dtREACT_REQUESTS.Rows[0]["step"])));
            }


        }

        /// <summary>
        /// The continue button leaves the page the same way Page_Load does, by redirecting to
        /// ConfirmDetails.aspx.
        /// </summary>
        protected void btnContinueClick_Click(object sender, EventArgs e)
        {
            Response.Redirect("ConfirmDetails.aspx");
            return;
        }
    }
}
