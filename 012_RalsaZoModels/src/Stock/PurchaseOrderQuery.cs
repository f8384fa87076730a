namespace RalsaZo.Models.Stock
{
    public class PurchaseOrderQuery
    {
    }
}
