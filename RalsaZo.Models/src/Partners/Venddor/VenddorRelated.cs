/*
 * Models for an order from the e-commerce partner, plus two small records around it. VenddorOrder
 * is the root: it nests Payment_Method, a dictionary of ProductItem, arrays of Shipping and
 * Product_Groups, and Issuer_Data. Each Product_Groups nests GroupProduct entries, package info
 * and shipping options. Property names keep their lowercase underscore spelling, so a serializer
 * that matches names as written binds them without attributes. Several shapes repeat under
 * different type names and cannot be assigned to one another. VenddorClientIdentification and
 * VenddorOrderTracking are flat records that each carry an install id.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Venddor
{
    /// <summary>
    /// Pairs Installid and UserId with VenddorUserId and VenddorProfile; Timestamp is set at
    /// construction.
    /// </summary>
    public class VenddorClientIdentification
    {
        /// <summary>
        /// Spelled Installid here, installId in VenddorOrderTracking and id_install in
        /// VenddorOrder, so a mapper that pairs members by name will not connect them.
        /// </summary>
        public int Installid { get; set; }

        public int UserId { get; set; }
        public DateTime Timestamp { get; set; }
        /// <summary>
        /// An int here, while VenddorOrder.user_id is a string. int.Parse("42") gives 42, and text
        /// with non-digits throws FormatException.
        /// </summary>
        public int VenddorUserId { get; set; }
        public string VenddorProfile { get; set; }

        /// <summary>
        /// DateTime.Now gives local server time with Kind Local. A deserializer that sets Timestamp
        /// afterwards replaces it, so the creation time survives only when nothing assigns
        /// Timestamp later.
        /// </summary>
        public VenddorClientIdentification()
        {
            Timestamp = DateTime.Now;
        }
    }

    /// <summary>
    /// Most numeric-looking members are strings. Only subtotal, discount, subtotal_discount and
    /// payment_surcharge are decimal, and only tax_subtotal and display_subtotal are int.
    /// </summary>
    public class VenddorOrder
    {
        public string order_id { get; set; }
        /// <summary>
        /// id_install is the only int among the identifiers; order_id, issuer_id, company_id and
        /// user_id are strings.
        /// </summary>
        public int id_install { get; set; }
        public string is_parent_order { get; set; }
        public string parent_order_id { get; set; }
        public string company_id { get; set; }
        public string issuer_id { get; set; }
        public string user_id { get; set; }
        /// <summary>
        /// total is text while subtotal is decimal. decimal.Parse uses the current culture, so
        /// under a culture with a comma decimal separator "12.50" reads as 1250. Parsing with
        /// CultureInfo.InvariantCulture gives 12.50.
        /// </summary>
        public string total { get; set; }
        public decimal subtotal { get; set; }
        public decimal discount { get; set; }
        public decimal subtotal_discount { get; set; }
        public decimal payment_surcharge { get; set; }
        public string shipping_ids { get; set; }
        public string shipping_cost { get; set; }
        /// <summary>
        /// timestamp is text in whatever format the payload sends, so turning it into a DateTime
        /// needs explicit parsing.
        /// </summary>
        public string timestamp { get; set; }
        public string status { get; set; }
        public string notes { get; set; }
        /// <summary>
        /// details and the other object-typed members receive whatever untyped node the serializer
        /// produces, so code must check the runtime type before reading them.
        /// </summary>
        public object details { get; set; }
        public object[] promotions { get; set; }
        public string promotion_ids { get; set; }
        public string firstname { get; set; }
        public string lastname { get; set; }
        public string company { get; set; }
        /// <summary>
        /// The b_ and s_ groups share suffixes except s_address_type, and b_district is declared
        /// among the s_ fields.
        /// </summary>
        public string b_firstname { get; set; }
        public string b_lastname { get; set; }
        public string b_address { get; set; }
        public string b_address_2 { get; set; }
        public string b_city { get; set; }
        public string b_county { get; set; }
        public string b_state { get; set; }
        public string b_country { get; set; }
        public string b_zipcode { get; set; }
        public string b_phone { get; set; }
        public string s_firstname { get; set; }
        public string s_lastname { get; set; }
        public string s_address { get; set; }
        public string s_address_2 { get; set; }
        public string s_city { get; set; }
        public string s_district { get; set; }
        public string b_district { get; set; }
        public string s_county { get; set; }
        public string s_state { get; set; }
        public string s_country { get; set; }
        public string s_zipcode { get; set; }
        public string s_phone { get; set; }
        public string s_address_type { get; set; }
        public string phone { get; set; }
        public string fax { get; set; }
        public string url { get; set; }
        public string email { get; set; }
        public string payment_id { get; set; }
        public string tax_exempt { get; set; }
        public string lang_code { get; set; }
        public string ip_address { get; set; }
        public string repaid { get; set; }
        public string validation_code { get; set; }
        public string localization_id { get; set; }
        public string profile_id { get; set; }
        public string admin_notified { get; set; }
        public string storefront_id { get; set; }
        public object payout_hold { get; set; }
        public object late_pay_timestamp { get; set; }
        public string ec_order_status { get; set; }
        public string cp_em_changed_time { get; set; }
        public string cp_em_send_email { get; set; }
        public string focus_xml_url { get; set; }
        public string focus_pdf_url { get; set; }
        public string focus_nfe_status { get; set; }
        public string sd_ga_cid { get; set; }
        public string sd_ga_status { get; set; }
        public string operation_id { get; set; }
        public string installment_id { get; set; }
        public string paymentAmount { get; set; }
        public object getnet_link { get; set; }
        public Payment_Method payment_method { get; set; }
        /// <summary>
        /// Not initialized, so it is null unless assigned; its values stay as text.
        /// </summary>
        public Dictionary<string, string> fields { get; set; }
        /// <summary>
        /// Keyed by string, so a lookup by a numeric id needs the id converted to text first.
        /// Dictionary enumeration order is not guaranteed, so code should not rely on payload
        /// order.
        /// </summary>
        public Dictionary<string, ProductItem> products { get; set; }
        public object[] taxes { get; set; }
        /// <summary>
        /// tax_subtotal and display_subtotal are int and hold whole numbers only, unlike the
        /// decimal subtotal.
        /// </summary>
        public int tax_subtotal { get; set; }
        public string display_shipping_cost { get; set; }
        public string profile_update_timestamp { get; set; }
        public string is_root { get; set; }
        public string birthday { get; set; }
        public string purchase_timestamp_from { get; set; }
        public string purchase_timestamp_to { get; set; }
        public string responsible_email { get; set; }
        public string last_passwords { get; set; }
        public string password_change_timestamp { get; set; }
        public string api_key { get; set; }
        public string messenger_permission { get; set; }
        public string indication_vendor { get; set; }
        public string manager_id { get; set; }
        public string first_login { get; set; }
        public string ec_company_ids { get; set; }
        public string wk_pos_allow { get; set; }
        public string is_pos_user { get; set; }
        public string pos_selected_lang { get; set; }
        public string pos_selected_currency { get; set; }
        public string ec_master_id { get; set; }
        public string ec_is_master { get; set; }
        public string ec_available_credits { get; set; }
        public string b_country_descr { get; set; }
        public string s_country_descr { get; set; }
        public string b_state_descr { get; set; }
        public string s_state_descr { get; set; }
        /// <summary>
        /// need_shipping and is_commission_payout_requested are real bools. Flags such as is_root
        /// and tax_exempt stay strings and must be compared as text.
        /// </summary>
        public bool need_shipping { get; set; }
        /// <summary>
        /// The arrays here are not initialized, so they are null until assigned; check before
        /// iterating.
        /// </summary>
        public Shipping[] shipping { get; set; }
        public object[] shipment_ids { get; set; }
        public string secondary_currency { get; set; }
        public Issuer_Data issuer_data { get; set; }
        public int display_subtotal { get; set; }
        public object[] payment_info { get; set; }
        public Product_Groups[] product_groups { get; set; }
        public object[] doc_ids { get; set; }
        public bool is_commission_payout_requested { get; set; }
        public string pos_order_id { get; set; }
        public string internal_payment_code { get; set; }
        public string internal_usergroup_code { get; set; }
        /// <summary>
        /// Typed with the program's own Person.Supplier model rather than a partner shape, as
        /// ProductItem.ralsaZoItem is with Catalog.Item.
        /// </summary>
        public RalsaZo.Models.Person.Supplier supplierRalsaZo { get; set; }
    }

    /// <summary>
    /// Every scalar here is a string, including the order limits and surcharges. Text comparison is
    /// ordinal, so "100" sorts before "20"; parse the values before comparing them as numbers.
    /// </summary>
    public class Payment_Method
    {
        public string payment_id { get; set; }
        public string company_id { get; set; }
        public string usergroup_ids { get; set; }
        public string position { get; set; }
        public string status { get; set; }
        public string template { get; set; }
        public string processor_id { get; set; }
        public string a_surcharge { get; set; }
        public string p_surcharge { get; set; }
        public object[] tax_ids { get; set; }
        public string localization { get; set; }
        public string payment_category { get; set; }
        public string payment_period { get; set; }
        public string min_order_limit { get; set; }
        public string max_order_limit { get; set; }
        public string min_order_count { get; set; }
        public string max_order_count { get; set; }
        public string ec_payment_code { get; set; }
        public string ec_usergroup_code { get; set; }
        public string payment { get; set; }
        public string description { get; set; }
        public string instructions { get; set; }
        public string surcharge_title { get; set; }
        public string lang_code { get; set; }
        /// <summary>
        /// processor and the next two members are object, so their runtime type depends on the
        /// serializer.
        /// </summary>
        public object processor { get; set; }
        public object processor_type { get; set; }
        public object processor_status { get; set; }
        public object[] image { get; set; }
        public string storefront_ids { get; set; }
        public string main_payment { get; set; }
    }

    /// <summary>
    /// price and amount are strings, but base_price, original_price, tax_value and subtotal are
    /// int, so mixing them needs parsing.
    /// </summary>
    public class ProductItem
    {
        public string item_id { get; set; }
        public string order_id { get; set; }
        public string product_id { get; set; }
        public string product_code { get; set; }
        public string price { get; set; }
        public string amount { get; set; }
        public Extra extra { get; set; }
        public string cp_em_rated { get; set; }
        public string product { get; set; }
        public string product_status { get; set; }
        public bool deleted_product { get; set; }
        /// <summary>
        /// An int here but decimal in Extra; casting an Extra.discount of 2.5 to int yields 2.
        /// </summary>
        public int discount { get; set; }
        public string company_id { get; set; }
        public int base_price { get; set; }
        public int original_price { get; set; }
        public string cart_id { get; set; }
        public int tax_value { get; set; }
        public int subtotal { get; set; }
        public int display_subtotal { get; set; }
        /// <summary>
        /// shipped_amount is int while shipment_amount is a string, and the two are separate
        /// members.
        /// </summary>
        public int shipped_amount { get; set; }
        public string shipment_amount { get; set; }
        public bool is_accessible { get; set; }
        public string ga_category_name { get; set; }
        public object[] variation_features { get; set; }
        public RalsaZo.Models.Catalog.Item ralsaZoItem { get; set; }
    }

    /// <summary>
    /// discount is decimal and base_price is int, while stored_price stays text.
    /// </summary>
    public class Extra
    {
        /// <summary>
        /// product_options is an object array, so the runtime type of each element depends on the
        /// serializer.
        /// </summary>
        public object[] product_options { get; set; }
        public string unlimited_download { get; set; }
        public string product { get; set; }
        public string company_id { get; set; }
        public string is_edp { get; set; }
        public string edp_shipping { get; set; }
        public decimal discount { get; set; }
        public int base_price { get; set; }
        public string stored_price { get; set; }
    }

    /// <summary>
    /// All members are strings, user_id included, which matches VenddorOrder.user_id.
    /// </summary>
    public class Issuer_Data
    {
        public string user_id { get; set; }
        public string user_login { get; set; }
        public string company_id { get; set; }
        public string firstname { get; set; }
        public string lastname { get; set; }
        public string email { get; set; }
        public string user_type { get; set; }
    }

    /// <summary>
    /// Chosen_Shippings repeats these members except need_shipment. ShippingDetail repeats them
    /// except group_name and need_shipment and adds taxed_price. The three are distinct types, so
    /// values move between them only by copying members one by one.
    /// </summary>
    public class Shipping
    {
        public string shipping_id { get; set; }
        public string shipping { get; set; }
        public string delivery_time { get; set; }
        public string description { get; set; }
        public string rate_calculation { get; set; }
        public object[] service_params { get; set; }
        public string destination { get; set; }
        public string min_weight { get; set; }
        public string max_weight { get; set; }
        public string service_id { get; set; }
        public bool free_shipping { get; set; }
        public object module { get; set; }
        public object service_code { get; set; }
        public string is_address_required { get; set; }
        /// <summary>
        /// Each of the three shipping shapes uses its own rate type: Rate_Info here, Rate_Info1 in
        /// ShippingDetail and Rate_Info3 in Chosen_Shippings.
        /// </summary>
        public Rate_Info rate_info { get; set; }
        public object[] image { get; set; }
        public int group_key { get; set; }
        /// <summary>
        /// rate is int, so a fractional rate cannot be held.
        /// </summary>
        public int rate { get; set; }
        public string service_delivery_time { get; set; }
        public string group_name { get; set; }
        public bool stored_shipping { get; set; }
        public bool need_shipment { get; set; }
    }

    /// <summary>
    /// Has the same six members as Rate_Info1 and Rate_Info3, yet none of them converts implicitly
    /// to another.
    /// </summary>
    public class Rate_Info
    {
        public string rate_id { get; set; }
        public string shipping_id { get; set; }
        public bool rate_value { get; set; }
        public string destination_id { get; set; }
        public string delivery_time { get; set; }
        public string base_rate { get; set; }
    }

    /// <summary>
    /// company_id is an int here but a string in VenddorOrder and GroupProduct, so one side must be
    /// converted before comparing.
    /// </summary>
    public class Product_Groups
    {
        public string name { get; set; }
        public int company_id { get; set; }
        /// <summary>
        /// GroupProduct.product_id is int while ProductItem.product_id is a string, so matching
        /// entries across the two dictionaries needs a conversion.
        /// </summary>
        public Dictionary<string, GroupProduct> products { get; set; }
        public Package_Info package_info { get; set; }
        /// <summary>
        /// package_info and package_info_full share a layout but use separate nested types
        /// throughout.
        /// </summary>
        public Package_Info_Full package_info_full { get; set; }
        public bool all_edp_free_shipping { get; set; }
        public bool all_free_shipping { get; set; }
        public bool free_shipping { get; set; }
        public bool shipping_no_required { get; set; }
        /// <summary>
        /// Shipping options come as a string-keyed dictionary, while chosen_shippings is an array
        /// of a sibling type.
        /// </summary>
        public Dictionary<string, ShippingDetail> shippings { get; set; }
        public Chosen_Shippings[] chosen_shippings { get; set; }
    }

    /// <summary>
    /// Prices and amounts here are int, unlike the string price in ProductItem; discount is object
    /// and stored_discount is text.
    /// </summary>
    public class GroupProduct
    {
        public int product_id { get; set; }
        public string product_code { get; set; }
        public string product { get; set; }
        /// <summary>
        /// amount and amount_total are separate int members, and nothing here keeps them
        /// consistent.
        /// </summary>
        public int amount { get; set; }
        public object[] product_options { get; set; }
        public int price { get; set; }
        public string stored_price { get; set; }
        public Main_Pair main_pair { get; set; }
        public Extra1 extra { get; set; }
        public string stored_discount { get; set; }
        public object discount { get; set; }
        public string company_id { get; set; }
        public int amount_total { get; set; }
        public string options_type { get; set; }
        public string exceptions_type { get; set; }
        public int modifiers_price { get; set; }
        public string is_edp { get; set; }
        public string edp_shipping { get; set; }
        public int base_price { get; set; }
        /// <summary>
        /// category_ids is null until assigned; main_category is a separate single int.
        /// </summary>
        public int[] category_ids { get; set; }
        public int display_price { get; set; }
        public int main_category { get; set; }
    }

    /// <summary>
    /// All ids and position are strings; the image data sits in detailed.
    /// </summary>
    public class Main_Pair
    {
        public string pair_id { get; set; }
        public string image_id { get; set; }
        public string detailed_id { get; set; }
        public string position { get; set; }
        public Detailed detailed { get; set; }
    }

    public class Detailed
    {
        public string object_id { get; set; }
        public string object_type { get; set; }
        public string type { get; set; }
        public string image_path { get; set; }
        public string alt { get; set; }
        /// <summary>
        /// image_x and image_y are strings, so sizes must be parsed before any arithmetic.
        /// </summary>
        public string image_x { get; set; }
        public string image_y { get; set; }
        public string http_image_path { get; set; }
        public string https_image_path { get; set; }
        public string absolute_path { get; set; }
        public string relative_path { get; set; }
        public string cp_ic_wb_path { get; set; }
    }

    /// <summary>
    /// Holds the first two members of Extra under a separate type.
    /// </summary>
    public class Extra1
    {
        public object[] product_options { get; set; }
        public string unlimited_download { get; set; }
    }

    /// <summary>
    /// Besides its one-letter members, it holds shipping_freight, packages, origination and
    /// location. Package_Info_Full mirrors it with PackageInfo-prefixed nested types.
    /// </summary>
    public class Package_Info
    {
        public int C { get; set; }
        public string W { get; set; }
        public int I { get; set; }
        public int shipping_freight { get; set; }
        public Package[] packages { get; set; }
        /// <summary>
        /// Origination and Location match PackageInfoOrigination and PackageInfoLocation member for
        /// member.
        /// </summary>
        public Origination origination { get; set; }
        public Location location { get; set; }
    }

    public class Origination
    {
        public string name { get; set; }
        public string address { get; set; }
        public string city { get; set; }
        public string country { get; set; }
        public string state { get; set; }
        public string zipcode { get; set; }
        public string phone { get; set; }
    }

    public class Location
    {
        public string address { get; set; }
        public string city { get; set; }
        public string district { get; set; }
        public string state { get; set; }
        public string country { get; set; }
        public string zipcode { get; set; }
        public string country_descr { get; set; }
        public string state_descr { get; set; }
        public string address_type { get; set; }
        public string firstname { get; set; }
        public string lastname { get; set; }
    }

    public class Package
    {
        /// <summary>
        /// products maps string keys to int values; amount, weight and cost are whole numbers.
        /// </summary>
        public Dictionary<string, int> products { get; set; }
        public int amount { get; set; }
        public int weight { get; set; }
        public int cost { get; set; }
    }

    public class Package_Info_Full
    {
        public int C { get; set; }
        public string W { get; set; }
        public int I { get; set; }
        public int shipping_freight { get; set; }
        public PackageInfoPackage[] packages { get; set; }
        public PackageInfoOrigination origination { get; set; }
        public PackageInfoLocation location { get; set; }
    }

    public class PackageInfoOrigination
    {
        public string name { get; set; }
        public string address { get; set; }
        public string city { get; set; }
        public string country { get; set; }
        public string state { get; set; }
        public string zipcode { get; set; }
        public string phone { get; set; }
    }

    public class PackageInfoLocation
    {
        public string address { get; set; }
        public string city { get; set; }
        public string district { get; set; }
        public string state { get; set; }
        public string country { get; set; }
        public string zipcode { get; set; }
        public string country_descr { get; set; }
        public string state_descr { get; set; }
        public string address_type { get; set; }
        public string firstname { get; set; }
        public string lastname { get; set; }
    }

    public class PackageInfoPackage
    {
        /// <summary>
        /// Has the same members as Package, but the two are distinct types.
        /// </summary>
        public Dictionary<string, int> products { get; set; }
        public int amount { get; set; }
        public int weight { get; set; }
        public int cost { get; set; }
    }

    public class ShippingDetail
    {
        public string shipping_id { get; set; }
        public string shipping { get; set; }
        public string delivery_time { get; set; }
        public string description { get; set; }
        public string rate_calculation { get; set; }
        public object[] service_params { get; set; }
        public string destination { get; set; }
        public string min_weight { get; set; }
        public string max_weight { get; set; }
        public string service_id { get; set; }
        public bool free_shipping { get; set; }
        public object module { get; set; }
        public object service_code { get; set; }
        public string is_address_required { get; set; }
        public Rate_Info1 rate_info { get; set; }
        public object[] image { get; set; }
        public int group_key { get; set; }
        public int rate { get; set; }
        public string service_delivery_time { get; set; }
        public bool stored_shipping { get; set; }
        /// <summary>
        /// taxed_price is the only member not found in Shipping; like rate, it is an int.
        /// </summary>
        public int taxed_price { get; set; }
    }

    public class Rate_Info1
    {
        public string rate_id { get; set; }
        public string shipping_id { get; set; }
        public bool rate_value { get; set; }
        public string destination_id { get; set; }
        public string delivery_time { get; set; }
        public string base_rate { get; set; }
    }

    public class Chosen_Shippings
    {
        public string shipping_id { get; set; }
        public string shipping { get; set; }
        public string delivery_time { get; set; }
        public string description { get; set; }
        public string rate_calculation { get; set; }
        public object[] service_params { get; set; }
        public string destination { get; set; }
        public string min_weight { get; set; }
        public string max_weight { get; set; }
        public string service_id { get; set; }
        public bool free_shipping { get; set; }
        public object module { get; set; }
        public object service_code { get; set; }
        public string is_address_required { get; set; }
        public Rate_Info3 rate_info { get; set; }
        public object[] image { get; set; }
        public int group_key { get; set; }
        public int rate { get; set; }
        public string service_delivery_time { get; set; }
        public string group_name { get; set; }
        public bool stored_shipping { get; set; }
    }

    public class Rate_Info3
    {
        public string rate_id { get; set; }
        public string shipping_id { get; set; }
        public bool rate_value { get; set; }
        public string destination_id { get; set; }
        public string delivery_time { get; set; }
        public string base_rate { get; set; }
    }

    public class VenddorOrderTracking
    {
        public int installId { get; set; }
        /// <summary>
        /// orderId is int while VenddorOrder.order_id is text. int.Parse("123") yields 123, and a
        /// value with letters throws FormatException.
        /// </summary>
        public int orderId { get; set; }
        /// <summary>
        /// The status is free text, not an enum, so any value is accepted.
        /// </summary>
        public string orderTrackingStatus { get; set; }
    }
}
