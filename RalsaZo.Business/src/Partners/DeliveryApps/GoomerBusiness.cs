/*
 * Connects the delivery-app integration base to a partner REST API. It authenticates with a token
 * and refresh token kept on _account, and pulls the partner menu into the local model of
 * categories, items, option groups and options. It turns new partner orders into DeliveryAppsOrder
 * objects with items, payments and a formatted address, and sends order status changes back as
 * accept, update and cancel POSTs. The authorize and refresh calls use the RestSharp client
 * directly; every other call goes through GetResponseAPI. That method builds a fresh client with
 * the x-api-key header, logs request and response under a per-attempt GUID, re-authenticates and
 * retries on HTTP 401, and raises an exception tagged with that GUID on failure.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Reflection;
using RestSharp;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.DeliveryApps;
using RalsaZo.Models.Partners.DeliveryApps.Goomer;
using RalsaZo.Utils;
using AuthRequest = RalsaZo.Models.Partners.DeliveryApps.Goomer.AuthRequest;
using AcceptRequest = RalsaZo.Models.Partners.DeliveryApps.Goomer.AcceptRequest;
using UpdateRequest = RalsaZo.Models.Partners.DeliveryApps.Goomer.UpdateRequest;
using CancelRequest = RalsaZo.Models.Partners.DeliveryApps.Goomer.CancelRequest;

namespace RalsaZo.Business.Partners.DeliveryApps
{
    using Configuration = RalsaZo.Library.Configuration;
    /// <summary>
    /// Partner-specific subclass: the base class supplies _account, logger, installAttributes, the
    /// error-message constants and the menu and config helpers. This class overrides the calls that
    /// the partner API supports and throws NotImplementedException for those it does not.
    /// </summary>
    public class GoomerBusiness : DeliveryAppsIntegrationBusiness
    {
        /// <summary>
        /// Read once, when the type is initialized, and shared by every instance; it is the base
        /// URL for every RestClient built in GetApiClient.
        /// </summary>
        private static readonly string _apiUrl = Configuration.GetString("DeliveryApp:Goomer:ApiUrl");
        /// <summary>
        /// Shared integration token sent as integrationToken in the authorize body; unlike the
        /// account credentials, it is the same for every account.
        /// </summary>
        private static readonly string _apiToken = Configuration.GetString("DeliveryApp:Goomer:ApiToken");

        /// <summary>
        /// Used as the log title for errors in Auth, Authorize and Refresh.
        /// </summary>
        protected override string _logMessage
        {
            get { return "Integração Goomer API"; }
        }

        /// <summary>
        /// Passes PartnersEnum.Goomer to the base class, which ties this instance to the partner
        /// account used in every call below.
        /// </summary>
        public GoomerBusiness(InstallAttributes installAttributes, ILogger logger)
            : base(installAttributes, logger, PartnersEnum.Goomer)
        {
        }

        /// <summary>
        /// Gets a usable token onto _account. With no stored token, or when forced, it does a full
        /// authorize. Otherwise it tries a refresh and falls back to a full authorize if the
        /// refresh throws. ConfigSaveOnly runs after whichever path succeeds. The code and forced
        /// parameters come from the base signature; only forced is read here.
        /// </summary>
        public override void Auth(string code = null, bool forced = false)
        {
            try
            {
                // An inactive account or a missing merchant id, username or password stops
                // authentication before any HTTP call; Authorize and Refresh repeat the same
                // check.
                if (!_account.IsActive || string.IsNullOrEmpty(_account.MerchantId) ||
                    string.IsNullOrEmpty(_account.Username) || string.IsNullOrEmpty(_account.Password))
                {
                    throw new Exception("Dados de autenticação inválidos");
                }

                // Merchant id, username and password of the account map onto the partner's
                // storeId, clientId and clientSecret fields.
                var authRequest = new AuthRequest
                {
                    storeId = _account.MerchantId,
                    clientId = _account.Username,
                    clientSecret = _account.Password,
                    integrationToken = _apiToken
                };

                // forced is true when GetResponseAPI's retry loop decides a refresh is not enough,
                // so it skips straight to a new authorization.
                if (string.IsNullOrEmpty(_account.Token) || forced)
                {
                    Authorize(authRequest);
                    ConfigSaveOnly();
                }
                else
                {
                    try
                    {
                        // A failed refresh is already logged inside Refresh before this catch
                        // swallows it, so a recovered session still leaves one error entry in the
                        // log.
                        Refresh();
                    }
                    catch
                    {
                        Authorize(authRequest);
                    }

                    ConfigSaveOnly();
                }
            }
            catch (Exception ex)
            {
                // Errors from Authorize already carry this prefix, so the rethrown message can
                // nest it twice. The new exception keeps only the message, not the original
                // exception.
                var msg = $"Falha ao executar autenticação - [{ex.Message}]";
                logger.WriteError(ex, _logMessage, msg, MethodBase.GetCurrentMethod());
                throw new Exception(msg);
            }
        }
        
        /// <summary>
        /// Ignores the argument and returns the current account unchanged.
        /// </summary>
        public override DeliveryAppsPartnerAccount UserCodeAuthentication(DeliveryAppsPartnerAccount deliveryAppsPartnerAccount)
        {
            // Aplicação Provider nao possui esta integração
            return _account;
        }

        /// <summary>
        /// This method and the three merchant methods after it all throw NotImplementedException,
        /// so any caller that reaches them for this partner gets an exception.
        /// </summary>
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

        /// <summary>
        /// Empty body: a menu sync toward the partner sends nothing.
        /// </summary>
        public override void SyncMenuToPartner(List<DeliveryAppsCategory> menu, DeliveryAppsCategory partialCategory = null)
        {
        }

        /// <summary>
        /// Menu import: checks the account is active, authenticates, fetches groups, products and
        /// optionals with three separate GETs, converts them, and then replaces the stored menu.
        /// All fetching and parsing finish before MenuDelete, so an API or parsing failure leaves
        /// the stored menu as it was.
        /// </summary>
        public override void SyncMenuFromPartner(bool isAutomaticallyImportProducts)
        {
            if (!_account.IsActive)
            {
                throw new Exception($"Operação não realizada!<br/>A integração {_account.Partner} x RalsaZo não esta ativa.");
            }

            Auth();

            List<Category> categories = CategoryList();
            List<ProductMenu> prodcuts = ProductList();
            List<OptionMenu> options = OptionList();

            var menu = ParseMenuFromPartner(categories, prodcuts, options);

            MenuDelete(_account.Partner);
            MenuSave(menu, isAutomaticallyImportProducts);
        }

        /// <summary>
        /// Builds the local menu tree. Every product price becomes its own item, and every optional
        /// group linked to the product becomes a group on that item. Returns null when categories
        /// is null. A category with no matching products is still added, with an empty item list.
        /// </summary>
        protected List<DeliveryAppsCategory> ParseMenuFromPartner(List<Category> categories,
            List<ProductMenu> productMenuList, List<OptionMenu> optionMenuList)
        {
            if (categories == null)
            {
                return null;
            }

            var deliveryMenu = new List<DeliveryAppsCategory>();

            foreach (var category in categories)
            {
                var newCategory = ParseCategoryFromPartner(category);

                // A product belongs to a category only when both its categoryId and its groupName
                // match; the name comparison is String.Equals, so it is case-sensitive.
                var products = productMenuList
                    .Where(x => x.categoryId == category.categoryId && x.groupName.Equals(category.name))
                    .ToList();

                if (products == null)
                {
                    deliveryMenu.Add(newCategory);
                    continue;
                }

                // Products whose prices list is null are skipped, so they produce no item at all.
                foreach (var product in products)
                {
                    if (product.prices == null)
                    {
                        continue;
                    }

                    // Each price is a separate sellable item. For example, a product "Pizza" with
                    // prices "Small" at 30 and "Large" at 45 yields the items "Pizza Small" and
                    // "Pizza Large" with those values.
                    foreach (var price in product.prices)
                    {
                        var item = ParseItemFromPartner(product, price);

                        if (product.optionals == null)
                        {
                            newCategory.Items.Add(item);
                            continue;
                        }

                        // The product's optionals hold option-group ids; they are matched against
                        // the id of each OptionMenu returned by the optionals endpoint.
                        var productOptionals = product.optionals.Select(x => x).ToList();
                        var optionals = optionMenuList.Where(x => productOptionals.Any(y => y == x.id)).ToList();

                        if (optionals == null)
                        {
                            newCategory.Items.Add(item);
                            continue;
                        }

                        // True only when more than one option group matched. With exactly one
                        // group, or none, the item keeps IsMultiple false.
                        item.IsMultiple = optionals.Count > 1;

                        foreach (var optional in optionals)
                        {
                            if (optional.options == null)
                            {
                                continue;
                            }

                            // New group and option objects are built for every price, so two size
                            // items of the same product never share group instances.
                            var newGroup = ParseGroupFromPartner(optional);

                            foreach (var option in optional.options)
                            {
                                var newOption = ParseOptionFromPartner(option);
                                newGroup.Options.Add(newOption);
                            }

                            item.Groups.Add(newGroup);
                        }

                        newCategory.Items.Add(item);
                    }
                }

                deliveryMenu.Add(newCategory);
            }

            return deliveryMenu;
        }

        /// <summary>
        /// A category counts as active if it is available either onsite or for delivery. Sequence
        /// is fixed at 0, and a single partner-data entry carries the partner category id as a
        /// string.
        /// </summary>
        private DeliveryAppsCategory ParseCategoryFromPartner(Category category)
        {
            var deliveryCategory = new DeliveryAppsCategory();
            deliveryCategory.Name = category.name;
            deliveryCategory.Description = string.Empty;
            deliveryCategory.IsActive = category.availableOnsite || category.availableDelivery;
            deliveryCategory.Sequence = 0;

            deliveryCategory.PartnersData = new List<DeliveryAppsCategoryPartnerData>();
            DeliveryAppsCategoryPartnerData partnerData = new DeliveryAppsCategoryPartnerData();
            partnerData.Partner = _account.Partner;
            partnerData.PartnerCategoryID = category.categoryId.ToString();
            partnerData.ExternalCode = null;
            partnerData.IsActive = deliveryCategory.IsActive;
            deliveryCategory.PartnersData.Add(partnerData);

            deliveryCategory.Items = new List<DeliveryAppsItem>();

            return deliveryCategory;
        }

        /// <summary>
        /// Name joins product and price names and trims the result, so an empty price name gives
        /// just "Pizza". A null price becomes 0, and the sale value always starts at 0.
        /// </summary>
        private DeliveryAppsItem ParseItemFromPartner(ProductMenu item, Price price)
        {
            var deliveryItem = new DeliveryAppsItem();
            deliveryItem.Name = (item.name + " " + price.name).Trim();
            deliveryItem.Description = string.Empty;
            deliveryItem.IsActive = item.availableDelivery || item.availableOnsite;
            deliveryItem.ImageURL = null;
            deliveryItem.OriginalValue = price.price == null ? decimal.Zero : (decimal)price.price;
            deliveryItem.SaleValue = decimal.Zero;
            deliveryItem.IsMultiple = false;

            deliveryItem.PartnersData = new List<DeliveryAppsItemPartnerData>();
            DeliveryAppsItemPartnerData partnerData = new DeliveryAppsItemPartnerData();
            partnerData.Partner = _account.Partner;
            // The partner item id is the price id, not the product id, because each price is
            // stored as its own item.
            partnerData.PartnerItemID = price.id?.ToString();
            partnerData.ExternalCode = price.code?.ToString();
            partnerData.IsActive = deliveryItem.IsActive;
            deliveryItem.PartnersData.Add(partnerData);

            deliveryItem.Groups = new List<DeliveryAppsItemOptionGroup>();

            return deliveryItem;
        }

        /// <summary>
        /// An empty or null group name falls back to "Extras". The group is required when min is
        /// above zero; for example, min 1 and max 3 makes a required group allowing up to three
        /// options.
        /// </summary>
        private DeliveryAppsItemOptionGroup ParseGroupFromPartner(OptionMenu group)
        {
            var deliveryOptionGroup = new DeliveryAppsItemOptionGroup();
            deliveryOptionGroup.Name = string.IsNullOrEmpty(group.name) ? "Extras" : group.name;
            deliveryOptionGroup.MinimumQuantity = group.min;
            deliveryOptionGroup.MaximumQuantity = group.max;
            deliveryOptionGroup.Sequence = 0;
            deliveryOptionGroup.IsActive = group.availableDelivery || group.availableOnsite;
            deliveryOptionGroup.IsRequired = group.min > 0;
            deliveryOptionGroup.PartnersData = new List<DeliveryAppsItemOptionGroupPartnerData>();

            DeliveryAppsItemOptionGroupPartnerData partnerData = new DeliveryAppsItemOptionGroupPartnerData();
            partnerData.Partner = _account.Partner;
            partnerData.PartnerItemOptionGroupID = group.id.ToString();
            partnerData.ExternalCode = null;
            partnerData.IsActive = deliveryOptionGroup.IsActive;
            deliveryOptionGroup.PartnersData.Add(partnerData);

            deliveryOptionGroup.Options = new List<DeliveryAppsItemOption>();

            return deliveryOptionGroup;
        }

        /// <summary>
        /// An option with no price gets an OriginalValue of 0. Its partner id and optional external
        /// code are stored as strings.
        /// </summary>
        private DeliveryAppsItemOption ParseOptionFromPartner(Option option)
        {
            var deliveryItemOption = new DeliveryAppsItemOption();
            deliveryItemOption.Name = option.name;
            deliveryItemOption.IsActive = option.availableOnsite || option.availableDelivery;
            deliveryItemOption.ImageURL = null;
            deliveryItemOption.OriginalValue = option.price.HasValue ? (decimal)option.price.Value : decimal.Zero;
            deliveryItemOption.SaleValue = decimal.Zero;

            deliveryItemOption.PartnersData = new List<DeliveryAppsItemOptionPartnerData>();
            DeliveryAppsItemOptionPartnerData partnerData = new DeliveryAppsItemOptionPartnerData();
            partnerData.Partner = _account.Partner;
            partnerData.PartnerItemOptionID = option.id.ToString();
            partnerData.ExternalCode = option.code?.ToString();
            partnerData.IsActive = deliveryItemOption.IsActive;
            deliveryItemOption.PartnersData.Add(partnerData);

            return deliveryItemOption;
        }

        /// <summary>
        /// This GET and the two after it go through GetResponseAPI, so they share its 401 retry and
        /// its error handling, each with ERROR_MENU_GET as the message.
        /// </summary>
        private List<Category> CategoryList()
        {
            var response = GetResponseAPI<List<Category>, string>(url: "menu/v1/groups", method: Method.Get,
                request: null, errorMessage: ERROR_MENU_GET);

            return response;
        }

        private List<ProductMenu> ProductList()
        {
            var response = GetResponseAPI<List<ProductMenu>, string>(url: "menu/v1/products", method: Method.Get,
                request: null, errorMessage: ERROR_MENU_GET);

            return response;
        }

        private List<OptionMenu> OptionList()
        {
            var response = GetResponseAPI<List<OptionMenu>, string>(url: "menu/v1/optionals", method: Method.Get,
                request: null, errorMessage: ERROR_MENU_GET);

            return response;
        }

        /// <summary>
        /// Turns every id in the partner's new-order list into an OrderPlaced event. A null list
        /// response yields an empty result rather than an error, and so does an empty one.
        /// </summary>
        public override List<DeliveryAppsOrderEvent> OrderEventList()
        {
            var deliveryAppsOrderEvents = new List<DeliveryAppsOrderEvent>();

            var newOrders = ListNewOrders();

            if (newOrders != null && newOrders.orders.Count > 0)
            {
                foreach (var id in newOrders.orders)
                {
                    var orderEvent = new DeliveryAppsOrderEvent();
                    orderEvent.OrderId = id.ToString();
                    orderEvent.Status = DeliveryAppsOrderStatusEnum.OrderPlaced;
                    deliveryAppsOrderEvents.Add(orderEvent);
                }
            }

            return deliveryAppsOrderEvents;
        }

        /// <summary>
        /// Fetches the full order by id and maps it onto a DeliveryAppsOrder. The status comes from
        /// the partner status through the mapping extension, given OrderPlaced as the starting
        /// value. Afterwards the address string, the items and the payments are filled in, in that
        /// order.
        /// </summary>
        public override DeliveryAppsOrder GetDeliveryAppsOrder(DeliveryAppsOrderEvent orderEvent)
        {
            var order = OrderGet<Order>(orderEvent.OrderId);

            // CreatedAt is the local time from installAttributes, not a time taken from the
            // partner order.
            var deliveryAppsOrder = new DeliveryAppsOrder
            {
                PartnerID = _account.Partner,
                Status = DeliveryAppsOrderStatusEnumExtension.From(DeliveryAppsOrderStatusEnum.OrderPlaced,
                    _account.Partner, order.status),
                OrderExternalCode = order.id.ToString(),
                CreatedAt = installAttributes.GetNow(),
                SubTotal = order.subtotal,
                Discount = order.discount,
                TotalOrder = order.total,
                DeliveryFee = order.deliveryFee,
                DeliveryWay = DeliveryAppsDeliveryEnumExtension.From(DeliveryAppsDeliveryEnum.DELIVERY, _account.Partner,
                    order.deliveryWay),
                IsScheduled = order.scheduled,
                ScheduledDateTime = order.scheduledDateTime,
                Customer = new DeliveryAppsOrderCustomer
                {
                    CustomerId = DateTime.Now.Ticks.ToString(),
                    Name = order.customer.name,
                    TaxPayerIdentificationNumber = order.customer.cpf,
                    Phone = order.customer.phone
                },
                DeliveryAddress = new DeliveryAppsOrderAddress
                {
                    FormattedAddress = string.Empty,
                    Country = "Brasil",
                    State = order.address?.state,
                    City = order.address?.city,
                    Neighborhood = order.address?.neighborhood,
                    StreetName = order.address?.street,
                    StreetNumber = order.address?.streetNumber,
                    Complement = order.address?.complement,
                    Reference = order.address?.reference,
                    PostalCode = order.address?.zipCode,
                    Coordinates = new DeliveryAddressCoordinates
                    {
                        Latitude = string.Empty,
                        Longitude = string.Empty
                    }
                }
            };

            ApplyFormatedAddress(deliveryAppsOrder);
            AddDeliveryAppsOrderItems(deliveryAppsOrder, order.products);
            AddDeliveryAppsOrderPayments(deliveryAppsOrder, order.payments, order.paymentChange);

            return deliveryAppsOrder;
        }

        /// <summary>
        /// Order here is the method's own type parameter; GetDeliveryAppsOrder calls it with the
        /// partner order model, and the response is deserialized into that type.
        /// </summary>
        protected override Order OrderGet<Order>(string id)
        {
            var response = GetResponseAPI<Order, string>(url: $"orders/v1/details/{id}", method: Method.Get,
                request: null, errorMessage: ERROR_ORDER_DETAIL);

            return response;
        }

        /// <summary>
        /// Maps each ordered product to an order item, using the partner code for both the item id
        /// and the external code. Each extra becomes a sub-item.
        /// </summary>
        private void AddDeliveryAppsOrderItems(DeliveryAppsOrder deliveryAppsOrder, List<Product> items)
        {
            var business = new DeliveryAppsBusiness(installAttributes, logger);
            // Loads the cached menu through a separate DeliveryAppsBusiness before any item is
            // mapped.
            business.MenuGetFromCache();

            foreach (var item in items)
            {
                var deliveryOrderItem = new DeliveryAppsOrderItem();
                deliveryOrderItem.OrderItemId = item.code;
                deliveryOrderItem.OrderItemExternalCodePartner = item.code;
                deliveryOrderItem.OrderItemName = item.name;
                deliveryOrderItem.OrderItemPrice = item.price;
                // The line total is unit price times quantity; for example, 12.50 × 2 gives 25.00.
                deliveryOrderItem.OrderItemTotalPrice = item.price * item.quantity;
                deliveryOrderItem.OrderItemQuantity = item.quantity;
                // Observations are joined with single spaces into one string.
                deliveryOrderItem.OrderItemObservations = string.Join(" ", item.observations);
                deliveryOrderItem.OrderItemExternalCodePartner = item.code;

                if (item.extras != null && item.extras.Count > 0)
                {
                    // Extras are marked IsExtra and not required, with minimum and maximum
                    // quantity both set to 0. Their totals use the same price-times-quantity rule
                    // as items.
                    item.extras.ForEach(delegate (Extra subItem)
                    {
                        var deliveryOrderSubItem = new DeliveryAppsOrderSubItem();
                        deliveryOrderSubItem.OrderSubItemId = subItem.code;
                        deliveryOrderSubItem.OrderSubItemExternalCodePartner = subItem.code;
                        deliveryOrderSubItem.OrderSubItemName = subItem.name;
                        deliveryOrderSubItem.OrderSubItemQuantity = subItem.quantity;
                        deliveryOrderSubItem.OrderSubItemPrice = subItem.price;
                        deliveryOrderSubItem.OrderSubItemTotalPrice = subItem.price * subItem.quantity;
                        deliveryOrderSubItem.IsRequired = false;
                        deliveryOrderSubItem.IsExtra = true;
                        deliveryOrderSubItem.MinimumQuantity = 0;
                        deliveryOrderSubItem.MaximumQuantity = 0;

                        deliveryOrderItem.OrderItemSubItems.Add(deliveryOrderSubItem);
                    });
                }

                deliveryAppsOrder.Items.Add(deliveryOrderItem);
            }
        }

        /// <summary>
        /// Maps each payment. Prepaid payments take the account's PaymentTypeID as their code.
        /// Offline payments are looked up in the partner's payment-type table, and when no type
        /// matches they fall back to code "1". The same change amount is copied onto every payment
        /// of the order.
        /// </summary>
        private void AddDeliveryAppsOrderPayments(DeliveryAppsOrder deliveryAppsOrder, List<Payment> payments,
            decimal changeFor)
        {
            List<DeliveryAppsPaymentType> paymentsType = null;

            foreach (var payment in payments)
            {
                var deliveryOrderPayment = new DeliveryAppsOrderPayment();
                deliveryOrderPayment.Name = payment.type;
                // Initial name is the type plus the flag, for example "credit - visa". A matched
                // payment type replaces this name further down.
                if (!string.IsNullOrEmpty(payment.flag)) deliveryOrderPayment.Name += $" - {payment.flag}";
                deliveryOrderPayment.Value = payment.value;
                deliveryOrderPayment.ChangeFor = changeFor;
                // Only a method equal to "offline" marks the payment as not prepaid. A null method
                // makes the comparison null, which is not true, so PrePaid becomes true.
                deliveryOrderPayment.PrePaid = payment.method?.Equals("offline") != true;
                // The nsu value fills both Transaction and AuthorizationCode.
                deliveryOrderPayment.Transaction = payment.nsu;
                deliveryOrderPayment.Issuer = null;
                deliveryOrderPayment.AuthorizationCode = payment.nsu;

                if (deliveryOrderPayment.PrePaid)
                {
                    deliveryOrderPayment.Code = _account.PaymentTypeID.ToString();
                    deliveryAppsOrder.Payment.Add(deliveryOrderPayment);
                    continue;
                }

                // The payment-type table is fetched lazily and at most once per call, and only
                // when some payment is offline.
                if (paymentsType == null)
                {
                    var business = new DeliveryAppsBusiness(installAttributes, logger);
                    paymentsType = business.PaymentTypeList(_account.Partner);
                }

                // A debit payment flagged pix is rewritten to type "pix" with no flag before the
                // lookup. This changes the source payment object, not only the mapped copy.
                if (payment.type.Equals("debit", StringComparison.CurrentCultureIgnoreCase))
                {
                    if (payment.flag?.Equals("pix", StringComparison.CurrentCultureIgnoreCase) == true)
                    {
                        payment.type = "pix";
                        payment.flag = null;
                    }
                }

                // The lookup compares PartnerPaymentTypeID to the type with ==, an exact ordinal
                // match, unlike the case-insensitive debit and pix checks above.
                var paymentType = paymentsType.FirstOrDefault(pt => pt.PartnerPaymentTypeID == payment.type);

                if (paymentType == null)
                {
                    deliveryOrderPayment.Code = "1";
                }
                else
                {
                    deliveryOrderPayment.Code = paymentType.PaymentTypeID.ToString();
                    // For a matched type the name becomes the upper-cased partner type name plus
                    // the upper-cased flag; for example, "Credit" with flag "visa" gives "CREDIT -
                    // VISA".
                    deliveryOrderPayment.Name = paymentType.PartnerPaymentTypeName.ToUpper();

                    if (!string.IsNullOrEmpty(payment.flag))
                    {
                        deliveryOrderPayment.Name += $" - {payment.flag.ToUpper()}";
                    }
                }

                // Reassigns the same code the if/else above already chose: "1" with no match, the
                // matched PaymentTypeID otherwise.
                deliveryOrderPayment.Code = paymentType == null ? "1" : paymentType.PaymentTypeID.ToString();
                deliveryAppsOrder.Payment.Add(deliveryOrderPayment);
            }
        }

        /// <summary>
        /// Turns each payment of type exactly "voucher" into an order voucher whose full value is
        /// sponsored by the partner and none by the merchant.
        /// </summary>
        private void ApplyDeliveryAppsOrderBenefits(DeliveryAppsOrder deliveryAppsOrder,
            List<Payment> payments)
        {
            var vouchers = payments.Where(x => x.type == "voucher").ToList();

            if (vouchers == null || vouchers.Count < 1) return;

            foreach (var voucher in vouchers)
            {
                var deliveryOrderVoucher = new DeliveryAppsOrderVoucher();
                deliveryOrderVoucher.Value = voucher.value;
                // Target is set to "CART" here, so the switch below takes its CART branch for
                // these vouchers.
                deliveryOrderVoucher.Target = "CART";
                deliveryOrderVoucher.Sponsor = new VoucherSponsorShipValues();
                deliveryOrderVoucher.Sponsor.PARTNER = voucher.value;
                deliveryOrderVoucher.Sponsor.MERCHANT = decimal.Zero;

                switch (deliveryOrderVoucher.Target)
                {
                    case "CART":
                        // A positive partner share is recorded as a prepaid "VOUCHER" payment with
                        // code "2"; for example, a 10.00 voucher adds a 10.00 payment. A zero or
                        // negative value is added to the order discount instead.
                        if (deliveryOrderVoucher.Sponsor.PARTNER > decimal.Zero)
                        {
                            // estorno do valor como pagamento
                            var deliveryOrderPayment = new DeliveryAppsOrderPayment();
                            deliveryOrderPayment.PrePaid = true;
                            deliveryOrderPayment.Name = "VOUCHER";
                            deliveryOrderPayment.Code = "2";
                            deliveryOrderPayment.Value = deliveryOrderVoucher.Value;
                            deliveryAppsOrder.Payment.Add(deliveryOrderPayment);
                        }
                        else
                        {
                            deliveryAppsOrder.Discount += deliveryOrderVoucher.Value; // desconto sem estorno de pagamento
                        }

                        break;
                    case "DELIVERY_FEE":
                        // A delivery-fee voucher lowers the delivery fee by its value.
                        deliveryAppsOrder.DeliveryFee -= deliveryOrderVoucher.Value;
                        break;
                }

                deliveryAppsOrder.Voucher.Add(deliveryOrderVoucher);
            }
        }

        /// <summary>
        /// Joins the non-empty address parts as "street, number, neighborhood - city/state - postal
        /// code", adding each separator only when text already precedes it. For example, "Rua A",
        /// "10", "Centro", "Recife", "PE" and "50000-000" give "Rua A, 10, Centro - Recife/PE -
        /// 50000-000". Without a city the same parts give "Rua A, 10, Centro - PE - 50000-000".
        /// </summary>
        private void ApplyFormatedAddress(DeliveryAppsOrder deliveryAppsOrder)
        {
            var formattedAddress = string.Empty;

            // A null address leaves FormattedAddress unset instead of building an empty string.
            if (deliveryAppsOrder.DeliveryAddress == null) return;

            if (!string.IsNullOrEmpty(deliveryAppsOrder.DeliveryAddress.StreetName))
                formattedAddress += $"{deliveryAppsOrder.DeliveryAddress.StreetName}";

            if (!string.IsNullOrEmpty(deliveryAppsOrder.DeliveryAddress.StreetNumber))
            {
                if (!string.IsNullOrEmpty(formattedAddress)) formattedAddress += ", ";
                formattedAddress += $"{deliveryAppsOrder.DeliveryAddress.StreetNumber}";
            }

            if (!string.IsNullOrEmpty(deliveryAppsOrder.DeliveryAddress.Neighborhood))
            {
                if (!string.IsNullOrEmpty(formattedAddress)) formattedAddress += ", ";
                formattedAddress += $"{deliveryAppsOrder.DeliveryAddress.Neighborhood}";
            }

            if (!string.IsNullOrEmpty(deliveryAppsOrder.DeliveryAddress.City))
            {
                if (!string.IsNullOrEmpty(formattedAddress)) formattedAddress += " - ";
                formattedAddress += $"{deliveryAppsOrder.DeliveryAddress.City}";
            }

            if (!string.IsNullOrEmpty(deliveryAppsOrder.DeliveryAddress.State))
            {
                // The slash follows the city only when a city was written; otherwise the state
                // gets the " - " separator, or none if it is the first part.
                if (!string.IsNullOrEmpty(deliveryAppsOrder.DeliveryAddress.City)) formattedAddress += "/";
                else if (!string.IsNullOrEmpty(formattedAddress)) formattedAddress += " - ";

                formattedAddress += $"{deliveryAppsOrder.DeliveryAddress.State}";
            }

            if (!string.IsNullOrEmpty(deliveryAppsOrder.DeliveryAddress.PostalCode))
            {
                if (!string.IsNullOrEmpty(formattedAddress)) formattedAddress += " - ";
                formattedAddress += $"{deliveryAppsOrder.DeliveryAddress.PostalCode}";
            }

            deliveryAppsOrder.DeliveryAddress.FormattedAddress = formattedAddress;
        }

        /// <summary>
        /// Empty body: acknowledging an order makes no partner call.
        /// </summary>
        protected override void OrderAcknowledgment(DeliveryAppsOrderStatus status)
        {
        }

        /// <summary>
        /// Accepts the order on the partner side and sends its external code as externalId. As in
        /// the status calls below, the bool result is not checked; failures surface as exceptions
        /// from GetResponseAPI.
        /// </summary>
        protected override void OrderIntegration(DeliveryAppsOrderStatus status)
        {
            var acceptRequest = new AcceptRequest { externalId = status.OrderExternalCode };

            GetResponseAPI<bool, AcceptRequest>(url: $"orders/v1/accept/{status.OrderExternalCode}",
                method: Method.Post, request: acceptRequest, errorMessage: ERROR_ORDER_STATUS);
        }

        /// <summary>
        /// Confirmation maps to the partner status "preparing".
        /// </summary>
        protected override void OrderConfirmation(DeliveryAppsOrderStatus status)
        {
            var updateRequest = new UpdateRequest { status = "preparing" };

            GetResponseAPI<bool, UpdateRequest>(url: $"orders/v1/update/{status.OrderExternalCode}",
                method: Method.Post,
                request: updateRequest, errorMessage: ERROR_ORDER_STATUS);
        }

        /// <summary>
        /// Rejection uses the cancel endpoint with the rejection reason, the same as a cancellation
        /// request.
        /// </summary>
        protected override void OrderRejection(DeliveryAppsOrderStatus status)
        {
            OrderCancellationRequest(status);
        }

        protected override void OrderCancellationRequest(DeliveryAppsOrderStatus status)
        {
            // The rejection reason is sent as the cancel reason, whether or not it is set.
            var cancelRequest = new CancelRequest { reason = status.RejectionReason };

            GetResponseAPI<bool, CancelRequest>(url: $"orders/v1/cancel/{status.OrderExternalCode}", method: Method.Post,
                request: cancelRequest,
                errorMessage: ERROR_ORDER_STATUS);
        }

        /// <summary>
        /// Dispatch maps to the partner status "delivering".
        /// </summary>
        protected override void OrderDispatch(DeliveryAppsOrderStatus status)
        {
            var updateRequest = new UpdateRequest { status = "delivering" };

            GetResponseAPI<bool, UpdateRequest>(url: $"orders/v1/update/{status.OrderExternalCode}",
                method: Method.Post,
                request: updateRequest, errorMessage: ERROR_ORDER_STATUS);
        }

        /// <summary>
        /// Ready-for-pickup sends the same "delivering" update as dispatch.
        /// </summary>
        protected override void OrderReadyPickup(DeliveryAppsOrderStatus status)
        {
            OrderDispatch(status);
        }

        /// <summary>
        /// Conclusion maps to the partner status "finished".
        /// </summary>
        protected override void OrderConcluded(DeliveryAppsOrderStatus status)
        {
            var updateRequest = new UpdateRequest { status = "finished" };

            GetResponseAPI<bool, UpdateRequest>(url: $"orders/v1/update/{status.OrderExternalCode}",
                method: Method.Post,
                request: updateRequest, errorMessage: ERROR_ORDER_STATUS);
        }

        /// <summary>
        /// This method and the four after it all throw NotImplementedException.
        /// </summary>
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

        #region METODOS PRIVADOS

        /// <summary>
        /// Builds a new client for each call, using the configured base URL. It adds the account
        /// token as the x-api-key header unless skipAuth is set, and a JSON Content-Type header
        /// unless skipType is set. Authentication is not read here.
        /// </summary>
        protected override RestClient GetApiClient(bool skipType = false, bool skipAuth = false,
            bool Authentication = false)
        {
            var client = new RestClient(_apiUrl);

            if (!skipAuth)
            {
                client.AddDefaultHeader("x-api-key", _account.Token);
            }

            if (!skipType)
            {
                client.AddDefaultHeader("Content-Type", "application/json");
            }

            return client;
        }

        /// <summary>
        /// Requests new tokens with the credentials and stores authToken and refreshToken on
        /// _account. It calls the client directly, which keeps authentication out of
        /// GetResponseAPI's 401 retry loop, since that loop itself calls Auth.
        /// </summary>
        private void Authorize(AuthRequest authRequest)
        {
            try
            {
                if (!_account.IsActive || string.IsNullOrEmpty(_account.MerchantId) ||
                    string.IsNullOrEmpty(_account.Username) || string.IsNullOrEmpty(_account.Password))
                {
                    throw new Exception("Dados de autenticação inválidos");
                }

                var client = GetApiClient();
                var request = new RestRequest(resource: $"auth/v1/authorize", method: Method.Post);
                request.AddJsonBody(authRequest, "application/json");
                var response = client.Execute<AuthResponse>(request);

                // A non-success response throws with status and body; the catch below logs it and
                // rethrows it with the authentication prefix.
                if (!response.IsSuccessful)
                {
                    throw new Exception($"StatusCode: {response.StatusCode} - Response: {response.Content}");
                }

                _account.Token = response.Data.authToken;
                _account.RefreshToken = response.Data.refreshToken;
            }
            catch (Exception ex)
            {
                var msg = $"Falha ao executar autenticação - [{ex.Message}]";
                logger.WriteError(ex, _logMessage, msg, MethodBase.GetCurrentMethod());
                throw new Exception(msg);
            }
        }

        /// <summary>
        /// Exchanges the stored refresh token for a new pair and replaces both tokens on _account.
        /// The account check is the same as in Auth and Authorize.
        /// </summary>
        private void Refresh()
        {
            try
            {
                if (!_account.IsActive || string.IsNullOrEmpty(_account.MerchantId) ||
                    string.IsNullOrEmpty(_account.Username) || string.IsNullOrEmpty(_account.Password))
                {
                    throw new Exception("Dados de autenticação inválidos");
                }

                var client = GetApiClient();
                var request = new RestRequest(resource: $"auth/v1/refresh", method: Method.Post);

                // The body is an anonymous object, serialized as {"refreshToken": ...}.
                var context = new { refreshToken = _account.RefreshToken };

                request.AddJsonBody(context, "application/json");
                var response = client.Execute<AuthResponse>(request);

                if (!response.IsSuccessful)
                {
                    throw new Exception($"StatusCode: {response.StatusCode} - Response: {response.Content}");
                }

                _account.Token = response.Data.authToken;
                _account.RefreshToken = response.Data.refreshToken;
            }
            catch (Exception ex)
            {
                var msg = $"Falha ao executar autenticação - [{ex.Message}]";
                logger.WriteError(ex, _logMessage, msg, MethodBase.GetCurrentMethod());
                throw new Exception(msg);
            }
        }

        /// <summary>
        /// Returns the partner's list of new order ids, which OrderEventList turns into events.
        /// </summary>
        private OrderList ListNewOrders()
        {
            var response = GetResponseAPI<OrderList, string>(url: $"orders/v1/list/new", method: Method.Get,
                request: null, errorMessage: ERROR_ORDER_NEW);

            return response;
        }

        /// <summary>
        /// Fetches the cancelled-order id list in the same way, with ERROR_ORDER_CANCEL as its
        /// error message.
        /// </summary>
        private OrderList ListCancelledOrders()
        {
            var response = GetResponseAPI<OrderList, string>(url: $"orders/v1/list/cancelled", method: Method.Get,
                request: null, errorMessage: ERROR_ORDER_CANCEL);

            return response;
        }

        /// <summary>
        /// Sends one API call with retry on HTTP 401. Any other outcome ends the loop, and then a
        /// content check and a success check each throw a tagged exception. When T1 is bool it
        /// returns true without reading the body; for any other T1 it deserializes the body.
        /// </summary>
        protected override T1 GetResponseAPI<T1, T2>(string url, Method method, T2 request, string errorMessage,
            Dictionary<string, string> headers = null, Dictionary<string, string> parameters = null, bool Authentication = false)
        {
            var tryAuth = 0;

            string guidRef;
            Stopwatch stopwatch;
            RestResponse response;

            while (true)
            {
                // Each attempt gets a new GUID, so the request and response log lines of one
                // attempt can be matched, and the error reference points to the last attempt.
                guidRef = Guid.NewGuid().ToString();
                string content = string.Empty;
                // When custom headers or parameters are passed, the client is built without the
                // x-api-key and Content-Type default headers, so the caller's headers must supply
                // whatever the endpoint needs.
                var client = headers != null || parameters != null ? GetApiClient(true,true) : GetApiClient();

                RestRequest req = new RestRequest(url, method);

                if (headers != null && headers.Count > 0)
                {
                    foreach (var header in headers)
                    {
                        req.AddHeader(header.Key, header.Value);
                    }
                }

                if (parameters != null && parameters.Count > 0)
                {
                    foreach (var parameter in parameters)
                    {
                        req.AddParameter(parameter.Key, parameter.Value, encode: true);
                    }
                }

                if (request != null)
                {
                    // Null properties are kept in the JSON body because ignoreNull is false.
                    content = JsonHelper.Serialize(value: request, ignoreNull: false, ignoreIgnoreAttribute: false);
                    req.AddJsonBody(content, "application/json");
                }

                // Restarted on every attempt, so the elapsed time in the error logs runs from the
                // start of the last attempt.
                stopwatch = Stopwatch.StartNew();

                logger.WriteMessage($"{nameof(DeliveryAppsIntegrationBusiness)} - {_account.Partner} - Request -- GuidRef:{guidRef}",
                    $"UrlBase:{client.Options.BaseUrl} - UrlRelative:{url} - Method:{method} - Content:{content}",
                    MethodBase.GetCurrentMethod());

                response = client.Execute(req);

                logger.WriteMessage($"{nameof(DeliveryAppsIntegrationBusiness)} - {_account.Partner} - Response -- GuidRef:{guidRef}",
                    $"UrlBase:{client.Options.BaseUrl} - UrlRelative:{url} - Method:{method} - Content:{response.Content}",
                    MethodBase.GetCurrentMethod());

                // The loop ends on success, on any status other than 401, or once tryAuth passes
                // 3. Through repeated 401s this allows five requests in total.
                if (response.IsSuccessful || response.StatusCode != HttpStatusCode.Unauthorized || tryAuth > 3) break;

                // Trace of repeated 401s: tryAuth 0 and 1 call Auth without forcing (a refresh),
                // tryAuth 2 forces a full authorize, and tryAuth 3 refreshes once more. When
                // tryAuth reaches 4 the loop exits. An exception thrown by Auth leaves this method
                // at once.
                Auth(forced: tryAuth == 2);
                tryAuth++;
            }

            try
            {
                // Any exception from NonError is logged with the status, body and GUID, then
                // rethrown with the caller's error message; the original exception is not
                // attached.
                NonError(response.Content);
            }
            catch (Exception ex)
            {
                var msgException = $"{_account.Partner} - {errorMessage} - [{ex.Message}]";
                logger.WriteError(response.ErrorException, $"{msgException} -- ErrorRef:{guidRef}",
                    $"ErrorRef:{guidRef}; StatusCode: {response.StatusCode}; Content: {response.Content}",
                    MethodBase.GetCurrentMethod(),
                    stopwatch.ElapsedMilliseconds);
                throw new Exception($"{msgException} -- ErrorRef:{guidRef}");
            }

            // Reached after the loop with a failed status, including a fifth 401. It raises an
            // exception tagged with ErrorRef and the GUID.
            if (!response.IsSuccessful)
            {
                var msgException =
                    $"{_account.Partner} - {errorMessage} - [{response.StatusCode} - {response.Content}]";
                logger.WriteError(response.ErrorException, $"{msgException} -- ErrorRef:{guidRef}",
                   $"ErrorRef:{guidRef}; StatusCode: {response.StatusCode}; Content: {response.Content}",
                   MethodBase.GetCurrentMethod(),
                   stopwatch.ElapsedMilliseconds);

                throw new Exception($"{msgException} -- ErrorRef:{guidRef}");
            }

            // Execution reaches here only after a successful response, so bool calls such as the
            // order status updates always receive true.
            if (typeof(T1) == typeof(bool))
            {
                return (T1) (object) response.IsSuccessful;
            }

            // The body is deserialized with JsonHelper rather than RestSharp's typed Execute,
            // because the request used the untyped Execute.
            var result = JsonHelper.Deserialize<T1>(response.Content);

            return result;
        }

        #endregion
    }
}
