/*
 * Imports spreadsheet rows as catalog items and registers each one as a B2C item on the Calindra
 * platform. If the first row's specification is not "Único", rows are treated as size variants:
 * missing sizes are created, and rows sharing IncludedItens are merged into one item with
 * generated barcodes and a size grid. Items are then processed in batches of 700 ordered by
 * barcode. Each batch is inserted, reloaded by barcode to obtain database IDs, tagged with its
 * Model text, and sent to the B2C integration.
 */
using RalsaZo.Business.B2cIntegration;
using RalsaZo.Business.Ecommerce;
using RalsaZo.Business.Stock;
using RalsaZo.Business.Tax;
using RalsaZo.DataAccess.Catalog;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.B2cIntegration;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Report;
using Microsoft.AspNetCore.Http;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;


namespace RalsaZo.Business.Catalog
{
    public partial class ItemBusiness : IValidateImportFile
    {
        /// <summary>
        /// Mutates the ItemXls objects it receives: import-only fields are cleared and, in grid
        /// mode, the first row of each group becomes the merged item.
        /// </summary>
        private void ImportLorlatixFromCalindra(List<ItemXls> itens)
        {
            var itemDataAccess = new ItemDataAccess(installAttributes, logger);

            // A missing configuration throws before the try block, so it is neither logged here
            // nor wrapped in InvalidOperationException.
            var b2cConfiguration = new B2cConfigurationBusiness(installAttributes, logger).Get(B2cPlatformEnum.Calindra);
            if (b2cConfiguration == null)
            {
                throw new Exception("Configuração CALINDRA não cadastrada");
            }

            var calindraBusiness = new B2cIntegrationBusiness(installAttributes, logger, b2cConfiguration, null);

            // The grid decision uses only the first row, and every row is then handled the same
            // way.
            var hasGrid = itens.FirstOrDefault().Specification != "Único";

            if (hasGrid)
            {
                // Sizes are compared upper-cased, so "m" and "M" map to one size record, stored
                // under the upper-case name.
                var sizeList = itens.Select(aa => aa.Specification.ToUpper()).Distinct().ToList();

                SizeBusiness businessSize = new SizeBusiness(installAttributes, logger);

                var sizeDbList = businessSize.List();

                foreach (var size in sizeList)
                {
                    if (sizeDbList.FirstOrDefault(aa => aa.Name.ToUpper() == size) == null)
                    {
                        businessSize.Save(new Size()
                        {
                            Name = size
                        });
                    }
                }

                // Reloaded so that sizes saved just above carry their SizeID for the grid lookup
                // below.
                sizeDbList = businessSize.List();

                // Each group becomes one item, and each row in the group becomes one grid entry.
                var itensGroup = itens.GroupBy(aa => aa.IncludedItens).ToList();
                itens = new List<ItemXls>();

                // Grid items get sequential synthetic barcodes. For example, if
                // GetNewSystemBarcode returns 5, the groups get 2000000000005, 2000000000006, and
                // so on.
                var newBarCode = (decimal)(GetNewSystemBarcode() + 2_000_000_000_000);

                foreach (var group in itensGroup)
                {
                    var item = group.FirstOrDefault();

                    item.ItemGridList = new List<ItemGrid>();

                    var isFirst = 0;

                    foreach (var itemColorVariant in group)
                    {
                        var size = sizeDbList.FirstOrDefault(aa => aa.Name.ToUpper() == itemColorVariant.Specification.ToUpper());

                        item.ItemGridList.Add(new ItemGrid()
                        {
                            CurrentStock = int.Parse(itemColorVariant.BalanceCode),
                            ColorID = 1,
                            InternalCode = itemColorVariant.InternalCode,
                            SizeID = size.SizeID,
                            Size = size
                        });

                        // Built before Specification is cleared below, because item is the group's
                        // first row and its own specification must appear in the first line.
                        var variantData = itemColorVariant.BarCode + " - " + itemColorVariant.Name + " [" + itemColorVariant.Specification + $"]{Environment.NewLine}";

                        // On the first pass, the row's original specification is discarded so that
                        // Specification ends up as only the list of "barcode - name [size]" lines.
                        if (isFirst == 0)
                        {
                            item.Specification = null;
                        }

                        item.Specification += variantData;

                        isFirst += 1;
                    }

                    item.BarCode = newBarCode.ToString();

                    itens.Add(item);

                    newBarCode++;
                }

            }

            try
            {
                var index = 0;

                List<ItemXls> itemList = null;

                for (int i = 0; i < itens.Count; i += 700)
                {
                    // Barcodes are strings, so the ordering is lexical. The whole list is
                    // re-sorted on each pass before Skip/Take selects the next 700.
                    itemList = itens.OrderBy(x => x.BarCode).Skip(i).Take(700).ToList();

                    var dicDescription = new Dictionary<string, string>();

                    var b2cItemList = new List<B2cItem>();

                    foreach (var itemXls in itemList)
                    {
                        // index runs across all batches, so the negative B2cItemID stays unique
                        // and links each B2C item to its grid rows until real IDs exist.
                        index++;

                        var b2cItemGridList = new List<B2cItemGrid>();
                        if (hasGrid)
                        {
                            foreach (var itemGrid in itemXls.ItemGridList)
                            {
                                b2cItemGridList.Add(new B2cItemGrid()
                                {
                                    B2cConfigurationID = b2cConfiguration.B2cConfigurationID,
                                    B2cItemID = index * -1,
                                    ItemGridID = itemGrid.SizeID,
                                    B2cItemGridRefId = itemGrid.InternalCode,
                                    ItemGridB2cName = itemXls.Name + $" [{itemGrid.Size.Name}]",
                                    ItemGridB2cCurrentStock = itemGrid.CurrentStock
                                });
                                // The local grid is stored with zero stock, and the quantity
                                // travels only in the B2C grid record.
                                itemGrid.CurrentStock = 0;
                            }
                        }

                        b2cItemList.Add(new B2cItem()
                        {
                            B2cItemID = index * -1,
                            B2cConfigurationID = b2cConfiguration.B2cConfigurationID,
                            B2cItemRefId = itemXls.InternalCode,
                            ItemB2cBarCode = itemXls.BarCode,
                            ItemB2cName = itemXls.Name,
                            ItemB2cCurrentStock = !hasGrid ? int.Parse(itemXls.BalanceCode) : (int?)null,
                            ItemB2cValue = itemXls.SaleValue,
                            ItemID = null,
                            HasGrid = hasGrid,
                            B2cItemGridList = b2cItemGridList
                        });

                        // Add throws on a repeated InternalCode within a batch, and that exception
                        // is caught and rethrown below.
                        dicDescription.Add(itemXls.InternalCode, itemXls.Model);

                        if (!hasGrid)
                        {
                            itemXls.Specification = null;
                        }

                        // These import-only fields are cleared so they are not written by
                        // InsertRangeForImport.
                        itemXls.InBalance = false;
                        itemXls.BalanceCode = null;
                        itemXls.Model = null;
                        itemXls.IncludedItens = null;
                    }

                    itemDataAccess.InsertRangeForImport(itemList);

                    var dicDescriptionTag = new Dictionary<int, string>();

                    foreach (B2cItem b2cItem in b2cItemList)
                    {
                        var description = dicDescription[b2cItem.B2cItemRefId];

                        // The item is reloaded by its barcode to obtain the ItemID assigned on
                        // insert, so barcodes must be unique.
                        var item = GetByBarcode(b2cItem.ItemB2cBarCode);

                        b2cItem.ItemID = item.ItemID;

                        if (b2cItem.HasGrid)
                        {
                            item.InGrid = true;
                            // Grid entries are matched by barcode to the batch row, because the
                            // reloaded item does not carry the ItemGrid list built above.
                            item.ItemGridList = itemList.FirstOrDefault(aa => aa.BarCode == item.BarCode).ItemGridList;

                            Save(item);

                            // Reloaded after Save so the grid entries have their ItemGridIDs. Each
                            // B2C grid row is then mapped from its SizeID to that ID.
                            item = GetByBarcode(b2cItem.ItemB2cBarCode);

                            b2cItem.B2cItemGridList.ForEach(b2cItemGrid =>
                            {
                                b2cItemGrid.ItemGridID = item.ItemGridList.FirstOrDefault(aa => aa.SizeID == b2cItemGrid.ItemGridID).ItemGridID;
                            });
                        }

                        // Keyed by ItemID, so every item in the batch must resolve to a distinct
                        // ItemID.
                        dicDescriptionTag.Add(item.ItemID, description);
                    }

                    InsertItemTagList(dicDescriptionTag);

                    calindraBusiness.B2cItemInsertUpdateList(b2cItemList);

                }

                logger.WriteMessage("Importar produtos -- importação de produtos concluida", string.Empty, MethodBase.GetCurrentMethod());
            }
            catch (Exception e)
            {
                logger.WriteError(e, $"Importar produtos -- Erro ao atualizar produto -- {e.Message}", null, MethodBase.GetCurrentMethod());
                // Any failure inside the batches is logged and rethrown as
                // InvalidOperationException with the original as inner exception. Batches
                // processed before the failure are not undone here.
                throw new InvalidOperationException($"Erro ao atualizar estoque -- {e.Message}", e);
            }
        }

        public List<Item> ListByInternalCodeList(List<string> internalCodeList)
        {
            // Delegates to a new ItemDataAccess built from the same install attributes and logger.
            return new ItemDataAccess(installAttributes, logger).ListByInternalCodeList(internalCodeList);
        }
    }
}
