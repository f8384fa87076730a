/*
 * Pre-registration record for a partner: ids, acronym, legal document, name and trade name, full
 * address, contact, and two optional flags.
 */
namespace RalsaZo.Models.Partners.SuperTroco
{
    public class SuperTrocoPreRegistrationGetResponse
    {
        public int PartnerId { get; set; }

        public string Acronym { get; set; }

        public string ContractId { get; set; }

        public string LegalDocument { get; set; }

        public string Name { get; set; }

        public string TradeName { get; set; }

        public SuperTrocoAddressResponse Address { get; set; }

        public SuperTrocoContactRequestAndResponse Contact { get; set; }

        /// <summary>
        /// Nullable, so a missing flag stays null and can be told apart from false.
        /// </summary>
        public bool? Enabled { get; set; }

        public bool? ShowPartnerActive {get;set;}
    }
}
