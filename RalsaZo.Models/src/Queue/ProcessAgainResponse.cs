/*
 * Returns the queue and operation IDs, whether an item was processed, and the elapsed milliseconds
 * as a double.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Queue
{
    public class ProcessAgainResponse
    {
        public string QueueID { get; set; }
        public int QueueOperationID { get; set; }
        public bool ItemProcessed { get; set; }
        public double ElapsedTimeMilliseconds { get; set; }
    }
}
