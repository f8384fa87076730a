/*
 * Bundles three strings, transactionId, voucher and clientToken, none of which has a default.
 */
namespace RalsaZo.Models.Partners.LetsBank
{
    public class LetsBank2faRequest
    {
        public string transactionId { get; set; }
        public string voucher { get; set; }
        public string clientToken { get; set; }
    }
}
