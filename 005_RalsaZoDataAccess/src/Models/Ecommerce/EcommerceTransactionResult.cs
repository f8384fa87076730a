namespace RalsaZo.Models.Ecommerce
{
    public class EcommerceTransactionResult
    {
        public string PaymentLink { get; set; }
        public int SaleOrderID { get; set; }
        public string Status { get; set; }
        public string Token { get; set; }
        public int TransactionID { get; set; }
    }
}
