/*
 * Holds an OpenDelivery order as received: identity and timing, the merchant, item lines, extra
 * fees, discounts, summed totals, the payment split, the customer, and delivery or takeout
 * details. The classes only carry values; nothing here computes totals or checks that orderAmount
 * equals item price plus fees minus discount.
 */
using RalsaZo.Models.Common;
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.DeliveryApps.OpenDelivery
{
    [IgnoreAngularGenerator]
    public class Order
    {
        public string id { get; set; }
        public string type { get; set; }
        public string displayId { get; set; }
        /// <summary>
        /// createdAt is typed DateTime while preparationStartDateTime stays a string, so only the
        /// former is parsed into a date on deserialization.
        /// </summary>
        public DateTime createdAt { get; set; }
        public string orderTiming { get; set; }
        public string preparationStartDateTime { get; set; }
        public Merchant merchant { get; set; }
        public List<ItemOrder> items { get; set; }
        public List<Otherfee> otherFees { get; set; }
        public List<DiscountOrder> discounts { get; set; }
        public Total total { get; set; }
        public Payments payments { get; set; }
        public Customer customer { get; set; }
        /// <summary>
        /// delivery and takeout are separate references; nothing stops both or neither from being
        /// set, so readers should test each for null.
        /// </summary>
        public Delivery delivery { get; set; }
        public TakeOut takeout { get; set; }
        public string extraInfo { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Merchant
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Total
    {
        /// <summary>
        /// Each total has its own value and currency type, all with the same shape, so they cannot
        /// be swapped without copying.
        /// </summary>
        public ItemsPrice itemsPrice { get; set; }
        public OtherFees otherFees { get; set; }
        public Discount discount { get; set; }
        public OrderAmount orderAmount { get; set; }
    }

    [IgnoreAngularGenerator]
    public class ItemsPrice
    {
        public decimal value { get; set; }
        public string currency { get; set; }
    }

    [IgnoreAngularGenerator]
    public class OtherFees
    {
        public decimal value { get; set; }
        public string currency { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Discount
    {
        public decimal value { get; set; }
        public string currency { get; set; }
    }

    [IgnoreAngularGenerator]
    public class OrderAmount
    {
        public decimal value { get; set; }
        public string currency { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Payments
    {
        /// <summary>
        /// prepaid and pending are independent decimals; no rule here ties their sum to
        /// total.orderAmount.
        /// </summary>
        public decimal prepaid { get; set; }
        public decimal pending { get; set; }
        public List<Method> methods { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Phone
    {
        public string number { get; set; }
        public string extension { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Delivery
    {
        public string deliveredBy { get; set; }
        public DeliveryAddress deliveryAddress { get; set; }
        /// <summary>
        /// Both delivery times are non-nullable, so if the payload omits one it reads
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime estimatedDeliveryDateTime { get; set; }
        public DateTime deliveryDateTime { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Coordinates
    {
        /// <summary>
        /// As in the catalogue classes, float coordinates carry only about seven significant
        /// digits.
        /// </summary>
        public float latitude { get; set; }
        public float longitude { get; set; }
    }

    [IgnoreAngularGenerator]
    public class TakeOut
    {
        public string mode { get; set; }
        /// <summary>
        /// takeoutDateTime is non-nullable as well and defaults to DateTime.MinValue when absent.
        /// </summary>
        public DateTime takeoutDateTime { get; set; }
    }

    [IgnoreAngularGenerator]
    public class UnitPrice
    {
        public decimal value { get; set; }
        public string currency { get; set; }
    }

    [IgnoreAngularGenerator]
    public class OptionsPrice
    {
        public decimal value { get; set; }
        public string currency { get; set; }
    }

    [IgnoreAngularGenerator]
    public class TotalPrice
    {
        public decimal value { get; set; }
        public string currency { get; set; }
    }

    [IgnoreAngularGenerator]
    public class PriceOtherFee
    {
        public decimal value { get; set; }
        public string currency { get; set; }
    }

    [IgnoreAngularGenerator]
    public class DiscountOrder
    {
        public Amount amount { get; set; }
        /// <summary>
        /// target and targetId are free strings; no allowed values are checked here.
        /// </summary>
        public string target { get; set; }
        public string targetId { get; set; }
        /// <summary>
        /// Lists named amounts; nothing here checks that they add up to the discount amount above.
        /// </summary>
        public List<SponsorShipValue> sponsorshipValues { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Amount
    {
        public decimal value { get; set; }
        public string currency { get; set; }
    }

    [IgnoreAngularGenerator]
    public class SponsorShipValue
    {
        public string name { get; set; }
        public Amount amount { get; set; }
    }
}
