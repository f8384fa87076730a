/*
 * Describes one queued operation with its request time, status, install, outcome and URLs;
 * IsSuccess, ResponseMessage and ResponseUrl match the fields of QueueProcessResponse.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.RalsaZoQueue
{
    public class Queue
    {
        public string QueueId { get; set; }
        public int QueueOperationId { get; set; }
        public DateTime RequestDate { get; set; }
        public int QueueStatusId { get; set; }
        public int InstallId { get; set; }
        /// <summary>
        /// Nullable, unlike RequestDate, so a record can exist before any response time is set.
        /// </summary>
        public DateTime? ResponseDate { get; set; }
        public bool IsSuccess { get; set; }
        public string ResponseMessage { get; set; }
        public string RequestUrl { get; set; }
        public string ResponseUrl { get; set; }
    }
}
