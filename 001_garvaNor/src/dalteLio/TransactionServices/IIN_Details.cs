/*
 * Builds the IIN details request. The constructor appends an empty iin element to the base
 * document's service_request element, and setting IIN writes the value into it and refreshes
 * PostContent from the whole document.
 */
using System.Xml;

namespace garvaNor.dalteLio.TransactionServices
{
    public class IIN_Details : dalteLio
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
                // Setting IIN again overwrites this same element rather than adding another.
                dateEls[0].InnerText = this._IIN;

                this.PostContent = xmlDoc.OuterXml;
            }
        }

        #endregion

        #region " constructors / destructor "

        public IIN_Details()
            : base(dalteLio.Services.TransactionServices)
        {
            this.Url += "IINDETAILS";

            XmlNode myService = xmlDoc.GetElementsByTagName("service_request")[0];
            XmlElement iinEle = xmlDoc.CreateElement("iin");
            myService.AppendChild(iinEle);
        }

        #endregion
    }
}
