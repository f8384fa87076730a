using System;
using RalsaZo.Business.B2cIntegration;
using RalsaZo.Models.B2cIntegration;
using Xunit;

namespace RalsaZo.Tests.Business
{
    public class B2cIntegrationTests
    {
        [Fact]
        public void ConnectorRefusesStoreOperationsItDoesNotOffer()
        {
            // Assert.Throws needs exactly NotSupportedException, so the refusal has to come before
            // the null arguments are used.
            PlatformBusiness platform = new XtechBusiness(null, null, new B2cConfiguration(), true);

            Assert.Throws<NotSupportedException>(() => platform.ItemSendToECommerce(new B2cItem()));
            Assert.Throws<NotSupportedException>(() => platform.SaleOrderListFromECommerceAndPrepare());
        }
    }
}
