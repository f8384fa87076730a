/*
 * A sale order with client, addresses, shipping method and seller both by ID and as loaded
 * objects, dates, money totals, statuses and origins, fiscal observation texts, item, installment,
 * return and invoice lists, and links to budget, picking, B2c and marketplace data. Money and
 * count fields are stored values with no logic here, so totals are not derived from Items or
 * Installments. Each ID and its object are set separately.
 */
using System;
using System.Collections.Generic;

using RalsaZo.Models.Catalog;
using RalsaZo.Models.Ecommerce;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.B2cIntegration;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Person;

namespace RalsaZo.Models.Sale
{
    public class SaleOrder
    {
        public int SaleOrderID { get; set; }

        public int ClientID { get; set; }

        public int BillingAddressID { get; set; }

        public int DeliveryAddressID { get; set; }
        
        public int EcommerceShippingMethodID { get; set; }

        public int SellerID { get; set; }

        public DateTime IssueDate { get; set; }

        /// <summary>
        /// Delivery, billing and cancel dates are nullable, but IssueDate is not, so an unset issue
        /// date is DateTime.MinValue.
        /// </summary>
        public DateTime? DeliveryDate { get; set; }

        public DateTime? BillingDate { get; set; }

        public DateTime? CancelDate { get; set; }

        public long TsControl { get; set; }

        public decimal Subtotal { get; set; }

        public decimal Shipping { get; set; }

        public decimal Discount { get; set; }

        public decimal GeneralTaxes { get; set; }

        public decimal Total { get; set; }

        public decimal Exchange { get; set; }

        // Não mapeado
        public decimal GeneralDiscount { get; set; }

        public decimal GeneralDiscountPercentage { get; set; }

        public decimal TotalDiscountPercent { get; set; }

        public decimal TotalDiscountValue { get; set; }

        /// <summary>
        /// There are three independent status enums: Status here, and DeliveryStatus and
        /// FinancialStatus further down.
        /// </summary>
        public SaleOrderStatusEnum Status { get; set; }

        /// <summary>
        /// Origin and FinancialOrigin use separate enum types.
        /// </summary>
        public SaleOrderOriginEnum Origin { get; set; }

        public FinancialOriginsEnum FinancialOrigin { get; set; }

        public bool IsNfeEmission { get; set; }

        public string TrackingCode { get; set; }

        public string Observation { get; set; }

        public string RecipientName { get; set; }

        public string NfeObservation { get; set; }

        public string NfseObservation { get; set; }

        public string NfceObservation { get; set; }

        /// <summary>
        /// ItemsToDelivery and ReturnedItens are decimals stored on the order, not counted from
        /// Items or ItemsDevolution.
        /// </summary>
        public decimal ItemsToDelivery { get; set; }

        public decimal ReturnedItens { get; set; }

        // Não mapeado
        public decimal? OrderBalance { get; set; }


        public Client Client { get; set; }

        public ClientAddress BillingAddress { get; set; }

        public ClientAddress DeliveryAddress { get; set; }

        public EcommerceShippingMethod EcommerceShippingMethod { get; set; }

        public Employee Seller { get; set; }

        /// <summary>
        /// The lists are not initialized here and are null until assigned.
        /// </summary>
        public List<SaleOrderItem> Items { get; set; }

        public List<SaleOrderInstallment> Installments { get; set; }

        public List<SaleItemReturn> ItemsDevolution { get; set; }

        /// <summary>
        /// The four In flags are separate bools, so more than one can be true at once.
        /// </summary>
        public bool InNfe { get; set; }

        public bool InNfce { get; set; }

        public bool InCfe { get; set; }

        public bool InNFse { get; set; }

        public bool UseDeliveryHour { get; set; }

        /// <summary>
        /// Plain int, so an order not made from a budget carries 0. SaleBudget.SaleOrderID points
        /// the other way.
        /// </summary>
        public int SaleBudgetID { get; set; }

        public string ClientCode { get; set; }

        public string PaymentTransactionId { get; set; }

        /// <summary>
        /// Nullable here, while installments carry their own non-nullable PaymentConditionID.
        /// </summary>
        public int? PaymentConditionId { get; set; }

        public string BilletUrl { get; set; }

        public List<Invoice> InvoiceList { get; set; }

        public B2cSaleOrder B2cSaleOrder { get; set; }

        public DateTime? ConsignmentDate { get; set; }

        /// <summary>
        /// Nullable link to another sale order by ID only, with no loaded object.
        /// </summary>
        public int? SaleOrderConsignedId { get; set; }

        /// <summary>
        /// Nullable, so an order outside any picking order leaves it null. PickingOrderSaleOrder
        /// holds the link from the picking side.
        /// </summary>
        public int? PickingOrderId { get; set; }

        public string DeliveryAddressLabelHtml { get; set; }

        public string CarrierName { get; set; }

        /// <summary>
        /// Esta a propriedade é usada para imprimir a etiqueta correta no Order de Separação
        /// Usada em conjunto com  propriedade IsInvoiceIssuerInstallmentEtiqueteVisible
        /// </summary>
        public int? InvoiceIssuerInstallID { get; set; }

        /// <summary>
        /// Nullable, with InvoiceXml and ImportedItems beside it.
        /// </summary>
        public bool? IsImported { get; set; }

        public string InvoiceXml { get; set; }

        public List<ImportItem> ImportedItems { get; set; }

        public string PartnerMarketplaceOrigin { get; set; }

        public int? PartnerMarketplaceID { get; set; }
        public SaleOrderStatusDeliveryEnum DeliveryStatus { get; set; }
        public SaleOrderStatusFinancialEnum FinancialStatus { get; set; }
        /// <summary>
        /// NoClient and PickUpStore are nullable bools with three states: true, false and unset.
        /// </summary>
        public bool? NoClient { get; set; }
        public bool? PickUpStore { get; set; }

        /// <summary>
        /// The price list is typed as ClientType.
        /// </summary>
        public ClientType PriceList { get; set; }

        public string BilletGroupdUrl { get; set; }

    }
}
