/*
 * Builds a master-services ProductLimit Url. Each AmcCode assignment appends an "&AMCCode=" pair
 * after UrlParameters, and the property has no getter.
 */
namespace garvaNor.dalteLio.MasterServices
{
    public class ProductLimit : dalteLio
    {
        string _AmcCode = "";
        public string AmcCode
        {
            set { _AmcCode = value; Url = Url + "&AMCCode=" + _AmcCode; }
        }

        public ProductLimit() : base(Services.MasterServices)
        {
            Url = Url + "ProductLimit?" + UrlParameters;
        }
    }
}
