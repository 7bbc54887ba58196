/*
 * Points the master-services Url at GIINExemption, followed by UrlParameters.
 */
namespace garvaNor.dalteLio.MasterServices
{
    public class GIINExemption : dalteLio
    {
        public GIINExemption() : base(Services.MasterServices)
        {
            Url = Url + "GIINExemption?" + UrlParameters;
        }
    }
}
