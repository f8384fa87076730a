/*
 * Holds only a long Id for a product partition.
 */
namespace RalsaZo.Models.Partners.Google.Adwords
{
    public class GoogleAdwordsProductPartition
    {
        public long Id { get; set; }
    }
}
