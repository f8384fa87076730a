/*
 * Maps the JSON body of an incoming marketplace order onto nested classes with Newtonsoft.Json.
 * VtexSaleOrderRequest is the root: it holds items, the buyer profile, the shipping address with
 * per-item logistics, marketing tags, payment data and totals. Payment data nests transactions,
 * each transaction holds payments, and each payment carries connector results and a billing
 * address. Every member except totals names its JSON key in an attribute, so C# names can change
 * freely but the attribute strings must match the sender. Members typed object keep whatever token
 * arrives, unconverted.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.B2cIntegration.Vtex
{
    public class VtexSaleOrderRequest
    {
        [JsonProperty("marketplaceOrderId")]
        public string MarketplaceOrderId { get; set; }

        /// <summary>
        /// Newtonsoft.Json builds a Uri from the string value, so the endpoint arrives already
        /// parsed; a JSON null leaves it null.
        /// </summary>
        [JsonProperty("marketplaceServicesEndpoint")]
        public Uri MarketplaceServicesEndpoint { get; set; }

        /// <summary>
        /// Declared long, so it reads values beyond the int range that Payment.value and
        /// Total.value would reject with a reader exception.
        /// </summary>
        [JsonProperty("marketplacePaymentValue")]
        public long MarketplacePaymentValue { get; set; }

        [JsonProperty("items")]
        public List<Item> Items { get; set; }

        [JsonProperty("clientProfileData")]
        public ClientProfileData ClientProfileData { get; set; }

        [JsonProperty("shippingData")]
        public ShippingData ShippingData { get; set; }

        /// <summary>
        /// Typed object, so Newtonsoft.Json stores whatever arrives: a primitive as its CLR value,
        /// an object as a JObject, an array as a JArray, or null. Readers must check the runtime
        /// type before use.
        /// </summary>
        [JsonProperty("openTextField")]
        public object OpenTextField { get; set; }

        [JsonProperty("marketingData")]
        public MarketingData MarketingData { get; set; }

        [JsonProperty("paymentData")]
        public PaymentData paymentData { get; set; }

        /// <summary>
        /// This member has no JsonProperty, so Newtonsoft.Json matches the key by property name;
        /// reading is case-insensitive, so a "totals" key binds here.
        /// </summary>
        public List<Total> totals { get; set; }
    }

    /// <summary>
    /// Connector result for one payment. Tid, ReturnCode and Message use capitalised keys, while
    /// authId, nsu and acquirer are camelCase. Reading ignores case, but serialising writes each
    /// attribute string exactly as given.
    /// </summary>
    public class ConnectorResponses
    {
        [JsonProperty("Tid")]
        public string Tid { get; set; }

        [JsonProperty("ReturnCode")]
        public string ReturnCode { get; set; }

        [JsonProperty("Message")]
        public string Message { get; set; }

        [JsonProperty("authId")]
        public string authId { get; set; }

        [JsonProperty("nsu")]
        public string nsu { get; set; }

        [JsonProperty("acquirer")]
        public string acquirer { get; set; }
    }

    /// <summary>
    /// Billing address of one payment. It repeats most of Address, but Reference is typed object
    /// and GeoCoordinates is a list of doubles, so a non-numeric coordinate fails here where
    /// Address would accept it.
    /// </summary>
    public class BillingAddress
    {
        [JsonProperty("postalCode")]
        public string PostalCode { get; set; }

        [JsonProperty("city")]
        public string City { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("country")]
        public string Country { get; set; }

        [JsonProperty("street")]
        public string Street { get; set; }

        [JsonProperty("number")]
        public string Number { get; set; }

        [JsonProperty("neighborhood")]
        public string Neighborhood { get; set; }

        [JsonProperty("complement")]
        public string Complement { get; set; }

        [JsonProperty("reference")]
        public object Reference { get; set; }

        [JsonProperty("geoCoordinates")]
        public List<double> GeoCoordinates { get; set; }
    }

    /// <summary>
    /// One payment within a transaction. Most card and gift-card fields are object and take any
    /// token or null. The int fields value, installments and referenceValue default to 0 when the
    /// key is missing and reject numbers outside the int range.
    /// </summary>
    public class Payment
    {
        [JsonProperty("id")]
        public string id { get; set; }

        [JsonProperty("paymentSystem")]
        public string paymentSystem { get; set; }

        [JsonProperty("paymentSystemName")]
        public string paymentSystemName { get; set; }

        [JsonProperty("value")]
        public int value { get; set; }

        [JsonProperty("installments")]
        public int installments { get; set; }

        [JsonProperty("referenceValue")]
        public int referenceValue { get; set; }

        [JsonProperty("cardHolder")]
        public object cardHolder { get; set; }

        [JsonProperty("cardNumber")]
        public object cardNumber { get; set; }

        [JsonProperty("firstDigits")]
        public string firstDigits { get; set; }

        [JsonProperty("lastDigits")]
        public string lastDigits { get; set; }

        [JsonProperty("cvv2")]
        public object cvv2 { get; set; }

        [JsonProperty("expireMonth")]
        public object expireMonth { get; set; }

        [JsonProperty("expireYear")]
        public object expireYear { get; set; }

        [JsonProperty("url")]
        public object url { get; set; }

        [JsonProperty("giftCardId")]
        public object giftCardId { get; set; }

        [JsonProperty("giftCardName")]
        public object giftCardName { get; set; }

        [JsonProperty("giftCardCaption")]
        public object giftCardCaption { get; set; }

        [JsonProperty("redemptionCode")]
        public object redemptionCode { get; set; }

        [JsonProperty("group")]
        public string group { get; set; }

        [JsonProperty("tid")]
        public string tid { get; set; }

        [JsonProperty("dueDate")]
        public object dueDate { get; set; }

        /// <summary>
        /// Nested connector result; it stays null when the key is absent, so dereference it only
        /// after a check.
        /// </summary>
        [JsonProperty("connectorResponses")]
        public ConnectorResponses connectorResponses { get; set; }

        [JsonProperty("giftCardProvider")]
        public object giftCardProvider { get; set; }

        [JsonProperty("giftCardAsDiscount")]
        public object giftCardAsDiscount { get; set; }

        [JsonProperty("koinUrl")]
        public object koinUrl { get; set; }

        [JsonProperty("accountId")]
        public string accountId { get; set; }

        [JsonProperty("parentAccountId")]
        public string parentAccountId { get; set; }

        [JsonProperty("bankIssuedInvoiceIdentificationNumber")]
        public object bankIssuedInvoiceIdentificationNumber { get; set; }

        [JsonProperty("bankIssuedInvoiceIdentificationNumberFormatted")]
        public object bankIssuedInvoiceIdentificationNumberFormatted { get; set; }

        [JsonProperty("bankIssuedInvoiceBarCodeNumber")]
        public object bankIssuedInvoiceBarCodeNumber { get; set; }

        [JsonProperty("bankIssuedInvoiceBarCodeType")]
        public object bankIssuedInvoiceBarCodeType { get; set; }

        [JsonProperty("billingAddress")]
        public BillingAddress billingAddress { get; set; }
    }

    /// <summary>
    /// One payment transaction. A request can hold several, each with its own payments list and an
    /// isActive flag that defaults to false when missing.
    /// </summary>
    public class Transaction
    {
        [JsonProperty("isActive")]
        public bool isActive { get; set; }

        [JsonProperty("transactionId")]
        public string transactionId { get; set; }

        [JsonProperty("merchantName")]
        public string merchantName { get; set; }

        [JsonProperty("payments")]
        public List<Payment> payments { get; set; }
    }

    /// <summary>
    /// giftCards is a list of object, so each entry is kept as an untyped JSON token; transactions
    /// carries the typed payment detail.
    /// </summary>
    public class PaymentData
    {
        [JsonProperty("giftCards")]
        public List<object> giftCards { get; set; }

        [JsonProperty("transactions")]
        public List<Transaction> transactions { get; set; }
    }

    /// <summary>
    /// Buyer profile, with both personal fields (Document, DocumentType) and corporate fields
    /// (CorporateName, CorporateDocument, StateInscription). IsCorporate defaults to false when the
    /// key is missing.
    /// </summary>
    public class ClientProfileData
    {
        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("firstName")]
        public string FirstName { get; set; }

        [JsonProperty("lastName")]
        public string LastName { get; set; }

        [JsonProperty("documentType")]
        public string DocumentType { get; set; }

        [JsonProperty("document")]
        public string Document { get; set; }

        [JsonProperty("phone")]
        public string Phone { get; set; }

        [JsonProperty("corporateName")]
        public string CorporateName { get; set; }

        [JsonProperty("tradeName")]
        public string TradeName { get; set; }

        [JsonProperty("corporateDocument")]
        public string CorporateDocument { get; set; }

        [JsonProperty("stateInscription")]
        public string StateInscription { get; set; }

        [JsonProperty("corporatePhone")]
        public string CorporatePhone { get; set; }

        [JsonProperty("isCorporate")]
        public bool IsCorporate { get; set; }

        [JsonProperty("userProfileId")]
        public object UserProfileId { get; set; }

        /// <summary>
        /// The JSON id key lands in ClientId, not in a property named Id, so code looking for the
        /// profile id must read ClientId.
        /// </summary>
        [JsonProperty("id")]
        public string ClientId { get; set; }
    }

    /// <summary>
    /// One order line. Price is long, while Commission, FreightCommission and UnitMultiplier are
    /// int, so each has a different overflow limit on read.
    /// </summary>
    public class Item
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("quantity")]
        public int Quantity { get; set; }

        /// <summary>
        /// The key is spelled Seller with a capital S; serialising this class writes that exact
        /// spelling back out.
        /// </summary>
        [JsonProperty("Seller")]
        public string Seller { get; set; }

        [JsonProperty("commission")]
        public int Commission { get; set; }

        [JsonProperty("freightCommission")]
        public int FreightCommission { get; set; }

        [JsonProperty("price")]
        public long Price { get; set; }

        [JsonProperty("bundleItems")]
        public List<object> BundleItems { get; set; }

        /// <summary>
        /// A single attachment object, unlike the Attachments list below, whose entries stay
        /// untyped.
        /// </summary>
        [JsonProperty("itemAttachment")]
        public ItemAttachment ItemAttachment { get; set; }

        [JsonProperty("attachments")]
        public List<object> Attachments { get; set; }

        [JsonProperty("priceTags")]
        public List<object> PriceTags { get; set; }

        [JsonProperty("measurementUnit")]
        public object MeasurementUnit { get; set; }

        [JsonProperty("unitMultiplier")]
        public int UnitMultiplier { get; set; }

        [JsonProperty("isGift")]
        public bool IsGift { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// The JSON Ean key is stored under Barcode, so searching the model for an Ean property
        /// finds nothing.
        /// </summary>
        [JsonProperty("Ean")]
        public string Barcode { get; set; }
    }

    public class ItemAttachment
    {
        [JsonProperty("name")]
        public object Name { get; set; }

        /// <summary>
        /// Newtonsoft.Json reads a byte[] from a base64 string, so a content value that is not
        /// valid base64 fails deserialisation.
        /// </summary>
        [JsonProperty("content")]
        public byte[] Content { get; set; }
    }

    /// <summary>
    /// Campaign tags attached to the order. All are plain strings and stay null when absent.
    /// </summary>
    public class MarketingData
    {
        [JsonProperty("utmSource")]
        public string UtmSource { get; set; }

        [JsonProperty("utmMedium")]
        public string UtmMedium { get; set; }

        [JsonProperty("utmCampaign")]
        public string UtmCampaign { get; set; }

        [JsonProperty("utmiPage")]
        public string UtmiPage { get; set; }

        [JsonProperty("utmiPart")]
        public string UtmiPart { get; set; }

        [JsonProperty("utmiCampaign")]
        public string UtmiCampaign { get; set; }
    }

    /// <summary>
    /// Shipping block: one destination Address plus a list of LogisticsInfo entries, each
    /// describing the shipping choice for one item.
    /// </summary>
    public class ShippingData
    {
        [JsonProperty("address")]
        public Address Address { get; set; }

        [JsonProperty("logisticsInfo")]
        public List<LogisticsInfo> LogisticsInfo { get; set; }
    }

    public class Address
    {
        [JsonProperty("addressType")]
        public string AddressType { get; set; }

        [JsonProperty("receiverName")]
        public string ReceiverName { get; set; }

        [JsonProperty("addressId")]
        public string AddressId { get; set; }

        [JsonProperty("postalCode")]
        public string PostalCode { get; set; }

        [JsonProperty("city")]
        public string City { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("country")]
        public string Country { get; set; }

        [JsonProperty("street")]
        public string Street { get; set; }

        [JsonProperty("number")]
        public string Number { get; set; }

        [JsonProperty("neighborhood")]
        public string Neighborhood { get; set; }

        [JsonProperty("complement")]
        public string Complement { get; set; }

        [JsonProperty("reference")]
        public string Reference { get; set; }

        /// <summary>
        /// A list of object, so each coordinate keeps whatever JSON type it arrives as, unlike the
        /// double list in BillingAddress.
        /// </summary>
        [JsonProperty("geoCoordinates")]
        public List<object> GeoCoordinates { get; set; }
    }

    /// <summary>
    /// Shipping choice for one item, identified by ItemIndex. Price is long, while LockTtl and
    /// ShippingEstimate stay as unparsed strings.
    /// </summary>
    public class LogisticsInfo
    {
        [JsonProperty("itemIndex")]
        public long ItemIndex { get; set; }

        [JsonProperty("selectedSla")]
        public string SelectedSla { get; set; }

        [JsonProperty("lockTTL")]
        public string LockTtl { get; set; }

        [JsonProperty("shippingEstimate")]
        public string ShippingEstimate { get; set; }

        [JsonProperty("price")]
        public long Price { get; set; }

        /// <summary>
        /// Typed object, so a delivery window arrives as a raw token or null and must be inspected
        /// before use.
        /// </summary>
        [JsonProperty("deliveryWindow")]
        public object DeliveryWindow { get; set; }
    }

    /// <summary>
    /// One named total line. Its value is int, so it has the same range limit as Payment.value.
    /// </summary>
    public class Total
    {
        [JsonProperty("id")]
        public string id { get; set; }

        [JsonProperty("name")]
        public string name { get; set; }

        [JsonProperty("value")]
        public int value { get; set; }
    }
}
