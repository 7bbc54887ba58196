/*
 * Points the master-services Url at ApplicableIncome, followed by UrlParameters.
 */
namespace garvaNor.dalteLio.MasterServices
{
    public class ApplicableIncome : dalteLio
    {
        public ApplicableIncome() : base(Services.MasterServices)
        {
            Url = Url + "ApplicableIncome?" + UrlParameters;
        }
    }
}
