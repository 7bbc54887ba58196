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
        private string _cFailMsg = "";
        private string _cErrorMsg = "";

        public string cSmsUrl { get { return _cSmsUrl; } set { _cSmsUrl = value; } }
        //Must be url-encoded                                          
        public string cUserID { get { return System.Net.WebUtility.UrlDecode(_cUserID); } set { _cUserID = System.Net.WebUtility.UrlEncode(value); } }
        //Must be url-encoded     
        public string cPassword { get { return System.Net.WebUtility.UrlDecode(_cPassword); } set { _cPassword = System.Net.WebUtility.UrlEncode(value); } }
        public string cSuccessMsg { get => _cSuccessMsg;set => _cSuccessMsg = value; }
        public string cFailMsg { get => _cFailMsg; set => _cFailMsg = value; }
        public string cErrorMsg { get => _cErrorMsg; }

        public bool SendSMS(string cMessage, string cMobileNumber, string cDltContentId)
        {
            cMessage = cMessage.Replace('\t', ' ');
            cMessage = cMessage.Replace('\r', ' ');
            cMessage = cMessage.Replace('\n', ' ');

            cMessage = System.Net.WebUtility.UrlEncode(cMessage).Replace(".", "%2E");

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

            cMobileNumber = cMobileNumber.TrimStart(new char[] { '0' });
            if (!cMobileNumber.StartsWith("91") && !lIs91Needed)
            {
                cMobileNumber = "91" + cMobileNumber;
            }
            else if (cMobileNumber.StartsWith("91") && lIs91Needed)
            {
                cMobileNumber = cMobileNumber.Substring(2);
            }

            _cSmsUrl = _cSmsUrl.Replace("<<cUserID>>", _cUserID);
            _cSmsUrl = _cSmsUrl.Replace("<<cPassword>>", _cPassword);
            _cSmsUrl = _cSmsUrl.Replace("<<cMessage>>", cMessage);
            _cSmsUrl = _cSmsUrl.Replace("<<cPhoneNumber>>", cMobileNumber); //91 is the default country code for India
            _cSmsUrl = _cSmsUrl.Replace("<<cDltContentId>>", cDltContentId);

            string cResponse = "";
            try
            {
                cResponse = ssFunctions.GetUrlResponse(_cSmsUrl, "", "", 100000, ssEnums.WebResponseType.ResponseStream);
            }
            catch (Exception err)
            {
                _cErrorMsg = err.Message;
                return false;
            }

            if (cResponse.ToLower().Contains(_cSuccessMsg.ToLower()))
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
