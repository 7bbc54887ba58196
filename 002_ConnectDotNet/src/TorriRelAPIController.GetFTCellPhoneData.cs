/*
 * Forwards a report request to the GetFTCellPhoneData.ssnp endpoint under cRootUrl and relays the
 * reply. The data argument decides which query parameters are copied from the JSON body, and
 * EncodeQueryValue URL-escapes every value. The endpoint's text comes back as a JSON object when
 * it parses as one, and as a plain string otherwise.
 */
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Web;
using System.Web.Http;

namespace Connect_DotNet
{
	public partial class TorriRelAPIController : ApiController
	{
		private HttpResponseMessage GetFTCellPhoneData(dynamic jContent, string data)
		{
			HttpResponseMessage response;
			try
			{
				string apikey = "ssrestapi";
				string ucc = JsonToString(jContent["ucc"]);
				string segment = JsonToString(jContent["segments"]);
				// A missing or empty segments field becomes All before it is encoded.
				if (string.IsNullOrEmpty(segment))
				{
					segment = "All";
				}
				string accyear = JsonToString(jContent["accyear"]);
				string API = $"{ssConnApp.oApp.cRootUrl}/GetFTCellPhoneData.ssnp";
				string args = $"?apikey={apikey}&data={EncodeQueryValue(data)}";
				string qUcc = EncodeQueryValue(ucc);
				string qSegment = EncodeQueryValue(segment);
				// HOLDING and DPHOLDING send the segment as segments, while CLPORT, CLPLPOS and
				// ARBITRAGESUM send it as segment. BRKGANAL sends no ucc. Any other data value
				// sends only apikey, data and accyear.
				if (data == "CLPORT")
				{
					args += $"&ucc={qUcc}&segment={qSegment}";
				}
				else if (data == "CLPLPOS")
				{
					args += $"&ucc={qUcc}&segment={qSegment}";
				}
				else if (data == "ARBITRAGESUM")
				{
					args += $"&ucc={qUcc}&segment={qSegment}&datefrom=" + EncodeQueryValue(JsonToString(jContent["datefrom"])) + "&dateto=" + EncodeQueryValue(JsonToString(jContent["dateto"]));
				}
				else if (data == "HOLDING" || data == "DPHOLDING")
				{
					args += $"&ucc={qUcc}&segments={qSegment}&date=" + EncodeQueryValue(JsonToString(jContent["date"]));
				}
				else if (data == "LEDGER")
				{
					args += "&accd=" + EncodeQueryValue(JsonToString(jContent["accd"])) + "&ucc=" + qUcc + "&segments=" + qSegment + "&datefrom=" + EncodeQueryValue(JsonToString(jContent["datefrom"])) + "&dateto=" + EncodeQueryValue(JsonToString(jContent["dateto"]));
				}
				else if (data == "BRKGANAL")
				{
					args += "&type=" + EncodeQueryValue(JsonToString(jContent["type"])) + "&segments=" + qSegment + "&datefrom=" + EncodeQueryValue(JsonToString(jContent["datefrom"])) + "&dateto=" + EncodeQueryValue(JsonToString(jContent["dateto"]));
				}
				if (!string.IsNullOrEmpty(accyear))
				{
					args += $"&accyear={EncodeQueryValue(accyear)}";
				}
				string url = API + args;
				StreamReader sr;
				// This is a plain GET. An HTTP error status makes GetResponse throw a
				// WebException, which the outer catch turns into 417.
				WebRequest wr = WebRequest.Create(url);
				string result;
				using (WebResponse ws = wr.GetResponse())
				using (sr = new StreamReader(ws.GetResponseStream()))
				{
					result = sr.ReadToEnd();
				}
				try
				{
					// JObject.Parse accepts only a JSON object, so a JSON array or plain text from
					// the endpoint falls through to the string reply, still with status 200.
					JObject jObject = JObject.Parse(result);
					response = Request.CreateResponse(HttpStatusCode.OK, jObject, JsonMediaTypeFormatter.DefaultMediaType);
				}
				catch (Exception)
				{
					response = Request.CreateResponse(HttpStatusCode.OK, result);
				}
			}
			catch (Exception e)
			{
				response = Request.CreateResponse(HttpStatusCode.ExpectationFailed, e.Message);
			}
			return response;
		}

		/// <summary>
		/// Null becomes an empty string, so a missing field adds an empty value such as &amp;date=
		/// instead of failing.
		/// </summary>
		private static string EncodeQueryValue(string value)
		{
			return value == null ? string.Empty : Uri.EscapeDataString(value);
		}
	}
}
