/*
 * The RSA/AES helpers of the ICICI eCollection exchange (HDFCBankAPIController.ICICIEncryptedFormat, .ICICIDecryption,
 * .Responses), written from their callers: a random 16-character key is RSA-encrypted with the bank's
 * public key, the data AES-CBC-encrypted with that key (also used as IV when none is given).
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Connect_DotNet
{
    /// <summary>
    /// Has no fields, so its instance methods depend only on their arguments.
    /// </summary>
    public class SecurityCryptoController
    {
        /// <summary>
        /// Each of the length random bytes picks a character by modulo 62. All 62 characters are
        /// ASCII, so UTF-8 yields exactly length bytes, which is why a length of 16 gives a 16-byte
        /// AES key.
        /// </summary>
        public static string RandomString(int length)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            byte[] data = new byte[length];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) rng.GetBytes(data);
            StringBuilder sb = new StringBuilder();
            foreach (byte b in data) sb.Append(chars[b % chars.Length]);
            return sb.ToString();
        }

        public string getRSAPublicKeyFromPFX_XML(string pfxPath, string password)
        {
            // Only the public part is exported, via ToXmlString(false); the password is needed
            // just to open the PFX.
            return new X509Certificate2(pfxPath, password).PublicKey.Key.ToXmlString(false);
        }

        public string getRSAPublicKey_XML(string cerPath)
        {
            return new X509Certificate2(cerPath).PublicKey.Key.ToXmlString(false);
        }

        /// <summary>
        /// xmlKey is the XML form that the two getters above return. oaep false means PKCS#1 v1.5
        /// padding, and the ciphertext is returned as Base64.
        /// </summary>
        public string EncryptRSA_FromXmlString(string xmlKey, string data, bool oaep)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(xmlKey);
                return Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(data), oaep));
            }
        }

        /// <summary>
        /// The key must be 16, 24 or 32 UTF-8 bytes and the IV exactly 16, or the setters throw.
        /// With an empty iv the key doubles as the IV, which only works for a 16-byte key. Aes
        /// defaults apply: CBC mode with PKCS7 padding.
        /// </summary>
        public string Encrypt(string key, string plainText, string iv)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(key);
                aes.IV = Encoding.UTF8.GetBytes(string.IsNullOrEmpty(iv) ? key : iv);
                byte[] data = Encoding.UTF8.GetBytes(plainText);
                using (ICryptoTransform enc = aes.CreateEncryptor())
                    return Convert.ToBase64String(enc.TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>
        /// Needs the PFX private key. The padding must match the one used to encrypt, for example
        /// RSAEncryptionPadding.Pkcs1 for output from EncryptRSA_FromXmlString with oaep false.
        /// </summary>
        public byte[] DecryptRSA(string pfxPath, string password, string base64Data, RSAEncryptionPadding padding)
        {
            return new X509Certificate2(pfxPath, password).GetRSAPrivateKey().Decrypt(Convert.FromBase64String(base64Data), padding);
        }

        /// <summary>
        /// Reverses Encrypt when given the same key and IV bytes. A wrong key or IV can throw a
        /// CryptographicException on the padding, or it can yield garbled text.
        /// </summary>
        public static string DecryptStringFromBytes_Aes(string base64Data, byte[] key, byte[] iv)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                aes.IV = iv;
                byte[] data = Convert.FromBase64String(base64Data);
                using (ICryptoTransform dec = aes.CreateDecryptor())
                    return Encoding.UTF8.GetString(dec.TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>The text without its first n characters (the random block put before the data).</summary>
        public static string ignoreBytes(string text, int n)
        {
            // Example: with n 16, a 20-character text returns its last 4 characters, and a text of
            // 16 or fewer characters gives "".
            return text.Length > n ? text.Substring(n) : "";
        }
    }
}
