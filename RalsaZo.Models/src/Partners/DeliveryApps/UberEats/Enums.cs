/*
 * Uber Eats enums for cancellations, menu entities, price overrides, promotions and rejections,
 * all without explicit values, so each member's number is its position from 0.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.DeliveryApps.UberEats
{
    [IgnoreAngularGenerator]
    public enum CancelCode
    {
        OUT_OF_ITEMS,
        KITCHEN_CLOSED,
        CUSTOMER_CALLED_TO_CANCEL,
        RESTAURANT_TOO_BUSY,
        CANNOT_COMPLETE_CUSTOMER_NOTE,
        /// <summary>
        /// OTHER is 5 here but 10 in RejectCode, because each enum counts its own positions.
        /// </summary>
        OTHER
    }

    [IgnoreAngularGenerator]
    public enum CancelParty
    {
        MERCHANT,
        CUSTOMER
    }

    [IgnoreAngularGenerator]
    public enum MenuEntityType
    {
        ITEM,
        MODIFIER_GROUP
    }

    [IgnoreAngularGenerator]
    public enum PriceOverrideType
    {
        MENU,
        ITEM,
        MODIFIER_GROUP
    }

    [IgnoreAngularGenerator]
    public enum PromotionType
    {
        FLATOFF,
        PERCENTOFF,
        FREEITEM_MINBASKET,
        CATEGORY_DISCOUNT,
        BOGO,
        FREEDELIVERY,
        MENU_ITEM_DISCOUNT
    }

    [IgnoreAngularGenerator]
    public enum RejectCode
    {
        STORE_CLOSED,
        POS_NOT_READY,
        POS_OFFLINE,
        ITEM_AVAILABILITY,
        MISSING_ITEM,
        MISSING_INFO,
        PRICING,
        CAPACITY,
        ADDRESS,
        SPECIAL_INSTRUCTIONS,
        OTHER
    }

}
