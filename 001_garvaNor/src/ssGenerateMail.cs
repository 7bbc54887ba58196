/*
 * Stores an outgoing mail and its attachments as rows in the tables named by
 * ssFunctions.GetDbTableName for ssMail2 and ssMail2_Attachment, in one transaction on the
 * application's shared connection. Callers set the mail fields through properties and queue
 * attachments with AddAttachment. They then call GenerateMail to save the mail with the status
 * they set, or GenerateInstantMail (also reached through ssSendMail) to save it as sent and send
 * it over SMTP at once. In both, the mail row is inserted first, the RowUpdated handler copies its
 * new slno back into that row, and each attachment row takes that slno, so attachments can only be
 * saved after the mail row. On failure the transaction is rolled back and the method returns false
 * with the reason in cErrorMsg.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.IO;

namespace garvaNor
{
    public class ssGenerateMail : ssObject
    {
        /// <summary>
        /// Both table names are resolved once, when the instance is constructed.
        /// </summary>
        private string mailTableName = ssFunctions.GetDbTableName("ssMail2");
        private string mailAttachmentName = ssFunctions.GetDbTableName("ssMail2_Attachment");
        private string _cTo = "";
        private DateTime _dDate = DateTime.Now;
        private string _cCc = "";
        private string _cSubject = "";
        private string _cBodyText = "";
        private string _cSenderName = "";
        private string _cUserName = "";

        private bool _lReport = false;
        private string _cErrorMsg = "";

        private string _cId = "";
        private string _cIdType = "";
        private string _cIdName = "";
        private string _cReportCat = "";
        /// <summary>
        /// GenerateMail writes this to both sentdate and senttime. GenerateInstantMail uses dDate
        /// for those columns instead.
        /// </summary>
        private DateTime _dtSentDateTime = ssConstants.SqlNullDateTime;
        private bool _lSigned = false;
        private string _cMetaData = "";
        private string _cStatusCode = "";
        private string _cUser = "";
        private int _nUserRole = 0;
        private int _nPriority = 0;

        /// <summary>
        /// Taken from the application's database engine when the instance is built. Both generate
        /// methods start a transaction on it, so it must already be open, because
        /// SqlConnection.BeginTransaction throws on a closed connection.
        /// </summary>
        private SqlConnection oConnection = ssApp.oApp.oDbEngine.oConnection;

        /// <summary>
        /// Only AddAttachment adds to this list and nothing here clears it, so calling a generate
        /// method twice saves the same attachments again.
        /// </summary>
        private List<GenAttachment> lstAttachments = new List<GenAttachment>();




        public string cTo { get => _cTo; set => _cTo = value; }
        public DateTime dDate { get => _dDate; set => _dDate = value; }
        public string cCc { get => _cCc; set => _cCc = value; }
        public string cSubject { get => _cSubject; set => _cSubject = value; }
        public string cBodyText { get => _cBodyText; set => _cBodyText = value; }
        public string cSenderName { get => _cSenderName; set => _cSenderName = value; }
        public string cUserName { get => _cUserName; set => _cUserName = value; }
        public string cErrorMsg { get => _cErrorMsg; }
        public string cId { get => _cId; set => _cId = value; }
        public string cIdType { get => _cIdType; set => _cIdType = value; }
        public string cIdName { get => _cIdName; set => _cIdName = value; }
        public bool lReport { get => _lReport; set => _lReport = value; }
        public string cReportCat { get => _cReportCat; set => _cReportCat = value; }
        public DateTime dtSentDateTime { get => _dtSentDateTime; set => _dtSentDateTime = value; }
        public bool lSigned { get => _lSigned; set => _lSigned = value; }
        public string cMetaData { get => _cMetaData; set => _cMetaData = value; }
        public string cStatusCode { get => _cStatusCode; set => _cStatusCode = value; }
        public string cUser { get => _cUser; set => _cUser = value; }
        public int nUserRole { get => _nUserRole; set => _nUserRole = value; }
        public int nPriority { get => _nPriority; set => _nPriority = value; }

        /// <summary>
        /// Saves the mail and the queued attachments without sending them. Returns true only when
        /// the mail row and every attachment row were inserted and the transaction was committed.
        /// </summary>
        public bool GenerateMail()
        {
            using (SqlTransaction trans = oConnection.BeginTransaction(IsolationLevel.ReadCommitted, "Transaction"))
            {
                try
                {
                    // The condition 1=2 is never true, so Fill brings only the table's columns.
                    // This gives an empty table shaped like the mail table, ready for the new row.
                    SqlDataAdapter adpSsMail = new SqlDataAdapter("SELECT * FROM " + mailTableName + " WHERE 1=2", oConnection);
                    // Subscribed before Update so the handler can write the identity value into
                    // dr["slno"] during the insert. Without it, the attachment rows would get no
                    // mail key.
                    adpSsMail.RowUpdated += AdpSsMail_RowUpdated;
                    // Gets trans because, while the transaction is open, SqlClient rejects any
                    // command on this connection that is not enlisted in it.
                    adpSsMail.SqlBuildCommands(trans);
                    DataTable tblSsMail = new DataTable();
                    adpSsMail.Fill(tblSsMail);

                    SqlDataAdapter adpAttachment = new SqlDataAdapter("SELECT * FROM " + mailAttachmentName + " WHERE 1=2", oConnection);
                    adpAttachment.SqlBuildCommands(trans);
                    DataTable tblAttachment = new DataTable();
                    adpAttachment.Fill(tblAttachment);

                    DataRow dr = tblSsMail.NewRow();
                    dr["id"] = _cId;
                    dr["idtype"] = _cIdType;
                    dr["idname"] = _cIdName;
                    dr["Report"] = _lReport;
                    dr["ReportCat"] = _cReportCat;
                    dr["Date"] = _dDate;
                    dr["to"] = _cTo;
                    dr["cc"] = _cCc;
                    dr["subject"] = _cSubject;
                    dr["bodytext"] = _cBodyText;
                    dr["user"] = _cUser;
                    dr["userrole"] = _nUserRole;
                    // Both columns get the same value. If dtSentDateTime was never set, that value
                    // is ssConstants.SqlNullDateTime.
                    dr["sentdate"] = _dtSentDateTime;
                    dr["senttime"] = _dtSentDateTime;
                    dr["signed"] = _lSigned;
                    dr["metadata"] = _cMetaData;
                    // The caller's status code is stored unchanged here, while GenerateInstantMail
                    // writes ssConstants.EmailStatusSent instead.
                    dr["statuscode"] = _cStatusCode;
                    dr["sender"] = _cSenderName;
                    dr["sendermail"] = _cUserName;
                    dr["priority"] = _nPriority;
                    tblSsMail.Rows.Add(dr);

                    // Update returns the number of rows it changed. With one added row, any result
                    // other than 1 means the insert did not take.
                    if (adpSsMail.Update(tblSsMail) == 1)
                    {
                        foreach (var item in lstAttachments)
                        {
                            DataRow drAttach = tblAttachment.NewRow();
                            // Holds the key that AdpSsMail_RowUpdated wrote during the Update
                            // above.
                            drAttach["slno"] = dr["slno"];
                            drAttach["embedded"] = item.lEmbedded;
                            // Every attachment row is stored with SignType "PDF", whatever kind of
                            // file it is.
                            drAttach["SignType"] = "PDF";
                            // A non-empty path takes precedence over cFileName and cFileContent.
                            // The stored name is the path's file name (C:\out\bill.pdf gives
                            // bill.pdf), and the contents are the file read as text in the system
                            // default encoding.
                            if (item.cFilePath != "")
                            {
                                drAttach["filename"] = Path.GetFileName(item.cFilePath);
                                using (StreamReader sr = new StreamReader(item.cFilePath, Encoding.Default))
                                {
                                    drAttach["contents"] = sr.ReadToEnd();
                                }
                            }
                            else
                            {
                                drAttach["filename"] = item.cFileName;
                                drAttach["contents"] = item.cFileContent;
                            }
                            tblAttachment.Rows.Add(drAttach);
                        }
                        // Update reports how many of the added rows it inserted. With no
                        // attachments both counts are 0, and the mail still commits.
                        if (adpAttachment.Update(tblAttachment) != lstAttachments.Count)
                        {
                            trans.Rollback();
                            _cErrorMsg = "Could not save all mail attachments in database.";
                            return false;
                        }
                        else
                        {
                            trans.Commit();
                            return true;
                        }
                    }
                    else
                    {
                        trans.Rollback();
                        _cErrorMsg = "Could not save mail in database.";
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, including an attachment file that cannot be read, also undoes
                    // the mail insert, so a failed call leaves no partial mail.
                    trans.Rollback();
                    _cErrorMsg = ex.Message;
                    return false;
                }
            }
        }

        /// <summary>
        /// Saves the mail as sent and sends it by SMTP, using the account from the SCH_MAIL_* key
        /// data. The database work and the send happen inside one transaction.
        /// </summary>
        public bool GenerateInstantMail()
        {
            ssMail sMail = new ssMail();
            sMail.nMailSendingMethod = ssConstants.SMTP;
            sMail.cSenderName = ssFunctions.GetKeyData("SCH_MAIL_SenderName", "", 0).Trim();
            sMail.cSenderEmail = ssFunctions.GetKeyData("SCH_MAIL_SenderEmail", "", 0).Trim();
            sMail.cUserName = ssFunctions.GetKeyData("SCH_MAIL_UserName", "", 0).Trim();
            sMail.cPassword = ssFunctions.GetKeyData("SCH_MAIL_Password", "", 0).Trim();
            sMail.cMailHost = ssFunctions.GetKeyData("SCH_MAIL_MailHost", "", 0).Trim();
            try
            {
                // An empty or unparseable port or SSL flag makes Convert throw. The method then
                // returns false before it touches the database.
                sMail.nMailPort = Convert.ToInt32(ssFunctions.GetKeyData("SCH_MAIL_MailPort", "", 0).Trim());
                sMail.EnableSsl = Convert.ToBoolean(ssFunctions.GetKeyData("SCH_MAIL_EnableSsl", "", 0).Trim());
            }
            catch (Exception ex)
            {
                _cErrorMsg = ex.Message;
                return false;
            }
            sMail.cSubject = _cSubject;
            sMail.cBodyText = _cBodyText;
            // The body is always sent as HTML.
            sMail.IsBodyHtml = true;
            sMail.cTo = cTo;
            sMail.cCc = cCc;
            using (SqlTransaction trans = oConnection.BeginTransaction(IsolationLevel.ReadCommitted, "Transaction"))
            {
                try
                {
                    SqlDataAdapter adpSsMail = new SqlDataAdapter("SELECT * FROM " + mailTableName + " WHERE 1=2", oConnection);
                    adpSsMail.RowUpdated += AdpSsMail_RowUpdated;
                    adpSsMail.SqlBuildCommands(trans);
                    DataTable tblSsMail = new DataTable();
                    adpSsMail.Fill(tblSsMail);

                    SqlDataAdapter adpAttachment = new SqlDataAdapter("SELECT * FROM " + mailAttachmentName + " WHERE 1=2", oConnection);
                    adpAttachment.SqlBuildCommands(trans);
                    DataTable tblAttachment = new DataTable();
                    adpAttachment.Fill(tblAttachment);

                    DataRow dr = tblSsMail.NewRow();
                    dr["id"] = _cId;
                    dr["idtype"] = _cIdType;
                    dr["idname"] = _cIdName;
                    dr["Report"] = _lReport;
                    dr["ReportCat"] = _cReportCat;
                    dr["Date"] = _dDate;
                    dr["to"] = _cTo;
                    dr["cc"] = _cCc;
                    dr["subject"] = _cSubject;
                    dr["bodytext"] = _cBodyText;
                    dr["user"] = _cUser;
                    dr["userrole"] = _nUserRole;
                    // Here the send time comes from dDate, which defaults to the moment the object
                    // was created. dtSentDateTime is not used.
                    dr["sentdate"] = _dDate;
                    dr["senttime"] = _dDate;
                    dr["signed"] = _lSigned;
                    dr["metadata"] = _cMetaData;
                    dr["statuscode"] = ssConstants.EmailStatusSent;
                    dr["sender"] = _cSenderName;
                    dr["sendermail"] = _cUserName;
                    dr["priority"] = _nPriority;
                    tblSsMail.Rows.Add(dr);

                    if (adpSsMail.Update(tblSsMail) == 1)
                    {
                        foreach (var item in lstAttachments)
                        {
                            DataRow drAttach = tblAttachment.NewRow();
                            drAttach["slno"] = dr["slno"];
                            drAttach["embedded"] = item.lEmbedded;
                            drAttach["SignType"] = "PDF";
                            if (item.cFilePath != "")
                            {
                                drAttach["filename"] = Path.GetFileName(item.cFilePath);
                                using (StreamReader sr = new StreamReader(item.cFilePath, Encoding.Default))
                                {
                                    drAttach["contents"] = sr.ReadToEnd();
                                }
                                // The original file is attached to the mail as well as having its
                                // text stored in the row.
                                sMail.AddAttachment(item.cFilePath, null);
                            }
                            else
                            {
                                drAttach["filename"] = item.cFileName;
                                drAttach["contents"] = item.cFileContent;

                                // ssMail attaches files by path, so content held only in memory is
                                // first written to a file in the temp_mailAttachments folder under
                                // the home directory.
                                string tempDir = ssApp.oApp.cHomeDir + @"\temp_mailAttachments";
                                if (!Directory.Exists(tempDir))
                                {
                                    Directory.CreateDirectory(tempDir);
                                }
                                string tempFilePath = Path.Combine(tempDir, item.cFileName);
                                // Attachments with the same name overwrite each other's file in
                                // this folder. The file is written in the default encoding,
                                // matching how path attachments are read.
                                File.WriteAllText(tempFilePath, item.cFileContent, Encoding.Default);
                                sMail.AddAttachment(tempFilePath, null);
                            }
                            tblAttachment.Rows.Add(drAttach);
                        }
                        // This check runs before sending, so a mail is sent only after its mail
                        // row and attachment rows have been inserted.
                        if (adpAttachment.Update(tblAttachment) != lstAttachments.Count)
                        {
                            trans.Rollback();
                            _cErrorMsg = "Could not save all mail attachments in database.";
                            return false;
                        }
                        // The send happens before Commit. If SendMail throws, the catch rolls the
                        // rows back, so no row marked as sent is kept for a mail that failed to
                        // send.
                        sMail.SendMail();
                        trans.Commit();
                        return true;
                    }
                    else
                    {
                        trans.Rollback();
                        _cErrorMsg = "Could not save mail in database.";
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    trans.Rollback();
                    _cErrorMsg = ex.Message;
                    return false;
                }
            }
        }

        /// <summary>
        /// Runs after each row the mail adapter writes. For inserts it reads the identity value
        /// just created and stores it in the row's slno column, which is how both generate methods
        /// get the key for the attachment rows.
        /// </summary>
        private void AdpSsMail_RowUpdated(object sender, SqlRowUpdatedEventArgs e)
        {
            if (e.StatementType == StatementType.Insert)
            {
                // Uses the command's own connection and transaction, because a command on a
                // connection with a pending local transaction must be enlisted in it.
                SqlCommand cmdIdentity = new SqlCommand("SELECT @@IDENTITY", e.Command.Connection, e.Command.Transaction);
                e.Row["slno"] = cmdIdentity.ExecuteScalar();
            }
        }

        /// <summary>
        /// Queues one attachment. Give either cFilePath, to have the file read at save time, or
        /// cFileName with cFileContent for content held in memory. Nothing is read until a generate
        /// method runs.
        /// </summary>
        public void AddAttachment(string cFileName, string cFilePath = "", string cFileContent = "", bool lEmbedded = false)
        {
            GenAttachment attachment = new GenAttachment();
            attachment.cFileName = cFileName;
            attachment.cFilePath = cFilePath;
            attachment.cFileContent = cFileContent;
            attachment.lEmbedded = lEmbedded;
            lstAttachments.Add(attachment);
        }




        // The names the web pages set: ToId, Subject and Body are the mail's to, subject and body,
        // FromId the sender's address and UserId the user who made it; ssSendMail sends it at once
        // through the key data's mail account (SCH_MAIL_*), so UserId/Password give no account.
        public string ToId { get => _cTo; set => _cTo = value; }
        public string Subject { get => _cSubject; set => _cSubject = value; }
        public string Body { get => _cBodyText; set => _cBodyText = value; }
        public string AlternateBody { get; set; }
        public string UserId { get => _cUser; set => _cUser = value; }
        public string Password { get; set; }
        public string FromId { get => _cUserName; set => _cUserName = value; }
        /// <summary>The sent mail is always kept in ssMail2.</summary>
        public bool SaveMail { get; set; } = true;

        /// <summary>Names the mail (its idname in ssMail2), e.g. "KYC Resend Mail - client".</summary>
        public void ssCreateTask(string cTaskName)
        {
            _cIdName = cTaskName;
        }

        /// <summary>Keeps the mail in ssMail2 and sends it (GenerateInstantMail).</summary>
        public bool ssSendMail()
        {
            return GenerateInstantMail();
        }
    }

    /// <summary>
    /// Holds one queued attachment. When cFilePath is non-empty it is used in place of cFileName
    /// and cFileContent.
    /// </summary>
    class GenAttachment
    {
        private string _cFileName = "";
        private string _cFilePath = "";
        private string _cFileContent = "";
        private bool _lEmbedded = false;

        public string cFileName { get => _cFileName; set => _cFileName = value; }
        public string cFilePath { get => _cFilePath; set => _cFilePath = value; }
        public string cFileContent { get => _cFileContent; set => _cFileContent = value; }
        public bool lEmbedded { get => _lEmbedded; set => _lEmbedded = value; }
    }
}
