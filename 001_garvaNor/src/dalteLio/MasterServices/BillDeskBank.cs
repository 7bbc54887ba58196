/*
 * Points the master-services Url at BillDeskBank, followed by UrlParameters.
 */
namespace garvaNor.dalteLio.MasterServices
{
    public class BillDeskBank : dalteLio
    {
        public BillDeskBank() : base(Services.MasterServices)
        {
            Url = Url + "BillDeskBank?" + UrlParameters;
        }
    }
}
