/*
 * Defines the Uber Eats payload shapes for order payments, webhook notifications, and the bodies
 * used to accept, update, cancel or reject an order. Payment groups Charges, Accounting and
 * promotions. Charges gives each amount its own Total, and Accounting reaches tax amounts through
 * Taxremittance, Tax1, Uber and Value. OrderWebhook carries an event plus a Meta that points at
 * the affected resource. Reason and Quantity describe rejection details and permitted counts.
 */
using RalsaZo.Models.Common;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.DeliveryApps.UberEats
{
    [IgnoreAngularGenerator]
    public class Payment
    {
        public Charges charges { get; set; }
        public Accounting accounting { get; set; }
        /// <summary>
        /// PromotionRoot wraps the list, so the promotions sit one level deeper, at
        /// promotions.promotions.
        /// </summary>
        public PromotionRoot promotions { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Charges
    {
        public Total total { get; set; }
        public Total tip { get; set; }
        public Total sub_total { get; set; }
        public Total tax { get; set; }
        public Total total_fee { get; set; }
        public Total cash_amount_due { get; set; }
        public Total total_promo_applied { get; set; }
        public Total sub_total_promo_applied { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Accounting
    {
        public Taxremittance taxRemittance { get; set; }
    }

    [IgnoreAngularGenerator]
    public class PromotionRoot
    {
        public List<Promotion> promotions { get; set; }
    }

    [IgnoreAngularGenerator]
    public class DiscountItem
    {
        public string external_id { get; set; }
        public int discounted_quantity { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Taxremittance
    {
        public Tax1 tax { get; set; }
        /// <summary>
        /// These three fees are typed as object, so they accept any JSON shape without a dedicated
        /// class.
        /// </summary>
        public object totalFeeTax { get; set; }
        public object deliveryFeeTax { get; set; }
        public object smallOrderFeeTax { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Tax1
    {
        /// <summary>
        /// An array, so several Uber tax entries can appear, each wrapping one Value.
        /// </summary>
        public Uber[] uber { get; set; }
        public object restaurant { get; set; }
        public object courier { get; set; }
        public object eater { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Uber
    {
        public Value value { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Value
    {
        /// <summary>
        /// Held as an int, so amount is a whole number. formattedAmount carries the display text
        /// separately.
        /// </summary>
        public int amount { get; set; }
        public string currencyCode { get; set; }
        public string formattedAmount { get; set; }
    }

    [IgnoreAngularGenerator]
    public class OrderWebhook
    {
        public string event_type { get; set; }
        public string event_id { get; set; }
        /// <summary>
        /// event_time is an int, so its value must fit in 32 bits.
        /// </summary>
        public int event_time { get; set; }
        public Meta meta { get; set; }
        public string resource_href { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Meta
    {
        public string resource_id { get; set; }
        public string status { get; set; }
        public string user_id { get; set; }
    }

    [IgnoreAngularGenerator]
    public class OrderAccept
    {
        public string reason { get; set; }

    }
    [IgnoreAngularGenerator]
    public class OrderStatus
    {
        public string status { get; set; }

    }
    [IgnoreAngularGenerator]
    public class OrderCancel
    {
        public string reason { get; set; }
        public string details { get; set; }
        /// <summary>
        /// cancelling_party is free text, and no enum restricts it here.
        /// </summary>
        public string cancelling_party { get; set; }
    }
    [IgnoreAngularGenerator]
    public class Reason
    {
        public string explanation { get; set; }
        public string code { get; set; }
        /// <summary>
        /// Both item lists are arrays that stay null when nothing sets them.
        /// </summary>
        public string[] out_of_stock_items { get; set; }
        public string[] invalid_items { get; set; }
    }
    [IgnoreAngularGenerator]
    public class Quantity
    {
        /// <summary>
        /// Both bounds are plain ints, so a bound that is not set reads as 0.
        /// </summary>
        public int max_permitted { get; set; }
        public int min_permitted { get; set; }
    }


}
