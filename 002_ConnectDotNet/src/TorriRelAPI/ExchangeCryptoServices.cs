/*
 * Crypto helpers that GenericRestAPI calls and that stood nowhere: the password encryption of the
 * NSE/BSE weekly upload and NSE extranet download APIs (AES-256-CBC, key = UTF-8 of the key text,
 * IV = its first 16 bytes, Base64 out) and the HMAC-SHA256 signature (Base64) for Rupeeseed.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Connect_DotNet
{
    public static class SecurityCryptoServices
    {
        public static string hmacEncode(string data, string key)
        {
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key)))
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(data)));
        }

        public static string aes256Encrypt(string plainText, string key)
        {
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            using (Aes aes = Aes.Create())
            {
                aes.Key = keyBytes;
                byte[] iv = new byte[16];
                Array.Copy(keyBytes, iv, 16);
                aes.IV = iv;
                byte[] data = Encoding.UTF8.GetBytes(plainText);
                using (ICryptoTransform enc = aes.CreateEncryptor())
                    return Convert.ToBase64String(enc.TransformFinalBlock(data, 0, data.Length));
            }
        }
    }

    public static class NSEWeeklyUploadAPI
    {
        public static string AES256Encrypt(string password, string key) => SecurityCryptoServices.aes256Encrypt(password, key);
    }

    public static class BSEWeeklyUploadAPI
    {
        public static string passwordEncrypt(string password, string key) => SecurityCryptoServices.aes256Encrypt(password, key);
    }

    public static class NSEExtranetDownloadAPI
    {
        public static string Encrypt(string password, string key) => SecurityCryptoServices.aes256Encrypt(password, key);
    }
}
