/*
 * Marketplace supplier profile: company name, CNPJ and IE, contacts, split address, visibility and
 * activity flags, accepted shipping types and payment conditions, about and policy texts, and
 * optional order value limits.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Marketplace
{
    public class MarketplaceSupplier
    {
        /// <summary>
        /// Properties are camelCase, so default serialisation emits them exactly as written.
        /// </summary>
        public int installID { get; set; }
        public string companyName { get; set; }
        public string cnpj { get; set; }
        public string ie { get; set; }
        public string integrationNotificationEmail { get; set; }
        public string phone { get; set; }
        public string email { get; set; }
        public string addressStreet { get; set; }
        public string addressNumber { get; set; }
        public string addressComplement { get; set; }
        public string addressZipcode { get; set; }
        public string addressCity { get; set; }
        public string addressState { get; set; }
        public string addressCountry { get; set; }
        public string addressQuarter { get; set; }
        public bool marketplaceIntegrationVisible { get; set; }
        public bool marketplaceIntegrationActive { get; set; }
        public List<ShippingType> shippingTypes { get; set; }
        public List<PaymentCondition> paymentConditions { get; set; }
        public string aboutText { get; set; }
        public string policyText { get; set; }
        /// <summary>
        /// Both limits are nullable, so either may be absent.
        /// </summary>
        public decimal? minimumOrderValue { get; set; }
        public decimal? maximumOrderValue { get; set; }
    }
}
