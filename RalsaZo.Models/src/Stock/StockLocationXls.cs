/*
 * Represents one spreadsheet row of stock for a location, position and item, and compares that row
 * with a StockLocationExport. The constructor starts RecordOperation at None and gives
 * RecordDifferentFields an empty list. AreEqual turns each field pair into strings and passes it
 * through CheckField, which sets a shared hasChanges flag and appends a readable note for each
 * mismatch. The result is true only when no pair differed.
 */
using System.Collections.Generic;
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Stock
{
    public class StockLocationXls
    {
        public int StockLocationID { get; set; }

        public string StockLocationName { get; set; }

        public int? StockPositionID { get; set; }

        public string StockPositionCode { get; set; }

        public int ItemID { get; set; }

        public int? ItemGridID { get; set; }

        public string ItemBarcode { get; set; }

        public string ItemDescription { get; set; }

        public decimal Amount { get; set; }

        public decimal? MovementAmount { get; set; }

        public string Erros { get; set; }

        public int RowNumber { get; set; }

        public RecordOperations RecordOperation { get; set; }

        public List<string> RecordDifferentFields { get; set; }

        public StockLocationXls()
        {
            RecordOperation = RecordOperations.None;
            RecordDifferentFields = new List<string>();
        }

        /// <summary>
        /// The out list is created anew on every call. The two position fields are compared only
        /// when usePosition is true.
        /// </summary>
        public bool AreEqual(StockLocationExport stockCompare, bool usePosition, out List<string> differentFiels)
        {
            differentFiels = new List<string>();
            bool hasChanges = false;

            CheckField(StockLocationID.ToString(), stockCompare.StockLocationID.ToString(), "Código Sistema", ref hasChanges, ref differentFiels);
            CheckField(StockLocationName, stockCompare.Name, "Local de Estoque", ref hasChanges, ref differentFiels);
            
            if (usePosition)
            {
                CheckField(StockPositionID.ToString(), stockCompare.StockPositionID.ToString(), "Código Sistema Posição", ref hasChanges, ref differentFiels);
                CheckField(StockPositionCode, stockCompare.PositionCode, "Posição", ref hasChanges, ref differentFiels);
            }

            CheckField(ItemID.ToString(), stockCompare.ItemID.ToString(), "Código Sistema Produto", ref hasChanges, ref differentFiels);
            CheckField(ItemGridID.ToString(), stockCompare.ItemGridID.ToString(), "Código Sistema Produto Grade", ref hasChanges, ref differentFiels);
            CheckField(ItemBarcode, stockCompare.ItemBarcode, "Código de Barras", ref hasChanges, ref differentFiels);
            CheckField(ItemDescription, stockCompare.ItemDescription, "Produto", ref hasChanges, ref differentFiels);
            CheckField(Amount.ToString(), stockCompare.Amount.ToString(), "Quantidade - Atual", ref hasChanges, ref differentFiels);
            // A null nullable decimal becomes an empty string, so null against 0 counts as a
            // change; for example, it records 'Quantidade - Ajuste ( -> 0)'.
            CheckField(MovementAmount.ToString(), stockCompare.MovementAmount.ToString(), "Quantidade - Ajuste", ref hasChanges, ref differentFiels);

            return !hasChanges;
        }

        private void CheckField(string originalValue, string newValue, string fieldName, ref bool hasChanges, ref List<string> changes)
        {
            // Values match when, once trimmed, they are equal ignoring case under the current
            // culture, so ' abc ' against 'ABC' is no change; two blank or whitespace-only values
            // also count as equal.
            var valuesAreDiferrent = (!string.IsNullOrWhiteSpace(originalValue) && !string.IsNullOrWhiteSpace(newValue) && !originalValue.Trim().Equals(newValue.Trim(), System.StringComparison.CurrentCultureIgnoreCase));
            // A pair where exactly one side is blank counts as a change.
            var valuesIsOneEmpty = ((string.IsNullOrWhiteSpace(originalValue) && !string.IsNullOrWhiteSpace(newValue)) || (!string.IsNullOrWhiteSpace(originalValue) && string.IsNullOrWhiteSpace(newValue)));

            if (valuesAreDiferrent || valuesIsOneEmpty)
            {
                hasChanges = true;
                // The note gives this row's value first and the export's value second, for example
                // 'Produto (Caneta -> Lápis)'.
                changes.Add($"{fieldName} ({originalValue} -> {newValue})");
            }
        }
    }
}
