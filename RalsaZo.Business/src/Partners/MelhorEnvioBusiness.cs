/*
 * Cancels every shipping label bought for a sale order: it reads the stored purchase JSON, then
 * posts one cancel request per label to the carrier API with a bearer token from configuration.
 */
using Newtonsoft.Json;
using RalsaZo.DataAccess.Partners;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.MelhorEnvio.Cancel;
using RalsaZo.Models.Partners.MelhorEnvio.Purchase;
using RalsaZo.Models.Sale;
using RestSharp;
using System;

namespace RalsaZo.Business.Partners
{
    /// <summary>
    /// Shipping labels bought from the carrier partner for e-commerce orders; the purchase response
    /// is stored per sale order by MelhorEnvioDataAccess.
    /// </summary>
    public class MelhorEnvioBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public MelhorEnvioBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Cancels every label of the order's stored purchase. An order with no stored purchase has none.
        /// </summary>
        public void CancelTagsPurchase(SaleOrder order)
        {
            var json = new MelhorEnvioDataAccess(installAttributes, logger).GetPartnerTransaction(order.SaleOrderID);
            // A record whose JSON has no purchase or no purchase orders also ends the call with
            // nothing sent.
            var purchase = string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<MelhorEnvioPurchaseResponse>(json)?.purchase;
            if (purchase?.orders == null)
                return;

            // The base URL and token are read once per call and shared by every label request.
            var client = new RestClient(new Uri(Library.Configuration.GetString("MelhorEnvio:baseUrl")));
            var token = Library.Configuration.GetString("MelhorEnvio:token");
            foreach (var tag in purchase.orders)
            {
                var cancel = new CancelOrderResquest();
                cancel.order.id = tag.id;
                // The description names the sale order, for example Pedido 123 cancelado for order
                // 123.
                cancel.order.description = $"Pedido {order.SaleOrderID} cancelado";
                var request = new RestRequest("api/v2/me/shipment/cancel", Method.Post);
                request.AddHeader("Authorization", "Bearer " + token);
                request.AddJsonBody(cancel);
                var response = client.Execute<CancelOrderResponse>(request);
                // The loop stops at the first failed label, so labels handled before it stay
                // cancelled while later ones are not attempted.
                if (!response.IsSuccessful)
                    throw new Exception($"Falha ao cancelar a etiqueta {tag.id}: {response.Content}");
            }
        }
    }
}
