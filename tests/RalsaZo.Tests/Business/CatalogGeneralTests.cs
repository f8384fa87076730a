/*
 * Exercises four business classes with in-memory input: the service spreadsheet export, the
 * monthly sales target, the CNAB return file name check and item import validation. Each class is
 * built from InstallAttributes.CreateFake(7) and a null second argument. The import test sets a
 * pt-BR culture, which it restores in a finally block.
 */
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using RalsaZo.Business.Catalog;
using RalsaZo.Business.Financial;
using RalsaZo.Business.General;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Report;
using RalsaZo.Models.Security;
using Xunit;

namespace RalsaZo.Tests.Business
{
    public class CatalogGeneralTests
    {
        [Fact]
        public void ServiceExportHidesCostWithoutPermissionAndPadsTo20Rows()
        {
            // One active service with cost 10, and a permission entry that denies viewing the
            // services cost page.
            var services = new List<ServiceXls> { new ServiceXls { Barcode = "S1", Name = "Corte", Cost = 10m, Value = 25.5m, Active = true } };
            var permissions = new List<Permission> { new Permission { PageID = (int)EnumPermissions.CatalogServicesCost, CanView = false } };

            var file = new ServiceBusiness(InstallAttributes.CreateFake(7), null).Export(new DownloadFileInfo("xls"), services, permissions);

            // The returned bytes are read back as an HSSF (.xls) workbook, and the single service
            // lands in row 1.
            var sheet = new HSSFWorkbook(new MemoryStream(file)).GetSheetAt(0);
            // Column 3 shows the cost masked as "Protegido" instead of 10. The value 25.5 in
            // column 4 and Active shown as "Sim" stay visible.
            Assert.Equal("Protegido", sheet.GetRow(1).GetCell(3).StringCellValue);
            Assert.Equal(25.5, sheet.GetRow(1).GetCell(4).NumericCellValue);
            Assert.Equal("Sim", sheet.GetRow(1).GetCell(5).StringCellValue);
            // LastRowNum is zero-based, so 20 means rows 0 to 20 exist even though only row 1
            // holds data.
            Assert.Equal(20, sheet.LastRowNum);
        }

        [Fact]
        public void SaleTargetSumsSalesAgainstMonthTarget()
        {
            var dashboard = new DashboardBusiness(InstallAttributes.CreateFake(7), null);
            var sales = new List<ReportSalesByPeriod> { new ReportSalesByPeriod { TotalPrice = 600m }, new ReportSalesByPeriod { TotalPrice = 400m } };

            // 600 + 400 = 1000 against a target of 1000 gives 100%. The empty list totals 0 and
            // yields the "100% abaixo" text.
            var reached = dashboard.GetSaleTargetMonth(sales, 1000);
            var none = dashboard.GetSaleTargetMonth(new List<ReportSalesByPeriod>(), 1000);

            Assert.Equal(1000, reached.TotalSaleMonth);
            Assert.Equal("100% do estimado", reached._saleTargetPercentage);
            Assert.Equal("100% abaixo do estimado", none._saleTargetPercentage);
        }

        [Fact]
        public void CnabReturnAcceptsOnlyTxtOrRemNames()
        {
            var cnab = new CnabBusiness(InstallAttributes.CreateFake(7), null);

            // Both an upper-case .TXT name and a .csv name are expected to throw FormatException
            // on an empty stream. Only the first message is checked.
            Assert.Equal("Formato do arquivo inválido.", Assert.ThrowsAny<System.FormatException>(() => cnab.ReadFileReturn(new MemoryStream(), "retorno.TXT")).Message);
            Assert.ThrowsAny<System.FormatException>(() => cnab.ReadFileReturn(new MemoryStream(), "retorno.csv"));
        }

        [Fact]
        public void ImportValidationGoesOnReadingRowsAfterARowWithTooManyTags()
        {
            var business = new ItemBusiness(InstallAttributes.CreateFake(7), null);
            var columns = business.ListFileColumns();
            var table = new DataTable();
            columns.ForEach(c => table.Columns.Add(c.Name));
            // Rows.Add() with no arguments returns the new empty row, and its Tag cell gets 11
            // names, "tag1;...;tag11".
            table.Rows.Add()[columns.Single(c => c.ColumnType == ItemFileColumnTypes.Tag).Name] = string.Join(";", Enumerable.Range(1, 11).Select(n => "tag" + n));
            // Row 2's cost is in the pt-BR form, which the Brabedor import's invariant read refuses, failing the file at that row
            table.Rows.Add()[columns.Single(c => c.ColumnType == ItemFileColumnTypes.Cost).Name] = "1.234,5";
            // CurrentCulture is per thread, so it is restored in finally. Otherwise pt-BR would
            // carry into later tests run on the same thread.
            var culture = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("pt-BR");
                Assert.StartsWith("Erro ao processar a linha 2", Assert.ThrowsAny<System.Exception>(() => business.ValidateImportFile(table, false, true)).Message);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
