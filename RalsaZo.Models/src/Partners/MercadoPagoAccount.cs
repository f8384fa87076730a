/*
 * One account's user ID and access token, the PaymentTypeID tied to it, and separate flags for
 * overall activity and payment links.
 */
namespace RalsaZo.Models.Partners
{
    public class MercadoPagoAccount
    {
        public string MercadoPagoUserID { get; set; }
        public string AccessToken { get; set; }
        public int PaymentTypeID { get; set; }
        public bool IsActive { get; set; }
        public bool IsPaymentLinkActive { get; set; }
    }
}
