/*
 * Marketplace shipping types; Transporter, at 1, is the only member.
 */
namespace RalsaZo.Models.Marketplace
{
    public enum MarketplaceConfigurationShippingTypesEnum
    {
        Transporter = 1
    }
}
