/*
 * Rappi order enums: delivery method, payment method, reject codes, stock state and item type.
 * Most start with an unknown member at 0, so an unset field reads as unknown.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.DeliveryApps.Rappi
{
    [IgnoreAngularGenerator]
    public enum DeliveryMethod
    {
        unknown = 0,
        delivery = 1,
        marketplace = 2,
        pickup = 3
    }

    [IgnoreAngularGenerator]
    public enum PaymentMethod
    {
        unknown = 0,
        rappi_pay = 1,
        cc = 2,
        cash = 3,
        paypal = 4,
        edenred = 5,
        webpay = 6,
        masterpass = 7,
        dc = 8,
        pos_terminal = 9,
        elo = 10,
        sodexo = 11,
        vale_r = 12,
        ticket_r = 13,
        alelo = 14,
        visa_checkout = 15,
        google_pay = 16,
        apple_pay = 17,
        rappicorp = 18
    }

    [IgnoreAngularGenerator]
    public enum RejectCode
    {
        /// <summary>
        /// Reject codes run from 900 to 905 with no member at 0, so the default value matches none.
        /// </summary>
        ITEM_WRONG_PRICE = 900,
        ITEM_NOT_FOUND = 901,
        ITEM_OUT_OF_STOCK = 902,
        ORDER_MISSING_INFORMATION = 903,
        ORDER_MISSING_ADDRESS_INFORMATION = 904,
        ORDER_TOTAL_INCORRECT = 905
    }

    [IgnoreAngularGenerator]
    public enum Stock
    {
        UNKNOWN = 0,
        UNAVAILABLE = 1,
        AVAILABLE = 2
    }

    [IgnoreAngularGenerator]
    public enum Type
    {
        UNKNOWN = 0,
        PRODUCT = 1,
        TOPPING = 2,
        COMPOSED_ITEM = 3,
        SIMPLE = 4,
    }
}
