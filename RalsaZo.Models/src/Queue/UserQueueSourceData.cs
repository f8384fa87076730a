/*
 * Describes where a queued operation came from: the B2C platform and an optional configuration ID,
 * the process and operation enums, a source enum with its ID and description, and request and
 * response data as strings.
 */
using RalsaZo.Models.B2cIntegration;
using RalsaZo.Models.RalsaZoQueue;
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Queue
{
    public class UserQueueSourceData
    {
        public B2cPlatformEnum B2cPlatformId {get;set;}
        public int? B2cConfigurationId {get;set;}
        public QueueBackgroundProcessTypeEnum QueueProcessTypeEnum { get; set; }
        public QueueOperationTypes QueueOperationEnum { get; set; }
        public UserQueueSourceEnum Source { get; set; }
        public int SourceId { get; set; }

        public String SourceDescription { get; set; }

        public String SourceDataRequest { get; set; }

        public String SourceDataResponse { get; set; }
    }
}
