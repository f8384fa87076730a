/*
 * Resolves InvoiceIssuerBusiness and InvoiceBusiness from the service provider on every property
 * read instead of at construction, and GetRequiredService throws when a type is not registered.
 */
using Microsoft.Extensions.DependencyInjection;
using System;

namespace RalsaZo.Business.Fiscal;

public class InvoiceIssuerMediator
{
    private readonly IServiceProvider serviceProvider;

    public InvoiceIssuerMediator(IServiceProvider serviceProvider)
    {
        this.serviceProvider = serviceProvider;
    }

    private InvoiceIssuerBusiness InvoiceIssuerBusiness => serviceProvider.GetRequiredService<InvoiceIssuerBusiness>();
    private InvoiceBusiness InvoiceBusiness => serviceProvider.GetRequiredService<InvoiceBusiness>();
}
