using System.IO;
using System.Linq;
using System.Net;
using CyraRel.Models;
using Xunit;

namespace RalsaZo.Tests.CyraRel
{
    /// <summary>
    /// The bar-tab, sync, log-in, payment and print jobs as the ERP's pages call them: JSON posted to the started program
    /// </summary>
    [Collection("CyraRel host")]
    public class BarTabHostTests
    {
        const string Install = "\"installId\":15301,\"installationDomain\":\"loja\",\"fullInstallationDomain\":\"loja.example\"";
        readonly CyraRelHostFixture host;

        public BarTabHostTests(CyraRelHostFixture host) { this.host = host; }

        static string Post(string job, string json = "") => MessageHostTests.Call("POST", job, "{" + Install + json + "}").Item2;

        static bool Ok(string answer) => answer.Contains("\"success\":true");

        static string SyncData() => Newtonsoft.Json.JsonConvert.ToString(RalsaZo.Utils.JsonHelper.Serialize(new RalsaZo.Models.Sync.SyncData
        {
            Companies = { new RalsaZo.Models.Sync.Company { ID = "1", Name = "Bar do Zé", CNPJ = "11222333000181", Domain = "loja", OmegaID = 15301 } },
            Users = { new RalsaZo.Models.Sync.User { ID = "10", Name = "Ana", Email = "ana@loja.example", Login = RalsaZo.Library.Security.RC4Helper.Encrypt(15301, "ana"), Password = RalsaZo.Utils.CryptographyHelper.GetHashedPassword("ana@loja.example", "segredo"), Number = 7, ShortPassword = "1234" } },
            BarTabs = Enumerable.Range(1, 3).Select(n => new RalsaZo.Models.Sync.BarTab { ID = n.ToString(), Number = n }).ToList(),
            ButtonGroupPrinters = new System.Collections.Generic.List<RalsaZo.Models.Sync.ButtonGroupPrinter>(),
            ButtonItemComboPrinters = new System.Collections.Generic.List<RalsaZo.Models.Sync.ButtonItemComboPrinter>(),
            ButtonComboItemPrinters = new System.Collections.Generic.List<RalsaZo.Models.Sync.ButtonComboItemPrinter>()
        }));

        const string TwoItems = ",\"UserID\":10,\"AttendantUserID\":10,\"Items\":[{\"ItemID\":\"100\",\"ItemName\":\"Cerveja\",\"ItemAmount\":1,\"ItemUnitValue\":9.5},{\"ItemID\":\"200\",\"ItemName\":\"Porção\",\"ItemAmount\":2,\"ItemUnitValue\":30,\"ChildrenConsumptionItems\":[{\"ItemID\":\"300\",\"ItemName\":\"Bacon\",\"ItemAmount\":1,\"ItemUnitValue\":5,\"ItemTotalValue\":5,\"IsAdditionalItem\":true}]}]";

        [Fact]
        public void SyncDesktopAndLogIn()
        {
            Assert.NotNull(host.MainForm);
            var folder = Path.GetDirectoryName(DatabaseConfig.CreateFromBaseRequest(new BaseRequest { installId = 15301 }).FilePath);
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);

            Assert.Contains("\"SyncRequired\":true", Post("SyncDesktop", ",\"IsSyncFull\":false,\"SyncData\":" + SyncData()));
            Assert.True(Ok(Post("SyncDesktop", ",\"IsSyncFull\":true,\"SyncData\":" + SyncData())));
            Assert.True(Ok(Post("SyncDesktop", ",\"IsSyncFull\":false,\"SyncData\":" + SyncData())));
            Assert.True(Ok(Post("LogIn", ",\"Login\":\"ana\",\"Password\":\"segredo\"")));
            Assert.False(Ok(Post("LogIn", ",\"Login\":\"ana\",\"Password\":\"errada\"")));
        }

        [Fact]
        public void BarTabJobs()
        {
            SyncDesktopAndLogIn();
            Assert.True(Ok(Post("GetBarTabData")));
            Assert.True(Ok(Post("CheckBarTabNumberAndAttendantUserNumber", ",\"BarTabNumber\":1,\"AttendantUserNumber\":7")));
            Assert.True(Ok(Post("CheckAttendantShortPassword", ",\"ShortPassword\":\"1234\"")));
            Assert.True(Ok(Post("SendConsumption", ",\"BarTabNumber\":1" + TwoItems)));
            Assert.Contains("Porção", Post("GetBarTab", ",\"BarTabNumber\":1"));
            Assert.Contains("Cerveja", Post("GetConsumption", ",\"ConsumptionID\":1"));
            Assert.Contains("\"InUseQuantity\":1", Post("ListBarTab"));
            var refused = Post("RequestConsumptionBill", ",\"BarTabNumber\":1,\"UserID\":10,\"ClientCnpj\":\"11.222.333/0001-82\"");
            Assert.True(!Ok(refused) && refused.Contains("CNPJ (11222333000182)"));
            using (new PrintingTests())
            {
                var bill = Assert.Single(PrintingTests.Printed(1, () => Assert.True(Ok(Post("RequestConsumptionBill", ",\"BarTabNumber\":1,\"UserID\":10,\"ClientQuantity\":2,\"ClientCnpj\":\"11.222.333/0001-81\"")))));
                foreach (var line in new[] { "CERVEJA", "PORÇÃO", "BACON", @"SUBTOTAL:\s+R\$ 74[,.]50", @"VALOR POR PESSOAS: 37[,.]25" })
                    Assert.Matches(line, bill);
            }
            Assert.True(Ok(Post("ReopenConsumptionBill", ",\"BarTabNumber\":1,\"UserID\":10")));
            Assert.True(Ok(Post("TransferConsumptionItems", ",\"UserID\":10,\"BarTabNumberFrom\":1,\"BarTabNumberTo\":2,\"ConsumptionItemIDs\":[2]")));
            Assert.True(Ok(Post("TransferConsumption", ",\"UserID\":10,\"BarTabNumberFrom\":2,\"BarTabNumberTo\":3")));
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(Post("GetBarTab", ",\"BarTabNumber\":3"), "Bacon"));
            Assert.True(Ok(Post("CancelConsumption", ",\"BarTabNumber\":3,\"ApprovalUserID\":10")));
            Assert.True(Ok(Post("SetConsumptionStatusInPayment", ",\"BarTabNumber\":1,\"OperationID\":\"op-1\",\"UserID\":10")));
            Assert.Contains("Cerveja", Post("GetConsumptionByOperationID", ",\"OperationID\":\"op-1\""));
            Assert.True(Ok(Post("ChangeConsumptionBillDates", ",\"OperationID\":\"op-1\",\"UserID\":10,\"FillRequestDate\":true")));
            Assert.True(Ok(Post("ClearConsumptionStatusInPayment", ",\"ConsumptionID\":\"1\",\"OperationID\":\"op-1\",\"ApprovalUserID\":10")));
            Assert.True(Ok(Post("SetConsumptionStatusInPayment", ",\"BarTabNumber\":1,\"OperationID\":\"op-2\",\"UserID\":10")));
            Assert.True(Ok(Post("CloseConsumption", ",\"OperationID\":\"op-2\",\"UserID\":10")));
            Assert.Contains("\"InUseQuantity\":0", Post("ListBarTab"));
        }

        [Fact]
        public void ClearConsumptionStatusInPaymentByConsumptionID()
        {
            SyncDesktopAndLogIn();
            Assert.True(Ok(Post("SendConsumption", ",\"BarTabNumber\":2" + TwoItems)));
            Assert.True(Ok(Post("SetConsumptionStatusInPayment", ",\"BarTabNumber\":2,\"OperationID\":\"op-1\",\"UserID\":10")));
            Assert.True(Ok(Post("ClearConsumptionStatusInPayment", ",\"ConsumptionID\":\"1\",\"ApprovalUserID\":10")));
            Assert.DoesNotContain("Cerveja", Post("GetConsumptionByOperationID", ",\"OperationID\":\"op-1\""));
        }

        [Fact]
        public void PrintDeliveryConsumptionKitchenChangesFailsBeforeTheFirstSync()
        {
            Assert.NotNull(host.MainForm);
            var folder = Path.GetDirectoryName(DatabaseConfig.CreateFromBaseRequest(new BaseRequest { installId = 15309 }).FilePath);
            try
            {
                Assert.False(Ok(MessageHostTests.Call("POST", "PrintDeliveryConsumptionKitchenChanges", "{\"installId\":15309,\"ConsumptionItems\":[],\"TotalPrinterCount\":1}").Item2));
            }
            finally
            {
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void PaymentPagesAndPrintJobs()
        {
            SyncDesktopAndLogIn();
            foreach (var page in new[] { "PaymentRequest", "PaymentCancelRequest", "PaymentReturnRequest" }.Select(job => MessageHostTests.Call("GET", job, null)))
            {
                Assert.StartsWith("<!DOCTYPE html>", page.Item2);
                Assert.StartsWith("text/html", page.Item3[HttpResponseHeader.ContentType]);
            }

            using (new PrintingTests())
            {
                Assert.Single(PrintingTests.Printed(1, () => Assert.True(Ok(Post("PrintDeliveryConsumptionKitchenChanges", ",\"DeliveryConsumption\":{\"Sequence\":3,\"Attendant\":{\"Name\":\"Ana\"}},\"ConsumptionItems\":[{\"ItemName\":\"Pizza\",\"ItemAmount\":1,\"IsNew\":true,\"PrinterNumbers\":\"1\"}],\"TotalPrinterCount\":1")))));
                var tickets = PrintingTests.Printed(2, () => Assert.True(Ok(Post("PrintItemTickects", ",\"CompanyName\":\"Bar do Zé\",\"ItemList\":\"[{\\\"Name\\\":\\\"Ficha\\\",\\\"Amount\\\":2}]\""))));
                Assert.Equal(2, tickets.Count);
                Assert.All(tickets, a => Assert.Contains("FICHA", a));
            }
        }
    }
}
