/*
 * Builds a master-services City Url. Each StateCode assignment appends another "&StateCode=" pair,
 * and the property has no getter.
 */
namespace garvaNor.dalteLio.MasterServices
{
    public class City : dalteLio
    {
        string _StateCode = "";
        public string StateCode
        {
            set { _StateCode = value; Url = Url + "&StateCode=" + _StateCode; }
        }


        public City() : base(Services.MasterServices)
        {
            Url = Url + "City?" + UrlParameters;
        }
    }
}
