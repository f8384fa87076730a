/*
 * Carries the fields used to create a payment profile: holder, registry code, card data, payment
 * method and company codes, a gateway token, the customer id and a fallback flag.
 */
namespace RalsaZo.Models.Partners.Vindi.ViewModels
{
    public class PaymentProfileCreateRequest
    {
        /// <summary>
        /// id, customer_id and allow_as_fallback are nullable, so null means no value was set.
        /// </summary>
        public int? id { get; set; }
        public string holder_name { get; set; }
        public string registry_code { get; set; }
        public string card_expiration { get; set; }
        public string card_number { get; set; }
        public string card_cvv { get; set; }
        public string payment_method_code { get; set; }
        public string payment_company_code { get; set; }
        public string gateway_token { get; set; }
        public int? customer_id { get; set; }
        public bool? allow_as_fallback { get; set; }
    }
}
