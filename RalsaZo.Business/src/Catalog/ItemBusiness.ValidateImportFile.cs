/*
 * Checks a product import sheet held in a DataTable and turns each row into an ItemXls that
 * carries at most one error message and one warning message. ValidateImportFile first finds the
 * template's columns by header name and throws when a required one is missing. It then reads every
 * row into typed or text fields, and runs file-wide passes over recordsList: duplicates, required
 * values, NCM and CFOP, origin, tax item type, scale codes, prices and tax CSTs. When
 * checkInDatabase is set, it loads the stored items and lookup tables once, matches each row
 * without an error by barcode and by names, queues unknown units, brands, categories, tags, POS
 * groups and tax rules for creation, and marks the row Insert, Update or None. Most passes assign
 * Error or Warning, so the last failing pass decides the message a row shows. The collected lists
 * go into ImportTableValidate, which FormatImportTableValidate receives before the method returns.
 */
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Tax;
using RalsaZo.DataAccess.Catalog;
using RalsaZo.DataAccess.Configuration;
using RalsaZo.DataAccess.Ecommerce;
using RalsaZo.DataAccess.Tax;
using RalsaZo.Library;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Ecommerce;
using RalsaZo.Models.General;
using RalsaZo.Models.Tax;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;
using Category = RalsaZo.Models.Sync.Category;
using Subcategory = RalsaZo.Models.Sync.SubCategory;
using Tag = RalsaZo.Models.Sync.Tag;
using EnumHelper = RalsaZo.Models.Utils.EnumHelper;

namespace RalsaZo.Business.Catalog
{
    public partial class ItemBusiness : IValidateImportFile
    {
        /// <summary>
        /// Set by the caller to import rows whose CFOP is missing from the transaction nature.
        /// </summary>
        public bool HasMissingCfop { get; set; }

        /// <summary>
        /// Accepted yes/no answers of the import sheet, after UnformatText ("Sim", "Não").
        /// </summary>
        private static readonly string[] AllowedAnswers = { "sim", "nao" };

        /// <summary>
        /// Método responsável por consistir um Table importado
        /// </summary>
        /// <param name="dataTable">Tabela contendo todos os dados de um arquivo importado pelo usuário</param>
        public ImportTableValidate ValidateImportFile(DataTable dataTable, bool checkInDatabase, bool ignoreForBrabedor = false)
        {
            // ImportTableValidate is filled only at the very end, after every pass has run. An
            // exception thrown anywhere earlier therefore returns nothing partial to the caller;
            // the caller gets only the exception message.
            ImportTableValidate importTableValidate = new ImportTableValidate();
            var stopValidateColumns = System.Diagnostics.Stopwatch.StartNew();

            // These are the column definitions of the import template. Each one has a Name that is
            // compared with the sheet header, IsRequired and IsReadonly flags, and a ColumnIndex
            // that the loop below sets for this particular sheet.
            List<ItemFileColumn> itemColumnList = ListFileColumns();
            // This collects one message per missing required column, so the user sees every
            // missing column in a single exception instead of fixing them one upload at a time.
            List<String> errorColumnNames = new List<String>();
            
            // Holds one ItemXls per data row, in sheet order, with empty rows included. Every
            // later pass walks this list and writes Error, Warning, derived flags and IDs onto its
            // entries.
            List<ItemXls> recordsList = new List<ItemXls>();
            // This list and the ones after it gather reference records that are not stored yet and
            // must be created. Only the database pass fills them, so they stay empty when
            // checkInDatabase is false. All of them are handed to the result at the end.
            List<ItemUnit> itemUnitList = new List<ItemUnit>();
            List<Brand> brandList = new List<Brand>();
            List<Category> categoryList = new List<Category>();
            List<Subcategory> subcategoryList = new List<Subcategory>();
            List<EcommerceCategory> ecommerceCategoryList = new List<EcommerceCategory>();
            List<EcommerceSubcategory> ecommerceSubcategoryList = new List<EcommerceSubcategory>();
            List<PosButtonGroup> posButtonGroupList = new List<PosButtonGroup>();
            List<Tag> tagList = new List<Tag>();
            // Holds the tax rules queued for creation. The database pass adds to it and also
            // searches it, so a rule identical to one queued by an earlier row is not queued a
            // second time.
            List<TaxCalc> taxCalcList = new List<TaxCalc>();

            #region Validar as colunas

            // Columns are found by name, ignoring case in the current culture, in any order. A
            // missing optional or read-only column keeps index -1.
            foreach (var column in itemColumnList)
            {
                // The index is reset before the search so that -1 reliably means "not found in
                // this sheet", even when the definition already held an index.
                column.ColumnIndex = -1;
                // This is a linear search over the header row, and the first header equal to the
                // name wins. A duplicated header therefore resolves to its leftmost column. For
                // example, headers "Nome" and "NOME" with the name "nome" give index 0.
                for (int ix = 0; ix < dataTable.Columns.Count; ix++)
                    if (dataTable.Columns[ix].ColumnName.Equals(column.Name, StringComparison.CurrentCultureIgnoreCase))
                    {
                        column.ColumnIndex = ix;
                        break;
                    };
                // A missing read-only column is tolerated, and so is a missing optional column.
                // Only a column that is both writable and required produces a message.
                if (column.ColumnIndex == -1 && !column.IsReadonly && column.IsRequired)
                    errorColumnNames.Add(String.Format("Coluna \"{0}\" não encontrada", column.Name));
            }

            #endregion

            #region validar linhas

            // All missing required columns are reported together before any row is read.
            if (errorColumnNames.Count > 0)
                throw new InvalidOperationException(String.Format("O arquivo enviado não possui as mesmas colunas do arquivo modelo.\r\n {0}", String.Join(", ", errorColumnNames)));

            // Every DataTable row is data, because the header was already taken as column names.
            // No row is skipped here, and empty rows are handled inside the loop.
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                // RowNumber is 1-based to match what the user sees, ignoring the header.
                var item = new ItemXls { RowNumber = i + 1 };
                recordsList.Add(item);

                // Each row is read inside try so that an unexpected exception is rethrown with the
                // row number. Ordinary validation failures do not throw; they are stored in
                // item.Error and the loop goes on.
                try
                {
                    var dr = dataTable.Rows[i];

                    // A fully empty row is still kept in recordsList, with its row number and no
                    // data, so row numbers stay aligned with the sheet.
                    if (dr.IsDataRowEmpty(dataTable.Columns.Count)) continue;

                    // fileColumn only receives an out value. Each field below is read by
                    // GetRowValue with its column type and then assigned or parsed from str.
                    ItemFileColumn fileColumn;
                    string str;

                    GetRowValue(ItemFileColumnTypes.BarCode, itemColumnList, dr, out fileColumn, out str);
                    // Only the space character is removed, so "789 1234 5678" becomes
                    // "78912345678". A blank cell becomes an empty string, which later fails the
                    // barcode check.
                    item.BarCode = (!String.IsNullOrWhiteSpace(str) ? str.Replace(" ", string.Empty) : string.Empty);

                    // The item type stays as raw text. It is validated later against listItensType
                    // after UnformatText, and it also feeds IsService and IsKit.
                    GetRowValue(ItemFileColumnTypes.ItemType, itemColumnList, dr, out fileColumn, out str);
                    item.ItemType = str;

                    // The name is checked later for presence and for a maximum of 400 characters.
                    GetRowValue(ItemFileColumnTypes.Name, itemColumnList, dr, out fileColumn, out str);
                    item.Name = str;

                    GetRowValue(ItemFileColumnTypes.Cost, itemColumnList, dr, out fileColumn, out str);
                    // In the else branch, ignoreForBrabedor makes the text parse with the
                    // invariant culture, where '.' is the decimal separator and an empty cell
                    // becomes "0". Otherwise Parser.ToDecimal converts it. Math.Round to 2 places
                    // uses banker's rounding, so 10.125 becomes 10.12 and 10.135 becomes 10.14.
                    decimal cost = new decimal();
                    // A value that fails TryParse in the current culture is reported. An empty
                    // cell is not an error and becomes 0. Each later failing field overwrites
                    // Error, so only the last message per row survives.
                    if (!decimal.TryParse(str, out cost) && !String.IsNullOrWhiteSpace(str))
                        item.Error = "O valor do PREÇO DE CUSTO deve ser númerico. -- Valor Informado: " + str;
                    else
                        item.Cost = ignoreForBrabedor ? Math.Round(decimal.Parse(string.IsNullOrEmpty(str) ? "0" : str, System.Globalization.CultureInfo.InvariantCulture), 2) : Math.Round(Parser.ToDecimal(str), 2);

                    // The retail price follows the same rules as the cost. TryParse in the current
                    // culture decides whether it is an error, the kept value is rounded to 2
                    // places, and the invariant-culture path applies under ignoreForBrabedor.
                    GetRowValue(ItemFileColumnTypes.SaleValue, itemColumnList, dr, out fileColumn, out str);
                    decimal saleValue = new decimal();
                    if (!decimal.TryParse(str, out saleValue) && !String.IsNullOrWhiteSpace(str))
                        item.Error = "O valor do PREÇO VENDA VAREJO deve ser númerico. -- Valor Informado: " + str;
                    else
                        item.SaleValue = ignoreForBrabedor ? Math.Round(decimal.Parse(string.IsNullOrEmpty(str) ? "0" : str, System.Globalization.CultureInfo.InvariantCulture), 2) : Math.Round(Parser.ToDecimal(str), 2);

                    // The wholesale price is parsed like the cost. A positive wholesale price is
                    // later checked against WholesaleAmount, which must then be at least 2.
                    GetRowValue(ItemFileColumnTypes.Wholesale, itemColumnList, dr, out fileColumn, out str);
                    decimal WholesaleValue = new decimal();
                    if (!decimal.TryParse(str, out WholesaleValue) && !String.IsNullOrWhiteSpace(str))
                        item.Error = "O valor do PREÇO VENDA ATACADO deve ser númerico. -- Valor Informado: " + str;
                    else
                        item.WholesaleValue = ignoreForBrabedor ? Math.Round(decimal.Parse(string.IsNullOrEmpty(str) ? "0" : str, System.Globalization.CultureInfo.InvariantCulture), 2) : Math.Round(Parser.ToDecimal(str), 2);

                    // The wholesale quantity keeps 3 decimals and always goes through
                    // Parser.ToDecimal, even with ignoreForBrabedor. For example, 2.4567 is stored
                    // as 2.457.
                    GetRowValue(ItemFileColumnTypes.WholesaleAmount, itemColumnList, dr, out fileColumn, out str);
                    decimal WholesaleAmount = new decimal();
                    if (!decimal.TryParse(str, out WholesaleAmount) && !String.IsNullOrWhiteSpace(str))
                        item.Error = "O valor da QUANTIDADE MÍNIMA ATACADO deve ser númerico. -- Valor Informado: " + str;
                    else
                        item.WholesaleAmount = Math.Round(Parser.ToDecimal(str), 3);

                    // The unit name is kept as text. A blank one fails the unit check later, and a
                    // non-blank one is matched by exact name in the database pass or queued for
                    // creation.
                    GetRowValue(ItemFileColumnTypes.ItemUnit, itemColumnList, dr, out fileColumn, out str);
                    item.ItemUnitName = str;

                    // The active answer is stored as text. It is checked later against
                    // AllowedAnswers after UnformatText and is turned into IsActive in the
                    // database pass.
                    GetRowValue(ItemFileColumnTypes.Active, itemColumnList, dr, out fileColumn, out str);
                    item.ActiveValue = str;

                    // Category and subcategory names are kept as typed. A subcategory without a
                    // category is cleared later with a warning. Both are then resolved to IDs or
                    // queued for creation in the database pass.
                    GetRowValue(ItemFileColumnTypes.Category, itemColumnList, dr, out fileColumn, out str);
                    item.CategoryName = str;

                    GetRowValue(ItemFileColumnTypes.Subcategory, itemColumnList, dr, out fileColumn, out str);
                    item.SubcategoryName = str;

                    // The three stock cells are kept as text here. Only InStockValue is validated;
                    // the minimum and current stock are converted with Parser.ToDecimal in the
                    // database pass.
                    GetRowValue(ItemFileColumnTypes.InStockValue, itemColumnList, dr, out fileColumn, out str);
                    item.InStockValue = str;

                    GetRowValue(ItemFileColumnTypes.StockMinimumValue, itemColumnList, dr, out fileColumn, out str);
                    item.StockMinimumValue = str;

                    GetRowValue(ItemFileColumnTypes.StockCurrentValue, itemColumnList, dr, out fileColumn, out str);
                    item.StockCurrentValue = str;

                    // An internal code longer than 20 characters is later dropped with a warning
                    // rather than rejected.
                    GetRowValue(ItemFileColumnTypes.InternalCode, itemColumnList, dr, out fileColumn, out str);
                    item.InternalCode = str;

                    GetRowValue(ItemFileColumnTypes.Tag, itemColumnList, dr, out fileColumn, out str);
                    // Tags are separated by ';' with at most 10 per row. Each non-blank tag must
                    // be 3 to 50 characters. Blank entries between separators are skipped.
                    if (!String.IsNullOrEmpty(str))
                    {
                        // The Tags list is created only for a non-empty tag cell. A row with an
                        // empty cell keeps Tags null, which the tag-count comparison before an
                        // update relies on.
                        if (item.Tags == null)
                            item.Tags = new List<Tag>();

                        // Split keeps empty entries, so "abc;;def;" yields four entries and counts
                        // as four against the limit of 10, even though it holds only two tags.
                        var innerFields = str.Split(';').ToList();
                        if (innerFields != null && innerFields.Count > 0)
                        {
                            if (innerFields.Count > 10)
                            {
                                item.Error = "As Tags informadas não devem ultrapassar o máximo de 10 por produto";
                                // No tag of this row is read; the rows after it still are.
                                innerFields.Clear();
                            }

                            foreach (var innerStr in innerFields)
                            {
                                // The blank test trims the entry, but the length tests and the
                                // stored Name use the entry as typed. So " ab" passes as 3
                                // characters and is stored with its leading space.
                                if (String.IsNullOrEmpty(innerStr?.Trim())) continue;
                                if (innerStr.Length < 3)
                                {
                                    // The message shows the whole cell, not the offending entry.
                                    // break stops at the first bad tag, and tags accepted before
                                    // it stay in item.Tags.
                                    item.Error = "A Tag informada deve possuir pelo menos 3 characteres. -- Valor Informado: " + str;
                                    break;
                                }
                                if (innerStr.Length > 50)
                                {
                                    item.Error = "A Tag informada deve possuir no máximo 50 characteres. -- Valor Informado: " + str;
                                    break;
                                }
                                // Every imported tag starts active. TagID and ItemID are filled in
                                // the database pass, either from a stored tag or when the tag is
                                // queued as new.
                                item.Tags.Add(new Tag { Name = innerStr, IsActive = true});
                            }
                        }
                    }

                    // The tax item type, NCM and CFOP are kept as text here and checked against
                    // their tables only after all rows have been read.
                    GetRowValue(ItemFileColumnTypes.TaxItemType, itemColumnList, dr, out fileColumn, out str);
                    item.TaxItemTypeValue = str;

                    GetRowValue(ItemFileColumnTypes.Ncm, itemColumnList, dr, out fileColumn, out str);
                    item.NcmCode = str;

                    GetRowValue(ItemFileColumnTypes.Cfop, itemColumnList, dr, out fileColumn, out str);
                    item.CfopCode = str;

                    // Brand and model are free text. The brand is resolved by exact name or queued
                    // for creation in the database pass; the model is copied unchecked.
                    GetRowValue(ItemFileColumnTypes.Brand, itemColumnList, dr, out fileColumn, out str);
                    item.BrandName = str;

                    GetRowValue(ItemFileColumnTypes.Model, itemColumnList, dr, out fileColumn, out str);
                    item.Model = str;

                    // The scale code is checked later. It must be exactly 4 digits, or it is
                    // dropped with a warning and the row still imports.
                    GetRowValue(ItemFileColumnTypes.BalanceCode, itemColumnList, dr, out fileColumn, out str);
                    item.BalanceCode = str;

                    // The origin description is matched later against the nine entries of lisCST,
                    // ignoring case, and its key becomes CstID.
                    GetRowValue(ItemFileColumnTypes.CstDescription, itemColumnList, dr, out fileColumn, out str);
                    item.CstDescription = str;

                    // Text.GetNumericCharacters runs twice, once for the non-zero test and once
                    // for the stored value. So "12.345.67" and "1234567" both store "1234567".
                    GetRowValue(ItemFileColumnTypes.CestCode, itemColumnList, dr, out fileColumn, out str);
                    // A CEST is kept as digits only and only when it is non-zero. Empty or
                    // all-zero input becomes null.
                    if (str != null && Parser.ToInt64(Text.GetNumericCharacters(str)) != 0)
                        item.CestCode = Text.GetNumericCharacters(str);
                    else
                        item.CestCode = null;

                    // The POS group and button must come in pairs. A row with only one of them
                    // loses both later with a warning.
                    GetRowValue(ItemFileColumnTypes.PdvGroup, itemColumnList, dr, out fileColumn, out str);
                    item.PdvGroup = str;

                    GetRowValue(ItemFileColumnTypes.PdvCombo, itemColumnList, dr, out fileColumn, out str);
                    item.PdvCombo = str;

                    // The store category and subcategory follow the same rules as the product
                    // category pair, including the clearing of a subcategory that has no category.
                    GetRowValue(ItemFileColumnTypes.EcommerceCategory, itemColumnList, dr, out fileColumn, out str);
                    item.EcommerceCategoryName = str;

                    GetRowValue(ItemFileColumnTypes.EcommerceSubcategory, itemColumnList, dr, out fileColumn, out str);
                    item.EcommerceSubcategoryName = str;

                    // The store name, together with a positive list or sale price, decides
                    // InEcommerce in the database pass.
                    GetRowValue(ItemFileColumnTypes.EcommerceName, itemColumnList, dr, out fileColumn, out str);
                    item.EcommerceName = str;

                    // Store prices are rounded to 2 places and later capped at 999999 with a
                    // warning. Text that does not parse only records an error and leaves the price
                    // at its default.
                    GetRowValue(ItemFileColumnTypes.EcommerceListPrice, itemColumnList, dr, out fileColumn, out str);
                    decimal ecommerceListPrice = new decimal();
                    if (!decimal.TryParse(str, out ecommerceListPrice) && !String.IsNullOrWhiteSpace(str))
                        item.Error = "O valor do PREÇO DE deve ser númerico. -- Valor Informado: " + str;
                    else
                        item.EcommerceListPrice = Math.Round(Parser.ToDecimal(str), 2);

                    GetRowValue(ItemFileColumnTypes.EcommerceSaleValue, itemColumnList, dr, out fileColumn, out str);
                    decimal ecommerceSaleValue = new decimal();
                    if (!decimal.TryParse(str, out ecommerceSaleValue) && !String.IsNullOrWhiteSpace(str))
                        item.Error = "O valor do PREÇO POR deve ser númerico. -- Valor Informado: " + str;
                    else
                        item.EcommerceSaleValue = Math.Round(Parser.ToDecimal(str), 2);

                    // Height, width, length and weight keep 3 decimals, so 12.3456 becomes 12.346.
                    // Text that does not parse records an error and leaves the field at its
                    // default.
                    GetRowValue(ItemFileColumnTypes.EcommerceHeight, itemColumnList, dr, out fileColumn, out str);
                    decimal heigth = new decimal();
                    if (!decimal.TryParse(str, out heigth) && !String.IsNullOrWhiteSpace(str))
                        item.Error = "O valor de ALTURA (cm) deve ser númerico. -- Valor Informado: " + str;
                    else
                        item.Heigth = Math.Round(Parser.ToDecimal(str), 3);

                    GetRowValue(ItemFileColumnTypes.EcommerceWidth, itemColumnList, dr, out fileColumn, out str);
                    decimal width = new decimal();
                    if (!decimal.TryParse(str, out width) && !String.IsNullOrWhiteSpace(str))
                        item.Error = "O valor de LARGURA (cm) deve ser númerico. -- Valor Informado: " + str;
                    else
                        item.Width = Math.Round(Parser.ToDecimal(str), 3);

                    GetRowValue(ItemFileColumnTypes.EcommerceLength, itemColumnList, dr, out fileColumn, out str);
                    decimal length = new decimal();
                    if (!decimal.TryParse(str, out length) && !String.IsNullOrWhiteSpace(str))
                        item.Error = "O valor de PROFUNDIDADE (cm) deve ser númerico. -- Valor Informado: " + str;
                    else
                        item.Length = Math.Round(Parser.ToDecimal(str), 3);

                    GetRowValue(ItemFileColumnTypes.EcommerceGrossWeith, itemColumnList, dr, out fileColumn, out str);
                    decimal grossWeith = new decimal();
                    if (!decimal.TryParse(str, out grossWeith) && !String.IsNullOrWhiteSpace(str))
                        item.Error = "O valor de PESO (Kg) deve ser númerico. -- Valor Informado: " + str;
                    else
                        item.GrossWeith = Math.Round(Parser.ToDecimal(str), 3);

                    // The store description, warranty, included items and specification are copied
                    // as text without checks.
                    GetRowValue(ItemFileColumnTypes.EcommerceDescription, itemColumnList, dr, out fileColumn, out str);
                    item.Description = str;

                    GetRowValue(ItemFileColumnTypes.EcommerceWarranty, itemColumnList, dr, out fileColumn, out str);
                    item.Warranty = str;

                    GetRowValue(ItemFileColumnTypes.EcommerceIncludedItens, itemColumnList, dr, out fileColumn, out str);
                    item.IncludedItens = str;

                    GetRowValue(ItemFileColumnTypes.EcommerceSpecification, itemColumnList, dr, out fileColumn, out str);
                    item.Specification = str;

                    // The controlled-sale answer must later be one of AllowedAnswers after
                    // UnformatText, and it becomes IsControlledSale in the database pass.
                    GetRowValue(ItemFileColumnTypes.ControlledSaleValue, itemColumnList, dr, out fileColumn, out str);
                    item.ControlledSaleValue = str;

                    // The maximum price is rounded before the zero test, so a value such as 0.004
                    // rounds to 0.00 and is stored as null, exactly like 0.
                    GetRowValue(ItemFileColumnTypes.MaxSaleValue, itemColumnList, dr, out fileColumn, out str);
                    decimal MaxSaleValue = new decimal();
                    if (!decimal.TryParse(str, out MaxSaleValue) && !String.IsNullOrWhiteSpace(str))
                        item.Error = "O valor do PREÇO MÁXIMO deve ser númerico. -- Valor Informado: " + str;
                    else
                    {
                        item.MaxSaleValue = Math.Round(Parser.ToDecimal(str), 2);
                        // A maximum price of 0 means "none" and is stored as null.
                        if (item.MaxSaleValue == 0)
                            item.MaxSaleValue = null;
                    }

                    // AnvisaCode and IntegrationCode turn an empty cell into null instead of an
                    // empty string, so later code sees a single "absent" value.
                    GetRowValue(ItemFileColumnTypes.AnvisaCode, itemColumnList, dr, out fileColumn, out str);
                    item.AnvisaCode = !String.IsNullOrEmpty(str) ? str : null;
                    
                    GetRowValue(ItemFileColumnTypes.IntegrationCode, itemColumnList, dr, out fileColumn, out str);
                    item.IntegrationCode = !String.IsNullOrEmpty(str) ? str : null;

                    // The comparison is case-sensitive, so "nfe" falls to the error branch. The
                    // model chosen here is part of every tax rule key built later.
                    GetRowValue(ItemFileColumnTypes.InvoiceType, itemColumnList, dr, out fileColumn, out str);
                    // Only the exact uppercase "NFE" (model 1) and "NFCE" (model 2) are accepted.
                    // Any other non-empty text is an error, and an empty cell leaves the model
                    // unset.
                    if (!String.IsNullOrEmpty(str) && str == "NFE")
                        item.InvoiceModelID = 1;
                    else if (!String.IsNullOrEmpty(str) && str == "NFCE")
                        item.InvoiceModelID = 2;
                    else if(!string.IsNullOrEmpty(str))
                    {
                        item.InvoiceModelID = null;
                        item.Error = "O valor do TIPO NF deve ser NFE ou NFCE. -- Valor Informado: " + str;
                    }

                    GetRowValue(ItemFileColumnTypes.IcmsCST, itemColumnList, dr, out fileColumn, out str);
                    // Empty tax cells become null so that later checks can tell filled from
                    // absent.
                    item.IcmsCST = (!String.IsNullOrEmpty(str) ? str : null);

                    // Tax rates and percentages stay as text here. They are tested with
                    // double.TryParse in the tax block and converted with Parser.ToDecimal only
                    // when a rule is built.
                    GetRowValue(ItemFileColumnTypes.IcmsAliq, itemColumnList, dr, out fileColumn, out str);
                    item.IcmsAliq = (!String.IsNullOrEmpty(str) ? str : null);

                    GetRowValue(ItemFileColumnTypes.IcmsReductionPercentual, itemColumnList, dr, out fileColumn, out str);
                    item.IcmsReductionPercentual = (!String.IsNullOrEmpty(str) ? str : null);

                    GetRowValue(ItemFileColumnTypes.IcmsFCPAliq, itemColumnList, dr, out fileColumn, out str);
                    item.IcmsFCPAliquote = (!String.IsNullOrEmpty(str) ? str : null);
                    
                    GetRowValue(ItemFileColumnTypes.IcmsSTCST, itemColumnList, dr, out fileColumn, out str);
                    item.IcmsSTCST = (!String.IsNullOrEmpty(str) ? str : null);

                    GetRowValue(ItemFileColumnTypes.IcmsSTAliq, itemColumnList, dr, out fileColumn, out str);
                    item.IcmsSTAliq = (!String.IsNullOrEmpty(str) ? str : null);

                    GetRowValue(ItemFileColumnTypes.IcmsSTSubstitutionAliquote, itemColumnList, dr, out fileColumn, out str);
                    item.IcmsSTSubstitutionAliquote = (!String.IsNullOrEmpty(str) ? str : null);

                    GetRowValue(ItemFileColumnTypes.IcmsSTModeAliquote, itemColumnList, dr, out fileColumn, out str);
                    item.IcmsSTModeAliquote = (!String.IsNullOrEmpty(str) ? str : null);

                    GetRowValue(ItemFileColumnTypes.IcmsSTReductionPercentual, itemColumnList, dr, out fileColumn, out str);
                    item.IcmsSTReductionPercentual = (!String.IsNullOrEmpty(str) ? str : null);

                    GetRowValue(ItemFileColumnTypes.IcmsSTFCPAliq, itemColumnList, dr, out fileColumn, out str);
                    item.IcmsSTFCPAliquote = (!String.IsNullOrEmpty(str) ? str : null);

                    // PIS and COFINS each need a CST and a rate together. The pair is enforced in
                    // the database pass, where a lone CST or rate is an error.
                    GetRowValue(ItemFileColumnTypes.PisCST, itemColumnList, dr, out fileColumn, out str);
                    item.PisCST = (!String.IsNullOrEmpty(str) ? str : null);

                    GetRowValue(ItemFileColumnTypes.PisAliq, itemColumnList, dr, out fileColumn, out str);
                    item.PisAliq = (!String.IsNullOrEmpty(str) ? str : null);

                    GetRowValue(ItemFileColumnTypes.CofinsCST, itemColumnList, dr, out fileColumn, out str);
                    item.CofinsCST = (!String.IsNullOrEmpty(str) ? str : null);

                    GetRowValue(ItemFileColumnTypes.CofinsAliq, itemColumnList, dr, out fileColumn, out str);
                    item.CofinsAliq = (!String.IsNullOrEmpty(str) ? str : null);
                }
                catch (Exception ex)
                {
                    // Any unexpected exception on a row aborts the whole file, and the message
                    // names that row.
                    throw new InvalidOperationException(String.Format("Erro ao processar a linha {0} do arquivo -- {1}", i + 1, ex.Message));
                }
            }
            // Empty rows are counted too, so this fires only when the table has no rows at all.
            if (recordsList.Count == 0)
                throw new InvalidOperationException("Arquivo inválido, nenhuma linha preenchida");

            #endregion

            #region validar duplicidades importação

            //validar codigo de barras duplicado na importação
            List<string> duplicateBarcodes = recordsList.Where(x => x.BarCode != "SEMGTIN").ToList()
                .GroupBy(a => a.BarCode)
                .Where(g => g.Count() > 1)
                .Select(g => g.Key).ToList();
            // Every row in a duplicate group gets the error, not only the later ones. Rows with
            // the literal barcode "SEMGTIN" are left out of the grouping, so any number of rows
            // may carry it. Rows with an empty barcode group together too, but the empty-barcode
            // check below overwrites their message.
            recordsList.Where(a => duplicateBarcodes.Any(x => x == a.BarCode)).ToList().ForEach(a =>
            {
                a.Error = "Código de barras está duplicado em mais de um produto -- " + a.BarCode;
            });

            #endregion

            #region validar se informou algum campo invalido

            // Each check from here on assigns Error, so when a row fails several checks the one
            // written last stands. For a row with no name and a blank unit, the unit message is
            // what the user sees.
            recordsList.Where(a => String.IsNullOrWhiteSpace(a.Name)).ToList().ForEach(a =>
            {
                a.Error = "Preenchimento do Descrição/Nome do produto/serviço é obrigatório";
            });
            // For a null name, Name?.Length > 400 is false, so a missing name is reported only by
            // the check above.
            recordsList.Where(a => a.Name?.Length > 400).ToList().ForEach(a =>
            {
                a.Error = "Nome do item com mais caracteres do que o permitido (400 caracteres)";
            });
            // Spaces were removed from barcodes on read, so a barcode made only of spaces is empty
            // here and fails.
            recordsList.Where(a => String.IsNullOrWhiteSpace(a.BarCode)).ToList().ForEach(a =>
            {
                a.Error = "Código de barra inválido -- " + a.BarCode;
            });

            // The same table is used again in the database pass to set ItemTypeID. IsService and
            // IsKit, however, come from comparing the raw ItemType text.
            Dictionary<int, string> listItensType = new Dictionary<int, string>
            {
                { 2, "produto" },
                { 5, "insumo" },
                { 4, "kit" },
                { 1, "servico" },
                { 7, "brinde" }
            };
            // The item type is normalised by UnformatText and must equal one of these lowercase
            // names. Its key becomes ItemTypeID.
            recordsList.Where(a => !listItensType.Any((KeyValuePair<int, string> x) => x.Value == a.ItemType.UnformatText())).ToList().ForEach(a =>
            {
                a.Error = "Tipo do produto inválido -- " + a.ItemType;
            });

            // Only a parsed negative cost fails here. A cost that did not parse kept its default
            // and already carries its parse error, unless a later check overwrote it.
            recordsList.Where(a => a.Cost < 0).ToList().ForEach(a =>
            {
                a.Error = string.Format("Preço de custo inválido -- {0}", a.Cost);
            });

            // A negative retail price is rejected in the same way as a negative cost. A retail
            // price of 0 is allowed.
            recordsList.Where(a => a.SaleValue < 0).ToList().ForEach(a =>
            {
                a.Error = "Valor de venda inválido -- " + a.SaleValue;
            });

            // A blank unit name fails here, so every row that reaches the database pass without an
            // error has a unit name to resolve.
            recordsList.Where(a => String.IsNullOrWhiteSpace(a.ItemUnitName)).ToList().ForEach(a =>
            {
                a.Error = "Unidade inválida -- " + a.ItemUnitName;
            });

            // The answer is normalised by UnformatText before the comparison, so only text that
            // normalises to one of AllowedAnswers passes.
            recordsList.Where(a => !AllowedAnswers.Any(x => x == a.ActiveValue.UnformatText())).ToList().ForEach(a =>
            {
                a.Error = "Valor campo \"ativo\" inválido -- " + a.ActiveValue;
            });

            // Only the in-stock flag is validated. The message lists all three stock fields for
            // context, but minimum and current stock are parsed later without checks.
            recordsList.Where(a => !AllowedAnswers.Any(x => x == a.InStockValue.UnformatText())).ToList().ForEach(a =>
            {
                a.Error = string.Format("Informações de estoque inválidas -- InStockValue={0}, StockMinimumValue={1}, StockCurrentValue={2}", a.InStockValue, a.StockMinimumValue, a.StockCurrentValue);
            });

            // A wholesale price needs a wholesale quantity of at least 2. Example: wholesale price
            // 9.90 with quantity 1 is rejected.
            recordsList.Where(a => a.WholesaleValue > 0 && a.WholesaleAmount < 2).ToList().ForEach(a =>
            {
                a.Error = string.Format("Quantidade mínima atacado inválida (mínimo 2) -- {0}", a.WholesaleAmount);
            });

            #endregion

            #region validar ncm e cfop

            // Validar NCM's
            List<Ncm> ncmList = new List<Ncm>();
            // With ignoreForBrabedor the NCM check is skipped and ncmList stays empty. This
            // affects the NcmID lookups further down.
            if (!ignoreForBrabedor)
            {
                // Each row's NcmCode must equal a stored NcmCode exactly. ncmList is kept for the
                // later NcmID and Ncm lookups, which is why it stays empty and unused under
                // ignoreForBrabedor.
                ncmList = new NcmBusiness(this.installAttributes, this.logger).List();
                recordsList.Where(a => !ncmList.Any(x => x.NcmCode == a.NcmCode)).ToList().ForEach(a =>
                {
                    a.Error = "NCM inválido -- Valor Informado:" + a.NcmCode;
                });
            }

            // This transaction nature's CFOP list decides which of the row's CFOPs are kept. A
            // CFOP outside it is cleared. That row then fails the CFOP check below unless
            // HasMissingCfop is set.
            var transactionNature = new TransactionNatureBusiness(this.installAttributes, this.logger).Get(3);
            // All CFOPs are loaded once, for the exact-code lookups below and for the final CFOP
            // check that applies to every row.
            List<TaxCfop> cfopList = new TaxCfopBusiness(this.installAttributes, this.logger).List(null, null, null, false);
            // Each row with a CFOP is resolved to its TaxCfop and then tested against the
            // transaction nature's list by TaxCfopID. A code found in cfopList whose TaxCfopID is
            // in CfopList is kept. A code missing from either list has CfopCode cleared.
            for (int i = 0; i < recordsList.Count(); i++)
            {
                if (!string.IsNullOrEmpty(recordsList[i].CfopCode))
                {
                    // Cfop stays set from this lookup even when CfopCode is cleared below. The
                    // tax-rule keys and names built in the database pass read Cfop, not CfopCode.
                    recordsList[i].Cfop = cfopList.FirstOrDefault((TaxCfop x) => x.Code == recordsList[i].CfopCode);
                    var taxCfop = transactionNature.CfopList.FirstOrDefault((TransactionNatureCfop p) => p.TaxCfopID == recordsList[i].Cfop?.TaxCfopID);
                    if(taxCfop != null)
                    {
                        var itemCfop = new TransactionNatureCfopItem();
                        itemCfop.TransactionNatureID = transactionNature.TransactionNatureID;
                        itemCfop.TaxCfopID = taxCfop.TaxCfopID;
                        // For a kept CFOP, ItemID is pre-filled from the stored barcode when still
                        // 0. The value is 0 when the barcode is unknown.
                        if(recordsList[i].ItemID == 0)
                            recordsList[i].ItemID = GetItemIDByBarcode(recordsList[i].BarCode).GetValueOrDefault();

                    }
                    else
                    {
                        recordsList[i].CfopCode = null;
                    }
                }
            }
            // HasMissingCfop turns off CFOP validation for every row.
            recordsList.Where(a => !this.HasMissingCfop && !cfopList.Any((TaxCfop x) => x.Code == a.CfopCode)).ToList().ForEach(a =>
            {
                a.Error = "CFOP inválido -- Valor Informado: " + a.CfopCode;
            });
            

            #endregion

            #region validar itens tax
            // Keys 0 to 8 are the origin codes written to CstID. The descriptions are the exact
            // texts the sheet must carry, apart from case.
            Dictionary<int, string> lisCST = new Dictionary<int, string>
            {
                {
                    0,
                    "NACIONAL"
                },
                {
                    1,
                    "ESTRANG-IMP.DIRETA"
                },
                {
                    2,
                    "ESTRANG-ADQUIRIDA NO MERC.INT."
                },
                {
                    3,
                    "NACIONAL-IMP. ENTRE 40% E 70%"
                },
                {
                    4,
                    "NACIONAL-PROCESSOS PRODUTIVOS BÁSICOS"
                },
                {
                    5,
                    "NACIONAL-IMP.INF. 40%"
                },
                {
                    6,
                    "ESTRANG-IMP.DIRETA S/SIMILAR NACIONAL"
                },
                {
                    7,
                    "ESTRANG-ADQUIRIDA MERC.INT. S/SIMILAR NACIONAL"
                },
                {
                    8,
                    "NACIONAL-IMP.SUP. 70%"
                }
            };
            // The origin must match one of these descriptions, ignoring case in the current
            // culture. The key (0 to 8) becomes CstID.
            recordsList.Where(a => !lisCST.Any((KeyValuePair<int, string> x) => x.Value.Equals(a.CstDescription, StringComparison.CurrentCultureIgnoreCase))).ToList().ForEach(a =>
            {
                a.Error = "Origem inválida (CST) -- " + a.CstDescription;
            });

            // This table has twelve tax item types, keys 1 to 12. The key is written to
            // TaxItemTypeID and is also the ItemTypeID of every tax rule built for the row.
            Dictionary<int, string> lisTaxItem = new Dictionary<int, string>
            {
                {
                    1,
                    "mercadoria para revenda"
                },
                {
                    2,
                    "materia-prima"
                },
                {
                    3,
                    "embalagem"
                },
                {
                    4,
                    "produto em processo"
                },
                {
                    5,
                    "produto acabado"
                },
                {
                    6,
                    "subproduto"
                },
                {
                    7,
                    "produto intermediario"
                },
                {
                    8,
                    "material de uso e consumo"
                },
                {
                    9,
                    "ativo imobilizado"
                },
                {
                    10,
                    "servicos"
                },
                {
                    11,
                    "outros insumos"
                },
                {
                    12,
                    "outras"
                }
            };
            // The tax item type must match one of these names, ignoring case in the current
            // culture. The key becomes TaxItemTypeID and is part of every tax rule.
            recordsList.Where(a => !lisTaxItem.Any((KeyValuePair<int, string> x) => x.Value.Equals(a.TaxItemTypeValue, StringComparison.CurrentCultureIgnoreCase))).ToList().ForEach(a =>
            {
                a.Error = "Tipo fiscal inválido -- " + a.TaxItemTypeValue;
            });
            if (!ignoreForBrabedor)
            {
                // CEST codes are loaded only when the check runs, so under ignoreForBrabedor no
                // CEST list is read at all.
                List<Cest> list = new RalsaZo.DataAccess.Tax.CestDataAccess(this.installAttributes, this.logger).List();
                // CEST codes are compared by their digits only, and only when the row has one. The
                // check is skipped with ignoreForBrabedor.
                recordsList.Where((a) =>
                    !string.IsNullOrWhiteSpace(a.CestCode) && !list.Any((Cest x) => Text.GetNumericCharacters(x.CestCode) == Text.GetNumericCharacters(a.CestCode))
                ).ToList().ForEach(delegate (ItemXls a) { a.Error = "CEST inválido -- " + a.CestCode; });
            }
            #endregion

            #region validar duplicidades banco

            // A scale code must be exactly 4 characters, all digits. Otherwise it is dropped with
            // a warning and the row still imports.
            recordsList.Where(a => !String.IsNullOrWhiteSpace(a.BalanceCode) && !String.IsNullOrWhiteSpace(a.BalanceCode)).ToList().ForEach(a =>
            {
                // "0123" has 4 digits and is kept. "12a4" has length 4 but only 3 digits, so it is
                // cleared. "123" fails the length test and is cleared in the else branch.
                if (a.BalanceCode?.Length == 4)
                {
                    var textNumeric = System.Text.RegularExpressions.Regex.Replace(a.BalanceCode, @"[^\d]", "");
                    if (textNumeric.Length != a.BalanceCode?.Length)
                    {
                        // Warning is assigned, not appended, so a later warning pass on the same
                        // row replaces this text.
                        a.Warning = "Código de balança inválido. O código deve ser composto por 4 números. O item será salvo sem o código de balança -- " + a.BalanceCode;
                        a.BalanceCode = null;
                    }
                }
                else
                {
                    a.Warning = "Código de balança inválido. O código deve ser composto por 4 números. O item será salvo sem o código de balança -- " + a.BalanceCode;
                    a.BalanceCode = null;
                }
            });

            // Duplicates are checked after invalid codes were cleared, so only valid 4-digit codes
            // can collide.
            List<string> duplicateBalanceCodes = recordsList.Where(a => !String.IsNullOrWhiteSpace(a.BalanceCode)).ToList()
                .GroupBy(a => a.BalanceCode)
                .Where(g => g.Key != "" && g.Count() > 1)
                .Select(g => g.Key).ToList();
            // Every row sharing a valid code gets the error. Unlike an invalid code, a duplicated
            // code is not cleared, so these rows fail instead of importing without it.
            recordsList.Where(a => duplicateBalanceCodes.Any(x => x == a.BalanceCode)).ToList().ForEach(a =>
            {
                a.Error = "Código de balança está duplicado em mais de um produto -- " + a.BalanceCode;
            });

            // An internal code longer than 20 characters is dropped with a warning, not an error.
            recordsList.Where(a => !String.IsNullOrWhiteSpace(a.InternalCode) && a.InternalCode?.Length > 20).ToList().ForEach(a =>
            {
                a.Warning = "Código interno inválido. O código deve ser composto por até 20 dígitos. O item será salvo sem o código interno -- " + a.InternalCode;
                a.InternalCode = null;
            });

            // Store prices above 999999 are capped to 999999. The warning shows the capped value,
            // because it is built after the assignment.
            recordsList.Where(a => a.EcommerceListPrice > 999999).ToList().ForEach(a =>
            {
                a.EcommerceListPrice = 999999;
                a.Warning = string.Format("O preço do item na loja virtual deve ser inferior a um milhão (1000000). O item será cadastrado com o preço de 999999,00 -- {0}", a.EcommerceListPrice);
            });

            // The sale price gets the same cap. A row over the limit on both prices shows only
            // this second warning, because Warning is assigned.
            recordsList.Where(a => a.EcommerceSaleValue > 999999).ToList().ForEach(a =>
            {
                a.EcommerceSaleValue = 999999;
                a.Warning = string.Format("O preço do item na loja virtual deve ser inferior a um milhão (1000000). O item será cadastrado com o preço de 999999,00 -- {0}", a.EcommerceSaleValue);
            });

            // The POS group and button must be filled together. When only one is filled, both are
            // cleared with a warning.
            recordsList.Where(a => (!string.IsNullOrWhiteSpace(a.PdvGroup) && string.IsNullOrWhiteSpace(a.PdvCombo))
                                || (string.IsNullOrWhiteSpace(a.PdvGroup) && !string.IsNullOrWhiteSpace(a.PdvCombo))).ToList().ForEach(a =>
            {
                // A group given with an empty button clears both values, so the database pass does
                // no POS lookup for that row.
                a.PdvGroup = null;
                a.PdvCombo = null;
                a.Warning = "Para definir uma categoria e botão do PDV, ambos os valores devem estar preenchidos.";
            });

            // A subcategory without a category is cleared with a warning, so the row still
            // imports.
            recordsList.Where(a => String.IsNullOrWhiteSpace(a.CategoryName) && !String.IsNullOrWhiteSpace(a.SubcategoryName)).ToList().ForEach(a =>
            {
                // Clearing the name here means the database pass never sees a subcategory without
                // its category, so it never has to queue one without a category name.
                a.SubcategoryName = null;
                a.Warning = "Subcategoria do produto sem especificar uma Categoria do produto.";
            });
            // The store pair follows the same rule: a store subcategory without a store category
            // is cleared with a warning, and the row imports without it.
            recordsList.Where(a => String.IsNullOrWhiteSpace(a.EcommerceCategoryName) && !String.IsNullOrWhiteSpace(a.EcommerceSubcategoryName)).ToList().ForEach(a =>
            {
                a.EcommerceSubcategoryName = null;
                a.Warning = "Subcategoria na loja virtual sem especificar uma Categoria na loja virtual.";
            });

            ///valoe da venda controlada
            recordsList.Where(a => !AllowedAnswers.Any(x => x == a.ControlledSaleValue.UnformatText())).ToList().ForEach(a =>
            {
                a.Error = "Valor campo \"Venda controlada\" inválido -- " + a.ControlledSaleValue;
            });

            //BUSCAR CONFIGURAÇÔES DE TAXA COMPATIVEIS
            var fiscalBusiness = new FiscalBusiness(installAttributes, logger);
            // The fiscal configuration's TaxRegimeID picks the allowed CST sets below and is
            // copied to every tax rule built later.
            var fiscalConfig = fiscalBusiness.GetFiscalConfig();

            // These are the stored CST definitions. Their numeric Code is formatted with "00" for
            // comparison, so 0 matches "00", 5 matches "05" and 101 matches "101".
            List<TaxCst> taxCSTList = new TaxCstBusiness(installAttributes, logger).List();

            //DEFINIR QUAIS CST PODEM SER UTILIZADOS
            string[] cstAllowedICMS = new string[] { };
            // Both arrays stay empty until the tax block below fills them according to the regime.
            string[] cstAllowedICMSST = new string[] { };

            //DEFINIR QUAIS CST SERÃO OBRIGATORIOS PREENCHER REDUÇÂO
            string[] cstICMSHasReduction = new string[] { "900", "20", "51", "70", "90" };
            // These codes are the ones the reduction checks below compare against, one list for
            // ICMS and one for ICMS ST.
            string[] cstICMSSTHasReduction = new string[] { "201", "202", "900", "10", "30", "70", "90" };

            //VALIDAR TAXAS DO PRODUTO
            if (recordsList.Where(a => !String.IsNullOrEmpty(a.IcmsCST) || !string.IsNullOrEmpty(a.IcmsAliq) || !string.IsNullOrEmpty(a.IcmsReductionPercentual) || !string.IsNullOrEmpty(a.IcmsFCPAliquote) || !string.IsNullOrEmpty(a.IcmsSTCST) || !string.IsNullOrEmpty(a.IcmsSTAliq) || !string.IsNullOrEmpty(a.IcmsSTSubstitutionAliquote) || !String.IsNullOrEmpty(a.IcmsSTModeAliquote) || !String.IsNullOrEmpty(a.IcmsSTReductionPercentual) || !string.IsNullOrEmpty(a.IcmsSTFCPAliquote) || !String.IsNullOrEmpty(a.PisCST) || !String.IsNullOrEmpty(a.PisAliq) || !String.IsNullOrEmpty(a.CofinsCST) || !String.IsNullOrEmpty(a.CofinsAliq)).ToList().Count > 0)
            {
                //sanitaze fields
                recordsList.Where(a => !String.IsNullOrWhiteSpace(a.IcmsCST) || !String.IsNullOrWhiteSpace(a.IcmsSTCST) || !String.IsNullOrWhiteSpace(a.PisCST) || !String.IsNullOrWhiteSpace(a.CofinsCST)).ToList().ForEach(x =>
                {
                    // A single "0" becomes "00" so that it matches the two-digit CST codes. Other
                    // short values are left as they are.
                    if (x.IcmsCST == "0") x.IcmsCST = x.IcmsCST.PadLeft(2, '0');
                    if (x.IcmsSTCST == "0") x.IcmsSTCST = x.IcmsSTCST.PadLeft(2, '0');
                    if (x.PisCST == "0") x.PisCST = x.PisCST.PadLeft(2, '0');
                    if (x.CofinsCST == "0") x.CofinsCST = x.CofinsCST.PadLeft(2, '0');
                });

                // CST codes must parse as integers and rates as doubles, both in the current
                // culture. The later conversion to TaxCalc goes through Parser.ToDecimal instead.
                recordsList.Where(a => !String.IsNullOrWhiteSpace(a.IcmsCST)).ToList().ForEach(x =>
                {
                    // The ICMS, PIS and COFINS CSTs must parse as int, so text with a letter, such
                    // as "O1", is reported here.
                    int value = 0;
                    if (!int.TryParse(x.IcmsCST, out value))
                        x.Error = "O valor do CST do ICMS deve ser númerico. -- Valor Informado: " + x.IcmsCST;
                });
                // Rates are tried as double in the current culture. Only success or failure
                // matters here; the later conversion to a rule uses Parser.ToDecimal.
                recordsList.Where(a => !String.IsNullOrWhiteSpace(a.IcmsAliq)).ToList().ForEach(x =>
                {
                    double value = 0;
                    if (!double.TryParse(x.IcmsAliq, out value))
                        x.Error = "O valor da Aliquota do ICMS deve ser númerico. -- Valor Informado: " + x.IcmsAliq;
                });
                recordsList.Where(a => !String.IsNullOrWhiteSpace(a.IcmsReductionPercentual)).ToList().ForEach(x =>
                {
                    double value = 0;
                    if (!double.TryParse(x.IcmsReductionPercentual, out value))
                        x.Error = "O valor do Percentual de Redução do ICMS deve ser númerico. -- Valor Informado: " + x.IcmsReductionPercentual;
                });
                recordsList.Where(a => !String.IsNullOrWhiteSpace(a.IcmsFCPAliquote)).ToList().ForEach(x =>
                {
                    double value = 0;
                    if (!double.TryParse(x.IcmsFCPAliquote, out value))
                        x.Error = "O valor da Aliquota do FCP do ICMS deve ser númerico. -- Valor Informado: " + x.IcmsFCPAliquote;
                });
                recordsList.Where(a => !String.IsNullOrWhiteSpace(a.IcmsSTCST)).ToList().ForEach(x =>
                {
                    double value = 0;
                    if (!double.TryParse(x.IcmsSTCST, out value))
                        x.Error = "O valor do CST do ICMS ST deve ser númerico. -- Valor Informado: " + x.IcmsSTCST;
                });
                recordsList.Where(a => !String.IsNullOrWhiteSpace(a.IcmsSTAliq)).ToList().ForEach(x =>
                {
                    double value = 0;
                    if (!double.TryParse(x.IcmsSTAliq, out value))
                        x.Error = "O valor da Aliquota do ICMS ST deve ser númerico. -- Valor Informado: " + x.IcmsSTAliq;
                });
                recordsList.Where(a => !String.IsNullOrWhiteSpace(a.IcmsSTSubstitutionAliquote)).ToList().ForEach(x =>
                {
                    double value = 0;
                    if (!double.TryParse(x.IcmsSTSubstitutionAliquote, out value))
                        x.Error = "O valor da Aliquota de Substituição do ICMS ST deve ser númerico. -- Valor Informado: " + x.IcmsSTSubstitutionAliquote;
                });
                recordsList.Where(a => !String.IsNullOrWhiteSpace(a.IcmsSTModeAliquote)).ToList().ForEach(x =>
                {
                    double value = 0;
                    if (!double.TryParse(x.IcmsSTModeAliquote, out value))
                        x.Error = "O valor do MVA do ICMS ST deve ser númerico. -- Valor Informado: " + x.IcmsSTModeAliquote;
                });
                recordsList.Where(a => !String.IsNullOrWhiteSpace(a.IcmsSTReductionPercentual)).ToList().ForEach(x =>
                {
                    double value = 0;
                    if (!double.TryParse(x.IcmsSTReductionPercentual, out value))
                        x.Error = "O valor do CST do ICMS deve ser númerico. -- Valor Informado: " + x.IcmsSTReductionPercentual;
                });
                recordsList.Where(a => !String.IsNullOrWhiteSpace(a.IcmsSTFCPAliquote)).ToList().ForEach(x =>
                {
                    double value = 0;
                    if (!double.TryParse(x.IcmsSTFCPAliquote, out value))
                        x.Error = "O valor do CST do ICMS deve ser númerico. -- Valor Informado: " + x.IcmsSTFCPAliquote;
                });
                recordsList.Where(a => !String.IsNullOrWhiteSpace(a.PisCST)).ToList().ForEach(x =>
                {
                    int value = 0;
                    if (!int.TryParse(x.PisCST, out value))
                        x.Error = "O valor do CST do PIS deve ser númerico. -- Valor Informado: " + x.PisCST;
                });
                recordsList.Where(a => !String.IsNullOrWhiteSpace(a.PisAliq)).ToList().ForEach(x =>
                {
                    double value = 0;
                    if (!double.TryParse(x.PisAliq, out value))
                        x.Error = "O valor da Aliquota do PIS deve ser númerico. -- Valor Informado: " + x.PisAliq;
                });
                recordsList.Where(a => !String.IsNullOrWhiteSpace(a.CofinsCST)).ToList().ForEach(x =>
                {
                    int value = 0;
                    if (!int.TryParse(x.CofinsCST, out value))
                        x.Error = "O valor do CST do COFINS deve ser númerico. -- Valor Informado: " + x.CofinsCST;
                });
                recordsList.Where(a => !String.IsNullOrWhiteSpace(a.CofinsAliq)).ToList().ForEach(x =>
                {
                    double value = 0;
                    if (!double.TryParse(x.CofinsAliq, out value))
                        x.Error = "O valor da Aliquota do COFINS deve ser númerico. -- Valor Informado: " + x.CofinsAliq;
                });

                //DEFINIR CST'S COM BASE NO REGIME TRIBUTARIO
                if (fiscalConfig.TaxRegimeID == 1)
                {
                    // Regime 1 takes the three-digit CSOSN codes. Every other regime takes the
                    // two-digit CST codes. The ST lists below are subsets of these.
                    cstAllowedICMS = new string[] { "101", "102", "103", "201", "202", "203", "300", "400", "500", "900" };
                }
                else
                {
                    // Under any regime other than 1, an ICMS CST "101" is rejected below as
                    // incompatible, while "00" passes.
                    cstAllowedICMS = new string[] { "00", "10", "20", "30", "40", "41", "50", "51", "60", "70", "90" };
                }

                // The same regime split picks which ICMS ST codes are allowed. The three-digit
                // CSOSN codes are used only under regime 1.
                if (fiscalConfig.TaxRegimeID == 1)
                {
                    cstAllowedICMSST = new string[] { "201", "202", "203", "500", "900" };
                }
                else
                {
                    cstAllowedICMSST = new string[] { "10", "30", "60", "70", "90" };
                }

                //validar compatibilidade com regime tributario
                recordsList.Where(a => cstAllowedICMS.Any((string x) => !string.IsNullOrWhiteSpace(a.IcmsCST)) && a.IcmsCST != "0" && !cstAllowedICMS.Any((string x) => x == a.IcmsCST)).ToList().ForEach(delegate (ItemXls a)
                {
                    // Under regime 1, an ICMS CST "00" lands here, because "00" is not among the
                    // three-digit codes allowed for that regime.
                    a.Error = "CST/CSOSN incompatível com o Regime Tributário -- ICMS CST: " + a.IcmsCST;
                });

                //VALIDAR SE EXISTE OS CST INFORMADO
                recordsList.Where(a => !taxCSTList.Any((TaxCst x) => !string.IsNullOrWhiteSpace(a.IcmsCST) && x.Code.ToString("00") == a.IcmsCST && ((fiscalConfig.TaxRegimeID != 1) ? (x.TaxRegimeCstID == 2) : (x.TaxRegimeCstID == 1)))).ToList().ForEach(delegate (ItemXls a)
                {
                    // A CST counts as existing when a stored TaxCst formats to the same text and
                    // belongs to the regime's group: TaxRegimeCstID 1 under regime 1, and
                    // TaxRegimeCstID 2 under any other regime.
                    a.Error = "CST/CSOSN inexistente -- ICMS CST: " + a.IcmsCST;
                });
                recordsList.Where(a => !taxCSTList.Any((TaxCst x) => !string.IsNullOrWhiteSpace(a.IcmsCST) && x.Code.ToString("00") == a.IcmsCST && cstICMSHasReduction.Any((string p) => p == a.IcmsCST) && x.Reduction != null)).ToList().ForEach(delegate (ItemXls a)
                {
                    a.Error = "Informado percentual de redução para CST que não possui esta Percentual de redução permitido -- ICMS CST: " + a.IcmsCST;
                });
                // The ICMS ST CST is checked against cstAllowedICMSST the same way the ICMS CST
                // was checked against cstAllowedICMS.
                recordsList.Where(a => cstAllowedICMSST.Any((string x) => !string.IsNullOrWhiteSpace(a.IcmsSTCST)) && a.IcmsSTCST != "0" && !cstAllowedICMSST.Any((string x) => x == a.IcmsSTCST)).ToList().ForEach(delegate (ItemXls a)
                {
                    a.Error = "CST/CSOSN incompatível com o Regime Tributário -- ICMS ST CST:" + a.IcmsSTCST;
                });
                recordsList.Where(a => !taxCSTList.Any((TaxCst x) => !string.IsNullOrWhiteSpace(a.IcmsSTCST) && x.Code.ToString("00") == a.IcmsSTCST && ((fiscalConfig.TaxRegimeID != 1) ? (x.TaxRegimeCstID == 2) : (x.TaxRegimeCstID == 1)) && x.TaxIcmsSTModeTypeID == null)).ToList().ForEach(delegate (ItemXls a)
                {
                    a.Error = "Informado CST/CSOSN de ICMSST que não possui Substituição Tributária -- ICMS ST CST:" + a.IcmsSTCST;
                });
                recordsList.Where(a => !taxCSTList.Any((TaxCst x) => !string.IsNullOrWhiteSpace(a.IcmsSTCST) && x.Code.ToString("00") == a.IcmsSTCST && ((fiscalConfig.TaxRegimeID != 1) ? (x.TaxRegimeCstID == 2) : (x.TaxRegimeCstID == 1)))).ToList().ForEach(delegate (ItemXls a)
                {
                    a.Error = "CST/CSOSN inexistente -- ICMS ST CST: " + a.IcmsSTCST;
                });
                recordsList.Where(a => !taxCSTList.Any((TaxCst x) => !string.IsNullOrWhiteSpace(a.IcmsSTCST) && x.Code.ToString("00") == a.IcmsSTCST && cstICMSSTHasReduction.Any((string p) => p == x.Code.ToString("00")) && x.Reduction != null)).ToList().ForEach(delegate (ItemXls a)
                {
                    a.Error = "Informado percentual de redução para CST que não possui esta Percentual de redução permitido -- ICMS ST CST: " + a.IcmsSTCST;
                });
            }

            #endregion

            #region validar banco

            // Without checkInDatabase, the method stops after the file checks. No RecordOperation
            // is assigned, no IDs are resolved, and every creation list stays empty.
            if (checkInDatabase)
            {
                List<ItemXls> itemExported;
                List<ItemUnit> itemUnitExported;
                List<Brand> brandExported;
                List<Category> categoryExported;
                List<Subcategory> subcategoryExported;
                List<EcommerceCategory> ecommerceCategoryExported;
                List<EcommerceSubcategory> ecommerceSubcategoryExported;
                List<PosButtonGroup> posButtonGroupExported;
                List<TaxCalc> taxCalcExported;
                List<Tag> tagExported;

                try
                {
                    var stop = System.Diagnostics.Stopwatch.StartNew();

                    // All reference data is loaded once, before the loop, and every row is matched
                    // in memory. Any load failure aborts the whole validation with the inner
                    // exception attached.
                    itemExported = new ItemDataAccess(installAttributes, logger).Export(null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
                    itemUnitExported = new ItemUnitDataAccess(installAttributes, logger).List();
                    brandExported = new BrandDataAccess(installAttributes, logger).List();
                    categoryExported = new CategoryDataAccess(installAttributes, logger).List();
                    subcategoryExported = new SubcategoryDataAccess(installAttributes, logger).List();
                    ecommerceCategoryExported = new EcommerceCategoryDataAccess(installAttributes, logger).List();
                    ecommerceSubcategoryExported = new EcommerceSubcategoryDataAccess(installAttributes, logger).List();
                    posButtonGroupExported = new PosButtonGroupDataAccess(installAttributes, logger).List();
                    taxCalcExported = new TaxCalcDataAccess(installAttributes, logger).List();
                    tagExported = new TagDataAccess(installAttributes, logger).List();

                    stop.Stop();
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException(String.Format("Erro ao obter a lista de itens, tente novamente mais tarde -- {0}", ex.Message), ex);
                }

                // Every list that collects new records is changed under this lock, so the loop
                // body can run in parallel without duplicate entries.
                Object thisLock = new Object();
                // A single variable holds the current row, and the lambdas below read it only
                // while the loop is on that row.
                ItemXls itemImport;
                // Rows are processed in sheet order, so a name or tax rule queued by an earlier
                // row is found and reused by later rows.
                for (var index = 0; index < recordsList.Count; index++)
                {
                    itemImport = recordsList[index];
                    // Every row starts as None. A row that already has an error keeps None, so
                    // only rows without errors can become Insert or Update.
                    itemImport.RecordOperation = RecordOperations.None;
                    // Rows that failed earlier checks skip all database matching. Their units,
                    // brands, categories, tags and tax rules are never collected for creation.
                    if (!String.IsNullOrWhiteSpace(itemImport.Error))
                        continue;

                    // A stored item is found by exact barcode, and the first match wins. That item
                    // decides insert versus update at the end of the loop.
                    var itemInDatabase =
                        itemExported.FirstOrDefault(y => y.BarCode == itemImport.BarCode);
                    if (itemInDatabase == null)
                        itemInDatabase = itemExported.FirstOrDefault(y => y.BarCode == itemImport.BarCode);
                    else if (itemInDatabase.IsService)
                    {
                        // A barcode already used by a stored service makes this row an error and
                        // skips the rest of its matching, so nothing is queued for it.
                        itemImport.Error = "Código de barras já associado à um serviço -- " + itemImport.BarCode;
                        continue;
                    }

                    //Validação: Quando o código de balança já pertencer à outro item - verificar na coluna BalanceCode
                    if (itemExported.FirstOrDefault(y => !string.IsNullOrWhiteSpace(itemImport.BalanceCode) && y.BalanceCode == itemImport.BalanceCode && y.BarCode != itemImport.BarCode) != null)
                    {
                        // If the sheet gives "0123" to barcode A while a stored item with barcode
                        // B already has "0123", the row fails. The same code on the same barcode
                        // is allowed, so re-importing an item keeps its scale code.
                        itemImport.Error = "Código de balança já associado à um Produto -- " + itemImport.BalanceCode;
                        continue;
                    }

                    //validações
                    if (itemInDatabase == null && ignoreForBrabedor)
                        itemInDatabase = itemExported.FirstOrDefault(y => y.BarCode == itemImport.BarCode);

                    if (!string.IsNullOrWhiteSpace(itemImport.ItemUnitName))
                    {
                        // Units, brands, categories and their subcategories are matched by exact,
                        // case-sensitive name. "Un" and "UN" are treated as different units, so a
                        // new one may be queued.
                        var itemUnit = itemUnitExported.Where(y => y.Name == itemImport.ItemUnitName)
                            .FirstOrDefault();
                        if (itemUnit != null)
                        {
                            itemImport.ItemUnitID = itemUnit.ItemUnitID;
                        }
                        else
                        {
                            // Each missing name is queued once in the list that is returned for
                            // creation. The row keeps no ID for it; the IDs are filled in later by
                            // name.
                            lock (thisLock)
                                if (!itemUnitList.Any(x => x.Name == itemImport.ItemUnitName))
                                    itemUnitList.Add(new ItemUnit { ItemUnitID = 0, Name = itemImport.ItemUnitName });
                        }
                    }

                    // A brand is optional. A blank name skips both the lookup and the queueing,
                    // and BrandID stays as it was.
                    if (!string.IsNullOrWhiteSpace(itemImport.BrandName))
                    {
                        var brand = brandExported.Where(y => y.Name == itemImport.BrandName).FirstOrDefault();
                        if (brand != null)
                        {
                            itemImport.BrandID = brand.BrandID;
                        }
                        else
                        {
                            lock (thisLock)
                                if (!brandList.Any(x => x.Name == itemImport.BrandName))
                                    brandList.Add(new Brand { BrandID = 0, Name = itemImport.BrandName });
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(itemImport.CategoryName))
                    {
                        var category = categoryExported.Where(y => y.Name == itemImport.CategoryName)
                            .FirstOrDefault();
                        if (category != null)
                        {
                            // The stored category's ID is cast to int for the row. A new category
                            // leaves CategoryID unset, which matters for the subcategory queued
                            // just below.
                            itemImport.CategoryID = (int)category.CategoryID;
                        }
                        else
                        {
                            lock (thisLock)
                                if (!categoryList.Any(x => x.Name == itemImport.CategoryName))
                                    categoryList.Add(new Category { CategoryID = 0, Name = itemImport.CategoryName });
                        }

                        // A subcategory is only considered under a category. Rows with a
                        // subcategory but no category had the subcategory cleared earlier with a
                        // warning.
                        if (!string.IsNullOrWhiteSpace(itemImport.SubcategoryName))
                        {
                            // Subcategories are looked up by name across all stored subcategories,
                            // not only among those of the row's category.
                            var subcategory = subcategoryExported.Where(y => y.Name == itemImport.SubcategoryName)
                                .FirstOrDefault();
                            if (subcategory != null)
                            {
                                itemImport.SubcategoryID = (int)subcategory.SubcategoryID;
                            }
                            else
                            {
                                // When the category is new too, CategoryID is still null and 0 is
                                // stored, with CategoryName carried along. A subcategory name is
                                // queued only once, with the category of the first row that named
                                // it.
                                lock (thisLock)
                                    if (!subcategoryList.Any(x => x.Name == itemImport.SubcategoryName))
                                        subcategoryList.Add(new Subcategory
                                        {
                                            SubcategoryID = 0, 
                                            Name = itemImport.SubcategoryName,
                                            CategoryID = itemImport.CategoryID ?? 0,
                                            CategoryName = itemImport.CategoryName
                                        });
                            }
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(itemImport.EcommerceCategoryName))
                    {
                        // Store categories and store subcategories are matched by exact name and
                        // queued once per name, just like the product categories above.
                        var ecommerceCategory = ecommerceCategoryExported
                            .Where(y => y.Name == itemImport.EcommerceCategoryName).FirstOrDefault();
                        if (ecommerceCategory != null)
                        {
                            itemImport.EcommerceCategoryID = ecommerceCategory.EcommerceCategoryID;
                        }
                        else
                        {
                            lock (thisLock)
                                if (!ecommerceCategoryList.Any(x => x.Name == itemImport.EcommerceCategoryName))
                                    ecommerceCategoryList.Add(new EcommerceCategory
                                    {
                                        EcommerceCategoryID = 0, 
                                        Name = itemImport.EcommerceCategoryName
                                    });
                        }

                        if (!string.IsNullOrWhiteSpace(itemImport.EcommerceSubcategoryName))
                        {
                            var ecommerceSubcategory = ecommerceSubcategoryExported.Where(y =>
                                y.Name == itemImport.EcommerceSubcategoryName).FirstOrDefault();
                            if (ecommerceSubcategory != null)
                            {
                                itemImport.EcommerceSubcategoryID = ecommerceSubcategory.EcommerceSubcategoryID;
                            }
                            else
                            {
                                lock (thisLock)
                                    if (!ecommerceSubcategoryList.Any(x => x.Name == itemImport.EcommerceSubcategoryName))
                                        ecommerceSubcategoryList.Add(new EcommerceSubcategory
                                        {
                                            EcommerceSubcategoryID = 0, 
                                            Name = itemImport.EcommerceSubcategoryName,
                                            EcommerceCategoryID = itemImport.EcommerceCategoryID ?? 0,
                                            EcommerceCategoryName = itemImport.EcommerceCategoryName
                                        });
                            }
                        }
                    }

                    // Each tag of the row is resolved separately. TagID is set only for a stored
                    // tag; a queued tag leaves the row's entry without one.
                    if (itemImport.Tags != null && itemImport.Tags.Count > 0)
                    {
                        foreach (var itemTag in itemImport.Tags)
                        {
                            // Tags are matched case-insensitively, unlike units, brands and
                            // categories, which use exact ordinal equality.
                            var existingTag = tagExported.Where(a => a.Name.Equals(itemTag.Name, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                            if (existingTag != null)
                            {
                                itemTag.TagID = existingTag.TagID;
                                // An existing tag is linked to the stored item's ID, or to the
                                // row's own ItemID when the item is new. That ItemID may be 0 or
                                // may come from the CFOP step.
                                itemTag.ItemID = itemInDatabase == null ? itemImport.ItemID : itemInDatabase.ItemID;
                            }
                            else
                            {
                                lock (thisLock)
                                {
                                    // A new tag is queued once per name, compared
                                    // case-insensitively. Later rows with the same tag name only
                                    // set their own ItemID and reuse the queued entry.
                                    if(!tagList.Any(x => x.Name.Equals(itemTag.Name, StringComparison.CurrentCultureIgnoreCase)))
                                        tagList.Add(new Tag { ItemID = itemInDatabase == null ? itemImport.ItemID: itemInDatabase.ItemID, ItemTagID = 0, Name = itemTag.Name, IsActive = true});

                                    itemTag.ItemID = itemInDatabase == null ? itemImport.ItemID: itemInDatabase.ItemID;
                                }
                            }

                        }
                        
                    }

                    if (!string.IsNullOrWhiteSpace(itemImport.PdvGroup))
                    {
                        var posButtonGroup = posButtonGroupExported.Where(y => y.Name == itemImport.PdvGroup)
                                .FirstOrDefault();
                        // With an unknown POS group, both the group and its button are created.
                        // The button carries the group name and no group ID. With a known group,
                        // the button is matched by name inside that group, or created with the
                        // group's ID.
                        if (posButtonGroup == null)
                        {
                            // The new button carries only names and no group ID, because its group
                            // does not exist yet. The group itself is queued once per name below.
                            itemImport.ItemPosButton = new PosButton { PosButtonID = 0, Name = itemImport.PdvCombo, PosButtonGroupName = itemImport.PdvGroup };

                            lock (thisLock)
                                if (!posButtonGroupList.Any(x => x.Name == itemImport.PdvGroup))
                                    posButtonGroupList.Add(new PosButtonGroup { Name = itemImport.PdvGroup });
                        }
                        else
                        {
                            // Buttons are searched only inside the matched group, so a button with
                            // the same name in another group does not match.
                            var posButton = posButtonGroup.PosButtonList.FirstOrDefault(a => a.Name == itemImport.PdvCombo);

                            if (posButton != null)
                                itemImport.ItemPosButton = posButton;
                            else
                                itemImport.ItemPosButton = new PosButton { PosButtonID = 0, Name = itemImport.PdvCombo, PosButtonGroupName = itemImport.PdvGroup, PosButtonGroupID = posButtonGroup.PosButtonGroupID };                            
                        }
                    }

                    // Grid items keep the stock values parsed below, but the warning tells the
                    // user they will be ignored. The text is appended with +=, so it keeps any
                    // earlier warning.
                    if (itemInDatabase != null && itemInDatabase.InGrid)
                    {
                        itemImport.Warning += "; Itens do tipo grade não têm suporte a recursos de estoque pela importação de planilha. As informações de estoque serão desconsideradas.";
                    }

                    // Stock figures were never validated, so Parser.ToDecimal alone decides their
                    // value. Blank cells leave StockMinimum and StockCurrent as they were.
                    if (!string.IsNullOrWhiteSpace(itemImport.StockMinimumValue))
                        itemImport.StockMinimum = Parser.ToDecimal(itemImport.StockMinimumValue);

                    if (!String.IsNullOrWhiteSpace(itemImport.StockCurrentValue))
                        itemImport.StockCurrent = Parser.ToDecimal(itemImport.StockCurrentValue);

                    //extras fields
                    itemImport.NcmID = string.IsNullOrWhiteSpace(itemImport.NcmCode) ? null : (ncmList.FirstOrDefault((Ncm x) => x.NcmCode == itemImport.NcmCode))?.NcmID;
                    // InStock compares the raw answer with "sim" through StringCompare rather than
                    // with UnformatText.
                    itemImport.InStock = StringCompare(itemImport.InStockValue, "sim");
                    // A row is active unless it says "não". The text is compared through
                    // StringCompare, so only that answer turns it off.
                    itemImport.IsActive = !StringCompare(itemImport.ActiveValue, "não");
                    // IsService and IsKit compare the raw ItemType text, while ItemTypeID below
                    // goes through UnformatText first.
                    itemImport.IsService = StringCompare(itemImport.ItemType, "servico");
                    itemImport.IsKit = StringCompare(itemImport.ItemType, "kit");
                    // Earlier checks cleared every scale code that was not four digits. A code
                    // still present here is exactly 4 digits and turns on InBalance.
                    itemImport.InBalance = itemImport.BalanceCode?.Length == 4? true: false;
                    // The normalised type is looked up in listItensType. A value that normalises
                    // to "kit" gives 4, and no match gives 0, because FirstOrDefault over an empty
                    // int sequence returns 0.
                    itemImport.ItemTypeID = (from x in listItensType.Where((KeyValuePair<int, string> Y) => Y.Value == itemImport.ItemType.UnformatText())
                                             select x.Key).FirstOrDefault();
                    if (!string.IsNullOrWhiteSpace(itemImport.CstDescription))
                        itemImport.CstID = (lisCST.Where((KeyValuePair<int, string> Y) => Y.Value == itemImport.CstDescription).FirstOrDefault().Key);
                    // A row without a Cest object gets CestID 0.
                    itemImport.CestID = (itemImport.Cest?.CestID ?? 0);
                    // An item counts as fiscal-ready only when the item type, NCM and origin all
                    // resolved to positive IDs. Origin 0, NACIONAL, therefore leaves InNf false.
                    itemImport.InNf = (itemImport.ItemTypeID > 0 && itemImport.NcmID > 0 && itemImport.CstID > 0);
                    // An item is listed in the online store only with a store name and a positive
                    // list or sale price.
                    itemImport.InEcommerce = (!string.IsNullOrWhiteSpace(itemImport.EcommerceName) && (itemImport.EcommerceListPrice > 0 || itemImport.EcommerceSaleValue > 0));
                    // This is the same key that TaxItemTypeValueID holds for the tax rules below;
                    // no match leaves 0.
                    itemImport.TaxItemTypeID = (from x in lisTaxItem.Where((KeyValuePair<int, string> X) => X.Value.Equals(itemImport.TaxItemTypeValue, StringComparison.CurrentCultureIgnoreCase))
                                                select x.Key).FirstOrDefault();
                    // The controlled-sale flag comes from the raw answer compared with "sim"
                    // through StringCompare.
                    itemImport.IsControlledSale = StringCompare(itemImport.ControlledSaleValue, "sim");



                    //START TRYING TO CREATE/UPDATE TAX RULES



                    if (!string.IsNullOrEmpty(itemImport.IcmsCST) || !string.IsNullOrEmpty(itemImport.IcmsAliq) || !string.IsNullOrEmpty(itemImport.IcmsReductionPercentual) || !string.IsNullOrEmpty(itemImport.IcmsFCPAliquote)|| !string.IsNullOrEmpty(itemImport.IcmsSTCST) || !string.IsNullOrEmpty(itemImport.IcmsSTAliq) || !string.IsNullOrEmpty(itemImport.IcmsSTSubstitutionAliquote) || !String.IsNullOrEmpty(itemImport.IcmsSTModeAliquote) || !String.IsNullOrEmpty(itemImport.IcmsSTReductionPercentual) || !String.IsNullOrEmpty(itemImport.IcmsSTFCPAliquote) || !String.IsNullOrEmpty(itemImport.PisCST) || !String.IsNullOrEmpty(itemImport.PisAliq) || !String.IsNullOrEmpty(itemImport.CofinsCST) || !String.IsNullOrEmpty(itemImport.CofinsAliq))
                    {
                        // Tax rules are keyed by invoice model, so any tax column that is filled
                        // makes TIPO NF mandatory. Without it the row gets an error and no rule is
                        // built.
                        if (itemImport.InvoiceModelID != null)
                        {
                            // The Ncm object is attached so that each queued tax rule carries it.
                            // It is null when ncmList is empty or holds no matching code.
                            itemImport.Ncm = ncmList.Where(x => x.NcmCode == itemImport.NcmCode).FirstOrDefault();

                            int TaxItemTypeValueID = 0;
                            // ForEach leaves the key of the last match. The dictionary values are
                            // distinct, so at most one key matches. It stays 0 when the text is
                            // not in the table.
                            lisTaxItem.Where((KeyValuePair<int, string> X) => X.Value.Equals(itemImport.TaxItemTypeValue, StringComparison.CurrentCultureIgnoreCase)).ToList().ForEach((KeyValuePair<int, string> X) => TaxItemTypeValueID = X.Key);

                            #region ICMS
                            // An ICMS rule needs CST, rate and FCP rate. The reduction percentage
                            // is optional and parses as 0 when empty. A partial set of these
                            // fields falls to the error below.
                            if (!string.IsNullOrEmpty(itemImport.IcmsCST) && !string.IsNullOrEmpty(itemImport.IcmsAliq) && !string.IsNullOrEmpty(itemImport.IcmsFCPAliquote))
                            {
                                // Three checks run in order: an identical rule already queued by
                                // an earlier row in this file, an identical rule already stored,
                                // and whether the CST code exists. The key is tribute, CST, NCM,
                                // invoice model, tax item type and CFOP. A rule queued by an
                                // earlier row is reused silently. A stored one is reported as an
                                // error on the row.
                                if (taxCalcList.Where(x => x.TaxTributeID == 1 && x.TaxCstCode == itemImport.IcmsCST && x.TaxNcmCodeID == itemImport.NcmID && x.InvoiceModelID == itemImport.InvoiceModelID && x.ItemTypeID == TaxItemTypeValueID && x.TaxCfopID == itemImport.Cfop?.TaxCfopID).Count() == 0)
                                {
                                    // A rule counts as stored only when all six key fields are
                                    // equal. Rates are not compared, so a stored rule with the
                                    // same key but other rates still blocks the row.
                                    if (taxCalcExported.FirstOrDefault(x => x.TaxTributeID == 1 && x.TaxCstCode == itemImport.IcmsCST && x.TaxNcmCodeID == itemImport.NcmID && x.InvoiceModelID == itemImport.InvoiceModelID && x.ItemTypeID == TaxItemTypeValueID && x.TaxCfopID == itemImport.Cfop?.TaxCfopID) == null)
                                    {
                                        // CST text "00" matches a TaxCst whose Code formats as
                                        // "00", that is numeric 0, and the first such entry in
                                        // taxCSTList is taken.
                                        var taxCst = taxCSTList.Where(x => x.Code.ToString("00") == itemImport.IcmsCST).FirstOrDefault();
                                        if (taxCst != null)
                                        {
                                            // The rule's name is built from invoice model, CST,
                                            // NCM, CFOP and tax item type. For example, NFE, CST
                                            // "00", NCM "12345678", CFOP code "5102" and tax type
                                            // 1 give "NFE_CST_00_NCM_12345678_CFOP_5102_TIPO_1".
                                            taxCalcList.Add(new TaxCalc
                                            {
                                                TaxCfop = itemImport.Cfop,
                                                TaxCfopID = itemImport.Cfop?.TaxCfopID,
                                                ItemTypeID = TaxItemTypeValueID,
                                                TaxClassID = 1,
                                                Ncm = itemImport.Ncm,
                                                InvoiceModelID = itemImport.InvoiceModelID ?? 1,
                                                TaxCst = taxCst,
                                                TaxCstCode = itemImport.IcmsCST,
                                                TaxCstID = taxCst.TaxCstID,
                                                Aliquote = (double)Parser.ToDecimal(itemImport.IcmsAliq),
                                                ReductionPercentual = (double)Parser.ToDecimal(itemImport.IcmsReductionPercentual),
                                                FcpAliquote = (double)Parser.ToDecimal(itemImport.IcmsFCPAliquote),
                                                TaxIcmsModeID = 4,
                                                TaxTributeID = 1,
                                                TaxTributeName = "ICMS",
                                                TaxRegimeID = fiscalConfig.TaxRegimeID,
                                                Name = (itemImport.InvoiceModelID == 1 ? "NFE_" : "NFCE_") + "CST_" + itemImport.IcmsCST + (!string.IsNullOrEmpty(itemImport.NcmCode) ? ("_NCM_" + itemImport.NcmCode) : "") + (itemImport.Cfop != null ? "_CFOP_" + itemImport.Cfop.Code : "") + (!string.IsNullOrEmpty(itemImport.TaxItemTypeValue) ? "_TIPO_" + TaxItemTypeValueID : ""),
                                                TaxNcmCodeID = itemImport.NcmID
                                            });
                                        }
                                        else
                                        {
                                            itemImport.Error = "Não foi possivel encontrar a CST informada para ICMS -- CST:" + itemImport.IcmsCST;
                                        }
                                    }
                                    else
                                    {
                                        // The duplicate message names the row's item, its invoice
                                        // model and the CST, so the user can find the stored rule
                                        // that blocked it.
                                        itemImport.Error = "Já existe um ICMS com essas configurações -- " + itemImport.Name + ", " + ((itemImport.InvoiceModelID == 1) ? "NFE - " : "NFCE - ") + "ICMS - CST " + itemImport.IcmsCST;
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(itemImport.IcmsCST) || !string.IsNullOrEmpty(itemImport.IcmsAliq) || !string.IsNullOrEmpty(itemImport.IcmsFCPAliquote) || !string.IsNullOrEmpty(itemImport.IcmsReductionPercentual))
                            {
                                // A CST and a rate without an FCP rate end up here, and so does a
                                // reduction percentage given alone.
                                itemImport.Error = "Para cadastrar um ICMS é necessário preencher todos os campos relacionados.";
                            }

                            #endregion

                            #region ICMSST

                            // An ICMS ST rule needs CST, rate, substitution rate, MVA and FCP
                            // rate. Reduction is optional here too.
                            if (!string.IsNullOrEmpty(itemImport.IcmsSTCST) && !string.IsNullOrEmpty(itemImport.IcmsSTAliq) && !string.IsNullOrEmpty(itemImport.IcmsSTSubstitutionAliquote) && !String.IsNullOrEmpty(itemImport.IcmsSTModeAliquote) && !String.IsNullOrEmpty(itemImport.IcmsSTFCPAliquote))
                            {
                                // ICMS ST rules use tribute ID 1 like ICMS rules, so the key
                                // lookups here and in the ICMS branch search the same set of
                                // rules.
                                if (taxCalcList.Where(x => x.TaxTributeID == 1 && x.TaxCstCode == itemImport.IcmsSTCST && x.TaxNcmCodeID == itemImport.NcmID && x.InvoiceModelID == itemImport.InvoiceModelID && x.ItemTypeID == TaxItemTypeValueID && x.TaxCfopID == itemImport.Cfop?.TaxCfopID).Count() == 0)
                                {
                                    if (taxCalcExported.FirstOrDefault(x => x.TaxTributeID == 1 && x.TaxCstCode == itemImport.IcmsSTCST && x.TaxNcmCodeID == itemImport.NcmID && x.InvoiceModelID == itemImport.InvoiceModelID && x.ItemTypeID == TaxItemTypeValueID && x.TaxCfopID == itemImport.Cfop?.TaxCfopID) == null)
                                    {
                                        var taxCstST = taxCSTList.Where(x => x.Code.ToString("00") == itemImport.IcmsSTCST).FirstOrDefault();

                                        if (taxCstST != null)
                                        {
                                            // This rule sets TaxIcmsSTModeID 5, where the ICMS
                                            // rule sets TaxIcmsModeID 4. Its ReductionPercentual
                                            // is read with double.Parse in the current culture,
                                            // with null read as "0". That text already passed
                                            // double.TryParse, since rows with an error never
                                            // reach this loop.
                                            taxCalcList.Add(new TaxCalc
                                            {
                                                TaxCfop = itemImport.Cfop,
                                                TaxCfopID = itemImport.Cfop?.TaxCfopID,
                                                ItemTypeID = TaxItemTypeValueID,
                                                TaxClassID = 1,
                                                Ncm = itemImport.Ncm,
                                                InvoiceModelID = itemImport.InvoiceModelID ?? 1,
                                                TaxCst = taxCstST,
                                                TaxCstCode = itemImport.IcmsSTCST,
                                                TaxCstID = taxCstST.TaxCstID,
                                                Aliquote = (double)Parser.ToDecimal(itemImport.IcmsSTAliq),
                                                SubstitutionAliquote = (double)Parser.ToDecimal(itemImport.IcmsSTSubstitutionAliquote),
                                                ModeAliquote = (double)Parser.ToDecimal(itemImport.IcmsSTModeAliquote),
                                                ReductionPercentual = double.Parse(itemImport.IcmsSTReductionPercentual ?? "0"),
                                                FcpAliquote = (double)Parser.ToDecimal(itemImport.IcmsSTFCPAliquote),
                                                TaxIcmsSTModeID = 5,
                                                TaxTributeID = 1,
                                                TaxTributeName = "ICMS",
                                                TaxRegimeID = fiscalConfig.TaxRegimeID,
                                                Name = (itemImport.InvoiceModelID == 1 ? "NFE_" : "NFCE_") + "CST_" + itemImport.IcmsSTCST + (!string.IsNullOrEmpty(itemImport.NcmCode)? ("_NCM_" + itemImport.NcmCode) : "") + (itemImport.Cfop != null ? "_CFOP_" + itemImport.Cfop.Code : "") + (!string.IsNullOrEmpty(itemImport.TaxItemTypeValue) ? "_TIPO_" + TaxItemTypeValueID : ""),
                                                TaxNcmCodeID = itemImport.NcmID
                                            });
                                        }
                                        else
                                        {
                                            itemImport.Error = "Não foi possivel encontrar a CST informada para ICMS ST -- CST:" + itemImport.IcmsSTCST;
                                        }
                                    }
                                    else
                                    {
                                        itemImport.Error = "Já existe um ICMS ST com essas configurações -- " + itemImport.Name + ", " + ((itemImport.InvoiceModelID == 1) ? "NFE - " : "NFCE - ") + "ICMS - CST " + itemImport.IcmsSTCST;
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(itemImport.IcmsSTCST) || !string.IsNullOrEmpty(itemImport.IcmsSTAliq) || !string.IsNullOrEmpty(itemImport.IcmsSTSubstitutionAliquote) || !String.IsNullOrEmpty(itemImport.IcmsSTModeAliquote) || !String.IsNullOrEmpty(itemImport.IcmsSTFCPAliquote) || !string.IsNullOrEmpty(itemImport.IcmsSTReductionPercentual))
                            {
                                // A reduction percentage given alone also counts as a partial ICMS
                                // ST set and ends up here.
                                itemImport.Error = "Para cadastrar um ICMS ST é necessário preencher todos os campos relacionados.";
                            }
                            #endregion

                            #region Pis

                            // PIS and COFINS each need both CST and rate. Either one alone is an
                            // error.
                            if (!string.IsNullOrEmpty(itemImport.PisCST) && !string.IsNullOrEmpty(itemImport.PisAliq))
                            {
                                // PIS rules use tribute ID 2 and COFINS rules use ID 3, so each
                                // tribute is searched only among its own rules.
                                if (taxCalcList.Where(x => x.TaxTributeID == 2 && x.TaxCstCode == itemImport.PisCST && x.TaxNcmCodeID == itemImport.NcmID && x.InvoiceModelID == itemImport.InvoiceModelID && x.ItemTypeID == TaxItemTypeValueID && x.TaxCfopID == itemImport.Cfop?.TaxCfopID).Count() == 0)
                                {
                                    if (taxCalcExported.FirstOrDefault(x => x.TaxTributeID == 2 && x.TaxCstCode == itemImport.PisCST && x.TaxNcmCodeID == itemImport.NcmID && x.InvoiceModelID == itemImport.InvoiceModelID && x.ItemTypeID == TaxItemTypeValueID && x.TaxCfopID == itemImport.Cfop?.TaxCfopID) == null)
                                    {
                                        var taxCst = taxCSTList.Where(x => x.Code.ToString("00") == itemImport.PisCST).FirstOrDefault();
                                        if (taxCst != null)
                                        {
                                            // A PIS or COFINS rule carries only the CST and one
                                            // rate. No reduction, FCP or mode fields are set.
                                            taxCalcList.Add(new TaxCalc
                                            {
                                                TaxCfop = itemImport.Cfop,
                                                TaxCfopID = itemImport.Cfop?.TaxCfopID,
                                                ItemTypeID = TaxItemTypeValueID,
                                                TaxClassID = 1,
                                                Ncm = itemImport.Ncm,
                                                InvoiceModelID = itemImport.InvoiceModelID ?? 1,
                                                TaxCst = taxCst,
                                                TaxCstCode = itemImport.PisCST,
                                                TaxCstID = taxCst.TaxCstID,
                                                Aliquote = (double)Parser.ToDecimal(itemImport.PisAliq),
                                                TaxTributeID = 2,
                                                TaxTributeName = "PIS",
                                                TaxRegimeID = fiscalConfig.TaxRegimeID,
                                                Name = (itemImport.InvoiceModelID == 1 ? "NFE_" : "NFCE_") + "CST_" + itemImport.PisCST + (!string.IsNullOrEmpty(itemImport.NcmCode) ? ("_NCM_" + itemImport.NcmCode) : "") + (itemImport.Cfop != null ? "_CFOP_" + itemImport.Cfop.Code : "") + (!string.IsNullOrEmpty(itemImport.TaxItemTypeValue) ? "_TIPO_" + TaxItemTypeValueID : ""),
                                                TaxNcmCodeID = itemImport.NcmID
                                            });
                                        }
                                        else
                                        {
                                            itemImport.Error = "Não foi possivel encontrar a CST informada para PIS -- CST:" + itemImport.PisCST;
                                        }
                                    }
                                    else
                                    {
                                        itemImport.Error = "Já existe um PIS com essas configurações -- " + itemImport.Name + ", " + ((itemImport.InvoiceModelID == 1) ? "NFE - " : "NFCE - ") + "ICMS - CST " + itemImport.PisCST;
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(itemImport.PisCST) || !string.IsNullOrEmpty(itemImport.PisAliq))
                            {
                                itemImport.Error = "Para cadastrar um PIS é necessário preencher todos os campos relacionados.";
                            }

                            #endregion

                            #region Cofins
                            // The COFINS branch mirrors the PIS branch, with tribute ID 3 in both
                            // the queued-rule and stored-rule lookups.
                            if (!string.IsNullOrEmpty(itemImport.CofinsCST) && !string.IsNullOrEmpty(itemImport.CofinsAliq))
                            {
                                if (taxCalcList.Where(x => x.TaxTributeID == 3 && x.TaxCstCode == itemImport.CofinsCST && x.TaxNcmCodeID == itemImport.NcmID && x.InvoiceModelID == itemImport.InvoiceModelID && x.ItemTypeID == TaxItemTypeValueID && x.TaxCfopID == itemImport.Cfop?.TaxCfopID).Count() == 0)
                                {
                                    if (taxCalcExported.FirstOrDefault(x => x.TaxTributeID == 3 && x.TaxCstCode == itemImport.CofinsCST && x.TaxNcmCodeID == itemImport.NcmID && x.InvoiceModelID == itemImport.InvoiceModelID && x.ItemTypeID == TaxItemTypeValueID && x.TaxCfopID == itemImport.Cfop?.TaxCfopID) == null)
                                    {
                                        var taxCst = taxCSTList.Where(x => x.Code.ToString("00") == itemImport.CofinsCST).FirstOrDefault();
                                        if (taxCst != null)
                                        {
                                            taxCalcList.Add(new TaxCalc
                                            {
                                                TaxCfop = itemImport.Cfop,
                                                TaxCfopID = itemImport.Cfop?.TaxCfopID,
                                                ItemTypeID = TaxItemTypeValueID,
                                                TaxClassID = 1,
                                                Ncm = itemImport.Ncm,
                                                InvoiceModelID = itemImport.InvoiceModelID ?? 1,
                                                TaxCst = taxCst,
                                                TaxCstCode = itemImport.CofinsCST,
                                                TaxCstID = taxCst.TaxCstID,
                                                Aliquote = (double)Parser.ToDecimal(itemImport.CofinsAliq),
                                                TaxTributeID = 3,
                                                TaxTributeName = "COFINS",
                                                TaxRegimeID = fiscalConfig.TaxRegimeID,
                                                Name = (itemImport.InvoiceModelID == 1 ? "NFE_" : "NFCE_") + "CST_" + itemImport.CofinsCST + (!string.IsNullOrEmpty(itemImport.NcmCode) ? ("_NCM_" + itemImport.NcmCode) : "") + (itemImport.Cfop != null ? "_CFOP_" + itemImport.Cfop.Code : "") + (!string.IsNullOrEmpty(itemImport.TaxItemTypeValue) ? "_TIPO_" + TaxItemTypeValueID : ""),
                                                TaxNcmCodeID = itemImport.NcmID
                                            });
                                        }
                                        else
                                        {
                                            itemImport.Error = "Não foi possivel encontrar a CST informada para Cofins -- CST:" + itemImport.CofinsCST;
                                        }
                                    }
                                    else
                                    {
                                        itemImport.Error = "Já existe um COFINS com essas configurações -- " + itemImport.Name + ", " + ((itemImport.InvoiceModelID == 1) ? "NFE - " : "NFCE - ") + "ICMS - CST " + itemImport.CofinsCST;
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(itemImport.CofinsCST) || !string.IsNullOrEmpty(itemImport.CofinsAliq))
                            {
                                itemImport.Error = "Para cadastrar um COFINS é necessário preencher todos os campos relacionados.";
                            }
                            #endregion
                        }
                        else
                        {
                            // A row with only PisCST and PisAliq but no TIPO NF gets this error,
                            // and no rule is queued for it.
                            itemImport.Error = "Necessário preencher o TIPO da NF.";
                        }
                    }
                    // This decides insert or update. With no stored item of the same barcode,
                    // ItemID is reset to 0 so that an ItemID set earlier from the CFOP lookup does
                    // not carry into the insert.
                    if (itemInDatabase == null)
                    {
                        itemImport.ItemID = 0;
                        // Errors written by the tax steps above do not skip this assignment, so
                        // such a row still becomes Insert. Rules queued for it before the error
                        // stay in taxCalcList.
                        itemImport.RecordOperation = RecordOperations.Insert;
                    }
                    else
                    {
                        // The stored ItemID replaces any ItemID set during the CFOP step, so an
                        // update targets the item found by barcode.
                        itemImport.ItemID = itemInDatabase.ItemID;
                        // A stored item found by barcode becomes an update only when AreEqual
                        // reports a difference or the tag count differs. A row equal to the stored
                        // item keeps RecordOperation None and is not written.
                        var isEquals = itemInDatabase.AreEqual(itemImport, out List<String> differences);

                        // AreEqual's result is overridden when the tag counts differ, so changing
                        // only the number of tags still forces an update. Rows without a Tags list
                        // skip this check.
                        if (itemImport.Tags != null && itemInDatabase.Tags.Count() != itemImport.Tags.Count())
                            isEquals = false;

                        // differences lists what AreEqual reported. When only the tag count
                        // differs, the row still becomes an update with whatever that list holds.
                        if (!isEquals)
                        {
                            itemImport.RecordOperation = RecordOperations.Update;
                            itemImport.RecordDifferentFields = differences;
                        }

                    }
                }
            }

            #endregion

            // The creation lists are attached even when they are empty; without checkInDatabase
            // they are always empty.
            importTableValidate.ItemUnit = itemUnitList;
            importTableValidate.Brand = brandList;
            importTableValidate.Category = categoryList;
            importTableValidate.Subcategory = subcategoryList;
            importTableValidate.EcommerceCategory = ecommerceCategoryList;
            importTableValidate.EcommerceSubcategory = ecommerceSubcategoryList;
            importTableValidate.PosButtonGroup = posButtonGroupList;
            // TaxCalcList holds only rules that were neither stored nor already queued, one per
            // distinct key of tribute, CST, NCM, model, tax item type and CFOP.
            importTableValidate.TaxCalcList = taxCalcList;
            importTableValidate.TagList = tagList;
            // The tag column is looked up by its enum description. DataTable's string indexer
            // returns null for an absent column, so IsColumnTag is false when the sheet has no tag
            // column.
            importTableValidate.IsColumnTag = dataTable.Columns[EnumHelper.GetEnumDescription(ItemFileColumnTypes.Tag).ToString()] != null;

            // The lists of records to create are set before formatting, so
            // FormatImportTableValidate sees the complete result.
            FormatImportTableValidate(ref importTableValidate, ref recordsList);
            // The returned object is the one FormatImportTableValidate received by reference, so
            // it reflects any changes or replacement made there.
            return importTableValidate;
        }
    }
}
