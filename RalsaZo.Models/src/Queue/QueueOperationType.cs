/*
 * Pairs a numeric queue operation type ID with a description string.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Queue
{
    public class QueueOperationType
    {
        public int QueueOperationTypeID { get; set; }
        public string Description { get; set; }
    }
}
