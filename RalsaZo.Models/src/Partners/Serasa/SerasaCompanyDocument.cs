/*
 * Company's national registration ID and its country, an alias and a SerasaAddress.
 */
namespace RalsaZo.Models.Partners.Serasa
{
    public class SerasaCompanyDocument
    {
        public string NationalRegistrationId { get; set; }
        public string CompanyAlias { get; set; }
        public string NationalRegistrationCountry { get; set; }
        public SerasaAddress Address { get; set; }
    }
}
