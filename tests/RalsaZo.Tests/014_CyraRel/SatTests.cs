using System;
using System.IO;
using RalsaZo.Library.SAT;
using RalsaZo.Library.SAT.Models;
using global::CyraRel;
using Newtonsoft.Json;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal;
using Xunit;

namespace RalsaZo.Tests.CyraRel
{
    [Collection("CyraRel dialogs")]
    public class SatTests
    {
        const string Sale = "<CFe><infCFe versaoDadosEnt=\"0.08\"><ide><CNPJ>16716114000172</CNPJ><numeroCaixa>001</numeroCaixa></ide>"
            + "<emit><CNPJ>61099008000141</CNPJ><IE>111111111111</IE></emit><dest><CPF>12345678909</CPF></dest>"
            + "<det nItem=\"1\"><prod><xProd>A</xProd></prod></det><det nItem=\"2\"><prod><xProd>B</xProd></prod></det>"
            + "<total><vCFe>12.50</vCFe></total></infCFe></CFe>";

        [Fact]
        public void SendsTheSaleThenCancelsOnlyTheLastCoupon()
        {
            Environment.SetEnvironmentVariable("SAT_STUB_STATE", Path.Combine(Path.GetTempPath(), "sat-stub-" + Guid.NewGuid() + ".txt"));
            var sat = SatBase.Create("123456789", SatModelEnum.Sweda, "0.08");

            var sent = sat.Send(Sale);
            Assert.Equal("06000", sent.ErrorCode);
            Assert.Equal(44, sent.InvoiceKey.Length);
            Assert.Equal("61099008000141", sent.InvoiceKey.Substring(6, 14));
            Assert.Equal(1, Convert.ToInt64(sent.InvoiceKey.Substring(31, 6)));
            Assert.Contains("Id=\"CFe" + sent.InvoiceKey + "\"", sent.Xml);
            Assert.StartsWith(sent.InvoiceKey + "|", sent.QRCode);
            Assert.Contains("|12.50|12345678909|", sent.QRCode);

            Assert.Equal("07007", sat.Cancel("CFe" + new string('1', 44), "<CFeCanc/>").ErrorCode);
            var canceled = sat.Cancel("CFe" + sent.InvoiceKey, "<CFeCanc><infCFe chCanc=\"CFe" + sent.InvoiceKey + "\"/></CFeCanc>");
            Assert.Equal("07000", canceled.ErrorCode);
            Assert.Contains("chCanc=\"CFe" + sent.InvoiceKey + "\"", canceled.Xml);

            Assert.Equal("06001", SatBase.Create("", SatModelEnum.Sweda, "0.08").Send(Sale).ErrorCode);
            Assert.Contains("|10000|", sat.GetStatus());
        }

        [Fact]
        public void SendForm_sends_an_NFCe_of_Sao_Paulo_to_the_SAT_and_generates_its_DANFE()
        {
            Environment.SetEnvironmentVariable("SAT_STUB_STATE", Path.Combine(Path.GetTempPath(), "sat-stub-" + Guid.NewGuid() + ".txt"));
            UtilsConfiguration.SatBrand = "Sweda";
            UtilsConfiguration.SatVersion = "0.08";
            UtilsConfiguration.SatSerialNumber = "900000001";
            UtilsConfiguration.SatActivationCode = "123456789";

            var response = FiscalTests.Send(FiscalTests.NewInvoice(EnumInvoiceModel.NFCe), out int boxes, form => FiscalTests.Set(form, "btnAction", c => ((System.Windows.Forms.Button)c).PerformClick()));

            Assert.True(response.success, response.message);
            var sent = JsonConvert.DeserializeObject<global::CyraRel.ZenvoVoHelper.SendResponse>(response.ZenvoVoSendResponse);
            Assert.Equal(6000, sent.Code);
            Assert.Equal(44, sent.InvoiceKey.Length);
            Assert.Equal(sent.InvoiceNumber, JsonConvert.DeserializeObject<RalsaZo.InvoiceIssuer.Models.Fiscal.Invoice>(response.InvoiceJson).InvoiceNumber);
            Assert.Contains("PAO DE QUEIJO", response.Html);
        }
    }
}
