/*
 * Provides the catalog item operations used by the rest of the program and builds item
 * spreadsheets for download. Each lookup, list, save and delete creates a fresh ItemDataAccess
 * from the stored installAttributes and logger and hands its arguments straight through, so the
 * class keeps no state between calls. Save picks insert or update from the item's ID and then
 * reloads the stored item. Export turns ItemXls rows from GetExportData into an XLS or XLSX
 * workbook: first a header row, then one row per item in the same column order, padding rows and
 * auto-sized columns, returned as a byte array.
 */
using System.Collections.Generic;
using System.Linq;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Tax;
using RalsaZo.DataAccess.Catalog;
using System;
using RalsaZo.Business.Configuration;
using RalsaZo.Models.Security;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using RalsaZo.Models.Configuration;
using Microsoft.AspNetCore.Http;
using RalsaZo.Utils;
using ExportColumnInfo = RalsaZo.Models.Common.ExportColumnInfo;
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;

namespace RalsaZo.Business.Catalog
{
    public partial class ItemBusiness : IValidateImportFile
    {
        /// <summary>
        /// Shared by every data access object created in this class; set once in the constructor
        /// and passed unchanged to each new ItemDataAccess.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        /// <summary>
        /// Composite format string with two placeholders, so any key built from it joins two values
        /// after the fixed prefix.
        /// </summary>
        private const string CACHE_KEY_VALIDATION = "ItemCatalogImport_{0}_{1}";
        private const int EXPIRATION_MINUTES_CACHE_VALIDATION = 60;

        public ItemBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public Item Get(int itemID)
        {
            return new ItemDataAccess(installAttributes, logger).Get(itemID);
        }

        public Item GetSimple(int itemID)
        {
            return new ItemDataAccess(installAttributes, logger).GetSimple(itemID);
        }

        public Item GetLocalItem(string barcode)
        {
            return new ItemDataAccess(installAttributes, logger).GetLocalItem(barcode);
        }

        public Item GetByBarcode(string barcode)
        {
            return new ItemDataAccess(installAttributes, logger).GetByBarcode(barcode);
        }

        public Item CreateFakeItemForCte()
        {
            // Looks the item up by a fixed barcode through a separate ItemBusiness built from the
            // same install attributes and logger; the result is null when no item carries that
            // barcode yet.
            Item item = new ItemBusiness(installAttributes, logger).GetByBarcode("8888888888888");
            if (item == null)
            {
                // Builds a new unsaved item only when the lookup found nothing; ItemID 0 marks it
                // as not yet stored, and its unit object and NCM reference are filled in place.
                item = new Item
                {
                    ItemID = 0,
                    ItemTypeID = 9,
                    BarCode = "8888888888888",
                    InGrid = false,
                    ItemUnitID = 1,
                    ItemUnit = new ItemUnit()
                    {
                        ItemUnitID = 1,
                        Code = "UN",
                        Name = "Unidade"
                    },
                    MovesStock = false,
                    Name = "",
                    Ncm = new Ncm()
                    {
                        NcmID = 31036
                    },
                    SaleValue = 0,
                    IsService = false
                };
            }

            // Runs for both paths, so an item that already exists is saved again as it was loaded,
            // and a new one is stored; the caller gets whatever SaveForSale returns, not the local
            // instance.
            item = new ItemBusiness(installAttributes, logger).SaveForSale(item);

            return item;
        }

        public int? GetItemIDByBarcode(string barcode)
        {
            return new ItemDataAccess(installAttributes, logger).GetItemIDByBarcode(barcode, null);
        }

        public int GetNewSystemBarcode()
        {
            return new ItemDataAccess(installAttributes, logger).GetNewSystemBarcode();
        }


        public List<Item> List(bool? isActive = true)
        {
            return new ItemDataAccess(installAttributes, logger).List(isActive);
        }

        public List<Item> List(int tagId, bool? isActive = true)
        {
            return new ItemDataAccess(installAttributes, logger).List(tagId, isActive);
        }

        public List<Item> SimpleList(bool? isActive = true)
        {
            return new ItemDataAccess(installAttributes, logger).SimpleList(isActive);
        }

        public List<ItemGrid> ListItemGrid(int itemID)
        {
            return new ItemDataAccess(installAttributes, logger).ListItemGrid(itemID);

        }

        /// <summary>
        /// All filters are optional and default to null; they are forwarded positionally, so their
        /// order here must match the data access signature.
        /// </summary>
        public List<Item> ListAutoComplete(string name = null, string barCode = null, bool? hasSaleValue = null, bool? inComposite = null, bool? showGridInformation = null)
        {
            return new ItemDataAccess(installAttributes, logger).ListAutoComplete(name, barCode, hasSaleValue, inComposite, showGridInformation);
        }

        /// <summary>
        /// Page numbering starts at 1 by default with 20 rows per page; every filter is passed
        /// through unchanged and no range checking happens here.
        /// </summary>
        public PagedList<Item> GetPagedList(int page = 1, int pageSize = 20, string searchTerm = null, string barCode = null,
            int? categoryID = null, int? subcategoryID = null, int? active = null,
            int? ncmStatus = null, int? cestStatus = null, decimal? costFrom = null, decimal? costTo= null, decimal? saleValueFrom = null,
            decimal? saleValueTo = null, decimal? wholesaleValueFrom = null, decimal? wholesaleValueTo = null,
            bool? hasWholesale = null, bool? isGrid = null, bool? stockMoves = null, bool? hasComposite = null,string balanceCode = null,bool? hasBalanceCode = null)
        {
            // Arguments are forwarded by position, so adding or reordering a filter means changing
            // both this call and the parameter list in the same order.
            return new ItemDataAccess(installAttributes, logger).GetPagedList(
                page, pageSize, searchTerm, barCode, categoryID, subcategoryID, active,
                ncmStatus, cestStatus, costFrom, costTo, saleValueFrom, saleValueTo, wholesaleValueFrom, wholesaleValueTo,
                hasWholesale, isGrid, stockMoves, hasComposite,balanceCode, hasBalanceCode);
        }

        public List<ItemBarcode> ListByBarcode(string barcode)
        {
            return new ItemDataAccess(installAttributes, logger).ListByBarcode(barcode);
        }

        public List<Item> ListByBarcodeList(List<string> barcodeList)
        {
            return new ItemDataAccess(installAttributes, logger).ListByBarcodeList(barcodeList);
        }

        public List<Item> ListByBalanceCode(string balanceCode)
        {
            return new ItemDataAccess(installAttributes, logger).ListByBalanceCode(balanceCode);
        }


        public Item Save(Item item)
        {
            int itemID;
            // An ItemID of 0 means the item was never stored, so it is inserted; any other value,
            // negative ones included, is sent to Update.
            if (item.ItemID == 0)
            {
                itemID = new ItemDataAccess(installAttributes, logger).Insert(item);
            }
            else
            {
                itemID = new ItemDataAccess(installAttributes, logger).Update(item);
            }

            // Reloads the item by the ID that Insert or Update returned, so the caller gets the
            // stored state rather than the object it passed in.
            return this.Get(itemID);
        }

        public void SaveTaxData(Item item)
        {
            // Tax data can only be written for an item that is already stored; ItemID 0 throws
            // before any data access object is created, while any non-zero value passes this
            // check.
            if (item.ItemID == 0)
            {
                throw new InvalidOperationException("A referência ItemID não foi informado dentro do item");
            }

            new ItemDataAccess(installAttributes, logger).UpdateTaxData(item);
        }

        public void Delete(int itemID)
        {
            new ItemDataAccess(installAttributes, logger).Delete(itemID);
        }

        public void RemoveTempTable(string processId)
        {
            new ItemDataAccess(installAttributes, logger).RemoveTempTable(processId);
        }

        #region Import e Export
        /// <summary>
        /// Uses the same filters as the paged list plus tag filters, but isService defaults to
        /// false rather than null; the rows it returns are the input Export expects.
        /// </summary>
        public List<ItemXls> GetExportData(string searchTerm = null, string barCode = null, int? categoryID = null, int? subcategoryID = null,
           int? tagID = null, string tagName = null, int? active = null, bool? isService = false, int? ncmStatus = null, int? cestStatus = null,
            decimal? costFrom = null, decimal? costTo = null, decimal? saleValueFrom = null, decimal? saleValueTo = null,
            decimal? wholesaleValueFrom = null, decimal? wholesaleValueTo = null, bool? hasWholesale = null, bool? isGrid = null, bool? stockMoves = null)
        {
            return new ItemDataAccess(installAttributes, logger).Export(searchTerm, barCode, categoryID, subcategoryID, tagID,
                tagName, active, isService, ncmStatus, cestStatus, costFrom, costTo, saleValueFrom, saleValueTo, wholesaleValueFrom,
                wholesaleValueTo, hasWholesale, isGrid, stockMoves);
        }

        /// <summary>
        /// Columns are filled in the order of the header list built below, and each cell goes to
        /// the next index, so a new column has to be added at the same position in both places or
        /// every later header will sit over the wrong data.
        /// </summary>
        public byte[] Export(DownloadFileInfo downloadFileInfo, List<ItemXls> list, IList<Permission> permissions, bool showErrors = false)
        {
            PermissionConfigurationBusiness pcb = new PermissionConfigurationBusiness(installAttributes, logger);

            // Resolved once for the whole export; it decides per row whether the cost column holds
            // the number or a placeholder text.
            Permission permissionViewCost = pcb.GetPermissionValue(permissions, EnumPermissions.StockProductsTabCostViewHTTP);

            // Starts with the binary HSSF workbook and replaces it with an XSSF workbook only when
            // XLSX is requested, so any other file type produces the older format.
            IWorkbook wb = new HSSFWorkbook();
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                wb = new XSSFWorkbook();
            }
            ISheet sheet = wb.CreateSheet("Plan 1");

            int rowIndex = 0;

            IRow row = sheet.CreateRow(rowIndex);

            IFont fontHeader = wb.CreateFont();
            fontHeader.FontHeightInPoints = 12;
            fontHeader.FontName = "Arial";
            fontHeader.IsBold = true;

            ICellStyle styleHeader = wb.CreateCellStyle();
            styleHeader.FillForegroundColor = HSSFColor.Grey25Percent.Index;
            styleHeader.FillPattern = FillPattern.SolidForeground;
            styleHeader.Alignment = HorizontalAlignment.Center;
            styleHeader.SetFont(fontHeader);

            // Applied to the optional last column holding each row's error or warning text; it has
            // the same fill and alignment as the header but no bold font.
            ICellStyle styleError = wb.CreateCellStyle();
            styleError.FillForegroundColor = HSSFColor.Grey25Percent.Index;
            styleError.FillPattern = FillPattern.SolidForeground;
            styleError.Alignment = HorizontalAlignment.Center;

            List<ExportColumnInfo> columns = new List<ExportColumnInfo>();
            columns.Add(new ExportColumnInfo { Name = "Código de Barras" });
            columns.Add(new ExportColumnInfo { Name = "Tipo de Produto" });
            columns.Add(new ExportColumnInfo { Name = "Descrição" });
            columns.Add(new ExportColumnInfo { Name = "Preço de Custo" });
            columns.Add(new ExportColumnInfo { Name = "Preço Venda Varejo" });
            columns.Add(new ExportColumnInfo { Name = "Preço Venda Atacado" });
            columns.Add(new ExportColumnInfo { Name = "Quantidade Mínima Atacado" });
            columns.Add(new ExportColumnInfo { Name = "Unidade" });
            columns.Add(new ExportColumnInfo { Name = "Ativo" });
            columns.Add(new ExportColumnInfo { Name = "Categoria do Produto" });
            columns.Add(new ExportColumnInfo { Name = "Subcategoria do Produto" });
            columns.Add(new ExportColumnInfo { Name = "Movimenta Estoque" });
            columns.Add(new ExportColumnInfo { Name = "Estoque mínimo" });
            columns.Add(new ExportColumnInfo { Name = "Quantidade em Estoque" });
            columns.Add(new ExportColumnInfo { Name = "Marca" });
            columns.Add(new ExportColumnInfo { Name = "Modelo" });
            columns.Add(new ExportColumnInfo { Name = "Código Balança" });
            columns.Add(new ExportColumnInfo { Name = "Código Interno" });
            columns.Add(new ExportColumnInfo { Name = "Tags" });
            columns.Add(new ExportColumnInfo { Name = "Tipo" });
            columns.Add(new ExportColumnInfo { Name = "NCM" });
            columns.Add(new ExportColumnInfo { Name = "CFOP" });
            columns.Add(new ExportColumnInfo { Name = "Origem" });
            columns.Add(new ExportColumnInfo { Name = "CEST" });
            columns.Add(new ExportColumnInfo { Name = "Categoria PDV" });
            columns.Add(new ExportColumnInfo { Name = "Botão PDV" });

            columns.Add(new ExportColumnInfo { Name = "Categoria na Loja Virtual" });
            columns.Add(new ExportColumnInfo { Name = "Subcategoria na Loja Virtual" });
            columns.Add(new ExportColumnInfo { Name = "Nome na Loja Virtual" });
            columns.Add(new ExportColumnInfo { Name = "Preço De" });
            columns.Add(new ExportColumnInfo { Name = "Preço Por" });
            columns.Add(new ExportColumnInfo { Name = "Altura (cm)" });
            columns.Add(new ExportColumnInfo { Name = "Largura (cm)" });
            columns.Add(new ExportColumnInfo { Name = "Profundidade (cm)" });
            columns.Add(new ExportColumnInfo { Name = "Peso (Kg)" });
            columns.Add(new ExportColumnInfo { Name = "Descrição do Produto" });
            columns.Add(new ExportColumnInfo { Name = "Garantia" });
            columns.Add(new ExportColumnInfo { Name = "Itens Inclusos" });
            columns.Add(new ExportColumnInfo { Name = "Especificações" });
            // The error column is added only when showErrors is true, and the row loop below
            // checks the same flag, so headers and data cells keep the same count.
            if (showErrors)
            {
                columns.Add(new ExportColumnInfo { Name = "Erro" });
            }

            // The header goes into row 0, which is why data rows start at index 1 after the
            // pre-increment in the loop.
            for (int i = 0; i < columns.Count; i++)
            {
                ICell headerCell = row.CreateCell(i);
                headerCell.SetCellValue(columns[i].Name);
                headerCell.CellStyle = styleHeader;
            }

            // For each item, rowIndex moves to the next row and columnIndex restarts at 0; the
            // first item lands in row 1 and the header row is kept.
            foreach (ItemXls item in list)
            {
                int columnIndex = 0;
                rowIndex++;
                row = sheet.CreateRow(rowIndex);

                row.CreateCell(columnIndex).SetCellValue(item.BarCode); //Código de Barras
                row.CreateCell(++columnIndex).SetCellValue(item.ItemType); //Tipo de Produto
                row.CreateCell(++columnIndex).SetCellValue(item.Name); // Descrição

                // Users without view rights get the text "Protegido" in the cost column instead of
                // the value, so the column keeps its position and later cells do not shift.
                if (permissionViewCost.CanView)
                {
                    row.CreateCell(++columnIndex).SetCellValue((double)item.Cost); // Preço de Custo
                }
                else
                {
                    row.CreateCell(++columnIndex).SetCellValue("Protegido"); // Preço de Custo
                }

                row.CreateCell(++columnIndex).SetCellValue((double)item.SaleValue);// Preço Venda Varejo
                row.CreateCell(++columnIndex).SetCellValue((double)item.WholesaleValue);// Preço Venda Atacado
                row.CreateCell(++columnIndex).SetCellValue((double)item.WholesaleAmount);// Quantidade Mínima Atacado
                row.CreateCell(++columnIndex).SetCellValue(item.ItemUnitName);// Unidade
                row.CreateCell(++columnIndex).SetCellValue(item.ActiveValue);// Ativo
                row.CreateCell(++columnIndex).SetCellValue(item.CategoryName);// Categoria do Produto
                row.CreateCell(++columnIndex).SetCellValue(item.SubcategoryName);// Subcategoria do Produto
                row.CreateCell(++columnIndex).SetCellValue(item.InStockValue);// Movimenta Estoque
                row.CreateCell(++columnIndex).SetCellValue((double)item.StockMinimum);// Estoque mínimo
                row.CreateCell(++columnIndex).SetCellValue((double)item.StockCurrent);// Quantidade em Estoque
                row.CreateCell(++columnIndex).SetCellValue(item.BrandName);// Marca
                row.CreateCell(++columnIndex).SetCellValue(item.Model);// Modelo
                row.CreateCell(++columnIndex).SetCellValue(item.BalanceCode);// Código de Balança
                row.CreateCell(++columnIndex).SetCellValue(item.InternalCode);// Código interno
                // A null tag list gives an empty cell; otherwise names are joined with semicolons,
                // so tags A and B become "A;B", and a null entry in the list adds an empty
                // segment.
                row.CreateCell(++columnIndex).SetCellValue(item.Tags == null ? "" : string.Join(";", item.Tags?.Select(x => x?.Name)?.ToList()));// Tags
                row.CreateCell(++columnIndex).SetCellValue(item.TaxItemTypeValue);// Tipo
                row.CreateCell(++columnIndex).SetCellValue(item.NcmCode);// NCM
                row.CreateCell(++columnIndex).SetCellValue(item.CfopCode);// CFOP
                row.CreateCell(++columnIndex).SetCellValue(item.CstDescription);// Origem
                row.CreateCell(++columnIndex).SetCellValue(item.CestCode);// CEST
                row.CreateCell(++columnIndex).SetCellValue(item.PdvGroup); //Categoria PDV
                row.CreateCell(++columnIndex).SetCellValue(item.PdvCombo); //Botão PDV

                row.CreateCell(++columnIndex).SetCellValue(item.EcommerceCategoryName);//Categoria na Loja Virtual
                row.CreateCell(++columnIndex).SetCellValue(item.EcommerceSubcategoryName);//Subcategoria na Loja Virtual
                row.CreateCell(++columnIndex).SetCellValue(item.EcommerceName);//Nome na Loja Virtual
                row.CreateCell(++columnIndex).SetCellValue((double)item.EcommerceListPrice);//Preço De
                row.CreateCell(++columnIndex).SetCellValue((double)item.EcommerceSaleValue);//Preço Por
                row.CreateCell(++columnIndex).SetCellValue((double)item.Heigth);//Altura (cm)
                row.CreateCell(++columnIndex).SetCellValue((double)item.Width);//Largura (cm)
                row.CreateCell(++columnIndex).SetCellValue((double)item.Length);//Profundidade (cm)
                row.CreateCell(++columnIndex).SetCellValue((double)item.GrossWeith);//Peso (Kg)
                row.CreateCell(++columnIndex).SetCellValue(item.Description); //Descrição do produto
                row.CreateCell(++columnIndex).SetCellValue(item.Warranty); //Garantia
                row.CreateCell(++columnIndex).SetCellValue(item.IncludedItens); //Itens Inclusos
                row.CreateCell(++columnIndex).SetCellValue(item.Specification); //Especificações

                // Error text takes precedence over warning text; when both are empty the cell
                // still gets an empty string, so every row has the styled cell in this column.
                if (showErrors)
                {
                    ICell cell = row.CreateCell(++columnIndex);
                    if (!string.IsNullOrEmpty(item.Error))
                    {
                        cell.SetCellValue(item.Error);
                    }
                    else if (!string.IsNullOrEmpty(item.Warning))
                    {
                        cell.SetCellValue(item.Warning);
                    }
                    else
                    {
                        cell.SetCellValue(string.Empty);
                    }
                    cell.CellStyle = styleError;
                }
            }

            // Pads the sheet so the last written row index is at least 20: with 3 items rows 4 to
            // 20 each get a single space in the first two columns, with an empty list rows 1 to 20
            // do, and with 20 or more items nothing is added.
            while (rowIndex < 20)
            {
                rowIndex++;
                row = sheet.CreateRow(rowIndex);
                row.CreateCell(0).SetCellValue(" ");
                row.CreateCell(1).SetCellValue(" ");
            }

            // Auto-sizes every column except index 35, which in the header order above is
            // "Descrição do Produto"; that column keeps the default width.
            for (int i = 0; i < columns.Count; i++)
            {
                if (i != 35)
                {
                    sheet.AutoSizeColumn(i);
                }
            }

            //Geração do arquivo
            byte[] bytes;
            // The workbook is written into memory and copied out with ToArray before the stream is
            // disposed, so the returned array holds the whole file.
            using (MemoryStream ms = new MemoryStream())
            {
                wb.Write(ms);
                bytes = ms.ToArray();
            }

            return bytes;
        }

        #endregion
    }
}
