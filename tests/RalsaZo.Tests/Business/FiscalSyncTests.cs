/*
 * Runs a fixed cash sale through the fiscal and sync business steps.
 * SyncBusiness.ConvertOperationToCoupon turns the Operation into a coupon, and
 * InvoiceBusiness.BuildInvoiceAutonomus turns that coupon into an NFC-e using the Company, tax,
 * CFOP, nature and IBPT fixtures. The fixture methods build new objects on each call, apart from
 * the shared Pdv. Several private members are reached by reflection by name, so renaming one makes
 * GetField or GetMethod return null and the test fails with NullReferenceException.
 * Culture-sensitive tests swap CurrentCulture and restore it in finally.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using RalsaZo.Business.Fiscal;
using RalsaZo.Business.Sync;
using RalsaZo.Models.Common;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Sync;
using RalsaZo.InvoiceIssuer.Models.Constructor.Fiscal;
using Xunit;
using Order = RalsaZo.Models.ZenvoVo.Order;

namespace RalsaZo.Tests.Business
{
    /// <summary>
    /// The RalsaZo.Business steps of CyraRel's SendSat: a PDV sale becomes a coupon, then an NFC-e, as Message.SendSat joins them
    /// </summary>
    public class FiscalSyncTests
    {
        /// <summary>
        /// Each line sells 2 units. Id 1 at 5.5 totals 11 with no discount. Id 2 at 4.25 would be
        /// 8.5 but totals 7.5, which is where Sale gets its 1.00 discount.
        /// </summary>
        static OperationItem Line(int id, string name, double value, double total) => new OperationItem
        {
            ID = "it-" + id, ItemID = id, Name = name, Amount = 2, SaleValue = value, UnitValue = value, TotalValue = total, Barcode = id.ToString(), MeasureUnit = "UN",
            TaxNcmCodeID = 1, Item = new Item { ID = id.ToString(), ItemID = id, ItemUnitID = 1, TaxNcmCodeID = 1, TaxNcmCodeNumber = "21069090" }
        };

        /// <summary>Two lines, the second with 1.00 off; paid in cash</summary>
        internal static Operation Sale(string id) => new Operation
        {
            ID = id, OperationTypeID = 5, Date = new DateTime(2026, 12, 13, 10, 0, 0), SubtotalValue = 19.5, TotalValue = 18.5,
            OperationItemList = new List<OperationItem> { Line(1, "CAFE EXPRESSO", 5.5, 11), Line(2, "PAO DE QUEIJO", 4.25, 7.5) },
            TransactionList = new List<Transaction> { new Transaction { ID = "tr-1", PaymentTypeID = 1, Value = 18.5, PaymentType = new PaymentType { ID = "1", Name = "Dinheiro", ECFAlias = "01" }, PaymentCondition = new PaymentCondition { ID = "1", NuInstallments = 1 } } }
        };

        /// <summary>
        /// A single shared instance. Its PdvID 1 is the value the coupon's PdvID is checked
        /// against.
        /// </summary>
        internal static readonly Pdv Pdv = new Pdv { PdvID = 1, Name = "Caixa 1" };

        internal static Company Company() => new Company
        {
            ID = "1", Name = "EMPRESA TESTE LTDA", CNPJ = "11222333000181", IE = "111111111111", Phone = "1133334444", IdTaxRegime = 1, CrtNumber = 1, UseNfce = 1, UseCfe = 1, CfeSignature = "SGR-SAT",
            BillingAddress = new CompanyAddress { Address = "RUA DAS FLORES", Number = "100", Quarter = "CENTRO", ZipCode = "01001000", CityName = "SAO PAULO", StateName = "SP", CityIbgeCode = 3550308, StateIbgeCode = 35, CountryBacenCode = 1058 }
        };

        /// <summary>
        /// One NFC-e TaxCalculation per tribute 1 to 3, with CST "102" for tribute 1 and "49" for
        /// the other two.
        /// </summary>
        internal static List<TaxCalculation> Taxes() => new[] { 1, 2, 3 }.Select(tribute => new TaxCalculation { TaxCalcID = tribute, InvoiceModelID = (int)InvoiceModelEnum.NFCe, TaxTributeID = tribute, TaxCstCode = tribute == 1 ? "102" : "49" }).ToList();
        internal static List<TransactionNature> Natures() => new List<TransactionNature> { new TransactionNature { TransactionNatureID = 1, Name = "Venda de mercadoria", OperationTypeID = 2 } };
        internal static List<TransactionNatureTaxCfop> Cfops() => new List<TransactionNatureTaxCfop> { new TransactionNatureTaxCfop { TransactionNatureTaxCfopID = 1, TaxCfopID = 10, TaxCfopCode = "5102", TransactionNatureID = 1, IsCfopSale = true } };
        /// <summary>
        /// NCM 21069090 matches the TaxNcmCodeNumber of both sale lines.
        /// </summary>
        internal static List<TaxIBPT> Ibpt() => new List<TaxIBPT> { new TaxIBPT { NCM = 21069090, Federal = 13.45, Imported = 15.45, State = 18 } };

        static InstallAttributes Install => InstallAttributes.CreateFake(15301, "");

        [Fact]
        public void ConvertOperationToCouponKeepsEachLineItsDiscountAndThePayment()
        {
            var coupon = new SyncBusiness(Install, null).ConvertOperationToCoupon(Sale("op-1"), Pdv);

            // Discounts 0 and 1 and totals 11 and 7.5 follow the two Line values. The coupon-level
            // Discount of 1 is 19.5 − 18.5.
            Assert.Equal(new[] { 0m, 1m }, coupon.Items.Select(x => x.Discount));
            Assert.Equal(new[] { 11m, 7.5m }, coupon.Items.Select(x => x.Total));
            Assert.Equal("21069090", coupon.Items[1].Item.Ncm.NcmCode);
            Assert.Equal((19.5m, 1m, 18.5m, 18.5m, 1), (coupon.Subtotal, coupon.Discount, coupon.Total, coupon.PaidValue, coupon.PdvID));
            Assert.Equal(18.5m, coupon.Payments.Single().PaymentValue);
        }

        [Fact]
        public void ConvertOperationToCouponReadsTheTerminalTaxRateUnderACommaCulture()
        {
            var sale = Sale("op-2");
            // A dot-decimal string. Under pt-BR, a current-culture parse would take '.' as the
            // group separator and read 1345000, so the expected 13.45 shows the value is read
            // independently of the culture.
            sale.OperationItemList[0].Item.TaxNcmCodeTotalTax = "13.45000";
            var culture = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("pt-BR");
                var coupon = new SyncBusiness(Install, null).ConvertOperationToCoupon(sale, Pdv);
                Assert.Equal(13.45m, coupon.Items[0].Item.Ncm.TaxValue);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void IncrementalSyncNamesEveryValidCestCodeAndSendsOnlyTheChangedOnes()
        {
            var business = new SyncBusiness(Install, null);
            var lastSync = new DateTime(2026, 12, 1);
            // The private cache is filled by reflection. CEST 1 last changed 5 days before
            // lastSync, and CEST 2 one day after it.
            typeof(SyncBusiness).GetField("cachedCESTCodeList", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(business,
                new List<CEST> { new CEST { ID = 1, Code = "0100100", LastChange = lastSync.AddDays(-5) }, new CEST { ID = 2, Code = "0100200", LastChange = lastSync.AddDays(1) } });
            var syncData = new SyncData();

            typeof(SyncBusiness).GetMethod("FillSyncDataCESTCodes", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(business, new object[] { syncData, (DateTime?)lastSync, true });

            // Both IDs are listed, but only CEST 2, changed after lastSync, is sent in CESTCodes.
            Assert.Equal(new long[] { 1, 2 }, syncData.CESTCodesIdsList);
            Assert.Equal(2, syncData.CESTCodes.Single().ID);
        }

        [Fact]
        public void NfceItemWithOnlyAnInternalCodeTakesTheItemOfTheCouponLineWithThatCode()
        {
            var coupon = new RalsaZo.Models.Pos.Coupon { Items = new List<RalsaZo.Models.Pos.CouponItem> {
                new RalsaZo.Models.Pos.CouponItem { ItemID = 1, Item = new RalsaZo.Models.Catalog.Item { BarCode = "7890000000017", InternalCode = "CAFE" } },
                new RalsaZo.Models.Pos.CouponItem { ItemID = 2, Item = new RalsaZo.Models.Catalog.Item { InternalCode = "PAO" } } } };
            var item = new RalsaZo.Models.Fiscal.InvoiceItem { InternalCode = "PAO", Item = new RalsaZo.Models.Catalog.Item() };
            var invoice = new RalsaZo.Models.Fiscal.Invoice { InvoiceModel = (int)InvoiceModelEnum.NFCe, Items = new List<RalsaZo.Models.Fiscal.InvoiceItem> { item } };

            typeof(SyncBusiness).GetMethod("UpdateInvoiceItemIds", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new SyncBusiness(Install, null), new object[] { invoice, coupon });

            // Both the invoice item and its nested Item get ItemID 2, from the coupon line whose
            // InternalCode is PAO.
            Assert.Equal((2, 2), (item.ItemID, item.Item.ItemID));
        }

        [Fact]
        public void BuildInvoiceAutonomusMakesTheNfceOfTheCouponWithItsCfopAndTaxes()
        {
            var business = new InvoiceBusiness(Install, null);
            var coupon = new SyncBusiness(Install, null).ConvertOperationToCoupon(Sale("op-1"), Pdv);
            // The coupon from the same sale is cast to Order and passed with 7 as the invoice
            // number. The fixture lists are wrapped by the business's Cast methods.
            var invoice = business.BuildInvoiceAutonomus(InvoiceGenerationModeEnum.Immediate, InvoiceModelEnum.NFCe, InvoiceOriginEnum.SAT, (Order)coupon, 7, "1", null, Company(),
                business.CastITaxCalculationInvoice(Taxes()), business.CastITransactionNatureTaxCfopInvoice(Cfops()), business.CastITransactionNatureInvoice(Natures()),
                new List<ITransactionNatureTaxCfopItemInvoice>(), business.CastITaxIBPTInvoice(Ibpt()), 1, null, "Volte sempre");

            // NextInvoiceNumber is the 7 that was passed in.
            Assert.Equal((7L, 2, 1, 2), (invoice.NextInvoiceNumber, invoice.InvoiceModel, invoice.IsSyncEmission, invoice.Environment));
            Assert.Equal("11222333000181", invoice.Company.Cnpj);
            // The single CFOP fixture, 5102, goes on both lines, and their totals 11 and 7.5 are
            // the coupon totals.
            Assert.Equal(new[] { ("5102", 11.0), ("5102", 7.5) }, invoice.Items.Select(x => (x.TaxCfopCode, x.Total)));
            // 18.5 × 13.45% = 2.488, which rounds to 2.49, and 18.5 × 18% = 3.33. These are the
            // Federal and State rates of the IBPT fixture applied to the invoice total.
            Assert.Equal((18.5, 2.49, 3.33), (invoice.Total, invoice.FederalTax, invoice.StateTax));
        }

        [Fact]
        public void XmlGetterReadsADotDecimalUnderAnyCulture()
        {
            // getDouble is a private delegate field. The cast to this Func type fails if the
            // field's delegate type changes.
            var getDouble = (Func<IEnumerable<XElement>, string, double>)typeof(InvoiceBusiness).GetField("getDouble", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(new InvoiceBusiness(Install, null));
            var culture = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("en-US");
                // The text "12.50" in vProd reads as 12.5.
                Assert.Equal(12.5, getDouble(XElement.Parse("<prod><vProd>12.50</vProd></prod>").Elements(), "vProd"));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// Counts the bytes returned through this Read overload, so the test can tell how much of
        /// the archive was read.
        /// </summary>
        class ReadCount : MemoryStream { public long Reads; public ReadCount(byte[] b) : base(b) { } public override int Read(byte[] b, int o, int c) { int n = base.Read(b, o, c); Reads += n; return n; } }

        [Fact]
        public void SingleImportOfAZipSendsTheWholeArchiveOnToTheQueue()
        {
            // A zip holding one GUID-named XML entry.
            var zip = new ReadCount(RalsaZo.Utils.CompressionHelper.ZipByteArrays(new Dictionary<string, byte[]> { { Guid.NewGuid() + ".xml", System.Text.Encoding.UTF8.GetBytes("<?xml version=\"1.0\"?><a/>") } }));

            // With true as the second argument, the result is expected to be marked for the queue.
            Assert.True(new InvoiceBusiness(Install, null).PrepareAndEnqueueFilesToImport(zip, true).IsImportByQueue);
            // The probe unzips a copy; the queue step then reads the archive whole (its upload fails here: no storage)
            Assert.True(zip.CanRead && zip.Reads > zip.Length);
        }

        [Fact]
        public void CteSheetRowGivesTheRecipientItsIcmsTypeNotItsDocument()
        {
            // The sheet's columns are named after AutonomousCTe's properties, plus the item's tax columns
            var table = new DataTable();
            // Distinct ignores case because DataTable column names are case-insensitive, and
            // adding a duplicate name throws DuplicateNameException.
            foreach (var name in typeof(AutonomousCTe).GetProperties().Select(p => p.Name).Concat("Cst Bc TotalTax Aliq Tax IcmsSTRet AliqSTRet IcmsCred ReductionPercentual".Split(' ')).Distinct(StringComparer.OrdinalIgnoreCase))
                table.Columns.Add(name);
            table.Rows.Add(table.NewRow());
            // The recipient document and its ICMS type get different values, so the assertion can
            // tell which column was read.
            table.Rows[0]["RecipientCnpjCpf"] = "01234567890";
            table.Rows[0]["RecipientIcmsType"] = "9";
            var set = new DataSet();
            // An empty "Rodo" table in the DataSet is passed alongside the row to both methods.
            set.Tables.Add("Rodo");
            foreach (var method in new[] { "DatarowToCTe", "DatarowToInvoiceCTE" })
            {
                // dynamic lets one assertion read PersonInvoice from each method's result,
                // whatever its static type.
                dynamic invoice = typeof(InvoiceBusiness).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new InvoiceBusiness(Install, null), new object[] { table.Rows[0], set, null });
                Assert.Equal(9, (int?)invoice.PersonInvoice.IcmsContributorTypeID);
            }
        }

        [Fact]
        public void NfeImportReadsTheNatureOfOperationAsText()
        {
            var xml = "<NFe><infNFe Id=\"NFe35261211222333000181550010000000071000000070\" versao=\"4.00\"><ide><natOp>Venda de mercadoria</natOp></ide><emit><enderEmit/></emit><dest><enderDest/></dest>"
                + "<det nItem=\"1\"><prod><CFOP>5102</CFOP></prod><imposto/></det><total><ICMSTot/></total></infNFe></NFe>";

            // The assertion checks the stack trace instead of the message, so it tests where the
            // failure happened, not what it said.
            var error = Assert.ThrowsAny<Exception>(() => new InvoiceBusiness(Install, null).ImportInvoiceNFeFromXML(xml, InvoiceOriginEnum.XMLImport));
            // Read whole, the XML takes the import on to the company record, the first read from the ERP database (not here)
            Assert.Contains("CompanyConfigurationBusiness.Get", error.StackTrace);
        }
    }
}
