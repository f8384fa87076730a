/*
 * Forwards receivable reconciliation work to the data access layer: adding and unlinking financial
 * entries, discarding and recovering file entries, and accepting suggested events. Each call
 * builds a new data access object from the install attributes and logger given to the constructor,
 * and nothing else is kept between calls. Results come straight back from the data access layer
 * unchanged.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.DataAccess.Financial;


namespace RalsaZo.Business.Financial
{
    public class ReceivableReconciliationBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger = null;

        public ReceivableReconciliationBusiness(InstallAttributes installAttributes, ILogger logger) 
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public ReceivableReconciliationEntry AddFinancialEntry(ReceivableReconciliationEntry receivableEntry)
        {
            return new ReceivableReconciliationDataAccess(this.installAttributes, logger).AddFinancialEntry(receivableEntry);
        }


        public void UnlinkFinancialEntry(int entryID)
        {
            new ReceivableReconciliationDataAccess(this.installAttributes, logger).UnlinkFinancialEntry(entryID);
        }


        /// <summary>
        /// The date arrives as a string and is passed on unparsed, together with the account and
        /// code, and the data access result is returned as is.
        /// </summary>
        public int DiscarFileEntry(int accountID, string code, string date)
        {
            return new ReceivableReconciliationDataAccess(this.installAttributes, logger).DiscardFileEntry(accountID, code, date);
        }

        public void RecoverFileEntry(int discardID)
        {
            new ReceivableReconciliationDataAccess(this.installAttributes, logger).RecoverFileEntry(discardID);
        }

        public ReceivableReconciliationEntry AcceptSuggestedEvent(ReceivableReconciliationEntry ofxFileEntry)
        {
            return new ReceivableReconciliationDataAccess(this.installAttributes, logger).AcceptSuggestedEvent(ofxFileEntry);
        }
    }
}
