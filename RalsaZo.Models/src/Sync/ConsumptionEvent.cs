/*
 * Plain data record for one event on a consumption, with a required date and nullable reason,
 * consumption, bar tab and user IDs.
 */
using System;

namespace RalsaZo.Models.Sync
{
    public class ConsumptionEvent
    {
        public long? ID { get; set; }

        public int? ReasonTypeID { get; set; }

        public long? ConsumptionID { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// An int here, while Consumption.BarTabNumber is a string.
        /// </summary>
        public int? BarTabNumberFrom { get; set; }

        public int? UserID { get; set; }

        public DateTime Date { get; set; }
    }
}
