/*
 * Page_Load and the continue button's handler send the browser to ConfirmDetails.aspx. bindData
 * holds the summary logic for a reactivation request. It reads the customer's open request row and
 * the master table kept in Session["dtMast"], and picks which edit link to show. On first load it
 * calls ReKYCFunctions.redirectToLastPage, then restores saved profile answers or derives marital
 * status from the master record. It also shows the name, PAN, masked Aadhaar, birth date and
 * address, and the two photos, each saved photo replacing a placeholder.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data;
using garvaNor;
using System.Text.RegularExpressions;
using Connect_DotNet.eKYC;

namespace Connect_DotNet.ReActivation
{
    public partial class profile : commonPageClass
    {
        private string requestId = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.Redirect("ConfirmDetails.aspx");
        }
        private void bindData()
        {
            ssDataTable dtReq = ssFunctions.getDataTable("REACT_REQUESTS", "subcd='" + Convert.ToString(oApp.SessionVars.Subcd).Replace("'", "''") + "' AND status<>2", "");
            // There is no else branch here. When no row is found, the next line relies on
            // Response.Redirect ending the response; otherwise Rows[0] would throw.
            if (dtReq.Rows.Count < 1)
                Response.Redirect("ConfirmDetails.aspx");
            requestId = Convert.ToString(dtReq.Rows[0]["requestId"]).Trim();
            string step = Convert.ToString(dtReq.Rows[0]["step"]).Trim();
            string inactiveDuration = Convert.ToString(dtReq.Rows[0]["inactiveDuration"]).Trim();
            bool isInfoCorrect = Convert.ToBoolean(dtReq.Rows[0]["isInfoCorrect"]);
            string changes = Convert.ToString(dtReq.Rows[0]["changes"]).Trim();
            string fetchDataFrom = Convert.ToString(dtReq.Rows[0]["fetchDataFrom"]).Trim();
            if (String.IsNullOrEmpty(oApp.SessionVars.Subcd) || (String.IsNullOrEmpty(changes) && inactiveDuration != "More than 2 years") || Session["dtMast"] == null)
            {
                Response.Redirect("ConfirmDetails.aspx");
            }
            else
            {
                // The address link appears only for manually entered data when the address changed
                // or the account was inactive more than 2 years; every other case shows the
                // DigiLocker link.
                if (fetchDataFrom == "Manually" && (changes.Contains("Address") || inactiveDuration == "More than 2 years"))
                {
                    hlinkAddress.Style.Add("display", "block");
                    hlinkDigiLocker.Style.Add("display", "none");
                }
                else
                {
                    hlinkDigiLocker.Style.Add("display", "block");
                    hlinkAddress.Style.Add("display", "none");
                }

                DataTable dtMast = Session["dtMast"] as DataTable;
                string pan = Convert.ToString(dtMast.Rows[0]["PAN_NO"]);
                string aadhaar = Convert.ToString(dtMast.Rows[0]["UID"]).Trim();
                string aadhaarMasked = System.Text.RegularExpressions.Regex.Replace(aadhaar, @"^.+(....$)", "xxxxxxxx$1"); // show only last 4 digit of aadhaar number + masked rest numbers
                string fullName = Convert.ToString(dtMast.Rows[0]["DESCR"]).Trim().ToUpper();
                string dateOfBirth = Convert.ToString(dtMast.Rows[0]["BIRTH_DATE"]).Trim();
                if (!this.Page.IsPostBack)
                {
                    string temp = Convert.ToString(dtReq.Rows[0]["maritalStatus"]).Trim();
                    // The last argument is true only when the information was marked incorrect and
                    // a marital status is already saved on the request.
                    Connect_DotNet.eKYC.ReKYCFunctions.redirectToLastPage(Response, step, Request.RawUrl, (!isInfoCorrect && !String.IsNullOrEmpty(temp)));
                    // A saved marital status marks that the profile answers were stored, so all of
                    // them are restored together from the request row.
                    if (!String.IsNullOrEmpty(temp))
                    {
                        rdblMaritalStatus.SelectedValue = temp;
                        txtAnnualIncome.Value = Convert.ToString(dtReq.Rows[0]["annualIncome"]);
                        txtTradingExperience.Value = Convert.ToString(dtReq.Rows[0]["tradingExperience"]);
                        selectOccupation.Value = Convert.ToString(dtReq.Rows[0]["occupation"]);
                        checkPoliticallyExposed.Checked = Convert.ToBoolean(dtReq.Rows[0]["poltExposed"]);
                    }
                    else
                    {
                        temp = Convert.ToString(dtMast.Rows[0]["MaritalStatus"]).Trim();
                        if (!String.IsNullOrEmpty(temp))
                        {
                            // Master codes map as "01" to M and "02" to S. Any other code, e.g.
                            // "03", becomes empty and leaves the radio list unselected.
                            if (temp == "01")
                                temp = "M";
                            else if (temp == "02")
                                temp = "S";
                            else
                                temp = "";
                            if (!String.IsNullOrEmpty(temp))
                                rdblMaritalStatus.SelectedValue = temp;
                        }
                    }
                }
                spanPAN.InnerHtml = pan;
                spanAadhaar.InnerHtml = aadhaarMasked;
                hFullName.InnerHtml = fullName;
                // Parsed with the current culture, then shown as day-month-year, e.g. 1990-03-07
                // gives "07-03-1990". An empty BIRTH_DATE makes Convert.ToDateTime throw
                // FormatException.
                spanDOB.InnerHtml = Convert.ToDateTime(dateOfBirth).ToString("dd-MM-yyyy");

                ssDataTable dtAddress = ssFunctions.getDataTable("REACT_Address", "requestId='" + requestId.Replace("'", "''") + "'", "");
                if (dtAddress.Rows.Count > 0)
                {
                    // The saved address parts are joined with ", " and HTML-encoded as one string.
                    // Empty parts still leave their separators, e.g. "A, , , City, ...".
                    spanAddress.InnerHtml = Server.HtmlEncode(Convert.ToString(dtAddress.Rows[0]["Add1"]) + ", " + Convert.ToString(dtAddress.Rows[0]["Add2"]) + ", " + Convert.ToString(dtAddress.Rows[0]["Add3"]) + ", " + Convert.ToString(dtAddress.Rows[0]["City"]) + ", " + Convert.ToString(dtAddress.Rows[0]["Pin"]) + ", " + Convert.ToString(dtAddress.Rows[0]["State"]) + ", " + Convert.ToString(dtAddress.Rows[0]["Country"]));
                }
                else
                {
                    spanAddress.InnerHtml = Convert.ToString(dtMast.Rows[0]["ADD1"]) + ", " + Convert.ToString(dtMast.Rows[0]["ADD2"]) + ", " + Convert.ToString(dtMast.Rows[0]["ADD3"]) + ", " + Convert.ToString(dtMast.Rows[0]["CITY"]) + ", " + Convert.ToString(dtMast.Rows[0]["PIN"]) + ", " + Convert.ToString(dtMast.Rows[0]["STATECD"]) + ", " + Convert.ToString(dtMast.Rows[0]["COUNTRY"]);
                }

                // Both images start as the placeholder and are replaced only when the stored
                // content is not blank.
                ImgAadhaar.Src = "../eKYC/images/photo-not-available.png";
                ImgLivePhotoCaptured.Src = "../eKYC/images/photo-not-available.png";
                ssDataTable dtPhoto = ssFunctions.getDataTable("REACT_documents", "requestId='" + requestId.Replace("'", "''") + "'", "");
                if (dtPhoto.Rows.Count > 0)
                {
                    // The stored text is turned into bytes with the system default encoding, and
                    // those bytes are Base64-encoded into a data URI.
                    if (!String.IsNullOrEmpty(Convert.ToString(dtPhoto.Rows[0]["photoFileContent"]).Trim()))
                        ImgAadhaar.Src = "data:image/png;base64;base64," + Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(Convert.ToString(dtPhoto.Rows[0]["photoFileContent"])));
                    if (!String.IsNullOrEmpty(Convert.ToString(dtPhoto.Rows[0]["capturePhotoFileContent"]).Trim()))
                        ImgLivePhotoCaptured.Src = "data:image/png;base64;base64," + Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(Convert.ToString(dtPhoto.Rows[0]["capturePhotoFileContent"])));
                }
            }
        }
        protected void btnContinueClick_Click(object sender, EventArgs e)
        {
            Response.Redirect("ConfirmDetails.aspx");
            return;
        }
    }
}
