namespace RalsaZo.Models.Partners.BCash
{
    public class BcashProduct
    {
    }
}
