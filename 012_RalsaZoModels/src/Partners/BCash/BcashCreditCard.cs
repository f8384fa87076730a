namespace RalsaZo.Models.Partners.BCash
{
    public class BcashCreditCard
    {
    }
}
