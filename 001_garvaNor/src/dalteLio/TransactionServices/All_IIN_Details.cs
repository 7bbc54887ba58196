/*
 * Request for all-IIN details that adds nothing to the base request except the endpoint name
 * appended to Url.
 */
namespace garvaNor.dalteLio.TransactionServices
{
    public class All_IIN_Details : dalteLio
    {
        #region " data members "

        #endregion

        #region " methods, properties, events "

        #endregion

        #region " constructors / destructor "

        public All_IIN_Details()
            : base(dalteLio.Services.TransactionServices)
        {
            this.Url += "ALLIINDETAILS";
        }

        #endregion

    }
}
