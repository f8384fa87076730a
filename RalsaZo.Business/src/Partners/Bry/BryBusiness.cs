/*
 * Holds a logger, a configuration source and an HTTP client supplied by the caller, each kept in a
 * read-only field. The class declares no other members.
 */
using System.Net.Http;
using RalsaZo.Common.Interfaces;

namespace RalsaZo.Business.Partners.Bry
{
    /// <summary>
    /// Class BryBusiness.
    /// </summary>
    public class BryBusiness
    {
        private readonly ILoggerFennovio loggerFennovio;
        private readonly IConfigurationFennovio configurationFennovio;
        private readonly HttpClient httpClient;

        /// <summary>
        /// Constructor
        /// </summary>
        public BryBusiness(
            ILoggerFennovio loggerFennovio,
            IConfigurationFennovio configurationFennovio,
            HttpClient httpClient)
        {
            // Each argument is stored exactly as given, with no null check.
            this.loggerFennovio = loggerFennovio;
            this.configurationFennovio = configurationFennovio;
            this.httpClient = httpClient;
        }
    }
}
