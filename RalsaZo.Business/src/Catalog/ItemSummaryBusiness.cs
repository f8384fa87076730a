/*
 * Serves item summaries for the catalog by creating an ItemSummaryDataAccess on each call with the
 * install attributes and logger given to the constructor. Listing can be filtered by whether an
 * item has a category, and a separate search looks items up by term. Update writes a changed
 * summary back, and nothing is cached between calls.
 */
using System.Collections.Generic;
using RalsaZo.DataAccess.Catalog;
using RalsaZo.Models.Catalog;

namespace RalsaZo.Business.Catalog
{
    public class ItemSummaryBusiness
    {
        private readonly RalsaZo.Models.Common.InstallAttributes installAttributes;
        private readonly RalsaZo.Erp.Interfaces.Logging.ILogger logger;

        public ItemSummaryBusiness(
            RalsaZo.Models.Common.InstallAttributes installAttributes,
            RalsaZo.Erp.Interfaces.Logging.ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// The nullable flag is passed through unchanged, so the data access layer decides what
        /// null means.
        /// </summary>
        public List<RalsaZo.Models.Catalog.ItemSummary> List(bool? hasCategory)
        {
            ItemSummaryDataAccess itemSummaryDataAccess = new ItemSummaryDataAccess(installAttributes, logger);
            return itemSummaryDataAccess.List(hasCategory);
        }


        public List<RalsaZo.Models.Catalog.ItemSummary> ListByTerm(string searchTerm)
        {
            ItemSummaryDataAccess itemSummaryDataAccess = new ItemSummaryDataAccess(installAttributes, logger);
            return itemSummaryDataAccess.ListByTerm(searchTerm);
        }

        public void Update(ItemSummary itemSummary)
        {
            ItemSummaryDataAccess itemSummaryDataAccess = new ItemSummaryDataAccess(installAttributes, logger);
            itemSummaryDataAccess.Update(itemSummary);
        }
    }
}
