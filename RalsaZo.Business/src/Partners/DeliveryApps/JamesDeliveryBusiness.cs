/*
 * Connects a store account to a delivery partner. Catalog and stock are pushed through integration
 * jobs on the partner's REST API. Pre-orders and cancellation statuses are pulled from Amazon SQS
 * FIFO queues, and status changes are answered through an authorization endpoint or a finish
 * queue. Each sync first makes sure a job id exists, creating and saving one if needed, then
 * uploads the payload and triggers processing. OrderEventList wraps one queued pre-order as JSON
 * in a Preview event, and GetDeliveryAppsOrder turns that JSON back into a DeliveryAppsOrder.
 * OrderStatusUpdate checks the items against the cached partner menu and stores it in the menu
 * field, which OrderConfirmation then reads to price items, before it checks for cancellation and
 * dispatches on the status.
 */
using RalsaZo.Business.Catalog;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.DeliveryApps;
using RalsaZo.Models.Partners.DeliveryApps.JamesDelivery;
using RalsaZo.Utils;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;

namespace RalsaZo.Business.Partners.DeliveryApps
{
    using Configuration = RalsaZo.Library.Configuration;
    public class JamesDeliveryBusiness : DeliveryAppsIntegrationBusiness
    {
        #region >>> PROPERTIES <<<

        /// <summary>
        /// Static values, read once per process from configuration. This base URL is used only by
        /// OrderAuthorizerAPI; every other REST call goes through _apiUrl in GetApiClient.
        /// </summary>
        private static readonly string _apiAuthorizationUrl = Configuration.GetString("DeliveryApp:James:ApiAuthorizationUrl");
        private static readonly string _apiUrl = Configuration.GetString("DeliveryApp:James:ApiUrl");
        /// <summary>
        /// Prefix for the three queue URLs. CreateUrl appends the queue name directly with no
        /// separator, so the configured value has to end with one.
        /// </summary>
        private static readonly string _awsSqsUrl = Configuration.GetString("DeliveryApp:James:AwsSqs");

        /// <summary>
        /// Queue URLs for this instance, set once in the constructor by CreateUrl from the
        /// account's TokenPartner and MerchantId.
        /// </summary>
        private string _awsSqsCreate;
        private string _awsSqsFinish;
        private string _awsSqsStatus;
        /// <summary>
        /// Partner item list that NonExistentProduct loads from cache and OrderConfirmation reads
        /// for unit prices. It stays null until NonExistentProduct runs with at least one order
        /// item.
        /// </summary>
        private List<DeliveryAppsPartnerItem> menu;

        /// <summary>
        /// Log title passed to every logger.WriteError call in this class.
        /// </summary>
        protected override string _logMessage { get { return "Integração JamesDelivery API"; } }

        #endregion

        #region >>> CONSTRUCTORS <<<

        /// <summary>
        /// CreateUrl reads _account, so it depends on the base constructor having loaded the
        /// account first. The queue URLs are then fixed for the life of the instance, even if
        /// TokenPartner or MerchantId change later.
        /// </summary>
        public JamesDeliveryBusiness(InstallAttributes installAttributes, ILogger logger) : base(installAttributes, logger, PartnersEnum.JamesDelivery)
        {
            CreateUrl();
        }

        #endregion

        #region >>>> GENERAL <<<

        private void CreateUrl()
        {
            _awsSqsCreate = $"{_awsSqsUrl}jc-create-pre-order-{_account.TokenPartner}-{_account.MerchantId}.fifo";
            _awsSqsFinish = $"{_awsSqsUrl}jc-finish-pre-order-{_account.TokenPartner}-{_account.MerchantId}.fifo";
            _awsSqsStatus = $"{_awsSqsUrl}jc-status-pre-order-{_account.TokenPartner}-{_account.MerchantId}.fifo";
        }

        /// <summary>
        /// Runs NonActive first, then logs in with the account's username and password. The
        /// returned token goes into _account.Token and is persisted with ConfigSaveOnly. Both
        /// branches do the same work, so every call gets and saves a new token whatever the value
        /// of forced.
        /// </summary>
        public override void Auth(string code = null, bool forced = false)
        {
            try
            {
                NonActive();

                if (string.IsNullOrEmpty(_account.Token) || forced)
                {
                    var auth = AuthApi();
                    _account.Token = auth.token;
                    ConfigSaveOnly();
                }
                else
                {
                    var auth = AuthApi();
                    _account.Token = auth.token;
                    ConfigSaveOnly();
                }
            }
            catch (Exception ex)
            {
                //---- Tratamento de erro
                var errorMessage = $"Falha ao executar login no sistema do JamesDelivery - [{ex.Message}]";

                // Any failure, including one thrown by NonActive, is logged with the original
                // exception. It is then rethrown as a plain Exception that carries only the
                // message text, so callers lose the original type and stack trace.
                logger.WriteError(ex, _logMessage, errorMessage, MethodBase.GetCurrentMethod());
                throw new Exception(errorMessage);
            }
        }
        #endregion

        #region >>> MERCHANT SYNCHRONIZATION - STATUS - OPERATION <<<

        /// <summary>
        /// Returns the account already held by this instance without calling the partner.
        /// </summary>
        public override DeliveryAppsPartnerAccount UserCodeAuthentication(DeliveryAppsPartnerAccount deliveryAppsPartnerAccount)
        {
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

        #endregion

        #region >>> CATALOG <<<

        /// <summary>
        /// Makes sure an assortment job exists, reloads each item's catalog record, builds the
        /// payload, uploads it and starts processing. The caller's items are changed in place,
        /// because each Item property is overwritten.
        /// </summary>
        public override void SyncItemToPartner(List<DeliveryAppsPartnerItem> items)
        {
            NonActive();

            // A missing stored id, or a job lookup that fails or returns null, creates a new job
            // and saves its id. The short-circuit means the lookup is never made with an empty id.
            // This step must run before the upload, because IntegrationJobPayLoadAPI builds its
            // path from _account.IntegrationId.
            if (string.IsNullOrEmpty(_account.IntegrationId) || !CheckExistIntegrationJob(_account.IntegrationId))
            {
                CreateIntegrationJob();
            }

            items.ForEach(item =>
            {
                // A new ItemBusiness is created for each item, and any Item already attached to
                // the partner item is replaced by the fresh record.
                item.Item = new ItemBusiness(installAttributes, logger).Get(item.ItemID);
            });

            var payLoadRequest = PayLoadFromPartnerItem(items);
            // The upload must finish before processing is requested on the same job id; both calls
            // throw through GetResponseAPI on error.
            IntegrationJobPayLoadAPI(payLoadRequest);
            IntegrationJobProcessAPI(_account.IntegrationId);

        }

        /// <summary>
        /// Builds one request for each eligible item, and each request holds exactly one product.
        /// The request title is the category name and mainShelf is the subcategory id. Ineligible
        /// items are left out, so the result can be shorter than the input or empty.
        /// </summary>
        private List<JamesDeliveryIntegrationJobPayLoadRequest> PayLoadFromPartnerItem(List<DeliveryAppsPartnerItem> items)
        {
            var payLoadRequest = new List<JamesDeliveryIntegrationJobPayLoadRequest>();

            foreach (var item in items)
            {
                // Items missing a category, a subcategory, a description or an image with both
                // InMain and InMarketplace false are skipped without notice.
                if (item.Item != null && item.Item.Category != null && item.Item.Subcategory != null && !string.IsNullOrEmpty(item.Item.Description) && item.Item.ItemImageList.Any(i => !i.InMain && !i.InMarketplace))
                {
                    // Stock sent is a percentage of current stock, cut toward zero by the int
                    // cast. Example: StockCurrent 50 and PercentageStock 20 give 50 × 0.20 = 10,
                    // and 7 at 50% gives 3.5, which becomes 3. A null or false IsActive, or a null
                    // percentage, gives 0.
                    int stock = item.IsActive != null && item.IsActive.Value ? (int)(item.Item.StockCurrent * ((decimal)(item.PercentageStock ?? 0) / 100)) : 0;

                    var request = new JamesDeliveryIntegrationJobPayLoadRequest();

                    request.title = item.Item.Category.Name;
                    request.mainShelf = (int)item.Item.Subcategory.SubcategoryID;
                    request.items = new List<JamesDeliveryIntegrationJobPayLoadItem>();

                    var integrationItem = new JamesDeliveryIntegrationJobPayLoadItem();
                    
                    integrationItem.product = item.ItemID;
                    integrationItem.shelfList = new List<JamesDeliveryIntegrationJobPayLoadShef>();
                    // Builds a two-level shelf tree. The category is the root with a null
                    // parentId, and the subcategory is its child, pointing back to the category
                    // id.
                    integrationItem.shelfList.Add(new JamesDeliveryIntegrationJobPayLoadShef() { id = (int)item.Item.Category.CategoryID, name = item.Item.Category.Name, active = true, parentId = null });
                    integrationItem.shelfList.Add(new JamesDeliveryIntegrationJobPayLoadShef() { id = (int)item.Item.Subcategory.SubcategoryID, name = item.Item.Subcategory.Name, active = true, parentId = (int)item.Item.Category.CategoryID });
                    // Value must be set: a null Value throws InvalidOperationException, which
                    // aborts the whole sync because PayLoadFromPartnerItem has no catch.
                    integrationItem.originalPrice = item.Value.Value;
                    integrationItem.currentPriceUnit1 = item.Value.Value;
                    // A negative StockCurrent would give negative stock, so it is clamped to 0.
                    integrationItem.stock = stock < 0 ? 0 : stock;
                    integrationItem.name = item.Item.Name;
                    integrationItem.shortDescription = item.Item.Description;

                    integrationItem.eans = new List<long>();

                    // Only a barcode that parses as a long is sent. An empty or non-numeric
                    // barcode leaves eans as an empty list.
                    if (long.TryParse(item.Item.BarCode, out var barcode))
                        integrationItem.eans.Add(barcode);


                    // Uses the same predicate as the eligibility filter above, so a matching image
                    // always exists here and image is never null.
                    var image = item.Item.ItemImageList.FirstOrDefault(i => !i.InMain && !i.InMarketplace);

                    integrationItem.mapOfImages = new List<JamesDeliveryIntegrationJobPayLoadImage>();
                    // This check always passes for items that got this far, since the filter
                    // already required at least one matching image.
                    if (item.Item.ItemImageList != null && item.Item.ItemImageList.Count > 0)
                    {
                        // The same image URL is sent for all three sizes; no resizing is done.
                        integrationItem.mapOfImages.Add(
                            new JamesDeliveryIntegrationJobPayLoadImage
                            {
                               SMALL=image.Image, //pequena
                               MEDIUM= image.Image,
                               BIG=image.Image

                            });
                    }

                    //propriedades no schema NÃO PREENCHIDO - James.
                    integrationItem.volume = null;
                    integrationItem.promotion_tag = null;
                    integrationItem.variableWeight = false;
                    integrationItem.lastUpdate = null;
                    integrationItem.netWeightUnit = null;
                    integrationItem.netWeight = null;
                    integrationItem.heightPacking = null;
                    integrationItem.widthPacking = null;
                    integrationItem.depthPacking = null;
                    integrationItem.conservationInformation = null;
                    integrationItem.dietProduct = false;
                    integrationItem.grossWeight = null;
                    integrationItem.lightProduct = false;
                    integrationItem.brand = null;

                    request.items.Add(integrationItem);
                    payLoadRequest.Add(request);
                }
            }

            return payLoadRequest;
        }
        /// <summary>
        /// Public entry point that also runs after every dispatch. It makes sure a stock job exists
        /// under IntegrationStockId, then uploads stock for every partner item in the cache, not
        /// just the items in an order, and starts processing.
        /// </summary>
        public void SyncStockPartnerFromRalsaZo()
        {
            NonActive();

            // Same check-or-create rule as the catalog sync, but it uses the separate stock job
            // id, so the two jobs never share a payload.
            if (string.IsNullOrEmpty(_account.IntegrationStockId) || !CheckExistIntegrationJob(_account.IntegrationStockId))
            {
                CreateIntegrationStockJob();
            }

            var payLoadStockRequest = StockFromItem();

            IntegrationJobPayLoadStockAPI(payLoadStockRequest);
            IntegrationJobProcessAPI(_account.IntegrationStockId);

        }

        /// <summary>
        /// Pairs the cached partner items with the current catalog, loaded with List(true), to work
        /// out the stock to send for each partner item.
        /// </summary>
        private List<JamesDeliveryIntegrationJobPayProductStockRequest> StockFromItem()
        {

            var items = new ItemBusiness(installAttributes, logger).List(true);
            var partnerItemList = new DeliveryAppsBusiness(installAttributes, logger).PartnerItemListFromCache(_account.Partner);

            // The projection sets Item on the cached partner entries themselves, and the ForEach
            // below depends on that. ToList forces the projection to run. The lookup is linear for
            // each partner item, so the cost grows with partner items × catalog size.
            var mapPartnerToItems = partnerItemList.Select(item =>
            {
                var matchedItem = items.FirstOrDefault(x => x.ItemID == item.ItemID);
                // A partner item with no matching catalog item keeps whatever Item it already had,
                // which can be null; in that case it is sent with stock 0.
                if (matchedItem != null)
                {
                    item.Item = matchedItem;
                }
                return item;
            }).ToList();
           
            var jamesDeliveryIntegrationJobPayProductStockRequest = new List<JamesDeliveryIntegrationJobPayProductStockRequest>();

            // Same percentage rule as the catalog payload. Example: StockCurrent 100 at 4% gives
            // 4. An item that is inactive, has null IsActive or has no Item gets 0.
            partnerItemList.ForEach(x =>
            {
               
                jamesDeliveryIntegrationJobPayProductStockRequest.Add(
                    new JamesDeliveryIntegrationJobPayProductStockRequest(
                        x.ItemID,
                        x.IsActive.HasValue &&  (bool)x.IsActive && x.Item != null ? (int)( x.Item.StockCurrent * ((decimal)(x.PercentageStock ?? 0) /100)) : 0)
                    ); //4% = 0.04
                    
            });
            return jamesDeliveryIntegrationJobPayProductStockRequest;

        }

        #endregion

        #region >>> ORDERS EVENT <<<

        /// <summary>
        /// Produces at most one event per call, because the SQS receive asks for a single message.
        /// The whole pre-order is serialized into OrderId, which is where GetDeliveryAppsOrder
        /// deserializes it from. When the queue is empty, an empty list is returned.
        /// </summary>
        public override List<DeliveryAppsOrderEvent> OrderEventList()
        {
            NonActive();
            // Makes a fresh login on every poll.
            Auth();

            var orderEventList = new List<DeliveryAppsOrderEvent>();

            var orders = OrderListAPI();
            if (orders != null)
            {
                string orderJson = JsonHelper.Serialize(orders);

                var deliveryAppsOrderEvent = new DeliveryAppsOrderEvent();

                // OrderId carries the full serialized pre-order rather than an id.
                deliveryAppsOrderEvent.OrderId = orderJson;
                deliveryAppsOrderEvent.Status = DeliveryAppsOrderStatusEnum.Preview;

                orderEventList.Add(deliveryAppsOrderEvent);

            }

            return orderEventList;
        }

        protected override T OrderGet<T>(string reference)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Rebuilds the order from the JSON that OrderEventList placed in OrderId, then adds the
        /// formatted address, the items and the payment. Any failure is logged and rethrown with
        /// the "Erro ao preparar pedido" prefix.
        /// </summary>
        public override DeliveryAppsOrder GetDeliveryAppsOrder(DeliveryAppsOrderEvent orderEvent)
        {
            try
            {
                #region Validations

                // A malformed payload, or a null dadosGerais, pagamento, cliente or endereco,
                // throws here or in the initializer below, and the catch block handles it.
                var order = JsonHelper.Deserialize<JamesDeliveryOrder>(orderEvent.OrderId);

                #endregion

                #region Set Order by entity

                // DeliveryFee adds the delivery and service fees; for example, 5.00 + 1.50 gives
                // 6.50. CustomerId comes from the current tick count, so the same customer gets a
                // different id on every call. The coordinates are left empty.
                var deliveryAppsOrder = new DeliveryAppsOrder
                {
                    EventExternalCode = order.dadosGerais.codPrePedido.ToString(),
                    PartnerID = PartnersEnum.JamesDelivery,
                    Status = DeliveryAppsOrderStatusEnum.Preview,
                    OrderExternalCode = $"{order.dadosGerais.codPrePedido}",
                    CreatedAt = installAttributes.GetNow(),
                    SubTotal = order.pagamento.subTotal,
                    Discount = 0.00M,
                    TotalOrder = order.pagamento.total,
                    DeliveryFee = order.pagamento.deliveryFee + order.pagamento.serviceFee, // calcular taxa de serviço
                    Message = order.dadosGerais.codPrePedido.ToString(),
                    PositionReference = order.dadosGerais.codPrePedido.ToString(),
                    DeliveryWay = DeliveryAppsDeliveryEnum.DELIVERY.From(_account.Partner, null),
                    Customer = new DeliveryAppsOrderCustomer { CustomerId = DateTime.Now.Ticks.ToString(), Name = order.cliente.nome, TaxPayerIdentificationNumber = order.cliente.cIdent, Phone = order.cliente.telefone },
                    DeliveryAddress = new DeliveryAppsOrderAddress { Country = "Brasil", State = order.cliente.endereco.UF, City = order.cliente.endereco.municipio, Neighborhood = order.cliente.endereco.bairro, StreetName = order.cliente.endereco.nomeLogradouro, StreetNumber = order.cliente.endereco.numLogradouro, Complement = order.cliente.endereco.complLogradouro, Reference = string.Empty, PostalCode = order.cliente.endereco.CEP, Coordinates = new DeliveryAddressCoordinates { Latitude = string.Empty, Longitude = string.Empty } }
                };

                // Has to run after DeliveryAddress is set, because it reads the address parts and
                // writes FormattedAddress back into it.
                ApplyFormatedAddress(deliveryAppsOrder);

                #endregion

                AddDeliveryAppsOrderItems(deliveryAppsOrder, order.lstProduto);

                AddDeliveryAppsOrderPayments(deliveryAppsOrder, order.pagamento, changeFor: 0.00M);

                ApplyDeliveryAppsOrderBenefits(deliveryAppsOrder, order.pagamento);

                return deliveryAppsOrder;
            }
            catch (Exception ex)
            {
                var errorMessage = $"Erro ao preparar pedido - [{ex.Message}]";
                logger.WriteError(ex, _logMessage, errorMessage, MethodBase.GetCurrentMethod());
                throw new Exception(errorMessage);
            }
        }

        /// <summary>
        /// Adds one order item for each partner product, with total = unit price × quantity; for
        /// example, 2.50 × 3 gives 7.50. The external code and barcode are filled only when cPLU
        /// matches a cached partner item for this account's partner. Otherwise they stay unset.
        /// </summary>
        private void AddDeliveryAppsOrderItems(DeliveryAppsOrder deliveryAppsOrder, List<JamesDeliveryProducts> items)
        {
            var partnerItemList = new DeliveryAppsBusiness(installAttributes, logger).PartnerItemListFromCache(PartnersEnum.JamesDelivery);

            items.ForEach(item =>
            {
                var deliveryAppsOrderItem = new DeliveryAppsOrderItem();

                deliveryAppsOrderItem.OrderItemId = item.cPLU.ToString();
                deliveryAppsOrderItem.OrderItemName = item.dProd;
                deliveryAppsOrderItem.OrderItemPrice = item.precoUnit;
                deliveryAppsOrderItem.OrderItemTotalPrice = item.precoUnit * item.qtde;
                deliveryAppsOrderItem.OrderItemQuantity = item.qtde;
                deliveryAppsOrderItem.IsMultiple = false;

                //--- atualiza o codigo do produto da entrega
                var product = partnerItemList.FirstOrDefault(pi => pi.ItemID == item.cPLU && pi.Partner == _account.Partner);
                if (product != null)
                {
                    deliveryAppsOrderItem.OrderItemExternalCode = product.ItemID.ToString();
                    deliveryAppsOrderItem.OrderItemBarCode = product.Item.BarCode;
                }

                deliveryAppsOrder.Items.Add(deliveryAppsOrderItem);
            });
        }

        /// <summary>
        /// Adds one payment for the full order total, with no change due, to the order's Payment
        /// list.
        /// </summary>
        private void AddDeliveryAppsOrderPayments(DeliveryAppsOrder deliveryAppsOrder, JamesDeliveryPayment payment, decimal changeFor)
        {
            List<DeliveryAppsPaymentType> paymentTypeList = null;

            var deliveryAppsOrderPayment = new DeliveryAppsOrderPayment();

            deliveryAppsOrderPayment.Name = "online";
            deliveryAppsOrderPayment.Value = payment.total;
            deliveryAppsOrderPayment.ChangeFor = 0.00M;
            deliveryAppsOrderPayment.PrePaid = false;
            deliveryAppsOrderPayment.Transaction = null;
            deliveryAppsOrderPayment.Issuer = null;
            deliveryAppsOrderPayment.AuthorizationCode = null;

            if (deliveryAppsOrderPayment.PrePaid.Equals("true"))
            {
                deliveryAppsOrderPayment.Code = _account.PaymentTypeID.ToString();
                deliveryAppsOrder.Payment.Add(deliveryAppsOrderPayment);
            }
            else
            {
                if (paymentTypeList == null)
                    paymentTypeList = new DeliveryAppsBusiness(installAttributes, logger).PaymentTypeList(PartnersEnum.JamesDelivery);

                // The first payment type configured for the partner decides the payment. Its id
                // becomes the code and its partner name, in upper case, replaces "online". When no
                // type is configured, the code falls back to "1" and the name stays "online".
                var deliveryPaymentType = paymentTypeList.FirstOrDefault();

                if (deliveryPaymentType == null)
                {
                    deliveryAppsOrderPayment.Code = "1";
                }
                else
                {
                    deliveryAppsOrderPayment.Code = deliveryPaymentType.PaymentTypeID.ToString();
                    deliveryAppsOrderPayment.Name = deliveryPaymentType.PartnerPaymentTypeName.ToUpper();
                }

                deliveryAppsOrderPayment.Code = deliveryPaymentType == null ? "1" : deliveryPaymentType.PaymentTypeID.ToString();

                deliveryAppsOrder.Payment.Add(deliveryAppsOrderPayment);
            }
        }

        private void ApplyDeliveryAppsOrderBenefits(DeliveryAppsOrder deliveryAppsOrder, JamesDeliveryPayment payment)
        {
        }

        /// <summary>
        /// Joins the non-empty address parts into one line. Example: "Rua A", "10", "Centro", "Sao
        /// Paulo", "SP", "01000-000" gives "Rua A, 10, Centro - Sao Paulo/SP - 01000-000". Empty
        /// parts are skipped along with their separators, and a null address leaves the order
        /// unchanged.
        /// </summary>
        private void ApplyFormatedAddress(DeliveryAppsOrder deliveryAppsOrder)
        {
            var formattedAddress = string.Empty;

            if (deliveryAppsOrder.DeliveryAddress == null)
                return;

            if (!string.IsNullOrEmpty(deliveryAppsOrder.DeliveryAddress.StreetName))
                formattedAddress += deliveryAppsOrder.DeliveryAddress.StreetName;

            if (!string.IsNullOrEmpty(deliveryAppsOrder.DeliveryAddress.StreetNumber))
            {
                if (!string.IsNullOrEmpty(formattedAddress))
                    formattedAddress += ", ";

                formattedAddress += deliveryAppsOrder.DeliveryAddress.StreetNumber;
            }

            if (!string.IsNullOrEmpty(deliveryAppsOrder.DeliveryAddress.Neighborhood))
            {
                if (!string.IsNullOrEmpty(formattedAddress))
                    formattedAddress += ", ";

                formattedAddress += deliveryAppsOrder.DeliveryAddress.Neighborhood;
            }

            if (!string.IsNullOrEmpty(deliveryAppsOrder.DeliveryAddress.City))
            {
                if (!string.IsNullOrEmpty(formattedAddress))
                    formattedAddress += " - ";

                formattedAddress += deliveryAppsOrder.DeliveryAddress.City;
            }

            if (!string.IsNullOrEmpty(deliveryAppsOrder.DeliveryAddress.State))
            {
                // The state is joined with "/" only when a city is present. Without a city it gets
                // " - ", or nothing if it is the first part, so "Centro" plus "SP" gives "Centro -
                // SP".
                if (!string.IsNullOrEmpty(deliveryAppsOrder.DeliveryAddress.City))
                    formattedAddress += "/";
                else if (!string.IsNullOrEmpty(formattedAddress))
                    formattedAddress += " - ";

                formattedAddress += deliveryAppsOrder.DeliveryAddress.State;
            }

            if (!string.IsNullOrEmpty(deliveryAppsOrder.DeliveryAddress.PostalCode))
            {
                if (!string.IsNullOrEmpty(formattedAddress))
                    formattedAddress += " - ";

                formattedAddress += deliveryAppsOrder.DeliveryAddress.PostalCode;
            }

            deliveryAppsOrder.DeliveryAddress.FormattedAddress = formattedAddress;
        }
        #endregion

        #region >>>> ORDER <<<<

        /// <summary>
        /// Order matters here. NonExistentProduct throws for unknown items and loads menu, which
        /// OrderConfirmation needs. A consumer cancellation found in the status queue wins over the
        /// requested status. Otherwise the method runs the action for the status and returns null.
        /// ReadyPickup and any status not listed do nothing.
        /// </summary>
        public override DeliveryAppsOrder OrderStatusUpdate(DeliveryAppsOrderStatus orderStatus)
        {
            NonExistentProduct(orderStatus);

            if (CheckOrderCanceled(orderStatus, out var order))
            {
                return order;
            }

            switch (orderStatus.Status)
            {
                //---- Accept Order
                case DeliveryAppsOrderStatusEnum.Confirmed: OrderConfirmation(orderStatus); break;

                //---- Reject Order 
                case DeliveryAppsOrderStatusEnum.Canceled:
                case DeliveryAppsOrderStatusEnum.RejectedByStore: OrderRejection(orderStatus); break;

                //---- Order Dispatched 
                case DeliveryAppsOrderStatusEnum.Dispatched: OrderDispatch(orderStatus); break;

                //---- Order Is Ready 
                case DeliveryAppsOrderStatusEnum.ReadyPickup:
                    break;

            }

            return null;
        }

        /// <summary>
        /// Drains the status queue into the cached list, then looks for an unsuccessful entry with
        /// the same pre-order id and the same partner token. If one is found, the order is moved to
        /// ConsumerCanceled through the base DeliveryAppsOrderStatus method and returned.
        /// </summary>
        private bool CheckOrderCanceled(DeliveryAppsOrderStatus orderStatus, out DeliveryAppsOrder order)
        {
            var orderCancelList = OrderStatusList();

            // Both comparisons ignore case using the current culture. An entry whose isSucess is
            // true never counts as a cancellation.
            if (orderCancelList != null && orderCancelList.Count > 0 && orderCancelList.Any(x => x.pre_order_id.Equals(orderStatus.OrderExternalCode, StringComparison.CurrentCultureIgnoreCase) && x.token_partner.Equals(_account.TokenPartner, StringComparison.CurrentCultureIgnoreCase) && !x.isSucess))
            {
                order = DeliveryAppsOrderStatus(orderStatus.OrderExternalCode, DeliveryAppsOrderStatusEnum.ConsumerCanceled);
                return true;
            }
            else
            {
                order = null;
                return false;
            }

        }

        /// <summary>
        /// Checks every order item against the partner's cached menu and throws on the first one
        /// that is missing. A null status or an empty item list skips the check and leaves menu
        /// untouched.
        /// </summary>
        private void NonExistentProduct(DeliveryAppsOrderStatus orderStatus)
        {
            if (orderStatus == null)
                return;

            if (orderStatus.Items == null || orderStatus.Items.Count == 0)
                return;

            // The menu is reloaded on every call and kept in the field, so OrderConfirmation sees
            // the same list.
            menu = new DeliveryAppsBusiness(installAttributes, logger).PartnerItemListFromCache(_account.Partner);

            foreach (var item in orderStatus.Items)
            {
                // OrderItemId must be numeric: int.Parse throws FormatException for anything else,
                // and that exception reaches the caller unwrapped.
                if (!menu.Any(x => x.ItemID == int.Parse(item.OrderItemId)))
                {
                    throw new Exception($"Item {item.OrderItemName} informado não existe no James!");
                }
            }
        }

        protected override void OrderAcknowledgment(DeliveryAppsOrderStatus status)
        {
        }

        protected override void OrderIntegration(DeliveryAppsOrderStatus status)
        {
        }

        /// <summary>
        /// Sends the pre-order and its items to the check_payment endpoint. The call succeeds only
        /// if the response lists this pre-order id. Its payment totals then fill an order object,
        /// and any failure is logged and rethrown with the "Erro ao confirmar pedido" prefix.
        /// </summary>
        protected override void OrderConfirmation(DeliveryAppsOrderStatus status)
        {
            NonActive();

            try
            {
                var request = new JamesDeliveryAuthorizer();

                request.tokenPartner = _account.TokenPartner;
                request.orders = new List<JamesDeliveryAuthorizerOrder>();

                var order = new JamesDeliveryAuthorizerOrder();

                order.codPrePedido = status.OrderExternalCode;
                order.valorTotal = status.TotalValue;
                order.lstItem = new List<JamesDeliveryAuthorizerItems>();

                status?.Items?.ForEach(item =>
                {
                    // The unit price comes from the cached menu's Value, not from the status item.
                    // NonExistentProduct has already checked that each id is in menu, so this
                    // lookup is expected to find a match.
                    order.lstItem.Add(new JamesDeliveryAuthorizerItems { cProd = item.OrderItemId, descr = string.Empty, precoUnit = menu.FirstOrDefault(x => x.ItemID.ToString().Equals(item.OrderItemId, StringComparison.CurrentCultureIgnoreCase)).Value.Value, qtde = item.OrderItemQuantity });
                });

                request.orders.Add(order);

                var response = OrderAuthorizerAPI(request);

                // A null response, an empty order list or a missing pre-order id throws an
                // Exception with the default message. The catch block below wraps it.
                if (response == null || response.orders == null || response.orders.Count == 0 || !response.orders.Any(x => x.pre_order_id.Equals(status.OrderExternalCode, StringComparison.CurrentCultureIgnoreCase)))
                {
                    throw new Exception();
                }




                // The pre-order is known to be present here, so FirstOrDefault returns a match.
                var payment = response.orders.FirstOrDefault(x => x.pre_order_id.Equals(status.OrderExternalCode, StringComparison.CurrentCultureIgnoreCase)).payment;

                #region Order By Entity
                var orderResponse = new DeliveryAppsOrder
                {
                    EventExternalCode = status.OrderExternalCode,
                    PartnerID = PartnersEnum.JamesDelivery,
                    Status = DeliveryAppsOrderStatusEnum.Confirmed,
                    OrderExternalCode = status.OrderExternalCode,
                    Message = status.OrderExternalCode,
                    PositionReference = status.OrderExternalCode,
                    SubTotal = payment.sub_total, // Total de Produtos
                    Discount = 0.00M, // Desconto
                    TotalOrder = payment.total, // Total do Pedido
                    DeliveryFee = payment.delivery_fee + payment.service_fee, // Taxa
                    Customer = new DeliveryAppsOrderCustomer { CustomerId = DateTime.Now.Ticks.ToString(), Name = string.Empty, TaxPayerIdentificationNumber = string.Empty, Phone = string.Empty },
                    DeliveryAddress = new DeliveryAppsOrderAddress { Country = "Brasil", State = string.Empty, City = string.Empty, Neighborhood = string.Empty, StreetName = string.Empty, StreetNumber = string.Empty, Complement = string.Empty, Reference = string.Empty, PostalCode = string.Empty, Coordinates = new DeliveryAddressCoordinates { Latitude = string.Empty, Longitude = string.Empty } },
                    Items = new List<DeliveryAppsOrderItem>(),
                    Payment = new List<DeliveryAppsOrderPayment>
                    {
                        new DeliveryAppsOrderPayment
                        {
                            Name = "online",
                            Value = payment.total,
                            ChangeFor = 0.00M,
                            PrePaid = true,
                            Transaction = null,
                            Issuer = null,
                            AuthorizationCode = null,
                            Code = _account.PaymentTypeID.ToString()
                        }
                    }
                };

                #endregion

                #region Adiciona os itens
                order.lstItem.ForEach(item =>
                {
                    orderResponse.Items.Add(new DeliveryAppsOrderItem
                    {
                        OrderItemId = item.cProd,
                        OrderItemExternalCode = item.cProd,
                        OrderItemQuantity = item.qtde,
                        OrderItemPrice = item.precoUnit,
                        OrderItemTotalPrice = item.qtde * item.precoUnit,
                    });
                });

                #endregion
             
            }
            catch (Exception ex)
            {
                var errorMessage = $"Erro ao confirmar pedido - [{ex.Message}]";
                logger.WriteError(ex, _logMessage, errorMessage, MethodBase.GetCurrentMethod());
                throw new Exception(errorMessage);
            }
        }

        /// <summary>
        /// Posts a rejection to the finish queue with situacao 2. nSeqOpVenda is "-1" when no event
        /// code is present. MerchantId must parse as an int, or the call fails before anything is
        /// sent.
        /// </summary>
        protected override void OrderRejection(DeliveryAppsOrderStatus status)
        {
            NonActive();

            try
            {
                var request = new JamesDeliveryOrderConfirmation();

                request.codLoja = int.Parse(_account.MerchantId); //inteiro/int(10)
                request.tokenPartner = _account.TokenPartner; //Token SHA-1 do parceiro delivery. 
                request.codPrePedido = status.OrderExternalCode; // codPrePedido retornado no critério pedido.
                request.situacao = 2; // loja recusou pedido.
                request.nSeqOpVenda = string.IsNullOrEmpty(status.EventExternalCode) ? "-1" : status.EventExternalCode;

                OrderConfirmationAPI(request);
            }
            catch (Exception ex)
            {
                var errorMessage = $"Erro ao confirmar pedido - [{ex.Message}]";
                logger.WriteError(ex, _logMessage, errorMessage, MethodBase.GetCurrentMethod());
                throw new Exception(errorMessage);
            }
        }

        /// <summary>
        /// Posts situacao 0 to the finish queue, then pushes fresh stock for every partner item. A
        /// stock failure is only logged, so the dispatch still counts as successful. A queue
        /// failure is logged and rethrown.
        /// </summary>
        protected override void OrderDispatch(DeliveryAppsOrderStatus orderStatus)
        {
            NonActive();

            try
            {
                var request = new JamesDeliveryOrderConfirmation();

                request.codLoja = int.Parse(_account.MerchantId);
                request.tokenPartner = _account.TokenPartner;
                request.codPrePedido = orderStatus.OrderExternalCode;
                request.situacao = 0;
                request.nSeqOpVenda = string.IsNullOrEmpty(orderStatus.EventExternalCode) ? "-1" : orderStatus.EventExternalCode;

                OrderConfirmationAPI(request);

                try
                {
                    // The stock sync runs only after the queue send succeeded, because
                    // OrderConfirmationAPI throws on a non-OK response.
                    SyncStockPartnerFromRalsaZo();
                }
                catch (Exception ex)
                {
                    var errorMessage = $"Erro ao atualizar estoque no James - [{ex.Message}]";
                    logger.WriteError(ex, _logMessage, errorMessage, MethodBase.GetCurrentMethod());
                }
               
            }
            catch (Exception ex)
            {
                var errorMessage = $"Erro ao confirmar pedido - [{ex.Message}]";
                logger.WriteError(ex, _logMessage, errorMessage, MethodBase.GetCurrentMethod());
                throw new Exception(errorMessage);
            }
        }

        protected override void OrderReadyPickup(DeliveryAppsOrderStatus status)
        {
            throw new NotImplementedException();
        }

        protected override void OrderConcluded(DeliveryAppsOrderStatus status)
        {
        }

        protected override void OrderCancellationRequest(DeliveryAppsOrderStatus status)
        {
            throw new NotImplementedException();
        }

        protected override void OrderConsumerCancellationAccepted(DeliveryAppsOrderStatus status)
        {
            throw new NotImplementedException();
        }

        protected override void OrderConsumerCancellationDenied(DeliveryAppsOrderStatus status)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region >>>> DELIVERY - Not available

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

        #endregion

        #region >>> API - PRIVATE <<<

        /// <summary>
        /// Verifica se existe a integração criada no James
        /// </summary>
        /// <param name="integrationId"></param>
        /// <returns></returns>
        private bool CheckExistIntegrationJob(string integrationId)
        {
            // Any exception, such as an auth, network or not-found error, is read as "job
            // missing", which leads the caller to create a new job.
            try
            {
                //Aqui espera retornar o erro do SendRequest
                var result = IntegrationJobGetAPI(integrationId);

                return result != null;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Creates an upsert job of type "assortment" and persists its id, so later catalog syncs
        /// reuse it until a lookup fails.
        /// </summary>
        private void CreateIntegrationJob()
        {
            JamesDeliveryIntegrationJobCreateRequest request = new JamesDeliveryIntegrationJobCreateRequest();
            request.action = "upsert";
            request.type = "assortment";

            var response = IntegrationJobCreateAPI(request);

            _account.IntegrationId = response._id;

            ConfigSaveOnly();
        }

        /// <summary>
        /// Same as CreateIntegrationJob, but the job type is "stock" and the id is saved in
        /// IntegrationStockId.
        /// </summary>
        private void CreateIntegrationStockJob()
        {
            JamesDeliveryIntegrationJobCreateRequest request = new JamesDeliveryIntegrationJobCreateRequest();
            request.action = "upsert";
            request.type = "stock";

            var response = IntegrationJobCreateAPI(request);

            _account.IntegrationStockId = response._id;

            ConfigSaveOnly();
        }


        /// <summary>
        /// Loads the cached status list, keyed by client id and partner token, and drains the
        /// status queue one message at a time until a receive comes back empty. Each message is
        /// appended, and the list is written back with a 360-minute (6-hour) expiry. Entries are
        /// only ever added, so the list keeps growing as long as it is refreshed within the expiry.
        /// </summary>
        private List<JamesDeliveryOrderStatus> OrderStatusList()
        {
            var cacheName = $"{installAttributes.ClientId}-{_account.TokenPartner}";

            //Recupera a fila que o sistema vai utilizar (situation)
            JamesDeliveryOrderStatus item = null;
            var orderList = RedisHelper.GetCache<List<JamesDeliveryOrderStatus>>(logger, cacheName);

            // The loop always calls the queue at least once and stops at the first empty receive.
            // With short polling, SQS can return no message even while some remain, so a message
            // can be left for the next call.
            do
            {
                //sistema pega item fila candidato e se andar bem 
                item = OrderStatusAPI();

                if (orderList == null)
                    orderList = new List<JamesDeliveryOrderStatus>();

                if (item != null)
                {
                    orderList.Add(item);
                }
            } while (item != null);

            //redis/fila dinâmica (situation) atualizada
            RedisHelper.SetCache(logger, cacheName, orderList, TimeSpan.FromMinutes(360));

            return orderList;
        }



        /// <summary>
        /// Builds a new client for every call. skipAuth leaves out the bearer token, and skipType
        /// leaves out the JSON content type and the partnertoken and storeid headers.
        /// </summary>
        protected override RestClient GetApiClient(bool skipType = false, bool skipAuth = false, bool Authentication = false)
        {
            var cli = new RestClient(_apiUrl);
            if (!skipAuth)
                cli.AddDefaultHeader("Authorization", $"Bearer {_account.Token}");

            if (!skipType)
            {
                cli.AddDefaultHeader("Content-Type", "application/json");
                cli.AddDefaultHeader("partnertoken", _account.TokenPartner);
                cli.AddDefaultHeader("storeid", _account.MerchantId);
            }

            return cli;
        }


        //---- Login
        private JamesDeliveryAuth AuthApi()
        {
            // The response is read as the same type as the request, and only its token field is
            // used by Auth.
            var request = new JamesDeliveryAuth() { user = _account.Username, password = _account.Password, type = 1 };
            return GetResponseAPI<JamesDeliveryAuth, JamesDeliveryAuth>("api/login", Method.Post, request, "Erro na autenticação");
        }

        //---- POST /api/integration.
        private JamesDeliveryIntegrationJobCreateResponse IntegrationJobCreateAPI(JamesDeliveryIntegrationJobCreateRequest request)
        {
            return GetResponseAPI<JamesDeliveryIntegrationJobCreateResponse, JamesDeliveryIntegrationJobCreateRequest>("api/retail/integration", Method.Post, request, "Erro na criação do integration_job");
        }

        //---- GET /api/integration/{_id}. 
        private JamesDeliveryIntegrationJobCreateResponse IntegrationJobGetAPI(string integrationId)
        {
            return GetResponseAPI<JamesDeliveryIntegrationJobCreateResponse, string>($"api/retail/integration/{integrationId}", Method.Get, null, "Erro para obter o integration_job");
        }

        //---- PUT /api/integration/{_id}/payload.
        private JamesDeliveryIntegrationJobPayLoadResponse IntegrationJobPayLoadAPI(List<JamesDeliveryIntegrationJobPayLoadRequest> request)
        {
            return GetResponseAPI<JamesDeliveryIntegrationJobPayLoadResponse, List<JamesDeliveryIntegrationJobPayLoadRequest>>($"api/retail/integration/{_account.IntegrationId}/payload", Method.Put, request, "Erro enviar menu ao integration_job_payload");
        }


        private bool IntegrationJobPayLoadStockAPI(List<JamesDeliveryIntegrationJobPayProductStockRequest> request)
        {
            // Same upload as the catalog payload, but it targets the stock job id.
            return GetResponseAPI<bool, List<JamesDeliveryIntegrationJobPayProductStockRequest>>($"api/retail/integration/{_account.IntegrationStockId}/payload", Method.Put, request, "Erro enviar menu ao integration_job_payload");
        }


        //---- PUT /api/integration/{integration.id}/process.
        private bool IntegrationJobProcessAPI(string integrationId)
        {
            // Takes the job id as a parameter, so the same call starts processing for both the
            // assortment job and the stock job.
            return GetResponseAPI<bool, string>($"api/retail/integration/{integrationId}/process", Method.Put, null, "Erro no processamento do integration_job_payload_process");
        }

        //---- DELETE /api/integration/{_id}.
        private bool IntegrationJobDeleteAPI()
        {
            return GetResponseAPI<bool, string>($"api/retail/integration/{_account.IntegrationId}", Method.Delete, null, "Erro ao deletar integration_job");
        }

#pragma warning disable 0612
#pragma warning disable 0618

        //---- Fila SQS de criação de pré-pedidos, busca o pedido
        private JamesDeliveryOrder OrderListAPI()
        {
            // The client is built from the account's own AWS keys in the USEast1 region and asks
            // for one message at a time.
            var sqsClient = new Amazon.SQS.AmazonSQSClient(_account.AwsAccessKeyId, _account.AwsSecretAccessKey, Amazon.RegionEndpoint.USEast1);
            var queueUrl = _awsSqsCreate;
            var receiveMessageRequest = new Amazon.SQS.Model.ReceiveMessageRequest
            {
                QueueUrl = queueUrl,
                MaxNumberOfMessages = 1,
                AttributeNames = new List<string> { "All" }
            };

            // Blocks on the async call with .Result, so an SQS failure reaches the caller wrapped
            // in an AggregateException.
            var receiveMessageResponse = sqsClient.ReceiveMessageAsync(receiveMessageRequest).Result;
            if (receiveMessageResponse.HttpStatusCode != System.Net.HttpStatusCode.OK)
            {
                throw new Exception($"James Delivery - Erro ao busca pedido");
            }
            else
            {
                JamesDeliveryOrder pedido = null;

                if (receiveMessageResponse.Messages != null && receiveMessageResponse.Messages.Count > 0)
                {
                    // The message is deleted right after it is deserialized, before the caller
                    // processes the order. If later processing fails, SQS will not deliver the
                    // message again.
                    pedido = JsonHelper.Deserialize<JamesDeliveryOrder>(receiveMessageResponse.Messages[0].Body);

                    //---- Marca como lida e apague da fila
                    var deleteMessageRequest = new Amazon.SQS.Model.DeleteMessageRequest
                    {
                        QueueUrl = queueUrl,
                        ReceiptHandle = receiveMessageResponse.Messages[0].ReceiptHandle
                    };

                    var deleteMessageResponse = sqsClient.DeleteMessageAsync(deleteMessageRequest).Result;
                }

                return pedido;
            }
        }

        //---- PUT /apigpa/v1/stores/{store_id}/check_payment, busca confirmação do pedido
        private JamesDeliveryAuthorizerResponse OrderAuthorizerAPI(JamesDeliveryAuthorizer request)
        {
            // Retries on 401 while attempt is 3 or less, calling Auth before each retry and
            // forcing it when attempt is 2. Trace: attempts 0, 1, 2 and 3 re-authenticate, and a
            // fifth 401 arrives with attempt at 4 and throws. That allows at most five requests.
            // Any other failed status throws on the first try.
            var attempt = 0;
            while (true)
            {
                var client = new RestClient(_apiAuthorizationUrl);
                client.AddDefaultHeader("Content-Type", "application/json");
                client.AddDefaultHeader("Authorization", $"Bearer {_account.TokenPartner}");

                var _request = new RestRequest($"apigpa/v1/stores/{_account.MerchantId}/check_payment", Method.Put);

                if (request != null)
                    _request.AddJsonBody(request, "application/json");

                var response = client.Execute(_request);

                if (!response.IsSuccessful && response.StatusCode == HttpStatusCode.Unauthorized && attempt <= 3)
                {
                    Auth(forced: attempt == 2);
                    attempt++;
                    continue;
                }

                if (!response.IsSuccessful)
                {
                    var errorMessage = $"JamesDelivery - Erro na autorização do pedido - [{response.StatusCode} - {response.Content}]";
                    logger.WriteError(response.ErrorException, errorMessage, response.StatusDescription, MethodBase.GetCurrentMethod());
                    throw new Exception(errorMessage);

                }

                // A successful response body is deserialized without further checks, and
                // OrderConfirmation validates what it contains.
                return JsonHelper.Deserialize<JamesDeliveryAuthorizerResponse>(response.Content);
            }
        }

        //---- Fila SQS de finalização de pré-pedidos, confirmação do pedido
        private void OrderConfirmationAPI(JamesDeliveryOrderConfirmation request)
        {
            // Unlike the two receive queues, this client uses AWS keys from configuration instead
            // of the account's keys.
            var sqsClient = new Amazon.SQS.AmazonSQSClient(Configuration.GetString("DeliveryApp:James:AwsAccesKey"), Configuration.GetString("DeliveryApp:James:AwsSecretKey"), Amazon.RegionEndpoint.USEast1);
            var jsonObject = JsonHelper.Serialize(request);
            var queueUrl = _awsSqsFinish;
            // All messages for a partner share one message group, so SQS delivers them in the
            // order they were sent.
            var emitirRequest = new Amazon.SQS.Model.SendMessageRequest
            {
                QueueUrl = queueUrl,
                MessageBody = jsonObject,
                MessageGroupId = request.tokenPartner, // Need the Request group ID to the paratner
                MessageDeduplicationId = request.tokenPartner // Need the Request Deduplication ID to the paratner
            };

            var emitirResponse = sqsClient.SendMessageAsync(emitirRequest).Result;
            // A non-OK send throws with a fixed message, and the calling order method wraps it
            // with its own prefix.
            if (emitirResponse.HttpStatusCode != System.Net.HttpStatusCode.OK)
            {
                throw new Exception($"James Delivery - Erro ao confirmar o pedido");
            }
        }

        //---- Fila SQS de status, busca o status das preordens canceladas
        private JamesDeliveryOrderStatus OrderStatusAPI()
        {
            // Same single-message receive-and-delete pattern as OrderListAPI, but it reads the
            // status queue. It returns null when the queue gives no message, which is what ends
            // the loop in OrderStatusList.
            var sqsClient = new Amazon.SQS.AmazonSQSClient(_account.AwsAccessKeyId, _account.AwsSecretAccessKey, Amazon.RegionEndpoint.USEast1);
            var queueUrl = _awsSqsStatus;
            var receiveMessageRequest = new Amazon.SQS.Model.ReceiveMessageRequest
            {
                QueueUrl = queueUrl,
                MaxNumberOfMessages = 1,
                AttributeNames = new List<string> { "All" }
            };

            var receiveMessageResponse = sqsClient.ReceiveMessageAsync(receiveMessageRequest).Result;
            if (receiveMessageResponse.HttpStatusCode != System.Net.HttpStatusCode.OK)
            {
                throw new Exception($"James Delivery - Erro ao busca pedido");
            }
            else
            {
                JamesDeliveryOrderStatus pedido = null;

                if (receiveMessageResponse.Messages != null && receiveMessageResponse.Messages.Count > 0)
                {
                    // The message is deleted as soon as it is read. From then on it survives only
                    // in the Redis list that OrderStatusList keeps.
                    pedido = JsonHelper.Deserialize<JamesDeliveryOrderStatus>(receiveMessageResponse.Messages[0].Body);

                    //---- Marca como lida e apague da fila
                    var deleteMessageRequest = new Amazon.SQS.Model.DeleteMessageRequest
                    {
                        QueueUrl = queueUrl,
                        ReceiptHandle = receiveMessageResponse.Messages[0].ReceiptHandle
                    };

                    var deleteMessageResponse = sqsClient.DeleteMessageAsync(deleteMessageRequest).Result;
                }

                return pedido;
            }
        }
#pragma warning restore 0618
#pragma warning restore 0612
        #endregion
    }
}
