/*
 * Declares an enum with no named members.
 */
namespace RalsaZo.Models.Partners.Shipay
{
    public enum ShipayOrderStatusEnum
    {
    }
}
