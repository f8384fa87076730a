/*
 * The outcome of a storefront transaction: order ID, status enum, payment link, token and
 * transaction ID.
 */
namespace RalsaZo.Models.Ecommerce
{
    public class EcommerceTransactionResult
    {
        public string PaymentLink { get; set; }
        public int SaleOrderID { get; set; }
        public EcommerceTransactionStatusEnum Status { get; set; }
        public string Token { get; set; }
        public string TransactionID { get; set; }
    }
}
