/*
 * Flattens one incoming chat message into a list of strings. The first entry names the kind of
 * reply, and the entries after it carry that reply's fields in a fixed order. Callers can branch
 * on element 0 and read the rest by position.
 */
using System.Collections.Generic;
using System.Web.Http;
using System.Web;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Net.Http;
using System.Data.SqlClient;
using System.Net.Mail;
using Newtonsoft.Json;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json.Linq;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Crypto.Digests;


namespace Connect_DotNet.TorriRelAPI
{
    public partial class MetaAPIController : ApiController
    {
        /// <summary>
        /// The result takes one of these shapes: text gives [text, body]; a list pick gives
        /// [list_reply, id, title, description]; a button pick gives [button_reply, id, title]; a
        /// template button gives [button, payload, text]. Any other message type, or an interactive
        /// type other than list_reply and button_reply, returns an empty list.
        /// </summary>
        private List<string> getReceivedMessageValue(dynamic message)
        {
            string msgType = message.type;
            List<string> mainList = new List<string>();

            if (msgType == "text")
            {
                mainList.Add("text");
                string subMessageType = message.text.body;
                mainList.Add(subMessageType);
            }
            else if (msgType == "interactive") // Button click/List(select) click achieve through here.
            {
                string interactiveType = message.interactive.type;

                #region List Message
                if (interactiveType == "list_reply")
                {
                    // Entry order is fixed: callers find the id at index 1, the title at 2 and the
                    // description at 3.
                    string list_reply_id = message.interactive.list_reply.id;
                    string list_reply_title = message.interactive.list_reply.title;
                    string list_reply_description = message.interactive.list_reply.description;
                    mainList.Add("list_reply");
                    mainList.Add(list_reply_id);
                    mainList.Add(list_reply_title);
                    mainList.Add(list_reply_description);
                }
                #endregion

                #region Button Message
                if (interactiveType == "button_reply")
                {
                    string buttonReply_id = message.interactive.button_reply.id;
                    string buttonReply_title = message.interactive.button_reply.title;
                    mainList.Add("button_reply");
                    mainList.Add(buttonReply_id);
                    mainList.Add(buttonReply_title);
                }
                #endregion
            }
            else if (msgType == "button") // When receive "Template" type API message, workflow achieve through here.
            {
                // The payload is placed before the visible text, which keeps the id-then-title
                // order of the interactive cases.
                string msgPayload = message.button.payload;
                string msgText = message.button.text;
                mainList.Add("button");
                mainList.Add(msgPayload);
                mainList.Add(msgText);
            }
            return mainList;
        }
    }
}
