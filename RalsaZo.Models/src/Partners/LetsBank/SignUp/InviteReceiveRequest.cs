/*
 * Carries an invite code together with a cpf, a status and a campaign id, all held as strings.
 */
namespace RalsaZo.Models.Partners.LetsBank.SignUp
{
    public class InviteReceiveRequest
    {
        public string inviteCode { get; set; }
        public string cpf { get; set; }
        public string status { get; set; }
        public string campaignId { get; set; }
    }
}
