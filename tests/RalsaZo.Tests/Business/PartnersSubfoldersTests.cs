using System;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using System.Runtime.Serialization;
using RalsaZo.Business.Partners.DeliveryApps;
using RalsaZo.Business.Partners.FitBank;
using RalsaZo.Business.Partners.Marka;
using RalsaZo.Business.Partners.PagaLeve;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.DeliveryApps;
using RalsaZo.Models.Sale;
using Xunit;
using OpenDelivery = RalsaZo.Models.Partners.DeliveryApps.OpenDelivery;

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

        [Fact]
        public void PagaLeveItemPriceIsSentInCentsLikeTheOrderAmount()
        {
            var build = typeof(PagaleveBusiness).GetMethod("CreateOrderItemList", BindingFlags.NonPublic | BindingFlags.Instance);
            var saleItems = new List<SaleOrderItem> { new SaleOrderItem { Name = "Caneta", Value = 12.34m, Amount = 2, Item = new RalsaZo.Models.Catalog.Item { ItemID = 5 } } };

            var items = (List<RalsaZo.Models.Partners.PagaLeve.Item>)build.Invoke(new PagaleveBusiness(InstallAttributes.CreateFake(7), null), new object[] { saleItems });

            Assert.Equal((1234m, 2), (items[0].Price, items[0].Quantity));
        }

        [Fact]
        public void OpenDeliveryPrepaidMethodTakesAccountPaymentTypeAndPendingOneIsLookedUp()
        {
            // The constructor reads the partner config from the database, so only what this step uses is set.
            var business = (OpenDeliveryBusiness)FormatterServices.GetUninitializedObject(typeof(OpenDeliveryBusiness));
            foreach (var (name, value) in new (string, object)[] { ("_account", new DeliveryAppsPartnerAccount { PaymentTypeID = 9 }), ("installAttributes", InstallAttributes.CreateFake(7)), ("logger", new BusinessRootTests.SettingsLogger()) })
                typeof(DeliveryAppsIntegrationBusiness).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(business, value);
            var payments = new OpenDelivery.Payments { prepaid = 30m, methods = new List<OpenDelivery.Method> { new OpenDelivery.Method { method = "CASH", value = 30m } } };

            Assert.Equal("9", business.AddDeliveryAppsOrderPayment(payments)[0].Code);
            payments.prepaid = 0m; payments.pending = 30m;
            Assert.Contains("DeliveryAppsPaymentTypeListByPartner", Assert.Throws<InvalidOperationException>(() => business.AddDeliveryAppsOrderPayment(payments)).Message);
        }

        [Fact]
        public void FitBankProxyFromLoggerAndConfigCreatesItsClient()
        {
            // The client reads the FitBank settings, which the tests leave out.
            Assert.Contains("FitBank:ApiUrl", Assert.Throws<ConfigurationErrorsException>(() => new FitBankApiProxy(null, new RalsaZo.Models.Partners.FitBank.UserConfig())).Message);
        }
    }
}
