/*
 * Holds a service provider and resolves PartnersBusiness from it on demand.
 */
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Partners;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace RalsaZo.Business.Partners
{
    public class PartnersMediator
    {
        private readonly IServiceProvider serviceProvider;

        public PartnersMediator(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Resolved on each access, not cached; GetRequiredService throws when PartnersBusiness is
        /// not registered.
        /// </summary>
        private PartnersBusiness PartnersBusiness => serviceProvider.GetRequiredService<PartnersBusiness>();
    }
}
