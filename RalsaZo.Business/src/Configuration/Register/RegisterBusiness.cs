/*
 * Holds the registration workflow's collaborators in readonly fields, each set once by the
 * constructor and fixed for the instance's lifetime. It shares its simple name with the
 * RegisterBusiness in RalsaZo.Business.Configuration; only the file-scoped Register namespace
 * tells them apart, so callers choose one through their using directives or by qualifying the
 * name.
 */
using System.Net.Http;
using RalsaZo.Authorization.WebApi.WebApiClient;
using RalsaZo.Business.General;
using RalsaZo.Business.Partners.Zendesk;
using RalsaZo.Business.Security;
using RalsaZo.DataAccess.Configuration;
using RalsaZo.Utils;

namespace RalsaZo.Business.Configuration.Register;

/// <summary>
/// Registration workflow service; its collaborators cover users, installs, logins, leads, company
/// configuration, CNPJ/CPF lookups, Zendesk WhatsApp, authorization and credentials.
/// </summary>
public class RegisterBusiness
{
    /// <summary>
    /// Logging and configuration come in as the Fennovio interfaces, while the cache below is taken
    /// as a concrete class.
    /// </summary>
    private readonly ILoggerFennovio loggerFennovio;
    private readonly IConfigurationFennovio configurationFennovio;
    private readonly HttpClient httpClient;
    private readonly CacheFennovio cacheFennovio;
    private readonly UserBusiness userBusiness;
    private readonly InstallBusiness installBusiness;
    private readonly InstallSummaryInfoBusiness installSummaryInfoBusiness;
    private readonly UserLoginBusiness userLoginBusiness;
    /// <summary>
    /// Lead records are held through this data-access object, alongside the business-level
    /// services.
    /// </summary>
    private readonly RegisterLeadDataAccess registerLeadDataAccess;
    /// <summary>
    /// Takes the configuration mediator rather than CompanyConfigurationBusiness itself, so that
    /// business is only resolved when first used.
    /// </summary>
    private readonly CompanyConfigurationMediator companyConfigurationMediator;
    private readonly CnpjCpfServiceBusiness cnpjCpfServiceBusiness;
    private readonly ZendeskWhatsAppBusiness zendeskWhatsAppBusiness;
    /// <summary>
    /// The bare name Client resolves through the imported RalsaZo.Authorization.WebApi.WebApiClient
    /// namespace, so adding a using that also declares a Client type would make this name
    /// ambiguous.
    /// </summary>
    private readonly Client authorizationWebApiClient;
    private readonly CredentialInformationBusiness credentialInformationBusiness;

    /// <summary>
    /// Every dependency is container-supplied and stored without null checks; the HttpClient is
    /// held for the lifetime of this instance.
    /// </summary>
    public RegisterBusiness(ILoggerFennovio loggerFennovio,
                            IConfigurationFennovio configurationFennovio,
                            HttpClient httpClient,
                            CacheFennovio cacheFennovio,
                            UserBusiness userBusiness,
                            InstallBusiness installBusiness,
                            InstallSummaryInfoBusiness installSummaryInfoBusiness,
                            UserLoginBusiness userLoginBusiness,
                            RegisterLeadDataAccess registerLeadDataAccess,
                            CompanyConfigurationMediator companyConfigurationMediator,
                            CnpjCpfServiceBusiness cnpjCpfServiceBusiness,
                            ZendeskWhatsAppBusiness zendeskWhatsAppBusiness,
                            Client authorizationWebApiClient,
                            CredentialInformationBusiness credentialInformationBusiness)
    {
        // Each parameter has the same name as its field, so the this. qualifier is what makes each
        // line write the field; without it the parameter would just be assigned to itself.
        this.loggerFennovio = loggerFennovio;
        this.configurationFennovio = configurationFennovio;
        this.httpClient = httpClient;
        this.cacheFennovio = cacheFennovio;
        this.userBusiness = userBusiness;
        this.installBusiness = installBusiness;
        this.installSummaryInfoBusiness = installSummaryInfoBusiness;
        this.userLoginBusiness = userLoginBusiness;
        this.registerLeadDataAccess = registerLeadDataAccess;
        this.companyConfigurationMediator = companyConfigurationMediator;
        this.cnpjCpfServiceBusiness = cnpjCpfServiceBusiness;
        this.zendeskWhatsAppBusiness = zendeskWhatsAppBusiness;
        this.authorizationWebApiClient = authorizationWebApiClient;
        this.credentialInformationBusiness = credentialInformationBusiness;
    }
}
