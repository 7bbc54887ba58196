/*
 * Implements the SQL Server side of the DbEngine contract. It keeps one SqlConnection that all
 * instances share through a static field, writes T-SQL text for server administration (logins,
 * databases, access rights, stored procedures), and reads and changes table schemas described by
 * DataTable rows with field_name, field_type, field_len, field_dec, field_null and cnst_ref
 * columns. The oConnection getter builds the connection string from cUserName, cPassword and
 * cServerName, opens the connection and switches to the application's database. Methods that use
 * _oConnection directly therefore rely on that getter having been read first. UpdateTable picks
 * rows by their Comparison value and passes them to GetAlterTableSyntax, GetUpdateTableSyntax and
 * GetAddDefaultSyntax, all of which build column text through GetFieldSyntax and GetFieldDefault.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
namespace garvaNor
{
    /// <summary>
    /// DbEngine 
    /// </summary>
    public class DbEngineMssql: DbEngine , IDisposable
    {
      /// <summary>
      /// Both GetMaxId overloads reuse this one command object, and each call overwrites its
      /// CommandText, Connection and CommandTimeout, so calls that overlap on this instance share
      /// its state.
      /// </summary>
      public  SqlCommand cmdTransaction = new SqlCommand();
      public SqlTransaction trnTransaction;

     /// <summary>
     /// ServerVersion
     /// </summary>
      private int _nServerVersion = -1;
      /// <summary>
      /// The instance's working connection. The oConnection getter replaces it with the static
      /// oConnectionn whenever that is set, so after the first open most members act on that shared
      /// object.
      /// </summary>
      private SqlConnection _oConnection = new SqlConnection();
      private bool disposedValue = false;
        /// <summary>
        /// Holds the last connection that oConnection opened or reused. Any instance that later
        /// reads oConnection adopts it, so every instance ends up on one physical connection.
        /// </summary>
        public static SqlConnection oConnectionn = null;

        public void Dispose()
        {

            // Passing true lets Dispose(bool) close the connection, which the finalizer path
            // skips.
            Dispose(true);

            // The connection has already been handled at this point, so the finalizer would have
            // nothing left to do and is suppressed.
            System.GC.SuppressFinalize(this);

        }

       

        protected override void Dispose(bool disposing)
        {
            // Repeat calls return at once, so the connection is closed at most once for each
            // instance.
            if (disposedValue) return;
                // The connection is closed only on an explicit Dispose. When called from the
                // finalizer (disposing false), it is left alone because that managed object may
                // already have been finalized.
                if (disposing && !_oConnection.ssIsNull())
                {
                    _oConnection.Close();
                }

            disposedValue = true;
        }


        ~DbEngineMssql()
        {

            Dispose(false);
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' T-SQL literal, and turns
        /// null into an empty string. Example: it's becomes it''s, which callers wrap as 'it''s'.
        /// </summary>
        private static string SqlLiteral(string value)
        {
            return (value ?? string.Empty).Replace("'", "''");
        }

        /// <summary>
        /// Server  Version
        /// </summary>
        public override int nServerVersion
        {
            get
            {

                // A value of -1 means the version has not been read yet. Both success and failure
                // store a value of 0 or more, so the query runs at most once for each instance.
                if (_nServerVersion < 0)
                {
                    try
                    {
                        string cSql = "SELECT @@VERSION";
                        string cServer = SqlHelper.ExecuteDataset(_oConnection, CommandType.Text, cSql).Tables[0].Rows[0][0].ToString();
                        // @@VERSION returns one text line. It is split on spaces and the fourth
                        // token (index 3) is read as the version number, so for a reply "w1 w2 w3
                        // 1234 ..." the result is 1234.
                        string[] oVersion = cServer.Split(new char[] { ' ' });
                        _nServerVersion = Convert.ToInt32(oVersion[3]);
                    }
                    catch
                    {
                        // Any failure caches 0: the query fails, there are fewer than four tokens,
                        // or the fourth token is not an integer. Callers cannot tell 0 from a real
                        // version.
                        _nServerVersion = 0;
                    }
                }
                return _nServerVersion;
            }
        }
        /// <summary>
        /// get SqlConnection
        /// </summary>
        public SqlConnection oConnection
        {

            // Reading this property has side effects. It may build the connection string, adopt
            // the shared static connection, open it, and on a fresh open switch to the application
            // database. Every later use of _oConnection depends on one of these reads.
            get
            {

                // The string is built only while cConnectString is empty, and it uses SQL login
                // credentials. MultipleActiveResultSets lets several readers stay open on the
                // single shared connection at once.
                if (cConnectString == string.Empty)
                {

                    SqlConnectionStringBuilder CS = new SqlConnectionStringBuilder();
                    CS.UserID = cUserName;
                    CS.Password = cPassword;
                    CS.DataSource = cServerName;
                    CS.MultipleActiveResultSets = true;
                    CS.MaxPoolSize = 10000;
                    cConnectString = CS.ConnectionString;
                }

                // Adopting the static connection here is what makes every instance share one
                // connection.
                if (oConnectionn != null)
                {
                    _oConnection =  oConnectionn;

                }


                // Records whether the connection was open before this call, so the USE statement
                // below runs only after a fresh open and not on every property read.
                bool isAlreadyOpen = _oConnection.State == ConnectionState.Open;
                if (_oConnection.State != ConnectionState.Open)
                {

                    try
                    {

                        // ADO.NET accepts a new ConnectionString only while the connection is
                        // closed, which is why it is assigned inside this branch.
                        _oConnection.ConnectionString = cConnectString;
                        _oConnection.Open();

                       


                    }
                    catch (SqlException ex)
                    {
                        // Clearing the string makes the next read rebuild it from the credential
                        // fields. The connection is disposed, and the SqlException is rethrown as
                        // an ArgumentException that keeps only the message.
                        cConnectString = "";
                        _oConnection.Close();
                        _oConnection.Dispose();
                        throw new ArgumentException(ex.Message);
                    }


                    
                }

                // Publishes this connection so that other instances reuse it on their next read.
                oConnectionn = _oConnection;

                if (!String.IsNullOrEmpty(cConnectString))
                {

                    if (ssApp.oApp != null)
                    {

                        if (!isAlreadyOpen)
                        {

                            // The database name is added to USE as raw text. Without ssApp.oApp or
                            // a name, the session stays in the login's default database.
                            if (!string.IsNullOrEmpty(ssApp.oApp.cDbName))
                            {
                                SqlCommand cmd = this._oConnection.CreateCommand();
                                cmd.CommandText = "use " + ssApp.oApp.cDbName;
                                cmd.ExecuteNonQuery();

                            }
                            
                        }
                    }
                    



                }

                return _oConnection;
            }
        }
        /// <summary>
        /// a Database exists
        /// </summary>
        public override bool DatabaseExists(string cDatabaseName)
        {

            // Delegates to ObjectExists with type DATABASE, which always queries
            // master..sysdatabases, whatever database is current.
            if (!ObjectExists(cDatabaseName, "DATABASE"))
                return false;

            return true;


        }
        /// <summary>
        /// check a login Exists
        /// </summary>
        public override bool LoginExists(string cLoginUser)
        {
            // Uses _oConnection directly, so oConnection must have opened it earlier.
            // sp_helplogins returns rows when the login is present, and any exception during the
            // call is reported as false.
            try
            {

                string cSql = "sp_helplogins " + "'" + SqlLiteral(cLoginUser) + "'";
                SqlDataReader oDataReader = SqlHelper.ExecuteReader(_oConnection, CommandType.Text, cSql);
                bool lAlreadyExist = oDataReader.HasRows;
                oDataReader.Close();
                return lAlreadyExist;
            }
            catch
            {
                return false;
            }

        }
        /// <summary>
        /// create a login user
        /// </summary>
        public override bool CreateLogin(string cLoginName, string cPassword)
        {

            string cSql = "";
            if (!LoginExists(cLoginName))
            {
                // The login is added only when LoginExists says it is missing. ExecuteNonQuery
                // returns -1 for statements without a row count, so only an exact 0 counts as
                // failure here.
                cSql = "sp_addlogin  @loginame=" + "'" + SqlLiteral(cLoginName) + "'" + ",@passwd=" + "'" + SqlLiteral(cPassword) + "'";
                if (SqlHelper.ExecuteNonQuery(_oConnection, CommandType.Text, cSql) == 0) return false;
            }
            // Runs whether or not the login already existed, so every call also puts the login in
            // the sysadmin server role.
            cSql = "sp_addsrvrolemember " + "'" + SqlLiteral(cLoginName) + "'" + ", 'sysadmin'";
            if (SqlHelper.ExecuteNonQuery(_oConnection, CommandType.Text, cSql) == 0) return false;

            return true;

        }
        /// <summary>
        /// open a database
        /// </summary>
        public override bool OpenDatabase(string cDatabaseName)
        {

            // The name goes in unquoted. USE reports no row count (-1), so this returns true
            // unless the server throws, and the SqlException then reaches the caller. The switch
            // persists on the shared connection.
            string cSql = "USE " + cDatabaseName;
            if (SqlHelper.ExecuteNonQuery(_oConnection, CommandType.Text, cSql) == 0)
            {
                return false;

            }

            return true;



        }
        /// <summary>
        /// create a Database
        /// </summary>
        public override bool CreateDatabase(string cDatabaseName, string cDataLocation = "", string cDatabaseSizeInMB = "")
        {

            if (String.IsNullOrEmpty(cDataLocation))
            {

                try
                {
                    // Finds the server's data folder by cutting master's primary file path before
                    // "master.mdf". Example: C:\Data\master.mdf gives C:\Data\. If that text is
                    // absent, CHARINDEX gives 0, the length becomes -1, SUBSTRING fails, and the
                    // method returns false.
                    string cLocationSql = "SELECT SUBSTRING(physical_name, 1, CHARINDEX(N'master.mdf', LOWER(physical_name)) - 1)" +
                    "FROM master.sys.master_files WHERE database_id = 1 And file_id = 1";
                    cDataLocation = SqlHelper.ExecuteDataset(_oConnection, CommandType.Text, cLocationSql).Tables[0].Rows[0][0].ToString();
                }
                catch
                {

                    return false;
                }
            }

            int nSize = 10; //Data base initial size 10 mb
            // The test is case-sensitive. A name containing ADMIN, such as SHOPADMIN, keeps 10 MB,
            // while any other name, such as Shop, uses nInitialDatabaseSize.
            if (cDatabaseName.IndexOf("ADMIN") < 0)
            {
                nSize = nInitialDatabaseSize;

            }

            System.Text.StringBuilder cSql = new System.Text.StringBuilder();
            // Example for name X, location C:\Data\ and size 50: CREATE DATABASE X ON ( NAME =
            // X_dat, FILENAME = 'C:\Data\X.mdf', SIZE = 50MB, FILEGROWTH = 10% ) LOG ON ( NAME =
            // X_log, FILENAME = 'C:\Data\X_log.ldf', SIZE = 5MB, FILEGROWTH = 10% ).
            cSql.Append(string.Format(" CREATE DATABASE {0}", cDatabaseName));
            cSql.Append(string.Format(" ON ( NAME = {0}_dat,", cDatabaseName));
            cSql.Append(string.Format(" FILENAME = '{0}',", (cDataLocation + cDatabaseName + ".mdf")));
            cSql.Append(string.Format(" SIZE = {0}MB,", nSize));
            cSql.Append(string.Format(" FILEGROWTH = 10% )"));
            cSql.Append(string.Format(" LOG ON "));
            cSql.Append(string.Format(" ( NAME = {0}_log,", cDatabaseName));
            cSql.Append(string.Format(" FILENAME = '{0}', ",(cDataLocation + cDatabaseName + "_log.ldf")));
            cSql.Append(string.Format(" SIZE = 5MB, "));
            cSql.Append(string.Format(" FILEGROWTH = 10% )"));
            // CREATE DATABASE returns -1 rather than 0, so the result is true unless the server
            // throws.
            if (SqlHelper.ExecuteNonQuery(_oConnection, CommandType.Text, cSql.ToString()) == 0) return false;

            return true;

        }

        /// <summary>
        /// GrantLoginPermissions
        /// </summary>
        public override bool GrantLoginPermissions(string cLoginName, string cDatabaseName)
        {
            // Switches the shared connection to the target database, and the switch stays in
            // effect after this method returns.
            if (!OpenDatabase(cDatabaseName)) return false;

            // The result of the revoke is ignored, so the grant that follows creates the database
            // user again from a fresh state. Only the grant and the db_owner membership decide the
            // return value.
            string cSql = "sp_revokedbaccess " + "'" + SqlLiteral(cLoginName) + "'";
            SqlHelper.ExecuteNonQuery(_oConnection, CommandType.Text, cSql);
            cSql = "sp_grantdbaccess " + "'" + SqlLiteral(cLoginName) + "'";
            if (SqlHelper.ExecuteNonQuery(_oConnection, CommandType.Text, cSql) == 0) return false;
            cSql = "sp_addrolemember " + "'db_owner', '" + SqlLiteral(cLoginName) + "'";
            if (SqlHelper.ExecuteNonQuery(_oConnection, CommandType.Text, cSql) == 0) return false;
            return true;

        }

        /// <summary>
        /// create (or replace) a stored procedure from its code
        /// </summary>
        public override bool CreateSp(string cSpName, string cSpCode)
        {
            // An existing procedure is dropped first. cSpCode must itself hold the full CREATE
            // PROCEDURE text. Success is judged by checking existence again, not by row counts,
            // and an error in cSpCode reaches the caller as an exception.
            if (ObjectExists(cSpName, "STORED PROC"))
                SqlHelper.ExecuteNonQuery(_oConnection, CommandType.Text, "DROP PROCEDURE " + cSpName);
            SqlHelper.ExecuteNonQuery(_oConnection, CommandType.Text, cSpCode);
            return ObjectExists(cSpName, "STORED PROC");
        }

        /// <summary>
        /// a Server object Exists
        /// </summary>
        public override bool ObjectExists(string cObjectName, string cObjectType, string cDatabaseName = "")
        {

            // The type is checked by substring, so any fragment of this list passes. For example,
            // KEY reaches the default branch with no xtype filter and matches any sysobjects row
            // that has that name.
            string cObjectTypes = "DATABASE,TABLE,VIEW,STORED PROC,TRIGGER,DEFAULT,UNIQUE,PRIMARY KEY,FOREIGN KEY,CHECK,INDEX";
            // Upper-casing makes the type argument case-insensitive, so "table" and "TABLE" behave
            // the same.
            cObjectType = cObjectType.ToUpper();
            if (cObjectTypes.IndexOf(cObjectType) == -1) return false;

            if (!String.IsNullOrEmpty(cDatabaseName))
            {

                // Example: Sales becomes Sales.., so the catalog view is read in that database, as
                // in Sales..sysobjects. An empty name reads the current database.
                cDatabaseName += "..";
            }


            string cSysTable = "";
            string cCondition = "";

            switch (cObjectType)
            {

                case "DATABASE":
                    // Ignores cDatabaseName and always reads master.
                    cSysTable = "master..sysdatabases";
                    cCondition = "name=" + "'" + SqlLiteral(cObjectName) + "'";
                    break;

                case "INDEX":
                    // Indexes are matched by name alone, across all tables in the chosen database.
                    cSysTable = cDatabaseName + "sysindexes";
                    cCondition = "name=" + "'" + SqlLiteral(cObjectName) + "'";
                    break;

                default:
                    cSysTable = cDatabaseName + "sysobjects";
                    cCondition = "name=" + "'" + SqlLiteral(cObjectName) + "'";
                    if (cObjectType == "TABLE")
                    {
                        cCondition += " AND xtype = 'U'";
                        // TABLE leaves the switch here. The remaining types add their xtype code
                        // below, and the break at the end covers them.
                        break;
                    }

                    if (cObjectType == "VIEW")
                    {
                        cCondition += " AND xtype = 'V'";

                    }
                    else if (cObjectType == "STORED PROC")
                    {
                        cCondition += " AND xtype = 'P'";
                    }
                    else if (cObjectType == "TRIGGER")
                    {
                        cCondition += " AND xtype = 'TR'";
                    }
                    else if (cObjectType == "DEFAULT")
                    {
                        cCondition += " AND xtype = 'D'";
                    }
                    else if (cObjectType == "UNIQUE")
                    {
                        cCondition += " AND xtype = 'UQ'";

                    }
                    else if (cObjectType == "PRIMARY KEY")
                    {
                        cCondition += " AND xtype = 'PK'";

                    }
                    else if (cObjectType == "FOREIGN KEY")
                    {
                        cCondition += " AND xtype = 'FK'";

                    }
                    else if (cObjectType == "CHECK")
                    {
                        cCondition += " AND xtype = 'C'";

                    }

                    break;
            }
            //Perform the comparison reading the tables

            string cSql = "SELECT COUNT(*) ObjCount " +
            " FROM " + cSysTable +
            " WHERE " + cCondition;

            int nRowCount;
            // The query names the column ObjCount, and the lookup as Objcount still works because
            // DataRow column lookup ignores case. Any count above zero means the object exists.
            nRowCount = Convert.ToInt32(SqlHelper.ExecuteDataset(_oConnection, CommandType.Text, cSql).Tables[0].Rows[0]["Objcount"]);

            if (nRowCount <= 0)
                return false;
            return true;

        }

        /// <summary>
        /// On this engine no action is taken for computed columns.
        /// </summary>
        internal override void DropComputedColumn(string cTableName, string cType)
        {
            // do nothing

        }

        internal override DataTable PrepareServerTableStructure(string cTableName)
        {
            // Returns the server's column list in the same column layout that GetFieldSyntax
            // reads. Field_len is the precision for numeric and decimal, the maximum length for
            // the char and binary families, and 0 otherwise. Field_null is a bit taken from
            // IS_NULLABLE. oParent and Cnst_Ref are 50 spaces, which GetFieldSyntax trims to
            // empty.
            string cSql = @"Select
                                'TABLE' as oType,
                                Space(50) as oParent,'" + SqlLiteral(cTableName) + @"' as oName,
                                COLUMN_NAME as Field_Name,
                                DATA_TYPE as Field_Type,
                                CASE
                                    WHEN DATA_TYPE='numeric' THEN NUMERIC_PRECISION
                                    WHEN DATA_TYPE='decimal' THEN NUMERIC_PRECISION
                                    WHEN DATA_TYPE='char' THEN CHARACTER_MAXIMUM_LENGTH
                                    WHEN DATA_TYPE='varchar' THEN CHARACTER_MAXIMUM_LENGTH
                                    WHEN DATA_TYPE='nchar' THEN CHARACTER_MAXIMUM_LENGTH
                                    WHEN DATA_TYPE='nvarchar' THEN CHARACTER_MAXIMUM_LENGTH
                                    WHEN DATA_TYPE='binary' THEN CHARACTER_MAXIMUM_LENGTH
                                    WHEN DATA_TYPE='varbinary' THEN CHARACTER_MAXIMUM_LENGTH
                                ELSE 0
                                END as Field_len,
                                CASE
                                    WHEN DATA_TYPE='numeric' THEN NUMERIC_SCALE
                                    WHEN DATA_TYPE='decimal' THEN NUMERIC_SCALE
                                ELSE 0
                                END as Field_dec,
                                COLUMN_DEFAULT as Field_defa,
                                CASE
                                    WHEN IS_NULLABLE='YES' THEN cast(1 as bit)
                                ELSE cast(0 as bit)
                                END as Field_null,
				                Space(50) As Cnst_Ref
                           FROM INFORMATION_SCHEMA.COLUMNS
                           WHERE Table_Name = '" + SqlLiteral(cTableName) + "'";

            // The WHERE clause matches only the table name, so columns of tables with that name in
            // any schema of the current database are returned together.
            return SqlHelper.ExecuteDataset(_oConnection, CommandType.Text, cSql).Tables[0];

        }
       

        internal override bool CreateTable(string cTableName, string cType)
        {

             DataTable dataTable= PrepareLocalTableStructure(cTableName, cType);

            // Uses the instance's cDatabaseName when set, and otherwise takes the name from
            // GetDbnameFromTableName.
            string cDbName = cDatabaseName;
            if (String.IsNullOrEmpty(cDbName))
                cDbName = GetDbnameFromTableName(cTableName);

            string cFieldList = string.Empty;

            foreach (DataRow dataRow in dataTable.Rows)
            {
                // Adds a comma only after the first field, so the list becomes f1,f2,... with no
                // leading comma.
                cFieldList += (String.IsNullOrEmpty(cFieldList) ? "" : ",");
                cFieldList += GetFieldSyntax(dataRow);

            }

            // The .. form qualifies the table with the database and the default schema, as in
            // Db..Orders.
            string cSql =  "CREATE TABLE " + cDbName + ".." + cTableName + "( " + cFieldList + " )";

          
            // DDL returns -1, not 0, so this is true unless the server throws.
            if (SqlHelper.ExecuteNonQuery(_oConnection, CommandType.Text, cSql) == 0) return false;


            return true;

        }
        /// <summary>
        /// GetFieldSyntax
        /// </summary>
        internal override string GetFieldSyntax(DataRow dataRow,bool lIgnoreDefaults=false)
        {
            //in the structure express a Type of field with a name for Parameter and value from row  el:cType->Type,nLen->Len etc..

            string cType = dataRow["field_type"].ToString().ToUpper().Trim();
            // The column text starts with the name passed through ssFunctions.qt with "[]",
            // followed by the upper-cased type.
            string cFieldType = ssFunctions.qt(dataRow["field_name"].ToString().Trim(), "[]") + " " + cType;
            string cCnstRef = dataRow["cnst_ref"].ToString().Trim().ToUpper(); ;
            bool lFieldNull = false;
            // A DBNull in field_null counts as not nullable, so those columns can receive NOT NULL
            // in the branches that check lFieldNull.
            if (Convert.IsDBNull(dataRow["field_null"]))
            {
                lFieldNull = false;
            }
            else
            {
                lFieldNull = Convert.ToBoolean(dataRow["field_null"]);

            }


            // In the character family, NOT NULL depends only on cnst_ref being empty, not on
            // field_null. Example: VARCHAR with len 30 and no cnst_ref gives VARCHAR(30)  NOT
            // NULL, followed by DEFAULT '' later.
            if (cType.InCommaList("CHAR, VARCHAR, NCHAR, NVARCHAR, TEXT, NTEXT"))
            {
                if (!cType.InCommaList("Text , nText")) cFieldType += "(" + dataRow["field_len"].ToString().Trim() + ") ";

               
                if (String.IsNullOrEmpty(cCnstRef)) cFieldType += " NOT NULL ";
            }
            else if (cType.InCommaList("BINARY, VARBINARY , IMAGE"))
            {
                // BINARY and VARBINARY get a length only when it is above 0. VARBINARY with length
                // 0 becomes (MAX), and BINARY with 0 gets no length.
                if (cType.InCommaList("BINARY, VARBINARY") && Convert.ToInt32(dataRow["field_len"]) > 0) cFieldType += "(" + dataRow["field_len"].ToString().Trim() + ") ";

                if (cType == "VARBINARY" && (Convert.ToInt32(dataRow["field_len"]) == 0)) cFieldType += "(MAX) ";

                if (String.IsNullOrEmpty(cCnstRef)) cFieldType += " NOT NULL ";
            }
            else if (cType.InCommaList("NUMERIC, DECIMAL"))
            {
                // Precision and scale are written as given. Example: len 10 and dec 2 give
                // NUMERIC(10,2)  NOT NULL when cnst_ref is empty.
                cFieldType += "(" + dataRow["field_len"].ToString() + "," + dataRow["field_dec"].ToString() + ") ";
                if (String.IsNullOrEmpty(cCnstRef)) cFieldType += " NOT NULL ";
            }
            else if (cType == "DATETIME")
            {
                // DATETIME, TIMESTAMP and UNIQUEIDENTIFIER follow field_null alone, whatever
                // cnst_ref holds.
                if (!lFieldNull) cFieldType += " NOT NULL ";
            }

            else if (cType.InCommaList("TIMESTAMP, UNIQUEIDENTIFIER"))
            {

                if (!lFieldNull) cFieldType += " NOT NULL ";

            }

            else if (String.IsNullOrEmpty(cCnstRef) && !lFieldNull) cFieldType += " NOT NULL ";

            // ALTER COLUMN does not accept a DEFAULT clause in T-SQL, so GetAlterTableSyntax
            // passes true and adds defaults in a separate statement.
            if (!lIgnoreDefaults)
            {
                if (!String.IsNullOrEmpty(cCnstRef))
                {
                    // A non-empty cnst_ref is added as given, upper-cased, in place of a default
                    // chosen by type.
                    cFieldType += " " + cCnstRef;
                }
                else
                {
                    // cCnstRef is empty on this path, so the default comes from the type alone.
                    // For example, INT gives DEFAULT 0.
                    string cDefault = GetFieldDefault(cType, cCnstRef);
                    if (!String.IsNullOrEmpty(cDefault))
                        cFieldType += " DEFAULT " + cDefault;


                }
            }


            return cFieldType;
        }
        /// <summary>
        /// GetFieldDefault
        /// </summary>
        internal override string GetFieldDefault(string cFieldType, string cCnstRef = "")
        {

            // A constraint or reference text takes priority over any type default and is returned
            // trimmed.
            if (!String.IsNullOrEmpty(cCnstRef))
            {

                return cCnstRef.Trim();
            }

            // Text-like types default to an empty string literal (''), and numeric, binary, date
            // and bit types default to 0. Any other type, such as TIMESTAMP or FLOAT, returns an
            // empty string, which callers read as no default.
            if (cFieldType.InCommaList("CHAR, VARCHAR, NCHAR, NVARCHAR, TEXT, NTEXT, IMAGE, UNIQUEIDENTIFIER"))
            {
                return "''";
            }
            else if (cFieldType.InCommaList("NUMERIC, DECIMAL, BINARY, VARBINARY, DATETIME, INTEGER, BIT, INT"))
            {
                return "0";
            }
            return "";

        }


        internal override void DropTriggers(string cTableName)
        {

            // Switches the shared connection to cDatabaseName before listing triggers, and returns
            // silently if that switch reports 0.
            if (!OpenDatabase(cDatabaseName)) return;
            string cSql = "sp_helptrigger " + cTableName.Trim();
            DataSet oDataSet = SqlHelper.ExecuteDataset(_oConnection, CommandType.Text, cSql);
            // sp_helptrigger returns one row for each trigger with a trigger_name column. An empty
            // result leaves the method with nothing dropped.
            if (oDataSet.Tables.Count == 0) return;


            DataTable oTrigger = oDataSet.Tables[0];
            if (oTrigger.Rows.Count <= 0)
                return;
            foreach (DataRow oRow in oTrigger.Rows)
            {

                cSql = "DROP TRIGGER " + oRow["trigger_name"].ToString();
                // DROP TRIGGER reports -1, so the loop usually drops every listed trigger. An
                // exception from the server stops the loop and reaches the caller.
                if (SqlHelper.ExecuteNonQuery(_oConnection, CommandType.Text, cSql) == 0) return;


            }

            return ;
        }


        internal override bool UpdateTable(System.Data.DataTable dataTable, string cTableName, bool lForceUpdate = false)
        {

           
            // On this engine DropConstraints does nothing, so constraints stay in place while
            // columns change.
            DropConstraints(cTableName);

            #region[ 1 - Append all columns which were not found]

            string cSql = string.Empty;
            // The Comparison column drives each phase: an empty string means a column to add,
            // Change means a column to alter, and Change2 means a default to add.
            DataRow[] oListRow = dataTable.Select("Comparison = ''");
            if (oListRow.Count() > 0)
            {

                // All new columns go into a single ALTER TABLE ... ADD statement.
                cSql = GetAlterTableSyntax(oListRow, "ADD COLUMN", cTableName);
                if (!String.IsNullOrEmpty(cSql) && SqlHelper.ExecuteNonQuery(_oConnection, CommandType.Text, cSql) == 0)
                    return false;



            }

            #endregion

            #region[ 2 - Update the length of the columns]


           
            oListRow = dataTable.Select("Comparison = 'Change'");
            if (oListRow.Count() > 0)
            {

                //Fill all NULL fields with a defualt value because server don't alter fields which are null
                cSql = GetUpdateTableSyntax(oListRow, cTableName);
                if (!String.IsNullOrEmpty(cSql) && SqlHelper.ExecuteNonQuery(_oConnection, CommandType.Text, cSql) == 0)
                    return false;

                cSql = GetAlterTableSyntax(oListRow, "ALTER COLUMN", cTableName);
                if (!String.IsNullOrEmpty(cSql) && SqlHelper.ExecuteNonQuery(_oConnection, CommandType.Text, cSql) == 0)
                    return false;

            }
            #endregion

            #region[ 3- Add defaults if necessary]

            DataRow[] oListField = dataTable.Select("Comparison = 'Change2'");
            foreach (DataRow oRow in oListField)
            {

                // Each Change2 row gets its own ALTER TABLE ... ADD DEFAULT statement, run one at
                // a time.
                cSql = GetAddDefaultSyntax(oRow, cTableName) + ";";
                if (SqlHelper.ExecuteNonQuery(_oConnection, CommandType.Text, cSql) == 0) return false;
            }

            #endregion

            return true;
        }

       


        internal override bool UpsizeTable(string cTableName)
        {

            // Returns true and leaves the table unchanged on this engine.
            return true;

        }

        internal override string GetAlterTableSyntax(DataRow[] dataRows, string cAlterWhat, string cTableName)
        {

            string cSql = string.Empty;
            string cFieldList = string.Empty;
            if (cAlterWhat.ToUpper().Trim() == "ADD COLUMN")
            {

                // The table is qualified with the instance's cDatabaseName, not with the name
                // CreateTable would work out.
                cSql = string.Format("ALTER TABLE {0}..{1} ADD ", cDatabaseName, cTableName);

                foreach (DataRow row in dataRows)
                {

                    if (!String.IsNullOrEmpty(cFieldList)) cFieldList += ",";

                    cFieldList += GetFieldSyntax(row);
                }

                // Example: rows Qty INT and Note VARCHAR(20) give ALTER TABLE Db..T ADD Qty INT
                // NOT NULL DEFAULT 0,Note VARCHAR(20) NOT NULL DEFAULT '', with the name text as
                // ssFunctions.qt returns it.
                return cSql += cFieldList;
            }

            if (cAlterWhat.ToUpper().Trim() == "ALTER COLUMN")
            {
                cSql = string.Empty;
                cFieldList = string.Empty;



               
                foreach (DataRow row in dataRows)
                {

                    // TIMESTAMP columns are left out of the ALTER batch entirely.
                    if (row["field_type"].ToString().Trim().ToUpper() == "TIMESTAMP")
                        continue;

                    // Writes one statement for each column, separated by semicolons, so the whole
                    // batch runs as a single ExecuteNonQuery.
                    cSql += string.Format("ALTER TABLE {0}..{1} ALTER COLUMN ", cDatabaseName, cTableName);
                    cSql += GetFieldSyntax(row, true);
                    cSql += ";";

                    string cType = row["field_type"].ToString().Trim().ToUpper();
                    string cCnstRef = row["cnst_ref"].ToString().Trim().ToUpper(); ;

                    // When the type or cnst_ref yields a default, an ADD DEFAULT statement follows
                    // the ALTER. Example: ALTER TABLE Db..T ALTER COLUMN Qty INT NOT NULL ;ALTER
                    // TABLE Db..T ADD DEFAULT 0 FOR [Qty];
                    if (!String.IsNullOrEmpty(GetFieldDefault(cType, cCnstRef)))
                    {
                        cSql += GetAddDefaultSyntax(row, cTableName);
                        cSql += ";";
                    }
                }


            }

            // Any cAlterWhat other than the two handled values returns an empty string, and
            // UpdateTable skips empty text.
            return cSql;
        }

        internal override string GetUpdateTableSyntax(DataRow[] dataRows, string cTableName)
        {
            string sql = string.Empty;


            foreach (DataRow row in dataRows)
            {
                string cComparison = row["comparison"].ToString().Trim().ToUpper();
                string cType = row["field_type"].ToString().Trim().ToUpper();
                string cCnstRef = row["cnst_ref"].ToString().Trim().ToUpper();
                string cFieldname = row["field_name"].ToString().Trim().ToUpper();
                // Rows marked CHANGE NL, and IDENTITY or UNIQUEIDENTIFIER columns, get no NULL
                // fill.
                if (((cComparison == "CHANGE NL")
                                    || (cType == "IDENTITY" || cType == "UNIQUEIDENTIFIER")))
                    continue;

                string cDefault = GetFieldDefault(cType, cCnstRef);

                if (!String.IsNullOrEmpty(cDefault))
                {
                    string cTmpDefault = cDefault; 
                    // When the default text contains DEFAULT, only the text before its first
                    // occurrence is used as the value. Example: "5 DEFAULT" gives "5 ".
                    if (ssFunctions.Occurs("DEFAULT", cDefault) > 0)
                    {
                        cTmpDefault = cDefault.Remove(cDefault.IndexOf("DEFAULT"));
                    }
                    // Example: an INT column Qty gives UPDATE Db..T SET [QTY] = 0 WHERE [QTY] IS
                    // NULL; and each row adds one such statement to a single batch.
                    sql += string.Format("UPDATE {0}..{1} SET ", cDatabaseName , cTableName)
                                 + "[" + cFieldname + "] = " + cTmpDefault + " WHERE [" + cFieldname  + "] IS NULL;";
                }
            }
            return sql;
        }

        internal override string GetAddDefaultSyntax(DataRow dataRow, string cTableName)
        {

            string cSql = string.Empty;
            // Uses only the type default and ignores cnst_ref. With no constraint name given, SQL
            // Server names the constraint itself. Types without a default return an empty string.
            string cDefault = GetFieldDefault(dataRow["field_type"].ToString().Trim().ToUpper(),"");
            string cFieldname = dataRow["field_name"].ToString().Trim();
            if (!String.IsNullOrEmpty(cDefault))
                cSql = "ALTER TABLE " + cDatabaseName + ".." + cTableName + " ADD DEFAULT " + cDefault + " FOR [" + cFieldname + "]";

            return cSql;
        }


        internal override void DropDependencies(DataTable oDependency)
        {
            // Takes no action on this engine.
            return;


        }

        internal override void DropConstraints(string cTableName)
        {
            return;

        }

        internal override bool CompareAndUpdateConstraints(string cTableName, string cType)
        {

            string cSql = string.Empty;
            // Example: cType T1 and table Orders give the filter Type = 'T1' and oParent =
            // 'Orders' and oType <> 'TABLE', which is passed to OpenDatadict.
            string cFilter = string.Format("Type = '{0}' and oParent = '{1}' and oType <> 'TABLE'", cType, cTableName);
            // Clone copies only the columns, so dataTable starts empty and holds just the row
            // added below.
            DataTable dataTable = OpenDatadict(cFilter).Clone();
                
            

            //only create new primary keys for tables since we can not alter columns included in a primary key
            cSql = "SELECT Tab.Constraint_Name As [Name], Col.Column_Name As [Column]" +
                     " FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS Tab," +
                          "INFORMATION_SCHEMA.CONSTRAINT_COLUMN_USAGE Col" +
                     " WHERE Col.Constraint_Name = Tab.Constraint_Name AND " +
                          "Col.Table_Name = Tab.Table_Name AND " +
                          "Constraint_Type = 'PRIMARY KEY' AND " +
                          "Col.Table_Name = '" + SqlLiteral(cTableName) + "'";
            // Lists the table's primary key constraint name and its columns by joining
            // TABLE_CONSTRAINTS to CONSTRAINT_COLUMN_USAGE on name and table.
            DataTable oPrimary = SqlHelper.ExecuteDataset(_oConnection, CommandType.Text, cSql).Tables[0];
            if (oPrimary.Rows.Count > 0)
            {
                string  cColumnList = string.Empty;
                foreach (DataRow oRow in oPrimary.Rows)
                {
                    cColumnList = string.IsNullOrEmpty(cColumnList) ? "" : ",";
                    cColumnList += oRow["Column"].ToString();
                }
                // The row goes into the local clone only, and nothing here writes it back to the
                // data dictionary.
                DataRow oTemp = dataTable.Rows.Add();
                oTemp["Type"] = cType;
                oTemp["oType"] = "PRIMARY KEY";
                oTemp["oParent"] = cTableName;
                oTemp["oParent"] = oPrimary.Rows[0]["Name"].ToString();
                return true;
            }

           
            // Returns true whether or not the table has a primary key.
            return true;
        }

        public DataSet GetDataSet(string sqlQuery, string strTable)
        {
            DataSet oDataSet = new DataSet();
            // Uses _oConnection as it stands. Fill opens a closed connection and then returns it
            // to its earlier state.
            var oDataAdapter = new SqlDataAdapter(sqlQuery, _oConnection);
            oDataAdapter.Fill(oDataSet, strTable);
            return oDataSet;

        }

        /// <summary>
        ///  Execute a Query
        /// </summary>
        public SqlDataReader GetDataReader(string sql)
        {

            // Reading oConnection already opens the shared connection, so this branch rarely runs.
            // The caller owns the returned reader and must close it.
            if (oConnection.State == ConnectionState.Closed)
            {
                oConnection.Open();

            }

            SqlCommand oCommand = new SqlCommand(sql, _oConnection);
            return oCommand.ExecuteReader(CommandBehavior.Default);
        }

        /// <summary>
        /// Save a DataSet
        /// </summary>
        public bool SaveDataSet(DataSet oDataSet, string cTableName)
        {

                // SqlCommandBuilder creates the INSERT, UPDATE and DELETE commands from SELECT *
                // on cTableName, so every table in oDataSet is written to that same table. Update
                // and delete generation needs a primary key in the SELECT result.
                var oDataAdapter = new SqlDataAdapter("SELECT * FROM " + cTableName, _oConnection);
                var oCommandBuilder = new SqlCommandBuilder(oDataAdapter);

                foreach (DataTable table in oDataSet.Tables)
                {
                    oDataAdapter.Update(table);
                }


            // Returns true whenever no exception occurs. A failing Update throws to the caller.
            return true;

        }

        /// <summary>
        /// Get a single Field
        /// </summary>
        public string GetSingleField(string cTableName, string cFieldname, string condition = "")
        {

            try
            {

                string cSql = string.Empty;
                // Example: ("Items", "Name", "Id=5") gives SELECT Name FROM Items WHERE Id=5, and
                // the first column of the first row is returned trimmed.
                cSql = "SELECT " + cFieldname + " FROM " + cTableName;
                if (condition != "")
                {
                    cSql = cSql + " WHERE " + condition;
                }
                if (oConnection.State == ConnectionState.Closed)
                {
                    oConnection.Open();
                }
                // CommandTimeout 0 means no time limit. SingleRow tells the provider that only the
                // first row is needed.
                SqlDataReader dataReader = new SqlCommand(cSql, _oConnection) { CommandTimeout = 0 }.ExecuteReader(CommandBehavior.SingleRow);
                string result = string.Empty;
                if (dataReader.HasRows)
                {
                    dataReader.Read();
                    result = dataReader.GetValue(0).ToString();
                }
                dataReader.Close();
                return result.Trim();
            }

            catch
            {
                // Any failure, including a bad query, returns an empty string, the same result as
                // a query with no rows.
                return "";
            }
        }
        public string GetSingleField(string cTableName, string cFieldname, ssDataFilter oFilter)
        {
            // Runs through the parameterized GetDataTable and returns the first column of the
            // first row trimmed, or an empty string when no rows come back.
            DataTable dt = GetDataTable(cTableName, oFilter, cFieldname);
            return dt.Rows.Count > 0 ? Convert.ToString(dt.Rows[0][0]).Trim() : "";
        }

        public DataTable GetDataTable(string cTableName, ssDataFilter oFilter, string cColumns = "*")
        {
            // WhereClause items are joined with AND. Example: a=@a and b=@b give WHERE a=@a AND
            // b=@b. An SqlParameter can belong to only one command's collection, so the filter's
            // parameters are tied to this command once added.
            SqlCommand cmd = new SqlCommand("SELECT " + cColumns + " FROM " + cTableName + (oFilter.WhereClause.Count > 0 ? " WHERE " + string.Join(" AND ", oFilter.WhereClause) : ""), oConnection);
            cmd.Parameters.AddRange(oFilter.sqlParameters.ToArray());
            DataTable dt = new DataTable();
            new SqlDataAdapter(cmd).Fill(dt);
            return dt;
        }

        public DataTable GetDataTable(List<string> columnNames, string cFrom, string cWhere, string cOrder)
        {
            DataTable dt = new DataTable();
            // An empty cWhere or cOrder leaves out that clause. Example: [Id, Name], Items, Id>5
            // and Name give SELECT Id,Name FROM Items WHERE Id>5 ORDER BY Name.
            new SqlDataAdapter("SELECT " + string.Join(",", columnNames) + " FROM " + cFrom + (cWhere == "" ? "" : " WHERE " + cWhere) + (cOrder == "" ? "" : " ORDER BY " + cOrder), oConnection).Fill(dt);
            return dt;
        }

        public string GetSingleField(string cSQL)
        {


            // Unlike the table-based overload, this one has no catch, so errors in cSQL reach the
            // caller.
            if (oConnection.State == ConnectionState.Closed)
            {
                oConnection.Open();
            }


            SqlDataReader dataReader = new SqlCommand(cSQL, _oConnection) { CommandTimeout = 0 }.ExecuteReader(CommandBehavior.SingleRow);
            string cResult = string.Empty;
            if (dataReader.HasRows)
            {

                dataReader.Read();
                cResult = dataReader.GetValue(0).ToString();
            }

            dataReader.Close();

            return cResult.Trim();




        }
        public string GetSingleField(string cSQL, SqlConnection sqlConnection)
        {

            // Uses the caller's connection, opens it if it is closed, and leaves it open
            // afterwards.
            if (sqlConnection.State == ConnectionState.Closed)
            {
                sqlConnection.Open();
            }


            SqlDataReader dataReader = new SqlCommand(cSQL, sqlConnection) { CommandTimeout = 0 }.ExecuteReader(CommandBehavior.SingleRow);


            string cResult = string.Empty;
            if (dataReader.HasRows)
            {

                if (dataReader.Read())
                {
                    cResult = dataReader.GetValue(0).ToString();
                }
            }

            dataReader.Close();

            return cResult.Trim();




        }

        /// <summary>
        /// Get a single Field parameterized
        /// </summary>
        public string getSingleFieldParameterized(string tableName, string fieldName, string condition, Dictionary<string, object> parameters)
        {
            string query = string.Empty;
            query = "SELECT " + fieldName + " FROM " + tableName;
            if (condition != "")
            {
                query = query + " WHERE " + condition;
            }
            // With two arguments this call resolves to the (sqlQuery, parameters) overload, which
            // returns the first column of the first row.
            return getSingleFieldParameterized(query, parameters);
        }

        public string getSingleFieldParameterized(string fieldName, string sqlQuery, Dictionary<string, object> parameters)
        {
            string returnValue = string.Empty;

            // getDtParameterizedQuery swallows errors, so a failing query gives an empty string
            // here. If rows exist but fieldName is not a column, the row indexer throws.
            DataTable dt = getDtParameterizedQuery(sqlQuery, parameters);
            if (dt.Rows.Count > 0)
            {
                returnValue = Convert.ToString(dt.Rows[0][fieldName]).Trim();
            }

            return returnValue;
        }


        public string getSingleFieldParameterized(string sqlQuery, Dictionary<string, object> parameters)
        {
            if (oConnection.State == ConnectionState.Closed)
            {
                oConnection.Open();
            }

            SqlCommand dbCommand = new SqlCommand(sqlQuery, _oConnection);

            if (parameters != null)
            {
                foreach (KeyValuePair<string, object> item in parameters)
                {
                    // A value that is already an SqlParameter is renamed to its key and added as
                    // is, keeping its own type and size. Any other value goes through
                    // AddWithValue, which infers the type. For example, {"@id", 5} becomes an int
                    // parameter.
                    SqlParameter paramObject = item.Value as SqlParameter;
                    if (paramObject != null)
                    {
                        paramObject.ParameterName = item.Key;
                        dbCommand.Parameters.Add(paramObject);
                    }
                    else
                    {
                        dbCommand.Parameters.AddWithValue(item.Key, item.Value);
                    }
                }
            }
           
            dbCommand.CommandTimeout = 0;
            SqlDataReader dataReader = dbCommand.ExecuteReader(CommandBehavior.SingleRow);
            string result = string.Empty;
            if (dataReader.HasRows)
            {
                dataReader.Read();
                result = dataReader.GetValue(0).ToString();
            }
            dataReader.Close();
            return result.Trim();

        }

        public string getSingleFieldParameterized(string sqlQuery, Dictionary<string, object> parameters, SqlConnection sqlConnection)
        {
            if (sqlConnection.State == ConnectionState.Closed)
            {
                sqlConnection.Open();
            }

            SqlCommand dbCommand = new SqlCommand(sqlQuery, sqlConnection);
            if (parameters != null)
            {
                foreach (KeyValuePair<string, object> item in parameters)
                {
                    // Every value goes through AddWithValue here, so, unlike the overload above,
                    // SqlParameter values are not unwrapped.
                    dbCommand.Parameters.AddWithValue(item.Key, item.Value);
                }
            }

            dbCommand.CommandTimeout = 0;
            SqlDataReader dataReader = dbCommand.ExecuteReader(CommandBehavior.SingleRow);
            string result = string.Empty;
            if (dataReader.HasRows)
            {
                dataReader.Read();
                result = dataReader.GetValue(0).ToString();
            }
            dataReader.Close();
            return result.Trim();
        }

        /// <summary>
        /// Get DataTable for a query   parameterized
        /// </summary>
        public DataTable getDtParameterizedQuery(string sqlQuery, Dictionary<string, object> parameters)
        {
            DataTable dt = new DataTable();

            try
            {
                if (oConnection.State == ConnectionState.Closed)
                {
                    oConnection.Open();
                }


                // The command is disposed after Fill. Any exception from opening, building
                // parameters or filling leaves dt empty, or holding whatever Fill loaded before it
                // failed.
                using (var cmd = new SqlCommand(sqlQuery, _oConnection))
                {
                    if (parameters != null)
                    {
                        foreach (KeyValuePair<string, object> item in parameters)
                        {
                            cmd.Parameters.AddWithValue(item.Key, item.Value);
                        }
                    }

                    SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                    adapter.Fill(dt);
                }
            }
            catch (Exception)
            {
            }

            return dt;

        }




        /// <summary>
        /// Get the number of Record in a table
        /// </summary>
        public int GetNoOfRecords(string cTableName, string condition = "")
        {

            string query = string.Empty;

            try
            {
                // Example: ("Orders", "Paid=1") gives SELECT Count(*)  FROM Orders WHERE Paid=1.
                query = "SELECT Count(*)  FROM " + cTableName;
                if (condition != "")
                {
                    query = query + " WHERE " + condition;
                }
                if (oConnection.State == ConnectionState.Closed)
                {
                    oConnection.Open();
                }

                SqlDataReader dataReader = new SqlCommand(query, _oConnection) { CommandTimeout = 0 }.ExecuteReader(CommandBehavior.SingleRow);

                string result = string.Empty;

                if (dataReader.HasRows)
                {
                    dataReader.Read();
                    result = dataReader.GetValue(0).ToString();
                }
                dataReader.Close();
                return Convert.ToInt32(result.Trim());

            }

            catch (Exception)
            {
                // Any error returns 0, the same result as an empty table or a condition that
                // matches nothing.
                return 0;
            }


        }

        /// <summary>
        /// run a SQL statement and if an error occurs, an exception is returned
        /// </summary>

        public int ExecuteSql(string cSql)
        {

             // Uses _oConnection without opening it, so oConnection must have been read first. The
             // return is the rows affected, or -1 for statements without a count, and errors reach
             // the caller.
             return new SqlCommand(cSql, _oConnection) { CommandTimeout = 0 }.ExecuteNonQuery();

        }
        public int ExecuteSqlTEST(string cSql)
        {

            
            // Opens a separate connection from cConnectString for each call and closes it on exit.
            // The USE step of the oConnection getter does not run, so the database is whatever the
            // connection string selects.
            using (SqlConnection sqlConnection = new SqlConnection(this.cConnectString))
            {
                SqlCommand cmd = new SqlCommand(cSql, sqlConnection);

                sqlConnection.Open();

                cmd.CommandTimeout = 0;
                int result = cmd.ExecuteNonQuery();

                sqlConnection.Close();

                return result;
            }


        }

        public int ExecuteSql3(string cSql)
        {

            // Going through the oConnection property opens or reuses the shared connection before
            // the command runs, and the command is disposed afterwards.
            using (SqlCommand sqlCommand = new SqlCommand(cSql, oConnection) { CommandTimeout = 0 })
            { 
                return sqlCommand.ExecuteNonQuery();  
            }
        }
        public int ExecuteSql1(string cSql)
        {

            // Like ExecuteSqlTEST, this works on a private connection built from cConnectString,
            // disposed by the using block, without the database switch.
            using (SqlConnection sqlConnection = new SqlConnection(this.cConnectString))
            {

            SqlCommand sqlCommand = new SqlCommand(cSql);
            if (sqlConnection.State != ConnectionState.Open) sqlConnection.Open();
            sqlCommand.Connection = sqlConnection;
                sqlCommand.CommandTimeout = 0;
            int result = sqlCommand.ExecuteNonQuery();

            sqlConnection.Close();

            return result;
            }
        }

        /// <summary>
        /// Return the maximum of an id for the table
        /// </summary>
        public long GetMaxId(string sTableName, string sIdField, string sOtherCriteria)
        {
            string cSql = string.Empty;
            // ISNULL turns MAX on an empty set into 0. Example: ids 3 and 7 give 7, and an empty
            // table gives 0, so callers can add 1 to get a next id.
            cSql = "SELECT  ISNULL(Max(" + sIdField + "),0) AS MAX_ID" +
                         " FROM " + sTableName + " ";
            if (sOtherCriteria != "")
            {
                cSql = cSql + "WHERE " + sOtherCriteria;
            }

            cmdTransaction.CommandText = cSql;
            cmdTransaction.Connection = _oConnection;
            cmdTransaction.CommandTimeout = 0;
            // Runs on _oConnection through the shared cmdTransaction, without opening the
            // connection first.
            return Convert.ToInt64(cmdTransaction.ExecuteScalar());
        }


        public long GetMaxId(ref SqlConnection cn, string sTableName, string sIdField, string sOtherCriteria)
        {
            string cSql = string.Empty;
            cSql = "SELECT ISNULL(Max(" + sIdField + "),0) AS MAX_ID" +
                         "      FROM   " + sTableName + " ";
            if (sOtherCriteria != "")
            {
                cSql = cSql + "WHERE " + sOtherCriteria;
            }

            cmdTransaction.CommandText = cSql;
            cmdTransaction.CommandType = CommandType.Text;
            // Same query as the overload above, but on the caller's connection, with CommandType
            // reset to Text on the shared command.
            cmdTransaction.Connection = cn;
            cmdTransaction.CommandTimeout = 0;
            return Convert.ToInt64(cmdTransaction.ExecuteScalar());
        }


        /// <summary>
        /// Return a DataReader 
        /// </summary>
        public SqlDataReader ReturnDataReader1(string sqlText, CommandBehavior commandBehavior)
        {

            SqlDataReader dataReader = null;
            // Blank or whitespace-only text returns null without running anything, so callers must
            // check for null.
            if (sqlText.Trim() != "")
                dataReader = new SqlCommand(sqlText, _oConnection) { CommandTimeout = 0 }.ExecuteReader(commandBehavior);
            return dataReader;
        }


        /// <summary>
        /// Return a DataReader 
        /// </summary>
        public SqlDataReader ReturnDataReader(string sqlText)
        {

            // Same null rule for blank text. The reader runs on the shared connection with no time
            // limit.
            if (sqlText.Trim() != "")
                return new SqlCommand(sqlText, _oConnection) { CommandTimeout = 0 }.ExecuteReader();
            return null;
        }

        /// <summary>
        /// Return a DataReader 
        /// </summary>
        public SqlDataReader ReturnDataReader(string sqlText, CommandBehavior commandBehavior)
        {

            SqlDataReader dataReader = null;
            // Opens a fresh connection for each call. The reader keeps it open, and it closes with
            // the reader only when commandBehavior includes CloseConnection.
            SqlConnection sqlConnection = new SqlConnection(this.cConnectString);
            try
            {

                if (sqlText.Trim() != "")
                {
                    SqlCommand command = new SqlCommand(sqlText);
                    command.Connection = sqlConnection;
                    command.CommandTimeout = 0;
                    sqlConnection.Open();
                    dataReader = command.ExecuteReader(commandBehavior);
                }

            }

            catch (Exception ex)
            {

                // On failure the message goes to the console, the connection is closed, and null
                // is returned, the same result as blank text.
                System.Console.WriteLine(ex.Message);
                sqlConnection.Close();

            }

            return dataReader;
        }


        /// <summary>
        /// Return a SqlConection 
        /// </summary>


        public SqlConnection GetConnection()
        {
            // Returns a new connection that is already open and does not touch the shared one. The
            // caller owns it and must dispose it, and no USE statement is issued.
            SqlConnection connection = new SqlConnection();

            if (cConnectString == string.Empty)
            {

                SqlConnectionStringBuilder CS = new SqlConnectionStringBuilder();
                CS.UserID = cUserName;
                CS.Password = cPassword;
                CS.DataSource = cServerName;
                CS.MultipleActiveResultSets = true;
                CS.MaxPoolSize = 10000;
                cConnectString = CS.ConnectionString;
            }
            connection.ConnectionString = cConnectString;
            connection.Open();

            return connection;
        }

        /// <summary>
        /// Get the length of a field from the data dictionary
        /// </summary>
        public int getDatadictFieldLength(string oname, string field_name)
        {
            // Example: oname Orders and field_name Qty give the filter oname = 'Orders' AND
            // field_name = 'Qty'. The first matching row's field_len is returned as an int, and 0
            // is returned when there is no match or the length is blank.
            DataRow[] rows = Datadict.Select("oname = '" + oname + "' AND field_name = '" + field_name + "'");

            if (rows.Length == 0)
            {
                return 0;
            }
            else
            {
                string strlen = Convert.ToString(rows[0]["field_len"]);
                if (!string.IsNullOrWhiteSpace(strlen))
                {
                    return Convert.ToInt32(strlen);
                }
                else
                {
                    return 0;
                }
            }
        }
    }
}
