/*
 * Reads a query into a table (AddEdit_DP_Account's DP list). ConnectionStringDEM is the demat
 * database's connection: that database stands on the program's own server, so it is the program's
 * connection (the queries name the DEMAT database themselves); no other server is reached from here.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using garvaNor;

namespace Connect_DotNet
{
    public static class DataAccess
    {
        public static string ConnectionStringDEM
        {
            get { return garvaNor.ssApp.oApp.oDbEngine.oConnection != null ? garvaNor.ssApp.oApp.oDbEngine.cConnectString : ""; }
        }

        public static SqlParameter ssCommandParameter(string cName, object oValue)
        {
            return new SqlParameter(cName, oValue ?? DBNull.Value);
        }

        public static ssDataTable GetDataTable(string cSql, string cConnectionString, params SqlParameter[] aParameters)
        {
            if (cConnectionString != ConnectionStringDEM)
                throw new ArgumentException("No connection to that server here: only the program's own (ConnectionStringDEM).");
            return new ssDataTable("", cSql, false, new List<SqlParameter>(aParameters));
        }
    }
}
