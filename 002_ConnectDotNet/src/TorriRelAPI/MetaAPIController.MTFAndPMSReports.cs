/*
 * Turns a user's menu choice or typed date into a report request and sends the result back as a
 * document or a short text. Each report method reads messageValue to pick a date or a date range.
 * It then fills a fresh ShareProReportAPI with a report name, the trimmed ssId as ucc and the
 * dates, and calls GetReport. Only after that call does it read success, filename, filedata and
 * message. A usable file goes out as a document message with a caption, a failure that carries a
 * message gets a "no data" text, and anything else falls back to sendServerUnavailableMsg. No
 * state is kept between calls, and each method returns the string produced by SendMessage.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Mail;
using System.Runtime.Serialization.Json;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.Security;

namespace Connect_DotNet.TorriRelAPI
{
    public partial class MetaAPIController : System.Web.Http.ApiController
    {
        /// <summary>
        /// This is the shared fallback reply for a report call that gives neither a usable file nor
        /// an error message. sendContractNoteMenu also sends it when its JSON comes back blank. The
        /// caller receives SendMessage's return value.
        /// </summary>
        private string sendServerUnavailableMsg(string from)
        {
            WhatsappMessage wm = new WhatsappMessage();
            wm.to = from;
            wm.type = "text";
            wm.text.body = "Sorry, looks like our server is unavailable to serve your request. Please try again later.";
            return wm.SendMessage();
        }

        //contract note via wa
        private string sendContractNoteFile(string from, string messageValue, string name, string ssIdType, string ssId, string oldItemId)
        {
            // Three reply forms are accepted: a list id of "CNote" plus eight digits, the literal
            // "CNote2" asking for a custom date, or, when oldItemId is set, typed text starting
            // with dd/MM/yyyy. Any other input is echoed back to the user by name, and no report
            // is requested.
            string date = "";
            // Spaces are removed and the value trimmed before matching, so "CNote 1234 5678" also
            // qualifies. The "$" anchor rejects anything after the eight digits.
            if (Regex.Match(messageValue.Replace(" ", "").Trim(), "^CNote\\d\\d\\d\\d\\d\\d\\d\\d$").Success)
            {
                // The digits are regrouped as dd/MM/yyyy without any date validation. For example,
                // "CNote12345678" becomes "12/34/5678" and is sent as the report date as it
                // stands.
                date = Regex.Replace(messageValue.Replace(" ", "").Trim(), "^CNote(\\d\\d)(\\d\\d)(\\d\\d\\d\\d)$", "$1/$2/$3");
            }
            else if (messageValue == "CNote2") // other date
            {
                // This branch is reached only for the exact id "CNote2", compared without removing
                // spaces. It sends the custom-date prompt and requests no report.
                return sendCustomDateRangeMsg(from, false);
            }
            else if (!string.IsNullOrEmpty(oldItemId) && Regex.Match(messageValue.Replace(" ", "").Trim(), "^\\d\\d/\\d\\d/\\d\\d\\d\\d").Success)
            {//if customdate is old and given
                // The typed-date regex has no end anchor, so text such as two dd/MM/yyyy values
                // joined by "-" also matches. Spaces are removed before the split on "-", so only
                // the first date is kept and any separator spacing disappears.
                string[] dtStrarr = messageValue.Replace(" ", "").Trim().Split('-');
                date = dtStrarr[0];
            }            
            else
            {   
                // Unrecognized input makes no report call and returns the echo message's id.
                return sendTextMsg(from, "Dear " + name + ", the message you entered is: " + messageValue);
            }

            string response = "";
            if (!string.IsNullOrEmpty(date))
            {
                string ucc = ssId.Trim();
                ShareProReportAPI sharePro = new ShareProReportAPI();
                sharePro.report = "contract";
                sharePro.ucc = ucc;
                if (!string.IsNullOrEmpty(date)) sharePro.date = date;
                sharePro.outputto = "pdf"; //pdf & file
                // Report name, ucc, date and output type must all be set before GetReport. The
                // success, filename, filedata, message and fileList members read below are checked
                // only after this call.
                sharePro.GetReport();
                // A file is accepted when filedata is present and either success is set or a
                // filename came back. This is looser than most report methods below, which need
                // success and filename together.
                if ((sharePro.success || !string.IsNullOrEmpty(sharePro.filename)) && !string.IsNullOrEmpty(sharePro.filedata))
                {
                    // With a non-empty fileList, each entry is sent as its own document. The
                    // SendMessage results are joined with CRLF and returned at the end of the
                    // method. The single-file branch instead returns at once.
                    if (sharePro.fileList != null && sharePro.fileList.Count > 0)
                    {
                        foreach (var item in sharePro.fileList)
                        {
                            WhatsappMessage wm = new WhatsappMessage();
                            wm.to = from;
                            wm.type = "document";
                            wm.media.filecontent = item.filedata;
                            // Every document shares one caption built from the same date and ssId.
                            // getDocumentPasswordNote receives true here, while every other report
                            // in this file passes false.
                            wm.media.caption = "Here is your *Contract Note* for " + date + ", UCC: " + ssId +". "+ getDocumentNote()+ " " + getDocumentPasswordNote(true);
                            wm.media.filename = item.filename;
                            response = response + wm.SendMessage() + "\r\n";
                        }
                    }
                    else
                    {
                        WhatsappMessage wm = new WhatsappMessage();
                        wm.to = from;
                        wm.type = "document";
                        wm.media.filecontent = sharePro.filedata;
                        wm.media.caption = "Here is your *Contract Note* for " + date + ", UCC: " + ssId + ". " + getDocumentNote() + " " + getDocumentPasswordNote(true);
                        wm.media.filename = sharePro.filename;
                        response = wm.SendMessage();
                        return response;
                    }
                }
                else
                {
                    // A failure that carries a message is answered as "no note for this date". A
                    // failure without a message, or a success with empty filedata, gets the
                    // server-unavailable text instead.
                    if (!sharePro.success && !string.IsNullOrEmpty(sharePro.message))
                    {
                        WhatsappMessage wm = new WhatsappMessage();
                        wm.to = from;
                        wm.type = "text";
                        wm.text.body = "Sorry, no *Contract Note* has been issued to you for the given date";
                        return wm.SendMessage();
                    }
                    return sendServerUnavailableMsg(from);
                }
            }
            return response;
        }


        /// <summary>
        /// Requests the "mtfclientstock" report for today with no menu input. The request fields
        /// and reply branches are the same as those used by sendMTFCollateralFundedReport.
        /// </summary>
        private string sendMTFCollateralFundedReportAsOnToday(string from, string name, string ssId)
        {
            string date = "";
            DateTime dtNow = DateTime.Today;
            // DateTime.Today has no time part, so .Date leaves it unchanged. The formatted string
            // is both sent as the report date and shown in the caption.
            date = ShareProReportAPI.getDateAsReportFormat(dtNow.Date);
          
            string response = "";
            string ucc = ssId.Trim();
            ShareProReportAPI sharePro = new ShareProReportAPI();
            sharePro.report = "mtfclientstock";
            sharePro.ucc = ucc;
            sharePro.date = date;
            sharePro.outputto = "pdf"; //pdf & file
            sharePro.GetReport();
            // All three of success, filename and filedata must hold. A successful call with an
            // empty filename still falls to the error branch.
            if (sharePro.success && !string.IsNullOrEmpty(sharePro.filename) && !string.IsNullOrEmpty(sharePro.filedata))
            {
                WhatsappMessage wm = new WhatsappMessage();
                wm.to = from;
                wm.type = "document";
                wm.media.filecontent = sharePro.filedata;
                wm.media.caption = "Here is your *Details of the Collaterals deposited and Stocks Funded* for " + date + ", UCC: " + ssId + ". " + getDocumentNote() + " " + getDocumentPasswordNote(false);
                wm.media.filename = sharePro.filename;
                response = wm.SendMessage();
                return response;
            }
            else
            {
                // "No data" is sent only when the call failed and returned a message. Any other
                // miss, including success without a file, ends with the server-unavailable text.
                if (!sharePro.success && !string.IsNullOrEmpty(sharePro.message))
                {
                    WhatsappMessage wm = new WhatsappMessage();
                    wm.to = from;
                    wm.type = "text";
                    wm.text.body = "No data was found for the report";
                    return wm.SendMessage();
                }
                return sendServerUnavailableMsg(from);
            }
        }

        /// <summary>
        /// Handles replies for the "mtfclientstock" report. The choice is read from the digit after
        /// the prefix: 1, 2 or 3. A typed date is read only when oldItemId is set.
        /// </summary>
        private string sendMTFCollateralFundedReport(string from, string messageValue, string name, string ssId, string oldItemId)
        {
            // "prefix + 1" concatenates the digit to the string, so an option is recognized only
            // when messageValue equals what getFirstChars returns for length 9 with that digit
            // appended.
            String prefix = WhatsappMessage.getFirstChars(messageValue, 9);

            string date = "";
            DateTime dtNow = DateTime.Today;
            if (messageValue == prefix + 1)
            {
                date = ShareProReportAPI.getDateAsReportFormat(dtNow); //as on today
            }
            else if (messageValue == prefix + 2)
            {
                // AddDays(-1) gives the previous calendar day. Weekends and holidays are not
                // skipped.
                date = ShareProReportAPI.getDateAsReportFormat(dtNow.AddDays(-1)); // As on yesterday
            }
            else if (messageValue == prefix + 3)//other date
            {
                // The custom-date option returns the prompt's id and requests no report.
                return sendCustomDateRangeMsg(from, false);
            }          
            else if (!string.IsNullOrEmpty(oldItemId))
            {
                //as on dd/MM/yyyy
                var match = Regex.Match(messageValue, "^\\d\\d/\\d\\d/\\d\\d\\d\\d");
                // match.Value keeps only the ten matched characters, so trailing text after the
                // date is dropped. Input that does not start with dd/MM/yyyy gets the format hint
                // and no report call.
                if (match.Success) date = match.Value;
                else return sendTextMsg(from, "Wrong date format entered! the message you entered is: " + messageValue + ". \n\nPlease enter 'dd/MM/yyyy' format.");
            }

            // If no option matches and oldItemId is empty, date stays empty, and the report below
            // is still requested with that empty date.
            string response = "";
            string ucc = ssId.Trim();
            ShareProReportAPI sharePro = new ShareProReportAPI();
            sharePro.report = "mtfclientstock";
            sharePro.ucc = ucc;
            sharePro.date = date;
            sharePro.outputto = "pdf"; //pdf & file
            sharePro.GetReport();
            // This uses the same strict three-part test as the today-only method, and the failure
            // replies below are the same.
            if (sharePro.success && !string.IsNullOrEmpty(sharePro.filename) && !string.IsNullOrEmpty(sharePro.filedata))
            {
                WhatsappMessage wm = new WhatsappMessage();
                wm.to = from;
                wm.type = "document";
                wm.media.filecontent = sharePro.filedata;
                wm.media.caption = "Here is your *Details of the Collaterals deposited and Stocks Funded* for " + date + ", UCC: " + ssId + ". " + getDocumentNote() + " " + getDocumentPasswordNote(false);
                wm.media.filename = sharePro.filename;
                response = wm.SendMessage();
                return response;
            }
            else
            {
                // Only a failed call with a message gets the "no data" text. Every other miss
                // falls through to the server-unavailable reply.
                if (!sharePro.success && !string.IsNullOrEmpty(sharePro.message))
                {
                    WhatsappMessage wm = new WhatsappMessage();
                    wm.to = from;
                    wm.type = "text";
                    wm.text.body = "No data was found for the report";
                    return wm.SendMessage();
                }
                return sendServerUnavailableMsg(from);
            }
        }


        /// <summary>
        /// Handles replies for the "pmsportfoliosum" report. Only two options exist here: 1 uses
        /// today, and 2 sends the custom-date prompt. A typed dd/MM/yyyy reply is read only when
        /// oldItemId is set.
        /// </summary>
        private string sendPMSPortfolioSummary(string from, string messageValue, string name, string ssId, string oldItemId)
        {
            // Length 13 is passed here and in sendPMSPortfolioBill, and 9 in the other menu
            // methods. The digit compared is the one appended to whatever getFirstChars returns
            // for this length.
            String prefix = WhatsappMessage.getFirstChars(messageValue, 13);

            string date = "";
            DateTime dtNow = DateTime.Today;
            if (messageValue == prefix + 1)//today
            {
                date = ShareProReportAPI.getDateAsReportFormat(dtNow);
            }
            else if (messageValue == prefix + 2)//other
            {
                return sendCustomDateRangeMsg(from, false);
            }           
            else if (!string.IsNullOrEmpty(oldItemId))
            {
                //as on dd/MM/yyyy
                var match = Regex.Match(messageValue, "^\\d\\d/\\d\\d/\\d\\d\\d\\d");
                // As in the other date-driven methods, only the leading dd/MM/yyyy is kept. A
                // non-matching reply returns the format hint without calling the report.
                if (match.Success) date = match.Value;
                else return sendTextMsg(from, "Wrong date format entered! the message you entered is: " + messageValue + ". \n\nPlease enter 'dd/MM/yyyy' format.");
            }

            string response = "";
            string ucc = ssId.Trim();
            ShareProReportAPI sharePro = new ShareProReportAPI();
            sharePro.report = "pmsportfoliosum";
            sharePro.ucc = ucc;
            sharePro.date = date;
            sharePro.outputto = "pdf"; //pdf & file
            sharePro.GetReport();
            // Either success or a filename opens this branch, and filedata is checked inside it.
            // Both miss paths send identical replies, so the outcome equals one test of (success
            // or filename) and filedata.
            if (sharePro.success || !string.IsNullOrEmpty(sharePro.filename))
            {
                if (!string.IsNullOrEmpty(sharePro.filedata))
                {
                    WhatsappMessage wm = new WhatsappMessage();
                    wm.to = from;
                    wm.type = "document";
                    wm.media.filecontent = sharePro.filedata;
                    wm.media.caption = "Here is your *PMS Portfolio Summary* for " + date + ", UCC: " + ssId + ". " + getDocumentNote() + " " + getDocumentPasswordNote(false);
                    wm.media.filename = sharePro.filename;
                    response = wm.SendMessage();
                    return response;
                }
                else
                {
                    // This is reached when the outer test passed but filedata is empty. A
                    // successful call with no data therefore ends in the server-unavailable text.
                    if (!sharePro.success && !string.IsNullOrEmpty(sharePro.message))
                    {
                        WhatsappMessage wm = new WhatsappMessage();
                        wm.to = from;
                        wm.type = "text";
                        wm.text.body = "No data was found for the report";
                        return wm.SendMessage();
                    }
                    return sendServerUnavailableMsg(from);
                }
            }
            else
            {
                // This is the outer failure path. The replies are the same as in the inner branch
                // above.
                if (!sharePro.success && !string.IsNullOrEmpty(sharePro.message))
                {
                    WhatsappMessage wm = new WhatsappMessage();
                    wm.to = from;
                    wm.type = "text";
                    wm.text.body = "No data was found for the report";
                    return wm.SendMessage();
                }
                return sendServerUnavailableMsg(from);
            }
        }

        /// <summary>
        /// Handles replies for the "pmsholding" report. Option 1 uses today, 2 the previous
        /// calendar day, and 3 the custom-date prompt. Otherwise a typed dd/MM/yyyy is read when
        /// oldItemId is set.
        /// </summary>
        private string sendPMSHoldingStatement(string from, string messageValue, string name, string ssId, string oldItemId)
        {
            String prefix = WhatsappMessage.getFirstChars(messageValue, 9);

            string date = "";
            DateTime dtNow = DateTime.Today;
            if (messageValue == prefix + 1)//current date
            {
                date = ShareProReportAPI.getDateAsReportFormat(dtNow);
            }
            else if (messageValue == prefix + 2) //Holding Positions as on T-1
            {
                date = ShareProReportAPI.getDateAsReportFormat(dtNow.AddDays(-1));
            }
            else if (messageValue == prefix + 3) //other
            {
                return sendCustomDateRangeMsg(from, false);
            }            
            else if (!string.IsNullOrEmpty(oldItemId))
            {
                //as on dd/MM/yyyy
                var match = Regex.Match(messageValue, "^\\d\\d/\\d\\d/\\d\\d\\d\\d");
                // Only the matched ten characters become the date. With no matching option and an
                // empty oldItemId, the date stays empty and the request is still made.
                if (match.Success) date = match.Value;
                else return sendTextMsg(from, "Wrong date format entered! the message you entered is: " + messageValue + ". \n\nPlease enter 'dd/MM/yyyy' format.");
            }

            string response = "";
            string ucc = ssId.Trim();
            ShareProReportAPI sharePro = new ShareProReportAPI();
            sharePro.report = "pmsholding";
            sharePro.ucc = ucc;
            sharePro.date = date;
            sharePro.outputto = "pdf"; //pdf & file
            sharePro.GetReport();
            // success, filename and filedata are all required before the document is sent.
            if (sharePro.success && !string.IsNullOrEmpty(sharePro.filename) && !string.IsNullOrEmpty(sharePro.filedata))
            {
                WhatsappMessage wm = new WhatsappMessage();
                wm.to = from;
                wm.type = "document";
                wm.media.filecontent = sharePro.filedata;
                wm.media.caption = "Here is your *PMS Holding Statement* for " + date + ", UCC: " + ssId + ". " + getDocumentNote() + " " + getDocumentPasswordNote(false);
                wm.media.filename = sharePro.filename;
                response = wm.SendMessage();
                return response;
            }
            else
            {
                if (!sharePro.success && !string.IsNullOrEmpty(sharePro.message))
                {
                    WhatsappMessage wm = new WhatsappMessage();
                    wm.to = from;
                    wm.type = "text";
                    wm.text.body = "No data was found for the report";
                    return wm.SendMessage();
                }
                return sendServerUnavailableMsg(from);
            }
        }

        /// <summary>
        /// The option handling matches sendPMSHoldingStatement, with 1 for today, 2 for the
        /// previous calendar day and 3 for the prompt, but this method requests
        /// "mtftradeconfirmation".
        /// </summary>
        private string sendMTFTradeConfirmationReport(string from, string messageValue, string name, string ssId, string oldItemId)
        {
            String prefix = WhatsappMessage.getFirstChars(messageValue, 9);

            string date = "";
            DateTime dtNow = DateTime.Today;
            if (messageValue == prefix + 1) //today
            {
                date = ShareProReportAPI.getDateAsReportFormat(dtNow);
            }
            else if (messageValue == prefix + 2) //yesterday
            {
                date = ShareProReportAPI.getDateAsReportFormat(dtNow.AddDays(-1));
            }
            else if (messageValue == prefix + 3) //other date
            {
                return sendCustomDateRangeMsg(from, false);
            }           
            else if (!string.IsNullOrEmpty(oldItemId))
            {
                //as on dd/MM/yyyy
                var match = Regex.Match(messageValue, "^\\d\\d/\\d\\d/\\d\\d\\d\\d");
                // A typed reply is only considered when oldItemId is non-empty, and only its
                // leading dd/MM/yyyy is used.
                if (match.Success) date = match.Value;
                else return sendTextMsg(from, "Wrong date format entered! the message you entered is: " + messageValue + ". \n\nPlease enter 'dd/MM/yyyy' format.");
            }

            string response = "";
            string ucc = ssId.Trim();
            ShareProReportAPI sharePro = new ShareProReportAPI();
            sharePro.report = "mtftradeconfirmation";
            sharePro.ucc = ucc;
            sharePro.date = date;
            sharePro.outputto = "pdf"; //pdf & file
            sharePro.GetReport();
            // The strict test applies: success and a filename and filedata, or the reply falls to
            // the error branch.
            if (sharePro.success && !string.IsNullOrEmpty(sharePro.filename) && !string.IsNullOrEmpty(sharePro.filedata))
            {
                WhatsappMessage wm = new WhatsappMessage();
                wm.to = from;
                wm.type = "document";
                wm.media.filecontent = sharePro.filedata;
                wm.media.caption = "Here is your *MTF Trade Confirmation* for " + date + ", UCC: " + ssId + ". " + getDocumentNote() + " " + getDocumentPasswordNote(false);
                wm.media.filename = sharePro.filename;
                response = wm.SendMessage();
                return response;
            }
            else
            {
                if (!sharePro.success && !string.IsNullOrEmpty(sharePro.message))
                {
                    WhatsappMessage wm = new WhatsappMessage();
                    wm.to = from;
                    wm.type = "text";
                    wm.text.body = "No data was found for the report";
                    return wm.SendMessage();
                }
                return sendServerUnavailableMsg(from);
            }
        }

        /// <summary>
        /// Requests the "pmssebi" report with only ucc and output type set. No date is sent, so the
        /// caption shows just the UCC.
        /// </summary>
        private string sendPMSSEBIClientReport(string from, string name, string ssId)
        {
          
            string response = "";
            string ucc = ssId.Trim();
            ShareProReportAPI sharePro = new ShareProReportAPI();
            sharePro.report = "pmssebi";
            sharePro.ucc = ucc;           
            sharePro.outputto = "pdf"; //pdf & file
            sharePro.GetReport();
            // This uses the same nested test as sendPMSPortfolioSummary: success or a filename
            // first, then filedata. Both failure paths give the same replies.
            if (sharePro.success || !string.IsNullOrEmpty(sharePro.filename))
            {
                if (!string.IsNullOrEmpty(sharePro.filedata))
                {
                    WhatsappMessage wm = new WhatsappMessage();
                    wm.to = from;
                    wm.type = "document";
                    wm.media.filecontent = sharePro.filedata;
                    wm.media.caption = "Here is your *PMS SEBI Client Report* for UCC: " + ssId + ". " + getDocumentNote() + " " + getDocumentPasswordNote(false);
                    wm.media.filename = sharePro.filename;
                    response = wm.SendMessage();
                    return response;
                }
                else
                {
                    if (!sharePro.success && !string.IsNullOrEmpty(sharePro.message))
                    {
                        WhatsappMessage wm = new WhatsappMessage();
                        wm.to = from;
                        wm.type = "text";
                        wm.text.body = "No data was found for the report";
                        return wm.SendMessage();
                    }
                    return sendServerUnavailableMsg(from);
                }
            }
            else
            {
                if (!sharePro.success && !string.IsNullOrEmpty(sharePro.message))
                {
                    WhatsappMessage wm = new WhatsappMessage();
                    wm.to = from;
                    wm.type = "text";
                    wm.text.body = "No data was found for the report";
                    return wm.SendMessage();
                }
                return sendServerUnavailableMsg(from);
            }
        }

        /// <summary>
        /// Range-based report. Options 1 to 5 take their bounds from
        /// GetPreviousQuarterStartAndEndDate, GetQuarterStartAndEndDate, getFinancialYear(false),
        /// getFinancialYear(true), and getFinancialYear(false) shifted back two years. There is no
        /// typed-date or custom-prompt branch, so any other reply leaves both dates empty.
        /// </summary>
        private string sendPMSFinalAccounts(string from, string messageValue, string name, string ssId)
        {
            String prefix = WhatsappMessage.getFirstChars(messageValue, 9);

            string datefrom = "";
            string dateto = "";
            
            DateTime dtNow = DateTime.Today;
            if (messageValue == prefix + 1) //last quarter
            {
                (DateTime firstDateOfPreviousQuarter, DateTime endDateOfPreviousQuarter) = GetPreviousQuarterStartAndEndDate(dtNow);
                // The quarter bounds use an explicit "dd/MM/yyyy" with InvariantCulture, which
                // keeps "/" as a literal whatever the server culture. The financial-year bounds
                // below go through getDateAsReportFormat instead, so the two paths may format
                // differently.
                datefrom = firstDateOfPreviousQuarter.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                dateto = endDateOfPreviousQuarter.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (messageValue == prefix + 2) //current quarter
            {
                (DateTime firstDateOfCurrentQuarter, DateTime endDateOfCurrentQuarter) = GetQuarterStartAndEndDate(dtNow);
                datefrom = firstDateOfCurrentQuarter.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                dateto = endDateOfCurrentQuarter.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (messageValue == prefix + 3) //current fy dates
            {
                // Element 0 of the returned array is used as the start and element 1 as the end of
                // the range.
                DateTime[] dates = getFinancialYear(false);
                DateTime fromDate = dates[0];
                DateTime endDate = dates[1];
                datefrom = ShareProReportAPI.getDateAsReportFormat(fromDate);
                dateto = ShareProReportAPI.getDateAsReportFormat(endDate);
            }
            else if (messageValue == prefix + 4) //last fy dates
            {
                DateTime[] dates= getFinancialYear(true);
                DateTime fromDate = dates[0];
                DateTime endDate = dates[1];
                datefrom = ShareProReportAPI.getDateAsReportFormat(fromDate);
                dateto = ShareProReportAPI.getDateAsReportFormat(endDate);
            }
            else if (messageValue == prefix + 5) //last2 fy dates
            {
                // Option 5 starts from the same bounds as option 3 and moves both back with
                // AddYears(-2). AddYears keeps month and day, except that 29 February becomes 28
                // February in a non-leap target year.
                DateTime[] dates = getFinancialYear(false);
                DateTime fromDate = dates[0].AddYears(-2);
                DateTime endDate = dates[1].AddYears(-2);
                datefrom = ShareProReportAPI.getDateAsReportFormat(fromDate);
                dateto = ShareProReportAPI.getDateAsReportFormat(endDate);
            }
          

            // If no option matched, datefrom and dateto are both empty and are still sent. The
            // caption would then read "for -".
            string response = "";
            string ucc = ssId.Trim();
            ShareProReportAPI sharePro = new ShareProReportAPI();
            sharePro.report = "pmsfinalac";
            sharePro.ucc = ucc;
            sharePro.datefrom = datefrom;
            sharePro.dateto = dateto;
         
            sharePro.outputto = "pdf"; //pdf & file
            sharePro.GetReport();
            // The strict three-part test applies. The caption joins the range as datefrom + "-" +
            // dateto.
            if (sharePro.success && !string.IsNullOrEmpty(sharePro.filename) && !string.IsNullOrEmpty(sharePro.filedata))
            {
                WhatsappMessage wm = new WhatsappMessage();
                wm.to = from;
                wm.type = "document";
                wm.media.filecontent = sharePro.filedata;
                wm.media.caption = "Here is your *PMS Final Accounts* for " + datefrom + "-" + dateto + ", UCC: " + ssId + ". " + getDocumentNote() + " " + getDocumentPasswordNote(false);
                wm.media.filename = sharePro.filename;
                response = wm.SendMessage();
                return response;
            }
            else
            {
                if (!sharePro.success && !string.IsNullOrEmpty(sharePro.message))
                {
                    WhatsappMessage wm = new WhatsappMessage();
                    wm.to = from;
                    wm.type = "text";
                    wm.text.body = "No data was found for the report";
                    return wm.SendMessage();
                }
                return sendServerUnavailableMsg(from);
            }
        }

        /// <summary>
        /// Same five-option range table as sendPMSFinalAccounts, with the prefix length 9, but this
        /// method requests the "pmsledger" report.
        /// </summary>
        private string sendPMSLedgers(string from, string messageValue, string name, string ssId)
        {
            String prefix = WhatsappMessage.getFirstChars(messageValue, 9);

            string datefrom = "";
            string dateto = "";

            DateTime dtNow = DateTime.Today;
            if (messageValue == prefix + 1) //last quarter
            {
                (DateTime firstDateOfPreviousQuarter, DateTime endDateOfPreviousQuarter) = GetPreviousQuarterStartAndEndDate(dtNow);
                // The quarter options are formatted with InvariantCulture "dd/MM/yyyy", while
                // options 3 to 5 use getDateAsReportFormat.
                datefrom = firstDateOfPreviousQuarter.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                dateto = endDateOfPreviousQuarter.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (messageValue == prefix + 2) //current quarter
            {
                (DateTime firstDateOfCurrentQuarter, DateTime endDateOfCurrentQuarter) = GetQuarterStartAndEndDate(dtNow);
                datefrom = firstDateOfCurrentQuarter.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                dateto = endDateOfCurrentQuarter.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (messageValue == prefix + 3) //current fy dates
            {
                DateTime[] dates = getFinancialYear(false);
                DateTime fromDate = dates[0];
                DateTime endDate = dates[1];
                datefrom = ShareProReportAPI.getDateAsReportFormat(fromDate);
                dateto = ShareProReportAPI.getDateAsReportFormat(endDate);
            }
            else if (messageValue == prefix + 4) //last fy dates
            {
                DateTime[] dates = getFinancialYear(true);
                DateTime fromDate = dates[0];
                DateTime endDate = dates[1];
                datefrom = ShareProReportAPI.getDateAsReportFormat(fromDate);
                dateto = ShareProReportAPI.getDateAsReportFormat(endDate);
            }
            else if (messageValue == prefix + 5) //last2 fy dates
            {
                // "Two years back" reuses the current bounds from getFinancialYear(false) rather
                // than calling it with true.
                DateTime[] dates = getFinancialYear(false);
                DateTime fromDate = dates[0].AddYears(-2);
                DateTime endDate = dates[1].AddYears(-2);
                datefrom = ShareProReportAPI.getDateAsReportFormat(fromDate);
                dateto = ShareProReportAPI.getDateAsReportFormat(endDate);
            }


            string response = "";
            string ucc = ssId.Trim();
            ShareProReportAPI sharePro = new ShareProReportAPI();
            sharePro.report = "pmsledger";
            sharePro.ucc = ucc;
            sharePro.datefrom = datefrom;
            sharePro.dateto = dateto;

            sharePro.outputto = "pdf"; //pdf & file
            sharePro.GetReport();
            // Only success with both a filename and filedata sends the document.
            if (sharePro.success && !string.IsNullOrEmpty(sharePro.filename) && !string.IsNullOrEmpty(sharePro.filedata))
            {
                WhatsappMessage wm = new WhatsappMessage();
                wm.to = from;
                wm.type = "document";
                wm.media.filecontent = sharePro.filedata;
                wm.media.caption = "Here is your *PMS Ledgers* for " + datefrom + "-" + dateto + ", UCC: " + ssId + ". " + getDocumentNote() + " " + getDocumentPasswordNote(false);
                wm.media.filename = sharePro.filename;
                response = wm.SendMessage();
                return response;
            }
            else
            {
                if (!sharePro.success && !string.IsNullOrEmpty(sharePro.message))
                {
                    WhatsappMessage wm = new WhatsappMessage();
                    wm.to = from;
                    wm.type = "text";
                    wm.text.body = "No data was found for the report";
                    return wm.SendMessage();
                }
                return sendServerUnavailableMsg(from);
            }
        }

        /// <summary>
        /// Same five range options as sendPMSFinalAccounts, but with the prefix length 13, and the
        /// request is for "pmsbill".
        /// </summary>
        private string sendPMSPortfolioBill(string from, string messageValue, string name, string ssId)
        {
            String prefix = WhatsappMessage.getFirstChars(messageValue, 13);

            string datefrom = "";
            string dateto = "";

            DateTime dtNow = DateTime.Today;
            if (messageValue == prefix + 1) //last quarter
            {
                (DateTime firstDateOfPreviousQuarter, DateTime endDateOfPreviousQuarter) = GetPreviousQuarterStartAndEndDate(dtNow);
                datefrom = firstDateOfPreviousQuarter.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                dateto = endDateOfPreviousQuarter.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (messageValue == prefix + 2) //current quarter
            {
                (DateTime firstDateOfCurrentQuarter, DateTime endDateOfCurrentQuarter) = GetQuarterStartAndEndDate(dtNow);
                datefrom = firstDateOfCurrentQuarter.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                dateto = endDateOfCurrentQuarter.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (messageValue == prefix + 3) //current fy dates
            {
                DateTime[] dates = getFinancialYear(false);
                DateTime fromDate = dates[0];
                DateTime endDate = dates[1];
                datefrom = ShareProReportAPI.getDateAsReportFormat(fromDate);
                dateto = ShareProReportAPI.getDateAsReportFormat(endDate);
            }
            else if (messageValue == prefix + 4) //last fy dates
            {
                DateTime[] dates = getFinancialYear(true);
                DateTime fromDate = dates[0];
                DateTime endDate = dates[1];
                datefrom = ShareProReportAPI.getDateAsReportFormat(fromDate);
                dateto = ShareProReportAPI.getDateAsReportFormat(endDate);
            }
            else if (messageValue == prefix + 5) //last2 fy dates
            {
                // Both bounds shift by exactly two years from the current range, keeping the range
                // length apart from leap-day adjustment.
                DateTime[] dates = getFinancialYear(false);
                DateTime fromDate = dates[0].AddYears(-2);
                DateTime endDate = dates[1].AddYears(-2);
                datefrom = ShareProReportAPI.getDateAsReportFormat(fromDate);
                dateto = ShareProReportAPI.getDateAsReportFormat(endDate);
            }


            string response = "";
            string ucc = ssId.Trim();
            ShareProReportAPI sharePro = new ShareProReportAPI();
            sharePro.report = "pmsbill";
            sharePro.ucc = ucc;
            sharePro.datefrom = datefrom;
            sharePro.dateto = dateto;

            sharePro.outputto = "pdf"; //pdf & file
            sharePro.GetReport();
            // Either success or a filename is enough here, provided filedata is present. The other
            // range reports in this file demand success and a filename together.
            if ((sharePro.success || !string.IsNullOrEmpty(sharePro.filename)) && !string.IsNullOrEmpty(sharePro.filedata))
            {
                WhatsappMessage wm = new WhatsappMessage();
                wm.to = from;
                wm.type = "document";
                wm.media.filecontent = sharePro.filedata;
                string dates = datefrom + "-" + dateto;
                wm.media.caption = "Here is your *PMS Portfolio Bill* for " + dates + ", UCC: " + ssId + ". " + getDocumentNote() + " " + getDocumentPasswordNote(false);
                wm.media.filename = sharePro.filename;
                response = wm.SendMessage();
                return response;
            }
            else
            {
                // A failure with a message gets "no data". A success with empty filedata, or a
                // failure without a message, gets the server-unavailable text.
                if (!sharePro.success && !string.IsNullOrEmpty(sharePro.message))
                {
                    WhatsappMessage wm = new WhatsappMessage();
                    wm.to = from;
                    wm.type = "text";
                    wm.text.body = "No data was found for the report";
                    return wm.SendMessage();
                }
                return sendServerUnavailableMsg(from);
            }
        }

        /// <summary>
        /// Same five range options with the prefix length 9, for the "pmstransaction" report.
        /// </summary>
        private string sendPMSTransStatement(string from, string messageValue, string name, string ssId)
        {
            String prefix = WhatsappMessage.getFirstChars(messageValue, 9);

            string datefrom = "";
            string dateto = "";

            DateTime dtNow = DateTime.Today;
            if (messageValue == prefix + 1) //last quarter
            {
                (DateTime firstDateOfPreviousQuarter, DateTime endDateOfPreviousQuarter) = GetPreviousQuarterStartAndEndDate(dtNow);
                datefrom = firstDateOfPreviousQuarter.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                dateto = endDateOfPreviousQuarter.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (messageValue == prefix + 2) //current quarter
            {
                (DateTime firstDateOfCurrentQuarter, DateTime endDateOfCurrentQuarter) = GetQuarterStartAndEndDate(dtNow);
                datefrom = firstDateOfCurrentQuarter.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                dateto = endDateOfCurrentQuarter.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (messageValue == prefix + 3) //current fy dates
            {
                DateTime[] dates = getFinancialYear(false);
                DateTime fromDate = dates[0];
                DateTime endDate = dates[1];
                datefrom = ShareProReportAPI.getDateAsReportFormat(fromDate);
                dateto = ShareProReportAPI.getDateAsReportFormat(endDate);
            }
            else if (messageValue == prefix + 4) //last fy dates
            {
                DateTime[] dates = getFinancialYear(true);
                DateTime fromDate = dates[0];
                DateTime endDate = dates[1];
                datefrom = ShareProReportAPI.getDateAsReportFormat(fromDate);
                dateto = ShareProReportAPI.getDateAsReportFormat(endDate);
            }
            else if (messageValue == prefix + 5) //last2 fy dates
            {
                DateTime[] dates = getFinancialYear(false);
                DateTime fromDate = dates[0].AddYears(-2);
                DateTime endDate = dates[1].AddYears(-2);
                datefrom = ShareProReportAPI.getDateAsReportFormat(fromDate);
                dateto = ShareProReportAPI.getDateAsReportFormat(endDate);
            }


            string response = "";
            string ucc = ssId.Trim();
            ShareProReportAPI sharePro = new ShareProReportAPI();
            sharePro.report = "pmstransaction";
            sharePro.ucc = ucc;
            sharePro.datefrom = datefrom;
            sharePro.dateto = dateto;

            sharePro.outputto = "pdf"; //pdf & file
            sharePro.GetReport();
            // The strict test applies. The range text is assembled once into dates and reused in
            // the caption.
            if (sharePro.success && !string.IsNullOrEmpty(sharePro.filename) && !string.IsNullOrEmpty(sharePro.filedata))
            {
                WhatsappMessage wm = new WhatsappMessage();
                wm.to = from;
                wm.type = "document";
                wm.media.filecontent = sharePro.filedata;
                string dates = datefrom + "-" + dateto;
                wm.media.caption = "Here is your *PMS Transaction Statement* for " + dates + ", UCC: " + ssId + ". " + getDocumentNote() + " " + getDocumentPasswordNote(false);
                wm.media.filename = sharePro.filename;
                response = wm.SendMessage();
                return response;
            }
            else
            {
                if (!sharePro.success && !string.IsNullOrEmpty(sharePro.message))
                {
                    WhatsappMessage wm = new WhatsappMessage();
                    wm.to = from;
                    wm.type = "text";
                    wm.text.body = "No data was found for the report";
                    return wm.SendMessage();
                }
                return sendServerUnavailableMsg(from);
            }
        }

        /// <summary>
        /// Same five range options with the prefix length 9. This method requests the general
        /// "ledger" report and narrows it with a segment value.
        /// </summary>
        private string sendMTFLedgerReport(string from, string messageValue, string name, string ssId)
        {
            String prefix = WhatsappMessage.getFirstChars(messageValue, 9);

            string datefrom = "";
            string dateto = "";

            DateTime dtNow = DateTime.Today;
            if (messageValue == prefix + 1) //last quarter
            {
                (DateTime firstDateOfPreviousQuarter, DateTime endDateOfPreviousQuarter) = GetPreviousQuarterStartAndEndDate(dtNow);
                datefrom = firstDateOfPreviousQuarter.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                dateto = endDateOfPreviousQuarter.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (messageValue == prefix + 2) //current quarter
            {
                (DateTime firstDateOfCurrentQuarter, DateTime endDateOfCurrentQuarter) = GetQuarterStartAndEndDate(dtNow);
                datefrom = firstDateOfCurrentQuarter.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                dateto = endDateOfCurrentQuarter.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (messageValue == prefix + 3) //current fy dates
            {
                DateTime[] dates = getFinancialYear(false);
                DateTime fromDate = dates[0];
                DateTime endDate = dates[1];
                datefrom = ShareProReportAPI.getDateAsReportFormat(fromDate);
                dateto = ShareProReportAPI.getDateAsReportFormat(endDate);
            }
            else if (messageValue == prefix + 4) //last fy dates
            {
                DateTime[] dates = getFinancialYear(true);
                DateTime fromDate = dates[0];
                DateTime endDate = dates[1];
                datefrom = ShareProReportAPI.getDateAsReportFormat(fromDate);
                dateto = ShareProReportAPI.getDateAsReportFormat(endDate);
            }
            else if (messageValue == prefix + 5) //last2 fy dates
            {
                DateTime[] dates = getFinancialYear(false);
                DateTime fromDate = dates[0].AddYears(-2);
                DateTime endDate = dates[1].AddYears(-2);
                datefrom = ShareProReportAPI.getDateAsReportFormat(fromDate);
                dateto = ShareProReportAPI.getDateAsReportFormat(endDate);
            }


            string response = "";
            string ucc = ssId.Trim();
            ShareProReportAPI sharePro = new ShareProReportAPI();
            sharePro.report = "ledger";
            sharePro.ucc = ucc;
            // segment is set only in this method. Every other request in this file leaves it unset
            // on its fresh ShareProReportAPI.
            sharePro.segment = "mtf";
            sharePro.datefrom = datefrom;
            sharePro.dateto = dateto;

            sharePro.outputto = "pdf"; //pdf & file
            sharePro.GetReport();
            // The same strict success, filename and filedata test applies, followed by the shared
            // failure replies below.
            if (sharePro.success && !string.IsNullOrEmpty(sharePro.filename) && !string.IsNullOrEmpty(sharePro.filedata))
            {
                WhatsappMessage wm = new WhatsappMessage();
                wm.to = from;
                wm.type = "document";
                wm.media.filecontent = sharePro.filedata;
                string dates= datefrom + "-" + dateto;
                wm.media.caption = "Here is your *MTF Ledger Report* for " + dates + ", UCC: " + ssId + ". " + getDocumentNote() + " " + getDocumentPasswordNote(false);
                wm.media.filename = sharePro.filename;
                response = wm.SendMessage();
                return response;
            }
            else
            {
                if (!sharePro.success && !string.IsNullOrEmpty(sharePro.message))
                {
                    WhatsappMessage wm = new WhatsappMessage();
                    wm.to = from;
                    wm.type = "text";
                    wm.text.body = "No data was found for the report";
                    return wm.SendMessage();
                }
                return sendServerUnavailableMsg(from);
            }
        }
    }
}
