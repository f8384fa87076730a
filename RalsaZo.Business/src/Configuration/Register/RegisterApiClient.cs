/*
 * Client type whose constructor takes a logger, a configuration source and an HttpClient.
 */
using System.Net.Http;

namespace RalsaZo.Business.Configuration.Register
{
    public class RegisterApiClient
    {
        public RegisterApiClient(ILoggerFennovio loggerFennovio, IConfigurationFennovio configurationFennovio, HttpClient httpClient)
        {
        }
    }
}
