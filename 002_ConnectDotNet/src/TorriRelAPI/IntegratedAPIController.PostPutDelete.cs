/*
 * Holds the log fields shared by the partial controller, a helper that logs and returns EPI
 * results as JSON, and the verb entry points. POST is handed to Get unchanged, while PUT and
 * DELETE always answer 501 Not Implemented.
 */
using Connect_DotNet;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Web.Http;


using System.IO.Compression;
using System.Web;
using Newtonsoft.Json;
using System.Security.Cryptography;
using Org.BouncyCastle.Asn1.Cms;
using Microsoft.Win32;
using System.Runtime;
using System.Reflection.Emit;
using Microsoft.CSharp.RuntimeBinder;
using System.Runtime.CompilerServices;
using System.Linq.Expressions;



namespace Connect_DotNet.TorriRelAPI
{
    public partial class IntegratedAPIController : ApiController
    {

        #region NSDL EPI & PAN 
        /// <summary>
        /// Instance fields shared by every handler in this partial class: a handler stores the
        /// request-log time and its reference here, and the later response-log call reads them
        /// back.
        /// </summary>
        string hitTime = "";
        string reference = "";
        /// <summary>
        /// ResStatus is 1 only when a caller passes it; the log gets the anonymous type's ToString
        /// form, such as "{ ResponseData = ..., ResStatus = 0 }".
        /// </summary>
        HttpResponseMessage createNsdlEpiResponse(string responseData, int resStatus = 0, HttpStatusCode httpStatusCode = HttpStatusCode.OK)
        {
            var responseDataWithStatus = new { ResponseData = responseData, ResStatus = resStatus };
            CommonFunctions.SaveApiCallsResponseLog(reference, "NSDLEPIRES", "IN", Convert.ToString(responseDataWithStatus), hitTime, "");

            return Request.CreateResponse(httpStatusCode, responseDataWithStatus, JsonMediaTypeFormatter.DefaultMediaType);
        }
        #endregion

        #region API Framework
        [HttpPost]
        public HttpResponseMessage Post(string prog, string optional1 = "", string optional2 = "")
        {
            return Get(prog, optional1, optional2);
        }

        [HttpPut]
        public HttpResponseMessage Put(int id, [FromBody]string value)
        {
            // The id and body are ignored; the reply is a fixed 501 text.
            return Request.CreateResponse(HttpStatusCode.NotImplemented, "This feature temporarily unavailable.");
        }

        [HttpDelete]
        public HttpResponseMessage Delete(int id)
        {
            return Request.CreateResponse(HttpStatusCode.NotImplemented, "This feature temporarily unavailable.");
        }
        #endregion
    }
}
