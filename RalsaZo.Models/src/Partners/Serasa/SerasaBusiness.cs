/*
 * Wraps a business's SerasaCompanyDocument as its only member.
 */
namespace RalsaZo.Models.Partners.Serasa
{
    public class SerasaBusiness
    {
        public SerasaCompanyDocument CompanyDocument { get; set; }
    }
}
