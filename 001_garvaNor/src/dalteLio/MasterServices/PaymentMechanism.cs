/*
 * Points the master-services Url at PaymentMechanism, followed by UrlParameters.
 */
namespace garvaNor.dalteLio.MasterServices
{
    public class PaymentMechanism : dalteLio
    {
        public PaymentMechanism() : base(Services.MasterServices)
        {
            Url = Url + "PaymentMechanism?" + UrlParameters;
        }
    }
}
