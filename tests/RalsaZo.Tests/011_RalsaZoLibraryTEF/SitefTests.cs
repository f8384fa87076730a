using System;
using Newtonsoft.Json;
using RalsaZo.Library.TEF;
using RalsaZo.Library.TEF.Models;
using Xunit;

namespace RalsaZo.Tests.LibraryTEF
{
    // Runs the Sitef provider against the CliSiTef32I stand-in (stubs/CliSiTef32I), as CyraRel's TEF calls do.
    public class SitefTests
    {
        static TEFProvider Sitef => TEFProvider.Instance(TEFTypeEnum.Sitef);
        static TEFConfig Config(string store = "00000000", string terminal = "SE000001") =>
            new TEFConfig { TefType = TEFTypeEnum.Sitef, ServerAddress = "127.0.0.1", Store = store, Terminal = terminal, DocumentNumber = "12345678000199", PinpadPort = "AUTO_USB" };
        static TEFRequest Request(string coupon) =>
            new TEFRequest { TefType = TEFTypeEnum.Sitef, Value = "12.50", CouponNumber = coupon, CouponDate = "13/12/2026 10:00:00", Operator = "1" };

        static TEFResponse Sale(string coupon)
        {
            Sitef.SetConfig(Config());
            Sitef.StartTransaction(Request(coupon), DateTime.Now);
            Sitef.ContinueTransaction("1");
            Sitef.ContinueTransaction("4111111111111111");
            Sitef.ContinueTransaction("1239");
            return Sitef.ContinueTransaction("123");
        }

        static string Pending(string coupon) => Sitef.GetPendentTransactions(Request(coupon)).Value;

        static TEFResponse Confirm() =>
            Sitef.ConfirmTransaction(new TEFRequest { TefType = TEFTypeEnum.Sitef, Value = JsonConvert.SerializeObject(new TEFConfirmation { TransactionType = TEFTransactionType.Sale, Confirm = true }) }, DateTime.Now);

        [Fact]
        public void SetConfigConfiguresTheTerminalAndRejectsABadStoreCode()
        {
            Assert.True(Sitef.SetConfig(Config(terminal: "SE000002")).Success);
            var bad = Sitef.SetConfig(Config(store: "LOJA-01"));
            Assert.False(bad.Success);
            Assert.Contains("Código da loja inválido", bad.Message);
        }

        [Fact]
        public void StartTransactionAsksForThePaymentMethod()
        {
            Sitef.SetConfig(Config());
            var response = Sitef.StartTransaction(Request("101"), DateTime.Now);
            Assert.Equal(TEFInteractionType.RequireUserSelectedData, response.InteractionType);
            Assert.Contains(response.Options, o => o.Value == "1" && o.Label == "Cartao de Credito");
        }

        [Fact]
        public void ContinueTransactionAsksForTheCardAndApproves()
        {
            Sitef.SetConfig(Config());
            Sitef.StartTransaction(Request("102"), DateTime.Now);
            Assert.Equal("Digite o numero do cartao", Sitef.ContinueTransaction("1").Prompt);
            Assert.Equal(TEFInteractionType.RequireUserTypedData, Sitef.ContinueTransaction("4111111111111111").InteractionType);
            Sitef.ContinueTransaction("1239");
            var done = Sitef.ContinueTransaction("123");
            Assert.Equal(TEFInteractionType.TransactionDone, done.InteractionType);
            Assert.Equal("VISA CRÉDITO", done.Message);
            Assert.Equal(12.50m, Sitef.ParseJsonData(done.Value).GetValue());
        }

        [Fact]
        public void GetPendentTransactionsCountsTheUnconfirmedSale()
        {
            Sale("103");
            Assert.Equal("1", Pending("103"));
        }

        [Fact]
        public void ConfirmTransactionConfirmsTheSale()
        {
            Sale("104");
            Assert.True(Confirm().Success);
            Assert.Equal("0", Pending("104"));
        }

        [Fact]
        public void CancelTransactionCancelsAConfirmedSale()
        {
            var sale = Sale("105");
            Confirm();
            var request = Request("105");
            request.Value = JsonConvert.SerializeObject(sale.Value);
            Assert.Equal(TEFInteractionType.RequireUserSelectedData, Sitef.CancelTransaction(request, DateTime.Now).InteractionType);
            Assert.Equal("Confirma o cancelamento de R$ 12,50?", Sitef.ContinueTransaction("1").Prompt);
            Assert.Equal(TEFInteractionType.TransactionDone, Sitef.ContinueTransaction("0").InteractionType);
        }

        [Fact]
        public void GetManagementMenuRunsTheCommunicationTest()
        {
            Sitef.SetConfig(Config());
            var menu = Sitef.GetManagementMenu(new TEFRequest { TefType = TEFTypeEnum.Sitef });
            Assert.Contains(menu.Options, o => o.Label == "Teste de comunicacao");
            Assert.StartsWith("Comunicacao com o SiTef OK", Sitef.ContinueTransaction("1").Prompt);
            Assert.Equal(TEFInteractionType.TransactionDone, Sitef.ContinueTransaction("").InteractionType);
        }
    }
}
