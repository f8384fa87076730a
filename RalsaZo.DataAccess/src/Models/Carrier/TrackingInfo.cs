/*
 * Carrier tracking for one sale order: its tracking code plus the occurrence events recorded for
 * it.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Carrier
{
    public class TrackingInfo
    {
        public List<TrackingOccurrence> Occurrences { get; set; }
        public int TrackingInfoId { get; set; }
        public int SaleOrderId { get; set; }
        public string TrackingCode { get; set; }
    }
}
