/*
 * Recovers the plaintext JSON of an encrypted request. encryptedKey is RSA-decrypted with PKCS#1
 * padding using a PFX file and password from config, and the resulting bytes become the AES key
 * and IV for encryptedData. An empty encryptedKey returns an empty string, which the caller reads
 * as "not encrypted".
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Http;
using Newtonsoft.Json;
using System.Data.SqlClient;
using Newtonsoft.Json.Linq;
using System.Drawing.Imaging;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace Connect_DotNet.HDFC
{
    public partial class HDFCBankAPIController : ApiController
    {

        private string decryptedICICIdata(dynamic jContent)
        {
            string sEncryptedKey = CommonFunctions.JsonToString(jContent["encryptedKey"]); //Taken from API Request Body
            string sEncryptedData = CommonFunctions.JsonToString(jContent["encryptedData"]);
            string sJson = "";

            if (!String.IsNullOrEmpty(sEncryptedKey))
            {
                string sPFXFileName = CommonFunctions.getWebIniValue("API", "ICICIeColPFX");
                string sPFXPassword = CommonFunctions.getWebIniValue("API", "ICICIeColPFXPWD");
                SecurityCryptoController objSecurityCryptoController = new SecurityCryptoController();
                byte[] byteDecryptedKey = objSecurityCryptoController.DecryptRSA(sPFXFileName, sPFXPassword, sEncryptedKey, RSAEncryptionPadding.Pkcs1);

                // Array.Resize assigns a new array, so resizing one variable leaves the other
                // holding the full decrypted bytes. The IV always ends up as the first 16 bytes.
                var byteDecryptedIV = byteDecryptedKey;

                // Unless the flag is "no" in any case, the key is also cut to 16 bytes, and the
                // same flag later passes the plaintext through ignoreBytes with 16.
                if (CommonFunctions.getWebIniValue("API", "ICICIeCol_IgnoreFirst16Bytes").ToLower() != "no".ToLower())
                {
                    Array.Resize(ref byteDecryptedKey, 16);
                }

                Array.Resize(ref byteDecryptedIV, 16);

                sJson = SecurityCryptoController.DecryptStringFromBytes_Aes(sEncryptedData, byteDecryptedKey, byteDecryptedIV);

                if (CommonFunctions.getWebIniValue("API", "ICICIeCol_IgnoreFirst16Bytes").ToLower() != "no".ToLower())
                {
                    sJson = SecurityCryptoController.ignoreBytes(sJson, 16);
                }
                // This strips any text before the first '{'; for example, "ab{\"x\":1}" becomes
                // "{\"x\":1}".
                sJson = Regex.Replace(sJson, "^[^{]+\\{", "{");
            }

            return sJson;
        }
    }
}
