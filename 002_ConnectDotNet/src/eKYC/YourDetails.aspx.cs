/*
 * Runs the personal-details and email-verification step of an eKYC signup, keyed by the ekycId
 * held in session. Page_Load sends visitors without that id to OpenAccount.aspx, and on first
 * display bindData fills the form from the EKYC_REQUESTS row. The verification button posts back
 * with a hidden field that names the action. "Sent OTP" calls sendOTP, which stores the OTP in
 * both the session and the request row together with the email and names. "Validate OTP" checks
 * the typed code against the session copy before advancing the row's step and redirecting.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Connect_DotNet.eKYC
{
    public partial class YourDetails : System.Web.UI.Page
    {
        /// <summary>
        /// Set from session at the start of every request in Page_Load, so bindData, the click
        /// handler and sendOTP all work on the current visitor's request row.
        /// </summary>
        string ekycId = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            ekycId = Convert.ToString(Session["ekycId"]);
            // Response.Redirect with only a URL ends the response, so the rest of the page does
            // not run when the id is missing.
            if (string.IsNullOrEmpty(ekycId)) Response.Redirect("OpenAccount.aspx");
            if (Page.IsPostBack == false)
            {
                // Runs only on the first request, not on postbacks, so values the user typed and
                // posted back are not overwritten by the stored row.
                bindData();
            }
        }

        private void bindData()
        {
            garvaNor.ssDataTable dtEkycReq = eKYCfunctions.getEkycRequestDt(ekycId);
            // A session id with no matching request row also sends the visitor back to the start
            // page.
            if (dtEkycReq.Rows.Count < 1) Response.Redirect("OpenAccount.aspx");
            eKYCfunctions.bindDependancyDDL(cmbDependancy, false);
            string emailStat = Convert.ToString(dtEkycReq.Rows[0]["emailStat"]).Trim();
            // An empty stored value selects "Self" as the default dependency.
            cmbDependancy.SelectedValue = string.IsNullOrEmpty(emailStat)? "Self" : emailStat;
            txtFirstName.Value = Convert.ToString(dtEkycReq.Rows[0]["firstName"]).Trim().ToUpper();
            txtLastName.Value = Convert.ToString(dtEkycReq.Rows[0]["lastName"]).Trim().ToUpper();
            txtMiddleName.Value = Convert.ToString(dtEkycReq.Rows[0]["middleName"]).Trim().ToUpper();
            txtEmail.Value = Convert.ToString(dtEkycReq.Rows[0]["email"]).Trim();
        }
        protected void btnEmailVerification_Click(object sender, EventArgs e)
        {
            // Names are uppercased before either branch, so the OTP email and the saved row both
            // get the uppercase form.
            txtFirstName.Value = txtFirstName.Value.Trim().ToUpper();
            txtLastName.Value = txtLastName.Value.Trim().ToUpper();
            txtMiddleName.Value = txtMiddleName.Value.Trim().ToUpper();
            if (hdnBtnEmailVerificationClicked.Value == "Sent OTP")
            {
                btnSendEmailOTP.Style.Add("display", "none");
                txtEmailOTP.Style.Add("display", "block");
                divResendValidate.Style.Add("display", "block");
                sendOTP();
                smMsg.InnerHtml = "OTP has been sent successfully to your email id";
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Message", "$('#modalLoading').modal('hide');", true);
            }
            else if (hdnBtnEmailVerificationClicked.Value == "Validate OTP")
            {
                // Re-reads the row by id and the email now in the box. If the email was edited
                // after sendOTP saved the old one, no row matches and the page reloads.
                garvaNor.ssDataTable dtEkycReq = garvaNor.ssFunctions.getDataTable("EKYC_REQUESTS", "ekycId=@ekycId AND email=@email",
                    new Dictionary<string, object> { { "@ekycId",ekycId}, { "@email",txtEmail.Value } }, "");
                if (dtEkycReq.Rows.Count < 1) Response.Redirect(Request.RawUrl);
                string userEnteredOTP = CommonFunctions.getSessionToString(Session["eo5550000000"], false);
                // The session value is the OTP saved by sendOTP. An empty one fails the check even
                // when the box is also empty.
                if (txtEmailOTP.Value != userEnteredOTP || string.IsNullOrEmpty(userEnteredOTP))
                {
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Message", "alertModal('Oops! Problem with OTP', 'Invalid OTP entered!');", true);
                }
                else
                {
                    // Clearing the stored code makes each OTP usable only once.
                    Session["eo5550000000"] = null;
                    // The step moves forward only from "Validated Mobile OTP". Any other step
                    // keeps its value, and the visitor goes to the page for that step.
                    if (Convert.ToString(dtEkycReq.Rows[0]["step"]) == "Validated Mobile OTP")
                    {
                        dtEkycReq.ssReplace("step", "Validated Email OTP");
                        dtEkycReq.ssUpdate();
                        Response.Redirect(eKYCfunctions.getRedirectPage("Validated Email OTP"));
                    }
                    else Response.Redirect(eKYCfunctions.getRedirectPage(Convert.ToString(dtEkycReq.Rows[0]["step"])));
                }
            }
        }
        private void sendOTP()
        {
            string otpNumber = CommonFunctions.GenerateOTP(6);
            // The broker name is read from the colist table in the admin database for company
            // "01". It fills the BrokerName placeholder and starts the email subject.
            string brokerName = ssCon.Db().getSingleFieldParameterized(ssCon.vars().cAdminDbName + "..colist", "descr", "co=@co", new Dictionary<string, object> { { "@co", "01" } });
            string strOTP = eKYCfunctions.replaceTemplateVar(eKYCfunctions.getMsgTemplate("EKYC_OTP", false), "eKycId", ekycId);
            strOTP = eKYCfunctions.replaceTemplateVar(strOTP, "BrokerName", brokerName);
            strOTP = eKYCfunctions.replaceTemplateVar(strOTP, "OTP", otpNumber);
            strOTP = eKYCfunctions.replaceTemplateVar(strOTP, "Name", CommonFunctions.getFullName(txtFirstName.Value.Trim(), txtMiddleName.Value.Trim(), txtLastName.Value.Trim()).ToUpper());

            INIFile objIni = new INIFile("shrdbms_web.ini");
            bool isTestingApp = objIni.Read("KYC", "testingApp") == "Y";
            // With a debugger attached or testingApp=Y in shrdbms_web.ini, no email is sent, and
            // the same test below shows the code in spanDebugOTP instead.
            if (!(System.Diagnostics.Debugger.IsAttached | isTestingApp)) CommonFunctions.sendInstantEmail(brokerName+": One time password(OTP) for Opening new account", strOTP, txtEmail.Value, "");
            garvaNor.ssDataTable dtEkycReq = eKYCfunctions.getEkycRequestDt(ekycId);
            dtEkycReq.ssReplace("email", txtEmail.Value);
            dtEkycReq.ssReplace("emailOTP", otpNumber);

            if (System.Diagnostics.Debugger.IsAttached | isTestingApp)
            {
                spanDebugOTP.Style.Add("display","block");
                spanDebugOTP.InnerHtml = otpNumber;
            }
            // This session copy is the one the Validate OTP branch compares against.
            Session["eo5550000000"] = otpNumber;
            dtEkycReq.ssReplace("firstName", txtFirstName.Value.ToUpper());
            dtEkycReq.ssReplace("middleName", txtMiddleName.Value.ToUpper());
            dtEkycReq.ssReplace("lastName", txtLastName.Value.ToUpper());
            // A single ssUpdate saves the email, OTP and the three uppercased names together.
            dtEkycReq.ssUpdate();
        }
    }
}
