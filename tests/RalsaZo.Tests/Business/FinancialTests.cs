using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using RalsaZo.Business.Financial;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using Xunit;

namespace RalsaZo.Tests.Business
{
    public class FinancialTests
    {
        [Fact]
        public void OfxWithOpenTagsBecomesOneRowPerTransaction()
        {
            var ofx = "OFXHEADER:100\n<OFX>\n<BANKACCTFROM>\n<BANKID>0341\n</BANKACCTFROM>\n<BANKTRANLIST>\n" +
                      "<STMTTRN>\n<TRNTYPE>DEBIT\n<DTPOSTED>20240105100000[-03:EST]\n<TRNAMT>-50,25\n<FITID>A1\n<MEMO>Tarifa\n</STMTTRN>\n" +
                      "<STMTTRN>\n<TRNTYPE>CREDIT\n<DTPOSTED>20240106100000[-03:EST]\n<TRNAMT>100,00\n<FITID>A2\n<MEMO>TED\n</STMTTRN>\n" +
                      "</BANKTRANLIST>\n<LEDGERBAL>\n<BALAMT>49,75\n</LEDGERBAL>\n</OFX>";
            var lines = ofx.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            var transform = typeof(OfxBusiness).GetMethod("TransformOfxBaseText", BindingFlags.NonPublic | BindingFlags.Instance);

            var stream = (Stream)transform.Invoke(new OfxBusiness(InstallAttributes.CreateFake(7), null), new object[] { ofx, 341, lines });
            var dataSet = new DataSet();
            dataSet.ReadXml(stream);

            var rows = dataSet.Tables[0].Rows;
            Assert.Equal(2, rows.Count);
            Assert.Equal("20240105", rows[0]["DTPOSTED"]);
            Assert.Equal("-50.25", rows[0]["TRNAMT"]);
            Assert.Equal("A2", rows[1]["FITID"]);
        }

        [Fact]
        public void CashFlowXlsWithThousandsOfRowsReusesOneStylePerLevel()
        {
            var business = new FinancialCashFlowBusiness(InstallAttributes.CreateFake(7), null);
            var flags = BindingFlags.NonPublic | BindingFlags.Instance;
            IWorkbook workbook = new HSSFWorkbook();
            ISheet sheet = workbook.CreateSheet("Plan 1");
            var palette = typeof(FinancialCashFlowBusiness).GetMethod("GetPalette", flags).Invoke(business, new object[] { workbook });
            var creatRow = typeof(FinancialCashFlowBusiness).GetMethod("CreatRow", flags);

            var args = new object[] { null, workbook, sheet, palette, 0, 1, null };
            for (int i = 0; i < 5000; i++)
            {
                args[0] = new CashFlowRow { Name = "Evento " + i, Values = new List<CashFlowValue>(), Rows = new List<CashFlowRow>() };
                creatRow.Invoke(business, args);
            }

            Assert.Equal(5000, sheet.LastRowNum);
        }
    }
}
