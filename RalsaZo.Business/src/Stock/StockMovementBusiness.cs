/*
 * Turns business events into stock movement records and serves paged lists and spreadsheet exports
 * of those records. The events are sale-order deliveries, purchase receipts, point-of-sale
 * receipts, returns, cancellations, consignments, transfers and issued invoices. Each builder
 * method fills a StockMovement header and item list from its source document and passes it to
 * Save. Save checks transfers, expands composite items into a separate component-exit movement and
 * persists through StockMovementDataAccess. The only shared state is the install attributes and
 * logger given to the constructor; methods create fresh data-access and business objects on each
 * call. StockMovementTransfer calls Save twice to write both legs of a transfer, and
 * InsertQueueToB2C reloads a saved movement to queue stock updates for online shops.
 */
using RalsaZo.DataAccess.Catalog;
using RalsaZo.DataAccess.Stock;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.B2cIntegration;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Pos;
using RalsaZo.Models.Purchase;
using RalsaZo.Models.Queue;
using RalsaZo.Models.Sale;
using RalsaZo.Models.Stock;
using RalsaZo.Models.Sync;
using RalsaZo.Models.Tax;
using RalsaZo.Utils;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Coupon = RalsaZo.Models.Pos.Coupon;
using TransactionNature = RalsaZo.Models.Tax.TransactionNature;
using CouponItem = RalsaZo.Models.Pos.CouponItem;
using Item = RalsaZo.Models.Catalog.Item;

namespace RalsaZo.Business.Stock
{
    /// <summary>
    /// Holds no per-call state beyond the two constructor values, so every public method builds
    /// what it needs from its arguments and the data layer on each call.
    /// </summary>
    public class StockMovementBusiness
    {
        /// <summary>
        /// Passed unchanged to every data-access and business object this class creates, so all of
        /// them work against the same installation.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        /// <summary>
        /// Written to directly by the online-shop queue and consignment paths, and also handed to
        /// each data-access and business object created here.
        /// </summary>
        private readonly ILogger logger;

        /// <summary>
        /// Stores both values as given, without checks; nothing is read from the data layer until a
        /// method runs.
        /// </summary>
        public StockMovementBusiness(
            InstallAttributes installAttributes,
            ILogger logger)
        {
            // Kept for the lifetime of the instance and never replaced.
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        #region Pesquisa

        /// <summary>
        /// Obtém paginação dos itens de uma movimentação de estoque
        /// </summary>
        /// <param name="page"></param>
        /// <param name="pageSize"></param>
        /// <param name="type"></param>
        /// <param name="itemName"></param>
        /// <param name="locationID"></param>
        /// <param name="movementDateStart"></param>
        /// <param name="movementDateEnd"></param>
        /// <param name="lossAndBreakdown"></param>
        /// <param name="itensStockExpiration"></param>
        /// <returns>PagedList</returns>
        public PagedList<SotckMovementItemSummary> GetPagedList(
            int page,
            int pageSize,
            int? type,
            string itemName,
            int? locationID,
            DateTime? movementDateStart,
            DateTime? movementDateEnd,
            bool lossAndBreakdown,
            string typeName,
            int? invoiceNumber,
            int? saleOrderID,
            int? couponID,
            int? purchaseOrderID,
            bool itensStockExpiration)
        {
            // All filtering and paging happen in the data layer. Parameters are passed through
            // unchanged and in the same order, so a new filter has to be added to both signatures
            // together.
            StockMovementDataAccess dataAccessObject = new StockMovementDataAccess(this.installAttributes, this.logger);
            // The result is returned as the data layer builds it, with no extra sorting or mapping
            // at this level.
            return dataAccessObject.GetPagedList(page, pageSize, type, itemName, locationID, movementDateStart, movementDateEnd, lossAndBreakdown, typeName, invoiceNumber, saleOrderID, couponID, purchaseOrderID, itensStockExpiration);
        }

        /// <summary>
        /// Obtém paginação das transferências de estoque
        /// </summary>
        /// <param name="page"></param>
        /// <param name="pageSize"></param>
        /// <param name="itemName"></param>
        /// <param name="locationID"></param>
        /// <param name="movementDateStart"></param>
        /// <param name="movementDateEnd"></param>
        /// <returns>PagedList</returns>
        public PagedList<SotckMovementItemSummary> GetTransfersPagedList(
            int page,
            int pageSize,
            string itemName,
            int? locationID,
            DateTime? movementDateStart,
            DateTime? movementDateEnd)
        {
            // Same pass-through pattern as GetPagedList, limited to transfers and to the item,
            // location and date filters.
            StockMovementDataAccess dataAccessObject = new StockMovementDataAccess(this.installAttributes, this.logger);
            // The transfer list uses its own data-layer query rather than GetPagedList with a type
            // filter.
            return dataAccessObject.GetTransfersPagedList(page, pageSize, itemName, locationID, movementDateStart, movementDateEnd);
        }

        #endregion


        #region GRAVAR
        /// <summary>
        /// Grava o movimento de estoque
        /// </summary>
        /// <param name="stockMovementList"></param>
        /// <param name="OriginType"></param>
        /// <returns>StockMovement</returns>
        public StockMovement Save(StockMovement stockMovementList, StockMovementOriginTypeEnum OriginType)
        {
            // Any failure, including the validation errors below, is rethrown as
            // InvalidOperationException with the inner message appended, so callers see one
            // exception type.
            try
            {
                // One data-access object serves the first insert, the optional component insert
                // and the update branch of this call.
                StockMovementDataAccess stockMovementDL = new StockMovementDataAccess(this.installAttributes, this.logger);
                // This empty movement is only a placeholder. It is replaced by the data layer's
                // result before anything is returned.
                StockMovement stockMovement = new StockMovement();

                // Transfer checks run only for transfer-origin calls whose type is Transfer; other
                // origins reach the data layer without them.
                if (OriginType == StockMovementOriginTypeEnum.StockTransfer)
                {
                    // Transfer-origin calls with any other movement type skip every check below.
                    if (stockMovementList.StockMovementTypeID == (int)StockMovementTypeEnum.Transferencia)
                    {
                        // Both legs of a transfer need an origin. On the incoming leg that origin
                        // is the former destination, set by StockMovementTransfer.
                        if (stockMovementList.StockLocationOriginID == null)
                        {
                            throw new ArgumentException("Local de estoque de origem não informado, impossível realizar a movimentação");
                        }

                        // A destination is required only on the outgoing leg (factor -1). The
                        // incoming leg built in StockMovementTransfer carries no destination,
                        // because its origin is already the target location.
                        if (stockMovementList.StockLocationDestinationID == null && stockMovementList.InputOutputFactor == -1)
                        {
                            throw new ArgumentException("Local de estoque de destino não informado, impossível realizar a movimentação");
                        }

                        // A transfer within the same location is allowed only between different
                        // positions. It is rejected if any item keeps the same source and
                        // destination position.
                        if (stockMovementList.StockLocationOriginID == stockMovementList.StockLocationDestinationID &&
                            stockMovementList.StockLocationOrigin.UsePosition)
                        {
                            // The && above reads StockLocationOrigin only when the two location
                            // IDs are equal. Example: origin and destination both location 3,
                            // which uses positions; an item going from position 10 to 10 throws,
                            // while one going from 10 to 11 passes. A null item list skips the
                            // item check.
                            if (stockMovementList.StockMovementItemList != null &&
                                stockMovementList.StockMovementItemList.Any(x => x.StockPositionID == x.DestinationStockPositionID))
                            {
                                throw new ArgumentException("O estoque de origem não pode ser igual ao estoque de destino, impossível realizar a movimentação");
                            }
                        }
                    }
                }

                // For sale orders and receipts, the component list of each composite item is
                // loaded before saving. This lets the check after the insert decide whether a
                // second, component-exit movement is needed.
                if (OriginType == StockMovementOriginTypeEnum.SaleOrder
                    || OriginType == StockMovementOriginTypeEnum.Coupon)
                {
                    // Every line's Item object is read here, so callers using these two origins
                    // must fill Item on each movement item.
                    foreach (StockMovementItem item in stockMovementList.StockMovementItemList)
                    {
                        // Only items flagged to move stock through their composition get a
                        // component lookup; the others keep whatever component list they already
                        // carry.
                        if (item.Item.InMoveStockComposite)
                        {
                            // One query runs per composite line, and its result replaces any
                            // component list the item already had.
                            item.Item.ItemCompositeList = (new ItemProductionDataAccess(installAttributes, logger)).CompositeItemList(item.ItemID);
                        }
                    }
                }

                // An ID of zero means a new movement; any other ID goes to Update and skips
                // composite expansion.
                if (stockMovementList.StockMovementID == 0)
                {
                    // The origin type is passed on, so the data layer can treat each source of
                    // movement in its own way.
                    stockMovement = stockMovementDL.StockMovement(stockMovementList, OriginType);
                    // The data layer reports failure by returning an ID of zero rather than
                    // throwing.
                    if (stockMovement.StockMovementID == 0)
                    {
                        // This exception is caught below and rewrapped, so callers receive an
                        // InvalidOperationException whose message repeats the text after the
                        // double dash.
                        throw new Exception("Erro ao movimentar estoque.");
                    }

                    // Production movements return here, so their composite items are never
                    // expanded into a second exit movement.
                    if (OriginType == StockMovementOriginTypeEnum.Production)
                    {
                        // Production movements therefore return the first insert's result even if
                        // their items carry components.
                        return stockMovement;
                    }

                    // If any saved item has components, a separate Output movement is saved for
                    // those components. The method then returns that component movement instead of
                    // the original one.
                    if (stockMovement.StockMovementItemList
                        .FindAll(delegate (StockMovementItem item) { return item.Item.ItemCompositeList != null && item.Item.ItemCompositeList.Count > 0; }).Count > 0)
                    {
                        // The check above reads the item list on the object returned by the data
                        // layer, so component lists only count if that object still carries the
                        // Item instances loaded earlier. For origins other than sale orders and
                        // receipts, components count only if the caller supplied them.
                        stockMovement = CreateCompositionStockMovement(stockMovement);
                        // The component movement is saved under the same origin type as the
                        // movement that caused it.
                        stockMovement = stockMovementDL.StockMovement(stockMovement, OriginType);
                    }

                    // When a component movement was written, the caller gets that movement, not
                    // the original, which is already stored.
                    return stockMovement;
                }

                // The update path neither runs the not-zero ID check nor expands components; the
                // result is whatever the data layer returns.
                return stockMovementDL.Update(stockMovementList);
            }
            catch (Exception ex)
            {
                // Argument errors from the transfer checks are wrapped here too. For example, a
                // missing origin ends as "Erro ao movimentar estoque -- Local de estoque de origem
                // não informado, ...", with the original kept as the inner exception.
                throw new InvalidOperationException($"Erro ao movimentar estoque -- {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Atualiza nota fiscal
        /// </summary>
        /// <param name="originEnum"></param>
        /// <param name="orderID"></param>
        /// <param name="numInvoice"></param>
        /// <param name="numInvoiceSerie"></param>
        public void UpdateInvoice(int originEnum, int orderID, long numInvoice, string numInvoiceSerie, DateTime emissionDate)
        {
            // Production movements never get their invoice data updated here.
            if (originEnum == (int)StockMovementOriginTypeEnum.Production)
            {
                // Calls for production return without touching the data layer and without
                // signalling that nothing was updated.
                return;
            }

            var stockMovimentDL = new StockMovementDataAccess(this.installAttributes, this.logger);
            // All other origins go to the data layer, which finds the movements by origin and
            // order ID and writes the invoice number, series and emission date.
            stockMovimentDL.UpdateInvoice(originEnum, orderID, numInvoice, numInvoiceSerie, emissionDate);
        }
        #endregion

        #region Export
        /// <summary>
        /// Builds a movement report as a spreadsheet, in legacy XLS format unless XLSX is
        /// requested.
        /// </summary>
        public byte[] Export(DownloadFileInfo downloadFileInfo, string itemName, int? type, int? locationID, string searchTerm, DateTime? movementDateStart, DateTime? movementDateEnd, bool lossAndBreakdown)
        {
            // NPOI's HSSF workbook writes the old binary format; it is replaced by XSSF only for
            // XLSX.
            IWorkbook hssfworkbook = new HSSFWorkbook();
            // Only an explicit Xlsx request switches format; every other FileType value produces
            // the binary XLS file.
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                hssfworkbook = new XSSFWorkbook();
            }

            // The workbook holds a single sheet, and every row, header and data alike, goes to it.
            ISheet sheet1 = hssfworkbook.CreateSheet("Plan 1");

            // Row 0 is the header. The counter is incremented before each data row is created, so
            // data starts at row 1.
            var rowCounter = 0;
            IRow rowHeader = sheet1.CreateRow(rowCounter);

            // One font and one style are created for the workbook and shared by all header cells,
            // so the workbook's style table does not grow with the column count.
            IFont headerFont = hssfworkbook.CreateFont();
            headerFont.FontHeightInPoints = 12;
            headerFont.FontName = "Arial";
            headerFont.IsBold = true;

            ICellStyle headerStyle = hssfworkbook.CreateCellStyle();
            headerStyle.FillForegroundColor = NPOI.HSSF.Util.HSSFColor.Grey25Percent.Index;
            headerStyle.FillPattern = FillPattern.SolidForeground;
            headerStyle.Alignment = HorizontalAlignment.Center;
            // The style has to be fully configured before it is assigned. Cells hold a reference
            // to it, so later changes would affect every header cell.
            headerStyle.SetFont(headerFont);

            // The list order sets both the header text order and the number of columns auto-sized
            // at the end. It has to match the fixed cell indexes used for the data rows.
            var columnsToExport = new List<ExportColumnInfo>()
            {
                new ExportColumnInfo() { Name = "Data" },
                new ExportColumnInfo() { Name = "Tipo" },
                new ExportColumnInfo() { Name = "Item" },
                new ExportColumnInfo() { Name = "Quantidade" },
                new ExportColumnInfo() { Name = "Nota Fiscal" },
                new ExportColumnInfo() { Name = "Local de Estoque" },
                new ExportColumnInfo() { Name = "Motivo" },
                new ExportColumnInfo() { Name = "Descrição do Motivo" },
                new ExportColumnInfo() { Name = "Responsável" }
            };

            // The reason and responsible-person columns exist only in loss and breakdown reports.
            // The header list must shrink here to match the cells 6 to 8 that are written only in
            // that mode below.
            if (lossAndBreakdown == false)
            {
                columnsToExport.RemoveAll(x => x.Name == "Motivo");
                columnsToExport.RemoveAll(x => x.Name == "Descrição do Motivo");
                columnsToExport.RemoveAll(x => x.Name == "Responsável");
            }

            // One header cell per remaining column: nine in loss and breakdown mode, six
            // otherwise.
            for (int i = 0; i < columnsToExport.Count; i++)
            {
                ICell headerCell = rowHeader.CreateCell(i);
                headerCell.SetCellValue(columnsToExport[i].Name);
                headerCell.CellStyle = headerStyle;
            }

            // The data-layer Export method takes the search term first, which is a different
            // argument order from this method's signature. A single query loads all rows into
            // memory before any are written.
            List<StockMovementExport> itens = (new StockMovementDataAccess(this.installAttributes, this.logger)).Export(searchTerm, itemName, type, locationID, movementDateStart, movementDateEnd, lossAndBreakdown);
            foreach (StockMovementExport item in itens)
            {
                // A fresh row is created for each record, so an empty result gives a sheet with
                // only the header row.
                rowCounter++;
                IRow rowCont = sheet1.CreateRow(rowCounter);
                // Cells are written by fixed index, so their order must follow the header list
                // above.
                rowCont.CreateCell(0).SetCellValue(item.MovementDate.ToString("dd/MM/yyyy"));
                // The type is written as the text the data layer supplies.
                rowCont.CreateCell(1).SetCellValue(item.Type);
                rowCont.CreateCell(2).SetCellValue(item.Item);
                // Quantities are stored as decimal but NPOI cells accept only double, so very
                // precise values may be rounded.
                rowCont.CreateCell(3).SetCellValue((double)item.MovementQuantity);
                rowCont.CreateCell(4).SetCellValue(item.InvoiceNumber);
                // Column 5 is the last cell written in both modes.
                rowCont.CreateCell(5).SetCellValue(item.StockLocationName);

                // This has to follow the same flag as the header pruning. Otherwise data would
                // appear in unlabelled columns, or labelled columns would stay empty.
                if (lossAndBreakdown == true)
                {
                    rowCont.CreateCell(6).SetCellValue(item.Reason);
                    rowCont.CreateCell(7).SetCellValue(item.MovementReason);
                    rowCont.CreateCell(8).SetCellValue(item.PersonName);
                }
            }

            // Columns are auto-sized only after all rows exist, so the widths account for the data
            // and not just the headers.
            for (int i = 0; i < columnsToExport.Count; i++)
            {
                // NPOI measures each column over every existing row, so the time taken grows with
                // the number of exported rows.
                sheet1.AutoSizeColumn(i);
            }

            byte[] retorno;
            // The whole workbook is buffered in memory and returned as bytes; large reports grow
            // memory in proportion.
            using (MemoryStream memoryStream = new MemoryStream())
            {
                // The whole workbook, in the format chosen at the top, is serialized into the
                // stream in one call.
                hssfworkbook.Write(memoryStream);
                // ToArray copies the written bytes out before the stream is disposed, so the
                // returned array stays valid after the using block.
                retorno = memoryStream.ToArray();
            }

            // The caller receives raw file bytes and has to supply the file name and content type
            // itself.
            return retorno;
        }
        #endregion

        #region Export Transfers
        /// <summary>
        /// Builds the transfer report with the same layout and format rules as Export, but with
        /// fixed columns.
        /// </summary>
        public byte[] ExportTransfers(DownloadFileInfo downloadFileInfo, string itemName, int? locationID, DateTime? movementDateStart, DateTime? movementDateEnd)
        {
            // Same format rule as Export: XLSX only when requested, otherwise XLS.
            IWorkbook hssfworkbook = new HSSFWorkbook();
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                hssfworkbook = new XSSFWorkbook();
            }

            // The sheet name, single-sheet layout and header styling all match Export, so the two
            // reports look alike.
            ISheet sheet1 = hssfworkbook.CreateSheet("Plan 1");

            var rowCounter = 0;
            IRow rowHeader = sheet1.CreateRow(rowCounter);

            // As in Export, one font and one style are shared by all header cells.
            IFont headerFont = hssfworkbook.CreateFont();
            headerFont.FontHeightInPoints = 12;
            headerFont.FontName = "Arial";
            headerFont.IsBold = true;

            ICellStyle headerStyle = hssfworkbook.CreateCellStyle();
            headerStyle.FillForegroundColor = NPOI.HSSF.Util.HSSFColor.Grey25Percent.Index;
            headerStyle.FillPattern = FillPattern.SolidForeground;
            headerStyle.Alignment = HorizontalAlignment.Center;
            headerStyle.SetFont(headerFont);

            // These five columns are never pruned, so the indexes 0 to 4 used below always line up
            // with the header.
            var columnsToExport = new List<ExportColumnInfo>()
            {
                new ExportColumnInfo() { Name = "Data" },
                new ExportColumnInfo() { Name = "Item" },
                new ExportColumnInfo() { Name = "Quantidade" },
                new ExportColumnInfo() { Name = "Estoque de origem" },
                new ExportColumnInfo() { Name = "Estoque de destino" }
            };

            for (int i = 0; i < columnsToExport.Count; i++)
            {
                ICell headerCell = rowHeader.CreateCell(i);
                headerCell.SetCellValue(columnsToExport[i].Name);
                headerCell.CellStyle = headerStyle;
            }

            // The report query has no paging; it returns every transfer matching the filters.
            var itens = (new StockMovementDataAccess(this.installAttributes, this.logger)).GetTransfersReport(itemName, locationID, movementDateStart, movementDateEnd);
            foreach (SotckMovementItemSummary item in itens)
            {
                // The counter starts at 0 for the header, so the first transfer lands in row 1.
                rowCounter++;
                IRow rowCont = sheet1.CreateRow(rowCounter);
                // The date is written as text in the same dd/MM/yyyy form as Export.
                rowCont.CreateCell(0).SetCellValue(item.MovementDate.ToString("dd/MM/yyyy"));
                rowCont.CreateCell(1).SetCellValue(item.ItemName);
                // The decimal amount is converted to double because NPOI numeric cells take
                // doubles, which can round values with many decimal places.
                rowCont.CreateCell(2).SetCellValue((double)item.Amount);
                rowCont.CreateCell(3).SetCellValue(item.StockLocationName);
                // Both the source and destination location names come from the same summary row.
                rowCont.CreateCell(4).SetCellValue(item.StockDestinationName);
            }

            for (int i = 0; i < columnsToExport.Count; i++)
            {
                // Auto-sizing runs after all rows are written, so the widths reflect the data.
                sheet1.AutoSizeColumn(i);
            }

            byte[] retorno;
            // The workbook is written to memory and returned as a byte array, as in Export.
            using (MemoryStream memoryStream = new MemoryStream())
            {
                hssfworkbook.Write(memoryStream);
                retorno = memoryStream.ToArray();
            }

            return retorno;
        }
        #endregion

        /// <summary>
        /// Obtém movimentação por ID
        /// </summary>
        /// <param name="StockMovementID"></param>
        public StockMovement Get(int StockMovementID)
        {
            // This is a pure pass-through. InsertQueueToB2C also uses it to reload a movement
            // after saving.
            StockMovementDataAccess stockMovementDL = new StockMovementDataAccess(this.installAttributes, this.logger);
            return stockMovementDL.Get(StockMovementID);
        }

        #region Recursos auxiliares

        /// <summary>
        /// Queues a stock update for each online-shop configuration whose stock location is the
        /// origin or destination of the movement. Only VTEX, WooCommerce and NuvemShop
        /// configurations qualify.
        /// </summary>
        public void InsertQueueToB2C(InstallSummaryInfo installSummaryInfo, StockMovement stockMovement)
        {
            // The method handle tags each log message so entries can be traced to this routine.
            var mb = MethodBase.GetCurrentMethod();
            string operation = "Fila para integração e-Commerce (B2C)";

            try
            {
                // A null or empty configuration list means nothing is queued, and no error is
                // raised.
                if (installSummaryInfo.B2cConfigurationList != null && installSummaryInfo.B2cConfigurationList.Count > 0)
                {
                    // Example: a configuration on location 4 matches a transfer from 2 to 4 and a
                    // sale from 4, but not an entry at 5.
                    var b2cConfigurationList = installSummaryInfo.B2cConfigurationList
                        .Where(aa => (aa.B2cPlatformID == B2cPlatformEnum.VTEX
                                    || aa.B2cPlatformID == B2cPlatformEnum.WooCommerce
                                    || aa.B2cPlatformID == B2cPlatformEnum.NuvemShop)
                                    && (aa.StockLocationID == stockMovement.StockLocationOriginID
                                        || aa.StockLocationID == stockMovement.StockLocationDestinationID))
                        .ToList();

                    if (b2cConfigurationList.Count > 0)
                    {
                        // One item data-access object is reused across every configuration and
                        // line in this call.
                        var itemDataAccess = new ItemDataAccess(installAttributes, logger);
                        foreach (var b2cConfiguration in b2cConfigurationList)
                        {
                            // Each configuration gets its own integration object, so queue entries
                            // are written per shop configuration.
                            var b2cIntegrationBusiness = new RalsaZo.Business.B2cIntegration.B2cIntegrationBusiness(this.installAttributes, this.logger, b2cConfiguration);

                            // The movement is reloaded from storage so its item list reflects what
                            // was actually saved, including items added by the data layer.
                            stockMovement = Get(stockMovement.StockMovementID);

                            // Reset to null before the item loop and reassigned for every line, so
                            // no item data carries over between lines.
                            Item productB2c = null;

                            foreach (var stockMovementItem in stockMovement.StockMovementItemList)
                            {
                                // The item is fetched again for every line and every
                                // configuration. Its Name, Tags and grid list feed the queue
                                // entry.
                                productB2c = itemDataAccess.Get(stockMovementItem.ItemID);
                                // A grid ID of zero means the item has no variation, so the whole
                                // product is queued. Otherwise the variation is queued under a
                                // name made from the product name and the grid name.
                                if (stockMovementItem.ItemGridID == 0)
                                {
                                    // The log message is written before queueing, so it appears
                                    // even if queueing then fails.
                                    this.logger.WriteMessage($"{operation} [{b2cConfiguration.B2cPlatformID}]", $"Verificar se criará fila de estoque do produto [{stockMovementItem.ItemID} - {stockMovementItem.ItemName}]", mb);
                                    // For items without a grid, the queue key is the item ID and
                                    // the label is the line's item name.
                                    b2cIntegrationBusiness.QueueInsertToB2C(UserQueueSourceEnum.Item, stockMovementItem.ItemID, stockMovementItem.ItemName, productB2c.Tags);
                                }
                                else
                                {
                                    // The grid is found by ID in the product's grid list. Example:
                                    // product "Camiseta" with grid "Azul M" gives the label
                                    // "Camiseta Azul M".
                                    var skuName = $"{productB2c.Name} {productB2c.ItemGridList.FirstOrDefault(aa => aa.ItemGridID == stockMovementItem.ItemGridID).Name}";
                                    this.logger.WriteMessage($"{operation} [{b2cConfiguration.B2cPlatformID}]", $"Verificar se criará fila de estoque da variação [{stockMovementItem.ItemID} - {stockMovementItem.ItemGridID} - {stockMovementItem.ItemName}]", mb);
                                    // For variations, the queue key is the grid ID, not the item
                                    // ID.
                                    b2cIntegrationBusiness.QueueInsertToB2C(UserQueueSourceEnum.ItemGrid, stockMovementItem.ItemGridID, skuName, productB2c.Tags);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and rethrown as a plain Exception carrying only the message,
                // so the original stack trace is not attached.
                var errorMessage = $"Erro ao criar fila do estoque [{stockMovement.StockMovementID}] para o e-Commerce: [{ex.Message}]";
                // The full exception goes to the log together with the operation label, while the
                // caller gets only the message.
                logger.WriteError(ex, errorMessage, operation, MethodBase.GetCurrentMethod());
                // Because the message is built from stockMovement, it names the reloaded movement
                // when the error happens after a reload.
                throw new Exception(errorMessage);
            }
        }

        /// <summary>
        /// Forwards to the data layer and returns its first stock location for the given sale
        /// order.
        /// </summary>
        public StockLocation GetFirstStockLocationFromSaleOrderId(int saleOrderId)
        {
            // A new data-access object is created per call, as everywhere else in this class.
            return new StockMovementDataAccess(this.installAttributes, this.logger).GetFirstStockLocationFromSaleOrderId(saleOrderId);
        }

        /// <summary>
        /// Returns stock per location for each order item. Locations that use positions give one
        /// entry per position; others give one entry with the location name as its code.
        /// </summary>
        public List<StockPositionItemAmount> ItemAmountStockLocationList(List<SaleOrderItem> saleOrderItemList)
        {
            // Location data comes from StockLocationBusiness, while plain available stock comes
            // from StockRoomBusiness.
            var stockLocationBusiness = new StockLocationBusiness(installAttributes, logger);
            var stockRoomBusiness = new StockRoomBusiness(installAttributes, logger);

            // Both location lists are merged; the extra flag on the second call selects a
            // different set from the same source.
            var stockLocationList = stockLocationBusiness.List(1, true).ToList();
            // Both calls pass 1 and true as their first arguments. If a location appears in both
            // results, it is processed twice and its entries are duplicated.
            stockLocationList.AddRange(stockLocationBusiness.List(1, true, true));

            // A single flat list collects entries for every location and order item pair.
            var listStockPositionItemAmount = new List<StockPositionItemAmount>();
            // Locations form the outer loop, so results are grouped by location and then by order
            // item. Each pair costs one lookup.
            foreach (var stockLocation in stockLocationList)
            {
                foreach (SaleOrderItem saleOrderItem in saleOrderItemList)
                {
                    // Locations that use positions return stock per position; the others return
                    // one availability figure.
                    if (stockLocation.UsePosition == true)
                    {
                        // Each position entry is copied field by field from the location
                        // business's result, including its own location and item IDs.
                        var listStockPositions = stockLocationBusiness.GetStockPositionItemAmount(stockLocation.StockLocationID, saleOrderItem.ItemID, saleOrderItem.ItemGridID);

                        foreach (var stockPosition in listStockPositions)
                        {
                            listStockPositionItemAmount.Add(new StockPositionItemAmount()
                            {
                                StockLocationID = stockPosition.StockLocationID,
                                StockPositionID = stockPosition.StockPositionID,
                                ItemID = stockPosition.ItemID,
                                Code = stockPosition.Code,
                                Amount = stockPosition.Amount
                            });
                        }
                    }
                    else
                    {
                        // Available stock for the item and grid at this location, taken from the
                        // stock room logic.
                        var amount = stockRoomBusiness.GetItemAvailableStockByLocation(saleOrderItem.ItemID, saleOrderItem.ItemGridID, stockLocation.StockLocationID);
                        // StockPositionID is left at its default here because the location has no
                        // positions.
                        listStockPositionItemAmount.Add(new StockPositionItemAmount()
                        {
                            StockLocationID = stockLocation.StockLocationID,
                            ItemID = saleOrderItem.ItemID,
                            Code = stockLocation.Name,
                            Amount = amount
                        });
                    }
                }
            }

            // An empty order item list, or no locations, gives an empty list rather than an error.
            return listStockPositionItemAmount;
        }

        /// <summary>
        /// Records the stock exit for delivered sale-order items as a single movement from one
        /// location.
        /// </summary>
        public void SaleOrderDeliveryStockMovement(List<SaleOrderDeliveryItem> saleOrderDeliveryItemList,
            int stockLocationID, 
            string observation, 
            DateTime movementDate,
            int? invoiceNumber = null,
            string invoiceSerieNumber = null,
            DateTime? invoiceEmissionDate = null,
            StockMovementTypeEnum stockMovementType = StockMovementTypeEnum.Saida)
        {
            #region Validações
            // Null and empty lists both throw ArgumentNullException with the same message.
            if (saleOrderDeliveryItemList == null)
            {
                // ArgumentNullException is built here with the message text in its parameter-name
                // slot.
                throw new ArgumentNullException("Não existe item, impossível realizar a movimentação");
            }

            if (saleOrderDeliveryItemList.Count == 0)
            {
                throw new ArgumentNullException("Não existe item, impossível realizar a movimentação");
            }
            #endregion

            // The header starts with the location, date, type and output direction. The order ID,
            // description and invoice data are filled in below.
            StockMovement stockMovement = new StockMovement
            {
                StockLocationOriginID = stockLocationID,
                MovementDate = movementDate,
                StockMovementTypeID = (int)stockMovementType,
                InputOutputFactor = (int)Movements.Output
            };

            // Reused for each line; only the instance added to the list matters.
            StockMovementItem stockMovementItem = null;

            // These checks make sure both the item list and the invoice object exist, whatever the
            // StockMovement constructor sets.
            if (stockMovement.StockMovementItemList == null)
            {
                stockMovement.StockMovementItemList = new List<StockMovementItem>();
            }

            if (stockMovement.StockMovementInvoice == null)
            {
                stockMovement.StockMovementInvoice = new StockMovementInvoice();
            }

            // One movement item is created per delivery line. Lines are not merged even if they
            // share an item.
            foreach (SaleOrderDeliveryItem saleOrderDeliveryItem in saleOrderDeliveryItemList)
            {
                // FragmentationItemUnitID is zero when the order line uses the item's base unit.
                // It holds the base unit only when the two differ, and a missing base unit counts
                // as zero.
                stockMovementItem = new StockMovementItem
                {
                    SaleOrderID = saleOrderDeliveryItem.SaleOrderItem.SaleOrderID,
                    SaleOrderItemID = saleOrderDeliveryItem.SaleOrderItemID,
                    FragmentationQuantity = saleOrderDeliveryItem.QtdFragmentation,
                    StockPositionID = saleOrderDeliveryItem.StockPositionID,
                    StockPositionCode = saleOrderDeliveryItem.StockPositionCode,
                    AditionalInformation = (string.IsNullOrEmpty(observation) == true ? $"Entrega - Pedido de Venda Nº {saleOrderDeliveryItem.SaleOrderItem.SaleOrderID}" : $"Entrega - Pedido de Venda Nº {saleOrderDeliveryItem.SaleOrderItem.SaleOrderID} - {observation}"),
                    ItemID = saleOrderDeliveryItem.SaleOrderItem.ItemID,
                    ItemGridID = saleOrderDeliveryItem.SaleOrderItem.ItemGridID,
                    ItemUnitID = saleOrderDeliveryItem.SaleOrderItem.ItemUnit.ItemUnitID,
                    FragmentationItemUnitID = (saleOrderDeliveryItem.SaleOrderItem.ItemUnit.ItemUnitID == (saleOrderDeliveryItem.SaleOrderItem.Item.ItemUnit?.ItemUnitID ?? 0) ? 0 : (saleOrderDeliveryItem.SaleOrderItem.Item.ItemUnit?.ItemUnitID ?? 0)),
                    ItemName = saleOrderDeliveryItem.SaleOrderItem.Name,
                    Amount = saleOrderDeliveryItem.Amount,
                    ItemValue = saleOrderDeliveryItem.SaleOrderItem.Cost,
                    ManufactureDate = saleOrderDeliveryItem.SaleOrderItem.ManufactureDate,
                    ExpirationDate = saleOrderDeliveryItem.SaleOrderItem.ExpirationDate,
                    Batch = saleOrderDeliveryItem.SaleOrderItem.Batch,
                    AvailableStock = saleOrderDeliveryItem.AvailableStock,
                    Item = saleOrderDeliveryItem.SaleOrderItem.Item
                };

                // Example of the unit rule above: line unit 7 with base unit 5 stores 5; line unit
                // 5 with base unit 5 stores 0; no base unit stores 0.
                stockMovement.StockMovementItemList.Add(stockMovementItem);

                // The header takes the order ID and the description from the first item. All items
                // are assumed to come from the same order.
                if (stockMovement.SaleOrderID.HasValue == false)
                {
                    // Only the first line's order ID reaches the header.
                    stockMovement.SaleOrderID = saleOrderDeliveryItem.SaleOrderItem.SaleOrderID;
                }

                if (string.IsNullOrEmpty(stockMovement.AditionalInformation))
                {
                    stockMovement.AditionalInformation = string.IsNullOrEmpty(observation) ?
                        $"Entrega - Pedido de Venda Nº {saleOrderDeliveryItem.SaleOrderItem.SaleOrderID}" :
                        $"Entrega - Pedido de Venda Nº {saleOrderDeliveryItem.SaleOrderItem.SaleOrderID} - {observation}";
                }
            }

            // Invoice fields are set only when supplied. Otherwise the empty invoice object
            // created above is saved as it is.
            if (invoiceNumber.HasValue)
            {
                stockMovement.StockMovementInvoice.InvoiceNumber = invoiceNumber;
            }

            if (!string.IsNullOrEmpty(invoiceSerieNumber))
            {
                stockMovement.StockMovementInvoice.InvoiceSerie = invoiceSerieNumber;
            }

            if (invoiceEmissionDate.HasValue)
            {
                stockMovement.StockMovementInvoice.IssueDate = invoiceEmissionDate;
            }

            // The movement is skipped entirely when any of its items already has a movement, so
            // repeated deliveries are not counted twice. The order is marked done only when a
            // movement was saved.
            if (!new StockMovementDataAccess(this.installAttributes, this.logger).ExistsStockMovementItem(stockMovement.StockMovementItemList))
            {
                // Save's return value is discarded. If Save throws, the order check below never
                // runs and the exception reaches the caller.
                this.Save(stockMovement, StockMovementOriginTypeEnum.SaleOrder);
                // The movement passed here is the object built in this method, not the result
                // returned by Save.
                new StockMovementDataAccess(this.installAttributes, this.logger).SaleOrderCheckIsDone(stockMovement);
            }
        }

        /// <summary>
        /// Records the stock entry for received purchase-order items. Consigned receipts are
        /// flagged separately from completed orders after saving.
        /// </summary>
        public void PurchaseOrderReceiveStockMovement(List<PurchaseOrderReceiveItem> purchaseOrderReceiveItemList, int stockLocationID, DateTime date, string observation,
           string invoiceNumber, string invoiceSerie, DateTime? invoiceIssueDate, bool consign, StockMovementTypeEnum stockMovementType = StockMovementTypeEnum.Entrada)
        {

            #region validacoes
            // A null list throws ArgumentNullException while an empty list throws
            // ArgumentException, so callers catching one type will not see the other.
            if (purchaseOrderReceiveItemList == null)
            {
                throw new ArgumentNullException("Não existe item, impossível realizar a movimentação");
            }

            if (purchaseOrderReceiveItemList.Count == 0)
            {
                throw new ArgumentException("Não existe item, impossível realizar a movimentação");
            }
            #endregion

            // The observation is copied into the header at once, so the loop below only fills the
            // description when the observation is empty.
            StockMovement stockMovement = new StockMovement
            {
                StockLocationOriginID = stockLocationID,
                AditionalInformation = observation,
                MovementDate = date,
                StockMovementTypeID = (int)stockMovementType,
                InputOutputFactor = (int)Movements.Input,
                IsConsign = consign
            };

            // Reused across iterations; each pass creates a new instance.
            StockMovementItem stockMovementItem = null;

            // Ensures the item list and invoice object exist before lines and invoice data are
            // added.
            if (stockMovement.StockMovementItemList == null)
            {
                stockMovement.StockMovementItemList = new List<StockMovementItem>();
            }

            if (stockMovement.StockMovementInvoice == null)
            {
                stockMovement.StockMovementInvoice = new StockMovementInvoice();
            }

            //criando a lista stockMovementItemList
            foreach (PurchaseOrderReceiveItem purchaseOrderReceiveItem in purchaseOrderReceiveItemList)
            {
                // FragmentationQuantity comes from the item record, not from the order line.
                stockMovementItem = new StockMovementItem
                {
                    PurchaseOrderID = purchaseOrderReceiveItem.PurchaseOrderItem.PurchaseOrderID,
                    PurchaseOrderItemID = purchaseOrderReceiveItem.PurchaseOrderItem.PurchaseOrderItemID,
                    FragmentationQuantity = purchaseOrderReceiveItem.PurchaseOrderItem.Item.FragmentationQuantity,
                    StockPositionID = purchaseOrderReceiveItem.StockPositionID,
                    StockPositionCode = purchaseOrderReceiveItem.StockPositionCode,
                    AditionalInformation = (string.IsNullOrEmpty(observation) ? $"Entrega - Pedido de Compra Nº {purchaseOrderReceiveItem.PurchaseOrderItem.PurchaseOrderID}" :
                    $"Entrega - Pedido de Compra Nº {purchaseOrderReceiveItem.PurchaseOrderItem.PurchaseOrderID} - {observation}"),
                    ItemID = purchaseOrderReceiveItem.PurchaseOrderItem.ItemID,
                    ItemGridID = purchaseOrderReceiveItem.PurchaseOrderItem.ItemGridID,
                    ItemUnitID = (purchaseOrderReceiveItem.PurchaseOrderItem.ItemUnit == null) ? purchaseOrderReceiveItem.PurchaseOrderItem.Item.ItemUnit.ItemUnitID : purchaseOrderReceiveItem.PurchaseOrderItem.ItemUnit.ItemUnitID,
                    FragmentationItemUnitID = (purchaseOrderReceiveItem.PurchaseOrderItem.ItemUnit != null && purchaseOrderReceiveItem.PurchaseOrderItem.ItemUnit.ItemUnitID != purchaseOrderReceiveItem.PurchaseOrderItem.Item.ItemUnit.ItemUnitID) ? purchaseOrderReceiveItem.PurchaseOrderItem.ItemUnit.ItemUnitID : purchaseOrderReceiveItem.PurchaseOrderItem.Item.ItemUnit.ItemUnitID,
                    ItemName = purchaseOrderReceiveItem.PurchaseOrderItem.Name,
                    Amount = purchaseOrderReceiveItem.Amount,
                    ItemValue = purchaseOrderReceiveItem.PurchaseOrderItem.Value,
                    ExpirationDate = purchaseOrderReceiveItem.PurchaseOrderItem.ExpirationDate,
                    Batch = purchaseOrderReceiveItem.PurchaseOrderItem.Batch,
                    Item = purchaseOrderReceiveItem.PurchaseOrderItem.Item
                };
                // Unit examples for this path: with no line unit, both ItemUnitID and
                // FragmentationItemUnitID take the item's base unit, say 5. With line unit 7 and
                // base unit 5, ItemUnitID is 7 and FragmentationItemUnitID is 7. With line unit 5,
                // both are 5. This path stores the base unit, not 0, when units match.
                stockMovement.StockMovementItemList.Add(stockMovementItem);

                //inclui o codigo do pedido na movimentacao
                if (stockMovement.PurchaseOrderID.HasValue == false)
                {
                    // The header keeps the first line's purchase order ID.
                    stockMovement.PurchaseOrderID = purchaseOrderReceiveItem.PurchaseOrderItem.PurchaseOrderID;
                }

                // The header description is set only when observation is empty, since the
                // initializer already copied observation into it.
                if (string.IsNullOrEmpty(stockMovement.AditionalInformation))
                {
                    stockMovement.AditionalInformation = string.IsNullOrEmpty(observation) ?
                        $"Entrega - Pedido de Venda Nº {purchaseOrderReceiveItem.PurchaseOrderItem.PurchaseOrderID}" :
                        $"Entrega - Pedido de Venda Nº {purchaseOrderReceiveItem.PurchaseOrderItem.PurchaseOrderID} - {observation}";
                }
            }

            // An invoice number or series of "0" is treated as absent. A non-numeric number makes
            // int.Parse throw FormatException before anything is saved.
            if (string.IsNullOrEmpty(invoiceNumber) == false && invoiceNumber != "0")
            {
                stockMovement.StockMovementInvoice.InvoiceNumber = int.Parse(invoiceNumber);
            }
            // The series is kept as text; "0" or empty leaves the invoice series unset.
            if (string.IsNullOrEmpty(invoiceSerie) == false && invoiceSerie != "0")
            {
                stockMovement.StockMovementInvoice.InvoiceSerie = invoiceSerie;
            }
            // This reads as "issue date has a value".
            if (invoiceIssueDate.HasValue != false)
            {
                stockMovement.StockMovementInvoice.IssueDate = invoiceIssueDate;
            }

            // Duplicate protection works as for deliveries. A consigned receipt updates the
            // consignment state instead of marking the order done.
            if (!new StockMovementDataAccess(this.installAttributes, this.logger).ExistsStockMovementItem(stockMovement.StockMovementItemList))
            {
                // The purchase origin does not load component lists in Save, so no component
                // movement is produced unless the items already carry components.
                this.Save(stockMovement, StockMovementOriginTypeEnum.Purchase);

                if (stockMovement.IsConsign == true)
                {
                    // Consigned receipts update consignment state, so completion is not checked
                    // for them.
                    new StockMovementDataAccess(this.installAttributes, this.logger).PurchaseOrderConsign(stockMovement);
                }
                else
                {
                    // Non-consigned receipts let the data layer decide whether the order is now
                    // fully received.
                    new StockMovementDataAccess(this.installAttributes, this.logger).PurchaseOrderCheckIsDone(stockMovement);
                }
            }
        }

        /// <summary>
        /// Records the stock exit for a point-of-sale receipt at the terminal's location, dated
        /// now.
        /// </summary>
        public void PosCouponStockMovement(Coupon coupon, IPdvInvoice posData, Operation operation, StockMovementTypeEnum stockMovementType = StockMovementTypeEnum.Saida)
        {
            #region Validações
            // Only a null receipt is rejected. posData is read without a check, and operation may
            // be null.
            if (coupon == null)
            {
                throw new ArgumentNullException("Não existe item, impossível realizar a movimentação");
            }
            #endregion

            // The date is always the current local time, and the location comes from the terminal
            // data, not from the receipt.
            StockMovement stockMovement = new StockMovement
            {
                StockMovementTypeID = (int)stockMovementType,
                InputOutputFactor = (int)Movements.Output,
                AditionalInformation = $"Entrega - Cupom de venda: {coupon.CouponID}",
                CouponID = (int)coupon.CouponID,
                MovementDate = DateTime.Now,
                StockLocationOriginID = posData.StockLocationID
            };

            // Reused for each receipt line below.
            StockMovementItem stockMovementItem = null;

            // Ensures the item list and invoice object exist before anything is added.
            if (stockMovement.StockMovementItemList == null)
            {
                stockMovement.StockMovementItemList = new List<StockMovementItem>();
            }

            if (stockMovement.StockMovementInvoice == null)
            {
                stockMovement.StockMovementInvoice = new StockMovementInvoice();
            }

            // The invoice JSON exists only for receipts issued offline. A parse failure is logged
            // and the movement is still saved without invoice data.
            if (operation != null)
            {
                // Declared outside the try so that the catch block can log whatever was
                // deserialized before a failure.
                Invoice invoice = null;
                try
                {
                    // O Json da Invoice é montado apenas em modo offline
                    invoice = JsonHelper.Deserialize<Invoice>(operation.InvoiceJson);
                    // When deserialization yields null, the invoice object stays empty and no
                    // error is logged.
                    if (invoice != null)
                    {
                        // A missing invoice number becomes zero. The cast to int drops the high
                        // bits if the long value exceeds the int range.
                        stockMovement.StockMovementInvoice.InvoiceNumber = (int?)(invoice.InvoiceNumber ?? 0);
                        stockMovement.StockMovementInvoice.InvoiceSerie = invoice.InvoiceSerie;
                        // If IssueDate is null, .Value throws inside the try. The error is then
                        // logged, and the number and series set just above stay on the movement.
                        stockMovement.StockMovementInvoice.IssueDate = invoice.IssueDate.Value;
                    }
                }
                catch (Exception ex)
                {
                    var errorMessage = $"Erro ao deserializar o json da Invoice gerada em modo offline -- {ex.Message}";
                    // The log data carries the operation ID and the invoice as re-serialized,
                    // which may be null.
                    var data = $"OperationID={operation.ID}, Invoice={JsonHelper.Serialize(invoice)}";
                    var mb = MethodBase.GetCurrentMethod();
                    this.logger.WriteError(ex, errorMessage, data, mb);
                }
            }

            // A receipt without items still reaches the duplicate check and Save with an empty
            // item list.
            if (coupon.Items?.Count > 0)
            {
                // One movement item is created per receipt line. Each line must carry its Item,
                // which the unit rule and name read.
                foreach (CouponItem item in coupon.Items)
                {
                    // Unit example: line unit 7 with item unit 5 stores 7; matching units store 0.
                    stockMovementItem = new StockMovementItem
                    {
                        CouponID = (int)coupon.CouponID,
                        FragmentationQuantity = item.Item.FragmentationQuantity,
                        AditionalInformation = $"Entrega - Cupom de venda: {coupon.CouponID}",
                        ItemID = item.ItemID,
                        ItemGridID = item.ItemGridID,
                        ItemUnitID = item.ItemUnitID,
                        FragmentationItemUnitID = (item.ItemUnitID != item.Item.ItemUnitID ? item.ItemUnitID : 0),
                        ItemName = item.Item.Name,
                        Amount = item.Amount,
                        ItemValue = item.Cost,
                        Item = item.Item,
                    };
                    // Lines are added in receipt order with no merging of repeated items.
                    stockMovement.StockMovementItemList.Add(stockMovementItem);
                }
            }

            // Lines that already have a movement cause the whole receipt to be skipped, as in the
            // delivery and receipt paths.
            if (!new StockMovementDataAccess(this.installAttributes, this.logger).ExistsStockMovementItem(stockMovement.StockMovementItemList))
            {
                // The Coupon origin makes Save load component lists, so composite items on the
                // receipt also produce a component-exit movement.
                this.Save(stockMovement, StockMovementOriginTypeEnum.Coupon);
            }
        }

        /// <summary>
        /// Records returned and exchanged sale-order items as one incoming movement at the given
        /// location.
        /// </summary>
        public void SaleOrderReturnStockMovement(List<SaleOrderReturnItem> saleOrderReturmItemList,
            DateTime movementDate, int saleOrderID, int StockLocationID, StockMovementTypeEnum stockMovementType = StockMovementTypeEnum.Return)
        {
            #region Validações
            // Null and empty lists throw the same exception type and message.
            if (saleOrderReturmItemList == null)
            {
                throw new ArgumentNullException("Não existe item, impossível realizar a movimentação");
            }

            if (saleOrderReturmItemList.Count == 0)
            {
                throw new ArgumentNullException("Não existe item, impossível realizar a movimentação");
            }
            #endregion

            // The whole return or exchange becomes one incoming movement at the given location,
            // described by the order number passed in.
            StockMovement stockMovement = new StockMovement
            {
                StockLocationOriginID = StockLocationID,
                MovementDate = movementDate,
                StockMovementTypeID = (int)stockMovementType,
                InputOutputFactor = (int)Movements.Input,
                AditionalInformation = $"Devolução/Troca - Pedido de venda N° {saleOrderID}"
            };

            // Reused for the return line and the exchange line of each entry.
            StockMovementItem stockMovementItem = null;

            if (stockMovement.StockMovementItemList == null)
            {
                stockMovement.StockMovementItemList = new List<StockMovementItem>();
            }

            if (stockMovement.StockMovementInvoice == null)
            {
                stockMovement.StockMovementInvoice = new StockMovementInvoice();
            }

            // A single return entry can add up to two movement items: one for the returned
            // quantity and one for the exchanged quantity.
            foreach (SaleOrderReturnItem saleOrderReturnItem in saleOrderReturmItemList)
            {
                // Returned quantities are recorded only for items that move stock directly or
                // through their composition. Exchanged quantities below are recorded regardless of
                // that flag.
                if (saleOrderReturnItem.SaleOrderItem.InStock == true || saleOrderReturnItem.SaleOrderItem.InMoveStockComposite == true)
                {
                    // A zero or negative return quantity adds nothing, even for stocked items.
                    if (saleOrderReturnItem.ReturnAmount > 0)
                    {
                        stockMovementItem = new StockMovementItem
                        {
                            SaleOrderID = saleOrderReturnItem.SaleOrderItem.SaleOrderID,
                            SaleOrderItemID = saleOrderReturnItem.SaleOrderItemID,
                            FragmentationQuantity = saleOrderReturnItem.SaleOrderItem.Item.FragmentationQuantity,
                            AditionalInformation = $"Devolução - Pedido de Venda Nº {saleOrderReturnItem.SaleOrderItem.SaleOrderID}",
                            ItemID = saleOrderReturnItem.SaleOrderItem.ItemID,
                            ItemGridID = saleOrderReturnItem.SaleOrderItem.ItemGridID,
                            ItemUnitID = saleOrderReturnItem.SaleOrderItem.ItemUnit.ItemUnitID,
                            FragmentationItemUnitID = (saleOrderReturnItem.SaleOrderItem.ItemUnit.ItemUnitID != saleOrderReturnItem.SaleOrderItem.Item.ItemUnit.ItemUnitID ? saleOrderReturnItem.SaleOrderItem.ItemUnit.ItemUnitID : 0),
                            ItemName = saleOrderReturnItem.SaleOrderItem.Name,
                            Amount = saleOrderReturnItem.ReturnAmount,
                            ItemValue = saleOrderReturnItem.SaleOrderItem.Cost,
                            ManufactureDate = saleOrderReturnItem.SaleOrderItem.ManufactureDate,
                            ExpirationDate = saleOrderReturnItem.SaleOrderItem.ExpirationDate,
                            Batch = saleOrderReturnItem.SaleOrderItem.Batch,
                            Item = saleOrderReturnItem.SaleOrderItem.Item,
                        };
                        stockMovement.StockMovementItemList.Add(stockMovementItem);
                    }
                }
                // Exchange lines share every field with return lines except the description and
                // the quantity.
                if (saleOrderReturnItem.ExchangeAmount > 0)
                {
                    stockMovementItem = new StockMovementItem
                    {
                        SaleOrderID = saleOrderReturnItem.SaleOrderItem.SaleOrderID,
                        SaleOrderItemID = saleOrderReturnItem.SaleOrderItemID,
                        FragmentationQuantity = saleOrderReturnItem.SaleOrderItem.Item.FragmentationQuantity,
                        AditionalInformation = $"Troca - Pedido de Venda Nº {saleOrderReturnItem.SaleOrderItem.SaleOrderID}",
                        ItemID = saleOrderReturnItem.SaleOrderItem.ItemID,
                        ItemGridID = saleOrderReturnItem.SaleOrderItem.ItemGridID,
                        ItemUnitID = saleOrderReturnItem.SaleOrderItem.ItemUnit.ItemUnitID,
                        FragmentationItemUnitID = (saleOrderReturnItem.SaleOrderItem.ItemUnit.ItemUnitID != saleOrderReturnItem.SaleOrderItem.Item.ItemUnit.ItemUnitID ? saleOrderReturnItem.SaleOrderItem.ItemUnit.ItemUnitID : 0),
                        ItemName = saleOrderReturnItem.SaleOrderItem.Name,
                        Amount = saleOrderReturnItem.ExchangeAmount,
                        ItemValue = saleOrderReturnItem.SaleOrderItem.Cost,
                        ManufactureDate = saleOrderReturnItem.SaleOrderItem.ManufactureDate,
                        ExpirationDate = saleOrderReturnItem.SaleOrderItem.ExpirationDate,
                        Batch = saleOrderReturnItem.SaleOrderItem.Batch,
                        Item = saleOrderReturnItem.SaleOrderItem.Item,
                    };
                    // When any line has an exchange quantity, the header's type is overwritten
                    // with 1. This replaces the stockMovementType argument for the whole movement,
                    // its return lines included.
                    stockMovement.StockMovementTypeID = 1;
                    stockMovement.StockMovementItemList.Add(stockMovementItem);
                }

                // The header's order ID comes from the first entry, whether or not that entry
                // added any movement item.
                if (stockMovement.SaleOrderID.HasValue == false)
                {
                    stockMovement.SaleOrderID = saleOrderReturnItem.SaleOrderItem.SaleOrderID;
                }
            }
            // Save runs even when no line qualified, so the movement may hold no items.
            this.Save(stockMovement, StockMovementOriginTypeEnum.SaleOrderDevolution);
        }

        /// <summary>
        /// Records returned and exchanged purchase-order items as one outgoing movement with no
        /// origin location (ID 0).
        /// </summary>
        public void PurchaseOrderReturnStockMovement(List<PurchaseOrderReturnItem> purchaseOrderReturnItemList,
            DateTime movementDate, int purchaseID, StockMovementTypeEnum stockMovementType = StockMovementTypeEnum.Return)
        {
            #region Validações
            // Null and empty lists are both rejected with ArgumentNullException.
            if (purchaseOrderReturnItemList == null)
            {
                throw new ArgumentNullException("Não existe item, impossível realizar a movimentação");
            }

            if (purchaseOrderReturnItemList.Count == 0)
            {
                throw new ArgumentNullException("Não existe item, impossível realizar a movimentação");
            }
            #endregion

            // Origin location 0 and Output direction are fixed here; no location argument exists
            // for this path.
            StockMovement stockMovement = new StockMovement
            {
                StockLocationOriginID = 0,
                MovementDate = movementDate,
                StockMovementTypeID = (int)stockMovementType,
                InputOutputFactor = (int)Movements.Output,
                AditionalInformation = $"Devolução/Troca - Pedido de compra N° {purchaseID}"
            };

            // Reused for the return line and the exchange line of each entry.
            StockMovementItem stockMovementItem = null;

            if (stockMovement.StockMovementItemList == null)
            {
                stockMovement.StockMovementItemList = new List<StockMovementItem>();
            }

            if (stockMovement.StockMovementInvoice == null)
            {
                stockMovement.StockMovementInvoice = new StockMovementInvoice();
            }

            foreach (PurchaseOrderReturnItem purchaseOrderReturnItem in purchaseOrderReturnItemList)
            {
                // Unlike sale-order returns, only the InStock flag qualifies a return line here;
                // composite movement does not.
                if (purchaseOrderReturnItem.PurchaseOrderItem.InStock == true && purchaseOrderReturnItem.ReturnAmount > 0)
                {
                    stockMovementItem = new StockMovementItem
                    {
                        SaleOrderID = purchaseOrderReturnItem.PurchaseOrderItem.PurchaseOrderID,
                        SaleOrderItemID = purchaseOrderReturnItem.PurchaseOrderItem.PurchaseOrderItemID,
                        FragmentationQuantity = purchaseOrderReturnItem.PurchaseOrderItem.Item.FragmentationQuantity,
                        AditionalInformation = $"Devolução - Pedido de compra Nº {purchaseOrderReturnItem.PurchaseOrderItem.PurchaseOrderID}",
                        ItemID = purchaseOrderReturnItem.PurchaseOrderItem.ItemID,
                        ItemGridID = purchaseOrderReturnItem.PurchaseOrderItem.ItemGridID,
                        ItemUnitID = purchaseOrderReturnItem.PurchaseOrderItem.ItemUnit.ItemUnitID,
                        FragmentationItemUnitID = (purchaseOrderReturnItem.PurchaseOrderItem.ItemUnit.ItemUnitID != purchaseOrderReturnItem.PurchaseOrderItem.Item.ItemUnit.ItemUnitID ? purchaseOrderReturnItem.PurchaseOrderItem.ItemUnit.ItemUnitID : 0),
                        ItemName = purchaseOrderReturnItem.PurchaseOrderItem.Name,
                        Amount = purchaseOrderReturnItem.ReturnAmount,
                        ItemValue = purchaseOrderReturnItem.PurchaseOrderItem.Value,
                        ExpirationDate = purchaseOrderReturnItem.PurchaseOrderItem.ExpirationDate,
                        Batch = purchaseOrderReturnItem.PurchaseOrderItem.Batch,
                        Item = purchaseOrderReturnItem.PurchaseOrderItem.Item,
                    };
                    stockMovement.StockMovementItemList.Add(stockMovementItem);
                }
                // Exchange lines are added whatever the item's stock flag is.
                if (purchaseOrderReturnItem.ExchangeAmount > 0)
                {
                    stockMovementItem = new StockMovementItem
                    {
                        SaleOrderID = purchaseOrderReturnItem.PurchaseOrderItem.PurchaseOrderID,
                        SaleOrderItemID = purchaseOrderReturnItem.PurchaseOrderItem.PurchaseOrderItemID,
                        FragmentationQuantity = purchaseOrderReturnItem.PurchaseOrderItem.Item.FragmentationQuantity,
                        AditionalInformation = $"Troca - Pedido de compra Nº {purchaseOrderReturnItem.PurchaseOrderItem.PurchaseOrderID}",
                        ItemID = purchaseOrderReturnItem.PurchaseOrderItem.ItemID,
                        ItemGridID = purchaseOrderReturnItem.PurchaseOrderItem.ItemGridID,
                        ItemUnitID = purchaseOrderReturnItem.PurchaseOrderItem.ItemUnit.ItemUnitID,
                        FragmentationItemUnitID = (purchaseOrderReturnItem.PurchaseOrderItem.ItemUnit.ItemUnitID != purchaseOrderReturnItem.PurchaseOrderItem.Item.ItemUnit.ItemUnitID ? purchaseOrderReturnItem.PurchaseOrderItem.ItemUnit.ItemUnitID : 0),
                        ItemName = purchaseOrderReturnItem.PurchaseOrderItem.Name,
                        Amount = purchaseOrderReturnItem.ExchangeAmount,
                        ItemValue = purchaseOrderReturnItem.PurchaseOrderItem.Value,
                        ExpirationDate = purchaseOrderReturnItem.PurchaseOrderItem.ExpirationDate,
                        Batch = purchaseOrderReturnItem.PurchaseOrderItem.Batch,
                        Item = purchaseOrderReturnItem.PurchaseOrderItem.Item,
                    };
                    stockMovement.StockMovementItemList.Add(stockMovementItem);
                }

                // The header's purchase order ID comes from the first entry processed.
                if (stockMovement.PurchaseOrderID.HasValue == false)
                {
                    stockMovement.PurchaseOrderID = purchaseOrderReturnItem.PurchaseOrderItem.PurchaseOrderID;
                }
            }
            // Save runs even if no entry qualified, so an empty movement can be written.
            this.Save(stockMovement, StockMovementOriginTypeEnum.PurchaseOrderDevolution);
        }

        /// <summary>
        /// Records returned receipt items as one incoming movement with no origin location (ID 0).
        /// </summary>
        public void CouponReturnStockMovement(int couponID, List<PosCouponReturnItem> couponReturnItemList,
            DateTime movementDate, StockMovementTypeEnum stockMovementType = StockMovementTypeEnum.Return)
        {
            #region Validações
            // Null and empty lists are both rejected.
            if (couponReturnItemList == null)
            {
                throw new ArgumentNullException("Não existe item, impossível realizar a movimentação");
            }

            if (couponReturnItemList.Count == 0)
            {
                throw new ArgumentNullException("Não existe item, impossível realizar a movimentação");
            }
            #endregion

            // Origin location 0 with an Input direction; the description uses the couponID
            // parameter before it may be replaced below.
            StockMovement stockMovement = new StockMovement
            {
                StockLocationOriginID = 0,
                MovementDate = movementDate,
                StockMovementTypeID = (int)stockMovementType,
                InputOutputFactor = (int)Movements.Input,
                AditionalInformation = $"Devolução/Troca - Pedido de Cupom N° {couponID}"
            };

            // Reused for each qualifying return line.
            StockMovementItem stockMovementItem = null;

            if (stockMovement.StockMovementItemList == null)
            {
                stockMovement.StockMovementItemList = new List<StockMovementItem>();
            }

            if (stockMovement.StockMovementInvoice == null)
            {
                stockMovement.StockMovementInvoice = new StockMovementInvoice();
            }

            foreach (PosCouponReturnItem item in couponReturnItemList)
            {
                // A line qualifies if it is stocked or moves stock, and then only if its return
                // quantity is positive.
                if (item.CouponItem.InStock == true || item.CouponItem.MovesStock == true)
                {
                    if (item.ReturnAmount > 0)
                    {
                        // When no receipt ID is passed, the ID of the first qualifying line is
                        // used. That ID then fills every later line and the description.
                        if (couponID == 0)
                        {
                            couponID = item.CouponItem.CouponID;
                        }
                        stockMovementItem = new StockMovementItem
                        {
                            CouponID = couponID,
                            CouponItemID = item.CouponItem.CouponItemID,
                            FragmentationQuantity = item.CouponItem.Item.FragmentationQuantity,
                            AditionalInformation = $"Devolução - Cupom de Venda Nº {couponID}",
                            ItemID = item.CouponItem.ItemID,
                            ItemGridID = item.CouponItem.GetItemGridID(),
                            ItemUnitID = item.CouponItem.ItemUnitID,
                            FragmentationItemUnitID = (item.CouponItem.ItemUnitID != item.CouponItem.Item.ItemUnitID ? item.CouponItem.ItemUnitID : 0),
                            ItemName = item.CouponItem.Item.Name,
                            Amount = item.ReturnAmount,
                            ItemValue = item.CouponItem.Cost,
                            Item = item.CouponItem.Item.HasMoveStock()
                        };
                        // Each movement item uses the resolved receipt ID, so later lines from
                        // another receipt are still labelled with the first one.
                        stockMovement.StockMovementItemList.Add(stockMovementItem);
                    }
                }

                if (stockMovement.CouponID.HasValue == false)
                {
                    // The header falls back to the resolved receipt ID when the line itself has no
                    // receipt ID.
                    stockMovement.CouponID = item.CouponItem.CouponID == 0 ? couponID : item.CouponItem.CouponID;
                }
            }
            // Save runs even when no line qualified, leaving an item-less movement.
            this.Save(stockMovement, StockMovementOriginTypeEnum.CouponDevolution);
        }

        /// <summary>
        /// Puts delivered quantities of a cancelled sale order back into stock. The date defaults
        /// to now.
        /// </summary>
        public void SaleOrderCancelStockMovement(SaleOrder saleOrder, int? stockLocationID, DateTime? movementDate,
            StockMovementTypeEnum stockMovementType = StockMovementTypeEnum.Entrada)
        {
            #region Validações
            // Only a null order is rejected; a null Items list is not checked before the loop.
            if (saleOrder == null)
            {
                throw new ArgumentNullException("Não existe item, impossível realizar a movimentação");
            }
            #endregion

            // The location may be null, in which case the header has no origin. The date falls
            // back to the current time.
            StockMovement stockMovement = new StockMovement
            {
                StockLocationOriginID = stockLocationID,
                MovementDate = movementDate.HasValue == false ? DateTime.Now : movementDate.Value,
                StockMovementTypeID = (int)stockMovementType,
                InputOutputFactor = (int)Movements.Input
            };

            // Reused for each qualifying order line.
            StockMovementItem stockMovementItem = null;

            // Ensures the item list and invoice object exist before lines are added.
            if (stockMovement.StockMovementItemList == null)
            {
                stockMovement.StockMovementItemList = new List<StockMovementItem>();
            }

            if (stockMovement.StockMovementInvoice == null)
            {
                stockMovement.StockMovementInvoice = new StockMovementInvoice();
            }

            // Lines that neither stock nor move composites are ignored entirely.
            foreach (SaleOrderItem saleOrderItem in saleOrder.Items)
            {
                if (saleOrderItem.InStock == true || saleOrderItem.InMoveStockComposite == true)
                {
                    // Only lines with something delivered and not fully returned are reversed. The
                    // full delivered quantity is moved back, and the returned quantity travels
                    // alongside in ReturnAmount.
                    if (saleOrderItem.Delivered > 0 && saleOrderItem.Amount - saleOrderItem.Returned != 0)
                    {
                        // Example: Amount 10, Delivered 6, Returned 3 moves 6 back with
                        // ReturnAmount 3. Amount 10 with Returned 10 is skipped. Delivered 0 is
                        // skipped. ReceivedValue also holds the delivered quantity.
                        stockMovementItem = new StockMovementItem
                        {
                            SaleOrderID = saleOrderItem.SaleOrderID,
                            SaleOrderItemID = saleOrderItem.SaleOrderItemID,
                            FragmentationQuantity = saleOrderItem.Item.FragmentationQuantity,
                            AditionalInformation = $"Cancelamento - Pedido de Venda Nº {saleOrderItem.SaleOrderID}",
                            ItemID = saleOrderItem.ItemID,
                            ItemGridID = saleOrderItem.ItemGridID,
                            ItemUnitID = saleOrderItem.ItemUnit.ItemUnitID,
                            FragmentationItemUnitID = (saleOrderItem.ItemUnit.ItemUnitID != saleOrderItem.Item.ItemUnit.ItemUnitID ? saleOrderItem.ItemUnit.ItemUnitID : 0),
                            ItemName = saleOrderItem.Name,
                            Amount = saleOrderItem.Delivered,
                            ItemValue = saleOrderItem.Cost,
                            ManufactureDate = saleOrderItem.ManufactureDate,
                            ExpirationDate = saleOrderItem.ExpirationDate,
                            Batch = saleOrderItem.Batch,
                            Item = saleOrderItem.Item,
                            ReturnAmount = saleOrderItem.Returned,
                            ReceivedValue = saleOrderItem.Delivered,
                        };
                        stockMovement.StockMovementItemList.Add(stockMovementItem);

                        // The order ID and description come from the first qualifying line only.
                        if (stockMovement.SaleOrderID.HasValue == false)
                        {
                            stockMovement.SaleOrderID = saleOrderItem.SaleOrderID;
                        }

                        if (string.IsNullOrEmpty(stockMovement.AditionalInformation))
                        {
                            stockMovement.AditionalInformation = $"Cancelamento - Pedido de Venda Nº {saleOrderItem.SaleOrderID}";
                        }
                    }
                }
            }
            // Save runs even if nothing qualified, so a header without items can be written.
            this.Save(stockMovement, StockMovementOriginTypeEnum.SaleOrderCancel);
        }

        /// <summary>
        /// Takes received quantities of a cancelled purchase order back out of stock, following the
        /// same line rules as sale-order cancellation.
        /// </summary>
        public void PurchaseOrderCancelStockMovement(PurchaseOrder purchaseOrderItemList, int? stockLocationID, DateTime? movementDate,
            StockMovementTypeEnum stockMovementType = StockMovementTypeEnum.Saida)
        {
            #region Validações
            // Only a null order is rejected; its Items list is used without a check.
            if (purchaseOrderItemList == null)
            {
                throw new ArgumentNullException("Não existe item, impossível realizar a movimentação");
            }
            #endregion

            // Mirror of sale-order cancellation with the Output direction. A null location leaves
            // the origin empty.
            StockMovement stockMovement = new StockMovement
            {
                StockLocationOriginID = stockLocationID,
                MovementDate = movementDate.HasValue == false ? DateTime.Now : movementDate.Value,
                StockMovementTypeID = (int)stockMovementType,
                InputOutputFactor = (int)Movements.Output
            };

            StockMovementItem stockMovementItem = null;

            if (stockMovement.StockMovementItemList == null)
            {
                stockMovement.StockMovementItemList = new List<StockMovementItem>();
            }

            if (stockMovement.StockMovementInvoice == null)
            {
                stockMovement.StockMovementInvoice = new StockMovementInvoice();
            }

            foreach (PurchaseOrderItem purchaseOrderItem in purchaseOrderItemList.Items)
            {
                // Only stocked lines qualify here; composite items are not considered on
                // purchases.
                if (purchaseOrderItem.InStock == true)
                {
                    // Example: Amount 8, Received 5, Returned 2 moves 5 out with ReturnAmount 2.
                    // Amount 8 with Returned 8 is skipped.
                    if (purchaseOrderItem.Received > 0 && purchaseOrderItem.Amount - purchaseOrderItem.Returned != 0)
                    {
                        stockMovementItem = new StockMovementItem
                        {
                            SaleOrderID = purchaseOrderItem.PurchaseOrderID,
                            SaleOrderItemID = purchaseOrderItem.PurchaseOrderItemID,
                            FragmentationQuantity = purchaseOrderItem.Item.FragmentationQuantity,
                            AditionalInformation = $"Cancelamento - Pedido de compra Nº {purchaseOrderItem.PurchaseOrderID}",
                            ItemID = purchaseOrderItem.ItemID,
                            ItemGridID = purchaseOrderItem.ItemGridID,
                            ItemUnitID = purchaseOrderItem.ItemUnit.ItemUnitID,
                            FragmentationItemUnitID = (purchaseOrderItem.ItemUnit.ItemUnitID != purchaseOrderItem.Item.ItemUnit.ItemUnitID ? purchaseOrderItem.ItemUnit.ItemUnitID : 0),
                            ItemName = purchaseOrderItem.Name,
                            Amount = purchaseOrderItem.Received,
                            ItemValue = purchaseOrderItem.Value,
                            ExpirationDate = purchaseOrderItem.ExpirationDate,
                            Batch = purchaseOrderItem.Batch,
                            Item = purchaseOrderItem.Item,
                            ReturnAmount = purchaseOrderItem.Returned,
                            ReceivedValue = purchaseOrderItem.Received,
                        };
                        // Lines are added in order; the header takes its purchase order ID and
                        // description from the first.
                        stockMovement.StockMovementItemList.Add(stockMovementItem);

                        if (stockMovement.PurchaseOrderID.HasValue == false)
                        {
                            stockMovement.PurchaseOrderID = purchaseOrderItem.PurchaseOrderID;
                        }

                        if (string.IsNullOrEmpty(stockMovement.AditionalInformation))
                        {
                            stockMovement.AditionalInformation = $"Cancelamento - Pedido de compra Nº {purchaseOrderItem.PurchaseOrderID}";
                        }
                    }
                }
            }
            // Save runs even with no qualifying lines.
            this.Save(stockMovement, StockMovementOriginTypeEnum.PurchaseOrderCancel);
        }

        /// <summary>
        /// Puts every stock-moving item of a cancelled receipt back into stock at its full sold
        /// quantity, with the returned quantity attached.
        /// </summary>
        public void CouponCancelStockMovement(Coupon couponItemList, int? stockLocationID, DateTime? movementDate,
            StockMovementTypeEnum stockMovementType = StockMovementTypeEnum.Entrada)
        {
            #region Validações
            // Only a null receipt is rejected; its Items list is used without a check.
            if (couponItemList == null)
            {
                throw new ArgumentNullException("Não existe item, impossível realizar a movimentação");
            }
            #endregion

            // Incoming movement at the given location, or with no origin when the location is
            // null. The date defaults to now.
            StockMovement stockMovement = new StockMovement
            {
                StockLocationOriginID = stockLocationID,
                MovementDate = movementDate.HasValue == false ? DateTime.Now : movementDate.Value,
                StockMovementTypeID = (int)stockMovementType,
                InputOutputFactor = (int)Movements.Input
            };

            StockMovementItem stockMovementItem = null;

            if (stockMovement.StockMovementItemList == null)
            {
                stockMovement.StockMovementItemList = new List<StockMovementItem>();
            }

            if (stockMovement.StockMovementInvoice == null)
            {
                stockMovement.StockMovementInvoice = new StockMovementInvoice();
            }

            foreach (CouponItem item in couponItemList.Items)
            {
                // No delivered or returned filter applies: every stocked line moves back at its
                // full Amount.
                if (item.InStock == true)
                {
                    stockMovementItem = new StockMovementItem
                    {
                        SaleOrderID = item.CouponID,
                        SaleOrderItemID = item.CouponItemID,
                        FragmentationQuantity = item.Item.FragmentationQuantity,
                        AditionalInformation = $"Cancelamento - Cupom de Venda Nº {item.CouponID}",
                        ItemID = item.ItemID,
                        ItemGridID = item.ItemGridID,
                        ItemUnitID = item.ItemUnit.ItemUnitID,
                        FragmentationItemUnitID = (item.ItemUnit.ItemUnitID != item.Item.ItemUnit.ItemUnitID ? item.ItemUnit.ItemUnitID : 0),
                        ItemName = item.Item.Name,
                        Amount = item.Amount,
                        ItemValue = item.Cost,
                        Item = item.Item,
                        ReturnAmount = item.Returned
                    };
                    // The receipt ID and description on the header come from the first stocked
                    // line.
                    stockMovement.StockMovementItemList.Add(stockMovementItem);

                    if (stockMovement.CouponID.HasValue == false)
                    {
                        stockMovement.CouponID = item.CouponID;
                    }

                    if (string.IsNullOrEmpty(stockMovement.AditionalInformation))
                    {
                        stockMovement.AditionalInformation = $"Cancelamento - Cupom de Venda Nº {item.CouponID}";
                    }
                }
            }
            // With no stocked lines, an empty movement is still saved.
            this.Save(stockMovement, StockMovementOriginTypeEnum.CouponCancel);
        }

        /// <summary>
        /// Moves consigned sale-order items between the source location and a consignment location
        /// as a transfer.
        /// </summary>
        public void ConsignStockMovement(int saleOrderId, int stockLocationIdSource, int? stockLocationIdDestination, List<SaleOrderItem> saleOrderItemList, int inputOutputFactor)
        {
            // The operation label embeds the order ID, so every log line of this consignment can
            // be grouped.
            var mb = MethodBase.GetCurrentMethod();
            var operation = $"Consignação do pedido {saleOrderId} - Transferência de estoque";

            try
            {
                // The same description goes on the header and on every item.
                var additionalInformation = $"Transferência de estoque efetuada via consignação do pedido {saleOrderId}";

                // When no consignment destination is given, a consignment location is created. Its
                // ID is then used as the destination.
                if (HasStockLocationConsign(stockLocationIdDestination) == false)
                {
                    // The created location is logged so that the automatic creation is traceable.
                    var stockLocation = new StockLocationBusiness(installAttributes, logger).CreateCosignStock();
                    stockLocationIdDestination = stockLocation.StockLocationID;
                    logger.WriteMessage(operation, $"Criação automática do local de estoque {stockLocation.StockLocationID} - {stockLocation.Name}", mb);
                }

                // A null or empty order item list still produces a transfer, one with no items.
                var stockMovementItemList = new List<StockMovementItem>();
                if (saleOrderItemList != null && saleOrderItemList.Count > 0)
                {
                    saleOrderItemList.ForEach((saleOrderItem) =>
                    {
                        // Example name: "Camiseta" with grid "Azul" gives "Camiseta Azul"; with no
                        // grid, the trailing space is trimmed to "Camiseta".
                        stockMovementItemList.Add(new StockMovementItem()
                        {
                            ItemID = saleOrderItem.ItemID,
                            ItemGridID = saleOrderItem.ItemGridID,
                            ItemName = $"{saleOrderItem.Name} {saleOrderItem.ItemGrid?.Name}".Trim(),
                            Amount = saleOrderItem.Amount,
                            ItemValue = saleOrderItem.Value,
                            AditionalInformation = additionalInformation,
                            StockPositionID = saleOrderItem.ConsignedStockPositionIdSource,
                            DestinationStockPositionID = saleOrderItem.ConsignedStockPositionIdDestination,
                            Item = saleOrderItem.Item,
                            SaleOrderID = saleOrderItem.SaleOrderID,
                            SaleOrderItemID = saleOrderItem.SaleOrderItemID,
                            FragmentationQuantity = saleOrderItem.Item.FragmentationQuantity,
                            ItemUnitID = saleOrderItem.ItemUnit.ItemUnitID,
                            FragmentationItemUnitID = (saleOrderItem.ItemUnit.ItemUnitID != saleOrderItem.Item.ItemUnit.ItemUnitID ? saleOrderItem.ItemUnit.ItemUnitID : 0),
                            ManufactureDate = saleOrderItem.ManufactureDate,
                            ExpirationDate = saleOrderItem.ExpirationDate,
                            Batch = saleOrderItem.Batch
                        });
                    });
                }

                // Example: with the Input factor, the origin is the consignment location and the
                // destination is null. Otherwise the origin is the source location and the
                // destination is the consignment location.
                var stockMovement = new StockMovement()
                {
                    SaleOrderID = saleOrderId,
                    MovementDate = DateTime.Now,
                    StockMovementTypeID = (int)StockMovementTypeEnum.Transferencia,
                    StockLocationOriginID = inputOutputFactor == (int)Movements.Input ? stockLocationIdDestination : stockLocationIdSource,
                    StockLocationDestinationID = inputOutputFactor == (int)Movements.Input ? null : stockLocationIdDestination,
                    AditionalInformation = additionalInformation,
                    StockMovementItemList = stockMovementItemList,
                    InputOutputFactor = inputOutputFactor,
                };

                // The summary text lists each item as, for example, "2x Camiseta Azul (id 15-3)",
                // separated by " | ".
                var stockMovementText =
                    $"Estoque origem: {stockLocationIdSource} - " +
                    $"Estoque destino: {stockLocationIdDestination} - " +
                    $"Produtos: " + string.Join(" | ", stockMovementItemList.Select(item => $"{item.Amount}x {item.ItemName} (id {item.ItemID}-{item.ItemGridID})").ToArray());


                logger.WriteMessage(operation, stockMovementText, mb);
                // Save is called directly here, not StockMovementTransfer, so only this single leg
                // is written.
                this.Save(stockMovement, StockMovementOriginTypeEnum.StockTransfer);
                // The ID logged is read from the object built here, because Save's return value is
                // not captured.
                logger.WriteMessage(operation, $"Transferência realizada com sucesso: {stockMovement.StockMovementID} - {stockMovementText}", mb);
            }
            catch (Exception ex)
            {
                // The inner exception is not attached; only its message is kept.
                throw new Exception($"Erro ao efetuar transferência do estoque para consignação -- {ex.Message}");
            }
        }

        /// <summary>
        /// Zero and negative IDs count as no consignment location.
        /// </summary>
        private bool HasStockLocationConsign(int? stockLocationDestinationID)
        {
            // Examples: null gives false, 0 gives false, 4 gives true.
            return stockLocationDestinationID.HasValue && stockLocationDestinationID > 0;
        }

        /// <summary>
        /// Builds one Output movement consuming the components of every composite item in the saved
        /// movement, at the same location and date.
        /// </summary>
        private StockMovement CreateCompositionStockMovement(StockMovement itemProduction)
        {
            // The component movement starts empty and has no ID, so Save's caller inserts it as a
            // new record.
            StockMovement stockMovement = new StockMovement();
            stockMovement.StockMovementItemList = new List<StockMovementItem>();

            stockMovement.StockMovementTypeID = (int)StockMovementTypeEnum.Saida;
            stockMovement.MovementDate = itemProduction.MovementDate;
            stockMovement.InputOutputFactor = (int)Movements.Output;
            stockMovement.IsComposite = true;
            // Example: a movement with SaleOrderID 120 gives "Saida de insumos - Pedido de Venda
            // Nº 120"; without an order, the receipt ID is used.
            stockMovement.AditionalInformation = itemProduction.SaleOrderID.HasValue ?
                $"Saida de insumos - Pedido de Venda Nº {itemProduction.SaleOrderID}" :
                $"Saida de insumos - Cupom de venda: {itemProduction.CouponID}";
            // Components leave from the same location as the sold items.
            stockMovement.StockLocationOriginID = itemProduction.StockLocationOriginID;

            // Items are handled in order, and their components are appended in recipe order.
            itemProduction.StockMovementItemList.ForEach(stockMovementItem =>
            {
                // Non-composite lines are skipped, so mixed movements produce components only for
                // their composite lines.
                if (stockMovementItem.Item.ItemCompositeList == null || stockMovementItem.Item.ItemCompositeList.Count == 0)
                {
                    return;
                }

                stockMovementItem.Item.ItemCompositeList.ForEach(composite =>
                {
                    // A fraction of 1 leaves the cost unchanged; it is used when units match or
                    // fragmentation is zero.
                    var fragmentationQuantity = 1;

                    StockMovementItem movementItem = new StockMovementItem();
                    // The movement item refers to the component's own Item object from the recipe
                    // list, so the settings below are made on that object.
                    movementItem.ItemID = composite.Item.ItemID;
                    movementItem.ItemName = composite.Item.Name;
                    movementItem.Item = composite.Item;
                    movementItem.Item.ItemUnitID = composite.Item.ItemUnitID;
                    // The movement line uses the recipe's unit, which may differ from the
                    // component's base unit.
                    movementItem.ItemUnitID = composite.ItemUnitID;
                    // Component quantity is the recipe quantity times the sold quantity; for
                    // example, 0.5 per unit times 4 sold is 2.
                    movementItem.Amount = composite.Quantity * stockMovementItem.Amount;
                    // The item's fragmentation quantity is set from the component record, which
                    // drives the fraction computed below.
                    movementItem.Item.FragmentationQuantity = composite.Item.FragmentationQuantity;
                    movementItem.AditionalInformation = itemProduction.SaleOrderID.HasValue ?
                        $"Saida de insumos - Pedido de Venda Nº {itemProduction.SaleOrderID}" :
                        $"Saida de insumos - Cupom de venda: {itemProduction.CouponID}";

                    // The cost is taken from the component's Item record, not from the sold line.
                    var itemValue = composite.Item.Cost;
                    // Cost is divided by the fragmentation quantity only when the recipe uses a
                    // unit other than the component's base unit. A zero fragmentation falls back
                    // to 1, which avoids a division by zero. For example, cost 12 with
                    // fragmentation 6 gives 2 per fraction.
                    var fraction = composite.ItemUnitID == composite.Item.ItemUnitID ?
                        fragmentationQuantity :
                        (composite.Item.FragmentationQuantity == 0 ? fragmentationQuantity : composite.Item.FragmentationQuantity);
                    // Example: cost 12 with the base unit gives 12; cost 12 with fragmentation 6
                    // gives 2.
                    var resultValue = itemValue / fraction;
                    // This per-unit value goes on the line; the line amount is not multiplied in
                    // here.
                    movementItem.ItemValue = resultValue;

                    // One line is added per component per composite item, so a component used by
                    // two sold items appears twice.
                    stockMovement.StockMovementItemList.Add(movementItem);

                    // The order, receipt and purchase links are copied on every component, so the
                    // header ends with whichever links the source movement had.
                    if (itemProduction.CouponID.HasValue == true)
                    {
                        stockMovement.CouponID = itemProduction.CouponID;
                    }

                    if (itemProduction.SaleOrderID.HasValue == true)
                    {
                        stockMovement.SaleOrderID = itemProduction.SaleOrderID;
                    }

                    if (itemProduction.PurchaseOrderID.HasValue == true)
                    {
                        stockMovement.PurchaseOrderID = itemProduction.PurchaseOrderID;
                    }
                });
            });
            // The caller saves this movement; if nothing qualified, its item list is empty.
            return stockMovement;
        }

        //transfere para outro estoque
        public StockMovement StockMovementTransfer(StockMovement stockMovement)
        {
            //Agrega detalhamento para identificar uma movimentação de transferencia.
            if (stockMovement.StockMovementTypeID == (int)StockMovementTypeEnum.Transferencia)
            {
                // The prefix is added before saving so the outgoing leg is identifiable as a
                // transfer.
                stockMovement.AditionalInformation = $"Transferência de estoque {(stockMovement.AditionalInformation ?? string.Empty)}";
            }

            //Grava a movimentação de estoque normal.
            stockMovement = this.Save(stockMovement, StockMovementOriginTypeEnum.StockTransfer);

            //A movimentação de transferencia gera duas movimentações de estoque, a de saida (padrão) e entrada (complementar) que ficarão marcadas com os respectivos operadores.
            if (stockMovement.StockMovementTypeID == (int)StockMovementTypeEnum.Transferencia)
            {
                // This empty instance is replaced at once by the deserialized copy.
                StockMovement stockMovementChild = new StockMovement();
                // A JSON round trip gives the incoming leg its own copies of the header and items.
                // Changes below then do not alter the saved outgoing leg.
                stockMovementChild = JsonHelper.Deserialize<StockMovement>(JsonHelper.Serialize(stockMovement));

                //Se a movimentação for uma edição (exclusão + inclusão) a movimentação complementar deveria ter o ID zero também.
                stockMovementChild.StockMovementID = stockMovementChild.StockMovementParentID > 0 ? stockMovementChild.StockMovementParentID : 0;

                // Gera a ramificação da movimentação para a entrada do local de estoque destino.
                stockMovementChild.StockMovementParentID = stockMovement.StockMovementID;
                // The incoming leg enters stock at the destination, which becomes its origin. It
                // has no destination of its own, so Save accepts it without one.
                stockMovementChild.InputOutputFactor = (int)Movements.Input;
                // Example: a transfer from location 2 to 7 gives an incoming leg with origin 7 and
                // no destination.
                stockMovementChild.StockLocationOriginID = stockMovement.StockLocationDestinationID;
                stockMovementChild.StockLocationDestinationID = null;
                // Only the copy's items change, so the saved outgoing leg keeps its original
                // positions.
                stockMovementChild.StockMovementItemList.ForEach(x =>
                {
                    // An item's destination position becomes its position on the incoming leg.
                    // Items without a destination position keep their source position.
                    if (x.DestinationStockPositionID != null)
                    {
                        int? destinationStockPositionID;

                        destinationStockPositionID = x.DestinationStockPositionID;
                        x.StockPositionID = destinationStockPositionID;
                        x.DestinationStockPositionID = null;
                    }
                });

                // The incoming leg's result is discarded; a failure in it surfaces as an exception
                // after the outgoing leg is already saved.
                this.Save(stockMovementChild, StockMovementOriginTypeEnum.StockTransfer);
            }

            // The caller receives the outgoing leg as returned by Save, whose ID the incoming leg
            // uses as its parent.
            return stockMovement;
        }
        /// <summary>
        /// Saves the stock movement for an issued invoice on a background task. The caller is not
        /// awaited and does not see failures from this task.
        /// </summary>
        public void StockMovementInvoiceIssuer(Invoice invoice, TransactionNature transactionNatureInStockMovement, List<InvoiceItem> invoiceItemBeforeInvoiceIssuer)
        {
            // The task captures the method arguments. If they change after the call, the movement
            // may reflect the changed values.
            Task.Run(() =>
            {
                // Location 1 is always used as the origin for invoice movements.
                StockMovement stockMovement = new StockMovement
                {
                    StockLocationOriginID = 1, //Geral
                    MovementDate = DateTime.Now,
                    StockMovementTypeID = transactionNatureInStockMovement.OperationTypeID == (int)Movements.Input ? (int)StockMovementTypeEnum.Entrada : (int)StockMovementTypeEnum.Saida,
                    InputOutputFactor = transactionNatureInStockMovement.OperationTypeID == (int)Movements.Input ? (int)Movements.Input : (int)Movements.Output,
                };

                // Ensures the item list and invoice object exist before lines and invoice data are
                // added.
                if (stockMovement.StockMovementItemList == null)
                {
                    stockMovement.StockMovementItemList = new List<StockMovementItem>();
                }

                if (stockMovement.StockMovementInvoice == null)
                {
                    stockMovement.StockMovementInvoice = new StockMovementInvoice();
                }

                // Assigned fresh for each qualifying invoice line.
                StockMovementItem stockMovementItem;

                // The item snapshot taken before issuing, not the invoice's current items, decides
                // what moves.
                foreach (InvoiceItem item in invoiceItemBeforeInvoiceIssuer)
                {
                    // Since && binds before ||, a line is skipped when it neither stocks nor moves
                    // composites, or when it moves composites on an entry. Example: a composite
                    // item on an exit invoice is kept; the same item on an entry invoice is
                    // skipped.
                    if (!item.Item.InStock && !item.Item.InMoveStockComposite || (item.Item.InMoveStockComposite && stockMovement.InputOutputFactor == (int)Movements.Input))
                    {
                        continue;
                    }

                    // Unit example: line unit 9 equal to fragmentation unit 9 stores 9; line unit
                    // 4 with fragmentation unit 9 stores 4.
                    stockMovementItem = new StockMovementItem()
                    {
                        FragmentationQuantity = item.Item.FragmentationQuantity,
                        ItemID = item.ItemID,
                        ItemGridID = item.ItemGridID,
                        ItemUnitID = item.Item.FragmentationItemUnitID != null && item.Item.FragmentationItemUnitID == item.ItemUnit.ItemUnitID ? item.Item.FragmentationItemUnitID.Value : item.ItemUnit.ItemUnitID,
                        FragmentationItemUnitID = item.Item.FragmentationItemUnitID,
                        ItemName = item.Name,
                        Amount = (decimal)item.Amount,
                        ItemValue = item.Item.Cost,
                        AvailableStock = item.Item.StockCurrent,
                        Item = item.Item
                    };

                    // When the invoice line uses the item's fragmentation unit, the item's unit is
                    // cleared to zero. The line's unit ID then carries the fragmentation unit.
                    stockMovementItem.Item.ItemUnitID = stockMovementItem.ItemUnitID;
                    if (item.Item.FragmentationItemUnitID != null && item.Item.FragmentationItemUnitID == item.ItemUnit.ItemUnitID)
                    {
                        stockMovementItem.Item.ItemUnitID = 0;
                    }

                    // Lines are added in invoice order without merging.
                    stockMovement.StockMovementItemList.Add(stockMovementItem);
                }

                if (invoice.InvoiceNumber.HasValue)
                {
                    // The invoice number is cast from long to int and drops high bits beyond the
                    // int range.
                    stockMovement.StockMovementInvoice.InvoiceNumber = (int)invoice.InvoiceNumber.Value;
                }

                // Empty series are left unset rather than stored as empty text.
                if (!string.IsNullOrEmpty(invoice.InvoiceSerie))
                {
                    stockMovement.StockMovementInvoice.InvoiceSerie = invoice.InvoiceSerie;
                }

                if (invoice.IssueDate.HasValue)
                {
                    stockMovement.StockMovementInvoice.IssueDate = invoice.IssueDate;
                }

                // The invoice is linked to the movement only when it has a positive ID.
                if (invoice.InvoiceID > 0)
                {
                    stockMovement.StockMovementInvoice.InvoiceID = invoice.InvoiceID;
                }

                // The Issuer origin does not trigger component loading in Save, so component exits
                // come only from lists already on the items.
                this.Save(stockMovement, StockMovementOriginTypeEnum.Issuer);
            });
        }
        #endregion
    }
}
