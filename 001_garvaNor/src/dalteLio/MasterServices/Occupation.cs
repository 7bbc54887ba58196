/*
 * Points the master-services Url at Occupation, followed by UrlParameters.
 */
namespace garvaNor.dalteLio.MasterServices
{
    public class Occupation : dalteLio
    {
        public Occupation() : base(Services.MasterServices)
        {
            Url = Url + "Occupation?" + UrlParameters;
        }
    }
}
