/*
 * Fetches a batch of unsent rows from an SMS table in a named database and splits them among
 * BackgroundWorkers, about one per processor. Each worker sends its rows through ssSMS, writes the
 * outcome into each row and saves it at once. Progress goes to a host object through a
 * ReceiveNotify method called by reflection. AfterTaskCompleted is raised once the fetch finds
 * nothing or fails, or after the last worker finishes. Set cDatabaseName, cServerName, the gateway
 * fields, MainWindow and nSmsToSend before calling SendSMS.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;

using System.ComponentModel;
using System.IO;

using System.Xml.Serialization;

namespace garvaNor
{
    public class ssDigitSMS : ssObject
    {
        #region Variables
                

        #region Database instances

        /// <summary>
        /// Notify calls this object's public ReceiveNotify method. It must be set before SendSMS,
        /// or every notification throws.
        /// </summary>
        private Object _MainWindow;
        public Object MainWindow
        {
            get { return _MainWindow; }
            set { _MainWindow = value; }
        }

        /// <summary>
        /// Holds the fetched batch in table SsSMS, which SendSMS splits among the workers.
        /// </summary>
        private DataSet dstSsSMS = new DataSet();
        private SqlDataAdapter adpSsSMS = new SqlDataAdapter();

        #endregion

        #region Network instances

        /// <summary>
        /// These gateway values are copied onto a fresh ssSMS for every row sent.
        /// </summary>
        private String _cSmsUrl = "";
        public String cSmsUrl
        {
            get { return _cSmsUrl; }
            set { _cSmsUrl = value; }
        }

        private String _cUserID = "";
        public String cUserID
        {
            get { return _cUserID; }
            set { _cUserID = value; }
        }

        private String _cPassword = "";
        public String cPassword
        {
            get { return _cPassword; }
            set { _cPassword = value; }
        }

        /// <summary>
        /// The ssSMS copy of this text, as it stands after the send, is what gets written to the
        /// row's message column.
        /// </summary>
        private String _cSuccessMsg = "";
        public String cSuccessMsg
        {
            get { return _cSuccessMsg; }
            set { _cSuccessMsg = value; }
        }

        private String _cFailMsg = "";
        public String cFailMsg
        {
            get { return _cFailMsg; }
            set { _cFailMsg = value; }
        }

        /// <summary>
        /// Holds the last error from the fetch, a failed send or a failed save. Workers write it
        /// under _oCountLock, so the latest writer wins.
        /// </summary>
        private String _cErrorMsg = "";
        public String cErrorMsg
        { get { return _cErrorMsg; } }             
        #endregion

        #endregion


       
        /// <summary>
        /// A worker's position in this list, plus one, is the thread number shown in notifications.
        /// The completion count is compared against the list's Count.
        /// </summary>
        List<BackgroundWorker> bgwSenderList = new List<BackgroundWorker>();
        /// <summary>
        /// Used as the TOP n of the fetch, so zero fetches nothing and ends the run at once.
        /// </summary>
        int _nSmsToSend;

        /// <summary>
        /// SuccessCount and FailCount are shared by every worker and are raised under _oCountLock.
        /// TotalCount is set from the fetched row count.
        /// </summary>
        private int SuccessCount = 0;
        private int FailCount = 0;
        private int TotalCount = 0;
        private int nCountBgwCompleted = 0;
        private readonly Object _oCountLock = new Object();

        public int nSmsToSend
        {
            get { return _nSmsToSend; }
            set { _nSmsToSend = value; }
        }

        /// <summary>
        /// SMS Database Name
        /// </summary>        
        private String ssSmsFullName = "";
        /// <summary>
        /// The setter also builds the qualified table name. For example, SmsDb gives SmsDb.dbo.SMS,
        /// which every query here uses.
        /// </summary>
        private String _cDatabaseName = "";
        public String cDatabaseName
        {
            get { return _cDatabaseName; }
            set
            {
                _cDatabaseName = value;

                ssSmsFullName = _cDatabaseName + ".dbo.SMS";
            }
        }

        private String _cServerName = "";
        public String cServerName
        {
            get { return _cServerName; }
            set { _cServerName = value; }
        }


        /// <summary>
        /// The connection string is built on first read from the server and database names held at
        /// that moment. After that it is not rebuilt when those names change.
        /// </summary>
        private String _cConnectString = "";
        public String cConnectString
        {
            get
            {
                if (String.IsNullOrEmpty(_cConnectString))
                {
                    _cConnectString = ssFunctions.GetConnectionString(ssEnums.ConnectionType.SqlConnection, _cServerName, ssEnums.AuthenticationType.ServerAuthentication, "ssSchedulerSMS", "sh_users", "sh_pass",_cDatabaseName);
                }
                return _cConnectString;
            }
            set
            {
                _cConnectString = value;
            }
        }
        /// <summary>
        /// The getter opens the connection on demand. Only the fetch uses it; each worker opens its
        /// own connection.
        /// </summary>
        private SqlConnection _oConnection = new SqlConnection();
        public SqlConnection oConnection
        {
            get
            {
                if (_oConnection.State != ConnectionState.Open)
                {
                    _oConnection.ConnectionString = cConnectString;
                    _oConnection.Open();
                }

                return _oConnection;
            }
            set
            {
                _oConnection = value;
            }
        }


        public ssDigitSMS()
        {
        }

        /// <summary>
        /// This SQL text goes straight into the fetch condition. By default it is the server's
        /// GETDATE(); setting a DateTime replaces it with a quoted yyyy-MM-dd literal, keeping only
        /// the date.
        /// </summary>
        private String cSmsFetchDate = "GETDATE()";
        public DateTime dSmsFetchDate
        {
            set
            {
                cSmsFetchDate = "'" + value.ToString("yyyy-MM-dd") + "'";
            }
        }


        public void SendSMS()
        {
            // No workers start here, so the completion event is raised directly.
            if (!FetchSmsFromServer())
            {
                _AfterTaskCompleted(null);
                return;
            }

            DataTable dt = dstSsSMS.Tables["SsSMS"];
            ssScheduleStatusEventArgs oStatusSMS = new ssScheduleStatusEventArgs();
            oStatusSMS.cStatus = "SMS(s) Fetched  &nbsp;:&nbsp; " + dt.Rows.Count.ToString();
            Notify(oStatusSMS);

            // BatchSize is the integer quotient. For example, 10 rows on 4 processors gives 2 each
            // to the first three workers, and the last worker takes the remaining 4. With fewer
            // rows than processors, one worker takes all the rows. Either way no part is empty,
            // which matters because CopyToDataTable throws on an empty sequence.
            int parallelism = Environment.ProcessorCount;
            int BatchSize = int.Parse((dt.Rows.Count / parallelism).ToString());
            if (dt.Rows.Count < parallelism)
            {
                BatchSize = dt.Rows.Count;
                parallelism = 1;
            }
            int skip = 0;
            for (int i = 0; i < parallelism; i++)
            {
                DataTable partDt;

                if (i == parallelism - 1)
                {
                    partDt = dt.AsEnumerable().Skip(skip).CopyToDataTable();
                }
                else
                {
                    // CopyToDataTable gives each worker its own new table, so workers never share
                    // rows.
                    partDt = dt.AsEnumerable().Skip(skip).Take(BatchSize).CopyToDataTable();
                }

                skip += BatchSize;

                BackgroundWorker bgwSender = new BackgroundWorker() { WorkerReportsProgress = true };
                bgwSender.DoWork += new DoWorkEventHandler(BgwSender_DoWork);
                bgwSender.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BgwSender_RunWorkerCompleted);
                bgwSenderList.Add(bgwSender);

                // The table is wrapped in an array, and DoWork unwraps element 0.
                object[] cArgs = new object[] { partDt };

                bgwSender.RunWorkerAsync(cArgs);

            }


        } //function SendSMS()

        /// <summary>
        /// Runs on a worker thread. It sends each row, writes the outcome into the row and saves
        /// right away, so each result is stored as soon as it is known.
        /// </summary>
        private void BgwSender_DoWork(object sender, DoWorkEventArgs e)
        {

            BackgroundWorker worker = (BackgroundWorker)sender;


            DataTable dt = (DataTable)((object[])e.Argument)[0];

            // WHERE 1=2 returns no rows, only the SMS table's schema, so that commands can be
            // built for saving this worker's rows.
            SqlDataAdapter _adpSsSMS = new SqlDataAdapter()
            {
                SelectCommand = new SqlCommand("SELECT * FROM " + ssSmsFullName + " WHERE 1=2", new SqlConnection(cConnectString))
            };
            ssExtensions.SqlBuildCommands(_adpSsSMS);

            // When IsRuntime is false, a start time is reported, and further down every message
            // goes to a fixed number instead of the row's mobileno.
            if (!ssApp.oApp.IsRuntime)
            {
                ssScheduleStatusEventArgs oLogger = new ssScheduleStatusEventArgs();
                oLogger.cStatus = "Start Time  :  " + DateTime.Now.ToString();
                oLogger.nThreadIndex = bgwSenderList.IndexOf(worker) + 1;
                Notify(oLogger);
            }

            foreach (DataRow row in dt.Rows)
            {
                ssSMS oDigitSMS = new ssSMS();
                oDigitSMS.cSmsUrl = _cSmsUrl;
                oDigitSMS.cUserID = _cUserID;
                oDigitSMS.cPassword = _cPassword;
                oDigitSMS.cSuccessMsg = _cSuccessMsg;
                oDigitSMS.cFailMsg = _cFailMsg;

                String mobileNo = row["mobileno"].ToString().Trim();
                String cMsgID = row["DltContId"].ToString().Trim();
                if (!ssApp.oApp.IsRuntime)
                {
                    mobileNo = "5550100100";
                }
                String content = row["contents"].ToString().Trim();
                // The same server time is written to both sentdate and senttime.
                String sentTime = ssFunctions.GetServerDateTime(false);
                Boolean sent = oDigitSMS.SendSMS(content, mobileNo, cMsgID);

                int intSentDone = 0;
                int intSentFail = 0;
                ssScheduleStatusEventArgs cssScheduleStatusEventArgs = new ssScheduleStatusEventArgs();

                if (sent)
                {
                    row["sentdate"] = sentTime;
                    row["senttime"] = sentTime;
                    row["statuscode"] = ssConstants.SmsStatusSent;
                    row["message"] = oDigitSMS.cSuccessMsg;
                    lock (_oCountLock) { SuccessCount++; }
                    intSentDone = 1;
                    cssScheduleStatusEventArgs.cStatus = "SMS sent to &nbsp;:&nbsp; <b>" + row["mobileno"].ToString().Trim() + "</b> &nbsp;[ " + ssExtensions.ToSchTime(sentTime) + " ]";

                }
                else
                {
                    // A failed send gets a fixed placeholder date, the error status code and the
                    // fail text.
                    row["sentdate"] = "1900-01-01";
                    row["senttime"] = "1900-01-01";
                    row["statuscode"] = ssConstants.SmsStatusError;
                    row["message"] = oDigitSMS.cFailMsg;
                    lock (_oCountLock) { _cErrorMsg = oDigitSMS.cErrorMsg; FailCount++; }
                    intSentFail = 1;
                    cssScheduleStatusEventArgs.cStatus = "SMS not sent to &nbsp;:&nbsp; <b>" + row["mobileno"].ToString().Trim() + @"</b> &nbsp;<i>[ Error &nbsp;:&nbsp; " + oDigitSMS.cErrorMsg + @" ]</i>";

                }

                try
                {
                    // Update is given the whole table but writes only rows changed since the last
                    // save, which here is the current row. A row whose save throws stays modified
                    // and is retried by the next call.
                    _adpSsSMS.Update(dt);
                }
                catch (Exception exc)
                {
                    // A failed save does not stop the loop. The error is shown in a message box,
                    // or appended to SmsLog.txt in the home directory when IsRuntime is true.
                    lock (_oCountLock) { _cErrorMsg = exc.Message; }
                    if (!ssApp.oApp.IsRuntime)
                    {
                        MessageBox.Show("Class : ssDigitSMS" + "\r\nFunction : " + "BgwSender_DoWork" + @exc.Message + "\r\n slno = " + row["slno"], "TorriRel SMS Service", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        using (StreamWriter w = File.AppendText(Path.Combine(ssApp.oApp.cHomeDir, "SmsLog.txt")))
                        {
                            w.WriteLine("SMS : slno = " + row["slno"] + @" [" + ssExtensions.ToSchDateTime(sentTime) + "] [error : " + exc.Message + "]");
                        }
                    }
                }

                cssScheduleStatusEventArgs.nThreadIndex = bgwSenderList.IndexOf(worker) + 1;
                // Sent and Fail are 0 or 1 for this row. Sending and Failed show running totals
                // against the batch size, such as 7 / 20.
                cssScheduleStatusEventArgs.AddTaskStatus("Sent", intSentDone.ToString(), false);
                cssScheduleStatusEventArgs.AddTaskStatus("Fail", intSentFail.ToString(), false);
                cssScheduleStatusEventArgs.AddTaskStatus("Sending", SuccessCount.ToString() + " / " + TotalCount, true);
                cssScheduleStatusEventArgs.AddTaskStatus("Failed", FailCount.ToString() + " / " + TotalCount, true);
                Notify(cssScheduleStatusEventArgs);
            }
        }

        /// <summary>
        /// Counts the matching rows, reports how many will remain after this batch, and fills the
        /// top nSmsToSend rows, highest priority first and then by slno. It returns false when no
        /// rows are fetched or on any exception.
        /// </summary>
        internal Boolean FetchSmsFromServer()
        {
            ssScheduleStatusEventArgs oLogger = new ssScheduleStatusEventArgs();
            String cSql = "";
            try
            {

                // Selects rows with an empty sentdate, a non-empty mobileno and a status other
                // than '06', dated on or after the start of the fetch date. DATEADD(dd, 0,
                // DATEDIFF(dd, 0, x)) cuts x to midnight.
                String cWhereClause = "SMS.[sentdate] = '' AND SMS.[mobileno] <> '' AND SMS.[statuscode]<>'06' \r\n" +
                    "\t\t\t\t\t\t\t\t\t\t AND [date] >= DATEADD(dd, 0, DATEDIFF(dd, 0, "+ cSmsFetchDate + "))";
                String orderBy = "SMS.[priority] Desc, SMS.[slno]";

                Int32 totalMessages = Convert.ToInt32(new SqlCommand("SELECT COUNT(SMS.slno) FROM " + ssSmsFullName + " SMS WHERE " + cWhereClause, oConnection).ExecuteScalar());
                // For example, 250 matching rows with a batch of 100 reports 150 unsent. The value
                // is clamped at zero.
                totalMessages = totalMessages - nSmsToSend;
                totalMessages = totalMessages < 0 ? 0 : totalMessages;
                oLogger.AddTaskStatus("Unsent", totalMessages.ToString(), false);
                Notify(oLogger);

                cSql = "SELECT TOP " + nSmsToSend.ToString().Trim() + " SMS.* \r\n\t\t\t\t\t\t  FROM " + ssSmsFullName + " SMS \r\n\t\t\t\t\t\t  WHERE " + cWhereClause + " \r\n" +
                        "\t\t\t\t\t\t  ORDER BY " + orderBy;

                adpSsSMS.SelectCommand = new SqlCommand(cSql, oConnection);
                adpSsSMS.Fill(dstSsSMS, "SsSMS");                
                TotalCount = dstSsSMS.Tables["SsSMS"].Rows.Count;

                // The builder attaches to the adapter and generates its commands on demand, with
                // column names quoted in square brackets.
                SqlCommandBuilder ignore = new SqlCommandBuilder(adpSsSMS);
                ignore.QuotePrefix = @"[";
                ignore.QuoteSuffix = @"]";

                // DataTableCollection looks up names without regard to case, so this finds the
                // SsSMS table filled above.
                if (dstSsSMS.Tables["ssSMS"].Rows.Count <= 0)
                {
                    return false;
                }

                return true;
            }
            catch (Exception exc)
            {
                _cErrorMsg = exc.Message;
                // The error status carries the failing SQL text along with the message.
                oLogger.cStatus = "SQL Error &nbsp;:&nbsp; <i>" + _cErrorMsg + @"</i></br>SQL Syntax &nbsp;:&nbsp; <b>" + cSql + @"</b>";

                Notify(oLogger);
                return false;
            }

        } //function FetchSmsFromServer()



        private void UpdateDataTable(DataTable tblSsSMS)
        {
        }



        /// <summary>
        /// Runs the host's public ReceiveNotify with one argument. It is also called from worker
        /// threads, so ReceiveNotify runs on those threads too.
        /// </summary>
        private void Notify(ssScheduleStatusEventArgs scheduleStatus)
        {
            _MainWindow.GetType().GetMethod("ReceiveNotify").Invoke(_MainWindow, new Object[] { scheduleStatus });
        }


        private void BgwSender_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (!ssApp.oApp.IsRuntime)
            {
                BackgroundWorker worker = (BackgroundWorker)sender;
                ssScheduleStatusEventArgs oLogger = new ssScheduleStatusEventArgs();
                oLogger.cStatus = "End Time &nbsp;:&nbsp; " + DateTime.Now.ToString();
                oLogger.nThreadIndex = bgwSenderList.IndexOf(worker) + 1;
                Notify(oLogger);

            }

            // Once every worker in the list has reported completion, the completion event is
            // raised.
            nCountBgwCompleted++;
            if (nCountBgwCompleted == bgwSenderList.Count)
            {
                _AfterTaskCompleted(null);
            }

        }

        /// <summary>
        /// The EventArgs are null both when nothing was fetched and after all workers finish.
        /// </summary>
        public event EventHandler AfterTaskCompleted;
        private void _AfterTaskCompleted(EventArgs e)
        {
            EventHandler handler = AfterTaskCompleted;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }   //class ssDigitSMS
}
