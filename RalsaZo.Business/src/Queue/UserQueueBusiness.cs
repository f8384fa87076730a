using RalsaZo.DataAccess;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Queue;
using RalsaZo.Models.RalsaZoQueue;
using RalsaZo.Utils;

namespace RalsaZo.Business.Queue
{
    /// <summary>
    /// Queue entries a user follows on screen: each one is a processing-queue job whose request
    /// carries the source data (what the job is about) as JSON.
    /// </summary>
    public class UserQueueBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public UserQueueBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Queues the background process named by the source data and records the user entry for
        /// it. Returns the operation ticket.
        /// </summary>
        public string InsertUserQueue(UserQueueSourceData sourceData)
        {
            var queueRequest = new QueueBackgroundProcessRequest
            {
                BackgroundProcessType = sourceData.QueueProcessTypeEnum,
                BackgroundProcessRequestJson = JsonHelper.Serialize(sourceData)
            };

            var queueBusiness = new QueueBusiness(installAttributes, logger);
            string operationTicket = queueBusiness.Enqueue(sourceData.QueueOperationEnum, installAttributes.ClientId, JsonHelper.Serialize(queueRequest), 0);

            var userQueue = new UserQueue
            {
                OperationTicket = operationTicket,
                OperationType = new QueueOperationType { QueueOperationTypeID = (int)sourceData.QueueOperationEnum },
                RequestDate = installAttributes.GetNow(),
                RequestJsonUrl = AmazonHelper.GetUrlItem(AmazonHelper.S3Places.SyncRequest, installAttributes.ClientId, operationTicket, logger),
                Status = QueueOperationStatusEnum.New,
                SourceData = sourceData
            };
            Save(userQueue);

            return operationTicket;
        }

        /// <summary>
        /// Reads the source data back from the stored request, when the entry does not carry it yet.
        /// </summary>
        public void FillUserQueueSourceData(UserQueue userQueue)
        {
            if (userQueue.SourceData != null || string.IsNullOrEmpty(userQueue.RequestJsonUrl))
                return;

            string requestJson = AmazonHelper.DownloadTextUsingS3ItemFullUrl(AmazonHelper.S3Places.SyncRequest, installAttributes.ClientId, userQueue.RequestJsonUrl, logger);
            var queueRequest = JsonHelper.Deserialize<QueueBackgroundProcessRequest>(requestJson);
            userQueue.SourceData = JsonHelper.Deserialize<UserQueueSourceData>(queueRequest.BackgroundProcessRequestJson);
        }

        public UserQueue GetByOperationTicket(string operationTicket)
        {
            return new UserQueueDataAccess(installAttributes, logger).GetByOperationTicket(operationTicket);
        }

        /// <summary>
        /// A new entry (no ID) is inserted, any other updated.
        /// </summary>
        public void Save(UserQueue userQueue)
        {
            var dataAccess = new UserQueueDataAccess(installAttributes, logger);
            if (userQueue.UserQueueID == 0)
                dataAccess.Insert(userQueue);
            else
                dataAccess.Update(userQueue);
        }
    }
}
