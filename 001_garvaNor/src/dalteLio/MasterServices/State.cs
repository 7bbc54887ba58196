/*
 * Extends the inherited master-services Url with "State?" and UrlParameters.
 */
namespace garvaNor.dalteLio.MasterServices
{
    public class State : dalteLio
    {
        public State() : base(Services.MasterServices)
        {
            Url = Url + "State?" + UrlParameters;
        }
    }
}
