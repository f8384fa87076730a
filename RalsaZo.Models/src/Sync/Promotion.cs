/*
 * Plain data record for a promotion: type, item and amount, decimal benefit, an optional target
 * item, a same-item flag, and separate nullable date and time bounds that nothing here checks for
 * order.
 */
using System;

namespace RalsaZo.Models.Sync
{
    public class Promotion
    {
        public Sale.PromotionTypeEnum PromotionType { get; set; }

        public int PromotionID { get; set; }

        public int ItemAmount { get; set; }

        public int ItemID { get; set; }

        public decimal Benefit { get; set; }

        public int? TargetItemID { get; set; }

        public bool IsSameItem { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public DateTime? StartTime { get; set; }

        public DateTime? EndTime { get; set; }
    }
}
