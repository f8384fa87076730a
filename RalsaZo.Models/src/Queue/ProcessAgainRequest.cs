/*
 * Names a queue operation ID, a queue ID and an OmegaID integer.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Queue
{
    public class ProcessAgainRequest
    {
        public int QueueOperationID { get; set; }
        public string QueueID { get; set; }
        public int OmegaID { get; set; }
    }
}
