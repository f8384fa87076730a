namespace RalsaZo.Models.Marketplace
{
    /// <summary>
    /// A row of the marketplace order list.
    /// </summary>
    public class MarketplaceOrder
    {
    }
}
