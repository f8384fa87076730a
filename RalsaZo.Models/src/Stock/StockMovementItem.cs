/*
 * One item line of a stock movement, keyed by StockMovementID. It holds item and grid IDs, a unit
 * and an optional fragmentation unit, value and amount, manufacture and expiration dates with
 * batch, optional sale, purchase and coupon references, value totals, return amount, source and
 * destination stock positions, and available stock. ItemUnit refers to the fiscal type from
 * RalsaZo.InvoiceIssuer through the alias above.
 */
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;
using System;
using System.Collections.Generic;
using RalsaZo.Models.Catalog;

namespace RalsaZo.Models.Stock
{
    public class StockMovementItem
    {
        // Public attributes
        public int StockMovementItemID { get; set; }
        public int StockMovementID { get; set; }
        public int ItemID { get; set; }
        public int ItemGridID { get; set; }
        public string ItemName { get; set; }
        public int ItemUnitID { get; set; }
        public int? FragmentationItemUnitID { get; set; }
        public decimal? FragmentationQuantity { get; set; }
        public decimal? ItemValue { get; set; }
        public decimal? Amount { get; set; }
        public DateTime? ManufactureDate { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public string Batch { get; set; }
        public string AditionalInformation { get; set; }
        public int? SaleOrderID { get; set; }
        public int? SaleOrderItemID { get; set; }
        public int? PurchaseOrderID { get; set; }
        public int? PurchaseOrderItemID { get; set; }
        public int? CouponID { get; set; }
        public int? CouponItemID { get; set; }
        public decimal? BalanceValue { get; set; }
        public decimal? TotalValue { get; set; }
        public decimal? ReceivedValue { get; set; }
        /// <summary>
        /// ReturnAmount and AvailableStock are non-nullable decimals, so they default to 0, while
        /// most other amounts default to null.
        /// </summary>
        public decimal ReturnAmount { get; set; }
        public int? StockPositionID { get; set; }
        public string StockPositionCode { get; set; }
        public int? DestinationStockPositionID { get; set; }
        public string DestinationStockPositionCode { get; set; }
        public decimal AvailableStock { get; set; }

        // Nav property
        public Item Item { get; set; }
        public List<ItemUnit> ItemUnitList { get; set; }
    }
}
