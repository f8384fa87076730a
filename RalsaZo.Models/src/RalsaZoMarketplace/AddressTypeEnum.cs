/*
 * Marketplace address types numbered 2 to 5; no member takes 0 or 1.
 */
namespace RalsaZo.Models.RalsaZoMarketplace
{
    public enum AddressTypeEnum
    {
        Billing = 2,
        SupplierDelivery = 3,
        Delivery = 4,
        CompanyOfficialAddress = 5
    }
}
