/*
 * Records a client's declared income range. The code must be one of 1, 6, 7, 8, 9, 10 or 11, and
 * the client is found by BenAcNum with DPID, by SUBCD or by UCC, tested in that order. Each
 * account row returned by the join query gets a new modification row: in BOMODMST when the client
 * id starts with "0", and in BENACMOD otherwise. When a SUBCD is known, DLMAST gets a text income
 * band, DLAGREE gets a two-digit code and a 31 March date, and PMLGI_DMST gets optional net worth
 * for a named financial year. Validation errors return 400 with Status = 0.
 */
using System; // For Convert
using System.Data;
using System.Linq;
using System.Web;
using garvaNor;
using System.Collections.Generic;
using System.Web.Http;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Drawing.Imaging;
using System.Data.SqlClient;
using System.Net.Mail;

using System.Web.Script.Serialization;

using Path = System.IO.Path;


namespace Connect_DotNet
{
    public partial class TorriRelAPIController : ApiController
    {

        /// <summary>
        /// Takes the dynamic JSON body. DPID is read into brokerNoteRef and is only used together
        /// with BenAcNum.
        /// </summary>
        private HttpResponseMessage updateIncomeRange(dynamic jContent)
        {
            try
            {
                string subcd = JsonToString(jContent["SUBCD"]).Trim();
                string ucc = JsonToString(jContent["UCC"]).Trim();
                string benAcNum = JsonToString(jContent["BenAcNum"]).Trim();
                string brokerNoteRef = JsonToString(jContent["DPID"]).Trim();

                string incomeRange = JsonToString(jContent["incomeRange"]).Trim();

                // Codes are compared as exact trimmed strings, so "06" or "2" is rejected while "
                // 6 " passes after trimming.
                string[] arrIncomeRange = new[] { "1", "6", "7", "8", "9", "10", "11" };

                //Incomerange should 1,6,7,8,9 not 2,9,5,3
                if (!arrIncomeRange.Contains(incomeRange))
                {
                    return this.Request.CreateResponse(HttpStatusCode.BadRequest,
                        new { Status = 0, Message = "Does not provide valid incomeRange! Income Range must be in '1': UpTo 1 Lakhs, '6': 1 Lakhs To 5 Lakhs, '7': 5 Lakhs To 10 Lakhs, '8': 10 Lakhs To 25 Lakhs, '9': Above 25 Lakhs, '10': 25 Lakhs To 1 Crore, '11': Above 1 Crore !" });
                }

                // Accepts UCC or SUBCD alone, but BenAcNum only together with DPID. For example,
                // BenAcNum without DPID and with no UCC or SUBCD is refused here.
                if (string.IsNullOrEmpty(ucc) && string.IsNullOrEmpty(subcd) && (string.IsNullOrEmpty(benAcNum) || string.IsNullOrEmpty(brokerNoteRef)))
                {
                    return this.Request.CreateResponse(HttpStatusCode.BadRequest,
                        new { Status = 0, Message = "Does not provide UCC or SUBCD or BenAcNum with DPID! Please pass any one!" });
                }

                // BenAcNum with DPID takes priority and is only checked for existence in CLLIST;
                // the DPID is applied later by the account query. A SUBCD sent alongside is not
                // validated in this branch, yet the query and the DLMAST updates below still use
                // it, because they test subcd first.
                if (!string.IsNullOrEmpty(benAcNum) && !string.IsNullOrEmpty(brokerNoteRef))
                {
                    benAcNum = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("CLLIST"), "BENACNUM", "BENACNUM= @BenAcNum ", new Dictionary<string, object>() { { "@BenAcNum", benAcNum } });

                    if (string.IsNullOrEmpty(benAcNum))
                        return this.Request.CreateResponse(HttpStatusCode.BadRequest,
                            new { Status = 0, Message = "BenAcNum does not exist! Wrong BenAcNum provided!" });
                }
                else if (!string.IsNullOrEmpty(subcd))
                {
                    // Replaces the request SUBCD with the stored one; an empty result means no
                    // DLMAST row.
                    subcd = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("DLMAST"), "SUBCD", "subcd = @SUBCD ", new Dictionary<string, object>() { { "@SUBCD", subcd } });

                    if (string.IsNullOrEmpty(subcd))
                        return this.Request.CreateResponse(HttpStatusCode.BadRequest,
                            new { Status = 0, Message = "SUBCD does not exist!" });
                }
                else if (!string.IsNullOrEmpty(ucc))
                {
                    // A UCC is matched on NSE_ALIAS and converted to its SUBCD, so from here on
                    // UCC requests follow the SUBCD path.
                    subcd = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("dlmast"), "SUBCD", "NSE_ALIAS = @UCC ", new Dictionary<string, object>() { { "@UCC", ucc } });

                    if (string.IsNullOrEmpty(subcd))
                        return this.Request.CreateResponse(HttpStatusCode.BadRequest,
                            new { Status = 0, Message = "UCC does not exist!" });
                }

                DateTime today = Convert.ToDateTime(ssFunctions.GetServerDateTime(true));
                string incomeDt = ""; //gross income date as 31st March of current FY

                // The date is 31 March of the previous year from January to March, and of the
                // current year from April on. February 2024 gives "2023-03-31"; July 2024 gives
                // "2024-03-31".
                incomeDt = (today.Month < 4) ? Convert.ToString(today.Year - 1) : Convert.ToString(today.Year);
                incomeDt += "-03-31";

                // Lists the client's depository accounts, filtered by SUBCD when one is known and
                // otherwise by DPID and client id. The inner joins drop any account lacking a
                // DPMAST, COLIST or CLLIST match with the same company. Zero rows simply means no
                // modification rows are written.
                string SqlQuery = @"
                                        SELECT 
                                            LTRIM(RTRIM(CDMAST.SUBCD)) as SUBCD,
                                            LTRIM(RTRIM(CDMAST.CLIENTID)) as CLIENTID,
                                            LTRIM(RTRIM(DPMAST.DPID)) as DPID,
                                            LTRIM(RTRIM(COLIST.CO)) as CO,
                                            LTRIM(RTRIM(CLLIST.BRANCHID)) as BRANCHID,
                                            LTRIM(RTRIM(CLLIST.BENTYPE)) as BENTYPE,
                                            LTRIM(RTRIM(CLLIST.BENSUBTYPE)) as BENSUBTYPE,
                                            LTRIM(RTRIM(CLLIST.BENACCAT)) as BENACCAT,
                                            LTRIM(RTRIM(CLLIST.BENACCCAT)) as BENACCCAT
                                        FROM " + ssConnApp.oApp.cDbName + @"..CDMAST
                                        JOIN " + ssConnApp.oApp.cDbName + @"..DPMAST ON CDMAST.DPCODE=DPMAST.DPCODE
                                        JOIN " + ssFunctions.GetDbTableName("COLIST") + @" ON DPMAST.DPID=COLIST.DPID
                                        JOIN " + ssConnApp.oApp.cDbName + @"..CLLIST ON CDMAST.CLIENTID=CLLIST.BENACNUM AND COLIST.CO=CLLIST.CO
                                        WHERE 
                                          " + (!string.IsNullOrEmpty(subcd) ? " CDMAST.SUBCD=@SUBCD" : " COLIST.DPID=@DPID AND CDMAST.CLIENTID=@BenAcNum") + "  ";

                // All three parameters are bound whichever filter the query text uses.
                using (SqlCommand command = new SqlCommand(SqlQuery, ssConnApp.oApp.oDbEngine.oConnection))
                {
                    command.Parameters.AddWithValue("@SUBCD", subcd);
                    command.Parameters.AddWithValue("@DPID", brokerNoteRef);
                    command.Parameters.AddWithValue("@BenAcNum", benAcNum);

                    DataTable dtSQL = new DataTable();
                    SqlDataAdapter da = new SqlDataAdapter(command);

                    da.Fill(dtSQL);

                    // Adds one modification row per account row returned. Nothing is compared with
                    // existing modification rows, so a repeated call appends again.
                    foreach (DataRow dr in dtSQL.Rows)
                    {
                        //update client Modification Dtl

                        if (System.Text.RegularExpressions.Regex.Match(dr["CLIENTID"].ToString(), "^0").Success)
                        {
                            // Filtering with "1=2" loads an empty table with the BOMODMST columns,
                            // so ssAppendBlank starts a new row rather than editing an existing
                            // one.
                            ssDataTable modiCatDT = new ssDataFilter()
                            {
                                TableName = "BOMODMST",
                            }.AddWhere("1=2").getDataTable(true);

                            modiCatDT.ssAppendBlank();
                            // The raw request code, such as "6", is stored here, not the two-digit
                            // code used for DLAGREE. The category comes from BENACCCAT.
                            modiCatDT.ssReplace("INCOMECD", incomeRange);
                            modiCatDT.ssReplace("CO", dr["CO"].ToString());
                            modiCatDT.ssReplace("BENACNUM", dr["CLIENTID"].ToString());
                            modiCatDT.ssReplace("BRANCHID", dr["BRANCHID"].ToString());
                            modiCatDT.ssReplace("BOCAT", dr["BENACCCAT"].ToString());
                            modiCatDT.ssUpdate();
                        }
                        else
                        {
                            // Uses the same empty-table pattern for BENACMOD, which also takes
                            // type, subtype and the BENACCAT category.
                            ssDataTable modiCatDT = new ssDataFilter()
                            {
                                TableName = "BENACMOD",
                            }.AddWhere("1=2").getDataTable(true);

                            modiCatDT.ssAppendBlank();
                            modiCatDT.ssReplace("GROSSINCOME", incomeRange);
                            modiCatDT.ssReplace("CO", dr["CO"].ToString());
                            modiCatDT.ssReplace("BENCODE", dr["CLIENTID"].ToString());
                            modiCatDT.ssReplace("BRANCHID", dr["BRANCHID"].ToString());
                            modiCatDT.ssReplace("BENCAT", dr["BENACCAT"].ToString());
                            modiCatDT.ssReplace("BENTYPE", dr["BENTYPE"].ToString());
                            modiCatDT.ssReplace("BENSUBTYPE", dr["BENSUBTYPE"].ToString());
                            modiCatDT.ssUpdate();
                        }
                    }
                }

                // Requests resolved only by BenAcNum and DPID have no subcd and skip every update
                // below.
                if (!string.IsNullOrEmpty(subcd))
                {
                    string annualIncome = "";

                    // Codes 9, 10 and 11 all fall to the last branch, "Above Rs. 2500000".
                    if (incomeRange == "1")
                        annualIncome = "Below Rs. 100000";
                    else if (incomeRange == "6")
                        annualIncome = "Rs. 100000 - 500000";
                    else if (incomeRange == "7")
                        annualIncome = "Rs. 500000 - 1000000";
                    else if (incomeRange == "8")
                        annualIncome = "Rs. 1000000 - 2500000";
                    else
                        annualIncome = "Above Rs. 2500000";


                    // Loads the client's DLMAST row so AnnIncome can be replaced and saved.
                    ssDataTable subcdDt = new ssDataFilter()
                    {
                        TableName = "DLMAST",
                    }.AddWhere("SUBCD=@SUBCD")
                    .getDataTable(new System.Collections.Generic.Dictionary<string, object>() {
                        { "@SUBCD", subcd }
                    }, true);

                    subcdDt.ssReplace("AnnIncome", annualIncome);
                    subcdDt.ssUpdate();

                    //*******************update subcd in Dlmast, DlxxAgree, PMLGI_DMST tables*******
                    //GROSSINCOME must be 01-Upto1lakh/ 02-1 - 5 lacs/ 03-5 - 10 lacs/ 04-10 - 25 lacs/ 05-25 - 1 Crore/ 06- Above 1 Crore

                    if (incomeRange == "1")
                        incomeRange = "01";
                    else if (incomeRange == "6")
                        incomeRange = "02";
                    else if (incomeRange == "7")
                        incomeRange = "03";
                    else if (incomeRange == "8")
                        incomeRange = "04";
                    else if (incomeRange == "9")
                        incomeRange = "05";
                    else if (incomeRange == "10")
                        incomeRange = "05";
                    else if (incomeRange == "11")
                        incomeRange = "06";
                    else
                        incomeRange = "";

                    ssDataTable dlafgtDt = new ssDataFilter()
                    {
                        TableName = "DLAGREE"
                    }.AddWhere("SUBCD=@SUBCD")
                    .getDataTable(new System.Collections.Generic.Dictionary<string, object>() {
                        { "@SUBCD", subcd }
                    }, true);

                    // By this point incomeRange has been rewritten to the two-digit form: 1→01,
                    // 6→02, 7→03, 8→04, 9 and 10→05, 11→06. The raw code is no longer available.
                    dlafgtDt.ssReplace("GrossIncome", incomeRange);
                    // Uses the 31 March date computed before the account query.
                    dlafgtDt.ssReplace("IncomeDt", incomeDt);
                    dlafgtDt.ssUpdate();

                    // Net-worth data is written only when a financial year description is
                    // supplied.
                    string financialYearDescr = JsonToString(jContent["financialYearDescr"]).Trim();

                    if (!string.IsNullOrEmpty(financialYearDescr))
                    {
                        string networth = JsonToString(jContent["networth"]).Trim();
                        string networthDt = JsonToString(jContent["networthDt"]).Trim();

                        // Looks up this client's row for the given year. If none exists, one is
                        // added with SUBCD and ACC_DESCR set; otherwise the existing row is
                        // updated.
                        ssDataTable dlPMLGIDMST = new ssDataFilter()
                        {
                            TableName = "PMLGI_DMST",
                        }.AddWhere("SUBCD=@SUBCD AND ACC_DESCR=@AccYear")
                        .getDataTable(new System.Collections.Generic.Dictionary<string, object>() {
                            { "@SUBCD", subcd },
                            { "@AccYear", financialYearDescr }
                        }, true);

                        if (dlPMLGIDMST.Rows.Count == 0)
                        {
                            dlPMLGIDMST.ssAppendBlank();
                            dlPMLGIDMST.ssReplace("SUBCD", subcd);
                            dlPMLGIDMST.ssReplace("ACC_DESCR", financialYearDescr);
                        }

                        // Net worth and its date are stored as received, with no format check in
                        // this method.
                        dlPMLGIDMST.ssReplace("NETWORTH", networth);
                        dlPMLGIDMST.ssReplace("NETWORTHDT", networthDt);
                        dlPMLGIDMST.ssReplace("AnnIncome", annualIncome);
                        dlPMLGIDMST.ssUpdate();
                    }
                }

                return this.Request.CreateResponse(HttpStatusCode.OK,
                    new { Status = 1, Message = "Income Range updated Successfully" });

            }
            catch (Exception ex)
            {
                // Any exception yields 417 with only its message as the body, not the
                // Status/Message object used elsewhere.
                return this.Request.CreateResponse(HttpStatusCode.ExpectationFailed, ex.Message);
            }
        }

    }
}
