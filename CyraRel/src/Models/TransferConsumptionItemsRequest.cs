/*
 * Asks to transfer the listed consumption item ids from one bar tab number to another. It records
 * the user, a name, a reason id and a date.
 */
using System;

namespace CyraRel.Models
{
    public class TransferConsumptionItemsRequest : BaseRequest
    {
        public long UserID { get; set; }

        public int BarTabNumberFrom { get; set; }

        public int BarTabNumberTo { get; set; }

        public long[] ConsumptionItemIDs { get; set; }

        public string Name { get; set; }

        public int ReasonID { get; set; }

        public DateTime Date { get; set; }
    }
}
