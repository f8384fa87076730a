/*
 * Holds one line of a synchronized operation: identifiers, pricing, discount, tax, cancellation
 * and batch data, plus linked item, grid, fragmentation and event objects. The getters at the end
 * turn nullable numeric fields into plain doubles, so arithmetic on a record with unset values
 * reads them as 0. The cost getter alone chooses between two fields, taking the first positive
 * one.
 */
using System;
using System.Collections.Generic;
using RalsaZo.Common;
using RalsaZo.Library;

namespace RalsaZo.Models.Sync
{
    public class OperationItem
    {
        public string ID { get; set; }
        public int CouponItemID { get; set; }
        public long ItemID { get; set; }
        public string OperationID { get; set; }
        public long? GridID { get; set; }
        public string ItemUnitID { get; set; }
        public string Name { get; set; }
        public double? Cost { get; set; }
        public double? CostValue { get; set; }
        public double? SaleValue { get; set; }
        public double? CurrentValue { get; set; }
        public bool IsPercentDiscount { get; set; }
        public double DiscountPercent { get; set; }
        public double DiscountValue { get; set; }
        public double? Amount { get; set; }
        public double? UnitValue { get; set; }
        public double? TotalValue { get; set; }
        public double ItemTax { get; set; }
        public double GlobalTax { get; set; }
        public bool IsCanceled { get; set; }
        public DateTime? CancelDate { get; set; }
        public long? CancelUserID { get; set; }
        public long? DiscountUserID { get; set; }
        public string Barcode { get; set; }
        public string MeasureUnit { get; set; }
        public string Source { get; set; }
        public string TotalTaxCode { get; set; }
        public int ValueDecimalPlaces { get; set; }
        public int AmountDecimalPlaces { get; set; }
        public DateTime? OrderDate { get; set; }
        public int CstId { get; set; }
        public int? TaxNcmCodeID { get; set; }
        public string TaxNcmCode { get; set; }
        public string TaxNcmCodeNumber { get; set; }
        public int? TaxNcmCodeException { get; set; }
        public string TaxNcmCodeTotalTax { get; set; }
        public int? CestID { get; set; }
        public string CestCode { get; set; }
        public bool MovesStock { get; set; }
        public bool IsCourtesy { get; set; }
        public int? ItemTypeID { get; set; }
        public string ParentOperationItemID { get; set; }
        public bool IsTip { get; set; }
        /// <summary>
        /// These linked objects are virtual, so a subclass can override them; nothing in this class
        /// fills them.
        /// </summary>
        public virtual Item Item { get; set; }
        public virtual Grid Grid { get; set; }
        public virtual Fragmentation Fragmentation { get; set; }
        public virtual List<ItemEvent> ItemEvents { get; set; }
        public string PBMAuthID { get; set; }
        public int? PBMType { get; set; }
        public string TEFData { get; set; }
        public long ApprovalUserID { get; set; }
        public int? PreSaleID { get; set; }
        public string FiscalProductCode { get; set; }
        public string Batch { get; set; }
        public DateTime? ManufactureDate { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public double? Returned { get; set; }

        /// <summary>
        /// A null Amount and an Amount of 0 both return 0, so callers cannot tell an unset quantity
        /// from a zero one.
        /// </summary>
        public double GetAmount() => Amount ?? 0;
        public double GetTotalValue() => TotalValue ?? 0;

        public double GetSaleValue() => SaleValue ?? 0;

        /// <summary>
        /// Cost wins only when it is above 0; otherwise CostValue is used only when it is above 0;
        /// anything else gives 0. For example, Cost 0 and CostValue 12.5 returns 12.5, Cost 8 and
        /// CostValue 12.5 returns 8, and Cost null with CostValue -3 returns 0, because negative
        /// values never pass either check.
        /// </summary>
        public double GetCostValue()
            => Cost.HasValue && Cost > 0 ? Cost.Value :
                CostValue.HasValue && CostValue > 0 ? CostValue.Value : 0;

        public double GetCurrentValue() => CurrentValue ?? 0;

        public double GetUnitValue() => UnitValue ?? 0;
    }
}
