/*
 * Exposes the webhook redirect to callers. It builds a fresh RalsaZoServicesAppApi for each call,
 * so configuration is reread each time, and exceptions thrown by BankingWebhook reach the caller
 * unchanged.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.RalsaZoServiceApp;
using RalsaZo.Models.Partners.FitBank;

namespace RalsaZo.Business.RalsaZoServiceApp
{
    public class RalsaZoServicesAppBusiness
    {
        private readonly ILogger logger;

        public RalsaZoServicesAppBusiness(ILogger logger)
        {
            this.logger = logger;
        }

        public void RedirectWebHookServiceApp(string payload, UserConfig userConfig, int? legancyID)
        {
            RalsaZoServicesAppApi api = new RalsaZoServicesAppApi(this.logger);
            api.BankingWebhook(payload, userConfig, legancyID);

        }
    }
}
