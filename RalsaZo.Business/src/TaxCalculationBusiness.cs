/*
 * Loads the tax calculation matrix and keeps only entries valid today, optionally together with
 * IBPT tax data for a state and a set of NCM codes, and exports tax calculation records as an
 * Excel workbook. Both constructors share the same loading and date filter, and the second adds
 * the IBPT lookup. Export does not use that state; it queries its own data access class, then
 * builds a header row, data rows and padding rows before serializing the workbook to bytes.
 */
using RalsaZo.DataAccess.Tax;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Tax;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace RalsaZo.Business
{
    public class TaxCalculationBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        /// <summary>
        /// Set once by the constructors to the date-filtered list; a list passed in by the caller
        /// is not changed, since the filter builds a new list.
        /// </summary>
        private IList<ITaxCalcInvoice> TaxMatrix { get; set; }
        private List<TaxIBPT> TaxIbptList { get; set; }
        /// <summary>
        /// Stays 0 unless a constructor receives a positive activity code; zero or negative
        /// arguments leave it at 0.
        /// </summary>
        private int ActivityCodeID { get; set; } = 0;

        public TaxCalculationBusiness(InstallAttributes installAttributes, ILogger logger,
            IList<ITaxCalcInvoice> taxMatrix = null,
            int activityCodeID = 0)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this.TaxMatrix = taxMatrix;

            // A supplied matrix is used as is and no database read happens.
            if (taxMatrix == null)
            {
                var taxCalcList = new TaxCalcDataAccess(this.installAttributes, this.logger).List();
                TaxMatrix = new Fiscal.InvoiceBusiness(installAttributes, logger).CastITaxCalculationInvoice(taxCalcList);

            }
            if (activityCodeID > 0)
                ActivityCodeID = activityCodeID;

            // Keeps entries whose start date is empty or not after today and whose end date is
            // empty or not before today; e.g. an entry ending yesterday is dropped, while one
            // ending today is kept.
            TaxMatrix = TaxMatrix.Where(x => ((x.StartDate == null || x.StartDate <= DateTime.Today) && (x.EndDate == null || x.EndDate >= DateTime.Today))).ToList();
            
        }

        public TaxCalculationBusiness(InstallAttributes installAttributes, ILogger logger, string stateUf, string ncmIds, int activityCodeID = 0, IList<ITaxCalcInvoice> taxMatrix = null)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this.TaxMatrix = taxMatrix;

            if (taxMatrix == null)
            {
                var taxCalcList = new TaxCalcDataAccess(this.installAttributes, this.logger).List();
                TaxMatrix = new Fiscal.InvoiceBusiness(installAttributes, logger).CastITaxCalculationInvoice(taxCalcList);

            }
            if (activityCodeID > 0)
                ActivityCodeID = activityCodeID;

            TaxMatrix = TaxMatrix.Where(x => ((x.StartDate == null || x.StartDate <= DateTime.Today) && (x.EndDate == null || x.EndDate >= DateTime.Today))).ToList();
            // Only this constructor fills TaxIbptList; after the other constructor it stays null.
            TaxIbptList = new RalsaZo.Business.Tax.TaxCalcBusiness(installAttributes, logger).SearchIbptTax(stateUf, ncmIds);
        }
      

        public byte[] Export(
            DownloadFileInfo downloadFileInfo,
            string searchTerm = null, int? taxTributeID = null, int? taxClassID = null, int? invoiceModel = null, decimal? aliquotFrom = null, decimal? aliquotTo = null, int? activityCode = null)
        {
            // Defaults to the binary .xls format and switches to .xlsx only when the requested
            // file type is Xlsx.
            IWorkbook workbook = new HSSFWorkbook();

            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
                workbook = new XSSFWorkbook();

            ISheet sheet1 = workbook.CreateSheet("Plan 1");

            int rowIndex = 0;

            IRow headerRow = sheet1.CreateRow(rowIndex);

            IFont headerFont = workbook.CreateFont();
            headerFont.FontHeightInPoints = 12;
            headerFont.FontName = "Arial";
            headerFont.IsBold = true;

            ICellStyle headerStyle = workbook.CreateCellStyle();
            headerStyle.FillForegroundColor = HSSFColor.Grey25Percent.Index;
            headerStyle.FillPattern = FillPattern.SolidForeground;
            headerStyle.Alignment = HorizontalAlignment.Center;
            headerStyle.SetFont(headerFont);

            // The column order here must match the cell indexes 0 to 5 used for each data row
            // below.
            List<ExportColumnInfo> columns = new List<ExportColumnInfo>();
            columns.Add(new ExportColumnInfo() { Name = "Imposto/Taxa" });
            columns.Add(new ExportColumnInfo() { Name = "Regime Fiscal" });
            columns.Add(new ExportColumnInfo() { Name = "Descrição" });
            columns.Add(new ExportColumnInfo() { Name = "De" });
            columns.Add(new ExportColumnInfo() { Name = "Até" });
            columns.Add(new ExportColumnInfo() { Name = "Alíquota" });


            for (int i = 0; i < columns.Count; i++)
            {
                ICell cell = headerRow.CreateCell(i);
                cell.SetCellValue(columns[i].Name);
                cell.CellStyle = headerStyle;
            }

            // Filters are passed straight to the query; the matrix and IBPT data loaded by the
            // constructors play no part here.
            List<TaxCalculationExport> data = new TaxCalculationDataAccess(this.installAttributes, this.logger).Export(searchTerm, taxTributeID, taxClassID, invoiceModel, aliquotFrom, aliquotTo, activityCode);

            foreach (TaxCalculationExport row in data)
            {
                rowIndex++;

                IRow dataRow = sheet1.CreateRow(rowIndex);
                dataRow.CreateCell(0).SetCellValue(row.TaxTribute);
                dataRow.CreateCell(1).SetCellValue(row.TaxRegime);
                dataRow.CreateCell(2).SetCellValue(row.Description);

                // Dates are written as text from ToString, so the cells hold strings rather than
                // spreadsheet dates, and an empty string keeps the cell present when a date is
                // missing.
                if (row.IssueDateFrom != null)
                    dataRow.CreateCell(3).SetCellValue(row.IssueDateFrom.ToString());
                else
                    dataRow.CreateCell(3).SetCellValue("");
                if(row.IssueDateTo != null)
                dataRow.CreateCell(4).SetCellValue(row.IssueDateTo.ToString());
                else
                    dataRow.CreateCell(4).SetCellValue("");

                // Converted to double because spreadsheet numeric cells store doubles, so the
                // aliquot stays a number that can be summed or sorted.
                dataRow.CreateCell(5).SetCellValue((double)row.Aliquot);
            }

            // Pads the sheet to at least 21 rows (header plus rows 1 to 20) with blank cells in
            // the first two columns; e.g. 3 data rows leave rowIndex at 3 and the loop adds rows 4
            // to 20, while 20 or more data rows add nothing.
            while (rowIndex < 20)
            {
                rowIndex++;

                IRow dataRow = sheet1.CreateRow(rowIndex);
                dataRow.CreateCell(0).SetCellValue(" ");
                dataRow.CreateCell(1).SetCellValue(" ");

            }

            // Sizing runs after all rows exist so widths reflect the data as well as the headers.
            for (int i = 0; i < columns.Count; i++)
            {
                sheet1.AutoSizeColumn(i);
            }

            byte[] arr;

            // The bytes are copied out while the stream is still open, before it is disposed.
            using (MemoryStream fs = new MemoryStream())
            {
                workbook.Write(fs);
                arr = fs.ToArray();
            }

            return arr;
        }
    }
}
