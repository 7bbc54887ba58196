/*
 * Imports client registration data from an external e-KYC service into back-office tables and
 * reports the outcome back to that service. A request arrives in one of two ways: as an encrypted
 * token bundle on GET, which DecryptData opens and Get turns into a PostData, or as a PostData
 * body on POST; both paths end in Post. Post downloads a data XML and a documents XML through
 * DownloadXMLData, passes the data row to InsertData and the document list to InsertDocuments,
 * then calls Updatebackofficestatus with success or the captured error. InsertData must run before
 * InsertDocuments on the same instance, because it sets the isTrading, isCDSL and cPan fields that
 * the later steps read. Failures in the two insert steps carry their text through cOutErrorMsg,
 * and each stage appends to log files in a temp folder.
 */
using Newtonsoft.Json;
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Xml;

namespace Connect_DotNet
{
    /// <summary>
    /// Web API controller whose fields are instance state shared by every step of one import, from
    /// InsertData through Updatebackofficestatus.
    /// </summary>
    public class CazaayanEKycController : ApiController
    {
        /// <summary>
        /// Option names accepted as DecryptData's second argument. They are compared with ordinal,
        /// case-sensitive Equals, so "aes" in lower case matches none of them.
        /// </summary>
        static class Constants
        {
            public const string strAESEncryption = "AES";
            public const string strBase64Encryption = "Base64";
            public const string strWithoutEncryption = "Without";
        }

        /// <summary>
        /// Registration targets for the current client. InsertData sets all three from the CoList
        /// table, existing records and AC_TYPE, and InsertDocuments reads isTrading and isCDSL
        /// afterwards.
        /// </summary>
        bool isTrading = false;
        bool isNSDL = false;
        bool isCDSL = false;
        /// <summary>
        /// PAN read by InsertData from KYC/PAN. Updatebackofficestatus sends it as Panno, so it
        /// stays empty when the data XML has no KYC section or InsertData is skipped.
        /// </summary>
        string cPan = "";
        /// <summary>
        /// Last error text from the insert steps. InsertData clears it just before running the
        /// procedures, and Post puts it into both the failure response and the status message.
        /// </summary>
        string cOutErrorMsg = "";
        /// <summary>
        /// Log folder under the process's temp path, created as the controller is constructed.
        /// CreateDirectory does nothing if the folder already exists, and FullName gives the
        /// absolute path that the log writers append to.
        /// </summary>
        string cFolderPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "CazaayanEKyc_Log")).FullName;

        [HttpGet]
        public HttpResponseMessage Get()
        {
            return Request.CreateResponse(HttpStatusCode.NotImplemented, "This feature temporarily unavailable.");
        }

        [HttpGet]
        public HttpResponseMessage Get(string enData)
        {
            // Recreates the log folder if it was removed after the controller was constructed, so
            // the appends below have a target.
            if (!Directory.Exists(cFolderPath))
            {
                DirectoryInfo di = Directory.CreateDirectory(cFolderPath);
            }

            // AES key for the incoming payload, looked up by key name. DecryptData expects it as a
            // Base64 string.
            string cDataKey = garvaNor.ssFunctions.GetKeyData("CAZAAYAN_EKYC_DATA_KEY", "", 0);

            // A null or empty parameter is logged and answered with 404 before any decryption is
            // tried.
            if (string.IsNullOrEmpty(enData))
            {
                System.IO.File.AppendAllText(cFolderPath + @"\endata.txt", "Error: Encrypted Data not provided!" + System.Environment.NewLine);
                return Request.CreateResponse(HttpStatusCode.NotFound, "Encrypted Data not provided!");
            }
            else
            {
                string RegId = "";
                string DataTokenId = "";
                string DocTokenId = "";
                string StatusTokenId = "";

                if (!string.IsNullOrEmpty(enData))
                {

                    // DecryptData returns null for any AES failure, such as bad Base64, a wrong
                    // key length or bad padding, so all of these end in the empty check below.
                    string json = DecryptData(enData, "AES", cDataKey);

                    if (string.IsNullOrEmpty(json))
                    {
                        System.IO.File.AppendAllText(cFolderPath + @"\endata.txt", "Error: Something is wrong with the data! Encrypted Data is invalid, En Data : " + enData + System.Environment.NewLine);
                        return Request.CreateResponse(HttpStatusCode.NotFound, "Something is wrong with the data! Encrypted Data is invalid");
                    }

                    // The decrypted text is parsed as XML. LoadXml throws on malformed text, and
                    // nothing in this action catches it.
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(json);
                    XmlNode nodes = xmlDoc.DocumentElement;

                    // RegId must be a direct child of the root. SelectSingleNode returns null when
                    // it is absent, and reading InnerText on that null throws.
                    RegId = nodes.SelectSingleNode("RegId").InnerText;
                    if (string.IsNullOrEmpty(RegId)) return Request.CreateResponse(HttpStatusCode.NotFound, "TokenId or RegId data not found!");
                    XmlNode TokenList = nodes.SelectSingleNode("TokenList");
                    // Tokens are taken by position, not by name: child 1 is the data token, child
                    // 2 the documents token and child 3 the status token, and the break ignores
                    // any further children. Example: with only two children, StatusTokenId stays
                    // empty and the check below returns 404.
                    if (TokenList != null && TokenList.HasChildNodes)
                    {
                        int cntr = 1;
                        foreach (XmlNode childrecord in TokenList.ChildNodes)
                        {
                            // Each token child must contain a TokenId element, or InnerText on the
                            // null result throws.
                            if (cntr == 1) DataTokenId = childrecord.SelectSingleNode("TokenId").InnerText;
                            if (cntr == 2) DocTokenId = childrecord.SelectSingleNode("TokenId").InnerText;
                            if (cntr == 3)
                            {
                                StatusTokenId = childrecord.SelectSingleNode("TokenId").InnerText;
                                break;
                            }
                            cntr++;
                        }
                    }
                }

                // All four values are required here, while Post itself needs only RegId. Because
                // the tokens are set, DownloadXMLData later takes its GET branch.
                if (string.IsNullOrEmpty(DataTokenId) || string.IsNullOrEmpty(RegId) || string.IsNullOrEmpty(DocTokenId) || string.IsNullOrEmpty(StatusTokenId))
                {
                    return Request.CreateResponse(HttpStatusCode.NotFound, "TokenId or RegId data not found!");
                }
                else
                {
                    // Appends one line per accepted request, holding the ids and the raw encrypted
                    // payload.
                    System.IO.File.AppendAllText(cFolderPath + @"\endata.txt", "RegId : " + RegId + ", DataTokenId : " + DataTokenId + ", DocTokenId : " + DocTokenId + ", StatusTokenId : " + StatusTokenId + ", En Data : " + enData + System.Environment.NewLine);

                    PostData oPostdata = new PostData();
                    oPostdata.RegId = RegId;
                    oPostdata.DataTokenId = DataTokenId;
                    oPostdata.DocTokenId = DocTokenId;
                    oPostdata.StatusTokenId = StatusTokenId;

                    // Calls the POST action directly on this instance, so the whole import runs
                    // synchronously inside this GET and uses the same fields.
                    HttpResponseMessage response = Post(oPostdata);
                    // Logs the response object's ToString, which describes the status code, reason
                    // phrase and headers rather than the body text.
                    System.IO.File.AppendAllText(cFolderPath + @"\APIStatusLog.txt", "RegId : " + RegId + ", Stutus : " + response + System.Environment.NewLine);
                    return response;
                }
            }
        }

        /// <summary>
        /// Selects which payload DownloadXMLData and DownloadXMLData1 fetch, and which token from
        /// PostData goes with it.
        /// </summary>
        enum xmlType { Data, Document }

        /// <summary>
        /// Loads a fixed local file for the chosen payload and returns its XML text with OK. It
        /// keeps the same out contract as DownloadXMLData, and a missing or malformed file throws
        /// to the caller.
        /// </summary>
        private HttpStatusCode DownloadXMLData1(PostData oData, xmlType eXmlType, out string response)
        {
            string cFile = @"D:\BOdata.xml";

            // The Document value swaps in the documents file; any other value keeps the data file.
            if (eXmlType == xmlType.Document) cFile = @"D:\BODocuments_new.xml";

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(cFile);
            response = xmlDoc.OuterXml;
            return HttpStatusCode.OK;
        }

        /// <summary>
        /// Fetches the data or documents XML for a registration. Without a token, it POSTs RegId as
        /// JSON, reads an EKycResponse and, on success, downloads the named file from the download
        /// base URL. With a token, it GETs the endpoint with RegId and TokenId in the query and
        /// takes the body as the XML. A non-success HTTP status is returned as is, with its name in
        /// response. An API error on the POST path becomes BadRequest carrying the service's
        /// message.
        /// </summary>
        private HttpStatusCode DownloadXMLData(PostData oData, xmlType eXmlType, out string response)
        {
            // Three endpoint URLs looked up by key: one per payload type, plus the base URL for
            // file downloads.
            string getDataUrl = garvaNor.ssFunctions.GetKeyData("CAZAAYAN_EKYC_DATA_URL", "", 0);
            string getDocUrl = garvaNor.ssFunctions.GetKeyData("CAZAAYAN_EKYC_DOC_URL", "", 0);
            string downloadFileUrl = garvaNor.ssFunctions.GetKeyData("CAZAAYAN_EKYC_DOWNLOAD_URL", "", 0);

            // Each xmlType value picks its own token from PostData. For a PostData without tokens,
            // such as a plain POST body, this stays empty and decides the branch below.
            string cTokendId = "";
            if (eXmlType == xmlType.Data)
            {
                cTokendId = oData.DataTokenId;
            }
            if (eXmlType == xmlType.Document)
            {
                cTokendId = oData.DocTokenId;
            }

            HttpResponseMessage result2 = null;
            EKycRequestParam request = new EKycRequestParam()
            {
                RegId = oData.RegId,
                TokenId = cTokendId
            };

            // The documents type swaps in the documents endpoint; both request branches below use
            // this URL.
            string getDataurl = getDataUrl;
            if (eXmlType == xmlType.Document) getDataurl = getDocUrl;

            // Empty token: POST the EKycRequestParam as JSON with an empty TokenId and RegId
            // filled in.
            if (String.IsNullOrEmpty(cTokendId))
            {
                Task<HttpResponseMessage> t;
                // Wait stays inside the using block because disposing the HttpClient while a
                // request is pending cancels it. Result is read after disposal only because the
                // task has already finished.
                using (var client = new HttpClient())
                {
                    t = client.PostAsJsonAsync(getDataurl, request);
                    t.Wait();
                }
                result2 = t.Result;
            }
            else
            {
                Task<HttpResponseMessage> t;
                using (var client = new HttpClient())
                {
                    // Token path: a plain GET with RegId and TokenId as query parameters and no
                    // request body.
                    t = client.GetAsync(getDataurl + "?RegId=" + oData.RegId + "&TokenId=" + cTokendId);
                    t.Wait();
                }
                result2 = t.Result;
            }

            // Only a 2xx status continues; anything else goes to the final else with that status.
            if (result2.IsSuccessStatusCode)
            {
                if (string.IsNullOrEmpty(cTokendId))
                {
                    // ReadAsAsync deserializes the JSON body into EKycResponse through the Web API
                    // formatters, and Wait blocks the request thread until it finishes.
                    Task<EKycResponse> res = result2.Content.ReadAsAsync<EKycResponse>();
                    res.Wait();
                    EKycResponse result = res.Result;

                    // Either the success code or an empty message counts as success, so a reply
                    // with a non-zero ErrorCode but no ErrorMessage still goes on to download
                    // FileName.
                    if (result.ErrorCode == "00000" || string.IsNullOrEmpty(result.ErrorMessage))
                    {
                        using (WebClient wc = new WebClient())
                        {
                            // FileName is appended to the configured base URL as given. The body
                            // is read as text, with StreamReader's default UTF-8 decoding and
                            // byte-order-mark detection.
                            string UrlToReadFrom = downloadFileUrl + result.FileName;
                            using (Stream stream = wc.OpenRead(UrlToReadFrom))
                            using (StreamReader sr = new StreamReader(stream))
                            {
                                response = sr.ReadToEnd();
                            }
                        }
                        return HttpStatusCode.OK;
                    }
                    else
                    {
                        // The service's message becomes response, and BadRequest makes Post stop
                        // and return that message.
                        response = result.ErrorMessage;
                        return HttpStatusCode.BadRequest;
                    }
                }
                else
                {
                    // Token path: the response body itself is the XML, and .Result blocks until it
                    // has been read.
                    response = result2.Content.ReadAsStringAsync().Result;
                    return HttpStatusCode.OK;
                }
            }
            else
            {
                // The status name, for example "NotFound", becomes the text that Post returns with
                // that same status.
                response = result2.StatusCode.ToString();
                return result2.StatusCode;
            }
        }

        /// <summary>
        /// Builds and runs the back-office registration for one client ROW inside a single SQL
        /// transaction. First it chooses the targets. isTrading is set if any CoList row is outside
        /// the two depository systems, and isNSDL and isCDSL are set if rows exist for them.
        /// isTrading or isCDSL is then cleared when a record with this add-user already exists, and
        /// AC_TYPE narrows the targets further. Next it walks the XML sections and adds parameters
        /// only to the procedure commands whose flags are still set. It runs trading first and CDSL
        /// second, and commits only when every procedure it ran reports success. It returns false
        /// with cOutErrorMsg set on a procedure failure, on any exception, or when only isNSDL is
        /// left.
        /// </summary>
        private bool InsertData(XmlNode parent, string cADD_USER)
        {
            // The fields are reset at the start so a reused instance carries no previous client's
            // targets or PAN into this run.
            isTrading = false;
            isNSDL = false;
            isCDSL = false;
            cPan = "";

            //Get CoList Data
            SqlDataAdapter da = new SqlDataAdapter("SELECT * FROM " + garvaNor.ssFunctions.GetDbTableName("CoList") + " WHERE [system] NOT IN ('NSDL','CDSL')", ssConnApp.oApp.oDbEngine.oConnection);
            DataTable dtCo = new DataTable();
            da.Fill(dtCo);
            // Any CoList row whose system is neither depository turns on the trading target.
            if (dtCo.Rows.Count > 0) isTrading = true;

            DataTable dtNsdl = new DataTable();
            da = new SqlDataAdapter("SELECT * FROM " + garvaNor.ssFunctions.GetDbTableName("CoList") + " WHERE [system] = 'NSDL'", ssConnApp.oApp.oDbEngine.oConnection);
            da.Fill(dtNsdl);
            if (dtNsdl.Rows.Count > 0) isNSDL = true;

            DataTable dtCdsl = new DataTable();
            da = new SqlDataAdapter("SELECT * FROM " + garvaNor.ssFunctions.GetDbTableName("CoList") + " WHERE [system] = 'CDSL'", ssConnApp.oApp.oDbEngine.oConnection);
            da.Fill(dtCdsl);
            if (dtCdsl.Rows.Count > 0) isCDSL = true;

            // An existing DLMAST row with this add-user turns the trading registration off, so a
            // repeated import for the same RegId does not run the trading procedure again.
            if (isTrading)
            {
                DataTable dt1 = new DataTable();
                using (SqlCommand cmd1 = new SqlCommand("SELECT * FROM " + garvaNor.ssFunctions.GetDbTableName("DLMAST") + " WHERE ADD_USER = @cADDUSER", ssConnApp.oApp.oDbEngine.oConnection))
                {
                    cmd1.Parameters.AddWithValue("@cADDUSER", cADD_USER);
                    SqlDataAdapter da1 = new SqlDataAdapter(cmd1);
                    da1.Fill(dt1);
                }
                if (dt1.Rows.Count > 0)
                {
                    isTrading = false;
                }
            }

            // The same check for the CDSL side, against BoMast and its ADDUSER column.
            if (isCDSL)
            {
                DataTable dt1 = new DataTable();
                using (SqlCommand cmd1 = new SqlCommand("SELECT * FROM " + garvaNor.ssFunctions.GetDbTableName("BoMast") + " WHERE ADDUSER = @cADDUSER", ssConnApp.oApp.oDbEngine.oConnection))
                {
                    cmd1.Parameters.AddWithValue("@cADDUSER", cADD_USER);
                    SqlDataAdapter da1 = new SqlDataAdapter(cmd1);
                    da1.Fill(dt1);
                }

                if (dt1.Rows.Count > 0)
                {
                    isCDSL = false;
                }
            }
            string cCompanyId = "";
            // The company id comes from the first CDSL CoList row. It is read only while isCDSL is
            // still set, so dtCdsl has at least one row at this point.
            if (isCDSL)
            {
                cCompanyId = dtCdsl.Rows[0]["CO"].ToString();
            }
            // The using block disposes the transaction. Any path that leaves without calling
            // Commit, such as the empty-PAN return, ends with the transaction rolled back.
            using (SqlTransaction SqlTran = ssConnApp.oApp.oDbEngine.oConnection.BeginTransaction())
            {
                try
                {
                    // Commands on a connection with a pending local transaction must carry that
                    // transaction, or SqlClient throws. That applies to this adapter and to all
                    // three procedure commands below.
                    SqlDataAdapter da1 = new SqlDataAdapter("SELECT StateCd, GstStateCd, Descr FROM " + garvaNor.ssFunctions.GetDbTableName("States"), ssConnApp.oApp.oDbEngine.oConnection);
                    da1.SelectCommand.Transaction = SqlTran;
                    DataTable dt = new DataTable();
                    da1.Fill(dt);

                    // Procedure names are qualified with the application database name and the api
                    // schema.
                    SqlCommand sqlCmdTrd = new SqlCommand(ssConnApp.oApp.cDbName + ".api.sp_NewClientRegistration", ssConnApp.oApp.oDbEngine.oConnection);
                    sqlCmdTrd.CommandType = CommandType.StoredProcedure;
                    sqlCmdTrd.Transaction = SqlTran;

                    SqlCommand sqlCmdNsdl = new SqlCommand(ssConnApp.oApp.cDbName + ".api.sp_NewNSDLClientRegistration", ssConnApp.oApp.oDbEngine.oConnection);
                    sqlCmdNsdl.CommandType = CommandType.StoredProcedure;
                    sqlCmdNsdl.Transaction = SqlTran;

                    SqlCommand sqlCmdCdsl = new SqlCommand(ssConnApp.oApp.cDbName + ".api.sp_NewCDSLClientRegistration", ssConnApp.oApp.oDbEngine.oConnection);
                    sqlCmdCdsl.CommandType = CommandType.StoredProcedure;
                    sqlCmdCdsl.Transaction = SqlTran;

                    string cEmail = "";
                    string cTemp = "";
                    string cHolder = "";

                    //Primary Info
                    XmlNode child = parent.SelectSingleNode("PRIMARYINFO");
                    // Every section below is optional: a missing or empty element skips its
                    // parameters, and the procedures then receive only what was added.
                    if (child != null && child.HasChildNodes)
                    {
                        cHolder = child.SelectSingleNode("HOLDER").InnerText;
                        // AC_TYPE narrows the targets found in the database; it can only clear
                        // flags, never set them. 1 keeps trading only, 2 CDSL only, 3 trading and
                        // CDSL, 4 NSDL only, 5 trading and NSDL, 6 NSDL and CDSL, and 7 or any
                        // other value leaves all three as they were. Example: AC_TYPE 3 with all
                        // three systems present leaves isTrading and isCDSL set.
                        switch (child.SelectSingleNode("AC_TYPE").InnerText)
                        {
                            case "1":
                                isNSDL = false;
                                isCDSL = false;
                                break;
                            case "2":
                                isTrading = false;
                                isNSDL = false;
                                break;
                            case "3":
                                isNSDL = false;
                                break;
                            case "4":
                                isTrading = false;
                                isCDSL = false;
                                break;
                            case "5":
                                isCDSL = false;
                                break;
                            case "6":
                                isTrading = false;
                                break;
                            case "7":
                                break;
                        }
                        // Each SelectSingleNode here needs its element to be present. A missing
                        // element returns null and InnerText throws, which the catch at the end
                        // turns into a rollback and a false result.
                        cTemp = child.SelectSingleNode("ENTITY").InnerText;
                        cTemp = child.SelectSingleNode("PROFILE_CODE").InnerText;
                        cTemp = child.SelectSingleNode("EXISTS_IN_OTHER_FIRM").InnerText;
                        cTemp = child.SelectSingleNode("FIRM_LIST").InnerText;

                        // The branch code goes to whichever procedures remain, since the two
                        // procedures name the parameter differently.
                        String cBranch = child.SelectSingleNode("BRANCH").InnerText;
                        if (isTrading)
                        {
                            sqlCmdTrd.Parameters.AddWithValue("@cBranchID", cBranch);
                        }
                        if (isCDSL)
                        {
                            sqlCmdCdsl.Parameters.AddWithValue("@BranchID", cBranch);
                        }
                    }
                    //KYC
                    child = parent.SelectSingleNode("KYC");
                    if (child != null && child.HasChildNodes)
                    {
                        // An empty PAN aborts the whole import. The return leaves the using block,
                        // so the transaction rolls back before any procedure has run.
                        cPan = child.SelectSingleNode("PAN").InnerText;
                        if (String.IsNullOrEmpty(cPan))
                        {
                            return false;
                        }

                        if (isTrading)
                        {
                            // The trading procedure gets an empty UCC here. InsertDocuments later
                            // reads the client's code back from DLMAST.
                            sqlCmdTrd.Parameters.AddWithValue("@cUcc", "");
                            sqlCmdTrd.Parameters.AddWithValue("@cPan_No", cPan);
                        }
                        if (isCDSL)
                        {
                            sqlCmdCdsl.Parameters.AddWithValue("@FhPan", cPan);
                            sqlCmdCdsl.Parameters.AddWithValue("@CompanyId", cCompanyId.Trim());
                        }

                        String cClientName = child.SelectSingleNode("CLIENT_NAME").InnerText;
                        if (isTrading)
                        {
                            sqlCmdTrd.Parameters.AddWithValue("@cClientName", cClientName);
                        }
                        if (isCDSL)
                        {
                            // The CDSL procedure takes the name in parts, and the full CLIENT_NAME
                            // still serves as a fallback for the last name.
                            string cClientFirstName = child.SelectSingleNode("CLIENT_FIRST_NAME").InnerText;
                            sqlCmdCdsl.Parameters.AddWithValue("@FhFirstName", cClientFirstName);
                            sqlCmdCdsl.Parameters.AddWithValue("@FhMiddleName", child.SelectSingleNode("CLIENT_MIDDLE_NAME").InnerText);
                            string cClientLastName = child.SelectSingleNode("CLIENT_LAST_NAME").InnerText.Trim();
                            // A blank last name is derived by removing the first name plus one
                            // space from the full name. Example: CLIENT_NAME "AAA BBB CCC" with
                            // first name "AAA" gives "BBB CCC". For a one-word name "AAA", the
                            // pattern "AAA " is not found, so the last name becomes "AAA". A
                            // result that is still blank is sent as a single dot.
                            if (String.IsNullOrEmpty(cClientLastName))
                            {
                                cClientLastName = cClientName.Replace(cClientFirstName.Trim() + " ", "");
                            }
                            if (String.IsNullOrEmpty(cClientLastName.Trim()))
                            {
                                cClientLastName = ".";
                            }
                            sqlCmdCdsl.Parameters.AddWithValue("@FhLastName", cClientLastName.Trim());
                        }

                        // Correspondence address lines, city and PIN go to both procedures under
                        // each procedure's own parameter names.
                        if (isTrading) sqlCmdTrd.Parameters.AddWithValue("@cAdd1", child.SelectSingleNode("CORR_ADDRESS_LINE1").InnerText);
                        if (isCDSL) sqlCmdCdsl.Parameters.AddWithValue("@FhAddr1", child.SelectSingleNode("CORR_ADDRESS_LINE1").InnerText);
                        if (isTrading) sqlCmdTrd.Parameters.AddWithValue("@cAdd2", child.SelectSingleNode("CORR_ADDRESS_LINE2").InnerText);
                        if (isCDSL) sqlCmdCdsl.Parameters.AddWithValue("@FhAddr2", child.SelectSingleNode("CORR_ADDRESS_LINE2").InnerText);
                        if (isTrading) sqlCmdTrd.Parameters.AddWithValue("@cAdd3", child.SelectSingleNode("CORR_ADDRESS_LINE3").InnerText);
                        if (isCDSL) sqlCmdCdsl.Parameters.AddWithValue("@FhAddr3", child.SelectSingleNode("CORR_ADDRESS_LINE3").InnerText);
                        if (isTrading) sqlCmdTrd.Parameters.AddWithValue("@cCity", child.SelectSingleNode("CORR_ADDRESS_CITY").InnerText);
                        if (isCDSL) sqlCmdCdsl.Parameters.AddWithValue("@FhCity", child.SelectSingleNode("CORR_ADDRESS_CITY").InnerText);
                        if (isTrading) sqlCmdTrd.Parameters.AddWithValue("@cPin", child.SelectSingleNode("CORR_PIN").InnerText);
                        if (isCDSL) sqlCmdCdsl.Parameters.AddWithValue("@FhPin", child.SelectSingleNode("CORR_PIN").InnerText);

                        // Known upper-case spellings are rewritten to the wording used in the
                        // States table; any other name is used as it comes.
                        string cTempState = child.SelectSingleNode("CORR_STATE").InnerText;
                        if (cTempState == "JAMMU AND KASHMIR")
                        {
                            cTempState = "Jammu & Kashmir";
                        }
                        if (cTempState == "ANDAMAN AND NICOBAR")
                        {
                            cTempState = "Andaman & Nicobar";
                        }
                        if (cTempState == "ANDAMAN NICOBAR")
                        {
                            cTempState = "Andaman & Nicobar";
                        }
                        if (cTempState == "DAMAN AND DIU")
                        {
                            cTempState = "Daman & Diu";
                        }
                        if (cTempState == "DADAR AND NAGAR HAVELI")
                        {
                            cTempState = "Dadar & Nagar Haveli";
                        }
                        if (cTempState == "TELANGANA")
                        {
                            cTempState = "Telengana";
                        }
                        // Matches by substring on Descr. DataTable filters compare
                        // case-insensitively by default, and single quotes are doubled to keep the
                        // filter expression valid. The first matching row wins: trading takes
                        // StateCd and CDSL takes GstStateCd. With no match, neither state code
                        // parameter is added.
                        DataRow[] dr1 = dt.Select("Descr LIKE '%" + cTempState.Replace("'", "''") + "%'");
                        if (dr1.Length != 0)
                        {
                            if (isTrading) sqlCmdTrd.Parameters.AddWithValue("@cStateCd", dr1[0]["StateCd"].ToString().Trim());
                            if (isCDSL) sqlCmdCdsl.Parameters.AddWithValue("@FhStateCode", dr1[0]["GstStateCd"].ToString().Trim());
                        }

                        cTemp = child.SelectSingleNode("CORR_STATE_OTHER").InnerText;
                        // The nation code is "01" when the trimmed country equals INDIA ignoring
                        // case, and "99" for anything else, including an empty country.
                        string cCountry = child.SelectSingleNode("CORR_COUNTRY").InnerText.Trim();
                        String cNation = "01";
                        if (cCountry.Trim().ToUpper() != "INDIA") cNation = "99";
                        if (isTrading) sqlCmdTrd.Parameters.AddWithValue("@cCountry", cCountry);
                        if (isCDSL)
                        {
                            sqlCmdCdsl.Parameters.AddWithValue("@FhCountry", cCountry);
                            sqlCmdCdsl.Parameters.AddWithValue("@FhNationCode", cNation);
                        }

                        // getDocumentCode translates the correspondence proof code twice: once to
                        // a display label and once to its other code set. Example: "03" becomes
                        // "Bank Pass Book" and "04"; an unlisted code gives an empty string for
                        // both.
                        String cTemp1 = child.SelectSingleNode("CORR_ADDRESS_PROOF").InnerText;
                        if (isTrading)
                        {
                            sqlCmdTrd.Parameters.AddWithValue("@cAddPrf", getDocumentCode(garvaNor.ssFunctions.kraMasterType.ADDPROOF, false, cTemp1));
                            sqlCmdTrd.Parameters.AddWithValue("@cKraCorrAddPrf", getDocumentCode(garvaNor.ssFunctions.kraMasterType.ADDPROOF, true, cTemp1));
                        }

                        cTemp = child.SelectSingleNode("CORR_ADDRESS_REF_ID").InnerText;
                        if (isTrading) sqlCmdTrd.Parameters.AddWithValue("@cPhone", child.SelectSingleNode("CORR_TELEPHONE").InnerText);
                        cTemp = child.SelectSingleNode("CORR_RESIDENCE_NO").InnerText;
                        // The mobile number prefers CORR_MOBILE_NO and falls back to MOBILE_NO. If
                        // neither element exists, it stays empty instead of throwing.
                        string cMob = "";
                        if (child.SelectSingleNode("CORR_MOBILE_NO") != null)
                        {
                            cMob = child.SelectSingleNode("CORR_MOBILE_NO").InnerText;
                        }
                        else
                        {
                            if (child.SelectSingleNode("MOBILE_NO") != null) cMob = child.SelectSingleNode("MOBILE_NO").InnerText;
                        }
                        if (isTrading) sqlCmdTrd.Parameters.AddWithValue("@cMobile", cMob);
                        if (isCDSL)
                        {
                            // CDSL phone 1 is typed "M" and carries the same number as the Mobile
                            // parameter.
                            sqlCmdCdsl.Parameters.AddWithValue("@FhPhoneInd1", "M");
                            sqlCmdCdsl.Parameters.AddWithValue("@FhPhone1", cMob);
                            sqlCmdCdsl.Parameters.AddWithValue("@Mobile", cMob);
                        }

                        if (isTrading) sqlCmdTrd.Parameters.AddWithValue("@cFax", child.SelectSingleNode("CORR_FAX_NO").InnerText);

                        // The same email goes to both procedures; EMAIL_ID is required whenever a
                        // KYC section exists.
                        cEmail = child.SelectSingleNode("EMAIL_ID").InnerText;
                        if (isTrading) sqlCmdTrd.Parameters.AddWithValue("@cEmail", cEmail);
                        if (isCDSL) sqlCmdCdsl.Parameters.AddWithValue("@FhEmail", cEmail);

                        cTemp = child.SelectSingleNode("SAMEASCORRADDFLAG").InnerText;
                        if (isTrading)
                        {
                            // Permanent address fields go to the trading procedure with a Res
                            // prefix on each parameter name.
                            sqlCmdTrd.Parameters.AddWithValue("@cResAdd1", child.SelectSingleNode("PFR_ADDRESS_LINE1").InnerText);
                            sqlCmdTrd.Parameters.AddWithValue("@cResAdd2", child.SelectSingleNode("PFR_ADDRESS_LINE2").InnerText);
                            sqlCmdTrd.Parameters.AddWithValue("@cResAdd3", child.SelectSingleNode("PFR_ADDRESS_LINE3").InnerText);
                            sqlCmdTrd.Parameters.AddWithValue("@cResCity", child.SelectSingleNode("PFRADDRESS_CITY").InnerText);
                            sqlCmdTrd.Parameters.AddWithValue("@cResPin", child.SelectSingleNode("PFR_PIN").InnerText);

                            String cTempState1 = child.SelectSingleNode("PFR_STATE").InnerText;
                            // A blank permanent state adds no trading state code, and a name with
                            // no States match is left out the same way.
                            if (!String.IsNullOrEmpty(cTempState1))
                            {
                                dr1 = dt.Select("Descr LIKE '%" + cTempState1.Replace("'", "''") + "%'");
                                if (dr1.Length != 0)
                                {
                                    sqlCmdTrd.Parameters.AddWithValue("@cResStateCd", dr1[0]["StateCd"].ToString().Trim());
                                }
                            }

                            cTemp = child.SelectSingleNode("PFR_STATE_OTHER").InnerText;
                            sqlCmdTrd.Parameters.AddWithValue("@cResCountry", child.SelectSingleNode("PFR_COUNTRY").InnerText);
                        }
                        if (isCDSL)
                        {
                            sqlCmdCdsl.Parameters.AddWithValue("@FhPerAddr1", child.SelectSingleNode("PFR_ADDRESS_LINE1").InnerText);
                            sqlCmdCdsl.Parameters.AddWithValue("@FhPerAddr2", child.SelectSingleNode("PFR_ADDRESS_LINE2").InnerText);
                            sqlCmdCdsl.Parameters.AddWithValue("@FhPerAddr3", child.SelectSingleNode("PFR_ADDRESS_LINE3").InnerText);
                            sqlCmdCdsl.Parameters.AddWithValue("@FhPerCity", child.SelectSingleNode("PFRADDRESS_CITY").InnerText);

                            String cTempState1 = child.SelectSingleNode("PFR_STATE").InnerText;
                            // The same spelling rewrites as for the correspondence state, applied
                            // before the CDSL lookup.
                            if (cTempState1 == "JAMMU AND KASHMIR")
                            {
                                cTempState1 = "Jammu & Kashmir";
                            }
                            if (cTempState1 == "ANDAMAN AND NICOBAR")
                            {
                                cTempState1 = "Andaman & Nicobar";
                            }
                            if (cTempState1 == "ANDAMAN NICOBAR")
                            {
                                cTempState1 = "Andaman & Nicobar";
                            }
                            if (cTempState1 == "DAMAN AND DIU")
                            {
                                cTempState1 = "Daman & Diu";
                            }
                            if (cTempState1 == "DADAR AND NAGAR HAVELI")
                            {
                                cTempState1 = "Dadar & Nagar Haveli";
                            }
                            if (cTempState1 == "TELANGANA")
                            {
                                cTempState1 = "Telengana";
                            }
                            // The CDSL side also sends the state name itself, and adds the GST
                            // state code only when a States row matches.
                            if (!String.IsNullOrEmpty(cTempState1))
                            {
                                sqlCmdCdsl.Parameters.AddWithValue("@FhPerState", cTempState1);
                                dr1 = dt.Select("Descr LIKE '%" + cTempState1.Replace("'", "''") + "%'");
                                if (dr1.Length != 0)
                                {
                                    sqlCmdCdsl.Parameters.AddWithValue("@FhPerStateCode", dr1[0]["GstStateCd"].ToString().Trim());
                                }
                            }

                            sqlCmdCdsl.Parameters.AddWithValue("@FhPerCountry", child.SelectSingleNode("PFR_COUNTRY").InnerText);
                            sqlCmdCdsl.Parameters.AddWithValue("@FhPerPin", child.SelectSingleNode("PFR_PIN").InnerText);
                        }

                        cTemp = child.SelectSingleNode("PFR_ADDRESS_PROOF").InnerText;
                        cTemp = child.SelectSingleNode("PFR_ADDRESS_REF_ID").InnerText;
                        // Income band codes 1 to 6 become text labels for the trading procedure.
                        // Codes 5 and 6 share a label, and any other value passes through
                        // unchanged.
                        string cIncome = child.SelectSingleNode("ANNUAL_INCOME").InnerText;
                        switch (cIncome)
                        {
                            case "1":
                                cIncome = "Below Rs. 100000";
                                break;
                            case "2":
                                cIncome = "Rs. 100000 - 500000";
                                break;
                            case "3":
                                cIncome = "Rs. 500000 - 1000000";
                                break;
                            case "4":
                                cIncome = "Rs. 1000000 - 2500000";
                                break;
                            case "5":
                                cIncome = "Above Rs. 2500000";
                                break;
                            case "6":
                                cIncome = "Above Rs. 2500000";
                                break;
                        }

                        if (isCDSL)
                        {
                            // CDSL uses its own numeric income codes: 1 becomes 1, 2 becomes 6, 3
                            // becomes 7, 4 becomes 8, 5 becomes 10 and 6 becomes 11. Other values
                            // pass through.
                            string cIncome1 = child.SelectSingleNode("ANNUAL_INCOME").InnerText;
                            switch (cIncome1)
                            {
                                case "1":
                                    cIncome1 = "1";
                                    break;
                                case "2":
                                    cIncome1 = "6";
                                    break;
                                case "3":
                                    cIncome1 = "7";
                                    break;
                                case "4":
                                    cIncome1 = "8";
                                    break;
                                case "5":
                                    cIncome1 = "10";
                                    break;
                                case "6":
                                    cIncome1 = "11";
                                    break;
                            }
                            sqlCmdCdsl.Parameters.AddWithValue("@FhIncomeCode", cIncome1);
                        }

                        if (isTrading)
                        {
                            sqlCmdTrd.Parameters.AddWithValue("@cAnnualIncome", cIncome);
                            // Net worth is sent only together with its date. The date must be
                            // dd/MM/yyyy, or ParseExact throws and the import rolls back.
                            if (!String.IsNullOrEmpty(child.SelectSingleNode("NETWORTH_DT").InnerText))
                            {
                                DateTime dt11 = DateTime.ParseExact(child.SelectSingleNode("NETWORTH_DT").InnerText, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                                // The financial year ends in March: months 1 to 3 of year Y belong
                                // to "(Y-1)-Y", and months 4 to 12 belong to "Y-(Y+1)". Example: a
                                // date in month 2 of Y gives "(Y-1)-Y", while one in month 6 gives
                                // "Y-(Y+1)".
                                Int32 YearNum = dt11.Month <= 3 ? dt11.Year : dt11.Year + 1;
                                String nextFinYear = (YearNum - 1) + "-" + YearNum;
                                sqlCmdTrd.Parameters.AddWithValue("@cACC_DateDESCR", nextFinYear);
                                // Gross income is sent as zero whenever the net worth block is
                                // sent.
                                sqlCmdTrd.Parameters.AddWithValue("@nGROSSINCOME", 0d);
                                // NETWORTH is passed as a string, and the server converts it to
                                // the procedure parameter's SQL type.
                                sqlCmdTrd.Parameters.AddWithValue("@nNETWORTH", child.SelectSingleNode("NETWORTH").InnerText);
                                sqlCmdTrd.Parameters.AddWithValue("@dtNETWORTHDT", dt11.ToString("yyyy-MM-dd"));
                            }

                            cTemp = child.SelectSingleNode("NETWORTH").InnerText;
                            cTemp = child.SelectSingleNode("NETWORTH_DT").InnerText;
                            cTemp = child.SelectSingleNode("NETWORTH_DT").InnerText;
                            cTemp = child.SelectSingleNode("POLITICAL_CONN").InnerText;
                            cTemp = child.SelectSingleNode("ORIGINAL_DOC_RECEIVED").InnerText;
                            cTemp = child.SelectSingleNode("SELF_ATESTED_DOC_RECEIVED").InnerText;
                            // An IPV_FLAG of "y" in either case gives true; anything else,
                            // including empty, gives false.
                            Boolean isIpv = "y".Equals(child.SelectSingleNode("IPV_FLAG").InnerText, StringComparison.OrdinalIgnoreCase);
                            sqlCmdTrd.Parameters.AddWithValue("@cIpvFlag", isIpv);

                            cTemp = child.SelectSingleNode("NAME_OF_PERSON_DOING_IPV").InnerText;
                            cTemp = child.SelectSingleNode("DESIGNATION_OF_PERSON_DOING_IPV").InnerText;
                            cTemp = child.SelectSingleNode("ORGANIZATION_OF_PERSON_DOING_IPV").InnerText;
                            cTemp = child.SelectSingleNode("IPV_DATE").InnerText;
                            cTemp = child.SelectSingleNode("PAN_EXMT_ID_PROOF").InnerText;
                            cTemp = child.SelectSingleNode("DOCUMENT_ID").InnerText;

                            cTemp = child.SelectSingleNode("CLIENT_ACTIVATION_DT").InnerText;
                            cTemp = child.SelectSingleNode("CORR_ADDRESS_PROOF_DT").InnerText;
                            cTemp = child.SelectSingleNode("PFR_ADDRESS_PROOF_DT").InnerText;
                            cTemp = child.SelectSingleNode("PFR_ADDRESS_PROOF_DT").InnerText;
                            cTemp = child.SelectSingleNode("PAN_EXMT_CAT").InnerText;
                            cTemp = child.SelectSingleNode("ODIN_PRODUCT").InnerText;
                            cTemp = child.SelectSingleNode("PER_ADDRESS_TYPE").InnerText;
                            cTemp = child.SelectSingleNode("CORR_ADDRESS_TYPE").InnerText;

                            cTemp = child.SelectSingleNode("IPV_BRANCH").InnerText;
                            cTemp = child.SelectSingleNode("IPV_EMPCODE").InnerText;
                            cTemp = child.SelectSingleNode("DECLARATION_DATE").InnerText;
                            cTemp = child.SelectSingleNode("DECLARATION_PLACE").InnerText;

                            cTemp = child.SelectSingleNode("REL_PERSON_IDPROOF").InnerText;
                            cTemp = child.SelectSingleNode("STD_CODE").InnerText;
                            cTemp = child.SelectSingleNode("RISK_CATEGORY").InnerText;
                            cTemp = child.SelectSingleNode("EDUCATION_CODE").InnerText;

                            cTemp = child.SelectSingleNode("ADHAAR_FLAG").InnerText;
                            cTemp = child.SelectSingleNode("KYC_APP_TYPE").InnerText;
                            cTemp = child.SelectSingleNode("EKYC_MODE").InnerText;
                            cTemp = child.SelectSingleNode("EMAIL_RELATION").InnerText;
                            cTemp = child.SelectSingleNode("MOBILE_RELATION").InnerText;
                        }
                    }

                    //Trading
                    child = parent.SelectSingleNode("TRADING");
                    if (child != null && child.HasChildNodes)
                    {
                        // The TRADING check above only confirms that the section exists; each
                        // subsection is then looked up again from parent by its full path.
                        child = parent.SelectSingleNode("TRADING/MAIN");
                        if (child != null && child.HasChildNodes)
                        {
                            cTemp = child.SelectSingleNode("CHQ_PRINT_NAME").InnerText;
                            cTemp = child.SelectSingleNode("CLIENT_CODE").InnerText;
                            cTemp = child.SelectSingleNode("CONTRACT_NOTE").InnerText;
                            cTemp = child.SelectSingleNode("EMAIL_ID").InnerText;
                            cTemp = child.SelectSingleNode("INTERNET_TRD_CLIENT").InnerText;
                            cTemp = child.SelectSingleNode("AUTHORISATION_TYPE").InnerText;
                            cTemp = child.SelectSingleNode("TERMINAL_ID").InnerText;
                            cTemp = child.SelectSingleNode("COMMODITY_OPTION").InnerText;
                        }

                        child = parent.SelectSingleNode("TRADING/SEGMENT");
                        if (child != null && child.HasChildNodes)
                        {
                            // Each activated segment adds a pair of exchange flags set to 1.
                            // Segments not listed add nothing, and unknown names are ignored.
                            foreach (XmlNode grandChild in child.ChildNodes)
                            {
                                String cSeg = grandChild.SelectSingleNode("SEGMENT_ACTIVATED").InnerText;

                                if (isTrading)
                                {
                                    switch (cSeg)
                                    {
                                        case "EQUITY CASH":
                                            sqlCmdTrd.Parameters.AddWithValue("@cREG_NSE", 1);
                                            sqlCmdTrd.Parameters.AddWithValue("@cREG_BSE", 1);
                                            break;
                                        case "EQUITY DERIVATIVE":
                                            sqlCmdTrd.Parameters.AddWithValue("@cREG_NFO", 1);
                                            sqlCmdTrd.Parameters.AddWithValue("@cREG_BFO", 1);
                                            break;
                                        case "CURRENCY":
                                            sqlCmdTrd.Parameters.AddWithValue("@cREG_CNFO", 1);
                                            sqlCmdTrd.Parameters.AddWithValue("@cREG_CBFO", 1);
                                            break;
                                        case "COMMODITY":
                                            sqlCmdTrd.Parameters.AddWithValue("@cREG_MCX", 1);
                                            sqlCmdTrd.Parameters.AddWithValue("@cREG_NCDEX", 1);
                                            break;
                                        case "MUTUAL FUND":
                                            sqlCmdTrd.Parameters.AddWithValue("@cREG_NMFS", 1);
                                            sqlCmdTrd.Parameters.AddWithValue("@cREG_BMFS", 1);
                                            break;
                                    }
                                }
                                cTemp = grandChild.SelectSingleNode("FIRM").InnerText;
                            }
                        }

                        child = parent.SelectSingleNode("TRADING/BANK_DETAILS");
                        if (child != null && child.HasChildNodes)
                        {
                            // Only the first two bank entries feed the trading procedure: entry 1
                            // sets the primary account, and entry 2 sets the secondary one through
                            // the "Sec" infix in the parameter names. Example: entry 2 adds
                            // @cSecAcNo, @cSecAcType, @cSecIfsc and @cSecMicr, but only when its
                            // account number differs from entry 1's.
                            Int32 cntr = 1;
                            String cTempAcc = "";
                            foreach (XmlNode grandChild in child.ChildNodes)
                            {
                                cTemp = grandChild.SelectSingleNode("BANK_CODE").InnerText;
                                cTemp = grandChild.SelectSingleNode("BANK_NAME").InnerText;
                                // Account type codes 1, 2 and 3 become Savings, Current and Others
                                // for trading; other values pass through.
                                string cAcType = grandChild.SelectSingleNode("BANK_AC_TYPEnt").InnerText;
                                switch (cAcType)
                                {
                                    case "1":
                                        cAcType = "Savings";
                                        break;
                                    case "2":
                                        cAcType = "Current";
                                        break;
                                    case "3":
                                        cAcType = "Others";
                                        break;
                                }

                                if (isTrading && cntr < 3)
                                {
                                    if (cntr == 1)
                                    {
                                        cTempAcc = grandChild.SelectSingleNode("BANK_AC_NO").InnerText;
                                    }
                                    string cSec = "";
                                    if (cntr == 2) cSec = "Sec";

                                    if (cntr == 1 || (cntr == 2 && cTempAcc != grandChild.SelectSingleNode("BANK_AC_NO").InnerText))
                                    {
                                        sqlCmdTrd.Parameters.AddWithValue("@c" + cSec + "AcNo", grandChild.SelectSingleNode("BANK_AC_NO").InnerText);
                                        sqlCmdTrd.Parameters.AddWithValue("@c" + cSec + "AcType", cAcType);
                                        sqlCmdTrd.Parameters.AddWithValue("@c" + cSec + "Ifsc", grandChild.SelectSingleNode("IFSC_CODE").InnerText);
                                        sqlCmdTrd.Parameters.AddWithValue("@c" + cSec + "Micr", grandChild.SelectSingleNode("BANK_MICR").InnerText);
                                    }
                                }

                                cTemp = grandChild.SelectSingleNode("BRANCH_CODE").InnerText;
                                cTemp = grandChild.SelectSingleNode("FIRM").InnerText;
                                cTemp = grandChild.SelectSingleNode("PAYMENT_MODE").InnerText;

                                // CDSL takes the first bank entry only, with its own account type
                                // codes: 1 becomes 10, 2 becomes 11 and 3 becomes 13.
                                if (isCDSL && cntr == 1)
                                {
                                    string cTempAcType = grandChild.SelectSingleNode("BANK_AC_TYPEnt").InnerText;
                                    switch (cTempAcType)
                                    {
                                        case "1":
                                            cTempAcType = "10";
                                            break;
                                        case "2":
                                            cTempAcType = "11";
                                            break;
                                        case "3":
                                            cTempAcType = "13";
                                            break;
                                    }
                                    sqlCmdCdsl.Parameters.AddWithValue("@BankAcType", cTempAcType);
                                    sqlCmdCdsl.Parameters.AddWithValue("@BankAcNo", grandChild.SelectSingleNode("BANK_AC_NO").InnerText);
                                    sqlCmdCdsl.Parameters.AddWithValue("@MicrNo", grandChild.SelectSingleNode("BANK_MICR").InnerText);
                                    sqlCmdCdsl.Parameters.AddWithValue("@IFSC", grandChild.SelectSingleNode("IFSC_CODE").InnerText);
                                }
                                cntr++;
                            }
                        }

                        child = parent.SelectSingleNode("TRADING/DP_DETAILS");
                        if (child != null && child.HasChildNodes)
                        {
                            foreach (XmlNode grandChild in child.ChildNodes)
                            {
                            }
                        }

                        child = parent.SelectSingleNode("TRADING/BROK_DETAILS");
                        if (child != null && child.HasChildNodes)
                        {
                            foreach (XmlNode grandChild in child.ChildNodes)
                            {
                                cTemp = grandChild.SelectSingleNode("BROK_TYPE").InnerText;
                                cTemp = grandChild.SelectSingleNode("EXCHCODE").InnerText;
                                cTemp = grandChild.SelectSingleNode("GROUPCODE").InnerText;
                                cTemp = grandChild.SelectSingleNode("BROKCODE").InnerText;
                                cTemp = grandChild.SelectSingleNode("VALIDUPTO").InnerText;
                                cTemp = grandChild.SelectSingleNode("PROUCTCODE").InnerText;
                                cTemp = grandChild.SelectSingleNode("FIRM").InnerText;
                            }
                        }
                    }

                    //DP Details
                    child = parent.SelectSingleNode("DPDETAILS");
                    if (child != null && child.HasChildNodes)
                    {
                        cTemp = child.SelectSingleNode("POA_FLAG").InnerText;
                        cTemp = child.SelectSingleNode("POA_ID").InnerText;
                        cTemp = child.SelectSingleNode("SMS_FLAG_I_HOLDER").InnerText;
                        cTemp = child.SelectSingleNode("SMS_FLAG_II_HOLDER").InnerText;
                        cTemp = child.SelectSingleNode("SMS_FLAG_III_HOLDER").InnerText;
                        cTemp = child.SelectSingleNode("DP_SCHEME").InnerText;
                        cTemp = child.SelectSingleNode("BSDA").InnerText;
                        cTemp = child.SelectSingleNode("STATEMENT_FREQUENCY").InnerText;
                    }

                    //Nominee
                    child = parent.SelectSingleNode("NOMINEE_GUARDIAN");
                    if (child != null && child.HasChildNodes)
                    {
                        // The counter advances only for nominees that have a name, so blank
                        // entries use no slot. The first named nominee goes to trading, and the
                        // first three go to CDSL as @Nom1 to @Nom3.
                        Int32 cntr = 1;
                        foreach (XmlNode grandChild in child.ChildNodes)
                        {
                            if (!String.IsNullOrEmpty(grandChild.SelectSingleNode("NOM_GUAR_NAME").InnerText))
                            {
                                cTemp = grandChild.SelectSingleNode("NOM_GUAR_INDICATOR").InnerText;
                                cTemp = grandChild.SelectSingleNode("NOM_GUAR_DOB").InnerText;

                                if (isTrading && cntr == 1)
                                {
                                    sqlCmdTrd.Parameters.AddWithValue("@cNomineeNm", grandChild.SelectSingleNode("NOM_GUAR_NAME").InnerText);
                                    sqlCmdTrd.Parameters.AddWithValue("@cNomineeRel", grandChild.SelectSingleNode("NOM_GUAR_RELATIONSHIP").InnerText);
                                }

                                if (isCDSL && cntr < 4)
                                {
                                    string cNomName = grandChild.SelectSingleNode("NOM_GUAR_NAME").InnerText;

                                    string s = cNomName;
                                    String NomFirstName = "";
                                    String NomMiddleName = "";
                                    String NomLastName = "";
                                    // The name is split on single spaces. One word fills both
                                    // first and last name; two words give first and last; three
                                    // give first, middle and last. Four or more give first,
                                    // middle, and words three and four as the last name. Example:
                                    // "A B C D E" gives first "A", middle "B" and last "C D", and
                                    // "E" is not sent. A doubled space yields an empty word that
                                    // counts toward the length.
                                    string[] array2 = s.Split(' ');
                                    if (array2.Length == 1)
                                    {
                                        NomFirstName = s;
                                        NomLastName = s; ;
                                    }
                                    if (array2.Length == 2)
                                    {
                                        NomFirstName = array2[0];
                                        NomLastName = array2[1]; ;
                                    }
                                    if (array2.Length == 3)
                                    {
                                        NomFirstName = array2[0];
                                        NomMiddleName = array2[1];
                                        NomLastName = array2[2];
                                    }
                                    if (array2.Length > 3)
                                    {
                                        NomFirstName = array2[0];
                                        NomMiddleName = array2[1];
                                        NomLastName = array2[2] + " " + array2[3];
                                    }

                                    // Parameter names embed the slot number, so the third named
                                    // nominee fills @Nom3FirstName and the rest of that group.
                                    sqlCmdCdsl.Parameters.AddWithValue("@Nom" + cntr.ToString() + "FirstName", NomFirstName);
                                    sqlCmdCdsl.Parameters.AddWithValue("@Nom" + cntr.ToString() + "MiddleName", NomMiddleName);
                                    sqlCmdCdsl.Parameters.AddWithValue("@Nom" + cntr.ToString() + "LastName", NomLastName);
                                    sqlCmdCdsl.Parameters.AddWithValue("@Nom" + cntr.ToString() + "Father", grandChild.SelectSingleNode("NOMINEE_GUARDIAN_NAME").InnerText);
                                    sqlCmdCdsl.Parameters.AddWithValue("@Nom" + cntr.ToString() + "Addr1", grandChild.SelectSingleNode("NOM_GUAR_ADDR1").InnerText);
                                    sqlCmdCdsl.Parameters.AddWithValue("@Nom" + cntr.ToString() + "Addr2", grandChild.SelectSingleNode("NOM_GUAR_ADDR2").InnerText);
                                    sqlCmdCdsl.Parameters.AddWithValue("@Nom" + cntr.ToString() + "Addr3", grandChild.SelectSingleNode("NOM_GUAR_ADDR3").InnerText);
                                    sqlCmdCdsl.Parameters.AddWithValue("@Nom" + cntr.ToString() + "City", grandChild.SelectSingleNode("NOM_GUAR_CITY").InnerText);
                                    sqlCmdCdsl.Parameters.AddWithValue("@Nom" + cntr.ToString() + "State", grandChild.SelectSingleNode("NOM_GUAR_STATE").InnerText);
                                    sqlCmdCdsl.Parameters.AddWithValue("@Nom" + cntr.ToString() + "Country", grandChild.SelectSingleNode("NOM_GUAR_COUNTRY").InnerText);
                                    sqlCmdCdsl.Parameters.AddWithValue("@Nom" + cntr.ToString() + "Pin", grandChild.SelectSingleNode("NOM_GUAR_PIN").InnerText);
                                    // Email and mobile fall back to the guardian fields when the
                                    // nominee's own value is blank after trimming.
                                    string cNomEmail = grandChild.SelectSingleNode("NOM_GUAR_EMAIL_ID").InnerText;
                                    if (String.IsNullOrEmpty(cNomEmail.Trim()))
                                    {
                                        cNomEmail = grandChild.SelectSingleNode("NOMINEE_GUARDIAN_EMAIL_ID").InnerText;
                                    }
                                    string cNomMob = grandChild.SelectSingleNode("NOM_GUAR_MOBILE_NO").InnerText;
                                    if (String.IsNullOrEmpty(cNomMob.Trim()))
                                    {
                                        cNomMob = grandChild.SelectSingleNode("NOMINEE_GUARDIAN_MOBILE_NO").InnerText;
                                    }
                                    sqlCmdCdsl.Parameters.AddWithValue("@Nom" + cntr.ToString() + "Email", cNomEmail);
                                    sqlCmdCdsl.Parameters.AddWithValue("@Nom" + cntr.ToString() + "MinorYesNo", grandChild.SelectSingleNode("NOMINEE_MINOR_FLAG").InnerText);
                                    sqlCmdCdsl.Parameters.AddWithValue("@Nom" + cntr.ToString() + "Phone1", cNomMob);
                                    sqlCmdCdsl.Parameters.AddWithValue("@Nom" + cntr.ToString() + "PhoneInd1", "M");
                                }

                                cTemp = grandChild.SelectSingleNode("NOM_GUAR_ADD_FLAG").InnerText;
                                cTemp = grandChild.SelectSingleNode("NOM_GUAR_ADDR1").InnerText;
                                cTemp = grandChild.SelectSingleNode("NOM_GUAR_ADDR2").InnerText;
                                cTemp = grandChild.SelectSingleNode("NOM_GUAR_ADDR3").InnerText;
                                cTemp = grandChild.SelectSingleNode("NOM_GUAR_CITY").InnerText;
                                cTemp = grandChild.SelectSingleNode("NOM_GUAR_STATE").InnerText;
                                cTemp = grandChild.SelectSingleNode("NOM_GUAR_COUNTRY").InnerText;
                                cTemp = grandChild.SelectSingleNode("NOM_GUAR_PIN").InnerText;
                                cTemp = grandChild.SelectSingleNode("NOM_GUAR_TELEPHONE").InnerText;
                                cTemp = grandChild.SelectSingleNode("NOM_GUAR_RES_NO").InnerText;
                                cTemp = grandChild.SelectSingleNode("NOM_GUAR_FAX_NO").InnerText;
                                cTemp = grandChild.SelectSingleNode("NOM_GUAR_MOBILE_NO").InnerText;
                                cTemp = grandChild.SelectSingleNode("NOM_GUAR_EMAIL_ID").InnerText;
                                cTemp = grandChild.SelectSingleNode("NOM_GUAR_PAN").InnerText;
                                cTemp = grandChild.SelectSingleNode("NOMINEE_MINOR_FLAG").InnerText;
                                cTemp = grandChild.SelectSingleNode("NOMINEE_GUARDIAN_NAME").InnerText;
                                cTemp = grandChild.SelectSingleNode("NOMINEE_GUARDIAN_ADD_FLAG").InnerText;
                                cTemp = grandChild.SelectSingleNode("NOMINEE_GUARDIAN_ADD1").InnerText;
                                cTemp = grandChild.SelectSingleNode("NOMINEE_GUARDIAN_ADD2").InnerText;
                                cTemp = grandChild.SelectSingleNode("NOMINEE_GUARDIAN_ADD3").InnerText;
                                cTemp = grandChild.SelectSingleNode("NOMINEE_GUARDIAN_CITY").InnerText;
                                cTemp = grandChild.SelectSingleNode("NOMINEE_GUARDIAN_STATE").InnerText;
                                cTemp = grandChild.SelectSingleNode("NOMINEE_GUARDIAN_COUNTRY").InnerText;
                                cTemp = grandChild.SelectSingleNode("NOMINEE_GUARDIAN_PIN").InnerText;
                                cTemp = grandChild.SelectSingleNode("NOMINEE_GUARDIAN_TELEPHONE").InnerText;
                                cTemp = grandChild.SelectSingleNode("NOMINEE_GUARDIAN_RES_NO").InnerText;
                                cTemp = grandChild.SelectSingleNode("NOMINEE_GUARDIAN_FAX_NO").InnerText;
                                cTemp = grandChild.SelectSingleNode("NOMINEE_GUARDIAN_MOBILE_NO").InnerText;
                                cTemp = grandChild.SelectSingleNode("NOMINEE_GUARDIAN_EMAIL_ID").InnerText;
                                cTemp = grandChild.SelectSingleNode("NOMINEE_GUARDIAN_PAN").InnerText;
                                cTemp = grandChild.SelectSingleNode("NOMINEE_GUARDIAN_DOB").InnerText;
                                cTemp = grandChild.SelectSingleNode("NOMINEE_GUARDIAN_RELATIONSHIP").InnerText;
                                cTemp = grandChild.SelectSingleNode("NOMINEE_NO").InnerText;
                                cTemp = grandChild.SelectSingleNode("NOMINEE_UID").InnerText;
                                cTemp = grandChild.SelectSingleNode("NOMINEE_SHARE").InnerText;
                                cntr++;
                            }
                        }
                    }

                    //Individual KYC
                    child = parent.SelectSingleNode("INDIVIDUAL/KYC");
                    if (child != null && child.HasChildNodes)
                    {
                        // Father or husband name and gender go to both procedures when an
                        // INDIVIDUAL/KYC section exists.
                        if (isTrading) sqlCmdTrd.Parameters.AddWithValue("@cFatherNm", child.SelectSingleNode("FATHER_OR_HUSBAND_NAME").InnerText);
                        if (isCDSL) sqlCmdCdsl.Parameters.AddWithValue("@FhFather", child.SelectSingleNode("FATHER_OR_HUSBAND_NAME").InnerText);

                        if (isTrading) sqlCmdTrd.Parameters.AddWithValue("@cGender", child.SelectSingleNode("GENDER").InnerText);
                        if (isCDSL) sqlCmdCdsl.Parameters.AddWithValue("@FhGender", child.SelectSingleNode("GENDER").InnerText);

                        if (isTrading) sqlCmdTrd.Parameters.AddWithValue("@cMaritalStatus", child.SelectSingleNode("MARITAL_STATUS").InnerText);
                        // DOB must be in dd/MM/yyyy form and is re-sent as yyyy-MM-dd to both
                        // procedures. An empty DOB adds no birth-date parameter.
                        string cDob = child.SelectSingleNode("DOB").InnerText;
                        if (!String.IsNullOrEmpty(cDob))
                        {
                            DateTime dtBirth = DateTime.ParseExact(cDob, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                            if (isTrading) sqlCmdTrd.Parameters.AddWithValue("@dBirth_Date", dtBirth.ToString("yyyy-MM-dd"));
                            if (isCDSL) sqlCmdCdsl.Parameters.AddWithValue("@FhDOB", dtBirth.ToString("yyyy-MM-dd"));
                        }

                        if (isTrading) sqlCmdTrd.Parameters.AddWithValue("@cNationality", child.SelectSingleNode("NATIONALITY").InnerText);
                        cTemp = child.SelectSingleNode("NATIONALITY_OTHER").InnerText;

                        if (isTrading)
                        {
                            string cResIndStatus = "";
                            // Residential status is read from either casing of the element name.
                            // With neither present, the procedure gets an empty string.
                            if (child.SelectSingleNode("Residential_Status") != null)
                            {
                                cResIndStatus = child.SelectSingleNode("Residential_Status").InnerText;
                            }
                            else
                            {
                                if (child.SelectSingleNode("RESIDENTIAL_STATUS") != null) cResIndStatus = child.SelectSingleNode("RESIDENTIAL_STATUS").InnerText;
                            }
                            sqlCmdTrd.Parameters.AddWithValue("@cResIndStatus", cResIndStatus);
                        }

                        cTemp = child.SelectSingleNode("ADHAR_NO").InnerText;
                        if (isCDSL)
                        {
                            sqlCmdCdsl.Parameters.AddWithValue("@FhAadhaar", child.SelectSingleNode("ADHAR_NO").InnerText);
                        }
                        if (isTrading)
                        {
                            sqlCmdTrd.Parameters.AddWithValue("@cAadhaar", child.SelectSingleNode("ADHAR_NO").InnerText);
                            sqlCmdTrd.Parameters.AddWithValue("@cPhotoIdPrf", child.SelectSingleNode("ID_PROOF").InnerText);
                        }

                        cTemp = child.SelectSingleNode("ID_PROOF_OTHER").InnerText;
                        string cOcc = child.SelectSingleNode("OCCUPATION").InnerText;
                        // Occupation arrives either as a two-digit code or as a text label, and
                        // both collapse to the trading labels. Example: "02" and "Public Sector"
                        // both become "Employed"; a value not listed is sent unchanged.
                        switch (cOcc)
                        {
                            case "01":
                                cOcc = "Employed";
                                break;
                            case "02":
                                cOcc = "Employed";
                                break;
                            case "03":
                                cOcc = "Business";
                                break;
                            case "04":
                                cOcc = "Professional";
                                break;
                            case "05":
                                cOcc = "Self Employed";
                                break;
                            case "06":
                                cOcc = "Others";
                                break;
                            case "07":
                                cOcc = "House Wife";
                                break;
                            case "08":
                                cOcc = "Student";
                                break;
                            case "09":
                                cOcc = "Business";
                                break;
                            case "99":
                                cOcc = "Others";
                                break;
                            case "Private Sector":
                                cOcc = "Employed";
                                break;
                            case "Public Sector":
                                cOcc = "Employed";
                                break;
                            case "Government Service":
                                cOcc = "Employed";
                                break;
                            case "Business":
                                cOcc = "Business";
                                break;
                            case "Professional":
                                cOcc = "Professional";
                                break;
                            case "Agriculturist":
                                cOcc = "Self Employed";
                                break;
                            case "Retired":
                                cOcc = "Others";
                                break;
                            case "Housewife":
                                cOcc = "House Wife";
                                break;
                            case "Student":
                                cOcc = "Student";
                                break;
                            case "Forex Dealer":
                                cOcc = "Business";
                                break;
                            case "Others":
                                cOcc = "Others";
                                break;
                        }
                        if (isTrading) sqlCmdTrd.Parameters.AddWithValue("@cOccupation", cOcc);
                        cTemp = child.SelectSingleNode("OCCUPATION_OTHER").InnerText;
                        cTemp = child.SelectSingleNode("NRI_PROOF_CODE").InnerText;

                        if (isTrading) sqlCmdTrd.Parameters.AddWithValue("@cMotherNm", child.SelectSingleNode("MOTHER_NAME").InnerText);
                        cTemp = child.SelectSingleNode("CKYC_ACCOUNT_TYPE").InnerText;
                        cTemp = child.SelectSingleNode("FATHER_SPOUSE_FLAG").InnerText;
                        cTemp = child.SelectSingleNode("FATHER_SPOUSE_PREFIX").InnerText;
                        cTemp = child.SelectSingleNode("MAIDEN_NAME_PREFIX").InnerText;
                        cTemp = child.SelectSingleNode("MAIDEN_NAME_NAME").InnerText;
                        // The applicant name prefix goes to CDSL as the title.
                        if (isCDSL) sqlCmdCdsl.Parameters.AddWithValue("@FhTitle", child.SelectSingleNode("APPLICANT_NAME_PREFIX").InnerText);
                        cTemp = child.SelectSingleNode("OTHER_THAN_INDIA").InnerText;
                        cTemp = child.SelectSingleNode("TIN").InnerText;
                        cTemp = child.SelectSingleNode("COUNTRY_BIRTH").InnerText;
                        cTemp = child.SelectSingleNode("CITY_OF_BIRTH").InnerText;
                    }

                    //Joint 
                    child = parent.SelectSingleNode("JOINT_HOLDERS");
                    if (child != null && child.HasChildNodes)
                    {
                    }

                    // The add-user value is RegId with a fixed prefix. It ties the new records to
                    // this registration, and the DLMAST and BoMast checks above and
                    // InsertDocuments look records up by it.
                    if (isTrading) sqlCmdTrd.Parameters.AddWithValue("@AddUser", cADD_USER);
                    if (isCDSL) sqlCmdCdsl.Parameters.AddWithValue("@ADDUSER", cADD_USER);

                    cOutErrorMsg = "";
                    // Trading runs first. A failure rolls back and returns before CDSL runs, so
                    // the two registrations commit together or not at all.
                    if (isTrading)
                    {
                        // Output parameters are added after all inputs, and the procedure's
                        // outcome is read from them once it has executed.
                        SqlParameter success = new SqlParameter("@lSuccess", SqlDbType.Bit) { Direction = ParameterDirection.Output };
                        sqlCmdTrd.Parameters.Add(success);
                        // A size of -1 maps to varchar(max), so the error text has no length
                        // limit.
                        SqlParameter outError = new SqlParameter("@cErrorMsg", SqlDbType.VarChar, -1) { Direction = ParameterDirection.Output };
                        sqlCmdTrd.Parameters.Add(outError);
                        sqlCmdTrd.ExecuteNonQuery();

                        cOutErrorMsg = outError.Value.ToString();
                        Boolean nSts = Convert.ToBoolean(success.Value);
                        if (!nSts)
                        {
                            SqlTran.Rollback();
                            return false;
                        }
                    }

                    if (isCDSL)
                    {
                        SqlParameter success = new SqlParameter("@Success", SqlDbType.Bit) { Direction = ParameterDirection.Output };
                        sqlCmdCdsl.Parameters.Add(success);
                        SqlParameter outError = new SqlParameter("@ErrorMsg", SqlDbType.VarChar, -1) { Direction = ParameterDirection.Output };
                        sqlCmdCdsl.Parameters.Add(outError);
                        sqlCmdCdsl.ExecuteNonQuery();

                        // cOutErrorMsg now holds the CDSL procedure's text, replacing the trading
                        // procedure's.
                        cOutErrorMsg = outError.Value.ToString();
                        Boolean nSts = Convert.ToBoolean(success.Value);
                        if (!nSts)
                        {
                            SqlTran.Rollback();
                            return false;
                        }
                    }

                    // The NSDL account alone is not registered here, so nothing was saved.
                    if (isNSDL && !isTrading && !isCDSL)
                    {
                        cOutErrorMsg = "NSDL client registration is not done";
                        SqlTran.Rollback();
                        return false;
                    }
                    // Commit happens only after every procedure that ran has reported success.
                    SqlTran.Commit();
                    return true;
                }
                catch (Exception ex)
                {
                    // Any exception lands here, including a missing XML element or a bad date.
                    // Rollback is wrapped because it throws when the transaction is already
                    // complete or the connection has failed.
                    cOutErrorMsg = ex.Message;
                    try { SqlTran.Rollback(); } catch (Exception) { }
                    return false;
                }
            }
        }

        /// <summary>
        /// Stores each DOCUMENTS child through the image procedure and, for a signature, also on
        /// the CDSL client row. It relies on the isTrading and isCDSL values left by InsertData and
        /// runs outside any transaction, so documents already written stay written when a later one
        /// fails. With both flags false, nothing is stored and it returns true. It returns false
        /// with cOutErrorMsg set at the first failure.
        /// </summary>
        private bool InsertDocuments(XmlNode parent, string cADD_USER)
        {
            string cUCC = "";
            if (isTrading)
            {
                DataTable dt1 = new DataTable();
                // The trading client's code is read back by add-user. With no matching row,
                // documents are stored with an empty UCC.
                using (SqlCommand cmd1 = new SqlCommand("SELECT Subcd FROM " + garvaNor.ssFunctions.GetDbTableName("DLMAST") + " WHERE [ADD_USER] = @cADDUSER", ssConnApp.oApp.oDbEngine.oConnection))
                {
                    cmd1.Parameters.AddWithValue("@cADDUSER", cADD_USER);
                    SqlDataAdapter da1 = new SqlDataAdapter(cmd1);
                    da1.Fill(dt1);
                }

                if (dt1.Rows.Count > 0)
                {
                    cUCC = dt1.Rows[0]["Subcd"].ToString();
                }
            }

            var childnodes = parent.ChildNodes;
            foreach (XmlNode item in childnodes)
            {
                String cCategory = "";
                // Each document child must contain all five elements. A missing one throws out of
                // this method, because these reads sit before the try.
                string cPAN = item.SelectSingleNode("PAN").InnerText;
                string cFileType = item.SelectSingleNode("DOCUMENT").InnerText;
                string cDoc = item.SelectSingleNode("DOCUMENTTYPE").InnerText;
                string cDocDt = item.SelectSingleNode("DOCUMENTDATE").InnerText;
                string image = item.SelectSingleNode("DOCUMENTIMAGES").InnerText;

                // The description replaces underscores with spaces, and the file name drops
                // spaces. Example: "PAN_CARD" gives the description "PAN CARD" and the file name
                // "PAN_CARD.JPG"; "ADDRESS PROOF" gives "ADDRESS PROOF" and "ADDRESSPROOF.JPG".
                String cDsc = cDoc.Replace("_", " ");
                String cImg = cDoc.Replace(" ", "") + ".JPG";

                // DOCUMENTIMAGES holds Base64. The decoded bytes are turned into a string with the
                // system's default encoding and sent as @cImg. A malformed payload throws
                // FormatException here, outside the try.
                byte[] data = Convert.FromBase64String(image);
                string decodedString = Encoding.Default.GetString(data);

                // A new command is built per document, and it is not enlisted in a transaction.
                SqlCommand sqlCmd = new SqlCommand(ssConnApp.oApp.cDbName + ".api.sp_InsertClientImage", ssConnApp.oApp.oDbEngine.oConnection);
                sqlCmd.CommandType = CommandType.StoredProcedure;

                sqlCmd.Parameters.AddWithValue("@cUcc", cUCC);
                sqlCmd.Parameters.AddWithValue("@cSegment", "CM");

                // Category rules: a SIGNATURE document is SIG even when it is a PDF, other PDFs
                // are MISC, and everything else is KYC.
                if (cDoc.Trim() == "SIGNATURE")
                {
                    sqlCmd.Parameters.AddWithValue("@cCategory", "SIG");
                }
                else if (cFileType == "PDF")
                {
                    sqlCmd.Parameters.AddWithValue("@cCategory", "MISC");
                }
                else
                {
                    sqlCmd.Parameters.AddWithValue("@cCategory", "KYC");
                }

                // PDFs keep their name without the .JPG suffix and are flagged as a file.
                if (cFileType == "PDF")
                {
                    cImg = cDoc.Replace(" ", "");
                    sqlCmd.Parameters.AddWithValue("@FileType", "File");
                }
                sqlCmd.Parameters.AddWithValue("@cDescr", cDsc);
                sqlCmd.Parameters.AddWithValue("@cNotes", "Imported from Cazaayan API");
                sqlCmd.Parameters.AddWithValue("@cImgFileName", cImg);

                sqlCmd.Parameters.AddWithValue("@cImg", decodedString);

                try
                {
                    // The procedure runs only for trading clients. For a CDSL-only client, the
                    // command is built but not executed, and only a signature is stored, on
                    // BoMast.
                    if (isTrading)
                    {
                        SqlParameter success = new SqlParameter("@lSuccess", SqlDbType.Bit) { Direction = ParameterDirection.Output };
                        sqlCmd.Parameters.Add(success);
                        SqlParameter outError = new SqlParameter("@cErrorMsg", SqlDbType.VarChar, -1) { Direction = ParameterDirection.Output };
                        sqlCmd.Parameters.Add(outError);

                        sqlCmd.ExecuteNonQuery();

                        // cOutErrorMsg is cleared after each successful call. On failure it is set
                        // from the output parameter, and the loop stops at that document.
                        Boolean nSts = Convert.ToBoolean(success.Value);
                        cOutErrorMsg = "";
                        if (!nSts)
                        {
                            cOutErrorMsg = outError.Value.ToString();
                            return false;
                        }
                    }

                    if (cDoc.Trim() == "SIGNATURE" && isCDSL)
                    {
                        // Updates every BoMast row with this add-user, so a second signature
                        // document overwrites the first.
                        SqlCommand sqlCmd12 = new SqlCommand("UPDATE " + garvaNor.ssFunctions.GetDbTableName("BoMast") + " SET Img = @Img WHERE ADDUSER = @ADDUSER", ssConnApp.oApp.oDbEngine.oConnection);
                        sqlCmd12.Parameters.AddWithValue("@Img", decodedString);
                        sqlCmd12.Parameters.AddWithValue("@ADDUSER", cADD_USER);
                        sqlCmd12.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    // The exception text becomes the failure message that Post logs and reports.
                    cOutErrorMsg = ex.Message;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reports the import result to the status endpoint, with status 1 for success and the
        /// given message. Without a status token, it posts RegistrationID, Status, Message and
        /// Panno. With a token, it also sends TokenId and a TerminalCode built from RegId, and any
        /// status other than 1 is sent as 2. Example: Post's failure call passes 0, which is sent
        /// as 0 without a token and as 2 with one. It returns OK for any success code and otherwise
        /// that code, with the code's name in response.
        /// </summary>
        private HttpStatusCode Updatebackofficestatus(PostData oData, int nStatus, string cMessage, out string response)
        {
            string Url = garvaNor.ssFunctions.GetKeyData("CAZAAYAN_EKYC_STSTUS_URL", "", 0);

            EKycRequestParam request = new EKycRequestParam()
            {
                RegistrationID = oData.RegId,
                Status = nStatus,
                Message = cMessage,
                Panno = cPan
            };

            if (!String.IsNullOrEmpty(oData.StatusTokenId))
            {

                // The normalization runs before the request below is rebuilt, so the replacement
                // request carries the adjusted status.
                if (nStatus != 1)
                {
                    nStatus = 2;
                }

                // The same prefixed RegId as the add-user value built in Post.
                string txnId = "Caz" + oData.RegId; ;
                request = new EKycRequestParam()
                {
                    RegistrationID = oData.RegId,
                    TokenId = oData.StatusTokenId,
                    TerminalCode = txnId,
                    Status = nStatus,
                    Message = cMessage,
                    Panno = cPan
                };
            }

            // As in DownloadXMLData, the wait stays inside the using block so the request
            // completes before the client is disposed.
            Task<HttpResponseMessage> t;
            using (var client = new HttpClient())
            {
                t = client.PostAsJsonAsync(Url, request);
                t.Wait();
            }
            HttpResponseMessage result2 = t.Result;
            if (result2.IsSuccessStatusCode)
            {
                response = result2.StatusCode.ToString();
                return HttpStatusCode.OK;
            }
            else
            {
                response = result2.StatusCode.ToString();
                return result2.StatusCode;
            }
        }

        /// <summary>
        /// Translates an address or identity proof code from the incoming data into one of two code
        /// sets: text labels when bIsKRA is false, and codes when it is true. The proof type is
        /// compared by its enum name, "ADDPROOF" or "IDPROOF". Any other type, an empty code or an
        /// unlisted code yields an empty string. Example: ADDPROOF "03" gives "Bank Pass Book" or
        /// "04", and IDPROOF "06" gives "Voter ID" or "05".
        /// </summary>
        private string getDocumentCode(garvaNor.ssFunctions.kraMasterType PrfType, bool bIsKRA, string cCazPrfCode)
        {
            string cRetCode = "";
            if (string.IsNullOrEmpty(cCazPrfCode)) return "";
            if (!bIsKRA)
            {
                if (PrfType.ToString() == "ADDPROOF")
                {
                    // The label table covers eight address codes. Codes such as "04" or "13"
                    // appear only in the code table, so they yield an empty label.
                    switch (cCazPrfCode)
                    {
                        case "06":
                            cRetCode = "Voter ID";
                            break;
                        case "01":
                            cRetCode = "Passport";
                            break;
                        case "02":
                            cRetCode = "Driving License";
                            break;
                        case "07":
                            cRetCode = "Ration Card";
                            break;
                        case "09":
                            cRetCode = "Telephone Bill";
                            break;
                        case "10":
                            cRetCode = "Electricity Bill";
                            break;
                        case "03":
                            cRetCode = "Bank Pass Book";
                            break;
                        case "31":
                            cRetCode = "ADHAAR";
                            break;
                    }
                }
                if (PrfType.ToString() == "IDPROOF")
                {
                    switch (cCazPrfCode)
                    {
                        case "06":
                            cRetCode = "Voter ID";
                            break;
                        case "01":
                            cRetCode = "Passport";
                            break;
                        case "02":
                            cRetCode = "Driving License";
                            break;
                        case "31":
                            cRetCode = "ADHAAR";
                            break;
                    }
                }
            }
            else
            {
                if (PrfType.ToString() == "ADDPROOF")
                {
                    // Most address codes pass through unchanged, while "03" and "04" both become
                    // "04".
                    switch (cCazPrfCode)
                    {
                        case "06":
                            cRetCode = "06";
                            break;
                        case "01":
                            cRetCode = "01";
                            break;
                        case "02":
                            cRetCode = "02";
                            break;
                        case "07":
                            cRetCode = "07";
                            break;
                        case "09":
                            cRetCode = "09";
                            break;
                        case "10":
                            cRetCode = "10";
                            break;
                        case "03":
                            cRetCode = "04";
                            break;
                        case "04":
                            cRetCode = "04";
                            break;
                        case "31":
                            cRetCode = "31";
                            break;
                        case "13":
                            cRetCode = "13";
                            break;
                        case "08":
                            cRetCode = "08";
                            break;
                        case "11":
                            cRetCode = "11";
                            break;
                        case "14":
                            cRetCode = "14";
                            break;
                        case "28":
                            cRetCode = "28";
                            break;
                        case "23":
                            cRetCode = "23";
                            break;
                        case "29":
                            cRetCode = "29";
                            break;
                    }
                }
                if (PrfType.ToString() == "IDPROOF")
                {
                    // Identity codes are renumbered: "06" becomes "05", "01" becomes "03", "02"
                    // becomes "04" and "31" becomes "02".
                    switch (cCazPrfCode)
                    {
                        case "06":
                            cRetCode = "05";
                            break;
                        case "01":
                            cRetCode = "03";
                            break;
                        case "02":
                            cRetCode = "04";
                            break;
                        case "31":
                            cRetCode = "02";
                            break;
                    }
                }
            }
            return cRetCode;
        }

        /// <summary>
        /// Turns the payload into text according to the chosen option: AES, Base64 or pass-through.
        /// A null option means AES, and a null buffer returns null. For AES, the key and the
        /// ciphertext are both Base64, and any exception returns null, so callers test only for
        /// null or empty. The Base64 branch has no such guard and throws on invalid input. An
        /// option that matches none of the three returns an empty string.
        /// </summary>
        public static string DecryptData(string aBuffer, string encryptionoption, string cDataKey = "")
        {
            string strDecryptedResult = "";

            if (encryptionoption == null)
            {
                encryptionoption = Constants.strAESEncryption;
            }
            if (aBuffer == null)
            {
                return null;
            }
            if (encryptionoption.Equals(Constants.strAESEncryption))
            {
                try
                {
                    AesManaged aes = new AesManaged();
                    // The decoded key length sets the AES key size and must be 16, 24 or 32 bytes;
                    // any other length throws, and the method returns null. ECB mode takes no IV,
                    // so only the key is set.
                    aes.Key = Convert.FromBase64String(cDataKey);
                    aes.Mode = CipherMode.ECB;
                    aes.Padding = PaddingMode.PKCS7;

                    ICryptoTransform decrypter = aes.CreateDecryptor();
                    var cipherBytes = Convert.FromBase64String(aBuffer);
                    // TransformFinalBlock decrypts the whole buffer in one call and strips the
                    // PKCS7 padding. A wrong key typically shows up here as an invalid-padding
                    // exception.
                    var decryptedBuffer = decrypter.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length);
                    var plaintext = Encoding.UTF8.GetString(decryptedBuffer);

                    strDecryptedResult = plaintext;
                }
                catch (Exception)
                {
                    return null;
                }
            }
            else if (encryptionoption.Equals(Constants.strBase64Encryption))
            {
                //Decode using base64 bytes
                var base64EncodedBytes = System.Convert.FromBase64String(aBuffer);
                // ASCII decoding turns each byte above 0x7F into '?'.
                var base64DecodedString = new ASCIIEncoding();
                strDecryptedResult = base64DecodedString.GetString(base64EncodedBytes, 0, base64EncodedBytes.Length);
            }
            else if (encryptionoption.Equals(Constants.strWithoutEncryption))
            {
                //Return as is.
                strDecryptedResult = aBuffer;
            }
            return strDecryptedResult;
        }

        [HttpPost]
        public HttpResponseMessage Post([FromBody] PostData oData)
        {
            if (oData == null || String.IsNullOrEmpty(oData.RegId))
            {
                return Request.CreateResponse(HttpStatusCode.BadRequest, "You must provide RegId as post data.");
            }
            // The add-user value marks every record of this registration, and InsertData and
            // InsertDocuments use it to find earlier rows.
            string cADD_USER = "Caz" + oData.RegId;

            string response = "";
            // A PostData sent straight to this action usually has no tokens, so the download takes
            // DownloadXMLData's JSON POST branch; calls from Get carry tokens.
            HttpStatusCode hR = DownloadXMLData(oData, xmlType.Data, out response);
            if (hR != HttpStatusCode.OK)
            {
                return Request.CreateResponse(hR, response);
            }
            // The raw data XML is saved to the log folder, overwriting the copy from the previous
            // request.
            System.IO.File.WriteAllText(cFolderPath + @"\BOdata.xml", response);

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(response);
            // FORM must exist with a CODE attribute, or the null reference throws out of the
            // action.
            XmlNode record = xmlDoc.DocumentElement.SelectSingleNode("/CLIENTDATA/FORM");
            String code = record.Attributes["CODE"].Value;
            if (code != oData.RegId)
            {
            }

            // With no ROW, or an empty one, InsertData is skipped and the target flags keep their
            // false defaults. InsertDocuments then stores nothing and returns true.
            record = xmlDoc.DocumentElement.SelectSingleNode("/CLIENTDATA/FORM/ROW");
            if (record != null && record.HasChildNodes)
            {
                if (!InsertData(record, cADD_USER))
                {
                    System.IO.File.AppendAllText(cFolderPath + @"\APIStatusLog.txt", "RegId : " + oData.RegId + ", Stutus : " + cOutErrorMsg + System.Environment.NewLine);
                    // The report's outcome is discarded, and response serves only as a scratch out
                    // variable here.
                    Updatebackofficestatus(oData, 0, "Failure : " + cOutErrorMsg, out response);
                    return Request.CreateResponse(HttpStatusCode.BadRequest, "Failure : " + cOutErrorMsg);
                }
            }

            response = "";
            hR = DownloadXMLData(oData, xmlType.Document, out response);
            if (hR != HttpStatusCode.OK)
            {
                return Request.CreateResponse(hR, response);
            }
            // The documents XML is saved alongside the data copy, under its own file name.
            System.IO.File.WriteAllText(cFolderPath + @"\BOdoc.xml", response);

            xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(response);
            record = xmlDoc.DocumentElement.SelectSingleNode("/CLIENTDATA/FORM");
            code = record.Attributes["CODE"].Value;
            if (code != oData.RegId)
            {
            }

            // The children of DOCUMENTS are the individual documents handed to InsertDocuments.
            record = xmlDoc.DocumentElement.SelectSingleNode("/CLIENTDATA/FORM/DOCUMENTS");
            if (record != null && record.HasChildNodes)
            {
                if (!InsertDocuments(record, cADD_USER))
                {
                    System.IO.File.AppendAllText(cFolderPath + @"\APIStatusLog.txt", "RegId : " + oData.RegId + ", Stutus : " + cOutErrorMsg + System.Environment.NewLine);
                    Updatebackofficestatus(oData, 0, "Failure : " + cOutErrorMsg, out response);
                    return Request.CreateResponse(HttpStatusCode.BadRequest, "Failure : " + cOutErrorMsg);
                }
            }

            // Success is reported as status 1. If that report fails, the caller sees its non-OK
            // status even though the data is already committed.
            hR = Updatebackofficestatus(oData, 1, "Record imported Successfully in SharePro", out response);
            if (hR != HttpStatusCode.OK)
            {
                return Request.CreateResponse(hR, response);
            }
            else return Request.CreateResponse(HttpStatusCode.OK, "Success");
        }

        // PUT api/<controller>/5
        [HttpPut]
        public HttpResponseMessage Put(int id, [FromBody] string value)
        {
            return Request.CreateResponse(HttpStatusCode.NotImplemented, "This feature temporarily unavailable.");
        }

        // DELETE api/<controller>/5
        [HttpDelete]
        public HttpResponseMessage Delete(int id)
        {
            return Request.CreateResponse(HttpStatusCode.NotImplemented, "This feature temporarily unavailable.");
        }
    }
}
