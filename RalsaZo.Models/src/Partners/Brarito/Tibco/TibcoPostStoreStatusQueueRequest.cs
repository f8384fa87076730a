/*
 * Queue message that pairs a sync operation type with an event date.
 */
using System;
using RalsaZo.Models.Common;
using RalsaZo.Models.Sync;

namespace RalsaZo.Models.Partners.Brarito.Tibco
{
    [IgnoreAngularGenerator]
    public class TibcoPostStoreStatusQueueRequest
    {
        public OperationTypesEnum SyncOperationType { get; set; }
        public DateTime EvendDate { get; set; }

        /// <summary>
        /// Leaves SyncOperationType at the enum's default value and EvendDate at DateTime.MinValue.
        /// A serializer that needs a parameterless constructor can use it and then set both
        /// properties.
        /// </summary>
        public TibcoPostStoreStatusQueueRequest()
        {
        }
        public TibcoPostStoreStatusQueueRequest(OperationTypesEnum syncOperationType, DateTime evendDate)
        {
            SyncOperationType = syncOperationType;
            EvendDate = evendDate;
        }
    }
}
