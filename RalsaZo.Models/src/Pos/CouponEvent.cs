/*
 * Records one event on a coupon: its reason, approving user, date, originating bar tab and
 * consumption reference. It has no behaviour.
 */
using System;

namespace RalsaZo.Models.Pos
{
    public class CouponEvent
    {
        public int ReasonTypeID { get; set; }
        public string ReasonName { get; set; }
        public int ApprovalUserID { get; set; }
        public DateTime Date { get; set; }
        public int BarTabNumberFrom { get; set; }
        public string ConsumptionID { get; set; }
    }
}
