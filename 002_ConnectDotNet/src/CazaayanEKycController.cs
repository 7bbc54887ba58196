/*
 * Receives an encrypted bundle naming a registration and three tokens, pulls that registration's
 * client data XML and document XML from remote endpoints, writes the client through registration
 * stored procedures and the documents as images, then posts a success or failure status to a
 * remote status endpoint. Get(string) decrypts and parses the bundle and hands a PostData to Post,
 * which calls DownloadXMLData, InsertData, DownloadXMLData again, InsertDocuments and
 * Updatebackofficestatus in that order. InsertData sets the instance fields isTrading, isCDSL and
 * cPan, which InsertDocuments and Updatebackofficestatus read later. Both insert methods leave
 * failure text in cOutErrorMsg for Post, so these calls must stay in this order on one controller
 * instance. Progress lines and downloaded payloads are written to text files under cFolderPath.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Web.Http;
using System.Xml;
using garvaNor;
using ssConnApp;

namespace Connect_DotNet
{
    /// <summary>
    /// Web API controller whose real work is done by the two Get overloads and Post; the
    /// parameterless Get, Put and Delete always answer 501 with a fixed message.
    /// </summary>
    public class CazaayanEKycController : ApiController
    {
        /// <summary>
        /// Decides whether the trading registration procedure runs and whether trading parameters
        /// are added. InsertData sets it from company rows, existing records and AC_TYPE, and
        /// InsertDocuments reads it again to decide whether images go through the image procedure.
        /// </summary>
        bool isTrading = false;
        bool isNSDL = false;
        /// <summary>
        /// Decides whether the CDSL registration procedure runs. It is computed in InsertData the
        /// same way as isTrading, and InsertDocuments reads it to decide whether a SIGNATURE image
        /// is also written to BoMast.
        /// </summary>
        bool isCDSL = false;
        /// <summary>
        /// Folder for the log and payload files written by Get and Post. Get(string) creates it
        /// when it is missing; Post writes into it without checking.
        /// </summary>
        private string cFolderPath = "C:\\CazaayanEKyc_Log";
        private static class Constants
        {
            public const string strAESEncryption = "AES";
            public const string strBase64Encryption = "Base64";
            public const string strWithoutEncryption = "Without";
           
        }

        /// <summary>
        /// Parameterless GET is not served; it always returns 501 Not Implemented.
        /// </summary>
        [HttpGet]
        public HttpResponseMessage Get()
        {
            return Request.CreateResponse(HttpStatusCode.NotImplemented, "This feature temporarily unavailable.");
        }

        /// <summary>
        /// Entry point that takes the encrypted bundle as a query value. It decrypts the bundle
        /// with AES under the configured key, reads RegId and three TokenId values from the
        /// resulting XML, logs them, and runs Post synchronously with a PostData built from them.
        /// It returns 404 when the bundle or any id is missing, 400 when decryption yields nothing,
        /// and otherwise whatever Post returns.
        /// </summary>
        [HttpGet]
        public HttpResponseMessage Get(string enData)
        {
            // The string returned for this key name is passed to DecryptData as the Base64 form of
            // the AES key. It must decode to 16, 24 or 32 bytes; otherwise decryption returns null
            // and the request ends with 400.
            string cEKycApiKey = ssFunctions.GetKeyData("CAZAAYAN_EKYC_DATA_KEY", "", 0);
            // The folder is created here because every branch below appends to files in it,
            // including the early error for an empty bundle.
            if (!Directory.Exists(cFolderPath))
            {
                DirectoryInfo di = Directory.CreateDirectory(cFolderPath);
            }
            // nOption is true for any non-empty string. Null and "" are logged and rejected with
            // 404 before any decryption, so the later nOption == true block always runs whenever
            // it is reached.
            bool nOption = !string.IsNullOrEmpty(enData);
            if (nOption == false)
            {
                File.AppendAllText(cFolderPath + "\\" + "endata.txt", "Error: Encrypted Data not provided!" + Environment.NewLine);
                return Request.CreateResponse(HttpStatusCode.NotFound, $"Encrypted Data not provided!");
            }
            // The four ids start empty, so the combined check after parsing rejects any id the XML
            // did not supply.
            string cRegId = "";
            string cDataTokenId = "";
            string cDocumentTokenId = "";
            string cStatusTokenId = "";
            if (nOption == true)
            {
                // DecryptData returns null for any AES failure, such as bad Base64, a wrong key
                // size or bad padding, and the check below catches that null. The plaintext is
                // parsed as XML next, whatever the variable name suggests.
                var cJsonData = DecryptData(enData, "AES", cEKycApiKey);
                if (string.IsNullOrEmpty(cJsonData))
                {
                    File.AppendAllText(cFolderPath + "\\" + "endata.txt", "Error: Something is wrong with the data! Encrypted Data is invalid, En Data : " + enData+ Environment.NewLine);
                    return Request.CreateResponse(HttpStatusCode.BadRequest, $"Encrypted Data is invalid!");
                }
                // LoadXml throws XmlException if the decrypted text is not well-formed XML;
                // nothing in this method catches it.
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(cJsonData);
                XmlNode oXMLE = doc.DocumentElement;
                // RegId must be a direct child element of the root. SelectSingleNode returns null
                // when it is absent, and reading InnerText then throws. As a result, only a
                // present but empty RegId reaches the 404 below.
                cRegId = oXMLE.SelectSingleNode("RegId").InnerText;
                if (string.IsNullOrEmpty(cRegId))
                    return Request.CreateResponse(HttpStatusCode.NotFound, $"TokenId or RegId data not found!");

                // TokenList children are read by position, not by name. The first child supplies
                // the data token, the second the document token and the third the status token;
                // the loop breaks after the third, so any fourth or later child is never read.
                // Each of these children needs its own TokenId element.
                var ntokenlstNode = oXMLE.SelectSingleNode("TokenList");
                if (ntokenlstNode != null && ntokenlstNode.HasChildNodes)
                {
                    // nCnt counts children from 1. For example, a TokenList with two children
                    // fills cDataTokenId and cDocumentTokenId only and leaves cStatusTokenId
                    // empty, and the combined check below then returns 404.
                    int nCnt = 1;
                    
                    foreach (XmlNode xn in ntokenlstNode.ChildNodes)
                    {
                        if (nCnt == 1)
                            cDataTokenId = xn.SelectSingleNode("TokenId").InnerText;
                        if (nCnt == 2)
                            cDocumentTokenId = xn.SelectSingleNode("TokenId").InnerText;
                        if (nCnt == 3)
                        {
                            cStatusTokenId = xn.SelectSingleNode("TokenId").InnerText;
                            break;
                        }
                        nCnt += 1;
                    }
                }
            }            
                // All four ids are required here. This means every call coming from Get reaches
                // DownloadXMLData with non-empty tokens and takes its GET branch. A missing or
                // short TokenList also ends here.
                if (string.IsNullOrEmpty(cDataTokenId) || string.IsNullOrEmpty(cRegId) || string.IsNullOrEmpty(cDocumentTokenId) ||  string.IsNullOrEmpty(cStatusTokenId))
                {
                    return Request.CreateResponse(HttpStatusCode.NotFound, $"TokenId or RegId data not found!");
                }
            // Writes one line per accepted request, holding the ids and the encrypted bundle
            // exactly as received.
            File.AppendAllText(cFolderPath + "\\" + "endata.txt", "RegId : " + cRegId + ", DataTokenId : " + cDataTokenId + ", DocTokenId : " + cDocumentTokenId + ", StatusTokenId : " + cStatusTokenId + ", En Data : " + enData + Environment.NewLine);
            PostData oData1 = new PostData()
            {
                RegId = cRegId,
                DataTokenId = cDataTokenId,
                DocTokenId = cDocumentTokenId,
                StatusTokenId = cStatusTokenId
            };
            // Post is called as a plain method, so it runs inside this GET request and uses its
            // Request to build responses. Its HttpResponseMessage is returned unchanged to the
            // caller.
            var ret = Post(oData1);            
            // The response object is written through its ToString form, which includes the status
            // code and reason phrase.
            File.AppendAllText(cFolderPath + "\\" + "APIStatusLog.txt", "RegId : " + cRegId + ", Stutus : " + ret + Environment.NewLine);
            return ret;
        }

        /// <summary>
        /// PAN of the client being imported. InsertData clears it and fills it from KYC/PAN, and
        /// Updatebackofficestatus sends it as Panno, so it stays empty when InsertData never
        /// reached the PAN.
        /// </summary>
        private string cPan = "";

        private HttpStatusCode DownloadXMLData1(PostData oData, xmlType eXmlType, out string response)
        {
            string url = @"D:\BOdata.xml";
            if (eXmlType == xmlType.Document)
                url = @"D:\BODocuments_new.xml";

            XmlDocument doc = new XmlDocument();
            doc.Load(url);
            response = doc.OuterXml;
            return HttpStatusCode.OK;
        }

        /// <summary>
        /// Fetches one of the two XML payloads for a registration; the xmlType value picks both the
        /// token (DataTokenId or DocTokenId) and the endpoint. With a token, it issues a GET
        /// carrying RegId and TokenId in the query and returns the body text. Without a token, it
        /// POSTs RegId as JSON, reads a reply that names a file, and downloads that file from the
        /// download base address. The out value is the XML on OK and otherwise an error message or
        /// status name; Post passes the returned code straight to its caller.
        /// </summary>
        private HttpStatusCode DownloadXMLData(PostData oData, xmlType eXmlType, out string response)
        {
            string cEKycDataURL = ssFunctions.GetKeyData("CAZAAYAN_EKYC_DATA_URL", "", 0);
            string cEKycDocURL = ssFunctions.GetKeyData("CAZAAYAN_EKYC_DOC_URL", "", 0);
            string cEKycDownloadURL = ssFunctions.GetKeyData("CAZAAYAN_EKYC_DOWNLOAD_URL", "", 0);
            string cTokenId = "";
            // xmlType has only Data and Document, so exactly one of these two assignments runs.
            // The token stays empty only when the PostData itself carries an empty token.
            if (eXmlType == xmlType.Data)
            {
                cTokenId = oData.DataTokenId;
            }
            if (eXmlType == xmlType.Document)
            {
                cTokenId = oData.DocTokenId;
            }
            HttpResponseMessage oResponse = null;
            EKycRequestParam oEKycReqData = new EKycRequestParam()
            {
                RegId = oData.RegId,
                TokenId = cTokenId,
            };
            // Endpoint selection mirrors the token selection above: the data address by default,
            // and the document address for xmlType.Document.
            string cEKycURL = cEKycDataURL;
            if (eXmlType == xmlType.Document)
                cEKycURL = cEKycDocURL;
            // Empty token: the request body is oEKycReqData serialised as JSON, with RegId set and
            // TokenId empty. This branch is reached only when Post is called directly with that
            // token empty.
            if (string.IsNullOrEmpty(cTokenId))
            {
                Task<HttpResponseMessage> response1 = null;
                using (HttpClient client = new HttpClient())
                {
                    response1 = client.PostAsJsonAsync(cEKycURL, oEKycReqData);
                    // Waiting inside the using block lets the request finish before HttpClient is
                    // disposed; the completed task's Result is read afterwards.
                    response1.Wait();
                }
                oResponse = response1.Result;
            }
            else
            {
                Task<HttpResponseMessage> response1 = null;
                using (HttpClient client = new HttpClient())
                {
                    // Token present: a GET to the selected endpoint with RegId and TokenId as
                    // query values. The reply body itself is the XML.
                    response1 = client.GetAsync(cEKycURL + "?RegId=" + oData.RegId + "&TokenId=" + cTokenId);
                    response1.Wait();
                }
                oResponse = response1.Result;
            }

            // Any 2xx status counts as success. Other statuses go to the else branch and are
            // returned as they came.
            if (oResponse.IsSuccessStatusCode)
            {
                if (string.IsNullOrEmpty(cTokenId))
                {
                    // The POST reply is read as an EKycResponse JSON object; its ErrorCode,
                    // ErrorMessage and FileName decide what happens next.
                    var readTask = oResponse.Content.ReadAsAsync<EKycResponse>();
                    readTask.Wait();
                    var responseData = readTask.Result;
                    // Either condition is enough to proceed: an ErrorCode of "00000", or an empty
                    // ErrorMessage whatever the code. For example, ErrorCode "12" with an empty
                    // ErrorMessage still downloads FileName, while a non-empty message with any
                    // other code returns 400 carrying that message.
                    if (responseData.ErrorCode == "00000" || string.IsNullOrEmpty(responseData.ErrorMessage))
                    {
                        using (WebClient wc = new WebClient())
                        {
                            // The file address is the configured download base with FileName
                            // appended directly, so the base must end exactly where the file name
                            // begins. The whole stream is read as text into response.
                            using (System.IO.Stream stream = wc.OpenRead(cEKycDownloadURL + responseData.FileName))
                            using (var reader = new StreamReader(stream))
                            {
                                response = reader.ReadToEnd();
                            }
                        }
                        return HttpStatusCode.OK;
                    }
                    else
                    {
                        response = responseData.ErrorMessage;
                        return HttpStatusCode.BadRequest;
                    }
                }
                else
                {
                    // Result blocks until the body is read. The text is returned as-is and not
                    // checked for XML here, so a malformed body only fails later in Post's
                    // LoadXml.
                    response = oResponse.Content.ReadAsStringAsync().Result;
                    return HttpStatusCode.OK;
                }

            }
            else
            {
                // The remote status name, such as "NotFound", becomes the message, and the remote
                // status code becomes the return value, which Post forwards to its caller.
                response = oResponse.StatusCode.ToString();
                return oResponse.StatusCode;
            }

        }

        /// <summary>
        /// Failure text shared with Post. InsertData and InsertDocuments write the procedure's
        /// error output or an exception message here, and Post puts it in its log line and in the
        /// failure status it reports.
        /// </summary>
        string cOutErrorMsg = "";

        /// <summary>
        /// Maps one FORM/ROW element onto up to two registration stored procedures inside a single
        /// transaction and returns whether they all succeeded. It first decides which procedures
        /// apply (isTrading, isCDSL) from company-list rows, from records already carrying this
        /// add-user value, and from the AC_TYPE code. It then walks the PRIMARYINFO, KYC, TRADING,
        /// DPDETAILS, NOMINEE_GUARDIAN and INDIVIDUAL/KYC sections, adding each value only to the
        /// commands whose flag is set. The trading procedure runs first and the CDSL one second,
        /// and the transaction commits only after every procedure that ran reported success.
        /// </summary>
        private bool InsertData(XmlNode parent, string cADD_USER)
        {
            // The flags and cPan are instance fields that later methods read, so they are reset
            // here and recomputed from scratch for this row.
            isTrading = false;
            isNSDL = false;
            isCDSL = false;

            cPan = "";
            // Any company-list row whose system is neither 'NSDL' nor 'CDSL' turns trading on.
            // These lookups run before the transaction starts, so they need no Transaction
            // assignment.
            SqlDataAdapter da = new SqlDataAdapter("SELECT * FROM " + ssFunctions.GetDbTableName("CoList") + " WHERE [system] NOT IN ('NSDL','CDSL')", ssConnApp.oApp.oDbEngine.oConnection);
            DataTable dt = new DataTable();
            da.Fill(dt);
            if (dt.Rows.Count > 0)
                isTrading = true;
            // dt1 and dt2 repeat the lookup for the 'NSDL' and 'CDSL' rows. dt2 is kept because
            // its first row supplies the company id used below.
            DataTable dt1 = new DataTable();
            da = new SqlDataAdapter("SELECT * FROM " + ssFunctions.GetDbTableName("CoList") + " WHERE [system] = 'NSDL'", ssConnApp.oApp.oDbEngine.oConnection);
            da.Fill(dt1);
            if (dt1.Rows.Count > 0)
                isNSDL = true;
            DataTable dt2 = new DataTable();
            da = new SqlDataAdapter("SELECT * FROM " + ssFunctions.GetDbTableName("CoList") + " WHERE [system] = 'CDSL'", ssConnApp.oApp.oDbEngine.oConnection);
            da.Fill(dt2);
            if (dt2.Rows.Count > 0)
                isCDSL = true;
            // A DLMAST row whose ADD_USER equals this add-user value switches trading off, so a
            // RegId that already has such a row does not run the trading procedure again. When
            // isTrading is already false, the query is skipped.
            if (isTrading)
            {
                DataTable dtTMan = new DataTable();
                using (SqlCommand cmd = new SqlCommand("SELECT * FROM " + ssFunctions.GetDbTableName("DLMAST") + " WHERE ADD_USER = @cADDUSER", ssConnApp.oApp.oDbEngine.oConnection))
                {
                    cmd.Parameters.AddWithValue("@cADDUSER", cADD_USER);
                    SqlDataAdapter daTman = new SqlDataAdapter(cmd);
                    daTman.Fill(dtTMan);
                }
                if (dtTMan.Rows.Count > 0)
                {
                    isTrading = false;
                }
            }
            // Same check for CDSL, this time against the BoMast ADDUSER column.
            if (isCDSL)
            {
                DataTable dtTMan = new DataTable();
                using (SqlCommand cmd = new SqlCommand("SELECT * FROM " + ssFunctions.GetDbTableName("BoMast") + " WHERE ADDUSER = @cADDUSER", ssConnApp.oApp.oDbEngine.oConnection))
                {
                    cmd.Parameters.AddWithValue("@cADDUSER", cADD_USER);
                    SqlDataAdapter daTman = new SqlDataAdapter(cmd);
                    daTman.Fill(dtTMan);
                }
                if (dtTMan.Rows.Count > 0)
                {
                    isCDSL = false;
                }
            }
            string cCoId = "";
            // isCDSL can still be true here only if dt2 had at least one row, so Rows[0] exists.
            // The CO value of the first 'CDSL' company row is later sent, trimmed, as @CompanyId.
            if (isCDSL)
            {
                cCoId = dt2.Rows[0]["CO"].ToString();
            }

            // The transaction belongs to the shared connection, which must already be open. If the
            // method leaves this block without Commit, for example through the empty-PAN return,
            // disposing the transaction rolls back anything done in it.
            using (SqlTransaction tnx = ssConnApp.oApp.oDbEngine.oConnection.BeginTransaction())
            {
                try
                {

                    var daState = new SqlDataAdapter("SELECT StateCd, GstStateCd, Descr FROM " + ssFunctions.GetDbTableName("States"), ssConnApp.oApp.oDbEngine.oConnection);
                    // While a local transaction is pending, ADO.NET rejects any command on that
                    // connection whose Transaction is not set. That is why the state lookup and
                    // every command below are bound to tnx.
                    daState.SelectCommand.Transaction = tnx;
                    DataTable dtState = new DataTable();
                    // dtState is the lookup table for state names. StateCd goes to the trading
                    // procedure and GstStateCd to the CDSL procedure.
                    daState.Fill(dtState);
                    // cmd collects trading parameters and cmd2 collects CDSL parameters as the
                    // sections are read. Nothing executes until the end, so only which
                    // AddWithValue calls are made matters, not their order.
                    var cmd = new SqlCommand(oApp.cDbName + ".api.sp_NewClientRegistration", oApp.oDbEngine.oConnection);
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.Transaction = tnx;
                    #region CDSL
                    var cmd1 = new SqlCommand(oApp.cDbName + ".api.sp_NewNSDLClientRegistration", oApp.oDbEngine.oConnection);
                    cmd1.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd1.Transaction = tnx;
                    var cmd2 = new SqlCommand(oApp.cDbName + ".api.sp_NewCDSLClientRegistration", oApp.oDbEngine.oConnection);
                    cmd2.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd2.Transaction = tnx;
                    #endregion

                    var cIncome = "";
                    var cOCC = "";
                    var cHolder = "";
                    var cCorr_State_Other = "";
                    // PRIMARYINFO is optional. When it is absent or empty, the flags keep the
                    // values derived from the database and no branch parameter is sent.
                    XmlNode oXMLPRIMARYINFO = parent.SelectSingleNode("PRIMARYINFO");
                    if (oXMLPRIMARYINFO != null && oXMLPRIMARYINFO.HasChildNodes)
                    {
                        cHolder = oXMLPRIMARYINFO.SelectSingleNode("HOLDER").InnerText;
                        // AC_TYPE only ever clears flags, so a procedure already ruled out above
                        // stays off. Traced case by case: "1" keeps trading only, "2" CDSL only,
                        // "3" trading and CDSL, "4" neither executed procedure, "5" trading, "6"
                        // CDSL, and "7" or any unlisted value changes nothing. For example, "3"
                        // with an existing BoMast row runs only trading. This must happen before
                        // any parameter is added, because every later AddWithValue is guarded by
                        // these flags.
                        switch (oXMLPRIMARYINFO.SelectSingleNode("AC_TYPE").InnerText)
                        {
                            case "1": //Tredding only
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
                            case "6": //NSDL & CDSL
                                isTrading = false;
                                break;
                            case "7": // Tredding, NSDL & CDSL
                                break;
                        }
                        cHolder = oXMLPRIMARYINFO.SelectSingleNode("ENTITY").InnerText;
                        cHolder = oXMLPRIMARYINFO.SelectSingleNode("PROFILE_CODE").InnerText;
                        cHolder = oXMLPRIMARYINFO.SelectSingleNode("EXISTS_IN_OTHER_FIRM").InnerText;
                        cHolder = oXMLPRIMARYINFO.SelectSingleNode("FIRM_LIST").InnerText;
                        var cBranch = oXMLPRIMARYINFO.SelectSingleNode("BRANCH").InnerText;
                        // BRANCH is passed to each procedure under a different name: @cBranchID
                        // for trading and @BranchID for CDSL.
                        if (isTrading)
                        {
                            cmd.Parameters.AddWithValue("@cBranchID", cBranch);
                        }
                        if (isCDSL)
                        {
                            cmd2.Parameters.AddWithValue("@BranchID", cBranch);
                        }
                    }

                    // KYC holds the identity, address, contact and income fields. When it is
                    // absent or empty, none of them are sent and cPan stays empty.
                    XmlNode oXMLKYC = parent.SelectSingleNode("KYC");
                    if (oXMLKYC != null && oXMLKYC.HasChildNodes)
                    {
                        cPan = oXMLKYC.SelectSingleNode("PAN").InnerText;
                        // A KYC section with an empty PAN stops the import. The return leaves the
                        // using block uncommitted while nothing has run yet, and cOutErrorMsg is
                        // not set on this path.
                        if (string.IsNullOrEmpty(cPan))
                        {
                            return false;
                        }
                        if (isTrading)
                        {
                            cmd.Parameters.AddWithValue("@cUcc", "");                            
                            cmd.Parameters.AddWithValue("@cPan_No", cPan);
                        }
                        if (isCDSL)
                        {
                            cmd2.Parameters.AddWithValue("@FhPan", cPan);                            
                            cmd2.Parameters.AddWithValue("@CompanyId", cCoId.Trim());
                        }

                        // The full CLIENT_NAME goes to trading as one value. For CDSL it is the
                        // source for a missing last name below.
                        var cName = oXMLKYC.SelectSingleNode("CLIENT_NAME").InnerText;
                        if (isTrading)
                        {
                            cmd.Parameters.AddWithValue("@cClientName", cName);
                        }
                        if (isCDSL)
                        {
                            string cFirstName = oXMLKYC.SelectSingleNode("CLIENT_FIRST_NAME").InnerText;
                            cmd2.Parameters.AddWithValue("@FhFirstName", cFirstName);
                            cmd2.Parameters.AddWithValue("@FhMiddleName", oXMLKYC.SelectSingleNode("CLIENT_MIDDLE_NAME").InnerText);
                            string cLastName = oXMLKYC.SelectSingleNode("CLIENT_LAST_NAME").InnerText.Trim();
                            // When CLIENT_LAST_NAME is blank, the last name becomes the full name
                            // with the first name and one following space removed. For example,
                            // "FIRST MID LAST" with first name "FIRST" gives "MID LAST". Replace
                            // removes every occurrence of that text, and a one-word name equal to
                            // the first name stays whole because the search text includes the
                            // space.
                            if (string.IsNullOrEmpty(cLastName))
                            {
                                cLastName = cName.Replace(cFirstName.Trim() + " ", "");
                            }
                            // If that still leaves nothing, for example when CLIENT_NAME is blank,
                            // a single "." is sent so @FhLastName is never empty.
                            if (string.IsNullOrEmpty(cLastName.Trim()))
                            {
                                cLastName = ".";
                            }
                            cmd2.Parameters.AddWithValue("@FhLastName", cLastName.Trim());
                        }
                        if (isTrading)
                            cmd.Parameters.AddWithValue("@cAdd1", oXMLKYC.SelectSingleNode("CORR_ADDRESS_LINE1").InnerText);
                        if (isCDSL)
                            cmd2.Parameters.AddWithValue("@FhAddr1", oXMLKYC.SelectSingleNode("CORR_ADDRESS_LINE1").InnerText);
                        if (isTrading)
                            cmd.Parameters.AddWithValue("@cAdd2", oXMLKYC.SelectSingleNode("CORR_ADDRESS_LINE2").InnerText);
                        if (isCDSL)
                            cmd2.Parameters.AddWithValue("@FhAddr2", oXMLKYC.SelectSingleNode("CORR_ADDRESS_LINE2").InnerText);
                        if (isTrading)
                            cmd.Parameters.AddWithValue("@cAdd3", oXMLKYC.SelectSingleNode("CORR_ADDRESS_LINE3").InnerText);
                        if (isCDSL)
                            cmd2.Parameters.AddWithValue("@FhAddr3", oXMLKYC.SelectSingleNode("CORR_ADDRESS_LINE3").InnerText);
                        if (isTrading)
                            cmd.Parameters.AddWithValue("@cCity", oXMLKYC.SelectSingleNode("CORR_ADDRESS_CITY").InnerText);
                        if (isCDSL)
                            cmd2.Parameters.AddWithValue("@FhCity", oXMLKYC.SelectSingleNode("CORR_ADDRESS_CITY").InnerText);
                        if (isTrading)
                            cmd.Parameters.AddWithValue("@cPin", oXMLKYC.SelectSingleNode("CORR_PIN").InnerText);
                        if (isCDSL)
                            cmd2.Parameters.AddWithValue("@FhPin", oXMLKYC.SelectSingleNode("CORR_PIN").InnerText);

                        // Spelled-out or variant state names are rewritten to the spellings used
                        // in the state table before the lookup; for example, "JAMMU AND KASHMIR"
                        // becomes "Jammu & Kashmir". These comparisons are exact and
                        // case-sensitive, so other spellings pass through unchanged.
                        var cState = oXMLKYC.SelectSingleNode("CORR_STATE").InnerText;
                        if (cState == "JAMMU AND KASHMIR")
                        {
                            cState = "Jammu & Kashmir";
                        }
                        if (cState == "ANDAMAN AND NICOBAR")
                        {
                            cState = "Andaman & Nicobar";
                        }
                        if (cState == "ANDAMAN NICOBAR")
                        {
                            cState = "Andaman & Nicobar";
                        }
                        if (cState == "DAMAN AND DIU")
                        {
                            cState = "Daman & Diu";
                        }
                        if (cState == "DADAR AND NAGAR HAVELI")
                        {
                            cState = "Dadar & Nagar Haveli";
                        }
                        if (cState == "TELANGANA")
                        {
                            cState = "Telengana";
                        }
                        // DataTable.Select takes a filter expression, so single quotes in the name
                        // are doubled to keep the string literal intact. LIKE with % on both sides
                        // matches the name anywhere in Descr, the first matching row is used, and
                        // comparison follows the table's CaseSensitive setting. When nothing
                        // matches, neither state-code parameter is added.
                        DataRow[] drState = dtState.Select("Descr LIKE '%" + cState.Replace("'", "''") + "%'");
                        if (drState.Length > 0)
                        {
                            if (isTrading)
                                cmd.Parameters.AddWithValue("@cStateCd", drState[0]["StateCd"].ToString().Trim());
                            if (isCDSL)
                                cmd2.Parameters.AddWithValue("@FhStateCode", drState[0]["GstStateCd"].ToString().Trim());
                        }

                        cCorr_State_Other = oXMLKYC.SelectSingleNode("CORR_STATE_OTHER").InnerText;
                        var cCorr_Country = oXMLKYC.SelectSingleNode("CORR_COUNTRY").InnerText.Trim();
                        // NationCode is "01" only when CORR_COUNTRY, trimmed and upper-cased,
                        // equals "INDIA". Any other value, including an empty one, gives "99".
                        var NationCode = "01";
                        if (cCorr_Country.Trim().ToUpper() != "INDIA")
                            NationCode = "99";

                        if (isTrading)
                            cmd.Parameters.AddWithValue("@cCountry", cCorr_Country);
                        if (isCDSL)
                        {
                            cmd2.Parameters.AddWithValue("@FhCountry", cCorr_Country);
                            cmd2.Parameters.AddWithValue("@FhNationCode", NationCode);
                        }
                        // The same address-proof code is translated twice through getDocumentCode:
                        // once to a text label and once to a KRA code. For example, "03" gives
                        // "Bank Pass Book" and "04". Unknown or empty codes give "".
                        var cUID = oXMLKYC.SelectSingleNode("CORR_ADDRESS_PROOF").InnerText;
                        if (isTrading)
                        {
                            cmd.Parameters.AddWithValue("@cAddPrf", getDocumentCode(ssFunctions.kraMasterType.ADDPROOF, false, cUID));
                            cmd.Parameters.AddWithValue("@cKraCorrAddPrf", getDocumentCode(ssFunctions.kraMasterType.ADDPROOF, true, cUID));
                        }

                        cCorr_State_Other = oXMLKYC.SelectSingleNode("CORR_ADDRESS_REF_ID").InnerText;

                        if (isTrading)
                            cmd.Parameters.AddWithValue("@cPhone", oXMLKYC.SelectSingleNode("CORR_TELEPHONE").InnerText);
                        cCorr_State_Other = oXMLKYC.SelectSingleNode("CORR_RESIDENCE_NO").InnerText;

                        // The mobile number comes from CORR_MOBILE_NO when that element exists,
                        // even if it is empty; otherwise from MOBILE_NO; otherwise it stays empty.
                        // CDSL receives it both as the first phone, marked "M", and as @Mobile.
                        string mob = "";
                        if (oXMLKYC.SelectSingleNode("CORR_MOBILE_NO") != null)
                        {
                            mob = oXMLKYC.SelectSingleNode("CORR_MOBILE_NO").InnerText;
                        }
                        else
                        {
                            if (oXMLKYC.SelectSingleNode("MOBILE_NO") != null)
                                mob = oXMLKYC.SelectSingleNode("MOBILE_NO").InnerText;
                        }
                        if (isTrading)
                            cmd.Parameters.AddWithValue("@cMobile", mob);
                        if (isCDSL)
                        {
                            cmd2.Parameters.AddWithValue("@FhPhoneInd1", "M");
                            cmd2.Parameters.AddWithValue("@FhPhone1", mob);
                            cmd2.Parameters.AddWithValue("@Mobile", mob);
                        }
                        if (isTrading)
                            cmd.Parameters.AddWithValue("@cFax", oXMLKYC.SelectSingleNode("CORR_FAX_NO").InnerText);
                        string cEmail = oXMLKYC.SelectSingleNode("EMAIL_ID").InnerText;
                        if (isTrading)
                            cmd.Parameters.AddWithValue("@cEmail", cEmail);
                        if (isCDSL)
                            cmd2.Parameters.AddWithValue("@FhEmail", cEmail);
                        cCorr_State_Other = oXMLKYC.SelectSingleNode("SAMEASCORRADDFLAG").InnerText;
                        if (isTrading)
                        {
                            cmd.Parameters.AddWithValue("@cResAdd1", oXMLKYC.SelectSingleNode("PFR_ADDRESS_LINE1").InnerText);
                            cmd.Parameters.AddWithValue("@cResAdd2", oXMLKYC.SelectSingleNode("PFR_ADDRESS_LINE2").InnerText);
                            cmd.Parameters.AddWithValue("@cResAdd3", oXMLKYC.SelectSingleNode("PFR_ADDRESS_LINE3").InnerText);
                            cmd.Parameters.AddWithValue("@cResCity", oXMLKYC.SelectSingleNode("PFRADDRESS_CITY").InnerText);
                            cmd.Parameters.AddWithValue("@cResPin", oXMLKYC.SelectSingleNode("PFR_PIN").InnerText);
                            // For trading, PFR_STATE is matched against dtState as received,
                            // without the renaming applied to the correspondence state.
                            // @cResStateCd is left out when the state is empty or unmatched.
                            string cPFR_State = oXMLKYC.SelectSingleNode("PFR_STATE").InnerText;
                            if (!string.IsNullOrEmpty(cPFR_State))
                            {
                                drState = dtState.Select("Descr LIKE '%" + cPFR_State.Replace("'", "''") + "%'");
                                if (drState.Length > 0)
                                {
                                    cmd.Parameters.AddWithValue("@cResStateCd", drState[0]["StateCd"].ToString().Trim());
                                }
                            }
                            cCorr_State_Other = oXMLKYC.SelectSingleNode("PFR_STATE_OTHER").InnerText;
                            cmd.Parameters.AddWithValue("@cResCountry", oXMLKYC.SelectSingleNode("PFR_COUNTRY").InnerText);
                        }
                        if (isCDSL)
                        {
                            cmd2.Parameters.AddWithValue("@FhPerAddr1", oXMLKYC.SelectSingleNode("PFR_ADDRESS_LINE1").InnerText);
                            cmd2.Parameters.AddWithValue("@FhPerAddr2", oXMLKYC.SelectSingleNode("PFR_ADDRESS_LINE2").InnerText);
                            cmd2.Parameters.AddWithValue("@FhPerAddr3", oXMLKYC.SelectSingleNode("PFR_ADDRESS_LINE3").InnerText);
                            cmd2.Parameters.AddWithValue("@FhPerCity", oXMLKYC.SelectSingleNode("PFRADDRESS_CITY").InnerText);
                            // For CDSL, the permanent state goes through the same renaming as the
                            // correspondence state. It is then sent as text and, if matched, also
                            // as its GstStateCd.
                            string cPFR_State = oXMLKYC.SelectSingleNode("PFR_STATE").InnerText;
                            if (cPFR_State == "JAMMU AND KASHMIR")
                            {
                                cPFR_State = "Jammu & Kashmir";
                            }
                            if (cPFR_State == "ANDAMAN AND NICOBAR")
                            {
                                cPFR_State = "Andaman & Nicobar";
                            }
                            if (cPFR_State == "ANDAMAN NICOBAR")
                            {
                                cPFR_State = "Andaman & Nicobar";
                            }
                            if (cPFR_State == "DAMAN AND DIU")
                            {
                                cPFR_State = "Daman & Diu";
                            }
                            if (cPFR_State == "DADAR AND NAGAR HAVELI")
                            {
                                cPFR_State = "Dadar & Nagar Haveli";
                            }
                            if (cPFR_State == "TELANGANA")
                            {
                                cPFR_State = "Telengana";
                            }
                            if (!string.IsNullOrEmpty(cPFR_State))
                            {
                                cmd2.Parameters.AddWithValue("@FhPerState", cPFR_State);
                                drState = dtState.Select("Descr LIKE '%" + cPFR_State.Replace("'", "''") + "%'");
                                if (drState.Length > 0)
                                {
                                    cmd2.Parameters.AddWithValue("@FhPerStateCode", drState[0]["GstStateCd"].ToString().Trim());
                                }
                            }
                            cmd2.Parameters.AddWithValue("@FhPerCountry", oXMLKYC.SelectSingleNode("PFR_COUNTRY").InnerText);
                            cmd2.Parameters.AddWithValue("@FhPerPin", oXMLKYC.SelectSingleNode("PFR_PIN").InnerText);
                        }
                        cCorr_State_Other = oXMLKYC.SelectSingleNode("PFR_ADDRESS_PROOF").InnerText;
                        cCorr_State_Other = oXMLKYC.SelectSingleNode("PFR_ADDRESS_REF_ID").InnerText;
                        // ANNUAL_INCOME is a code. The trading procedure gets a text band, where
                        // codes "5" and "6" both become "Above Rs. 2500000"; any unlisted value
                        // passes through as received.
                        cIncome = oXMLKYC.SelectSingleNode("ANNUAL_INCOME").InnerText;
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
                            // CDSL gets a different numbering for the same codes: 1→1, 2→6, 3→7,
                            // 4→8, 5→10, 6→11. Other values are sent unchanged.
                            string incmcode = oXMLKYC.SelectSingleNode("ANNUAL_INCOME").InnerText;

                            switch (incmcode)
                            {
                                case "1":
                                    incmcode = "1";
                                    break;
                                case "2":
                                    incmcode = "6";
                                    break;
                                case "3":
                                    incmcode = "7";
                                    break;
                                case "4":
                                    incmcode = "8";
                                    break;
                                case "5":
                                    incmcode = "10";
                                    break;
                                case "6":
                                    incmcode = "11";
                                    break;
                            }
                            cmd2.Parameters.AddWithValue("@FhIncomeCode", incmcode);
                        }
                        if (isTrading)
                        {
                            cmd.Parameters.AddWithValue("@cAnnualIncome", cIncome);
                            // Net worth parameters are sent only when NETWORTH_DT is present, and
                            // it must be in dd/MM/yyyy form. Any other form makes ParseExact
                            // throw, which rolls back the whole row.
                            if (!string.IsNullOrEmpty(oXMLKYC.SelectSingleNode("NETWORTH_DT").InnerText))
                            {
                                var cDt = DateTime.ParseExact(oXMLKYC.SelectSingleNode("NETWORTH_DT").InnerText, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                                // The year is split at the end of March: January to March dates
                                // count toward the year ending in that calendar year, and later
                                // months toward the next one. For example, 15/02/2023 gives
                                // nCurYear 2023 and "2022-2023", while 10/06/2023 gives 2024 and
                                // "2023-2024".
                                var nCurYear = (cDt.Month <= 3) ? cDt.Year : cDt.Year + 1;
                                var cNetworthFY = (nCurYear - 1).ToString() + "-" + nCurYear.ToString();

                                cmd.Parameters.AddWithValue("@cACC_DateDESCR", cNetworthFY);
                                // Gross income is always sent as 0. NETWORTH is sent as raw text
                                // and the date in yyyy-MM-dd form.
                                cmd.Parameters.AddWithValue("@nGROSSINCOME", 0d);
                                cmd.Parameters.AddWithValue("@nNETWORTH", oXMLKYC.SelectSingleNode("NETWORTH").InnerText);
                                cmd.Parameters.AddWithValue("@dtNETWORTHDT", cDt.ToString("yyyy-MM-dd"));

                            }
                            cCorr_State_Other = oXMLKYC.SelectSingleNode("NETWORTH").InnerText;
                            cCorr_State_Other = oXMLKYC.SelectSingleNode("NETWORTH_DT").InnerText;
                            cCorr_State_Other = oXMLKYC.SelectSingleNode("NETWORTH_DT").InnerText;
                            cCorr_State_Other = oXMLKYC.SelectSingleNode("POLITICAL_CONN").InnerText;
                            cCorr_State_Other = oXMLKYC.SelectSingleNode("ORIGINAL_DOC_RECEIVED").InnerText;
                            cCorr_State_Other = oXMLKYC.SelectSingleNode("SELF_ATESTED_DOC_RECEIVED").InnerText;
                            // Only "y" or "Y" sets the IPV flag; any other value, including an
                            // empty one, sends false.
                            var lIPV = "y".Equals(oXMLKYC.SelectSingleNode("IPV_FLAG").InnerText, StringComparison.OrdinalIgnoreCase);
                            cmd.Parameters.AddWithValue("@cIpvFlag", lIPV);
                            cCorr_State_Other = oXMLKYC.SelectSingleNode("NAME_OF_PERSON_DOING_IPV").InnerText;
                            cCorr_State_Other = oXMLKYC.SelectSingleNode("DESIGNATION_OF_PERSON_DOING_IPV").InnerText;
                            cCorr_State_Other = oXMLKYC.SelectSingleNode("ORGANIZATION_OF_PERSON_DOING_IPV").InnerText;
                            cCorr_State_Other = oXMLKYC.SelectSingleNode("IPV_DATE").InnerText;
                            cCorr_State_Other = oXMLKYC.SelectSingleNode("PAN_EXMT_ID_PROOF").InnerText;
                            cCorr_State_Other = oXMLKYC.SelectSingleNode("DOCUMENT_ID").InnerText;
                            cCorr_State_Other = oXMLKYC.SelectSingleNode("CLIENT_ACTIVATION_DT").InnerText;
                            cCorr_State_Other = oXMLKYC.SelectSingleNode("CORR_ADDRESS_PROOF_DT").InnerText;
                            cCorr_State_Other = oXMLKYC.SelectSingleNode("PFR_ADDRESS_PROOF_DT").InnerText;
                            cCorr_State_Other = oXMLKYC.SelectSingleNode("PFR_ADDRESS_PROOF_DT").InnerText;
                            cCorr_State_Other = oXMLKYC.SelectSingleNode("PAN_EXMT_CAT").InnerText;
                            cCorr_State_Other = oXMLKYC.SelectSingleNode("ODIN_PRODUCT").InnerText;
                            cCorr_State_Other = oXMLKYC.SelectSingleNode("PER_ADDRESS_TYPE").InnerText;
                            cCorr_State_Other = oXMLKYC.SelectSingleNode("CORR_ADDRESS_TYPE").InnerText;
                            cCorr_State_Other = oXMLKYC.SelectSingleNode("IPV_BRANCH").InnerText;
                            cCorr_State_Other = oXMLKYC.SelectSingleNode("IPV_EMPCODE").InnerText;
                            cCorr_State_Other = oXMLKYC.SelectSingleNode("DECLARATION_DATE").InnerText;
                            cCorr_State_Other = oXMLKYC.SelectSingleNode("DECLARATION_PLACE").InnerText;
                            cCorr_State_Other = oXMLKYC.SelectSingleNode("REL_PERSON_IDPROOF").InnerText;
                            cCorr_State_Other = oXMLKYC.SelectSingleNode("STD_CODE").InnerText;
                            cCorr_State_Other = oXMLKYC.SelectSingleNode("RISK_CATEGORY").InnerText;
                            cCorr_State_Other = oXMLKYC.SelectSingleNode("EDUCATION_CODE").InnerText;
                            cCorr_State_Other = oXMLKYC.SelectSingleNode("ADHAAR_FLAG").InnerText;
                            cCorr_State_Other = oXMLKYC.SelectSingleNode("KYC_APP_TYPE").InnerText;
                            cCorr_State_Other = oXMLKYC.SelectSingleNode("EKYC_MODE").InnerText;
                            cCorr_State_Other = oXMLKYC.SelectSingleNode("EMAIL_RELATION").InnerText;
                            cCorr_State_Other = oXMLKYC.SelectSingleNode("MOBILE_RELATION").InnerText;
                        }
                    }

                    // The TRADING section supplies segment flags, bank accounts and brokerage
                    // rows. Each of its sub-sections is optional.
                    XmlNode oXMLTRADINGMAIN = parent.SelectSingleNode("TRADING");
                    if (oXMLTRADINGMAIN != null && oXMLTRADINGMAIN.HasChildNodes)
                    {
                        var oXMLTRADING = parent.SelectSingleNode("TRADING/MAIN");
                        if (oXMLTRADING != null && oXMLTRADING.HasChildNodes)
                        {
                            cCorr_State_Other = oXMLTRADING.SelectSingleNode("CHQ_PRINT_NAME").InnerText;
                            cCorr_State_Other = oXMLTRADING.SelectSingleNode("CLIENT_CODE").InnerText;
                            cCorr_State_Other = oXMLTRADING.SelectSingleNode("CONTRACT_NOTE").InnerText;
                            cCorr_State_Other = oXMLTRADING.SelectSingleNode("EMAIL_ID").InnerText; // Dupicate of Details
                            cCorr_State_Other = oXMLTRADING.SelectSingleNode("INTERNET_TRD_CLIENT").InnerText;
                            cCorr_State_Other = oXMLTRADING.SelectSingleNode("AUTHORISATION_TYPE").InnerText;
                            cCorr_State_Other = oXMLTRADING.SelectSingleNode("TERMINAL_ID").InnerText;
                            cCorr_State_Other = oXMLTRADING.SelectSingleNode("COMMODITY_OPTION").InnerText;
                        }
                        // Each SEGMENT child switches on a pair of exchange flags on the trading
                        // command; for example, "EQUITY CASH" sets both @cREG_NSE and @cREG_BSE to
                        // 1. Names outside the five listed add nothing, and flags for segments not
                        // present are not sent at all.
                        oXMLTRADING = parent.SelectSingleNode("TRADING/SEGMENT");
                        if (oXMLTRADING != null && oXMLTRADING.HasChildNodes)
                        {
                            foreach (XmlNode xn in oXMLTRADING.ChildNodes)
                            {
                                string cSegment = xn.SelectSingleNode("SEGMENT_ACTIVATED").InnerText;
                                if (isTrading)
                                {
                                    switch (cSegment)
                                    {
                                        case "EQUITY CASH":
                                            cmd.Parameters.AddWithValue("@cREG_NSE", 1);
                                            cmd.Parameters.AddWithValue("@cREG_BSE", 1);
                                            break;
                                        case "EQUITY DERIVATIVE":
                                            cmd.Parameters.AddWithValue("@cREG_NFO", 1);
                                            cmd.Parameters.AddWithValue("@cREG_BFO", 1);
                                            break;
                                        case "CURRENCY":
                                            cmd.Parameters.AddWithValue("@cREG_CNFO", 1);
                                            cmd.Parameters.AddWithValue("@cREG_CBFO", 1);
                                            break;
                                        case "COMMODITY":
                                            cmd.Parameters.AddWithValue("@cREG_MCX", 1);
                                            cmd.Parameters.AddWithValue("@cREG_NCDEX", 1);
                                            break;
                                        case "MUTUAL FUND":
                                            cmd.Parameters.AddWithValue("@cREG_NMFS", 1);
                                            cmd.Parameters.AddWithValue("@cREG_BMFS", 1);
                                            break;
                                    }

                                }
                                cCorr_State_Other = xn.SelectSingleNode("FIRM").InnerText;
                            }
                        }

                        // Bank rows are read in order, with nCnt starting at 1. For trading, the
                        // first row fills the primary account parameters and a second row fills
                        // the "Sec" ones only when its account number differs from the first;
                        // later rows are ignored. CDSL takes only the first row.
                        oXMLTRADING = parent.SelectSingleNode("TRADING/BANK_DETAILS");
                        if (oXMLTRADING != null && oXMLTRADING.HasChildNodes)
                        {
                            int nCnt = 1;
                            string bankAc = "";
                            foreach (XmlNode xn in oXMLTRADING.ChildNodes)
                            {
                                cCorr_State_Other = xn.SelectSingleNode("BANK_CODE").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("BANK_NAME").InnerText;
                                string cAcType = xn.SelectSingleNode("BANK_AC_TYPEnt").InnerText;
                                // BANK_AC_TYPEnt codes become text for trading: "1" Savings, "2"
                                // Current, "3" Others. Other values pass through unchanged.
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
                                if (isTrading == true && nCnt < 3)
                                {
                                    if (nCnt == 1)
                                    {
                                        bankAc = xn.SelectSingleNode("BANK_AC_NO").InnerText;
                                    }
                                    string sec = "";
                                    if (nCnt == 2) sec = "Sec";
                                    // Parameter names are built from the prefix: the first row
                                    // produces @cAcNo, @cAcType, @cIfsc and @cMicr, and the second
                                    // produces @cSecAcNo, @cSecAcType and so on. A second row
                                    // repeating the first account number adds nothing.
                                    if ((nCnt == 1) || (nCnt == 2 && bankAc != xn.SelectSingleNode("BANK_AC_NO").InnerText))
                                    {
                                        cmd.Parameters.AddWithValue("@c" + sec + "AcNo", xn.SelectSingleNode("BANK_AC_NO").InnerText);
                                        cmd.Parameters.AddWithValue("@c" + sec + "AcType", cAcType);
                                        cmd.Parameters.AddWithValue("@c" + sec + "Ifsc", xn.SelectSingleNode("IFSC_CODE").InnerText);
                                        cmd.Parameters.AddWithValue("@c" + sec + "Micr", xn.SelectSingleNode("BANK_MICR").InnerText);
                                    }
                                }

                                cCorr_State_Other = xn.SelectSingleNode("BRANCH_CODE").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("FIRM").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("PAYMENT_MODE").InnerText;
                                if (isCDSL && nCnt == 1)
                                {
                                    string cAcTypeCDSL = xn.SelectSingleNode("BANK_AC_TYPEnt").InnerText;
                                    // CDSL receives its own codes for the same account type:
                                    // "1"→"10", "2"→"11", "3"→"13", and anything else unchanged.
                                    switch (cAcTypeCDSL)
                                    {
                                        case "1":
                                            cAcTypeCDSL = "10";
                                            break;
                                        case "2":
                                            cAcTypeCDSL = "11";
                                            break;
                                        case "3":
                                            cAcTypeCDSL = "13";
                                            break;
                                    }
                                    cmd2.Parameters.AddWithValue("@BankAcType", cAcTypeCDSL);
                                    cmd2.Parameters.AddWithValue("@BankAcNo", xn.SelectSingleNode("BANK_AC_NO").InnerText);
                                    cmd2.Parameters.AddWithValue("@MicrNo", xn.SelectSingleNode("BANK_MICR").InnerText);
                                    cmd2.Parameters.AddWithValue("@IFSC", xn.SelectSingleNode("IFSC_CODE").InnerText);
                                }
                                nCnt += 1;
                            }
                        }

                        oXMLTRADING = parent.SelectSingleNode("TRADING/BROK_DETAILS");
                        if (oXMLTRADING != null && oXMLTRADING.HasChildNodes)
                        {
                            foreach (XmlNode xn in oXMLTRADING.ChildNodes)
                            {
                                cCorr_State_Other = xn.SelectSingleNode("BROK_TYPE").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("EXCHCODE").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("GROUPCODE").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("BROKCODE").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("VALIDUPTO").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("PROUCTCODE").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("FIRM").InnerText;
                            }
                        }
                    }

                    XmlNode oXMLDPDETAIL = parent.SelectSingleNode("DPDETAILS");
                    if (oXMLDPDETAIL != null && oXMLDPDETAIL.HasChildNodes)
                    {
                        cCorr_State_Other = oXMLDPDETAIL.SelectSingleNode("POA_FLAG").InnerText;
                        cCorr_State_Other = oXMLDPDETAIL.SelectSingleNode("POA_ID").InnerText;
                        cCorr_State_Other = oXMLDPDETAIL.SelectSingleNode("SMS_FLAG_I_HOLDER").InnerText;
                        cCorr_State_Other = oXMLDPDETAIL.SelectSingleNode("SMS_FLAG_II_HOLDER").InnerText;
                        cCorr_State_Other = oXMLDPDETAIL.SelectSingleNode("SMS_FLAG_III_HOLDER").InnerText;
                        cCorr_State_Other = oXMLDPDETAIL.SelectSingleNode("DP_SCHEME").InnerText;
                        cCorr_State_Other = oXMLDPDETAIL.SelectSingleNode("BSDA").InnerText;
                        cCorr_State_Other = oXMLDPDETAIL.SelectSingleNode("STATEMENT_FREQUENCY").InnerText;
                    }

                    // Nominee children count only when NOM_GUAR_NAME is non-empty, so nCnt numbers
                    // the named nominees and blank entries do not use a slot. Trading takes the
                    // first named nominee. CDSL takes up to three, as parameters @Nom1… through
                    // @Nom3….
                    XmlNode oXMLNOMINEE = parent.SelectSingleNode("NOMINEE_GUARDIAN");
                    if (oXMLNOMINEE != null && oXMLNOMINEE.HasChildNodes)
                    {
                        int nCnt = 1;
                        foreach (XmlNode xn in oXMLNOMINEE.ChildNodes)
                        {
                            if (!string.IsNullOrEmpty(xn.SelectSingleNode("NOM_GUAR_NAME").InnerText))
                            {
                                cCorr_State_Other = xn.SelectSingleNode("NOM_GUAR_INDICATOR").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("NOM_GUAR_DOB").InnerText;
                                if (isTrading && nCnt == 1)
                                {
                                    cmd.Parameters.AddWithValue("@cNomineeNm", xn.SelectSingleNode("NOM_GUAR_NAME").InnerText);
                                    cmd.Parameters.AddWithValue("@cNomineeRel", xn.SelectSingleNode("NOM_GUAR_RELATIONSHIP").InnerText);
                                }
                                if (isCDSL && nCnt <= 3)
                                {
                                    string cNom = xn.SelectSingleNode("NOM_GUAR_NAME").InnerText;
                                    string cNomFName = cNom;
                                    string cNomMName = "";
                                    string cNomLName = "";
                                    // The name is split on single spaces. One part fills both
                                    // first and last name; two give first and last; three give
                                    // first, middle and last. With four or more, the third and
                                    // fourth parts form the last name and later parts are dropped;
                                    // for example, "A B C D E" gives first "A", middle "B" and
                                    // last "C D". Consecutive spaces produce empty parts that
                                    // still count toward the length.
                                    string[] cSplitName = cNom.Split(' ');
                                    if (cSplitName.Length == 1)
                                    {
                                        cNomFName = cNom;
                                        cNomLName = cNom;
                                    }
                                    if (cSplitName.Length == 2)
                                    {
                                        cNomFName = cSplitName[0];
                                        cNomLName = cSplitName[1];
                                    }
                                    if (cSplitName.Length == 3)
                                    {
                                        cNomFName = cSplitName[0];
                                        cNomMName = cSplitName[1];
                                        cNomLName = cSplitName[2];
                                    }
                                    if (cSplitName.Length > 3)
                                    {
                                        cNomFName = cSplitName[0];
                                        cNomMName = cSplitName[1];
                                        cNomLName = cSplitName[2] + " " + cSplitName[3];
                                    }
                                    cmd2.Parameters.AddWithValue("@Nom" + nCnt +"FirstName", cNomFName);
                                    cmd2.Parameters.AddWithValue("@Nom" + nCnt + "MiddleName", cNomMName);
                                    cmd2.Parameters.AddWithValue("@Nom" + nCnt + "LastName", cNomLName);
                                    cmd2.Parameters.AddWithValue("@Nom" + nCnt + "Father", xn.SelectSingleNode("NOMINEE_GUARDIAN_NAME").InnerText);
                                    cmd2.Parameters.AddWithValue("@Nom" + nCnt + "Addr1", xn.SelectSingleNode("NOM_GUAR_ADDR1").InnerText);
                                    cmd2.Parameters.AddWithValue("@Nom" + nCnt + "Addr2", xn.SelectSingleNode("NOM_GUAR_ADDR2").InnerText);
                                    cmd2.Parameters.AddWithValue("@Nom" + nCnt + "Addr3", xn.SelectSingleNode("NOM_GUAR_ADDR3").InnerText);
                                    cmd2.Parameters.AddWithValue("@Nom" + nCnt + "City", xn.SelectSingleNode("NOM_GUAR_CITY").InnerText);
                                    cmd2.Parameters.AddWithValue("@Nom" + nCnt + "State", xn.SelectSingleNode("NOM_GUAR_STATE").InnerText);
                                    cmd2.Parameters.AddWithValue("@Nom" + nCnt + "Country", xn.SelectSingleNode("NOM_GUAR_COUNTRY").InnerText);
                                    cmd2.Parameters.AddWithValue("@Nom" + nCnt + "Pin", xn.SelectSingleNode("NOM_GUAR_PIN").InnerText);
                                    // When the nominee's own email or mobile is blank after
                                    // trimming, the guardian's value is used instead, even if that
                                    // one is also blank.
                                    var cNomEmail = xn.SelectSingleNode("NOM_GUAR_EMAIL_ID").InnerText;
                                    if (string.IsNullOrEmpty(cNomEmail.Trim()))
                                    {
                                        var cNomEmail1 = xn.SelectSingleNode("NOMINEE_GUARDIAN_EMAIL_ID").InnerText;
                                        cNomEmail = cNomEmail1;
                                    }
                                    var cNomMobile = xn.SelectSingleNode("NOM_GUAR_MOBILE_NO").InnerText;
                                    if (string.IsNullOrEmpty(cNomMobile.Trim()))
                                    {
                                        cNomMobile = xn.SelectSingleNode("NOMINEE_GUARDIAN_MOBILE_NO").InnerText;
                                    }
                                    cmd2.Parameters.AddWithValue("@Nom" + nCnt + "Email", cNomEmail);
                                    cmd2.Parameters.AddWithValue("@Nom" + nCnt + "MinorYesNo", xn.SelectSingleNode("NOMINEE_MINOR_FLAG").InnerText);
                                    cmd2.Parameters.AddWithValue("@Nom" + nCnt + "Phone1", cNomMobile);
                                    cmd2.Parameters.AddWithValue("@Nom" + nCnt + "PhoneInd1", "M");
                                    
                                }
                                cCorr_State_Other = xn.SelectSingleNode("NOM_GUAR_ADD_FLAG").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("NOM_GUAR_ADDR1").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("NOM_GUAR_ADDR2").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("NOM_GUAR_ADDR3").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("NOM_GUAR_CITY").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("NOM_GUAR_STATE").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("NOM_GUAR_COUNTRY").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("NOM_GUAR_PIN").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("NOM_GUAR_TELEPHONE").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("NOM_GUAR_RES_NO").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("NOM_GUAR_FAX_NO").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("NOM_GUAR_MOBILE_NO").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("NOM_GUAR_EMAIL_ID").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("NOM_GUAR_PAN").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("NOMINEE_MINOR_FLAG").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("NOMINEE_GUARDIAN_NAME").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("NOMINEE_GUARDIAN_ADD_FLAG").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("NOMINEE_GUARDIAN_ADD1").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("NOMINEE_GUARDIAN_ADD2").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("NOMINEE_GUARDIAN_ADD3").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("NOMINEE_GUARDIAN_CITY").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("NOMINEE_GUARDIAN_STATE").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("NOMINEE_GUARDIAN_COUNTRY").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("NOMINEE_GUARDIAN_PIN").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("NOMINEE_GUARDIAN_TELEPHONE").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("NOMINEE_GUARDIAN_RES_NO").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("NOMINEE_GUARDIAN_FAX_NO").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("NOMINEE_GUARDIAN_MOBILE_NO").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("NOMINEE_GUARDIAN_EMAIL_ID").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("NOMINEE_GUARDIAN_PAN").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("NOMINEE_GUARDIAN_DOB").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("NOMINEE_GUARDIAN_RELATIONSHIP").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("NOMINEE_NO").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("NOMINEE_UID").InnerText;
                                cCorr_State_Other = xn.SelectSingleNode("NOMINEE_SHARE").InnerText;

                                nCnt += 1;
                            }
                        }
                    }

                    // INDIVIDUAL/KYC adds personal details. DOB, when present, must be dd/MM/yyyy
                    // and is sent as yyyy-MM-dd to both procedures.
                    XmlNode oXMLINDIVIDUALKYC = parent.SelectSingleNode("INDIVIDUAL/KYC");
                    if (oXMLINDIVIDUALKYC != null && oXMLINDIVIDUALKYC.HasChildNodes)
                    {
                        if (isTrading)
                            cmd.Parameters.AddWithValue("@cFatherNm", oXMLINDIVIDUALKYC.SelectSingleNode("FATHER_OR_HUSBAND_NAME").InnerText);
                        if (isCDSL)
                            cmd2.Parameters.AddWithValue("@FhFather", oXMLINDIVIDUALKYC.SelectSingleNode("FATHER_OR_HUSBAND_NAME").InnerText);
                        if (isTrading)
                            cmd.Parameters.AddWithValue("@cGender", oXMLINDIVIDUALKYC.SelectSingleNode("GENDER").InnerText);
                        if (isCDSL)
                            cmd2.Parameters.AddWithValue("@FhGender", oXMLINDIVIDUALKYC.SelectSingleNode("GENDER").InnerText);
                        if (isTrading)
                            cmd.Parameters.AddWithValue("@cMaritalStatus", oXMLINDIVIDUALKYC.SelectSingleNode("MARITAL_STATUS").InnerText);
                        string dbbirth = oXMLINDIVIDUALKYC.SelectSingleNode("DOB").InnerText;
                        if (!string.IsNullOrEmpty(dbbirth))
                        {
                            var cDt = DateTime.ParseExact(dbbirth, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                            if (isTrading)
                                cmd.Parameters.AddWithValue("@dBirth_Date", cDt.ToString("yyyy-MM-dd"));
                            if (isCDSL)
                                cmd2.Parameters.AddWithValue("@FhDOB", cDt.ToString("yyyy-MM-dd"));
                        }
                        if (isTrading)
                            cmd.Parameters.AddWithValue("@cNationality", oXMLINDIVIDUALKYC.SelectSingleNode("NATIONALITY").InnerText);
                        cCorr_State_Other = oXMLINDIVIDUALKYC.SelectSingleNode("NATIONALITY_OTHER").InnerText;
                        if (isTrading)
                        {
                            string rststs="";
                            // The residential status element is looked up under two spellings,
                            // "Residential_Status" first and "RESIDENTIAL_STATUS" second, because
                            // XPath names are case-sensitive. If neither exists, an empty value is
                            // sent.
                            if (oXMLINDIVIDUALKYC.SelectSingleNode("Residential_Status") != null) {
                                rststs = oXMLINDIVIDUALKYC.SelectSingleNode("Residential_Status").InnerText;
                            }
                            else
                            {
                                if (oXMLINDIVIDUALKYC.SelectSingleNode("RESIDENTIAL_STATUS") != null)
                                    rststs = oXMLINDIVIDUALKYC.SelectSingleNode("RESIDENTIAL_STATUS").InnerText;
                            }

                            cmd.Parameters.AddWithValue("@cResIndStatus", rststs);
                        }
                        cCorr_State_Other = oXMLINDIVIDUALKYC.SelectSingleNode("ADHAR_NO").InnerText;
                        if (isCDSL)
                        {
                            cmd2.Parameters.AddWithValue("@FhAadhaar", oXMLINDIVIDUALKYC.SelectSingleNode("ADHAR_NO").InnerText);
                        }
                        if (isTrading)
                        {
                            cmd.Parameters.AddWithValue("@cAadhaar", oXMLINDIVIDUALKYC.SelectSingleNode("ADHAR_NO").InnerText);
                            cmd.Parameters.AddWithValue("@cPhotoIdPrf", oXMLINDIVIDUALKYC.SelectSingleNode("ID_PROOF").InnerText);
                        }
                        cCorr_State_Other = oXMLINDIVIDUALKYC.SelectSingleNode("ID_PROOF_OTHER").InnerText;
                        // OCCUPATION may be a two-digit code or a text label, and both forms
                        // collapse to the trading procedure's labels. For example, "02" and
                        // "Public Sector" both become "Employed", and "Agriculturist" becomes
                        // "Self Employed". Unlisted values pass through unchanged.
                        cOCC = oXMLINDIVIDUALKYC.SelectSingleNode("OCCUPATION").InnerText;
                        switch (cOCC)
                        {
                            case "01":
                                cOCC = "Employed";
                                break;
                            case "02":
                                cOCC = "Employed";
                                break;
                            case "03":
                                cOCC = "Business";
                                break;
                            case "04":
                                cOCC = "Professional";
                                break;
                            case "05":
                                cOCC = "Self Employed";
                                break;
                            case "06":
                                cOCC = "Others";
                                break;
                            case "07":
                                cOCC = "House Wife";
                                break;
                            case "08":
                                cOCC = "Student";
                                break;
                            case "09":
                                cOCC = "Business";
                                break;
                            case "99":
                                cOCC = "Others";
                                break;
                            case "Private Sector":
                                cOCC = "Employed";
                                break;
                            case "Public Sector":
                                cOCC = "Employed";
                                break;
                            case "Government Service":
                                cOCC = "Employed";
                                break;
                            case "Business":
                                cOCC = "Business";
                                break;
                            case "Professional":
                                cOCC = "Professional";
                                break;
                            case "Agriculturist":
                                cOCC = "Self Employed";
                                break;
                            case "Retired":
                                cOCC = "Others";
                                break;
                            case "Housewife":
                                cOCC = "House Wife";
                                break;
                            case "Student":
                                cOCC = "Student";
                                break;
                            case "Forex Dealer":
                                cOCC = "Business";
                                break;
                            case "Others":
                                cOCC = "Others";
                                break;
                        }
                        if (isTrading)
                            cmd.Parameters.AddWithValue("@cOccupation", cOCC);
                        cCorr_State_Other = oXMLINDIVIDUALKYC.SelectSingleNode("OCCUPATION_OTHER").InnerText;
                        cCorr_State_Other = oXMLINDIVIDUALKYC.SelectSingleNode("NRI_PROOF_CODE").InnerText;
                        if (isTrading)
                            cmd.Parameters.AddWithValue("@cMotherNm", oXMLINDIVIDUALKYC.SelectSingleNode("MOTHER_NAME").InnerText);
                        cCorr_State_Other = oXMLINDIVIDUALKYC.SelectSingleNode("CKYC_ACCOUNT_TYPE").InnerText;
                        cCorr_State_Other = oXMLINDIVIDUALKYC.SelectSingleNode("FATHER_SPOUSE_FLAG").InnerText;
                        cCorr_State_Other = oXMLINDIVIDUALKYC.SelectSingleNode("FATHER_SPOUSE_PREFIX").InnerText;
                        cCorr_State_Other = oXMLINDIVIDUALKYC.SelectSingleNode("MAIDEN_NAME_PREFIX").InnerText;
                        cCorr_State_Other = oXMLINDIVIDUALKYC.SelectSingleNode("MAIDEN_NAME_NAME").InnerText;
                        if (isCDSL)
                            cmd2.Parameters.AddWithValue("@FhTitle", oXMLINDIVIDUALKYC.SelectSingleNode("APPLICANT_NAME_PREFIX").InnerText);
                        cCorr_State_Other = oXMLINDIVIDUALKYC.SelectSingleNode("OTHER_THAN_INDIA").InnerText;
                        cCorr_State_Other = oXMLINDIVIDUALKYC.SelectSingleNode("TIN").InnerText;
                        cCorr_State_Other = oXMLINDIVIDUALKYC.SelectSingleNode("COUNTRY_BIRTH").InnerText;
                        cCorr_State_Other = oXMLINDIVIDUALKYC.SelectSingleNode("CITY_OF_BIRTH").InnerText;
                    }

                    // Both procedures receive the add-user value built in Post from the RegId. It
                    // is the same value that the duplicate checks above and InsertDocuments search
                    // by.
                    if (isTrading)
                        cmd.Parameters.AddWithValue("@AddUser", cADD_USER);
                    if (isCDSL)
                        cmd2.Parameters.AddWithValue("@ADDUSER", cADD_USER);
                    // Cleared so that a success leaves no stale text. Each procedure that runs
                    // then overwrites it with its error output, even when that output is empty.
                    cOutErrorMsg = "";
                    // The trading procedure reports through two output parameters, and a size of
                    // -1 makes @cErrorMsg varchar(max). A false @lSuccess rolls back and returns
                    // before the CDSL procedure is attempted. A NULL @lSuccess makes
                    // Convert.ToBoolean throw, which leads to the catch.
                    if (isTrading)
                    {
                        SqlParameter oSuccess = new SqlParameter("@lSuccess", SqlDbType.Bit) { Direction = ParameterDirection.Output };
                        cmd.Parameters.Add(oSuccess);
                        SqlParameter oErrMsg = new SqlParameter("@cErrorMsg", SqlDbType.VarChar, -1) { Direction = ParameterDirection.Output };
                        cmd.Parameters.Add(oErrMsg);
                        cmd.ExecuteNonQuery();
                        cOutErrorMsg = oErrMsg.Value.ToString();
                        var lSuccess = Convert.ToBoolean(oSuccess.Value);
                        if (lSuccess == false)
                        {
                            tnx.Rollback();
                            return false;
                        }
                    }

                    // The CDSL procedure runs second in the same transaction, so its failure also
                    // undoes the trading insert made just before it.
                    if (isCDSL)
                    {
                        SqlParameter oSuccess = new SqlParameter("@Success", SqlDbType.Bit) { Direction = ParameterDirection.Output };
                        cmd2.Parameters.Add(oSuccess);
                        SqlParameter oErrMsg = new SqlParameter("@ErrorMsg", SqlDbType.VarChar, -1) { Direction = ParameterDirection.Output };
                        cmd2.Parameters.Add(oErrMsg);
                        cmd2.ExecuteNonQuery();
                        cOutErrorMsg = oErrMsg.Value.ToString();
                        var lSuccess = Convert.ToBoolean(oSuccess.Value);
                        if (lSuccess == false)
                        {
                            tnx.Rollback();
                            return false;
                        }
                    }
                    // Commit is reached only when every procedure that ran succeeded. If both
                    // flags are false here, nothing was executed and the method still returns
                    // true.
                    tnx.Commit();
                    return true;
                }
                catch (Exception ex)
                {
                    // Any exception from the XML reads, date parsing or the procedures ends here,
                    // and its message becomes the failure text.
                    cOutErrorMsg = ex.Message;
                    // Rollback is wrapped in its own try because it can itself throw, for instance
                    // when the connection has failed. The original message is kept either way.
                    try
                    {
                        tnx.Rollback();
                    }
                    catch (Exception)
                    {
                    }
                    return false;
                }

            }

        }

        /// <summary>
        /// Stores each child of FORM/DOCUMENTS as an image record and, for a CDSL signature, also
        /// as the BoMast image. It relies on isTrading and isCDSL as InsertData left them on this
        /// instance, and on the DLMAST row carrying this add-user value. Each document is written
        /// separately without a transaction, so a failure returns false with cOutErrorMsg set while
        /// earlier documents stay stored.
        /// </summary>
        private bool InsertDocuments(XmlNode parent, string cADD_USER)
        {
            string cUcc = "";
            // Subcd from the first DLMAST row with this add-user value becomes the UCC for every
            // image. Without trading, or with no such row, it stays empty.
            if (isTrading)
            {
                DataTable dtTMan = new DataTable();
                using (SqlCommand cmd = new SqlCommand("SELECT Subcd FROM " + ssFunctions.GetDbTableName("DLMAST") + " WHERE [ADD_USER] = @cADDUSER", ssConnApp.oApp.oDbEngine.oConnection))
                {
                    cmd.Parameters.AddWithValue("@cADDUSER", cADD_USER);
                    SqlDataAdapter daTman = new SqlDataAdapter(cmd);
                    daTman.Fill(dtTMan);
                }
                if (dtTMan.Rows.Count > 0)
                {
                    cUcc = dtTMan.Rows[0]["Subcd"].ToString();
                }
            }

            foreach (XmlNode xn in parent.ChildNodes)
            {
                // Each child must carry PAN, DOCUMENT, DOCUMENTTYPE, DOCUMENTDATE and
                // DOCUMENTIMAGES elements. A missing one throws here, outside the try below, so
                // the exception leaves this method and Post as well.
                string cPan = xn.SelectSingleNode("PAN").InnerText;
                string cDocument = xn.SelectSingleNode("DOCUMENT").InnerText;
                string cDocType = xn.SelectSingleNode("DOCUMENTTYPE").InnerText;
                string cDate = xn.SelectSingleNode("DOCUMENTDATE").InnerText;
                string cBase64 = xn.SelectSingleNode("DOCUMENTIMAGES").InnerText;
                
                // DOCUMENTTYPE supplies both the description, with underscores turned into spaces,
                // and the file name, with spaces removed. For example, "PAN_CARD" gives
                // description "PAN CARD" and file name "PAN_CARD.JPG".
                string cDocTypeWithSpace = cDocType.Replace("_", " ");
                string cImgFileName = cDocType.Replace(" ", "") + ".JPG";

                // DOCUMENTIMAGES is Base64, and invalid input throws FormatException before the
                // try block. The decoded bytes are turned into a string with Encoding.Default, the
                // process's default code page, and that string is what both the procedure and the
                // BoMast update receive.
                byte[] data = Convert.FromBase64String(cBase64);
                string decodedString = Encoding.Default.GetString(data);
                var cmd = new SqlCommand(oApp.cDbName + ".api.sp_InsertClientImage", oApp.oDbEngine.oConnection);
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@cUcc", cUcc);
                cmd.Parameters.AddWithValue("@cSegment", "CM");
                // The order of these checks matters: a SIGNATURE type gets "SIG" even when
                // DOCUMENT is "PDF", other PDFs get "MISC", and everything else gets "KYC".
                if (cDocType.Trim() == "SIGNATURE")
                {
                    cmd.Parameters.AddWithValue("@cCategory", "SIG");
                }
                else if(cDocument == "PDF")
                {
                    cmd.Parameters.AddWithValue("@cCategory", "MISC");
                }
                else
                {
                    cmd.Parameters.AddWithValue("@cCategory", "KYC");
                }
                // PDF documents drop the .JPG suffix, keep the bare type name, and add @FileType
                // "File"; images send no @FileType.
                if(cDocument == "PDF")
                {
                    cImgFileName = cDocType.Replace(" ", "");
                    cmd.Parameters.AddWithValue("@FileType", "File");
                }
                cmd.Parameters.AddWithValue("@cDescr", cDocTypeWithSpace);
                cmd.Parameters.AddWithValue("@cNotes", "Imported from Cazaayan API");
                cmd.Parameters.AddWithValue("@cImgFileName", cImgFileName);
                cmd.Parameters.AddWithValue("@cImg", decodedString);
                try
                {
                    // The image procedure runs only when isTrading is true; otherwise the command
                    // built above is discarded. A false @lSuccess returns at once with the error
                    // output, and later documents are not processed.
                    if (isTrading)
                    {
                        SqlParameter oSuccess = new SqlParameter("@lSuccess", SqlDbType.Bit) { Direction = ParameterDirection.Output };
                        cmd.Parameters.Add(oSuccess);
                        SqlParameter oErrMsg = new SqlParameter("@cErrorMsg", SqlDbType.VarChar, -1) { Direction = ParameterDirection.Output };
                        cmd.Parameters.Add(oErrMsg);
                        cmd.ExecuteNonQuery();
                        var lSuccess = Convert.ToBoolean(oSuccess.Value);
                        cOutErrorMsg = "";
                        if (lSuccess == false)
                        {
                            cOutErrorMsg = oErrMsg.Value.ToString();
                            return false;
                        }
                    }
                    // For CDSL, the signature image is also written into BoMast's Img column for
                    // the rows with this add-user value. This runs after, and independently of,
                    // the image procedure.
                    if (cDocType.Trim() == "SIGNATURE" && isCDSL)
                    {
                        using (SqlCommand cmd1 = new SqlCommand(@"UPDATE " + ssFunctions.GetDbTableName("BoMast") + " SET Img = @Img WHERE ADDUSER = @ADDUSER", oApp.oDbEngine.oConnection))
                        {
                            cmd1.Parameters.AddWithValue("@Img", decodedString);
                            cmd1.Parameters.AddWithValue("@ADDUSER", cADD_USER);
                            cmd1.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception ex)
                {
                    cOutErrorMsg = ex.Message;
                    return false;
                }


            }
            return true;
        }

        /// <summary>
        /// Reports the outcome to the remote status endpoint as JSON: Post passes nStatus 1 on
        /// success and 0 on failure, together with a message and the PAN in cPan. When a status
        /// token is present, the request also carries that token and a terminal code, and the
        /// status is normalised so only 1 or 2 is sent. Returns OK for any 2xx reply and otherwise
        /// the remote code, with the status name in response.
        /// </summary>
        private HttpStatusCode Updatebackofficestatus(PostData oData, int nStatus, string cMessage, out string response)
        {
            string cApiURL = ssFunctions.GetKeyData("CAZAAYAN_EKYC_STSTUS_URL", "", 0);
            EKycRequestParam oEKycReqData = new EKycRequestParam()
            {
                RegistrationID = oData.RegId,
                Status = nStatus,
                Message = cMessage,
                Panno = cPan
            };
            // With a status token, the first request object is replaced entirely. Any status other
            // than 1 becomes 2, so Post's failure value 0 goes out as 2; without a token it goes
            // out as 0.
            if (!string.IsNullOrEmpty(oData.StatusTokenId))
            {
                if (nStatus != 1)
                {
                    nStatus = 2;
                }
                // The terminal code is the same prefixed RegId that Post uses as the add-user
                // value.
                var terminalCode = "Caz" + oData.RegId;
                oEKycReqData = new EKycRequestParam()
                {
                    RegistrationID = oData.RegId,
                    TokenId = oData.StatusTokenId,
                    TerminalCode = terminalCode,
                    Status = nStatus,
                    Message = cMessage,
                    Panno = cPan
                };
            }

            // The JSON POST is waited on inside the using block so it completes before HttpClient
            // is disposed.
            Task<HttpResponseMessage> response1 = null;
            using (HttpClient client = new HttpClient())
            {
                response1 = client.PostAsJsonAsync(cApiURL, oEKycReqData);
                response1.Wait();
            }
            var oResponse = response1.Result;

            if (oResponse.IsSuccessStatusCode)
            {
                response = oResponse.StatusCode.ToString();
                return HttpStatusCode.OK;

            }
            else
            {
                response = oResponse.StatusCode.ToString();
                return oResponse.StatusCode;
            }

        }

        /// <summary>
        /// Translates an address- or identity-proof code from the incoming data into the value the
        /// trading procedure expects. With bIsKRA false it returns a text label, and with true a
        /// two-digit code; the proof type is compared by its enum name, "ADDPROOF" or "IDPROOF".
        /// Empty input, an unlisted code or any other proof type gives "". In this file it is
        /// called only with ADDPROOF.
        /// </summary>
        private string getDocumentCode(ssFunctions.kraMasterType PrfType, bool bIsKRA, string cCazPrfCode)
        {
            string cOutPrfCode = "";
            if (String.IsNullOrEmpty(cCazPrfCode))
                return "";
            if (!bIsKRA)
            {
                if (PrfType.ToString() == "ADDPROOF")
                {
                    switch (cCazPrfCode)
                    {
                        case "06":
                            cOutPrfCode = "Voter ID";
                            break;
                        case "01":
                            cOutPrfCode = "Passport";
                            break;
                        case "02":
                            cOutPrfCode = "Driving License";
                            break;
                        case "07":
                            cOutPrfCode = "Ration Card";
                            break;
                        case "09":
                            cOutPrfCode = "Telephone Bill";
                            break;
                        case "10":
                            cOutPrfCode = "Electricity Bill";
                            break;
                        case "03":
                            cOutPrfCode = "Bank Pass Book";
                            break;
                        case "31":
                            cOutPrfCode = "ADHAAR";
                            break;
                        default:
                            break;
                    }
                }
                if (PrfType.ToString() == "IDPROOF")
                {
                    switch (cCazPrfCode)
                    {
                        case "06":
                            cOutPrfCode = "Voter ID";
                            break;
                        case "01":
                            cOutPrfCode = "Passport";
                            break;
                        case "02":
                            cOutPrfCode = "Driving License";
                            break;
                        case "31":
                            cOutPrfCode = "ADHAAR";
                            break;
                        default:
                            break;
                    }
                }
            }
            else
            {
                // KRA address codes mostly keep their value, but "03" and "04" both map to "04".
                // This list also accepts codes such as "13" or "28" that the label list does not,
                // so those get a code but an empty label.
                if (PrfType.ToString() == "ADDPROOF")
                {
                    switch (cCazPrfCode)
                    {
                        case "06":
                            cOutPrfCode = "06";
                            break;
                        case "01":
                            cOutPrfCode = "01";
                            break;
                        case "02":
                            cOutPrfCode = "02";
                            break;
                        case "07":
                            cOutPrfCode = "07";
                            break;
                        case "09":
                            cOutPrfCode = "09";
                            break;
                        case "10":
                            cOutPrfCode = "10";
                            break;
                        case "03":
                            cOutPrfCode = "04";
                            break;
                        case "04":
                            cOutPrfCode = "04";
                            break;
                        case "31":
                            cOutPrfCode = "31";
                            break;
                        case "13":
                            cOutPrfCode = "13";
                            break;
                        case "08":
                            cOutPrfCode = "08";
                            break;
                        case "11":
                            cOutPrfCode = "11";
                            break;
                        case "14":
                            cOutPrfCode = "14";
                            break;
                        case "28":
                            cOutPrfCode = "28";
                            break;
                        case "23":
                            cOutPrfCode = "23";
                            break;
                        case "29":
                            cOutPrfCode = "29";
                            break;
                        default:
                            break;
                    }
                }
                // KRA identity codes are renumbered: "06"→"05", "01"→"03", "02"→"04", "31"→"02".
                if (PrfType.ToString() == "IDPROOF")
                {
                    switch (cCazPrfCode)
                    {
                        case "06":
                            cOutPrfCode = "05";
                            break;
                        case "01":
                            cOutPrfCode = "03";
                            break;
                        case "02":
                            cOutPrfCode = "04";
                            break;
                        case "31":
                            cOutPrfCode = "02";
                            break;
                        default:
                            break;
                    }
                }

            }
            return cOutPrfCode;
        }


        /// <summary>
        /// Turns the request value back into text under one of three options. "AES" decrypts Base64
        /// ciphertext with the Base64-decoded key, "Base64" only decodes, and "Without" returns the
        /// input. A null option means AES, a null buffer gives null, and an option outside the
        /// three gives "". Every AES failure returns null, while bad Base64 under the "Base64"
        /// option throws to the caller.
        /// </summary>
        public static string DecryptData(string aBuffer, string encryptionoption, string cDataKey = "")
        {
            string result = "";
            if (encryptionoption == null)
            {
                encryptionoption = "AES";
            }

            if (aBuffer == null)
            {
                return null;
            }

            if (encryptionoption.Equals("AES"))
            {
                try
                {
                    // Uses ECB mode with PKCS7 padding, so no IV is involved. The key must decode
                    // to 16, 24 or 32 bytes; otherwise setting Key throws and the catch returns
                    // null.
                    AesManaged tdes = new AesManaged();
                    tdes.Key = Convert.FromBase64String(cDataKey);
                    tdes.Mode = CipherMode.ECB;
                    tdes.Padding = PaddingMode.PKCS7;
                    ICryptoTransform crypt = tdes.CreateDecryptor();
                    // plainTextbytes holds the Base64-decoded ciphertext, and the decrypted bytes
                    // in cipherbytes are read as UTF-8.
                    byte[] plainTextbytes = Convert.FromBase64String(aBuffer);
                    byte[] cipherbytes = crypt.TransformFinalBlock(plainTextbytes, 0, plainTextbytes.Length);
                    string data = System.Text.Encoding.UTF8.GetString(cipherbytes);
                    result = data;
                }
                catch (Exception)
                {
                    return null;
                }
            }

            else if (encryptionoption.Equals("Base64"))
            {
                // The decoded bytes are read as ASCII, so any byte above 127 comes out as '?'.
                byte[] plainByte = Convert.FromBase64String(aBuffer);
                System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
                result = encoding.GetString(plainByte, 0, plainByte.Length);
            }

            else if (encryptionoption.Equals("Without"))
            {
                result = aBuffer;
            }

            return result;

        }



        /// <summary>
        /// Runs one import for a RegId: downloads the client data XML and inserts it, downloads the
        /// document XML and stores the documents, then reports success upstream. It stops at the
        /// first failed download with the remote status, and at the first failed insert with 400
        /// after reporting the failure upstream. Get(string) also calls it directly.
        /// </summary>
        [HttpPost]
        public HttpResponseMessage Post([FromBody] PostData oData)
        {
            // A missing body or empty RegId is rejected before any remote call.
            if (oData == null || string.IsNullOrEmpty(oData.RegId))
            {
                return Request.CreateResponse(HttpStatusCode.BadRequest, $"You must provide RegId as post data.");
            }

            // The add-user value is the RegId with a fixed prefix. The insert methods pass it to
            // the procedures and search existing records by it.
            string cADD_USER = "Caz" + oData.RegId;

            string cResponse = "";
            // Any non-OK result from the data download goes straight back to the client with its
            // message, and nothing is reported upstream.
            var ret = DownloadXMLData(oData, xmlType.Data, out cResponse);
            if (ret != HttpStatusCode.OK)
            {
                return Request.CreateResponse(ret, cResponse);
            }

            // The latest data payload overwrites BOdata.xml in the log folder. Get(string) creates
            // that folder, so a direct POST relies on it already existing.
            File.WriteAllText(cFolderPath + "\\BOdata.xml", cResponse);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(cResponse);
            XmlNode oXMLE;
            // The payload must have a CLIENTDATA root with a FORM child carrying a CODE attribute;
            // otherwise the null node or attribute throws here.
            oXMLE = doc.DocumentElement.SelectSingleNode(@"/CLIENTDATA/FORM");
            var cRegNo = oXMLE.Attributes["CODE"].Value;

            // Only the first FORM/ROW is imported. When there is none, or it is empty, the data
            // step is skipped and the flags keep their initial false values, so InsertDocuments
            // then stores nothing.
            oXMLE = doc.DocumentElement.SelectSingleNode(@"/CLIENTDATA/FORM/ROW");
            if (oXMLE != null && oXMLE.HasChildNodes)
            {
                bool lValid = InsertData(oXMLE, cADD_USER);
                if (!lValid)
                {
                    File.AppendAllText(cFolderPath + "\\" + "APIStatusLog.txt", "RegId : " + oData.RegId + ", Stutus : " + cOutErrorMsg + Environment.NewLine);
                    // Failure is reported upstream with status 0, and the client receives 400
                    // whatever that report returns.
                    ret = Updatebackofficestatus(oData, 0, "Failure : " + cOutErrorMsg, out cResponse);
                    return Request.CreateResponse(HttpStatusCode.BadRequest, $"Failure : " + cOutErrorMsg);
                }
            }

            // The document step runs only after the data step succeeded or was skipped.
            cResponse = "";
            ret = DownloadXMLData(oData, xmlType.Document, out cResponse);
            if (ret != HttpStatusCode.OK)
            {
                return Request.CreateResponse(ret, cResponse);
            }

            // The document payload is saved to BOdoc.xml, replacing the previous copy.
            File.WriteAllText(cFolderPath + "\\BOdoc.xml", cResponse);
            doc = new XmlDocument();
            doc.LoadXml(cResponse);

            oXMLE = doc.DocumentElement.SelectSingleNode(@"/CLIENTDATA/FORM");
            cRegNo = oXMLE.Attributes["CODE"].Value;

            // Documents live under FORM/DOCUMENTS. With none present, the import still goes on to
            // report success.
            oXMLE = doc.DocumentElement.SelectSingleNode(@"/CLIENTDATA/FORM/DOCUMENTS");
            if (oXMLE != null && oXMLE.HasChildNodes)
            {
                bool lValid = InsertDocuments(oXMLE, cADD_USER);
                if (!lValid)
                {
                    File.AppendAllText(cFolderPath + "\\" + "APIStatusLog.txt", "RegId : " + oData.RegId + ", Stutus : " + cOutErrorMsg + Environment.NewLine);
                    ret = Updatebackofficestatus(oData, 0, "Failure : " + cOutErrorMsg, out cResponse);
                    return Request.CreateResponse(HttpStatusCode.BadRequest, $"Failure : " + cOutErrorMsg);

                }
            }

            // Success is reported only after both steps. A non-OK status from this report becomes
            // the client's response, even though the data is already committed.
            ret = Updatebackofficestatus(oData, 1, "Record imported Successfully in SharePro", out cResponse);
            if (ret != HttpStatusCode.OK)
            {
                return Request.CreateResponse(ret, cResponse);
            }

            return Request.CreateResponse(HttpStatusCode.OK, $"Success");
        }

        /// <summary>
        /// PUT is not served and always answers 501.
        /// </summary>
        [HttpPut]
        public HttpResponseMessage Put(int id, [FromBody]string value)
        {
            return Request.CreateResponse(HttpStatusCode.NotImplemented, "This feature temporarily unavailable.");
        }

        /// <summary>
        /// DELETE is not served and always answers 501.
        /// </summary>
        [HttpDelete]
        public HttpResponseMessage Delete(int id)
        {
            return Request.CreateResponse(HttpStatusCode.NotImplemented, "This feature temporarily unavailable.");
        }

        /// <summary>
        /// Selects which payload DownloadXMLData fetches and which token it uses for the request.
        /// </summary>
        private enum xmlType
        {
            Data = 0,
            Document = 1
        }
    }
}
