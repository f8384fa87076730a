/*
 * Adapts the generic e-commerce interface to Moovin. Each update first looks up the installation's
 * Moovin partner configuration, then narrows the generic argument to its Moovin-specific type and
 * forwards it to MoovinApiClient. When the looked-up configuration is not for Moovin, the call
 * returns silently. When the argument is of another type, an ArgumentException naming that type is
 * thrown.
 */
using RalsaZo.Erp.Interfaces;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.Ecommerce.Moovin;
using System;

namespace RalsaZo.Business.Partners.Ecommerce.Moovin
{
    public class MoovinBusiness : IEcommerceBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        private readonly MoovinApiClient moovinApiClient;

        public MoovinBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            // One API client per business instance, sharing this instance's logger.
            this.moovinApiClient = new MoovinApiClient(logger);
        }

        public void UpdateProduct(IItem item)
        {
            // The partner lookup runs on every update, so a configuration change takes effect
            // without a new instance. A returned config whose PartnerID is not Moovin means the
            // update is skipped, not that an error is raised.
            var partnersBusiness = new PartnersBusiness(installAttributes, logger);
            var partner = partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.Moovin);
            if (partner.PartnerID != PartnersEnum.Moovin)
            {
                return;
            }

            if (item is Models.Catalog.Item concreteItem)
            {
                var productRequest = CreateProductRequest(concreteItem);
                moovinApiClient.ProductUpdate(productRequest);
            }
            else
            {
                throw new ArgumentException("O objeto recebido não é do tipo esperado. Tipo recebido: " + item.GetType().Name);
            }

        }

        /// <summary>
        /// Pairs the item with the installation's ClientId as InstallID; both travel together in
        /// the product payload.
        /// </summary>
        private ProductRequest CreateProductRequest(Models.Catalog.Item item)
        {
            return new ProductRequest
            {
                Item = item,
                InstallID = installAttributes.ClientId
            };
        }

        public void UpdateOrderInvoiceStatus(Models.Partners.Eccomerce.IOrderInvoice orderInvoice)
        {
            var partnersBusiness = new PartnersBusiness(installAttributes, logger);
            var partner = partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.Moovin);
            if (partner.PartnerID != PartnersEnum.Moovin)
            {
                return;
            }

            if (orderInvoice is Models.Partners.Eccomerce.Moovin.OrderInvoice ecommerceInvoiceMoovin)
            {
                moovinApiClient.OrderStatusUpdate(ecommerceInvoiceMoovin);
            }
            else
            {
                throw new ArgumentException("O objeto recebido não é do tipo esperado. Tipo recebido: " + orderInvoice.GetType().Name);
            }
        }
    }
}
