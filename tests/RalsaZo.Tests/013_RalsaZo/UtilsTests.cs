using System;
using System.IO;
using System.Text;
using NPOI.XSSF.UserModel;
using RalsaZo.Utils;
using Xunit;

namespace RalsaZo.Tests.Utils
{
    public class UtilsTests
    {
        [Fact]
        public void ExcelAndXlsxReadersReadASmallSheet()
        {
            var workbook = new XSSFWorkbook();
            var sheet = workbook.CreateSheet("Itens");
            var head = sheet.CreateRow(0);
            head.CreateCell(0).SetCellValue("Nome");
            head.CreateCell(1).SetCellValue("Qtd");
            head.CreateCell(2).SetCellValue("Data");
            var row = sheet.CreateRow(1);
            row.CreateCell(0).SetCellValue(" Café ");
            row.CreateCell(1).SetCellValue(12);
            row.CreateCell(2).SetCellValue(new DateTime(2024, 3, 7).ToOADate());
            sheet.CreateRow(2).CreateCell(0).SetCellValue("null");
            var stream = new MemoryStream();
            workbook.Write(stream, true);
            stream.Position = 0;

            var table = RalsaZo.ExcelReader.Read2(new MemoryStream(stream.ToArray()));

            Assert.Equal(1, table.Rows.Count);
            Assert.Equal("Café", table.Rows[0]["Nome"]);
            Assert.Equal("12", table.Rows[0]["Qtd"]);
            Assert.Equal("07/03/2024", table.Rows[0]["Data"]);

            table = RalsaZo.XlsxReader.Read(new MemoryStream(stream.ToArray()));

            Assert.Equal("Itens", table.TableName);
            Assert.Equal(1, table.Rows.Count);
            Assert.Equal("Café", table.Rows[0]["Nome"]);
            Assert.Equal("12", table.Rows[0]["Qtd"]);
        }

        [Fact]
        public void OfxIsRecognisedAndRewound()
        {
            var ofx = new MemoryStream(Encoding.UTF8.GetBytes("OFXHEADER:100\n<OFX><BANKMSGSRSV1></BANKMSGSRSV1></OFX>"));
            Assert.True(OfxHelper.IsOFX(ofx));
            Assert.Equal(0, ofx.Position);
            Assert.False(OfxHelper.IsOFX(new MemoryStream(Encoding.UTF8.GetBytes("a;b;c"))));
        }

        [Fact]
        public void ValidUtilsChecksEan()
        {
            Assert.True(ValidUtils.IsEanValid("7891000315507"));
            Assert.False(ValidUtils.IsEanValid("7891000315508"));
            Assert.False(ValidUtils.IsEanValid("1501234567890"));
            Assert.True(ValidUtils.IsNullOrEmpty("a", ""));
        }

        [Fact]
        public void DateUtilsSkipsWeekends()
        {
            Assert.Equal(new DateTime(2024, 3, 11), DateUtils.GetNextDaysUseful(new DateTime(2024, 3, 8), 1));
            Assert.Equal(new DateTime(2024, 3, 7, 9, 5, 3), DateUtils.BuildDateTimeParameter("03/07/2024 9:5:3"));
            Assert.Equal(86400000, DateUtils.GetJavascriptTimestamp(new DateTime(1970, 1, 2)));
            Assert.Equal("Março", DateUtils.GetMonthFullname(3));
        }
    }
}
