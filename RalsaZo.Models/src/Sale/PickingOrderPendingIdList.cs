/*
 * Carries item and sale order ID lists as plain strings, not collections.
 */
namespace RalsaZo.Models.Sale
{
    public class PickingOrderPendingIdList
    {
        public string ItemIdList { get; set; }

        public string SaleOrderIdList { get; set; }
    }
}
