/*
 * Calls the SAT library directly with a fixed sale XML, using the Sweda stub with its state kept
 * in a file named by SAT_STUB_STATE. It checks that the QR code text is built from the key and the
 * fields of the answer.
 */
using System;
using System.IO;
using RalsaZo.Library.SAT;
using RalsaZo.Library.SAT.Models;
using Xunit;

namespace RalsaZo.Tests.CyraRel
{
    public class SatTests
    {
        /// <summary>
        /// The total traces as follows. A is 2 x 5.000 less 0.50, which is 9.50. B is 0.5 x 4.350,
        /// which is 2.175 and must count as 2.18. Adding the 0.82 raise on the subtotal gives the
        /// 12.50 the QR code must carry.
        /// </summary>
        const string Sale = "<CFe><infCFe versaoDadosEnt=\"0.08\"><ide><CNPJ>16716114000172</CNPJ><numeroCaixa>001</numeroCaixa></ide>"
            + "<emit><CNPJ>61099008000141</CNPJ><IE>111111111111</IE></emit><dest><CPF>12345678909</CPF></dest>"
            + "<det nItem=\"1\"><prod><xProd>A</xProd><qCom>2.0000</qCom><vUnCom>5.000</vUnCom><vDesc>0.50</vDesc></prod></det>"
            + "<det nItem=\"2\"><prod><xProd>B</xProd><qCom>0.5000</qCom><vUnCom>4.350</vUnCom></prod></det>"
            + "<total><DescAcrEntr><vAcresSubtot>0.82</vAcresSubtot></DescAcrEntr></total></infCFe></CFe>";

        [Fact]
        public void SendBuildsTheQRCodeFromTheKeyAndTheFieldsOfTheAnswer()
        {
            Environment.SetEnvironmentVariable("SAT_STUB_STATE", Path.Combine(Path.GetTempPath(), "sat-stub-" + Guid.NewGuid() + ".txt"));

            var sent = SatBase.Create("123456789", SatModelEnum.Sweda, "0.08").Send(Sale);

            Assert.Equal("06000", sent.ErrorCode);
            Assert.StartsWith(sent.InvoiceKey + "|", sent.QRCode);
            Assert.Contains("|12.50|12345678909|", sent.QRCode);
        }
    }
}
