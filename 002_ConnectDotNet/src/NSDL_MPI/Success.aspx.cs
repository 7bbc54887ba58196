/*
 * Handles the JSON response an outside service posts to this page for a pledge request. It logs
 * the body and headers, checks the signature against the data stored for the order, and on success
 * turns the response into pledge batch rows. Page_Load drives the flow: it sets up the session
 * context, appends each step to resdata.txt, records the call in WWREQUESTLOG, then reads the
 * MPIAPIOrders row keyed by the requestReference header. UpdateData runs under a shared lock,
 * inserts PLEDGEBATCH rows and only then marks the order done. setMsg shows each outcome on the
 * page and writes it to the log.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System;
using System.Data.SqlClient;
using System.IO;

namespace Connect_DotNet.NSDL_MPI
{
    public class Success : System.Web.UI.Page
    {
        /// <summary>
        /// Type tags for JsonToString: an empty value comes back as "0" for Int, Double and
        /// Boolean, and as "" for String or any other tag.
        /// </summary>
        public const string TypeString = "String";
        public const string TypeInt = "Int";
        public const string TypeDouble = "Double";
        public const string TypeBoolean = "Boolean";

        protected System.Web.UI.HtmlControls.HtmlGenericControl divLoading;
        protected System.Web.UI.HtmlControls.HtmlGenericControl divMsg;
        protected System.Web.UI.HtmlControls.HtmlAnchor btnhBack;
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        /// <summary>
        /// Default log folder, used only when the INI file gives no logPath.
        /// </summary>
        private string cFolderPath = @"C:\MPI_Log";
        /// <summary>
        /// Static, so every request handled by this application domain shares it, and UpdateData
        /// runs for one response at a time within the process.
        /// </summary>
        private static readonly object oUpdateLock = new object();

        protected void Page_Load(object sender, EventArgs e)
        {
            // a call from the outside service: this session's context (as commonPageClass makes it)
            CommonFunctions.NewSessionVars(Convert.ToString(Session["connectSessionid"]));
            // The INI path is relative, so it resolves against whatever base folder INIFile uses.
            // A blank or missing logPath keeps the default folder.
            INIFile oini = new INIFile(@"shrdbms_web.ini");
            string locLogPath = oini.Read("NSDLMPI", "logPath").Trim();
            if (!string.IsNullOrEmpty(locLogPath))
                cFolderPath = locLogPath;

            // The folder has to exist before the first File.AppendAllText, which creates the file
            // but not its folder.
            if (!Directory.Exists(cFolderPath))
            {
                DirectoryInfo di = Directory.CreateDirectory(cFolderPath);
            }

            string cReqData = "";
            // The whole body is read once into a string, because it is both logged and parsed
            // below.
            using (StreamReader receiveStream = new StreamReader(Request.InputStream))
            {
                cReqData = receiveStream.ReadToEnd();
            }

            // Every step appends to the same resdata.txt. Each call ends with the dashed separator
            // line written at the end of Page_Load.
            File.AppendAllText(cFolderPath + @"\resdata.txt", "Date Time: " + garvaNor.ssFunctions.GetServerDateTime(false) + Environment.NewLine);
            File.AppendAllText(cFolderPath + @"\resdata.txt", cReqData + Environment.NewLine);

            // All seven values come from HTTP headers, not from the JSON body. A missing header
            // gives null, which the concatenations below write as an empty string.
            string transactionType = Request.Headers["transactionType"];
            string requestor = Request.Headers["requestor"];
            string requestorId = Request.Headers["requestorId"];
            string requestReference = Request.Headers["requestReference"];
            string channel = Request.Headers["channel"];
            string requestTime = Request.Headers["requestTime"];
            string digitalSignature = Request.Headers["digitalSignature"];

            string headers = "transactionType: " + transactionType + Environment.NewLine;
            headers += "channel: " + channel + Environment.NewLine;
            headers += "requestor: " + requestor + Environment.NewLine;
            headers += "requestorId: " + requestorId + Environment.NewLine;
            headers += "requestReference: " + requestReference + Environment.NewLine;
            headers += "digitalSignature: " + digitalSignature + Environment.NewLine;
            headers += "requestTime: " + requestTime + Environment.NewLine;
            File.AppendAllText(cFolderPath + @"\resdata.txt",headers);

            try
            {
                // An empty body parses to null, and a malformed body throws. In either case the
                // first indexer below ends in the catch with the 'Data not accepted' message,
                // after the raw request has already been saved.
                dynamic jResponse = JsonConvert.DeserializeObject<dynamic>(cReqData);
                

                // The request is written to WWREQUESTLOG before any field is read, so even a
                // response that fails later leaves a record.
                SaveRequestToWWREQUESTLOG(requestReference,headers, cReqData);

                string transactionRefNo = JsonToString(jResponse["transactionRefNo"]);
                string transactionstatus = JsonToString(jResponse["status"]);
                string transactiondesc = JsonToString(jResponse["description"]);
                // Both the 'brokerOrdrNo' and the 'brokerOrderNo' spellings are accepted; the
                // second is tried only when the first is missing or empty.
                string brokerOrdrNo = JsonToString(jResponse["orderDtls"]["brokerOrdrNo"]);
                if (string.IsNullOrEmpty(brokerOrdrNo))
                {
                    brokerOrdrNo = JsonToString(jResponse["orderDtls"]["brokerOrderNo"]);
                }

                File.AppendAllText(cFolderPath + @"\resdata.txt", "transactionRefNo: " + transactionRefNo + Environment.NewLine);
                File.AppendAllText(cFolderPath + @"\resdata.txt", "brokerOrdrNo: " + brokerOrdrNo + Environment.NewLine);
                File.AppendAllText(cFolderPath + @"\resdata.txt", "transactionstatus: " + transactionstatus + " - "+ transactiondesc + Environment.NewLine);


                // A reference counts as new unless its stored status reads "True", which is what a
                // row marked done by UpdateData (status=1) is compared against. A reference with
                // no row also counts as new.
                bool isNewRequest =
                    ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(
                        "select status from " + ssApp.oApp.SessionVars.cDbName + "..MPIAPIOrders where requestReference=@requestReference"
                        , new System.Collections.Generic.Dictionary<string, object> { { "@requestReference", requestReference } }
                        ) != "True";

                // The stored digitalSignature is read but not used below. The check at the next
                // step compares SignData with the signature from the header.
                string encSignature = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(
                        "select digitalSignature from " + ssApp.oApp.SessionVars.cDbName + "..MPIAPIOrders where requestReference=@requestReference"
                        , new System.Collections.Generic.Dictionary<string, object> { { "@requestReference", requestReference } }
                        );

                string toSgnData = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(
                        "select SignData from " + ssApp.oApp.SessionVars.cDbName + "..MPIAPIOrders where requestReference=@requestReference"
                        , new System.Collections.Generic.Dictionary<string, object> { { "@requestReference", requestReference } }
                        );

                // The result decides the path: only a true result leads to database writes, and a
                // false one only logs whether the stored order fields match.
                bool blnMatchedsgn =  DSCSigner.isDecrypt(toSgnData, digitalSignature);

                if (!blnMatchedsgn)
                {
                    // there was an error...
                    setMsg("Error: Uanble to Decryptd Signature! Signature not Match!");

                    // The data match is only logged. It does not change blnMatchedsgn, so a failed
                    // signature still ends at the 'Signature and Data not Match' message.
                    bool blnDataMatched = isDataMatched(requestReference.Trim(), requestorId.Trim(), brokerOrdrNo.Trim());

                    if (blnDataMatched) File.AppendAllText(cFolderPath + @"\resdata.txt", "Data Match successfuly" + Environment.NewLine);
                }
                else
                {
                    File.AppendAllText(cFolderPath + @"\resdata.txt", "Signature Decryptd and Match successfuly" + Environment.NewLine);
                }



                // Checks run in this order: status, then duplicate, then signature. Each later
                // setMsg overwrites the page text from an earlier one, so a signature error shown
                // above is replaced by the status error here.
                if (transactionstatus != "00") // if not transaction accepted
                {
                    setMsg("Error: NSDL transaction status, " + transactionstatus + " - "+ transactiondesc);
                    return;
                }

                // Stops a repeated response for an order that is already done before any row is
                // inserted. UpdateData repeats this check under its lock.
                if (!isNewRequest)
                {
                    setMsg("Error: Something went to wrong, Data Already Exist!");
                    return;
                }

                if (blnMatchedsgn)
                {
                    // A false result covers both an order finished meanwhile by another response
                    // and any database error inside UpdateData.
                    bool isUpdate = UpdateData(requestReference, transactionRefNo, cReqData);

                    if (isUpdate)
                    {
                        // The session id saved with the order is put back into Session so that the
                        // Back link to pledgeSetup.aspx opens in the context that started the
                        // request.
                        string sessionid = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(
                                "select sessionid from " + ssApp.oApp.SessionVars.cDbName + "..MPIAPIOrders where requestReference=@requestReference"
                                , new System.Collections.Generic.Dictionary<string, object> { { "@requestReference", requestReference } }
                                );
                        setMsg("Your MPI request [ Reff : " + requestReference + " ] submited successfuly");
                        Session["connectSessionid"] = sessionid;
                        btnhBack.HRef = "pledgeSetup.aspx";
                    }
                    else
                    {
                        setMsg("Error: Something went to wrong, Unable to Update Data in SharePro!");
                    }
                }
                else
                {
                    setMsg("Error: Signature and Data not Match!");
                }
            }
            catch (Exception exc)
            {
                setMsg("Error: Something went to wrong, Data not accepted!");
            }
            File.AppendAllText(cFolderPath + @"\resdata.txt", "------------------------------------------------------------------------------------------------" + Environment.NewLine);
        }
        /// <summary>
        /// Adds one row to WWREQUESTLOG holding the raw body with the header block appended after a
        /// ' #### headers : ' marker. It tags the row with a fixed browser and script name.
        /// </summary>
        private void SaveRequestToWWREQUESTLOG(string requestReference, string headers, string reqdata)
        {
            string remoteAddr = "";
            // Takes the forwarded-for header first, then REMOTE_ADDR, and falls back to an empty
            // string so the column never receives null.
            remoteAddr = Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (string.IsNullOrEmpty(remoteAddr)) remoteAddr = Request.ServerVariables["REMOTE_ADDR"];
            if (string.IsNullOrEmpty(remoteAddr)) remoteAddr = string.Empty;


            string cBrowser = "NSDLMPI";
            string script = "NSDL-MPIalert";

            garvaNor.ssDataFilter oDataFilter = new garvaNor.ssDataFilter();
            oDataFilter.TableName = "WWREQUESTLOG";
            // The always-false filter loads no rows, only the table shape, so ssAppendBlank starts
            // a single new row.
            oDataFilter.AddWhere("1=2");

            garvaNor.ssDataTable oDt = oDataFilter.getDataTable(true); // here 'true' enables user interface lock, without 'true' there is no lock engaged
            oDt.ssAppendBlank();
            oDt.ssReplace("time", garvaNor.ssFunctions.GetServerDateTime(false));
            oDt.ssReplace("ReqId",requestReference);
            oDt.ssReplace("script", script);
            oDt.ssReplace("remoteaddr", remoteAddr);
            oDt.ssReplace("reqdata", reqdata + " #### headers : "+ headers);
            oDt.ssReplace("browser", cBrowser);
            try
            {
                // A failed insert is swallowed, so logging never stops the response from being
                // processed.
                oDt.ssUpdate();
            }
            catch (Exception exc)
            {
            }

        }
        /// <summary>
        /// Shows the Back link and hides the loading panel. It HTML-encodes the message so that
        /// response text such as the description appears as text, then logs the message.
        /// </summary>
        private void setMsg(string cMsg)
        {
            btnhBack.Visible = true;
            divLoading.Visible = false;
            divMsg.InnerHtml = System.Web.HttpUtility.HtmlEncode(cMsg);
            File.AppendAllText(cFolderPath + @"\resdata.txt", cMsg + Environment.NewLine);
        }

        /// <summary>
        /// Returns true only when every kept security was inserted and the order row was marked.
        /// Inserts are written one by one without a transaction; the catch removes them by
        /// BO_Batch.
        /// </summary>
        private bool UpdateData(string requestReference, string transactionRefNo, string jTransResp)
        {
            // The lock covers the whole try/catch, so the re-check, the inserts, the status update
            // and any cleanup run as one step per process.
            lock (oUpdateLock)
            try
            {                
                // Re-checking under the lock stops two responses for the same reference, checked
                // as new in Page_Load, from both inserting rows.
                if (ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(
                        "select status from " + ssApp.oApp.SessionVars.cDbName + "..MPIAPIOrders where requestReference=@requestReference"
                        , new System.Collections.Generic.Dictionary<string, object> { { "@requestReference", requestReference } }
                        ) == "True") return false;

                // "requestTime": "2023-12-07T11:03:12",

                var requestTime = System.Text.RegularExpressions.Regex.Replace(
                    ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(
                            "select requestTime from " + ssApp.oApp.SessionVars.cDbName + "..MPIAPIOrders where requestReference=@requestReference"
                            , new System.Collections.Generic.Dictionary<string, object> { { "@requestReference", requestReference } }
                            )
                    , @"(^.+)T.+$", "$1");

                // Each order field is read by its own query. Any field with no value is passed to
                // the insert as returned.
                var pledgeeDpCode = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(
                        "select pledgeeDpCode from " + ssApp.oApp.SessionVars.cDbName + "..MPIAPIOrders where requestReference=@requestReference"
                        , new System.Collections.Generic.Dictionary<string, object> { { "@requestReference", requestReference } }
                        );

                var pledgeeClientId = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(
                        "select pledgeeClientId from " + ssApp.oApp.SessionVars.cDbName + "..MPIAPIOrders where requestReference=@requestReference"
                        , new System.Collections.Generic.Dictionary<string, object> { { "@requestReference", requestReference } }
                        );
                // The pledgee's CODE comes from DPACMAST by matching both its DP code and its
                // client id taken from the order.
                var pledgeeCode = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(
                        "select CODE from " + ssApp.oApp.SessionVars.cDbName + "..DPACMAST where DPCODE=@pledgeeDpCode and  clientid=@pledgeeClientId"
                        , new System.Collections.Generic.Dictionary<string, object> { { "@pledgeeDpCode", pledgeeDpCode }, { "@pledgeeClientId", pledgeeClientId } }
                        );
                
                var pledgorSubCd = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(
                        "select subcd from " + ssApp.oApp.SessionVars.cDbName + "..MPIAPIOrders where requestReference=@requestReference"
                        , new System.Collections.Generic.Dictionary<string, object> { { "@requestReference", requestReference } }
                        );


                var pledgorDpCode = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(
                        "select pledgorDpCode from " + ssApp.oApp.SessionVars.cDbName + "..MPIAPIOrders where requestReference=@requestReference"
                        , new System.Collections.Generic.Dictionary<string, object> { { "@requestReference", requestReference } }
                        );
                var pledgorClientId = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(
                        "select pledgorClientId from " + ssApp.oApp.SessionVars.cDbName + "..MPIAPIOrders where requestReference=@requestReference"
                        , new System.Collections.Generic.Dictionary<string, object> { { "@requestReference", requestReference } }
                        );

                var pledgorCmId = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(
                        "select cmId from " + ssApp.oApp.SessionVars.cDbName + "..MPIAPIOrders where requestReference=@requestReference"
                        , new System.Collections.Generic.Dictionary<string, object> { { "@requestReference", requestReference } }
                        );

                var pledgorTmId = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(
                        "select tmId from " + ssApp.oApp.SessionVars.cDbName + "..MPIAPIOrders where requestReference=@requestReference"
                        , new System.Collections.Generic.Dictionary<string, object> { { "@requestReference", requestReference } }
                        );


                // The response string is parsed again here. Each entry of orderDtls.secDtls yields
                // one PLEDGEBATCH row.
                dynamic jResponse = JsonConvert.DeserializeObject<dynamic>(jTransResp);

                //Savepledgebatch
                foreach (dynamic json in jResponse.orderDtls.secDtls)
                {
                    var pledgeStatus = Convert.ToString(json["pledgeStatus"]);

                    // Entries whose pledgeStatus is "13" get no row and draw no new IntRefNo. If
                    // every entry is skipped, the order is still marked done below.
                    if (pledgeStatus == "13") continue;

                    // A fresh internal reference is taken for each row before its ISIN lookup and
                    // insert.
                    var fIntRefNo = GetNewIntRefNo();

                    var fisincd = Convert.ToString(json["isin"]);
                    var fitemcd = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(
                        "select ITEMCD from " + ssApp.oApp.SessionVars.cDbName + "..ISINMAST where ISINCD=@ISINCD"
                        , new System.Collections.Generic.Dictionary<string, object> { { "@ISINCD", fisincd } }
                        );
                    // The quantity string is turned into a decimal string with three places, so
                    // "061400" is inserted as "061.400".
                    var fqty = getQuantity(Convert.ToString(json["quantity"]));


                    string strSql = "INSERT INTO " + ssApp.oApp.SessionVars.cDbName + "..PLEDGEBATCH " +
                        " (BO_Batch,TypeOfPldg,PldgStatus,TYPE,SLIPDT,CODE,SUBCD,DPCODE,CLIENTID,ITEMCD,ISINCD,QTY,REF,REMARKS,PledgSegId,CMID,TMID" +
                        ",IntRefNo,ADD_USER,ADD_APPLICATION" +
                        ") " +

                        " VALUES " +

                        "(@BO_Batch,@TypeOfPldg,@PldgStatus,@TYPE,@SLIPDT,@CODE,@SUBCD,@DPCODE,@CLIENTID,@ITEMCD,@ISINCD,@QTY,@REF,@REMARKS,@PledgSegId,@CMID,@TMID" +
                        ",@IntRefNo,@ADD_USER,@ADD_APPLICATION" +
                        ")";


                    // Inserts use the ssConnApp connection, while the lookups above go through the
                    // session's engine.
                    SqlCommand cmdInsert = new SqlCommand(strSql, ssConnApp.oApp.oDbEngine.oConnection);
                    cmdInsert.Parameters.AddWithValue("@BO_Batch", requestReference);
                    cmdInsert.Parameters.AddWithValue("@TypeOfPldg", "PLEDGE");
                    cmdInsert.Parameters.AddWithValue("@PldgStatus", "PENDING");
                    cmdInsert.Parameters.AddWithValue("@TYPE", "OT");
                    cmdInsert.Parameters.AddWithValue("@SLIPDT", requestTime);
                    cmdInsert.Parameters.AddWithValue("@CODE", pledgeeCode);
                    cmdInsert.Parameters.AddWithValue("@SUBCD", pledgorSubCd);
                    cmdInsert.Parameters.AddWithValue("@DPCODE", pledgorDpCode);
                    cmdInsert.Parameters.AddWithValue("@CLIENTID", pledgorClientId);
                    cmdInsert.Parameters.AddWithValue("@ITEMCD", fitemcd);
                    cmdInsert.Parameters.AddWithValue("@ISINCD", fisincd);
                    cmdInsert.Parameters.AddWithValue("@QTY", fqty);
                    cmdInsert.Parameters.AddWithValue("@REF", transactionRefNo);
                    cmdInsert.Parameters.AddWithValue("@REMARKS", "NSDL-MPIAPI");
                    cmdInsert.Parameters.AddWithValue("@PledgSegId", "AL");
                    cmdInsert.Parameters.AddWithValue("@CMID", pledgorCmId);
                    cmdInsert.Parameters.AddWithValue("@TMID", pledgorTmId);
                    cmdInsert.Parameters.AddWithValue("@IntRefNo", fIntRefNo);
                    cmdInsert.Parameters.AddWithValue("@ADD_USER", "MPI");
                    cmdInsert.Parameters.AddWithValue("@ADD_APPLICATION", "SharePro@NSDL-MPIAPI");
                    cmdInsert.ExecuteNonQuery();
                }


                // The order is marked done only after all inserts succeed. An exception earlier
                // leaves its status unset, so a later response can retry.
                string strUpdate =
                    "Update " + ssApp.oApp.SessionVars.cDbName + "..MPIAPIOrders "+
                    " set status=1, transactionRefNo=@transactionRefNo, jTransResp=@jTransResp " +
                    " where requestReference=@requestReference";

                SqlCommand cmdUpdate = new SqlCommand(strUpdate, ssConnApp.oApp.oDbEngine.oConnection);
                cmdUpdate.Parameters.AddWithValue("@transactionRefNo", transactionRefNo);
                cmdUpdate.Parameters.AddWithValue("@jTransResp", jTransResp);
                cmdUpdate.Parameters.AddWithValue("@requestReference", requestReference);
                
                cmdUpdate.ExecuteNonQuery();

                return true;
            }
            catch (Exception e)
            {
                // The order stays unsaved, so the securities saved before the failure go too, and a
                // repeated response saves each once.
                SqlCommand cmdUndo = new SqlCommand("delete from " + ssApp.oApp.SessionVars.cDbName + "..PLEDGEBATCH where BO_Batch=@BO_Batch and REMARKS='NSDL-MPIAPI'", ssConnApp.oApp.oDbEngine.oConnection);
                cmdUndo.Parameters.AddWithValue("@BO_Batch", requestReference);
                cmdUndo.ExecuteNonQuery();
                // The exception is logged and turned into false, so Page_Load shows its
                // update-failed message instead of the generic one.
                File.AppendAllText(cFolderPath + @"\resdata.txt", "UpdateData error: " + e.ToString() + Environment.NewLine);
                return false;
            }
        }

        /// <summary>
        /// Convert.ToString gives "" for a null or missing token, and the type tag then picks the
        /// empty default. Page_Load always uses the String tag.
        /// </summary>
        private string JsonToString(JValue jValue, string cType = TypeString)
        {
            string cRet = Convert.ToString(jValue);
            if (string.IsNullOrEmpty(cRet))
            {
                if (cType == TypeInt | cType == TypeDouble | cType == TypeBoolean)
                {
                    cRet = "0";
                }
                else
                {
                    cRet = "";
                }
            }
            return cRet;
        }
        private string getQuantity(string quantity)
        {
            //"quantity": "061400",
            string retqty = System.Text.RegularExpressions.Regex.Replace(quantity, @"(^.*)(\d{3})$", "$1.$2");
            // Strings of three or fewer digits have no leading part, so each gets zeros: "400"
            // becomes "0.400", "40" becomes "0.040" and "4" becomes "0.004". A string that matches
            // no rule comes back unchanged.
            if (System.Text.RegularExpressions.Regex.Match(quantity, @"^\d{3}$").Success)
            {
                retqty = System.Text.RegularExpressions.Regex.Replace(quantity, @"^(\d{3})$", "0.$1");
            }
            else if (System.Text.RegularExpressions.Regex.Match(quantity, @"^\d{2}$").Success)
            {
                retqty = System.Text.RegularExpressions.Regex.Replace(quantity, @"^(\d{2})$", "0.0$1");
            }
            else if (System.Text.RegularExpressions.Regex.Match(quantity, @"^\d$").Success)
            {
                retqty = System.Text.RegularExpressions.Regex.Replace(quantity, @"^(\d)$", "0.00$1");
            }

            return retqty;
        }
        /// <summary>
        /// Builds an IntRefNo as the last four digits of the database name, an underscore and the
        /// next serial for that suffix. For example, "DB1234" with serial 57 gives "1234_57".
        /// </summary>
        private string GetNewIntRefNo()
        {
            // If the database name does not end in four digits, the regex does not match and the
            // whole name is used as the prefix and in the key.
            var docYear = System.Text.RegularExpressions.Regex.Replace(ssApp.oApp.SessionVars.cDbName, @"^.+(\d{4})$", "$1");
            var newSerialKey = "PLDGINIT_" + docYear;

            // Runs the GetNewSerial procedure with an increment of 1 for the key 'PLDGINIT_' plus
            // the suffix, then selects its output parameter as the serial.
            var newserialvalue = docYear + "_" + ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(
                @"USE [" + ssApp.oApp.SessionVars.cDbName + @"]

                                                                        DECLARE @RC int
                                                                        DECLARE @cSerialKey varchar(200) = @newSerialKey
                                                                        DECLARE @nAutoIncrement int = 1
                                                                        DECLARE @nReturnSerial int

                                                                        EXECUTE @RC = [dbo].[GetNewSerial] 
                                                                           @cSerialKey
                                                                          ,@nAutoIncrement
                                                                          ,@nReturnSerial OUTPUT

                                                                      select @nReturnSerial"
                , new System.Collections.Generic.Dictionary<string, object> { { "@newSerialKey", newSerialKey } }
                );

            return newserialvalue;
        }
        /// <summary>
        /// True only when one MPIAPIOrders row has the same reference, requestor id and broker
        /// order number; the reference it returns, once trimmed, must equal the one passed in.
        /// </summary>
        private bool isDataMatched(string requestReference, string requestorId, string brokerOrderNo)
        {
            try
            {
                var loc_requestReference = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(
                    "select requestReference from " + ssApp.oApp.SessionVars.cDbName + "..MPIAPIOrders " +
                    " where  requestReference=@requestReference AND requestorId=@requestorId AND brokerOrderNo=@brokerOrderNo"
                    , new System.Collections.Generic.Dictionary<string, object> {
                        { "@requestReference", requestReference },
                        { "@requestorId", requestorId },
                        { "@brokerOrderNo", brokerOrderNo }
                    }
                    ).Trim();

                return (requestReference == loc_requestReference);
            }
            catch(Exception e)
            {
                // Any exception during the lookup counts as no match, so this check never throws
                // into Page_Load.
                return false;
            }
        }
    }
}
