/*
 * Holds a name, email and phone number as unchecked strings.
 */
namespace RalsaZo.Models.Partners.LeadUser
{
    public class RegistrationData
    {
        public string Name { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
    }
}
