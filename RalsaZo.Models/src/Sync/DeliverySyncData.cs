/*
 * Carries one coupon's delivery end date, which may be null, and delivery person.
 */
using System;

namespace RalsaZo.Models.Sync
{
    public class DeliverySyncData
    {
        public int CouponID { get; set; }
        public DateTime? DeliveryEndDate { get; set; }
        public string DeliveryPersonName { get; set; }
    }
}
