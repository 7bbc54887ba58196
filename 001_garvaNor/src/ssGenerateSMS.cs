/*
 * Inserts one SMS record into the SMS table of a named database, through a connection of its own
 * rather than the application's. Setting cDatabaseName fixes the table name. The connection string
 * is built on first use from cServerName and cDatabaseName unless it is set directly, and
 * oConnection opens the connection on demand. GenerateSms then fills a row from the id fields, the
 * status, the given text and the given number, saves it without a transaction, and reports failure
 * through cErrorMsg.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace garvaNor
{
    public class ssGenerateSMS:ssObject
    {
        #region Private field macros.
        private string _cErrorMsg = "";
        private string _cId = "";
        private string _cIdType = "";
        private string _cIdName = "";
        private DateTime _dtSentDateTime = ssConstants.SqlNullDateTime;
        private int _nStatus = 1;
        private string _cStatusCode = "";
        private string _cMessage = "DebitOk";

        /// <summary>
        /// The three-part table name built by the cDatabaseName setter. It stays empty until that
        /// setter runs.
        /// </summary>
        private string ssSmsFullName = "";

        private string _cDatabaseName="";
        private string _cServerName = "";
        private string _cConnectString = "";
        private SqlConnection _oConnection = new SqlConnection();
        #endregion
        #region Public property macros.
        public string cErrorMsg { get => _cErrorMsg; }
        public string cId { get => _cId; set => _cId = value; }
        public string cIdType { get => _cIdType; set => _cIdType = value; }
        public string cIdName { get => _cIdName; set => _cIdName = value; }
        public DateTime dtSentDateTime { get => _dtSentDateTime; set => _dtSentDateTime = value; }
        public int nStatus { get => _nStatus; set => _nStatus = value; }
        public string cStatusCode { get => _cStatusCode; set => _cStatusCode = value; }
        public string cMessage { get => _cMessage; set => _cMessage = value; }


        public string cDatabaseName
        {
            get => _cDatabaseName;
            set
            {
                _cDatabaseName = value;
                // For example, a database named SmsDb gives SmsDb.dbo.SMS. Set this before calling
                // GenerateSms, which takes the table name from here.
                ssSmsFullName = _cDatabaseName+".dbo.SMS";
            }
        }
        public string cServerName { get => _cServerName; set => _cServerName = value; }
        public string cConnectString
        {
            get
            {
                // Built once and then cached. Changing cServerName or cDatabaseName afterwards
                // does not rebuild it unless cConnectString is first set to empty.
                if (string.IsNullOrEmpty(_cConnectString))
                {
                    _cConnectString = ssFunctions.GetConnectionString(ssEnums.ConnectionType.SqlConnection, cServerName, ssEnums.AuthenticationType.ServerAuthentication,"", "sh_users", ssConstants.SH_PASSWD,  _cDatabaseName);
                }
                return _cConnectString;
            }
            set => _cConnectString = value;
        }
        public SqlConnection oConnection
        {
            get
            {
                // A connection that is not open gets the current connection string and is opened.
                // An open connection is reused as it is.
                if (_oConnection.State != ConnectionState.Open)
                {
                    _oConnection.ConnectionString = cConnectString;
                    _oConnection.Open();
                }
                return _oConnection;
            }
            set => _oConnection = value;
        }
        #endregion
        #region Functions
        /// <summary>
        /// The cMessage parameter is the SMS text and is stored in contents. It hides the cMessage
        /// property, whose value (default "DebitOk") goes to the message column.
        /// </summary>
        public bool GenerateSms(string cMessage, string cMobileNumber)
        {
            try
            {
                // The condition 1=2 returns no rows, so Fill gives only the SMS table's columns
                // for the new row.
                SqlDataAdapter ad = new SqlDataAdapter("SELECT * FROM " + ssSmsFullName + " WHERE 1=2", oConnection);
                ad.SqlBuildCommands();
                DataTable tblSms = new DataTable();
                ad.Fill(tblSms);

                DataRow dr = tblSms.NewRow();
                dr["id"] = _cId;
                dr["idtype"] = _cIdType;
                dr["idname"] = _cIdName;
                // date, sentdate and senttime all take dtSentDateTime, which stays
                // ssConstants.SqlNullDateTime unless it is set.
                dr["date"] = _dtSentDateTime;
                dr["mobileno"] = cMobileNumber;
                dr["contents"] = cMessage;
                dr["status"] = _nStatus;
                dr["sentdate"] = _dtSentDateTime;
                dr["senttime"] = _dtSentDateTime;
                dr["statuscode"] = _cStatusCode;
                dr["message"] = _cMessage;
                tblSms.Rows.Add(dr);

                // Update returns the number of rows it changed. Any result other than 1 is
                // reported as a failed save.
                if (ad.Update(tblSms) != 1)
                {
                    _cErrorMsg = "Could not save SMS in database.";
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                _cErrorMsg = ex.Message;
                return false;
            }
        }
        #endregion
    }


}
