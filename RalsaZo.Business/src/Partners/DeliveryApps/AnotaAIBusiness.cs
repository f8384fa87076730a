/*
 * Connects the delivery-app integration to the AnotaAI partner API, using a token stored on the
 * partner account and sent unchanged in the Authorization header. New orders are found by listing
 * the partner's ping documents. Each one is then fetched by id and turned into the common
 * DeliveryAppsOrder with its items, sub-items and payments. Status changes from the base flow map
 * onto three order actions and one cancel call, while merchant, consumer-cancellation and delivery
 * operations throw NotImplementedException. Each method that reaches the API calls Auth first, and
 * GetApiClient builds a new client per request from the static base URL.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using RestSharp;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.DeliveryApps;
using AnotaAI = RalsaZo.Models.Partners.DeliveryApps.Partners.AnotaAI;

namespace RalsaZo.Business.Partners.DeliveryApps
{
    using Configuration = RalsaZo.Library.Configuration;
    public class AnotaAIBusiness : DeliveryAppsIntegrationBusiness
    {
        protected override string _logMessage { get { return "Integração AnotaAI API"; } }
        /// <summary>
        /// Read once per process from configuration and shared by every instance; GetApiClient uses
        /// it as the base for relative paths such as partnerauth/ping/list.
        /// </summary>
        private static readonly string _apiUrl = Configuration.GetString("DeliveryApp:AnotaAI:ApiUrl");

        public AnotaAIBusiness(InstallAttributes installAttributes, ILogger logger) : base(installAttributes, logger, PartnersEnum.AnotaAI)
        {
        }

        /// <summary>
        /// The partner issues the store's token; it is kept on the account as entered.
        /// </summary>
        public override void Auth(string code = null, bool forced = false)
        {
            // No token is requested here: the check only stops an inactive account, or one without
            // a token, before any HTTP call, and the code and forced arguments have no effect.
            if (!_account.IsActive || string.IsNullOrEmpty(_account.Token))
            {
                throw new Exception("Dados de autenticação inválidos");
            }
        }

        public override DeliveryAppsPartnerAccount UserCodeAuthentication(DeliveryAppsPartnerAccount deliveryAppsPartnerAccount)
        {
            // Returns the loaded account unchanged and ignores the argument, since the token is
            // entered rather than exchanged for a code.
            return _account;
        }

        public override DeliveryAppsMerchant MerchantDetail()
        {
            throw new NotImplementedException();
        }

        public override DeliveryAppsMerchant MerchantStatus()
        {
            throw new NotImplementedException();
        }

        public override DeliveryAppsMerchant MerchantInterrupt()
        {
            throw new NotImplementedException();
        }

        public override DeliveryAppsMerchant MerchantRemoveInterrupt()
        {
            throw new NotImplementedException();
        }

        public override List<DeliveryAppsOrderEvent> OrderEventList()
        {
            Auth();
            // The ping list holds the pending orders; a failed request is reported with the
            // ERROR_ORDER_NEW message through GetResponseAPI.
            var ping = GetResponseAPI<AnotaAI.Ping, string>("partnerauth/ping/list", Method.Get, null, ERROR_ORDER_NEW);

            var events = new List<DeliveryAppsOrderEvent>();
            // A missing response, info or docs list yields an empty event list instead of an
            // exception, so a poll with nothing pending returns quietly.
            if (ping?.info?.docs == null)
            {
                return events;
            }

            foreach (var doc in ping.info.docs)
            {
                // The check value is kept as text in PartnerStatus and is also fed to the status
                // mapping, with Placed passed in alongside the partner.
                events.Add(new DeliveryAppsOrderEvent
                {
                    OrderId = doc._id,
                    PartnerStatus = doc.check.ToString(),
                    Status = DeliveryAppsOrderStatusEnumExtension.From(DeliveryAppsOrderStatusEnum.Placed, _account.Partner, doc.check.ToString())
                });
            }

            return events;
        }

        public override DeliveryAppsOrder GetDeliveryAppsOrder(DeliveryAppsOrderEvent orderEvent)
        {
            try
            {
                // The order detail arrives wrapped in an info object; OrderGet calls Auth before
                // the request.
                var order = OrderGet<AnotaAI.Order>(orderEvent.OrderId).info;
                // Null discount amounts count as zero and a null list gives zero; for example
                // amounts 5.00, null and 2.50 sum to 7.50.
                var discount = order.discounts?.Sum(x => x.amount ?? 0.00M) ?? 0.00M;

                // SubTotal is rebuilt as total minus delivery fee plus discount: a 50.00 total
                // with a 6.00 fee and a 7.50 discount gives 51.50. The customer and address
                // objects are always created, with null fields when the partner sends none.
                var deliveryOrder = new DeliveryAppsOrder
                {
                    EventExternalCode = order.id,
                    PartnerID = _account.Partner,
                    Status = DeliveryAppsOrderStatusEnum.Placed,
                    OrderExternalCode = order.id,
                    CreatedAt = order.createdAt,
                    Message = order.shortReference.ToString(),
                    TotalOrder = order.total,
                    DeliveryFee = order.deliveryFee,
                    Discount = discount,
                    SubTotal = order.total - order.deliveryFee + discount,
                    DeliveryWay = DeliveryAppsDeliveryEnumExtension.From(DeliveryAppsDeliveryEnum.DeliveryRestaurant, _account.Partner, order.type ?? string.Empty),
                    Customer = new DeliveryAppsOrderCustomer
                    {
                        CustomerId = order.customer?.id,
                        Name = order.customer?.name,
                        Phone = order.customer?.phone
                    },
                    DeliveryAddress = new DeliveryAppsOrderAddress
                    {
                        FormattedAddress = order.deliveryAddress?.formattedAddress ?? string.Empty,
                        Country = order.deliveryAddress?.country,
                        State = order.deliveryAddress?.state,
                        City = order.deliveryAddress?.city,
                        Neighborhood = order.deliveryAddress?.neighborhood,
                        StreetName = order.deliveryAddress?.streetName,
                        StreetNumber = order.deliveryAddress?.streetNumber,
                        Complement = order.deliveryAddress?.complement,
                        Reference = order.deliveryAddress?.reference,
                        PostalCode = order.deliveryAddress?.postalCode
                    }
                };

                // Items and payments are appended to the lists of the order built above; the two
                // helpers do not depend on each other.
                AddDeliveryAppsOrderItems(deliveryOrder, order.items);
                AddDeliveryAppsOrderPayments(deliveryOrder, order.payments);

                return deliveryOrder;
            }
            catch (Exception ex)
            {
                // Any failure, including a failed fetch, is logged with the partner label and
                // rethrown as a plain Exception carrying only the message, so callers see one
                // uniform error text.
                var msgError = $"Erro ao preparar pedido - [{ex.Message}]";
                logger.WriteError(ex, _logMessage, msgError);
                throw new Exception(msgError);
            }
        }

        private void AddDeliveryAppsOrderItems(DeliveryAppsOrder deliveryAppsOrder, List<AnotaAI.Item> items)
        {
            if (items == null)
            {
                return;
            }

            foreach (var item in items)
            {
                var deliveryOrderItem = new DeliveryAppsOrderItem();
                deliveryOrderItem.OrderItemId = item.externalId;
                deliveryOrderItem.OrderItemName = item.name;
                deliveryOrderItem.OrderItemQuantity = item.quantity;
                deliveryOrderItem.OrderItemPrice = item.price;
                deliveryOrderItem.OrderItemTotalPrice = item.total;
                deliveryOrderItem.OrderItemObservations = item.observation;
                // The partner code prefers externalCode and falls back to externalId when
                // externalCode is null or empty.
                deliveryOrderItem.OrderItemExternalCodePartner = string.IsNullOrEmpty(item.externalCode) ? item.externalId : item.externalCode;

                // A null subItems list is treated as empty; each sub-item uses its externalId both
                // as id and as partner code.
                foreach (var subItem in item.subItems ?? new List<AnotaAI.Subitem>())
                {
                    var deliveryOrderSubItem = new DeliveryAppsOrderSubItem();
                    deliveryOrderSubItem.OrderSubItemId = subItem.externalId;
                    deliveryOrderSubItem.OrderSubItemName = subItem.name;
                    deliveryOrderSubItem.OrderSubItemQuantity = subItem.quantity;
                    deliveryOrderSubItem.OrderSubItemPrice = subItem.price;
                    deliveryOrderSubItem.OrderSubItemTotalPrice = subItem.total;
                    deliveryOrderSubItem.OrderSubItemExternalCodePartner = subItem.externalId;
                    deliveryOrderItem.OrderItemSubItems.Add(deliveryOrderSubItem);
                }

                deliveryAppsOrder.Items.Add(deliveryOrderItem);
            }
        }

        /// <summary>
        /// A prepaid payment takes the account's own payment type; one paid on delivery is matched by
        /// its code against the partner's payment types, with "1" when none matches.
        /// </summary>
        private void AddDeliveryAppsOrderPayments(DeliveryAppsOrder deliveryAppsOrder, List<AnotaAI.Payment> payments)
        {
            // Loaded at most once per call and only when a payment is not prepaid, so orders paid
            // entirely in the app skip the lookup.
            List<DeliveryAppsPaymentType> paymentTypes = null;

            foreach (var payment in payments ?? new List<AnotaAI.Payment>())
            {
                var deliveryOrderPayment = new DeliveryAppsOrderPayment();
                deliveryOrderPayment.Name = payment.name;
                // Invariant culture fixes the dot as decimal separator, so "12.50" reads as 12.50
                // on any server locale; an empty or null value becomes zero.
                deliveryOrderPayment.Value = string.IsNullOrEmpty(payment.value) ? 0.00M : decimal.Parse(payment.value, CultureInfo.InvariantCulture);
                deliveryOrderPayment.ChangeFor = payment.changeFor ?? 0.00M;
                deliveryOrderPayment.PrePaid = payment.prepaid;
                deliveryOrderPayment.Transaction = payment.externalId;

                if (payment.prepaid)
                {
                    deliveryOrderPayment.Code = _account.PaymentTypeID.ToString();
                }
                else
                {
                    if (paymentTypes == null)
                    {
                        paymentTypes = new DeliveryAppsBusiness(installAttributes, logger).PaymentTypeList(_account.Partner);
                    }

                    // The code match ignores case and skips types with no partner id; when several
                    // match, the first in list order wins.
                    var paymentType = paymentTypes.FirstOrDefault(pt => pt.PartnerPaymentTypeID?.Equals(payment.code, StringComparison.CurrentCultureIgnoreCase) ?? false);
                    deliveryOrderPayment.Code = paymentType == null ? "1" : paymentType.PaymentTypeID.ToString();
                    if (paymentType != null)
                    {
                        // Only a matched type replaces the partner's payment name, in upper case;
                        // an unmatched payment keeps the name sent by the partner.
                        deliveryOrderPayment.Name = paymentType.PartnerPaymentTypeName?.ToUpper();
                    }
                }

                deliveryAppsOrder.Payment.Add(deliveryOrderPayment);
            }
        }

        protected override T OrderGet<T>(string reference)
        {
            Auth();
            return GetResponseAPI<T, string>($"partnerauth/ping/get/{reference}", Method.Get, null, ERROR_ORDER_DETAIL);
        }

        /// <summary>
        /// Receipt and integration need no call to this partner, so both steps finish without
        /// contacting the API.
        /// </summary>
        protected override void OrderAcknowledgment(DeliveryAppsOrderStatus status)
        {
        }

        protected override void OrderIntegration(DeliveryAppsOrderStatus status)
        {
        }

        protected override void OrderConfirmation(DeliveryAppsOrderStatus status)
        {
            OrderAction(status, "accept");
        }

        protected override void OrderRejection(DeliveryAppsOrderStatus status)
        {
            // Rejecting goes through the same cancel endpoint, sending the rejection reason as the
            // justification.
            OrderCancellationRequest(status);
        }

        protected override void OrderDispatch(DeliveryAppsOrderStatus status)
        {
            // Dispatch and ready-for-pickup both send the same ready action.
            OrderAction(status, "ready");
        }

        protected override void OrderReadyPickup(DeliveryAppsOrderStatus status)
        {
            OrderAction(status, "ready");
        }

        protected override void OrderConcluded(DeliveryAppsOrderStatus status)
        {
            OrderAction(status, "finalize");
        }

        protected override void OrderCancellationRequest(DeliveryAppsOrderStatus status)
        {
            Auth();
            GetResponseAPI<bool, object>($"partnerauth/order/cancel/{status.OrderExternalCode}", Method.Post,
                new { justification = status.RejectionReason }, ERROR_ORDER_CANCEL);
        }

        protected override void OrderConsumerCancellationAccepted(DeliveryAppsOrderStatus status)
        {
            throw new NotImplementedException();
        }

        protected override void OrderConsumerCancellationDenied(DeliveryAppsOrderStatus status)
        {
            throw new NotImplementedException();
        }

        public override void DeliveryAvailabilities(DeliveryAppsOrderStatus status)
        {
            throw new NotImplementedException();
        }

        public override void DeliveryRequestDriver(DeliveryAppsOrderStatus status)
        {
            throw new NotImplementedException();
        }

        public override void DeliveryTracking(DeliveryAppsOrderStatus status)
        {
            throw new NotImplementedException();
        }

        private void OrderAction(DeliveryAppsOrderStatus status, string action)
        {
            Auth();
            // The action word becomes part of the path, giving for example
            // partnerauth/order/accept/{id}; the request has no body.
            GetResponseAPI<bool, string>($"partnerauth/order/{action}/{status.OrderExternalCode}", Method.Post, null, ERROR_ORDER_STATUS);
        }

        protected override RestClient GetApiClient(bool skipType = false, bool skipAuth = false, bool Authentication = false)
        {
            var client = new RestClient(_apiUrl);

            if (!skipType)
            {
                client.AddDefaultHeader("Content-Type", CONTENT_TYPE);
            }

            if (!skipAuth)
            {
                // The stored token is sent without any scheme prefix, exactly as it is kept on the
                // account.
                client.AddDefaultHeader("Authorization", _account.Token);
            }

            return client;
        }
    }
}
