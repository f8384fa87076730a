/*
 * Pairs a sale order item, by identifier and by object, with return and exchange amounts, a value
 * and a string date.
 */
namespace RalsaZo.Models.Sale
{
    public class SaleOrderReturnItem
    {
        public int SaleOrderItemID { get; set; }

        public decimal ReturnAmount { get; set; }

        public decimal ExchangeAmount { get; set; }

        public SaleOrderItem SaleOrderItem { get; set; }

        public string ReturnDate { get; set; }

        public decimal ReturnValue { get; set; }

    }
}
