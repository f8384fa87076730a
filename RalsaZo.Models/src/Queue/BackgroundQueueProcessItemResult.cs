/*
 * Reports whether any item was processed, along with its receipt handle and the item as JSON text.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Queue
{
    public class BackgroundQueueProcessItemResult
    {
        public bool AnyItemProcessed { get; set; }
        public string ReceiptHandle { get; set; }
        public string QueueItemJson { get; set; }
    }
}
