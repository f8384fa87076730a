/*
 * Holds what invoice cancellation eligibility relies on: a logger, configuration and access to
 * stored cancellation deadlines, each supplied through the constructor and kept in a read-only
 * field.
 */
using RalsaZo.DataAccess.Fiscal;
using RalsaZo.Interfaces.Logging;

namespace RalsaZo.Business.Fiscal;

public class InvoiceCancelEligibilityBusiness
{
    private readonly ILoggerFennovio loggerFennovio;
    private readonly IConfigurationFennovio configurationFennovio;
    private readonly InvoiceCancelDeadlineDataAccess invoiceCancelDeadlineDataAccess;

    public InvoiceCancelEligibilityBusiness(
        ILoggerFennovio loggerFennovio,
        IConfigurationFennovio configurationFennovio,
        InvoiceCancelDeadlineDataAccess invoiceCancelDeadlineDataAccess)
    {
        this.loggerFennovio = loggerFennovio;
        this.configurationFennovio = configurationFennovio;
        this.invoiceCancelDeadlineDataAccess = invoiceCancelDeadlineDataAccess;
    }
}
