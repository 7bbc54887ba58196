/*
 * Points the master-services Url at SourceWealth, followed by UrlParameters.
 */
namespace garvaNor.dalteLio.MasterServices
{
    public class SourceWealth : dalteLio
    {
        public SourceWealth() : base(Services.MasterServices)
        {
            Url = Url + "SourceWealth?" + UrlParameters;
        }
    }
}
