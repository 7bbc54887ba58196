/*
 * Routes one reply value from a chat user to the matching report or period menu. It first reads
 * today's stored response rows to learn the last reference, the report segment and, when the user
 * typed a date, which custom-date item that date belongs to. It then walks an ordered chain of
 * checks: depository, MTF, PMS, other menus, then the trading reports, and the first match wins. A
 * matching branch either sends a period list and returns at once, or calls a report sender and
 * records the send result and a label through UpdateWhatsappMessagesStatusSend.
 */
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Http;

namespace Connect_DotNet.TorriRelAPI
{
    public partial class MetaAPIController : ApiController
    {
        /// <summary>
        /// Returns whatever the chosen sender returned. dtTodaysWhatsappResMessages must have text,
        /// action, reference and itemId columns, because the indexers and Select filters name them.
        /// messageValue is the reply id or typed text being routed, and ssId is passed on as the
        /// account code for every report and account lookup.
        /// </summary>
        private string sendResponseMenuMsg(string from, string name, string messageValue, string ssIdType, string ssId, string wa_msgId, DataTable dtTodaysWhatsappResMessages, DataTable dtUserData, string baseUrl)
        {
            // respStr holds the send result that is finally returned. returnResponse is the label
            // stored with it; several branches deliberately leave it empty, for example when the
            // reply is a custom-date item.
            string respStr = "";
            string returnResponse = "";
            string TodayRangeItemId = "", ResMsg = "", ResMsgAction = "", ResMsgRef = "", ReportSegment = "";
            // With zero stored rows, ResMsgRef, ReportSegment and TodayRangeItemId all stay empty,
            // so only messageValue drives the routing below.
            if (dtTodaysWhatsappResMessages.Rows.Count > 0)
            {
                // Text, action and reference come from the first row. ReportSegment instead comes
                // from the first row whose action is Segment, wherever it sits, and stays empty if
                // there is none.
                ResMsg = Convert.ToString(dtTodaysWhatsappResMessages.Rows[0]["text"]);
                ResMsgAction = Convert.ToString(dtTodaysWhatsappResMessages.Rows[0]["action"]);
                ResMsgRef = Convert.ToString(dtTodaysWhatsappResMessages.Rows[0]["reference"]);
                DataRow[] segmentDR = dtTodaysWhatsappResMessages.Select("action = 'Segment'");
                if(segmentDR.Count() > 0) ReportSegment = Convert.ToString(segmentDR[0]["text"]);
            }
            if (dtTodaysWhatsappResMessages.Rows.Count > 1)
            {
                // A custom date is looked up only when there are at least two stored rows and the
                // value starts with the digit shape dd/dd/dddd, as in 05/03/2024 or 05/03/2024 -
                // 10/03/2024. The pattern checks digits only, so 99/99/9999 passes too, and text
                // after the first date is ignored here.
                if (Regex.Match(messageValue, @"^\d\d/\d\d/\d\d\d\d").Success)
                {
                    DataRow[] dr = dtTodaysWhatsappResMessages.Select("text = 'Custom Date Range' OR text = 'Custom Date'");
                    // The itemId of the first row offering a Custom Date Range or Custom Date
                    // becomes TodayRangeItemId, so the typed date can be routed as if that item
                    // had been picked again. With no such row it stays empty.
                    if (dr.Count() > 0) TodayRangeItemId = Convert.ToString(dr[0]["itemId"]);
                }
            }



            // Both the raw value and TodayRangeItemId are offered, so a typed date whose stored
            // custom item belongs to a depository report is routed here.
            if (isDepositoryMenu(messageValue, TodayRangeItemId))
            {
                string SelectedDepValue = "";
                // The value itself is preferred, with the stored custom-date item as the fallback.
                // For example, a typed 01/04/2024 with stored itemId DPHold3 gives
                // SelectedDepValue DPHold3, while messageValue still carries the date to the
                // report sender.
                if (isDepositoryMenu(messageValue)) SelectedDepValue = messageValue;
                else SelectedDepValue = TodayRangeItemId;
                var accountsData = getDPAccountsWithusList(ssId);
                int DPaccountsCount = 0;
                // A blank account response ends the flow with the server-unavailable reply, and no
                // status update is made.
                if (IsJsonBlank(accountsData))
                {
                    return sendServerUnavailableMsg(from);
                }
                else
                {
                    // noofaccounts is read as an integer string and converted. The count decides
                    // both the zero-account reply below and whether the Select Another DP item is
                    // added to the period lists.
                    DPaccountsCount = Convert.ToInt32(CommonFunctions.JsonToString(accountsData.noofaccounts, "Int"));
                }

                if (DPaccountsCount == 0)
                {
                    return sendTextMsg(from, "No depository account is linked with this UCC.");
                }

                string subcd = "", dpcode = "", clientid = "", dpid = "", poa_recvd = "", co = "";
                // Chooses the account to report on. With exactly one account, the first entry is
                // used. With several, the loop stops at the entry whose dpid plus clientid equals
                // the text of the first stored Depository row; if none equals it, the loop runs to
                // the end and the last entry's values remain.
                foreach (var acInfo in accountsData.data)
                {
                    subcd = CommonFunctions.JsonToString(acInfo.subcd);
                    dpid = CommonFunctions.JsonToString(acInfo.dpid);
                    clientid = CommonFunctions.JsonToString(acInfo.clientid);
                    dpcode = CommonFunctions.JsonToString(acInfo.dpcode);
                    poa_recvd = CommonFunctions.JsonToString(acInfo.poa_recvd);
                    co = CommonFunctions.JsonToString(acInfo.co);
                    if (DPaccountsCount == 1)
                        break;
                    else
                    {
                        DataRow[] dr = dtTodaysWhatsappResMessages.Select("action = 'Depository'");
                        if (dr.Count() > 0)
                        {
                            if (Convert.ToString(dr[0]["text"]) == dpid + clientid)
                                break;
                        }
                    }
                }
                // Holdings and Billing test SelectedDepValue, so they also accept a typed custom
                // date resolved through TodayRangeItemId. Transactions, Ledger and Client Master
                // test messageValue only.
                if (WhatsappMessage.matchFirstChars(SelectedDepValue, "DP Holdings", 6))
                {
                    // The pattern is unanchored, so DPHold followed by a digit matches anywhere in
                    // the value. A bare menu title has no such digit and falls to the else branch,
                    // which sends the period list.
                    if (Regex.Match(SelectedDepValue, @"DPHold\d").Success)
                    {
                        respStr = sendDPHoldingsReport(from, messageValue, name, ssId, dpid, clientid, TodayRangeItemId);
                        // returnResponse stays empty only when the reply is exactly DPHold3, the
                        // custom-date item. DPHold1, DPHold2, or a typed date resolved to DPHold3
                        // (where messageValue is the date, so ^DPHold3$ fails) all set it to DP
                        // Holdings.
                        if (!Regex.Match(messageValue, @"^DPHold3$").Success)
                            returnResponse = "DP Holdings";

                    }
                    else
                    {
                        // Each list item id is the stem plus a digit, so the user's next pick
                        // matches the pattern above. Returning here skips
                        // UpdateWhatsappMessagesStatusSend at the end.
                        WhatsappMessage waMsg = new WhatsappMessage();
                        waMsg.to = from;
                        waMsg.type = "list";
                        waMsg.listButtonText = "Select the period";
                        waMsg.footer = "Please click the button below to Select the date";
                        waMsg.text.body = "Select the date for which you want DP Holdings:";
                        waMsg.addListItem("DPHold1", "For Today", "");
                        waMsg.addListItem("DPHold2", "For Yesterday", "");
                        waMsg.addListItem("DPHold3", "Custom Date", "");
                        waMsg.addListItem("Menu", "Go to Main Menu", "");
                        return waMsg.SendMessage();

                    }
                }
                else if (WhatsappMessage.matchFirstChars(messageValue, "DP Transactions", 6))
                {
                    if (Regex.Match(messageValue, @"DPTran\d").Success)
                    {
                        // DPTran items offer no custom date, so a numbered pick always records DP
                        // Transactions.
                        respStr = sendDPTransactionsReport(from, messageValue, name, ssId, dpid, clientid);
                        returnResponse = "DP Transactions";

                    }
                    else
                    {
                        WhatsappMessage waMsg = new WhatsappMessage();
                        waMsg.to = from;
                        waMsg.type = "list";
                        waMsg.listButtonText = "Select the period";
                        waMsg.footer = "Please click the button below to Select the period";
                        waMsg.text.body = "Select the period for which you want DP Transactions :";
                        // Select Another DP is offered only when more than one account is linked.
                        if (DPaccountsCount > 1)
                            waMsg.addListItem("selectDP", "Select Another DP", "");
                        waMsg.addListItem("DPTran1", "Previous Quarter", "");
                        waMsg.addListItem("DPTran2", "Current Quarter", "");
                        // The labels come from getCurrentYear and from getPreviousYear with 1 and
                        // 2. The ids DPTran3 to DPTran5 stay fixed whatever the labels read, so
                        // the report sender must map ids to years the same way.
                        waMsg.addListItem("DPTran3", "For Year " + getCurrentYear(), "");
                        waMsg.addListItem("DPTran4", "For Year " + getPreviousYear(1), "");
                        waMsg.addListItem("DPTran5", "For Year " + getPreviousYear(2), "");
                        waMsg.addListItem("Menu", "Go to Main Menu", "");
                        return waMsg.SendMessage();

                    }

                }
                else if (WhatsappMessage.matchFirstChars(messageValue, "DP Ledger", 6))
                {
                    if (Regex.Match(messageValue, @"DPLedg\d").Success)
                    {
                        respStr = sendDPLedgerReport(from, messageValue, name, ssId, dpid, clientid);
                        returnResponse = "DP Ledger";

                    }
                    else
                    {
                        WhatsappMessage waMsg = new WhatsappMessage();
                        waMsg.to = from;
                        waMsg.type = "list";
                        waMsg.listButtonText = "Select the period";
                        waMsg.footer = "Please click the button below to Select the period";
                        waMsg.text.body = "Select the period for which you want DP Ledger :";
                        if (DPaccountsCount > 1)
                            waMsg.addListItem("selectDP", "Select Another DP", "");
                        waMsg.addListItem("DPLedg1", "Previous Quarter", "");
                        waMsg.addListItem("DPLedg2", "Current Quarter", "");
                        waMsg.addListItem("DPLedg3", "For Year " + getCurrentYear(), "");
                        waMsg.addListItem("DPLedg4", "For Year " + getPreviousYear(1), "");
                        waMsg.addListItem("DPLedg5", "For Year " + getPreviousYear(2), "");
                        waMsg.addListItem("Menu", "Go to Main Menu", "");
                        return waMsg.SendMessage();

                    }

                }
                else if (WhatsappMessage.matchFirstChars(SelectedDepValue, "DP Billing", 6))
                {
                    if (Regex.Match(SelectedDepValue, @"DPBill\d").Success)
                    {
                        respStr = sendDPBilling(from, messageValue, name, ssId, dpid, clientid, TodayRangeItemId);
                        // As with holdings, only the exact custom-date item DPBill3 leaves
                        // returnResponse empty.
                        if (!Regex.Match(messageValue, @"^DPBill3$").Success)
                            returnResponse = "DP Billing";
                    }
                    else
                    {
                        WhatsappMessage waMsg = new WhatsappMessage();
                        waMsg.to = from;
                        waMsg.type = "list";
                        waMsg.listButtonText = "Select the period";
                        waMsg.footer = "Please click the button below to Select the date";
                        waMsg.text.body = "Select the period for which you want DP Billing Report:";
                        waMsg.addListItem("DPBill1", "For Today", "");
                        waMsg.addListItem("DPBill2", "For Yesterday", "");
                        waMsg.addListItem("DPBill3", "Custom Date", "");
                        waMsg.addListItem("Menu", "Go to Main Menu", "");
                        return waMsg.SendMessage();
                    }
                }
                else if (WhatsappMessage.matchFirstChars(messageValue, "DP Client Master", 6))
                {
                    // Client Master has no period step and goes straight to the report, using the
                    // account chosen by the loop above.
                    respStr = sendDPClientMaster(from, messageValue, name, ssId, dpid, clientid);
                    returnResponse = "DP Client Master";

                }

            }
            else if (isMTFMenu(messageValue, TodayRangeItemId))
            {
                string SelectedMTFValue = "";
                // The MTF menu uses the same fallback: the stored custom-date item stands in when
                // the reply is a typed date.
                if (isMTFMenu(messageValue)) SelectedMTFValue = messageValue;
                else SelectedMTFValue = TodayRangeItemId;

                // trregChar is what getFirstChars returns for 9 characters of the selected value.
                // It is reused both as the list item id stem and in the digit pattern, so the list
                // built here and the later reply share one shape: stem plus digit.
                string trregChar = WhatsappMessage.getFirstChars(SelectedMTFValue, 9);
                if (WhatsappMessage.matchFirstChars(SelectedMTFValue, "MTF Trade Register", 9))
                {
                    if (Regex.Match(SelectedMTFValue, trregChar + @"\d").Success)
                    {
                        respStr = sendMTFTradeRegisterReport(from, messageValue, name, ssId, TodayRangeItemId);
                        // In this list, item 8 is the custom date range, so a reply of exactly
                        // stem plus 8 leaves returnResponse empty. A typed date resolved through
                        // TodayRangeItemId still sets the label, because messageValue is then the
                        // date.
                        if (!Regex.Match(messageValue, @"^"+ trregChar + @"8$").Success)
                            returnResponse = "MTF Trade Register";

                    }
                    else
                    {
                        WhatsappMessage waMsg = new WhatsappMessage();
                        waMsg.to = from;
                        waMsg.type = "list";
                        waMsg.listButtonText = "Select the period";
                        waMsg.footer = "Please click the button below to Select the period";
                        waMsg.text.body = "Select the period for which you want MTF Trade Register:";
                        waMsg.addListItem(trregChar + "1", "For Today", "");
                        waMsg.addListItem(trregChar + "2", "For Yesterday", "");
                        waMsg.addListItem(trregChar + "3", "Current Month", "");
                        waMsg.addListItem(trregChar + "4", "For Last month", "");
                        waMsg.addListItem(trregChar + "5", "For Year " + getCurrentYear(), "");
                        waMsg.addListItem(trregChar + "6", "For Year " + getPreviousYear(1), "");
                        waMsg.addListItem(trregChar + "7", "For Year " + getPreviousYear(2), "");
                        waMsg.addListItem(trregChar + "8", "Custom Date Range", "");
                        waMsg.addListItem("Menu", "Go to Main Menu", "");
                        return waMsg.SendMessage();

                    }
                }
                else if (WhatsappMessage.matchFirstChars(SelectedMTFValue, "MTF Trade Confirmation", 9))
                {
                    if (Regex.Match(SelectedMTFValue, trregChar + @"\d").Success)
                    {
                        respStr = sendMTFTradeConfirmationReport(from, messageValue, name, ssId, TodayRangeItemId);
                        // Here the custom-date item is number 3. It is handled the same way: the
                        // exact stem plus 3 leaves returnResponse empty.
                        if (!Regex.Match(messageValue, @"^"+ trregChar + @"3$").Success)
                            returnResponse = "MTF Trade Confirmation";

                    }
                    else
                    {
                        WhatsappMessage waMsg = new WhatsappMessage();
                        waMsg.to = from;
                        waMsg.type = "list";
                        waMsg.listButtonText = "Select the period";
                        waMsg.footer = "Please click the button below to Select the period";
                        waMsg.text.body = "Select the period for which you want MTF Trade Confirmation:";
                        waMsg.addListItem(trregChar + "1", "For Today", "");
                        waMsg.addListItem(trregChar + "2", "For Yesterday", "");
                        waMsg.addListItem(trregChar + "3", "Custom Date", "");
                        waMsg.addListItem("Menu", "Go to Main Menu", "");
                        return waMsg.SendMessage();
                    }
                }
                else if (WhatsappMessage.matchFirstChars(SelectedMTFValue, "MTF Ledger", 9))
                {
                    if (Regex.Match(SelectedMTFValue, trregChar + @"\d").Success)
                    {
                        // The ledger list has no custom-date item, so every numbered pick records
                        // MTF Ledger.
                        respStr = sendMTFLedgerReport(from, messageValue, name, ssId);
                        returnResponse = "MTF Ledger";
                    }
                    else
                    {
                        WhatsappMessage waMsg = new WhatsappMessage();
                        waMsg.to = from;
                        waMsg.type = "list";
                        waMsg.listButtonText = "Select the period";
                        waMsg.footer = "Please click the button below to Select the period";
                        waMsg.text.body = "Select the period for which you want MTF Ledger:";
                        waMsg.addListItem(trregChar + "1", "Previous Quarter", "");
                        waMsg.addListItem(trregChar + "2", "Current Quarter", "");
                        waMsg.addListItem(trregChar + "3", "For Year " + getCurrentYear(), "");
                        waMsg.addListItem(trregChar + "4", "For Year " + getPreviousYear(1), "");
                        waMsg.addListItem(trregChar + "5", "For Year " + getPreviousYear(2), "");
                        waMsg.addListItem("Menu", "Go to Main Menu", "");
                        return waMsg.SendMessage();
                    }
                }
                else if (WhatsappMessage.matchFirstChars(SelectedMTFValue, "MTF Collateral/Funded", 9))
                {
                    // Collateral/Funded has no period list and reports as of today. It leaves
                    // returnResponse empty.
                    respStr = sendMTFCollateralFundedReportAsOnToday(from, name, ssId);

                }
                else
                {
                    // A value accepted by isMTFMenu that matches none of the MTF titles is echoed
                    // back to the user with their name.
                    respStr = sendTextMsg(from, "Dear " + name + ", the message you entered is: " + messageValue);
                }

            }
            else if (isPMSMenu(messageValue, TodayRangeItemId))
            {
                string SelectedPMSValue = "";
                if (isPMSMenu(messageValue)) SelectedPMSValue = messageValue;
                else SelectedPMSValue = TodayRangeItemId;

                // The PMS branches reuse the 9-character stem pattern for list ids and replies.
                // Portfolio Summary and Portfolio Bill override it further down.
                string pmschar = WhatsappMessage.getFirstChars(SelectedPMSValue, 9);
                if (WhatsappMessage.matchFirstChars(SelectedPMSValue, "PMS Holding Statement", 9))
                {
                    if (Regex.Match(SelectedPMSValue, pmschar + @"\d").Success)
                    {
                        respStr = sendPMSHoldingStatement(from, messageValue, name, ssId, TodayRangeItemId);
                        if (!Regex.Match(messageValue, @"^" + pmschar + "3$").Success)
                            returnResponse = "PMS Holding Statement";
                    }
                    else
                    {
                        WhatsappMessage waMsg = new WhatsappMessage();
                        waMsg.to = from;
                        waMsg.type = "list";
                        waMsg.listButtonText = "Select the period";
                        waMsg.footer = "Please click the button below to Select the period";
                        waMsg.text.body = "Select the period for which you want PMS Holding Statement:";
                        waMsg.addListItem(pmschar + "1", "For Today", "");
                        waMsg.addListItem(pmschar + "2", "For Yesterday", "");
                        waMsg.addListItem(pmschar + "3", "Custom Date", "");
                        waMsg.addListItem("Menu", "Go to Main Menu", "");
                        return waMsg.SendMessage();
                    }
                }
                else if (WhatsappMessage.matchFirstChars(SelectedPMSValue, "PMS Trans Statement", 9))
                {
                    if (Regex.Match(SelectedPMSValue, pmschar + @"\d").Success)
                    {
                        respStr = sendPMSTransStatement(from, messageValue, name, ssId);
                        returnResponse = "PMS Trans Statement";
                    }
                    else
                    {
                        WhatsappMessage waMsg = new WhatsappMessage();
                        waMsg.to = from;
                        waMsg.type = "list";
                        waMsg.listButtonText = "Select the period";
                        waMsg.footer = "Please click the button below to Select the period";
                        waMsg.text.body = "Select the period for which you want PMS Transaction Statement:";
                        waMsg.addListItem(pmschar + "1", "Previous Quarter", "");
                        waMsg.addListItem(pmschar + "2", "Current Quarter", "");
                        waMsg.addListItem(pmschar + "3", "For Year " + getCurrentYear(), "");
                        waMsg.addListItem(pmschar + "4", "For Year " + getPreviousYear(1), "");
                        waMsg.addListItem(pmschar + "5", "For Year " + getPreviousYear(2), "");
                        waMsg.addListItem("Menu", "Go to Main Menu", "");
                        return waMsg.SendMessage();
                    }
                }
                //Portfolio Summary
                else if (WhatsappMessage.matchFirstChars(SelectedPMSValue, "PMS Portfolio Summary", 13))
                {
                    // Both the title match and the stem use 13 characters here instead of 9. The
                    // list ids and the reply pattern therefore share the longer stem.
                    pmschar = WhatsappMessage.getFirstChars(SelectedPMSValue, 13);
                    if (Regex.Match(SelectedPMSValue, pmschar + @"\d").Success)
                    {
                        respStr = sendPMSPortfolioSummary(from, messageValue, name, ssId, TodayRangeItemId);
                        // For Portfolio Summary the custom-date item is number 2, so the exact
                        // stem plus 2 leaves returnResponse empty.
                        if (!Regex.Match(messageValue, @"^" + pmschar + "2$").Success)
                            returnResponse = "PMS Portfolio Summary";
                    }
                    else
                    {
                        WhatsappMessage waMsg = new WhatsappMessage();
                        waMsg.to = from;
                        waMsg.type = "list";
                        waMsg.listButtonText = "Select the period";
                        waMsg.footer = "Please click the button below to Select the period";
                        waMsg.text.body = "Select the period for which you want PMS Portfolio Summary:";
                        waMsg.addListItem(pmschar + "1", "For Today", "");
                        waMsg.addListItem(pmschar + "2", "Custom Date", "");
                        waMsg.addListItem("Menu", "Go to Main Menu", "");
                        return waMsg.SendMessage();
                    }
                }
                //Portfolio Bill
                else if (WhatsappMessage.matchFirstChars(SelectedPMSValue, "PMS Portfolio Bill", 13))
                {
                    pmschar = WhatsappMessage.getFirstChars(SelectedPMSValue, 13);
                    if (Regex.Match(SelectedPMSValue, pmschar + @"\d").Success)
                    {
                        respStr = sendPMSPortfolioBill(from, messageValue, name, ssId);
                        returnResponse = "PMS Portfolio Bill";
                    }
                    else
                    {
                        WhatsappMessage waMsg = new WhatsappMessage();
                        waMsg.to = from;
                        waMsg.type = "list";
                        waMsg.listButtonText = "Select the period";
                        waMsg.footer = "Please click the button below to Select the period";
                        waMsg.text.body = "Select the period for which you want PMS Portfolio Bill:";
                        waMsg.addListItem(pmschar + "1", "Previous Quarter", "");
                        waMsg.addListItem(pmschar + "2", "Current Quarter", "");
                        waMsg.addListItem(pmschar + "3", "For Year " + getCurrentYear(), "");
                        waMsg.addListItem(pmschar + "4", "For Year " + getPreviousYear(1), "");
                        waMsg.addListItem(pmschar + "5", "For Year " + getPreviousYear(2), "");
                        waMsg.addListItem("Menu", "Go to Main Menu", "");
                        return waMsg.SendMessage();
                    }
                }
                else if (WhatsappMessage.matchFirstChars(SelectedPMSValue, "PMS Ledgers", 9))
                {
                    if (Regex.Match(SelectedPMSValue, pmschar + @"\d").Success)
                    {
                        respStr = sendPMSLedgers(from, messageValue, name, ssId);
                        returnResponse = "PMS Ledgers";
                    }
                    else
                    {
                        WhatsappMessage waMsg = new WhatsappMessage();
                        waMsg.to = from;
                        waMsg.type = "list";
                        waMsg.listButtonText = "Select the period";
                        waMsg.footer = "Please click the button below to Select the period";
                        waMsg.text.body = "Select the period for which you want PMS Ledgers:";
                        waMsg.addListItem(pmschar + "1", "Previous Quarter", "");
                        waMsg.addListItem(pmschar + "2", "Current Quarter", "");
                        waMsg.addListItem(pmschar + "3", "For Year " + getCurrentYear(), "");
                        waMsg.addListItem(pmschar + "4", "For Year " + getPreviousYear(1), "");
                        waMsg.addListItem(pmschar + "5", "For Year " + getPreviousYear(2), "");
                        waMsg.addListItem("Menu", "Go to Main Menu", "");
                        return waMsg.SendMessage();
                    }

                }
                else if (WhatsappMessage.matchFirstChars(messageValue, "PMS SEBI Client Report", 9))
                {
                    // SEBI Client Report tests messageValue, not SelectedPMSValue, and has no
                    // period step.
                    respStr = sendPMSSEBIClientReport(from, name, ssId);
                    returnResponse = "PMS SEBI Client Report";
                }

                else if (WhatsappMessage.matchFirstChars(SelectedPMSValue, "PMS Final Accounts", 9))
                {
                    if (Regex.Match(SelectedPMSValue, pmschar + @"\d").Success)
                    {
                        respStr = sendPMSFinalAccounts(from, messageValue, name, ssId);
                        returnResponse = "PMS Final Accounts";
                    }
                    else
                    {
                        WhatsappMessage waMsg = new WhatsappMessage();
                        waMsg.to = from;
                        waMsg.type = "list";
                        waMsg.listButtonText = "Select the period";
                        waMsg.footer = "Please click the button below to Select the period";
                        waMsg.text.body = "Select the period for which you want PMS Final Accounts:";
                        waMsg.addListItem(pmschar + "1", "Previous Quarter", "");
                        waMsg.addListItem(pmschar + "2", "Current Quarter", "");
                        waMsg.addListItem(pmschar + "3", "For Year " + getCurrentYear(), "");
                        waMsg.addListItem(pmschar + "4", "For Year " + getPreviousYear(1), "");
                        waMsg.addListItem(pmschar + "5", "For Year " + getPreviousYear(2), "");
                        waMsg.addListItem("Menu", "Go to Main Menu", "");
                        return waMsg.SendMessage();
                    }
                }
                else
                {
                    // A PMS value matching no title is recorded with its own text as the label.
                    respStr = sendUnabletoIdentifyMsg(from);
                    returnResponse = messageValue;
                }


            }
            else if (isOthersMenu(messageValue))
            {
                if ("ReKYC" == messageValue)
                {
                    // getQSdata receives ssId and the current local time in yyyy-MM-dd HH:mm:ss,
                    // joined by ####. Its result becomes the qsdata query parameter. baseUrl is
                    // joined directly, so it needs a trailing slash for the link to reach
                    // ReKYC/Login.aspx.
                    string qsdata = eKYC.eKYCfunctions.getQSdata(ssId + "####" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), true);
                    WhatsappMessage waMsg = new WhatsappMessage();
                    waMsg.to = from;
                    waMsg.type = "cta_url";
                    waMsg.ctaButtonText = "Proceed to ReKYC";
                    waMsg.ctaButtonUrl = baseUrl + "ReKYC/Login.aspx?qsdata=" + qsdata;
                    waMsg.text.body = "Please click the button below to proceed with Re-KYC for account modification. Happy investing!";
                    waMsg.footer = "Please click the button below to account modification";
                    respStr = waMsg.SendMessage();
                    returnResponse = "ReKYC";
                }
                else if (WhatsappMessage.matchFirstChars(messageValue, "Account Details", 9))
                {
                    // A pick of either account kind from the list built below (AccountDeTra or
                    // AccountDeDP plus an id) gets the under-construction reply. Only other
                    // Account Details values build the list.
                    if (messageValue.Contains("AccountDeTra") || messageValue.Contains("AccountDeDP"))
                    {
                        respStr = sendUnderConstructionMsg(from);
                        returnResponse = messageValue;
                    }
                    else
                    {
                        WhatsappMessage waMsg = new WhatsappMessage();
                        waMsg.to = from;
                        waMsg.type = "list";
                        waMsg.listButtonText = "Select an Account";
                        waMsg.footer = "Please click the button below to Select an Account";
                        waMsg.text.body = "Select an account for which you want the account details:";

                        // The trading account comes first, then one item per linked depository
                        // account with id AccountDeDP followed by dpid and clientid. A blank
                        // account response ends with server-unavailable before anything is sent.
                        waMsg.addListItem("AccountDeTra", "Trading Account - " + ssId, "");

                        var accountsData = getDPAccountsWithusList(ssId);
                        if (IsJsonBlank(accountsData))
                            return sendServerUnavailableMsg(from);

                        string subcd = "", dpcode = "", clientid = "", dpid = "", poa_recvd = "", co = "";
                        foreach (var acInfo in accountsData.data)
                        {
                            subcd = CommonFunctions.JsonToString(acInfo.subcd);
                            dpid = CommonFunctions.JsonToString(acInfo.dpid);
                            clientid = CommonFunctions.JsonToString(acInfo.clientid);
                            dpcode = CommonFunctions.JsonToString(acInfo.dpcode);
                            poa_recvd = CommonFunctions.JsonToString(acInfo.poa_recvd);
                            co = CommonFunctions.JsonToString(acInfo.co);
                            waMsg.addListItem("AccountDeDP" + dpid + clientid, "DP - " + dpid + clientid, "");
                        }


                        waMsg.addListItem("Menu", "Go to Main Menu", "");

                        return waMsg.SendMessage();
                    }

                }
                else
                {
                    respStr = sendUnderConstructionMsg(from);
                    returnResponse = messageValue;
                }

            }
            //trade register
            else if (matchSelectedMenu("Trade Register", messageValue, TodayRangeItemId, ResMsgRef))
            {
                // The numbered item can come from the reply or from TodayRangeItemId. So if the
                // stored custom item is TradeReg5, a typed date also reaches the report, and
                // ReportSegment from the Segment row is passed along.
                if (Regex.Match(messageValue, @"TradeReg\d").Success || Regex.Match(TodayRangeItemId, @"TradeReg\d").Success)
                {
                    respStr = sendTradeRegisterFile(from, messageValue, name, ssIdType, ssId, TodayRangeItemId, ReportSegment);
                    // Only the exact custom-date item TradeReg5 leaves returnResponse empty.
                    if (messageValue != "TradeReg5")
                        returnResponse = "Trade Register";

                }
                else if(matchResponseMenu(ResMsgRef, "Trade Register"))
                {
                    // Without a numbered item, the stored reference decides. If it refers to Trade
                    // Register, the period menu for the segment is sent; otherwise the segments
                    // available for ssId are listed.
                    respStr = sendTradeRegisterMenu(from, ssId, ReportSegment);
                }
                else 
                {
                    respStr = sendAvailableSegmentsMsg(ssId, from);
                }

            }
            //net positions
            else if (matchSelectedMenu("Net Positions", messageValue, TodayRangeItemId, ResMsgRef))
            {
                if (Regex.Match(messageValue, @"NetPosition\d").Success || Regex.Match(TodayRangeItemId, @"NetPosition\d").Success)
                {
                    respStr = sendNetPositionFile(from, messageValue, name, ssIdType, ssId, TodayRangeItemId, ReportSegment);
                    // NetPosition3 is the value that leaves the label empty, mirroring the other
                    // custom-date items.
                    if (messageValue != "NetPosition3")
                        returnResponse = "Net Positions";

                }
                else if (matchResponseMenu(ResMsgRef, "Net Positions"))
                {
                    respStr = sendNetPositionMenu(from);
                }
                else
                {
                    respStr = sendAvailableSegmentsMsg(ssId, from);
                }

            }
            //Contract Note
            else if (matchResponseMenu(messageValue, "Contract Note") || matchResponseMenu(messageValue, "CNote") || matchResponseMenu(TodayRangeItemId, "CNote"))
            {
                // Contract Note is entered by its title or the CNote stem, in either the reply or
                // TodayRangeItemId. Only CNote followed by a digit produces the file; anything
                // else gets the contract note menu.
                if (Regex.Match(messageValue, @"CNote\d").Success || Regex.Match(TodayRangeItemId, @"CNote\d").Success)
                {
                    respStr = sendContractNoteFile(from, messageValue, name, ssIdType, ssId, TodayRangeItemId);
                    if (messageValue != "CNote2")
                        returnResponse = "Contract Note";

                }
                else
                {
                    respStr = sendContractNoteMenu(from, ssId);
                }

            }
            //Margin Statment
            else if (matchResponseMenu(messageValue, "Margin Statement") || matchResponseMenu(messageValue, "MStmn") || matchResponseMenu(TodayRangeItemId, "MStmn"))
            {
                if (Regex.Match(messageValue, @"MStmn\d").Success || Regex.Match(TodayRangeItemId, @"MStmn\d").Success)
                {
                    respStr = sendMarginStatementReport(from, messageValue, name, ssIdType, ssId, TodayRangeItemId);
                    // Margin Statement follows the same scheme, with MStmn2 as the value that
                    // leaves the label empty.
                    if (messageValue != "MStmn2")
                        returnResponse = "Margin Statement";

                }
                else
                {
                    respStr = sendMarginStatementMenu(from, ssId);
                }

            }
            //Ledger
            else if (matchResponseMenu(messageValue, "Ledger") || matchResponseMenu(TodayRangeItemId, "Ledger"))
            {
                // The \d in the pattern means the bare value LedgerStatement does not match here
                // and falls to the list branch below. LedgerStatement6, the custom date range,
                // leaves returnResponse empty.
                if (Regex.Match(messageValue, @"LedgerStatement\d").Success || Regex.Match(TodayRangeItemId, @"LedgerStatement\d").Success)
                {
                    respStr = sendLedgerStatementFile(from, messageValue, name, ssIdType, ssId, TodayRangeItemId);
                    if (messageValue != "LedgerStatement6")
                        returnResponse = "Ledger Statement";
                }
                else if (messageValue == "LedgerStatement")
                {
                    WhatsappMessage waMsg = new WhatsappMessage();
                    waMsg.to = from;
                    waMsg.type = "list";
                    waMsg.listButtonText = "Select the period";
                    waMsg.footer = "Please click the button below to Select the period";
                    waMsg.text.body = "Select Ledger Statement Period:";
                    waMsg.addListItem("LedgerStatement1", "For Current Month", "");
                    waMsg.addListItem("LedgerStatement2", "For Last month", "");
                    waMsg.addListItem("LedgerStatement3", "For Year " + getCurrentYear(), "");
                    waMsg.addListItem("LedgerStatement4", "For Year " + getPreviousYear(1), "");
                    waMsg.addListItem("LedgerStatement5", "For Year " + getPreviousYear(2), "");
                    waMsg.addListItem("LedgerStatement6", "Custom Date Range", "");
                    waMsg.addListItem("Menu", "Go to Main Menu", "");
                    respStr = waMsg.SendMessage();
                }
                else if (messageValue == "LedgerBalance")
                {
                    // The ucc is trimmed before the call, and geJsonContent parses the raw balance
                    // result. A blank result, or a success value other than 1, gives the
                    // server-unavailable reply without a status update.
                    ShareProReportAPI shareProReport = new ShareProReportAPI();
                    shareProReport.ucc = ssId.Trim();
                    var spData = geJsonContent(shareProReport.GetLedgerBalance());
                    if (IsJsonBlank(spData))
                        return sendServerUnavailableMsg(from);
                    else if (IsJsonBlank(spData) != true)
                    {

                        if (CommonFunctions.JsonToString(spData.success) == "1")
                        {

                            string ledgerNormalBalance = Convert.ToString(CommonFunctions.JsonToString(spData.balancexmtf));
                            string ledgerClearBalance = Convert.ToString(CommonFunctions.JsonToString(spData.clearbalancexmtf));
                            string mtfBalance = Convert.ToString(CommonFunctions.JsonToString(spData.mtfbalance));
                            string mtfClearBalance = Convert.ToString(CommonFunctions.JsonToString(spData.mtfclearbalance));
                            string totalBalance = Convert.ToString(CommonFunctions.JsonToString(spData.totalbalance));
                            string totalClearBalance = Convert.ToString(CommonFunctions.JsonToString(spData.totalclearbalance));

                            // Each balance string is converted with Convert.ToDecimal, which
                            // throws on text that is not a number in the current culture.
                            // decimalAmountToDebitCreditDescription then turns the number into its
                            // display text.
                            string ledgerNormalBalanceStr = CommonFunctions.decimalAmountToDebitCreditDescription(Convert.ToDecimal(ledgerNormalBalance),true,true,true,false);
                            string ledgerClearBalanceStr = CommonFunctions.decimalAmountToDebitCreditDescription(Convert.ToDecimal(ledgerClearBalance), true, true, true, false);

                            bool isMTFMargin = false;
                            // The test compares strings, so the MTF lines are added unless both
                            // values are exactly the text 0.
                            if (mtfBalance != "0" || mtfClearBalance != "0")
                                isMTFMargin = true;
                            //if it is not MTF then send the normal mtf view otherwise add extra data in message
                            string mtfBalanceStr = "", mtfClearBalanceStr = "";
                            if (isMTFMargin)
                            {
                                mtfBalanceStr = CommonFunctions.decimalAmountToDebitCreditDescription(Convert.ToDecimal(mtfBalance), true, true, true, false);
                                mtfClearBalanceStr = CommonFunctions.decimalAmountToDebitCreditDescription(Convert.ToDecimal(mtfClearBalance), true, true, true, false);
                            }

                            // The \\n in these literals puts a backslash and the letter n into the
                            // string, not a newline character. The body is sent in that form.
                            string mtfView = (!isMTFMargin ? "" : "\\n\\nMTF Balance : \\n" + mtfBalanceStr + "\\nMTF Clear Balance  : \\n" + mtfClearBalanceStr);

                            string detailsBalanceMsg = "Normal Balance : \\n" + ledgerNormalBalanceStr +
                                            "\\nClear Balance  : \\n" + ledgerClearBalanceStr + mtfView;
                            WhatsappMessage waMsg = new WhatsappMessage();
                            waMsg.to = from;
                            waMsg.type = "button";
                            waMsg.header = "Here is the summary of your Ledger balances with us:";
                            waMsg.text.body = detailsBalanceMsg;
                            // The LedgerStatement button id equals the value handled by the list
                            // branch above, so tapping it opens the statement period list.
                            waMsg.addButton("reply", "LedgerStatement", "Ledger Statement");
                            waMsg.addButton("reply", "MainMenu", "More Reports");
                            return waMsg.SendMessage();
                        }
                        else
                            return sendServerUnavailableMsg(from);
                    }
                    else
                        return sendServerUnavailableMsg(from);
                }
                else
                {
                    respStr = sendLedgerMenu(from);
                }
            }
            else if (matchSelectedMenu("Last 5 Rec & Payments", messageValue, TodayRangeItemId, ResMsgRef))
            {
                ShareProReportAPI shareProReport = new ShareProReportAPI();
                shareProReport.ucc = ssId.Trim();
                var spData = geJsonContent(shareProReport.GetLastnPaymentsReceipts());
                if (IsJsonBlank(spData))
                    return sendServerUnavailableMsg(from);
                else if (IsJsonBlank(spData) != true)
                {
                    // The report needs success equal to 1 and a non-null data array; anything else
                    // gives the server-unavailable reply.
                    if (CommonFunctions.JsonToString(spData.success) == "1" && spData.data != null)
                    {
                        string waPSummaryMsgBody = "";
                        foreach (var dir in spData.data)
                        {
                            string paymentOrReceipt = Convert.ToString(CommonFunctions.JsonToString(dir.p_r));
                            string date = Convert.ToString(CommonFunctions.JsonToString(dir.vrdt));
                            string paymentAmount = Convert.ToString(CommonFunctions.JsonToString(dir.payment));
                            string receiptAmount = Convert.ToString(CommonFunctions.JsonToString(dir.receipt));
                            string bankCode = Convert.ToString(CommonFunctions.JsonToString(dir.bankcd));
                            string cheqNo = Convert.ToString(CommonFunctions.JsonToString(dir.cheqno));
                            string accountNo = Convert.ToString(CommonFunctions.JsonToString(dir.acno));
                            string bankRef = Convert.ToString(CommonFunctions.JsonToString(dir.bankref));
                            string clientBank = Convert.ToString(CommonFunctions.JsonToString(dir.clientbank));
                            string brokerBank = Convert.ToString(CommonFunctions.JsonToString(dir.brokerbank));
                            // The reference shown is bankRef. When bankRef is empty and a cheque
                            // number exists, it is Cheqno plus that number instead; with both
                            // empty it stays empty.
                            string chequeno = bankRef;
                            if (string.IsNullOrEmpty(bankRef) && !string.IsNullOrEmpty(cheqNo))
                            {
                                chequeno = "Cheqno " + cheqNo;
                            }

                            // A p_r of P reads the payment amount. Any other value, including
                            // empty, is treated as a receipt and reads the receipt amount.
                            string paymentStr = "Receipt";
                            string amount = receiptAmount;
                            if (paymentOrReceipt == "P")
                            {
                                paymentStr = "Payment";
                                amount = paymentAmount;
                            }
                            amount = CommonFunctions.formattedAmount(Convert.ToDecimal(amount));

                            // The date string is parsed with Convert.ToDateTime under the current
                            // culture and rewritten as dd-MM-yyyy. Each record ends with two \\n
                            // sequences.
                            var dateB = Convert.ToDateTime(date);
                            waPSummaryMsgBody = waPSummaryMsgBody + "_*Date:* " + dateB.ToString("dd-MM-yyyy") +
                                                             "_\\n*Type:* " + paymentStr +
                                                             "\\n* Amount: Rs " + amount +
                                                             "\\n* Bank: " + clientBank +
                                                             " \\n* Account: " + accountNo +
                                                             "\\n* Ref: " + chequeno + "\\n\\n";
                        }
                        WhatsappMessage waMsg = new WhatsappMessage();
                        waMsg.to = from;
                        // An empty data array leaves the body empty, and a plain no-data text is
                        // sent instead of the button message.
                        if (!string.IsNullOrEmpty(waPSummaryMsgBody))
                        {
                            waMsg.type = "button";
                            waMsg.header = "Here are last five payments made or received by you from us:";
                            waMsg.text.body = waPSummaryMsgBody;
                            waMsg.addButton("reply", "MainMenu", "More Reports");
                            return waMsg.SendMessage();
                        }
                        else
                        {
                            waMsg.type = "text";
                            waMsg.text.body = "No data was found for the report";
                            return waMsg.SendMessage();
                        }
                    }
                    else
                        return sendServerUnavailableMsg(from);
                }
                else
                    return sendServerUnavailableMsg(from);
            }
            //Capital Gain/Loss
            else if (WhatsappMessage.matchFirstChars("Capital Gain/Loss", messageValue, 9))
            {
                // CapitalGa1 to CapitalGa3 produce the report for the equities segment. Any other
                // value reaching this branch gets the year list.
                if (Regex.Match(messageValue, @"CapitalGa\d").Success)
                {
                    respStr = sendCapitalGainLossReport(from, messageValue, name, ssId,"equities");
                    returnResponse = "Capital Gain/Loss";

                }
                else
                {
                    WhatsappMessage waMsg = new WhatsappMessage();
                    waMsg.to = from;
                    waMsg.type = "list";
                    waMsg.listButtonText = "Select the period";
                    waMsg.footer = "Please click the button below to Select the period";
                    waMsg.text.body = "Select the period for which you want Capital Gain/Loss:";
                    waMsg.addListItem("CapitalGa1", "For Year " + getCurrentYear(), "");
                    waMsg.addListItem("CapitalGa2", "For Year " + getPreviousYear(1), "");
                    waMsg.addListItem("CapitalGa3", "For Year " + getPreviousYear(2), "");
                    waMsg.addListItem("Menu", "Go to Main Menu", "");
                    return waMsg.SendMessage();
                }

            }
            //Portfolio
            else if (matchSelectedMenu("Portfolio Report", messageValue, TodayRangeItemId, ResMsgRef))
            {
                // Only messageValue is tested for a numbered item. Otherwise the stored reference
                // chooses between the year list and the available-segments reply.
                if (Regex.Match(messageValue, @"Portfoli\d").Success)
                {
                    respStr = sendPortfolioReport(from, messageValue, name, ssId, ReportSegment);
                    returnResponse = "Portfolio Report";

                }
                else if (matchResponseMenu(ResMsgRef, "Portfolio Report"))
                {
                    WhatsappMessage waMsg = new WhatsappMessage();
                    waMsg.to = from;
                    waMsg.type = "list";
                    waMsg.listButtonText = "Select the period";
                    waMsg.footer = "Please click the button below to Select the period";
                    waMsg.text.body = "Select the period for which you want Portfolio Report:";
                    waMsg.addListItem("Portfoli1", "For Year " + getCurrentYear(), "");
                    waMsg.addListItem("Portfoli2", "For Year " + getPreviousYear(1), "");
                    waMsg.addListItem("Portfoli3", "For Year " + getPreviousYear(2), "");
                    waMsg.addListItem("Menu", "Go to Main Menu", "");
                    return waMsg.SendMessage();
                }
                else
                {
                    respStr = sendAvailableSegmentsMsg(ssId, from);
                }

            }
            //Summary Statment
            else if (WhatsappMessage.matchFirstChars(messageValue, "Summary Statement", 9))
            {
                // Summary Statement has no period step and always records its label.
                respStr = sendSummaryStatement(from, name, ssIdType, ssId);
                returnResponse = "Summary Statement";

            }
            else
            {
                // A value that no branch claims is recorded under its own text after the
                // unable-to-identify reply.
                respStr = sendUnabletoIdentifyMsg(from);
                returnResponse = messageValue;
            }

            // Only branches that fall through reach this point. Those that return early send their
            // message without recording a status.
            UpdateWhatsappMessagesStatusSend(wa_msgId, respStr, returnResponse);
            return respStr;
        }
    }
}
