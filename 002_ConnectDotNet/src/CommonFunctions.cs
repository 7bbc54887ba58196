/*
 * Functions shared by the pages and controllers of the web application. A partial class: each
 * folder's file adds the members its pages call (here: the per-session context made at the hand-off
 * from the back office, current-company table names and folders).
 */
using System;
using System.IO;

namespace Connect_DotNet
{
    public partial class CommonFunctions
    {
        /// <summary>
        /// Makes the context of this ASP.NET session from the back office's session id (a row of
        /// wwSession): a new ssConnectApplication with its engine and INI settings, registered in
        /// ssApp.oApp.SessionVars under Session.SessionID. Only then is cSessionId set, because its
        /// setter reads the wwSession row through SessionVars and writes the database names back
        /// there. A context already registered for this session is replaced.
        /// </summary>
        public static void NewSessionVars(string sessionId)
        {
            ssConnectApplication oSessionVars = new ssConnectApplication();
            oSessionVars.InitialApplication();
            oSessionVars.cIniFile = "shrdbms_web.ini";

            ssApp.oApp.DeleteSessionVars(System.Web.HttpContext.Current.Session.SessionID);
            ssApp.oApp.SessionVars = oSessionVars;

            oSessionVars.cSessionId = sessionId;
        }

        /// <summary>
        /// The table's name in the session's current-company database: [db].[dbo].[TABLE].
        /// </summary>
        public static string getCurrentDbTableName(string cTableName)
        {
            return "[" + ssApp.oApp.SessionVars.cDbName + "].[dbo].[" + cTableName.Trim().ToUpper() + "]";
        }

        /// <summary>
        /// Makes the folder if it is missing and gives its path back.
        /// </summary>
        public static string getFolder(string cFolderPath)
        {
            if (!Directory.Exists(cFolderPath))
            {
                Directory.CreateDirectory(cFolderPath);
            }
            return cFolderPath;
        }
    }
}
