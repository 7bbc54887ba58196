/*
 * Runs the trading-segment step of a re-KYC request. It loads the client's open request from
 * REKYC_REQUESTS, shows links back to the earlier steps that apply to it, and lets the client tick
 * which of six segments to keep. Page_Load reads excludeSystems from the INI file before
 * bindSegments runs on first load, because setSegmentControls filters exchange rows by it.
 * bindSegments takes exchange rows with the client's registration status from getAvailableSegments
 * and fills the checkboxes from a saved REKYC_SEGMENTS row or from that status.
 * btnContinueClick_Click writes the six flags to REKYC_SEGMENTS, may advance the request's step,
 * and redirects.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Generic;
using Connect_DotNet.eKYC;

namespace Connect_DotNet.ReKYC
{
    public partial class TradingPreference : commonPageClass
    {
        /// <summary>
        /// Set only by btnContinueClick_Click; Page_Load and bindSegments declare their own local
        /// requestId instead.
        /// </summary>
        private string requestId = "";
        /// <summary>
        /// Comma-separated system names from the KYC section of shrdbms_web.ini; exchange rows
        /// whose system is listed never make a segment visible in setSegmentControls.
        /// </summary>
        private string excludeSystems = "";

        /// <summary>
        /// Runs on every request, postbacks included, so the previous-step links are rebuilt each
        /// time, while the checkboxes are bound only on the first load.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Any request for the session's subcd whose status is not 2 counts as open; only the
            // first returned row is used below.
            garvaNor.ssDataTable dt = garvaNor.ssFunctions.getDataTable(tableName: "REKYC_REQUESTS", cWhere: "subcd='" + ssApp.oApp.SessionVars.Subcd + "' AND status<>2");
            // With no open request there is nothing to edit here, so the client is sent back to
            // the start of the flow.
            if (dt.Rows.Count < 1)
            {
                Response.Redirect("ConfirmDetails.aspx");
                return;
            }

            string requestId = Convert.ToString(dt.Rows[0]["requestId"]);
            string step = Convert.ToString(dt.Rows[0]["step"]).Trim();
            bool reactivationReq = Convert.ToBoolean(dt.Rows[0]["reactivationReq"]);
            string changes = Convert.ToString(dt.Rows[0]["changes"]).Trim();
            string fetchDataFrom = Convert.ToString(dt.Rows[0]["fetchDataFrom"]).Trim();
            string status = Convert.ToString(dt.Rows[0]["status"]);

            // This check comes after the query; bindSegments later reads the client's master row
            // from Session["dtMast"] and needs it to be present.
            if (String.IsNullOrEmpty(ssApp.oApp.SessionVars.Subcd) || Session["dtMast"] == null)
            {
                Response.Redirect("ConfirmDetails.aspx");
                return;
            }

            INIFile objINIParser = new INIFile("shrdbms_web.ini");
            excludeSystems = objINIParser.Read("KYC", "excludeSystems");

            // Status 0 or 3 starts the panel as visible; each link shown below also forces it
            // visible, so the panel hides only when the status is something else and no link
            // applies.
            bool showPreviousSteps = (status == "0" || status == "3");
            // A reactivation request is treated like a KYC-registry change, so it also shows the
            // photo link and the DigiLocker or manual-processing links.
            bool isKRAChanges = (reactivationReq || ReKYCFunctions.isKRAChanges(changes));

            if (status == "0" || status == "3")
                hlinkChooseParameters.Style.Add("display", "block");
            else
                hlinkChooseParameters.Style.Add("display", "none");

            // changes is a comma-separated list matched by exact item. For example, "Mobile,Bank"
            // shows the contact link, but " Mobile" with a leading space would not match.
            if ((changes.Split(',').Contains("Mobile") || changes.Split(',').Contains("Email")) || reactivationReq)
            {
                hlinkContact.Style.Add("display", "block");
                showPreviousSteps = true;
            }
            else
                hlinkContact.Style.Add("display", "none");

            if (isKRAChanges && fetchDataFrom == "DigiLocker")
            {
                hlinkDigiLocker.Style.Add("display", "block");
                showPreviousSteps = true;
            }
            else
                hlinkDigiLocker.Style.Add("display", "none");

            // The manual link needs the data source to be "Manually" and either Address or DOB
            // among the changes.
            if (isKRAChanges && fetchDataFrom == "Manually" && (changes.Split(',').Contains("Address") || changes.Split(',').Contains("DOB")))
            { 
                hlinkManuallyProcessing.Style.Add("display", "block");
                showPreviousSteps = true;
            }
            else
                hlinkManuallyProcessing.Style.Add("display", "none");

            // Both Address and DOB give "Address|DOB", Address alone gives "Address", and every
            // other case, including when the link is hidden, falls through to "DOB".
            if (isKRAChanges && fetchDataFrom == "Manually" && (changes.Split(',').Contains("Address") && changes.Split(',').Contains("DOB")))
                spanManuallyProcessing.InnerHtml = "Address|DOB";
            else if (isKRAChanges && fetchDataFrom == "Manually" && changes.Split(',').Contains("Address"))
                spanManuallyProcessing.InnerHtml = "Address";
            else
                spanManuallyProcessing.InnerHtml = "DOB";

            if (isKRAChanges)
            {
                hlinkCapturePhoto.Style.Add("display", "block");
                showPreviousSteps = true;
            }
            else
                hlinkCapturePhoto.Style.Add("display", "none");

            if (changes.Split(',').Contains("Income"))
            {
                hlinkIncomeProfile.Style.Add("display", "block");
                showPreviousSteps = true;
            }
            else
                hlinkIncomeProfile.Style.Add("display", "none");

            // Step-gated links appear only once the request's recorded step has reached that
            // page's position in the getStepNo order, so pages the client has not yet visited stay
            // hidden.
            if (changes.Split(',').Contains("Bank") && (ReKYCFunctions.getStepNo(step) >= ReKYCFunctions.getStepNo("BankDetails")))
            {
                hlinkBankDetails.Style.Add("display", "block");
                showPreviousSteps = true;
            }
            else
                hlinkBankDetails.Style.Add("display", "none");

            if (changes.Split(',').Contains("Nomination") && (ReKYCFunctions.getStepNo(step) >= ReKYCFunctions.getStepNo("Nomination")))
            {
                hlinkNomination.Style.Add("display", "block");
                showPreviousSteps = true;
            }
            else
                hlinkNomination.Style.Add("display", "none");

            if ((changes.Split(',').Contains("DP") || changes.Split(',').Contains("DDPI")) && (ReKYCFunctions.getStepNo(step) >= ReKYCFunctions.getStepNo("DematAccount")))
            {
                hlinkDematAccount.Style.Add("display", "block");
                showPreviousSteps = true;
            }
            else
                hlinkDematAccount.Style.Add("display", "none");

            if (changes.Split(',').Contains("Authorized Representative") && (ReKYCFunctions.getStepNo(step) >= ReKYCFunctions.getStepNo("AuthorizedRepresentative")))
            {
                hlinkAuthorizedRepresentative.Style.Add("display", "block");
                showPreviousSteps = true;
            }
            else
                hlinkAuthorizedRepresentative.Style.Add("display", "none");

            // Unlike the other step links, this one does not depend on changes; it only needs the
            // recorded step to have reached uploadDocuments.
            if (ReKYCFunctions.getStepNo(step) >= ReKYCFunctions.getStepNo("uploadDocuments"))
            { 
                hlinkUploadDocuments.Style.Add("display", "block");
                showPreviousSteps = true;
            }
            else
                hlinkUploadDocuments.Style.Add("display", "none");

            divPreviousSteps.Style.Add("display", (showPreviousSteps ? "block" : "none"));
            // Binding only on the first load keeps the checkbox states the client posted back
            // instead of overwriting them with stored values.
            if(!Page.IsPostBack)
                bindSegments();
        }

        /// <summary>
        /// The open request is read again instead of using a value cached during Page_Load, so the
        /// step that is saved matches the database at click time.
        /// </summary>
        protected void btnContinueClick_Click(object sender, EventArgs e)
        {
            garvaNor.ssDataTable dt = garvaNor.ssFunctions.getDataTable(tableName: "REKYC_REQUESTS", cWhere: "subcd='" + ssApp.oApp.SessionVars.Subcd + "' AND status<>2");
            if (dt.Rows.Count < 1)
            {
                Response.Redirect("ConfirmDetails.aspx");
                return;
            }

            requestId = Convert.ToString(dt.Rows[0]["requestId"]);
            string step = Convert.ToString(dt.Rows[0]["step"]).Trim();
            string changes = Convert.ToString(dt.Rows[0]["changes"]).Trim();

            // REKYC_SEGMENTS holds one row per requestId; when none exists, a blank row is
            // appended and given the requestId before the six flags are written.
            garvaNor.ssDataTable dtRKSegments = garvaNor.ssFunctions.getDataTable("REKYC_SEGMENTS", "requestId='" + requestId + "'");
            if (dtRKSegments.Rows.Count < 1)
            {
                dtRKSegments.ssAppendBlank();
                dtRKSegments.ssReplace("requestId", requestId);
            }
            dtRKSegments.ssReplace("Equity", checkEquity.Checked);
            dtRKSegments.ssReplace("Derivative", checkDerivative.Checked);
            dtRKSegments.ssReplace("Currency", checkCurrency.Checked);
            dtRKSegments.ssReplace("Commodity", checkCommodity.Checked);
            dtRKSegments.ssReplace("MF", checkMF.Checked);
            dtRKSegments.ssReplace("SLB", checkSLB.Checked);
            dtRKSegments.ssUpdate();

            // The step is advanced only when the request is still sitting at TradingPreference. A
            // client revisiting this page from a later step is sent back to the stored step, and
            // the step is left unchanged.
            if (step == "TradingPreference")
            {
                string redirectStep = ReKYCFunctions.getNextStepFromChanges(changes, "TradingPreference");
                dt.ssReplace("step", redirectStep);
                dt.ssUpdate();

                Response.Redirect(ReKYCFunctions.getRedirectPage(redirectStep));
            }
            else
            {
                Response.Redirect(ReKYCFunctions.getRedirectPage(step));
            }
        }

        /// <summary>
        /// Fills the six segment checkboxes, their exchange lists and their status labels from the
        /// request, the saved segment row and the exchange rows.
        /// </summary>
        private void bindSegments()
        {
            garvaNor.ssDataTable dt = garvaNor.ssFunctions.getDataTable(tableName: "REKYC_REQUESTS", cWhere: "subcd='" + ssApp.oApp.SessionVars.Subcd + "' AND status<>2");
            if (dt.Rows.Count < 1)
            {
                Response.Redirect("ConfirmDetails.aspx");
                return;
            }

            string requestId = Convert.ToString(dt.Rows[0]["requestId"]);
            string oldStep = Convert.ToString(dt.Rows[0]["step"]).Trim();
            string changes = Convert.ToString(dt.Rows[0]["changes"]);

            garvaNor.ssDataTable dtRKSegments = garvaNor.ssFunctions.getDataTable("REKYC_SEGMENTS", "requestId='" + requestId + "'");
            // The current step, the page URL and whether segments were already saved are passed
            // in; this call may send the client to another page before anything is bound.
            ReKYCFunctions.redirectToLastPage(Response, oldStep, Request.RawUrl, (dtRKSegments.Rows.Count > 0));

            DataTable dtClient = (Session["dtMast"] as DataTable);
            string dbMobile = Convert.ToString(dtClient.Rows[0]["mobileno"]);
            string dbEmail = Convert.ToString(dtClient.Rows[0]["email"]);
            string uploadedMobile = Convert.ToString(dt.Rows[0]["mobile"]).Trim();
            string uploadedEmail = Convert.ToString(dt.Rows[0]["email"]).Trim();
            // An empty value on the request falls back to the client's master record, and DOB does
            // the same when isDateTimeEmpty reports it empty.
            uploadedMobile = (String.IsNullOrEmpty(uploadedMobile) ? dbMobile : uploadedMobile);
            uploadedEmail = (String.IsNullOrEmpty(uploadedEmail) ? dbEmail : uploadedEmail);

            string uploadedDOB = Convert.ToString(dt.Rows[0]["DOB"]).Trim();
            string dbDOB = Convert.ToString(dtClient.Rows[0]["BIRTH_DATE"]).Trim();
            uploadedDOB = CommonFunctions.isDateTimeEmpty(uploadedDOB) ? dbDOB : uploadedDOB;

            string dbPAN = Convert.ToString(dtClient.Rows[0]["PAN_NO"]);
            string dbUID = Convert.ToString(dtClient.Rows[0]["UID"]).Trim();
            // Keeps the last four characters and masks the rest. For example, "123456789012"
            // becomes "xxxxxxxx9012"; a value of four or fewer characters does not match and stays
            // as it is.
            string uploadedUID = System.Text.RegularExpressions.Regex.Replace(dbUID, "^.+(....$)", "xxxxxxxx$1");
            string occupationCode = Convert.ToString(dtClient.Rows[0]["DESCR"]).Trim().ToUpper();

            DataTable dt_realExchange = getAvailableSegments();
            // Every segment starts hidden, and setSegmentControls shows one only when a matching
            // exchange row exists whose system is not excluded.
            divCheckEquity.Style.Add("display", "none");
            divCheckDerivative.Style.Add("display", "none");
            divCheckCurrency.Style.Add("display", "none");
            divCheckCommodity.Style.Add("display", "none");
            divCheckMF.Style.Add("display", "none");
            divCheckSLB.Style.Add("display", "none");

            // A saved choice takes priority; without one, the loop below pre-checks segments from
            // their registration status.
            if (dtRKSegments.Rows.Count > 0)
            {
                DataRow dr = dtRKSegments.Rows[0];

                checkEquity.Checked = Convert.ToBoolean(dr["Equity"]);
                checkDerivative.Checked = Convert.ToBoolean(dr["Derivative"]);
                checkCurrency.Checked = Convert.ToBoolean(dr["Currency"]);
                checkCommodity.Checked = Convert.ToBoolean(dr["Commodity"]);
                checkMF.Checked = Convert.ToBoolean(dr["MF"]);
                checkSLB.Checked = Convert.ToBoolean(dr["SLB"]);
            }
            
            List<string> listStatusEquity = new List<string>();
            List<string> listStatusDerivative = new List<string>();
            List<string> listStatusCurrency = new List<string>();
            List<string> listStatusCommodity = new List<string>();
            List<string> listStatusMF = new List<string>();
            List<string> listStatusSLB = new List<string>();

            // Each exchange row is compared with every checkbox's Value, so one row feeds the
            // status list, default tick and exchange text of whichever segment it names.
            foreach (DataRow dr in dt_realExchange.Rows)
            {
                string co = Convert.ToString(dr["co"]).Trim();
                string segment = Convert.ToString(dr["segment"]).Trim();
                string realex = Convert.ToString(dr["RealExchange"]).Trim();
                string status = Convert.ToString(dr["status"]).Trim();

                if (segment == checkEquity.Value)
                    listStatusEquity.Add(status);
                if (segment == checkDerivative.Value)
                    listStatusDerivative.Add(status);
                if (segment == checkCurrency.Value)
                    listStatusCurrency.Add(status);
                if (segment == checkCommodity.Value)
                    listStatusCommodity.Add(status);
                if (segment == checkMF.Value)
                    listStatusMF.Add(status);
                if (segment == checkSLB.Value)
                    listStatusSLB.Add(status);

                // Defaults apply only before anything is saved: a segment is ticked if any of its
                // rows is ACTIVE or SUSPENDED. A CLOSED row does not untick a segment that another
                // row already ticked.
                if (dtRKSegments.Rows.Count < 1)
                {
                    bool activeSuspendedFlag = (status == "ACTIVE" || status == "SUSPENDED");

                    if (activeSuspendedFlag && segment == checkEquity.Value)
                    {
                        checkEquity.Checked = true;
                    }
                    if (activeSuspendedFlag && segment == checkDerivative.Value)
                    {
                        checkDerivative.Checked = true;
                    }
                    if (activeSuspendedFlag && segment == checkCurrency.Value)
                    {
                        checkCurrency.Checked = true;
                    }
                    if (activeSuspendedFlag && segment == checkCommodity.Value)
                    {
                        checkCommodity.Checked = true;
                    }
                    if (activeSuspendedFlag && segment == checkMF.Value)
                    {
                        checkMF.Checked = true;
                    }
                    if (activeSuspendedFlag && segment == checkSLB.Value)
                    {
                        checkSLB.Checked = true;
                    }
                }

                setSegmentControls(divCheckEquity, checkEquity, spanEquityExchange, dr);
                setSegmentControls(divCheckDerivative, checkDerivative, spanDerivativeExchange, dr);
                setSegmentControls(divCheckCurrency, checkCurrency, spanCurrencyExchange, dr);
                setSegmentControls(divCheckCommodity, checkCommodity, spanCommodityExchange, dr);
                setSegmentControls(divCheckMF, checkMF, spanMFExchange, dr);
                setSegmentControls(divCheckSLB, checkSLB, spanSLBExchange, dr);
            }

            // Runs after the loop because the label depends on the statuses of all rows for a
            // segment, not on a single row.
            setSegmentStatus(checkEquity, spanEquityStatus, listStatusEquity, "Equity");
            setSegmentStatus(checkDerivative, spanDerivativeStatus, listStatusDerivative, "Derivative");
            setSegmentStatus(checkCurrency, spanCurrencyStatus, listStatusCurrency, "Currency");
            setSegmentStatus(checkCommodity, spanCommodityStatus, listStatusCommodity, "Commodity");
            setSegmentStatus(checkMF, spanMFStatus, listStatusMF, "MF");
            setSegmentStatus(checkSLB, spanSLBStatus, listStatusSLB, "SLB");

            // Wrapping is done once per span after all exchanges have been appended, so the
            // paragraph markup is not repeated for each row.
            setSegmentPara(spanEquityExchange);
            setSegmentPara(spanDerivativeExchange);
            setSegmentPara(spanCurrencyExchange);
            setSegmentPara(spanCommodityExchange);
            setSegmentPara(spanMFExchange);
            setSegmentPara(spanSLBExchange);
        }

        /// <summary>
        /// The label name decides precedence: ACTIVE over SUSPENDED over CLOSED. For example,
        /// ["CLOSED","SUSPENDED"] gives DORMANT. Only a CLOSED segment is disabled; an ACTIVE
        /// segment or one with no status shows no label.
        /// </summary>
        private void setSegmentStatus(HtmlInputCheckBox segmentCheck, HtmlGenericControl spanSegmentStatus, List<string> listStatusEquity, string segment)
        {
            // Skips the call when the label's ID does not contain the segment name, which guards
            // against pairing a checkbox with the wrong label.
            if (!spanSegmentStatus.ID.Contains(segment))
                return;

            string segmentStatus = "";
            if (listStatusEquity.Contains("ACTIVE"))
                segmentStatus = "ACTIVE";
            else if (listStatusEquity.Contains("SUSPENDED"))
                segmentStatus = "DORMANT";
            else if (listStatusEquity.Contains("CLOSED"))
                segmentStatus = "CLOSED";

            if (segmentStatus == "CLOSED" || segmentStatus == "DORMANT")
            {
                spanSegmentStatus.Style.Add("display", "inline-block");
                spanSegmentStatus.InnerHtml = "[" + segmentStatus + "]";

                if (segmentStatus == "CLOSED")
                {
                    spanSegmentStatus.Style.Add("color", "red");
                    segmentCheck.Disabled = true;
                }
                if (segmentStatus == "DORMANT")
                    spanSegmentStatus.Style.Add("color", "#BF360C");
            }
        }

        /// <summary>
        /// Acts only when the row's segment equals this checkbox's Value; rows for other segments
        /// leave the controls untouched.
        /// </summary>
        private void setSegmentControls(HtmlGenericControl divSegment, HtmlInputCheckBox segmentCheck, HtmlGenericControl spanExchange, DataRow dr)
        {
            string system = Convert.ToString(dr["system"]).Trim();
            string segment = Convert.ToString(dr["segment"]).Trim();
            string realex = Convert.ToString(dr["RealExchange"]).Trim();

            if (segmentCheck.Value == segment)
            {
                // An excluded system neither reveals the segment nor adds its exchange, so a
                // segment whose rows all come from excluded systems stays hidden.
                if (!String.IsNullOrEmpty(excludeSystems) && excludeSystems.Split(',').Contains(system))
                    return;

                divSegment.Style.Add("display", "block");
                // Appends ", exchange" and then strips a leading ", ". Starting empty, adding A
                // gives "A", and adding B next gives "A, B".
                spanExchange.InnerHtml = System.Text.RegularExpressions.Regex.Replace((spanExchange.InnerHtml + ", " + realex), @"^, ", "");
            }
        }

        private void setSegmentPara(HtmlGenericControl spanExchange)
        {
            // A span that collected no exchanges stays empty rather than turning into an indented
            // empty paragraph.
            if (!String.IsNullOrEmpty(spanExchange.InnerHtml.Trim()))
            {
                spanExchange.InnerHtml = "<p>&nbsp;&nbsp;&nbsp;&nbsp;" + spanExchange.InnerHtml + "</p>";
            }
        }
        /// <summary>
        /// Returns one row per exchange from GetRealExchangeCursor, each with its system, co,
        /// segment and RealExchange, plus the client's registration status for that co as of the
        /// current time.
        /// </summary>
        private DataTable getAvailableSegments()
        {
            Random random = new Random();
            int randomNum = random.Next(1000, 9999);
            // A timestamp down to milliseconds plus a random number from 1000 to 9998 keeps the
            // temp table name distinct between concurrent calls. The # prefix makes it a local
            // temporary table in SQL Server.
            string tempTable = "#tmp_realExchanges" + DateTime.Now.ToString("ddMMyyyyHHmmssfff") + randomNum.ToString();
            // The batch switches to the session's database, copies the function's rows into the
            // temp table, returns the joined result and drops the table in the same command.
            string sqlStr = @"
                            USE [" + ssApp.oApp.SessionVars.cDbName + @"]  
                                
                                SELECT *
                                INTO " + tempTable + @"
                                FROM GetRealExchangeCursor ('')

                                select RE.system,
		                               RE.co,
                                       RE.segment,
                                       RE.RealExchange,
                                       CLREG.status
	                            from " + tempTable + @" RE 
                                OUTER APPLY dbo.itvfGetClientRegStatus(@subcd,RE.co,getDate()) CLREG

                                drop table " + tempTable + " ";

            SqlCommand sqlCommand = new SqlCommand(sqlStr, ssConnApp.oApp.oDbEngine.oConnection);
            // Only subcd is passed as a parameter; a null subcd is sent as DBNull.Value.
            sqlCommand.Parameters.AddWithValue("@subcd", (object)ssApp.oApp.SessionVars.Subcd ?? DBNull.Value);
            SqlDataAdapter sqlAdapter = new SqlDataAdapter(sqlCommand);
            DataTable dt = new DataTable();
            sqlAdapter.Fill(dt);
            return dt;
        }
    }
}
