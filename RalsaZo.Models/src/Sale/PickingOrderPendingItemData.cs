/*
 * Row of a pending item with its text, amount and description.
 */
namespace RalsaZo.Models.Sale
{
    public class PickingOrderPendingItemData
    {
        public string Item { get; set; }

        public decimal ItemAmount { get; set; }

        public string ItemDescription { get; set; }
    }
}
