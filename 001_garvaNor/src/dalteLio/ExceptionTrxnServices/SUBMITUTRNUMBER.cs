/*
 * Transaction-services request type with no fields of its own; only the base constructor runs and
 * nothing is appended to Url.
 */
namespace garvaNor.dalteLio.ExceptionTrxnServices
{
    public class SUBMITUTRNUMBER : dalteLio
    {
        #region " data members "

        #endregion

        #region " methods, properties, events "

        #endregion

        #region " constructors / destructor "

        public SUBMITUTRNUMBER()
            : base(dalteLio.Services.TransactionServices)
        {

        }

        #endregion

    }
}
