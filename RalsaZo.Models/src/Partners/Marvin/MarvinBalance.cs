/*
 * Holds six decimal amounts, one per day bucket, each 0 when unset; nothing here orders or sums
 * them.
 */
namespace RalsaZo.Models.Partners.Marvin
{
    public class MarvinBalance
    {
        public decimal available10days { get; set; }
        public decimal available20days { get; set; }
        public decimal available30days { get; set; }
        public decimal available60days { get; set; }
        public decimal available90days { get; set; }
        public decimal available120days { get; set; }
    }
}
