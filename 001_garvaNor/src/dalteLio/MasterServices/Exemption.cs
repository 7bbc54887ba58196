/*
 * Extends the inherited master-services Url with "Exemption?" and UrlParameters.
 */
namespace garvaNor.dalteLio.MasterServices
{
    public class Exemption : dalteLio
    {
        public Exemption() : base(Services.MasterServices)
        {
            Url = Url + "Exemption?" + UrlParameters;
        }
    }
}
