/*
 * Plain data shapes for a delivery partner's JSON: a token response, a menu tree of items,
 * categories, menus and modifier groups, full orders and order summaries, and promotions. Property
 * names are snake_case and have no attributes, so Newtonsoft binds them to JSON keys by name.
 * Override, Entity and Promotion each pair a raw string with a typed enum, and the string's setter
 * updates a private enum field by matching the text against enum member names. Money comes in as
 * integer hundredths, and read-only properties divide it by 100 into decimal. Constructors on
 * ModifierGroupId and Description create their child objects up front, so new instances start with
 * them non-null.
 */
using RalsaZo.Models.Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;

namespace RalsaZo.Models.Partners.DeliveryApps.UberEats
{
    /// <summary>
    /// Its field names match those of an OAuth 2.0 token response. expires_in is a plain int count,
    /// and no expiry instant is computed here.
    /// </summary>
    [IgnoreAngularGenerator]
    public class AccessToken
    {
        public string access_token { get; set; }
        public string token_type { get; set; }
        public int expires_in { get; set; }
        public string refresh_token { get; set; }
        public string scope { get; set; }
    }

    /// <summary>
    /// Root of a menu document. Items, menus, categories and modifier groups are separate flat
    /// lists that point at each other by string id, for example through Menu.category_ids and
    /// Category.entities.
    /// </summary>
    [IgnoreAngularGenerator]
    public class MenuRoot
    {
        public List<Item> items { get; set; }
        public Display_Options display_options { get; set; }
        public List<Menu> menus { get; set; }
        public List<Category> categories { get; set; }
        public List<Modifier_Groups> modifier_groups { get; set; }
    }

    /// <summary>
    /// Names the categories it shows by id in category_ids. service_availability holds one entry
    /// per day_of_week, each with its own time periods.
    /// </summary>
    [IgnoreAngularGenerator]
    public class Menu
    {
        public string id { get; set; }
        public Description title { get; set; }
        public Description subtitle { get; set; }
        public List<ServiceAvailability> service_availability { get; set; }
        public List<string> category_ids { get; set; }
    }

    [IgnoreAngularGenerator]
    public class ServiceAvailability
    {
        public string day_of_week { get; set; }
        public List<TimePeriod> time_periods { get; set; }
    }

    [IgnoreAngularGenerator]
    public class TimePeriod
    {
        /// <summary>
        /// Both times stay as unparsed strings, so any validation or comparison of the times is
        /// left to the code that reads them.
        /// </summary>
        public string start_time { get; set; }
        public string end_time { get; set; }
    }

    /// <summary>
    /// external_data is a free-form string carried unchanged. modifier_group_ids refers to
    /// Modifier_Groups entries by id, and price_info holds an integer price plus overrides.
    /// </summary>
    [IgnoreAngularGenerator]
    public class Item
    {

        public string id { get; set; }
        public Description description { get; set; }
        public Description title { get; set; }
        public QuantityInfo quantity_info { get; set; }
        public string external_data { get; set; }
        public string image_url { get; set; }
        public ModifierGroupId modifier_group_ids { get; set; }
        public PriceInfo price_info { get; set; }
        public TaxInfo tax_info { get; set; }

    }

    /// <summary>
    /// Adds overrides to the quantity. Modifier_Groups uses QuantityInfo1 instead, which has only
    /// the quantity.
    /// </summary>
    [IgnoreAngularGenerator]
    public class QuantityInfo
    {
        public Override[] overrides { get; set; }


        public Quantity quantity { get; set; }
    }

    /// <summary>
    /// Pairs a context, given by context_type and context_value, with a quantity and an integer
    /// price. context_type also drives the read-only PriceOverrideType.
    /// </summary>
    [IgnoreAngularGenerator]
    public class Override
    {
        string _context_type;

        public string context_type
        {
            get { return _context_type; }
            set
            {
                _context_type = value;
                // Matching uses nameof, so the spelling and case must be exact: "MENU" maps and
                // "menu" does not. Any other value, null included, falls to default and leaves
                // _priceOverrideType as it was, which is the enum's zero value if nothing ever
                // matched.
                switch (value)
                {
                    case nameof(RalsaZo.Models.Partners.DeliveryApps.UberEats.PriceOverrideType.MENU):
                        _priceOverrideType = PriceOverrideType.MENU;
                        break;
                    case nameof(RalsaZo.Models.Partners.DeliveryApps.UberEats.PriceOverrideType.ITEM):
                        _priceOverrideType = PriceOverrideType.ITEM;
                        break;
                    case nameof(RalsaZo.Models.Partners.DeliveryApps.UberEats.PriceOverrideType.MODIFIER_GROUP):
                        _priceOverrideType = PriceOverrideType.MODIFIER_GROUP;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Only the context_type setter writes this field.
        /// </summary>
        PriceOverrideType _priceOverrideType;

        /// <summary>
        /// It has no setter, so deserialization never fills it directly. It reflects the last
        /// context_type that matched.
        /// </summary>
        public PriceOverrideType PriceOverrideType
        {
            get { return _priceOverrideType; }
        }

        public string context_value { get; set; }

        public Quantity quantity { get; set; }

        public int price { get; set; }
    }

    [IgnoreAngularGenerator]
    public class ModifierGroupId
    {
        public List<string> ids { get; set; }
        /// <summary>
        /// Starts ids as an empty list, so code can call Add on a new instance without checking for
        /// null.
        /// </summary>
        public ModifierGroupId()
        {
            ids = new List<string>();
        }
    }

    [IgnoreAngularGenerator]
    public class PriceInfo
    {
        public int price { get; set; }

        public Override[] overrides { get; set; }
    }

    [IgnoreAngularGenerator]
    public class TaxInfo
    {
        public int tax_rate { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Display_Options
    {
        public bool disable_item_instructions { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Category
    {
        public List<Entity> entities { get; set; }
        public string id { get; set; }
        public Description title { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Entity
    {
        /// <summary>
        /// Backing field shared by MenuEntityType and type. Each of their setters writes it.
        /// </summary>
        MenuEntityType _menuEntityType;

        /// <summary>
        /// JsonIgnore keeps this out of JSON, so only the type string is sent or received.
        /// Assigning it also rewrites _type with the enum name, so MenuEntityType.ITEM sets type to
        /// "ITEM" and the two stay in step.
        /// </summary>
        [JsonIgnore]
        public MenuEntityType MenuEntityType
        {
            get { return _menuEntityType; }
            set { _menuEntityType = value; _type = value.ToString(); }
        }


        string _type;
        public string type
        {
            get { return _type; }
            set
            {
                _type = value;
                // Same nameof matching as Override.context_type. An unrecognised string is still
                // stored in _type, but _menuEntityType keeps its earlier value, so after such
                // input the two can differ.
                switch (value)
                {
                    case nameof(RalsaZo.Models.Partners.DeliveryApps.UberEats.MenuEntityType.ITEM):
                        _menuEntityType = MenuEntityType.ITEM;
                        break;
                    case nameof(RalsaZo.Models.Partners.DeliveryApps.UberEats.MenuEntityType.MODIFIER_GROUP):
                        _menuEntityType = MenuEntityType.MODIFIER_GROUP;
                        break;
                    default:
                        break;
                }
            }
        }


        public string id { get; set; }
    }

    /// <summary>
    /// The quantity limits come through QuantityInfo1, and each entry in modifier_options carries
    /// only a type string and an id.
    /// </summary>
    [IgnoreAngularGenerator]
    public class Modifier_Groups
    {
        public QuantityInfo1 quantity_info { get; set; }
        public Description title { get; set; }
        public string external_data { get; set; }
        public List<ModifierOptions> modifier_options { get; set; }
        /// <summary>
        /// Declared as object, so any JSON value is accepted here without a fixed type.
        /// </summary>
        public object display_type { get; set; }
        public string id { get; set; }
    }

    [IgnoreAngularGenerator]
    public class QuantityInfo1
    {
        public Quantity quantity { get; set; }
    }

    [IgnoreAngularGenerator]
    public class ModifierOptions
    {
        public string type { get; set; }
        public string id { get; set; }
    }

    /// <summary>
    /// Full order. placed_at and estimated_ready_for_pickup_at are parsed as DateTime, while
    /// OrderSummary.placed_at stays a raw string. The customer data comes as a single eater and
    /// also as an eaters array.
    /// </summary>
    [IgnoreAngularGenerator]
    public class Order
    {
        public string id { get; set; }
        public string display_id { get; set; }
        public string external_reference_id { get; set; }
        public string current_state { get; set; }
        public Store store { get; set; }
        public Eater eater { get; set; }
        public RalsaZo.Models.Partners.DeliveryApps.UberEats.Eater[] eaters { get; set; }
        public RalsaZo.Models.Partners.DeliveryApps.UberEats.Cart cart { get; set; }
        public Payment payment { get; set; }
        public DateTime placed_at { get; set; }
        public DateTime estimated_ready_for_pickup_at { get; set; }
        public string type { get; set; }
        public string brand { get; set; }
    }

    [IgnoreAngularGenerator]
    public class OrderSummaryRoot
    {
        public List<OrderSummary> orders { get; set; }
    }

    [IgnoreAngularGenerator]
    public class OrderSummary
    {
        public string id { get; set; }
        public string current_state { get; set; }
        /// <summary>
        /// Kept as a string, unlike Order.placed_at, so a caller must parse it before any date
        /// comparison.
        /// </summary>
        public string placed_at { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Store
    {
        public string id { get; set; }
        public string name { get; set; }
        public string external_reference_id { get; set; }
    }

    /// <summary>
    /// name and formattedAddress have no setters. Both are derived on every read from the other
    /// fields.
    /// </summary>
    [IgnoreAngularGenerator]
    public class Eater
    {
        public string id { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        /// <summary>
        /// Null parts concatenate as empty strings, so first_name "Ana" with a null last_name gives
        /// "Ana " with a trailing space, and both null give a single space.
        /// </summary>
        public string name { get { return first_name + " " + last_name; } }
        public string phone { get; set; }
        public string phone_code { get; set; }                
        public Delivery delivery { get; set; }
        public string formattedAddress
        {
            get
            {
                // With no delivery or no location there is no address at all, so the result is
                // null rather than an empty string.
                if (delivery == null || delivery.location == null)
                    return null;

                var sb = new System.Text.StringBuilder();
                sb.Append(delivery.location.street_address);
                // The unit number and the notes each go on a new line only when non-empty. A
                // street address alone gives one line with no trailing newline, and a null
                // street_address adds nothing before them.
                if (!string.IsNullOrEmpty(delivery.location.unit_number))
                {
                    sb.AppendLine();
                    sb.Append(delivery.location.unit_number);
                }
                if (!string.IsNullOrEmpty(delivery.notes))
                {
                    sb.AppendLine();
                    sb.Append(delivery.notes);
                }
                return sb.ToString();
            }
        }
        /// <summary>
        /// The key and ciphertext strings are carried as received, and nothing in this file reads
        /// or transforms them.
        /// </summary>
        public CPF cpf_tax_id { get; set; }
    }

    [IgnoreAngularGenerator]
    public class CPF
    {
        public string key { get; set; }
        public string ciphertext { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Delivery
    {
        public Location location { get; set; }
        public string type { get; set; }
        public string notes { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Location
    {
        public string type { get; set; }
        public string street_address { get; set; }
        public float latitude { get; set; }
        public float longitude { get; set; }
        public string google_place_id { get; set; }
        public string unit_number { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Cart
    {
        public Product[] items { get; set; }
        public RalsaZo.Models.Partners.DeliveryApps.UberEats.Fulfillment_Issues[] fulfillment_issues { get; set; }
    }

    /// <summary>
    /// quantity is an int count for the line. price holds the per-unit and total figures, and
    /// selected_modifier_groups holds the chosen modifiers.
    /// </summary>
    [IgnoreAngularGenerator]
    public class Product
    {
        public string id { get; set; }
        public string instance_id { get; set; }
        public string title { get; set; }
        public string external_data { get; set; }
        public int quantity { get; set; }
        public Price price { get; set; }
        public Selected_Modifier_Groups[] selected_modifier_groups { get; set; }
        public string eater_id { get; set; }
        public string special_instructions { get; set; }
    }

    /// <summary>
    /// Four money values: the unit and total price, each with a base_ variant, all in the
    /// integer-hundredths form of Total.
    /// </summary>
    [IgnoreAngularGenerator]
    public class Price
    {
        public Total unit_price { get; set; }
        public Total total_price { get; set; }
        public Total base_unit_price { get; set; }
        public Total base_total_price { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Total
    {
        /// <summary>
        /// The amount is cast to decimal before dividing by 100, so 1250 gives 12.50 instead of the
        /// 12 that integer division would give.
        /// </summary>
        public int amount { get; set; }
        /* *100 */
        public decimal value { get { return (decimal)amount / 100; } }
        public string currency_code { get; set; }

        public string formatted_amount { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Promotion
    {
        public string external_promotion_id { get; set; }
        string _promo_type;

        /// <summary>
        /// Same pattern as Override.context_type: an exact match on a PromotionType member name
        /// sets _promotionType, and any other string leaves it unchanged.
        /// </summary>
        public string promo_type
        {
            get { return _promo_type; }
            set
            {
                _promo_type = value;
                switch (value)
                {
                    case nameof(RalsaZo.Models.Partners.DeliveryApps.UberEats.PromotionType.FLATOFF):
                        _promotionType = PromotionType.FLATOFF;
                        break;
                    case nameof(RalsaZo.Models.Partners.DeliveryApps.UberEats.PromotionType.PERCENTOFF):
                        _promotionType = PromotionType.PERCENTOFF;
                        break;
                    case nameof(RalsaZo.Models.Partners.DeliveryApps.UberEats.PromotionType.FREEITEM_MINBASKET):
                        _promotionType = PromotionType.FREEITEM_MINBASKET;
                        break;
                    case nameof(RalsaZo.Models.Partners.DeliveryApps.UberEats.PromotionType.CATEGORY_DISCOUNT):
                        _promotionType = PromotionType.CATEGORY_DISCOUNT;
                        break;
                    case nameof(RalsaZo.Models.Partners.DeliveryApps.UberEats.PromotionType.BOGO):
                        _promotionType = PromotionType.BOGO;
                        break;
                    case nameof(RalsaZo.Models.Partners.DeliveryApps.UberEats.PromotionType.FREEDELIVERY):
                        _promotionType = PromotionType.FREEDELIVERY;
                        break;
                    default:
                        break;
                }
            }
        }

        PromotionType _promotionType;

        /// <summary>
        /// Read-only, with promo_type as its only source.
        /// </summary>
        public PromotionType PromotionType
        {
            get { return _promotionType; }
        }
        public int promo_discount_value { get; set; }

        public decimal promo_discount_value_decimal
        {
            get
            {
                // Zero returns 0 directly. Otherwise the decimal division turns 1500 into 15 and
                // 1999 into 19.99.
                if (promo_discount_value == 0)
                    return 0;

                return (decimal)promo_discount_value / 100;
            }
        }
        public DiscountItem[] discount_items { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Description
    {
        public MultiLanguageText translations { get; set; }

        /// <summary>
        /// Creates translations up front, so reading title.translations.en_us on a new Description
        /// never hits a null translations object.
        /// </summary>
        public Description()
        {
            translations = new MultiLanguageText();
        }
    }

    /// <summary>
    /// Holds text for the en_us key only. No other language keys exist on this type.
    /// </summary>
    [IgnoreAngularGenerator]
    public class MultiLanguageText
    {
        public string en_us { get; set; }

        /// <summary>
        /// The parameterless constructor leaves en_us null. The string overload sets en_us
        /// directly.
        /// </summary>
        public MultiLanguageText() { }
        public MultiLanguageText(string text) { en_us = text; }
    }
}
