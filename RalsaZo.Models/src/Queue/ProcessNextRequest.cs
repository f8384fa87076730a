/*
 * Carries an optional queue operation ID, which is null when not set.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Queue
{
    public class ProcessNextRequest
    {
        public int? QueueOperationID { get; set; }
    }
}
