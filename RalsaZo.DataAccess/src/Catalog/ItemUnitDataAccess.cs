/*
 * Reads and writes the current install's item units through stored procedures, and keeps the full
 * unit list in a Redis cache. List serves that cache first, and on a miss fills it from
 * ItemUnitList for 60 minutes. Insert, Update and Delete each drop both the cached list and a
 * separate sync key before writing, so the next List call reloads from the database. Every call
 * passes the install's client id as a parameter.
 */
using System;
using System.Collections.Generic;
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.General;
using RalsaZo.Utils;
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;

namespace RalsaZo.DataAccess.Catalog
{
    public class ItemUnitDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        public ItemUnitDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }
        /// <summary>
        /// Both keys end in the client id, so with client id 42 the cleared keys are
        /// "sync-itemunit-42" and "dbcache-itemunitlist-42", and other installs' entries stay.
        /// </summary>
        public void Insert(ItemUnit itemUnit)
        {
            var cacheKeyIntegration = $"sync-itemunit-{installAttributes.ClientId.ToString()}";
            RedisHelper.DeleteCache(logger, cacheKeyIntegration);
            var cacheKeyItemMeasureUnitList = $"dbcache-itemunitlist-{installAttributes.ClientId.ToString()}";
            RedisHelper.DeleteCache(logger, cacheKeyItemMeasureUnitList);
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("name", itemUnit.Name);
            parameters.Add("code", itemUnit.Code);
            // The id returned by ItemUnitInsert is written back onto the passed object, so callers
            // read the new id from itemUnit after the call.
            itemUnit.ItemUnitID = Database.ExecuteScalar("ItemUnitInsert", parameters, logger);
        }
        public void Update(ItemUnit itemUnit)
        {
            var cacheKeyIntegration = $"sync-itemunit-{installAttributes.ClientId.ToString()}";
            RedisHelper.DeleteCache(logger, cacheKeyIntegration);
            var cacheKeyItemMeasureUnitList = $"dbcache-itemunitlist-{installAttributes.ClientId.ToString()}";
            RedisHelper.DeleteCache(logger, cacheKeyItemMeasureUnitList);
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("itemUnitID", itemUnit.ItemUnitID);
            parameters.Add("name", itemUnit.Name);
            parameters.Add("code", itemUnit.Code);
            Database.Execute("ItemUnitUpdate", parameters, logger, 180);
        }
        public void Delete(int itemUnitID)
        {
            var cacheKeyIntegration = $"sync-itemunit-{installAttributes.ClientId.ToString()}";
            RedisHelper.DeleteCache(logger, cacheKeyIntegration);
            var cacheKeyItemMeasureUnitList = $"dbcache-itemunitlist-{installAttributes.ClientId.ToString()}";
            RedisHelper.DeleteCache(logger, cacheKeyItemMeasureUnitList);
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("itemUnitID", itemUnitID);
            Database.Execute("ItemUnitDelete", parameters, logger, 180);
        }
        /// <summary>
        /// Not cached: this reads from ItemUnitGet even when the list is cached, and a caller gets
        /// null when no row comes back.
        /// </summary>
        public ItemUnit Get(int itemUnitID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("itemUnitID", itemUnitID);
            return Database.QuerySingleOrDefault<ItemUnit>("ItemUnitGet", parameters, logger);
        }
        /// <summary>
        /// The name is sent as SearchTerm, so ItemUnitGetByName decides how names match.
        /// </summary>
        public ItemUnit GetByName(string unitName)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("SearchTerm", unitName);

            return Database.QuerySingleOrDefault<ItemUnit>("ItemUnitGetByName", parameters, logger);
        }
        public List<ItemUnit> List()
        {
            // This is the same key the write methods delete, so any insert, update or delete for
            // this install forces the next call to reload.
            var cacheKey = $"dbcache-itemunitlist-{installAttributes.ClientId.ToString()}";
            var listInCache = RedisHelper.GetCache<List<ItemUnit>>(logger, cacheKey);
            // A null from the cache counts as a miss; a cached empty list is not null and is
            // returned as is.
            if (listInCache != null)
                return listInCache;

            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            listInCache = Database.Query<ItemUnit>("ItemUnitList", parameters, logger);

            // The loaded list is stored even when empty, and rows changed outside these methods
            // show only after the 60 minutes expire.
            RedisHelper.SetCache<List<ItemUnit>>(logger, cacheKey, listInCache, TimeSpan.FromMinutes(60));
            return listInCache;
        }
        /// <summary>
        /// page and pageSize go both into the procedure parameters and to ExecutePagedList, which
        /// builds the PagedList; with the defaults, page 1 of size 20 is requested.
        /// </summary>
        public PagedList<ItemUnit> GetPagedList(int page = 1, int pageSize = 20, string name = null, string code = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("page", page);
            parameters.Add("pageSize", pageSize);

            // Empty strings are treated like null: the filter parameter is left out of the call
            // rather than sent empty.
            if (!string.IsNullOrEmpty(name))
                parameters.Add("name", name);
            if (!string.IsNullOrEmpty(code))
                parameters.Add("code", code);
            
            return Database.ExecutePagedList<ItemUnit>("ItemUnitPagedList", page, pageSize, parameters, logger);
        }

        public List<RecordDependencyItem> ListDependencies(int itemUnitID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("itemUnitID", itemUnitID);
            return Database.Query<RecordDependencyItem>("ItemUnitListDependencies", parameters, logger);
        }
    }
}
