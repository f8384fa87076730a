/*
 * Describes a product line with decimal quantity, unitary_value and weight, so fractional
 * quantities are allowed.
 */
namespace RalsaZo.Models.Partners.MelhorEnvio
{
    public class MelhorEnvioProduct
    {
        public string name { get; set; }
        public decimal quantity { get; set; }
        public decimal unitary_value { get; set; }
        public decimal weight { get; set; }
    }
}
