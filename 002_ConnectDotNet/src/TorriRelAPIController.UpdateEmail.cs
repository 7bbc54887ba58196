/*
 * Changes a client's email in MAILMAST and DLMAST. The client is found by SUBCD, or by UCC through
 * DLMAST.nse_alias. An optional duplicate check rejects an email already present in MAILMAST, and
 * an optional OldEmail must match the stored one. Two parameterized updates then run on the shared
 * connection: first MAILMAST email and emailStat for id 'C'+SUBCD, then DLMAST EMAIL1.
 */
using garvaNor;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Dynamic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;


namespace Connect_DotNet
{
	public partial class TorriRelAPIController : ApiController
	{

		private HttpResponseMessage updateEmail(dynamic jContent)
		{
			try
			{
				string cSubCd = JsonToString(jContent["SUBCD"]).Trim();
				string cUCC = JsonToString(jContent["UCC"]).Trim();
				string cOldEmail = JsonToString(jContent["OldEmail"]);
				string cEmail = JsonToString(jContent["Email"]);
				string cEmailFmlyFlag = JsonToString(jContent["EmailFmlyFlag"]);
				string cEmailStat = JsonToString(jContent["EmailStat"]);

				// A SUBCD sent directly is used as given. A UCC is resolved through
				// DLMAST.nse_alias and must exist.
				if (String.IsNullOrEmpty(cSubCd)) {
					if (String.IsNullOrEmpty(cUCC)) return Request.CreateResponse(HttpStatusCode.BadRequest, new { status = 0, message = "Does not provide UCC or SUBCD! Please pass any one!" });

					cSubCd = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("DLMAST"), "subcd", "nse_alias = @UCC ", new Dictionary<string, object>() { { "@UCC", cUCC } });
					if (String.IsNullOrEmpty(cSubCd)) return Request.CreateResponse(HttpStatusCode.BadRequest, new { status = 0, message = "UCC does not exist!" });
				}

				// The duplicate check runs only when this field converts to "1".
				Boolean bCheckEmailAlreadyExists = JsonToString(jContent["CheckEmailAlreadyExists"], TypeBoolean).Trim() == "1";

				// The email values are trimmed only here, after the client lookup, while SUBCD and
				// UCC were trimmed on reading.
				cEmail = cEmail.Trim();
				cOldEmail = cOldEmail.Trim();

				// EmailStat defaults to Self, and EmailFmlyFlag "1" forces Family over any value
				// that was sent.
				if (String.IsNullOrEmpty(cEmailStat)) cEmailStat = "Self";
				if (cEmailFmlyFlag == "1") cEmailStat = "Family";


				if (String.IsNullOrEmpty(cEmail)) return Request.CreateResponse(HttpStatusCode.BadRequest, new { status = 0, message = "Does not provide New Email! Please pass Email!" });

				if (bCheckEmailAlreadyExists)
				{
					if (!String.IsNullOrEmpty(cEmail))
					{
						// The query first joins every company code from the admin database's
						// colist into a comma-ended list such as "A,B," for
						// itvfGetClientRegStatus. It then joins MAILMAST to DLMAST on id = 'C' +
						// SubCd to report the UCC, name, status and email of each client already
						// using the address.
						string cChkMailQry = $@" declare @cCompanyList Varchar(max)
                                        set @cCompanyList=''
                                        select @cCompanyList+=co+',' 
                                        from {ssConnApp.oApp.cAdminDbName}.dbo.colist

                                    select LTRIM(RTRIM(DlMast.NSE_ALIAS)) as UCC, LTRIM(RTRIM(DlMast.SUBCD)) as SUBCD, LTRIM(RTRIM(DlMast.DESCR)) as ClientName, 
                                    DLMAST.RegPending as OfflineClient,
		                            (case when CLREG.status = 'ACTIVE' then 'ACTIVE' else 'INACTIVE' end) As ClientStatus,
                                    LTRIM(RTRIM(mailmast.email)) as Email, LTRIM(RTRIM(mailmast.emailStat)) as EmailStat  
                                    from {ssConnApp.oApp.cDbName}..MAILMAST
                                    join {ssConnApp.oApp.cDbName}..dlmast on mailmast.id = 'C'+DlMast.SubCd
                                    OUTER APPLY {ssConnApp.oApp.cDbName}.dbo.itvfGetClientRegStatus(dlmast.subcd, @cCompanyList,getdate()) CLREG
                                    where ";

						cChkMailQry += " mailmast.email=@Email ";

						using (SqlCommand command = new SqlCommand(cChkMailQry, ssConnApp.oApp.oDbEngine.oConnection))
						{
							command.Parameters.AddWithValue("@Email", cEmail);
							DataTable dtMail = new DataTable();
							SqlDataAdapter da = new SqlDataAdapter(command);
							da.Fill(dtMail);

							// Any match rejects the request, including the same client's current
							// email, and the message returns the matching rows.
							if (dtMail.Rows.Count > 0)
							{
								var result = new { Message = "Email already exists!", Data = dtMail };
								return Request.CreateResponse(HttpStatusCode.BadRequest, new { status = 0, message = result });
							}
						}
					}
				}

				if (!String.IsNullOrEmpty(cOldEmail))
				{
					// A client's MAILMAST id is 'C' followed by its SUBCD; for example, SUBCD 1001
					// gives C1001.
					string cWhere = " where  id = @ID AND mailmast.email = @OldEmail ";

					string cOldEmailExist = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized($"select email from {ssFunctions.GetDbTableName("MAILMAST")}{cWhere}", new Dictionary<string, object>() { { "@ID", "C" + cSubCd }, { "@OldEmail", cOldEmail } });

					// An OldEmail that is sent must equal this client's stored email, or nothing
					// is changed.
					if (String.IsNullOrEmpty(cOldEmailExist)) return Request.CreateResponse(HttpStatusCode.BadRequest, new { status = 0, message = "Old Email does not match!" });
				}

				string cmUpdateEmail = $"Update {ssConnApp.oApp.cDbName}..MAILMAST set ";
				if (!String.IsNullOrEmpty(cEmail))
				{
					cmUpdateEmail += " email=@Email ";
				}
				if (!String.IsNullOrEmpty(cEmailStat)) cmUpdateEmail += ", emailStat=@EmailStat ";

				// The WHERE clause updates every MAILMAST row whose id is 'C' plus the SUBCD.
				cmUpdateEmail += " where  id = CONCAT('C', @SUBCD)";

				SqlCommand command2 = new SqlCommand(cmUpdateEmail, ssConnApp.oApp.oDbEngine.oConnection);
				command2.Parameters.AddWithValue("@Email", cEmail);
				command2.Parameters.AddWithValue("@EmailStat", cEmailStat);
				command2.Parameters.AddWithValue("@SUBCD", cSubCd);
				command2.ExecuteNonQuery();


				// DLMAST EMAIL1 is updated as a second, separate command. A failure here leaves
				// the MAILMAST change in place and returns 417.
				cmUpdateEmail = $"Update {ssConnApp.oApp.cDbName}..DLMAST set ";
				if (!String.IsNullOrEmpty(cEmail))
				{
					cmUpdateEmail += " EMAIL1=@Email ";
				}
				cmUpdateEmail += " where  subcd = @SUBCD ";

				SqlCommand command1 = new SqlCommand(cmUpdateEmail, ssConnApp.oApp.oDbEngine.oConnection);
				command1.Parameters.AddWithValue("@Email", cEmail);
				command1.Parameters.AddWithValue("@SUBCD", cSubCd);
				command1.ExecuteNonQuery();


				return Request.CreateResponse(HttpStatusCode.OK, new { status = 1, message = "Email updated Successfully" });
			}
			catch (Exception ex)
			{
				return Request.CreateResponse(HttpStatusCode.ExpectationFailed, ex.Message);
			}
		}
		
	}

}
