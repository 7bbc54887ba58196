/*
 * Handlers on a Web API controller that check client codes and credentials through scalar SQL
 * functions and return depository transaction rows from table-valued functions. Each handler first
 * calls CheckAccess with a program name and returns 401 with its message if refused. It then
 * checks the request fields and returns 400 with the collected text. Queries run on the shared
 * connection in ssConnApp.oApp.oDbEngine, against the api schema of the configured database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Web;
using System.Web.Http;
namespace Connect_DotNet
{
	public partial class TorriRelAPIController : ApiController
	{
		/// <summary>
		/// Returns 200 with a code of 1 and "UCC exists" only when the SQL function returns 1. Any
		/// other value keeps the default code of 0.
		/// </summary>
		private HttpResponseMessage ClientUCCCheck(dynamic jContent)
		{
			string cMsg = "";
			bool isAccessToken = CheckAccess("ClientUCCCheck", out cMsg);
			if(!isAccessToken)
			{
				return base.Request.CreateResponse(HttpStatusCode.Unauthorized, cMsg);
			}
			string cUCC = jContent["ucc"];
			string cSql = "";
			SqlCommand oSqlCommand = null;
			if(string.IsNullOrEmpty(cUCC))
			{
				return base.Request.CreateResponse(HttpStatusCode.BadRequest, "You must provide UCC!");
			}
			else
			{
				cSql = "SELECT " + ssConnApp.oApp.cDbName + ".api.ClientUCCCheck(@cUCC)";
				oSqlCommand = new SqlCommand(cSql, ssConnApp.oApp.oDbEngine.oConnection);
				// The parameter is fixed at VarChar(10), so a longer UCC is cut to 10 characters
				// before the lookup.
				oSqlCommand.Parameters.Add("@cUCC", SqlDbType.VarChar, 10).Value = cUCC;
				ab<int, string> UCC = new ab<int, string>(0, "UCC does not exist");
				// The scalar result is compared as text, so only a value whose string form is "1"
				// counts as a match.
				if(oSqlCommand.ExecuteScalar().ToString() == "1")
				{
					UCC = new ab<int, string>(1, "UCC exists");
				}
				return base.Request.CreateResponse(HttpStatusCode.OK, UCC, JsonMediaTypeFormatter.DefaultMediaType);
			}
		}
		private HttpResponseMessage ClientUCCCheckList(dynamic jContent)
		{
			string cMsg = "";
			// Checks the same "ClientUCCCheck" right as the single check.
			bool isAccessToken = CheckAccess("ClientUCCCheck", out cMsg);
			if(!isAccessToken)
			{
				return base.Request.CreateResponse(HttpStatusCode.Unauthorized, cMsg);
			}
			dynamic uccList = jContent["UCCList"];
			List<object> uccRes = new List<object>();
			// Each entry is checked in turn. An empty entry ends the whole request with 400, and
			// results already built for earlier entries are dropped.
			foreach(dynamic item in uccList)
			{
				string cUCC = item;
				string cSql = "";
				SqlCommand oSqlCommand = null;
				if(string.IsNullOrEmpty(cUCC))
				{
					return base.Request.CreateResponse(HttpStatusCode.BadRequest, "You must provide UCC!");
				}
				else
				{
					cSql = "SELECT " + ssConnApp.oApp.cDbName + ".api.ClientUCCCheck(@cUCC)";
					oSqlCommand = new SqlCommand(cSql, ssConnApp.oApp.oDbEngine.oConnection);
					// AddWithValue infers the parameter type from the string, unlike the fixed
					// VarChar(10) in the single check.
					oSqlCommand.Parameters.AddWithValue("@cUCC", cUCC);
					ac<string, int, string> ucc = new ac<string, int, string>(cUCC, 0, "UCC does not exist");
					if(oSqlCommand.ExecuteScalar().ToString() == "1")
					{
						ucc = new ac<string, int, string>(cUCC, 1, "UCC exists");
					}
					uccRes.Add(ucc);
				}
			}
			return base.Request.CreateResponse(HttpStatusCode.OK, uccRes, JsonMediaTypeFormatter.DefaultMediaType);
		}
		private HttpResponseMessage ClientCredentialCheck(dynamic jContent)
		{
			string cMsg = "";
			bool isAccessToken = CheckAccess("ClientCredentialCheck", out cMsg);
			if(!isAccessToken)
			{
				return base.Request.CreateResponse(HttpStatusCode.Unauthorized, cMsg);
			}
			string cMsgOut = "";
			string cUCC = jContent["ucc"];
			string cPWD = jContent["pwd"];
			string cSql = "";
			SqlCommand oSqlCommand = null;
			// Both missing-field messages build up before returning. With neither field set, the
			// reply is "You must provide UCC! You must provide PWD! ".
			if(string.IsNullOrEmpty(cUCC))
			{
				cMsgOut += "You must provide UCC! ";
			}
			if(string.IsNullOrEmpty(cPWD))
			{
				cMsgOut += "You must provide PWD! ";
			}
			if(cMsgOut != "")
			{
				return base.Request.CreateResponse(HttpStatusCode.BadRequest, cMsgOut);
			}
			else
			{
				cSql = "SELECT " + ssConnApp.oApp.cDbName + ".api.ClientCredentialCheck(@cUCC, @cPassword)";
				oSqlCommand = new SqlCommand(cSql, ssConnApp.oApp.oDbEngine.oConnection);
				oSqlCommand.Parameters.AddWithValue("@cUCC", cUCC);
				oSqlCommand.Parameters.AddWithValue("@cPassword", cPWD);
				ab<int, string> res = new ab<int, string>(0, "Client Credential does not match");
				if(oSqlCommand.ExecuteScalar().ToString() == "1")
				{
					res = new ab<int, string>(1, "Client Credential match");
				}
				return base.Request.CreateResponse(HttpStatusCode.OK, res, JsonMediaTypeFormatter.DefaultMediaType);
			}
		}
		/// <summary>
		/// prog is both the access right checked and the name of the table-valued function called.
		/// Any casing of "GetNsdlDpTxn" selects NSDL, and every other name keeps CDSL.
		/// </summary>
		private HttpResponseMessage GetNsdlCdslDpTxn(string prog, dynamic jContent)
		{
			string cMsg = "";
			bool isAccessToken = CheckAccess(prog, out cMsg);
			if(!isAccessToken)
			{
				return base.Request.CreateResponse(HttpStatusCode.Unauthorized, cMsg);
			}
			string exchange = "CDSL";
			string cCo = "";
			string cUCC = JsonToString(jContent["ucc"]);
			string cBenAcNum = JsonToString(jContent["benacnum"]);
			string dateFrom = JsonToString(jContent["datefrom"]);
			string dateTo = JsonToString(jContent["dateto"]);
			if(prog.ToLower() == "GetNsdlDpTxn".ToLower())
			{
				exchange = "NSDL";
			}
			string cErrMsg = "";
			// When a UCC is supplied, the account number from CLLIST replaces any benacnum sent in
			// the request.
			if(!string.IsNullOrEmpty(cUCC))
			{
				cBenAcNum = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("CLLIST"), "BENACNUM", "nse_alias=@ucc",
					new Dictionary<string, object> { { "@ucc", cUCC } });
				if(string.IsNullOrEmpty(cBenAcNum))
				{
					cErrMsg += "UCC does not exist! ";
				}
			}
			// exchange is always "CDSL" or "NSDL" here, so this lookup always runs.
			if(!string.IsNullOrEmpty(exchange.Trim()))
			{
				cCo = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("COLIST"), "co", "system=@system",
					new Dictionary<string, object> { { "@system", exchange } });
			}
			if(string.IsNullOrEmpty(cCo))
			{
				cErrMsg += exchange + " does not exist in our system!! ";
			}
			if(string.IsNullOrEmpty(dateFrom))
			{
				cErrMsg += "You must provide DateFrom! ";
			}
			if(string.IsNullOrEmpty(dateTo))
			{
				cErrMsg += "You must provide DateTo! ";
			}
			// All validation errors are gathered first, so one 400 reply lists every problem.
			if(cErrMsg != "")
			{
				return base.Request.CreateResponse(HttpStatusCode.BadRequest, cErrMsg);
			}
			string cSql = "";
			cSql = "SELECT * FROM " + ssConnApp.oApp.cDbName + ".api." + prog + "(@cCo, @cBenAcNum, @dDateFrom, @dDateTo)";
			SqlCommand oSqlCommand = new SqlCommand(cSql, ssConnApp.oApp.oDbEngine.oConnection);
			oSqlCommand.Parameters.AddWithValue("@cCo", cCo);
			oSqlCommand.Parameters.AddWithValue("@cBenAcNum", cBenAcNum);
			// Dates go in as strings, and SQL Server converts them to the function's parameter
			// types.
			oSqlCommand.Parameters.AddWithValue("@dDateFrom", dateFrom);
			oSqlCommand.Parameters.AddWithValue("@dDateTo", dateTo);
			// A timeout of 0 lets the query run with no time limit.
			oSqlCommand.CommandTimeout = 0;
			SqlDataAdapter oDA = new SqlDataAdapter(oSqlCommand);
			DataTable oDt = new DataTable(prog);
			oDA.Fill(oDt);
			// The table is named after prog and returned in the format negotiated for the request.
			return base.Request.CreateResponse(HttpStatusCode.OK, oDt);
		}
	}
}
