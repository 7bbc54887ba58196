/*
 * Builds the IIN modification-status request. The constructor appends an empty iin element under
 * service_request, and the IIN setter fills it and re-serializes the document into PostContent.
 */
using System.Xml;

namespace garvaNor.dalteLio.TransactionServices
{
    public class IIN_ModificationStatus : dalteLio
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

                XmlNodeList dateEls = xmlDoc.GetElementsByTagName("iin");
                // The value becomes a text node, so characters such as < are escaped when OuterXml
                // is produced.
                dateEls[0].InnerText = this._IIN;

                this.PostContent = xmlDoc.OuterXml;
            }
        }

        #endregion

        #region " constructors / destructor "

        public IIN_ModificationStatus()
            : base(dalteLio.Services.TransactionServices)
        {
            this.Url += "IINMODIFICATIONSTATUS";

            XmlNode myService = xmlDoc.GetElementsByTagName("service_request")[0];
            XmlElement iinEle = xmlDoc.CreateElement("iin");
            myService.AppendChild(iinEle);
        }

        #endregion

    }
}
