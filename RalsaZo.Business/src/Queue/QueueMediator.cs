/*
 * Holds a service provider and fetches QueueBusiness from it whenever the private property is
 * read.
 */
using RalsaZo.Models.Queue;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;

namespace RalsaZo.Business.Queue
{
    public class QueueMediator
    {
        private readonly IServiceProvider serviceProvider;

        public QueueMediator(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        /// <summary>
        /// GetRequiredService throws if QueueBusiness is not registered.
        /// </summary>
        private QueueBusiness QueueBusiness => serviceProvider.GetRequiredService<QueueBusiness>();
    }
}
