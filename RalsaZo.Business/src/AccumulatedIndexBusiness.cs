/*
 * Sends, receives and processes accumulated-index update requests through Amazon SQS, with a
 * direct database path when QueueTestMode is on. Each helper reads settings from the logger's
 * AppSettings dictionary when it has entries, and otherwise from Configuration. Producers call
 * SendToQueue or EnqueeAsync, which wrap the operation, the dates and the install's ClientId in a
 * QueueMessage. Consumers read messages with GetItemsFromQueue or GetItemsFromQueueAsync, run
 * ProcessItem or ProcessItemAsync, and delete them with DeleteItemFromQueue. SendToQueue sets a
 * Redis key per operation and install after a send, and SqsGet clears it, so repeat sends are
 * skipped while the key exists.
 */
using RalsaZo.DataAccess;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Extensions;
using RalsaZo.Library;
using RalsaZo.Models;
using RalsaZo.Models.AccumulatedIndex;
using RalsaZo.Models.Common;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;

namespace RalsaZo.Business {
    public class AccumulatedIndexBusiness {

        /// <summary>
        /// Supplies the ClientId for messages and cache keys, and is passed to every
        /// AccumulatedIndexDataAccess created here.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        /// <summary>
        /// Used for error logging and as the settings source; when its AppSettings is null or
        /// empty, settings come from Configuration instead.
        /// </summary>
        private readonly ILogger logger;

        public AccumulatedIndexBusiness(InstallAttributes installAttributes, ILogger logger) {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Defaults to false; a null logger or empty AppSettings moves the lookup from the
        /// dictionary to Configuration.
        /// </summary>
        public static bool IsQueueTestMode(ILogger logger) => (logger?.AppSettings != null && logger.AppSettings.Count >= 1) ? RalsaZo.Library.Configuration.GetBoolFromDictionary(logger.AppSettings, "QueueTestMode", false, false) : RalsaZo.Library.Configuration.GetBool("QueueTestMode", false, false);

        /// <summary>
        /// Enabled means the shared AccumulatedIndexSqsQueueUrl setting is non-empty; it is read
        /// with validate off and defaults to null, so a missing value gives false.
        /// </summary>
        public static bool IsSqsEnabled(ILogger logger, QueueOperationsEnum? operation = null) {
            string queueUrl;
            queueUrl = GetQueueUrl(logger, false);
            return !string.IsNullOrEmpty(queueUrl);
        }

        /// <summary>
        /// Maps an operation to its own queue URL setting; None, and any value without a case,
        /// returns the empty string, which SqsSend treats as "use the shared queue".
        /// </summary>
        private static string GetCustomQueueUrl(QueueOperationsEnum operation = QueueOperationsEnum.None, ILogger logger = null) {
            string queueUrl = string.Empty;
            if (operation == QueueOperationsEnum.None) return queueUrl;

            if (logger.AppSettings == null || logger.AppSettings.Count < 1) {
                switch (operation) {
                    case QueueOperationsEnum.Coupon:
                        queueUrl = RalsaZo.Library.Configuration.GetString("AccumulatedIndexSqsQueueUrlCoupon", string.Empty);
                        break;
                    case QueueOperationsEnum.SaleOrder:
                        queueUrl = RalsaZo.Library.Configuration.GetString("AccumulatedIndexSqsQueueUrlSaleOrder", string.Empty);
                        break;
                    case QueueOperationsEnum.Financial:
                        queueUrl = RalsaZo.Library.Configuration.GetString("AccumulatedIndexSqsQueueUrlFinancial", string.Empty);
                        break;
                    case QueueOperationsEnum.Purchase:
                        queueUrl = RalsaZo.Library.Configuration.GetString("AccumulatedIndexSqsQueueUrlPurchase", string.Empty);
                        break;
                }
                return queueUrl;
            }

            switch (operation) {
                case QueueOperationsEnum.Coupon:
                    queueUrl = RalsaZo.Library.Configuration.GetStringFromDictionary(logger.AppSettings, "AccumulatedIndexSqsQueueUrlCoupon", string.Empty);
                    break;
                case QueueOperationsEnum.SaleOrder:
                    queueUrl = RalsaZo.Library.Configuration.GetStringFromDictionary(logger.AppSettings, "AccumulatedIndexSqsQueueUrlSaleOrder", string.Empty);
                    break;
                case QueueOperationsEnum.Financial:
                    queueUrl = RalsaZo.Library.Configuration.GetStringFromDictionary(logger.AppSettings, "AccumulatedIndexSqsQueueUrlFinancial", string.Empty);
                    break;
                case QueueOperationsEnum.Purchase:
                    queueUrl = RalsaZo.Library.Configuration.GetStringFromDictionary(logger.AppSettings, "AccumulatedIndexSqsQueueUrlPurchase", string.Empty);
                    break;
            }

            return queueUrl;
        }

        /// <summary>
        /// Shared queue URL, defaulting to null; validate is passed through to Configuration by
        /// callers that need the setting present.
        /// </summary>
        private static string GetQueueUrl(ILogger logger, bool validate = false) => (logger?.AppSettings != null && logger.AppSettings.Count >= 1) ? RalsaZo.Library.Configuration.GetStringFromDictionary(logger.AppSettings, "AccumulatedIndexSqsQueueUrl", null, validate) : RalsaZo.Library.Configuration.GetString("AccumulatedIndexSqsQueueUrl", null, validate);

        /// <summary>
        /// Returns true once the request is processed directly in test mode or handed to
        /// AmazonHelper, and false after a logged failure or when the shared URL is empty. Unlike
        /// SendToQueue it does no Redis check, and it sends only to the shared queue.
        /// </summary>
        public async Task<bool> EnqueeAsync(QueueOperationsEnum operation, DateTime requestDate, DateTime indexDate, string observation) {
            // Executar ação sem SQS
            if (IsQueueTestMode(logger)) {
                try {
                    // ProcessItemAsync takes indexDate first, the reverse of this method's
                    // parameter order.
                    await ProcessItemAsync(indexDate, requestDate, (int)operation, observation);
                    return true;
                } catch (Exception ex) {
                    logger.WriteError(ex, $"Erro ao processar AccumulatedIndex com QueueTestMode=true -- {ex.Message}", null, MethodBase.GetCurrentMethod());
                    return false;
                }
            }
            // Verificar se SQS está desabilitado e retornar false
            if (!IsSqsEnabled(logger)) return false;

            QueueMessage queueMessage = null;
            string sqsQueueUrl = GetQueueUrl(logger, true);

            // Executar com SQS            
            try {
                // If the constructor throws, queueMessage stays null and the logged context shows
                // an empty value.
                queueMessage = new QueueMessage(operation, requestDate, installAttributes.ClientId, indexDate, observation);
                await AmazonHelper.SqsEnqueeAsync(logger, sqsQueueUrl, queueMessage.ToString(), 2);
                return true;
            } catch (Exception ex) {
                logger.WriteError(
                    ex, 
                    $"Erro ao adicionar item na fila do SQS para processar AccumulatedIndex -- {ex.Message}",
                    $"queueMessage={queueMessage}",
                    MethodBase.GetCurrentMethod()
                );
                return false;
            }
        }

        /// <summary>
        /// Converts each received body and receipt handle into a QueueMessage. A message that fails
        /// to parse is logged and deleted so it is not received again; if that delete fails, the
        /// error is ignored and the message stays queued. Parsed messages are not deleted here;
        /// their receipt handle is what DeleteItemFromQueue takes.
        /// </summary>
        public async Task<List<QueueMessage>> GetItemsFromQueueAsync(int maxItems, int maxAttempts = 1) {
            string sqsQueueUrl = GetQueueUrl(logger, true);
            AmazonHelper.ResponseSqsGet sqsResponse = await AmazonHelper.SqsGetAsync(logger, sqsQueueUrl, maxItems, maxAttempts);
            List<QueueMessage> result = new List<QueueMessage>();
            for (int i = 0; i < sqsResponse.Items.Count; i++) {
                try {
                    QueueMessage queueMessage = new QueueMessage(
                        sqsResponse.Items[i].Body,
                        sqsResponse.Items[i].ReceiptHandle
                    );

                    result.Add(queueMessage);
                } catch (Exception ex) {
                    logger.WriteError(
                        ex,
                        "AccumulatedIndex SqsGet -- Erro ao fazer o Parse da mensagem obtida da fila. Item será removido da fila! -- " + ex.Message,
                        "Sqs Url=" + sqsQueueUrl + ", Message=" + sqsResponse.Items[i].Body + ", ReceiptHandle=" + sqsResponse.Items[i].ReceiptHandle,
                        MethodBase.GetCurrentMethod()
                    );
                    try {
                        await DeleteItemFromQueue(sqsResponse.Items[i].ReceiptHandle);
                    } catch {
                        // Erro ao deletar da fila, item continua na fila
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a fresh AccumulatedIndexDataAccess per call; callers here pass the
        /// QueueOperationsEnum value cast to int as the operation ID.
        /// </summary>
        public async Task<UpdateIndexResult> ProcessItemAsync(DateTime indexDate, DateTime requestDate, int accumulatedIndexQueueOperationID, string observation) {
            AccumulatedIndexDataAccess dataAccess = new AccumulatedIndexDataAccess(installAttributes, logger);
            return await dataAccess.AccumulatedIndexUpdateAsync(indexDate, requestDate, accumulatedIndexQueueOperationID, observation);
        }

        /// <summary>
        /// Deletes by receipt handle from the shared queue, read without validation.
        /// </summary>
        public async Task DeleteItemFromQueue(string receiptHandle) {
            string sqsQueueUrl = GetQueueUrl(logger);
            await AmazonHelper.SqsDeleteAsync(logger, sqsQueueUrl, receiptHandle, 1);
        }

        /// <summary>
        /// Synchronous form of ProcessItemAsync, used by SendToQueue in test mode.
        /// </summary>
        public UpdateIndexResult ProcessItem(DateTime indexDate, DateTime requestDate, int accumulatedIndexQueueOperationID, string observation) {
            AccumulatedIndexDataAccess dataAccess = new AccumulatedIndexDataAccess(installAttributes, logger);
            return dataAccess.AccumulatedIndexUpdate(indexDate, requestDate, accumulatedIndexQueueOperationID, observation);
        }

        /// <summary>
        /// Unlike GetItemsFromQueueAsync, this path also clears the Redis key for each parsed
        /// message.
        /// </summary>
        public List<QueueMessage> GetItemsFromQueue(int maxItems) {
            return SqsGet(maxItems);
        }

        /// <summary>
        /// Retries immediately, with no delay, up to maxTries attempts; a maxTries of 0 or less
        /// still makes one attempt. The exception reports the time elapsed since the method
        /// started.
        /// </summary>
        private void SqsSend(QueueMessage queueMessage, int maxTries = 1) {
            Stopwatch stopwatch = Stopwatch.StartNew();
            var sqsClient = GetSqsClient();
            string messageBody;
            // A configured per-operation queue gets a JSON body and a MessageGroupId; otherwise
            // the shared queue gets the ToString() form.
            string sqsQueueUrl = GetCustomQueueUrl(queueMessage.Operation, logger);
            bool customQueue = !string.IsNullOrEmpty(sqsQueueUrl);
            if (!customQueue) {
                sqsQueueUrl = GetQueueUrl(logger, true);
            }
            messageBody = customQueue ? JsonHelper.Serialize(queueMessage,false,false, false): queueMessage.ToString();

            int attempt = 0;
            while (true) {
                try {
                    attempt++;
                    var request = new Amazon.SQS.Model.SendMessageRequest {
                        QueueUrl = sqsQueueUrl,
                        MessageBody = messageBody
                    };
                    if (customQueue) {
                        // Groups messages by install and operation, as FIFO queues require;
                        // InstallID 57 with an Operation value of 3 gives "57-3".
                        request.MessageGroupId = $"{queueMessage.InstallID}-{(int)queueMessage.Operation}";
                    }
                    // .Result blocks until the send finishes and wraps failures in an
                    // AggregateException, whose message goes into the error text.
                    var sendMessageResponse = sqsClient.SendMessageAsync(request).Result;

                    break;
                } catch (Exception ex) {
                    // With maxTries 2, the first failure loops back for a second try, and a second
                    // failure throws with the last exception as inner.
                    if (attempt >= maxTries) {
                        throw new InvalidOperationException($"Erro ao adicionar o item na fila do SQS após {maxTries} tentativas. Erro: {ex.Message}. Last Try ElapsedTime: {stopwatch.ElapsedMilliseconds.ToString("#,##0")}ms", ex);
                    }
                }
            }
            stopwatch.Stop();
        }

        /// <summary>
        /// Reads only the shared queue and blocks on .Result; SQS accepts MaxNumberOfMessages
        /// values from 1 to 10.
        /// </summary>
        private List<QueueMessage> SqsGet(int maxItems) {
            List<QueueMessage> result = new List<QueueMessage>();
            var sqsClient = GetSqsClient();
            string sqsQueueUrl = GetQueueUrl(logger, true);

            Amazon.SQS.Model.ReceiveMessageRequest request = new Amazon.SQS.Model.ReceiveMessageRequest {
                QueueUrl = sqsQueueUrl,
                MaxNumberOfMessages = maxItems,
            };
            var sqsResponse = sqsClient.ReceiveMessageAsync(request).Result;

            for (int i = 0; i < sqsResponse.Messages.Count; i++) {
                try {
                    QueueMessage queueMessage = new QueueMessage(
                        sqsResponse.Messages[i].Body,
                        sqsResponse.Messages[i].ReceiptHandle
                    );

                    result.Add(queueMessage);

                    #region Remover LockKey do Redis para liberar novas solicitações de atualização do mesmo Acumulado

                    // Same key shape SendToQueue writes, for example "Coupon-57"; deleting it lets
                    // the next SendToQueue for that operation and install send again before the
                    // 3-minute expiry.
                    string cacheKey = $"{Enum.GetName(typeof(QueueOperationsEnum), queueMessage.Operation)}-{queueMessage.InstallID.ToString()}";
                    RedisHelper.DeleteCache(logger, cacheKey);

                    #endregion
                } catch (Exception ex) {
                    logger.WriteError(
                        ex, 
                        $"AccumulatedIndex SqsGet -- Erro ao fazer o Parse da mensagem obtida da fila. Item será removido da fila! -- {ex.Message}",
                        $"Sqs Url={sqsQueueUrl}, Message={sqsResponse.Messages[i].Body}, ReceiptHandle={sqsResponse.Messages[i].ReceiptHandle}",
                        MethodBase.GetCurrentMethod());
                    try {
                        // An unparsable message is deleted so it is not delivered again; if the
                        // delete throws, the error is swallowed and the message remains in the
                        // queue.
                        SqsDelete(sqsResponse.Messages[i].ReceiptHandle);
                    } catch {
                        // Erro ao deletar da fila, item continua na fila
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Uses the shared queue URL with validation on and blocks on .Result.
        /// </summary>
        private void SqsDelete(string receiptHandle) {
            var sqsClient = GetSqsClient();
            string sqsQueueUrl = GetQueueUrl(logger, true);
            Amazon.SQS.Model.DeleteMessageRequest request = new Amazon.SQS.Model.DeleteMessageRequest {
                QueueUrl = sqsQueueUrl,
                ReceiptHandle = receiptHandle
            };
            var response = sqsClient.DeleteMessageAsync(request).Result;
        }

        /// <summary>
        /// Builds a new client on each call from access key, secret key and region. These are read
        /// with validation from Configuration when the logger has no AppSettings entries, and from
        /// the dictionary otherwise.
        /// </summary>
        private Amazon.SQS.AmazonSQSClient GetSqsClient() {
            if (logger?.AppSettings == null || logger.AppSettings.Count < 1) {
                // Pegar Configurações do Web.Config
                string accessKey = RalsaZo.Library.Configuration.GetString("Amazon:AccessKey", null, true);
                string secretKey = RalsaZo.Library.Configuration.GetString("Amazon:SecretKey", null, true);
                Amazon.RegionEndpoint regionEndpoint = Amazon.RegionEndpoint.GetBySystemName(RalsaZo.Library.Configuration.GetString("Amazon:Region", null, true));
                return new Amazon.SQS.AmazonSQSClient(accessKey, secretKey, regionEndpoint);
            } else {
                // Pegar Configurações do Dicionário
                string accessKey = RalsaZo.Library.Configuration.GetStringFromDictionary(logger.AppSettings, "Amazon:AccessKey", null, true);
                string secretKey = RalsaZo.Library.Configuration.GetStringFromDictionary(logger.AppSettings, "Amazon:SecretKey", null, true);
                Amazon.RegionEndpoint regionEndpoint = Amazon.RegionEndpoint.GetBySystemName(RalsaZo.Library.Configuration.GetStringFromDictionary(logger.AppSettings, "Amazon:Region", null, true));
                return new Amazon.SQS.AmazonSQSClient(accessKey, secretKey, regionEndpoint);
            }
        }

        /// <summary>
        /// Returns true when the request was queued, was already pending in Redis, or ran in test
        /// mode. It also returns true when SQS is disabled and test mode is off, and then does
        /// nothing. Returns false only after a logged failure.
        /// </summary>
        public bool SendToQueue(QueueOperationsEnum operation, DateTime requestDate, DateTime indexDate, string observation) {
            if (IsSqsEnabled(logger, operation)) {
                string cacheKey = $"{Enum.GetName(typeof(QueueOperationsEnum), operation)}-{installAttributes.ClientId}";
                // A non-empty value means a message for this operation and ClientId was sent in
                // the last 3 minutes and not yet read by SqsGet; the method then returns without
                // sending or running test mode.
                if (!string.IsNullOrEmpty(RedisHelper.GetCacheString(logger, cacheKey))) {
                    return true;
                }
                QueueMessage queueMessage = null;
                try {
                    queueMessage = new QueueMessage(operation, requestDate, installAttributes.ClientId, indexDate, observation);
                    SqsSend(queueMessage, 2);
                    // The key is set only after a successful send, so a failed send leaves later
                    // calls free to try again.
                    RedisHelper.SetCacheString(logger, cacheKey, indexDate.ToString(),TimeSpan.FromMinutes(3));
                } catch (Exception ex) {
                    logger.WriteError(
                        ex, 
                        $"Erro ao adicionar item na fila do SQS para processar AccumulatedIndex -- {ex.Message}",
                        $"queueMessage={queueMessage}",
                        MethodBase.GetCurrentMethod()
                    );
                    return false;
                }
            }
            // Reached after a successful send as well as when SQS is disabled, so with both
            // settings on, the update is queued and also run directly.
            if (IsQueueTestMode(logger)) {
                // Executar ação sem fila apenas para testes
                try {
                    ProcessItem(indexDate, requestDate, (int)operation, observation);
                    return true;
                }catch(Exception ex) {
                    logger.WriteError(ex, $"Erro ao processar AccumulatedIndex com QueueTestMode=true -- {ex.Message}", null, MethodBase.GetCurrentMethod());
                    return false;
                }
            } else {
                return true;
            }
        }
    }
}
