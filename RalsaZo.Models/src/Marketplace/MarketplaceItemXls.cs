/*
 * Represents one spreadsheet row of marketplace item data, with every cell kept as text, plus a
 * row number, error text and a list of differing fields. AreEqual compares this row, taken as the
 * original, against another row field by field through CheckField. CheckField builds a readable
 * "field (old -> new)" entry for each mismatch, and AreEqual returns true only when no entry was
 * produced. AreImageDuplicate separately checks whether an item repeats any of its four image
 * values.
 */
using RalsaZo.Models.Common;
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Marketplace
{
    public class MarketplaceItemXls
    {

        /// <summary>
        /// Nullable, unlike the text cells; AreEqual does not compare it.
        /// </summary>
        public int? ItemID { get; set; }
        public string InternalCode { get; set; }
        public string BarCode { get; set; }
        public string ItemName { get; set; }
        public string Brand { get; set; }
        public string Unit { get; set; }
        public string MovementStock { get; set; }
        public string QuantityStock { get; set; }
        public string MarketplacePrice { get; set; }
        public string Heigth { get; set; }
        public string Width { get; set; }
        public string Depth { get; set; }
        public string Weight { get; set; }
        public string SellMarketplace { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        public string Ncm { get; set; }
        public string Origin { get; set; }
        public string Cest { get; set; }
        public string Image1 { get; set; }
        public string Image2 { get; set; }
        public string Image3 { get; set; }
        public string Image4 { get; set; }
        /// <summary>
        /// Error, RowNumber, RecordOperation and RecordDifferentFields are not among the fields
        /// AreEqual compares.
        /// </summary>
        public string Error { get; set; }
        public int RowNumber { get; set; }
        public RecordOperations RecordOperation { get; set; }
        public List<string> RecordDifferentFields { get; set; }

        /// <summary>
        /// Starts the row with RecordOperations.None and an empty difference list, so callers can
        /// add to RecordDifferentFields without a null check.
        /// </summary>
        public MarketplaceItemXls()
        {
            this.RecordOperation = RecordOperations.None;
            this.RecordDifferentFields = new List<string>();
        }

        /// <summary>
        /// Reads only the passed item's images, not this instance's. Null or empty values never
        /// match, so an item with all four blank returns false at once. Otherwise it returns true
        /// as soon as two non-empty images are equal by ordinal, case-sensitive comparison: Image1
        /// "a.jpg" and Image3 "a.jpg" gives true, while "A.jpg" and "a.jpg" does not.
        /// </summary>
        public bool AreImageDuplicate(MarketplaceItemXls item)
        {
            if (string.IsNullOrEmpty(item.Image1) 
                && string.IsNullOrEmpty(item.Image2) 
                && string.IsNullOrEmpty(item.Image3) 
                && string.IsNullOrEmpty(item.Image4))
            {
                return false;
            }
            if (!string.IsNullOrEmpty(item.Image1) && !string.IsNullOrEmpty(item.Image2) && item.Image2.Equals(item.Image1))
            {
                return true;
            }
            if (!string.IsNullOrEmpty(item.Image1) && !string.IsNullOrEmpty(item.Image3) && item.Image3.Equals(item.Image1))
            {
                return true;
            }
            if (!string.IsNullOrEmpty(item.Image1) && !string.IsNullOrEmpty(item.Image4) && item.Image4.Equals(item.Image1))
            {
                return true;
            }
            if (!string.IsNullOrEmpty(item.Image2) && !string.IsNullOrEmpty(item.Image1) && item.Image2.Equals(item.Image1))
            {
                return true;
            }
            if (!string.IsNullOrEmpty(item.Image2) && !string.IsNullOrEmpty(item.Image3) && item.Image2.Equals(item.Image3))
            {
                return true;
            }
            if (!string.IsNullOrEmpty(item.Image2) && !string.IsNullOrEmpty(item.Image4) && item.Image2.Equals(item.Image4))
            {
                return true;
            }
            if (!string.IsNullOrEmpty(item.Image3) && !string.IsNullOrEmpty(item.Image1) && item.Image3.Equals(item.Image1))
            {
                return true;
            }
            if (!string.IsNullOrEmpty(item.Image3) && !string.IsNullOrEmpty(item.Image2) && item.Image3.Equals(item.Image2))
            {
                return true;
            }
            if (!string.IsNullOrEmpty(item.Image3) && !string.IsNullOrEmpty(item.Image4) && item.Image3.Equals(item.Image4))
            {
                return true;
            }
            if (!string.IsNullOrEmpty(item.Image4) && !string.IsNullOrEmpty(item.Image1) && item.Image4.Equals(item.Image1))
            {
                return true;
            }
            if (!string.IsNullOrEmpty(item.Image4) && !string.IsNullOrEmpty(item.Image2) && item.Image4.Equals(item.Image2))
            {
                return true;
            }
            if (!string.IsNullOrEmpty(item.Image4) && !string.IsNullOrEmpty(item.Image3) && item.Image4.Equals(item.Image3))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs CheckField on all 22 content fields without stopping at the first mismatch, so
        /// differentFields lists every difference in the fixed order below. The labels passed are
        /// the user-facing names that appear in each entry. differentFields is always a fresh list
        /// and is empty when the method returns true.
        /// </summary>
        public bool AreEqual(MarketplaceItemXls itemCompare, out List<string> differentFields)
        {
            differentFields = new List<string>();
            bool hasChanges = false;

            CheckField(this.InternalCode, itemCompare.InternalCode, "Código Interno", ref hasChanges, ref differentFields);
            CheckField(this.BarCode, itemCompare.BarCode, "Código de Barras", ref hasChanges, ref differentFields);
            CheckField(this.ItemName, itemCompare.ItemName, "Nome no Marketplace", ref hasChanges, ref differentFields);
            CheckField(this.Brand, itemCompare.Brand, "Marca", ref hasChanges, ref differentFields);
            CheckField(this.Unit, itemCompare.Unit, "Unidade", ref hasChanges, ref differentFields);
            CheckField(this.MovementStock, itemCompare.MovementStock, "Movimenta Estoque", ref hasChanges, ref differentFields);
            CheckField(this.QuantityStock, itemCompare.QuantityStock, "Quantidade Estoque", ref hasChanges, ref differentFields);
            CheckField(this.MarketplacePrice, itemCompare.MarketplacePrice, "Preço Marketplace", ref hasChanges, ref differentFields);
            CheckField(this.Heigth, itemCompare.Heigth, "Altura (cm)", ref hasChanges, ref differentFields);
            CheckField(this.Width, itemCompare.Width, "Largura (cm)", ref hasChanges, ref differentFields);
            CheckField(this.Depth, itemCompare.Depth, "Profundidade (cm)", ref hasChanges, ref differentFields);
            CheckField(this.Weight, itemCompare.Weight, "Peso (Kg)", ref hasChanges, ref differentFields);
            CheckField(this.SellMarketplace, itemCompare.SellMarketplace, "Vender no Marketplace", ref hasChanges, ref differentFields);
            CheckField(this.Description, itemCompare.Description, "Descrição do Produto", ref hasChanges, ref differentFields);
            CheckField(this.Type, itemCompare.Type, "Tipo", ref hasChanges, ref differentFields);
            CheckField(this.Ncm, itemCompare.Ncm, "NCM", ref hasChanges, ref differentFields);
            CheckField(this.Origin, itemCompare.Origin, "Origem", ref hasChanges, ref differentFields);
            CheckField(this.Cest, itemCompare.Cest, "CEST", ref hasChanges, ref differentFields);
            // Image values are compared like any other text, so values differing only in case or
            // surrounding spaces count as equal.
            CheckField(this.Image1, itemCompare.Image1, "Image1", ref hasChanges, ref differentFields);
            CheckField(this.Image2, itemCompare.Image2, "Image2", ref hasChanges, ref differentFields);
            CheckField(this.Image3, itemCompare.Image3, "Image3", ref hasChanges, ref differentFields);
            CheckField(this.Image4, itemCompare.Image4, "Image4", ref hasChanges, ref differentFields);

            return !hasChanges;
        }

        /// <summary>
        /// Treats null, empty and whitespace-only as the same blank value, and compares non-blank
        /// values after trimming, ignoring case under the current culture. A change is recorded
        /// when both are non-blank and differ, or when exactly one is blank. Example: " Caixa" vs
        /// "CAIXA" matches, and null vs "  " matches. "" vs "UN" for Unidade adds "Unidade ( -&gt;
        /// UN)", because a null or empty original formats as nothing. The untrimmed values are
        /// written into the entry.
        /// </summary>
        private void CheckField(string originalValue, string newValue, string fieldName, ref bool hasChanges, ref List<string> changes)
        {
            if ((!string.IsNullOrWhiteSpace(originalValue) && !string.IsNullOrWhiteSpace(newValue) && !originalValue.Trim().Equals(newValue.Trim(), StringComparison.CurrentCultureIgnoreCase))
                || (string.IsNullOrWhiteSpace(originalValue) && !string.IsNullOrWhiteSpace(newValue))
                || (!string.IsNullOrWhiteSpace(originalValue) && string.IsNullOrWhiteSpace(newValue))
                )
            {
                // Only ever set to true here, so a true from an earlier field survives later
                // matching fields.
                hasChanges = true;
                changes.Add(string.Format("{0} ({1} -> {2})", fieldName, originalValue, newValue));
            }
        }
    }
}
