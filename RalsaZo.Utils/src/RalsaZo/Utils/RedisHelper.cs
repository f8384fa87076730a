/*
 * Static entry point for Redis caching. Each call obtains one process-wide RedisClient, created on
 * first use, runs one operation on it and logs the operation with timings. The get and set methods
 * return null, default or nothing when "Redis.Enabled" is off. DeleteCache, ClearAllCache and
 * ListKeys skip that check and rely on GetRedisInstance returning null when Redis is disabled and
 * no client exists yet. The first logger that creates the client decides its configuration, and
 * later calls reuse that client whatever their own logger's settings are.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using StackExchange.Redis;
using Parser = RalsaZo.Library.Parser;

namespace RalsaZo.Utils
{
    public static partial class RedisHelper
    {
        #region props

        /// <summary>
        /// Set once by GetRedisInstance after a successful Connect and never reset in this class.
        /// Every caller shares it.
        /// </summary>
        private static RedisClient staticRedisInstance;

        #endregion

        #region methods publicos

        public static T GetCache<T>(ILogger logger, string key, TimeSpan? newExpiry = null) where T : class
        {
            if (!IsEnabled(logger)) return default(T);

            // timeConnection measures only obtaining the client, so it includes the connect time
            // on the first call and is near zero afterwards. elapsedTime covers that plus the
            // Redis operation.
            var sw = System.Diagnostics.Stopwatch.StartNew();
            var redisClient = GetRedisInstance(logger);
            var timeConnection = sw.ElapsedMilliseconds;

            // A missing key returns null. When newExpiry is set, the key's expiry is renewed on
            // every read.
            var result = redisClient.GetObject<T>(key, newExpiry);

            logger.WriteCacheGet("Redis Get -- databaseID=" + redisClient.DatabaseID + ", key=" + key,
                "connectionTime=" + timeConnection + "ms", elapsedTime: sw.ElapsedMilliseconds);

            return result;
        }

        public static string GetCacheString(ILogger logger, string key, TimeSpan? newExpiry = null)
        {
            if (!IsEnabled(logger)) return null;

            var sw = System.Diagnostics.Stopwatch.StartNew();
            var redisClient = GetRedisInstance(logger);
            var timeConnection = sw.ElapsedMilliseconds;

            var result = redisClient.GetValue(key, newExpiry);

            logger.WriteCacheGet("Redis Get -- databaseID=" + redisClient.DatabaseID + ", key=" + key,
                "connectionTime=" + timeConnection + "ms", elapsedTime: sw.ElapsedMilliseconds);

            return result;
        }

        /// <summary>
        /// keys become the script's KEYS and values its ARGV. The script's reply must be JSON that
        /// fits T.
        /// </summary>
        public static T GetCacheUsingScript<T>(ILogger logger, string script, string[] keys, string[] values) where T : class
        {
            if (!IsEnabled(logger)) return default(T);

            var sw = System.Diagnostics.Stopwatch.StartNew();
            var redisClient = GetRedisInstance(logger);
            var timeConnection = sw.ElapsedMilliseconds;

            var result = redisClient.GetObjectUsingScript<T>(script, keys, values);

            // The log entry carries the whole script text where the other methods log a key.
            logger.WriteCacheGet(
                "Redis GetUsingScript -- databaseID=" + redisClient.DatabaseID + ", script=" + script,
                "connectionTime=" + timeConnection + "ms", elapsedTime: sw.ElapsedMilliseconds);

            return result;
        }

        public static string GetCacheStringUsingScript(ILogger logger, string script, string[] keys, string[] values)
        {
            if (!IsEnabled(logger)) return null;

            var sw = System.Diagnostics.Stopwatch.StartNew();
            var redisClient = GetRedisInstance(logger);
            var timeConnection = sw.ElapsedMilliseconds;

            var result = redisClient.GetValueUsingScript(script, keys, values);

            logger.WriteCacheGet(
                "Redis GetUsingScript -- databaseID=" + redisClient.DatabaseID + ", script=" + script,
                "connectionTime=" + timeConnection + "ms", elapsedTime: sw.ElapsedMilliseconds);

            return result;
        }

        public static void SetCache<T>(ILogger logger, string key, T obj, TimeSpan expiry) where T : class
        {
            // A null object is never written. This check runs before the enabled check, so it
            // returns even when Redis is on.
            if (obj == null) return;
            if (!IsEnabled(logger)) return;

            var sw = System.Diagnostics.Stopwatch.StartNew();
            var redisClient = GetRedisInstance(logger);
            var timeConnection = sw.ElapsedMilliseconds;

            // expiry is not optional here, so every entry written through this helper gets a time
            // to live.
            redisClient.SetObject(key, obj, expiry);

            logger.WriteCacheSet("Redis Set -- databaseID=" + redisClient.DatabaseID + ", key=" + key,
                "connectionTime=" + timeConnection + "ms", elapsedTime: sw.ElapsedMilliseconds);
        }

        public static void SetCacheString(ILogger logger, string key, string value, TimeSpan expiry)
        {
            if (value == null) return;
            if (!IsEnabled(logger)) return;

            var sw = System.Diagnostics.Stopwatch.StartNew();
            var redisClient = GetRedisInstance(logger);
            var timeConnection = sw.ElapsedMilliseconds;

            redisClient.SetValue(key, value, expiry);

            logger.WriteCacheSet("Redis Set -- databaseID=" + redisClient.DatabaseID + ", key=" + key,
                "connectionTime=" + timeConnection + "ms", elapsedTime: sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// There is no enabled check here. When Redis is disabled and no client exists, the delete
        /// is skipped, but the message is still logged with an empty databaseID.
        /// </summary>
        public static void DeleteCache(ILogger logger, string key)
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            var redisClient = GetRedisInstance(logger);
            var timeConnection = sw.ElapsedMilliseconds;
            redisClient?.DeleteKey(key);

            logger.WriteMessage("Redis Delete Key -- databaseID=" + redisClient?.DatabaseID + ", key=" + key,
                "connectionTime=" + timeConnection + "ms", elapsedTime: sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// With Redis disabled and no client created yet, there is no client and nothing is
        /// cleared.
        /// </summary>
        public static void ClearAllCache(ILogger logger)
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            var redisClient = GetRedisInstance(logger);
            var timeConnection = sw.ElapsedMilliseconds;

            redisClient?.ClearAllCache();

            logger.WriteMessage("Redis clear all cache -- databaseID=" + redisClient?.DatabaseID,
                "connectionTime=" + timeConnection + "ms", elapsedTime: sw.ElapsedMilliseconds);
        }

        public static List<string> ListKeys(ILogger logger)
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            var redisClient = GetRedisInstance(logger);
            var timeConnection = sw.ElapsedMilliseconds;

            // No client gives an empty list rather than null.
            var result = redisClient?.ListKeys() ?? new List<string>();

            logger.WriteCacheGet("Redis ListKeys -- databaseID=" + redisClient?.DatabaseID,
                "connectionTime=" + timeConnection + "ms", elapsedTime: sw.ElapsedMilliseconds);

            return result;
        }

        #endregion

        #region methods privados

        /// <summary>
        /// Reads "Redis.Enabled" from the logger's AppSettings when that dictionary has entries,
        /// and otherwise from the process configuration. This is the same choice
        /// RedisConfig.CreateFromConfig makes.
        /// </summary>
        public static bool IsEnabled(ILogger logger)
        {
            if (logger.AppSettings == null || logger.AppSettings.Count < 1)
                return Configuration.GetBool("Redis.Enabled", false, false);
            return Configuration.GetBoolFromDictionary(logger.AppSettings, "Redis.Enabled", false, false);
        }

        /// <summary>
        /// Obtém uma instância de RedisClient a partir do app config
        /// </summary>
        /// <param name="logger">Logger do sistema</param>
        private static RedisClient GetRedisInstance(ILogger logger)
        {
            // An existing client is returned without checking IsEnabled again. Turning Redis off
            // later therefore does not stop delete, clear or list calls.
            if (staticRedisInstance != null) return staticRedisInstance;

            if (!IsEnabled(logger)) return null;

            //cria uma config a partir do arquivo de config (app.config / web.config)
            var config = RedisConfig.CreateFromConfig(logger);

            var client = new RedisClient();
            // If Connect throws, staticRedisInstance stays null and the next call tries to connect
            // again.
            client.Connect(config);

            staticRedisInstance = client;

            return client;
        }

        #endregion 
    }
}
