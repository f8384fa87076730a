/*
 * Partner-wide settings: RepostUrl and Token, both strings and null until set.
 */
namespace RalsaZo.Models.Partners.Venddor
{
    public class VenddorPartnerConfig
    {
        public string RepostUrl { get; set; }
        public string Token { get; set; }
    }
}
