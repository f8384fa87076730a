/*
 * Reads bot data for the admin side. GetBotContent fetches a JSON text file from S3 storage.
 * BotInstallInfoGet reads install info through a Redis cache; on a miss it loads the info from
 * BotDataAccess and writes it back for 90 minutes.
 */
using System;
using RalsaZo.DataAccess.General;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.General;
using RalsaZo.Utils;

namespace RalsaZo.Business.General
{
    public class BotBusiness
    {
        /// <summary>
        /// Format pattern for the per-install cache key; installID 42 gives "BotInstallInfoGet_42".
        /// </summary>
        private const string CACHE_BOT_INSTALLINFO_GET = "BotInstallInfoGet_{0}";

        public string GetBotContent()
        {
            return AmazonHelper.DownloadText(AmazonHelper.S3Places.AdminBots, 0, "bot-content.json", null);
        }

        public BotInstallInfo BotInstallInfoGet(int installID, ILogger logger, bool forceClearCache = false)
        {
            string cacheKey = String.Format(CACHE_BOT_INSTALLINFO_GET, installID);
            BotInstallInfo botInstallInfo = null;

            // forceClearCache skips only the read; the freshly loaded value still replaces the
            // cached entry.
            if (!forceClearCache)
            {
                botInstallInfo = RedisHelper.GetCache<BotInstallInfo>(logger, cacheKey);
            }

            if (botInstallInfo == null)
            {
                botInstallInfo = new BotDataAccess(logger).BotInstallInfoGet(installID);
                RedisHelper.SetCache(logger, cacheKey, botInstallInfo, TimeSpan.FromMinutes(90));
            }

            return botInstallInfo;
        }
    }
}
