/*
 * Holds a logger, configuration and a caller-supplied HttpClient, and reads six ZendeskWhatsApp
 * settings at construction: an API URL, an app id, a key id and secret, and a webhook id and
 * secret. All are readonly, so they stay fixed for the instance's life.
 */
using System.Net.Http;

namespace RalsaZo.Business.Partners.Zendesk
{
    public class ZendeskWhatsAppBusiness
    {
        private readonly ILoggerFennovio loggerFennovio;
        private readonly IConfigurationFennovio configurationFennovio;
        private readonly HttpClient httpClient;
        private readonly string apiUrl;
        private readonly string appId;
        private readonly string keyId;
        private readonly string keySecret;
        private readonly string webhookId;
        private readonly string webhookSecret;

        public ZendeskWhatsAppBusiness(ILoggerFennovio loggerFennovio, IConfigurationFennovio configurationFennovio, HttpClient httpClient)
        {
            this.loggerFennovio = loggerFennovio;
            this.configurationFennovio = configurationFennovio;
            this.httpClient = httpClient;


            // All six keys share the ZendeskWhatsApp: prefix and are read with the one-argument
            // GetString. ZendeskBusiness instead uses three-argument calls for its ZENDESK_* keys.
            this.apiUrl = configurationFennovio.GetString("ZendeskWhatsApp:ApiUrl");
            this.appId = configurationFennovio.GetString("ZendeskWhatsApp:AppId");
            this.keyId = configurationFennovio.GetString("ZendeskWhatsApp:KeyId");
            this.keySecret = configurationFennovio.GetString("ZendeskWhatsApp:KeySecret");
            this.webhookId = configurationFennovio.GetString("ZendeskWhatsApp:WebhookId");
            this.webhookSecret = configurationFennovio.GetString("ZendeskWhatsApp:WebhookSecret");
        }
    }
}
