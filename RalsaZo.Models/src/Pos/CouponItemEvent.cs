/*
 * Records one event on a coupon item. It keeps both the source and the target bar-tab numbers,
 * while CouponEvent keeps only the source.
 */
using System;

namespace RalsaZo.Models.Pos
{
    public class CouponItemEvent
    {
        public int ReasonID { get; set; }
        public string ReasonName { get; set; }
        public int ApprovalUserID { get; set; }
        public DateTime Date { get; set; }
        public int BarTabNumberFrom { get; set; }
        public int BarTabNumberTo { get; set; }
        public string ConsumptionItemID { get; set; }
    }
}
