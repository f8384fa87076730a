using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using RalsaZo.Models.Common;
using RalsaZo.Models.Marketplace;
using RalsaZo.Business.Ecommerce;
using RalsaZo.Business.Marketplace;
using Xunit;

namespace RalsaZo.Tests.Business
{
    public class EcommerceMarketplaceItemTests
    {
        [Fact]
        public void ProductUrlIsPlainLowercaseSlugEndingInItemId()
        {
            var url = new EcommerceConfigurationBusiness(null, null).GetProductUrl("Café <b>Especial</b> 500g", 12);

            Assert.Equal("produto/cafe-especial-500g-12", url);
        }

        [Fact]
        public void ItemSheetLackingATemplateColumnIsRefusedNamingIt()
        {
            var business = new MarketplaceItemBusiness(null, null);
            var table = new DataTable();
            foreach (var column in business.ListFileColumns())
                if (column.Name != "NCM" && !column.IsReadonly)
                    table.Columns.Add(column.Name);

            var ex = Assert.Throws<InvalidOperationException>(() => business.ValidateImportFile(table, false));

            Assert.Contains("Coluna \"NCM\" não encontrada", ex.Message);
        }

        [Fact]
        public void ItemErrorSheetUsesTheColumnNamesTheUploadExpects()
        {
            var business = new MarketplaceItemBusiness(null, null);

            var file = business.ExportSheet(new DownloadFileInfo("xls"), new List<MarketplaceItemXls>(), true);

            var header = new HSSFWorkbook(new MemoryStream(file)).GetSheetAt(0).GetRow(0);
            var names = Enumerable.Range(0, header.LastCellNum).Select(i => header.GetCell(i).StringCellValue).ToList();
            foreach (var column in business.ListFileColumns())
                Assert.Contains(column.Name, names);
        }
    }
}
