namespace RalsaZo.Models.Stock
{
    public class StockLocation
    {
    }
}
