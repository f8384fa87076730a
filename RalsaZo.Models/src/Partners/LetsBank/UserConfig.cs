/*
 * Groups one user's partner data in a single object: signup and invite requests, person data,
 * account, authorization, beneficiary, financial account and Pix settings.
 */
namespace RalsaZo.Models.Partners.LetsBank
{
    public class UserConfig
    {
        public SignUp.SignupLinkRequest inviteRequest { get; set; }
        public SignUp.InviteReceiveRequest inviteReceiveRequest { get; set; }
        public InviteCopartner inviteCopartner { get; set; }
        public PhysicalPerson physicalPerson { get; set; }
        public LegalPerson legalPerson { get; set; }
        public Account account { get; set; }
        public Authorization authorization { get; set; }
        public Beneficiary beneficiary { get; set; }
        public Financial.FinancialAccount financialAccount { get; set; }
        public string signupUrl { get; set; }
        public PixConfig pixConfig { get; set; }

        public UserConfig()
        {
            // Only pixConfig is created here; every other member stays null until assigned, so
            // readers must check before use.
            pixConfig = new PixConfig();
        }
    }
}
