/*
 * Connects the ERP to an external e-commerce store over a JSON REST API. In one direction it posts
 * products with their SKUs, stock quantities, invoice data and cancellations. In the other it
 * turns incoming order and order-status payloads into ERP sale orders, clients, order lines and
 * instalments. Every send method follows the same pattern: build a request model, log it, post it
 * through the single RestClient built in the constructor, read the reply's success flag, and
 * return request text, response text and flag in a UserQueueDataIntegration. Order import runs
 * through SaleOrderPrepare, which validates the payload and then calls the address, client, item
 * and instalment helpers in that order before checking that the instalments add up to the order
 * total. Product sending also writes B2C item records and copies the joined store codes back onto
 * the ERP item.
 */
using RalsaZo.Business.Catalog;
using RalsaZo.Business.Location;
using RalsaZo.Business.Person;
using RalsaZo.Business.Sale;
using RalsaZo.DataAccess.Sale;
using RalsaZo.Models.B2cIntegration;
using RalsaZo.Models.B2cIntegration.Calindra;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;
using Tag = RalsaZo.Models.Sync.Tag;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Location;
using RalsaZo.Models.Person;
using RalsaZo.Models.Queue;
using RalsaZo.Models.Sale;
using RalsaZo.Utils;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Authenticators;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RalsaZo.Business.B2cIntegration
{
    /// <summary>
    /// Platform implementation of the PlatformBusiness hooks for one store. Products, stock,
    /// incoming orders, invoices and cancellations are handled here.
    /// ItemListFromECommerceAndPrepare, SaleOrderStatusFromECommerceAndPrepare and
    /// SaleOrderStatusSendToECommerce return an empty list, null or a success result without
    /// contacting the store. SaleOrderStatusUpdate is a public entry point outside the base hooks,
    /// used for status payloads pushed by the store.
    /// </summary>
    public class CalindraBusiness : PlatformBusiness
    {
        /// <summary>
        /// Installation context handed to every business and data-access object created in this
        /// class, so all of them read and write the same installation. Its ClientId is also part of
        /// the generated product codes.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        /// <summary>
        /// Every outgoing request body and incoming response body is logged before it is parsed, so
        /// the raw text is kept in the log even when parsing fails.
        /// </summary>
        private readonly Erp.Interfaces.Logging.ILogger logger;
        /// <summary>
        /// Store settings: the endpoint URL and credentials used to build the HTTP client, and the
        /// platform id that appears in log summaries and in observation texts on orders, lines,
        /// clients and instalments.
        /// </summary>
        private readonly B2cConfiguration _b2cConfiguration;
        /// <summary>
        /// Persistence helper for B2C items, grids, gifts and sale orders, and for payment receipt
        /// and cancellation. It is created with this instance, so it can call back into this
        /// platform.
        /// </summary>
        private readonly B2cIntegrationBusiness _b2cIntegrationBusiness;
        /// <summary>
        /// Used only for zipcode lookups that fill the IBGE city code of order addresses.
        /// </summary>
        private readonly LocationBusiness _locationBusiness;
        /// <summary>
        /// Single HTTP client shared by all send methods. The relative paths "products", "stocks"
        /// and "status" are resolved against the configured endpoint URL.
        /// </summary>
        private readonly RestClient _restClient;

        /// <summary>
        /// Order matters: _b2cConfiguration has to be assigned before B2cIntegrationBusiness is
        /// constructed because it is passed in. That helper receives this instance before
        /// _restClient has been assigned.
        /// </summary>
        public CalindraBusiness(InstallAttributes installAttributes, Erp.Interfaces.Logging.ILogger logger, B2cConfiguration b2cConfiguration)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            _b2cConfiguration = b2cConfiguration;
            // Kept as a field so the two address-preparation methods share one instance.
            _locationBusiness = new LocationBusiness(installAttributes, logger);
            _b2cIntegrationBusiness = new B2cIntegrationBusiness(installAttributes, logger, _b2cConfiguration, this);
            // Without an endpoint no client is created and every send call would fail on the null
            // client.
            if (!string.IsNullOrEmpty(_b2cConfiguration.EndpointURL))
            {
                // Every request sent through this client carries HTTP basic authentication with
                // the configured username and password.
                _restClient = new RestClient(new RestClientOptions(_b2cConfiguration.EndpointURL)
                {
                    Authenticator = new HttpBasicAuthenticator(_b2cConfiguration.Username, _b2cConfiguration.Password)
                });
                // A default header, so every request from this client declares a JSON content
                // type.
                _restClient.AddDefaultHeader("Content-Type", "application/json");
            }
        }

        #region Item
        /// <summary>
        /// Pushes one product to the store and records the result locally. Steps: check tags, fix
        /// the product code, build one SKU per size (or a single SKU), find or create the local B2C
        /// record and merge its grid entries, post, parse the reply, save the B2C record, and write
        /// the joined store codes into the ERP item. A product without the required tags returns a
        /// failed result without contacting the store.
        /// </summary>
        public override UserQueueDataIntegration ItemSendToECommerce(B2cItem b2cItem)
        {
            // The early return below leaves DataRequest unset and IsSuccess at its default, so the
            // queue sees a failure that carries only the message.
            UserQueueDataIntegration ret = new UserQueueDataIntegration();
            MethodBase methodBase = MethodBase.GetCurrentMethod();
            // Relative path, resolved against the endpoint URL that the client was built with.
            string endpointUrl = "products";
            // Sent to the store as the request's tenants list.
            List<string> lorlatixTags = null;
            // Service items are always sent with the single LORLATIX_BOX tag; other items need at
            // least one recognised tag or nothing is sent.
            if (b2cItem.Item.IsService)
            {
                lorlatixTags = new List<string>() { "LORLATIX_BOX" };
            }
            else
            {
                // For non-service items, the item's own tag names are filtered down to the
                // recognised set.
                lorlatixTags = LorlatixTagGet(b2cItem.Item.Tags);
                if (lorlatixTags == null)
                {
                    ret.DataResponse = string.Format("Produto [{0} - {1}] não possui a(s) tag(s) obrigatória(s). Envio para o e-Commerce não efetuado", b2cItem.Item.ItemID, b2cItem.Item.Name);
                    // Logged as an error even though no request was made; the message stored in
                    // ret is reused as the log detail.
                    logger.WriteError(null, "Erro no método ItemSentToEcommerce da Calindra -- não possui as tags obrigatórias", "POST " + endpointUrl + " " + ret.DataResponse, methodBase);
                    return ret;
                }
            }
            // The supplier name is the name of the company record returned by CompanyDataAccess,
            // read again on every send.
            string supplierName = new RalsaZo.DataAccess.Person.CompanyDataAccess(installAttributes, logger).Get().Name;
            // Items without a store reference get a generated code of the form
            // FENNOVIO_<client>_<item>, e.g. FENNOVIO_7_123. The same value is reused as the lookup key
            // below.
            b2cItem.Item.InternalCode = string.IsNullOrEmpty(b2cItem.B2cItemRefId) ? string.Format("FENNOVIO_{0}_{1}", installAttributes.ClientId, b2cItem.Item.ItemID) : b2cItem.B2cItemRefId;
            // The product code and every SKU code derive from the InternalCode just assigned on
            // the caller's Item, so that assignment has to happen before the request and
            // AddItemGrid run. The brand is upper-cased, and "OUTROS" is used when there is no
            // brand. The description falls back to the product name. validTax is always true.
            CalindraItemSendRequest request = new CalindraItemSendRequest()
            {
                name = b2cItem.Item.Name,
                code = b2cItem.Item.InternalCode,
                brandName = b2cItem.Item.Brand?.Name.ToUpper() ?? "OUTROS",
                description = !string.IsNullOrEmpty(b2cItem.Item.Description) ? b2cItem.Item.Description : b2cItem.Item.Name,
                supplierName = supplierName,
                validTax = true,
                tenants = lorlatixTags,
                skus = new List<CalindraItemGridSendRequest>()
            };
            // Collects one entry per SKU sent, with grid id, SKU code and SKU name. These entries
            // are later merged into the stored B2C record.
            List<B2cItemGrid> b2cItemGridList = new List<B2cItemGrid>();
            // Only grid items that actually have grid entries are sent per size. A non-grid item,
            // or a grid item with an empty list, sends one SKU named "Único" carrying the product
            // code.
            if (b2cItem.Item.InGrid && b2cItem.Item.ItemGridList.Count > 0)
            {
                // One SKU per size: when several grid entries share a size, only the first is
                // sent.
                var itemGridListGroupBySize = b2cItem.Item.ItemGridList.GroupBy(aa => aa.SizeID).ToList();
                foreach (var itemGridBySize in itemGridListGroupBySize)
                {
                    // Never null, because a group always holds at least one element.
                    ItemGrid itemGrid = itemGridBySize.FirstOrDefault();
                    // Presets the grid's code from the stored B2C grid reference with the same
                    // grid id, or null when there is none. For generated FENNOVIO product codes,
                    // AddItemGrid then replaces it with "<product>-<gridId>".
                    itemGrid.InternalCode = b2cItem.B2cItemGridList?.FirstOrDefault(aa => aa.ItemGridID == itemGridBySize.FirstOrDefault().ItemGridID)?.B2cItemGridRefId;
                    // AddItemGrid may overwrite itemGrid.InternalCode, so the code used below
                    // comes from variacao, not from the stored reference.
                    CalindraItemGridSendRequest variacao = AddItemGrid(b2cItem.Item, itemGrid, "Tamanho", itemGrid.Size.Name);
                    // The SKU name is "<product> - <size>" and its variation is "Tamanho" with the
                    // size name as value.
                    request.skus.Add(variacao);
                    // Remembers which ERP grid produced which store SKU code, so orders can later
                    // be mapped back to the grid.
                    b2cItemGridList.Add(new B2cItemGrid
                    {
                        ItemGridID = itemGridBySize.FirstOrDefault().ItemGridID,
                        B2cItemGridRefId = variacao.code,
                        ItemGridB2cName = variacao.name
                    });
                }
            }
            else
            {
                // Called with the item alone, so variationCode and variationValue are null.
                // B2cItemPrepare later reads that null as "no grid".
                request.skus.Add(AddItemGrid(b2cItem.Item));
            }
            // Looks up by the product code, so an existing B2C record is updated instead of
            // inserting a second one.
            B2cItem b2cItemErp = _b2cIntegrationBusiness.B2cItemGet(b2cItem.Item.InternalCode);
            // A new record takes its bar code from the first SKU's ean, which AddItemGrid always
            // fills from the item's own bar code.
            if (b2cItemErp == null)
            {
                // The record is not saved yet; B2cItemInsertUpdateList below writes it after the
                // post.
                b2cItemErp = new B2cItem()
                {
                    B2cItemRefId = b2cItem.Item.InternalCode,
                    ItemID = b2cItem.Item.ItemID,
                    ItemB2cBarCode = request.skus.FirstOrDefault().ean
                };
            }
            // The stored name is refreshed for both new and existing records.
            b2cItemErp.ItemB2cName = request.name;
            // When no grid SKU was built, the record's grid list and HasGrid are left as they
            // were.
            if (b2cItemGridList.Count > 0)
            {
                b2cItemErp.HasGrid = true;
                // A positive B2cItemID means the record was loaded from storage rather than
                // created above.
                if (b2cItemErp.B2cItemID > 0)
                {
                    foreach (var itemGrid in b2cItemGridList)
                    {
                        // A sent SKU with no stored record (a variation added since) gets a new
                        // one of this item. The matched entry is also added again to the same
                        // list.
                        var b2cItemGridErpExists = b2cItemErp.B2cItemGridList.FirstOrDefault(aa => aa.B2cItemGridRefId == itemGrid.B2cItemGridRefId)
                            ?? new B2cItemGrid { B2cItemID = b2cItemErp.B2cItemID };
                        // Existing and newly created grid entries both take the current grid id,
                        // SKU code and name.
                        b2cItemGridErpExists.ItemGridID = itemGrid.ItemGridID;
                        b2cItemGridErpExists.B2cItemGridRefId = itemGrid.B2cItemGridRefId;
                        b2cItemGridErpExists.ItemGridB2cName = itemGrid.ItemGridB2cName;
                        b2cItemErp.B2cItemGridList.Add(b2cItemGridErpExists);
                    }
                }
                else
                {
                    // A new record takes the list as built. Its entries have no B2cItemID yet,
                    // because the parent has none either.
                    b2cItemErp.B2cItemGridList = b2cItemGridList;
                }
            }
            //Send
            string jsonRequest = JsonHelper.Serialize(request, false, false, false);
            logger.WriteMessage("POST " + endpointUrl + " - Request body", jsonRequest, methodBase);
            // The same request setup (relative path, POST, JSON body) is repeated in every send
            // method of this class.
            var restRequest = new RestRequest(endpointUrl, Method.Post);
            restRequest.AddJsonBody(request);
            // With default options, RestSharp's Execute reports transport and HTTP errors on the
            // response rather than throwing. Only the body text is kept, so the status code is not
            // examined, and success depends entirely on the parsed body.
            string responseContent = _restClient.Execute(restRequest).Content;
            logger.WriteMessage("POST " + endpointUrl + " - Response content", responseContent, methodBase);
            // Pre-built so that a failed parse leaves a default object to read success from.
            CalindraItemSendResponse b2cItemSendResponse = new CalindraItemSendResponse();
            try
            {
                b2cItemSendResponse = JsonConvert.DeserializeObject<CalindraItemSendResponse>(responseContent);
            }
            catch (Exception ex)
            {
                // The error text includes the raw response and the exception message, so the log
                // shows what the store actually returned.
                string msgExc = string.Format("Erro no envio do produto [{0} - {1}] para o e-Commerce - Response [{2}] - Exception [{3}]", b2cItem.Item.ItemID, b2cItem.Item.Name, responseContent, ex.Message);
                logger.WriteError(ex, "POST " + endpointUrl, msgExc, methodBase);
            }
            // The local B2C record is saved whether or not the store accepted the product or its
            // response could be read.
            _b2cIntegrationBusiness.B2cItemInsertUpdateList(new List<B2cItem>() { b2cItemErp });
            // Reloads every B2C record linked to this item after the save, so the record just
            // written is included.
            List<B2cItem> b2cItemList = _b2cIntegrationBusiness.B2cItemGetByItemId(b2cItem.Item.ItemID);
            // Every store code linked to the item is stored as the item's internal code, joined
            // with " , ".
            string b2cItemAppIds = string.Join(" , ", b2cItemList.Select(aa => aa.B2cItemRefId).ToArray());
            ItemBusiness itemBusiness = new ItemBusiness(installAttributes, logger);
            // Overwrites the ERP item's internal code with the joined list. For example, two
            // linked records "A1" and "A2" give "A1 , A2".
            itemBusiness.SaveInternalCode(b2cItem.Item.ItemID, b2cItemAppIds);
            ret.DataRequest = jsonRequest;
            ret.DataResponse = responseContent;
            // success stays at its default when the response could not be parsed.
            ret.IsSuccess = b2cItemSendResponse.success;
            return ret;
        }

        /// <summary>
        /// Returns only the recognised tags, upper-cased; null (not empty) when the item has none,
        /// which callers use as the "do not send" signal.
        /// </summary>
        public List<string> LorlatixTagGet(List<Tag> itemTagList)
        {
            // Fixed set of recognised tag names. Intersect compares case-sensitively, which is why
            // item tag names are upper-cased first.
            var tagsLorlatix = new string[] { "MUNDO_GEEK", "LORLATIX_BOX", "HARRY_POTTER" };
            // Intersect also removes duplicates. For example, tags "Mundo_Geek", "mundo_geek" and
            // "Outro" give ["MUNDO_GEEK"]. A null tag list gives a null result here.
            var itemTagListB2c = itemTagList?.Select(aa => aa.Name.ToUpper()).Intersect(tagsLorlatix).ToList();
            // The null test on itemTagList comes first, so when the list is null the check
            // short-circuits before Count is read on the null intersect result.
            if (itemTagList == null || itemTagList.Count == 0 || itemTagListB2c.Count == 0)
            {
                return null;
            }
            return itemTagListB2c;
        }

        /// <summary>
        /// Rebuilds a B2cItem record from the JSON of a product request built by
        /// ItemSendToECommerce. Stock and value fields are left null. HasGrid is true when the
        /// first SKU carries a variation code, which AddItemGrid sets only for size SKUs.
        /// </summary>
        internal B2cItem B2cItemPrepare(int itemId, string itemRequest)
        {
            MethodBase methodBase = MethodBase.GetCurrentMethod();
            string resumeText = string.Format("Processar fila de integração e-Commerce (B2C) [{0}] - Produto [{1}]", _b2cConfiguration.B2cPlatformID, itemId);
            // Invalid JSON throws here, and this method has no catch.
            CalindraItemSendRequest request = JsonConvert.DeserializeObject<CalindraItemSendRequest>(itemRequest);
            logger.WriteMessage(resumeText, "Preparar dados enviados para gravar na tabela B2CItem - Produto B2C [" + request.code + " - " + request.name + "]", methodBase);
            // The first SKU decides both the bar code and HasGrid. ItemSendToECommerce always puts
            // at least one SKU in its request.
            CalindraItemGridSendRequest requestSku = request.skus.FirstOrDefault();
            // The record has no B2cItemID, so it describes the product as sent rather than a
            // stored row.
            B2cItem b2cItem = new B2cItem()
            {
                B2cItemRefId = request.code,
                ItemB2cBarCode = requestSku.ean,
                ItemB2cName = request.name,
                ItemB2cCurrentStock = null,
                ItemB2cValue = null,
                ItemID = itemId,
                ItemCurrentStock = null,
                HasGrid = requestSku.variationCode != null,
                B2cItemGridList = new List<B2cItemGrid>()
            };
            if (b2cItem.HasGrid)
            {
                foreach (var requestSkuGrid in request.skus)
                {
                    string requestSkuId = requestSkuGrid.code;
                    // Grid id is recovered by removing the product code from the SKU code; e.g.
                    // "FENNOVIO_7_123-45" minus "FENNOVIO_7_123" leaves "-45", which int.Parse reads as -45.
                    int itemGridId = int.Parse(requestSkuId.Replace(request.code, ""));
                    // The SKU name is stored as both the B2C grid name and the grid name.
                    b2cItem.B2cItemGridList.Add(new B2cItemGrid
                    {
                        ItemGridID = itemGridId,
                        B2cItemGridRefId = requestSkuId,
                        ItemGridB2cName = requestSkuGrid.name,
                        ItemGridCurrentStock = null,
                        ItemGridName = requestSkuGrid.name,
                        ItemGridB2cCurrentStock = null
                    });
                }
            }
            // The summary text includes the platform id and the ERP item id so queue log entries
            // can be grouped.
            logger.WriteMessage(resumeText, string.Format("Dados preparados para gravar na tabela B2CItem - Produto [{0} - {1}]", b2cItem.ItemID, b2cItem.ItemB2cName), methodBase);
            return b2cItem;
        }

        /// <summary>
        /// Builds one store SKU. For a grid it may rewrite itemGrid.InternalCode on the caller's
        /// object, and ItemSendToECommerce relies on the returned code rather than on the stored
        /// reference. Dimensions are rounded up to whole numbers. Gross weight is multiplied by
        /// 1000, for example 0.35 becomes 350.
        /// </summary>
        private CalindraItemGridSendRequest AddItemGrid(Item item, ItemGrid itemGrid = null, string variationCode = null, string variantionValue = null)
        {
            // For example, item "Caneca" with size "G" gives "Caneca - G".
            var skuName = itemGrid == null ? item.Name : item.Name + " - " + itemGrid.Size.Name;
            if (itemGrid != null)
            {
                var itemGridId = itemGrid.ItemGridID;
                // Generated product codes give each size its own code, "<product>-<gridId>";
                // products with a store reference keep the grid's stored code.
                if (item.InternalCode.Contains(string.Format("FENNOVIO_{0}_", installAttributes.ClientId)))
                {
                    // For example, product code "FENNOVIO_7_123" and grid 45 give
                    // "FENNOVIO_7_123-45". B2cItemPrepare recovers the grid id from this shape.
                    itemGrid.InternalCode = string.Format("{0}-{1}", item.InternalCode, itemGrid.ItemGridID);
                }
            }
            // Every SKU gets the product's bar code as its ean, including size SKUs. The SKU code
            // is the grid code when a grid is present, otherwise the product code.
            CalindraItemGridSendRequest requestItemSku = new CalindraItemGridSendRequest
            {
                ean = item.BarCode,
                name = itemGrid == null ? "Único" : skuName,
                code = itemGrid?.InternalCode ?? item.InternalCode,
                description = !string.IsNullOrEmpty(item.Description) ? item.Description : skuName,
                variationCode = variationCode,
                variationValue = variantionValue,
                width = decimal.ToInt32(Math.Ceiling(item.Width)),
                height = decimal.ToInt32(Math.Ceiling(item.Heigth)),
                depth = decimal.ToInt32(Math.Ceiling(item.Length)),
                weight = item.GrossWeith * 1000,
                cost = item.Cost
            };
            // Dimensions pass through Math.Ceiling and then decimal.ToInt32, so 10.2 becomes 11. A
            // value outside the int range makes ToInt32 throw OverflowException.
            return requestItemSku;
        }

        /// <summary>
        /// Returns an empty list without any request, so nothing is imported from the store by this
        /// hook.
        /// </summary>
        public override List<B2cItem> ItemListFromECommerceAndPrepare(string itemRefId = null)
        {
            // Callers receive an empty list, never null.
            return new List<B2cItem>();
        }
        #endregion

        #region ItemStock
        /// <summary>
        /// Sends the stock quantity of one SKU. The SKU is the first grid stock entry when there is
        /// one, otherwise the item itself. The ERP item is reloaded to check its tags, and a
        /// product without recognised tags returns a failed result without a request.
        /// </summary>
        public override UserQueueDataIntegration ItemStockSendToECommerce(B2cItemStock b2cItemStock)
        {
            MethodBase methodBase = MethodBase.GetCurrentMethod();
            string endpointUrl = "stocks";
            // Only the first grid entry is used; any further entries in the list are not sent by
            // this call.
            var b2cItemGridStock = b2cItemStock.B2cItemGridStockList?.FirstOrDefault();
            // The first grid stock takes priority over the item-level values; item id 0 when
            // neither is present.
            int itemId = b2cItemGridStock?.ItemID ?? b2cItemStock?.ItemID ?? 0;
            // Used only to choose between the product and variation wording of the error message.
            int itemGridId = b2cItemGridStock?.ItemGridID ?? 0;
            // decimal.ToInt32 truncates toward zero, so 2.9 units are sent as 2.
            int quantity = decimal.ToInt32(b2cItemGridStock?.StockQuantity ?? b2cItemStock?.StockQuantity ?? 0);
            UserQueueDataIntegration ret = new UserQueueDataIntegration();
            //Valida se o produto possui tags obrigatórias do Lorlatix
            ItemBusiness itemBusiness = new ItemBusiness(installAttributes, logger);
            // The item is loaded by the resolved id to read its tags. The id is 0 when neither
            // stock object carries one.
            Item item = itemBusiness.Get(itemId);
            // Unlike ItemSendToECommerce there is no service-item shortcut here, so services also
            // need a recognised tag before their stock is sent.
            var lorlatixTags = LorlatixTagGet(item.Tags);
            if (lorlatixTags == null)
            {
                ret.DataResponse = string.Format("Produto [{0} - {1}] não possui a(s) tag(s) obrigatória(s). Envio do estoque para o e-Commerce não efetuado", itemId, item.Name);
                // Logged as an error although nothing was sent; DataRequest stays unset.
                logger.WriteError(null, "POST " + endpointUrl, ret.DataResponse, methodBase);
                return ret;
            }
            //Send
            CalindraStockSendRequest request = new CalindraStockSendRequest()
            {
                stocks = new List<CalindraStocksSendRequest>() {
                   new CalindraStocksSendRequest() {
                         // Sends the grid SKU code when there is one, otherwise the product code.
                         sku = b2cItemGridStock?.B2cItemGridRefId ?? b2cItemStock?.B2cItemRefId,
                         quantity = quantity,
                        },
                }
            };
            // Serialized only for the log and DataRequest; the body itself comes from AddJsonBody.
            string jsonRequest = JsonHelper.Serialize(request, false, false, false);
            logger.WriteMessage("POST " + endpointUrl + " - Request body", jsonRequest, methodBase);
            var restRequest = new RestRequest(endpointUrl, Method.Post);
            restRequest.AddJsonBody(request);
            // As with products, only the body text is read, so an HTTP error status shows up only
            // through the parsed success flag.
            string responseContent = _restClient.Execute(restRequest).Content;
            logger.WriteMessage("POST " + endpointUrl + " - Response content", responseContent, methodBase);
            // Pre-built so a failed parse still leaves a default object whose success flag is read
            // below.
            CalindraStockSendResponse b2cStockSendResponse = new CalindraStockSendResponse();
            try
            {
                b2cStockSendResponse = JsonConvert.DeserializeObject<CalindraStockSendResponse>(responseContent);
            }
            catch (Exception ex)
            {
                string msgExc = string.Empty;
                // itemGridId is 0 whenever there is no grid stock entry, which selects the product
                // wording.
                if (itemGridId == 0)
                {
                    msgExc = string.Format("Erro no envio do estoque do produto [{0} - {1}] para o e-Commerce - Response [{2}] - Exception [{3}]", itemId, item.Name, responseContent, ex.Message);
                }
                else
                {
                    msgExc = string.Format("Erro no envio do estoque da variação [{0} - {1} - {2}] para o e-Commerce - Response [{3}] - Exception [{4}]", itemId, itemGridId, item.Name, responseContent, ex.Message);
                }
                logger.WriteError(ex, "POST " + endpointUrl, msgExc, methodBase);
            }
            // Request and response text are returned even on failure, so the queue keeps both.
            ret.DataRequest = jsonRequest;
            ret.DataResponse = responseContent;
            // A reply that is not parsed leaves success at its default.
            ret.IsSuccess = b2cStockSendResponse.success;
            return ret;
        }

        /// <summary>
        /// Builds a partial B2cItem that carries only ids, the store reference and the new current
        /// stock, taken from the stock request that was sent. Other fields keep their defaults, so
        /// it carries only the stock values the sent request changed.
        /// </summary>
        internal B2cItem B2cItemStockPrepare(string stockRequest, B2cItemStock b2cItemStock)
        {
            MethodBase methodBase = MethodBase.GetCurrentMethod();
            string resumeText = string.Format("Processar fila de integração e-Commerce (B2C) [{0}] - Produto", _b2cConfiguration.B2cPlatformID, b2cItemStock.ItemID);
            // Only the first stock entry of the sent request is used; its quantity becomes the
            // recorded store stock.
            CalindraStocksSendRequest requestStocks = JsonConvert.DeserializeObject<CalindraStockSendRequest>(stockRequest).stocks.FirstOrDefault();
            // B2cItemID comes from the stock record, so the result identifies the existing B2C row
            // rather than a new one.
            B2cItem b2cItem = new B2cItem()
            {
                B2cItemID = b2cItemStock.B2cItemID,
                ItemID = b2cItemStock.ItemID,
                B2cItemRefId = b2cItemStock.B2cItemRefId,
                ItemB2cCurrentStock = requestStocks.quantity,
            };
            // The item id is added to the summary text in each log call through "{0} [{1}]".
            logger.WriteMessage(string.Format("{0} [{1}]", resumeText, b2cItemStock.ItemID), string.Format("Preparar dados enviados para atualizar estoque na tabela B2CItem [{0}]", b2cItem.B2cItemID), methodBase);
            // As in ItemStockSendToECommerce, only the first grid stock entry is considered.
            var b2cItemGrid = b2cItemStock.B2cItemGridStockList?.FirstOrDefault();
            if (b2cItemGrid != null)
            {
                // The same quantity is written to the item-level and the grid-level stock fields.
                b2cItem.HasGrid = true;
                b2cItem.B2cItemGridList = new List<B2cItemGrid>() {
                    new B2cItemGrid()
                    {
                        B2cItemGridID = b2cItemGrid.B2cItemGridID,
                        ItemGridID = b2cItemGrid.ItemGridID,
                        B2cItemGridRefId = b2cItemGrid.B2cItemGridRefId,
                        ItemGridB2cCurrentStock = requestStocks.quantity,
                    }
                };
            }
            logger.WriteMessage(string.Format("{0} [{1}]", resumeText, b2cItemStock.ItemID), string.Format("Dados preparados para atualizar estoque na tabela B2CItem [{0}]", b2cItem.B2cItemID), methodBase);
            return b2cItem;
        }
        #endregion

        #region SaleOrder
        /// <summary>
        /// Turns one order JSON into an ERP SaleOrder graph, with client, addresses, lines,
        /// instalments and a B2cSaleOrder holding the raw JSON. Nothing is saved here. Structural
        /// problems throw a plain Exception. Address validation throws InvalidOperationException.
        /// Client, item and instalment failures are wrapped with their own message prefixes.
        /// </summary>
        internal SaleOrder SaleOrderPrepare(string stringRequest)
        {
            MethodBase methodBase = MethodBase.GetCurrentMethod();
            logger.WriteMessage(string.Format("Integração e-Commerce (B2C) [{0}] - Pedido - Request", _b2cConfiguration.B2cPlatformID), stringRequest, methodBase);
            // Uses a string extension to deserialize; a null result is rejected on the next check.
            CalindraOrderRequest orderRequest = stringRequest.Deserialize<CalindraOrderRequest>();
            //Validações Json
            if (orderRequest == null)
                throw new Exception("Request null ou inválido");
            // The checks run from the outside in, so each message names the first missing level of
            // the payload.
            if (orderRequest.customer == null)
                throw new Exception("Customer null ou inválido");
            if (orderRequest.customer.type == null)
                throw new Exception("Customer.Type null ou inválido");
            // Exactly which of pf or pj applies is decided by checking pf first throughout; pf
            // wins if both are present.
            if (orderRequest.customer.type.pf == null && orderRequest.customer.type.pj == null)
                throw new Exception("Customer.Type.Pf e Customer.Type.Pj null ou inválido");
            // Shipping and billing are both required, even when they hold the same address.
            if (orderRequest.addresses == null)
                throw new Exception("Addresses null ou inválido");
            if (orderRequest.addresses.shipping == null)
                throw new Exception("Addresses.Shipping null ou inválido");
            if (orderRequest.addresses.billing == null)
                throw new Exception("Addresses.Billing null ou inválido");
            // The payment form feeds InstallmentPrepare, and the freight option feeds the delivery
            // date and the shipping method name.
            if (orderRequest.paymentForm == null)
                throw new Exception("PaymentForm null ou inválido");
            // choosenFreightOption is the store's own spelling of the field name.
            if (orderRequest.choosenFreightOption == null)
                throw new Exception("ChoosenFreightOption null ou inválido");
            // At least one of deliveries or items must be non-empty; both lists are processed if
            // both are present.
            if (orderRequest.deliveries == null || orderRequest.deliveries.Count == 0)
            {
                if (orderRequest.items == null || orderRequest.items.Count == 0)
                {
                    throw new Exception("Deliveries / Items null ou inválido");
                }
            }
            // A single delivery without orderLines rejects the whole order.
            if (orderRequest.deliveries != null && orderRequest.deliveries.Count > 0)
            {
                if ((orderRequest.deliveries.Where(aa => aa.orderLines == null)).Count() > 0)
                    throw new Exception("Deliveries.OrderLines null ou inválido");
            }
            // Each entry in items needs a productStore or a subscriptionItem, since one of them
            // supplies the product code that ItemPrepare looks up.
            if (orderRequest.items != null && orderRequest.items.Count > 0)
            {
                // With Count() > 0, a single offending entry is enough to throw.
                if (orderRequest.items.Where(aa => aa.productStore == null && aa.subscriptionItem == null).Count() > 0)
                    throw new Exception("Items.ProductStore e Items.SubscriptionItem null ou inválido");
            }
            //Correção de campos com value nulo
            if (string.IsNullOrEmpty(orderRequest.id))
                orderRequest.id = orderRequest._id;
            // For example, orderId 5021 becomes internalId "5021". The id and internalId fallbacks
            // must run before internalId is parsed below.
            if (string.IsNullOrEmpty(orderRequest.internalId))
                orderRequest.internalId = orderRequest.orderId.ToString();
            //Validar se pedido já foi processado anteriormente
            string resumeText = string.Format("Importação do pedido [{0}] [{1}]", _b2cConfiguration.B2cPlatformID, orderRequest.internalId);
            // internalId must be numeric; a non-numeric id throws FormatException here, before any
            // lookup.
            int saleOrderEcommerceIdInt = int.Parse(orderRequest.internalId);
            // The parsed value is the key stored as OrderEcommerceID and later used by
            // SaleOrderStatusUpdate.
            logger.WriteMessage(resumeText + " - Pedido", string.Format("Validar se pedido [{0}] já existe na tabela B2CSaleOrder", saleOrderEcommerceIdInt), methodBase);
            // An order already linked to an ERP order (OrderAppID > 0) is rejected, so
            // reprocessing the same payload cannot create a duplicate sale. A record with
            // OrderAppID 0 is allowed through.
            B2cSaleOrder b2cSaleOrderExists = _b2cIntegrationBusiness.B2cSaleOrderGetByB2cID(saleOrderEcommerceIdInt);
            // OrderAppID holds the linked ERP order id.
            if (b2cSaleOrderExists != null && b2cSaleOrderExists.OrderAppID > 0)
                throw new Exception(string.Format("Pedido [{0}] já criado anteriormente no ERP [{1}]", saleOrderEcommerceIdInt, b2cSaleOrderExists.OrderAppID));
            //Cliente
            int clientEcommerceIdInt;
            // Customer id is parsed leniently: a non-numeric value becomes 0 instead of failing.
            int.TryParse(orderRequest.customer._id, out clientEcommerceIdInt);
            // The customer id here appears only in logs; ClientPrepare parses it again for the
            // B2cClient link.
            logger.WriteMessage(string.Format("{0} - Cliente [{1}]", resumeText, clientEcommerceIdInt), "Preparando dados dos endereços", methodBase);
            // Address validation runs before client validation, so a missing address field is
            // reported even when the customer data is also incomplete. These exceptions are not
            // wrapped.
            ClientAddress clientDeliveryAddress = ClientDeliveryAddressPrepare(orderRequest.addresses.shipping);
            ClientAddress clientBillingAddress = ClientBillingAddressPrepare(orderRequest.addresses.billing);
            logger.WriteMessage(string.Format("{0} - Cliente [{1}]", resumeText, clientEcommerceIdInt), "Preparando dados do cliente", methodBase);
            // Returns either a new client built from the payload or an existing one found by
            // document and updated in memory.
            Client client = ClientPrepare(orderRequest, clientDeliveryAddress, clientBillingAddress);
            //Produto
            logger.WriteMessage(resumeText + " - Produtos", "Preparando dados dos produtos", methodBase);
            // Passed by reference so ItemPrepare can add the total of every gift line to it.
            decimal itemGiftDiscount = decimal.Zero;
            // The first unresolved SKU stops the import with a wrapped message.
            List<SaleOrderItem> saleOrderItemList = ItemPrepare(orderRequest, ref itemGiftDiscount);
            // Reachable when the lists exist but yield no lines and there are no gifts, for
            // example deliveries whose orderLines are all empty.
            if (saleOrderItemList.Count == 0)
                throw new Exception("Nenhum produto mapeado no pedido");
            //Pagamento
            logger.WriteMessage(resumeText + " - Pagamentos", "Preparando dados dos pagamentos", methodBase);
            // Instalments depend only on the payment form, not on the item totals computed above.
            List<SaleOrderInstallment> saleOrderInstallmentList = InstallmentPrepare(orderRequest);
            //Pedido
            logger.WriteMessage(resumeText + " - Pedido", "Preparando dados do pedido", methodBase);
            // Addresses are matched by zipcode, number and complement only; the street text is not
            // compared.
            ClientAddress clientBillingAddressMatch = client.ClientAddressList?.FirstOrDefault(aa => aa.Zipcode == clientBillingAddress.Zipcode &&
                                                                                                     aa.Number == clientBillingAddress.Number &&
                                                                                                     aa.Complement == clientBillingAddress.Complement);
            // The ?? 0 fallbacks in the order below cover a client whose address list is null or
            // has no matching address.
            ClientAddress clientDeliveryAddressMatch = client.ClientAddressList?.FirstOrDefault(aa => aa.Zipcode == clientDeliveryAddress.Zipcode &&
                                                                                                      aa.Number == clientDeliveryAddress.Number &&
                                                                                                      aa.Complement == clientDeliveryAddress.Complement);
            // When both are non-zero, total wins over totalAmount because it is assigned last.
            // Both zero leaves the total at zero.
            decimal saleOrderCalculateTotal = decimal.Zero;
            if (orderRequest.totalAmount != decimal.Zero)
            {
                saleOrderCalculateTotal = orderRequest.totalAmount;
            }
            if (orderRequest.total != decimal.Zero)
            {
                saleOrderCalculateTotal = orderRequest.total;
            }
            // Subtotal precedence: totalWithdrawal, then subTotal, then the sum of the mapped item
            // subtotals (gift lines included).
            decimal saleSaleOrderCalculateSubtotal = decimal.Zero;
            if (orderRequest.totalWithdrawal != decimal.Zero)
            {
                saleSaleOrderCalculateSubtotal = orderRequest.totalWithdrawal;
            }
            else if (orderRequest.subTotal != decimal.Zero)
            {
                saleSaleOrderCalculateSubtotal = orderRequest.subTotal;
            }
            else
            {
                // For example, lines with subtotals 90.00 and 30.00 give 120.00 when neither
                // totalWithdrawal nor subTotal is set.
                saleSaleOrderCalculateSubtotal = saleOrderItemList.Sum(aa => aa.Subtotal);
            }
            // Always zero here, so order discount fields carry only the gift value.
            decimal saleCalculateUnconditionalPlusConditionalDiscount = decimal.Zero;
            // Summed as decimals, so there is no floating-point drift in the equality test below.
            decimal saleCalculateInstallmentSum = saleOrderInstallmentList.Sum(aa => aa.Value);
            // Instalment values must add up exactly to the order total, cent for cent; any
            // truncation difference not absorbed by the last instalment rejects the whole order.
            if (saleOrderCalculateTotal != saleCalculateInstallmentSum)
            {
                throw new Exception(string.Format("O valor total do pagamento [R$ {0}] é diferente do valor total do pedido [R$ {1}]", saleCalculateInstallmentSum, saleOrderCalculateTotal));
            }
            // Client id 0 is used when the client has no id yet, which is the case for a newly
            // built client. Delivery date is the order date plus the freight option's days, for
            // example 5 days later for time 5. Shipping adds totalFreightAmount and freightTotal,
            // so a payload that fills only one of them still gives the full freight. Interest goes
            // to GeneralTaxes. The order is always created as Approved with e-commerce origins.
            // OrderEcommerceID parses internalId again and OrderNumber holds the tenant.
            SaleOrder saleOrder = new SaleOrder
            {
                ClientID = client.ClientID ?? 0,
                BillingAddressID = clientBillingAddressMatch?.ClientAddressID ?? 0,
                DeliveryAddressID = clientDeliveryAddressMatch?.ClientAddressID ?? 0,
                IssueDate = orderRequest.orderDate,
                DeliveryDate = orderRequest.orderDate.AddDays(orderRequest.choosenFreightOption.time),
                Subtotal = saleSaleOrderCalculateSubtotal,
                Shipping = orderRequest.totalFreightAmount + orderRequest.freightTotal,
                Discount = saleCalculateUnconditionalPlusConditionalDiscount + itemGiftDiscount,
                GeneralTaxes = orderRequest.totalInterestAmount,
                Total = saleOrderCalculateTotal,
                GeneralDiscount = saleCalculateUnconditionalPlusConditionalDiscount + itemGiftDiscount,
                TotalDiscountValue = saleCalculateUnconditionalPlusConditionalDiscount + itemGiftDiscount,
                Status = SaleOrderStatusEnum.Approved,
                Origin = SaleOrderOriginEnum.ECommerce,
                FinancialOrigin = FinancialOriginsEnum.EcommerceSalesOrder,
                Observation = string.Format("Pedido efetuado no e-Commerce {0} [{1}] [{2}]", _b2cConfiguration.B2cPlatformID, orderRequest.tenant, orderRequest.internalId),
                RecipientName = orderRequest.addresses.shipping.contactName,
                Client = client,
                BillingAddress = clientBillingAddressMatch,
                DeliveryAddress = clientDeliveryAddressMatch,
                EcommerceShippingMethod = new RalsaZo.Models.Sale.EcommerceShippingMethod
                {
                    Name = orderRequest.choosenFreightOption.freightName,
                },
                Items = saleOrderItemList,
                Installments = saleOrderInstallmentList,
                B2cSaleOrder = new B2cSaleOrder()
                {
                    OrderEcommerceID = int.Parse(orderRequest.internalId),
                    OrderNumber = orderRequest.tenant,
                    JsonRequest = stringRequest
                }
            };
            // Back-reference so the B2C record can reach its sale order when only the B2C list is
            // returned.
            saleOrder.B2cSaleOrder.SaleOrder = saleOrder;
            // Returned unsaved; the caller decides what to persist.
            return saleOrder;
        }

        /// <summary>
        /// Validates the customer fields and formats the CPF or CNPJ. It then looks the client up
        /// by document and builds a new client when there is no match, or updates the existing
        /// client's name, addresses and contacts when there is one. Every failure is logged and
        /// rethrown with the prefix "Erro ao preparar o cliente".
        /// </summary>
        private Client ClientPrepare(CalindraOrderRequest orderRequest, ClientAddress clientDeliveryAddress, ClientAddress clientBillingAddress)
        {
            MethodBase methodBase = MethodBase.GetCurrentMethod();
            int clientEcommerceIdInt;
            // Parsed the same lenient way as in SaleOrderPrepare, so a non-numeric store id links
            // the client as 0.
            int.TryParse(orderRequest.customer._id, out clientEcommerceIdInt);
            string resumeText = string.Format("Importação do pedido [{0}] [{1}] - Cliente [{2}]", _b2cConfiguration.B2cPlatformID, orderRequest.internalId, clientEcommerceIdInt);
            logger.WriteMessage(resumeText, "Preparando validações", methodBase);
            try
            {
                // The pf fields are checked first, and pj fields only when pf is absent.
                if (orderRequest.customer.type.pf != null)
                {
                    if (string.IsNullOrEmpty(orderRequest.customer.type.pf.cpf))
                    {
                        throw new InvalidOperationException("É obrigatório o CPF do cliente para inclusão do pedido");
                    }

                    if (string.IsNullOrEmpty(orderRequest.customer.type.pf.fullName))
                    {
                        throw new InvalidOperationException("É obrigatório o nome do cliente para inclusão do pedido");
                    }
                }
                else if (orderRequest.customer.type.pj != null)
                {
                    // A legal-person customer needs a CNPJ, a corporate name and a responsible
                    // person's name.
                    if (string.IsNullOrEmpty(orderRequest.customer.type.pj.cnpj))
                    {
                        throw new InvalidOperationException("É obrigatório o CNPJ da empresa para inclusão do pedido");
                    }
                    if (string.IsNullOrEmpty(orderRequest.customer.type.pj.corporateName))
                    {
                        throw new InvalidOperationException("É obrigatório o nome da empresa para inclusão do pedido");
                    }
                    if (string.IsNullOrEmpty(orderRequest.customer.type.pj.responsibleName))
                    {
                        throw new InvalidOperationException("É obrigatório o nome do responsável pela empresa para inclusão do pedido");
                    }
                }
                // The e-mail is required for both kinds of customer.
                if (string.IsNullOrEmpty(orderRequest.customer.email))
                {
                    throw new InvalidOperationException("É obrigatório e-mail do cliente para inclusão do pedido");
                }
                ClientBusiness clientBusiness = new ClientBusiness(installAttributes, logger);
                LocationBusiness locationBusiness = new LocationBusiness(installAttributes, logger);
                string phone = null;
                // A phone is built only when both DDD and number are present, for example DDD "11"
                // and number "987654321" give "11 987654321". Otherwise it stays null.
                if (!string.IsNullOrEmpty(orderRequest.customer.telephones?.main?.ddd))
                {
                    if (!string.IsNullOrEmpty(orderRequest.customer.telephones?.main?.number))
                    {
                        phone = orderRequest.customer.telephones.main.ddd + " " + orderRequest.customer.telephones.main.number;
                    }
                }
                string document = null;
                Client client = null;
                // Both document branches use the same pf-first order as the validation above, so
                // the document always belongs to the validated party.
                if (orderRequest.customer.type.pf != null)
                {
                    // Keeps digits only, then formats as a CPF mask, e.g. "123.456.789-01". A
                    // document with no digits makes Convert.ToUInt64 throw; leading zeros are
                    // restored by the mask.
                    document = Convert.ToUInt64(orderRequest.customer.type.pf.cpf.OnlyNumbers()).ToString(@"000\.000\.000\-00");
                    // The CPF goes in one slot of the lookup and the CNPJ slot is empty; the CNPJ
                    // branch reverses this.
                    client = clientBusiness.CheckExistsByDocument((int)ClientTypesEnum.Natural, document, string.Empty);
                }
                else if (orderRequest.customer.type.pj != null)
                {
                    // Same as the CPF step with the CNPJ mask, e.g. "12.345.678/0001-90".
                    document = Convert.ToUInt64(orderRequest.customer.type.pj.cnpj.OnlyNumbers()).ToString(@"00\.000\.000\/0000\-00");
                    client = clientBusiness.CheckExistsByDocument((int)ClientTypesEnum.ByLegalPerson, string.Empty, document);
                }
                logger.WriteMessage(resumeText, "Verificar se o documento [" + document + "] do cliente existe", methodBase);
                // A null client means no client with this formatted document exists.
                if (client == null)
                {
                    logger.WriteMessage(resumeText, "Preparando dados do cliente para inclusão", methodBase);
                    // The credit limit comes from the company configuration loaded with id 1, and
                    // is 0 when none is found.
                    decimal clientCreditLimit = new RalsaZo.Business.Configuration.CompanyConfigurationBusiness(installAttributes, logger).Get(1, false)?.ClientCreditLimit ?? decimal.Zero;
                    // For example, delivery and billing at the same zipcode, number and complement
                    // give a one-entry list.
                    List<ClientAddress> clientAddressList = null;
                    // Delivery and billing count as one address when zipcode, number and
                    // complement match, so a new client never gets a duplicate.
                    if (clientDeliveryAddress.Zipcode == clientBillingAddress.Zipcode && clientDeliveryAddress.Number == clientBillingAddress.Number && clientDeliveryAddress.Complement == clientBillingAddress.Complement)
                    {
                        clientAddressList = new List<ClientAddress>() { clientDeliveryAddress };
                    }
                    else
                    {
                        clientAddressList = new List<ClientAddress>() { clientDeliveryAddress, clientBillingAddress };
                    }
                    // ClientTypeID is Natural for both kinds of customer; PersonEntityType below
                    // is where they differ. B2cClient links the new client to the store customer
                    // id.
                    client = new Client
                    {
                        ClientTypeID = (int)ClientTypesEnum.Natural,
                        Observation = string.Format("Cliente via e-Commerce {0}", _b2cConfiguration.B2cPlatformID),
                        FinalConsumer = true,
                        CreditLimit = clientCreditLimit,
                        ClientAddressList = clientAddressList,
                        ClientDocumentList = new List<ClientDocument>(),
                        B2cClient = new B2cClient()
                        {
                            ClientEcommerceID = clientEcommerceIdInt
                        }
                    };
                    if (orderRequest.customer.type.pf != null)
                    {
                        client.OfficialName = orderRequest.customer.type.pf.fullName;
                        // The short name comes from the nickname and may be null.
                        client.Name = orderRequest.customer.type.pf.nickname;
                        client.PersonEntityType = PersonEntityTypesEnum.Individual;
                        client.Cpf = document;
                        client.Birthday = orderRequest.customer.type.pf.birthday;
                        // Any gender other than "FEMALE" (including null) maps to Male.
                        client.PersonGender = orderRequest.customer.type.pf.gender?.ToUpper() == "FEMALE" ? PersonGendersEnum.Female : PersonGendersEnum.Male;
                        // The one phone value fills both phone and mobile.
                        client.Phone = phone;
                        client.Mobile = phone;
                        client.Email = orderRequest.customer.email;
                    }
                    else if (orderRequest.customer.type.pj != null)
                    {
                        client.OfficialName = orderRequest.customer.type.pj.corporateName;
                        client.PersonEntityType = PersonEntityTypesEnum.Legal;
                        client.Cnpj = document;
                        client.Ie = orderRequest.customer.type.pj.stateInscription;
                        client.Im = orderRequest.customer.type.pj.municipalInscription;
                        // Legal-person clients are registered as not contributing ICMS.
                        client.IcmsContributorTypeID = (int)RalsaZo.Models.Fiscal.IcmsContributorType.NotContributor;
                        // The responsible person becomes the client's only contact and gets the
                        // order's phone and e-mail.
                        client.ClientContactList = new List<ClientContact>() {
                        new ClientContact()
                        {
                            Name = orderRequest.customer.type.pj.responsibleName,
                            Phone = phone,
                            Email = orderRequest.customer.email,
                        }
                    };
                    }
                }
                else
                {
                    // An existing client gets the order's name, any missing addresses and updated
                    // contacts. Its document and type are left as stored.
                    logger.WriteMessage(resumeText, string.Format("Preparando dados dos endereços do cliente [{0}] para atualização", client.ClientID), methodBase);
                    // For existing clients the name comes from pf when present, otherwise pj; pj
                    // must exist when pf is null, which the earlier validation guarantees.
                    client.OfficialName = orderRequest.customer.type.pf?.fullName ?? orderRequest.customer.type.pj.corporateName;
                    // For a pj customer pf is null, so this sets Name to null on the existing
                    // client.
                    client.Name = orderRequest.customer.type.pf?.nickname;
                    //Injeta endereço de entrega do pedido na lista de endereços de clietne caso ele não exista na lista
                    ClientAddress clientDeliveryAddressMatch = client.ClientAddressList?.Where(aa => aa.Zipcode == clientDeliveryAddress.Zipcode &&
                                                                                                     aa.Number == clientDeliveryAddress.Number &&
                                                                                                     aa.Complement == clientDeliveryAddress.Complement).FirstOrDefault();
                    if (clientDeliveryAddressMatch == null)
                    {
                        // ClientAddressList must not be null for an existing client here; the
                        // match above tolerates null but Add does not.
                        client.ClientAddressList.Add(clientDeliveryAddress);
                    }
                    // An existing address gets the order's B2C link only if it has none yet; an
                    // existing link is kept.
                    if (clientDeliveryAddressMatch != null && clientDeliveryAddressMatch.B2cSaleOrderAddress == null)
                    {
                        // Attaches the empty B2C link object that the address-preparation method
                        // created.
                        clientDeliveryAddressMatch.B2cSaleOrderAddress = clientDeliveryAddress.B2cSaleOrderAddress;
                    }
                    //Injeta endereço de cobrança do pedido na lista de endereços de clietne caso ele não exista na lista
                    ClientAddress clientBillingAddressMatch = client.ClientAddressList?.Where(aa => aa.Zipcode == clientBillingAddress.Zipcode &&
                                                                                                     aa.Number == clientBillingAddress.Number &&
                                                                                                     aa.Complement == clientBillingAddress.Complement).FirstOrDefault();
                    // When delivery and billing are the same address, the delivery one added above
                    // is found here, so no duplicate is added.
                    if (clientBillingAddressMatch == null)
                    {
                        client.ClientAddressList.Add(clientBillingAddress);
                    }
                    if (clientBillingAddressMatch != null && clientBillingAddressMatch.B2cSaleOrderAddress == null)
                    {
                        clientBillingAddressMatch.B2cSaleOrderAddress = clientBillingAddress.B2cSaleOrderAddress;
                    }
                    logger.WriteMessage(resumeText, string.Format("Preparando dados dos contatos do cliente [{0}] para atualização", client.ClientID), methodBase);
                    // Only existing clients go through ClientContactPrepare. New clients get phone
                    // and e-mail directly above.
                    ClientContactPrepare(phone, orderRequest.customer.email, client);
                }
                return client;
            }
            catch (Exception exc)
            {
                string excMessage = "Erro ao preparar o cliente - [" + exc.Message + "]";
                // The summary text identifies the order and customer id in the log entry.
                logger.WriteError(exc, excMessage, resumeText, methodBase);
                // Rethrows with only the message, so the original stack is only in the log.
                throw new Exception(excMessage);
            }
        }

        /// <summary>
        /// Every listed field is required; the address's IBGE code is looked up from the zipcode
        /// and is 0 when the lookup returns nothing.
        /// </summary>
        private ClientAddress ClientDeliveryAddressPrepare(CalindraOrderAddressRequest shippingAddress)
        {
            // The checks run in a fixed order, so the message names the first missing field.
            if (string.IsNullOrEmpty(shippingAddress.address))
            {
                throw new InvalidOperationException("É obrigatório o endereço de entrega para inclusão do pedido");
            }
            if (string.IsNullOrEmpty(shippingAddress.number))
            {
                throw new InvalidOperationException("É obrigatório o número de entrega para inclusão do pedido");
            }
            if (string.IsNullOrEmpty(shippingAddress.province))
            {
                throw new InvalidOperationException("É obrigatório o bairro de entrega para inclusão do pedido");
            }
            if (string.IsNullOrEmpty(shippingAddress.city))
            {
                throw new InvalidOperationException("É obrigatória a cidade de entrega para inclusão do pedido");
            }
            if (string.IsNullOrEmpty(shippingAddress.state))
            {
                throw new InvalidOperationException("É obrigatório o estado de entrega para inclusão do pedido");
            }
            if (string.IsNullOrEmpty(shippingAddress.zipCode))
            {
                throw new InvalidOperationException("É obrigatório o CEP de entrega para inclusão do pedido");
            }
            // The lookup gets the raw zipcode text, while the stored Zipcode is reduced to digits
            // and then formatted.
            ZipcodeAddressInfo zipcodeAddressInfo = _locationBusiness.GetZipcodeAddressInfo(shippingAddress.zipCode);
            // Each address gets a new, empty B2cSaleOrderAddress. Country is always "Brasil", and
            // the recipient is the shipping contact name.
            return new ClientAddress
            {
                B2cSaleOrderAddress = new B2cSaleOrderAddress(),
                AddressTypeID = (int)ClientAddressTypesEnum.Delivery,
                Address = shippingAddress.address,
                Number = shippingAddress.number,
                Complement = shippingAddress.complement,
                District = shippingAddress.province,
                City = shippingAddress.city,
                State = shippingAddress.state,
                Country = "Brasil",
                Zipcode = RalsaZo.Library.Validation.FormatZipcode(shippingAddress.zipCode.OnlyNumbers()),
                CityIbgeCode = zipcodeAddressInfo?.Ibgecode ?? 0,
                IsActive = shippingAddress.active,
                IsDefault = shippingAddress.main,
                RecipientName = shippingAddress.contactName
            };
        }

        /// <summary>
        /// Same rules as the delivery address, with the same messages; the address type set here is
        /// also Delivery.
        /// </summary>
        private ClientAddress ClientBillingAddressPrepare(CalindraOrderAddressRequest billingAddress)
        {
            // The messages here are the same as those of the delivery address.
            if (string.IsNullOrEmpty(billingAddress.address))
            {
                throw new InvalidOperationException("É obrigatório o endereço de entrega para inclusão do pedido");
            }
            if (string.IsNullOrEmpty(billingAddress.number))
            {
                throw new InvalidOperationException("É obrigatório o número de entrega para inclusão do pedido");
            }
            if (string.IsNullOrEmpty(billingAddress.province))
            {
                throw new InvalidOperationException("É obrigatório o bairro de entrega para inclusão do pedido");
            }
            if (string.IsNullOrEmpty(billingAddress.city))
            {
                throw new InvalidOperationException("É obrigatória a cidade de entrega para inclusão do pedido");
            }
            if (string.IsNullOrEmpty(billingAddress.state))
            {
                throw new InvalidOperationException("É obrigatório o estado de entrega para inclusão do pedido");
            }
            if (string.IsNullOrEmpty(billingAddress.zipCode))
            {
                throw new InvalidOperationException("É obrigatório o CEP de entrega para inclusão do pedido");
            }
            // The lookup uses the raw billing zipcode, as in the delivery variant.
            ZipcodeAddressInfo zipcodeAddressInfo = _locationBusiness.GetZipcodeAddressInfo(billingAddress.zipCode);
            // Unlike the delivery address, no RecipientName is set here.
            return new ClientAddress
            {
                B2cSaleOrderAddress = new B2cSaleOrderAddress(),
                AddressTypeID = (int)ClientAddressTypesEnum.Delivery,
                Address = billingAddress.address,
                Number = billingAddress.number,
                Complement = billingAddress.complement,
                District = billingAddress.province,
                City = billingAddress.city,
                State = billingAddress.state,
                Country = "Brasil",
                Zipcode = RalsaZo.Library.Validation.FormatZipcode(billingAddress.zipCode.OnlyNumbers()),
                CityIbgeCode = zipcodeAddressInfo?.Ibgecode ?? 0,
                IsActive = billingAddress.active,
                IsDefault = billingAddress.main
            };
        }

        /// <summary>
        /// Phone, mobile and email are replaced only when the value differs and no contact of the
        /// client already holds it.
        /// </summary>
        private void ClientContactPrepare(string phone, string email, Client client)
        {
            // For example, client phone "11 1111" and new phone "11 2222" that no contact holds:
            // Phone becomes "11 2222". If a contact already has "11 2222", Phone is left
            // unchanged.
            if (!string.IsNullOrEmpty(phone))
            {
                if (client.Phone != phone)
                {
                    if (client.ClientContactList?.Where(aa => aa.Phone == phone).FirstOrDefault() == null)
                    {
                        client.Phone = phone;
                    }
                }

            }
            // Mobile is compared with the same phone value, so a single order phone can update
            // both fields.
            if (!string.IsNullOrEmpty(phone))
            {
                if (client.Mobile != phone)
                {
                    if (client.ClientContactList?.Where(aa => aa.Phone == phone).FirstOrDefault() == null)
                    {
                        client.Mobile = phone;
                    }
                }
            }
            // The e-mail follows the same rule, checked against the contacts' e-mails.
            if (!string.IsNullOrEmpty(email))
            {
                if (client.Email != email)
                {
                    if (client.ClientContactList?.Where(aa => aa.Email == email).FirstOrDefault() == null)
                    {
                        client.Email = email;
                    }
                }
            }
        }

        /// <summary>
        /// Maps order lines to SaleOrderItem objects, first from deliveries, then from items, then
        /// from the gifts configured for the tenant. Each line is resolved through the B2C grid or
        /// item reference to the ERP item and its unit. The first failure stops the whole mapping
        /// and is rethrown with a prefix.
        /// </summary>
        private List<SaleOrderItem> ItemPrepare(CalindraOrderRequest orderRequest, ref decimal itemGiftDiscount)
        {
            MethodBase methodBase = MethodBase.GetCurrentMethod();
            string resumeText = string.Format("Importação do pedido [{0}] [{1}] - Produto", _b2cConfiguration.B2cPlatformID, orderRequest.internalId);
            // The full B2C item, grid and unit tables are loaded once per order and searched in
            // memory for each line.
            List<B2cItem> b2cItemList = _b2cIntegrationBusiness.B2cItemList();
            List<B2cItemGrid> b2cItemGridList = _b2cIntegrationBusiness.B2cItemGridList();
            ItemBusiness itemBusiness = new ItemBusiness(installAttributes, logger);
            // Loaded before the try block, so a failure here is not wrapped with this method's
            // message.
            List<ItemUnit> itemUnitList = new ItemUnitBusiness(installAttributes, logger).List();
            List<SaleOrderItem> saleOrderItemList = new List<SaleOrderItem>();
            try
            {
                if (orderRequest.deliveries != null)
                {
                    // The counter is declared outside the delivery loop, so it keeps counting
                    // across deliveries.
                    int saleOrderItemSequence = 0;
                    logger.WriteMessage(resumeText, "Preparando dados dos produtos do pedido", methodBase);
                    foreach (var orderDelivery in orderRequest.deliveries)
                    {
                        foreach (var orderDeliveryOrderLine in orderDelivery.orderLines)
                        {
                            // Line order numbers run across all deliveries, starting at 1.
                            saleOrderItemSequence++;
                            string itemSkuId = orderDeliveryOrderLine.skuId;
                            // Text used only to identify the line in log and error messages.
                            string itemSkuIdName = orderDeliveryOrderLine.skuId + " - " + orderDeliveryOrderLine.productName + " - " + orderDeliveryOrderLine.variation;
                            logger.WriteMessage(resumeText + " B2C [" + orderDeliveryOrderLine.skuId + "]", "Validando o produto B2C [" + itemSkuIdName + "]", methodBase);
                            B2cItem b2cItem = null;
                            B2cItemGrid b2cItemGrid = null;
                            Item item = null;
                            // Declared per line, so nothing carries over between delivery lines.
                            // In the test that follows, any non-empty variation other than "ÚNICO"
                            // (after upper-casing) takes the grid path. For example, "Tamanho: M"
                            // and "Cor: Azul" go to the grid path, while "Único" or an empty
                            // variation go to the simple path.
                            ItemGrid itemGrid = null;
                            //Caso produto possua grid
                            if (!string.IsNullOrEmpty(orderDeliveryOrderLine.variation) && (orderDeliveryOrderLine.variation.ToUpper().Contains("TAMANHO") || orderDeliveryOrderLine.variation.ToUpper() != "ÚNICO"))
                            {
                                // Variation lines are resolved through the grid reference, then to
                                // its parent B2C item; simple lines go straight through the item
                                // reference.
                                b2cItemGrid = b2cItemGridList.Where(aa => aa.B2cItemGridRefId == itemSkuId).FirstOrDefault();
                                // An unknown grid SKU fails the whole order instead of skipping
                                // the line.
                                if (b2cItemGrid == null)
                                    throw new Exception("Variação B2C [" + itemSkuIdName + "] não integrada com o e-Commerce");
                                // The parent B2C item is found by the grid's B2cItemID.
                                b2cItem = b2cItemList.Where(aa => aa.B2cItemID == b2cItemGrid.B2cItemID).FirstOrDefault();
                                if (b2cItem == null)
                                    throw new Exception("Produto B2C [" + itemSkuIdName + "] não integrado com o e-Commerce");
                                // A grid reference with no ERP grid id is rejected before the grid
                                // lookup.
                                if (b2cItemGrid.ItemGridID == null)
                                    throw new Exception("Variação B2C [" + itemSkuIdName + "] não encontrada ou não está ativa");
                                itemGrid = itemBusiness.GetItemGrid(b2cItemGrid.ItemGridID.Value);
                                if (itemGrid == null)
                                    throw new Exception(string.Format("Variação [{0}] não encontrada ou não está ativa", b2cItemGrid.ItemGridID));
                            }
                            else
                            {
                                // A simple line's skuId has to equal a stored product code.
                                b2cItem = b2cItemList.Where(aa => aa.B2cItemRefId == itemSkuId).FirstOrDefault();
                                if (b2cItem == null)
                                    throw new Exception("Produto B2C [" + itemSkuIdName + "] não integrado com o e-Commerce");
                            }
                            // The ERP item always comes from the B2C item, for grid and simple
                            // lines alike.
                            item = itemBusiness.Get(b2cItem.ItemID.Value);
                            if (item == null)
                                throw new Exception(string.Format("Produto id [{0}] não encontrado", b2cItem.ItemID));
                            // The item's unit has to exist in the loaded unit list; otherwise the
                            // order fails.
                            ItemUnit itemUnit = itemUnitList.Where(aa => aa.ItemUnitID == item.ItemUnitID).FirstOrDefault();
                            if (itemUnit == null)
                                throw new Exception(string.Format("Unidade de medida [{0}] não encontrada", item.ItemUnitID));
                            logger.WriteMessage(resumeText + " B2C [" + itemSkuId + "]", "Preparando dados do produto B2C [" + itemSkuIdName + "]", methodBase);
                            // Unit value is the list price. Discount is the per-unit discounts
                            // times the quantity. Subtotal and total are quantity times sale
                            // price. For example, quantity 2, list price 50, sale price 45 and
                            // unconditional discount 5 give Discount 10 and Subtotal 90.
                            SaleOrderItem saleOrderItem = new SaleOrderItem
                            {
                                ItemID = item.ItemID,
                                ItemGridID = itemGrid?.ItemGridID ?? 0,
                                ItemUnitID = itemUnit.ItemUnitID,
                                Name = orderDeliveryOrderLine.productName,
                                Amount = orderDeliveryOrderLine.quantity,
                                Value = orderDeliveryOrderLine.listPrice,
                                Discount = (orderDeliveryOrderLine.unconditionalDiscount + orderDeliveryOrderLine.conditionalDiscount) * orderDeliveryOrderLine.quantity,
                                Subtotal = orderDeliveryOrderLine.quantity * orderDeliveryOrderLine.salePrice,
                                Total = orderDeliveryOrderLine.quantity * orderDeliveryOrderLine.salePrice,
                                GTIN = item.BarCode,
                                Item = item,
                                ItemGrid = itemGrid,
                                ItemUnit = itemUnit,
                                Observation = string.Format("Produto de pedido efetuado no e-Commerce {0} [{1}]", _b2cConfiguration.B2cPlatformID, orderRequest.internalId),
                                Order = saleOrderItemSequence,
                                saleOrderItemEccomerceID = int.Parse(orderRequest.internalId),
                                B2cSaleOrderItem = new B2cSaleOrderItem()
                                {
                                    B2cItemRefId = itemSkuId,
                                }
                            };
                            // Lines are added in delivery order, with their sequence already set.
                            saleOrderItemList.Add(saleOrderItem);
                        }
                    }
                }
                // Runs as well as the delivery loop, so a payload with both lists contributes
                // lines from both.
                if (orderRequest.items != null)
                {
                    // The items list restarts its numbering at 1, so with both lists present order
                    // numbers repeat.
                    int saleOrderItemSequence = 0;
                    logger.WriteMessage(resumeText, "Preparando dados dos produtos do pedido", methodBase);
                    // Payload totals are used as given below, without recomputing them from
                    // quantity and price.
                    foreach (var orderItem in orderRequest.items)
                    {
                        saleOrderItemSequence++;
                        string itemSkuIdName = null;
                        string productCode = null;
                        // productStore takes precedence over subscriptionItem for the code and the
                        // log text.
                        if (orderItem.productStore != null)
                        {
                            productCode = orderItem.productStore.code;
                            itemSkuIdName = orderItem.productStore.id + " - " + orderItem.productStore.code + " - " + orderItem.productStore.productName + " - " + orderItem.productStore.name;
                        }
                        else if (orderItem.subscriptionItem != null)
                        {
                            productCode = orderItem.subscriptionItem.code;
                            itemSkuIdName = orderItem.subscriptionItem.id + " - " + orderItem.subscriptionItem.code + " - " + orderItem.subscriptionItem.name;
                        }
                        // A null productCode only makes the text below incomplete; the lookup that
                        // follows then finds no match and throws.
                        logger.WriteMessage(resumeText + " B2C [" + productCode + "]", "Validando o produto B2C [" + itemSkuIdName + "]", methodBase);
                        B2cItem b2cItem = null;
                        B2cItemGrid b2cItemGrid = null;
                        Item item = null;
                        ItemGrid itemGrid = null;
                        // In the items list only a productStore whose name contains "TAMANHO" is
                        // treated as a variation; a null name throws here.
                        if (orderItem.productStore != null && orderItem.productStore.name.ToUpper().Contains("TAMANHO"))
                        {
                            b2cItemGrid = b2cItemGridList.Where(aa => aa.B2cItemGridRefId == productCode).FirstOrDefault();
                            if (b2cItemGrid == null)
                                throw new Exception("Variação B2C [" + itemSkuIdName + "] não integrada com o e-Commerce");
                            b2cItem = b2cItemList.Where(aa => aa.B2cItemID == b2cItemGrid.B2cItemID).FirstOrDefault();
                            if (b2cItem == null)
                                throw new Exception("Produto B2C [" + itemSkuIdName + "] não integrado com o e-Commerce");
                            // Unlike delivery lines, the grid lookup result is used as returned. A
                            // null grid simply gives ItemGridID 0 on the line.
                            itemGrid = itemBusiness.GetItemGrid(b2cItemGrid.ItemGridID.Value);
                        }
                        else
                        {
                            // Subscription items always use this path and have to match a stored
                            // product code.
                            b2cItem = b2cItemList.Where(aa => aa.B2cItemRefId == productCode).FirstOrDefault();
                            if (b2cItem == null)
                                throw new Exception("Produto B2C [" + itemSkuIdName + "] não integrado com o e-Commerce");
                        }
                        item = itemBusiness.Get(b2cItem.ItemID.Value);
                        if (item == null)
                            throw new Exception(string.Format("Produto id [{0}] não encontrado", b2cItem.ItemID));
                        ItemUnit itemUnit = itemUnitList.Where(aa => aa.ItemUnitID == item.ItemUnitID).FirstOrDefault();
                        if (itemUnit == null)
                            throw new Exception(string.Format("Unidade de medida [{0}] não encontrada", item.ItemUnitID));
                        logger.WriteMessage(resumeText + " B2C [" + productCode + "]", "Preparando dados do produto B2C [" + itemSkuIdName + "]", methodBase);
                        // Discount, subtotal and total come straight from the payload totals. The
                        // name comes from the product name, or from the subscription item name
                        // when there is no productStore.
                        SaleOrderItem saleOrderItem = new SaleOrderItem
                        {
                            ItemID = item.ItemID,
                            ItemGridID = itemGrid?.ItemGridID ?? 0,
                            ItemUnitID = itemUnit.ItemUnitID,
                            Name = orderItem.productStore?.productName ?? orderItem.subscriptionItem?.name,
                            Amount = orderItem.quantity,
                            Value = orderItem.price,
                            Discount = orderItem.totalDiscount,
                            Subtotal = orderItem.totalSalePrice,
                            Total = orderItem.totalSalePrice,
                            GTIN = item.BarCode,
                            Item = item,
                            ItemGrid = itemGrid,
                            ItemUnit = itemUnit,
                            Observation = string.Format("Produto de pedido efetuado no e-Commerce {0} [{1}]", _b2cConfiguration.B2cPlatformID, orderRequest.internalId),
                            Order = saleOrderItemSequence,
                            saleOrderItemEccomerceID = int.Parse(orderRequest.internalId),
                            B2cSaleOrderItem = new B2cSaleOrderItem()
                            {
                                B2cItemRefId = productCode,
                            }
                        };
                        // The sequence restarts at 1 for this list.
                        saleOrderItemList.Add(saleOrderItem);
                    }
                }
                // Without a tenant, no gift lines are added and itemGiftDiscount stays unchanged.
                if (!string.IsNullOrWhiteSpace(orderRequest.tenant))
                {
                    // Gifts come only from the configured list for the tenant and order date, not
                    // from the order payload.
                    List<B2cItemGift> b2cItemGiftList = _b2cIntegrationBusiness.B2cItemGiftList(orderRequest.tenant, orderRequest.orderDate);
                    // Gift lines continue numbering after the mapped items.
                    int countSaleOrderItem = saleOrderItemList.Count;
                    // Declared once for all gifts; the simple-gift branch resets the grid below.
                    B2cItem b2cItem = null;
                    B2cItemGrid b2cItemGrid = null;
                    Item item = null;
                    ItemGrid itemGrid = null;
                    // Every configured gift is added to this order whatever the customer bought.
                    foreach (var b2cItemGift in b2cItemGiftList)
                    {
                        countSaleOrderItem++;
                        if (b2cItemGift.HasGrid)
                        {
                            // Gift grids are found by their B2C grid id rather than by store code.
                            b2cItemGrid = b2cItemGridList.Where(aa => aa.B2cItemGridID == b2cItemGift.B2cItemGridID).FirstOrDefault();
                            if (b2cItemGrid == null)
                                throw new Exception(string.Format("b2cItemGrid [{0}] não localizado no ERP", b2cItemGift.B2cItemGridID));
                            // The B2C item is needed only for the line name.
                            b2cItem = b2cItemList.Where(aa => aa.B2cItemID == b2cItemGift.B2cItemID).FirstOrDefault();
                            if (b2cItem == null)
                                throw new Exception(string.Format("Pb2cItem [{0}] não localizado no ERP", b2cItemGift.B2cItemID));
                            // Same checks as delivery grid lines: a grid id has to be present and
                            // the ERP grid has to exist.
                            if (b2cItemGrid.ItemGridID == null)
                                throw new Exception(string.Format("Variação B2C [{0}] não encontrada ou não está ativa", b2cItemGift.B2cItemGridID));
                            itemGrid = itemBusiness.GetItemGrid(b2cItemGrid.ItemGridID.Value);
                            if (itemGrid == null)
                                throw new Exception(string.Format("Variação [{0}] não encontrada ou não está ativa", b2cItemGrid.ItemGridID));
                        }
                        else
                        {
                            // Reset because these variables live outside the loop; without it a
                            // simple gift would inherit the previous gift's grid.
                            itemGrid = null;
                            b2cItem = b2cItemList.Where(aa => aa.B2cItemID == b2cItemGift.B2cItemID).FirstOrDefault();
                            if (b2cItem == null)
                                throw new Exception(string.Format("b2cItem [{0}] não localizado no ERP", b2cItemGift.B2cItemGridID));
                        }
                        // Uses the gift's own ItemID, not the B2C item's.
                        item = itemBusiness.Get(b2cItemGift.ItemID);
                        // A gift whose ERP item is missing fails the whole order like any other
                        // line.
                        if (item == null)
                            throw new Exception(string.Format("Produto id [{0}] não encontrado", b2cItemGift.ItemID));
                        ItemUnit itemUnit = itemUnitList.Where(aa => aa.ItemUnitID == item.ItemUnitID).FirstOrDefault();
                        if (itemUnit == null)
                            throw new Exception(string.Format("Unidade de medida [{0}] não encontrada", item.ItemUnitID));
                        // Gift lines carry zero line discount. Their total is quantity times the
                        // configured gift value, for example 2 × 15.00 = 30.00. That amount is
                        // added to the order-level discount below.
                        SaleOrderItem saleOrderItem = new SaleOrderItem
                        {
                            ItemID = item.ItemID,
                            ItemGridID = itemGrid?.ItemGridID ?? 0,
                            ItemUnitID = itemUnit.ItemUnitID,
                            Name = b2cItem.ItemB2cName,
                            Amount = b2cItemGift.Quantity,
                            Value = b2cItemGift.ItemB2cGiftValue,
                            Discount = decimal.Zero,
                            Subtotal = b2cItemGift.Quantity * b2cItemGift.ItemB2cGiftValue,
                            Total = b2cItemGift.Quantity * b2cItemGift.ItemB2cGiftValue,
                            GTIN = item.BarCode,
                            Item = item,
                            ItemGrid = itemGrid,
                            ItemUnit = itemUnit,
                            Observation = string.Format("Produto Brinde de pedido efetuado no e-Commerce {0} [{1}]", _b2cConfiguration.B2cPlatformID, orderRequest.tenant),
                            Order = countSaleOrderItem,
                            saleOrderItemEccomerceID = int.Parse(orderRequest.internalId),
                            B2cSaleOrderItem = new B2cSaleOrderItem()
                            {
                                B2cItemRefId = b2cItemGift.B2cItemRefId,
                            }
                        };
                        // Added before the discount is updated, so the line total read next is the
                        // one just computed.
                        saleOrderItemList.Add(saleOrderItem);
                        // Accumulates gift totals into the caller's discount; e.g. 2 gifts of
                        // 15.00 add 30.00.
                        itemGiftDiscount = itemGiftDiscount + saleOrderItem.Total;
                    }
                }
            }
            catch (Exception exc)
            {
                // All mapping errors reach the caller with this prefix; the original exception and
                // stack are only in the log.
                string excMessage = "Erro ao mapear dados do produto do pedido - [" + exc.Message + "]";
                logger.WriteError(exc, excMessage, resumeText, methodBase);
                throw new Exception(excMessage);
            }
            return saleOrderItemList;
        }

        /// <summary>
        /// Splits paymentForm.value into paymentForm.installment instalments that sum to the paid
        /// amount. All instalments share one payment type and one payment condition, and each is
        /// dated today.
        /// </summary>
        private List<SaleOrderInstallment> InstallmentPrepare(CalindraOrderRequest orderRequest)
        {
            MethodBase methodBase = MethodBase.GetCurrentMethod();
            string resumeText = string.Format("Importação do pedido [{0}] [{1}] - Pagamento", _b2cConfiguration.B2cPlatformID, orderRequest.internalId);
            // Declared outside the loop and reassigned on each pass; the list holds each new
            // object.
            SaleOrderInstallment saleOrderInstallment = null;
            List<SaleOrderInstallment> saleOrderInstallmentList = new List<SaleOrderInstallment>();
            try
            {
                logger.WriteMessage(resumeText, "Preparando dados do pagamento do pedido", methodBase);
                // The condition chosen below is the first one whose payment type matches; it is 0
                // when none matches.
                List<PaymentCondition> paymentConditionList = new RalsaZo.Business.Financial.PaymentTypeBusiness(installAttributes, logger).PaymentConditionList();
                // Unknown payment type strings map to NotApplicable rather than failing; a null
                // type throws inside GetB2cPaymentType.
                int paymentTypeID = (int)GetB2cPaymentType(orderRequest.paymentForm.type);
                // Each instalment is truncated (not rounded) to two decimals: 100.00 / 3 = 33.333…
                // becomes 33.33. When the store sends choosenInstallmentOption, its value is used
                // as is and the cent remainder below is still added to the last one.
                decimal installmentValue = orderRequest.choosenInstallmentOption?.value ?? (Math.Truncate((orderRequest.paymentForm.value / orderRequest.paymentForm.installment) * 100) / 100);
                // Remainder in cents left over after splitting into equal instalments; e.g. value
                // 100.00 over 3 gives 10000 % 3 = 1 cent, added to the last instalment so the sum
                // stays 100.00.
                decimal installmentLastValue = (orderRequest.paymentForm.value * 100) % orderRequest.paymentForm.installment;
                // A paymentForm.installment of zero yields no instalments, and the total check in
                // SaleOrderPrepare then fails unless the order total is also zero. The truncating
                // division above would already throw for zero unless choosenInstallmentOption is
                // present.
                for (int instalmentNumber = 1; instalmentNumber <= orderRequest.paymentForm.installment; instalmentNumber++)
                {
                    // Only the last instalment absorbs the remainder; installmentValue is reused
                    // across iterations, so this adjustment must stay on the final pass only.
                    if ((installmentLastValue > decimal.Zero) && (instalmentNumber == orderRequest.paymentForm.installment))
                    {
                        // For example, 100.00 over 3: the first two are 33.33 and the last becomes
                        // 33.33 + 0.01 = 33.34.
                        installmentValue = installmentValue + (installmentLastValue / 100);
                    }
                    // Dated with the server's local date. An APPROVED status update later replaces
                    // each date with the payment date. Sale value, value and balance start equal.
                    saleOrderInstallment = new SaleOrderInstallment
                    {
                        Date = DateTime.Today,
                        SaleValue = installmentValue,
                        Value = installmentValue,
                        InstallmentNumber = instalmentNumber,
                        InstallmentCount = orderRequest.paymentForm.installment,
                        Description = string.Format("Pagamento do pedido efetuado no e-Commerce {0} [{1}]", _b2cConfiguration.B2cPlatformID, orderRequest.internalId),
                        Balance = installmentValue,
                        PaymentTypeID = paymentTypeID,
                        PaymentConditionID = paymentConditionList.Where(aa => aa.PaymentTypeID == paymentTypeID).FirstOrDefault()?.PaymentConditionID ?? 0,
                        B2cSaleOrderPayment = new B2cSaleOrderPayment()
                        {
                            B2cEcommerceSaleOrderPaymentID = 0
                        }
                    };
                    // Instalments are numbered from 1, with InstallmentCount equal to the
                    // requested count.
                    saleOrderInstallmentList.Add(saleOrderInstallment);
                }
            }
            catch (Exception exc)
            {
                string excMessage = "Erro ao mapear dados do pagamento do pedido - [" + exc.Message + "]";
                logger.WriteError(exc, excMessage, resumeText, methodBase);
                throw new Exception(excMessage);
            }
            return saleOrderInstallmentList;
        }

        /// <summary>
        /// For example " credit " becomes "CREDIT" and maps to Card, and "bill" maps to Boleto;
        /// anything else maps to NotApplicable.
        /// </summary>
        private B2cPaymentTypesEnum GetB2cPaymentType(string paymentType)
        {
            // Trim and ToUpper make the match ignore surrounding spaces and letter case.
            switch (paymentType.Trim().ToUpper())
            {
                case "CREDIT":
                    return B2cPaymentTypesEnum.Card;
                case "BILL":
                    return B2cPaymentTypesEnum.Boleto;
                default:
                    return B2cPaymentTypesEnum.NotApplicable;
            }
        }
        #endregion

        #region SaleOrderStatus
        /// <summary>
        /// Used when an order payload is pushed in. Only the order's B2cSaleOrder is returned. The
        /// full SaleOrder is reachable through its SaleOrder back-reference, and the raw JSON
        /// through JsonRequest.
        /// </summary>
        public override List<B2cSaleOrder> SaleOrderListFromECommerceAndPrepare(string stringRequest = null)
        {
            if (string.IsNullOrEmpty(stringRequest))
            {
                return new List<B2cSaleOrder>();
            }
            // Validation failures in SaleOrderPrepare propagate as exceptions; only an empty
            // request returns an empty list.
            SaleOrder saleOrder = this.SaleOrderPrepare(stringRequest);
            // The list always holds exactly one record when a request was given.
            return new List<B2cSaleOrder>() { saleOrder.B2cSaleOrder };
        }

        /// <summary>
        /// Returns null without contacting the store; status changes arrive through
        /// SaleOrderStatusUpdate instead.
        /// </summary>
        public override B2cSaleOrderStatus SaleOrderStatusFromECommerceAndPrepare(string b2cOrderNumber)
        {
            return null;
        }

        /// <summary>
        /// No request is made, so DataRequest and DataResponse stay unset.
        /// </summary>
        public override UserQueueDataIntegration SaleOrderStatusSendToECommerce(B2cSaleOrderStatus b2cSaleOrderStatus)
        {
            // Status changes are not sent to this store; always reported as success.
            return new UserQueueDataIntegration()
            {
                IsSuccess = true
            };
        }
        #endregion

        #region Order Custom
        /// <summary>
        /// Applies a status pushed by the store to an order already imported. It validates the
        /// payload, finds the B2C record by the store order id and the ERP order by its OrderAppID,
        /// then receives payment for APPROVED or cancels for CANCELLED and PAYMENT_DECLINED.
        /// Returns the ERP sale order, with its instalment dates changed when approved.
        /// </summary>
        public SaleOrder SaleOrderStatusUpdate(string stringRequest)
        {
            MethodBase methodBase = MethodBase.GetCurrentMethod();
            string resumeText = string.Format("Atualização do pedido B2C [{0}]", _b2cConfiguration.B2cPlatformID);
            logger.WriteMessage(resumeText + " - Request", stringRequest, methodBase);
            // Same deserialization extension as the order import, read here into the smaller
            // update model.
            CalindraOrderUpdateRequest orderRequest = stringRequest.Deserialize<CalindraOrderUpdateRequest>();
            //Validações Json
            if (orderRequest == null)
                throw new Exception("Request null ou inválido");
            // orderId 0 is treated as missing.
            if (orderRequest.orderId == 0)
                throw new Exception("OrderId inválido");
            if (string.IsNullOrEmpty(orderRequest.status))
                throw new Exception("Status null ou inválido");
            // The date has to be present because it drives both the instalment dates and the
            // cancellation date.
            if (!orderRequest.date.HasValue)
                throw new Exception("Date null ou inválido");
            // The status date must be in the past relative to the server clock.
            if (orderRequest.date >= DateTime.Now)
                throw new Exception(string.Format("Date [{0}] inválida (maior que atual)", orderRequest.date));
            // Only these three statuses are accepted; comparison is case-insensitive.
            if (!(new string[] { "APPROVED", "CANCELLED", "PAYMENT_DECLINED" }).Contains(orderRequest.status.ToUpper()))
                throw new Exception("Status [" + orderRequest.status + "] inválido");
            // Later log summaries include the store order id.
            resumeText += string.Format(" [{0}]", orderRequest.orderId);
            logger.WriteMessage(resumeText, string.Format("Buscar o pedido [{0}] na tabela B2CSaleOrder", orderRequest.orderId), methodBase);
            // Finds the record by the same key that SaleOrderPrepare stored as OrderEcommerceID.
            B2cSaleOrder b2cSaleOrderErp = _b2cIntegrationBusiness.B2cSaleOrderGetByB2cID(orderRequest.orderId);
            if (b2cSaleOrderErp == null)
                throw new Exception(string.Format("Pedido [{0}] não integrado anteriormente", orderRequest.orderId));
            logger.WriteMessage(resumeText, string.Format("Buscar o pedido [{0}] no ERP [{1}]", orderRequest.orderId, b2cSaleOrderErp.OrderAppID), methodBase);
            // The ERP order is loaded through its linked OrderAppID.
            SaleOrder saleOrder = new SaleOrderBusiness(installAttributes, logger).Get(b2cSaleOrderErp.OrderAppID);
            if (saleOrder == null)
                throw new Exception(string.Format("Pedido [{0}] não encontrado no ERP", b2cSaleOrderErp.OrderAppID));
            logger.WriteMessage(resumeText, string.Format("Atualizar o pedido [{0}] conforme status [{1}]", saleOrder.SaleOrderID, orderRequest.status), methodBase);
            // Upper-cased again so it matches the same case-insensitive set used in the
            // validation.
            switch (orderRequest.status.ToUpper())
            {
                case "APPROVED":
                    // A payment date before the order's billing date is rejected.
                    if (orderRequest.date < saleOrder.BillingDate)
                        throw new Exception(string.Format("Data do pagamento [{0}] do pedido [{1}] menor que a data de entrada do pedido [{2}]", orderRequest.date, saleOrder.B2cSaleOrder.OrderEcommerceID, saleOrder.BillingDate));
                    // Every instalment takes the payment date before the payment is received.
                    saleOrder.Installments.ForEach(aa => { aa.Date = orderRequest.date ?? aa.Date; });
                    //Recebimento do pagamento
                    string saleOrderReceivePaymentError = _b2cIntegrationBusiness.SaleOrderReceivePayment(saleOrder);
                    // An empty or null error string means the payment was received.
                    if (!string.IsNullOrEmpty(saleOrderReceivePaymentError))
                    {
                        throw new Exception("Erro ao efetuar o recebimento: " + saleOrderReceivePaymentError);
                    }
                    logger.WriteMessage(resumeText, string.Format("Pedido [{0}] recebido / pago com sucesso", saleOrder.SaleOrderID), methodBase);
                    break;
                case "CANCELLED":
                case "PAYMENT_DECLINED":
                    // Cancellation date may not precede the order's issue date; PAYMENT_DECLINED
                    // is treated as a cancellation.
                    if (orderRequest.date < saleOrder.IssueDate)
                        throw new Exception(string.Format("Data do cancelamento [{0}] do pedido [{1}] menor que a data do pedido [{2}]", orderRequest.date, saleOrder.B2cSaleOrder.OrderEcommerceID, saleOrder.IssueDate));
                    // The cancellation request combines the stored B2C identifiers with the date
                    // from the request.
                    B2cSaleOrderStatus b2cSaleOrderStatus = new B2cSaleOrderStatus()
                    {
                        OrderEcommerceId = saleOrder.B2cSaleOrder.OrderEcommerceID,
                        OrderNumber = saleOrder.B2cSaleOrder.OrderNumber,
                        OrderAppId = saleOrder.B2cSaleOrder.OrderAppID,
                        StatusDate = orderRequest.date
                    };
                    // Cancellation is delegated to the integration helper, which receives the
                    // stored identifiers and the status date.
                    _b2cIntegrationBusiness.SaleOrderCancel(b2cSaleOrderStatus);
                    logger.WriteMessage(resumeText, string.Format("Pedido [{0}] cancelado com sucesso", saleOrder.SaleOrderID), methodBase);
                    break;
                // The validation above already limits the status to the handled values, so this
                // branch repeats the same rejection.
                default:
                    throw new Exception("Status [" + orderRequest.status + "] inválido");
            }
            return saleOrder;
        }
        #endregion

        #region Nota Fiscal e Cancelamento
        /// <summary>
        /// Reports an issued invoice for one store order by posting a single status entry to
        /// "status". The invoice issue date is used as both the status date and the invoice date.
        /// </summary>
        public override UserQueueDataIntegration SaleOrderInvoiceSendToECommerce(B2cSaleOrderInvoice b2cSaleOrderInvoice)
        {
            MethodBase methodBase = MethodBase.GetCurrentMethod();
            CalindraOrderStatusRequest request = new CalindraOrderStatusRequest()
            {
                status = new List<CalindraOrderStatusListRequest>()
                {
                    new CalindraOrderStatusListRequest()
                    {
                        // The invoice is reported with status APPROVED; the DANFE value is sent as
                        // both the access key and the link.
                        orderId = b2cSaleOrderInvoice.OrderEcommerceId.ToString(),
                        date = b2cSaleOrderInvoice.SaleOrderInvoiceIssueDate,
                        status = "APPROVED",
                        invoiceId = b2cSaleOrderInvoice.SaleOrderInvoiceNumber,
                        invoiceSerie = b2cSaleOrderInvoice.SaleOrderInvoiceSerie,
                        invoiceDate = b2cSaleOrderInvoice.SaleOrderInvoiceIssueDate,
                        invoiceAccesskey = b2cSaleOrderInvoice.SaleOrderInvoiceDANFE,
                        invoiceLink = b2cSaleOrderInvoice.SaleOrderInvoiceDANFE
                    }
                }
            };
            // Invoice and cancellation reports share this relative path and differ only in the
            // status entry.
            string endpointUrl = "status";
            string jsonRequest = JsonHelper.Serialize(request, false, false, false);
            logger.WriteMessage("POST " + endpointUrl + " - Request body", jsonRequest, methodBase);
            var restRequest = new RestRequest(endpointUrl, Method.Post);
            restRequest.AddJsonBody(request);
            // Only the body text is read, as in the other send methods.
            string responseContent = _restClient.Execute(restRequest).Content;
            logger.WriteMessage("POST " + endpointUrl + " - Response content", responseContent, methodBase);
            // Pre-built so a failed parse leaves success at its default instead of a null object.
            CalindraOrderStatusResponse b2cItemSendResponse = new CalindraOrderStatusResponse();
            try
            {
                b2cItemSendResponse = JsonConvert.DeserializeObject<CalindraOrderStatusResponse>(responseContent);
            }
            catch (Exception ex)
            {
                string msgExc = string.Format("Erro no envio da NF [{0}/{1}] do pedido B2C [{2}] para o e-Commerce - Response [{3}] - Exception [{4}]", b2cSaleOrderInvoice.SaleOrderInvoiceNumber, b2cSaleOrderInvoice.SaleOrderInvoiceSerie, b2cSaleOrderInvoice.OrderEcommerceId, responseContent, ex.Message);
                logger.WriteError(ex, "POST " + endpointUrl, msgExc, methodBase);
            }
            // Request and response text are returned whatever the outcome, so the queue keeps
            // both.
            return new UserQueueDataIntegration
            {
                DataRequest = jsonRequest,
                DataResponse = responseContent,
                IsSuccess = b2cItemSendResponse.success
            };
        }

        /// <summary>
        /// Reports a cancellation by posting one status entry with CANCELLED and the cancel date,
        /// without any invoice fields.
        /// </summary>
        public override UserQueueDataIntegration SaleOrderCancelSendToECommerce(B2cSaleOrderCancel b2cSaleOrderCancel)
        {
            MethodBase methodBase = MethodBase.GetCurrentMethod();
            CalindraOrderStatusRequest request = new CalindraOrderStatusRequest()
            {
                status = new List<CalindraOrderStatusListRequest>()
                {
                    new CalindraOrderStatusListRequest()
                    {
                        // The store order id is sent as text.
                        orderId = b2cSaleOrderCancel.OrderEcommerceId.ToString(),
                        date = b2cSaleOrderCancel.CancelDate,
                        status = "CANCELLED",
                    }
                }
            };
            string endpointUrl = "status";
            string jsonRequest = JsonHelper.Serialize(request, false, false, false);
            logger.WriteMessage("POST " + endpointUrl + " - Request body", jsonRequest, methodBase);
            var restRequest = new RestRequest(endpointUrl, Method.Post);
            restRequest.AddJsonBody(request);
            // Transport and HTTP errors surface only through the body that is read here.
            string responseContent = _restClient.Execute(restRequest).Content;
            logger.WriteMessage("POST " + endpointUrl + " - Response content", responseContent, methodBase);
            // Same fallback as the invoice report: an unreadable reply leaves success at its
            // default.
            CalindraOrderStatusResponse b2cItemSendResponse = new CalindraOrderStatusResponse();
            try
            {
                b2cItemSendResponse = JsonConvert.DeserializeObject<CalindraOrderStatusResponse>(responseContent);
            }
            catch (Exception ex)
            {
                string msgExc = string.Format("Erro no envio do cancelamento do pedido B2C [{0}] para o e-Commerce - Response [{1}] - Exception [{2}]", b2cSaleOrderCancel.OrderEcommerceId, responseContent, ex.Message);
                logger.WriteError(ex, "POST " + endpointUrl, msgExc, methodBase);
            }
            // The same result shape as the other send methods: request text, response text and the
            // parsed success flag.
            return new UserQueueDataIntegration
            {
                DataRequest = jsonRequest,
                DataResponse = responseContent,
                IsSuccess = b2cItemSendResponse.success
            };
        }
        #endregion
    }
}
