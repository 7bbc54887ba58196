/*
 * Runs single-value queries on the current session's database engine, with one overload first
 * mapping the table name through GetDbTableName.
 */
using System.Data.SqlClient;

namespace Connect_DotNet
{
    public class ssAppFunctions
    {


        public static string GetSingleField(string cTable, string column, string where)
        {
            
            return ssApp.oApp.SessionVars.oDbEngine.GetSingleField(garvaNor.ssFunctions.GetDbTableName(cTable),column,where);

        }

        public static string GetSingleField(string csql)
        {
            return ssApp.oApp.SessionVars.oDbEngine.GetSingleField(csql);
        }

    }
}
