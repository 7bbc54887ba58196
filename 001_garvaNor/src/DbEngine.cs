/*
 * Base class for database engines that bring a server database in line with a data dictionary and
 * that read FoxPro tables through OLE DB. The dictionary (Datadict) and the table list (DataTbl)
 * are loaded once from keyed XML data and kept for the life of the engine. UpdateDatabase creates
 * or opens the database, then for each type runs PRE jobs, UpdateDatabaseOfType and POST jobs.
 * UpdateDatabaseOfType handles each dictionary table in turn: CompareAndUpdateTable uses
 * CompareLocalAndServerTable to choose between doing nothing, creating the table or altering it,
 * and constraints are checked afterwards. Server-specific work is left to the abstract members
 * that subclasses implement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Windows.Forms;

using HtmlAgilityPack;


namespace garvaNor
{
    public abstract class DbEngine : IDisposable
    {
        public abstract int nServerVersion { get; }

        public abstract bool CreateSp(string cSpName, string @cSpCode);
        public abstract bool DatabaseExists(string cDatabaseName);
        public abstract bool LoginExists(string cLoginUser);
        public abstract bool CreateLogin(string cLoginName, string cPassword);
        public abstract bool GrantLoginPermissions(string cLoginName, string cDatabaseName);

        public abstract bool OpenDatabase(string cDatabaseName);
        public abstract bool ObjectExists(string cObjectName, string cObjectType, string cDatabaseName);
        public abstract bool CreateDatabase(string cDatabaseName, string cDataLocation = "", string cDatabaseSizeInMB = "");

        internal abstract DataTable PrepareServerTableStructure(string cTableName);
        internal abstract bool CreateTable(string cTableName, string cType);
        internal abstract string GetFieldSyntax(DataRow dataRow, bool lIgnoreDefaults = false);
        internal abstract string GetFieldDefault(string cFieldType, string cCnstRef);
        internal abstract void DropTriggers(string cTableName);
        internal abstract bool UpsizeTable(string cTableName);
        internal abstract void DropDependencies(DataTable oDependency);
        internal abstract bool UpdateTable(DataTable dataTable, string cTableName, bool lForceUpdate = false);
        internal abstract void DropConstraints(string cTableName);
        internal abstract string GetAlterTableSyntax(DataRow[] dataRows, string cAlterWhat, string cTableName);
        internal abstract string GetUpdateTableSyntax(DataRow[] dataRows, string cTableName);
        internal abstract string GetAddDefaultSyntax(DataRow dataRow, string cTableName);
        internal abstract void DropComputedColumn(string cTableName, string cType);
        internal abstract bool CompareAndUpdateConstraints(string cTableName, string cType);

        public string cConnectString = "";
        public string cServerName = "";
        public string cDatabaseName = "";
        public string cUserName = "sh_users";
        public string cPassword = "sh_pass";
        public string cErrorMsg = "";
        public string cAppDatadict = "";
        public string cCalteredFields = "";
        public string cLastOpenedLocalTable = "";
        public int nInitialDatabaseSize = 500;
        public int nDatabaseVersion = 0;
        public ssJobs oSsJobs = new ssJobs();
        public List<string> aDatadicts = new List<string>();
        private string cFoxConnectionString = "";
        private bool disposedValue = false;


        public bool lEncryptSps = false;
        public bool lEncryptViews = false;
        public bool lEncryptFunctions = false;
        public bool lDataonUpd = false;

        public bool lDatadict = false; //A flag to tell if Datadict is open

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Managed objects are touched only when disposing is true. The finalizer passes false, so
        /// it never closes the connection, and disposedValue makes repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing && !ssExtensions.ssIsNull(oConnection))
                {
                    oConnection.Close();
                }
                disposedValue = true;
            }
        }

        ~DbEngine()
        {
            Dispose(false);
        }

        private OleDbConnection _oFoxConnection = null;
        /// <summary>
        /// Opened once, on first use, against the application's home directory, and then reused. No
        /// shown code closes it.
        /// </summary>
        public OleDbConnection oFoxConnection
        {
            get
            {
                // If the connection is already open, return it
                if (_oFoxConnection != null)
                {
                    return _oFoxConnection;
                }
                // Data directory for vfp operation, with an empty database password.
                cFoxConnectionString = @"Provider=VFPOLEDB.1;Data Source=" + ssApp.oApp.cHomeDir + @";Password=""""" + ";Collating Sequence=MACHINE";
                _oFoxConnection = new OleDbConnection(cFoxConnectionString);
                _oFoxConnection.Open();
                return _oFoxConnection;
            }
        }
        /// <summary>
        /// This property has no setter, so a concrete engine provides the live connection by
        /// overriding it. Dispose closes it, and dataFilter runs its queries on it.
        /// </summary>
        public virtual DbConnection oConnection { get; }

        internal virtual bool IsRowVersioningOn(string cDatabaseName)
        {
            return true;
        }
        internal virtual void SwitchRowVersioningOn(string cDatabaseName)
        {
        }

        internal virtual void Runjobs(string cDatabaseName, string cType, string cPrePostJob)
        {
        }

        /// <summary>
        /// An empty filter selects every dictionary row. When nothing matches, the method returns a
        /// new table with no columns. Otherwise it returns a copy that has an extra Comparison
        /// column, which starts as an empty string, for the comparison step to use.
        /// </summary>
        internal virtual DataTable OpenDatadict(string cFilterCondition = "")
        {

            var dataFoundResult = Datadict.Select(cFilterCondition);
            if (dataFoundResult.Length == 0)
            {
                return new DataTable();
            }
            DataTable dataTable = dataFoundResult.CopyToDataTable();
            var recComparison = new DataColumn();
            recComparison.DataType = System.Type.GetType("System.String");
            recComparison.MaxLength = 10;
            recComparison.ColumnName = "Comparison";
            recComparison.DefaultValue = "";
            dataTable.Columns.Add(recComparison);
            return dataTable;
        }

        public virtual DataTable GetFoxDataTable(string cFoxTableName)
        {
            var dtResult = new DataTable();
            if (string.IsNullOrEmpty(cFoxTableName))
            {
                return dtResult;
            }
            // A name without a dot is given the .Dbf extension, so "custs" is read as "custs.Dbf";
            // a name with a dot is used as written.
            if (cFoxTableName.IndexOf(".") == -1)
            {
                cFoxTableName = cFoxTableName.Trim() + ".Dbf";
            }
            var cmd = new OleDbCommand();
            cmd.Connection = oFoxConnection;
            cmd.CommandText = string.Format("SELECT * FROM {0}", cFoxTableName);
            dtResult.Load(cmd.ExecuteReader());
            return dtResult;
        }


        private DataTable _Datadict = null;
        /// <summary>
        /// Loaded on first use by passing the data stored under key SSDATADICT to Xml2DataTable,
        /// then cached, so later changes to that stored data are not seen by this engine.
        /// </summary>
        public DataTable Datadict
        {
            get
            {
                if (_Datadict != null)
                {
                    return _Datadict;
                }
                _Datadict = new DataTable();
                string key = ssFunctions.GetKeyData("SSDATADICT", "", 0);
                _Datadict = ssFunctions.Xml2DataTable(key, ssConstants.XmlString);
                return _Datadict;
            }
        }

        private DataTable _Datatbl = null;
        /// <summary>
        /// Loaded and cached in the same way as Datadict, from the key SSDATATBL; the primary key
        /// and column lookups below read it.
        /// </summary>
        public DataTable DataTbl
        {
            get
            {
                if (_Datatbl != null)
                {
                    return _Datatbl;
                }
                string key = ssFunctions.GetKeyData("SSDATATBL", "", 0);
                _Datatbl = ssFunctions.Xml2DataTable(key, ssConstants.XmlString);
                return _Datatbl;
            }
        }



        /// <summary>
        /// Selectively upadte the database according to the cTypes parameter
        /// </summary>
        /// <param name="cDatabaseName">Name of the Database to be selectively upadted</param>
        /// <param name="cTypes">comma seperated values of the types to be selectively updated (DC,SL,US etc...)</param>
        /// <returns></returns>
        public virtual bool UpdateDatabase(string cDatabaseName, string cTypes, string cDataLocation = "")
        {
            // A null or empty name throws before any state changes; otherwise the name is stored
            // on the engine for the steps that follow.
            if (string.IsNullOrEmpty(cDatabaseName))
            {
                throw new ArgumentNullException("cDatabaseName");
            }
            this.cDatabaseName = cDatabaseName;
            // Create the database if not exists
            if (!this.DatabaseExists(cDatabaseName))
            {
                if(!this.CreateDatabase(cDatabaseName, cDataLocation))
                {
                    return false;
                }
            }
            this.GrantLoginPermissions("sh_users", cDatabaseName);

            // Open if the database exists, else redirect to the default databse (lanbebex)
            this.OpenDatabase(cDatabaseName);

            // Update all the types
            foreach (string cType in cTypes.Split(','))
            {
                this.Runjobs(cDatabaseName, cType, "PRE");

                if (!this.UpdateDatabaseOfType(cType))
                {
                    return false;
                }

                this.Runjobs(cDatabaseName, cType, "POST");
            }
            // Turn on rowversioning for this database.
            if (!this.IsRowVersioningOn(cDatabaseName))
            {
                this.SwitchRowVersioningOn(cDatabaseName);
            }
            return true;
        }

        internal virtual bool UpdateDatabaseOfType(string cType)
        {

            // Picks the dictionary rows for tables of this type, and ToTable with distinct set to
            // true leaves one row per oName, so each table is handled once.
            string cFilterCondition = string.Format("Type = '{0}' and oType = 'TABLE'", cType);
            var recTypeTables = this.OpenDatadict(cFilterCondition);
            if (recTypeTables.Columns.Count == 0)
            {
                return true;
            }
            var tableDetails = recTypeTables.DefaultView.ToTable(true, new[] {"oName"});
            
            foreach (DataRow dataRow in tableDetails.Rows)
            {
                var cTableName = dataRow["oName"].ToString().Trim();

                // Collects indexed views whose Dependency text contains the table name as a
                // substring, so "ord" would also match views that depend on "orders".
                cFilterCondition = string.Format("Dependency <> '' and oType = 'IDXVIEW' and Dependency Like '%{0}%'", cTableName);
                var oDependency = this.OpenDatadict(cFilterCondition);
                // Computed columns are dropped before the structure is compared and altered, and
                // constraints are checked only after the table step succeeds; the first failing
                // table ends the loop with false.
                this.DropComputedColumn(cTableName, cType);
                if (!this.CompareAndUpdateTable(cTableName, cType, oDependency))
                {
                    return false;
                }
                if (!this.CompareAndUpdateConstraints(cTableName, cType))
                {
                    return false;
                }
            }
            return true;
        }

        internal virtual bool CompareAndUpdateTable(string cTableName, string cType, DataTable oDependency = null)
        {

            string cTableActual = cTableName.Trim();
            // Triggers are dropped on every call, before the comparison and even when the table
            // turns out to need no change.
            this.DropTriggers(cTableName);

            var oCompareResult = this.CompareLocalAndServerTable(cTableName, cType);
            // NotExists means the dictionary has no fields for the table, so there is nothing to
            // create and the call counts as success.
            if ((oCompareResult.Result == TableLocalToServerComparisonResult.Ok) || (oCompareResult.Result == TableLocalToServerComparisonResult.NotExists))
            {
                return true;
            }
            if (oCompareResult.Result == TableLocalToServerComparisonResult.ServerNotExists)
            {
                if (!this.CreateTable(cTableActual, cType))
                {
                    return false;
                }
                // If table was recreated then rebuild data from upsize table if upsized table exists
                this.UpsizeTable(cTableActual);
            }
            else if (oCompareResult.Result == TableLocalToServerComparisonResult.NotOk)
            {
                // Dependent indexed views are dropped before UpdateTable alters the table, and
                // only when there are any.
                if (oDependency != null && oDependency.Rows.Count > 0)
                {
                    this.DropDependencies(oDependency);
                }
                if (!this.UpdateTable(oCompareResult.CompareTable, cTableName, true))
                {
                    // When the change fails, the user chooses: No returns false and stops the
                    // database update, Yes goes on and the method returns true.
                    if (!ssFunctions.YesNo("Table Structure could not be changed as required!;;Do you want to Proceed Further?", "Table creation Error"))
                    {
                        return false;
                    }
                }
            }
            return true;
        }



        internal virtual TableCompareValue CompareLocalAndServerTable(string cTableName, string cType)
        {

            // The local structure is the dictionary rows for this table and type, plus a ts
            // timestamp column, limited to TABLE rows and keyed on oType and field_Name so that
            // server columns can be matched to them.
            var recLocalData = this.PrepareLocalTableStructure(cTableName, cType);
            recLocalData = recLocalData.Select("oType='TABLE'").CopyToDataTable();
            ssFunctions.CreateDataTablePrimaryKey(recLocalData, "oType, field_Name");
            var oValue = new TableCompareValue();

            // With no named field in the dictionary the table is NotExists, and the server is
            // never asked about it.
            if (recLocalData.Select("Field_Name<>''").Length == 0)
            {
                oValue.Result = TableLocalToServerComparisonResult.NotExists;
                return oValue;
            }

            var recServerData = this.PrepareServerTableStructure(cTableName);
            if (recServerData.Rows.Count == 0)
            {
                oValue.Result = TableLocalToServerComparisonResult.ServerNotExists;
                return oValue;
            }

            foreach (DataRow dataRow in recServerData.Rows)
            {
                // Server columns that have no local row are skipped, so extra server columns are
                // never reported, except for the ts case below.
                var recLocalRow = recLocalData.Rows.Find(new[] { dataRow["oType"].ToString().Trim(), dataRow["field_Name"].ToString().Trim() });
                if (recLocalRow != null)
                {
                    var lDifference = false;
                    string cSpecialComparison = string.Empty;

                    string ServerField_name = dataRow["Field_Name"].ToString().Trim().ToUpper();

                    string ServerField_type = dataRow["Field_Type"].ToString().Trim().ToUpper();

                    string ServerField_len = dataRow["Field_Len"].ToString().Trim().ToUpper();

                    string ServerField_dec = dataRow["Field_Dec"].ToString().Trim().ToUpper();

                    bool ServerField_null = Convert.ToBoolean(dataRow["Field_Null"]);

                    string LocalField_name = recLocalRow["Field_Name"].ToString().Trim().ToUpper();

                    string LocalField_type = recLocalRow["Field_Type"].ToString().Trim().ToUpper();

                    string LocalField_len = recLocalRow["Field_Len"].ToString().Trim().ToUpper();

                    string LocalField_dec = recLocalRow["Field_Dec"].ToString().Trim().ToUpper();

                    bool LocalField_null = false;
                    if (!Convert.IsDBNull(recLocalRow["field_null"]))
                    {
                        LocalField_null = Convert.ToBoolean(recLocalRow["Field_Null"]);
                    }
                    if (LocalField_type != ServerField_type)
                    {
                        // A ts column whose type differs has its row marked Remove, carrying the
                        // server's name and type, and its other checks are skipped.
                        if (LocalField_name == "TS")
                        {
                            var recUpdate = recLocalRow;
                            recUpdate["field_name"] = ServerField_name;
                            recUpdate["field_type"] = ServerField_type;
                            recUpdate["Comparison"] = "Remove";
                            continue;
                        }
                        lDifference = true;
                    }
                    // Length counts only for the listed types, so a change of length on an int
                    // column is not a difference. Example: local VARCHAR 50 against server 40
                    // marks the row "Change ".
                    if (ssFunctions.InCommaList(LocalField_type, "BINARY, CHAR, NCHAR, VARBINARY, VARCHAR, NVARCHAR, DECIMAL, NUMERIC") && ServerField_len != null && LocalField_len != ServerField_len)
                    {
                        lDifference = true;
                    }
                    if (ssFunctions.InCommaList(LocalField_type, "DECIMAL, NUMERIC") && ServerField_dec != null && LocalField_dec != ServerField_dec)
                    {
                        lDifference = true;
                    }
                    // Nullability is compared for every type except TEXT and NTEXT, and a mismatch
                    // marks the row "Change NL" so that later steps can tell it apart.
                    if (!ssFunctions.InCommaList(LocalField_type, "TEXT, NTEXT") && LocalField_null != ServerField_null)
                    {
                        lDifference = true;
                        cSpecialComparison = "NL";
                    }
                    if (lDifference)
                    {
                        recLocalRow["Comparison"] = "Change " + cSpecialComparison;
                    }
                    else
                    {
                        var ServerField_defa = dataRow["Field_defa"].ToString().ToUpper().Trim();
                        if (!ssFunctions.InCommaList(LocalField_type, "TIMESTAMP, IDENTITY, INT IDENTITY") && !(LocalField_null) && string.IsNullOrEmpty(ServerField_defa))
                        {
                            recLocalRow["Comparison"] = "Change2";
                        }
                        else
                        {
                            recLocalRow["Comparison"] = "OK";
                        }
                    }
                }
            }
            oValue.CompareTable = recLocalData;
            oValue.Result = TableLocalToServerComparisonResult.NotOk;
            // DataTable filters compare text without case by default, so rows marked "OK" match
            // 'Ok'. A dictionary field with no server column keeps an empty Comparison, which is
            // not 'Ok', so a missing ts column alone makes the result NotOk.
            if (recLocalData.Select("Comparison <> 'Ok'").Length == 0)
            {
                oValue.Result = TableLocalToServerComparisonResult.Ok;
            }
            return oValue;
        }



        internal virtual DataTable PrepareLocalTableStructure(string cTableName, string cType)
        {
            var recLocalData = this.OpenDatadict(string.Format("oName = '{0}' and Type = '{1}'", cTableName, cType));
            ssFunctions.CreateDataTablePrimaryKey(recLocalData, "oType, Field_Name");

            // Every compared table gets a ts timestamp column, so each one is expected to have it
            // on the server.
            this.AddColumn(recLocalData, cTableName, "ts", "timestamp");
            return recLocalData;
        }








        /// <summary>
        /// Returns the existing row when Find matches, and otherwise builds a new row and adds it.
        /// The table needs at least one row, because the Type of the new row is copied from the
        /// first row.
        /// </summary>
        internal virtual DataRow AddColumn(DataTable dataTable, string cTableName, string cColumnName, string cColumnType, int nFieldLen = 0, int nFieldDec = 0)
        {
            DataRow dataRow = dataTable.Rows.Find(new[] { "TABLE", cColumnName });
            if (dataRow != null)
            {
                return dataRow;
            }
            DataRow table = dataTable.Rows[0];
            DataRow recColumn = dataTable.NewRow();
            recColumn["Type"] = table["Type"];
            recColumn["oType"] = "TABLE";
            recColumn["oName"] = cTableName;
            recColumn["Field_Name"] = cColumnName;
            recColumn["field_type"] = cColumnType;
            // Length and decimals are stored only when they are positive, so the default 0 leaves
            // those columns unset.
            if (nFieldLen > 0)
            {
                recColumn["field_len"] = nFieldLen;
            }
            if (nFieldDec > 0)
            {
                recColumn["field_dec"] = nFieldDec;
            }

            // Some column names get fixed constraint text: mod_dttime defaults to GetDate(),
            // rowguid is forced to uniqueidentifier with ROWGUIDCOL and a newid() default, and
            // mod_user and timestamp columns get an empty constraint.
            if (cColumnName.Trim().ToLower() == "mod_user")
            {
                recColumn["cnst_ref"] = "";

            }
            else if (cColumnName.Trim().ToLower() == "mod_dttime")
            {
                recColumn["cnst_ref"] = "DEFAULT GetDate()";
            }
            else if (cColumnName.Trim().ToLower() == "rowguid")
            {
                recColumn["field_type"] = "uniqueidentifier";
                recColumn["cnst_ref"] = "ROWGUIDCOL DEFAULT newid()";
            }
            else if (cColumnType.Trim().ToLower() == "timestamp")
            {
                recColumn["cnst_ref"] = "";
            }
            dataTable.Rows.Add(recColumn);
            return recColumn;
        }


        public virtual string GetPrimarykey(string cTableName)
        {
            //should be using DataTbl table
            //not using Datadict
            DataRow[] dataRows = DataTbl.Select(string.Format("TableName = '{0}'", cTableName.Trim()));
            // Trims the name and returns the Primarykey of the first matching DataTbl row, or an
            // empty string when no row matches.
            if (dataRows.Count() != 0)
            {
                return DataTableExtensions.CopyToDataTable(dataRows).Rows[0]["Primarykey"].ToString();
            }
            return "";
        }




        public virtual string GetDbnameFromTableName(string cTableName)
        {
            // The name is trimmed and lower-cased first. A database-qualified name passes to
            // StringExtract with ".." or ".dbo." as the end marker. A plain name is mapped to a
            // database through its dictionary type.
            cTableName = cTableName.Trim().ToLower();
            if (cTableName.Contains(".."))
            {
                return ssFunctions.StringExtract(cTableName, "", "..");
            }
            if (cTableName.Contains(".dbo."))
            {
                return ssFunctions.StringExtract(cTableName, "", ".dbo.");
            }
            string cType = GetTypeFromTableName(cTableName);
            return ssApp.oApp.GetDbNameFromTableType(cType);
        }


        public virtual string GetTypeFromTableName(string cTableName)
        {
            cTableName = cTableName.Trim().ToLower();
            // Returns the type from the first dictionary row for this name that has a non-empty
            // oType, or an empty string when there is none.
            var recDatadict = this.OpenDatadict("oType <> '' and oName = '" + cTableName + "'");
            if (recDatadict.Rows.Count <= 0)
            {
                return "";
            }
            return recDatadict.Rows[0]["type"].ToString();

        }


        public virtual string GetTablePrimaryKey(string cTableName)
        {
            DataRow[] rows;
            // The name is used without trimming, so spaces around it stop any match and give an
            // empty result.
            rows = this.DataTbl.Select("TableName = '" + cTableName + "'");
            if (rows.Count() == 0)
            {
                return "";
            }
            var row = rows.ElementAt(0);
            return row["PrimaryKey"].ToString();
        }



        public virtual string GetTableColumns(string tableName)
        {
            // Reads the application's engine rather than this instance, and the table must be
            // listed in DataTbl, because ElementAt(0) throws on an empty result.
            DataRow[] rows = ssApp.oApp.oDbEngine.DataTbl.Select("TableName = '" + tableName.Trim() + "'");
            DataRow row = rows.ElementAt(0);
            // Qualifies each bracketed column with the table: "[id],[name]" for table "orders"
            // becomes "[orders].[id],[orders].[name]".
            return row["TMemoField"].ToString().Replace("[", "[" + tableName.Trim() + "].[");
        }


    }

    internal class TableCompareValue
    {
        /// <summary>
        /// The starting value 0 is ServerNotExists, so a result that is never set reads as a
        /// missing server table.
        /// </summary>
        internal TableLocalToServerComparisonResult Result = 0;
        internal DataTable CompareTable = new DataTable();
    }



    /// <summary>
    /// Ok and NotExists need no change, ServerNotExists leads to creating the table, and NotOk
    /// leads to altering it from CompareTable.
    /// </summary>
    internal enum TableLocalToServerComparisonResult
    {
        Ok = 1,
        NotExists = -1,
        ServerNotExists = 0,
        NotOk = 2
    }
}
