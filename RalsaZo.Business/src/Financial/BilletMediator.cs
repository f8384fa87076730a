/*
 * Keeps the injected service provider and resolves BilletBusiness from it on each property read,
 * throwing when unregistered.
 */
using System;
using Microsoft.Extensions.DependencyInjection;

namespace RalsaZo.Business.Financial;

public class BilletMediator
{
    private readonly IServiceProvider serviceProvider;

    public BilletMediator(IServiceProvider serviceProvider)
    {
        this.serviceProvider = serviceProvider;
    }

    private BilletBusiness BilletBusiness => serviceProvider.GetRequiredService<BilletBusiness>();
}
