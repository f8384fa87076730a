/*
 * Stores a partner's settings as a single TokenResponse, null until assigned.
 */
namespace RalsaZo.Models.Partners.FourReal
{
    public class UserConfig
    {
        public TokenResponse token { get; set; }
    }
}
