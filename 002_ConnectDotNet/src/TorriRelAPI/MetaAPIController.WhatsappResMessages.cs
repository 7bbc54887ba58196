/*
 * The members of MetaAPIController that its dispatcher and chatbot call: the proxy for simple
 * messages, the WhatsappResMessages log of inbound messages (which carries the chosen UCC, the
 * menu step and the reply's status through the day), the menu matching and the period labels.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web.Http;
using garvaNor;

namespace Connect_DotNet.TorriRelAPI
{
    public partial class MetaAPIController : ApiController
    {
        /// <summary>
        /// Sends a message given as simple JSON {to, type, text, link, caption, filename, template, parameters[]}.
        /// </summary>
        private HttpResponseMessage whatsappProxyConnect(string userHostAddress, dynamic jContent)
        {
            if (IsJsonBlank(jContent))
            {
                return Request.CreateResponse(HttpStatusCode.Unauthorized, "Data is not provided or is structured incorrectly!");
            }
            WhatsappMessage msg = new WhatsappMessage();
            msg.to = CommonFunctions.JsonToString(jContent.to);
            msg.type = CommonFunctions.JsonToString(jContent.type);
            msg.template = CommonFunctions.JsonToString(jContent.template);
            msg.text.body = CommonFunctions.JsonToString(jContent.text);
            msg.media.link = CommonFunctions.JsonToString(jContent.link);
            msg.media.caption = CommonFunctions.JsonToString(jContent.caption);
            msg.media.filename = CommonFunctions.JsonToString(jContent.filename);
            // Each parameter is appended in order through addBodyText; a request without
            // parameters adds none.
            if (jContent.parameters != null)
                foreach (var parameter in jContent.parameters) msg.addBodyText(CommonFunctions.JsonToString(parameter));

            string response = msg.SendMessage();
            CommonFunctions.SaveApiCallsLog(apiWhatsapp, "OUT", Request.RequestUri.AbsoluteUri, msg.url, userHostAddress,
                Convert.ToString(jContent), msg.reqJsonString, response, response, msg.errorMsg, msg.to, "", "");
            // When sendingError is set, the body is errorMsg, but the status is still
            // resultStatus.
            return CreateResponse(msg.sendingError ? msg.errorMsg : response, msg.resultStatus);
        }

        /// <summary>
        /// Saves an inbound message with the client it is for: the account chosen by it (acClient…),
        /// else the one chosen earlier today, else the first found by mobile. Its reference is the
        /// last menu step of today. False when the message is there already or the database fails.
        /// </summary>
        private bool SaveWhatsappResMessages(string unixTimestamp, string waId, string fromName, string fromNo, string waMsgId, List<string> dataList, DataTable dtUCC)
        {
            try
            {
                // dataList holds the message type at [0], the item id at [1] and the title at [2];
                // a missing position, or a null id or title, becomes "".
                string msgType = dataList.Count > 0 ? dataList[0] : "";
                string itemId = dataList.Count > 1 ? dataList[1] ?? "" : "";
                string title = dataList.Count > 2 ? dataList[2] ?? "" : "";
                // The title is preferred for display. For example, itemId "TradeReg1" with title
                // "Trade Register" stores text "Trade Register"; a typed reply with no title
                // stores its itemId.
                string text = string.IsNullOrEmpty(title) ? itemId : title;
                // "segmNSE" gives "Segment" and "DP1" gives "Depository". "DPHoldings" gives "",
                // because ^DP\d needs a digit right after DP.
                string action = itemId.StartsWith("segm") ? "Segment" : Regex.IsMatch(itemId, @"^DP\d") ? "Depository" : "";

                DataTable dtTodays = getTodaysWhatsappResMessages(fromNo);
                // The query orders by id descending, so row 0 is the newest message of today, and
                // its ssId is the UCC used most recently.
                string ssIdToday = dtTodays.Rows.Count > 0 ? Convert.ToString(dtTodays.Rows[0]["ssId"]).Trim() : "";
                string reference = "";
                // reference becomes the newest action that is neither empty, Segment nor
                // Depository, that is, the last menu step reached today.
                foreach (DataRow dr in dtTodays.Rows)
                {
                    string rowAction = Convert.ToString(dr["action"]).Trim();
                    if (rowAction != "" && rowAction != "Segment" && rowAction != "Depository") { reference = rowAction; break; }
                }

                // Three fallbacks in order. First, an itemId such as "acClient34400" matches UCC
                // "34400". Then the UCC used earlier today. Then the first row. When dtUCC is
                // empty, uccRow is null: sscode and ssId are stored as "" and name falls back to
                // fromName.
                DataRow uccRow = dtUCC.Rows.Cast<DataRow>().FirstOrDefault(dr => itemId == "acClient" + Convert.ToString(dr["UCC"]).Trim())
                    ?? dtUCC.Rows.Cast<DataRow>().FirstOrDefault(dr => Convert.ToString(dr["UCC"]).Trim() == ssIdToday)
                    ?? dtUCC.Rows.Cast<DataRow>().FirstOrDefault();

                // The table name comes from GetDbTableName and all values are parameters; ssIdType
                // is always the literal 'UCC'.
                CommonFunctions.executeParameterized("insert into " + ssFunctions.GetDbTableName("WhatsappResMessages") +
                    " (unixtimestamp, wa_id, fromname, fromno, wa_msgId, msgtype, itemId, text, action, reference, sscode, ssIdType, ssId, name)" +
                    " values (@unixtimestamp, @wa_id, @fromname, @fromno, @wa_msgId, @msgtype, @itemId, @text, @action, @reference, @sscode, 'UCC', @ssId, @name)",
                    new Dictionary<string, object> { { "@unixtimestamp", unixTimestamp }, { "@wa_id", waId }, { "@fromname", fromName }, { "@fromno", fromNo },
                        { "@wa_msgId", waMsgId }, { "@msgtype", msgType }, { "@itemId", itemId }, { "@text", text }, { "@action", action }, { "@reference", reference },
                        { "@sscode", uccRow == null ? "" : Convert.ToString(uccRow["SUBCD"]).Trim() }, { "@ssId", uccRow == null ? "" : Convert.ToString(uccRow["UCC"]).Trim() },
                        { "@name", uccRow == null ? fromName : Convert.ToString(uccRow["ClientName"]).Trim() } });
                return true;
            }
            catch (Exception)
            {
                // Every exception, from the read of today's rows or from the insert, gives false
                // without detail, so the caller cannot tell the causes apart.
                return false;
            }
        }

        /// <summary>
        /// Today's inbound messages from the number, newest first.
        /// </summary>
        private DataTable getTodaysWhatsappResMessages(string fromNo)
        {
            // msgdate >= DateTime.Today covers messages since local midnight of the server.
            return ssConnApp.oApp.oDbEngine.getDtParameterizedQuery("select * from " + ssFunctions.GetDbTableName("WhatsappResMessages") +
                " where fromno = @fromno and msgdate >= @today order by id desc",
                new Dictionary<string, object> { { "@fromno", fromNo }, { "@today", DateTime.Today } });
        }

        /// <summary>
        /// Stores Graph's reply to an inbound message, the id of the message sent and the menu step it was.
        /// </summary>
        private void UpdateWhatsappMessagesStatusSend(string waMsgId, string sendResponse, string action)
        {
            string resMsgId = "";
            // resMsgId is set only when the reply is valid JSON with a messages array, and it
            // takes the id of its first element. Otherwise it stays "".
            if (CommonFunctions.IsValidJson(sendResponse))
            {
                dynamic json = Newtonsoft.Json.JsonConvert.DeserializeObject(sendResponse);
                if (json.messages != null) resMsgId = CommonFunctions.JsonToString(json.messages[0].id);
            }
            try
            {
                // The CASE keeps the stored action when the new one is empty or when the row
                // already says Segment or Depository, so those two labels are never overwritten.
                CommonFunctions.executeParameterized("update " + ssFunctions.GetDbTableName("WhatsappResMessages") +
                    " set response = @response, res_msgId = @res_msgId," +
                    " action = case when @action = '' or action in ('Segment', 'Depository') then action else @action end where wa_msgId = @wa_msgId",
                    new Dictionary<string, object> { { "@response", sendResponse ?? "" }, { "@res_msgId", resMsgId }, { "@action", action ?? "" }, { "@wa_msgId", waMsgId } });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A status event (sent, delivered, read, failed) for a reply that the bot sent; the number of rows it concerns.
        /// </summary>
        private int UpdateWhatsappResMessages(string resMsgId, string status, string errorCode, string errorMsg)
        {
            try
            {
                // Rows are matched on res_msgId, so a status event for a message this log never
                // stored updates 0 rows.
                return CommonFunctions.executeParameterized("update " + ssFunctions.GetDbTableName("WhatsappResMessages") +
                    " set status = @status, statusdate = getdate(), errorcode = @errorcode, errormsg = @errormsg where res_msgId = @res_msgId",
                    new Dictionary<string, object> { { "@status", status ?? "" }, { "@errorcode", errorCode }, { "@errormsg", errorMsg }, { "@res_msgId", resMsgId ?? "" } });
            }
            catch (Exception)
            {
                // A database failure also returns 0, the same as no match.
                return 0;
            }
        }

        private bool isUccSelected(DataTable dtTodays)
        {
            // The DataTable.Select filter is true when any of today's rows has an itemId starting
            // with acClient, that is, a UCC was chosen today.
            return dtTodays.Select("itemId LIKE 'acClient%'").Length > 0;
        }

        /// <summary>
        /// A second-level menu id or title, a segment, or a typed date: what sendResponseMenuMsg answers.
        /// </summary>
        private bool isKnownText(string selectedRow)
        {
            if (string.IsNullOrEmpty(selectedRow)) return false;
            // The regex anchors only the start, so any text that begins with two digits, slash,
            // two digits, slash, four digits counts as a typed date, whatever follows.
            if (Regex.IsMatch(selectedRow, @"^\d\d/\d\d/\d\d\d\d") || selectedRow.StartsWith("segm")) return true;
            string[] titles = { MenuConstWhatsApp.TradeRegister, MenuConstWhatsApp.NetPositions, MenuConstWhatsApp.ContractNote, "CNote",
                MenuConstWhatsApp.MarginStatement, "MStmn", MenuConstWhatsApp.SummaryStatement, MenuConstWhatsApp.Ledger,
                MenuConstWhatsApp.Last5RecPayments, MenuConstWhatsApp.PortfolioReport, MenuConstWhatsApp.CapitalGainLoss };
            // Checks run in order and stop at the first true one. The literal ids "CNote" and
            // "MStmn" sit in the list so that short ids match through matchResponseMenu's prefix
            // test.
            return isDepositoryMenu(selectedRow) || isMTFMenu(selectedRow) || isPMSMenu(selectedRow) || isOthersMenu(selectedRow)
                || titles.Any(title => matchResponseMenu(selectedRow, title));
        }

        private bool isMenuOf(string[] titles, int nChars, string value, string todayRangeItemId)
        {
            // A title matches when either the user's value or today's range item id matches it
            // through matchFirstChars with nChars. Empty inputs are skipped, so two empty strings
            // give false.
            return titles.Any(title => (!string.IsNullOrEmpty(value) && WhatsappMessage.matchFirstChars(value, title, nChars))
                || (!string.IsNullOrEmpty(todayRangeItemId) && WhatsappMessage.matchFirstChars(todayRangeItemId, title, nChars)));
        }

        private bool isDepositoryMenu(string value, string todayRangeItemId = "")
        {
            // Depository titles are compared with 6 as nChars; the MTF, PMS and Others lists use
            // 9.
            return isMenuOf(new[] { MenuConstWhatsApp.DPHoldings, MenuConstWhatsApp.DPTransactions, MenuConstWhatsApp.DPLedger,
                MenuConstWhatsApp.DPBilling, MenuConstWhatsApp.DPDPClientMaster }, 6, value, todayRangeItemId);
        }

        private bool isMTFMenu(string value, string todayRangeItemId = "")
        {
            return isMenuOf(new[] { MenuConstWhatsApp.MTFTradeRegister, MenuConstWhatsApp.MTFTradeConfirmation, MenuConstWhatsApp.MTFLedger,
                MenuConstWhatsApp.MTFCollateralFunded }, 9, value, todayRangeItemId);
        }

        private bool isPMSMenu(string value, string todayRangeItemId = "")
        {
            return isMenuOf(new[] { MenuConstWhatsApp.PMSHoldingStatement, MenuConstWhatsApp.PMSTransStatement, MenuConstWhatsApp.PMSPortfolioSummary,
                MenuConstWhatsApp.PMSPortfolioBill, MenuConstWhatsApp.PMSSEBIClientReport, MenuConstWhatsApp.PMSLedgers, MenuConstWhatsApp.PMSFinalAccounts }, 9, value, todayRangeItemId);
        }

        private bool isOthersMenu(string value)
        {
            // The Others menu never looks at a range item id, since it always passes "".
            return isMenuOf(new[] { MenuConstWhatsApp.ReKYC, MenuConstWhatsApp.AccountDetails, MenuConstWhatsApp.ReqContractsinZIP }, 9, value, "");
        }

        /// <summary>
        /// Whether a menu id (TradeRegister, TradeReg1, CNote2, LedgerBalance …) belongs to the menu of
        /// the title: the id starts with the title, or the id without its number starts the title.
        /// </summary>
        private bool matchResponseMenu(string value, string menuTitle)
        {
            if (string.IsNullOrEmpty(value)) return false;
            // Both strings pass through getFirstChars with 20 before they are compared.
            string id = WhatsappMessage.getFirstChars(value, 20);
            string title = WhatsappMessage.getFirstChars(menuTitle, 20);
            // Trailing digits are stripped. "CNote2" becomes "CNote", which is 5 characters, so it
            // matches any title starting with "CNote". "MTF1" becomes "MTF", which is too short
            // for the stem test and can match only by the first test.
            string idStem = Regex.Replace(id, @"\d+$", "");
            return id.StartsWith(title) || (idStem.Length >= 5 && title.StartsWith(idStem));
        }

        /// <summary>
        /// The financial year (April–March) n years back as "2024-25".
        /// </summary>
        private string getPreviousYear(int n)
        {
            // getFinancialYear()[0] is taken as the start of the current year, and n whole years
            // are subtracted. A start year Y gives "Y-" plus the last two digits of Y+1, padded
            // with "00", so a year ending in 99 shows "-00".
            int startYear = getFinancialYear()[0].Year - n;
            return startYear + "-" + ((startYear + 1) % 100).ToString("00");
        }

        private string getCurrentYear()
        {
            return getPreviousYear(0);
        }

        private string[] getTradeRegisterMenu()
        {
            // Five options, with the year labels computed at call time, so they move forward when
            // getFinancialYear's start changes.
            return new[] { "For Current Month", "For Year " + getCurrentYear(), "For Year " + getPreviousYear(1), "For Year " + getPreviousYear(2), "Custom Date Range" };
        }

        private string[] getNetPositionMenu()
        {
            // Three fixed options with no computed labels.
            return new[] { "For Today", "For Yesterday", "Custom Date" };
        }

        private string[] getShareProMenu()
        {
            // Six fixed top-level categories shown as the first menu.
            return new[] { "Trade Reports", "Financial Reports", "Depository", "MTF", "PMS Reports", "Other Services" };
        }
    }
}
