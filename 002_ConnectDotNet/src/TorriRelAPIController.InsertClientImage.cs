/*
 * Stores a client's uploaded file through the api.sp_InsertClientImage procedure after an access
 * check. JSON fields become procedure parameters, and the base64 file is decoded to text. The
 * procedure's output flag picks the reply: a success object, or its error message with status 0.
 */
using Connect_DotNet;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Text;

using System.Web.Http;
using System.Data.SqlClient;
using System.Data;


namespace Connect_DotNet
{

	public partial class TorriRelAPIController : ApiController
	{
		private HttpResponseMessage InsertClientImage(dynamic jContent)
		{

			string cMessage = "";
			// Access is checked before any input is read; on refusal, the message CheckAccess set
			// is returned with 401.
			bool lSuccess = CheckAccess("sp_InsertClientImage", out cMessage);
			if (!(lSuccess))
			{

				return Request.CreateResponse(HttpStatusCode.Unauthorized, cMessage);
			}
			string cResult = "";

			try
			{
				SqlCommand cmd = new SqlCommand(ssConnApp.oApp.cDbName + "" + ".api.sp_InsertClientImage", ssConnApp.oApp.oDbEngine.oConnection);
				cmd.CommandType = CommandType.StoredProcedure;

				cmd.Parameters.AddWithValue("@cUcc", JsonToString(jContent["cUcc"]));
				cmd.Parameters.AddWithValue("@cSegment", JsonToString(jContent["cSegment"]));
				cmd.Parameters.AddWithValue("@cCategory", JsonToString(jContent["cCategory"]));
				// FileType is bound only when given, so otherwise that parameter is left out of
				// the call.
				if (isJValueGiven(jContent["FileType"]))
				{
					cmd.Parameters.AddWithValue("@FileType", JsonToString(jContent["FileType"]));
				}
				cmd.Parameters.AddWithValue("@cDescr", JsonToString(jContent["cDescr"]));
				cmd.Parameters.AddWithValue("@cNotes", JsonToString(jContent["cNotes"]));
				cmd.Parameters.AddWithValue("@cImgFileName", JsonToString(jContent["cImgFileName"]));

				string cImgBase64String = jContent["cImg"];

				string cImgBase64 = "";
				// An empty or missing cImg sends an empty string; invalid base64 throws and ends
				// in the 417 reply.
				if (!String.IsNullOrEmpty(cImgBase64String)) 
				{
					var bytess = Convert.FromBase64String(cImgBase64String);
					// The decoded bytes become text through the system ANSI code page, so the
					// procedure gets a string.
					cImgBase64 = Encoding.Default.GetString(bytess);
				}

				cmd.Parameters.AddWithValue("@cImg", cImgBase64);
				SqlParameter lSuccessInDB = new SqlParameter("@lSuccess", SqlDbType.Bit) { Direction = ParameterDirection.Output };
				cmd.Parameters.Add(lSuccessInDB);

				SqlParameter errorMessage = new SqlParameter("@cErrorMsg", SqlDbType.VarChar, -1) { Direction = ParameterDirection.Output };
				cmd.Parameters.Add(errorMessage);

				cmd.ExecuteNonQuery();

				bool success = Convert.ToBoolean(lSuccessInDB.Value);

				cResult = "";
				var cRes = new { cStatus = 1, cMessage = "File imported Successfully in SharePro" };
				// Both objects share one anonymous type, since names and types match, so cRes can
				// be reassigned.
				if (!success) {
					cResult = errorMessage.Value.ToString();
					cRes = new { cStatus = 0, cMessage = cResult };
				}
				return Request.CreateResponse(HttpStatusCode.OK, cRes, JsonMediaTypeFormatter.DefaultMediaType);
			}
			catch (Exception ex)
			{
				return Request.CreateResponse(HttpStatusCode.ExpectationFailed, ex.Message);
			}

		}
	}
}
