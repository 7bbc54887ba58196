/*
 * Base class for requests to the NMF II mutual-fund web service. The constructor reads the broker
 * code, application id and password from application key data and builds the endpoint URL for the
 * chosen service family. For master services the credentials go into a query string. For the other
 * services they go into an XML envelope in xmlDoc, which request classes replace with their own
 * payload.
 */
#region

using System;
using System.Xml;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
#endregion

namespace garvaNor.dalteLio
{
    #region

    

    #endregion

    public class dalteLio : ssInetProc
    {
        /// <summary>
        /// Selects the URL path segment, and whether credentials travel in the query string or in
        /// an XML body.
        /// </summary>
        public enum Services
        {
            MasterServices,
            TransactionServices,
            ExceptionTrxnServices
        }

        internal XmlDocument xmlDoc;
        internal string BrokerCode = "", ApplicationId = "", Password = "", UrlParameters = "";

        internal dalteLio(Services service)
        {
            BrokerCode = ssFunctions.GetKeyData("NMFII_brokercd", "", 0);
            ApplicationId = ssFunctions.GetKeyData("NMFII_AppID", "", 0);
            Password = ssFunctions.GetKeyData("NMFII_pwd", "", 0);

            string cServiceUrl = "";
            switch (service)
            {
                case Services.MasterServices:
                    cServiceUrl = @"NMFIIService/NMFService/";
                    UrlParameters = "BrokerCode=" + Uri.EscapeDataString(BrokerCode) + "&Appln_id=" + Uri.EscapeDataString(ApplicationId) + "&Password=" + Uri.EscapeDataString(Password);
                    break;
                case Services.TransactionServices:
                    cServiceUrl = @"NMFIITrxnService/NMFTrxnService/";
                    break;
                case Services.ExceptionTrxnServices:
                    cServiceUrl = @"NMFII-ExceptionTrxnService/NMFIIExpTrxnService/";
                    break;
                default:
                    cServiceUrl = "";
                    break;
            }

            Url = ssFunctions.GetKeyData("NMFII_url", "", 0).Trim();
            // Joins the base and the service path with exactly one slash, whether or not the
            // configured base ends in one: "base" and "base/" both give
            // "base/NMFIITrxnService/NMFTrxnService/" for transaction services.
            Url = Url + ((Url.EndsWith("/")) ? cServiceUrl : "/" + cServiceUrl);


            if (service != Services.MasterServices)
            {
                // Values are XML-escaped so that characters such as & or < in the password cannot
                // break the document parsed below.
                string postData = "<NMFIIService>\r\n" +
                                  "\t\t\t\t\t\t\t\t\t<service_request>\r\n" +
                                  "\t\t\t\t\t\t\t\t\t\t<appln_id>" + System.Security.SecurityElement.Escape(ApplicationId) + "</appln_id>\r\n" +
                                  "\t\t\t\t\t\t\t\t\t\t<password>" + System.Security.SecurityElement.Escape(Password) + "</password>\r\n" +
                                  "\t\t\t\t\t\t\t\t\t\t<broker_code>" + System.Security.SecurityElement.Escape(BrokerCode) + "</broker_code>\r\n" +
                                  "\t\t\t\t\t\t\t\t\t</service_request>\r\n" +
                                  "\t\t\t\t\t\t\t\t</NMFIIService>";

                xmlDoc = new XmlDocument();
                // Keeps the tabs and line breaks while parsing, so OuterXml reproduces the text
                // exactly as built.
                xmlDoc.PreserveWhitespace = true;
                xmlDoc.LoadXml(postData);
            }
        }
    }
}
