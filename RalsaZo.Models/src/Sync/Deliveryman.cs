/*
 * Plain data record for a deliveryman with string, integer and offline IDs, a name, an active
 * flag, a delivery type ID and an optional last change.
 */
using System;

namespace RalsaZo.Models.Sync
{
    public class Deliveryman
    {
        public string ID { get; set; }

        public int DeliverymanID { get; set; }

        public string OfflineID { get; set; }

        public string Name { get; set; }

        public bool IsActive { get; set; }

        public int DeliveryTypeID { get; set; }

        public DateTime? LastChange { get; set; }
    }
}
