using System;
using System.Data;
using System.IO;
using System.Reflection;
using RalsaZo.Business.Financial;
using RalsaZo.Models.Common;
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
    }
}
