/*
 * Reads and writes point-of-sale records for one install and keeps single records cached through
 * RedisHelper under a key built from the client ID and POS ID. Get reads the cache first and, on a
 * miss, loads the record and its CfeConfiguration from the database and caches them. Update,
 * Insert and Deactivate drop that key around their writes, and Update and Insert then return the
 * record through Get. List and the install-wide new-version flag go straight to the database
 * without caching.
 */
using System.Collections.Generic;
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Pos;
using RalsaZo.Utils;
using RalsaZo.Models.Configuration;
using System.Linq;

namespace RalsaZo.DataAccess.Configuration
{
    using Pos = RalsaZo.Models.Pos.Pos;

    public class PosConfigurationDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        #region Constructors

        public PosConfigurationDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        #endregion Constructors

        /// <summary>
        /// With no posID, only installID is sent; with one, PosID is passed as well. This method
        /// neither reads nor fills the cache.
        /// </summary>
        public List<Pos> List(int? posID = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            if (posID.HasValue)
            {
                parameters.Add("PosID", posID);
            }
            return Database.Query<Pos>("PosList", parameters, logger);
        }

        public Pos Update(Pos pos)
        {
            // The cached copy is dropped before and after the write so the Get below reloads it from the
            // database rather than returning the stale entry.
            string cacheKey = string.Format("dbcache-posget-{0}-{1}", installAttributes.ClientId.ToString(), pos.PosID.ToString());

            RedisHelper.DeleteCache(logger , cacheKey);

            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("PosID", pos.PosID);
            parameters.Add("Name", pos.Name);
            parameters.Add("KeyControl", pos.KeyControl);
            parameters.Add("UsePrinter", pos.UsePrinter);
            parameters.Add("UseViewReport", pos.UseViewReport);
            parameters.Add("UseLocalDesktop", pos.UseLocalDesktop);
            parameters.Add("InUse", pos.InUse);
            parameters.Add("PosTypeID", pos.PosTypeID);
            parameters.Add("Active", pos.Active);
            parameters.Add("StockLocationID", pos.StockLocationID);

            Database.Execute("PosUpdate", parameters, logger, 180);
            RedisHelper.DeleteCache(logger, cacheKey);
            return Get(pos.PosID);
        }

        /// <summary>
        /// Insert sends neither KeyControl nor Active, both of which Update sends. The cache key
        /// here is built from the incoming PosID, before the database returns the new ID.
        /// </summary>
        public Pos Insert(Pos pos)
        {
            string cacheKey = string.Format("dbcache-posget-{0}-{1}", installAttributes.ClientId.ToString(), pos.PosID.ToString());

            RedisHelper.DeleteCache(logger, cacheKey);

            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("Name", pos.Name);
            parameters.Add("UsePrinter", pos.UsePrinter);
            parameters.Add("UseViewReport", pos.UseViewReport);
            parameters.Add("UseLocalDesktop", pos.UseLocalDesktop);
            parameters.Add("InUse", pos.InUse);
            parameters.Add("PosTypeID", pos.PosTypeID);
            parameters.Add("StockLocationID", pos.StockLocationID);

            int posID = Database.ExecuteScalar("PosInsert", parameters, logger);
            // Reading back through Get returns the stored record with its CfeConfiguration and
            // caches it under the new ID.
            return Get(posID);
        }

        public Pos Get(int posID)
        {
            // For client 7 and POS 12 the key is dbcache-posget-7-12; Update, Insert and
            // Deactivate build the same format, so they clear the entry that Get fills.
            string cacheKey = string.Format("dbcache-posget-{0}-{1}", installAttributes.ClientId.ToString(), posID.ToString());

            Pos pos = RedisHelper.GetCache<Pos>(logger, cacheKey);
            if (pos != null)
            {
                return pos;
            }

            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("PosID", posID);
            // PosGet yields two result sets: the first holds the POS row and the second its
            // CfeConfiguration.
            var result = Database.QueryMultiple<Pos, CfeConfiguration>("PosGet", parameters, logger, 180);

            pos = result.Result1.FirstOrDefault();
            // When no POS row comes back, no configuration is attached and null is returned.
            if (pos != null)
            {
                pos.CfeConfiguration = result.Result2.FirstOrDefault();
            }

            // The entry is kept for 60 minutes, and SetCache is called even when pos is null.
            RedisHelper.SetCache(logger, cacheKey, pos, System.TimeSpan.FromMinutes(60));

            return pos;
        }

        /// <summary>
        /// As in Update, the key is dropped before the write and again after it, so a Get that runs
        /// in between cannot leave the pre-deactivation record in the cache.
        /// </summary>
        public void Deactivate(int posID, string keyControl)
        {
            string cacheKey = string.Format("dbcache-posget-{0}-{1}", installAttributes.ClientId.ToString(), posID.ToString());

            RedisHelper.DeleteCache(logger, cacheKey);

            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("PosID", posID);
            parameters.Add("KeyControl", keyControl);

            Database.Execute("PosDeactivate", parameters, logger, 180);
            RedisHelper.DeleteCache(logger, cacheKey);
        }

        public void UsePosNewVersionSave(bool usePosNewVersion)
        {
            var posParameters = new DynamicParameters();
            posParameters.Add("installID", installAttributes.ClientId);
            posParameters.Add("usePosNewVersion", usePosNewVersion);

            Database.Execute("PosConfigurationUseNewVersionSave", posParameters, logger, 180);
        }

        /// <summary>
        /// Reads the install-wide flag stored by UsePosNewVersionSave; neither of these two methods
        /// touches the cache.
        /// </summary>
        public bool UsePosNewVersionGet()
        {
            var posParameters = new DynamicParameters();
            posParameters.Add("installID", installAttributes.ClientId);

            return Database.QueryFirstOrDefault<bool>("PosConfigurationUseNewVersionGet", posParameters, logger);
        }
    }
}
