/*
 * Sends one e-mail, either through a local Outlook profile over COM or directly through an SMTP
 * server, using the recipient, subject, body and sender values set through the properties.
 * AddAttachment collects attachments ahead of time into one of two lists, chosen by the current
 * sending method, so nMailSendingMethod must be set before any attachment is added. SendMail
 * dispatches on that same value. Both routes report failure by returning false and putting the
 * reason in cErrorMsg.
 */
#region

using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;

using System.Text;
using System.Threading;
using Microsoft.Office.Interop.Outlook;
using Attachment = System.Net.Mail.Attachment;
using Exception = System.Exception;

#endregion

namespace garvaNor
{

    public class ssMail : ssObject
    {
        /// <summary>
        /// Cast from the raw flag value so it can be OR-ed with the named protocol members when old
        /// protocols are allowed.
        /// </summary>
        private const SecurityProtocolType Tls13 = (SecurityProtocolType)12288;

        private int _nMailSendingMethod;
        private int _nMailPort;




      
        private string _cTo = "";
        private string _cCc = "";
        private string _cSubject = "";
        private string _cBodyText = "";
        private string _cSenderName = "";
        private string _cSenderEmail = "";
        private string _cMailHost = "";
        private string _cUserName = "";
        private string _cPassword = "";
        private bool _EnableSsl = true;
        private bool _useOldProtocols = false;
        private bool _IsBodyHtml = true;
        private string _cErrorMsg = "";

        public int nMailSendingMethod
        {
            get { return _nMailSendingMethod; }
            set { _nMailSendingMethod = value; }
        }

        public int nMailPort
        {
            get { return _nMailPort; }
            set { _nMailPort = value; }
        }

        public string cTo
        {
            get { return _cTo; }
            set { _cTo = value; }
        }

        public string cCc
        {
            get { return _cCc; }
            set { _cCc = value; }
        }

        public string cSubject
        {
            get { return _cSubject; }
            set { _cSubject = value; }
        }

        public string cBodyText
        {
            get { return _cBodyText; }
            set { _cBodyText = value; }
        }

        public string cSenderName
        {
            get { return _cSenderName; }
            set { _cSenderName = value; }
        }

        public string cSenderEmail
        {
            get { return _cSenderEmail; }
            set { _cSenderEmail = value; }
        }

        public string cMailHost
        {
            get { return _cMailHost; }
            set { _cMailHost = value; }
        }

        public string cUserName
        {
            get { return _cUserName; }
            set { _cUserName = value; }
        }

        public string cPassword
        {
            get { return _cPassword; }
            set { _cPassword = value; }

        }

        public bool EnableSsl
        {
            get { return _EnableSsl; }
            set { _EnableSsl = value; }
        }
        /// <summary>
        /// True or False Only
        /// </summary>
        public bool useOldProtocols
        {
            get { return _useOldProtocols; }
            set { _useOldProtocols = value; }
        }
        /// <summary>
        /// Normal text or HTML Not used in Outlook sending method
        /// </summary>
        public bool IsBodyHtml
        {
            get { return _IsBodyHtml; }
            set { _IsBodyHtml = value; }
        }

        public string cErrorMsg
        {
            get { return _cErrorMsg; }
        }

        /// <summary>
        /// A caller-supplied Outlook instance is reused; when this is null, each Outlook send
        /// starts its own instance.
        /// </summary>
        public Application oOutlook;

        /// <summary>
        /// Send mail via Outlook or via SMTP.
        /// Set nMailSendingMethod=1 For Outlook or nMailSendingMethod=0 For SMTP. 
        /// </summary>
        public bool SendMail()
        {
            bool result = false;

            // Values other than 0 and 1 match neither branch, so the method returns false and
            // leaves cErrorMsg unchanged.
            if (_nMailSendingMethod == ssConstants.MSOUTLOOK)
            {
                result = SendMailViaOutlook();
            }
            else if (_nMailSendingMethod == ssConstants.SMTP)
            {
                result = SendMailViaSMTP();
            }
            return result;
        }

        private bool SendMailViaOutlook()
        {
            Application oOutlookApp = oOutlook;
            MailItem oMailItem = null;
            NameSpace oNs = null;
            MAPIFolder oFolder = null;
            try
            {
                // Without a caller-supplied instance, Outlook is started through COM from its
                // class id and cast to the interop Application type.
                if (oOutlookApp == null)
                {
                    Type officeAppType = Type.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046"));
                    oOutlookApp = (Application)Activator.CreateInstance(officeAppType);
                }

                oMailItem = oOutlookApp.CreateItem(OlItemType.olMailItem) as MailItem;
                oNs = oOutlookApp.GetNamespace("MAPI");
                oFolder = oNs.GetDefaultFolder(OlDefaultFolders.olFolderInbox);

               
                // Outlook separates recipients with semicolons, so comma-separated lists are
                // converted; for example, "a,b" becomes "a;b".
                oMailItem.To = _cTo.Replace(",", ";");
                oMailItem.CC = _cCc.Replace(",", ";");
                oMailItem.Subject = _cSubject;
                oMailItem.HTMLBody = _cBodyText;

                // These are the paths queued by AddAttachment while the method was 1; attaching
                // them by value embeds the file contents in the item.
                foreach (var at in lstAttachmentPaths)
                {
                    //Create the attachment
                    oMailItem.Attachments.Add(at, OlAttachmentType.olByValue);
                }

                // Save the message.
                oMailItem.Close(OlInspectorClose.olSave);
                oMailItem.Send();

                oMailItem = null;

            }
            catch (Exception ex)
            {
                _cErrorMsg = ex.Message;
                return false;
            }

            return true;
        }

        private bool SendMailViaSMTP()
        {
            // The checks collect every missing setting instead of stopping at the first, so the
            // caller sees all problems at once. For example, an empty cTo and a zero nMailPort
            // produce "Recipient eMail ID not provided." and "SMTP Server Port not provided."
            // joined by a line break.
            _cErrorMsg = "";

            if (_cSenderEmail == "")
            {
                _cErrorMsg = "Sender eMail ID not provided.\r\n";
            }

            if (_cTo == "")
            {
                _cErrorMsg += "Recipient eMail ID not provided.\r\n";
            }

            if (_cPassword == "")
            {
                _cErrorMsg += "Sender eMail Password not provided.\r\n";
            }

            if (_nMailPort == 0)
            {
                _cErrorMsg += "SMTP Server Port not provided.\r\n";
            }

            if (_cMailHost == "")
            {
                _cErrorMsg += "SMTP Host Name not provided.\r\n";
            }

            if (!IsAttachmentSuccess)
            {
                _cErrorMsg += "Failed attaching file(s).\r\n";
            }

            // Removes the CR/LF left after the last appended message, so cErrorMsg is empty
            // exactly when every check passed.
            _cErrorMsg = _cErrorMsg.TrimEnd("\r\n".ToCharArray());

            if (_cErrorMsg != "")
            {
                return false;
            }

            // Commas and semicolons are both accepted as separators; "a, b;c" splits into "a", "
            // b" and "c".
            var to = _cTo.Replace(',', ';').Split(';');

            // The first entry becomes the initial To address through the constructor, and From is
            // then replaced by a MailAddress built from the separate address and display name.
            var oMailMessage = new MailMessage(_cSenderName + "<" + _cSenderEmail + ">", to[0]);

            oMailMessage.From = new MailAddress(_cSenderEmail, _cSenderName);

            // Blank entries left by trailing separators are skipped, and so are addresses already
            // present, so the first recipient added by the constructor is not added twice. Entries
            // that ssExtensions.IsValidEmail rejects are dropped without any error.
            foreach (var t in to)
            {
                if (string.IsNullOrWhiteSpace(t))
                    continue;

                if (ssExtensions.IsValidEmail(t))
                {
                    if (!oMailMessage.To.Contains(new MailAddress(t.Trim())))
                        oMailMessage.To.Add(t);
                }
            }

            var cc = _cCc.Replace(',', ';').Split(';');

            // CC entries are split the same way but get no duplicate check; only those accepted by
            // ssExtensions.IsValidEmail are added.
            foreach (var c in cc)
            {
                if (ssExtensions.IsValidEmail(c))
                    oMailMessage.CC.Add(c);
            }

            oMailMessage.Subject = _cSubject;
            oMailMessage.SubjectEncoding = Encoding.UTF8;
            oMailMessage.Body = _cBodyText;
            oMailMessage.BodyEncoding = Encoding.UTF8;
            oMailMessage.IsBodyHtml = _IsBodyHtml;

            // These are the attachments built by AddAttachment while the method was 0; they are
            // disposed together with the message in the finally block.
            foreach (var attach in lstAttachments)
            {
                oMailMessage.Attachments.Add(attach);
            }
            var smtp = new SmtpClient();
            // ServicePointManager.SecurityProtocol is process-wide, so this choice also applies to
            // every later TLS connection the application opens, not only this SMTP client.
            if (_useOldProtocols)
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12 | Tls13;
            }
            else
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            }

            // Default Windows credentials are switched off so that the server receives the
            // explicit user name and password.
            smtp.UseDefaultCredentials = false;
            smtp.Credentials = new NetworkCredential(_cUserName, _cPassword);
            smtp.DeliveryMethod = SmtpDeliveryMethod.Network;
            smtp.EnableSsl = _EnableSsl;
            smtp.Port = _nMailPort; // e.g. this is setting to 587 standard port
            smtp.Host = _cMailHost; // e.g. 'smtp.gmail.com','smtp-mail.outlook.com' etc.

            try
            {
                smtp.Send(oMailMessage); // Send eMail
                //This could throw Exceptions like SmtpFailedRecipientException.
            }
            catch (SmtpFailedRecipientsException fe)
            {
                // Failed recipients whose mailbox is busy or unavailable are collected; after two
                // seconds the message is resent once, to those recipients only. Any other status
                // stops at that recipient, names it in cErrorMsg and returns false.
                var busyRecipients = new List<string>();
                for (int i = 0; i < fe.InnerExceptions.Length; i++)
                {
                    SmtpStatusCode status = fe.InnerExceptions[i].StatusCode;
                    if (status == SmtpStatusCode.MailboxBusy
                        ||
                        status == SmtpStatusCode.MailboxUnavailable)
                    {
                        busyRecipients.Add(fe.InnerExceptions[i].FailedRecipient);
                    }
                    else
                    {
                        _cErrorMsg = "Failed to deliver message to " +
                               fe.InnerExceptions[i].FailedRecipient;
                        return false;
                    }
                }
                if (busyRecipients.Count > 0)
                {
                    try
                    {
                        oMailMessage.To.Clear();
                        oMailMessage.CC.Clear();
                        foreach (var r in busyRecipients)
                            oMailMessage.To.Add(r);
                        Thread.Sleep(2000);
                        smtp.Send(oMailMessage);
                    }
                    catch (Exception ex)
                    {
                        _cErrorMsg = ssFunctions.getErrorWithInnerException(ex);
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // All other failures, such as connection or authentication errors, store the text
                // built by ssFunctions.getErrorWithInnerException.
                _cErrorMsg = ssFunctions.getErrorWithInnerException(ex);
                return false;
            }
            finally
            {
                // Runs on every exit from the try, including the early return, and releases the
                // message with its attachment streams and the SMTP client.
                oMailMessage.Dispose();
                smtp.Dispose();
            }
            return true;
        }


        /// <summary>
        /// Holds the SMTP attachments; each one keeps its file open from AddAttachment until the
        /// message is disposed after sending.
        /// </summary>
        List<Attachment> lstAttachments = new List<Attachment>();
        /// <summary>
        ///  Add attachment file paths in this array,these will be sent along with mail.Media type e.g MediaTypeNames.Application.Pdf
        ///  Use constants in System.Net.Mime.MediaTypeNames namespace,like MediaTypeNames.Application.Pdf. 
        /// </summary>
        public bool AddAttachment(string cAttachmentPath, string cMediaType = null)
        {
            bool result = true;
            try
            {
                Attachment oAttachment = null;
                // The list an attachment goes into depends on the method set at this moment. If
                // nMailSendingMethod is switched afterwards, the attachment stays in the list the
                // other route never reads.
                if (_nMailSendingMethod == ssConstants.SMTP)//SMTP attachment
                {
                    // Building the Attachment opens the file, so a missing or locked file fails
                    // here and is reported through the return value and cErrorMsg.
                    oAttachment = cMediaType == null ? new Attachment(cAttachmentPath) : new Attachment(cAttachmentPath, cMediaType); // Mono refuses a null media type
                    lstAttachments.Add(oAttachment);
                }
                else if (_nMailSendingMethod == ssConstants.MSOUTLOOK)//OutLook attachment
                {
                    // For Outlook only the path is stored; the file is first read when
                    // SendMailViaOutlook attaches it.
                    lstAttachmentPaths.Add(cAttachmentPath);
                    oAttachment?.Dispose();
                }

            }
            catch (Exception ex)
            {
                _cErrorMsg = ex.Message;
                result = false;
            }
            IsAttachmentSuccess = result;
            return result;
        }

        //Add attachment for ootlook
        List<string> lstAttachmentPaths = new List<string>();
        /// <summary>
        /// Holds only the result of the most recent AddAttachment call; SendMailViaSMTP refuses to
        /// send while it is false.
        /// </summary>
        bool IsAttachmentSuccess = true;

    }
}
