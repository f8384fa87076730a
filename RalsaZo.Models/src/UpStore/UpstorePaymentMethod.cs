/*
 * Availability settings for one UpStore payment method: enable and active flags, and start, end
 * and weekdays kept as strings. It also holds downtime and back-online messages and an optional
 * next available day.
 */
using System;
namespace RalsaZo.Models.UpStore
{
    public class UpstorePaymentMethod
    {
        public UpStorePaymentMethodsEnum paymentMethods { get; set; }
        public string Name { get; set; }
        public bool isEnable { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public string Weekdays { get; set; }
        public string DownTimeMessage { get; set; }
        public string BackOnlineMessage { get; set; }
        public bool isActive { get; set; }
        public DateTime? NextAvailableDay { get; set; }
    }
}
