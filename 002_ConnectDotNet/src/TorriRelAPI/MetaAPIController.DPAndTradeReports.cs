/*
 * Answers chat menu choices by fetching a client report and sending it back to the sender. Each
 * send method turns an exact, case-sensitive menu code or a typed date into a single date or a
 * from-to range. It then fills a ShareProReportAPI with the report name, the trimmed UCC, any
 * segment or DP ids and "pdf" output, and calls GetReport. The reply is a document when GetReport
 * succeeds with both a file name and file data. It is a fixed "no data" text when GetReport fails
 * with a message, and sendServerUnavailableMsg in every other case. Typed text is read as a custom
 * date only on a call whose oldItemId is non-empty.
 */
using Newtonsoft.Json;
using Org.BouncyCastle.Crypto.Signers;
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Http;
using static Connect_DotNet.TorriRelAPI.WhatsappMessage;

namespace Connect_DotNet.TorriRelAPI
{
    public partial class MetaAPIController : ApiController
    {

        /// <summary>
        /// Builds the MTF trade register. Options 1 and 2 set a single reportdate for today or
        /// yesterday, 3 and 4 set this or last calendar month, and 5 to 7 set financial-year
        /// ranges. Option 8 only asks for a custom date. If no option matches and oldItemId is
        /// empty, the report is still requested with every date empty.
        /// </summary>
        private string sendMTFTradeRegisterReport(string from, string messageValue, string name, string ssId, string oldItemId)
        {

            // Each check below compares the whole message with this prefix followed by one digit.
            // A message matches a branch only when it equals that prefix plus exactly that digit.
            string userInput = WhatsappMessage.getFirstChars(messageValue, 9);

            string datefrom = "";
            string dateto = "";
            string reportdate = "";

            DateTime currentDate = DateTime.Today;

            if (messageValue == (userInput + "1"))
            {
                reportdate = ShareProReportAPI.getDateAsReportFormat(currentDate);
            }
            else if (messageValue == (userInput + "2"))
            {
                reportdate = ShareProReportAPI.getDateAsReportFormat(currentDate.AddDays(-1));
            }
            else if (messageValue == (userInput + "3")) //from 01/03/2024 to 31/03/2024
            {

                DateTime fromDate = new DateTime(currentDate.Year, currentDate.Month, 1); //returns the Current Month First day
                // Adding a month and stepping back a day finds the real last day. On 15/02/2024,
                // fromDate is 01/02/2024 and toDate is 01/03/2024 minus one day, 29/02/2024.
                DateTime toDate = fromDate.AddMonths(1).AddDays(-1);
                datefrom = ShareProReportAPI.getDateAsReportFormat(fromDate); ;
                dateto = ShareProReportAPI.getDateAsReportFormat(toDate);
            }
            else if (messageValue == (userInput + "4")) // from 01/04/2024 to 30/04/2024
            {

                // Moving the first of this month back one month crosses year ends correctly. On
                // 10/01/2024 this gives 01/12/2023, and toDate becomes 31/12/2023.
                DateTime fromDate = (new DateTime(currentDate.Year, currentDate.Month, 1)).AddMonths(-1); ;
                DateTime toDate = fromDate.AddMonths(1).AddDays(-1);
                datefrom = ShareProReportAPI.getDateAsReportFormat(fromDate);
                dateto = ShareProReportAPI.getDateAsReportFormat(toDate);
            }
            else if (messageValue == (userInput + "5")) // from 01/04/2024 to 31/03/2025
            {

                // Index 0 of the returned array is taken as the start and index 1 as the end.
                // Option 6 passes true instead, and option 7 moves this same default result back
                // two years.
                DateTime[] financialYear = getFinancialYear();
                DateTime fromDate = financialYear[0];
                DateTime toDate = financialYear[1];
                datefrom = ShareProReportAPI.getDateAsReportFormat(fromDate);
                dateto = ShareProReportAPI.getDateAsReportFormat(toDate);


            }
            else if (messageValue == (userInput + "6")) //from 01/04/2023 to 31/03/2024
            {

                DateTime[] financialYear = getFinancialYear(true);
                DateTime fromDate = financialYear[0];
                DateTime toDate = financialYear[1];
                datefrom = ShareProReportAPI.getDateAsReportFormat(fromDate);
                dateto = ShareProReportAPI.getDateAsReportFormat(toDate);

            }
            else if (messageValue == (userInput + "7")) //from 01/04/2022 to 31/03/2023
            {

                DateTime[] financialYear = getFinancialYear();
                // Both ends move back two whole years, so option 7 covers the range two years
                // before the default one rather than one year before option 6.
                DateTime fromDate = financialYear[0].AddYears(-2);
                DateTime toDate = financialYear[1].AddYears(-2);
                datefrom = ShareProReportAPI.getDateAsReportFormat(fromDate);
                dateto = ShareProReportAPI.getDateAsReportFormat(toDate);

            }
            else if (messageValue == (userInput + "8"))
            {
                // Only prompts, including the range wording, and returns that send result; no
                // report is requested on this call.
                return sendCustomDateRangeMsg(from, true);
            }
            else if (!string.IsNullOrEmpty(oldItemId)) //somrthing else typed from user
            {
                // The pattern checks only the start of the text, so a range also passes. Spaces
                // are removed and the text is split on '-'. For example, "01/04/2024 - 31/07/2024"
                // gives datefrom 01/04/2024 and dateto 31/07/2024, and a lone date fills both
                // ends.
                if (System.Text.RegularExpressions.Regex.Match(messageValue, "^\\d\\d/\\d\\d/\\d\\d\\d\\d").Success)
                {
                    string[] filterDate = messageValue.Replace(" ", "").Trim().Split('-');
                    datefrom = filterDate[0];
                    dateto = filterDate.Count() > 1 ? filterDate[1] : filterDate[0];
                }
                else
                {
                    // Text that doesn't start with a date is echoed back to the sender and no
                    // report is requested.
                    return sendTextMsg(from, "Dear " + name + ", the message you entered is: " + messageValue);
                }

            }

            // get the report
            string id = ssId.Trim();

            // All three date fields are assigned on every path, so each request carries either
            // reportdate or the from-to pair, with the other left empty.
            ShareProReportAPI api = new ShareProReportAPI();
            api.report = "mtftradereg";
            api.ucc = id;
            api.date = reportdate;
            api.datefrom = datefrom;
            api.dateto = dateto;
            api.outputto = "pdf";

            api.GetReport();

            // A successful call without both a file name and file data falls through to the
            // server-unavailable reply.
            if (api.success && !string.IsNullOrEmpty(api.filename) && !string.IsNullOrEmpty(api.filedata))
            {

                WhatsappMessage waMessage = new WhatsappMessage();
                // set page headers
                waMessage.to = from;

                // send document
                waMessage.type = "document";
                waMessage.media.filecontent = api.filedata;
                // Caption shows the single date if set, otherwise "from-to", e.g.
                // "01/02/2024-29/02/2024".
                var date = !string.IsNullOrEmpty(reportdate) ? reportdate : (datefrom + "-" + dateto);
                // getDocumentPasswordNote() with its default argument returns an empty string, so
                // the caption ends with the document note and a trailing space.
                waMessage.media.caption = "Here is your *MTF Trade Register* for " + date + ", UCC: " + ssId + ". " + getDocumentNote() + " " + getDocumentPasswordNote();
                waMessage.media.filename = api.filename;
                return waMessage.SendMessage();
            }
            else if (!api.success && !string.IsNullOrEmpty(api.message))
            {
                // The report service's own message is not forwarded; its presence only selects
                // this fixed reply.
                var waMessage = new WhatsappMessage();
                waMessage.to = from;
                waMessage.type = "text";
                waMessage.text.body = "No data was found for the report";
                return waMessage.SendMessage();
            }
            else
            {
                return sendServerUnavailableMsg(from);
            }
        }

        /// <summary>
        /// Prompts for a dd/MM/yyyy date. With addDateRangeMsg true it also offers a
        /// dd/MM/yyyy-dd/MM/yyyy range, which only the MTF and trade register parsers split.
        /// </summary>
        private string sendCustomDateRangeMsg(string from, bool addDateRangeMsg = false)
        {
            // The doubled backslashes put the two characters backslash and n into the text rather
            // than line breaks, and sendTextMsg receives them as written.
            string text = "Please enter *Custom Date* \\nFormat : _'dd/MM/yyyy'_ \\nExample : _01/04/2024_ ";
            if (addDateRangeMsg)
                text += "\\n\\nOr enter *Custom Date Range* \\nFormat : _'dd/MM/yyyy-dd/MM/yyyy'_  \\nExample : _01/04/2024-31/07/2024_";

            return sendTextMsg(from, text);
        }

        /// <summary>
        /// Portfoli1 to Portfoli3 choose the current financial year, the one before it, or the
        /// default range moved back two years. There is no custom-date path, and any other value
        /// requests the report with both dates empty.
        /// </summary>
        private string sendPortfolioReport(string from, string messageValue, string name, string ssId, string segment)
        {
            string datefrom = "";
            string dateto = "";

            DateTime currentDate = DateTime.Today;

            if (messageValue == "Portfoli1")
            {
                // current finacial year
                DateTime[] financialYear = getFinancialYear();
                DateTime fromDate = financialYear[0];
                DateTime toDate = financialYear[1];
                datefrom = ShareProReportAPI.getDateAsReportFormat(fromDate);
                dateto = ShareProReportAPI.getDateAsReportFormat(toDate);

            }
            else if (messageValue == "Portfoli2")
            {
                // Previous finacial year
                DateTime[] financialYear = getFinancialYear(true);
                DateTime fromDate = financialYear[0];
                DateTime toDate = financialYear[1];
                datefrom = ShareProReportAPI.getDateAsReportFormat(fromDate);
                dateto = ShareProReportAPI.getDateAsReportFormat(toDate);

            }
            else if (messageValue == "Portfoli3")
            {
                // year before from finacial year
                DateTime[] financialYear = getFinancialYear();
                DateTime fromDate = financialYear[0].AddYears(-2);
                DateTime toDate = financialYear[1].AddYears(-2);
                datefrom = ShareProReportAPI.getDateAsReportFormat(fromDate);
                dateto = ShareProReportAPI.getDateAsReportFormat(toDate);

            }

            // get the report
            string id = ssId.Trim();

            // segment is passed as given; this report uses only a range, never the single date
            // field.
            ShareProReportAPI api = new ShareProReportAPI();
            api.report = "portfolio";
            api.ucc = id;
            api.segment = segment;
            api.datefrom = datefrom;
            api.dateto = dateto;
            api.outputto = "pdf";

            api.GetReport();

            if (api.success && !string.IsNullOrEmpty(api.filename) && !string.IsNullOrEmpty(api.filedata))
            {

                WhatsappMessage waMessage = new WhatsappMessage();
                // set page headers
                waMessage.to = from;

                // Send document
                waMessage.type = "document";
                waMessage.media.filecontent = api.filedata;
                // With an unmatched code both ends are empty and the caption shows just "-".
                var date = datefrom + "-" + dateto;
                waMessage.media.caption = "Here is your *Portfolio Report* for " + date + ", UCC: " + ssId + ". " + getDocumentNote() + " " + getDocumentPasswordNote();
                waMessage.media.filename = api.filename;
                return waMessage.SendMessage();
            }
            else if (!api.success && !string.IsNullOrEmpty(api.message))
            {
                var waMessage = new WhatsappMessage();
                waMessage.to = from;
                waMessage.type = "text";
                waMessage.text.body = "No data was found for the report";
                return waMessage.SendMessage();
            }
            else
            {
                return sendServerUnavailableMsg(from);
            }
        }

        /// <summary>
        /// Same period choices and request shape as the portfolio report, under codes CapitalGa1 to
        /// CapitalGa3 and report name "capitalgain". The caption names no period.
        /// </summary>
        private string sendCapitalGainLossReport(string from, string messageValue, string name, string ssId, string segment)
        {
            string datefrom = "";
            string dateto = "";

            DateTime currentDate = DateTime.Today;

            if (messageValue == "CapitalGa1")
            {
                // current finacial year
                DateTime[] financialYear = getFinancialYear();
                DateTime fromDate = financialYear[0];
                DateTime toDate = financialYear[1];
                datefrom = ShareProReportAPI.getDateAsReportFormat(fromDate);
                dateto = ShareProReportAPI.getDateAsReportFormat(toDate);

            }
            else if (messageValue == "CapitalGa2")
            {
                // Previous finacial year
                DateTime[] financialYear = getFinancialYear(true);
                DateTime fromDate = financialYear[0];
                DateTime toDate = financialYear[1];
                datefrom = ShareProReportAPI.getDateAsReportFormat(fromDate);
                dateto = ShareProReportAPI.getDateAsReportFormat(toDate);

            }
            else if (messageValue == "CapitalGa3")
            {
                // year before from finacial year
                DateTime[] financialYear = getFinancialYear();
                DateTime fromDate = financialYear[0].AddYears(-2);
                DateTime toDate = financialYear[1].AddYears(-2);
                datefrom = ShareProReportAPI.getDateAsReportFormat(fromDate);
                dateto = ShareProReportAPI.getDateAsReportFormat(toDate);

            }

            // get the report
            string id = ssId.Trim();

            ShareProReportAPI api = new ShareProReportAPI();
            api.report = "capitalgain";
            api.ucc = id;
            api.segment = segment;
            api.datefrom = datefrom;
            api.dateto = dateto;
            api.outputto = "pdf";

            api.GetReport();

            if (api.success && !string.IsNullOrEmpty(api.filename) && !string.IsNullOrEmpty(api.filedata))
            {

                WhatsappMessage waMessage = new WhatsappMessage();
                // set page headers
                waMessage.to = from;

                // send the document
                waMessage.type = "document";
                waMessage.media.filecontent = api.filedata;
                waMessage.media.caption = "Here is your *Capital Gain/Loss* for UCC: " + ssId + ". " + getDocumentNote() + " " + getDocumentPasswordNote();
                waMessage.media.filename = api.filename;
                return waMessage.SendMessage();
            }
            else if (!api.success && !string.IsNullOrEmpty(api.message))
            {
                var waMessage = new WhatsappMessage();
                waMessage.to = from;
                waMessage.type = "text";
                waMessage.text.body = "No data was found for the report";
                return waMessage.SendMessage();
            }
            else
            {
                return sendServerUnavailableMsg(from);
            }
        }

        /// <summary>
        /// Adds the depository ids dpid and clientid to the request. DPLedg1 and DPLedg2 take
        /// quarter bounds from the tuple helpers, DPLedg3 to DPLedg5 use the financial-year ranges,
        /// and any other code sends empty dates.
        /// </summary>
        private string sendDPLedgerReport(string from, string messageValue, string name, string ssId, string dpid, string clientid)
        {

            string fromdate = "";
            string todate = "";

            DateTime currentDate = DateTime.Today;

            if (messageValue == "DPLedg1")
            {

                (DateTime start, DateTime end) = GetPreviousQuarterStartAndEndDate(currentDate);
                // InvariantCulture keeps the '/' characters literal; in a custom format "/"
                // otherwise stands for the current culture's date separator.
                fromdate = start.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                todate = end.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (messageValue == "DPLedg2")
            {

                // Get current quarter start and end date

                (DateTime start, DateTime end) = GetQuarterStartAndEndDate(currentDate);
                fromdate = start.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                todate = end.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (messageValue == "DPLedg3")
            {
                // current finacial year
                DateTime[] financialYear = getFinancialYear();
                DateTime fromDate = financialYear[0];
                DateTime toDate = financialYear[1];
                fromdate = ShareProReportAPI.getDateAsReportFormat(fromDate);
                todate = ShareProReportAPI.getDateAsReportFormat(toDate);

            }
            else if (messageValue == "DPLedg4")
            {
                // Previous finacial year
                DateTime[] financialYear = getFinancialYear(true);
                DateTime fromDate = financialYear[0];
                DateTime toDate = financialYear[1];
                fromdate = ShareProReportAPI.getDateAsReportFormat(fromDate);
                todate = ShareProReportAPI.getDateAsReportFormat(toDate);

            }
            else if (messageValue == "DPLedg5")
            {
                // year before from finacial year
                DateTime[] financialYear = getFinancialYear();
                // As elsewhere, the third choice moves the default financial year back two years
                // rather than calling getFinancialYear(true).
                DateTime fromDate = financialYear[0].AddYears(-2);
                DateTime toDate = financialYear[1].AddYears(-2);
                fromdate = ShareProReportAPI.getDateAsReportFormat(fromDate);
                todate = ShareProReportAPI.getDateAsReportFormat(toDate);

            }
            string id = ssId.Trim();
            // get the report

            ShareProReportAPI api = new ShareProReportAPI();
            api.report = "dpledger";
            api.ucc = id;
            api.dpid = dpid;
            api.clientid = clientid;
            api.datefrom = fromdate;
            api.dateto = todate;
            api.outputto = "pdf";

            api.GetReport();

            if (api.success && !string.IsNullOrEmpty(api.filename) && !string.IsNullOrEmpty(api.filedata))
            {

                var waMessage = new WhatsappMessage();
                // set page headers
                waMessage.to = from;

                // Send document
                waMessage.type = "document";
                waMessage.media.filecontent = api.filedata;
                // Caption joins the range with '-' and names the UCC, DPID and client id so the
                // sender can tell accounts apart.
                waMessage.media.caption = "Here is your *DP Ledger* " + fromdate + "-" + todate + " for UCC: " + ssId + ", DPID: " + dpid + ", Client ID: " + clientid + ". " + getDocumentNote() + " " + getDocumentPasswordNote();
                waMessage.media.filename = api.filename;
                return waMessage.SendMessage();
            }
            else if (!api.success && !string.IsNullOrEmpty(api.message))
            {
                var waMessage = new WhatsappMessage();
                waMessage.to = from;
                waMessage.type = "text";
                waMessage.text.body = "No data was found for the report";
                return waMessage.SendMessage();
            }
            else
            {
                return sendServerUnavailableMsg(from);
            }
        }

        /// <summary>
        /// Single-date DP bill: DPBill1 is today, DPBill2 is yesterday, and DPBill3 asks for one
        /// date without range wording. A typed date is accepted only when oldItemId is set.
        /// </summary>
        private string sendDPBilling(string from, string messageValue, string name, string ssId, string dpid, string clientid, string oldItemId)
        {

            DateTime currentDate = DateTime.Today;
            string reporttdate = "";

            if (messageValue == "DPBill1")
            {
                reporttdate = ShareProReportAPI.getDateAsReportFormat(currentDate);
            }
            else if (messageValue == "DPBill2")
            {
                reporttdate = ShareProReportAPI.getDateAsReportFormat(currentDate.AddDays(-1));
            }
            else if (messageValue == "DPBill3")
            {
                return sendCustomDateRangeMsg(from, false);
            }
            else if (!string.IsNullOrEmpty(oldItemId)) //somrthing else typed from user
            {
                // Anchored at both ends after trimming, so only an exact date passes: " 05/06/2024
                // " is used as 05/06/2024, while "05/06/2024-06/06/2024" is echoed back.
                if (System.Text.RegularExpressions.Regex.Match(messageValue.Trim(), "^\\d\\d/\\d\\d/\\d\\d\\d\\d$").Success)
                {
                    reporttdate = messageValue.Trim();
                }
                else
                {
                    return sendTextMsg(from, "Dear " + name + ", the message you entered is: " + messageValue);
                }

            }
            string id = ssId.Trim();
            // get the report

            ShareProReportAPI api = new ShareProReportAPI();
            api.report = "dpbill";
            api.ucc = id;
            api.dpid = dpid;
            api.clientid = clientid;
            // If no branch matched and oldItemId was empty, reporttdate is still empty here and
            // the report is requested without a date.
            api.date = reporttdate;
            api.outputto = "pdf";

            api.GetReport();

            if (api.success && !string.IsNullOrEmpty(api.filename) && !string.IsNullOrEmpty(api.filedata))
            {

                var waMessage = new WhatsappMessage();
                // set page headers
                waMessage.to = from;

                // Send document
                waMessage.type = "document";
                waMessage.media.filecontent = api.filedata;
                waMessage.media.caption = "Here is your *DP Billing* " + reporttdate + " for UCC: " + ssId + ", DPID: " + dpid + ", Client ID: " + clientid + ". " + getDocumentNote() + " " + getDocumentPasswordNote();
                waMessage.media.filename = api.filename;
                return waMessage.SendMessage();
            }
            else if (!api.success && !string.IsNullOrEmpty(api.message))
            {
                var waMessage = new WhatsappMessage();
                waMessage.to = from;
                waMessage.type = "text";
                waMessage.text.body = "No data was found for the report";
                return waMessage.SendMessage();
            }
            else
            {
                return sendServerUnavailableMsg(from);
            }
        }

        /// <summary>
        /// Period handling matches the DP ledger report, under codes DPTran1 to DPTran5 and report
        /// name "dptransactions".
        /// </summary>
        private string sendDPTransactionsReport(string from, string messageValue, string name, string ssId, string dpid, string clientid)
        {

            string fromdate = "";
            string todate = "";

            DateTime currentDate = DateTime.Today;

            if (messageValue == "DPTran1")
            {

                (DateTime start, DateTime end) = GetPreviousQuarterStartAndEndDate(currentDate);
                // Quarter bounds are formatted directly as dd/MM/yyyy instead of through
                // getDateAsReportFormat.
                fromdate = start.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                todate = end.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (messageValue == "DPTran2")
            {

                // Get current quarter start and end date

                (DateTime start, DateTime end) = GetQuarterStartAndEndDate(currentDate);
                fromdate = start.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                todate = end.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (messageValue == "DPTran3")
            {
                // current finacial year
                DateTime[] financialYear = getFinancialYear();
                DateTime fromDate = financialYear[0];
                DateTime toDate = financialYear[1];
                fromdate = ShareProReportAPI.getDateAsReportFormat(fromDate);
                todate = ShareProReportAPI.getDateAsReportFormat(toDate);

            }
            else if (messageValue == "DPTran4")
            {
                // Previous finacial year
                DateTime[] financialYear = getFinancialYear(true);
                DateTime fromDate = financialYear[0];
                DateTime toDate = financialYear[1];
                fromdate = ShareProReportAPI.getDateAsReportFormat(fromDate);
                todate = ShareProReportAPI.getDateAsReportFormat(toDate);

            }
            else if (messageValue == "DPTran5")
            {
                // year before from finacial year
                DateTime[] financialYear = getFinancialYear();
                DateTime fromDate = financialYear[0].AddYears(-2);
                DateTime toDate = financialYear[1].AddYears(-2);
                fromdate = ShareProReportAPI.getDateAsReportFormat(fromDate);
                todate = ShareProReportAPI.getDateAsReportFormat(toDate);

            }

            string id = ssId.Trim();
            // get the report

            ShareProReportAPI api = new ShareProReportAPI();
            api.report = "dptransactions";
            api.ucc = id;
            api.dpid = dpid;
            api.clientid = clientid;
            api.datefrom = fromdate;
            api.dateto = todate;
            api.outputto = "pdf";

            api.GetReport();

            if (api.success && !string.IsNullOrEmpty(api.filename) && !string.IsNullOrEmpty(api.filedata))
            {

                var waMessage = new WhatsappMessage();
                // set page headers
                waMessage.to = from;

                // Send document
                waMessage.type = "document";
                waMessage.media.filecontent = api.filedata;
                // Caption carries the range and all three identifiers, as in the DP ledger
                // caption.
                waMessage.media.caption = "Here is your *DP Transactions* " + fromdate + "-" + todate + " for UCC: " + ssId + ", DPID: " + dpid + ", Client ID: " + clientid + ". " + getDocumentNote() + " " + getDocumentPasswordNote();
                waMessage.media.filename = api.filename;
                return waMessage.SendMessage();
            }
            else if (!api.success && !string.IsNullOrEmpty(api.message))
            {
                var waMessage = new WhatsappMessage();
                waMessage.to = from;
                waMessage.type = "text";
                waMessage.text.body = "No data was found for the report";
                return waMessage.SendMessage();
            }
            else
            {
                return sendServerUnavailableMsg(from);
            }
        }

        /// <summary>
        /// Requests the client master by UCC, DPID and client id alone; no date is put on the
        /// request and the menu text is not read.
        /// </summary>
        private string sendDPClientMaster(string from, string messageValue, string name, string ssId, string dpid, string clientid)
        {

            string id = ssId.Trim();
            // get the report

            ShareProReportAPI api = new ShareProReportAPI();
            api.report = "dpclientreg";
            api.ucc = id;
            api.dpid = dpid;
            api.clientid = clientid;
            api.outputto = "pdf";

            api.GetReport();

            if (api.success && !string.IsNullOrEmpty(api.filename) && !string.IsNullOrEmpty(api.filedata))
            {

                var waMessage = new WhatsappMessage();
                // set page headers
                waMessage.to = from;

                // send the document
                waMessage.type = "document";
                waMessage.media.filecontent = api.filedata;
                waMessage.media.caption = "Here is your *DP Client Master* for UCC: " + ssId + ", DPID: " + dpid + ", Client ID: " + clientid + ". " + getDocumentNote() + " " + getDocumentPasswordNote();
                waMessage.media.filename = api.filename;
                return waMessage.SendMessage();
            }
            else if (!api.success && !string.IsNullOrEmpty(api.message))
            {
                var waMessage = new WhatsappMessage();
                waMessage.to = from;
                waMessage.type = "text";
                waMessage.text.body = "No data was found for the report";
                return waMessage.SendMessage();
            }
            else
            {
                return sendServerUnavailableMsg(from);
            }
        }

        /// <summary>
        /// Date handling matches DP billing, under codes DPHold1 to DPHold3. oldItemId defaults to
        /// empty, so a caller that leaves it out never gets typed dates parsed.
        /// </summary>
        private string sendDPHoldingsReport(string from, string messageValue, string name, string ssId, string dpid, string clientid, string oldItemId = "")
        {
            DateTime currentDate = DateTime.Today;
            string reporttdate = "";

            if (messageValue == "DPHold1")
            {
                reporttdate = ShareProReportAPI.getDateAsReportFormat(currentDate);
            }
            else if (messageValue == "DPHold2")
            {
                reporttdate = ShareProReportAPI.getDateAsReportFormat(currentDate.AddDays(-1));
            }
            else if (messageValue == "DPHold3")
            {
                return sendCustomDateRangeMsg(from, false);
            }
            else if (!string.IsNullOrEmpty(oldItemId)) //somrthing else typed from user
            {
                if (System.Text.RegularExpressions.Regex.Match(messageValue.Trim(), "^\\d\\d/\\d\\d/\\d\\d\\d\\d$").Success)
                {
                    reporttdate = messageValue.Trim();
                }
                else
                {
                    return sendTextMsg(from, "Dear " + name + ", the message you entered is: " + messageValue);
                }

            }
            string id = ssId.Trim();
            // get the report

            ShareProReportAPI api = new ShareProReportAPI();
            api.report = "dpholding";
            api.ucc = id;
            api.dpid = dpid;
            api.clientid = clientid;
            api.date = reporttdate;
            api.outputto = "pdf";

            api.GetReport();

            if (api.success && !string.IsNullOrEmpty(api.filename) && !string.IsNullOrEmpty(api.filedata))
            {

                var waMessage = new WhatsappMessage();
                // set page headers
                waMessage.to = from;

                // send the document
                waMessage.type = "document";
                waMessage.media.filecontent = api.filedata;
                // The caption does not repeat the chosen date.
                waMessage.media.caption = "Here is your *DP Holdings* for UCC: " + ssId + ", DPID: " + dpid + ", Client ID: " + clientid + ". " + getDocumentNote() + " " + getDocumentPasswordNote();
                waMessage.media.filename = api.filename;
                return waMessage.SendMessage();
            }
            else if (!api.success && !string.IsNullOrEmpty(api.message))
            {
                var waMessage = new WhatsappMessage();
                waMessage.to = from;
                waMessage.type = "text";
                waMessage.text.body = "No data was found for the report";
                return waMessage.SendMessage();
            }
            else
            {
                return sendServerUnavailableMsg(from);
            }
        }

        /// <summary>
        /// Trade register by segment. Besides codes TradeReg1 to TradeReg5, it takes "TradeReg"
        /// followed by an eight-digit date. Unlike the MTF version, a message that matches nothing
        /// while oldItemId is empty is echoed back instead of producing an empty request.
        /// </summary>
        private string sendTradeRegisterFile(string from, string messageValue, string name, string ssIdType, string ssId, string oldItemId, string segment)
        {
            string[] tradeRegisterMenu = getTradeRegisterMenu();

            string reportdate = "";
            string datefrom = "";
            string dateto = "";

            DateTime currentDate = DateTime.Today;

            // This test runs first and needs exactly eight digits, so "TradeReg1" can't match it.
            // Spaces are removed and the digits are read as ddMMyyyy: "TradeReg 01042024" becomes
            // 01/04/2024. The digits are not checked for being a real date.
            if (System.Text.RegularExpressions.Regex.Match(messageValue.Replace(" ", "").Trim(), "^TradeReg\\d\\d\\d\\d\\d\\d\\d\\d$").Success)
            {
                reportdate = System.Text.RegularExpressions.Regex.Replace(messageValue.Replace(" ", "").Trim(), "^TradeReg(\\d\\d)(\\d\\d)(\\d\\d\\d\\d)$", "$1/$2/$3");
            }
            else if (messageValue == "TradeReg1") //from 01/03/2024 to 31/03/2024
            {

                DateTime fromDate = new DateTime(currentDate.Year, currentDate.Month, 1); //returns the Current Month First day
                // Current calendar month: on 15/02/2024 the range is 01/02/2024 to 29/02/2024.
                DateTime toDate = fromDate.AddMonths(1).AddDays(-1);
                datefrom = ShareProReportAPI.getDateAsReportFormat(fromDate); ;
                dateto = ShareProReportAPI.getDateAsReportFormat(toDate);
            }
            else if (messageValue == "TradeReg2") // from 01/04/2024 to 31/03/2025
            {

                DateTime[] financialYear = getFinancialYear();
                DateTime fromDate = financialYear[0];
                DateTime toDate = financialYear[1];
                datefrom = ShareProReportAPI.getDateAsReportFormat(fromDate);
                dateto = ShareProReportAPI.getDateAsReportFormat(toDate);

            }
            else if (messageValue == "TradeReg3") //from 01/04/2023 to 31/03/2024
            {

                DateTime[] financialYear = getFinancialYear(true);
                DateTime fromDate = financialYear[0];
                DateTime toDate = financialYear[1];
                datefrom = ShareProReportAPI.getDateAsReportFormat(fromDate);
                dateto = ShareProReportAPI.getDateAsReportFormat(toDate);

            }
            else if (messageValue == "TradeReg4") //from 01/04/2022 to 31/03/2023
            {

                // Moved back two years from the default range, matching option 7 of the MTF
                // report.
                DateTime[] financialYear = getFinancialYear();
                DateTime fromDate = financialYear[0].AddYears(-2);
                DateTime toDate = financialYear[1].AddYears(-2);
                datefrom = ShareProReportAPI.getDateAsReportFormat(fromDate);
                dateto = ShareProReportAPI.getDateAsReportFormat(toDate);

            }
            else if (messageValue == "TradeReg5") //custom date
            {
                // Prompts with range wording, since the free-text branch below splits ranges on
                // '-'.
                return sendCustomDateRangeMsg(from, true);
            }
            else if (!string.IsNullOrEmpty(oldItemId)) //somrthing else typed from user
            {
                // Same start-anchored check and '-' split as the MTF parser, so a single date
                // fills both ends.
                if (System.Text.RegularExpressions.Regex.Match(messageValue, "^\\d\\d/\\d\\d/\\d\\d\\d\\d").Success)
                {
                    string[] filterDate = messageValue.Replace(" ", "").Trim().Split('-');
                    datefrom = filterDate[0];
                    dateto = filterDate.Count() > 1 ? filterDate[1] : filterDate[0];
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


            // get the report
            string capturedString = "";

            // A report is requested only when there is a single date or both ends of a range.
            // Otherwise an empty string is returned and nothing is sent.
            if (!string.IsNullOrEmpty(reportdate) || (!string.IsNullOrEmpty(datefrom) && !string.IsNullOrEmpty(dateto)))
            {
                string id = ssId.Trim();

                ShareProReportAPI api = new ShareProReportAPI();
                api.report = "tradereg";
                api.ucc = id;
                api.segment = segment;
                // date and the range are each set only when present, so the request carries just
                // the form that was chosen.
                if (!string.IsNullOrEmpty(reportdate))
                    api.date = reportdate;

                if (!string.IsNullOrEmpty(datefrom) && !string.IsNullOrEmpty(dateto))
                {
                    api.datefrom = datefrom;
                    api.dateto = dateto;
                }
                api.outputto = "pdf";

                api.GetReport();

                if (api.success && !string.IsNullOrEmpty(api.filename) && !string.IsNullOrEmpty(api.filedata))
                {

                    var waMessage = new WhatsappMessage();
                    // set page headers
                    waMessage.to = from;

                    // Send document
                    waMessage.type = "document";
                    waMessage.media.filecontent = api.filedata;
                    var date = !string.IsNullOrEmpty(reportdate) ? reportdate : datefrom + "-" + dateto;
                    waMessage.media.caption = "Here is your *Trade Register* for " + date + ", UCC: " + ssId + ". " + getDocumentNote() + " " + getDocumentPasswordNote();
                    waMessage.media.filename = api.filename;
                    capturedString = waMessage.SendMessage();
                    return capturedString;
                }
                else if (!api.success && !string.IsNullOrEmpty(api.message))
                {
                    var waMessage = new WhatsappMessage();
                    waMessage.to = from;
                    waMessage.type = "text";
                    // The trade register's no-data reply speaks of trades rather than data.
                    waMessage.text.body = "No trades are found..";
                    return waMessage.SendMessage();
                }
                else
                {
                    return sendServerUnavailableMsg(from);
                }
            }
            else return capturedString;

        }

        /// <summary>
        /// Requests the summary statement by UCC alone, with no date or segment, and sends it the
        /// same way as the other reports.
        /// </summary>
        private string sendSummaryStatement(string from, string name, string ssIdType, string ssId)
        {
            string id = ssId.Trim();

            ShareProReportAPI api = new ShareProReportAPI();
            api.report = "summarystatment";
            api.ucc = id;
            api.outputto = "pdf";

            api.GetReport();

            if (api.success && !string.IsNullOrEmpty(api.filename) && !string.IsNullOrEmpty(api.filedata))
            {

                var waMessage = new WhatsappMessage();
                // set page headers
                waMessage.to = from;

                // send the document
                waMessage.type = "document";
                waMessage.media.filecontent = api.filedata;
                waMessage.media.caption = "Here is your *Summary Statement* Report, UCC: " + ssId + ". " + getDocumentNote() + " " + getDocumentPasswordNote();
                waMessage.media.filename = api.filename;
                return waMessage.SendMessage();
            }
            else if (!api.success && !string.IsNullOrEmpty(api.message))
            {
                var waMessage = new WhatsappMessage();
                waMessage.to = from;
                waMessage.type = "text";
                waMessage.text.body = "No data are found..";
                return waMessage.SendMessage();
            }
            else
            {
                return sendServerUnavailableMsg(from);
            }

        }



        /// <summary>
        /// Single-date net positions by segment. NetPosition1 is today, NetPosition2 is yesterday,
        /// and NetPosition3 prompts without range wording. A typed reply must be an exact
        /// dd/MM/yyyy date and is read only when oldItemId is set; any other text is echoed back.
        /// </summary>
        private string sendNetPositionFile(string from, string messageValue, string name, string ssIdType, string ssId, string oldItemId, string segment)
        {
            string reportdate = "";

            DateTime currentDate = DateTime.Today;

            if (messageValue == "NetPosition1")
            {
                reportdate = ShareProReportAPI.getDateAsReportFormat(currentDate);
            }
            else if (messageValue == "NetPosition2")
            {
                reportdate = ShareProReportAPI.getDateAsReportFormat(currentDate.AddDays(-1));
            }
            else if (messageValue == "NetPosition3") // Custom date
            {
                return sendCustomDateRangeMsg(from);
            }
            else if (!string.IsNullOrEmpty(oldItemId)) //somrthing else typed from user
            {
                if (System.Text.RegularExpressions.Regex.Match(messageValue.Trim(), "^\\d\\d/\\d\\d/\\d\\d\\d\\d$").Success)
                {
                    reportdate = messageValue.Trim();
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


            // get the report
            string capturedString = "";
            // Every path that reaches here has set reportdate, so the empty return below is only a
            // guard.
            if (!string.IsNullOrEmpty(reportdate))
            {
                string id = ssId.Trim();

                ShareProReportAPI api = new ShareProReportAPI();
                api.report = "netposition";
                api.ucc = id;
                api.segment = segment;
                api.date = reportdate;
                api.outputto = "pdf";

                api.GetReport();

                if (api.success && !string.IsNullOrEmpty(api.filename) && !string.IsNullOrEmpty(api.filedata))
                {

                    WhatsappMessage waMessage = new WhatsappMessage();
                    // set page headers
                    waMessage.to = from;

                    // Send document
                    waMessage.type = "document";
                    waMessage.media.filecontent = api.filedata;
                    var date = reportdate;
                    waMessage.media.caption = "Here is your *Net Positions* for " + date + ", UCC: " + ssId + ". " + getDocumentNote() + " " + getDocumentPasswordNote();
                    waMessage.media.filename = api.filename;
                    capturedString = waMessage.SendMessage();

                    return capturedString;
                }
                else if (!api.success && !string.IsNullOrEmpty(api.message))
                {
                    // Here the no-data reply goes through sendTextMsg instead of a hand-built
                    // WhatsappMessage.
                    return sendTextMsg(from, "No data was found for the report");

                }
                else
                {
                    return sendServerUnavailableMsg(from);
                }

            }
            else return capturedString;

        }

        /// <summary>
        /// Fixed sentence placed after every document caption in this class.
        /// </summary>
        private string getDocumentNote()
        {
            return "Please review the document and let us know if you have any questions.";
        }

        /// <summary>
        /// Returns the PAN note only when true; each call in this class uses the default false, so
        /// it adds an empty string.
        /// </summary>
        private string getDocumentPasswordNote(bool isPwdProtected = false)
        {
            return isPwdProtected ? "_The attached document will require your PAN Number to open_." : "";
        }

        private string sendDocumentPasswordNote(string from)
        {
            // Sends whatever getDocumentPasswordNote returns for its default argument.
            return sendTextMsg(from, getDocumentPasswordNote());
        }
    }
}
