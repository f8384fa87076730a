/*
 * Pre-registration request with its address and contact parts. The address request carries only
 * zip code, number and complement, while the address response adds street, neighborhood, city and
 * state.
 */
namespace RalsaZo.Models.Partners.SuperTroco
{
    public class SuperTrocoPreRegistrationRequest
    {
        /// <summary>
        /// Here the contract id is a string, while the post request uses a nullable int.
        /// </summary>
        public string contractId { get; set; }

        public string legalDocument { get; set; }

        public string name { get; set; }

        public string tradeName { get; set; }

        public SuperTrocoAddressRequest address { get; set; }

        public SuperTrocoContactRequestAndResponse contact { get; set; }

        /// <summary>
        /// Non-nullable, so an unset value reads as false, unlike the optional ShowPartnerActive.
        /// </summary>
        public bool enabled { get; set; }

        public bool? ShowPartnerActive { get; set; }
    }

    public class SuperTrocoAddressRequest
    {
        public string zipCode { get; set; }

        public string number { get; set; }

        public string complement { get; set; }
    }

    public class SuperTrocoContactRequestAndResponse
    {
        public string name { get; set; }

        public string email { get; set; }

        /// <summary>
        /// Area code and phone number are ints. Leading zeros are not kept, and values above the
        /// int range cannot be stored.
        /// </summary>
        public int areaCode { get; set; }

        public int phoneNumber { get; set; }
    }

    public class SuperTrocoAddressResponse
    {
        public string zipCode { get; set; }

        public string street { get; set; }

        public string number { get; set; }

        public string complement { get; set; }

        public string neighborhood { get; set; }

        public string city { get; set; }

        public string state { get; set; }
    }

}
