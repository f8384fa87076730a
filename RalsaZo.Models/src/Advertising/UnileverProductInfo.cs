/*
 * Pairs a SKU with a requested amount and a nullable response amount.
 */
namespace RalsaZo.Models.Advertising
{
    public class UnileverProductInfo
    {
        public string SKU { get; set; }
        public int RequestAmount { get; set; }
        public int? ResponseAmount { get; set; }
    }
}
