/*
 * Holds the injected service provider and resolves B2cConfigurationBusiness from it on every read
 * of the private property, throwing if unregistered.
 */
using System;
using Microsoft.Extensions.DependencyInjection;

namespace RalsaZo.Business.B2cIntegration;

public class B2cConfigurationMediator
{
    private readonly IServiceProvider serviceProvider;

    public B2cConfigurationMediator(IServiceProvider serviceProvider)
    {
        this.serviceProvider = serviceProvider;
    }

    private B2cConfigurationBusiness B2cConfigurationBusiness => serviceProvider.GetRequiredService<B2cConfigurationBusiness>();
}
