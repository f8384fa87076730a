/*
 * Holds a logger, a configuration source and an HttpClient supplied by the caller, keeping them in
 * read-only fields for the life of the instance.
 */
using System.Net.Http;

using RalsaZo.Common.Interfaces;
using RalsaZo.Common.Models;

namespace RalsaZo.Utils
{
    public class InvoiceIssuerFactory
    {
        #region Contructor
        private readonly ILoggerFennovio loggerFennovio;
        private readonly IConfigurationFennovio configurationFennovio;
        private readonly HttpClient httpClient;

        /// <summary>
        /// The HttpClient is stored, not created, so its lifetime stays with the caller.
        /// </summary>
        public InvoiceIssuerFactory(ILoggerFennovio loggerFennovio, IConfigurationFennovio configurationFennovio, HttpClient httpClient)
        {
            this.loggerFennovio = loggerFennovio;
            this.configurationFennovio = configurationFennovio;
            this.httpClient = httpClient;
        }
        #endregion
    }
}
