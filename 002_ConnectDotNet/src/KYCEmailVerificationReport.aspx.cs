/*
 * Lists KYC records in a grid, colors some rows, and resends a KYC verification email on request.
 * BindGrid queries kyc_summary through shDataFilter, projects each row into named properties and
 * binds them to grdKYCEmailVerificationList. The grid's HtmlRowCreated handler then reads
 * VerificationStatusCode back from each data row to style it. ResendEmail, a static web method,
 * builds the body with getKYCEntryVerificationEmailContent, which reads an HTML template located
 * by GetHtmlMapPath and writes the client code into its link. It then sends the message through
 * ssGenerateMail, and any failure in that path comes back as false rather than an exception.
 */
using DevExpress.Web;
using DevExpress.Web.Data;
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using TalmeDex;
using garvaNor;

namespace Connect_DotNet
{
    public class KYCEmailVerificationReport : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm frmLeadList;
        protected DevExpress.Web.ASPxComboBox cboType;
        protected DevExpress.Web.ASPxTextBox txtSearch;
        protected DevExpress.Web.ASPxGridView grdKYCEmailVerificationList;

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        #region Private Methods
        private void BindGrid()
        {

            shDataFilter dfFilter = new shDataFilter();

            // Combines several conditions: statuscode 'D' with a bracketed BA-or-CA designation
            // test, STATUS '6', '7' or '8' as alternatives, orders older than 24 hours by the
            // database clock, and a nonblank email. How AND and OR group in the final query
            // depends on shDataFilter.
            dfFilter.Fields("PAN_NO,NSE_ALIAS,SUBCD,DESCR,statuscode,STATUS,PhoneCall,EMAIL,BranchID,BranchName,SBCODE,AP,orgcode,StaffName");
            dfFilter.Table("kyc_summary");
            dfFilter.From("kyc_summary");
            dfFilter.Where("statuscode", "=", "'D'",shDataFilterOperands.Equals, shDataFilterCValue.No).OpenBracket();
            dfFilter.Where("stafdesig", "=", "'BA'",shDataFilterOperands.Like,shDataFilterCValue.No);
            dfFilter.Or("stafdesig", "=", "'CA'", shDataFilterOperands.Like, shDataFilterCValue.No).CloseBracket();
            dfFilter.Or("STATUS", "=", "'6'");
            dfFilter.Or("STATUS", "=", "'7'");
            dfFilter.Or("STATUS", "=", "'8'");
            dfFilter.And("ordertime", "<", "DATEADD(HOUR, -24, GETDATE())");
            dfFilter.And("email", "<>", "''");

            DataTable dtbl = dfFilter.GetDataTable();


            // An empty result leaves the grid's previous data source in place, because nothing is
            // assigned.
            if (dtbl.HasRows())
            {
                // Renames columns for the grid. The first eleven properties are strings, while
                // ApplicationID, OrderGenerateCode and StaffName keep the raw cell objects, so a
                // database NULL stays DBNull there.
                var structData = dtbl.AsEnumerable().Select(tblMast => new
                {
                    CustomerCode = tblMast["SUBCD"].ToString(),
                    AngelAlias = tblMast["NSE_ALIAS"].ToString(),
                    CustomerName = tblMast["DESCR"].ToString(),
                    VerificationStatusCode = tblMast["statuscode"].ToString(),
                    VerificationStatus = tblMast["STATUS"].ToString(),
                    MobileNo = tblMast["PhoneCall"].ToString(),
                    Email = tblMast["EMAIL"].ToString(),
                    PanNo = tblMast["PAN_NO"].ToString(),
                    BranchID = tblMast["BranchID"].ToString(),
                    BranchName = tblMast["BranchName"].ToString(),
                    SubBrokerID = tblMast["SBCODE"].ToString(),
                    ApplicationID = tblMast["AP"],
                    OrderGenerateCode = tblMast["orgcode"],
                    StaffName = tblMast["StaffName"]
                });

                grdKYCEmailVerificationList.DataSource = structData;
                grdKYCEmailVerificationList.DataBind();

            }
        }

        /// <summary>
        /// Takes a row of the projected shape through dynamic, so property names resolve at run
        /// time. A row matches when its name, mobile, PAN or email starts with the trimmed search
        /// text, ignoring case, and an empty search text matches every row.
        /// </summary>
        private bool MatchesSearch(dynamic row)=>row.CustomerName.StartsWith(txtSearch.Text.Trim(), StringComparison.InvariantCultureIgnoreCase) || row.MobileNo.StartsWith(txtSearch.Text.Trim(), StringComparison.InvariantCultureIgnoreCase) || row.PanNo.StartsWith(txtSearch.Text.Trim(), StringComparison.InvariantCultureIgnoreCase) || row.Email.StartsWith(txtSearch.Text.Trim(), StringComparison.InvariantCultureIgnoreCase);

        #endregion

        #region Grid Events / Methods

        protected void grdKYCEmailVerificationList_HtmlRowCreated(object sender, ASPxGridViewTableRowEventArgs e)
        {
            string strVerificationStatus;

            if (e.RowType != GridViewRowType.Data) return;

            var grid = sender as ASPxGridView;
            var row = e.Row;

            // VerificationStatusCode is filled from the statuscode column in BindGrid.
            strVerificationStatus = grid.GetRowValues(e.VisibleIndex, "VerificationStatusCode").ToString();

            if (strVerificationStatus != "")
            {
                // Codes 6, 7 and 8 all get the same orange background and bold 12px black text.
                // Any other code keeps the default row look.
                switch (strVerificationStatus)
                {
                    case "6":
                        row.BackColor = System.Drawing.ColorTranslator.FromHtml("#FF9800");
                        row.Attributes.Add("style", "font-size:12px;font-weight:bold;color:Black");
                        break;
                    case "7":
                        row.BackColor = System.Drawing.ColorTranslator.FromHtml("#FF9800");
                        row.Attributes.Add("style", "font-size:12px;font-weight:bold;color:Black");
                        break;
                    case "8":
                        row.BackColor = System.Drawing.ColorTranslator.FromHtml("#FF9800");
                        row.Attributes.Add("style", "font-size:12px;font-weight:bold;color:Black");
                        break;
                    default:
                        break;
                }
            }
        }

        [WebMethod]
        public static bool ResendEmail(string cSubcd, string cName, string cEmail, string cUser, string cCocd)
        {
            string Content;
            // An empty address returns false before any mail object is created. A null address
            // still passes this test.
            if ((cEmail != ""))
            {
                try
                {
                    ssGenerateMail ssMail = new ssGenerateMail();
                    ssMail.ToId = cEmail;
                    ssMail.Subject = "Complete KYC Verification";
                    // A null or empty body, which is how the template reader reports failure, ends
                    // the call with false and sends nothing.
                    Content = getKYCEntryVerificationEmailContent(cSubcd, cCocd);
                    if (!string.IsNullOrEmpty(Content))
                    {
                        ssMail.Body = Content;
                        ssMail.AlternateBody = "Please dont reply";
                        // The SMTP user name from configuration also serves as the From address.
                        ssMail.UserId = Convert.ToString(ConfigurationSettings.AppSettings["MINI_TICKER_SMTP_USER"]);
                        ssMail.Password = Convert.ToString(ConfigurationSettings.AppSettings["MINI_TICKER_SMTP_PASS"]);
                        ssMail.FromId = Convert.ToString(ConfigurationSettings.AppSettings["MINI_TICKER_SMTP_USER"]);
                        ssMail.SaveMail = true;
                        ssMail.ssCreateTask("KYC Resend Mail - " + cSubcd);

                        // ssCreateTask and the other settings are applied before ssSendMail, whose
                        // result becomes the web method's return value.
                        return ssMail.ssSendMail();
                    }
                    else
                    {
                        return false;
                    }
                }
                catch
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        #endregion
        #region KyC Mail Content
        private static string getKYCEntryVerificationEmailContent(string cSubcd, string cCocd)
        {
            try
            {

                string carrierPath;
                string strContent = "";
                System.IO.StreamReader mailBody;
                System.IO.FileInfo templateFile = new System.IO.FileInfo(carrierPath = GetHtmlMapPath("../KYCEntryVerificationEmail.html"));
                string line;
                bool blhtmlcode;
                // The default template path is computed first and kept only when cCocd is exactly
                // 'SB'. Every other value switches to the AVB template.
                carrierPath = (cCocd == "SB") ? carrierPath : GetHtmlMapPath("../AVB_KYCEntryVerificationEmail.html");
                mailBody = new System.IO.StreamReader(carrierPath);
                while ((line = mailBody.ReadLine()) != null)
                {
                    // Blank and whitespace-only lines are dropped, so the body has no empty lines.
                    if ((line.Trim() != ""))
                    {
                        // Only lines holding both an anchor start and 'keyprm=' are rewritten, and
                        // within such a line only the first 'keyprm='.
                        blhtmlcode = ((line.IndexOf("<a href") >= 0) && (line.IndexOf("keyprm=") >= 0));
                        if (blhtmlcode)
                        {
                            // The value runs from just after 'keyprm=' (7 characters) to the next
                            // '&'. For example, 'keyprm=OLD&t=1' with cSubcd ' A12 ' becomes
                            // 'keyprm=A12&t=1'. With no '&' after it, IndexOf gives -1, and with
                            // '&' right after '=' the two ends are equal, so in both cases the
                            // line is kept as it is.
                            int keyStart = line.IndexOf("keyprm=") + 7;
                            int keyEnd = line.IndexOf("&", keyStart);
                            if (keyEnd > keyStart)
                                line = line.Substring(0, keyStart) + cSubcd.Trim() + line.Substring(keyEnd);
                        }
                        // Each kept line ends with CRLF, whatever line endings the file used.
                        strContent += line + "\r\n";
                    }
                }
                mailBody.Close();
                return strContent;

            }
            catch (Exception ex)
            {
                // Any read error returns null, which ResendEmail treats as a failed send.
                return null;
            }
        }


        /// <summary>
        /// Resolves the path against the site root while a request is active. Otherwise it resolves
        /// it under the machine's common application data folder in a fixed subfolder, and in both
        /// cases the given path is appended unchanged.
        /// </summary>
        public static string GetHtmlMapPath(string path)
        {
            string htmlPath;
            var filepath = path;

            var httpContext = System.Web.HttpContext.Current;

            // for http requests
            if (httpContext != null)
            {
                htmlPath = httpContext.Server.MapPath("~/" + filepath);
            }
            else
            {
                // for non-http requests
                htmlPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Brokerage\Connect 2.0\MailHtmlFiles\" + filepath;

            }
            return htmlPath;

            #endregion
        }
    }
}
