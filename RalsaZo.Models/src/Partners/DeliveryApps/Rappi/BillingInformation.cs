/*
 * Holds name, document_number, phone and billing_type, all plain strings with no checks.
 */
namespace RalsaZo.Models.Partners.DeliveryApps.Rappi
{
    public class BillingInformation
    {
        public string name { get; set; }
        public string document_number { get; set; }
        public string phone { get; set; }
        public string billing_type { get; set; }
    }
}
