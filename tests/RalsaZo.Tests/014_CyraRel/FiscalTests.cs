using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows.Forms;
using CyraRel;
using CyraRel.Models;
using Newtonsoft.Json;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Configuration;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal;
using RalsaZo.InvoiceIssuer.Models.Fiscal;
using RalsaZo.InvoiceIssuer.Models.Security.Certificates;
using Xunit;

namespace RalsaZo.Tests.CyraRel
{
    /// <summary>
    /// The fiscal dialogs as Message.cs opens them, driven in code: the certificate saved for the installation is used at
    /// once, the issuer (010) signs and the tax authority's stand-in (stubs/sefaz) answers
    /// </summary>
    [Collection("CyraRel dialogs")]
    public class FiscalTests
    {
        const int Install = 16016;
        static readonly SefazStub.SefazServer Sefaz = Start();
        static long number = DateTime.Now.Ticks % 100000000;

        static SefazStub.SefazServer Start()
        {
            var server = RalsaZo.Tests.InvoiceIssuer.InvoiceIssuerTests.Sefaz;
            var path = new SefazTls.CertificateAuthority("/tmp/ralsazo-014-ca").Issue("EMPRESA TESTE LTDA:11222333000181", "1234", 3650, false);
            var certificate = new PKCS12Certificate { CertificatePath = path, Password = "1234", X509Certificate = new X509Certificate2(path, "1234") };
            UtilsCertificate.SaveSelectedCertificate(Install, "loja", certificate);
            return server;
        }

        /// <summary>
        /// One UI thread for every dialog: under Mono the workers' completions go to the first thread that ran WinForms
        /// </summary>
        static readonly Control Ui = StartUi();

        static Control StartUi()
        {
            Control control = null;
            var ready = new ManualResetEventSlim();
            var thread = new Thread(() => { control = new Control(); control.CreateControl(); ready.Set(); Application.Run(); }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.Wait();
            return control;
        }

        /// <summary>
        /// Shows the dialog on the UI thread; act drives it once it is open, message boxes are closed and their count kept
        /// </summary>
        public static T Dialog<T>(Func<T> show, Action<Form> act, out int messageBoxes)
        {
            int boxes = 0;
            var shown = Ui.BeginInvoke(new Func<T>(() =>
            {
                var acted = new HashSet<Form>();
                var timer = new System.Windows.Forms.Timer { Interval = 300 };
                timer.Tick += (sender, e) =>
                {
                    if (SynchronizationContext.Current == null)
                        SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(x => !x.IsDisposed && x.Visible).ToList())
                        if (form.GetType().Name == "MessageBoxForm") { boxes++; form.Close(); }
                        else if (act != null && acted.Add(form)) act(form);
                };
                timer.Start();
                try { return show(); } finally { timer.Dispose(); }
            }));
            Assert.True(shown.AsyncWaitHandle.WaitOne(120000), "dialog still open");
            messageBoxes = boxes;
            return (T)Ui.EndInvoke(shown);
        }

        internal static void Set(Form form, string name, Action<Control> set) => set(form.Controls.Find(name, true).Single());

        internal static Invoice NewInvoice(EnumInvoiceModel model)
        {
            Func<string, int, double, InvoiceItem> item = (name, id, value) => new InvoiceItem
            {
                ItemID = id, Name = name, Amount = 2, Value = value, Total = 2 * value, NcmID = 1, NcmCode = "21069090", TaxCfopCode = "5102", CstDigit = 0,
                Item = new Item { ItemID = id, Name = name, BarCode = id.ToString() }, ItemUnit = new ItemUnit { Code = "UN" }, InternalCode = id.ToString(),
            };
            return new Invoice
            {
                InstallID = Install, InvoiceModel = model, Environment = EnumEnvironment.Homologation, IssueDate = DateTime.Now, InvoiceNumber = ++number, InvoiceSerie = "1",
                CompanyCrt = 1, IsConsumer = 1, InvoiceConsumerPresenceCode = 1, OperationTypeID = 2, TargetIssueCode = "1", PrintOrientationID = 21,
                Company = new CompanyConfiguration { OfficialName = "EMPRESA TESTE LTDA", Cnpj = "11.222.333/0001-81", Ie = "111111111111", Phone = "1133334444" },
                CompanyFatAddress = new CompanyAddress { StreetName = "RUA DAS FLORES", StreetNumber = "100", Quarter = "CENTRO", City = "SAO PAULO", CityIbgeCode = 3550308, StateUF = "SP", StateIbgeCode = 35, ZipCode = "01001000", CountryBacenCode = 1058 },
                PersonInvoice = new PersonInvoice { OfficialName = "CLIENTE TESTE", Cpf = "52998224725", IcmsContributorTypeID = 9 },
                BillingAddress = new PersonInvoiceAddress { Address = "RUA B", Number = "2", District = "CENTRO", City = "SAO PAULO", CityIbgeCode = 3550308, State = "SP", StateIbgeCode = 35, Zipcode = "01001000", CountryBacenCode = 1058 },
                InvoiceCarrier = new InvoiceCarrier { ShippingTypeID = 82 },
                TransactionNature = new TransactionNature { Name = "Venda de mercadoria" },
                Items = new List<InvoiceItem> { item("CAFE EXPRESSO", 1, 5.5), item("PAO DE QUEIJO", 2, 4.25) },
                Total = 19.5, ProductTotal = 19.5,
                Payments = new List<InvoicePayment> { new InvoicePayment { PaymentTypeID = 1, Value = 19.5, Name = "Dinheiro" } },
                taxMatrix = new[] { EnumTaxTribute.ICMS, EnumTaxTribute.PIS, EnumTaxTribute.COFINS }.Select(x => new TaxMatrix { InvoiceModelID = (int)model, TaxTributeID = (int)x, TaxCstCode = x == EnumTaxTribute.ICMS ? "102" : "49" }).ToList(),
                QRCodeTokenID = "000001", QRCodeTokenCsc = "CSC-TESTE-0001",
            };
        }

        internal static SendResponse Send(Invoice invoice, out int messageBoxes, Action<Form> act = null)
        {
            var request = new SendRequest { installId = Install, installationDomain = "loja" };
            if (invoice != null)
                request.ZenvoVoSendRequest = JsonConvert.SerializeObject(new global::CyraRel.ZenvoVoHelper.SendRequest { requestInvoice = new RequestInvoice { invoice = invoice } });
            return Dialog(() => { SendForm.ShowDialog(null, request, out SendResponse response); return response; }, act, out messageBoxes);
        }

        [Fact]
        public void Send_signs_and_sends_the_NFe_with_its_items_and_refuses_an_empty_request()
        {
            var response = Send(NewInvoice(EnumInvoiceModel.NFe), out int boxes);

            Assert.True(response.success, response.message);
            var sent = JsonConvert.DeserializeObject<global::CyraRel.ZenvoVoHelper.SendResponse>(response.ZenvoVoSendResponse);
            Assert.Equal(103, sent.Code);
            Assert.Equal(100, sent.InquireResponse.Code);
            Assert.Matches("^135[0-9]{12}$", sent.InquireResponse.Protocol);
            Assert.Equal(2, sent.SentXml.Split(new[] { "<det " }, StringSplitOptions.None).Length - 1);
            Assert.Contains("<Signature", sent.SentXml);
            Assert.Contains("PAO DE QUEIJO", response.InvoiceJson);

            response = Send(null, out boxes);
            Assert.False(response.success);
            Assert.Equal("SendRequest não informado.", response.message);
            Assert.Equal(1, boxes);
        }

        static Invoice Issued()
        {
            var response = Send(NewInvoice(EnumInvoiceModel.NFe), out int boxes);
            Assert.True(response.success, response.message);
            return JsonConvert.DeserializeObject<Invoice>(response.InvoiceJson);
        }

        [Fact]
        public void Cancel_sends_the_cancel_event_of_the_authorized_NFe()
        {
            var invoice = Issued();
            invoice.CancelReason = "Pedido cancelado pelo cliente";
            var request = new CancelRequest { installId = Install, ZenvoVoCancelRequest = JsonConvert.SerializeObject(new RequestInvoice { invoice = invoice }) };

            var response = Dialog(() => { CancelForm.ShowDialog(null, request, out CancelResponse result); return result; }, null, out int boxes);

            Assert.True(response.success, response.message);
            Assert.True(JsonConvert.DeserializeObject<Invoice>(response.InvoiceJson).Canceled);
            Assert.Matches("^135[0-9]{12}$", JsonConvert.DeserializeObject<Dictionary<string, string>>(response.ZenvoVoCancelResponse)["Protocol"]);
        }

        [Fact]
        public void SkipNumber_voids_the_range()
        {
            var skipNumber = new SkipNumber { InvoiceModel = EnumInvoiceModel.NFe, Environment = EnumEnvironment.Homologation, StateCode = EnumState.SP, Year = DateTime.Now.ToString("yyyy"), Cnpj = "11222333000181", CityCode = 3550308, InvoiceSerie = "1", StartNumber = "10", EndNumber = "12", Justification = "Falha no sistema de emissao" };
            var request = new SkipNumberRequest { installId = Install, ZenvoVoSkipNumberRequest = JsonConvert.SerializeObject(new RequestInvoice { skipNumber = skipNumber }) };

            var response = Dialog(() => { SkipNumberForm.ShowDialog(null, request, out SkipNumberResponse result); return result; }, null, out int boxes);

            Assert.True(response.success, response.message);
            Assert.Equal("102", JsonConvert.DeserializeObject<Dictionary<string, string>>(response.ZenvoVoSkipNumberResponse)["Code"]);
        }

        [Fact]
        public void GetCertificateInfo_answers_the_CNPJ_of_the_chosen_certificate()
        {
            var response = Dialog(() => { global::CyraRel.GetCertificateInfo.ShowDialog(null, new BaseRequest { installId = Install }, out BaseResponse result); return result; },
                form => Set(form, "btnAction", c => ((Button)c).PerformClick()), out int boxes);

            Assert.True(response.success, response.message);
            Assert.Equal("11222333000181", ((LoadCertificateInfoResponse)response).certificateCnpj);
        }
    }
}
