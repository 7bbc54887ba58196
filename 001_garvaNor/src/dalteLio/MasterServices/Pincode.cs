/*
 * Builds a master-services Pincode Url. Every City assignment appends another "&City=" pair after
 * UrlParameters.
 */
namespace garvaNor.dalteLio.MasterServices
{
    public class Pincode : dalteLio
    {
        string _City = "";
        public string City
        {
            set { _City = value; Url = Url + "&City=" + _City; }
        }


        public Pincode() : base(Services.MasterServices)
        {
            Url = Url + "Pincode?" + UrlParameters;
        }
    }
}
