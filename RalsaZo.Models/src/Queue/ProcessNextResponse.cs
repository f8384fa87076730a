/*
 * Returns the queue and operation IDs, a processed flag and elapsed milliseconds, plus IsSuccess
 * and Message, so failure is reported apart from ItemProcessed.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Queue
{
    public class ProcessNextResponse
    {
        public string QueueID { get; set; }
        public int QueueOperationID { get; set; }
        public bool ItemProcessed { get; set; }
        public double ElapsedTimeMilliseconds { get; set; }
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
    }
}
