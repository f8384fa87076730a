using RalsaZo.Business.Partners;
using RalsaZo.Models.Partners;
using RalsaZo.Utils;
using Xunit;

namespace RalsaZo.Tests.Business
{
    public class PartnersTests
    {
        public class Account { public string Key { get; set; } }

        [Fact]
        public void CompanyPartnerConfigKeepsTypedConfigAndJsonInStep()
        {
            var config = new CompanyPartnerConfigEx<Account>(new CompanyPartnerConfig { PartnerID = PartnersEnum.Asaas, ConfigJson = "{\"Key\":\"a\"}" });
            Assert.Equal("a", config.Config.Key);

            config.Config.Key = "b";
            Assert.Equal("b", JsonHelper.Deserialize<Account>(config.ConfigJson).Key);

            config.ConfigJson = "{\"Key\":\"c\"}";
            Assert.Equal("c", config.Config.Key);
        }

        [Fact]
        public void PartnerTransactionParsesStoredResponseAndSerializesEdits()
        {
            var transaction = new PartnerTransactionEx<Account>(new PartnerTransaction { TransactionID = "T1", JsonResponse = "{\"Key\":\"paid\"}" });
            Assert.Equal("T1", transaction.TransactionID);
            Assert.Equal("paid", transaction.Response.Key);

            transaction.Response.Key = "canceled";
            Assert.Equal("canceled", JsonHelper.Deserialize<Account>(transaction.JsonResponse).Key);
        }

        [Fact]
        public void PosPartnerConfigWritesJsonWhenConfigIsSet()
        {
            var config = new CompanyPosPartnerConfigEx<Account> { Config = new Account { Key = "pos" } };
            Assert.Equal("pos", JsonHelper.Deserialize<Account>(config.ConfigJson).Key);
            Assert.Equal("pos", config.Config.Key);
        }

        [Fact]
        public void BrinksRechargeHashIsLowercaseHexHmacSha256()
        {
            Assert.Equal("f7bc83f430538424b13298e6aa6fb143ef4d59a14946175997479dbc2d1a3cd8",
                new RalsaZo.Business.Partners.Brinks.BrinksMateraApiClient(null).calculateTransactionHash("The quick brown fox jumps over the lazy dog", "key"));
        }
    }
}
