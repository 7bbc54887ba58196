using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web.Http;
using Newtonsoft.Json;
using QRCoder;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web.Http.Results;
namespace Connect_DotNet.NSDL_MPI
{
    public class RijndaelDSCSigner
    {
        #region Hash
        private const string initVector = "<IV-PLACEHOLDER>"; // must be 16 bytes
        private const string passPhrase = "<PASSPHRASE>";
        private const string saltValue = "<SALT_VALUE>";
        private const string hashAlgorithm = "SHA1";
        private const int passwordIterations = 2;
        private const int keySize = 256;
        private static string randomKeyText = string.Empty;

        private static string GetString(byte[] bytes)
        {
            var chars = new char[bytes.Length / sizeof(char)];
            Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
            return new string(chars);
        }

        private static byte[] GetBytes(string randomKeyText)
        {
            var bytes = new byte[randomKeyText.Length * sizeof(char)];
            Buffer.BlockCopy(randomKeyText.ToCharArray(), 0, bytes, 0, bytes.Length);
            return bytes;
        }

        public static string GetRandomKeyText()
        {
            return randomKeyText;
        }

        public static string Encrypt(string plainText)
        {
            // Convert strings into byte arrays.
            byte[] initVectorBytes = Encoding.ASCII.GetBytes(initVector);
            byte[] saltValueBytes = Encoding.ASCII.GetBytes(saltValue);
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);

            // First, we must create a password, from which the key
            // will be derived. This password will be generated
            // from the specified passphrase and salt value.
            // The password will be created using the specified hash
            // algorithm. Password creation can be done in several iterations.
            PasswordDeriveBytes password = new PasswordDeriveBytes(
                                             passPhrase,
                                             saltValueBytes,
                                             hashAlgorithm,
                                             passwordIterations);

            // Use the password to generate pseudo-random bytes for the encryption
            // key. Specify the size of the key in bytes (instead of bits).
            byte[] keyBytes = password.GetBytes(keySize / 8);

            randomKeyText = GetString(keyBytes);

            // Create uninitialized Rijndael encryption object.
            RijndaelManaged symKey = new RijndaelManaged();

            // It is reasonable to set encryption mode to Cipher Block Chaining
            // (CBC). Use default options for other symmetric key parameters.
            symKey.Mode = CipherMode.CBC;

            // Generate encryptor from the existing key bytes and initialization
            // vector. Key size will be defined based on the number of the key
            // bytes.
            ICryptoTransform encryptor = symKey.CreateEncryptor(
                                             keyBytes,
                                             initVectorBytes);

            // Define memory stream which will be used to hold encrypted data.
            MemoryStream memoryStream = new MemoryStream();

            // Define cryptographic stream (always use Write mode for encryption).
            CryptoStream cryptoStream = new CryptoStream(memoryStream,
                                                         encryptor,
                                                         CryptoStreamMode.Write);
            // Start encrypting.
            cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);

            // Finish encrypting.
            cryptoStream.FlushFinalBlock();

            // Convert our encrypted data from a memory stream into a byte array.
            byte[] cipherTextBytes = memoryStream.ToArray();

            // Close both streams.
            memoryStream.Close();
            cryptoStream.Close();

            // Convert encrypted data into a base64-encoded string.
            string cipherText = Convert.ToBase64String(cipherTextBytes);

            // Return encrypted string.
            return cipherText;
        }

        public static string Decrypt(string cipherText, string randomKeyText)
        {
            // Convert strings defining encryption key characteristics into byte
            // arrays.
            byte[] initVectorBytes = Encoding.ASCII.GetBytes(initVector);

            // Convert our ciphertext into a byte array.
            byte[] cipherTextBytes = Convert.FromBase64String(cipherText);

            RijndaelManaged symKey = new RijndaelManaged();

            // It is reasonable to set encryption mode to Cipher Block Chaining
            // (CBC). Use default options for other symmetric key parameters.
            symKey.Mode = CipherMode.CBC;

            byte[] keyBytes = GetBytes(randomKeyText);

            ICryptoTransform decryptor = symKey.CreateDecryptor(
                                             keyBytes,
                                             initVectorBytes);
            // Define memory stream which will be used to hold encrypted data.
            MemoryStream memoryStream
                    = new MemoryStream(cipherTextBytes);

            // Define cryptographic stream (always use Read mode for decryption).
            CryptoStream cryptoStream = new CryptoStream(memoryStream,
                                                          decryptor,
                                                          CryptoStreamMode.Read);

            // Since at this point we don't know what the size of decrypted data
            // will be, allocate the buffer long enough to hold ciphertext;
            // plaintext is never longer than ciphertext.
            byte[] plainTextBytes = new byte[cipherTextBytes.Length];

            // Start decrypting.
            int decryptedByteCount = cryptoStream.Read(plainTextBytes,
                                                        0,
                                                        plainTextBytes.Length);

            // Close both streams.
            memoryStream.Close();
            cryptoStream.Close();

            // Convert decrypted data into a string.
            // Let us assume that the original plaintext string was UTF8-encoded.
            string plainText = Encoding.UTF8.GetString(plainTextBytes,
                                                        0,
                                                        decryptedByteCount);

            // Return decrypted string.
            return plainText;
        }
        #endregion
    }
}
