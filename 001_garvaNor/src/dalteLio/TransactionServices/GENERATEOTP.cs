/*
 * Request type with no fields of its own; it runs only the base constructor and appends nothing to
 * Url.
 */
namespace garvaNor.dalteLio.TransactionServices
{
    public class GENERATEOTP : dalteLio
    {
        #region " data members "

        #endregion

        #region " methods, properties, events "

        #endregion

        #region " constructors / destructor "

        public GENERATEOTP()
            : base(dalteLio.Services.TransactionServices)
        {

        }

        #endregion

    }
}
