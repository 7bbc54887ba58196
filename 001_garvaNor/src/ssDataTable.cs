/*
 * A DataTable that loads itself by SQL over the application's shared connection and keeps a record
 * pointer for moving through, editing and appending rows. Each constructor fills schema and data,
 * optionally builds update commands, and points at the first row. Edits go to the current row, or
 * to a pending new row started by ssAppendBlank. ssUpdate fills null columns with defaults and
 * writes every pending change back through the same adapter.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace garvaNor
{
    public class ssDataTable : DataTable
    {
        #region Class Variables
        /// <summary>
        /// Kept for ssUpdate, which can write back only if commands were built at construction.
        /// </summary>
        private SqlDataAdapter _sqlAdapter;
        private DataRow _ssDataRow;
        /// <summary>
        /// True from ssAppendBlank until a successful ssUpdate; while set, ssReplace writes to the
        /// pending new row.
        /// </summary>
        private bool _isAppendBlank;
        #endregion

        #region Properties
        private string _tableName = "";

        /// <summary>
        /// -1 means no current row; it becomes 0 after a fill that returned rows.
        /// </summary>
        private int _rowIndex = -1;
        /// <summary>
        /// Filter used by ssReplaceAll; it stays in force for later calls once the three-argument
        /// overload has set it.
        /// </summary>
        private string _whereClause = "";

        public DataRow ssDataRow
        {
            get { return _ssDataRow; }
            set { _ssDataRow = value; }
        }
        #endregion
        /// <summary>
        /// With empty SQL the query is built from the table name, and update commands are enabled.
        /// </summary>
        public ssDataTable(string tableName) : this(tableName, "", true){}

        public ssDataTable(string tableName, string cSql, bool update)
        {
            _tableName = tableName;
            if (cSql.ssEmpty())
            {
                var oDataFilter = new ssDataFilter(tableName);
                cSql = oDataFilter.Sql();
            }
            _sqlAdapter = new SqlDataAdapter(cSql, ssApp.oApp.oDbEngine.oConnection);
            // Schema is loaded before data, so keys and column types come from the source, which
            // Update and key lookups need.
            _sqlAdapter.FillSchema(this, SchemaType.Source);
            _sqlAdapter.Fill(this);
            if (update)
            {
                _sqlAdapter.SqlBuildCommands();
            }
            // An empty result leaves the index at -1 and ssDataRow null.
            if (Rows.Count > 0)
            {
                _rowIndex++;
                _ssDataRow = Rows[_rowIndex];
            }
        }

        /// <summary>
        /// Parameters are added to the command as given. An ADO.NET SqlParameter can belong to only
        /// one collection, so passing one already used by another command throws.
        /// </summary>
        public ssDataTable(string tableName, string cSql, bool update, List<SqlParameter> sqlParameters)
        {
            _tableName = tableName;
            if (cSql.ssEmpty())
            {
                var oDataFilter = new ssDataFilter(tableName);
                cSql = oDataFilter.Sql();
            }
            using (SqlCommand oSqlCommand = new SqlCommand(cSql, ssApp.oApp.oDbEngine.oConnection))
            {
                if (sqlParameters != null)
                {
                    foreach (SqlParameter sqlParameter in sqlParameters)
                    {
                        oSqlCommand.Parameters.Add(sqlParameter);
                    }
                }
                _sqlAdapter = new SqlDataAdapter(oSqlCommand);
                _sqlAdapter.FillSchema(this, SchemaType.Source);
                _sqlAdapter.Fill(this);

                if (update)
                {
                    _sqlAdapter.SqlBuildCommands();
                }
                if (Rows.Count > 0)
                {
                    _rowIndex++;
                    _ssDataRow = Rows[_rowIndex];
                }
            }
        }

        /// <summary>
        /// Dictionary keys are the parameter names. A SqlParameter value is renamed to its key; any
        /// other value goes through AddWithValue, which infers the type from the value.
        /// </summary>
        public ssDataTable(string tableName, string cSql, bool update, Dictionary<string, object> parameters)
        {
            _tableName = tableName;
            if (cSql.ssEmpty())
            {
                var oDataFilter = new ssDataFilter(tableName);
                cSql = oDataFilter.Sql();
            }
            using (SqlCommand oSqlCommand = new SqlCommand(cSql, ssApp.oApp.oDbEngine.oConnection))
            {
                if (parameters != null)
                {
                    foreach (KeyValuePair<string, object> parameter in parameters)
                    {
                        SqlParameter sqlParameter = parameter.Value as SqlParameter;

                        if (sqlParameter != null)
                        {
                            sqlParameter.ParameterName = parameter.Key;
                            oSqlCommand.Parameters.Add(sqlParameter);
                        }
                        else
                        {
                            oSqlCommand.Parameters.AddWithValue(parameter.Key, parameter.Value ?? System.DBNull.Value);
                        }
                    }
                }
                _sqlAdapter = new SqlDataAdapter(oSqlCommand);
                _sqlAdapter.FillSchema(this, SchemaType.Source);
                _sqlAdapter.Fill(this);

                if (update)
                {
                    _sqlAdapter.SqlBuildCommands();
                }
                if (Rows.Count > 0)
                {
                    _rowIndex++;
                    _ssDataRow = Rows[_rowIndex];
                }
            }
        }
        
        /// <summary>
        /// Moves by count, backwards when negative, only if the target is inside the table;
        /// otherwise the pointer stays. With 3 rows at index 2, ssSkip() leaves it at 2.
        /// </summary>
        public void ssSkip(int count=1)
        {
            int nextRowIndex = _rowIndex + count;
            if (nextRowIndex >= 0 && nextRowIndex < Rows.Count)
            {
                _rowIndex = nextRowIndex;
                if (!_isAppendBlank)
                {
                    _ssDataRow = Rows[_rowIndex];
                }
            }
        }

        /// <summary>
        /// Outside append mode it writes to Rows[_rowIndex], so on an empty table (index -1) it
        /// throws. Exceptions are rethrown, and success returns true.
        /// </summary>
        public bool ssReplace(string columnName, object value)
        {
            try
            {
                if (_isAppendBlank)
                {
                    _ssDataRow[columnName] = value;
                }
                else
                {
                    Rows[_rowIndex][columnName] = value;
                }
            }
            catch (System.Exception x)
            {
                throw x;
            }
            return true;
        }

        /// <summary>
        /// Applies the value to every row matching _whereClause, where an empty clause selects all
        /// rows. The pointer moves to each match in turn and is left on the last one.
        /// </summary>
        public bool ssReplaceAll(string columnName, object value)
        {
            bool ReplaceResult = true;
            DataRow pendingRow = ssDataRow;
            foreach (var row in Select(_whereClause))
            {
                _rowIndex = Rows.IndexOf(row);
                ssDataRow = row;
                ReplaceResult = ssReplace(columnName, value);
                if (!ReplaceResult)
                {
                    break;
                }
            }
            if (_isAppendBlank)
            {
                ssDataRow = pendingRow;
            }
            return ReplaceResult;
        }
        
        public bool ssReplaceAll(string columnName, object value, string whereClause)
        {
            _whereClause = whereClause;
            return ssReplaceAll(columnName, value);
        }

        /// <summary>
        /// The new row stays detached until ssUpdate adds it, and append mode stays on until then.
        /// </summary>
        public void ssAppendBlank()
        {
            _isAppendBlank = true;
            ssDataRow = NewRow();
        }

        /// <summary>
        /// Null columns get type defaults first: a single space for string and char, 0 for bool and
        /// integers, 0.0 for decimal and double, and a fixed early date string for DateTime; other
        /// types stay null. Update then sends every changed row in the table, not just the current
        /// one.
        /// </summary>
        public void ssUpdate()
        {
            foreach (DataColumn oCol in Columns)
            {
                if (ssDataRow[oCol.ColumnName].ssIsNull())
                {
                    // The single | is a non-short-circuit OR on two bools, with the same result as
                    // ||.
                    if (oCol.DataType == typeof(string) | oCol.DataType == typeof(char))
                    {
                        ssDataRow[oCol.ColumnName] = " ";
                    }
                    else if (oCol.DataType == typeof(bool))
                    {
                        ssDataRow[oCol.ColumnName] = 0;
                    }
                    else if (oCol.DataType == typeof(int) || oCol.DataType == typeof(long))
                    {
                        ssDataRow[oCol.ColumnName] = 0;
                    }
                    else if (oCol.DataType == typeof(decimal) || oCol.DataType == typeof(double))
                    {
                        ssDataRow[oCol.ColumnName] = 0.0;
                    }
                    else if (oCol.DataType == typeof(System.DateTime))
                    {
                        ssDataRow[oCol.ColumnName] = "01/01/1900";
                    }
                }
            }
            try
            {
                if (_isAppendBlank && ssDataRow.RowState == DataRowState.Detached)
                {
                    // Only the appended row needs adding, since loaded rows already belong to the
                    // table.
                    Rows.Add(ssDataRow);
                }
                _sqlAdapter.Update(this);
                _isAppendBlank = false;
            }
            catch (System.Exception x)
            {
                throw x;
            }
        }

        /// <summary>True when the table holds a row.</summary>
        public bool HasRows { get { return Rows.Count > 0; } }

        /// <summary>The first row, or null when there is none.</summary>
        public DataRow FirstRow()
        {
            return Rows.Count > 0 ? Rows[0] : null;
        }
    }
}
