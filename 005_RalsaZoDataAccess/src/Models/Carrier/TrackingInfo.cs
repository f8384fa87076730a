using System.Collections.Generic;

namespace RalsaZo.Models.Carrier
{
    public class TrackingInfo
    {
        public List<TrackingOccurrence> Occurrences { get; set; }
    }
}
