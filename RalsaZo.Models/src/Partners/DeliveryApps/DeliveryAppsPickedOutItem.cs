/*
 * One order line after picking: string identifiers plus the original and picked-out quantities as
 * decimals, so fractional amounts are kept.
 */
namespace RalsaZo.Models.Partners.DeliveryApps
{
    public class DeliveryAppsPickedOutItem
    {
        public string OrderItemId { get; set; }
        public string ItemId { get; set; }
        public string ExternalCode { get; set; }
        public string EAN { get; set; }
        public decimal OrderItemOriginalQuantity { get; set; }
        public decimal OrderItemPickedOutQuantity { get; set; }
    }
}
