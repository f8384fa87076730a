namespace RalsaZo.Models.Stock
{
    public class SaleOrderQuery
    {
    }
}
