/*
 * Answers TorriRel requests about an AP's registration status and collects a client's documents as
 * Base64 text. The status handler resolves the AP code from apcode or shortcode, runs one batch
 * against the sub-broker master, and returns the code with its status word. getDocumentDataTable
 * builds a seven-column table. For CONTRACT or KYC, it fills that table from mail attachments or
 * scanned images tied to one client code, with optional date, segment or category filters. Each
 * non-empty file goes through getFileDataBase64StringFromEncodingDefault before its row is added.
 */
using TalmeDex;
using garvaNor;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

namespace Connect_DotNet
{
    /// <summary>
    /// This controller class shall be used by TorriRel in order to intract with BackOffice
    /// </summary>
    public partial class TorriRelAPIController : ApiController
    {
        /// <summary>
        /// This method is used to get the active status of ap
        /// </summary>
        private HttpResponseMessage getAPstatus(dynamic jContent)
        {
            string apcode = JsonToString(jContent["apcode"]).Trim();
            string shortcode = JsonToString(jContent["shortcode"]).Trim();

            // If shortcode is passed, get apcode from shortcode
            if (!string.IsNullOrEmpty(shortcode))
            {
                // If the lookup gives null or empty, the check below returns 400 even when apcode
                // was also sent.
                apcode = getApCodeFromShortCode(shortcode);
            }

            if (string.IsNullOrEmpty(apcode))
            {
                return Request.CreateResponse(HttpStatusCode.BadRequest, new
                {
                    errorCode = 0,
                    message = "Either APcode and Shortcode is not passed, or invalid data passed!"
                });
            }

            // A close date gives INACTIVE, an active date without a close date gives ACTIVE, and
            // neither gives IN PROGRESS. Anything else, such as NULL dates that fail every
            // comparison, gives UNREGISTERED. If no row matches, @cStatus stays NULL and becomes
            // UNREGISTERED. Being Char(20), the selected value is padded with spaces to 20
            // characters.
            string statusSql = $@"DECLARE @cStatus Char(20)
	                        SELECT @cStatus = (CASE WHEN Dt_Close <> '' THEN 'INACTIVE'
							                        WHEN Dt_Active <> '' AND Dt_Close = '' THEN 'ACTIVE'
							                        WHEN Dt_Active = '' AND Dt_Close = '' THEN 'IN PROGRESS'
							                        ELSE 'UNREGISTERED' END)								  
	                        FROM {ssFunctions.GetDbTableName("sbmast")} where SBCODE=@apcode

	                        IF (@cStatus is null)
	                        BEGIN
	                            SET @cStatus = 'UNREGISTERED'
	                        END

	                        select @cStatus
                            ";

            Dictionary<string, object> d = new Dictionary<string, object>();
            d["@apcode"] = apcode;

            string cStatus = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(statusSql,d);

            return Request.CreateResponse(HttpStatusCode.OK, new
            {
                apcode = apcode,
                status = cStatus
            });
        }


        /// <summary>
        /// The text is encoded with Encoding.Default before Base64, so the bytes depend on the
        /// machine's default encoding. For ASCII text, "AB" gives bytes 0x41 0x42 and the result
        /// "QUI=".
        /// </summary>
        private string getFileDataBase64StringFromEncodingDefault(string strfileEncodingDefault, string FileName="")
        {
            byte[] bytes = System.Text.Encoding.Default.GetBytes(strfileEncodingDefault);

            // Convert the byte array to a Base64 string.
            string str = Convert.ToBase64String(bytes);

            return str;
        }

        /// <summary>
        /// Every column is an untyped string column. A documentType other than CONTRACT or KYC,
        /// matched case-sensitively, returns the table with no rows.
        /// </summary>
        private DataTable getDocumentDataTable(string documentType, string SUBCD, string DateFrom, string DateTo,
            string Segment, string Category
            )
        {
            DataTable dt = new DataTable();
            dt.Clear();
            dt.Columns.Add("documentType");
            dt.Columns.Add("UCC");
            dt.Columns.Add("SUBCD");
            dt.Columns.Add("Category");
            dt.Columns.Add("Date");
            dt.Columns.Add("FileName");
            dt.Columns.Add("FileData");

            if (documentType == "CONTRACT")
            {
                // Contract files are attachments of mails in the Contract report category whose id
                // is the client's SUBCD, joined to DLMAST to get the UCC.
                string contractSql = $@" select  LTRIM(RTRIM(DLMAST.SUBCD)) as SUBCD,
		                                LTRIM(RTRIM(DLMAST.NSE_ALIAS)) as UCC,
		                                ssmail.SlNo,
                                        ssmail.[Date],
                                        LTRIM(RTRIM(ssmail.appname)) as Segment,
		                                LTRIM(RTRIM(ssmail.ReportCat)) as Category,
		                                LTRIM(RTRIM(ssmail.[subject])) as Subject,
		                                LTRIM(RTRIM(SSMAIL_ATTACHMENT.[filename])) as FileName,
		                                SSMAIL_ATTACHMENT.Contents,
		                                ssmail.signed as isSigned,
		                                SSMAIL_ATTACHMENT.Signed as SignedData,
		                                SSMAIL_ATTACHMENT.SignType
                                from {ssConnApp.oApp.cMailDbName}..SSMAIL2_ATTACHMENT AS SSMAIL_ATTACHMENT
                                join {ssConnApp.oApp.cMailDbName}..ssmail2 AS ssmail on ssmail.slno=SSMAIL_ATTACHMENT.slno
                                join {ssConnApp.oApp.cDbName}..DLMAST on DLMAST.SUBCD=ssmail.id
                                WHERE SSMAIL.ReportCat='Contract' AND DlMast.SubCd=@SUBCD";

                // Each filter is appended only when its value is non-empty. DateTo is exclusive,
                // so a mail dated exactly on DateTo is left out.
                if (!string.IsNullOrEmpty(DateFrom))
                    contractSql += @" AND ssmail.[Date] >= @DateFrom";

                if (!string.IsNullOrEmpty(DateTo))
                    contractSql += @" AND ssmail.[Date] < @DateTo";

                if (!string.IsNullOrEmpty(Segment))
                    contractSql += @" AND ssmail.[appname]=@Segment";

                using (SqlCommand contractCommand = new SqlCommand(contractSql, ssConnApp.oApp.oDbEngine.oConnection))
                {
                    // All four parameters are added, even for filters that were not appended to
                    // the SQL.
                    contractCommand.Parameters.AddWithValue("@SUBCD", SUBCD);
                    contractCommand.Parameters.AddWithValue("@DateFrom", DateFrom);
                    contractCommand.Parameters.AddWithValue("@DateTo", DateTo);
                    contractCommand.Parameters.AddWithValue("@Segment", Segment);

                    // Fill opens the shared connection if it is closed and closes it again
                    // afterwards; a connection that was already open is left open.
                    SqlDataAdapter adpts = new SqlDataAdapter(contractCommand);
                    DataTable contractsDT = new DataTable();
                    adpts.Fill(contractsDT);

                    foreach (DataRow row in contractsDT.Rows)
                    {
                        string SignedData = Convert.ToString(row["SignedData"]);
                        string SignType = Convert.ToString(row["SignType"]);
                        string Contents = Convert.ToString(row["Contents"]);
                        string FileName = Convert.ToString(row["FileName"]);
                        // If Signed then take signed data
                        if(!string.IsNullOrEmpty(SignedData) && !string.IsNullOrEmpty(SignType))
                        {
                            // A signed copy replaces the stored contents, and a trailing lowercase
                            // ".htm" becomes the sign type: "c1.htm" with SignType "pdf" becomes
                            // "c1.pdf". Other names keep their extension.
                            FileName = Regex.Replace(FileName, @"\.htm$", "." + SignType);
                            Contents = SignedData;
                        }

                        // Attachments whose chosen contents are empty are skipped, so the table
                        // can hold fewer rows than the query returned.
                        if(!string.IsNullOrEmpty(Contents))
                        {
                            string fileData = getFileDataBase64StringFromEncodingDefault(Contents, FileName);
                            // Values are placed by position, so this list must follow the
                            // Columns.Add order above. Date is turned to text using the current
                            // culture.
                            dt.Rows.Add(
                                        documentType,
                                        Convert.ToString(row["UCC"]),
                                        Convert.ToString(row["SUBCD"]),
                                        Convert.ToString(row["Category"]),
                                        Convert.ToString(row["Date"]),
                                        FileName,
                                        fileData
                                   );
                        }
                    }
                }
            }
            else if (documentType == "KYC")
            {
                // KYC files are scanned images whose id is the client's SUBCD. Here Category
                // filters and Segment is not used, the reverse of the contract branch.
                string kycSql = $@" select  LTRIM(RTRIM(DLMAST.SUBCD)) as SUBCD,
		                                LTRIM(RTRIM(DLMAST.NSE_ALIAS)) as UCC,
		                                SCANIMAGE.SrlNo,
		                                LTRIM(RTRIM(SCANIMAGE.Category)) as Category,
                                        SCANIMAGE.[Date],
                                        LTRIM(RTRIM(SCANIMAGE.IdType)) as IdType,
                                        LTRIM(RTRIM(SCANIMAGE.ImageType)) as ImageType,
                                        LTRIM(RTRIM(SCANIMAGE.FileType)) as FileType,
		                                LTRIM(RTRIM(SCANIMAGE.[FileName])) as FileName,
		                                SCANIMAGE.Img as FileData
                                from {ssConnApp.oApp.GetSSMailDbname("SCANIMAGE")} 
                                join {ssConnApp.oApp.cDbName}..DLMAST on DLMAST.SUBCD=SCANIMAGE.id
                                WHERE DlMast.SubCd=@SUBCD";

                // The date filters work as for contracts, with DateTo again exclusive.
                if(!string.IsNullOrEmpty(DateFrom))
                    kycSql += @" AND SCANIMAGE.[Date] >= @DateFrom ";

                if (!string.IsNullOrEmpty(DateTo))
                    kycSql += @" AND SCANIMAGE.[Date] < @DateTo ";

                if (!string.IsNullOrEmpty(Category))
                    kycSql += @" AND SCANIMAGE.[Category]=@Category ";

                using (SqlCommand kycCommand = new SqlCommand(kycSql, ssConnApp.oApp.oDbEngine.oConnection))
                {
                    kycCommand.Parameters.AddWithValue("@SUBCD", SUBCD);
                    kycCommand.Parameters.AddWithValue("@DateFrom", DateFrom);
                    kycCommand.Parameters.AddWithValue("@DateTo", DateTo);
                    kycCommand.Parameters.AddWithValue("@Category", Category);

                    SqlDataAdapter adpts = new SqlDataAdapter(kycCommand);
                    DataTable kycDT = new DataTable();
                    adpts.Fill(kycDT);

                    foreach (DataRow row in kycDT.Rows)
                    {
                        string imageData=Convert.ToString(row["FileData"]);

                        // Images with empty data are dropped, and each one kept goes through the
                        // same Base64 helper as the contract files.
                        if (!string.IsNullOrEmpty(imageData))
                        {
                            string filename = Convert.ToString(row["FileName"]);
                            string fileData = getFileDataBase64StringFromEncodingDefault(imageData, filename);

                            dt.Rows.Add(
                                documentType,
                                Convert.ToString(row["UCC"]),
                                Convert.ToString(row["SUBCD"]),
                                Convert.ToString(row["Category"]),
                                Convert.ToString(row["Date"]),
                                filename,
                                fileData
                            );
                        }
                    }
                }
            }
            return dt;
        }
    }
}
