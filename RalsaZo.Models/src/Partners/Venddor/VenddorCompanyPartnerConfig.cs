/*
 * Per-company partner settings: a numeric UserId and a string ProfileId.
 */
namespace RalsaZo.Models.Partners.Venddor
{
    public class VenddorCompanyPartnerConfig
    {
        public int UserId { get; set; }
        public string ProfileId { get; set; }
    }
}
