/*
 * Serves seller commission records: paged and full listings, single loads enriched with the
 * employee and the linked sale order or coupon summary, saves that require exactly one linked
 * sale, deletes, and lookup lists of sale orders, coupons and unblocked employees. The spreadsheet
 * export queries filtered commissions and writes one row per record plus a row of totals formatted
 * as text. It then pads the sheet with blank rows and auto-sizes the columns. Every method builds
 * fresh data access objects from the two injected fields, and the closing business reuses
 * GetFromClosing to attach commissions to a closing.
 */
using RalsaZo.DataAccess.Sale;
using RalsaZo.Models.Common;
using RalsaZo.Models.Pos;
using RalsaZo.Models.Sale;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CouponSummary = RalsaZo.Models.Pos.CouponSummary;

namespace RalsaZo.Business.Sale
{
    public class SellerCommissionBusiness
    {
        /// <summary>
        /// Both fields are passed to every data access object this class creates; nothing else is
        /// held between calls.
        /// </summary>
        readonly InstallAttributes installAttributes;
        readonly Erp.Interfaces.Logging.ILogger logger;
        public SellerCommissionBusiness(InstallAttributes installAttributes, Erp.Interfaces.Logging.ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Every filter is forwarded unchanged to the data access Export query; this method only
        /// shapes the result into a workbook.
        /// </summary>
        public byte[] Export
        (
            DownloadFileInfo downloadFileInfo,
            string searchTerm = null,
            int? employeeID = null,
            decimal? commissionFrom = null,
            decimal? commissionTo = null,
            DateTime? issueDateFrom = null,
            DateTime? issueDateTo = null,
            DateTime? closingDateFrom = null,
            DateTime? closingDateTo = null,
            bool? isClosed = null
        )
        {

            // The default is .xls, and the workbook switches to .xlsx only when the request asks
            // for Xlsx.
            IWorkbook workbook = new HSSFWorkbook();
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                workbook = new XSSFWorkbook();
            }

            var sheet = workbook.CreateSheet("Plan 1");
            int RowIndex = 0, x;
            var row = sheet.CreateRow(RowIndex);
            IFont fHeader = workbook.CreateFont();
            fHeader.FontHeightInPoints = 12;
            fHeader.FontName = "Arial";
            fHeader.IsBold = true;

            ICellStyle styleHeader = workbook.CreateCellStyle();
            styleHeader.FillForegroundColor = IndexedColors.Grey25Percent.Index;
            styleHeader.FillPattern = FillPattern.SolidForeground;
            styleHeader.Alignment = HorizontalAlignment.Center;
            styleHeader.SetFont(fHeader);

            ICellStyle styleTotalfooter = workbook.CreateCellStyle();
            styleTotalfooter.FillForegroundColor = IndexedColors.LightGreen.Index;
            styleTotalfooter.FillPattern = FillPattern.SolidForeground;
            styleTotalfooter.Alignment = HorizontalAlignment.Right;
            styleTotalfooter.SetFont(fHeader);

            // No widths are set here, because each column is auto-sized once all rows, including
            // totals, exist. This order must match the fixed cell indexes used in the loops below.
            var columns = new List<ExportColumnInfo>();
            columns.Add(new ExportColumnInfo { Name = "Comissionado" });
            columns.Add(new ExportColumnInfo { Name = "Data" });
            columns.Add(new ExportColumnInfo { Name = "Data de Fechamento" });
            columns.Add(new ExportColumnInfo { Name = "Valor da Venda" });
            columns.Add(new ExportColumnInfo { Name = "% Comissão" });
            columns.Add(new ExportColumnInfo { Name = "Valor da Comissão" });
            columns.Add(new ExportColumnInfo { Name = "Observação" });

            for (x = 0; x < columns.Count; x++)
            {
                var cell = row.CreateCell(x);
                cell.SetCellValue(columns[x].Name);
                cell.CellStyle = styleHeader;
            }

            var listSaleOrder = new SellerCommissionDataAccess(installAttributes, logger).Export(searchTerm, employeeID, commissionFrom, commissionTo, issueDateFrom, issueDateTo, closingDateFrom, closingDateTo, isClosed);
            foreach (var sellerCommission in listSaleOrder)
            {
                RowIndex++;
                row = sheet.CreateRow(RowIndex);
                row.CreateCell(0).SetCellValue(sellerCommission.Employee);
                // Dates are written as dd/MM/yyyy text rather than date cells, so the sheet sorts
                // them as strings. A missing closing date becomes an empty string.
                row.CreateCell(1).SetCellValue(sellerCommission.IssueDate.ToString("dd/MM/yyyy"));
                row.CreateCell(2).SetCellValue(sellerCommission.ClosingDate.HasValue ? sellerCommission.ClosingDate.Value.ToString("dd/MM/yyyy") : "");
                // Decimals are cast to double because NPOI numeric cells take double, which keeps
                // these three columns numeric.
                row.CreateCell(3).SetCellValue((double)sellerCommission.SaleValue);
                row.CreateCell(4).SetCellValue((double)sellerCommission.Commission);
                row.CreateCell(5).SetCellValue((double)sellerCommission.CommissionValue);
                row.CreateCell(6).SetCellValue(sellerCommission.Observation);
            }

            RowIndex++;
            row = sheet.CreateRow(RowIndex);
            row.CreateCell(0).SetCellValue("");
            row.CreateCell(1).SetCellValue("");
            row.CreateCell(2).SetCellValue("Total ");
            // The totals sum the whole list and are formatted with N2, which uses the current
            // culture's separators and two decimals. They are stored as text, not numbers. For
            // sales of 10.5 and 20 under an en-US culture the cell reads 30.50, and an empty list
            // gives 0.00.
            row.CreateCell(3).SetCellValue(listSaleOrder.Sum(item => item.SaleValue).ToString("N2"));
            row.CreateCell(4).SetCellValue("Total ");
            row.CreateCell(5).SetCellValue(listSaleOrder.Sum(item => item.CommissionValue).ToString("N2"));
            row.CreateCell(6).SetCellValue("");
            // Every created cell is styled, including the empty ones, so the green band covers all
            // seven columns.
            foreach (var cell in row.Cells)
            {
                cell.CellStyle = styleTotalfooter;
            }

            // Rows are added until RowIndex reaches 20, each with single spaces in the first two
            // cells. With 3 records the totals sit at row 4 and filler takes rows 5 to 20. With 19
            // or more records the totals row is already at index 20 or beyond, so no filler is
            // added.
            while (RowIndex < 20)
            {
                RowIndex++;
                row = sheet.CreateRow(RowIndex);
                row.CreateCell(0).SetCellValue(" ");
                row.CreateCell(1).SetCellValue(" ");
            }

            for (x = 0; x < columns.Count; x++)
            {
                // AutoSizeColumn measures the cells already in each column, so it must run after
                // the data and totals rows are in place.
                sheet.AutoSizeColumn(x);
            }

            byte[] file;
            using (var ms = new MemoryStream())
            {
                workbook.Write(ms);
                file = ms.ToArray();
            }

            return file;

        }

        /// <summary>
        /// This passes straight through: paging and every filter, including the Closing flag, are
        /// interpreted by the data access query.
        /// </summary>
        public PagedList<SellerCommission> GetPagedList(int page = 1, int pageSize = 20,
            string searchTerm = null,
            decimal? commissionValueFrom = null,
            decimal? commissionValueTo = null,
            DateTime? issueDateFrom = null,
            DateTime? issueDateTo = null,
            DateTime? closingDateFrom = null,
            DateTime? closingDateTo = null, int? Closing = null)
        {
            return new SellerCommissionDataAccess(installAttributes, logger).GetPagedList(page, pageSize, searchTerm, commissionValueFrom, commissionValueTo, issueDateFrom, issueDateTo, closingDateFrom, closingDateTo, Closing);
        }

        public SellerCommission Get(int sellerCommissionID)
        {
            // The commission is loaded first because its EmployeeID, SaleOrderID and CouponID
            // decide which related records are fetched next.
            var sellerCommission = new SellerCommissionDataAccess(installAttributes, logger).Get(sellerCommissionID);
            sellerCommission.EmployeeObj = new RalsaZo.DataAccess.Person.EmployeeDataAccess(installAttributes, logger).Get(sellerCommission.EmployeeID);
            // Only the summary matching the linked sale is loaded. Save keeps exactly one of
            // SaleOrderID and CouponID set, so for records saved through it exactly one of these
            // branches runs.
            if (sellerCommission.SaleOrderID.HasValue)
            {
                sellerCommission.SaleOrderSummary = new SaleOrderDataAccess(installAttributes, logger).GetSummary(sellerCommission.SaleOrderID.Value);
            }
            if (sellerCommission.CouponID.HasValue)
            {
                sellerCommission.CouponSummary = new RalsaZo.DataAccess.Pos.PosCouponDataAccess(installAttributes, logger).GetSummary(sellerCommission.CouponID.Value);
            }

            return sellerCommission;
        }

        public List<SellerCommission> List()
        {
            return new SellerCommissionDataAccess(installAttributes, logger).List();
        }

        public SellerCommission Save(SellerCommission sellerCommission)
        {
            // These two checks make a commission refer to exactly one sale, either a sale order or
            // a coupon. Both missing and both present are rejected before anything is written.
            if (!sellerCommission.CouponID.HasValue && !sellerCommission.SaleOrderID.HasValue)
            {
                throw new InvalidOperationException("A comissão deve ter no mínimo uma venda relacionada");
            }
            if (sellerCommission.CouponID.HasValue && sellerCommission.SaleOrderID.HasValue)
            {
                throw new InvalidOperationException("A commissão não pode ter duas vendas relacionadas");
            }

            // An ID of 0 marks a new record and goes to Insert; any other ID updates the existing
            // one. The same instance is returned, so any change the insert makes to it is visible
            // to the caller.
            if (sellerCommission.SellerCommissionID == 0)
            {
                new SellerCommissionDataAccess(installAttributes, logger).Insert(sellerCommission);
            }
            else
            {
                new SellerCommissionDataAccess(installAttributes, logger).Update(sellerCommission);
            }

            return sellerCommission;
        }

        public void Delete(int sellerCommissionID)
        {
            new SellerCommissionDataAccess(installAttributes, logger).Delete(sellerCommissionID);
        }

        public List<SaleOrderSummary> ListSaleOrderSummary(string searchTerm)
        {
            return new SaleOrderDataAccess(installAttributes, logger).ListSaleOrderSummary(searchTerm);
        }

        public List<CouponSummary> ListCouponSummary(string searchTerm)
        {
            return new RalsaZo.DataAccess.Pos.PosCouponDataAccess(installAttributes, logger).ListCouponSummary(searchTerm);
        }

        public List<RalsaZo.Models.Person.Employee> ListEmployee()
        {
            // Blocked employees are filtered out in memory after the full list is loaded, so only
            // unblocked employees are returned.
            return new RalsaZo.DataAccess.Person.EmployeeDataAccess(installAttributes, logger).List().Where(x => x.Blocked == false).ToList();
        }

        public List<SellerCommission> GetFromClosing(int sellerCommissionClosingID)
        {
            // Returns the commissions tied to one closing; SellerCommissionClosingBusiness.Get
            // uses it to fill the closing's list.
            return new SellerCommissionDataAccess(installAttributes, logger).GetFromClosing(sellerCommissionClosingID);
        }
    }
}
