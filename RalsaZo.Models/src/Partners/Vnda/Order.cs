/*
 * Shapes for a store order as the partner returns it. Order holds buyer, address, payment and
 * shipping data, with nested Emails, Extra and Item objects, while TrackingCode and Package
 * describe shipment tracking and packages separately. Item reuses the Properties class declared
 * beside Product, so a line item can carry up to three named properties. The classes only hold
 * values; nothing here computes totals or checks that they add up.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Vnda
{
    public class Order
    {
        public int id { get; set; }
        public string code { get; set; }
        public string token { get; set; }
        public string status { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string email { get; set; }
        public string cpf { get; set; }
        public string zip { get; set; }
        public string street_name { get; set; }
        public string street_number { get; set; }
        /// <summary>
        /// complement and the other object-typed fields accept whatever value is assigned, so
        /// callers must test the runtime type before reading them as text or dates.
        /// </summary>
        public object complement { get; set; }
        public string neighborhood { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public int client_id { get; set; }
        public object client_tags { get; set; }
        public bool slip { get; set; }
        public string payment_method { get; set; }
        public string delivery_company { get; set; }
        public string cotation_id { get; set; }
        /// <summary>
        /// taxes, subtotal, discount_price and rebate_discount are int and hold whole numbers only,
        /// while total and shipping_price are float, so summing them mixes integer and
        /// floating-point arithmetic.
        /// </summary>
        public int taxes { get; set; }
        public int subtotal { get; set; }
        public int discount_price { get; set; }
        public float total { get; set; }
        /// <summary>
        /// The three timestamps typed as DateTime are not nullable and default to DateTime.MinValue
        /// when never set. Later lifecycle times such as canceled_at and delivered_at are object
        /// and may stay null.
        /// </summary>
        public DateTime updated_at { get; set; }
        public DateTime received_at { get; set; }
        public DateTime confirmed_at { get; set; }
        public object canceled_at { get; set; }
        public object shipped_at { get; set; }
        public object shipping_tracked_at { get; set; }
        public object delivered_at { get; set; }
        public Emails emails { get; set; }
        public int installments { get; set; }
        public object payment_authorization_code { get; set; }
        public string payment_arp { get; set; }
        public object payment_nsu { get; set; }
        public object payment_tid { get; set; }
        public string payment_gateway { get; set; }
        public string phone_area { get; set; }
        public string phone { get; set; }
        public object cellphone_area { get; set; }
        public object cellphone { get; set; }
        public Extra extra { get; set; }
        /// <summary>
        /// tracking_code_list is a list of strings while tracking_code is an object, so the same
        /// order can expose tracking data in two shapes.
        /// </summary>
        public List<string> tracking_code_list { get; set; }
        public object paid_at { get; set; }
        public object coupon_code { get; set; }
        public string channel { get; set; }
        public List<Item> items { get; set; }
        public object[] extra_fields { get; set; }
        public object[] discounts { get; set; }
        public int rebate_discount { get; set; }
        public ShippingAddress shipping_address { get; set; }
        public object birthdate { get; set; }
        public string shipping_method { get; set; }
        public string shipping_label { get; set; }
        public float shipping_price { get; set; }
        public object tracking_code { get; set; }
        public int delivery_days { get; set; }
    }

    /// <summary>
    /// Every send time is object, so each may be null or any value.
    /// </summary>
    public class Emails
    {
        public object received_sent_at { get; set; }
        public object confirmed_sent_at { get; set; }
        public object shipped_sent_at { get; set; }
        public object delivered_sent_at { get; set; }
        public object canceled_sent_at { get; set; }
    }

    public class Extra
    {
        /// <summary>
        /// C# identifiers may contain these accented letters. handling_days beside it is a string,
        /// not a number, so any arithmetic on it needs a parse first.
        /// </summary>
        public string Observações { get; set; }
        public string handling_days { get; set; }
    }

    /// <summary>
    /// One order line. price, original_price and total are int like the order sums, weight is
    /// float, and the dimensions are int.
    /// </summary>
    public class Item
    {
        public int id { get; set; }
        public string reference { get; set; }
        public string product_name { get; set; }
        public string sku { get; set; }
        public string variant_name { get; set; }
        public int quantity { get; set; }
        public int price { get; set; }
        public int original_price { get; set; }
        public int total { get; set; }
        public float weight { get; set; }
        public int width { get; set; }
        public int height { get; set; }
        public int length { get; set; }
        public ExtraInfo extra_info { get; set; }
        public string seller { get; set; }
        public Properties properties { get; set; }
        public List<object> customizations { get; set; }
        public string picture_url { get; set; }
    }

    public class TrackingCode
    {
        /// <summary>
        /// Starts id, tracking_code and tracked_at as null, so a new instance has no identifier or
        /// tracked time until they are assigned. code, company and url also start null, as strings
        /// do by default.
        /// </summary>
        public TrackingCode()
        {
            this.id = null;
            this.tracking_code = null;
            this.tracked_at = null;
        }
        public int? id { get; set; }
        public string tracking_code { get; set; }
        public DateTime? tracked_at { get; set; }
        public string code { get; set; }
        public string company { get; set; }
        public string url { get; set; }
    }
    public class ExtraInfo
    {
    }

    /// <summary>
    /// Package timestamps are non-nullable DateTime, so an unshipped or undelivered package still
    /// reports DateTime.MinValue for those fields rather than null.
    /// </summary>
    public class Package
    {
        public string actual_shipping_method { get; set; }
        public string code { get; set; }
        public DateTime delivered_at { get; set; }
        public DateTime delivered_email_sent_at { get; set; }
        public int delivery_days { get; set; }
        public string delivery_type { get; set; }
        public int delivery_work_days { get; set; }
        public string fulfillment_status { get; set; }
        public bool integrated { get; set; }
        public bool invoiced { get; set; }
        public string label { get; set; }
        public PackageProperties properties { get; set; }
        public int quoted_shipping_price { get; set; }
        public DateTime shipped_at { get; set; }
        public DateTime shipped_email_sent_at { get; set; }
        public string shipping_label { get; set; }
        public string shipping_name { get; set; }
        public int shipping_price { get; set; }
        public int total { get; set; }
        public DateTime tracked_at { get; set; }
        public string tracking_code { get; set; }
    }

    public class PackageProperties
    {
    }
}
