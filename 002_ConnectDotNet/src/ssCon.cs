/*
 * Short accessors for the current session's application object and its database engine.
 */
using garvaNor;

namespace Connect_DotNet
{
    public class ssCon
    {

        public static ssConnectApplication vars()
        {
            return ssApp.oApp.SessionVars;
        }

        public static DbEngineMssql Db()
        {
            return vars().oDbEngine;
        }
    }
}
