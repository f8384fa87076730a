/*
 * Checks that a store platform connector refuses the operations it does not implement, and that a
 * product-import queue entry is routed to the platform's item list.
 */
using System;
using System.Collections.Generic;
using RalsaZo.Business.B2cIntegration;
using RalsaZo.Models.B2cIntegration;
using RalsaZo.Models.Common;
using RalsaZo.Models.Queue;
using Xunit;

namespace RalsaZo.Tests.Business
{
    public class B2cIntegrationTests
    {
        [Fact]
        public void ConnectorRefusesStoreOperationsItDoesNotOffer()
        {
            PlatformBusiness platform = new XtechBusiness(null, null, new B2cConfiguration(), true);

            Assert.Throws<NotSupportedException>(() => platform.ItemSendToECommerce(new B2cItem()));
            Assert.Throws<NotSupportedException>(() => platform.SaleOrderListFromECommerceAndPrepare());
        }

        /// <summary>
        /// Test platform that overrides only the item list and records that it was called, so the
        /// test can see that the queue entry reached it.
        /// </summary>
        private class Store : PlatformBusiness
        {
            public bool Asked;
            public override List<B2cItem> ItemListFromECommerceAndPrepare(string itemRefId = null) { Asked = true; return new List<B2cItem>(); }
        }

        [Fact]
        public void ProductImportQueueEntryReadsTheStoreProductList()
        {
            var store = new Store();
            // The Store instance is passed as the platform, with Calindra set as the platform ID
            // in the configuration.
            var business = new B2cIntegrationBusiness(InstallAttributes.CreateFake(7), new BusinessRootTests.SettingsLogger(), new B2cConfiguration { B2cPlatformID = B2cPlatformEnum.Calindra }, store);

            // No database here, so the entry still fails, but only after the store was asked.
            Record.Exception(() => business.ProcessUserQueue(new UserQueue { SourceData = new UserQueueSourceData { Source = UserQueueSourceEnum.ProductImport } }, null));
            Assert.True(store.Asked);
        }
    }
}
