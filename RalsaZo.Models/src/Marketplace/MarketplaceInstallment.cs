/*
 * Stores quantity, value and total; total is not derived here.
 */
namespace RalsaZo.Models.Marketplace
{
    public class MarketplaceInstallment
    {
        public int quantity { get; set; }
        public decimal value { get; set; }
        public decimal total { get; set; }
    }
}
