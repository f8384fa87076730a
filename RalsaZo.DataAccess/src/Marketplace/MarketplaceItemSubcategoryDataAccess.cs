/*
 * Reads marketplace subcategories. List returns the full list through a Redis cache that falls
 * back to the Marketplace database, and Get looks up one subcategory by ID, by full name, or by
 * both.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Marketplace;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;

namespace RalsaZo.DataAccess.Marketplace
{
    public class MarketplaceItemSubcategoryDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public MarketplaceItemSubcategoryDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Cache-aside read: a null from RedisHelper.GetCache counts as a miss. On a miss the list
        /// is loaded from the database with a 180-second timeout and stored for one day. The cache
        /// key holds no install ID, so every install shares one cached list.
        /// </summary>
        public List<MarketplaceItemSubcategory> List()
        {
            string cacheKey = $"dbcache-marketplaceitemsubcategorylist";

            var marketplaceitemsubcategoryList = RedisHelper.GetCache<List<MarketplaceItemSubcategory>>(logger, cacheKey);

            if (marketplaceitemsubcategoryList != null)
            {
                return marketplaceitemsubcategoryList;
            }
            else
            {
                // No parameters are sent, and unlike Get this call names DatabaseEnum.Marketplace
                // explicitly.
                marketplaceitemsubcategoryList = Database.Query<MarketplaceItemSubcategory>
                    (DatabaseEnum.Marketplace, "MarketplaceSubcategoryList", null, logger, commandTimeoutSeconds: 180);

                RedisHelper.SetCache(logger, cacheKey, marketplaceitemsubcategoryList, TimeSpan.FromDays(1));

                return marketplaceitemsubcategoryList;
            }
        }

        /// <summary>
        /// Either argument may be left out: a null ID or an empty name adds no parameter. Passing
        /// both sends two filters, and passing neither sends an empty set. No installID is sent,
        /// unlike the item data access methods.
        /// </summary>
        public MarketplaceItemSubcategory Get(int? marketplaceItemSubcategoryID, string subcategoryFullName)
        {
            var dapperParameters = new DynamicParameters();

            if (marketplaceItemSubcategoryID != null)
            {
                // The cast unwraps the nullable; the null check above ensures it has a value.
                dapperParameters.Add("ItemSubcategoryID", (int)marketplaceItemSubcategoryID);
            }

            if (!string.IsNullOrEmpty(subcategoryFullName))
            {
                dapperParameters.Add("SubcategoryFullName", subcategoryFullName);
            }

            return Database.QueryFirstOrDefault<MarketplaceItemSubcategory>(
                    "MarketplaceSubcategoryGet", dapperParameters, logger);
        }
    }
}
