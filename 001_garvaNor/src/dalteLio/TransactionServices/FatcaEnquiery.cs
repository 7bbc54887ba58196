/*
 * Builds the FATCA enquiry request by adding empty iin and pan elements, in that order, to the
 * base document's service_request element. Each property setter fills its element and rebuilds
 * PostContent from the whole document, so once both are set, in either order, PostContent holds
 * both values.
 */
using System.Xml;

namespace garvaNor.dalteLio.TransactionServices
{
    public class FatcaEnquiery : dalteLio
    {
        #region " data members "

        private string _IIN = "";
        private string _PAN = "";

        #endregion

        #region " methods, properties, events "

        public string IIN
        {
            set
            {
                this._IIN = value;

                XmlNodeList dateEls = xmlDoc.GetElementsByTagName("iin");
                dateEls[0].InnerText = this._IIN;

                this.PostContent = xmlDoc.OuterXml;
            }
        }

        public string PAN
        {
            set
            {
                this._PAN = value;

                XmlNodeList dateEls = xmlDoc.GetElementsByTagName("pan");
                // There is no getter; the values can be read back only from PostContent.
                dateEls[0].InnerText = this._PAN;

                this.PostContent = xmlDoc.OuterXml;
            }
        }

        #endregion

        #region " constructors / destructor "

        public FatcaEnquiery()
            : base(dalteLio.Services.TransactionServices)
        {
            this.Url += "FATCAENQUIERY";

            XmlNode myService = xmlDoc.GetElementsByTagName("service_request")[0];
            XmlElement iinEle = xmlDoc.CreateElement("iin");
            myService.AppendChild(iinEle);


            // Looks up the same service_request node again, so pan is appended after iin.
            XmlNode myService2 = xmlDoc.GetElementsByTagName("service_request")[0];
            XmlElement panEle = xmlDoc.CreateElement("pan");
            myService2.AppendChild(panEle);
        }

        #endregion
    }
}
