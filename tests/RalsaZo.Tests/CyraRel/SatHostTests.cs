/*
 * Drives the SAT jobs from end to end. Each test posts JSON to the running program through
 * MessageHostTests.Call and reads the JSON answer back with Post. The constructor points the SAT
 * stub at a fresh state file through SAT_STUB_STATE and sets the static SAT settings for the
 * device. That variable and those settings belong to the whole process, so the class sits in the
 * shared collection, whose tests xUnit runs one at a time.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using CyraRel.Models;
using Newtonsoft.Json;
using RalsaZo.Tests.Business;
using Xunit;
using Invoice = RalsaZo.InvoiceIssuer.Models.Fiscal.Invoice;

namespace RalsaZo.Tests.CyraRel
{
    /// <summary>
    /// The SAT jobs as the ERP's PDV page calls them: JSON posted to the started program, the SAT being stubs/sat
    /// </summary>
    [Collection("CyraRel host")]
    public class SatHostTests
    {
        readonly CyraRelHostFixture host;

        public SatHostTests(CyraRelHostFixture host)
        {
            this.host = host;
            // The file name gets a new GUID on each construction, and xUnit constructs the class
            // once per test, so no two tests share a stub state file.
            Environment.SetEnvironmentVariable("SAT_STUB_STATE", Path.Combine(Path.GetTempPath(), "sat-stub-" + Guid.NewGuid() + ".txt"));
            global::CyraRel.UtilsConfiguration.SatBrand = "Sweda";
            global::CyraRel.UtilsConfiguration.SatVersion = "0.08";
            global::CyraRel.UtilsConfiguration.SatSerialNumber = "900000001";
            global::CyraRel.UtilsConfiguration.SatActivationCode = "123456789";
        }

        /// <summary>
        /// Serializes the request, posts it to the named job and deserializes only the body, which
        /// is Item2 of the tuple that Call returns. The first item is ignored.
        /// </summary>
        static T Post<T>(string job, object request) => JsonConvert.DeserializeObject<T>(MessageHostTests.Call("POST", job, JsonConvert.SerializeObject(request)).Item2);

        SendSatResponse SendSat(string operationID, int emissionCode)
        {
            Assert.NotNull(host.MainForm);
            // The sale is serialized on its own and then sent as the string RequestString, so the
            // job receives it JSON-encoded twice. OmegaID matches the installId of the outer body.
            var sale = new SendSatRequest
            {
                OmegaID = 15301, Operation = FiscalSyncTests.Sale(operationID), Pdv = FiscalSyncTests.Pdv, Company = FiscalSyncTests.Company(), EmissionCode = emissionCode,
                ListTaxCalc = FiscalSyncTests.Taxes(), ListTransactionNature = FiscalSyncTests.Natures(), ListTransactionNatureTaxCFOP = FiscalSyncTests.Cfops(),
                ListTransactionNatureTaxCFOPItem = new System.Collections.Generic.List<RalsaZo.Models.Sync.TransactionNatureTaxCfopItem>(), ListTaxIBPT = FiscalSyncTests.Ibpt(),
            };
            return Post<SendSatResponse>("SendSat", new { installId = 15301, RequestString = JsonConvert.SerializeObject(sale) });
        }

        [Fact]
        public void SendSatOfTwoItemsThenCheckCouponSentSatCheckSatStatusAndCancelSat()
        {
            string id = Guid.NewGuid().ToString();
            var sent = SendSat(id, 1);

            Assert.True(sent.success, sent.message);
            var invoice = JsonConvert.DeserializeObject<Invoice>(sent.InvoiceJson);
            // The key is read at fixed offsets. The 14 digits from offset 6 hold the issuer CNPJ,
            // and the 6 digits from offset 31 hold the coupon number, which must equal
            // InvoiceNumber.
            Assert.Equal("11222333000181", invoice.Danfe.Substring(6, 14));
            Assert.Equal(sent.InvoiceNumber, long.Parse(invoice.Danfe.Substring(31, 6)));
            // Each item becomes one det element, so two matches mean both items of the sale
            // reached the XML.
            Assert.Equal(2, Regex.Matches(invoice.Xml, "<det ").Count);
            Assert.Contains("PAO DE QUEIJO", sent.Html);
            Assert.Contains("CNPJ 11222333000181 IE 111111111111", sent.Html); // homologation: the configured SatIssuerCNPJ/SatIssuerIE
            Assert.Contains("|18.50|", invoice.QRCode); // the device's total: 2 x 5.50 + 2 x 4.25 less 1.00

            // Looking up the same operation ID must return the exact coupon JSON that SendSat
            // stored.
            Assert.Equal(sent.InvoiceJson, Post<SendSatResponse>("CheckCouponSentSat", new { installId = 15301, CouponID = id }).InvoiceJson);
            Assert.Contains("|10000|", Post<SatStatusResponse>("CheckSatStatus", new { }).ConteudoRetorno);

            // Cancels using the key and number taken from the sent invoice, with 2 passed as the
            // invoice's environment.
            var canceled = Post<CancelResponse>("CancelSat", new { installId = 15301, SatSignature = "SGR-SAT", Invoice = new { invoice.Danfe, invoice.InvoiceNumber, Environment = 2 } });
            Assert.True(canceled.success, canceled.message);
            // The cancel XML must name the sold coupon in chCanc, written as CFe followed by its
            // key.
            Assert.Contains("chCanc=\"CFe" + invoice.Danfe, JsonConvert.DeserializeObject<Invoice>(canceled.InvoiceJson).CancelProtocolXml);
        }

        [Fact]
        public void SendSatWithAnEmissionCodeOfNoCfopIsRefusedAndNoCouponIsKept()
        {
            string id = Guid.NewGuid().ToString();

            // Emission code 9 finds no CFOP in the lists that SendSat builds, so the job refuses
            // the sale.
            Assert.Equal("CFOP não informado (id_transaction_nature_tax_cfop=9)", SendSat(id, 9).message);
            // The refused operation ID must leave nothing for CheckCouponSentSat to find.
            Assert.Equal("Não foi encontrado SAT para o cupom.", Post<SendSatResponse>("CheckCouponSentSat", new { installId = 15301, CouponID = id }).message);
        }
    }
}
