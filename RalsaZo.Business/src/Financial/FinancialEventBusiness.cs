/*
 * Manages payable and receivable financial events by delegating each operation to a newly created
 * FinancialEventDataAccess, sharing only the install attributes and logger held by the class. Save
 * is the single write path: SavePayable, SaveReceivable and CreateIndependentEvent all set up the
 * event and then go through it. Save inserts or updates, may reload the event, and then queues an
 * accumulated-index invalidation for the event's date; Delete does the same only when the event
 * could be loaded first. Export turns the data layer's filtered rows into an in-memory xls
 * workbook, and SendToDebtCollector loads events with their clients and hands them to
 * BrivatoBusiness.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalsaZo.Business.Partners;
using RalsaZo.DataAccess.Financial;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.AccumulatedIndex;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace RalsaZo.Business.Financial
{
    /// <summary>
    /// Business layer for payable and receivable events, their export, and forwarding to a debt
    /// collector.
    /// </summary>
    public class FinancialEventBusiness
    {
        /// <summary>
        /// Passed to every data-access object and to the accumulated-index and Brivato business
        /// objects this class creates, so all of them work against the same installation.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public FinancialEventBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public FinancialEvent Get(int eventID)
        {
            // Each method builds its own data-access instance, so calls share no state beyond the
            // two injected fields and can run in any order.
            var dataAccess = new FinancialEventDataAccess(this.installAttributes, this.logger);
            return dataAccess.Get(eventID);
        }

        public List<FinancialEvent> ListByInterval(DateTime startDate, DateTime endDate)
        {
            var dataAccess = new FinancialEventDataAccess(this.installAttributes, this.logger);
            return dataAccess.ListByInterval(startDate, endDate);
        }

        /// <summary>
        /// query defaults to null and is forwarded unchanged, along with the date range and the
        /// credit flag.
        /// </summary>
        public List<FinancialEvent> ListForReconciliation(DateTime startDate, DateTime endDate, bool isCredit, string query = null)
        {
            var dataAccess = new FinancialEventDataAccess(this.installAttributes, this.logger);
            return dataAccess.ListForReconciliation(startDate, endDate, isCredit, query);
        }

        /// <summary>
        /// Payables and receivables share one lookup; the boolean picks credit (receivable) or
        /// debit (payable).
        /// </summary>
        public List<FinancialEvent> ListPayableByIDList(string idList)
        {
            var dataAccess = new FinancialEventDataAccess(this.installAttributes, this.logger);
            // false selects payables here; ListReceivableByIDList below passes true for the same
            // lookup.
            return dataAccess.ListByIDList(idList, false);
        }

        public List<FinancialEvent> ListReceivableByIDList(string idList)
        {
            var dataAccess = new FinancialEventDataAccess(this.installAttributes, this.logger);
            return dataAccess.ListByIDList(idList, true);
        }

        /// <summary>
        /// EventID 0 inserts, with recurrenceNumber passed on; otherwise updates. With forceGet the
        /// event is re-read by financialEvent.EventID after the write.
        /// </summary>
        public FinancialEvent Save(FinancialEvent financialEvent, int recurrenceNumber = 0, bool forceGet = true)
        {
            var dataAccess = new FinancialEventDataAccess(this.installAttributes, this.logger);
            // recurrenceNumber reaches only the insert branch, so it has no effect when the event
            // already has a non-zero EventID.
            var response = financialEvent.EventID == 0?
                dataAccess.EventInsert(financialEvent, recurrenceNumber):
                dataAccess.EventUpdate(financialEvent);

            // The reload uses the ID on the passed object, so it depends on the insert setting
            // EventID on that same object.
            if (forceGet)
                response = dataAccess.Get(financialEvent.EventID);

            // These lines run only after the write returns, so a write that throws never queues a
            // recalculation.
            var today = DateTime.Now;
            // The date comes from the object passed in, not from the reloaded response, so the
            // queued date is whatever the caller set.
            var eventDate = financialEvent.Date;
            var message = $"FinancialEvent.Save date={financialEvent.Date.ToString("dd/MM/yyyy")}";
            var aiBusiness = new AccumulatedIndexBusiness(installAttributes, logger);
            // Queues an accumulated-index invalidation for the event's date after every save.
            aiBusiness.SendToQueue(QueueOperationsEnum.SATIsInvalid, today, eventDate, message);

            return response;
        }

        /// <summary>
        /// Overwrites IsCredit on the caller's own object before saving, so the caller sees the
        /// event marked as debit afterwards.
        /// </summary>
        public FinancialEvent SavePayable(FinancialEvent financialEvent, int recurrenceNumber = 0, bool forceGet = true)
        {
            financialEvent.IsCredit = false;
            return this.Save(financialEvent, recurrenceNumber, forceGet);
        }

        public FinancialEvent SaveReceivable(FinancialEvent financialEvent, int recurrenceNumber = 0, bool forceGet = true)
        {
            financialEvent.IsCredit = true;
            return this.Save(financialEvent, recurrenceNumber, forceGet);
        }

        /// <summary>
        /// page and pageSize default to 1 and 20 and go to the data layer as given; received fills
        /// the same argument slot that paid fills for payables.
        /// </summary>
        public PagedList<FinancialEvent> GetReceivablePagedList(
            int page = 1,
            int pageSize = 20,
            string searchString = null,
            bool? overdue = null,
            bool? received = null,
            DateTime? dueDateFrom = null,
            DateTime? dueDateTo = null,
            int? managementAccountID = null,
            int? paymentTypeID = null,
            string beneficiaryName = null)
        {
            var financialEventDataAccess = new FinancialEventDataAccess(this.installAttributes, this.logger);
            // Sign 1 selects receivables; GetPayablePagedList passes -1 for payables.
            return financialEventDataAccess.GetPagedList(page, pageSize, searchString, 1, overdue, received, dueDateFrom, dueDateTo, managementAccountID, paymentTypeID, beneficiaryName);
        }

        /// <summary>
        /// Matches the receivable list except for the sign of -1 and the name of the paid filter.
        /// </summary>
        public PagedList<FinancialEvent> GetPayablePagedList(
            int page = 1,
            int pageSize = 20,
            string searchString = null,
            bool? overdue = null,
            bool? paid = null,
            DateTime? dueDateFrom = null,
            DateTime? dueDateTo = null,
            int? managementAccountID = null,
            int? paymentTypeID = null,
            string beneficiaryName = null)
        {
            var financialEventDataAccess = new FinancialEventDataAccess(this.installAttributes, this.logger);
            return financialEventDataAccess.GetPagedList(page, pageSize, searchString, -1, overdue, paid, dueDateFrom, dueDateTo, managementAccountID, paymentTypeID, beneficiaryName);
        }

        /// <summary>
        /// Like Save, deleting an event queues an accumulated-index invalidation for its date.
        /// </summary>
        public void Delete(int eventID)
        {
            var dataAccess = new FinancialEventDataAccess(this.installAttributes, this.logger);
            // The event is read before it is deleted so that its date is still available for the
            // invalidation message.
            var financialEvent = dataAccess.Get(eventID);
            dataAccess.Delete(eventID);

            // When the event cannot be loaded, no invalidation is queued.
            // FinancialEntryBusiness.Delete instead falls back to the current time.
            if (financialEvent != null)
            {
                var message = $"FinancialEvent.Delete date={financialEvent.Date.ToString("dd/MM/yyyy")}";
                var aiBusiness = new AccumulatedIndexBusiness(installAttributes, logger);
                aiBusiness.SendToQueue(QueueOperationsEnum.SATIsInvalid, DateTime.Now, financialEvent.Date, message);
            }
        }

        /// <summary>
        /// Always builds xls, whatever downloadFileInfo asks for. signal chooses receivables or
        /// payables in the same way as the paged lists.
        /// </summary>
        public byte[] Export(
            DownloadFileInfo downloadFileInfo,
            string searchString = null,
            int? signal = null,
            bool? overdue = null,
            bool? received_paid = null,
            DateTime? dueDateFrom = null,
            DateTime? dueDateTo = null,
            int? managementAccountID = null,
            int? paymentTypeID = null,
            string beneficiaryName = null)
        {
            // downloadFileInfo is never read, so xlsx is never produced on this path.
            IWorkbook wb = new HSSFWorkbook();
            ISheet sheet1 = wb.CreateSheet("Plan 1");

            var rowIndex = 0;
            var row1 = sheet1.CreateRow(rowIndex);

            IFont headerFont = wb.CreateFont();
            headerFont.FontHeightInPoints = 12;
            headerFont.FontName = "Arial";
            headerFont.IsBold = true;

            ICellStyle headerCellStyle = wb.CreateCellStyle();
            headerCellStyle.FillForegroundColor = IndexedColors.Grey25Percent.Index;
            headerCellStyle.FillPattern = FillPattern.SolidForeground;
            headerCellStyle.Alignment = HorizontalAlignment.Center;
            headerCellStyle.SetFont(headerFont);

            // Column order must match the cell order written for each data row below, or the
            // headers label the wrong values.
            List<ExportColumnInfo> columns = new List<ExportColumnInfo>();
            columns.Add(new ExportColumnInfo() { Name = "Vencimento", Width = 15 });
            // Header reads "account" but the cells below write the event description in that
            // column.
            columns.Add(new ExportColumnInfo() { Name = "Conta", Width = 30 });
            columns.Add(new ExportColumnInfo() { Name = "Conta Gerencial", Width = 30 });
            columns.Add(new ExportColumnInfo() { Name = "Origem", Width = 15 });
            columns.Add(new ExportColumnInfo() { Name = "Cliente", Width = 20 });
            columns.Add(new ExportColumnInfo() { Name = "Valor", Width = 15 });
            columns.Add(new ExportColumnInfo() { Name = "Saldo", Width = 15 });

            for (var i = 0; i < columns.Count; i++)
            {
                var cell = row1.CreateCell(i);
                cell.SetCellValue(columns[i].Name);
                cell.CellStyle = headerCellStyle;
            }

            var repository = new FinancialEventDataAccess(this.installAttributes, this.logger);
            // Every filter is forwarded in order, nulls included. A null signal passes no
            // receivable or payable selection from this method.
            var listToDownload = repository.ExportData(
                searchString,
                signal,
                overdue,
                received_paid,
                dueDateFrom,
                dueDateTo,
                managementAccountID,
                paymentTypeID,
                beneficiaryName);

            foreach (var item in listToDownload)
            {
                rowIndex++;
                var row = sheet1.CreateRow(rowIndex);

                var cellIndex = 0;
                // The due date is written as dd/MM/yyyy text rather than as a date cell, so the
                // sheet sorts it alphabetically. For example, 05/02/2024 sorts before 10/01/2024.
                row.CreateCell(cellIndex++).SetCellValue(item.Date.ToString("dd/MM/yyyy"));
                row.CreateCell(cellIndex++).SetCellValue(item.Description);
                row.CreateCell(cellIndex++).SetCellValue(item.ManagementAccount);
                row.CreateCell(cellIndex++).SetCellValue(item.OriginDescription);
                row.CreateCell(cellIndex++).SetCellValue(item.Beneficiary);
                row.CreateCell(cellIndex++).SetCellValue(item.Value);
                row.CreateCell(cellIndex++).SetCellValue(item.Balance);
            }

            // Pads to at least 20 rows under the header, the same as the cash-movement export.
            while (rowIndex < 20)
            {
                // With no data rows, rows 1 to 20 are all created as padding. With 25 data rows,
                // this loop adds nothing.
                rowIndex++;
                var row = sheet1.CreateRow(rowIndex);
                row.CreateCell(0).SetCellValue(" ");
                row.CreateCell(1).SetCellValue(" ");
            }

            for (var i = 0; i < columns.Count; i++)
            {
                // Widths are in 1/256ths of a character, so the Width 30 columns become 7680.
                sheet1.SetColumnWidth(i, columns[i].Width * 256);
            }
            byte[] bytes = null;
            // ToArray copies the buffer before the stream is disposed at the end of the using
            // block, so the returned array stays valid.
            using (System.IO.MemoryStream writeData = new System.IO.MemoryStream())
            {
                wb.Write(writeData);
                bytes = writeData.ToArray();
            }

            return bytes;
        }

        /// <summary>
        /// Returns the data layer's answer directly, with no filter arguments.
        /// </summary>
        public bool Exists()
        {
            var dataAccess = new FinancialEventDataAccess(this.installAttributes, this.logger);
            return dataAccess.Exists();
        }

        public List<FinancialEvent> GetBySaleOrderID(int saleOrderID)
        {
            var dataAccess = new FinancialEventDataAccess(this.installAttributes, this.logger);
            return dataAccess.GetBySaleOrderID(saleOrderID);
        }

        /// <summary>
        /// Loads the listed events with their clients, sends them to the debt collector, and
        /// returns the loaded events.
        /// </summary>
        public List<FinancialEvent> SendToDebtCollector(string idList)
        {
            var dataAccess = new FinancialEventDataAccess(this.installAttributes, this.logger);
            // Loads the events together with their clients in one call, which the import that
            // follows relies on.
            var events = dataAccess.GetEventAndClientByIDList(idList);
            // The list handed to the import is the same list object returned to the caller.
            var erp = new BrivatoBusiness(this.installAttributes, this.logger);
            erp.ImportContractByFinancialEvent(events);
            return events;
        }

        /// <summary>
        /// totalBalance is filled by the data layer together with the page it returns.
        /// </summary>
        public PagedList<FinancialEvent> GetReceivableOverduePagedList(
            out double? totalBalance,
            int page = 1,
            int pageSize = 20,
            int? orderByColumn = null,
            bool? orderByAsc = null,
            string searchString = null,
            DateTime? dueDateFrom = null,
            DateTime? dueDateTo = null,
            int? managementAccountID = null,
            int? paymentTypeID = null)
        {
            // totalBalance must be assigned before return, and it is set by passing the out
            // parameter straight through to the data layer.
            var dataAccess = new FinancialEventDataAccess(this.installAttributes, this.logger);
            return dataAccess.GetReceivableOverduePagedList(
                out totalBalance,
                page,
                pageSize,
                orderByColumn,
                orderByAsc,
                searchString,
                dueDateFrom,
                dueDateTo,
                managementAccountID,
                paymentTypeID);
        }

        /// <summary>
        /// The DateTime argument is forwarded unchanged with the event ID, and no accumulated-index
        /// invalidation is queued here, unlike Save and Delete.
        /// </summary>
        public void SaveEventExtendDate(int eventID, DateTime extendID)
        {
            var dataAccess = new FinancialEventDataAccess(this.installAttributes, this.logger);
            dataAccess.SaveEventExtendDate(eventID, extendID);
        }

        /// <summary>
        /// threshold defaults to 0.01 and is passed as given to the count query.
        /// </summary>
        public FinancialEventCount GetPayableAndReceivableCount(DateTime referenceDate, DateTime inicialAccountDate, double threshold = 0.01)
        {
            // Both dates and the threshold are forwarded as given, with no validation that the
            // reference date follows the initial account date.
            var dataAccess = new FinancialEventDataAccess(this.installAttributes, this.logger);
            return dataAccess.GetPayableAndReceivableCount(referenceDate, inicialAccountDate, threshold);
        }

        public FinancialEvent CreateIndependentEvent(
            DateTime dueDate,
            decimal value,
            Models.Person.Client client,
            string description,
            bool isCredit = true)
        {
            // Beneficiary name prefers the official name, then the name, then empty; a null client
            // gives an empty name and ID 0.
            return this.CreateIndependentEvent(dueDate, value, description, isCredit, client?.OfficialName ?? client?.Name ?? string.Empty, client?.ClientID ?? 0);
        }

        /// <summary>
        /// Builds a fresh event with EventID left at its default, so Save takes the insert path.
        /// The decimal value is converted to double for both Value and Balance, and IssueDate is
        /// set to today rather than the due date.
        /// </summary>
        public FinancialEvent CreateIndependentEvent(
            DateTime dueDate,
            decimal value,
            string description,
            bool isCredit = true,
            string beneficiaryName = "",
            int beneficiaryId = 0)
        {
            // Fixed management account and origin IDs by direction: credit uses 3/3, debit 1/2.
            // Balance starts equal to Value and the event is marked manual.
            FinancialEvent financialEvent = new FinancialEvent()
            {
                Description = description,
                Date = dueDate,
                Value = (double)value,
                Balance = (double)value,
                ManagementAccountID = isCredit ? 3 : 1,
                OriginID = isCredit ? 3 : 2,
                IsCredit = isCredit,
                Beneficiary = beneficiaryName,
                PersonID = beneficiaryId,
                IssueDate = DateTime.Today,
                ToProtest = false,
                DaysToProtest = 0,
                IsManual = true,
                EntryEvents = new List<FinancialEntryEvent>()
            };

            // Saves through a fresh instance with default arguments, so the event is reloaded and
            // an index invalidation is queued.
            return new FinancialEventBusiness(installAttributes, logger).Save(financialEvent);
        }
    }
}
