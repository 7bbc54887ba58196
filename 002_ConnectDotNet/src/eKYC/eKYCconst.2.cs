/*
 * Holds the shared string constants and two small helpers used across the account-opening pages.
 * It covers page file names for redirects, CSS display values, step labels saved in a request's
 * step column, status codes, template and file keys, and notice texts. Pages compare saved step
 * and fetchDataFrom values against these strings with exact equality. The text of a step or
 * process constant is therefore part of the stored data, and editing it stops matching rows that
 * were already saved. One helper joins a title and message with a marker, and the other builds
 * ready HTML.
 */
namespace Connect_DotNet.eKYC
{
    public class eKYCconst
    {
        /// <summary>
        /// PANVerification also redirects to this same file name as a literal in Page_Load and
        /// bindData, so renaming the page means changing those literals as well.
        /// </summary>
        public const string startPage = "OpenAccount.aspx";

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
        /// These values go into an element's inline display style through Style.Add("display",
        /// ...). On the PAN page, displayBlock reveals the alert div and the Continue button, and
        /// displayNone hides the Verify button.
        /// </summary>
        public const string displayNone = "none";

        public const string displayBlock = "block";

        public const string displayInlineBlock = "inline-block";

        public const string sentOTP = "Sent OTP";

        public const string validateOTP = "Validate OTP";

        public const string stepMobileOTPSend = "OTP Send to Mobile";

        public const string stepMobileOTPValidated = "Validated Mobile OTP";

        public const string stepEmailOTPValidated = "Validated Email OTP";

        /// <summary>
        /// The PAN page's hidden field must hold one of these two values when it posts back. The
        /// first runs the checks and verification, and the second saves and moves on. Any other
        /// value sends the user to startPage.
        /// </summary>
        public const string panVerification = "panVerification";

        public const string panVerificationNext = "panVerificationNext";

        /// <summary>
        /// Step labels are saved in the request's step column and compared as exact strings. The
        /// PAN page advances a request to stepPANVerified only when its step equals
        /// stepEmailOTPValidated character for character.
        /// </summary>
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
        /// NSDL checking stays on unless the NSDL_PAN_VERIFICATION setting, trimmed and lowercased,
        /// equals this value lowercased. So " NO " switches it off, while an empty setting leaves
        /// it on.
        /// </summary>
        public const string No = "No";

        public const string PoliticallyExposedPerson = "Politically Exposed Person (PEP)";

        public const string NotPoliticallyExposedPerson = "Not a Politically Exposed Person (PEP)";

        public const string Add = "Add";

        public const string Skip = "Skip";

        public const string NA = "NA";

        /// <summary>
        /// A stored birth date whose yyyy-MM-dd text equals this value counts as not entered.
        /// bindData shows an empty box for 1900-01-01 instead of that date.
        /// </summary>
        public const string defaultEmtyDate = "1900-01-01";

        public const string aadhaarUploadNotes = "If you’re uploading your Aadhaar card, please ensure:<br/>Combine both sides of the Aadhaar card into a single PDF or image file.<br/>Before uploading, mask (block/blacken) the first 8 digits of your Aadhaar number.<br/>Uploading an unmasked Aadhaar card will result in the rejection of your eKYC request.";

        public const string importantNotes = "1. Please ensure that the PDF document(s) to be submitted by you are <b>not password protected</b>. <br>Uploading of password protected PDF file(s) will lead to <b>rejection</b> of your reKYC request.<br><br> 2. Please <b>don't upload corrupted files</b>. This will cause <b>rejection</b> of your reKYC request.";

        /// <summary>
        /// This has the same layout setAlertMsg produces: the title, then "####", then the
        /// importantNotes text.
        /// </summary>
        public const string importantNotesWithTitle = "Important Notes####1. Please ensure that the PDF document(s) to be submitted by you are <b>not password protected</b>. <br>Uploading of password protected PDF file(s) will lead to <b>rejection</b> of your reKYC request.<br><br> 2. Please <b>don't upload corrupted files</b>. This will cause <b>rejection</b> of your reKYC request.";

        public static string setAlertMsg(string title, string msg)
        {
            // For example, ("Error", "Try again") gives "Error####Try again".
            return title + "####" + msg;
        }

        public static string getAlertBoxMsg(string alertTitle, string alertMsg, string alertClass = "success")
        {
            // alertClass becomes a class suffix, so "danger" yields class 'alert alert-danger',
            // and the title is followed by a colon. Title and message are inserted as written, so
            // callers can include tags such as <br/> and <b>.
            return @"<div class='alert alert-" + alertClass + @"'>
                            <strong>" + alertTitle + ":</strong> " + alertMsg + @"
                       </div>";
        }


        public const string loginOTPSessionName = "log35247762118";

        public const string mobileOTPSessionName = "mo2558544425";

        public const string emailOTPSessionName = "eo7008512281";

        /// <summary>
        /// statusSuccess and statusApproved are const, so this array gets their values even though
        /// they are declared further down.
        /// </summary>
        public static string[] statusSuccessArray = new[] { statusSuccess, statusApproved };

        /// <summary>
        /// Status codes are the strings "0" to "3", so they must be compared as text, not as
        /// numbers.
        /// </summary>
        public const string statusPending = "0";

        public const string statusSuccess = "1";

        public const string statusApproved = "2";

        public const string statusRejected = "3";

        /// <summary>
        /// Both values are matched against a request's fetchDataFrom column. DigiLocker sends the
        /// user to pageAadhaarKYC and Manually to pageManuallyProcessing; any other value is routed
        /// by the saved step.
        /// </summary>
        public const string processManually = "Manually";

        public const string processDigiLocker = "DigiLocker";

        public const string AccountOpeningKitTemplate = "EKYC_OPENING_KIT_TEMPLATE";

        public const string AccountOpeningKraTemplate = "EKYC_KRA_FORM_TEMPLATE";

        public const string AccountModificationKitTemplate = "REKYC_MODIFICATION_KIT_TEMPLATE";

        public const string AccountModificationKraTemplate = "REKYC_KRA_FORM_TEMPLATE";

        public const string ReactivationKitTemplate = "REACTIVATION_KIT_TEMPLATE";

        public const string ReactivationKraTemplate = "REACT_KRA_FORM_TEMPLATE";

        public const string nsdlEsignPFXfile = "ESIGNED_CERTIFICATE_FILE";

        /// <summary>
        /// The PAN page passes this key to eKYCfunctions.saveFromExternalFiles to write the NSDL
        /// certificate file to disk before calling NSDL.
        /// </summary>
        public const string nsdlPanVerificationPFXfile = "PAN_CERTIFICATE_FILE";

        public const string templateRekycTermsConditionsFRONTPAGE = "EKYC_TERMS_FRONTPAGE";

        public const string templateEkycOTPeMailSMS = "EKYC_OTP";

        public const string templateEkycTermsConditions = "EKYC_TERMS";

        public const string templateEkycTermsConditionsKRA = "EKYC_TERMS_KRA";

        public const string templateEkycResponseEmail = "EKYC_FORM_SUBMIT_RES";

        public const string templateEkycIPVeMailSMS = "EKYC_IPV_LINK";

        public const string templateEkycPHOTOCAPTUREeMailSMS = "EKYC_PHOTO_CAPTURE";

        //Modify

        public const string templateRekycTwoFactorAutOTPeMailSMS = "TWO_FACTOR_AUT";

        public const string templateRekycOTPeMailSMS = "REKYC_OTP";

        public const string templateRekycTermsConditions = "REKYC_TERMS";

        public const string templateRekycTermsConditionsKRA = "REKYC_TERMS_KRA";

        public const string templateRekycModInstructions = "REKYC_INSTRUCTIONS";

        public const string templateRekycResponseEmail = "REKYC_FORM_SUBMIT_RE";

        public const string templateRekycPHOTOCAPTUREeMailSMS = "REKYC_PHOTO_CAPTURE";

        public const string templateRekycIPVeMailSMS = "REKYC_IPV_LINK";

        //account closure

        public const string templateClosureOTPeMailSMS = "CLOSURE_OTP";

        public const string templateClosureTermsConditions = "CLOSURE_TERMS";

        public const string templateClosureResponseEmail = "CLOSURE_FORM_SUBMIT";

        public const string templateClosureDpForm = "CLOSURE_DP_FORM";

        public const string templateClosureTradingForm = "CLOSURE_TR_FORM";

        public const string templateClosureMainForm = "CLOSURE_MAIN_FORM";

        //Reactivation

        public const string templateReactivationOTPeMailSMS = "REACT_OTP";

        public const string templateReactivationTermsConditions = "REACT_TERMS";

        public const string templateReactivationTermsConditionsKRA = "REACT_TERMS_KRA";

        public const string templateReactivationResponseEmail = "REACT_FORM_SUBMIT_RE";

        public const string templateReactivationPHOTOCAPTUREeMailSMS = "REACT_PHOTO_CAPTURE";
        
        public const string TorriRelCloudeSign_apiKey = "YOUR_CLOUD_ESIGN_API_KEY";
    }
}
