/*
 * Holds one line of a consumption: the item, its amount and values, the users who added, attended,
 * moved or canceled it, and notes and printer numbers. Lines can nest: a line may point to its
 * parent and list its children. It also carries the loaded Item and a list of item events.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Sync
{
    public class ConsumptionItem
    {
        public long ID { get; set; }

        public long ConsumptionID { get; set; }

        public DateTime Date { get; set; }

        public long UserID { get; set; }

        public long AttendantUserID { get; set; }

        public string ItemID { get; set; }

        public string ItemName { get; set; }

        public string ItemBarcode { get; set; }

        public double ItemAmount { get; set; }

        public double ItemUnitValue { get; set; }

        /// <summary>
        /// Stored, not computed; e.g. ItemAmount 2 and ItemUnitValue 3.5 give 7 only if whoever
        /// fills the object sets it so.
        /// </summary>
        public double ItemTotalValue { get; set; }

        public bool IsCanceled { get; set; }

        public long? CanceledUserID { get; set; }

        /// <summary>
        /// Nullable move and cancel IDs stay null unless set.
        /// </summary>
        public long? MovedToConsumptionID { get; set; }

        public long? MovedUserID { get; set; }

        public string ItemNotes { get; set; }

        public string ItemObservation { get; set; }

        public string PrinterNumbers { get; set; }

        public bool IsNew { get; set; }

        public bool Changed { get; set; }

        /// <summary>
        /// A child points up here while a parent lists children below; nothing in this class keeps
        /// both directions in step.
        /// </summary>
        public long? ParentConsumptionItemID { get; set; }

        public bool? ExcludeBilling { get; set; }

        public bool? IsAdditionalItem { get; set; }

        public string UserName { get; set; }

        public string AttendantUserName { get; set; }

        public string MovedUserName { get; set; }

        public string CanceledUserName { get; set; }

        public Item Item { get; set; }

        public string ItemInformation { get; set; }

        /// <summary>
        /// Not initialized here, so it is null until assigned, as is ItemEvents.
        /// </summary>
        public List<ConsumptionItem> ChildrenConsumptionItems { get; set; }

        public List<ItemEvent> ItemEvents { get; set; }

        public bool? IsPaymentPartial { get; set; }
    }
}
