/*
 * Connects the ERP to an online store's REST API in both directions: it pulls changed products and
 * open orders into ERP-side objects and pushes stock, prices, invoice data and order status back.
 * Product import pages through a modification-date delta and stores its cursor as a serialized
 * ProductFilter in the configuration's JsonObject. Order import validates each order payload,
 * builds or updates a Client, maps lines and payments through product links and payment conditions
 * loaded beforehand, and reports failures per order instead of throwing. The order path needs
 * LoadImportLists to run first, because the preparation helpers read the lists and business
 * objects it stores in instance fields. All HTTP traffic goes through ExecuteExternalApi, which
 * repeats a request while the API answers HTTP 429.
 */
using System;
using System.Net;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Collections.Generic;
using RalsaZo.Models.Common;
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;
using RalsaZo.Models.Person;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Ecommerce;
using RalsaZo.Models.Tax;
using RalsaZo.Models.Sale;
using RalsaZo.Models.Financial;
using RalsaZo.Models.B2cIntegration;
using RalsaZo.Models.B2cIntegration.LojaIntegrada;
using RalsaZo.Business.Location;
using RalsaZo.Business.Tax;
using RalsaZo.Business.Person;
using RalsaZo.Business.Catalog;
using RalsaZo.Business.Sale;
using RalsaZo.Business.Financial;
using RalsaZo.Business.Configuration;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Extensions;
using RalsaZo.Models.Queue;
using RalsaZo.Utils;
using Newtonsoft.Json;
using RestSharp;
using MP = RalsaZo.Models.Person;


namespace RalsaZo.Business.B2cIntegration
{
    /// <summary>
    /// Platform-specific implementation of PlatformBusiness. Several fields are shared mutable
    /// state: LoadImportLists fills the lookup fields and SaleOrderPrepareInformation resets
    /// _logMessage for each order. Two order imports running at once on one instance would
    /// therefore read each other's state.
    /// </summary>
    public class LojaIntegradaBusiness : PlatformBusiness
    {
        private readonly InstallAttributes _installAttributes;
        private readonly ILogger logger;
        private readonly B2cConfiguration _b2cConfiguration;
        /// <summary>
        /// Created once in the constructor with the base address and a default Authorization
        /// header, and reused by every request in this class.
        /// </summary>
        private RestClient _restClient;
        /// <summary>
        /// Set by LoadImportLists, falling back to zero when no company configuration is returned;
        /// it becomes the CreditLimit of clients created during order import.
        /// </summary>
        private Decimal _clientCreditLimit;
        /// <summary>
        /// Prefix for order-import log lines. SaleOrderPrepareInformation sets it for each order,
        /// and the client, item and payment helpers append their own suffix to whatever value it
        /// holds at that moment.
        /// </summary>
        private string _logMessage;

        /// <summary>
        /// This field and the ones below stay null until LoadImportLists runs. The
        /// order-preparation helpers use them without checking, so calling those helpers before
        /// LoadImportLists fails.
        /// </summary>
        B2cIntegrationBusiness _b2cIntegrationBusiness;
        LocationBusiness _locationBusiness;
        ClientBusiness _clientBusiness;
        ItemBusiness _itemBusiness;
        SaleOrderBusiness _saleOrderBusiness;
        /// <summary>
        /// Used to resolve an item's unit by ItemUnitID when an order line is built; an item whose
        /// unit is missing from this list aborts the order.
        /// </summary>
        List<ItemUnit> _itemUnitList;
        /// <summary>
        /// Holds only links whose ItemID is set, so a store product that is known but not yet
        /// linked to an ERP item is reported as not integrated when an order contains it.
        /// </summary>
        List<B2cItem> _b2cItemList;
        /// <summary>
        /// Like the item list, this holds only grid links whose ItemGridID is set; variant order
        /// lines are resolved against it by B2cItemGridRefId.
        /// </summary>
        List<B2cItemGrid> _b2cItemGridList;
        /// <summary>
        /// Card payments with installments pick a condition by installment count, and other
        /// payments pick one by payment type; zero is used when nothing matches.
        /// </summary>
        List<PaymentCondition> _lstPaymentCondition;

        /// <summary>
        /// Keeps the dependencies and builds the REST client. The Authorization value is
        /// interpolated once here, so a later change to _b2cConfiguration.ApiKey does not reach
        /// requests made by this instance.
        /// </summary>
        public LojaIntegradaBusiness(InstallAttributes installAttributes, ILogger logger, B2cConfiguration b2cConfiguration) :
            base()
        {
            _installAttributes = installAttributes;
            this.logger = logger;
            _b2cConfiguration = b2cConfiguration;
            _restClient = new RestClient("https://api.awsli.com.br/v1/");
            // The header joins the configured API key with a fixed application token, and
            // RestSharp adds it to every request sent through this client.
            _restClient.AddDefaultHeader("Authorization", $"chave_api {_b2cConfiguration.ApiKey} aplicacao YOUR_APPLICATION_KEY");
        }

        /// <summary>
        /// With a refId, this returns one fully prepared item. Without one, it fetches every
        /// product page changed since the stored cursor and builds light B2cItem records with no
        /// Item attached: one per simple or parent product, with grid rows for child products found
        /// in the same delta. It then moves the cursor forward.
        /// </summary>
        public override List<B2cItem> ItemListFromECommerceAndPrepare(string refId = null)
        {
            if (!String.IsNullOrEmpty(refId))
            {
                // The single-product path neither reads nor writes the stored cursor.
                var B2cItem = ItemGetFromECommerceAndPrepare(refId);
                return new List<B2cItem> { B2cItem };
            }

            var b2cItemList = new List<B2cItem>();
            var b2cIntegrationBusiness = new B2cIntegrationBusiness(_installAttributes, logger, _b2cConfiguration, this);
            var b2cConfigurationBusiness = new B2cConfigurationBusiness(_installAttributes, logger);
            var lojaIntegradaProductFilter = new ProductFilter();
            // Captured before any page is requested, so the cursor saved at the end reflects when
            // this run started and not when it finished.
            var lastModifiedDate = new DateTime();
            var lastModifiedDateIn = DateTime.Now;
            // JsonObject holds the serialized ProductFilter. On the first run it is null, so the
            // cursor is seeded with 1900-01-01 and saved straight away, which makes the first
            // delta cover the whole catalog.
            if (_b2cConfiguration.JsonObject != null)
            {
                // Only LastModifiedDate is read from the stored filter; the new filter saved later
                // is built from a fresh ProductFilter.
                lastModifiedDate = JsonConvert.DeserializeObject<ProductFilter>(_b2cConfiguration.JsonObject).LastModifiedDate;
            }
            else
            {
                lastModifiedDate = new DateTime(1900, 01, 01);
                lojaIntegradaProductFilter.LastModifiedDate = lastModifiedDate;
                _b2cConfiguration.JsonObject = JsonConvert.SerializeObject(lojaIntegradaProductFilter);
                b2cConfigurationBusiness.Save(_b2cConfiguration);
            }

            var lstLojaIntegradaItemDetail = new List<LojaIntegradaItemDetail>();
            // The filter uses a greater-or-equal comparison on the modification date in
            // "yyyy-MM-dd HH:mm:ss" form, so a product changed exactly at the cursor time is
            // included again.
            var lastModifiedDateFilter = $"produto/?data_modificacao__gte={lastModifiedDate.ToString("yyyy-MM-dd HH:mm:ss")}";

            try
            {
                LIDeltaProductResponse deltaProductResponse = null;
                // Each pass requests one page; the loop continues while the response carries a
                // meta.next link.
                do
                {
                    var restRequest = new RestRequest(lastModifiedDateFilter, Method.Get);
                    var restResponse = ExecuteExternalApi(restRequest);

                    // Only 200 and 202 are accepted. Any other status throws, the catch below
                    // rethrows it with a prefix, the pages gathered so far are discarded and the
                    // cursor is not advanced.
                    if (restResponse.StatusCode != HttpStatusCode.OK && restResponse.StatusCode != HttpStatusCode.Accepted)
                    {
                        throw new Exception($"{restResponse.StatusCode} - {restResponse.Content}");
                    }

                    deltaProductResponse = JsonConvert.DeserializeObject<LIDeltaProductResponse>(restResponse.Content);

                    if (deltaProductResponse != null && deltaProductResponse.objects != null && deltaProductResponse.objects.Count() > 0)
                    {
                        // Products flagged as removed are dropped before they are copied, so they
                        // produce no B2cItem and cannot be matched as children.
                        deltaProductResponse.objects = deltaProductResponse.objects.Where(aa => !aa.removido).ToList();

                        foreach (var item in deltaProductResponse.objects)
                        {
                            // id.Value throws when the API omits the id. tipo is lowercased here,
                            // so the type comparisons below ignore the case the API sends.
                            lstLojaIntegradaItemDetail.Add(new LojaIntegradaItemDetail
                            {
                                id = item.id.Value,
                                nome = item.nome,
                                sku = item.sku,
                                gtin = item.gtin,
                                tipo = item.tipo.ToLower(),
                                filhos = item.filhos,
                                resource_uri = item.resource_uri
                            });
                        }

                        // meta.next is a full URL; keeping only the text from "produto?" onward
                        // makes it relative to the client's base, for example
                        // ".../v1/produto?limit=20&offset=20" becomes
                        // "produto?limit=20&offset=20". If that text is missing, IndexOf returns
                        // -1 and Substring throws.
                        if (deltaProductResponse.meta.next != null)
                        {
                            lastModifiedDateFilter = deltaProductResponse.meta.next.Substring(deltaProductResponse.meta.next.IndexOf("produto?"));
                        }
                    }
                }
                while (deltaProductResponse?.meta?.next != null);
            }
            catch (Exception err)
            {
                // The error is logged here and then rethrown as a new Exception that carries only
                // the message, so callers see the "delta" prefix and lose the original stack.
                logger.WriteError(err, err.Message, null, MethodBase.GetCurrentMethod());
                throw new Exception($"Erro no delta de produtos: {err.Message}");
            }

            // Simple ("normal") products are listed before parent ("atributo") products; child
            // variants ("atributo_opcao") are kept apart and are reached only through their
            // parent's filhos.
            var lstLojaIntegradaItemDetailPrincipal = new List<LojaIntegradaItemDetail>();
            lstLojaIntegradaItemDetailPrincipal.AddRange(lstLojaIntegradaItemDetail.Where(aa => aa.tipo == "normal"));
            lstLojaIntegradaItemDetailPrincipal.AddRange(lstLojaIntegradaItemDetail.Where(aa => aa.tipo == "atributo"));

            var LstLojaIntegradaItemDetailFilho = lstLojaIntegradaItemDetail.Where(aa => aa.tipo == "atributo_opcao").ToList();

            // Logs the split between simple/parent and child records; the child count includes
            // children whose parent is absent from this delta.
            logger.WriteMessage("Recuperados os registros de produtos da Loja Integrada.",
                $"Produtos simples/pai: [{lstLojaIntegradaItemDetailPrincipal.Count()}] - Produtos filho: [{LstLojaIntegradaItemDetailFilho.Count()}]",
                MethodBase.GetCurrentMethod());

            // Each simple or parent product yields exactly one B2cItem, whether or not it already
            // has a local link.
            foreach (var lojaIntegradaItemDetailPrincipal in lstLojaIntegradaItemDetailPrincipal)
            {
                var b2cItemRetorno = new B2cItem
                {
                    B2cItemID = (lojaIntegradaItemDetailPrincipal.id * -1),
                    B2cConfigurationID = _b2cConfiguration.B2cConfigurationID,
                    B2cItemRefId = lojaIntegradaItemDetailPrincipal.id.ToString(),
                    ItemB2cName = lojaIntegradaItemDetailPrincipal.nome,
                    ItemB2cBarCode = lojaIntegradaItemDetailPrincipal.gtin,
                    HasGrid = false
                };

                // filhos holds child resource URIs, which are matched against child resource_uri
                // values from this delta only. A child not modified since the cursor is not found
                // and is skipped, so the grid list can hold just the changed variants.
                if (lojaIntegradaItemDetailPrincipal.tipo == "atributo" && lojaIntegradaItemDetailPrincipal.filhos != null && lojaIntegradaItemDetailPrincipal.filhos.Count() > 0)
                {
                    b2cItemRetorno.B2cItemGridList = new List<B2cItemGrid>();
                    foreach (var filho in lojaIntegradaItemDetailPrincipal.filhos)
                    {
                        var lojaIntegradaItemDetailFilho = LstLojaIntegradaItemDetailFilho.FirstOrDefault(aa => aa.resource_uri == filho);
                        if (lojaIntegradaItemDetailFilho != null)
                        {
                            // HasGrid turns true only when at least one child matched, so a parent
                            // with no changed children keeps an empty grid list and HasGrid false.
                            b2cItemRetorno.HasGrid = true;
                            b2cItemRetorno.B2cItemGridList.Add(new B2cItemGrid
                            {
                                B2cConfigurationID = _b2cConfiguration.B2cConfigurationID,
                                B2cItemGridRefId = lojaIntegradaItemDetailFilho.id.ToString(),
                                B2cItemID = b2cItemRetorno.B2cItemID,
                                ItemGridB2cName = lojaIntegradaItemDetailFilho.sku.ToUpper().Replace(lojaIntegradaItemDetailPrincipal.sku, "").Replace("-", " ").Trim()
                            });
                        }
                    }
                }

                b2cItemList.Add(b2cItemRetorno);
            }

            // The cursor moves only when the delta returned something. An empty run leaves it
            // where it was, and the next run repeats the same query.
            if (lstLojaIntegradaItemDetail != null && lstLojaIntegradaItemDetail.Count() > 0)
            {
                // The saved cursor is the run's start time plus one second.
                lojaIntegradaProductFilter.LastModifiedDate = lastModifiedDateIn.AddSeconds(1);
                _b2cConfiguration.JsonObject = JsonConvert.SerializeObject(lojaIntegradaProductFilter);
                b2cConfigurationBusiness.Save(_b2cConfiguration);
            }

            return b2cItemList;
        }

        /// <summary>
        /// Loads the existing B2cItem link, fetches the product detail and builds a new Item from
        /// it. For products with grid rows it also fetches each variant, resolves its color and
        /// size, creating missing ones, and writes the resulting IDs back onto the grid rows.
        /// Failures inside the try are logged and swallowed, so the caller can receive a B2cItem
        /// whose Item is missing or only partly built. A failure of the first detail fetch, which
        /// happens before the try, propagates.
        /// </summary>
        internal B2cItem ItemGetFromECommerceAndPrepare(string refId)
        {
            logger.WriteMessage($"Importando informações do produto.", $"Id: [{refId}]", MethodBase.GetCurrentMethod());

            var B2cItem = new B2cIntegrationBusiness(_installAttributes, logger, _b2cConfiguration, this).B2cItemGet(refId);
            var lojaIntegradaItemDetail = GetItemDetail(refId);

            try
            {
                var itemUnitBusiness = new ItemUnitBusiness(_installAttributes, logger);
                var itemBusiness = new ItemBusiness(_installAttributes, logger);
                var itemUnitList = itemUnitBusiness.List();

                // The unit is the one named "unidade", compared without regard to case.
                var itemUnitID = itemUnitList.Where(x => x.Name.ToLower() == "unidade").FirstOrDefault().ItemUnitID;
                // Without a GTIN, a system barcode is generated: "2" followed by the new number
                // padded to twelve digits, so 57 becomes "2000000000057".
                var barCode = String.IsNullOrEmpty(lojaIntegradaItemDetail.gtin)
                    ? $"2{itemBusiness.GetNewSystemBarcode().ToString().PadLeft(12, '0')}"
                    : lojaIntegradaItemDetail.gtin;

                Ncm ncm = null;
                // The NCM is looked up only when the product sends one; an unknown code leaves
                // both Ncm and NcmID null.
                if (!String.IsNullOrEmpty(lojaIntegradaItemDetail.ncm))
                {
                    ncm = new NcmBusiness(_installAttributes, logger)
                        .ListByCodeList(new List<string> { lojaIntegradaItemDetail.ncm }).FirstOrDefault();
                }

                B2cItem.Item = new Item
                {
                    ItemID = 0,
                    Name = lojaIntegradaItemDetail.nome,
                    Description = lojaIntegradaItemDetail.descricao_completa,
                    ItemTypeID = 1,
                    BarCode = barCode,
                    Ncm = ncm,
                    NcmID = ncm?.NcmID,
                    ItemUnitID = itemUnitID,
                    IsActive = lojaIntegradaItemDetail.ativo,
                    InStock = true
                };

                // Each dimension is copied only when present, so absent values keep the Item
                // defaults.
                if (lojaIntegradaItemDetail.altura != null) B2cItem.Item.Heigth = lojaIntegradaItemDetail.altura.Value;
                if (lojaIntegradaItemDetail.profundidade != null) B2cItem.Item.Length = lojaIntegradaItemDetail.profundidade.Value;
                if (lojaIntegradaItemDetail.largura != null) B2cItem.Item.Width = lojaIntegradaItemDetail.largura.Value;
                // peso is parsed with the current culture and divided by 1000, for example "1500"
                // gives 1.5.
                if (!String.IsNullOrEmpty(lojaIntegradaItemDetail.peso)) B2cItem.Item.GrossWeith = (Decimal.Parse(lojaIntegradaItemDetail.peso) / 1000);

                // Grid handling depends on the grid rows returned by B2cItemGet, not on the
                // product type reported by the store.
                if (B2cItem.B2cItemGridList != null && B2cItem.B2cItemGridList.Count() > 0)
                {
                    var colorBusiness = new ColorBusiness(_installAttributes, logger);
                    var sizeBusiness = new SizeBusiness(_installAttributes, logger);
                    // Color and size lists are read once per product. Entries saved during the
                    // loop are not added to these lists, although the fallback lookups below
                    // re-read them.
                    var colorList = colorBusiness.List();
                    var sizeList = sizeBusiness.List();

                    B2cItem.Item.InGrid = true;
                    B2cItem.Item.ItemGridList = new List<ItemGrid>();

                    // The grade list is fetched once per product and is used to name each
                    // variation's grade without a request per variation.
                    var lojaIntegradaGradeList = GetGradeList();

                    foreach (var b2cItemGrid in B2cItem.B2cItemGridList)
                    {
                        LojaIntegradaItemDetail lojaIntegradaItemDetailVariacao = null;
                        try
                        {
                            // A variant whose detail request fails is skipped, leaving its grid
                            // row without color or size IDs and producing no ItemGrid for it.
                            lojaIntegradaItemDetailVariacao = GetItemDetail(b2cItemGrid.B2cItemGridRefId);
                        }
                        catch
                        {
                            continue;
                        }

                        // A variant with no variations also gets no ItemGrid and keeps its grid
                        // row without color or size IDs.
                        if (lojaIntegradaItemDetailVariacao.variacoes != null && lojaIntegradaItemDetailVariacao.variacoes.Count() > 0)
                        {
                            var variacoesPreparar = new Dictionary<string, string>();

                            foreach (var variacao in lojaIntegradaItemDetailVariacao.variacoes)
                            {
                                // Each variation is a resource URI; the part from "/grade" onward
                                // is requested relative to the client's base.
                                var LIVariacao = GetVariacao(variacao.Substring(variacao.IndexOf("/grade")));
                                // The grade field is a URI whose fifth slash-separated segment is
                                // the grade id: "/api/v1/grades/12/" splits into "", "api", "v1",
                                // "grades", "12", "", so index 4 gives 12.
                                var gradeId = Int32.Parse(LIVariacao.grade.Split('/')[4]);
                                var lojaIntegradaGrade = lojaIntegradaGradeList.FirstOrDefault(aa => aa.id == gradeId);

                                // The visible grade name is preferred and the internal name is the
                                // fallback.
                                var espec = String.IsNullOrEmpty(lojaIntegradaGrade.nome_visivel) ? lojaIntegradaGrade.nome : lojaIntegradaGrade.nome_visivel;

                                // Keys are trimmed and lowercased grade names. Two variations
                                // under grade names that normalize to the same key make Add throw,
                                // which the outer catch logs, ending preparation of the rest of
                                // the product.
                                variacoesPreparar.Add(espec.Trim().ToLower(), LIVariacao.nome);
                            }

                            Color color = null;
                            Size size = null;

                            foreach (var itemVariacao in variacoesPreparar)
                            {
                                var espec = itemVariacao.Key;
                                var especValor = itemVariacao.Value;

                                // A key containing "cor" is treated as color and one containing
                                // "tamanho" as size. Because color is tested first, a name
                                // containing both counts as color; other grades are ignored.
                                if (!String.IsNullOrEmpty(espec) && (espec.ToLower().Contains("cor")))
                                {
                                    // Existing colors match by name without regard to case; a
                                    // color not found is saved immediately and its returned record
                                    // supplies the ColorID.
                                    color = colorList.FirstOrDefault(x => x.Name.ToLower() == especValor.ToLower());
                                    if (color == null)
                                    {
                                        color = colorBusiness.Save(new Color { ColorID = 0, Name = especValor });
                                    }
                                }
                                else if (!String.IsNullOrEmpty(espec) && (espec.ToLower().Contains("tamanho")))
                                {
                                    // Sizes follow the same rule as colors: a case-insensitive
                                    // name match, or else an immediate save.
                                    size = sizeList.FirstOrDefault(x => x.Name.ToLower() == especValor.ToLower());
                                    if (size == null)
                                    {
                                        size = sizeBusiness.Save(new Size { SizeID = 0, Name = especValor });
                                    }
                                }
                            }

                            // A variant with no color grade gets the "PADRÃO" color, created the
                            // first time it is needed.
                            if (color == null)
                            {
                                color = colorBusiness.List().Where(x => x.Name.ToLower() == "padrão").FirstOrDefault();
                                if (color == null)
                                {
                                    color = colorBusiness.Save(new Color
                                    {
                                        ColorID = 0,
                                        Name = "PADRÃO"
                                    });
                                }
                            }

                            // Size uses the same "PADRÃO" fallback as color.
                            if (size == null)
                            {
                                size = sizeBusiness.List().Where(x => x.Name.ToLower() == "padrão").FirstOrDefault();
                                if (size == null)
                                {
                                    size = sizeBusiness.Save(new Size
                                    {
                                        SizeID = 0,
                                        Name = "PADRÃO"
                                    });
                                }
                            }

                            // ItemGrid entries follow the order of B2cItemGridList, skipping
                            // variants that failed or had no variations.
                            B2cItem.Item.ItemGridList.Add(new ItemGrid { ColorID = color.ColorID, SizeID = size.SizeID });

                            // The IDs are written back onto the grid row so the caller can pair
                            // the row with the matching ItemGrid by color and size.
                            b2cItemGrid.ColorId = color.ColorID;
                            b2cItemGrid.SizeId = size.SizeID;
                        }
                    }
                }

                logger.WriteMessage("Foram preparadas as informações do produto.", $"Id: [{refId}]", MethodBase.GetCurrentMethod());
            }
            catch (Exception err)
            {
                // The error is not rethrown, and the B2cItem is returned in whatever state it
                // reached.
                logger.WriteError(err, "Erro durante importação de produto.", $"Produto: [{refId}] - Erro: {err.Message}", MethodBase.GetCurrentMethod());
            }

            return B2cItem;
        }

        /// <summary>
        /// The response status is not checked. The body is deserialized as is, and objects is
        /// returned as the API sent it.
        /// </summary>
        internal List<LojaIntegradaGrade> GetGradeList()
        {
            var restRequest = new RestRequest("grades", Method.Get);
            var RestResponse = ExecuteExternalApi(restRequest);
            var gradeResponse = JsonConvert.DeserializeObject<LojaIntegradaGradeListResponse>(RestResponse.Content);
            
            return gradeResponse.objects;
        }

        /// <summary>
        /// Fetches one product by its platform id. A non-success response throws with status and
        /// body, while a body whose id deserializes to zero or less, for example one without an id,
        /// returns null instead.
        /// </summary>
        internal LojaIntegradaItemDetail GetItemDetail(string productId)
        {
            var lojaIntegradaItemDetail = new LojaIntegradaItemDetail();

            var restRequest = new RestRequest($"produto/{productId}", Method.Get);
            var RestResponse = ExecuteExternalApi(restRequest);
            if (!RestResponse.IsSuccessful)
            {
                throw new Exception($"Status Code: {RestResponse.StatusCode} - Content: {RestResponse.Content}");
            }

            lojaIntegradaItemDetail = JsonConvert.DeserializeObject<LojaIntegradaItemDetail>(RestResponse.Content);

            if (lojaIntegradaItemDetail.id <= 0)
            {
                lojaIntegradaItemDetail = null;
            }

            return lojaIntegradaItemDetail;
        }

        /// <summary>
        /// The response status is not checked. A variation whose id deserializes to zero or less is
        /// returned as null.
        /// </summary>
        internal LojaIntegradaVariacao GetVariacao(string resource)
        {
            var lojaIntegradaVariacao = new LojaIntegradaVariacao();

            var restRequest = new RestRequest(resource, Method.Get);
            lojaIntegradaVariacao = JsonConvert.DeserializeObject<LojaIntegradaVariacao>(ExecuteExternalApi(restRequest).Content);

            if (lojaIntegradaVariacao.id <= 0)
            {
                lojaIntegradaVariacao = null;
            }

            return lojaIntegradaVariacao;
        }

        /// <summary>
        /// Follows the same pattern as GetVariacao, but for a single grade requested by id.
        /// </summary>
        internal LojaIntegradaGrade GetGrade(string gradeId)
        {
            var lojaIntegradaGrade = new LojaIntegradaGrade();

            var restRequest = new RestRequest($"grades/{gradeId}", Method.Get);
            lojaIntegradaGrade = JsonConvert.DeserializeObject<LojaIntegradaGrade>(ExecuteExternalApi(restRequest).Content);

            if (lojaIntegradaGrade.id <= 0)
            {
                lojaIntegradaGrade = null;
            }

            return lojaIntegradaGrade;
        }


        /// <summary>
        /// Sends one stock quantity per call. The first grid entry is used when the grid list has
        /// any; otherwise the product-level quantity and reference are used. The request JSON and
        /// the response are stored on the returned queue record whatever the outcome.
        /// </summary>
        public override UserQueueDataIntegration ItemStockSendToECommerce(B2cItemStock b2cItemStock)
        {
            var UserQueueData = new UserQueueDataIntegration();

            try
            {
                // Only the first grid stock entry is sent; any further entries in the list are
                // ignored by this call.
                var B2cItemGridStock = b2cItemStock.B2cItemGridStockList?.FirstOrDefault();

                int stockQuantity;
                string refId;
                if (B2cItemGridStock == null)
                {
                    refId = b2cItemStock.B2cItemRefId;
                    // The cast truncates toward zero, so a quantity of 3.9 is sent as 3.
                    stockQuantity = (Int32)b2cItemStock.StockQuantity;
                }
                else
                {
                    refId = B2cItemGridStock.B2cItemGridRefId;
                    stockQuantity = (Int32)B2cItemGridStock.StockQuantity;
                }

                var stockRequest = new LojaIntegradaStockRequest
                {
                    gerenciado = true,
                    quantidade = stockQuantity
                };

                var requestJson = JsonConvert.SerializeObject(stockRequest);

                UserQueueData.DataRequest = requestJson;

                var restRequest = new RestRequest($"produto_estoque/{refId}", Method.Put);
                restRequest.AddJsonBody(requestJson, "application/json");

                var RestResponse = ExecuteExternalApi(restRequest);

                // The response body is JSON-serialized, so DataResponse holds it as a quoted,
                // escaped JSON string.
                UserQueueData.DataResponse = JsonConvert.SerializeObject(RestResponse.Content);

                // Only 200 counts as success; any other status is logged and reported as a failure
                // without throwing.
                if (RestResponse.StatusCode == HttpStatusCode.OK)
                {
                    UserQueueData.IsSuccess = true;
                    logger.WriteMessage($"Enviado registro de estoque",
                        $"Produto: [{refId}] - Quantidade: [{stockRequest.quantidade}]",
                        MethodBase.GetCurrentMethod());
                }
                else
                {
                    UserQueueData.IsSuccess = false;
                    logger.WriteMessage($"Erro no envio de estoque à Loja Integrada",
                        $"Status code: [{RestResponse.StatusCode}] - Response: [{RestResponse.Content}]",
                        MethodBase.GetCurrentMethod());
                }
            }
            catch (Exception err)
            {
                // The log records the inner exception, which is empty when the error has none; err
                // itself is passed as the first argument.
                logger.WriteError(err, $"Erro durante envio de estoque", $"Erro: [{err.InnerException}]", MethodBase.GetCurrentMethod());
                UserQueueData.IsSuccess = false;
            }

            return UserQueueData;
        }

        /// <summary>
        /// Sends the same full-price body either once per grid variant or once for a simple
        /// product. A failed variant does not stop the others, and IsSuccess is false if any
        /// request failed. DataResponse holds a JSON array with every response body, in send order.
        /// </summary>
        public override UserQueueDataIntegration ItemPriceSendToECommerce(B2cItemPrice b2cItemPrice)
        {
            var UserQueueData = new UserQueueDataIntegration();

            try
            {
                var sendPrice = new PriceUpdateRequest
                {
                    cheio = b2cItemPrice.SalePrice
                };

                var requestJson = JsonConvert.SerializeObject(sendPrice);

                UserQueueData.DataRequest = requestJson;

                // A single RestRequest is reused: each send replaces its body and rewrites its
                // Resource before executing.
                var restRequest = new RestRequest(String.Empty, Method.Put);
                var restResponses = new List<string>();
                RestResponse RestResponse;

                var hasErrorPrice = false;
                var url = "produto_preco/";
                // The grid path is chosen by HasGrid. A null grid list then throws, and the catch
                // below turns that into IsSuccess false.
                if (b2cItemPrice.B2cItem.HasGrid)
                {
                    foreach (var b2cItemGrid in b2cItemPrice.B2cItem.B2cItemGridList)
                    {
                        // RestSharp treats a request-body parameter's name as its content type, so
                        // the body is sent as application/json; AddOrUpdate keeps a single body on
                        // the reused request.
                        restRequest.AddOrUpdateParameter("application/json", requestJson, ParameterType.RequestBody, true);
                        restRequest.Resource = $"{url}{b2cItemGrid.B2cItemGridRefId}";
                        RestResponse = ExecuteExternalApi(restRequest);
                        restResponses.Add(RestResponse.Content);

                        if (RestResponse.StatusCode != HttpStatusCode.OK)
                        {
                            hasErrorPrice = true;

                            logger.WriteMessage($"Erro ao enviar registro de preço",
                                $"Produto: [{b2cItemGrid.B2cItemGridRefId}] - Preço: [{sendPrice.cheio}]",
                                MethodBase.GetCurrentMethod());
                        }
                        else
                        {
                            logger.WriteMessage($"Enviado registro de preço",
                                $"Produto: [{b2cItemGrid.B2cItemGridRefId}] - Preço: [{sendPrice.cheio}]",
                                MethodBase.GetCurrentMethod());
                        }
                    }
                }
                else
                {
                    restRequest.AddOrUpdateParameter("application/json", requestJson, ParameterType.RequestBody, true);
                    restRequest.Resource = $"{url}{b2cItemPrice.B2cItem.B2cItemRefId}";
                    RestResponse = ExecuteExternalApi(restRequest);
                    restResponses.Add(RestResponse.Content);

                    if (RestResponse.StatusCode != HttpStatusCode.OK)
                    {
                        hasErrorPrice = true;

                        logger.WriteMessage($"Erro ao enviar registro de preço",
                            $"Produto: [{b2cItemPrice.B2cItem.B2cItemRefId}] - Preço: [{sendPrice.cheio}]",
                            MethodBase.GetCurrentMethod());
                    }
                    else
                    {
                        logger.WriteMessage($"Enviado registro de preço",
                            $"Produto: [{b2cItemPrice.B2cItem.B2cItemRefId}] - Preço: [{sendPrice.cheio}]",
                            MethodBase.GetCurrentMethod());
                    }
                }

                // Reached only when no request threw. An exception partway through skips this
                // line, so DataResponse stays unset while IsSuccess becomes false.
                UserQueueData.DataResponse = JsonConvert.SerializeObject(restResponses);
                UserQueueData.IsSuccess = !hasErrorPrice;
            }
            catch (Exception err)
            {
                logger.WriteError(err, $"Erro durante envio de preços", $"Erro: [{err.InnerException}]", MethodBase.GetCurrentMethod());
                UserQueueData.IsSuccess = false;
            }

            return UserQueueData;
        }

        /// <summary>
        /// Lists orders in a fixed status, loads the import lookups and prepares each order from
        /// its full detail. A failure while preparing one order becomes an entry with Error set. A
        /// failure fetching the list or an order's detail is logged and ends the loop, returning
        /// the orders prepared so far.
        /// </summary>
        public override List<B2cSaleOrder> SaleOrderListFromECommerceAndPrepare(string eCommerceId = null)
        {
            var b2cSaleOrderList = new List<B2cSaleOrder>();

            try
            {
                LojaIntegradaSaleOrderList lojaIntegradaSaleOrderList = APIGetSaleOrderListByStatus(4);

                // The lookups are loaded only when there is at least one order, which saves the
                // database reads on an empty poll.
                if (lojaIntegradaSaleOrderList != null && lojaIntegradaSaleOrderList.objects.Count > 0)
                {
                    LoadImportLists();

                    foreach (var item in lojaIntegradaSaleOrderList.objects)
                    {
                        // The list holds summaries, so each order's full detail is requested again
                        // by its number.
                        var eCommerceSaleOrder = APIGetSaleOrderById(item.numero);
                        var _b2cSOV = SaleOrderPrepareInformation(eCommerceSaleOrder);
                        // Only SaleOrder, Error and Message are copied into the returned record.
                        b2cSaleOrderList.Add(new B2cSaleOrder { SaleOrder = _b2cSOV.SaleOrder, Error = _b2cSOV.Error, Message = _b2cSOV.Message });
                    }
                }
            }
            catch (Exception err)
            {
                var errorMessage = $"Erro ao importar pedido B2C - [{err.Message}]";
                logger.WriteError(err, "Importação de pedido B2C", errorMessage, MethodBase.GetCurrentMethod());
            }

            return b2cSaleOrderList;
        }

        /// <summary>
        /// Refreshes the lookups on every call. There is no try block, so API and lookup failures
        /// reach the caller; failures during preparation come back in Error and Message.
        /// </summary>
        public override B2cSaleOrder SaleOrderFromECommerceAndPrepare(int eCommerceId)
        {
            LoadImportLists();

            var eCommerceSaleOrder = APIGetSaleOrderById(eCommerceId);

            // Single-order import skips the duplicate check.
            var _b2cSOV = SaleOrderPrepareInformation(eCommerceSaleOrder, false);
            return new B2cSaleOrder { SaleOrder = _b2cSOV.SaleOrder, Error = _b2cSOV.Error, Message = _b2cSOV.Message };
        }

        /// <summary>
        /// Loads what both the bulk and the single-order import read while preparing an order.
        /// </summary>
        private void LoadImportLists()
        {
            // The integration business receives this instance as its platform. The lists are
            // snapshots, so links created after this call are not seen until it runs again.
            _b2cIntegrationBusiness = new B2cIntegrationBusiness(_installAttributes, logger, _b2cConfiguration, this);
            // With no configuration returned, new clients get a zero credit limit.
            _clientCreditLimit = new CompanyConfigurationBusiness(_installAttributes, logger).Get(1)?.ClientCreditLimit ?? Decimal.Zero;
            _locationBusiness = new LocationBusiness(_installAttributes, logger);
            _clientBusiness = new ClientBusiness(_installAttributes, logger);
            _itemBusiness = new ItemBusiness(_installAttributes, logger);
            _saleOrderBusiness = new SaleOrderBusiness(_installAttributes, logger);
            _itemUnitList = new ItemUnitBusiness(_installAttributes, logger).List();
            // Links without ItemID are filtered out here, which is why SaleOrderItemPrepare can
            // use ItemID.Value and ItemGridID.Value without null checks.
            _b2cItemList = _b2cIntegrationBusiness.B2cItemList().Where(aa => aa.ItemID != null).ToList();
            _b2cItemGridList = _b2cIntegrationBusiness.B2cItemGridList().Where(aa => aa.ItemGridID != null).ToList();
            _lstPaymentCondition = new PaymentTypeBusiness(_installAttributes, logger).PaymentConditionList();
        }

        /// <summary>
        /// The status id is sent as a query string parameter; requestParams is used only in the log
        /// line. The response status is not checked, so an error body is deserialized like a normal
        /// list.
        /// </summary>
        internal LojaIntegradaSaleOrderList APIGetSaleOrderListByStatus(int orderStatusId)
        {
            var methodBase = MethodBase.GetCurrentMethod();
            var resource = "pedido/search";
            var requestParams = $"situacao_id={orderStatusId}";


            // The request and the full response body are both logged, so each poll leaves the raw
            // list in the log.
            logger.WriteMessage($"GET {_restClient.Options.BaseUrl.OriginalString}{resource}",
                $"Request param: {requestParams}",
                methodBase);

            var restRequest = new RestRequest(resource, Method.Get);
            restRequest.AddParameter("situacao_id", orderStatusId, ParameterType.QueryString);
            string content = GetApiExecuteContent(restRequest);

            logger.WriteMessage($"GET {_restClient.Options.BaseUrl.OriginalString}{resource}", $"Response content: {content}",
                methodBase);

            return JsonConvert.DeserializeObject<LojaIntegradaSaleOrderList>(content);
        }

        /// <summary>
        /// The response status is not checked; the deserialized object is returned as is, and may
        /// be null only when the body deserializes to null.
        /// </summary>
        internal LojaIntegradaSaleOrder APIGetSaleOrderById(int eCommerceId)
        {
            var methodBase = MethodBase.GetCurrentMethod();
            var resource = $"pedido/{eCommerceId}";
            var requestParams = $"{eCommerceId}";

            logger.WriteMessage($"GET {_restClient.Options.BaseUrl.OriginalString}{resource}",
                $"Request param: {requestParams}",
                methodBase);

            var restRequest = new RestRequest(resource, Method.Get);
            string content = GetApiExecuteContent(restRequest);

            logger.WriteMessage($"GET {_restClient.Options.BaseUrl.OriginalString}{resource}", $"Response content: {content}",
                methodBase);

            return JsonConvert.DeserializeObject<LojaIntegradaSaleOrder>(content);
        }

        /// <summary>
        /// Runs validation, client preparation and order preparation in that order, then attaches
        /// the client and address, and last checks for an earlier import when checkExistsSaleOrder
        /// is true. Any exception is logged and turned into Error and Message on the result. The
        /// result may be the default object, or the one SaleOrderPrepare already returned, which
        /// keeps any SaleOrder set on it.
        /// </summary>
        internal B2CSaleOrderValidation SaleOrderPrepareInformation(LojaIntegradaSaleOrder eCommerceSaleOrder, bool checkExistsSaleOrder = true)
        {
            var retorno = new B2CSaleOrderValidation();
            var methodBase = MethodBase.GetCurrentMethod();
            var eCommerceSaleOrderJson = JsonConvert.SerializeObject(eCommerceSaleOrder);
            logger.WriteMessage($"Integração e-Commerce (B2C) [{_b2cConfiguration.B2cPlatformID}] - Pedido",
                "Request: " + eCommerceSaleOrderJson,
                methodBase);
            
            // Resets the shared log prefix that ValidateInformation and the client, item and
            // payment helpers build on.
            _logMessage = $"Importação do pedido [{_b2cConfiguration.B2cPlatformID}] id [{eCommerceSaleOrder.numero}]";

            try
            {
                //Validar payload
                ValidateInformation(eCommerceSaleOrder);

                //Preparar cliente
                var client = SaleOrderClientPrepare(eCommerceSaleOrder);

                //Preparar dados do pedido
                retorno = SaleOrderPrepare(eCommerceSaleOrder);

                // Runs even when SaleOrderPrepare reported an error, so the error stub order also
                // receives the client and addresses.
                retorno.SaleOrder.Client = client;
                // SaleOrderClientPrepare has already rewritten endereco_entrega.cep into
                // "00000-000" form on this same object, so this match compares formatted CEPs just
                // as the client's address list holds them. No match, or a null address list,
                // leaves both addresses null.
                var businessAddress = client.ClientAddressList?.FirstOrDefault(aa => aa.Zipcode == eCommerceSaleOrder.endereco_entrega.cep
                && aa.Number == eCommerceSaleOrder.endereco_entrega.numero
                && aa.Complement == eCommerceSaleOrder.endereco_entrega.complemento);
                retorno.SaleOrder.BillingAddress = businessAddress;
                retorno.SaleOrder.DeliveryAddress = businessAddress;

                

                // The duplicate check runs after client and order preparation, so a duplicate
                // order still goes through both steps before it is rejected.
                if (checkExistsSaleOrder)
                {
                    logger.WriteMessage($"{_logMessage} - Pedido B2C", $"Validar se pedido [{eCommerceSaleOrder.numero}] já existe na tabela B2CSaleOrder",
                    methodBase);
                    var existsSaleOrder = _b2cIntegrationBusiness.B2cSaleOrderGetByB2cID(eCommerceSaleOrder.numero);
                    // A link counts as an earlier import only when OrderAppID is positive; a
                    // record with zero still lets the order through.
                    if (existsSaleOrder != null && existsSaleOrder.OrderAppID > 0)
                    {
                        throw new InvalidOperationException($"Pedido com o id [{eCommerceSaleOrder.numero}] já importado anteriormente no ERP id [{existsSaleOrder.OrderAppID}]");
                    }
                }
            }
            catch (Exception err)
            {
                // A duplicate, or a validation or client failure, overwrites any Message that
                // SaleOrderPrepare set.
                var errorMessage = $"Erro ao preparar informações do pedido {eCommerceSaleOrder.numero} - [{err.Message}]";
                logger.WriteError(err, errorMessage, _logMessage, methodBase);
                retorno.Error = true;
                retorno.Message = errorMessage;

            }

            return retorno;
        }

        /// <summary>
        /// Checks the payload in a fixed order and throws InvalidOperationException at the first
        /// missing field, so the message names only the first problem found.
        /// </summary>
        internal void ValidateInformation(LojaIntegradaSaleOrder eCommerceSaleOrder)
        {
            var methodBase = MethodBase.GetCurrentMethod();
            logger.WriteMessage($"{_logMessage} - Validação", "Início da validação payload", methodBase);

            // cliente is checked first because the following checks dereference it.
            if (eCommerceSaleOrder.cliente == null) { throw new InvalidOperationException($"É obrigatório que o cliente seja informado para inclusão do pedido"); }
            if (eCommerceSaleOrder.cliente.id == 0) { throw new InvalidOperationException("É obrigatório que o id do cliente seja informado para inclusão do pedido"); }
            if (eCommerceSaleOrder.endereco_entrega == null) { throw new InvalidOperationException("É obrigatório que os dados de entrega sejam informados para inclusão do pedido"); }
            // tipo decides which document is required: "PF" needs a CPF and "PJ" a CNPJ. These
            // comparisons are case-sensitive, and any other value passes without a document check.
            if (String.IsNullOrEmpty(eCommerceSaleOrder.endereco_entrega.tipo)) { throw new InvalidOperationException("É obrigatório o tipo do cliente para inclusão do pedido"); }
            if (eCommerceSaleOrder.endereco_entrega.tipo == "PF" && String.IsNullOrEmpty(eCommerceSaleOrder.cliente.cpf)) { throw new InvalidOperationException("É obrigatório o CPF do cliente para inclusão do pedido"); }
            if (eCommerceSaleOrder.endereco_entrega.tipo == "PJ" && String.IsNullOrEmpty(eCommerceSaleOrder.cliente.cnpj)) { throw new InvalidOperationException("É obrigatório o CNPJ do cliente para inclusão do pedido"); }
            // Either the person name or the company name is enough here, whatever tipo says.
            if (String.IsNullOrEmpty(eCommerceSaleOrder.cliente.nome) && String.IsNullOrEmpty(eCommerceSaleOrder.cliente.razao_social)) { throw new InvalidOperationException("É obrigatório o nome do cliente para inclusão do pedido"); }
            if (String.IsNullOrEmpty(eCommerceSaleOrder.endereco_entrega.endereco)) { throw new InvalidOperationException("É obrigatório o endereço de entrega para inclusão do pedido"); }
            if (String.IsNullOrEmpty(eCommerceSaleOrder.endereco_entrega.numero)) { throw new InvalidOperationException("É obrigatório o número de entrega para inclusão do pedido"); }
            if (String.IsNullOrEmpty(eCommerceSaleOrder.endereco_entrega.bairro)) { throw new InvalidOperationException("É obrigatório o bairro de entrega para inclusão do pedido"); }
            if (String.IsNullOrEmpty(eCommerceSaleOrder.endereco_entrega.cidade)) { throw new InvalidOperationException("É obrigatória a cidade de entrega para inclusão do pedido"); }
            if (String.IsNullOrEmpty(eCommerceSaleOrder.endereco_entrega.cep)) { throw new InvalidOperationException("É obrigatório o CEP de entrega para inclusão do pedido"); }
            if (String.IsNullOrEmpty(eCommerceSaleOrder.endereco_entrega.estado)) { throw new InvalidOperationException("É obrigatório o estado de entrega para inclusão do pedido"); }
            if (String.IsNullOrEmpty(eCommerceSaleOrder.endereco_entrega.pais)) { throw new InvalidOperationException("É obrigatório o país de entrega para inclusão do pedido"); }
            // At least one contact is needed: main phone, mobile phone or e-mail.
            if (String.IsNullOrEmpty(eCommerceSaleOrder.cliente.telefone_celular) && String.IsNullOrEmpty(eCommerceSaleOrder.cliente.telefone_principal) &&
                String.IsNullOrEmpty(eCommerceSaleOrder.cliente.email)) { throw new InvalidOperationException("É obrigatório algum meio de contato (telefone ou e-mail) para inclusão do pedido"); }
            if (eCommerceSaleOrder.numero == 0) { throw new InvalidOperationException("É obrigatório o número do pedido para inclusão do pedido"); }
            // Items and payments must each have at least one entry; the later mapping steps also
            // reject an order for which they produce none.
            if (eCommerceSaleOrder.itens == null || eCommerceSaleOrder.itens.Count == 0) { throw new InvalidOperationException("É obrigatório os dados do produto para inclusão do pedido"); }
            if (eCommerceSaleOrder.pagamentos == null || eCommerceSaleOrder.pagamentos.Count == 0) { throw new InvalidOperationException("É obrigatório os dados do pagamento para inclusão do pedido"); }
            logger.WriteMessage($"{_logMessage} - Validação", "Fim da validação payload", methodBase);
        }

        /// <summary>
        /// Normalizes the document and CEP on the incoming payload itself, then finds the client by
        /// document or builds a new one. An existing client gains the delivery address if missing,
        /// and its phone, mobile and e-mail are replaced by new values not already in its contacts.
        /// Errors are logged and rethrown with a prefix.
        /// </summary>
        internal Client SaleOrderClientPrepare(LojaIntegradaSaleOrder eCommerceSaleOrder)
        {
            var methodBase = MethodBase.GetCurrentMethod();
            var _logMessageClient = _logMessage + " - Cliente";
            logger.WriteMessage(_logMessageClient, "Preparar dados do cliente", methodBase);

            try
            {
                String clientOfficialName = null;
                // tipo is uppercased here, so "pf" counts as an individual; every other value
                // gives a legal entity.
                var clientEntityType = eCommerceSaleOrder.endereco_entrega.tipo.ToUpper() == "PF" ?
                    MP.PersonEntityTypesEnum.Individual : MP.PersonEntityTypesEnum.Legal;

                if (clientEntityType == MP.PersonEntityTypesEnum.Individual)
                {
                    // Digits are extracted, read as a number and reformatted, so "123.456.789-09"
                    // stays "123.456.789-09", and "01234567890" becomes 1234567890 and is padded
                    // back to "012.345.678-90". An empty digit string makes the conversion throw.
                    eCommerceSaleOrder.cliente.cpf = Convert.ToUInt64(eCommerceSaleOrder.cliente.cpf.OnlyNumbers()).ToString(@"000\.000\.000\-00");
                    clientOfficialName = eCommerceSaleOrder.cliente.nome;
                }
                else
                {
                    // A CNPJ is normalized the same way into the 00.000.000/0000-00 pattern.
                    eCommerceSaleOrder.cliente.cnpj = Convert.ToUInt64(eCommerceSaleOrder.cliente.cnpj.OnlyNumbers()).ToString(@"00\.000\.000\/0000\-00");
                    clientOfficialName = eCommerceSaleOrder.cliente.razao_social;
                }

                // The CEP is rewritten on the payload, for example "12345678" becomes "12345-678";
                // the address matching here and in the caller depends on this form.
                eCommerceSaleOrder.endereco_entrega.cep = Convert.ToUInt64(eCommerceSaleOrder.endereco_entrega.cep.OnlyNumbers()).ToString(@"00000-000");
                var zipcodeAddress = new RalsaZo.Models.Location.ZipcodeAddressInfo();
                // The CEP lookup supplies the city IBGE code, which falls back to 0 when nothing
                // is found.
                zipcodeAddress = _locationBusiness.GetZipcodeAddressInfo(eCommerceSaleOrder.endereco_entrega.cep);

                // The address links back to the store's delivery address id through
                // B2cSaleOrderAddress.
                var clientAddress = new ClientAddress
                {
                    AddressTypeID = 3, //É cliente...
                    AddressID = 0,
                    Address = eCommerceSaleOrder.endereco_entrega.endereco,
                    Number = eCommerceSaleOrder.endereco_entrega.numero,
                    Complement = eCommerceSaleOrder.endereco_entrega.complemento,
                    District = eCommerceSaleOrder.endereco_entrega.bairro,
                    City = eCommerceSaleOrder.endereco_entrega.cidade,
                    State = eCommerceSaleOrder.endereco_entrega.estado,
                    Country = eCommerceSaleOrder.endereco_entrega.pais,
                    Zipcode = eCommerceSaleOrder.endereco_entrega.cep,
                    CityIbgeCode = zipcodeAddress?.Ibgecode ?? 0,
                    IsActive = true,
                    IsDefault = true,
                    B2cSaleOrderAddress = new B2cSaleOrderAddress
                    {
                        B2cEcommerceSaleOrderAddressID = eCommerceSaleOrder.endereco_entrega.id
                    }
                };

                // The lookup receives both documents together with the entity type; the one not
                // normalized above is passed as the store sent it.
                var client = _clientBusiness.CheckExistsByDocument((int)clientEntityType, eCommerceSaleOrder.cliente.cpf, eCommerceSaleOrder.cliente.cnpj);

                if (client == null)
                {
                    logger.WriteMessage(_logMessageClient, "Preparar dados do cliente para inclusão", methodBase);
                    // A new client stores both documents as received after normalization, is
                    // flagged as a final consumer and takes the configured credit limit.
                    client = new Client()
                    {
                        ClientTypeID = 1,
                        PersonEntityType = clientEntityType,
                        Cpf = eCommerceSaleOrder.cliente.cpf,
                        Cnpj = eCommerceSaleOrder.cliente.cnpj,
                        Birthday = eCommerceSaleOrder.cliente.data_nascimento,
                        PersonGender = eCommerceSaleOrder.cliente.sexo?.ToUpper() == "F" ? PersonGendersEnum.Female : PersonGendersEnum.Male,
                        Phone = eCommerceSaleOrder.cliente.telefone_principal,
                        Mobile = eCommerceSaleOrder.cliente.telefone_celular,
                        Email = eCommerceSaleOrder.cliente.email,
                        Observation = $"Cliente via e-Commerce {_b2cConfiguration.B2cPlatformID}",
                        FinalConsumer = true,
                        CreditLimit = _clientCreditLimit,
                        ClientAddressList = new List<ClientAddress> { clientAddress }
                    };
                }
                else
                {
                    logger.WriteMessage(_logMessageClient, $"Preparar dados do cliente id [{client.ClientID}] para atualização", methodBase);

                    // The existing address is matched by zipcode, number and complement. When none
                    // matches, the new address is added to this client; otherwise only its link to
                    // the store's address id is refreshed.
                    var clientAddressEx = client.ClientAddressList?.FirstOrDefault(aa => aa.Zipcode == clientAddress.Zipcode
                            && aa.Number == clientAddress.Number
                            && aa.Complement == clientAddress.Complement);

                    if (clientAddressEx == null)
                    {
                        clientAddress.ClientID = client.ClientID.Value;
                        client.ClientAddressList.Add(clientAddress);
                    }
                    else
                    {
                        clientAddressEx.B2cSaleOrderAddress = clientAddress.B2cSaleOrderAddress;
                    }

                    // Each contact field is replaced only when it is non-empty, differs from the
                    // stored value and is not already one of the client's contacts, so an
                    // alternative number kept as a contact does not overwrite the main one.
                    if (!String.IsNullOrEmpty(eCommerceSaleOrder.cliente.telefone_principal))
                    {
                        if (client.Phone != eCommerceSaleOrder.cliente.telefone_principal)
                        {
                            var clientContact = client.ClientContactList?.FirstOrDefault(aa => aa.Phone == eCommerceSaleOrder.cliente.telefone_principal);
                            if (clientContact == null)
                            {
                                client.Phone = eCommerceSaleOrder.cliente.telefone_principal;
                            }
                        }
                    }

                    if (!String.IsNullOrEmpty(eCommerceSaleOrder.cliente.telefone_celular))
                    {
                        if (client.Mobile != eCommerceSaleOrder.cliente.telefone_celular)
                        {
                            // Mobile numbers are looked up among the contacts' Phone values, the
                            // same field used for the main phone.
                            var clientContact = client.ClientContactList?.FirstOrDefault(aa => aa.Phone == eCommerceSaleOrder.cliente.telefone_celular);
                            if (clientContact == null)
                            {
                                client.Mobile = eCommerceSaleOrder.cliente.telefone_celular;
                            }
                        }
                    }

                    if (!String.IsNullOrEmpty(eCommerceSaleOrder.cliente.email))
                    {
                        if (client.Email != eCommerceSaleOrder.cliente.email)
                        {
                            var clientContact = client.ClientContactList?.FirstOrDefault(aa => aa.Email == eCommerceSaleOrder.cliente.email);
                            if (clientContact == null)
                            {
                                client.Email = eCommerceSaleOrder.cliente.email;
                            }
                        }
                    }
                }


                // Both names are overwritten for new and existing clients alike: the person name
                // for individuals, the company name otherwise.
                client.OfficialName = clientOfficialName;
                client.Name = clientOfficialName;


                // Any previous B2cClient on the object is replaced by a link to the store's client
                // id.
                client.B2cClient = new B2cClient
                {
                    ClientEcommerceID = eCommerceSaleOrder.cliente.id
                };

                return client;
            }
            catch (Exception err)
            {
                var errorMessage = "Erro ao preparar o cliente - [" + err.Message + "]";
                logger.WriteError(err, errorMessage, _logMessageClient, MethodBase.GetCurrentMethod());
                // Rethrown so SaleOrderPrepareInformation stops and records the order as failed.
                throw new Exception(errorMessage);
            }
        }

        /// <summary>
        /// Builds the SaleOrder header from prepared items and installments plus totals parsed from
        /// the payload. Client, ClientID and addresses are left empty for the caller to fill. Any
        /// failure is caught and returned as Error with a stub SaleOrder that only carries the
        /// order number and message, so the caller continues instead of stopping.
        /// </summary>
        internal B2CSaleOrderValidation SaleOrderPrepare(LojaIntegradaSaleOrder eCommerceSaleOrder)
        {
            var retorno = new B2CSaleOrderValidation();
            var _logMessageSaleOrder = _logMessage + " - Pedido";
            var methodBase = MethodBase.GetCurrentMethod();
            logger.WriteMessage(_logMessageSaleOrder, "Preparar dados do pedido", methodBase);
            var saleOrder = new SaleOrder();
            try
            {
                // Item and installment preparation throw on the first bad line or payment, which
                // sends the whole order to the catch below.
                var items = SaleOrderItemPrepare(eCommerceSaleOrder);
                var installments = SaleOrderInstallmentPrepare(eCommerceSaleOrder);

                // The delivery date is the latest shipment creation date plus its deadline in
                // days, for example a shipment created on day 1 with prazo 5 gives day 6. With no
                // shipments it is default(DateTime).
                var deliveryDate = (from aa in eCommerceSaleOrder.envios
                                    let date = aa.data_criacao.AddDays(aa.prazo)
                                    orderby date descending
                                    select date).FirstOrDefault();

                // Monetary fields arrive with "." as the decimal point and are parsed with the
                // invariant culture; for example, "10.50" parses as 10.50 on any machine.
                var discountTotal = Decimal.Parse(eCommerceSaleOrder.valor_desconto, System.Globalization.CultureInfo.InvariantCulture);
                // The carrier comes from the first shipment that has one, and its name is
                // normalized by CarrierNameConvert.
                var carrier = eCommerceSaleOrder.envios.FirstOrDefault(aa => aa.forma_envio != null).forma_envio;
                carrier.nome = CarrierNameConvert(carrier.nome);

                // The general discount adds the order-level discount to the sum of per-unit line
                // discounts. For valor_desconto "5.00" and lines with discounts 2 and 3 it is 10.
                var discount = discountTotal + items.Sum(i => i.Discount);
                // Taxes are what was paid minus the order total: payments of "60.00" and "45.00"
                // against a total of "100.00" give 5. An underpaid order gives a negative value.
                var taxes = eCommerceSaleOrder.pagamentos.Sum(p => Decimal.Parse(p.valor_pago, System.Globalization.CultureInfo.InvariantCulture)) - Decimal.Parse(eCommerceSaleOrder.valor_total, System.Globalization.CultureInfo.InvariantCulture);


                // Addresses and client are left empty here; SaleOrderPrepareInformation fills them
                // once the client has been prepared.
                saleOrder = new SaleOrder
                {
                    IssueDate = eCommerceSaleOrder.data_criacao,
                    ClientID = 0,
                    Client = null,
                    Items = items,
                    Subtotal = Decimal.Parse(eCommerceSaleOrder.valor_subtotal, System.Globalization.CultureInfo.InvariantCulture),
                    Shipping = Decimal.Parse(eCommerceSaleOrder.valor_envio, System.Globalization.CultureInfo.InvariantCulture),
                    Discount = discountTotal,
                    GeneralDiscount = discount,
                    TotalDiscountValue = discount,
                    GeneralTaxes = taxes,
                    Total = Decimal.Parse(eCommerceSaleOrder.valor_total, System.Globalization.CultureInfo.InvariantCulture),
                    Installments = installments,
                    Status = SaleOrderStatusEnum.Created,
                    Origin = SaleOrderOriginEnum.ECommerce,
                    FinancialOrigin = FinancialOriginsEnum.OrderCreate,
                    Observation = $"Pedido efetuado no e-Commerce {_b2cConfiguration.B2cPlatformID} [{eCommerceSaleOrder.numero}]",
                    RecipientName = eCommerceSaleOrder.endereco_entrega.nome,
                    BillingAddressID = 0,
                    BillingAddress = null,
                    BillingDate = eCommerceSaleOrder.data_modificacao,
                    DeliveryAddressID = 0,
                    DeliveryAddress = null,
                    DeliveryDate = deliveryDate,
                    EcommerceShippingMethod = new EcommerceShippingMethod
                    {
                        EcommerceShippingMethodID = carrier.id,
                        Name = carrier.nome
                    },
                    B2cSaleOrder = new B2cSaleOrder
                    {
                        JsonRequest = JsonConvert.SerializeObject(eCommerceSaleOrder),
                        OrderNumber = _b2cConfiguration.B2cPlatformID.ToString(),
                        OrderEcommerceID = eCommerceSaleOrder.numero
                    }
                };
            }
            catch (Exception err)
            {
                var errorMessage = "Erro ao preparar o pedido - [" + err.Message + "]";
                logger.WriteError(err, errorMessage, _logMessageSaleOrder, MethodBase.GetCurrentMethod());

                retorno.Error = true;
                retorno.Message = errorMessage;
                // The stub lets callers still see which store order failed, through
                // OrderEcommerceID and the message.
                retorno.SaleOrder = new SaleOrder
                {
                    B2cSaleOrder = new B2cSaleOrder
                    {
                        OrderEcommerceID = eCommerceSaleOrder.numero,
                        OrderNumber = eCommerceSaleOrder.numero.ToString(),
                        Error = true,
                        Message = errorMessage
                    }
                };

                return retorno;
            }

            logger.WriteMessage(_logMessageSaleOrder, "Pedido preparado com sucesso", methodBase);

            retorno.SaleOrder = saleOrder;
            return retorno;
        }

        /// <summary>
        /// Maps every order line to a SaleOrderItem through the preloaded links, failing the whole
        /// order at the first line that cannot be resolved or parsed. Values are parsed with the
        /// invariant culture, so "10.50" reads as 10.50 on any machine.
        /// </summary>
        internal List<SaleOrderItem> SaleOrderItemPrepare(LojaIntegradaSaleOrder eCommerceSaleOrder)
        {
            var _logMessageProduct = _logMessage + " - Produto";
            var methodBase = MethodBase.GetCurrentMethod();
            logger.WriteMessage(_logMessageProduct, "Preparar dados dos produtos", methodBase);

            var saleOrderItems = new List<SaleOrderItem>();

            foreach (var eCommerceSaleOrderItem in eCommerceSaleOrder.itens)
            {
                string refProduto = null;                
                try
                {
                    String B2cItemRefId = null;
                    String B2cItemGridRefId = null;
                    // A line counts as a variant when its type is not "normal" and it names a
                    // parent product.
                    var isGrid = (eCommerceSaleOrderItem.tipo.ToLower() != "normal" && !String.IsNullOrEmpty(eCommerceSaleOrderItem.produto_pai));

                    if (isGrid)
                    {
                        // Product references are resource URIs whose fifth segment is the id:
                        // "/api/v1/produto/123" splits into "", "api", "v1", "produto", "123",
                        // giving "123".
                        B2cItemRefId = eCommerceSaleOrderItem.produto_pai.Split('/')[4];
                        B2cItemGridRefId = eCommerceSaleOrderItem.produto.Split('/')[4];
                        refProduto = $"{B2cItemRefId} / {B2cItemGridRefId} - {eCommerceSaleOrderItem.nome}";
                    }
                    else
                    {
                        B2cItemRefId = eCommerceSaleOrderItem.produto.Split('/')[4];
                        refProduto = $"{B2cItemRefId} - {eCommerceSaleOrderItem.nome}";
                    }

                    logger.WriteMessage(_logMessageProduct, $"Validar o produto B2C [{refProduto}]", MethodBase.GetCurrentMethod());

                    B2cItem B2cItem = null;
                    B2cItemGrid B2cItemGrid = null;
                    Item item = null;
                    ItemGrid itemGrid = null;

                    if (isGrid)
                    {
                        // Variant lines are resolved first through the grid links and then through
                        // the parent's product link, so both must exist.
                        B2cItemGrid = _b2cItemGridList?.FirstOrDefault(aa => aa.B2cItemGridRefId == B2cItemGridRefId);
                        if (B2cItemGrid == null)
                        {
                            throw new Exception($"Variação B2C [{refProduto}] não integrada com o e-Commerce");
                        }

                        itemGrid = _itemBusiness.GetItemGrid(B2cItemGrid.ItemGridID.Value);
                        if (itemGrid == null)
                        {
                            throw new Exception($"Variação [{B2cItemGrid.ItemGridID}] não encontrada");
                        }
                    }

                    // Simple lines and variant lines both need the product-level link, found by
                    // B2cItemRefId.
                    B2cItem = _b2cItemList?.FirstOrDefault(aa => aa.B2cItemRefId == B2cItemRefId);
                    if (B2cItem == null)
                    {
                        throw new Exception($"Produto B2C [{refProduto}] não integrado com o e-Commerce");
                    }
                    
                    item = _itemBusiness.Get(B2cItem.ItemID.Value);
                    if (item == null)
                    {
                        throw new Exception($"Produto id [{B2cItem.ItemID}] não encontrado");
                    }

                    var itemUnit = _itemUnitList?.FirstOrDefault(aa => aa.ItemUnitID == item.ItemUnitID);
                    if (itemUnit == null)
                    {
                        throw new Exception($"Unidade de medida [{item.ItemUnitID}] não encontrada");
                    }

                    var orderAmount = Decimal.Parse(eCommerceSaleOrderItem.quantidade, System.Globalization.CultureInfo.InvariantCulture);
                    var orderValue = Decimal.Parse(eCommerceSaleOrderItem.preco_cheio, System.Globalization.CultureInfo.InvariantCulture);
                    var saleValue = Decimal.Parse(eCommerceSaleOrderItem.preco_venda, System.Globalization.CultureInfo.InvariantCulture);

                    logger.WriteMessage(_logMessageProduct, $"Preparar dados do produto [{refProduto}]", MethodBase.GetCurrentMethod());

                    // Discount is per unit and Total uses the sale price: quantity "2", full price
                    // "50.00" and sale price "45.00" give Discount 5 and Total 90. A simple
                    // product stores ItemGridID 0.
                    var saleOrderItem = new SaleOrderItem
                    {
                        ItemID = item.ItemID,
                        ItemGridID = itemGrid?.ItemGridID ?? 0,
                        ItemUnitID = itemUnit.ItemUnitID,
                        Name = eCommerceSaleOrderItem.nome,
                        Amount = orderAmount,
                        Value = orderValue,
                        Cost = String.IsNullOrEmpty(eCommerceSaleOrderItem.preco_custo) ? Decimal.Zero : Decimal.Parse(eCommerceSaleOrderItem.preco_custo, System.Globalization.CultureInfo.InvariantCulture),
                        Discount = orderValue - saleValue,
                        Subtotal = Decimal.Parse(eCommerceSaleOrderItem.preco_subtotal, System.Globalization.CultureInfo.InvariantCulture),
                        Total = orderAmount * saleValue,
                        GTIN = item.BarCode,
                        Item = item,
                        ItemGrid = itemGrid,
                        ItemUnit = itemUnit,
                        Observation = $"Produto {eCommerceSaleOrderItem.sku} do e-Commerce {_b2cConfiguration.B2cPlatformID}",
                        Order = eCommerceSaleOrderItem.linha.Value,
                        B2cSaleOrderItem = new B2cSaleOrderItem
                        {
                            B2cItemRefId = B2cItemRefId
                        }
                    };

                    saleOrderItems.Add(saleOrderItem);
                }
                catch (Exception err)
                {
                    var errorMessage = "Erro ao preparar dados do produto [" + refProduto + "] - [" + err.Message + "]";
                    logger.WriteError(err, errorMessage, _logMessageProduct, MethodBase.GetCurrentMethod());
                    throw new Exception(errorMessage);
                }
            }

            logger.WriteMessage(_logMessageProduct, $"Quantidade de produtos encontrados: [{saleOrderItems.Count}]", methodBase);

            // Reached only when the order has no lines at all, since any failing line has already
            // thrown.
            if (saleOrderItems.Count == 0) { throw new Exception("Nenhum produto mapeado no pedido"); }

            return saleOrderItems;
        }

        /// <summary>
        /// Turns each payment into installments. A card payment with installment details gives one
        /// installment per parcel at the parcel value; any other payment gives one installment for
        /// the full amount paid. Shared fields are then set on this payment's installments, and a
        /// difference between the paid amount and the parcel total is applied to the last one.
        /// </summary>
        internal List<SaleOrderInstallment> SaleOrderInstallmentPrepare(LojaIntegradaSaleOrder eCommerceSaleOrder)
        {
            var _logMessagePayment = _logMessage + " - Pagamento";
            var methodBase = MethodBase.GetCurrentMethod();
            logger.WriteMessage(_logMessagePayment, "Preparar dados dos pagamentos", methodBase);

            var installments = new List<SaleOrderInstallment>();

            foreach (var eCommerceSaleOrderPayment in eCommerceSaleOrder.pagamentos)
            {
                try
                {
                    var paymentValue = default(Decimal);

                    var paymentInfo =
                           $"{eCommerceSaleOrderPayment.forma_pagamento.id} - " +
                           $"{eCommerceSaleOrderPayment.forma_pagamento.nome} - " +
                           $"R$ {eCommerceSaleOrderPayment.valor_pago}";
                    logger.WriteMessage(_logMessagePayment, $"Preparar dados do pagamento [{paymentInfo}]", MethodBase.GetCurrentMethod());

                    // Payment types other than credit card and bank invoice become NotDefined,
                    // which then drives the condition lookup by type.
                    var paymentType = B2cPaymentTypeConvert(eCommerceSaleOrderPayment.pagamento_tipo);

                    if (paymentType == B2cPaymentTypesEnum.Card && eCommerceSaleOrderPayment.parcelamento != null)
                    {
                        // The condition is matched by installment count, with a missing count
                        // matched as 0; no match gives condition 0.
                        var paymentConditionID = _lstPaymentCondition.FirstOrDefault(aa => aa.InstallmentsQuantity ==
                        (eCommerceSaleOrderPayment.parcelamento.numero_parcelas.HasValue ? eCommerceSaleOrderPayment.parcelamento.numero_parcelas.Value : 0))?.PaymentConditionID ?? 0;

                        paymentValue = eCommerceSaleOrderPayment.parcelamento.valor_parcela.Value;

                        // numero_parcelas is nullable. When it is null the comparison is false and
                        // this payment adds no installment.
                        for (int i = 1; i <= eCommerceSaleOrderPayment.parcelamento.numero_parcelas; i++)
                        {
                            installments.Add(new SaleOrderInstallment
                            {
                                InstallmentNumber = i,
                                PaymentConditionID = paymentConditionID,
                                B2cSaleOrderPayment = new B2cSaleOrderPayment
                                {
                                    B2cEcommerceSaleOrderPaymentID = eCommerceSaleOrderPayment.id
                                }
                            });
                        }
                    }
                    else
                    {
                        paymentValue = Decimal.Parse(eCommerceSaleOrderPayment.valor_pago, System.Globalization.CultureInfo.InvariantCulture);
                        installments.Add(new SaleOrderInstallment
                        {
                            InstallmentNumber = 1,
                            PaymentConditionID = _lstPaymentCondition.FirstOrDefault(aa => aa.PaymentTypeID == (int)paymentType)?.PaymentConditionID ?? 0,
                            B2cSaleOrderPayment = new B2cSaleOrderPayment
                            {
                                B2cEcommerceSaleOrderPaymentID = eCommerceSaleOrderPayment.id
                            }
                        });
                    }

                    // Installments are found again by this payment's id, so the shared fields
                    // reach both the card loop and the single-installment branch.
                    installments.Where(aa => aa.B2cSaleOrderPayment.B2cEcommerceSaleOrderPaymentID == eCommerceSaleOrderPayment.id).ToList().ForEach(aa =>
                    {
                        // The installment date is the import time, not a date taken from the
                        // payment.
                        aa.Date = DateTime.Now;
                        aa.PaymentTypeID = (int)paymentType;
                        aa.Value = paymentValue;
                        aa.SaleValue = paymentValue;
                        // Payments without installment details count as a single installment.
                        aa.InstallmentCount = eCommerceSaleOrderPayment.parcelamento?.numero_parcelas ?? 1;
                        aa.Description = $"Pagamento efetuado no e-Commerce [{eCommerceSaleOrderPayment.forma_pagamento.nome}]";
                    });

                    //Soma ou subtrai o valor diferente para não ter nenhum problema de centavo para o valor do pdeido
                    if (eCommerceSaleOrderPayment.parcelamento != null)
                    {
                        if (eCommerceSaleOrderPayment.parcelamento != null && eCommerceSaleOrderPayment.parcelamento.numero_parcelas != null
                            && eCommerceSaleOrderPayment.parcelamento.valor_parcela != null)
                        {
                            var paymentValueTotal = (Decimal.Parse(eCommerceSaleOrderPayment.valor_pago) / 100);
                            if ((paymentValue * eCommerceSaleOrderPayment.parcelamento.numero_parcelas) != paymentValueTotal)
                            {
                                var diffValue = paymentValueTotal -
                                    (paymentValue * (eCommerceSaleOrderPayment.parcelamento.numero_parcelas ?? Decimal.One));

                                // The last installment of this payment absorbs the difference. For
                                // paymentValueTotal 100.00 and three parcels of 33.33, diffValue
                                // is 0.01 and the last one becomes 33.34.
                                var installmentLast = installments.LastOrDefault(aa => aa.B2cSaleOrderPayment.B2cEcommerceSaleOrderPaymentID == eCommerceSaleOrderPayment.id);
                                installmentLast.Value = installmentLast.Value + diffValue;
                                installmentLast.SaleValue = installmentLast.SaleValue + diffValue;
                            }
                        }
                    }
                }
                catch (Exception err)
                {
                    var errorMessage = "Erro ao mapear dados do pagamento do pedido - [" + err.Message + "]";
                    logger.WriteError(err, _logMessagePayment, errorMessage, MethodBase.GetCurrentMethod());
                    // Rethrown so SaleOrderPrepare stops and returns the order as failed.
                    throw new Exception(errorMessage);
                }
            }

            logger.WriteMessage(_logMessagePayment, $"Quantidade de pagamentos encontrados: [{installments.Count}]", methodBase);

            // Reached when no payment produced an installment, for example a card payment whose
            // installment count is null.
            if (installments.Count == 0) { throw new Exception("Nenhum pagamento mapeado no pedido"); }

            return installments;
        }

        /// <summary>
        /// The mapping is case-insensitive after trimming, so " creditcard " gives Card; null,
        /// empty and unknown values give NotDefined.
        /// </summary>
        internal B2cPaymentTypesEnum B2cPaymentTypeConvert(string eCommercePaymentType)
        {
            if (String.IsNullOrEmpty(eCommercePaymentType))
            {
                return B2cPaymentTypesEnum.NotDefined;
            }

            switch (eCommercePaymentType.Trim().ToUpper())
            {
                case "CREDITCARD": return B2cPaymentTypesEnum.Card;
                case "BANKINVOICE": return B2cPaymentTypesEnum.Invoice;
                default: return B2cPaymentTypesEnum.NotDefined;
            }
        }

        internal string CarrierNameConvert(string carrierName)
        {
            // PAC and SEDEX, in any case, are reported as "Correios"; other names are returned
            // unchanged. A null name makes ToUpper throw.
            switch (carrierName.ToUpper())
            {
                case "PAC":
                case "SEDEX":
                    carrierName = "Correios"; break;
            }

            return carrierName;
        }

        /// <summary>
        /// Only cancellation is recognized. Any other store status returns the record with its
        /// status enum left at the default, and a non-numeric order number makes Int32.Parse throw.
        /// </summary>
        public override B2cSaleOrderStatus SaleOrderStatusFromECommerceAndPrepare(string b2cOrderNumber)
        {
            var eCommerceSaleOrder = APIGetSaleOrderById(Int32.Parse(b2cOrderNumber));

            if (eCommerceSaleOrder == null) { return null; }

            var b2cSaleOrderStatus = new B2cSaleOrderStatus
            {
                OrderNumber = eCommerceSaleOrder.numero.ToString(),
                OrderEcommerceId = eCommerceSaleOrder.numero,
                StatusDate = eCommerceSaleOrder.data_modificacao
            };

            if (eCommerceSaleOrder.situacao.codigo.ToLower() == "pedido_cancelado")
            {
                b2cSaleOrderStatus.B2cSaleOrderStatusEnum = B2cSaleOrderStatusEnum.Cancelado;
            }

            return b2cSaleOrderStatus;
        }

        /// <summary>
        /// Builds a multipart form body by hand and posts it. On 200 it also sends the "emitido"
        /// status update, whose result does not change this record's IsSuccess. A failed post is
        /// only logged as an error.
        /// </summary>
        public override UserQueueDataIntegration SaleOrderInvoiceSendToECommerce(B2cSaleOrderInvoice b2cSaleOrderInvoice)
        {
            String boundary = "----WebKitFormBoundary7MA4YWxkTrZu0gW";
            // Each field is a boundary line, a form-data header naming the field, a blank line and
            // the value, separated by CRLF; the body ends with the boundary followed by "--".
            String start = "--" + boundary + "\r\nContent-Disposition: form-data; name=\"";
            String end = "\"\r\n\r\n";
            String contentMultipart =
                start + "account_key" + end + _b2cConfiguration.ApiKey + "\r\n" +
                start + "access_key" + end + b2cSaleOrderInvoice.SaleOrderInvoiceDANFE + "\r\n" +
                start + "url" + end + "www.url.com" + "\r\n" +
                start + "sale_number" + end + b2cSaleOrderInvoice.OrderNumber + "\r\n" +
                start + "date" + end + b2cSaleOrderInvoice.SaleOrderInvoiceIssueDate.ToString("yyyy-MM-dd HH:mm:ss") + "\r\n" +
                start + "invoice_number" + end + b2cSaleOrderInvoice.SaleOrderInvoiceNumber + "\r\n" +
                start + "serie" + end + b2cSaleOrderInvoice.SaleOrderInvoiceSerie +
                "\r\n--" + boundary + "--";

            var UserQueueData = new UserQueueDataIntegration
            {
                DataRequest = contentMultipart
            };


            var restRequest = new RestRequest($"integration/pedido/nf", Method.Post);
            // The content-type string, boundary included, names the raw body parameter, so the
            // boundary here must match the one written into the body.
            restRequest.AddParameter(
                "multipart/form-data; boundary=" + boundary,
                contentMultipart,
                ParameterType.RequestBody,
                true
                );
            var RestResponse = ExecuteExternalApi(restRequest);

            UserQueueData.DataResponse = RestResponse.Content;

            if (RestResponse.StatusCode == HttpStatusCode.OK)
            {
                logger.WriteMessage($"Efetuado o envio da NF", $"NF: [{b2cSaleOrderInvoice.SaleOrderInvoiceNumber}/{b2cSaleOrderInvoice.SaleOrderInvoiceSerie}]", MethodBase.GetCurrentMethod());
                UserQueueData.IsSuccess = true;

                var b2cSaleOrderStatus = new B2cSaleOrderStatus
                {
                    OrderAppId = b2cSaleOrderInvoice.OrderAppId,
                    OrderEcommerceId = b2cSaleOrderInvoice.OrderEcommerceId,
                    OrderNumber = b2cSaleOrderInvoice.OrderNumber,
                    StatusDate = b2cSaleOrderInvoice.SaleOrderInvoiceIssueDate,
                    CurrentSaleOrderStatus = "emitido"
                };

                // The result of the status update is ignored; a failed update still leaves this
                // record marked as successful.
                SaleOrderStatusSendToECommerce(b2cSaleOrderStatus);
            }
            else
            {
                logger.WriteError(null, $"Erro no envio da NF", $"NF: [{b2cSaleOrderInvoice.SaleOrderInvoiceNumber}/{b2cSaleOrderInvoice.SaleOrderInvoiceSerie}] - API Response: [{RestResponse.StatusCode} - {RestResponse.Content}]", MethodBase.GetCurrentMethod());
            }

            return UserQueueData;

        }

        /// <summary>
        /// Cancellation is sent as a status change to "cancelado", dated at the cancel date.
        /// </summary>
        public override UserQueueDataIntegration SaleOrderCancelSendToECommerce(B2cSaleOrderCancel b2cSaleOrderCancel)
        {
            var b2cSaleOrderStatus = new B2cSaleOrderStatus
            {
                OrderAppId = b2cSaleOrderCancel.OrderAppId,
                OrderEcommerceId = b2cSaleOrderCancel.OrderEcommerceId,
                OrderNumber = b2cSaleOrderCancel.OrderNumber,
                StatusDate = b2cSaleOrderCancel.CancelDate,
                CurrentSaleOrderStatus = "cancelado"
            };

            return SaleOrderStatusSendToECommerce(b2cSaleOrderStatus);
        }

        /// <summary>
        /// Maps the ERP status name, ignoring case, to a store status code and PUTs it for the
        /// order. An unknown name leaves codigo unset and still sends the request. Only 200 sets
        /// IsSuccess, and a failure is not logged.
        /// </summary>
        public override UserQueueDataIntegration SaleOrderStatusSendToECommerce(B2cSaleOrderStatus b2cSaleOrderStatus)
        {
            var eCommerceSaleOrderStatus = new SituacaoPedidoRequest();

            switch (b2cSaleOrderStatus.CurrentSaleOrderStatus.ToUpper())
            {
                case "FATURADO": eCommerceSaleOrderStatus.codigo = "em_producao"; break;
                case "EMITIDO": eCommerceSaleOrderStatus.codigo = "pedido_em_separacao"; break;
                case "ENTREGUE": eCommerceSaleOrderStatus.codigo = "pedido_enviado"; break;
                case "CANCELADO": eCommerceSaleOrderStatus.codigo = "pedido_cancelado"; break;
            }

            var requestJson = JsonConvert.SerializeObject(eCommerceSaleOrderStatus);
            var UserQueueData = new UserQueueDataIntegration
            {
                DataRequest = requestJson
            };

            var restRequest = new RestRequest($"situacao/pedido/{b2cSaleOrderStatus.OrderEcommerceId}", Method.Put);
            restRequest.AddJsonBody(requestJson, "application/json");

            var RestResponse = ExecuteExternalApi(restRequest);

            // As in the stock update, the body is JSON-serialized into a quoted string before it
            // is stored.
            UserQueueData.DataResponse = JsonConvert.SerializeObject(RestResponse.Content);

            if (RestResponse.StatusCode == HttpStatusCode.OK)
            {
                logger.WriteMessage($"O status do pedido foi atualizado com sucesso", $"Pedido: [{b2cSaleOrderStatus.OrderEcommerceId}] - Status: {eCommerceSaleOrderStatus.codigo}", MethodBase.GetCurrentMethod());
                UserQueueData.IsSuccess = true;
            }

            return UserQueueData;
        }

        /// <summary>
        /// Executes the request and resends the same request after 350 ms while the response is
        /// HTTP 429. There is no attempt limit, so the caller waits until a different status
        /// arrives; every other status is returned to the caller unchanged.
        /// </summary>
        internal RestResponse ExecuteExternalApi(RestRequest restRequest)
        {
            var maximum = false;
            RestResponse RestResponse = null;
            do
            {
                maximum = false;
                RestResponse = _restClient.Execute(restRequest);

                //Requisição máximo 3 por segundo
                if (Convert.ToInt32(RestResponse.StatusCode) == 429)
                {
                    maximum = true;
                    Thread.Sleep(350);
                }
            } while (maximum);

            return RestResponse;
        }

        /// <summary>
        /// Returns only the body, with no status check, so callers deserialize error bodies like
        /// normal ones.
        /// </summary>
        internal string GetApiExecuteContent(RestRequest restRequest) => ExecuteExternalApi(restRequest).Content;
    }
}
