/*
 * Connects the app's delivery-apps framework to the Rappi partner REST API through RestSharp, in
 * both directions for menus and inbound for orders. Auth obtains a client-credentials token and
 * stores it on the shared _account. Each later call runs Auth first and builds its client through
 * GetApiClient, which sends that token in the x-authorization header. Menus are validated, saved
 * and pushed as one flattened payload, or pulled, rebuilt into the app's
 * category/item/group/option tree and stored in place of the old menu. New orders travel as
 * serialized JSON inside order events and are converted back into DeliveryAppsOrder objects with
 * items, payments and a formatted address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using RestSharp;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.DeliveryApps;
using RalsaZo.Models.Partners.DeliveryApps.Rappi;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Utils;
using Rappi = RalsaZo.Models.Partners.DeliveryApps.Rappi;

namespace RalsaZo.Business.Partners.DeliveryApps
{
    using Configuration = RalsaZo.Library.Configuration;
    /// <summary>
    /// Rappi-specific implementation of the delivery-apps integration, working on the partner
    /// account (_account) and logger held by the base class.
    /// </summary>
    public class RappiBusiness : DeliveryAppsIntegrationBusiness
    {
        /// <summary>
        /// Label passed to logger.WriteError by every failure path here, so all Rappi errors share
        /// one log category.
        /// </summary>
        protected override string _logMessage { get { return $"Integração Rappi API"; } }
        /// <summary>
        /// The endpoint settings are read once, when the type is first used; later configuration
        /// changes need a restart to apply.
        /// </summary>
        private static string _apiUrl = Configuration.GetString("DeliveryApp:Rappi:ApiUrl");
        private static string _apiAuthorizationUrl = Configuration.GetString("DeliveryApp:Rappi:ApiAuthorizationUrl");
        private static string _apiAudience = Configuration.GetString("Deliveryapp:Rappi:ApiAudience");

        /// <summary>
        /// Identifies this integration to the base class as PartnersEnum.Rappi.
        /// </summary>
        public RappiBusiness(InstallAttributes installAttributes, ILogger logger) : base(installAttributes, logger, PartnersEnum.Rappi)
        {
        }

        #region DeliveryApps

        #region Autentication

        /// <summary>
        /// Each call requests a fresh token from the OAuth endpoint and persists it.
        /// </summary>
        public override void Auth(string code = null, bool forced = false)
        {
            try
            {
                // The account must be active and carry both credentials, because Username and
                // Password are sent as client_id and client_secret.
                if (!_account.IsActive || string.IsNullOrEmpty(_account.Username) || string.IsNullOrEmpty(_account.Password))
                {
                    throw new Exception("Dados de autenticação inválidos");
                }
                // The path is appended directly, so the configured authorization URL must end with
                // a slash.
                var client = new RestClient(_apiAuthorizationUrl + @"oauth/token");
                var token = new Token() { client_id = _account.Username, client_secret = _account.Password, audience = _apiAudience, grant_type = "client_credentials" };
                var request = new RestRequest("", RestSharp.Method.Post);
                request.AddHeader("Content-Type", CONTENT_TYPE);
                request.AddJsonBody(token, "application/json");
                // The JSON reply is deserialized into AccessToken, whose token_type, access_token
                // and expires_in are used below.
                var response = client.Execute<AccessToken>(request);
                // Only 200 counts as success; any other status, including other 2xx codes, is
                // reported with the raw response body.
                if (response.StatusCode != HttpStatusCode.OK)
                    throw new Exception($"StatusCode: {response.StatusCode} - Response: {response.Content}");

                // Stored as "<type> <token>", for example "Bearer abc123", which GetApiClient
                // sends unchanged in the x-authorization header.
                this._account.Token = response.Data.token_type + " " + response.Data.access_token;
                // Expiry uses local time; for example, expires_in of 3600 sets it one hour after
                // this call.
                this._account.ExpiredToken = DateTime.Now.AddSeconds(response.Data.expires_in);

                // Persists the new token and expiry so the account configuration holds them.
                ConfigSaveOnly();
            }
            catch (Exception ex)
            {
                // The original exception is logged, and callers receive a new exception carrying
                // only this wrapped message.
                var msgError = $"Falha ao executar login no sistema do Rappi - [{ex.Message}]";
                this.logger.WriteError(ex, _logMessage, msgError);
                throw new Exception(msgError);
            }
        }

        /// <summary>
        /// Returns the current account unchanged; the passed account is not read.
        /// </summary>
        public override DeliveryAppsPartnerAccount UserCodeAuthentication(DeliveryAppsPartnerAccount deliveryAppsPartnerAccount)
        {
            return _account;
        }


        #endregion

        #region Store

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

        #region Menu

        /// <summary>
        /// Pushes the app menu to Rappi in a fixed order: active check, token, name validation,
        /// preparation, local save, then upload. Validation runs before MenuSave, so rejected names
        /// leave the stored menu untouched.
        /// </summary>
        public override void SyncMenuToPartner(List<DeliveryAppsCategory> menu, DeliveryAppsCategory partialCategory = null)
        {
            if (!_account.IsActive)
            {
                throw new Exception("Operação não realizada!<br/>A integração Rappi x RalsaZo não esta ativa.");
            }

            // Auth sits outside the try, so its errors reach the caller without the "Rappi - "
            // prefix.
            Auth();
            try
            {
                // exceções do menu para o Rappi
                ItemsNameVerification(menu);
                // PrepareMenu and MenuSave come from the base class and run before InsertMenu
                // builds the payload from the same list.
                PrepareMenu(menu);
                MenuSave(menu, false, false);
                InsertMenu(menu);
            }
            catch (Exception ex)
            {
                // Every failure from the steps above is rethrown with a "Rappi - " prefix and only
                // the inner message.
                throw new Exception($"Rappi - {ex.Message}");
            }
        }

        /// <summary>
        /// Collects every name-length violation across categories, items and options and throws
        /// once with all of them. The messages are joined with &lt;br&gt;, so they suit HTML
        /// display. Under these checks, category names of 4 to 29 characters pass, item names 4 to
        /// 39, and option names 3 to 29. For example, a category named "Pão" (3 characters) adds a
        /// too-short message. Names must be non-null, since .Length is read directly.
        /// </summary>
        public void ItemsNameVerification(List<DeliveryAppsCategory> menu) 
        {
            StringBuilder retorno = new StringBuilder();

            foreach (DeliveryAppsCategory cat in menu) 
            {
                if (cat.Name.Length >= 30)
                {
                    retorno.Append($"A categoria '{cat.Name}' não pode ser maior que 30 caracteres<br>");
                }
                else if (cat.Name.Length <= 3)
                {
                    retorno.Append($"A categoria '{cat.Name}' não pode ser menor que 3 caracteres<br>");
                }
                // Null Items, Groups or Options lists are skipped, not treated as errors.
                if (cat.Items != null)
                {
                    foreach (DeliveryAppsItem item in cat.Items) 
                    {
                        if (item.Name.Length >= 40)
                        {
                            retorno.Append($"O item '{item.Name}' não pode ser maior que 40 caracteres<br>");
                        }
                        else if (item.Name.Length <= 3)
                        {
                            retorno.Append($"O item '{item.Name}' não pode ser menor que 3 caracteres<br>");
                        }

                        if (item.Groups != null) 
                        {
                            foreach (DeliveryAppsItemOptionGroup group in item.Groups)
                            {
                                if (group.Options != null)
                                {
                                    foreach (DeliveryAppsItemOption option in group.Options)
                                    {
                                        if (option.Name.Length >= 30)
                                        {
                                            retorno.Append($"O item extra '{option.Name}' não pode ser maior que 30 caracteres<br>");
                                        }
                                        else if (option.Name.Length < 3)
                                        {
                                            retorno.Append($"O item extra '{option.Name}' não pode ser menor que 3 caracteres<br>");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Throws only when at least one violation was recorded; otherwise returns without
            // changing the menu.
            if (retorno.Length >= 1)
            {
                throw new Exception($"A RAPPI exige que: <br> {retorno.ToString()}");
            }
        }

        /// <summary>
        /// Replaces the stored Rappi menu with the one read from Rappi. When Rappi returns no menu
        /// or no items, the method returns before deleting anything, so the old menu stays.
        /// </summary>
        public override void SyncMenuFromPartner(bool isAutomaticallyImportProducts)
        {
            if (!_account.IsActive)
            {
                throw new Exception("Operação não realizada!<br/>A integração Rappi x RalsaZo não esta ativa.");
            }

            Auth();
            // CategoryList runs Auth again, so this path requests two tokens.
            var categoryResponse = this.CategoryList();
            if (categoryResponse == null || categoryResponse.items == null) return;

            // Categories are taken from each item's category and deduplicated by id, keeping the
            // first occurrence. For example, items A and B in category "10" and C in "20" give
            // [10, 20].
            var categories = categoryResponse.items.Select(s => s.category).ToList()
                .GroupBy(x => x.id).Select(y => y.FirstOrDefault()).Where(x => x != null).ToList();

            // grava no menu da App
            var menu = ParseMenuFromPartner(categories, categoryResponse.items);

            // The existing partner menu is deleted before saving, so a failure in MenuSave leaves
            // no stored menu for this partner.
            MenuDelete(_account.Partner);
            MenuSave(menu, isAutomaticallyImportProducts);
        }

        /// <summary>
        /// Builds one Menu payload for the store and POSTs it. Each product becomes a SIMPLE item
        /// whose category is its app category. Each option of each group becomes a COMPOSED_ITEM
        /// child whose category stands for the group.
        /// </summary>
        private void InsertMenu(List<DeliveryAppsCategory> menu)
        {
            try
            {
                var client = GetApiClient();
                var request = new RestRequest($"api/v2/restaurants-integrations-public-api/menu", RestSharp.Method.Post);

                Menu menuConfirmation = new Menu
                {
                    storeId = _account.MerchantId
                };
                menuConfirmation.items = new List<Rappi.Item>();
                menu.ForEach(category =>
                {
                    // Inactive categories and categories without items are left out of the payload
                    // entirely.
                    if (!category.IsActive) return;
                    if (category.Items == null || category.Items.Count == 0) return;

                    category.Items.ForEach(product =>
                    {
                        // The product's data for this partner supplies the SKU and half of the
                        // availability check.
                        var partnerData = product.PartnersData.FirstOrDefault(p => p.Partner == _account.Partner);

                        // Se não tiver configurado categoria e item para envio, pula para o próximo item
                        if (!IsValid(product)) return;

                        // The category is sent with minQty 0 and maxQty 1, and the description
                        // falls back to the product name when empty. The item is AVAILABLE only
                        // when both the product and its partner data are active. Price comes from
                        // the base class's GetBetterPrice.
                        Rappi.Item itemConfirmation = new Rappi.Item
                        {
                            category = new Category
                            {
                                id = category.DeliveryAppsCategoryID.ToString(),
                                name = category.Name,
                                minQty = 0,
                                maxQty = 1,
                                sortingPosition = category.Sequence,
                            },
                            name = product.Name,
                            description = String.IsNullOrEmpty(product.Description) ? product.Name : product.Description,
                            sku = partnerData.ExternalCode,
                            stockEnum = product.IsActive && partnerData?.IsActive == true ? Rappi.Stock.AVAILABLE : Rappi.Stock.UNAVAILABLE,
                            typeEnum = Rappi.Type.SIMPLE,
                            price = GetBetterPrice(product),
                            imageUrl = product.ImageURL,
                            rappiIds = null,
                            sortingPosition = null
                        };
                        List<Rappi.Item> selects = new List<Rappi.Item>();
                        // Groups must be non-null here; an empty list simply yields no children.
                        if (product.Groups.Count() > 0)
                        {
                            product.Groups.ForEach(group =>
                            {
                                group.Options.ForEach(option =>
                                {
                                    var optionPartnerData = option.PartnersData.FirstOrDefault(x => x.Partner == _account.Partner);

                                    // A group maximum of 0 is sent as 1, both as category maxQty
                                    // and maxLimit. Sorting is shifted down by one, so Sequence 1
                                    // becomes position 0. Unlike products, an empty option
                                    // description is sent as null.
                                    Rappi.Item optionConfirmation = new Rappi.Item
                                    {
                                        category = new Category
                                        {
                                            id = group.DeliveryAppsItemID.ToString(),
                                            name = group.Name,
                                            minQty = group.MinimumQuantity,
                                            maxQty = group.MaximumQuantity == 0 ? 1 : group.MaximumQuantity,
                                            sortingPosition = group.Sequence - 1,
                                        },
                                        name = option.Name,
                                        description = String.IsNullOrEmpty(option.Description) ? null : option.Description,
                                        sku = optionPartnerData?.ExternalCode,
                                        stockEnum = option.IsActive && optionPartnerData?.IsActive == true ? Rappi.Stock.AVAILABLE : Rappi.Stock.UNAVAILABLE,
                                        typeEnum = Rappi.Type.COMPOSED_ITEM,
                                        price = GetBetterPrice(option),
                                        rappiIds = null,
                                        sortingPosition = null,
                                        maxLimit = group.MaximumQuantity == 0 ? 1 : group.MaximumQuantity
                                    };
                                    selects.Add(optionConfirmation);
                                });
                            });
                        }
                        // Children always receive the list, which is empty when the product has no
                        // groups.
                        itemConfirmation.children = selects != null ? selects : null;
                        menuConfirmation.items.Add(itemConfirmation);
                    });
                });

                // Fails when every category or product was filtered out, so an empty menu is never
                // posted.
                if(menuConfirmation.items == null || menuConfirmation.items.Count == 0)
                    throw new Exception("Nenhum produto localizado. Obs: Produtos sem imagens não seram sincronizados, exigência do RAPPI!");


                // Serialized through JsonHelper with these flags, so its settings shape the JSON
                // string attached as the body.
                var json = JsonHelper.Serialize(menuConfirmation, true, false, false);
                request.AddJsonBody(json, "application/json");
                // IsSuccessful accepts any 2xx status, unlike the 200-only checks elsewhere.
                var response = GetApiClient().Execute(request);
                if (!response.IsSuccessful)
                    throw new Exception($"StatusCode: {response.StatusCode} - Response: {response.Content}");
            }
            catch (Exception ex)
            {
                var msgError = $"Erro ao criar categoria - [{ex.Message}]";
                logger.WriteError(ex, msgError, _logMessage);
                throw new Exception(msgError);
            }
        }

        /// <summary>
        /// Reads the store menu from Rappi, which the endpoint returns as a list. The first
        /// non-null entry is used, and null is returned when the list is empty or missing. Any
        /// non-200 status is logged and rethrown with a wrapped message.
        /// </summary>
        private Rappi.Menu CategoryList()
        {
            try
            {
                Auth();
                var client = GetApiClient();
                var request = new RestRequest($"api/v2/restaurants-integrations-public-api/menu", RestSharp.Method.Get);
                var response = client.Execute<List<Rappi.Menu>>(request);
                if (response.StatusCode != HttpStatusCode.OK)
                    throw new Exception($"StatusCode: {response.StatusCode} - Response: {response.Content}");

                return response.Data?.FirstOrDefault(x => x != null);
            }
            catch (Exception ex)
            {
                var msgError = $"Erro ao listar categorias - [{ex.Message}]";
                logger.WriteError(ex, msgError, _logMessage);
                throw new Exception(msgError);
            }
        }

        /// <summary>
        /// Each category receives only the items in that category. Children are grouped by their
        /// category id and name (InsertMenu sends every group of an item under the item's id), and
        /// each group receives its own children as options. Example: an item with 2 children in
        /// one category yields 1 group with 2 options.
        /// </summary>
        protected List<DeliveryAppsCategory> ParseMenuFromPartner(List<Rappi.Category> categories, List<Rappi.Item> items)
        {
            // grava no menu da App
            if (categories == null) return null;

            // One app category is produced per Rappi category, even when no item matches it.
            var menu = new List<DeliveryAppsCategory>();

            foreach (var category in categories)
            {
                var productCategory = ParseCategoryFromPartner(category);

                // Items are matched by category id; items with a null category match no category
                // and are dropped. The items list must be non-null.
                foreach (var product in items.Where(x => x.category?.id == category.id))
                {
                    var item = ParseItemFromPartner(product);

                    if (product.children != null)
                    {
                        // Children are grouped by category id and name together, so two children
                        // sharing an id but with different names form separate groups.
                        foreach (var group in product.children.GroupBy(x => new { x.category.id, x.category.name }))
                        {
                            // Group settings (bounds, order, active state) come from the first
                            // child in the group.
                            var extraGroup = ParseGroupFromPartner(group.First());

                            foreach (var itm in group)
                            {
                                var extra = ParseOptionFromPartner(itm);
                                extraGroup.Options.Add(extra);
                            }

                            // Na Rappi os extras se configuram quando um item tem Category System itens..
                            item.Groups.Add(extraGroup);
                        }
                    }

                    productCategory.Items.Add(item);
                }

                menu.Add(productCategory);
            }

            return menu;
        }


        /// <summary>
        /// Categories read from Rappi are always created active with an empty description. A
        /// missing sortingPosition becomes Sequence 0. The Rappi category id serves as both
        /// PartnerCategoryID and ExternalCode.
        /// </summary>
        private DeliveryAppsCategory ParseCategoryFromPartner(Rappi.Category category)
        {
            var productCategory = new DeliveryAppsCategory();
            productCategory.Name = category.name;
            productCategory.Description = string.Empty;
            productCategory.IsActive = true;
            productCategory.Sequence = category.sortingPosition.HasValue ? category.sortingPosition.Value : 0;

            productCategory.PartnersData = new List<DeliveryAppsCategoryPartnerData>();
            var partner = new DeliveryAppsCategoryPartnerData();
            partner.Partner = _account.Partner;
            partner.PartnerCategoryID = category.id;
            partner.ExternalCode = category.id;
            partner.IsActive = productCategory.IsActive;
            productCategory.PartnersData.Add(partner);

            productCategory.Items = new List<DeliveryAppsItem>();

            return productCategory;
        }

        /// <summary>
        /// An item is active only when its stock text equals "AVAILABLE", ignoring case. Price goes
        /// to OriginalValue, with SaleValue set to 0. IsMultiple is true when any child's category
        /// has minQty above 0; a null minQty compares as false. The SKU serves as both partner ids.
        /// </summary>
        private DeliveryAppsItem ParseItemFromPartner(Rappi.Item item)
        {
            var product = new DeliveryAppsItem();
            product.Name = item.name;
            product.Description = item.description;
            product.IsActive = string.Equals(item.stock, "AVAILABLE", StringComparison.CurrentCultureIgnoreCase);
            product.ImageURL = item.imageUrl;

            product.OriginalValue = item.price;
            product.SaleValue = 0M;

            product.IsMultiple = item.children != null ? item.children.Any(x => x.category.minQty > 0) : false;
            product.PartnersData = new List<DeliveryAppsItemPartnerData>();
            var partner = new DeliveryAppsItemPartnerData();
            partner.Partner = _account.Partner;
            partner.PartnerItemID = item.sku;
            partner.ExternalCode = item.sku;
            partner.IsActive = product.IsActive;
            product.PartnersData.Add(partner);

            product.Groups = new List<DeliveryAppsItemOptionGroup>();

            return product;
        }

        /// <summary>
        /// Builds an option group from one child item, using that child's category for name, bounds
        /// and order, with missing values becoming 0. IsRequired follows from a minimum above 0.
        /// The group's active flag comes from this child's stock, not from the group itself.
        /// </summary>
        private DeliveryAppsItemOptionGroup ParseGroupFromPartner(Rappi.Item group)
        {
            var extraGroup = new DeliveryAppsItemOptionGroup();
            extraGroup.Name = group.category.name;
            extraGroup.MinimumQuantity = group.category.minQty.HasValue ? group.category.minQty.Value : 0;
            extraGroup.MaximumQuantity = group.category.maxQty.HasValue ? group.category.maxQty.Value : 0;
            extraGroup.Sequence = group.category.sortingPosition.HasValue ? group.category.sortingPosition.Value : 0;
            extraGroup.IsActive = String.Equals(group.stock, "AVAILABLE", StringComparison.CurrentCultureIgnoreCase);
            extraGroup.IsRequired = extraGroup.MinimumQuantity > 0 ? true : false;

            extraGroup.PartnersData = new List<DeliveryAppsItemOptionGroupPartnerData>();
            var groupPartner = new DeliveryAppsItemOptionGroupPartnerData();
            groupPartner.Partner = _account.Partner;
            groupPartner.PartnerItemOptionGroupID = group.category.id;
            groupPartner.ExternalCode = group.category.id;
            groupPartner.IsActive = extraGroup.IsActive;
            extraGroup.PartnersData.Add(groupPartner);

            extraGroup.Options = new List<DeliveryAppsItemOption>();

            return extraGroup;
        }

        /// <summary>
        /// Options take name, image, price and stock state from the child item; no description is
        /// copied. The SKU serves as both partner ids.
        /// </summary>
        private DeliveryAppsItemOption ParseOptionFromPartner(Rappi.Item option)
        {
            var extra = new DeliveryAppsItemOption();
            extra.Name = option.name;
            extra.IsActive = string.Equals(option.stock, "AVAILABLE", StringComparison.CurrentCultureIgnoreCase);
            extra.ImageURL = option.imageUrl;

            extra.OriginalValue = option.price;
            extra.SaleValue = 0M;
            extra.PartnersData = new List<DeliveryAppsItemOptionPartnerData>();
            var partner = new DeliveryAppsItemOptionPartnerData();
            partner.Partner = _account.Partner;
            partner.PartnerItemOptionID = option.sku;
            partner.ExternalCode = option.sku;
            partner.IsActive = extra.IsActive;
            extra.PartnersData.Add(partner);

            return extra;
        }

        #endregion

        #region Order

        /// <summary>
        /// Turns each new Rappi order into a Placed event. The whole order is serialized into
        /// OrderId, so GetDeliveryAppsOrder can rebuild it without another API call. Returns an
        /// empty list when there are no orders.
        /// </summary>
        public override List<DeliveryAppsOrderEvent> OrderEventList()
        {
            List<DeliveryAppsOrderEvent> orders = new List<DeliveryAppsOrderEvent>();

            List<Rappi.Order> pedidos = this.ListNewOrders();
            if (pedidos != null)
            {
                foreach (var order in pedidos)
                {
                    DeliveryAppsOrderEvent orderEvent = new DeliveryAppsOrderEvent();
                    orderEvent.OrderId = JsonHelper.Serialize(order);
                    orderEvent.Status = DeliveryAppsOrderStatusEnum.Placed;
                    orders.Add(orderEvent);
                }
            }

            return orders;
        }

        /// <summary>
        /// Rebuilds the Rappi order from the event's OrderId JSON and maps it into a
        /// DeliveryAppsOrder. Any failure is logged and rethrown with a wrapped message.
        /// </summary>
        public override DeliveryAppsOrder GetDeliveryAppsOrder(DeliveryAppsOrderEvent orderEvent)
        {
            try
            {
                Order objOrder = JsonHelper.Deserialize<Rappi.Order>(orderEvent.OrderId);

                // Only the exact value "delivery" is renamed, to "delivery_by_rappi", before the
                // delivery method is mapped below.
                if (objOrder?.order_detail?.delivery_method != null && !String.IsNullOrEmpty(objOrder.order_detail.delivery_method))
                {
                    objOrder.order_detail.delivery_method = objOrder.order_detail.delivery_method.Equals("delivery") ? "delivery_by_rappi" : objOrder.order_detail.delivery_method;
                }


                // The Rappi order id serves as both event and order external code. Discount is
                // fixed at 0, and the delivery fee is shipping plus service fee minus any delivery
                // discount; for example, 5 + 2 - 3 gives 4. CustomerId is taken from the current
                // clock ticks, so it changes on every conversion. Country is always "Brasil".
                var deliveryOrder = new DeliveryAppsOrder
                {
                    EventExternalCode = objOrder.order_detail.order_id.ToString(),
                    PartnerID = _account.Partner,
                    Status = DeliveryAppsOrderStatusEnum.Placed,
                    OrderExternalCode = objOrder.order_detail.order_id.ToString(),
                    CreatedAt = objOrder.order_detail.created_at,
                    SubTotal = Convert.ToDecimal(objOrder.order_detail.totals.total_products_with_discount),
                    Discount = 0.00M,
                    DeliveryFee = Convert.ToDecimal(objOrder.order_detail.totals.charges.shipping + objOrder.order_detail.totals.charges.service_fee - (objOrder.order_detail?.delivery_discount?.total_value_discount ?? 0M)),
                    DeliveryWay = DeliveryAppsDeliveryEnumExtension.From(DeliveryAppsDeliveryEnum.PickUp, this._account.Partner, objOrder.order_detail.delivery_method),
                    TotalOrder = Convert.ToDecimal(objOrder.order_detail.totals.total_order),
                    Message = objOrder.order_detail.order_id.ToString(),
                    PositionReference = objOrder.store.external_id,
                    Customer = new DeliveryAppsOrderCustomer
                    {
                        CustomerId = DateTime.Now.Ticks.ToString(),
                        Name = objOrder.order_detail.billing_information.name,
                        TaxPayerIdentificationNumber = objOrder.order_detail.billing_information.document_number,
                        Phone = objOrder.order_detail.billing_information.phone
                    },
                    DeliveryAddress = new DeliveryAppsOrderAddress
                    {
                        FormattedAddress = string.Empty,
                        Country = "Brasil",
                        State = objOrder.order_detail.delivery_information?.federal_unit,
                        City = objOrder.order_detail.delivery_information?.city,
                        Neighborhood = objOrder.order_detail.delivery_information?.neighborhood,
                        StreetName = objOrder.order_detail.delivery_information?.street_name,
                        StreetNumber = objOrder.order_detail.delivery_information?.street_number,
                        Complement = objOrder.order_detail.delivery_information?.complement,
                        PostalCode = objOrder.order_detail.delivery_information?.postal_code
                    }

                };

                // Order of steps: the address text is built from the fields set above, then items
                // and payments are appended to the order's lists.
                ApplyFormatedAddress(deliveryOrder);
                AddDeliveryAppsOrderItems(deliveryOrder, objOrder.order_detail.items);
                AddDeliveryAppsOrderPayments(deliveryOrder, objOrder);

                return deliveryOrder;
            }
            catch (Exception ex)
            {
                var msgError = $"Erro ao preparar pedido - [{ex.Message}]";
                logger.WriteError(ex, _logMessage, msgError);
                throw new Exception(msgError);
            }
        }

        /// <summary>
        /// Copies each Rappi order line and its subitems into the order, using the SKU as both item
        /// id and external code. A line total is the discounted unit price times its quantity; for
        /// example, 12.50 × 2 gives 25.00.
        /// </summary>
        private void AddDeliveryAppsOrderItems(DeliveryAppsOrder deliveryAppsOrder, List<Rappi.ItemOrder> items)
        {
            var deliveryAppsBusiness = new DeliveryAppsBusiness(installAttributes, logger);
            deliveryAppsBusiness.MenuGetFromCache();

            foreach (var iten in items)
            {
                var deliveryOrderItem = new DeliveryAppsOrderItem();
                deliveryOrderItem.OrderItemId = iten.sku;
                deliveryOrderItem.OrderItemName = iten.name;
                deliveryOrderItem.OrderItemPrice = iten.unit_price_with_discount;
                deliveryOrderItem.OrderItemTotalPrice = (iten.unit_price_with_discount * iten.quantity);
                deliveryOrderItem.OrderItemQuantity = iten.quantity;
                deliveryOrderItem.OrderItemObservations = iten.comments;
                deliveryOrderItem.OrderItemExternalCodePartner = iten.sku;

                if (iten.subitems != null && iten.subitems.Count > 0)
                {
                    iten.subitems.ForEach(subitem =>
                    {
                        var deliveryOrderSubItem = new DeliveryAppsOrderSubItem();

                        deliveryOrderSubItem.OrderSubItemId = subitem.sku;
                        deliveryOrderSubItem.OrderSubItemName = subitem.name;
                        deliveryOrderSubItem.OrderSubItemQuantity = subitem.quantity;
                        deliveryOrderSubItem.OrderSubItemPrice = subitem.unit_price_with_discount;
                        // A subitem total uses only the subitem's own quantity; for example, 3.00
                        // × 2 gives 6.00, without multiplying by the parent line's quantity.
                        deliveryOrderSubItem.OrderSubItemTotalPrice = (subitem.unit_price_with_discount * deliveryOrderSubItem.OrderSubItemQuantity);
                        deliveryOrderSubItem.OrderSubItemExternalCodePartner = subitem.sku;

                        deliveryOrderItem.OrderItemSubItems.Add(deliveryOrderSubItem);

                    });
                }

                deliveryAppsOrder.Items.Add(deliveryOrderItem);

            }
        }

        /// <summary>
        /// Splits the order into up to two payments: the amount still to pay on delivery, and the
        /// part already covered through Rappi (total_order minus total_to_pay). For example, a
        /// total of 80 with 30 to pay gives 30 and 50. With 0 to pay, only the second payment (80)
        /// is added. With equal non-zero totals, only the first is added.
        /// </summary>
        private void AddDeliveryAppsOrderPayments(DeliveryAppsOrder deliveryAppsOrder, Rappi.Order order)
        {
            // The payment-type list is loaded on demand and shared by both branches, so it is
            // fetched at most once per order.
            List<DeliveryAppsPaymentType> listDeliveryAppsPaymentType = null;
            var payment = new DeliveryAppsOrderPayment();

            // Pagamento Delivery
            if (order.order_detail.totals.total_to_pay > 0.00M)
            {
                payment.Name = order.order_detail.payment_method;
                payment.Value = order.order_detail.totals.total_to_pay;
                payment.ChangeFor = 0.00M;
                payment.PrePaid = false;
                payment.Transaction = null;
                payment.Issuer = null;
                payment.AuthorizationCode = null;

                if (listDeliveryAppsPaymentType == null)
                    listDeliveryAppsPaymentType = new DeliveryAppsBusiness(installAttributes, logger).PaymentTypeList(PartnersEnum.Rappi);

                // The first listed type is taken without matching the payment method, with "1" as
                // the code when the list is empty.
                var deliveryAppsPaymentType = listDeliveryAppsPaymentType.FirstOrDefault();
                payment.Code = deliveryAppsPaymentType == null ? "1" : deliveryAppsPaymentType.PaymentTypeID.ToString();
                deliveryAppsOrder.Payment.Add(payment);
            }

            // Pagamento Rappi
            if (order.order_detail.totals.total_to_pay < order.order_detail.totals.total_order)
            {
                payment = new DeliveryAppsOrderPayment();
                payment.Name = order.order_detail.payment_method;
                payment.Value = order.order_detail.totals.total_order - order.order_detail.totals.total_to_pay;
                payment.ChangeFor = 0.00M;
                // The covered part counts as prepaid only when billing_type equals "Factura",
                // ignoring case; prepaid payments use the account's configured PaymentTypeID.
                payment.PrePaid = order.order_detail.billing_information.billing_type.Equals("Factura", StringComparison.CurrentCultureIgnoreCase);
                payment.Transaction = null;
                payment.Issuer = null;
                payment.AuthorizationCode = null;

                if (payment.PrePaid)
                {
                    payment.Code = this._account.PaymentTypeID.ToString();
                    deliveryAppsOrder.Payment.Add(payment);
                }
                else
                {
                    if (listDeliveryAppsPaymentType == null)
                        listDeliveryAppsPaymentType = new DeliveryAppsBusiness(installAttributes, logger).PaymentTypeList(_account.Partner);

                    // Otherwise the Rappi payment method is matched against PartnerPaymentTypeID.
                    // A match supplies the code and an upper-cased name, and no match falls back
                    // to code "1".
                    var paymentType = listDeliveryAppsPaymentType.FirstOrDefault(pt => pt.PartnerPaymentTypeID == order.order_detail.payment_method);
                    if (paymentType == null)
                    {
                        payment.Code = "1";
                    }
                    else
                    {
                        payment.Code = paymentType.PaymentTypeID.ToString();
                        payment.Name = paymentType.PartnerPaymentTypeName.ToUpper();
                    }

                    payment.Code = paymentType == null ? "1" : paymentType.PaymentTypeID.ToString();
                    deliveryAppsOrder.Payment.Add(payment);
                }
            }
        }

        /// <summary>
        /// Joins the non-empty address parts with ", " between street, number and neighborhood, " -
        /// " before city and postal code, and "/" between city and state. For example, Rua A, 10,
        /// Centro, Campinas, SP, 13000-000 gives "Rua A, 10, Centro - Campinas/SP - 13000-000".
        /// Without a city, the state follows " - ".
        /// </summary>
        private void ApplyFormatedAddress(DeliveryAppsOrder deliveryAppsOrder)
        {
            string formattedAddress = string.Empty;
            if (deliveryAppsOrder.DeliveryAddress == null) return;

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

        protected override T OrderGet<T>(string reference)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// No Rappi call is made for acknowledgment, integration or conclusion; these statuses
        /// change nothing on the partner side.
        /// </summary>
        protected override void OrderAcknowledgment(DeliveryAppsOrderStatus status)
        {
        }

        protected override void OrderIntegration(DeliveryAppsOrderStatus status)
        {
        }

        /// <summary>
        /// Accepts the order with a PUT to its take endpoint, passing a take time of 0 in the path;
        /// for example, orders/123/take/0.
        /// </summary>
        protected override void OrderConfirmation(DeliveryAppsOrderStatus status)
        {
            Auth();

            var takeTime = 0;
            this.GetResponseAPI<Boolean, string>($"api/v2/restaurants-integrations-public-api/orders/{status.OrderExternalCode}/take/{takeTime}",
                    RestSharp.Method.Put, null, ERROR_ORDER_STATUS, null, null, false);
        }

        /// <summary>
        /// Rejects the order with the caller's reason text. The cancel type is always
        /// ORDER_MISSING_INFORMATION, whatever the reason.
        /// </summary>
        protected override void OrderRejection(DeliveryAppsOrderStatus status)
        {
            Auth();
            Reason reason = new Reason();

            reason.reason = status.RejectionReason;
            reason.cancel_type = "ORDER_MISSING_INFORMATION";

            this.GetResponseAPI<Boolean, Reason>($"api/v2/restaurants-integrations-public-api/orders/{status.OrderExternalCode}/reject",
                    RestSharp.Method.Put, reason, ERROR_ORDER_STATUS, null, null, false);
        }

        /// <summary>
        /// Dispatch and ready-for-pickup send the same ready-for-pickup POST to Rappi.
        /// </summary>
        protected override void OrderDispatch(DeliveryAppsOrderStatus status)
        {
            OrderReadyPickup(status);
        }

        protected override void OrderReadyPickup(DeliveryAppsOrderStatus status)
        {
            Auth();
            this.GetResponseAPI<Boolean, string>($"api/v2/restaurants-integrations-public-api/orders/{status.OrderExternalCode}/ready-for-pickup",
                    RestSharp.Method.Post, null, ERROR_ORDER_STATUS, null, null, false);
        }

        protected override void OrderConcluded(DeliveryAppsOrderStatus status)
        {
        }

        /// <summary>
        /// A cancellation request is sent to Rappi as a rejection, through the same PUT reject
        /// call.
        /// </summary>
        protected override void OrderCancellationRequest(DeliveryAppsOrderStatus status)
        {
            OrderRejection(status);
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

        #region Shipping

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

        #region Helper

        /// <summary>
        /// Creates a new client per call, with the headers set as defaults for every request it
        /// sends. Unless skipAuth is set, the stored token is sent as x-authorization, so Auth must
        /// have run first.
        /// </summary>
        protected override RestClient GetApiClient(bool skipType = false, bool skipAuth = false, bool Authentication = false)
        {
            var client = new RestClient(_apiUrl);

            if (!skipType)
            {
                client.AddDefaultHeader("Content-Type", CONTENT_TYPE);
            }

            if (!skipAuth)
            {
                client.AddDefaultHeader("x-authorization", _account.Token);
            }

            return client;
        }

        /// <summary>
        /// Fetches the store's pending orders after refreshing the token; the result type and error
        /// message are passed to the base GetResponseAPI helper.
        /// </summary>
        private List<Rappi.Order> ListNewOrders()
        {
            Auth();
            return this.GetResponseAPI<List<Rappi.Order>, string>($"api/v2/restaurants-integrations-public-api/orders",
                   RestSharp.Method.Get, null, ERROR_ORDER_NEW, null, null, false);
        }

        /// <summary>
        /// Splits the items of the first category that has partner data for this partner into
        /// turn-on and turn-off id lists according to IsActive. Each item lands in exactly one
        /// list. The lists are serialized into an ItemsTurn body attached to a PUT request for the
        /// availability endpoint.
        /// </summary>
        private void StoreItemUpdate(List<DeliveryAppsCategory> menu)
        {
            try
            {
                var client = GetApiClient();
                var request = new RestRequest($"api/v2/restaurants-integrations-public-api/availability/stores/items", RestSharp.Method.Put);

                Rappi.Menu menuConfirmation = new Menu
                {
                    storeId = this._account.MerchantId,
                };

                List<string> turnOn = new List<string>();
                List<string> turnOff = new List<string>();

                foreach (var item in menu.FirstOrDefault(x => x.PartnersData != null && x.PartnersData.Any(p => p.Partner == _account.Partner)).Items)
                {
                    if (item.IsActive) turnOn.Add(item.ItemID.ToString());
                    else turnOff.Add(item.ItemID.ToString());
                }

                var json = JsonHelper.Serialize(new ItemsTurn
                {
                    store_integration_id = "999",
                    items = new Items
                    {
                        turn_on = turnOn.ToList(),
                        turn_off = turnOff.ToList(),
                    },
                }, false, false, false);
                request.AddJsonBody(json, "application/json");
            }
            catch (Exception ex)
            {
                // Any failure is logged and rethrown with only the wrapped message.
                var msgError = $"Erro ao enviar items- [{ex.Message}]";
                logger.WriteError(ex, _logMessage, msgError);
                throw new Exception(msgError);
            }
        }

        #endregion
        #endregion
    }
}
