/*
 * Keeps a service provider so SyncBusiness is resolved lazily, at each read of the property.
 */
using RalsaZo.Models.RalsaZoQueue;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace RalsaZo.Business.Sync
{
    public class SyncMediator
    {
        private readonly IServiceProvider serviceProvider;

        public SyncMediator(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Throws if SyncBusiness is unregistered.
        /// </summary>
        private SyncBusiness SyncBusiness => serviceProvider.GetRequiredService<SyncBusiness>();
    }
}
