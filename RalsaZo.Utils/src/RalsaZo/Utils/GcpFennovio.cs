/*
 * Reads an on/off flag from Google Cloud Secret Manager and caches it for the whole process.
 * IsGCPStorageActive checks a five-minute cache and, on a miss, calls GetSecretValue.
 * GetSecretValue gets the shared client from GetSecretClient, which runs EnsureCredentials before
 * creating that client the first time. All state is static, so every caller shares one client, one
 * credential setup and one cached flag, each behind its own lock.
 */
using System;
using System.Diagnostics;

using Google.Cloud.SecretManager.V1;

using RalsaZo.Common;
using RalsaZo.Common.Interfaces;
using RalsaZo.Common.Models;

namespace RalsaZo.Utils
{
    public class GcpFennovio
    {
        #region Private Properties

        private static SecretManagerServiceClient _secretClient;
        private static readonly object _credentialsLock = new object();
        /// <summary>
        /// Becomes true after the first setup pass even when no key file is configured, so
        /// configuration is consulted once per process.
        /// </summary>
        private static bool _credentialsInitialized = false;
        private static readonly object _secretClientLock = new object();

        // Cache da flag de storage ativa (reutiliza para todos os serviços)
        private static readonly object _flagLock = new object();
        private static bool? _gcpStorageActiveCache = null;
        /// <summary>
        /// Starts at MinValue so the first check counts as expired; it is compared with
        /// DateTime.UtcNow, so it is kept in UTC.
        /// </summary>
        private static DateTime _gcpStorageActiveCacheExpiry = DateTime.MinValue;
        private static readonly TimeSpan _flagCacheDuration = TimeSpan.FromMinutes(5);

        #endregion

        #region Methods Privates

        /// <summary>
        /// Points application default credentials at a key file beside the assembly, but only when
        /// GOOGLE_APPLICATION_CREDENTIALS is unset, so an outside value wins. GCP:Func:IAM names
        /// the file, resolved as Certificate/&lt;name&gt; relative to the executing assembly; an
        /// empty setting changes nothing. It has to run before the client is created, because
        /// creation reads that variable.
        /// </summary>
        private static void EnsureCredentials(RequestInfoFennovio requestInfoFennovio, ILoggerFennovio loggerFennovio, IConfigurationFennovio configurationFennovio)
        {
            if (_credentialsInitialized) return;

            lock (_credentialsLock)
            {
                // Second check inside the lock, so two threads that both saw false do the setup
                // only once.
                if (_credentialsInitialized) return;

                // Se já estão definidas via variável de ambiente, não sobrescreve
                if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GOOGLE_APPLICATION_CREDENTIALS")))
                {
                    var credentialFilename = configurationFennovio.GetString("GCP:Func:IAM");
                    if (!string.IsNullOrEmpty(credentialFilename))
                    {
                        var fullPath = Library.IO.GetFullPathFromRelative(
                            System.Reflection.Assembly.GetExecutingAssembly(),
                            System.IO.Path.Combine("Certificate", credentialFilename),
                            false
                        );
                        Environment.SetEnvironmentVariable("GOOGLE_APPLICATION_CREDENTIALS", fullPath);
                    }
                }

                _credentialsInitialized = true;
            }
        }

        /// <summary>
        /// Double-checked lazy creation; credentials are prepared inside the same lock so Create
        /// sees the variable. If Create throws, the field stays null and the next call retries.
        /// </summary>
        private static SecretManagerServiceClient GetSecretClient(RequestInfoFennovio requestInfoFennovio, ILoggerFennovio loggerFennovio, IConfigurationFennovio configurationFennovio)
        {
            if (_secretClient == null)
            {
                lock (_secretClientLock)
                {
                    if (_secretClient == null)
                    {
                        EnsureCredentials(requestInfoFennovio, loggerFennovio, configurationFennovio);
                        _secretClient = SecretManagerServiceClient.Create();
                    }
                }
            }

            return _secretClient;
        }

        #endregion

        #region Public Methods To Secrets

        /// <summary>
        /// The secret name combines the GCP:Func:ProjectID setting, the given id and the version id
        /// "actived" as written, and the payload is decoded as UTF-8. Any failure is logged with
        /// elapsed milliseconds and rethrown as InvalidOperationException naming the secret.
        /// </summary>
        private static string GetSecretValue(RequestInfoFennovio requestInfoFennovio, ILoggerFennovio loggerFennovio, IConfigurationFennovio configurationFennovio, string secretId)
        {
            var stopwatch = Stopwatch.StartNew();
            try
            {
                var projectId = configurationFennovio.GetString("GCP:Func:ProjectID");
                var client = GetSecretClient(requestInfoFennovio, loggerFennovio, configurationFennovio);
                var secretVersionName = new SecretVersionName(projectId, secretId, "actived");
                var result = client.AccessSecretVersion(secretVersionName);
                var value = result.Payload.Data.ToStringUtf8();
                stopwatch.Stop();
                return value;
            }
            catch (Exception ex)
            {
                stopwatch.Stop();
                loggerFennovio.WriteError(requestInfoFennovio, ex, $"Erro ao buscar secret '{secretId}' no GCP Secret Manager", null, System.Reflection.MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
                throw new InvalidOperationException($"Não foi possível buscar a secret '{secretId}' no GCP Secret Manager.", ex);
            }
        }

        /// <summary>
        /// Verifica se a flag GCP Storage está ativa (lendo da secret do GCP Secret Manager).
        /// A leitura é em cache por 5 minutos para evitar chamadas constantes ao GCP.
        /// Se a secret não existir ou houver erro, retorna false (usa sistema antigo).
        /// </summary>
        public static bool IsGCPStorageActive(RequestInfoFennovio requestInfoFennovio, ILoggerFennovio loggerFennovio, IConfigurationFennovio configurationFennovio)
        {
            // Verifica cache
            if (_gcpStorageActiveCache.HasValue && DateTime.UtcNow < _gcpStorageActiveCacheExpiry)
                return _gcpStorageActiveCache.Value;

            lock (_flagLock)
            {
                // Dupla verificação após lock
                if (_gcpStorageActiveCache.HasValue && DateTime.UtcNow < _gcpStorageActiveCacheExpiry)
                    return _gcpStorageActiveCache.Value;

                try
                {
                    // Nome da secret configurada. Se a config estiver ausente, é possível usar padrão.
                    var secretName = configurationFennovio.GetString("GCP:Storage:ActiveSecretID", defaultValue: "storage-gcp-active-flag-dev");

                    // Busca o valor da secret (esperado "1" para ativo, "0" para inativo)
                    var flagValue = GetSecretValue(requestInfoFennovio, loggerFennovio, configurationFennovio, secretName);

                    // Only the text 1 after trimming counts as active: "1\n" gives true, while
                    // "0", "true" or "01" give false.
                    _gcpStorageActiveCache = flagValue != null && flagValue.Trim() == "1";

                    return _gcpStorageActiveCache.Value;
                }
                catch
                {
                    // Se falhar (ex.: secret não existe, erro de permissão, erro de rede), retorna false por segurança
                    _gcpStorageActiveCache = false;

                    return _gcpStorageActiveCache.Value;
                }
                finally
                {
                    // Runs on success and failure alike, so a failed read is also cached as false
                    // for five minutes instead of calling Secret Manager on every request.
                    _gcpStorageActiveCacheExpiry = DateTime.UtcNow.Add(_flagCacheDuration);
                }
            }
        }

        #endregion
    }
}
