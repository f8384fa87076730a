/*
 * Resolves CnpjCpfServiceBusiness from the service provider each time the property is read, so
 * construction does not create it, and an unregistered type throws.
 */
using Microsoft.Extensions.DependencyInjection;

namespace RalsaZo.Business.General;

public class CnpjCpfServiceMediator
{
    private readonly IServiceProvider serviceProvider;

    public CnpjCpfServiceMediator(IServiceProvider serviceProvider)
    {
        this.serviceProvider = serviceProvider;
    }

    private CnpjCpfServiceBusiness CnpjCpfServiceBusiness => serviceProvider.GetRequiredService<CnpjCpfServiceBusiness>();
}
