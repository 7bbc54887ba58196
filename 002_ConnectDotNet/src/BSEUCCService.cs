/*
 * Helpers for the BSE UCC client upload API (password MD5, RSA checksum with BSE's public key, PEM key
 * to .NET XML) and AES-GCM for the MCX API, called by CommonRestAPI and TorriRelAPI/GenericRestAPI.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;

namespace Connect_DotNet
{
    public static class BSEUCCService
    {
        public static string MD5Encode(string cText)
        {
            using (MD5 md5 = MD5.Create())
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(cText))) sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        /// <summary>SHA-256 of the data, encrypted with the RSA public key (XML, or PEM when pemToXml), as Base64.</summary>
        public static string GenerateChecksum(string data, string key, bool fromBase64encoded, bool pemToXml)
        {
            string xmlKey = pemToXml ? ConvertPem2XML(fromBase64encoded ? key : Convert.ToBase64String(Encoding.UTF8.GetBytes(key)), true)
                : (fromBase64encoded ? Encoding.UTF8.GetString(Convert.FromBase64String(key)) : key);
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            using (SHA256 sha = SHA256.Create())
            {
                rsa.FromXmlString(xmlKey);
                return Convert.ToBase64String(rsa.Encrypt(sha.ComputeHash(Encoding.UTF8.GetBytes(data)), false));
            }
        }

        /// <summary>A PEM public key (Base64 of its text when fromBase64encoded) as an RSA XML key.</summary>
        public static string ConvertPem2XML(string pem, bool fromBase64encoded)
        {
            string cPem = fromBase64encoded ? Encoding.UTF8.GetString(Convert.FromBase64String(pem)) : pem;
            RsaKeyParameters k = (RsaKeyParameters)new PemReader(new StringReader(cPem)).ReadObject();
            return "<RSAKeyValue><Modulus>" + Convert.ToBase64String(k.Modulus.ToByteArrayUnsigned()) + "</Modulus><Exponent>" +
                Convert.ToBase64String(k.Exponent.ToByteArrayUnsigned()) + "</Exponent></RSAKeyValue>";
        }
    }

    /// <summary>AES-256-GCM (BouncyCastle): Base64 of a 12-byte nonce followed by the cipher text and tag; the key is its UTF-8 text.</summary>
    public static class AesGcmBC
    {
        public static string Encrypt(string plainText, string key)
        {
            byte[] nonce = new byte[12];
            new SecureRandom().NextBytes(nonce);
            byte[] data = Encoding.UTF8.GetBytes(plainText);
            byte[] output = Run(true, key, nonce, data, 0, data.Length);
            byte[] result = new byte[nonce.Length + output.Length];
            nonce.CopyTo(result, 0);
            output.CopyTo(result, nonce.Length);
            return Convert.ToBase64String(result);
        }

        public static string Decrypt(string encryptedText, string key)
        {
            byte[] data = Convert.FromBase64String(encryptedText);
            byte[] nonce = new byte[12];
            Array.Copy(data, nonce, 12);
            return Encoding.UTF8.GetString(Run(false, key, nonce, data, 12, data.Length - 12));
        }

        private static byte[] Run(bool encrypt, string key, byte[] nonce, byte[] data, int offset, int length)
        {
            GcmBlockCipher cipher = new GcmBlockCipher(new AesEngine());
            cipher.Init(encrypt, new AeadParameters(new KeyParameter(Encoding.UTF8.GetBytes(key)), 128, nonce));
            byte[] output = new byte[cipher.GetOutputSize(length)];
            int len = cipher.ProcessBytes(data, offset, length, output, 0);
            cipher.DoFinal(output, len);
            return output;
        }
    }
}
