/*
 * Creates seller commission closings and loads them together with their commissions. Get reads the
 * closing record and then fills its SellerCommissionList through
 * SellerCommissionBusiness.GetFromClosing.
 */
using RalsaZo.DataAccess.Sale;
using RalsaZo.Models.Common;
using RalsaZo.Models.Sale;

namespace RalsaZo.Business.Sale
{
    public class SellerCommissionClosingBusiness
    {
        readonly InstallAttributes installAttributes;
        readonly Erp.Interfaces.Logging.ILogger logger;
        public SellerCommissionClosingBusiness(InstallAttributes installAttributes, Erp.Interfaces.Logging.ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public SellerCommissionClosing Insert(SellerCommissionClosing sellerCommissionClosing)
        {
            // The data access Insert returns the new key, which is written back so the caller's
            // object carries its ID after saving.
            sellerCommissionClosing.SellerCommissionClosingID = new SellerCommissionClosingDataAccess(installAttributes, logger).Insert(sellerCommissionClosing);
            return sellerCommissionClosing;
        }

        public SellerCommissionClosing Get(int sellerCommissionClosingID)
        {
            var sellerCommissionClosing = new SellerCommissionClosingDataAccess(installAttributes, logger).Get(sellerCommissionClosingID);
            // The commission list is attached after the closing record is read, using the same
            // closing ID.
            sellerCommissionClosing.SellerCommissionList = new SellerCommissionBusiness(installAttributes, logger).GetFromClosing(sellerCommissionClosingID);
            return sellerCommissionClosing;
        }
    }
}
