/*
 * Transaction-services client that keeps the base Url, adding no path or parameters.
 */
namespace garvaNor.dalteLio.TransactionServices
{
    public class VALIDATEOTP : dalteLio
    {
        public VALIDATEOTP() : base(Services.TransactionServices)
        {
        }
    }
}
