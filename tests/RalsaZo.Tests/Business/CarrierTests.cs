using System;
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using RalsaZo.Business.Carrier.Mandae;
using RalsaZo.Models.Carrier;
using RalsaZo.Models.Common;
using Xunit;

namespace RalsaZo.Tests.Business
{
    public class CarrierTests
    {
        [Fact]
        public void MandaeSheetHasOneRowPerShipmentUnderItsTrackingId()
        {
            var shipment = new SaleOrderShipment { SaleOrderId = 1234 };
            shipment.Invoice.Date = new DateTime(2024, 1, 5);
            shipment.Invoice.Number = 77;
            shipment.DestinationAddress.ReceiverName = "Ana";

            byte[] sheet = new MandaeBusiness(InstallAttributes.CreateFake(42), null).ExportSheet(new List<SaleOrderShipment> { shipment });

            var rows = new HSSFWorkbook(new MemoryStream(sheet)).GetSheetAt(0);
            // LastRowNum is zero-based: 1 means a header row plus one shipment row.
            Assert.Equal(1, rows.LastRowNum);
            Assert.Equal("1234", rows.GetRow(1).GetCell(0).StringCellValue);
            // The id is 42 (the install given to CreateFake), then 240105 (the invoice date as
            // yyMMdd), then the order id 1234.
            Assert.Equal("422401051234", rows.GetRow(1).GetCell(1).StringCellValue);
            Assert.Equal("Ana", rows.GetRow(1).GetCell(2).StringCellValue);
            Assert.Equal("77", rows.GetRow(1).GetCell(12).StringCellValue);
        }
    }
}
