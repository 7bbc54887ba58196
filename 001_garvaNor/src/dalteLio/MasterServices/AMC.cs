/*
 * Extends the inherited master-services Url with "Amc?" and UrlParameters.
 */
namespace garvaNor.dalteLio.MasterServices
{
    public class Amc : dalteLio
    {
        public Amc() : base(Services.MasterServices)
        {
            Url = Url + "Amc?" + UrlParameters;
        }
    }
}
