/*
 * Uploads and downloads Google Cloud Storage objects by bucket name and object path, and
 * translates S3 bucket names found in configuration into their GCP counterparts. Both transfer
 * methods share one static StorageClient created lazily by GetStorageClient. That method sets up
 * credentials the same way GcpFennovio does: whichever runs first sets
 * GOOGLE_APPLICATION_CREDENTIALS, and the other then leaves it alone. Uploads take their content
 * type from the object path's extension. The nested enum and model classes carry place, bucket and
 * path data for callers, while the transfer methods take plain strings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Google.Apis.Storage.v1.Data;
using Google.Cloud.Storage.V1;

using RalsaZo.Common;
using RalsaZo.Common.Interfaces;
using RalsaZo.Common.Models;

using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats;

using IO = System.IO;
using Object = Google.Apis.Storage.v1.Data.Object;

namespace RalsaZo.Utils
{
    public class GcpStorageFennovio
    {
        #region Enums

        /// <summary>
        /// Each member's Description attribute holds a bucket and optional folder as text. The
        /// numeric values are explicit and not consecutive, and BaseCdn carries an empty
        /// description.
        /// </summary>
        public enum GCPPlaces
        {
            None = 0,

            [Description("GCP: ralsazo-cdn/files/1253/ecommerce")]
            InstalEcommerce = 1,

            [Description("GCP: ralsazo-cdn/files/1253/products")]
            InstallProducts = 2,

            [Description("GCP: ralsazo-cdn/files/1253/profile")]
            InstallProfile = 3,

            [Description("GCP: ralsazo-cdn/files/1253/users")]
            InstallUsers = 4,

            [Description("GCP: ralsazo-cdn/files/1253/xmlInvoice")]
            XmlInvoice = 5,

            [Description("GCP: ralsazo-private/certificates")]
            Certificate = 7,

            [Description("GCP: ralsazo-log/1253/cyrarel")]
            LogCyraRel = 8,

            [Description("GCP: ralsazo-sync/1253/request")]
            SyncRequest = 9,

            [Description("GCP: ralsazo-sync/1253/response")]
            SyncResponse = 10,

            [Description("GCP: ralsazo-temp")]
            TempNew = 11,

            [Description("GCP: ralsazo-import")]
            ImportData = 12,

            [Description("GCP: ralsazo-sftp")]
            Sftp = 13,

            [Description("GCP: fennovio-deliveryapp")]
            DeliveryApp = 14,

            [Description("GCP: ralsazo_erp-document")]
            ErpDocument = 16,

            [Description("")]
            BaseCdn = 17,

            [Description("GCP: ralsazo-brarito-dev")]
            Brarito = 18,

            [Description("GCP: ralsazo-cdn/files/1253/billets")]
            InstallBillets = 19,

            [Description("GCP: fennovio-static-content")]
            StaticContent = 20,

            [Description("GCP: fennovio-welvanor-bucket")]
            WelvanorBucket = 21,

            [Description("GCP: fennovio-garnero-bucket")]
            GarneRo = 22,

            [Description("GCP: ralsazo-cdn/files/1253/xmlInvoice/contingencySave")]
            InvoiceContingencySave = 23,

            [Description("GCP: ralsazo-cdn/files/1253/valrolio")]
            Valrolio = 25,

            [Description("GCP: ralsazo-cdn/files/1253/xmlInvoice/byOrderySave")]
            InvoiceByOrderySave = 26,

            [Description("GCP: ralsazo-cdn/files/1253/danfeInvoice")]
            DanfeInvoice = 27,

            [Description("GCP: ralsazo-cdn/files/1253/banking")]
            InstallProfileBanking = 28,
        }

        #endregion

        #region Models
        /// <summary>
        /// Plain holder pairing a place with its bucket name, bucket URL and server path; the
        /// constructor sets all four and checks none of them.
        /// </summary>
        public class GCPStorageConfig
        {
            public GCPPlaces GCPPlace { get; set; }

            public string BucketName { get; set; }
            public string BucketUrl { get; set; }
            /// <summary>
            /// Set from the constructor's serverPath argument.
            /// </summary>
            public string ServerPathPath { get; set; }

            public GCPStorageConfig(GCPPlaces gcpPlace, string bucketName, string bucketUrl, string serverPath)
            {
                GCPPlace = gcpPlace;
                BucketName = bucketName;
                BucketUrl = bucketUrl;
                ServerPathPath = serverPath;
            }
        }

        /// <summary>
        /// Same shape as GCPStorageConfig but for one stored item: place, bucket, server path and
        /// file name, all set by the constructor.
        /// </summary>
        public class GCPStorageItemInfo
        {
            public GCPPlaces GCPPlace { get; set; }
            public string BucketName { get; set; }

            public string ServerPath { get; set; }

            public string ItemFilename { get; set; }

            public GCPStorageItemInfo(GCPPlaces gcpPlace, string bucketName, string serverPath, string itemFilename)
            {
                GCPPlace = gcpPlace;
                BucketName = bucketName;
                ServerPath = serverPath;
                ItemFilename = itemFilename;
            }
        }

        /// <summary>
        /// Holds separate lists for the S3 and GCP sides; the constructor initializes neither, so
        /// both are null until a caller assigns them.
        /// </summary>
        public class GCPObjectsResponse
        {
            public List<GCPObject> S3Objects { get; set; }
            public List<GCPObject> GCPObjects { get; set; }

            public GCPObjectsResponse() { }
        }

        public class GCPObject
        {
            public string BucketName { get; set; }
            public string Key { get; set; }

            public GCPObject() { }
        }
        #endregion

        #region Private Properties && Methods

        // Lock object para garantir thread-safety no singleton do StorageClient
        private static readonly object _lock = new object();

        // SemaphoreSlim reservado para a criação do StorageClient com instance credential.
        private static readonly SemaphoreSlim _instanceStorageClientLock = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Guarded by _lock; stays null until a StorageClient.Create call succeeds, so a failed
        /// creation is retried on the next request.
        /// </summary>
        private static StorageClient _storageClient; // Singleton para ADC (fallback local)
        private static StorageClient _instanceStorageClient; // Singleton para instance credential

        /// <summary>
        /// Double-checked lazy creation: the unlocked null check keeps the common path cheap, and
        /// the second check inside the lock stops two threads from creating two clients. The key
        /// file comes from GCP:Func:IAM under Certificate beside the executing assembly, and it is
        /// applied only when the environment variable is empty. Failures are logged with elapsed
        /// time and rethrown as InvalidOperationException.
        /// </summary>
        private static StorageClient GetStorageClient(RequestInfoFennovio requestInfoFennovio, ILoggerFennovio loggerFennovio, IConfigurationFennovio configurationFennovio)
        {
            if (_storageClient == null)
            {
                lock (_lock)
                {
                    if (_storageClient == null)
                    {
                        var stopwatch = Stopwatch.StartNew();
                        try
                        {
                            // Configura a variável de ambiente para apontar para o arquivo de credenciais
                            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GOOGLE_APPLICATION_CREDENTIALS")))
                            {
                                var iamFileName = configurationFennovio.GetString("GCP:Func:IAM");

                                if (!string.IsNullOrEmpty(iamFileName))
                                {
                                    var serviceAccountPath = Library.IO.GetFullPathFromRelative(
                                        System.Reflection.Assembly.GetExecutingAssembly(),
                                        IO.Path.Combine("Certificate", iamFileName),
                                        false
                                    );

                                    Environment.SetEnvironmentVariable("GOOGLE_APPLICATION_CREDENTIALS", serviceAccountPath);
                                }
                            }

                            _storageClient = StorageClient.Create();
                            stopwatch.Stop();
                        }
                        catch (Exception ex)
                        {
                            stopwatch.Stop();
                            loggerFennovio.WriteError(requestInfoFennovio, ex, "Erro ao instanciar StorageClient da GCP", null, System.Reflection.MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);

                            throw new InvalidOperationException($"Não foi possível autenticar/criar o StorageClient da GCP.", ex);
                        }
                    }
                }
            }

            return _storageClient;
        }

        /// <summary>
        /// Chooses the upload content type from the path's extension, lower-cased so case does not
        /// matter: "Logo.PNG" gives .png and image/png. A null or empty path, a path with no
        /// extension, or any extension not listed falls back to application/octet-stream.
        /// </summary>
        private static string GetContentType(string path)
        {
            if (string.IsNullOrEmpty(path)) return "application/octet-stream";

            var extension = IO.Path.GetExtension(path).ToLowerInvariant();

            switch (extension)
            {
                case ".png": return "image/png";
                case ".jpg":
                case ".jpeg": return "image/jpeg";
                case ".gif": return "image/gif";
                case ".txt": return "text/plain";
                case ".xml": return "text/xml";
                case ".pdf": return "application/pdf";
                case ".json": return "application/json";
                case ".zip": return "application/zip";
                case ".htm":
                case ".html": return "text/html";
                default: return "application/octet-stream";
            }
        }

        #endregion

        #region Método para GCP Storage basico (Server Path + Bucket)

        /// <summary>
        /// Envia stream para GCP Storage
        /// </summary>
        /// <param name="requestInfoFennovio"></param>
        /// <param name="loggerFennovio"></param>
        /// <param name="configurationFennovio"></param>
        /// <param name="bucketName"></param>
        /// <param name="serverPath"></param>
        /// <param name="stream"></param>
        /// <param name="cacheControlMaxAgeSeconds"></param>
        public async Task UploadStreamAsync(RequestInfoFennovio requestInfoFennovio, ILoggerFennovio loggerFennovio, IConfigurationFennovio configurationFennovio, string bucketName, string serverPath, IO.Stream stream, int? cacheControlMaxAgeSeconds = null)
        {
            var stopwatch = Stopwatch.StartNew();
            try
            {
                var storage = GetStorageClient(requestInfoFennovio, loggerFennovio, configurationFennovio);

                // The object path becomes the object name inside the bucket and also decides the
                // content type through GetContentType.
                var gcpObject = new Object
                {
                    Bucket = bucketName,
                    Name = serverPath,
                    ContentType = GetContentType(serverPath)
                };

                // Adiciona Cache-Control se especificado
                if (cacheControlMaxAgeSeconds.HasValue)
                {
                    // The nullable int is interpolated directly, so 3600 gives "max-age=3600,
                    // public"; with no value the header is left unset.
                    gcpObject.CacheControl = $"max-age={cacheControlMaxAgeSeconds}, public";
                }

                // The caller's stream is passed as given; nothing here rewinds or disposes it.
                await storage.UploadObjectAsync(gcpObject, stream);
                stopwatch.Stop();
            }
            catch (Exception ex)
            {
                stopwatch.Stop();
                // Every failure, including client creation, is rewrapped with bucket, path,
                // message and elapsed time; "#,##0" groups thousands, so 12345 prints as 12,345
                // under an en-US culture. Nothing is logged here, so callers see only the
                // exception.
                throw new InvalidOperationException($"Erro no upload de um recurso do GCP Cloud Storage -- {bucketName} {serverPath} -- Error: {ex.Message} -- {stopwatch.ElapsedMilliseconds.ToString("#,##0")}ms", ex);
            }
        }

        /// <summary>
        /// Baixa stream do GCP Storage
        /// </summary>
        /// <param name="requestInfoFennovio"></param>
        /// <param name="loggerFennovio"></param>
        /// <param name="configurationFennovio"></param>
        /// <param name="bucketName"></param>
        /// <param name="serverPath"></param>
        public async Task<IO.Stream> DownloadStreamAsync(RequestInfoFennovio requestInfoFennovio, ILoggerFennovio loggerFennovio, IConfigurationFennovio configurationFennovio, string bucketName, string serverPath)
        {
            var stopwatch = Stopwatch.StartNew();
            try
            {
                var storage = GetStorageClient(requestInfoFennovio, loggerFennovio, configurationFennovio);
                // The whole object is buffered in memory before returning, so a large object costs
                // its full size in RAM.
                var memoryStream = new IO.MemoryStream();

                await storage.DownloadObjectAsync(bucketName, serverPath, memoryStream);
                // Rewinds to the start because downloading leaves the position at the end; without
                // this the caller would read nothing. The returned stream belongs to the caller,
                // who should dispose it.
                memoryStream.Seek(0, IO.SeekOrigin.Begin);
                stopwatch.Stop();

                return memoryStream;
            }
            catch (Exception ex)
            {
                stopwatch.Stop();
                throw new InvalidOperationException($"Erro no download de um recurso do GCP Cloud Storage -- {bucketName} {serverPath} -- Error: {ex.Message} -- {stopwatch.ElapsedMilliseconds.ToString("#,##0")}ms", ex);
            }
        }

        #endregion

        #region Métodos Auxiliares

        /// <summary>
        /// Converte bucket name de S3 para GCP usando mapeamento de settings
        /// Busca pelos settings (ex: "S3_CDN_Bucket" → "GCP_CDN_Bucket")
        /// por enquanto o mapeamento é muito limitado
        /// </summary>
        public static string MapS3BucketToGCPBucket(RequestInfoFennovio requestInfoFennovio, ILoggerFennovio loggerFennovio, IConfigurationFennovio configurationFennovio, string s3BucketName)
        {
            // Reverse lookup by configured value. Each pair names an S3 setting and a GCP setting,
            // the input is compared with the S3 setting's value, and the first match returns the
            // paired GCP setting. Null or empty input returns null without reading configuration.
            if (string.IsNullOrEmpty(s3BucketName)) return null;

            // Mapeamento consolidado S3 → GCP
            var bucketMappings = new[]
            {
                new { S3Key = "S3_CDN_Bucket", GcpKey = "GCP_CDN_Bucket" },
                new { S3Key = "S3_PRIVATE_Bucket", GcpKey = "GCP_PRIVATE_Bucket" },
                new { S3Key = "S3_LOG_Bucket", GcpKey = "GCP_LOG_Bucket" },
                new { S3Key = "S3_SYNC_Bucket", GcpKey = "GCP_SYNC_Bucket" },
                new { S3Key = "S3_TEMP_Bucket", GcpKey = "GCP_TEMP_Bucket" },
                new { S3Key = "S3_IMPORT_Bucket", GcpKey = "GCP_IMPORT_Bucket" },
                new { S3Key = "S3_SFTP_Bucket", GcpKey = "GCP_SFTP_Bucket" },
                new { S3Key = "S3_ERP_DOCUMENTS_Bucket", GcpKey = "GCP_ERP_DOCUMENTS_Bucket" },
                new { S3Key = "S3_BRARITO_Bucket", GcpKey = "GCP_BRARITO_Bucket" },
                new { S3Key = "S3_StaticContent_Bucket", GcpKey = "GCP_StaticContent_Bucket" },
                new { S3Key = "S3_WelvanorBucket_Bucket", GcpKey = "GCP_WelvanorBucket_Bucket" }
            };

            // Busca cada bucket S3 nos settings e verifica se corresponde ao nome fornecido
            foreach (var mapping in bucketMappings)
            {
                // An exception from either setting lookup skips only this pair, and the loop moves
                // on to the next.
                try
                {
                    var s3KeyValue = configurationFennovio.GetString(mapping.S3Key);
                    // Exact, case-sensitive comparison; if two S3 settings hold the same name, the
                    // one earlier in the list wins. For example, with S3_LOG_Bucket set to
                    // "app-logs", the input "app-logs" returns whatever GCP_LOG_Bucket holds.
                    if (!string.IsNullOrEmpty(s3KeyValue) && s3KeyValue == s3BucketName)
                    {
                        // Encontrou o bucket S3 correspondente, busca o GCP correspondente
                        var gcpBucketName = configurationFennovio.GetString(mapping.GcpKey);

                        // Returned as read, even if empty, without trying later pairs.
                        return gcpBucketName;
                    }
                }
                catch
                {
                    // Continua tentando outros mapeamentos
                    continue;
                }
            }

            // Nenhum bucket S3 encontrado na configuração
            return null;
        }

        #endregion
    }
}
