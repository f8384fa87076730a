/*
 * Exercises the invoice issuer with xUnit. Each test builds a sample invoice through NewInvoice,
 * wraps it with the static test certificate through Request, and runs it through a new
 * InvoiceIssuerBusiness to calculate, validate, build XML, generate offline contingency documents
 * or send. Results are checked through the response flags, error messages and substrings of the
 * produced XML. AssertSigned also checks the XML digital signature and which element it
 * references. The Sefaz stub server and the certificate are static fields, so each is created once
 * when the class is first used. One test starts a local HTTPS server in Python to check the
 * redundant HTTP client.
 */
using RalsaZo.InvoiceIssuer.Business;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Configuration;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal;
using RalsaZo.InvoiceIssuer.Models.Fiscal;
using RalsaZo.InvoiceIssuer.Models.Security.Certificates;
using RalsaZo.InvoiceIssuer.Models.ViewModel;
using RalsaZo.Tests.Interoperability;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text.RegularExpressions;
using System.Xml;
using Xunit;

namespace RalsaZo.Tests.InvoiceIssuer
{
    public class InvoiceIssuerTests
    {
        /// <summary>
        /// Set through Start during type initialisation, so the stub server is listening before the
        /// first test body runs and stays up for the whole run. Being internal, other test classes
        /// reach the same instance.
        /// </summary>
        internal static readonly SefazStub.SefazServer Sefaz = Start();
        /// <summary>
        /// Issued on every run by the test certificate authority kept under the temporary
        /// directory, with password 1234. The validity argument is 3650 here, while the
        /// expired-certificate test passes -10. The number after the colon in the subject equals
        /// the digits of the CNPJ that NewInvoice gives the company.
        /// </summary>
        static readonly PKCS12Certificate Certificate = new PKCS12Certificate
        {
            X509Certificate = new X509Certificate2(new SefazTls.CertificateAuthority("/tmp/ralsazo-invoiceissuer-ca").Issue("EMPRESA TESTE LTDA:11222333000181", "1234", 3650, false), "1234", X509KeyStorageFlags.Exportable)
        };
        /// <summary>
        /// Seeds invoice numbers from the current ticks, cut to at most eight digits, so separate
        /// runs start at different numbers. NewInvoice increments it before each use, so invoices
        /// built in one run get consecutive numbers.
        /// </summary>
        static long number = DateTime.Now.Ticks % 100000000;

        static SefazStub.SefazServer Start()
        {
            var server = new SefazStub.SefazServer();
            server.Start();
            return server;
        }

        // As the desktop creates it (SendForm, Message).
        static InvoiceIssuerBusiness Business() => new InvoiceIssuerBusiness(new ProviderService(new SoapClient(null)), null, null);

        /// <summary>
        /// Every request carries the static valid certificate. Tests that need another certificate
        /// replace it on the returned request.
        /// </summary>
        static RequestInvoice Request(Invoice invoice) => new RequestInvoice { invoice = invoice, certificate = Certificate };

        /// <summary>
        /// Builds a homologation invoice of the given model for a São Paulo company and a consumer
        /// recipient. It has two items of quantity 2 priced 5.5 and 4.25, so the item totals are 11
        /// and 8.5 and the invoice total is 19.5. One cash payment covers that same amount.
        /// </summary>
        internal static Invoice NewInvoice(EnumInvoiceModel model)
        {
            // Each item uses its ID as bar code and internal code, and its total is twice the unit
            // value.
            Func<string, int, double, InvoiceItem> item = (name, id, value) => new InvoiceItem
            {
                ItemID = id, Name = name, Amount = 2, Value = value, Total = 2 * value, NcmID = 1, NcmCode = "21069090", TaxCfopCode = "5102", CstDigit = 0,
                Item = new Item { ItemID = id, Name = name, BarCode = id.ToString() }, ItemUnit = new ItemUnit { Code = "UN" }, InternalCode = id.ToString(),
            };
            // The tax matrix holds one rule each for ICMS, PIS and COFINS tied to this model, with
            // CST 102 for ICMS and 49 for the other two. These are the rules the Calc test expects
            // to find in each item's tax list.
            return new Invoice
            {
                InvoiceModel = model, Environment = EnumEnvironment.Homologation, IssueDate = DateTime.Now, InvoiceNumber = ++number, InvoiceSerie = "1",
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

        /// <summary>
        /// Fails unless the XML has a valid signature whose first reference has the expected URI.
        /// That URI is empty when no node is given. Otherwise it is # plus the Id attribute of the
        /// first element with that local name, whatever its namespace.
        /// </summary>
        static void AssertSigned(string xml, string node = null)
        {
            // Whitespace is kept as loaded, because reformatting the text would change the digest
            // and make the check fail.
            var document = new XmlDocument { PreserveWhitespace = true };
            document.LoadXml(xml);
            var signature = new SignedXml(document);
            // Only the first Signature element in the XML-DSig namespace is loaded and checked.
            signature.LoadXml((XmlElement)document.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0]);
            // With no argument, CheckSignature verifies against the key carried in the signature's
            // own KeyInfo.
            Assert.True(signature.CheckSignature());
            Assert.Equal(node == null ? "" : "#" + ((XmlElement)document.SelectSingleNode($"//*[local-name()='{node}']")).GetAttribute("Id"), ((Reference)signature.SignedInfo.References[0]).Uri);
        }

        [Fact]
        public void Calc_fills_each_item_tax_list_from_the_matrix()
        {
            var invoice = Business().Calc(Request(NewInvoice(EnumInvoiceModel.NFe))).invoice;

            // Only tribute IDs up to 3 are compared, so any other tributes Calc adds to an item do
            // not affect the check. ICMS is ID 1, and its CST text 102 from the matrix must arrive
            // as the number 102.
            Assert.All(invoice.Items, x => Assert.Equal(new[] { 1, 2, 3 }, x.InvoiceItemTaxList.Select(t => t.TaxTributeID).Where(t => t <= 3).OrderBy(t => t)));
            Assert.Equal(102, invoice.Items[0].InvoiceItemTaxList.First(t => t.TaxTributeID == 1).Cst);
        }

        [Fact]
        public void Invalid_NFe_is_rejected_with_validation_message()
        {
            var invoice = NewInvoice(EnumInvoiceModel.NFe);
            // A one-character issuer name must be enough to fail validation and produce the
            // message asserted below.
            invoice.Company.OfficialName = "X";

            // Result blocks until the task finishes, which keeps the test synchronous.
            var response = Business().CalcAndSendAsync(null, Request(invoice), 0).Result;

            Assert.False(response.success);
            Assert.Contains(response.errors, x => x.message == "Nome do emitente inválido");
        }

        [Fact]
        public void NFe_validation_of_a_null_invoice_returns_its_message()
        {
            // Validating a null invoice must yield exactly this one message and nothing else.
            var result = new RalsaZo.InvoiceIssuer.Models.Validation.Fiscal.ValidationNFe(null).Invoice();

            Assert.Equal(new[] { "Objeto invoice obrigatório" }, result.messages.Select(x => x.message));
        }

        [Fact]
        public void NFe_validation_reports_an_invalid_recipient_document()
        {
            var invoice = NewInvoice(EnumInvoiceModel.NFe);
            // Only the two check digits differ from the valid CPF NewInvoice uses, so this number
            // fails the CPF checksum.
            invoice.PersonInvoice.Cpf = "52998224700";

            var response = Business().CalcAndSendAsync(null, Request(invoice), 0).Result;

            Assert.False(response.success);
            Assert.Contains(response.errors, x => x.message == "Documento CNPJ/CPF do destinatário inválido");
        }

        [Fact]
        public void NFe_validation_reports_an_exit_hour_before_the_issue()
        {
            var invoice = NewInvoice(EnumInvoiceModel.NFe);
            // UseInputOutputHour is switched on so the exit date counts. The exit date is set one
            // day before the issue date.
            invoice.UseInputOutputHour = true;
            invoice.InputOutputDate = invoice.IssueDate.Value.AddDays(-1);

            var response = Business().CalcAndSendAsync(null, Request(invoice), 0).Result;

            Assert.False(response.success);
            Assert.Contains(response.errors, x => x.message == "Data de entrega não pode ser anterior a data de emissão");
        }

        [Fact]
        public void SAT_change_is_printed_positive_and_stays_change()
        {
            var invoice = NewInvoice(EnumInvoiceModel.CFe);
            // Cash of 20 is paid, plus a -0.5 line named Troco for the change. Payments must keep
            // only the 20, and the change must appear once as 0.5.
            invoice.Payments = new List<InvoicePayment> { new InvoicePayment { PaymentTypeID = 1, Value = 20, Name = "Dinheiro" }, new InvoicePayment { PaymentTypeID = 1, Value = -0.5, Name = "Troco" } };
            var sat = new RalsaZo.InvoiceIssuer.Models.Constructor.Fiscal.AutonomousSAT(invoice, null);

            Assert.Equal(0.5, sat.exchangePayments.Single().Value);
            Assert.Equal(new[] { 20.0 }, sat.payments.Select(x => x.Value));
            // Reads the change a second time, so the test fails if the first read altered the
            // value.
            Assert.Equal(0.5, sat.exchangePayments.Single().Value);
        }

        [Fact]
        public void Expired_certificate_is_refused_before_sending()
        {
            var request = Request(NewInvoice(EnumInvoiceModel.NFCe));
            // The validity argument of -10 makes the certificate already expired. The response
            // description must open with the expiry message.
            request.certificate = new PKCS12Certificate { X509Certificate = new X509Certificate2(new SefazTls.CertificateAuthority("/tmp/ralsazo-invoiceissuer-ca").Issue("EMPRESA VENCIDA:11222333000181", "1234", -10, false), "1234") };

            var response = Business().CalcAndSendAsync(null, request, 1).Result;

            Assert.False(response.success);
            Assert.StartsWith("O certificado digital utilizado está vencido", response.description);
        }

        [Fact]
        public void Offline_NFCe_and_its_cancel_are_generated_without_sending()
        {
            var business = Business();
            var request = Request(NewInvoice(EnumInvoiceModel.NFCe));
            // Setting a contingency reason is the only change before the offline generation.
            request.invoice.ContingencyReason = "Sem acesso a internet no estabelecimento";

            var contingency = business.GenerateContingencyAsync(null, request).Result;
            Assert.True(contingency.success, contingency.description);
            // tpEmis 9 is the NF-e layout's emission type for offline NFC-e contingency.
            Assert.Contains("<tpEmis>9</tpEmis>", contingency.invoice.Xml);
            // The QR code must end with the pipe-separated fields of an offline document,
            // including the 19.50 total and two 40-character uppercase hex values.
            Assert.Matches(@"\|2\|2\|[0-9]{2}\|19\.50\|[0-9A-F]{40}\|1\|[0-9A-F]{40}$", contingency.invoice.QRCode);
            AssertSigned(contingency.invoice.Xml, "infNFe");

            // The cancel reuses the same request, now with a protocol number and a reason. 110111
            // is the NF-e cancellation event type.
            request.invoice.Protocol = "135000000000001";
            request.invoice.CancelReason = "Venda nao concluida pelo cliente";
            var cancel = business.GenerateContingencyCancelAsync(null, request).Result;
            Assert.Contains("<tpEvento>110111</tpEvento>", cancel.invoice.CancelXml);
        }

        [Fact]
        public void NFCe_paid_two_ways_carries_each_payment_value()
        {
            var invoice = NewInvoice(EnumInvoiceModel.NFCe);
            // Two cash payments of 10 and 9.5 add up to the 19.5 total. The XML must list both in
            // that order, each with its own value and payment type 01.
            invoice.Payments = new List<InvoicePayment> { new InvoicePayment { PaymentTypeID = 1, Value = 10, Name = "Dinheiro" }, new InvoicePayment { PaymentTypeID = 1, Value = 9.5, Name = "Dinheiro" } };

            var request = Request(invoice);
            request.invoice.ContingencyReason = "Sem acesso a internet no estabelecimento";

            var contingency = Business().GenerateContingencyAsync(null, request).Result;

            Assert.True(contingency.success, contingency.description);
            Assert.Contains("<vPag>10.00</vPag></detPag><detPag><tPag>01</tPag><vPag>9.50</vPag>", contingency.invoice.Xml);
        }

        [Fact]
        public void NFSe_of_Sao_Paulo_is_built_signed_and_sent()
        {
            var invoice = NewInvoice(EnumInvoiceModel.NFSe);
            // The NFS-e gets no tax matrix. Instead each item receives one tax of tribute 6 at 2%
            // on its total, for example 0.22 on the 11.00 item.
            invoice.taxMatrix = null;
            invoice.Company.Im = "12345678";
            invoice.Items.ForEach(x => x.InvoiceItemTaxList = new List<InvoiceItemTax> { new InvoiceItemTax { TaxTributeID = 6, ActivityCode = "02919", Aliq = 2, Bc = x.Total, Tax = x.Total * 0.02 } });

            var response = Business().CalcAndSendAsync(null, Request(invoice), 0).Result;

            Assert.True(response.success, response.description);
            // A successful send must return a protocol made only of digits.
            Assert.Matches("^[0-9]+$", response.protocol);
            Assert.Contains("<CodigoServico>02919</CodigoServico>", response.invoice.Xml);
            // No node is passed, so the signature reference must have an empty URI, meaning the
            // whole document.
            AssertSigned(response.invoice.Xml);
        }

        [Fact]
        public void CTe_is_built_and_signed()
        {
            var invoice = NewInvoice(EnumInvoiceModel.CTe);
            // The CT-e is given its own CFOP, a carrier with address, start and end cities and
            // states, and a 44-digit return access key. The trip starts and ends in São Paulo.
            invoice.DefaultCfopCode = "5353";
            invoice.InvoiceCarrier = new InvoiceCarrier { ShippingTypeID = 82, CnpjCpf = "11222333000181", Name = "TRANSPORTADORA TESTE", State = "SP", Ie = "111111111111", CarrierAddress = invoice.CompanyFatAddress };
            invoice.StartCityIbgeCode = invoice.EndCityIbgeCode = "3550308";
            invoice.StartCity = invoice.EndCity = "SAO PAULO";
            invoice.ReturnAccessKey = "35261211222333000181550010000000011000000010";
            // Each item gets ICMS at 12% on its total, for example 1.32 on 11.00.
            invoice.Items.ForEach(x => x.InvoiceItemTaxList = new List<InvoiceItemTax> { new InvoiceItemTax { TaxTributeID = 1, Cst = 0, Bc = x.Total, Aliq = 12, Tax = x.Total * 0.12 } });
            invoice.StartStateUF = invoice.EndStateUF = "SP";

            // Builds the document through GenerateXmlAsync instead of the calc-and-send path. The
            // XML comes back in response.file.request.xml.
            var response = Business().GenerateXmlAsync(null, Request(invoice)).Result;

            Assert.True(response.success, response.description);
            Assert.Contains("<mod>57</mod>", response.file.request.xml);
            // The signature must reference the Id of the infCte element.
            AssertSigned(response.file.request.xml, "infCte");
        }

        [Fact]
        public void NFe_with_ICMS_20_exemption_carries_the_exempted_amount_and_its_reason()
        {
            // A 10% reduction, a 2% exemption rate and exemption reason 9 must show up as
            // vICMSDeson 0.20 followed by motDesICMS 9.
            var xml = NFeXmlWithIcms("20", icms => { icms.ReductionPercentual = 10; icms.ExemptionAliquote = 2; icms.ExemptionCode = 9; });

            Assert.Contains("<vICMSDeson>0.20</vICMSDeson><motDesICMS>9</motDesICMS>", xml);
        }

        [Fact]
        public void NFe_with_ICMS_90_and_FCP_carries_the_FCP_base()
        {
            // With an FCP value of 2, the FCP base in the XML must be 11.00, the first item's
            // total of 2 × 5.5.
            var xml = NFeXmlWithIcms("90", icms => icms.FcpValue = 2);

            Assert.Contains("<pFCP>2.0000</pFCP><vBCFCP>11.00</vBCFCP>", xml);
        }

        [Fact]
        public void NFe_with_ICMS_10_totals_the_substitution_base_apart_from_the_own_base()
        {
            // The asserted figures fit this arithmetic. The own base is 19.50, and its ICMS is
            // 19.50 × 18% = 3.51. A 40% margin gives a substitution base of 27.30. The
            // substitution tax is 27.30 × 18% − 3.51 = 1.404, rounded to 1.40.
            var xml = NFeXmlWithIcms("10", icms => { icms.AliquoteSubstitution = 18; icms.AliquoteMode = 40; icms.NfTaxIcmsSTModeID = 5; });

            Assert.Contains("<vBC>19.50</vBC><vICMS>3.51</vICMS><vBCST>27.30</vBCST><vST>1.40</vST>", xml);
        }

        [Fact]
        public void Redundant_client_falls_back_to_CURL_when_RestSharp_cannot_connect()
        {
            // The test server's certificate comes from a CA that RestSharp does not trust, while CURL posts without checking it.
            using (var pki = new Pki())
            using (var server = Process.Start(new ProcessStartInfo("python3", "-c \"" + CURLClientTests.Server + "\"") { WorkingDirectory = pki.Dir, UseShellExecute = false, RedirectStandardOutput = true }))
            {
                // The finally block kills the Python server even when the re-export or an
                // assertion throws.
                try
                {
                    // The client certificate again, in the ciphers that Mono reads too.
                    pki.Run("openssl", "pkcs12 -export -in client.crt -inkey client.key -out client-3des.p12 -passout pass:1234 -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1");
                    // The server prints its port as its first output line, and the client posts to
                    // that port on the loopback address.
                    var request = new RedundantRequest("https://127.0.0.1:" + server.StandardOutput.ReadLine() + "/");
                    request.addCertificate(new PKCS12Certificate { CertificatePath = pki.PathOf("client-3des.p12"), Password = "1234", X509Certificate = new X509Certificate2(pki.PathOf("client-3des.p12"), "1234") });
                    request.addSoapBody("<xMun>Sao Paulo</xMun>", "application/soap+xml");

                    // The reply must echo the SOAP body after the text "client got", which shows
                    // that a post got through despite the server certificate.
                    Assert.Equal("client got <xMun>Sao Paulo</xMun>", request.post(null, string.Empty));
                }
                finally { server.Kill(); }
            }
        }

        // An NFe of a normal-regime company whose ICMS rule has the given CST, an 18% rate and mode 4, calculated and
        // built as the issuer does it; returns the built XML.
        private static string NFeXmlWithIcms(string cst, Action<TaxMatrix> setUp)
        {
            var invoice = NewInvoice(EnumInvoiceModel.NFe);
            invoice.CompanyCrt = 3;
            // The ICMS rule is taken from the matrix NewInvoice built and changed in place, so
            // both the fixed settings and setUp's changes land in the invoice.
            var icms = invoice.taxMatrix.First(x => x.TaxTributeID == (int)EnumTaxTribute.ICMS);
            icms.TaxCstCode = cst; icms.Aliquote = 18; icms.NfTaxIcmsModeID = 4;
            setUp(icms);
            var business = Business();
            // The return value of Calc is dropped. The following GenerateXmlAsync on the same
            // business object therefore sees only what Calc changed on the shared invoice or on
            // that object.
            business.Calc(Request(invoice));

            var response = business.GenerateXmlAsync(null, Request(invoice)).Result;

            Assert.True(response.success, response.description);
            return response.file.request.xml;
        }
    }
}
