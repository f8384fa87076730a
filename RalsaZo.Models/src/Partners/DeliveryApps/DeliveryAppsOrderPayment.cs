/*
 * Payment line of a delivery app order: a name and code, decimal Value and ChangeFor amounts, a
 * PrePaid flag, and transaction, issuer and authorization strings.
 */
namespace RalsaZo.Models.Partners.DeliveryApps
{
    public class DeliveryAppsOrderPayment
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public decimal Value { get; set; }
        public decimal ChangeFor { get; set; }
        public bool PrePaid { get; set; }
        public string Transaction { get; set; }
        public string Issuer { get; set; }
        public string AuthorizationCode { get; set; }
    }
}
