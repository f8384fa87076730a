/*
 * Serves the person reports: birthdays by month, the general person list, newsletter contacts, an
 * e-commerce list, and clients with consigned sales in a date range. Each list method creates a
 * ReportPersonDataAccess from the stored install attributes and logger and returns its result. The
 * three export methods each build their own NPOI workbook and fetch their data through the data
 * access directly, not through the list methods. Each export has a bold grey header row and fixed
 * column widths, and returns the workbook as bytes. The birthday and newsletter exports pad the
 * sheet with blank rows. The consigned-sales export instead ends with a green total row counting
 * the listed clients.
 */
using RalsaZo.DataAccess.Report.Person;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Report;
using System;
using System.Collections.Generic;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System.IO;
using System.Data.Common;
using NPOI.XSSF.UserModel;

namespace RalsaZo.Business.Report.Person
{
    public class ReportPersonBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        /// <summary>
        /// Keeps the settings and logger that each method hands to a new data access object; no
        /// other state is shared between calls.
        /// </summary>
        public ReportPersonBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Only when simpleReport is true is the month used. By default it returns the month's
        /// birthdays, as the export does; with simpleReport false it returns the general person
        /// list and ignores the month.
        /// </summary>
        public List<ReportPersonBirthday> ListReportPersonBirthday(int month, bool simpleReport = true)
        {
            // Each branch creates its own data access object, so the two paths share nothing but
            // the constructor arguments.
            if (simpleReport) {
                var reportDataAccess = new ReportPersonDataAccess(installAttributes, logger);
                return reportDataAccess.ListReportPersonBirthday(month);
            }

            var reportPersonDataAccess = new ReportPersonDataAccess(installAttributes, logger);
            return reportPersonDataAccess.ListReportPerson();
        }

        /// <summary>
        /// The export always filters by month, like the list method's default path.
        /// </summary>
        public byte[] ExportReportPersonBirthday(DownloadFileInfo downloadFileInfo, int month)
        {
            // Uses the older .xls format unless the file type is Xlsx; any other type yields .xls
            // bytes.
            IWorkbook wb = new HSSFWorkbook();
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx) {
                wb = new XSSFWorkbook();
            }

            var sheet = wb.CreateSheet("Plan 1");
            int rowIndex = 0;
            IRow row = sheet.CreateRow(rowIndex);

            IFont headerFont = wb.CreateFont();
            headerFont.FontHeightInPoints = 12;
            headerFont.FontName = "Arial";
            headerFont.IsBold = true;

            var headerCellStyle = wb.CreateCellStyle();
            headerCellStyle.FillForegroundColor = IndexedColors.Grey25Percent.Index;
            headerCellStyle.FillPattern = FillPattern.SolidForeground;
            headerCellStyle.Alignment = HorizontalAlignment.Center;
            headerCellStyle.SetFont(headerFont);

            var headers = new List<ExportColumnInfo>();
            headers.Add(new ExportColumnInfo { Name = "Nome", Width = 40 });
            headers.Add(new ExportColumnInfo { Name = "E-Mail", Width = 40 });
            headers.Add(new ExportColumnInfo { Name = "Telefone", Width = 15 });
            headers.Add(new ExportColumnInfo { Name = "Data de Nascimento", Width = 25 });

            // Header names are written in list order, and the data loop below fills cells in that
            // same order.
            for (int i = 0; i < headers.Count; i++) {
                var cell = row.CreateCell(i);
                cell.SetCellValue(headers[i].Name);
                cell.CellStyle = headerCellStyle;
            }

            var reportDataAccess = new ReportPersonDataAccess(installAttributes, logger);
            var list = reportDataAccess.ListReportPersonBirthday(month);

            // One row per person, starting at index 1 under the header. The birth date is written
            // as dd/MM/yyyy text, not as a date value.
            foreach (var item in list) {
                rowIndex++;
                row = sheet.CreateRow(rowIndex);
                int cellIndex = 0;
                row.CreateCell(cellIndex++).SetCellValue(item.Name);
                row.CreateCell(cellIndex++).SetCellValue(item.Email);
                row.CreateCell(cellIndex++).SetCellValue(item.Phone);
                row.CreateCell(cellIndex++).SetCellValue(item.BirthDay.ToString("dd/MM/yyyy"));
            }

            //ajuste da tabela
            while (rowIndex < 20) {
                // Adds rows until index 20, so the sheet has at least 21 rows. With 3 people, rows
                // 4 to 20 get a space in the first two cells; with 20 or more people nothing is
                // added.
                rowIndex++;
                row = sheet.CreateRow(rowIndex);
                row.CreateCell(0).SetCellValue(" ");
                row.CreateCell(1).SetCellValue(" ");
            }

            //Defini tamanho das colunas
            for (int i = 0; i < headers.Count; i++) {
                // Widths are in 1/256 of a character, so a width of 40 becomes 10240.
                sheet.SetColumnWidth(i, headers[i].Width * 256);
            }

            byte[] result;
            using (var memory = new MemoryStream()) {
                wb.Write(memory);
                result = memory.ToArray();
            }

            return result;
        }

        /// <summary>
        /// Passes the newsletter list straight through from the data access layer, with no
        /// filtering here.
        /// </summary>
        public List<ReportPersonNewsletter> ListReportPersonNewsletter()
        {
            var reportDataAccess = new ReportPersonDataAccess(installAttributes, logger);
            return reportDataAccess.ListReportPersonNewsletter();
        }

        /// <summary>
        /// Returns the same ReportPersonNewsletter shape as the newsletter list, but through the
        /// data access method ListByEcommerce.
        /// </summary>
        public List<ReportPersonNewsletter> ListByEcommerce()
        {
            var reportDataAccess = new ReportPersonDataAccess(installAttributes, logger);
            return reportDataAccess.ListByEcommerce();
        }

        public byte[] ExportReportPersonNewsletter(DownloadFileInfo downloadFileInfo)
        {
            // Same layout steps as the birthday export, but with a gender column instead of phone
            // and with the full newsletter list as its data.
            IWorkbook wb = new HSSFWorkbook();
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx) {
                wb = new XSSFWorkbook();
            }

            var sheet = wb.CreateSheet("Plan 1");
            int rowIndex = 0;
            IRow row = sheet.CreateRow(rowIndex);

            IFont headerFont = wb.CreateFont();
            headerFont.FontHeightInPoints = 12;
            headerFont.FontName = "Arial";
            headerFont.IsBold = true;

            var headerCellStyle = wb.CreateCellStyle();
            headerCellStyle.FillForegroundColor = IndexedColors.Grey25Percent.Index;
            headerCellStyle.FillPattern = FillPattern.SolidForeground;
            headerCellStyle.Alignment = HorizontalAlignment.Center;
            headerCellStyle.SetFont(headerFont);

            var headers = new List<ExportColumnInfo>();
            headers.Add(new ExportColumnInfo { Name = "Nome", Width = 40 });
            headers.Add(new ExportColumnInfo { Name = "E-Mail", Width = 40 });
            headers.Add(new ExportColumnInfo { Name = "Gênero", Width = 15 });
            headers.Add(new ExportColumnInfo { Name = "Data de Nascimento", Width = 25 });

            for (int i = 0; i < headers.Count; i++) {
                var cell = row.CreateCell(i);
                cell.SetCellValue(headers[i].Name);
                cell.CellStyle = headerCellStyle;
            }

            var reportDataAccess = new ReportPersonDataAccess(installAttributes, logger);
            var list = reportDataAccess.ListReportPersonNewsletter();

            foreach (var item in list) {
                rowIndex++;
                row = sheet.CreateRow(rowIndex);
                int cellIndex = 0;
                row.CreateCell(cellIndex++).SetCellValue(item.Name);
                row.CreateCell(cellIndex++).SetCellValue(item.Email);
                // Sex goes into the column headed Gênero, the third of the four headers.
                row.CreateCell(cellIndex++).SetCellValue(item.Sex);
                row.CreateCell(cellIndex++).SetCellValue(item.BirthDay.ToString("dd/MM/yyyy"));
            }

            //ajuste da tabela
            while (rowIndex < 20) {
                // Pads to row index 20 in the same way as the birthday export, so short lists
                // still give at least 21 rows.
                rowIndex++;
                row = sheet.CreateRow(rowIndex);
                row.CreateCell(0).SetCellValue(" ");
                row.CreateCell(1).SetCellValue(" ");
            }

            //Defini tamanho das colunas
            for (int i = 0; i < headers.Count; i++) {
                sheet.SetColumnWidth(i, headers[i].Width * 256);
            }

            byte[] result;
            using (var memory = new MemoryStream()) {
                wb.Write(memory);
                result = memory.ToArray();
            }

            return result;
        }

        public List<ReportPersonSaleConsigned> ListReportPersonSaleConsigned(DateTime startDate, DateTime endDate)
        {
            // Keeps the whole of both days: the start is cut to midnight and the end is moved to
            // 23:59:59.997 of its date.
            startDate = startDate.Date;
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);

            var reportReportPersonDataAccess = new ReportPersonDataAccess(installAttributes, logger);
            return reportReportPersonDataAccess.ListReportPersonSaleConsigned(startDate, endDate);
        }

        public byte[] ExportReportPersonSaleConsigned(DownloadFileInfo downloadFileInfo, DateTime startDate, DateTime endDate)
        {
            IWorkbook wb = new HSSFWorkbook();
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx) {
                wb = new XSSFWorkbook();
            }

            // Unlike the other person exports, this sheet has its own name and ends with a total
            // row instead of blank padding rows.
            var sheet = wb.CreateSheet("Clientes_Consignado");
            int rowIndex = 0;
            IRow row = sheet.CreateRow(rowIndex);

            IFont headerFont = wb.CreateFont();
            headerFont.FontHeightInPoints = 12;
            headerFont.FontName = "Arial";
            headerFont.IsBold = true;

            var headerCellStyle = wb.CreateCellStyle();
            headerCellStyle.FillForegroundColor = IndexedColors.Grey25Percent.Index;
            headerCellStyle.FillPattern = FillPattern.SolidForeground;
            headerCellStyle.Alignment = HorizontalAlignment.Center;
            headerCellStyle.SetFont(headerFont);

            // A green, right-aligned bold style, used only for the closing total row.
            var totalCellStyle = wb.CreateCellStyle();
            totalCellStyle.FillForegroundColor = IndexedColors.LightGreen.Index;
            totalCellStyle.FillPattern = FillPattern.SolidForeground;
            totalCellStyle.Alignment = HorizontalAlignment.Right;
            totalCellStyle.SetFont(headerFont);

            var headers = new List<ExportColumnInfo> {
                new ExportColumnInfo { Name = "Id", Width = 10 },
                new ExportColumnInfo { Name = "Cliente", Width = 40 },
                new ExportColumnInfo { Name = "Apelido", Width = 40 },
                new ExportColumnInfo { Name = "Documento", Width = 25 },
                new ExportColumnInfo { Name = "Aniversário", Width = 15 },
                new ExportColumnInfo { Name = "Celular", Width = 15 },
                new ExportColumnInfo { Name = "Telefone", Width = 15 },
                new ExportColumnInfo { Name = "E-mail", Width = 35 },
            };

            for (int i = 0; i < headers.Count; i++) {
                var cell = row.CreateCell(i);
                cell.SetCellValue(headers[i].Name);
                cell.CellStyle = headerCellStyle;
            }

            // The date range is widened here as well, because this method fetches its list without
            // going through ListReportPersonSaleConsigned.
            startDate = startDate.Date;
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);

            var reportReportPersonDataAccess = new ReportPersonDataAccess(installAttributes, logger);
            var list = reportReportPersonDataAccess.ListReportPersonSaleConsigned(startDate, endDate);

            var countClients = 0;

            foreach (var item in list) {
                // Each list item carries a client, and its fields fill the eight columns. The
                // document column takes Cpf and falls back to Cnpj only when Cpf is null.
                var client = item.Client;

                rowIndex++;
                row = sheet.CreateRow(rowIndex);
                int cellIndex = 0;
                row.CreateCell(cellIndex++).SetCellValue(client.ClientID.Value);
                row.CreateCell(cellIndex++).SetCellValue(client.OfficialName);
                row.CreateCell(cellIndex++).SetCellValue(client.Name);
                row.CreateCell(cellIndex++).SetCellValue(client.Cpf ?? client.Cnpj);
                row.CreateCell(cellIndex++).SetCellValue(client.Birthday?.ToString("dd/MM/yyyy"));
                row.CreateCell(cellIndex++).SetCellValue(client.Mobile);
                row.CreateCell(cellIndex++).SetCellValue(client.Phone);
                row.CreateCell(cellIndex++).SetCellValue(client.Email);

                // Counts one per list item written, so the total equals the number of data rows.
                countClients++;
            }

            // The total row sits right after the last client. Its label is in column 6 and the
            // count, as a number, is in column 7 under the e-mail header. Every cell in the row,
            // including the blank ones, gets the green style.
            rowIndex++;

            row = sheet.CreateRow(rowIndex);
            row.CreateCell(0).SetCellValue("");
            row.CreateCell(1).SetCellValue("");
            row.CreateCell(2).SetCellValue("");
            row.CreateCell(3).SetCellValue("");
            row.CreateCell(4).SetCellValue("");
            row.CreateCell(5).SetCellValue("");
            row.CreateCell(6).SetCellValue("Total de clientes com venda consignada");
            row.CreateCell(7).SetCellValue(countClients);

            foreach (var cell in row.Cells) {
                cell.CellStyle = totalCellStyle;
            }

            //Defini tamanho das colunas
            for (int i = 0; i < headers.Count; i++) {
                // The width list has eight entries, matching the eight cells written per client
                // row.
                sheet.SetColumnWidth(i, headers[i].Width * 256);
            }

            byte[] result;
            using (var memory = new MemoryStream()) {
                wb.Write(memory);
                result = memory.ToArray();
            }

            return result;
        }
    }
}
