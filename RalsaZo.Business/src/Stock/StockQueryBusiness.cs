/*
 * Stock position queries for the current install: paged listing, a spreadsheet export, low-stock
 * purchase suggestions, amount updates, and queueing stock changes for e-commerce integrations.
 * Export checks one permission to decide whether the price columns show values or a placeholder.
 * It then builds an .xls workbook with NPOI from StockQueryDataAccess.ExportData and returns the
 * file bytes. InsertQueueToB2C picks the install's B2C configurations for the given stock location
 * and has a B2cIntegrationBusiness per configuration queue the item or one of its variations.
 */
using RalsaZo.Business.Catalog;
using RalsaZo.Business.Configuration;
using RalsaZo.DataAccess.Catalog;
using RalsaZo.DataAccess.Stock;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.B2cIntegration;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Queue;
using RalsaZo.Models.Security;
using RalsaZo.Models.Stock;
using NPOI.HSSF.UserModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace RalsaZo.Business.Stock
{
    public class StockQueryBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public StockQueryBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public PagedList<StockQuery> GetPagedList(int page = 1, int pageSize = 20,
                                                  string searchString = null,
                                                  int? stockLocationID = null,
                                                  bool? itemActive = null)
        {
            return new StockQueryDataAccess(installAttributes, logger).GetPagedList(page, pageSize, searchString, stockLocationID, itemActive);
        }

        public byte[] Export(DownloadFileInfo downloadFileInfo, IList<Permission> permissions, string searchString = null, int? stockLocationID = null, int? active = null)
        {
            PermissionConfigurationBusiness permissionBusiness = new PermissionConfigurationBusiness(installAttributes, logger);
            // Looked up once; its CanView decides, for every row, whether the three value columns
            // are filled or masked.
            var permissionfield = permissionBusiness.GetPermissionValue(permissions, EnumPermissions.F_EXPORTAR_ESTOQUE_MOSTRAR_VALORES);
            
            // Always an HSSF workbook, so the output is the legacy binary .xls format.
            var wb = new HSSFWorkbook();
            var sheet1 = wb.CreateSheet("Plan 1");

            int rowIndex = 0;
            // Row 0 is the header; data rows start at index 1 because rowIndex is incremented
            // before each CreateRow.
            var row = sheet1.CreateRow(rowIndex);

            var font = wb.CreateFont();
            font.FontHeightInPoints = 12;
            font.FontName = "Arial";
            font.IsBold = true;

            var headerCellStyle = wb.CreateCellStyle();
            headerCellStyle.FillForegroundColor = NPOI.SS.UserModel.IndexedColors.Grey25Percent.Index;
            headerCellStyle.FillPattern = NPOI.SS.UserModel.FillPattern.SolidForeground;
            headerCellStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            headerCellStyle.SetFont(font);

            // Widths are in characters and are applied after the rows are written. The column
            // order here must match the cell order in the data loop.
            List<ExportColumnInfo> columns = new List<ExportColumnInfo>();
            columns.Add(new ExportColumnInfo() { Name = "Item", Width = 30 });
            columns.Add(new ExportColumnInfo() { Name = "Quantidade Disponivel", Width = 26 });
            columns.Add(new ExportColumnInfo() { Name = "Estoque Minimo", Width = 19 });
            columns.Add(new ExportColumnInfo() { Name = "Preço", Width = 16 });
            columns.Add(new ExportColumnInfo() { Name = "Valor Unitario", Width = 16 });
            columns.Add(new ExportColumnInfo() { Name = "Valor Total", Width = 14 });
            

            for (int x = 0; x < columns.Count; x++)
            {
                var cell = row.CreateCell(x);
                cell.SetCellValue(columns[x].Name);
                cell.CellStyle = headerCellStyle;
            }

            var result = new StockQueryDataAccess(installAttributes, logger).ExportData(searchString, stockLocationID, active);

            foreach (var data in result)
            {
                rowIndex++;
                row = sheet1.CreateRow(rowIndex);

                int columnIndex = 0;
                row.CreateCell(columnIndex++).SetCellValue(data.Name);
                row.CreateCell(columnIndex++).SetCellValue(data.AmountAvailable);
                row.CreateCell(columnIndex++).SetCellValue(data.MinimumStock);
                // The header stays the same either way. Without the permission these cells hold
                // the text Protegido, so the columns become text instead of numbers.
                if (permissionfield.CanView)
                {
                    row.CreateCell(columnIndex++).SetCellValue(data.ItemValue);
                    row.CreateCell(columnIndex++).SetCellValue(data.ItemUnitValue);
                    row.CreateCell(columnIndex++).SetCellValue(data.TotalStockValue);
                }
                else
                {
                    row.CreateCell(columnIndex++).SetCellValue("Protegido");
                    row.CreateCell(columnIndex++).SetCellValue("Protegido");
                    row.CreateCell(columnIndex++).SetCellValue("Protegido");
                }
            }

            // Pads the sheet to at least 21 rows (indexes 0 to 20), with blank text in the first
            // two columns. With 5 data rows, rows 6 to 20 are added; with 20 or more, nothing is
            // added.
            while (rowIndex < 20)
            {
                rowIndex++;
                row = sheet1.CreateRow(rowIndex);
                row.CreateCell(0).SetCellValue(" ");
                row.CreateCell(1).SetCellValue(" ");
            }

            for (int x = 0; x < columns.Count; x++)
            {
                // NPOI widths are in 1/256 of a character, so Width 30 becomes 7680.
                sheet1.SetColumnWidth(x, columns[x].Width * 256);
            }

            // The whole workbook is written to memory and returned as one byte array.
            using (var ms = new MemoryStream())
            {
                wb.Write(ms);
                return ms.ToArray();
            }
        }

        public List<ItemLowStockToPurchase> ListItemsLowStockToPurchase()
        {
            return new StockQueryDataAccess(installAttributes, logger).ListItemsLowStockToPurchase();
        }

        public void StockQueryAmountUpdate(int itemID, int? itemGridID, int stockLocationID, double currentStockValue, int? stockPositionID = null, int? destinationStockPositionID = null)
        {
            new StockQueryDataAccess(installAttributes, logger).StockQueryAmountUpdate(itemID, itemGridID, stockLocationID, currentStockValue, stockPositionID, destinationStockPositionID);
        }

        public void InsertQueueToB2C(InstallSummaryInfo installSummaryInfo, int stockLocationId, int itemId, int itemGridId)
        {
            MethodBase methodCurrent = MethodBase.GetCurrentMethod();
            string queueFunctionality = "Fila para integração e-Commerce (B2C)";

            try
            {
                // A null or empty configuration list means there is nothing to queue and no
                // exception is raised.
                if (installSummaryInfo.B2cConfigurationList != null && installSummaryInfo.B2cConfigurationList.Count > 0)
                {
                    // Keeps only configurations for the three listed platform values whose
                    // StockLocationID equals the location that changed.
                    var configurations =
                        installSummaryInfo.B2cConfigurationList.
                            Where(aa =>
                                (aa.B2cPlatformID == B2cPlatformEnum.RalsaZo ||
                                 aa.B2cPlatformID == B2cPlatformEnum.Omie ||
                                 aa.B2cPlatformID == B2cPlatformEnum.Rede) &&
                                aa.StockLocationID == stockLocationId).
                                    ToList();

                    if (configurations.Count > 0)
                    {
                        // The item is loaded once and shared by every configuration in the loop.
                        var item = new ItemDataAccess(installAttributes, logger).Get(itemId);

                        foreach (var config in configurations)
                        {
                            var b2cIntegrationBusiness = new B2cIntegration.B2cIntegrationBusiness(installAttributes, logger, config);

                            // An itemGridId of 0 means the item itself; any other value is a
                            // variation looked up in item.ItemGridList.
                            if (itemGridId == 0)
                            {
                                logger.WriteMessage($"{queueFunctionality} [{config.B2cPlatformID.ToString()}]", $"Verificar se criará fila de estoque do produto [{itemId} - {item.Name}]", methodCurrent);
                                b2cIntegrationBusiness.QueueInsertToB2C(UserQueueSourceEnum.StockQueryQuantity, itemId, item.Name, item.Tags);
                            }
                            else
                            {
                                // The name is the item name plus the variation name; for example,
                                // item Shirt with grid Blue gives "Shirt Blue". If no grid
                                // matches, FirstOrDefault returns null and this line throws, and
                                // the catch below turns that into the wrapped exception.
                                string variationName = $"{item.Name} {item.ItemGridList.FirstOrDefault(aa => aa.ItemGridID == itemGridId).Name}";
                                logger.WriteMessage($"{queueFunctionality} [{config.B2cPlatformID.ToString()}]", $"Verificar se criará fila de estoque da variação [{itemId} - {itemGridId} - {variationName}]", methodCurrent);
                                b2cIntegrationBusiness.QueueInsertToB2C(UserQueueSourceEnum.StockQueryQuantityGrid, itemGridId, variationName, item.Tags);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one from a single configuration part-way through the
                // loop, is logged with the original exception and rethrown as a new plain
                // Exception carrying this message. Queue entries already made for earlier
                // configurations are not undone by this method.
                string message = $"Erro ao criar fila do estoque [{itemId} - {itemGridId}] para o e-Commerce: [{ex.Message}]";
                logger.WriteError(ex, message, queueFunctionality, MethodBase.GetCurrentMethod());
                throw new Exception(message);
            }
        }
    }
}
