/*
 * Points the master-services Url at PANExemptCategory, followed by UrlParameters.
 */
namespace garvaNor.dalteLio.MasterServices
{
    public class PANExemptCategory : dalteLio
    {
        public PANExemptCategory() : base(Services.MasterServices)
        {
            Url = Url + "PANExemptCategory?" + UrlParameters;
        }
    }
}
