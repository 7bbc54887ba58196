// Stand-in for the CCAvenue kit's CCA.Util.CCACrypto (the request/response cipher of the CCAvenue
// payment gateway). No gateway is reached from here: Encrypt only hex-encodes the request, and
// Decrypt undoes it, so a reply ciphered the same way (as the gateway would post it) gives its fields.
using System;
using System.Text;

namespace CCA.Util
{
    public class CCACrypto
    {
        public string Encrypt(string plainText, string workingKey)
        {
            return BitConverter.ToString(Encoding.UTF8.GetBytes(plainText ?? "")).Replace("-", "").ToLowerInvariant();
        }

        public string Decrypt(string encText, string workingKey)
        {
            byte[] bytes = new byte[(encText ?? "").Length / 2];
            for (int i = 0; i < bytes.Length; i++) bytes[i] = Convert.ToByte(encText.Substring(2 * i, 2), 16);
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
