/*
 * Redirects every load and every request-button click to ConfirmDetails.aspx. The sendOTP helper
 * generates separate mobile and email OTPs and fills the REACT_OTP SMS and email templates with
 * the broker name, name, session sub-code and user name. It sends both messages, keeps the OTPs in
 * session state and clears the OTP text boxes.
 */
using System;
using System.Threading;
using garvaNor;

namespace Connect_DotNet.ReActivation
{
    public partial class contact : commonPageClass
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            Response.Redirect("ConfirmDetails.aspx");
        }
        protected void btnRequest_Click(object sender, EventArgs e)
        {
            Response.Redirect("ConfirmDetails.aspx");
        }

        /// <summary>
        /// A null name throws on Trim.
        /// </summary>
        private void sendOTP(string name, string mobile, string email)
        {
            name = name.Trim().ToUpper(); ;
            //get requestid-OTP content
            string requestID = string.Empty;


            string currentTime = ssFunctions.GetServerDateTime(false);
            //Generate Mobile OTP
            string mobileOTP = CommonFunctions.GenerateOTP(6);

            //If thread.sleep(1) then 2nd otp is repeat
            Thread.Sleep(500);

            //Generate Email OTP
            string emailOtp = CommonFunctions.GenerateOTP(6);

            // Reads the broker description from the admin database's colist row with co='01',
            // which is used in both templates and the email subject.
            string broker = ssCon.Db().GetSingleField(ssCon.vars().cAdminDbName + "..colist", "descr", "co='01'").Trim();


            // requestID is empty here, so the requestId placeholder is replaced with an empty
            // string.
            string templateSMS = eKYC.eKYCfunctions.replaceTemplateVar(eKYC.eKYCfunctions.getMsgTemplate("REACT_OTP", true), "requestId", requestID);
            templateSMS = eKYC.eKYCfunctions.replaceTemplateVar(templateSMS, "BrokerName", broker);
            templateSMS = eKYC.eKYCfunctions.replaceTemplateVar(templateSMS, "OTP", mobileOTP);
            templateSMS = eKYC.eKYCfunctions.replaceTemplateVar(templateSMS, "Name", name);
            templateSMS = eKYC.eKYCfunctions.replaceTemplateVar(templateSMS, "SUBCD", ssApp.oApp.SessionVars.Subcd);
            templateSMS = eKYC.eKYCfunctions.replaceTemplateVar(templateSMS, "UCC", ssApp.oApp.SessionVars.UserName);

            // The DLT ID is sent with the SMS; the email path does not use it.
            string TemplateDLTCID = eKYC.eKYCfunctions.getSMSTemplateDLTCID("REACT_OTP");

            CommonFunctions.sendInstantSMS(mobile, templateSMS, TemplateDLTCID);


            string templateEmail = eKYC.eKYCfunctions.replaceTemplateVar(eKYC.eKYCfunctions.getMsgTemplate("REACT_OTP", false), "requestId", requestID);
            templateEmail = eKYC.eKYCfunctions.replaceTemplateVar(templateEmail, "BrokerName", broker);
            templateEmail = eKYC.eKYCfunctions.replaceTemplateVar(templateEmail, "OTP", emailOtp);
            templateEmail = eKYC.eKYCfunctions.replaceTemplateVar(templateEmail, "Name", name);
            templateEmail = eKYC.eKYCfunctions.replaceTemplateVar(templateEmail, "SUBCD", ssApp.oApp.SessionVars.Subcd);
            templateEmail = eKYC.eKYCfunctions.replaceTemplateVar(templateEmail, "UCC", ssApp.oApp.SessionVars.UserName);
            // The subject starts with the broker name.
            CommonFunctions.sendInstantEmail(broker + ": One time password(OTP) for Reactivation your account", templateEmail, email, "");



            //show it on screen
            if (System.Diagnostics.Debugger.IsAttached)
            {
                spanDebugOTP.Style.Add("display", "block");
                spanDebugOTP.InnerHtml = "Mobile OTP: " + mobileOTP + " Email OTP: " + emailOtp;
            }



            // The session keys are fixed literal strings, so any code that reads these OTPs must
            // build exactly the same keys.
            Session["mo" + "2558544425"] = mobileOTP;
            Session["eo" + "7008512281"] = emailOtp;

            //reset textbox
            txtMobileOTP.Value = "";
            txtEmailOTP.Value = "";
        }
    }
}
