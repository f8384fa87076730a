/*
 * Describes an Xtech order payload, its line items and their grid options, a payment block, and a
 * status update body. XtechSaleOrder is flat: customer, ship and order fields sit side by side,
 * told apart by their prefixes. Its line items come as a list of XtechOrderItems, each with an
 * XtechOrderItemGridOptions for its grid values. XtechSaleOrderStatus wraps an
 * XtechSaleOrderStatusOrder under an order key. No member carries a mapping attribute, so property
 * names are the wire keys. Nearly every value, numeric or date, is a string that callers must
 * parse themselves.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.B2cIntegration.Xtech
{
    /// <summary>
    /// A flat order record. Amounts such as order_total and order_subtotal and dates such as
    /// order_ordered_on are strings, so any arithmetic or comparison needs an explicit parse with a
    /// chosen culture and format.
    /// </summary>
    public class XtechSaleOrder
    {
        public string customer_firstname { get; set; }
        public string customer_lastname { get; set; }
        public string customer_email { get; set; }
        public string customer_phone { get; set; }
        public string customer_company { get; set; }
        /// <summary>
        /// Typed object, unlike the neighbouring string fields, so these take whatever value the
        /// payload holds, or null, and need a runtime type check before use.
        /// </summary>
        public object customer_default_billing_address { get; set; }
        public object customer_default_shipping_address { get; set; }
        /// <summary>
        /// The flag is held as a string, like customer_active, so checks compare text rather than a
        /// bool.
        /// </summary>
        public string customer_ship_to_bill_address { get; set; }
        public string customer_active { get; set; }
        public string customer_group_id { get; set; }
        public string customer_sex { get; set; }
        public string customer_cpf { get; set; }
        public string customer_birthday { get; set; }
        public string customer_mobile { get; set; }
        public string customer_cnpj { get; set; }
        public string customer_company_alt { get; set; }
        public string customer_company_registration { get; set; }
        public string customer_company_registration_alt { get; set; }
        public string customer_job { get; set; }
        public string customer_company_description { get; set; }
        public string customer_facebook_uid { get; set; }
        public string customer_additionals { get; set; }
        public string customer_payment_method_info { get; set; }
        public string ship_company { get; set; }
        public string ship_firstname { get; set; }
        public string ship_lastname { get; set; }
        public string ship_email { get; set; }
        public string ship_phone { get; set; }
        public string ship_address1 { get; set; }
        public string ship_address2 { get; set; }
        public string ship_anumber { get; set; }
        public string ship_district { get; set; }
        public string ship_city { get; set; }
        public string ship_zip { get; set; }
        public string ship_zone_id { get; set; }
        public string ship_zone { get; set; }
        public string ship_country_id { get; set; }
        public string ship_country { get; set; }
        public string ship_country_code { get; set; }
        public string ship_reference { get; set; }
        public string ship_extra { get; set; }
        /// <summary>
        /// order_id and order_order_number are separate keys, both strings; code matching orders
        /// must pick one consistently.
        /// </summary>
        public string order_id { get; set; }
        public string order_order_number { get; set; }
        public string order_customer_id { get; set; }
        public string order_status { get; set; }
        public string order_ordered_on { get; set; }
        public string order_shipped_on { get; set; }
        public string order_tax { get; set; }
        public string order_total { get; set; }
        public string order_subtotal { get; set; }
        public string order_gift_card_discount { get; set; }
        public string order_coupon_discount { get; set; }
        public string order_payment_discount { get; set; }
        public string order_look_discount { get; set; }
        public string order_shipping { get; set; }
        public string order_shipping_notes { get; set; }
        public string order_shipping_method { get; set; }
        /// <summary>
        /// Typed object, so notes may arrive as text, a structure or null; inspect the runtime type
        /// before reading.
        /// </summary>
        public object order_notes { get; set; }
        public string order_payment_info { get; set; }
        public string order_referral { get; set; }
        public string order_company { get; set; }
        public string order_firstname { get; set; }
        public string order_lastname { get; set; }
        public string order_phone { get; set; }
        public string order_email { get; set; }
        public string order_history { get; set; }
        /// <summary>
        /// The same tracking value is also carried in XtechSaleOrderStatusOrder.tracking_number
        /// when a status body is built.
        /// </summary>
        public string order_tracking_number { get; set; }
        public string order_delivery_time { get; set; }
        public string order_production_time { get; set; }
        public string order_days_until_shipped { get; set; }
        public string order_approved_on { get; set; }
        /// <summary>
        /// Matches nota_fiscal in XtechSaleOrderStatusOrder; both are plain strings.
        /// </summary>
        public string order_nota_fiscal { get; set; }
        public string order_shipping_method_alt { get; set; }
        public string order_extra { get; set; }
        public string order_payment_type { get; set; }
        public string order_delivering_on { get; set; }
        public string order_payment_id { get; set; }
        public string order_ship_address_id { get; set; }
        public string order_bill_address_id { get; set; }
        public string order_payment_options { get; set; }
        public string order_currency { get; set; }
        public string order_coupon_ids { get; set; }
        public string order_delivered_on { get; set; }
        public string order_sent_testimonial { get; set; }
        public string order_ip_address { get; set; }
        /// <summary>
        /// Typed object, like order_notes and order_deleted_on, so its shape is not fixed by this
        /// class.
        /// </summary>
        public object order_tracking_check { get; set; }
        public string order_referral_id { get; set; }
        public string order_referral_converted_value { get; set; }
        public string order_referral_info { get; set; }
        public string order_referral_discount { get; set; }
        public string order_campaign_discount { get; set; }
        public string order_referral_confirmation { get; set; }
        public string order_used_device { get; set; }
        public string order_payment_status_check { get; set; }
        public string order_external_info { get; set; }
        public string order_company_alt { get; set; }
        public string order_company_registration { get; set; }
        public string order_company_registration_alt { get; set; }
        /// <summary>
        /// Typed object, so a deletion marker can be null or any value; test for null before
        /// treating it as a date.
        /// </summary>
        public object order_deleted_on { get; set; }
        public string order_user_agent { get; set; }
        /// <summary>
        /// Line items of the order. The list is null if the key is absent, so check it before
        /// iterating.
        /// </summary>
        public List<XtechOrderItems> order_contents { get; set; }
    }

    /// <summary>
    /// Payment block with four string fields. The value, received and change fields are text and
    /// need parsing before any arithmetic.
    /// </summary>
    public class XtechOrderPayment
    {
        public string manual { get; set; }
        public string value { get; set; }
        public string received { get; set; }
        public string change { get; set; }
    }

    /// <summary>
    /// One order line. Quantities and prices are strings, including original_quantity and
    /// base_price alongside quantity and price. current_category is the only bool in the class.
    /// </summary>
    public class XtechOrderItems
    {
        public string id { get; set; }
        public string sku { get; set; }
        public string name { get; set; }
        public string slug { get; set; }
        public string price { get; set; }
        public string saleprice { get; set; }
        public string free_shipping { get; set; }
        public string shippable { get; set; }
        public string taxable { get; set; }
        public string fixed_quantity { get; set; }
        public string weight { get; set; }
        public string track_stock { get; set; }
        public string quantity { get; set; }
        public string enabled { get; set; }
        public string site_id { get; set; }
        public string video { get; set; }
        public string height { get; set; }
        public string width { get; set; }
        public string depth { get; set; }
        public string factory_price { get; set; }
        public string installments { get; set; }
        public string stared { get; set; }
        public string variant_details { get; set; }
        public string subscription_days { get; set; }
        public string subscription_period { get; set; }
        public string subscription_trial { get; set; }
        public string lookable { get; set; }
        public string reduction_type { get; set; }
        public string reduction_amount { get; set; }
        public string processing_days { get; set; }
        public string rating { get; set; }
        public string ncm_code { get; set; }
        public string gtin_code { get; set; }
        public string product_main_category { get; set; }
        /// <summary>
        /// look_products and file_list are lists of object, so their entries are untyped;
        /// available_options is a list of strings.
        /// </summary>
        public List<object> look_products { get; set; }
        public List<string> available_options { get; set; }
        public string product_main_category_text { get; set; }
        public bool current_category { get; set; }
        /// <summary>
        /// variants is typed object while variant is a string, so the two can hold differently
        /// shaped data.
        /// </summary>
        public object variants { get; set; }
        public string base_price { get; set; }
        public string original_quantity { get; set; }
        public string all_categories { get; set; }
        public List<object> file_list { get; set; }
        public string variant { get; set; }
        /// <summary>
        /// Grid values of the line. Only Tamanho and Cores have slots here, so any other option key
        /// has nowhere to land.
        /// </summary>
        public XtechOrderItemGridOptions options { get; set; }
    }

    public class XtechOrderItemGridOptions
    {
        public string Tamanho { get; set; }
        public string Cores { get; set; }
    }

    /// <summary>
    /// Status update body. The fields sit under a single order key, so the payload is nested one
    /// level.
    /// </summary>
    public class XtechSaleOrderStatus
    {
        public XtechSaleOrderStatusOrder order { get; set; }
    }

    /// <summary>
    /// Order id, status, nota_fiscal and tracking_number, all as strings; unset members stay null.
    /// </summary>
    public class XtechSaleOrderStatusOrder
    {
        public string id { get; set; }
        public string status { get; set; }
        public string nota_fiscal { get; set; }
        public string tracking_number { get; set; }
    }
}
