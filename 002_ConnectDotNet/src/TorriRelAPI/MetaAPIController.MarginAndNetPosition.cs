/*
 * Builds the WhatsApp replies for the Margin Statement, Net Position and ledger (Account
 * Statement) flows, plus the financial-year and quarter date helpers they use. The menu methods
 * send list messages whose item ids come back as later replies: sendMarginStatementMenu emits
 * "MStmn" + ddMMyyyy ids that sendMarginStatementReport parses, and the ledger menu's
 * "LedgerStatement1".."LedgerStatement6" ids are decoded by sendLedgerStatementFile. A report
 * request fills a fresh ShareProReportAPI (report name, ucc, date or date range, pdf output),
 * calls GetReport and then reads success, filename, filedata and message. A usable file is sent as
 * a document; otherwise a "no records" text or the server-unavailable message goes out. Each
 * method returns the string from the final SendMessage call.
 */
using System;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.UI;
using System.Web;
using System.Web.Http;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Text.RegularExpressions;

namespace Connect_DotNet.TorriRelAPI
{
    public partial class MetaAPIController : ApiController
    {
        /// <summary>
        /// Sends a list of recent margin statement dates for the trimmed UCC, or a "none issued"
        /// text followed by the yes/no menu. The date menu is sent only when the API reply has
        /// success equal to "1" and at least one data record.
        /// </summary>
        private string sendMarginStatementMenu(string from, string ssId)
        {
            ShareProReportAPI shareProReportAPI = new ShareProReportAPI();
            shareProReportAPI.ucc = ssId.Trim();
            dynamic responseMarginStatement = geJsonContent(shareProReportAPI.getMarginStatementLastnDates());
            if (!IsJsonBlank(responseMarginStatement))
            {
                bool foundRecords = false;
                if (CommonFunctions.JsonToString(responseMarginStatement.success) == "1" && responseMarginStatement.data != null)
                {
                    // This loop only tests whether the data collection has any element; it stops
                    // at the first record.
                    foreach (dynamic record in responseMarginStatement.data)
                    {
                        foundRecords = true;
                        break;
                    }

                    if (foundRecords)
                    {
                        WhatsappMessage objWhatsappMessage = new WhatsappMessage();
                        objWhatsappMessage.to = from;
                        objWhatsappMessage.type = "list";
                        objWhatsappMessage.listButtonText = "Select the date";
                        objWhatsappMessage.text.body = "Select the date for which you want Margin Statement Report";
                        foreach (dynamic record in responseMarginStatement.data)
                        {
                            string trdt = CommonFunctions.JsonToString(record.trdt);
                            // Each row id is "MStmn" plus the trade date as ddMMyyyy, so it
                            // matches the eight-digit pattern in sendMarginStatementReport. Its
                            // title is the same date as dd/MM/yyyy.
                            objWhatsappMessage.addListItem("MStmn" + Convert.ToDateTime(trdt).ToString("ddMMyyyy"), Convert.ToDateTime(trdt).ToString("dd/MM/yyyy").Replace("-", "/"), "");
                        }
                        // "MStmn2" is handled before the generic date pattern in
                        // sendMarginStatementReport and leads to the custom date prompt.
                        objWhatsappMessage.addListItem("MStmn2", "Custom Date", "");
                        objWhatsappMessage.addListItem("Menu", "Go to Main Menu", "");
                        return objWhatsappMessage.SendMessage();
                    }
                }

                // Reached when success is not "1", data is null, or data is empty.
                if (!foundRecords)
                {
                    string sendMessageId = sendTextMsg(from, "Sorry, no *Margin Statement Report* have been issued to you in the current Financial Year.");
                    sendYesNoMenu(from);
                    return sendMessageId;
                }
            }
            // Only a blank JSON reply from the report API ends here.
            return sendServerUnavailableMsg(from);
        }

        /// <summary>
        /// Turns a margin-menu reply or a typed date into one report date, fetches that day's
        /// margin report as PDF, and sends it as a document. ssIdType is not read here.
        /// </summary>
        private string sendMarginStatementReport(string from, string messageValue, string name, string ssIdType, string ssId, string oldItemId)
        {
            string date = "";
            // Spaces are removed before matching, so "MStmn 01022024"-style input still matches.
            if (Regex.Match(messageValue.Replace(" ", "").Trim(), @"^MStmn\d\d\d\d\d\d\d\d$").Success)
            {
                // Rewrites ddMMyyyy into dd/MM/yyyy: for example "MStmn15032024" becomes
                // "15/03/2024".
                date = Regex.Replace(messageValue.Replace(" ", "").Trim(), @"^MStmn(\d\d)(\d\d)(\d\d\d\d)$", "$1/$2/$3");
            }
            else if (messageValue == "MStmn2")
            {
                return sendCustomDateRangeMsg(from, false);
            }
            else
            {
                // Free text is taken as a date only when oldItemId is set, meaning an earlier item
                // is being answered; otherwise the text is echoed back.
                if (!string.IsNullOrEmpty(oldItemId))
                {
                    if (Regex.Match(messageValue.Replace(" ", "").Trim(), @"^\d\d/\d\d/\d\d\d\d").Success)
                    {
                        // A typed range such as "01/04/2024 - 30/04/2024" loses its spaces and is
                        // split on '-'. Only the first date is kept, because the margin report
                        // takes a single date.
                        string[] dateRange = messageValue.Replace(" ", "").Trim().Split('-');
                        date = dateRange[0];
                    }
                    else
                    {
                        return sendTextMsg(from, "Dear " + name + ", the message you entered is: " + messageValue);
                    }
                }
                else
                {
                    return sendTextMsg(from, "Dear " + name + ", the message you entered is: " + messageValue);
                }
            }

            string response = "";
            if (!string.IsNullOrEmpty(date))
            {
                string uccNo = ssId.Trim();
                ShareProReportAPI shareProReportAPI = new ShareProReportAPI();
                shareProReportAPI.report = "marginreport";
                shareProReportAPI.ucc = uccNo;
                if (!string.IsNullOrEmpty(date))
                    shareProReportAPI.date = date;
                shareProReportAPI.outputto = "pdf";
                shareProReportAPI.GetReport();
                // A file is sent when filedata is present and either success is true or a filename
                // came back.
                if ((shareProReportAPI.success || !string.IsNullOrEmpty(shareProReportAPI.filename)) && !string.IsNullOrEmpty(shareProReportAPI.filedata))
                {
                    WhatsappMessage objWhatsappMessage = new WhatsappMessage();
                    objWhatsappMessage.to = from;
                    objWhatsappMessage.type = "document";
                    objWhatsappMessage.media.filecontent = shareProReportAPI.filedata;
                    objWhatsappMessage.media.caption = "Here is your *Margin Statement Report* for " + date + ", UCC: " + ssId + ". " + getDocumentNote() + " " + getDocumentPasswordNote(true);
                    objWhatsappMessage.media.filename = shareProReportAPI.filename;
                    response = objWhatsappMessage.SendMessage();
                    return response;
                }
                else if (!shareProReportAPI.success && !string.IsNullOrEmpty(shareProReportAPI.message))
                {
                    WhatsappMessage objWhatsappMessage = new WhatsappMessage();
                    objWhatsappMessage.to = from;
                    objWhatsappMessage.type = "text";
                    objWhatsappMessage.text.body = "Sorry, no *Margin Statement Report* has been issued to you for the given date";
                    return objWhatsappMessage.SendMessage();
                }
                else
                {
                    return sendServerUnavailableMsg(from);
                }
            }
            else
                return response;
        }

        /// <summary>
        /// Sends a list of the dates returned by getNetPositionMenu, followed by a main-menu item.
        /// </summary>
        private string sendNetPositionMenu(string from)
        {
            string[] NetPositionLastNDates = getNetPositionMenu();

            WhatsappMessage objWhatsappMessage = new WhatsappMessage();
            objWhatsappMessage.to = from;
            objWhatsappMessage.type = "list";
            objWhatsappMessage.listButtonText = "Select the date";
            objWhatsappMessage.footer = "Please click the button below to select the date";
            objWhatsappMessage.text.body = "Select the date for which you want Net positions :";
            int i = 0;
            foreach (string menuItem in NetPositionLastNDates)
            {
                i++;
                // Ids are numbered from 1 in array order, so the third date becomes
                // "NetPosition3". The handler of these ids depends on that order.
                objWhatsappMessage.addListItem("NetPosition" + i.ToString(), menuItem, "");
            }
            objWhatsappMessage.addListItem("Menu", "Go to Main Menu", "");
            return objWhatsappMessage.SendMessage();
        }

        /// <summary>
        /// Steps one day back from the current quarter's start into the previous quarter. For a May
        /// date this gives the quarter starting 1 April; the day before, 31 March, resolves to 1
        /// January–31 March. In that way the previous quarter of Apr–Jun is Jan–Mar.
        /// </summary>
        public static (DateTime startDate, DateTime endDate) GetPreviousQuarterStartAndEndDate(DateTime date)
        {
            var (startDate, _) = GetQuarterStartAndEndDate(date);
            return GetQuarterStartAndEndDate(startDate.AddDays(-1));
        }
        /// <summary>
        /// Returns the calendar quarter containing the date. The branches map months 4–6, 7–9,
        /// 10–12 and 1–3 to their quarter.
        /// </summary>
        public static (DateTime startDate, DateTime endDate) GetQuarterStartAndEndDate(DateTime date)
        {
            DateTime startDate, endDate;
            int financialYearStartMonth = 4;
            // This is the financial-year start year. For January–March it is the previous calendar
            // year, which is why the last branch adds 1 back.
            int year = date.Month >= financialYearStartMonth ? date.Year : date.Year - 1;

            if (date.Month >= 4 && date.Month <= 6)
            {
                startDate = new DateTime(year, 4, 1);
                endDate = new DateTime(year, 6, 30);
            }
            else if (date.Month >= 7 && date.Month <= 9)
            {
                startDate = new DateTime(year, 7, 1);
                endDate = new DateTime(year, 9, 30);
            }
            else if (date.Month >= 10 && date.Month <= 12)
            {
                startDate = new DateTime(year, 10, 1);
                endDate = new DateTime(year, 12, 31);
            }
            else
            {
                // For a February date in year Y, year is Y-1, so this yields 1 January–31 March of
                // year Y.
                startDate = new DateTime(year + 1, 1, 1);
                endDate = new DateTime(year + 1, 3, 31);
            }

            return (startDate, endDate);
        }

        /// <summary>
        /// Returns {start, end} of the April–March financial year containing today, or of the year
        /// one year earlier when isPreviousYear is set.
        /// </summary>
        public static DateTime[] getFinancialYear(bool isPreviousYear = false)
        {
            var today = DateTime.Today;

            if (isPreviousYear)
                today = today.AddYears(-1);

            // 4 = April 1st
            int startMonth = 4;

            DateTime startDate;
            DateTime endDate;

            // For a date in June of year Y the range is 1 April Y to 31 March Y+1. For February of
            // Y it is 1 April Y-1 to 31 March Y. The end is found as the next 1 April minus one
            // day.
            if (today.Month >= startMonth)
            {
                startDate = new DateTime(today.Year, startMonth, 1);
                endDate = new DateTime(today.Year + 1, startMonth, 1).AddDays(-1);
            }
            else
            {
                startDate = new DateTime(today.Year - 1, startMonth, 1);
                endDate = new DateTime(today.Year, startMonth, 1).AddDays(-1);
            }

            return new DateTime[] { startDate, endDate };
        }
        /// <summary>
        /// Maps a ledger menu choice or a typed date range to a from/to pair and sends the ledger
        /// report as a PDF Account Statement. The local date is never assigned here, so a request
        /// always uses datefrom and dateto.
        /// </summary>
        private string sendLedgerStatementFile(string from, string messageValue, string name, string ssIdType, string ssId, string oldItemId)
        {
            string date = "";
            string dateFrom = "";
            string dateTo = "";

            DateTime now = DateTime.Today;

            // Handle list menu options
            if (messageValue == "LedgerStatement1") // Current Month 
            {
                DateTime startOfThisMonth = new DateTime(now.Year, now.Month, 1);
                // Adding a month then subtracting a day gives the real last day, for example 28
                // for February in a non-leap year.
                DateTime endOfThisMonth = startOfThisMonth.AddMonths(1).AddDays(-1);
                dateFrom = ShareProReportAPI.getDateAsReportFormat(startOfThisMonth);
                dateTo = ShareProReportAPI.getDateAsReportFormat(endOfThisMonth);
            }
            else if (messageValue == "LedgerStatement2") //Previous Month
            {
                // AddMonths(-1) rolls January back to December of the previous year.
                DateTime startOfPrevMonth = new DateTime(now.Year, now.Month, 1).AddMonths(-1);
                DateTime endOfPrevMonth = startOfPrevMonth.AddMonths(1).AddDays(-1);
                dateFrom = ShareProReportAPI.getDateAsReportFormat(startOfPrevMonth);
                dateTo = ShareProReportAPI.getDateAsReportFormat(endOfPrevMonth);
            }
            else if (messageValue == "LedgerStatement3") // Current Financial Year
            {
                var financialYear = getFinancialYear();
                DateTime startOfFinancialYear = financialYear[0];
                DateTime endOfFinancialYear = financialYear[1];
                dateFrom = ShareProReportAPI.getDateAsReportFormat(startOfFinancialYear);
                dateTo = ShareProReportAPI.getDateAsReportFormat(endOfFinancialYear);
            }
            else if (messageValue == "LedgerStatement4") // Previous Financial Year
            {
                var financialYear = getFinancialYear(true);
                DateTime startOfFinancialYear = financialYear[0];
                DateTime endOfFinancialYear = financialYear[1];
                dateFrom = ShareProReportAPI.getDateAsReportFormat(startOfFinancialYear);
                dateTo = ShareProReportAPI.getDateAsReportFormat(endOfFinancialYear);
            }
            else if (messageValue == "LedgerStatement5") // Financial year two years before the current one
            {
                var financialYear = getFinancialYear();
                DateTime startOfFinancialYear = financialYear[0];
                DateTime endOfFinancialYear = financialYear[1];
                // Shifts both bounds of the current financial year back by two years, giving the
                // year before the previous one.
                dateFrom = ShareProReportAPI.getDateAsReportFormat(startOfFinancialYear.AddYears(-2));
                dateTo = ShareProReportAPI.getDateAsReportFormat(endOfFinancialYear.AddYears(-2));
            }
            else if (messageValue == "LedgerStatement6") // Custom Date range
            {
                return sendCustomDateRangeMsg(from, true);
            }
            else
            {
                if (!string.IsNullOrEmpty(oldItemId))
                {
                    // Unlike the margin flow, the pattern is tested on the raw text, so leading
                    // spaces stop a match. Spaces are removed only afterwards, for the split.
                    if (Regex.Match(messageValue, @"^\d\d/\d\d/\d\d\d\d").Success)
                    {
                        string[] dateRange = messageValue.Replace(" ", "").Trim().Split('-');
                        dateFrom = dateRange[0];
                        // A single date with no '-' is used as both from and to, giving a one-day
                        // range.
                        dateTo = dateRange.Count() > 1 ? dateRange[1] : dateRange[0];
                    }
                    else
                    {
                        return sendTextMsg(from, "Dear " + name + ", the message you entered is: " + messageValue);
                    }
                }
                else
                {
                    return sendTextMsg(from, "Dear " + name + ", the message you entered is: " + messageValue);
                }
            }

            string response = "";
            if (!string.IsNullOrEmpty(date) || (!string.IsNullOrEmpty(dateFrom) && !string.IsNullOrEmpty(dateTo)))
            {
                string uccNo = ssId.Trim();
                ShareProReportAPI shareProReportAPI = new ShareProReportAPI();
                shareProReportAPI.report = "ledger";
                shareProReportAPI.ucc = uccNo;
                if (!string.IsNullOrEmpty(date))
                    shareProReportAPI.date = date;
                // Otherwise if the API is being called to get a date range report
                if (!string.IsNullOrEmpty(dateFrom) && !string.IsNullOrEmpty(dateTo))
                {
                    shareProReportAPI.datefrom = dateFrom;
                    shareProReportAPI.dateto = dateTo;
                }
                shareProReportAPI.outputto = "pdf";
                shareProReportAPI.GetReport();
                // Unlike the margin report, this path needs success to be true and both filename
                // and filedata to be present.
                if (shareProReportAPI.success && !string.IsNullOrEmpty(shareProReportAPI.filename) && !string.IsNullOrEmpty(shareProReportAPI.filedata))
                {
                    WhatsappMessage objWhatsappMessage = new WhatsappMessage();
                    objWhatsappMessage.to = from;
                    objWhatsappMessage.type = "document";
                    objWhatsappMessage.media.filecontent = shareProReportAPI.filedata;
                    // The caption shows the range as "from-to".
                    string dateToShow = !string.IsNullOrEmpty(date) ? date : dateFrom + "-" + dateTo;
                    objWhatsappMessage.media.caption = "Here is your *Account Statement* for " + dateToShow + ", UCC: " + ssId + ". " + getDocumentNote() + " " + getDocumentPasswordNote(false);
                    objWhatsappMessage.media.filename = shareProReportAPI.filename;
                    response = objWhatsappMessage.SendMessage();
                    return response;
                }
                else if (!shareProReportAPI.success && !string.IsNullOrEmpty(shareProReportAPI.message))
                {
                    WhatsappMessage objWhatsappMessage = new WhatsappMessage();
                    objWhatsappMessage.to = from;
                    objWhatsappMessage.type = "text";
                    objWhatsappMessage.text.body = "No records are found..";
                    return objWhatsappMessage.SendMessage();
                }
                else
                {
                    return sendServerUnavailableMsg(from);
                }
            }
            else
                return response;
        }
    }
}
