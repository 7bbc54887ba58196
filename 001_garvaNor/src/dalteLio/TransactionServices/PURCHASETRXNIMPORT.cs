namespace garvaNor.dalteLio.TransactionServices
{
    public class PURCHASETRXNIMPORT : dalteLio
    {
        #region " data members "

        #endregion

        #region " methods, properties, events "

        #endregion

        #region " constructors / destructor "

        public PURCHASETRXNIMPORT()
            : base(dalteLio.Services.TransactionServices)
        {
           
        }
        #endregion

    }
}
