/*
 * Models a full order. Order links delivery, merchant, customer, items, totals, payments, fees,
 * benefits, schedule and indoor data, and extends BaseModel for its Error slot. The other classes
 * are the nested parts, from delivery modes and payment methods to benefit sponsorships. Several
 * flag-like values, such as isTest and prepaid, are strings, so reading them means comparing or
 * parsing text.
 */
using System;
using System.Collections.Generic;
namespace RalsaZo.Models.Partners.DeliveryApps.IFood
{
    [Common.IgnoreAngularGenerator()]
    public class Order : BaseModel
    {
        public string id { get; set; }
        public Delivery delivery { get; set; }
        public string orderType { get; set; }
        public string orderTiming { get; set; }
        public System.DateTime createdAt { get; set; }
        public string preparationStartDateTime { get; set; }
        /// <summary>
        /// A string, not a bool, so an absent flag is null rather than false.
        /// </summary>
        public string isTest { get; set; }
        public Merchant merchant { get; set; }
        public Customer customer { get; set; }
        public List<OrderItem> items { get; set; }
        public string salesChannel { get; set; }
        public Total total { get; set; }
        /// <summary>
        /// A single Payment, not a list; the list of methods lives inside it.
        /// </summary>
        public Payment payments { get; set; }
        public List<AdditionalFees> additionalFees { get; set; }
        public List<Benefits> benefits { get; set; }
        /// <summary>
        /// Typed as Schedule from this file, not the Scheduled class that has the same two dates.
        /// </summary>
        public Schedule schedule { get; set; }
        public Indoor indoor { get; set; }
    }
    [Common.IgnoreAngularGenerator()]
    public class Schedule
    {
        public DateTime deliveryDateTimeStart { get; set; }
        public DateTime deliveryDateTimeEnd { get; set; }
    }
    [Common.IgnoreAngularGenerator()]
    public class Toltal
    {
        public double subTotal { get; set; }
        public double deliveryFee { get; set; }
        public double benefits { get; set; }
        public double orderAmount { get; set; }
        public double additionalFees { get; set; }
    }
    [Common.IgnoreAngularGenerator()]
    public class Localizer
    {
        public long Id { get; set; }
    }
    [Common.IgnoreAngularGenerator()]
    public class Phone
    {
        public string phone { get; set; }
        public string number { get; set; }
        public string localizer { get; set; }
        /// <summary>
        /// Non-nullable DateTime, so an unset expiration reads as DateTime.MinValue, which compares
        /// as earlier than any real time.
        /// </summary>
        public DateTime localizerExpiration { get; set; }
    }
    [Common.IgnoreAngularGenerator()]
    public class Delivery
    {
        public string mode { get; set; }
        public string deliveredBy { get; set; }
        public DateTime deliveryDateTime { get; set; }
        public string observations { get; set; }
        public DeliveryAddress deliveryAddress { get; set; }
    }
    [Common.IgnoreAngularGenerator()]
    public class Coordinates
    {
        /// <summary>
        /// Latitude and longitude are strings. Parsing them as numbers depends on the current
        /// culture's decimal separator unless an invariant culture is given.
        /// </summary>
        public string latitude { get; set; }
        public string longitude { get; set; }
    }
    [Common.IgnoreAngularGenerator()]
    public class takeout
    {
        public string mode { get; set; }
        public System.DateTime takeoutDateTime { get; set; }
        public string observations { get; set; }
    }
    [Common.IgnoreAngularGenerator()]
    public class Indoor
    {
        public string mode { get; set; }
        public string table { get; set; }
        public DateTime deliveryDateTime { get; set; }
        public string observations { get; set; }
    }
    [Common.IgnoreAngularGenerator()]
    public class Payment
    {
        public string prepaid { get; set; }
        /// <summary>
        /// pending is a double, while the benefit values below are decimal, so mixing them needs
        /// explicit casts.
        /// </summary>
        public double pending { get; set; }
        public List<PaymentMethod> methods { get; set; }
    }
    [Common.IgnoreAngularGenerator()]
    public class Cash
    {
        public string changeFor { get; set; }
    }
    [Common.IgnoreAngularGenerator()]
    public class Card
    {
        public string brand { get; set; }
    }
    [Common.IgnoreAngularGenerator()]
    public class Picking
    {
        public string picker { get; set; }
        public string replacementOptions { get; set; }
    }
    [Common.IgnoreAngularGenerator()]
    public class Benefits
    {
        public string target { get; set; }
        public string targetId { get; set; }
        /// <summary>
        /// decimal, as is SponsorshipValues.value. The sponsorship entries are separate amounts
        /// beside value, and nothing here checks that they add up to it.
        /// </summary>
        public decimal value { get; set; }
        public List<SponsorshipValues> sponsorshipValues { get; set; }
    }
    [Common.IgnoreAngularGenerator()]
    public class SponsorshipValues
    {
        public string name { get; set; }
        public decimal value { get; set; }
    }
    [Common.IgnoreAngularGenerator()]
    public class AdditionalFees
    {
        public string type { get; set; }
        /// <summary>
        /// double, unlike the decimal benefit amounts, so summing fees with benefits needs a cast.
        /// </summary>
        public double value { get; set; }
    }
}
