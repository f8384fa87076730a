
/*
 * Holds the logger, configuration, HTTP client, and Brabedor and location services in read-only
 * fields set once by its constructor, so they stay fixed for the object's lifetime.
 */
namespace RalsaZo.Business.General;

/// <summary>
/// Looks up companies and people by tax number, with Brabedor and location services as collaborators.
/// </summary>
public class CnpjCpfServiceBusiness
{
    private readonly ILoggerFennovio loggerFennovio;
    private readonly IConfigurationFennovio configurationFennovio;
    /// <summary>
    /// Supplied by the caller rather than created here, and never disposed by this class.
    /// </summary>
    private readonly HttpClient httpClient;
    private readonly Partners.Brabedor.BrabedorBusiness brabedorBusiness;
    private readonly Location.LocationBusiness locationBusiness;

    /// <summary>
    /// Stores each argument as given, with no null checks.
    /// </summary>
    public CnpjCpfServiceBusiness(
        ILoggerFennovio loggerFennovio,
        IConfigurationFennovio configurationFennovio,
        HttpClient httpClient,
        Partners.Brabedor.BrabedorBusiness brabedorBusiness,
        Location.LocationBusiness locationBusiness)
    {
        this.loggerFennovio = loggerFennovio;
        this.configurationFennovio = configurationFennovio;
        this.httpClient = httpClient;
        this.brabedorBusiness = brabedorBusiness;
        this.locationBusiness = locationBusiness;
    }
}
