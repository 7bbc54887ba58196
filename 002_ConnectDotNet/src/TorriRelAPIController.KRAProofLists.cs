/*
 * Two request handlers return KRAMASTER code and description lists, one for identity proofs (type
 * IDPROOF) and one for address proofs (type ADDPROOF). Each reads optional cSearch, cCode and
 * cSystem from the JSON body and narrows the query only for the ones given. It fills a DataTable
 * on the shared connection and returns it with 200. Any exception becomes a 417 carrying the
 * exception message.
 */
using System;
using System.Net.Http;
using System.Web.Http;
using garvaNor;
using System.Web;
using System.Net;
using System.Data.SqlClient;
using System.Data;

namespace Connect_DotNet {
	public partial class TorriRelAPIController : ApiController {
		HttpResponseMessage getKRAPhotoIdProofList(dynamic jContent) {
			try {
				string cSearch = JsonToString(jContent["cSearch"]);
				string cCode = JsonToString(jContent["cCode"]);
				string cSystem = JsonToString(jContent["cSystem"]);

				// An absent or empty cSystem falls back to CDSL, so the SYSTEM filter is always
				// bound to a value.
				if (string.IsNullOrEmpty(cSystem)) {
					cSystem = "CDSL";
				}

				// The IN holds a single parameter, so exactly one SYSTEM value is matched rather
				// than a list.
				string cQuery = $@" SELECT CODE,DESCR
				            FROM {ssConnApp.oApp.cDbName}..KRAMASTER
				            WHERE SYSTEM in (@cSystem) AND type='IDPROOF'";
				// The wildcards are joined in SQL around the parameter, so a cSearch of 'card'
				// matches any description containing 'card'.
				if (!string.IsNullOrEmpty(cSearch)) {
					cQuery = cQuery + " AND DESCR like '%' + @cSearch + '%'";
				}

				if (!string.IsNullOrEmpty(cCode)) {
					cQuery = cQuery + " AND CODE = @cCode";
				}

				using (SqlCommand oCMD = new SqlCommand(cQuery, ssConnApp.oApp.oDbEngine.oConnection)) {
					// All three parameters are bound every time; any the query text does not
					// reference are simply unused.
					oCMD.Parameters.AddWithValue("@cSearch", cSearch);
					oCMD.Parameters.AddWithValue("@cCode", cCode);
					oCMD.Parameters.AddWithValue("@cSystem", cSystem);

					SqlDataAdapter adapter = new SqlDataAdapter(oCMD);
					DataTable dtResult = new DataTable();
					adapter.Fill(dtResult);

					return Request.CreateResponse(HttpStatusCode.OK, dtResult);
				}
			} catch (Exception e) {
				return Request.CreateResponse(HttpStatusCode.ExpectationFailed, e.Message);
			}
		}

		/// <summary>
		/// Same flow as the identity-proof list, with the type fixed to ADDPROOF.
		/// </summary>
		HttpResponseMessage getKRAAddressProofList(dynamic jContent) {
			try {
				string cSearch = JsonToString(jContent["cSearch"]);
				string cCode = JsonToString(jContent["cCode"]);
				string cSystem = JsonToString(jContent["cSystem"]);

				if (string.IsNullOrEmpty(cSystem)) {
					cSystem = "CDSL";
				}

				string cQuery = $@" SELECT CODE,DESCR
				            FROM {ssConnApp.oApp.cDbName}..KRAMASTER
				            WHERE SYSTEM in (@cSystem) AND type='ADDPROOF'";
				if (!string.IsNullOrEmpty(cSearch)) {
					cQuery = cQuery + " AND DESCR like '%' + @cSearch + '%'";
				}

				if (!string.IsNullOrEmpty(cCode)) {
					cQuery = cQuery + " AND CODE = @cCode";
				}

				using (SqlCommand oCMD = new SqlCommand(cQuery, ssConnApp.oApp.oDbEngine.oConnection)) {
					oCMD.Parameters.AddWithValue("@cSearch", cSearch);
					oCMD.Parameters.AddWithValue("@cCode", cCode);
					oCMD.Parameters.AddWithValue("@cSystem", cSystem);

					SqlDataAdapter adapter = new SqlDataAdapter(oCMD);
					DataTable dtResult = new DataTable();
					adapter.Fill(dtResult);

					return Request.CreateResponse(HttpStatusCode.OK, dtResult);
				}
			} catch (Exception e) {
				return Request.CreateResponse(HttpStatusCode.ExpectationFailed, e.Message);
			}
		}
	}
}
