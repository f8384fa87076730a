/*
 * Lists item summaries for the current install, optionally filtered by whether they have a
 * category or by a search term. It also updates an item's category and subcategory, and each call
 * runs one stored procedure with Dapper parameters that include the install's client ID.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Utils;
using System.Collections.Generic;

namespace RalsaZo.DataAccess.Catalog
{
    public class ItemSummaryDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public ItemSummaryDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<ItemSummary> List(bool? hasCategory)
        {
            DynamicParameters parameters = new DynamicParameters();

            parameters.Add("installID", installAttributes.ClientId);

            // A null hasCategory leaves the parameter out, so no category filter is sent at all.
            if (hasCategory.HasValue)
                parameters.Add("hasCategory", hasCategory);

            return Database.Query<ItemSummary>("ItemSummaryList", parameters, logger);
        }

        public List<ItemSummary> ListByTerm(string searchTerm)
        {
            DynamicParameters parameters = new DynamicParameters();

            parameters.Add("installID", installAttributes.ClientId);

            // Only null leaves the term out, so an empty string is still sent, unlike the
            // IsNullOrEmpty checks in the production data access.
            if (searchTerm != null)
                parameters.Add("searchTerm", searchTerm);

            return Database.Query<ItemSummary>("ItemSummaryListByTerm", parameters, logger);
        }
        /// <summary>
        /// Only ItemID, CategoryID and SubcategoryID are sent, so other fields of the summary are
        /// not written.
        /// </summary>
        public void Update(ItemSummary itemSummary)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("itemID", itemSummary.ItemID);
            parameters.Add("categoryID", itemSummary.CategoryID);
            parameters.Add("subcategoryID", itemSummary.SubcategoryID);
            Database.Execute("ItemSummaryUpdate", parameters, logger);
        }
    }
}
