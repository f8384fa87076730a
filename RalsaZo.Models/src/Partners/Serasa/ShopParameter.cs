/*
 * Same session fields as SearchParameter (user, business, token, target client and environment),
 * but it carries a SerasaProduct instead of a document.
 */
namespace RalsaZo.Models.Partners.Serasa
{
    public class ShopParameter
    {
        public string userId { get; set; }
        public string businessId { get; set; }
        public string accessToken { get; set; }
        public string clientIdTarget { get; set; }
        public string environment { get; set; }
        public SerasaProduct productDetail { get; set; }
    }
}
