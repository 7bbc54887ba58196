/*
 * Extends the inherited master-services Url with "Country?" and UrlParameters.
 */
namespace garvaNor.dalteLio.MasterServices
{
    public class Country : dalteLio
    {
        public Country() : base(Services.MasterServices)
        {
            Url = Url + "Country?" + UrlParameters;
        }
    }
}
