/*
 * Builds the encrypted ICICI eCollection reply from a request body that has already been
 * serialized. A fresh 16-character key is RSA-encrypted with the public key of the configured PFX,
 * and the body is AES-encrypted with that same key. The key is put in front of the body unless
 * either of two INI flags is "no".
 */
using Connect_DotNet.HDFC;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Web.Http;
using System.Web.Script.Serialization;

namespace Connect_DotNet.HDFC
{
    public partial class HDFCBankAPIController : ApiController
    {

        private HttpResponseMessage getICICIeCollectionEncryptedFormat(dynamic jContent)
        {
            string encRespFromICICI = Convert.ToString(jContent);

            // The key is made of 16 ASCII characters, so it is also 16 UTF-8 bytes, which gives an
            // AES-128 key. Because Encrypt below gets an empty IV, the same key serves as the IV
            // too.
            string encSymFormRandom = SecurityCryptoController.RandomString(16);

            SecurityCryptoController objSCCRSA = new SecurityCryptoController();

            string encPFXFileName = CommonFunctions.getWebIniValue("API", "ICICIeColPFX");
            string PFXPWD = CommonFunctions.getWebIniValue("API", "ICICIeColPFXPWD");

            string pubKeyCert = objSCCRSA.getRSAPublicKeyFromPFX_XML(encPFXFileName, PFXPWD);

            string encSymFormRandomrsa = objSCCRSA.EncryptRSA_FromXmlString(pubKeyCert, encSymFormRandom, false);

            // The random key is prefixed only when neither INI value equals "no" (in any case).
            // For example, key K and body B become KB.
            encRespFromICICI = (CommonFunctions.getWebIniValue("API", "ICICIeCol_EncResAddFirst16Bytes").ToLower() == "no".ToLower() ||
                          CommonFunctions.getWebIniValue("API", "ICICIeCol_IgnoreFirst16Bytes").ToLower() == "no".ToLower()) ?
                          encRespFromICICI : (encSymFormRandom + encRespFromICICI);

            string encSymFormRandomrsa256 = objSCCRSA.Encrypt(encSymFormRandom, encRespFromICICI, "");

            // clientCode and sequenceNo are always sent empty.
            var qRContent = new
            {
                clientCode = "", operation = "ECollection", key = encSymFormRandomrsa, encData = encSymFormRandomrsa256, sequenceNo = ""
            };

            return Request.CreateResponse(HttpStatusCode.OK, qRContent, JsonMediaTypeFormatter.DefaultMediaType);
        }
    }
}
