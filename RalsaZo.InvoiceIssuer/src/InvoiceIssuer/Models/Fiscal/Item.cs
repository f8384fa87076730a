/*
 * Holds one item as a flat set of settable properties with no behaviour of its own. Identity,
 * pricing, stock, tax links, fragmentation, e-commerce and dimension data sit side by side, and
 * each consumer reads only the fields it needs.
 */
using System;

namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public class Item
    {
        public int ItemID { get; set; }
        public int ItemUnitID { get; set; }
        /// <summary>
        /// Nullable, unlike ItemUnitID and ItemTypeID, so an item can carry no brand; callers must
        /// check HasValue before reading the value.
        /// </summary>
        public int? BrandID { get; set; }
        public int ItemTypeID { get; set; }
        public string RalsaZoName { get; set; }
        public string Name { get; set; }
        public string BarCode { get; set; }
        public string InternalCode { get; set; }
        public bool InBalance { get; set; }
        public string BalanceCode { get; set; }
        public string Model { get; set; }
        /// <summary>
        /// Cost and SaleValue are decimal, so money arithmetic on them avoids binary floating-point
        /// rounding. Both read 0 when never assigned.
        /// </summary>
        public Decimal Cost { get; set; }
        public Decimal SaleValue { get; set; }
        public bool IsActive { get; set; }
        public bool IsService { get; set; }
        public long TsControl { get; set; }
        public bool InStock { get; set; }
        public bool InGrid { get; set; }
        /// <summary>
        /// Being a plain int, ItemGridID reads 0 when unset and cannot signal absence with null the
        /// way NcmID or CestID can.
        /// </summary>
        public int ItemGridID { get; set; }
        public Decimal StockMinimum { get; set; }
        public Decimal StockCurrent { get; set; }
        public bool InNf { get; set; }
        /// <summary>
        /// The tax links are nullable ints, so an item without them keeps null rather than 0.
        /// </summary>
        public int? TaxItemTypeID { get; set; }
        public int? NcmID { get; set; }
        public string NcmName { get; set; }
        public int? CstID { get; set; }
        public int? CestID { get; set; }
        public bool InComposite { get; set; }
        public bool InFragmentation { get; set; }
        /// <summary>
        /// The fragmentation values are all nullable and independent of the InFragmentation flag.
        /// Nothing here ties them together, so each one may be absent on its own.
        /// </summary>
        public int? FragmentationItemUnitID { get; set; }
        public Decimal? FragmentationQuantity { get; set; }
        public Decimal? FragmentationValue { get; set; }
        public Decimal? FragmentationStockCurrent { get; set; }
        public bool InEcommerce { get; set; }
        public int? CategoryID { get; set; }
        public int? SubcategoryID { get; set; }
        public string EcommerceName { get; set; }
        public Decimal EcommerceListPrice { get; set; }
        public Decimal EcommerceSaleValue { get; set; }
        public bool EcommerceInHomeDestak { get; set; }
        public bool InSpecialDimensions { get; set; }
        /// <summary>
        /// The weight and dimension fields are non-nullable decimals that read 0 when unset.
        /// </summary>
        public Decimal GrossWeith { get; set; }
        public Decimal Heigth { get; set; }
        public Decimal Width { get; set; }
        public Decimal Length { get; set; }
        public string Description { get; set; }
        public string Warranty { get; set; }
        public string Specification { get; set; }
        public string IncludedItens { get; set; }
    }
}
