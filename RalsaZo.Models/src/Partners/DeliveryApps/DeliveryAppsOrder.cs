/*
 * Plain data classes hold one delivery-app order: who placed it, where it goes, what was bought,
 * and how it was paid or discounted. They also hold the status and event records that track the
 * order afterwards. DeliveryAppsOrder owns its customer, its address with coordinates, and lists
 * of items, vouchers and payments. Each item owns its own list of sub-items.
 * DeliveryAppsOrderStatus and DeliveryAppsOrderEvent carry the shared DeliveryAppsOrderStatusEnum
 * next to a partner status string. No method here computes totals or checks values, so every
 * amount is whatever the code that fills the object sets.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.DeliveryApps
{
    /// <summary>
    /// One order as received from a partner. PartnerID says which delivery app it came from, and
    /// the two external codes hold that app's identifiers for the event and the order.
    /// </summary>
    public class DeliveryAppsOrder
    {
        public string            EventExternalCode  { get; set; }
        public string            OrderExternalCode  { get; set; }
        public PartnersEnum      PartnerID          { get; set; }
        public DateTime          CreatedAt          { get; set; }
        public DeliveryAppsOrderCustomer Customer   { get; set; }
        public DeliveryAppsOrderAddress DeliveryAddress     { get; set; }
        public DeliveryAppsOrderStatusEnum Status   { get; set; }
        public decimal           Discount           { get; set; }
        public decimal           SubTotal           { get; set; }
        public decimal           TotalOrder         { get; set; }
        public List<DeliveryAppsOrderItem> Items        { get; set; }
        public string            Message            { get; set; }
        public string            PositionReference  { get; set; }
        public DeliveryAppsDeliveryEnum DeliveryWay { get; set; }
        public bool              IsScheduled        { get; set; }
        /// <summary>
        /// This is nullable, so an order can carry no scheduled time; nothing in this class ties it
        /// to IsScheduled.
        /// </summary>
        public DateTime?         ScheduledDateTime  { get; set; }
        public bool              IsRead             { get; set; }
        public decimal           DeliveryFee        { get; set; }
        public decimal           AdditionalFees     { get; set; }
        public string            Observations       { get; set; }
        /// <summary>
        /// Voucher and Payment are lists despite their singular names, so an order can carry
        /// several of each.
        /// </summary>
        public List<DeliveryAppsOrderVoucher> Voucher{ get; set; }
        public List<DeliveryAppsOrderPayment> Payment{ get; set; }

        /// <summary>
        /// The three lists start empty, so code can call Add on a new order without null checks
        /// until a setter replaces a list with null. IsRead = false only restates the bool default.
        /// </summary>
        public DeliveryAppsOrder()
        {
            Items   = new List<DeliveryAppsOrderItem>();
            Voucher = new List<DeliveryAppsOrderVoucher>();
            Payment = new List<DeliveryAppsOrderPayment>();
            IsRead  = false;
        }
    }

    public class DeliveryAppsOrderAddress
    {
        public string FormattedAddress { get; set; }
        public string Country          { get; set; }
        public string State            { get; set; }
        public string City             { get; set; }
        /// <summary>
        /// Latitude and longitude are kept as strings, so any numeric use needs parsing by the
        /// caller.
        /// </summary>
        public DeliveryAddressCoordinates Coordinates  { get; set; }
        public string Neighborhood     { get; set; }
        public string StreetName       { get; set; }
        public string StreetNumber     { get; set; }
        public string Complement       { get; set; }
        public string Reference        { get; set; }
        public string PostalCode       { get; set; }
    }

    public class DeliveryAddressCoordinates
    {
        public string Latitude  { get; set; }
        public string Longitude { get; set; }
    }

    public class DeliveryAppsOrderCustomer
    {
        public string CustomerId                { get; set; }
        public string Name                      { get; set; }
        public string TaxPayerIdentificationNumber { get; set; }
        public string Phone                     { get; set; }
        public int OrdersCountOnRestaurant         { get; set; }
    }

    /// <summary>
    /// One status change for an order: Status holds the shared enum value and PartnerStatus is a
    /// separate free string beside it.
    /// </summary>
    public class DeliveryAppsOrderEvent
    {
        public string Id                 { get; set; }
        public string OrderId            { get; set; }
        public DateTime Created          { get; set; }
        public DeliveryAppsOrderStatusEnum Status          { get; set; }
        public string PartnerStatus      { get; set; }
    }

    public class DeliveryAppsOrderItem
    {
        public string OrderItemId                    { get; set; }
        public string OrderItemName                  { get; set; }
        /// <summary>
        /// Quantities are decimal, so fractional amounts such as 0.5 fit, and OrderItemTotalPrice
        /// is stored rather than derived from price times quantity.
        /// </summary>
        public decimal OrderItemQuantity               { get; set; }
        public decimal OrderItemPrice                  { get; set; }
        public string OrderItemObservations          { get; set; }
        public decimal OrderItemTotalPrice             { get; set; }
        public string OrderItemExternalCode          { get; set; }
        public string OrderItemExternalCodePartner   { get; set; }
        public string OrderItemBarCode               { get; set; }
        public bool IsMultiple                       { get; set; }
        public bool IsRequired                       { get; set; }
        public int MinimumQuantity                    { get; set; }
        public int MaximumQuantity                    { get; set; }
        public string EAN { get; set; }
        public string ExternalCode { get; set; }
        public List<DeliveryAppsOrderSubItem> OrderItemSubItems       { get; set; }

        /// <summary>
        /// Sub-items start as an empty list so an item built here never has a null
        /// OrderItemSubItems.
        /// </summary>
        public DeliveryAppsOrderItem()
        {
            OrderItemSubItems = new List<DeliveryAppsOrderSubItem>();
        }
    }
    /// <summary>
    /// Unlike DeliveryAppsOrder, this constructor does not create Items, so Items stays null until
    /// it is assigned.
    /// </summary>
    public class DeliveryAppsOrderStatus
    {
        public string EventExternalCode { get; set; }
        public string OrderExternalCode { get; set; }
        public DateTime CreatedAt { get; set; }
        public PartnersEnum Partner { get; set; }
        public DeliveryAppsOrderStatusEnum Status { get; set; }
        public string PartnerStatus { get; set; }
        public string Detail { get; set; }
        public string RejectionCode { get; set; }
        public string RejectionReason { get; set; }
        public decimal TotalValue { get; set; }
        public List<DeliveryAppsOrderItem> Items { get; set; }

        public DeliveryAppsOrderStatus()
        {
            // CreatedAt defaults to local machine time at construction; to record a
            // partner-supplied time, assign it after creating the object.
            CreatedAt = DateTime.Now;
        }
    }

    /// <summary>
    /// Sub-items have no child list, so nesting stops at item and sub-item. GroupId is an int while
    /// the item ids are strings.
    /// </summary>
    public class DeliveryAppsOrderSubItem
    {
        public int            GroupId                        { get; set; }
        public string         OrderSubItemId                 { get; set; }
        public string         OrderSubItemName               { get; set; }
        public decimal        OrderSubItemQuantity           { get; set; }
        public decimal        OrderSubItemPrice              { get; set; }
        public decimal        OrderSubItemTotalPrice         { get; set; }
        public string         OrderSubItemObservations       { get; set; }
        public string         OrderSubItemExternalCode       { get; set; }
        public string         OrderSubItemExternalCodePartner{ get; set; }
        public string         OrderSubItemBarCode            { get; set; }
        public bool           IsMultiple                     { get; set; }
        public bool           IsRequired                     { get; set; }
        public bool           IsExtra                        { get; set; }
        public int            MinimumQuantity                { get; set; }
        public int            MaximumQuantity                { get; set; }
    }

    /// <summary>
    /// Sponsor's type is defined outside these classes; Value is the voucher amount as a decimal.
    /// </summary>
    public class DeliveryAppsOrderVoucher
    {
        public    string       Target    { get; set; }
        public    decimal      Value     { get; set; }
        public    VoucherSponsorShipValues Sponsor   { get; set; }
    }
}
