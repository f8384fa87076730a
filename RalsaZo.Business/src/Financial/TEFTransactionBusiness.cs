using RalsaZo.DataAccess.Financial;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Models.TEF;

namespace RalsaZo.Business.Financial
{
    /// <summary>
    /// Lógica transações TEF.
    /// </summary>
    public class TEFTransactionBusiness
    {
        #region Constructors

        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        public TEFTransactionBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        #endregion

        #region Public

        /// <summary>
        /// Obtém um registro a partir do id.
        /// </summary>
        /// <param name="tefTransactionID">Id da transação TEF.</param>
        /// <returns>Transação TEF.</returns>
        public TEFTransaction Get(int tefTransactionID)
        {
            // Each call builds its own data access object from the stored install attributes and
            // logger; the class keeps no other state.
            return new TEFTransactionDataAccess(installAttributes, logger).Get(tefTransactionID);
        }

        /// <summary>
        /// Insere uma transação TEF.
        /// </summary>
        /// <param name="transaction">Transação TEF que será inserida.</param>
        /// <param name="itemAmount">Valor da transação TEF.</param>
        /// <param name="origin">Origen da transação TEF.</param>
        /// <param name="originKey">Chave da origem da transação TEF.</param>
        public TEFTransaction Insert(TEFTransaction transaction, decimal itemAmount, OrderOriginEnum origin, int originKey)
        {
            // The amount, origin and origin key are passed to the data access insert as given, and
            // its return value is what the caller gets.
            return new TEFTransactionDataAccess(this.installAttributes, this.logger).Insert(transaction, itemAmount, origin, originKey);
        }

        #endregion
    }
}
