/*
 * Handles the WhatsApp webhook POST, which carries either delivery statuses or inbound user
 * messages. Status payloads update the stored outbound messages and may trigger a follow-up yes/no
 * menu. For a message payload, the first message is checked for age and duplication, saved, and
 * then routed by the sender's accounts and registration status. Depending on that status the
 * sender gets an eKYC invitation, an account picker, a closed-account notice, a reactivation
 * notice, a category sub-menu, the main menu buttons or a reply to a menu choice. Every path
 * inside the message loop ends with break or return, so only the first entry of the messages array
 * is ever processed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.Http;
using System.Net.Http;
using garvaNor;
using Newtonsoft.Json;
using System.Text.RegularExpressions;
using System.Linq;
using System.Diagnostics;
using System.Dynamic;
using Connect_DotNet.eKYC;
using System.Security.Policy;

namespace Connect_DotNet.TorriRelAPI
{
    public partial class MetaAPIController : ApiController
    {
        //Whatsapp webhook call
        public HttpResponseMessage whatsappApiWebhooksCall(dynamic jContent)
        {
            // An empty or missing body is rejected with 401 before any field is read.
            if (IsJsonBlank(jContent)) { return Request.CreateResponse(System.Net.HttpStatusCode.Unauthorized, "Data is not provided or is structured incorrectly!"); }

            // Base URL for links and images in outgoing messages: with a debugger attached it is a
            // fixed test address, otherwise the request URL cut just after "shrdbms/dotnet/", so
            // it ends with a slash.
            string webURL = Debugger.IsAttached ? $"https://test.portal.example:8080/shrdbms/dotnet/" : Regex.Match(Request.RequestUri.AbsoluteUri.ToString(), @"^.+shrdbms/dotnet/").Value;

            //Statuses
            if (jContent.entry[0].changes[0].value.messages == null)
            {
                // A payload without messages is treated as a status callback and always answered
                // with 200, whether or not statuses were present.
                if (jContent.entry[0].changes[0].value.statuses != null)
                {
                    var statuses = jContent.entry[0].changes[0].value.statuses;
                    foreach (var statusValues in statuses)
                    {
                        string wa_msgId = statusValues.id;
                        string eventStatus = statusValues.status;
                        string timestamp = statusValues.timestamp;
                        string recipient_id = statusValues.recipient_id;
                        int recordExists = UpdateWhatsappResMessages(wa_msgId, eventStatus, "", "");
                        // A positive result means a stored message with this WhatsApp id was
                        // updated; only once that message is reported as read does the user get
                        // the yes/no follow-up menu.
                        if (recordExists > 0 && eventStatus == "read")
                        {
                            sendYesNoMenu(recipient_id);
                        }
                    }
                }
                return Request.CreateResponse(System.Net.HttpStatusCode.OK, "Statuses saved successfully");
            }

            //Messages
            var messages = jContent.entry[0].changes[0].value.messages;
            // Name and wa_id are read from the first contact only and reused for the whole batch.
            string fromname = jContent.entry[0].changes[0].value.contacts[0].profile.name;
            string waId = jContent.entry[0].changes[0].value.contacts[0].wa_id;
            foreach (var messageValues in messages)
            {
                string fromNo = messageValues.from;
                string Id = messageValues.id;//wh_msgId of inbound msg is always unique as  its given by the Facebook
                string timestamp = CommonFunctions.JsonToString(messageValues.timestamp, "Int");

                // The Unix timestamp is converted to Indian Standard Time and compared with the
                // server's local clock; a message more than 30 minutes old ends the whole request
                // with 200, so that the platform stops redelivering it.
                if (CommonFunctions.UNIXtimestampToIndianStandardTime(Convert.ToInt64(timestamp)).AddMinutes(30) < DateTime.Now) { return Request.CreateResponse(System.Net.HttpStatusCode.OK, "The timestamp indicates the webhook has expired after 30 minutes"); }
                // If the stored row for this inbound message id already has this sender's number,
                // the message was handled before and the request ends without replying again.
                if (ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("WhatsappResMessages"), "fromno", "wa_msgId = @id ", new Dictionary<string, object> { { "@id", Id } }).Trim() == fromNo.Trim()) { return Request.CreateResponse(System.Net.HttpStatusCode.OK, "Statuses already updated"); }
                List<string> dataList = getReceivedMessageValue(messageValues);
                DataTable dtUCC = getUCCSUBCDByMobile(fromNo);
                // A failed save also ends the request with 200, so no reply is sent for a message
                // that was not recorded.
                if (SaveWhatsappResMessages(timestamp, waId, fromname, fromNo, Id, dataList, dtUCC) == false) { return Request.CreateResponse(System.Net.HttpStatusCode.OK, "Statuses already updated. Or Server Unavailable"); }

                DataTable dtTodaysUCC = getTodaysWhatsappResMessages(fromNo);
                // Exactly one row for today means this is the sender's first message of the day,
                // so the birthday check and greeting go out before the actual reply.
                if (dtTodaysUCC.Rows.Count == 1)
                {
                    sendHappyBirthdayMsg(fromNo, dtUCC);
                    sendGreetingMsg(fromNo, fromname);
                }
                // The routing key is the second element returned by getReceivedMessageValue, for
                // example a list or button id such as "MenuNo" or "selectaccount".
                string SelectedRow = dataList[1];
                if (SelectedRow == "MenuNo")
                {
                    sendTextMsg(fromNo, $"Thanks. I am 24x7 at your service. Please call me anytime you need me by typing 'Hi' here. Have a great day.");
                    break;
                }
                else
                {
                    // No UCC linked to this mobile number means the sender is not a client, and
                    // they are invited to eKYC instead.
                    if (dtUCC.Rows.Count < 1)
                    {
                        sendEkycMsg(fromNo, fromname, webURL);
                        break;
                    }
                    else
                    {
                        // The account picker appears for a multi-UCC user when no UCC is selected
                        // today, when the row equals "selectaccount" ignoring case, or when it is
                        // exactly "select account"; for example a user with two UCCs who already
                        // chose one and now sends "Ledger" skips the picker.
                        if (dtUCC.Rows.Count > 1 && (!(isUccSelected(dtTodaysUCC) && SelectedRow.ToLower() != "selectaccount") || SelectedRow.ToLower() == "select account"))
                        {
                            sendMultipleAccountsMsg(fromNo, fromname, dtUCC);
                            break;
                        }
                        else
                        {
                            // Known texts are menu choices and go to sendResponseMenuMsg at the
                            // end; any other text drives the status checks and the menus.
                            bool isKnown_txt = isKnownText(SelectedRow); //it could be a button reply or sidewise statements like Aadhaar, Pancard Etc is Sent.
                            // Account identity and display name are taken from the first row of
                            // today's messages, which reflects the UCC chosen for this session.
                            var subcode = Convert.ToString(dtTodaysUCC.Rows[0]["sscode"]).Trim();
                            var ssIdType = Convert.ToString(dtTodaysUCC.Rows[0]["ssIdType"]).Trim();
                            var ssId = Convert.ToString(dtTodaysUCC.Rows[0]["ssId"]).Trim();
                            fromname = Convert.ToString(dtTodaysUCC.Rows[0]["name"]).Trim();
                            var api = new ShareProReportAPI();
                            api.ucc = ssId;
                            // A blank registration reply leaves all statuses empty, and an empty
                            // trading status then ends with the server-unavailable message.
                            dynamic jClientReg = geJsonContent(api.GetClientRegStatus());
                            string lasttdate = "", mtdRegStatus = "", tdRegStatus = "", pmsRegStatus = "";
                            if (!IsJsonBlank(jClientReg))
                            {
                                mtdRegStatus = CommonFunctions.JsonToString(jClientReg.mtfregstatus);
                                tdRegStatus = CommonFunctions.JsonToString(jClientReg.tradingregstatus);
                                pmsRegStatus = CommonFunctions.JsonToString(jClientReg.pmsregstatus);
                                lasttdate = CommonFunctions.JsonToString(jClientReg.lasttradedate);
                            }


                            if (string.IsNullOrEmpty(tdRegStatus.Trim())) { sendServerUnavailableMsg(fromNo); break; }
                            bool isActive_MTDServices = mtdRegStatus == "ACTIVE";
                            bool isActive_TDServices = tdRegStatus == "ACTIVE";
                            bool isActive_PMSServices = pmsRegStatus == "ACTIVE";
                            string[] arr = { "ACTIVE", "SUSPENDED" };
                            // Exact, case-sensitive match: only "ACTIVE" or "SUSPENDED" trading
                            // status counts as an existing trading account, and this flag also
                            // controls trading-only menu items.
                            var isSuperSet = arr.Contains(tdRegStatus);

                            // Treated as closed when trading is CLOSED, or when trading is neither
                            // active nor suspended and PMS is CLOSED.
                            if (tdRegStatus == "CLOSED" || (!isSuperSet && pmsRegStatus == "CLOSED"))
                            {
                                if (ssFunctions.IsLicenseAvailable("EKYC"))
                                {
                                    WhatsappMessage oWAMsg = new WhatsappMessage();
                                    oWAMsg.to = fromNo;
                                    oWAMsg.type = "cta_url";
                                    oWAMsg.addHeaderImage(webURL + "/ekyc/images/ekyc-Aadhaar.png", "", "", "");
                                    oWAMsg.ctaButtonText = "Open new Account";
                                    oWAMsg.ctaButtonUrl = $"{webURL + "/ekyc/ipv.aspx"}";
                                    oWAMsg.text.body = $"Dear {fromname} ({ssId}), \\n\\nUnfortunately, your account with us is *closed*. We would be happy to have you back. To proceed with starting again, please complete the eKYC process";
                                    oWAMsg.footer = "Click the button below to Restart";
                                    oWAMsg.SendMessage();
                                }
                                else { sendTextMsg(fromNo, $"Dear {fromname} ({ssId}), Unfortunately, your account ({ssId}) with us is closed. We would be happy to have you back. Please access our Portal and start the eKYC process to complete the eKYC process"); }
                                // After the closed notice, a multi-UCC user also gets a button
                                // carrying the "selectaccount" id, which the picker condition
                                // above accepts.
                                if (dtUCC.Rows.Count > 1)
                                {
                                    WhatsappMessage oWAMsg = new WhatsappMessage();
                                    oWAMsg.to = fromNo;
                                    oWAMsg.text.body = $"Multiple accounts found. You can select Another Account.";
                                    oWAMsg.type = "button";
                                    oWAMsg.addReplyButton("Select Another UCC", "selectaccount");
                                    oWAMsg.SendMessage();
                                }
                                break;
                            }

                            // This block only adds a notice: after sending it, the code still
                            // falls through to the menus below.
                            if (tdRegStatus != "UNREGISTERED" && !isKnown_txt)
                            {
                                bool isSuspendOrDormant = tdRegStatus.Trim().ToUpper() == "SUSPENDED".ToUpper() || tdRegStatus.Trim().ToUpper() == "DORMANT".ToUpper();
                                bool isTDActive = tdRegStatus.ToUpper() == "ACTIVE".ToUpper();
                                // A missing last trade date becomes 1900-01-01, so such accounts
                                // always count as inactive for two years unless a reactivation
                                // request date says otherwise.
                                DateTime lastTradeDate = Convert.ToDateTime(string.IsNullOrEmpty(lasttdate) ? "1900-01-01" : lasttdate);
                                var serverDate = ssFunctions.GetServerDateTime(false);
                                bool is2yearsInactive = lastTradeDate.AddYears(2) < Convert.ToDateTime(serverDate);
                                if (is2yearsInactive)
                                {
                                    // A reactivation request restarts the two-year window; for
                                    // example a last trade 30 months ago with a request 10 months
                                    // ago gives false.
                                    var lastReactivateDateString = CommonFunctions.GetLastActiveReactivatedReqDate(subcode, ssConnApp.oApp);
                                    if (!string.IsNullOrEmpty(lastReactivateDateString))
                                        is2yearsInactive = Convert.ToDateTime(lastReactivateDateString).AddYears(2) < Convert.ToDateTime(serverDate);
                                }

                                // True for any trading status other than ACTIVE (such as SUSPENDED
                                // or DORMANT) and also for an ACTIVE account with no trade or
                                // reactivation in two years.
                                bool isNotActiveOrInactive = !isTDActive || is2yearsInactive;
                                if (isNotActiveOrInactive)
                                {
                                    if (ssFunctions.IsLicenseAvailable("REKYC"))
                                    {
                                        // Logs the client in automatically using the web password
                                        // stored for this UCC, then builds the link token from the
                                        // UCC and the current time joined by "####", encoded with
                                        // getQSdata.
                                        string uccPassword = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("dlmast"), "Web_Pwd", "NSE_ALIAS = @ucc ", new Dictionary<string, object> { { "@ucc", ssId } }).Trim();
                                        string shrSessionId = CommonFunctions.getShrdbmsSessionIdByAutoLogin(ssId, uccPassword, true, "http://localhost");
                                        string qsdataFull = $"{ssId}####{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}";
                                        string qsdata = eKYCfunctions.getQSdata(qsdataFull, true);
                                        WhatsappMessage oWAMsg = new WhatsappMessage();
                                        oWAMsg.to = fromNo;
                                        oWAMsg.type = "cta_url";
                                        oWAMsg.ctaButtonText = "Reactivate Account";
                                        oWAMsg.ctaButtonUrl = $"{webURL + "ReKYC/Login.aspx?qsdata=" + qsdata}";
                                        oWAMsg.text.body = $"Dear {fromname}({ssId}), \\n\\nYour account is currently *suspended* or *inactive* and it looks like you have not traded for the last 2 years. To restart trading, you will have to Reactivate your account as per SEBI norms. \\n\\nSo, let us start business again and we will be happy to serve you. So let us start the Reactivation process \\n\\nHappy investing!";
                                        oWAMsg.footer = "Please click the button below to Reactivate your account";
                                        oWAMsg.SendMessage();
                                    }
                                    else
                                        sendTextMsg(fromNo, $"Dear {fromname}({ssId}), \\n\\nYour account is currently *suspended* or *inactive* and it looks like you have not traded for the last 2 years. To restart trading, you will have to Reactivate your account as per SEBI norms. \\n\\nPlease access our Portal and start the Reactivation process from there or call our helpdesk. \\n\\nHappy investing!");
                                }

                            }


                            //First Menu Option		
                            if (!isKnown_txt)
                            {
                                // Send full msg with supportive statements like Aadhaar, etc.

                                if (sendSubMenuListMsg(fromNo, SelectedRow, ssId, dtUCC, dtTodaysUCC, isSuperSet))
                                {
                                    // A matched sub-menu, or a Depository text it sent instead,
                                    // ends handling; otherwise the main menu buttons are sent,
                                    // with the MTF, trading and PMS flags deciding which buttons
                                    // appear.
                                    break;
                                }

                                // Send Buttons with short statements like Write to us, etc.
                                sendMainMenuButtonsMsg(fromNo, fromname, ssId, dtUCC, isActive_MTDServices, isSuperSet, isActive_PMSServices);

                                break;
                            }

                            //2nd Level Menu Option
                            if (isKnown_txt)
                            {
                                // The inbound message id is passed along with both account tables
                                // so the reply can be tied to this message.
                                sendResponseMenuMsg(fromNo, fromname, SelectedRow, ssIdType, ssId, Id, dtTodaysUCC, dtUCC, webURL);
                                break;
                            }
                        }
                    }
                }
            }

            // Reached after the loop's break; the 200 response is returned whatever was sent to
            // the user.
            return Request.CreateResponse(System.Net.HttpStatusCode.OK, "Data save successfully");
        }
    }
}
