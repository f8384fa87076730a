using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.B2cIntegration;
using RalsaZo.Models.B2cIntegration.Xtech;
using RalsaZo.Models.Common;
using RalsaZo.Utils;
using RestSharp;
using System;

namespace RalsaZo.Business.B2cIntegration
{
    /// <summary>
    /// Connector of the Xtech Commerce platform; it offers only the app lookup, every other store
    /// operation keeps PlatformBusiness's "not supported" default.
    /// </summary>
    public class XtechBusiness : PlatformBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        private readonly B2cConfiguration b2cConfiguration;
        private readonly bool fromIntegration;

        public XtechBusiness(InstallAttributes installAttributes, ILogger logger, B2cConfiguration b2cConfiguration, bool fromIntegration = false)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this.b2cConfiguration = b2cConfiguration;
            this.fromIntegration = fromIntegration;
        }

        /// <summary>
        /// The id of the store's app on the platform, read with the configuration's app key.
        /// </summary>
        public string PlatformGetAppID()
        {
            var client = new RestClient(b2cConfiguration.EndpointURL);
            var request = new RestRequest("app", Method.Get);
            request.AddHeader("Authorization", "Bearer " + b2cConfiguration.AppKey);

            var response = client.Execute(request);
            if (!response.IsSuccessful)
                throw new Exception(string.Format("Xtech: aplicativo não encontrado [{0}] {1}", (int)response.StatusCode, response.Content));

            return JsonHelper.Deserialize<XtechPlatformAppInfo>(response.Content)?.id;
        }
    }
}
