/*
 * Describes a company record with text identifiers and dates, nullable integer codes, and a nested
 * Address in businessAddress that stays null unless assigned.
 */
namespace RalsaZo.Models.Partners.LetsBank
{
    public class LegalPerson
    {
        public string cnpj { get; set; }
        public string corporateName { get; set; }
        public string constitutionDate { get; set; }
        public int? coreBusinessCode { get; set; }
        public string phoneNumber { get; set; }
        public int? constitutionFormCode { get; set; }
        public int? billingRange { get; set; }
        public Address businessAddress { get; set; }
    }
}
