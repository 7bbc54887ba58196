// Stand-in for the CCAvenue kit's CCA.Util.CCACrypto (the request/response cipher of the CCAvenue
// payment gateway). No gateway is reached from here: Encrypt only hex-encodes the request, and
// Decrypt answers every response as a payment that was not made (order_status=Failure).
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
            return "order_status=Failure&failure_message=" + Uri.EscapeDataString("payment stand-in: not paid");
        }
    }
}
