/*
 * Sends one SMS by filling a configured URL template, calling it over HTTP, and judging success by
 * a marker text in the reply. Before calling SendSMS, the caller sets cSmsUrl with its
 * <<cUserID>>, <<cPassword>>, <<cMessage>>, <<cPhoneNumber>> and <<cDltContentId>> placeholders,
 * the credentials, and cSuccessMsg. The outcome text ends up in cSuccessMsg, or in cFailMsg and
 * cErrorMsg.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;

namespace garvaNor
{
    public class ssSMS : ssObject
    {
        private string _cSmsUrl = "";
        private string _cUserID = "";
        private string _cPassword = "";
        private string _cSuccessMsg = "";
        private string _cSuccessMark = "";
        private string _cFailMsg = "";
        private string _cErrorMsg = "";

        public string cSmsUrl { get { return _cSmsUrl; } set { _cSmsUrl = value; } }
        //Must be url-encoded                                          
        public string cUserID { get { return System.Net.WebUtility.UrlDecode(_cUserID); } set { _cUserID = System.Net.WebUtility.UrlEncode(value); } }
        //Must be url-encoded     
        public string cPassword { get { return System.Net.WebUtility.UrlDecode(_cPassword); } set { _cPassword = System.Net.WebUtility.UrlEncode(value); } }
        /// <summary>
        /// Setting this also sets the success mark that SendSMS searches for. After a successful
        /// send the getter returns the reply, while the mark keeps the value that was set.
        /// </summary>
        public string cSuccessMsg { get => _cSuccessMsg;set => _cSuccessMsg = _cSuccessMark = value; }
        public string cFailMsg { get => _cFailMsg; set => _cFailMsg = value; }
        public string cErrorMsg { get => _cErrorMsg; }

        public bool SendSMS(string cMessage, string cMobileNumber, string cDltContentId)
        {
            cMessage = cMessage.Replace('\t', ' ');
            cMessage = cMessage.Replace('\r', ' ');
            cMessage = cMessage.Replace('\n', ' ');

            // Tabs and line breaks have already become spaces; the dot is then escaped by hand.
            // For example, "Hi.\nOk" becomes "Hi. Ok", encoding gives "Hi.+Ok", and the
            // replacement gives "Hi%2E+Ok".
            cMessage = System.Net.WebUtility.UrlEncode(cMessage).Replace(".", "%2E");

            // lIs91Needed becomes true when cSmsUrl starts with one of these URLs. The 91 prefix
            // is then removed; for all other URLs it is added.
            string[] arrSmsFailUrl = new string[] { "http://pro.smsmyntraa.com/api/sendmsg.php", "http://sms.smsmyntraa.com/api/sendmsg.php" };
            bool lIs91Needed = false;
            foreach (string cFail in arrSmsFailUrl)
            {
                if (_cSmsUrl.ToLower().StartsWith(cFail))
                {
                    lIs91Needed = true;
                    break;
                }
            }

            // Leading zeros are removed first, so 09876543210 becomes 9876543210, and then
            // 919876543210 for other URLs. For the listed URLs, 919876543210 becomes 9876543210.
            cMobileNumber = cMobileNumber.TrimStart(new char[] { '0' });
            if (!cMobileNumber.StartsWith("91") && !lIs91Needed)
            {
                cMobileNumber = "91" + cMobileNumber;
            }
            else if (cMobileNumber.StartsWith("91") && lIs91Needed)
            {
                cMobileNumber = cMobileNumber.Substring(2);
            }

            // The user ID and password are stored in encoded form, so they go into the URL already
            // encoded. cDltContentId is inserted as given.
            string cUrl = _cSmsUrl.Replace("<<cUserID>>", _cUserID);
            cUrl = cUrl.Replace("<<cPassword>>", _cPassword);
            cUrl = cUrl.Replace("<<cMessage>>", cMessage);
            cUrl = cUrl.Replace("<<cPhoneNumber>>", cMobileNumber); //91 is the default country code for India
            cUrl = cUrl.Replace("<<cDltContentId>>", cDltContentId);

            string cResponse = "";
            try
            {
                // Only a failure to get a reply counts as an error here. The reply itself is
                // judged below.
                cResponse = ssFunctions.GetUrlResponse(cUrl, "", "", 100000, ssEnums.WebResponseType.ResponseStream);
            }
            catch (Exception err)
            {
                _cErrorMsg = err.Message;
                return false;
            }

            // The search for the mark ignores case, and an empty mark is found in any reply.
            if (cResponse.ToLower().Contains(_cSuccessMark.ToLower()))
            {
                _cSuccessMsg = cResponse;
                return true;
            }
            else
            {
                _cFailMsg = cResponse;
                _cErrorMsg = _cFailMsg;
                return false;
            }
        }
    }
}
