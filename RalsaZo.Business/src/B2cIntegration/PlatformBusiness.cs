/*
 * Provides a base for e-commerce platform integrations in which every operation is a virtual
 * method that throws until a subclass overrides it, so a derived integration overrides only the
 * operations its platform handles. Item, stock, price, category and sale order operations either
 * pull data into B2c models or push a model out and return a UserQueueDataIntegration. Calling an
 * operation that a subclass has not overridden fails with the shared message.
 */
using RalsaZo.Models.B2cIntegration;
using RalsaZo.Models.Queue;
using System;
using System.Collections.Generic;

namespace RalsaZo.Business.B2cIntegration
{
    public abstract class PlatformBusiness
    {
        /// <summary>
        /// Every method uses this as its exception message, so any call that is not overridden
        /// reports the same text whatever the operation.
        /// </summary>
        private readonly string notSupported = "Operação não suportada para esta integração!";

        public virtual List<B2cItem> ItemListFromECommerceAndPrepare(string itemRefId = null)
        {
            throw new NotSupportedException(notSupported);
        }

        public virtual UserQueueDataIntegration ItemSendToECommerce(B2cItem b2cItem)
        {
            throw new NotSupportedException(notSupported);
        }

        /// <summary>
        /// Unlike the item, stock, price and sale order defaults, this method and the next three
        /// throw NotImplementedException, so a caller that catches only NotSupportedException will
        /// not catch these.
        /// </summary>
        public virtual UserQueueDataIntegration ItemDeleteToEcommerce(B2cItem b2cItem)
        {
            throw new NotImplementedException(notSupported);
        }

        public virtual List<B2cItem> ItemStatusFromEcommerceAndPrepare(List<B2cItem> b2CItems)
        {
            throw new NotImplementedException(notSupported);
        }

        public virtual void ItemSendReviewToECommerce(B2cItem item)
        {
            throw new NotImplementedException(notSupported);
        }

        public virtual List<B2cCategory> CategoryListFromECommerce()
        {
            throw new NotImplementedException(notSupported);
        }

        public virtual List<B2cItemStock> ItemStockListFromECommerceAndPrepare(string itemRefId = null)
        {
            throw new NotSupportedException(notSupported);
        }

        public virtual UserQueueDataIntegration ItemStockSendToECommerce(B2cItemStock b2cItemStock)
        {
            throw new NotSupportedException(notSupported);
        }

        public virtual UserQueueDataIntegration ItemPriceSendToECommerce(B2cItemPrice b2cItemPrice)
        {
            throw new NotSupportedException(notSupported);
        }

        public virtual List<B2cSaleOrder> SaleOrderListFromECommerceAndPrepare(string b2cOrderNumber = null)
        {
            throw new NotSupportedException(notSupported);
        }

        /// <summary>
        /// The two overloads differ only by parameter type: a call with an int argument binds to
        /// this one, and a call with a string binds to the next.
        /// </summary>
        public virtual B2cSaleOrder SaleOrderFromECommerceAndPrepare(int appId)
        {
            throw new NotSupportedException(notSupported);
        }

        public virtual B2cSaleOrder SaleOrderFromECommerceAndPrepare(string jsonObject)
        {
            throw new NotSupportedException(notSupported);
        }

        public virtual B2cSaleOrderStatus SaleOrderStatusFromECommerceAndPrepare(string b2cOrderNumber)
        {
            throw new NotSupportedException(notSupported);
        }

        /// <summary>
        /// The parameter defaults to null, so an override must decide what a call with no argument
        /// sends.
        /// </summary>
        public virtual UserQueueDataIntegration SaleOrderStatusSendToECommerce(B2cSaleOrderStatus b2cSaleOrderStatus = null)
        {
            throw new NotSupportedException(notSupported);
        }

        public virtual UserQueueDataIntegration SaleOrderInvoiceSendToECommerce(B2cSaleOrderInvoice b2cSaleOrderInvoice)
        {
            throw new NotSupportedException(notSupported);
        }

        public virtual UserQueueDataIntegration SaleOrderCancelSendToECommerce(B2cSaleOrderCancel b2cSaleOrderCancel)
        {
            throw new NotSupportedException(notSupported);
        }
    }
}
