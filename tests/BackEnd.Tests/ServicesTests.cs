/*
 * Drives the library's calls to outside services (SMTP mail, SMS gateway, CKYC and PAN checks,
 * AMFI and NSE scheme lists, bank, DND and circle lookups, WhatsApp and NMF II) against services
 * that the static constructor starts once through services.sh. Settings come from
 * ssFunctions.GetKeyData. Most tests tag what they send with a fresh GUID or random number. They
 * then pick out the matching record the services keep under Kept, or the matching database row, so
 * records from earlier runs are ignored. Batch-sender tests queue rows, run the sender through
 * RunToEnd, count the marked rows with the Sql helper and delete their rows in finally.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using garvaNor;
using TalmeDex;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// The library jobs that call outside services, against the stand-ins of stubs/Services (started
    /// here through services.sh when not running yet), with the key data of db/schema.sql pointing at them.
    /// </summary>
    [Collection("database")]
    public class ServicesTests
    {
        /// <summary>
        /// Folder where the started services keep what they received: a mail subfolder read one
        /// file per message, plus sms and whatsapp sent.txt logs. SERVICES_DIR overrides the
        /// default. It must name the folder the services actually write to, or every lookup of a
        /// kept record finds nothing.
        /// </summary>
        static readonly string Kept = Environment.GetEnvironmentVariable("SERVICES_DIR") ?? "/tmp/backend-services";

        /// <summary>
        /// Runs once, before the first test of the class uses it. It climbs from the test binaries'
        /// folder through its parents until one holds BackEnd.sln, then passes "start" to
        /// services.sh from that root.
        /// </summary>
        static ServicesTests()
        {
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "BackEnd.sln"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            GarvaNorTests.Run("bash", Path.Combine(dir, "stubs/Services/services.sh") + " start");
        }

        /// <summary>
        /// Each call makes a new, empty folder under the system temp path, named with a
        /// 32-hex-digit GUID so repeated runs do not share one. Nothing here deletes it.
        /// </summary>
        static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "services-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void MailIsSentThroughTheSmtpServerOfTheKeyData()
        {
            // The GUID goes into the subject so this run's kept message can be told apart from
            // every other file in the mail folder.
            string id = Guid.NewGuid().ToString("N");
            // Every SMTP setting comes from the key data, so the send uses the same host, port,
            // SSL flag and credentials the library would read. cTo mixes ';' and ',' separators
            // and repeats one address.
            var mail = new ssMail
            {
                nMailSendingMethod = 0,
                cSenderName = ssFunctions.GetKeyData("SCH_MAIL_SenderName"),
                cSenderEmail = ssFunctions.GetKeyData("SCH_MAIL_SenderEmail"),
                cUserName = ssFunctions.GetKeyData("SCH_MAIL_UserName"),
                cPassword = ssFunctions.GetKeyData("SCH_MAIL_Password"),
                cMailHost = ssFunctions.GetKeyData("SCH_MAIL_MailHost"),
                nMailPort = Convert.ToInt32(ssFunctions.GetKeyData("SCH_MAIL_MailPort")),
                EnableSsl = Convert.ToBoolean(ssFunctions.GetKeyData("SCH_MAIL_EnableSsl")),
                cTo = "client@example.com;other@example.com,client@example.com",
                cSubject = "Welcome " + id,
                cBodyText = "<b>Your account is open</b>",
            };

            // The second argument is only the failure text, so a refused send reports the
            // library's cErrorMsg.
            Assert.True(mail.SendMail(), mail.cErrorMsg);

            // Single throws if no kept message, or more than one, holds this run's id.
            string kept = Directory.GetFiles(Path.Combine(Kept, "mail")).Select(File.ReadAllText).Single(m => m.Contains(id));
            // The envelope recipients show how cTo was split. "client;other,client" must arrive as
            // two addresses, client then other, so both separators are honoured and the repeat is
            // dropped.
            Assert.Contains("X-Envelope-To: client@example.com, other@example.com\r\n", kept);
            Assert.Contains("X-Envelope-User: mailer@example.com", kept);
        }

        // A CKYC search by PAN, signed with the institution's certificate, gives the person CERSAI holds.
        [Fact]
        public void CkycSearchFindsThePersonOfAPan()
        {
            // The signing certificate is a new PFX made in a fresh temp folder and passed with its
            // password. The CERSAI certificate is read from Kept.
            var search = new shCkycSecuredSearch { URL = "http://127.0.0.1:8101/Search/ckycverificationservice/verify", FI_Code = "IN1234", Request_Id = "CKYC0001",
                cCersaiCertificateFilePath = Path.Combine(Kept, "cersai.crt"), cSignCertificateFilePath = GarvaNorTests.MakePfx(TempDir()), cSignCertificatePassword = "pw",
                Id_Type = shCkycSecured.IdType.PAN, Id_No = "ABCPT1234K" };

            // Search returns whether the call succeeded; the parsed reply fields are then read
            // back from the same object.
            Assert.True(search.Search());
            // Joining the echoed request fields and the reply fields with '|' puts them into one
            // comparison, so a failure shows every field at once. The first two must come back
            // equal to the FI_Code and Request_Id that were sent.
            Assert.Equal("IN1234|CKYC0001|30012345678901|RAVI KUMAR TIWARI|SURESH TIWARI|41", string.Join("|", search.FI_Code, search.Request_Id, search.CKYC_No_Ret, search.Name, search.Fathers_Name, search.Age));
        }

        // GenerateInstantMail keeps the mail (status 05) with its file and sends both at once, as ReKYC/pdfEsignSuccess mails the signed PDF.
        [Fact]
        public void AnInstantMailLeavesWithItsFile()
        {
            // The PDF file sits in its own temp folder and carries the GUID, so its encoded bytes
            // are unique to this run.
            string id = Guid.NewGuid().ToString("N"), pdf = Path.Combine(TempDir(), "signed.pdf");
            File.WriteAllText(pdf, "%PDF-1.4 signed kit " + id);
            var mail = new ssGenerateMail { cTo = "client@example.com", cSubject = "Your signed kit " + id, cBodyText = "<p>attached</p>", cIdType = "Client" };
            // The attachment is given by path with empty contents, so the file on disk is what
            // gets read and sent.
            mail.AddAttachment("signed.pdf", pdf, "", false);

            Assert.True(mail.GenerateInstantMail(), mail.cErrorMsg);

            string kept = Directory.GetFiles(Path.Combine(Kept, "mail")).Select(File.ReadAllText).Single(m => m.Contains(id));
            Assert.Contains("signed.pdf", kept);
            // Attachments travel base64-encoded with line breaks, so the CRLFs are removed before
            // searching. The first 40 characters encode exactly the first 30 bytes (40 / 4 × 3):
            // the fixed 20-byte "%PDF-1.4 signed kit " prefix plus the first 10 hex digits of the
            // GUID. Because 40 is a multiple of 4, those characters do not depend on what follows.
            Assert.Contains(Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("%PDF-1.4 signed kit " + id)).Substring(0, 40), kept.Replace("\r\n", ""));
            // The row left in ssMail2 must carry status 05. The subject can go straight into the
            // SQL because the GUID holds only hex digits.
            Assert.Equal("05", Convert.ToString(ssApp.oApp.oDbEngine.GetSingleField("SELECT statuscode FROM " + ssFunctions.GetDbTableName("ssMail2") + " WHERE subject = 'Your signed kit " + id + "'")));
        }

        // GenerateMail only queues the mail and its file for the mailer (ssMail2 and its attachments), sending nothing.
        [Fact]
        public void AQueuedMailKeepsItsFileForTheMailer()
        {
            string id = Guid.NewGuid().ToString("N");
            // The mail is given cStatusCode "00", the same code the rows queued in the
            // batch-mailer test start with.
            var mail = new ssGenerateMail { cTo = "client@example.com", cSubject = "Closure " + id, cBodyText = "<p>closure</p>", cStatusCode = "00" };
            // This attachment has no path and its contents are passed as text, so what is stored
            // comes from the string, not from a file.
            mail.AddAttachment("closure.pdf", "", "%PDF-1.4 closure", false);

            Assert.True(mail.GenerateMail(), mail.cErrorMsg);

            // filename and contents are joined with '|' in SQL so both columns are checked in one
            // assertion. Trim drops any whitespace the stored value carries around it.
            Assert.Equal("closure.pdf|%PDF-1.4 closure", Convert.ToString(ssApp.oApp.oDbEngine.GetSingleField("SELECT a.filename + '|' + a.contents FROM " + ssFunctions.GetDbTableName("ssMail2")
                + " m JOIN " + ssFunctions.GetDbTableName("ssMail2_Attachment") + " a ON a.slno = m.slno WHERE m.subject = 'Closure " + id + "'")).Trim());
            // No kept message may mention the GUID, which is how the test shows nothing went out
            // through SMTP.
            Assert.DoesNotContain(Directory.GetFiles(Path.Combine(Kept, "mail")).Select(File.ReadAllText), m => m.Contains(id));
        }

        [Fact]
        public void AQueuedMailKeepsTheBytesOfItsPdfFile()
        {
            string id = Guid.NewGuid().ToString("N"), pdf = Path.Combine(TempDir(), "kit.pdf");
            // The content is binary rather than text, so the check below shows how the queued
            // contents column keeps each raw byte.
            File.WriteAllBytes(pdf, new byte[] { 0x25, 0x50, 0x44, 0x46, 0x0A, 0x25, 0xE2, 0xE3, 0xCF, 0xD3 });
            var mail = new ssGenerateMail { cTo = "client@example.com", cSubject = "Kit " + id, cBodyText = "<p>kit</p>", cStatusCode = "00" };
            mail.AddAttachment("kit.pdf", pdf, "", false);

            Assert.True(mail.GenerateMail(), mail.cErrorMsg);

            // The expected string holds one character per written byte, in order. A decoding that
            // dropped, merged or replaced any byte would fail the comparison.
            Assert.Equal("%PDF\n%\u00E2\u00E3\u00CF\u00D3", Convert.ToString(ssApp.oApp.oDbEngine.GetSingleField("SELECT a.contents FROM " + ssFunctions.GetDbTableName("ssMail2")
                + " m JOIN " + ssFunctions.GetDbTableName("ssMail2_Attachment") + " a ON a.slno = m.slno WHERE m.subject = 'Kit " + id + "'")));
        }

        [Fact]
        public void SmsGoesToTheGatewayOfTheUrlTemplate()
        {
            // The gateway URL template, user and password come from the key data, as the library
            // would read them.
            var sms = new ssSMS
            {
                cSmsUrl = ssFunctions.GetKeyData("SCH_SMS_SmsUrl"),
                cUserID = ssFunctions.GetKeyData("SCH_SMS_UserID"),
                cPassword = ssFunctions.GetKeyData("SCH_SMS_Password"),
            };
            // A random six-digit code (100000 to 999998, since the upper bound is exclusive) marks
            // this run's line in sent.txt.
            string otp = new Random().Next(100000, 999999).ToString();

            // The message holds a CRLF and the number a leading 0. Both are rewritten before the
            // gateway records them, as the checks below show.
            Assert.True(sms.SendSMS("Your OTP is " + otp + ".\r\nDo not share it.", "09876543210", "1107160000000000001"), sms.cErrorMsg);

            Assert.StartsWith("SUCCESS|", sms.cSuccessMsg);
            // sent.txt gains a line per message. Last takes the newest line with this code, in
            // case an earlier run drew the same number.
            string sent = File.ReadAllLines(Path.Combine(Kept, "sms", "sent.txt")).Last(l => l.Contains(otp));
            // Worked example: 09876543210 is recorded as 919876543210 (leading 0 dropped, 91
            // prefixed), and the third SendSMS argument follows it unchanged. ".\r\nDo" becomes ".
            // Do", with CR and LF each replaced by a space.
            Assert.EndsWith("|919876543210|1107160000000000001|Your OTP is " + otp + ".  Do not share it.", sent);
        }

        [Fact]
        public void ASecondSmsOfTheSameSenderGoesToItsOwnNumber()
        {
            // One sender object is used for two sends, so nothing the first send leaves on the
            // object may carry over to the second.
            var sms = new ssSMS { cSmsUrl = ssFunctions.GetKeyData("SCH_SMS_SmsUrl"), cUserID = ssFunctions.GetKeyData("SCH_SMS_UserID"),
                cPassword = ssFunctions.GetKeyData("SCH_SMS_Password"), cSuccessMsg = "SUCCESS" };
            string otp = new Random().Next(100000, 999999).ToString();

            Assert.True(sms.SendSMS("First " + otp, "09876543210", "1107160000000000001"), sms.cErrorMsg);
            Assert.True(sms.SendSMS("Second " + otp, "09876543211", "1107160000000000001"), sms.cErrorMsg);

            // Only the newest line with the code is checked. It must hold the second number,
            // 919876543211, so a sender that reused the first number fails.
            Assert.EndsWith("|919876543211|1107160000000000001|Second " + otp, File.ReadAllLines(Path.Combine(Kept, "sms", "sent.txt")).Last(l => l.Contains(otp)));
        }

        // the desktop window the batch senders report to (they call its public ReceiveNotify)
        public class MainWindow
        {
            /// <summary>
            /// Notes gathers each status the sender reports. A ConcurrentQueue lets it be filled
            /// from whatever thread raises the report while the test reads it later. The notes
            /// become the failure message of the row counts.
            /// </summary>
            public readonly ConcurrentQueue<string> Notes = new ConcurrentQueue<string>();
            public void ReceiveNotify(ssScheduleStatusEventArgs e) { Notes.Enqueue(e.cStatus); }
        }

        /// <summary>
        /// Subscribes to the completion event before starting the work, so a completion raised
        /// during run is not missed. It then waits for that event or 60 seconds, whichever comes
        /// first. A timeout throws nothing: the test goes on and its assertions fail on whatever
        /// state was left.
        /// </summary>
        static async Task RunToEnd(Action<EventHandler> whenDone, Action run)
        {
            var done = new TaskCompletionSource<bool>();
            // TrySetResult lets the event fire more than once without throwing.
            whenDone((s, e) => done.TrySetResult(true));
            run();
            await Task.WhenAny(done.Task, Task.Delay(60000));
        }

        static int Sql(string sql, string id)
        {
            var command = new SqlCommand(sql, ssApp.oApp.oDbEngine.oConnection);
            command.Parameters.AddWithValue("@id", id);
            return Convert.ToInt32(command.ExecuteScalar());
        }

        // ssDigitMail, the batch mailer: the two queued mails (a .txt, and an .html that goes as PDF) leave through SMTP and their rows are marked sent
        // (queued above any other mail, e.g. the MTF intimation's priority 10, so that the run takes just these two).
        [Fact]
        public async Task QueuedMailsAreSentByTheMailerAndMarked()
        {
            // The GUID ends each subject, so LIKE '%' + @id selects just this test's rows, both
            // for the count and for the cleanup.
            string id = Guid.NewGuid().ToString("N");
            try
            {
                foreach (string file in new[] { "note.txt", "statement.html" })
                {
                    // One mail is queued per attachment, with priority 99 and status "00".
                    var queued = new ssGenerateMail { cTo = "client@example.com", cSubject = file + " " + id, cBodyText = "<p>attached</p>", cStatusCode = "00", nPriority = 99 };
                    // The attachment is given as HTML text naming the file and the GUID, with no
                    // path.
                    queued.AddAttachment(file, "", "<p>" + file + " " + id + "</p>");
                    Assert.True(queued.GenerateMail(), queued.cErrorMsg);
                }
                var window = new MainWindow();
                // nMailsToSend = 2 caps the run at two mails. The server and database names come
                // from the library's own connection, so the mailer reads the same queue
                // GenerateMail wrote.
                var mailer = new ssDigitMail { MainWindow = window, nMailSendingMethod = 0, nMailsToSend = 2, cServerName = ssApp.oApp.oDbEngine.cServerName,
                    cMailDatabaseName = ssApp.oApp.cMailDbName, cAdminDatabaseName = ssApp.oApp.cAdminDbName,
                    cSenderName = ssFunctions.GetKeyData("SCH_MAIL_SenderName"), cSenderEmail = ssFunctions.GetKeyData("SCH_MAIL_SenderEmail"),
                    cUserName = ssFunctions.GetKeyData("SCH_MAIL_UserName"), cPassword = ssFunctions.GetKeyData("SCH_MAIL_Password"), cMailHost = ssFunctions.GetKeyData("SCH_MAIL_MailHost"),
                    nMailPort = Convert.ToInt32(ssFunctions.GetKeyData("SCH_MAIL_MailPort")), EnableSsl = Convert.ToBoolean(ssFunctions.GetKeyData("SCH_MAIL_EnableSsl")) };

                // RunToEnd starts SendMail and returns once AfterTaskCompleted is raised or the
                // wait runs out.
                await RunToEnd(h => mailer.AfterTaskCompleted += h, mailer.SendMail);

                // Both rows must be marked: status 05, a non-empty sent date and the success
                // message for the recipient. On failure, the notes the mailer reported are shown.
                Assert.True(2 == Sql("SELECT COUNT(*) FROM " + ssFunctions.GetDbTableName("ssMail2") + " WHERE subject LIKE '%' + @id AND statuscode = '05' AND sentdate <> ''" +
                    " AND message = 'Email sent successfully to client@example.com'", id), string.Join("\n", window.Notes));
                string[] kept = Directory.GetFiles(Path.Combine(Kept, "mail")).Select(File.ReadAllText).Where(m => m.Contains(id)).ToArray();
                Assert.Equal(2, kept.Length);
                Assert.Contains(kept, m => m.Contains("note.txt"));
                // The HTML attachment must leave renamed to statement.pdf with PDF content, while
                // the .txt keeps its name.
                Assert.Contains(kept, m => m.Contains("statement.pdf") && m.Contains("JVBERi0")); // %PDF-
            }
            finally
            {
                // Attachments are deleted before their mails, matched through slno. This runs even
                // after a failed assertion, so leftover priority-99 rows do not reach the next
                // run's mailer.
                Sql("DELETE FROM " + ssFunctions.GetDbTableName("ssMail2_Attachment") + " WHERE slno IN (SELECT slno FROM " + ssFunctions.GetDbTableName("ssMail2") + " WHERE subject LIKE '%' + @id);" +
                    "DELETE FROM " + ssFunctions.GetDbTableName("ssMail2") + " WHERE subject LIKE '%' + @id", id);
            }
        }

        // ssDigitSMS, the batch SMS sender: the two SMS that ssGenerateSMS queued (dated 1900-01-01, its default) reach the gateway and their rows are marked sent.
        [Fact]
        public async Task QueuedSmsAreSentBySenderAndMarked()
        {
            // id is "TSMS" plus 8 hex digits (12 characters) and marks both SMS rows; the random
            // code marks the gateway lines.
            string id = "TSMS" + Guid.NewGuid().ToString("N").Substring(0, 8), otp = new Random().Next(100000, 999999).ToString();
            try
            {
                foreach (string mobile in new[] { "9876543210", "9876543211" })
                {
                    // Each SMS is queued in the library's own database under the same id. Here the
                    // numbers carry no leading 0.
                    var queued = new ssGenerateSMS { cServerName = ssApp.oApp.oDbEngine.cServerName, cDatabaseName = ssApp.oApp.cDbName, cId = id, cIdType = "CLIENT" };
                    Assert.True(queued.GenerateSms("Your OTP is " + otp, mobile), queued.cErrorMsg);
                }
                var window = new MainWindow();
                // nSmsToSend = 100 is a cap well above the two SMS queued here.
                var sender = new ssDigitSMS { MainWindow = window, nSmsToSend = 100, cServerName = ssApp.oApp.oDbEngine.cServerName, cDatabaseName = ssApp.oApp.cDbName,
                    dSmsFetchDate = ssConstants.SqlNullDateTime, cSmsUrl = ssFunctions.GetKeyData("SCH_SMS_SmsUrl"), cUserID = ssFunctions.GetKeyData("SCH_SMS_UserID"),
                    cPassword = ssFunctions.GetKeyData("SCH_SMS_Password"), cSuccessMsg = "SUCCESS", cFailMsg = "ERROR" };

                await RunToEnd(h => sender.AfterTaskCompleted += h, sender.SendSMS);

                // cDbName + "..sms" names the table in the library's database under its default
                // schema. Both rows must have status 05, a sent date and a reply message starting
                // SUCCESS|.
                Assert.True(2 == Sql("SELECT COUNT(*) FROM " + ssApp.oApp.cDbName + "..sms WHERE id = @id AND statuscode = '05' AND sentdate <> '' AND message LIKE 'SUCCESS|%'", id),
                    string.Join("\n", window.Notes));
                // Lines are matched on their ending, the exact message text, so both sends of this
                // run are found.
                string[] sent = File.ReadAllLines(Path.Combine(Kept, "sms", "sent.txt")).Where(l => l.EndsWith("|Your OTP is " + otp)).ToArray();
                Assert.Equal(2, sent.Length);
                // 9876543211 is recorded as 919876543211: a number without a leading 0 still gets
                // the 91 prefix.
                Assert.Contains(sent, l => l.Contains("|919876543211|"));
            }
            finally
            {
                // Removes this run's rows by id even if an assertion failed.
                Sql("DELETE FROM " + ssApp.oApp.cDbName + "..sms WHERE id = @id", id);
            }
        }

        [Fact]
        public void PanIsVerifiedWithASignedRequest()
        {
            // The request is signed with a new PFX and its password; the URL and user id come from
            // the key data.
            var nsdl = new PANVerificationNSDLv4
            {
                URL = ssFunctions.GetKeyData("NSDL_PAN_URL"),
                certificatePath = GarvaNorTests.MakePfx(TempDir()),
                PFXPassword = "pw",
                userID = ssFunctions.GetKeyData("NSDL_PAN_USERID"),
            };

            // Takes the PAN, the name and the birth date as a day-first string. The reply is
            // checked field by field below, with the name matching and the date not.
            PANVerificationNSDLv4Response res = nsdl.validatePAN("ABCPT1234K", "Ravi Kumar Tiwari", "16/08/1985");

            Assert.False(res.isError, res.cErrorMsg);
            Assert.Equal("1", res.responseCode);
            Assert.Equal("E", res.panStatus);
            Assert.True(res.nameMatched);
            Assert.False(res.dobMatched);
            Assert.Equal("Y", res.seedingstatus);
        }

        [Fact]
        public void AmfiMembersAndSchemesAreRead()
        {
            // The download folder is a fresh, empty temp folder.
            var amfi = new ssAMFI { cDownloadFolder = TempDir() };

            var data = amfi.GetAmfiData();

            var companies = data.Tables["Companies"];
            // Rows.Find works only when the Companies table has a primary key, so these lookups
            // also require GetAmfiData to key it by company code.
            Assert.Equal(4, companies.Rows.Count);
            Assert.Equal("B1", companies.Rows.Find("53")["AMF_Category"]);
            Assert.Equal("ZZ", companies.Rows.Find("42")["AMF_Category"]);
            var schemes = data.Tables["Schemes"];
            Assert.Equal(3, schemes.Rows.Count);
            // Schemes link to companies through AMC: scheme 112277 must belong to company 53.
            Assert.Equal("53", schemes.Select("Code = '112277'")[0]["AMC"]);
        }

        [Fact]
        public void NseSchemesAreReadFromEachFundHouse()
        {
            var nse = new shNSE { cDownloadFolder = TempDir() };

            // GetNseData returns object; asking for the DataSet format is what makes the cast
            // valid.
            var data = (System.Data.DataSet)nse.GetNseData(shNSE.DataFormat.DataSet);

            // The companies must come in this order, one per fund house.
            Assert.Equal(new[] { "ABSLMF", "AXISMF" }, data.Tables["Companies"].Rows.Cast<System.Data.DataRow>().Select(r => (string)r["NseCode"]));
            Assert.Equal(3, data.Tables["Schemes"].Rows.Count);
            Assert.Equal("INF846K01164", data.Tables["Schemes"].Select("Scheme_Code = 'AXIS01'")[0]["ISIN"]);
        }
    

        [Fact]
        public void BankAccountIsVerifiedWithCashfreeV2()
        {
            var api = new Connect_DotNet.CashFreeBankVerificationAPI();

            api.BankVerificationV2("50100123456789", "HDFC0000123", "TEST", Guid.NewGuid().ToString("N"));

            Assert.True(api.apiSuccess, api.apiResponse);
            Assert.Equal("RAVI KUMAR TIWARI", api.name_at_bank);
            Assert.Equal("FORT", api.branch);
            // The static check with another IFSC returns the raw JSON text, which is searched for
            // accountExists NO.
            Assert.Contains("\"accountExists\":\"NO\"", Connect_DotNet.CashFreeBankVerificationAPI.getBankVerificationDetails("50100123456789", "SBIN0001234"));
        }

        [Fact]
        public void MobileNumberIsScrubbedForDndAndItsCircleFound()
        {
            // The DND scrub takes the 10-digit number, while the circle lookup is given the same
            // number with a leading 0.
            var dnd = new ssMobileAPIs.DNDVerification().SingleScrubDNC("9876500002");
            var circle = new ssMobileAPIs.MobileCircle().GetMobileCircle("09876500002");

            Assert.Equal("OK", dnd["statusCode"]);
            // The reply is nested dictionaries: data, keyed by the scrubbed number, holds
            // categories, each mapped to a boolean.
            var cats = (System.Collections.Generic.Dictionary<string, object>)((System.Collections.Generic.Dictionary<string, object>)((System.Collections.Generic.Dictionary<string, object>)dnd["data"])["9876500002"])["categories"];
            Assert.Equal(true, cats["education"]);
            Assert.Equal(false, cats["call"]);
            Assert.Equal("Maharashtra", circle["CircleName"]);
            Assert.Equal("Yes", circle["DND"]);
        }

        [Fact]
        public void WhatsAppMessageIsSentThroughTheGraphApiOfTheKeyData()
        {
            string id = Guid.NewGuid().ToString("N");
            var msg = new Connect_DotNet.TorriRelAPI.WhatsappMessage { type = "text", to = "919876543210" };
            msg.text.body = "Your statement " + id;

            // SendMessage reports through sendingError, errorMsg and messageId rather than through
            // a return value.
            msg.SendMessage();

            Assert.False(msg.sendingError, msg.errorMsg);
            Assert.StartsWith("wamid.", msg.messageId);
            // Each sent.txt line starts with the message id the service returned, then
            // '|'-separated fields that include the recipient and the message type.
            string sent = File.ReadAllLines(Path.Combine(Kept, "whatsapp", "sent.txt")).Single(l => l.Contains(id));
            Assert.StartsWith(msg.messageId + "|", sent);
            Assert.Contains("|100200300400500|919876543210|text|", sent);
        }

        [Fact]
        public void NmfIIMasterListIsReadForTheStateAsked()
        {
            // The request for state MH must come back with return code "0" and exactly these two
            // cities, in this order.
            var cities = new garvaNor.dalteLio.MasterServices.City { StateCode = "MH" }.GetDataSet();

            Assert.Equal("0", cities.Tables["service_status"].Rows[0]["service_return_code"]);
            Assert.Equal(new[] { "Mumbai", "Pune" }, cities.Tables["service_response"].Rows.Cast<DataRow>().Select(r => (string)r["city_name"]));
        }

        [Fact]
        public void NmfIICustomerIsCreatedAndFoundByItsIin()
        {
            string name = "Try Investor " + Guid.NewGuid().ToString("N").Substring(0, 8);
            var create = new garvaNor.dalteLio.TransactionServices.CreateCustomer();
            // The request is built on the DataSet taken from CustomerData, given one
            // service_request row and assigned back before GetDataSet sends it. The name carries 8
            // hex digits so the lookup finds just this customer.
            DataSet customer = create.CustomerData;
            DataRow row = customer.Tables["service_request"].NewRow();
            row["inv_name"] = name;
            row["pan"] = "ABCDE1234F";
            customer.Tables["service_request"].Rows.Add(row);
            create.CustomerData = customer;

            // The IIN from the creation reply is passed to IIN_Details. Assert.Single then
            // requires exactly one customer for it.
            string iin = (string)create.GetDataSet().Tables["service_response"].Rows[0]["iin"];
            var found = new garvaNor.dalteLio.TransactionServices.IIN_Details { IIN = iin }.GetDataSet().Tables["service_response"];

            Assert.Equal(name, Assert.Single(found.Rows.Cast<DataRow>())["inv_name"]);
        }

        [Fact]
        public void NmfIIRedemptionExceptionIsKeptAndNumbered()
        {
            // A random eight-digit folio (10000000 to 99999998) lets the reply be matched to this
            // request.
            string folio = new Random().Next(10000000, 99999999).ToString();
            var redeem = new garvaNor.dalteLio.ExceptionTrxnServices.RedeemTrxnException();
            DataSet data = redeem.RedeemData;
            // An empty service_request row is sent together with one childtrans line carrying amc,
            // folio, product and amount.
            data.Tables["service_request"].Rows.Add(data.Tables["service_request"].NewRow());
            DataRow line = data.Tables["childtrans"].NewRow();
            line["amc"] = "TRYAMC";
            line["folio"] = folio;
            line["product_code"] = "TRYEQG";
            line["amt_unit"] = "2500";
            data.Tables["childtrans"].Rows.Add(line);
            redeem.RedeemData = data;

            DataRow reply = redeem.GetDataSet().Tables["service_response"].Rows[0];

            Assert.Equal(folio, reply["folio"]);
            Assert.Equal("Accepted", reply["trxn_status"]);
            // trxn_no must be one or more digits and nothing else.
            Assert.Matches("^[0-9]+$", (string)reply["trxn_no"]);
        }

        [Fact]
        public void NmfIISwitchIsKeptAsASwitch()
        {
            var switchTrxn = new garvaNor.dalteLio.TransactionServices.SwitchTrxn();
            DataSet data = switchTrxn.SwitchData;
            // Only an empty request row is sent; the reply must still type the transaction as
            // SWITCHTRXN.
            data.Tables["service_request"].Rows.Add(data.Tables["service_request"].NewRow());
            switchTrxn.SwitchData = data;

            Assert.Equal("SWITCHTRXN", switchTrxn.GetDataSet().Tables["service_response"].Rows[0]["trxn_type"]);
        }

        [Fact]
        public void NmfIIPurchaseExceptionIsKept()
        {
            var purchase = new garvaNor.dalteLio.ExceptionTrxnServices.PurchaseTrxnException();
            DataSet data = purchase.PurchaseData;
            data.Tables["service_request"].Rows.Add(data.Tables["service_request"].NewRow());
            purchase.PurchaseData = data;

            Assert.Equal("Accepted", purchase.GetDataSet().Tables["service_response"].Rows[0]["trxn_status"]);
        }
    }
}
