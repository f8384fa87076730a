/*
 * Sends product and order-status updates to Moovin as HTTP POST requests through one shared
 * RestSharp client. Each method reads its endpoint and webhook token from configuration on every
 * call, logs the outgoing request, times the call and logs the outcome. A failed response is
 * logged with a fresh error reference and then raised as an exception. Callers therefore see
 * failures only as exceptions, and successes appear only in the log.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Partners.Ecommerce.Moovin;
using RalsaZo.Utils;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Diagnostics;
using System.Reflection;

namespace RalsaZo.Business.Partners.Ecommerce.Moovin
{
    public class MoovinApiClient
    {
        /// <summary>
        /// Created once per instance with no base address, so each configured URL is the full
        /// request address.
        /// </summary>
        private RestClient restClient;
        private ILogger logger;

        public MoovinApiClient(ILogger logger)
        {
            this.logger = logger;
            restClient = new RestClient();
            // These default headers go out on every request this client sends, so neither method
            // sets them per request.
            restClient.AddDefaultHeader("Content-Type", "application/json");
            restClient.AddDefaultHeader("Accept", "*/*");
        }

        public void ProductUpdate(ProductRequest request)
        {
            // Read on each call, so a configuration change reaches the next update without
            // recreating this client.
            var uri = Library.Configuration.GetString("Moovin:ApiProductUrl");
            var apiRequest = new RestRequest(uri, Method.Post);
            apiRequest.AddHeader("X-Webhook-Auth", Library.Configuration.GetString("Moovin:TokenProduct"));

            var referenceName = $"Moovin -- {uri} -- {apiRequest.Method}";
            logger.WriteEvent(referenceName + " -- Request", $"ItemID: {request.Item.ItemID}");
            // The body is serialized up front with JsonHelper and added as a ready JSON string,
            // unlike OrderStatusUpdate, which hands the object itself to RestSharp.
            apiRequest.AddJsonBody(JsonHelper.Serialize(request), "application/json");

            // Timing starts only here, so the logged elapsed milliseconds cover the HTTP call and
            // the logging, not the setup above.
            var Stopwatch = System.Diagnostics.Stopwatch.StartNew();
            var response = restClient.Execute(apiRequest);
            if (!response.IsSuccessful)
            {
                // The same GUID goes into both the log title and the message, so one failure can
                // be matched across log entries. The thrown exception carries only the status code
                // and the transport error message, while the response body stays in the log.
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{referenceName} -- ErrorRef:{errorRef}",
                    $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}",
                    System.Reflection.MethodBase.GetCurrentMethod(), Stopwatch.ElapsedMilliseconds);

                throw new Exception($"StatusCode: {response.StatusCode} - Error: {response.ErrorMessage}");
            }
            logger.WriteEvent($"{referenceName} -- OK",
                $"StatusCode: {response.StatusCode}; Content: {response.Content}",
                System.Reflection.MethodBase.GetCurrentMethod(), Stopwatch.ElapsedMilliseconds);
        }
        public void OrderStatusUpdate(Models.Partners.Eccomerce.Moovin.OrderInvoice order)
        {
            var uri = Library.Configuration.GetString("Moovin:ApiOrderUrl");
            var apiRequest = new RestRequest(uri, Method.Post);
            apiRequest.AddHeader("X-Webhook-Auth", Library.Configuration.GetString("Moovin:TokenOrder"));
            var referenceName = $"Moovin -- {uri} -- {apiRequest.Method}";
            // Only the order ID is logged before sending; the payload itself is not.
            logger.WriteEvent(referenceName + " -- Request", $"SaleOrderID: {order.OrderID}");
            apiRequest.AddBody(order);

            var Stopwatch = System.Diagnostics.Stopwatch.StartNew();
            var response = restClient.Execute(apiRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{referenceName} -- ErrorRef:{errorRef}",
                    $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}",
                    MethodBase.GetCurrentMethod(), Stopwatch.ElapsedMilliseconds);

                throw new Exception($"StatusCode: {response.StatusCode} - Error: {response.ErrorMessage}");
            }
            logger.WriteEvent($"{referenceName} -- OK",
                $"StatusCode: {response.StatusCode}; Content: {response.Content}",
                MethodBase.GetCurrentMethod(), Stopwatch.ElapsedMilliseconds);
        }
    }
}
