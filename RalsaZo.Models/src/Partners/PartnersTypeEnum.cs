/*
 * Partner categories numbered 1 to 10; 0, the default, names no category.
 */
namespace RalsaZo.Models.Partners
{
    public enum PartnersTypeEnum
    {
        Carrier = 1,
        Payment = 2,
        Loyalty = 3,
        Billet = 4,
        B2B = 5,
        B2C = 6,
        MarketPlace = 7,
        Delivery = 8,
        DeliveryOfGoods = 9,
        IFoodApp = 10,
    }
}
