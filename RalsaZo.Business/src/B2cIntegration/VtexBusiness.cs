/*
 * Connects the ERP to the Vtex commerce platform. It pushes local products to Vtex as seller
 * suggestions and change notifications, and imports Vtex order JSON into a local sale order with
 * client, addresses, items and installments. It answers fulfillment simulations with carrier and
 * pickup options, and reports billing, invoices, delivery tracking and cancellations back to Vtex.
 * Every outbound call goes through GetResponseAPI, which builds a RestSharp client with the app
 * key and token headers for one of two base hosts and throws on any non-success status. Order
 * import depends on lookup lists that SaleOrderListFromECommerceAndPrepare loads before
 * ParseSaleOrderPrepare runs.
 */
using RalsaZo.Business.Catalog;
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Fiscal;
using RalsaZo.Business.Financial;
using RalsaZo.Business.Location;
using RalsaZo.Business.Person;
using RalsaZo.Business.Sale;
using RalsaZo.DataAccess;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Extensions;
using RalsaZo.Library;
using RalsaZo.Library.Extensions;
using RalsaZo.Library.Models;
using RalsaZo.Models.B2cIntegration;
using RalsaZo.Models.B2cIntegration.Vtex;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Ecommerce;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Location;
using RalsaZo.Models.Person;
using RalsaZo.Models.Queue;
using static RalsaZo.Models.ResponseInvoiceIssuer;
using RalsaZo.Models.Sale;
using RalsaZo.Models.Stock;
using RalsaZo.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Text.RegularExpressions;
using Item = RalsaZo.Models.Catalog.Item;
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;
using Category = RalsaZo.Models.Sync.Category;
using CompanyAddress = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress;

namespace RalsaZo.Business.B2cIntegration
{
    /// <summary>
    /// Classe de negócio para B2cIntegration com a plataforma Vtex
    /// Implementação para consumir API da Vtex.
    /// </summary>
    public class VtexBusiness : PlatformBusiness
    {
        #region Entity

        /// <summary>
        /// Tag that GeneratorGuid packs into the receipt Guid. Bill, invoice and cancel receipts
        /// for the same integration order therefore differ only in this field.
        /// </summary>
        private enum GeneratorGuidType
        {
            BILL = 1,
            INVOICE = 2,
            CANCEL = 3
        }

        /// <summary>
        /// Selects the base host in GetUrl. COMMON is the account host built from the account name
        /// and environment. VTex is the shared API host with the account name as the first path
        /// segment; the pricing and suggestion calls use it.
        /// </summary>
        private enum VtexUrl
        {
            COMMON=0,
            VTex=1
        }

        #endregion

        #region Members

        private readonly InstallAttributes _installAttributes;
        private readonly B2cConfiguration _b2cConfiguration;
        private readonly B2cIntegrationBusiness _b2cIntegrationBusiness;
        private readonly B2cConfigurationDataAccess _b2cConfigurationDataAccess;
        private readonly LocationBusiness _locationBusiness;
        private ClientBusiness _clientBusiness;
        private ItemBusiness _itemBusiness;
        private SaleOrderBusiness _saleOrderBusiness;
        private readonly ILogger _logger;
        /// <summary>
        /// Store settings parsed from the configuration JSON. When the constructor gets no
        /// configuration this is null, and so is sellerID.
        /// </summary>
        private readonly VtexB2cConfiguration _vtexApiConfig;
        /// <summary>
        /// Platform record that supplies the credentials and host parts copied into the string
        /// fields below. It is loaded only when a configuration is given; otherwise those fields
        /// stay null.
        /// </summary>
        private readonly B2cPlatform vtexApiPlataform;

        /// <summary>
        /// accountUrl and environmentUrl are joined into the host by GetUrl. appKey and appSecret
        /// become the Vtex auth headers of every request built by GetApiClient.
        /// </summary>
        private readonly string accountUrl;
        private readonly string environmentUrl;
        private readonly string sellerID;
        private readonly string appKey;
        private readonly string appSecret;
        /// <summary>
        /// Level-1 category tree that SendSuggestionProduct fetches on demand and then reuses for
        /// later items on the same instance. It is refetched only while it is null or empty.
        /// </summary>
        private List<VtexCategory> cacheCategoryList;
        /// <summary>
        /// Lookup lists for order import. SaleOrderListFromECommerceAndPrepare fills them right
        /// before ParseSaleOrderPrepare runs. ParseItemPrepare and ParsePaymentPrepare read them
        /// directly, so they must be loaded before any order is parsed.
        /// </summary>
        List<ItemUnit> _itemUnitList;
        List<B2cItem> _b2cItemList;
        List<B2cItemGrid> _b2cItemGridList;
        List<PaymentCondition> _lstPaymentCondition;

        #endregion

        #region Constructor
        /// <summary>
        /// Construtor para instanciar a classe de negócio para B2cIntegration com a plataforma Vtex
        /// </summary>
        /// <params name="installAttributes">Attributos da instalação</params>
        /// <params name="logger">Logger do sistema</params>
        /// <params name="b2cConfiguration">Configuração do B2c</params>
        public VtexBusiness(InstallAttributes installAttributes, ILogger logger, B2cConfiguration b2cConfiguration)
        {
            _installAttributes = installAttributes;
            _logger = logger;
            _b2cConfiguration = b2cConfiguration;
            _b2cConfigurationDataAccess = new B2cConfigurationDataAccess(_installAttributes, _logger);
            _b2cIntegrationBusiness = new B2cIntegrationBusiness(installAttributes, logger, _b2cConfiguration, this);
            _locationBusiness = new LocationBusiness(installAttributes, logger);
            _clientBusiness = new ClientBusiness(_installAttributes, _logger);
            _itemBusiness = new ItemBusiness(_installAttributes, _logger);
            _saleOrderBusiness = new SaleOrderBusiness(_installAttributes, _logger);
            // A null configuration leaves the store settings null, the platform record unloaded,
            // and every credential, host part and seller id null.
            _vtexApiConfig = b2cConfiguration == null ? null : JsonHelper.Deserialize<VtexB2cConfiguration>(_b2cConfiguration.JsonObject);

            if (_b2cConfiguration!=null)
                vtexApiPlataform = _b2cConfigurationDataAccess.PlatformGet(_b2cConfiguration);

            this.appKey = vtexApiPlataform?.AppKey;
            this.appSecret = vtexApiPlataform?.AppSecret;
            this.accountUrl = vtexApiPlataform?.AccountName;
            this.environmentUrl = vtexApiPlataform?.Environment;
            this.sellerID = _vtexApiConfig?.SellerID;
        }
        #endregion

        #region Private Methods

        #region Methods Internal [Category]

        /// <summary>
        /// Método privado para obter várias categorias de um lote por meio da Api de categoria do Vtex.
        /// </summary>
        private List<B2cCategory> CategoryList()
        {
            // Fetches the category tree down to level 1 and converts each node, children included,
            // into B2cCategory. A null or empty API result yields an empty list.
            List<VtexCategory> vtexCategoryList = ListCategoryApi(1);

            return ParseFromCategory(vtexCategoryList);
        }

        #endregion

        #region Methods Internal [Product]

        /// <summary>
        /// Método privado para enviar um produto por meio da Api de produto do Vtex.
        /// </summary>
        private void SendProduct(int productId)
        {
            ItemBusiness itemBusiness = new ItemBusiness(_installAttributes, _logger);

            Item item = itemBusiness.Get(productId);

            // Creates the product on Vtex from the local item. It then saves a local B2cItem keyed
            // by the returned Vtex product id, unless a mapping with that id already exists, so a
            // repeated send does not add a second mapping.
            VtexProduct vtexProduct = ParseItem(item);
            VtexProduct vtexProductResponse = InsertProductApi(vtexProduct);

            List<B2cItem> itemList = _b2cIntegrationBusiness.B2cItemList();
            List<ItemUnit> itemUnitList = new ItemUnitBusiness(_installAttributes, _logger).List();

            B2cItem b2cItem = null;
            b2cItem = itemList.Where(aa => aa.B2cItemRefId == vtexProductResponse.Id.ToString()).FirstOrDefault();

            if (b2cItem == null)
            {
                b2cItem = new B2cItem()
                {
                    HasGrid = false,
                    ItemB2cBarCode = vtexProductResponse.Id.ToString(),
                    ItemB2cName = item.Name,
                    B2cItemRefId = vtexProductResponse.Id.ToString(),
                    ItemB2cCurrentStock = 0,
                    Item = item
                };

                _b2cIntegrationBusiness.ItemSave(b2cItem);
            }
        }

        /// <summary>
        /// Método privado para adicionar na lista de sugestoes da Seller da Vtex
        /// </summary>
        /// <param name="b2cItem"></param>
        /// <returns></returns>
        private bool SendSuggestionProduct(B2cItem b2cItem, out string request)
        {
            // Tries the short path first: a change notification for a SKU that Vtex already knows.
            // GetResponseAPI throws on any non-success status, so a SKU that Vtex rejects lands in
            // the empty catch, and the method falls through to sending a full suggestion.
            try
            {
                if (ChangeNotificationAPI(this.sellerID, b2cItem.ItemID.ToString()))
                {
                    request = null;
                    return true;
                }
            }
            catch { }

            // The category tree is needed to build the suggestion's category path. It is loaded
            // once and cached across items sent through this instance.
            if (cacheCategoryList == null || cacheCategoryList.Count == 0)
            {
                cacheCategoryList = ListCategoryApi(1);
            }

            var vtexSellerProduct = ParseSuggestion(b2cItem, cacheCategoryList);
            // This text goes only into the integration log returned to the caller. GetResponseAPI
            // serializes the same object again, with its own settings, for the actual body.
            request = JsonHelper.Serialize(vtexSellerProduct, false, false, false);

            // Returns true whenever it returns at all, because SendSKUSuggestionAPI throws on
            // failure instead of returning false.
            return SendSKUSuggestionAPI(this.sellerID, b2cItem.ItemID.ToString(), vtexSellerProduct);
        }

        /// <summary>
        /// Método privado para obter a lista de sugestoes da Seller da Vtex
        /// </summary>
        /// <param name="b2CItems">Lista de itens</param>
        /// <returns>Lista de itens prenchidos com a sugestão da Vtex</returns>
        private List<B2cItem> GetSuggestionPrepareItem(List<B2cItem> b2CItems)
        {
            // Null input comes back unchanged. Otherwise every item is updated in place and the
            // same list instance is returned.
            if (b2CItems == null)
                return b2CItems;

            // Loads all of the seller's suggestions across pages in one go. Each item is then
            // matched by its B2cItemRefId against the suggestion ItemId.
            var seller = ListSKUSuggestionAPI(this.sellerID);

            if (seller == null || seller.Data == null)
                return b2CItems;

            foreach (var item in b2CItems)
            {
                var vtexSuggestion = seller.Data.FirstOrDefault(d => d.ItemId == item.B2cItemRefId);
                if (vtexSuggestion == null)
                {
                    // An item with no suggestion on Vtex is marked as awaiting send. Its previous
                    // message is left untouched.
                    item.ItemStatus = ItemStatus.AwaitingSendVtex;
                    continue;
                }

                // The Vtex status text is translated by B2cItem.FromItemStatus. The denial reason
                // of the first match becomes the item message; when there is no match or no
                // denial, the message becomes null.
                item.ItemStatus = B2cItem.FromItemStatus(vtexSuggestion.Status);
                item.Message = vtexSuggestion?.Matches?.FirstOrDefault()?.DenialInfo?.reason;
            }

            return b2CItems;
        }

        /// <summary>
        /// Método privado para reenviar sugestoes da Seller da Vtex
        /// </summary>
        /// <param name="b2cItem"></param>
        /// <returns></returns>
        private bool SendReviewSuggestionProduct(B2cItem b2CItem)
        {
            //Get Message denial.
            var messageDenial = string.Empty;
            // The denial reason of the first match is resent as the review message. A missing
            // suggestion or one without a denial sends an empty string.
            var seller = ListSKUSuggestionAPI(this.sellerID);
            if (seller != null && seller.Data != null)
            {
                var vtexSuggestion = seller.Data.FirstOrDefault(d => d.ItemId == b2CItem.B2cItemRefId);
                messageDenial = vtexSuggestion?.Matches?.FirstOrDefault()?.DenialInfo?.reason ?? string.Empty;
            }

            return SendSKUReviewSuggestionAPI(b2CItem.B2cItemRefId, messageDenial);
        }

        /// <summary>
        /// Método privado para remover o produto da lista de sugestoes da Seller da Vtex
        /// </summary>
        /// <param name="b2cItem"></param>
        /// <returns></returns>
        private bool DeleteSuggestionProduct(B2cItem b2cItem, out string request)
        {
            // No body is sent, so the logged request is empty. The local ItemID is the seller SKU
            // id, the same key that SendSuggestionProduct uses when it creates the suggestion.
            request = string.Empty;
            return SendDeleteSKUSuggestionAPI(this.sellerID, b2cItem.ItemID.ToString(), null);
        }

        /// <summary>
        /// Método privado para atualizar dados do produto na API da Vtex.
        /// </summary>
        /// <param name="b2cItem"></param>
        private void VtexItemUpdateList(List<B2cItem> itemList)
        {
            // Calls VtexItemUpdate for each item and discards the request and response texts it
            // produces.
            foreach (B2cItem b2cItem in itemList)
            {
                string responseString = null;
                string requestString = null;
                VtexItemUpdate(b2cItem, out requestString, out responseString);
            }
        }

        /// <summary>
        /// Método privado para atualizar dados do produto na API da Vtex.
        /// </summary>
        /// <params name="vtexProduct">Objeto com os dados da integração do produto da Vtex</params>
        private bool VtexItemUpdate(B2cItem itemStock, out string request, out string response)
        {
            request = null;
            response = null;

            return false;
        }

        #endregion

        #region Methods Internal [Payment]
        /// <summary>
        /// Answers a Vtex fulfillment simulation. The merchant name and id passed down are the
        /// account name and seller id from the store settings, not this method's arguments.
        /// </summary>
        public VtexSellerFulfillmentSimulationResponse FulfillmentSimulationLocal(VtexSellerFulfillmentSimulationRequest request, string merchantName, string merchantId)
        {
            return ParseFulfillmentSimulation(request, _vtexApiConfig.AccountName, _vtexApiConfig.SellerID);
        }

        /// <summary>
        /// Builds the shipping options for one simulated item. There is at most one carrier option
        /// and one pickup option, each offered only when the store settings enable it.
        /// </summary>
        private List<VtexSellerFulfillmentSimulationSlaRequest> GetDeliverySlas(string zipcode, decimal totalItens, bool isFistTime)
        {
            var slas = new List<VtexSellerFulfillmentSimulationSlaRequest>();
            var companyAddressBusiness = new CompanyAddressBusiness(_installAttributes, _logger);
            // The company address is the pickup location. Without one, no pickup option is
            // offered.
            CompanyAddress info = companyAddressBusiness.Get(null, true, false, false);
            ZipcodeAddressInfo objZipcode = new LocationBusiness(_installAttributes, _logger).GetZipcodeAddressInfo(zipcode);
            
            // The store settings are re-read from the configuration JSON on each call instead of
            // taken from _vtexApiConfig.
            VtexB2cConfiguration storeConfig = JsonHelper.Deserialize<VtexB2cConfiguration>(this._b2cConfiguration.JsonObject);

            // Transportadora
            var ecommerceCarrierConfig = GetEcommerceCarriersFromLocation(_b2cConfiguration.EcommerceCarriers, objZipcode);
            // The carrier option needs both the store flag and a carrier rule that matches the
            // zipcode's location.
            if (storeConfig.UseCarrier && ecommerceCarrierConfig != null)
            {
                // The fee is a percentage of the order total with a floor. Example: total 200 with
                // MaximumValue 5 gives 200 * 5 / 100 = 10; with MinimumValue 15 the option costs
                // Math.Max(10, 15) = 15. When isFistTime is true the price is 0. Promised days are
                // the carrier delivery time plus the store's DayToPost.
                decimal calcFees = totalItens * ecommerceCarrierConfig.MaximumValue / 100;
                slas.Add(new VtexSellerFulfillmentSimulationSlaRequest(
                        "Transportadora", // SLA Id
                        "delivery",
                        isFistTime ? 0 : Math.Max(calcFees, ecommerceCarrierConfig.MinimumValue),
                        (ecommerceCarrierConfig.DeliveryTime + storeConfig.DayToPost).ToString(), // Dias prometido (atrasos)
                        null
                        ));
            }

            // Retirada
            if (storeConfig.UsePickup && info != null)
            {
                // Pickup is always free. Its promised days are the store's WithdrawalDay, and its
                // address is the company address.
                slas.Add(new VtexSellerFulfillmentSimulationSlaRequest(
                        "Retirar", // SLA Id
                        "pickup-in-point",
                        0,
                        storeConfig.WithdrawalDay.ToString(), // Dias prometido (atrasos)
                        new VtexSellerFulfillmentSimulationPickupstoreInfoRequest(
                            "Retirar", //FriendlyName
                            new VtexSellerFulfillmentSimulationAddressRequest(info),
                            null
                         )
                    ));
            }

            return slas;
        }

        /// <summary>
        /// Picks one carrier rule by trying six tiers from most to least specific and returning the
        /// first rule in the first tier that matches. The tiers are: state, city and zipcode range;
        /// state and range; range only; state and city without range; state only; and a rule with
        /// no state, city or range. Null or empty carriers, no zipcode info, or info lacking state,
        /// city and zipcode all give null.
        /// </summary>
        private EcommerceCarrierConfiguration GetEcommerceCarriersFromLocation(List<EcommerceCarrierConfiguration> carriers, ZipcodeAddressInfo info)
        {
            if (carriers == null || carriers.Count == 0)
                return null;

            if (info == null)
                return null;

            if (string.IsNullOrEmpty(info.State) && string.IsNullOrEmpty(info.City) && string.IsNullOrEmpty(info.Zipcode))
                return null;

            //localizar o frete pelo UF, CIDADE e CEP
            EcommerceCarrierConfiguration carrier = carriers.FirstOrDefault(x =>
                x.UF != null && x.City != null &&
                x.ZipcodeFrom != null && x.ZipcodeTo != null &&
                (x.UF.Name.Equals(info.State, StringComparison.CurrentCultureIgnoreCase) || x.UF.Acronym.Equals(info.State, StringComparison.CurrentCultureIgnoreCase) || x.UF.IbgeCode == info.StateIbgecode) &&
                (x.City.Name.Equals(info.City, StringComparison.CurrentCultureIgnoreCase) || x.City.IbgeCode == info.Ibgecode) &&
                x.ZipcodeTo >= info.Zipcode.OnlyNumber() && x.ZipcodeFrom <= info.Zipcode.OnlyNumber());

            // In every tier, a state matches by name or acronym ignoring case, or by IBGE code. A
            // city matches by name ignoring case or by IBGE code. A range compares the zipcode's
            // digits as a number with both bounds inclusive. A rule with only one bound set is
            // never picked.
            if (carrier != null)
                return carrier;

            //Localizar o frete apenas pelo UF e CEP
            EcommerceCarrierConfiguration onlyStateAndZipcode = carriers.FirstOrDefault(x =>
                x.UF != null && x.City == null &&
                x.ZipcodeFrom != null && x.ZipcodeTo != null &&
                (x.UF.Name.Equals(info.State, StringComparison.CurrentCultureIgnoreCase) || x.UF.Acronym.Equals(info.State, StringComparison.CurrentCultureIgnoreCase) || x.UF.IbgeCode == info.StateIbgecode) &&
                x.ZipcodeTo >= info.Zipcode.OnlyNumber() && x.ZipcodeFrom <= info.Zipcode.OnlyNumber());

            if (onlyStateAndZipcode != null)
                return onlyStateAndZipcode;

            //Localizar o frete apenas pelo CEP
            EcommerceCarrierConfiguration onlyZipcode = carriers.FirstOrDefault(x =>
                x.UF == null && x.City == null &&
                x.ZipcodeFrom != null && x.ZipcodeTo != null &&
                x.ZipcodeTo >= info.Zipcode.OnlyNumber() && x.ZipcodeFrom <= info.Zipcode.OnlyNumber());

            if (onlyZipcode != null)
                return onlyZipcode;

            //Localiza o registro pelo Estado e cidade, sem range de cep
            EcommerceCarrierConfiguration onlyStateAndCity = carriers.FirstOrDefault(x =>
                x.UF != null && x.City != null &&
                x.ZipcodeFrom == null && x.ZipcodeTo == null &&
                (x.UF.Name.Equals(info.State, StringComparison.CurrentCultureIgnoreCase) || x.UF.Acronym.Equals(info.State, StringComparison.CurrentCultureIgnoreCase) || x.UF.IbgeCode == info.StateIbgecode) &&
                (x.City.Name.Equals(info.City, StringComparison.CurrentCultureIgnoreCase) || x.City.IbgeCode == info.Ibgecode));

            if (onlyStateAndCity != null)
                return onlyStateAndCity;

            //Localiza o registro pelo Estado, sem range de cep e sem cidade
            EcommerceCarrierConfiguration onlyState = carriers.FirstOrDefault(x =>
                x.UF != null && x.City == null &&
                x.ZipcodeFrom == null && x.ZipcodeTo == null &&
                (x.UF.Name.Equals(info.State, StringComparison.CurrentCultureIgnoreCase) || x.UF.Acronym.Equals(info.State, StringComparison.CurrentCultureIgnoreCase) || x.UF.IbgeCode == info.StateIbgecode));

            if (onlyState != null)
                return onlyState;

            //Localiza o registro sem range de cep, sem cidade e sem estado
            EcommerceCarrierConfiguration brazilianStates = carriers.FirstOrDefault(x =>
                x.UF == null && x.City == null &&
                x.ZipcodeFrom == null && x.ZipcodeTo == null);

            // Null when no rule fits any tier, including the catch-all one.
            return brazilianStates ?? null;
        }
        #endregion
        /// <summary>
        /// Looks up a SKU by barcode after trimming it. A non-success status raises an exception in
        /// GetResponseAPI rather than returning false, so false only results from a successful
        /// response whose body deserializes to null.
        /// </summary>
        public bool ExistSkuByEan(string ean)
        {
            return GetSkuByEAN(ean?.Trim()) != null;
        }

        /// <summary>
        /// Método para cancelar pedido localmente.
        /// </summary>
        /// <params name="orderId">Parametro de configuração da integração do e-commerce</params>
        public VtexSaleOrderCancelResponse CancelOrderLocal(string orderId)
        {
            VtexSaleOrderCancelResponse response = new VtexSaleOrderCancelResponse();

            // Maps the Vtex order id to the local integration record. An unknown id throws before
            // anything is cancelled.
            B2cSaleOrder b2cSaleOrder = _b2cIntegrationBusiness.B2cSaleOrderGetByOrderNumber(orderId);
            
            if (b2cSaleOrder == null)
            {
                throw new Exception("OrderID inexistente!");
            }

            // Loads the local sale order through the integration record's OrderAppID and cancels
            // it by its SaleOrderID.
            b2cSaleOrder.SaleOrder = _saleOrderBusiness.Get(b2cSaleOrder.OrderAppID);
            _saleOrderBusiness.Cancel(b2cSaleOrder.SaleOrder.SaleOrderID);

            response.marketplaceOrderId = orderId;
            response.orderId = b2cSaleOrder.SaleOrder.SaleOrderID.ToString();
            response.date = DateTime.Now;
            // GeneratorGuid is deterministic, so cancelling the same order again yields the same
            // receipt.
            response.receipt = this.GeneratorGuid(_installAttributes.ClientId, b2cSaleOrder.B2cSaleOrderID, GeneratorGuidType.CANCEL).ToString();

            return response;
        }

        /// <summary>
        /// Método para faturar pedido localmente.
        /// </summary>
        /// <params name="orderId">Parametro de configuração da integração do e-commerce</params>
        public VtexSaleOrderDispatchResponse SaleOrderBillLocal(string orderId)
        {
            VtexSaleOrderDispatchResponse response = new VtexSaleOrderDispatchResponse();

            // A second SaleOrderBusiness is created here for billing, while the loading uses the
            // shared field instance.
            B2cSaleOrder b2cSaleOrder = _b2cIntegrationBusiness.B2cSaleOrderGetByOrderNumber(orderId);
            SaleOrderBusiness saleOrderBusiness = new SaleOrderBusiness(this._installAttributes, this._logger);

            b2cSaleOrder.SaleOrder = _saleOrderBusiness.Get(b2cSaleOrder.OrderAppID);

            // Only an open order is billed. An order in any other status is not billed again, but
            // it still goes through payment receipt and save below.
            if (b2cSaleOrder.SaleOrder.Status == SaleOrderStatusEnum.Opened)
            {
                b2cSaleOrder.SaleOrder = saleOrderBusiness.Bill(b2cSaleOrder.SaleOrder.SaleOrderID);
            }

            _b2cIntegrationBusiness.SaleOrderReceivePayment(b2cSaleOrder.SaleOrder);

            _b2cIntegrationBusiness.B2cSaleOrderSave(b2cSaleOrder);

            response.marketplaceOrderId = orderId;
            response.orderId = b2cSaleOrder.SaleOrder.SaleOrderID.ToString();
            // Receipt uses the BILL tag, so it differs from the cancel and invoice receipts of the
            // same order.
            response.receipt = this.GeneratorGuid(_installAttributes.ClientId, b2cSaleOrder.B2cSaleOrderID, GeneratorGuidType.BILL).ToString();
            response.date = DateTime.Now;

            return response;
        }

        public VtexSaleOrderDispatchResponse SaleOrderInvoiceIssue(string orderID, VtexSaleOrderDispatchRequest vtexSaleOrderDispatchRequest)
        {
            // Records nothing locally; it echoes the ids and returns a receipt. The order must
            // already be imported, because the receipt comes from its integration record id.
            B2cSaleOrder b2cSaleOrder = _b2cIntegrationBusiness.B2cSaleOrderGetByOrderNumber(orderID);
            VtexSaleOrderDispatchResponse vtexResponse = new VtexSaleOrderDispatchResponse()
            {
                marketplaceOrderId = vtexSaleOrderDispatchRequest.marketplaceOrderId
            };

            vtexResponse.orderId = orderID;
            vtexResponse.date = DateTime.Now;
            vtexResponse.receipt = this.GeneratorGuid(_installAttributes.ClientId, b2cSaleOrder.B2cSaleOrderID, GeneratorGuidType.INVOICE).ToString();

            return vtexResponse;
        }
        #endregion

        #region Methods Private

        #region Methods Private [Fiscal]
        /// <summary>
        /// Métod para obter o código de emissão
        /// </summary>
        /// <param name="saleOrder">Pedido de venda</param>
        /// <returns>Código de emissão</returns>
        private int GetEmissionCode(B2cSaleOrder saleOrder)
        {
            // Returns one fixed code when the company's state equals the order's billing address
            // state, and the other code otherwise. The comparison is an exact string equality, so
            // the same state written in a different form counts as different.
            CompanyAddressBusiness companyAddressBusiness = new CompanyAddressBusiness(this._installAttributes, this._logger);
            var companyAddress = companyAddressBusiness.Get(null, true, null, null);

            if (companyAddress.StateUF == saleOrder.SaleOrder.BillingAddress.State)
            {
                return 142;
            }

            return 77;
        }

        /// <summary>
        /// Método para concatenar mensagem de erro
        /// </summary>
        /// <param name="errors">Lista de erros da notificação de entrega da nota fiscal</param>
        /// <returns>Mensagem concatenada</returns>
        private string GetAllInvoiceIssuerErrorMessage(List<Error> errors)
        {
            // Each message is preceded by a line break, so a non-empty result starts with one. An
            // empty list yields an empty string.
            string errorMessage = String.Empty;

            foreach (var error in errors)
            {
                errorMessage += Environment.NewLine + error.message;
            }

            return errorMessage;
        }
        #endregion

        #region Methods API [Category]
        /// <summary>
        /// Thin wrappers over GetResponseAPI for catalog category endpoints on the account host.
        /// Each throws with its own message on a non-success status.
        /// </summary>
        private VtexCategory InsertCategoryApi(VtexCategory vtexCategory)
        {
            return GetResponseAPI<VtexCategory>("api/catalog/pvt/category", Method.Post, vtexCategory, "Erro ao Inserir categoria na Vtex");
        }

        private VtexCategory UpdateCategoryApi(VtexCategory vtexCategory)
        {
            return GetResponseAPI<VtexCategory>($"api/catalog/pvt/category/{vtexCategory.Id}", Method.Put, vtexCategory, "Erro ao atualizar categoria na Vtex");
        }

        /// <summary>
        /// level sets how deep the returned category tree goes. CategoryList and the suggestion
        /// cache both request level 1.
        /// </summary>
        private List<VtexCategory> ListCategoryApi(int level)
        {
            return GetResponseAPI<List<VtexCategory>>($"api/catalog_system/pub/category/tree/{level}", Method.Get, null, "Erro ao listar categoria na Vtex");
        }

        private VtexCategory GetCategoryApi(string categoryID)
        {
            return GetResponseAPI<VtexCategory>("api/catalog/pvt/category/" + categoryID, Method.Get, null, "Erro ao obter categoria na Vtex");
        }

        #endregion

        #region Methods API [Brand]

        /// <summary>
        /// Brand wrappers follow the same pattern. The update and get paths take the brand id in
        /// the URL.
        /// </summary>
        private VtexBrand InsertBrandApi(VtexBrand vtexBrand)
        {
            return GetResponseAPI<VtexBrand>("api/catalog/pvt/brand", Method.Post, vtexBrand, "Erro ao inserir marca na Vtex");
        }

        private VtexBrand UpdateBrandApi(VtexBrand vtexBrand)
        {
            return GetResponseAPI<VtexBrand>($"api/catalog/pvt/brand/{vtexBrand.Id}", Method.Put, vtexBrand, "Erro ao atualizar marca na Vtex");
        }

        private List<VtexBrand> ListBrandApi()
        {
            return GetResponseAPI<List<VtexBrand>>("api/catalog_system/pvt/brand/list", Method.Get, null, "Erro ao listar marca na Vtex");
        }

        private VtexBrand GetBrandApi(string brandID)
        {
            return GetResponseAPI<VtexBrand>("api/catalog_system/pvt/brand/" + brandID, Method.Get, null, "Erro ao obter marca na Vtex");
        }

        #endregion

        #region Methods API [Product]
        /// <summary>
        /// Product wrappers on the account host. SendProduct uses the insert call and reads the new
        /// Vtex id from its response.
        /// </summary>
        private VtexProduct InsertProductApi(VtexProduct vtexProduct)
        {
            return GetResponseAPI<VtexProduct>("api/catalog/pvt/product", Method.Post, vtexProduct, "Erro ao inserir produto na Vtex");
        }

        private VtexProduct UpdateProductApi(VtexProduct vtexProduct)
        {
            return GetResponseAPI<VtexProduct>($"api/catalog/pvt/product/{vtexProduct.Id}", Method.Put, vtexProduct, "Erro ao atualizar produto na Vtex");
        }

        private VtexProduct GetProductApi(string productID)
        {
            return GetResponseAPI<VtexProduct>("api/catalog/pvt/product/" + productID, Method.Get, null, "Erro ao atualizar produto na Vtex");
        }

        #endregion

        #region Methods API [SKU]
        /// <summary>
        /// SKU wrappers. Update addresses the SKU by the Id field of the object it sends.
        /// </summary>
        private VtexSku InsertSkuApi(VtexSku vtexSku)
        {
            return GetResponseAPI<VtexSku>("api/catalog/pvt/stockkeepingunit", Method.Post, vtexSku, "Erro ao inserir sku na Vtex");
        }

        private VtexSku UpdateSkuApi(VtexSku vtexSku)
        {
            return GetResponseAPI<VtexSku>($"api/catalog/pvt/stockkeepingunit/{vtexSku.Id}", Method.Put, vtexSku, "Erro ao atualizar sku na Vtex");
        }

        private VtexSku GetSkuApi(string skuId)
        {
            return GetResponseAPI<VtexSku>("api/catalog/pvt/stockkeepingunit/" + skuId, Method.Get, null, "Erro ao obter sku na Vtex");
        }

        private VtexSku GetSkuByEAN(string ean)
        {
            return GetResponseAPI<VtexSku>("api/catalog_system/pvt/sku/stockkeepingunitbyean/" + ean, Method.Get, null, "Erro ao consultar EAN");
        }

        #endregion

        #region Methods API [Price]
        /// <summary>
        /// Pricing is served from the shared API host, hence VtexUrl.VTex. The product id goes in
        /// the path and the price object in the body.
        /// </summary>
        private VtexPrice InsertUpdatePriceApi(VtexPrice vtexPrice, string productID)
        {
            return GetResponseAPI<VtexPrice>("pricing/prices/" + productID, Method.Put, vtexPrice, "Erro ao inserir/atualizar preço na Vtex", VtexUrl.VTex);
        }

        #endregion

        #region Methods API [Stock]
        /// <summary>
        /// The SKU and warehouse ids in the path come from the stock object itself, which is also
        /// sent as the body.
        /// </summary>
        private VtexStock InsertUpdateStockApi(VtexStock vtexStock)
        {
            return GetResponseAPI<VtexStock>("api/logistics/pvt/inventory/skus/" + vtexStock.skuId + "/warehouses/" + vtexStock.warehouseId, Method.Put, vtexStock, "Erro ao inserir/atualizar estoque na Vtex");
        }

        #endregion

        #region Methods API [Notify]

        /// <summary>
        /// Metodo privado para enviar notificação de sku para a Vtex.
        /// </summary>
        /// <param name="sellerId">Id da seller</param>
        /// <param name="skuID">Id do sku</param>
        /// <returns>Retorno da notificação httpResponse.StatusCode == HttpStatusCode.OK</returns>
        private bool ChangeNotificationAPI(string sellerId, string skuID)
        {
            // The single-type overload sends the value false as the body: a bool is never null, so
            // GetResponseAPI serializes it. Because the return type is bool, this call either
            // returns true or throws.
            var response = GetResponseAPI<bool>($"api/catalog_system/pvt/skuseller/changenotification/{sellerId}/{skuID}", Method.Post, false, "Erro ao notigicar skuID para Vtex");
            // Price and inventory notifications follow only after the SKU notification succeeds.
            // If either fails, its exception propagates and the method does not return.
            if (response)
            {
                ChangeNotificationPriceAPI(sellerId, skuID);
                ChangeNotificationInventoryAPI(sellerId, skuID);
            }

            return response;
        }

        /// <summary>
        /// Metodo privado para enviar notificação de preço do sku para a Vtex.
        /// </summary>
        /// <param name="sellerId">Id da seller</param>
        /// <param name="skuID">Id do sku</param>
        /// <returns>Retorno da notificação httpResponse.StatusCode == HttpStatusCode.OK</returns>
        private bool ChangeNotificationPriceAPI(string sellerId, string skuID)
        {
            return GetResponseAPI<bool>($"api/notificator/{sellerId}/changenotification/{skuID}/price", Method.Post, false, "Erro ao notigicar skuID para Vtex");
        }

        /// <summary>
        /// Metodo privado para enviar notificação de estoque do sku para a Vtex.
        /// </summary>
        /// <param name="sellerId">Id da seller</param>
        /// <param name="skuID">Id do sku</param>
        /// <returns>Retorno da notificação httpResponse.StatusCode == HttpStatusCode.OK</returns>
        private bool ChangeNotificationInventoryAPI(string sellerId, string skuID)
        {
            return GetResponseAPI<bool>($"api/notificator/{sellerId}/changenotification/{skuID}/inventory", Method.Post, false, "Erro ao notigicar skuID para Vtex");
        }


        #endregion

        #region Methods API [Seller]

        /// <summary>
        /// Metodo privado para atualizar o produto na sugestão da Seller da Vtex.
        /// </summary>
        /// <param name="sellerID">ID da Seller no VTEX.</param>
        /// <param name="sellerSkuID">SKU ID utilizado na Seller.</param>
        /// <param name="vtexProduct">Objeto da integração da Vtex com os dados do produto.</param>
        /// <returns>Retorno da api</returns>
        private bool SendSKUSuggestionAPI(string sellerID, string sellerSkuID, VtexSellerProduct product)
        {
            // PUTs the suggestion keyed by seller id and seller SKU id on the shared host. Because
            // T1 is bool, success returns true and failure throws.
            return GetResponseAPI<bool, VtexSellerProduct>($"suggestions/{sellerID}/{sellerSkuID}", Method.Put, product, "Erro ao enviar sugestão de produto para Vtex", VtexUrl.VTex);
        }

        /// <summary>
        /// Metodo privado para listar o produto na sugestão da Seller da Vtex.
        /// </summary>
        /// <param name="sellerID">ID da Seller no VTEX.</param>
        /// <returns>Retorno da api</returns>
        private VtexSellerSuggestionRoot ListSKUSuggestionAPI(string sellerID)
        {
            // Collects every suggestion of the seller by fetching ten at a time. It stops once the
            // total reported by Vtex fits within the range fetched so far.
            var root = new VtexSellerSuggestionRoot();
            root.Data = new List<VtexSellerSuggestion>();
            var from = 1;
            var to = 10;
            while (true)
            {
                int total = to;

                // Example: with Range.Total 23, the ranges 1-10, 11-20 and 21-30 are fetched;
                // after the third, 23 <= 30 and the merged list is returned. A total of 10 or less
                // returns after the first call.
                var response = GetResponseAPI<VtexSellerSuggestionRoot, string>($"suggestions?seller={sellerID}&_from={from}&_to={to}", Method.Get, null, "Erro ao listar sugestão de produto para Vtex", VtexUrl.VTex);

                int totalOriginal = response.Range.Total;
                root.Data.AddRange(response.Data);
                if (totalOriginal <= total)
                {
                    return root;
                }

                from += 10;
                to += 10;
            }
        }

        /// <summary>
        /// Metodo privado para enviar o feedback do produto na sugestão da Seller da Vtex.
        /// </summary>
        /// <param name="b2cItemRefId">B2CItemRef Id</param>
        /// <param name="message">mensagem a ser reenviada</param>
        /// <returns>Retorno da notificação httpResponse.StatusCode == HttpStatusCode.OK</returns>
        private bool SendSKUReviewSuggestionAPI(string b2cItemRef, string message)
        {
            // The review body is a one-field JSON object, {"message": denial message}, written
            // once by the serializer, so quotes in the message are escaped.
            return GetResponseAPI<bool, object>($"suggestions/seller/{this.sellerID}/item/{b2cItemRef}/review", Method.Put, new { message }, "Erro ao enviar revisão de produto para Vtex", VtexUrl.VTex);
        }

        /// <summary>
        /// Metodo privado para remover um produto na sugestão da Seller da Vtex.
        /// </summary>
        /// <param name="sellerID">ID da Seller no VTEX.</param>
        /// <param name="sellerSkuID">SKU ID utilizado na Seller.</param>
        /// <param name="vtexProduct">Objeto da integração da Vtex com os dados do produto.</param>
        /// <returns>Retorno da notificação httpResponse.StatusCode == HttpStatusCode.OK</returns>
        private bool SendDeleteSKUSuggestionAPI(string sellerID, string sellerSkuID, VtexSellerProduct product)
        {
            // product is always null here, so the DELETE carries no body.
            return GetResponseAPI<bool, VtexSellerProduct>($"suggestions/{sellerID}/{sellerSkuID}", Method.Delete, product, "Erro ao deletar sugestão de produto para Vtex", VtexUrl.VTex);
        }

        #endregion

        #region Methods API [Order]

        /// <summary>
        /// Metodo privado para atualizar informações de nota fiscal da Vtex.
        /// </summary>
        /// <param name="orderID">ID do pedido na Vtex</param>
        /// <param name="request">Requisição.</param>
        /// <returns>VtexSaleOrderInvoiceResponse</returns>
        private VtexSaleOrderInvoiceResponse OrderInvoiceNotificationAPI(string orderID, VtexSaleOrderInvoiceRequest request)
        {
            // Posts the invoice data for the order to the order management endpoint on the account
            // host.
            return GetResponseAPI<VtexSaleOrderInvoiceResponse, VtexSaleOrderInvoiceRequest>($"api/oms/pvt/orders/{orderID}/invoice", Method.Post, request, "Erro ao enviar nota fiscal para Vtex");
        }

        private VtexSaleOrderInvoiceResponse OrderUpdateInvoiceNotificationAPI(string orderID, string invoiceNumber, VtexSaleOrderInvoiceRequest request)
        {
            // PATCH addresses an invoice that is already registered, by its number.
            return GetResponseAPI<VtexSaleOrderInvoiceResponse, VtexSaleOrderInvoiceRequest>($"api/oms/pvt/orders/{orderID}/invoice/{invoiceNumber}", Method.Patch, request, "Erro ao atualizar nota fiscal para Vtex");
        }

        private VtexSaleOrderTrackingResponse OrderUpdateTrackingStatus(string orderID, string invoiceNumber, VtexSaleOrderTrackingRequest request)
        {
            // The tracking update is addressed through an invoice number, so the invoice is
            // registered first. SaleOrderStatusSendToECommerce calls these two in that order.
            return GetResponseAPI<VtexSaleOrderTrackingResponse, VtexSaleOrderTrackingRequest>($"api/oms/pvt/orders/{orderID}/invoice/{invoiceNumber}/tracking", Method.Put, request, "Erro ao enviar nota fiscal para Vtex");
        }

        private VtexSaleOrderCancelResponse OrderCancelAPI(string orderID)
        {
            // The request is null, so the cancel POST is sent without a body.
            return GetResponseAPI<VtexSaleOrderCancelResponse, string>($"api/oms/pvt/orders/{orderID}/cancel", Method.Post, null, "Erro ao cancelar pedido na Vtex");
        }

        #endregion 

        #region Methods Private [API]

        private Guid GeneratorGuid(int installId, int b2cOrderId, GeneratorGuidType type)
        {
            // Packs install id, integration order id and receipt type into a Guid whose last eight
            // bytes are zero. The short casts keep only the low 16 bits of each value. Example:
            // install 7, order 12 and CANCEL give 00000007-000c-0003-0000-000000000000.
            return new Guid(installId, (short)b2cOrderId, (short)type, new byte[8]);
        }

        private RestClient GetApiClient(VtexUrl vtexUrl)
        {
            // A new client is built for every request. It carries JSON accept and content-type
            // headers plus the Vtex app key and token headers from the platform record.
            RestClient client = new RestClient(GetUrl(vtexUrl));
            client.AddDefaultHeader("Accept", "application/json");
            client.AddDefaultHeader("Content-Type", "application/json");
            client.AddDefaultHeader("X-VTEX-API-AppKey", appKey);
            client.AddDefaultHeader("X-VTEX-API-AppToken", appSecret);
            return client;
        }

        private string GetUrl(VtexUrl vtexUrl)
        {
            string url = string.Empty;
            // COMMON and the default case build the account host from account name and environment
            // with a .com.br suffix. VTex uses the shared API host with the account name as the
            // first path segment. Both end with a slash, so endpoint paths are appended without a
            // leading one.
            switch (vtexUrl)
            {
                case VtexUrl.COMMON:
                    url = "https://" + accountUrl + "." + environmentUrl + ".com.br/";
                    break;
                case VtexUrl.VTex:
                    url = "https://api.vtex.com/" + accountUrl + "/";
                    break;
                default:
                    url = "https://" + accountUrl + "." + environmentUrl + ".com.br/";
                    break;
            }

            return url;
        }

        private T GetResponseAPI<T>(string url, Method method, T request, string errorMessage, VtexUrl vtexUrl = VtexUrl.COMMON)
        {
            // Single-type form for calls whose body and response share a type, including the bool
            // calls that send false as the body.
            return GetResponseAPI<T, T>(url, method, request, errorMessage, vtexUrl);
        }

        private T1 GetResponseAPI<T1, T2>(string url, Method method, T2 request, string errorMessage, VtexUrl vtexUrl = VtexUrl.COMMON)
        {
            RestClient client = GetApiClient(vtexUrl);
            RestRequest restRequest = new RestRequest(url, method);

            // A null request sends no body. Otherwise the request is serialized with JsonHelper
            // and attached as JSON text.
            if (request != null)
            {
                string json = JsonHelper.Serialize(request, true, true, false);
                restRequest.AddJsonBody(json, "application/json");
            }

            RestResponse response = client.Execute(restRequest);
            // A failed call, whether an error status or a transport failure that RestSharp reports
            // as unsuccessful, is logged with its status and body. It is then thrown as an
            // Exception carrying both, so callers never receive a failed response object.
            if (!response.IsSuccessful)
            {
                string message = string.Format("{0} - [{1} - {2}]", errorMessage, response.StatusCode, response.Content);
                _logger.WriteError(response.ErrorException, message, response.StatusDescription, System.Reflection.MethodBase.GetCurrentMethod());
                throw new Exception(message);
            }

            // For bool the body is ignored and true is returned, since reaching this line means
            // the call succeeded.
            if (typeof(T1) == typeof(bool))
            {
                return (T1)(object)response.IsSuccessful;
            }

            // Otherwise the body is deserialized to T1. Callers such as ExistSkuByEan treat a null
            // result as absent.
            return JsonHelper.Deserialize<T1>(response.Content);
        }

        #endregion

        #region Methods Parse [Category]

        /// <summary>
        /// Maps a local category to a Vtex category, using the local id as the Vtex id and the name
        /// for name, title and keywords. IsActive follows the local Visible flag, and store-front
        /// display stays off.
        /// </summary>
        private VtexCategory ParseCategory(Category category)
        {
            return new VtexCategory
            {
                Id = (int)category.CategoryID,
                Name = category.Name,
                Title = category.Name,
                Keywords = category.Name,
                Description = null,
                AdWordsRemarketingCode = null,
                LomadeeCampaignCode = null,
                FatherCategoryId = null,
                GlobalCategoryId = null,
                ShowInStoreFront = false,
                IsActive = category.Visible,
                ActiveStoreFrontLink = false,
                ShowBrandFilter = false,
                Score = null,
                StockKeepingUnitSelectionMode = ProductDisplayMode.DisplayDefaultSkuAndAllOtherSkus.ToString()
            };
        }
        /// <summary>
        /// Método privado para promeiro nivel do VTEX
        /// </summary>
        /// <param name="vtexCategories">lista da Vtex</param>
        /// <returns>lista de promeiro nivel do Ralsazo</returns>
        private List<B2cCategory> ParseFromCategory(List<VtexCategory> vtexCategories)
        {
            // Null or empty input gives an empty list. Each top-level category is converted
            // together with its whole subtree.
            List<B2cCategory> categories = new List<B2cCategory>();

            if (vtexCategories != null && vtexCategories.Count > 0)
            {
                vtexCategories.ForEach(category => categories.Add(ParseFromCategory(category)));
            }

            return categories;
        }

        /// <summary>
        /// Converts one node and recurses into its children, passing its own Vtex id as their
        /// father reference, so top-level nodes keep a null father. Children is assigned only when
        /// the node reports children and the child list is non-empty.
        /// </summary>
        private B2cCategory ParseFromCategory(VtexCategory vtexCategory, string currentFather = null)
        {
            var category = new B2cCategory
            {
                B2cCategoryID = 0,
                B2cConfigurationID = _b2cConfiguration.B2cConfigurationID,
                B2cCategoryRefId = vtexCategory.Id.ToString(),
                CategoryB2cName = vtexCategory.Name,
                HasChildren = vtexCategory.hasChildren,
                CurrentFatherCategoryRefId = currentFather,
            };

            if (vtexCategory.hasChildren && vtexCategory.children != null && vtexCategory.children.Count > 0)
            {
                category.Children = new List<B2cCategory>();
                vtexCategory.children.ForEach(vtexChild => category.Children.Add(ParseFromCategory(vtexChild, vtexCategory.Id.ToString())));
            }

            return category;
        }

        #endregion

        #region Methods Parse [Brand]

        /// <summary>
        /// Copies the brand name into every text field and the link id, and always marks the brand
        /// active. The local brand id becomes the Vtex id.
        /// </summary>
        private VtexBrand ParseBrand(Models.Catalog.Brand brand)
        {
            return new VtexBrand
            {
                Id = brand.BrandID,
                Name = brand.Name,
                Title = brand.Name,
                Text = brand.Name,
                Keywords = brand.Name,
                SiteTitle = brand.Name,
                IsActive = true,
                MenuHome = false,
                AdWordsRemarketingCode = null,
                LomadeeCampaignCode = null,
                Score = null,
                LinkId = brand.Name
            };
        }

        #endregion

        #region Methods Parse [Product]

        /// <summary>
        /// Builds the Vtex product from the local item. The local ItemID serves as link id and ref
        /// id, the product is visible and shown without stock, and its active flag follows the
        /// item.
        /// </summary>
        private VtexProduct ParseItem(Item item)
        {
            VtexProduct vtexProduct = new VtexProduct()
            {
                Name = item.Name,
                DepartmentId = 10
            };

            //0 Sem categoria
            vtexProduct.CategoryId = item.CategoryID ?? 0;

            //0 - Sem marca
            vtexProduct.BrandId = item.BrandID ?? 0;

            vtexProduct.LinkId = item.ItemID.ToString();
            vtexProduct.RefId = item.ItemID.ToString();
            vtexProduct.IsVisible = true;
            vtexProduct.Description = item.Description;
            vtexProduct.DescriptionShort = item.Description;
            // ReleaseDate is the moment of conversion, not a date stored on the item.
            vtexProduct.ReleaseDate = DateTime.Now;
            // Tags are joined with commas for both keywords and meta description. With no tags,
            // both are null.
            vtexProduct.KeyWords = item.Tags != null && item.Tags.Count > 0 ? string.Join(",", item.Tags) : null;
            vtexProduct.Title = item.Name;
            vtexProduct.IsActive = item.IsActive;
            // The fiscal code id becomes TaxCode, or an empty string when the item has no fiscal
            // code.
            vtexProduct.TaxCode = item.ItemFiscalCode?.ItemFiscalCodeID.ToString() ?? "";
            vtexProduct.MetaTagDescription = item.Tags != null && item.Tags.Count > 0 ? string.Join(",", item.Tags) : null;
            vtexProduct.SupplierId = 1;
            vtexProduct.ShowWithoutStock = true;
            vtexProduct.AdWordsRemarketingCode = null;
            vtexProduct.LomadeeCampaignCode = null;
            vtexProduct.Score = 0;
            
            return vtexProduct;
        }

        #endregion

        #region Methods Parse [Suggestion]

        /// <summary>
        /// Suggestion mapping from an item alone, with no category path or stock location. The int
        /// casts truncate dimensions, weight and stock, so 12.7 becomes 12.
        /// </summary>
        private VtexSellerProduct ParseSuggestion(Item item)
        {
            var suggestion = new VtexSellerProduct()
            {
                ProductName = item.Name,
                ProductId = item.ItemID.ToString(),
                ProductDescription = item.Description,
                BrandName = item.Brand.Name,
                SkuName = item.Name,
                Height = (int)item.Heigth,
                Width = (int)item.Width,
                Length = (int)item.Length,
                WeightKg = (int)item.GrossWeith,
                RefId = item.ItemID.ToString(),
                EAN = item.BarCode,
                SellerStockKeepingUnitId = item.ItemID,
                CategoryFullPath = null,
                ProductSpecifications = null,
                MeasurementUnit = item.ItemUnit.Code,
                AvailableQuantity = (int)item.StockCurrent,
                Pricing = new VtexSellerPricing(item.SaleValue)
            };

            suggestion.SkuSpecifications = new List<VtexSellerSkuspecification>();
            suggestion.Images = new List<VtexSellerImage>();
            if (item.ItemImageList != null)
            {
                // Every image of the item is sent, using its image id as the image name.
                item.ItemImageList.ForEach(i =>
                {
                    VtexSellerImage image = new VtexSellerImage();
                    image.imageName = i.ImageID.ToString();
                    image.imageUrl = i.Image;
                    suggestion.Images.Add(image);
                });
            }


            return suggestion;
        }

        private VtexSellerProduct ParseSuggestion(B2cItem b2cItem, List<VtexCategory> vtexCategories)
        {
            // Get Category
            var path = string.Empty;
            // The category path comes from the cached level-1 tree: the top category by
            // CategoryB2cRefId, then the subcategory by SubCategoryB2cRefId if it is among that
            // category's children. Example: Casa with child Cozinha gives "Casa/Cozinha". An
            // unmatched top category gives an empty path, even when a subcategory id is set.
            var category = vtexCategories.FirstOrDefault(c => c.Id.ToString() == b2cItem.CategoryB2cRefId);
            VtexCategory subCategory = null;

            // Validate if is the next level category is a children of the first
            if (category != null && category.hasChildren && category.children.Count > 0)
            {
                subCategory = category.children.FirstOrDefault(x => x.Id.ToString() == b2cItem.SubCategoryB2cRefId);
            }

            // Define full category path
            if (category != null)
            {
                path += category.Name;
            }

            if (subCategory != null)
            {
                path += "/" + subCategory.Name;
            }

            var item = b2cItem.Item;
            // Same mapping as the item overload with four differences: a missing brand gives a
            // null name, weight is not cast, the unit multiplier is 1, and the price is the
            // integration item value. That value must be set, because reading .Value on a null
            // decimal throws.
            var suggestion = new VtexSellerProduct()
            {
                ProductName = item.Name,
                ProductId = item.ItemID.ToString(),
                ProductDescription = item.Description,
                BrandName = item.Brand?.Name,
                SkuName = item.Name,
                Height = (int)item.Heigth,
                Width = (int)item.Width,
                Length = (int)item.Length,
                WeightKg = item.GrossWeith,
                RefId = item.ItemID.ToString(),
                EAN = item.BarCode,
                SellerStockKeepingUnitId = item.ItemID,
                CategoryFullPath = path,
                ProductSpecifications = null,
                MeasurementUnit = item.ItemUnit.Code,
                AvailableQuantity = (int)item.StockCurrent,
                UnitMultiplier = 1,
                Pricing = new VtexSellerPricing(b2cItem.ItemB2cValue.Value)
            };

            // The item's overall stock is replaced by the amount at the stock location named in
            // the configuration, matched ignoring case. If no location matches, the quantity is 0,
            // truncated to an int.
            var stock = item.StockQueryLocationList?.FirstOrDefault(s => s?.Name?.Equals(this._b2cConfiguration.StockLocationName, StringComparison.CurrentCultureIgnoreCase) == true)?.AmountAvailable ?? 0;
            suggestion.AvailableQuantity = (int)stock;

            suggestion.SkuSpecifications = new List<VtexSellerSkuspecification>();
            suggestion.Images = new List<VtexSellerImage>();
            if (item.ItemImageList != null)
            {
                // Buscar somente as imagens que não são principais para o marketplace
                item.ItemImageList.Where(i => !i.InMain && !i.InMarketplace).ToList().ForEach(i =>
                {
                    VtexSellerImage image = new VtexSellerImage();
                    image.imageName = i.ImageID.ToString();
                    image.imageUrl = i.Image;
                    suggestion.Images.Add(image);
                });
            }


            return suggestion;
        }
        #endregion

        #region Methods Parse [SKU]

        /// <summary>
        /// Uses the local item id as SKU id, product id and ref id. Gross weight fills the packaged
        /// weight, the weight and the cubic weight.
        /// </summary>
        private VtexSku ParseSku(Item item)
        {
            VtexSku vtexSku = new VtexSku()
            {
                Id = item.ItemID,
                ProductId = item.ItemID,
                IsActive = item.IsActive,
                Name = item.Name,
                RefId = item.ItemID.ToString(),
                PackagedHeight = (float)item.Heigth,
                PackagedLength = (float)item.Length,
                PackagedWidth = (float)item.Width,
                PackagedWeightKg = (float)item.GrossWeith,
                Height = (float)item.Heigth,
                Length = (float)item.Length,
                Width = (float)item.Width,
                WeightKg = (float)item.GrossWeith,
                CubicWeight = (float)item.GrossWeith,
                IsKit = false,
                CreationDate = DateTime.Now,
                RewardValue = null,
                EstimatedDateArrival = null,
                ManufacturerCode = null,
                CommercialConditionId = null,
                MeasurementUnit = item.ItemUnit.Code,
                UnitMultiplier = 1,
                ModalType = null,
                KitItensSellApart = false
            };

            return vtexSku;
        }

        #endregion

        #region Methods Parse [Price]

        /// <summary>
        /// Cost becomes the base price and sale value the list price, with zero markup and no fixed
        /// prices.
        /// </summary>
        private VtexPrice ParsePrice(Item item)
        {
            VtexPrice vtexPrice = new VtexPrice()
            {
                basePrice = item.Cost,
                listPrice = item.SaleValue,
                markup = 0,
                fixedPrices = null
            };

            return vtexPrice;
        }

        #endregion

        #region Methods Parse [Stock]

        /// <summary>
        /// Stock is truncated to an int. The SKU and warehouse ids that InsertUpdateStockApi puts
        /// in its URL are not set here.
        /// </summary>
        private VtexStock ParseStock(Item item)
        {
            VtexStock vtexStock = new VtexStock()
            {
                unlimitedQuantity = false,
                dateUtcOnBalanceSystem = null,
                quantity = (int)item.StockCurrent
            };

            return vtexStock;
        }

        #endregion

        #region Methods Parse Prepare [SaleOrder]

        /// <summary>
        /// Método para mapeamento do objeto requisição da Vtex para o objeto do B2cSaleOrder do RalsaZo.
        /// </summary>
        /// <param name="stringRequest">Objeto da requisição da Vtex em string</param>
        /// <returns>B2cSaleOrder</returns>
        private SaleOrder ParseSaleOrderPrepare(string stringRequest)
        {
            // The raw request is logged before parsing, so an import that fails later still leaves
            // the original JSON in the log.
            var methodBase = System.Reflection.MethodBase.GetCurrentMethod();
            _logger.WriteMessage($"Integração e-Commerce (B2C) [{_b2cConfiguration.B2cPlatformID}] - Pedido - Request", stringRequest, methodBase);

            VtexSaleOrderRequest orderRequest = JsonHelper.Deserialize<VtexSaleOrderRequest>(stringRequest);
            string loggerMessage = string.Format("Importação do pedido Vtex - InstallID[{0}] - Pedido[{1}]", _installAttributes.ClientId, orderRequest.MarketplaceOrderId);

            _logger.WriteMessage(loggerMessage + " - Cliente [Document - " + orderRequest.ClientProfileData.Document + " | Email - " + orderRequest.ClientProfileData.Email + "]", "Preparando dados dos endereços", methodBase);
            // The delivery address is validated first. A missing part throws
            // InvalidOperationException before any client or item work starts.
            var clientDeliveryAddress = ParseClientDeliveryAddressPrepare(orderRequest.ShippingData.Address);

            ClientAddress clientBillingAddress = null;
            // The billing address comes from the first payment of the first transaction when
            // present. Otherwise the delivery address object itself is reused as billing.
            if (orderRequest.paymentData != null    && 
                orderRequest.paymentData.transactions != null && orderRequest.paymentData.transactions.Count > 0    &&    
                orderRequest.paymentData.transactions[0].payments != null  && orderRequest.paymentData.transactions[0].payments.Count > 0    && 
                orderRequest.paymentData.transactions[0].payments[0].billingAddress != null)
            {
                clientBillingAddress = ParseClientBillingAddressPrepare(orderRequest.paymentData.transactions[0].payments[0].billingAddress);
            }
            else
            {
                clientBillingAddress = clientDeliveryAddress;
            }

            _logger.WriteMessage(loggerMessage + " - Cliente [Document - " + orderRequest.ClientProfileData.Document + " | Email - " + orderRequest.ClientProfileData.Email + "]", "Preparando dados do cliente", methodBase);
            // The client is prepared after both addresses exist, because ParseClientPrepare merges
            // them into the client's address list.
            var client = ParseClientPrepare(orderRequest, clientDeliveryAddress, clientBillingAddress);

            _logger.WriteMessage(loggerMessage + " - Produtos", "Preparando dados dos produtos", methodBase);
            List<SaleOrderItem> saleOrderItemList = ParseItemPrepare(orderRequest);
            // ParseItemPrepare already throws on any unmapped item, so this check fires only when
            // the request carries no items at all.
            if (saleOrderItemList.Count == 0)
            {
                throw new Exception("Nenhum produto mapeado no pedido");
            }

            _logger.WriteMessage(loggerMessage + " - Pagamentos", "Preparando dados dos pagamentos", methodBase);
            var saleOrderInstallment = ParsePaymentPrepare(orderRequest);

            _logger.WriteMessage(loggerMessage + " - Pedido", "Preparando dados do pedido", methodBase);
            // Addresses are matched back by zipcode, number and complement to get their ids. When
            // no address matches, the id falls back to 0.
            var clientBillingAddressExists = client.ClientAddressList?.FirstOrDefault(aa => aa.Zipcode == clientBillingAddress.Zipcode && aa.Number == clientBillingAddress.Number && aa.Complement == clientBillingAddress.Complement);
            var clientDeliveryAddressExists = client.ClientAddressList?.FirstOrDefault(aa => aa.Zipcode == clientDeliveryAddress.Zipcode && aa.Number == clientDeliveryAddress.Number && aa.Complement == clientDeliveryAddress.Complement);

            decimal totalItems = 0;
            decimal total = 0;
            // MarketplacePaymentValue is read as cents. The custom format puts ':' before the last
            // two digits, and that colon then becomes the decimal point: 1990 gives "19:90" and
            // then 19.90. The subtotal is the sum of item subtotals. A payment value of 0 leaves
            // both at 0.
            if (orderRequest.MarketplacePaymentValue != 0)
            {
                total = Decimal.Parse(orderRequest.MarketplacePaymentValue.ToString("0:##").Replace(":", "."), System.Globalization.CultureInfo.InvariantCulture);
                totalItems = saleOrderItemList.Sum(aa => aa.Subtotal);
            }
            decimal discountTotal = 0;
            // Shipping is the first logistics entry's price in cents divided by 100, so 1500
            // becomes 15.
            decimal shipping = ((decimal)orderRequest.ShippingData.LogisticsInfo.FirstOrDefault().Price == 0 ? 0 : (decimal)orderRequest.ShippingData.LogisticsInfo.FirstOrDefault().Price / 100);

            // DeliveryDate strips the letters d, b and h from the first shipping estimate and adds
            // the remaining number as days, so "5bd" gives five days from now. Any other character
            // makes Convert.ToInt32 throw. A pickup address type selects one shipping method id
            // and every other type selects the other.
            SaleOrder saleOrder = new SaleOrder()
            {
                ClientID = client.ClientID ?? 0,
                BillingAddressID = clientBillingAddressExists?.ClientAddressID ?? 0,
                DeliveryAddressID = clientDeliveryAddressExists?.ClientAddressID ?? 0,
                IssueDate = DateTime.Now,
                DeliveryDate = DateTime.Now.AddDays(Convert.ToInt32(orderRequest.ShippingData.LogisticsInfo[0].ShippingEstimate.Replace("d", "").Replace("b", "").Replace("h", ""))),
                Subtotal = totalItems,
                Shipping = shipping,
                Discount = discountTotal,
                Total = total,
                GeneralDiscount = discountTotal,
                TotalDiscountValue = discountTotal,
                Status = SaleOrderStatusEnum.Opened,
                Origin = SaleOrderOriginEnum.ECommerce,
                FinancialOrigin = FinancialOriginsEnum.Ecommerce,
                Observation = string.Format("Pedido efetuado via {0} Pedido[{1}]{2} - {3}", _b2cConfiguration.B2cPlatformID, orderRequest.MarketplaceOrderId, Environment.NewLine, orderRequest.OpenTextField),
                RecipientName = orderRequest.ShippingData.Address.ReceiverName,
                Client = client,
                BillingAddress = clientBillingAddressExists,
                DeliveryAddress = clientDeliveryAddressExists,
                EcommerceShippingMethodID = (orderRequest.ShippingData.Address.AddressType.Equals("pickup", StringComparison.CurrentCultureIgnoreCase) ? 3 : 4),
                Items = saleOrderItemList,
                Installments = saleOrderInstallment,
                B2cSaleOrder = new B2cSaleOrder()
                {
                    OrderNumber = orderRequest.MarketplaceOrderId,
                    OrderEcommerceID = GetOrderEcommerceID(orderRequest.MarketplaceOrderId),
                    JsonRequest = stringRequest,
                    b2cPlatformID = (int)_b2cConfiguration.B2cPlatformID
                },
                PartnerMarketplaceOrigin = _b2cConfiguration.B2cPlatformID.ToString(),
                PartnerMarketplaceID = _saleOrderBusiness.GetOriginByMarketplace(_b2cConfiguration.B2cPlatformID.ToString()),
            };
            
            // PickUpStore is derived from the shipping method chosen above, so the two always
            // agree.
            saleOrder.PickUpStore = saleOrder.EcommerceShippingMethodID == 3;

            string orderMarketplaceID = orderRequest.MarketplaceOrderId;
            _logger.WriteMessage(loggerMessage + " - Pedido", "Validar se pedido [" + orderMarketplaceID + "] já existe na tabela B2CSaleOrder", methodBase);
            B2cSaleOrder b2cSaleOrderExists = _b2cIntegrationBusiness.B2cSaleOrderGetByOrderNumber(orderMarketplaceID);
            // If this Vtex order was imported before, the local order id already recorded for it
            // is reused instead of leaving the id unset.
            if (b2cSaleOrderExists != null && b2cSaleOrderExists.OrderAppID > 0)
            {
                saleOrder.SaleOrderID = b2cSaleOrderExists.OrderAppID;
            }
            
            // Sets the back link from the integration record, because the caller returns only
            // saleOrder.B2cSaleOrder and reaches the order through it.
            saleOrder.B2cSaleOrder.SaleOrder = saleOrder;

            return saleOrder;
        }

        private int GetOrderEcommerceID(string marketplaceId)
        {
            // Derives an int id from the Vtex order id. It takes the digits of the part before the
            // first hyphen, keeping only the last ten when there are ten or more. Example:
            // "987654-01" gives 987654. No digits at all, or ten digits above int.MaxValue, fail
            // to parse, and a random int is returned instead.
            Regex regex = new Regex("[^-]*");
            Match match = regex.Match(marketplaceId);
            string responseNumber;
            if (match.Success)
            {
                responseNumber = match.Value.GetNumericCharacters();
                int length = responseNumber.Length - 10;
                if (responseNumber.Length < 10)
                {
                    return Int32.TryParse(responseNumber, out int result) ? result : new Random().Next(int.MinValue, int.MaxValue);
                }
                return Int32.TryParse(responseNumber.Substring(length), out int result2) ? result2 : new Random().Next(int.MinValue, int.MaxValue);
            }
            responseNumber = marketplaceId.GetNumericCharacters();
            return Int32.TryParse(responseNumber, out int result3) ? result3 : new Random().Next(int.MinValue, int.MaxValue);
        }
        #endregion

        #region Methods Parse Prepare [SaleOrder Invoice]
        private VtexSaleOrderInvoiceRequest ParseSaleOrderInvoice(B2cSaleOrder b2cSaleOrder, InvoiceIssueSummary invoiceIssueSummary)
        {
            // Amounts go to Vtex as integer cents: a Total of 19.90 becomes 1990, and each item's
            // unit Value is converted the same way. Quantities are truncated to int, and without
            // an invoice summary the invoice number is null.
            VtexSaleOrderInvoiceRequest request = new VtexSaleOrderInvoiceRequest();

            request.InvoiceType = InvoiceType.Invoice;
            request.invoiceNumber = invoiceIssueSummary?.InvoiceNumber.ToString();
            request.invoiceValue = (int)(b2cSaleOrder.SaleOrder.Total * 100m);
            request.issuanceDate = b2cSaleOrder.SaleOrder.IssueDate.ToString("yyyy-MM-ddTHH:mm:ss");
            // Dates use a fixed pattern without a time zone. The dispatch date falls back to now
            // when the order has no delivery date.
            request.dispatchedDate = b2cSaleOrder.SaleOrder.DeliveryDate.HasValue ? b2cSaleOrder.SaleOrder.DeliveryDate.Value.ToString("yyyy-MM-ddTHH:mm:ss") : DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
            request.trackingNumber = b2cSaleOrder.SaleOrder.TrackingCode;

            request.items = new List<VtexSaleOrderInvoiceItem>();

            b2cSaleOrder.SaleOrder.Items.ForEach(item =>
            {
                request.items.Add(new VtexSaleOrderInvoiceItem()
                {
                    id = item.ItemID.ToString(),
                    price = (int)(item.Value * 100m),
                    quantity = (int)item.Amount
                });
            });


            return request;
        }

        #endregion

        #region Methods Parse Prepare [SaleOrderInstallment]

        /// <summary>
        /// Método para para preparar os dados do pagamento de um pedido mapeado de um e-Commerce.
        /// </summary>
        /// <param name="orderRequest">Objeto da requisição para mapeamento</param>
        /// <returns>SaleOrderInstallment</returns>
        private List<SaleOrderInstallment> ParsePaymentPrepare(VtexSaleOrderRequest orderRequest)
        {
            // Only the case without payment data is mapped. It becomes a single digital
            // installment for the marketplace value in cents divided by 100, under the first
            // payment condition of that type, or 0 when there is none. When payment data is
            // present the list stays empty and the method throws below.
            List<SaleOrderInstallment> saleOrderInstallmentList = new List<SaleOrderInstallment>();

            //Caso não tenha informação dos pagamentos do pedido, é considerado pagamento digital
            var value = 0m;
            if (orderRequest.paymentData == null || orderRequest.paymentData.transactions == null)
            {
                SaleOrderInstallment saleOrderInstallment = new SaleOrderInstallment();
                B2cPaymentTypesEnum b2cPaymentTypesEnum = B2cPaymentTypesEnum.Pix;

                value = orderRequest.MarketplacePaymentValue / 100m;
                saleOrderInstallmentList.Add(new SaleOrderInstallment
                {
                    InstallmentNumber = 1,
                    PaymentConditionID = _lstPaymentCondition.FirstOrDefault(aa => aa.PaymentTypeID == (int)b2cPaymentTypesEnum)?.PaymentConditionID ?? 0,
                    PaymentTypeID = (int)b2cPaymentTypesEnum,
                    InstallmentCount = 1,
                    B2cSaleOrderPayment = new B2cSaleOrderPayment
                    {
                        B2cEcommerceSaleOrderPaymentID = 0
                    },
                    Date = DateTime.Now,
                    Value = value,
                    SaleValue = value,
                    Description = "Pagamento efetuado no e-Commerce [Pagamento Digital]"
                });
            };

            if (saleOrderInstallmentList.Count == 0)
            {
                throw new Exception("Nenhum pagamento mapeado no pedido");
            }

            return saleOrderInstallmentList;
        }

        /// <summary>
        /// Método para traduzir o tipo de pagamento entre o RalsaZo e o Vtex.
        /// </summary>
        /// <param name="eCommercePaymentType">Tipo de pagamento vindo do Vtex</param>
        /// <returns>B2cPaymentTypesEnum</returns>
        private B2cPaymentTypesEnum B2cPaymentTypeConvert(string eCommercePaymentType)
        {
            // Compares the trimmed, upper-cased Vtex name, so "creditCard" and " CREDITCARD " both
            // map to credit card. Any unknown name falls back to the bank invoice type. A null
            // name throws on Trim.
            switch (eCommercePaymentType.Trim().ToUpper())
            {
                case "DEBITCARD":
                    {
                        return B2cPaymentTypesEnum.CartaoDebito;
                    }

                case "CREDITCARD":
                    {
                        return B2cPaymentTypesEnum.CartaoCredito;

                    }
                case "PIX":
                    {
                        return B2cPaymentTypesEnum.Pix;

                    }
                case "BANKINVOICE":
                    {
                        return B2cPaymentTypesEnum.Boleto;
                    }
                default:
                    {
                        return B2cPaymentTypesEnum.Boleto;
                    }
            }
        }

        #endregion

        #region Methods Parse Prepare [SaleOrderItem]

        /// <summary>
        /// Método para preencher dados de produtos de um pedido mapeado de um e-Commerce.
        /// </summary>
        /// <param name="orderRequest">Objeto da requisição para mapeamento</param>
        /// <returns>List<SaleOrderItem></returns>
        private List<SaleOrderItem> ParseItemPrepare(VtexSaleOrderRequest orderRequest)
        {
            var methodBase = System.Reflection.MethodBase.GetCurrentMethod();
            string loggerMessage = "Importação do pedido Vtex [" + orderRequest.MarketplaceOrderId + "] - Produto";

            List<SaleOrderItem> itemList = new List<SaleOrderItem>();

            try
            {
                // A null item list yields an empty result, which ParseSaleOrderPrepare then
                // rejects.
                if (orderRequest.Items != null)
                {
                    int order = 0;
                    _logger.WriteMessage(loggerMessage, "Preparando dados dos produtos do pedido", methodBase);
                    foreach (var orderItem in orderRequest.Items)
                    {
                        // order is the item's 1-based position in the request, stored on each sale
                        // order item.
                        order++;
                        _logger.WriteMessage(loggerMessage + " B2C [" + orderItem.Id + "]", "Validando o produto B2C [" + orderItem.Id + "]", methodBase);

                        B2cItem b2cItem = null;
                        Item item = null;
                        ItemGrid itemGrid = null;

                        // The Vtex item id is looked up in the preloaded mappings first. An
                        // unknown id falls back to the local barcode, and the item found is saved
                        // as a new mapping at once, so later orders find it directly.
                        b2cItem = _b2cItemList.Where(aa => aa.B2cItemRefId == orderItem.Id).FirstOrDefault();

                        if (b2cItem == null)
                        {
                            item = _itemBusiness.GetByBarcode(orderItem.Barcode);
                            if (item == null)
                            {
                                throw new Exception("Produto B2C [" + orderItem.Barcode + "] não integrado com o e-Commerce");
                            }

                            b2cItem = new B2cItem()
                            {
                                ItemID = item.ItemID,
                                HasGrid = false,
                                ItemB2cBarCode = orderItem.Barcode,
                                ItemB2cName = item.Name,
                                B2cItemRefId = orderItem.Id,
                                ItemB2cCurrentStock = 0,
                                ItemB2cValue = Decimal.Parse(orderItem.Price.ToString("0:##").Replace(":", "."), System.Globalization.CultureInfo.InvariantCulture),
                                Item = item
                            };

                            _b2cIntegrationBusiness.ItemSave(b2cItem);
                        }

                        // The item is reloaded by id even when it was just found by barcode, so
                        // both paths continue with the same freshly loaded Item.
                        item = _itemBusiness.Get(b2cItem.ItemID.Value);
                        if (item == null)
                        {
                            throw new Exception($"Produto id [{b2cItem.ItemID}] não encontrado");
                        }

                        // The suffix is added to the loaded item's name, and that name is copied
                        // into the sale order item.
                        item.Name = item.Name + " - Avulso";

                        // The unit comes from the preloaded unit list. A unit missing from that
                        // list throws and aborts the whole order.
                        ItemUnit itemUnit = _itemUnitList.Where(aa => aa.ItemUnitID == item.ItemUnitID)?.FirstOrDefault();
                        if (itemUnit == null)
                        {
                            throw new Exception($"Unidade de medida [{item.ItemUnitID}] não encontrada");
                        }

                        _logger.WriteMessage(loggerMessage + " B2C [" + orderItem.Id + "]", "Preparando dados do produto B2C [" + orderItem.Id + "]", methodBase);

                        SaleOrderItem saleOrderItem = new SaleOrderItem
                        {
                            ItemID = item.ItemID,
                            ItemGridID = itemGrid?.ItemGridID ?? 0,
                            ItemUnitID = itemUnit.ItemUnitID,
                            Name = item.Name,
                            Amount = orderItem.Quantity,
                            Value = Decimal.Parse(orderItem.Price.ToString("0:##").Replace(":", "."), System.Globalization.CultureInfo.InvariantCulture),
                            Discount = 0,
                            GTIN = item.BarCode,
                            Item = item,
                            ItemGrid = itemGrid,
                            ItemUnit = itemUnit,
                            Observation = string.Format("Produto de pedido efetuado no e-Commerce {0} [{1}]", _b2cConfiguration.B2cPlatformID, orderRequest.MarketplaceOrderId),
                            Order = order,
                            B2cSaleOrderItem = new B2cSaleOrderItem()
                            {
                                B2cItemRefId = orderItem.Id
                            }
                        };

                        // Subtotal and total are both unit value times quantity, with no discount:
                        // 19.90 x 3 = 59.70.
                        saleOrderItem.Subtotal = saleOrderItem.Value * saleOrderItem.Amount;
                        saleOrderItem.Total = saleOrderItem.Value * saleOrderItem.Amount;

                        itemList.Add(saleOrderItem);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure, including the explicit throws above, is logged and rethrown as a
                // plain Exception whose message carries the original text behind a prefix.
                string message = "Erro ao mapear dados do produto do pedido - [" + ex.Message + "]";
                _logger.WriteError(ex, message, loggerMessage, methodBase);
                throw new Exception(message);
            }

            return itemList;
        }

        #endregion

        #region Methods Parse Prepare [ClientAddress]

        /// <summary>
        /// Método para preencher dados de endereço a partir da entrega de pedido mapeado de um e-Commerce.
        /// </summary>
        /// <param name="shippingAddress">Objeto contendo os dados do endereço</param>
        /// <returns>ClientAddress</returns>
        private ClientAddress ParseClientDeliveryAddressPrepare(Address shippingAddress)
        {
            //Address
            if (string.IsNullOrEmpty(shippingAddress.Street))
            {
                // Fields are checked in this order: street, number, neighborhood, city, state,
                // postal code. The first missing one throws, so the message names only that field.
                throw new InvalidOperationException("É obrigatório o endereço de entrega para inclusão do pedido");
            }

            //Number
            if (string.IsNullOrEmpty(shippingAddress.Number))
            {
                throw new InvalidOperationException("É obrigatório o número de entrega para inclusão do pedido");
            }

            //District
            if (string.IsNullOrEmpty(shippingAddress.Neighborhood))
            {
                throw new InvalidOperationException("É obrigatório o bairro de entrega para inclusão do pedido");
            }

            //City
            if (string.IsNullOrEmpty(shippingAddress.City))
            {
                throw new InvalidOperationException("É obrigatória a cidade de entrega para inclusão do pedido");
            }

            //State
            if (string.IsNullOrEmpty(shippingAddress.State))
            {
                throw new InvalidOperationException("É obrigatório o estado de entrega para inclusão do pedido");
            }

            //Zipcode
            if (string.IsNullOrEmpty(shippingAddress.PostalCode))
            {
                throw new InvalidOperationException("É obrigatório o CEP de entrega para inclusão do pedido");
            }

            // The zipcode lookup only supplies the city IBGE code, which is 0 when the lookup
            // returns nothing. The stored zipcode is reduced to digits and reformatted.
            ZipcodeAddressInfo zipcodeInformation = _locationBusiness.GetZipcodeAddressInfo(shippingAddress.PostalCode);
            ClientAddress clientDeliveryAddress = new ClientAddress
            {
                B2cSaleOrderAddress = new B2cSaleOrderAddress { },
                AddressTypeID = 3, //Entrega
                Address = shippingAddress.Street,
                Number = shippingAddress.Number,
                Complement = shippingAddress.Complement,
                District = shippingAddress.Neighborhood,
                City = shippingAddress.City,
                State = shippingAddress.State,
                Country = "Brasil",
                Zipcode = RalsaZo.Library.Validation.FormatZipcode(shippingAddress.PostalCode.OnlyNumbers()),
                CityIbgeCode = zipcodeInformation?.Ibgecode ?? 0,
                IsActive = true,
                IsDefault = true,
                RecipientName = shippingAddress.ReceiverName,
            };

            return clientDeliveryAddress;
        }

        /// <summary>
        /// Método para preencher dados de endereço a partir da cobrança de pedido mapeado de um e-Commerce.
        /// </summary>
        /// <param name="billingAddress">Objeto contendo os dados do endereço</param>
        /// <returns>ClientAddress</returns>
        private ClientAddress ParseClientBillingAddressPrepare(BillingAddress billingAddress)
        {
            //Address
            if (string.IsNullOrEmpty(billingAddress.Street))
            {
                throw new InvalidOperationException("É obrigatório o endereço de cobrança para inclusão do pedido");
            }

            //Number
            if (string.IsNullOrEmpty(billingAddress.Number))
            {
                throw new InvalidOperationException("É obrigatório o número de cobrança para inclusão do pedido");
            }

            //District
            if (string.IsNullOrEmpty(billingAddress.Neighborhood))
            {
                throw new InvalidOperationException("É obrigatório o bairro de cobrança para inclusão do pedido");
            }

            //City
            if (string.IsNullOrEmpty(billingAddress.City))
            {
                throw new InvalidOperationException("É obrigatória a cidade de cobrança para inclusão do pedido");
            }

            //State
            if (string.IsNullOrEmpty(billingAddress.State))
            {
                throw new InvalidOperationException("É obrigatório o estado de cobrança para inclusão do pedido");
            }

            //Zipcode
            if (string.IsNullOrEmpty(billingAddress.PostalCode))
            {
                throw new InvalidOperationException("É obrigatório o CEP de cobrança para inclusão do pedido");
            }

            // Same checks and mapping as the delivery address, except that no recipient name is
            // set.
            ZipcodeAddressInfo zipcodeInformation = _locationBusiness.GetZipcodeAddressInfo(billingAddress.PostalCode);
            ClientAddress clientDeliveryAddress = new ClientAddress
            {
                B2cSaleOrderAddress = new B2cSaleOrderAddress { },
                AddressTypeID = 3, // Cobrança
                Address = billingAddress.Street,
                Number = billingAddress.Number,
                Complement = billingAddress.Complement,
                District = billingAddress.Neighborhood,
                City = billingAddress.City,
                State = billingAddress.State,
                Country = "Brasil",
                Zipcode = RalsaZo.Library.Validation.FormatZipcode(billingAddress.PostalCode.OnlyNumbers()),
                CityIbgeCode = zipcodeInformation?.Ibgecode ?? 0,
                IsActive = true,
                IsDefault = true,
            };

            return clientDeliveryAddress;
        }

        #endregion

        #region Methods Parse Prepare [Client]

        private Client ParseClientPrepare(VtexSaleOrderRequest orderRequest, ClientAddress clientDeliveryAddress, ClientAddress clientBillingAddress)
        {
            System.Reflection.MethodBase methodBase = System.Reflection.MethodBase.GetCurrentMethod();
            string loggerMessage = "Importação do pedido Vtex [" + orderRequest.MarketplaceOrderId + "] - Cliente [" + orderRequest.ClientProfileData.Document + "]";

            _logger.WriteMessage(loggerMessage, "Preparando validações", methodBase);

            try
            {
                if (orderRequest.ClientProfileData != null)
                {
                    //Document
                    if (string.IsNullOrEmpty(orderRequest.ClientProfileData.Document))
                    {
                        throw new InvalidOperationException("É obrigatório o CPF do cliente para inclusão do pedido");
                    }

                    //Full Name
                    if (string.IsNullOrEmpty(orderRequest.ClientProfileData.FirstName) || string.IsNullOrEmpty(orderRequest.ClientProfileData.LastName))
                    {
                        throw new InvalidOperationException("É obrigatório o nome completo do cliente para inclusão do pedido");
                    }
                }

                //Email
                if (string.IsNullOrEmpty(orderRequest.ClientProfileData.Email))
                {
                    throw new InvalidOperationException("É obrigatório e-mail do cliente para inclusão do pedido");
                }

                string phone = null;
                if (!string.IsNullOrEmpty(orderRequest.ClientProfileData.Phone))
                {
                    // Keeps the final eleven digits when the phone ends with eleven consecutive
                    // digits: "+5511912345678" becomes "11912345678". A phone with separators near
                    // its end keeps its original text.
                    Regex regex = new Regex("\\d{11}$");
                    Match match = regex.Match(orderRequest.ClientProfileData.Phone);

                    phone = match.Success ? match.Value : orderRequest.ClientProfileData.Phone;
                }

                //Verificar se o cliente já foi integrado pelo e-Commerce através do mapeamento do ralsazo (CPF)
                string cpf = null;
                Client client = null;
                if (orderRequest.ClientProfileData != null)
                {
                    // The document digits are formatted with a CPF mask: 12345678901 becomes
                    // 123.456.789-01, and shorter numbers are zero-padded, so 123 becomes
                    // 000.000.001-23. A document with no digits throws on conversion.
                    cpf = Convert.ToUInt64(orderRequest.ClientProfileData.Document.OnlyNumbers()).ToString("000\\.000\\.000\\-00");
                    // The existing client is looked up by client type 1 and the formatted CPF.
                    client = _clientBusiness.CheckExistsByDocument(1, cpf, string.Empty);
                }
                _logger.WriteMessage(loggerMessage, "Verificar se o documento [" + cpf + "] do cliente existe", methodBase);

                if (client == null)
                {
                    _logger.WriteMessage(loggerMessage, "Preparando dados do cliente para inclusão", methodBase);

                    CompanyConfigurationBusiness companyConfigurationBusiness = new CompanyConfigurationBusiness(_installAttributes, _logger);
                    decimal clientCreditLimit = companyConfigurationBusiness.Get(1, false)?.ClientCreditLimit ?? 0;

                    List<ClientAddress> clientAddressList = null;
                    // A new client gets a single address when delivery and billing match by
                    // zipcode, number and complement, and both addresses otherwise.
                    if (clientDeliveryAddress.Zipcode == clientBillingAddress.Zipcode &&
                        clientDeliveryAddress.Number == clientBillingAddress.Number &&
                        clientDeliveryAddress.Complement == clientBillingAddress.Complement)
                    {
                        clientAddressList = new List<ClientAddress>() { clientDeliveryAddress };
                    }
                    else
                    {
                        clientAddressList = new List<ClientAddress>() { clientDeliveryAddress, clientBillingAddress };
                    }

                    client = new Client
                    {
                        ClientTypeID = 1, //Pessoa Física
                        Observation = "Cliente via integração Vtex | Pedido[" + orderRequest.MarketplaceOrderId + "]",
                        FinalConsumer = true,
                        CreditLimit = clientCreditLimit,
                        ClientAddressList = clientAddressList,
                        ClientDocumentList = new List<ClientDocument>(),
                        B2cClient = new B2cClient()
                        {
                            ClientEcommerceID = 0
                        }
                    };

                    if (orderRequest.ClientProfileData != null)
                    {
                        client.OfficialName = orderRequest.ClientProfileData.FirstName + " " + orderRequest.ClientProfileData.LastName;
                        client.Name = orderRequest.ClientProfileData.FirstName + " " + orderRequest.ClientProfileData.LastName;
                        client.PersonEntityType = PersonEntityTypesEnum.Individual;
                        client.Cpf = cpf;
                        client.Phone = phone;
                        client.Mobile = phone;
                        client.Email = orderRequest.ClientProfileData.Email;
                    }
                }
                else
                {
                    //Endereços entrega/cobrança
                    _logger.WriteMessage(loggerMessage, "Preparando dados dos endereços do cliente [" + client.ClientID + "] para atualização", methodBase);

                    // An existing client's names are overwritten with the names from the order.
                    client.OfficialName = orderRequest.ClientProfileData.FirstName + " " + orderRequest.ClientProfileData.LastName;
                    client.Name = orderRequest.ClientProfileData.FirstName + " " + orderRequest.ClientProfileData.LastName;

                    var clientDeliveryAddressExists = client.ClientAddressList?.Where(aa => aa.Zipcode == clientDeliveryAddress.Zipcode && aa.Number == clientDeliveryAddress.Number && aa.Complement == clientDeliveryAddress.Complement)?.FirstOrDefault();
                    // An address is added only when none of the client's addresses matches it by
                    // zipcode, number and complement. A match that lacks integration data receives
                    // the new address's integration object.
                    if (clientDeliveryAddressExists == null)
                    {
                        client.ClientAddressList.Add(clientDeliveryAddress);
                    }

                    if (clientDeliveryAddressExists != null && clientDeliveryAddressExists.B2cSaleOrderAddress == null)
                    {
                        clientDeliveryAddressExists.B2cSaleOrderAddress = clientDeliveryAddress.B2cSaleOrderAddress;
                    }

                    var clientBillingAddressExists = client.ClientAddressList?.Where(aa => aa.Zipcode == clientBillingAddress.Zipcode && aa.Number == clientBillingAddress.Number && aa.Complement == clientBillingAddress.Complement)?.FirstOrDefault();
                    if (clientBillingAddressExists == null)
                    {
                        client.ClientAddressList.Add(clientBillingAddress);
                    }

                    if (clientBillingAddressExists != null && clientBillingAddressExists.B2cSaleOrderAddress == null)
                    {
                        clientBillingAddressExists.B2cSaleOrderAddress = clientBillingAddress.B2cSaleOrderAddress;
                    }

                    //Contatos (Telefone/Celular/E-mail)
                    _logger.WriteMessage(loggerMessage, "Preparando dados dos contatos do cliente [" + client.ClientID + "] para atualização", methodBase);
                    ParseClientContactPrepare(phone, orderRequest.ClientProfileData.Email, client);
                }

                return client;
            }
            catch (Exception ex)
            {
                string message = "Erro ao preparar o cliente - [" + ex.Message + "]";
                _logger.WriteError(ex, message, loggerMessage, methodBase);
                throw new Exception(message);
            }
        }

        private void ParseClientContactPrepare(string phone, string email, Client client)
        {
            ClientContact clientContact = new ClientContact();
            // Phone, mobile and email are each replaced only when the new value is non-empty,
            // differs from the current one, and does not already appear in the client's contact
            // list. Both phone and mobile are checked against the contacts' Phone field.
            if (!string.IsNullOrEmpty(phone) && client.Phone != phone)
            {
                var phoneExists = client.ClientContactList?.Where(aa => aa.Phone == phone)?.FirstOrDefault();
                if (phoneExists == null)
                {
                    client.Phone = phone;
                }
            }

            if (!string.IsNullOrEmpty(phone) && client.Mobile != phone)
            {
                var mobileExists = client.ClientContactList?.Where(aa => aa.Phone == phone)?.FirstOrDefault();
                if (mobileExists == null)
                {
                    client.Mobile = phone;
                }
            }

            if (!string.IsNullOrEmpty(email) && client.Email != email)
            {
                var emailExists = client.ClientContactList?.Where(aa => aa.Email == email)?.FirstOrDefault();
                if (emailExists == null)
                {
                    client.Email = email;
                }
            }
        }

        #endregion

        #region Process Parse [Fulfillment]

        /// <summary>
        /// Rejects a null request or a null item list. It then answers one item entry and one
        /// logistics entry for each request line that has an enabled, linked mapping.
        /// </summary>
        private VtexSellerFulfillmentSimulationResponse ParseFulfillmentSimulation(VtexSellerFulfillmentSimulationRequest request, string merchantName, string merchantId)
        {
            if (request == null)
            {
                throw new Exception("Parse FulfillmentSimulationLocal com request null");
            }

            if (request.items == null)
            {
                throw new Exception("Parse FulfillmentSimulationLocal com items null");
            }

            // Local mappings price the request. A line without a mapping, or with no value, counts
            // as 0 in the total.
            List<B2cItem> itemList = _b2cIntegrationBusiness.B2cItemLocalList();
            var items = new List<VtexSellerFulfillmentSimulationItemResponse>();
            var logisticsInfos = new List<VtexSellerFulfillmentSimulationLogisticsInfoResponse>();

            // Example: lines of 2 x 10.00 and 1 x an unmapped id give totalItens = 20.00. This
            // total feeds the carrier fee in GetDeliverySlas.
            var totalItens = request.items
                    .Sum(i => {
                        var quantity = (decimal)i.quantity;
                        var price = itemList?.FirstOrDefault(iL => iL.B2cItemRefId == i.id)?.ItemB2cValue;
                        return  price == null ? 0 : quantity * price.Value;
                    });

            // isFirstTime starts false and becomes true after the first answered line. Only that
            // line's carrier option carries the computed fee; later lines get 0.
            bool isFirstTime = false;

            for (int index = 0; index < request.items.Count; index++)
            {
                var b2cItem = itemList.FirstOrDefault(i => i.B2cItemRefId == request.items[index].id);

                // Unmapped, unlinked or disabled lines are skipped without an entry. index still
                // follows the request position, so each entry keeps its request line's index.
                if (b2cItem == null)
                    continue;

                if (!b2cItem.ItemID.HasValue || !b2cItem.IsEnabled)
                    continue;

                //Necessário preenchimento da propriedade para localizar os níveis (depth) mapeados do produto e montar a descrição da vitrine do produto
                b2cItem.Item = new ItemBusiness(_installAttributes, _logger).Get(b2cItem.ItemID.Value);

                // Available stock is the amount at the configured stock location, matched ignoring
                // case, or 0 when none matches. It is truncated to an int for the logistics entry.
                var stockCurrent = b2cItem.Item.StockQueryLocationList?.FirstOrDefault(s => s?.Name?.Equals(this._b2cConfiguration.StockLocationName, StringComparison.CurrentCultureIgnoreCase) == true)?.AmountAvailable ?? 0;
                items.Add(new VtexSellerFulfillmentSimulationItemResponse(request.items[index], b2cItem, merchantName, merchantId, index));
                logisticsInfos.Add(new VtexSellerFulfillmentSimulationLogisticsInfoResponse(index, request.items[index].quantity, (int)stockCurrent, GetDeliverySlas(request.postalCode, totalItens, isFirstTime)));
                isFirstTime = true;

            }

            return new VtexSellerFulfillmentSimulationResponse(items, logisticsInfos, request.postalCode);
        }
 

        #endregion

        #endregion

        #region Public Methods

        #region Methods Override For Product

        public override UserQueueDataIntegration ItemDeleteToEcommerce(B2cItem b2cItem)
        {
            // Removes the suggestion on Vtex. A failed call throws from GetResponseAPI rather than
            // producing IsSuccess false.
            return new UserQueueDataIntegration()
            {
                IsSuccess = DeleteSuggestionProduct(b2cItem, out string request),
                DataRequest = request,
                DataResponse = null,
            };
        }

        #endregion

        #region Methods Override For Category

        public override List<B2cCategory> CategoryListFromECommerce()
        {
            return CategoryList();
        }

        #endregion 

        #region Methods Override For SaleOrder

        public override List<B2cSaleOrder> SaleOrderListFromECommerceAndPrepare(string stringRequest = null)
        {
            // An empty request gives an empty list. Otherwise the lookup lists are loaded first,
            // because ParseSaleOrderPrepare and its helpers read them.
            if (String.IsNullOrEmpty(stringRequest))
            {
                return new List<B2cSaleOrder>();
            }

            _itemUnitList = new ItemUnitBusiness(_installAttributes, _logger).List();
            // Only mappings linked to a local item are kept, so ParseItemPrepare can read
            // ItemID.Value without a null check.
            _b2cItemList = _b2cIntegrationBusiness.B2cItemList().Where(aa => aa.ItemID != null).ToList();
            _b2cItemGridList = _b2cIntegrationBusiness.B2cItemGridList().Where(aa => aa.ItemGridID != null).ToList();
            _lstPaymentCondition = new PaymentTypeBusiness(_installAttributes, _logger).PaymentConditionList();

            SaleOrder saleOrder = ParseSaleOrderPrepare(stringRequest);
            return new List<B2cSaleOrder>() { saleOrder.B2cSaleOrder };
        }

        public override UserQueueDataIntegration SaleOrderStatusSendToECommerce(B2cSaleOrderStatus b2cSaleOrderStatus)
        {
            UserQueueDataIntegration userQueueDataIntegration = new UserQueueDataIntegration();

            // Only the status "Entregue", matched ignoring case, sends anything to Vtex. Every
            // other status reports success without a call.
            if (b2cSaleOrderStatus.CurrentSaleOrderStatus.Equals("Entregue", StringComparison.CurrentCultureIgnoreCase))
            {
                B2cSaleOrder b2cSaleOrder = _b2cIntegrationBusiness.B2cSaleOrderGetByOrderNumber(b2cSaleOrderStatus.OrderNumber);
                b2cSaleOrder.SaleOrder = _saleOrderBusiness.Get(b2cSaleOrderStatus.OrderAppId);

                // Uses the first invoice summary that is neither canceled nor denied. With none,
                // the invoice number sent is null.
                InvoiceIssueSummary invoiceIssueSummary = new InvoiceIssuerBusiness(_installAttributes, _logger).GetInvoiceIssueSummaryList(InvoiceSourceEnum.RalsaZo, b2cSaleOrder.SaleOrder.SaleOrderID)
                    .Where(aa => aa.Canceled == false && aa.Denied == false).FirstOrDefault();

                VtexSaleOrderInvoiceRequest vtexSaleOrderInvoiceRequest = ParseSaleOrderInvoice(b2cSaleOrder, invoiceIssueSummary);
                // The invoice is registered before the tracking update, which is addressed by that
                // invoice number.
                VtexSaleOrderInvoiceResponse vtexResponse = OrderInvoiceNotificationAPI(b2cSaleOrderStatus.OrderNumber, vtexSaleOrderInvoiceRequest);

                VtexSaleOrderTrackingRequest vtexSaleOrderTrackingRequest = new VtexSaleOrderTrackingRequest()
                {
                    deliveredDate = b2cSaleOrder.SaleOrder.DeliveryDate?.ToString("yyyy-MM-ddTHH:mm:ss") ?? DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"),
                    isDelivered = true
                };

                VtexSaleOrderTrackingResponse response = OrderUpdateTrackingStatus(b2cSaleOrderStatus.OrderNumber, invoiceIssueSummary?.InvoiceNumber.ToString(), vtexSaleOrderTrackingRequest);

                // Success requires both responses to carry an order id and a receipt. The logged
                // request and response join the two JSON bodies with a space.
                userQueueDataIntegration.IsSuccess = (vtexResponse != null && response != null &&
                    !string.IsNullOrEmpty(vtexResponse.orderId) && !string.IsNullOrEmpty(vtexResponse.receipt) &&
                    !string.IsNullOrEmpty(response.orderId) && !string.IsNullOrEmpty(response.receipt));

                userQueueDataIntegration.DataRequest = JsonHelper.Serialize(vtexSaleOrderInvoiceRequest, false, false, false) 
                    + " " + JsonHelper.Serialize(vtexSaleOrderTrackingRequest, false, false, false);

                userQueueDataIntegration.DataResponse = JsonHelper.Serialize(vtexResponse, false, false, false)
                    + " " + JsonHelper.Serialize(response, false, false, false);

                return userQueueDataIntegration;
            }

            userQueueDataIntegration.IsSuccess = true;
            return userQueueDataIntegration;
        }

        public override B2cSaleOrderStatus SaleOrderStatusFromECommerceAndPrepare(string b2cOrderNumber)
        {
            // Vtex statuses are not read back here; an empty status object is returned.
            return new B2cSaleOrderStatus();
        }

        #endregion

        #region Methods Override For ItemStock

        public override List<B2cItemStock> ItemStockListFromECommerceAndPrepare(string itemRefId = null)
        {
            // No stock is pulled from Vtex; the list is always empty.
            return new List<B2cItemStock>();
        }

        #endregion

        #region Methods Override For Item

        public override List<B2cItem> ItemListFromECommerceAndPrepare(string itemRefId = null)
        {
            // No items are pulled from Vtex; the list is always empty.
            return new List<B2cItem>();
        }

        public override UserQueueDataIntegration ItemSendToECommerce(B2cItem b2cItem)
        {
            // Sends the item as a change notification or as a full suggestion. The request text is
            // null when only the notification was needed.
            return new UserQueueDataIntegration()
            {
                IsSuccess = SendSuggestionProduct(b2cItem, out string request),
                DataRequest = request,
                DataResponse = null,
            };
        }

        public override UserQueueDataIntegration ItemStockSendToECommerce(B2cItemStock b2cItemStock)
        {
            // A stock change is pushed as a change notification for the SKU ref id. That
            // notification also triggers the price and inventory notifications.
            return new UserQueueDataIntegration()
            {
                IsSuccess = ChangeNotificationAPI(this.sellerID, b2cItemStock.B2cItemRefId),
            };
        }

        public override UserQueueDataIntegration ItemPriceSendToECommerce(B2cItemPrice b2cItemPrice)
        {
            // A price change uses the local item id as the SKU id and sends the same notification
            // as a stock change.
            return new UserQueueDataIntegration()
            {
                IsSuccess = ChangeNotificationAPI(this.sellerID, b2cItemPrice.ItemId.ToString()),
            };
        }

        public override UserQueueDataIntegration SaleOrderCancelSendToECommerce(B2cSaleOrderCancel b2cSaleOrderCancel)
        {
            UserQueueDataIntegration userQueueDataIntegration = new UserQueueDataIntegration();

            // Success means Vtex returned an order id. A failure status throws from GetResponseAPI
            // instead of returning false.
            VtexSaleOrderCancelResponse response = OrderCancelAPI(b2cSaleOrderCancel.OrderNumber);
            userQueueDataIntegration.IsSuccess = response != null && !string.IsNullOrEmpty(response.orderId);
            userQueueDataIntegration.DataRequest = null;
            userQueueDataIntegration.DataResponse = JsonHelper.Serialize(response, false, false, false);

            return userQueueDataIntegration;
        }

        public override List<B2cItem> ItemStatusFromEcommerceAndPrepare(List<B2cItem> b2cItems)
        {
            // Refreshes each item's suggestion status and denial message from Vtex in place.
            return GetSuggestionPrepareItem(b2cItems);
        }

        public override void ItemSendReviewToECommerce(B2cItem item)
        {
            // Resends the item for review with its current denial reason; the boolean result is
            // discarded.
            SendReviewSuggestionProduct(item);
        }

        #endregion

        #region Methods Public Vtex         

        /// <summary>
        /// Mapeamento do e-mail de um interessado para enviar para a loja Landaria, caso interessados no plugin.
        /// </summary>
        /// <param name="registerEmail">Objeto que apresenta os dados do interessado em adquirir o plugin Landaria.</param>
        public void SendRegisterEmail(VtexRegisterEmail registerEmail)
        {
            // Fills the partner template with the form values after HTML-encoding them. It then
            // mails the result from the install's redirect sender to a fixed partner recipient.
            if (registerEmail == null)
            {
                throw new ArgumentNullException(nameof(registerEmail), "O formulário está vazio");
            }

            try
            {
                string mailTemplate = Application.GetEmailTemplate("Partners\\Landaria.html", _installAttributes.SourceId);
                mailTemplate = mailTemplate.Replace("[Name]", System.Net.WebUtility.HtmlEncode(registerEmail.Name));
                mailTemplate = mailTemplate.Replace("[Email]", System.Net.WebUtility.HtmlEncode(registerEmail.Email));
                mailTemplate = mailTemplate.Replace("[Telefone]", System.Net.WebUtility.HtmlEncode(registerEmail.Telefone));
                mailTemplate = mailTemplate.Replace("[CNPJ]", System.Net.WebUtility.HtmlEncode(registerEmail.CNPJ));
                mailTemplate = mailTemplate.Replace("[EcommerceURL]", System.Net.WebUtility.HtmlEncode(registerEmail.EcommerceURL));

                EmailConfig emailConfig = EmailConfig.CreateFromAppSettings(null);
                emailConfig.FromAddress = new MailAddress(Application.GetEmailRedirectClient(_installAttributes.Domain, _installAttributes.SourceId));
                emailConfig.ToAddressList.Add(new MailAddress("marketplace@partner.example"));

                List<Attachment> attachmentPath = new List<Attachment>();
                string subject = "[" + Application.GetApplicationName(_installAttributes.SourceId) + " Contato RalsaZo - Landaria]";
                Application.SendEmail(_logger, emailConfig, subject, mailTemplate, true, attachmentPath);
            }  
            catch (Exception ex)
            {
                _logger.WriteError(ex, "Landaria -- erro no metado SendeRegisterEmail()", null, System.Reflection.MethodBase.GetCurrentMethod());
                // Any failure is logged and rethrown as ArgumentNullException carrying the
                // original message.
                throw new ArgumentNullException(nameof(registerEmail), ex.Message);
            }
        } 

        public void SendNotifiedSaleOrder(B2cPlatformEnum? b2CPlatformEnum, string orderId)
        {
            if (!b2CPlatformEnum.HasValue)
            {
                throw new ArgumentNullException(nameof(b2CPlatformEnum));
            }

            try
            {
                // The install record supplies the sender domain, the recipient address and the
                // link placed in the template. The platform name fills both the template and the
                // subject.
                RalsaZoMainDataAccess ralsaZoMainDataAccess = new RalsaZoMainDataAccess(this._installAttributes, this._logger);
                RalsaZo.Models.RalsaZoMain.Install install = ralsaZoMainDataAccess.Get(_installAttributes.ClientId);

                string mailTemplate = Application.GetEmailTemplate("Partners\\Vtex-SaleOrder-Notify.html", _installAttributes.SourceId);
                mailTemplate = mailTemplate.Replace("[PlatformEnum]", b2CPlatformEnum.ToString());
                mailTemplate = mailTemplate.Replace("[OrderId]", System.Net.WebUtility.HtmlEncode(orderId));
                mailTemplate = mailTemplate.Replace("[Link]", Application.GetInstallUrl(install.Domain, RalsaZo.Utils.Application.GetEnvironment(), _installAttributes.SourceId));
            
                EmailConfig emailConfig = EmailConfig.CreateFromAppSettings(null);
                emailConfig.FromAddress = new MailAddress(Application.GetEmailRedirectClient(install.Domain, _installAttributes.SourceId));
                emailConfig.ToAddressList.Add(new MailAddress(install.Email));

                List<Attachment> attachmentPath = new List<Attachment>();
                string subject = String.Format("[{0} Contato RalsaZo - {1}]", Application.GetApplicationName(_installAttributes.SourceId), b2CPlatformEnum);
                Application.SendEmail(_logger, emailConfig, subject, mailTemplate, true, attachmentPath);
            }
            catch (Exception ex)
            {
                string errorMessage = String.Format("{0} -- erro ao enviar email -- {1}", b2CPlatformEnum, ex.Message);
                _logger.WriteError(ex, String.Format("{0} -- erro ao enviar email", b2CPlatformEnum), null, System.Reflection.MethodBase.GetCurrentMethod());
                // Any failure is logged and rethrown as a plain Exception whose message names the
                // platform and the original error.
                throw new Exception(errorMessage);
            }
        }

        #endregion 

        #endregion
    }
}
