/*
 * Carries a new subscription: code, plan, customer, payment method and profile, start date,
 * installments, product items and billing options.
 */
using System.Collections.Generic;
namespace RalsaZo.Models.Partners.Vindi.ViewModels
{
    public class SubscriptionCreateRequest
    {
        public string code { get; set; }
        /// <summary>
        /// plan_id, customer_id and installments are plain ints, so when unset they are 0 rather
        /// than null.
        /// </summary>
        public int plan_id { get; set; }
        public int customer_id { get; set; }
        public string payment_method_code { get; set; }
        public PaymentProfileCreateRequest payment_profile { get; set; }
        public string start_at { get; set; }
        public int installments { get; set; }
        public List<ProductItemCreateRequest> product_items { get; set; }
        public bool? invoice_split { get; set; }
        public string billing_trigger_type { get; set; }
    }
}
