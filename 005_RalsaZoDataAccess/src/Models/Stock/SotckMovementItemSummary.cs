namespace RalsaZo.Models.Stock
{
    public class SotckMovementItemSummary
    {
    }
}
