/*
 * Points the master-services Url at TransactionType, followed by UrlParameters.
 */
namespace garvaNor.dalteLio.MasterServices
{
    public class TransactionType : dalteLio
    {
        public TransactionType() : base(Services.MasterServices)
        {
            Url = Url + "TransactionType?" + UrlParameters;
        }
    }
}
