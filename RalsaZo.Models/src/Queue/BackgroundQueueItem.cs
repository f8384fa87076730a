/*
 * Describes one background queue entry: operation type, queue ID, date, install, request bucket
 * and server path, attempt counters and a receipt handle. The parameterless constructor leaves
 * every property at its default, while the other constructor sets all of them except
 * ReceiptHandle.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Queue
{
    public class BackgroundQueueItem
    {
        public QueueOperationTypes OperationType { get; set; }
        public string QueueID { get; set; }
        public DateTime Date { get; set; }
        public int InstallID { get; set; }
        public string RequestBucket { get; set; }
        public string RequestServerPath { get; set; }
        /// <summary>
        /// Nothing here compares Attempt with MaxAttempts; the caller decides when attempts run
        /// out.
        /// </summary>
        public int Attempt { get; set; }
        public int MaxAttempts { get; set; }
        /// <summary>
        /// Not set by the full constructor, so it stays null until assigned separately.
        /// </summary>
        public string ReceiptHandle { get; set; }

        public BackgroundQueueItem() { }

        public BackgroundQueueItem(QueueOperationTypes operationType, string queueID, DateTime date, int installID,
                                   string requestBucket, string requestServerPath, int attempt, int maxAttempts)
        {
            this.OperationType = operationType;
            this.QueueID = queueID;
            this.Date = date;
            this.InstallID = installID;
            this.RequestBucket = requestBucket;
            this.RequestServerPath = requestServerPath;
            this.Attempt = attempt;
            this.MaxAttempts = maxAttempts;
        }
    }
}
