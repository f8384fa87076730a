/*
 * Reads and writes colors for one client install through named stored procedures, and every call
 * is scoped by the install's ClientId as installID. List serves a per-client Redis entry for up to
 * 60 minutes; on a miss, it loads the list from the database and stores it. Insert, Update and
 * Delete each delete that entry before writing, so the next List call reloads.
 */
using System;
using System.Collections.Generic;
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.Catalog
{
    public class ColorDataAccess
    {
        private readonly InstallAttributes installAttributes;

        private readonly ILogger logger;

        public ColorDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public Color Get(int colorID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("colorID", colorID);

            var color = Database.QuerySingleOrDefault<Color>("ColorGet", parameters, logger);
            
            return color;
        }

        public List<Color> List()
        {
            // Follows the same per-client pattern as categories; for example, ClientId 7 gives
            // "dbcache-colorlist-7". The write methods rebuild this exact string to clear it.
            string cacheKey = string.Format("dbcache-colorlist-{0}", installAttributes.ClientId.ToString());
            var ColorList = RedisHelper.GetCache<List<Color>>(logger, cacheKey);
            // Only a null cache result triggers the database query; a cached empty list is
            // returned as is.
            if (ColorList != null) return ColorList;

            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            ColorList = Database.Query<Color>("ColorList", parameters, logger);
            RedisHelper.SetCache(logger, cacheKey, ColorList, TimeSpan.FromMinutes(60));

            return ColorList;
        }

        public void Insert(Color color)
        {
            string cacheKey = string.Format("dbcache-colorlist-{0}", installAttributes.ClientId.ToString());
            // Deleting the entry first makes the next List call include the new color.
            RedisHelper.DeleteCache(logger, cacheKey);

            var parameters = new DynamicParameters();
            
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("name", color.Name);
            parameters.Add("image", color.Image);

            // The scalar from ColorInsert becomes the new ColorID on the caller's object.
            color.ColorID = Database.ExecuteScalar("ColorInsert", parameters, logger);
        }

        public void Update(Color color)
        {
            string cacheKey = string.Format("dbcache-colorlist-{0}", installAttributes.ClientId.ToString());
            RedisHelper.DeleteCache(logger, cacheKey);

            var parameters = new DynamicParameters();

            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("ColorID", color.ColorID);
            parameters.Add("name", color.Name);
            parameters.Add("image", color.Image);

            Database.Execute("ColorUpdate", parameters, logger);
        }

        public void Delete(int colorID)
        {
            string cacheKey = string.Format("dbcache-colorlist-{0}", installAttributes.ClientId.ToString());
            // Because the key is removed before the procedure runs, a failing delete still costs
            // only one extra reload of the list.
            RedisHelper.DeleteCache(logger, cacheKey);

            var parameters = new DynamicParameters();

            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("colorID", colorID);

            Database.Execute("ColorDelete", parameters, logger);
        }
    }
}
