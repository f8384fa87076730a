/*
 * Records item productions in stock and manages their lifecycle. Save first posts the produced
 * items as a production-origin stock movement. It then builds an output movement for the
 * components in each produced item's composition, posts that movement only when it has items, and
 * finally inserts the production record linked to these movements. The other methods delegate to
 * an ItemProductionDataAccess created per call from the stored install attributes and logger, and
 * Export renders a filtered production list as an in-memory Excel workbook.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RalsaZo.Business.Stock;
using RalsaZo.DataAccess.Catalog;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Stock;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace RalsaZo.Business.Catalog
{
    public class ItemProductionBusiness
    {
        private readonly RalsaZo.Models.Common.InstallAttributes installAttributes;
        private readonly RalsaZo.Erp.Interfaces.Logging.ILogger logger;

        public ItemProductionBusiness(
            RalsaZo.Models.Common.InstallAttributes installAttributes,
            RalsaZo.Erp.Interfaces.Logging.ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Pages default to the first page of 20 rows; the date range and the optional bar code and
        /// name filters are passed through unchanged.
        /// </summary>
        public RalsaZo.Models.Common.PagedList<RalsaZo.Models.Catalog.ItemProduction> GetPagedList(DateTime startDate, DateTime endDate, int page = 1, int pageSize = 20, string barCode = null, string itemName = null)
        {
            var itemProductionDataAccess = new RalsaZo.DataAccess.Catalog.ItemProductionDataAccess(installAttributes, logger);
            return itemProductionDataAccess.GetPagedList(startDate, endDate, page, pageSize, barCode, itemName);
        }
        public List<ItemProduction> List(DateTime startDate, DateTime endDate, string barCode = null, string itemName = null)
        {
            var itemProductionDataAccess = new RalsaZo.DataAccess.Catalog.ItemProductionDataAccess(installAttributes, logger);
            return itemProductionDataAccess.List(startDate, endDate, barCode, itemName);
        }
        public ItemProduction Get(int itemProductionID)
        {
            var itemProductionDataAccess = new ItemProductionDataAccess(installAttributes, logger);
            var itemProduction = itemProductionDataAccess.Get(itemProductionID);
            return itemProduction;
        }

        /// <summary>
        /// The order matters: the input movement is saved before CreateCompositionStockMovement
        /// runs, because that method sets the production movement's InputOutputFactor to -1. If the
        /// composition were built first, SetLocationStock would pick the origin location for the
        /// input movement instead of the destination.
        /// </summary>
        public ItemProduction Save(ItemProduction itemProduction)
        {
            StockMovement inputStockMovement = InputItemProductionStockMovement(itemProduction);
            itemProduction.StockMovement = inputStockMovement;

            StockMovement compositionStockmovement = CreateCompositionStockMovement(itemProduction);
            // The component movement is posted only when at least one produced item has composite
            // components; with none, StockMovementComponentsID is left as it was.
            bool itemCompositionRequired = compositionStockmovement.StockMovementItemList.Any();
            if (itemCompositionRequired)
            {
                OutputCompositionStockMovement(compositionStockmovement);
                // The ID is read from the object passed to OutputCompositionStockMovement, not
                // from that method's return value.
                itemProduction.StockMovementComponentsID = compositionStockmovement.StockMovementID;
            }

            var itemProductionDataAccess = new ItemProductionDataAccess(installAttributes, logger);
            return itemProductionDataAccess.Insert(itemProduction);
        }

        private StockMovement InputItemProductionStockMovement(ItemProduction itemProduction)
        {
            // Runs before the save so that the movement's StockLocationOriginID matches its
            // current InputOutputFactor.
            this.SetLocationStock(itemProduction);
            var stockMovementBusiness = new StockMovementBusiness(installAttributes, logger);
            return stockMovementBusiness.Save(itemProduction.StockMovement, StockMovementOriginTypeEnum.Production);
        }

        private StockMovement OutputCompositionStockMovement(StockMovement compositeStockmovement)
        {
            var stockMovementBusiness = new StockMovementBusiness(installAttributes, logger);
            return stockMovementBusiness.Save(compositeStockmovement, StockMovementOriginTypeEnum.Production);
        }

        /// <summary>
        /// Chooses the location the production's stock movement uses. A factor of 1 (stock coming
        /// in) takes StockLocationDestinationID, and any other value takes StockLocationOriginID.
        /// For example, a factor of -1 copies StockLocationOriginID.
        /// </summary>
        private void SetLocationStock(ItemProduction itemProduction)
        {
            if (itemProduction.StockMovement.InputOutputFactor == 1)
                itemProduction.StockMovement.StockLocationOriginID = itemProduction.StockLocationDestinationID;
            else
                itemProduction.StockMovement.StockLocationOriginID = itemProduction.StockLocationOriginID;
        }

        public void Delete(int itemProductionID)
        {
            var itemProductionDataAccess = new ItemProductionDataAccess(installAttributes, logger);
            itemProductionDataAccess.Delete(itemProductionID);
        }

        public byte[] Export(DownloadFileInfo downloadFileInfo, DateTime startDate, DateTime endDate, string barCode = null, string itemName = null)
        {
            // Defaults to the binary .xls format (HSSF); only DownloadFileTypesEnum.Xlsx switches
            // to an .xlsx (XSSF) workbook.
            IWorkbook workbook = new HSSFWorkbook();
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
                workbook = new XSSFWorkbook();

            var sheet = workbook.CreateSheet("Plan 1");
            int rowsCount = 0;
            var row = sheet.CreateRow(rowsCount);

            var font = workbook.CreateFont();
            font.FontHeightInPoints = 12;
            font.FontName = "Arial";
            font.IsBold = true;

            // Header style: grey fill, centred text and bold 12-point Arial, shared by every
            // header cell.
            var cellStyles = workbook.CreateCellStyle();
            cellStyles.FillForegroundColor = NPOI.HSSF.Util.HSSFColor.Grey25Percent.Index;
            cellStyles.FillPattern = FillPattern.SolidForeground;
            cellStyles.Alignment = HorizontalAlignment.Center;
            cellStyles.SetFont(font);

            List<ExportColumnInfo> columns = new List<ExportColumnInfo>();
            columns.Add(new ExportColumnInfo { Name = "Produção" });
            columns.Add(new ExportColumnInfo { Name = "Data" });
            columns.Add(new ExportColumnInfo { Name = "Responsável" });
            columns.Add(new ExportColumnInfo { Name = "Quantidade" });
            columns.Add(new ExportColumnInfo { Name = "Custo" });

            for (int i = 0; i < columns.Count; i++)
            {
                var cell = row.CreateCell(i);
                cell.SetCellValue(columns[i].Name);
                cell.CellStyle = cellStyles;
            }

            var itemProductionDataAccess = new ItemProductionDataAccess(installAttributes, logger);
            // Reloads the rows with the same filters as List, so the export matches the on-screen
            // list.
            List<ItemProduction> itemProductionList = itemProductionDataAccess.List(startDate, endDate, barCode, itemName);

            foreach (var itemProduction in itemProductionList)
            {
                rowsCount++;
                row = sheet.CreateRow(rowsCount);
                row.CreateCell(0).SetCellValue(itemProduction.ItemProductionID);
                row.CreateCell(1).SetCellValue(itemProduction.DateStart.ToString("dd/MM/yyyy"));
                row.CreateCell(2).SetCellValue(itemProduction.Person);
                // Quantity and Cost are cast to double so they are written as numeric cells. The
                // date is written as dd/MM/yyyy text.
                row.CreateCell(3).SetCellValue((double)itemProduction.Quantity);
                row.CreateCell(4).SetCellValue((double)itemProduction.Cost);
            }

            // Pads the sheet with blank-cell rows up to row index 20. For example, 3 productions
            // fill rows 1 to 3, and rows 4 to 20 are added empty; with 20 or more productions, no
            // padding is added.
            while (rowsCount < 20)
            {
                rowsCount++;
                row = sheet.CreateRow(rowsCount);
                row.CreateCell(0).SetCellValue(" ");
                row.CreateCell(1).SetCellValue(" ");
            }

            // Auto-sizing runs after every row is written so the column widths account for all the
            // content.
            for (int i = 0; i < columns.Count; i++)
            {
                sheet.AutoSizeColumn(i);
            }

            Byte[] buffer;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                workbook.Write(memoryStream);
                buffer = memoryStream.ToArray();
            }

            return buffer;
        }

        public List<Item> ProductionPendingList()
        {
            return new ItemProductionDataAccess(installAttributes, logger).ProductionPendingList();
        }

        /// <summary>
        /// Builds an unsaved output movement for the components consumed by the production. The
        /// production's ItemProductionItems and each item's ItemCompositeList must be non-null, or
        /// ForEach throws.
        /// </summary>
        public StockMovement CreateCompositionStockMovement(ItemProduction itemProduction)
        {
            StockMovement compositionStockMovement = new StockMovement();
            compositionStockMovement.StockMovementItemList = new List<StockMovementItem>();
            compositionStockMovement.StockMovementTypeID = (int)StockMovementTypeEnum.Saida;
            compositionStockMovement.MovementDate = itemProduction.DateStart;
            // The chained assignment sets -1 on both the new movement and the production's own
            // StockMovement, so the production's movement is changed as a side effect.
            compositionStockMovement.InputOutputFactor = itemProduction.StockMovement.InputOutputFactor = -1;

            // Because the factor is now -1, this copies StockLocationOriginID, so components are
            // taken from the production's origin location.
            this.SetLocationStock(itemProduction);
            compositionStockMovement.StockLocationOriginID = itemProduction.StockLocationOriginID;

            itemProduction.ItemProductionItems.ForEach((item) =>
            {
                item.Item.ItemCompositeList.ForEach((composite) =>
                {
                    var compositeUnitQuantity = 1;
                    var compositeStockMovementItem = new StockMovementItem();
                    compositeStockMovementItem.ItemID = composite.Item.ItemID;
                    compositeStockMovementItem.ItemName = composite.Item.Name;
                    compositeStockMovementItem.Item = composite.Item;
                    compositeStockMovementItem.Item.ItemUnitID = composite.Item.ItemUnitID;
                    compositeStockMovementItem.ItemUnitID = composite.ItemUnitID;
                    // The component quantity scales with the quantity produced: a composite
                    // quantity of 2 and a production quantity of 5 give an Amount of 10.
                    compositeStockMovementItem.Amount = composite.Quantity * item.Quantity;

                    compositeStockMovementItem.Item.FragmentationQuantity = composite.Item.FragmentationQuantity;
                    // When the composite is measured in the item's own unit, the full cost is
                    // used. Otherwise the cost is split by FragmentationQuantity: a cost of 12
                    // with a fragmentation of 6 gives 2 per fraction.
                    compositeStockMovementItem.ItemValue = composite.Item.Cost / (composite.ItemUnitID == composite.Item.ItemUnitID ? compositeUnitQuantity : composite.Item.FragmentationQuantity);

                    compositionStockMovement.StockMovementItemList.Add(compositeStockMovementItem);
                });
            });

            return compositionStockMovement;
        }

        public void Cancel(int itemProductionID)
        {
            new ItemProductionDataAccess(installAttributes, logger).Cancel(itemProductionID);
        }

        public int QuantityPendingProductionGet()
        {
            return new ItemProductionDataAccess(installAttributes, logger).QuantityPendingProductionGet();
        }
    }
}
