/*
 * Builds the ReKYC confirmation page for a logged-in client. On first load it checks licence,
 * login, pending requests, client category and registration status, then fills read-only panels
 * for contact, personal, segment, bank, nominee, demat and DDPI data, ticking and locking each
 * change option whose data is missing. Page_Load drives the checks and calls bindData, whose
 * helpers query the database and write HTML into the page controls; any of them can stop the flow
 * through showErrorMsg, which Page_Load detects by a non-empty spanError. The client master table
 * is cached in Session["dtMast"], and btnRequest_Click saves the REKYC_REQUESTS row and redirects
 * to its step page.
 */
using Connect_DotNet.eKYC;
using garvaNor;
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Connect_DotNet.ReKYC
{
    public partial class ConfirmDetails : commonPageClass
    {
        /// <summary>
        /// Step name taken from part 3 of the decoded qsdata link in Page_Load; bindData reads it
        /// and, when it is set, skips rendering and redirects straight to that step's page. A new
        /// page instance is created per request, so it is empty on postbacks and on loads without
        /// qsdata.
        /// </summary>
        string stepRedirect = "";

        /// <summary>
        /// All checks and binding run only on the first GET; postbacks rely on view state and
        /// btnRequest_Click. Either branch can end the request early through Response.Redirect, or
        /// show the error panel and fall through without further binding.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                // A stored DigiLocker callback URL marks a return trip from another step. It is
                // read once and cleared at once, so a later plain visit to this page is not
                // redirected again.
                string digiLockerCallbackUrl = Convert.ToString(Session["digiLockerCallbackUrl"]);
                Session["digiLockerCallbackUrl"] = null;

                if (!string.IsNullOrEmpty(digiLockerCallbackUrl))
                {
                    // Loads the client master into Session["dtMast"] if it is not cached yet, so
                    // the table is in the session before leaving the page; the session keys
                    // cleared in the other branch are left intact on this path.
                    getMastData();
                    Response.Redirect(digiLockerCallbackUrl);
                }
                else
                {
                    // A normal entry starts a fresh flow: document, XML, base64 and URI values
                    // from earlier steps are dropped, and clearing dtMast forces getMastData to
                    // query the database again instead of serving an older copy.
                    Session["issuedDocuments"] = null;
                    Session["eAadhaarXML"] = null;
                    Session["panXML"] = null;
                    Session["panBase64"] = null;
                    Session["aadhaarBase64"] = null;
                    Session["uriPAN"] = null;
                    Session["uriADHAR"] = null;
                    Session["dtMast"] = null;
                    Session["FromRedirectLink"] = null;

                    // The qsdata value is decoded by eKYCfunctions.getQSdata; an absent parameter
                    // or an empty decode result skips the link handling below entirely.
                    string qsdata = !string.IsNullOrEmpty(Request.QueryString["qsdata"]) ? eKYCfunctions.getQSdata(Request.QueryString["qsdata"],false) : "";

                    if (!string.IsNullOrEmpty(qsdata))
                    {
                        try {
                            // The decoded text is split on "####" and needs at least four parts:
                            // part 1 is a session id, part 2 a timestamp and part 3 a step name,
                            // while part 0 is not read. Too few parts or an unparsable timestamp
                            // throws and lands in the catch.
                            string[] qsParms = qsdata.Split(new string[] { "####" }, StringSplitOptions.None);

                            string sessionid = qsParms[1];
                            DateTime redirectionTime = Convert.ToDateTime(qsParms[2]);
                            stepRedirect = Convert.ToString(qsParms[3]);
                    
                            // Links expire 30 minutes after their timestamp: one stamped 10:00 is
                            // accepted until 10:30, and at 10:31 the user is sent back to the page
                            // without the query string, which then runs the normal checks.
                            if (redirectionTime.AddMinutes(30) < DateTime.Now)
                            {
                                Response.Redirect("ConfirmDetails.aspx");
                                return;
                            }

                            // Only a link that passes the age check has its session id handed to
                            // CommonFunctions.NewSessionVars; the login check below then reads
                            // ssApp.oApp.SessionVars.Subcd.
                            CommonFunctions.NewSessionVars(sessionid);

                        } catch (Exception ex)
                        {
                            // Any failure while parsing or applying the link reloads the page
                            // without qsdata, so a malformed link ends up behaving like a plain
                            // visit.
                            Response.Redirect("ConfirmDetails.aspx");
                            return;
                        }
                    }

                    // The licence test is bypassed while a debugger is attached, so local
                    // debugging reaches the remaining checks without the REKYC licence.
                    if (!ssFunctions.IsLicenseAvailable("REKYC") && !System.Diagnostics.Debugger.IsAttached)
                    {
                        showErrorMsg("You do not have licence for reKYC! Please contact Vendorix Labs for support. !!!");
                    }
                    else if (string.IsNullOrEmpty(ssApp.oApp.SessionVars.Subcd))
                    {
                        // Without a client code in the session there is nothing to look up, so the
                        // user is sent to Login.aspx.
                        Response.Redirect("Login.aspx");
                    }
                    else
                    {
                        // A request row with status 1 blocks the whole page with an under-process
                        // message. The lookup returns the request id cast to text, and an empty
                        // result means no such row exists.
                        string cRequestId = ssApp.oApp.SessionVars.oDbEngine.GetSingleField(ssFunctions.GetDbTableName("REKYC_REQUESTS"), "CAST(requestId as varchar(200))", "subcd = '" + ssApp.oApp.SessionVars.Subcd + "' AND status IN (1)");

                        if (!string.IsNullOrEmpty(cRequestId))
                        {
                            spanType.InnerHtml = "Application is Under Process";
                            showErrorMsg("Your old account ReKYC request ["+ cRequestId + "] still processing! Please wait until further update.!!!");
                        }
                        else
                        {
                            // Registration status comes from the database function
                            // getClientRegStatus, given the client code, the comma-separated
                            // company list and the current server date. The trimmed text is
                            // compared case-insensitively below.
                            string cRegStatus = ssApp.oApp.SessionVars.oDbEngine.GetSingleField("SELECT " + ssApp.oApp.SessionVars.cDbName + ".dbo.getClientRegStatus('" + ssApp.oApp.SessionVars.Subcd + "', '" + CommonFunctions.getCoListAsCommaSeparated(false) + "', getDate())").Trim();
                            
                            // Only clients whose trimmed CLIENTCAT is "01" are treated as
                            // individual; any other value blocks the request with an error.
                            bool lIndividual = ssApp.oApp.SessionVars.oDbEngine.GetSingleField(ssFunctions.GetDbTableName("dlmast"), "CLIENTCAT", "subcd = '" + ssApp.oApp.SessionVars.Subcd + "'").Trim() == "01";
                            if (!lIndividual)
                            {
                                showErrorMsg("Non-individual client not allowed to make ReKYC request! Individual client only can make ReKYC request.");
                            }
                            else
                            {

                            var lInactive = cRegStatus.Trim().ToUpper() == "SUSPENDED".ToUpper() || cRegStatus.Trim().ToUpper() == "DORMANT".ToUpper();
                            // Only ACTIVE counts as active. Any other status that is not closed or
                            // unregistered, such as SUSPENDED or DORMANT, goes on to binding and
                            // is later classed as needing reactivation.
                            var lActive = cRegStatus.ToUpper() == "ACTIVE".ToUpper();
                            var lClosed = cRegStatus.ToUpper() == "CLOSED".ToUpper();
                            var lUnregistered = cRegStatus.ToUpper() == "UNREGISTERED".ToUpper();

                            // Closed and unregistered accounts are refused outright, each with its
                            // own message; every other status goes on to bindData.
                            if (lClosed)
                            {
                                showErrorMsg("Your account is closed! You cannot make ReKYC request. To proceed and ensure a smooth experience, we kindly request you to complete the e-KYC process.");
                            }
                            else if (lUnregistered)
                            {
                                showErrorMsg("Your account is Unregistered! You cannot make ReKYC request. To proceed and ensure a smooth experience, we kindly request you to contact support.");
                            }
                            else
                            {
                                    // bindData fills the detail panels and may itself redirect
                                    // when a step link is present, or call showErrorMsg from
                                    // BindDP. A non-empty spanError is the only signal that
                                    // binding failed, so the request classification below is
                                    // skipped in that case.
                                    bindData();

                                    if (!string.IsNullOrEmpty(spanError.InnerHtml))
                                        return;

                                    // An account is flagged when its last trade date plus two
                                    // years is before the server date: a last trade on 10-Mar-2021
                                    // with today 01-Jun-2023 gives 10-Mar-2023 < 01-Jun-2023, so
                                    // the flag is true.
                                    string cLastTradeDate = GetLastTradeDate();
                                    string cTodayDate = ssFunctions.GetServerDateTime();
                                    bool lLastTradeDateMoreThan2Years = Convert.ToDateTime(cLastTradeDate).AddYears(2) < Convert.ToDateTime(cTodayDate);

                                    if(lLastTradeDateMoreThan2Years)
                                    {
                                        // expirty date of reactivation has completed 2 years, 
                                        // next reactivation request is considered from last reactivated date ...
                                        string cLastReactivatedDate = GetLastActiveReactivatedReqDate();
                                        // A later reactivation restarts the two-year clock: with
                                        // the dates above and a last reactivation on 01-Aug-2022,
                                        // 01-Aug-2024 is not before 01-Jun-2023, so the flag flips
                                        // back to false. An empty reactivation date keeps the
                                        // trade-based result.
                                        if (!string.IsNullOrEmpty(cLastReactivatedDate))
                                            lLastTradeDateMoreThan2Years = Convert.ToDateTime(cLastReactivatedDate).AddYears(2) < Convert.ToDateTime(cTodayDate);
                                    }



                                    // Reactivation is needed when registration status is anything
                                    // but ACTIVE or the two-year rule still holds; otherwise the
                                    // request is a plain modification.
                                    bool lReactReqByKRA = !lActive || lLastTradeDateMoreThan2Years;
                                    
                                    // The last trade date is shown as [dd-MM-yyyy]. An empty value
                                    // or 01-01-1900, the SQL Server zero datetime, is shown as
                                    // "Not available" instead.
                                    spanLastTradeDate.InnerHtml  = !string.IsNullOrEmpty(cLastTradeDate) && Convert.ToDateTime(cLastTradeDate).ToString("dd-MM-yyyy") != "01-01-1900"
                                        ? "[" + Convert.ToDateTime(cLastTradeDate).ToString("dd-MM-yyyy") + "]"
                                        : "Not available";
                                    
                                    

                                    // For a modification the inactive notice is hidden and
                                    // hdnRequestMode is set to "Modification". btnRequest_Click
                                    // reads that posted hidden value back, and any other value,
                                    // including the unset default, makes the click treat the
                                    // request as a reactivation.
                                    if (!lReactReqByKRA)
                                    {
                                        hInactiveMsg.Style.Add("display", "none");
                                        spanType.InnerHtml = "Account Modification";
                                        hdnRequestMode.Value = "Modification";
                                    }
                                    else
                                        spanType.InnerHtml = "Account Reactivation";

                                    // Reactivation always includes an income update, so the income
                                    // option is ticked and locked here.
                                    if (lReactReqByKRA)
                                    {
                                        optionIncome.Checked = true;
                                        optionIncome.Disabled = true;
                                    }

                                    // Loads the client's requests other than status 2, and only
                                    // the first row is used below. Rows with status 0 or 3 can be
                                    // reset, resumed or redirected, while status 1 is reported as
                                    // under process.
                                    garvaNor.ssDataTable reKycDT = ssFunctions.getDataTable("REKYC_REQUESTS", "subcd='" + ssApp.oApp.SessionVars.Subcd + "' AND status<>2", "");

                                    if (reKycDT.Rows.Count > 0)
                                    {
                                        string cRequestNo = Convert.ToString(reKycDT.Rows[0]["requestId"]);
                                        string cStatus = Convert.ToString(reKycDT.Rows[0]["status"]);
                                        string cStep = Convert.ToString(reKycDT.Rows[0]["step"]);
                                        string cRejectStep = Convert.ToString(reKycDT.Rows[0]["RejectStep"]);
                                        string cChanges = Convert.ToString(reKycDT.Rows[0]["changes"]);
                                        // changes holds the comma-separated change items saved by
                                        // btnRequest_Click, for example "Mobile,Bank,Income".
                                        string[] chngArry = cChanges.Split(',');

                                        // A cnfmrset=1 link on an open (0) or rejected (3) request
                                        // sets the ConfirmationReset session flag and reloads
                                        // without the query string, so on the next load the flag,
                                        // not the URL, drives the flow.
                                        if(Request.QueryString["cnfmrset"] == "1" && (cStatus == "0" || cStatus == "3"))
                                        {
                                            Session["ConfirmationReset"] = "Y";
                                            Response.Redirect("ConfirmDetails.aspx");
                                            return;
                                        }

                                        // With the reset flag set, the saved change items are
                                        // ticked again on top of any options bindData already
                                        // forced. The method then returns before the step
                                        // redirects below, leaving the user here to confirm again;
                                        // btnRequest_Click then moves the request to eSign and
                                        // clears the flag.
                                        if (Convert.ToString(Session["ConfirmationReset"]) == "Y" && (cStatus == "0" || cStatus == "3"))
                                        {
                                            optionMobile.Checked = optionMobile.Checked || chngArry.Contains("Mobile");
                                            optionEmail.Checked = optionEmail.Checked || chngArry.Contains("Email");
                                            optionDateofBirth.Checked = optionDateofBirth.Checked || chngArry.Contains("DOB");
                                            optionAddress.Checked = optionAddress.Checked || chngArry.Contains("Address");
                                            optionIncome.Checked = optionIncome.Checked || chngArry.Contains("Income");
                                            optionSegments.Checked = optionSegments.Checked || chngArry.Contains("Segments");
                                            // A segments change implies an income change, matching
                                            // the Income item btnRequest_Click adds when segments
                                            // are ticked.
                                            if (optionSegments.Checked)
                                                optionIncome.Checked = true;
                                            optionBankDetails.Checked = optionBankDetails.Checked || chngArry.Contains("Bank");
                                            optionNomination.Checked = optionNomination.Checked || chngArry.Contains("Nomination");
                                            optionDPDetails.Checked = optionDPDetails.Checked || chngArry.Contains("DP");
                                            optionDDPI.Checked = optionDDPI.Checked || chngArry.Contains("DDPI");
                                            // Unlike the other options, this one is set from the
                                            // saved list alone rather than combined with its
                                            // current state.
                                            optionAuthorizedRepresentative.Checked = chngArry.Contains("Authorized Representative");
                                            return;
                                        }

                                        // An open request past its first step resumes at the page
                                        // for its saved step, and a rejected one (status 3)
                                        // resumes at the page for RejectStep. An open request
                                        // still on its first step stays here so the choices can be
                                        // made again.
                                        if (!ReKYCFunctions.isFirstStep(cStep) && cStatus == "0")
                                        {
                                            Response.Redirect(ReKYCFunctions.getRedirectPage(cStep));
                                        }
                                        else if (cStatus == "3")
                                        {
                                            Response.Redirect(ReKYCFunctions.getRedirectPage(cRejectStep));
                                        }
                                        else if (cStatus == "1")
                                        {
                                            spanType.InnerHtml = "Request [#" + cRequestNo + "] is under process";
                                            // Status 1 leaves the page rendered but registers the
                                            // alertModal client script to run after load, quoting
                                            // the request number in both the title and the
                                            // message.
                                            ScriptManager.RegisterStartupScript(this.Page, Page.GetType(), "Message", "alertModal('Error: Your account ReKYC request [#" + cRequestNo + "] already taken by us', 'Your application [#" + cRequestNo + "] is under process at our end.');", true);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Hides the title and the main panel and shows the message in the error panel; setting
        /// divMain.Visible to false keeps its markup from rendering at all. Callers test
        /// spanError.InnerHtml afterwards, so the message passed in must not be empty.
        /// </summary>
        private void showErrorMsg(string cErrorMsg)
        {
            paraTitle.Style.Add("display", "none");
            divMain.Visible = false;
            divErrorMsg.Style.Add("display", "block");
            spanError.InnerHtml = cErrorMsg;
        }

        private string GetLastTradeDate()
        {
            string cFunction = " DECLARE @coliststring varchar(300);\r\n" +
                            "SELECT @coliststring = STRING_AGG(RTRIM(co), ', ') FROM " + ssCon.vars().cAdminDbName + "..COLIST\r\n" +
                            "SELECT " + ssCon.vars().cDbName + ".dbo.GetLastTradeDate('" + ssApp.oApp.SessionVars.Subcd + "',GETDATE(), @coliststring)";
            return ssCon.Db().GetSingleField(cFunction).Trim();
        }

        /// <summary>
        /// Passes the session client code and connection variables to CommonFunctions; callers
        /// treat an empty string as meaning no earlier reactivation.
        /// </summary>
        private string GetLastActiveReactivatedReqDate()
        {
            return CommonFunctions.GetLastActiveReactivatedReqDate(ssApp.oApp.SessionVars.Subcd, ssCon.vars());
        }

        /// <summary>
        /// Order matters here: the master row loads first, then the scalar fields, then segments,
        /// banks, nominees and demat accounts, with bindDDPI last because it needs the active demat
        /// count that BindDP returns. Each section ticks and disables its change option when the
        /// data is missing, so the client has to supply it.
        /// </summary>
        private void bindData()
        {
            // Expects at least one master row; every field below reads Rows[0] directly.
            System.Data.DataTable dtMast = getMastData();

            // A step link from qsdata bypasses the confirmation screen: FromRedirectLink records
            // the origin in the session, and the user goes straight to that step's page.
            if(!string.IsNullOrEmpty(stepRedirect))
            {
                Session["FromRedirectLink"] = "Y";
                Response.Redirect(ReKYCFunctions.getRedirectPage(stepRedirect));
                return;
            }

            // The UCC shown is the NSE_ALIAS column, next to PAN_NO and the DESCR name.
            spanUCC.InnerHtml = Convert.ToString(dtMast.Rows[0]["NSE_ALIAS"]);
            spanPAN.InnerHtml = Convert.ToString(dtMast.Rows[0]["PAN_NO"]);
            hName.InnerHtml = Convert.ToString(dtMast.Rows[0]["DESCR"]);

            // Contact Details ... ...
            string cMobileno = Convert.ToString(dtMast.Rows[0]["mobileno"]);
            // The mobile number comes from MAILMAST.mobileno, not DLMAST.MOBILE, and an empty
            // value forces the mobile option; the email below is likewise the MAILMAST email
            // column.
            if (string.IsNullOrEmpty(cMobileno))
            {
                optionMobile.Checked = true;
                optionMobile.Disabled = true;
            }
            txtMobile.Value = cMobileno;

            string cEmail = Convert.ToString(dtMast.Rows[0]["email"]);
            if (string.IsNullOrEmpty(cEmail))
            {
                optionEmail.Checked = true;
                optionEmail.Disabled = true;
            }
            txtEmail.Value = cEmail;

            // Personal Details ... ...
            string cIncome = Convert.ToString(dtMast.Rows[0]["AnnIncome"]);
            // Income is DLMAST.AnnIncome; an empty value forces the income option, which a
            // reactivation also forces in Page_Load.
            if (string.IsNullOrEmpty(cIncome))
            {
                optionIncome.Checked = true;
                optionIncome.Disabled = true;
            }
            txtIncome.Value = cIncome;

            string cBirthDate = Convert.ToString(dtMast.Rows[0]["BIRTH_DATE"]);
            // CommonFunctions.isDateTimeEmpty decides emptiness here, and the same test turns the
            // displayed value into "NA"; any other date is formatted dd-MM-yyyy, so 1985-07-04
            // becomes 04-07-1985.
            if (CommonFunctions.isDateTimeEmpty(cBirthDate))
            {
                optionDateofBirth.Checked = true;
                optionDateofBirth.Disabled = true;
            }

            cBirthDate = CommonFunctions.isDateTimeEmpty(cBirthDate) ? "NA" : Convert.ToDateTime(cBirthDate).ToString("dd-MM-yyyy");
            txtDateofBirth.Value = cBirthDate;

            string cAddress = Convert.ToString(dtMast.Rows[0]["ADD1"]);
            // Only ADD1 decides whether the address option is forced. The display joins seven
            // parts with ", " even when some are blank, giving for example "12 Main St, , , Pune,
            // 411001, MH, India", and the whole string is HTML-encoded.
            if (string.IsNullOrEmpty(cAddress))
            {
                optionAddress.Checked = true;
                optionAddress.Disabled = true;
            }
            txtAddress.InnerHtml = HttpUtility.HtmlEncode(cAddress + ", "
                               + Convert.ToString(dtMast.Rows[0]["ADD2"]) + ", "
                               + Convert.ToString(dtMast.Rows[0]["ADD3"]) + ", "
                               + Convert.ToString(dtMast.Rows[0]["CITY"]) + ", "
                               + Convert.ToString(dtMast.Rows[0]["PIN"]) + ", "
                               + Convert.ToString(dtMast.Rows[0]["STATECD"]) + ", "
                               + Convert.ToString(dtMast.Rows[0]["COUNTRY"]));

            // BindDP must run before bindDDPI: its return value is the number of active own demat
            // accounts, or 0 when it shows an error, and that value decides whether DDPI is looked
            // up at all.
            bindSegments();
            BindBanks();
            BindNominees();
            int activeDpCount = BindDP();
            bindDDPI(activeDpCount);
        }

        /// <summary>
        /// Lists each segment whose registration status, trimmed and compared case-insensitively,
        /// is Active. A segment active on several companies is listed only once.
        /// </summary>
        private void bindSegments()
        {
            System.Data.DataTable dtRealExchange = getAvailableSegments();
            foreach (System.Data.DataRow dr in dtRealExchange.Rows)
            {
                if(Convert.ToString(dr["status"]).Trim().ToUpper() == "Active".ToUpper())
                {
                    // Duplicates are found by a substring check on the text built so far, so rows
                    // EQ, FO and EQ produce "EQ, FO".
                    if (!txtSegments.InnerHtml.Contains(Convert.ToString(dr["segment"])))
                        txtSegments.InnerHtml = txtSegments.InnerHtml + (string.IsNullOrEmpty(txtSegments.InnerHtml) ? "" : ", ") + Convert.ToString(dr["segment"]);
                }
            }

            // No active segment at all forces the segments option to be ticked and locked.
            if (string.IsNullOrEmpty(txtSegments.InnerHtml))
            {
                optionSegments.Checked = true;
                optionSegments.Disabled = true;
            }

        }

        /// <summary>
        /// Returns one row per real exchange with its system, company, segment and the client's
        /// registration status at that company. OUTER APPLY keeps a company for which the status
        /// function returns nothing, with a null status that bindSegments then skips.
        /// </summary>
        private System.Data.DataTable getAvailableSegments()
        {
            Random random = new Random();
            int randomNumber = random.Next(1000, 9999);
            // The temp table name gets a ddMMyyyyHHmmssfff timestamp plus a random suffix from
            // 1000 to 9998: at 01-06-2023 14:30:25.123 with 4567 it is
            // #tmp_realExchanges010620231430251234567.
            string temptableName = "#tmp_realExchanges" + DateTime.Now.ToString("ddMMyyyyHHmmssfff") + randomNumber.ToString();

            // The batch switches to the client database with USE, which stays in effect on this
            // connection after the batch. It copies the table function's result into the temp
            // table, joins each row to the status function for @subcd, and drops the temp table
            // within the same batch.
            string func =
                            @"
                            USE [" + ssApp.oApp.SessionVars.cDbName + @"]  
                                
                                SELECT *
                                INTO "+ temptableName +@"
                                FROM GetRealExchangeCursor ('')

                                select RE.system,
		                               RE.co,
                                       CLREG.status,
                                       RE.segment,
                                       RE.RealExchange
	                            from "+ temptableName+@" RE 
                                OUTER APPLY dbo.itvfGetClientRegStatus(@subcd,RE.co,getDate()) CLREG

                                drop table "+ temptableName+@" ";

            // Runs on the shared application connection: SqlDataAdapter.Fill opens it if it is
            // closed and closes it again afterwards, but leaves an already open connection open. A
            // null client code is sent as an empty string.
            System.Data.SqlClient.SqlDataAdapter adapter = new System.Data.SqlClient.SqlDataAdapter(func, ssConnApp.oApp.oDbEngine.oConnection);
            adapter.SelectCommand.Parameters.AddWithValue("@subcd", ssApp.oApp.SessionVars.Subcd ?? "");
            DataTable oDataTableColFixer = new System.Data.DataTable();
            adapter.Fill(oDataTableColFixer);
            return oDataTableColFixer;
        }

        /// <summary>
        /// Renders one five-column row per bank account: type, "bank - account type", RTGS code,
        /// MICR and account number, each HTML-encoded. With no rows the table shows "Not available"
        /// and the bank option is forced.
        /// </summary>
        private void BindBanks()
        {
            System.Data.DataTable dtBanks = getBanksTable();
            string cBanksHtml = "";
            foreach (System.Data.DataRow dt in dtBanks.Rows)
            {
                cBanksHtml += "<tr>  \r\n" +
                                "<td>" + HttpUtility.HtmlEncode(Convert.ToString(dt["TYPE"])) + "</td>\r\n" +
                                "<td>" + HttpUtility.HtmlEncode(Convert.ToString(dt["BANK"])) + " - " + HttpUtility.HtmlEncode(Convert.ToString(dt["acType"])) + "</td>\r\n" +
                                "<td>" + HttpUtility.HtmlEncode(Convert.ToString(dt["RTGS"])) + "</td>\r\n" +
                                "<td>" + HttpUtility.HtmlEncode(Convert.ToString(dt["MICR"])) + "</td>\r\n" +
                                "<td>" + HttpUtility.HtmlEncode(Convert.ToString(dt["ACNO"])) + "</td>\r\n" +
                            "</tr>\r\n";
            }

            if (string.IsNullOrEmpty(cBanksHtml))
            {
                cBanksHtml = "<tr colspan='5'>  \r\n" +
                "<td>Not available</td>\r\n" +
                "</tr>";

                optionBankDetails.Checked = true;
                optionBankDetails.Disabled = true;
            }
            tbodyBanks.InnerHtml = cBanksHtml;
        }

        /// <summary>
        /// Returns the client's bank accounts that are neither closed nor pending registration,
        /// joined to the bank master for name, MICR and RTGS. An account whose BANKCD has no
        /// BANKMAST row is dropped by the inner join, and any ACTYPE other than 'Current', null
        /// included, reads as 'Savings'.
        /// </summary>
        private System.Data.DataTable getBanksTable()
        {
            string func =
                            @"SELECT  
                                    LTRIM(RTRIM(BKMAST.TYPE)) as TYPE,
                                    LTRIM(RTRIM(BKMAST.BANKCD)) as BANKCD,
                                    LTRIM(RTRIM(BANKMAST.DESCR)) as BANK, 
                                    LTRIM(RTRIM(BANKMAST.MICRNO)) as MICR, 
                                    LTRIM(RTRIM(BANKMAST.RTGS)) as RTGS, 
                                    LTRIM(RTRIM(BKMAST.ACNO)) as ACNO,
                                    LTRIM(RTRIM(BKMAST.CLIENTNAME)) as CLIENTNAME,
                                    CASE 
                                        WHEN BKMAST.ACTYPE='Current' THEN 'Current'
                                        ELSE 'Savings'
                                    END AS  acType
                            FROM " + ssApp.oApp.SessionVars.cDbName + @"..BKMAST 
                            JOIN " + ssApp.oApp.SessionVars.cDbName + @"..BANKMAST on BANKMAST.BANKCD=BKMAST.BANKCD
                            WHERE Closed=0 AND RegPending=0 AND SUBCD=@subcd ";

            // The client code goes in as the @subcd parameter, while the database name is spliced
            // into the text.
            System.Data.SqlClient.SqlDataAdapter adapter = new System.Data.SqlClient.SqlDataAdapter(func, ssConnApp.oApp.oDbEngine.oConnection);
            adapter.SelectCommand.Parameters.AddWithValue("@subcd", ssApp.oApp.SessionVars.Subcd ?? "");
            DataTable oDataTableColFixer = new System.Data.DataTable();
            adapter.Fill(oDataTableColFixer);
            return oDataTableColFixer;
        }

        /// <summary>
        /// Renders name, relation, share with a % sign, mobile and DOB for each nominee, all
        /// HTML-encoded. DOB is the MinorDOB column and shows "NA" when it is empty.
        /// </summary>
        private void BindNominees()
        {
            System.Data.DataTable dtNominees = getNomineesTable();
            string cNomineesHTML = "";
            foreach (System.Data.DataRow dt in dtNominees.Rows)
            {
                string cBirthDate = Convert.ToString(dt["DOB"]).Trim();
                cBirthDate = CommonFunctions.isDateTimeEmpty(cBirthDate) ? "NA" : Convert.ToDateTime(cBirthDate).ToString("dd-MM-yyyy");

                cNomineesHTML += "<tr>\r\n" +
                                "<td>" + HttpUtility.HtmlEncode(Convert.ToString(dt["Descr"])) + "</td>\r\n" +
                                "<td>" + HttpUtility.HtmlEncode(Convert.ToString(dt["Relation"])) + "</td>\r\n" +
                                "<td>" + HttpUtility.HtmlEncode(Convert.ToString(dt["Percent"])) + "%</td>\r\n" +
                                "<td>" + HttpUtility.HtmlEncode(Convert.ToString(dt["Mobile"])) + "</td>\r\n" +
                                "<td>" + HttpUtility.HtmlEncode(cBirthDate) + "</td>\r\n" +
                            "</tr>\r\n";
            }

            // A nominee opt-out date in DLAGREE2 matters only when there are no nominee rows: the
            // table then says "Nominee Opted Out" and the nomination option stays free, because
            // the HTML is no longer empty.
            string cOptOutDT = ssCon.Db().GetSingleField(ssCon.vars().cDbName + "..DLAGREE2", "NomOptOutDt", "SUBCD='" + ssApp.oApp.SessionVars.Subcd + "'").Trim();
            if (string.IsNullOrEmpty(cNomineesHTML) && !CommonFunctions.isDateTimeEmpty(cOptOutDT))
            {
                cNomineesHTML = "<tr colspan='4'>  \r\n" +
                "<td>Nominee Opted Out</td>\r\n" +
                "</tr>";
            }

            // With no nominees and no opt-out date, the table shows "Not available" and the
            // nomination option is forced.
            if (string.IsNullOrEmpty(cNomineesHTML))
            {
                cNomineesHTML = "<tr colspan='4'>  \r\n" +
                "<td>Not available</td>\r\n" +
                "</tr>";

                optionNomination.Checked = true;
                optionNomination.Disabled = true;
            }
            tbodyNominees.InnerHtml = cNomineesHTML;
        }

        private System.Data.DataTable getNomineesTable()
        {
            // Uses the library filter object rather than a SqlDataAdapter. The column list trims
            // the text fields and exposes MinorDOB as DOB, the name BindNominees reads.
            garvaNor.ssDataFilter objFilter = new garvaNor.ssDataFilter();
            objFilter.TableName = "DLMAST_NOMINEE";
            objFilter.Columns = @"NomineeNo,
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
                                        LTRIM(RTRIM(GdIdNumber)) as GdIdNumber" ;
            objFilter.AddWhere("SUBCD='" + ssApp.oApp.SessionVars.Subcd + "'");
            return objFilter.getDataTable(true);
        }

        /// <summary>
        /// Renders every non-closed demat account, tallies the accounts by status and freeze
        /// category, and decides whether ReKYC can go on. On success it returns the active count;
        /// each error path returns 0, since none of them has a non-frozen account.
        /// </summary>
        private int BindDP()
        {
            System.Data.DataTable dtDP = getDPTable();
            string cDPHtml = "";

            int ownActiveDPCount = 0;
            int ownDPCount = 0;
            int ownDPCount_ = 0;
            int ownUnFreezedDPCount = 0;
            int ownMoreThanOneDigitFreezedDPCount = 0;
            int ownUnFreezedDPCount_ = 0;

            foreach (System.Data.DataRow dt in dtDP.Rows)
            {
                string cIsNseco = Convert.ToString(dt["CO"]);
                string cFrzCat = Convert.ToString(dt["FRZCAT"]);
                string cRSNCD = Convert.ToString(dt["RSNCD"]);
                string cRSNDESCR = Convert.ToString(dt["RSNDESCR"]);
                string cStatus = Convert.ToString(dt["dpStatus"]);
                // dpStatus comes from getDPTable: External when the account is not in CLLIST,
                // Frozen according to the latest freeze record, and Active otherwise. Frozen rows
                // are split by FRZCAT into three groups: empty means an unknown reason, "1" or "3"
                // form one group, and any other value forms the third.
                bool isActive = Convert.ToString(dt["dpStatus"]) == "Active";
                bool isExternal = Convert.ToString(dt["dpStatus"]) == "External";
                bool isFreezed = Convert.ToString(dt["dpStatus"]) == "Frozen";
                bool isFreezedByUnknownReason = isFreezed && string.IsNullOrEmpty(cFrzCat);
                bool isFreezedByMoreThanOneDigit = isFreezed && (cFrzCat == "1" || cFrzCat == "3");
                bool isFreezedByOneDigit = isFreezed && !isFreezedByUnknownReason && !isFreezedByMoreThanOneDigit;

                // ownDPCount counts non-frozen Primary accounts, and ownDPCount_ counts all
                // non-frozen ones with External included; only the active count is returned to the
                // caller.
                if (isActive) ownActiveDPCount++;
                if (!isFreezed && Convert.ToString(dt["TYPE"]) == "Primary") ownDPCount++;
                if (!isFreezed) ownDPCount_++;
                if (isFreezedByMoreThanOneDigit) ownMoreThanOneDigitFreezedDPCount++;
                if (isFreezedByOneDigit) ownUnFreezedDPCount++;
                if (isFreezedByUnknownReason) ownUnFreezedDPCount_++;

                // Frozen rows get a red-tinted background in the table.
                var rowBackgroundColor = !isFreezed ? "" : "style='background-color:#E5AAA9'";

                cDPHtml += "<tr " + rowBackgroundColor + ">\r\n" +
                            "<td>" + HttpUtility.HtmlEncode(Convert.ToString(dt["TYPE"])) + "</td>\r\n" +
                            "<td>" + HttpUtility.HtmlEncode(Convert.ToString(dt["DPName"])) + "</td>\r\n" +
                            "<td>" + HttpUtility.HtmlEncode(Convert.ToString(dt["DPID"])) + "</td>\r\n" +
                            "<td>" + HttpUtility.HtmlEncode(Convert.ToString(dt["CLIENTID"])) + "</td>\r\n" +
                            "<td>" + HttpUtility.HtmlEncode(cStatus) + "</td>\r\n" +
                        "</tr>\r\n";

                // A lone account that is frozen forces the DP option, since there is no other
                // account to keep.
                if (isFreezed && dtDP.Rows.Count == 1)
                {
                    optionDPDetails.Checked = true;
                    optionDPDetails.Disabled = true;
                }
            }

            // The checks run in order: first no accounts at all; then every account frozen, none
            // with category 1 or 3, and at least one with an empty FRZCAT; then every account
            // frozen with only other categories. Any non-frozen account, or a category 1 or 3
            // freeze, passes. For example, a single frozen Primary with FRZCAT "" gives
            // ownDPCount_=0, ownMoreThanOneDigitFreezedDPCount=0 and ownUnFreezedDPCount_=1, so
            // the unknown-reason message is shown.
            if (dtDP.Rows.Count < 1)
            {
                showErrorMsg("You do not have an Demat account. ReKYC requests cannot be processed. To proceed and ensure a smooth experience, we kindly request you to complete the e-KYC process.");
                return ownActiveDPCount;
            }
            else if (ownDPCount_ == 0 && ownMoreThanOneDigitFreezedDPCount == 0 && ownUnFreezedDPCount_ > 0)
            {
                showErrorMsg("Your Demat account is frozen due to an unknown reason. ReKYC requests cannot be processed. Please contact the HO for assistance.");
                return ownActiveDPCount;
            }
            else if (ownDPCount_ == 0 && ownMoreThanOneDigitFreezedDPCount == 0)
            {
                showErrorMsg("You do not have an active or unfreezable Demat account. ReKYC requests cannot be processed. To proceed and ensure a smooth experience, we kindly request you to complete the e-KYC process.");
                return ownDPCount_;
            }
            else {

                // Passing without a non-frozen Primary forces the DP option: a Primary frozen with
                // FRZCAT "3" plus an Active secondary gives ownDPCount=0 and ownDPCount_=1, so the
                // option is ticked and locked and 1 is returned.
                if (ownDPCount < 1)
                {
                    optionDPDetails.Checked = true;
                    optionDPDetails.Disabled = true;
                }


                if (string.IsNullOrEmpty(cDPHtml))
                {
                    cDPHtml = "<tr colspan='5'>  \r\n" +
                    "<td>Not available</td>\r\n" +
                    "</tr>";

                    optionDPDetails.Checked = true;
                    optionDPDetails.Disabled = true;
                }
                tbodyDP.InnerHtml = cDPHtml;
                return ownActiveDPCount;
            }
        }

        /// <summary>
        /// Lists the client's non-closed demat accounts with their DP name, CLLIST details when the
        /// client id is found there, and only the latest FRZTRAN row by FRZSETDATE. The CASE tests
        /// External first, so an account missing from CLLIST is never Frozen; Frozen means status A
        /// or T with an empty ISINCD, or status P.
        /// </summary>
        private System.Data.DataTable getDPTable()
        {
            string func =
                            @"
                            USE [" + ssApp.oApp.SessionVars.cDbName + @"]  
                                select 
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
                                FRZTRAN.FRZCAT,
	                            FRZTRAN.RSNCD,
                                FRZTRAN.RSNDESCR,
								FRZTRAN.FRZSTATUS,
								FRZTRAN.FRZSETDATE,
                                CASE
                                    WHEN CLLIST.CO is null  THEN 'External'
                                    WHEN (FRZTRAN.FRZSTATUS IN ('A', 'T') AND FRZTRAN.ISINCD = '') 
                                         OR FRZTRAN.FRZSTATUS = 'P' 
                                    THEN 'Frozen'
                                    ELSE 'Active'
                                END AS  dpStatus
                                FROM CDMAST 
                                JOIN DPMAST on CDMAST.DPCODE=DPMAST.DPCODE
                                LEFT JOIN CLLIST on CDMAST.CLIENTID=CLLIST.BENACNUM 
                                OUTER APPLY ( select TOP 1  FRZCAT,
															RSNCD,
															RSNDESCR,
															FRZSTATUS,
															FRZSETDATE,
                                                            ISINCD
											from FRZTRAN 
											where BENACNUM=CDMAST.CLIENTID 
											order by FRZSETDATE desc) AS FRZTRAN
                                WHERE CDMAST.SUBCD=@subcd AND CDMAST.Closed=0 ";
 
            // Same connection and @subcd parameter pattern as the other adapters on this page.
            System.Data.SqlClient.SqlDataAdapter adapter = new System.Data.SqlClient.SqlDataAdapter(func, ssConnApp.oApp.oDbEngine.oConnection);
            adapter.SelectCommand.Parameters.AddWithValue("@subcd", ssApp.oApp.SessionVars.Subcd ?? "");
            DataTable oDataTableColFixer = new System.Data.DataTable();
            adapter.Fill(oDataTableColFixer);
            // Sorting DefaultView by TYPE and copying it with ToTable returns the rows ordered by
            // account type rather than in query order.
            oDataTableColFixer.DefaultView.Sort = "TYPE ASC";
            return oDataTableColFixer.DefaultView.ToTable();
        }

        /// <summary>
        /// DDPI shows as Active when a POA linked to any of the client's CDMAST client ids carries
        /// flag 1, M, P, S or T; flags A and empty are excluded in the query itself. With no active
        /// own account the query is skipped and DDPI reads NA.
        /// </summary>
        private void bindDDPI(int activeOwnDpCount)
        {
            bool isDDPIActive = activeOwnDpCount < 1 ? false : ssApp.oApp.SessionVars.oDbEngine.GetSingleField(
                @"SELECT CASE
                                    WHEN PoaFlag='1' THEN 'Yes'
                                    WHEN PoaFlag='M' THEN 'Yes'
                                    WHEN PoaFlag='P' THEN 'Yes'
                                    WHEN PoaFlag='S' THEN 'Yes'
                                    WHEN PoaFlag='T' THEN 'Yes'
                                    ELSE 'No'
                                END AS DDPI
                            FROM " + ssApp.oApp.SessionVars.cDbName + @"..POALIST 
                            WHERE PoaFlag<>'A' AND  PoaFlag<>'' AND poaid in (select poaid from " + ssApp.oApp.SessionVars.cDbName + @"..CLPOALIST where benacnum IN (Select CLIENTID from " + ssApp.oApp.SessionVars.cDbName + @"..CDMAST where SUBCD='" + ssApp.oApp.SessionVars.Subcd + @"')) ") == "Yes";
            spanDDPI.InnerHtml = isDDPIActive ? "Active" : "NA";

            // The DDPI option is locked but not ticked when DDPI is already active or when no
            // active own account exists.
            if (isDDPIActive || activeOwnDpCount < 1)
            {
                optionDDPI.Disabled = true;
            }
        }

        /// <summary>
        /// Returns the session copy when there is one. Page_Load clears it on every normal entry,
        /// so all callers within one visit share a single load. The query joins DLMAST to DLAGREE
        /// by SUBCD, so both rows are required, and joins MAILMAST optionally by an id of 'C'
        /// followed by the client code.
        /// </summary>
        private System.Data.DataTable getMastData()
        {
            if(Session["dtMast"] != null)
            {
                return Session["dtMast"] as System.Data.DataTable; 
            }

            string func =
                            @"SELECT 
                                LTRIM(RTRIM(DLMAST.[BranchID])) as BranchID,
                                LTRIM(RTRIM(DLMAST.[SubBranchID])) as SubBranchID,
                                LTRIM(RTRIM(DLMAST.[NSE_ALIAS])) as NSE_ALIAS,
                                LTRIM(RTRIM(DLMAST.[SUBCD])) as SUBCD,
                                LTRIM(RTRIM(DLMAST.[EXCHANGE])) as EXCHANGE,
                                DLMAST.[MEMBERCODE],
                                LTRIM(RTRIM(DLMAST.[CLIENTTYPE])) as CLIENTTYPE,
                                LTRIM(RTRIM(DLMAST.[DESCR])) as DESCR,
                                LTRIM(RTRIM(DLMAST.[ADD1])) as ADD1,
                                LTRIM(RTRIM(DLMAST.[ADD2])) as ADD2,
                                LTRIM(RTRIM(DLMAST.[ADD3])) as ADD3,
                                LTRIM(RTRIM(DLMAST.[CITY])) as CITY,
                                LTRIM(RTRIM(DLMAST.[PIN])) as PIN,
                                LTRIM(RTRIM(DLMAST.[PHONES])) as PHONES,
                                LTRIM(RTRIM(DLMAST.[RES_ADD1])) as RES_ADD1,
                                LTRIM(RTRIM(DLMAST.[RES_ADD2])) as RES_ADD2,
                                LTRIM(RTRIM(DLMAST.[RES_ADD3])) as RES_ADD3,
                                LTRIM(RTRIM(DLMAST.[RES_CITY])) as RES_CITY,
                                LTRIM(RTRIM(DLMAST.[RES_PIN])) as RES_PIN,
                                LTRIM(RTRIM(DLMAST.[RES_PHONES])) as RES_PHONES,
                                LTRIM(RTRIM(DLMAST.[RES_FAX])) as RES_FAX,
                                LTRIM(RTRIM(DLMAST.[RES_EMAIL])) as RES_EMAIL,
                                LTRIM(RTRIM(DLMAST.[CONTACT2])) as CONTACT2,
                                LTRIM(RTRIM(DLMAST.[C_DESIG2])) as C_DESIG2,
                                LTRIM(RTRIM(DLMAST.[CONTACT3])) as CONTACT3,
                                LTRIM(RTRIM(DLMAST.[C_DESIG3])) as C_DESIG3,
                                LTRIM(RTRIM(DLMAST.[C_PAN1])) as C_PAN1,
                                LTRIM(RTRIM(DLMAST.[C_PAN2])) as C_PAN2,
                                LTRIM(RTRIM(DLMAST.[C_PAN3])) as C_PAN3,
                                LTRIM(RTRIM(DLMAST.[C_ADD1])) as C_ADD1,
                                LTRIM(RTRIM(DLMAST.[C_ADD2])) as C_ADD2,
                                LTRIM(RTRIM(DLMAST.[C_ADD3])) as C_ADD3,
                                LTRIM(RTRIM(DLMAST.[C_PHONE1])) as C_PHONE1,
                                LTRIM(RTRIM(DLMAST.[C_PHONE2])) as C_PHONE2,
                                LTRIM(RTRIM(DLMAST.[C_PHONE3])) as C_PHONE3,
                                LTRIM(RTRIM(DLMAST.[C_EMAIL1])) as C_EMAIL1,
                                LTRIM(RTRIM(DLMAST.[C_EMAIL2])) as C_EMAIL2,
                                LTRIM(RTRIM(DLMAST.[C_EMAIL3])) as C_EMAIL3,
                                LTRIM(RTRIM(DLMAST.[FAX])) as FAX,
                                LTRIM(RTRIM(DLMAST.[EMAIL1])) as EMAIL1,
                                LTRIM(RTRIM(DLMAST.[EMAIL2])) as EMAIL2,
                                LTRIM(RTRIM(DLMAST.[EMAIL3])) as EMAIL3,
                                LTRIM(RTRIM(DLMAST.[MOBILE])) as MOBILE,
                                LTRIM(RTRIM(DLMAST.[WEBSITE])) as WEBSITE,
                                LTRIM(RTRIM(DLMAST.[BIRTH_DATE])) as BIRTH_DATE,
                                LTRIM(RTRIM(DLMAST.[MARRIAGE_ANNIV])) as MARRIAGE_ANNIV,
                                LTRIM(RTRIM(DLMAST.[OTHER_OCCATION])) as OTHER_OCCATION,
                                LTRIM(RTRIM(DLMAST.[OTHER_OCCATION_TYPE])) as OTHER_OCCATION_TYPE,
                                LTRIM(RTRIM(DLMAST.[OTHER_OCCATION_DATE])) as OTHER_OCCATION_DATE,
                                LTRIM(RTRIM(DLMAST.[INTRO_BY])) as INTRO_BY,
                                LTRIM(RTRIM(DLMAST.[ITFILENO])) as ITFILENO,
                                LTRIM(RTRIM(DLMAST.[GROUPCD])) as GROUPCD,
                                LTRIM(RTRIM(DLMAST.[SBCODE])) as SBCODE,
                                DLMAST.[SBROK_PER],
                                LTRIM(RTRIM(DLMAST.[DRISKGRP])) as DRISKGRP,
                                LTRIM(RTRIM(DLMAST.[FRISKGRP])) as FRISKGRP,
                                LTRIM(RTRIM(DLMAST.[MRISKGRP])) as MRISKGRP,
                                LTRIM(RTRIM(DLMAST.[MARGIN])) as MARGIN,
                                LTRIM(RTRIM(DLMAST.[OperationMode])) as OperationMode,
                                DLMAST.[MINDEPOSIT],
                                DLMAST.[MAXDEPOSIT],
                                LTRIM(RTRIM(DLMAST.[CF_CHARGED])) as CF_CHARGED,
                                LTRIM(RTRIM(DLMAST.[SLABCD])) as SLABCD,
                                DLMAST.[EXTRA_CF],
                                DLMAST.[DEL_PREF],
                                DLMAST.[BD_MARGIN],
                                DLMAST.[OBL_LIMIT],
                                LTRIM(RTRIM(DLMAST.[MARK])) as MARK,
                                LTRIM(RTRIM(DLMAST.[SEBI_REG])) as SEBI_REG,
                                DLMAST.[NOTES],
                                LTRIM(RTRIM(DLMAST.[MAPIN_ID])) as MAPIN_ID,
                                LTRIM(RTRIM(DLMAST.[PhotoPrf])) as PhotoPrf,
                                LTRIM(RTRIM(DLMAST.[AddPrf])) as AddPrf,
                                LTRIM(RTRIM(DLMAST.[PAN_NO])) as PAN_NO,
                                DLMAST.[PAN_VERIFY],
                                LTRIM(RTRIM(DLMAST.[GIR_NO])) as GIR_NO,
                                DLMAST.[TRANCHARGE],
                                DLMAST.[DEMCHARGE],
                                DLMAST.[BDLCHARGE],
                                DLMAST.[BNCHARGE],
                                DLMAST.[STAXCHARGE],
                                LTRIM(RTRIM(DLMAST.[ACC_ACCD])) as ACC_ACCD,
                                LTRIM(RTRIM(DLMAST.[ACC_SUBCOD])) as ACC_SUBCOD,
                                DLMAST.[HOLDFUNDPO],
                                DLMAST.[HOLDDELV],
                                DLMAST.[HOLDALWAYS],
                                DLMAST.[ExcludeHoldBackRelease],
                                DLMAST.[DEL2BRANCH],
                                DLMAST.[DELMARGIN],
                                LTRIM(RTRIM(DLMAST.[WHICHMRGN])) as WHICHMRGN,
                                DLMAST.[DELALWAYS],
                                DLMAST.[cb_Del],
                                DLMAST.[cb_HoldR],
                                DLMAST.[cb_FundP],
                                DLMAST.[cb_Exp],
                                DLMAST.[NDCF],
                                DLMAST.[GE_MARGIN],
                                LTRIM(RTRIM(DLMAST.[CONT_GROUP])) as CONT_GROUP,
                                LTRIM(RTRIM(DLMAST.[FORM_AB])) as FORM_AB,
                                DLMAST.[REG_RECVD],
                                LTRIM(RTRIM(DLMAST.[PRINT_DF])) as PRINT_DF,
                                LTRIM(RTRIM(DLMAST.[PRINT_DELV])) as PRINT_DELV,
                                LTRIM(RTRIM(DLMAST.[DLRCODE])) as DLRCODE,
                                LTRIM(RTRIM(DLMAST.[CLIENTCAT])) as CLIENTCAT,
                                LTRIM(RTRIM(DLMAST.[PREFLANGUAGE])) as PREFLANGUAGE,
                                DLMAST.[DIFF_BRKG],
                                LTRIM(RTRIM(DLMAST.[INTRO_REL])) as INTRO_REL,
                                LTRIM(RTRIM(DLMAST.[INTRO_ID])) as INTRO_ID,
                                LTRIM(RTRIM(DLMAST.[WARDCIRCLE])) as WARDCIRCLE,
                                LTRIM(RTRIM(DLMAST.[PASSPORT])) as PASSPORT,
                                LTRIM(RTRIM(DLMAST.[PP_PLACE])) as PP_PLACE,
                                LTRIM(RTRIM(DLMAST.[PP_DATE])) as PP_DATE,
                                LTRIM(RTRIM(DLMAST.[PP_EDATE])) as PP_EDATE,
                                LTRIM(RTRIM(DLMAST.[DRVLICENSE])) as DRVLICENSE,
                                LTRIM(RTRIM(DLMAST.[DL_PLACE])) as DL_PLACE,
                                LTRIM(RTRIM(DLMAST.[DL_DATE])) as DL_DATE,
                                LTRIM(RTRIM(DLMAST.[DL_EDATE])) as DL_EDATE,
                                LTRIM(RTRIM(DLMAST.[VOTER_ID])) as VOTER_ID,
                                LTRIM(RTRIM(DLMAST.[VID_PLACE])) as VID_PLACE,
                                LTRIM(RTRIM(DLMAST.[VID_DATE])) as VID_DATE,
                                LTRIM(RTRIM(DLMAST.[RATIONID])) as RATIONID,
                                LTRIM(RTRIM(DLMAST.[RC_PLACE])) as RC_PLACE,
                                LTRIM(RTRIM(DLMAST.[RC_DATE])) as RC_DATE,
                                LTRIM(RTRIM(DLMAST.[REG_NO])) as REG_NO,
                                LTRIM(RTRIM(DLMAST.[REG_AUTH])) as REG_AUTH,
                                LTRIM(RTRIM(DLMAST.[REG_PLACE])) as REG_PLACE,
                                LTRIM(RTRIM(DLMAST.[REG_DATE])) as REG_DATE,
                                LTRIM(RTRIM(DLMAST.[BANK])) as BANK,
                                LTRIM(RTRIM(DLMAST.[BANKBRANCH])) as BANKBRANCH,
                                LTRIM(RTRIM(DLMAST.[BANKACTYPE])) as BANKACTYPE,
                                LTRIM(RTRIM(DLMAST.[BANKACNUM])) as BANKACNUM,
                                LTRIM(RTRIM(DLMAST.[MICRNO])) as MICRNO,
                                LTRIM(RTRIM(DLMAST.[MORE_ACCNT])) as MORE_ACCNT,
                                LTRIM(RTRIM(DLMAST.[SETT_MODE])) as SETT_MODE,
                                LTRIM(RTRIM(DLMAST.[CLIENT_OTH])) as CLIENT_OTH,
                                LTRIM(RTRIM(DLMAST.[CONTACT])) as CONTACT,
                                LTRIM(RTRIM(DLMAST.[CLIENTCATD])) as CLIENTCATD,
                                LTRIM(RTRIM(DLMAST.[ORDERVALUE])) as ORDERVALUE,
                                LTRIM(RTRIM(DLMAST.[INTRODESCR])) as INTRODESCR,
                                DLMAST.[REG_NSE],
                                DLMAST.[REG_NFO],
                                DLMAST.[REG_BSE],
                                DLMAST.[REG_BFO],
                                DLMAST.[REG_CSE],
                                DLMAST.[REG_DSE],
                                DLMAST.[REG_NCDEX],
                                DLMAST.[REG_MCX],
                                DLMAST.[REG_MF],
                                DLMAST.[REG_NBFC],
                                DLMAST.[REG_DGCX],
                                DLMAST.[REG_NMCEIL],
                                DLMAST.[REG_CNFO],
                                DLMAST.[REG_CMFO],
                                DLMAST.[REG_CBFO],
                                DLMAST.[REG_PMS],
                                DLMAST.[REG_ICFO],
                                DLMAST.[REG_NMFS],
                                DLMAST.[REG_NSFO],
                                DLMAST.[REG_KCFO],
                                DLMAST.[REG_USFO],
                                DLMAST.[REG_MTF],
                                LTRIM(RTRIM(DLMAST.[SBCODE_MF])) as SBCODE_MF,
                                LTRIM(RTRIM(DLMAST.[FATHERNM])) as FATHERNM,
                                LTRIM(RTRIM(DLMAST.[EMPNAME])) as EMPNAME,
                                LTRIM(RTRIM(DLMAST.[GUARDIAN])) as GUARDIAN,
                                LTRIM(RTRIM(DLMAST.[CNTFATHER])) as CNTFATHER,
                                LTRIM(RTRIM(DLMAST.[DESIGNATN])) as DESIGNATN,
                                LTRIM(RTRIM(DLMAST.[STATE])) as STATE,
                                LTRIM(RTRIM(DLMAST.[STATECD])) as STATECD,
                                LTRIM(RTRIM(DLMAST.[COUNTRY])) as COUNTRY,
                                LTRIM(RTRIM(DLMAST.[COMMNCEDT])) as COMMNCEDT,
                                LTRIM(RTRIM(DLMAST.[INTRO_CAT])) as INTRO_CAT,
                                LTRIM(RTRIM(DLMAST.[INTRO_FATH])) as INTRO_FATH,
                                LTRIM(RTRIM(DLMAST.[TM_RELATN])) as TM_RELATN,
                                LTRIM(RTRIM(DLMAST.[TM_RELASTA])) as TM_RELASTA,
                                LTRIM(RTRIM(DLMAST.[TM_DIRCTNM])) as TM_DIRCTNM,
                                LTRIM(RTRIM(DLMAST.[DIRECTCL])) as DIRECTCL,
                                LTRIM(RTRIM(DLMAST.[DEALMODE])) as DEALMODE,
                                LTRIM(RTRIM(DLMAST.[FAMILYCD])) as FAMILYCD,
                                LTRIM(RTRIM(DLMAST.[SCHEMECD])) as SCHEMECD,
                                LTRIM(RTRIM(DLMAST.[CUST_NSECD])) as CUST_NSECD,
                                DLMAST.[CUST_NSECD97A],
                                LTRIM(RTRIM(DLMAST.[CUST_BSECD])) as CUST_BSECD,
                                LTRIM(RTRIM(DLMAST.[CBANKCD_BSE])) as CBANKCD_BSE,
                                LTRIM(RTRIM(DLMAST.[CUST_NFOCD])) as CUST_NFOCD,
                                LTRIM(RTRIM(DLMAST.[CUST_BFOCD])) as CUST_BFOCD,
                                LTRIM(RTRIM(DLMAST.[CUST_MCFOCD])) as CUST_MCFOCD,
                                LTRIM(RTRIM(DLMAST.[CUST_UCC])) as CUST_UCC,
                                LTRIM(RTRIM(DLMAST.[SHORTUCC])) as SHORTUCC,
                                DLMAST.[ShowStt],
                                LTRIM(RTRIM(DLMAST.[RMCODE])) as RMCODE,
                                LTRIM(RTRIM(DLMAST.[SREPCODE])) as SREPCODE,
                                DLMAST.[CollectInstStt],
                                DLMAST.[SwapUccMapin],
                                DLMAST.[Web_login],
                                LTRIM(RTRIM(DLMAST.[Web_Pwd])) as Web_Pwd,
                                DLMAST.[FPwdChange],
                                DLMAST.[PwdSetOn],
                                DLMAST.[Locked],
                                LTRIM(RTRIM(DLMAST.[MANAGERCD])) as MANAGERCD,
                                LTRIM(RTRIM(DLMAST.[STPTYPE])) as STPTYPE,
                                DLMAST.[RegPending],
                                LTRIM(RTRIM(DLMAST.[Funding])) as Funding,
                                DLMAST.[FundInt],
                                DLMAST.[NoInterest],
                                DLMAST.[eContract],
                                LTRIM(RTRIM(DLMAST.[RBIpermissionno])) as RBIpermissionno,
                                LTRIM(RTRIM(DLMAST.[Printcode])) as Printcode,
                                DLMAST.[nbfc_mrgn],
                                DLMAST.[nbfc_max],
                                LTRIM(RTRIM(DLMAST.[nbfc_tt])) as nbfc_tt,
                                LTRIM(RTRIM(DLMAST.[cm_tt])) as cm_tt,
                                LTRIM(RTRIM(DLMAST.[NbfcActiveDt])) as NbfcActiveDt,
                                LTRIM(RTRIM(DLMAST.[NbfcSuspDt])) as NbfcSuspDt,
                                LTRIM(RTRIM(DLMAST.[FoBranchId])) as FoBranchId,
                                LTRIM(RTRIM(DLMAST.[FoGroupId])) as FoGroupId,
                                LTRIM(RTRIM(DLMAST.[AnnIncome])) as AnnIncome,
                                DLMAST.[VerifyDone],
                                DLMAST.[CloseOutDt],
                                DLMAST.[IsPms],
                                DLMAST.[DoNotPrint],
                                DLMAST.[DailyExp],
                                LTRIM(RTRIM(DLMAST.[PmsScheme])) as PmsScheme,
                                LTRIM(RTRIM(DLMAST.[FeesCode])) as FeesCode,
                                LTRIM(RTRIM(DLMAST.[PmsStartDt])) as PmsStartDt,
                                LTRIM(RTRIM(DLMAST.[ClRiskProfile])) as ClRiskProfile,
                                DLMAST.[ignorezero],
                                LTRIM(RTRIM(DLMAST.[lShortCntrno])) as lShortCntrno,
                                LTRIM(RTRIM(DLMAST.[OCCUPATION])) as OCCUPATION,
                                LTRIM(RTRIM(DLMAST.[GENDER])) as GENDER,
                                DLMAST.[ProvStt],
                                DLMAST.[RetCheqFlag],
                                LTRIM(RTRIM(DLMAST.[RunningDt])) as RunningDt,
                                LTRIM(RTRIM(DLMAST.[code_Occupation])) as code_Occupation,
                                LTRIM(RTRIM(DLMAST.[TaxStatus])) as TaxStatus,
                                LTRIM(RTRIM(DLMAST.[KYCStatus])) as KYCStatus,
                                LTRIM(RTRIM(DLMAST.[PaymentMode])) as PaymentMode,
                                LTRIM(RTRIM(DLMAST.[GuardianNm])) as GuardianNm,
                                LTRIM(RTRIM(DLMAST.[GuardianPan])) as GuardianPan,
                                LTRIM(RTRIM(DLMAST.[NomineeNm])) as NomineeNm,
                                LTRIM(RTRIM(DLMAST.[NomineeRel])) as NomineeRel,
                                LTRIM(RTRIM(DLMAST.[nmfs_state])) as nmfs_state,
                                LTRIM(RTRIM(DLMAST.[CSC_DTL])) as CSC_DTL,
                                DLMAST.[FIGstTax],
                                DLMAST.[ShowBnt],
                                LTRIM(RTRIM(DLAGREE.[IntAdd1])) as IntAdd1,
                                LTRIM(RTRIM(DLAGREE.[IntAdd2])) as IntAdd2,
                                LTRIM(RTRIM(DLAGREE.[IntAdd3])) as IntAdd3,
                                LTRIM(RTRIM(DLAGREE.[IntCity])) as IntCity,
                                LTRIM(RTRIM(DLAGREE.[IntPin])) as IntPin,
                                LTRIM(RTRIM(DLAGREE.[IntPh])) as IntPh,
                                LTRIM(RTRIM(DLAGREE.[IntCountry])) as IntCountry,
                                LTRIM(RTRIM(DLAGREE.[IntIdProof])) as IntIdProof,
                                LTRIM(RTRIM(DLAGREE.[IntNo])) as IntNo,
                                DLAGREE.[IntExpDt],
                                DLAGREE.[OthAction],
                                DLAGREE.[RegPending],
                                DLAGREE.[OthNotes],
                                DLAGREE.[nbfc_ROCE],
                                LTRIM(RTRIM(DLAGREE.[OrgCode])) as OrgCode,
                                DLAGREE.[PayMode],
                                LTRIM(RTRIM(DLAGREE.[ResStatecd])) as ResStatecd,
                                DLAGREE.[IsUccTrade],
                                DLAGREE.[DisallowBk],
                                LTRIM(RTRIM(DLAGREE.[PmsModalCd])) as PmsModalCd,
                                DLAGREE.[PmsSegType],
                                LTRIM(RTRIM(DLAGREE.[PmsCustUcc])) as PmsCustUcc,
                                LTRIM(RTRIM(DLAGREE.[Res_Count])) as Res_Count,
                                DLAGREE.[IsEmail],
                                DLAGREE.[IsSms],
                                LTRIM(RTRIM(DLAGREE.[UID])) as UID,
                                DLAGREE.[RBIpermissiondt],
                                LTRIM(RTRIM(DLAGREE.[nri_nro])) as nri_nro,
                                LTRIM(RTRIM(DLAGREE.[Relationship])) as Relationship,
                                LTRIM(RTRIM(DLAGREE.[MasterPan])) as MasterPan,
                                LTRIM(RTRIM(DLAGREE.[Applno])) as Applno,
                                DLAGREE.[ApplDt],
                                LTRIM(RTRIM(DLAGREE.[Panflg])) as Panflg,
                                LTRIM(RTRIM(DLAGREE.[Exempt])) as Exempt,
                                LTRIM(RTRIM(DLAGREE.[ExemptCat])) as ExemptCat,
                                LTRIM(RTRIM(DLAGREE.[PanExemptProf])) as PanExemptProf,
                                DLAGREE.[IpvDt],
                                LTRIM(RTRIM(DLAGREE.[Nation])) as Nation,
                                LTRIM(RTRIM(DLAGREE.[NationOth])) as NationOth,
                                LTRIM(RTRIM(DLAGREE.[CompStatus])) as CompStatus,
                                LTRIM(RTRIM(DLAGREE.[CompStatusOth])) as CompStatusOth,
                                LTRIM(RTRIM(DLAGREE.[ResIndStatus])) as ResIndStatus,
                                LTRIM(RTRIM(DLAGREE.[ResNIndStatus])) as ResNIndStatus,
                                LTRIM(RTRIM(DLAGREE.[CorState])) as CorState,
                                LTRIM(RTRIM(DLAGREE.[CorCountry])) as CorCountry,
                                LTRIM(RTRIM(DLAGREE.[CorAddrProf])) as CorAddrProf,
                                LTRIM(RTRIM(DLAGREE.[CorAddrProfId])) as CorAddrProfId,
                                DLAGREE.[CorAddrProfDt],
                                LTRIM(RTRIM(DLAGREE.[IsPermAddr])) as IsPermAddr,
                                LTRIM(RTRIM(DLAGREE.[PermState])) as PermState,
                                LTRIM(RTRIM(DLAGREE.[PermCountry])) as PermCountry,
                                LTRIM(RTRIM(DLAGREE.[PermAddrProf])) as PermAddrProf,
                                LTRIM(RTRIM(DLAGREE.[PermAddrProfId])) as PermAddrProfId,
                                DLAGREE.[PermAddrProfDt],
                                LTRIM(RTRIM(DLAGREE.[GrossIncome])) as GrossIncome,
                                LTRIM(RTRIM(DLAGREE.[OccupDtl])) as OccupDtl,
                                LTRIM(RTRIM(DLAGREE.[OccupDtlOth])) as OccupDtlOth,
                                LTRIM(RTRIM(DLAGREE.[PepConn])) as PepConn,
                                LTRIM(RTRIM(DLAGREE.[DocSubmDtl])) as DocSubmDtl,
                                LTRIM(RTRIM(DLAGREE.[InterRefNo])) as InterRefNo,
                                LTRIM(RTRIM(DLAGREE.[MaritalStatus])) as MaritalStatus,
                                LTRIM(RTRIM(DLAGREE.[Networth])) as Networth,
                                DLAGREE.[NetworthDt],
                                LTRIM(RTRIM(DLAGREE.[IncorPlace])) as IncorPlace,
                                LTRIM(RTRIM(DLAGREE.[OthInfo])) as OthInfo,
                                LTRIM(RTRIM(DLAGREE.[KraRelation])) as KraRelation,
                                DLAGREE.[KraExpDt],
                                DLAGREE.[KraVerifDt],
                                LTRIM(RTRIM(DLAGREE.[KraDescr])) as KraDescr,
                                DLAGREE.[nbfcfo],
                                DLAGREE.[nbfcfocash],
                                LTRIM(RTRIM(DLAGREE.[IpvName])) as IpvName,
                                LTRIM(RTRIM(DLAGREE.[IpvDesig])) as IpvDesig,
                                LTRIM(RTRIM(DLAGREE.[IpvOrg])) as IpvOrg,
                                LTRIM(RTRIM(DLAGREE.[C_City1])) as C_City1,
                                LTRIM(RTRIM(DLAGREE.[C_City2])) as C_City2,
                                LTRIM(RTRIM(DLAGREE.[C_City3])) as C_City3,
                                LTRIM(RTRIM(DLAGREE.[C_Pin1])) as C_Pin1,
                                LTRIM(RTRIM(DLAGREE.[C_Pin2])) as C_Pin2,
                                LTRIM(RTRIM(DLAGREE.[C_Pin3])) as C_Pin3,
                                LTRIM(RTRIM(DLAGREE.[C_State1])) as C_State1,
                                LTRIM(RTRIM(DLAGREE.[C_State2])) as C_State2,
                                LTRIM(RTRIM(DLAGREE.[C_State3])) as C_State3,
                                LTRIM(RTRIM(DLAGREE.[C_Country1])) as C_Country1,
                                LTRIM(RTRIM(DLAGREE.[C_Country2])) as C_Country2,
                                LTRIM(RTRIM(DLAGREE.[C_Country3])) as C_Country3,
                                LTRIM(RTRIM(DLAGREE.[IdProof])) as IdProof,
                                LTRIM(RTRIM(DLAGREE.[IdProofOth])) as IdProofOth,
                                LTRIM(RTRIM(DLAGREE.[PartnerNos])) as PartnerNos,
                                DLAGREE.[REG_CSENSE],
                                DLAGREE.[REG_CSENFO],
                                DLAGREE.[REG_MXEQ],
                                DLAGREE.[REG_MXFO],
                                DLAGREE.[REG_UCX],
                                DLAGREE.[REG_NSEDS],
                                DLAGREE.[REG_BMFS],
                                DLAGREE.[REG_NSLB],
                                DLAGREE.[REG_NSPT],
                                DLAGREE.[REG_NFOCOM],
                                DLAGREE.[REG_BFOCOM],
                                DLAGREE.[REG_BFOINX],
                                DLAGREE.[REG_NFOINX],
                                DLAGREE.[IncomeDt],
                                LTRIM(RTRIM(DLAGREE.[DinCont1])) as DinCont1,
                                LTRIM(RTRIM(DLAGREE.[DinCont2])) as DinCont2,
                                LTRIM(RTRIM(DLAGREE.[DinCont3])) as DinCont3,
                                LTRIM(RTRIM(DLAGREE.[StateCity])) as StateCity,
                                DLAGREE.[NbfcNotes],
                                DLAGREE.[MTFNotes],
                                DLAGREE.[SpiceExpDt],
                                LTRIM(RTRIM(DLAGREE.[AgreementFormNo])) as AgreementFormNo,
                                DLAGREE.[PLSharePer],
                                LTRIM(RTRIM(DLAGREE.[F_Add1])) as F_Add1,
                                LTRIM(RTRIM(DLAGREE.[F_Add2])) as F_Add2,
                                LTRIM(RTRIM(DLAGREE.[F_Add3])) as F_Add3,
                                LTRIM(RTRIM(DLAGREE.[F_City])) as F_City,
                                LTRIM(RTRIM(DLAGREE.[F_PIN])) as F_PIN,
                                LTRIM(RTRIM(DLAGREE.[F_State])) as F_State,
                                DLAGREE.[F_Country],
                                LTRIM(RTRIM(DLAGREE.[F_ResPhone])) as F_ResPhone,
                                LTRIM(RTRIM(DLAGREE.[F_ResFax])) as F_ResFax,
                                LTRIM(RTRIM(DLAGREE.[F_OffPhone])) as F_OffPhone,
                                LTRIM(RTRIM(DLAGREE.[F_OffFax])) as F_OffFax,
                                LTRIM(RTRIM(DLAGREE.[F_Mobile])) as F_Mobile,
                                DLAGREE.[ModeOfAc],
                                LTRIM(RTRIM(DLAGREE.[JHoldName2])) as JHoldName2,
                                LTRIM(RTRIM(DLAGREE.[JHoldName3])) as JHoldName3,
                                LTRIM(RTRIM(DLAGREE.[JHoldPan2])) as JHoldPan2,
                                LTRIM(RTRIM(DLAGREE.[JHoldPan3])) as JHoldPan3,
                                DLAGREE.[EmailAct],
                                DLAGREE.[EmailActDt],
                                LTRIM(RTRIM(DLAGREE.[NomineeAdd1])) as NomineeAdd1,
                                LTRIM(RTRIM(DLAGREE.[NomineeAdd2])) as NomineeAdd2,
                                LTRIM(RTRIM(DLAGREE.[NomineeCity])) as NomineeCity,
                                LTRIM(RTRIM(DLAGREE.[NomineePin])) as NomineePin,
                                LTRIM(RTRIM(DLAGREE.[NomineePhone])) as NomineePhone,
                                LTRIM(RTRIM(DLAGREE.[NomineePan])) as NomineePan,
                                LTRIM(RTRIM(DLAGREE.[NomineeAdhar])) as NomineeAdhar,
                                LTRIM(RTRIM(DLAGREE.[NomineeEmail])) as NomineeEmail,
                                LTRIM(RTRIM(DLAGREE.[OrderFileFormat])) as OrderFileFormat,
                                DLAGREE.[IsChrgSms],
                                LTRIM(RTRIM(DLAGREE.[KycCd])) as KycCd,
                                LTRIM(RTRIM(DLAGREE.[GuardKycCd])) as GuardKycCd,
                                LTRIM(RTRIM(DLAGREE.[JHld2KycCd])) as JHld2KycCd,
                                LTRIM(RTRIM(DLAGREE.[JHld3KycCd])) as JHld3KycCd,
                                LTRIM(RTRIM(DLAGREE.[Cont1KycCd])) as Cont1KycCd,
                                LTRIM(RTRIM(DLAGREE.[Cont2KycCd])) as Cont2KycCd,
                                LTRIM(RTRIM(DLAGREE.[Cont3KycCd])) as Cont3KycCd,
                                DLAGREE.[MailVerification],
                                DLAGREE.[PhysicalVerification],
                                DLAGREE.[ExcludeP5],
                                LTRIM(RTRIM(DLAGREE.[LeadCd])) as LeadCd,
                                DLAGREE.[FatkaLetDt],
                                LTRIM(RTRIM(DLAGREE.[GSTIN])) as GSTIN,
                                DLAGREE.[GSTRegDt],
                                DLAGREE.[LDoNotBackCalTaxableval],
                                DLAGREE.[PmsDivTarget],
                                LTRIM(RTRIM(DLAGREE.[CUST_CDSCD])) as CUST_CDSCD,
                                DLAGREE.[MINDEPOSIT_DEBIT],
                                LTRIM(RTRIM(DLAGREE.[NetBrkgRndType])) as NetBrkgRndType,
                                LTRIM(RTRIM(DLAGREE.[NameOnPAN])) as NameOnPAN,
                                LTRIM(RTRIM(MAILMAST.[iddescr])) as iddescr,
                                LTRIM(RTRIM(MAILMAST.[email])) as email,
                                LTRIM(RTRIM(MAILMAST.[emailStat])) as emailStat,
                                LTRIM(RTRIM(MAILMAST.[cc1])) as cc1,
                                LTRIM(RTRIM(MAILMAST.[cc1Stat])) as cc1Stat,
                                LTRIM(RTRIM(MAILMAST.[cc2])) as cc2,
                                LTRIM(RTRIM(MAILMAST.[cc2Stat])) as cc2Stat,
                                LTRIM(RTRIM(MAILMAST.[mobileno])) as mobileno,
                                LTRIM(RTRIM(MAILMAST.[mobStat])) as mobStat,
                                LTRIM(RTRIM(MAILMAST.[mobileno1])) as mobileno1,
                                LTRIM(RTRIM(MAILMAST.[mob1Stat])) as mob1Stat,
                                LTRIM(RTRIM(MAILMAST.[mobileno2])) as mobileno2,
                                LTRIM(RTRIM(MAILMAST.[mob2Stat])) as mob2Stat,
                                MAILMAST.[automatic],
                                MAILMAST.[RegPending] 
                             FROM " + ssConnApp.oApp.cDbName + @"..DLMAST 
                             JOIN " + ssConnApp.oApp.cDbName + @"..DLAGREE ON DLMAST.SUBCD = DLAGREE.SUBCD
                             LEFT JOIN " + ssConnApp.oApp.cDbName + @"..MAILMAST ON MAILMAST.id = 'C'+DLMAST.SUBCD
				             WHERE  DLMAST.SUBCD=@subcd";

            System.Data.SqlClient.SqlDataAdapter adapter = new System.Data.SqlClient.SqlDataAdapter(func, ssConnApp.oApp.oDbEngine.oConnection);
            adapter.SelectCommand.Parameters.AddWithValue("@subcd", ssApp.oApp.SessionVars.Subcd ?? "");
            DataTable oDataTableColFixer =  new System.Data.DataTable();
            adapter.Fill(oDataTableColFixer);
            // Session.Add stores the freshly filled table under dtMast for later calls to reuse.
            Session.Add("dtMast", oDataTableColFixer);
            return oDataTableColFixer;
        }

        /// <summary>
        /// Saves the confirmed choices into REKYC_REQUESTS and sends the client to the page for the
        /// request's step. The two-year and status checks are recomputed from the database at click
        /// time and then combined with the posted hdnRequestMode.
        /// </summary>
        protected void btnRequest_Click(object sender, EventArgs e)
        {
            // The session may have lost its client code between load and click; in that case
            // nothing is saved.
            if (string.IsNullOrEmpty(ssApp.oApp.SessionVars.Subcd))
            {
                showErrorMsg("You must Login for Account ReKYC!");
                return;
            }

            // Same two-year rule as in Page_Load, including the reset by a later reactivation
            // date.
            string cLastTradeDate = GetLastTradeDate();
            string cTodayDate = ssFunctions.GetServerDateTime();
            bool lLastTradeDateMoreThan2Years = Convert.ToDateTime(cLastTradeDate).AddYears(2) < Convert.ToDateTime(cTodayDate);

            if (lLastTradeDateMoreThan2Years)
            {
                // expirty date of reactivation has completed 2 years, 
                // next reactivation request is considered from last reactivated date ...
                string cLastReactivatedDate = GetLastActiveReactivatedReqDate();
                if (!string.IsNullOrEmpty(cLastReactivatedDate))
                    lLastTradeDateMoreThan2Years = Convert.ToDateTime(cLastReactivatedDate).AddYears(2) < Convert.ToDateTime(cTodayDate);
            }

            // Registration status is fetched again, and only ACTIVE counts as active.
            string cRegStatus = ssApp.oApp.SessionVars.oDbEngine.GetSingleField("SELECT " + ssApp.oApp.SessionVars.cDbName + ".dbo.getClientRegStatus('" + ssApp.oApp.SessionVars.Subcd + "', '" + CommonFunctions.getCoListAsCommaSeparated(false) + "', getDate())").Trim();
            bool lActive = cRegStatus.ToUpper() == "ACTIVE".ToUpper();

            // The request is a reactivation unless the page set Modification and the account is
            // still active and within two years; a missing hidden value also yields a
            // reactivation.
            bool reactivateAccount = hdnRequestMode.Value != "Modification" || !lActive || lLastTradeDateMoreThan2Years;

            // inactiveDuration is stored only for reactivations, while modifications save an empty
            // string.
            string inactiveDuration = "";
            if (reactivateAccount)
                inactiveDuration = lLastTradeDateMoreThan2Years ? "More than 2 years" : "Less than 2 years";

            System.Data.DataTable oDtData = getMastData();

            System.Data.DataTable dtMast = oDtData;
            // Same lookup as in Page_Load: the client's requests other than status 2, with only
            // the first row used.
            garvaNor.ssDataTable reKycDT = ssFunctions.getDataTable("REKYC_REQUESTS", "subcd='" + ssApp.oApp.SessionVars.Subcd + "' AND status<>2", "");

            
            // hdnBtnRequestClicked carries the comma-separated change items chosen on the page;
            // when it is empty the request defaults to Income.
            string cBtnRequestClicked = !string.IsNullOrEmpty(hdnBtnRequestClicked.Value) ? hdnBtnRequestClicked.Value : "Income";

            // Reactivations and segment changes always include Income, so "Mobile,Bank" becomes
            // "Mobile,Bank,Income", while a list already holding Income is left as it is. The
            // check splits on commas, so only an exact Income item counts.
            if ((reactivateAccount || optionSegments.Checked) && !cBtnRequestClicked.Split(',').Contains("Income"))
                    cBtnRequestClicked = cBtnRequestClicked + ",Income";

            // With no row other than status 2, a new row is appended with the date, client code,
            // user name as ucc, status 0 and the reactivation flag. An existing row keeps its
            // original status and reactivation flag.
            bool lNewRequest = reKycDT.Rows.Count == 0;
            if (lNewRequest)
            {
                string date = ssFunctions.GetServerDateTime();
                reKycDT.ssAppendBlank();
                reKycDT.ssReplace("date", date);
                reKycDT.ssReplace("subcd", ssApp.oApp.SessionVars.Subcd);
                reKycDT.ssReplace("ucc", ssApp.oApp.SessionVars.UserName);
                reKycDT.ssReplace("status", 0);
                reKycDT.ssReplace("reactivationReq", reactivateAccount);
            }
            // These fields are written for both new and existing rows, so a re-confirmation
            // overwrites the earlier change list.
            reKycDT.ssReplace("lastTradedDate", cLastTradeDate);
            reKycDT.ssReplace("inactiveDuration", inactiveDuration);
            reKycDT.ssReplace("changes", cBtnRequestClicked);
            // x[0] is the first change item; the list is never empty because it defaults to
            // Income.
            var x = cBtnRequestClicked.Split(',');
            string cStep = "";
            // A new reactivation always starts at the contact step, while a new modification
            // starts at the step that ReKYCFunctions.getStepByChangeItem maps for its first item,
            // so "Bank,Income" starts at the step for Bank.
            if (lNewRequest)
            {
                cStep = reactivateAccount ? "contact" : ReKYCFunctions.getStepByChangeItem(x[0]);
            }
            else
            {
                // An existing request keeps its saved step, except after a confirmation reset,
                // which moves it to eSign and clears the session flag so the reset applies only
                // once.
                cStep = Convert.ToString(reKycDT.Rows[0]["step"]);
                if (Convert.ToString(Session["ConfirmationReset"]) == "Y")
                {
                    cStep = "eSign";
                    Session["ConfirmationReset"] = null;
                }
            }
                

            reKycDT.ssReplace("step", cStep);

            // ssUpdate writes the appended or changed row before the redirect, and
            // Response.Redirect then ends the request.
            reKycDT.ssUpdate();

            Response.Redirect(ReKYCFunctions.getRedirectPage(cStep));
        }
    }
}
