namespace RalsaZo.Models.Marketplace
{
    public class MarketplaceConfigurationShipping
    {
    }
}
