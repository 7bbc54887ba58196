/*
 * Fills the ##name## placeholders of a Word document opened through Office Interop by running its
 * replaceText macro once for each placeholder. Values come from the first EKYC_REQUESTS row passed
 * in, from hidden fields holding the client timestamp and location, and from queries on
 * EKYC_Address, EKYC_Banks, EKYC_AUTHREP, EKYC_DP, EKYC_SEGMENTS and EKYC_Nominees keyed by the
 * page's ekycId. Booleans become Yes or No, dates are formatted as text, and nominee placeholders
 * carry the nominee number as a suffix. The document must already be open in wordApp with the
 * macro available.
 */
using garvaNor;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.Office.Interop.Word;
using Org.BouncyCastle.X509;
using System.Security.Cryptography.X509Certificates;
using System.Net.Http;
using System.Web.Http;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using Newtonsoft.Json.Converters;
using DocumentFormat.OpenXml.Packaging;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using System.Drawing.Imaging;
using Org.BouncyCastle.Pkcs;
using System.Drawing.Printing;
using System.Data.SqlClient;

namespace Connect_DotNet.eKYC
{
    public partial class eSign : System.Web.UI.Page
    {
        /// <summary>
        /// Application.Run invokes a macro by name with the given arguments, here a placeholder and
        /// its replacement. What the replacement does in the document is defined by replaceText,
        /// not here, so every substitution below depends on that macro.
        /// </summary>
        private static void runReplaceTextMacro(Microsoft.Office.Interop.Word.Application wordApp, object placeholder, object value)
        {
            wordApp.Run("replaceText", placeholder, value);
        }

        /// <summary>
        /// Calls run in the order written. Rows[0] is read directly for the request, address, bank
        /// and authorised-representative tables, so each of them needs a row for the ekycId.
        /// </summary>
        private void replaceWordVariables(Microsoft.Office.Interop.Word.Application wordApp, ssDataTable dtEKYC_REQUESTS) {
            // Today's date comes from the server and is formatted dd/MM/yyyy. The same string
            // later fills the nomination dates.
            string today = Convert.ToDateTime(ssFunctions.GetServerDateTime(true)).ToString("dd/MM/yyyy");
            DataRow request = dtEKYC_REQUESTS.Rows[0];

            runReplaceTextMacro(wordApp, "##Date##", today);
            runReplaceTextMacro(wordApp, "##ekycId##", ekycId);
            // Timestamp, latitude and longitude are taken from hidden fields on the page, so they
            // carry whatever the client set before the postback.
            runReplaceTextMacro(wordApp, "##Timestamp##", hdnTimestamp.Value);
            runReplaceTextMacro(wordApp, "##Latitude##", hdnLatitude.Value);
            runReplaceTextMacro(wordApp, "##Longitude##", hdnLongitude.Value);
            runReplaceTextMacro(wordApp, "##mobile##", Convert.ToString(request["mobile"]).Trim());
            runReplaceTextMacro(wordApp, "##email##", Convert.ToString(request["email"]).Trim());
            runReplaceTextMacro(wordApp, "##pan##", Convert.ToString(request["pan"]).Trim());
            // Only the last four characters of the Aadhaar value are shown, so "123456789012"
            // gives "9012". A value of four characters or fewer is used as it is.
            string aadhaar = Convert.ToString(request["aadhaar"]).Trim();
            runReplaceTextMacro(wordApp, "##lastFourUID##", aadhaar.Length <= 4 ? aadhaar : aadhaar.Substring(aadhaar.Length - 4).Trim());
            runReplaceTextMacro(wordApp, "##title##", Convert.ToString(request["title"]).Trim());
            runReplaceTextMacro(wordApp, "##firstName##", Convert.ToString(request["firstName"]).Trim());
            runReplaceTextMacro(wordApp, "##lastName##", Convert.ToString(request["lastName"]));
            runReplaceTextMacro(wordApp, "##middleName##", Convert.ToString(request["middleName"]).Trim());
            // The full name is built from the untrimmed name parts, and the nomination fields at
            // the end reuse it.
            string fullName = CommonFunctions.getFullName(Convert.ToString(request["firstName"]), Convert.ToString(request["middleName"]), Convert.ToString(request["lastName"]));
            runReplaceTextMacro(wordApp, "##FullName##", fullName);
            runReplaceTextMacro(wordApp, "##Birthdate##", Convert.ToDateTime(request["Birthdate"]).ToString("dd-MM-yyyy"));
            runReplaceTextMacro(wordApp, "##Gender##", eKYCfunctions.getGenderByCode(Convert.ToString(request["Gender"]).Trim()));
            runReplaceTextMacro(wordApp, "##Nationality##", Convert.ToString(request["Nationality"]).Trim());
            // Flag columns go through Convert.ToBoolean, so each must hold a value that converts.
            // DBNull throws InvalidCastException.
            runReplaceTextMacro(wordApp, "##FATCAStatus##", Convert.ToBoolean(request["FATCAStatus"]) ? "Yes" : "No");
            runReplaceTextMacro(wordApp, "##taxResOthCountry##", Convert.ToBoolean(request["taxResOthCountry"]) ? "Yes" : "No");
            runReplaceTextMacro(wordApp, "##TaxResidentCountry##", Convert.ToString(request["TaxResCountry"]).Trim());
            runReplaceTextMacro(wordApp, "##TaxResidentTINNumber##", Convert.ToString(request["TaxResTIN"]).Trim());
            runReplaceTextMacro(wordApp, "##PlaceOfBirth##", Convert.ToString(request["PlaceOfBirth"]).Trim());
            runReplaceTextMacro(wordApp, "##CountryOfBirth##", Convert.ToString(request["CountryOfBirth"]).Trim());
            runReplaceTextMacro(wordApp, "##maritalStatus##", eKYCfunctions.getMaritalStatus(Convert.ToString(request["maritalStatus"]).Trim()));
            runReplaceTextMacro(wordApp, "##fatherFirstName##", Convert.ToString(request["fatherFirstName"]).Trim());
            runReplaceTextMacro(wordApp, "##fatherMiddleName##", Convert.ToString(request["fatherMiddleName"]).Trim());
            runReplaceTextMacro(wordApp, "##fatherLastName##", Convert.ToString(request["fatherLastName"]).Trim());
            // The parts are joined with single spaces, and one pass of Replace removes the double
            // space left by an empty middle name. "A", "", "B" becomes "A  B" and then "A B", and
            // Trim clears any spaces at the ends.
            string fatherFullName = (Convert.ToString(request["fatherFirstName"]).Trim() + " " + Convert.ToString(request["fatherMiddleName"]).Trim() + " " + Convert.ToString(request["fatherLastName"])).Replace("  ", " ").Trim();
            runReplaceTextMacro(wordApp, "##fatherFullName##", fatherFullName);
            runReplaceTextMacro(wordApp, "##motherFirstName##", Convert.ToString(request["motherFirstName"]).Trim());
            runReplaceTextMacro(wordApp, "##motherMiddleName##", Convert.ToString(request["motherMiddleName"]).Trim());
            runReplaceTextMacro(wordApp, "##motherLastName##", Convert.ToString(request["motherLastName"]).Trim());
            string motherFullName = (Convert.ToString(request["motherFirstName"]).Trim() + " " + Convert.ToString(request["motherMiddleName"]).Trim() + " " + Convert.ToString(request["motherLastName"])).Replace("  ", " ").Trim();
            runReplaceTextMacro(wordApp, "##motherFullName##", motherFullName);
            runReplaceTextMacro(wordApp, "##annualIncome##", Convert.ToString(request["annualIncome"]).Trim());
            runReplaceTextMacro(wordApp, "##tradingExperience##", Convert.ToString(request["tradingExperience"]).Trim());
            runReplaceTextMacro(wordApp, "##occupation##", Convert.ToString(request["occupation"]).Trim());
            runReplaceTextMacro(wordApp, "##poltExposed##", Convert.ToBoolean(request["poltExposed"]) ? "Yes" : "No");
            runReplaceTextMacro(wordApp, "##DDPI##", Convert.ToBoolean(request["DDPI"]) ? "Yes" : "No");

            // The permanent address fields come first, followed by the cor_ prefixed
            // correspondence address fields. Both sets come from the same EKYC_Address row.
            ssDataTable dtAddress = ssFunctions.getDataTable("EKYC_Address", "ekycId=@ekycId", new Dictionary<string, object>() { { "@ekycId", ekycId } }, "");
            DataRow address = dtAddress.Rows[0];
            runReplaceTextMacro(wordApp, "##Add1##", Convert.ToString(address["Add1"]).Trim());
            runReplaceTextMacro(wordApp, "##Add2##", Convert.ToString(address["Add2"]).Trim());
            runReplaceTextMacro(wordApp, "##Add3##", Convert.ToString(address["Add3"]).Trim());
            runReplaceTextMacro(wordApp, "##City##", Convert.ToString(address["City"]).Trim());
            runReplaceTextMacro(wordApp, "##Pin##", Convert.ToString(address["Pin"]).Trim());
            runReplaceTextMacro(wordApp, "##State##", Convert.ToString(address["State"]).Trim());
            runReplaceTextMacro(wordApp, "##Country##", Convert.ToString(address["Country"]).Trim());
            runReplaceTextMacro(wordApp, "##cor_Add1##", Convert.ToString(address["cor_Add1"]).Trim());
            runReplaceTextMacro(wordApp, "##cor_Add2##", Convert.ToString(address["cor_Add2"]).Trim());
            runReplaceTextMacro(wordApp, "##cor_Add3##", Convert.ToString(address["cor_Add3"]).Trim());
            runReplaceTextMacro(wordApp, "##cor_City##", Convert.ToString(address["cor_City"]).Trim());
            runReplaceTextMacro(wordApp, "##cor_Pin##", Convert.ToString(address["cor_Pin"]).Trim());
            runReplaceTextMacro(wordApp, "##cor_State##", Convert.ToString(address["cor_State"]).Trim());
            runReplaceTextMacro(wordApp, "##cor_Country##", Convert.ToString(address["cor_Country"]).Trim());

            ssDataTable dtBanks = ssFunctions.getDataTable("EKYC_Banks", "ekycId=@ekycId", new Dictionary<string, object>() { { "@ekycId", ekycId } }, "");
            DataRow bank = dtBanks.Rows[0];
            runReplaceTextMacro(wordApp, "##bank##", Convert.ToString(bank["bank"]).Trim());
            runReplaceTextMacro(wordApp, "##RTGS##", Convert.ToString(bank["RTGS"]).Trim());
            runReplaceTextMacro(wordApp, "##MICR##", Convert.ToString(bank["MICR"]).Trim());
            runReplaceTextMacro(wordApp, "##acName##", Convert.ToString(bank["acName"]).Trim());
            runReplaceTextMacro(wordApp, "##acNo##", Convert.ToString(bank["acNo"]).Trim());

            ssDataTable dtAuthRep = ssFunctions.getDataTable("EKYC_AUTHREP", "ekycId=@ekycId", new Dictionary<string, object>() { { "@ekycId", ekycId } }, "");
            DataRow authRep = dtAuthRep.Rows[0];
            // A representative named Skip means none was given and is shown as NA. The other
            // representative fields are still filled from the same row.
            string authRepName = Convert.ToString(authRep["NAME"]).Trim() == "Skip" ? "NA" : Convert.ToString(authRep["NAME"]).Trim();
            runReplaceTextMacro(wordApp, "##AuthRepName##", authRepName);
            runReplaceTextMacro(wordApp, "##AuthRepRelation##", Convert.ToString(authRep["Relation"]).Trim());
            runReplaceTextMacro(wordApp, "##AuthRepMobile##", Convert.ToString(authRep["Mobile"]).Trim());
            runReplaceTextMacro(wordApp, "##AuthRepEmail##", Convert.ToString(authRep["Email"]).Trim());
            runReplaceTextMacro(wordApp, "##AuthRepAddress##", Convert.ToString(authRep["Address"]).Trim());
            runReplaceTextMacro(wordApp, "##KYCNO##", Convert.ToString(authRep["KYCNO"]).Trim());
            runReplaceTextMacro(wordApp, "##AuthRepFatherSpouseName##", Convert.ToString(authRep["FatherSpouseName"]).Trim());
            runReplaceTextMacro(wordApp, "##AuthRepMotherName##", Convert.ToString(authRep["MotherName"]).Trim());
            // A date of 1900-01-01 is treated as no date of birth and gives an empty value. Any
            // other date is shown as dd-MM-yyyy.
            runReplaceTextMacro(wordApp, "##AuthRepDOB##", Convert.ToDateTime(authRep["DOB"]).ToString("yyyy-MM-dd") == "1900-01-01" ? "" : Convert.ToDateTime(authRep["DOB"]).ToString("dd-MM-yyyy"));
            runReplaceTextMacro(wordApp, "##AuthRepGender##", eKYCfunctions.getGenderByCode(Convert.ToString(authRep["Gender"]).Trim()));
            runReplaceTextMacro(wordApp, "##AuthRepNationality##", Convert.ToString(authRep["Nationality"]).Trim());
            runReplaceTextMacro(wordApp, "##AuthRepPAN##", Convert.ToString(authRep["PAN"]).Trim());
            string authRepAadhaar = Convert.ToString(authRep["AADHAAR"]).Trim();
            runReplaceTextMacro(wordApp, "##AuthRepAADHAAR##", authRepAadhaar);
            runReplaceTextMacro(wordApp, "##AuthRepAADHAARLast4digits##", authRepAadhaar.Length <= 4 ? authRepAadhaar : authRepAadhaar.Substring(authRepAadhaar.Length - 4).Trim());

            // The depository requested for a new account is empty when there is no 'Open' row. The
            // existing account fields below default to NA when there is no 'Existing' row.
            ssDataTable dtOpenDP = ssFunctions.getDataTable("EKYC_DP", "ekycId=@ekycId AND type='Open' ", new Dictionary<string, object>() { { "@ekycId", ekycId } }, "");
            runReplaceTextMacro(wordApp, "##RequestedDepository##", dtOpenDP.Rows.Count > 0 ? Convert.ToString(dtOpenDP.Rows[0]["depository"]).Trim() : "");

            ssDataTable dtExistingDP = ssFunctions.getDataTable("EKYC_DP", "ekycId=@ekycId AND type='Existing'", new Dictionary<string, object>() { { "@ekycId", ekycId } }, "");
            string existingDPName = "NA";
            string existingDPID = "NA";
            string existingClientID = "NA";
            if (dtExistingDP.Rows.Count > 0) {
                existingDPName = Convert.ToString(dtExistingDP.Rows[0]["DPName"]).Trim();
                existingDPID = Convert.ToString(dtExistingDP.Rows[0]["DPID"]).Trim();
                existingClientID = Convert.ToString(dtExistingDP.Rows[0]["ClientID"]).Trim();
            }
            runReplaceTextMacro(wordApp, "##ExistingDPName##", existingDPName);
            runReplaceTextMacro(wordApp, "##ExistingDPID##", existingDPID);
            runReplaceTextMacro(wordApp, "##ExistingClientID##", existingClientID);

            // Every EKYC_SEGMENTS column except ekycId, npk and date (compared case-insensitively)
            // is read as a boolean from the first row, and the names of true columns are joined
            // with ", ". With columns X true, Y false and Z true the string is "X, Z, ", and the
            // regex strips the trailing separator to give "X, Z". With no rows the result is
            // empty.
            string segmentsAdded = "";
            ssDataTable dtSegments = ssFunctions.getDataTable("EKYC_SEGMENTS", "ekycId=@ekycId", new Dictionary<string, object>() { { "@ekycId", ekycId } }, "");
            foreach (DataColumn column in dtSegments.Columns) {
                if (dtSegments.Rows.Count > 0 && column.ColumnName.ToLower() != "ekycId".ToLower() && column.ColumnName.ToLower() != "npk".ToLower() && column.ColumnName.ToLower() != "date".ToLower())
                    segmentsAdded += Convert.ToBoolean(dtSegments.Rows[0][column]) ? column.ColumnName + ", " : "";
            }
            segmentsAdded = Regex.Replace(segmentsAdded, ", $", "");
            runReplaceTextMacro(wordApp, "##SegmentsAdded##", segmentsAdded);

            // nominationOptedOut becomes true if any nominee row has optOut set. After the loop it
            // chooses between the nomination wording and the opt-out wording.
            ssDataTable dtNominees = ssFunctions.getDataTable("EKYC_Nominees", "ekycId=@ekycId", new Dictionary<string, object>() { { "@ekycId", ekycId } }, "");
            bool nominationOptedOut = false;
            foreach (DataRow nominee in dtNominees.Rows) {
                string nomineeNo = Convert.ToString(nominee["nomineeNo"]).Trim();
                bool optOut = Convert.ToBoolean(nominee["optOut"]);
                if (optOut) nominationOptedOut = true;
                string optOutYesNo = optOut ? "Yes" : "No";
                string prefix = Convert.ToString(nominee["prefix"]).Trim();
                string descr = Convert.ToString(nominee["descr"]).Trim();
                // Percent is left empty for a nominee with no name. The same empty-name test, or
                // optOut, also blanks the date of birth, and minorDob repeats that date only for
                // minors.
                string percent = string.IsNullOrEmpty(descr) ? "" : Convert.ToString(nominee["percent"]).Trim();
                string relation = Convert.ToString(nominee["relation"]).Trim();
                string add1 = Convert.ToString(nominee["Add1"]).Trim();
                string add2 = Convert.ToString(nominee["Add2"]).Trim();
                string add3 = Convert.ToString(nominee["Add3"]).Trim();
                string city = Convert.ToString(nominee["City"]).Trim();
                string pin = Convert.ToString(nominee["Pin"]).Trim();
                string state = Convert.ToString(nominee["State"]).Trim();
                string country = Convert.ToString(nominee["Country"]).Trim();
                string mobile = Convert.ToString(nominee["mobile"]).Trim();
                string email = Convert.ToString(nominee["email"]).Trim();
                string idProof = Convert.ToString(nominee["IdProof"]).Trim();
                // A non-empty ID type code is replaced by the Text of the matching getIdType()
                // entry, and an empty code stays empty. The guardian's code below is handled the
                // same way.
                idProof = string.IsNullOrEmpty(idProof) ? "" : eKYCfunctions.getIdType().FindByValue(idProof).Text;
                string idNumber = Convert.ToString(nominee["IdNumber"]).Trim();
                bool isMinor = Convert.ToBoolean(nominee["isMinor"]);
                string minorYesNo = isMinor ? "Yes" : "No";
                string dob = string.IsNullOrEmpty(descr) | optOut ? "" : Convert.ToDateTime(nominee["DOB"]).ToString("dd-MM-yyyy");
                string minorDob = isMinor ? dob : "";
                string gdPrefix = Convert.ToString(nominee["GDprefix"]).Trim();
                string gdDescr = Convert.ToString(nominee["GDdescr"]).Trim();
                string gdRelation = Convert.ToString(nominee["GDrelation"]).Trim();
                string gdAdd1 = Convert.ToString(nominee["GDAdd1"]).Trim();
                string gdAdd2 = Convert.ToString(nominee["GDAdd2"]).Trim();
                string gdAdd3 = Convert.ToString(nominee["GDAdd3"]).Trim();
                string gdCity = Convert.ToString(nominee["GDCity"]).Trim();
                string gdPin = Convert.ToString(nominee["GDPin"]).Trim();
                string gdState = Convert.ToString(nominee["GDState"]).Trim();
                string gdCountry = Convert.ToString(nominee["GDCountry"]).Trim();
                string gdMobile = Convert.ToString(nominee["GDmobile"]).Trim();
                string gdEmail = Convert.ToString(nominee["GDemail"]).Trim();
                string gdIdProof = Convert.ToString(nominee["GDIdProof"]).Trim();
                gdIdProof = string.IsNullOrEmpty(gdIdProof) ? "" : eKYCfunctions.getIdType().FindByValue(gdIdProof).Text;
                string gdIdNumber = Convert.ToString(nominee["GDIdNumber"]).Trim();

                // Placeholder names are built from the nominee number, so nomineeNo "2" fills
                // ##descrNominee2##. If the template has a placeholder for a number with no row,
                // this loop leaves it untouched.
                runReplaceTextMacro(wordApp, "##optOutYesNoNominee" + nomineeNo + "##", optOutYesNo);
                runReplaceTextMacro(wordApp, "##prefixNominee" + nomineeNo + "##", prefix);
                // Nominee 1 with no name is shown as Optout. This runs after percent and dob were
                // computed from the empty name, so those stay empty. It runs before
                // nomineeAddress, which then sees a non-empty name and is built from the address
                // fields.
                if (nomineeNo == "1" && string.IsNullOrEmpty(descr)) descr = "Optout";
                runReplaceTextMacro(wordApp, "##descrNominee" + nomineeNo + "##", descr);
                runReplaceTextMacro(wordApp, "##percentNominee" + nomineeNo + "##", percent);
                runReplaceTextMacro(wordApp, "##relationNominee" + nomineeNo + "##", relation);
                runReplaceTextMacro(wordApp, "##Add1Nominee" + nomineeNo + "##", add1);
                runReplaceTextMacro(wordApp, "##Add2Nominee" + nomineeNo + "##", add2);
                runReplaceTextMacro(wordApp, "##Add3Nominee" + nomineeNo + "##", add3);
                runReplaceTextMacro(wordApp, "##CityNominee" + nomineeNo + "##", city);
                runReplaceTextMacro(wordApp, "##PinNominee" + nomineeNo + "##", pin);
                runReplaceTextMacro(wordApp, "##StateNominee" + nomineeNo + "##", state);
                runReplaceTextMacro(wordApp, "##CountryNominee" + nomineeNo + "##", country);
                // The address starts with Add1 and appends each further non-empty part after ", ".
                // Add1 "A", empty Add2 and Add3, City "C" and Pin "P" give "A, C, P".
                string nomineeAddress = string.IsNullOrEmpty(descr) ? "" : add1 + (string.IsNullOrEmpty(add2) ? "" : ", " + add2) + (string.IsNullOrEmpty(add3) ? "" : ", " + add3) + (string.IsNullOrEmpty(city) ? "" : ", " + city) + (string.IsNullOrEmpty(pin) ? "" : ", " + pin) + (string.IsNullOrEmpty(state) ? "" : ", " + state) + (string.IsNullOrEmpty(country) ? "" : ", " + country);
                runReplaceTextMacro(wordApp, "##AddressNominee" + nomineeNo + "##", nomineeAddress);
                runReplaceTextMacro(wordApp, "##mobileNominee" + nomineeNo + "##", mobile);
                runReplaceTextMacro(wordApp, "##emailNominee" + nomineeNo + "##", email);
                runReplaceTextMacro(wordApp, "##IdProofNominee" + nomineeNo + "##", idProof);
                runReplaceTextMacro(wordApp, "##IdNumberNominee" + nomineeNo + "##", idNumber);
                runReplaceTextMacro(wordApp, "##MinorYesNoNominee" + nomineeNo + "##", minorYesNo);
                runReplaceTextMacro(wordApp, "##DOBNominee" + nomineeNo + "##", dob);
                runReplaceTextMacro(wordApp, "##MinorDOBNominee" + nomineeNo + "##", minorDob);
                runReplaceTextMacro(wordApp, "##GDprefixNominee" + nomineeNo + "##", gdPrefix);
                runReplaceTextMacro(wordApp, "##GDdescrNominee" + nomineeNo + "##", gdDescr);
                runReplaceTextMacro(wordApp, "##GDrelationNominee" + nomineeNo + "##", gdRelation);
                runReplaceTextMacro(wordApp, "##GDAdd1Nominee" + nomineeNo + "##", gdAdd1);
                runReplaceTextMacro(wordApp, "##GDAdd2Nominee" + nomineeNo + "##", gdAdd2);
                runReplaceTextMacro(wordApp, "##GDAdd3Nominee" + nomineeNo + "##", gdAdd3);
                runReplaceTextMacro(wordApp, "##GDCityNominee" + nomineeNo + "##", gdCity);
                runReplaceTextMacro(wordApp, "##GDPinNominee" + nomineeNo + "##", gdPin);
                runReplaceTextMacro(wordApp, "##GDStateNominee" + nomineeNo + "##", gdState);
                runReplaceTextMacro(wordApp, "##GDCountryNominee" + nomineeNo + "##", gdCountry);
                // The guardian address uses the same joining rule but only for minors. For adults
                // it is empty, while the separate GD fields are still filled from whatever the row
                // holds.
                string guardianAddress = !isMinor ? "" : gdAdd1 + (string.IsNullOrEmpty(gdAdd2) ? "" : ", " + gdAdd2) + (string.IsNullOrEmpty(gdAdd3) ? "" : ", " + gdAdd3) + (string.IsNullOrEmpty(gdCity) ? "" : ", " + gdCity) + (string.IsNullOrEmpty(gdPin) ? "" : ", " + gdPin) + (string.IsNullOrEmpty(gdState) ? "" : ", " + gdState) + (string.IsNullOrEmpty(gdCountry) ? "" : ", " + gdCountry);
                runReplaceTextMacro(wordApp, "##GDAddressNominee" + nomineeNo + "##", guardianAddress);
                runReplaceTextMacro(wordApp, "##GDmobileNominee" + nomineeNo + "##", gdMobile);
                runReplaceTextMacro(wordApp, "##GDemailNominee" + nomineeNo + "##", gdEmail);
                runReplaceTextMacro(wordApp, "##GDIdProofNominee" + nomineeNo + "##", gdIdProof);
                runReplaceTextMacro(wordApp, "##GDIdNumberNominee" + nomineeNo + "##", gdIdNumber);
            }

            // After all nominees, either the nomination pair or the opt-out pair gets the full
            // name and today's date, and the other pair is blanked. NominationFullName shows
            // Optout when the nomination was opted out.
            runReplaceTextMacro(wordApp, "##NominationFullName##", nominationOptedOut ? "Optout" : fullName);
            runReplaceTextMacro(wordApp, "##NominationDate##", nominationOptedOut ? "" : today);
            runReplaceTextMacro(wordApp, "##OptoutNominationDate##", nominationOptedOut ? today : "");
            runReplaceTextMacro(wordApp, "##OptoutNominationFullName##", nominationOptedOut ? fullName : "");
        }
    }
}
