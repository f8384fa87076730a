namespace RalsaZo.Models.Purchase
{
    public class SaleValueForClient
    {
    }
}
