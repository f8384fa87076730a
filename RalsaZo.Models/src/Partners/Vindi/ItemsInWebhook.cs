/*
 * Shapes for billing-service JSON objects found inside webhook payloads and API responses.
 * Property names are snake_case as written and no attribute renames them, so they must match the
 * JSON keys. The types reference each other and entity types such as Bill, Customer and
 * Subscription, so one payload can form a tree: a Usage holds its ProductItem, which holds its
 * Product and PricingSchema. Every numeric field except GatewayResponseFields.transaction_id is
 * nullable, so a missing key reads as null rather than zero.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Vindi
{
    /// <summary>
    /// Embeds the full Product, PricingSchema and Discount objects rather than their ids; the same
    /// type also appears nested inside Usage.
    /// </summary>
    public class ProductItem
    {
        public int? id { get; set; }
        public string status { get; set; }
        public int? uses { get; set; }
        public int? cycles { get; set; }
        public int? quantity { get; set; }
        /// <summary>
        /// Timestamps are kept as unparsed strings, unlike WebhookEvent.created_at, so any text in
        /// the JSON is accepted; the *_at fields in the other types here behave the same.
        /// </summary>
        public string created_at { get; set; }
        public string updated_at { get; set; }
        public Product product { get; set; }
        public PricingSchema pricing_schema { get; set; }
        public List<Discount> discounts { get; set; }
    }

    /// <summary>
    /// Shared by ProductItem and BillItem; prices are decimal?, so a value such as 19.90 keeps its
    /// exact decimal digits instead of a binary approximation.
    /// </summary>
    public class PricingSchema
    {
        public int? id { get; set; }
        public string short_format { get; set; }
        public decimal? price { get; set; }
        public decimal? minimum_price { get; set; }
        public string schema_type { get; set; }
        /// <summary>
        /// Each range is bounded by start_quantity and end_quantity and has its own price and
        /// overage_price; any of these can be null.
        /// </summary>
        public List<PricingRange> pricing_ranges { get; set; }
        public string created_at { get; set; }
    }

    public class PricingRange
    {
        /// <summary>
        /// This id is a string, as is Error.id, while every other id in this file is int?.
        /// </summary>
        public string id { get; set; }
        public int? start_quantity { get; set; }
        public int? end_quantity { get; set; }
        public decimal? price { get; set; }
        public decimal? overage_price { get; set; }
    }

    public class PaymentCondition
    {
        /// <summary>
        /// Fee values are int? and hold only whole numbers, unlike the decimal? amounts in Charge
        /// and Movement; each value is paired with a *_type string.
        /// </summary>
        public int? penalty_fee_value { get; set; }
        public string penalty_fee_type { get; set; }
        public int? daily_fee_value { get; set; }
        public string daily_fee_type { get; set; }
        public int? after_due_days { get; set; }
        public List<PaymentConditionDiscounts> payment_condition_discounts { get; set; }
    }

    public class PaymentConditionDiscounts
    {
        public int? value { get; set; }
        /// <summary>
        /// value_type is numeric here, while the fee types above are strings.
        /// </summary>
        public int? value_type { get; set; }
        public int? days_before_due { get; set; }
    }

    public class BillItem
    {
        public int? product_id { get; set; }
        public string product_code { get; set; }
        public decimal? amount { get; set; }
        public string description { get; set; }
        public int? quantity { get; set; }
        public PricingSchema pricing_schema { get; set; }
    }

    public class Charge
    {
        public int? id { get; set; }
        public decimal? amount { get; set; }
        public string status { get; set; }
        public string due_at { get; set; }
        public string paid_at { get; set; }
        public int? installments { get; set; }
        public int? attempt_count { get; set; }
        public string next_attempt { get; set; }
        public string print_url { get; set; }
        public string created_at { get; set; }
        public string updated_at { get; set; }
        /// <summary>
        /// Charge embeds full Transaction, PaymentMethod, Bill and Customer objects; Usage and
        /// Movement embed a Bill the same way, so one payload can carry a bill nested under several
        /// parents.
        /// </summary>
        public Transaction last_transaction { get; set; }
        public PaymentMethod payment_method { get; set; }
        public Bill bill { get; set; }
        public Customer customer { get; set; }
    }

    public class Gateway
    {
        public int? id { get; set; }
        public string connector { get; set; }
    }


    public class GatewayResponseFields
    {
        public string qrcode_path { get; set; }
        public string qrcode_original_path { get; set; }
        public string print_url { get; set; }
        public string token_transaction { get; set; }
        /// <summary>
        /// The only non-nullable number in this file: a missing key leaves 0, and an explicit JSON
        /// null fails deserialization instead of yielding null.
        /// </summary>
        public int transaction_id { get; set; }
    }

    public class Period
    {
        public int? id { get; set; }
        public string billing_at { get; set; }
        public int? cycle { get; set; }
        public string start_at { get; set; }
        public string end_at { get; set; }
        public int? duration { get; set; }
        public Customer customer { get; set; }
        public Subscription subscription { get; set; }
        /// <summary>
        /// Usages for the period; each Usage links back to its ProductItem and Bill.
        /// </summary>
        public List<Usage> usages { get; set; }
        public string created_at { get; set; }
        public string updated_at { get; set; }
    }

    public class Usage
    {
        public int? id { get; set; }
        public int? quantity { get; set; }
        public string description { get; set; }
        public string created_at { get; set; }
        public ProductItem product_item { get; set; }
        public Bill bill { get; set; }
    }

    public class Movement
    {
        public int? id { get; set; }
        public decimal? amount { get; set; }
        public string movement_type { get; set; }
        public string description { get; set; }
        public Bill bill { get; set; }
    }

    public class NotificationItem
    {
        public int? id { get; set; }
        public string item_type { get; set; }
        /// <summary>
        /// item_id is paired with the item_type string, not with a typed reference.
        /// </summary>
        public int? item_id { get; set; }
    }

    public class ImportBatch
    {
        public int? id { get; set; }
        public string status { get; set; }
        /// <summary>
        /// Size and fingerprint are typed as numbers; a non-numeric string for either of them
        /// fails deserialization.
        /// </summary>
        public string batch_file_name { get; set; }
        public int? batch_file_size { get; set; }
        public int? batch_fingerprint { get; set; }
        public string url { get; set; }
        public string created_at { get; set; }
        public string updated_at { get; set; }
        public PaymentMethod payment_method { get; set; }
    }

    public class Merchant
    {
        public int? id { get; set; }
        public string name { get; set; }
        public string company_name { get; set; }
        public string registry_code { get; set; }
        public string email { get; set; }
        public string status { get; set; }
    }

    public class MerchantUser
    {
        public int? id { get; set; }
        public string status { get; set; }
        public string last_sign_in_at { get; set; }
        public User user { get; set; }
        public Role role { get; set; }
    }

    public class Role
    {
        public int? id { get; set; }
        public string name { get; set; }
        public string base_role { get; set; }
    }

    public class Error
    {
        public string id { get; set; }
        public string parameter { get; set; }
        public string message { get; set; }
    }
}
