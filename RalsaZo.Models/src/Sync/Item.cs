/*
 * Catalog item for sync, carrying prices, scale use, tax codes (NCM, CEST, CST), stock flags and
 * combo or combined-item settings. A string ID sits beside the numeric ItemID and OfflineID.
 * LastChange is not nullable while SyncDate is, so an item can carry a change time without any
 * sync time.
 */
using System;

namespace RalsaZo.Models.Sync
{
    public class Item
    {
        public string ID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Prices and taxes are double, so moving them into the decimal value fields of sale models
        /// needs an explicit conversion.
        /// </summary>
        public double CostValue { get; set; }
        public double SaleValue { get; set; }
        public bool UseBalance { get; set; }
        public string BalanceCode { get; set; }
        public bool IsGrid { get; set; }
        public double ItemTax { get; set; }
        public double GlobalTax { get; set; }
        public string Barcode { get; set; }
        public string MeasureUnit { get; set; }
        public string TaxSituation { get; set; }
        public string Source { get; set; }
        /// <summary>
        /// Both quantities are nullable doubles and nothing here keeps them in step.
        /// </summary>
        public double? OriginalQuantity { get; set; }
        public double? ActualQuantity { get; set; }
        public int? CstId { get; set; }
        public int? TaxNcmCodeID { get; set; }
        public string TaxNcmCode { get; set; }
        public string TaxNcmCodeNumber { get; set; }
        public int? TaxNcmCodeException { get; set; }
        public string TaxNcmCodeTotalTax { get; set; }
        public bool MovesStock { get; set; }
        public int? CestID { get; set; }
        public string CestCode { get; set; }
        public string ClearName { get; set; }
        public DateTime? SyncDate { get; set; }
        public int? ItemTypeID { get; set; }
        public bool IsActive { get; set; }
        public bool IsCombo { get; set; }
        public bool IsCombined { get; set; }
        /// <summary>
        /// Min and max are separate nullable ints, and nothing here checks that min is not above
        /// max.
        /// </summary>
        public int? CombinedQuantityMin { get; set; }
        public int? CombinedQuantityMax { get; set; }
        public int? CombinedTypeCalculation { get; set; }
        public int? CategoryID { get; set; }
        public int? SubcategoryID { get; set; }
        public int ItemID { get; set; }
        public string OfflineID { get; set; }
        public int ItemUnitID { get; set; }
        public bool InStock { get; set; }
        public bool InMoveStockComposite { get; set; }
        /// <summary>
        /// A nullable decimal, unlike the double quantities above.
        /// </summary>
        public decimal? FragmentationQuantity { get; set; }
        public DateTime LastChange { get; set; }
    }
}
