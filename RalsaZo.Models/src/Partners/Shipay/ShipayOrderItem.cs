/*
 * One order line: title, unit price and a decimal quantity.
 */
namespace RalsaZo.Models.Partners.Shipay
{
    public class ShipayOrderItem
    {
        public string ItemTitle { get; set; }

        public decimal UnitPrice { get; set; }

        public decimal Quantity { get; set; }

    }
}
