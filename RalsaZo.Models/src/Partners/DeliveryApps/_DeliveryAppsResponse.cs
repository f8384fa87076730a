/*
 * TimePeriods keeps a day and start and end times as strings with an Active flag.
 * VoucherSponsorShipValues holds PARTNER and MERCHANT decimals.
 */
using System;

namespace RalsaZo.Models.Partners.DeliveryApps
{
    public class TimePeriods
    {
        public string DayOfWeek { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public bool Active { get; set; }
    }

    public class VoucherSponsorShipValues
    {
        public decimal PARTNER { get; set; }
        public decimal MERCHANT { get; set; }
    }
}
