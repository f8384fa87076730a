/*
 * Wraps one StackExchange.Redis connection and one database handle for a single RedisConfig.
 * Connect must run before any read or write, because every data method first calls
 * ValidateConnection, which throws while no database handle is held. The object methods sit on top
 * of the string methods: GetObject and GetObjectUsingScript deserialize with Json.NET what
 * GetValue and GetValueUsingScript return, and SetObject serializes before calling SetValue.
 * ClearAllCache and ListKeys go through the multiplexer's servers rather than through the database
 * handle.
 */
using StackExchange.Redis;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RalsaZo.Utils
{
    public static partial class RedisHelper
    {
        private class RedisClient
        {
            /// <summary>
            /// Reads the database id from the config stored by Connect, e.g. -1 when the default
            /// was left in place.
            /// </summary>
            public int DatabaseID
            {
                get { return this.config.DatabaseId; }
            }

            private RedisConfig config;
            private ConnectionMultiplexer connectionMultiplexer;
            private IDatabase database;

            /// <summary>
            /// The fields are assigned only after both the connection and GetDatabase succeed, so a
            /// failed Connect leaves the earlier fields unchanged. With DatabaseId -1,
            /// StackExchange.Redis's GetDatabase uses the connection's default database.
            /// </summary>
            public void Connect(RedisConfig config)
            {
                try
                {
                    this.connectionMultiplexer = ConnectionMultiplexer.Connect(config.GetMultiplexerConfig());
                    this.database = this.connectionMultiplexer.GetDatabase(config.DatabaseId);
                    this.config = config;
                }
                catch (Exception ex)
                {
                    // The message embeds config.ToString(), which lists only the endpoints, and
                    // keeps the original exception as the inner exception.
                    throw new InvalidOperationException("Erro ao conectar no servidor do Redis -- Config: " + config + " -- Error: " + ex.Message, ex);
                }
            }

            /// <summary>
            /// Clearing the database handle makes later data calls throw in ValidateConnection.
            /// </summary>
            public void Disconnect()
            {
                this.database = null;
                this.connectionMultiplexer.Dispose();
                this.config = null;

            }

            /// <summary>
            /// Reads the string first. Then, when newExpiry is given, it resets the key's time to
            /// live, so each read can extend the entry. These are two separate round trips. For a
            /// missing key, null is returned and the expire has no key to act on.
            /// </summary>
            public string GetValue(string key, TimeSpan? newExpiry = null)
            {
                ValidateConnection();

                var cachedValue = this.database.StringGet(key);

                if (newExpiry != null)
                    this.database.KeyExpire(key, newExpiry);

                return cachedValue.HasValue ? cachedValue.ToString() : null;
            }

            public T GetObject<T>(string key, TimeSpan? newExpiry = null) where T : class
            {
                var json = this.GetValue(key, newExpiry);
                // A missing key ends here as null, the default of a class type, without calling
                // Json.NET.
                if (json == null) return default(T);

                // IsoDateTimeConverter reads ISO 8601 dates, the form Json.NET writes by default
                // in SetObject.
                var converterIsoDate = new IsoDateTimeConverter();
                return JsonConvert.DeserializeObject<T>(json, converterIsoDate);
            }

            /// <summary>
            /// keys are handed to the script as KEYS and values as ARGV, in the same order. Both
            /// arrays must be non-null, since their Length is read.
            /// </summary>
            public string GetValueUsingScript(string script, string[] keys, string[] values)
            {
                ValidateConnection();

                var rKeys = new RedisKey[keys.Length];
                for (int i = 0; i < keys.Length; i++)
                {
                    rKeys[i] = keys[i];
                }

                var rValues = new RedisValue[values.Length];
                for (int i = 0; i < values.Length; i++)
                {
                    rValues[i] = values[i];
                }

                var lua = LuaScript.Prepare(script); //Create a parameterized script (can also use LuaScript.Prepare)

                // Evaluates the raw script text with the converted key and value arrays.
                var cachedValue = this.database.ScriptEvaluate(script, rKeys, rValues);

                // The explicit cast turns the script's reply into a string. A null here is what
                // GetObjectUsingScript treats as no value.
                return (string)cachedValue;
            }

            public T GetObjectUsingScript<T>(string script, string[] keys, string[] values) where T : class
            {
                var json = this.GetValueUsingScript(script, keys, values);
                if (json == null) return default(T);

                var converterIsoDate = new IsoDateTimeConverter();
                return JsonConvert.DeserializeObject<T>(json, converterIsoDate);
            }

            public void SetValue(string key, string value, TimeSpan? expiry = null)
            {
                ValidateConnection();

                this.database.StringSet(key, value, expiry);
            }

            /// <summary>
            /// A null obj leaves json null, and that is still passed to SetValue.
            /// RedisHelper.SetCache returns before reaching this point when the object is null.
            /// </summary>
            public void SetObject<T>(string key, T obj, TimeSpan? expiry = null) where T : class
            {
                string json = null;
                if (obj != null)
                {
                    var converterJsonSet = new JsonSerializerSettings();

                    json = JsonConvert.SerializeObject(obj, converterJsonSet);
                }

                this.SetValue(key, json, expiry);
            }

            public void DeleteKey(string key)
            {
                ValidateConnection();

                this.database.KeyDelete(key);
            }

            /// <summary>
            /// Flushes the configured database on each configured endpoint. FlushDatabase is an
            /// admin command, so it depends on the connection string built by
            /// RedisConfig.GetMultiplexerConfig.
            /// </summary>
            public void ClearAllCache()
            {
                ValidateConnection();

                var endpoints = this.connectionMultiplexer.GetEndPoints(true);
                foreach (var endpoint in endpoints)
                {
                    this.connectionMultiplexer.GetServer(endpoint).FlushDatabase(this.config.DatabaseId);
                }
            }

            /// <summary>
            /// Gathers the keys of the configured database from every configured endpoint into one
            /// list. A key found on two endpoints appears twice, and an empty database gives an
            /// empty list.
            /// </summary>
            public List<string> ListKeys()
            {
                ValidateConnection();

                var result = new List<string>();
                foreach (var endpoint in this.connectionMultiplexer.GetEndPoints(true))
                {
                    var lstKeys = this.connectionMultiplexer.GetServer(endpoint).Keys(this.config.DatabaseId);
                    foreach (var k in lstKeys)
                    {
                        result.Add(k.ToString());
                    }
                }

                return result;
            }

            /// <summary>
            /// Checks only the database handle, which Connect sets and Disconnect clears.
            /// </summary>
            private void ValidateConnection()
            {
                if (this.database == null) throw new InvalidOperationException("RedisClient not connected");
            }
        }
    }
}
