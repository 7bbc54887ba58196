/*
 * Points the master-services Url at AccountType, followed by UrlParameters.
 */
namespace garvaNor.dalteLio.MasterServices
{
    public class AccountType : dalteLio
    {
        public AccountType() : base(Services.MasterServices)
        {
            Url = Url + "AccountType?" + UrlParameters;
        }
    }
}
