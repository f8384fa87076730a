/*
 * Client ID and secret for an account, together with its payment type, the linked financial
 * account and an active flag.
 */
using RalsaZo.Models.Financial;

namespace RalsaZo.Models.Partners.PicPay.Boleto
{
    public class PicPayAccount
    {
        public string ClientID { get; set; }
        public string ClientSecrect { get; set; }
        public PaymentType PaymentType { get; set; }
        public FinancialAccount FinancialAccount { get; set; }
        public bool IsActive { get; set; }
    }
}
