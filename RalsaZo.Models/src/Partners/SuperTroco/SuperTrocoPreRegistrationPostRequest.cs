/*
 * Body for creating a pre-registration: acronym, optional numeric contract id, legal document,
 * names, short address, contact and an optional enabled flag.
 */
namespace RalsaZo.Models.Partners.SuperTroco
{
    public class SuperTrocoPreRegistrationPostRequest
    {
        public string acronym { get; set; }

        public int? contractId { get; set; }

        public string legalDocument { get; set; }
        
        public string name { get; set; }
        
        public string tradeName { get; set; }
       
        public SuperTrocoAddressRequest address { get; set; }
      
        public SuperTrocoContactRequestAndResponse contact { get; set; }
       
        /// <summary>
        /// Nullable, so leaving it unset keeps null rather than false.
        /// </summary>
        public bool? enabled { get; set; }
    }
}
