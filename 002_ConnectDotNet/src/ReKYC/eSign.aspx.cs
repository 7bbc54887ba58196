/*
 * Drives the final signing step of a client's re-KYC or reactivation request. Page load checks
 * that every step named in the request's comma-separated changes list has its data, redirecting to
 * the first incomplete step, and only then shows the terms. The continue button works in three
 * modes set by a hidden value. Mode 0 fills a Word template with master and request data, converts
 * it to PDF, stamps the photo and signature and appends uploaded documents. Later posts either
 * download that PDF or add a stock stamp and forward to pdfEsign.aspx. Session carries Pdfpath,
 * coordinatesPath, documentLastPageNo and addDDPI between posts, so mode 0 must run before modes 1
 * and 2.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using garvaNor;
using System.Net.Mime;
using System.Text;
using System.Text.RegularExpressions;
using Connect_DotNet.eKYC;
using static Connect_DotNet.eKYC.eKYCconst;
using static Connect_DotNet.eKYC.eKYCfunctions;
using static Connect_DotNet.eKYC.ReKYCFunctions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading;
using System.Data.SqlClient;
using System.Drawing.Imaging;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PdfSharp.Drawing;
using System.Security.Policy;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;
namespace Connect_DotNet.ReKYC
{
    public partial class eSign : System.Web.UI.Page
    {
        /// <summary>
        /// Id of the client's open request, read from REKYC_REQUESTS by Page_Load and again by
        /// generatePDF. Every per-request table lookup, temp file name and stamp claim in this
        /// class uses it. Page_Load runs before the click handler on every post, so it is filled by
        /// the time the handler runs.
        /// </summary>
        private string requestId = "";
        /// <summary>
        /// Runs on every request, postbacks included, and always before btnContinueClick_Click, so
        /// its redirects also guard the button. It loads the client's non-closed request (status
        /// other than 2) and sets which earlier-step links are visible. It then checks, step by
        /// step, that the data each listed change needs exists, redirecting to the first step that
        /// is missing. Only when every check passes does it build the terms text.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // The modal starts hidden on each load; the mode-0 branch of the click handler shows
            // it again after a PDF is built.
            divMainModalContent.Style.Add("display", "none");

            #region Job Variables
            // Rows[0] is used throughout, so if the client has more than one non-closed request,
            // the first row returned is the one taken.
            ssDataTable dtREKYC_REQUESTS = ssFunctions.getDataTable("REKYC_REQUESTS", "subcd='" + sqlValue(ssApp.oApp.SessionVars.Subcd) + "' AND status<>2", "");
            // Without a request row, the session's client master table or a client code, nothing
            // below can work, so the client goes back to ConfirmDetails.aspx.
            // Response.Redirect(url) ends the response, so the return after it is never reached.
            if (dtREKYC_REQUESTS.Rows.Count < 1 || Session["dtMast"] == null || string.IsNullOrEmpty(ssApp.oApp.SessionVars.Subcd))
            {
                Response.Redirect("ConfirmDetails.aspx");
                return;
            }
            requestId = Convert.ToString(dtREKYC_REQUESTS.Rows[0]["requestId"]);
            string step = Convert.ToString(dtREKYC_REQUESTS.Rows[0]["step"]).Trim();
            bool isReactivationReq = Convert.ToBoolean(dtREKYC_REQUESTS.Rows[0]["reactivationReq"]);
            string changes = Convert.ToString(dtREKYC_REQUESTS.Rows[0]["changes"]);
            string status = Convert.ToString(dtREKYC_REQUESTS.Rows[0]["status"]);
            string fetchDataFrom = Convert.ToString(dtREKYC_REQUESTS.Rows[0]["fetchDataFrom"]).Trim();
            // A reactivation is treated as KRA-affecting whatever the changes list holds.
            // generatePDF, replaceWordVariables and insertFilesintoPDF repeat this same rule.
            bool isKRAChanges = isReactivationReq || ReKYCFunctions.isKRAChanges(changes);

            // The link back to parameter selection shows only while status is 0 or 3; generatePDF
            // sets status 0, so the link stays visible after a PDF has been built.
            if (status == "0" || status == "3") hlinkChooseParameters.Style.Add("display", "block"); else hlinkChooseParameters.Style.Add("display", "none");
            // changes is matched on exact comma-split entries, so 'Mobile,Email' shows this link
            // but an entry written ' Email' with a leading space would not match. Every Contains
            // check in the class uses this same exact matching.
            if ((changes.Split(',').Contains("Mobile") || changes.Split(',').Contains("Email")) || isReactivationReq) hlinkContact.Style.Add("display", "block"); else hlinkContact.Style.Add("display", "none");
            if (isKRAChanges && fetchDataFrom == "DigiLocker") hlinkDigiLocker.Style.Add("display", "block"); else hlinkDigiLocker.Style.Add("display", "none");
            if (isKRAChanges && fetchDataFrom == "Manually" && (changes.Split(',').Contains("Address") || changes.Split(',').Contains("DOB"))) hlinkManuallyProcessing.Style.Add("display", "block"); else hlinkManuallyProcessing.Style.Add("display", "none");
            // Label for the manual-processing link: 'Address|DOB' when both are listed and
            // 'Address' when only the address is. Every other case gets 'DOB', including when the
            // link itself is hidden.
            if (isKRAChanges && fetchDataFrom == "Manually" && (changes.Split(',').Contains("Address") && changes.Split(',').Contains("DOB"))) spanManuallyProcessing.InnerHtml = "Address|DOB"; else if (isKRAChanges && fetchDataFrom == "Manually" && changes.Split(',').Contains("Address")) spanManuallyProcessing.InnerHtml = "Address"; else spanManuallyProcessing.InnerHtml = "DOB";
            if (isKRAChanges) hlinkCapturePhoto.Style.Add("display", "block"); else hlinkCapturePhoto.Style.Add("display", "none");
            if (changes.Split(',').Contains("Income")) hlinkIncomeProfile.Style.Add("display", "block"); else hlinkIncomeProfile.Style.Add("display", "none");
            if (changes.Split(',').Contains("Segments")) hlinkTradingPreference.Style.Add("display", "block"); else hlinkTradingPreference.Style.Add("display", "none");
            if (changes.Split(',').Contains("Bank")) hlinkBankDetails.Style.Add("display", "block"); else hlinkBankDetails.Style.Add("display", "none");
            if (changes.Split(',').Contains("Nomination")) hlinkNomination.Style.Add("display", "block"); else hlinkNomination.Style.Add("display", "none");
            if (changes.Split(',').Contains("DP") || changes.Split(',').Contains("DDPI")) hlinkDematAccount.Style.Add("display", "block"); else hlinkDematAccount.Style.Add("display", "none");
            if (changes.Split(',').Contains("Authorized Representative")) hlinkAuthorizedRepresentative.Style.Add("display", "block"); else hlinkAuthorizedRepresentative.Style.Add("display", "none");
            // The upload-documents step is always shown, because the signature file is checked for
            // every request below.
            hlinkUploadDocuments.Style.Add("display", "block");
            #endregion

            // A Mobile or Email change requires both the new mobile and new email columns to be
            // filled, even when only one of them is changing. If either is empty, the contact step
            // is reopened.
            if ((changes.Split(',').Contains("Mobile") || changes.Split(',').Contains("Email")) && (string.IsNullOrEmpty(Convert.ToString(dtREKYC_REQUESTS.Rows[0]["mobile"]).Trim()) || string.IsNullOrEmpty(Convert.ToString(dtREKYC_REQUESTS.Rows[0]["email"]).Trim())))
            {
                Response.Redirect(ReKYCFunctions.getRedirectPage("contact"));
                return;
            }

            // An Address change needs a REKYC_Address row. When DOB is also listed, it needs a
            // non-empty DOB as well. If either is missing, the client is routed according to
            // fetchDataFrom.
            if (changes.Split(',').Contains("Address"))
            {
                ssDataTable dtREKYC_Address = ssFunctions.getDataTable("REKYC_Address", "requestId='" + sqlValue(requestId) + "'");
                if (dtREKYC_Address.Rows.Count < 1 || (changes.Split(',').Contains("DOB") && CommonFunctions.isDateTimeEmpty(Convert.ToString(dtREKYC_REQUESTS.Rows[0]["DOB"]))))
                {
                    // Manual entry goes back to the manual processing page. Any other source value
                    // is rewritten to DigiLocker and saved before the DigiLocker step is opened,
                    // so the stored source matches the page the client lands on.
                    if (fetchDataFrom == "Manually")
                    {
                        Response.Redirect(ReKYCFunctions.getRedirectPage("manuallyProcessing"));
                        return;
                    }
                    else
                    {
                        dtREKYC_REQUESTS.ssReplace("fetchDataFrom", "DigiLocker");
                        dtREKYC_REQUESTS.ssUpdate();
                        Response.Redirect(ReKYCFunctions.getRedirectPage("DigiLockerKYC"));
                        return;
                    }

                }
            }
            else if (changes.Split(',').Contains("DOB") && CommonFunctions.isDateTimeEmpty(Convert.ToString(dtREKYC_REQUESTS.Rows[0]["DOB"])))
            {
                // Same routing as the address branch, here for a DOB change without an Address
                // change while no date is stored yet.
                if (fetchDataFrom == "Manually")
                {
                    Response.Redirect(ReKYCFunctions.getRedirectPage("manuallyProcessing"));
                    return;
                }
                else
                {
                    dtREKYC_REQUESTS.ssReplace("fetchDataFrom", "DigiLocker");
                    dtREKYC_REQUESTS.ssUpdate();
                    Response.Redirect(ReKYCFunctions.getRedirectPage("DigiLockerKYC"));
                    return;
                }
            }


            // An empty income or the value '0.00' counts as unset. All remaining Page_Load checks
            // sit in the else block, so an income redirect skips them.
            if (changes.Split(',').Contains("Income") && (string.IsNullOrEmpty(Convert.ToString(dtREKYC_REQUESTS.Rows[0]["annualIncome"]).Trim()) || Convert.ToString(dtREKYC_REQUESTS.Rows[0]["annualIncome"]).Trim() == "0.00"))
            {
                Response.Redirect(ReKYCFunctions.getRedirectPage("IncomeProfile"));
            }
            else
            {
                // Each block below reopens the step whose table has no row for this request. The
                // order of these checks decides which step the client reaches first when several
                // are incomplete.
                if (changes.Split(',').Contains("Segments"))
                {
                    ssDataTable dtREKYC_SEGMENTS = ssFunctions.getDataTable("REKYC_SEGMENTS", "requestId='" + sqlValue(requestId) + "'");
                    if (dtREKYC_SEGMENTS.Rows.Count < 1)
                    {
                        Response.Redirect(ReKYCFunctions.getRedirectPage("TradingPreference"));
                        return;
                    }
                }

                if (changes.Split(',').Contains("Bank"))
                {
                    ssDataTable dtREKYC_Banks = ssFunctions.getDataTable("REKYC_Banks", "requestId='" + sqlValue(requestId) + "'");
                    if (dtREKYC_Banks.Rows.Count < 1)
                    {
                        Response.Redirect(ReKYCFunctions.getRedirectPage("BankDetails"));
                        return;
                    }
                }

                if (changes.Split(',').Contains("Nomination"))
                {
                    ssDataTable dtREKYC_Nominees = ssFunctions.getDataTable("REKYC_Nominees", "requestId='" + sqlValue(requestId) + "'");
                    if (dtREKYC_Nominees.Rows.Count < 1)
                    {
                        Response.Redirect(ReKYCFunctions.getRedirectPage("Nomination"));
                        return;
                    }
                }

                if (changes.Split(',').Contains("DP"))
                {
                    ssDataTable dtREKYC_DP = ssFunctions.getDataTable("REKYC_DP", "requestId='" + sqlValue(requestId) + "'");
                    if (dtREKYC_DP.Rows.Count < 1)
                    {
                        Response.Redirect(ReKYCFunctions.getRedirectPage("DematAccount"));
                        return;
                    }
                }

                // DDPI is a flag on the request row rather than a child table, so a listed DDPI
                // change with the flag still false counts as unfinished.
                if (changes.Split(',').Contains("DDPI") && !Convert.ToBoolean(dtREKYC_REQUESTS.Rows[0]["DDPI"]))
                {
                    Response.Redirect(ReKYCFunctions.getRedirectPage("DematAccount"));
                    return;
                }

                if (changes.Split(',').Contains("Authorized Representative"))
                {
                    ssDataTable dtREKYC_AUTHREP = ssFunctions.getDataTable("REKYC_AUTHREP", "requestId='" + sqlValue(requestId) + "'");
                    if (dtREKYC_AUTHREP.Rows.Count < 1)
                    {
                        Response.Redirect(ReKYCFunctions.getRedirectPage("AuthorizedRepresentative"));
                        return;
                    }
                }

                #region getting Uploaded document files
                // Everything defaults to empty, so a request with no REKYC_documents row fails the
                // checks below instead of throwing.
                string signatureFileContent = "";
                string signatureFileName = "";
                string capturePhotoFileContent = "";
                string capturePhotoFileName = "";
                string AadhaarFileContent = "";
                string AadhaarFileName = "";
                string panFileContent = "";
                string panFileName = "";
                string incomePrfFileContent = "";
                string incomePrfFileName = "";
                ssDataTable dtREKYC_documents = ssFunctions.getDataTable("REKYC_documents", "requestId='" + sqlValue(requestId) + "'");
                // Only the first documents row for the request is read.
                if (dtREKYC_documents.Rows.Count > 0)
                {
                    signatureFileContent = Convert.ToString(dtREKYC_documents.Rows[0]["signatureFileContent"]);
                    signatureFileName = Convert.ToString(dtREKYC_documents.Rows[0]["signatureFileName"]).Trim();
                    capturePhotoFileName = Convert.ToString(dtREKYC_documents.Rows[0]["capturePhotoFileName"]).Trim();
                    capturePhotoFileContent = Convert.ToString(dtREKYC_documents.Rows[0]["capturePhotoFileContent"]);
                    AadhaarFileName = Convert.ToString(dtREKYC_documents.Rows[0]["AadhaarFileName"]).Trim();
                    AadhaarFileContent = Convert.ToString(dtREKYC_documents.Rows[0]["AadhaarFileContent"]);
                    panFileName = Convert.ToString(dtREKYC_documents.Rows[0]["panFileName"]).Trim();
                    panFileContent = Convert.ToString(dtREKYC_documents.Rows[0]["panFileContent"]);
                    incomePrfFileName = Convert.ToString(dtREKYC_documents.Rows[0]["IncomePrfFileName"]).Trim();
                    incomePrfFileContent = Convert.ToString(dtREKYC_documents.Rows[0]["IncomePrfFileContent"]);
                }
                #endregion

                // KRA-affecting requests need both the Aadhaar file and the PAN file, each with a
                // name and content. Manual requests go to the upload page. Any other source is
                // switched to DigiLocker and saved, as in the address branch.
                if (isKRAChanges && (string.IsNullOrEmpty(AadhaarFileContent) || string.IsNullOrEmpty(AadhaarFileName) || string.IsNullOrEmpty(panFileContent) || string.IsNullOrEmpty(panFileName)))
                {
                    if (fetchDataFrom == "Manually")
                        Response.Redirect(ReKYCFunctions.getRedirectPage("uploadDocuments"));
                    else
                    {
                        dtREKYC_REQUESTS.ssReplace("fetchDataFrom", "DigiLocker");
                        dtREKYC_REQUESTS.ssUpdate();
                        Response.Redirect(ReKYCFunctions.getRedirectPage("DigiLockerKYC"));
                    }
                    return;
                }
                else if (string.IsNullOrEmpty(signatureFileContent) || string.IsNullOrEmpty(signatureFileName) || (changes.Split(',').Contains("Income") && (string.IsNullOrEmpty(incomePrfFileName) || string.IsNullOrEmpty(incomePrfFileContent))))
                {
                    // Reached when the signature is missing, or when an Income change lacks its
                    // first proof file. This applies to every request, whether KRA-affecting or
                    // not.
                    Response.Redirect(ReKYCFunctions.getRedirectPage("uploadDocuments"));
                    return;
                }
                else if (isKRAChanges && (string.IsNullOrEmpty(capturePhotoFileName) || string.IsNullOrEmpty(capturePhotoFileContent)))
                {
                    // The photo check comes after the upload checks, so a client missing both is
                    // sent to the upload page first.
                    Response.Redirect(ReKYCFunctions.getRedirectPage("takePhoto"));
                    return;
                }


                #region getting IPV document files
                string videoFileName = "";
                string videoContent = "";
                // The IPV row is read for every request, but its content is only enforced below
                // for reactivation.
                ssDataTable dtREKYC_IPV = ssFunctions.getDataTable("REKYC_IPV", "requestId='" + sqlValue(requestId) + "'");
                if (dtREKYC_IPV.Rows.Count > 0)
                {
                    videoFileName = Convert.ToString(dtREKYC_IPV.Rows[0]["videoFileName"]).Trim();
                    videoContent = Convert.ToString(dtREKYC_IPV.Rows[0]["videoFileContent"]).Trim();
                }
                // Only reactivation requests need a recorded IPV video; a plain modification
                // passes even with no video stored.
                if (isReactivationReq && (string.IsNullOrEmpty(videoFileName) || string.IsNullOrEmpty(videoContent)))
                {
                    Response.Redirect(ReKYCFunctions.getRedirectPage("IPV"));
                    return;
                }
                #endregion

                // When nomination is not being changed, the client must already have a saved
                // nominee or an opt-out date in DLAGREE2. If neither exists, Nomination is
                // appended to changes, saved, and the step opened. The next visit then checks
                // REKYC_Nominees instead.
                if (!changes.Split(',').Contains("Nomination"))
                {
                    // cDbName prefixes the table with the client database name, using the '..'
                    // form.
                    string NomOptOutDt = ssCon.Db().GetSingleField(ssCon.vars().cDbName + "..DLAGREE2", "NomOptOutDt", "SUBCD='" + sqlValue(ssApp.oApp.SessionVars.Subcd) + "'").Trim();
                    DataTable dtPresentNomineesTable = getPresentNomineesTable();
                    if(CommonFunctions.isDateTimeEmpty(NomOptOutDt) && dtPresentNomineesTable.Rows.Count <1)
                    {
                        changes += ",Nomination";
                        dtREKYC_REQUESTS.ssReplace("changes", changes);
                        dtREKYC_REQUESTS.ssUpdate();
                        Response.Redirect(ReKYCFunctions.getRedirectPage("Nomination"));
                        return;
                    }
                }

                #region Agreement creating part
                // Builds the terms shown on the page. The PDF itself comes from a separate Word
                // template filled in generatePDF.
                string DescrName = ssApp.oApp.SessionVars.oDbEngine.GetSingleField(ssFunctions.GetDbTableName("DLMAST"), "DESCR", "SUBCD = '" + sqlValue(ssApp.oApp.SessionVars.Subcd) + "' ").Trim().ToUpper();
                // Reactivation requests use the REACT_TERMS template and all others use
                // REKYC_TERMS. replaceHTMLTemplateHEADBODY is applied before the variable
                // replacements that follow.
                String htmlTemplateForBody = eKYCfunctions.replaceHTMLTemplateHEADBODY(eKYCfunctions.getMsgTemplate(isReactivationReq? "REACT_TERMS" : "REKYC_TERMS", false));
                htmlTemplateForBody = eKYCfunctions.replaceTemplateVar(htmlTemplateForBody,"requestId", requestId);
                htmlTemplateForBody = eKYCfunctions.replaceTemplateVar(htmlTemplateForBody, "Name", DescrName);
                // The broker name comes from the company row with CO '01' in the admin database.
                htmlTemplateForBody = eKYCfunctions.replaceTemplateVar(htmlTemplateForBody, "BrokerName", ssCon.Db().GetSingleField(ssCon.vars().AdminDbName + "..COLIST", "DESCR", "CO='01'").Trim());
                divtermsandconditionsHTML.InnerHtml = htmlTemplateForBody;
                #endregion
            }

        }
        /// <summary>
        /// One handler serves three actions, chosen by hdnBtnContinueClicked. '0' builds the PDF
        /// and opens the modal; '1' downloads it; '2' stamps it when needed and forwards to
        /// pdfEsign.aspx. Modes 1 and 2 read Session values written by an earlier mode-0 post.
        /// </summary>
        protected void btnContinueClick_Click(object sender, EventArgs e)
        {
            if (hdnBtnContinueClicked.Value == "0")
            {
                // Latitude, longitude and timestamp are posted from the browser, then printed in
                // the PDF and saved on the request. If any of the three is missing, no PDF is
                // built and a reload prompt is shown instead.
                if (string.IsNullOrEmpty(hdnLatitude.Value) || string.IsNullOrEmpty(hdnLongitude.Value) || string.IsNullOrEmpty(hdnTimestamp.Value))
                {
                    // Messages are a title and a body joined by '####'; every hdnMsgModalOpen
                    // value in this class uses that layout.
                    hdnMsgModalOpen.Value = "Error: Location permission denied" + "####" + "Please allow location permission to access your current location.";
                    divMainModalContent.Style.Add("display", "none");
                    divReloadPage.Style.Add("display", "block");
                    return;
                }
                // generatePDF may redirect or leave an error in hdnMsgModalOpen; if it returns,
                // the modal is shown either way.
                generatePDF();
                divMainModalContent.Style.Add("display", "block");
            }

            // generatePDF never changes the hidden value, so after a mode-0 post neither of the
            // branches below runs.
            if (hdnBtnContinueClicked.Value == "1")
            {
                // Clears the buffered page output so only the file bytes are sent. The
                // octet-stream type with an attachment disposition makes the browser save the file
                // as preview.pdf.
                Response.Clear();
                Response.ContentType = "application/octet-stream";
                Response.AddHeader("Content-Disposition", "attachment; filename=\"preview.pdf\"");
                Response.WriteFile(CommonFunctions.getSessionToString(Session["Pdfpath"], false));
                // Response.End stops the page from rendering after the file has been written.
                Response.End();
            }
            else if (hdnBtnContinueClicked.Value == "2")
            {
                string Pdfpath = CommonFunctions.getSessionToString(Session["Pdfpath"], true);
                string esignCoordinatesPath = CommonFunctions.getSessionToString(Session["coordinatesPath"], true);
                // A false return means stamping failed and its message is already in
                // hdnMsgModalOpen, so the page re-renders without forwarding.
                if (!addStamptoPDF(Pdfpath))
                    return;

                // The request id, PDF path and coordinates file path travel to pdfEsign.aspx as
                // one '####'-joined string tagged REKYC. The string goes through getQSdata and is
                // then URL-encoded for the query string.
                string redirectUrl = "~/ReKYC/pdfEsign.aspx?qsdata=" + HttpUtility.UrlEncode(eKYCfunctions.getQSdata("REKYC"+"####"+ requestId + "####" + Pdfpath + "####" + esignCoordinatesPath,true));
                Response.Redirect(redirectUrl);
            }
        }
        /// <summary>
        /// Adds one stock stamp PDF to the built document when EKYC_USE_SSTOCK_DDPI is enabled and
        /// the request adds DDPI. It frees stale claims, picks and claims a stamp row, writes its
        /// stored PDF to a temp file and inserts it into Pdfpath. A lost claim race, or a stamp
        /// that breaks insertion, makes the method call itself to try another stamp. True means
        /// stamped or not needed; false means an error message was set.
        /// </summary>
        bool addStamptoPDF(string Pdfpath)
        {
            String ModuleID = "EKYC";
            String KeyField = "EKYC_USE_SSTOCK_DDPI";
            String SubKeyField = "";
            String LockedBy = "";
            DateTime? LockedTime = null;
            // The property defaults to 'NO'; any value other than 'NO', in any letter case, turns
            // stamping on.
            if (ssFunctions.GetSysProp(ModuleID, KeyField, SubKeyField, LockedBy, LockedTime, "NO").Trim().ToUpper() == "NO".ToUpper())
                return true;

            // generatePDF sets addDDPI; if it is absent, Convert.ToBoolean reads null as false and
            // stamping is skipped.
            if (!Convert.ToBoolean(Session["addDDPI"]))
                return true;

            #region release stamp
            // Returns stamps claimed for REKYC to stock when their request is still open (status 0
            // or 3) and is either this request or dated more than four hours ago. generatePDF sets
            // this request to status 0, so its own earlier claim is also released before a new
            // stamp is chosen.
            string sql = "UPDATE " + ssConnApp.oApp.cDbName + "..StampStock \r\n" +
                          "SET LUsed=0, UsedFor='', UserDocId='' \r\n" +
                          "WHERE LUsed=1 AND UsedFor='REKYC' \r\n" +
                          "AND UserDocId in (" +
                          "select requestId from " + ssConnApp.oApp.cDbName + "..REKYC_REQUESTS " +
                          "where (status in (0,3) AND requestId='" + sqlValue(requestId) + "') " +
                          "OR (status in (0,3) AND DATEADD(HOUR, -4, GETDATE())>date) )";

            SqlCommand myCmd = new SqlCommand(sql, ssConnApp.oApp.oDbEngine.oConnection);
            myCmd.ExecuteNonQuery();
            #endregion

            #region checking stamp available? (checks on ssConnApp)
            // First looks for a non-corrupted stamp already tied to this request, then falls back
            // to the first unused non-corrupted stamp. 'Top 1 *' limits the fallback to one row.
            ssDataTable dtStamp = ssFunctions.getDataTable("stampstock", "UsedFor='REKYC' AND UserDocId='" + sqlValue(requestId) + "' AND corrupted=0", "");
            if (dtStamp.Rows.Count < 1)
                dtStamp = ssFunctions.getDataTable("stampstock", "LUsed=0 AND corrupted=0", "Top 1 *");
            if (dtStamp.Rows.Count < 1)
            {
                hdnMsgModalOpen.Value = "Error in stamping" + "####" + "Stamp not available in stamps stock! PDF document without stamping not accepted.";
                return false;
            }
            string stampPDF = Convert.ToString(dtStamp.Rows[0]["PDF"]).Trim();
            string serialNo = Convert.ToString(dtStamp.Rows[0]["SerialNo"]).Trim();
            // Claims the chosen stamp with a guarded update that succeeds only if the stamp is
            // still unused or already held by this request. Two requests that picked the same
            // serial number cannot both get an updated row.
            SqlCommand claimCmd = new SqlCommand("UPDATE " + ssConnApp.oApp.cDbName + "..StampStock SET LUsed=1, UsedFor='REKYC', UserDocId=@requestId " +
                "WHERE SerialNo=@serialNo AND corrupted=0 AND (LUsed=0 OR (UsedFor='REKYC' AND UserDocId=@requestId))", ssConnApp.oApp.oDbEngine.oConnection);
            claimCmd.Parameters.AddWithValue("@requestId", requestId);
            claimCmd.Parameters.AddWithValue("@serialNo", serialNo);
            // Zero rows updated means another request claimed this serial between the select and
            // the update, so the method starts again and picks another stamp.
            if (claimCmd.ExecuteNonQuery() < 1)
                return addStamptoPDF(Pdfpath);
            #endregion
            string eKYCbasePath = CommonFunctions.getWebIniValue("KYC", "BASE_FOLDER");
            // Stamp files go to the ReActivation temp folder under the KYC BASE_FOLDER setting
            // read through getWebIniValue.
            string baseffPath = eKYCbasePath + @"\ReActivation\temp";
            

            string stampPDFName = baseffPath + "\\" + serialNo + ".PDF";
            // The stamp PDF is stored as text and turned back into bytes with Encoding.Default,
            // the same conversion every stored file in this class goes through. The file is named
            // after the serial number, so a retry with the same stamp overwrites it.
            System.IO.File.WriteAllBytes(stampPDFName, Encoding.Default.GetBytes(stampPDF));

            String ModuleID1 = "EKYC";
            String KeyField1 = "REKYC_DDPI_STAMP_PAGENO";
            String SubKeyField1 = "";
            String LockedBy1 = "";
            DateTime? LockedTime1 = null;

            // REKYC_DDPI_STAMP_PAGENO gives a fixed insertion page. A blank value or '0' means the
            // form's last page, which insertFilesintoPDF recorded in Session, is used instead.
            string requiredStampPageNoInpdfPath = ssFunctions.GetSysProp(ModuleID1, KeyField1, SubKeyField1, LockedBy1, LockedTime1, "0").Trim();
            // A non-numeric property value makes Convert.ToInt32 throw here, before the try block.
            int dpdPageNo = string.IsNullOrEmpty(requiredStampPageNoInpdfPath.Trim()) ? 0 : Convert.ToInt32(requiredStampPageNoInpdfPath.Trim());
            try
            {
                #region stamp pdf and save to pdfpath
                // Example: property 0 and documentLastPageNo 9 give dpdPageNo 9, which is passed
                // to insertOtherPDFpagesIntoPDF. If both are 0, the whole stamp PDF is merged
                // through insertPDFintoPDF instead.
                if (dpdPageNo == 0)
                    dpdPageNo = Session["documentLastPageNo"] != null ? Convert.ToInt32(Session["documentLastPageNo"]) : 0;
                if(dpdPageNo==0)
                    pdfModification.insertPDFintoPDF(Pdfpath, stampPDFName, "", "");
                else
                    pdfModification.insertOtherPDFpagesIntoPDF(Pdfpath, stampPDFName, dpdPageNo, 0, "");
                #endregion
            }
            catch (Exception ex)
            {
                // If the main PDF can no longer be opened exclusively and read, the failure is
                // reported as the document's. Otherwise the stamp is treated as the cause.
                if (!isPdfUsable(Pdfpath))
                {
                    hdnMsgModalOpen.Value = "Error in stamping" + "####" + "PDF document could not be stamped! " + ex.Message;
                    return false;
                }
                // Marks this stamp corrupted and stores the full error text, so neither lookup
                // above picks it again, then retries with the next stamp.
                dtStamp.ssReplace("corrupted", true);
                dtStamp.ssReplace("corruptExMsg", CommonFunctions.getErrorWithInnerException(ex));
                dtStamp.ssUpdate();
                return addStamptoPDF(Pdfpath);
            }

            // Writes the same claim values that the guarded update already set, this time through
            // the ssDataTable row loaded above.
            dtStamp.ssReplace("UsedFor", "REKYC");
            dtStamp.ssReplace("UserDocId", requestId);
            dtStamp.ssReplace("LUsed", true);
            dtStamp.ssUpdate();
            return true;
        }
        /// <summary>
        /// Returns true when the file can be opened for exclusive read-write access and PdfSharp
        /// can read it in import mode. A lock held elsewhere or an unreadable PDF both give false.
        /// The using block closes the stream before returning.
        /// </summary>
        private static bool isPdfUsable(string path)
        {
            try
            {
                using (FileStream fs = File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                    PdfReader.Open(fs, PdfDocumentOpenMode.Import);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Builds the complete unsigned PDF for the request. It revalidates the request and its
        /// uploads, fills the Word kit template, converts it to PDF at the log file path, stamps
        /// images and appends attachments. It then stores the PDF and coordinates paths in Session
        /// and resets the request to status 0 with the posted location. Attachment errors are
        /// reported through hdnMsgModalOpen and stop the method before Session is updated.
        /// </summary>
        private void generatePDF()
        {
            // Re-reads the request here, so the row saved at the end of this method is the one
            // loaded in this call.
            ssDataTable dtREKYC_REQUESTS = ssFunctions.getDataTable("REKYC_REQUESTS", "subcd='" + sqlValue(ssApp.oApp.SessionVars.Subcd) + "' AND status<>2", "");
            if (dtREKYC_REQUESTS.Rows.Count < 1 || Session["dtMast"] == null || string.IsNullOrEmpty(ssApp.oApp.SessionVars.Subcd))
            {
                Response.Redirect("ConfirmDetails.aspx");
                return;
            }
            requestId = Convert.ToString(dtREKYC_REQUESTS.Rows[0]["requestId"]);


            // A request whose status is in eKYCconst.statusSuccessArray may be rebuilt only while
            // its step is still 'eSign'; otherwise the client goes back to ConfirmDetails.aspx.
            if ((eKYCconst.statusSuccessArray).Contains(Convert.ToString(dtREKYC_REQUESTS.Rows[0]["status"])) && Convert.ToString(dtREKYC_REQUESTS.Rows[0]["step"]) != "eSign")
            {
                Response.Redirect("ConfirmDetails.aspx");
                return;
            }
            #region Job Variables
            // dtMast was checked for null above, and only its first row is read as the client.
            DataTable dtMast = Session["dtMast"] as DataTable;
            string DescrName = Convert.ToString(dtMast.Rows[0]["DESCR"]).Trim().ToUpper();
            string PAN_NO = Convert.ToString(dtMast.Rows[0]["PAN_NO"]);
            string UID = Convert.ToString(dtMast.Rows[0]["UID"]).Trim();
            // Masks all but the last four characters with eight x's: a twelve-character value
            // ending 9012 becomes xxxxxxxx9012. A value of four characters or fewer does not match
            // the pattern and stays unchanged.
            string newUID = Regex.Replace(UID, "^.+(....$)", "xxxxxxxx$1");
            string changes = Convert.ToString(dtREKYC_REQUESTS.Rows[0]["changes"]);
            bool isKRAChanges = Convert.ToBoolean(dtREKYC_REQUESTS.Rows[0]["reactivationReq"]) || ReKYCFunctions.isKRAChanges(changes);

            // KRA-affecting requests need the Aadhaar number captured on the request;
            // replaceWordVariables repeats this check.
            if (isKRAChanges && string.IsNullOrEmpty(Convert.ToString(dtREKYC_REQUESTS.Rows[0]["aadhaarNo"]).Trim()))
            {
                Response.Redirect(ReKYCFunctions.getRedirectPage("uploadDocuments"));
                return;
            }


            // Stored for addStamptoPDF in a later mode-2 post. It is true only when DDPI is both
            // flagged on the request and listed in changes.
            Session["addDDPI"] = (Convert.ToBoolean(dtREKYC_REQUESTS.Rows[0]["DDPI"]) && (changes.Split(',').Contains("DDPI")));
            #endregion

            #region check_Mandatory_files_Uploaded
            // Repeats the Page_Load file checks on trimmed content: signature always, income proof
            // for an Income change, and PAN, Aadhaar and photo for KRA-affecting requests. Any gap
            // sends the client to uploadDocuments.aspx, and the redirect ends the response.
            ssDataTable dtREKYC_documents = ssFunctions.getDataTable("REKYC_documents", "requestId='" + sqlValue(requestId) + "'");
            bool mandatoryFilesUploaded = dtREKYC_documents.Rows.Count > 0;
            if (mandatoryFilesUploaded)
                mandatoryFilesUploaded = !string.IsNullOrEmpty(Convert.ToString(dtREKYC_documents.Rows[0]["signatureFileContent"]).Trim());
            if (mandatoryFilesUploaded && changes.Split(',').Contains("Income"))
                mandatoryFilesUploaded = !string.IsNullOrEmpty(Convert.ToString(dtREKYC_documents.Rows[0]["IncomePrfFileContent"]).Trim());
            if (mandatoryFilesUploaded && isKRAChanges)
                mandatoryFilesUploaded = !string.IsNullOrEmpty(Convert.ToString(dtREKYC_documents.Rows[0]["panFileContent"]).Trim()) &&
                     !string.IsNullOrEmpty(Convert.ToString(dtREKYC_documents.Rows[0]["AadhaarFileContent"]).Trim()) &&
                     !string.IsNullOrEmpty(Convert.ToString(dtREKYC_documents.Rows[0]["capturePhotoFileContent"]).Trim());

            if (!mandatoryFilesUploaded)
                Response.Redirect("uploadDocuments.aspx");
            #endregion

            #region EKYC log path and template folder path
            // KYC BASE_FOLDER from shrdbms_web.ini is the root for the log PDF, the templates and
            // the temp files.
            INIFile ini = new INIFile("shrdbms_web.ini");
            string eKYCbasePath = ini.Read("KYC", "BASE_FOLDER");
            // The final PDF lives at the log path, which getKYCLogFilepath derives from the base
            // folder, module, extension, client name and request id.
            string LogFilepath = CommonFunctions.getKYCLogFilepath(eKYCbasePath, "REACTIVATION", ".pdf", DescrName, requestId);
            #endregion
            
            #region setup temp document file

            string modulePath = eKYCbasePath + @"\ReActivation";
            string baseReActivationTemplatesFolderPath = CommonFunctions.getFolder(modulePath + @"\Templates");
            // REACTIVATION_KIT_TEMPLATE names the Word kit file used for both reactivation and
            // modification requests.
            string kitTemplateFile = eKYCfunctions.getEkycSetupFile("REACTIVATION_KIT_TEMPLATE", true, "");
            string baseReActivationTempFolderPath = CommonFunctions.getFolder(modulePath + @"\temp");
            // Temp names carry the request id and a timestamp down to ten-thousandths of a second,
            // so two builds for the same request are unlikely to clash.
            string docName = "temp_" + requestId + "_" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + "_" + System.IO.Path.GetFileName(kitTemplateFile);
            string tempDocFile = baseReActivationTempFolderPath + @"\" + docName;
            // The kit template is copied first, so placeholder replacement never edits the shared
            // template file.
            File.Copy(kitTemplateFile, tempDocFile, true);
            // Fills and converts the copy into LogFilepath, and the copy is deleted right after.
            // Errors from this call are outside the try block below and propagate to the caller.
            DocToPDFUsingLibreOffice(ini, dtREKYC_REQUESTS, tempDocFile, LogFilepath);
            CommonFunctions.deleteFile(tempDocFile);
            try
            {
                // A false return means a message is already set. Returning here leaves any earlier
                // Session Pdfpath in place.
                if (!insertFilesintoPDF(baseReActivationTemplatesFolderPath, baseReActivationTempFolderPath, LogFilepath, dtREKYC_REQUESTS))
                    return;
            }
            catch (Exception ex)
            {
                // An exception whose message contains 'PDF document is protected' gets a specific
                // message about password-protected uploads; any other error shows its own message.
                if (ex.Message.Contains("PDF document is protected"))
                {
                    hdnMsgModalOpen.Value = "Error in PDF file" + "####" + "PDF document is password protected with an encryption that we not accepted! Please do not upload password protected pdf file.";
                    return;
                }
                hdnMsgModalOpen.Value = "Error in PDF file" + "####" + ex.Message;
                return;
            }
            #endregion
            // The coordinates file is made after every page has been added, so lastPageNo includes
            // the appended attachments.
            Session["Pdfpath"] = LogFilepath;
            Session["coordinatesPath"] = createEsignCoordinatesFile(pdfModification.getPdfDocumentLastPageNo(LogFilepath), baseReActivationTemplatesFolderPath, baseReActivationTempFolderPath,dtREKYC_REQUESTS);
            
            #region update status
            // Saves the posted location and time, clears any earlier rejection and returns the
            // request to status 0. Status 0 also lets addStamptoPDF release this request's
            // previous stamp claim.
            dtREKYC_REQUESTS.ssReplace("Timestamp", hdnTimestamp.Value);
            dtREKYC_REQUESTS.ssReplace("Latitude", hdnLatitude.Value);
            dtREKYC_REQUESTS.ssReplace("Longitude", hdnLongitude.Value);
            dtREKYC_REQUESTS.ssReplace("rejectReason", "");
            dtREKYC_REQUESTS.ssReplace("RejectStep", "");
            dtREKYC_REQUESTS.ssReplace("status", 0);
            dtREKYC_REQUESTS.ssUpdate();
            #endregion
        }
        /// <summary>
        /// Opens the copied .docx for editing, fills every placeholder through replaceWordVariables
        /// and saves it. It then asks LibreOffice, at the configured path, to convert the file into
        /// the same folder. The output is expected under the same name with a .pdf extension and is
        /// moved to Pdfpath; if it never appears, an exception carrying the conversion result is
        /// thrown.
        /// </summary>
        private void DocToPDFUsingLibreOffice(INIFile inif, ssDataTable dtREKYC_REQUESTS, string docFile, string Pdfpath)
        {
            string libreOfficePath = inif.Read("KYC", "libreOfficePath");

            // The using block closes the package, so the file is fully written before the
            // converter reads it.
            using (WordprocessingDocument doc = WordprocessingDocument.Open(docFile, true))
            {
                replaceWordVariables(doc, dtREKYC_REQUESTS);
                doc.MainDocumentPart.Document.Save();
            }

            string tempDocPath = System.IO.Path.GetDirectoryName(docFile);
            String result = CommonFunctions.ConvertToPdf(libreOfficePath, docFile, tempDocPath);

            // Example: temp_R1_..._kit.docx becomes temp_R1_..._kit.pdf in the same folder.
            string tempPDF = System.IO.Path.ChangeExtension(docFile, "pdf");
            int maxWaitTimeForConvertion = 0;
            // Polls once a second because the output may appear only after ConvertToPdf returns.
            // After 30 waits, about 30 seconds, it gives up and stores a fixed message.
            while (!System.IO.File.Exists(tempPDF))
            {
                Thread.Sleep(1000);
                maxWaitTimeForConvertion++;
                if (maxWaitTimeForConvertion == 30)
                {
                    result = "Sonmething is wrong unable to convert or create PDF file";
                    break;
                }
            }

            // Copying then deleting leaves the output at Pdfpath, overwriting any earlier build at
            // that path.
            if (System.IO.File.Exists(tempPDF))
            {
                File.Copy(tempPDF, Pdfpath, true);
                CommonFunctions.deleteFile(tempPDF);
            }
            else
            {
                throw new Exception(result);
            }
        }


        /// <summary>
        /// Writes a tick followed by a space when the item is part of the request, or a single
        /// space otherwise.
        /// </summary>
        private void replaceRequestSubmittedTick(Body body, bool IsRequestSubmitted, string searchVar)
        {
            if (IsRequestSubmitted)
                CommonFunctions.ReplaceTextInWordDocumentBody(body, searchVar, "√ ");
            else
                CommonFunctions.ReplaceTextInWordDocumentBody(body, searchVar, " ");
        }
        /// <summary>
        /// Fills every ##Name## placeholder in the Word document from the company row, the session
        /// client master, the request row and its child tables. Replacement is in the body only,
        /// except broker details, which also go into footers, and ReqType, which also goes into
        /// headers. Values outside the changes list are written as 'NA' or left empty.
        /// </summary>
        private void replaceWordVariables(WordprocessingDocument doc, ssDataTable dtREKYC_REQUESTS)
        {
            Body body = doc.MainDocumentPart.Document.Body;
            IEnumerable<HeaderPart> headerPart = doc.MainDocumentPart.HeaderParts;
            IEnumerable<FooterPart> footerpart = doc.MainDocumentPart.FooterParts;
            bool isReactivationReq = Convert.ToBoolean(dtREKYC_REQUESTS.Rows[0]["reactivationReq"]);
            string changes = Convert.ToString(dtREKYC_REQUESTS.Rows[0]["changes"]);

            // Broker details come from the company row with CO '01'; a missing row makes Rows[0]
            // throw.
            ssDataTable dtCOLIST = ssFunctions.getDataTable("COLIST", "CO='01'");
            string CoDescr = Convert.ToString(dtCOLIST.Rows[0]["DESCR"]).Trim();
            string CoAdd1 = Convert.ToString(dtCOLIST.Rows[0]["ADD1"]).Trim();
            string CoAdd2 = Convert.ToString(dtCOLIST.Rows[0]["ADD2"]).Trim();
            string CoAdd3 = Convert.ToString(dtCOLIST.Rows[0]["ADD3"]).Trim();
            string CoCity = Convert.ToString(dtCOLIST.Rows[0]["CITY"]).Trim();
            string CoPin = Convert.ToString(dtCOLIST.Rows[0]["PIN"]).Trim();
            string CoState = Convert.ToString(dtCOLIST.Rows[0]["Statecd"]).Trim();
            string CoPhones = Convert.ToString(dtCOLIST.Rows[0]["PHONES"]).Trim();
            string CoEMAIL = Convert.ToString(dtCOLIST.Rows[0]["EMAIL"]).Trim();
            string CoTELEFAX = Convert.ToString(dtCOLIST.Rows[0]["TELEFAX"]).Trim();
            string CoSEBIREG = Convert.ToString(dtCOLIST.Rows[0]["SEBI_REG"]).Trim();
            string CoWeb = Convert.ToString(dtCOLIST.Rows[0]["CorpWeb"]).Trim();
            string CoRegAdd1 = Convert.ToString(dtCOLIST.Rows[0]["ComplAdd1"]).Trim();
            string CoRegAdd2 = Convert.ToString(dtCOLIST.Rows[0]["ComplAdd2"]).Trim();
            string CoRegAdd3 = Convert.ToString(dtCOLIST.Rows[0]["ComplAdd3"]).Trim();
            string CoRegCity = Convert.ToString(dtCOLIST.Rows[0]["Complcity"]).Trim();
            string CoRegPin = Convert.ToString(dtCOLIST.Rows[0]["Complpin"]).Trim();
            string CoPhoneCustCare = Convert.ToString(dtCOLIST.Rows[0]["CCarePhone"]).Trim();
            string CoEmailCustCare = Convert.ToString(dtCOLIST.Rows[0]["CCareEmail"]).Trim();
            string CoCIN = Convert.ToString(dtCOLIST.Rows[0]["CoCIN"]).Trim();
            string CoGST = Convert.ToString(dtCOLIST.Rows[0]["GSTIN"]).Trim();

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BrokerName##", CoDescr);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BrokerCity##", CoCity);
            // Address parts are joined with commas and a dash before the pin, as in 'A, B, C, City
            // - 123456, ST'. Empty parts still leave their commas.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BrokerAddress##", CoAdd1 + ", " + CoAdd2 + ", " + CoAdd3 + ", " + CoCity + " - " + CoPin + ", " + CoState);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BrokerPhone##", CoPhones);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BrokerFax##", CoTELEFAX);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BrokerEmail##", CoEMAIL);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BrokerWebsite##", CoWeb);
            // Footers repeat the broker placeholders, so each footer part is filled with the same
            // values as the body.
            foreach (FooterPart footerPart in footerpart)
            {
                CommonFunctions.ReplaceTextInWordDocumentPart(footerPart, "##BrokerName##", CoDescr);
                CommonFunctions.ReplaceTextInWordDocumentPart(footerPart, "##BrokerCity##", CoCity);
                CommonFunctions.ReplaceTextInWordDocumentPart(footerPart, "##BrokerAddress##", CoAdd1 + ", " + CoAdd2 + ", " + CoAdd3 + ", " + CoCity + " - " + CoPin + ", " + CoState);
                CommonFunctions.ReplaceTextInWordDocumentPart(footerPart, "##BrokerPhone##", CoPhones);
                CommonFunctions.ReplaceTextInWordDocumentPart(footerPart, "##BrokerFax##", CoTELEFAX);
                CommonFunctions.ReplaceTextInWordDocumentPart(footerPart, "##BrokerEmail##", CoEMAIL);
                CommonFunctions.ReplaceTextInWordDocumentPart(footerPart, "##BrokerWebsite##", CoWeb);
            }


            #region Client Mast
            DataTable dtMast = Session["dtMast"] as DataTable;
            string DescrName = Convert.ToString(dtMast.Rows[0]["DESCR"]).ToUpper();
            string NSE_ALIAS = Convert.ToString(dtMast.Rows[0]["NSE_ALIAS"]).ToUpper();
            string PAN_NO = Convert.ToString(dtMast.Rows[0]["PAN_NO"]).Trim();
            string UID = Convert.ToString(dtMast.Rows[0]["UID"]).Trim();
            string newUID = Regex.Replace(UID, "^.+(....$)", "xxxxxxxx$1");
            string GENDER = Convert.ToString(dtMast.Rows[0]["GENDER"]).Trim();

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##FullName##", DescrName);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##UCC##", NSE_ALIAS);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PAN##", PAN_NO.ToUpper());

            bool isKRAChanges = isReactivationReq || ReKYCFunctions.isKRAChanges(changes);
            string uploadAadhaarNo = Convert.ToString(dtREKYC_REQUESTS.Rows[0]["aadhaarNo"]).Trim();
            // The same Aadhaar number requirement as generatePDF.
            if(isKRAChanges && string.IsNullOrEmpty(uploadAadhaarNo))
            {
                Response.Redirect(ReKYCFunctions.getRedirectPage("uploadDocuments"));
                return;
            }
            // Any source other than 'DigiLocker', including 'Manually', is printed as 'Online
            // KYC'.
            string KYCMode = Convert.ToString(dtREKYC_REQUESTS.Rows[0]["fetchDataFrom"]).Trim() == "DigiLocker" ? "DigiLocker" : "Online KYC";
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##KYCMode##", KYCMode);
            
            // KRA-affecting requests print the captured Aadhaar number; other requests print the
            // masked master UID.
            uploadAadhaarNo = isKRAChanges ? (string.IsNullOrEmpty(uploadAadhaarNo) ? newUID : uploadAadhaarNo) : newUID;
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##lastFourUID##", uploadAadhaarNo);

            // A new birth date is used only when DOB is in changes.
            string NewBirthDate = (changes.Split(',').Contains("DOB") ? Convert.ToString(dtREKYC_REQUESTS.Rows[0]["DOB"]).Trim() : "");
            string Birthdate = Convert.ToString(dtMast.Rows[0]["BIRTH_DATE"]);
            // Dates print as dd-MM-yyyy; an empty master date prints 'NA'.
            Birthdate = (!CommonFunctions.isDateTimeEmpty(Birthdate) ? Convert.ToDateTime(Birthdate).ToString("dd-MM-yyyy") : ("NA"));
            // A new date that formats as 01-01-1900 is treated as empty and prints 'NA', the same
            // as an empty value.
            NewBirthDate = string.IsNullOrEmpty(NewBirthDate) ? "NA" : (Convert.ToDateTime(NewBirthDate).ToString("dd-MM-yyyy") != "01-01-1900" ? Convert.ToDateTime(NewBirthDate).ToString("dd-MM-yyyy") : "NA");
            // 'Reactivation' or 'Modification' goes into the body and into every header part.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ReqType##", isReactivationReq ? "Reactivation" : "Modification");
            foreach (HeaderPart headerpart in headerPart)
            {
                CommonFunctions.ReplaceTextInWordDocumentPart(headerpart, "##ReqType##", isReactivationReq ? "Reactivation" : "Modification");
            }
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Birthdate##", Birthdate);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewBirthdate##", NewBirthDate);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Gender##", GENDER);
            // The issue date comes from the server clock through GetServerDateTime and prints as
            // dd/MM/yyyy. It is reused below for the nomination declarations.
            var issueDate = Convert.ToDateTime(ssFunctions.GetServerDateTime(true)).ToString("dd/MM/yyyy");
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Date##", issueDate);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##requestId##", requestId);
            // The same posted timestamp and coordinates that generatePDF saves on the request are
            // printed on the form.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Timestamp##", hdnTimestamp.Value);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Latitude##", hdnLatitude.Value);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Longitude##", hdnLongitude.Value);

            // Each listed change gets a tick in its checkbox placeholder; every other checkbox
            // gets a blank.
            replaceRequestSubmittedTick(body, changes.Split(',').Contains("Mobile"), "##Mchk##");
            replaceRequestSubmittedTick(body, changes.Split(',').Contains("Email"), "##Emchk##");
            replaceRequestSubmittedTick(body, changes.Split(',').Contains("Address"), "##Adchk##");
            replaceRequestSubmittedTick(body, changes.Split(',').Contains("DOB"), "##DOBchk##");
            replaceRequestSubmittedTick(body, changes.Split(',').Contains("Bank"), "##Bnkchk##");
            replaceRequestSubmittedTick(body, changes.Split(',').Contains("Income"), "##Incchk##");
            replaceRequestSubmittedTick(body, changes.Split(',').Contains("Nomination"), "##Nomchk##");
            replaceRequestSubmittedTick(body, changes.Split(',').Contains("Segments"), "##Segchk##");
            replaceRequestSubmittedTick(body, changes.Split(',').Contains("Authorized Representative"), "##ARchk##");
            replaceRequestSubmittedTick(body, changes.Split(',').Contains("DP"), "##DPchk##");
            replaceRequestSubmittedTick(body, changes.Split(',').Contains("DDPI"), "##DDchk##");

            // Current contact details come from the client master; the new ones below come from
            // the request.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##email##", Convert.ToString(dtMast.Rows[0]["email"]));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##mobile##", Convert.ToString(dtMast.Rows[0]["mobileno"]));

            // New values print only for listed changes. A listed change with an empty value also
            // prints 'NA', through setEmptyDefaultValue.
            string newMobileText = changes.Split(',').Contains("Mobile") ? CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREKYC_REQUESTS.Rows[0]["mobile"]).Trim(), "NA") : ("NA");
            string newEmailText = changes.Split(',').Contains("Email") ? CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREKYC_REQUESTS.Rows[0]["email"]).Trim(), "NA") : ("NA");
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewMobile##", newMobileText);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewEmail##", newEmailText);
            // The stored status codes are turned into text by getDependancyActualValue.
            string newMobileStat = changes.Split(',').Contains("Mobile") ? getDependancyActualValue(Convert.ToString(dtREKYC_REQUESTS.Rows[0]["mobileStat"]).Trim()) : ("NA");
            string newEmailStat = changes.Split(',').Contains("Email") ? getDependancyActualValue(Convert.ToString(dtREKYC_REQUESTS.Rows[0]["emailStat"]).Trim()) : ("NA");
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##mobileStat##", newMobileStat);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##emailStat##", newEmailStat);



            bool isIncomeChanged = changes.Split(',').Contains("Income");
            // The request's marital status is used only for an Income change that has a value set.
            // Otherwise the master code is mapped: '01' is Married, '02' is Single, any other
            // non-empty code is Other, and empty stays empty.
            string newMaritalStatus = isIncomeChanged ? Convert.ToString(dtREKYC_REQUESTS.Rows[0]["maritalStatus"]).Trim() : ("");
            if (!string.IsNullOrEmpty(newMaritalStatus))
            {
                newMaritalStatus = getMaritalStatus(Convert.ToString(dtREKYC_REQUESTS.Rows[0]["maritalStatus"]).Trim());
            }
            else
            {
                newMaritalStatus = Convert.ToString(dtMast.Rows[0]["MaritalStatus"]).Trim();
                if (!string.IsNullOrEmpty(newMaritalStatus))
                {
                    if (newMaritalStatus == "01") newMaritalStatus = "Married";
                    else if (newMaritalStatus == "02") newMaritalStatus = "Single";
                    else newMaritalStatus = "Other";
                }
            }

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##maritalStatus##", newMaritalStatus);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AnnIncome##", Convert.ToString(dtMast.Rows[0]["AnnIncome"]));

            // The raw new income prints as entered, or 'NA'. The range placeholder uses
            // getAnnualIncomeRange and is skipped for empty and '0.00'.
            string annualIncomevar = isIncomeChanged ? Convert.ToString(dtREKYC_REQUESTS.Rows[0]["annualIncome"]).Trim() : ("");
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewAnnualIncome##", CommonFunctions.setEmptyDefaultValue(annualIncomevar, "NA"));
            string newAnnualIncome = "NA";
            if (!string.IsNullOrEmpty(annualIncomevar) && annualIncomevar != "0.00")
            {
                // Convert.ToInt64 of a double rounds to the nearest whole number, so '250000.60'
                // becomes 250001 before the range lookup. A non-numeric value throws.
                newAnnualIncome = eKYCfunctions.getAnnualIncomeRange(Convert.ToInt64(Convert.ToDouble(annualIncomevar)));
            }
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewAnnualIncomeRange##", Convert.ToString(newAnnualIncome));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##tradingExperience##", isIncomeChanged ? Convert.ToString(dtREKYC_REQUESTS.Rows[0]["tradingExperience"]).Trim() : ("NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##occupation##", isIncomeChanged ? Convert.ToString(dtREKYC_REQUESTS.Rows[0]["occupation"]).Trim() : ("NA"));
            // Nested conditionals: without an Income change this prints 'NA'; with one, it prints
            // Yes or No from poltExposed.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##poltExposed##", isIncomeChanged ? Convert.ToBoolean(dtREKYC_REQUESTS.Rows[0]["poltExposed"]) ? "Yes" : "No" : ("NA"));

            bool isDDPIChanged = changes.Split(',').Contains("DDPI");
            // DDPI placeholders carry values only when DDPI is listed and the flag is true; every
            // other case prints 'NA'.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##DDPI##", isDDPIChanged ? Convert.ToBoolean(dtREKYC_REQUESTS.Rows[0]["DDPI"]) ? "Yes" : "NA" : "NA");
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##DDPIClientName##", isDDPIChanged ? Convert.ToBoolean(dtREKYC_REQUESTS.Rows[0]["DDPI"]) ? DescrName : "NA" : "NA");
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##DDPIUCC##", isDDPIChanged ? Convert.ToBoolean(dtREKYC_REQUESTS.Rows[0]["DDPI"]) ? NSE_ALIAS : "NA" : "NA");
            string DDPIDPName = "NA";
            string DDPIDPID = "NA";
            string DDPICLIENTID = "NA";

            if (isDDPIChanged && Convert.ToBoolean(dtREKYC_REQUESTS.Rows[0]["DDPI"]))
            {
                DDPIDPID = Convert.ToString(dtREKYC_REQUESTS.Rows[0]["DDPIDPID"]);
                DDPICLIENTID = Convert.ToString(dtREKYC_REQUESTS.Rows[0]["DDPICLIENTID"]);
                // Finds the depository name in DPMAST by DP id, bound as a parameter. It takes the
                // DESCR of the COLIST row with the same DPCODE, upper-cased.
                DDPIDPName = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized("select DESCR from " + ssFunctions.GetDbTableName("COLIST") + " where DPCODE in (select DPCODE from " + ssFunctions.GetDbTableName("DPMAST") + " where DPID=@DDPIDPID)",
                    new Dictionary<string, object> { { "@DDPIDPID", DDPIDPID } }).Trim().ToUpper();
            }
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##DDPIDPID##", DDPIDPID);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##DDPIDPName##", DDPIDPName);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##DDPICLIENTID##", DDPICLIENTID);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ADD1##", Convert.ToString(dtMast.Rows[0]["ADD1"]));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ADD2##", Convert.ToString(dtMast.Rows[0]["ADD2"]));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ADD3##", Convert.ToString(dtMast.Rows[0]["ADD3"]));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CITY##", Convert.ToString(dtMast.Rows[0]["CITY"]));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PIN##", Convert.ToString(dtMast.Rows[0]["PIN"]));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##STATE##", Convert.ToString(dtMast.Rows[0]["STATE"]));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##COUNTRY##", Convert.ToString(dtMast.Rows[0]["COUNTRY"]));

            // New address fields print only for an Address change that has a REKYC_Address row.
            // The first address line, city, pin, state and country fall back to 'NA'; the second
            // and third lines fall back to empty.
            string NewADD1 = "NA";
            string NewADD2 = "";
            string NewADD3 = "";
            string NewCITY = "";
            string NewPIN = "";
            string NewSTATE = "";
            string NewCOUNTRY = "";
            ssDataTable dtREKYC_Address = ssFunctions.getDataTable("REKYC_Address", "requestId='" + sqlValue(requestId) + "'");
            if (changes.Split(',').Contains("Address") && dtREKYC_Address.Rows.Count > 0)
            {
                NewADD1 = Convert.ToString(dtREKYC_Address.Rows[0]["Add1"]).Trim();
                NewADD2 = Convert.ToString(dtREKYC_Address.Rows[0]["Add2"]).Trim();
                NewADD3 = Convert.ToString(dtREKYC_Address.Rows[0]["Add3"]).Trim();
                NewCITY = Convert.ToString(dtREKYC_Address.Rows[0]["City"]).Trim();
                NewPIN = Convert.ToString(dtREKYC_Address.Rows[0]["Pin"]).Trim();
                NewSTATE = Convert.ToString(dtREKYC_Address.Rows[0]["State"]).Trim();
                NewCOUNTRY = Convert.ToString(dtREKYC_Address.Rows[0]["Country"]).Trim();
            }

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewAdd1##", CommonFunctions.setEmptyDefaultValue(NewADD1, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewAdd2##", CommonFunctions.setEmptyDefaultValue(NewADD2, ""));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewAdd3##", CommonFunctions.setEmptyDefaultValue(NewADD3, ""));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewCity##", CommonFunctions.setEmptyDefaultValue(NewCITY, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewPin##", CommonFunctions.setEmptyDefaultValue(NewPIN, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewState##", CommonFunctions.setEmptyDefaultValue(NewSTATE, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewCountry##", CommonFunctions.setEmptyDefaultValue(NewCOUNTRY, "NA"));


            #endregion Client Mast

            #region Bank Detail
            // Current bank accounts: the client's open (Closed=0), registered (RegPending=0)
            // accounts joined to their bank master rows, ordered by TYPE.
            string primaryBankQuery = @"SELECT  BANKMAST.BANKCD,
                                            BANKMAST.DESCR,
                                            BANKMAST.MICRNO,
                                            BANKMAST.RTGS,
                                            BKMAST.TYPE,
                                            BKMAST.ACNO,
                                            BKMAST.CLIENTNAME,
                                            BKMAST.ACTYPE 
                                    FROM " + ssConnApp.oApp.cDbName + "..BKMAST " +
                               @"JOIN  " + ssConnApp.oApp.cDbName + "..BANKMAST ON BKMAST.BANKCD=BANKMAST.BANKCD " +
                               @"WHERE Closed=0 AND RegPending=0 AND SUBCD='" + sqlValue(ssApp.oApp.SessionVars.Subcd) + "' " +
                               @"ORDER BY [TYPE]";
            // SqlDataAdapter.Fill opens the connection if it is closed and restores that state
            // afterwards.
            SqlDataAdapter ssda = new SqlDataAdapter(primaryBankQuery, ssConnApp.oApp.oDbEngine.oConnection);
            DataTable dtBankMast = new DataTable();
            ssda.Fill(dtBankMast);

            string ExistingPrimaryBankDescr = "";
            string ExistingPrimaryBankRTGS = "";
            string ExistingPrimaryBankMICR = "";
            string ExistingPrimaryBankACName = "";
            string ExistingPrimaryBankACNO = "";
            string ExistingPrimaryBankACTYPE = "";

            string ExistingSecondaryBank1Descr = "";
            string ExistingSecondaryBank1RTGS = "";
            string ExistingSecondaryBank1MICR = "";
            string ExistingSecondaryBank1ACName = "";
            string ExistingSecondaryBank1ACNO = "";
            string ExistingSecondaryBank1ACTYPE = "";

            string ExistingSecondaryBank2Descr = "";
            string ExistingSecondaryBank2RTGS = "";
            string ExistingSecondaryBank2MICR = "";
            string ExistingSecondaryBank2ACName = "";
            string ExistingSecondaryBank2ACNO = "";
            string ExistingSecondaryBank2ACTYPE = "";

            // Counts non-primary rows, so the first two fill secondary slots 1 and 2 and any
            // further ones are ignored. If several rows are marked Primary, the last one read
            // wins.
            int sec = 0;
            foreach (DataRow drow in dtBankMast.Rows)
            {
                string type = Convert.ToString(drow["TYPE"]).Trim();
                string descr = Convert.ToString(drow["DESCR"]).Trim();
                string RTGS = Convert.ToString(drow["RTGS"]).Trim();
                string MICRNO = Convert.ToString(drow["MICRNO"]).Trim();
                string CLIENTNAME = Convert.ToString(drow["CLIENTNAME"]).Trim();
                string ACNO = Convert.ToString(drow["ACNO"]).Trim();
                string ACTYPE = Convert.ToString(drow["ACTYPE"]).Trim();
                // TYPE is compared case-insensitively with 'Primary'.
                if (type.ToUpper() == "Primary".ToUpper())
                {
                    ExistingPrimaryBankDescr = descr;
                    ExistingPrimaryBankRTGS = RTGS;
                    ExistingPrimaryBankMICR = MICRNO;
                    ExistingPrimaryBankACName = CLIENTNAME;
                    ExistingPrimaryBankACNO = ACNO;
                    ExistingPrimaryBankACTYPE = ACTYPE;
                }
                else
                {
                    sec++;
                    if (sec == 1)
                    {
                        ExistingSecondaryBank1Descr = descr;
                        ExistingSecondaryBank1RTGS = RTGS;
                        ExistingSecondaryBank1MICR = MICRNO;
                        ExistingSecondaryBank1ACName = CLIENTNAME;
                        ExistingSecondaryBank1ACNO = ACNO;
                        ExistingSecondaryBank1ACTYPE = ACTYPE;
                    }
                    if (sec == 2)
                    {
                        ExistingSecondaryBank2Descr = descr;
                        ExistingSecondaryBank2RTGS = RTGS;
                        ExistingSecondaryBank2MICR = MICRNO;
                        ExistingSecondaryBank2ACName = CLIENTNAME;
                        ExistingSecondaryBank2ACNO = ACNO;
                        ExistingSecondaryBank2ACTYPE = ACTYPE;
                    }
                }
            }



            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingPrimaryBankName##", ExistingPrimaryBankDescr);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingPrimaryBankRTGS##", ExistingPrimaryBankRTGS);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingPrimaryBankMICR##", ExistingPrimaryBankMICR);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingPrimaryBankACName##", ExistingPrimaryBankACName);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingPrimaryBankACNO##", ExistingPrimaryBankACNO);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingPrimaryBankACTYPE##", ExistingPrimaryBankACTYPE);

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryBank1BankName##", ExistingSecondaryBank1Descr);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryBank1RTGS##", ExistingSecondaryBank1RTGS);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryBank1MICR##", ExistingSecondaryBank1MICR);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryBank1ACName##", ExistingSecondaryBank1ACName);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryBank1ACNO##", ExistingSecondaryBank1ACNO);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryBank1ACTYPE##", ExistingSecondaryBank1ACTYPE);

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryBank2BankName##", ExistingSecondaryBank2Descr);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryBank2RTGS##", ExistingSecondaryBank2RTGS);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryBank2MICR##", ExistingSecondaryBank2MICR);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryBank2ACName##", ExistingSecondaryBank2ACName);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryBank2ACNO##", ExistingSecondaryBank2ACNO);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondaryBank2ACTYPE##", ExistingSecondaryBank2ACTYPE);





            // New banks use the same slotting, from REKYC_Banks, and only for a Bank change. New
            // primary fields default to 'NA' except the account name, which defaults to empty;
            // secondary slots default to empty.
            ssDataTable dtREKYC_Banks = ssFunctions.getDataTable("REKYC_Banks", "requestId='" + sqlValue(requestId) + "'");
            sec = 0;

            string NewPrimaryBankDescr = "NA";
            string NewPrimaryBankRTGS = "NA";
            string NewPrimaryBankMICR = "NA";
            string NewPrimaryBankACName = "";
            string NewPrimaryBankACNO = "NA";
            string NewPrimaryBankACTYPE = "NA";

            string NewSecondaryBank1BankName = "";
            string NewSecondaryBank1RTGS = "";
            string NewSecondaryBank1MICR = "";
            string NewSecondaryBank1ACName = "";
            string NewSecondaryBank1ACNO = "";
            string NewSecondaryBank1ACTYPE = "";

            string NewSecondaryBank2BankName = "";
            string NewSecondaryBank2RTGS = "";
            string NewSecondaryBank2MICR = "";
            string NewSecondaryBank2ACName = "";
            string NewSecondaryBank2ACNO = "";
            string NewSecondaryBank2ACTYPE = "";
            if (changes.Split(',').Contains("Bank"))
            {
                foreach (DataRow drow in dtREKYC_Banks.Rows)
                {
                    string type = Convert.ToString(drow["type"]).Trim();
                    string bankcd = Convert.ToString(drow["bankcd"]).Trim();
                    string bank = Convert.ToString(drow["bank"]).Trim();
                    string RTGS = Convert.ToString(drow["RTGS"]).Trim();
                    string MICR = Convert.ToString(drow["MICR"]).Trim();
                    string acName = Convert.ToString(drow["acName"]).Trim();
                    string acNo = Convert.ToString(drow["acNo"]).Trim();
                    string acType = Convert.ToString(drow["acType"]).Trim();
                    if (type.ToUpper() == "Primary".ToUpper())
                    {
                        NewPrimaryBankDescr = bank;
                        NewPrimaryBankRTGS = RTGS;
                        NewPrimaryBankMICR = MICR;
                        NewPrimaryBankACName = acName;
                        NewPrimaryBankACNO = acNo;
                        NewPrimaryBankACTYPE = acType;
                    }
                    else
                    {
                        sec++;
                        if (sec == 1)
                        {
                            NewSecondaryBank1BankName = bank;
                            NewSecondaryBank1RTGS = RTGS;
                            NewSecondaryBank1MICR = MICR;
                            NewSecondaryBank1ACName = acName;
                            NewSecondaryBank1ACNO = acNo;
                            NewSecondaryBank1ACTYPE = acType;
                        }
                        if (sec == 2)
                        {
                            NewSecondaryBank2BankName = bank;
                            NewSecondaryBank2RTGS = RTGS;
                            NewSecondaryBank2MICR = MICR;
                            NewSecondaryBank2ACName = acName;
                            NewSecondaryBank2ACNO = acNo;
                            NewSecondaryBank2ACTYPE = acType;
                        }
                    }
                }
            }
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewPrimaryBankName##", NewPrimaryBankDescr);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewPrimaryBankRTGS##", NewPrimaryBankRTGS);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewPrimaryBankMICR##", NewPrimaryBankMICR);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewPrimaryBankACName##", NewPrimaryBankACName);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewPrimaryBankACNO##", NewPrimaryBankACNO);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewPrimaryBankACTYPE##", NewPrimaryBankACTYPE);

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryBank1BankName##", NewSecondaryBank1BankName);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryBank1RTGS##", NewSecondaryBank1RTGS);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryBank1MICR##", NewSecondaryBank1MICR);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryBank1ACName##", NewSecondaryBank1ACName);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryBank1ACNO##", NewSecondaryBank1ACNO);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryBank1ACTYPE##", NewSecondaryBank1ACTYPE);

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryBank2BankName##", NewSecondaryBank2BankName);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryBank2RTGS##", NewSecondaryBank2RTGS);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryBank2MICR##", NewSecondaryBank2MICR);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryBank2ACName##", NewSecondaryBank2ACName);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryBank2ACNO##", NewSecondaryBank2ACNO);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondaryBank2ACTYPE##", NewSecondaryBank2ACTYPE);

            #endregion
            #region Authorized Representative
            string Arname = "";
            string Arrelation = "";
            string Armobileno = "";
            string Aremail = "";
            string Araddress = "";
            string Arkid = "";
            string ArfatherSpouse = "";
            string Armother = "";
            string Ardob = "";
            string Argender = "";
            string Arnationality = "";
            string Arpan = "";
            string Araadhaar = "";
            string Araadhaarlast4digits = "";
            ssDataTable dtREKYC_AUTHREP = ssFunctions.getDataTable("REKYC_AUTHREP", "requestId='" + sqlValue(requestId) + "'");
            if (changes.Split(',').Contains("Authorized Representative") && dtREKYC_AUTHREP.Rows.Count > 0)
            {
                // A stored name of 'Skip' is printed as 'NA'.
                Arname = Convert.ToString(dtREKYC_AUTHREP.Rows[0]["NAME"]).Trim() == "Skip" ? "NA" : Convert.ToString(dtREKYC_AUTHREP.Rows[0]["NAME"]).Trim();
                Arrelation = Convert.ToString(dtREKYC_AUTHREP.Rows[0]["Relation"]).Trim();
                Armobileno = Convert.ToString(dtREKYC_AUTHREP.Rows[0]["Mobile"]).Trim();
                Aremail = Convert.ToString(dtREKYC_AUTHREP.Rows[0]["Email"]).Trim();
                Araddress = Convert.ToString(dtREKYC_AUTHREP.Rows[0]["Address"]).Trim();
                Arkid = Convert.ToString(dtREKYC_AUTHREP.Rows[0]["KYCNO"]).Trim();
                ArfatherSpouse = Convert.ToString(dtREKYC_AUTHREP.Rows[0]["FatherSpouseName"]).Trim();
                Armother = Convert.ToString(dtREKYC_AUTHREP.Rows[0]["MotherName"]).Trim();
                // A 1900-01-01 date is treated as empty and then prints 'NA' through
                // setEmptyDefaultValue.
                Ardob = Convert.ToDateTime(dtREKYC_AUTHREP.Rows[0]["DOB"]).ToString("yyyy-MM-dd") == "1900-01-01" ? "" : Convert.ToDateTime(dtREKYC_AUTHREP.Rows[0]["DOB"]).ToString("dd-MM-yyyy");
                Argender = getGenderByCode(Convert.ToString(dtREKYC_AUTHREP.Rows[0]["Gender"]).Trim());
                Arnationality = Convert.ToString(dtREKYC_AUTHREP.Rows[0]["Nationality"]).Trim();
                Arpan = Convert.ToString(dtREKYC_AUTHREP.Rows[0]["PAN"]).Trim();
                Araadhaar = Convert.ToString(dtREKYC_AUTHREP.Rows[0]["AADHAAR"]).Trim();
                // Keeps the last four characters of the Aadhaar value, or the whole value when it
                // has four characters or fewer. A twelve-digit value ending 4321 gives 4321.
                Araadhaarlast4digits = Convert.ToString(dtREKYC_AUTHREP.Rows[0]["AADHAAR"]).Trim().Length <= 4 ? Convert.ToString(dtREKYC_AUTHREP.Rows[0]["AADHAAR"]).Trim() : Convert.ToString(dtREKYC_AUTHREP.Rows[0]["AADHAAR"]).Trim().Substring(Convert.ToString(dtREKYC_AUTHREP.Rows[0]["AADHAAR"]).Trim().Length - 4).Trim();
            }
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepName##", CommonFunctions.setEmptyDefaultValue(Arname, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepRelation##", CommonFunctions.setEmptyDefaultValue(Arrelation, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepMobile##", CommonFunctions.setEmptyDefaultValue(Armobileno, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepEmail##", CommonFunctions.setEmptyDefaultValue(Aremail, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepAddress##", CommonFunctions.setEmptyDefaultValue(Araddress, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepKYCNO##", CommonFunctions.setEmptyDefaultValue(Arkid, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepFatherSpouseName##", CommonFunctions.setEmptyDefaultValue(ArfatherSpouse, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepMotherName##", CommonFunctions.setEmptyDefaultValue(Armother, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepDOB##", CommonFunctions.setEmptyDefaultValue(Ardob, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepGender##", CommonFunctions.setEmptyDefaultValue(Argender, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepNationality##", CommonFunctions.setEmptyDefaultValue(Arnationality, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepPAN##", CommonFunctions.setEmptyDefaultValue(Arpan, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepAADHAAR##", CommonFunctions.setEmptyDefaultValue(Araadhaar, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepAADHAARLast4digits##", CommonFunctions.setEmptyDefaultValue(Araadhaarlast4digits, "NA"));
            #endregion Authorized Representative

            #region Demat Details
            string existingPrimaryDPID = "";
            string existingPrimaryDPName = "";
            string existingPrimaryClientID = "";

            string existingSecondary1DPID = "";
            string existingSecondary1DPName = "";
            string existingSecondary1ClientID = "";

            string existingSecondary2DPID = "";
            string existingSecondary2DPName = "";
            string existingSecondary2ClientID = "";

            // Current demat accounts come from getDPDetailsDataTable and use the same
            // primary-plus-two-secondary slotting as the banks.
            DataTable dtCDMAST = getDPDetailsDataTable();
            sec = 0;
            foreach (DataRow drow in dtCDMAST.Rows)
            {
                string type = Convert.ToString(drow["TYPE"]);
                string DPID = Convert.ToString(drow["DPID"]);
                string CLIENTID = Convert.ToString(drow["CLIENTID"]);
                string DpStatus = Convert.ToString(drow["DpStatus"]);
                // A frozen account's name gets '-Frozen' appended, so the form shows its state.
                string DPName = Convert.ToString(drow["DPName"]) + (DpStatus == "Frozen" ? "-Frozen" : "");
                if (type.ToUpper() == "Primary".ToUpper())
                {
                    existingPrimaryDPID = DPID;
                    existingPrimaryDPName = DPName;
                    existingPrimaryClientID = CLIENTID;
                }
                else
                {
                    sec++;
                    if (sec == 1)
                    {
                        existingSecondary1DPID = DPID;
                        existingSecondary1DPName = DPName;
                        existingSecondary1ClientID = CLIENTID;
                    }
                    if (sec == 2)
                    {
                        existingSecondary2DPID = DPID;
                        existingSecondary2DPName = DPName;
                        existingSecondary2ClientID = CLIENTID;
                    }
                }

            }

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingPrimaryDPID##", existingPrimaryDPID);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingPrimaryDPName##", existingPrimaryDPName);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingPrimaryClientID##", existingPrimaryClientID);

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondary1DPID##", existingSecondary1DPID);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondary1DPName##", existingSecondary1DPName);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondary1ClientID##", existingSecondary1ClientID);

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondary2DPID##", existingSecondary2DPID);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondary2DPName##", existingSecondary2DPName);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingSecondary2ClientID##", existingSecondary2ClientID);

            // New demat rows for the request, read for every request but printed only for a DP
            // change.
            ssDataTable dtREKYC_DP = ssFunctions.getDataTable("REKYC_DP", "requestId='" + sqlValue(requestId) + "'");

            sec = 0;
            string NewPrimaryDPID = "NA";
            string NewPrimaryDPName = "NA";
            string NewPrimaryClientID = "NA";

            string NewSecondary1DPID = "";
            string NewSecondary1DPName = "";
            string NewSecondary1ClientID = "";

            string NewSecondary2DPID = "";
            string NewSecondary2DPName = "";
            string NewSecondary2ClientID = "";

            string unfreezeReqDPName = "NA";
            string unfreezeReqDPID = "NA";
            string unfreezeReqClientID = "NA";
            string unfreezeReqDPfreezeCode = "NA";

            // Without a DP change, the new primary prints 'NA' and the secondary slots stay empty.
            if (changes.Split(',').Contains("DP"))
            {
                foreach (DataRow drow in dtREKYC_DP.Rows)
                {
                    string type = Convert.ToString(drow["type"]).Trim();
                    string dpStatus = Convert.ToString(drow["dpStatus"]).Trim();
                    string freezeCode = Convert.ToString(drow["freezeCode"]).Trim();
                    bool unfreeze = Convert.ToBoolean(drow["unfreezeReq"]);
                    string DPName = Convert.ToString(drow["DPName"]).Trim();
                    string DPID = Convert.ToString(drow["DPID"]).Trim();
                    string clientId = Convert.ToString(drow["clientId"]).Trim();

                    // Any row flagged for unfreezing fills the unfreeze placeholders; if several
                    // rows are flagged, the last one read wins.
                    if (unfreeze)
                    {
                        unfreezeReqDPName = DPName;
                        unfreezeReqDPID = DPID;
                        unfreezeReqClientID = clientId;
                        unfreezeReqDPfreezeCode = freezeCode;
                    }

                    if (type.ToUpper() == "Primary".ToUpper())
                    {
                        NewPrimaryDPID = DPID;
                        NewPrimaryDPName = DPName;
                        NewPrimaryClientID = clientId;

                    }
                    else
                    {
                        // Frozen secondary accounts that are not being unfrozen are skipped before
                        // counting, so they take no secondary slot. A frozen primary still fills
                        // the primary slot.
                        if (dpStatus.ToUpper() == "Frozen".ToUpper() && !unfreeze)
                        {
                            continue;
                        }
                        sec++;
                        if (sec == 1)
                        {
                            NewSecondary1DPID = DPID;
                            NewSecondary1DPName = DPName;
                            NewSecondary1ClientID = clientId;
                        }
                        if (sec == 2)
                        {
                            NewSecondary2DPID = DPID;
                            NewSecondary2DPName = DPName;
                            NewSecondary2ClientID = clientId;
                        }
                    }

                }
            }

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewPrimaryDPID##", NewPrimaryDPID);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewPrimaryDPName##", NewPrimaryDPName);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewPrimaryClientID##", NewPrimaryClientID);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondary1DPID##", NewSecondary1DPID);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondary1DPName##", NewSecondary1DPName);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondary1ClientID##", NewSecondary1ClientID);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondary2DPID##", NewSecondary2DPID);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondary2DPName##", NewSecondary2DPName);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewSecondary2ClientID##", NewSecondary2ClientID);

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##unfreezeReqDPName##", unfreezeReqDPName);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##unfreezeReqDPID##", unfreezeReqDPID);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##unfreezeReqClientID##", unfreezeReqClientID);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##unfreezeReqDPfreezeCode##", unfreezeReqDPfreezeCode);

            #endregion Demat Details

            #region Trading Preference
            // Lists the names of every true boolean column in the first REKYC_SEGMENTS row,
            // skipping requestId, npk and date (compared in lower case). Example: columns A true,
            // B false and C true give 'A, C' once the trailing comma is removed; none true gives
            // 'NA'.
            string TradingPreference = "";
            ssDataTable dtREKYC_SEGMENTS = ssFunctions.getDataTable("REKYC_SEGMENTS", "requestId='" + sqlValue(requestId) + "'");
            if (changes.Split(',').Contains("Segments"))
            {
                foreach (DataColumn column in dtREKYC_SEGMENTS.Columns)
                {
                    // The row-count test sits inside the loop, so an empty table leaves the
                    // preference empty.
                    if (dtREKYC_SEGMENTS.Rows.Count > 0 && column.ColumnName.ToLower() != "requestId".ToLower() && column.ColumnName.ToLower() != "npk".ToLower() && column.ColumnName.ToLower() != "date".ToLower())
                        TradingPreference += Convert.ToBoolean(dtREKYC_SEGMENTS.Rows[0][column]) ? column.ColumnName + ", " : "";
                }
            }
            TradingPreference = Regex.Replace(TradingPreference, ", $", "");
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##TradingPreference##", CommonFunctions.setEmptyDefaultValue(TradingPreference, "NA"));
            #endregion Trading Preference

            #region Nominees Data
            // Existing nominees come from DLMAST_NOMINEE and fill slots by NomineeNo 1 to 3; rows
            // with other numbers are ignored.
            DataTable dtPresentNomineesTable = getPresentNomineesTable();

            string ExistingNominee1Name = "";
            string ExistingNominee1Address = "";
            string ExistingNominee1Relationship = "";
            string ExistingNominee1Percentage = "";
            string ExistingNominee2Name = "";
            string ExistingNominee2Address = "";
            string ExistingNominee2Relationship = "";
            string ExistingNominee2Percentage = "";
            string ExistingNominee3Name = "";
            string ExistingNominee3Address = "";
            string ExistingNominee3Relationship = "";
            string ExistingNominee3Percentage = "";

            if (dtPresentNomineesTable.Rows.Count > 0)
            {
                foreach (DataRow drow in dtPresentNomineesTable.Rows)
                {
                    string NomineeNo = Convert.ToString(drow["NomineeNo"]).Trim();
                    string Prefix = Convert.ToString(drow["Prefix"]).Trim();
                    string Descr = Convert.ToString(drow["Descr"]).Trim();
                    string Relation = Convert.ToString(drow["Relation"]).Trim();
                    // An empty percent is taken as 100. The value is parsed and printed back, so
                    // '50.00' prints as 50.
                    string Percent = Convert.ToString(Convert.ToDouble(string.IsNullOrEmpty(Convert.ToString(drow["Percent"]).Trim()) ? "100" : Convert.ToString(drow["Percent"]).Trim()));
                    string Add1 = Convert.ToString(drow["Add1"]).Trim();
                    string Add2 = Convert.ToString(drow["Add2"]).Trim();
                    string Add3 = Convert.ToString(drow["Add3"]).Trim();
                    string City = Convert.ToString(drow["City"]).Trim();
                    string Pincode = Convert.ToString(drow["Pincode"]).Trim();
                    string State = Convert.ToString(drow["State"]).Trim();
                    string Country = Convert.ToString(drow["Country"]).Trim();
                    string address = Add1 + ", " + Add2 + ", " + Add3 + ", " + City + " - " + Pincode + ", " + State + ", " + Country;
                    string Mobile = Convert.ToString(drow["Mobile"]).Trim();
                    string Email = Convert.ToString(drow["Email"]).Trim();
                    string IdType = Convert.ToString(drow["IdType"]).Trim();
                    string IdNumber = Convert.ToString(drow["IdNumber"]).Trim();
                    string DOB = Convert.ToDateTime(drow["DOB"]).ToString("yyyy-MM-dd") == "1900-01-01" ? "" : Convert.ToDateTime(drow["DOB"]).ToString("yyyy-MM-dd");
                    bool IsMinor = Convert.ToBoolean(drow["IsMinor"]);
                    string GdPrefix = Convert.ToString(drow["GdPrefix"]).Trim();
                    string GdDescr = Convert.ToString(drow["GdDescr"]).Trim();
                    string GdRelation = Convert.ToString(drow["GdRelation"]).Trim();
                    string GdAdd1 = Convert.ToString(drow["GdAdd1"]).Trim();
                    string GdAdd2 = Convert.ToString(drow["GdAdd2"]).Trim();
                    string GdAdd3 = Convert.ToString(drow["GdAdd3"]).Trim();
                    string GdCity = Convert.ToString(drow["GdCity"]).Trim();
                    string GdPincode = Convert.ToString(drow["GdPincode"]).Trim();
                    string GdState = Convert.ToString(drow["GdState"]).Trim();
                    string GdCountry = Convert.ToString(drow["GdCountry"]).Trim();
                    string GdMobile = Convert.ToString(drow["GdMobile"]).Trim();
                    string GdEmail = Convert.ToString(drow["GdEmail"]).Trim();
                    string GdIdType = Convert.ToString(drow["GdIdType"]).Trim();
                    string GdIdNumber = Convert.ToString(drow["GdIdNumber"]).Trim();

                    if (NomineeNo == "1")
                    {
                        ExistingNominee1Name = Descr;
                        ExistingNominee1Address = address;
                        ExistingNominee1Relationship = Relation;
                        ExistingNominee1Percentage = Percent;
                    }
                    else if (NomineeNo == "2")
                    {
                        ExistingNominee2Name = Descr;
                        ExistingNominee2Address = address;
                        ExistingNominee2Relationship = Relation;
                        ExistingNominee2Percentage = Percent;
                    }
                    else if (NomineeNo == "3")
                    {
                        ExistingNominee3Name = Descr;
                        ExistingNominee3Address = address;
                        ExistingNominee3Relationship = Relation;
                        ExistingNominee3Percentage = Percent;
                    }
                }
            }

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee1Name##", ExistingNominee1Name);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee1Address##", ExistingNominee1Address);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee1Relationship##", ExistingNominee1Relationship);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee1Percentage##", ExistingNominee1Percentage);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee2Name##", ExistingNominee2Name);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee2Address##", ExistingNominee2Address);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee2Relationship##", ExistingNominee2Relationship);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee2Percentage##", ExistingNominee2Percentage);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee3Name##", ExistingNominee3Name);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee3Address##", ExistingNominee3Address);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee3Relationship##", ExistingNominee3Relationship);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee3Percentage##", ExistingNominee3Percentage);

            // New nominees for the request. Placeholders exist for nominees 1 to 3.
            ssDataTable dtREKYC_Nominees = ssFunctions.getDataTable("REKYC_Nominees", "requestId='" + sqlValue(requestId) + "'");

            bool isNomineeModificationReq = changes.Split(',').Contains("Nomination");
            bool isOptOutofNomination = false;

            // When the request has no nominee rows, three blank rows numbered 1 to 3 are saved to
            // REKYC_Nominees, so the loop below has rows to clear the numbered placeholders. This
            // writes to the database while the document is being filled.
            if(dtREKYC_Nominees.Rows.Count <1)
            {
                for (int nomineeNo = 1; nomineeNo <= 3; nomineeNo++)
                {
                    // Each blank row is appended, given its request id and number, and saved
                    // before the next is added.
                    dtREKYC_Nominees.ssAppendBlank();
                    dtREKYC_Nominees.ssReplace("requestId", requestId);
                    dtREKYC_Nominees.ssReplace("nomineeNo", nomineeNo);
                    dtREKYC_Nominees.ssUpdate();
                }
            }
            
            // Placeholders are built from each row's nomineeNo, so row 2 fills ##NewNominee2Name##
            // and so on. Without a Nomination change every value is empty.
            foreach (DataRow drow in dtREKYC_Nominees.Rows)
            {
                string NomineeNo = Convert.ToString(drow["nomineeNo"]).Trim();

                // If any row is opted out, the declarations after the loop switch to their opt-out
                // form.
                bool optOut = isNomineeModificationReq ? Convert.ToBoolean(drow["optOut"]) : (false);
                if(optOut)
                    isOptOutofNomination = true;
                string optOutYesNo = isNomineeModificationReq ? (optOut ? "Yes" : "No") : ("");

                string Nominee_Prefix = isNomineeModificationReq ? (Convert.ToString(drow["prefix"]).Trim()) : ("");
                string Nominee_Name = isNomineeModificationReq ? (Convert.ToString(drow["descr"]).Trim()) : ("");
                // Percent, address and minor's birth date are blanked when the nominee has no
                // name; the birth date is also blanked for opted-out rows.
                string Nominee_Percent = isNomineeModificationReq ? (string.IsNullOrEmpty(Nominee_Name) ? "" : Convert.ToString(drow["percent"]).Trim()) : ("");
                string Nominee_Relation = isNomineeModificationReq ? (Convert.ToString(drow["relation"]).Trim()) : ("");
                string Nominee_Add1 = isNomineeModificationReq ? (Convert.ToString(drow["Add1"]).Trim()) : ("");
                string Nominee_Add2 = isNomineeModificationReq ? (Convert.ToString(drow["Add2"]).Trim()) : ("");
                string Nominee_Add3 = isNomineeModificationReq ? (Convert.ToString(drow["Add3"]).Trim()) : ("");
                string Nominee_City = isNomineeModificationReq ? (Convert.ToString(drow["City"]).Trim()) : ("");
                string Nominee_Pin = isNomineeModificationReq ? (Convert.ToString(drow["Pin"]).Trim()) : ("");
                string Nominee_State = isNomineeModificationReq ? (Convert.ToString(drow["State"]).Trim()) : ("");
                string Nominee_Country = isNomineeModificationReq ? (Convert.ToString(drow["Country"]).Trim()) : ("");
                // Address parts are joined with ', ' and empty parts are skipped, so Add1 'X', an
                // empty Add2 and City 'Y' give 'X, Y'.
                string nomineeAdd = isNomineeModificationReq ? (string.IsNullOrEmpty(Nominee_Name) ? "" : Nominee_Add1 + (string.IsNullOrEmpty(Nominee_Add2) ? "" : ", " + Nominee_Add2) + (string.IsNullOrEmpty(Nominee_Add3) ? "" : ", " + Nominee_Add3) + (string.IsNullOrEmpty(Nominee_City) ? "" : ", " + Nominee_City) + (string.IsNullOrEmpty(Nominee_Pin) ? "" : ", " + Nominee_Pin) + (string.IsNullOrEmpty(Nominee_State) ? "" : ", " + Nominee_State) + (string.IsNullOrEmpty(Nominee_Country) ? "" : ", " + Nominee_Country)) : ("");
                string Nominee_Mobile = isNomineeModificationReq ? (Convert.ToString(drow["mobile"]).Trim()) : ("");
                string Nominee_Email = isNomineeModificationReq ? (Convert.ToString(drow["email"]).Trim()) : ("");
                string Nominee_proofId = isNomineeModificationReq ? (Convert.ToString(drow["IdProof"]).Trim()) : ("");
                // Id proof codes are shown as the display text of the matching item in the list
                // from eKYCfunctions.getIdType().
                Nominee_proofId = isNomineeModificationReq ? (string.IsNullOrEmpty(Nominee_proofId) ? "" : eKYCfunctions.getIdType().FindByValue(Nominee_proofId).Text) : ("");
                string Nominee_panNo = isNomineeModificationReq ? (Convert.ToString(drow["IdNumber"]).Trim()) : ("");

                bool isMinor = isNomineeModificationReq ? (Convert.ToBoolean(drow["isMinor"])) : (false);
                string isMinorYesNo = isNomineeModificationReq ? (isMinor ? "Yes" : "No") : ("");
                string Nominee_Minor_Birthdate = isNomineeModificationReq ? (string.IsNullOrEmpty(Nominee_Name) || optOut ? "" : Convert.ToDateTime(drow["DOB"]).ToString("dd-MM-yyyy")) : ("");

                string guardianPrefix = isNomineeModificationReq ? (Convert.ToString(drow["GDprefix"]).Trim()) : ("");
                string guardianName = isNomineeModificationReq ? (Convert.ToString(drow["GDdescr"]).Trim()) : ("");
                string guardianRelationship = isNomineeModificationReq ? (Convert.ToString(drow["GDrelation"]).Trim()) : ("");
                string guardianAdd1 = isNomineeModificationReq ? (Convert.ToString(drow["GDAdd1"]).Trim()) : ("");
                string guardianAdd2 = isNomineeModificationReq ? (Convert.ToString(drow["GDAdd2"]).Trim()) : ("");
                string guardianAdd3 = isNomineeModificationReq ? (Convert.ToString(drow["GDAdd3"]).Trim()) : ("");
                string guardianCity = isNomineeModificationReq ? (Convert.ToString(drow["GDCity"]).Trim()) : ("");
                string guardianPin = isNomineeModificationReq ? (Convert.ToString(drow["GDPin"]).Trim()) : ("");
                string guardianState = isNomineeModificationReq ? (Convert.ToString(drow["GDState"]).Trim()) : ("");
                string guardianCountry = isNomineeModificationReq ? (Convert.ToString(drow["GDCountry"]).Trim()) : ("");
                // The guardian address is built only for minors; the other guardian fields print
                // whatever is stored.
                string guardianAdd = isNomineeModificationReq ? (!isMinor ? "" : guardianAdd1 + (string.IsNullOrEmpty(guardianAdd2) ? "" : ", " + guardianAdd2) + (string.IsNullOrEmpty(guardianAdd3) ? "" : ", " + guardianAdd3) + (string.IsNullOrEmpty(guardianCity) ? "" : ", " + guardianCity) + (string.IsNullOrEmpty(guardianPin) ? "" : ", " + guardianPin) + (string.IsNullOrEmpty(guardianState) ? "" : ", " + guardianState) + (string.IsNullOrEmpty(guardianCountry) ? "" : ", " + guardianCountry)) : ("");
                string guardianMobile = isNomineeModificationReq ? (Convert.ToString(drow["GDmobile"]).Trim()) : ("");
                string guardianEmail = isNomineeModificationReq ? (Convert.ToString(drow["GDemail"]).Trim()) : ("");
                string guardianProofId = isNomineeModificationReq ? (Convert.ToString(drow["GDIdProof"]).Trim()) : ("");
                guardianProofId = isNomineeModificationReq ? (string.IsNullOrEmpty(guardianProofId) ? "" : eKYCfunctions.getIdType().FindByValue(guardianProofId).Text) : ("");
                string guardianPanNo = isNomineeModificationReq ? (Convert.ToString(drow["GDIdNumber"]).Trim()) : ("");


                // Nominee 1 with no name prints 'Optout' when opted out and 'NA' otherwise.
                // Nominees 2 and 3 with no name stay empty.
                string newNomineeName = (NomineeNo == "1" && string.IsNullOrEmpty(Nominee_Name) && optOut)? "Optout": Nominee_Name;
                if (NomineeNo == "1" && string.IsNullOrEmpty(newNomineeName))
                    newNomineeName = "NA";

                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##optOutYesNoNominee" + NomineeNo + "##", optOutYesNo);

                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + NomineeNo + "Prefix##", Nominee_Prefix);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + NomineeNo + "Name##", newNomineeName);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + NomineeNo + "Address##", nomineeAdd);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + NomineeNo + "Percentage##", Nominee_Percent);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + NomineeNo + "Relationship##", Nominee_Relation);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + NomineeNo + "Add1##", Nominee_Add1);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + NomineeNo + "Add2##", Nominee_Add2);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + NomineeNo + "Add3##", Nominee_Add3);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + NomineeNo + "City##", Nominee_City);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + NomineeNo + "Pincode##", Nominee_Pin);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + NomineeNo + "State##", Nominee_State);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + NomineeNo + "Country##", Nominee_Country);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + NomineeNo + "Mobile##", Nominee_Mobile);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + NomineeNo + "Email##", Nominee_Email);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + NomineeNo + "IdProof##", Nominee_proofId);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + NomineeNo + "IdNumber##", Nominee_panNo);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + NomineeNo + "MinorYesNo##", isMinorYesNo);
                // The minor's birth date prints only when the nominee is marked minor.
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNomineeMinor" + NomineeNo + "DOB##", isMinorYesNo == "Yes" ? Nominee_Minor_Birthdate : "");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + NomineeNo + "GDprefix##", guardianPrefix);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + NomineeNo + "GdDescr##", guardianName);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + NomineeNo + "GdRelation##", guardianRelationship);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + NomineeNo + "GdAddress##", guardianAdd);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + NomineeNo + "GDAdd1##", guardianAdd1);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + NomineeNo + "GDAdd2##", guardianAdd2);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + NomineeNo + "GDAdd3##", guardianAdd3);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + NomineeNo + "GDCity##", guardianCity);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + NomineeNo + "GdPincode##", guardianPin);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + NomineeNo + "GDState##", guardianState);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + NomineeNo + "GDCountry##", guardianCountry);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + NomineeNo + "GdMobile##", guardianMobile);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + NomineeNo + "GdEmail##", guardianEmail);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + NomineeNo + "GdIdProof##", guardianProofId);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + NomineeNo + "GDIdNumber##", guardianPanNo);

            }

            // Nomination declaration placeholders are all empty without a Nomination change. With
            // one, either the nomination set (client name, issue date, UCC, DP client id) or the
            // opt-out set is filled, chosen by isOptOutofNomination.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NominationClientName##", isNomineeModificationReq ? (isOptOutofNomination ? "Optout" : DescrName) : ("")); //for declearing nomination
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NominationDate##", isNomineeModificationReq ? (isOptOutofNomination ? "" : issueDate) : ("")); //for declearing nomination
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NominationUCC##", isNomineeModificationReq ? (NSE_ALIAS) : ("")); //for declearing nomination
            // The DP client id comes from the session's BenAcNum and is empty when that is not
            // set.
            string NomineeDPClientId = string.IsNullOrEmpty(ssApp.oApp.SessionVars.BenAcNum) ? "" : ssApp.oApp.SessionVars.BenAcNum;
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NominationDPClientId##", isNomineeModificationReq ? ((dtREKYC_Nominees.Rows.Count > 0) ? NomineeDPClientId : string.Empty) : ("")); //for declearing nomination
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##OptOutNominationDate##", isNomineeModificationReq ? (isOptOutofNomination ? issueDate : "") : ("")); //for declearing nomination
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##OptoutNominationName##", isNomineeModificationReq ? (isOptOutofNomination ? DescrName : "") : ("")); //for declearing nomination
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##OptoutNominationUCC##", isNomineeModificationReq ? (isOptOutofNomination ? NSE_ALIAS : "") : ("")); //for declearing nomination
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##OptoutNominationDPClientId##", isNomineeModificationReq ? (isOptOutofNomination ? NomineeDPClientId : "") : ("")); //for declearing nomination

            #endregion Nomination
        }
        /// <summary>
        /// Returns the client's open demat accounts with non-empty DP ids, trimmed names and a
        /// derived DpStatus. An empty BOSUSPDT means Active and any other value means Frozen. NULL
        /// means External, which also covers accounts with no CLLIST match through the left join.
        /// </summary>
        private DataTable getDPDetailsDataTable()
        {
            // USE switches the connection to the session's client database first, so the
            // unqualified table names resolve there.
            string sql = @"
                            USE [" + ssApp.oApp.SessionVars.cDbName + @"]  
                                select
                                LTRIM(RTRIM(DPMAST.DPID)) + LTRIM(RTRIM(CDMAST.CLIENTID)) as ID,
                                LTRIM(RTRIM(CDMAST.TYPE)) as TYPE,
                                LTRIM(RTRIM(CDMAST.CLIENTID)) as CLIENTID,
                                LTRIM(RTRIM(DPMAST.DPID)) as DPID,
                                LTRIM(RTRIM(DPMAST.DESCR)) as DPName,
                                CDMAST.SUBCD,
                                CDMAST.DPCODE,
                                CDMAST.POA_RECVD,
                                CDMAST.NBFC_POA,
                                CDMAST.RegPending,
                                CDMAST.Closed,
                                CLLIST.CO,
                                CLLIST.BRANCHID,
                                CLLIST.BENTYPE,
                                CLLIST.BEN1HOLDER,
                                CLLIST.BEN2HOLDER,
                                CLLIST.BEN3HOLDER,
                                CLLIST.BOSUSPDT,
	                            CLLIST.BENCLOSEDT,
	                            CLLIST.ACTIVEDT,
	                            CLLIST.BENSTAT,
                                CASE 
                                    WHEN BOSUSPDT='' THEN 'Active'
                                    WHEN BOSUSPDT is null THEN 'External'
                                    ELSE 'Frozen'
                                END AS  DpStatus
                                FROM CDMAST 
                                JOIN DPMAST on CDMAST.DPCODE=DPMAST.DPCODE
                                LEFT JOIN CLLIST on CDMAST.CLIENTID=CLLIST.BENACNUM 
                                WHERE CDMAST.SUBCD='" + sqlValue(ssApp.oApp.SessionVars.Subcd) + "' AND CDMAST.Closed=0 AND DPMAST.DPID<>''";
            SqlDataAdapter ssda = new SqlDataAdapter(sql, ssConnApp.oApp.oDbEngine.oConnection);
            DataTable dtBankMast = new DataTable();
            ssda.Fill(dtBankMast);
            return dtBankMast;
        }
        /// <summary>
        /// Reads the client's saved nominees from DLMAST_NOMINEE, with text columns trimmed and
        /// MinorDOB renamed to DOB, the names replaceWordVariables reads. Page_Load uses the row
        /// count to tell whether any nominee exists.
        /// </summary>
        private DataTable getPresentNomineesTable()
        {
            ssDataFilter ssFilter = new ssDataFilter();
            ssFilter.TableName = "DLMAST_NOMINEE";
            ssFilter.Columns = @"NomineeNo,
                                        Date,
                                        LTRIM(RTRIM(Prefix)) as Prefix,
                                        LTRIM(RTRIM(Descr)) as Descr,
                                        [Percent],
                                        LTRIM(RTRIM(Relation)) as Relation,
                                        LTRIM(RTRIM(Add1)) as Add1,
                                        LTRIM(RTRIM(Add2)) as Add2,
                                        LTRIM(RTRIM(Add3)) as Add3,
                                        LTRIM(RTRIM(City)) as City,
                                        LTRIM(RTRIM(Pincode)) as Pincode,
                                        LTRIM(RTRIM(State)) as State,
                                        LTRIM(RTRIM(Country)) as Country,
                                        LTRIM(RTRIM(Mobile)) as Mobile,
                                        LTRIM(RTRIM(Phone)) as Phone,
                                        LTRIM(RTRIM(Email)) as Email,
                                        LTRIM(RTRIM(IdType)) as IdType,
                                        LTRIM(RTRIM(IdNumber)) as IdNumber,
                                        IsMinor,
                                        MinorDOB as DOB,
                                        LTRIM(RTRIM(GdPrefix)) as GdPrefix,
                                        LTRIM(RTRIM(GdDescr)) as GdDescr,
                                        LTRIM(RTRIM(GdRelation)) as GdRelation,
                                        LTRIM(RTRIM(GdAdd1)) as GdAdd1,
                                        LTRIM(RTRIM(GdAdd2)) as GdAdd2,
                                        LTRIM(RTRIM(GdAdd3)) as GdAdd3,
                                        LTRIM(RTRIM(GdCity)) as GdCity,
                                        LTRIM(RTRIM(GdPincode)) as GdPincode,
                                        LTRIM(RTRIM(GdState)) as GdState,
                                        LTRIM(RTRIM(GdCountry)) as GdCountry,
                                        LTRIM(RTRIM(GdMobile)) as GdMobile,
                                        LTRIM(RTRIM(GdPhone)) as GdPhone,
                                        LTRIM(RTRIM(GdEmail)) as GdEmail,
                                        LTRIM(RTRIM(GdIdType)) as GdIdType,
                                        LTRIM(RTRIM(GdIdNumber)) as GdIdNumber";
            ssFilter.AddWhere("SUBCD='" + sqlValue(ssApp.oApp.SessionVars.Subcd) + "'");
            return ssFilter.getDataTable(true);
        }
        /// <summary>
        /// Completes the PDF at pdfPath after conversion. Missing or oversized uploads are rejected
        /// with a message and a false return. Otherwise it stamps the photo and signature at
        /// configured positions, records the form's page count in Session, then appends each
        /// uploaded document as extra pages. The append order fixes the page order of the final
        /// document, and true means the PDF is complete.
        /// </summary>
        private bool insertFilesintoPDF(string baseReActivationTemplatesFolderPath, string baseReActivationTempFolderPath, string pdfPath,ssDataTable dtREKYC_REQUESTS)
        {
            bool isReactivationReq = Convert.ToBoolean(dtREKYC_REQUESTS.Rows[0]["reactivationReq"]);
            string changes = Convert.ToString(dtREKYC_REQUESTS.Rows[0]["changes"]);
            bool isKRAChanges = isReactivationReq || ReKYCFunctions.isKRAChanges(changes);

            #region checking mandatory files contents
            // Only the first documents row is used. A missing row is reported through the modal
            // rather than redirected.
            ssDataTable dtREKYC_documents = ssFunctions.getDataTable("REKYC_documents", "requestId='" + sqlValue(requestId) + "'");
            if (dtREKYC_documents.Rows.Count < 1)
            {
                hdnMsgModalOpen.Value = "Error in upload file" + "####" + "Documents files not available! Please upload.";
                return false;
            }

            string capturePhotoFileContent = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREKYC_documents.Rows[0]["capturePhotoFileContent"]), string.Empty);
            string capturephotoFileName = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREKYC_documents.Rows[0]["capturePhotoFileName"]), string.Empty);
            string signatureFileContent = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREKYC_documents.Rows[0]["signatureFileContent"]), string.Empty);
            string signatureFileName = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREKYC_documents.Rows[0]["signatureFileName"]), string.Empty);
            string panFileName = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREKYC_documents.Rows[0]["panFileName"]), string.Empty);
            string panFileContent= CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREKYC_documents.Rows[0]["panFileContent"]), string.Empty);
            string Aadhaar1FileContent = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREKYC_documents.Rows[0]["AadhaarFileContent"]), string.Empty);
            string Aadhaar1FileName = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREKYC_documents.Rows[0]["AadhaarFileName"]), string.Empty);

            // The photo, then PAN and Aadhaar, then the signature are checked in that order, and
            // the first gap found is the one reported.
            if (isKRAChanges && string.IsNullOrEmpty(capturePhotoFileContent))
            {
                hdnMsgModalOpen.Value = "Error in upload file" + "####" + "Photo not available! Please capture your Photo.";
                return false;
            }
            if (isKRAChanges && (string.IsNullOrEmpty(panFileContent) || string.IsNullOrEmpty(Aadhaar1FileContent)))
            {
                hdnMsgModalOpen.Value = "Error in upload file" + "####" + "PAN/Aadhaar files not available! Please upload.";
                return false;
            }
            if (string.IsNullOrEmpty(signatureFileContent))
            {
                hdnMsgModalOpen.Value = "Error in upload file" + "####" + "Signature not available! Please upload.";
                return false;
            }

            string Income1Filename = Convert.ToString(dtREKYC_documents.Rows[0]["IncomePrfFileName"]);
            string IncomePrfFileContent = Convert.ToString(dtREKYC_documents.Rows[0]["IncomePrfFileContent"]);
            string Income2FileName = Convert.ToString(dtREKYC_documents.Rows[0]["IncomePrfFile2Name"]);
            string IncomePrfFile2Content = Convert.ToString(dtREKYC_documents.Rows[0]["IncomePrfFile2Content"]);

            // Sizes are the byte counts of the stored text under Encoding.Default, divided twice
            // by 1024 to give MiB.
            byte[] buffer = Encoding.Default.GetBytes(capturePhotoFileContent);
            float Photolength = buffer.Length;
            float Photolength1 = Photolength / 1024 / 1024;

            byte[] buffer1 = Encoding.Default.GetBytes(signatureFileContent);
            float Sigh1length = buffer1.Length;
            float Sigh1length1 = Sigh1length / 1024 / 1024;

            byte[] buffer2 = Encoding.Default.GetBytes(panFileContent);
            float pan1length = buffer2.Length;
            float pan1length1 = pan1length / 1024 / 1024;

            byte[] buffer3 = Encoding.Default.GetBytes(Aadhaar1FileContent);
            float Aadhaar1length = buffer3.Length;
            float Aadhaar1length1 = Aadhaar1length / 1024 / 1024;
            // Signature, PAN and Aadhaar are rejected above 1 MiB: 1,200,000 bytes is about 1.14
            // and fails, while 900,000 bytes is about 0.86 and passes. Empty PAN or Aadhaar
            // content skips its check.
            if (Sigh1length1 > 1)
            {
                hdnMsgModalOpen.Value = "Error in signature file upload " + "####" + "You probably tried to upload a file that is too large! Please do not upload file that larger than 500 KB.";
                return false;
            }
            if (!string.IsNullOrEmpty(panFileContent) && pan1length1 > 1)
            {
                hdnMsgModalOpen.Value = "Error in PAN card copy file" + "####" + "You probably tried to upload a file that is too large! Please do not upload file that larger than 500 KB.";
                return false;
            }
            if (!string.IsNullOrEmpty(Aadhaar1FileContent) && Aadhaar1length1 > 1)
            {
                hdnMsgModalOpen.Value = "Error in Aadhaar copy file" + "####" + "You probably tried to upload a file that is too large! Please do not upload file that larger than 500 KB.";
                return false;
            }

            byte[] buffer4 = Encoding.Default.GetBytes(IncomePrfFileContent);
            float Income1Length = buffer4.Length;
            float Income1Length1 = Income1Length / 1024 / 1024;

            byte[] buffer5 = Encoding.Default.GetBytes(IncomePrfFile2Content);
            float Income2Length = buffer5.Length;
            float Income2Length1 = Income2Length / 1024 / 1024;
            // Each income proof file is rejected above 4 MiB; empty ones are skipped.
            if (!string.IsNullOrEmpty(IncomePrfFileContent) && Income1Length1 > 4)
            {
                hdnMsgModalOpen.Value = "Error in Income Proof file upload " + "####" + "You probably tried to upload a file that is too large! Please do not upload file that larger than 4 MB.";
                return false;
            }
            if (!string.IsNullOrEmpty(IncomePrfFile2Content) && Income2Length1 > 4)
            {
                hdnMsgModalOpen.Value = "Error in Income Proof file 2 upload " + "####" + "You probably tried to upload a file that is too large! Please do not upload file that larger than 4 MB.";
                return false;
            }
            #endregion

            #region save images from database into temperary files
            // The photo and signature are written to temp files because insertImageToPDF takes a
            // file path. The photo is optional here, since non-KRA requests may have none.
            string photoTempFileName = string.IsNullOrEmpty(capturePhotoFileContent) ? "" : CommonFunctions.saveTempFile(baseReActivationTempFolderPath, requestId, System.IO.Path.GetFileName(capturephotoFileName), Encoding.Default.GetBytes(capturePhotoFileContent));
            string sigFileName = CommonFunctions.saveTempFile(baseReActivationTempFolderPath, requestId, System.IO.Path.GetFileName(signatureFileName), Encoding.Default.GetBytes(signatureFileContent));
            #endregion

            #region getting coordinates
            // COORDINATES_REACT_SETUP holds JSON including PDFphoto and PDFWetSignature. Each is a
            // list of placements separated by ';', and each placement is five comma-separated
            // integers.
            string SampleJson = ssFunctions.GetKeyData("COORDINATES_REACT_SETUP", "", 0).Trim();
            dynamic jsonCoordinates = JsonConvert.DeserializeObject<dynamic>(SampleJson);
            string photoCoordinatesconcatenated = jsonCoordinates["PDFphoto"];
            string sigCoordinatesconcatenated = jsonCoordinates["PDFWetSignature"];
            #endregion


            #region insert temp photo file into pdf
            if (!string.IsNullOrEmpty(capturePhotoFileContent))
            {
                // The first integer of each placement goes before the image path and the other
                // four go after it in the insertImageToPDF call. A placement with fewer than five
                // parts, or a non-numeric part, throws.
                foreach (string coordinate in photoCoordinatesconcatenated.Split(';'))
                {
                    string[] encryptedStringParts = coordinate.Split(',');
                    pdfModification.insertImageToPDF(pdfPath, Convert.ToInt32(encryptedStringParts[0]), photoTempFileName, Convert.ToInt32(encryptedStringParts[1]), Convert.ToInt32(encryptedStringParts[2]), Convert.ToInt32(encryptedStringParts[3]), Convert.ToInt32(encryptedStringParts[4]), "");
                }
            }
            #endregion

            #region insert temp signature file into pdf
            // The signature is always stamped, unlike the photo, because an empty signature was
            // rejected above.
            foreach (string coordinate in sigCoordinatesconcatenated.Split(';'))
            {
                string[] encryptedStringParts = coordinate.Split(',');
                pdfModification.insertImageToPDF(pdfPath, Convert.ToInt32(encryptedStringParts[0]), sigFileName, Convert.ToInt32(encryptedStringParts[1]), Convert.ToInt32(encryptedStringParts[2]), Convert.ToInt32(encryptedStringParts[3]), Convert.ToInt32(encryptedStringParts[4]), "");
            }
            #endregion

            #region delete temp image files
            // Temp image files are removed once every placement has been stamped.
            if (!string.IsNullOrEmpty(capturePhotoFileContent))
                CommonFunctions.deleteFile(photoTempFileName);
            CommonFunctions.deleteFile(sigFileName);
            #endregion

            // The page count is taken after the images are stamped but before any attachment is
            // appended, so it is the last page of the filled form. addStamptoPDF uses it as the
            // stamp position when no fixed page is configured.
            int documentLastPageNo = pdfModification.getPdfDocumentLastPageNo(pdfPath);
            Session["documentLastPageNo"] = documentLastPageNo;

            #region PAN card copy insert in PDF file if availble
            // PAN and Aadhaar copies are appended only for KRA-affecting requests; the signature
            // and photo are appended for every request that has them.
            if (isKRAChanges && !string.IsNullOrEmpty(panFileContent))
                insertFileintoPDF(baseReActivationTempFolderPath, pdfPath, panFileName, Encoding.Default.GetBytes(panFileContent), "PAN card");
            #endregion

            #region Aadhaar Front copy insert in PDF file if availble
            if (isKRAChanges && !string.IsNullOrEmpty(Aadhaar1FileContent))
                insertFileintoPDF(baseReActivationTempFolderPath, pdfPath, Aadhaar1FileName, Encoding.Default.GetBytes(Aadhaar1FileContent), "Aadhaar");
            #endregion Aadhaar Front copy insert in PDF file if availble

            #region Signature insert in PDF file if availble
            if (!string.IsNullOrEmpty(signatureFileContent))
                insertFileintoPDF(baseReActivationTempFolderPath, pdfPath, signatureFileName, Encoding.Default.GetBytes(signatureFileContent), "Signature");
            #endregion

            #region Photo file insert in PDF file if availble
            if (!string.IsNullOrEmpty(capturePhotoFileContent))
                insertFileintoPDF(baseReActivationTempFolderPath, pdfPath, capturephotoFileName, Encoding.Default.GetBytes(capturePhotoFileContent), "Photo");
            #endregion

            #region Income files insert in PDF file if availble
            // Income proofs are appended only for an Income change, even when files exist
            // otherwise.
            if (changes.Split(',').Contains("Income") && !string.IsNullOrEmpty(IncomePrfFileContent))
            {
                insertFileintoPDF(baseReActivationTempFolderPath, pdfPath, Income1Filename, Encoding.Default.GetBytes(IncomePrfFileContent), "Income Proof");
            }
            
            #endregion

            #region Income files insert in PDF file if availble
            if (changes.Split(',').Contains("Income") && !string.IsNullOrEmpty(IncomePrfFile2Content))
            {
                insertFileintoPDF(baseReActivationTempFolderPath, pdfPath, Income2FileName, Encoding.Default.GetBytes(IncomePrfFile2Content), "Income Proof 2");
            }

            #endregion

            #region bank verification document
            // New bank rows are read for every request but appended only for a Bank change.
            ssDataTable dtREKYC_Banks = ssFunctions.getDataTable("REKYC_Banks", "requestId='" + sqlValue(requestId) + "'");
            if (changes.Split(',').Contains("Bank"))
            {
                foreach (DataRow drow in dtREKYC_Banks.Rows)
                {
                    string bank = CommonFunctions.setEmptyDefaultValue(Convert.ToString(drow["bank"]), string.Empty).Trim();
                    string RTGS = CommonFunctions.setEmptyDefaultValue(Convert.ToString(drow["RTGS"]), string.Empty).Trim();
                    string acNo = CommonFunctions.setEmptyDefaultValue(Convert.ToString(drow["acNo"]), string.Empty).Trim();
                    string verification = CommonFunctions.setEmptyDefaultValue(Convert.ToString(drow["verification"]), string.Empty).Trim();
                    string verificationFileContent = CommonFunctions.setEmptyDefaultValue(Convert.ToString(drow["verificationFileContent"]), string.Empty);
                    string verificationFileName = CommonFunctions.setEmptyDefaultValue(Convert.ToString(drow["verificationFileName"]), string.Empty).Trim();
                    // Each new bank that has both a verification file and its name gets a page
                    // titled with the bank, the RTGS value in brackets, the account number and the
                    // verification type.
                    if (!string.IsNullOrEmpty(verificationFileContent) && !string.IsNullOrEmpty(verificationFileName))
                    {
                        insertFileintoPDF(baseReActivationTempFolderPath, pdfPath, verificationFileName, Encoding.Default.GetBytes(verificationFileContent), bank + "[" + RTGS + "]" + " ACNO: " + acNo + " - " + "Bank verification: " + verification);
                    }
                }
            }
            #endregion

            #region authorized representative files
            // Representative files are appended only for that change and only from the first row.
            ssDataTable dtREKYC_AUTHREP = ssFunctions.getDataTable("REKYC_AUTHREP", "requestId='" + sqlValue(requestId) + "'");
            if (changes.Split(',').Contains("Authorized Representative") && dtREKYC_AUTHREP.Rows.Count > 0)
            {
                // The representative's photo, signature, PAN and Aadhaar are each appended when
                // their content is present.
                string PhotoFileContent = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREKYC_AUTHREP.Rows[0]["PhotoFileContent"]), string.Empty);
                string PhotoFileName = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREKYC_AUTHREP.Rows[0]["PhotoFileName"]), string.Empty);
                if (!string.IsNullOrEmpty(PhotoFileContent))
                    insertFileintoPDF(baseReActivationTempFolderPath, pdfPath, PhotoFileName, Encoding.Default.GetBytes(PhotoFileContent), "Authorized Representative's Photo");


                string SignatureFileContent = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREKYC_AUTHREP.Rows[0]["SignatureFileContent"]), string.Empty);
                string SignatureFileName = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREKYC_AUTHREP.Rows[0]["SignatureFileName"]), string.Empty);
                if (!string.IsNullOrEmpty(SignatureFileContent))
                    insertFileintoPDF(baseReActivationTempFolderPath, pdfPath, SignatureFileName, Encoding.Default.GetBytes(SignatureFileContent), "Authorized Representative's Signature");

                string PANFileContent = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREKYC_AUTHREP.Rows[0]["PANFileContent"]), string.Empty);
                string PANFileName = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREKYC_AUTHREP.Rows[0]["PANFileName"]), string.Empty);
                if (!string.IsNullOrEmpty(PANFileContent))
                    insertFileintoPDF(baseReActivationTempFolderPath, pdfPath, PANFileName, Encoding.Default.GetBytes(PANFileContent), "Authorized Representative's PAN");


                string aadhaarCopyFileContent = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREKYC_AUTHREP.Rows[0]["AadhaarFileContent"]), string.Empty);
                string aadhaarCopyFileName = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREKYC_AUTHREP.Rows[0]["AadhaarFileName"]), string.Empty);
                if (!string.IsNullOrEmpty(aadhaarCopyFileContent))
                    insertFileintoPDF(baseReActivationTempFolderPath, pdfPath, aadhaarCopyFileName, Encoding.Default.GetBytes(aadhaarCopyFileContent), "Authorized Representative's Aadhaar");
            }
            #endregion

            #region Demat account Master copy insert in PDF file if availble
            // Demat rows are read for every request; their client master files are appended only
            // for a DP change.
            ssDataTable dtREKYC_DP = ssFunctions.getDataTable("REKYC_DP", "requestId='" + sqlValue(requestId) + "'");
            if (changes.Split(',').Contains("DP"))
            {
                foreach (DataRow drow in dtREKYC_DP.Rows)
                {
                    string type = Convert.ToString(drow["type"]);
                    string dpStatus = Convert.ToString(drow["dpStatus"]);
                    string freezeCode = Convert.ToString(drow["freezeCode"]);
                    bool unfreeze = Convert.ToBoolean(drow["unfreezeReq"]);
                    string DPName = Convert.ToString(drow["DPName"]);
                    string DPID = Convert.ToString(drow["DPID"]);
                    string clientId = Convert.ToString(drow["clientId"]);
                    string clientMasterFileContent = CommonFunctions.setEmptyDefaultValue(Convert.ToString(drow["clientMasterFileContent"]), string.Empty);
                    string clientMasterFileName = CommonFunctions.setEmptyDefaultValue(Convert.ToString(drow["clientMasterFileName"]), string.Empty);
                    // Each row with a client master file is appended, titled with its DP id and
                    // client id joined with no separator.
                    if (!string.IsNullOrEmpty(clientMasterFileContent))
                        insertFileintoPDF(baseReActivationTempFolderPath, pdfPath, clientMasterFileName, Encoding.Default.GetBytes(clientMasterFileContent), "Other Demat Account [" + DPID + clientId + "] client master");

                }
            }
            #endregion

            #region Nominee id proof and guardian id proof files copy insert in PDF file if availble
            // Nominee rows for the id proof attachments, used only for a Nomination change.
            ssDataTable dtREKYC_Nominees = ssFunctions.getDataTable("REKYC_Nominees", "requestId='" + sqlValue(requestId) + "'");
            if (changes.Split(',').Contains("Nomination"))
            {
                foreach (DataRow drow in dtREKYC_Nominees.Rows)
                {
                    bool optOut = Convert.ToBoolean(drow["optOut"]);
                    // The loop stops at the first opted-out row, so no id proofs from rows after
                    // it are appended.
                    if (optOut)
                    {
                        break;
                    }
                    string NomineeNo = Convert.ToString(drow["nomineeNo"]).Trim();

                    string descr = Convert.ToString(drow["descr"]).Trim();
                    // Rows with no nominee name, such as the blank rows saved during document
                    // filling, are skipped.
                    if (string.IsNullOrEmpty(descr)) continue;

                    string IdProof = Convert.ToString(drow["IdProof"]).Trim();
                    IdProof = string.IsNullOrEmpty(IdProof) ? "" : eKYCfunctions.getIdType().FindByValue(IdProof).Text;

                    string nomineeIDfileContent = CommonFunctions.setEmptyDefaultValue(Convert.ToString(drow["IdFileContent"]), string.Empty);
                    string nomineeIDfileName = CommonFunctions.setEmptyDefaultValue(Convert.ToString(drow["IdFileName"]), string.Empty);
                    if (!string.IsNullOrEmpty(nomineeIDfileContent))
                        insertFileintoPDF(baseReActivationTempFolderPath, pdfPath, nomineeIDfileName, Encoding.Default.GetBytes(nomineeIDfileContent), "Nominee" + NomineeNo + " Id Proof" + ": " + IdProof);

                    // The guardian's id proof is appended only for a minor nominee.
                    bool IsMinor = Convert.ToBoolean(drow["isMinor"]);
                    if (!IsMinor)
                    { continue; }
                    string GDIdProof = Convert.ToString(drow["GDIdProof"]).Trim();
                    GDIdProof = string.IsNullOrEmpty(GDIdProof) ? "" : eKYCfunctions.getIdType().FindByValue(GDIdProof).Text;

                    string gurdianIDfileContent = CommonFunctions.setEmptyDefaultValue(Convert.ToString(drow["GDIdFileContent"]), string.Empty);
                    string gurdianIDfileName = CommonFunctions.setEmptyDefaultValue(Convert.ToString(drow["GDIdFileName"]), string.Empty);
                    if (!string.IsNullOrEmpty(gurdianIDfileContent))
                        insertFileintoPDF(baseReActivationTempFolderPath, pdfPath, gurdianIDfileName, Encoding.Default.GetBytes(gurdianIDfileContent), "Nominee" + NomineeNo + " Guardian's Id Proof" + ": " + GDIdProof);

                }
            }
            #endregion
            return true;
        }
        /// <summary>
        /// Appends one uploaded file to pdfPath. It writes the bytes to a temp file, merges it as
        /// pages when the name ends in .pdf (any letter case) or places it as an image otherwise,
        /// then deletes the temp file. The title is 'fileFor: fileName', or just the file name when
        /// fileFor is empty, for example 'PAN card: pan.jpg'.
        /// </summary>
        private void insertFileintoPDF(string baseEKYCTempFolderPath, string pdfPath, string fileName, byte[] fileBytes, string fileFor = "")
        {
            // The temp name uses the request id, a timestamp and only the file-name part of
            // fileName, so any folder part of the stored name is dropped.
            string eKYCtempFileName = "temp_" + requestId + "_" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + "_" + System.IO.Path.GetFileName(fileName);
            string eKYCtempfile = baseEKYCTempFolderPath + @"\" + eKYCtempFileName;
            File.WriteAllBytes(eKYCtempfile, fileBytes);
            string title = string.IsNullOrEmpty(fileFor) ? fileName : fileFor + ": " + fileName;
            // Only the extension of the stored name decides the path taken, so content named .jpg
            // always goes to the image call.
            if (Path.GetExtension(fileName).Replace(".", "").Trim().ToUpper() == "PDF".ToUpper())
            {
                // pdfPath is passed again as the docNumber argument of insertPDFintoPDF.
                string docNumber = pdfPath;
                pdfModification.insertPDFintoPDF(pdfPath, eKYCtempfile, docNumber, title);
            }
            else
            {
                // Photo images get one fixed set of placement values and every other image gets
                // another.
                if (fileFor == "Photo")
                    pdfModification.insertImageToPDF(pdfPath, eKYCtempfile, Convert.ToInt32(310), Convert.ToInt32(320), 50, 50, title);
                else
                    pdfModification.insertImageToPDF(pdfPath, eKYCtempfile, Convert.ToInt32(480), Convert.ToInt32(320), 50, 50, title);
            }
            CommonFunctions.deleteFile(eKYCtempfile);
        }
        /// <summary>
        /// Builds the eSign coordinates text for pdfEsign.aspx from the COORDINATES_REACT_SETUP
        /// JSON, writes it to a temp file and returns that file's path. Segments are appended in
        /// this order: CommonPages; DDPI when flagged and listed; OptOutNomination or Nomination,
        /// depending on the first nominee row; then the last page number, a dash and LastPage.
        /// </summary>
        private string createEsignCoordinatesFile(int lastPageNo, string baseEKYCTemplatesFolderPath, string baseEKYCTempFolderPath, ssDataTable dtREKYC_REQUESTS)
        {
            string sourceFilePath = baseEKYCTemplatesFolderPath + @"\Coordinates_Setup.json";
            string docNumber = "temp_" + requestId + "_" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + "_" + "EKYC_Coordinates.txt";
            string destinationFilepath = baseEKYCTempFolderPath + @"\" + docNumber;


            // This is the same key insertFilesintoPDF reads for the image placements.
            string SampleJson = ssFunctions.GetKeyData("COORDINATES_REACT_SETUP", "", 0).Trim();
            dynamic jsonCoordinates = JsonConvert.DeserializeObject<dynamic>(SampleJson);
            ssDataTable dtREKYC_Nominees = ssFunctions.getDataTable("REKYC_Nominees", "requestId='" + sqlValue(requestId) + "'");
            // Only the first nominee row returned decides opt-out; with no rows the client is
            // treated as not opted out.
            bool optOutNominee = dtREKYC_Nominees.Rows.Count > 0 ? Convert.ToBoolean(dtREKYC_Nominees.Rows[0]["optOut"]) : false;
            bool isDDPIChanged = Convert.ToBoolean(dtREKYC_REQUESTS.Rows[0]["DDPI"]) && Convert.ToString(dtREKYC_REQUESTS.Rows[0]["changes"]).Split(',').Contains("DDPI");

            string commonStr = jsonCoordinates["CommonPages"];
            if (isDDPIChanged)
                commonStr += jsonCoordinates["DDPI"];

            // Nomination coordinates are added only when that first row names a nominee and is not
            // opted out.
            bool Optoutconcreteattachment = false;
            if (dtREKYC_Nominees.Rows.Count > 0)
                Optoutconcreteattachment = !string.IsNullOrEmpty(Convert.ToString(dtREKYC_Nominees.Rows[0]["descr"]).Trim());
            if (optOutNominee)
                commonStr += jsonCoordinates["OptOutNomination"];
            else if (Optoutconcreteattachment)
            {
                commonStr += jsonCoordinates["Nomination"];
            }
            // Example: lastPageNo 14 appends '14-' followed by the LastPage value. Segments are
            // concatenated here with no delimiter added.
            commonStr += lastPageNo.ToString() + "-" + jsonCoordinates["LastPage"];

            // WriteAllText creates or overwrites the file with the whole coordinates string.
            File.WriteAllText(destinationFilepath, commonStr);
            return destinationFilepath;
        }
        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL string literal, turning a'b
        /// into a''b; null becomes an empty string.
        /// </summary>
        private static string sqlValue(string value)
        {
            return (value ?? "").Replace("'", "''");
        }
    }
}
