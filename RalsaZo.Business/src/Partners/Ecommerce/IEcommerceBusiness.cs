/*
 * Declares the two updates an e-commerce partner integration must support: updating an item and
 * updating an order invoice's status.
 */
using RalsaZo.Erp.Interfaces;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.Eccomerce;
using RalsaZo.Models.Purchase;

namespace RalsaZo.Business.Partners.Ecommerce
{
    public interface IEcommerceBusiness
	{
		void UpdateProduct(IItem item);
		void UpdateOrderInvoiceStatus(IOrderInvoice orderInvoice);
	}
}
