/*
 * Holds a single opt-in flag, which is false when unset.
 */
namespace RalsaZo.Models.Partners.Marvin
{
    public class MarvinCompanyConfig
    {
        public bool Optin { get; set; }
    }
}
