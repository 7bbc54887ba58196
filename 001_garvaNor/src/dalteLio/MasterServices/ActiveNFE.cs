/*
 * Extends the inherited master-services Url with "ActiveNFE?" and UrlParameters.
 */
namespace garvaNor.dalteLio.MasterServices
{
    public class ActiveNFE : dalteLio
    {
        public ActiveNFE() : base(Services.MasterServices)
        {
            Url = Url + "ActiveNFE?" + UrlParameters;
        }
    }
}
