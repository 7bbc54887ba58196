/*
 * Works out where a customer who is changing existing account details should go next. The step
 * constants double as step keys and page base names. The getStepFrom… methods form a chain: each
 * one checks whether a change item belongs to the step after its own and otherwise hands it to the
 * next method down. Given a comma list of requested changes and the current step,
 * getNextStepFromChanges walks this chain and falls back to IPV. redirectToLastPage sends the
 * browser to the saved step's page, and getStepNo turns a step into a progress number.
 */
using System;
using System.Linq;
using System.Web.UI;

namespace Connect_DotNet.eKYC
{
    /// <summary>
    /// Only static members and constants, with no shared state, so pages can call any method in any
    /// order.
    /// </summary>
    public class ReKYCFunctions
    {
        #region KRA Steps

        /// <summary>
        /// Fixed labels for two inactivity periods; they are plain text and play no part in the
        /// step logic below.
        /// </summary>
        public const string inactiveLessThan2Years = "Less than 2 years";
        public const string inactiveMoreThan2Years = "More than 2 years";

        // Order as per steps
        public const string stepConfirmDetails = "ConfirmDetails"; // Confirm Details
        /// <summary>
        /// Each value is also a page base name, because getRedirectPage appends ".aspx" ("contact"
        /// becomes "contact.aspx"). Casing differs between steps, but redirectToLastPage lowercases
        /// both sides before comparing.
        /// </summary>
        public const string stepContact = "contact"; // Notify bound contact
        public const string stepDigiLockerKYC = "DigiLockerKYC"; // DigiLockerKYC
        public const string stepManuallyProcessing = "manuallyProcessing"; // Manually Processing
        public const string stepCapturePhoto = "capturePhoto"; // Capture Photo
        public const string stepProfile = "profile"; // Profile

        public const string stepIncomeProfile = "IncomeProfile"; // Financial Details

        public const string stepTakePhoto = "takePhoto"; // Upload Image
        public const string stepTradingPreference = "TradingPreference"; // Trading Preference
        public const string stepBankDetails = "BankDetails"; // Add Bank
        public const string stepNomination = "Nomination"; // Nomination
        public const string stepDematAccount = "DematAccount"; // Link DP / DDPI for New DP Account
        public const string stepAuthorizedRepresentative = "AuthorizedRepresentative"; // Authorized Representative
        public const string stepIPV = "IPV"; // IPV
        public const string stepUploadDocuments = "uploadDocuments"; // Upload additional documents
        public const string stepeSign = "eSign"; // eSign
        /// <summary>
        /// Unlike the step constants this already carries the extension, so it must not be passed
        /// through getRedirectPage.
        /// </summary>
        public const string pageConfirmDetails = "ConfirmDetails.aspx"; // Confirm Details page

        #endregion

        /// <summary>
        /// Keeps the step's casing and adds only the extension, so "IPV" becomes "IPV.aspx".
        /// </summary>
        public static string getRedirectPage(string step)
        {
            step = step + ".aspx";
            return step;
        }

        /// <summary>
        /// Returns whether a redirect was issued. A true result needs all three conditions checked
        /// below.
        /// </summary>
        public static bool redirectToLastPage(System.Web.HttpResponse Response, string step, string currentpageurl, bool haveExistingInfo = false)
        {
            bool redirect = false;
            step = step.Trim();

            string redirectPage = getRedirectPage(step).ToLower().Trim();
            // The greedy pattern keeps only the text after the last slash, so
            // "/eKYC/ReKYC/IncomeProfile.aspx" gives "incomeprofile.aspx". A URL with no slash is
            // left whole.
            string currentPage = System.Text.RegularExpressions.Regex.Replace(currentpageurl, @"^.+/(.+.aspx$)", "$1").ToLower().Trim();
            // No redirect happens when the user is already on the step's page, when the caller
            // says saved data exists, or when the saved step is eSign.
            redirect = redirectPage != currentPage
                && !haveExistingInfo
                && step != stepeSign;

            // The one-argument Response.Redirect ends the response, so the return below is
            // normally reached only when no redirect happened.
            if (redirect) Response.Redirect(redirectPage);

            return redirect;
        }

        public static bool isFirstStep(string step)
        {
            // A missing step (null or empty) counts as the start of the flow.
            return string.IsNullOrEmpty(step) || step == stepConfirmDetails;
        }

        /// <summary>
        /// Entry point of the chain. Mobile and Email lead to the contact step, and DOB and Address
        /// lead to DigiLocker KYC. Any other item is resolved as if the user were at the take-photo
        /// step. Matching is exact and case-sensitive.
        /// </summary>
        public static string getStepByChangeItem(string changeItem)
        {
            string step = "";
            if (changeItem == "Mobile" || changeItem == "Email")
            {
                step = stepContact;
            }
            else if (changeItem == "DOB" || changeItem == "Address")
            {
                step = stepDigiLockerKYC;
            }
            else
            {
                step = getStepFromTakePhoto(changeItem);
            }
            return step;
        }

        /// <summary>
        /// Each getStepFromX returns the first step after X that handles the item. Here "Income"
        /// gives IncomeProfile, and anything else is passed on down the chain.
        /// </summary>
        public static string getStepFromTakePhoto(string changeItem)
        {
            string step = "";
            if (changeItem == "Income")
            {
                step = stepIncomeProfile;
            }
            else
            {
                step = getStepFromIncomeProfile(changeItem);
            }
            return step;
        }
        public static string getStepFromIncomeProfile(string changeItem)
        {
            string step = "";
            if (changeItem == "Segments")
            {
                step = stepTradingPreference;
            }
            else
            {
                step = getStepFromTradingPreference(changeItem);
            }
            return step;
        }
        public static string getStepFromTradingPreference(string changeItem)
        {
            string step = "";
            if (changeItem == "Bank")
            {
                step = stepBankDetails;
            }
            else
            {
                step = getStepFromBankDetails(changeItem);
            }
            return step;
        }
        public static string getStepFromBankDetails(string changeItem)
        {
            string step = "";
            // Compared with the step constant itself, so the item text must be exactly
            // "Nomination".
            if (changeItem == stepNomination)
            {
                step = stepNomination;
            }
            else
            {
                step = getStepFromNomination(changeItem);
            }
            return step;
        }
        public static string getStepFromNomination(string changeItem)
        {
            string step = "";
            // "DP" and "DDPI" both lead to the demat account step.
            if (changeItem == "DP" || changeItem == "DDPI")
            {
                step = stepDematAccount;
            }
            else
            {
                step = getStepFromDematAccount(changeItem);
            }
            return step;
        }

        /// <summary>
        /// End of the chain. Only "Authorized Representative" matches, and anything else returns an
        /// empty string, which callers treat as no further step.
        /// </summary>
        public static string getStepFromDematAccount(string changeItem)
        {
            string step = "";
            if (changeItem == "Authorized Representative")
            {
                step = stepAuthorizedRepresentative;
            }

            return step;
        }

        /// <summary>
        /// Picks the chain method for the current step and tries each change item in list order.
        /// The first item that yields a step wins, so from IncomeProfile "Bank,Segments" gives
        /// BankDetails while "Segments,Bank" gives TradingPreference.
        /// </summary>
        public static string getNextStepFromChanges(string changes, string currentStep)
        {
            string step = "";
            // Items are not trimmed, so "Bank, DP" gives " DP", which matches nothing.
            foreach (string changeItem in changes.Split(','))
            {
                if (currentStep == stepTakePhoto)
                {
                    step = getStepFromTakePhoto(changeItem);
                }
                else if (currentStep == stepIncomeProfile)
                {
                    step = getStepFromIncomeProfile(changeItem);
                }
                else if (currentStep == stepTradingPreference)
                {
                    step = getStepFromTradingPreference(changeItem);
                }
                else if (currentStep == stepBankDetails)
                {
                    step = getStepFromBankDetails(changeItem);
                }
                else if (currentStep == stepNomination)
                {
                    step = getStepFromNomination(changeItem);
                }
                else if (currentStep == stepDematAccount)
                {
                    step = getStepFromDematAccount(changeItem);
                }

                if (!string.IsNullOrEmpty(step)) { break; }
            }
            // An unknown current step, or changes that need no further step, lead to IPV.
            if (string.IsNullOrEmpty(step)) step = stepIPV;

            return step;
        }

        public static string[] getKRAChanges()
        {
            // A new array is built on each call. These four items are the ones that route to the
            // contact or DigiLocker steps in getStepByChangeItem.
            string[] kraChanges = new string[] { "Mobile", "Email", "Address", "DOB" };

            return kraChanges;
        }

        public static bool isKRA(string value)
        {
            return getKRAChanges().Contains(value);
        }

        public static bool isKRAChanges(string[] changes)
        {
            bool isKRA = false;
            foreach (string changeItem in changes)
            {
                // True as soon as any one item is in the list, matched exactly and
                // case-sensitively.
                isKRA = getKRAChanges().Contains(changeItem);
                if (isKRA) { break; }
            }
            return isKRA;
        }

        public static bool isKRAChanges(string changes)
        {
            // Splits on commas without trimming, so spaces after commas prevent a match.
            return isKRAChanges(changes.Split(','));
        }

        /// <summary>
        /// Manual processing shares number 3 with DigiLocker KYC. Any value not listed, including
        /// null, gives 1.
        /// </summary>
        public static int getStepNo(string step)
        {
            int stepNo = 1;
            if (step == stepConfirmDetails) stepNo = 1;
            if (step == stepContact) stepNo = 2;
            if (step == stepDigiLockerKYC || step == stepManuallyProcessing) stepNo = 3;
            if (step == stepTakePhoto) stepNo = 4;
            if (step == stepIncomeProfile) stepNo = 5;
            if (step == stepTradingPreference) stepNo = 6;
            if (step == stepBankDetails) stepNo = 7;
            if (step == stepNomination) stepNo = 8;
            if (step == stepDematAccount) stepNo = 9;
            if (step == stepAuthorizedRepresentative) stepNo = 10;
            if (step == stepIPV) stepNo = 11;
            if (step == stepUploadDocuments) stepNo = 12;
            if (step == stepeSign) stepNo = 13;

            return stepNo;
        }
    }
}
