/*
 * Builds and sends the WhatsApp list menu for one report category, chosen by comparing the first
 * 20 characters of the user's message with fixed category names. Each category branch fills one
 * WhatsappMessage with a body text, a button caption and list items. A "Switch to another UCC"
 * item is added first when the user has several accounts, and a "Return to Main Menu" item is
 * added last. The Depository branch also fetches the user's DP accounts and may answer with a
 * plain text instead of a list. The bool result tells the webhook caller whether the message was
 * handled here or whether it should send the main menu instead.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Http;
using garvaNor;

namespace Connect_DotNet.TorriRelAPI
{
	public partial class MetaAPIController : ApiController
	{
        /// <summary>
        /// Returns true when this method answered the user, either with a list or with one of the
        /// early Depository texts, and false when messageValue matches no category, in which case
        /// nothing is sent. The caller passes its trading-active-or-suspended flag as
        /// tradingActive.
        /// </summary>
        private bool sendSubMenuListMsg(string from, string messageValue, string ssId, DataTable dtUserData, DataTable dtTodaysWhatsappResMessages, bool tradingActive)
		{
			var sendMessage = true;
			WhatsappMessage waMessage = new WhatsappMessage();
			waMessage.to = from;
			waMessage.type = "list";
			waMessage.listButtonText = "Choose an option";
			waMessage.text.body = "I am here at your service. Please choose an option.";
			waMessage.footer = "Please click the button below to Choose an option";
            // Added before any category items, so it is the first entry of every list sent to a
            // user whose mobile number maps to more than one UCC row.
            if (dtUserData.Rows.Count > 1)
            {
                waMessage.addListItem("selectaccount", "Switch to another UCC", "");
			}
            // Each branch compares the first 20 characters of both strings as returned by
            // getFirstChars, so it is the category names' own prefixes that decide the match.
            if (WhatsappMessage.getFirstChars(messageValue, 20) == WhatsappMessage.getFirstChars("Trade Reports", 20))
            {
                waMessage.text.body = "Here are the available options for *Trade Reports*.";
                waMessage.listButtonText = "Trade Reports";
                waMessage.addListItemId("Trade Register", "List of trades entered by you in a period or on a specific date");
                waMessage.addListItemId("Net Positions", "Current Open positions in various segments");
                waMessage.addListItemId("Contract Note", "Access Digitally Signed Contract Notes for last 5 trade days or more");
                waMessage.addListItemId("Summary Statement", "View summaries of your Ledger, Portfolio, DP Holdings and more");
                waMessage.addListItemId("Margin Statement", "Required Exchange Applicable Margin vs Collaterals deposited by you");
            }
            else if (WhatsappMessage.getFirstChars(messageValue, 20) == WhatsappMessage.getFirstChars("Financial Reports", 20))
            {
                waMessage.text.body = "Here are the available options for *Financial Reports*.";
                waMessage.listButtonText = "Financial Reports";
                waMessage.addListItemId("Ledger", "Details of your financial transactions - trades and funds - with us");
                waMessage.addListItemId("Last 5 Rec & Payments", "Last five payments made or received by you from us");
                waMessage.addListItemId("Portfolio Report", "Your current holdings and their analysis at current market rates");
                waMessage.addListItemId("Capital Gain/Loss", "Taxable Profits earned or Losses incurred on sales");
            }
            else if (WhatsappMessage.getFirstChars(messageValue, 20) == WhatsappMessage.getFirstChars("Depository", 20) || Convert.ToString(dtTodaysWhatsappResMessages.Rows[0]["action"]) == "Depository" || messageValue == "selectDP")
            {
                // This branch is taken when the message names Depository, when it is the
                // "selectDP" item id, or when the first row of today's messages has action
                // "Depository"; in the last case the reports menu below is shown, not the account
                // picker.
                var data = getDPAccountsWithusList(ssId);
                var noofAccounts = 0;
                // A blank reply from the DP account lookup is reported as server unavailable, and
                // true is returned so the caller does not also send the main menu.
                if (!IsJsonBlank(data))
                {
                    noofAccounts = Convert.ToInt32(CommonFunctions.JsonToString(data.noofaccounts, "Int"));
                }
                else
                {
                    sendServerUnavailableMsg(from);
                    return true;
                }
                // With no linked DP account only a text is sent, and again true stops the caller.
                if (noofAccounts == 0)
                {
                    sendTextMsg(from, "No depository account is linked with this UCC.");
                    return true;
                }
                // The account picker is shown only when the user explicitly asked for Depository
                // or for "selectDP"; other messages that reach this branch go to the reports menu
                // even with several accounts.
                if (noofAccounts > 1 && (WhatsappMessage.getFirstChars(messageValue, 20) == WhatsappMessage.getFirstChars("Depository", 20) || messageValue == "selectDP"))
                {
                    waMessage.listButtonText = "Choose a depository";
                    waMessage.text.body = "Multiple depository account found. Please choose any one";
                    foreach (var dps in data.data)
					{
                        string subcd = CommonFunctions.JsonToString(dps.subcd);
                        string dpid = CommonFunctions.JsonToString(dps.dpid);
						string clientid = CommonFunctions.JsonToString(dps.clientid);
						string dpcode = CommonFunctions.JsonToString(dps.dpcode);
                        string poa_recvd = CommonFunctions.JsonToString(dps.poa_recvd);
                        string co = CommonFunctions.JsonToString(dps.co);
                        // The item id is "DP" followed by dpid and clientid, and its title is the
                        // same pair without the prefix; for example dpid "IN300" and clientid
                        // "123" give id "DPIN300123" and title "IN300123".
                        waMessage.addListItem("DP"+dpid+clientid, dpid+clientid, "");
					}
                }
                else
                {
                    waMessage.text.body = "Here are the available options for *Depository Reports*.";
                    waMessage.listButtonText = "Depository Reports";
                    // Offers the "selectDP" id, which brings the user back into the picker above
                    // when there are two or more DP accounts.
                    if (noofAccounts > 1) waMessage.addListItem("selectDP", "Switch to another DP A/c", "");
                    waMessage.addListItemId("DP Holdings", "List of current stocks and mutual funds in your DP Account with us");
                    waMessage.addListItemId("DP Transactions", "Movements of Assets in your DP Account in a period");
                    waMessage.addListItemId("DP Ledger", "Financial entries - Bills and Funds - in your DP Account");
                    waMessage.addListItemId("DP Billing", "DP Billing Report");
                    waMessage.addListItemId("DP Client Master", "The details of your DP Account with us - Client Master");
                }
            }
			else if (WhatsappMessage.getFirstChars(messageValue, 20) == WhatsappMessage.getFirstChars("MTF", 20) )
			{
				waMessage.text.body = "Here are the available options for *MTF Reports*.";
				waMessage.listButtonText = "MTF Reports";
				waMessage.addListItemId("MTF Trade Register", "Funded and Redeemed trades for MTF");
				waMessage.addListItemId("MTF Trade Confirmation", "MTF Trade Confirmation");
				waMessage.addListItemId("MTF Ledger", "MTF Ledger");
				waMessage.addListItemId("MTF Collateral/Funded", "Details of the Collaterals deposited by you and Stocks Funded by us");
			}
            else if (WhatsappMessage.getFirstChars(messageValue, 20) == WhatsappMessage.getFirstChars("Other Services", 20))
            {
                waMessage.text.body = "Here are the available options for *Other Services*.";
                waMessage.listButtonText = "Other Services";
                // ReKYC is listed only when trading is active or suspended and the REKYC license
                // is available; the ZIP contracts request needs only the trading flag.
                if (tradingActive && garvaNor.ssFunctions.IsLicenseAvailable("REKYC")) waMessage.addListItemId("ReKYC", "ReKYC Account Modification");
                waMessage.addListItemId("Account Details", "My Account Details");
                if (tradingActive) waMessage.addListItemId("Req Contracts in ZIP", "Request Contracts in ZIP");
            }
            else if (WhatsappMessage.getFirstChars(messageValue, 20) == WhatsappMessage.getFirstChars("PMS Reports", 20))
            {
                waMessage.text.body = "Here are the available options for *PMS Reports*.";
                waMessage.listButtonText = "PMS Reports";
                waMessage.addListItemId("PMS Holding Statement", "Stocks and Mutual Funds in your Portfolio");
                waMessage.addListItemId("PMS Trans Statement", "Details of Purchases and Sales in your Portfolio in a period");
                waMessage.addListItemId("PMS Portfolio Summary", "Summary of your Portfolio");
                waMessage.addListItemId("PMS Portfolio Bill", "Portfolio Bills raised on you");
                waMessage.addListItemId("PMS SEBI Client Report", "SEBI Client Report");
                waMessage.addListItemId("PMS Ledgers", "PMS Ledgers");
                waMessage.addListItemId("PMS Final Accounts", "PMS Final Accounts");
			}
            else
            {
                // Nothing matched, so nothing is sent and the caller falls through to its main
                // menu buttons.
                sendMessage = false;
            }
            // Appended in every case, but it is only sent when a category matched above.
            waMessage.addListItem("Menu", "Return to Main Menu", "");
            if (sendMessage) waMessage.SendMessage();
			return sendMessage;
        }
	}
}
