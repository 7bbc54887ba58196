/*
 * Holds the process-wide settings a front end needs before it touches data: the home folder, the
 * server and database names read from the INI file, and a database engine with a temp-file
 * handler. A caller runs InitialApplication first, so that oDbEngine exists. It then assigns
 * cIniFile, whose setter builds the path under cHomeDir and runs LoadIni. In a web host LoadIni
 * writes the server name into the engine and queries the admin database, so it needs the engine
 * already created. The mail and table-prefix helpers then derive more database names from
 * cAdminDbName, cDbName and cDatabasePrefix, partly by calling SQL functions through the engine.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using System.Web;
using System.Reflection;
using System.Windows;
namespace garvaNor
{
    /// <summary>
    /// Stored as an int in nServerType and matched by value in InitialApplication.
    /// </summary>
    public enum ServerTypeName
    {
        Mssql = 1,
        Oracle = 2
    }
    /// <summary>
    /// 應用程式的基本類別
    /// </summary>
    public abstract class ssApplication
    {
        /// <summary>
        /// 資料庫引擎
        /// </summary>
        public DbEngineMssql oDbEngine;

        [DllImport("kernel32")]
        public static extern long WritePrivateProfileString(string Section, string Key, string Value, string FilePath);

        /// <summary>
        /// Copies the key's value into RetVal, up to Size characters. It returns the count copied,
        /// so a result above zero means the key was found with a non-empty value.
        /// </summary>
        [DllImport("kernel32")]
        public static extern int GetPrivateProfileString(string Section, string Key, string Default, StringBuilder RetVal, int Size, string FilePath);

        #region Property

        /// <summary>
        /// 組件所在目錄
        /// </summary>
        public string AssamblyFolder
        {
            get
            {
                if (_assamblyFolder.ssEmpty())
                {
                    _assamblyFolder = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase).ToUpper().Replace("FILE:\\", "");
                }
                return _assamblyFolder;
            }
        }

        /// <summary>
        /// Home目錄位置
        /// </summary>
        public string cHomeDir
        {
            get
            {
                // Worked out once and cached; after the first read or an explicit set, the current
                // directory is not consulted again.
                if (_cHomeDir.ssEmpty())
                {
                    _cHomeDir = Directory.GetCurrentDirectory();
                    if (IsWeb)  // web  bin目錄的上兩層
                    {
                        // MapPath("~") gives the web application's physical root, ending in a slash as IIS
                        // gives it (Mono leaves it off for an application below /): the two GetParent calls
                        // give the folder above it.
                        _cHomeDir = Directory.GetParent(Directory.GetParent(System.Web.Hosting.HostingEnvironment.MapPath("~").TrimEnd('/', '\\') + Path.DirectorySeparatorChar).ToString()).ToString();
                    }
                }

                return _cHomeDir;
            }

            set
            {
                _cHomeDir = value;
            }
        }

        /// <summary>
        /// 純Excel Mail Database Name
        /// </summary>
        public string cMailDbName
        {
            get
            {
                // An empty result is not cached, so every read repeats the database query until
                // the query returns a name.
                if (this._cMailDbName.ssEmpty())
                {
                    this._cMailDbName = GetMailDbname();
                }
                return _cMailDbName;
            }
        }

        /// <summary>
        /// 檢查是否是網頁程式
        /// </summary>
        public bool IsWeb
        {
            // HttpRuntime.AppDomainAppId is non-null only inside an ASP.NET-hosted app domain, so
            // desktop runs get false.
            get { return (HttpRuntime.AppDomainAppId != null); }
        }

        /// <summary>
        /// 系統IniFile，設定時以Home目錄為基準並載入內容
        /// </summary>
        public string cIniFile
        {
            get
            {
                return _cIniFile;
            }
            set
            {
                // An empty value keeps the previous path but still reloads it, so assigning an
                // empty string re-reads the current INI file.
                if (!string.IsNullOrEmpty(value))
                {
                    _cIniFile = cHomeDir + "\\" + value;
                }
                LoadIni();
            }
        }

        /// <summary>
        /// Temp目錄
        /// </summary>
        public ssTempFiles oTempFiles
        {
            get { return _oTempFiles; }
        }

        /// <summary>
        /// 組件所在目錄
        /// </summary>
        private string _assamblyFolder = "";
        /// <summary>
        /// Home目錄位置
        /// </summary>
        private string _cHomeDir = "";
        /// <summary>
        /// 資料庫伺服器類型
        /// </summary>
        public int nServerType = (int)ServerTypeName.Mssql;
        /// <summary>
        /// 公用資訊資料庫名稱
        /// </summary>
        public string cAdminDbName = string.Empty;
        /// <summary>
        /// 網頁程式的網頁根目錄
        /// </summary>
        public string cRootUrl = string.Empty;
        /// <summary>
        /// 目前的公司編碼
        /// </summary>
        public string cDbName = string.Empty;
        /// <summary>
        /// 一般管理Excel的Email傳送郵件資料庫
        /// </summary>
        private string _cMailDbName = "";
        /// <summary>
        /// server job table
        /// </summary>
        public string cServerJobTable = string.Empty;
        /// <summary>
        ///  初始的連線資訊
        /// </summary>
        public string cDatabasePrefix = string.Empty;
        /// <summary>
        /// 系統IniFile名稱
        /// </summary>
        private string _cIniFile = string.Empty;

        /// <summary>
        /// Temp目錄
        /// </summary>
        private ssTempFiles _oTempFiles;
        #endregion

        /// <summary>
        /// 回傳實際連線的Database Name
        /// </summary>
        /// <param name="cTableType">cTableType=[system、ssmail、mail、mf]</param>
        /// <returns>回傳實際連線的Database Name</returns>
        public virtual string GetDbNameFromTableType(string cTableType = "")
        {
            // Reads the global ssApp.oApp rather than this instance, so ssApp.oApp must be
            // assigned first. The result is a prefix for a table name: for example, " MF " with
            // prefix AB gives [AB_MF].[dbo]. An empty or unknown type falls back to cDbName.
            cTableType = cTableType.Trim().ToLower();
            string cExecDbName = ssApp.oApp.cDbName;

            if (cTableType.ToLower() == "system")
            {
                cExecDbName = ssApp.oApp.cAdminDbName;
            }
            else if (cTableType.ToLower() == "ssmail")
            {
                cExecDbName = ssApp.oApp.GetSSMailDbname();
            }
            else if (cTableType.ToLower() == "mail")
            {
                cExecDbName = ssApp.oApp.GetMailDbname();
            }
            else if (cTableType.ToLower() == "mf")
            {
                cExecDbName = ssApp.oApp.cDatabasePrefix + "_MF";
            }
            else
            {
                cExecDbName = ssApp.oApp.cDbName;
            }
            return "[" + cExecDbName + "].[dbo].";
        }

        /// <summary>
        /// 初始 ssApplication
        /// </summary>
        public virtual void InitialApplication()
        {
            // Only the Mssql case creates an engine; the Oracle case creates none.
            switch (nServerType)
            {
                case (int)ServerTypeName.Mssql:
                    oDbEngine = new DbEngineMssql();
                    break;
                case (int)ServerTypeName.Oracle:
                    break;
            }
            // The job table name is copied here once, so cServerJobTable must be set before this
            // call; later changes to the field do not reach the engine.
            oDbEngine.oSsJobs.cServerJobTable = cServerJobTable;
            // oTempFiles stays null until this method has run.
            _oTempFiles = new ssTempFiles();
        }

        /// <summary>
        /// 載入IniFile的內容
        /// </summary>
        /// <returns></returns>
        internal virtual bool LoadIni()
        {
            if (string.IsNullOrEmpty(cIniFile))
            {
                return false;
            }

            // Desktop settings come from the Main section, web settings from Shrdbms.
            string cRootSection = "Main";
            if (IsWeb)
            {
                cRootSection = "Shrdbms";// web config server name
                StringBuilder temp = new StringBuilder(50);
                // Written into the engine before the queries below, which need the server to
                // connect to.
                if (ssApplication.GetPrivateProfileString(cRootSection, "ServerName", "", temp, temp.Capacity, cIniFile) > 0)
                {
                    oDbEngine.cServerName =temp.ToString();
                }
            }

            /// common infomation 
            StringBuilder oStringTemp = new StringBuilder(255);
            if (ssApplication.GetPrivateProfileString(cRootSection, "AdminDbName", "", oStringTemp, oStringTemp.Capacity, cIniFile) > 0)
            {
                cAdminDbName = oStringTemp.ToString();
            }

            if (IsWeb)  // web  current dbname 
            {
                StringBuilder cTmp = new StringBuilder(255);
                if (ssApplication.GetPrivateProfileString(cRootSection, "CurrentDbName", "", cTmp, cTmp.Capacity, cIniFile) > 0)
                {
  
                    cDbName = cTmp.ToString();
                    // When an admin database is configured, the INI value is replaced by the name
                    // that the admin database's getlastDBName() function returns.
                    if (!string.IsNullOrEmpty(cAdminDbName))
                    {
                        cDbName = oDbEngine.GetSingleField("select "+ QuoteDbName(cAdminDbName) + ".dbo.getlastDBName()") ;
                    }


                    // The prefix comes from the INI value, not from the query result. For example,
                    // ab2020 gives AB.
                    cDatabasePrefix = cTmp.ToString().ToUpper().Substring(0, 2);
                }
            }

            StringBuilder cURL = new StringBuilder(255);
            // Read in both desktop and web modes. The method returns true whenever an INI path is
            // set, even if no key was found.
            if (ssApplication.GetPrivateProfileString(cRootSection, "RootUrl", "", cURL, cURL.Capacity, cIniFile) > 0)
            {
                cRootUrl = cURL.ToString();
            }
            return true;
        }

        /// <summary>
        /// 取得Excel Mail Database
        /// </summary>
        /// <param name="cTableName"> Pure Excel 使用的 Mail Database</param>
        /// <returns></returns>
        public virtual string GetMailDbname(string cTableName = "")
        {
            // Also rewrites the shared cAdminDbName field in trimmed upper case, as a side effect.
            cAdminDbName = cAdminDbName.ToUpper().Trim();
            string cDatabaseName = string.Empty;
            string cMailTable = string.Empty;

            // The mail database name is not configured locally; the admin database's
            // getMailDbName() function supplies it.
            cDatabaseName = oDbEngine.GetSingleField("select " + QuoteDbName(cAdminDbName) + ".dbo.getMailDbName() AS MailDBName");

            /// header
            cMailTable = cDatabaseName;
            if (!string.IsNullOrEmpty(cTableName))
            {
                // With a table name, this gives MAILDB.dbo.Jobs instead of just MAILDB.
                cMailTable = cDatabaseName + ".dbo." + cTableName;
            }
            return cMailTable;
        }

        /// <summary>
        /// 取得SSMail Database，
        /// </summary>
        /// <param name="cTableName">實際使用的SSMail table name</param>        
        /// <returns></returns>
        /// <remarks>
        /// 1.prefix +MAIL, SHMAIL SSMAIL
        /// </remarks>
        public virtual string GetSSMailDbname(string cTableName = "")
        {
            cAdminDbName = cAdminDbName.ToUpper().Trim();
            string cDatabaseName = string.Empty;
            string cMailTable = string.Empty;

            // No query is run here: the name is derived purely from the admin database name.
            if (cAdminDbName == "SHADMIN")
            {
                cDatabaseName = "SSMAIL";
            }
            else
            {
                // The last five characters are dropped whatever they are and MAIL is appended. For
                // example, ABADMIN gives ABMAIL.
                cDatabaseName = cAdminDbName.Substring(0, Math.Max(0, cAdminDbName.Length - "ADMIN".Length)) + "MAIL";
            }
            /// header
            cMailTable = cDatabaseName;
            if (!string.IsNullOrEmpty(cTableName))
            {
                cMailTable = cDatabaseName + ".dbo." + cTableName;
            }
            return cMailTable;
        }

        /// <summary>
        /// 登入應用程式，依照連線資訊
        /// </summary>
        /// <param name="cUserName">存取SQL的User Name</param>
        /// <param name="cPassword">存取SQL的密碼</param>
        /// <param name="cServerName">SQL Server Instance Name</param>
        /// <param name="cLoginType">User Login Method</param>
        /// <returns></returns>
        public virtual bool Login(string cUserName = "", string cPassword = "", string cServerName = "", string cLoginType = "INTERACTIVE")
        {
            // Empty arguments fall back to the credentials and server already held by oDbEngine.
            if (cUserName.ssEmpty())
            {
                cUserName = oDbEngine.cUserName;
            }
            if (cPassword.ssEmpty())
            {
                cPassword = oDbEngine.cPassword;
            }
            if (cServerName.ssEmpty())
            {
                cServerName = oDbEngine.cServerName;
            }
            return true;
        }

        /// <summary>
        /// 將資料庫名稱以方括號包住，避免 SQL 注入
        /// </summary>
        private static string QuoteDbName(string cName)
        {
            // Closing brackets are doubled, so a]b becomes [a]]b] and stays one bracketed
            // identifier. A null name becomes [].
            return "[" + (cName ?? string.Empty).Replace("]", "]]") + "]";
        }

        /// <summary>
        /// 沒有開app時的 temp 預設位置
        /// </summary>
        public string cWindowsTempFolder = Path.GetTempPath();

        /// <summary>
        /// 是否在除錯中
        /// </summary>
        public bool IsRuntime = !System.Diagnostics.Debugger.IsAttached;
    }
}
