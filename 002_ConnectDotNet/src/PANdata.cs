/*
 * Turns a PAN certificate XML string into read-only string properties. Assigning panXML stores the
 * raw text and then calls setValues, which loads it into an XmlDocument and copies attributes of
 * the root element, of IssuedTo/Person, of its Photo child and of CertificateData/PAN into the
 * backing fields. Each value passes through setDefaultValue, so a missing or empty attribute
 * becomes "". Any exception while parsing is swallowed, so fields assigned before the failure keep
 * their new values and the rest keep what they held before. No other property has a setter, so
 * setting panXML is the only way to fill them.
 */
using System;
using System.Xml;
using System.Xml.XPath;

namespace Connect_DotNet
{
    public class PANdata
    {
        /// <summary>
        /// Keeps the raw text even when parsing fails, because the setter stores it before
        /// setValues runs.
        /// </summary>
        private string _panXML = "";
        public string panXML {
            get { return _panXML; }
            set { _panXML = value; setValues(value); }
        }

        private string _language = "";
        public string language
        {
            get { return _language; }
        }
        private string _number = "";
        public string number
        {
            get { return _number; }
        }
        private string _issuedAt = "";
        public string issuedAt
        {
            get { return _issuedAt; }
        }
        private string _issueDate = "";
        public string issueDate
        {
            get { return _issueDate; }
        }
        private string _validFromDate = "";
        public string validFromDate
        {
            get { return _validFromDate; }
        }
        private string _status = "";
        public string status
        {
            get { return _status; }
        }
        private string _uid = "";
        public string uid
        {
            get { return _uid; }
        }
        private string _name = "";
        public string name
        {
            get { return _name; }
        }
        private string _dob = "";
        public string dob
        {
            get { return _dob; }
        }
        private string _swd = "";
        public string swd
        {
            get { return _swd; }
        }
        private string _swdIndicator = "";
        public string swdIndicator
        {
            get { return _swdIndicator; }
        }
        private string _gender = "";
        public string gender
        {
            get { return _gender; }
        }
        private string _maritalStatus = "";
        public string maritalStatus
        {
            get { return _maritalStatus; }
        }
        private string _religion = "";
        public string religion
        {
            get { return _religion; }
        }
        private string _phone = "";
        public string phone
        {
            get { return _phone; }
        }
        private string _email = "";
        public string email
        {
            get { return _email; }
        }
        /// <summary>
        /// Holds the format attribute of the Photo element, not the image data itself.
        /// </summary>
        private string _Photo = "";
        public string Photo
        {
            get { return _Photo; }
        }
        private string _verifiedOn = "";
        public string verifiedOn
        {
            get { return _verifiedOn; }
        }

        /// <summary>
        /// Fields are assigned one by one in source order, so a failure part-way leaves a mix of
        /// newly parsed and earlier values.
        /// </summary>
        private void setValues(string cXML)
        {
            try
            {

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(cXML);


                // The ?. turns a missing attribute into null, which setDefaultValue maps to "".
                _language = setDefaultValue(xmlDoc.DocumentElement.Attributes["language"]?.InnerText,"");

                _number = setDefaultValue(xmlDoc.DocumentElement.Attributes["number"]?.InnerText, "");
                _issuedAt = setDefaultValue(xmlDoc.DocumentElement.Attributes["issuedAt"]?.InnerText, "");
                _issueDate = setDefaultValue(xmlDoc.DocumentElement.Attributes["issueDate"]?.InnerText, "");
                _validFromDate = setDefaultValue(xmlDoc.DocumentElement.Attributes["validFromDate"]?.InnerText, "");
                _status = setDefaultValue(xmlDoc.DocumentElement.Attributes["status"]?.InnerText, "");

                // The path is relative to the root element; if IssuedTo/Person is absent,
                // SelectSingleNode returns null, the Attributes access throws, and the catch
                // leaves this and every later field unchanged.
                _uid = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("IssuedTo/Person").Attributes["uid"]?.InnerText, "");
                _name = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("IssuedTo/Person").Attributes["name"]?.InnerText, "");
                _dob = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("IssuedTo/Person").Attributes["dob"]?.InnerText, "");
                _swd = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("IssuedTo/Person").Attributes["swd"]?.InnerText, "");
                _swdIndicator = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("IssuedTo/Person").Attributes["swdIndicator"]?.InnerText, "");
                _gender = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("IssuedTo/Person").Attributes["gender"]?.InnerText, "");
                _maritalStatus = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("IssuedTo/Person").Attributes["maritalStatus"]?.InnerText, "");
                _religion = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("IssuedTo/Person").Attributes["religion"]?.InnerText, "");
                _phone = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("IssuedTo/Person").Attributes["phone"]?.InnerText, "");
                _email = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("IssuedTo/Person").Attributes["email"]?.InnerText, "");
                // Photo and CertificateData/PAN use ?. on the node as well, so their absence
                // yields "" instead of ending the parse.
                _Photo = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("IssuedTo/Person/Photo")?.Attributes["format"]?.InnerText, "");
                _verifiedOn = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("CertificateData/PAN")?.Attributes["verifiedOn"]?.InnerText, "");
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Maps null or "" to the default and passes any other value through, e.g. null gives ""
        /// and "M" gives "M".
        /// </summary>
        public static string setDefaultValue(string cValue, string cDefaultValue = "")
        {
            return string.IsNullOrEmpty(cValue) ? cDefaultValue : cValue;
        }
    }
}
