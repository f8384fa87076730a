using RalsaZo.DataAccess.Stock;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Stock;
using System.Collections.Generic;

namespace RalsaZo.Business.Stock
{
    /// <summary>
    /// Stock locations of the install: listing, paging and saving through the data access, plus the
    /// system "Consignação" location that consigned stock moves into.
    /// </summary>
    public class StockLocationBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public StockLocationBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<StockLocation> List(int? storageTypeID = null, bool? active = null, bool? usePosition = null)
        {
            return new StockLocationDataAccess(installAttributes, logger).List(storageTypeID, active, usePosition);
        }

        public PagedList<StockLocation> GetPagedList(int page = 1, int pageSize = 20, string searchString = null, int? storageTypeID = null, bool? active = null, bool? usePosition = null)
        {
            return new StockLocationDataAccess(installAttributes, logger).GetPagedList(page, pageSize, searchString, storageTypeID, active, usePosition);
        }

        public List<StockPositionItemAmount> GetStockPositionItemAmount(int stockLocationID, int itemID, int? itemGridID)
        {
            return new StockLocationDataAccess(installAttributes, logger).GetStockPositionItemAmount(stockLocationID, itemID, itemGridID);
        }

        /// <summary>
        /// A location without an ID is inserted (the insert writes the new ID back), any other is
        /// updated. The saved location is returned.
        /// </summary>
        public StockLocation Save(StockLocation stockLocation)
        {
            var dataAccess = new StockLocationDataAccess(installAttributes, logger);
            if (stockLocation.StockLocationID == 0)
                dataAccess.Insert(stockLocation);
            else
                dataAccess.Update(stockLocation);

            return stockLocation;
        }

        /// <summary>
        /// Creates the active system location "Consignação" (storage type 1), the same one purchase
        /// consignment creates when none is set.
        /// </summary>
        public StockLocation CreateCosignStock()
        {
            return Save(new StockLocation
            {
                Name = "Consignação",
                StorageTypeID = 1,
                Active = true,
                System = true
            });
        }
    }
}
