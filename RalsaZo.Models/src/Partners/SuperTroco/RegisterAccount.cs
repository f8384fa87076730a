/*
 * Combines partner registration details with account settings in one object.
 */
namespace RalsaZo.Models.Partners.SuperTroco
{
    public class RegisterAccount
    {
        public RegisterRequest registerRequest { get; set; }

        public AccountInformation accountInformation { get; set; }
    }
}
