/*
 * Carries a single acronym string, which stays null until assigned.
 */
namespace RalsaZo.Models.Partners.CnpJa
{
    public class Size
    {
        public string acronym { get; set; }
    }
}
