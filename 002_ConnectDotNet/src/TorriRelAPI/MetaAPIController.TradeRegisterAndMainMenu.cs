/*
 * Builds and sends interactive WhatsApp menus. The trade-register menu is one list message: up to
 * four recent trade dates fetched for the account's code and segment, then the fixed period
 * entries, then a main-menu row. The main menu is sent as separate button messages, and which
 * buttons appear depends on the trading, MTF and PMS flags and on how many account rows the user
 * has. Each send's result is returned as a string.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Web.Http;

namespace Connect_DotNet.TorriRelAPI
{
    public partial class MetaAPIController : ApiController
    {
        
    
 private string sendTradeRegisterMenu(string from, string ssId, string segment)
        {
            string[] tradeRegisterMenu = getTradeRegisterMenu();
            WhatsappMessage whatsappMessage;
            whatsappMessage = new WhatsappMessage() { to = from, type = "list", listButtonText = "Select the period", footer = "Please click the button below to Select the period" };

            whatsappMessage.text.body = "Select the period for which you want Trade Register :";

            ShareProReportAPI shareProSaarthiReportAPI = new ShareProReportAPI();
            shareProSaarthiReportAPI.ucc = ssId.Trim();
            shareProSaarthiReportAPI.segment = segment.Trim();
            // A reply counts only when it is non-blank, its success is "1" and it has data;
            // otherwise only the fixed entries are listed.
            dynamic tmpVal = geJsonContent(shareProSaarthiReportAPI.GetTradesLastnDates());
            int cntr = 0;
            if (!IsJsonBlank(tmpVal) && CommonFunctions.JsonToString(tmpVal.success) == "1" && tmpVal.data != null)
            {
                foreach (dynamic item in tmpVal.data)
                {
                    string trdt = CommonFunctions.JsonToString(item.trdt);
                    // Date rows get ids like "TradeReg" plus eight day-month-year digits. The
                    // display text has "-" replaced because "/" in a custom format takes the
                    // culture's date separator.
                    whatsappMessage.addListItem("TradeReg" + Convert.ToDateTime(trdt).ToString("ddMMyyyy"), Convert.ToDateTime(trdt).ToString("dd/MM/yyyy").Replace("-","/"), "");
                    // The pre-increment stops the loop after the fourth date row is added.
                    if (++cntr == 4)
                    {
                        break;
                    }
                }
            }
            // The counter is reused, so the fixed entries get ids "TradeReg1", "TradeReg2" and so
            // on, which do not collide with the eight-digit date ids.
            cntr = 0;
            foreach (string item in tradeRegisterMenu)
            {
                cntr++;
                whatsappMessage.addListItem("TradeReg" + cntr, item, "");
            }

            whatsappMessage.addListItem("Menu", "Go to Main Menu", "");
            return whatsappMessage.SendMessage();
        }

 private string sendMainMenuButtonsMsg(string from, string name, string ssId, DataTable dtUserData, bool mtfActive, bool tradingActive, bool pmsActive)
        {
            string response = "";
            #region = send main menu buttons ====================================
            string mainBodyText = "I am here at your service. Please choose an option.";
            string mainFooterText = "Please click the button below to Choose an option";
            WhatsappMessage whatsappMessage;

            // This first message is sent only for trading accounts.
            whatsappMessage = new WhatsappMessage() { to = from, type = "button", text = { body = mainBodyText }, footer = mainFooterText };
            if (tradingActive)
            {
                whatsappMessage.addReplyButton("Trade Reports", "");
                whatsappMessage.addReplyButton("Financial Reports", "");
                whatsappMessage.addReplyButton("Depository", "");
                response = whatsappMessage.SendMessage();
            }

            // The body reads "More options." only when the trading buttons went out first. "Other
            // Services" is always added, so this message always has at least one button.
            whatsappMessage = new WhatsappMessage() { to = from, text = { body = (tradingActive ? "More options." : mainBodyText) }, type = "button" };
            if (mtfActive) whatsappMessage.addReplyButton("MTF", "");
            if (pmsActive) whatsappMessage.addReplyButton("PMS Reports", "");
            whatsappMessage.addReplyButton("Other Services", "");
            // Results are joined with ", " and the separator is skipped before the first result.
            response += (string.IsNullOrEmpty(response) ? "" : ", ") + whatsappMessage.SendMessage();

            whatsappMessage = new WhatsappMessage() { to = from, text = { body = "Select Another Account." }, type = "button" };
            // The account-switch button appears only when the user has more than one account row.
            if (dtUserData.Rows.Count > 1)
            {
                whatsappMessage.addReplyButton("Select Another UCC", "selectaccount");
            }
            response += (string.IsNullOrEmpty(response) ? "" : ", ") + whatsappMessage.SendMessage();
            #endregion
            return response;
        }
    }
}
