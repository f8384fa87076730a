/*
 * Holds one PicPay account's settings: two tokens, a payment type ID, and four boolean flags that
 * callers read independently of each other.
 */
namespace RalsaZo.Models.Partners.PicPay
{
  public class PicPayAccount
    {
        public string PicpayToken { get; set; }
        public string SellerToken { get; set; }
        public int PaymentTypeID { get; set; }
        public bool IsAll { get; set; }
        public bool IsPdv { get; set; }
        public bool IsEcommerce { get; set; }
        public bool IsActive { get; set; }
    }
}
