/*
 * Reads, caches and saves a user's favorites. UserFavoritesGet looks in Redis first, then falls
 * back to FavoritesDataAccess and refills the cache for 180 seconds. The other methods go straight
 * to the data access layer, so saves made here do not touch the cached entry; it stays until it
 * expires or a caller forces a reload.
 */
using RalsaZo.DataAccess.General;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.General.Favorites;
using System;
using System.Collections.Generic;
using RalsaZo.Utils;

namespace RalsaZo.Business.General
{
    public class FavoritesBusiness
    {
        private InstallAttributes installAttributes;
        private readonly ILogger logger;

        #region Constructor

        public FavoritesBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        #endregion Constructor

        #region Methods

        public UserFavorites UserFavoritesGet(int userID, bool forceClearCache = false)
        {
            // The key holds both the client ID and the user ID. Client 7 and user 42 give
            // "UserFavorite_7_42", so entries from different installs never mix.
            var redisKey = string.Format("UserFavorite_{0}_{1}", installAttributes.ClientId, userID.ToString());
            UserFavorites ret = null;
            // With forceClearCache the cached value is skipped, but the fresh database result
            // below still overwrites the cache.
            if (!forceClearCache)
            {
                ret = RedisHelper.GetCache<UserFavorites>(this.logger, redisKey);
                if (ret != null) return ret;
            }

            ret = new FavoritesDataAccess(installAttributes, logger).UserFavoritesGet(userID);

            RedisHelper.SetCache(this.logger, redisKey, ret, TimeSpan.FromSeconds(180));

            return ret;
        }

        public UserFavorite UserFavoriteGet(int userID, int userFavoriteID)
        {
            return new FavoritesDataAccess(installAttributes, logger).UserFavoriteGet(userID, userFavoriteID);
        }

        public UserFavorite UserFavoriteSave(int userID, UserFavorite userFavorite)
        {
            // An ID of 0 marks a favorite that is not yet stored, so it is inserted; any other ID
            // updates the existing row.
            if (userFavorite.UserFavoriteID == 0)
            {
                return new FavoritesDataAccess(installAttributes, logger).UserFavoriteInsert(userID, userFavorite);
            }
            else
            {
                return new FavoritesDataAccess(installAttributes, logger).UserFavoriteUpdate(userID, userFavorite);
            }
        }

        public void UserFavoriteListSave(int userID, List<UserFavorite> userFavoriteList)
        {
            // An empty list makes no data access call at all, while a null list throws when its
            // count is read.
            if (userFavoriteList.Count > 0)
            {
                new FavoritesDataAccess(installAttributes, logger).UserFavoriteListInsert(userID, userFavoriteList);
            }
        }

        public List<FavoritePage> FavoritePageList(int userID)
        {
            return new FavoritesDataAccess(installAttributes, logger).FavoritePageList(userID);
        }

        #endregion
    }
}
