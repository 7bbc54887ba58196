 using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Pkcs;

namespace Connect_DotNet
{
/// <summary>
/// Used for request and response encryption-decryption and for creating and verifying the signature 
/// </summary>
 public class NsdlEpiCrypto
    {
        /// <summary>
        /// Encrypts the provided plain text using AES-CBC PKCS7 Padding,
        /// and explicitly prepends the IV in Base64 format to the payload.
        /// </summary>
        /// <param name="plainText">The plain text string to encrypt.</param>
        /// <param name="base64Key">The Base64 encoded AES-256 key.</param>
        /// <returns>A string in the format: "Base64(IV):Base64(EncryptedData)"</returns>
        public static string Encrypt(string plainText, string base64Key)
        {
            // Decode the Base64 key into 32-byte (256-bit) array
            byte[] keyBytes = Convert.FromBase64String(base64Key);

            using (Aes aes = Aes.Create())
            {
                // Configure AES
                aes.Key = keyBytes;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                
                // Generate a random 16-byte IV
                aes.GenerateIV();
                byte[] iv = aes.IV;

                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    byte[] plainBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
                    byte[] encryptedBytes = encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length);

                    // Encode IV and Encrypted Data into Base64
                    string ivBase64 = Convert.ToBase64String(iv);
                    string encryptedBase64 = Convert.ToBase64String(encryptedBytes);

                    // Concatenate with a colon separator
                    return ivBase64 + ":" + encryptedBase64;
                }
            }
        }

        /// <summary>
        /// Decrypts a string encoded in the format "Base64(IV):Base64(EncryptedData)"
        /// </summary>
        /// <param name="encryptedText">The encrypted payload string containing the prepended IV.</param>
        /// <param name="base64Key">The Base64 encoded AES-256 key.</param>
        /// <returns>The decrypted plain text payload.</returns>
        public static string Decrypt(string encryptedText, string base64Key)
        {
            try
            {
                byte[] keyBytes = Convert.FromBase64String(base64Key);

                // Split at the colon separator to isolate the IV from the payload
                string[] parts = encryptedText.Split(':');
                
                if (parts.Length != 2)
                {
                    throw new Exception("Decryption Error: Invalid encrypted format. Expected IV|CipherText");
                }

                byte[] ivBytes = Convert.FromBase64String(parts[0]);           // Part 1: IV
                byte[] encryptedBytes = Convert.FromBase64String(parts[1]);     // Part 2: Encrypted Data

                using (Aes aes = Aes.Create())
                {
                    aes.Key = keyBytes;
                    aes.IV = ivBytes;
                    aes.Mode = CipherMode.CBC;
                    aes.Padding = PaddingMode.PKCS7;

                    using (ICryptoTransform decryptor = aes.CreateDecryptor())
                    {
                        byte[] decryptedBytes = decryptor.TransformFinalBlock(encryptedBytes, 0, encryptedBytes.Length);
                        return System.Text.Encoding.UTF8.GetString(decryptedBytes);
                    }
                }
            }
            catch (Exception ex)
            {
                return $"Decryption Error: {ex.Message}";
            }
        }
        
        /// <summary>
        /// Generates a detached **Base64 PKCS#7/CMS digital signature** for the provided text.
        /// The signature includes:
        /// 1. Only the SHA-256 OID (2.16.840.1.101.3.4.2.1) as digest algorithm.
        /// 2. The signing time (PKCS9) attribute, explicitly included.
        /// 3. No trailing '=' padding characters are written to the final string.
        /// </summary>
        /// <param name="dataToSign">The plain text data string to sign.</param>
        /// <param name="pfxPath">The absolute or relative file path to the .pfx private key and certificate bundle.</param>
        /// <param name="pfxPassword">The string password used to decrypt the .pfx file.</param>
        /// <returns>The standard Base64 encoded digital signature string without trailing padding.</returns>
        public static string CreateSignature(string dataToSign, string pfxPath, string pfxPassword)
        {
            // 1. Load the certificate from the PFX file
            using (var cert = new X509Certificate2(pfxPath, pfxPassword, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable))
            {

            // 2. Convert the input string to raw bytes (UTF-8 encoding)
            byte[] byteArrayToSign = System.Text.Encoding.UTF8.GetBytes(dataToSign);

            // 3. Define content safely using Pkcs.ContentInfo
            var content = new ContentInfo(byteArrayToSign);
            var signedCms = new SignedCms(content, true); // true indicates "detached" (no encapsulation)
            
         
            var signer = new CmsSigner(SubjectIdentifierType.IssuerAndSerialNumber, cert);

            // Include only the end-entity certificate
            signer.IncludeOption = X509IncludeOption.EndCertOnly;
            
            signer.SignedAttributes.Add(new Pkcs9SigningTime(DateTime.UtcNow));
            
            // 5. Enforce Minimalist Algorithm configuration
            // Only set the OID, don't set FriendlyName or Parameters to keep 'parameters: null'
            signer.DigestAlgorithm = new Oid("2.16.840.1.101.3.4.2.1");

            // 6. Calculate the digital signature hash using the certificate's private key
            signedCms.ComputeSignature(signer);

            // 7. Encode the resultant cryptographic object into pure binary bytes
            byte[] signatureBinaryBytes = signedCms.Encode();

            // 8. Use standard Base64 and strip trailing '=' padding
            // Because do NOT use Replace('+', '-') or Replace('/', '_'), the output characters remain standard (+ and /).
            string base64Signature = Convert.ToBase64String(signatureBinaryBytes).TrimEnd('=');

            return base64Signature;
            }
        }
        
        /// <summary>
        /// Verifies that a Base64-encoded PKCS#7 (CMS) digital signature matches the provided original data string.
        /// This supports Base64 strings that have been sanitized of trailing '=' padding characters.
        /// </summary>
        /// <param name="originalData">The exact original plain-text piece of data that was signed.</param>
        /// <param name="base64Signature">The Base64 encoded string (either standard or padding-stripped variant).</param>
        /// <param name="publicCertPath">The file path to the public X509 certificate (.cer or .pem).</param>
        /// <returns>True if the data integrity and signature check are valid, false otherwise.</returns>
        public static bool VerifySignature(string originalData, string base64Signature, string publicCertPath)
        {
            // Step 1: Use the helper method to auto-restore padding and decode the Base64 bytes into raw binary CMS bytes.
            byte[] signatureBinaryBytes = Base64Decode(base64Signature);

            // Step 2: Convert the original plain text back to raw bytes for detached verification
            byte[] byteArrayToVerify = System.Text.Encoding.UTF8.GetBytes(originalData);

            // Step 3: Load the public X509 certificate
            var cert = new X509Certificate2(publicCertPath);

            // Step 4: Initialize SignedCms and create a detached content envelope for verification
            var signedCms = new SignedCms(new ContentInfo(byteArrayToVerify), true);
            
            // Step 5: Decode the raw binary signature bytes into the SignedCms structure
            signedCms.Decode(signatureBinaryBytes);

            // Step 6: Execute the core cryptographic signature validation check
            try
            {
                // Returns true if the digest matches AND the signature is cryptographically valid
                signedCms.CheckSignature(new X509Certificate2Collection(cert), true);
                foreach (SignerInfo signerInfo in signedCms.SignerInfos)
                {
                    if (signerInfo.Certificate != null && signerInfo.Certificate.Thumbprint != cert.Thumbprint)
                    {
                        return false;
                    }
                }
                return true;
            }
            catch
            {
                // Any exception during verification (signature mismatch, corrupted data) returns false
                return false;
            }
        }
        
        /// <summary>
        /// Restores a stripped Base64 string by appending the removed '=' padding characters so it
        /// can be decoded by .NET's raw Base64 parser.
        /// </summary>
        /// <param name="base64">The Base64 string, potentially stripped of trailing '=' characters.</param>
        /// <returns>The decoded byte array containing the raw CMS signature binary bytes.</returns>
        public static byte[] Base64Decode(string base64)
        {
            // Check if padding has been stripped from the Base64 string
            int paddingNeeded = 4 - (base64.Length % 4);
            
            if (paddingNeeded < 4)
            {
                // Append exactly the number of '=' characters needed to make the length a multiple of 4
                base64 += new string('=', paddingNeeded);
            }
            
            // Use standard .NET Base64 decoding to convert the string to raw binary bytes
            return Convert.FromBase64String(base64);
        }
    }
}
