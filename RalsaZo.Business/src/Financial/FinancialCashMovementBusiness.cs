/*
 * Produces cash-movement query results and a spreadsheet export, reading data through a
 * CashMovementDataAccess created on each call from the stored install attributes and logger.
 * Export writes a styled header row, one row per record from ExportData, blank padding rows and
 * column widths, then returns the serialized workbook. BackgroundProcessXlsExportQueue is the
 * queue entry point: it deserializes a CashMovementExport request, runs Export, uploads the bytes
 * through AmazonHelper and reports either the URL or the error in a QueueProcessResponse.
 */
using System.IO;
using RalsaZo.DataAccess.Financial;
using System;
using System.Collections.Generic;
using System.Linq;
using RalsaZo.Models.Financial;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using RalsaZo.Models.RalsaZoQueue;
using System.Reflection;
using RalsaZo.Utils;

namespace RalsaZo.Business.Financial
{
    public class FinancialCashMovementBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public FinancialCashMovementBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Each filter is forwarded unchanged, so a null optional filter reaches GetByInterval in
        /// the data layer as null, and that layer decides what it means.
        /// </summary>
        public FinancialCashMovementIntervalResult GetByInterval(
            DateTime startDate,
            DateTime endDate,
            int? accountID = null,
            int? managementAccountID = null,
            int? paymentTypeID = null,
            double? valueFrom = null,
            double? valueTo = null,
            int? type = null)
        {
            var dataAccess = new CashMovementDataAccess(this.installAttributes, this.logger);
            return dataAccess.GetByInterval(startDate, endDate, accountID, managementAccountID, paymentTypeID, valueFrom, valueTo, type);
        }

        /// <summary>
        /// Only managementAccountID may be null here; the account, payment type and value bounds
        /// are required values passed straight to ExportData.
        /// </summary>
        public byte[] Export(
            DownloadFileInfo downloadFileInfo,
            DateTime startDate,
            DateTime endDate,
            int accountID,
            int paymentTypeID,
            double valueFrom,
            double valueTo,
            int? managementAccountID)
        {
            // The workbook starts in the .xls format and switches to .xlsx only when Xlsx is
            // requested, so any other file type stays .xls.
            IWorkbook wb = new HSSFWorkbook();
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
                wb = new XSSFWorkbook();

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

            // The order of this list fixes both the header cells and the widths set later, and it
            // must match the order in which each data row writes its cells.
            List<ExportColumnInfo> columns = new List<ExportColumnInfo>();
            columns.Add(new ExportColumnInfo() { Name = "Data de Pagamento", Width = 15 });
            columns.Add(new ExportColumnInfo() { Name = "Conta", Width = 15 });
            columns.Add(new ExportColumnInfo() { Name = "Descrição", Width = 30 });
            columns.Add(new ExportColumnInfo() { Name = "Pago em", Width = 15 });
            columns.Add(new ExportColumnInfo() { Name = "Tipo", Width = 20 });
            columns.Add(new ExportColumnInfo() { Name = "Valor", Width = 15 });

            for (var i = 0; i < columns.Count; i++)
            {
                var cell = row1.CreateCell(i);
                cell.SetCellValue(columns[i].Name);
                cell.CellStyle = headerCellStyle;
            }

            var repository = new CashMovementDataAccess(this.installAttributes, this.logger);
            var listToDownload = repository.ExportData(startDate, endDate, accountID, paymentTypeID, valueFrom, valueTo, managementAccountID);

            foreach (var item in listToDownload)
            {
                rowIndex++;
                var row = sheet1.CreateRow(rowIndex);

                var cellIndex = 0;
                // The date is written as formatted text, so the cell holds a string rather than a
                // date, while Value is cast to double to give a numeric cell.
                row.CreateCell(cellIndex++).SetCellValue(item.Date.ToString("dd/MM/yyyy"));
                row.CreateCell(cellIndex++).SetCellValue(item.Account);
                row.CreateCell(cellIndex++).SetCellValue(item.Description);
                row.CreateCell(cellIndex++).SetCellValue(item.PaymentType);
                row.CreateCell(cellIndex++).SetCellValue(item.Type);
                row.CreateCell(cellIndex++).SetCellValue((double)item.Value);
            }

            // Pads the sheet so that rows 1 to 20 exist, each with a space in its first two cells;
            // with 3 records rowIndex ends at 3 and rows 4 to 20 are added, while 20 or more
            // records add none.
            while (rowIndex < 20)
            {
                rowIndex++;
                var row = sheet1.CreateRow(rowIndex);
                row.CreateCell(0).SetCellValue(" ");
                row.CreateCell(1).SetCellValue(" ");
            }

            for (var i = 0; i < columns.Count; i++)
            {
                // Width is measured in 1/256 of a character, so 15 becomes 3840 and 30 becomes
                // 7680.
                sheet1.SetColumnWidth(i, columns[i].Width * 256);
            }

            byte[] bytes = null;
            // The workbook is written into memory and copied out before the stream is disposed.
            using (MemoryStream writeData = new MemoryStream())
            {
                wb.Write(writeData);
                bytes = writeData.ToArray();
            }

            return bytes;
        }

        /// <summary>
        /// Any exception, including a null deserialization result, is caught, logged with the queue
        /// ID and returned as IsSuccess false with a message holding the exception text, rather
        /// than being rethrown.
        /// </summary>
        public QueueProcessResponse BackgroundProcessXlsExportQueue(string queueID, string requestJson)
        {
            var response = new QueueProcessResponse();
            CashMovementExport export;

            try
            {
                export = JsonHelper.Deserialize<CashMovementExport>(requestJson);

                if (export == null)
                {
                    throw new InvalidOperationException("Deserialize requestJson resultou em CashMovementExport=null");
                }

                // The file info is built from "xls", and the upload name below also ends in .xls.
                var xlsBytes = this.Export(
                    new DownloadFileInfo("xls"),
                    export.StartDate,
                    export.EndDate,
                    export.AccountID,
                    export.PaymentTypeID,
                    export.ValueFrom,
                    export.ValueTo,
                    export.ManagementAccountID);

                if (xlsBytes == null)
                {
                    response.IsSuccess = true;
                    response.ResponseMessage = $"Não existem dados para esse período";
                    return response;
                }

                // The queue ID keeps file names apart for each request; for example, queue ID 42
                // gives MovimentacaoDeCaixa-42.xls.
                var s3Path = $"MovimentacaoDeCaixa-{queueID}.xls";

                // The file is stored under the installation's ClientId in the ExportacaoDeDados
                // place, and the returned URL goes back to the caller in ResponseUrl.
                var s3Url = AmazonHelper.UploadByteArray(
                    AmazonHelper.S3Places.ExportacaoDeDados,
                    this.installAttributes.ClientId,
                    s3Path,
                    xlsBytes);

                response.IsSuccess = true;
                response.ResponseUrl = s3Url;
                return response;
            }
            catch (Exception ex)
            {
                var msg = $"Erro ao processar Exportação de movimentação de caixa em background -- {ex.Message}";
                this.logger.WriteError(ex, msg, $"QueueID={queueID}", MethodBase.GetCurrentMethod());
                response.IsSuccess = false;
                response.ResponseMessage = msg;
                return response;
            }
        }
    }
}
