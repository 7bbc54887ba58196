 /*
  * Encrypts and decrypts strings with AES in CBC mode with PKCS7 padding, and carries the random
  * IV next to the ciphertext as Base64 URL text joined by a colon. The two encoding helpers turn
  * bytes into the URL-safe Base64 alphabet without padding and back again. Both the key and each
  * payload piece go through them. EncryptString and DecryptString report failure through a (bool,
  * string) tuple instead of throwing. getEncryptDecryptString turns that tuple back into either
  * the plain result text or an InvalidOperationException.
  */
 using System;
using System.Security.Cryptography;
using System.IO;

namespace Connect_DotNet
{
/// <summary>
/// 
/// This class is used for CVL/KRA request and response encryption-decryption  
/// </summary>
public class CVLKRACrypto
    {
        // Base64 URL Encode function
        public static string Base64UrlEncode(byte[] data)
        {
            // Example: bytes that encode to "ab+/cQ==" come out as "ab-_cQ". A 16-byte IV gives 24
            // standard characters, and 22 once the two '=' are trimmed.
            return Convert.ToBase64String(data)
                        .TrimEnd('=')
                        .Replace('+', '-')
                        .Replace('/', '_');
        }
        
        // Base64 URL Decode function
        public static byte[] Base64UrlDecode(string input)
        {
            // Replace URL-safe characters with standard Base64 characters
            string base64 = input.Replace('-', '+').Replace('_', '/');
    
            // Pad the string with '=' to make its length a multiple of 4
            int paddingNeeded = base64.Length % 4;
            // Padding is worked out from the length remainder. A 22-character IV string has
            // remainder 2, so it gets "==" and is back to 24 characters that FromBase64String
            // accepts.
            if (paddingNeeded == 2) base64 += "==";
            else if (paddingNeeded == 3) base64 += "=";
            else if (paddingNeeded == 1) base64 += "===";

            return Convert.FromBase64String(base64);
        }


        /// <summary>
        /// Any exception, including a key whose decoded length is not a valid AES size, comes back
        /// as (false, message) rather than propagating.
        /// </summary>
        public static (bool results, string resultString) EncryptString(string aesKey, string plainText)
        {
            try
            {
                // Decode base64 AES key
                byte[] key = Base64UrlDecode(aesKey.Trim());

                // Generate a random 16-byte IV
                byte[] iv = new byte[16];
                using (var rng = RandomNumberGenerator.Create())
                {
                    // A fresh IV on every call means the same text encrypts differently each time.
                    // The IV travels inside the result so that DecryptString can recover it.
                    rng.GetBytes(iv);
                }

                // Perform AES encryption
                using (Aes aesAlg = Aes.Create())
                {
                    aesAlg.Key = key;
                    aesAlg.IV = iv;
                    aesAlg.Mode = CipherMode.CBC;
                    aesAlg.Padding = PaddingMode.PKCS7;

                    var encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                    byte[] encrypted;
                    using (MemoryStream msEncrypt = new MemoryStream())
                    {
                        using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                        {
                            using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                            {
                                swEncrypt.Write(plainText);
                            }
                        }
                        // The inner usings must close first, because disposing the writer closes
                        // the CryptoStream, which writes the final padded block. Example: 5 bytes
                        // of text become 16 bytes of ciphertext, and exactly 16 bytes become 32.
                        encrypted = msEncrypt.ToArray();
                    }

                    string ivHex = Base64UrlEncode(iv);
                    string encHex = Base64UrlEncode(encrypted);

                    // The colon never occurs in the Base64 URL alphabet, so it splits the result
                    // into exactly two parts.
                    string encryptedText = ivHex + ":" + encHex; // Format: IV:EncryptedText

                    return (true, encryptedText);
                }
            }
            catch (Exception Ex)
            {
                string result = "Exception occurred in EncryptString: " + Ex.Message;
                return (false, result);
            }
        }

        // Function to decrypt AES-encrypted text
        public static (bool results, string resultString) DecryptString(string aesKey, string encryptedText)
        {
            try
            {
                // Split IV and encrypted text
                var parts = encryptedText.Split(':');

                // A missing separator or extra colons are rejected before any decoding happens.
                if (parts.Length != 2)
                {
                    return (false, "Invalid encrypted text format."); //  Unable to Decrypt;
                }

                // Decode base64 AES key, IV & encrypted data
                byte[] key = Base64UrlDecode(aesKey.Trim());
                // The IV must decode to 16 bytes, or setting aesAlg.IV throws and the catch
                // returns false.
                byte[] iv = Base64UrlDecode(parts[0]);
                byte[] encryptedData = Base64UrlDecode(parts[1]);

                // Decrypt the data using AES
                using (Aes aesAlg = Aes.Create())
                {
                    aesAlg.Key = key;
                    aesAlg.IV = iv;
                    aesAlg.Mode = CipherMode.CBC;
                    aesAlg.Padding = PaddingMode.PKCS7;

                    var decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                    using (MemoryStream msDecrypt = new MemoryStream(encryptedData))
                    {
                        using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                        {
                            using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                            {
                                // A wrong key or damaged ciphertext usually fails the PKCS7
                                // padding check here with a CryptographicException, which the
                                // catch reports as false.
                                return (true, srDecrypt.ReadToEnd());
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                return (false, "Exception occurred in DecryptString: " + Ex.Message);
            }
        }

        /// <summary>
        /// When encrypt is false, this takes the decrypt path. A false result on either path
        /// becomes an InvalidOperationException with a fixed message, so the detail held in
        /// resultString is not passed on.
        /// </summary>
        public static string getEncryptDecryptString(string aesKey, string data, bool encrypt = true)
        {
            if (encrypt)
            {
                var encryptedResult = EncryptString(aesKey, data);

                if (!encryptedResult.results)
                {
                    throw new InvalidOperationException("Encryption failed.");
                }

                return $"{encryptedResult.resultString}";
            }
            else
            {

                var decryptedResult = DecryptString(aesKey, data);

                if (!decryptedResult.results)
                {
                    throw new InvalidOperationException("Decryption failed.");
                }

                return $"{decryptedResult.resultString}";
            }

        }


       
    }
}
