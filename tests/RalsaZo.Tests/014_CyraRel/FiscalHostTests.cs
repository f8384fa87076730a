using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CyraRel;
using CyraRel.Models;
using Newtonsoft.Json;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Configuration;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal;
using RalsaZo.InvoiceIssuer.Models.Fiscal;
using RalsaZo.InvoiceIssuer.Models.Security.Certificates;
using RalsaZo.Tests.Business;
using Xunit;
using Sent = CyraRel.ZenvoVoHelper.SendResponse;

namespace RalsaZo.Tests.CyraRel
{
    /// <summary>
    /// The fiscal jobs as the ERP's pages call them: JSON posted to the started program, its dialog driven where it waits for
    /// the user, signed with the installation's saved certificate and answered by the tax authority's stand-in (FiscalTests)
    /// </summary>
    [Collection("CyraRel host")]
    public class FiscalHostTests
    {
        const int Install = 16016;
        readonly CyraRelHostFixture host;

        public FiscalHostTests(CyraRelHostFixture host)
        {
            this.host = host;
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(FiscalTests).TypeHandle); // the stand-in and the saved certificate
        }

        /// <summary>
        /// Posts the job; when form is named, waits for that window (a dialog or a message box), acts on it on its thread
        /// </summary>
        T Post<T>(string job, object request, string form = null, Action<Form> act = null)
        {
            Assert.NotNull(host.MainForm);
            var call = Task.Run(() => MessageHostTests.Call("POST", job, JsonConvert.SerializeObject(request)).Item2);
            if (form != null)
            {
                Form open = null;
                for (int i = 0; i < 300 && (open = Application.OpenForms.Cast<Form>().ToArray().FirstOrDefault(x => x.GetType().Name == form && x.Visible)) == null; i++)
                    Thread.Sleep(100);
                Assert.NotNull(open);
                open.Invoke(new Action(() => act(open)));
            }
            if (call.Result == "") // no answer in time: a dialog still waits, closed so that the next jobs are not refused as repeated calls
                foreach (Form open in Application.OpenForms.Cast<Form>().Where(x => !(x is MainForm)).Reverse().ToArray())
                    open.Invoke(new Action(open.Close));
            return JsonConvert.DeserializeObject<T>(call.Result);
        }

        static void Click(Form form, string button) => FiscalTests.Set(form, button, c => ((Button)c).PerformClick());

        SendResponse Send(EnumInvoiceModel model, string form = null, Action<Form> act = null) => Post<SendResponse>("Send", new SendRequest
        {
            installId = Install, installationDomain = "loja",
            ZenvoVoSendRequest = JsonConvert.SerializeObject(new global::CyraRel.ZenvoVoHelper.SendRequest { requestInvoice = new RequestInvoice { invoice = FiscalTests.NewInvoice(model) } })
        }, form, act);

        [Fact]
        public void SendNFeToTheTaxAuthoritySaoPauloNFCeToTheSatAndRefuseAnEmptyRequest()
        {
            var response = Send(EnumInvoiceModel.NFe);
            Assert.True(response.success, response.message);
            var sent = JsonConvert.DeserializeObject<Sent>(response.ZenvoVoSendResponse);
            Assert.Equal((103, 100), (sent.Code, sent.InquireResponse.Code));
            Assert.Matches("^135[0-9]{12}$", sent.InquireResponse.Protocol);
            Assert.Equal(2, Regex.Matches(sent.SentXml, "<det ").Count);

            Environment.SetEnvironmentVariable("SAT_STUB_STATE", Path.Combine(Path.GetTempPath(), "sat-stub-" + Guid.NewGuid() + ".txt"));
            UtilsConfiguration.SatBrand = "Sweda";
            UtilsConfiguration.SatVersion = "0.08";
            UtilsConfiguration.SatSerialNumber = "900000001";
            UtilsConfiguration.SatActivationCode = "123456789";
            response = Send(EnumInvoiceModel.NFCe, "SendForm", form => Click(form, "btnAction"));
            Assert.True(response.success, response.message);
            sent = JsonConvert.DeserializeObject<Sent>(response.ZenvoVoSendResponse);
            Assert.Equal(6000, sent.Code);
            Assert.Equal(2, Regex.Matches(sent.SentXml, "<det ").Count);

            response = Post<SendResponse>("Send", new SendRequest { installId = Install }, "MessageBoxForm", box => box.Close());
            Assert.False(response.success);
        }

        [Fact]
        public void InquireCorrectAndCancelAnIssuedNFeThenSkipNumbers()
        {
            var invoice = JsonConvert.DeserializeObject<Invoice>(Send(EnumInvoiceModel.NFe).InvoiceJson);
            Func<string, string, string> nfeForm = (job, button) => Post<BaseResponse>(job, new BaseRequest { installId = Install }, "NFeForm", form =>
            {
                FiscalTests.Set(form, "txtKey", c => c.Text = invoice.Danfe);
                FiscalTests.Set(form, "txtCorrection", c => c.Text = "Corrige o bairro do destinatario para Centro");
                Click(form, button);
            }).message;

            Assert.StartsWith("100 - ", nfeForm("Inquire", "btnAction"));
            Assert.StartsWith("135 - ", nfeForm("Correction", "btnCorrection"));

            invoice.CancelReason = "Pedido cancelado pelo cliente";
            var canceled = Post<CancelResponse>("Cancel", new CancelRequest { installId = Install, ZenvoVoCancelRequest = JsonConvert.SerializeObject(new RequestInvoice { invoice = invoice }) });
            Assert.True(canceled.success, canceled.message);
            Assert.True(JsonConvert.DeserializeObject<Invoice>(canceled.InvoiceJson).Canceled);
            Assert.StartsWith("101 - ", nfeForm("Inquire", "btnAction"));

            var skipNumber = new SkipNumber { InvoiceModel = EnumInvoiceModel.NFe, Environment = EnumEnvironment.Homologation, StateCode = EnumState.SP, Year = DateTime.Now.ToString("yyyy"), Cnpj = "11222333000181", CityCode = 3550308, InvoiceSerie = "1", StartNumber = "20", EndNumber = "21", Justification = "Falha no sistema de emissao" };
            var skipped = Post<SkipNumberResponse>("SkipNumber", new SkipNumberRequest { installId = Install, ZenvoVoSkipNumberRequest = JsonConvert.SerializeObject(new RequestInvoice { skipNumber = skipNumber }) });
            Assert.Contains("\"Code\":\"102\"", skipped.ZenvoVoSkipNumberResponse);
        }

        [Fact]
        public void GenerateContingencyNfceTakesTheNextOfflineNumberAndItsCancelIsGenerated()
        {
            var certificate = (PKCS12Certificate)UtilsCertificate.GetSavedCertificate(Install);
            UtilsConfiguration.NfceOfflineCertificatePath = certificate.CertificatePath;
            UtilsConfiguration.NfceOfflineCertificatePassword = certificate.Password;
            UtilsConfiguration.NfceOfflineSerie = 9;
            long number = UtilsConfiguration.NfceOfflineNumber = DateTime.Now.Ticks % 100000;
            UtilsConfiguration.NFceOfflineEnabled = true;
            var company = FiscalSyncTests.Company();
            company.QRCodeNfceTokenID = "000001";
            company.QRCodeNfceTokenCsc = "CSC-TESTE-0001";
            var request = new GenerateContingencyNfceRequest
            {
                OmegaID = Install, Operation = FiscalSyncTests.Sale(Guid.NewGuid().ToString()), Pdv = FiscalSyncTests.Pdv, Company = company, EmissionCode = 1, ListTaxCalc = FiscalSyncTests.Taxes(),
                ListTransactionNature = FiscalSyncTests.Natures(), ListTransactionNatureTaxCFOP = FiscalSyncTests.Cfops(), ListTaxIBPT = FiscalSyncTests.Ibpt(),
                ListTransactionNatureTaxCFOPItem = new System.Collections.Generic.List<RalsaZo.Models.Sync.TransactionNatureTaxCfopItem>(),
                ContigencyDate = DateTime.Now, ContigencyReason = "Sem conexao com a SEFAZ no momento",
            };
            try
            {
                var response = Post<GenerateContingencyNfceResponse>("GenerateContingencyNfce", new { installId = Install, RequestString = JsonConvert.SerializeObject(request) });

                Assert.True(response.success, response.message);
                Assert.Equal(number + 1, response.InvoiceNumber);
                var invoice = JsonConvert.DeserializeObject<Invoice>(response.InvoiceJson);
                var xml = Encoding.UTF8.GetString(Convert.FromBase64String(invoice.Xml));
                Assert.Contains($"<serie>9</serie><nNF>{number + 1}</nNF>", xml);
                Assert.Contains("<tpEmis>9</tpEmis>", xml);
                Assert.Equal(2, Regex.Matches(xml, "<det ").Count);
                Assert.Contains("<Signature", xml);

                invoice.Danfe = Regex.Match(xml, "Id=\"NFe([0-9]{44})\"").Groups[1].Value;
                invoice.InvoiceNumber = response.InvoiceNumber;
                invoice.CancelReason = "Venda cancelada pelo cliente no caixa";
                var canceled = Post<GenerateContingencyNfceCancelResponse>("GenerateContingencyNfceCancel", new { installId = Install, RequestString = JsonConvert.SerializeObject(invoice) });
                Assert.True(canceled.success, canceled.message);
                Assert.Contains($"<chNFe>{invoice.Danfe}</chNFe><dhEvento>", System.Web.HttpUtility.UrlDecode(canceled.CancelXml));
            }
            finally { UtilsConfiguration.NFceOfflineEnabled = false; }
        }

        [Fact]
        public void GetCertificateInfoAnswersTheCnpjOfTheConfirmedCertificate()
        {
            var response = Post<LoadCertificateInfoResponse>("GetCertificateInfo", new BaseRequest { installId = Install }, "GetCertificateInfo", form => Click(form, "btnAction"));

            Assert.Equal("11222333000181", response.certificateCnpj);
        }
    }
}
