/*
 * Extends the inherited master-services Url with "Location?" and UrlParameters.
 */
namespace garvaNor.dalteLio.MasterServices
{
    public class Location : dalteLio
    {
        public Location() : base(Services.MasterServices)
        {
            Url = Url + "Location?" + UrlParameters;
        }
    }
}
