/*
 * Points the master-services Url at HoldingNature, followed by UrlParameters.
 */
namespace garvaNor.dalteLio.MasterServices
{
    public class HoldingNature : dalteLio
    {
        public HoldingNature() : base(Services.MasterServices)
        {
            Url = Url + "HoldingNature?" + UrlParameters;
        }
    }
}
