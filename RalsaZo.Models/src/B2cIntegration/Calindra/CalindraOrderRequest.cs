/*
 * Declares plain data shapes for order addresses, payments, freight, installments, promotions and
 * items, for delivery lines, and for status, update and stock requests with their replies, with no
 * logic or validation in any class. Nesting is by reference: the addresses type holds shipping and
 * billing, an item holds a product store entry with its image plus a subscription entry, a
 * delivery holds order lines each with one kit detail, and the status and stock requests hold
 * lists of entries. Each class carries IgnoreAngularGenerator and keeps lowercase camel case
 * property names as written.
 */
using RalsaZo.Models.Common;
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.B2cIntegration.Calindra
{
    [IgnoreAngularGenerator]
    public class CalindraOrderAddressesRequest
    {
        /// <summary>
        /// Shipping and billing use the same address type, and either stays null until assigned.
        /// </summary>
        public CalindraOrderAddressRequest shipping { get; set; }
        public CalindraOrderAddressRequest billing { get; set; }
        public bool deliveryOnEvent { get; set; }
    }

    [IgnoreAngularGenerator]
    public class CalindraOrderAddressRequest
    {
        /// <summary>
        /// The address id is a string, while payment, image and product store ids are ints.
        /// </summary>
        public string id { get; set; }
        public string name { get; set; }
        public string contactName { get; set; }
        public string address { get; set; }
        public string number { get; set; }
        public string province { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string zipCode { get; set; }
        public string complement { get; set; }
        public string reference { get; set; }
        /// <summary>
        /// additionalInfo is a bool flag, separate from the complement and reference text fields.
        /// </summary>
        public bool additionalInfo { get; set; }
        public bool active { get; set; }
        public bool blockDelivery { get; set; }
        public bool withdrawalAddress { get; set; }
        public bool main { get; set; }
        /// <summary>
        /// dateCreated and lastUpdated are not nullable, so an unset value reads as
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime dateCreated { get; set; }
        public DateTime lastUpdated { get; set; }
        public string hashRepresentation { get; set; }
    }

    [IgnoreAngularGenerator]
    public class CalindraOrderPaymentRequest
    {
        public decimal value { get; set; }
        /// <summary>
        /// installment, paymentRequestId and cardTokenId are ints, and each reads as 0 when unset.
        /// </summary>
        public int installment { get; set; }
        public string cardHolderName { get; set; }
        public string cardNumberMask { get; set; }
        public int paymentRequestId { get; set; }
        public int cardTokenId { get; set; }
        public string type { get; set; }
        public string billUrl { get; set; }
    }

    [IgnoreAngularGenerator]
    public class CalindraOrderFreightRequest
    {
        public string code { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        public string carrier { get; set; }
        /// <summary>
        /// time is an int, and no unit is stated for it here.
        /// </summary>
        public int time { get; set; }
        public decimal value { get; set; }
        public bool freightDefault { get; set; }
        public bool valid { get; set; }
        /// <summary>
        /// freightId and freightName are stored next to code and name, and nothing here links the
        /// two pairs.
        /// </summary>
        public string freightId { get; set; }
        public string freightName { get; set; }
    }

    [IgnoreAngularGenerator]
    public class CalindraOrderInstallmentRequest
    {
        /// <summary>
        /// Each installment entry pairs an int with a decimal value, and nothing here checks the
        /// values against a payment total.
        /// </summary>
        public int installment { get; set; }
        public decimal value { get; set; }
    }

    [IgnoreAngularGenerator]
    public class CalindraOrderPromotionsRequest
    {
        /// <summary>
        /// _id keeps its leading underscore, unlike the id members of the other classes.
        /// </summary>
        public string _id { get; set; }
        public string name { get; set; }
        public DateTime lastUpdated { get; set; }
        public bool onlySubscription { get; set; }
        public bool applyRepeatedly { get; set; }
        /// <summary>
        /// value is an int while money fields elsewhere are decimal, and discountType is free text
        /// rather than an enum.
        /// </summary>
        public int value { get; set; }
        public string discountType { get; set; }
        public bool emptyUsage { get; set; }
        /// <summary>
        /// customerUses and customerUseLimit are independent ints, and nothing here compares them.
        /// </summary>
        public int customerUses { get; set; }
        public int customerUseLimit { get; set; }
        public string customerUseId { get; set; }
        public string customerUseEmail { get; set; }
        public string customerUseDocument { get; set; }
    }

    [IgnoreAngularGenerator]
    public class CalindraOrderItemRequest
    {
        public string token { get; set; }
        public int quantity { get; set; }
        public bool virtualStock { get; set; }
        public int stockQuantity { get; set; }
        /// <summary>
        /// None of the item's price and discount fields is derived from another: totalPrice, for
        /// example, is not computed from price and quantity here, so whoever fills the item must
        /// keep them consistent.
        /// </summary>
        public decimal unconditionalDiscount { get; set; }
        public decimal conditionalDiscount { get; set; }
        public CalindraOrderItemProductStoreRequest productStore { get; set; }
        public CalindraOrderItemSubscriptionItemRequest subscriptionItem { get; set; }
        /// <summary>
        /// warnings is typed as object elements, so any value can be stored, and the list is null
        /// until assigned.
        /// </summary>
        public List<object> warnings { get; set; }
        public List<string> tags { get; set; }
        public decimal totalPrice { get; set; }
        public decimal discount { get; set; }
        public decimal price { get; set; }
        public bool kit { get; set; }
        public string itemCode { get; set; }
        public decimal totalSalePrice { get; set; }
        public decimal totalDiscount { get; set; }
        public decimal salePrice { get; set; }
        public bool available { get; set; }
    }

    [IgnoreAngularGenerator]
    public class CalindraOrderItemProductStoreRequest
    {
        public int id { get; set; }
        public string code { get; set; }
        public string name { get; set; }
        public string uri { get; set; }
        public string variation { get; set; }
        public string productCode { get; set; }
        public string productName { get; set; }
        /// <summary>
        /// Dimensions and weight are decimals with no unit stated here.
        /// </summary>
        public decimal height { get; set; }
        public decimal depth { get; set; }
        public decimal width { get; set; }
        public decimal weight { get; set; }
        public decimal price { get; set; }
        public decimal discount { get; set; }
        public bool subscriptionOnly { get; set; }
        public CalindraOrderItemImageRequest image { get; set; }
    }

    [IgnoreAngularGenerator]
    public class CalindraOrderItemSubscriptionItemRequest
    {
        public int id { get; set; }
        public int subscriptionProductId { get; set; }
        public int subscriptionPaymentTypeId { get; set; }
        public string name { get; set; }
        public string code { get; set; }
        public int chosenPayday { get; set; }
        public int totalOfMonths { get; set; }
        /// <summary>
        /// price is a float while most money fields are decimal, so a fraction such as 0.1 is held
        /// only approximately, and discount is an int.
        /// </summary>
        public float price { get; set; }
        public int discount { get; set; }
        /// <summary>
        /// The accepted payment form types are plain strings, null until assigned.
        /// </summary>
        public List<string> acceptedPaymentFormTypeList { get; set; }
        public int maxInstallment { get; set; }
    }

    [IgnoreAngularGenerator]
    public class CalindraOrderItemImageRequest
    {
        public int id { get; set; }
        public string url { get; set; }
        public bool main { get; set; }
        public string type { get; set; }
        public int position { get; set; }
    }

    [IgnoreAngularGenerator]
    public class CalindraOrderDeliveryRequest
    {
        /// <summary>
        /// orderLines is null until assigned, so a delivery built without lines has no list to
        /// iterate.
        /// </summary>
        public List<CalindraOrderDeliveryOrderLineRequest> orderLines { get; set; }
    }

    [IgnoreAngularGenerator]
    public class CalindraOrderDeliveryOrderLineRequest
    {
        /// <summary>
        /// String is the same type as string, only spelled through the System alias.
        /// </summary>
        public String type { get; set; }
        public string skuId { get; set; }
        public string variation { get; set; }
        public string productName { get; set; }
        public int quantity { get; set; }
        public decimal listPrice { get; set; }
        public decimal salePrice { get; set; }
        public decimal unconditionalDiscount { get; set; }
        public decimal conditionalDiscount { get; set; }
        /// <summary>
        /// kitDetail is a single object, not a list, so one line carries at most one kit detail.
        /// </summary>
        public CalindraOrderDeliveryKitDetailRequest kitDetail { get; set; }
        public bool subscription { get; set; }
        public bool kit { get; set; }
    }

    [IgnoreAngularGenerator]
    public class CalindraOrderDeliveryKitDetailRequest
    {
        public string type { get; set; }
        public string skuId { get; set; }
        public decimal unconditionalDiscount { get; set; }
        public decimal conditionalDiscount { get; set; }
        public bool subscription { get; set; }
        public bool kit { get; set; }
    }

    [IgnoreAngularGenerator]
    public class CalindraOrderStatusRequest
    {
        /// <summary>
        /// status is a list, so one request can carry entries for many orders.
        /// </summary>
        public List<CalindraOrderStatusListRequest> status { get; set; }
    }

    [IgnoreAngularGenerator]
    public class CalindraOrderStatusListRequest
    {
        /// <summary>
        /// orderId is a string here but an int in the update request.
        /// </summary>
        public string orderId { get; set; }
        public string status { get; set; }
        public string invoiceId { get; set; }
        public string tid { get; set; }
        public string invoiceAccesskey { get; set; }
        public string invoiceLink { get; set; }
        /// <summary>
        /// date and invoiceDate are nullable, unlike the address dates, so they can be left empty.
        /// </summary>
        public DateTime? date { get; set; }
        public string invoiceSerie { get; set; }
        public DateTime? invoiceDate { get; set; }
        public string nsu { get; set; }
        public string statusMessage { get; set; }
        public string carrierName { get; set; }
        public string trackingCode { get; set; }
    }

    [IgnoreAngularGenerator]
    public class CalindraOrderStatusResponse
    {
        /// <summary>
        /// The status and stock replies carry only success and message, while the update reply adds
        /// errorMessage.
        /// </summary>
        public bool success { get; set; }
        public string message { get; set; }
    }

    [IgnoreAngularGenerator]
    public class CalindraOrderUpdateRequest
    {
        /// <summary>
        /// orderId is an int here, unlike the string orderId in status entries.
        /// </summary>
        public int orderId { get; set; }
        public string status { get; set; }
        public DateTime? date { get; set; }
    }

    [IgnoreAngularGenerator]
    public class CalindraOrderUpdateResponse
    {
        public bool success { get; set; }
        public string message { get; set; }
        public string errorMessage { get; set; }
    }

    [IgnoreAngularGenerator]
    public class CalindraStockSendRequest
    {
        /// <summary>
        /// stocks is a list, so one request sends quantities for many SKUs at once.
        /// </summary>
        public List<CalindraStocksSendRequest> stocks { get; set; }
    }

    [IgnoreAngularGenerator]
    public class CalindraStocksSendRequest
    {
        public string sku { get; set; }
        /// <summary>
        /// quantity is an int, so fractional stock amounts cannot be sent.
        /// </summary>
        public int quantity { get; set; }
    }

    [IgnoreAngularGenerator]
    public class CalindraStockSendResponse
    {
        public bool success { get; set; }
        public string message { get; set; }
    }
}
