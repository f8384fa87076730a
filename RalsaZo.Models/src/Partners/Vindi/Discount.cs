/*
 * Holds a discount's type text, its cycle count and a decimal amount.
 */
namespace RalsaZo.Models.Partners.Vindi
{
    public class Discount
    {
        public string discount_type { get; set; }
        public int cycles { get; set; }
        public decimal amount { get; set; }
    }
}
