using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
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
    /// Bar tabs on the local SQLite file, through the BusinessDesktop classes as CyraRel.Service.Message calls them: the rules,
    /// branches and refusals that the jobs' host tests (BarTabHostTests) don't reach
    /// </summary>
    public class BarTabTests
    {
        /// <summary>
        /// User ID of the one seeded user, sent as both UserID and AttendantUserID. Its attendant
        /// Number is 7, the value the attendant checks match against.
        /// </summary>
        const int Attendant = 10;

        /// <summary>
        /// A new install (its own Database\{installId} folder) after a full sync of one company, one user and bar tabs 1 to 3
        /// </summary>
        static DatabaseConfig NewInstall(int installId)
        {
            // Each test passes its own installId, so each works on its own file and no test sees
            // another's bar tabs.
            var config = DatabaseConfig.CreateFromBaseRequest(new BaseRequest { installId = installId });
            // Deleting the install folder makes the full sync below start from no file at all.
            if (Directory.Exists(Path.GetDirectoryName(config.FilePath)))
                Directory.Delete(Path.GetDirectoryName(config.FilePath), true);
            Assert.True(SyncDesktop(installId, true, SeedData(installId)).success);
            return config;
        }

        static SyncDesktopResponse SyncDesktop(int installId, bool full, Sync.SyncData data) =>
            new global::CyraRel.BusinessDesktop.Sync(DatabaseConfig.CreateFromBaseRequest(new BaseRequest { installId = installId }))
                .ExecuteSync(new SyncDesktopRequest { installId = installId, fullInstallationDomain = "loja.example", IsSyncFull = full, SyncData = JsonHelper.Serialize(data) });

        static Sync.SyncData SeedData(int installId) => new Sync.SyncData
        {
            Companies = new List<Sync.Company> { new Sync.Company { ID = "1", Name = "Bar do Zé", CNPJ = "11222333000181", Domain = "loja", OmegaID = installId, UseBarTab = 1 } },
            Users = new List<Sync.User> { new Sync.User { ID = Attendant.ToString(), Name = "Ana", Email = "ana@loja.example", Login = RC4Helper.Encrypt(installId, "ana"), Password = CryptographyHelper.GetHashedPassword("ana@loja.example", "segredo"), Number = 7, ShortPassword = "1234" } },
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
        public void SyncDesktop_FullStoresAnEncryptedFile_PartialReplacesTheBarTabsWithoutConsumption()
        {
            var config = NewInstall(15001);
            // A plain SQLite file begins with the 16-byte header "SQLite format 3\0". If the first
            // bytes differ, the file is not stored as plain SQLite.
            var header = new byte[16];
            using (var file = File.OpenRead(config.FilePath)) file.Read(header, 0, 16);
            Assert.NotEqual("SQLite format 3\0", Encoding.ASCII.GetString(header));

            var partial = SeedData(15001);
            // Drops bar tab 3. A partial sync that replaces the bar tabs must then list only 1 and
            // 2.
            partial.BarTabs.RemoveAt(2);
            Assert.True(SyncDesktop(15001, false, partial).success);
            Assert.Equal(new[] { 1, 2 }, new BarTab(config).ListBarTab(new ListBarTabRequest()).BarTabs.Select(a => a.Number));
        }

        [Fact]
        public void LogIn_AnswersTheUserWithoutItsPassword_RefusesAnUnknownLogin()
        {
            var security = new Security(NewInstall(15002));

            var right = security.LogIn(new LogInRequest { Login = "ana", Password = "segredo" });
            Assert.True(right.success, right.message);
            // The logged-in user comes back with a null Password.
            Assert.Null(right.User.Password);
            Assert.True(security.LogIn(new LogInRequest { Login = "bia", Password = "segredo" }).InvalidUserOrPassword);
        }

        [Fact]
        public void SendConsumption_TotalsEachItem_AddsToTheOpenConsumption()
        {
            var config = NewInstall(15004);

            Assert.True(SendTwoItems(config, 1).success);
            Assert.True(SendTwoItems(config, 1).success);
            var got = new BarTab(config).GetBarTab(new GetBarTabRequest { BarTabNumber = 1 });
            // ItemTotalValue is amount × unit value, so 1 × 9.5 = 9.5 and 2 × 30 = 60. The second
            // send adds to the open consumption, so four items show rather than two.
            Assert.Equal(new[] { 9.5, 60.0, 9.5, 60.0 }, got.Consumption.Items.Select(a => a.ItemTotalValue));
        }

        [Fact]
        public void UnknownBarTabAttendantShortPasswordTargetAndCpfAreRefused()
        {
            var config = NewInstall(15003);
            var barTab = new BarTab(config);

            // Only bar tabs 1 to 3 are seeded, so 9 is unknown even though attendant 7 exists.
            Assert.False(barTab.CheckBarTabNumberAndAttendantUserNumber(new CheckBarTabNumberAndAttendantUserNumberRequest { BarTabNumber = 9, AttendantUserNumber = 7 }).success);
            // Bar tab 2 exists but no attendant has number 99.
            Assert.False(barTab.CheckBarTabNumberAndAttendantUserNumber(new CheckBarTabNumberAndAttendantUserNumberRequest { BarTabNumber = 2, AttendantUserNumber = 99 }).success);
            // The seeded short password is "1234".
            Assert.False(barTab.CheckAttendantShortPassword(new CheckAttendantShortPasswordRequest { ShortPassword = "0000" }).success);
            Assert.False(SendTwoItems(config, 9).success);

            // Bar tab 1 needs consumption first, so the source side is valid and only the target
            // -1 is refused.
            Assert.True(SendTwoItems(config, 1).success);
            var invalid = barTab.TransferConsumptionItems(new TransferConsumptionItemsRequest { UserID = Attendant, BarTabNumberFrom = 1, BarTabNumberTo = -1 });
            Assert.True(invalid.ErrorInvalidBarTabTo);
            Assert.False(invalid.ErrorInvalidBarTabFrom);
            // A three-digit CPF is refused through its own error flag.
            Assert.True(barTab.RequestConsumptionBill(new RequestConsumptionBillRequest { BarTabNumber = 1, UserID = Attendant, ClientCpf = "123" }).ErrorInvalidCpf);
        }
    }
}
