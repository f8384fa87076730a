/*
 * Settings of one storefront payment provider: account, API account, token, inquire key and
 * wallet, and installment texts with and without interest. InterestRate, MinimumInstallmentValue
 * and Authorized are nullable, so each can read as unset.
 */
namespace RalsaZo.Models.Ecommerce
{
    public class EcommercePaymentProvider
    {
        public int Account { get; set; }
        public string AccountAPI { get; set; }
        public bool? Authorized { get; set; }
        public string InquireKey { get; set; }
        public string InstallmentsWithInterest { get; set; }
        public string InstallmentsWithNoInterest { get; set; }
        public double? InterestRate { get; set; }
        public bool IsActive { get; set; }
        public double? MinimumInstallmentValue { get; set; }
        public int PaymentProviderID { get; set; }
        public string Token { get; set; }
        public string Wallet { get; set; }
        public int PaymentTypeID { get; set; }
        public int UserID { get; set; }
    }
}
