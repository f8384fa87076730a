/*
 * Pairs an order with its related PartnerTransaction record.
 */
namespace RalsaZo.Models.Partners.Shipay
{
    public class ShipayOrderStatus
    {
        public ShipayOrder ShipayOrder { get; set; }

        public PartnerTransaction PartnerTransaction { get; set; }
    }
}
