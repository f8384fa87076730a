/*
 * value is non-nullable and defaults to 0, while originalValue can be null. promotional is a
 * separate flag.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.DeliveryApps.IFood
{
    [IgnoreAngularGenerator]
    public class ItemPriceRequest
    {
        public decimal value { get; set; }
        public decimal? originalValue { get; set; }
        public bool promotional { get; set; }
    }
}
