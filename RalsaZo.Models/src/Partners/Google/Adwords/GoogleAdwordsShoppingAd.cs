/*
 * Holds only a long Id for a shopping ad.
 */
namespace RalsaZo.Models.Partners.Google.Adwords
{
    public class GoogleAdwordsShoppingAd
    {
        public long Id { get; set; }
    }
}
