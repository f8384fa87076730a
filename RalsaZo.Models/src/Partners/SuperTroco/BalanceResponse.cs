/*
 * Response holding a balance as a whole number.
 */
namespace RalsaZo.Models.Partners.SuperTroco
{
    public class BalanceResponse
    {
        public int balance { get; set; }
    }
}
