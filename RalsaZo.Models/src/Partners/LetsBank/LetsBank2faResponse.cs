/*
 * Has the same fields as LetsBank2faRequest minus clientToken: transactionId and voucher.
 */
namespace RalsaZo.Models.Partners.LetsBank
{
    public class LetsBank2faResponse
    {
        public string transactionId { get; set; }
        public string voucher { get; set; }
    }
}
