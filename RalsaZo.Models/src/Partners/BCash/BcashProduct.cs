/*
 * A product line whose Amount and Value are strings, not numbers.
 */
namespace RalsaZo.Models.Partners.BCash
{
    public class BcashProduct
    {
        public string Amount { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public string Value { get; set; }
    }
}
