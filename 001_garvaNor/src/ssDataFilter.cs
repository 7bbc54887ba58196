using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

namespace garvaNor
{
    /// <summary>
    /// Represents an SQL query that can be used to populate instances of the DataTable and DataSet classes
    /// </summary>
    public class ssDataFilter
    {
        private Dictionary<String, ssRelation> _Relations = new Dictionary<String, ssRelation>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Gets the set of relations of which in this instance is the parent table
        /// </summary>
        public Dictionary<String, ssRelation> Relations
        {
            get { return _Relations; }
            set { _Relations = value; }
        }

        /// <summary>
        /// Gets the collection add-on objects to be used during the execution of SqlCommand objects associated with the filter
        /// </summary>
        public List<SqlParameter> sqlParameters = new List<SqlParameter>();

        private String _schema = "dbo";
        private String _tableName = "";
        private String _columns = "";
        private String _additionalColumns = "";
        private List<string> _extraColumns = new List<string>();
        private String _intoTable = "";
        private List<String> _whereClause = new List<String>();
        private String _groupByClause = "";
        private String _havingClause = "";
        private String _orderByClause = "";
        private List<ssJoinClause> _JoinClause = new List<ssJoinClause>();
        private SqlDataAdapter _dataAdapter;
        private bool _IsDistinct;
        private int _topClause;

        /// <summary>
        /// Gets a SqlDataAdapter object associated with this filter
        /// </summary>
        public SqlDataAdapter DataAdapter
        {
            get { return _dataAdapter; }
            set { _dataAdapter = value; }
        }

        /// <summary>
        /// Sets the database schema of the database table to which this filter applies
        /// </summary>
        public String Schema
        {
            set { _schema = "[" + value + "]"; }
        }

        /// <summary>
        /// Gets or sets whether the query retrieves eliminated duplicate rows
        /// </summary>
        public Boolean IsDistinct
        {
            get { return _IsDistinct; }
            set { _IsDistinct = value; }
        }

        /// <summary>
        /// Gets or sets the number of rows to return in the result set
        /// </summary>
        public Int32 TopClause
        {
            get { return _topClause; }
            set { _topClause = value; }
        }

        /// <summary>
        /// Gets or sets an optional alias to the database table to which this filter applies
        /// </summary>
        public String TableAlias { get; set; }

        /// <summary>
        /// Gets or sets the name of the database table against which the query is run
        /// </summary>
        public String TableName
        {
            get { return _tableName; }
            set {
                if (ssExtensions.ssEmpty(TableAlias))
                {
                    TableAlias = value;
                }
                _tableName = value; 
            }
        }

        /// <summary>
        /// Gets or sets the columns to be retrieved by the filter's query
        /// </summary>
        public String Columns
        {
            get
            {
                return _columns;
            }
            set
            {
                _columns = value;
            }
        }

        /// <summary>
        /// Gets or sets the total number of columns (comma-delimited) which shall be retrieved along with those specified in the _Columns property
        /// </summary>
        public String additionalColumns
        {
            get { return _additionalColumns; }
            set { _additionalColumns = value; }
        }

        /// <summary>
        /// Gets a listing of extra (and calculated) columns to be retrieved by the filter's query;
        /// these columns/fields specify 'expressions' to retrieve data from one or more columns of a table;
        /// </summary>
        public List<string> ExtraColumns
        {
            get { return _extraColumns; }
        }

        /// <summary>
        /// Gets or sets an optional INTO table to retrieve data from one recordset (query) to a newly inserted table using a SQL SELECT query
        /// </summary>
        public String IntoTable
        {
            get { return _intoTable; }
            set { _intoTable = value; }
        }

        /// <summary>
        /// Gets or sets a criterion that restricts the data retrieved by SQL statements
        /// </summary>
        public List<String> WhereClause
        {
            get { return _whereClause; }
            set { _whereClause = value; }
        }

        /// <summary>
        /// Gets or sets the group by clause of an SQL statement
        /// </summary>
        public String GroupByClause
        {
            get { return _groupByClause; }
            set { _groupByClause = value; }
        }

        /// <summary>
        /// Gets or sets the having clause of an SQL statement
        /// </summary>
        public String HavingClause
        {
            get { return _havingClause; }
            set { _havingClause = value; }
        }

        /// <summary>
        /// Gets or sets the result set retrieved by the SQL statement in which this filter takes part, to be sorted
        /// </summary>
        public String OrderByClause
        {
            get { return _orderByClause; }
            set { _orderByClause = value; }
        }

        /// <summary>
        /// Gets or sets the collection of JoinClause objects containing join conditions for SQL SELECT statements
        /// </summary>
        public List<ssJoinClause> JoinClause
        {
            get { return _JoinClause; }
            set { _JoinClause = value; }
        }

       /// <summary>
       /// Initializes a new instance of the DataFilter class
       /// </summary>
        public ssDataFilter()
        {
        }

        public ssDataFilter(String cTableName)
        {
            TableName = cTableName;
        }

        public String Sql(ssRelation ssRelation = null)
        {
            String strSql = "SELECT ";

            if (IsDistinct)
            {
                strSql += " DISTINCT";
            }
            
            if (TopClause > 0)
            {
                strSql += " TOP " + TopClause.ToString();
            }

            
            if (ssRelation == null)
            {
                strSql += " " + GetColumns();
            }
            else
            {
                strSql += " " + (ssExtensions.ssEmpty(ssRelation.ChildColumn) ? ssRelation.ParentColumn : ssRelation.ChildColumn);
            }

            if (!ssExtensions.ssEmpty(additionalColumns))
            {
                strSql += ", " + additionalColumns;
            }

            foreach (string cSql in ExtraColumns)
            {
                strSql += ", " + cSql;
            }
            

            if(!ssExtensions.ssEmpty(IntoTable))
            {
                strSql += " INTO " + IntoTable;
            }

            strSql += " FROM " + GetFromClause();
            strSql += " " + GetJoinClause();

            String cWhereClause = GetWhereClause();
            if (!ssExtensions.ssEmpty(cWhereClause))
            {
                strSql += " WHERE " + cWhereClause;
            }

            if (!ssExtensions.ssEmpty(GroupByClause))
            {
                strSql += " GROUP BY " + GroupByClause;
            }
            
            if (!ssExtensions.ssEmpty(HavingClause))
            {
                strSql += " HAVING " + HavingClause; 
            }

            if (!ssExtensions.ssEmpty(OrderByClause))
            {
                strSql += " ORDER BY " + OrderByClause; 
            }

            return strSql;            
        }

        /// <summary>
        /// Gets the columns to be retrieved by the filter's query
        /// </summary>
        private string GetColumns()
        {
            String cColumns = _columns;
            if (ssExtensions.ssEmpty(_columns))
            {
                cColumns = ssFunctions.GetTableColumns(TableName);
            }
            else
            {
                DataView oData = new DataView(ssApp.oApp.oDbEngine.OpenDatadict("oType <> '' and oName = '" + TableName + "'"));
                DataView oTypeView = new DataView(oData.ToTable(true));

                if (oTypeView.Table.Rows[0]["oType"].ToString().ToUpper().Trim() != "TABLE")
                {
                    return _columns;
                }

                var PrimaryKeys = ssFunctions.GetTablePrimaryKey(TableName).Split(new char[] { ',' });
                var ColumnsPrssent = _columns.Split(new char[] { ',' });

                foreach (var column in PrimaryKeys)
                {
                    if (!ColumnsPrssent.Contains(column, StringComparer.CurrentCultureIgnoreCase))
                    {
                        var p = ssExtensions.ssEmpty(cColumns) ? "" : ", ";
                        cColumns += (p + "[" + TableName + "].[" + column + "]");
                    }
                }
                
            }
            cColumns = Regex.Replace(cColumns, @"(?<!\w)" + Regex.Escape(TableName) + @"(?=\]?\.)", m => TableAlias);

            return cColumns;
        }

        public ssDataFilter AddWhere(String cWhereClause)
        {
            _whereClause.Add(cWhereClause);
            return this;
        }

        public ssDataFilter ssAdd(string cTable, string cField, string cValue)
        {
            addSqlParam(cField, cValue, cTable, cField, -1);
            return AddWhere(cField + " = @" + cField);
        }

        public ssDataFilter ssAdd(string cField, string cValue) { return ssAdd(TableName, cField, cValue); }

        public void ClearWhere()
        {
            _whereClause.Clear();
        }

        public void AddJoin(ssJoinClause oJoinClause)
        {
            _JoinClause.Add(oJoinClause);
        }

        public ssJoinClause AddJoin(String joinClause)
        {
            ssJoinClause oNew = new ssJoinClause();
            oNew.JoinClause = joinClause;
            _JoinClause.Add(oNew);
            return oNew;
        }

        public ssJoinClause AddJoin(String joinTable, String joinColumn)
        {
            ssJoinClause oNew = new ssJoinClause(joinTable, joinColumn);
            AddJoin(oNew);
            return oNew;
        }

        public ssJoinClause AddJoin(String joinTable, String joinColumn, String fromColumn)
        {
            ssJoinClause oNew = AddJoin(joinTable, joinColumn);
            oNew.FromColumn = fromColumn;
            return oNew;
        }

        public ssJoinClause AddJoin(String joinTable, String joinColumn, String fromColumn, String fromTable)
        {
            ssJoinClause oNew = AddJoin(joinTable, joinColumn, fromColumn);
            oNew.FromTable = fromTable;
            return oNew;
        }

        public ssJoinClause AddJoin(String joinTable, String joinColumn, String fromColumn, String fromTable, JoinType joinType)
        {
            ssJoinClause oNew = AddJoin(joinTable, joinColumn, fromColumn, fromTable);
            oNew.JoinType = joinType;
            return oNew;
        }

        public ssJoinClause AddJoin(String joinTable, String joinColumn, String fromColumn, String fromTable, JoinType joinType, ComparisonOperator comparisonOperator)
        {
            ssJoinClause oNew = AddJoin(joinTable, joinColumn, fromColumn, fromTable, joinType);
            oNew.ComparisonOperator = comparisonOperator;
            return oNew;
        }

        private String GetJoinClause()
        {
            String lcJoinclause = "";
            foreach (ssJoinClause oJoin in JoinClause)
            {
                if (!ssExtensions.ssEmpty(oJoin.JoinClause))
                {
                    lcJoinclause += " " + oJoin.JoinClause;
                    continue;
                }

                String lcJoinType = "";
                if (oJoin.JoinType == JoinType.InnerJoin)
                {
                    lcJoinType = "INNER JOIN";
                }
                else if (oJoin.JoinType == JoinType.LeftJoin)
                {
                    lcJoinType = "LEFT JOIN";
                }
                else if (oJoin.JoinType == JoinType.RightJoin)
                {
                    lcJoinType = "RIGHT JOIN";
                }
                else if (oJoin.JoinType == JoinType.FullJoin)
                {
                    lcJoinType = "FULL JOIN";
                }

                String lcComparisonOperator = "";
                if (oJoin.ComparisonOperator == ComparisonOperator.Equals)
                {
                    lcComparisonOperator = "=";
                }
                else if (oJoin.ComparisonOperator == ComparisonOperator.GreaterThan)
                {
                    lcComparisonOperator = ">";
                }
                else if (oJoin.ComparisonOperator == ComparisonOperator.LessThan)
                {
                    lcComparisonOperator = "<";
                }
                else if (oJoin.ComparisonOperator == ComparisonOperator.NotEquals)
                {
                    lcComparisonOperator = "<>";
                }

                if (ssExtensions.ssEmpty(oJoin.FromTable))
                {
                    oJoin.FromTable = TableAlias;
                }

                if (ssExtensions.ssEmpty(oJoin.FromColumn))
                {
                    oJoin.FromColumn = oJoin.JoinColumn;
                }

                if (ssExtensions.ssEmpty(oJoin.JoinTableAlias))
                {
                    oJoin.JoinTableAlias = oJoin.JoinTable;
                }

                String joinTableName = ssFunctions.GetDbTableName(oJoin.JoinTable);
                lcJoinclause += " " + lcJoinType + " " + joinTableName + " AS " + oJoin.JoinTableAlias + 
                                " ON \r\n                                   " + oJoin.JoinTableAlias + 
                                "." + oJoin.JoinColumn + " \r\n                                   " + lcComparisonOperator + 
                                " \r\n                                   " + oJoin.FromTable + "." + oJoin.FromColumn;

            }
            return lcJoinclause;
        }

        /// <summary>
        /// Add extended columns to be selected from the table in query
        /// </summary>
        public void AddColumn(string column)
        {
            _extraColumns.Add(column);
        }
        
        /// <summary>
        /// Gets the FROM clause of the query
        /// </summary>
        private String GetFromClause()
        {
            return " " + ssFunctions.GetDbTableName(_tableName) + " AS " + TableAlias;
        }

        /// <summary>
        /// Gets the WHERE clause of the query
        /// </summary>
        private String GetWhereClause()
        {
            String lcWhereClause = "";
            foreach (var _whereClause in WhereClause)
            {
                lcWhereClause += (ssExtensions.ssEmpty(lcWhereClause) ? "" : " AND ") + _whereClause;
            }
            return lcWhereClause;
        }

        /// <summary>
        /// Adds a new SqlParameter object in the DataFilter to be applied at time of execution of the associated SQL statement
        /// </summary>
        /// <param name="key">Contains the unique identifier token for an SQL parameter</param>
        /// <param name="value">Contains the value of an SQL parameter</param>
        /// <param name="tableName">Contains the name of the table to which a column value of type varchar is to be inserted</param>
        /// <param name="fieldName">Contains name of the column to which a column value of type varchar is to be inserted</param>
        /// <param name="size">Contains the maximum field size of a varchar type column</param>
        public void addSqlParam(string key, object value, string tableName="", string fieldName="", int size = 0)
        {
            key = key.Replace("@", "");
            if (size == 0 && value is string)
            {
                if (String.IsNullOrWhiteSpace(tableName))
                {
                    tableName = _tableName;
                }

                if (String.IsNullOrWhiteSpace(fieldName))
                {
                    fieldName = key;
                }

                DataRow[] foundRows = ssApp.oApp.oDbEngine.Datadict.Select("oname = '" + tableName + "' AND field_name = '" + fieldName + "'");
                if (foundRows.Length > 0)
                {
                    String sizeString = Convert.ToString(foundRows[0]["field_len"]);
                    size = String.IsNullOrWhiteSpace(sizeString) ? 0 : Convert.ToInt32(sizeString);
                    String fieldType = Convert.ToString(foundRows[0]["field_type"]);
                }
            }
            key = "@" + key;
            if (value is string && size != 0 && size>=-1)
            {
                
                sqlParameters.Add(new SqlParameter()
                {
                    ParameterName = key,
                    SqlDbType = SqlDbType.VarChar,
                    Size = size,
                    Value = value ?? DBNull.Value
                });
            }
            else
            {
                sqlParameters.Add(new SqlParameter()
                {
                    ParameterName = key,
                    Value = value ?? DBNull.Value
                });
            }
        }

        public void addSqlParam(string key, object value, int size)
        {
            addSqlParam(key, value, "", "", size);
        }

        /// <summary>
        /// Adds a new SqlParameter object in the DataFilter to be applied at time of execution of the associated SQL statement
        /// </summary>
        /// <param name="key">Contains the unique identifier token for an SQL parameter</param>
        /// <param name="value">Constains the value associated with an SQL parameter</param>
        public void addParameter(string key, object value, int size = -1)
        {
            addSqlParam(key, value, size);
        }

        /// <summary>
        /// Gets a data table filled by the given SQL statement, or by the filter's own query when none is given,
        /// using the SqlParameter objects associated with the DataFilter
        /// </summary>
        // The fluent form the web pages write: Fields, Table, From (with alias), Join, GetData.
        public ssDataFilter Fields(string cColumns) { Columns = cColumns; return this; }
        public ssDataFilter Table(string cTableName) { TableName = cTableName; return this; }
        public ssDataFilter From(string cTableName, string cAlias) { TableName = cTableName; TableAlias = cAlias; return this; }

        /// <summary>A join clause with no join column only narrows the rows: its Where becomes a condition.</summary>
        public ssDataFilter Join(ssJoinClause oJoin)
        {
            if (ssExtensions.ssEmpty(oJoin.JoinColumn)) AddWhere(oJoin.whereClause); else AddJoin(oJoin);
            return this;
        }

        public ssDataTable GetData() { return getDataTable(); }

        public ssDataTable getDataTable(string cSql, Boolean updatable = true)
        {
            if (ssExtensions.ssEmpty(cSql))
            {
                cSql = Sql();
            }

            return new ssDataTable(TableName, cSql, updatable, this.sqlParameters);
        }

        public ssDataTable getDataTable(Boolean updatable = true)
        {
            return getDataTable("", updatable);
        }

        public ssDataTable getDataTable(Dictionary<string, object> parameters, Boolean updatable = true)
        {
            return getDataTable("", parameters, updatable);
        }

        public ssDataTable getDataTable(string cSql, Dictionary<string, object> parameters, Boolean updatable = true)
        {
            if (ssExtensions.ssEmpty(cSql))
            {
                cSql = Sql();
            }

            return new ssDataTable(TableName, cSql, updatable, parameters);
        }
    }

    /// <summary>
    /// Specifies the type of join (in an SQL join statement)
    /// </summary>
    public class ssJoinClause
    {
        public String JoinTable;
        public String JoinTableAlias;
        public String JoinColumn;
        public String FromTable;
        public String FromColumn;
        public JoinType JoinType = JoinType.LeftJoin;
        public String JoinClause;
        public ComparisonOperator ComparisonOperator;
        public String fromTable, whereClause;
        public List<String> columnNames = new List<String>();

        public ssJoinClause() { }

        public ssJoinClause Table(String joinTable) { JoinTable = joinTable; return this; }
        public ssJoinClause From(String fromTableAlias) { fromTable = fromTableAlias; return this; }
        /// <summary>The condition "column op value" on the From alias (value written as given).</summary>
        public ssJoinClause Where(String column, String op, String value)
        {
            whereClause = (ssExtensions.ssEmpty(fromTable) ? "" : fromTable + ".") + column + " " + op + " " + value;
            return this;
        }

        public ssJoinClause(String joinClause)
        {
            this.JoinClause = joinClause;
        }

        /// <summary>
        /// Initializes a new instance of the JoinClause class
        /// </summary>
        public ssJoinClause(String joinTable, String joinColumn)
        {
            this.JoinType = JoinType.InnerJoin;
            this.JoinTable = joinTable;
            JoinTableAlias = joinTable;
            JoinColumn = joinColumn;
            FromColumn = joinColumn;
            this.ComparisonOperator = ComparisonOperator.Equals;
        }

        public ssJoinClause(String joinTable, String joinColumn, String fromColumn)
            : this(joinTable, joinColumn)
        {
            FromColumn = fromColumn;
        }

        public ssJoinClause(String joinTable, String joinColumn, String fromTable, String fromColumn)
            : this(joinTable, joinColumn, fromColumn)
        {
            FromTable = fromTable;
        }

        public ssJoinClause(String joinTable, String joinColumn, String fromTable, String fromColumn, JoinType joinType)
            : this(joinTable, joinColumn, fromTable, fromColumn)
        {
            this.JoinType = joinType;
        }

        public ssJoinClause(String joinTable, String joinColumn, String fromTable, String fromColumn, JoinType joinType, ComparisonOperator comparisonOperator)
            : this(joinTable, joinColumn, fromTable, fromColumn, joinType)
        {
            this.ComparisonOperator = comparisonOperator;
        }
    }
    
    public class ssRelation
    {
        public String RelationName = "";
        public String ParentTable = "";
        public String ParentColumn = "";
        public String ChildTable = "";
        public String ChildColumn = "";
    }
}
