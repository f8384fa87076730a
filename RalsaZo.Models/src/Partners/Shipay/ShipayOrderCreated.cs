/*
 * Carries an order id together with its QR code text and status.
 */
namespace RalsaZo.Models.Partners.Shipay
{
    public class ShipayOrderCreated
    {
        public string OrderID { get; set; }

        public string QrCode { get; set; }

        public ShipayOrderStatusEnum Status { get; set; }
    }
}
