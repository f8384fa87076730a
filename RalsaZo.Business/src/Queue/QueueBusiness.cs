using RalsaZo.DataAccess;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Queue;
using RalsaZo.Models.RalsaZoQueue;
using RalsaZo.Utils;
using System;

namespace RalsaZo.Business.Queue
{
    /// <summary>
    /// Processing queue: a job is a row of the queue database pointing at its request stored in
    /// S3; the operation ticket returned is the job's queue ID.
    /// </summary>
    public class QueueBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public QueueBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Queues a job whose request was already stored at requestUrl under queueID.
        /// </summary>
        public void Enqueue(string queueID, QueueOperationTypes operation, int clientId, string requestUrl)
        {
            new QueueDataAccess(installAttributes, logger).Insert(operation, queueID, clientId, requestUrl);
        }

        /// <summary>
        /// Stores the request JSON in S3 under a new queue ID ("yyyyMMdd_HHmmss_{install}_{guid}",
        /// the form the sync uses), queues it and returns the ID as the operation ticket. The queue
        /// keeps no user: userId only names who asked for it.
        /// </summary>
        public string Enqueue(QueueOperationTypes operation, int clientId, string queueRequestJson, int userId)
        {
            string queueID = string.Format("{0}_{1}_{2}", DateTime.Now.ToString("yyyyMMdd_HHmmss"), clientId, Guid.NewGuid().ToString().Replace("-", ""));
            string requestUrl = AmazonHelper.UploadText(AmazonHelper.S3Places.SyncRequest, clientId, queueID, queueRequestJson, logger);
            Enqueue(queueID, operation, clientId, requestUrl);
            return queueID;
        }

        /// <summary>
        /// The job of that ticket, or null when there is none or it belongs to another operation.
        /// </summary>
        public RalsaZo.Models.RalsaZoQueue.Queue GetResult(string operationTicket, QueueOperationTypes operation, bool changeStatus = true)
        {
            var queue = new QueueDataAccess(installAttributes, logger).GetResult(operationTicket, changeStatus);
            if (queue != null && queue.QueueOperationId != (int)operation)
                return null;

            return queue;
        }

        /// <summary>
        /// Test mode ("QueueTestMode" setting): jobs are processed in place, no worker runs.
        /// </summary>
        public bool IsTestMode()
        {
            return AccumulatedIndexBusiness.IsQueueTestMode(logger);
        }
    }
}
