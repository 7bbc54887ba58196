/*
 * Members of the GenericRestAPI page that its handlers call and that stood nowhere: the JSON writer
 * and the relay of a described request through CommonRestAPI (the page with no flag in its URL).
 */
using System;
using Newtonsoft.Json;

namespace Connect_DotNet.TorriRelAPI
{
    public partial class GenericRestAPI
    {
        private void ResponseWriteJSONContent(string content, string contentType = "", string charset = "")
        {
            Response.Clear();
            Response.ContentType = string.IsNullOrEmpty(contentType) ? "application/json" : contentType;
            Response.Charset = string.IsNullOrEmpty(charset) ? "utf-8" : charset;
            Response.Write(content);
            Response.End();
        }

        /// <summary>Body {endpoint, method, dataType, headers:{name:value}, data[, options of CommonRestAPI]}: sends it and returns the reply in responseData.</summary>
        private void connectGenericRestAPI()
        {
            int success = 1;
            string errorMsg = "", responseData = "";
            try
            {
                dynamic json = getJSONContentFromIncomingRequest();
                // endpoint, method, dataType and the relay's options by name (apiGateway, isUAT, encrBseUcc, encrNSDLepiCo, ContentType …)
                CommonRestAPI api = ((Newtonsoft.Json.Linq.JObject)json).ToObject<CommonRestAPI>();
                if (json["headers"] != null)
                    foreach (dynamic h in json["headers"]) api.addHeader((string)h.Name, Convert.ToString(h.Value));
                api.addData(Convert.ToString(json["data"]));
                responseData = api.sendRequest();
                if (api.sendingError) { success = 0; errorMsg = responseData; responseData = ""; }
            }
            catch (Exception ex)
            {
                success = 0;
                errorMsg = CommonFunctions.getErrorWithInnerException(ex);
            }
            string responseValue = CommonFunctions.IsValidJson(responseData) ? responseData : JsonConvert.ToString(responseData);
            ResponseWriteJSONContent("{\r\n    \"success\": " + success + ",\r\n    \"errorMsg\": " + JsonConvert.ToString(errorMsg) + ",\r\n    \"responseData\": " + responseValue + "\r\n}");
        }
    }
}
