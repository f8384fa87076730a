/*
 * Describes one chosen option: a decimal quantity, nested UnitPrice and TotalPrice, and free-text
 * specialInstructions. No total is computed from quantity here.
 */
namespace RalsaZo.Models.Partners.DeliveryApps.OpenDelivery
{
    public class OptionOrder
    {
        public string id { get; set; }
        public string name { get; set; }
        public string externalCode { get; set; }
        public decimal quantity { get; set; }
        public UnitPrice unitPrice { get; set; }
        public TotalPrice totalPrice { get; set; }
        public string specialInstructions { get; set; }
    }
}
