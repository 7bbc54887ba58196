/*
 * Shows the signed-in client's ReKYC requests in a DevExpress grid: account modification requests,
 * or account closure requests when the type selector holds the closure value. Page_Load picks one
 * of two SQL texts, runs it with the session's sub-code as the @subcd parameter and binds the
 * result to the grid, keyed by the computed UniqueId column. Both queries return the same columns
 * (REQID, date, Service, ServiceType, UniqueId, status, currentdate, rejectReason), so the grid
 * and the row handler work with either one. As each data row is rendered,
 * grdReKYCStatus_HtmlRowCreated reads that row's status and rejectReason to decide whether the
 * rejection info button is shown.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using System.Web.UI.HtmlControls;
using Connect_DotNet.eKYC;

namespace Connect_DotNet.ReKYC
{
    public partial class ReKYCstatus : commonPageClass
    {
        /// <summary>
        /// Selector value for the modification view; the query Page_Load starts with already serves
        /// it, so only the closure value is ever tested.
        /// </summary>
        const string reKYCAccountModification = "Account Modification";
        /// <summary>
        /// Selector value that switches Page_Load to the closure query; the comparison is exact and
        /// case-sensitive.
        /// </summary>
        const string reKYCAccountClosure = "Account Closure";


        /// <summary>
        /// Runs on every request, postbacks included, so the grid is queried and bound again each
        /// time with whatever the selector currently holds.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // The modification query is the default. Its status CASE maps 1, 2 and 3 to Pending,
            // Approved and Rejected, and only those three codes pass the WHERE. currentdate falls
            // back to the request date when checkedon is an empty string, and the newest-first
            // ordering uses currentdate.
            string qry = "";
            // Each request row is left-joined to every detail table by requestId, and the first
            // CASE branch whose table matched sets the row's Service text and UniqueId, so branch
            // order decides when a request has rows in several tables. Example: request 42 with a
            // REKYCMOD_BANK row of Operation 'A', BANK 'X' and npk 7 gives REQID
            // 'Modification-42', Service 'Add Bank - X' and UniqueId 'AddBank#42#7'. A request
            // that matches no branch gets Service '' and is dropped by the outer WHERE. A request
            // with several detail rows gives one grid row per joined combination.
            qry = @"
								select * from (
                               SELECT ('Modification' + '-' + CAST(REKYCMOD_REQUESTS.requestId as varchar(200))) as REQID,
                                       REKYCMOD_REQUESTS.date,
                                        CASE
											WHEN REKYCMOD_REQUESTS.requestId=REKYCMOD_ADDRESS.requestId THEN ('Address Modification Request')
											WHEN REKYCMOD_REQUESTS.requestId=REKYCMOD_AUTHREP.requestId THEN ('Add Authorized Representative - '+ REKYCMOD_AUTHREP.NAME)
											WHEN REKYCMOD_REQUESTS.requestId=REKYCMOD_BANK.requestId AND REKYCMOD_BANK.Operation='A' THEN ('Add Bank - '+REKYCMOD_BANK.BANK)
											WHEN REKYCMOD_REQUESTS.requestId=REKYCMOD_BANK.requestId AND REKYCMOD_BANK.Operation='D' THEN ('Remove Bank - '+REKYCMOD_BANK.BANK)
											WHEN REKYCMOD_REQUESTS.requestId=REKYCMOD_BANK.requestId AND REKYCMOD_BANK.Operation='P' THEN ('Set Primary Bank - '+REKYCMOD_BANK.BANK)
											WHEN REKYCMOD_REQUESTS.requestId=REKYCMOD_BANK.requestId AND REKYCMOD_BANK.Operation='S' THEN ('Set Secondary Bank - '+REKYCMOD_BANK.BANK)
											WHEN REKYCMOD_REQUESTS.requestId=REKYCMOD_DDPI.requestId THEN ('DDPI - '+ RTRIM(REKYCMOD_DDPI.Operation))
											WHEN REKYCMOD_REQUESTS.requestId=REKYCMOD_DOB.requestId THEN ('Date of Birth Modification Request - '+ FORMAT(REKYCMOD_DOB.DOB, 'dd-MM-yyyy'))
											WHEN REKYCMOD_REQUESTS.requestId=REKYCMOD_DP.requestId AND REKYCMOD_DP.Operation='A' THEN ('Add DP - '+ REKYCMOD_DP.DPID+REKYCMOD_DP.CLIENTID)
											WHEN REKYCMOD_REQUESTS.requestId=REKYCMOD_DP.requestId AND REKYCMOD_DP.Operation='P' THEN ('Set Primary DP - '+ REKYCMOD_DP.DPID+REKYCMOD_DP.CLIENTID)
											WHEN REKYCMOD_REQUESTS.requestId=REKYCMOD_DP.requestId AND REKYCMOD_DP.Operation='S' THEN ('Set Secondary DP - '+ REKYCMOD_DP.DPID+REKYCMOD_DP.CLIENTID)
											WHEN REKYCMOD_REQUESTS.requestId=REKYCMOD_EMAIL.requestId THEN ('Email Modification Request - '+ REKYCMOD_EMAIL.newEmail)
											WHEN REKYCMOD_REQUESTS.requestId=REKYCMOD_INCOME.requestId THEN ('Income Modification Request')
											WHEN REKYCMOD_REQUESTS.requestId=REKYCMOD_MOBILE.requestId THEN ('Mobile Modification Request - '+ REKYCMOD_MOBILE.newMobile)
											WHEN REKYCMOD_REQUESTS.requestId=REKYCMOD_NOMINEE.requestId AND REKYCMOD_NOMINEE.Operation='A' THEN ('Add Nominee - '+ REKYCMOD_NOMINEE.DESCR)
											WHEN REKYCMOD_REQUESTS.requestId=REKYCMOD_NOMINEE.requestId AND REKYCMOD_NOMINEE.Operation='D' THEN ('Remove Nominee - '+ REKYCMOD_NOMINEE.DESCR)
											WHEN REKYCMOD_REQUESTS.requestId=REKYCMOD_NOMINEE.requestId AND REKYCMOD_NOMINEE.Operation='M' THEN ('Modification Nominee - '+ REKYCMOD_NOMINEE.DESCR)
											WHEN REKYCMOD_REQUESTS.requestId=REKYCMOD_NOMINEE.requestId AND REKYCMOD_NOMINEE.Operation='O' THEN ('Opt-Out Nominees')
											WHEN REKYCMOD_REQUESTS.requestId=REKYCMOD_Segment.requestId THEN ('Segment - '+ RTRIM(REKYCMOD_Segment.newStatus))
                                            ELSE '' 
									    END AS  Service,
                                        'Account Modification Request' AS  ServiceType,
										  CASE
											WHEN REKYCMOD_REQUESTS.requestId=REKYCMOD_ADDRESS.requestId THEN ('AddressModification#' + CAST(REKYCMOD_REQUESTS.requestId as varchar(200))+'#'+CAST(REKYCMOD_ADDRESS.npk as varchar(200)))
											WHEN REKYCMOD_REQUESTS.requestId=REKYCMOD_AUTHREP.requestId THEN ('AuthorizedRepresentativeModification#' + CAST(REKYCMOD_REQUESTS.requestId as varchar(200))+'#'+CAST(REKYCMOD_AUTHREP.npk as varchar(200)))
											WHEN REKYCMOD_REQUESTS.requestId=REKYCMOD_BANK.requestId AND REKYCMOD_BANK.Operation='A' THEN ('AddBank#'+ CAST(REKYCMOD_REQUESTS.requestId as varchar(200))+'#'+ CAST(REKYCMOD_BANK.npk as varchar(200)))
											WHEN REKYCMOD_REQUESTS.requestId=REKYCMOD_BANK.requestId AND REKYCMOD_BANK.Operation='D' THEN ('RemoveBank#'+ CAST(REKYCMOD_REQUESTS.requestId as varchar(200))+'#'+ CAST(REKYCMOD_BANK.npk as varchar(200)))
											WHEN REKYCMOD_REQUESTS.requestId=REKYCMOD_BANK.requestId AND REKYCMOD_BANK.Operation='P' THEN ('SetPrimaryBank#' + CAST(REKYCMOD_REQUESTS.requestId as varchar(200))+'#'+ CAST(REKYCMOD_BANK.npk as varchar(200)))
											WHEN REKYCMOD_REQUESTS.requestId=REKYCMOD_BANK.requestId AND REKYCMOD_BANK.Operation='S' THEN ('SetSecondaryBank#' + CAST(REKYCMOD_REQUESTS.requestId as varchar(200))+'#'+ CAST(REKYCMOD_BANK.npk as varchar(200)))
											WHEN REKYCMOD_REQUESTS.requestId=REKYCMOD_DDPI.requestId THEN ('DDPI'+ RTRIM(REKYCMOD_DDPI.Operation) +'#'+ CAST(REKYCMOD_REQUESTS.requestId as varchar(200)))
											WHEN REKYCMOD_REQUESTS.requestId=REKYCMOD_DOB.requestId THEN ('DOBModification'+'#'+ CAST(REKYCMOD_REQUESTS.requestId as varchar(200))+'#'+ CAST(REKYCMOD_DOB.npk as varchar(200)))
											WHEN REKYCMOD_REQUESTS.requestId=REKYCMOD_DP.requestId AND REKYCMOD_DP.Operation='A' THEN ('AddDP#'+ CAST(REKYCMOD_REQUESTS.requestId as varchar(200))+'#'+ CAST(REKYCMOD_DP.npk as varchar(200)))
											WHEN REKYCMOD_REQUESTS.requestId=REKYCMOD_DP.requestId AND REKYCMOD_DP.Operation='P' THEN ('SetPrimaryDP#'+ CAST(REKYCMOD_REQUESTS.requestId as varchar(200))+'#'+ CAST(REKYCMOD_DP.npk as varchar(200)))
											WHEN REKYCMOD_REQUESTS.requestId=REKYCMOD_DP.requestId AND REKYCMOD_DP.Operation='S' THEN ('SetSecondaryDP#'+ CAST(REKYCMOD_REQUESTS.requestId as varchar(200))+'#'+ CAST(REKYCMOD_DP.npk as varchar(200)))
											WHEN REKYCMOD_REQUESTS.requestId=REKYCMOD_EMAIL.requestId THEN ('EmailModificationRequest#'+ CAST(REKYCMOD_REQUESTS.requestId as varchar(200))+'#'+ CAST(REKYCMOD_EMAIL.npk as varchar(200)))
											WHEN REKYCMOD_REQUESTS.requestId=REKYCMOD_INCOME.requestId THEN ('IncomeModificationRequest#'+ CAST(REKYCMOD_REQUESTS.requestId as varchar(200))+'#'+ CAST(REKYCMOD_INCOME.npk as varchar(200)))
											WHEN REKYCMOD_REQUESTS.requestId=REKYCMOD_MOBILE.requestId THEN ('MobileModificationRequest#'+ CAST(REKYCMOD_REQUESTS.requestId as varchar(200))+'#'+ CAST(REKYCMOD_MOBILE.npk as varchar(200)))
											WHEN REKYCMOD_REQUESTS.requestId=REKYCMOD_NOMINEE.requestId AND REKYCMOD_NOMINEE.Operation='A' THEN ('AddNominee#'+ CAST(REKYCMOD_REQUESTS.requestId as varchar(200))+'#'+ CAST(REKYCMOD_NOMINEE.npk as varchar(200)))
											WHEN REKYCMOD_REQUESTS.requestId=REKYCMOD_NOMINEE.requestId AND REKYCMOD_NOMINEE.Operation='D' THEN ('RemoveNominee#'+ CAST(REKYCMOD_REQUESTS.requestId as varchar(200))+'#'+ CAST(REKYCMOD_NOMINEE.npk as varchar(200)))
											WHEN REKYCMOD_REQUESTS.requestId=REKYCMOD_NOMINEE.requestId AND REKYCMOD_NOMINEE.Operation='M' THEN ('ModificationNominee#'+ CAST(REKYCMOD_REQUESTS.requestId as varchar(200))+'#'+ CAST(REKYCMOD_NOMINEE.npk as varchar(200)))
											WHEN REKYCMOD_REQUESTS.requestId=REKYCMOD_NOMINEE.requestId AND REKYCMOD_NOMINEE.Operation='O' THEN ('OptOutNominees#'+ CAST(REKYCMOD_REQUESTS.requestId as varchar(200))+'#'+ CAST(REKYCMOD_NOMINEE.npk as varchar(200)))
											WHEN REKYCMOD_REQUESTS.requestId=REKYCMOD_Segment.requestId THEN ('Segment'+ RTRIM(REKYCMOD_Segment.newStatus))+'#'+ CAST(REKYCMOD_REQUESTS.requestId as varchar(200))+'#'+ CAST(REKYCMOD_Segment.npk as varchar(200))
											
                                            ELSE 'Idle'
									    END AS  UniqueId,
                                        CASE
											WHEN REKYCMOD_REQUESTS.status=1 THEN 'Pending'
											WHEN REKYCMOD_REQUESTS.status=2 THEN 'Approved'
											WHEN REKYCMOD_REQUESTS.status=3 THEN 'Rejected'
                                            ELSE 'Idle'
									    END AS  status,
                                        CASE
											WHEN REKYCMOD_REQUESTS.checkedon='' THEN REKYCMOD_REQUESTS.date
                                            ELSE REKYCMOD_REQUESTS.checkedon
									    END AS  currentdate,
                                        REKYCMOD_REQUESTS.rejectReason

										FROM " + CommonFunctions.getCurrentDbTableName("REKYCMOD_REQUESTS") + @"
								LEFT OUTER JOIN " + CommonFunctions.getCurrentDbTableName("REKYCMOD_ADDRESS") + @" ON REKYCMOD_REQUESTS.requestId=REKYCMOD_ADDRESS.requestId
								LEFT OUTER JOIN " + CommonFunctions.getCurrentDbTableName("REKYCMOD_AUTHREP") + @" ON REKYCMOD_REQUESTS.requestId=REKYCMOD_AUTHREP.requestId
								LEFT OUTER JOIN " + CommonFunctions.getCurrentDbTableName("REKYCMOD_BANK") + @" ON REKYCMOD_REQUESTS.requestId=REKYCMOD_BANK.requestId
								LEFT OUTER JOIN " + CommonFunctions.getCurrentDbTableName("REKYCMOD_DDPI") + @" ON REKYCMOD_REQUESTS.requestId=REKYCMOD_DDPI.requestId
								LEFT OUTER JOIN " + CommonFunctions.getCurrentDbTableName("REKYCMOD_DOB") + @" ON REKYCMOD_REQUESTS.requestId=REKYCMOD_DOB.requestId
								LEFT OUTER JOIN " + CommonFunctions.getCurrentDbTableName("REKYCMOD_DP") + @" ON REKYCMOD_REQUESTS.requestId=REKYCMOD_DP.requestId
								LEFT OUTER JOIN " + CommonFunctions.getCurrentDbTableName("REKYCMOD_EMAIL") + @" ON REKYCMOD_REQUESTS.requestId=REKYCMOD_EMAIL.requestId
								LEFT OUTER JOIN " + CommonFunctions.getCurrentDbTableName("REKYCMOD_INCOME") + @" ON REKYCMOD_REQUESTS.requestId=REKYCMOD_INCOME.requestId
								LEFT OUTER JOIN " + CommonFunctions.getCurrentDbTableName("REKYCMOD_KRA") + @" ON REKYCMOD_REQUESTS.requestId=REKYCMOD_KRA.requestId
								LEFT OUTER JOIN " + CommonFunctions.getCurrentDbTableName("REKYCMOD_MOBILE") + @" ON REKYCMOD_REQUESTS.requestId=REKYCMOD_MOBILE.requestId
								LEFT OUTER JOIN " + CommonFunctions.getCurrentDbTableName("REKYCMOD_NOMINEE") + @" ON REKYCMOD_REQUESTS.requestId=REKYCMOD_NOMINEE.requestId
								LEFT OUTER JOIN " + CommonFunctions.getCurrentDbTableName("REKYCMOD_Segment") + @" ON REKYCMOD_REQUESTS.requestId=REKYCMOD_Segment.requestId
								WHERE REKYCMOD_REQUESTS.subcd = @subcd AND status IN (1,2,3)

								) mainTable where Service<>'' Order by currentdate desc
                                
								

                                ";
            // The closure text replaces the modification text entirely, so each request lists only
            // one kind of request.
            if (selectReKYCType.Value == reKYCAccountClosure)
            {
                // Closure query with an inner JOIN: a closure with no REKYC_CLOSUREDET rows is not
                // listed, and one with several detail rows is listed once per row. Rows of type
                // 'Trading' get 'Trading - Account Closure Request'. Any other type, say 'X' with
                // dpid 'D1' and clientid 'C9', gives 'X - Account Closure Request - D1 | C9' and
                // UniqueId 'Closure#<closureid>#D1#C9'. Status and currentdate follow the same
                // rules as the modification query.
                qry = @"    SELECT * FROM (
								SELECT ('Closure' + '-' + CAST(REKYC_CLOSURE.closureid as varchar(200))) as REQID,
                                       REKYC_CLOSURE.date,
                                        CASE
											WHEN REKYC_CLOSUREDET.type='Trading' THEN (REKYC_CLOSUREDET.type + ' - Account Closure Request')
                                            ELSE (REKYC_CLOSUREDET.type + ' - Account Closure Request - ' + REKYC_CLOSUREDET.dpid +' | '+ REKYC_CLOSUREDET.clientid) 
									    END AS  Service,
                                        'Account Closure Request' AS  ServiceType,
                                       ('Closure#' + CAST(REKYC_CLOSURE.closureid as varchar(200))+'#'+REKYC_CLOSUREDET.dpid +'#'+ REKYC_CLOSUREDET.clientid) as UniqueId,
                                        CASE
											WHEN REKYC_CLOSURE.status=1 THEN 'Pending'
											WHEN REKYC_CLOSURE.status=2 THEN 'Approved'
											WHEN REKYC_CLOSURE.status=3 THEN 'Rejected'
                                            ELSE 'Idle'
									    END AS  status,
                                        CASE
											WHEN REKYC_CLOSURE.checkedon='' THEN REKYC_CLOSURE.date
                                            ELSE REKYC_CLOSURE.checkedon
									    END AS  currentdate,
                                        REKYC_CLOSURE.rejectReason
                                        

								FROM " + CommonFunctions.getCurrentDbTableName("REKYC_CLOSURE") + @"
								JOIN " + CommonFunctions.getCurrentDbTableName("REKYC_CLOSUREDET") + @" ON REKYC_CLOSURE.closureID=REKYC_CLOSUREDET.closureID
								WHERE subcd = @subcd AND status IN (1,2,3) ) mainTable
                                Order by currentdate desc

                                ";
            }

            // The adapter runs the chosen text on the session's existing connection; Fill opens
            // and closes the connection itself only when it finds it closed.
            SqlDataAdapter adaptor = new SqlDataAdapter(qry, ssApp.oApp.SessionVars.oDbEngine.oConnection);
            // The sub-code is bound as a parameter rather than joined into the SQL. A null
            // sub-code becomes an empty string, which matches only rows whose subcd is empty.
            adaptor.SelectCommand.Parameters.AddWithValue("@subcd", ssApp.oApp.SessionVars.Subcd ?? "");
            DataTable dtGrd = new DataTable();
            // Fill creates the table's columns from the query result, so grid columns and
            // templates must use the aliases given in the SQL.
            adaptor.Fill(dtGrd);
            grdReKYCStatus.DataSource = dtGrd.DefaultView;
            // UniqueId is the grid key. Its first '#' segment names the kind of change, followed
            // by the request id and the detail npk; DDPI ids end after the request id ('DDPI' +
            // operation + '#' + requestId).
            grdReKYCStatus.KeyFieldName = "UniqueId";
            // Rows rendered from this binding pass through grdReKYCStatus_HtmlRowCreated.
            grdReKYCStatus.DataBind();
        }
        /// <summary>
        /// Called as each grid row's HTML is created; header, footer and other non-data rows are
        /// ignored.
        /// </summary>
        protected void grdReKYCStatus_HtmlRowCreated(object sender, DevExpress.Web.ASPxGridViewTableRowEventArgs e)
        {
            if (e.RowType == DevExpress.Web.GridViewRowType.Data)
            {
                // Template controls are looked up by ID in this row's cells; the 'as' cast yields
                // null when no control with that ID is found.
                HtmlGenericControl divBtnModalInfo = grdReKYCStatus.FindRowCellTemplateControl(e.VisibleIndex, null, "divBtnModalInfo") as HtmlGenericControl;
                HtmlGenericControl titleModalInfo = grdReKYCStatus.FindRowCellTemplateControl(e.VisibleIndex, null, "titleModalInfo") as HtmlGenericControl;
                HtmlGenericControl bodyModalInfo = grdReKYCStatus.FindRowCellTemplateControl(e.VisibleIndex, null, "bodyModalInfo") as HtmlGenericControl;
                // The button shows only when the status text is exactly 'Rejected' and
                // rejectReason is non-empty. Convert.ToString turns a database null into an empty
                // string, so a null reason counts as empty.
                if (!string.IsNullOrEmpty(Convert.ToString(e.GetValue("rejectReason"))) && Convert.ToString(e.GetValue("status")) == "Rejected")
                {
                    // An inline display:block style makes the info button appear for this row
                    // alone.
                    divBtnModalInfo.Style.Add("display", "block");
                }
            }
        }

        /// <summary>
        /// Type selector whose Value chooses between the modification and closure queries.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlSelect selectReKYCType;
        /// <summary>
        /// Grid of request rows; its templates hold the divBtnModalInfo, titleModalInfo and
        /// bodyModalInfo controls.
        /// </summary>
        protected DevExpress.Web.ASPxGridView grdReKYCStatus;
    }
}
