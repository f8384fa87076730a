/*
 * Takes a validated spreadsheet import and persists it, and also validates an uploaded workbook
 * before that import. ImportXls first saves the new lookup records (item units, brands,
 * categories, subcategories, e-commerce categories and subcategories, POS button groups, tax
 * calcs, tags). After each save it copies the saved record and its ID onto the items,
 * subcategories or tags whose name matches. It then writes the insert and update items in batches
 * and links their CFOP codes to a transaction nature. ValidateImportFileUsingUrl downloads the
 * workbook from S3, validates it through ValidateImportFile, uploads an error workbook when rows
 * fail, and caches the result in Redis under a new process id. The two inactivation methods wrap
 * data-access calls with user-facing error messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Ecommerce;
using RalsaZo.DataAccess.Catalog;
using RalsaZo.DataAccess.Tax;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.General;
using RalsaZo.Models.Tax;
using RalsaZo.Utils;
using System.Reflection;
using System.Diagnostics;
using static RalsaZo.Utils.AmazonHelper;
using StackExchange.Redis;

using System.IO;

namespace RalsaZo.Business.Catalog
{
    public partial class ItemBusiness : IValidateImportFile
    {
        #region Import  

        #region Import XLS
        /// <summary>
        /// Importa xls
        /// </summary>
        /// <param name="importValidate"></param>
        public string ImportXls(ImportTableValidate importValidate)
        {
             
            // Preconditions: a null payload or an empty item list stops the import before anything
            // is saved, so no lookup records are written for an empty file.
            if (importValidate == null) { throw new ArgumentNullException("importValidate"); }
            if (importValidate.Items == null || importValidate.Items.Count == 0) { throw new InvalidOperationException("Não há registros para importar"); }
            var stopwatch = Stopwatch.StartNew();
            #region Item Unit
            // Each block is gated by its Insert...Quantity counter rather than by the list itself,
            // so a zero counter skips the list even when it has entries.
            if (importValidate.InsertItemUnitQuantity > 0)
            {
                foreach (var itemUnit in importValidate.ItemUnit)
                {
                    // Save returns the stored unit, and the ID it carries is what gets copied onto
                    // every item whose ItemUnitName matches it through StringCompare.
                    var newItemUnit = new ItemUnitBusiness(this.installAttributes, this.logger).Save(itemUnit);
                    // Select is lazy, so the trailing ToList is what actually runs the
                    // assignments; the list it builds is discarded.
                    importValidate.Items.Where(x => this.StringCompare(x.ItemUnitName, newItemUnit.Name))
                        .Select(x =>
                        {
                            x.ItemUnit = newItemUnit;
                            x.ItemUnitID = newItemUnit.ItemUnitID;
                            return x;
                        })
                        .ToList();
                }
            }
            #endregion

            #region Brand
            if (importValidate.InsertBrandQuantity > 0)
            {
                foreach (var brand in importValidate.Brand)
                {
                    var newBrand = new BrandBusiness(this.installAttributes, this.logger).Save(brand);
                    importValidate.Items.Where(x => this.StringCompare(x.BrandName, newBrand.Name))
                        .Select(x =>
                        {
                            x.Brand = newBrand;
                            x.BrandID = newBrand.BrandID;
                            return x;
                        })
                        .ToList();
                }
            }
            #endregion

            #region Category & Subcategory
            // Categories must be saved before subcategories, because this step fills each pending
            // subcategory's CategoryID from the saved category, and that ID is needed when the
            // subcategory block below saves it.
            if (importValidate?.InsertCategoryQuantity > 0)
            {
                foreach (var category in importValidate.Category)
                {
                    var newCategory = new CategoryBusiness(this.installAttributes, this.logger).Save(category);
                    importValidate.Subcategory.Where(x => this.StringCompare(x.CategoryName, newCategory.Name))
                        .Select(x =>
                        {
                            x.CategoryID = newCategory.CategoryID;
                            return x;
                        })
                        .ToList();
                    importValidate.Items.Where(x => this.StringCompare(x.CategoryName, newCategory.Name))
                        .Select(x =>
                        {
                            x.Category = newCategory;
                            // The cast to int narrows the saved category's ID to the item's
                            // CategoryID type.
                            x.CategoryID = (int)newCategory.CategoryID;
                            return x;
                        })
                        .ToList();
                }
            }
            // Runs after the category loop, so a subcategory whose CategoryName matched a newly
            // saved category already carries that category's ID when it is saved here.
            if (importValidate?.InsertSubcategoryQuantity > 0)
            {
                foreach (var subcategory in importValidate.Subcategory)
                {
                    var newSubcategory = new SubcategoryBusiness(this.installAttributes, this.logger).Save(subcategory);
                    importValidate.Items.Where(x => this.StringCompare(x.SubcategoryName, newSubcategory.Name))
                        .Select(x =>
                        {
                            x.Subcategory = newSubcategory;
                            x.SubcategoryID = (int)newSubcategory.SubcategoryID;
                            return x;
                        })
                        .ToList();
                }
            }
            #endregion

            #region Ecommerce Category
            // Same two-step order as the plain categories: e-commerce subcategories get their
            // EcommerceCategoryID from the category saved here before they are saved in the next
            // block.
            if (importValidate.InsertEcommerceCategoryQuantity > 0)
            {
                foreach (var category in importValidate.EcommerceCategory)
                {
                    var newCategory = new Ecommerce.EcommerceCategoryBusiness(this.installAttributes, this.logger).Save(category);
                    importValidate.EcommerceSubcategory.Where(x => this.StringCompare(x.EcommerceCategoryName, newCategory.Name))
                        .Select(x =>
                        {
                            x.EcommerceCategoryID = newCategory.EcommerceCategoryID;
                            return x;
                        })
                        .ToList();
                    importValidate.Items.Where(x => this.StringCompare(x.EcommerceCategoryName, newCategory.Name))
                        .Select(x =>
                        {
                            x.EcommerceCategory = newCategory;
                            x.EcommerceCategoryID = newCategory.EcommerceCategoryID;
                            return x;
                        })
                        .ToList();
                }
            }
            if (importValidate.InsertEcommerceSubcategoryQuantity > 0)
            {
                foreach (var subcategory in importValidate.EcommerceSubcategory)
                {
                    var newSubcategory = new Ecommerce.EcommerceSubcategoryBusiness(this.installAttributes, this.logger).Save(subcategory);
                    importValidate.Items.Where(x => this.StringCompare(x.EcommerceSubcategoryName, newSubcategory.Name))
                        .Select(x =>
                        {
                            x.EcommerceSubcategory = newSubcategory;
                            x.EcommerceSubcategoryID = newSubcategory.EcommerceSubcategoryID;
                            return x;
                        })
                        .ToList();
                }
            }
            #endregion

            #region Pos Button Group

            if (importValidate.InsertPosButtonGroupQuantity > 0)
            {
                foreach (var posButtonGroup in importValidate.PosButtonGroup)
                {
                    // Button groups go through Insert rather than Save. Only items that have an
                    // ItemPosButton are matched, and only the button's PosButtonGroupID is
                    // updated, not the item itself.
                    PosButtonGroup newPosButtonGroup = new RalsaZo.Business.Configuration.PosButtonGroupBusiness(this.installAttributes, this.logger).Insert(posButtonGroup);
                    importValidate.Items.Where(x => x.ItemPosButton != null && this.StringCompare(x.ItemPosButton?.PosButtonGroupName, newPosButtonGroup.Name))
                        .Select(x =>
                        {
                            x.ItemPosButton.PosButtonGroupID = newPosButtonGroup.PosButtonGroupID;
                            return x;
                        })
                        .ToList();
                }
            }

            #endregion Pos Button Group

            #region Tax Calc

            if (importValidate.InsertTaxCalcQuantity > 0)
            {
                // Tax calcs are only saved; nothing is copied back onto the items.
                foreach (TaxCalc item in importValidate.TaxCalcList)
                {
                    new Tax.TaxCalcBusiness(this.installAttributes, logger)
                        .Save(item);
                }
            }

            #endregion Tax Calc

            #region Tag

            if (importValidate.InsertTagQuantity > 0)
            {
                foreach (var tag in importValidate.TagList)
                {
                    var newTag = new TagBusiness(this.installAttributes, this.logger).Save(tag);

                    // Flattens the tag lists of all items, so every tag object with the saved
                    // tag's name receives its TagID, even when it appears on many items.
                    importValidate.Items?.Where(i => i.Tags != null && i.Tags.Count > 0)?.SelectMany(i => i.Tags)?.Where(t => this.StringCompare(t.Name, newTag.Name)).Select(x =>
                    {
                        x.TagID = newTag.TagID;
                        return x;
                    })
                    .ToList();
                }
            }
            #endregion Tag

            #region Item

            // From here on only rows marked Insert or Update are written; rows with any other
            // RecordOperation are left out of the batches and of the final counts.
            var _itemDataAccess = new ItemDataAccess(this.installAttributes, this.logger);
            var items = importValidate.Items.Where(x => x.RecordOperation == RecordOperations.Insert || x.RecordOperation == RecordOperations.Update).ToList();
            try
            {
                List<ItemXls> take = null;
                // The stopwatch is restarted, so the time logged on success or failure covers only
                // the item write and CFOP phase, not the lookup saves above.
                stopwatch = Stopwatch.StartNew();
                for (int y = 0; y < items.Count; y += 100)
                {
                    // Items are sorted by barcode before paging so each batch is a stable slice.
                    // For example, 250 items are written in three calls at y = 0, 100 and 200,
                    // holding 100, 100 and 50 items.
                    take = items.OrderBy(x => x.BarCode).Skip(y).Take(100).ToList();
                    _itemDataAccess.InsertRangeForImport(take);
                }

                // Only items with a CFOP code go through the linking step; the transaction nature
                // is fetched once, and only when at least one such item exists.
                var itemsWithCfop = items.FindAll(x => !string.IsNullOrEmpty(x.CfopCode));
                if (itemsWithCfop.Count > 0)
                {
                    // The transaction nature is loaded with the fixed argument 3, and its CfopList
                    // is then searched for every item.
                    var transactionNature = new RalsaZo.Business.Tax.TransactionNatureBusiness(this.installAttributes, this.logger).Get(3);

                    foreach (var item in itemsWithCfop)
                    {
                        // Matching is by exact string equality on the CFOP code. An item whose
                        // code is not in the list is skipped without any error.
                        var cfop = transactionNature.CfopList.FirstOrDefault(x => x.Cfop.Code == item.CfopCode);
                        if (cfop != null)
                        {
                            TransactionNatureCfopItem transactionNatureCfopItem = new TransactionNatureCfopItem();
                            transactionNatureCfopItem.TransactionNatureID = transactionNature.TransactionNatureID;
                            transactionNatureCfopItem.TaxCfopID = cfop.TaxCfopID;
                            // Items that still have ItemID 0 after the batch write are looked up
                            // by barcode, so that the CFOP link can point at the stored item.
                            if (item.ItemID == 0)
                            {
                                item.ItemID = this.GetItemIDByBarcode(item.BarCode).Value;
                            }
                            // The link is only written when an ItemID is known; the
                            // insert-or-update call lets the same item be relinked on a later
                            // import.
                            if (item.ItemID != 0)
                            {
                                transactionNatureCfopItem.ItemID = item.ItemID;
                                new TransactionNatureDataAccess(this.installAttributes, this.logger)
                                    .CfopItemInsertUpdate(transactionNatureCfopItem);
                            }
                        }
                    }
                }

                stopwatch.Stop();
                this.logger.WriteMessage("Importar produtos -- importação de produtos concluida", string.Empty, MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
                // Builds the summary from the filtered list. For example, 3 Insert rows and 2
                // Update rows give "3 produto(s) incluído(s) e 2 produto(s) atualizado(s)".
                return $"Importação concluída. {items.Count(x => x.RecordOperation == RecordOperations.Insert)} produto(s) incluído(s) e {items.Count(x => x.RecordOperation == RecordOperations.Update)} produto(s) atualizado(s)";
            }
            catch (Exception ex)
            {
                logger.WriteError(ex, $"Importar produtos -- Erro ao atualizar produto -- {ex.Message}", null, MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
                // The original exception is kept as the inner exception. Lookup records saved
                // earlier in this method stay saved, because nothing here removes them.
                throw new InvalidOperationException($"Erro ao atualizar estoque -- {ex.Message}", ex);
            }
            #endregion
        }
        #endregion

        /// <summary>
        /// The flag is passed through unchanged and also picks the error text: true reports the
        /// list as items to inactivate, false as the items to keep. The count is formatted with
        /// thousands grouping for the current culture.
        /// </summary>
        public void InactiveMultipleIDs(List<int> itemIDs, bool inactiveItemsInList)
        {
            try
            {
                new ItemDataAccess(this.installAttributes, this.logger)
                    .InactiveMultipleIDs(itemIDs, inactiveItemsInList);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(inactiveItemsInList ? $"Erro ao inativar {itemIDs.Count:#,##0} items da lista" : $"Erro ao inativar items que não estavam na lista de {itemIDs.Count:#,##0} items", ex);
            }
        }

        /// <summary>
        /// Same pattern as InactiveMultipleIDs, but it identifies items by barcode instead of by
        /// ID.
        /// </summary>
        public void InactiveMultipleBarcodes(List<string> barcodes, bool inactiveItemsInList)
        {
            try
            {
                new ItemDataAccess(this.installAttributes, this.logger)
                    .InactiveMultipleBarcodes(barcodes, inactiveItemsInList);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(inactiveItemsInList ? $"Erro ao inativar {barcodes.Count:#,##0} items da lista" : $"Erro ao inativar items que não estavam na lista de {barcodes.Count:#,##0} items", ex);
            }
        }

        /// <summary>
        /// Returns the validation result and, when validation succeeds, stores it in Redis under
        /// the ProcessId set on the returned object, which the caller needs to find it again.
        /// </summary>
        public ImportTableValidate ValidateImportFileUsingUrl(string s3ItemFullUrl, bool checkInDatabase, IList<Permission> permissions)
        {
            var s3Place = S3Places.ClientItems;
            var s3ItemInfo = RalsaZo.Utils.AmazonHelper.GetS3ItemInfoFromS3Url(s3Place, this.installAttributes.ClientId, s3ItemFullUrl);
            string fileName = s3ItemInfo.ItemFilename;
            // This is a substring test, so ".xlsx" names also pass because they contain ".xls".
            if (fileName.IndexOf(".xls") == -1)
            {
                throw new InvalidOperationException("Extensão do arquivo realizado upload deve ser .xls");
            }
            // The .xlsx to .xls replacement runs first so the second replacement hits the
            // extension only once. For example, "produtos.xlsx" becomes
            // "produtos_Errors_14-05-09_123.xls" at 14:05:09.123, which keeps repeated validations
            // from overwriting each other's error files.
            string errorFileName = fileName.Replace(".xlsx", ".xls").Replace(".xls", $"_Errors_{DateTime.Now.ToString("HH-mm-ss_fff")}.xls");

            ImportTableValidate response;
            Stopwatch stopwatch = Stopwatch.StartNew();
            try
            {
                using (Stream stream = RalsaZo.Utils.AmazonHelper.DownloadStreamUsingS3ItemFullUrl(s3Place, this.installAttributes.ClientId, s3ItemFullUrl))
                {
                    // Passing isStreamFromS3 true makes the validator buffer the download into
                    // memory, and date validation is switched off for this path.
                    response = this.ValidateImportFile(stream, checkInDatabase, isStreamFromS3: true, validadDate: false);
                    stopwatch.Stop();
                }
            }
            catch (Exception ex)
            {
                string msg = $"Error ao importar produtos. Tente novamente. -- {ex.Message}";
                this.logger.WriteError(ex, msg, $"S3Url={s3ItemFullUrl}", MethodBase.GetCurrentMethod());
                throw new InvalidOperationException(msg, ex);
            }

            #region check if has errors, then write file

            // A file-level error returns early: no error workbook is uploaded and nothing is
            // cached, so ProcessId stays unset.
            if (!string.IsNullOrEmpty(response.ErrorsFile))
            {
                this.logger.WriteMessage($"Validação Importação Produtos -- Arquivo com erro", $"S3Url={s3ItemFullUrl}, Erro={response.ErrorsFile}", MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
                return response;
            }

            // Row-level errors do not stop the flow; the failing rows are exported and the result
            // is still cached below.
            if (response.ErrorsQuantity > 0)
            {
                try
                {
                    // Rows with only a warning go into the error workbook as well as rows with an
                    // error.
                    var itensError = response.Items.Where(a => !string.IsNullOrEmpty(a.Error) || !string.IsNullOrEmpty(a.Warning)).ToList();
                    byte[] file = Export(new DownloadFileInfo("xls"), itensError, permissions, true);
                    // The returned link is stored on the response so the caller can offer the
                    // error workbook for download.
                    response.ErrorsLinkFile = AmazonHelper.UploadByteArray(S3Places.ClientItems, this.installAttributes.ClientId, errorFileName, file);
                }
                catch (Exception ex)
                {
                    this.logger.WriteError(ex, $"Validação Importação Produtos -- Não foi possível escrever no S3 o arquivo com os erros", $"S3Url={s3ItemFullUrl}", MethodBase.GetCurrentMethod());
                    throw new InvalidOperationException("Não foi possível registrar o arquivo com os erros do arquivo enviado, tente novamente", ex);
                }
            }

            #endregion

            #region Salva no Redis para consumir na importação

            try
            {
                // A GUID without dashes, lowercased, gives a 32-character hex id that also forms
                // part of the cache key.
                response.ProcessId = Guid.NewGuid().ToString().Replace("-", "").ToLower();
                // The key includes the client id, so process ids from different clients cannot
                // collide.
                string cacheKeyProcess = string.Format(CACHE_KEY_VALIDATION, this.installAttributes.ClientId, response.ProcessId);
                // The cached validation expires after EXPIRATION_MINUTES_CACHE_VALIDATION minutes,
                // so any later step that reads it must run within that window.
                RedisHelper.SetCache<ImportTableValidate>(this.logger, cacheKeyProcess, response, TimeSpan.FromMinutes(EXPIRATION_MINUTES_CACHE_VALIDATION));
            }
            catch (Exception ex)
            {
                this.logger.WriteError(ex, $"Validação Importação Produtos -- Não foi possível escrever no Redis o resultado da validação", $"S3Url={s3ItemFullUrl}", MethodBase.GetCurrentMethod());
                throw new InvalidOperationException("Não foi possível registrar no servidor o resultado da validação, tente novamente", ex);
            }

            #endregion

            // "Linhas OK" logs the count of all rows in Items, including those that failed, next
            // to the error count.
            this.logger.WriteMessage($"Validação Importação Produtos", $"S3Url={s3ItemFullUrl}, Linhas OK={response.Items?.Count}, Linhas Erro={response.ErrorsQuantity}, Arquivo Erros={response.ErrorsLinkFile}, ProccessID={response.ProcessId}", MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
            return response;
        }

        /// <summary>
        /// Converts the workbook stream into a DataTable and hands it, together with
        /// checkInDatabase and ignoreForBrabedor, to the DataTable overload that does the row
        /// validation.
        /// </summary>
        public ImportTableValidate ValidateImportFile(Stream stream, bool checkInDatabase, bool isStreamFromS3, bool validadDate = true, bool ignoreForBrabedor = false)
        {
            System.Data.DataTable dataTable;

            if (!isStreamFromS3)
            {
                // Local streams are read with ExcelReader's default options, so validadDate only
                // affects the S3 path.
                dataTable = ExcelReader.Read2(stream);
            }
            else
            {
                // S3 streams are first copied into a MemoryStream, and it is that buffer, not the
                // download stream, that ExcelReader reads, with the extra flag and the date
                // setting.
                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                stream.CopyTo(ms);                
                dataTable = ExcelReader.Read2(ms, true, validadDate);
            }

            return ValidateImportFile(dataTable, checkInDatabase, ignoreForBrabedor);
        }

        #endregion
    }
}
