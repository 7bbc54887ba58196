/*
 * Extends the inherited master-services Url with "Bank?" and UrlParameters.
 */
namespace garvaNor.dalteLio.MasterServices
{
    public class Bank : dalteLio
    {
        public Bank() : base(Services.MasterServices)
        {
            Url = Url + "Bank?" + UrlParameters;
        }
    }
}
