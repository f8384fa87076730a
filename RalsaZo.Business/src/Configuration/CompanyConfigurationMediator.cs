/*
 * Keeps the injected service provider and resolves CompanyConfigurationBusiness from it whenever
 * the private property is read; GetRequiredService throws if that type is not registered.
 */
using System;
using Microsoft.Extensions.DependencyInjection;

namespace RalsaZo.Business.Configuration
{
    public class CompanyConfigurationMediator
    {
        private readonly IServiceProvider serviceProvider;

        public CompanyConfigurationMediator(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        private CompanyConfigurationBusiness CompanyConfigurationBusiness => serviceProvider.GetRequiredService<CompanyConfigurationBusiness>();
    }
}
