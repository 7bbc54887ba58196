/*
 * Wraps a single web request. Set Url and optionally PostContent, RequestTimeout and
 * webResponseType, then call GetStringOrXml for the body or GetDataSet to parse it as XML.
 * Failures are not thrown; the exception message is returned or kept in ErrorMsg.
 */
using System;

namespace garvaNor
{
    public class ssInetProc : ssObject
    {
        #region Properties and Class Vairables
        public string Url
        {
            get { return _Url; }
            set { _Url = value; }
        }

        public string PostContent
        {
            set { _PostContent = value; }
        }

        public int RequestTimeout
        {
            set { _RequestTimeout = value; }
        }

        public ssEnums.WebResponseType webResponseType
        {
            set { _webResponseType = value; }
        }

        public string ErrorMsg
        {
            get { return _ErrorMsg; }
        }

        private string _Url = "";
        private string _PostContent = "";
        /// <summary>
        /// Passed through as -1 when never set.
        /// </summary>
        private int _RequestTimeout = -1;
        private ssEnums.WebResponseType _webResponseType = ssEnums.WebResponseType.ResponseStream;
        private string _ErrorMsg = "";
        #endregion

        public string GetStringOrXml()
        {
            string cResult = "";
            try
            {
                // Empty PostContent chooses the overload without a body; otherwise the content is
                // posted.
                if (_PostContent == "")
                {
                    cResult = ssFunctions.GetUrlResponse(_Url, "", "", _RequestTimeout, _webResponseType);
                }
                else
                {
                    cResult = ssFunctions.GetUrlResponse(_Url, _PostContent, "", "", _RequestTimeout, _webResponseType);
                }
            }
            catch (Exception ex)
            {
                // The error text becomes the result, so callers must check ErrorMsg to tell a
                // failure from a reply. ErrorMsg is never cleared, so it can hold an earlier
                // call's error.
                cResult = ex.Message;
                _ErrorMsg = cResult;
            }
            return cResult;
        }

        /// <summary>
        /// Parses whatever GetStringOrXml returned. If parsing throws, it returns null and ErrorMsg
        /// holds the parse error, replacing any request error.
        /// </summary>
        public System.Data.DataSet GetDataSet()
        {
            string cResult = GetStringOrXml();
            System.Data.DataSet dSet = null;
            try
            {
                dSet = ssFunctions.Xml2DataSet(cResult, ssConstants.XmlString);
            }
            catch (Exception ex)
            {
                _ErrorMsg = ex.Message;
            }
            return dSet;
        }
    }
}
