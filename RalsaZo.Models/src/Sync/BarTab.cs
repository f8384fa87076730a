/*
 * Plain data record for one numbered bar tab: its state flags, courtesy and bill-request details,
 * an optional total, a parent tab reference, and the consumption it is linked to.
 */
using System;

namespace RalsaZo.Models.Sync
{
    public class BarTab
    {
        public string ID { get; set; }

        public int Number { get; set; }

        /// <summary>
        /// Nullable, so a tab can exist with no consumption linked.
        /// </summary>
        public long? ConsumptionID { get; set; }

        public DateTime LastChange { get; set; }

        public bool IsActive { get; set; }

        public string ConsumptionOperationID { get; set; }

        public decimal? TotalValue { get; set; }

        public bool IsCourtesy { get; set; }

        public string CourtesyUserName { get; set; }

        public DateTime? BillRequestDate { get; set; }

        public bool IsBartab { get; set; }

        public string ParentIdBartab { get; set; }

        public Consumption Consumption { get; set; }
    }
}
