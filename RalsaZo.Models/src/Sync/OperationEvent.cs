/*
 * Plain data record for an event on a consumption: reason type, name, user, date and the bar tab
 * number it moved from.
 */
using System;

namespace RalsaZo.Models.Sync
{
    public class OperationEvent
    {
        public int ReasonTypeID { get; set; }

        public string Name { get; set; }

        public int UserID { get; set; }

        public DateTime Date { get; set; }

        public int BarTabNumberFrom { get; set; }

        public string ConsumptionID { get; set; }
    }
}
