/*
 * The class has no logic. Client, billing address, delivery address and item data are flattened
 * into prefixed scalar properties rather than child objects, so each row can be written as one
 * flat record.
 */
using System;

namespace RalsaZo.Models.Marketplace
{
    /// <summary>
    /// One exported line of a marketplace order: the order, its client, addresses and one item.
    /// </summary>
    public class MarketplaceOrderExport
    {
        public int SaleOrderID { get; set; }
        public int SequencialSale { get; set; }
        public string Status { get; set; }
        public string DeliveryStatus { get; set; }
        public string PaymentStatus { get; set; }
        /// <summary>
        /// IssueDate is required, while DeliveryDate and BillingDate are nullable, so rows without
        /// those dates still fit.
        /// </summary>
        public DateTime IssueDate { get; set; }
        public DateTime? DeliveryDate { get; set; }
        public DateTime? BillingDate { get; set; }
        public int ClientID { get; set; }
        public string OfficialName { get; set; }
        public string Cnpj { get; set; }
        public string Ie { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public decimal Total { get; set; }
        /// <summary>
        /// The billing block has no country field; only the delivery block carries DeliveryCountry.
        /// </summary>
        public string BillingStreet { get; set; }
        public string BillingNumber { get; set; }
        public string BillingComplement { get; set; }
        public string BillingQuarter { get; set; }
        public string BillingCity { get; set; }
        public string BillingState { get; set; }
        public string BillingZipCode { get; set; }
        public string DeliveryStreet { get; set; }
        public string DeliveryNumber { get; set; }
        public string DeliveryComplement { get; set; }
        public string DeliveryQuarter { get; set; }
        public string DeliveryCity { get; set; }
        public string DeliveryState { get; set; }
        public string DeliveryZipCode { get; set; }
        public string DeliveryCountry { get; set; }
        public string PaymentType { get; set; }
        public int ItemID { get; set; }
        public string ItemBarcode { get; set; }
        public string ItemName { get; set; }
        /// <summary>
        /// Item quantity, unit value and line total are independent decimals. Nothing here
        /// multiplies them or sums them into Total.
        /// </summary>
        public decimal QuantityItems { get; set; }
        public decimal UnitItem { get; set; }
        public decimal TotalItem { get; set; }
    }
}
