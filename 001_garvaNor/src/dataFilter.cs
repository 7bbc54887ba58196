/*
 * Builds one T-SQL SELECT statement from the settings on a dataFilter and runs it on the
 * application's shared database connection. Callers set the table, fields, filters, joins, applies
 * and unions, and then call sql(), GetDataTable or GetDataReader. sql() joins the pieces in a
 * fixed order: optional WITH block, SELECT with optional TOP text, field list, FROM table, cross
 * applies, joins, WHERE filters, UNION ALL parts and ORDER BY. Joined or applied dataFilter
 * objects are turned into SQL text when they are added, so later changes to them are not seen.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using HtmlAgilityPack;
using System.Windows.Forms;


namespace garvaNor
{
    public class dataFilter
    {

        /// <summary>
        /// getJoins splits a join field list on real commas before it puts this token back as a
        /// comma, so an expression such as a function call with several arguments must use the
        /// token in place of its commas.
        /// </summary>
        public const string comma = "#2C#"; //String for comma([,]) which can be used inside join field lists

        public string cTable
        {
            set { _cTable = value; }
            get { return _cTable; }
        }
        public string cTableAlias
        {
            set { _cTableAlias = value; }
            get { return _cTableAlias; }
        }

        /// <summary>
        /// Text placed after WITH in front of the SELECT, so it must hold complete common table
        /// expression definitions, for example "t AS (SELECT ...)".
        /// </summary>
        public string cTempTables = string.Empty;
        private string _cTable = string.Empty;
        private string _cTableAlias = string.Empty;
        /// <summary>
        /// Inserted as written between SELECT and the field list, for example "TOP 10".
        /// </summary>
        public string cSelectTop = string.Empty;
        public string cSchema = "dbo";
        /// <summary>
        /// Used only while aFields is empty; any call to addField replaces this default in
        /// getFields.
        /// </summary>
        public string cFields = "*";
        public string cOrderby = string.Empty;
        /// <summary>
        /// Appended only when cOrderby names a single column; a list with commas is used as written
        /// and must carry its own directions.
        /// </summary>
        public string cOrderbyType = "asc";

        public List<string> aFilters = new List<string>();
        public List<joinTable> aJoinTables = new List<joinTable>();
        public List<string> aFields = new List<string>();
        public List<dataFilter> aUnions = new List<dataFilter>();
        public List<crossApplyTable> lstCrossApplies = new List<crossApplyTable>();

        public dataFilter()
        {

        }

        public dataFilter(string cTable)
        {
            this.cTable = cTable;
        }
        public void addTempTables(string _TempTables)
        {
            cTempTables = _TempTables;
        }

        /// <summary>
        /// Example: cTable "orders", filters "a=1" and "b=2", cOrderby "name" gives "SELECT * FROM
        /// dbo.orders WHERE a=1 AND b=2 ORDER BY name asc".
        /// </summary>
        public string sql()
        {
            string cTempTable = "";
            if (!string.IsNullOrEmpty(cTempTables))
            {
                cTempTable = "WITH " + cTempTables + " ";
            }
            var cSql = cTempTable + "SELECT ";
            if (!string.IsNullOrEmpty(cSelectTop))
            {
                cSql += cSelectTop + " ";
            }
            cSql += getFields() + " FROM " + getFromTables() + getCrossApplies() + getJoins() + getWhereClause();

            // Unions are added before ORDER BY, so the sort applies to the whole UNION ALL result;
            // each union's own sql() adds its own WHERE and any ORDER BY it has.
            foreach (var oFilter in aUnions)
            {
                cSql += " union all " + oFilter.sql();
            }

            if (!string.IsNullOrEmpty(cOrderby))
            {
                if(cOrderby.Contains(","))
                {
                    cSql += " ORDER BY " + cOrderby;
                } else {
                    cSql += " ORDER BY " + cOrderby + " " + cOrderbyType;
                }

            }

            return cSql;
        }

        public void addField(string cField)
        {
            aFields.Add(cField);
        }

        /// <summary>
        /// Joins the added fields with commas, for example "id" and "name" give "id,name".
        /// </summary>
        public string getFields()
        {
            string cFields = this.cFields;
            if (aFields.Count != 0)
            {
                cFields = "";
            }
            foreach (var cField in aFields)
            {
                cFields += (cFields == "" ? "" : ",") + cField;
            }

            return cFields;
        }

        public virtual string getFromTables()
        {
            string cAliasClause = "";
            if (cTableAlias != "")
            {
                cAliasClause = " AS " + cTableAlias;
            }
            // A name that already has a dot, such as "sales..orders" or "dbo.orders", is used as
            // given; a plain name gets the schema, so "orders" with alias "o" becomes "dbo.orders
            // AS o".
            if (_cTable.Contains("."))
            {
                return (_cTable + cAliasClause);
            }
            else
            {
                return (cSchema + "." + _cTable + cAliasClause);
            }
        }

        public virtual string getWhereClause()
        {
            if (aFilters.Count == 0)
            {
                return "";
            }
            string cClause = "";
            foreach (var cFilter in aFilters)
            {
                // The first filter opens the clause with WHERE and each later one is joined with
                // AND, so every filter must hold on its own.
                cClause += (cClause == "" ? " WHERE " : " AND ") + cFilter;
            }
            return cClause;
        }

        public void addFilter(string cFilter)
        {
            aFilters.Add(cFilter);
        }

        public void addJoin(string cJoinedTableOrSql, string cJoinFields, string cWhere = "", string cJoinType = "INNER JOIN", string cAlias = "")
        {
            var oJoinTable = new joinTable();
            // Recognize the parameter as a select if its starts wiht the word select 
            if (cJoinedTableOrSql.ToLower().StartsWith("select "))
            {
                oJoinTable.cSql = cJoinedTableOrSql;
            }
            else
            {
                oJoinTable.cJoinedTable = cJoinedTableOrSql;
                // When no alias is given, the regex removes a database or schema prefix:
                // "mydb.dbo.customers" and "mydb..customers" both give "customers". A name that
                // matches no branch is kept whole as its own alias.
                cAlias = (cAlias == "") ? Regex.Replace(cJoinedTableOrSql, @"(\[.+\]\.\[dbo\]\.|.+\.\.|.+dbo\.)(.+)", "$2") : cAlias;
            }
            oJoinTable.cJoinedFields = cJoinFields;
            oJoinTable.cJoinType = cJoinType;
            oJoinTable.cWhere = cWhere;
            oJoinTable.cAlias = cAlias;
            aJoinTables.Add(oJoinTable);
        }

        public void addJoin(dataFilter oData, string cJoinFields, string cWhere = "", string cJoinType = "INNER JOIN", string cAlias = "")
        {
            var oJoinTable = new joinTable();
            // The subquery text is taken now, so changes made to oData after this call do not
            // reach the join. No alias is derived here, so with an empty cAlias the subquery gets
            // no AS name.
            oJoinTable.cSql = oData.sql();
            oJoinTable.cJoinedFields = cJoinFields;
            oJoinTable.cWhere = cWhere;
            oJoinTable.cJoinType = cJoinType;
            oJoinTable.cAlias = cAlias;
            aJoinTables.Add(oJoinTable);
        }

        public void addApply(string cSQL, string cAlias, string cApplyType = "CROSS APPLY")
        {
            var joinTable = new crossApplyTable();
            joinTable.cSql = cSQL;
            joinTable.cAlias = cAlias;
            joinTable.cApplyType = cApplyType;
            lstCrossApplies.Add(joinTable);
        }
        public void addApply(dataFilter oData, string cAlias, string cApplyType = "CROSS APPLY")
        {
            string cSQL = oData.sql();
            addApply(cSQL, cAlias, cApplyType);
        }

        public string getJoins()
        {
            var cJoins = "";
            if (aJoinTables.Count == 0)
            {
                return "";
            }
            foreach (var oJoinTable in aJoinTables)
            {
                // A named table is written directly, otherwise the stored SQL is written in
                // parentheses as a derived table.
                if (oJoinTable.cJoinedTable != "")
                {
                    cJoins += " " + oJoinTable.cJoinType + " " + oJoinTable.cJoinedTable;
                }
                else if (!string.IsNullOrEmpty(oJoinTable.cSql))
                {
                    cJoins += " " + oJoinTable.cJoinType + " (" + oJoinTable.cSql + ")";
                }
                
                if (oJoinTable.cAlias != "")
                {
                    cJoins += " AS " + oJoinTable.cAlias;
                }
                cJoins += " ON ";
                var cOnPrefix = "";
                foreach (var cJoinField in oJoinTable.cJoinedFields.Split(','))
                {
                    cJoins += cOnPrefix;
                    cOnPrefix = " AND ";
					var cJoinFieldFinal = cJoinField.Replace(dataFilter.comma, ",");
                    // A piece with "=" after its first character is used as a full condition. Any
                    // other piece is treated as a column name shared by both tables.
                    if (cJoinFieldFinal.ToLower().IndexOf("=") > 0)
                    {
                        cJoins += cJoinFieldFinal;
                    }
                    else
                    {
                        // Example: cTable "orders" joined to "customers" on "cust_id" gives
                        // "orders.cust_id=customers.cust_id". The condition uses cTable and
                        // cJoinedTable, not their aliases.
                        cJoins += cTable + "." + cJoinFieldFinal + "=" + oJoinTable.cJoinedTable + "." + cJoinFieldFinal;
                    }
                }
                if (oJoinTable.cWhere != "")
                {
                    cJoins += " AND (" + oJoinTable.cWhere + ")";
                }
            }
            return cJoins;
        }

        public string getCrossApplies()
        {
            if (lstCrossApplies.Count == 0)
            {
                return "";
            }
            var cApply = "";
            foreach (var oApplyTable in lstCrossApplies)
            {
                // Each apply is written as its type, the SQL in parentheses and the alias, for
                // example " CROSS APPLY (SELECT ...) x". sql() places these before the joins.
                cApply += " " + oApplyTable.cApplyType + " (" + oApplyTable.cSql + ") " + oApplyTable.cAlias;
            }
            return cApply;

        }
        /// <summary>
        /// Returns the keyword that starts the next condition: WHERE when the condition text built
        /// so far is empty, and AND after that.
        /// </summary>
        public string getWhereAnd(string cCondition)
        {
            if (cCondition == "")
            {
                return " WHERE ";
            }
            return " AND ";
        }
        public void addUnion(dataFilter oDataFilter)
        {
            this.aUnions.Add(oDataFilter);
        }

        public DataTable GetDataTable(Dictionary<string, object> parameters = null)
        {
            var cSql = sql();
            // The command runs on the connection owned by the application's DbEngine, not on a
            // connection of its own.
            using (var cmd = new SqlCommand(cSql, ssApp.oApp.oDbEngine.oConnection))
            {
                if (parameters != null)
                {
                    foreach (KeyValuePair<string, object> entry in parameters)
                    {
                        // Parameters are added by name, so keys must match the placeholders
                        // written into filters, such as "@id".
                        cmd.Parameters.AddWithValue(entry.Key, entry.Value);
                    }
                }
                var da = new SqlDataAdapter(cmd);
                var dtResult = new DataTable();
                // Fill opens the connection when it is closed and closes it again afterwards; it
                // leaves an open connection open.
                da.Fill(dtResult);
                return dtResult;
            }
        }

        //Uses a DataReader for bigger result sets
        public SqlDataReader GetDataReader()
        {
            var cn = ssApp.oApp.oDbEngine.oConnection;
            var cSql = sql();
            if (cSql.Trim() == "")
            {
                return null;
            }
            var cmd = new SqlCommand(cSql, cn);
            // A timeout of 0 lets the query run without any time limit.
            cmd.CommandTimeout = 0;
            // ExecuteReader needs the shared connection to be open already. The caller owns the
            // returned reader and must close it before the connection can run another command.
            return cmd.ExecuteReader();
        }
    }

}
