/*
 * Builds a master-services Product Url. Each AmcCode assignment appends an "&AMCCode=" pair, so
 * repeated sets stack up.
 */
namespace garvaNor.dalteLio.MasterServices
{
    public class Product : dalteLio
    {
        string _AmcCode = "";
        public string AmcCode
        {
            set { _AmcCode = value; Url = Url + "&AMCCode=" + _AmcCode; }
        }


        public Product() : base(Services.MasterServices)
        {
            Url = Url + "Product?" + UrlParameters;
        }
    }
}
