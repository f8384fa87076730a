using RalsaZo.Common.Interfaces;
using RalsaZo.Common.Models;
using RalsaZo.Models.Partners.Cloudflare;
using Microsoft.Extensions.Http;
using System.Net.Http;

namespace RalsaZo.Business.Partners
{
    /// <summary>
    /// Business layer para integração com Cloudflare Turnstile.
    /// </summary>
    public class CloudflareBusiness
    {
        private readonly ILoggerFennovio loggerFennovio;
        private readonly IConfigurationFennovio configurationFennovio;
        private readonly HttpClient httpClient;


        private readonly string verifyUrl;
        private readonly string secretKey;

        /// <summary>
        /// Inicializa a business de Cloudflare Turnstile com logger, configuração e cliente HTTP injetados.
        /// </summary>
        public CloudflareBusiness(ILoggerFennovio loggerFennovio, IConfigurationFennovio configurationFennovio, HttpClient httpClient)
        {
            this.loggerFennovio       = loggerFennovio;
            this.configurationFennovio = configurationFennovio;
            this.httpClient      = httpClient;

            // Read once at construction; later configuration changes are not picked up by this
            // instance. A missing key yields the given default of null.
            secretKey = configurationFennovio.GetString("Cloudflare:SecretKey", null, false);
            // Also read once; if the key is absent verifyUrl stays null, so any request built from
            // it fails only when sent.
            verifyUrl = configurationFennovio.GetString("Cloudflare:VerifyUrl", null, false);
         }
    }
}
