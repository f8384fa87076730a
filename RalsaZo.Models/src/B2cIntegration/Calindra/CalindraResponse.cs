/*
 * Plain data shapes for a B2C integration: an item upload whose sellable variants travel in the
 * skus list, the success-and-message reply to that upload, and a nested order graph rooted at
 * CalindraOrderRequest that carries customer, item, payment, freight and promotion parts. No class
 * has behaviour, and values move only through public properties. The property names keep their
 * lower-case and underscore spelling, so a serializer that maps names directly produces keys
 * spelled the same way. Every class carries the same marker attribute from RalsaZo.Models.Common.
 */
using RalsaZo.Models.Common;
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.B2cIntegration.Calindra
{
    /// <summary>
    /// This IgnoreAngularGeneratorAttribute and the shorter IgnoreAngularGenerator used in the
    /// other file name the same attribute, because C# lets the Attribute suffix be dropped where an
    /// attribute is applied.
    /// </summary>
    [IgnoreAngularGeneratorAttribute]
    public class CalindraItemSendRequest
    {
        public string name { get; set; }
        public string supplierName { get; set; }
        public string brandName { get; set; }
        /// <summary>
        /// validTax is a plain bool, so a value that is never set reads as false rather than as
        /// unknown.
        /// </summary>
        public bool validTax { get; set; }
        public string code { get; set; }
        /// <summary>
        /// Each entry in skus describes one variant with its own code, ean, cost and size, while
        /// the parent keeps the shared name, brand and supplier. Nothing here stops skus from being
        /// null or empty.
        /// </summary>
        public List<CalindraItemGridSendRequest> skus { get; set; }
        public string description { get; set; }
        /// <summary>
        /// tenants is a list, so one item can target several tenants at once; duplicates are not
        /// removed here.
        /// </summary>
        public List<string> tenants { get; set; }
    }

    [IgnoreAngularGeneratorAttribute]
    public class CalindraItemGridSendRequest
    {
        public string code { get; set; }
        public string ean { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        /// <summary>
        /// cost and weight are decimal, but width, depth and height are int, so a fractional
        /// dimension such as 10.5 has to be converted by whoever fills this object.
        /// </summary>
        public decimal cost { get; set; }
        public int width { get; set; }
        public decimal weight { get; set; }
        public int depth { get; set; }
        public int height { get; set; }
        /// <summary>
        /// variationCode and variationValue are free strings that are stored as given, with no
        /// check that they belong together.
        /// </summary>
        public string variationCode { get; set; }
        public string variationValue { get; set; }
    }

    [IgnoreAngularGeneratorAttribute]
    public class CalindraItemSendResponse
    {
        /// <summary>
        /// Nothing here ties message to success, so a caller should read both instead of assuming
        /// message is empty on success.
        /// </summary>
        public bool success { get; set; }
        public string message { get; set; }
    }

    [IgnoreAngularGeneratorAttribute]
    public class CalindraOrderRequest
    {
        /// <summary>
        /// id, internalId, _id and orderId are four separate identifier fields, one of them an int.
        /// None is derived from another here, so code that matches orders must choose one
        /// explicitly.
        /// </summary>
        public string id { get; set; }
        public string internalId { get; set; }
        public int storeId { get; set; }
        public List<CalindraOrderDeliveryRequest> deliveries { get; set; }
        public string saleChannel { get; set; }
        public bool sentToPhysicalStore { get; set; }
        /// <summary>
        /// Every amount is decimal, so 0.1 + 0.2 is exactly 0.3. Nothing here enforces that total
        /// equals subTotal plus freightTotal minus discount; each figure is stored exactly as it
        /// was supplied.
        /// </summary>
        public decimal totalFreightDiscount { get; set; }
        public decimal totalFreightAmount { get; set; }
        public decimal orderConditionalDiscountAmount { get; set; }
        public decimal orderUnconditionalDiscountAmount { get; set; }
        public decimal totalUnconditionalDiscountAmount { get; set; }
        public decimal totalConditionalDiscountAmount { get; set; }
        public decimal totalInterestAmount { get; set; }
        public decimal totalAmount { get; set; }
        public string _id { get; set; }
        public int orderId { get; set; }
        public string cartId { get; set; }
        /// <summary>
        /// The DateTime fields are non-nullable, so an absent date stays at DateTime.MinValue
        /// instead of null.
        /// </summary>
        public DateTime orderDate { get; set; }
        public DateTime startedCheckoutDate { get; set; }
        public string tenant { get; set; }
        public bool pdv { get; set; }
        public string visitorId { get; set; }
        public decimal total { get; set; }
        public decimal totalWithdrawal { get; set; }
        public decimal subTotal { get; set; }
        public decimal freightTotal { get; set; }
        public decimal freightTotalDiscount { get; set; }
        public decimal discount { get; set; }
        /// <summary>
        /// customer, addresses, paymentForm and the chosen freight and installment options are
        /// reference types that may be null when the source leaves them out, so check them before
        /// walking the graph.
        /// </summary>
        public CalindraOrderCustomerRequest customer { get; set; }
        public string fingerprint { get; set; }
        public CalindraOrderAddressesRequest addresses { get; set; }
        public bool benefitsActive { get; set; }
        public List<string> coupons { get; set; }
        public List<CalindraOrderItemRequest> items { get; set; }
        public CalindraOrderPaymentRequest paymentForm { get; set; }
        public CalindraOrderFreightRequest choosenFreightOption { get; set; }
        public CalindraOrderInstallmentRequest choosenInstallmentOption { get; set; }
        public List<string> paymentFormTypes { get; set; }
        public List<CalindraOrderPromotionsRequest> promotions { get; set; }
        public DateTime dateCreated { get; set; }
        public DateTime lastUpdated { get; set; }
        public DateTime lastUpdatedFromCart { get; set; }
        /// <summary>
        /// The has*, only* and valid* flags are stored independently. Nothing keeps hasItemValid
        /// and hasItemInvalid, for example, from both being true.
        /// </summary>
        public bool validToBuyVirtualCredential { get; set; }
        public string language { get; set; }
        public bool hasItemValid { get; set; }
        public bool hasTransfer { get; set; }
        public bool hasCredentialUpgrade { get; set; }
        public bool hasCredential { get; set; }
        public bool hasOnlyVirtualCredential { get; set; }
        public bool hasCredentialItem { get; set; }
        public bool onlyWithdrawal { get; set; }
        public bool hasSubscription { get; set; }
        public bool hasItemInvalid { get; set; }
    }

    [IgnoreAngularGeneratorAttribute]
    public class CalindraOrderCustomerRequest
    {
        public string _id { get; set; }
        public DateTime dateCreated { get; set; }
        public DateTime lastUpdated { get; set; }
        public string email { get; set; }
        public string tenant { get; set; }
        public bool oneClick { get; set; }
        public CalindraOrderCustomerOptInRequest optIn { get; set; }
        /// <summary>
        /// telephones holds only a main entry, split into ddd and number. Both are strings, so
        /// leading zeros survive.
        /// </summary>
        public CalindraOrderCustomerTelephoneRequest telephones { get; set; }
        public CalindraOrderCustomerTypeRequest type { get; set; }
        public string customerCode { get; set; }
        public DateTime lastLogin { get; set; }
        public bool subscriptionBenefits { get; set; }
        public string language { get; set; }
        public string hashRepresentation { get; set; }
    }

    [IgnoreAngularGeneratorAttribute]
    public class CalindraOrderCustomerOptInRequest
    {
        public bool mailing { get; set; }
        public bool receiveSMS { get; set; }
    }

    [IgnoreAngularGeneratorAttribute]
    public class CalindraOrderCustomerTelephoneRequest
    {
        public CalindraOrderCustomerTelephoneMainRequest main { get; set; }
    }

    [IgnoreAngularGeneratorAttribute]
    public class CalindraOrderCustomerTelephoneMainRequest
    {
        public string ddd { get; set; }
        public string number { get; set; }
    }

    [IgnoreAngularGeneratorAttribute]
    public class CalindraOrderCustomerTypeRequest
    {
        /// <summary>
        /// pf and pj sit side by side, and the data decides which one is filled. Both may be set,
        /// or both may be null.
        /// </summary>
        public CalindraOrderCustomerTypePFRequest pf { get; set; }
        public CalindraOrderCustomerTypePJRequest pj { get; set; }
    }

    [IgnoreAngularGeneratorAttribute]
    public class CalindraOrderCustomerTypePFRequest
    {
        /// <summary>
        /// birthday is a non-nullable DateTime, so a customer without one reads as
        /// DateTime.MinValue.
        /// </summary>
        public DateTime birthday { get; set; }
        public string gender { get; set; }
        public string cpf { get; set; }
        public string fullName { get; set; }
        public string nickname { get; set; }
        public bool hasShoppingClub { get; set; }
    }

    [IgnoreAngularGeneratorAttribute]
    public class CalindraOrderCustomerTypePJRequest
    {
        public string cnpj { get; set; }
        public string corporateName { get; set; }
        public string responsibleName { get; set; }
        public string stateInscription { get; set; }
        public string municipalInscription { get; set; }
        public bool nationalSimple { get; set; }
    }

}
