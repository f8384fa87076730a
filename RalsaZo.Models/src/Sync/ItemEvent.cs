/*
 * Plain data record for an event on a consumption item: reason, name, user, date, and the bar tab
 * numbers it moved from and to.
 */
using System;

namespace RalsaZo.Models.Sync
{
    public class ItemEvent
    {
        public int ID { get; set; }

        public int ReasonID { get; set; }

        public string Name { get; set; }

        public int UserID { get; set; }

        public DateTime Date { get; set; }

        public int BarTabNumberFrom { get; set; }

        public int BarTabNumberTo { get; set; }

        public string ConsumptionItemID { get; set; }
    }
}
