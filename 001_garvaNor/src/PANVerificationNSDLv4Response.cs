/*
 * Turns one JSON reply from the verification service into read-only properties, with a readable
 * description beside each code. The constructor does all the work: it either stores the given text
 * as an error message, or it parses the reply, reads the top-level code and then walks every
 * record in outputData. The static lookup methods map codes to text and return an empty string for
 * any code they do not list. An exception anywhere during parsing sets isError and keeps the raw
 * reply as the message.
 */
using System;

namespace garvaNor
{
    public class PANVerificationNSDLv4Response
    {
        /// <summary>
        /// These constants are for callers to compare against responseCode, panStatus and
        /// seedingstatus; nothing inside this class reads them.
        /// </summary>
        public const string statusSuccess = "1";
        public const string existingAndValid = "E";
        public const string OperativePAN = "Y";
        public const string InoperativePAN = "R";
        public const string ForAllNonIndividualPANs = "NA";
	
        public string responseCode { get { return _responseCode; } }
        public string responseCodeDescr { get { return _responseCodeDescr; } }
        public string pan { get { return _pan; } }
        public string panStatus { get { return _panStatus; } }
        public string panStatusDescr { get { return _panStatusDescr; } }
        /// <summary>
        /// Each match flag is true only when the stored value is exactly "Y". An empty value, which
        /// is what an error reply leaves, or any other value gives false.
        /// </summary>
        public bool nameMatched { get { return (_name == "Y"); } }
        public bool fatherNameMatched { get { return (_fatherName == "Y"); } }
        public bool dobMatched { get { return (_dob == "Y"); } }
        public string seedingstatus { get { return _seedingstatus; } }
        public string seedingstatusDescr { get { return _seedingstatusDescr; } }
        public bool isError { get { return _isError; } }
        public string cErrorMsg { get { return _cErrorMsg; } }
        public string responseData { get { return _responseData; } }

        /// <summary>
        /// outputData keeps the raw text of the records array. recordsCount counts the non-empty
        /// rows read before the loop ended.
        /// </summary>
        public string outputData { get { return _outputData; } }
        public int recordsCount { get { return _recordsCount; } }

        /// <summary>
        /// Every string starts empty, so a reply built through the error path reads as empty
        /// strings rather than null.
        /// </summary>
        private string _responseCode = "";
        private string _responseCodeDescr = "";
        private string _pan = "";
        private string _panStatus = "";
        private string _panStatusDescr = "";
        private string _name = "";
        private string _fatherName = "";
        private string _dob = "";
        private string _seedingstatus = "";
        private string _seedingstatusDescr = "";
        private bool _isError;
        private string _cErrorMsg = "";
        private string _responseData = "";
        private string _outputData = "";
        private int _recordsCount;

        /// <summary>
        /// When bError is true, data is treated as an error message and no parsing happens.
        /// Otherwise data must be the JSON reply body.
        /// </summary>
        public PANVerificationNSDLv4Response(string data, bool bError = false)
        {
            if (bError)
            {
                _isError = true;
                _cErrorMsg = data;
            }
            else
            {
                _responseData = data;
                try
                {
                    // The result is dynamic, so key lookups and the foreach below bind at run
                    // time. A reply without an outputData key, or a reply that is not a JSON
                    // object, throws and ends up in the catch.
                    dynamic jsonObj = Newtonsoft.Json.JsonConvert.DeserializeObject(_responseData);

                    // Key names must match the reply's casing exactly, because JSON object lookup
                    // by key is case-sensitive.
                    _responseCode = Convert.ToString(jsonObj["response_Code"]);
                    _responseCodeDescr = getResponseCodeDescription(_responseCode);
                    _outputData = Convert.ToString(jsonObj["outputData"]);
                    // The count is reset here so that it reflects only this reply's rows.
                    _recordsCount = 0;
                    // Each row overwrites the same fields, so only the last record's values
                    // survive. For example, with rows for two IDs, pan and panStatus hold the
                    // second ID while recordsCount is 2.
                    foreach (var row in jsonObj["outputData"])
                    {
                        // An empty row leaves the whole constructor, not just the loop, and
                        // isError stays false. With rows [A, "", B], recordsCount is 1 and every
                        // field holds A's values; B is never read.
                        if (String.IsNullOrEmpty(Convert.ToString(row)))
                            return;

                        // The row is counted before its fields are read. If a field read then
                        // throws, that row still adds to recordsCount even though the reply is
                        // marked as an error.
                        _recordsCount++;

                        _pan = Convert.ToString(row["pan"]);
                        _panStatus = Convert.ToString(row["pan_status"]);
                        // Each description is computed right after its code is read, so it always
                        // matches the row currently stored.
                        _panStatusDescr = getPANstatusDescription(_panStatus);
                        _name = Convert.ToString(row["name"]);
                        _fatherName = Convert.ToString(row["fathername"]);
                        _dob = Convert.ToString(row["dob"]);

                        _seedingstatus = Convert.ToString(row["seeding_status"]);
                        _seedingstatusDescr = getSeedingstatusDescription(_seedingstatus);

                    }
                }
                catch (Exception)
                {
                    // Values already stored from earlier rows are not cleared here. Callers should
                    // check isError before trusting pan or the status fields. The raw reply stays
                    // in both cErrorMsg and responseData.
                    _isError = true;
                    _cErrorMsg = data;
                }
            }
        }

        /// <summary>
        /// Returns the code followed by its text, as in "2 - System Error". Matching is exact
        /// string equality, so "02", " 2" or a code not listed, such as "7", returns an empty
        /// string. The codes are distinct, so at most one branch sets ret.
        /// </summary>
        public static string getResponseCodeDescription(string ResponseCode)
        {
            string ret = "";

            if (ResponseCode == "1")
                ret = "1 - Success";

            if (ResponseCode == "2")
                ret = "2 - System Error";

            if (ResponseCode == "3")
                ret = "3 - Authentication Failure";

            if (ResponseCode == "4")
                ret = "4 - User not authorized";

            if (ResponseCode == "5")
                ret = "5 - No PANs Entered or Number of PANs exceeds the limit (5)";

            if (ResponseCode == "6")
                ret = "6 - User validity has expired";

            if (ResponseCode == "8")
                ret = "8 - Not enough balance";

            if (ResponseCode == "9")
                ret = "9 - Not an HTTPs request";

            if (ResponseCode == "10")
                ret = "10 - POST method not used";

            if (ResponseCode == "11")
                ret = "11 - SLAB_CHANGE_RUNNING";

            if (ResponseCode == "12")
                ret = "12 - Invalid version number entered";

            if (ResponseCode == "15")
                ret = "15 - User ID not sent in Input request and only PAN sent";

            if (ResponseCode == "16")
                ret = "16 - Certificate Revocation List issued by the Certifying Authorities is expired";

            if (ResponseCode == "17")
                ret = "17 - User id Deactivated";

            if (ResponseCode == "18")
                ret = "18 - User ID does not present in database or Wrong certificate used or User ID is great-er than 12 character or Contains special characters";

            if (ResponseCode == "19")
                ret = "19 - Signature sent in input request is blank";

            if (ResponseCode == "20")
                ret = "20 - Body of the Request is blank or Input data is not received";

            if (ResponseCode == "21")
                ret = "21 - User ID is blank in Header Input request";

            if (ResponseCode == "22")
                ret = "22 - PAN Number is more than 10 characters or Value is Null or Contains special characters";

            if (ResponseCode == "23")
                ret = "23 - System Failure or common error message for request";

            if (ResponseCode == "24")
                ret = "24 - Duplicate Transaction ID entered";

            if (ResponseCode == "25")
                ret = "25 - Parse Exception in JSON";

            if (ResponseCode == "26")
                ret = "26 - Records Count Passed from the header value is not matched with the Records Count present in the JSON Input Array.";

            if (ResponseCode == "27")
                ret = "27 - Name of Pan holder/Name on card is greater than 85 character or Value is null or contains ~ ^ special characters";

            if (ResponseCode == "28")
                ret = "28 - Father is greater than 75 character or Value is Null or contains ~ ^ special charac-ters";

            if (ResponseCode == "29")
                ret = "29 - Date of Birth format is incorrect it should be separated with slash (/) and in format of (DD/MM/YYYY) or Value is Null";

            if (ResponseCode == "30")
                ret = "30 - Request Time is greater than 30 characters or Value is Null or Invalid format";

            if (ResponseCode == "31")
                ret = "31 - Transaction ID is greater than 50 characters or Value is Null";

            if (ResponseCode == "32")
                ret = "32 - Record count is blank or Record count contains alphabets or special characters";

            if (ResponseCode == "33")
                ret = "33 - Request Time is could not be future date/time and not within the last half an hour";


            return ret;
        }

        /// <summary>
        /// The status match is exact and case-sensitive. The two-letter codes starting with E are
        /// separate statuses, so a caller comparing against the constant existingAndValid ("E")
        /// will not match "EA" or "ED", even though those also describe an existing, valid ID.
        /// </summary>
        public static string getPANstatusDescription(string cPANstatus)
        {
            string ret = "";

            if (cPANstatus == "E")
                ret = "EXISTING AND VALID";

            if (cPANstatus == "F")
                ret = "Marked as Fake";

            if (cPANstatus == "X")
                ret = "Marked as Deactivated";

            if (cPANstatus == "D")
                ret = "Deleted";

            if (cPANstatus == "N")
                ret = "Record Not Found in ITD Database/Invalid PAN";

            if (cPANstatus == "EA")
                ret = "Existing and Valid but event marked as 'Amalgamation' in ITD database";

            if (cPANstatus == "EC")
                ret = "Existing and Valid but event marked as 'Acquisition' in ITD database";

            if (cPANstatus == "ED")
                ret = "Existing and Valid but event marked as 'Death' in ITD database";

            if (cPANstatus == "EI")
                ret = "Existing and Valid but event marked as 'Dissolution' in ITD database";

            if (cPANstatus == "EL")
                ret = "Existing and Valid but event marked as 'Liquidated' in ITD database";

            if (cPANstatus == "EM")
                ret = "Existing and Valid but event marked as 'Merger' in ITD database";

            if (cPANstatus == "EP")
                ret = "Existing and Valid but event marked as 'Partition' in ITD database";

            if (cPANstatus == "ES")
                ret = "Existing and Valid but event marked as 'Split' in ITD database";

            if (cPANstatus == "EU")
                ret = "Existing and Valid but event marked as 'Under Liquidation' in ITD database";

            return ret;
        }

        /// <summary>
        /// Uses an else-if chain over the same three values held by the OperativePAN,
        /// InoperativePAN and ForAllNonIndividualPANs constants. Any other value, including an
        /// empty one from a record without seeding_status, leaves ret empty.
        /// </summary>
        public static string getSeedingstatusDescription(string SeedingStatus)
        {
            string ret = "";

            if (SeedingStatus == "Y")
                ret = "Y – Operative PAN";
            else if (SeedingStatus == "R")
                ret = "R - Inoperative PAN";
            else if (SeedingStatus == "NA")
                ret = "NA -For all non-Individual PANs";

            // An empty result signals an unrecognised status, and callers can test for that
            // alongside seedingstatus itself.
            return ret;
        }
    }
}
