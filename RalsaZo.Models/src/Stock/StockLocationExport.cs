/*
 * Holds one row of stock-location, item, quantity and inventory data and compares two rows field
 * by field. AreEqual passes chosen fields, converted to strings, to CheckField, which appends a
 * "name (old -> new)" entry and sets a shared flag when a pair differs. AreEqual writes to its out
 * list, not to RecordDifferentFields.
 */
using RalsaZo.Models.Common;
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Stock
{
    public class StockLocationExport
    {
        public int StockLocationID { get; set; }
        public string Name { get; set; }
        public int StorageTypeID { get; set; }
        public string StorageType { get; set; }
        public bool UsePosition { get; set; }
        public bool IsActive { get; set; }
        public bool IsPreDefined { get; set; }
        public int? StockPositionID { get; set; }
        public string PositionCode { get; set; }
        public int ItemID { get; set; }
        public int? ItemGridID { get; set; }
        public string ItemBarcode { get; set; }
        public string ItemDescription { get; set; }
        public decimal Cost { get; set; }
        public decimal SaleValue { get; set; }
        public decimal Amount { get; set; }
        public decimal AmountPendingDelivery { get; set; }
        public decimal? MovementAmount { get; set; }
        public int StockInventoryID { get; set; }
        public DateTime? InventoryStartDate { get; set; }
        public DateTime? InventoryEndDate { get; set; }
        public string ApprovalUserName { get; set; }
        public string Erros { get; set; }
        public int RowNumber { get; set; }
        public RecordOperations RecordOperation { get; set; }
        public List<string> RecordDifferentFields { get; set; }
        public string UnitMeasurement { get; set; }

        /// <summary>
        /// Starting RecordDifferentFields as an empty list lets callers add to it without a null
        /// check.
        /// </summary>
        public StockLocationExport()
        {
            this.RecordOperation = RecordOperations.None;
            this.RecordDifferentFields = new List<string>();
        }

        /// <summary>
        /// Returns true when no compared field differs; differentFiels is a fresh list either way.
        /// stockCompare must not be null. Cost, StorageType and the inventory fields are not
        /// compared.
        /// </summary>
        public bool AreEqual(StockLocationExport stockCompare, bool usePosition, out List<string> differentFiels)
        {
            differentFiels = new List<string>();
            bool hasChanges = false;

            CheckField(this.StockLocationID.ToString(), stockCompare.StockLocationID.ToString(), "Código Sistema", ref hasChanges, ref differentFiels);
            CheckField(this.Name, stockCompare.Name, "Local de Estoque", ref hasChanges, ref differentFiels);
            // Position fields join the comparison only when usePosition is true; otherwise
            // differing positions still count as equal.
            if (usePosition)
            {
                CheckField(this.StockPositionID.ToString(), stockCompare.StockPositionID.ToString(), "Código Sistema Posição", ref hasChanges, ref differentFiels);
                CheckField(this.PositionCode, stockCompare.PositionCode, "Posição", ref hasChanges, ref differentFiels);
            }

            
            CheckField(this.ItemID.ToString(), stockCompare.ItemID.ToString(), "Código Sistema Produto", ref hasChanges, ref differentFiels);
            // A null ItemGridID turns into an empty string, which CheckField treats as blank, so
            // null against a value counts as a change.
            CheckField(this.ItemGridID.ToString(), stockCompare.ItemGridID.ToString(), "Código Sistema Produto Grade", ref hasChanges, ref differentFiels);
            CheckField(this.ItemBarcode, stockCompare.ItemBarcode, "Código de Barras", ref hasChanges, ref differentFiels);
            CheckField(this.ItemDescription, stockCompare.ItemDescription, "Produto", ref hasChanges, ref differentFiels);
            // Four-place formatting makes 1.5 and 1.50000 both "1.5000", so trailing zeros never
            // register as changes; further digits are rounded away.
            CheckField(this.SaleValue.ToString("0.0000"), stockCompare.SaleValue.ToString("0.0000"), "Preço de Venda (un.)", ref hasChanges, ref differentFiels);
            CheckField(this.Amount.ToString("0.0000"), stockCompare.Amount.ToString("0.0000"), "Quantidade - Atual", ref hasChanges, ref differentFiels);
            CheckField(this.AmountPendingDelivery.ToString("0.0000"), stockCompare.AmountPendingDelivery.ToString("0.0000"), "Quantidade - Pendente Entrega", ref hasChanges, ref differentFiels);

            CheckField(this.UnitMeasurement, stockCompare.UnitMeasurement, "Unidade de Medida", ref hasChanges, ref differentFiels);
            return !hasChanges;
        }

        private void CheckField(string originalValue, string newValue, string fieldName, ref bool hasChanges, ref List<string> changes)
        {
            // Two blanks (null, empty or whitespace) match; a blank against a non-blank is a
            // change; two non-blanks are trimmed and compared case-insensitively, so " Box" equals
            // "box". Example: Names "A" and "B" add "Local de Estoque (A -> B)".
            if (!string.IsNullOrWhiteSpace(originalValue) && !string.IsNullOrWhiteSpace(newValue) && !originalValue.Trim().Equals(newValue.Trim(), StringComparison.CurrentCultureIgnoreCase) ||
                (string.IsNullOrWhiteSpace(originalValue) && !string.IsNullOrWhiteSpace(newValue)) ||
                (!string.IsNullOrWhiteSpace(originalValue) && string.IsNullOrWhiteSpace(newValue)))
            {
                hasChanges = true;
                changes.Add($"{fieldName} ({originalValue} -> {newValue})");
            }
        }
    }
}
