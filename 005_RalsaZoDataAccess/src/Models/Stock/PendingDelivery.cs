namespace RalsaZo.Models.Stock
{
    public class PendingDelivery
    {
    }
}
