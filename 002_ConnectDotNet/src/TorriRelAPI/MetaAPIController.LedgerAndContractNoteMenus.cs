/*
 * Builds and sends the ledger and contract-note menus, and decides whether an incoming reply
 * belongs to a given menu. Each send method fills a new WhatsappMessage with a recipient, a
 * message type and either reply buttons or list items, then returns whatever SendMessage returns.
 * sendContractNoteMenu first asks ShareProReportAPI for recent contract dates. It turns each date
 * into a list item whose id carries the date as eight ddMMyyyy digits after "CNote", which is the
 * form sendContractNoteFile parses back. When no dates come back, it sends an apology followed by
 * the yes/no menu.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Results;

namespace Connect_DotNet.TorriRelAPI
{
    public partial class MetaAPIController : ApiController
    {
        /// <summary>
        /// The three inputs are tried in order: messageValue and oldItemId first, and reference
        /// only when neither matches. The result is true as soon as any one matches menuType, so it
        /// equals an OR of all three checks.
        /// </summary>
        private bool matchSelectedMenu(string menuType, string messageValue, string oldItemId, string reference)
        {
            bool matched = false;
            

            if (matchResponseMenu(messageValue, menuType) || matchResponseMenu(oldItemId, menuType))
            {
                matched = true;
            }
            else if(matchResponseMenu(reference, menuType))
            {
                matched = true;
            }

            return matched;
        }
        private string sendYesNoMenu(string from)
        {
            WhatsappMessage mess = new WhatsappMessage();
            mess.to = from;
            mess.type = "button";
            mess.text.body = "Is there anything else I can do for you?";
            mess.addButton("reply", "MenuYes", "Yes");
            mess.addButton("reply", "MenuNo", "No");
            return mess.SendMessage();
        }
        private string sendLedgerMenu(string from)
        {
            WhatsappMessage mess = new WhatsappMessage();
            mess.to = from;
            mess.type = "button";
            mess.text.body = "Please choose what you want";
            mess.addButton("reply", "LedgerBalance", "Ledger Balance");
            mess.addButton("reply", "LedgerStatement", "Ledger Statement");
            return mess.SendMessage();
        }
        private string sendContractNoteMenu(string from, string ssId)
        {
            ShareProReportAPI api = new ShareProReportAPI();

            // Only the trimmed ssId is set before the call, so surrounding spaces in the stored id
            // do not reach the request.
            api.ucc = ssId.Trim();
            var ret = geJsonContent(api.GetContractLastnDates());

            // A blank JSON result skips every branch below and ends in the server-unavailable
            // reply at the bottom.
            if (!IsJsonBlank(ret))
            {
                bool isDataRead = false;

                if (CommonFunctions.JsonToString(ret.success) == "1" && ret.data != null)
                {
                    // This loop only tests whether ret.data yields at least one element. It stops
                    // at the first one and never reads it.
                    foreach (var a in ret.data)
                    {
                        isDataRead = true;
                        break;
                    }
                    if (isDataRead)
                    {
                        WhatsappMessage mess = new WhatsappMessage();
                        mess.to = from;
                        mess.type = "list";
                        mess.listButtonText = "Select the date";
                        mess.text.body = "Select the date for which you want Contract Note";

                        foreach (var item in ret.data)
                        {
                            string tradeDate = CommonFunctions.JsonToString(item.trdt);
                            // The id is "CNote" plus ddMMyyyy, for example "CNote" followed by
                            // eight digits. In a custom format "/" stands for the culture's date
                            // separator, so the Replace turns a "-" separator back into "/" for
                            // the visible title.
                            mess.addListItem("CNote" + Convert.ToDateTime(tradeDate).ToString("ddMMyyyy"), Convert.ToDateTime(tradeDate).ToString("dd/MM/yyyy").Replace("-", "/"), "");
                        }
                        // These two fixed entries follow the dated items. "CNote2" is the id
                        // sendContractNoteFile treats as a request for a custom date.
                        mess.addListItem("CNote2", "Custom Date", "");
                        mess.addListItem("Menu", "Go to Main Menu", "");

                        return mess.SendMessage();
                    }
                }

                // This is reached when success is not "1", when data is null, or when data is
                // empty. The id returned is that of the apology, not of the yes/no menu sent after
                // it.
                if (isDataRead == false)
                {
                    var id = sendTextMsg(from, "Sorry, no *Contract Notes* have been issued to you in the current Financial Year.");
                    sendYesNoMenu(from);
                    return id;
                }
            }


            // Only a blank JSON response reaches this line.
            return sendServerUnavailableMsg(from);
        }
    }
}
