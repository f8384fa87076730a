/*
 * Forwards banking webhook payloads to an internal service over HTTP PUT. The constructor reads
 * the service base URL and bearer token from configuration and builds one RestClient.
 * BankingWebhook wraps the payload and user settings as Base64 in a WebhookBanking object, stores
 * a JSON copy through AmazonHelper, sends it, and throws when the call fails.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using RalsaZo.Common;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.RalsaZoServiceApp;
using RalsaZo.Models.Partners.FitBank;
using RalsaZo.Utils;
using RestSharp;
using static RalsaZo.Utils.AmazonHelper;

namespace RalsaZo.Business.RalsaZoServiceApp
{
    using Configuration = RalsaZo.Library.Configuration;

    public class RalsaZoServicesAppApi
    {
        private readonly ILogger logger;
        private RestClient restClient;
        private readonly string WebHookBankingToken;
        private readonly string WebHookBankingURL;

        public RalsaZoServicesAppApi(ILogger logger)
        {
            this.logger = logger;

            WebHookBankingURL = Configuration.GetString("RalsaZoServiceApp:WebHookBankingURL");

            // Cuts the configured URL at the first "/v0", so a value ending in "/v0/webhook" keeps
            // only the part before "/v0" and the "/v1/..." resource can be appended. A "/v0" at
            // position zero is left in place.
            if (WebHookBankingURL.IndexOf("/v0") > 0)
            {
                WebHookBankingURL = WebHookBankingURL.Substring(0,WebHookBankingURL.IndexOf("/v0"));
            }
                
            
            WebHookBankingToken = Configuration.GetString("RalsaZoServiceApp:WebHookBankingToken");
            restClient = new RestClient(WebHookBankingURL);
        }

        public void BankingWebhook(string payload, UserConfig userConfig, int? LegancyID)
        {
            var resource = string.Format($"/v1/banking/webhook/{LegancyID}");

            var request = new RestRequest(resource, Method.Put);
            request.AddHeader("accept", "application/json");
            request.AddHeader("Authorization", $"Bearer {WebHookBankingToken}");

             var webhook = new WebhookBanking();
            // .Value throws InvalidOperationException when LegancyID is null, before any upload or
            // request happens.
            webhook.LegancyID = LegancyID.Value;
            // Payload and UserConfig travel Base64-encoded inside the JSON body.
            webhook.Payload = UtilsCommon.ToBase64(payload);
            webhook.UserConfig = UtilsCommon.ToBase64(RalsaZo.Utils.JsonHelper.Serialize(userConfig, false));
            webhook.Success = true;

            var json = JsonHelper.Serialize(webhook);

            // The upload runs before the PUT, so a copy is stored even when the request then
            // fails. The object name contains the resource path and the current tick count.
            var url = AmazonHelper.UploadText(S3Places.ServiceApplogs, 0, $"RalsaZoServiceAPP-WebHook-{resource}-{DateTime.Now.Ticks}.json", json);

            request.AddJsonBody(json);

            string kibana = $"RalsaZoServiceAPP-WebHook -- {resource} -- {request.Method.ToString()}";

            Stopwatch sw = Stopwatch.StartNew();

            var response = restClient.Execute<string>(request);
            if (!response.IsSuccessful)
            {
                string error = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{kibana} -- ErrorRef:{error}", $"ErrorRef:{error}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);

                // After logging, the response body becomes the exception message, so the caller
                // sees the failure.
                throw new Exception(response.Content);
            }

            logger.WriteEvent($"{kibana} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
        }
    }
}
