/*
 * Saves one nominee, numbered 1 to 3, for a client in DLMAST_NOMINEE, or records that the client
 * opted out of nomination. SUBCD is taken from the body or found from the UCC in DLMAST, and the
 * client's DLAGREE2 row is loaded or started. An opt-out stamps NomOptOutDt with the server time
 * and returns at once. Otherwise the nominee fields, and the guardian fields for a minor, are
 * checked; country, state and ID type become KRA_CKYC codes through getKRAMASTERCode; the nominee
 * row is upserted; and NomOptOutDt is reset. Responses carry stat/msg, and exceptions return 417
 * with the message.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.Results;
using System.IO.Compression;
using garvaNor;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Data.OleDb;
namespace Connect_DotNet 
{
    public partial class TorriRelAPIController : ApiController
	{
		#region Client Nominee CM Update
		/// <summary>
		/// Every validation failure returns 400 before anything is written. The opt-out path writes
		/// without checking any nominee field.
		/// </summary>
		private HttpResponseMessage updateClientNomineeCM(dynamic jContent)
		{
			try
			{
				string subcd = JsonToString(jContent["SUBCD"]).Trim();
				string ucc = JsonToString(jContent["UCC"]).Trim();
				// Either identifier is enough. SUBCD takes precedence when both are sent, and UCC
				// is then ignored.
				if (string.IsNullOrEmpty(subcd) && string.IsNullOrEmpty(ucc))
				{
					return Request.CreateResponse(HttpStatusCode.BadRequest, new { stat = 0, msg = "Does not provide UCC or SUBCD! Please pass any one!" });
				}
				if (string.IsNullOrEmpty(subcd))
				{
					// The UCC is matched against DLMAST.nse_alias.
					subcd = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("DLMAST"), "subcd", "nse_alias = @UCC ", new Dictionary<string, object>() { { "@UCC", ucc } });
					if (string.IsNullOrEmpty(subcd))
					{
						return Request.CreateResponse(HttpStatusCode.BadRequest, new { stat = 0, msg = "UCC does not exist!" });
					}
				}
				else if (string.IsNullOrEmpty(ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("DLMAST"), "subcd", "subcd = @SUBCD ", new Dictionary<string, object>() { { "@SUBCD", subcd } })))
				{
					// A SUBCD sent directly must also exist in DLMAST.
					return Request.CreateResponse(HttpStatusCode.BadRequest, new { stat = 0, msg = "SUBCD does not exist!" });
				}
				// Only the exact trimmed strings "1" or "True" mean opt-out. Anything else,
				// including an absent field, means a nominee is being saved.
				bool bIsNomOptOut = JsonToString(jContent["IsNomOptOut"]).Trim() == "1";
				if (bIsNomOptOut || JsonToString(jContent["IsNomOptOut"]).Trim() == "True")
				{
					bIsNomOptOut = true;
				}
				else
				{
					bIsNomOptOut = false;
				}
				garvaNor.ssDataFilter dtaFill = new garvaNor.ssDataFilter();
				dtaFill.TableName = "DLAGREE2";
				dtaFill.AddWhere("SUBCD=@SUBCD");
				// The DLAGREE2 row is needed on both paths: an opt-out sets its date, and a saved
				// nominee resets that date.
				garvaNor.ssDataTable oDtbAgree = dtaFill.getDataTable(new Dictionary<string, object>() { { "@SUBCD", subcd } }, true);
				// A client without a DLAGREE2 row gets a new one keyed by SUBCD.
				if (oDtbAgree.Rows.Count == 0)
				{
					oDtbAgree.ssAppendBlank();
					oDtbAgree.ssReplace("SUBCD", subcd);
				}
				if (bIsNomOptOut)
				{
					// Opting out touches only DLAGREE2, so existing DLMAST_NOMINEE rows stay as
					// they are.
					oDtbAgree.ssReplace("NomOptOutDt", ssFunctions.GetServerDateTime(true));
					oDtbAgree.ssUpdate();
					return Request.CreateResponse(HttpStatusCode.OK, new { stat = 1, msg = "Client nomination Opt Out successfully done" });
				}
				string EffectDate = JsonToString(jContent["EffectDate"]).Trim();
				// NomineeNo is read with TypeInt and must come out as "1", "2" or "3" to pass the
				// check below.
				string NomineeNo = JsonToString(jContent["NomineeNo"], TypeInt).Trim();
				string Prefix = JsonToString(jContent["Prefix"]).Trim();
				string Descr = JsonToString(jContent["Descr"]).Trim();
				string Percent = JsonToString(jContent["Percent"]).Trim();
				string Relation = JsonToString(jContent["Relation"]).Trim();
				string Add1 = JsonToString(jContent["Add1"]).Trim();
				string Add2 = JsonToString(jContent["Add2"]).Trim();
				string Add3 = JsonToString(jContent["Add3"]).Trim();
				string City = JsonToString(jContent["City"]).Trim();
				string Pincode = JsonToString(jContent["Pincode"]).Trim();
				string State = JsonToString(jContent["State"]).Trim();
				string Country = JsonToString(jContent["Country"]).Trim();
				string Mobile = JsonToString(jContent["Mobile"]).Trim();
				string Phone = JsonToString(jContent["Phone"]).Trim();
				string Email = JsonToString(jContent["Email"]).Trim();
				string IdType = JsonToString(jContent["IdType"]).Trim();
				string IdNumber = JsonToString(jContent["IdNumber"]).Trim();
				// Only "1" marks a minor. The guardian fields are validated and saved only in that
				// case.
				bool bIsMinor = JsonToString(jContent["IsMinor"]).Trim() == "1";
				string MinorDOB = JsonToString(jContent["MinorDOB"]).Trim();
				string GdPrefix = JsonToString(jContent["GdPrefix"]).Trim();
				string GdDescr = JsonToString(jContent["GdDescr"]).Trim();
				string GdRelation = JsonToString(jContent["GdRelation"]).Trim();
				string GdAdd1 = JsonToString(jContent["GdAdd1"]).Trim();
				string GdAdd2 = JsonToString(jContent["GdAdd2"]).Trim();
				string GdAdd3 = JsonToString(jContent["GdAdd3"]).Trim();
				string GdCity = JsonToString(jContent["GdCity"]).Trim();
				string GdPincode = JsonToString(jContent["GdPincode"]).Trim();
				string GdState = JsonToString(jContent["GdState"]).Trim();
				string GdCountry = JsonToString(jContent["GdCountry"]).Trim();
				string GdMobile = JsonToString(jContent["GdMobile"]).Trim();
				string GdPhone = JsonToString(jContent["GdPhone"]).Trim();
				string GdEmail = JsonToString(jContent["GdEmail"]).Trim();
				string GdIdType = JsonToString(jContent["GdIdType"]).Trim();
				string GdIdNumber = JsonToString(jContent["GdIdNumber"]).Trim();
				#region Check for each fields in Nominee CM
				// "India" in any letter case, or an empty country, becomes the code IN. The
				// guardian country gets the same default.
				if (Country.ToLower() == "India".ToLower() || string.IsNullOrEmpty(Country)) Country = "IN";
				if (GdCountry.ToLower() == "India".ToLower() || string.IsNullOrEmpty(GdCountry)) GdCountry = "IN";
				string[] oNomineeNo = { "1", "2", "3" };
				if (!oNomineeNo.Contains(NomineeNo))
				{
					return Request.CreateResponse(HttpStatusCode.BadRequest, new { stat = 0, msg = "Invalid NomineeNo, Accept only 1 to 3" });
				}
				if (string.IsNullOrEmpty(Descr))
				{
					return Request.CreateResponse(HttpStatusCode.BadRequest, new { stat = 0, msg = "Nominee Name (Descr) is mandatory!" });
				}
				if (string.IsNullOrEmpty(Add1))
				{
					return Request.CreateResponse(HttpStatusCode.BadRequest, new { stat = 0, msg = "Address is mandatory!" });
				}
				if (string.IsNullOrEmpty(Pincode))
				{
					return Request.CreateResponse(HttpStatusCode.BadRequest, new { stat = 0, msg = "Pincode is mandatory!" });
				}
				if (string.IsNullOrEmpty(State))
				{
					return Request.CreateResponse(HttpStatusCode.BadRequest, new { stat = 0, msg = "State is mandatory!" });
				}
				if (string.IsNullOrEmpty(Country))
				{
					return Request.CreateResponse(HttpStatusCode.BadRequest, new { stat = 0, msg = "Country is mandatory!" });
				}
				// A country other than IN is replaced by its KRA_CKYC code, and any result other
				// than IN forces State to XX. That skips the Indian state lookup below, so a
				// foreign nominee is saved with State XX.
				if (Country != "IN")
				{
					Country = getKRAMASTERCode("KRA_CKYC", "COUNTRY", Country);
					if (Country != "IN") State = "XX";
					if (string.IsNullOrEmpty(Country))
					{
						return Request.CreateResponse(HttpStatusCode.BadRequest, new { stat = 0, msg = "Country is mandatory! Invalid Country Name or Code, Please refer to call getKRACountryCodeList API with \"cSystem\":\"KRA_CKYC\" parameter" });
					}
				}
				// For India the state is converted to its KRA_CKYC code. A caller-sent State of XX
				// skips this lookup and is saved as XX.
				if (Country == "IN" && State != "XX")
				{
					State = getKRAMASTERCode("KRA_CKYC", "STATE", State);
					if (string.IsNullOrEmpty(State))
					{
						return Request.CreateResponse(HttpStatusCode.BadRequest, new { stat = 0, msg = "State is mandatory! Invalid State Name or Code, Please refer to call getStateCodeList API and pass STATECD" });
					}
				}
				// This message text lists the accepted ID proof codes. The nominee error and the
				// guardian error both use it.
				string sIdType = "IdType must be in - \"D\" : Driving License, \"F\" : NREGA Job Card, \"Z\" : Others, \"C\" : PAN, \"A\" : Passport, \"S02\" : Simple/SimplifiedID issued by a Gazzetted Officer, " +
								 "\"S01\" : Simple/SimplifiedID issued by CG/SG/SB/RA/PSU/SCB/PFI, \"E\" : UID / AADHAR, \"B\" : Voter Identity Card ";
				// IdType is mandatory: an empty or unknown value yields an empty code and a 400
				// response.
				IdType = getKRAMASTERCode("KRA_CKYC", "IDPROOF", IdType);
				if (string.IsNullOrEmpty(IdType))
				{
					return Request.CreateResponse(HttpStatusCode.BadRequest, new { stat = 0, msg = "Nominee " + sIdType });
				}
				// The guardian checks mirror the nominee's but apply only when IsMinor is "1". For
				// a minor, the guardian's GdDescr, GdAdd1, GdPincode and GdState are all required.
				if (bIsMinor && string.IsNullOrEmpty(MinorDOB))
				{
					return Request.CreateResponse(HttpStatusCode.BadRequest, new { stat = 0, msg = "Minor Nominee Date of Birth (MinorDOB) is mandatory!" });
				}
				if (bIsMinor && string.IsNullOrEmpty(GdDescr))
				{
					return Request.CreateResponse(HttpStatusCode.BadRequest, new { stat = 0, msg = "Minor Nominee Guardian Name (GdDescr) is mandatory!" });
				}
				if (bIsMinor && string.IsNullOrEmpty(GdAdd1))
				{
					return Request.CreateResponse(HttpStatusCode.BadRequest, new { stat = 0, msg = "Minor Nominee Guardian Address is mandatory!" });
				}
				if (bIsMinor && string.IsNullOrEmpty(GdPincode))
				{
					return Request.CreateResponse(HttpStatusCode.BadRequest, new { stat = 0, msg = "Minor Nominee Guardian Pincode is mandatory!" });
				}
				if (bIsMinor && string.IsNullOrEmpty(GdState))
				{
					return Request.CreateResponse(HttpStatusCode.BadRequest, new { stat = 0, msg = "Minor Nominee Guardian State is mandatory!" });
				}
				// The guardian country and state go through the same code conversion as the
				// nominee's, again only for a minor.
				if (bIsMinor && GdCountry != "IN")
				{
					GdCountry = getKRAMASTERCode("KRA_CKYC", "COUNTRY", GdCountry);
					if (GdCountry != "IN") GdState = "XX";
					if (string.IsNullOrEmpty(GdCountry))
					{
						return Request.CreateResponse(HttpStatusCode.BadRequest, new { stat = 0, msg = "Minor Nominee Guardian Country is mandatory! Invalid Country Name or Code, Please refer to call getKRACountryCodeList API with \"cSystem\":\"KRA_CKYC\" parameter" });
					}
				}
				if (bIsMinor && GdCountry == "IN" && GdState != "XX")
				{
					GdState = getKRAMASTERCode("KRA_CKYC", "STATE", GdState);
					if (string.IsNullOrEmpty(GdState))
					{
						return Request.CreateResponse(HttpStatusCode.BadRequest, new { stat = 0, msg = "Minor Nominee Guardian State is mandatory! Invalid State Name or Code, Please refer to call getStateCodeList API and pass STATECD" });
					}
				}
				// The guardian ID type is converted on every request but must be valid only for a
				// minor. For an adult the result is not saved.
				GdIdType = getKRAMASTERCode("KRA_CKYC", "IDPROOF", GdIdType);
				if (bIsMinor && string.IsNullOrEmpty(GdIdType))
				{
					return Request.CreateResponse(HttpStatusCode.BadRequest, new { stat = 0, msg = "Minor Nominee Guardian " + sIdType });
				}
				#endregion Check for each fields in Nominee CM
				#region Save To Database
				garvaNor.ssDataFilter dtaFillNominee = new garvaNor.ssDataFilter();
				dtaFillNominee.TableName = "DLMAST_NOMINEE";
				dtaFillNominee.AddWhere("SUBCD=@SUBCD");
				dtaFillNominee.AddWhere("NomineeNo=@NomineeNo");
				// The filter picks the row for this client and nominee slot. When none exists, a
				// blank row is appended and given the SUBCD.
				garvaNor.ssDataTable oDTaNominee = dtaFillNominee.getDataTable(new Dictionary<string, object>() { { "@SUBCD", subcd }, { "@NomineeNo", NomineeNo } }, true);
				if (oDTaNominee.Rows.Count == 0)
				{
					oDTaNominee.ssAppendBlank();
					oDTaNominee.ssReplace("SUBCD", subcd);
				}
				// All nominee columns are written from the request whether or not each field was
				// sent, unlike the CDSL update's isJValueGiven check. EffectDate goes into the
				// Date column.
				oDTaNominee.ssReplace("Date", EffectDate);
				oDTaNominee.ssReplace("NomineeNo", NomineeNo);
				oDTaNominee.ssReplace("Prefix", Prefix);
				oDTaNominee.ssReplace("Descr", Descr);
				oDTaNominee.ssReplace("Percent", Percent);
				oDTaNominee.ssReplace("Relation", Relation);
				oDTaNominee.ssReplace("Add1", Add1);
				oDTaNominee.ssReplace("Add2", Add2);
				oDTaNominee.ssReplace("Add3", Add3);
				oDTaNominee.ssReplace("City", City);
				oDTaNominee.ssReplace("Pincode", Pincode);
				oDTaNominee.ssReplace("State", State);
				oDTaNominee.ssReplace("Country", Country);
				oDTaNominee.ssReplace("Mobile", Mobile);
				oDTaNominee.ssReplace("Phone", Phone);
				oDTaNominee.ssReplace("Email", Email);
				oDTaNominee.ssReplace("IdType", IdType);
				oDTaNominee.ssReplace("IdNumber", IdNumber);
				// IsMinor is stored as a bool. When it is false the guardian columns are not
				// written, so an existing row keeps its earlier guardian values.
				oDTaNominee.ssReplace("IsMinor", bIsMinor);
				if (bIsMinor)
				{
					oDTaNominee.ssReplace("MinorDOB", MinorDOB);
					oDTaNominee.ssReplace("GdPrefix", GdPrefix);
					oDTaNominee.ssReplace("GdDescr", GdDescr);
					oDTaNominee.ssReplace("GdRelation", GdRelation);
					oDTaNominee.ssReplace("GdAdd1", GdAdd1);
					oDTaNominee.ssReplace("GdAdd2", GdAdd2);
					oDTaNominee.ssReplace("GdAdd3", GdAdd3);
					oDTaNominee.ssReplace("GdCity", GdCity);
					oDTaNominee.ssReplace("GdPincode", GdPincode);
					oDTaNominee.ssReplace("GdState", GdState);
					oDTaNominee.ssReplace("GdCountry", GdCountry);
					oDTaNominee.ssReplace("GdMobile", GdMobile);
					oDTaNominee.ssReplace("GdPhone", GdPhone);
					oDTaNominee.ssReplace("GdEmail", GdEmail);
					oDTaNominee.ssReplace("GdIdType", GdIdType);
					oDTaNominee.ssReplace("GdIdNumber", GdIdNumber);
				}
				// The nominee row is saved before DLAGREE2. If the second save throws, the nominee
				// change stays and the call still returns 417.
				oDTaNominee.ssUpdate();
				// Saving a nominee clears any earlier opt-out by resetting NomOptOutDt to
				// 1900-01-01.
				oDtbAgree.ssReplace("NomOptOutDt", "1900-01-01");
				oDtbAgree.ssUpdate();
				return Request.CreateResponse(HttpStatusCode.OK, new { stat = 1, msg = "Client Nominee information updated Successfully" });
				#endregion Save To Database
			}
			catch (Exception ex) { return Request.CreateResponse(HttpStatusCode.ExpectationFailed, ex.Message); }
		}
		#endregion Client Nominee CM Update
	}

}
