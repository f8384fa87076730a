/*
 * Defines the data shapes used with the Rappi delivery integration: token requests and replies,
 * store listings, menus of nested items, order lists, and parsers from strings to enums. The
 * parsers are static extension helpers, and their receiver argument is never read. Item calls two
 * of them from its enum-typed properties, so the JSON keeps raw strings while code can read enums.
 * Each parser maps a string it does not recognise to an UNKNOWN or unknown member instead of
 * throwing.
 */
using RalsaZo.Models.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalsaZo.Models.Partners.DeliveryApps.Rappi
{
    [IgnoreAngularGenerator]
    public class Authentication
    {
        public string token { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Error
    {
        public string message { get; set; }
    }
    [IgnoreAngularGenerator]
    public class Stores : Error
    {
        public string integrationId { get; set; }
        public string rappiId { get; set; }
        public string name { get; set; }
    }

    [IgnoreAngularGenerator]
    public class RappiErrorBase
    {
        public string error { get; set; }
        public string error_description { get; set; }
        public string message { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Token
    {
        public string client_id { get; set; }
        public string client_secret { get; set; }
        public string audience { get; set; }
        public string grant_type { get; set; }
    }
    [IgnoreAngularGenerator]
    public class AccessToken : RappiErrorBase
    {
        public string access_token { get; set; }
        public string scope { get; set; }
        public int expires_in { get; set; }
        public string token_type { get; set; }
    }

    [IgnoreAngularGenerator]
    public static class StockExtension
    {
        /// <summary>
        /// Matches exact, case-sensitive lower-case text. "available" gives AVAILABLE, while
        /// "Available" or null falls through to UNKNOWN.
        /// </summary>
        public static Stock FromString(this Stock stock, string str)
        {
            switch (str)
            {
                case "unavailable": return Stock.UNAVAILABLE;
                case "available": return Stock.AVAILABLE;
                default: return Stock.UNKNOWN;
            }
        }
    }
    [IgnoreAngularGenerator]
    public static class TypeExtension
    {
        /// <summary>
        /// Matches upper-case names only, which is why typeEnum stores value.ToString() without
        /// lowering it. "product" gives UNKNOWN.
        /// </summary>
        public static Type FromString(this Type stock, string str)
        {
            switch (str)
            {
                case "PRODUCT": return Type.PRODUCT;
                case "TOPPING": return Type.TOPPING;
                default: return Type.UNKNOWN;
            }
        }
    }
    [IgnoreAngularGenerator]
    public class Menu
    {
        public string storeId { get; set; }
        public List<Item> items { get; set; }
    }
    [IgnoreAngularGenerator]
    public class Category
    {
        public string id { get; set; }
        public string name { get; set; }
        /// <summary>
        /// These are nullable, so a limit that is not set stays null instead of reading as zero.
        /// </summary>
        public int? minQty { get; set; }
        public int? maxQty { get; set; }
        public int? sortingPosition { get; set; }
    }
    [IgnoreAngularGenerator]
    public class Item : RappiErrorBase
    {
        public string name { get; set; }
        public string description { get; set; }
        public string sku { get; set; }
        string _stock;
        public string stock { get => _stock; set => _stock = value; }
        /// <summary>
        /// Kept out of JSON so only the string field is written. Setting it stores the enum name
        /// in lower case, as the parser expects, so setting Stock.AVAILABLE and then reading it back
        /// gives AVAILABLE.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Stock stockEnum { get => StockExtension.FromString(Stock.UNKNOWN, _stock); set => _stock = value.ToString().ToLowerInvariant(); }
        string _type;
        public string type { get => _type; set => _type = value; }
        [Newtonsoft.Json.JsonIgnore]
        public Type typeEnum { get => TypeExtension.FromString(Type.UNKNOWN, _type); set => _type = value.ToString(); }
        public decimal price { get; set; }
        public Category category { get; set; }
        public string imageUrl { get; set; }
        public string availableFrom { get; set; }
        public string availableTo { get; set; }
        public List<String> rappiIds { get; set; }
        public int? sortingPosition { get; set; }
        /// <summary>
        /// maxLimit is a non-nullable int, so it defaults to 0 when unset, unlike the nullable
        /// sortingPosition.
        /// </summary>
        public int maxLimit { get; set; }
        /// <summary>
        /// Items nest through children, so a menu entry can hold further Item objects to any depth.
        /// </summary>
        public List<Item> children { get; set; }
    }


    [IgnoreAngularGenerator]
    public class OrderList
    {
        public List<Order> orders { get; set; }
    }

    [IgnoreAngularGenerator]
    public static class DeliveryMethodExtension
    {
        /// <summary>
        /// Case-sensitive match on three lower-case names. Any other string, including null, gives
        /// unknown.
        /// </summary>
        public static DeliveryMethod FromString(this DeliveryMethod stock, string str)
        {
            switch (str)
            {
                case "delivery": return DeliveryMethod.delivery;
                case "marketplace": return DeliveryMethod.marketplace;
                case "pickup": return DeliveryMethod.pickup;
                default: return DeliveryMethod.unknown;
            }
        }
    }
    [IgnoreAngularGenerator]
    public static class PaymentMethodExtension
    {
        public static PaymentMethod FromString(this PaymentMethod paymentMethod, string str)
        {
            // Walks every declared PaymentMethod member and compares its name ignoring case, so
            // any casing of a member's name resolves to that member. The first match is returned.
            // No match, or a null str, returns unknown.
            foreach (var pm in ((PaymentMethod[])Enum.GetValues(typeof(PaymentMethod)))
            .Cast<PaymentMethod>())
            {
                if (pm.ToString().Equals(str, StringComparison.InvariantCultureIgnoreCase))
                {
                    return pm;
                }
            }
            return PaymentMethod.unknown;
        }
    }
}
