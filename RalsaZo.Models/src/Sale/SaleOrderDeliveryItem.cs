/*
 * One sale order item line to deliver, with amount, available stock, fragmentation data, an
 * optional stock position, and source and destination stock locations.
 */
using RalsaZo.Models.Stock;

namespace RalsaZo.Models.Sale
{
    public class SaleOrderDeliveryItem
    {
        public int SaleOrderItemID { get; set; }

        public decimal Amount { get; set; }

        public decimal AvailableStock { get; set; }

        /// <summary>
        /// A plain int, while QtdFragmentation and StockPositionID are nullable.
        /// </summary>
        public int FragmentationID { get; set; }

        public decimal? QtdFragmentation { get; set; }

        public int? StockPositionID { get; set; }

        public string StockPositionCode { get; set; }

        public SaleOrderItem SaleOrderItem { get; set; }

        public StockMovementItem StockMovementItem { get; set; }

        public StockLocation StockLocationSource { get; set; }

        public StockLocation StockLocationDestination { get; set; }
    }
}
