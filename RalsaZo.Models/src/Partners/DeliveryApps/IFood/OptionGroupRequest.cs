/*
 * Two option group bodies. The insert body sends an id and a name. The update body sends an int
 * merchantId, quantity limits, a name and a sequence.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.DeliveryApps.IFood
{
    [IgnoreAngularGenerator]
    public class OptionGroupInsertRequest
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    [IgnoreAngularGenerator]
    public class OptionGroupUpdateRequest
    {
        public int merchantId { get; set; }
        /// <summary>
        /// No check keeps minQuantity at or below maxQuantity.
        /// </summary>
        public int maxQuantity { get; set; }
        public int minQuantity { get; set; }
        public string name { get; set; }
        public int sequence { get; set; }
    }
}
