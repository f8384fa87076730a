using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CyraRel;
using CyraRel.BusinessDesktop;
using CyraRel.Models;
using Newtonsoft.Json;
using RalsaZo.Library.Security;
using RalsaZo.Utils;
using Sync = RalsaZo.Models.Sync;
using Xunit;

namespace RalsaZo.Tests.CyraRel
{
    /// <summary>
    /// Bar tabs on the local SQLite file, through the BusinessDesktop classes as CyraRel.Service.Message calls them
    /// </summary>
    public class BarTabTests
    {
        const int Attendant = 10, Cashier = 11;

        /// <summary>
        /// A new install (its own Database\{installId} folder) after a full sync of one company, two users and bar tabs 1 to 3
        /// </summary>
        static DatabaseConfig NewInstall(int installId, bool sync = true)
        {
            var config = DatabaseConfig.CreateFromBaseRequest(new BaseRequest { installId = installId });
            if (Directory.Exists(Path.GetDirectoryName(config.FilePath)))
                Directory.Delete(Path.GetDirectoryName(config.FilePath), true);
            if (sync)
                Assert.True(SyncDesktop(installId, true, SeedData(installId)).success);
            return config;
        }

        static SyncDesktopResponse SyncDesktop(int installId, bool full, Sync.SyncData data) =>
            new global::CyraRel.BusinessDesktop.Sync(DatabaseConfig.CreateFromBaseRequest(new BaseRequest { installId = installId }))
                .ExecuteSync(new SyncDesktopRequest { installId = installId, fullInstallationDomain = "loja.example", IsSyncFull = full, SyncData = JsonHelper.Serialize(data) });

        static Sync.SyncData SeedData(int installId) => new Sync.SyncData
        {
            Companies = new List<Sync.Company> { new Sync.Company { ID = "1", Name = "Bar do Zé", CNPJ = "11222333000181", Domain = "loja", OmegaID = installId, UseBarTab = 1 } },
            Users = new List<Sync.User>
            {
                new Sync.User { ID = Attendant.ToString(), Name = "Ana", Email = "ana@loja.example", Login = RC4Helper.Encrypt(installId, "ana"), Password = CryptographyHelper.GetHashedPassword("ana@loja.example", "segredo"), Number = 7, ShortPassword = "1234" },
                new Sync.User { ID = Cashier.ToString(), Name = "Caio", Email = "caio@loja.example", Number = 8 }
            },
            BarTabs = Enumerable.Range(1, 3).Select(n => new Sync.BarTab { ID = n.ToString(), Number = n, IsBartab = true }).ToList(),
            ButtonGroupPrinters = new List<Sync.ButtonGroupPrinter>(),
            ButtonItemComboPrinters = new List<Sync.ButtonItemComboPrinter>(),
            ButtonComboItemPrinters = new List<Sync.ButtonComboItemPrinter>()
        };

        static Sync.ConsumptionItem Item(string id, string name, double amount, double value) =>
            new Sync.ConsumptionItem { ItemID = id, ItemName = name, ItemAmount = amount, ItemUnitValue = value };

        /// <summary>
        /// Sends two items (a beer and two portions) to the bar tab
        /// </summary>
        static SendConsumptionResponse SendTwoItems(DatabaseConfig config, int barTabNumber) =>
            new BarTab(config).SendConsumption(new SendConsumptionRequest
            {
                BarTabNumber = barTabNumber, UserID = Attendant, AttendantUserID = Attendant, ClientQuantity = 2,
                Items = new List<Sync.ConsumptionItem> { Item("100", "Cerveja", 1, 9.5), Item("200", "Porção", 2, 30) }
            });

        [Fact]
        public void SyncDesktop_PartialBeforeFull_AsksForFull_FullStoresEncryptedFile_PartialDeletes()
        {
            NewInstall(15001, false);
            var first = SyncDesktop(15001, false, SeedData(15001));
            Assert.True(first.SyncRequired);
            Assert.Equal(UtilsDesktop.GetAppGlobalConfiguration().ERROR_SYNC_FULL_REQUIRED, first.message);

            var config = NewInstall(15001);
            var header = new byte[16];
            using (var file = File.OpenRead(config.FilePath)) file.Read(header, 0, 16);
            Assert.NotEqual("SQLite format 3\0", Encoding.ASCII.GetString(header));

            var partial = SeedData(15001);
            partial.BarTabs.RemoveAt(2);
            partial.BarTabsIdsList = new List<long> { 1, 2 };
            Assert.True(SyncDesktop(15001, false, partial).success);
            Assert.Equal(new[] { 1, 2 }, new BarTab(config).ListBarTab(new ListBarTabRequest()).BarTabs.Select(a => a.Number));
        }

        [Fact]
        public void LogIn_RightAndWrongPassword()
        {
            var security = new Security(NewInstall(15002));

            var right = security.LogIn(new LogInRequest { Login = "ana", Password = "segredo" });
            Assert.True(right.success, right.message);
            Assert.Equal("Ana", right.User.Name);
            Assert.Null(right.User.Password);
            Assert.Equal(15002, right.InstallSummaryInfo.InstallID);

            var wrong = security.LogIn(new LogInRequest { Login = "ana", Password = "errada" });
            Assert.False(wrong.success);
            Assert.True(wrong.InvalidUserOrPassword);
            Assert.False(security.LogIn(new LogInRequest { Login = "bia", Password = "segredo" }).success);
        }

        [Fact]
        public void Attendant_Checks_NumberAndShortPassword()
        {
            var barTab = new BarTab(NewInstall(15003));

            Assert.True(barTab.CheckBarTabNumberAndAttendantUserNumber(new CheckBarTabNumberAndAttendantUserNumberRequest { BarTabNumber = 2, AttendantUserNumber = 7 }).success);
            Assert.False(barTab.CheckBarTabNumberAndAttendantUserNumber(new CheckBarTabNumberAndAttendantUserNumberRequest { BarTabNumber = 9, AttendantUserNumber = 7 }).success);
            Assert.False(barTab.CheckBarTabNumberAndAttendantUserNumber(new CheckBarTabNumberAndAttendantUserNumberRequest { BarTabNumber = 2, AttendantUserNumber = 99 }).success);
            Assert.True(barTab.CheckAttendantShortPassword(new CheckAttendantShortPasswordRequest { ShortPassword = "1234" }).success);
            Assert.False(barTab.CheckAttendantShortPassword(new CheckAttendantShortPasswordRequest { ShortPassword = "0000" }).success);
        }

        [Fact]
        public void SendConsumption_TwoItems_ShowInGetBarTab_GetConsumption_ListBarTab_GetBarTabData()
        {
            var config = NewInstall(15004);
            var barTab = new BarTab(config);

            var sent = SendTwoItems(config, 1);
            Assert.True(sent.success, sent.message);
            Assert.Equal(2, sent.Consumption.Items.Count);

            var got = barTab.GetBarTab(new GetBarTabRequest { BarTabNumber = 1 });
            Assert.True(got.success, got.message);
            Assert.Equal(sent.Consumption.ID, got.BarTab.ConsumptionID);
            Assert.Equal(new[] { 9.5, 60.0 }, got.Consumption.Items.Select(a => a.ItemTotalValue));

            var consumption = barTab.GetConsumption(new GetConsumptionRequest { ConsumptionID = sent.Consumption.ID });
            Assert.Equal(new[] { "Cerveja", "Porção" }, consumption.Consumption.Items.Select(a => a.ItemName));

            var list = barTab.ListBarTab(new ListBarTabRequest());
            Assert.Equal(3, list.TotalQuantity);
            Assert.Equal(1, list.InUseQuantity);

            var data = barTab.GetBarTabData(new GetBarTabDataRequest());
            Assert.True(data.success, data.message);
            Assert.Equal("Bar do Zé", data.Companies.Single().Name);
            Assert.Null(data.BarTabs.First().ConsumptionOperationID);

            Assert.True(SendTwoItems(config, 1).success);
            Assert.Equal(4, barTab.GetBarTab(new GetBarTabRequest { BarTabNumber = 1 }).Consumption.Items.Count);
            Assert.False(SendTwoItems(config, 9).success);
        }

        [Fact]
        public void Transfer_ItemsThenWholeConsumption()
        {
            var config = NewInstall(15005);
            var barTab = new BarTab(config);
            var items = SendTwoItems(config, 1).Consumption.Items;

            var moved = barTab.TransferConsumptionItems(new TransferConsumptionItemsRequest { UserID = Attendant, BarTabNumberFrom = 1, BarTabNumberTo = 2, ConsumptionItemIDs = new[] { items[1].ID }, Name = "Ana", Date = DateTime.Now });
            Assert.True(moved.success, moved.message);
            Assert.Equal(new[] { "Porção" }, barTab.GetBarTab(new GetBarTabRequest { BarTabNumber = 2 }).Consumption.Items.Select(a => a.ItemName));

            var invalid = barTab.TransferConsumptionItems(new TransferConsumptionItemsRequest { UserID = Attendant, BarTabNumberFrom = 1, BarTabNumberTo = -1 });
            Assert.True(invalid.ErrorInvalidBarTabTo);
            Assert.False(invalid.ErrorInvalidBarTabFrom);

            var whole = barTab.TransferConsumption(new TransferConsumptionRequest { UserID = Attendant, BarTabNumberFrom = 1, BarTabNumberTo = 3, Name = "Ana", Date = DateTime.Now });
            Assert.True(whole.success, whole.message);
            Assert.Contains("Cerveja", barTab.GetBarTab(new GetBarTabRequest { BarTabNumber = 3 }).Consumption.Items.Where(a => !a.IsCanceled).Select(a => a.ItemName));
        }

        [Fact]
        public void CancelConsumption_FreesTheBarTab()
        {
            var config = NewInstall(15006);
            var barTab = new BarTab(config);
            SendTwoItems(config, 2);

            var canceled = barTab.CancelConsumption(new CancelConsumptionRequest { BarTabNumber = 2, ApprovalUserID = Cashier });
            Assert.True(canceled.success, canceled.message);
            Assert.Equal(0, barTab.ListBarTab(new ListBarTabRequest()).InUseQuantity);
        }

        [Fact]
        public void Bill_RequestReopenAndChangeDates()
        {
            var config = NewInstall(15007);
            var barTab = new BarTab(config);
            var consumptionID = SendTwoItems(config, 1).Consumption.ID;
            Sync.Consumption Consumption() => barTab.GetConsumption(new GetConsumptionRequest { ConsumptionID = consumptionID }).Consumption;

            var requested = barTab.RequestConsumptionBill(new RequestConsumptionBillRequest { BarTabNumber = 1, UserID = Attendant, ClientQuantity = 2 });
            Assert.True(requested.success, requested.message);
            Assert.NotNull(Consumption().BillRequestDate);
            Assert.False(barTab.RequestConsumptionBill(new RequestConsumptionBillRequest { BarTabNumber = 1, UserID = Attendant, ClientCpf = "123" }).success);

            var reopened = barTab.ReopenConsumptionBill(new ReopenConsumptionBillRequest { BarTabNumber = 1, UserID = Cashier });
            Assert.True(reopened.success, reopened.message);
            Assert.Null(Consumption().BillRequestDate);

            barTab.SetConsumptionStatusInPayment(new SetConsumptionStatusInPaymentRequest { BarTabNumber = 1, OperationID = "op-7", UserID = Cashier });
            var changed = barTab.ChangeConsumptionBillDates(new ChangeConsumptionBillDatesRequest { OperationID = "op-7", UserID = Cashier, FillRequestDate = true, FillPrintDate = true });
            Assert.True(changed.success, changed.message);
            Assert.NotNull(Consumption().BillPrintDate);
        }

        [Fact]
        public void Payment_SetStatus_GetByOperation_Clear_Close()
        {
            var config = NewInstall(15008);
            var barTab = new BarTab(config);
            var consumptionID = SendTwoItems(config, 1).Consumption.ID;

            var inPayment = barTab.SetConsumptionStatusInPayment(new SetConsumptionStatusInPaymentRequest { BarTabNumber = 1, OperationID = "op-1", UserID = Cashier });
            Assert.True(inPayment.success, inPayment.message);
            Assert.Equal(consumptionID, barTab.GetConsumptionByOperationID(new GetConsumptionByOperationIDRequest { OperationID = "op-1" }).Consumption.ID);

            var cleared = barTab.ClearConsumptionStatusInPayment(new ClearConsumptionStatusInPaymentRequest { ConsumptionID = consumptionID.ToString(), OperationID = "op-1", ApprovalUserID = Cashier });
            Assert.True(cleared.success, cleared.message);
            Assert.True(SendTwoItems(config, 1).success);

            barTab.SetConsumptionStatusInPayment(new SetConsumptionStatusInPaymentRequest { BarTabNumber = 1, OperationID = "op-2", UserID = Cashier });
            var closed = barTab.CloseConsumption(new CloseConsumptionRequest { OperationID = "op-2", UserID = Cashier });
            Assert.True(closed.success, closed.message);
            Assert.Equal(0, barTab.ListBarTab(new ListBarTabRequest()).InUseQuantity);
        }

        [Fact]
        public void PaymentPages_AreHtml()
        {
            var pages = new[] { new BarTabPayment().GetPaymentPage(), new BarTabPayment().GetPaymentCancelPage(), new BarTabPayment().GetPaymentReturnPage() };
            var html = pages.Select(a => new StreamReader(a).ReadToEnd()).ToList();
            Assert.All(html, a => Assert.StartsWith("<!DOCTYPE html>", a));
            Assert.Equal(3, html.Distinct().Count());
        }
    }
}
