/*
 * Extends the inherited master-services Url with "IDType?" and UrlParameters.
 */
namespace garvaNor.dalteLio.MasterServices
{
    public class IDType : dalteLio
    {
        public IDType() : base(Services.MasterServices)
        {
            Url = Url + "IDType?" + UrlParameters;
        }
    }
}
