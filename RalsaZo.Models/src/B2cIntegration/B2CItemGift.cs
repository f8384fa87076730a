/*
 * Describes a gift tied to a store item and configuration, and optionally to one grid entry
 * through the nullable B2cItemGridID. It carries a gift value, quantity, active flag and StarDate
 * and EndDate bounds.
 */
using System;

namespace RalsaZo.Models.B2cIntegration
{
    public class B2cItemGift
    {
        public int B2cItemGiftID { get; set; }
        public int B2cConfigurationID { get; set; }
        public int InstallID { get; set; }
        public int B2cItemID { get; set; }
        public int ItemID { get; set; }
        public int? B2cItemGridID { get; set; }
        public string B2cItemRefId { get; set; }
        public string ItemB2cBarCode { get; set; }
        public bool HasGrid { get; set; }
        public decimal ItemB2cGiftValue { get; set; }
        public int Quantity { get; set; }
        public bool IsActive { get; set; }
        public DateTime StarDate { get; set; }
        public DateTime EndDate { get; set; }
    }
}
