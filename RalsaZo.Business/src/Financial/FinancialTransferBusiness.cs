/*
 * Loads and saves transfers through a FinancialTransferDataAccess created on each call from the
 * stored install attributes and logger.
 */
using RalsaZo.DataAccess.Financial;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;

namespace RalsaZo.Business.Financial
{
    public class FinancialTransferBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public FinancialTransferBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public FinancialTransfer Get(int transferID)
        {
            var dataAccess = new FinancialTransferDataAccess(this.installAttributes, this.logger);
            return dataAccess.Get(transferID);
        }

        /// <summary>
        /// TransferID 0 routes to TransferInsert and any other value routes to TransferUpdate; the
        /// object returned by the data layer is passed back, not the argument.
        /// </summary>
        public FinancialTransfer SaveTransfer(FinancialTransfer financialTransfer)
        {
            var repo = new FinancialTransferDataAccess(this.installAttributes, this.logger);

            if (financialTransfer.TransferID == 0)
            {
                return repo.TransferInsert(financialTransfer);
            }
            else
            {
               return repo.TransferUpdate(financialTransfer);
            }
        }
    }
}
