/*
 * Adapts the shared OpenDelivery order flow for one partner. It inherits event polling and status
 * handling, records each received event and each status step it overrides as a partner
 * transaction, and replaces several steps with direct POSTs to per-order endpoints. Auth does
 * nothing, and the API client sends the account's stored token as a bearer header. The company
 * lookup always throws. SavePartnerTransaction is the logging step that every override shares.
 */
using System;
using System.Collections.Generic;
using RalsaZo.DataAccess.Partners;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.DeliveryApps;
using RalsaZo.Models.Partners.DeliveryApps.OpenDelivery;
using RalsaZo.Utils;
using RestSharp;

namespace RalsaZo.Business.Partners.DeliveryApps
{
    using Method = RestSharp.Method;
    public class MeuMercadoEmCasaDeliveryBusiness : OpenDeliveryBusiness
    {
        /// <summary>
        /// Constructor copy of the partner value; it is written into PartnerID on every saved
        /// transaction.
        /// </summary>
        private PartnersEnum partner;

        public MeuMercadoEmCasaDeliveryBusiness(InstallAttributes installAttributes, ILogger logger, PartnersEnum partner)
            : base(installAttributes, logger, partner)
        {
            this.partner = partner;
        }

        /// <summary>
        /// Because this is empty, requests depend on whatever token _account already holds when
        /// GetApiClient builds a client.
        /// </summary>
        public override void Auth(string code = null, bool forced = false)
        {
            // Não há nenhuma chamada de API para renovar o token
        }

        public override Company OpenDeliveryCompanyGet()
        {
            // Meu Mercado Em Casa não possui APIs de Merchant, nem de Catalog criadas
            throw new NotImplementedException("OpenDeliveryCompanyGet: Meu Mercado em Casa");
        }
        public override List<DeliveryAppsOrderEvent> OrderEventList()
        {
            // A null result is passed through unchanged. Otherwise each event is saved first, so
            // an exception from Save stops the list from being returned.
            List<DeliveryAppsOrderEvent> list = base.OrderEventList();
            if (list != null)
            {
                list.ForEach(e => SavePartnerTransaction(e.Id, "Event", JsonHelper.Serialize(e)));
            }
            return list;
        }
        /// <summary>
        /// All three flags are ignored, so every client gets the bearer and JSON headers whatever
        /// the caller asks for.
        /// </summary>
        protected override RestClient GetApiClient(bool skipType = false, bool skipAuth = false, bool Authentication = false)
        {
            var result = new RestClient(_config.Url);
            result.AddDefaultHeader("authorization", "Bearer " + _account.Token);
            result.AddDefaultHeader("Content-Type", "application/json");
            return result;
        }
        protected override void OrderAcknowledgment(DeliveryAppsOrderStatus status)
        {
            // The record is saved before the base call, so it exists even if the partner call
            // fails.
            SavePartnerTransaction(status.OrderExternalCode, "OrderAcknowledgment", JsonHelper.Serialize(status));
            base.OrderAcknowledgment(status);
        }
        protected override void OrderConfirmation(DeliveryAppsOrderStatus status)
        {
            SavePartnerTransaction(status.OrderExternalCode, "OrderConfirmation", JsonHelper.Serialize(status));
            base.OrderConfirmation(status);
        }
        protected override void OrderPicking(DeliveryAppsOrderStatus status)
        {
            SavePartnerTransaction(status.OrderExternalCode, "OrderPicking", JsonHelper.Serialize(status));
            // Base picking is not called, so only the POST below reaches the partner. The body's
            // orderExternalCode carries the event code, while the URL uses the order code.
            OrderConfirm confirm = new OrderConfirm()
            {
                createdAt = status.CreatedAt,
                orderExternalCode = status.EventExternalCode,
                reason = ""
            };
            GetResponseAPI<bool, OrderConfirm>("v1/orders/" + status.OrderExternalCode + "/picking", Method.Post, confirm, DeliveryAppsIntegrationBusiness.ERROR_ORDER_STATUS);
        }
        public override void OrderPickedOut(string orderExternalCode, List<DeliveryAppsPickedOutItem> items)
        {
            OrderPickedOutItems orderPickedOut = new OrderPickedOutItems();
            orderPickedOut.id = orderExternalCode;
            orderPickedOut.items = new List<PickedItem>();
            // Each picked item maps to one PickedItem with original and picked quantities. A null
            // items list throws here, before anything is saved.
            items.ForEach(i => orderPickedOut.items.Add(new PickedItem(i.OrderItemId, i.ExternalCode, i.ItemId, i.EAN, i.OrderItemOriginalQuantity, i.OrderItemPickedOutQuantity)));
            SavePartnerTransaction(orderExternalCode, "OrderPickedOut", JsonHelper.Serialize(orderPickedOut));
            GetResponseAPI<bool, OrderPickedOutItems>("v1/orders/" + orderExternalCode + "/picked_out", Method.Post, orderPickedOut, DeliveryAppsIntegrationBusiness.ERROR_ORDER_STATUS);
        }
        protected override void OrderConcluded(DeliveryAppsOrderStatus status)
        {
            SavePartnerTransaction(status.OrderExternalCode, "OrderConcluded", JsonHelper.Serialize(status));
            // Conclude sends no body; string is only the request type parameter.
            GetResponseAPI<bool, string>("v1/orders/" + status.OrderExternalCode + "/conclude", Method.Post, null, DeliveryAppsIntegrationBusiness.ERROR_ORDER_STATUS);
        }

        private void SavePartnerTransaction(string externalReference, string message, string jsonMessage)
        {
            PartnerTransaction partnerTransaction = new PartnerTransaction()
            {
                TransactionID = Guid.NewGuid().ToString(),
                ExternalReference = externalReference,
                PartnerID = partner,
                JsonResponse = jsonMessage,
                TransactionCpfCnpj = message + " - Data: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm ")
            };
            // A new data access object is created for each save.
            new PartnerTransactionDataAccess(installAttributes, logger).Save(partnerTransaction);
        }

        /// <summary>
        /// Events path this partner uses in place of the base class's path.
        /// </summary>
        protected override string getEventURL()
        {
            return "v1/events";
        }
    }
}
