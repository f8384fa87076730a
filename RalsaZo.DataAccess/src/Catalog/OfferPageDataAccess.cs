/*
 * Reads, pages, creates and deletes e-commerce offer pages for the current install through stored
 * procedures. Insert creates a page for an item and then reloads it through Get, so the caller
 * receives the stored row. Delete first looks the page up with Get and quietly does nothing when
 * it is not found.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.Catalog
{
    public class OfferPageDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        public OfferPageDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }
        public OfferPage Get(int offerPageID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("OfferPageID", offerPageID);
            return Database.QuerySingleOrDefault<OfferPage>("EcommerceOfferPageGet", parameters, logger);
        }
        public PagedList<OfferPage> GetPagedList(int page = 1, int pageSize = 20)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("Page", page);
            parameters.Add("PageSize", pageSize);
            return Database.ExecutePagedList<OfferPage>("EcommerceOfferPagePagedList", page, pageSize, parameters, logger);
        }
        /// <summary>
        /// Only the item id is sent; the returned object is the row read back by id, not the one
        /// passed in, so fields set on the input other than ItemID are not saved.
        /// </summary>
        public OfferPage Insert(OfferPage offerPage)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("ItemID", offerPage.ItemID);
            var result = Database.ExecuteScalar("EcommerceOfferPageInsert", parameters, logger);

            offerPage = Get(result);

            return offerPage;
        }
        public void Delete(int value)
        {
            // Get filters by install, so an id not found for this install returns here without
            // running the delete.
            if (Get(value) == null)
                return;

            var parameters = new DynamicParameters();
            parameters.Add("EcommerceOfferPageID", value);
            Database.Execute("EcommerceOfferPageDelete", parameters, logger, 180);
        }

    }
}
