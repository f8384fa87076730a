/*
 * Records one user's queued operation: its type, ticket, request date, request and response URLs
 * and messages, status with description, custom JSON text and source data.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Queue
{
    public class UserQueue
    {
        public int UserQueueID { get; set; }
        public int UserID { get; set; }
        public QueueOperationType OperationType { get; set; }
        public string OperationTicket { get; set; }
        public DateTime RequestDate { get; set; }
        public String RequestJsonUrl { get; set; }
        public String ResponseUrl { get; set; }
        public String RequestMessage { get; set; }
        public String ResponseMessage { get; set; }
        /// <summary>
        /// Null while no response date is recorded; RequestDate is not nullable.
        /// </summary>
        public DateTime? ResponseDate { get; set; }
        public QueueOperationStatusEnum Status { get; set; }
        public String StatusDescription { get; set; }
        public String CustomJson { get; set; }
        public UserQueueSourceData SourceData { get; set; }
    }
}
