using System;
using RalsaZo.Business.Partners.Marka;
using Xunit;

namespace RalsaZo.Tests.Business
{
    public class PartnersSubfoldersTests
    {
        [Fact]
        public void MarkaReplyIsMappedByElementName()
        {
            var response = MarkaApiClient.PushXDocument(
                "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><r>" +
                "<acoesfidelizacao>AH</acoesfidelizacao>" +
                "<acao_A_cadastro><nome>Ana</nome><cpf>123</cpf><coderro>0</coderro></acao_A_cadastro>" +
                "<acao_H_saldo><saldodisponivel>12.5</saldodisponivel><saldototal>20</saldototal><coderro>0</coderro></acao_H_saldo>" +
                "</r></soap:Body></soap:Envelope>");

            Assert.Equal("Ana", response.acao_A_cadastro.nome);
            Assert.Equal(12.5m, response.acao_H_saldo.saldodisponivel);
            Assert.Equal(20m, response.acao_H_saldo.saldototal);
            Assert.Null(response.acao_B_Ticket_de_Ofertas);
        }

        [Fact]
        public void MarkaReplyWithoutActionsThrowsServiceMessage()
        {
            var ex = Assert.Throws<Exception>(() => MarkaApiClient.PushXDocument("<r><coderro>9</coderro><msgerro>Cartao invalido</msgerro></r>"));
            Assert.Equal("Cartao invalido", ex.Message);
        }

        [Fact]
        public void MarkaTokenReplyIsReadFromItsNamespace()
        {
            var token = MarkaApiClient.PushXDocumentForGeraToken("<x xmlns=\"http://tempuri.org/\"><retornatoken><token>abc</token><coderro>3</coderro><msgerro>m</msgerro></retornatoken></x>");

            Assert.Equal("abc", token.token);
            Assert.Equal(3, token.coderro);
        }
    }
}
