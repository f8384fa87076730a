/*
 * Maps stock locations, their positions and their inventories to stored procedures through the
 * Database helper, sending the install's client id as installID on every call so each query is
 * scoped to one install. Reads either map one result set or, in Get, join five result sets into
 * one StockLocation graph. The unfiltered location list is cached in Redis per client id, and List
 * filters it in memory. Insert, Update and Delete drop that cache key before writing, so the next
 * List reloads from the database. Starting an inventory writes the row and then reads it back
 * through StockInventoryGet.
 */
namespace RalsaZo.DataAccess.Stock
{
    #region Using Directives

    using Dapper;
    using RalsaZo.Erp.Interfaces.Logging;
    using RalsaZo.Models.Common;
    using RalsaZo.Models.General;
    using RalsaZo.Models.Stock;
    using RalsaZo.Utils;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    #endregion


    public class StockLocationDataAccess
    {
        #region Construtor

        /// <summary>
        /// Both dependencies are stored as given. installAttributes supplies the client id and the
        /// current time used by the procedure calls, and logger is passed through to each Database
        /// and RedisHelper call.
        /// </summary>
        public StockLocationDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        #endregion


        #region Private Fields

        /// <summary>
        /// Set once in the constructor. Its ClientId is also the suffix of the Redis cache key, so
        /// each client has its own cached list.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        #endregion


        #region Public Methods

        /// <summary>
        /// Loads one location with its storage type, positions, item summaries and inventories in
        /// one QueryMultiple call. Only the first row of Result2 becomes the storage type, while
        /// the other three sets are attached whole.
        /// </summary>
        public StockLocation Get(int stockLocationID)
        {
            DynamicParameters param = new DynamicParameters();

            param.Add("installID", installAttributes.ClientId);
            param.Add("stockLocationID", stockLocationID);
            var result = Database.QueryMultiple<StockLocation, StorageType, StockPosition, StockItemSummary, StockInventory>("StockLocationGet", param, logger, 180);
            StockLocation stockLocation = result.Result1.FirstOrDefault();
            // Get assumes the procedure returns its five result sets in this order; FirstOrDefault
            // gives null for an unknown id, and null is then returned.
            if (stockLocation == null)
            {
                return null;
            }
            stockLocation.StorageType = result.Result2.FirstOrDefault();
            stockLocation.Positions = result.Result3;
            stockLocation.Items = result.Result4;
            stockLocation.Inventories = result.Result5;
            return stockLocation;
        }

        /// <summary>
        /// InMoveStockComposite is forwarded unchanged to StockLocationGetByItemID. Nothing is
        /// cached here, so each call queries the database.
        /// </summary>
        public List<StockLocation> GetByItemID(int itemID, bool InMoveStockComposite)
        {
            DynamicParameters param = new DynamicParameters();

            param.Add("installID", installAttributes.ClientId);
            param.Add("itemID", itemID);
            param.Add("InMoveStockComposite", InMoveStockComposite);
            return Database.Query<StockLocation>("StockLocationGetByItemID", param, logger);
        }

        /// <summary>
        /// A null argument means no filter on that field, and non-null filters stack: List(3, true)
        /// keeps only active locations of storage type 3. Filtering always runs after the cache
        /// lookup, on lists built with ToList.
        /// </summary>
        public List<StockLocation> List(int? storageTypeID = null, bool? active = null, bool? usePosition = null)
        {

            //declaração da chave de cache Redis
            string cacheKey = $"dbcache-stocklocationlist-{installAttributes.ClientId.ToString()}";

            //busco registro em cache
            List<StockLocation> cacheEntry = RedisHelper.GetCache<List<StockLocation>>(logger, cacheKey);

            //se o cache não estiver presente/expirou...
            if (cacheEntry == null)
            {
                //cria objeto de parametros para buscar a lista na procedure
                var param = new DynamicParameters();
                param.Add("installID", installAttributes.ClientId);

                //adiciona nova entrada em cache, com lifetime de 60 minutos
                cacheEntry = Database.Query<StockLocation>("StockLocationList", param, logger);
                // The full list for the client is stored, not a filtered result, so one cache
                // entry serves every filter combination.
                RedisHelper.SetCache(logger, cacheKey, cacheEntry, TimeSpan.FromMinutes(60));
            }

            //filtra a entrada em memória
            if (storageTypeID != null)
            {
                cacheEntry = cacheEntry.Where(x => x.StorageTypeID == storageTypeID).ToList();
            }

            if (active != null)
            {
                cacheEntry = cacheEntry.Where(x => x.Active == active).ToList();
            }

            if (usePosition != null)
            {
                cacheEntry = cacheEntry.Where(x => x.UsePosition == usePosition).ToList();
            }

            // With no filters, the list read from the cache or from the query is returned without
            // further filtering.
            return cacheEntry;
        }


        /// <summary>
        /// Pages item summaries for one location, and stockLocationID defaults to 1 when omitted.
        /// page and pageSize go both into the parameters and to ExecutePagedList.
        /// </summary>
        public PagedList<StockItemSummary> GetItensPagedList(int page = 1, int pageSize = 20 , int stockLocationID = 1 , string searchString = null )
        {
            var param = new DynamicParameters();

            param.Add("installID", installAttributes.ClientId);
            param.Add("page", page);
            param.Add("pageSize", pageSize);
            param.Add("stockLocationID", stockLocationID);


            // A null or empty search string is left out of the parameters instead of being sent as
            // an empty value.
            if (!string.IsNullOrEmpty(searchString))
            {
                param.Add("searchString", searchString);
            }

            return Database.ExecutePagedList<StockItemSummary>("StockRoomLocationPagedList", page, pageSize, param, logger);
        }
        

        /// <summary>
        /// Unlike List, this calls the database every time and leaves filtering to the procedure.
        /// Each optional filter is added only when supplied.
        /// </summary>
        public PagedList<StockLocation> GetPagedList(int page = 1, int pageSize = 20, string searchString = null, int? storageTypeID = null, bool? active = null, bool? usePosition = null)
        {
            var param = new DynamicParameters();

            param.Add("installID", installAttributes.ClientId);
            param.Add("page", page);
            param.Add("pageSize", pageSize);

            if (!string.IsNullOrEmpty(searchString))
            {
                param.Add("searchString", searchString);
            }

            if (storageTypeID != null)
            {
                param.Add("storageTypeID", storageTypeID);
            }

            if (active != null)
            {
                // active is sent as an int, so active = false becomes 0, while usePosition is sent
                // as a bool.
                param.Add("active", active == true ? 1 : 0);
            }

            if (usePosition != null)
            {
                param.Add("usePosition", usePosition);
            }

            return Database.ExecutePagedList<StockLocation>("StockLocationPagedList", page, pageSize, param, logger);
        }

        /// <summary>
        /// The key is built the same way as in List, so deleting it makes the next List reload and
        /// include the new row.
        /// </summary>
        public void Insert(StockLocation stockLocation)
        {
            //cria chave de cache e faz a remoção do registro no repositório de cache (Redis)
            string cacheKey = $"dbcache-stocklocationlist-{installAttributes.ClientId.ToString()}";
            RedisHelper.DeleteCache(logger, cacheKey);

            DynamicParameters param = new DynamicParameters();

            param.Add("installID", installAttributes.ClientId);
            param.Add("name", stockLocation.Name);
            param.Add("storageTypeID", stockLocation.StorageTypeID);
            param.Add("active", stockLocation.Active);
            param.Add("system", stockLocation.System);
            param.Add("usePosition", stockLocation.UsePosition);

            // The scalar returned by StockLocationInsert is written back into the caller's object
            // as its StockLocationID.
            stockLocation.StockLocationID = Database.ExecuteScalar("StockLocationInsert", param, logger);
        }

        /// <summary>
        /// Sends the same fields as Insert, apart from System, which is not passed, plus the id
        /// that selects the row.
        /// </summary>
        public void Update(StockLocation stockLocation)
        {
            //cria chave de cache e faz a remoção do registro no repositório de cache (Redis)
            string cacheKey = $"dbcache-stocklocationlist-{installAttributes.ClientId.ToString()}";
            RedisHelper.DeleteCache(logger, cacheKey);

            DynamicParameters param = new DynamicParameters();

            param.Add("installID", installAttributes.ClientId);
            param.Add("stockLocationID", stockLocation.StockLocationID);
            param.Add("name", stockLocation.Name);
            param.Add("storageTypeID", stockLocation.StorageTypeID);
            param.Add("active", stockLocation.Active);
            param.Add("usePosition", stockLocation.UsePosition);

            Database.Execute("StockLocationUpdate", param, logger, 180);
        }

        /// <summary>
        /// Clears the cached list the same way as Insert and Update before running
        /// StockLocationDelete.
        /// </summary>
        public void Delete(int stockLocationID)
        {
            //cria chave de cache e faz a remoção do registro no repositório de cache (Redis)
            string cacheKey = $"dbcache-stocklocationlist-{installAttributes.ClientId.ToString()}";
            RedisHelper.DeleteCache(logger, cacheKey);

            DynamicParameters param = new DynamicParameters();

            param.Add("installID", installAttributes.ClientId);
            param.Add("stockLocationID", stockLocationID);

            Database.Execute("StockLocationDelete", param, logger, 180);
        }

        /// <summary>
        /// Calls StockLocationListDependencies for one location. Nothing here ties the result to
        /// Delete, so callers choose whether to check it first.
        /// </summary>
        public List<RecordDependencyItem> ListDependencies(int stockLocationID)
        {
            DynamicParameters param = new DynamicParameters();

            param.Add("installID", installAttributes.ClientId);
            param.Add("stockLocationID", stockLocationID);

            return Database.Query<RecordDependencyItem>("StockLocationListDependencies", param, logger);
        }

        public List<StockLocationExport> Export(int stockLocationID)
        {
            DynamicParameters param = new DynamicParameters();

            param.Add("installID", installAttributes.ClientId);
            param.Add("stockLocationID", stockLocationID);

            return Database.Query<StockLocationExport>("StockLocationExport", param, logger);
        }
        #endregion

        #region Position Methods


        /// <summary>
        /// Sends numeric coordinates to StockPositionBatchInsert, unlike StockPositionInsert, which
        /// sends the street text as it is.
        /// </summary>
        public void StockPositionBatchInsert(StockPosition stockPosition)
        {
            DynamicParameters param = new DynamicParameters();

            param.Add("installID", installAttributes.ClientId);

            param.Add("StockLocationID", stockPosition.StockLocationID);
            // Subtracts 64 from the char code of the street's first character, so 'A' (65) becomes
            // 1 and 'C' (67) becomes 3. Later characters are ignored, and an empty Street throws
            // IndexOutOfRangeException.
            param.Add("StreetNumber", stockPosition.Street.ToCharArray()[0] - 64);
            param.Add("CorridorNumber", stockPosition.Corridor);
            param.Add("ShelfNumber", stockPosition.Shelf);
            param.Add("FloorNumber", stockPosition.Floor);

            Database.Execute("StockPositionBatchInsert", param, logger, 180);
        }



        /// <summary>
        /// Only StockPositionID and IsActive are read from the passed position; its other fields
        /// are not used.
        /// </summary>
        public void StockPositionUpdateIsActive(StockPosition stockPosition)
        {
            DynamicParameters param = new DynamicParameters();

            param.Add("installID", installAttributes.ClientId);

            param.Add("StockPositionID", stockPosition.StockPositionID);
            param.Add("IsActive", stockPosition.IsActive);

            Database.Execute("StockPositionUpdateIsActive", param, logger, 180);
        }

        public void StockPositionInsert(StockPosition stockPosition)
        {
            DynamicParameters param = new DynamicParameters();

            param.Add("installID", installAttributes.ClientId);

            param.Add("StockLocationID", stockPosition.StockLocationID);
            param.Add("Street", stockPosition.Street);
            param.Add("Corridor", stockPosition.Corridor);
            param.Add("Shelf", stockPosition.Shelf);
            param.Add("Floor", stockPosition.Floor);
           
            Database.Execute("StockPositionInsert", param, logger, 180);
        }

        public void StockPositionDelete(int stockPositionID)
        {
            DynamicParameters param = new DynamicParameters();

            param.Add("installID", installAttributes.ClientId);
            param.Add("stockPositionID", stockPositionID);

            Database.Execute("StockPositionDelete", param, logger, 180);
        }

        public List<RecordDependencyItem> StockPositionListDependencies(int stockPositionID)
        {
            DynamicParameters param = new DynamicParameters();

            param.Add("installID", installAttributes.ClientId);
            param.Add("stockPositionID", stockPositionID);

            return Database.Query<RecordDependencyItem>("StockPositionListDependencies", param, logger);
        }



        /// <summary>
        /// ItemGridID is added only when it has a value, so a null grid leaves the parameter out of
        /// the call.
        /// </summary>
        public List<StockPositionItemAmount> GetStockPositionItemAmount(int stockLocationID, int itemID, int? ItemGridID)
        {
            DynamicParameters param = new DynamicParameters();

            param.Add("installID", installAttributes.ClientId);
            param.Add("stockLocationID", stockLocationID);
            param.Add("itemID", itemID);
            if (ItemGridID != null) {
                    param.Add("ItemGridID", ItemGridID.Value);
            }

            return Database.Query<StockPositionItemAmount>("StockPositionItemAmount", param, logger);
        }
        #endregion

        #region Inventory Methods

        /// <summary>
        /// The start date comes from installAttributes.GetNow. The id returned by
        /// StockInventoryStart is then read back through StockInventoryGet, which makes a second
        /// database call.
        /// </summary>
        public StockInventory StockInventoryStart(int stockLocationID)
        {
            DynamicParameters param = new DynamicParameters();

            param.Add("installID", installAttributes.ClientId);
            param.Add("stockLocationID", stockLocationID);
            param.Add("startDate", installAttributes.GetNow());

            int inventoryId = Database.ExecuteScalar("StockInventoryStart", param, logger);

            return StockInventoryGet(inventoryId);
        }


        /// <summary>
        /// The end date also comes from GetNow, and the scalar returned by StockInventoryEnd is
        /// discarded.
        /// </summary>
        public void StockInventoryEnd(int stockInventoryID, int approvalUserID)
        {
            DynamicParameters param = new DynamicParameters();

            param.Add("installID", installAttributes.ClientId);
            param.Add("stockInventoryID", stockInventoryID);
            param.Add("approvalUserID", approvalUserID);
            param.Add("endDate", installAttributes.GetNow());

            Database.ExecuteScalar("StockInventoryEnd", param, logger);
        }

        /// <summary>
        /// Cancels by location, not by inventory id, and returns the procedure's scalar result to
        /// the caller.
        /// </summary>
        public int StockInventoryCancel(int stockLocationID)
        {
            DynamicParameters param = new DynamicParameters();

            param.Add("installID", installAttributes.ClientId);
            param.Add("stockLocationID", stockLocationID);

            return Database.ExecuteScalar("StockInventoryCancel", param, logger);
        }


        /// <summary>
        /// Reads one inventory by id. StockInventoryStart relies on it to return the inventory it
        /// has just created.
        /// </summary>
        public StockInventory StockInventoryGet(int stockInventoryID)
        {
            DynamicParameters param = new DynamicParameters();

            param.Add("installID", installAttributes.ClientId);
            param.Add("stockInventoryID", stockInventoryID);

            return Database.QuerySingleOrDefault<StockInventory>("StockInventoryGet", param, logger );


        }


        #endregion  
    }
}
