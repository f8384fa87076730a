/*
 * Puts background jobs on an SQS queue and reads them back one message at a time. The three
 * partner enqueue methods each make a queue ID, upload the serialized request to S3 under that ID,
 * and then send a small BackgroundQueueItem that points to the S3 object instead of carrying the
 * payload. ProcessNextAsync receives a single message, deserializes it into a BackgroundQueueItem
 * and passes it to ProcessItemAsync. In test mode, EnqueueAsync skips SQS and runs
 * ProcessItemAsync inline. All queue and S3 calls use the queue URL, client ID and retry limit
 * given to the constructor.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Logging;
using RalsaZo.Models.Queue;
using RalsaZo.Utils;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static RalsaZo.Utils.AmazonHelper;

namespace RalsaZo.Business.Queue
{
    public class BackgroundQueueBusiness
    {
        InstallAttributes installAttributes;
        ILogger logger;
        ApplicationEnvironmentEnum environment;
        string backgroundQueueUrl;
        bool backgroundQueueIsTestMode;
        /// <summary>
        /// Retry limit passed to both the SQS send call and the SQS receive call in this class.
        /// </summary>
        const int MAX_ATTEMPTS_SQS_COMUNICATION = 3;

        public BackgroundQueueBusiness(InstallAttributes installAttributes,
                                        ILogger logger,
                                        ApplicationEnvironmentEnum environment,
                                        string backgroundQueueUrl,
                                        bool backgroundQueueIsTestMode)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this.environment = environment;
            this.backgroundQueueUrl = backgroundQueueUrl;
            this.backgroundQueueIsTestMode = backgroundQueueIsTestMode;
        }

        /// <summary>
        /// The ID is also the last segment of the S3 path in UploadToS3, so it must be unique per
        /// request; the GUID part provides that even for two calls in the same second.
        /// </summary>
        public string GetNewQueueID(int installID)
        {
            // Local time, then the install ID, then the GUID with its hyphens removed; for install
            // 42 this gives a 15-character yyyyMMdd_HHmmss stamp, "_42_" and 32 hex characters.
            string queueID = String.Format("{0:yyyyMMdd_HHmmss}_{1}_{2}", DateTime.Now, installID, Guid.NewGuid().ToString().Replace("-", ""));
            return queueID;
        }

        /// <summary>
        /// Returns the same item it was given, whether the item was sent to SQS or run inline.
        /// </summary>
        private async Task<BackgroundQueueItem> EnqueueAsync(BackgroundQueueItem backgroundQueueItem)
        {
            // Without a QueueID the item could not be matched to its S3 payload, so enqueueing
            // stops before anything is sent.
            if (string.IsNullOrEmpty(backgroundQueueItem.QueueID))
                throw new InvalidOperationException("QueueID não preenchido");

            string body = JsonHelper.Serialize(backgroundQueueItem);

            // In test mode the item is processed at once with a new, unshared cancellation source,
            // and nothing is sent to SQS.
            if (backgroundQueueIsTestMode)
            {                
                await ProcessItemAsync(backgroundQueueItem, new CancellationTokenSource());
                return backgroundQueueItem;
            }            
            await AmazonHelper.SqsEnqueeAsync(logger, backgroundQueueUrl, body, MAX_ATTEMPTS_SQS_COMUNICATION);
            return backgroundQueueItem;
        }

        /// <summary>
        /// Returns AnyItemProcessed = false when the queue is empty. Otherwise it processes one
        /// message and returns its receipt handle and raw JSON to the caller.
        /// </summary>
        public async Task<BackgroundQueueProcessItemResult> ProcessNextAsync(CancellationTokenSource cancellationToken)
        {
            BackgroundQueueProcessItemResult result = new BackgroundQueueProcessItemResult();

            // Requests at most one message per call.
            var sqsResult = await SqsGetAsync(logger, backgroundQueueUrl, 1, MAX_ATTEMPTS_SQS_COMUNICATION);
            ResponseSqsGetItem sqsItem = sqsResult.Items.FirstOrDefault();
            // An empty receive is a normal outcome, not an error.
            if (sqsItem == null)
            {
                result.AnyItemProcessed = false;
                return await Task.FromResult(result);
            }

            result.AnyItemProcessed = true;
            // Receipt handle and raw body are stored on the result before parsing. If parsing
            // fails, they go to the error log instead, because the method throws.
            result.ReceiptHandle = sqsItem.ReceiptHandle;
            result.QueueItemJson = sqsItem.Body;
            
            BackgroundQueueItem backgroundQueueItem;
            try
            {
                string body = sqsItem.Body;
                backgroundQueueItem = JsonHelper.Deserialize<BackgroundQueueItem>(body);
                if (backgroundQueueItem == null)
                    throw new InvalidOperationException("Deserialize return null");
            }
            catch (Exception ex)
            {
                // Reached both when the deserializer throws and when it returns null. The error is
                // logged with the receipt handle and the raw body, then rethrown wrapped in a
                // single exception type.
                var message = "Erro ao deserializar BackgroundQueueItem -- " + ex.Message;
                logger.WriteError(ex, message, "ReceiptHandle: " + sqsItem.ReceiptHandle + ", Body: " + sqsItem.Body);
                throw new InvalidOperationException(message, ex);
            }

            sqsItem.ReceiptHandle = sqsItem.ReceiptHandle;
            // The receipt handle is not part of the serialized body, so it is copied from the SQS
            // message onto the item before processing.
            backgroundQueueItem.ReceiptHandle = sqsItem.ReceiptHandle;            
            await ProcessItemAsync(backgroundQueueItem, cancellationToken);
            return await Task.FromResult(result);
        }

        /// <summary>
        /// Called from ProcessNextAsync for received messages and from EnqueueAsync in test mode.
        /// </summary>
        private async Task ProcessItemAsync(BackgroundQueueItem backgroundQueueItem, CancellationTokenSource cancellationToken)
        {
            await Task.Run(() => {
                return;
            });
        }
        public async Task<BackgroundQueueItem> EnqueueBraritoInformataPostSaleAsync(Models.Partners.Brarito.Informata.InformataPostSaleQueueRequest request)
        {
            // The queue ID must exist before the upload because the S3 path ends with it.
            string queueID = GetNewQueueID(installAttributes.ClientId);
            var s3config = await UploadToS3(queueID, request);
            // Sent as maxAttempts, with attempt starting at 1, so the item allows five attempts in
            // total.
            int ttl = 5;

            BackgroundQueueItem item = new BackgroundQueueItem(
                                    operationType: QueueOperationTypes.BraritoInformataPostSale,
                                    queueID: queueID,
                                    date: DateTime.Now,
                                    installID: installAttributes.ClientId,
                                    requestBucket: s3config.BucketName,
                                    requestServerPath: s3config.ServerPathPath,
                                    attempt: 1,
                                    maxAttempts: ttl);
            // The upload has finished before this point, so the message is sent only after its
            // payload is in S3.
            return await EnqueueAsync(item);
        }

        public async Task<BackgroundQueueItem> EnqueueBraritoTibcoPostStoreStatusAsync(Models.Partners.Brarito.Tibco.TibcoPostStoreStatusQueueRequest request)
        {
            string queueID = GetNewQueueID(installAttributes.ClientId);
            // Same upload-then-enqueue order as the other enqueue methods; only the request type
            // and the operation type differ.
            var s3config = await UploadToS3(queueID, request);
            int ttl = 5;

            BackgroundQueueItem item = new BackgroundQueueItem(
                                    operationType: QueueOperationTypes.BraritoTibcoPostStoreStatus,
                                    queueID: queueID,
                                    date: DateTime.Now,
                                    installID: installAttributes.ClientId,
                                    requestBucket: s3config.BucketName,
                                    requestServerPath: s3config.ServerPathPath,
                                    attempt: 1,
                                    maxAttempts: ttl);
            return await EnqueueAsync(item);
        }

        public async Task<BackgroundQueueItem> EnqueueBraritoTibcoSendInvoiceAsync(Models.Partners.Brarito.Tibco.TibcoSendInvoiceQueueRequest request)
        {
            string queueID = GetNewQueueID(installAttributes.ClientId);
            // The request is stored in S3; the queued item holds only its bucket and path.
            var s3config = await UploadToS3(queueID, request);
            int ttl = 5;

            BackgroundQueueItem item = new BackgroundQueueItem(
                                    operationType: QueueOperationTypes.BraritoTibcoSendInvoice,
                                    queueID: queueID,
                                    date: DateTime.Now,
                                    installID: installAttributes.ClientId,
                                    requestBucket: s3config.BucketName,
                                    requestServerPath: s3config.ServerPathPath,
                                    attempt: 1,
                                    maxAttempts: ttl);
            return await EnqueueAsync(item);
        }

        /// <summary>
        /// Extends the configured background-queue path for this client with "/" and the queue ID,
        /// for example base/ID, uploads the object as JSON text and returns the extended config for
        /// the caller to copy into the item.
        /// </summary>
        async Task<S3Config> UploadToS3(string queueID, object obj)
        {
            var s3Config = AmazonHelper.GetS3Config(S3Places.BackgroundQueue, installAttributes.ClientId);
            s3Config.ServerPathPath = s3Config.ServerPathPath + "/" + queueID;            
            
            string json = JsonHelper.Serialize(obj);
            await AmazonHelper.UploadTextAsync(s3Config.BucketName, s3Config.ServerPathPath, json);
            return s3Config;
        }

        /// <summary>
        /// Each call makes a new GUID string for the request ID and leaves Url null.
        /// </summary>
        private RequestInfo GetNewRequestInfo(int installID)
        {
            return new RequestInfo()
            {
                RequestID = Guid.NewGuid().ToString(),
                InstallID = installID,
                Url = null
            };
        }

        /// <summary>
        /// The message contains the numeric value of the operation type rather than its name.
        /// </summary>
        class InvalidBackgroundQueueOperationTypeException : InvalidOperationException
        {
            public InvalidBackgroundQueueOperationTypeException(QueueOperationTypes operationType)
                : base(String.Format("Invalid backgroundQueueItem.OperationType -- {0}", (int)operationType))
            {

            }
        }
    }
}
