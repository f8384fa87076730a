/*
 * Carries one sale coupon as a data bag with no behaviour: identity, point-of-sale and people
 * references, money totals, invoice state, delivery data and partner payloads. Many references
 * come in pairs, a scalar ID such as ClientID or BillingAddressID next to the object it names.
 * Each member of a pair is a separate property, and the class does not keep the two in step. Child
 * collections for items, events, returns and payments are plain IList properties.
 */
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Person;
using RalsaZo.Models.Stock;
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Pos
{
    public class Coupon
    {
        /// <summary>
        /// CouponID is a 64-bit key, wider than the int CouponID in CouponExport and CouponSummary,
        /// so copying it into those needs a narrowing cast.
        /// </summary>
        public Int64 CouponID { get; set; }
        public string OfflineID { get; set; }
        public int PdvID { get; set; }
        public string PdvDescription { get; set; }
        /// <summary>
        /// These nullable ints mark optional links. Null means no link was set, so callers must
        /// check before reading .Value.
        /// </summary>
        public int? PosID { get; set; }
        public int? PosClosingOperationID { get; set; }
        public int? OperatorID { get; set; }
        public int? SellerID { get; set; }
        public int? CancelUserID { get; set; }
        public int? ClientID { get; set; }
        public int? BillingAddressID { get; set; }
        public int? DeliveryAddressID { get; set; }
        public DateTime IssueDate { get; set; }
        /// <summary>
        /// CancelDate stays null unless set. IsCanceled is a separate flag, so the two can disagree
        /// if only one of them is updated.
        /// </summary>
        public DateTime? CancelDate { get; set; }
        public decimal Subtotal { get; set; }
        public decimal Discount { get; set; }
        public decimal Total { get; set; }
        public decimal PaidValue { get; set; }
        public decimal ReturnValue { get; set; }
        public bool IsCanceled { get; set; }
        public int? InvoiceID { get; set; }
        public int? InvoiceServiceID { get; set; }
        public long? InvoiceNumber { get; set; }
        public long? InvoiceSerie { get; set; }
        public DateTime? InvoiceIssueDate { get; set; }
        public string InvoiceInformation { get; set; }
        public string InvoiceJson { get; set; }
        public string InvoiceXMLFiscalCancel { get; set; }
        public string StatusNfe { get; set; }
        public string StatusNfce { get; set; }
        /// <summary>
        /// A nullable bool gives three states: true, false, and null for not set.
        /// </summary>
        public bool? IsContigency { get; set; }
        public DateTime? ContingencyDate { get; set; }
        public int? ECFNumber { get; set; }
        public long? COO { get; set; }
        public bool NewOperationNeeded { get; set; }
        /// <summary>
        /// These four flags are independent booleans, and nothing in the class stops more than one
        /// of them from being true.
        /// </summary>
        public bool InNfe { get; set; }
        public bool InNfce { get; set; }
        public bool InCfe { get; set; }
        public bool InNFse { get; set; }
        public string Email { get; set; }
        public decimal Balance { get; set; }
        public FinancialOriginsEnum FinancialOrigin { get; set; }
        public Client Client { get; set; }
        public ClientAddress BillingAddress { get; set; }
        public ClientAddress DeliveryAddress { get; set; }
        public Employee Seller { get; set; }
        public Employee Operator { get; set; }
        /// <summary>
        /// None of the collection properties has an initializer, so each one is null on a new
        /// Coupon until assigned.
        /// </summary>
        public IList<CouponItem> Items { get; set; }
        public IList<CouponEvent> Events { get; set; }
        public IList<CouponItemReturn> ItemsDevolution { get; set; }
        public IList<CouponPayment> Payments { get; set; }
        public IList<CouponPaymentCustom> PaymentsCustom { get; set; }
        public IList<PaymentType> PaymentTypeList { get; set; }
        public IList<StockLocation> StockLocationList { get; set; }
        public int? DeliveryPartnerID { get; set; }
        public DateTime? DeliveryStartDate { get; set; }
        public DateTime? DeliveryEndDate { get; set; }
        public string DeliveryPersonName { get; set; }
        public bool IsDelivery { get; set; }
        public string ClientIdCode { get; set; }
        public decimal TotalCost { get; set; }

        public bool HasCourtesy { get; set; }
        public decimal TotalTip { get; set; }
        public decimal TotalRescue { get; set; }
        public decimal TotalDeliveryFee { get; set; }
        /// <summary>
        /// DeliverymanID and DeliveryTypeID are non-nullable, unlike the other reference IDs, so an
        /// unset value reads as 0 rather than null.
        /// </summary>
        public int DeliverymanID { get; set; }
        public Deliveryman Deliveryman { get; set; }
        public int DeliveryTypeID { get; set; }
        public DeliveryType DeliveryType { get; set; }
        public int? DeliverySequence { get; set; }
        public bool IsScheduled { get; set; }
        public DateTime? ScheduledDateTime { get; set; }
        public bool IsTakeOut { get; set; }
        public decimal DiscountPriceList { get; set; }
        /// <summary>
        /// PartnerID is a nullable enum, so a coupon with no partner holds null rather than an enum
        /// member.
        /// </summary>
        public PartnersEnum? PartnerID { get; set; }
        public string PartnerClientCpfCnpj { get; set; }
        public string PartnerDataRequestJson { get; set; }
        public string PartnerDataResponseJson { get; set; }
    }
}
