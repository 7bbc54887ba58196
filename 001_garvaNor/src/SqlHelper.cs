/*
 * Runs a command text on an open connection: the three calls that DbEngineMssql makes.
 */
using System.Data;
using System.Data.SqlClient;

namespace garvaNor
{
    /// <summary>
    /// Wraps the command text in a SqlCommand of the given CommandType on the caller's connection,
    /// then fills a DataSet, returns the affected-row count or hands back a live reader.
    /// </summary>
    public static class SqlHelper
    {
        public static DataSet ExecuteDataset(SqlConnection oConnection, CommandType commandType, string cCommandText)
        {
            DataSet oDataSet = new DataSet();
            // Fill adds one table per result set, named Table, Table1 and so on.
            using (SqlDataAdapter oAdapter = new SqlDataAdapter(new SqlCommand(cCommandText, oConnection) { CommandType = commandType }))
                oAdapter.Fill(oDataSet);
            return oDataSet;
        }

        public static int ExecuteNonQuery(SqlConnection oConnection, CommandType commandType, string cCommandText)
        {
            using (SqlCommand oCommand = new SqlCommand(cCommandText, oConnection) { CommandType = commandType })
                return oCommand.ExecuteNonQuery();
        }

        public static SqlDataReader ExecuteReader(SqlConnection oConnection, CommandType commandType, string cCommandText)
        {
            // The reader holds the connection until the caller closes it.
            return new SqlCommand(cCommandText, oConnection) { CommandType = commandType }.ExecuteReader();
        }
    }
}
