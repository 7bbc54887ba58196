/*
 * Page_Load picks one handler from the query string, and the first matching test wins, so a
 * request with several flags set runs only the earliest one. The password and checksum handlers
 * read a JSON request body through getJSONContentFromIncomingRequest. Each passes the values to a
 * service-specific helper and writes a JSON object with success, errorMsg and a result through
 * ResponseWriteJSONContent. That response is sent even when the helper throws. Requests with no
 * recognised flag go to connectGenericRestAPI.
 */
using System;
using System.Data.SqlClient;
using System.Runtime.Remoting.Messaging;
using System.Security.Policy;
using System.Data.OleDb;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Connect_DotNet.lib;
using Connect_DotNet.ul.interactiveExcel;
using System.Net.Mail;

namespace Connect_DotNet.TorriRelAPI
{
	public partial class GenericRestAPI : System.Web.UI.Page
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			// A flag is set only when its value is exactly "1", so values such as "true" or "yes"
			// leave it false.
			bool getEncryptedPassword = Request.QueryString["getEncryptedPassword"] == "1";
			bool getChecksumBSEUCCService = Request.QueryString["getChecksumBSEUCCService"] == "1";
			bool getRupeeSeedWSFtUpdateSignature = Request.QueryString["getRupeeSeedWSFtUpdateSignature"] == "1";
			string encodeDecodeMcxUCC = Request.QueryString["encodeDecodeMcxUCC"];
			string encrDecrCVLKRA = Request.QueryString["encrDecrCVLKRA"];

			if (getEncryptedPassword)
			{
				this.getEncryptedPassword();
			}
			else if (getChecksumBSEUCCService)
			{
				this.getChecksumBSEUCCService();
			}
			else if (getRupeeSeedWSFtUpdateSignature)
			{
				this.getRupeeSeedWSFtUpdateSignature();
			}
			else if (encodeDecodeMcxUCC != null && encodeDecodeMcxUCC != "")
			{
				// Any non-empty value selects this handler, and only "1" passes true. For example,
				// "0" or "x" both pass false.
				this.getEncodeDecodeStringMcxUCC(encodeDecodeMcxUCC == "1");
			}
			else if (encrDecrCVLKRA != null && encrDecrCVLKRA != "")
			{
				this.getEncryptingDecryptingStringCVLKRA(encrDecrCVLKRA == "1");
			}
			else
			{
				this.connectGenericRestAPI();
			}
		}

		private void getEncryptedPassword()
		{
			// Either the dedicated flag or the matching API value selects a service.
			bool isBSEWeeklyUploadAPI = Request.QueryString["BSEWeeklyUploadAPI"] == "1" || Request.QueryString["API"] == "BSEWeeklyUploadAPI";
			bool isNSEWeeklyUploadAPI = Request.QueryString["NSEWeeklyUploadAPI"] == "1" || Request.QueryString["API"] == "NSEWeeklyUploadAPI";
			bool isNSEExtranetDownloadAPI = Request.QueryString["API"] == "NSEExtranetDownloadAPI";
			int success = 1;
			string errorMsg = "";
			string encryptedPassword = "";

			string jStr;
			try
			{
				dynamic jsonObj = this.getJSONContentFromIncomingRequest();
				string password = CommonFunctions.JsonToString(jsonObj["password"]);
				string key = CommonFunctions.JsonToString(jsonObj["key"]);

				// NSE upload is tested before BSE upload, so a request marked for both is
				// encrypted the NSE way.
				if (isNSEWeeklyUploadAPI)
				{
					encryptedPassword = NSEWeeklyUploadAPI.AES256Encrypt(password, key);
				}
				else if (isBSEWeeklyUploadAPI)
				{
					encryptedPassword = BSEWeeklyUploadAPI.passwordEncrypt(password, key);
				}
				else if (isNSEExtranetDownloadAPI)
				{
					encryptedPassword = NSEExtranetDownloadAPI.Encrypt(password, key);
				}
				else
				{
					errorMsg = "Please provide one of this query string parameter in URL (BSEWeeklyUploadAPI=1, NSEWeeklyUploadAPI=1)";
					// On this branch and on an exception, encryptedPassword stays empty while
					// success becomes 0.
					success = 0;
				}
			}
			catch (Exception ex)
			{
				success = 0;
				errorMsg = CommonFunctions.getErrorWithInnerException(ex);
			}

			jStr = (@"{
    ""success"": " + success + @",
    ""errorMsg"": """ + errorMsg + @""",
    ""encryptedPassword"": """ + encryptedPassword + @"""
}");
			this.ResponseWriteJSONContent(jStr, "", "");
		}

		private void getChecksumBSEUCCService()
		{
			int success = 1;
			string errorMsg = "";
			string checksumHash = "";

			string jStr;
			try
			{
				dynamic jsonObj = this.getJSONContentFromIncomingRequest();
				string data = CommonFunctions.JsonToString(jsonObj["data"]);
				string key = CommonFunctions.JsonToString(jsonObj["key"]);
				// Only the string "1" sets this, and any other value, including a missing one,
				// gives false.
				bool fromBase64encoded = CommonFunctions.JsonToString(jsonObj["fromBase64encoded"]) == "1";

				checksumHash = BSEUCCService.GenerateChecksum(data, key, fromBase64encoded, true);
			}
			catch (Exception ex)
			{
				success = 0;
				errorMsg = CommonFunctions.getErrorWithInnerException(ex);
			}

			// The checksum is returned under the key encodedData, so callers must read that field.
			jStr = (@"{
    ""success"": " + success + @",
    ""errorMsg"": """ + errorMsg + @""",
    ""encodedData"": """ + checksumHash + @"""
}");
			this.ResponseWriteJSONContent(jStr, "", "");
		}
	}
}
