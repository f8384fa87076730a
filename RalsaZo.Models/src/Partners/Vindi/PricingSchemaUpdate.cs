/*
 * Update body for a pricing schema; price is a non-nullable decimal, so an unset price is 0.
 */
namespace RalsaZo.Models.Partners.Vindi
{
    public class PricingSchemaUpdate
    {
        public decimal price { get; set; }
        public string schema_type { get; set; }
    }
}
