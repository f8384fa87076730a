/*
 * Builds the settings for a Redis connection and turns them into a StackExchange.Redis connection
 * string. A config comes from one of three sources: explicit host, port and db values; flat
 * "Redis.*" keys read from the logger's AppSettings or from the process configuration; or a named
 * element of the "redisRalsaZo" section. Every instance starts from the private constructor's
 * defaults, a 10 second timeout and database -1. RedisClient.Connect passes GetMultiplexerConfig
 * to ConnectionMultiplexer and uses ToString in its error message.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RalsaZo.Utils
{
    public static partial class RedisHelper
    {
        /// <summary>
        /// Armazena uma configuração para ser utilizada na criação de uma conexão com o Redis
        /// </summary>
        private class RedisConfig
        {
            /// <summary>
            /// Each entry is a "host:port" string, and the entries are joined in order into the
            /// connection string.
            /// </summary>
            public List<string> EndpointsList { get; set; }
            /// <summary>
            /// Given in seconds and multiplied by 1000 for both connectTimeout and syncTimeout, so
            /// 10 becomes 10000.
            /// </summary>
            public int ConnectTimeoutSeconds { get; set; }
            public int DatabaseId { get; set; }
            /// <summary>
            /// Null or empty means no password segment is added to the connection string.
            /// </summary>
            public string Password { get; set; }

            #region const

            private const string DEFAULT_HOST = "localhost";
            private const int DEFAULT_PORT = 6379;
            private const int DEFAULT_CONNECT_TIMEOUT_SECONDS = 10;
            /// <summary>
            /// -1 is passed to GetDatabase unchanged, where StackExchange.Redis takes it as the
            /// default database.
            /// </summary>
            private const int DEFAULT_DATABASE_ID = -1;

            #endregion

            #region constructors

            /// <summary>
            /// Being private, instances come only from the factory methods. The object initializer
            /// in Create still runs this constructor, and that is how Create gets the 10 second
            /// timeout.
            /// </summary>
            private RedisConfig()
            {
                this.EndpointsList = new List<string>();
                this.ConnectTimeoutSeconds = DEFAULT_CONNECT_TIMEOUT_SECONDS;
                this.DatabaseId = DEFAULT_DATABASE_ID;
            }

            /// <summary>
            /// Cria uma nova config de conexão com o Redis
            /// </summary>
            /// <param name="host">Endpoint do Redis. Default: "localhost"</param>
            /// <param name="port">Endpoint do Redis. Default: "6379"</param>
            /// <param name="db">DatabaseId do Redis. Default: "-1"</param>
            public static RedisConfig Create(string host = DEFAULT_HOST, int port = DEFAULT_PORT, int db = DEFAULT_DATABASE_ID)
            {
                // Host and port become a single endpoint, e.g. the defaults give "localhost:6379".
                // Password stays null.
                var result = new RedisConfig
                {
                    EndpointsList = new List<string>
                    {
                        $"{host}:{port}"
                    },
                    DatabaseId = db
                };
                return result;
            }

            /// <summary>
            /// Cria uma instancia de RedisConfig a partir do AppConfig ou Web.config
            /// </summary>
            /// <param name="logger">Logger cujas AppSettings, se informadas, são utilizadas na criação da config</param>
            public static RedisConfig CreateFromConfig(ILogger logger)
            {
                var result = new RedisConfig();

                // When the logger has no AppSettings or an empty dictionary, the Redis keys come
                // from the process configuration. Otherwise the same keys are read from the
                // logger's dictionary.
                if (logger.AppSettings == null || logger.AppSettings.Count < 1)
                {
                    var endpoints = Configuration.GetString("Redis.Endpoints");
                    // The list is split on commas without trimming: "a:6379, b:6379" gives
                    // "a:6379" and " b:6379".
                    result.EndpointsList = endpoints.Split(',').ToList();

                    result.ConnectTimeoutSeconds =
                        Configuration.GetInt32("Redis.ConnectTimeoutSeconds", DEFAULT_CONNECT_TIMEOUT_SECONDS, false);

                    result.DatabaseId =
                        Configuration.GetInt32("Redis.DatabaseId", DEFAULT_DATABASE_ID, false);

                    var password = Configuration.GetString("Redis.Password", required:false);
                    // Only a non-empty value is stored; otherwise Password stays null.
                    if (!string.IsNullOrEmpty(password)) result.Password = password;

                    return result;
                }

                var appSettingsEndpoints = Configuration.GetStringFromDictionary(logger.AppSettings, "Redis.Endpoints");
                result.EndpointsList = appSettingsEndpoints.Split(',').ToList();

                result.ConnectTimeoutSeconds =
                    Configuration.GetInt32FromDictionary(logger.AppSettings, "Redis.ConnectTimeoutSeconds", DEFAULT_CONNECT_TIMEOUT_SECONDS, false);

                result.DatabaseId =
                    Configuration.GetInt32FromDictionary(logger.AppSettings, "Redis.DatabaseId", DEFAULT_DATABASE_ID, false);

                var appSettingsPassword = Configuration.GetStringFromDictionary(logger.AppSettings, "Redis.Password", required: false);
                if (!string.IsNullOrEmpty(appSettingsPassword)) result.Password = appSettingsPassword;

                return result;
            }

            /// <summary>
            /// Cria uma instancia de RedisConfig a partir da secion de config informada do AppConfig ou Web.config
            /// </summary>
            public static RedisConfig CreateFromConfigSection(string sectionName)
            {
                RedisConfigurationSection configSect;
                try
                {
                    // GetConfig returns an empty section when the file has none. A missing section
                    // therefore ends at the not-found exception below, not here.
                    configSect = RedisConfigurationSection.GetConfig();
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException("Erro ao obter section \"redisRalsaZo\" do config -- " + ex.Message);
                }

                for (int i = 0; i < configSect.Configurations.Count; i++)
                {
                    var item = configSect.Configurations[i];

                    // Names match ignoring case under the current culture. The first match wins,
                    // and later elements with the same name are never read.
                    if (!string.Equals(item.Name, sectionName, StringComparison.CurrentCultureIgnoreCase))
                        continue;

                    var result = new RedisConfig();

                    var endpoints = item.Endpoints;
                    result.EndpointsList = endpoints.Split(',').ToList();

                    // Attribute values are raw strings, so Parser.ToInt32 receives them together
                    // with the defaults of 10 seconds and database -1.
                    result.ConnectTimeoutSeconds =
                        Parser.ToInt32(item.ConnectTimeoutSeconds, DEFAULT_CONNECT_TIMEOUT_SECONDS);

                    result.DatabaseId =
                        Parser.ToInt32(item.DatabaseID, DEFAULT_DATABASE_ID);

                    return result;
                }

                throw new InvalidOperationException("Não foi possível obter no arquivo de config a chave /redisRalsaZo/configurations/configuration name=\"" + sectionName + "\"");
            }

            #endregion

            #region methods públicos

            /// <summary>
            /// Example: endpoints ["a:6379","b:6379"], password "p" and 10 seconds give
            /// "a:6379,b:6379,,password=p,allowAdmin=true,connectTimeout=10000,syncTimeout=10000".
            /// </summary>
            public string GetMultiplexerConfig()
            {
                var password = ((this.Password == null || this.Password == string.Empty)
                                    ? string.Empty
                                    : $"password={Password},");

                var endPoints = string.Empty;
                foreach (var endpoint in EndpointsList)
                {
                    endPoints += $"{endpoint},";
                }

                var result = $"{endPoints},{password}" +
                    $"allowAdmin=true," + //habilita certos comandos de admin para poder limpar todo o cache, fazer keyScan etc
                    $"connectTimeout={ConnectTimeoutSeconds * 1000},syncTimeout={ConnectTimeoutSeconds * 1000}";

                return result;
            }

            /// <summary>
            /// Shows only the endpoints and leaves out the password. It prints "null" when the list
            /// is unset.
            /// </summary>
            public override string ToString()
            {
                return "RedisConfig -- Endpoints: " + (this.EndpointsList != null ? String.Join(",", this.EndpointsList) : "null");
            }

            #endregion
        }
    }
}
