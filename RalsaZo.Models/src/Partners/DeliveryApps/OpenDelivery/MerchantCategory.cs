/*
 * Merchant food categories numbered contiguously from 1 to 32, so default(MerchantCategory), 0,
 * names no category and Enum.IsDefined returns false for it.
 */
namespace RalsaZo.Models.Partners.DeliveryApps.OpenDelivery
{
    public enum MerchantCategory
    {
        BURGERS = 1,
        PIZZA = 2,
        FAST_FOOD = 3,
        HOT_DOG = 4,
        JAPANESE = 5,
        DESSERTS = 6,
        AMERICAN = 7,
        ICE_CREAM = 8,
        BBQ = 9,
        SANDWICH = 10,
        MEXICAN = 11,
        BRAZILIAN = 12,
        PASTRY = 13,
        ARABIAN = 14,
        COMFORT_FOOD = 15,
        VEGETARIAN = 16,
        VEGAN = 17,
        BAKERY = 18,
        HEALTHY = 19,
        ITALIAN = 20,
        BREAKFAST_BRUNCH = 21,
        LATIN_AMERICAN = 22,
        CONVENIENCE = 23,
        PUB = 24,
        HAWAIIAN = 25,
        EUROPEAN = 26,
        KIDS_FRIENDLY = 27,
        SOUTH_AMERICAN = 28,
        SPECIALTY_FOODS = 29,
        ARGENTINIAN = 30,
        PREMIUM = 31,
        /// <summary>
        /// AFFORDABLE_MEALS closes the range at 32; a cast from any integer above it yields an
        /// unnamed value.
        /// </summary>
        AFFORDABLE_MEALS = 32
    }
}
