/*
 * Tests the parameters that data access classes send for their database calls, without any
 * database present. Each test calls one method, expects InvalidOperationException, and compares
 * the logged details with the expected comma-separated list of @name=value pairs. Strings appear
 * in double quotes, a missing value appears as null, and filters that are not given are left out.
 * Private DataTable builders are reached through reflection and their rows are compared directly.
 * Other tests check changes the call makes to its input objects, such as a status or temporary
 * ids, before it fails.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using RalsaZo.DataAccess;
using RalsaZo.DataAccess.Configuration;
using RalsaZo.DataAccess.Partners;
using RalsaZo.DataAccess.Financial;
using RalsaZo.DataAccess.General;
using RalsaZo.DataAccess.Sale;
using RalsaZo.DataAccess.Person;
using RalsaZo.DataAccess.Pos;
using RalsaZo.DataAccess.Ecommerce;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Partners.DeliveryApps;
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
            /// <summary>
            /// Each WriteError call overwrites this field, so it holds only the details of the
            /// latest failure; it stays null until one is logged.
            /// </summary>
            public string Details;
            public string ApplicationName { get; set; }
            public IRequestInfo RequestInfo { get; set; }
            public Dictionary<string, string> ConnectionStrings { get; set; }
            /// <summary>
            /// AppSettings starts with Environment set to Development. Every other member returns
            /// null or does nothing.
            /// </summary>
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

            // Page 2 of size 10 with an empty name sends only installID, page and pageSize; the
            // empty name filter is dropped.
            var error = Assert.Throws<InvalidOperationException>(() => dataAccess.GetPagedList(2, 10, ""));
            Assert.Contains("DocumentTypePagedList", error.Message);
            // The inner exception names the erp connection that the paged list is sent to.
            Assert.Contains("\"erp\"", error.InnerException.Message);
            Assert.Equal("@installID=7, @page=2, @pageSize=10", logger.Details);

            Assert.Throws<InvalidOperationException>(() => dataAccess.GetPagedList(1, 20, "nf"));
            // A name that is not empty is appended last as @name, in quotes.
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
            // CreatePosBartabPrintersParameter is private, so it is invoked through reflection
            // with the tab list.
            var build = typeof(BarTabConfigurationDataAccess).GetMethod("CreatePosBartabPrintersParameter", BindingFlags.NonPublic | BindingFlags.Instance);

            var table = (DataTable)build.Invoke(new BarTabConfigurationDataAccess(InstallAttributes.CreateFake(7), new RecordingLogger()), new object[] { tabs });

            // Only the three printers marked InUse become rows. Tab 6 has no printer list and adds
            // no row, and the unused printer 2 of tab 5 is skipped.
            Assert.Equal(3, table.Rows.Count);
            // A row holds the tab id as a long, a counter as a long that runs 1, 2, 3 across all
            // tabs, and the printer number as an int. The row for tab 8 therefore gets counter 3
            // and printer 2.
            Assert.Equal(new object[] { 5L, 1L, 1 }, table.Rows[0].ItemArray);
            Assert.Equal(new object[] { 5L, 2L, 3 }, table.Rows[1].ItemArray);
            Assert.Equal(new object[] { 8L, 3L, 2 }, table.Rows[2].ItemArray);
        }

        [Fact]
        public void PickingOrderStatusPrintedSendsOnlyThePrintingDate()
        {
            var logger = new RecordingLogger();
            var dataAccess = new PickingOrderDataAccess(InstallAttributes.CreateFake(7), logger);

            // The Impresso status sends the printing date right after the order id, with no
            // @StatusId between them.
            Assert.Throws<InvalidOperationException>(() => dataAccess.UpdatePickingOrderStatus(3, PickingOrderStatusEnum.Impresso));
            Assert.StartsWith("@InstallId=7, @PickingOrderId=3, @PrintingDate=", logger.Details);

            Assert.Throws<InvalidOperationException>(() => dataAccess.UpdatePickingOrderStatus(3, PickingOrderStatusEnum.Checkpoint, "nota"));
            // The Checkpoint status sends @StatusId=4 with a checkpoint date, and the given
            // invoice text comes last as @InvoiceHtml.
            Assert.Contains("@StatusId=4, @CheckpointDate=", logger.Details);
            Assert.EndsWith("@InvoiceHtml=\"nota\"", logger.Details);
        }

        [Fact]
        public void UserQueueWithNoDataForThePeriodIsSavedAsEmpty()
        {
            // The status is Success, but the response message says the period has no data.
            var queue = new UserQueue { OperationTicket = "t1", ResponseMessage = "Não existem dados para esse período", Status = QueueOperationStatusEnum.Success };

            Assert.Throws<InvalidOperationException>(() => new UserQueueDataAccess(InstallAttributes.CreateFake(7), new RecordingLogger()).Update(queue));

            // The status becomes Emty on the caller's object before the call fails, so the change
            // holds even though nothing was saved.
            Assert.Equal(QueueOperationStatusEnum.Emty, queue.Status);
        }

        [Fact]
        public void NewPartnerTransactionSendsItsDocument()
        {
            var logger = new RecordingLogger();
            var transaction = new PartnerTransaction { PartnerID = PartnersEnum.LetsBank, TransactionID = "123", Document = "Pagamento de boleto valor: 10" };

            Assert.Throws<InvalidOperationException>(() => new PartnerTransactionDataAccess(InstallAttributes.CreateFake(7), logger).Save(transaction));

            // The document text is sent quoted as @Document, and no SaleOrderPaymentID appears
            // anywhere in the details for this transaction.
            Assert.Contains("@Document=\"Pagamento de boleto valor: 10\"", logger.Details);
            Assert.DoesNotContain("SaleOrderPaymentID", logger.Details);
        }

        [Fact]
        public void SellerCommissionExportSendsTheCommissionRange()
        {
            var logger = new RecordingLogger();

            Assert.Throws<InvalidOperationException>(() => new SellerCommissionDataAccess(InstallAttributes.CreateFake(7), logger).Export(commissionFrom: 10m, commissionTo: 50.5m));

            // The logged details show 10m as 10.0 and 50.5m as 50.5.
            Assert.Equal("@installID=7, @CommissionFrom=10.0, @CommissionTo=50.5", logger.Details);
        }

        [Fact]
        public void PosOperationExportSendsBothTypeAndEmployee()
        {
            var logger = new RecordingLogger();

            Assert.Throws<InvalidOperationException>(() => new PosOperationDataAccess(InstallAttributes.CreateFake(7), logger).Export(posOperationTypeID: 2, employeeID: 5));

            // posOperationTypeID 2 is sent under the name @ClientID, next to @EmployeeID=5.
            Assert.Equal("@installID=7, @ClientID=2, @EmployeeID=5", logger.Details);
        }

        [Fact]
        public void PagSeguroAuthorizationSendsThePublicKey()
        {
            var logger = new RecordingLogger();

            Assert.Throws<InvalidOperationException>(() => new EcommerceDataAccess(InstallAttributes.CreateFake(7), logger).UpdatePagSeguroAuthorization(1, "token", "chave-publica"));

            // The public key, the third argument, is sent as a quoted string.
            Assert.Contains("\"chave-publica\"", logger.Details);
        }

        [Fact]
        public void NewPosButtonsGetTempIdsApartFromStoredIds()
        {
            // New objects have no stored id, while the stored ones have ids 1, 2001 and 4002.
            var newButton = new PosButton { Name = "Novo", PosButtonComboPrinterList = new List<PosButtonComboPrinter>() };
            newButton.PosButtonItemList.Add(new PosButtonItem { Name = "Novo", PosButtonComboItemPrinter = new List<PosButtonComboItemPrinter>() });
            var storedButton = new PosButton { PosButtonID = 2001, Name = "Salvo", PosButtonComboPrinterList = new List<PosButtonComboPrinter>() };
            storedButton.PosButtonItemList.Add(new PosButtonItem { PosButtonItemID = 4002, Name = "Salvo", PosButtonComboItemPrinter = new List<PosButtonComboItemPrinter>() });
            var newGroup = new PosButtonGroup { Name = "Novo", PosButtonGroupPrinterList = new List<PosButtonGroupPrinter>() };
            newGroup.PosButtonList.Add(newButton);
            var storedGroup = new PosButtonGroup { PosButtonGroupID = 1, Name = "Salvo", PosButtonGroupPrinterList = new List<PosButtonGroupPrinter>() };
            storedGroup.PosButtonList.Add(storedButton);

            // Save assigns TempID values before it fails.
            Assert.Throws<InvalidOperationException>(() => new PosButtonGroupDataAccess(InstallAttributes.CreateFake(7), new RecordingLogger()).Save(new List<PosButtonGroup> { newGroup, storedGroup }));

            // At each level (group, button and button item) a new object's TempID must differ from
            // the stored object's, so a generated id cannot collide with a stored one.
            Assert.NotEqual(storedGroup.TempID, newGroup.TempID);
            Assert.NotEqual(storedButton.TempID, newButton.TempID);
            Assert.NotEqual(storedButton.PosButtonItemList[0].TempID, newButton.PosButtonItemList[0].TempID);
        }

        [Fact]
        public void AcceptedSuggestedEventDateIsReadDayFirst()
        {
            var logger = new RecordingLogger();
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Under en-US, 05/03/2026 would read as May 3. The previous culture is restored in
            // finally whatever the outcome.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            try
            {
                Assert.Throws<InvalidOperationException>(() => new ReceivableReconciliationDataAccess(InstallAttributes.CreateFake(7), logger).AcceptSuggestedEvent(new ReceivableReconciliationEntry { Date = "05/03/2026" }));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }

            // The date is sent as March 5, 2026, so the string was parsed day first whatever the
            // thread culture.
            Assert.Contains("@Date=\"2026-03-05T00:00:00\"", logger.Details);
        }

        [Fact]
        public void OptionPartnerPricesGoInTheGroupBuildersColumnOrder()
        {
            var option = new DeliveryAppsItemOption { PartnersData = new List<DeliveryAppsItemOptionPartnerData> { new DeliveryAppsItemOptionPartnerData { DeliveryAppsItemOptionID = 4, ExternalCode = "x", OriginalValue = 12m, SaleValue = 10m } } };
            var dataAccess = new DeliveryAppsDataAccess(InstallAttributes.CreateFake(7), new RecordingLogger());
            // Both builders are private: one takes a single option, and the other takes a group of
            // options.
            var fromOption = typeof(DeliveryAppsDataAccess).GetMethod("CreateDeliveryAppsItemOptionPartnerDataParameterFromOption", BindingFlags.NonPublic | BindingFlags.Instance);
            var fromGroup = typeof(DeliveryAppsDataAccess).GetMethod("CreateDeliveryAppsItemOptionPartnerDataParameterFromGroup", BindingFlags.NonPublic | BindingFlags.Instance);

            var optionTable = (DataTable)fromOption.Invoke(dataAccess, new object[] { option });
            var groupTable = (DataTable)fromGroup.Invoke(dataAccess, new object[] { new DeliveryAppsItemOptionGroup { Options = new List<DeliveryAppsItemOption> { option } } });

            // The group that holds the same option must yield the same values in the same column
            // order as the option alone.
            Assert.Equal(groupTable.Rows[0].ItemArray, optionTable.Rows[0].ItemArray);
        }

        [Fact]
        public void FiscalConfigWithoutCertificateDateSendsNoDate()
        {
            var logger = new RecordingLogger();

            Assert.Throws<InvalidOperationException>(() => new FiscalDataAccess(InstallAttributes.CreateFake(7), logger).Update(new RalsaZo.Models.Fiscal.Fiscal { HostedCertificateDate = DateTime.MinValue }));

            // A HostedCertificateDate of DateTime.MinValue is sent as null instead of as a date.
            Assert.Contains("@HostedCertificateDate=null", logger.Details);
        }

        [Fact]
        public void InvoiceUpdateSendsConsignorCpf()
        {
            var logger = new RecordingLogger();
            var invoice = new RalsaZo.Models.Fiscal.Invoice
            {
                Items = new List<RalsaZo.Models.Fiscal.InvoiceItem>(),
                InvoiceCarrier = new RalsaZo.Models.Fiscal.InvoiceCarrier(),
                Company = new RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration(),
                CompanyFatAddress = new RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress(),
                ConsignorInvoice = new RalsaZo.Models.Person.PersonInvoice { Cpf = "123.456.789-09" }
            };

            Assert.Throws<InvalidOperationException>(() => new RalsaZo.DataAccess.Fiscal.InvoiceDataAccess(InstallAttributes.CreateFake(7), logger).Update(invoice));

            // The CPF 123.456.789-09 is sent with its dots and dash removed, as 12345678909.
            Assert.Contains("@ConsignorCnpjCpf=\"12345678909\"", logger.Details);
        }

        [Fact]
        public void TaxMatrixPagedListSendsTheTaxAndActivityFilters()
        {
            var logger = new RecordingLogger();

            Assert.Throws<InvalidOperationException>(() => new RalsaZo.DataAccess.Tax.TaxMatrixDataAccess(InstallAttributes.CreateFake(7), logger).GetPagedList(taxClassID: 2, taxTributeID: 1, activityCodeName: "0107", taxationCode: "01"));

            // Page and PageSize default to 1 and 20 when not given, and the four filters follow in
            // the order shown.
            Assert.Equal("@installID=7, @Page=1, @PageSize=20, @TaxClassID=2, @TaxTributeID=1, @ActivityCodeName=\"0107\", @TaxationCode=\"01\"", logger.Details);
        }
    }
}
