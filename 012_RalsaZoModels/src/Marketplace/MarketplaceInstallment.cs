namespace RalsaZo.Models.Marketplace
{
    public class MarketplaceInstallment
    {
    }
}
