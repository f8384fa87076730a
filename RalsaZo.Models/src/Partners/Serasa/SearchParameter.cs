/*
 * Bundles the user ID, business ID, access token, target client ID and environment with the
 * document for a search.
 */
namespace RalsaZo.Models.Partners.Serasa
{
    public class SearchParameter
    {
        public string userId { get; set; }
        public string businessId { get; set; }
        public string accessToken { get; set; }
        public string clientIdTarget { get; set; }
        public string environment { get; set; }
        public string document { get; set; } 
    }
}
