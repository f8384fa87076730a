/*
 * Resolves UpStoreBusiness from the stored service provider on each property read.
 */
using Microsoft.Extensions.DependencyInjection;
using System;

namespace RalsaZo.Business.UpStore
{
    public class UpStoreMediator
    {
        private readonly IServiceProvider serviceProvider;

        public UpStoreMediator(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Not cached; throws when UpStoreBusiness is unregistered.
        /// </summary>
        private UpStoreBusiness UpStoreBusiness => serviceProvider.GetRequiredService<UpStoreBusiness>();
    }
}
