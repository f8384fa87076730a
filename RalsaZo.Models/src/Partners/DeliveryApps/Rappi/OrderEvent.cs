/*
 * Rappi order shapes: OrderEvent names an event and its time, Order wraps an OrderDetail with
 * customer and store, and further classes describe prices, option groups, item on and off switches
 * and cancellation reasons. OrderDetail keeps delivery and payment methods as raw strings in
 * backing fields and lays enum views over the same fields, so the string and enum forms always
 * agree.
 */
using RalsaZo.Models.Common;
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.DeliveryApps.Rappi
{
    [IgnoreAngularGenerator]
    public class OrderEvent
    {
        /// <summary>
        /// event is a C# keyword, so the property is named _event and mapped back to the JSON key
        /// "event".
        /// </summary>
        [Newtonsoft.Json.JsonProperty("event")]
        public string _event { get; set; }
        public DateTime event_time { get; set; }
    }

    /// <summary>
    /// This Order, like Price below, shares its name with a class in the OpenDelivery namespace, so
    /// code using both namespaces must qualify the type.
    /// </summary>
    [IgnoreAngularGenerator]
    public class Order : RappiErrorBase
    {
        public OrderDetail order_detail { get; set; }
        public CustomerOrder customer { get; set; }
        public StoreOrder store { get; set; }
    }

    [IgnoreAngularGenerator]
    public class OrderDetail
    {
        /// <summary>
        /// Each field is the single store behind both the string and the enum property for its
        /// method.
        /// </summary>
        private string _delivery_method;
        private string _payment_method;

        public string order_id { get; set; }
        /// <summary>
        /// No check ties cooking_time to min_cooking_time or max_cooking_time.
        /// </summary>
        public int cooking_time { get; set; }

        public int min_cooking_time { get; set; }

        public int max_cooking_time { get; set; }

        public DateTime created_at { get; set; }
        public string delivery_method { get => _delivery_method; set =>_delivery_method = value; }
        /// <summary>
        /// Kept out of JSON; the getter parses _delivery_method through
        /// DeliveryMethodExtension.FromString with DeliveryMethod.unknown as its first argument,
        /// and the setter writes the enum name back, so setting DeliveryMethodEnum changes
        /// delivery_method too.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public DeliveryMethod DeliveryMethodEnum { get => DeliveryMethodExtension.FromString(DeliveryMethod.unknown, _delivery_method); set => _delivery_method = value.ToString(); }
        public string payment_method { get => _payment_method; set => _payment_method = value; }
        /// <summary>
        /// The same pairing for payment: the enum view reads and writes _payment_method, passing
        /// PaymentMethod.unknown to PaymentMethodExtension.FromString.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public PaymentMethod PaymentMethodEnum { get => PaymentMethodExtension.FromString(PaymentMethod.unknown, _payment_method); set => _payment_method = value.ToString(); }
        public BillingInformation billing_information { get; set; }
        public DeliveryInformation delivery_information { get; set; }
        public Total totals { get; set; }
        public List<ItemOrder> items { get; set; }
        public DeliveryDiscount delivery_discount { get; set; }
    }

    [IgnoreAngularGenerator]
    public class DeliveryDiscount
    {
        public decimal total_percentage_discount { get; set; }
        public decimal total_value_discount { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Charge
    {
        public decimal shipping { get; set; }
        public decimal service_fee { get; set; }

    }

    [IgnoreAngularGenerator]
    public class OtherTotals
    {
        public decimal tip { get; set; }
        public decimal total_rappi_pay { get; set; }
        public decimal total_rappi_credits { get; set; }
    }

    [IgnoreAngularGenerator]
    public class StoreOrder
    {
        public string internal_id { get; set; }
        public string external_id { get; set; }
        public string name { get; set; }

    }

    [IgnoreAngularGenerator]
    public class OptionGroup
    {
        public string id { get; set; }
        public string code { get; set; }
        public string name { get; set; }
        public string availability { get; set; }
        public int sequence { get; set; }
        public int minQuantity { get; set; }
        public int maxQuantity { get; set; }
        public string externalCode { get; set; }
        public List<Option> options { get; set; }

    }

    [IgnoreAngularGenerator]
    public class Price
    {
        public decimal value { get; set; }
        public DateTime validFrom { get; set; }
        public bool promotional { get; set; }
        /// <summary>
        /// originalValue is nullable, so an absent original price stays null instead of 0.
        /// </summary>
        public decimal? originalValue { get; set; }

    }

    [IgnoreAngularGenerator]
    public class Items
    {
        /// <summary>
        /// turn_on and turn_off are separate id lists; an id present in both is not rejected here.
        /// </summary>
        public List<string> turn_on { get; set; }
        public List<string> turn_off { get; set; }
    }

    [IgnoreAngularGenerator]
    public class ItemsTurn
    {
        public string store_integration_id { get; set; }
        public Items items { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Reason
    {
        public string reason { get; set; }
        public string cancel_type { get; set; }
        /// <summary>
        /// Items can be listed by id, by sku, or both; either array stays null when omitted.
        /// </summary>
        public string[] items_ids { get; set; }
        public string[] items_sku { get; set; }
    }
}
