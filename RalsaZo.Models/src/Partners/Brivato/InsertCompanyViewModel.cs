/*
 * Gathers a company registration: Email, Password and responsible-contact strings, a string
 * BusinessTypeID, and nested Person, PersonAddress and PersonPhone view models that are each null
 * until set.
 */
namespace RalsaZo.Models.Partners.Brivato
{
    public class InsertCompanyViewModel
    {
        public string Email { get; set; }
        public string Password { get; set; }
        public string ResponsibleName { get; set; }
        public string BusinessTypeID { get; set; }
        public string ResponsiblePhone { get; set; }
        public PersonViewModel Person { get; set; }
        public PersonAddressViewModel PersonAddress { get; set; }
        public PersonPhoneViewModel PersonPhone { get; set; }
    }
}
