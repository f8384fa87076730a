/*
 * Prints kitchen and item tickets through the desktop business classes and checks what reached a
 * real print queue by reading the PDFs it writes to ~/PDF. Each test maps printer 1 to that queue
 * and printer 2 to no queue. It then fills the installation's local database with a full sync and
 * runs the printing call inside Printed. Finally it checks the text pdftotext extracts from each
 * new PDF. The printer map is static configuration, so the constructor replaces it and Dispose
 * restores it after every test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using CyraRel;
using CyraRel.BusinessDesktop;
using CyraRel.Models;
using Sync = RalsaZo.Models.Sync;
using Xunit;

namespace RalsaZo.Tests.CyraRel
{
    /// <summary>
    /// Kitchen tickets and item tickets through System.Drawing.Printing, received by the CUPS queue CyraRel-Cozinha
    /// (cups-pdf backend: one PDF per job in ~/PDF, set up by .ci/run)
    /// </summary>
    public class PrintingTests : IDisposable
    {
        const string Queue = "CyraRel-Cozinha";
        /// <summary>
        /// HOME falls back to /root when it is unset.
        /// </summary>
        static readonly string PdfFolder = Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? "/root", "PDF");
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the map before it
        /// is replaced and Dispose can put it back.
        /// </summary>
        readonly Dictionary<int, string> savedPrinters = UtilsConfiguration.BarTabPrinterName;

        public PrintingTests()
        {
            // Each value is a label and a queue separated by a comma. Printer 2 has no queue,
            // which is why its item is expected on no page.
            UtilsConfiguration.BarTabPrinterName = new Dictionary<int, string> { { 1, "Cozinha," + Queue }, { 2, "Bar," } };
        }

        public void Dispose()
        {
            UtilsConfiguration.BarTabPrinterName = savedPrinters;
        }

        /// <summary>
        /// Text of each page the queue received while the action ran
        /// </summary>
        internal static List<string> Printed(int expectedJobs, Action action)
        {
            Directory.CreateDirectory(PdfFolder);
            // Files already present are remembered so only the PDFs the action adds are counted.
            var before = new HashSet<string>(Directory.GetFiles(PdfFolder, "*.pdf"));
            action();
            List<string> added = null;
            // Waits up to 150 × 200 ms (30 s) for expectedJobs new PDFs. If fewer arrive, what was
            // found is returned and the test's count check fails.
            for (int i = 0; i < 150 && (added = Directory.GetFiles(PdfFolder, "*.pdf").Where(a => !before.Contains(a)).ToList()).Count < expectedJobs; i++)
                Thread.Sleep(200);
            // The extra half second lets the last PDF finish being written before it is read.
            Thread.Sleep(500);
            return added.Select(file =>
            {
                // -layout keeps the printed columns, and the trailing - sends the text to standard
                // output. The output is read before WaitForExit so a full pipe cannot stall the
                // process.
                var process = Process.Start(new ProcessStartInfo("pdftotext", $"-layout \"{file}\" -") { RedirectStandardOutput = true, UseShellExecute = false });
                var text = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return text;
            }).ToList();
        }

        [Fact]
        public void SendConsumption_PrintsItemsOnTheirPrinterOnly()
        {
            var config = DatabaseConfig.CreateFromBaseRequest(new BaseRequest { installId = 15101 });
            // Deleting installation 15101's database folder makes the full sync start from empty.
            if (Directory.Exists(Path.GetDirectoryName(config.FilePath)))
                Directory.Delete(Path.GetDirectoryName(config.FilePath), true);
            // Seeds the user, bar tab 5 and the empty printer-routing lists that SendConsumption
            // reads.
            new global::CyraRel.BusinessDesktop.Sync(config).ExecuteSync(new SyncDesktopRequest { installId = 15101, fullInstallationDomain = "loja.example", IsSyncFull = true, SyncData = RalsaZo.Utils.JsonHelper.Serialize(new Sync.SyncData
            {
                Users = new List<Sync.User> { new Sync.User { ID = "10", Name = "Ana", Number = 7 } },
                BarTabs = new List<Sync.BarTab> { new Sync.BarTab { ID = "5", Number = 5 } },
                ButtonGroupPrinters = new List<Sync.ButtonGroupPrinter>(), ButtonItemComboPrinters = new List<Sync.ButtonItemComboPrinter>(), ButtonComboItemPrinters = new List<Sync.ButtonComboItemPrinter>()
            }) });

            // Both items go in one call: the first lists printer 1 twice, the second lists printer
            // 2. A single page is expected, showing the repeated number prints once and printer 2
            // prints nothing.
            var pages = Printed(1, () => Assert.True(new BarTab(config).SendConsumption(new SendConsumptionRequest
            {
                BarTabNumber = 5, UserID = 10, AttendantUserID = 10, PrintConsumptionItems = true, TotalPrinterCount = 1,
                Items = new List<Sync.ConsumptionItem>
                {
                    new Sync.ConsumptionItem { ItemID = "100", ItemName = "Picanha", ItemAmount = 2, ItemUnitValue = 50, PrinterNumbers = "1,1" },
                    new Sync.ConsumptionItem { ItemID = "200", ItemName = "Caipirinha", ItemAmount = 1, ItemUnitValue = 15, PrinterNumbers = "2" }
                }
            }).success));

            var page = Assert.Single(pages);
            Assert.Contains("MESA 5", page);
            Assert.Contains("PICANHA", page.ToUpper());
            Assert.DoesNotContain("CAIPIRINHA", page.ToUpper());
        }

        [Fact]
        public void PrintDeliveryConsumptionKitchenChanges_PrintsTheNewItems()
        {
            var config = DatabaseConfig.CreateFromBaseRequest(new BaseRequest { installId = 15101 });
            // Unlike the other test, the database folder is not deleted first. The full sync only
            // supplies empty printer-routing lists.
            new global::CyraRel.BusinessDesktop.Sync(config).ExecuteSync(new SyncDesktopRequest { installId = 15101, fullInstallationDomain = "loja.example", IsSyncFull = true, SyncData = RalsaZo.Utils.JsonHelper.Serialize(new Sync.SyncData { ButtonGroupPrinters = new List<Sync.ButtonGroupPrinter>(), ButtonItemComboPrinters = new List<Sync.ButtonItemComboPrinter>(), ButtonComboItemPrinters = new List<Sync.ButtonComboItemPrinter>() }) });
            // A take-out order with sequence 12, expected on the ticket padded to three digits as
            // BALCÃO 012.
            var delivery = new Sync.DeliveryConsumption { IsTakeOut = true, Sequence = 12, Phone = "11 5555-0000", Date = DateTime.Now, Attendant = new Sync.User { Name = "Ana" } };

            // Both items are marked new and routed to printer 1, so they are expected together on
            // one page.
            var pages = Printed(1, () => new Delivery(config).PrintConsumptionItems(delivery, new List<Sync.ConsumptionItem>
            {
                new Sync.ConsumptionItem { ItemName = "Pizza", ItemAmount = 1, IsNew = true, PrinterNumbers = "1" },
                new Sync.ConsumptionItem { ItemName = "Refrigerante", ItemAmount = 2, IsNew = true, PrinterNumbers = "1" }
            }, 0, 1));

            var page = Assert.Single(pages);
            Assert.Contains("PEDIDO BALCÃO 012", page);
            Assert.Contains("PIZZA", page.ToUpper());
            Assert.Contains("REFRIGERANTE", page.ToUpper());
        }
    }
}
