/*
 * Finishes an Aadhaar eSign round trip for KYC, modification, closure and reactivation requests.
 * Page_Load splits the ####-separated qsdata and either decrypts a posted JSON payload carrying
 * the signed PDF (cloud mode) or hands the posted response XML to a jar-based stamper that writes
 * <name>_signedFinal.pdf beside the source PDF. eSign_Final works out the requestor name and
 * Aadhaar for the request type and routes to one of these two paths, and each of them reaches
 * updateData on success. updateData checks the signer against the requestor, stores the signed PDF
 * text in the request table and Session, and then either redirects to the next signing page or
 * shows the result and sends mail and a WhatsApp message on the first completion only. Fields
 * filled in Page_Load and eSign_Final are shared state that the later methods read, so the call
 * order matters: the log reference, the previous response, the signer details and the
 * REKYC_REQUESTS row.
 */
using MultiEsignDLL;
using Newtonsoft.Json;
using PKCS7PDF_Signature;
using garvaNor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Xml;

namespace Connect_DotNet.ReKYC
{
    public partial class pdfEsignSuccess : System.Web.UI.Page
    {
        /// <summary>
        /// Path read from the sixth qsdata part. Only the multi-signature stamper uses it, passing
        /// it to Esign.stampSignOnDocument.
        /// </summary>
        string coordinatesPath = "";
        /// <summary>
        /// Session id from the fourth qsdata part. It is given to NewSessionVars before each
        /// eSign_Final attempt and is carried into the kraDocuments redirect.
        /// </summary>
        string cSessionid = "";
        /// <summary>
        /// Set just before updateData redirects a REKYCMOD request to the KRA documents page.
        /// Response.Redirect ends the response by raising ThreadAbortException, and the catch
        /// blocks in Page_Load and NSDLeSign_Final return when this flag is set, so that exception
        /// is neither logged as a signing error nor retried.
        /// </summary>
        bool redirectToKRA = false;
        /// <summary>
        /// REKYC_REQUESTS row for the request, loaded by NSDLeSign_Final or updateData for REKYC
        /// and REKYCKRA. sendWhatsAppMsg and generateMail read its reactivationReq, mobile and
        /// email columns without loading it, so it must be filled before they run for those types.
        /// </summary>
        garvaNor.ssDataTable dtREKYC_REQUESTS = null;
        /// <summary>
        /// Unsigned PDF path from qsdata. It is set on every load, postbacks included, which lets
        /// btnDownloadClick_Click derive the download file name after Page_Load has run.
        /// </summary>
        string reqPdfFullPath = "";
        /// <summary>
        /// Hit time of the logged outgoing eSign call, formatted as yyyy-MM-dd HH:mm:ss. It is
        /// passed unchanged to every SaveApiCallsResponseLog call.
        /// </summary>
        string serverHitTime = "";
        /// <summary>
        /// Log reference chosen from the eSign mode in Page_Load. Every response log write uses it.
        /// </summary>
        string reference = "";
        /// <summary>
        /// Response data already logged for the call. It is embedded raw as a JSON value in the
        /// outcome logs, so it must itself be JSON, which is why an empty value becomes {}.
        /// </summary>
        string previousResponse = "";
        /// <summary>
        /// Signer certificate subject, with esignUserName and esignAadhaar as its CN and T
        /// attributes. They are filled from the cloud payload or, on the XML path, from the
        /// response certificate after stamping, and they are still empty when that path writes its
        /// early failure logs.
        /// </summary>
        string esignCerSubject = "";
        string esignUserName = "";
        string esignAadhaar = "";
        /// <summary>
        /// Requestor Aadhaar value set in eSign_Final through getLast4digitsAadhaar. updateData
        /// compares it with the signer's esignAadhaar and falls back to a name check when either
        /// value is blank.
        /// </summary>
        string reqAadhaar = "";

        /// <summary>
        /// Runs on every request. Only the first, non-postback load completes the signing, while
        /// postbacks just rebuild the fields that the download button needs.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // The qatest=fakepreview query shows the KRA download button and the message panel
            // without reading qsdata or touching any PDF.
            if (Request.QueryString["qatest"] == "fakepreview")
            {
                btnDownloadKRAPDF.Style.Add("display", "inline-block");
                this.divmsg.Visible = true;
            }
            else if (!ssFunctions.IsLicenseAvailable("EKYC") && !ssFunctions.IsLicenseAvailable("REKYC")
                && !ssFunctions.IsLicenseAvailable("REACTIVATION") && !System.Diagnostics.Debugger.IsAttached)
            {
                // With none of the EKYC, REKYC or REACTIVATION licences and no debugger attached,
                // the page only shows an alert and does nothing else.
                ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "alertMessage",
                    "alert('You do not have licence for ReKYC! " +
                    "Please contact Northwind Systems for support. !!!')", true);
            }
            else
            {
                // qsdata must split into at least six ####-separated parts: PDF path, request
                // type, request id, session id, eSign type and coordinates path. Fewer parts throw
                // on the array index. getQSdata is called with false here, while the pages
                // redirected to below get values built by the same helper with true.
                string qsdata = eKYC.eKYCfunctions.getQSdata(Request.QueryString["qsdata"], false);
                string[] strArray = qsdata.Split(new string[] { "####" }, StringSplitOptions.None);
                string serverDestinationFilePath = strArray[0];//pdfPath
                string reqType = strArray[1];
                string reqId = strArray[2];
                cSessionid = strArray[3];
                string eSignType = strArray[4];
                coordinatesPath = strArray[5];
                reqPdfFullPath = serverDestinationFilePath;
                // Any request type containing KRA, such as EKYCKRA or REKYCMODKRA, shows the KRA
                // PDF download button.
                if (reqType.Contains("KRA"))
                {
                    btnDownloadKRAPDF.Style.Add("display", "inline-block");
                }
                // A mode key value of 1 selects the cloud path, where the signed PDF arrives in a
                // posted encrypted payload. Any other value, including an empty one, selects the
                // path that stamps the PDF from a posted response XML.
                bool IsTorriRelCloud = (ssFunctions.GetKeyData("NSDL_ESIGN_MODE", "", 0).Trim() == "1");
                reference = (IsTorriRelCloud) ? "TorriRel" : "Protean";
                // Looks up the outgoing eSign call logged for this request type and id. The first
                // row supplies the earlier response and the hit time used whenever the outcome is
                // logged.
                ssDataTable dtApiCall = CommonFunctions.getApiCallsLog("OUT", "eSign", "", reference, "", reqType, reqId);
                if (dtApiCall.Rows.Count > 0)
                {
                    this.previousResponse = Convert.ToString(dtApiCall.Rows[0]["responseData"]);
                    this.serverHitTime = Convert.ToDateTime(dtApiCall.Rows[0]["hitTime"]).ToString("yyyy-MM-dd HH:mm:ss");
                }

                // With nothing logged, {} keeps every log body valid JSON, e.g.
                // {"previousResponse":{}, "status":"5", ...}.
                if (string.IsNullOrEmpty(previousResponse)) previousResponse = "{}";

                // Signing runs only on the first load, so a postback such as the download click
                // does not re-run it.
                if (!this.Page.IsPostBack)
                {
                    // Cleared first so the download handler cannot serve PDFs kept in Session from
                    // an earlier request. updateData refills them on success.
                    Session["ApplicationPDF"] = null;
                    Session["KRAPDF"] = null;
                    if (IsTorriRelCloud)
                    {
                        string pwd = "<ESIGN_AES_KEY>";
                        // A missing or empty dataContent form field leaves nothing to decrypt. In
                        // that case no signed file is written here and eSign_Final still runs.
                        string postdata = (Request.Form.GetValues("dataContent") == null) ? "" : Request.Form.GetValues("dataContent").FirstOrDefault();
                        if(!string.IsNullOrEmpty(postdata))
                        {
                            // The payload is AES-decrypted with a fixed password and parsed as
                            // dynamic JSON. Each field is read through JsonToString.
                            postdata = CommonFunctions.aesDecryptString(postdata, pwd);
                            var payload = JsonConvert.DeserializeObject<dynamic>(postdata);
                            string successS = CommonFunctions.JsonToString(payload["success"]);
                            // success counts as true for any casing of true, or for 1. Every other
                            // value, including empty, is treated as a failure.
                            var successB = (successS.ToUpper() == "true".ToUpper() || successS == "1");
                            string errCode = CommonFunctions.JsonToString(payload["errorCode"]);
                            string msg = CommonFunctions.JsonToString(payload["msg"]);
                            string encryptTempPDF = CommonFunctions.JsonToString(payload["encryptTempPDF"]);
                            string signedFinalPDF = CommonFunctions.JsonToString(payload["signedFinalPDF"]);
                            string fileName = CommonFunctions.JsonToString(payload["fileName"]);
                            this.esignCerSubject = CommonFunctions.JsonToString(payload["esignCerSubject"]);
                            this.esignUserName = CommonFunctions.JsonToString(payload["esignUserName"]);
                            this.esignAadhaar = CommonFunctions.JsonToString(payload["esignAadhaar"]);
                            if (!successB)
                            {
                                // On failure, msg holds Base64-encoded UTF-8 text. It is decoded,
                                // logged with status 5 and the signer fields, and written as the
                                // whole JSON response body. Response.End then stops the page, so
                                // eSign_Final never runs.
                                var msg_bytes = Convert.FromBase64String(msg);
                                string decodedMSG = Encoding.UTF8.GetString(msg_bytes);
                                // The message and signer fields are JSON-escaped and backslashes
                                // in the path are doubled, e.g. D:\a\b.pdf becomes D:\\a\\b.pdf
                                // inside the logged JSON.
                                var rtnResp = ", \"status\":\"5\", \"msg\":\"" + System.Web.HttpUtility.JavaScriptStringEncode(decodedMSG) + "\", \"pdfPath\":\"" + serverDestinationFilePath.Replace("\\", "\\\\") + "\", \"esignCerSubject\":\"" + System.Web.HttpUtility.JavaScriptStringEncode(this.esignCerSubject) + "\", \"esignUserName\":\"" + System.Web.HttpUtility.JavaScriptStringEncode(this.esignUserName) + "\", \"esignAadhaar\":\"" + System.Web.HttpUtility.JavaScriptStringEncode(this.esignAadhaar) + "\"}";
                                string responseData = "{\"previousResponse\":" + previousResponse + rtnResp;
                                CommonFunctions.SaveApiCallsResponseLog(reference, "eSign", "OUT", responseData, serverHitTime);

                                Response.Clear();
                                Response.ContentType = "application/json; charset=utf-8";
                                Response.Write(decodedMSG);
                                Response.End();
                                return;
                            }
                            // The Base64 signed PDF is written to the same _signedFinal path that
                            // eSign_Final builds and updateData reads. If the field is empty,
                            // nothing is written and updateData reads whatever file is already at
                            // that path.
                            if (!string.IsNullOrEmpty(signedFinalPDF))
                            {
                                string outputPdfPath = getFinalOutputPDFpath(serverDestinationFilePath, "_signedFinal");
                                byte[] byteArray = Convert.FromBase64String(signedFinalPDF);
                                File.WriteAllBytes(outputPdfPath, byteArray);
                            }
                        }
                    }
                    // On the XML path, the posted msg value is the eSign response XML handed on to
                    // the stampers. The cloud path passes an empty string.
                    string log_err = ((IsTorriRelCloud) ? "" : Request["msg"].ToString());
                    try
                    {
                        // NewSessionVars is called with the qsdata session id before eSign_Final,
                        // whose database and user lookups all go through ssApp.oApp.SessionVars.
                        CommonFunctions.NewSessionVars(cSessionid);
                        this.eSign_Final(log_err, eSignType, serverDestinationFilePath, reqType, reqId, IsTorriRelCloud);
                    }
                    catch (System.Threading.ThreadAbortException)
                    {
                        // The ThreadAbortException raised by Response.End or Response.Redirect is
                        // passed on, so a response that has already ended is not retried.
                        throw;
                    }
                    catch (Exception)
                    {
                        // Any other failure gets exactly one more attempt, with two one-second
                        // pauses around a fresh NewSessionVars call, unless a KRA redirect has
                        // already happened. A second failure propagates out of the page.
                        if (redirectToKRA) return;
                        System.Threading.Thread.Sleep(1000);
                        CommonFunctions.NewSessionVars(cSessionid);
                        System.Threading.Thread.Sleep(1000);
                        this.eSign_Final(log_err, eSignType, serverDestinationFilePath, reqType, reqId, IsTorriRelCloud);
                    }
                }
            }
        }
        /// <summary>
        /// Builds a sibling output path by appending the suffix to the file name without its
        /// extension and forcing .pdf. For example, D:\docs\form.pdf with _signedFinal gives
        /// D:\docs\form_signedFinal.pdf. The parts are joined with a backslash, and the result
        /// depends only on the inputs, which is how several methods agree on where the signed file
        /// lives.
        /// </summary>
        public string getFinalOutputPDFpath(string pdfPath, string outputPDFEndString = "_signedFinal")
        {
            string dirName = Path.GetDirectoryName(pdfPath);
            string fileName = Path.GetFileNameWithoutExtension(pdfPath);

            string serverDestinationDir = dirName;
            string outputPdfFileName = fileName + outputPDFEndString + ".pdf";
            return serverDestinationDir + "\\" + outputPdfFileName;
        }
        /// <summary>
        /// Resolves the requestor name and Aadhaar for the request type, then either reads the
        /// signed PDF already written by Page_Load (cloud) or stamps it from resp_xml. Request
        /// types outside the listed ones leave the name and reqAadhaar empty.
        /// </summary>
        private void eSign_Final(string resp_xml, string eSignType, string pdfPath, string reqType, string reqId, bool IsTorriRelCloud)
        {
            string esignBaseFolderPath = "";

            if (reqType == "CLOSURE" || reqType == "REKYCMOD" || reqType == "REKYCMODKRA" || reqType == "REACTIVATION" || reqType == "REACTIVATIONKRA" || reqType == "REKYC" || reqType == "REKYCKRA")
            {
                // For account-holder request types, the DESCR column of DLMAST for the session's
                // Subcd becomes cName downstream. That value is shown on the signature stamp and
                // compared with the signer's certificate name in updateData.
                esignBaseFolderPath = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("DLMAST"), "DESCR", "SUBCD = @subcd ",
                    new Dictionary<string, object> { { "@subcd", ssApp.oApp.SessionVars.Subcd } });
                string UID = "";
                // REKYC types prefer the Aadhaar stored on the request row. An empty result, or
                // any other type in this group, falls back to the UID column of DLAGREE for the
                // Subcd.
                if (reqType == "REKYC" || reqType == "REKYCKRA")
                {
                    UID = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("REKYC_REQUESTS"), "aadhaarNo", "requestId = @reqId ",
                        new Dictionary<string, object> { { "@reqId", reqId } });
                }
                if (string.IsNullOrEmpty(UID)) 
                    UID = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("DLAGREE"), "UID", "SUBCD = @subcd ",
                        new Dictionary<string, object> { { "@subcd", ssApp.oApp.SessionVars.Subcd } });
                reqAadhaar = eKYC.eKYCfunctions.getLast4digitsAadhaar(UID);
            }
            else if (reqType == "EKYC" || reqType == "EKYCKRA")
            {
                garvaNor.ssDataTable dtEkyc = eKYC.eKYCfunctions.getEkycRequestDt(reqId);
                // Joins the first, middle and last names. With an empty middle name the double
                // space is collapsed: A, empty, B gives "A  B" and then "A B".
                esignBaseFolderPath = (System.Convert.ToString(dtEkyc.Rows[0]["firstName"]).Trim() + " " + Convert.ToString(dtEkyc.Rows[0]["middleName"]).Trim() + " " + Convert.ToString(dtEkyc.Rows[0]["lastName"])).Replace("  ", " ").Trim();
                reqAadhaar = eKYC.eKYCfunctions.getLast4digitsAadhaar(Convert.ToString(dtEkyc.Rows[0]["aadhaar"]).Trim());
            }

            string dirName = Path.GetDirectoryName(pdfPath);
            string outputPdfPath = getFinalOutputPDFpath(pdfPath, "_signedFinal");

            // The cloud path has no XML to stamp, so it goes straight to updateData. It passes the
            // PDF's own folder where the XML path passes the configured base folder.
            if (IsTorriRelCloud)
                updateData(reqId, reqType, esignBaseFolderPath, dirName, outputPdfPath);
            else
                NSDLeSign_Final(resp_xml, eSignType, pdfPath, reqType, reqId, esignBaseFolderPath);
        }
        /// <summary>
        /// Prepares the stamp settings, runs the single or multi stamper on the response XML, and
        /// calls updateData only when the stamper reports a finished signed PDF. cName is the
        /// requestor name. The local esignBaseFolderPath holds the city printed as the stamp
        /// location.
        /// </summary>
        private void NSDLeSign_Final(string resp_xml, string eSignType, string pdfPath, string reqType, string reqId, string cName)
        {
            string esignBaseFolderPath = "";

            if (reqType == "REKYCMOD" || reqType == "REKYCMODKRA" || reqType == "CLOSURE" || reqType == "REACTIVATION" || reqType == "REACTIVATIONKRA" || reqType == "REKYC" || reqType == "REKYCKRA")
            {
                // The City value from DLMAST for the Subcd, or from EKYC_Address for eKYC, becomes
                // the location text on the stamp.
                esignBaseFolderPath = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("DLMAST"), "CITY", "SUBCD = @subcd ",
                    new Dictionary<string, object> { { "@subcd", ssApp.oApp.SessionVars.Subcd } });
            }
            else if (reqType == "EKYC" || reqType == "EKYCKRA")
            {
                esignBaseFolderPath = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("EKYC_Address"), "City", "ekycId= @reqId ", new Dictionary<string, object> { { "@reqId", reqId } });
            }

            // The KYC BASE_FOLDER entry of shrdbms_web.ini locates the eSignRequiredFiles folder,
            // which holds the stamper jars and tick.jpg.
            INIFile objINIFile = new INIFile("shrdbms_web.ini");
            // Multi is matched without regard to case. Any other eSign type, including an empty
            // one, uses the single-signature stamper.
            bool isMultiSign = (eSignType.ToLower() == "Multi".ToLower());
            string baseFolderPath = objINIFile.Read("KYC", "BASE_FOLDER");
            string base_esignFolder = CommonFunctions.getFolder(baseFolderPath + "\\eSignRequiredFiles");

            string tickImagePath = base_esignFolder + "\\tick.jpg";
            // serverTime and the empty coCode are handed unchanged to the stampers as their time
            // value and PDF password.
            int serverTime = 15;
            string log_err = string.Empty;
            string coCode = "";

            // log_err here is the reason text printed on the stamp, built from the request type.
            // For example, REKYCKRA with reactivationReq false gives "ReKyc Modification KRA". The
            // REKYC_REQUESTS row loaded here is kept in the shared field for the mail and WhatsApp
            // steps.
            if (reqType == "REKYC" || reqType == "REKYCKRA")
            {
                dtREKYC_REQUESTS = ssFunctions.getDataTable("REKYC_REQUESTS", "requestId=@reqId",
                    new Dictionary<string, object> { { "@reqId", reqId } });
                string txt_appType = Convert.ToBoolean(dtREKYC_REQUESTS.Rows[0]["reactivationReq"]) ? "Account Activation" : "Modification";
                log_err = "ReKyc " + txt_appType;
                if (reqType == "REKYCKRA") log_err += " KRA";
            }
            else if (reqType == "REKYCMOD")
            {
                log_err = "ReKyc Modification";
            }
            else if (reqType == "REKYCMODKRA")
            {
                log_err = "ReKyc Modification KRA";
            }
            else if (reqType == "CLOSURE")
            {
                // The closure reason appends the COLIST DESCR value fetched with key 01.
                log_err = "Account closure in " + ssApp.oApp.SessionVars.oDbEngine.GetSingleField(garvaNor.ssFunctions.GetDbTableName("COLIST"), "DESCR", "01");
            }
            else if (reqType == "EKYC")
            {
                log_err = "eKYC Account Opening";
            }
            else if (reqType == "EKYCKRA")
            {
                log_err = "eKYC Account Opening KRA";
            }
            else if (reqType == "REACTIVATION")
            {
                log_err = "Re activation account";
            }
            else if (reqType == "REACTIVATIONKRA")
            {
                log_err = "Re activation account KRA";
            }

            // Passed to the stampers as their numeric log_err flag, unlike the log_err string
            // above, which is the stamp reason.
            int log_err_saveInFile = 1;

            string dirName = Path.GetDirectoryName(pdfPath);
            string outputPdfPath = getFinalOutputPDFpath(pdfPath, "_signedFinal");

            bool isEsignCompleted = false;
            try
            {
                if (isMultiSign)
                {
                    isEsignCompleted = NSDLeSign_Final_Multi(resp_xml, reqType, baseFolderPath, pdfPath, 
                        tickImagePath, serverTime, cName, locationToShowOnSignatureStamp: esignBaseFolderPath, 
                        reasonForSign: log_err, pdfPassword: coCode, log_err: log_err_saveInFile);
                }
                else
                {
                    // Single signing needs per-request-type keys for the X and Y coordinates,
                    // width and height. A blank or non-numeric width or height throws in
                    // Convert.ToInt32 and ends up in the catch below.
                    string xCo_ordinates = garvaNor.ssFunctions.GetKeyData(reqType + "_X_COORDINATE", "", 0).Trim();
                    string yCo_ordinates = garvaNor.ssFunctions.GetKeyData(reqType + "_Y_COORDINATE", "", 0).Trim();
                    int signWidth = Convert.ToInt32(garvaNor.ssFunctions.GetKeyData(reqType + "_SIGN_WIDTH", "", 0).Trim());
                    int signHieght = Convert.ToInt32(garvaNor.ssFunctions.GetKeyData(reqType + "_SIGN_HIGHT", "", 0).Trim());

                    string pageLocation = garvaNor.ssFunctions.GetKeyData(reqType + "_PAGE_LOC", "", 0).Trim();
                    // The page count from getNumberOfPdfPages is the default stamp page, and a
                    // positive _PAGE_LOC key overrides it. For example, a 5-page PDF with PAGE_LOC
                    // 2 is stamped on page 2, while an empty value or 0 keeps page 5.
                    int numberOfPage = CommonFunctions.getNumberOfPdfPages(pdfPath);
                    if (!string.IsNullOrEmpty(pageLocation))
                    {
                        if (Convert.ToInt32(pageLocation) > 0)
                            numberOfPage = Convert.ToInt32(pageLocation);
                    }

                    string Jrebinfolderpath = objINIFile.Read("KYC", "Jrebinfolderpath");

                    isEsignCompleted = NSDLeSign_Final_Single(resp_xml, base_esignFolder, pdfPath, tickImagePath, 
                        xCo_ordinates, yCo_ordinates, serverTime, numberOfPage, cName, 
                        locationToShowOnSignatureStamp: esignBaseFolderPath, signatureWidth: signWidth, signatureHeight: signHieght, reasonForSign: log_err, 
                        pdfPassword: coCode, Jrebinfolderpath: Jrebinfolderpath, log_err: log_err_saveInFile);
                }

                // updateData reads outputPdfPath, the same file the stampers were waited on, so it
                // runs only after a true result.
                if (isEsignCompleted) updateData(reqId, reqType, cName, baseFolderPath, outputPdfPath);
            }
            catch(Exception ex)
            {
                // Exceptions from stamping or from updateData are logged with status 5, the
                // requestor name and the user, and the message is written to the page. An
                // exception caused by a KRA redirect returns here instead.
                if (redirectToKRA) return;
                string respStr = cName + " [" + ssApp.oApp.SessionVars.UserName + "] : Error: " + ex.Message;
                var rtnResp = ", \"status\":\"5\", \"msg\":\"" + respStr + "\", \"pdfPath\":\"" + outputPdfPath.Replace("\\", "\\\\") + "\", \"esignCerSubject\":\"" + esignCerSubject + "\", \"esignUserName\":\"" + esignUserName + "\", \"esignAadhaar\":\"" + esignAadhaar + "\"}";
                string responseData = "{\"previousResponse\":" + previousResponse + rtnResp;
                CommonFunctions.SaveApiCallsResponseLog(reference, "eSign", "OUT", responseData, serverHitTime);
                Response.Write(respStr);
            }
        }

        #region ::::::::::Single Sign eSign Code ::::::::::::::
        /// <summary>
        /// Checks the response XML status, saves the XML beside the PDF for the jar-based stamper,
        /// then waits for the stamper's _signedFinal.pdf to appear. Returns true only when that
        /// file exists. Every false return has already written an error to the response and the API
        /// log.
        /// </summary>
        private bool NSDLeSign_Final_Single(string resp_xml, string base_esignFolder, string pdfPath, string tickImagePath, string xCo_ordinates, string yCo_ordinates, int serverTime,
            int pageNumberToInsertSignatureStamp, string nameToShowOnSignatureStamp, string locationToShowOnSignatureStamp, string reasonForSign, int signatureWidth, int signatureHeight, string pdfPassword, string Jrebinfolderpath, int log_err)
        {

            string esignJarPath = base_esignFolder + @"\Runnable2_eSign2.1_Single.jar";

            string dirName = Path.GetDirectoryName(pdfPath);
            string fileName = Path.GetFileNameWithoutExtension(pdfPath);

            string serverDestinationDir = dirName;

            Pkcs7pdfEsign p = new Pkcs7pdfEsign();
            XmlDocument xmlDoc = new XmlDocument();
            // With XmlResolver set to null, loading the response XML resolves no external
            // resources.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(resp_xml);
            XmlElement root = xmlDoc.DocumentElement;
            // Any status attribute other than 1 is a signing failure. The errCode and errMsg
            // attributes go to the API log and to a text log in the PDF folder, and the
            // HTML-encoded message is written to the response.
            if (root.Attributes != null && root.Attributes["status"].Value != "1")
            {
                string respStr = nameToShowOnSignatureStamp + " [" + ssApp.oApp.SessionVars.UserName + "] : errCode: " + root.Attributes["errCode"].Value + " & Error Message: " + root.Attributes["errMsg"].Value;
                var rtnResp = ", \"status\":\"5\", \"msg\":\"" + System.Web.HttpUtility.JavaScriptStringEncode(respStr) + "\", \"pdfPath\":\"" + pdfPath.Replace("\\", "\\\\") + "\", \"esignCerSubject\":\"" + System.Web.HttpUtility.JavaScriptStringEncode(esignCerSubject) + "\", \"esignUserName\":\"" + System.Web.HttpUtility.JavaScriptStringEncode(esignUserName) + "\", \"esignAadhaar\":\"" + System.Web.HttpUtility.JavaScriptStringEncode(esignAadhaar) + "\"}";
                string responseData = "{\"previousResponse\":" + previousResponse + rtnResp;
                CommonFunctions.SaveApiCallsResponseLog(reference, "eSign", "OUT", responseData, serverHitTime);
                p.WriteTextFileLog("errCode: " + root.Attributes["errCode"].Value + " & Error Message: " + root.Attributes["errMsg"].Value, "log", dirName);
                Response.Write(Server.HtmlEncode(respStr));
                return false;
            }
            else
            {
                // The stamper receives the XML by file path, so it is written as
                // <name>_responseXML.txt in the PDF folder, the same path the call below builds
                // again.
                string outXMLLocation = dirName + @"\" + fileName + @"_responseXML.txt";

                System.IO.File.WriteAllText(outXMLLocation, resp_xml);

                ///Final PDF
                string outputPdfPath = p.stampSignOnDocument(pdfPath, esignJarPath, tickImagePath, xCo_ordinates, yCo_ordinates, dirName + @"\" + fileName + @"_responseXML.txt",
                    serverTime, pageNumberToInsertSignatureStamp, nameToShowOnSignatureStamp, locationToShowOnSignatureStamp, reasonForSign,
                    signatureWidth, signatureHeight, pdfPassword, serverDestinationDir, Jrebinfolderpath, log_err);
                // Waits up to 30 checks one second apart, about 30 seconds, for the signed file.
                // The loop just stops at the limit, and the existence check below decides the
                // outcome.
                int cnt = 0;
                while (!File.Exists(serverDestinationDir + @"\" + fileName + @"_signedFinal.pdf"))
                {
                    cnt++;
                    System.Threading.Thread.Sleep(1000);
                    if (cnt == 30)
                    {
                        break;
                    }
                }
                // Signer details come from the certificate in the response XML. CN becomes the
                // user name, and T becomes the value compared with the requestor Aadhaar in
                // updateData.
                esignCerSubject = CommonFunctions.getProteanEsignSubject(xmlDoc);
                esignUserName = CommonFunctions.getProteanEsignCertificateAttribute(esignCerSubject, "CN");
                esignAadhaar = CommonFunctions.getProteanEsignCertificateAttribute(esignCerSubject, "T");
                var respString = "";
                // A missing output file is reported with the XML's errCode and errMsg attributes
                // and logged in the PDF folder.
                if (!File.Exists(serverDestinationDir + @"\" + fileName + @"_signedFinal.pdf"))
                {
                    if (root.Attributes != null)
                    {
                        respString = nameToShowOnSignatureStamp + " [" + ssApp.oApp.SessionVars.UserName + "] : errCode: " + root.Attributes["errCode"].Value + " & Error Message: " + root.Attributes["errMsg"].Value;
                        p.WriteTextFileLog("errCode: " + root.Attributes["errCode"].Value + " & Error Message: " + root.Attributes["errMsg"].Value, "log", dirName);
                    }
                    else
                    {
                        respString = nameToShowOnSignatureStamp + " [" + ssApp.oApp.SessionVars.UserName + "] : Sonmething is wrong unable to create and sign final PDF ";
                    }
                }

                // A non-empty respString means failure. It is written to the page and logged with
                // status 5 before returning false.
                if (!string.IsNullOrEmpty(respString))
                {
                    Response.Write(respString);
                    var rtnResp = ", \"status\":\"5\", \"msg\":\"" + respString + "\", \"pdfPath\":\"" + pdfPath.Replace("\\", "\\\\") + "\", \"esignCerSubject\":\"" + esignCerSubject + "\", \"esignUserName\":\"" + esignUserName + "\", \"esignAadhaar\":\"" + esignAadhaar + "\"}";
                    string responseData = "{\"previousResponse\":" + previousResponse + rtnResp;
                    CommonFunctions.SaveApiCallsResponseLog(reference, "eSign", "OUT", responseData, serverHitTime);
                    return false;
                }            
                
                return true;
            }
        }

        #endregion

        #region ::::::::::Multi Sign eSign Code ::::::::::::::
        /// <summary>
        /// Same flow as the single path, but it uses the multi-signature jar and the coordinates
        /// file from qsdata instead of fixed coordinates, and it also treats an empty output file
        /// as a failure.
        /// </summary>
        private bool NSDLeSign_Final_Multi(string responseXml, string reqType, string baseFolderPath, string pdfPath, string tickImagePath, int serverTime,
            string nameToShowOnSignatureStamp, string locationToShowOnSignatureStamp, string reasonForSign, string pdfPassword, int log_err)
        {

            string base_esignFolder = CommonFunctions.getFolder(baseFolderPath + @"\eSignRequiredFiles");
            string esignJarPath = base_esignFolder + @"\v1.4_RunnableMultiO.jar";

            string dirName = Path.GetDirectoryName(pdfPath);
            string fileName = Path.GetFileNameWithoutExtension(pdfPath);

            string serverDestinationDir = dirName;
           
            // The response XML is saved before its status is checked, so the file exists even for
            // failed responses. StreamWriter.WriteLine adds a trailing newline.
            string respXmlFilePath = dirName + @"\" + fileName + @"_ResponseXml.txt";
            using (StreamWriter xmlFile2 = new StreamWriter(respXmlFilePath, false))
            {
                xmlFile2.WriteLine(responseXml);
                xmlFile2.Close();
            }
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(responseXml);
            XmlElement root = xmlDoc.DocumentElement;
            Esign e = new Esign();
            // A status other than 1 logs errCode and errMsg through Esign.WriteLog and the API
            // log, then returns false without stamping.
            if (root.Attributes != null && root.Attributes["status"].Value != "1")
            {
                e.WriteLog("errCode: " + root.Attributes["errCode"].Value + " & Error Message: " + root.Attributes["errMsg"].Value, 1, dirName);
                string respStr = nameToShowOnSignatureStamp + " [" + ssApp.oApp.SessionVars.UserName + "] : errCode: " + root.Attributes["errCode"].Value + " & Error Message: " + root.Attributes["errMsg"].Value;
                var rtnResp = ", \"status\":\"5\", \"msg\":\"" + System.Web.HttpUtility.JavaScriptStringEncode(respStr) + "\", \"pdfPath\":\"" + pdfPath.Replace("\\", "\\\\") + "\", \"esignCerSubject\":\"" + System.Web.HttpUtility.JavaScriptStringEncode(esignCerSubject) + "\", \"esignUserName\":\"" + System.Web.HttpUtility.JavaScriptStringEncode(esignUserName) + "\", \"esignAadhaar\":\"" + System.Web.HttpUtility.JavaScriptStringEncode(esignAadhaar) + "\"}";
                string responseData = "{\"previousResponse\":" + previousResponse + rtnResp;
                CommonFunctions.SaveApiCallsResponseLog(reference, "eSign", "OUT", responseData, serverHitTime);
                Response.Write(Server.HtmlEncode(respStr));
                return false;
            }
            else
            {
                ///Final PDF
                string pdfOutput = e.stampSignOnDocument(pdfPath, esignJarPath, tickImagePath, respXmlFilePath,
                    serverTime, nameToShowOnSignatureStamp, locationToShowOnSignatureStamp, reasonForSign, pdfPassword, serverDestinationDir, coordinatesPath, log_err);

                string finalPdfPath = "";
                if (serverDestinationDir == "")
                    finalPdfPath = dirName + @"\" + fileName + @"_signedFinal.pdf";
                else
                    finalPdfPath = serverDestinationDir + @"\" + fileName + @"_signedFinal.pdf";

                // Polls up to 30 times at one-second intervals for the signed file before the
                // checks below.
                var cnt = 0;
                while (!System.IO.File.Exists(finalPdfPath))
                {
                    cnt++;
                    System.Threading.Thread.Sleep(1000);
                    if (cnt == 30)
                    {
                        break;
                    }
                }
                esignCerSubject = CommonFunctions.getProteanEsignSubject(xmlDoc);
                esignUserName = CommonFunctions.getProteanEsignCertificateAttribute(esignCerSubject, "CN");
                esignAadhaar = CommonFunctions.getProteanEsignCertificateAttribute(esignCerSubject, "T");
                var respString = "";
                // Either a missing file or a zero-length file counts as a failed signing.
                if (!System.IO.File.Exists(finalPdfPath) || (System.IO.File.Exists(finalPdfPath) && System.IO.File.ReadAllBytes(finalPdfPath).Length == 0))
                {
                    if (root.Attributes != null)
                    {
                        respString = nameToShowOnSignatureStamp + " [" + ssApp.oApp.SessionVars.UserName + "] : errCode: " + root.Attributes["errCode"].Value + " & Error Message: " + root.Attributes["errMsg"].Value;
                        e.WriteLog("errCode: " + root.Attributes["errCode"].Value + " & Error Message: " + root.Attributes["errMsg"].Value, 1, dirName);
                    }
                    else
                    {
                        respString = nameToShowOnSignatureStamp + " [" + ssApp.oApp.SessionVars.UserName + "] : Sonmething is wrong unable to create and sign final PDF ";
                    }
                }

                if (!string.IsNullOrEmpty(respString))
                {
                    Response.Write(respString);
                    var rtnResp = ", \"status\":\"5\", \"msg\":\"" + respString + "\", \"pdfPath\":\"" + pdfPath.Replace("\\", "\\\\") + "\", \"esignCerSubject\":\"" + esignCerSubject + "\", \"esignUserName\":\"" + esignUserName + "\", \"esignAadhaar\":\"" + esignAadhaar + "\"}";
                    string responseData = "{\"previousResponse\":" + previousResponse + rtnResp;
                    CommonFunctions.SaveApiCallsResponseLog(reference, "eSign", "OUT", responseData, serverHitTime);
                    return false;
                }

                return true;
            }
        }
        #endregion
        /// <summary>
        /// Checks the signer against the requestor and logs the result. On success it stores the
        /// signed PDF on the request row and in Session according to reqType, redirecting where
        /// another signing page follows. Mail and WhatsApp go out only when the request was not
        /// already processed and no redirect happened.
        /// </summary>
        private void updateData(string reqId, string reqType, string cName, string baseFolderPath, string pdfFilePath)
        {
            bool isDownloaded = false;
            byte[] bytes = File.ReadAllBytes(pdfFilePath);
            // The PDF bytes are turned into a string with Encoding.Default for the signedPDF
            // columns and Session. btnDownloadClick_Click turns it back into bytes with the same
            // encoding.
            string signedPDFEncodingDefault = Encoding.Default.GetString(bytes);
            bool IsSamePerson = CommonFunctions.IsSamePersonName(cName, this.esignUserName);
            var eSignSuccessMsg = "PDF signed successfully";
            var mainStatus = "1";
            // When either Aadhaar value is blank, the check falls back to IsSamePersonName, and a
            // mismatch gives status 3. With both present, only the trimmed signer value is
            // compared: a requestor value of 1234 passes against a signer value of 1234 and gives
            // status 2 against 5678, and the name is not checked.
            if (string.IsNullOrWhiteSpace(reqAadhaar) || string.IsNullOrWhiteSpace(this.esignAadhaar))
            {
                if (!IsSamePerson)
                {
                    eSignSuccessMsg = "eSign validation failed. The eSigner name ('" + this.esignUserName.ToUpper() + "') does not match the application requestor's name ('" + cName.Trim().ToUpper() + "'). The signed document has been rejected.";
                    mainStatus = "3";
                }
            }
            else if (reqAadhaar != this.esignAadhaar.Trim())
            {
                eSignSuccessMsg = "eSign validation failed. The eSigner Aadhaar ('" + this.esignAadhaar.Trim() + "') does not match the application requestor's Aadhaar ('" + reqAadhaar + "'). The signed document has been rejected.";
                mainStatus = "2";
            }

            // The outcome is logged for every status, so rejected signings also appear in the API
            // log together with the signed PDF path.
            string responseData = "{\"status\":\"" + mainStatus + "\", \"msg\":\"" + System.Web.HttpUtility.JavaScriptStringEncode(eSignSuccessMsg) + "\", \"pdfPath\":\"" + pdfFilePath.Replace("\\", "\\\\") + "\", \"esignCerSubject\":\"" + System.Web.HttpUtility.JavaScriptStringEncode(this.esignCerSubject) + "\", \"esignUserName\":\"" + System.Web.HttpUtility.JavaScriptStringEncode(this.esignUserName) + "\", \"esignAadhaar\":\"" + System.Web.HttpUtility.JavaScriptStringEncode(this.esignAadhaar) + "\"}";
            CommonFunctions.SaveApiCallsResponseLog(reference, "eSign", "OUT", responseData, serverHitTime);

            // A rejected signing only writes the message. No table, Session value or notification
            // is touched.
            if (mainStatus != "1")
            {
                Response.Write(eSignSuccessMsg);
            }
            else
            {
                if (reqType == "CLOSURE")
                {
                    garvaNor.ssDataFilter dtf = new garvaNor.ssDataFilter();
                    dtf.TableName = "REKYC_CLOSURE";
                    dtf.AddWhere("closureId=@reqId");
                    var dt = dtf.getDataTable(new Dictionary<string, object> { { "@reqId", reqId } }, true);

                    // isDownloaded is read from the status before it is overwritten with 1. A
                    // status already 1 or 2 marks a repeat, such as a reload after success, and
                    // the repeat then skips mail and WhatsApp.
                    isDownloaded = (new[] { "1", "2" }.Contains(Convert.ToString(dt.Rows[0]["status"])));
                    dt.ssReplace("signedPDF", signedPDFEncodingDefault);
                    dt.ssReplace("status", 1);
                    dt.ssUpdate();
                    this.divmsg.Visible = true;
                    this.spanMsg.InnerHtml = "Your account closure request has been recorded successfully.";
                    Session["ApplicationPDF"] = signedPDFEncodingDefault;
                }
                else if (reqType == "REKYCMOD")
                {
                    // isKRA compares the stored text with "True". A KRA request keeps its status
                    // and goes on to the KRA documents page. Any other request is completed with
                    // status 1.
                    bool isKRA = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("REKYCMOD_REQUESTS"), "isKRA", "requestId=@reqId",
                        new Dictionary<string, object> { { "@reqId", reqId } }) == "True";
                    garvaNor.ssDataFilter dtf = new garvaNor.ssDataFilter();
                    dtf.TableName = "REKYCMOD_REQUESTS";
                    dtf.AddWhere("requestId=@reqId");
                    var dt = dtf.getDataTable(new Dictionary<string, object> { { "@reqId", reqId } }, true);
                    isDownloaded = (new[] { "1", "2" }.Contains(Convert.ToString(dt.Rows[0]["status"])));
                    dt.ssReplace("signedPDF", signedPDFEncodingDefault);
                    dt.ssReplace("isKRA", isKRA);
                    Session["ApplicationPDF"] = signedPDFEncodingDefault;

                    if (!isKRA)
                    {
                        dt.ssReplace("status", 1);
                    }
                    dt.ssUpdate();

                    if (isKRA)
                    {
                        // The flag must be set before Response.Redirect, because the exception
                        // that ends the response would otherwise be treated as a signing failure
                        // by the catch blocks.
                        redirectToKRA = true;
                        string url = "~/ReKYC/kraDocuments.aspx?qsdata=" + eKYC.eKYCfunctions.getQSdata(reqId + "####" + cSessionid + "####" + pdfFilePath, true);
                        Response.Redirect(url);
                        return;
                    }
                    else
                    {
                        this.divmsg.Visible = true;
                        this.spanMsg.InnerHtml = "Your ReKyc Modification request [#" + reqId + "] has been recorded successfully.";
                    }
                }
                else if (reqType == "REKYCMODKRA")
                {
                    garvaNor.ssDataFilter dtf = new garvaNor.ssDataFilter();
                    dtf.TableName = "REKYCMOD_REQUESTS";
                    dtf.AddWhere("requestId=@reqId");
                    var dt = dtf.getDataTable(new Dictionary<string, object> { { "@reqId", reqId } }, true);
                    isDownloaded = (new[] { "1", "2" }.Contains(Convert.ToString(dt.Rows[0]["status"])));
                    // The KRA step puts the application PDF stored by the earlier step into
                    // ApplicationPDF and the new file into KRAPDF, so both download buttons work.
                    // It also saves the new file to KRA_signedPDF and completes the request.
                    Session["ApplicationPDF"] = Convert.ToString(dt.Rows[0]["signedPDF"]);
                    Session["KRAPDF"] = signedPDFEncodingDefault;
                    dt.ssReplace("KRA_signedPDF", signedPDFEncodingDefault);
                    dt.ssReplace("status", 1);
                    dt.ssUpdate();
                    this.divmsg.Visible = true;
                    this.spanMsg.InnerHtml = "Your ReKyc Modification request [#" + reqId + "] has been recorded successfully.";
                }
                else if (reqType == "EKYC")
                {
                    garvaNor.ssDataTable dt = eKYC.eKYCfunctions.getEkycRequestDt(reqId);
                    isDownloaded = (new[] { "1", "2" }.Contains(Convert.ToString(dt.Rows[0]["status"])));
                    // The eKYC application PDF is stored without changing the status, and the user
                    // is sent on to sign the KRA PDF. Returning here leaves mail and WhatsApp to
                    // the EKYCKRA step.
                    dt.ssReplace("signedPDF", signedPDFEncodingDefault);
                    dt.ssUpdate();
                    Session["ApplicationPDF"] = signedPDFEncodingDefault;
                    
                    string url = "~/eKYC/eSignKRA.aspx?qsdata=" + eKYC.eKYCfunctions.getQSdata(reqId + "####" + pdfFilePath, true);
                    Response.Redirect(url);
                    return;
                }
                else if (reqType == "EKYCKRA")
                {
                    garvaNor.ssDataTable dt = eKYC.eKYCfunctions.getEkycRequestDt(reqId);
                    isDownloaded = (new[] { "1", "2" }.Contains(Convert.ToString(dt.Rows[0]["status"])));
                    Session["ApplicationPDF"] = Convert.ToString(dt.Rows[0]["signedPDF"]);
                    Session["KRAPDF"] = signedPDFEncodingDefault;
                    dt.ssReplace("KRA_signedPDF", signedPDFEncodingDefault);
                    dt.ssReplace("status", 1);
                    dt.ssUpdate();
                    this.divmsg.Visible = true;
                    this.spanMsg.InnerHtml = "Your eKyc request [#" + reqId + "] has been recorded successfully.";
                }
                else if (reqType == "REACTIVATION")
                {
                    garvaNor.ssDataTable dt = ssFunctions.getDataTable("REACT_REQUESTS", "requestId=@reqId",
                        new Dictionary<string, object> { { "@reqId", reqId } });
                    isDownloaded = (new[] { "1", "2" }.Contains(Convert.ToString(dt.Rows[0]["status"])));
                    // Reactivation follows the eKYC pattern: the application PDF is stored, then
                    // the user goes to the reactivation KRA signing page with no notification yet.
                    dt.ssReplace("signedPDF", signedPDFEncodingDefault);
                    dt.ssUpdate();
                    Session["ApplicationPDF"] = signedPDFEncodingDefault;

                    string url = "~/ReActivation/eSignKRA.aspx?qsdata=" + eKYC.eKYCfunctions.getQSdata(reqId + "####" + pdfFilePath, true);
                    Response.Redirect(url);
                    return;
                }
                else if (reqType == "REACTIVATIONKRA")
                {
                    garvaNor.ssDataTable dt = ssFunctions.getDataTable("REACT_REQUESTS", "requestId=@reqId",
                        new Dictionary<string, object> { { "@reqId", reqId } });
                    isDownloaded = (new[] { "1", "2" }.Contains(Convert.ToString(dt.Rows[0]["status"])));
                    Session["ApplicationPDF"] = Convert.ToString(dt.Rows[0]["signedPDF"]);
                    Session["KRAPDF"] = signedPDFEncodingDefault;
                    dt.ssReplace("KRA_signedPDF", signedPDFEncodingDefault);
                    dt.ssReplace("status", 1);
                    dt.ssUpdate();
                    this.divmsg.Visible = true;
                    this.spanMsg.InnerHtml = "Your account reactivation request [#" + reqId + "] has been recorded successfully.";
                }
                else if (reqType == "REKYC")
                {
                    // The row is reloaded here so generateMail and sendWhatsAppMsg have it on the
                    // cloud path too, where NSDLeSign_Final never ran.
                    dtREKYC_REQUESTS = ssFunctions.getDataTable("REKYC_REQUESTS", "requestId=@reqId",
                        new Dictionary<string, object> { { "@reqId", reqId } });
                    isDownloaded = (new[] { "1", "2" }.Contains(Convert.ToString(dtREKYC_REQUESTS.Rows[0]["status"])));
                    bool reactivation = Convert.ToBoolean(dtREKYC_REQUESTS.Rows[0]["reactivationReq"]);

                    string updateChanges = Convert.ToString(dtREKYC_REQUESTS.Rows[0]["changes"]);
                    bool isKRAChanges = eKYC.ReKYCFunctions.isKRAChanges(updateChanges);

                    Session["ApplicationPDF"] = signedPDFEncodingDefault;
                    dtREKYC_REQUESTS.ssReplace("signedPDF", signedPDFEncodingDefault);
                    // Only when the recorded changes need no KRA update is the request completed
                    // with status 1. Otherwise the PDF is saved and the KRA signing page follows.
                    if (!isKRAChanges)
                    {
                        dtREKYC_REQUESTS.ssReplace("status", 1);
                        dtREKYC_REQUESTS.ssUpdate();
                        this.divmsg.Visible = true;
                        this.spanMsg.InnerHtml = "Your account " + (reactivation ? "Reactivation" : "Modification") +
                            " request [#" + reqId + "] has been recorded successfully.";
                    }
                    else
                    {
                        dtREKYC_REQUESTS.ssUpdate();
                        string url = "~/ReKYC/eSignKRA.aspx?qsdata=" + eKYC.eKYCfunctions.getQSdata(reqId + "####" + pdfFilePath, true);
                        Response.Redirect(url);
                        return;
                    }
                }
                else if (reqType == "REKYCKRA")
                {
                    dtREKYC_REQUESTS = ssFunctions.getDataTable("REKYC_REQUESTS", "requestId=@reqId",
                        new Dictionary<string, object> { { "@reqId", reqId } });
                    isDownloaded = (new[] { "1", "2" }.Contains(Convert.ToString(dtREKYC_REQUESTS.Rows[0]["status"])));
                    bool reactivation = Convert.ToBoolean(dtREKYC_REQUESTS.Rows[0]["reactivationReq"]);
                    // Completes the REKYC pair. The earlier application PDF goes to
                    // ApplicationPDF, and this file goes to KRAPDF and KRA_signedPDF with status
                    // 1.
                    Session["ApplicationPDF"] = Convert.ToString(dtREKYC_REQUESTS.Rows[0]["signedPDF"]);
                    Session["KRAPDF"] = signedPDFEncodingDefault;
                    dtREKYC_REQUESTS.ssReplace("KRA_signedPDF", signedPDFEncodingDefault);
                    dtREKYC_REQUESTS.ssReplace("status", 1);
                    dtREKYC_REQUESTS.ssUpdate();
                    this.divmsg.Visible = true;
                    this.spanMsg.InnerHtml = "Your account " + (reactivation ? "Reactivation" : "Modification") +
                        " request [#" + reqId + "] has been recorded successfully.";
                }

                // Shows the requestor name together with the logged-in user, or with the request
                // id when Session holds no user name.
                if (string.IsNullOrEmpty(ssApp.oApp.SessionVars.UserName))
                    this.spanName.InnerHtml = cName + " [" + reqId + "]";
                else
                    this.spanName.InnerHtml = cName + " [" + ssApp.oApp.SessionVars.UserName + "]";

                // Notifications go out only on the first completion of a request, as decided by
                // isDownloaded above.
                if (!isDownloaded)
                {
                    generateMail(reqId, cName, reqType, baseFolderPath, signedPDFEncodingDefault, pdfFilePath);
                    sendWhatsAppMsg(reqType, reqId);
                }
            }
        }

        /// <summary>
        /// Sends a template WhatsApp message whose two body values are the customer name and the
        /// request id, in that order. It does nothing without the whatsapp licence.
        /// </summary>
        private void sendWhatsAppMsg(string reqType, string reqId)
        {
            if (!TorriRelAPI.MetaAPIController.IsLicenseAvailable("whatsapp")) return;

            string custName = "";
            string custMobile = "";
            string whatsappTmpl = "";

            // Account-holder types take the name from DLMAST and the mobile from MAILMAST, whose
            // id is C followed by the Subcd; for example, Subcd 100 gives C100.
            if (reqType == "CLOSURE" || reqType == "REKYC" || reqType == "REKYCKRA" || reqType == "REKYCMOD"
                || reqType == "REKYCMODKRA" || reqType == "REACTIVATION" || reqType == "REACTIVATIONKRA")
            {
                whatsappTmpl = (reqType == "CLOSURE") ? (whatsappTmpl = "wap_rekyc_closure") : "wap_rekyc_modification";

                custName = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("DLMAST"), "DESCR", "SUBCD = @subcd ",
                    new Dictionary<string, object> { { "@subcd", ssApp.oApp.SessionVars.Subcd } });
                custMobile = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("MAILMAST"), "mobileno", "id = @id ",
                    new Dictionary<string, object> { { "@id", "C" + ssApp.oApp.SessionVars.Subcd } });
            }
            else if (reqType == "EKYC" || reqType == "EKYCKRA")
            {
                whatsappTmpl = "wap_ekyc_esign";
                garvaNor.ssDataTable dt = eKYC.eKYCfunctions.getEkycRequestDt(reqId);
                custName = (System.Convert.ToString(dt.Rows[0]["firstName"]).Trim() + " " + Convert.ToString(dt.Rows[0]["middleName"]).Trim() + " " + Convert.ToString(dt.Rows[0]["lastName"])).Replace("  ", " ").Trim();
                custMobile = Convert.ToString(dt.Rows[0]["mobile"]).Trim();
            }

            // REKYC types switch to the reactivation template when reactivationReq is true and
            // prefer the mobile on the request row. They read dtREKYC_REQUESTS, which updateData
            // loaded earlier.
            if (reqType == "REKYC" || reqType == "REKYCKRA")
            {
                bool isReactivation = Convert.ToBoolean(dtREKYC_REQUESTS.Rows[0]["reactivationReq"]);
                string reqMobile = Convert.ToString(dtREKYC_REQUESTS.Rows[0]["mobile"]).Trim();
                custMobile = string.IsNullOrEmpty(reqMobile) ? custMobile : reqMobile;
                whatsappTmpl = !isReactivation ? "wap_rekyc_modification" : (whatsappTmpl = "wap_rekyc_reactivation");
            }

            // Reactivation types always take the mobile from the REACT_REQUESTS row, even when it
            // is empty.
            if (reqType == "REACTIVATION" || reqType == "REACTIVATIONKRA")
            {
                whatsappTmpl = "wap_rekyc_reactivation";
                garvaNor.ssDataTable dt = ssFunctions.getDataTable("REACT_REQUESTS", "requestId=@reqId",
                        new Dictionary<string, object> { { "@reqId", reqId } });
                custMobile = Convert.ToString(dt.Rows[0]["mobile"]).Trim();
            }

            // A request type outside both groups leaves the recipient and template empty, and the
            // send is still attempted.
            var ssWhatsAppMsg = new TorriRelAPI.WhatsappMessage();
            ssWhatsAppMsg.to = custMobile;
            ssWhatsAppMsg.type = "template";
            ssWhatsAppMsg.template = whatsappTmpl;
            ssWhatsAppMsg.addBodyText(custName);
            ssWhatsAppMsg.addBodyText(reqId);
            ssWhatsAppMsg.SendMessage();
        }
        /// <summary>
        /// Builds and sends the confirmation mail with the signed PDF attached. The recipient comes
        /// from MAILMAST or the eKYC row, and a non-empty email on the REKYC or reactivation
        /// request row replaces it.
        /// </summary>
        private void generateMail(string reqId, string cName, string reqType, string baseFolderPath, string signedPDFEncodingDefault, string pdfFilePath)
        {
            string fileName = System.IO.Path.GetFileName(pdfFilePath);
            string cEMail = "";

            if (reqType == "CLOSURE" || reqType == "REKYC" || reqType == "REKYCKRA" || reqType == "REKYCMOD"
                || reqType == "REKYCMODKRA" || reqType == "REACTIVATION" || reqType == "REACTIVATIONKRA")
            {
                cEMail = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("MAILMAST"),
                    "email", "id = @id ", new Dictionary<string, object> { { "@id", "C" + ssApp.oApp.SessionVars.Subcd } });
            }
            else if (reqType == "EKYC" || reqType == "EKYCKRA")
            {
                garvaNor.ssDataTable dt = eKYC.eKYCfunctions.getEkycRequestDt(reqId);
                cName = (System.Convert.ToString(dt.Rows[0]["firstName"]).Trim() + " " + Convert.ToString(dt.Rows[0]["middleName"]).Trim() + " " + Convert.ToString(dt.Rows[0]["lastName"])).Replace("  ", " ").Trim();
                cEMail = Convert.ToString(dt.Rows[0]["email"]).Trim();
            }

            if (reqType == "REKYC" || reqType == "REKYCKRA")
            {
                string reqEmail = Convert.ToString(dtREKYC_REQUESTS.Rows[0]["email"]).Trim();
                cEMail = string.IsNullOrEmpty(reqEmail) ? cEMail : reqEmail;
            }

            if (reqType == "REACTIVATION" || reqType == "REACTIVATIONKRA")
            {
                garvaNor.ssDataTable dt = ssFunctions.getDataTable("REACT_REQUESTS", "requestId=@reqId",
                        new Dictionary<string, object> { { "@reqId", reqId } });
                string reqEmail = Convert.ToString(dt.Rows[0]["email"]).Trim();
                cEMail = string.IsNullOrEmpty(reqEmail) ? cEMail : reqEmail;
            }

            garvaNor.ssGenerateMail mail = new garvaNor.ssGenerateMail();
            // The sender name is the COLIST descr for the session's company code.
            mail.cSenderName = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("COLIST"),
                "descr", "CO=@co", new Dictionary<string, object> { { "@co", ssApp.oApp.SessionVars.Co } });

            if (reqType == "REKYCMOD" || reqType == "REKYCMODKRA")
            {
                mail.cSubject = "Request for ReKyc Modification - #" + reqId;
                mail.cBodyText = getReKycModificationContent(reqId, baseFolderPath, cName);
            }
            else if (reqType == "CLOSURE")
            {
                mail.cSubject = "Request for Account Closure - #" + reqId;
                mail.cBodyText = getAccountClosureContent(reqId, baseFolderPath, cName);
            }
            else if (reqType == "EKYC" || reqType == "EKYCKRA")
            {
                mail.cSubject = "Account opening request - #" + reqId;
                mail.cBodyText = geteKycContent(reqId, baseFolderPath, cName);
            }
            else if (reqType == "REACTIVATION" || reqType == "REACTIVATIONKRA")
            {
                mail.cSubject = "Account reactivation request - #" + reqId;
                mail.cBodyText = getReactivationContent(reqId, baseFolderPath, cName);
            }
            else if (reqType == "REKYC" || reqType == "REKYCKRA")
            {
                bool reactivation = Convert.ToBoolean(dtREKYC_REQUESTS.Rows[0]["reactivationReq"]);
                if (reactivation)
                    mail.cSubject = "Account reactivation request - #" + reqId;
                else
                    mail.cSubject = "Request for Account Modification - #" + reqId;
                mail.cBodyText = reactivation ? getReactivationContent(reqId, baseFolderPath, cName) : getReKycModificationContent(reqId, baseFolderPath, cName);
            }

            mail.cTo = cEMail;
            mail.dDate = Convert.ToDateTime(garvaNor.ssFunctions.GetServerDateTime(false));
            mail.cId = ssApp.oApp.SessionVars.Co;
            mail.cIdType = "Client";
            mail.cIdName = cName;
            mail.cUser = ssApp.oApp.SessionVars.UserCode;

            // KRA types also attach the application PDF, whose name is found by removing
            // _KRADocuments. For example, 77_KRADocuments_signedFinal.pdf also attaches
            // 77_signedFinal.pdf from the same folder.
            if ((reqType == "REKYCMODKRA") || (reqType == "EKYCKRA") || (reqType == "REACTIVATIONKRA") || reqType == "REKYCKRA")
            {
                mail.AddAttachment(fileName.Replace("_KRADocuments", ""), pdfFilePath.Replace("_KRADocuments", ""), "", false);
            }
            // The just-signed PDF is attached for every request type and the mail is generated at
            // once.
            mail.AddAttachment(fileName, pdfFilePath, "", false);
            mail.GenerateInstantMail();
        }

        /// <summary>
        /// Fills the closure template's requestId, BrokerName and Name placeholders. The broker
        /// name is the COLIST descr for the session company, and the name is upper-cased.
        /// </summary>
        private string getAccountClosureContent(string closureId, string baseFolderPath, string cName)
        {
            string bodyText = eKYC.eKYCfunctions.replaceTemplateVar(eKYC.eKYCfunctions.getMsgTemplate("CLOSURE_FORM_SUBMIT", false), "requestId", closureId);
            bodyText = eKYC.eKYCfunctions.replaceTemplateVar(bodyText, "BrokerName", ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("COLIST"),
                "descr", "CO=@co", new Dictionary<string, object> { { "@co", ssApp.oApp.SessionVars.Co } }));
            bodyText = eKYC.eKYCfunctions.replaceTemplateVar(bodyText, "Name", cName.ToUpper());

            return bodyText;
        }
        /// <summary>
        /// Fills the modification template's placeholders the same way as the closure mail.
        /// </summary>
        private string getReKycModificationContent(string requestId, string baseFolderPath, string cName)
        {
            string bodyText = eKYC.eKYCfunctions.replaceTemplateVar(eKYC.eKYCfunctions.getMsgTemplate("REKYC_FORM_SUBMIT_RE", false), "requestId", requestId);
            bodyText = eKYC.eKYCfunctions.replaceTemplateVar(bodyText, "BrokerName", ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("COLIST"),
                "descr", "CO=@co", new Dictionary<string, object> { { "@co", ssApp.oApp.SessionVars.Co } }));
            bodyText = eKYC.eKYCfunctions.replaceTemplateVar(bodyText, "Name", cName.ToUpper());

            return bodyText;
        }
        /// <summary>
        /// Fills the eKYC mail template the same way as the closure mail, with requestId replaced
        /// once more after the name.
        /// </summary>
        private string geteKycContent(string requestId, string baseFolderPath, string cName)
        {
            string bodyText = eKYC.eKYCfunctions.replaceTemplateVar(eKYC.eKYCfunctions.getMsgTemplate("EKYC_FORM_SUBMIT_RES", false), "requestId", requestId);
            bodyText = eKYC.eKYCfunctions.replaceTemplateVar(bodyText, "BrokerName", ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("COLIST"),
                "descr", "CO=@co", new Dictionary<string, object> { { "@co", ssApp.oApp.SessionVars.Co } }));
            bodyText = eKYC.eKYCfunctions.replaceTemplateVar(bodyText, "Name", cName.ToUpper());
            bodyText = eKYC.eKYCfunctions.replaceTemplateVar(bodyText, "requestId", requestId);

            return bodyText;
        }
        /// <summary>
        /// Fills the reactivation mail template the same way as the eKYC body.
        /// </summary>
        private string getReactivationContent(string requestId, string baseFolderPath, string cName)
        {
            string bodyText = eKYC.eKYCfunctions.replaceTemplateVar(eKYC.eKYCfunctions.getMsgTemplate("REACT_FORM_SUBMIT_RE", false), "requestId", requestId);
            bodyText = eKYC.eKYCfunctions.replaceTemplateVar(bodyText, "BrokerName", ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("COLIST"),
                "descr", "CO=@co", new Dictionary<string, object> { { "@co", ssApp.oApp.SessionVars.Co } }));
            bodyText = eKYC.eKYCfunctions.replaceTemplateVar(bodyText, "Name", cName.ToUpper());
            bodyText = eKYC.eKYCfunctions.replaceTemplateVar(bodyText, "requestId", requestId);

            return bodyText;
        }
        /// <summary>
        /// Serves the stored application or KRA PDF as a download. The Session text is turned back
        /// into bytes, written to a time-stamped temp file beside the request PDF, streamed to the
        /// client and deleted.
        /// </summary>
        protected void btnDownloadClick_Click(object sender, EventArgs e)
        {
            // A timestamp down to the millisecond keeps temp names apart. For example, form.pdf
            // gives form_signedFinal__temp_ followed by the timestamp and then .pdf.
            string dir_subFix = "_temp_" + System.DateTime.Now.ToString("ddMMyyyyHHmmssfff");
            string outputPdfPath = "";
            byte[] bytes = null;

            // The hidden field selects the KRA PDF. Otherwise, or when Session holds no KRA PDF,
            // the application PDF is served, and when neither is present nothing is sent.
            if (hdnBtnDownloadClicked.Value == "KRA" && !string.IsNullOrEmpty(Convert.ToString(Session["KRAPDF"])))
            {
                outputPdfPath = getFinalOutputPDFpath(reqPdfFullPath, "_signedFinal_" + dir_subFix);
                bytes = System.Text.Encoding.Default.GetBytes(Convert.ToString(Session["KRAPDF"]));
            }
            else if (!string.IsNullOrEmpty(Convert.ToString(Session["ApplicationPDF"])))
            {
                // Every occurrence of KRA is removed from the request path to name the application
                // file.
                outputPdfPath = getFinalOutputPDFpath(reqPdfFullPath.Replace("KRA", ""), "_signedFinal_" + dir_subFix);
                bytes = System.Text.Encoding.Default.GetBytes(Convert.ToString(Session["ApplicationPDF"]));
            }
            if (!string.IsNullOrEmpty(outputPdfPath) && bytes != null)
            {
                string filename = Path.GetFileName(outputPdfPath).Trim();
                File.WriteAllBytes(outputPdfPath, bytes);
                Response.Clear();
                Response.ContentType = "application/octet-stream";
                Response.AddHeader("Content-Disposition", "attachment; filename=\"" + filename + "\"");
                try
                {
                    // WriteFile with true reads the file into memory first, so the finally block
                    // can delete it even though Response.End ends the request with an exception.
                    Response.WriteFile(outputPdfPath, true);
                    Response.End();
                }
                finally
                {
                    File.Delete(outputPdfPath);
                }
            }
        }

    }
}
