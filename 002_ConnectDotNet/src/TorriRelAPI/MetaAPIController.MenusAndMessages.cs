/*
 * Sends most of the bot's general WhatsApp messages and finds the client accounts linked to a
 * mobile number. getUCCSUBCDByMobile queries the client tables for every account whose stored
 * mobile numbers match the sender. Its rows (UCC, SUBCD, ClientName, OfflineClient, ClientStatus,
 * BIRTH_DATE) feed the main menu, the account chooser and the birthday greeting. The segment and
 * DP-account helpers call the report API and parse its JSON with geJsonContent. The send methods
 * fill a WhatsappMessage (to, type, body, list items or buttons) and return the SendMessage
 * result. Where a reply is split across several messages, only the first result is returned.
 */
using Connect_DotNet;
using QRCoder;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics.Eventing.Reader;
using System.Drawing.Imaging;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Metadata;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Serialization.Json;
using System.Security.Policy;
using System.Text.RegularExpressions;
using System.Web.Http;
using System.Web.Http.Filters;
using System.Web.Http.Results;
using System.Web.Security;
using System.Web.UI;

namespace Connect_DotNet.TorriRelAPI
{
    public partial class MetaAPIController : ApiController
    {

        /// <summary>
        /// Returns the parsed JSON of the available-segments call for the given UCC.
        /// </summary>
        private object getAvailableSegment(string ucc)
        {
            ShareProReportAPI shareProReportAPI = new ShareProReportAPI();

            shareProReportAPI.ucc = ucc;
            return geJsonContent(shareProReportAPI.GetAvailableSegments());
        }
        /// <summary>
        /// Lists the client's segments, skipping "MTF" and repeats, in up to three list messages.
        /// The first nine distinct segments go in the first message, the next nine in the second
        /// and the next nine in the third. Any segment past the 27th is not sent.
        /// </summary>
        private string sendAvailableSegmentsMsg(string ucc, string from)
        {
            string responseResult = "";
            bool isSuccess = false;
            dynamic objSegmentData = getAvailableSegment(ucc);
            if (!IsJsonBlank(objSegmentData))
            {

                if (objSegmentData.data != null)
                {
                    List<string[]> listSegment1 = new List<string[]>();
                    List<string[]> listSegment2 = new List<string[]>();
                    List<string[]> listSegment3 = new List<string[]>();
                    var listSegment = new List<string>();
                    var i = 0;
                    foreach (var seg in objSegmentData.data)
                    {

                        string segment = CommonFunctions.JsonToString(seg.segment);
                        string segmentco = CommonFunctions.JsonToString(seg.segmentco);
                        if (segment.Trim() == "MTF")
                        {
                            continue;
                        }
                        if (listSegment.Contains(segment))
                        {
                            continue;
                        }
                        listSegment.Add(segment);
                        i++;
                        var segmentPair = new string[] { segment, segmentco };
                        // Nine segments per message leaves room for the "Menu" row that
                        // sendMultipleSegmentsMsg adds, making ten rows.
                        if (i < 10) listSegment1.Add(segmentPair);
                        else if(i>9 && i < 19) listSegment2.Add(segmentPair);
                        else if (i > 18 && i < 28) listSegment3.Add(segmentPair);
                    }                

                    // Only the first message's result is returned. Empty follow-up lists send
                    // nothing, because sendMultipleSegmentsMsg returns "" for an empty list.
                    responseResult = sendMultipleSegmentsMsg(from, listSegment1);
                    sendMultipleSegmentsMsg(from, listSegment2, true);
                    sendMultipleSegmentsMsg(from, listSegment3, true);
                    isSuccess = true;
                }
            }
            // A blank JSON reply or a null data field ends in the server-unavailable message
            // instead.
            if (!isSuccess)
            {
                responseResult = sendServerUnavailableMsg(from);
            }
            return responseResult;
        }
        /// <summary>
        /// Sends one list of segments plus a main-menu row. moreItem switches to the shorter "More
        /// available segments." body with no footer. An empty list sends nothing and returns "".
        /// </summary>
        private string sendMultipleSegmentsMsg(string from, List<string[]> listSegment, bool moreItem = false)
        {
            string responseResult = "";
            if (listSegment.Count > 0)
            {
                WhatsappMessage msg = new WhatsappMessage();
                msg.to = from;
                msg.type = "list";
                msg.listButtonText = "Choose a segment";
                if (!moreItem)
                {
                    msg.text.body = "Your available segments. Please choose a segment.";
                    msg.footer = "Please click the button below to choose a segment";
                }
                else
                {
                    msg.text.body = "More available segments.";
                }
                foreach (var listItem in listSegment)
                {
                    string segment = listItem[0];
                    string segmentco = listItem[1];
                    // The row id is "segm" plus the segment name, passed to getFirstChars with a
                    // limit of 20. The title is the plain segment name.
                    msg.addListItem(WhatsappMessage.getFirstChars("segm" + segment, 20), segment, "");
                }
                msg.addListItem("Menu", "Return to Main Menu", "");
                responseResult = msg.SendMessage();
            }
            return responseResult;
        }
        private dynamic getDPAccountsWithusList(string ucc)
        {
            ShareProReportAPI shareProReportAPI = new ShareProReportAPI();

            shareProReportAPI.ucc = ucc;
            return geJsonContent(shareProReportAPI.GetDPAccountsWithusList());
        }
        /// <summary>
        /// Removes spaces and keeps at most 20 characters. For example, "Margin Statement Report
        /// Download" becomes "MarginStatementRepor".
        /// </summary>
        private string getMenuIdFromTitle(string input)
        {
            input = input.Replace(" ", "");
            return input.Length > 20 ? input.Substring(0, 20) : input;
        }
        /// <summary>
        /// Sends the main menu list. The "Switch to Another UCC" row appears only when the mobile
        /// maps to more than one account row.
        /// </summary>
        private string sendMainMenuListMsg(string from, string name, DataTable dtUserData)
        {
            string[] shareProMenu = getShareProMenu();

            WhatsappMessage msg = new WhatsappMessage();
            msg.to = from;
            msg.type = "list";

            msg.listButtonText = "Choose an option";
            msg.text.body = "Hi there! I am here at your service. Please choose an option from the list below";
            msg.footer = "";
            if (dtUserData.Rows.Count > 1)
            {
                msg.addListItem("selectaccount", "Switch to Another UCC", "");
            }
            foreach (var title in shareProMenu)
            {
                // Each menu id is the title with spaces removed and no length cut, so reply
                // handlers must compare against that form.
                msg.addListItem(title.Replace(" ", ""), title, "");
            }
           
            return msg.SendMessage();
        }
        /// <summary>
        /// Sends a birthday image for the first row whose BIRTH_DATE parses and has today's day and
        /// month; the year is ignored. Returns "" when no row matches, and at most one greeting is
        /// sent.
        /// </summary>
        private string sendHappyBirthdayMsg(string from, DataTable dtUserData) {
            foreach (DataRow dr in dtUserData.Rows)
            {
                DateTime birthDate;
                if (DateTime.TryParse(Convert.ToString(dr["BIRTH_DATE"]), out birthDate) && DateTime.Now.ToString("dd-MM") == birthDate.ToString("dd-MM"))
                {
                    WhatsappMessage msgBD = new WhatsappMessage();
                    msgBD.type = "image";
                    msgBD.to = from;
                    msgBD.media.link = "https://cdn.pumpitupparty.com/uploads/2020/08/happy-birthday-candles-picture-id1202880334.jpg";
                    msgBD.media.caption = "Dear " + Convert.ToString(dr["ClientName"]) + ", wish you very happy birthday.";
                    return msgBD.SendMessage();
                }
            }
            return "";
        }
        /// <summary>
        /// Offers the client's UCCs as reply buttons, three per message, in up to four messages, so
        /// a 13th account or later gets no button. Each button id is "acClient" plus the UCC.
        /// </summary>
        private string sendMultipleAccountsMsg(string from, string name, DataTable dtUserData)
        {
            string responseResult = "";

            WhatsappMessage msg = new WhatsappMessage();
            msg.to = from;
            msg.type = "button";
            msg.header = "Multiple accounts found";
            msg.text.body = "Dear " + name + ",  \\n\\nIt seems you have multiple accounts with us. Please select the account you will like to proceed with. You can always switch to another account later";
            msg.footer = "Please click the button below to choose an account";
            List<string> listUcc1 = new List<string>();
            List<string> listUcc2 = new List<string>();
            List<string> listUcc3 = new List<string>();
            List<string> listUcc4 = new List<string>();
            int i = 0;
            foreach (DataRow dr in dtUserData.Rows)
            {
                var ucc = Convert.ToString(dr["UCC"]).Trim();
                var subcd = Convert.ToString(dr["SUBCD"]).Trim();
                var clientName = Convert.ToString(dr["ClientName"]).Trim();
                var status = Convert.ToString(dr["ClientStatus"]).Trim();
                var offline = Convert.ToString(dr["OfflineClient"]).Trim();

                i++;
                if (i <= 3) listUcc1.Add(ucc);
                if (i > 3 && i <= 6) listUcc2.Add(ucc);
                if (i > 6 && i <= 9) listUcc3.Add(ucc);
                if (i > 9 && i <= 12) listUcc4.Add(ucc);
            }
            foreach (var licU in listUcc1)
            {
                msg.addButton("reply", "acClient" + licU, licU);
            }
            // Only the first message carries the header and footer, and only its result is
            // returned.
            responseResult = msg.SendMessage();

            if (listUcc2.Count() > 0)
            {
                msg = new WhatsappMessage();
                msg.to = from;
                msg.type = "button";
                msg.text.body = "More accounts..";
                foreach (var licU in listUcc2)
                {
                    msg.addButton("reply", "acClient" + licU, licU);
                }
                msg.SendMessage();
            }
            if (listUcc3.Count() > 0)
            {
                msg = new WhatsappMessage();
                msg.to = from;
                msg.type = "button";
                msg.text.body = "More accounts..";
                foreach (var licU in listUcc3)
                {
                    msg.addButton("reply", "acClient" + licU, licU);
                }
                msg.SendMessage();
            }
            if (listUcc4.Count() > 0)
            {
                msg = new WhatsappMessage();
                msg.to = from;
                msg.type = "button";
                msg.text.body = "More accounts..";
                foreach (var licU in listUcc4)
                {
                    msg.addButton("reply", "acClient" + licU, licU);
                }
                msg.SendMessage();
            }

            return responseResult;
        }
        /// <summary>
        /// Invites an unknown sender to open an account. The body ends with the DESCR of company
        /// code '01'.
        /// </summary>
        private string sendEkycMsg(string from, string name, string baseUrl)
        {

            string companyName = ssConnApp.oApp.oDbEngine.GetSingleField(garvaNor.ssFunctions.GetDbTableName("COLIST"), "DESCR", "CO = '01' ").Trim();

            string url = garvaNor.ssFunctions.GetKeyData("URL_3RD_PARTY_eKYC", "", 0).Trim();
            // When the EKYC license is present, the built-in page under baseUrl replaces the
            // configured third-party URL.
            if (garvaNor.ssFunctions.IsLicenseAvailable("EKYC")) url = baseUrl + "/ekyc/ipv.aspx";
            // If no URL results, a plain text asking the user to use the portal is sent instead of
            // the call-to-action button.
            if (!String.IsNullOrEmpty(url))
            {
                WhatsappMessage msg = new WhatsappMessage();
                msg.to = from;
                msg.type = "cta_url";
                msg.addHeaderImage(baseUrl + "/ekyc/images/ekyc-Aadhaar.png", "", "", "");
                msg.ctaButtonText = "Open Account";
                msg.ctaButtonUrl = url;
                msg.text.body = "Dear " + name + ", \\n\\nThank you for reaching out to us. We noticed that we don't have your details in our system. To proceed and ensure a smooth experience, we request you to kindly complete the e-KYC process by clicking the button below.   \\n\\nIf you have any questions or need assistance, feel free to call our helpdesk. We are here to help!, \\n\\n" + companyName;
                msg.footer = "Please click the button below to Open your Account with us";
                return msg.SendMessage();
            }
            else
            {
                return sendTextMsg(from, "Dear " + name + ", \\n\\nThank you for reaching out to us. We have noticed that we do not have your details in our system. To proceed and ensure a smooth experience, we request you to kindly complete the e-KYC process from our Portal. \\n\\nBest regards,   \\n\\n" + companyName);
            }
        }

        /// <summary>
        /// Prefixes the name with a time-of-day greeting, for example "Good Morning Name!".
        /// </summary>
        private string sendGreetingMsg(string from, string name)
        {
            return sendTextMsg(from, GetGreeting() + " " + name + "!");
        }
        private string sendUnabletoIdentifyMsg(string from)
        {
            return sendTextMsg(from, "I am sorry, I am unable to identify your request. Please type *Hi* for me to give you more options");
        }
        private string sendUnderConstructionMsg(string from)
        {
            return sendTextMsg(from, "Sorry, This menu item is currently *under construction*. We are working on it and it will be available soon. We appreciate your patience!");
        }
        /// <summary>
        /// The shared plain-text sender used by the other message methods.
        /// </summary>
        private string sendTextMsg(string from, string text)
        {
            WhatsappMessage msg = new WhatsappMessage();
            msg.type = "text";
            msg.to = from;
            msg.text.body = text ;
            return msg.SendMessage();
        }
        /// <summary>
        /// Uses the server's local clock: hours 0–11 give Morning, 12–15 give Afternoon, and 16–23
        /// give Evening.
        /// </summary>
        private string GetGreeting()
        {
            DateTime now = DateTime.Now;
            int hour = now.Hour;

            if (hour >= 0 && hour < 12)
            {
                return "Good Morning";
            }
            else if (hour >= 12 && hour < 16)
            {
                return "Good Afternoon";
            }
            else
            {
                return "Good Evening";
            }
        }
        /// <summary>
        /// Returns every client row (only those with a non-blank NSE_ALIAS) whose primary or either
        /// secondary mobile matches the given number. A number can map to several accounts.
        /// </summary>
        private DataTable getUCCSUBCDByMobile(string cMobile)
        {
            DataTable dtRow = new DataTable();
            try
            {
                cMobile = cMobile.Trim();
                // The first statement concatenates every company code from the admin database's
                // colist into a comma-separated list. That list is passed to
                // itvfGetClientRegStatus to get each client's status.
                var selectQuery = @"declare @cCompanyList Varchar(max)
                                set @cCompanyList=''
                                select @cCompanyList+=co+',' 
                                from " + ssConnApp.oApp.cAdminDbName + @".dbo.colist

                                select LTRIM(RTRIM(DlMast.NSE_ALIAS)) as UCC, LTRIM(RTRIM(DlMast.SUBCD)) as SUBCD, LTRIM(RTRIM(DlMast.DESCR)) as ClientName, 
                                    DLMAST.RegPending as OfflineClient,
		                            CLREG.status As ClientStatus,
                                    LTRIM(RTRIM(mailmast.Mobileno)) as Mobile, LTRIM(RTRIM(mailmast.Mobileno1)) as MobileSec1, LTRIM(RTRIM(mailmast.Mobileno2)) as MobileSec2, LTRIM(RTRIM(DlMast.BIRTH_DATE)) as BIRTH_DATE
                                    from " + ssConnApp.oApp.cDbName + @"..MAILMAST
                                    join " + ssConnApp.oApp.cDbName + @"..dlmast on mailmast.id = 'C'+DlMast.SubCd
                                    OUTER APPLY " + ssConnApp.oApp.cDbName + @".dbo.itvfGetClientRegStatus(dlmast.subcd, @cCompanyList,getdate()) CLREG
                                    where dlmast.NSE_ALIAS<>'' AND ";
                // Normalize local number input if needed
                if (cMobile.Length > 10)
                {
                    // Only numbers longer than ten characters are trimmed. A leading "0", "+91",
                    // "91" or "00" is removed when exactly ten digits follow, so "91" plus ten
                    // digits becomes the bare ten digits.
                    cMobile = System.Text.RegularExpressions.Regex.Replace(cMobile, "^0(\\d{10}$)", "$1");
                    cMobile = System.Text.RegularExpressions.Regex.Replace(cMobile, "^\\+91(\\d{10}$)", "$1");
                    cMobile = System.Text.RegularExpressions.Regex.Replace(cMobile, "^91(\\d{10}$)", "$1");
                    cMobile = System.Text.RegularExpressions.Regex.Replace(cMobile, "^00(\\d{10}$)", "$1");
                }

                // Because stored numbers may carry any of these prefixes, the bare number is
                // compared with all five forms in each of the three mobile columns.
                var simillarphones = @"(
                                                @cMobile, 
                                                CONCAT('00', @cMobile), 
                                                CONCAT('0', @cMobile), 
                                                CONCAT('+91', @cMobile), 
                                                CONCAT('91', @cMobile)
                                            )";
                selectQuery += @" (mailmast.mobileno in " + simillarphones + @" or mailmast.mobileno1 in " + simillarphones + @" or mailmast.mobileno2 in " + simillarphones + @")";
                using (var cmd = new SqlCommand(selectQuery, ssConnApp.oApp.oDbEngine.oConnection))
                {
                    // The mobile number is passed as a SQL parameter; only database names from the
                    // app settings are inserted into the query text.
                    cmd.Parameters.AddWithValue("@cMobile", cMobile);
                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    da.Fill(dtRow);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return dtRow;
        }
    }
}
