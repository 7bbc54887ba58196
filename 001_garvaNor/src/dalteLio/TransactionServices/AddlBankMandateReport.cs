/*
 * Builds the additional-bank-mandate report request by editing the base XML document directly. The
 * constructor appends an empty cust_id element to the existing service_request element, and
 * setting IIN fills it and refreshes PostContent.
 */
using System.Xml;

namespace garvaNor.dalteLio.TransactionServices
{
    public class AddlBankMandateReport : dalteLio
    {
        #region " data members "

        private string _IIN = "";

        #endregion

        #region " methods, properties, events "

        public string IIN
        {
            set
            {
                this._IIN = value;

                // Writes into the first cust_id element in document order, the one the constructor
                // appended; setting IIN again overwrites it rather than adding another.
                XmlNodeList dateEls = xmlDoc.GetElementsByTagName("cust_id");
                dateEls[0].InnerText = this._IIN;

                this.PostContent = xmlDoc.OuterXml;
            }
        }

        #endregion

        #region " constructors / destructor "

        public AddlBankMandateReport()
            : base(dalteLio.Services.TransactionServices)
        {
            this.Url += "ADDLBANKMANDATEREPORT";

            XmlNode myService = xmlDoc.GetElementsByTagName("service_request")[0];
            XmlElement iinEle = xmlDoc.CreateElement("cust_id");
            myService.AppendChild(iinEle);
        }

        #endregion
    }
}
