/*
 * Groups an invite code with a phone number and an email, all strings.
 */
namespace RalsaZo.Models.Partners.LetsBank
{
    public class InviteCopartner
    {
        public string inviteCode { get; set; }
        public string phoneNumber { get; set; }
        public string email { get; set; }
    }
}
