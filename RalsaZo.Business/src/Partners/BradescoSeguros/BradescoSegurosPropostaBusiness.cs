/*
 * Holds the dependencies and status constants for insurance proposal handling. Data access, the
 * plan, domain, eligibility and policy business classes and the API client are injected directly,
 * while the payment gateway and store business classes arrive wrapped in Lazy and are created only
 * on first use.
 */
using RalsaZo.Common.Interfaces;
using RalsaZo.DataAccess.Partners.BradescoSeguros;

namespace RalsaZo.Business.Partners.BradescoSeguros;

public class BradescoSegurosPropostaBusiness
{
    /// <summary>
    /// Statuses are compared as plain ints, and only codes 1, 3 and 4 are named here.
    /// </summary>
    public const int StatusBradescoRecepcionada = 1;
    public const int StatusBradescoCriticada = 3;
    public const int StatusBradescoAguardandoPagamento = 4;

    /// <summary>
    /// As a const, its value is copied into calling assemblies at compile time, so changing it
    /// means rebuilding those callers too.
    /// </summary>
    public const int DiasPropostaParadaPadrao = 3; // 72h

    private readonly ILoggerFennovio loggerFennovio;
    private readonly IConfigurationFennovio configurationFennovio;
    private readonly BradescoSegurosPropostaDataAccess propostaDataAccess;
    private readonly BradescoSegurosPlanoBusiness planoBusiness;
    private readonly BradescoSegurosDominioBusiness dominioBusiness;
    private readonly BradescoSegurosElegibilidadeBusiness elegibilidadeBusiness;
    private readonly BradescoSegurosApoliceBusiness apoliceBusiness;
    private readonly BradescoSegurosApiClient apiClient;

    /// <summary>
    /// The first read of vindiBusiness makes the Lazy create the instance, later reads return that
    /// same instance, and if the property is never read nothing is created.
    /// </summary>
    private readonly Lazy<PaymentGateway.VindiBusiness> _lazyVindiBusiness;
    private PaymentGateway.VindiBusiness vindiBusiness => _lazyVindiBusiness.Value;

    private readonly Lazy<UpStore.UpStoreBusiness> _lazyUpStoreBusiness;
    private UpStore.UpStoreBusiness upStoreBusiness => _lazyUpStoreBusiness.Value;

    public BradescoSegurosPropostaBusiness(
        ILoggerFennovio loggerFennovio,
        IConfigurationFennovio configurationFennovio,
        BradescoSegurosPropostaDataAccess propostaDataAccess,
        BradescoSegurosPlanoBusiness planoBusiness,
        BradescoSegurosDominioBusiness dominioBusiness,
        BradescoSegurosElegibilidadeBusiness elegibilidadeBusiness,
        BradescoSegurosApoliceBusiness apoliceBusiness,
        BradescoSegurosApiClient apiClient,
        Lazy<PaymentGateway.VindiBusiness> vindiBusiness,
        Lazy<UpStore.UpStoreBusiness> upStoreBusiness)
    {
        this.loggerFennovio = loggerFennovio;
        this.configurationFennovio = configurationFennovio;
        this.propostaDataAccess = propostaDataAccess;
        this.planoBusiness = planoBusiness;
        this.dominioBusiness = dominioBusiness;
        this.elegibilidadeBusiness = elegibilidadeBusiness;
        this.apoliceBusiness = apoliceBusiness;
        this.apiClient = apiClient;
        _lazyVindiBusiness = vindiBusiness;
        _lazyUpStoreBusiness = upStoreBusiness;
    }
}
