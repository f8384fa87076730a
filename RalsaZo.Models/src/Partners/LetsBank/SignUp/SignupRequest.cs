/*
 * Groups an invite copartner with physical person and legal person data for a signup.
 */
namespace RalsaZo.Models.Partners.LetsBank.SignUp
{
    public class SignupRequest
    {
        public InviteCopartner inviteCopartner { get; set; }
        public PhysicalPerson physicalPerson { get; set; }
        public LegalPerson legalPerson { get; set; }
    }
}
