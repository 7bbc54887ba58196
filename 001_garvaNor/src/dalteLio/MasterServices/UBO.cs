/*
 * Extends the inherited master-services Url with "UBO?" and UrlParameters.
 */
namespace garvaNor.dalteLio.MasterServices
{
    public class UBO : dalteLio
    {
        public UBO() : base(Services.MasterServices)
        {
            Url = Url + "UBO?" + UrlParameters;
        }
    }
}
