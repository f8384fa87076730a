using RalsaZo.Business.Marketplace;
using RalsaZo.Models.Marketplace;
using Xunit;

namespace RalsaZo.Tests.Business
{
    public class MarketplaceTests
    {
        [Theory]
        [InlineData(1, "", "loja@example.com")]
        [InlineData(1, "token", "")]
        [InlineData(2, "token", "loja@example.com")]
        public void PaymentGatewaySaveRefusesMissingCredentialsOrUncheckedTypes(int typeID, string token, string email)
        {
            var item = new MarketplaceConfigurationPayment { MarketplaceConfigurationPaymentTypeID = typeID, Token = token, Email = email };

            var saved = new MarketplaceConfigurationPaymentBusiness(null, null).Save(item);

            Assert.Equal(new[] { "Token ou Email inválido" }, saved.ErrorList);
        }
    }
}
