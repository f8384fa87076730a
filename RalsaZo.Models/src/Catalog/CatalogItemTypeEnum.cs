/*
 * Item is 0, the default, and the delivery-app kinds are 1 to 3.
 */
namespace RalsaZo.Models.Catalog
{
    public enum CatalogItemTypeEnum
    {
        Item,
        DeliveryAppsItem,
        DeliveryAppsItemOption,
        DeliveryAppsItemOptionGroup
    }
}
