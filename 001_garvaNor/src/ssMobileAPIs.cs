/*
 * Wraps two HTTP lookup services whose settings come from key data. DNDVerification sends one or
 * many phone numbers, a list of categories and the API key as a JSON query parameter, and returns
 * the service's JSON reply as a dictionary. MobileCircle appends a phone number to a configured
 * URL, reads the XML reply into a DataSet and returns the first row as column-name/text pairs.
 * Both classes read their settings in the constructor and put a message in errorMsg when any
 * setting is missing. In that case every lookup returns an empty dictionary without calling the
 * service.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Web.Script.Serialization;

namespace garvaNor
{
    public class ssMobileAPIs : ssObject
    {
        public class DNDVerification
        {
            /// <summary>
            /// These member names are sent as the categories list exactly as written, so renaming a
            /// member changes what the service receives.
            /// </summary>
            public enum Category { call,CBEI,BIFC,realEstate,education,health,CGandA,TandL };
            public enum StatusCode { OK, NOT_OK };

            private const string ParameterCommand = "command";
            private const string SingleScrubApi = "singleScrubApi";
            private const string MultiScrubApi = "multiScrubApi";
            private const string ParameterData = "data";
            private const string ApiKeyField = "apiKey";
            private const string NumberField = "number";
            private const string CategoryField = "categories";

            private const string API_SINGLE_SCRUB = "singleScrubApi";
            private const string API_MULTI_SCRUB = "multiScrubApi";

            private string ApiKey = "";
            private string DNCSecureScrubURL = "";
            private string DNCScrubURL = "";

            private string _errorMsg = "";
            public string errorMsg { get { return _errorMsg; } }

            public DNDVerification()
            {
                ApiKey = ssFunctions.GetKeyData("DND_APIKEY", "", 0);
                DNCScrubURL = ssFunctions.GetKeyData("DND_URL", "", 0);
                DNCSecureScrubURL = DNCScrubURL.Replace("http://", "https://");
                if (ApiKey == "" || DNCScrubURL == "")
                {
                    _errorMsg = "DND Verification API parameters not set.";
                }
            }

            /// <summary>
            /// When categories is null, the names come from ssFunctions.EnumArrayToStringArray for
            /// the Category type. useSecureConnection chooses the https URL.
            /// </summary>
            public Dictionary<string, object> SingleScrubDNC(string phoneNumber, Category[] categories = null, bool useSecureConnection = false)
            {
                string[] arrCategories = categories != null ? Array.ConvertAll(categories, c => c.ToString()) : ssFunctions.EnumArrayToStringArray(typeof(Category));
                var data = new Dictionary<string, object>();
                data.Add(NumberField, phoneNumber);
                data.Add(CategoryField, arrCategories);
                data.Add(ApiKeyField, ApiKey);
                return DncScrubStatus(API_SINGLE_SCRUB, data, useSecureConnection);
            }

            /// <summary>
            /// Works like SingleScrubDNC, except that the number field carries the whole array and
            /// the command is multiScrubApi.
            /// </summary>
            public Dictionary<string, object> MultiScrubDNC(string[] phoneNumber, Category[] categories = null, bool useSecureConnection = false)
            {
                string[] arrCategories = categories != null ? Array.ConvertAll(categories, c => c.ToString()) : ssFunctions.EnumArrayToStringArray(typeof(Category));
                var data = new Dictionary<string, object>();
                data.Add(NumberField, phoneNumber);
                data.Add(CategoryField, arrCategories);
                data.Add(ApiKeyField, ApiKey);
                return DncScrubStatus(API_MULTI_SCRUB, data, useSecureConnection);
            }

            private Dictionary<string, object> DncScrubStatus(string api, Dictionary<string, object> data, bool useSecureConnection)
            {
                var deserialized = new Dictionary<string, object>();
                // Checked again here so that an unconfigured instance returns an empty dictionary
                // without making a request.
                if (ApiKey == "" || DNCScrubURL == "")
                {
                    return deserialized;
                }
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                string serviceUrl;
                if (useSecureConnection)
                {
                    serviceUrl = DNCSecureScrubURL;
                }
                else
                {
                    serviceUrl = DNCScrubURL;
                }

                var queryString = ParameterCommand + "=" + api;
                // The data dictionary is serialized as one JSON object and then escaped. For
                // example, command=singleScrubApi&data=%7B%22number%22%3A%229876543210%22%2C... is
                // sent for a single number.
                queryString += "&" + ParameterData + "=" + Uri.EscapeDataString(serializer.Serialize(data));

                var respone = ssFunctions.GetUrlResponse(serviceUrl + "?" + queryString, "", "", -1, ssEnums.WebResponseType.ResponseStream);
                // The reply text is turned into UTF-8 bytes and read back, which yields the same
                // string.
                MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(respone));
                StreamReader streamReader = new StreamReader(stream);
                string responseContent = "";
                responseContent = streamReader.ReadToEnd();

                JavaScriptSerializer serializer1 = new JavaScriptSerializer();
                // Deserializing as object gives a Dictionary<string, object> when the reply is a
                // JSON object. A reply that is an array or a plain value makes the cast throw, and
                // nothing here catches that exception.
                deserialized = (Dictionary<string, object>)serializer1.Deserialize(responseContent, typeof(object));
                return deserialized;
            }
        }
        public class MobileCircle
        {
            private string SID = "";
            private string Token = "";
            private string URL = "";

            private string _errorMsg = "";
            public string errorMsg { get { return _errorMsg; } }

            public MobileCircle()
            {
                SID = ssFunctions.GetKeyData("CIRCLE_SID", "", 0);
                Token = ssFunctions.GetKeyData("CIRCLE_TOKEN", "", 0);
                URL = ssFunctions.GetKeyData("CIRCLE_URL", "", 0);
                // CIRCLE_URL may contain <<sid>> in place of the SID. The phone number is later
                // appended to the end of the resulting URL.
                if (URL.Contains("<<sid>>"))
                {
                    URL = URL.Replace("<<sid>>", SID);
                }
                if (SID == "" || Token == "" || URL == "")
                {
                    _errorMsg = "Mobile Circle Identification API parameters not set.";
                }
            }

            public Dictionary<string, string> GetMobileCircle(string phoneNumber)
            {
                Dictionary<string, string> circleData = new Dictionary<string, string>();
                if (SID == "" || Token == "" || URL == "")
                {
                    return circleData;
                }
                // SID and Token are passed to GetUrlResponse along with the request, and
                // Xml2DataSet parses the XML reply.
                DataSet ds = ssFunctions.Xml2DataSet(ssFunctions.GetUrlResponse(URL + phoneNumber, SID, Token, -1, ssEnums.WebResponseType.ResponseStream), ssConstants.XmlString);
                if (ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                {
                    return circleData;
                }
                // Only the first row of the first table is returned, as one entry per column. A
                // DBNull value becomes an empty string.
                foreach (DataColumn column in ds.Tables[0].Columns)
                {
                    DataRow dr = ds.Tables[0].Rows[0];
                    circleData.Add(column.ColumnName, dr[column.ColumnName].ToString());
                }
                return circleData;
            }
        }

    }
}
