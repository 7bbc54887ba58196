/*
 * Decrypts what the browser's CryptoJS.AES.encrypt(text, passphrase) gives: base64 of
 * "Salted__" + 8-byte salt + AES-256-CBC cipher text, key and IV from the passphrase and salt
 * by OpenSSL's EVP_BytesToKey (MD5). Called by eKYC/OpenAccount and ReKYC/Login.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace crypto
{
    public static class CryptoJsAes
    {
        public static string Decrypt(string cipherText, string passphrase)
        {
            byte[] data = Convert.FromBase64String(cipherText);
            byte[] salt = data.Skip(8).Take(8).ToArray();
            byte[] pass = Encoding.UTF8.GetBytes(passphrase);
            byte[] keyIv = new byte[0], block = new byte[0];
            using (MD5 md5 = MD5.Create())
                while (keyIv.Length < 48)
                {
                    block = md5.ComputeHash(block.Concat(pass).Concat(salt).ToArray());
                    keyIv = keyIv.Concat(block).ToArray();
                }
            using (Aes aes = Aes.Create())
            {
                aes.Key = keyIv.Take(32).ToArray();
                aes.IV = keyIv.Skip(32).Take(16).ToArray();
                byte[] plain = aes.CreateDecryptor().TransformFinalBlock(data, 16, data.Length - 16);
                return Encoding.UTF8.GetString(plain);
            }
        }
    }
}
