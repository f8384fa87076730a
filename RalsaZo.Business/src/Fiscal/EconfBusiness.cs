/*
 * Groups the collaborators that Econf handling needs (logging, configuration, SMTP sending, Econf
 * and fiscal data access, email logging and invoice issuing). All of them are passed in through
 * the constructor and kept in read-only fields for the life of the instance.
 */
using RalsaZo.Business.General;
using RalsaZo.DataAccess.Configuration;
using RalsaZo.DataAccess.Fiscal;
using RalsaZo.Utils;
using RalsaZo.Interfaces.Logging;

namespace RalsaZo.Business.Fiscal;

public class EconfBusiness
{
    private readonly ILoggerFennovio loggerFennovio;
    private readonly IConfigurationFennovio configurationFennovio;
    private readonly SmtpFennovio smtpFennovio;
    private readonly EconfDataAccess econfDataAccess;
    private readonly FiscalDataAccess fiscalDataAccess;
    private readonly EmailLogBusiness emailLogBusiness;
    /// <summary>
    /// Stored as the mediator rather than as InvoiceIssuerBusiness itself, since the mediator asks
    /// the service provider for that class only when its property is read, not when this class is
    /// constructed.
    /// </summary>
    private readonly InvoiceIssuerMediator invoiceIssuerMediator;

    public EconfBusiness(
        ILoggerFennovio loggerFennovio,
        IConfigurationFennovio configurationFennovio,
        SmtpFennovio smtpFennovio,
        EconfDataAccess econfDataAccess,
        FiscalDataAccess fiscalDataAccess,
        EmailLogBusiness emailLogBusiness,
        InvoiceIssuerMediator invoiceIssuerMediator)
    {
        this.loggerFennovio = loggerFennovio;
        this.configurationFennovio = configurationFennovio;
        this.smtpFennovio = smtpFennovio;
        this.econfDataAccess = econfDataAccess;
        this.fiscalDataAccess = fiscalDataAccess;
        this.emailLogBusiness = emailLogBusiness;
        this.invoiceIssuerMediator = invoiceIssuerMediator;
    }
}
