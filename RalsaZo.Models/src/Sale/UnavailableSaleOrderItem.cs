/*
 * Pairs a sale order item with its available quantity, keyed by item and an optional grid.
 */
namespace RalsaZo.Models.Sale
{
    public class UnavailableSaleOrderItem
    {
        public int ItemID { get; set; }

        public int? ItemGridID { get; set; }

        public decimal Available { get; set; }

        public SaleOrderItem SaleOrderItem { get; set; }
    }//UnavailableSaleOrderItem
}//RalsaZo.Models.Sale
