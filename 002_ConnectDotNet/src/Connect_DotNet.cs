/*
 * Sets up a connect session from the request and redirects only to local URLs. It turns chat group
 * rules into SQL that fills a per-entity global temp table of chat partners, and tracks SignalR
 * connections for broadcasts and direct messages. The page picks the session id from the query
 * string or the posted body, stores it, then redirects. GenerateChatList loads group rows, finds
 * the groups on the opposite side from the entity, and unions one query per entity type into the
 * temp table, using the two filterQuery overloads. The hubs keep static user lists that every hub
 * instance shares under a lock, and Startup puts a flushing wrapper in front of SignalR.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using garvaNor;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using Microsoft.AspNet.SignalR;
using Owin;
using Microsoft.AspNet.SignalR.Hubs;


namespace Connect_DotNet
{
    public class dotnetConnect : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        /// <summary>
        /// Where the session id comes from, in order: the first query parameter; then exses, but
        /// only when redirect is also present; then the posted body, only if both of those left it
        /// empty. The id is passed on as found, so it may still be null or empty when it reaches
        /// NewSessionVars.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            String sessionId = Request.QueryString["sesmithuntest"];

            //FECTH SESSIONID IF EXTERNAL LOGIN
            if (!String.IsNullOrEmpty(Request.QueryString["exses"]) && !String.IsNullOrEmpty(Request.QueryString["redirect"])) {
                sessionId = Request.QueryString["exses"];
            }

            if (String.IsNullOrEmpty(sessionId))
            {
                String line = "";

                // Reads the whole posted body as text. Disposing the reader also disposes
                // Request.InputStream, so the body cannot be read again later in this request.
                using (StreamReader RdrRequest = new StreamReader(Request.InputStream))
                {
                    line = RdrRequest.ReadToEnd();
                }

                // The body must be exactly one key=value pair. For example, "key=abc" splits into
                // two parts and is accepted if the key matches, while "key=a=b" splits into three
                // parts and is ignored. So a session id that itself contains '=' cannot arrive
                // this way.
                String[] reqParams = line.Split(new Char[] { '=' });

                if (reqParams.Length == 2 && reqParams[0] == "hjjdshhdhdsjskdkjhjjffd")
                    sessionId = reqParams[1];
            }

            CommonFunctions.NewSessionVars(sessionId);

            // The session value is stored before the redirect on purpose:
            // Response.Redirect(string) ends the response, so nothing after it runs.
            Session["connectSessionid"] = sessionId;
            if (!String.IsNullOrEmpty(Request.QueryString["redirect"]) && IsLocalUrl(Request.QueryString["redirect"]))
            {
                Response.Redirect(Request.QueryString["redirect"]);
            }
        }

        private bool IsLocalUrl(String url)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out uri))
                return false;
            String path = url.TrimStart();
            if (uri.IsAbsoluteUri && !path.StartsWith("/"))
                return (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps) && String.Equals(uri.Host, Request.Url.Host, StringComparison.OrdinalIgnoreCase);
            return !path.StartsWith("//") && !path.StartsWith("/\\") && !path.StartsWith("\\");
        }
    }

    public class ChatPossibilities
    {
        /// <summary>
        /// Builds SQL text returning (EntityId, Id, EntityType) from one non-client master table
        /// for the group rows on one side. EntityId is the master code. Id is the code that matched
        /// a group row, or '' when an ALL rule matched, and GenerateChatList joins Id back to
        /// ChatGroupDetail.EntityId. It returns "" when no row applies.
        /// </summary>
        private String filterQuery(String side, String entityType, DataTable tblChatGroupDetail)
        {
            String strQry = "";

            String tableName = "";
            String entityIdCol = "";

            String filterQry = "";
            String exceptQry = "";

            switch (entityType)
            {
                // CL maps to no table here, because the callers send CL to the two-argument
                // overload. For CL or any unlisted type, tableName and entityIdCol stay empty.
                case "CL": { break; }
                case "BR": { tableName = garvaNor.ssFunctions.GetDbTableName("BRANCHES"); entityIdCol = "BranchId"; break; }
                case "AP": { tableName = garvaNor.ssFunctions.GetDbTableName("SBMAST"); entityIdCol = "SBCode"; break; }
                case "RM": { tableName = garvaNor.ssFunctions.GetDbTableName("RMMAST"); entityIdCol = "RMCode"; break; }
                case "DLR": { tableName = garvaNor.ssFunctions.GetDbTableName("DLRMAST"); entityIdCol = "DLRCode"; break; }
                case "CRM": { tableName = garvaNor.ssFunctions.GetDbTableName("ORGTREE"); entityIdCol = "OrgCode"; break; }
            }

            // An ALL<type> row with an empty EntityId and Except=0 selects the whole table. For
            // CRM, only rows with a non-empty Parent are selected.
            bool includeAll = tblChatGroupDetail.Select("Type='ALL" + entityType + "' AND Side='" + side + "' AND Except=0 AND EntityId=''").Count() > 0;
            if (includeAll)
            {
                filterQry += "SELECT " + entityIdCol + " AS EntityId, '' AS Id, '" + entityType + "' AS EntityType " +
                                  "FROM " + tableName +
                                  "" + (entityType == "CRM" ? " WHERE Parent <> ''" : "");
            }
            else
            {
                foreach (DataRow dr in tblChatGroupDetail.Select("Type='" + entityType + "' AND Side='" + side + "' AND Except=0 AND EntityId<>''"))
                {
                    // Collects the codes as a quoted list, and the trailing comma is trimmed next.
                    // For example, rows R1 and R2 give "'R1','R2'". No rows gives "", and the IN
                    // clause is then skipped.
                    strQry += String.Format("'{0}',", dr["EntityId"]);
                }
                strQry = strQry.TrimEnd(new char[] { ',' });

                if (strQry != "")
                {
                    if (filterQry != "")
                        filterQry += " UNION ";

                    filterQry += "SELECT " + entityIdCol + " AS EntityId, " + entityIdCol + " AS Id, '" + entityType + "' AS EntityType " +
                                     "FROM " + tableName + " " +
                                     "WHERE " + entityIdCol + " IN (" + strQry + ")";
                }
            }

            strQry = "";
            // Exclusions come from both ALL<type> and <type> rows. For example, include R1 and R2
            // and exclude R2 gives "... IN ('R1','R2') EXCEPT ... IN ('R2')", which leaves R1.
            foreach (DataRow dr in tblChatGroupDetail.Select("(Type='ALL" + entityType + "' OR Type='" + entityType + "') AND Side='" + side + "' AND Except=1 AND EntityId<>''"))
            {
                strQry += String.Format("'{0}',", dr["EntityId"]);
            }
            strQry = strQry.TrimEnd(new char[] { ',' });

            if (strQry != "")
            {
                if (filterQry != "")
                    filterQry += " EXCEPT ";

                // EXCEPT compares whole rows, so the excluded select must build Id the same way as
                // the included one. That is '' under an ALL rule and the code otherwise, or no row
                // would be removed.
                filterQry += "SELECT " + entityIdCol + " AS EntityId, " + (includeAll ? "''" : entityIdCol) + " AS Id, '" + entityType + "' AS EntityType " +
                                 "FROM " + tableName + " " +
                                 "WHERE " + entityIdCol + " IN (" + strQry + ")";
            }

            return filterQry;
        }

        /// <summary>
        /// The client version selects SubCd from DLMAST. The base set comes from ALLCL (all
        /// clients) or from listed CL codes, and it adds clients whose branch, AP, RM or dealer
        /// column matches ALLCL&lt;type&gt; rows. Exclusions are gathered into a one-column SubCd
        /// query and applied at the end.
        /// </summary>
        private String filterQuery(String side, DataTable tblChatGroupDetail)
        {
            // With no group rows there is nothing to match, and the "" result makes
            // GenerateChatList fall back to an empty query.
            if (tblChatGroupDetail.Rows.Count == 0)
                return "";

            String filterQry = "";
            String strQry = "";
            String exceptQry = "";

            if (tblChatGroupDetail.Select("Type='ALLCL' AND Side='" + side + "' AND Except=0 AND EntityId=''").Count() > 0)
            {
                filterQry += "SELECT SubCd AS EntityId, '' AS Id, 'CL' AS EntityType FROM " + garvaNor.ssFunctions.GetDbTableName("DLMAST");
            }
            else
            {
                foreach (DataRow dr in tblChatGroupDetail.Select("Type='CL' AND Side='" + side + "' AND Except=0 AND EntityId<>''"))
                {
                    strQry += String.Format("'{0}',", dr["EntityId"]);
                }
                strQry = strQry.TrimEnd(new char[] { ',' });

                if (strQry != "")
                {
                    if (filterQry != "")
                        filterQry += " UNION ";

                    filterQry += "SELECT SubCd AS EntityId, SubCd AS Id, 'CL' AS EntityType FROM " + garvaNor.ssFunctions.GetDbTableName("DLMAST") +
                                 " WHERE SubCd IN (" + strQry + ")";
                }
            }

            // Each key is a group row Type, and each value is the DLMAST column that Type matches
            // on. That column also becomes Id, so a group found by branch B1 joins back through Id
            // = 'B1'.
            Dictionary<String, String> fieldMapping = new Dictionary<String, String>();
            fieldMapping.Add("ALLCLBR", "BranchId");
            fieldMapping.Add("ALLCLAP", "SBCode");
            fieldMapping.Add("ALLCLRM", "RMCode");
            fieldMapping.Add("ALLCLDLR", "DLRCode");

            foreach (var fieldMap in fieldMapping)
            {
                strQry = "";

                foreach (DataRow dr in tblChatGroupDetail.Select("Type='" + fieldMap.Key + "' AND Side='" + side + "' AND Except=0 AND EntityId<>''"))
                {
                    strQry += String.Format("'{0}',", dr["EntityId"]);
                }
                strQry = strQry.TrimEnd(new char[] { ',' });

                if (strQry != "")
                {
                    if (filterQry != "")
                        filterQry += " UNION ";

                    filterQry += "SELECT SubCd AS EntityId, " + fieldMap.Value + " AS Id, 'CL' AS EntityType " +
                                     "FROM " + garvaNor.ssFunctions.GetDbTableName("DLMAST") + " WHERE " + fieldMap.Value + " IN (" + strQry + ")";
                }

                strQry = "";
                foreach (DataRow dr in tblChatGroupDetail.Select("Type='" + fieldMap.Key + "' AND Side='" + side + "' AND Except=1 AND EntityId<>''"))
                {
                    strQry += String.Format("'{0}',", dr["EntityId"]);
                }
                strQry = strQry.TrimEnd(new char[] { ',' });

                if (strQry != "")
                {
                    if (exceptQry != "")
                        exceptQry += " UNION ";

                    // Exclusions stay a single SubCd column, so they can be joined by UNION across
                    // types whatever Id each include used.
                    exceptQry += "SELECT SubCd " +
                                     "FROM " + garvaNor.ssFunctions.GetDbTableName("DLMAST") + " WHERE " + fieldMap.Value + " IN (" + strQry + ")";
                }
            }

            strQry = "";
            foreach (DataRow dr in tblChatGroupDetail.Select("Type='CL' AND Side='" + side + "' AND Except=1 AND EntityId<>''"))
            {
                strQry += String.Format("'{0}',", dr["EntityId"]);
            }
            strQry = strQry.TrimEnd(new char[] { ',' });

            if (strQry != "")
            {
                if (exceptQry != "")
                    exceptQry += " UNION ";

                exceptQry += "SELECT SubCd FROM " + garvaNor.ssFunctions.GetDbTableName("DLMAST") +
                             " WHERE SubCd IN (" + strQry + ")";
            }

            // NOT IN is used here instead of EXCEPT because exceptQry has one column and filterQry
            // has three. When there are exclusions but no includes, filterQry stays "" and the
            // result is empty. For example, include ALLCLBR B1 and exclude CL C9 gives "SELECT *
            // FROM (... WHERE BranchId IN ('B1')) AS F WHERE F.EntityId NOT IN (... SubCd IN
            // ('C9'))".
            if (filterQry != "" && exceptQry != "")
                filterQry = "SELECT * FROM (" + filterQry + ") AS F WHERE F.EntityId NOT IN (" + exceptQry + ")";

            return filterQry;
        }

        /// <summary>
        /// Runs in two passes, one for each side of the groups the entity is on, then builds and
        /// stores the combined partner list. It uses the session's shared open connection for every
        /// command, and it creates or replaces the temp table named after entityId.
        /// </summary>
        public void GenerateChatList(String entityType, String entityId)
        {
            //WE NEED TO GET GROUPS ASSOCIATED WITH THIS ENTITY TYPE
            String strQry = "SELECT * FROM MCADMIN..ChatGroupDetail WHERE [Type] LIKE '%' + @EntityType + '%'";

            SqlDataAdapter daGroups = new SqlDataAdapter(strQry, ssApp.oApp.SessionVars.oDbEngine.oConnection);
            // The LIKE match is a substring match. So "CL" also loads the ALLCL and ALLCLBR rows,
            // and "RM" also loads the CRM and ALLRM rows. The null value is replaced with ""
            // because a parameter whose value is null is not sent at all, and the query would then
            // fail.
            daGroups.SelectCommand.Parameters.AddWithValue("@EntityType", entityType ?? "");
            DataTable tblChatGroupDetail = new DataTable();
            daGroups.Fill(tblChatGroupDetail);

            //THIS FILTER QUERY WILL FIND THE QUERY FOR GETTING ALL THE ENTITY CODES OF ENTITYTYPE ASSOCIATED WITH THIS ENTITY TYPE CHAT
            String filter = "";
            switch (entityType)
            {
                case "CL": { filter = filterQuery("L", tblChatGroupDetail); break; }
                default: { filter = filterQuery("L", entityType, tblChatGroupDetail); break; }
            }

            // The filter lists entities with their Ids. Ids whose EntityId is the caller's entity
            // pick the left-side group rows, and this query returns the right-side rows of those
            // groups. For example, RM R1 gives filter row (R1, R1, 'RM'), which matches group G1's
            // left row with EntityId R1 and returns G1's right rows. When the filter is "", the
            // query is replaced by WHERE 1=2, which gives an empty table with the right columns.
            strQry = @"SELECT * FROM MCADMIN..ChatGroupDetail
					   WHERE GroupCode IN (SELECT DISTINCT GroupCode FROM MCADMIN..ChatGroupDetail 
					   WHERE EntityId IN (SELECT X.Id FROM (" + filter + @") AS X
					   WHERE X.EntityId = @EntityId) 
					   AND [Type] LIKE '%' + @EntityType + '%' AND Side = 'L') " +
                        "AND Side = 'R'";

            //WILL FIND THAT MATCHING QUERY TO FIND OTHER ENTITIES
            if (filter == "")
                strQry = "SELECT * FROM MCADMIN..ChatGroupDetail WHERE 1=2";

            SqlDataAdapter daEntityCodeRight = new SqlDataAdapter(strQry, ssApp.oApp.SessionVars.oDbEngine.oConnection);
            daEntityCodeRight.SelectCommand.Parameters.AddWithValue("@EntityId", entityId ?? "");
            daEntityCodeRight.SelectCommand.Parameters.AddWithValue("@EntityType", entityType ?? "");

            DataTable tblChatGroupDetail1 = new DataTable();
            daEntityCodeRight.Fill(tblChatGroupDetail1);

            //THIS FILTER QUERY WILL FILTER THAT ENTITY TYPE CODES FROM ACTUAL ENTITY TYPE TABLE EG : SBMAST, RMMAST, CLMAST, BRANCHES, ETC
            switch (entityType)
            {
                // The mirror pass reuses the first loaded rows, with the entity now on the right
                // side, and collects the left rows of those groups.
                case "CL": { filter = filterQuery("R", tblChatGroupDetail); break; }
                default: { filter = filterQuery("R", entityType, tblChatGroupDetail); break; }
            }

            strQry = @"SELECT * FROM MCADMIN..ChatGroupDetail
					   WHERE GroupCode IN (SELECT DISTINCT GroupCode FROM MCADMIN..ChatGroupDetail 
					   WHERE EntityId IN (SELECT X.Id FROM (" + filter + @") AS X
					   WHERE X.EntityId = @EntityId) 
					   AND [Type] LIKE '%' + @EntityType + '%' AND Side = 'R') " +
                        "AND Side = 'L'";

            //WILL FIND THAT MATCHING QUERY TO FIND OTHER ENTITIES
            if (filter == "")
                strQry = "SELECT * FROM MCADMIN..ChatGroupDetail WHERE 1=2";

            SqlDataAdapter daEntityCodeLeft = new SqlDataAdapter(strQry, ssApp.oApp.SessionVars.oDbEngine.oConnection);
            daEntityCodeLeft.SelectCommand.Parameters.AddWithValue("@EntityId", entityId ?? "");
            daEntityCodeLeft.SelectCommand.Parameters.AddWithValue("@EntityType", entityType ?? "");

            DataTable tblChatGroupDetail2 = new DataTable();
            daEntityCodeLeft.Fill(tblChatGroupDetail2);


            strQry = "";
            // Each opposite-side row set is turned into entity lists for every known type. The
            // right rows are filtered as side "R" and the left rows as side "L", and all non-empty
            // lists are joined by UNION.
            string[] filterEntityTypes = new string[] { "CL", "BR", "AP", "RM", "DLR", "CRM" };

            String fullFilterQry = "";

            //RESTORE Right entities
            if (tblChatGroupDetail1.Rows.Count != 0)
            {
                foreach (var filt in filterEntityTypes)
                {
                    if (filt == "CL")
                    {
                        filter = filterQuery("R", tblChatGroupDetail1);
                    }
                    else
                    {
                        filter = filterQuery("R", filt, tblChatGroupDetail1);
                    }

                    if (filter != "")
                    {
                        if (fullFilterQry != "")
                            fullFilterQry += " UNION ";

                        fullFilterQry += filter;
                    }
                }
            }

            //RESTORE Left entities
            if (tblChatGroupDetail2.Rows.Count != 0)
            {
                foreach (var filt in filterEntityTypes)
                {
                    if (filt == "CL")
                    {
                        filter = filterQuery("L", tblChatGroupDetail2);
                    }
                    else
                    {
                        filter = filterQuery("L", filt, tblChatGroupDetail2);
                    }

                    if (filter != "")
                    {
                        if (fullFilterQry != "")
                            fullFilterQry += " UNION ";

                        fullFilterQry += filter;
                    }
                }
            }

            // A "##" name makes a global temp table, visible to other connections, with one per
            // entity id. For example, R1 gives [##R1_ChatList], and any ']' in the id is doubled
            // so the bracketed name stays one identifier.
            String tmpName = "##" + entityId + "_ChatList";
            String quotedTmpName = "[" + tmpName.Replace("]", "]]") + "]";

            if (fullFilterQry != "")
            {
                // OBJECT_ID finds a temp table only through its tempdb-qualified name, which is
                // why @TmpObject carries that prefix. Dropping first lets each call replace the
                // previous list, and SELECT INTO takes its column types from the union.
                strQry = @"IF OBJECT_ID(@TmpObject) IS NOT NULL
						   BEGIN
							DROP TABLE " + quotedTmpName + @"
						   END
						   SELECT X.EntityId, X.EntityType INTO " + quotedTmpName + " FROM (" + fullFilterQry + ") AS X";

                SqlCommand cmd = new SqlCommand(strQry, ssApp.oApp.SessionVars.oDbEngine.oConnection);
                cmd.Parameters.AddWithValue("@TmpObject", "TempDb.dbo." + quotedTmpName);
                cmd.ExecuteNonQuery();
            }
            else
            {
                // With no partners, an empty table with the same two columns is still created, so
                // readers find the table rather than a stale or missing one.
                strQry = @"IF OBJECT_ID(@TmpObject) IS NOT NULL
						   BEGIN
							DROP TABLE " + quotedTmpName + @"
						   END
						   CREATE TABLE " + quotedTmpName + " (EntityId varchar(10), EntityType varchar(100))";

                SqlCommand cmd = new SqlCommand(strQry, ssApp.oApp.SessionVars.oDbEngine.oConnection);
                cmd.Parameters.AddWithValue("@TmpObject", "TempDb.dbo." + quotedTmpName);
                cmd.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// CRM connections go into the static lstCRM, and all other user types join a SignalR group
    /// named after their userType. Hub instances are created per call, which is why the list is
    /// static and every access locks it.
    /// </summary>
    public class NotifyHub : Hub
    {
        internal static List<User> lstCRM = new List<User>();

        public override Task OnConnected()
        {
            User user = new User();
            user.UserId = Context.QueryString["userId"];
            user.UserName = Context.QueryString["userName"];
            user.UserType = Context.QueryString["userType"];
            user.ConnectionId = Context.ConnectionId;

            if (Context.QueryString["userType"] == "CRM")
            {
                lock (lstCRM)
                {
                    lstCRM.Add(user);
                }
            }
            else
            {
                Groups.Add(Context.ConnectionId, Context.QueryString["userType"]);
            }

            return base.OnConnected();
        }

        public override Task OnDisconnected(bool stopCalled)
        {
            IEnumerable<User> users = null;

            if (Context.QueryString["userType"] == "CRM")
            {
                lock (NotifyHub.lstCRM)
                {
                    // Where is lazy, so Any and First must run inside the lock. Only the first
                    // entry with this connection id is removed.
                    users = NotifyHub.lstCRM.Where(u => u.ConnectionId == Context.ConnectionId);
                    if (users.Any())
                    {
                        NotifyHub.lstCRM.Remove(users.First());
                    }
                }
            }
            else
            {
                Groups.Remove(Context.ConnectionId, Context.QueryString["userType"]);
            }

            return base.OnDisconnected(stopCalled);
        }

        public override Task OnReconnected()
        {
            IEnumerable<User> users = null;

            //User object
            User user = new User();
            user.UserId = Context.QueryString["userId"];
            user.UserName = Context.QueryString["username"];
            user.UserType = Context.QueryString["userType"];
            user.ConnectionId = Context.ConnectionId;

            if (Context.QueryString["userType"] == "CRM")
            {
                lock (NotifyHub.lstCRM)
                {
                    users = NotifyHub.lstCRM.Where(u => u.ConnectionId == Context.ConnectionId);
                    // The user is added only if this connection id is not listed yet, so a
                    // reconnect after a missed disconnect does not duplicate the entry.
                    if (!users.Any())
                    {
                        NotifyHub.lstCRM.Add(user);
                    }
                }
            }
            else
            {
                Groups.Add(Context.ConnectionId, Context.QueryString["userType"]);
            }

            return base.OnReconnected();
        }

        /// <summary>
        /// Sends only to the group named by userType. CRM connections are never added to a group,
        /// so they never receive these broadcasts. The time is server-local, formatted as text.
        /// </summary>
        public void BroadcastMsgToAll(String sender, String userType, String msg)
        {
            String time = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
            Clients.Group(userType).recieveMessage(sender, time, msg);
        }
    }

    public class ChatHub : Hub
    {
        /// <summary>
        /// The online users shared by all ChatHub instances, each with its current connection id.
        /// Every read and write locks the list itself.
        /// </summary>
        internal static List<User> lstUsers = new List<User>();

        public override Task OnConnected()
        {
            // Connections without a userId are not tracked and so cannot receive direct messages.
            if (Context.QueryString["userId"] != null)
            {
                User user = new User();
                user.UserId = Context.QueryString["userId"];
                user.UserName = Context.QueryString["userName"];
                user.UserType = Context.QueryString["userType"];
                user.ConnectionId = Context.ConnectionId;
                lock (ChatHub.lstUsers)
                {
                    // OnConnected replaces any entry with the same UserId, so the latest
                    // connection for a user is the one that receives messages.
                    var x = ChatHub.lstUsers.Where(u => u.UserId == Context.QueryString["userId"]);
                    if (!x.Any())
                    {
                        ChatHub.lstUsers.Add(user);
                    }
                    else
                    {
                        ChatHub.lstUsers.Remove(x.First());
                        ChatHub.lstUsers.Add(user);
                    }
                }
            }

            return base.OnConnected();
        }

        public override Task OnDisconnected(bool stopCalled)
        {
            IEnumerable<User> users = null;
            lock (ChatHub.lstUsers)
            {
                // Removal is by connection id. If a newer connection has already replaced this
                // user's entry, nothing is found and the newer entry stays.
                users = ChatHub.lstUsers.Where(u => u.ConnectionId == Context.ConnectionId);

                if (users.Any())
                {
                    ChatHub.lstUsers.Remove(users.First());
                }
            }

            return base.OnDisconnected(stopCalled);
        }

        public override Task OnReconnected()
        {
            User user = new User();
            user.UserId = Context.QueryString["userId"];
            user.UserName = Context.QueryString["username"];
            user.UserType = Context.QueryString["userType"];
            user.ConnectionId = Context.ConnectionId;

            lock (ChatHub.lstUsers)
            {
                var x = ChatHub.lstUsers.Where(u => u.ConnectionId == Context.ConnectionId);

                if (!x.Any())
                {
                    ChatHub.lstUsers.Add(user);
                }
            }

            return base.OnReconnected();
        }

        public void SendMsgToParticular(String fromId, String toId, String toType, String msg)
        {
            IEnumerable<User> matchingUser = null;
            IEnumerable<User> matchingUser1 = null;
            lock (ChatHub.lstUsers)
            {
                // ToList copies the matches while the lock is held, so the later reads never walk
                // the shared list unlocked.
                matchingUser = ChatHub.lstUsers.Where(u => u.UserId == fromId).ToList();
                matchingUser1 = ChatHub.lstUsers.Where(u => u.UserId == toId).ToList();
            }

            // The sender is the user this connection was opened for
            if (matchingUser1.Any() && fromId == Context.QueryString["userId"])
            {
                DateTime sendTime = DateTime.Now;
                // Delivers to the first matching connection of the recipient only. If the
                // recipient is not listed, the message is neither sent nor stored.
                Clients.Client(matchingUser1.First().ConnectionId).recieveMessage(fromId, toId, sendTime.ToString("dd/MM/yyyy HH:mm:ss"), msg);

                String strQry = @"INSERT INTO MCADMIN.dbo.Chats (FromId, FromName, ToId, ToName, DtTm, Msg)
								  VALUES (@FromId, @FromName, @ToId, @ToName, @DtTm, @Msg)";

                // A hub has no ASP.NET session, so it writes through the app-wide context.
                SqlCommand cmd = new SqlCommand(strQry, ssConnApp.oApp.oDbEngine.oConnection);
                cmd.Parameters.AddWithValue("@FromId", fromId ?? "");
                // The sender's name comes from the user list when the sender is online, otherwise
                // "". Every null is replaced with "" so the parameters are always sent.
                cmd.Parameters.AddWithValue("@FromName", (matchingUser.Any() ? matchingUser.First().UserName : null) ?? "");
                cmd.Parameters.AddWithValue("@ToId", toId ?? "");
                cmd.Parameters.AddWithValue("@ToName", matchingUser1.First().UserName ?? "");
                // The stored time is the same moment that was sent to the recipient.
                cmd.Parameters.AddWithValue("@DtTm", sendTime);
                cmd.Parameters.AddWithValue("@Msg", msg ?? "");
                cmd.ExecuteNonQuery();
            }
        }
    }

    public class Startup
    {
        /// <summary>
        /// Middleware runs in the order it is registered, so the wrapper must be added before
        /// MapSignalR for SignalR to write into it.
        /// </summary>
        public void Configuration(IAppBuilder app)
        {
            // SignalR flushes each reply through FlushAsync, which the OWIN host runs as HttpResponseBase.BeginFlush: Mono's System.Web lacks it
            app.Use((context, next) => { context.Response.Body = new SyncFlushStream(context.Response.Body); return next(); });
            app.MapSignalR();
        }
    }

    // The response stream for SignalR under Mono: FlushAsync flushes at once (HttpResponse.Flush).
    class SyncFlushStream : Stream
    {
        /// <summary>
        /// The wrapped response body, which receives every write and flush.
        /// </summary>
        readonly Stream inner;
        public SyncFlushStream(Stream inner) { this.inner = inner; }
        /// <summary>
        /// Flushes synchronously and returns a task that is already complete. The cancellation
        /// token is not used.
        /// </summary>
        public override Task FlushAsync(System.Threading.CancellationToken cancellationToken) { inner.Flush(); return Task.FromResult(0); }
        public override void Flush() { inner.Flush(); }
        public override void Write(byte[] buffer, int offset, int count) { inner.Write(buffer, offset, count); }
        /// <summary>
        /// The stream is write-only, so reads, seeking, length and position all throw
        /// NotSupportedException, in line with CanRead and CanSeek returning false.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }
        public override bool CanRead { get { return false; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
    }
}
