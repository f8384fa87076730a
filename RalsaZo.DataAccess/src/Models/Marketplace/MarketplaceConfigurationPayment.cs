/*
 * A payment configuration record with an active flag, an email, a token and two ids. Both
 * paymentTypes and ErrorList are null until assigned.
 */
using System.Collections.Generic;
namespace RalsaZo.Models.Marketplace
{
    public class MarketplaceConfigurationPayment
    {
        public bool Active { get; set; }
        public string Email { get; set; }
        public int MarketplaceConfigurationPaymentID { get; set; }
        public int MarketplaceConfigurationPaymentTypeID { get; set; }
        public string Token { get; set; }
        public List<RalsaZo.Models.Financial.PaymentType> paymentTypes { get; set; }
        public List<string> ErrorList { get; set; }
    }
}
