/*
 * Maps a supplier item to an insert or an update based on its ID, and looks an item up by supplier
 * and supplier item code. Each call builds a fresh data access object from the stored install
 * attributes and logger.
 */
using RalsaZo.DataAccess.Person;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Person;
using KellermanSoftware.CompareNetObjects;
using SupplierItem = RalsaZo.Models.Purchase.SupplierItem;

namespace RalsaZo.Business.Person
{
    public class SupplierItemBusiness
    {
        private InstallAttributes installAttributes;
        private readonly ILogger logger;

        public SupplierItemBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public SupplierItem Save(SupplierItem supplierItem)
        {
            // An ID above zero counts as an existing row to update; zero or negative inserts.
            // Either way the caller gets back whatever the data access call returns.
            if (supplierItem.SupplierItemID > 0)
                return new SupplierItemDataAccess(installAttributes, logger).Update(supplierItem);
            return new SupplierItemDataAccess(installAttributes, logger).Insert(supplierItem);
        }

        public SupplierItem GetBySupplierItemCode(int supplierId, string supplierItemCode)
        {
            return new SupplierItemDataAccess(installAttributes, logger).GetBySupplierItemCode(supplierId, supplierItemCode);
        }
    }
}
