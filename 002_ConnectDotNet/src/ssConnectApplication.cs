 /*
  * Holds the per-user state of one web session. Assigning cSessionId reads that session's stored
  * variables from the wwSession table, parses them as XML and copies each known element into a
  * private field that a read-only property exposes. A blank id or a missing session row instead
  * sets cErrorMsg and resets every field through ClearValues. A successful load also writes the
  * database names into ssApp.oApp.SessionVars and looks up the user's manager flag in a second
  * query. All database work, including the lead-history, entity-name, branch and inventory-access
  * helpers, runs on the connection held in ssApp.oApp.SessionVars.oDbEngine.oConnection.
  */
 using System;
using System.Xml;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Data;

namespace Connect_DotNet
{
    /// <summary>
    /// Derives from garvaNor.ssApplication. It overrides only InitialApplication, which just defers
    /// to the base, and adds the session state and query helpers.
    /// </summary>
    public class ssConnectApplication : garvaNor.ssApplication
    {
        public const int AutocompleteCount = 10;
        public string BrokerName { get; set; }
        #region Props
        private string _cSessionId = "";
        public string cSessionId
        {
            // The setter does the loading. The id is stored first, so the getter returns it even
            // when loading fails. ExecuteScalar does not open the shared connection itself, so the
            // connection must already be open.
            set 
            { 
                _cSessionId = value;
                if(garvaNor.ssExtensions.ssEmpty(value))
                {
                    cErrorMsg = "Session Id not provided.";
                    ClearValues();
                    return;
                }
                SqlConnection objConn = ssApp.oApp.SessionVars.oDbEngine.oConnection;     
                
                using(SqlCommand objComm = new SqlCommand("SELECT [vars] FROM " + garvaNor.ssFunctions.GetDbTableName("wwSession") 
                    + " WHERE SessionID=@cSessionId", objConn))
                {
                    objComm.Parameters.AddWithValue("@cSessionId", value);
                    
                    // Build the XML Document of Variables
                    //=====================================

                    object objVars = objComm.ExecuteScalar();
                    // No row returns null and a NULL vars column returns DBNull. Both count as a
                    // missing session.
                    if(objVars == null || objVars == DBNull.Value)
                    {
                        cErrorMsg = "Session not found.";
                        ClearValues();
                        return;
                    }
                    // The stored variables are wrapped in a single <xxx> root because LoadXml
                    // needs exactly one document element. SetValues then reads each variable as a
                    // direct child of that wrapper.
                    string strXML = "<xxx>" + objVars.ToString() + "</xxx>";

                    // Turning every & into &amp; lets a bare ampersand in a stored value get
                    // through LoadXml. For example, "A&B" parses back to InnerText "A&B".
                    strXML = strXML.Replace("&", "&amp;");

                    // LoadXml throws XmlException for text that still is not well formed. Nothing
                    // here catches it, so it leaves the setter with the fields unchanged.
                    XmlDocument docVars = new XmlDocument();
                    // Set PreserveWhitespace property to false to drop insignificant whitespace 
                    docVars.PreserveWhitespace = false; 
                    // Load XML Data into Document
                    docVars.LoadXml(strXML);

                    SetValues(docVars);
                }
            }
            get { return _cSessionId; }
        }

        /// <summary>
        /// Each field takes the trimmed text of the first child element with that exact,
        /// case-sensitive name. An absent element leaves the field null rather than "", because ?.
        /// skips the Trim. The names are lower case except orgParentCd, whose casing must match in
        /// the stored XML. The username element feeds both _Username and _UserName.
        /// </summary>
        private void SetValues(XmlDocument xmlDoc)
        {
            _Co = xmlDoc.DocumentElement["co"]?.InnerText.Trim();
            _AccYear = xmlDoc.DocumentElement["accyear"]?.InnerText.Trim();
            _BranchId = xmlDoc.DocumentElement["branchid"]?.InnerText.Trim();
            _UserFullName = xmlDoc.DocumentElement["userfullname"]?.InnerText.Trim();
            _Username = xmlDoc.DocumentElement["username"]?.InnerText.Trim();
            _cLoginType = xmlDoc.DocumentElement["clogintype"]?.InnerText.Trim();
            _lMobileDevice = xmlDoc.DocumentElement["lmobiledevice"]?.InnerText.Trim();
            _cMenuJSFile = xmlDoc.DocumentElement["cmenujsfile"]?.InnerText.Trim();
            _cMenuFormatFile = xmlDoc.DocumentElement["cmenuformatfile"]?.InnerText.Trim();
            _LoginSessionVar = xmlDoc.DocumentElement["loginsessionvar"]?.InnerText.Trim();
            _MailUsername = xmlDoc.DocumentElement["mailusername"]?.InnerText.Trim();
            _MailPassword = xmlDoc.DocumentElement["mailpassword"]?.InnerText.Trim();
            _MailServer = xmlDoc.DocumentElement["mailserver"]?.InnerText.Trim();
            _FromName = xmlDoc.DocumentElement["fromname"]?.InnerText.Trim();
            _FromEmail = xmlDoc.DocumentElement["fromemail"]?.InnerText.Trim();
            _Captcha = xmlDoc.DocumentElement["__captcha"]?.InnerText.Trim();
            _CaptchaFont = xmlDoc.DocumentElement["__captchafont"]?.InnerText.Trim();
            _CaptchaFontSize = xmlDoc.DocumentElement["__captchafontsize"]?.InnerText.Trim();
            _LoginName = xmlDoc.DocumentElement["_loginname"]?.InnerText.Trim();
            _wwMultipleSubcds = xmlDoc.DocumentElement["wwmultiplesubcds"]?.InnerText.Trim();
            _wwBenAcNum = xmlDoc.DocumentElement["wwbenacnum"]?.InnerText.Trim();
            _wwSegment = xmlDoc.DocumentElement["wwsegment"]?.InnerText.Trim();
            _wwDate = xmlDoc.DocumentElement["wwdate"]?.InnerText.Trim();
            _wwStType = xmlDoc.DocumentElement["wwsttype"]?.InnerText.Trim();
            _Image_Upload_cSqlCommand = xmlDoc.DocumentElement["image_upload_csqlcommand"]?.InnerText.Trim();
            _cUserName = xmlDoc.DocumentElement["cusername"]?.InnerText.Trim();
            _cFormNo = xmlDoc.DocumentElement["cformno"]?.InnerText.Trim();
            _cEmail = xmlDoc.DocumentElement["cemail"]?.InnerText.Trim();
            _cMobile = xmlDoc.DocumentElement["cmobile"]?.InnerText.Trim();
            _wwNseAlias = xmlDoc.DocumentElement["wwnsealias"]?.InnerText.Trim();
            _wwMultipleItemcds = xmlDoc.DocumentElement["wwmultipleitemcds"]?.InnerText.Trim();
            _wwItemcd = xmlDoc.DocumentElement["wwitemcd"]?.InnerText.Trim();
            // Besides setting the field, the admin and main database names are pushed into
            // ssApp.oApp.SessionVars, so any reader of SessionVars sees this session's values. A
            // missing element writes null there.
            _AdminDbName = xmlDoc.DocumentElement["admindbname"]?.InnerText.Trim(); ssApp.oApp.SessionVars.cAdminDbName = _AdminDbName;
            _DbName = xmlDoc.DocumentElement["dbname"]?.InnerText.Trim(); ssApp.oApp.SessionVars.cDbName = _DbName;
            _Subcd = xmlDoc.DocumentElement["subcd"]?.InnerText.Trim();
            _Accd = xmlDoc.DocumentElement["accd"]?.InnerText.Trim();
            _Subcode = xmlDoc.DocumentElement["subcode"]?.InnerText.Trim();
            _BranchList = xmlDoc.DocumentElement["branchlist"]?.InnerText.Trim();
            // BranchList falls back to one quoted value: branchid "B01" gives "'B01'", and no
            // branch id gives "'HO'". Any non-empty stored branchlist is kept exactly as read.
            if(string.IsNullOrEmpty(_BranchList)) _BranchList = string.IsNullOrEmpty(_BranchId)?"'HO'":"'" + _BranchId + "'";
            _UserName = xmlDoc.DocumentElement["username"]?.InnerText.Trim();
            _UserCode = xmlDoc.DocumentElement["usercode"]?.InnerText.Trim();
            _ClientType = xmlDoc.DocumentElement["clienttype"]?.InnerText.Trim();
            _GroupCd = xmlDoc.DocumentElement["groupcd"]?.InnerText.Trim();
            _BenAcNum = xmlDoc.DocumentElement["benacnum"]?.InnerText.Trim();
            _SbCode = xmlDoc.DocumentElement["sbcode"]?.InnerText.Trim();
            _DlrCode = xmlDoc.DocumentElement["dlrcode"]?.InnerText.Trim();
            _RmCode = xmlDoc.DocumentElement["rmcode"]?.InnerText.Trim();
            _FundMgrCd = xmlDoc.DocumentElement["fundmgrcd"]?.InnerText.Trim();
            _User_id = xmlDoc.DocumentElement["user_id"]?.InnerText.Trim();
            _UserDCertRole = xmlDoc.DocumentElement["userdcertrole"]?.InnerText.Trim();
            _UserDCertSrlno = xmlDoc.DocumentElement["userdcertsrlno"]?.InnerText.Trim();
            _Group_Id = xmlDoc.DocumentElement["group_id"]?.InnerText.Trim();
            _Us_Accounts = xmlDoc.DocumentElement["us_accounts"]?.InnerText.Trim();
            _IsHeadOffice = xmlDoc.DocumentElement["isheadoffice"]?.InnerText.Trim();
            _SubBranchId = xmlDoc.DocumentElement["subbranchid"]?.InnerText.Trim();
            _OfflineBranch = xmlDoc.DocumentElement["offlinebranch"]?.InnerText.Trim();
            _ZonalHo = xmlDoc.DocumentElement["zonalho"]?.InnerText.Trim();
            _ZonalHoBranchId = xmlDoc.DocumentElement["zonalhobranchid"]?.InnerText.Trim();
            _OrgCode = xmlDoc.DocumentElement["orgcode"]?.InnerText.Trim();
            _OrgList = xmlDoc.DocumentElement["orglist"]?.InnerText.Trim();
            _OrgParentCd = xmlDoc.DocumentElement["orgParentCd"]?.InnerText.Trim();
            _TreeType = xmlDoc.DocumentElement["treetype"]?.InnerText.Trim();
            _cUserNSDLco = xmlDoc.DocumentElement["cusernsdlco"]?.InnerText.Trim();
            _cUserCDSLco = xmlDoc.DocumentElement["cusercdslco"]?.InnerText.Trim();
            _cDpClientCo = xmlDoc.DocumentElement["cdpclientco"]?.InnerText.Trim();
            _MfSubCd = xmlDoc.DocumentElement["mfsubcd"]?.InnerText.Trim();
            // The manager flag comes from SHUSER rather than from the session XML, so it reflects
            // that table at the moment the session is loaded.
            string hql = "SELECT manager FROM " + garvaNor.ssFunctions.GetDbTableName("SHUSER") + " WHERE user_id = @User_id";
            using(SqlCommand cm = new SqlCommand(hql, ssApp.oApp.SessionVars.oDbEngine.oConnection))
            {
                // The ?? "" keeps a value on the parameter when user_id is absent. A null Value
                // would leave the parameter unsupplied and the command would fail.
                cm.Parameters.AddWithValue("@User_id", _User_id ?? "");
                // No matching row gives null, which Convert.ToBoolean turns into false. A bit
                // value converts directly, while a NULL manager column (DBNull) throws
                // InvalidCastException.
                _IsManager = Convert.ToBoolean(cm.ExecuteScalar());
            }
        }
        
        /// <summary>
        /// Resets every session field to "" and the manager flag to false, so a failed load exposes
        /// no values from an earlier session. It leaves SessionVars alone, so the database names
        /// copied there keep their last values. BranchList stays "" here, without the 'HO'
        /// fallback.
        /// </summary>
        private void ClearValues()
        {
            _Co = "";
            _AccYear = "";
            _BranchId = "";
            _UserFullName = "";
            _Username = "";
            _cLoginType = "";
            _lMobileDevice = "";
            _cMenuJSFile = "";
            _cMenuFormatFile = "";
            _LoginSessionVar = "";
            _MailUsername = "";
            _MailPassword = "";
            _MailServer = "";
            _FromName = "";
            _FromEmail = "";
            _Captcha = "";
            _CaptchaFont = "";
            _CaptchaFontSize = "";
            _LoginName = "";
            _wwMultipleSubcds = "";
            _wwBenAcNum = "";
            _wwSegment = "";
            _wwDate = "";
            _wwStType = "";
            _Image_Upload_cSqlCommand = "";
            _cUserName = "";
            _cFormNo = "";
            _cEmail = "";
            _cMobile = "";
            _wwNseAlias = "";
            _wwMultipleItemcds = "";
            _wwItemcd = "";
            _AdminDbName = "";
            _DbName = "";
            _Subcd = "";
            _Accd = "";
            _Subcode = "";
            _BranchList = "";
            _UserName = "";
            _UserCode = "";
            _ClientType = "";
            _GroupCd = "";
            _BenAcNum = "";
            _SbCode = "";
            _DlrCode = "";
            _RmCode = "";
            _FundMgrCd = "";
            _User_id = "";
            _UserDCertRole = "";
            _UserDCertSrlno = "";
            _Group_Id = "";
            _Us_Accounts = "";
            _IsHeadOffice = "";
            _SubBranchId = "";
            _OfflineBranch = "";
            _ZonalHo = "";
            _ZonalHoBranchId = "";
            _OrgCode = "";
            _OrgList = "";
            _OrgParentCd = "";
            _IsManager = false;
            _TreeType = "";
            _cUserNSDLco = "";
            _cUserCDSLco = "";
            _cDpClientCo = "";
            _MfSubCd = "";
        }
        
        private string _cErrorMsg = "";
        /// <summary>
        /// Written by the cSessionId setter only when loading fails, and never cleared by this
        /// class. A message from an earlier failure therefore remains after a later successful
        /// load.
        /// </summary>
        public string cErrorMsg
        {
            get { return _cErrorMsg; }
            set { _cErrorMsg = value; }
        }

        /// <summary>
        /// The properties from here on are read-only. Their values change only through SetValues
        /// and ClearValues when cSessionId is assigned.
        /// </summary>
        private string _Co = "";
        public string Co
        {
            get { return _Co; }
        }

        private string _AccYear = "";
        public string AccYear
        {
            get { return _AccYear; }
        }

        private string _BranchId = "";
        public string BranchId
        {
            get { return _BranchId; }
        }

        private string _UserFullName = "";
        public string UserFullName
        {
            get { return _UserFullName; }
        }

        private string _Username = "";
        public string Username
        {
            get { return _Username; }
        }

        private string _cLoginType = "";
        public string cLoginType
        {
            get { return _cLoginType; }
        }

        private string _lMobileDevice = "";
        public string lMobileDevice
        {
            get { return _lMobileDevice; }
        }

        private string _cMenuJSFile = "";
        public string cMenuJSFile
        {
            get { return _cMenuJSFile; }
        }

        private string _cMenuFormatFile = "";
        public string cMenuFormatFile
        {
            get { return _cMenuFormatFile; }
        }

        private string _LoginSessionVar = "";
        public string LoginSessionVar
        {
            get { return _LoginSessionVar; }
        }

        private string _MailUsername = "";
        public string MailUsername
        {
            get { return _MailUsername; }
        }

        private string _MailPassword = "";
        public string MailPassword
        {
            get { return _MailPassword; }
        }

        private string _MailServer = "";
        public string MailServer
        {
            get { return _MailServer; }
        }

        private string _FromName = "";
        public string FromName
        {
            get { return _FromName; }
        }

        private string _FromEmail = "";
        public string FromEmail
        {
            get { return _FromEmail; }
        }

        private string _Captcha = "";
        public string Captcha
        {
            get { return _Captcha; }
        }

        private string _CaptchaFont = "";
        public string CaptchaFont
        {
            get { return _CaptchaFont; }
        }

        private string _CaptchaFontSize = "";
        public string CaptchaFontSize
        {
            get { return _CaptchaFontSize; }
        }

        private string _LoginName = "";
        public string LoginName
        {
            get { return _LoginName; }
        }

        private string _wwMultipleSubcds = "";
        public string wwMultipleSubcds
        {
            get { return _wwMultipleSubcds; }
        }

        private string _wwBenAcNum = "";
        public string wwBenAcNum
        {
            get { return _wwBenAcNum; }
        }

        private string _wwSegment = "";
        public string wwSegment
        {
            get { return _wwSegment; }
        }

        private string _wwDate = "";
        public string wwDate
        {
            get { return _wwDate; }
        }

        private string _wwStType = "";
        public string wwStType
        {
            get { return _wwStType; }
        }

        private string _Image_Upload_cSqlCommand = "";
        public string Image_Upload_cSqlCommand
        {
            get { return _Image_Upload_cSqlCommand; }
        }

        private string _cUserName = "";
        public string cUserName
        {
            get { return _cUserName; }
        }

        private string _cFormNo = "";
        public string cFormNo
        {
            get { return _cFormNo; }
        }

        private string _cEmail = "";
        public string cEmail
        {
            get { return _cEmail; }
        }

        private string _cMobile = "";
        public string cMobile
        {
            get { return _cMobile; }
        }

        private string _wwNseAlias = "";
        public string wwNseAlias
        {
            get { return _wwNseAlias; }
        }

        private string _wwMultipleItemcds = "";
        public string wwMultipleItemcds
        {
            get { return _wwMultipleItemcds; }
        }

        private string _wwItemcd = "";
        public string wwItemcd
        {
            get { return _wwItemcd; }
        }

        private string _AdminDbName = "";
        public string AdminDbName
        {
            get { return _AdminDbName; }
        }

        private string _DbName = "";
        public string DbName
        {
            get { return _DbName; }
        }

        private string _Subcd = "";
        public string Subcd
        {
            get { return _Subcd; }
        }

        private string _Accd = "";
        public string Accd
        {
            get { return _Accd; }
        }

        private string _Subcode = "";
        public string Subcode
        {
            get { return _Subcode; }
        }

        private string _BranchList = "";
        public string BranchList
        {
            get { return _BranchList; }
        }

        private string _UserName = "";
        public string UserName
        {
            get { return _UserName; }
        }

        private string _UserCode = "";
        public string UserCode
        {
            get { return _UserCode; }
        }

        private string _ClientType = "";
        public string ClientType
        {
            get { return _ClientType; }
        }

        private string _GroupCd = "";
        public string GroupCd
        {
            get { return _GroupCd; }
        }

        private string _BenAcNum = "";
        public string BenAcNum
        {
            get { return _BenAcNum; }
        }

        private string _SbCode = "";
        public string SbCode
        {
            get { return _SbCode; }
        }

        private string _DlrCode = "";
        public string DlrCode
        {
            get { return _DlrCode; }
        }

        private string _RmCode = "";
        public string RmCode
        {
            get { return _RmCode; }
        }

        private string _FundMgrCd = "";
        public string FundMgrCd
        {
            get { return _FundMgrCd; }
        }

        private string _User_id = "";
        public string User_id
        {
            get { return _User_id; }
        }

        private string _UserDCertRole = "";
        public string UserDCertRole
        {
            get { return _UserDCertRole; }
        }

        private string _UserDCertSrlno = "";
        public string UserDCertSrlno
        {
            get { return _UserDCertSrlno; }
        }

        private string _Group_Id = "";
        public string Group_Id
        {
            get { return _Group_Id; }
        }

        private string _Us_Accounts = "";
        public string Us_Accounts
        {
            get { return _Us_Accounts; }
        }

        private string _IsHeadOffice = "";
        public string IsHeadOffice
        {
            get { return _IsHeadOffice; }
        }

        private string _SubBranchId = "";
        public string SubBranchId
        {
            get { return _SubBranchId; }
        }

        private string _OfflineBranch = "";
        public string OfflineBranch
        {
            get { return _OfflineBranch; }
        }

        private string _ZonalHo = "";
        public string ZonalHo
        {
            get { return _ZonalHo; }
        }

        private string _ZonalHoBranchId = "";
        public string ZonalHoBranchId
        {
            get { return _ZonalHoBranchId; }
        }

        private string _OrgCode = "";
        public string OrgCode
        {
            get { return _OrgCode; }
        }

        private string _OrgList = "";
        public string OrgList
        {
            get { return _OrgList; }
        }

        private string _OrgParentCd = "";
        public string OrgParentCd
        {
            get { return _OrgParentCd; }
        }

        private string _TreeType = "";
        public string TreeType
        {
            get { return _TreeType; }
        }

        private string _cUserNSDLco = "";
        public string cUserNSDLco
        {
            get { return _cUserNSDLco; }
        }

        private string _cUserCDSLco = "";
        public string cUserCDSLco
        {
            get { return _cUserCDSLco; }
        }

        private string _cDpClientCo = "";
        public string cDpClientCo
        {
            get { return _cDpClientCo; }
        }

        private string _MfSubCd = "";
        public string MfSubCd
        {
            get { return _MfSubCd; }
        }
        private bool _IsManager = false;
        /// <summary>
        /// Is true only after a load whose SHUSER row carries a true manager value.
        /// </summary>
        public bool IsManager
        {
            get { return _IsManager; }
        }
        #endregion

        #region Methods
        #region Common
        public override void InitialApplication()
        {
            base.InitialApplication();
        }

        /// <summary>
        /// For each lead, picks the latest entryDt across all staff, then keeps the rows on that
        /// date that match IsBooked and, when cStaffCd is given, that staff code. The filters apply
        /// after the date is chosen. If lead L1's latest entry is unbooked, L1 is missing from the
        /// IsBooked=true result even when an earlier entry was booked. Entries tied on the latest
        /// entryDt each return a row.
        /// </summary>
        public DataTable GetMaxLeadHist(bool IsBooked,string cStaffCd="")
        {
            string stcHist = CommonFunctions.getCurrentDbTableName("STFLEADHISTORY");
            // An empty cStaffCd drops the staff condition completely. The @cStaffCd parameter is
            // still added below, which SQL Server accepts even though the text never references
            // it.
            string stcStaffCdPart = cStaffCd == "" ? "": " AND HIST.staffcd=@cStaffCd";
            string hql = @"SELECT HIST.leadcd AS leadcd, RTRIM(HIST.remarks) AS remarks
							FROM " + stcHist + @" AS HIST
							JOIN(SELECT leadcd, MAX(entryDt) AS maxdt
									FROM " + stcHist + @"
									GROUP BY leadcd) AS MAXHIST 
							ON HIST.leadcd = MAXHIST.leadcd AND HIST.entrydt = MAXHIST.maxdt 
								AND HIST.booked=@IsBooked " + stcStaffCdPart;
            
              using (SqlCommand objCmd = new SqlCommand(hql, ssApp.oApp.SessionVars.oDbEngine.oConnection))
              {
                  objCmd.Parameters.AddWithValue("@IsBooked", IsBooked);
                  objCmd.Parameters.AddWithValue("@cStaffCd", cStaffCd);
                  
                  // Fill opens a closed connection and closes it again afterwards, and leaves an
                  // already open one open. The returned table has the columns leadcd and remarks,
                  // with remarks right-trimmed.
                  SqlDataAdapter SqlDA = new SqlDataAdapter(objCmd);
                  DataTable dtMaxLeadHist = new DataTable();
                  SqlDA.Fill(dtMaxLeadHist);
                  return dtMaxLeadHist;
              }
        }

        /// <summary>
        /// Works like GetMaxLeadHist but uses each lead's earliest entryDt. The booked and staff
        /// filters again apply only after that date is chosen, so a lead whose first entry fails
        /// them is left out.
        /// </summary>
        public DataTable GetMinLeadHist(bool IsBooked,string cStaffCd = "")
        {
            string stcHist = CommonFunctions.getCurrentDbTableName("STFLEADHISTORY");
            string stcStaffCdPart = cStaffCd == "" ? "": " AND HIST.staffcd=@cStaffCd";
            string hql = @"SELECT HIST.leadcd AS leadcd, RTRIM(HIST.remarks) AS remarks
							FROM " + stcHist + @" AS HIST
							JOIN(SELECT leadcd, MIN(entryDt) AS mindt
									FROM " + stcHist + @"
									GROUP BY leadcd) AS MINHIST 
							ON HIST.leadcd = MINHIST.leadcd AND HIST.entrydt = MINHIST.mindt 
								AND HIST.booked=@IsBooked " + stcStaffCdPart;
            
              using(SqlCommand objCmd = new SqlCommand(hql, ssApp.oApp.SessionVars.oDbEngine.oConnection))
              {
              
                  objCmd.Parameters.AddWithValue("@IsBooked", IsBooked);
                  objCmd.Parameters.AddWithValue("@cStaffCd", cStaffCd);
              
                  SqlDataAdapter SqlDA = new SqlDataAdapter(objCmd);
                  DataTable dtMalLeadHist = new DataTable();
                  SqlDA.Fill(dtMalLeadHist);
                  return dtMalLeadHist;
              }
        }
        
        /// <summary>
        /// CLIENT and any unrecognised type read DLMAST keyed by subcd. SUBBR reads SBMAST, where
        /// sbcode is both the key and the bracketed alias. cEntityType must not be null, since
        /// ToUpper is called on it.
        /// </summary>
        public string GetEntityName(string cEntityType, string cEntityCd)
        {
            string stcTable = "DLMAST";
            string stcDescrField = "descr", stcAliasField = "nse_alias", stcCdField = "subcd";
            switch (cEntityType.ToUpper())
            {
                case "CLIENT":
                    stcTable = "DLMAST";
                    stcDescrField = "descr";
                    stcAliasField = "nse_alias";
                    stcCdField = "subcd";
                    break;
                case "SUBBR":
                    stcTable = "SBMAST";
                    stcDescrField = "descr";
                    stcAliasField = "sbcode";
                    stcCdField = "sbcode";
                    break;
            }

            // The result has the form "[alias] description": alias "ABC" and description "Alpha
            // Ltd" give "[ABC] Alpha Ltd". The table and column names come only from the fixed
            // choices above, while the code goes in as a parameter.
            string hql = @"SELECT '[' + RTRIM(" + stcAliasField + ") + '] ' + RTRIM(" + stcDescrField + @") AS Entity
											FROM " + CommonFunctions.getCurrentDbTableName(stcTable) + " WHERE " + stcCdField + "=@cEntityCd";

            using(SqlCommand cmdEntityName = new SqlCommand(hql, ssApp.oApp.SessionVars.oDbEngine.oConnection))
            {
                cmdEntityName.Parameters.AddWithValue("@cEntityCd", cEntityCd);
                object objEntity = cmdEntityName.ExecuteScalar();
                // No row or a NULL result returns "" instead of null.
                return (objEntity == null || objEntity == DBNull.Value) ? "" : objEntity.ToString();
            }
        }

        /// <summary>
        /// Calls GetSysProp with names built from the two entities and with the UserCode from
        /// SessionVars, not this object's UserCode, passing "NO" as the last argument. Example:
        /// issue "BR" and receive "HO" give "BR_ACCESS" and "BR_INV_HO". Access is granted only
        /// when the value reads YES after trimming and upper-casing.
        /// </summary>
        public bool CanIssueRecieveInv(string issueEntity, string receiveEntity)
        {
            return garvaNor.ssFunctions.GetSysProp(issueEntity + "_ACCESS", issueEntity + "_INV_" + receiveEntity, "", 
                ssApp.oApp.SessionVars.UserCode, null, "NO").ToString().Trim().ToUpper() == "YES";
        }

        /// <summary>
        /// segment must be empty, NSDL or CDSL, since only these build a query. Empty looks up
        /// subCd as a DLMAST subCd. NSDL or CDSL matches subCd against benAcNum in CLLIST for the
        /// given segmentCo.
        /// </summary>
        public string GetBranchIdOfClient(string subCd, string segment="", string segmentCo="")
        {
            string hql = "";
            if (segment=="")
            {
                hql = "SELECT branchID FROM " + CommonFunctions.getCurrentDbTableName("DLMAST") + @"
							WHERE subCd=@subCd";
            }
            else if(segment=="NSDL" || segment=="CDSL")
            {
                hql = "SELECT branchID FROM " + CommonFunctions.getCurrentDbTableName("CLLIST") + @"
							WHERE benAcNum=@subCd AND co=@segmentCo";
            }
            using(SqlCommand cmdBranch = new SqlCommand(hql, ssApp.oApp.SessionVars.oDbEngine.oConnection))
            {
                cmdBranch.Parameters.AddWithValue("@subCd", subCd);
                // Both parameters are always added, and the DLMAST query simply ignores
                // @segmentCo. Finding no row or a NULL branchID returns "".
                cmdBranch.Parameters.AddWithValue("@segmentCo", segmentCo);
                object objRetVal = cmdBranch.ExecuteScalar();
                return (objRetVal == null || objRetVal == DBNull.Value) ? "" : objRetVal.ToString();
            }
        }
        #endregion
        #endregion
    }
}
