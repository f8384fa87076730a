/*
 * User balance as a whole number, with the user's full name.
 */
namespace RalsaZo.Models.Partners.SuperTroco
{
    public class UserBalanceResponse
    {
        public int balance { get; set; }

        public string fullName { get; set; }
    }
}
