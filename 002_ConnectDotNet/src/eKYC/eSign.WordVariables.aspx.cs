/*
 * Fills the placeholder tokens of a Word document body with one e-KYC applicant's data, so that
 * the filled document can be signed. It first reads a company record and formats the current
 * server date. Then it takes values from the request row passed in, and from tables it queries by
 * the page's ekycId: address, bank, authorised representative, depository, segments and nominees.
 * Each value is paired with a "##Name##" token and handed to
 * CommonFunctions.ReplaceTextInWordDocumentBody. Some sections feed later ones. The
 * open-depository choice becomes the default for the existing-depository section, and the nominee
 * loop's opt-out flag, together with the earlier fullName and date, decides the four final
 * nomination tokens.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml.Wordprocessing;
using Org.BouncyCastle.Asn1.Ocsp;
using TalmeDex;
using garvaNor;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Connect_DotNet.eKYC

{
    public partial class eSign : System.Web.UI.Page
    {
        /// <summary>
        /// Receives an already opened document Body and a table whose first row is the applicant's
        /// request. It changes the body in place and returns nothing. Most lookups read Rows[0]
        /// directly, so the request, company, address, bank and authorised-representative tables
        /// each need at least one row. The depository, segment and nominee sections check their row
        /// counts instead.
        /// </summary>
        private void replaceWordVariables(Body body, ssDataTable dtEKYC_REQUESTS)
        {
            // The date is taken from the server, not the client, and is formatted day/month/year
            // with slashes. The same string is reused later for the nomination dates, so every
            // date token filled from it matches.
            string date = Convert.ToDateTime(ssFunctions.GetServerDateTime(true)).ToString("dd/MM/yyyy");
            // Only the first row of the company table matching the fixed filter is used. Its
            // columns supply every broker and company detail below.
            ssDataTable dtCOMPANY = ssFunctions.getDataTable("COLIST", "CO='01'", "");
            var dt = dtCOMPANY.Rows[0];
            string brokername = Convert.ToString(dt["DESCR"]).Trim();
            string add1 = Convert.ToString(dt["ADD1"]).Trim();
            string add2 = Convert.ToString(dt["ADD2"]).Trim();
            string add3 = Convert.ToString(dt["ADD3"]).Trim();
            string city = Convert.ToString(dt["CITY"]).Trim();
            string pincode = Convert.ToString(dt["PIN"]).Trim();
            string statecd = Convert.ToString(dt["Statecd"]).Trim();
            string telno = Convert.ToString(dt["PHONES"]).Trim();
            string email = Convert.ToString(dt["EMAIL"]).Trim();
            string faxno = Convert.ToString(dt["TELEFAX"]).Trim();
            string sebiRegNo = Convert.ToString(dt["SEBI_REG"]).Trim();
            string websiteLink = Convert.ToString(dt["CorpWeb"]).Trim();
            string complAdd1 = Convert.ToString(dt["ComplAdd1"]).Trim();
            string complAdd2 = Convert.ToString(dt["ComplAdd2"]).Trim();
            string complAdd3 = Convert.ToString(dt["ComplAdd3"]).Trim();
            string complCity = Convert.ToString(dt["Complcity"]).Trim();
            string complPincode = Convert.ToString(dt["Complpin"]).Trim();
            string complTelno = Convert.ToString(dt["CCarePhone"]).Trim();
            string complEmail = Convert.ToString(dt["CCareEmail"]).Trim();
            string cin = Convert.ToString(dt["CoCIN"]).Trim();
            string regGstn = Convert.ToString(dt["GSTIN"]).Trim();

            #region Replace Variables

            #region Nominee Document Placeholders

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BrokerName##", brokername);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BrokerCity##", city);
            // The broker address is joined without checking for blanks. With add1 "X", empty add2
            // and add3, city "C", pin "P" and state "S", the result is "X, , , C - P, S".
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BrokerAddress##", add1 + ", " + add2 + ", " + add3 + ", " + city + " - " + pincode + ", " + statecd);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BrokerPhone##", telno);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BrokerFax##", faxno);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BrokerEmail##", email);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BrokerWebsite##", websiteLink);
            // ##Date## receives the server date from above, in dd/MM/yyyy form. Other dates in
            // this method are written as dd-MM-yyyy.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Date##", date);
            // ekycId is a member of the page, not a parameter. The same value is used below as the
            // @ekycId query parameter for every child table.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ekycId##", ekycId);
            // The timestamp, latitude and longitude come from hidden fields on the page. They are
            // written exactly as posted, with no trimming or formatting.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Timestamp##", hdnTimestamp.Value);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Latitude##", hdnLatitude.Value);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Longitude##", hdnLongitude.Value);

            #endregion

            #region Personal Information

            string mobileStat = Convert.ToString(dtEKYC_REQUESTS.Rows[0]["mobileStat"]).Trim();
            string emailStat = Convert.ToString(dtEKYC_REQUESTS.Rows[0]["emailStat"]).Trim();
            // The comparison is exact and case-sensitive. Only the stored value "DigiLocker" gives
            // "DigiLocker"; anything else, including an empty value, becomes "Online KYC".
            string kycMode = Convert.ToString(dtEKYC_REQUESTS.Rows[0]["fetchDataFrom"]).Trim() == "DigiLocker" ? "DigiLocker" : "Online KYC";

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##KYCMode##", kycMode);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##mobile##", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["mobile"]).Trim());
            // The stored mobile and email status values are not written raw. Each is passed
            // through eKYCfunctions.getDependancyActualValue, and that result is what the document
            // shows.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##mobileStat##", eKYCfunctions.getDependancyActualValue(mobileStat));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##email##", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["email"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##emailStat##", eKYCfunctions.getDependancyActualValue(emailStat));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##pan##", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["pan"]).Trim().ToUpper());
            // Keeps at most the last four characters of the trimmed number. For "123456789012" the
            // length 12 is over 4, so Substring(8) gives "9012". A value of four characters or
            // fewer, such as "12", is used whole.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##lastFourUID##", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["aadhaar"]).Trim().Length <= 4 ? Convert.ToString(dtEKYC_REQUESTS.Rows[0]["aadhaar"]).Trim() : Convert.ToString(dtEKYC_REQUESTS.Rows[0]["aadhaar"]).Trim().Substring(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["aadhaar"]).Trim().Length - 4).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##title##", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["title"]).Trim().ToUpper());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##firstName##", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["firstName"]).Trim().ToUpper());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##lastName##", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["lastName"]).Trim().ToUpper());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##middleName##", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["middleName"]).Trim().ToUpper());
            // The full name is built by CommonFunctions.getFullName from the trimmed first, middle
            // and last names, then upper-cased. It is kept in a variable because the nomination
            // tokens at the end of the method reuse it.
            string fullName = CommonFunctions.getFullName(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["firstName"]).Trim(), Convert.ToString(dtEKYC_REQUESTS.Rows[0]["middleName"]).Trim(), Convert.ToString(dtEKYC_REQUESTS.Rows[0]["lastName"]).Trim()).ToUpper();
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##FullName##", fullName);
            // The birth date is converted with Convert.ToDateTime and written as dd-MM-yyyy. This
            // format differs from the slash format used for ##Date##.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Birthdate##", Convert.ToDateTime(dtEKYC_REQUESTS.Rows[0]["Birthdate"]).ToString("dd-MM-yyyy"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Gender##", eKYCfunctions.getGenderByCode(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["Gender"]).Trim()));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Nationality##", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["Nationality"]).Trim());
            // Boolean columns like this one are rendered as the words "Yes" or "No" rather than
            // True/False. The same pattern is used for taxResOthCountry, poltExposed and DDPI.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##FATCAStatus##", Convert.ToBoolean(dtEKYC_REQUESTS.Rows[0]["FATCAStatus"]) ? "Yes" : "No");
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##taxResOthCountry##", Convert.ToBoolean(dtEKYC_REQUESTS.Rows[0]["taxResOthCountry"]) ? "Yes" : "No");
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##TaxResidentCountry##", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["TaxResCountry"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##TaxResidentTINNumber##", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["TaxResTIN"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PlaceOfBirth##", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["PlaceOfBirth"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CountryOfBirth##", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["CountryOfBirth"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##maritalStatus##", eKYCfunctions.getMaritalStatus(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["maritalStatus"]).Trim()));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##fatherFirstName##", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["fatherFirstName"]).Trim().ToUpper());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##fatherMiddleName##", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["fatherMiddleName"]).Trim().ToUpper());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##fatherLastName##", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["fatherLastName"]).Trim().ToUpper());
            // Each of the three name parts is joined with one space, then double spaces are
            // collapsed and the ends trimmed. "RAM", "" and "KUMAR" give "RAM  KUMAR", which
            // becomes "RAM KUMAR". With only a last name, "  KUMAR" becomes " KUMAR" and then
            // "KUMAR".
            var fatherFullName = (Convert.ToString(dtEKYC_REQUESTS.Rows[0]["fatherFirstName"]).Trim() + " " + Convert.ToString(dtEKYC_REQUESTS.Rows[0]["fatherMiddleName"]).Trim() + " " + Convert.ToString(dtEKYC_REQUESTS.Rows[0]["fatherLastName"])).Replace("  ", " ").Trim().ToUpper();
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##fatherFullName##", fatherFullName);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##motherFirstName##", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["motherFirstName"]).Trim().ToUpper());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##motherMiddleName##", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["motherMiddleName"]).Trim().ToUpper());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##motherLastName##", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["motherLastName"]).Trim().ToUpper());
            // Built the same way as the father's full name above: join with spaces, collapse a
            // double space, trim, upper-case.
            var motherFullName = (Convert.ToString(dtEKYC_REQUESTS.Rows[0]["motherFirstName"]).Trim() + " " + Convert.ToString(dtEKYC_REQUESTS.Rows[0]["motherMiddleName"]).Trim() + " " + Convert.ToString(dtEKYC_REQUESTS.Rows[0]["motherLastName"])).Replace("  ", " ").Trim().ToUpper();
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##motherFullName##", motherFullName);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##introducerCode##", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["introducerCode"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##introducerType##", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["introducerType"]).Trim());
            // The income is read as a 64-bit integer. That number is written as is, and also
            // passed to getAnnualIncomeRange so a second token can show the band it falls in.
            long annualIncomeValue = Convert.ToInt64(dtEKYC_REQUESTS.Rows[0]["annualIncome"]);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##annualIncome##", Convert.ToString(annualIncomeValue));
            string annualIncomeRange = eKYCfunctions.getAnnualIncomeRange(annualIncomeValue);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##annualIncomeRange##", Convert.ToString(annualIncomeRange));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##brokerageScheme##", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["brokerageScheme"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##tradingExperience##", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["tradingExperience"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##occupation##", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["occupation"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##poltExposed##", Convert.ToBoolean(dtEKYC_REQUESTS.Rows[0]["poltExposed"]) ? "Yes" : "No");
            // The same poltExposed flag drives two tokens: a Yes/No value above and a full
            // sentence here. A template can therefore use either form.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PoliticallyExposedMsg##", Convert.ToBoolean(dtEKYC_REQUESTS.Rows[0]["poltExposed"]) ? "Politically Exposed Person (PEP)" : "Not a Politically Exposed Person (PEP)");
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##DDPI##", Convert.ToBoolean(dtEKYC_REQUESTS.Rows[0]["DDPI"]) ? "Yes" : "No");
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AccountStatementRequirement##", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["AcntStmntReq"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AnnualReportFlag##", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["annualReportFlag"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SettlementsRunningAccounts##", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["SettlementsRunAcnt"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ActionTakenBySEBI##", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["ActionTakenBySEBI"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ActionBySEBIExplain##", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["ActionBySEBIExplain"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##RelativeHavingAccount##", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["RelativeHavingAccount"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##RelativeName##", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["RelativeName"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##RelativeRelationship##", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["RelativeRelationship"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##RelativeUCC##", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["RelativeUCC"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##InvestFundsFrom##", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["InvestFundsFrom"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BorrowedFundsSources##", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["BorrowedFundsSources"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BorrowedFundsAmount##", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["BorrowedFundsAmount"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##DPAutomaticCredit##", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["DPAutomaticCredit"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##DPInstructPledge##", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["DPInstructPledge"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##DPShareEmailRTA##", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["DPShareEmailRTA"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##DPElectHoldStmnt##", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["DPElectHoldStmnt"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##DPDividendIntrstDirect##", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["DPDividendIntrstDirect"]).Trim());

            #endregion

            #region Addresses

            // Only the first address row for this request is used. It carries both the permanent
            // fields and the cor_-prefixed set, each filled into its own tokens.
            ssDataTable dtEKYC_Address = ssFunctions.getDataTable("EKYC_Address", "ekycId=@ekycId", new Dictionary<string, object> { { "@ekycId", ekycId } }, "");
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Add1##", Convert.ToString(dtEKYC_Address.Rows[0]["Add1"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Add2##", Convert.ToString(dtEKYC_Address.Rows[0]["Add2"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Add3##", Convert.ToString(dtEKYC_Address.Rows[0]["Add3"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##City##", Convert.ToString(dtEKYC_Address.Rows[0]["City"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Pin##", Convert.ToString(dtEKYC_Address.Rows[0]["Pin"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##State##", Convert.ToString(dtEKYC_Address.Rows[0]["State"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Country##", Convert.ToString(dtEKYC_Address.Rows[0]["Country"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##cor_Add1##", Convert.ToString(dtEKYC_Address.Rows[0]["cor_Add1"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##cor_Add2##", Convert.ToString(dtEKYC_Address.Rows[0]["cor_Add2"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##cor_Add3##", Convert.ToString(dtEKYC_Address.Rows[0]["cor_Add3"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##cor_City##", Convert.ToString(dtEKYC_Address.Rows[0]["cor_City"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##cor_Pin##", Convert.ToString(dtEKYC_Address.Rows[0]["cor_Pin"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##cor_State##", Convert.ToString(dtEKYC_Address.Rows[0]["cor_State"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##cor_Country##", Convert.ToString(dtEKYC_Address.Rows[0]["cor_Country"]).Trim());

            #endregion

            #region Bank

            // Only the first bank row is read, so any further bank rows for the request do not
            // appear in the document.
            ssDataTable dtEKYC_Banks = ssFunctions.getDataTable("EKYC_Banks", "ekycId=@ekycId", new Dictionary<string, object> { { "@ekycId", ekycId } }, "");
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##bank##", Convert.ToString(dtEKYC_Banks.Rows[0]["bank"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##RTGS##", Convert.ToString(dtEKYC_Banks.Rows[0]["RTGS"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##MICR##", Convert.ToString(dtEKYC_Banks.Rows[0]["MICR"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##acName##", Convert.ToString(dtEKYC_Banks.Rows[0]["acName"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##acNo##", Convert.ToString(dtEKYC_Banks.Rows[0]["acNo"]).Trim());

            #endregion

            #region Authorized Representative

            ssDataTable dtEKYC_AUTHREP = ssFunctions.getDataTable("EKYC_AUTHREP", "ekycId=@ekycId", new Dictionary<string, object> { { "@ekycId", ekycId } }, "");
            // A stored name of exactly "Skip" is shown as "NA". Any other name is trimmed and
            // upper-cased. The remaining representative fields below are still filled from the
            // same row either way.
            string authRepName = Convert.ToString(dtEKYC_AUTHREP.Rows[0]["NAME"]).Trim() == "Skip"
                ? "NA" : Convert.ToString(dtEKYC_AUTHREP.Rows[0]["NAME"]).Trim().ToUpper();

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepName##", authRepName);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepRelation##", Convert.ToString(dtEKYC_AUTHREP.Rows[0]["Relation"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepMobile##", Convert.ToString(dtEKYC_AUTHREP.Rows[0]["Mobile"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepEmail##", Convert.ToString(dtEKYC_AUTHREP.Rows[0]["Email"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepAddress##", Convert.ToString(dtEKYC_AUTHREP.Rows[0]["Address"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##KYCNO##", Convert.ToString(dtEKYC_AUTHREP.Rows[0]["KYCNO"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepFatherSpouseName##", Convert.ToString(dtEKYC_AUTHREP.Rows[0]["FatherSpouseName"]).Trim().ToUpper());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepMotherName##", Convert.ToString(dtEKYC_AUTHREP.Rows[0]["MotherName"]).Trim().ToUpper());
            // A DOB whose date is 1900-01-01 is written as an empty string. Any other date is
            // written as dd-MM-yyyy.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepDOB##", Convert.ToDateTime(dtEKYC_AUTHREP.Rows[0]["DOB"]).ToString("yyyy-MM-dd") == "1900-01-01" ? "" : Convert.ToDateTime(dtEKYC_AUTHREP.Rows[0]["DOB"]).ToString("dd-MM-yyyy"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepGender##", eKYCfunctions.getGenderByCode(Convert.ToString(dtEKYC_AUTHREP.Rows[0]["Gender"]).Trim()));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepNationality##", Convert.ToString(dtEKYC_AUTHREP.Rows[0]["Nationality"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepPAN##", Convert.ToString(dtEKYC_AUTHREP.Rows[0]["PAN"]).Trim().ToUpper());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepAADHAAR##", Convert.ToString(dtEKYC_AUTHREP.Rows[0]["AADHAAR"]).Trim());
            // The same last-four rule as the applicant's number: for "987654321098" it keeps
            // "1098", and a value of four or fewer characters is kept whole.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepAADHAARLast4digits##", Convert.ToString(dtEKYC_AUTHREP.Rows[0]["AADHAAR"]).Trim().Length <= 4 ? Convert.ToString(dtEKYC_AUTHREP.Rows[0]["AADHAAR"]).Trim() : Convert.ToString(dtEKYC_AUTHREP.Rows[0]["AADHAAR"]).Trim().Substring(Convert.ToString(dtEKYC_AUTHREP.Rows[0]["AADHAAR"]).Trim().Length - 4).Trim());

            #endregion

            #region DP Open

            // Unlike the earlier lookups, this section checks Rows.Count before reading. With no
            // "Open" row, the depository and tariff tokens become empty strings instead of
            // throwing.
            ssDataTable dtEKYC_DP_OPEN = ssFunctions.getDataTable("EKYC_DP", "ekycId=@ekycId AND type='Open' ", new Dictionary<string, object> { { "@ekycId", ekycId } }, "");
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##RequestedDepository##", dtEKYC_DP_OPEN.Rows.Count > 0 ? Convert.ToString(dtEKYC_DP_OPEN.Rows[0]["depository"]).Trim() : "");
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##DPTariffScheme##", dtEKYC_DP_OPEN.Rows.Count > 0 ? Convert.ToString(dtEKYC_DP_OPEN.Rows[0]["dpTariffScheme"]).Trim() : "");
            string openDPPreference = dtEKYC_DP_OPEN.Rows.Count > 0 ? Convert.ToString(dtEKYC_DP_OPEN.Rows[0]["depository"]).Trim() : "";
            // Whether a new depository account was requested depends only on the depository column
            // being non-empty. An "Open" row with a blank depository counts the same as no row.
            bool anyOpenDPAdded = !string.IsNullOrEmpty(openDPPreference);
            // With depository "CDSL" the token reads "Trading & Depository (Both)". With no row or
            // a blank value it reads just "Trading".
            string openTradingDP = anyOpenDPAdded ? "Trading & Depository (Both)" : "Trading";
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##openTradingDP##", openTradingDP);

            #endregion

            #region DP Existing

            ssDataTable dtEKYC_DP_EXISTING = ssFunctions.getDataTable("EKYC_DP", "ekycId=@ekycId AND type='Existing'", new Dictionary<string, object> { { "@ekycId", ekycId } }, "");
            // All three existing-account values start as "NA". They keep that value when the
            // request has no "Existing" row.
            string existingDPName = "NA";
            string existingDPID = "NA";
            string existingClientID = "NA";
            if (dtEKYC_DP_EXISTING.Rows.Count > 0)
            {
                existingDPName = Convert.ToString(dtEKYC_DP_EXISTING.Rows[0]["DPName"]).Trim();
                existingDPID = Convert.ToString(dtEKYC_DP_EXISTING.Rows[0]["DPID"]).Trim();
                existingClientID = Convert.ToString(dtEKYC_DP_EXISTING.Rows[0]["ClientID"]).Trim();
                // The linked depository is inferred from the DPID text. A DPID containing "IN"
                // (case-sensitive) gives "NSDL", and every other DPID gives "CDSL".
                string linkedDP = existingDPID.Contains("IN") ? "NSDL" : "CDSL";
                // The inferred depository is used only when no new account was chosen above. A
                // requested depository always wins over the linked one.
                if (string.IsNullOrEmpty(openDPPreference)) openDPPreference = linkedDP;
            }

            // This token depends on both DP sections, so it is written only after the
            // existing-account lookup has run. It stays empty when neither table has a usable row.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##DPPreference##", openDPPreference);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingDPName##", existingDPName);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingDPID##", existingDPID);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingClientID##", existingClientID);

            #endregion

            #region Segments Added

            string segmentsAdded = "";
            ssDataTable dtEKYC_SEGMENTS = ssFunctions.getDataTable("EKYC_SEGMENTS", "ekycId=@ekycId", new Dictionary<string, object> { { "@ekycId", ekycId } }, "");

            // Every column of the first segment row, apart from the three skipped below, is read
            // as a flag. Each true flag adds the column's own name plus a comma. With columns
            // A=true, B=false and C=true the string becomes "A,C,".
            foreach (DataColumn dc in dtEKYC_SEGMENTS.Columns)
            {
                // Column names are compared in lower case, so ekycId, npk and date are skipped
                // whatever their stored casing. With zero rows the condition fails for every
                // column, and segmentsAdded stays "".
                if (dtEKYC_SEGMENTS.Rows.Count > 0 && dc.ColumnName.ToLower() != "ekycId".ToLower() && dc.ColumnName.ToLower() != "npk".ToLower() && dc.ColumnName.ToLower() != "date".ToLower())
                    segmentsAdded += Convert.ToBoolean(dtEKYC_SEGMENTS.Rows[0][dc]) ? dc.ColumnName + "," : "";
            }

            // ",$" removes only the one trailing comma, turning "A,C," into "A,C". An empty string
            // is left unchanged.
            segmentsAdded = Regex.Replace(segmentsAdded, ",$", "");

            // getRealExchangesWithSegments receives the comma-only form "A,C". It must be called
            // before the next step adds spaces after the commas.
            string ExchangesWithSegments = eKYCfunctions.getRealExchangesWithSegments(segmentsAdded);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExchangesWithSegments##", ExchangesWithSegments);

            // The display form gets a space after each comma: "A,C" becomes "A, C". This form is
            // used only for ##SegmentsAdded##.
            segmentsAdded = segmentsAdded.Replace(",", ", ");
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##SegmentsAdded##", segmentsAdded);
            #endregion

            #region Nominees
            ssDataTable dtEKYC_Nominees = ssFunctions.getDataTable("EKYC_Nominees", "ekycId=@ekycId", new Dictionary<string, object> { { "@ekycId", ekycId } }, "");

            // hasOptout becomes true if any nominee row has optOut set, and it is never reset. One
            // opting-out row decides the four nomination tokens written after the loop.
            bool hasOptout = false;
            foreach (DataRow dr in dtEKYC_Nominees.Rows)
            {
                // The nominee number is built into every token name in this loop. For number "2",
                // the prefix token is "##prefixNominee2##". Tokens for numbers with no row are not
                // touched here.
                string NominationNo = Convert.ToString(dr["nomineeNo"]).Trim();
                bool optOut = Convert.ToBoolean(dr["optOut"]);
                if (optOut) hasOptout = true;
                string optOut_YesNo = optOut ? "Yes" : "No";
                string prefix = Convert.ToString(dr["prefix"]).Trim();
                string descr = Convert.ToString(dr["descr"]).Trim();
                // The percentage is blanked when the nominee has no descr. This test uses descr as
                // read from the row, before the line that may replace it.
                string percent = string.IsNullOrEmpty(descr) ? "" : Convert.ToString(dr["percent"]).Trim();
                string relation = Convert.ToString(dr["relation"]).Trim();
                string Add1 = Convert.ToString(dr["Add1"]).Trim();
                string Add2 = Convert.ToString(dr["Add2"]).Trim();
                string Add3 = Convert.ToString(dr["Add3"]).Trim();
                string City = Convert.ToString(dr["City"]).Trim();
                string Pin = Convert.ToString(dr["Pin"]).Trim();
                string State = Convert.ToString(dr["State"]).Trim();
                string Country = Convert.ToString(dr["Country"]).Trim();
                string mobile = Convert.ToString(dr["mobile"]).Trim();
                string nomineeEmail = Convert.ToString(dr["email"]).Trim();
                string IdProof = Convert.ToString(dr["IdProof"]).Trim();
                // A stored ID-proof code is swapped for the Text of the matching entry from
                // eKYCfunctions.getIdType(). An empty code stays empty and skips the lookup.
                IdProof = string.IsNullOrEmpty(IdProof) ? "" : eKYCfunctions.getIdType().FindByValue(IdProof).Text;
                string IdNumber = Convert.ToString(dr["IdNumber"]).Trim();
                bool isMinor = Convert.ToBoolean(dr["isMinor"]);
                string minor_YesNo = isMinor ? "Yes" : "No";
                // DOB is blank when descr is empty or the row has opted out. Otherwise it is the
                // date written as dd-MM-yyyy. minorDOB repeats it only for a minor, so adult
                // nominees leave that token empty.
                string DOB = string.IsNullOrEmpty(descr) || optOut ? "" : Convert.ToDateTime(dr["DOB"]).ToString("dd-MM-yyyy");
                string minorDOB = isMinor ? DOB : "";
                string GDprefix = Convert.ToString(dr["GDprefix"]).Trim();
                string GDdescr = Convert.ToString(dr["GDdescr"]).Trim();
                string GDrelation = Convert.ToString(dr["GDrelation"]).Trim();
                string GDAdd1 = Convert.ToString(dr["GDAdd1"]).Trim();
                string GDAdd2 = Convert.ToString(dr["GDAdd2"]).Trim();
                string GDAdd3 = Convert.ToString(dr["GDAdd3"]).Trim();
                string GDCity = Convert.ToString(dr["GDCity"]).Trim();
                string GDPin = Convert.ToString(dr["GDPin"]).Trim();
                string GDState = Convert.ToString(dr["GDState"]).Trim();
                string GDCountry = Convert.ToString(dr["GDCountry"]).Trim();
                string GDmobile = Convert.ToString(dr["GDmobile"]).Trim();
                string GDemail = Convert.ToString(dr["GDemail"]).Trim();
                string GDIdProof = Convert.ToString(dr["GDIdProof"]).Trim();
                // The guardian's ID-proof code is mapped to display text the same way as the
                // nominee's, and again an empty code skips the lookup.
                GDIdProof = string.IsNullOrEmpty(GDIdProof) ? "" : eKYCfunctions.getIdType().FindByValue(GDIdProof).Text;
                string GDIdNumber = Convert.ToString(dr["GDIdNumber"]).Trim();

                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##optOutYesNoNominee" + NominationNo + "##", optOut_YesNo);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##prefixNominee" + NominationNo + "##", prefix);
                // For nominee "1" with an empty descr, the expression also assigns "Optout" to
                // descr. That assignment carries forward, so the address built below is no longer
                // skipped for that row. The percent and DOB values were already fixed from the
                // empty descr. For other nominee numbers, descr is written unchanged.
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##descrNominee" + NominationNo + "##", (NominationNo == "1" && string.IsNullOrEmpty(descr)) ? descr = "Optout" : descr);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##percentNominee" + NominationNo + "##", percent);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##relationNominee" + NominationNo + "##", relation);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Add1Nominee" + NominationNo + "##", Add1);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Add2Nominee" + NominationNo + "##", Add2);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Add3Nominee" + NominationNo + "##", Add3);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CityNominee" + NominationNo + "##", City);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PinNominee" + NominationNo + "##", Pin);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##StateNominee" + NominationNo + "##", State);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CountryNominee" + NominationNo + "##", Country);
                // The address is empty when descr is empty. Otherwise it is Add1 followed by ", "
                // and each non-empty later part. Add1 "A", empty Add2 and Add3, City "C" and Pin
                // "P" give "A, C, P". Add1 itself is not checked, so an empty Add1 with Add2 "B"
                // starts ", B".
                var nomineeAddress = string.IsNullOrEmpty(descr) ? "" : Add1 + (string.IsNullOrEmpty(Add2) ? "" : ", " + Add2) + (string.IsNullOrEmpty(Add3) ? "" : ", " + Add3) + (string.IsNullOrEmpty(City) ? "" : ", " + City) + (string.IsNullOrEmpty(Pin) ? "" : ", " + Pin) + (string.IsNullOrEmpty(State) ? "" : ", " + State) + (string.IsNullOrEmpty(Country) ? "" : ", " + Country);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AddressNominee" + NominationNo + "##", nomineeAddress);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##mobileNominee" + NominationNo + "##", mobile);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##emailNominee" + NominationNo + "##", nomineeEmail);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##IdProofNominee" + NominationNo + "##", IdProof);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##IdNumberNominee" + NominationNo + "##", IdNumber);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##MinorYesNoNominee" + NominationNo + "##", minor_YesNo);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##DOBNominee" + NominationNo + "##", DOB);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##MinorDOBNominee" + NominationNo + "##", minorDOB);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##GDprefixNominee" + NominationNo + "##", GDprefix);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##GDdescrNominee" + NominationNo + "##", GDdescr);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##GDrelationNominee" + NominationNo + "##", GDrelation);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##GDAdd1Nominee" + NominationNo + "##", GDAdd1);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##GDAdd2Nominee" + NominationNo + "##", GDAdd2);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##GDAdd3Nominee" + NominationNo + "##", GDAdd3);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##GDCityNominee" + NominationNo + "##", GDCity);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##GDPinNominee" + NominationNo + "##", GDPin);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##GDStateNominee" + NominationNo + "##", GDState);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##GDCountryNominee" + NominationNo + "##", GDCountry);
                // The guardian address is built only for a minor nominee, joined the same way as
                // the nominee address. For an adult it is empty, even though the separate GD
                // fields above are still filled from the row.
                var GDAddress = !isMinor ? "" : GDAdd1 + (string.IsNullOrEmpty(GDAdd2) ? "" : ", " + GDAdd2) + (string.IsNullOrEmpty(GDAdd3) ? "" : ", " + GDAdd3) + (string.IsNullOrEmpty(GDCity) ? "" : ", " + GDCity) + (string.IsNullOrEmpty(GDPin) ? "" : ", " + GDPin) + (string.IsNullOrEmpty(GDState) ? "" : ", " + GDState) + (string.IsNullOrEmpty(GDCountry) ? "" : ", " + GDCountry);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##GDAddressNominee" + NominationNo + "##", GDAddress);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##GDmobileNominee" + NominationNo + "##", GDmobile);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##GDemailNominee" + NominationNo + "##", GDemail);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##GDIdProofNominee" + NominationNo + "##", GDIdProof);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##GDIdNumberNominee" + NominationNo + "##", GDIdNumber);
            }

            #endregion

            // After the loop, hasOptout picks one of two sets. With an opt-out,
            // ##NominationFullName## reads "Optout" and ##NominationDate## is empty. Without one,
            // they get the applicant's full name and the server date.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NominationFullName##", hasOptout ? "Optout" : fullName);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NominationDate##", hasOptout ? "" : date);
            // The opt-out tokens mirror the pair above: they receive the server date and the full
            // name only when some nominee row opted out, and are empty otherwise.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##OptoutNominationDate##", hasOptout ? date : "");
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##OptoutNominationFullName##", hasOptout ? fullName : "");

            #endregion

        }
    }
}
