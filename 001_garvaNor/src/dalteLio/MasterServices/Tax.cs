/*
 * Extends the inherited master-services Url with "Tax?" and UrlParameters.
 */
namespace garvaNor.dalteLio.MasterServices
{
    public class Tax : dalteLio
    {
        public Tax() : base(Services.MasterServices)
        {
            Url = Url + "Tax?" + UrlParameters;
        }
    }
}
