/*
 * Connects the delivery-app integration to the Uber Eats API with an OAuth client-credentials
 * token. Auth obtains that token from the account's username and password and keeps it on the
 * account until it expires. Orders are found in the store's created-orders list, fetched one by
 * one and mapped to the common DeliveryAppsOrder. Modifier groups are flattened into sub-items,
 * and payments are split between the cash due and the amount paid in the app. Status changes from
 * the base flow become accept, deny, cancel and restaurant-delivery status posts, each preceded by
 * Auth so that an expired token is renewed first. GetApiClient sends the stored token, which
 * already carries its type prefix, as the Authorization header.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using RestSharp;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.DeliveryApps;
using UberEats = RalsaZo.Models.Partners.DeliveryApps.UberEats;

namespace RalsaZo.Business.Partners.DeliveryApps
{
    using Configuration = RalsaZo.Library.Configuration;
    public class UberEatsBusiness : DeliveryAppsIntegrationBusiness
    {
        protected override string _logMessage { get { return "Integração UberEats API"; } }
        private static readonly string _apiUrl = Configuration.GetString("DeliveryApp:UberEats:ApiUrl");
        /// <summary>
        /// Order and store calls go to _apiUrl; only the token request uses this separate
        /// authorization URL together with the configured scope.
        /// </summary>
        private static readonly string _apiAuthorizationUrl = Configuration.GetString("DeliveryApp:UberEats:ApiAuthorizationUrl");
        private static readonly string _apiScope = Configuration.GetString("DeliveryApp:UberEats:ApiScope");

        public UberEatsBusiness(InstallAttributes installAttributes, ILogger logger) : base(installAttributes, logger, PartnersEnum.UberEats)
        {
        }

        public override void Auth(string code = null, bool forced = false)
        {
            try
            {
                // Username and password act as the client id and secret of the grant below, so
                // both must be present even while a cached token is still valid.
                if (!_account.IsActive || string.IsNullOrEmpty(_account.Username) || string.IsNullOrEmpty(_account.Password))
                {
                    throw new Exception("Dados de autenticação inválidos");
                }

                // A cached token is reused until the account reports it expired; forced skips this
                // check and always requests a new one.
                if (!_account.IsTokenExpired && !forced)
                {
                    return;
                }

                var client = new RestClient(_apiAuthorizationUrl);
                var request = new RestRequest("oauth/v2/token", Method.Post);
                request.AddParameter("client_id", _account.Username);
                request.AddParameter("client_secret", _account.Password);
                // The client-credentials grant needs no user interaction; the scope string comes
                // from configuration.
                request.AddParameter("grant_type", "client_credentials");
                request.AddParameter("scope", _apiScope);
                var response = client.Execute<UberEats.AccessToken>(request);
                if (response.StatusCode != HttpStatusCode.OK)
                    throw new Exception($"StatusCode: {response.StatusCode} - Response: {response.Content}");

                // Type and token are joined with a space, so a token type of Bearer gives "Bearer
                // <token>" and GetApiClient can send the value unchanged.
                _account.Token = response.Data.token_type + " " + response.Data.access_token;
                // Expiry is local time now plus expires_in seconds, so a value of 3600 expires one
                // hour after this call.
                _account.ExpiredToken = DateTime.Now.AddSeconds(response.Data.expires_in);

                ConfigSaveOnly();
            }
            catch (Exception ex)
            {
                // Every failure, including missing credentials and a non-200 reply, is logged and
                // rethrown as a single login error message that embeds the original text.
                var msgError = $"Falha ao executar login no sistema do UberEats - [{ex.Message}]";
                logger.WriteError(ex, _logMessage, msgError);
                throw new Exception(msgError);
            }
        }

        public override DeliveryAppsPartnerAccount UserCodeAuthentication(DeliveryAppsPartnerAccount deliveryAppsPartnerAccount)
        {
            return _account;
        }

        public override DeliveryAppsMerchant MerchantDetail()
        {
            Auth();
            var store = GetResponseAPI<UberEats.Store, string>($"v1/eats/stores/{_account.MerchantId}", Method.Get, null, ERROR_MERCHANT_DETAIL);

            // The account's existing merchant object is updated in place when present; a null
            // store leaves id and name null but still stamps the update time.
            var merchant = _account.Merchant ?? new DeliveryAppsMerchant();
            merchant.ID = store?.id;
            merchant.Name = store?.name;
            merchant.PartnerID = _account.Partner;
            merchant.DateUpdated = installAttributes.GetNow();
            return merchant;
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
            // Only orders in the created list for the account's store are returned; a failed
            // request carries the ERROR_ORDER_NEW message.
            var orders = GetResponseAPI<UberEats.OrderSummaryRoot, string>($"v1/eats/stores/{_account.MerchantId}/created-orders", Method.Get, null, ERROR_ORDER_NEW);

            var events = new List<DeliveryAppsOrderEvent>();
            if (orders?.orders == null)
            {
                return events;
            }

            foreach (var order in orders.orders)
            {
                // PartnerStatus keeps the raw state, possibly null, while the mapping receives an
                // empty string in place of null.
                events.Add(new DeliveryAppsOrderEvent
                {
                    OrderId = order.id,
                    PartnerStatus = order.current_state,
                    Status = DeliveryAppsOrderStatusEnumExtension.From(DeliveryAppsOrderStatusEnum.Placed, _account.Partner, order.current_state ?? string.Empty)
                });
            }

            return events;
        }

        public override DeliveryAppsOrder GetDeliveryAppsOrder(DeliveryAppsOrderEvent orderEvent)
        {
            try
            {
                // Unlike the list call, the detail comes unwrapped from the v2 order path; all
                // amounts below are read from payment.charges.
                var order = OrderGet<UberEats.Order>(orderEvent.OrderId);
                var charges = order.payment?.charges;

                // Discount is the subtotal minus the promotional subtotal: 40.00 before and 32.00
                // after gives 8.00, and no promotional subtotal gives 0. TotalOrder prefers the
                // promotional total over the plain total. Coordinates use invariant culture, so
                // latitude keeps a dot separator, and a missing location gives empty strings.
                var deliveryOrder = new DeliveryAppsOrder
                {
                    EventExternalCode = order.id,
                    PartnerID = _account.Partner,
                    Status = DeliveryAppsOrderStatusEnum.Placed,
                    OrderExternalCode = order.id,
                    CreatedAt = order.placed_at,
                    Message = order.display_id,
                    SubTotal = charges?.sub_total?.value ?? 0.00M,
                    Discount = charges?.sub_total_promo_applied == null ? 0.00M : charges.sub_total.value - charges.sub_total_promo_applied.value,
                    DeliveryFee = charges?.total_fee?.value ?? 0.00M,
                    TotalOrder = (charges?.total_promo_applied ?? charges?.total)?.value ?? 0.00M,
                    DeliveryWay = DeliveryAppsDeliveryEnumExtension.From(DeliveryAppsDeliveryEnum.DeliveryRestaurant, _account.Partner, order.type ?? string.Empty),
                    PositionReference = order.store?.external_reference_id,
                    Customer = new DeliveryAppsOrderCustomer
                    {
                        CustomerId = order.eater?.id,
                        Name = order.eater?.name,
                        Phone = order.eater?.phone
                    },
                    DeliveryAddress = new DeliveryAppsOrderAddress
                    {
                        FormattedAddress = order.eater?.formattedAddress ?? string.Empty,
                        StreetName = order.eater?.delivery?.location?.street_address,
                        Complement = order.eater?.delivery?.location?.unit_number,
                        Reference = order.eater?.delivery?.notes,
                        Coordinates = new DeliveryAddressCoordinates
                        {
                            Latitude = order.eater?.delivery?.location?.latitude.ToString(CultureInfo.InvariantCulture) ?? string.Empty,
                            Longitude = order.eater?.delivery?.location?.longitude.ToString(CultureInfo.InvariantCulture) ?? string.Empty
                        }
                    }
                };

                // Items come from the cart and payments from the charges; the payment split reads
                // TotalOrder, so TotalOrder must already be set, as it is above.
                AddDeliveryAppsOrderItems(deliveryOrder, order.cart?.items);
                AddDeliveryAppsOrderPayments(deliveryOrder, charges);

                return deliveryOrder;
            }
            catch (Exception ex)
            {
                var msgError = $"Erro ao preparar pedido - [{ex.Message}]";
                logger.WriteError(ex, _logMessage, msgError);
                throw new Exception(msgError);
            }
        }

        private void AddDeliveryAppsOrderItems(DeliveryAppsOrder deliveryAppsOrder, UberEats.Product[] items)
        {
            if (items == null)
            {
                return;
            }

            foreach (var item in items)
            {
                var deliveryOrderItem = new DeliveryAppsOrderItem();
                deliveryOrderItem.OrderItemId = item.id;
                deliveryOrderItem.OrderItemName = item.title;
                deliveryOrderItem.OrderItemQuantity = item.quantity;
                deliveryOrderItem.OrderItemPrice = item.price?.unit_price?.value ?? 0.00M;
                // Without a partner total, the line total is unit price times quantity: 12.50 and
                // 2 give 25.00.
                deliveryOrderItem.OrderItemTotalPrice = item.price?.total_price?.value ?? deliveryOrderItem.OrderItemPrice * item.quantity;
                deliveryOrderItem.OrderItemObservations = item.special_instructions;
                // external_data wins as the partner code when present, otherwise the Uber item id
                // is used; the sub-items below follow the same rule.
                deliveryOrderItem.OrderItemExternalCodePartner = string.IsNullOrEmpty(item.external_data) ? item.id : item.external_data;

                // Every selected item of every modifier group becomes a flat sub-item of this
                // item, so group boundaries are lost; null groups or selections are treated as
                // empty.
                foreach (var group in item.selected_modifier_groups ?? new UberEats.Selected_Modifier_Groups[0])
                {
                    foreach (var subItem in group.selected_items ?? new UberEats.Selected_Items[0])
                    {
                        var deliveryOrderSubItem = new DeliveryAppsOrderSubItem();
                        deliveryOrderSubItem.OrderSubItemId = subItem.id;
                        deliveryOrderSubItem.OrderSubItemName = subItem.title;
                        deliveryOrderSubItem.OrderSubItemQuantity = subItem.quantity;
                        deliveryOrderSubItem.OrderSubItemPrice = subItem.price?.unit_price?.value ?? 0.00M;
                        deliveryOrderSubItem.OrderSubItemTotalPrice = subItem.price?.total_price?.value ?? deliveryOrderSubItem.OrderSubItemPrice * subItem.quantity;
                        deliveryOrderSubItem.OrderSubItemExternalCodePartner = string.IsNullOrEmpty(subItem.external_data) ? subItem.id : subItem.external_data;
                        deliveryOrderItem.OrderItemSubItems.Add(deliveryOrderSubItem);
                    }
                }

                deliveryAppsOrder.Items.Add(deliveryOrderItem);
            }
        }

        /// <summary>
        /// The cash due on delivery is paid to the restaurant; the rest of the total was paid in the app.
        /// </summary>
        private void AddDeliveryAppsOrderPayments(DeliveryAppsOrder deliveryAppsOrder, UberEats.Charges charges)
        {
            // A missing cash amount counts as zero, which leaves the whole total as paid in the
            // app.
            var cashDue = charges?.cash_amount_due?.value ?? 0.00M;

            if (cashDue > 0.00M)
            {
                // The cash due uses the first payment type set up for this partner, or code "1"
                // with no name when none exists.
                var paymentType = new DeliveryAppsBusiness(installAttributes, logger).PaymentTypeList(_account.Partner).FirstOrDefault();
                deliveryAppsOrder.Payment.Add(new DeliveryAppsOrderPayment
                {
                    Name = paymentType?.PartnerPaymentTypeName?.ToUpper(),
                    Code = paymentType == null ? "1" : paymentType.PaymentTypeID.ToString(),
                    Value = cashDue,
                    PrePaid = false
                });
            }

            // Whatever exceeds the cash due is booked as prepaid with the account's payment type.
            // A 50.00 total with 20.00 cash gives a 20.00 cash entry and a 30.00 prepaid entry,
            // and a total not above the cash adds no prepaid entry.
            if (deliveryAppsOrder.TotalOrder > cashDue)
            {
                deliveryAppsOrder.Payment.Add(new DeliveryAppsOrderPayment
                {
                    Name = "UBER EATS",
                    Code = _account.PaymentTypeID.ToString(),
                    Value = deliveryAppsOrder.TotalOrder - cashDue,
                    PrePaid = true
                });
            }
        }

        protected override T OrderGet<T>(string reference)
        {
            Auth();
            return GetResponseAPI<T, string>($"v2/eats/order/{reference}", Method.Get, null, ERROR_ORDER_DETAIL);
        }

        /// <summary>
        /// Receipt and integration need no Uber call.
        /// </summary>
        protected override void OrderAcknowledgment(DeliveryAppsOrderStatus status)
        {
        }

        protected override void OrderIntegration(DeliveryAppsOrderStatus status)
        {
        }

        protected override void OrderConfirmation(DeliveryAppsOrderStatus status)
        {
            Auth();
            // Accepting sends a fixed reason text; a failed request uses the ERROR_ORDER_STATUS
            // message.
            GetResponseAPI<bool, UberEats.OrderAccept>($"v1/eats/orders/{status.OrderExternalCode}/accept_pos_order", Method.Post,
                new UberEats.OrderAccept { reason = "accepted" }, ERROR_ORDER_STATUS);
        }

        protected override void OrderRejection(DeliveryAppsOrderStatus status)
        {
            Auth();
            // Denial always uses the OTHER reject code and passes the free-text rejection reason
            // as the explanation, wrapped in a reason property.
            var reason = new UberEats.Reason { explanation = status.RejectionReason, code = UberEats.RejectCode.OTHER.ToString() };
            GetResponseAPI<bool, object>($"v1/eats/orders/{status.OrderExternalCode}/deny_pos_order", Method.Post,
                new { reason }, ERROR_ORDER_STATUS);
        }

        protected override void OrderDispatch(DeliveryAppsOrderStatus status)
        {
            RestaurantDeliveryStatus(status, "started");
        }

        /// <summary>
        /// Ready-for-pickup sends nothing; only dispatch and conclusion post restaurant delivery
        /// states.
        /// </summary>
        protected override void OrderReadyPickup(DeliveryAppsOrderStatus status)
        {
        }

        protected override void OrderConcluded(DeliveryAppsOrderStatus status)
        {
            RestaurantDeliveryStatus(status, "delivered");
        }

        protected override void OrderCancellationRequest(DeliveryAppsOrderStatus status)
        {
            Auth();
            // Cancellation is always reported as coming from the merchant, with the OTHER code and
            // the rejection reason as details.
            var cancel = new UberEats.OrderCancel
            {
                reason = UberEats.CancelCode.OTHER.ToString(),
                details = status.RejectionReason,
                cancelling_party = UberEats.CancelParty.MERCHANT.ToString()
            };
            GetResponseAPI<bool, UberEats.OrderCancel>($"v1/eats/orders/{status.OrderExternalCode}/cancel", Method.Post, cancel, ERROR_ORDER_CANCEL);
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

        /// <summary>
        /// Only orders the restaurant delivers itself take these updates.
        /// </summary>
        private void RestaurantDeliveryStatus(DeliveryAppsOrderStatus status, string deliveryStatus)
        {
            Auth();
            // The delivery state string goes straight into the body: started on dispatch and
            // delivered on conclusion.
            GetResponseAPI<bool, UberEats.OrderStatus>($"v1/eats/orders/{status.OrderExternalCode}/restaurantdelivery/status", Method.Post,
                new UberEats.OrderStatus { status = deliveryStatus }, ERROR_ORDER_STATUS);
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
                // Auth has already put the token type before the token, so the value is sent
                // without a further prefix.
                client.AddDefaultHeader("Authorization", _account.Token);
            }

            return client;
        }
    }
}
