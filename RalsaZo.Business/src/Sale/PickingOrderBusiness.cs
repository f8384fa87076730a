/*
 * Runs the picking-order ("ordem de expedição") workflow that turns sale orders into stock moves,
 * invoices, labels and carrier files. The list methods group pending sale orders into batches, and
 * GetPickingOrder attaches per-location stock to each item. UpdateItemAmountPicked moves picked
 * stock into the "Expedição" location, saves the picked amounts and calls
 * PickingOrderInvoiceIssuer, which queues a background job. ProcessUserQueue then runs
 * PickingOrderInvoiceIssuerSerial and mails about sale orders left without invoices. FillHTMLs
 * stores each issued invoice's DANFE and label HTML, which PdfPickingOrder later zips as PDFs; the
 * only shared state is the injected installAttributes and logger.
 */
using RalsaZo.Business.Carrier;
using RalsaZo.Business.Carrier.Correios;
using RalsaZo.Business.Carrier.FlashCourier;
using RalsaZo.Business.Carrier.Loggi;
using RalsaZo.Business.Carrier.Mandae;
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Fiscal;
using RalsaZo.Business.Queue;
using RalsaZo.Business.Security;
using RalsaZo.Business.Stock;
using RalsaZo.DataAccess.Person;
using RalsaZo.DataAccess.Sale;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Carrier;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.RalsaZoQueue;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Person;
using RalsaZo.Models.Queue;
using RalsaZo.Models.Sale;
using RalsaZo.Models.Stock;
using RalsaZo.Utils;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace RalsaZo.Business.Sale
{
    /// <summary>
    /// Every public method builds new business and data-access objects from the two fields below,
    /// so an instance can be reused across calls and keeps no per-call state.
    /// </summary>
    public class PickingOrderBusiness
    {
        /// <summary>
        /// Passed unchanged to every business and data-access object created here. Some steps in
        /// PrintDeliveryAddressLabel swap it for another install's attributes.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        /// <summary>
        /// Passed to every collaborator and used directly for progress and error messages. Most
        /// messages repeat the picking order id in their text.
        /// </summary>
        private readonly ILogger logger;

        /// <summary>
        /// Both dependencies are only stored here; nothing is loaded until a method is called.
        /// </summary>
        public PickingOrderBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Item1 holds the requested page of picking orders and Item2 the pending item data, both
        /// passed through from the data access. Listing orders that are in invoice issuance also
        /// tries to fill their invoice and label HTML. This means paging through them can persist
        /// HTML for invoices issued since the last call.
        /// </summary>
        public Tuple<PagedList<PickingOrder>, List<PickingOrderPendingItemData>> GetPagedList(int page = 1, int pageSize = 20, string searchTerm = null, int? pickingOrderIdFilter = null, int? pickingOrderStatusFilter = null, DateTime? pickingDateFrom = null, DateTime? pickingDateTo = null, DateTime? saleOrderIssueDateFrom = null, DateTime? saleOrderIssueDateTo = null, DateTime? saleOrderBillingDateFrom = null, DateTime? saleOrderBillingDateTo = null, DateTime? saleOrderDeliveryDateFrom = null, DateTime? saleOrderDeliveryDateTo = null, string carrierName = null, string siteName = null)
        {
            var pickingOrderDataAccess = new PickingOrderDataAccess(installAttributes, logger);
            var pickingOrderPagedList = pickingOrderDataAccess.GetPagedList(page, pageSize, searchTerm, pickingOrderIdFilter, pickingOrderStatusFilter, pickingDateFrom, pickingDateTo, saleOrderIssueDateFrom, saleOrderIssueDateTo, saleOrderBillingDateFrom, saleOrderBillingDateTo, saleOrderDeliveryDateFrom, saleOrderDeliveryDateTo, carrierName, siteName);
            // A null filter compares unequal to the enum value, so HTML filling runs only when the
            // caller explicitly asks for the ProcessingIssueInvoice status.
            if (pickingOrderStatusFilter == (int)PickingOrderStatusEnum.ProcessingIssueInvoice)
            {
                foreach (var pickingOrder in pickingOrderPagedList.Item1.Items) 
                {
                    // An order whose sale orders are all marked available already has its HTML
                    // stored, so it skips the per-sale-order invoice lookups.
                    if (pickingOrder.PickingOrderSaleOrderList.Where(x => !(x.IsAvailable)).Count() > 0)
                    {                        
                        FillHTMLs(pickingOrder);
                    }
                }
            }

            return pickingOrderPagedList;
        }

        /// <summary>
        /// The data access returns one entry per batch, holding comma-separated sale order ids and
        /// item codes, plus flat lists of sale order and item data. This method rebuilds each batch
        /// with its own sale orders and with item amounts summed over only that batch.
        /// </summary>
        public List<PickingOrderPendingList> GetPendingList(string searchTerm = null, int? saleOrderIdFilter = null, string clientName = null, string productName = null, string siteName = null, DateTime? issueDateFrom = null, DateTime? issueDateTo = null)
        {
            var pickingOrderDataAccess = new PickingOrderDataAccess(installAttributes, logger);

            var pickingOrderPendingList = pickingOrderDataAccess.GetPendingList(searchTerm, saleOrderIdFilter, clientName, productName, siteName, issueDateFrom, issueDateTo);

            var newList = new List<PickingOrderPendingList>();
            // BatchId is only a 1-based position in this result, so the first group is 1, the
            // second 2 and so on. It is not stored and can change between calls.
            var batchId = 0;
            foreach (var pickingOrderPendingIdList in pickingOrderPendingList.PickingOrderPendingIdList)
            {
                batchId++;
                var pickingOrderPendingListData = new PickingOrderPendingList { BatchId = batchId, PickingOrderPendingItemData = new List<PickingOrderPendingItemData>(), PickingOrderPendingSaleOrderData = new List<PickingOrderPendingSaleOrderData>() };

                // Ids are parsed with int.Parse, so the list must hold plain integers separated by
                // commas with no empty parts. An empty string or a trailing comma throws
                // FormatException.
                foreach (var saleOrderId in pickingOrderPendingIdList.SaleOrderIdList.Split(',').ToList())
                {
                    // Sale order data is looked up in the flat list by id, so the batch's sale
                    // orders follow the order of the id string.
                    pickingOrderPendingListData.PickingOrderPendingSaleOrderData.Add(pickingOrderPendingList.PickingOrderPendingSaleOrderData.FirstOrDefault(aa => aa.SaleOrderId == int.Parse(saleOrderId)));
                }

                // All items of the batch's sale orders are flattened once so that each item code
                // below can be summed across orders.
                var pickingOrderPendingSaleOrderItemList = pickingOrderPendingListData.PickingOrderPendingSaleOrderData.SelectMany(aa => aa.SaleOrderItemList).ToList();

                foreach (var itemId in pickingOrderPendingIdList.ItemIdList.Split(',').ToList())
                {
                    var itemData = pickingOrderPendingList.PickingOrderPendingItemData.FirstOrDefault(aa => aa.Item == itemId);
                    // Description fields come from the flat item data, and the amount is summed
                    // only over this batch's orders. For example, order 10 with item "A" amount 2
                    // and order 11 with "A" amount 3 give one entry for "A" with ItemAmount 5.
                    pickingOrderPendingListData.PickingOrderPendingItemData.Add(new PickingOrderPendingItemData { Item = itemData.Item, ItemDescription = itemData.ItemDescription, ItemAmount = pickingOrderPendingSaleOrderItemList.Where(aa => aa.Item == itemData.Item).Sum(aa => aa.ItemAmount) });
                }

                newList.Add(pickingOrderPendingListData);
            }

            return newList;
        }


        /// <summary>
        /// Inserts all given picking orders in one data-access call and returns a user-facing
        /// message listing their ids.
        /// </summary>
        public string InsertPickingOrderList(List<PickingOrder> pickingOrderList)
        {
            var pickingOrderDataAccess = new PickingOrderDataAccess(installAttributes, logger);
            pickingOrderDataAccess.PickingOrderListInsert(pickingOrderList);
            // The ids are read after the insert, so the message shows whatever PickingOrderId each
            // object holds once PickingOrderListInsert returns, joined by ", ".
            var returnMessage = "Ordem de expedição gerada: " + string.Join(", ", pickingOrderList.Select(aa => aa.PickingOrderId).ToArray()) + ".";

            return returnMessage;
        }

        /// <summary>
        /// Loads a picking order and replaces each item's stock list with the places it can
        /// currently be picked from. Each item is checked against every listed location: positioned
        /// locations give one entry per position holding a positive amount, and others give one
        /// entry with the location's available stock when positive. FillHTMLs runs last, so loading
        /// an order in invoice issuance can also persist HTML.
        /// </summary>
        public PickingOrder GetPickingOrder(int pickingOrderId)
        {
            var pickingOrderDataAccess = new PickingOrderDataAccess(installAttributes, logger);
            var pickingOrder = pickingOrderDataAccess.GetPickingOrder(pickingOrderId);

            var stockLocationBusiness = new StockLocationBusiness(installAttributes, logger);
            var stockRoomBusiness = new StockRoomBusiness(installAttributes, logger);

            // The location named "Expedição" is the destination UpdateItemAmountPicked moves
            // picked stock into, and it is dropped from this first list so it is not offered as a
            // source from it.
            var stockLocationList = stockLocationBusiness.List(1, true, false).ToList().Where(aa => aa.Name != "Expedição").ToList();
            // A second list, requested with the last flag set to true, is appended. Both lists
            // feed the same per-item loop below.
            stockLocationList.AddRange(stockLocationBusiness.List(1, true, true));

            foreach (var pickingOrderItem in pickingOrder.PickingOrderItemList)
            {
                // Any stock list that came from the data access is discarded and rebuilt from live
                // stock here.
                pickingOrderItem.PickingOrderItemStockList = new List<PickingOrderItemStock>();
                foreach (var stockLocation in stockLocationList)
                {
                    // For positioned locations each position is a separate pick source. Its
                    // StockPositionId lets the stock movement record the exact position later.
                    if (stockLocation.UsePosition)
                    {
                        var stockPositionItemAmountList = stockLocationBusiness.GetStockPositionItemAmount(stockLocation.StockLocationID, pickingOrderItem.ItemId, pickingOrderItem.ItemGridId).Where(aa => aa.Amount > 0).ToList();
                        foreach (var stockPositionItemAmount in stockPositionItemAmountList)
                        {
                            pickingOrderItem.PickingOrderItemStockList.Add(new PickingOrderItemStock
                            {
                                StockLocationId = stockPositionItemAmount.StockLocationID,
                                StockPositionId = stockPositionItemAmount.StockPositionID,
                                ItemID = stockPositionItemAmount.ItemID,
                                Code = stockPositionItemAmount.Code,
                                Amount = stockPositionItemAmount.Amount,
                            });
                        }
                    }
                    else
                    {
                        // For unpositioned locations one entry stands for the whole location. Code
                        // is set to the location's name, and StockPositionId stays null, which
                        // UpdateItemAmountPicked uses to decide whether Code is a position code.
                        var itemAvailableStockByLocation = stockRoomBusiness.GetItemAvailableStockByLocation(pickingOrderItem.ItemId, pickingOrderItem.ItemGridId, stockLocation.StockLocationID);
                        if (itemAvailableStockByLocation > 0)
                        {
                            pickingOrderItem.PickingOrderItemStockList.Add(new PickingOrderItemStock
                            {
                                StockLocationId = stockLocation.StockLocationID,
                                ItemID = pickingOrderItem.ItemId,
                                Code = stockLocation.Name,
                                Amount = itemAvailableStockByLocation,
                            });
                        }
                    }
                }
            }

            // Runs after the stock lists are built. It does nothing unless the order is in
            // ProcessingIssueInvoice status.
            FillHTMLs(pickingOrder);

            return pickingOrder;
        }

        /// <summary>
        /// Records what was picked: for each source location with picked amounts, one stock
        /// movement goes from that location into the "Expedição" location. Each item's
        /// ItemAmountPicked is raised by the picked amounts and saved, and then the order is passed
        /// to PickingOrderInvoiceIssuer. The list must be non-empty and belong to one picking
        /// order, because the id and the user are read from its first element.
        /// </summary>
        public PickingOrder UpdateItemAmountPicked(List<PickingOrderItem> pickingOrderItemList)
        {
            // An empty list makes FirstOrDefault return null, and this line then throws
            // NullReferenceException before any stock moves.
            var pickingOrderId = pickingOrderItemList.FirstOrDefault().PickingOrderId;

            var currentMethodBase = MethodBase.GetCurrentMethod();
            var message = $"Ordem de expedição {pickingOrderId} - Transferência de estoque";
            logger.WriteMessage($"{message}", null, currentMethodBase);
            var details = "";

            var stockLocationBusiness = new StockLocationBusiness(installAttributes, logger);
            // Searches for the "Expedição" location with a page size of 1 and takes the first
            // match, if any.
            var pickupSection = stockLocationBusiness.GetPagedList(1, 1, "Expedição", 1, true, false);
            int? pickupSectionId = pickupSection?.Items?.FirstOrDefault()?.StockLocationID;
            // When no such location exists it is created as an active system location with storage
            // type 1. Every picked quantity needs a destination.
            if (!pickupSectionId.HasValue)
            {
                StockLocation sl = new StockLocation
                {
                    Name = "Expedição",
                    StorageTypeID = 1,
                    Active = true,
                    System = true,
                };
                stockLocationBusiness.Save(sl);
                // The new location's id is read from the object after Save, and this value becomes
                // StockLocationDestinationID for every movement below.
                pickupSectionId = sl.StockLocationID;
            }


            string comments = $"Transferência de estoque efetuada via separação da ordem de expedição {pickingOrderId}";
            var stockMovementBusiness = new StockMovementBusiness(installAttributes, logger);
            // Only entries with AmountPicked > 0 are grouped, so a location with nothing picked
            // creates no movement. Grouping by source location yields one StockMovement per
            // location. For example, 2 units picked from location 5 and 3 units from location 7
            // give two movements.
            var groupList = pickingOrderItemList.SelectMany(aa => aa.PickingOrderItemStockList).Where(aa => aa.AmountPicked > 0).GroupBy(aa => aa.StockLocationId).ToList();
            foreach (var group in groupList)
            {
                var stockMovementItemList = new List<StockMovementItem>();
                var stockLocationOriginId = group.Key;

                foreach (var pickingOrderItem in pickingOrderItemList)
                {
                    // Within one source-location group, each item adds only its own positive picks
                    // from that location. One movement can therefore carry several items, and one
                    // item can appear in several movements.
                    foreach (var pickingOrderItemStock in pickingOrderItem.PickingOrderItemStockList.Where(aa => aa.StockLocationId == stockLocationOriginId).ToList().Where(aa => aa.AmountPicked > 0))
                    {
                        // The picked amount is added to the value ItemAmountPicked already holds,
                        // not assigned. With the example above, an item starting at 0 ends at 5
                        // after both groups are processed.
                        pickingOrderItem.ItemAmountPicked += pickingOrderItemStock.AmountPicked;

                        stockMovementItemList.Add(new StockMovementItem
                        {
                            ItemID = pickingOrderItem.ItemId,
                            ItemGridID = pickingOrderItem.ItemGridId ?? 0,
                            ItemName = pickingOrderItem.ItemData,
                            Amount = pickingOrderItemStock.AmountPicked,
                            ItemValue = 0,
                            AditionalInformation = comments,
                            StockPositionID = pickingOrderItemStock.StockPositionId,
                            StockPositionCode = pickingOrderItemStock.StockPositionId.HasValue ? pickingOrderItemStock.Code : null,
                        });
                    }
                }

                // The movement is typed as an outgoing movement (Saida) while naming both an
                // origin and a destination location, and it is dated with local time.
                var stockMovement = new StockMovement()
                {
                    MovementDate = DateTime.Now,
                    StockMovementTypeID = (int)StockMovementTypeEnum.Saida, // Saída
                    StockLocationOriginID = stockLocationOriginId,
                    StockLocationDestinationID = pickupSectionId,
                    AditionalInformation = comments,
                    StockMovementItemList = stockMovementItemList
                };
                // The details text lists each line as "amount name (itemId - gridId)", separated
                // by " | ". It is logged before and after the save.
                details = $"Estoque origem: {stockLocationOriginId} - " + $"Estoque destino: {pickupSectionId} - " + $"Produtos: " + $"{string.Join(" | ", stockMovementItemList.Select(item => $"{item.Amount} {item.ItemName} ({item.ItemID} - {item.ItemGridID})").ToArray())}";
                logger.WriteMessage($"{message}", $"{details}", currentMethodBase);

                // Each group is saved on its own, with nothing shown here that rolls back across
                // groups. If a later Save throws, the movements already saved stay, and the picked
                // amounts below are not updated.
                stockMovementBusiness.Save(stockMovement, StockMovementOriginTypeEnum.PickingOrder);

                logger.WriteMessage($"{message}", $"Transferência realizada com sucesso: {stockMovement.StockMovementID} - {details}", currentMethodBase);
            }

            message = $"Ordem de expedição {pickingOrderId} - Atualizar quantidade separada";
            details = $"{string.Join(" | ", pickingOrderItemList.Select(item => $"{item.ItemAmountPicked} de {item.ItemAmountRequested} ({item.ItemId} - {item.ItemGridId ?? 0})").ToArray())}";
            logger.WriteMessage($"{message}", $"{details}", currentMethodBase);

            var pickingOrderDataAccess = new PickingOrderDataAccess(installAttributes, logger);
            // Picked amounts are saved only after all stock movements succeed, using the totals
            // accumulated in the loop above.
            pickingOrderDataAccess.UpdateItemAmountPicked(pickingOrderItemList);

            logger.WriteMessage($"{message}", $"Atualização de separação realizada com sucesso - {details}", currentMethodBase);

            // UserId must be set on the first item; .Value throws InvalidOperationException when
            // it is null.
            var userId = pickingOrderItemList.FirstOrDefault().UserId.Value;
            var pickingOrder = PickingOrderInvoiceIssuer(pickingOrderId, userId);
            
            return pickingOrder;
        }

        /// <summary>
        /// Reloads the order and acts on its status. Separated or ReProcessSeparate puts a
        /// background invoice-issuing job on the queue and sets the status to Separated.
        /// SepareteProblem throws a message for the user, and any other status returns the order
        /// unchanged.
        /// </summary>
        public PickingOrder PickingOrderInvoiceIssuer(int pickingOrderId, int userId)
        {
            var currentMethodBase = MethodBase.GetCurrentMethod();

            // The order is reloaded instead of taken from the caller, so the status set by the
            // data layer after picking decides the branch.
            var pickingOrder = GetPickingOrder(pickingOrderId);

            // ReProcessSeparate is accepted here so that an order can be queued again; after a
            // successful enqueue it is set back to Separated.
            if (pickingOrder.PickingOrderStatusId == PickingOrderStatusEnum.Separated || pickingOrder.PickingOrderStatusId == PickingOrderStatusEnum.ReProcessSeparate)
            {
                var message = $"Ordem de expedição {pickingOrderId} - Criar fila para processamento de Expedição";
                logger.WriteMessage($"{message}", null, currentMethodBase);
                try
                {
                    // The queue payload names the picking order as the source. ProcessUserQueue
                    // later reads it back and checks that Source is PickingOrder before issuing
                    // invoices.
                    var userQueueSourceData = new UserQueueSourceData() { QueueProcessTypeEnum = QueueBackgroundProcessTypeEnum.PickingOrderInvoiceIssuer, QueueOperationEnum = QueueOperationTypes.PickingOrder_InvoiceIssuer, Source = UserQueueSourceEnum.PickingOrder, SourceId = pickingOrderId, SourceDescription = "Processamento automático de Expedição" };
                    var userQueueSourceDataJson = userQueueSourceData.Serialize(false, false, false);
                    // The source data is serialized first and then placed as a JSON string inside
                    // the request, which is serialized again. The request JSON therefore holds
                    // nested JSON text.
                    var queueRequestJson = new QueueBackgroundProcessRequest { BackgroundProcessType = userQueueSourceData.QueueProcessTypeEnum, BackgroundProcessRequestJson = userQueueSourceDataJson }.Serialize(false, false, false);
                    var operationTicket = new QueueBusiness(installAttributes, logger).Enqueue
                        (
                            operation: userQueueSourceData.QueueOperationEnum,
                            clientId: installAttributes.ClientId,
                            queueRequestJson: queueRequestJson,
                            userId: userId

                        );
                    // The status update runs only after Enqueue returns without throwing, so a
                    // failed enqueue leaves the status unchanged.
                    UpdatePickingOrderStatus(pickingOrderId, PickingOrderStatusEnum.Separated);

                    logger.WriteMessage($"{message}", $"Criada para processamento de Expedição [{operationTicket}] - Pedido {pickingOrderId} - Request [{queueRequestJson}]", currentMethodBase);
                }
                catch (Exception ex)
                {
                    // Only the message text is carried into the new exception. The original
                    // exception, with its stack, goes only to the log.
                    var errorMessage = $"Erro ao criar fila - " + ex.Message;
                    logger.WriteError(ex, errorMessage, $"{message}", MethodBase.GetCurrentMethod());
                    throw new Exception(errorMessage);
                }
            }
            else if (pickingOrder.PickingOrderStatusId == PickingOrderStatusEnum.SepareteProblem)
            {
                // A partial pick keeps the stock transfer already saved but is not queued. The
                // exception message contains "<br />" because it is shown as HTML.
                throw new Exception("A transferência de estoque foi efetuada com sucesso.<br />Por se tratar de parcial, a emissão das NFs dos pedidos NÃO serão processadas automaticamente.");
            }

            // For statuses other than the three handled above, the order is returned as loaded,
            // with nothing queued and no exception.
            return pickingOrder;
        }

        /// <summary>
        /// Builds a spreadsheet of picking orders, with one summary row per order sorted by status
        /// and then by creation date. When pickingOrderId is given, a detail block for that order's
        /// sale orders follows each summary row. Otherwise a totals row is added at the end. The
        /// result is the workbook's bytes.
        /// </summary>
        public byte[] Export(DownloadFileInfo downloadFileInfo, int? pickingOrderStatusId, int? pickingOrderId)
        {
            // The legacy .xls format (HSSFWorkbook) is used unless the requested file type is
            // Xlsx, in which case XSSFWorkbook writes the OOXML format.
            IWorkbook wb = new HSSFWorkbook();
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                wb = new XSSFWorkbook();
            }

            var sh = wb.CreateSheet("Expedição");
            var rowIndex = 0;
            var row = sh.CreateRow(rowIndex);

            ICell cell;

            var boldFont = wb.CreateFont();
            boldFont.FontHeightInPoints = 12;
            boldFont.FontName = "Arial";
            boldFont.IsBold = true;

            var fgYellow = wb.CreateCellStyle();
            fgYellow.FillForegroundColor = IndexedColors.Grey25Percent.Index;
            fgYellow.FillPattern = FillPattern.SolidForeground;
            fgYellow.Alignment = HorizontalAlignment.Center;
            fgYellow.SetFont(boldFont);

            var fgGreen = wb.CreateCellStyle();
            fgGreen.FillForegroundColor = IndexedColors.LightGreen.Index;
            fgGreen.FillPattern = FillPattern.SolidForeground;
            fgGreen.Alignment = HorizontalAlignment.Right;
            fgGreen.SetFont(boldFont);

            // Widths are in characters and are converted to NPOI's units at the end. The date
            // column is wider for a single-order export because column 1 then also holds the
            // three-line "Datas" text.
            var columnList = new List<ExportColumnInfo> {
                new ExportColumnInfo() {Name = "Id", Width = 10},
                new ExportColumnInfo() {Name = "Data geração", Width = pickingOrderId.HasValue ? 30 : 20},
                new ExportColumnInfo() {Name = "Produtos", Width = 80},
                new ExportColumnInfo() {Name = "Qtde produtos", Width = 20},
                new ExportColumnInfo() {Name = "Qtde pedidos", Width = 20},
                new ExportColumnInfo() {Name = "Status", Width = 25},
            };

            //header
            for (var i = 0; i < columnList.Count; i++)
            {
                cell = row.CreateCell(i);
                cell.SetCellValue(columnList[i].Name);
                cell.CellStyle = fgYellow;
            }

            var dataAccess = new SaleOrderDataAccess(installAttributes, logger);

            var pickingOrderList = new List<PickingOrder>();
            // Requests pages of 20 until an empty page is returned. A filter matching 45 orders
            // takes four calls: 20, 20, 5 and then 0. Each call goes through GetPagedList, so a
            // ProcessingIssueInvoice filter can also persist invoice HTML during the export.
            for (var page = 1; true; page++)
            {
                var pickingOrderPaginatedList = GetPagedList(page: page, pageSize: 20, pickingOrderIdFilter: pickingOrderId, pickingOrderStatusFilter: pickingOrderStatusId).Item1?.Items;
                // An empty page ends the loop; the loop has no other exit.
                if (pickingOrderPaginatedList.Count == 0)
                    break;

                pickingOrderList.AddRange(pickingOrderPaginatedList);
            }

            // Maps each status that occurs to its DescriptionAttribute text, or to the enum member
            // name when the member has no description. Rows read this map by key.
            var statusDictionary = new Dictionary<PickingOrderStatusEnum, string>();
            foreach (PickingOrderStatusEnum oEnum in pickingOrderList.Select(aa => aa.PickingOrderStatusId).Distinct())
            {
                // Reflection reads the attribute from the enum field whose name matches the value.
                DescriptionAttribute[] attributes = (DescriptionAttribute[])(oEnum.GetType().GetField(oEnum.ToString())).GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (attributes.Length > 0)
                {
                    statusDictionary.Add(oEnum, attributes[0].Description);
                }
                else
                {
                    statusDictionary.Add(oEnum, oEnum.ToString());
                }
            }

            var validcount = 0;
            // Rows are sorted by status and then creation date in memory, after all pages are
            // loaded, so the page order from the data access does not matter.
            foreach (var pickingOrder in pickingOrderList.OrderBy(aa => aa.PickingOrderStatusId).ThenBy(aa => aa.CreationDate))
            {
                rowIndex++;
                row = sh.CreateRow(rowIndex);

                var columnIndex = 0;
                row.CreateCell(columnIndex++).SetCellValue(pickingOrder.PickingOrderId);
                row.CreateCell(columnIndex++).SetCellValue(pickingOrder.CreationDate?.ToString("dd/MM/yyyy HH:mm:ss"));
                row.CreateCell(columnIndex++).SetCellValue(string.Join(Environment.NewLine, pickingOrder.PickingOrderItemList.Select(aa => $"{(int)aa.ItemAmountRequested} {aa.ItemData}").ToArray()));
                row.CreateCell(columnIndex++).SetCellValue((int)pickingOrder.PickingOrderItemList.Sum(aa => aa.ItemAmountRequested));
                row.CreateCell(columnIndex++).SetCellValue(pickingOrder.PickingOrderSaleOrderList.Count);
                row.CreateCell(columnIndex++).SetCellValue(statusDictionary[pickingOrder.PickingOrderStatusId]);

                // Row height is in twips (1/20 point) and scales with the number of lines in the
                // products cell. Three items give 3 × 250 = 750, one item gives 300 and no items
                // give 0. Above 131 items the value passes the short range, and Convert.ToInt16
                // throws OverflowException.
                row.Height = Convert.ToInt16(pickingOrder.PickingOrderItemList.Count() > 1 ? (pickingOrder.PickingOrderItemList.Count() * 250) : (pickingOrder.PickingOrderItemList.Count() * 300));


                validcount++;
                // The detail block is written only for a single-order export. It adds an empty
                // spacer row, a title row merged across all six columns, a sub-header and one row
                // per sale order.
                if (pickingOrderId.HasValue)
                {
                    rowIndex++;
                    row = sh.CreateRow(rowIndex);

                    rowIndex++;
                    row = sh.CreateRow(rowIndex);
                    cell = row.CreateCell(0);
                    row.Height = 400;
                    cell.SetCellValue("DADOS DOS PEDIDOS");
                    cell.CellStyle = fgYellow;
                    // Merges columns 0 to columnList.Count - 1, which is 0 to 5 with six columns,
                    // so the title spans the full sheet width.
                    sh.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(rowIndex, rowIndex, 0, columnList.Count - 1));

                    rowIndex++;
                    row = sh.CreateRow(rowIndex);
                    columnIndex = 0;
                    cell = row.CreateCell(columnIndex++);
                    cell.SetCellValue("Id");
                    cell.CellStyle = fgYellow;

                    cell = row.CreateCell(columnIndex++);
                    cell.SetCellValue("Datas");
                    cell.CellStyle = fgYellow;

                    cell = row.CreateCell(columnIndex++);
                    cell.SetCellValue("Produtos");
                    cell.CellStyle = fgYellow;
                    // columnIndex is already 3 here, so the merge covers columns 3 to 5. The
                    // "Cliente" cell created next sits in column 3 and spans the rest of the row,
                    // while "Produtos" stays alone in column 2.
                    sh.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(rowIndex, rowIndex, columnIndex, columnList.Count - 1));

                    cell = row.CreateCell(columnIndex++);
                    cell.SetCellValue("Cliente");
                    cell.CellStyle = fgYellow;


                    foreach (var pickingOrderSaleOrder in pickingOrder.PickingOrderSaleOrderList)
                    {
                        // Each sale order is loaded separately through SaleOrderDataAccess to get
                        // its dates, items and client.
                        var saleOrder = dataAccess.Get(pickingOrderSaleOrder.SaleOrderId);

                        rowIndex++;
                        row = sh.CreateRow(rowIndex);

                        columnIndex = 0;
                        // A missing billing or delivery date gives an empty text after its label,
                        // because the null-conditional ToString yields null and concatenation
                        // treats null as empty.
                        var infos = "Emitido em: " + saleOrder.IssueDate.ToString("dd/MM/yyyy HH:mm:ss") + " " + Environment.NewLine +
                                    "Faturado em: " + saleOrder.BillingDate?.ToString("dd/MM/yyyy HH:mm:ss") + " " + Environment.NewLine +
                                    "Entrega para: " + saleOrder.DeliveryDate?.ToString("dd/MM/yyyy HH:mm:ss");

                        row.CreateCell(columnIndex++).SetCellValue(saleOrder.SaleOrderID);
                        row.CreateCell(columnIndex++).SetCellValue(infos);
                        row.CreateCell(columnIndex++).SetCellValue(string.Join(Environment.NewLine, saleOrder.Items.Select(aa => $"{(int)aa.Amount} {aa.ItemUnit.Code} x {aa.Name}").ToArray()));
                        // As in the sub-header, columns 3 to 5 are merged for the client name
                        // written next; the products list stays in column 2.
                        sh.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(rowIndex, rowIndex, columnIndex, columnList.Count - 1));

                        row.CreateCell(columnIndex++).SetCellValue(saleOrder.Client.Name);

                       
                        // A fixed height of 750 twips fits the three-line dates text, however many
                        // products the order has.
                        row.Height = 750;
                    }

                    

                }
            }

            // The totals row appears only for the multi-order export. Its count equals the number
            // of summary rows written.
            if (!pickingOrderId.HasValue)
            {
                rowIndex++;
                row = sh.CreateRow(rowIndex);

                row.CreateCell(0).SetCellValue("");
                row.CreateCell(1).SetCellValue("");
                row.CreateCell(2).SetCellValue("");
                row.CreateCell(3).SetCellValue("");
                row.CreateCell(4).SetCellValue("Total de ordens de expedição");
                row.CreateCell(5).SetCellValue(validcount);



                // Only the cells created in this row are styled, so the totals row shows a green
                // band over columns 0 to 5.
                foreach (var rowCell in row.Cells)
                {
                    rowCell.CellStyle = fgGreen;
                }
            }


            // NPOI column widths are in 1/256 of a character, so a width of 80 becomes 20480.
            for (var i = 0; i < columnList.Count; i++)
            {
                sh.SetColumnWidth(i, columnList[i].Width * 256);
            }

            byte[] byteArray;
            // The whole workbook is written to memory and copied out, and the stream is disposed
            // before the bytes are returned.
            using (MemoryStream ms = new MemoryStream())
            {
                wb.Write(ms);
                byteArray = ms.ToArray();
            }




            return byteArray;
        }

        /// <summary>
        /// Pass-through to the data access. invoiceHtml is optional and is forwarded as null when
        /// omitted.
        /// </summary>
        public void UpdatePickingOrderStatus(int pickingOrderId, PickingOrderStatusEnum pickingOrderStatusId, string invoiceHtml = null)
        {
            var dataAccess = new PickingOrderDataAccess(installAttributes, logger);
            dataAccess.UpdatePickingOrderStatus(pickingOrderId, pickingOrderStatusId, invoiceHtml);
        }


        /// <summary>
        /// Builds the HTML shipping label for one sale order by filling the
        /// "SaleOrderDeliveryAddressLabel.html" template. Invoice number, series, date and barcode
        /// come from the order's first invoice, or from the first invoice issue summary when the
        /// order has no invoice list. Company data comes from the issuing company's install when it
        /// is one of the configured multiple invoice issuers. The Correios and Mandae carrier
        /// settings can replace the barcode and tracking text.
        /// </summary>
        public string PrintDeliveryAddressLabel(int saleOrderId)
        {
            dynamic expando = new ExpandoObject();

            string base64OrImageUrl = null;
            string trackingCode = null;
            string formattedInvoiceNumber;
            string invoiceNumberFmt;
            string invoiceSerie;
            DateTime invoiceIssueDate;
            string invoiceCompanyCnpj;
            var saleOrder = (new SaleOrderBusiness(installAttributes, logger)).Get(saleOrderId);
            // A null or empty InvoiceList makes the method fall back to the invoice issuer's
            // summary. That summary also supplies DanfeBarCode, which is used as the barcode when
            // it is not empty.
            if (saleOrder.InvoiceList == null || saleOrder.InvoiceList.Count <= 0)
            {
                // FirstOrDefault yields null when the sale order has no issue summary, and the
                // member reads on the next lines then throw NullReferenceException.
                var invoices = new Business.Fiscal.InvoiceIssuerBusiness(installAttributes, logger).GetInvoiceIssueSummaryList(InvoiceSourceEnum.SaleOrder, saleOrderId).FirstOrDefault();
                formattedInvoiceNumber = invoices.Danfe;
                long invoiceNumber = invoices.InvoiceNumber;
                invoiceNumberFmt = invoiceNumber.ToString();
                invoiceSerie = invoices.InvoiceSerie.ToString();
                invoiceIssueDate = invoices.IssueDate;
                base64OrImageUrl = invoices.DanfeBarCode;
                invoiceCompanyCnpj = invoices.CompanyCnpj;
            }
            else
            {
                // In this branch no barcode is taken from the invoice, so one is always generated
                // from the Danfe value below. A missing IssueDate falls back to the current time.
                var invoices = saleOrder.InvoiceList.FirstOrDefault();
                formattedInvoiceNumber = invoices.Danfe;
                var invoiceNumber = invoices.InvoiceNumber;
                invoiceNumberFmt = invoiceNumber.ToString();
                invoiceSerie = invoices.InvoiceSerie;
                invoiceIssueDate = invoices.IssueDate ?? DateTime.Now;
                invoiceCompanyCnpj = invoices.Company?.Cnpj;
            }

            // This generates a barcode image from the Danfe value whenever neither source supplied
            // one.
            if (string.IsNullOrEmpty(base64OrImageUrl))
            {
                base64OrImageUrl = BarcodeHelper.GetBase64Barcode(formattedInvoiceNumber);
            }

            // The default tracking text is "NF number/series - date". The issue date is formatted
            // as month-day-year, parsed back through DateUtils.BuildDateTimeParameter and written
            // as dd/MM/yyyy HH:mm:ss.
            trackingCode = "NF " + invoiceNumberFmt + "/" + invoiceSerie + " - " + Utils.DateUtils.BuildDateTimeParameter(invoiceIssueDate.ToString("MM-dd-yyyy HH:mm:ss")).Value.ToString("dd/MM/yyyy HH:mm:ss");
            var currentInstallAttributes = installAttributes;
            var carrierBusiness = new CarrierBusiness(installAttributes, logger);
            var carrierConfigurationValidation = carrierBusiness.ValidateCarrierExistence(saleOrderId);

            var installConfiguration = new CompanyConfigurationBusiness(installAttributes, logger).Get(1);
            // The issuing company is switched only when multiple issuers are configured and the
            // invoice carries a CNPJ. Otherwise the current install's company is used.
            if (installConfiguration.MultipleInvoiceIssuerList?.Count > 0 && !string.IsNullOrEmpty(invoiceCompanyCnpj))
            {
                // Both CNPJs are reduced to digits before comparing, so punctuation differences
                // such as "12.345/6" against "123456" still match.
                var invoiceIssuerCnpj = Regex.Replace(invoiceCompanyCnpj, "[^\\d]", string.Empty);
                var invoiceIssuerInstallId = installConfiguration.MultipleInvoiceIssuerList.FirstOrDefault(x => Regex.Replace(x.Cnpj, "[^\\d]", string.Empty) == invoiceIssuerCnpj)?.InstallID;
                // A null install id compares false against 0, so an unmatched CNPJ keeps the
                // current install.
                if (invoiceIssuerInstallId > 0)
                {
                    currentInstallAttributes = InstallAttributes.CreateFake((int)invoiceIssuerInstallId);
                }
            }
            // From here on, company data, the logo and the Mandae tracking id use the attributes
            // of the issuing install. The Correios lookup and the template keep the original
            // installAttributes.
            var company = new CompanyDataAccess(currentInstallAttributes, logger).GetFull();
            expando.company_logo = AmazonHelper.GetUrlCompanyLogo(currentInstallAttributes.ClientId);
            expando.company_ds_official_name_person = company.Name;
            expando.company_ds_alternative_name_person = company.AlternativeName;
            expando.company_ds_cnpj = "CNPJ " + company.CNPJ;

            // The default billing address is preferred, then the first address. The method throws
            // only when the company has no addresses at all.
            var address = company.Addresses.FirstOrDefault(aa => aa.IsDefaultBillingAddress);
            if (address == null)
                address = company.Addresses.FirstOrDefault();

            // The address is read before any carrier work, so a company without an address fails
            // the whole label.
            if (address == null)
                throw new Exception("Endereço da instalação não encontrado");

            expando.company_address = address.Address +
                                    (string.IsNullOrEmpty(address.Number) ? "" : ", " + address.Number) +
                                    (string.IsNullOrEmpty(address.Complement) ? "" : " - " + address.Complement) +
                                    (string.IsNullOrEmpty(address.Zipcode) ? "" : " - CEP: " + address.Zipcode) +
                                    (string.IsNullOrEmpty(address.City) ? "" : " - " + address.City) +
                                    (string.IsNullOrEmpty(address.State) ? "" : " - " + address.State);

            expando.company_phone = string.IsNullOrEmpty(company.Phone) ? "" : " Telefone: " + company.Phone;
            // For PartnersEnum.Correios a post tag is requested only when GetTrackingInfo returns
            // null for the sale order. A non-empty tag replaces both the barcode and the tracking
            // text.
            if (carrierConfigurationValidation.CarrierConfig?.PartnerId == (int)PartnersEnum.Correios)
            {
                // When tracking info already exists, postCode stays null and the NF-based barcode
                // and text are kept.
                var postCode = carrierBusiness.GetTrackingInfo(saleOrderId) == null ? new CorreiosBusiness(installAttributes, logger).GetPostTag(saleOrderId) : null;
                if (!string.IsNullOrEmpty(postCode))
                {
                    base64OrImageUrl = BarcodeHelper.GetBase64Barcode(postCode);
                    trackingCode = postCode;
                }
            }

            // For PartnersEnum.Mandae the tracking id always replaces the barcode and the tracking
            // text. It is requested with the invoice issue date and the sale order id.
            if (carrierConfigurationValidation.CarrierConfig?.PartnerId == (int)PartnersEnum.Mandae)
            {
                var mandaeTrackingId = new MandaeBusiness(currentInstallAttributes, logger).GetTrackingId(invoiceIssueDate, saleOrder.SaleOrderID);
                base64OrImageUrl = BarcodeHelper.GetBase64Barcode(mandaeTrackingId);
                trackingCode = mandaeTrackingId;
            }

            // The barcode string is embedded as a base64 data URI with the
            // "data:image/jpeg;base64," prefix, so the template needs no separate image file.
            expando.barcode_image = "data:image/jpeg;base64," + base64OrImageUrl;
            expando.barcode_information = trackingCode;
            expando.invoice_number = invoiceNumberFmt + "/" + invoiceSerie;
            expando.sale_order_id = saleOrder.SaleOrderID.ToString();
            // The recipient name falls back to the client's official name when none is set, and it
            // is upper-cased like the address below.
            expando.delivery_name = (string.IsNullOrEmpty(saleOrder.RecipientName) ? saleOrder.Client.OfficialName : saleOrder.RecipientName).ToUpper();
            expando.delivery_address = (saleOrder.DeliveryAddress.Address +
                                        (string.IsNullOrEmpty(saleOrder.DeliveryAddress.Number) ? "" : ", " + saleOrder.DeliveryAddress.Number) +
                                        (string.IsNullOrEmpty(saleOrder.DeliveryAddress.Complement) ? "" : " - " + saleOrder.DeliveryAddress.Complement) +
                                        (string.IsNullOrEmpty(saleOrder.DeliveryAddress.Zipcode) ? "" : " - CEP: " + saleOrder.DeliveryAddress.Zipcode) +
                                        (string.IsNullOrEmpty(saleOrder.DeliveryAddress.City) ? "" : " - " + saleOrder.DeliveryAddress.City) +
                                        (string.IsNullOrEmpty(saleOrder.DeliveryAddress.State) ? "" : " - " + saleOrder.DeliveryAddress.State)).ToUpper();

            expando.sale_order_issue = Utils.DateUtils.BuildDateTimeParameter(saleOrder.IssueDate.ToString("MM-dd-yyyy HH:mm:ss")).Value.ToString("dd/MM/yyyy HH:mm:ss");
            expando.current_date = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");

            // The template is chosen by the original install's SourceId, even when company data
            // came from another issuer's install.
            var htmlPageContent = Utils.Application.GetHtmlTemplate("SaleOrderDeliveryAddressLabel.html", installAttributes.SourceId);
            // Each expando property fills the placeholder written as its name in square brackets.
            // For example, sale_order_id replaces "[sale_order_id]". Placeholders with no matching
            // property are left as they are.
            foreach (var prop in expando)
            {
                // Values are HTML-encoded before insertion, so text such as an address containing
                // "<" or "&" appears literally in the label. Each value is cast to string.
                htmlPageContent = htmlPageContent.Replace("[" + prop.Key + "]", System.Net.WebUtility.HtmlEncode((string)prop.Value));
            }

            return htmlPageContent;
        }

        /// <summary>
        /// For each sale order of the picking order, this adds a B2C pickup queue entry, checks
        /// that an integrated carrier exists and inserts a carrier pickup user queue. A failure on
        /// one sale order is logged and collected without stopping the others. The collected
        /// messages are then thrown together as one exception.
        /// </summary>
        public void RequestPickupOrder(int pickingOrderId)
        {
            var message = $"Requisitar coleta da ordem de expedição [{pickingOrderId}]";
            var currentMethodBase = MethodBase.GetCurrentMethod();
            logger.WriteMessage($"{message}", null, currentMethodBase);

            // Starts as null; appending a message to null with += yields just that message, so no
            // null check is needed.
            string returnMessageErro = null;
            try
            {
                var installConfigurationBusiness = new InstallSummaryInfoBusiness(installAttributes, logger);
                var installConfig = installConfigurationBusiness.Get(false);
                
                var dataAccessSaleOrder = new SaleOrderBusiness(installAttributes, logger);
                var carrierBusiness = new CarrierBusiness(installAttributes, logger);
                var userQueueBusiness = new UserQueueBusiness(installAttributes, logger);
                // GetPickingOrder also rebuilds stock lists and may fill HTML before the sale
                // orders are read.
                foreach (var pickingOrderSaleOrder in GetPickingOrder(pickingOrderId).PickingOrderSaleOrderList)
                {
                    try
                    {
                        // The B2C pickup queue entry is added before the carrier check. A sale
                        // order without a configured carrier still gets this entry before its
                        // error is recorded.
                        dataAccessSaleOrder.InsertQueueToB2C(installConfig, pickingOrderSaleOrder.SaleOrderId, UserQueueSourceEnum.SaleOrder_B2C_PickupOrder);
                        logger.WriteMessage($"{message} - Pedido [{pickingOrderSaleOrder.SaleOrderId}]", $"Criar fila para requisição de coleta da transportadora", currentMethodBase);

                        // A null result and a result without an existing carrier are both treated
                        // as "no integrated carrier".
                        var carrierConfigurationValidation = carrierBusiness.ValidateCarrierExistence(pickingOrderSaleOrder.SaleOrderId);
                        if (carrierConfigurationValidation == null || !carrierConfigurationValidation.ExistentCarrier)
                        {
                            throw new Exception($"Pedido [{pickingOrderSaleOrder.SaleOrderId}] não possui transportadora configurada para integração. A coleta não será realizada automaticamente.<br>");
                        }

                        var userQueue = new UserQueueSourceData() { QueueProcessTypeEnum = QueueBackgroundProcessTypeEnum.SaleOrderSalesOrderInvoiceB2CQueueProcess, QueueOperationEnum = QueueOperationTypes.SaleOrder, Source = UserQueueSourceEnum.SaleOrder_Carrier_PickupOrder, SourceId = pickingOrderSaleOrder.SaleOrderId, SourceDescription = "Requisitar coleta" };
                        // An empty or null return from InsertUserQueue counts as a failure for
                        // this sale order.
                        var result = userQueueBusiness.InsertUserQueue(userQueue);
                        if (string.IsNullOrEmpty(result))
                        {
                            throw new Exception($"Erro ao criar fila");
                        }
                    }
                    catch (Exception e)
                    {
                        logger.WriteError(e, "Erro no RequestPickupOrder " + e.Message, $"{message} - Pedido [{pickingOrderSaleOrder.SaleOrderId}]", MethodBase.GetCurrentMethod());
                        // Messages are appended with no separator. Only the carrier message ends
                        // with "<br>", so other errors run together in the final text.
                        returnMessageErro += e.Message;
                    }
                }

                // The combined error is thrown only after every sale order has been tried.
                if (!string.IsNullOrEmpty(returnMessageErro))
                {
                    throw new Exception(returnMessageErro);
                }
            }
            catch (Exception ex)
            {
                // Every exception, including the combined one above, is rethrown as a plain
                // Exception that keeps only the message.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Orders are handled in list order. An exception from one picking order stops the loop, so
        /// the remaining picking orders are not requested.
        /// </summary>
        public void RequestPickupOrderList (List<int> pickingOrderIdList)
        {
            pickingOrderIdList.ForEach(pickingOrderId => RequestPickupOrder(pickingOrderId));
        }

        /// <summary>
        /// Returns a zip holding one carrier sheet for each of PartnersEnum Mandae, Loggi and
        /// FlashCourier that has at least one sale order in the picking order. It also holds an
        /// "erros.txt" entry when any sale order lacked an integrated carrier or failed to build.
        /// </summary>
        public byte[] ExportPickupOrder(int pickingOrderId)
        {
            var carrierBusiness = new CarrierBusiness(installAttributes, logger);
            var expandoLoggiBusiness = new LoggiBusiness(installAttributes, logger);
            var expandoMandaeBusiness = new MandaeBusiness(installAttributes, logger);
            var expandoFlashCourierBusiness = new FlashCourierBusiness(installAttributes, logger);

            StringBuilder errorMessages = new StringBuilder();
            List<SaleOrderShipment> saleOrderLoggiList = new List<SaleOrderShipment>();
            List<SaleOrderShipment> saleOrderMandaeList = new List<SaleOrderShipment>();
            List<SaleOrderShipment> saleOrderFlashList = new List<SaleOrderShipment>();

            var pickingOrder = GetPickingOrder(pickingOrderId);
            foreach (var pickingOrderSaleOrder in pickingOrder.PickingOrderSaleOrderList)
            {
                try
                {
                    var carrierConfigurationValidation = carrierBusiness.ValidateCarrierExistence(pickingOrderSaleOrder.SaleOrderId);
                    // A null validation or carrier configuration casts to a null partner and falls
                    // into the default branch, so such a sale order is reported as having no
                    // carrier.
                    switch ((PartnersEnum?)carrierConfigurationValidation?.CarrierConfig?.PartnerId)
                    {
                        case PartnersEnum.Mandae:
                            saleOrderMandaeList.Add(carrierBusiness.BuildOrderShipment(null, carrierConfigurationValidation.Invoice));
                            break;
                        case PartnersEnum.Loggi:
                            saleOrderLoggiList.Add(carrierBusiness.BuildOrderShipment(null, carrierConfigurationValidation.Invoice));
                            break;
                        case PartnersEnum.FlashCourier:
                            var saleOrderFlash = carrierBusiness.BuildOrderShipment(null, carrierConfigurationValidation.Invoice);
                            // Only the FlashCourier shipment gets the B2C sale order id, copied
                            // from the picking order's sale order entry.
                            saleOrderFlash.B2cSaleOrderID = pickingOrderSaleOrder.B2cSaleOrderId;
                            saleOrderFlashList.Add(saleOrderFlash);
                            break;
                        // Any other partner, or none, adds a line to the error text instead of a
                        // shipment.
                        default:
                            errorMessages.Append($"Pedido [{pickingOrderSaleOrder.SaleOrderId}] não possui transportadora configurada para integração. {System.Environment.NewLine}");
                            break;
                    }
                }
                catch (Exception ex)
                {
                    logger.WriteError(ex, "Erro método ExportPickupOrder - " + ex.Message, $"Erro método ExportPickupOrder - Erro ao processar pedido [{pickingOrderSaleOrder.SaleOrderId}]", MethodBase.GetCurrentMethod());
                    errorMessages.Append($"Erro ao processar pedido [{pickingOrderSaleOrder.SaleOrderId}]. {System.Environment.NewLine}");
                }
            }

            // Entry names differ by carrier and all contain the picking order id, so the adds
            // below cannot collide.
            var zipToBytesArrayFilesList = new Dictionary<string, byte[]>();
            if (saleOrderLoggiList?.Count > 0)
            {
                zipToBytesArrayFilesList.Add($"Loggi - ordem de expedição {pickingOrderId}.xls", expandoLoggiBusiness.ExportSheet(saleOrderLoggiList));
            }

            if (saleOrderMandaeList?.Count > 0)
            {
                zipToBytesArrayFilesList.Add($"Mandaê - ordem de expedição {pickingOrderId}.xls", expandoMandaeBusiness.ExportSheet(saleOrderMandaeList));
            }

            if (saleOrderFlashList?.Count > 0)
            {
                zipToBytesArrayFilesList.Add($"Flash - ordem de expedição {pickingOrderId}.xls", expandoFlashCourierBusiness.ExportSheet(saleOrderFlashList));
            }

            // The error text is added as a UTF-8 entry only when something was recorded.
            if (errorMessages?.Length > 0)
            {
                zipToBytesArrayFilesList.Add($"erros.txt", Encoding.UTF8.GetBytes(string.Join(Environment.NewLine, new[] { errorMessages.ToString() })));
            }

            // With no carrier sheets and no errors the dictionary is empty, and the zip contains
            // no entries.
            var zipArchive = CompressionHelper.ZipByteArrays(zipToBytesArrayFilesList);
            return zipArchive;
        }

        /// <summary>
        /// Pass-through to the data access by sale order id. No stock lists or HTML are filled,
        /// unlike GetPickingOrder.
        /// </summary>
        public PickingOrder GetPickingOrderBySaleOrderId(int saleOrderId)
        {
            var pickingOrderDataAccess = new PickingOrderDataAccess(installAttributes, logger);
            return pickingOrderDataAccess.GetPickingOrderBySaleOrderId(saleOrderId);
        }

        /// <summary>
        /// Returns only the link row between the sale order and its picking order, straight from
        /// the data access.
        /// </summary>
        public PickingOrderSaleOrder GetPickingOrderSaleOrderBySaleOrderId(int saleOrderId)
        {
            var pickingOrderDataAccess = new PickingOrderDataAccess(installAttributes, logger);
            return pickingOrderDataAccess.GetPickingOrderSaleOrderBySaleOrderId(saleOrderId);
        }

        /// <summary>
        /// Pass-through. isAvailable defaults to false, so callers that omit it write false.
        /// </summary>
        public void UpdatePickingOrderSaleOrderProcessInfo(int pickingOrderSaleOrderId, string invoiceHtml = null, string deliveryAddressLabelHtml = null, bool isAvailable = false, string invoiceIssueMessage = null)
        {
            var pickingOrderDataAccess = new PickingOrderDataAccess(installAttributes, logger);
            pickingOrderDataAccess.UpdatePickingOrderSaleOrderProcessInfo(pickingOrderSaleOrderId, invoiceHtml, deliveryAddressLabelHtml, isAvailable, invoiceIssueMessage);
        }

        /// <summary>
        /// Returns the data access's result as is.
        /// </summary>
        public bool PickingOrderCheckPoint(int pickingOrderId)
        {
            var pickingOrderDataAccess = new PickingOrderDataAccess(installAttributes, logger);
            return pickingOrderDataAccess.PickingOrderCheckPoint(pickingOrderId);
        }

        /// <summary>
        /// The data access returns the id of the picking order the sale order was removed from.
        /// That order is then reloaded in full, with stock lists and possible HTML filling.
        /// </summary>
        public PickingOrder RemoveSaleOrder(PickingOrderSaleOrder pickingOrderSaleOrder)
        {
            var pickingOrderDataAccess = new PickingOrderDataAccess(installAttributes, logger);
            // The returned id comes from the removal, not from a field the caller must supply.
            var pickingOrderId = pickingOrderDataAccess.RemoveSaleOrder(pickingOrderSaleOrder);
            return GetPickingOrder(pickingOrderId);
        }

        /// <summary>
        /// ProcessUserQueue calls this after serial issuance. The returned entries supply the new
        /// picking order id, processing date and issue messages that SendPikingOrderEmail puts in
        /// its message.
        /// </summary>
        public List<PickingOrderSaleOrder> PickingOrderRemoveWithoutInvoice(int pickingOrderId)
        {
            var pickingOrderDataAccess = new PickingOrderDataAccess(installAttributes, logger);
            return pickingOrderDataAccess.PickingOrderRemoveWithoutInvoice(pickingOrderId);
        }

        /// <summary>
        /// Returns the data access's list of integer ids for the picking order.
        /// </summary>
        public List<int> InvoiceGetInquireCandidates(int pickingOrderId)
        {
            var pickingOrderDataAccess = new PickingOrderDataAccess(installAttributes, logger);
            return pickingOrderDataAccess.InvoiceGetInquireCandidates(pickingOrderId);
        }

        /// <summary>
        /// For an order in ProcessingIssueInvoice status, each sale order not yet available is
        /// checked for an issued invoice. When it has one, the DANFE HTML and the shipping-label
        /// HTML are built and set on the object. They are also saved with isAvailable true, so
        /// later calls skip that sale order.
        /// </summary>
        public void FillHTMLs(PickingOrder pickingOrder)
        {
            // A null order or any other status returns immediately; GetPickingOrder and
            // GetPagedList can therefore call this without checking the status.
            if (pickingOrder == null || pickingOrder.PickingOrderStatusId != PickingOrderStatusEnum.ProcessingIssueInvoice)
                return;

            var invoiceIssuerBusiness = new InvoiceIssuerBusiness(installAttributes, logger);
            var invoiceBusiness = new InvoiceBusiness(installAttributes, logger);
            var pickingOrderDataAccess = new PickingOrderDataAccess(installAttributes, logger);

            // The filtered list is copied first, so the loop runs over a fixed set of sale orders.
            foreach (var pickingOrderSaleOrder in pickingOrder.PickingOrderSaleOrderList.Where(aa => !(aa.IsAvailable)).ToList())
            {
                // Only the first issue summary is used. A sale order with no summary is skipped
                // and stays unavailable until a later call.
                var invoiceIssueSummary = invoiceIssuerBusiness.GetInvoiceIssueSummaryList(InvoiceSourceEnum.SaleOrder, pickingOrderSaleOrder.SaleOrderId).FirstOrDefault();
                if (invoiceIssueSummary != null)
                {
                    var invoice = invoiceBusiness.Get(invoiceIssueSummary.InvoiceID);
                    // An invoice that exists but is not issued is also skipped, leaving the sale
                    // order unavailable.
                    if (invoice.Issued)
                    {
                        pickingOrderSaleOrder.InvoiceHtml = invoiceIssuerBusiness.GetHtmlPreviewInvoiceIssuer(invoice).danfe;
                        pickingOrderSaleOrder.DeliveryAddressLabelHtml = PrintDeliveryAddressLabel(pickingOrderSaleOrder.SaleOrderId);
                        // The stored HTML is what PdfPickingOrder later renders. Until this runs,
                        // those fields hold whatever the data access loaded.
                        pickingOrderDataAccess.UpdatePickingOrderSaleOrderProcessInfo(pickingOrderSaleOrder.PickingOrderSaleOrderId, pickingOrderSaleOrder.InvoiceHtml, pickingOrderSaleOrder.DeliveryAddressLabelHtml, true);
                    }
                }
            }
        }

        /// <summary>
        /// Issues NF-e invoices one sale order at a time for an order in Separated or
        /// ReProcessSeparate status. Any other status returns the order without issuing. A failure
        /// on one sale order is logged and the loop continues. The returned object is the order as
        /// loaded before issuance, so its status and sale order fields do not reflect the invoices
        /// just issued.
        /// </summary>
        public PickingOrder PickingOrderInvoiceIssuerSerial(int pickingOrderId)
        {
            var currentMethodBase = MethodBase.GetCurrentMethod();

            var message = $"Ordem de expedição {pickingOrderId} - Gerar NFs em lote - Síncrono";
            var currentMessage = message;
            logger.WriteMessage($"{currentMessage}", null, currentMethodBase);

            var pickingOrder = GetPickingOrder(pickingOrderId);
            // A partial pick returns early with only a log entry. It is not an error, so
            // ProcessUserQueue still counts the run as a success.
            if (pickingOrder.PickingOrderStatusId == PickingOrderStatusEnum.SepareteProblem)
            {
                currentMessage = $"Status SeparadoParcial";
                logger.WriteMessage($"{currentMessage}", null, currentMethodBase);
                return pickingOrder;
            }

            // Casting to int lets the allowed statuses be checked with one Contains call. Orders
            // in any other status return unprocessed.
            if (!(new int[] { (int)PickingOrderStatusEnum.Separated, (int)PickingOrderStatusEnum.ReProcessSeparate }.Contains((int)pickingOrder.PickingOrderStatusId)))
            {
                currentMessage = $"Status incorreto";
                logger.WriteMessage($"{currentMessage}", null, currentMethodBase);
                return pickingOrder;
            }
             
            try
            {
                var saleOrderBusiness = new SaleOrderBusiness(installAttributes, logger);
                var invoiceIssuerBusiness = new InvoiceIssuerBusiness(installAttributes, logger);
                // Sale orders already marked available are skipped, so a rerun after
                // ReProcessSeparate issues only the remaining ones.
                foreach (var pickingOrderSaleOrder in pickingOrder.PickingOrderSaleOrderList.Where(x => !(x.IsAvailable)).ToList())
                {
                    currentMessage = message;
                    logger.WriteMessage($"{currentMessage}", $"Pedido {pickingOrderSaleOrder.SaleOrderId}", currentMethodBase);
                    var saleOrder = saleOrderBusiness.Get(pickingOrderSaleOrder.SaleOrderId);
                    try
                    {
                        // Each sale order is issued as an NF-e with its picking order entry passed
                        // along. ProcessBySaleOrderId receives that entry together with the loaded
                        // sale order.
                        invoiceIssuerBusiness.ProcessBySaleOrderId(saleOrderId: saleOrder.SaleOrderID, logMessage: currentMessage, pickingOrderSaleOrder: pickingOrderSaleOrder, saleOrder: saleOrder, invoiceModelEnum: InvoiceModelEnum.NFe);

                        logger.WriteMessage($"{currentMessage}", $"Processamento concluído - Pedido [{pickingOrderSaleOrder.SaleOrderId}] ", currentMethodBase);
                    }
                    catch (Exception ex)
                    {
                        var errorMessage = $"Erro ao processar expedição síncrona - " + ex.Message;
                        logger.WriteError(ex, errorMessage, $"{currentMessage}", currentMethodBase);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only failures outside the per-sale-order try reach here, such as creating the
                // business objects. They are logged and rethrown with the message only.
                var errorMessage = $"Erro ao processar expedição síncrona - " + ex.Message;
                logger.WriteError(ex, errorMessage, $"{currentMessage}", MethodBase.GetCurrentMethod());
                throw new Exception(errorMessage);
            }

            // A non-null order is returned on every path that does not throw, because reading its
            // status above would already have failed on null.
            return pickingOrder;
        }

        /// <summary>
        /// Handles one queued background job. Only jobs whose source is PickingOrder are processed:
        /// invoices are issued, and sale orders left without invoices trigger the error email. The
        /// finally block always builds the response and uploads a JSON record of it through
        /// AmazonHelper.UploadText. Jobs from other sources produce a failed response with no
        /// message.
        /// </summary>
        public QueueProcessResponse ProcessUserQueue(UserQueue userQueue, CancellationTokenSource cancellationToken)
        {
            var currentMethodBase = MethodBase.GetCurrentMethod();

            var processResponse = new QueueProcessResponse();

            var isSuccess = false;
            var isSuccessDesc = "ERRO";
            string requestProcessing = null;
            string responseProcessing = null;
            PickingOrder pickingOrderProcessed = null;
            var message = $"Processar fila de PikingOrder - Source: {userQueue.SourceData.Source.ToString()} - SourceId: {userQueue.SourceData.SourceId} - UserQueueID: {userQueue.UserQueueID} - OperationTicket: {userQueue.OperationTicket}";

            try
            {
                // Other sources fall through with isSuccess still false and responseProcessing
                // null.
                if (userQueue.SourceData.Source == UserQueueSourceEnum.PickingOrder)
                {
                    pickingOrderProcessed = PickingOrderInvoiceIssuerSerial(userQueue.SourceData.SourceId);
                    // PickingOrderInvoiceIssuerSerial returns non-null whenever it does not throw,
                    // so isSuccess is true even when it returned early because of the order's
                    // status.
                    isSuccess = pickingOrderProcessed != null;
                    isSuccessDesc = isSuccess ? "SUCESSO" : "ERRO";

                    if (isSuccess)
                    {
                        // After a successful run, sale orders without an invoice are collected,
                        // and an email is sent only if there is at least one.
                        var pickingOrderWithoutInvoice = PickingOrderRemoveWithoutInvoice(userQueue.SourceData.SourceId);
                        if (pickingOrderWithoutInvoice?.Count > 0)
                        {
                            SendPikingOrderEmail(pickingOrderProcessed.PickingOrderId, pickingOrderWithoutInvoice);
                        }
                    }

                    if (pickingOrderProcessed != null)
                    {
                        // CheckpointDate comes from the order as loaded before issuance, so it is
                        // the value held at that moment.
                        responseProcessing = $"Expedição: {userQueue.SourceData.SourceId} - gerada com {isSuccessDesc} em {pickingOrderProcessed.CheckpointDate}";
                    }
                    logger.WriteMessage($"{message}", $"Fim da emissão automática de Expedição - {responseProcessing} - UserQueueID: {userQueue.UserQueueID} - OperationTicket: {userQueue.OperationTicket}", currentMethodBase);
                }
            }
            catch (Exception ex)
            {
                responseProcessing = "Erro ao processar fila - " + ex.Message;
                logger.WriteError(ex, responseProcessing, message, MethodBase.GetCurrentMethod());
            }
            finally
            {
                // The record holds the success flag and the response text. Exceptions were caught
                // above, so the upload in this finally block still runs after a failure.
                var responseJson = new UserQueueDataIntegration() { IsSuccess = isSuccess, DataRequest = requestProcessing, DataResponse = responseProcessing }.Serialize(false, false, false);
                // The name is a local timestamp "yyyyMMdd_HHmmss", then the client id, then a GUID
                // with its hyphens removed, which keeps names distinct within the same second.
                var fileName = $"{DateTime.Now.ToString("yyyyMMdd_HHmmss")}_{installAttributes.ClientId}_{Guid.NewGuid().ToString().Replace("-", "")}";
                processResponse = new QueueProcessResponse()
                {
                    IsSuccess = isSuccess,
                    ResponseMessage = responseProcessing,
                    ResponseUrl = AmazonHelper.UploadText
                    (
                        AmazonHelper.S3Places.LambdaProcessQueueExecution,
                        installAttributes.ClientId,
                        fileName,
                        responseJson
                    )
                };

                // Failures are already logged in the catch block, so only successes are logged
                // here.
                if (isSuccess)
                {
                    logger.WriteMessage($"{message}", processResponse.ResponseMessage, currentMethodBase);
                }
            }

            return processResponse;
        }

        /// <summary>
        /// Emails one user about sale orders whose invoices were not issued. The message is built
        /// from the "PickingOrderErrorEmail.html" template. Every exception is caught and logged,
        /// so a mail problem never fails the caller, which is the queue processing above.
        /// </summary>
        public void SendPikingOrderEmail(int oldPickingOrderId, List<PickingOrderSaleOrder> pickingOrderSaleOrderList)
        {
            try
            {
                var userDataAccess = new UserBusiness(installAttributes, logger);
                // The recipient user id depends on the client id: one specific client id uses user
                // 21 and every other client uses user 1.
                var user = userDataAccess.Get(installAttributes.ClientId == 710557 ? 21 : 1);

                // Each sale order becomes a table row holding its InvoiceIssueMessage. The
                // messages are inserted without HTML encoding, unlike the label values in
                // PrintDeliveryAddressLabel.
                var saleOrderProcessError = string.Join(" ", pickingOrderSaleOrderList.Select(x => "<tr><td>" + x.InvoiceIssueMessage + "</td></tr>"));
                // The new picking order id and processing date come from the last entry.
                // ProcessingDate.Value throws when it is null, and the catch below logs that.
                var pickingOrderNewId = pickingOrderSaleOrderList.LastOrDefault()?.PickingOrderId.ToString();
                var processingDate = pickingOrderSaleOrderList.LastOrDefault()?.ProcessingDate.Value.ToString("dd/MM/yyyy HH:mm:ss");

                var htmlToSend = Utils.Application.GetEmailTemplate("PickingOrderErrorEmail.html", installAttributes.SourceId);

                htmlToSend = htmlToSend.Replace("[SaleOrderProcessError]", saleOrderProcessError);
                htmlToSend = htmlToSend.Replace("[OldPickingOrderId]", oldPickingOrderId.ToString());
                htmlToSend = htmlToSend.Replace("[Message]", $"Foi gerado a Order de Expedição {pickingOrderNewId} com os pedidos não processados. Corrija-os e reprocesse essa Ordem de Expedição.");
                htmlToSend = htmlToSend.Replace("[ProcessingDate]", processingDate);
                
                var smtpConfig = EmailConfig.CreateFromAppSettings();
                // The only recipient added here is the selected user, named with
                // installAttributes.Source. Other recipients can come only from the app-settings
                // configuration.
                smtpConfig.ToAddressList.Add(new MailAddress(user.Email, installAttributes.Source));

                var subject = $"Erro ao processar ordem de expedição {oldPickingOrderId}";
                Utils.Application.SendEmail(logger, smtpConfig, subject, htmlToSend);
            }
            catch (Exception ex)
            {
                logger.WriteError(ex, $"SendPikingOrderEmail - Erro ao enviar email - {ex.Message}", null, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Builds a zip of PDFs for the given picking orders. Ids in the first list get invoice
        /// PDFs, ids in the second get label PDFs, and ids in both get both. Each PDF holds up to
        /// 40 sale orders sorted by SaleOrderId, one per page. Failures are recorded per picking
        /// order and part in an "erros.txt" entry instead of stopping the run.
        /// </summary>
        public byte[] PdfPickingOrder(List<int> pickingOrderNFList, List<int> pickingOrderTagList)
        {
            StringBuilder errorMessages = new StringBuilder();

            var zipToBytesArrayFilesList = new Dictionary<string, byte[]>();

            // Union removes duplicates, so each picking order is loaded once even when it appears
            // in both lists or twice in one.
            foreach (int pickingOrderId in pickingOrderNFList.Union(pickingOrderTagList).ToList())
            {
                var pickingOrderProcessed = GetPickingOrder(pickingOrderId);

                // On a null result the id is reported as not found and its PDFs are skipped.
                if (pickingOrderProcessed == null)
                {
                    errorMessages.Append($"Ordem de expedição [{pickingOrderId}] - não localizada. {System.Environment.NewLine}");
                    continue;
                }

                //NF
                if (pickingOrderNFList.Contains(pickingOrderId))
                {
                    try
                    {
                        // When there are more than 40 sale orders, each file name and title also
                        // carries its range or page number.
                        var checkCount = (pickingOrderProcessed.PickingOrderSaleOrderList?.Count > 40);
                        // Sale orders are split into chunks of 40 by ceiling division: 40 gives 1
                        // chunk, 41 gives 2 and 85 gives 3. Zero also gives 1, because -1 / 40
                        // truncates to 0. The empty chunk then fails on the indexing below, and
                        // the catch adds the failure to erros.txt.
                        var qtdPages = ((pickingOrderProcessed.PickingOrderSaleOrderList.Count - 1) / 40) + 1;
                        for (var i = 0; i < qtdPages; i++)
                        {
                            // Each invoice is wrapped in a div that forces a page break after it.
                            // That one exact image tag is removed from the stored HTML before
                            // rendering.
                            var contentList = pickingOrderProcessed.PickingOrderSaleOrderList?.OrderBy(x => x.SaleOrderId).Skip(i * 40).Take(40).Select(x => ($"<div style='page-break-after: always;'>{x.InvoiceHtml}</div>").Replace("<img alt=\"\" class=\"imgNull\" src=\"https://files.ralsazo.com/img/nf/tarja_nf_semvalidade.png\" />", string.Empty)).ToList();
                            // The last element loses its page-break style, so the PDF does not end
                            // with a blank page.
                            contentList[contentList.Count - 1] = contentList.LastOrDefault()?.Replace("style='page-break-after: always;'", string.Empty);

                            string fileName = string.Empty;
                            string fileTitle = string.Empty;
                            // Entry names for one picking order share the text before the
                            // backslash. Single-chunk files carry no range.
                            if (!checkCount)
                            {
                                fileName = $"Ordem de expedição [{pickingOrderId}]\\[{pickingOrderId}] Notas Fiscais.pdf";
                                fileTitle = $"Ordem de expedicao [{pickingOrderId}]";
                            }
                            else
                            {
                                // The range runs from i * 40 + 1 to i * 40 plus the chunk size.
                                // With 85 orders the chunks are "1 até 40", "41 até 80" and "81
                                // até 85".
                                fileName = $"Ordem de expedição [{pickingOrderId}]\\[{pickingOrderId}] Notas Fiscais [{i * 40 + 1} até {i * 40 + contentList?.Count}].pdf";
                                fileTitle = $"Ordem de expedicao [{pickingOrderId}] - [{i + 1}/{qtdPages}]";
                            }

                            var fileContent = generatePage(contentList, fileTitle);
                            // Names include the picking order id, the file kind and the range, so
                            // Dictionary.Add does not meet duplicate keys.
                            zipToBytesArrayFilesList.Add(fileName, fileContent);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An error ends the invoice files of this picking order at the failing
                        // chunk; chunks already added stay in the zip.
                        logger.WriteError(ex, "Erro método PdfPickingOrder - " + ex.Message, $"Erro ao processar NF da Expedição [{pickingOrderId}]", MethodBase.GetCurrentMethod());
                        errorMessages.Append($"Erro ao processar a nota fiscal da expedição [{pickingOrderId}]. {System.Environment.NewLine}");
                    }
                }

                //TAG
                if (pickingOrderTagList.Contains(pickingOrderId))
                {
                    try
                    {
                        // Label PDFs use the same 40-per-file chunking and naming rules as the
                        // invoice PDFs above.
                        var checkCount = (pickingOrderProcessed.PickingOrderSaleOrderList?.Count > 40);
                        var qtdPages = ((pickingOrderProcessed.PickingOrderSaleOrderList.Count - 1) / 40) + 1;
                        for (var i = 0; i < qtdPages; i++)
                        {
                            // Label HTML is used as stored by FillHTMLs, with no tag removal. A
                            // sale order without stored HTML gives an empty page.
                            var contentList = pickingOrderProcessed.PickingOrderSaleOrderList?.OrderBy(x => x.SaleOrderId).Skip(i * 40).Take(40).Select(x => $"<div style='page-break-after: always;'>{x.DeliveryAddressLabelHtml}</div>").ToList();
                            contentList[contentList.Count - 1] = contentList.LastOrDefault()?.Replace("style='page-break-after: always;'", string.Empty);

                            string fileName = string.Empty;
                            string fileTitle = string.Empty;
                            if (!checkCount)
                            {
                                fileName = $"Ordem de expedição [{pickingOrderId}]\\[{pickingOrderId}] Etiquetas.pdf";
                                fileTitle = $"Ordem de expedicao [{pickingOrderId}]";
                            }
                            else
                            {
                                // With 41 sale orders, the label files are named "[1 até 40]" and
                                // "[41 até 41]".
                                fileName = $"Ordem de expedição [{pickingOrderId}]\\[{pickingOrderId}] Etiquetas [{i * 40 + 1} até {i * 40 + contentList?.Count}].pdf";
                                fileTitle = $"Ordem de expedicao [{pickingOrderId}] - [{i + 1}/{qtdPages}]";
                            }

                            var fileContent = generatePage(contentList, fileTitle);
                            zipToBytesArrayFilesList.Add(fileName, fileContent);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A label failure is reported separately from an invoice failure, so one
                        // picking order can add two lines to erros.txt.
                        logger.WriteError(ex, "Erro método PdfPickingOrder - " + ex.Message, $"Erro ao processar etiquetas da Expedição [{pickingOrderId}]", MethodBase.GetCurrentMethod());
                        errorMessages.Append($"Erro ao processar a etiqueta da expedição [{pickingOrderId}]. {System.Environment.NewLine}");
                    }
                }
            }

            // The error text is added only when something was recorded; the text holds one line
            // per failure.
            if (errorMessages?.Length > 0)
            {
                zipToBytesArrayFilesList.Add($"erros.txt", Encoding.UTF8.GetBytes(string.Join(Environment.NewLine, new[] { errorMessages.ToString() })));
            }

            // The zip always contains every PDF that succeeded, even when some picking orders
            // failed.
            var zipArchive = CompressionHelper.ZipByteArrays(zipToBytesArrayFilesList);

            return zipArchive;
        }

        /// <summary>
        /// The fragments are joined with single spaces into one HTML document and rendered as an A4
        /// PDF with the given title. The numeric arguments are passed to PDF.HtmlToPdf as they
        /// stand.
        /// </summary>
        private byte[] generatePage(List<string> contentList, string fileTitle)
        {
            return PDF.HtmlToPdf(string.Join(" ", contentList), fileTitle, 21, 0.5, 1.5, 0, 0, RalsaZo.Models.Common.Enums.PaperSizeEnum.A4, "");
        }
    }
}
