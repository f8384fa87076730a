/*
 * Holds the injected service provider and resolves B2cIntegrationBusiness from it on every read of
 * the private property, throwing if unregistered.
 */
using System;
using Microsoft.Extensions.DependencyInjection;

namespace RalsaZo.Business.B2cIntegration;

public class B2cIntegrationMediator
{
    private readonly IServiceProvider serviceProvider;

    public B2cIntegrationMediator(IServiceProvider serviceProvider)
    {
        this.serviceProvider = serviceProvider;
    }

    private B2cIntegrationBusiness B2cIntegrationBusiness => serviceProvider.GetRequiredService<B2cIntegrationBusiness>();
}
