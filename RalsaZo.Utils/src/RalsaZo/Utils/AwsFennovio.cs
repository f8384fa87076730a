/*
 * Works out where each client's files live in object storage and downloads them, reading from a
 * mapped GCP bucket when GCP storage is switched on and from Amazon S3 otherwise. GetS3Config
 * turns an S3Places value and the request's client id into a bucket name, a base URL and a key
 * prefix. The URL helpers turn a full object URL back into a bucket and key, which
 * DownloadTextUsingS3ItemFullUrlAsync passes through DownloadTextAsync to DownloadStreamAsync.
 * When a GCP read fails, the S3 bytes are returned and a copy is uploaded to GCP in the
 * background. S3 reads are fully buffered in memory, and their failures are rethrown with
 * sanitized bucket and key text and the elapsed time.
 */
using Amazon;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.Model;
using Amazon.Lambda;
using Amazon.Lambda.Model;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.SQS;
using Amazon.SQS.Model;
using RalsaZo.Common.Interfaces;
using RalsaZo.Common.Models;
using RalsaZo.Utils.Gcp;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats;
using SixLabors.ImageSharp.PixelFormats;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace RalsaZo.Utils
{
    public class AwsFennovio
    {
        /// <summary>
        /// Bucket name, public base URL and key prefix for one S3Places value, as produced by
        /// GetS3Config. ServerPathPath is the key prefix, such as "files/42/products", with no
        /// leading or trailing slash. GetDanfeUrl joins it to the other parts with "/".
        /// </summary>
        public class S3Config
        {
            public S3Places S3Place { get; set; }
            public string BucketName { get; set; }
            public string BucketUrl { get; set; }
            public string ServerPathPath { get; set; }
            public S3Config(S3Places s3Place, string bucketName, string bucketUrl, string serverPath)
            {
                this.S3Place = s3Place;
                this.BucketName = bucketName;
                this.BucketUrl = bucketUrl;
                this.ServerPathPath = serverPath;
            }
        }

        /// <summary>
        /// Describes one object: the bucket from configuration, the full object key, and the text
        /// after the URL's last '/' as ItemFilename.
        /// </summary>
        public class S3ItemInfo
        {
            public S3Places S3Place { get; set; }
            public string BucketName { get; set; }
            public string ServerPath { get; set; }
            public string ItemFilename { get; set; }
            public S3ItemInfo(S3Places s3Place, string bucketName, string serverPath, string itemFilename)
            {
                S3Place = s3Place;
                BucketName = bucketName;
                ServerPath = serverPath;
                ItemFilename = itemFilename;
            }
        }

        /// <summary>
        /// The numbers are not contiguous: 6, 15 and 24 are absent. The Description attributes are
        /// only labels. The bucket and prefix actually used come from GetS3Config, so editing a
        /// Description does not move any file. None has no case there and is rejected.
        /// </summary>
        public enum S3Places
        {
            None = 0,
            [Description("ralsazo-cdn/files/1253/ecommerce")]
            InstalEcommerce = 1,
            [Description("ralsazo-cdn/files/1253/products")]
            InstallProducts = 2,
            [Description("ralsazo-cdn/files/1253/profile")]
            InstallProfile = 3,
            [Description("ralsazo-cdn/files/1253/users")]
            InstallUsers = 4,
            [Description("ralsazo-cdn/files/1253/xmlInvoice")]
            XmlInvoice = 5,
            [Description("ralsazo-private/certificates")]
            Certificate = 7,
            [Description("ralsazo-log/1253/cyrarel")]
            LogCyraRel = 8,
            [Description("S3: ralsazo-sync/1253/request")]
            SyncRequest = 9,
            [Description("S3: ralsazo-sync/1253/response")]
            SyncResponse = 10,
            [Description("S3: ralsazo-temp")]
            TempNew = 11,
            [Description("S3: ralsazo-import")]
            ImportData = 12,
            [Description("S3: ralsazo-sftp")]
            Sftp = 13,
            [Description("S3: fennovio-deliveryapp")]
            DeliveryApp = 14,
            [Description("S3: ralsazo_erp-document")]
            ErpDocument = 16,
            [Description("")]
            BaseCdn = 17,
            [Description("S3: ralsazo-brarito-dev")]
            Brarito = 18,
            [Description("ralsazo-cdn/files/1253/billets")]
            InstallBillets = 19,
            [Description("S3: fennovio-static-content")]
            StaticContent = 20,
            [Description("S3:fennovio-welvanor-bucket")]
            WelvanorBucket = 21,
            [Description("S3:fennovio-garnero-bucket")]
            GarneRo = 22,
            [Description("ralsazo-cdn/files/1253/xmlInvoice/contingencySave")]
            InvoiceContingencySave = 23,
            [Description("ralsazo-cdn/files/1253/valrolio")]
            Valrolio = 25,
            [Description("ralsazo-cdn/files/1253/xmlInvoice/byOrderySave")]
            InvoiceByOrderySave = 26,
            [Description("ralsazo-cdn/files/1253/danfeInvoice")]
            DanfeInvoice = 27,
            [Description("ralsazo-cdn/files/1253/banking")]
            InstallProfileBanking = 28
        }

        private GcpFennovio gcpFennovio;
        /// <summary>
        /// Used by DownloadStreamAsync both to read from GCP and to replicate S3 objects into GCP
        /// in the background.
        /// </summary>
        private GcpStorageFennovio gcpStorageFennovio;
        private readonly HttpClient httpClient;
        public AwsFennovio(GcpFennovio gcpFennovio, GcpStorageFennovio gcpStorageFennovio, HttpClient httpClient)
        {
            this.gcpFennovio = gcpFennovio;
            this.gcpStorageFennovio = gcpStorageFennovio;
            this.httpClient = httpClient;
        }
        /// <summary>
        /// Leaves the GCP collaborators null. DownloadStreamAsync dereferences gcpStorageFennovio
        /// once a GCP bucket is mapped, so an instance built this way must not reach that branch
        /// unless the virtual method is overridden.
        /// </summary>
        protected AwsFennovio()
        {
        }
        /// <summary>
        /// Builds the URL string only. No request is made and the object is not checked to exist.
        /// With BucketUrl B, client 42 and danfe "abc", the result is
        /// "B/files/42/danfeInvoice/abc.pdf". The danfe value is inserted without escaping.
        /// </summary>
        public string GetDanfeUrl(RequestInfoFennovio requestInfoFennovio, ILoggerFennovio loggerFennovio, IConfigurationFennovio configurationFennovio, string danfe)
        {
            S3Config s3Config = this.GetS3Config(requestInfoFennovio, loggerFennovio, configurationFennovio, S3Places.DanfeInvoice);
            return string.Format("{0}/{1}/{2}.pdf", s3Config.BucketUrl, s3Config.ServerPathPath, danfe);
        }
        /// <summary>
        /// The bucket comes from the configuration for s3Place, not from the URL's host. The key is
        /// everything after the first '/' past the scheme. The object is then read as UTF-8 text
        /// through the same GCP-or-S3 path as DownloadStreamAsync.
        /// </summary>
        public virtual async Task<string> DownloadTextUsingS3ItemFullUrlAsync(RequestInfoFennovio requestInfoFennovio, ILoggerFennovio loggerFennovio, IConfigurationFennovio configurationFennovio, S3Places s3Place, string s3ItemFullUrl)
        {
            S3ItemInfo s3ItemInfo = this.GetS3ItemInfoFromS3Url(requestInfoFennovio, loggerFennovio, configurationFennovio, s3Place, s3ItemFullUrl);
            string text = await this.DownloadTextAsync(requestInfoFennovio, loggerFennovio, configurationFennovio, s3ItemInfo.BucketName, s3ItemInfo.ServerPath);
            return text;
        }
        /// <summary>
        /// Each call builds a new client from the access key, secret key and region system name
        /// read from configuration. Nothing is cached between calls.
        /// </summary>
        public AmazonS3Client GetS3Client(RequestInfoFennovio requestInfoFennovio, ILoggerFennovio loggerFennovio, IConfigurationFennovio configurationFennovio)
        {
            string @string = configurationFennovio.GetString("Amazon:AccessKey", null, true);
            string string2 = configurationFennovio.GetString("Amazon:SecretKey", null, true);
            RegionEndpoint bySystemName = RegionEndpoint.GetBySystemName(configurationFennovio.GetString("Amazon:Region", null, true));
            return new AmazonS3Client(@string, string2, bySystemName);
        }
        /// <summary>
        /// Reads the entire stream into one string, and the using block disposes the stream
        /// afterwards. StreamReader's default byte-order-mark detection skips a leading UTF-8 BOM.
        /// </summary>
        public virtual async Task<string> DownloadTextAsync(RequestInfoFennovio requestInfoFennovio, ILoggerFennovio loggerFennovio, IConfigurationFennovio configurationFennovio, string bucketName, string serverPath)
        {
            string result2;
            using (Stream stream = await this.DownloadStreamAsync(requestInfoFennovio, loggerFennovio, configurationFennovio, bucketName, serverPath))
            {
                result2 = new StreamReader(stream, Encoding.UTF8).ReadToEnd();
            }
            return result2;
        }
        /// <summary>
        /// The read is chosen in order. If the GCP flag is off, it reads from S3. If the flag is on
        /// but the bucket has no GCP mapping (null or empty), it also reads from S3. Otherwise it
        /// tries GCP, and any exception there falls through to S3 with background replication.
        /// Exceptions from the S3 reads propagate to the caller, who owns the returned stream.
        /// </summary>
        public virtual async Task<Stream> DownloadStreamAsync(RequestInfoFennovio requestInfoFennovio, ILoggerFennovio loggerFennovio, IConfigurationFennovio configurationFennovio, string bucketName, string serverPath)
        {
            if (!GcpFennovio.IsGCPStorageActive(requestInfoFennovio, loggerFennovio, configurationFennovio))
            {
                return await this.DownloadStreamFromS3Async(requestInfoFennovio, loggerFennovio, configurationFennovio, bucketName, serverPath);
            }
            // An empty result means this S3 bucket has no GCP counterpart, and the object is read
            // from S3 below.
            string gcpBucket = GcpStorageFennovio.MapS3BucketToGCPBucket(requestInfoFennovio, loggerFennovio, configurationFennovio, bucketName);
            if (string.IsNullOrEmpty(gcpBucket))
            {
                return await this.DownloadStreamFromS3Async(requestInfoFennovio, loggerFennovio, configurationFennovio, bucketName, serverPath);
            }
            Stream result;
            try
            {
                result = await this.gcpStorageFennovio.DownloadStreamAsync(requestInfoFennovio, loggerFennovio, configurationFennovio, gcpBucket, serverPath);
            }
            catch (Exception)
            {
                // Step a: download from S3 FIRST — if this fails we can let the exception
                // propagate normally (no GCP upload needed since nothing came from GCP).
                Stream s3Stream = await this.DownloadStreamFromS3Async(requestInfoFennovio, loggerFennovio, configurationFennovio, bucketName, serverPath);

                // Step b: copy the S3 data before handing the stream to the caller,
                // then replicate the copy to GCP in background.
                MemoryStream replicateStream = new MemoryStream();
                // The S3 result is a MemoryStream, so it is seekable. CopyToAsync leaves both
                // streams at their end, so both are rewound. Without the rewind, the caller would
                // read zero bytes and the upload would send nothing. The separate copy also means
                // the caller disposing s3Stream does not affect the upload.
                await s3Stream.CopyToAsync(replicateStream);
                replicateStream.Seek(0, SeekOrigin.Begin);
                s3Stream.Seek(0, SeekOrigin.Begin);
                // Copies gcpBucket into a local that the background lambda captures.
                string gcpBucketCapture = gcpBucket;
                // Not awaited: the method returns as soon as the task is queued, and upload errors
                // are swallowed inside it. The lambda keeps using the request, logger and
                // configuration objects after this method has returned.
                Task.Run(async () =>
                {
                    try
                    {
                        await this.gcpStorageFennovio.UploadStreamAsync(requestInfoFennovio, loggerFennovio, configurationFennovio, gcpBucketCapture, serverPath, replicateStream);
                    }
                    catch (Exception)
                    {
                        // GCP replication is best-effort; download already succeeded from S3.
                    }
                });

                // Returns the S3 data rewound to position 0, whether or not the GCP upload later
                // succeeds.
                return s3Stream;
            }
            return result;
        }
        /// <summary>
        /// Copies the whole object into memory, so the returned stream is seekable and stays
        /// readable after the S3 response is gone. Object size is therefore limited by available
        /// memory. Any failure, including a missing key or bad credentials, is rethrown as
        /// InvalidOperationException with the original exception as its inner exception.
        /// </summary>
        private async Task<Stream> DownloadStreamFromS3Async(RequestInfoFennovio requestInfoFennovio, ILoggerFennovio loggerFennovio, IConfigurationFennovio configurationFennovio, string bucketName, string serverPath)
        {
            System.Diagnostics.Stopwatch stopwatch = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                GetObjectResponse getObjectResponse = await this.GetS3Client(requestInfoFennovio, loggerFennovio, configurationFennovio)
                    .GetObjectAsync(new GetObjectRequest
                    {
                        BucketName = bucketName,
                        Key = serverPath
                    }, default(System.Threading.CancellationToken));
                MemoryStream memoryStream = new MemoryStream();
                // Read stream
                await getObjectResponse.ResponseStream.CopyToAsync(memoryStream);
                // Set position 0
                memoryStream.Seek(0L, SeekOrigin.Begin);
                stopwatch.Stop();
                return memoryStream;
            }
            catch (Exception ex)
            {
                // The bucket and key pass through SanitizeForExceptionMessage, which caps each at
                // 200 characters and replaces control characters. The elapsed milliseconds use the
                // current culture's group separator, so 1234 shows as "1,234" under en-US.
                throw new InvalidOperationException(string.Format("Erro no download de um recurso do Amazon S3 -- {0} {1} -- Error: {2} -- {3}ms", new object[]
                {
                        SanitizeForExceptionMessage(bucketName, 200),
                        SanitizeForExceptionMessage(serverPath, 200),
                        ex.Message,
                        stopwatch.ElapsedMilliseconds.ToString("#,##0")
                }), ex);
            }
        }
        /// <summary>
        /// Each case reads a bucket key and a URL key from configuration and builds a prefix,
        /// usually from the client id. For example, InstallProducts with client 42 gives prefix
        /// "files/42/products" in the S3_CDN bucket. referenceDate matters only for TempNew. When
        /// it is null, the local DateTime.Now is used, as for every caller in this class.
        /// </summary>
        public S3Config GetS3Config(RequestInfoFennovio requestInfoFennovio, ILoggerFennovio loggerFennovio, IConfigurationFennovio configurationFennovio, S3Places s3Place, DateTime? referenceDate = null)
        {
            DateTime dateTime = referenceDate ?? DateTime.Now;
            // Read before the switch, so InstallAttributes must be non-null even for places whose
            // prefix does not use the client id.
            int clientId = requestInfoFennovio.InstallAttributes.ClientId;
            switch (s3Place)
            {
                case S3Places.InstalEcommerce:
                    return new S3Config(s3Place, configurationFennovio.GetString("S3_CDN_Bucket", null, true), configurationFennovio.GetString("S3_CDN_Url", null, true), string.Format("files/{0}/ecommerce", clientId));
                case S3Places.InstallProducts:
                    return new S3Config(s3Place, configurationFennovio.GetString("S3_CDN_Bucket", null, true), configurationFennovio.GetString("S3_CDN_Url", null, true), string.Format("files/{0}/products", clientId));
                case S3Places.InstallProfile:
                    return new S3Config(s3Place, configurationFennovio.GetString("S3_CDN_Bucket", null, true), configurationFennovio.GetString("S3_CDN_Url", null, true), string.Format("files/{0}/profile", clientId));
                case S3Places.InstallUsers:
                    return new S3Config(s3Place, configurationFennovio.GetString("S3_CDN_Bucket", null, true), configurationFennovio.GetString("S3_CDN_Url", null, true), string.Format("files/{0}/users", clientId));
                case S3Places.XmlInvoice:
                    return new S3Config(s3Place, configurationFennovio.GetString("S3_CDN_Bucket", null, true), configurationFennovio.GetString("S3_CDN_Url", null, true), string.Format("files/{0}/xmlInvoice", clientId));
                case S3Places.InvoiceContingencySave:
                    return new S3Config(s3Place, configurationFennovio.GetString("S3_CDN_Bucket", null, true), configurationFennovio.GetString("S3_CDN_Url", null, true), string.Format("files/{0}/xmlInvoice/contingencySave", clientId));
                case S3Places.BaseCdn:
                    // BaseCdn is the only CDN place whose prefix "files" has no client id.
                    return new S3Config(s3Place, configurationFennovio.GetString("S3_CDN_Bucket", null, true), configurationFennovio.GetString("S3_CDN_Url", null, true), "files");
                case S3Places.Certificate:
                    return new S3Config(s3Place, configurationFennovio.GetString("S3_PRIVATE_Bucket", null, true), configurationFennovio.GetString("S3_PRIVATE_Url", null, true), "certificates");
                case S3Places.LogCyraRel:
                    return new S3Config(s3Place, configurationFennovio.GetString("S3_LOG_Bucket", null, true), configurationFennovio.GetString("S3_LOG_Url", null, true), string.Format("cyrarel/{0}", clientId));
                case S3Places.SyncRequest:
                    return new S3Config(s3Place, configurationFennovio.GetString("S3_SYNC_Bucket", null, true), configurationFennovio.GetString("S3_SYNC_Url", null, true), string.Format("{0}/request", (object)clientId));
                case S3Places.SyncResponse:
                    return new S3Config(s3Place, configurationFennovio.GetString("S3_SYNC_Bucket", null, true), configurationFennovio.GetString("S3_SYNC_Url", null, true), string.Format("{0}/response", (object)clientId));
                case S3Places.TempNew:
                    // The prefix is the reference day as yyyy-MM-dd, then "/", then the client id.
                    // A temp object written on one day therefore gets a different prefix from one
                    // written the next day.
                    return new S3Config(s3Place, configurationFennovio.GetString("S3_TEMP_Bucket", null, true), configurationFennovio.GetString("S3_TEMP_Url", null, true), string.Format("{0}/{1}", dateTime.ToString("yyyy-MM-dd"), clientId));
                case S3Places.ImportData:
                    return new S3Config(s3Place, configurationFennovio.GetString("S3_IMPORT_Bucket", null, true), configurationFennovio.GetString("S3_IMPORT_Url", null, true), string.Format("{0}", clientId));
                case S3Places.Sftp:
                    // Sftp, StaticContent, WelvanorBucket and GarneRo use an empty prefix, so
                    // their keys sit at the bucket root.
                    return new S3Config(s3Place, configurationFennovio.GetString("S3_SFTP_Bucket", null, true), configurationFennovio.GetString("S3_SFTP_Url", null, true), string.Empty);
                case S3Places.DeliveryApp:
                    return new S3Config(s3Place, configurationFennovio.GetString("S3_CDN_Bucket", null, true), configurationFennovio.GetString("S3_CDN_Url", null, true), string.Format("files/{0}/menu", clientId));
                case S3Places.ErpDocument:
                    return new S3Config(s3Place, configurationFennovio.GetString("S3_ERP_DOCUMENTS_Bucket", null, true), configurationFennovio.GetString("S3_ERP_DOCUMENTS_Url", null, true), string.Format("{0}", clientId));
                case S3Places.Brarito:
                    return new S3Config(s3Place, configurationFennovio.GetString("S3_BRARITO_Bucket", null, true), configurationFennovio.GetString("S3_BRARITO_Url", null, true), string.Format("{0}", clientId));
                case S3Places.InstallBillets:
                    return new S3Config(s3Place, configurationFennovio.GetString("S3_CDN_Bucket", null, true), configurationFennovio.GetString("S3_CDN_Url", null, true), string.Format("files/{0}/billets", clientId));
                case S3Places.StaticContent:
                    return new S3Config(s3Place, configurationFennovio.GetString("S3_StaticContent_Bucket", null, true), configurationFennovio.GetString("S3_StaticContent_Url", null, true), string.Empty);
                case S3Places.WelvanorBucket:
                    return new S3Config(s3Place, configurationFennovio.GetString("S3_WelvanorBucket_Bucket", null, true), configurationFennovio.GetString("S3_WelvanorBucket_Url", null, true), string.Empty);
                case S3Places.GarneRo:
                    // The bucket key follows a different naming pattern ("GarneRo:S3Bucket") from
                    // the URL key.
                    return new S3Config(s3Place, configurationFennovio.GetString("GarneRo:S3Bucket", null, true), configurationFennovio.GetString("S3_GarneRoBucket_Url", null, true), string.Empty);
                case S3Places.DanfeInvoice:
                    return new S3Config(s3Place, configurationFennovio.GetString("S3_CDN_Bucket", null, true), configurationFennovio.GetString("S3_CDN_Url", null, true), string.Format("files/{0}/danfeInvoice", clientId));
                case S3Places.Valrolio:
                    return new S3Config(s3Place, configurationFennovio.GetString("S3_CDN_Bucket", null, true), configurationFennovio.GetString("S3_CDN_Url", null, true), string.Format("files/{0}/valrolio", clientId));
                case S3Places.InvoiceByOrderySave:
                    return new S3Config(s3Place, configurationFennovio.GetString("S3_CDN_Bucket", null, true), configurationFennovio.GetString("S3_CDN_Url", null, true), string.Format("files/{0}/xmlInvoice/byOrderySave", (object)clientId));
                case S3Places.InstallProfileBanking:
                    return new S3Config(s3Place, configurationFennovio.GetString("S3_CDN_Bucket", null, true), configurationFennovio.GetString("S3_CDN_Url", null, true), string.Format("files/{0}/banking", (object)clientId));
                // Reached for None and for any numeric value with no case here, including the
                // absent values 6, 15 and 24.
                default:
                    throw new InvalidOperationException("Invalid S3Place");
            }
        }
        public AwsFennovio.S3ItemInfo GetS3ItemInfoFromS3Url(RequestInfoFennovio requestInfoFennovio, ILoggerFennovio loggerFennovio, IConfigurationFennovio configurationFennovio, S3Places s3Place, string s3Url)
        {
            if (string.IsNullOrWhiteSpace(s3Url))
            {
                throw new InvalidOperationException("Invalid s3Url, cannot be empty");
            }
            AwsFennovio.S3Config s3Config = this.GetS3Config(requestInfoFennovio, loggerFennovio, configurationFennovio, s3Place, null);
            string serverPathFromS3Url = this.GetServerPathFromS3Url(requestInfoFennovio, loggerFennovio, configurationFennovio, s3Place, s3Url);
            string text = s3Url.Substring(s3Url.LastIndexOf("/") + 1);
            return new AwsFennovio.S3ItemInfo(s3Place, s3Config.BucketName, serverPathFromS3Url, text);
        }
        /// <summary>
        /// Works on the text alone. The key is not URL-decoded, so "%20" stays as it is, and any
        /// query string remains part of the key.
        /// </summary>
        public string GetServerPathFromS3Url(RequestInfoFennovio requestInfoFennovio, ILoggerFennovio loggerFennovio, IConfigurationFennovio configurationFennovio, S3Places s3Place, string s3Url)
        {
            if (string.IsNullOrWhiteSpace(s3Url))
            {
                throw new InvalidOperationException("Invalid s3Url, cannot be empty");
            }
            AwsFennovio.S3Config s3Config = this.GetS3Config(requestInfoFennovio, loggerFennovio, configurationFennovio, s3Place, null);
            string text = s3Url;
            // Replace removes every occurrence of the scheme text, including any inside the path.
            text = text.Replace("https://", "").Replace("http://", "");
            // Keeps everything from the first '/' after the host. If the text has no '/', IndexOf
            // returns -1 and Substring throws ArgumentOutOfRangeException.
            text = text.Substring(text.IndexOf("/"));
            // Drops the leading slash so the result matches the S3 key form, such as
            // "files/42/a.png".
            if (text.StartsWith("/"))
            {
                text = text.Substring(1);
            }
            return text;
        }
        public class ResponseSqsGet
        {
            public List<AwsFennovio.ResponseSqsGetItem> Items { get; set; }
        }
        /// <summary>
        /// Pairs a message body with its receipt handle. In SQS, the receipt handle, not the
        /// message id, identifies a received message when deleting it or changing its visibility.
        /// </summary>
        public class ResponseSqsGetItem
        {
            public string Body { get; set; }
            public string ReceiptHandle { get; set; }
            public ResponseSqsGetItem(string body, string receiptHandle)
            {
                Body = body;
                ReceiptHandle = receiptHandle;
            }
        }
        /// <summary>
        /// Sanitizes untrusted values for inclusion in exception messages.
        /// - Replaces control characters and surrogate code points with '?'
        /// - Truncates to reasonable length to avoid logging huge payloads
        /// </summary>
        private static string SanitizeForExceptionMessage(string value, int maxLength = 200)
        {
            // Null and empty values are returned unchanged, so the exception message shows them as
            // empty text.
            if (string.IsNullOrEmpty(value)) return value;

            var sb = new StringBuilder(Math.Min(value.Length, maxLength));
            // Each input character adds exactly one output character, so the loop stops with at
            // most maxLength characters. Both halves of a surrogate pair are replaced, so an emoji
            // becomes "??".
            for (int i = 0; i < value.Length && sb.Length < maxLength; i++)
            {
                char c = value[i];
                // replace control and surrogate chars
                if (char.IsControl(c) || char.IsSurrogate(c))
                {
                    sb.Append('?');
                    continue;
                }

                sb.Append(c);
            }

            // The suffix is added after the cap. A 250-character value with maxLength 200 becomes
            // 200 characters followed by "...(truncated)".
            if (value.Length > maxLength)
            {
                sb.Append("...(truncated)");
            }

            return sb.ToString();
        }
    }
}
