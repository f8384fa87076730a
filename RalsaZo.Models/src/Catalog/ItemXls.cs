/*
 * Extends Item with text-valued attribute columns, row bookkeeping (row number, error, warning,
 * record operation, differing fields) and a field-by-field comparison against another instance.
 * AreEqual walks a fixed sequence of fields and hands each pair to one of three CheckField
 * overloads, chosen by the field's type. Each overload labels the field with GetEnumDescription of
 * its ItemFileColumnTypes value. When it finds a difference, it appends "label (old -> new)" to a
 * list shared by reference and sets a shared hasChanges flag. The flag only ever moves from false
 * to true, so AreEqual reports equality only when no pair differed.
 */
using RalsaZo.Models.Common;
using RalsaZo.Models.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalsaZo.Models.Catalog
{
    public class ItemXls : Item
    {
        /// <summary>
        /// Attribute values kept as text; those that AreEqual checks go through the string
        /// overload, so null, empty and whitespace-only values match each other, and values equal
        /// after trimming and ignoring case count as equal.
        /// </summary>
        public string ItemType { get; set; }
        public string ItemUnitName { get; set; }
        public string CategoryName { get; set; }
        public string SubcategoryName { get; set; }
        public string ActiveValue { get; set; }
        public string InStockValue { get; set; }
        public string StockMinimumValue { get; set; }
        public string StockCurrentValue { get; set; }
        public string BrandName { get; set; }
        public string TaxItemTypeValue { get; set; }
        public string NcmCode { get; set; }
        public string CfopCode { get; set; }
        public string CstDescription { get; set; }
        public string CestCode { get; set; }
        public string PdvGroup { get; set; }
        public string PdvCombo { get; set; }
        public string EcommerceCategoryName { get; set; }
        public string EcommerceSubcategoryName { get; set; }
        public string ControlledSaleValue { get; set; }
        /// <summary>
        /// Nullable id that AreEqual lifts to decimal? to reuse the decimal overload: null against
        /// null is equal, and null against a number is a change.
        /// </summary>
        public int? InvoiceModelID { get; set; }
        /// <summary>
        /// Tax fields are text as well, so a rate written "18" and one written "18.00" are reported
        /// as different, because the string overload compares text, not numbers.
        /// </summary>
        public string IcmsCST { get; set; }
        public string IcmsAliq { get; set; }
        public string IcmsReductionPercentual { get; set; }
        public string IcmsFCPAliquote { get; set; }
        public string IcmsSTCST { get; set; }
        public string IcmsSTAliq { get; set; }
        public string IcmsSTSubstitutionAliquote { get; set; }
        public string IcmsSTModeAliquote { get; set; }
        public string IcmsSTReductionPercentual { get; set; }
        public string IcmsSTFCPAliquote { get; set; }
        public string PisCST { get; set; }
        public string PisAliq { get; set; }
        public string CofinsCST { get; set; }
        public string CofinsAliq { get; set; }
        public string Error { get; set; }
        public string Warning { get; set; }
        public int RowNumber { get; set; }
        public RecordOperations RecordOperation { get; set; }
        public List<string> RecordDifferentFields { get; set; }
        /// <summary>
        /// Similarity score (0-100) of the exported item, a column of the ItemExport result.
        /// </summary>
        public int SimilarityQuantity { get; set; }
        /// <summary>
        /// Sets RecordOperation to RecordOperations.None and RecordDifferentFields to an empty
        /// list, so a fresh instance has no operation set and can take differences without a null
        /// check.
        /// </summary>
        public ItemXls()
        {
            RecordOperation = RecordOperations.None;
            RecordDifferentFields = new List<string>();
        }

        /// <summary>
        /// Compares this instance, the old side of each message, with itemCompare, the new side,
        /// and returns true only when no compared field differs. differentFiels is always a new
        /// list, filled in the order the checks run with one entry per difference. itemCompare must
        /// not be null, since its members are read directly.
        /// </summary>
        public bool AreEqual(ItemXls itemCompare, out List<string> differentFiels)
        {
            differentFiels = new List<string>();
            // Passed by ref to every check; the overloads only ever set it to true, so a single
            // differing field is enough to make the method return false.
            bool hasChanges = false;
            // Each call resolves to the CheckField overload matching the field's type (decimal?,
            // bool or string), and that overload decides how blank and differing values are
            // judged.
            CheckField(BarCode, itemCompare.BarCode, ItemFileColumnTypes.BarCode, ref hasChanges, ref differentFiels);
            CheckField(ItemType, itemCompare.ItemType, ItemFileColumnTypes.ItemType, ref hasChanges, ref differentFiels);
            CheckField(Name, itemCompare.Name, ItemFileColumnTypes.Name, ref hasChanges, ref differentFiels);
            CheckField(Cost, itemCompare.Cost, ItemFileColumnTypes.Cost, ref hasChanges, ref differentFiels);
            CheckField(SaleValue, itemCompare.SaleValue, ItemFileColumnTypes.SaleValue, ref hasChanges, ref differentFiels);
            CheckField(WholesaleValue, itemCompare.WholesaleValue, ItemFileColumnTypes.WholesaleValue, ref hasChanges, ref differentFiels);
            CheckField(WholesaleAmount, itemCompare.WholesaleAmount, ItemFileColumnTypes.WholesaleAmount, ref hasChanges, ref differentFiels);
            CheckField(ItemUnitName, itemCompare.ItemUnitName, ItemFileColumnTypes.ItemUnitName, ref hasChanges, ref differentFiels);
            CheckField(ActiveValue, itemCompare.ActiveValue, ItemFileColumnTypes.Active, ref hasChanges, ref differentFiels);
            CheckField(CategoryName, itemCompare.CategoryName, ItemFileColumnTypes.CategoryName, ref hasChanges, ref differentFiels);
            CheckField(SubcategoryName, itemCompare.SubcategoryName, ItemFileColumnTypes.SubcategoryName, ref hasChanges, ref differentFiels);
            CheckField(InStockValue, itemCompare.InStockValue, ItemFileColumnTypes.InStockValue, ref hasChanges, ref differentFiels);
            CheckField(StockMinimum, itemCompare.StockMinimum, ItemFileColumnTypes.StockMinimumValue, ref hasChanges, ref differentFiels);
            CheckField(StockCurrent, itemCompare.StockCurrent, ItemFileColumnTypes.StockCurrentValue, ref hasChanges, ref differentFiels);
            CheckField(InternalCode, itemCompare.InternalCode, ItemFileColumnTypes.InternalCode, ref hasChanges, ref differentFiels);
            // Each tag of this item is looked up in itemCompare's tags by exact, case-sensitive
            // name. A match passes the same name and adds nothing, while no match compares against
            // null and is reported: "Promo" against only "promo" yields "label (Promo -> )". Tags
            // found only on itemCompare are never visited.
            foreach (var t in Tags) CheckField(t.Name, itemCompare.Tags?.FirstOrDefault(a => a.Name.Equals(t.Name))?.Name, ItemFileColumnTypes.Tags, ref hasChanges, ref differentFiels);
            CheckField(TaxItemTypeValue, itemCompare.TaxItemTypeValue, ItemFileColumnTypes.TaxItemTypeValue, ref hasChanges, ref differentFiels);
            CheckField(NcmCode, itemCompare.NcmCode, ItemFileColumnTypes.NcmCode, ref hasChanges, ref differentFiels);
            CheckField(CfopCode, itemCompare.CfopCode, ItemFileColumnTypes.CfopCode, ref hasChanges, ref differentFiels);
            CheckField(BrandName, itemCompare.BrandName, ItemFileColumnTypes.BrandName, ref hasChanges, ref differentFiels);
            CheckField(Model, itemCompare.Model, ItemFileColumnTypes.Model, ref hasChanges, ref differentFiels);
            CheckField(BalanceCode, itemCompare.BalanceCode, ItemFileColumnTypes.BalanceCode, ref hasChanges, ref differentFiels);
            CheckField(CstDescription, itemCompare.CstDescription, ItemFileColumnTypes.CstDescription, ref hasChanges, ref differentFiels);
            CheckField(CestCode, itemCompare.CestCode, ItemFileColumnTypes.CestCode, ref hasChanges, ref differentFiels);
            CheckField(PdvGroup, itemCompare.PdvGroup, ItemFileColumnTypes.PdvGroup, ref hasChanges, ref differentFiels);
            CheckField(PdvCombo, itemCompare.PdvCombo, ItemFileColumnTypes.PdvCombo, ref hasChanges, ref differentFiels);
            CheckField(EcommerceCategoryName, itemCompare.EcommerceCategoryName, ItemFileColumnTypes.EcommerceCategoryName, ref hasChanges, ref differentFiels);
            CheckField(EcommerceSubcategoryName, itemCompare.EcommerceSubcategoryName, ItemFileColumnTypes.EcommerceSubcategoryName, ref hasChanges, ref differentFiels);
            CheckField(EcommerceName, itemCompare.EcommerceName, ItemFileColumnTypes.EcommerceName, ref hasChanges, ref differentFiels);
            CheckField(EcommerceListPrice, itemCompare.EcommerceListPrice, ItemFileColumnTypes.EcommerceListPrice, ref hasChanges, ref differentFiels);
            CheckField(EcommerceSaleValue, itemCompare.EcommerceSaleValue, ItemFileColumnTypes.EcommerceSaleValue, ref hasChanges, ref differentFiels);
            CheckField(Heigth, itemCompare.Heigth, ItemFileColumnTypes.Heigth, ref hasChanges, ref differentFiels);
            CheckField(Width, itemCompare.Width, ItemFileColumnTypes.Width, ref hasChanges, ref differentFiels);
            CheckField(Length, itemCompare.Length, ItemFileColumnTypes.Length, ref hasChanges, ref differentFiels);
            CheckField(GrossWeith, itemCompare.GrossWeith, ItemFileColumnTypes.GrossWeith, ref hasChanges, ref differentFiels);
            CheckField(Description, itemCompare.Description, ItemFileColumnTypes.Description, ref hasChanges, ref differentFiels);
            CheckField(Warranty, itemCompare.Warranty, ItemFileColumnTypes.Warranty, ref hasChanges, ref differentFiels);
            CheckField(IncludedItens, itemCompare.IncludedItens, ItemFileColumnTypes.IncludedItens, ref hasChanges, ref differentFiels);
            CheckField(Specification, itemCompare.Specification, ItemFileColumnTypes.Specification, ref hasChanges, ref differentFiels);
            CheckField(IsControlledSale, itemCompare.IsControlledSale, ItemFileColumnTypes.ControlledSale, ref hasChanges, ref differentFiels);
            CheckField(MaxSaleValue, itemCompare.MaxSaleValue, ItemFileColumnTypes.MaxSaleValue, ref hasChanges, ref differentFiels);
            CheckField(AnvisaCode, itemCompare.AnvisaCode, ItemFileColumnTypes.AnvisaCode, ref hasChanges, ref differentFiels);
            CheckField(IntegrationCode, itemCompare.IntegrationCode, ItemFileColumnTypes.IntegrationCode, ref hasChanges, ref differentFiels);
            // Both ids are cast to decimal? so the decimal overload applies; a null id stays null
            // rather than becoming zero, so null against 3 gives "label ( -> 3)".
            CheckField(InvoiceModelID != null ? (decimal?)InvoiceModelID : null, itemCompare.InvoiceModelID != null ? (decimal?)itemCompare.InvoiceModelID : null, ItemFileColumnTypes.InvoiceModel, ref hasChanges, ref differentFiels);
            CheckField(IcmsCST, itemCompare.IcmsCST, ItemFileColumnTypes.IcmsCST, ref hasChanges, ref differentFiels);
            CheckField(IcmsAliq, itemCompare.IcmsAliq, ItemFileColumnTypes.IcmsAliq, ref hasChanges, ref differentFiels);
            CheckField(IcmsReductionPercentual, itemCompare.IcmsReductionPercentual, ItemFileColumnTypes.IcmsReductionPercentual, ref hasChanges, ref differentFiels);
            CheckField(IcmsFCPAliquote, itemCompare.IcmsFCPAliquote, ItemFileColumnTypes.IcmsFCPAliquote, ref hasChanges, ref differentFiels);
            CheckField(IcmsSTCST, itemCompare.IcmsSTCST, ItemFileColumnTypes.IcmsSTCST, ref hasChanges, ref differentFiels);
            CheckField(IcmsSTAliq, itemCompare.IcmsSTAliq, ItemFileColumnTypes.IcmsSTAliq, ref hasChanges, ref differentFiels);
            CheckField(IcmsSTSubstitutionAliquote, itemCompare.IcmsSTSubstitutionAliquote, ItemFileColumnTypes.IcmsSTSubstitutionAliquote, ref hasChanges, ref differentFiels);
            CheckField(IcmsSTModeAliquote, itemCompare.IcmsSTModeAliquote, ItemFileColumnTypes.IcmsSTModeAliquote, ref hasChanges, ref differentFiels);
            CheckField(IcmsSTReductionPercentual, itemCompare.IcmsSTReductionPercentual, ItemFileColumnTypes.IcmsSTReductionPercentual, ref hasChanges, ref differentFiels);
            CheckField(IcmsSTFCPAliquote, itemCompare.IcmsSTFCPAliquote, ItemFileColumnTypes.IcmsSTFCPAliquote, ref hasChanges, ref differentFiels);
            CheckField(PisCST, itemCompare.PisCST, ItemFileColumnTypes.PisCST, ref hasChanges, ref differentFiels);
            CheckField(PisAliq, itemCompare.PisAliq, ItemFileColumnTypes.PisAliq, ref hasChanges, ref differentFiels);
            CheckField(CofinsCST, itemCompare.CofinsCST, ItemFileColumnTypes.CofinsCST, ref hasChanges, ref differentFiels);
            CheckField(CofinsAliq, itemCompare.CofinsAliq, ItemFileColumnTypes.CofinsAliq, ref hasChanges, ref differentFiels);
            
            // Negated because the flag records differences while the method reports equality.
            return !hasChanges;
        }

        /// <summary>
        /// Compares nullable decimals: both null counts as equal, exactly one null counts as a
        /// change, and two values are compared by numeric value. So 10.0 against 10 is equal, while
        /// 10.50 against 12 adds "label (10.50 -&gt; 12)".
        /// </summary>
        private void CheckField(decimal? originalValue, decimal? newValue, ItemFileColumnTypes itemFileCollumnType, ref bool hasChanges, ref List<string> changes)
        {
            var fieldName = itemFileCollumnType.GetEnumDescription();
            // The first clause catches two different numbers, and the second catches a value that
            // appears or disappears; two nulls fail both clauses.
            if ((originalValue.HasValue && newValue.HasValue &&originalValue != newValue) || (originalValue.HasValue != newValue.HasValue))
            {
                hasChanges = true;
                changes.Add($"{fieldName} ({originalValue} -> {newValue})");
            }
        }
        /// <summary>
        /// Used for plain bool fields; any inequality is a change, and the message shows the values
        /// as True/False, for example "label (False -&gt; True)".
        /// </summary>
        private void CheckField(bool originalValue, bool newValue, ItemFileColumnTypes itemFileCollumnType, ref bool hasChanges, ref List<string> changes)
        {
            var fieldName = itemFileCollumnType.GetEnumDescription();
            if (originalValue != newValue)
            {
                hasChanges = true;
                changes.Add($"{fieldName} ({originalValue} -> {newValue})");
            }
        }

        /// <summary>
        /// Compares text so that layout noise is not a change: blank means null, empty or
        /// whitespace only, and two blanks are equal. Non-blank values are trimmed and compared
        /// ignoring case under the current culture, so " Caixa " equals "caixa".
        /// </summary>
        private void CheckField(string originalValue, string newValue, ItemFileColumnTypes itemFileCollumnType, ref bool hasChanges, ref List<string> changes)
        {
            var fieldName = itemFileCollumnType.GetEnumDescription();
            // The three clauses are: both non-blank but different after trimming, blank becoming
            // non-blank, and non-blank becoming blank. For example, "UN" against "   " matches the
            // third clause.
            if ((!string.IsNullOrWhiteSpace(originalValue) && !string.IsNullOrWhiteSpace(newValue) && !originalValue.Trim().Equals(newValue.Trim(), StringComparison.CurrentCultureIgnoreCase)) 
                || (string.IsNullOrWhiteSpace(originalValue) && !string.IsNullOrWhiteSpace(newValue)) || (!string.IsNullOrWhiteSpace(originalValue) && string.IsNullOrWhiteSpace(newValue)))
            {
                hasChanges = true;
                // The message uses the raw, untrimmed values, and a null prints as nothing, so
                // "UN" against null reads "label (UN -> )".
                changes.Add($"{fieldName} ({originalValue} -> {newValue})");
            }
        }


    }
}
