/*
 * Sends a JSON string as one message to an Azure Service Bus queue or topic with a bounded retry
 * loop, and looks up the configured queue name. Each send method builds its own ServiceBusClient
 * through SqsGetClient and opens a sender for the given queueUrl. It retries the send up to
 * maxAttempts times, then disposes sender and client in a finally block whatever the outcome. The
 * connection string and queue name come from the logger's AppSettings dictionary when it has
 * entries, else from the global Configuration. The three send methods differ only in blocking
 * versus awaiting and in the parameters they accept.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Queue;
using Azure.Messaging.ServiceBus;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace RalsaZo.Utils
{
    public static class AzureHelper
    {
        /// <summary>
        /// Chooses where the connection string comes from. A null logger, null AppSettings or empty
        /// AppSettings falls back to Configuration. One or more entries means the key is read only
        /// from that dictionary.
        /// </summary>
        private static ServiceBusClient SqsGetClient(ILogger logger)
        {
            // AMQP is carried over WebSockets rather than raw TCP.
            var clientConfig = new ServiceBusClientOptions
            {
                TransportType = ServiceBusTransportType.AmqpWebSockets
            };

            if (logger is null || logger.AppSettings is null || logger.AppSettings.Count < 1)
                return new ServiceBusClient(Configuration.GetString("Azure:Queue:ConnectionString"), clientConfig);
            else
                return new ServiceBusClient(Configuration.GetStringFromDictionary(logger.AppSettings, "Azure:Queue:ConnectionString"), clientConfig);
        }

        /// <summary>
        /// Blocking variant: each async Service Bus call runs on the thread pool and the caller
        /// waits on it, so this can be used from synchronous code. With maxAttempts 0 or less the
        /// loop body never runs, nothing is sent and no error is raised.
        /// </summary>
        public static void SqsFifoEnqueeSync(ILogger logger, string queueUrl, string jsonBody, string messageGroupId, string messageDeduplicationId, int maxAttempts = 1)
        {
            // Usar diretamente quando for necessario controlar envio asincrono de mensagens.
            // Atenta-se a alterações no código
            var azureClient = SqsGetClient(logger);
            var sender = azureClient.CreateSender(queueUrl);

            try
            {
                // With maxAttempts = 3, failures on attempts 1 and 2 are logged and retried at
                // once, with no delay. A failure on attempt 3 is logged and rethrown as
                // InvalidOperationException whose message ends "attempt 3/3". The first success
                // breaks out.
                for (int attempt = 1; attempt <= maxAttempts; attempt++)
                {
                    // A new stopwatch per attempt, so the elapsed time logged covers only the
                    // attempt that failed.
                    var sw = Stopwatch.StartNew();
                    try
                    {
                        // The message is rebuilt on each attempt with a fresh GUID MessageId, so a
                        // retry carries a different id from the try that failed.
                        var message = new ServiceBusMessage(jsonBody)
                        {
                            MessageId = Guid.NewGuid().ToString(),
                        };

                        // Send the message
                        Task.Run(async () =>
                        {
                            // Wait rethrows a send failure wrapped in an AggregateException, so ex
                            // in the catch below is that wrapper rather than the Service Bus
                            // exception itself.
                            await sender.SendMessageAsync(message);
                        }).Wait();

                        sw.Stop();
                        break;
                    }
                    catch (Exception ex)
                    {
                        var msg = $"Erro ao enviar item para fila Azure SQS -- {queueUrl} -- Error: {ex.Message} -- attempt {attempt}/{maxAttempts}";
                        // Every failed attempt is logged with the JSON body and elapsed
                        // milliseconds, including the last one before the throw.
                        logger.WriteError(ex, msg, jsonBody, System.Reflection.MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
                        if (attempt < maxAttempts)
                            continue;
                        else
                            throw new InvalidOperationException(msg, ex);
                    }
                }
            }
            finally
            {
                // Ensure sender and client are properly disposed
                Task.Run(async () =>
                {
                    // The sender is closed before the client that created it, and both run even
                    // when the last attempt threw.
                    await sender.DisposeAsync();
                }).Wait();

                Task.Run(async () =>
                {
                    await azureClient.DisposeAsync();
                }).Wait();
            }
        }

        /// <summary>
        /// Same retry and disposal flow as the blocking variant, but awaited, so send failures
        /// reach the catch unwrapped.
        /// </summary>
        public static async Task SqsFifoEnqueeAsync(ILogger logger, string queueUrl, string jsonBody, string messageGroupId, int maxAttempts = 1)
        {
            // Atenta-se a alterações no código
            var azureClient = SqsGetClient(logger);
            var sender = azureClient.CreateSender(queueUrl);

            try
            {
                for (int attempt = 1; attempt <= maxAttempts; attempt++)
                {
                    var sw = Stopwatch.StartNew();

                    try
                    {
                        var message = new ServiceBusMessage(jsonBody)
                        {
                            MessageId = Guid.NewGuid().ToString(),
                        };

                        // Send the message
                        await sender.SendMessageAsync(message);
                        sw.Stop();
                        break;
                    }
                    catch (Exception ex)
                    {
                        var msg = $"Erro ao enviar item para fila Azure SQS -- {queueUrl} -- Error: {ex.Message} -- attempt {attempt}/{maxAttempts}";
                        logger.WriteError(ex,msg, jsonBody, System.Reflection.MethodBase.GetCurrentMethod(),sw.ElapsedMilliseconds);
                        if (attempt < maxAttempts)
                            continue;
                        else
                            throw new InvalidOperationException(msg, ex);
                    }
                }
            }
            finally
            {
                // Ensure sender and client are properly disposed
                await sender.DisposeAsync();
                await azureClient.DisposeAsync();
            }
        }

        /// <summary>
        /// Same flow as SqsFifoEnqueeAsync, without the group-id parameter.
        /// </summary>
        public static async Task SqsEnqueeAsync(ILogger logger, string queueUrl, string jsonBody, int maxAttempts = 1)
        {
            var azureClient = SqsGetClient(logger);
            var sender = azureClient.CreateSender(queueUrl);

            try
            {
                for (int attempt = 1; attempt <= maxAttempts; attempt++)
                {
                    var sw = Stopwatch.StartNew();
                    try
                    {
                        var message = new ServiceBusMessage(jsonBody)
                        {
                            MessageId = Guid.NewGuid().ToString(),
                        };
                        await sender.SendMessageAsync(message);
                        sw.Stop();
                        break;
                    }
                    catch (Exception ex)
                    {
                        var msg = $"Erro ao enviar item para fila Azure SQS -- {queueUrl} -- Error: {ex.Message} -- attempt {attempt}/{maxAttempts}";
                        logger.WriteError(ex,msg, jsonBody, System.Reflection.MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
                        if (attempt < maxAttempts)
                            continue;
                        else
                            throw new InvalidOperationException(msg, ex);
                    }
                }
            }
            finally
            {
                // Ensure sender and client are properly disposed
                await sender.DisposeAsync();
                await azureClient.DisposeAsync();
            }
        }

        /// <summary>
        /// Returns an empty string for None and for any type other than OperationSync. Only
        /// OperationSync reads the Azure:Queue:SqsQueueUrlSync key, with string.Empty passed as the
        /// default. It reads from the logger's AppSettings when that has entries, else from
        /// Configuration.
        /// </summary>
        public static string GetQueueOperationTypeSqsUrl(QueueOperationTypes operationType = QueueOperationTypes.None, ILogger logger = null)
        {
            string queueUrl = string.Empty;

            if (operationType == QueueOperationTypes.None)
                return queueUrl;

            if (logger is null || logger.AppSettings is null || logger.AppSettings.Count < 1)
            {
                if (operationType == QueueOperationTypes.OperationSync)
                    queueUrl = Configuration.GetString("Azure:Queue:SqsQueueUrlSync", string.Empty);

                return queueUrl;
            }

            if (operationType == QueueOperationTypes.OperationSync)
                queueUrl = Configuration.GetStringFromDictionary(logger.AppSettings, "Azure:Queue:SqsQueueUrlSync", string.Empty);

            return queueUrl;
        }
    }
}
