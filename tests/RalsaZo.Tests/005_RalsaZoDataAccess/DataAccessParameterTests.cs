using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using RalsaZo.DataAccess;
using RalsaZo.DataAccess.Configuration;
using RalsaZo.DataAccess.Partners;
using RalsaZo.DataAccess.Sale;
using RalsaZo.DataAccess.Person;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Queue;
using RalsaZo.Models.Sale;
using Xunit;

namespace RalsaZo.Tests.DataAccess
{
    public class DataAccessParameterTests
    {
        // No connection string is set, so each call fails before reaching a server and the
        // parameters it built are logged with the error.
        private class RecordingLogger : ILogger
        {
            public string Details;
            public string ApplicationName { get; set; }
            public IRequestInfo RequestInfo { get; set; }
            public Dictionary<string, string> ConnectionStrings { get; set; }
            public Dictionary<string, string> AppSettings { get; set; } = new Dictionary<string, string> { { "Environment", "Development" } };
            public void WriteRequestLog(IRequestInfo requestInfo, string details = null) { }
            public void WriteRequestEndLog(IRequestInfo requestInfo, long? elapsedTime, int? httpStatusCode, string details = null) { }
            public void WriteMessage(string message, string details, MethodBase method, long? elapsedTime = null) { }
            public void WriteError(Exception exception, string message, string details, MethodBase method, long? elapsedTime = null) { Details = details; }
            public void WriteEvent(string message, string details = null, MethodBase method = null, long? elapsedTime = null) { }
            public void WriteDbExecution(string message, string details, MethodBase method, long? elapsedTime = null) { }
            public void WriteBugReport(string message, string details) { }
            public void WriteCacheGet(string message, string details = null, MethodBase method = null, long? elapsedTime = null) { }
            public void WriteCacheSet(string message, string details = null, MethodBase method = null, long? elapsedTime = null) { }
        }

        [Fact]
        public void PagedListGoesToErpWithPageAndOnlyTheFiltersGiven()
        {
            var logger = new RecordingLogger();
            var dataAccess = new DocumentTypeDataAccess(InstallAttributes.CreateFake(7), logger);

            var error = Assert.Throws<InvalidOperationException>(() => dataAccess.GetPagedList(2, 10, ""));
            Assert.Contains("DocumentTypePagedList", error.Message);
            Assert.Contains("\"erp\"", error.InnerException.Message);
            Assert.Equal("@installID=7, @page=2, @pageSize=10", logger.Details);

            Assert.Throws<InvalidOperationException>(() => dataAccess.GetPagedList(1, 20, "nf"));
            Assert.EndsWith("@name=\"nf\"", logger.Details);
        }

        [Fact]
        public void BarTabPrinterTableNumbersOnlyPrintersInUseAcrossTabs()
        {
            var tabs = new List<BarTab>
            {
                new BarTab { BarTabID = 5, BarTabPrinters = new List<PosBarTabPrinter> { new PosBarTabPrinter { PrinterNumber = 1, InUse = true }, new PosBarTabPrinter { PrinterNumber = 2 }, new PosBarTabPrinter { PrinterNumber = 3, InUse = true } } },
                new BarTab { BarTabID = 6 },
                new BarTab { BarTabID = 8, BarTabPrinters = new List<PosBarTabPrinter> { new PosBarTabPrinter { PrinterNumber = 2, InUse = true } } }
            };
            var build = typeof(BarTabConfigurationDataAccess).GetMethod("CreatePosBartabPrintersParameter", BindingFlags.NonPublic | BindingFlags.Instance);

            var table = (DataTable)build.Invoke(new BarTabConfigurationDataAccess(InstallAttributes.CreateFake(7), new RecordingLogger()), new object[] { tabs });

            Assert.Equal(3, table.Rows.Count);
            Assert.Equal(new object[] { 5L, 1L, 1 }, table.Rows[0].ItemArray);
            Assert.Equal(new object[] { 5L, 2L, 3 }, table.Rows[1].ItemArray);
            Assert.Equal(new object[] { 8L, 3L, 2 }, table.Rows[2].ItemArray);
        }

        [Fact]
        public void PickingOrderStatusPrintedSendsOnlyThePrintingDate()
        {
            var logger = new RecordingLogger();
            var dataAccess = new PickingOrderDataAccess(InstallAttributes.CreateFake(7), logger);

            Assert.Throws<InvalidOperationException>(() => dataAccess.UpdatePickingOrderStatus(3, PickingOrderStatusEnum.Impresso));
            Assert.StartsWith("@InstallId=7, @PickingOrderId=3, @PrintingDate=", logger.Details);

            Assert.Throws<InvalidOperationException>(() => dataAccess.UpdatePickingOrderStatus(3, PickingOrderStatusEnum.Checkpoint, "nota"));
            Assert.Contains("@StatusId=4, @CheckpointDate=", logger.Details);
            Assert.EndsWith("@InvoiceHtml=\"nota\"", logger.Details);
        }

        [Fact]
        public void UserQueueWithNoDataForThePeriodIsSavedAsEmpty()
        {
            var queue = new UserQueue { OperationTicket = "t1", ResponseMessage = "Não existem dados para esse período", Status = QueueOperationStatusEnum.Success };

            Assert.Throws<InvalidOperationException>(() => new UserQueueDataAccess(InstallAttributes.CreateFake(7), new RecordingLogger()).Update(queue));

            Assert.Equal(QueueOperationStatusEnum.Emty, queue.Status);
        }

        [Fact]
        public void NewPartnerTransactionSendsItsDocument()
        {
            var logger = new RecordingLogger();
            var transaction = new PartnerTransaction { PartnerID = PartnersEnum.LetsBank, TransactionID = "123", Document = "Pagamento de boleto valor: 10" };

            Assert.Throws<InvalidOperationException>(() => new PartnerTransactionDataAccess(InstallAttributes.CreateFake(7), logger).Save(transaction));

            Assert.Contains("@Document=\"Pagamento de boleto valor: 10\"", logger.Details);
            Assert.DoesNotContain("SaleOrderPaymentID", logger.Details);
        }

        [Fact]
        public void SellerCommissionExportSendsTheCommissionRange()
        {
            var logger = new RecordingLogger();

            Assert.Throws<InvalidOperationException>(() => new SellerCommissionDataAccess(InstallAttributes.CreateFake(7), logger).Export(commissionFrom: 10m, commissionTo: 50.5m));

            Assert.Equal("@installID=7, @CommissionFrom=10.0, @CommissionTo=50.5", logger.Details);
        }
    }
}
