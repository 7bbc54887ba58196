/*
 * Static extension helpers with no shared state. They check email and mobile strings by regex,
 * reformat date strings, build SqlDataAdapter commands, test and search strings, and build SQL
 * literal text. The crypto helpers form a round trip: a session key is RSA-encrypted with a
 * certificate's public key and Base64-encoded, and strings are AES-encrypted under that same key.
 * The receiver recovers the key with the private key, using a store lookup by serial number if
 * needed, then decrypts the strings. Signed XML is checked against a certificate's public key.
 */
using System.Linq;
using System.Xml;
using System.Linq.Expressions;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Xml.Serialization;
using System;
using System.Data.SqlClient;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography;
using System.Xml.Schema;

namespace garvaNor
{
    public static class ssExtensions
    {
        /// <summary>True when the table holds a row.</summary>
        public static bool HasRows(this System.Data.DataTable dt)
        {
            return dt.Rows.Count > 0;
        }

        public static bool IsValidEmail(this string cMailId)
        {
            var strRegex = @"^[0-9a-z]+(\.[0-9a-z]+|_[0-9a-z]+)*@([0-9a-z]|[0-9a-z]+(\.[0-9a-z]+|_[0-9a-z]+|-[0-9a-z]+)*)+\.(([a-z]{2}\.[a-z]{2})|[a-z]{2,3})$";
            // Regex.IsMatch throws ArgumentNullException for a null string rather than returning
            // false.
            return Regex.IsMatch(cMailId, strRegex, RegexOptions.IgnoreCase);
        }

        public static bool IsValidMobile(this string cMobile)
        {
            // Allows exactly ten digits, optionally after "+91", with no spaces or dashes.
            // "+919876543210" passes, but the eleven-digit "09876543210" fails.
            var strRegex = @"^(\+91)?[0-9]{10}$";
            return Regex.IsMatch(cMobile, strRegex, RegexOptions.IgnoreCase);
        }

        public static string ToSchDateTime(this string dateTime, CultureInfo cultureInfo = null)
        {
            if (cultureInfo == null)
            {
                cultureInfo = CultureInfo.CurrentCulture;
            }
            // DateTime.Parse throws FormatException on unreadable text. cultureInfo only steers
            // parsing; ToString uses the current culture, so month abbreviations and the AM/PM
            // marker follow it.
            return DateTime.Parse(dateTime, cultureInfo)
                .ToString("dd.MMM.yyyy hh:mm:ss tt");
        }

        public static string ToSchDate(this string dateTime, CultureInfo cultureInfo = null)
        {
            if (cultureInfo == null)
            {
                cultureInfo = CultureInfo.CurrentCulture;
            }
            return DateTime.Parse(dateTime, cultureInfo)
                .ToString("dd.MMM.yyyy");
        }

        public static string ToSchTime(this string dateTime, CultureInfo cultureInfo = null)
        {
            if (cultureInfo == null)
            {
                cultureInfo = CultureInfo.CurrentCulture;
            }
            // "hh" is a 12-hour clock, so "14:07:09" becomes "02:07:09 PM" under an English
            // culture.
            return DateTime.Parse(dateTime, cultureInfo)
                .ToString("hh:mm:ss tt");
        }

        public static void SqlBuildCommands(this SqlDataAdapter oAdapter)
        {
            // The builder derives statements from the adapter's SelectCommand, so that must be set
            // first. Update and delete generation need a key or unique column in the selected
            // data, otherwise they throw InvalidOperationException. The brackets quote column and
            // table names.
            var oSqlCommandBuilder = new SqlCommandBuilder(oAdapter) { QuotePrefix = "[", QuoteSuffix = "]" };

            oAdapter.InsertCommand = oSqlCommandBuilder.GetInsertCommand();
            oAdapter.UpdateCommand = oSqlCommandBuilder.GetUpdateCommand();
            oAdapter.DeleteCommand = oSqlCommandBuilder.GetDeleteCommand();
        }

        public static void SqlBuildCommands(this SqlDataAdapter oAdapter, SqlTransaction oTransaction)
        {
            var oSqlCommandBuilder = new SqlCommandBuilder(oAdapter) { QuotePrefix = "[", QuoteSuffix = "]" };

            // Set before the Get calls, because the builder runs the select command to read
            // schema, and SqlClient rejects a command on a connection with a pending transaction
            // that does not carry it.
            oAdapter.SelectCommand.Transaction = oTransaction;

            oAdapter.InsertCommand = oSqlCommandBuilder.GetInsertCommand();
            oAdapter.InsertCommand.Transaction = oTransaction;

            oAdapter.UpdateCommand = oSqlCommandBuilder.GetUpdateCommand();
            oAdapter.UpdateCommand.Transaction = oTransaction;

            oAdapter.DeleteCommand = oSqlCommandBuilder.GetDeleteCommand();
            oAdapter.DeleteCommand.Transaction = oTransaction;
        }

        public static bool ssEmpty(this string cValue)
        {
            if (cValue != null)
            {
                // Trimming lets whitespace-only text count as empty; null is also reported as
                // empty.
                cValue = cValue.Trim();
            }
            return String.IsNullOrEmpty(cValue);
        }

        public static int ssOccurs(this string cExpressionSearched, string cSearchExpression)
        {
            // The search text is a regex pattern, not a literal, so "a.c" counts "abc". Matches do
            // not overlap: "aaaa" searched for "aa" gives 2.
            return Regex.Matches(cExpressionSearched, cSearchExpression, RegexOptions.IgnoreCase).Count;
        }

        public static bool ssIsOccurs(this string cExpressionSearched, string cSearchExpression)
        {
            return Regex.Matches(cExpressionSearched, cSearchExpression, RegexOptions.IgnoreCase).Count > 0;
        }

        public static bool ssIsCommaList(this string cSearchExpression, string cExpressionSearched, char cDelimiter = ',')
        {
            // Both sides are trimmed and upper-cased, so " b " is found in "a, B ,c". Empty
            // elements such as in "a,,c" make an empty search text match.
            return Array.Exists(cExpressionSearched.ToUpper().Split(cDelimiter),
               element => element.Trim().ToUpper() == cSearchExpression.Trim().ToUpper());
        }

        public static bool ssContains(this string[] stringArray, string stringSearch)
        {
            return stringArray.Contains(stringSearch, StringComparer.InvariantCultureIgnoreCase);
        }

        public static bool ssIsNull(this object variable)
        {
            // Treats DBNull.Value, as read from data rows, the same as null.
            return (variable == null || variable == DBNull.Value);
        }

        public static string ssDateString(this DateTime dateTime)
        {
            // The "-" separators are literal, so only the digits vary, for example "05-03-2024"
            // style text.
            return dateTime.Date.ToString("dd-MM-yyyy", CultureInfo.CurrentCulture);
        }

        public static string ssTimeString(this DateTime dateTime)
        {
            return dateTime.ToString("hh:mm tt", CultureInfo.CurrentCulture);
        }

        public static string ssSqlInString(this string Expression)
        {
            if (Expression != null)
            {
                // Doubling apostrophes keeps them inside the SQL literal: "it's" becomes
                // "'it''s'". A null input yields "''".
                Expression = Expression.Replace("'", "''");
            }
            Expression = "'" + Expression + "'";
            if (Expression.Contains(","))
            {
                // Turns a comma list into quoted items, for example "a,b" becomes "'a','b'".
                // Spaces after commas are kept inside the quotes.
                Expression = Expression.Replace(",", "','");
            }
            return Expression;
        }

        public static string ssEncryptSessionKey(this byte[] bSessionKey, X509Certificate2 oCertificate)
        {
            byte[] bEncryptedData = null;

            using (RSA rsa = oCertificate.GetRSAPublicKey())
            {
                // Uses PKCS#1 v1.5 padding; ssDecryptSessionKey reverses this with the matching
                // private key.
                bEncryptedData = rsa.Encrypt(bSessionKey, RSAEncryptionPadding.Pkcs1);
            }

            return Convert.ToBase64String(bEncryptedData);
        }

        public static string ssEncryptString(this string cToEncrypt, byte[] bKey)
        {
            byte[] bToEncrypt = Encoding.UTF8.GetBytes(cToEncrypt);

            byte[] bEncrypted = null;

            using (var aes = new AesCryptoServiceProvider())
            {
                // The key must be 16, 24 or 32 bytes, or the setter throws. ECB with PKCS7
                // encrypts each 16-byte block separately and always pads, so a 16-byte input gives
                // 32 bytes.
                aes.Key = bKey;
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.PKCS7;

                ICryptoTransform encryptor = aes.CreateEncryptor();

                bEncrypted = encryptor.TransformFinalBlock(bToEncrypt, 0, bToEncrypt.Length);
            }

            return Convert.ToBase64String(bEncrypted);
        }

        /// <summary>
        /// Returns false when the signature does not match, but throws when zero or several
        /// elements named exactly "Signature" exist. A prefixed name such as "ds:Signature" is not
        /// found by this lookup.
        /// </summary>
        public static bool ssVerifySignedXml(this string cResponseXml, X509Certificate2 oCertificate)
        {
            // Create a new XML document.
            XmlDocument oXmlSignedDocument = new XmlDocument()
            {
                // Format the document to ignore white spaces.
                PreserveWhitespace = true
            };

            // Load the passed XML string.
            oXmlSignedDocument.LoadXml(cResponseXml);

            // Create a new Signed XML object.
            SignedXml oSignedXml = new SignedXml(oXmlSignedDocument);

            // Find the Signature node and create a new XmlNodeList object.
            XmlNodeList nodeList = oXmlSignedDocument.GetElementsByTagName("Signature");

            // Throw an exception if no signature was found.
            if (nodeList.Count <= 0)
            {
                throw new Exception("Verification failed: No Signature was found in the document.");
            }

            // Only one signature for the entire XML document
            // is supported.  Throw an exception 
            // if more than one signature was found.
            if (nodeList.Count >= 2)
            {
                throw new Exception("Verification failed: More that one signature was found for the document.");
            }

            // Load the first <signature> node.  
            oSignedXml.LoadXml((XmlElement)nodeList[0]);

            using (RSA rsa = oCertificate.GetRSAPublicKey())
            {
                // Verifies against the certificate's key passed in, not against any key carried in
                // the signature's KeyInfo.
                return oSignedXml.CheckSignature(rsa);
            }
        }

        public static byte[] ssDecryptSessionKey(this string cSessionKey, X509Certificate2 oCertificate, string cCertSerialNo = "")
        {
            byte[] bEncryptedSessionKey = Convert.FromBase64String(cSessionKey);

            byte[] bDecryptedSessionKeyEnc = null;

            // When the given certificate has no private key, the matching one is found by serial
            // number in the default store, which is the current user's personal store. Only
            // certificates that pass validation are returned.
            if (oCertificate.PrivateKey == null)
            {
                if (cCertSerialNo == "")
                    throw new Exception("Certificate serial number not provided.");

                X509Store x509Key = new X509Store();
                x509Key.Open(OpenFlags.ReadOnly);
                X509Certificate2Collection oFound = x509Key.Certificates.Find(X509FindType.FindBySerialNumber, cCertSerialNo, true);
                oCertificate = oFound.Count > 0 ? oFound[0] : null;
                x509Key.Close();

                if (oCertificate == null)
                    throw new Exception("Certificate not installed.");
            }

            using (RSA rsa = oCertificate.GetRSAPrivateKey())
            {
                // Returns the raw session key bytes, meant for ssDecryptString.
                bDecryptedSessionKeyEnc = rsa.Decrypt(bEncryptedSessionKey, RSAEncryptionPadding.Pkcs1);
            }

            return bDecryptedSessionKeyEnc;
        }

        public static string ssDecryptString(this string cToDecrypt, byte[] bKey)
        {
            // Expects the Base64 output of ssEncryptString under the same key. A wrong key or
            // corrupted text usually fails during padding removal with CryptographicException.
            byte[] bToDecrypt = Convert.FromBase64String(cToDecrypt);

            byte[] bDecrypted = null;

            using (var aes = new AesCryptoServiceProvider())
            {
                aes.Key = bKey;
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.PKCS7;

                ICryptoTransform decryptor = aes.CreateDecryptor();

                bDecrypted = decryptor.TransformFinalBlock(bToDecrypt, 0, bToDecrypt.Length);
            }

            return Encoding.UTF8.GetString(bDecrypted);
        }

        public static DateTime ssFirstDayOfMonth(this DateTime value)
        {
            // Keeps the time of day. For example, day 17 gives AddDays(-16), which lands on the
            // 1st.
            return value.AddDays(1 - value.Day);
        }

        public static DateTime ssLastDayOfMonth(this DateTime value)
        {
            // Goes to the 1st, adds a month, then steps back a day, so a day in April yields 30
            // April and February follows leap years.
            return value.AddDays(1 - value.Day).AddMonths(1).AddDays(-1);
        }

        public static string ssToSqlDate(this DateTime value)
        {
            // The invariant culture and 24-hour "HH" make the text independent of locale, for
            // example "'2024-03-05 14:07:09'". Fractional seconds are dropped.
            return "'" + value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
        }
    }
}
