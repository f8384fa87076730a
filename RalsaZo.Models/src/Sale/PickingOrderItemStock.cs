/*
 * One stock location, with an optional position, for an item, holding the amount there and the
 * amount picked.
 */
namespace RalsaZo.Models.Sale
{
    public class PickingOrderItemStock
    {
        public int StockLocationId { get; set; }

        public int? StockPositionId { get; set; }

        public int ItemID { get; set; }

        public string Code { get; set; }

        public decimal Amount { get; set; }

        public decimal AmountPicked { get; set; }
    }
}
