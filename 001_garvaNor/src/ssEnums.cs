/*
 * Groups the named choices used across the program: bounce classifications, database connection
 * kinds, authentication modes and web response forms. Several members carry XmlEnum attributes, so
 * the XML form of a value is descriptive text rather than the member name. Some members are
 * aliases that share a number with another member.
 */
using System;
using System.Linq;
using System.Xml.Serialization;

namespace garvaNor
{
    public static class ssEnums
    {
        /// <summary>
        /// Values run from 0 to 15 in sequence. XmlSerializer writes and reads each member's
        /// XmlEnum sentence instead of its name, so editing a sentence changes the XML form that
        /// stored data must match.
        /// </summary>
        public enum BouncedMailRule
        {
            [XmlEnum("Mail sent successfully.")]
            NoBounce = 0,
            [XmlEnum("Hard Bounce. The email could not be delivered and BounceAddress contains the failed email address.")]
            HardBounce = 1,
            [XmlEnum("Soft Bounce. A temporary condition exists causing the email delivery to fail. The BounceAddress property contains the failed email address.")]
            SoftBounce = 2,
            [XmlEnum("General Bounced Mail, cannot determine if it is hard or soft, and the email address is not available.")]
            GeneralBounce_NoEmailAddress = 3,
            [XmlEnum("General Bounced Mail, cannot determine if it is hard or soft, but an email address is available.")]
            GeneralBounce = 4,
            [XmlEnum("Mail Block. A bounce occurred because the sender was blocked.")]
            MailBlocked = 5, 
            [XmlEnum("Auto-Reply/Out-of-Office email.")]
            AutoReply = 6,
            [XmlEnum("Transient message, such as 'Delivery Status / No Action Required'.")]
            TransientFailure = 7,
            [XmlEnum("Subscribe request.")]
            SubscribeRequest = 8,
            [XmlEnum("Unsubscribe request.")]
            UnsubscribeRequest = 9,
            [XmlEnum("Virus email notification.")]
            VirusNotification = 10,
            [XmlEnum("Suspected Bounce, but no other information is available.")]
            SuspectedBounce = 11,
            [XmlEnum("Challenge/Response - Auto-reply message sent by SPAM software where only verified email addresses are accepted.")]
            Challenge = 12,
            [XmlEnum("Address Change Notification Messages.")]
            AddressChange = 13,
            [XmlEnum("Success DSN indicating that the message was successfully relayed.")]
            SuccessDSN = 14, 
            [XmlEnum("Abuse/fraud feedback report.")]
            Abuse     = 15
        }

        /// <summary>
        /// Values are given explicitly as 0 to 2, so reordering the members does not renumber them.
        /// </summary>
        public enum ConnectionType
        {
            SqlConnection = 0,
            OleDb = 1,
            Odbc = 2
        }

        /// <summary>
        /// WindowAuthentication is an alias of WindowsAuthentication. Both names parse to 0 and
        /// compare equal, and which of the two ToString returns for 0 is not guaranteed.
        /// </summary>
        public enum AuthenticationType
        {
            WindowsAuthentication = 0,
            ServerAuthentication = 1,
            WindowAuthentication = WindowsAuthentication
        }

        /// <summary>
        /// ResponseStatus shares the value 0 and STRING shares the value 1. Neither alias has its
        /// own XmlEnum text.
        /// </summary>
        public enum WebResponseType
        {
            [XmlEnum("Status Description returned from URL.")]
            StatusDescription = 0,
            [XmlEnum("Response Stream that can also be an web-page.")]
            ResponseStream = 1,
            ResponseStatus = StatusDescription,
            STRING = ResponseStream
        }
    }
}
