/*
 * Declares a client type for the Justa partner, holding a read-only sandbox flag and a constructor
 * that takes logging, configuration, AWS, mediator and HTTP dependencies.
 */
namespace RalsaZo.Business.Partners.Justa
{
    using System.Net.Http;
    using RalsaZo.Utils;

    public class JustaApiClient
    {
        public readonly bool isSandbox;

        public JustaApiClient(ILoggerFennovio loggerFennovio, IConfigurationFennovio configurationFennovio, AwsFennovio awsFennovio, JustaMediator justaMediator, HttpClient httpClient)
        {
        }
    }
}
