/*
 * Runs one page of a re-KYC flow: it shows a customer's current details and lets them capture a
 * live photo, either here or on another device through a link sent by email, SMS and WhatsApp.
 * Page_Load decodes the qsdata query value into a request id and a session id, may redirect away
 * on first load, and then calls bindData. bindData fills the labels from a per-session cached
 * master record (getMastData), overlaid with any values already changed for this request. The
 * single button handler btnContinueClick_Click branches on the hidden field hdnBtnContinueClicked,
 * which client script sets to Send, Done, Capture or Save. Capture crops the posted camera frame
 * to a centred square and keeps it in session, so Save must come after it: Save reads that session
 * value, writes it to the REKYCMOD_KRA row and moves on to kraDocuments.aspx.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using garvaNor;
using Connect_DotNet.eKYC;

namespace Connect_DotNet.ReKYC
{
    public partial class capturePhoto : System.Web.UI.Page
    {
        /// <summary>
        /// Request id decoded from qsdata. Page_Load sets it on every request, before bindData and
        /// any click handler read it, because ASP.NET creates a new page object for each request.
        /// </summary>
        string requestId = "";
        /// <summary>
        /// Encrypted qsdata passed on unchanged in the kraDocuments.aspx redirect, so the next page
        /// receives the same value this page was opened with.
        /// </summary>
        string qsdataEncrp = "";
        /// <summary>
        /// Decodes the request context on every request, including postbacks, and only then binds
        /// data. The click handlers run after this method, so they can rely on requestId and
        /// qsdataEncrp being set.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Uses the copy saved in session if there is one, and otherwise the query string. The
            // next line, by contrast, always decodes the current query string value.
            qsdataEncrp = string.IsNullOrEmpty(Convert.ToString(Session["qsdata"])) ? Request.QueryString["qsdata"] : Convert.ToString(Session["qsdata"]);
            // The decoded result is a single string whose parts are separated by "####"; it is
            // split below.
            string strqsdata = eKYCfunctions.getQSdata(Request.QueryString["qsdata"], false);
            // Written back after the read above, so once set, the session value wins on every
            // later request in this session until Done or Save clears it.
            Session["qsdata"] = qsdataEncrp;
            // Needs at least three parts; with fewer, the indexing below throws
            // IndexOutOfRangeException. Example: "R100####S7####x" gives requestId R100 and
            // session id S7.
            String[] strSplit = strqsdata.Split(new string[] { "####" }, StringSplitOptions.None);
            requestId = strSplit[0];
            string connectSessionid = strSplit[1];
            string rnd = strSplit[2];
            // The redirect check and session setup run only on the first load, not on postbacks
            // from the buttons.
            if (!Page.IsPostBack)
            {
                // Sets up session vars for the decoded session id before the status lookup, which
                // goes through ssApp.oApp.SessionVars.
                CommonFunctions.NewSessionVars(connectSessionid);
                // Reads the status column of this request's REKYCMOD_REQUESTS row, matching only
                // rows flagged isKRA=1. requestId is quote-escaped because it is spliced into the
                // where text.
                string isKRA = ssApp.oApp.SessionVars.oDbEngine.GetSingleField(ssFunctions.GetDbTableName("REKYCMOD_REQUESTS"), "status", string.Format("requestId='{0}' AND isKRA=1", sqlEscape(requestId)));
                // Any result other than the string "0" sends the user to accountModification.aspx
                // instead of this page.
                if (isKRA != "0")
                {
                    // Stores the session id only when a non-empty one was decoded, so an empty
                    // part does not overwrite an existing session value.
                    if (!string.IsNullOrEmpty(connectSessionid)) Session["connectSessionid"] = connectSessionid;
                    // Response.Redirect with a single argument ends the response, so the return
                    // below is only a guard.
                    Response.Redirect("~/ReKYC/accountModification.aspx");

                    return;
                }
                
            }
            
            // Runs on postbacks too. There bindData binds nothing, but it still calls getMastData,
            // which refills the session cache before a Done or Save handler clears it.
            bindData();
        }
        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal; for example,
        /// O'Neil becomes O''Neil. Null becomes an empty string instead of throwing.
        /// </summary>
        private string sqlEscape(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }
        /// <summary>
        /// Fills the read-only summary on first load only. Each field shows the new value recorded
        /// for this request if there is one, otherwise the master record value, otherwise nothing.
        /// </summary>
        private void bindData()
        {
            // Loaded before the postback check, so the master data is fetched (or taken from the
            // cache) on every call.
            DataTable dtMast = getMastData();
            if (!Page.IsPostBack)
            {
                // The name comes only from the master record; with no master row the heading is
                // left empty.
                hFullName.InnerText = dtMast.Rows.Count > 0 ? Convert.ToString(dtMast.Rows[0]["DESCR"]).Trim() : "";
                // Pending changes are read from the per-request REKYCMOD_* tables in the database
                // named by ssCon.vars().cDbName. Each lookup is trimmed, so a value of only
                // whitespace counts as absent and the master value is shown.
                string mobile = ssCon.Db().GetSingleField(ssCon.vars().cDbName + "..REKYCMOD_MOBILE", "newMobile", "requestId='" + sqlEscape(requestId) + "'").Trim();
                string email = ssCon.Db().GetSingleField(ssCon.vars().cDbName + "..REKYCMOD_EMAIL", "newEmail", "requestId='" + sqlEscape(requestId) + "'").Trim();
                string dob = ssCon.Db().GetSingleField(ssCon.vars().cDbName + "..REKYCMOD_DOB", "DOB", "requestId='" + sqlEscape(requestId) + "'").Trim();
                // Reformats a stored date to dd-MM-yyyy; a value for 7 March 1985 becomes
                // "07-03-1985". Parsing uses Convert.ToDateTime and therefore the server's current
                // culture.
                dob = !string.IsNullOrEmpty(dob) ? Convert.ToDateTime(dob).ToString("dd-MM-yyyy") : "";
                spanMobile.InnerText = !string.IsNullOrEmpty(mobile) ? mobile : (dtMast.Rows.Count > 0 ? Convert.ToString(dtMast.Rows[0]["mobileno"]).Trim() : "");
                spanEmail.InnerText = !string.IsNullOrEmpty(email) ? email: (dtMast.Rows.Count > 0 ? Convert.ToString(dtMast.Rows[0]["email"]).Trim() : "");
                // "01-01-1900" is treated as a missing date, so a default 1900 date falls back to
                // the master BIRTH_DATE, formatted the same way.
                spanDOB.InnerText = !string.IsNullOrEmpty(dob) && dob != "01-01-1900" ? dob : (dtMast.Rows.Count > 0 ? Convert.ToDateTime(dtMast.Rows[0]["BIRTH_DATE"]).ToString("dd-MM-yyyy") : "");
                // Both photos start as the placeholder image and are replaced below only when the
                // stored content is non-blank.
                ImgAadhaar.Src = "../ekyc/images/photo-not-available.png";
                ImgLivePhotoCaptured.Src = "../ekyc/images/photo-not-available.png";
                // REKYCMOD_KRA holds the photos for this request; only its first row is read, and
                // any further rows are ignored.
                ssDataFilter dfMod = new ssDataFilter();
                dfMod.TableName = "REKYCMOD_KRA";
                dfMod.AddWhere("requestId='" + sqlEscape(requestId) + "'");
                ssDataTable dtMod = dfMod.getDataTable(true);
                if (dtMod.Rows.Count > 0)
                {
                    // The stored content is a string. It is turned back into bytes with
                    // Encoding.Default, the reverse of how Save writes it, and then base64-encoded
                    // into a data URL.
                    if (!String.IsNullOrEmpty(Convert.ToString(dtMod.Rows[0]["eAadhaarPhotoFileContent"]).Trim()))
                        ImgAadhaar.Src = "data:image/png;base64;base64," + Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(Convert.ToString(dtMod.Rows[0]["eAadhaarPhotoFileContent"])));

                    // Same conversion for the latest captured photo, so a photo saved earlier for
                    // this request shows again when the page is reopened.
                    if (!String.IsNullOrEmpty(Convert.ToString(dtMod.Rows[0]["LatestPhotoFileContent"]).Trim()))
                        ImgLivePhotoCaptured.Src = "data:image/png;base64;base64," + Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(Convert.ToString(dtMod.Rows[0]["LatestPhotoFileContent"])));
                }
                // Address parts are joined with ", " whatever they contain, so blank parts leave
                // gaps such as "Flat 2, , Pune".
                if (dtMast.Rows.Count > 0)
                {
                    spanPermanentAddress.InnerText = Convert.ToString(dtMast.Rows[0]["ADD1"]) + ", " + Convert.ToString(dtMast.Rows[0]["ADD2"]) + ", " + Convert.ToString(dtMast.Rows[0]["ADD3"]) + ", " + Convert.ToString(dtMast.Rows[0]["CITY"]) + ", " + Convert.ToString(dtMast.Rows[0]["PIN"]) + ", " + Convert.ToString(dtMast.Rows[0]["STATECD"]) + ", " + Convert.ToString(dtMast.Rows[0]["COUNTRY"]);
                    // The correspondence address uses the RES_* columns plus ResStatecd and
                    // Res_Count, which getMastData's query takes from DLAGREE rather than DLMAST.
                    spanCorrespondenceAddress.InnerText = Convert.ToString(dtMast.Rows[0]["RES_ADD1"]) + ", " + Convert.ToString(dtMast.Rows[0]["RES_ADD2"]) + ", " + Convert.ToString(dtMast.Rows[0]["RES_ADD3"]) + ", " + Convert.ToString(dtMast.Rows[0]["RES_CITY"]) + ", " + Convert.ToString(dtMast.Rows[0]["RES_PIN"]) + ", " + Convert.ToString(dtMast.Rows[0]["ResStatecd"]) + ", " + Convert.ToString(dtMast.Rows[0]["Res_Count"]);
                }
                // When a REKYCMOD_ADDRESS row exists, it replaces both addresses in full, even
                // where its own fields are blank, because it is applied after the master values.
                ssDataFilter dfModAdd = new ssDataFilter();
                dfModAdd.TableName = "REKYCMOD_ADDRESS";
                dfModAdd.AddWhere("requestId='" + sqlEscape(requestId) + "'");
                ssDataTable dtModAdd = dfModAdd.getDataTable(true);
                if (dtModAdd.Rows.Count > 0)
                {
                    // This table names the permanent state STATE and prefixes the correspondence
                    // fields with COR_, unlike the master column names used above.
                    spanPermanentAddress.InnerText = Convert.ToString(dtModAdd.Rows[0]["ADD1"]) + ", " + Convert.ToString(dtModAdd.Rows[0]["ADD2"]) + ", " + Convert.ToString(dtModAdd.Rows[0]["ADD3"]) + ", " + Convert.ToString(dtModAdd.Rows[0]["CITY"]) + ", " + Convert.ToString(dtModAdd.Rows[0]["PIN"]) + ", " + Convert.ToString(dtModAdd.Rows[0]["STATE"]) + ", " + Convert.ToString(dtModAdd.Rows[0]["COUNTRY"]);
                    spanCorrespondenceAddress.InnerText = Convert.ToString(dtModAdd.Rows[0]["COR_ADD1"]) + ", " + Convert.ToString(dtModAdd.Rows[0]["COR_ADD2"]) + ", " + Convert.ToString(dtModAdd.Rows[0]["COR_ADD3"]) + ", " + Convert.ToString(dtModAdd.Rows[0]["COR_CITY"]) + ", " + Convert.ToString(dtModAdd.Rows[0]["COR_PIN"]) + ", " + Convert.ToString(dtModAdd.Rows[0]["COR_STATE"]) + ", " + Convert.ToString(dtModAdd.Rows[0]["COR_COUNTRY"]);
                }
            }
        }

        /// <summary>
        /// Returns the joined master record for the session's client code. It queries only once and
        /// then caches the DataTable in Session["dtMast"]. The cache is not keyed by client code,
        /// so it is reused until Done or Save sets it to null. When no row matches, the table is
        /// cached with zero rows.
        /// </summary>
        private DataTable getMastData()
        {
            if(Session["dtMast"] != null)
            {
                return Session["dtMast"] as DataTable;
            }
            else
            {
                // Text columns are trimmed in SQL, while numeric, date and flag columns are
                // selected as stored. DLAGREE joins on SUBCD, and MAILMAST rows are keyed by 'C'
                // followed by SUBCD, so client code A123 matches MAILMAST id CA123. Because these
                // are inner joins, a client missing from either joined table produces no row. The
                // database name from ssConnApp.oApp.cDbName is inlined into the text, while the
                // client code is bound as a parameter.
                string strSQL = @"SELECT 
                                LTRIM(RTRIM(DLMAST.[BranchID])) as BranchID,
                                LTRIM(RTRIM(DLMAST.[SubBranchID])) as SubBranchID,
                                LTRIM(RTRIM(DLMAST.[NSE_ALIAS])) as NSE_ALIAS,
                                LTRIM(RTRIM(DLMAST.[SUBCD])) as SUBCD,
                                LTRIM(RTRIM(DLMAST.[EXCHANGE])) as EXCHANGE,
                                DLMAST.[MEMBERCODE],
                                LTRIM(RTRIM(DLMAST.[CLIENTTYPE])) as CLIENTTYPE,
                                LTRIM(RTRIM(DLMAST.[DESCR])) as DESCR,
                                LTRIM(RTRIM(DLMAST.[ADD1])) as ADD1,
                                LTRIM(RTRIM(DLMAST.[ADD2])) as ADD2,
                                LTRIM(RTRIM(DLMAST.[ADD3])) as ADD3,
                                LTRIM(RTRIM(DLMAST.[CITY])) as CITY,
                                LTRIM(RTRIM(DLMAST.[PIN])) as PIN,
                                LTRIM(RTRIM(DLMAST.[PHONES])) as PHONES,
                                LTRIM(RTRIM(DLMAST.[RES_ADD1])) as RES_ADD1,
                                LTRIM(RTRIM(DLMAST.[RES_ADD2])) as RES_ADD2,
                                LTRIM(RTRIM(DLMAST.[RES_ADD3])) as RES_ADD3,
                                LTRIM(RTRIM(DLMAST.[RES_CITY])) as RES_CITY,
                                LTRIM(RTRIM(DLMAST.[RES_PIN])) as RES_PIN,
                                LTRIM(RTRIM(DLMAST.[RES_PHONES])) as RES_PHONES,
                                LTRIM(RTRIM(DLMAST.[RES_FAX])) as RES_FAX,
                                LTRIM(RTRIM(DLMAST.[RES_EMAIL])) as RES_EMAIL,
                                LTRIM(RTRIM(DLMAST.[CONTACT2])) as CONTACT2,
                                LTRIM(RTRIM(DLMAST.[C_DESIG2])) as C_DESIG2,
                                LTRIM(RTRIM(DLMAST.[CONTACT3])) as CONTACT3,
                                LTRIM(RTRIM(DLMAST.[C_DESIG3])) as C_DESIG3,
                                LTRIM(RTRIM(DLMAST.[C_PAN1])) as C_PAN1,
                                LTRIM(RTRIM(DLMAST.[C_PAN2])) as C_PAN2,
                                LTRIM(RTRIM(DLMAST.[C_PAN3])) as C_PAN3,
                                LTRIM(RTRIM(DLMAST.[C_ADD1])) as C_ADD1,
                                LTRIM(RTRIM(DLMAST.[C_ADD2])) as C_ADD2,
                                LTRIM(RTRIM(DLMAST.[C_ADD3])) as C_ADD3,
                                LTRIM(RTRIM(DLMAST.[C_PHONE1])) as C_PHONE1,
                                LTRIM(RTRIM(DLMAST.[C_PHONE2])) as C_PHONE2,
                                LTRIM(RTRIM(DLMAST.[C_PHONE3])) as C_PHONE3,
                                LTRIM(RTRIM(DLMAST.[C_EMAIL1])) as C_EMAIL1,
                                LTRIM(RTRIM(DLMAST.[C_EMAIL2])) as C_EMAIL2,
                                LTRIM(RTRIM(DLMAST.[C_EMAIL3])) as C_EMAIL3,
                                LTRIM(RTRIM(DLMAST.[FAX])) as FAX,
                                LTRIM(RTRIM(DLMAST.[EMAIL1])) as EMAIL1,
                                LTRIM(RTRIM(DLMAST.[EMAIL2])) as EMAIL2,
                                LTRIM(RTRIM(DLMAST.[EMAIL3])) as EMAIL3,
                                LTRIM(RTRIM(DLMAST.[MOBILE])) as MOBILE,
                                LTRIM(RTRIM(DLMAST.[WEBSITE])) as WEBSITE,
                                LTRIM(RTRIM(DLMAST.[BIRTH_DATE])) as BIRTH_DATE,
                                LTRIM(RTRIM(DLMAST.[MARRIAGE_ANNIV])) as MARRIAGE_ANNIV,
                                LTRIM(RTRIM(DLMAST.[OTHER_OCCATION])) as OTHER_OCCATION,
                                LTRIM(RTRIM(DLMAST.[OTHER_OCCATION_TYPE])) as OTHER_OCCATION_TYPE,
                                LTRIM(RTRIM(DLMAST.[OTHER_OCCATION_DATE])) as OTHER_OCCATION_DATE,
                                LTRIM(RTRIM(DLMAST.[INTRO_BY])) as INTRO_BY,
                                LTRIM(RTRIM(DLMAST.[ITFILENO])) as ITFILENO,
                                LTRIM(RTRIM(DLMAST.[GROUPCD])) as GROUPCD,
                                LTRIM(RTRIM(DLMAST.[SBCODE])) as SBCODE,
                                DLMAST.[SBROK_PER],
                                LTRIM(RTRIM(DLMAST.[DRISKGRP])) as DRISKGRP,
                                LTRIM(RTRIM(DLMAST.[FRISKGRP])) as FRISKGRP,
                                LTRIM(RTRIM(DLMAST.[MRISKGRP])) as MRISKGRP,
                                LTRIM(RTRIM(DLMAST.[MARGIN])) as MARGIN,
                                LTRIM(RTRIM(DLMAST.[OperationMode])) as OperationMode,
                                DLMAST.[MINDEPOSIT],
                                DLMAST.[MAXDEPOSIT],
                                LTRIM(RTRIM(DLMAST.[CF_CHARGED])) as CF_CHARGED,
                                LTRIM(RTRIM(DLMAST.[SLABCD])) as SLABCD,
                                DLMAST.[EXTRA_CF],
                                DLMAST.[DEL_PREF],
                                DLMAST.[BD_MARGIN],
                                DLMAST.[OBL_LIMIT],
                                LTRIM(RTRIM(DLMAST.[MARK])) as MARK,
                                LTRIM(RTRIM(DLMAST.[SEBI_REG])) as SEBI_REG,
                                DLMAST.[NOTES],
                                LTRIM(RTRIM(DLMAST.[MAPIN_ID])) as MAPIN_ID,
                                LTRIM(RTRIM(DLMAST.[PhotoPrf])) as PhotoPrf,
                                LTRIM(RTRIM(DLMAST.[AddPrf])) as AddPrf,
                                LTRIM(RTRIM(DLMAST.[PAN_NO])) as PAN_NO,
                                DLMAST.[PAN_VERIFY],
                                LTRIM(RTRIM(DLMAST.[GIR_NO])) as GIR_NO,
                                DLMAST.[TRANCHARGE],
                                DLMAST.[DEMCHARGE],
                                DLMAST.[BDLCHARGE],
                                DLMAST.[BNCHARGE],
                                DLMAST.[STAXCHARGE],
                                LTRIM(RTRIM(DLMAST.[ACC_ACCD])) as ACC_ACCD,
                                LTRIM(RTRIM(DLMAST.[ACC_SUBCOD])) as ACC_SUBCOD,
                                DLMAST.[HOLDFUNDPO],
                                DLMAST.[HOLDDELV],
                                DLMAST.[HOLDALWAYS],
                                DLMAST.[ExcludeHoldBackRelease],
                                DLMAST.[DEL2BRANCH],
                                DLMAST.[DELMARGIN],
                                LTRIM(RTRIM(DLMAST.[WHICHMRGN])) as WHICHMRGN,
                                DLMAST.[DELALWAYS],
                                DLMAST.[cb_Del],
                                DLMAST.[cb_HoldR],
                                DLMAST.[cb_FundP],
                                DLMAST.[cb_Exp],
                                DLMAST.[NDCF],
                                DLMAST.[GE_MARGIN],
                                LTRIM(RTRIM(DLMAST.[CONT_GROUP])) as CONT_GROUP,
                                LTRIM(RTRIM(DLMAST.[FORM_AB])) as FORM_AB,
                                DLMAST.[REG_RECVD],
                                LTRIM(RTRIM(DLMAST.[PRINT_DF])) as PRINT_DF,
                                LTRIM(RTRIM(DLMAST.[PRINT_DELV])) as PRINT_DELV,
                                LTRIM(RTRIM(DLMAST.[DLRCODE])) as DLRCODE,
                                LTRIM(RTRIM(DLMAST.[CLIENTCAT])) as CLIENTCAT,
                                LTRIM(RTRIM(DLMAST.[PREFLANGUAGE])) as PREFLANGUAGE,
                                DLMAST.[DIFF_BRKG],
                                LTRIM(RTRIM(DLMAST.[INTRO_REL])) as INTRO_REL,
                                LTRIM(RTRIM(DLMAST.[INTRO_ID])) as INTRO_ID,
                                LTRIM(RTRIM(DLMAST.[WARDCIRCLE])) as WARDCIRCLE,
                                LTRIM(RTRIM(DLMAST.[PASSPORT])) as PASSPORT,
                                LTRIM(RTRIM(DLMAST.[PP_PLACE])) as PP_PLACE,
                                LTRIM(RTRIM(DLMAST.[PP_DATE])) as PP_DATE,
                                LTRIM(RTRIM(DLMAST.[PP_EDATE])) as PP_EDATE,
                                LTRIM(RTRIM(DLMAST.[DRVLICENSE])) as DRVLICENSE,
                                LTRIM(RTRIM(DLMAST.[DL_PLACE])) as DL_PLACE,
                                LTRIM(RTRIM(DLMAST.[DL_DATE])) as DL_DATE,
                                LTRIM(RTRIM(DLMAST.[DL_EDATE])) as DL_EDATE,
                                LTRIM(RTRIM(DLMAST.[VOTER_ID])) as VOTER_ID,
                                LTRIM(RTRIM(DLMAST.[VID_PLACE])) as VID_PLACE,
                                LTRIM(RTRIM(DLMAST.[VID_DATE])) as VID_DATE,
                                LTRIM(RTRIM(DLMAST.[RATIONID])) as RATIONID,
                                LTRIM(RTRIM(DLMAST.[RC_PLACE])) as RC_PLACE,
                                LTRIM(RTRIM(DLMAST.[RC_DATE])) as RC_DATE,
                                LTRIM(RTRIM(DLMAST.[REG_NO])) as REG_NO,
                                LTRIM(RTRIM(DLMAST.[REG_AUTH])) as REG_AUTH,
                                LTRIM(RTRIM(DLMAST.[REG_PLACE])) as REG_PLACE,
                                LTRIM(RTRIM(DLMAST.[REG_DATE])) as REG_DATE,
                                LTRIM(RTRIM(DLMAST.[BANK])) as BANK,
                                LTRIM(RTRIM(DLMAST.[BANKBRANCH])) as BANKBRANCH,
                                LTRIM(RTRIM(DLMAST.[BANKACTYPE])) as BANKACTYPE,
                                LTRIM(RTRIM(DLMAST.[BANKACNUM])) as BANKACNUM,
                                LTRIM(RTRIM(DLMAST.[MICRNO])) as MICRNO,
                                LTRIM(RTRIM(DLMAST.[MORE_ACCNT])) as MORE_ACCNT,
                                LTRIM(RTRIM(DLMAST.[SETT_MODE])) as SETT_MODE,
                                LTRIM(RTRIM(DLMAST.[CLIENT_OTH])) as CLIENT_OTH,
                                LTRIM(RTRIM(DLMAST.[CONTACT])) as CONTACT,
                                LTRIM(RTRIM(DLMAST.[CLIENTCATD])) as CLIENTCATD,
                                LTRIM(RTRIM(DLMAST.[ORDERVALUE])) as ORDERVALUE,
                                LTRIM(RTRIM(DLMAST.[INTRODESCR])) as INTRODESCR,
                                DLMAST.[REG_NSE],
                                DLMAST.[REG_NFO],
                                DLMAST.[REG_BSE],
                                DLMAST.[REG_BFO],
                                DLMAST.[REG_CSE],
                                DLMAST.[REG_DSE],
                                DLMAST.[REG_NCDEX],
                                DLMAST.[REG_MCX],
                                DLMAST.[REG_MF],
                                DLMAST.[REG_NBFC],
                                DLMAST.[REG_DGCX],
                                DLMAST.[REG_NMCEIL],
                                DLMAST.[REG_CNFO],
                                DLMAST.[REG_CMFO],
                                DLMAST.[REG_CBFO],
                                DLMAST.[REG_PMS],
                                DLMAST.[REG_ICFO],
                                DLMAST.[REG_NMFS],
                                DLMAST.[REG_NSFO],
                                DLMAST.[REG_KCFO],
                                DLMAST.[REG_USFO],
                                DLMAST.[REG_MTF],
                                LTRIM(RTRIM(DLMAST.[SBCODE_MF])) as SBCODE_MF,
                                LTRIM(RTRIM(DLMAST.[FATHERNM])) as FATHERNM,
                                LTRIM(RTRIM(DLMAST.[EMPNAME])) as EMPNAME,
                                LTRIM(RTRIM(DLMAST.[GUARDIAN])) as GUARDIAN,
                                LTRIM(RTRIM(DLMAST.[CNTFATHER])) as CNTFATHER,
                                LTRIM(RTRIM(DLMAST.[DESIGNATN])) as DESIGNATN,
                                LTRIM(RTRIM(DLMAST.[STATE])) as STATE,
                                LTRIM(RTRIM(DLMAST.[STATECD])) as STATECD,
                                LTRIM(RTRIM(DLMAST.[COUNTRY])) as COUNTRY,
                                LTRIM(RTRIM(DLMAST.[COMMNCEDT])) as COMMNCEDT,
                                LTRIM(RTRIM(DLMAST.[INTRO_CAT])) as INTRO_CAT,
                                LTRIM(RTRIM(DLMAST.[INTRO_FATH])) as INTRO_FATH,
                                LTRIM(RTRIM(DLMAST.[TM_RELATN])) as TM_RELATN,
                                LTRIM(RTRIM(DLMAST.[TM_RELASTA])) as TM_RELASTA,
                                LTRIM(RTRIM(DLMAST.[TM_DIRCTNM])) as TM_DIRCTNM,
                                LTRIM(RTRIM(DLMAST.[DIRECTCL])) as DIRECTCL,
                                LTRIM(RTRIM(DLMAST.[DEALMODE])) as DEALMODE,
                                LTRIM(RTRIM(DLMAST.[FAMILYCD])) as FAMILYCD,
                                LTRIM(RTRIM(DLMAST.[SCHEMECD])) as SCHEMECD,
                                LTRIM(RTRIM(DLMAST.[CUST_NSECD])) as CUST_NSECD,
                                DLMAST.[CUST_NSECD97A],
                                LTRIM(RTRIM(DLMAST.[CUST_BSECD])) as CUST_BSECD,
                                LTRIM(RTRIM(DLMAST.[CBANKCD_BSE])) as CBANKCD_BSE,
                                LTRIM(RTRIM(DLMAST.[CUST_NFOCD])) as CUST_NFOCD,
                                LTRIM(RTRIM(DLMAST.[CUST_BFOCD])) as CUST_BFOCD,
                                LTRIM(RTRIM(DLMAST.[CUST_MCFOCD])) as CUST_MCFOCD,
                                LTRIM(RTRIM(DLMAST.[CUST_UCC])) as CUST_UCC,
                                LTRIM(RTRIM(DLMAST.[SHORTUCC])) as SHORTUCC,
                                DLMAST.[ShowStt],
                                LTRIM(RTRIM(DLMAST.[RMCODE])) as RMCODE,
                                LTRIM(RTRIM(DLMAST.[SREPCODE])) as SREPCODE,
                                DLMAST.[CollectInstStt],
                                DLMAST.[SwapUccMapin],
                                DLMAST.[Web_login],
                                LTRIM(RTRIM(DLMAST.[Web_Pwd])) as Web_Pwd,
                                DLMAST.[FPwdChange],
                                DLMAST.[PwdSetOn],
                                DLMAST.[Locked],
                                LTRIM(RTRIM(DLMAST.[MANAGERCD])) as MANAGERCD,
                                LTRIM(RTRIM(DLMAST.[STPTYPE])) as STPTYPE,
                                DLMAST.[RegPending],
                                LTRIM(RTRIM(DLMAST.[Funding])) as Funding,
                                DLMAST.[FundInt],
                                DLMAST.[NoInterest],
                                DLMAST.[eContract],
                                LTRIM(RTRIM(DLMAST.[RBIpermissionno])) as RBIpermissionno,
                                LTRIM(RTRIM(DLMAST.[Printcode])) as Printcode,
                                DLMAST.[nbfc_mrgn],
                                DLMAST.[nbfc_max],
                                LTRIM(RTRIM(DLMAST.[nbfc_tt])) as nbfc_tt,
                                LTRIM(RTRIM(DLMAST.[cm_tt])) as cm_tt,
                                LTRIM(RTRIM(DLMAST.[NbfcActiveDt])) as NbfcActiveDt,
                                LTRIM(RTRIM(DLMAST.[NbfcSuspDt])) as NbfcSuspDt,
                                LTRIM(RTRIM(DLMAST.[FoBranchId])) as FoBranchId,
                                LTRIM(RTRIM(DLMAST.[FoGroupId])) as FoGroupId,
                                LTRIM(RTRIM(DLMAST.[AnnIncome])) as AnnIncome,
                                DLMAST.[VerifyDone],
                                DLMAST.[CloseOutDt],
                                DLMAST.[IsPms],
                                DLMAST.[DoNotPrint],
                                DLMAST.[DailyExp],
                                LTRIM(RTRIM(DLMAST.[PmsScheme])) as PmsScheme,
                                LTRIM(RTRIM(DLMAST.[FeesCode])) as FeesCode,
                                LTRIM(RTRIM(DLMAST.[PmsStartDt])) as PmsStartDt,
                                LTRIM(RTRIM(DLMAST.[ClRiskProfile])) as ClRiskProfile,
                                DLMAST.[ignorezero],
                                LTRIM(RTRIM(DLMAST.[lShortCntrno])) as lShortCntrno,
                                LTRIM(RTRIM(DLMAST.[OCCUPATION])) as OCCUPATION,
                                LTRIM(RTRIM(DLMAST.[GENDER])) as GENDER,
                                DLMAST.[ProvStt],
                                DLMAST.[RetCheqFlag],
                                LTRIM(RTRIM(DLMAST.[RunningDt])) as RunningDt,
                                LTRIM(RTRIM(DLMAST.[code_Occupation])) as code_Occupation,
                                LTRIM(RTRIM(DLMAST.[TaxStatus])) as TaxStatus,
                                LTRIM(RTRIM(DLMAST.[KYCStatus])) as KYCStatus,
                                LTRIM(RTRIM(DLMAST.[PaymentMode])) as PaymentMode,
                                LTRIM(RTRIM(DLMAST.[GuardianNm])) as GuardianNm,
                                LTRIM(RTRIM(DLMAST.[GuardianPan])) as GuardianPan,
                                LTRIM(RTRIM(DLMAST.[NomineeNm])) as NomineeNm,
                                LTRIM(RTRIM(DLMAST.[NomineeRel])) as NomineeRel,
                                LTRIM(RTRIM(DLMAST.[nmfs_state])) as nmfs_state,
                                LTRIM(RTRIM(DLMAST.[CSC_DTL])) as CSC_DTL,
                                DLMAST.[FIGstTax],
                                DLMAST.[ShowBnt],
                                LTRIM(RTRIM(DLAGREE.[IntAdd1])) as IntAdd1,
                                LTRIM(RTRIM(DLAGREE.[IntAdd2])) as IntAdd2,
                                LTRIM(RTRIM(DLAGREE.[IntAdd3])) as IntAdd3,
                                LTRIM(RTRIM(DLAGREE.[IntCity])) as IntCity,
                                LTRIM(RTRIM(DLAGREE.[IntPin])) as IntPin,
                                LTRIM(RTRIM(DLAGREE.[IntPh])) as IntPh,
                                LTRIM(RTRIM(DLAGREE.[IntCountry])) as IntCountry,
                                LTRIM(RTRIM(DLAGREE.[IntIdProof])) as IntIdProof,
                                LTRIM(RTRIM(DLAGREE.[IntNo])) as IntNo,
                                DLAGREE.[IntExpDt],
                                DLAGREE.[OthAction],
                                DLAGREE.[RegPending],
                                DLAGREE.[OthNotes],
                                DLAGREE.[nbfc_ROCE],
                                LTRIM(RTRIM(DLAGREE.[OrgCode])) as OrgCode,
                                DLAGREE.[PayMode],
                                LTRIM(RTRIM(DLAGREE.[ResStatecd])) as ResStatecd,
                                DLAGREE.[IsUccTrade],
                                DLAGREE.[DisallowBk],
                                LTRIM(RTRIM(DLAGREE.[PmsModalCd])) as PmsModalCd,
                                DLAGREE.[PmsSegType],
                                LTRIM(RTRIM(DLAGREE.[PmsCustUcc])) as PmsCustUcc,
                                LTRIM(RTRIM(DLAGREE.[Res_Count])) as Res_Count,
                                DLAGREE.[IsEmail],
                                DLAGREE.[IsSms],
                                LTRIM(RTRIM(DLAGREE.[UID])) as UID,
                                DLAGREE.[RBIpermissiondt],
                                LTRIM(RTRIM(DLAGREE.[nri_nro])) as nri_nro,
                                LTRIM(RTRIM(DLAGREE.[Relationship])) as Relationship,
                                LTRIM(RTRIM(DLAGREE.[MasterPan])) as MasterPan,
                                LTRIM(RTRIM(DLAGREE.[Applno])) as Applno,
                                DLAGREE.[ApplDt],
                                LTRIM(RTRIM(DLAGREE.[Panflg])) as Panflg,
                                LTRIM(RTRIM(DLAGREE.[Exempt])) as Exempt,
                                LTRIM(RTRIM(DLAGREE.[ExemptCat])) as ExemptCat,
                                LTRIM(RTRIM(DLAGREE.[PanExemptProf])) as PanExemptProf,
                                DLAGREE.[IpvDt],
                                LTRIM(RTRIM(DLAGREE.[Nation])) as Nation,
                                LTRIM(RTRIM(DLAGREE.[NationOth])) as NationOth,
                                LTRIM(RTRIM(DLAGREE.[CompStatus])) as CompStatus,
                                LTRIM(RTRIM(DLAGREE.[CompStatusOth])) as CompStatusOth,
                                LTRIM(RTRIM(DLAGREE.[ResIndStatus])) as ResIndStatus,
                                LTRIM(RTRIM(DLAGREE.[ResNIndStatus])) as ResNIndStatus,
                                LTRIM(RTRIM(DLAGREE.[CorState])) as CorState,
                                LTRIM(RTRIM(DLAGREE.[CorCountry])) as CorCountry,
                                LTRIM(RTRIM(DLAGREE.[CorAddrProf])) as CorAddrProf,
                                LTRIM(RTRIM(DLAGREE.[CorAddrProfId])) as CorAddrProfId,
                                DLAGREE.[CorAddrProfDt],
                                LTRIM(RTRIM(DLAGREE.[IsPermAddr])) as IsPermAddr,
                                LTRIM(RTRIM(DLAGREE.[PermState])) as PermState,
                                LTRIM(RTRIM(DLAGREE.[PermCountry])) as PermCountry,
                                LTRIM(RTRIM(DLAGREE.[PermAddrProf])) as PermAddrProf,
                                LTRIM(RTRIM(DLAGREE.[PermAddrProfId])) as PermAddrProfId,
                                DLAGREE.[PermAddrProfDt],
                                LTRIM(RTRIM(DLAGREE.[GrossIncome])) as GrossIncome,
                                LTRIM(RTRIM(DLAGREE.[OccupDtl])) as OccupDtl,
                                LTRIM(RTRIM(DLAGREE.[OccupDtlOth])) as OccupDtlOth,
                                LTRIM(RTRIM(DLAGREE.[PepConn])) as PepConn,
                                LTRIM(RTRIM(DLAGREE.[DocSubmDtl])) as DocSubmDtl,
                                LTRIM(RTRIM(DLAGREE.[InterRefNo])) as InterRefNo,
                                LTRIM(RTRIM(DLAGREE.[MaritalStatus])) as MaritalStatus,
                                LTRIM(RTRIM(DLAGREE.[Networth])) as Networth,
                                DLAGREE.[NetworthDt],
                                LTRIM(RTRIM(DLAGREE.[IncorPlace])) as IncorPlace,
                                LTRIM(RTRIM(DLAGREE.[OthInfo])) as OthInfo,
                                LTRIM(RTRIM(DLAGREE.[KraRelation])) as KraRelation,
                                DLAGREE.[KraExpDt],
                                DLAGREE.[KraVerifDt],
                                LTRIM(RTRIM(DLAGREE.[KraDescr])) as KraDescr,
                                DLAGREE.[nbfcfo],
                                DLAGREE.[nbfcfocash],
                                LTRIM(RTRIM(DLAGREE.[IpvName])) as IpvName,
                                LTRIM(RTRIM(DLAGREE.[IpvDesig])) as IpvDesig,
                                LTRIM(RTRIM(DLAGREE.[IpvOrg])) as IpvOrg,
                                LTRIM(RTRIM(DLAGREE.[C_City1])) as C_City1,
                                LTRIM(RTRIM(DLAGREE.[C_City2])) as C_City2,
                                LTRIM(RTRIM(DLAGREE.[C_City3])) as C_City3,
                                LTRIM(RTRIM(DLAGREE.[C_Pin1])) as C_Pin1,
                                LTRIM(RTRIM(DLAGREE.[C_Pin2])) as C_Pin2,
                                LTRIM(RTRIM(DLAGREE.[C_Pin3])) as C_Pin3,
                                LTRIM(RTRIM(DLAGREE.[C_State1])) as C_State1,
                                LTRIM(RTRIM(DLAGREE.[C_State2])) as C_State2,
                                LTRIM(RTRIM(DLAGREE.[C_State3])) as C_State3,
                                LTRIM(RTRIM(DLAGREE.[C_Country1])) as C_Country1,
                                LTRIM(RTRIM(DLAGREE.[C_Country2])) as C_Country2,
                                LTRIM(RTRIM(DLAGREE.[C_Country3])) as C_Country3,
                                LTRIM(RTRIM(DLAGREE.[IdProof])) as IdProof,
                                LTRIM(RTRIM(DLAGREE.[IdProofOth])) as IdProofOth,
                                LTRIM(RTRIM(DLAGREE.[PartnerNos])) as PartnerNos,
                                DLAGREE.[REG_CSENSE],
                                DLAGREE.[REG_CSENFO],
                                DLAGREE.[REG_MXEQ],
                                DLAGREE.[REG_MXFO],
                                DLAGREE.[REG_UCX],
                                DLAGREE.[REG_NSEDS],
                                DLAGREE.[REG_BMFS],
                                DLAGREE.[REG_NSLB],
                                DLAGREE.[REG_NSPT],
                                DLAGREE.[REG_NFOCOM],
                                DLAGREE.[REG_BFOCOM],
                                DLAGREE.[REG_BFOINX],
                                DLAGREE.[REG_NFOINX],
                                DLAGREE.[IncomeDt],
                                LTRIM(RTRIM(DLAGREE.[DinCont1])) as DinCont1,
                                LTRIM(RTRIM(DLAGREE.[DinCont2])) as DinCont2,
                                LTRIM(RTRIM(DLAGREE.[DinCont3])) as DinCont3,
                                LTRIM(RTRIM(DLAGREE.[StateCity])) as StateCity,
                                DLAGREE.[NbfcNotes],
                                DLAGREE.[MTFNotes],
                                DLAGREE.[SpiceExpDt],
                                LTRIM(RTRIM(DLAGREE.[AgreementFormNo])) as AgreementFormNo,
                                DLAGREE.[PLSharePer],
                                LTRIM(RTRIM(DLAGREE.[F_Add1])) as F_Add1,
                                LTRIM(RTRIM(DLAGREE.[F_Add2])) as F_Add2,
                                LTRIM(RTRIM(DLAGREE.[F_Add3])) as F_Add3,
                                LTRIM(RTRIM(DLAGREE.[F_City])) as F_City,
                                LTRIM(RTRIM(DLAGREE.[F_PIN])) as F_PIN,
                                LTRIM(RTRIM(DLAGREE.[F_State])) as F_State,
                                DLAGREE.[F_Country],
                                LTRIM(RTRIM(DLAGREE.[F_ResPhone])) as F_ResPhone,
                                LTRIM(RTRIM(DLAGREE.[F_ResFax])) as F_ResFax,
                                LTRIM(RTRIM(DLAGREE.[F_OffPhone])) as F_OffPhone,
                                LTRIM(RTRIM(DLAGREE.[F_OffFax])) as F_OffFax,
                                LTRIM(RTRIM(DLAGREE.[F_Mobile])) as F_Mobile,
                                DLAGREE.[ModeOfAc],
                                LTRIM(RTRIM(DLAGREE.[JHoldName2])) as JHoldName2,
                                LTRIM(RTRIM(DLAGREE.[JHoldName3])) as JHoldName3,
                                LTRIM(RTRIM(DLAGREE.[JHoldPan2])) as JHoldPan2,
                                LTRIM(RTRIM(DLAGREE.[JHoldPan3])) as JHoldPan3,
                                DLAGREE.[EmailAct],
                                DLAGREE.[EmailActDt],
                                LTRIM(RTRIM(DLAGREE.[NomineeAdd1])) as NomineeAdd1,
                                LTRIM(RTRIM(DLAGREE.[NomineeAdd2])) as NomineeAdd2,
                                LTRIM(RTRIM(DLAGREE.[NomineeCity])) as NomineeCity,
                                LTRIM(RTRIM(DLAGREE.[NomineePin])) as NomineePin,
                                LTRIM(RTRIM(DLAGREE.[NomineePhone])) as NomineePhone,
                                LTRIM(RTRIM(DLAGREE.[NomineePan])) as NomineePan,
                                LTRIM(RTRIM(DLAGREE.[NomineeAdhar])) as NomineeAdhar,
                                LTRIM(RTRIM(DLAGREE.[NomineeEmail])) as NomineeEmail,
                                LTRIM(RTRIM(DLAGREE.[OrderFileFormat])) as OrderFileFormat,
                                DLAGREE.[IsChrgSms],
                                LTRIM(RTRIM(DLAGREE.[KycCd])) as KycCd,
                                LTRIM(RTRIM(DLAGREE.[GuardKycCd])) as GuardKycCd,
                                LTRIM(RTRIM(DLAGREE.[JHld2KycCd])) as JHld2KycCd,
                                LTRIM(RTRIM(DLAGREE.[JHld3KycCd])) as JHld3KycCd,
                                LTRIM(RTRIM(DLAGREE.[Cont1KycCd])) as Cont1KycCd,
                                LTRIM(RTRIM(DLAGREE.[Cont2KycCd])) as Cont2KycCd,
                                LTRIM(RTRIM(DLAGREE.[Cont3KycCd])) as Cont3KycCd,
                                DLAGREE.[MailVerification],
                                DLAGREE.[PhysicalVerification],
                                DLAGREE.[ExcludeP5],
                                LTRIM(RTRIM(DLAGREE.[LeadCd])) as LeadCd,
                                DLAGREE.[FatkaLetDt],
                                LTRIM(RTRIM(DLAGREE.[GSTIN])) as GSTIN,
                                DLAGREE.[GSTRegDt],
                                DLAGREE.[LDoNotBackCalTaxableval],
                                DLAGREE.[PmsDivTarget],
                                LTRIM(RTRIM(DLAGREE.[CUST_CDSCD])) as CUST_CDSCD,
                                DLAGREE.[MINDEPOSIT_DEBIT],
                                LTRIM(RTRIM(DLAGREE.[NetBrkgRndType])) as NetBrkgRndType,
                                LTRIM(RTRIM(DLAGREE.[NameOnPAN])) as NameOnPAN,
                                LTRIM(RTRIM(MAILMAST.[iddescr])) as iddescr,
                                LTRIM(RTRIM(MAILMAST.[email])) as email,
                                LTRIM(RTRIM(MAILMAST.[emailStat])) as emailStat,
                                LTRIM(RTRIM(MAILMAST.[cc1])) as cc1,
                                LTRIM(RTRIM(MAILMAST.[cc1Stat])) as cc1Stat,
                                LTRIM(RTRIM(MAILMAST.[cc2])) as cc2,
                                LTRIM(RTRIM(MAILMAST.[cc2Stat])) as cc2Stat,
                                LTRIM(RTRIM(MAILMAST.[mobileno])) as mobileno,
                                LTRIM(RTRIM(MAILMAST.[mobStat])) as mobStat,
                                LTRIM(RTRIM(MAILMAST.[mobileno1])) as mobileno1,
                                LTRIM(RTRIM(MAILMAST.[mob1Stat])) as mob1Stat,
                                LTRIM(RTRIM(MAILMAST.[mobileno2])) as mobileno2,
                                LTRIM(RTRIM(MAILMAST.[mob2Stat])) as mob2Stat,
                                MAILMAST.[automatic],
                                MAILMAST.[RegPending] 
                             FROM "+ ssConnApp.oApp.cDbName + @"..DLMAST 
                             JOIN "+ ssConnApp.oApp.cDbName + @"..DLAGREE ON DLMAST.SUBCD = DLAGREE.SUBCD
                             JOIN "+ ssConnApp.oApp.cDbName + @"..MAILMAST ON MAILMAST.id = 'C'+DLMAST.SUBCD
				             WHERE  DLMAST.SUBCD=@subcd";
                // Uses the connection held by ssConnApp.oApp.oDbEngine. SqlDataAdapter.Fill opens
                // a closed connection and closes it again afterwards, and leaves an already open
                // connection open.
                SqlDataAdapter da = new SqlDataAdapter(strSQL, ssConnApp.oApp.oDbEngine.oConnection);
                // The client code comes from the session vars; an empty string is bound when the
                // conversion yields null.
                da.SelectCommand.Parameters.AddWithValue("@subcd", Convert.ToString(ssApp.oApp.SessionVars.Subcd) ?? "");
                DataTable dt = new DataTable();
                da.Fill(dt);
                // Session.Add replaces any existing entry with the same key, so the cache always
                // holds the latest query result.
                Session.Add("dtMast", dt);
                return dt;
            }
           
        }
        /// <summary>
        /// Encodes a bitmap as PNG bytes through an in-memory stream. The caller keeps ownership of
        /// the bitmap and disposes it itself.
        /// </summary>
        public byte[] ImageToByteArray(System.Drawing.Bitmap image)
        {
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                // ToArray copies the written bytes, so the returned array stays valid after the
                // using block disposes the stream.
                return ms.ToArray();
            }
        }
        /// <summary>
        /// Handles the one server button. Client script writes the action into
        /// hdnBtnContinueClicked before posting, and any value other than Send, Done, Capture or
        /// Save does nothing beyond loading the master data.
        /// </summary>
        protected void btnContinueClick_Click(object sender, EventArgs e)
        {
            // Loaded before the branch; Send reads the name, mobile and email from it.
            DataTable dtMast = getMastData();
            // Send mails this page's link so the photo can be taken on another device; the user
            // stays on this page and sees a confirmation.
            if (hdnBtnContinueClicked.Value == "Send")
            {
                // Cleared before sending, so the next postback is not treated as Send again unless
                // the client sets the value anew.
                hdnBtnContinueClicked.Value = "";
                string mobile = ssCon.Db().GetSingleField(ssCon.vars().cDbName + "..REKYCMOD_MOBILE", "newMobile", "requestId='" + sqlEscape(requestId) + "'").Trim();
                string email = ssCon.Db().GetSingleField(ssCon.vars().cDbName + "..REKYCMOD_EMAIL", "newEmail", "requestId='" + sqlEscape(requestId) + "'").Trim();
                // Same fallback as bindData: the new mobile or email for this request, otherwise
                // the master values. Rows[0] assumes a master row exists; with none, this throws
                // IndexOutOfRangeException.
                string smobile = !string.IsNullOrEmpty(mobile)? mobile: Convert.ToString(dtMast.Rows[0]["mobileno"]).Trim();
                string semail = !string.IsNullOrEmpty(email)? email: Convert.ToString(dtMast.Rows[0]["email"]).Trim();
                // The link is this page's absolute URL including its qsdata query string, so
                // opening it on another device resumes the same request. When a debugger is
                // attached, a fixed test address is used instead.
                string shortURLLink = System.Diagnostics.Debugger.IsAttached ? "https://test.example:8080/shrdbms/dotnet/ReKYC/capturePhoto.aspx" : HttpContext.Current.Request.Url.AbsoluteUri;
                // The broker name is read from colist in the admin database, from the row with
                // co='01'.
                string BrokerName = ssCon.Db().GetSingleField(ssCon.vars().cAdminDbName + "..colist", "descr", "co='01'");
                string Name = Convert.ToString(dtMast.Rows[0]["DESCR"]).Trim();
                // The three sends run in sequence, and the alert below is registered only after
                // all of them return. An exception in one skips the later sends and the alert.
                sendEmail_Link(semail, BrokerName, Name, shortURLLink);
                sendSMS_Link(smobile, BrokerName, Name, shortURLLink);
                CommonFunctions.sendLinkInWhatsApp("wap_rekyc_photocapture", smobile, shortURLLink, Name, "");

                // Values are HTML-encoded for display inside the modal and then
                // JavaScript-string-encoded, because the message is placed inside a quoted script
                // argument.
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Message", "alertModal('Link send successfully', 'Link send successfully to your mobile <b>" + HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(smobile)) + "</b> and email <b>" + HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(semail)) + "</b>, Now you can capture your photo from your mobile or other device');", true);
                return;
            }
            else if (hdnBtnContinueClicked.Value == "Done")
            {
                // Done leaves without saving a new photo. Clearing qsdata and dtMast makes the
                // next visit start from the query string and re-read the master data. qsdataEncrp
                // was already copied in Page_Load, so the redirect still carries it.
                Session["qsdata"] = null;
                Session["dtMast"] = null;
                Response.Redirect("kraDocuments.aspx?qsdata=" + qsdataEncrp);

                return;
            }
            else if (hdnBtnContinueClicked.Value == "Capture")
            {
                // Capture expects hdnImage to hold a data URL produced by the browser camera.
                string photoBase64String = hdnImage.Value;
                if (!string.IsNullOrEmpty(photoBase64String))
                {
                    // The pattern captures the image subtype and the payload:
                    // "data:image/jpeg;base64,AbC=" gives payload "AbC=" and type "jpeg". A value
                    // that does not match is left unchanged by Regex.Replace and decoded as a
                    // whole.
                    string dataPattern = @"^data:image/(.+);base64,(.+$)";
                    photoBase64String = System.Text.RegularExpressions.Regex.Replace(photoBase64String, dataPattern, "$2");
                    string imageType = System.Text.RegularExpressions.Regex.Replace(hdnImage.Value, dataPattern, "$1");
                    

                    // Convert.FromBase64String throws FormatException on an invalid payload, and
                    // the Bitmap constructor throws ArgumentException if the bytes are not a
                    // readable image.
                    System.IO.MemoryStream ms = new System.IO.MemoryStream(Convert.FromBase64String(photoBase64String));
                    System.Drawing.Bitmap image = new System.Drawing.Bitmap(ms);


                    // Both factors of 0.5 centre the crop square, splitting the leftover space
                    // equally on each side.
                    double leftXperc = (double)0.5;
                    double leftYperc = (double)0.5;
                    // The square's side is 90% of the width reported by the client for portrait or
                    // square frames; for example, 480x640 gives a side of 432.
                    int customRectWidth = Convert.ToInt32((Convert.ToDouble(hdnActualWidth.Value) * 0.9));

                    // For landscape frames (aspect ratio above 1), the side is 80% of the height
                    // instead, so the square still fits vertically; 640x480 gives a side of 384.
                    if (Convert.ToDouble(hdnActualAspectRatio.Value) > 1.0)
                    {
                        customRectWidth = Convert.ToInt32((Convert.ToDouble(hdnActualHeight.Value) * 0.8));
                    }

                    // For 640x480, x = (640-384)*0.5 = 128 and y = (480-384)*0.5 = 48. For
                    // 480x640, x = (480-432)*0.5 = 24 and y = (640-432)*0.5 = 104.
                    int leftCustomRectX = (int)((Convert.ToDouble(hdnActualWidth.Value) - customRectWidth) * leftXperc);
                    int leftCustomRectY = (int)((Convert.ToDouble(hdnActualHeight.Value) - customRectWidth) * leftYperc);
                    int leftCustomRectWidth = customRectWidth;
                    int leftCustomRectHeight = customRectWidth;
                    // The coordinates come from the dimensions reported by the client, not from
                    // the decoded bitmap itself. If they exceed the bitmap, the rectangle falls
                    // outside it and Clone throws.
                    System.Drawing.Rectangle leftCropArea = new System.Drawing.Rectangle(leftCustomRectX, leftCustomRectY, leftCustomRectWidth, leftCustomRectHeight);

                    // Clone keeps the source pixel format, so the crop has the same format as the
                    // decoded frame.
                    var customImg = image.Clone(leftCropArea, image.PixelFormat);



                    // Makes the preview block visible so the user can check the crop before
                    // choosing Save.
                    divCapturedPhoto.Style.Add("display", "block");
                    capturedImage.Src = "data:image/png;base64;base64," + Convert.ToBase64String(ImageToByteArray(customImg));
                    // The cropped PNG is kept in session as base64 for the Save step, which reads
                    // it on a later postback. The image is encoded twice, once for the preview and
                    // once for session.
                    Session.Add("capturedPhotoBase64String", Convert.ToBase64String(ImageToByteArray(customImg)));
                    // Disposed after both encodings, in reverse order of creation. An exception
                    // earlier in this branch skips these calls.
                    customImg.Dispose();
                    image.Dispose();
                    ms.Dispose();
                }
            }
            else if (hdnBtnContinueClicked.Value == "Save")
            {
                {
                    // Save writes the photo from the last Capture into this request's REKYCMOD_KRA
                    // row, creating the row when it is missing.
                    ssDataFilter dfMod = new ssDataFilter();
                    dfMod.TableName = "REKYCMOD_KRA";
                    dfMod.AddWhere("requestId='" + sqlEscape(requestId) + "'");
                    ssDataTable dtMod = dfMod.getDataTable(true);
                    // With no row yet, a blank row is appended and keyed with requestId, so
                    // ssUpdate has a row to write.
                    if (dtMod.Rows.Count < 1)
                    {
                        dtMod.ssAppendBlank();
                        dtMod.ssReplace("requestId", requestId);
                    }

                    // The session value is cleared right after it is read, so each capture can be
                    // saved only once. A second Save, or a Save without a Capture, reaches the
                    // error below.
                    string photoBase64 = Convert.ToString(Session["capturedPhotoBase64String"]);
                    Session["capturedPhotoBase64String"] = null;
                    if (string.IsNullOrEmpty(photoBase64))
                    {
                        // Returns before ssUpdate, so nothing is written on this attempt; the user
                        // must capture again.
                        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Message", "alertModal('Error', 'Unable to capture photo, please try again!');", true);
                        return;
                    }
                    // The file name is built from the request id; for example, request R100 gives
                    // capturedPhoto_R100.png.
                    dtMod.ssReplace("LatestPhotoFileName", "capturedPhoto_" + requestId + ".png");
                    // The PNG bytes are stored as a string through Encoding.Default; bindData
                    // reverses this with Encoding.Default.GetBytes to show the photo again.
                    dtMod.ssReplace("LatestPhotoFileContent", System.Text.Encoding.Default.GetString(Convert.FromBase64String(photoBase64)));
                    dtMod.ssUpdate();
                    // Same session clean-up as Done, then a move to kraDocuments.aspx carrying the
                    // original qsdata.
                    Session["qsdata"] = null;
                    Session["dtMast"] = null;
                    Response.Redirect("kraDocuments.aspx?qsdata=" + qsdataEncrp);
                    return;
                }
            }
        }
        /// <summary>
        /// Builds the email body from the REKYC_PHOTO_CAPTURE template, filling in requestId, Name,
        /// BrokerName and Link, and sends it at once under a subject tagged with the request id.
        /// </summary>
        private void sendEmail_Link(string email, string BrokerName, string Name, string Link)
        {
            string bodyOfMail =eKYCfunctions.  getMsgTemplate("REKYC_PHOTO_CAPTURE", false);
            bodyOfMail = eKYCfunctions.replaceTemplateVar(bodyOfMail, "requestId", requestId);
            bodyOfMail = eKYCfunctions.replaceTemplateVar(bodyOfMail, "Name", Name);
            bodyOfMail = eKYCfunctions.replaceTemplateVar(bodyOfMail, "BrokerName", BrokerName);
            bodyOfMail = eKYCfunctions.replaceTemplateVar(bodyOfMail, "Link", Link);
            // After the replaceTemplateVar calls, the literal ##Link## marker is also replaced
            // with the link by a plain string Replace.
            bodyOfMail = bodyOfMail.Replace("##Link##", Link);

            // Example subject for request R100: "Capture photo required for reKYC [#R100]".
            string subject = "Capture photo required for reKYC [#" + requestId + "]";

            CommonFunctions.sendInstantEmail(subject, bodyOfMail, email, "");
        }
        /// <summary>
        /// Uses the same template name and substitutions as the email but passes true to
        /// getMsgTemplate. The DLT template id fetched for REKYC_PHOTO is passed to the SMS sender.
        /// </summary>
        private void sendSMS_Link(string mobile, string BrokerName, string Name, string Link)
        {
            string DLT_PE_TMPLATE_ID = eKYCfunctions.getSMSTemplateDLTCID("REKYC_PHOTO");
            string bodyOfSMS = eKYCfunctions.getMsgTemplate("REKYC_PHOTO_CAPTURE", true);
            bodyOfSMS = eKYCfunctions.replaceTemplateVar(bodyOfSMS, "requestId", requestId);
            bodyOfSMS = eKYCfunctions.replaceTemplateVar(bodyOfSMS, "Name", Name);
            bodyOfSMS = eKYCfunctions.replaceTemplateVar(bodyOfSMS, "BrokerName", BrokerName);
            bodyOfSMS = eKYCfunctions.replaceTemplateVar(bodyOfSMS, "Link", Link);
            bodyOfSMS = bodyOfSMS.Replace("##Link##", Link);
            // No SMS is sent while a debugger is attached, although the body is still built. The
            // email and WhatsApp sends in the caller are not skipped in that case.
            if (!System.Diagnostics.Debugger.IsAttached) CommonFunctions.sendInstantSMS(mobile, bodyOfSMS, DLT_PE_TMPLATE_ID);
        }
    }

}
