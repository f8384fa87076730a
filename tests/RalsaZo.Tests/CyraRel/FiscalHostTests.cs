/*
 * Exercises the fiscal jobs end to end by posting JSON to the running host. When a job opens a
 * window, Post finds that window, fills or clicks its controls through Invoke and then collects
 * the job's answer. The class fixture first touches the shared tax-authority server object, then
 * issues a test certificate and saves it for installation 16016; NewInvoice gives every invoice
 * that installation. The tests share static configuration, such as the SAT settings and offline
 * NFC-e numbering, and the collection's single host. Each test therefore sets what it needs right
 * before the calls that read it.
 */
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
    /// the user, signed with the installation's saved certificate and answered by the tax authority's stand-in (Fixture)
    /// </summary>
    [Collection("CyraRel host")]
    public class FiscalHostTests : IClassFixture<FiscalHostTests.Fixture>
    {
        /// <summary>
        /// Installation id used in every request and for the saved certificate, so requests and
        /// certificate refer to the same installation.
        /// </summary>
        const int Install = 16016;
        readonly CyraRelHostFixture host;

        /// <summary>
        /// The tax authority's stand-in (stubs/sefaz; the run's one, InvoiceIssuerTests') and the certificate saved for the installation;
        /// the invoices sent and the setting of a dialog's controls
        /// </summary>
        public class Fixture
        {
            public Fixture()
            {
                // Reading the static property is what matters here; KeepAlive only keeps that read
                // from being dropped, so the tax-authority object exists before the first invoice
                // is sent.
                GC.KeepAlive(RalsaZo.Tests.InvoiceIssuer.InvoiceIssuerTests.Sefaz);
                // The subject carries the CNPJ 11222333000181 that later answers are checked
                // against, in the certificate info and in the SAT receipt. The password 1234 is
                // reused when the certificate is loaded.
                var path = new SefazTls.CertificateAuthority("/tmp/ralsazo-cyrarel-ca").Issue("EMPRESA TESTE LTDA:11222333000181", "1234", 3650, false);
                UtilsCertificate.SaveSelectedCertificate(Install, "loja", new PKCS12Certificate { CertificatePath = path, Password = "1234", X509Certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(path, "1234") });
            }

            /// <summary>
            /// Searches the whole form, nested containers included. Single throws if the name is
            /// missing or repeated, so a renamed control fails the test here.
            /// </summary>
            internal static void Set(Form form, string name, Action<Control> set) => set(form.Controls.Find(name, true).Single());

            internal static Invoice NewInvoice(EnumInvoiceModel model)
            {
                // Keeps the invoice built by InvoiceIssuerTests and only moves it to this
                // installation, the one whose certificate the constructor saved.
                var invoice = RalsaZo.Tests.InvoiceIssuer.InvoiceIssuerTests.NewInvoice(model);
                invoice.InstallID = Install;
                return invoice;
            }
        }

        public FiscalHostTests(CyraRelHostFixture host)
        {
            this.host = host;
        }

        /// <summary>
        /// Posts the job; when form is named, waits for that window (a dialog or a message box), acts on it on its thread
        /// </summary>
        T Post<T>(string job, object request, string form = null, Action<Form> act = null)
        {
            Assert.NotNull(host.MainForm);
            // The call runs on a pool thread because the job does not answer until its window is
            // dealt with. Blocking the test thread here would leave nothing to drive the dialog.
            var call = Task.Run(() => MessageHostTests.Call("POST", job, JsonConvert.SerializeObject(request)).Item2);
            if (form != null)
            {
                Form open = null;
                // Polls every 100 ms, at most 300 times (about 30 s), for a visible form whose
                // type name matches. ToArray snapshots OpenForms because the UI thread can change
                // the collection while it is being read.
                for (int i = 0; i < 300 && (open = Application.OpenForms.Cast<Form>().ToArray().FirstOrDefault(x => x.GetType().Name == form && x.Visible)) == null; i++)
                    Thread.Sleep(100);
                Assert.NotNull(open);
                // Invoke blocks until act has run, so the controls are set and clicked before
                // call.Result is waited on.
                open.Invoke(new Action(() => act(open)));
            }
            // call.Result waits for the HTTP call, which Call limits to 20 s. Reverse closes the
            // newest windows first, and MainForm is skipped because it hosts the service.
            if (call.Result == "") // no answer in time: a dialog still waits, closed so that the next jobs are not refused as repeated calls
                foreach (Form open in Application.OpenForms.Cast<Form>().Where(x => !(x is MainForm)).Reverse().ToArray())
                    open.Invoke(new Action(open.Close));
            // An empty answer deserializes to null, so the caller fails on the first member it
            // reads.
            return JsonConvert.DeserializeObject<T>(call.Result);
        }

        /// <summary>
        /// PerformClick raises the button's Click the way a user press would; it is called from
        /// inside an Invoke, such as Post's act.
        /// </summary>
        static void Click(Form form, string button) => Fixture.Set(form, button, c => ((Button)c).PerformClick());

        /// <summary>The text of Mono's message box</summary>
        static string Shown(Form box) => (string)box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(box);

        /// <summary>
        /// The invoice is encoded twice: it is serialized into ZenvoVoSendRequest, a string field
        /// that is serialized again with the outer request.
        /// </summary>
        SendResponse Send(Invoice invoice, string form = null, Action<Form> act = null) => Post<SendResponse>("Send", new SendRequest
        {
            installId = Install, installationDomain = "loja",
            ZenvoVoSendRequest = JsonConvert.SerializeObject(new global::CyraRel.ZenvoVoHelper.SendRequest { requestInvoice = new RequestInvoice { invoice = invoice } })
        }, form, act);

        [Fact]
        public void SendNFeAndMinasGeraisNFCeToTheTaxAuthoritySaoPauloNFCeToTheSatAndRefuseAnEmptyRequest()
        {
            var response = Send(Fixture.NewInvoice(EnumInvoiceModel.NFe));
            Assert.True(response.success, response.message);
            var sent = JsonConvert.DeserializeObject<Sent>(response.ZenvoVoSendResponse);
            Assert.Equal((103, 100), (sent.Code, sent.InquireResponse.Code));
            Assert.Matches("^135[0-9]{12}$", sent.InquireResponse.Protocol);
            // Two <det elements mean both items of the invoice from NewInvoice reached the XML;
            // their names are checked in the HTML below.
            Assert.Equal(2, Regex.Matches(sent.SentXml, "<det ").Count);
            Assert.Contains("CAFE EXPRESSO", response.Html);
            Assert.Contains("PAO DE QUEIJO", response.Html);

            var invoice = Fixture.NewInvoice(EnumInvoiceModel.NFCe);
            // Moving the company's city, state and their IBGE codes to Minas Gerais sends this
            // NFC-e to the tax authority. The São Paulo NFC-e later goes to the SAT instead.
            invoice.CompanyFatAddress.City = "BELO HORIZONTE";
            invoice.CompanyFatAddress.CityIbgeCode = 3106200;
            invoice.CompanyFatAddress.StateUF = "MG";
            invoice.CompanyFatAddress.StateIbgeCode = 31;
            response = Send(invoice);
            Assert.True(response.success, response.message);
            sent = JsonConvert.DeserializeObject<Sent>(response.ZenvoVoSendResponse);
            Assert.Equal((100, 100), (sent.Code, sent.InquireResponse.Code));
            // The QR code must carry p= followed by 44 digits that start with the state code 31,
            // then the |2|2|1| fields.
            Assert.Matches(@"\?p=31[0-9]{42}\|2\|2\|1\|", sent.QRCode);
            Assert.Contains("BELO HORIZONTE/MG", response.Html);
            Assert.Contains("data:image/png;base64,", response.Html);

            // A new SAT_STUB_STATE file name for each run keeps state written by earlier runs out
            // of this one.
            Environment.SetEnvironmentVariable("SAT_STUB_STATE", Path.Combine(Path.GetTempPath(), "sat-stub-" + Guid.NewGuid() + ".txt"));
            UtilsConfiguration.SatBrand = "Sweda";
            UtilsConfiguration.SatVersion = "0.08";
            // With an empty serial number the job stops before sending and shows a message box.
            // The test reads its text and closes it so the job can answer.
            UtilsConfiguration.SatSerialNumber = "";
            string shown = null;
            response = Send(Fixture.NewInvoice(EnumInvoiceModel.NFCe), "MessageBoxForm", box => { shown = Shown(box); box.Close(); });
            Assert.False(response.success);
            Assert.StartsWith("O número de série do SAT não está configurado", shown);
            UtilsConfiguration.SatSerialNumber = "900000001";
            UtilsConfiguration.SatActivationCode = "123456789";
            // Once the serial number and activation code are set, the job opens SendForm and sends
            // only after btnAction is clicked.
            response = Send(Fixture.NewInvoice(EnumInvoiceModel.NFCe), "SendForm", form => Click(form, "btnAction"));
            Assert.True(response.success, response.message);
            sent = JsonConvert.DeserializeObject<Sent>(response.ZenvoVoSendResponse);
            // The SAT answer is checked by the single code 6000, not by the send-and-inquiry pair
            // used for the tax authority.
            Assert.Equal(6000, sent.Code);
            Assert.Equal(2, Regex.Matches(sent.SentXml, "<det ").Count);
            Assert.Contains("CNPJ 11222333000181 IE 111111111111", response.Html);

            // A Send request with no invoice at all is refused through a message box, which must
            // be closed before the job answers.
            response = Post<SendResponse>("Send", new SendRequest { installId = Install }, "MessageBoxForm", box => box.Close());
            Assert.False(response.success);
        }

        [Fact]
        public void InquireCorrectAndCancelAnIssuedNFeThenSkipNumbers()
        {
            // The invoice is read back from InvoiceJson because its Danfe key is what NFeForm
            // needs to find the invoice.
            var invoice = JsonConvert.DeserializeObject<Invoice>(Send(Fixture.NewInvoice(EnumInvoiceModel.NFe)).InvoiceJson);
            // One helper serves both Inquire and Correction, since both open NFeForm. It always
            // types the key and the correction text, clicks the given button and returns only the
            // message.
            Func<string, string, string> nfeForm = (job, button) => Post<BaseResponse>(job, new BaseRequest { installId = Install }, "NFeForm", form =>
            {
                Fixture.Set(form, "txtKey", c => c.Text = invoice.Danfe);
                Fixture.Set(form, "txtCorrection", c => c.Text = "Corrige o bairro do destinatario para Centro");
                Click(form, button);
            }).message;

            Assert.StartsWith("100 - ", nfeForm("Inquire", "btnAction"));
            Assert.StartsWith("135 - ", nfeForm("Correction", "btnCorrection"));

            invoice.CancelReason = "Pedido cancelado pelo cliente";
            // Cancel opens no dialog. The invoice with its CancelReason goes in
            // ZenvoVoCancelRequest, and the InvoiceJson that comes back must be flagged Canceled.
            var canceled = Post<CancelResponse>("Cancel", new CancelRequest { installId = Install, ZenvoVoCancelRequest = JsonConvert.SerializeObject(new RequestInvoice { invoice = invoice }) });
            Assert.True(canceled.success, canceled.message);
            Assert.True(JsonConvert.DeserializeObject<Invoice>(canceled.InvoiceJson).Canceled);
            // The same inquiry now answers 101 instead of the 100 it gave before the cancel.
            Assert.StartsWith("101 - ", nfeForm("Inquire", "btnAction"));

            // Skips numbers 20 to 21 of series 1. Year is taken from the clock so the request
            // matches the year of the run.
            var skipNumber = new SkipNumber { InvoiceModel = EnumInvoiceModel.NFe, Environment = EnumEnvironment.Homologation, StateCode = EnumState.SP, Year = DateTime.Now.ToString("yyyy"), Cnpj = "11222333000181", CityCode = 3550308, InvoiceSerie = "1", StartNumber = "20", EndNumber = "21", Justification = "Falha no sistema de emissao" };
            var skipped = Post<SkipNumberResponse>("SkipNumber", new SkipNumberRequest { installId = Install, ZenvoVoSkipNumberRequest = JsonConvert.SerializeObject(new RequestInvoice { skipNumber = skipNumber }) });
            // The answer is checked as raw JSON, where Code is a quoted string.
            Assert.Contains("\"Code\":\"102\"", skipped.ZenvoVoSkipNumberResponse);
        }

        [Fact]
        public void GenerateContingencyNfceTakesTheNextOfflineNumberAndItsCancelIsGenerated()
        {
            UtilsConfiguration.NfceOfflineSerie = 9;
            // Sets series 9 and a starting number of the clock's ticks modulo 100000 (0 to 99999),
            // so each run starts somewhere different. The generated NFC-e must use number + 1: for
            // example, 4321 gives 4322.
            long number = UtilsConfiguration.NfceOfflineNumber = DateTime.Now.Ticks % 100000;
            UtilsConfiguration.NFceOfflineEnabled = true;
            // Reuses the certificate the fixture saved, both its path and its password.
            var certificate = (PKCS12Certificate)UtilsCertificate.GetSavedCertificate(Install);
            // ShowConfig opens ConfigForm, where the offline certificate's path and password are
            // typed and the accept button saves them. The job answers success even for a wrong
            // password, as the first call shows.
            Func<string, ShowConfigResponse> config = password => Post<ShowConfigResponse>("ShowConfig", new BaseRequest { installId = Install }, "ConfigForm", form =>
            {
                Fixture.Set(form, "txtNfceOfflineCertificatePath", c => c.Text = certificate.CertificatePath);
                Fixture.Set(form, "txtNfceOfflineCertificatePassword", c => c.Text = password);
                ((Button)form.AcceptButton).PerformClick();
            });
            // A wrong password is saved first so that the generation below is refused; the right
            // one is saved after that check.
            Assert.True(config("errada").success);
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
            // The finally turns offline NFC-e off again, because the setting is static and shared
            // with the other tests of the run.
            try
            {
                string shown = null;
                // The request is encoded twice, in RequestString of an anonymous object. With the
                // wrong password, the job shows a message box mentioning the certificate and
                // answers failure.
                var refused = Post<GenerateContingencyNfceResponse>("GenerateContingencyNfce", new { installId = Install, RequestString = JsonConvert.SerializeObject(request) }, "MessageBoxForm", box => { shown = Shown(box); box.Close(); });
                Assert.False(refused.success);
                Assert.Contains("certificate", shown);
                Assert.True(config(certificate.Password).success);
                var response = Post<GenerateContingencyNfceResponse>("GenerateContingencyNfce", new { installId = Install, RequestString = JsonConvert.SerializeObject(request) });

                Assert.True(response.success, response.message);
                Assert.Equal(number + 1, response.InvoiceNumber);
                var invoice = JsonConvert.DeserializeObject<Invoice>(response.InvoiceJson);
                // Invoice.Xml holds base64 of UTF-8 text, which is decoded here to check the raw
                // XML.
                var xml = Encoding.UTF8.GetString(Convert.FromBase64String(invoice.Xml));
                Assert.Contains($"<serie>9</serie><nNF>{number + 1}</nNF>", xml);
                Assert.Contains("<tpEmis>9</tpEmis>", xml);
                Assert.Equal(2, Regex.Matches(xml, "<det ").Count);
                // The presence of a Signature element shows the XML was signed.
                Assert.Contains("<Signature", xml);
                Assert.Contains($"NFC-e nº {number + 1} Série 9 ", response.Html);

                // The cancel needs the invoice's key and number. The 44 digits after NFe in the Id
                // attribute, and the number from the answer, are copied into the invoice.
                invoice.Danfe = Regex.Match(xml, "Id=\"NFe([0-9]{44})\"").Groups[1].Value;
                invoice.InvoiceNumber = response.InvoiceNumber;
                invoice.CancelReason = "Venda cancelada pelo cliente no caixa";
                var canceled = Post<GenerateContingencyNfceCancelResponse>("GenerateContingencyNfceCancel", new { installId = Install, RequestString = JsonConvert.SerializeObject(invoice) });
                Assert.True(canceled.success, canceled.message);
                // CancelXml arrives URL-encoded. After decoding, the key must appear in chNFe,
                // directly followed by dhEvento.
                Assert.Contains($"<chNFe>{invoice.Danfe}</chNFe><dhEvento>", System.Web.HttpUtility.UrlDecode(canceled.CancelXml));
            }
            finally { UtilsConfiguration.NFceOfflineEnabled = false; }
        }

        [Fact]
        public void GetCertificateInfoAnswersTheCnpjOfTheConfirmedCertificate()
        {
            // The window here has the same type name as the job. Clicking btnAction confirms the
            // certificate, whose CNPJ comes from the subject the fixture issued.
            var response = Post<LoadCertificateInfoResponse>("GetCertificateInfo", new BaseRequest { installId = Install }, "GetCertificateInfo", form => Click(form, "btnAction"));

            Assert.Equal("11222333000181", response.certificateCnpj);
        }
    }
}
