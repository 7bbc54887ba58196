/*
 * Holds three members: a nominee lookup handler that reads nominee fields from DlMast joined with
 * dlagree, a helper that closes and disposes the engine's shared connection, and the
 * single-argument getClientNomineeDT that getClientNomineeCM2 calls for rows from DLMAST_NOMINEE.
 * Both queries run as SqlCommand objects on ssConnApp.oApp.oDbEngine.oConnection. The database
 * name from cDbName is spliced into the query text, and SUBCD is passed as a parameter. A
 * SqlDataAdapter fills each DataTable, which is handed back unchanged, so the column aliases
 * become the field names callers see.
 */
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Linq;
using System.Xml.Serialization;
using System.Data;
using System.Transactions;
using System.IO.Compression;


namespace Connect_DotNet
{
    public partial class TorriRelAPIController : ApiController
    {
        private HttpResponseMessage getClientNomineeCM_old(dynamic jContent)
        {
            try
            {
                // Only SUBCD and UCC are read; this handler takes no nominee filters.
                string SUBCD = System.Convert.ToString(jContent["SUBCD"]).Trim();
                string UCC = System.Convert.ToString(jContent["UCC"]).Trim();

                if (string.IsNullOrEmpty(SUBCD))
                {
                    if (string.IsNullOrEmpty(UCC)) return Request.CreateResponse(HttpStatusCode.BadRequest, new { StatusCode = 0, status = "Does not provide UCC or SUBCD! Please pass any one!" });
                    // The UCC is matched against DLMAST.nse_alias, and an empty result is taken to
                    // mean that no client has that alias.
                    SUBCD = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("DLMAST"), "subcd", "nse_alias = @UCC ", new Dictionary<string, object> { { "@UCC", UCC } });
                    if (string.IsNullOrEmpty(SUBCD)) return Request.CreateResponse(HttpStatusCode.BadRequest, new { StatusCode = 0, status = "UCC does not exist!" });
                }

                string strSQL = string.Empty;

                // Every text column is trimmed on both sides in SQL, so padded values reach the
                // caller without surrounding spaces. The inner join drops a client that has no
                // dlagree row, which gives an empty table rather than an error.
                strSQL = $@" select LTRIM(RTRIM(DlMast.NSE_ALIAS)) as UCC, LTRIM(RTRIM(DlMast.SUBCD)) as SUBCD,   
                                    LTRIM(RTRIM(DlMast.NomineeNm)) as NomineeNm,
		                            LTRIM(RTRIM(DlMast.NomineeRel)) as NomineeRel,
                                    LTRIM(RTRIM(dlagree.NomineeAdd1)) as NomineeAdd1,
                                    LTRIM(RTRIM(dlagree.NomineeAdd2)) as NomineeAdd2,
                                    LTRIM(RTRIM(dlagree.NomineeAdhar)) as NomineeAdhar,
                                    LTRIM(RTRIM(dlagree.NomineeCity)) as NomineeCity,
                                    LTRIM(RTRIM(dlagree.NomineeEmail)) as NomineeEmail,
                                    LTRIM(RTRIM(dlagree.NomineePan)) as NomineePan,
                                    LTRIM(RTRIM(dlagree.NomineePhone)) as NomineePhone,
                                    LTRIM(RTRIM(dlagree.NomineePin)) as NomineePin
                                    from {ssConnApp.oApp.cDbName}..DlMast
                                    join {ssConnApp.oApp.cDbName}..dlagree on DlMast.SubCd = dlagree.SubCd
                                    where DlMast.SubCd=@SUBCD";
                // The using block disposes only the command, not the shared connection. Fill opens
                // that connection itself if it is closed and returns it to its earlier state
                // afterwards.
                using (SqlCommand sqlcmd = new SqlCommand(strSQL, ssConnApp.oApp.oDbEngine.oConnection))
                {
                    sqlcmd.Parameters.AddWithValue("@SUBCD", SUBCD);
                    SqlDataAdapter sqlda = new SqlDataAdapter(sqlcmd);
                    DataTable dt = new DataTable();
                    sqlda.Fill(dt);

                    // Returning from inside the using block still disposes the command. Web API's
                    // JSON formatter writes the DataTable as an array of row objects.
                    return Request.CreateResponse(HttpStatusCode.OK, dt);

                }


            }
            catch (Exception ex)
            {
                // Any exception, including a SQL error, becomes a 417 reply that carries only the
                // message text.
                return Request.CreateResponse(HttpStatusCode.ExpectationFailed, ex.Message); ;
            }



        }

        /// <summary>
        /// Every handler in these files builds its commands on this same connection object, so
        /// calling this before they run leaves them a disposed connection.
        /// </summary>
        private void closeActiveConnection()
        {
            ssConnApp.oApp.oDbEngine.oConnection.Close();
            ssConnApp.oApp.oDbEngine.oConnection.Dispose();

        }

        /// <summary>
        /// Returns the raw DataTable rather than a response, so getClientNomineeCM2 can nest it
        /// inside a larger reply object; a SUBCD with no matching rows gives an empty table.
        /// </summary>
        private DataTable getClientNomineeDT(string SUBCD)
        {
            // Each DLMAST_NOMINEE row for the SUBCD is joined to DlMast only to get its nse_alias
            // as UCC. Date, Percent and MinorDOB keep their stored types, while the text columns
            // are trimmed. Percent is bracketed because PERCENT is a reserved word in T-SQL.
            string strSQL = $@" select LTRIM(RTRIM(DLMAST_NOMINEE.SUBCD)) as SUBCD,
                                        LTRIM(RTRIM(DLMAST.nse_alias)) as UCC,
                                        DLMAST_NOMINEE.Date as EffectDate,
                                        LTRIM(RTRIM(DLMAST_NOMINEE.NomineeNo)) as NomineeNo,
                                        LTRIM(RTRIM(DLMAST_NOMINEE.Prefix)) as Prefix,
                                        LTRIM(RTRIM(DLMAST_NOMINEE.Descr)) as Descr,
                                        DLMAST_NOMINEE.[Percent],
                                        LTRIM(RTRIM(DLMAST_NOMINEE.Relation)) as Relation,
                                        LTRIM(RTRIM(DLMAST_NOMINEE.Add1)) as Add1,
                                        LTRIM(RTRIM(DLMAST_NOMINEE.Add2)) as Add2,
                                        LTRIM(RTRIM(DLMAST_NOMINEE.Add3)) as Add3,
                                        LTRIM(RTRIM(DLMAST_NOMINEE.City)) as City,
                                        LTRIM(RTRIM(DLMAST_NOMINEE.Pincode)) as Pincode,
                                        LTRIM(RTRIM(DLMAST_NOMINEE.State)) as State,
                                        LTRIM(RTRIM(DLMAST_NOMINEE.Country)) as Country,
                                        LTRIM(RTRIM(DLMAST_NOMINEE.Mobile)) as Mobile,
                                        LTRIM(RTRIM(DLMAST_NOMINEE.Phone)) as Phone,
                                        LTRIM(RTRIM(DLMAST_NOMINEE.Email)) as Email,
                                        LTRIM(RTRIM(DLMAST_NOMINEE.IdType)) as IdType,
                                        LTRIM(RTRIM(DLMAST_NOMINEE.IdNumber)) as IdNumber,
                                        LTRIM(RTRIM(DLMAST_NOMINEE.IsMinor)) as IsMinor,
                                        DLMAST_NOMINEE.MinorDOB,
                                        LTRIM(RTRIM(DLMAST_NOMINEE.GdPrefix)) as GdPrefix,
                                        LTRIM(RTRIM(DLMAST_NOMINEE.GdDescr)) as GdDescr,
                                        LTRIM(RTRIM(DLMAST_NOMINEE.GdRelation)) as GdRelation,
                                        LTRIM(RTRIM(DLMAST_NOMINEE.GdAdd1)) as GdAdd1,
                                        LTRIM(RTRIM(DLMAST_NOMINEE.GdAdd2)) as GdAdd2,
                                        LTRIM(RTRIM(DLMAST_NOMINEE.GdAdd3)) as GdAdd3,
                                        LTRIM(RTRIM(DLMAST_NOMINEE.GdCity)) as GdCity,
                                        LTRIM(RTRIM(DLMAST_NOMINEE.GdPincode)) as GdPincode,
                                        LTRIM(RTRIM(DLMAST_NOMINEE.GdState)) as GdState,
                                        LTRIM(RTRIM(DLMAST_NOMINEE.GdCountry)) as GdCountry,
                                        LTRIM(RTRIM(DLMAST_NOMINEE.GdMobile)) as GdMobile,
                                        LTRIM(RTRIM(DLMAST_NOMINEE.GdPhone)) as GdPhone,
                                        LTRIM(RTRIM(DLMAST_NOMINEE.GdEmail)) as GdEmail,
                                        LTRIM(RTRIM(DLMAST_NOMINEE.GdIdType)) as GdIdType,
                                        LTRIM(RTRIM(DLMAST_NOMINEE.GdIdNumber)) as GdIdNumber

                            from {ssConnApp.oApp.cDbName}..DLMAST_NOMINEE
                            join {ssConnApp.oApp.cDbName}..DlMast on DlMast.SubCd = DLMAST_NOMINEE.SubCd
                            where DLMAST_NOMINEE.SubCd=@SUBCD";
            // This helper catches nothing, so a failed query throws to its caller, whose catch
            // turns it into a 417 reply.
            using (SqlCommand sqlcmd = new SqlCommand(strSQL, ssConnApp.oApp.oDbEngine.oConnection))
            {
                sqlcmd.Parameters.AddWithValue("@SUBCD", SUBCD);
                SqlDataAdapter sqlda = new SqlDataAdapter(sqlcmd);
                DataTable dt = new DataTable();
                sqlda.Fill(dt);
                return dt;
            }
        }
    }
}
