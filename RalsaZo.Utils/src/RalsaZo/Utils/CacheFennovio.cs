/*
 * Stores JSON-serialized objects and plain strings in a distributed cache, and runs Redis-only
 * operations (flush, lock acquire, update and read) over a direct StackExchange.Redis connection.
 * The standard get, set and delete calls go through IDistributedCache and prefix each key with the
 * request's namespace. The legacy-compatible get and set paths, the lock methods and the flush use
 * one lazily created, process-wide multiplexer and send keys to Redis unprefixed. Most methods
 * catch exceptions, log them and return null, false or nothing. GetCacheStringAsync has no
 * try/catch, so its cache errors reach the caller.
 */
using RalsaZo.Common.Interfaces;
using RalsaZo.Common.Models;
using Microsoft.Extensions.Caching.Distributed;
using StackExchange.Redis;
using System;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;

namespace RalsaZo.Utils
{
    public class CacheFennovio
    {
        /// <summary>
        /// Used only by the non-legacy get, set and delete paths. The protected constructor leaves
        /// it null.
        /// </summary>
        private readonly IDistributedCache _cache;
        /// <summary>
        /// Static, so every instance shares it. It is built from the first non-empty connection
        /// string seen and then reused, whatever connection string later calls pass.
        /// </summary>
        private static IConnectionMultiplexer _legacyRedisMultiplexer;
        /// <summary>
        /// Guards only the creation of the shared multiplexer, not its use.
        /// </summary>
        private static readonly object _legacyRedisMultiplexerLock = new object();
        private static readonly JsonSerializerOptions FastJsonOptions = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        /// <summary>
        /// Protected CTOR para truco de magia de mocks
        /// (Constructor protegido para truco de magia de mocks usando Moq)
        /// </summary>
        protected CacheFennovio() { }

        /// <summary>
        /// The cache is stored without a null check.
        /// </summary>
        public CacheFennovio(IDistributedCache cache)
        {
            _cache = cache;
        }

        /// <summary>
        /// Returns null for a blank key, a cache miss or any exception, including a JSON parse
        /// failure, so callers cannot tell these apart. logGet turns off only the debug entries,
        /// not the error entries. legacyRedisCompatible sends the read to Redis directly with the
        /// bare key.
        /// </summary>
        public virtual async Task<T> GetCacheAsync<T>(RequestInfoFennovio requestInfoFennovio, ILoggerFennovio loggerFennovio, IConfigurationFennovio configurationFennovio, string key, TimeSpan? newExpiry = null, bool fastJson = false, bool logGet = true, bool legacyRedisCompatible = false) where T : class
        {
            // Validar que la key no sea vacía o nula
            if (string.IsNullOrWhiteSpace(key))
            {
                await loggerFennovio.LogAsync($"{nameof(CacheFennovio)} ERROR: Attempted to get cache with empty or null key", LogType.Error, requestInfoFennovio);
                return null;
            }

            try
            {
                if (legacyRedisCompatible)
                {
                    // The legacy path skips GetFullCacheKey. Key "orders" is read as "orders" even
                    // when the namespace is "t1", so entries written by the non-legacy path are
                    // not found there.
                    return await GetLegacyCompatibleCacheAsync<T>(requestInfoFennovio, loggerFennovio, configurationFennovio, key, newExpiry, fastJson, logGet);
                }

                string cacheResult;
                string fullKey = GetFullCacheKey(requestInfoFennovio, key);

                if (newExpiry == null)
                {
                    cacheResult = await _cache.GetStringAsync(fullKey);
                }
                else
                {
                    // Emulates a refresh by reading and then rewriting a hit with a new absolute
                    // expiry. With newExpiry of 10 minutes, a hit read at any time lives 10 more
                    // minutes from that moment. A miss is not written back.
                    cacheResult = await _cache.GetStringAsync(fullKey);
                    if (cacheResult != null) await _cache.SetStringAsync(fullKey, cacheResult, new DistributedCacheEntryOptions { AbsoluteExpirationRelativeToNow = newExpiry.Value });

                    // On this branch two debug entries are written per call: this one and the
                    // general Get entry below. This happens even on a miss.
                    if (logGet)
                        await loggerFennovio.LogAsync($"{nameof(CacheFennovio)} DEBUG Update Expiry Get: {key}", LogType.Debug, requestInfoFennovio);
                }
                if (logGet)
                    await loggerFennovio.LogAsync($"{nameof(CacheFennovio)} DEBUG Get: {key}", LogType.Debug, requestInfoFennovio);

                if (cacheResult == null) return null;

                // Both branches use System.Text.Json and differ only in options. A stored JSON
                // literal null deserializes to null, just like a miss.
                return fastJson ? JsonSerializer.Deserialize<T>(cacheResult, FastJsonOptions) : System.Text.Json.JsonSerializer.Deserialize<T>(cacheResult);
            }
            catch (Exception ex)
            {
                await loggerFennovio.LogAsync($"{nameof(CacheFennovio)} ERROR Get: {ex.Message}", LogType.Error, requestInfoFennovio);
                return null;
            }
        }

        /// <summary>
        /// Same key handling and refresh as GetCacheAsync, but it returns the raw string. It has no
        /// try/catch, so exceptions from the cache propagate. It has no logGet switch, and the
        /// update-expiry entry is logged on every call that passes newExpiry.
        /// </summary>
        public virtual async Task<string> GetCacheStringAsync(RequestInfoFennovio requestInfoFennovio, ILoggerFennovio loggerFennovio, IConfigurationFennovio configurationFennovio, string key, TimeSpan? newExpiry = null)
        {
            // Validar que la key no sea vacía o nula
            if (string.IsNullOrWhiteSpace(key))
            {
                await loggerFennovio.LogAsync($"{nameof(CacheFennovio)} ERROR: Attempted to get cache with empty or null key", LogType.Error, requestInfoFennovio);
                return null;
            }

            string cacheResult;
            string fullKey = GetFullCacheKey(requestInfoFennovio, key);

            if (newExpiry == null)
            {
                cacheResult = await _cache.GetStringAsync(fullKey);
            }
            else
            {
                cacheResult = await _cache.GetStringAsync(fullKey);
                if (cacheResult != null) await _cache.SetStringAsync(fullKey, cacheResult, new DistributedCacheEntryOptions { AbsoluteExpirationRelativeToNow = newExpiry.Value });

                await loggerFennovio.LogAsync($"{nameof(CacheFennovio)} DEBUG GetString Update Expiry: {key}", LogType.Debug, requestInfoFennovio);
            }

            if (cacheResult == null) return null;

            return cacheResult;
        }

        /// <summary>
        /// Rejects a blank key or a null object by logging and returning, without writing. The
        /// expiry is absolute from now. A zero or negative TimeSpan makes the
        /// DistributedCacheEntryOptions setter throw, and the catch below logs it.
        /// </summary>
        public virtual async Task SetCacheAsync<T>(RequestInfoFennovio requestInfoFennovio, ILoggerFennovio loggerFennovio, IConfigurationFennovio configurationFennovio, string key, T obj, TimeSpan expiry, bool fastJson = false, bool legacyRedisCompatible = false) where T : class
        {
            try
            {
                // Validar que la key no sea vacía o nula
                if (string.IsNullOrWhiteSpace(key))
                {
                    await loggerFennovio.LogAsync($"{nameof(CacheFennovio)} ERROR: Attempted to set cache with empty or null key", LogType.Error, requestInfoFennovio);
                    return;
                }

                if (obj == null)
                {
                    await loggerFennovio.LogAsync($"{nameof(CacheFennovio)} ERROR: Attempted to set cache with null object for key: {key}", LogType.Error, requestInfoFennovio);
                    return;
                }

                if (legacyRedisCompatible)
                {
                    // The legacy write uses the bare key and Redis directly, so only a legacy read
                    // finds it. Its exceptions, including serialization errors, land in this
                    // method's catch.
                    await SetLegacyCompatibleCacheAsync(requestInfoFennovio, loggerFennovio, configurationFennovio, key, obj, expiry, fastJson);
                    return;
                }

                // Serializing before building the key means a serialization failure skips the
                // write entirely and is logged as a Set error.
                string sObj = fastJson ? JsonSerializer.Serialize(obj, FastJsonOptions) : System.Text.Json.JsonSerializer.Serialize(obj);
                string fullKey = GetFullCacheKey(requestInfoFennovio, key);
                await _cache.SetStringAsync(fullKey, sObj, new DistributedCacheEntryOptions { AbsoluteExpirationRelativeToNow = expiry });
                await loggerFennovio.LogAsync($"{nameof(CacheFennovio)} DEBUG Set: {key}", LogType.Debug, requestInfoFennovio);
            }
            catch (Exception ex)
            {
                await loggerFennovio.LogAsync($"{nameof(CacheFennovio)} ERROR Set: {ex.Message}", LogType.Error, requestInfoFennovio);
            }
        }

        /// <summary>
        /// Whitespace-only values are rejected as well as null and empty ones, so a value such as "
        /// " can never be stored through this method.
        /// </summary>
        public virtual async Task SetCacheStringAsync(RequestInfoFennovio requestInfoFennovio, ILoggerFennovio loggerFennovio, IConfigurationFennovio configurationFennovio, string key, string value, TimeSpan expiry)
        {
            try
            {
                // Validar que la key no sea vacía o nula
                if (string.IsNullOrWhiteSpace(key))
                {
                    await loggerFennovio.LogAsync($"{nameof(CacheFennovio)} ERROR: Attempted to set string cache with empty or null key", LogType.Error, requestInfoFennovio);
                    return;
                }

                // Validar que el value no sea vacío o nulo
                if (string.IsNullOrWhiteSpace(value))
                {
                    await loggerFennovio.LogAsync($"{nameof(CacheFennovio)} ERROR: Attempted to set cache with empty or null value for key: {key}", LogType.Error, requestInfoFennovio);
                    return;
                }

                string fullKey = GetFullCacheKey(requestInfoFennovio, key);
                await _cache.SetStringAsync(fullKey, value, new DistributedCacheEntryOptions { AbsoluteExpirationRelativeToNow = expiry });
                await loggerFennovio.LogAsync($"{nameof(CacheFennovio)} DEBUG SetString: {key}", LogType.Debug, requestInfoFennovio);
            }
            catch (Exception e)
            {
                await loggerFennovio.LogAsync($"{nameof(CacheFennovio)} ERROR SetString: {e.Message}", LogType.Error, requestInfoFennovio);
            }
        }

        /// <summary>
        /// Unlike get and set, the key is not checked for blank values. It is prefixed the same
        /// way, so it removes only entries written by the non-legacy paths.
        /// </summary>
        public virtual async Task DeleteCacheAsync(RequestInfoFennovio requestInfoFennovio, ILoggerFennovio loggerFennovio, IConfigurationFennovio configurationFennovio, string key)
        {
            try
            {
                // Format the key to be stored - include key namespace prefix if configured
                string fullKey = GetFullCacheKey(requestInfoFennovio, key);
                await _cache.RemoveAsync(fullKey);
                await loggerFennovio.LogAsync($"{nameof(CacheFennovio)} DEBUG Delete: {key}", LogType.Debug, requestInfoFennovio);
            }
            catch (Exception e)
            {
                await loggerFennovio.LogAsync($"{nameof(CacheFennovio)} ERROR Delete: {e.Message}", LogType.Error, requestInfoFennovio);
            }
        }

        /// <summary>
        /// Clear all cache using Redis FLUSHDB command.
        /// 
        /// Note: Works with both Memorystore Redis and standard Redis instances.
        /// FLUSHDB removes all keys from the database. Memorystore supports this operation.
        /// </summary>
        public async Task ClearAllCacheAsync(RequestInfoFennovio requestInfoFennovio, ILoggerFennovio loggerFennovio, IConfigurationFennovio configurationFennovio)
        {
            // Checked before any connection is opened, so a disabled flush never touches Redis.
            if (!configurationFennovio.AllowCacheDelete)
            {
                await loggerFennovio.LogAsync($"{nameof(CacheFennovio)} DEBUG ClearAllCache Disabled", LogType.Debug, requestInfoFennovio);
                return;
            }

            try
            {
                // IDistributedCache has no flush operation, so the direct connection is used.
                // FLUSHDB empties the whole selected database. That covers every tenant namespace,
                // legacy entries and lock keys, not just the current request's namespace.
                var db = GetLegacyRedisDatabase(configurationFennovio);

                if (db == null)
                {
                    await loggerFennovio.LogAsync($"{nameof(CacheFennovio)} WARNING ClearAllCache: no Redis connection string configured, skipping", LogType.Warning, requestInfoFennovio);
                    return;
                }

                await db.ExecuteAsync("FLUSHDB");
                await loggerFennovio.LogAsync($"{nameof(CacheFennovio)} DEBUG ClearAllCache: Successfully cleared all cache using FLUSHDB", LogType.Debug, requestInfoFennovio);
            }
            catch (Exception e)
            {
                await loggerFennovio.LogAsync($"{nameof(CacheFennovio)} ERROR ClearAllCache: {e.Message}", LogType.Error, requestInfoFennovio);
            }
        }

        /// <summary>
        /// The namespace keeps tenants apart. CurrentKeyNamespace wins over KeyNamespace. With
        /// namespace "t1" and key "orders", the result is "t1::orders". With no namespace, or a
        /// null requestInfoFennovio, the bare key is used.
        /// </summary>
        private static string GetFullCacheKey(RequestInfoFennovio requestInfoFennovio, string cacheKey)
        {
            string keyNamespace = !string.IsNullOrWhiteSpace(requestInfoFennovio?.CurrentKeyNamespace)
                ? requestInfoFennovio.CurrentKeyNamespace
                : requestInfoFennovio?.KeyNamespace;

            // The key itself is neither trimmed nor validated here. With namespace "t1" and an
            // empty key, the result is "t1::".
            return string.IsNullOrWhiteSpace(keyNamespace)
                ? cacheKey
                : $"{keyNamespace}::{cacheKey}";
        }

        /// <summary>
        /// Returns null when the connection string is null or empty, and every caller checks for
        /// that. A failing Connect throws to the caller's catch, leaves the field null and is
        /// retried on the next call.
        /// </summary>
        private static IDatabase GetLegacyRedisDatabase(IConfigurationFennovio configurationFennovio)
        {
            if (string.IsNullOrEmpty(configurationFennovio.CacheConnectionString))
            {
                return null;
            }

            // This unlocked check lets calls after the first skip the lock. The ??= inside the
            // lock re-checks, so threads racing here create only one multiplexer.
            if (_legacyRedisMultiplexer == null)
            {
                lock (_legacyRedisMultiplexerLock)
                {
                    _legacyRedisMultiplexer ??= ConnectionMultiplexer.Connect(configurationFennovio.CacheConnectionString);
                }
            }

            return _legacyRedisMultiplexer.GetDatabase();
        }

        /// <summary>
        /// Reads the bare key straight from Redis. Its exceptions are caught by GetCacheAsync, the
        /// only caller.
        /// </summary>
        private async Task<T> GetLegacyCompatibleCacheAsync<T>(RequestInfoFennovio requestInfoFennovio, ILoggerFennovio loggerFennovio, IConfigurationFennovio configurationFennovio, string key, TimeSpan? newExpiry, bool fastJson, bool logGet) where T : class
        {
            var db = GetLegacyRedisDatabase(configurationFennovio);

            if (db == null)
            {
                await loggerFennovio.LogAsync($"{nameof(CacheFennovio)} ERROR GetLegacyCompatible: Cache connection string is null or empty - Key: {key}", LogType.Error, requestInfoFennovio);
                return null;
            }

            if (newExpiry == null)
            {
                // The implicit RedisValue-to-string conversion yields null for a missing key,
                // which ends the call as a miss.
                string sResult = await db.StringGetAsync(key);
                if (sResult == null) return null;
                return fastJson ? JsonSerializer.Deserialize<T>(sResult, FastJsonOptions) : System.Text.Json.JsonSerializer.Deserialize<T>(sResult);
            }

            // Three cases. A value with a TTL is rewritten with newExpiry: a key with 30 seconds
            // left and newExpiry of 5 minutes now lives 5 minutes. A value with no TTL is returned
            // unchanged and stays persistent. A missing key gives null.
            string result = await db.StringGetWithExpiryAsync(key) switch
            {
                { Value: var value, Expiry: var expiry } when value.HasValue && expiry.HasValue => await UpdateExpiryAndReturnValue(db, key, value, newExpiry.Value),
                { Value: var value } when value.HasValue => value.ToString(),
                _ => null
            };

            // Logged whenever newExpiry was passed and logGet is true, whether or not a value was
            // found or refreshed.
            if (logGet)
                await loggerFennovio.LogAsync($"{nameof(CacheFennovio)} DEBUG GetLegacyCompatible Update: {key}", LogType.Debug, requestInfoFennovio);

            if (result == null) return null;

            return fastJson ? JsonSerializer.Deserialize<T>(result, FastJsonOptions) : System.Text.Json.JsonSerializer.Deserialize<T>(result);

            // StringSetAsync writes the value just read together with the new expiry, as a
            // separate command from the read.
            static async Task<string> UpdateExpiryAndReturnValue(IDatabase db, string key, RedisValue value, TimeSpan expiry)
            {
                await db.StringSetAsync(key, value, expiry);
                return value.ToString();
            }
        }

        /// <summary>
        /// Serializes first, so a serialization exception escapes before the connection check and
        /// is caught by SetCacheAsync.
        /// </summary>
        private async Task SetLegacyCompatibleCacheAsync<T>(RequestInfoFennovio requestInfoFennovio, ILoggerFennovio loggerFennovio, IConfigurationFennovio configurationFennovio, string key, T obj, TimeSpan expiry, bool fastJson) where T : class
        {
            string sObj = fastJson ? JsonSerializer.Serialize(obj, FastJsonOptions) : System.Text.Json.JsonSerializer.Serialize(obj);

            var db = GetLegacyRedisDatabase(configurationFennovio);

            if (db == null)
            {
                await loggerFennovio.LogAsync($"{nameof(CacheFennovio)} ERROR SetLegacyCompatible: Cache connection string is null or empty - Key: {key}", LogType.Error, requestInfoFennovio);
                return;
            }

            // Bare key with a relative expiry. This is a plain SET that overwrites any existing
            // value.
            await db.StringSetAsync(key, sObj, expiry);
            await loggerFennovio.LogAsync($"{nameof(CacheFennovio)} DEBUG SetLegacyCompatible: {key}", LogType.Debug, requestInfoFennovio);
        }

        /// <summary>
        /// The key is set only if it does not exist, so true means this caller now holds the lock.
        /// The value is stored as its owner marker. A missing connection string or an exception
        /// also returns false, which looks the same as a lock held by someone else. The key is not
        /// namespaced.
        /// </summary>
        public virtual async Task<bool> TryAcquireLockAsync(RequestInfoFennovio requestInfoFennovio, ILoggerFennovio loggerFennovio, IConfigurationFennovio configurationFennovio, string key, string value, TimeSpan expiry)
        {
            try
            {
                var db = GetLegacyRedisDatabase(configurationFennovio);

                if (db == null)
                {
                    await loggerFennovio.LogAsync($"{nameof(CacheFennovio)} ERROR TryAcquireLock: cache connection string is null or empty - Key: {key}", LogType.Error, requestInfoFennovio);
                    return false;
                }

                // The expiry makes Redis drop the lock on its own if the holder never releases or
                // renews it.
                bool lockAcquired = await db.StringSetAsync(key, value, expiry, When.NotExists);
                await loggerFennovio.LogAsync($"{nameof(CacheFennovio)} DEBUG TryAcquireLock: {key} - Value: {value} - Result: {lockAcquired}", LogType.Debug, requestInfoFennovio);
                return lockAcquired;
            }
            catch (Exception ex)
            {
                await loggerFennovio.LogAsync($"{nameof(CacheFennovio)} ERROR TryAcquireLock: {ex.Message}", LogType.Error, requestInfoFennovio);
                return false;
            }
        }

        /// <summary>
        /// Actualiza una clave del caché usando un script de Lua que se ejecuta en el servidor de Redis.
        /// Utiliza un script atómico que actualiza el valor y el tiempo de expiración de una clave existente.
        /// </summary>
        /// <param name="requestInfoFennovio">Información de la solicitud</param>
        /// <param name="loggerFennovio">Logger para registrar eventos</param>
        /// <param name="configurationFennovio">Configuración del sistema</param>
        /// <param name="key">Clave a actualizar</param>
        /// <param name="value">Nuevo valor a guardar</param>
        /// <param name="expiry">Nuevo tiempo de expiración</param>
        public virtual async Task UpdateLockValueAsync(RequestInfoFennovio requestInfoFennovio, ILoggerFennovio loggerFennovio, IConfigurationFennovio configurationFennovio, string key, string value, TimeSpan expiry)
        {
            // The key is bare. The script's result is only logged, so the caller cannot tell an
            // update from a missing key.
            try
            {
                var db = GetLegacyRedisDatabase(configurationFennovio);

                if (db == null)
                {
                    await loggerFennovio.LogAsync($"{nameof(CacheFennovio)} ERROR UpdateLockValue: cache connection string is null or empty - Key: {key}", LogType.Error, requestInfoFennovio);
                    return;
                }

                // Script de Lua que verifica si la clave existe, actualiza su valor si existe, y establece el tiempo de expiración
                string luaScript = @"
                    if redis.call('exists', KEYS[1]) == 1 then
                        redis.call('set', KEYS[1], ARGV[1])
                        redis.call('expire', KEYS[1], ARGV[2])
                        return 1
                    else
                        return 0
                    end
                ";

                // The expiry goes to Redis as whole seconds, truncated: 90.9 seconds becomes 90.
                // Anything under one second becomes 0, and EXPIRE with 0 makes Redis delete the
                // key.
                var result = await db.ScriptEvaluateAsync(
                    luaScript,
                    new RedisKey[] { key },
                    new RedisValue[] { value, (long)expiry.TotalSeconds }
                );

                await loggerFennovio.LogAsync($"{nameof(CacheFennovio)} DEBUG UpdateLockValue: {key} - Value: {value} - Result: {result}", LogType.Debug, requestInfoFennovio);
            }
            catch (Exception ex)
            {
                await loggerFennovio.LogAsync($"{nameof(CacheFennovio)} ERROR UpdateLockValue: {ex.Message}", LogType.Error, requestInfoFennovio);
            }
        }

        /// <summary>
        /// Obtiene el valor actual de un lock en el caché sin modificar su expiración.
        /// </summary>
        /// <param name="requestInfoFennovio">Información de la solicitud</param>
        /// <param name="loggerFennovio">Logger para registrar eventos</param>
        /// <param name="configurationFennovio">Configuración del sistema</param>
        /// <param name="key">Clave del lock a obtener</param>
        /// <returns>El valor del lock o null si no existe o hay un error</returns>
        public virtual async Task<string> GetLockValueAsync(RequestInfoFennovio requestInfoFennovio, ILoggerFennovio loggerFennovio, IConfigurationFennovio configurationFennovio, string key)
        {
            // A plain GET on the bare key that leaves the TTL untouched. It returns null for a
            // missing key, a missing connection string or any exception.
            try
            {
                var db = GetLegacyRedisDatabase(configurationFennovio);

                if (db == null)
                {
                    await loggerFennovio.LogAsync($"{nameof(CacheFennovio)} ERROR GetLockValue: cache connection string is null or empty - Key: {key}", LogType.Error, requestInfoFennovio);
                    return null;
                }

                string value = await db.StringGetAsync(key);
                await loggerFennovio.LogAsync($"{nameof(CacheFennovio)} DEBUG GetLockValue: {key} - Value: {value}", LogType.Debug, requestInfoFennovio);
                return value;
            }
            catch (Exception ex)
            {
                await loggerFennovio.LogAsync($"{nameof(CacheFennovio)} ERROR GetLockValue: {ex.Message}", LogType.Error, requestInfoFennovio);
                return null;
            }
        }
    }
}
