/*
 * Holds the fixed strings the eKYC pages share: page file names to redirect to, step labels stored
 * in and compared against a request's step column, and CSS display values. It also holds
 * hidden-field action values, status codes, data-source names, and template and file keys. Two
 * static helpers build alert text, one as a title####message pair and one as an HTML alert box.
 */
namespace Connect_DotNet.eKYC
{
    public class eKYCconst
    {
        /// <summary>
        /// Entry page: PANVerification redirects here when the session has no request id or the
        /// hidden action value is unknown.
        /// </summary>
        public const string startPage = "OpenAccount.aspx";
        /// <summary>
        /// Names the same file as pageAadhaarKYC; PANVerification uses this name for
        /// DigiLocker-sourced requests.
        /// </summary>
        public const string pageOpenAccount = "aadhaarKYC.aspx";
        public const string pageYourDetails = "YourDetails.aspx";
        public const string pagePANVerification = "PANVerification.aspx";
        public const string pageSelectSegments = "selectSegments.aspx";
        public const string pageAadhaarKYC = "aadhaarKYC.aspx";
        public const string pageManuallyProcessing = "manuallyProcessing.aspx";
        public const string pageProfile = "profile.aspx";
        public const string pageAddBank = "addBank.aspx";
        public const string pageNomination = "Nomination.aspx";
        public const string pageDematAccount = "dematAccount.aspx";
        public const string pageAuthRepresentative = "authRepresentative.aspx";
        public const string pageIPV = "IPV.aspx";
        public const string pageUploadDocuments = "uploadDocuments.aspx";
        public const string pageeSign = "eSign.aspx";
        public const string pageCapturePhoto = "capturePhoto.aspx";


        /// <summary>
        /// Values passed to Style.Add("display", …) to show or hide controls.
        /// </summary>
        public const string displayNone = "none";
        public const string displayBlock = "block";
        public const string displayInlineBlock = "inline-block";

        public const string sentOTP = "Sent OTP";
        public const string validateOTP = "Validate OTP";


        /// <summary>
        /// Step labels are saved as they stand in the request's step column, compared with exact
        /// string equality and passed to getStepNo for ordering. Changing a value therefore no
        /// longer matches stored requests that carry the old text.
        /// </summary>
        public const string stepMobileOTPSend = "OTP Send to Mobile";
        public const string stepMobileOTPValidated = "Validated Mobile OTP";
        public const string stepEmailOTPValidated = "Validated Email OTP";
        /// <summary>
        /// These two are not steps but the action values read from the PAN page's hidden field,
        /// choosing between verifying and confirming.
        /// </summary>
        public const string panVerification = "panVerification";
        public const string panVerificationNext = "panVerificationNext";
        public const string stepPANVerified = "PAN verified";
        public const string stepSegmentsUpdated = "Segments updated";
        public const string stepAadhaarKYC = "Aadhaar KYC";
        public const string stepPhotoCaptured = "Photo Captured";
        public const string stepProfile = "Profile";
        public const string stepAddedBank = "Added Bank";
        public const string stepNomination = "Nomination";
        public const string stepDematAccount = "Demat Account";
        public const string stepAuthorizedRepresentative = "Authorized Representative";

        public const string stepIPV = "IPV";
        public const string stepUploadDocuments = "Upload documents";

        public const string Yes = "Yes";
        /// <summary>
        /// Compared case-insensitively with the NSDL_PAN_VERIFICATION setting to switch the PAN
        /// service check off.
        /// </summary>
        public const string No = "No";

        public const string PoliticallyExposedPerson = "Politically Exposed Person (PEP)";
        public const string NotPoliticallyExposedPerson = "Not a Politically Exposed Person (PEP)";


        public const string Add = "Add";
        public const string Skip = "Skip";
        public const string NA = "NA";


        /// <summary>
        /// Text form of the placeholder birth date. A stored date that formats as yyyy-MM-dd to
        /// this value is shown as an empty box.
        /// </summary>
        public const string defaultEmtyDate = "1900-01-01";


        public const string aadhaarUploadNotes = "If you’re uploading your Aadhaar card, please ensure:<br/>Combine both sides of the Aadhaar card into a single PDF or image file.<br/>Before uploading, mask (block/blacken) the first 8 digits of your Aadhaar number.<br/>Uploading an unmasked Aadhaar card will result in the rejection of your eKYC request.";
        public const string importantNotes = "1. Please ensure that the PDF document(s) to be submitted by you are <b>not password protected</b>. <br>Uploading of password protected PDF file(s) will lead to <b>rejection</b> of your reKYC request.<br><br> 2. Please <b>don't upload corrupted files</b>. This will cause <b>rejection</b> of your reKYC request.";
        /// <summary>
        /// Title and body joined by the #### marker, the same layout that setAlertMsg produces.
        /// </summary>
        public const string importantNotesWithTitle = "Important Notes####1. Please ensure that the PDF document(s) to be submitted by you are <b>not password protected</b>. <br>Uploading of password protected PDF file(s) will lead to <b>rejection</b> of your reKYC request.<br><br> 2. Please <b>don't upload corrupted files</b>. This will cause <b>rejection</b> of your reKYC request.";
    

        public const string loginOTPSessionName = "log35247762118";
        public const string mobileOTPSessionName = "mo2558544425";
        public const string emailOTPSessionName = "eo7008512281";

        
        /// <summary>
        /// Status codes are strings; statusSuccessArray groups the success and approved codes
        /// together.
        /// </summary>
        public const string statusPending = "0";
        public const string statusSuccess = "1";
        public const string statusApproved = "2";
        public const string statusRejected = "3";
        public static string[] statusSuccessArray = new string[] { statusSuccess, statusApproved };

        /// <summary>
        /// Compared against the request's fetchDataFrom column to choose the page that follows PAN
        /// verification.
        /// </summary>
        public const string processManually = "Manually";
        public const string processDigiLocker = "DigiLocker";
        
        /// <summary>
        /// Document template keys, paired as a kit template and a KRA form template for each of
        /// opening, modification and reactivation.
        /// </summary>
        public const string AccountOpeningKitTemplate = "EKYC_OPENING_KIT_TEMPLATE";
        public const string AccountOpeningKraTemplate = "EKYC_KRA_FORM_TEMPLATE";
        public const string AccountModificationKitTemplate = "REKYC_MODIFICATION_KIT_TEMPLATE";
        public const string AccountModificationKraTemplate = "REKYC_KRA_FORM_TEMPLATE";
        public const string ReactivationKitTemplate = "REACTIVATION_KIT_TEMPLATE";
        public const string ReactivationKraTemplate = "REACT_KRA_FORM_TEMPLATE";

        /// <summary>
        /// External-file keys; PANVerification passes nsdlPanVerificationPFXfile to
        /// saveFromExternalFiles to fetch its certificate.
        /// </summary>
        public const string nsdlEsignPFXfile = "ESIGNED_CERTIFICATE_FILE";
        public const string nsdlPanVerificationPFXfile = "PAN_CERTIFICATE_FILE";
        

        public const string templateRekycTermsConditionsFRONTPAGE = "EKYC_TERMS_FRONTPAGE";


        /// <summary>
        /// Message and form template keys, grouped by the prefixes EKYC, REKYC, CLOSURE and REACT.
        /// </summary>
        public const string templateEkycOTPeMailSMS = "EKYC_OTP";
        public const string templateEkycTermsConditions = "EKYC_TERMS";
        public const string templateEkycTermsConditionsKRA = "EKYC_TERMS_KRA";
        public const string templateEkycResponseEmail = "EKYC_FORM_SUBMIT_RES";
        public const string templateEkycIPVeMailSMS = "EKYC_IPV_LINK";
        public const string templateEkycPHOTOCAPTUREeMailSMS = "EKYC_PHOTO_CAPTURE";

        public const string templateRekycTwoFactorAutOTPeMailSMS = "TWO_FACTOR_AUT";
        public const string templateRekycOTPeMailSMS = "REKYC_OTP";
        public const string templateRekycTermsConditions = "REKYC_TERMS";
        public const string templateRekycTermsConditionsKRA = "REKYC_TERMS_KRA";
        public const string templateRekycModInstructions = "REKYC_INSTRUCTIONS";
        public const string templateRekycResponseEmail = "REKYC_FORM_SUBMIT_RE";
        public const string templateRekycPHOTOCAPTUREeMailSMS = "REKYC_PHOTO_CAPTURE";
        public const string templateRekycIPVeMailSMS = "REKYC_IPV_LINK";


        public const string templateClosureOTPeMailSMS = "CLOSURE_OTP";
        public const string templateClosureTermsConditions = "CLOSURE_TERMS";
        public const string templateClosureResponseEmail = "CLOSURE_FORM_SUBMIT";
        public const string templateClosureDpForm = "CLOSURE_DP_FORM";
        public const string templateClosureTradingForm = "CLOSURE_TR_FORM";
        public const string templateClosureMainForm = "CLOSURE_MAIN_FORM";


        public const string templateReactivationOTPeMailSMS = "REACT_OTP";
        public const string templateReactivationTermsConditions = "REACT_TERMS";
        public const string templateReactivationTermsConditionsKRA = "REACT_TERMS_KRA";
        public const string templateReactivationResponseEmail = "REACT_FORM_SUBMIT_RE";
        public const string templateReactivationPHOTOCAPTUREeMailSMS = "REACT_PHOTO_CAPTURE";


        public const string TorriRelCloudeSign_apiKey = "YOUR_ESIGN_API_KEY";


        /// <summary>
        /// Joins title and message with the #### marker, so ('Error', 'Bad PAN') gives
        /// 'Error####Bad PAN'.
        /// </summary>
        public static string setAlertMsg(string title, string msg)
        {
            return title + "####" + msg;
        }

        /// <summary>
        /// Wraps the message in a div whose class is 'alert alert-' plus alertClass, which defaults
        /// to 'success'. The title and message are inserted unencoded, so they may carry markup.
        /// </summary>
        public static string getAlertBoxMsg(string alertTitle, string alertMsg, string alertClass = "success")
        {
            return @"<div class='alert alert-" + alertClass + @"'>
                            <strong>" + alertTitle + @":</strong> " + alertMsg + @"
                       </div>";
        }
    }
}
