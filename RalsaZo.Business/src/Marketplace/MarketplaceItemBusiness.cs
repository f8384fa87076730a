/*
 * Serves marketplace items to the storefront and imports them from spreadsheets. Read methods wrap
 * the item data access layer and reshape items, shipping configurations and payment types into
 * cart, product and supplier objects. Import runs in two calls: ValidateImportFileUsingUrl
 * downloads an uploaded .xls from S3 and ValidateImportFile turns its rows into MarketplaceItemXls
 * records. Each failing row gets error text appended, and when asked, error-free rows are compared
 * with stored items by barcode and marked Insert, Update or NoChange; failing rows are uploaded as
 * an error sheet and the whole result is cached in Redis under a new process id. ImportXlsUsingUrl
 * must then be called with that id within the cache lifetime; it reads the result back and hands
 * each row to InsertForImport or UpdateForImport. Export, ExportCSV and ExportSheet write the same
 * header names the import looks for, so a downloaded sheet can be edited and uploaded again.
 */
using RalsaZo.Library.Extensions;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using PaymentCondition = RalsaZo.Models.Marketplace.PaymentCondition;
using RalsaZo.InvoiceIssuer.Utility.Tools;
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Marketplace;
using RalsaZo.Models.Security;
using RalsaZo.Models.Tax;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using S3PlacesEnum = RalsaZo.Utils.AmazonHelper.S3Places;

namespace RalsaZo.Business.Marketplace
{
    /// <summary>
    /// Holds no per-call state of its own: every method builds fresh business or data-access
    /// objects from the same install attributes and logger, so one instance can serve several
    /// unrelated calls in a row.
    /// </summary>
    public class MarketplaceItemBusiness
    {
        /// <summary>
        /// Passed to every helper this class creates; its ClientId also scopes the S3 paths and the
        /// Redis cache key, so validation and import must run with the same client to find each
        /// other's data.
        /// </summary>
        private RalsaZo.Models.Common.InstallAttributes installAttributes;
        private readonly RalsaZo.Erp.Interfaces.Logging.ILogger logger;

        /// <summary>
        /// Value written into paymentConditionType for every payment type whose alias is not the
        /// boleto one; both the cart and the supplier profile use it.
        /// </summary>
        public const string CREDIT_CARD="credit-card";
        /// <summary>
        /// Value written into paymentConditionType when a payment type's EcfAlias equals
        /// PAYMENT_TYPE_BOLETO_MARKETPLACE.
        /// </summary>
        public const string BANK_SLIP = "bank-slip";

        /// <summary>
        /// Format for the Redis key that links the two import calls: {0} is the client id and {1}
        /// the process id, e.g. client 42 and process "3f9c..." give
        /// "ItemMarketplaceImport_42_3f9c...". ValidateImportFileUsingUrl writes with it and
        /// ImportXlsUsingUrl reads with it, so both must keep the same format.
        /// </summary>
        private const string CACHE_KEY_VALIDATION = "ItemMarketplaceImport_{0}_{1}";
        /// <summary>
        /// Lifetime of the cached validation result; an import started more than 60 minutes after
        /// validation finds no entry and fails with a request to restart the process.
        /// </summary>
        private const int EXPIRATION_MINUTES_CACHE_VALIDATION = 60;

        /// <summary>
        /// Names the logical columns of the import sheet. The numeric values are not used as cell
        /// positions: ValidateImportFile finds each column's real index by its header text, so
        /// columns in an uploaded file may appear in any order.
        /// </summary>
        public  enum FileCollumnTypes
        {
            InternalCode = 0,
            BarCode = 1,
            ItemName = 2,
            Brand = 3,
            Unit = 4,
            MovementStock = 5,
            QuantityStock = 6,
            MarketplacePrice = 7,
            Height = 8,
            Width = 9,
            Depth = 10,
            Weight = 11,
            Description = 12,
            SellMarketplace = 13,
            Type = 14,
            NCM = 15,
            Origin = 16,
            CEST = 17,
            Image1 = 18,
            Image2 = 19,
            Image3 = 20,
            Image4 = 21,
            /// <summary>
            /// The only column ListFileColumns marks read-only, so a sheet without it still passes
            /// the header check.
            /// </summary>
            Errors = 22,
        }

        /// <summary>
        /// Only payment types whose EcfAlias equals this or PAYMENT_TYPE_CREDIT_CARD_MARKETPLACE
        /// are offered on the marketplace; every other payment type is filtered out by both the
        /// cart and the supplier profile.
        /// </summary>
        private const string PAYMENT_TYPE_BOLETO_MARKETPLACE = "BOLETOPAYFASTER";
        private const string PAYMENT_TYPE_CREDIT_CARD_MARKETPLACE = "CREDITPAYFASTER";

        public MarketplaceItemBusiness(RalsaZo.Models.Common.InstallAttributes installAttributes, RalsaZo.Erp.Interfaces.Logging.ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Forwards every filter unchanged to the data access layer, including nulls, so the
        /// meaning of an omitted filter is decided there.
        /// </summary>
        public PagedList<RalsaZo.Models.Marketplace.MarketplaceItem> GetPagedList(int page = 1, int pageSize = 20, string searchTerm = null, bool? active = null, bool? marketplaceActive = null,
            int? marketplaceSubcategoryID = null, string barcode = null, bool? marketplacePublished = null, bool? marketplaceApproved = null)
        {
            var business = new RalsaZo.DataAccess.Marketplace.MarketplaceItemDataAccess(installAttributes, logger);
            return business.GetPagedList(page, pageSize, searchTerm, active, marketplaceActive, marketplaceSubcategoryID, barcode, marketplacePublished, marketplaceApproved);
        }

        /// <summary>
        /// Links a logical column type to its header text and to the cell index found in an
        /// uploaded table. Instances are mutable and filled in during validation, which is why
        /// ListFileColumns returns a new list on each call instead of sharing one.
        /// </summary>
        public class FileCollumn
        {
            public MarketplaceItemBusiness.FileCollumnTypes ColumnType { get; set; }

            public string Name { get; set; }

            /// <summary>
            /// When true, a missing header in the uploaded table is not reported as an error.
            /// </summary>
            public bool IsReadonly { get; set; }

            /// <summary>
            /// Index of the matching column in the current DataTable, or -1 until
            /// ValidateImportFile finds the header.
            /// </summary>
            public int ColumnIndex { get; set; }

            public FileCollumn(MarketplaceItemBusiness.FileCollumnTypes columnType, string name, bool isReadonly = false)
            {
                ColumnType = columnType;
                Name = name;
                IsReadonly = isReadonly;
                // -1 marks "not found yet"; ValidateImportFile resets it to -1 again before
                // searching, so a reused instance never keeps an index from an earlier table.
                ColumnIndex = -1;
            }
        }

        /// <summary>
        /// Returns whatever the data access layer returns for the id; the callers in this class
        /// treat a null result as "item does not exist".
        /// </summary>
        public RalsaZo.Models.Marketplace.MarketplaceItem GetItem(int itemID)
        {
            var business = new RalsaZo.DataAccess.Marketplace.MarketplaceItemDataAccess(installAttributes, logger);
            var item = business.GetItem(itemID);

            return item;
        }

        /// <summary>
        /// Rebuilds cart lines from stored data: quantity, isBox and seller come from the caller,
        /// while stock and unit price are read fresh from each stored item. Lines whose product no
        /// longer exists are dropped, so three lines with one unknown productID come back as two.
        /// </summary>
        public List<ShoppingCartProduct> GetShoppingCartProduct(List<ShoppingCartProduct> list)
        {
            List<ShoppingCartProduct> newList = new List<ShoppingCartProduct>();

            foreach (var item in list)
            {
                // One database lookup per cart line, each through a new business instance.
                MarketplaceItem markplaceItem = new MarketplaceItemBusiness(installAttributes, logger).GetItem(item.productID);

                if (markplaceItem != null)
                {
                    ShoppingCartProduct shoppingCartProduct = new ShoppingCartProduct();

                    shoppingCartProduct.productID = item.productID;
                    shoppingCartProduct.quantity = item.quantity;
                    // The cast to int truncates fractional stock, e.g. a StockCurrent of 4.7 is
                    // reported as 4.
                    shoppingCartProduct.stockQuantity = (int)markplaceItem.StockCurrent;
                    shoppingCartProduct.unitValue = markplaceItem.Value;
                    shoppingCartProduct.isBox = item.isBox;
                    shoppingCartProduct.seller = item.seller;

                    newList.Add(shoppingCartProduct);
                }
            }
            return newList;
        }

        /// <summary>
        /// Returns the shipping options for a destination. Configurations are first narrowed by
        /// state; only when the state has more than one entry are they narrowed further to the
        /// matching city.
        /// </summary>
        public List<ShoppingCartShippingType> GetShoppingCartShippingType(List<MarketplaceConfigurationShipping> shippingTypes, string state, string city)
        {
            List<ShoppingCartShippingType> newList = new List<ShoppingCartShippingType>();
            // State match is an exact, case-sensitive Equals, so "sp" does not match a
            // configuration stored as "SP".
            shippingTypes = shippingTypes.Where(x => x.StateName.Equals(state)).ToList();

            // With exactly one configuration for the state, it is used whatever the city. With
            // several, only entries naming a city that matches are kept; entries with an empty
            // city are dropped, so if no city matches the result is an empty list rather than a
            // state-wide fallback.
            if (shippingTypes != null && shippingTypes.Count() > 1)
            {
                shippingTypes = shippingTypes.Where(x =>
                                                    x.StateName.Equals(state) &&
                                                    !String.IsNullOrEmpty(x.CityName) &&
                                                    StringExtensions.RemoveSpecialCharacters(x.CityName.ToLower(), false, true, false, false).Equals(StringExtensions.RemoveSpecialCharacters(city.ToLower(), false, true, false, false))
                                                ).ToList();
            }
                                    
            // An empty list here yields an empty result with no default option.
            if (shippingTypes.Count > 0)
            {
                foreach (var item in shippingTypes)
                {
                    ShoppingCartShippingType shoppingCartShippingType = new ShoppingCartShippingType();
                    shoppingCartShippingType.shippingtypeID = item.MarketplaceConfigurationShippingTypeID.ToString();
                    // Shipping type id 1 always shows the fixed name "Frota própria"; every other
                    // id shows the type name stored with the configuration.
                    shoppingCartShippingType.name = item.MarketplaceConfigurationShippingTypeID == 1 ? "Frota própria" : item.MarketplaceShippingTypeName;
                    // A missing price becomes 0 and a missing delivery time becomes 0 days; the
                    // estimate is always flagged as business days.
                    shoppingCartShippingType.value = item.Value.HasValue ? item.Value.Value : 0;
                    shoppingCartShippingType.shippingEstimateDays = item.DeliveryTime.HasValue ? item.DeliveryTime.Value : 0;
                    shoppingCartShippingType.shippingEstimateIsBusinessDays = true;
                    newList.Add(shoppingCartShippingType);
                }
            }

            return newList;
        }

        /// <summary>
        /// Builds one cart payment option per marketplace payment type, with installment
        /// simulations for the given order value.
        /// </summary>
        public  List<ShoppingCartPaymentCondition> GetShoppingCartPaymentType(decimal value)
        {
            List<ShoppingCartPaymentCondition> newList = new List<ShoppingCartPaymentCondition>();

            List<PaymentType> paymentTypes = new RalsaZo.Business.Financial.PaymentTypeBusiness(installAttributes, logger).ListAll();

            // Keeps only the two marketplace aliases, so the label choice below can treat every
            // non-boleto type as credit card.
            paymentTypes = paymentTypes.Where(x => PAYMENT_TYPE_BOLETO_MARKETPLACE.Equals(x.EcfAlias) ||
                                                   PAYMENT_TYPE_CREDIT_CARD_MARKETPLACE.Equals(x.EcfAlias) ).ToList();


            if(paymentTypes != null)
            {
                foreach (var item in paymentTypes)
                {
                    var type = item.EcfAlias.Equals(PAYMENT_TYPE_BOLETO_MARKETPLACE) ? "BOLETO" : "CARTÃO DE CRÉDITO";
                    var typeableLineType = item.EcfAlias.Equals(PAYMENT_TYPE_BOLETO_MARKETPLACE) ? BANK_SLIP : CREDIT_CARD;

                    ShoppingCartPaymentCondition shoppingCartPaymentCondition = new ShoppingCartPaymentCondition();
                    shoppingCartPaymentCondition.name = type;
                    shoppingCartPaymentCondition.paymentConditionType = typeableLineType;
                    shoppingCartPaymentCondition.value = value;

                    // All active conditions of a type write into the same output object, so
                    // paymentConditionID and Installments end up holding the values of the last
                    // active condition processed (a condition with zero installments leaves
                    // Installments as it was).
                    foreach(var condition in item.PaymentConditions.Where(x => x.IsMarketplaceActive))
                    {
                        shoppingCartPaymentCondition.paymentConditionID = condition.PaymentConditionID;

                        // Lists one option per count from 1 up to InstallmentsQuantity; for value
                        // 100 and a quantity of 3 this yields 1 x 100.00, 2 x 50.00 and 3 x 33.33,
                        // each with total 100.
                        if (condition.InstallmentsQuantity > 1)
                        {
                            shoppingCartPaymentCondition.Installments = new List<MarketplaceInstallment>();
                            for(int i = 1;i <= condition.InstallmentsQuantity; i++)
                            {
                                MarketplaceInstallment installment = new MarketplaceInstallment();
                                installment.quantity = i;
                                // Math.Round without a mode uses banker's rounding to two places,
                                // so 10.25 / 2 = 5.125 becomes 5.12, not 5.13. The stated total
                                // stays the original value even when installments times count
                                // differs by a cent.
                                installment.value = Math.Round(value / i, 2);
                                installment.total = value;

                                shoppingCartPaymentCondition.Installments.Add(installment);
                            }
                        }
                        else if (condition.InstallmentsQuantity == 1)
                        {
                            shoppingCartPaymentCondition.Installments = new List<MarketplaceInstallment>();
                            MarketplaceInstallment installment = new MarketplaceInstallment();
                            installment.quantity = 1;
                            installment.value =  value;
                            installment.total = value;

                            shoppingCartPaymentCondition.Installments.Add(installment);
                        }

                    }

                    newList.Add(shoppingCartPaymentCondition);
                }
            }

            return newList;
        }

        /// <summary>
        /// Maps a marketplace item into the storefront Product shape, or returns null when the item
        /// does not exist.
        /// </summary>
        public Product GetProduct(int productID)
        {

            MarketplaceItem marketplaceItem = new MarketplaceItemBusiness(installAttributes, logger).GetItem(productID);

            if (marketplaceItem is null)
                return null;

            Product item = new Product();
            item.ProductID = marketplaceItem.ItemID;
            item.Barcode = marketplaceItem.Barcode;
            item.Ncm = marketplaceItem.Ncm;
            item.Brand = marketplaceItem.BrandName;
            item.Description = marketplaceItem.SiteDescription;
            item.isActive = Convert.ToBoolean(marketplaceItem.MarketplaceActive);
            item.ItemCategory = marketplaceItem.CategoryName;
            item.ItemGroup = marketplaceItem.GroupName;
            item.ItemSubcategory = marketplaceItem.subcategoryName;
            // Prefers the site name and falls back to the plain item name when the site name is
            // null or empty.
            item.Name = string.IsNullOrEmpty(marketplaceItem.SiteName) ? marketplaceItem.Name : marketplaceItem.SiteName;
            item.StockQuantity = marketplaceItem.StockCurrent;
            // Replaces the earlier isActive value: the product is active only when
            // MarketplaceActive converts to true and the item itself is Active.
            item.isActive = Convert.ToBoolean(marketplaceItem.MarketplaceActive) && marketplaceItem.Active;

            // Both branches set the same price and box values; they differ only in packaging:
            // ItemFragQuantity 0 gives ItemsInPackage 0 and PackagesInBox 0, while e.g. 6 gives
            // ItemsInPackage 6 and PackagesInBox 1.
            if (marketplaceItem.ItemFragQuantity == 0)
            {
                item.Value = marketplaceItem.Value;
                item.BoxValue = 0;
                item.HasBox = false;
                item.ItemsInPackage = 0;
                item.PackagesInBox = 0;
            }
            else
            {
                item.Value = marketplaceItem.Value;
                item.BoxValue = 0;
                item.HasBox = false;
                item.ItemsInPackage = marketplaceItem.ItemFragQuantity;
                item.PackagesInBox = 1;
            }

            // Minimum quantity, multiple and seller code are fixed values, not read from the item.
            item.MinimumSaleQuantity = 1;
            item.MultipleQuantity = 1;
            item.SellerCode = null;
            // Starts with an empty list so consumers get no images rather than null when imageLink
            // is null.
            item.Images = new List<RalsaZo.Models.Marketplace.Image>();

            if (marketplaceItem.imageLink != null)
            {
                // One Image per link, built from each link's Image value in list order.
                item.Images = marketplaceItem.imageLink.Select(a => new RalsaZo.Models.Marketplace.Image(a.Image)).ToList();
            }

            return item;
        }

        /// <summary>
        /// Builds the restriction list from all shipping configurations across every state and
        /// city.
        /// </summary>
        public List<Restriction> GetRestrictionByProduct(Product product)
        {

            List<Restriction> response = new List<Restriction>();

            List<MarketplaceConfigurationShipping> configurationList = new MarketplaceConfigurationShippingBusiness(installAttributes, logger).List();

            if (configurationList != null)
            {
                response = new List<Restriction>();

                foreach (var item in configurationList)
                {
                    var configurationShipping = new Restriction();
                    configurationShipping.city = item.CityName;
                    // Box value is always 0; missing price and delivery time become 0, and
                    // estimates are always in business days.
                    configurationShipping.boxValue = 0;
                    configurationShipping.value = item.Value.HasValue ? item.Value.Value : 0;
                    configurationShipping.state = item.StateName;
                    configurationShipping.shippingEstimatedDays = item.DeliveryTime.HasValue ? item.DeliveryTime.Value : 0;
                    configurationShipping.shippingEstimateIsBusinessDays = true;
                    response.Add(configurationShipping);
                }
            }

            return response;
        }

        /// <summary>
        /// Assembles the supplier profile: company and address data from the marketplace
        /// configuration, integration flags from the install summary, shipping types grouped from
        /// the shipping configurations, and one payment condition per active marketplace condition.
        /// </summary>
        public MarketplaceSupplier GetSupplier()
        {
            MarketplaceSupplier response = new MarketplaceSupplier();

            var configuration = new MarketplaceConfigurationBusiness(installAttributes, logger).Get();

            // Without an official name the profile is returned with nothing set, so shippingTypes
            // and paymentConditions stay null in that case.
            if (string.IsNullOrEmpty(configuration.OfficialName))
                return response;


            var infoBusiness = new RalsaZo.Business.Configuration.InstallSummaryInfoBusiness(installAttributes, logger);
            var infoConfiguration = infoBusiness.Get(false);

            var addressZipcode = configuration.AddressZipcode;

            response.installID = installAttributes.ClientId;
            response.cnpj = configuration.Cnpj;
            response.ie = configuration.Ie;
            response.companyName = configuration.OfficialName;
            response.email = configuration.ContactEmail;
            response.integrationNotificationEmail = configuration.NotificationEmail;
            response.marketplaceIntegrationActive = infoConfiguration.MarketplaceIntegrationActive;
            response.marketplaceIntegrationVisible = infoConfiguration.MarketplaceIntegrationVisible;
            response.phone = configuration.ContactPhone;
            response.addressCity = configuration.AddressCity;
            response.addressComplement = configuration.AddressComplement;
            response.addressCountry = configuration.AddressCountry;
            response.addressNumber = configuration.AddressNumber;
            response.addressQuarter = configuration.AddressQuarter;
            response.addressState = configuration.AddressState;
            response.addressStreet = configuration.AddressStreet;
            // Formats an eight-digit zipcode with a hyphen, e.g. "01234567" becomes "01234-567". A
            // non-empty value shorter than eight characters makes Substring throw
            // ArgumentOutOfRangeException; null or empty is passed through as is.
            response.addressZipcode = !string.IsNullOrEmpty(addressZipcode) ? addressZipcode.Substring(0, 5) + "-" + addressZipcode.Substring(5, 3) : addressZipcode;
            response.aboutText = configuration.AboutText;
            response.policyText = configuration.PolicyText;
            response.shippingTypes = new List<ShippingType>();



            if (configuration.ShippingConfigurationList != null)
            {
                // One ShippingType per distinct shipping type id; every configuration row in that
                // group becomes one restriction of it.
                var shippingConfigurationList = configuration.ShippingConfigurationList.GroupBy(x => x.MarketplaceConfigurationShippingTypeID).ToList();

                foreach (var item in shippingConfigurationList)
                {
                    var shippingType = new ShippingType();
                    shippingType.restrictions = new List<Restriction>();

                    // Type id 1 gets the fixed name "Frota Própria"; other groups take the name of
                    // their first row, and their id text equals the group key because all rows
                    // share it.
                    if (item.Key == 1)
                    {
                        shippingType.name = "Frota Própria";
                        shippingType.shippingTypeID = item.Key.ToString();
                    }
                    else
                    {
                        shippingType.name = item.Select(x => x.MarketplaceShippingTypeName).FirstOrDefault();
                        shippingType.shippingTypeID = item.Select(x => x.MarketplaceConfigurationShippingTypeID).FirstOrDefault().ToString();
                    }


                    foreach (var i in item)
                    {
                        var restriction = new Restriction();
                        restriction.city = i.CityName;
                        restriction.shippingEstimateIsBusinessDays = true;
                        // Missing delivery time and price become 0; estimates are always in
                        // business days.
                        restriction.shippingEstimatedDays = i.DeliveryTime.HasValue ? i.DeliveryTime.Value : 0;
                        restriction.state = i.StateName;
                        restriction.value = i.Value.HasValue ? i.Value.Value : 0;
                        shippingType.restrictions.Add(restriction);
                    }

                    response.shippingTypes.Add(shippingType);
                }


            }

            List<PaymentType> paymentTypes = new RalsaZo.Business.Financial.PaymentTypeBusiness(installAttributes, logger).ListAll();

            paymentTypes = paymentTypes.Where(x => PAYMENT_TYPE_BOLETO_MARKETPLACE.Equals(x.EcfAlias) || 
                                                   PAYMENT_TYPE_CREDIT_CARD_MARKETPLACE.Equals(x.EcfAlias) ).ToList();

            // Payment conditions are flattened: each active condition of each marketplace payment
            // type becomes its own entry.
            if (paymentTypes != null)
            {
                response.paymentConditions = new List<PaymentCondition>();
                foreach (var item in paymentTypes)
                {
                    foreach (var condition in item.PaymentConditions.Where(x => x.IsMarketplaceActive))
                    {
                        var type = item.EcfAlias.Equals(PAYMENT_TYPE_BOLETO_MARKETPLACE) ? "BOLETO" : "CARTÃO DE CRÉDITO";
                        var typeableLineType = item.EcfAlias.Equals(PAYMENT_TYPE_BOLETO_MARKETPLACE) ? BANK_SLIP : CREDIT_CARD;

                        var paymentCondition = new PaymentCondition();
                        // The name joins the type label and the condition name, e.g. a credit-card
                        // condition named "3x" becomes "CARTÃO DE CRÉDITO 3x".
                        paymentCondition.name = type + " " + condition.Name;
                        paymentCondition.paymentConditionID = condition.PaymentConditionID.ToString();
                        paymentCondition.paymentConditionType = typeableLineType;
                        // Days until payment come from the condition's IntervalFirstDay.
                        paymentCondition.daysForPayment = condition.IntervalFirstDay;
                        response.paymentConditions.Add(paymentCondition);
                    }
                    
                }
            }

            response.minimumOrderValue = configuration.MinimumOrderValue;
            response.maximumOrderValue = configuration.MaximumOrderValue;

            return response;
        }

        /// <summary>
        /// ItemID 0 selects Insert and any other value Update; the same object passed in is
        /// returned.
        /// </summary>
        public RalsaZo.Models.Marketplace.MarketplaceItem Save(RalsaZo.Models.Marketplace.MarketplaceItem item)
        {
            if (item.ItemID == 0)
            {

                var business = new RalsaZo.DataAccess.Marketplace.MarketplaceItemDataAccess(installAttributes, logger);
                business.Insert(item);

            }
            else
            {
                var business = new RalsaZo.DataAccess.Marketplace.MarketplaceItemDataAccess(installAttributes, logger);
                business.Update(item);
            }

            return item;
        }

        public void UpdateItemMarketPlacePublished(int itemID, bool itemPublished)
        {
            var business = new RalsaZo.DataAccess.Marketplace.MarketplaceItemDataAccess(installAttributes, logger);
            business.UpdateItemMarketPlacePublished(itemID, itemPublished);
        }

        /// <summary>
        /// First phase of the spreadsheet import. Downloads the file, validates it, uploads a sheet
        /// with the failing rows when there are any, and caches the full result in Redis under a
        /// new ProcessId that the caller must pass to ImportXlsUsingUrl within
        /// EXPIRATION_MINUTES_CACHE_VALIDATION.
        /// </summary>
        public RalsaZo.Models.General.ImportTableValidate ValidateImportFileUsingUrl(string s3ItemFullUrl, bool checkInDatabase)
        {
            var s3Place = S3PlacesEnum.Client;
            var s3ItemInfo = AmazonHelper.GetS3ItemInfoFromS3Url(s3Place, installAttributes.ClientId, s3ItemFullUrl);

            // A plain case-sensitive substring test: "itens.xlsx" passes because it contains
            // ".xls", while "ITENS.XLS" is rejected.
            if (s3ItemInfo.ItemFilename.IndexOf(".xls") == -1)
                throw new InvalidOperationException($"Extensão do arquivo realizado upload deve ser .xls");

            // Builds the error sheet name next to the upload: "itens.xlsx" first becomes
            // "itens.xls", then e.g. "itens_Errors_14-05-09_123.xls". Without the first Replace
            // the suffix would be inserted before the "x" and give "itens_Errors_..._123.xlsx" for
            // a file written by ExportSheet as xls. The time with milliseconds keeps repeated
            // validations of one file apart.
            var errorFileName = s3ItemInfo.ItemFilename.Replace(".xlsx", ".xls").Replace(".xls", $"_Errors_{DateTime.Now.ToString("HH-mm-ss_fff")}.xls");
            RalsaZo.Models.General.ImportTableValidate result;
            // Times download and validation together for the log entries below.
            Stopwatch sw = Stopwatch.StartNew();

            // Validation errors such as missing columns (InvalidOperationException) pass through
            // with their own message; any other failure is reported to the caller as an access
            // failure, with the original error kept as the inner exception.
            try
            {
                // The S3 stream is disposed as soon as validation returns; ValidateImportFile
                // copies it into memory first because isStreamFromS3 is true.
                using (var xlsStream = AmazonHelper.DownloadStreamUsingS3ItemFullUrl(s3Place, installAttributes.ClientId, s3ItemFullUrl))
                {                   
                    result = ValidateImportFile(xlsStream, checkInDatabase, true);
                    sw.Stop();
                }
            }
            catch (InvalidOperationException)
            {
                throw;
            }
            catch(Exception exc)
            {
                logger.WriteError(exc, $"Validação Importação Itens para o marketplace -- Não foi possível baixar do S3 o arquivo enviado para importação de itens", $"S3Url={s3ItemFullUrl}", MethodBase.GetCurrentMethod());
                throw new InvalidOperationException($"Não foi possível acessar o arquivo enviado, tente novamente", exc);
            }

            // A result carrying ErrorsFile returns before any error sheet is uploaded and before
            // caching, so no ProcessId is issued and the import cannot proceed from it.
            if (!string.IsNullOrEmpty(result.ErrorsFile))
            {
                logger.WriteMessage($"Validação Importação Itens para o marketplace -- Arquivo com erro", $"S3Url={s3ItemFullUrl}, Erro={result.ErrorsFile}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
                return result;
            }

            // Only rows whose Error text is non-empty are written to the error sheet, with the
            // "Erros" column added so each row shows its messages.
            if(result.ErrorsQuantity > 0)
            {
                try
                {
                    List<MarketplaceItemXls> list = result.ItemsMarketplace.Where(a => !string.IsNullOrEmpty(a.Error)).ToList();
                    var bytesFile = this.ExportSheet(new DownloadFileInfo("xls"), list, true);

                    // The returned link is stored in ErrorsLinkFile so the caller can offer the
                    // error sheet for download.
                    string linkFile = AmazonHelper.UploadByteArray(s3Place, installAttributes.ClientId, errorFileName, bytesFile);

                    result.ErrorsLinkFile = linkFile;
                }
                catch (Exception exc)
                {
                    logger.WriteError(exc, $"Validação Importação Itens para o marketplace -- Não foi possível escrever no S3 o arquivo com os erros", $"S3Url={s3ItemFullUrl}", MethodBase.GetCurrentMethod());
                    throw new InvalidOperationException($"Não foi possível registrar o arquivo com os erros do arquivo enviado, tente novamente", exc);
                }
            }

            try
            {
                // A new GUID with hyphens removed, i.e. 32 lowercase hex characters, identifies
                // this validation run.
                result.ProcessId = Guid.NewGuid().ToString().Replace("-", "").ToLower();
                string cacheKey = string.Format(CACHE_KEY_VALIDATION, installAttributes.ClientId, result.ProcessId);
                // The whole result is cached, including rows with errors, and expires after
                // EXPIRATION_MINUTES_CACHE_VALIDATION minutes.
                RalsaZo.Utils.RedisHelper.SetCache(logger, cacheKey, result, TimeSpan.FromMinutes(EXPIRATION_MINUTES_CACHE_VALIDATION));
            }
            catch (Exception exc)
            {
                logger.WriteError(exc, $"Validação Importação Itens para o marketplace -- Não foi possível escrever no Redis o resultado da validação", $"S3Url={s3ItemFullUrl}", MethodBase.GetCurrentMethod());
                throw new InvalidOperationException($"Não foi possível registrar no servidor o resultado da validação, tente novamente", exc);
            }

            logger.WriteMessage($"Validação Importação Itens para o marketplace", $"S3Url={s3ItemFullUrl}, Linhas OK={result.ItemsMarketplace.Count}, Linhas Erro={result.ErrorsQuantity}, Arquivo Erros={result.ErrorsLinkFile}, ProccessID={result.ProcessId}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
            return result;
        }

        /// <summary>
        /// Turns an uploaded stream into a DataTable and validates it. An S3 stream is first copied
        /// into a MemoryStream and read with different reader flags than a stream passed in
        /// directly.
        /// </summary>
        public RalsaZo.Models.General.ImportTableValidate ValidateImportFile(Stream stream, bool checkInDatabase, bool isStreamFromS3)
        {
            System.Data.DataTable dataTable;

            if (!isStreamFromS3)
            {
                dataTable = ExcelReader.Read2(stream, false, true);
            }
            else
            {
                MemoryStream newStream = new MemoryStream();
                stream.CopyTo(newStream);

                dataTable = ExcelReader.Read2(newStream, true, true);
            }

            return ValidateImportFile(dataTable, checkInDatabase);
        }

        /// <summary>
        /// Core validation. It locates every expected header, reads each data row into a
        /// MarketplaceItemXls of trimmed strings, runs a sequence of checks that add messages to
        /// each row's Error, optionally compares error-free rows with stored items by barcode, and
        /// fills counts and summary messages. Missing columns and unreadable rows throw
        /// InvalidOperationException; per-row rule failures do not, they only set Error text.
        /// </summary>
        public RalsaZo.Models.General.ImportTableValidate ValidateImportFile(System.Data.DataTable dataTable, bool checkInDatabase)
        {
            RalsaZo.Models.General.ImportTableValidate importInfo = new RalsaZo.Models.General.ImportTableValidate { };

            Stopwatch sw = Stopwatch.StartNew();

            // A fresh column list per call, so indexes found here never leak into another
            // validation.
            var fileColumnsList = this.ListFileColumns();
            List<string> listError = new List<string>();

            List<MarketplaceItemXls> itemsList = new List<MarketplaceItemXls>();

            //Verificar se as colunas existem
            foreach (var fileColumn in fileColumnsList)
            {
                fileColumn.ColumnIndex = -1;

                for (int i = 0; i < dataTable.Columns.Count; i++)
                {
                    // Header match is case-insensitive under the current culture, and the first
                    // matching column wins if a header appears twice.
                    if (dataTable.Columns[i].ColumnName.Equals(fileColumn.Name, StringComparison.CurrentCultureIgnoreCase))
                    {
                        fileColumn.ColumnIndex = i;
                        break;
                    }
                }

                // Missing headers are collected rather than thrown one by one, so a single error
                // lists every missing column. The read-only "Erros" column is exempt, which lets
                // an error sheet written by ExportSheet pass this check when uploaded again.
                if (fileColumn.ColumnIndex == -1 && fileColumn.IsReadonly == false)
                {
                    listError.Add($@"Coluna ""{fileColumn.Name}"" não encontrada");
                }
            }

            if (listError.Count > 0)
            {
                // The message lists each missing column, e.g. Coluna "Marca" não encontrada,
                // Coluna "NCM" não encontrada.
                throw new InvalidOperationException($"O arquivo enviado não possui as mesmas colunas do arquivo modelo.\r\n {string.Join(", ", listError)}");
            }


            // RowNumber counts data rows from 1; the header is not a row of the DataTable.
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                var itemXLS = new MarketplaceItemXls();
                itemXLS.RowNumber = (i + 1);
                itemsList.Add(itemXLS);

                try
                {
                    System.Data.DataRow row;

                    row = dataTable.Rows[i];

                    // Empty rows stay in the list but get empty SellMarketplace and Unit so the
                    // later checks, which call ToLower and ToUpper on those two fields, do not hit
                    // null. Such a row still fails the required "Vender no Marketplace" and "Tipo"
                    // checks and therefore counts as an error row.
                    if(Database.IsDataRowEmpty(row, dataTable.Columns.Count))
                    {
                        itemXLS.SellMarketplace = string.Empty;
                        itemXLS.Unit = string.Empty;
                        continue;
                    }

                    // Every field arrives as a trimmed string; an empty cell comes back as ""
                    // because DBNull.ToString() returns an empty string.
                    GetRowValue(FileCollumnTypes.InternalCode, fileColumnsList, row, out MarketplaceItemBusiness.FileCollumn fileColumn, out string rowValue);
                    itemXLS.InternalCode = rowValue;

                    GetRowValue(FileCollumnTypes.BarCode, fileColumnsList, row, out fileColumn, out rowValue);
                    itemXLS.BarCode = rowValue;

                    GetRowValue(FileCollumnTypes.ItemName, fileColumnsList, row, out fileColumn, out rowValue);
                    itemXLS.ItemName = rowValue;

                    GetRowValue(FileCollumnTypes.Brand, fileColumnsList, row, out fileColumn, out rowValue);
                    itemXLS.Brand = rowValue;

                    GetRowValue(FileCollumnTypes.Unit, fileColumnsList, row, out fileColumn, out rowValue);
                    itemXLS.Unit = rowValue;

                    GetRowValue(FileCollumnTypes.MovementStock, fileColumnsList, row, out fileColumn, out rowValue);
                    itemXLS.MovementStock = rowValue;

                    GetRowValue(FileCollumnTypes.QuantityStock, fileColumnsList, row, out fileColumn, out rowValue);
                    itemXLS.QuantityStock = rowValue;

                    GetRowValue(FileCollumnTypes.MarketplacePrice, fileColumnsList, row, out fileColumn, out rowValue);
                    itemXLS.MarketplacePrice = rowValue;

                    GetRowValue(FileCollumnTypes.Height, fileColumnsList, row, out fileColumn, out rowValue);
                    itemXLS.Heigth = rowValue;

                    GetRowValue(FileCollumnTypes.Width, fileColumnsList, row, out fileColumn, out rowValue);
                    itemXLS.Width = rowValue;

                    GetRowValue(FileCollumnTypes.Depth, fileColumnsList, row, out fileColumn, out rowValue);
                    itemXLS.Depth = rowValue;

                    GetRowValue(FileCollumnTypes.Weight, fileColumnsList, row, out fileColumn, out rowValue);
                    itemXLS.Weight = rowValue;

                    GetRowValue(FileCollumnTypes.SellMarketplace, fileColumnsList, row, out fileColumn, out rowValue);
                    itemXLS.SellMarketplace = rowValue;

                    GetRowValue(FileCollumnTypes.Type, fileColumnsList, row, out fileColumn, out rowValue);
                    itemXLS.Type = rowValue;

                    GetRowValue(FileCollumnTypes.NCM, fileColumnsList, row, out fileColumn, out rowValue);
                    itemXLS.Ncm = rowValue;

                    GetRowValue(FileCollumnTypes.Origin, fileColumnsList, row, out fileColumn, out rowValue);
                    itemXLS.Origin = rowValue;

                    GetRowValue(FileCollumnTypes.CEST, fileColumnsList, row, out fileColumn, out rowValue);
                    itemXLS.Cest = rowValue;
 
                    GetRowValue(FileCollumnTypes.Image1, fileColumnsList, row, out fileColumn, out rowValue);
                    itemXLS.Image1 = rowValue;

                    GetRowValue(FileCollumnTypes.Image2, fileColumnsList, row, out fileColumn, out rowValue);
                    itemXLS.Image2 = rowValue;

                    GetRowValue(FileCollumnTypes.Image3, fileColumnsList, row, out fileColumn, out rowValue);
                    itemXLS.Image3 = rowValue;

                    GetRowValue(FileCollumnTypes.Image4, fileColumnsList, row, out fileColumn, out rowValue);
                    itemXLS.Image4 = rowValue;

                    GetRowValue(FileCollumnTypes.Description, fileColumnsList, row, out fileColumn, out rowValue);
                    itemXLS.Description = rowValue;
                }
                catch (Exception exc)
                {
                    // Any failure while reading a row stops the whole validation with the 1-based
                    // row number and the original message, e.g. "Erro ao processar a linha 7 do
                    // arquivo -- ...".
                    throw new InvalidOperationException($"Erro ao processar a linha { (i + 1) } do arquivo -- { exc.Message }");
                }
            }

            // Fires only when the table has no data rows at all, since empty rows are still added
            // to the list above.
            if (itemsList.Count == 0)
                throw new InvalidOperationException($"Arquivo inválido, nenhuma linha preenchida");

            //validações
          
            itemsList.ForEach(a => a.Error = "");

            // Código Interno está duplicado em mais de um Item
            var duplicateInternalCode = itemsList.Where(a => !String.IsNullOrEmpty(a.InternalCode)).GroupBy(a => a.InternalCode)
                                                                                                   .Where(g => g.Count() > 1)
                                                                                                   .Select(g => g.Key)
                                                                                                   .ToList();

            // Internal code duplicates are found with the default case-sensitive comparer across
            // all rows, but only rows selling on the marketplace ("sim" after ToLower) are
            // flagged. If rows 2 and 5 share code "A1" and row 5 says NÃO, only row 2 gets the
            // message.
            itemsList.Where(a => duplicateInternalCode.Contains(a.InternalCode) && a.SellMarketplace.ToLower().Equals("sim")).ToList().ForEach(z =>
            {
                // Messages are appended with a " | " separator, so a row's first message starts
                // with " | ", e.g. " | Código Interno está duplicado em mais de um Item".
                z.Error = $"{z.Error} | Código Interno está duplicado em mais de um Item";
            });

            //Preenchimento do nome do item é obrigatório

            itemsList.Where(a => String.IsNullOrEmpty(a.ItemName) && a.SellMarketplace.ToLower().Equals("sim")).ToList().ForEach(z =>
            {
                // An item name is required only on rows selling on the marketplace.
                z.Error = $"{z.Error} | Preenchimento do nome do item é obrigatório";
            });

            // Nome do item está duplicado em mais de um Item
            var duplicateItemName = itemsList.Where(a => !String.IsNullOrEmpty(a.ItemName)).GroupBy(a => a.ItemName, StringComparer.CurrentCultureIgnoreCase)
                                                                                                   .Where(g => g.Count() > 1)
                                                                                                   .Select(g => g.Key)
                                                                                                   .ToList();

            // Name duplicates are compared case-insensitively and flagged on every row regardless
            // of SellMarketplace, so "Caneta" on a NÃO row and "CANETA" on a SIM row both get the
            // message.
            itemsList.Where(a => duplicateItemName.Contains(a.ItemName, StringComparer.CurrentCultureIgnoreCase)).ToList().ForEach(z =>
            {
                z.Error = $"{z.Error} | Nome do item está duplicado em mais de um Item";
            });

            // Preenchimento do preço do item é obrigatório

            itemsList.Where(a => RalsaZo.Library.Parser.ToDecimal(a.MarketplacePrice) == 0 && a.SellMarketplace.ToLower().Equals("sim") ).ToList().ForEach(z =>
            {
                // A price that Parser.ToDecimal reads as 0, such as "0", counts as missing on rows
                // selling on the marketplace.
                z.Error = $"{z.Error} | Preenchimento do preço do item é obrigatório";
            });

            // Código de Barras está duplicado em mais de um Item
            var duplicateBarCode = itemsList.Where(a => !String.IsNullOrEmpty(a.BarCode)).GroupBy(a => a.BarCode)
                                                                                                   .Where(g => g.Count() > 1)
                                                                                                   .Select(g => g.Key)
                                                                                                   .ToList();

            // Barcode duplicates use the default case-sensitive comparer and are flagged on every
            // row, whatever SellMarketplace says.
            itemsList.Where(a => duplicateBarCode.Contains(a.BarCode) ).ToList().ForEach(z =>
            {
                // Barcodes must be unique within the file because the database comparison below
                // looks items up by barcode; two rows with one barcode would both target the same
                // stored item.
                z.Error = $"{z.Error} | Código de Barras está duplicado em mais de um Item";
            });

            // Preencher a Unidade com um dos valores de Unidade cadastrados no sistema por exemplo: PEÇA

            var listUnits = new RalsaZo.DataAccess.Catalog.ItemUnitDataAccess(installAttributes, logger).List();
             // A unit must match a registered unit name case-insensitively, checked only on rows
             // selling on the marketplace. The three checks after this one assign Error outright
             // instead of appending, so for rows they match, earlier messages are replaced; their
             // order changes the text in the error sheet, not whether the row counts as an error.
             itemsList.Where(a => (!listUnits.Select(z => z.Name).Contains(a.Unit.ToUpper(), StringComparer.CurrentCultureIgnoreCase)) && a.SellMarketplace.ToLower().Equals("sim")).ToList()
                .ForEach(a => a.Error = $"{a.Error} | Preencher a Unidade com um dos valores de Unidade cadastrados no sistema por exemplo: Unidade");

            // Preencher o Campo Vende na Loja Virtual
            itemsList.Where(a => String.IsNullOrEmpty(a.SellMarketplace)).ToList()
                .ForEach(a => a.Error = $"Preenchimento do campo vender no marketplace é obrigatório");

            // Preencher o Campo Vende na Loja Virtual com sim ou não
            itemsList.Where(a => !String.IsNullOrEmpty(a.SellMarketplace) && (!a.SellMarketplace.Equals("SIM", StringComparison.CurrentCultureIgnoreCase) && !a.SellMarketplace.Equals("NÃO", StringComparison.CurrentCultureIgnoreCase))).ToList()
                .ForEach(a => a.Error = $"{a.Error} | O campo Vender no Marketplace deve ser preenchido com SIM ou NÃO");

            // Preencher o Campo movimenta estoque com sim, não ou vazio
            itemsList.Where(a => !String.IsNullOrEmpty(a.MovementStock) && (!a.MovementStock.Equals("SIM", StringComparison.CurrentCultureIgnoreCase) && !a.MovementStock.Equals("NÃO", StringComparison.CurrentCultureIgnoreCase))).ToList()
                .ForEach(a => a.Error = $"{a.Error} | Preenchimento do campo movimenta estoque permite apenas sim, não ou vazio");

            // Preencher o Campo Tipo

            itemsList.Where(a => String.IsNullOrEmpty(a.Type)).ToList()
                .ForEach(a => a.Error = $"Tipo é obrigatório");

            // Preencher o Campo Tipo com valores esperados
            itemsList.Where(a => !String.IsNullOrEmpty(a.Type) && GetTaxItemTypeValueByType(a.Type) == null).ToList()
                .ForEach(a => a.Error = $"Tipo Inválido");

            //Preenchimento do NCM é obrigatório
            itemsList.Where(a => String.IsNullOrEmpty(a.Ncm) && a.SellMarketplace.ToLower().Equals("sim")).ToList()
                .ForEach(a => a.Error = $"{a.Error} | NCM é obrigatório");

            // Campo NCM inválido
            var listNCM = new RalsaZo.Business.Tax.NcmBusiness(installAttributes, logger).List();
            // An NCM is valid only when it equals a stored NcmCode exactly as typed (after the
            // cell trim), checked only on rows selling on the marketplace; this check and the
            // later ones append to Error again.
            itemsList.Where(a => !String.IsNullOrWhiteSpace(a.Ncm) && !listNCM.Any(x => x.NcmCode == a.Ncm) && a.SellMarketplace.ToLower().Equals("sim")).ToList()
                .ForEach(a => a.Error = $"{a.Error} | NCM inválido");

            //Preenchimento da Origem é obrigatório
            itemsList.Where(a => String.IsNullOrEmpty(a.Origin) && a.SellMarketplace.ToLower().Equals("sim")).ToList()
                .ForEach(a => a.Error = $"{a.Error} | Origem é obrigatória");

            // Campo Origem (CST) inválido
            itemsList.Where(a => !String.IsNullOrWhiteSpace(a.Origin) && !VerifyCestValid(a.Origin) && a.SellMarketplace.ToLower().Equals("sim")).ToList()
                .ForEach(a => a.Error = $"{a.Error} | Origem Inválida (CST)");

            //Algumas colunas tem validações especiais
            itemsList.Where(a => a.SellMarketplace.ToLower().Equals("sim") &&
                                 ((!string.IsNullOrWhiteSpace(a.Image1) && !ValidExtensionImage(a.Image1)) ||
                                 (!string.IsNullOrWhiteSpace(a.Image2) &&  !ValidExtensionImage(a.Image2)) ||
                                 (!string.IsNullOrWhiteSpace(a.Image3) &&  !ValidExtensionImage(a.Image3)) ||
                                 (!string.IsNullOrWhiteSpace(a.Image4) &&  !ValidExtensionImage(a.Image4))) ).ToList()
                .ForEach(a => a.Error = $"{a.Error} | A url da imagem precisa ter uma extensão .jpeg ou .png");

            //algumas colunas não podem ser repetidas com referências que não estão vazias na mesma linha
            itemsList.Where(a => a.AreImageDuplicate(a) && a.SellMarketplace.ToLower().Equals("sim")).ToList()
                .ForEach(x => x.Error = $"{x.Error}  | Imagem duplicada");

            // A barcode is required on rows selling on the marketplace, because the database
            // comparison and later update look items up by it.
            itemsList.Where(a => String.IsNullOrEmpty(a.BarCode) && a.SellMarketplace.ToLower().Equals("sim")).ToList()
                .ForEach(a => a.Error = $"{a.Error} | Preenchimento do código de barras é obrigatório");

            //algumas colunas não podem ser repetidas com referências que não estão vazias na mesma linha
            itemsList.Where(a => a.AreImageDuplicate(a) && a.SellMarketplace.ToLower().Equals("sim")).ToList()
                .ForEach(x => x.Error = $"{x.Error}  | Imagem duplicada");

            //verificar se barcode ta vazio
            itemsList.Where(a => String.IsNullOrEmpty(a.BarCode) && a.SellMarketplace.ToLower().Equals("sim")).ToList()
                .ForEach(a => a.Error = $"{a.Error} | Preenchimento do código de barras é obrigatório");

            // Used only for barcode lookups in the database comparison below.
            RalsaZo.Business.Catalog.ItemBusiness itemBusiness = new RalsaZo.Business.Catalog.ItemBusiness(installAttributes, logger);

            // Counts every row, including empty and failing ones.
            importInfo.ItemQuantity = itemsList.Count;

            // When checkInDatabase is false, RecordOperation keeps whatever MarketplaceItemXls
            // starts with and no row is compared with stored items.
            if (checkInDatabase)
            {
                RalsaZo.Models.Catalog.Item item = null;

                // Only rows without error text are compared; failing rows keep their initial
                // RecordOperation.
                foreach (var itemXls in itemsList.Where(a => String.IsNullOrWhiteSpace(a.Error)))
                {
                    List<string> diffFields = new List<string>();
                    // Every compared row starts as NoChange and is promoted below only when the
                    // lookup or comparison gives a reason.
                    itemXls.RecordOperation = RecordOperations.NoChange;

                    if (String.IsNullOrEmpty(itemXls.Error))
                    {
                        item = null;

                        // The barcode alone decides which stored item a row updates; a matching
                        // barcode means Update even if the internal code differs.
                        item = itemBusiness.GetByBarcode(itemXls.BarCode);

                        if (item == null)
                        {
                            itemXls.ItemID = null;
                            // No stored item with this barcode: the row will be inserted as a new
                            // item with no ItemID.
                            itemXls.RecordOperation = RecordOperations.Insert;
                        }
                        else
                        {
                            itemXls.ItemID = item.ItemID;
                            // Renders the stored item into the same string form as a sheet row so
                            // AreEqual compares like with like. The differing field names it
                            // returns are later parsed by UpdateForImport, which takes the text
                            // before the first "(" of each entry as the field name, so the two
                            // must agree on that format.
                            var itemMktp = this.buildItemXls(item);

                            if (!itemMktp.AreEqual(itemXls, out diffFields))
                            {
                                itemXls.RecordOperation = RecordOperations.Update;
                                itemXls.RecordDifferentFields = diffFields;
                            }

                        }
                    }
                }
            }

            importInfo.ItemQuantity = itemsList.Count;
            // Rows whose Error is null, empty or whitespace are counted as valid; everything else
            // counts as an error.
            importInfo.ErrorsQuantity = itemsList.Where(a => !String.IsNullOrWhiteSpace(a.Error)).Count();
            importInfo.ItemsMarketplace = itemsList;

            importInfo.ValidationMessages = new List<RalsaZo.Models.General.ImportValidationMessage>();

            // Each operation count includes only error-free rows and adds a summary message in
            // singular or plural, e.g. 1 gives "Será incluido 1 Item" and 3 give "Serão incluidos
            // 3 itens".
            importInfo.InsertQuantity = importInfo.ItemsMarketplace.Where(a => String.IsNullOrEmpty(a.Error) && a.RecordOperation == RecordOperations.Insert).Count();
            if (importInfo.InsertQuantity > 0)
            {
                importInfo.ValidationMessages.Add(new RalsaZo.Models.General.ImportValidationMessage()
                {
                    Messages = (importInfo.InsertQuantity == 1 ? $"Será incluido 1 Item" : $"Serão incluidos {importInfo.InsertQuantity} itens")
                });
            }

            importInfo.UpdateQuantity = importInfo.ItemsMarketplace.Where(a => String.IsNullOrEmpty(a.Error) && a.RecordOperation == RecordOperations.Update).Count();
            if (importInfo.UpdateQuantity > 0)
            {
                importInfo.ValidationMessages.Add(new RalsaZo.Models.General.ImportValidationMessage()
                {
                    Messages = (importInfo.UpdateQuantity == 1 ? $"Será atualizado 1 Item" : $"Serão atualizados {importInfo.UpdateQuantity} itens")
                });
            }

            // Delete rows are counted and summarised the same way as the other operations.
            importInfo.DeleteQuantity = importInfo.ItemsMarketplace.Where(a => String.IsNullOrEmpty(a.Error) && a.RecordOperation == RecordOperations.Delete).Count();
            if (importInfo.DeleteQuantity > 0)
            {
                importInfo.ValidationMessages.Add(new RalsaZo.Models.General.ImportValidationMessage()
                {
                    Messages = (importInfo.DeleteQuantity == 1 ? $"Será excluído 1 Item" : $"Serão excluídos {importInfo.DeleteQuantity} itens")
                });
            }

            // Rows that match their stored item get the "Não será alterado" summary.
            importInfo.NoChangesQuantity = importInfo.ItemsMarketplace.Where(a => String.IsNullOrEmpty(a.Error) && a.RecordOperation == RecordOperations.NoChange).Count();
            if (importInfo.NoChangesQuantity > 0)
            {
                importInfo.ValidationMessages.Add(new RalsaZo.Models.General.ImportValidationMessage()
                {
                    Messages = (importInfo.NoChangesQuantity == 1 ? $"Não será alterado 1 Item" : $"Não serão alterados {importInfo.NoChangesQuantity} itens")

                });
            }
            
            return importInfo;
        }
        
 
        /// <summary>
        /// A case-sensitive substring test anywhere in the text: "foto.jpg?v=2" passes and
        /// "FOTO.JPG" fails. ".jpg" is accepted although the error message names only .jpeg and
        /// .png.
        /// </summary>
        private bool ValidExtensionImage(string urlImage)
        {
           if (urlImage.Contains(".jpg") || urlImage.Contains(".jpeg") || urlImage.Contains(".png"))
            {
                return true;
            }
                        
            return false;
        }

        /// <summary>
        /// Writes MarketplaceItemXls rows to a workbook and returns its bytes: legacy .xls (HSSF)
        /// unless the file type is Xlsx, which switches to XSSF. The header uses the same texts
        /// ListFileColumns looks for, so the output can be uploaded again; column positions follow
        /// the header list below, not the FileCollumnTypes values.
        /// </summary>
        public byte[] ExportSheet(DownloadFileInfo downloadFileInfo, List<MarketplaceItemXls> list, bool showErrorsColumn = false)
        {
            NPOI.SS.UserModel.IWorkbook workBook = new NPOI.HSSF.UserModel.HSSFWorkbook();

            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                workBook = new NPOI.XSSF.UserModel.XSSFWorkbook();
            }
            var sheet = workBook.CreateSheet("Plan 1");

            //Header da sheet e estilo
            int currentRowNumber = 0;

            var row = sheet.CreateRow(currentRowNumber);

            NPOI.SS.UserModel.IFont font = workBook.CreateFont();
            font.FontHeightInPoints = 12;
            font.FontName = "Arial";
            font.IsBold = true;

            // Header style: bold 12-point Arial, centred on a solid 25% grey fill.
            NPOI.SS.UserModel.ICellStyle cellStyleBlack = workBook.CreateCellStyle();
            cellStyleBlack.FillForegroundColor = NPOI.HSSF.Util.HSSFColor.Grey25Percent.Index;
            cellStyleBlack.FillPattern = NPOI.SS.UserModel.FillPattern.SolidForeground;
            cellStyleBlack.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            cellStyleBlack.SetFont(font);



            List<RalsaZo.Models.Common.ExportColumnInfo> columns = new List<ExportColumnInfo>();
            columns.Add(new ExportColumnInfo { Name = "Código Interno"});
            columns.Add(new ExportColumnInfo { Name = "Código de Barras"});
            columns.Add(new ExportColumnInfo { Name = "Nome no Marketplace"});
            columns.Add(new ExportColumnInfo { Name = "Marca"});
            columns.Add(new ExportColumnInfo { Name = "Unidade"});
            columns.Add(new ExportColumnInfo { Name = "Movimenta Estoque"});
            columns.Add(new ExportColumnInfo { Name = "Quantidade Estoque"});
            columns.Add(new ExportColumnInfo { Name = "Preço Marketplace"});
            columns.Add(new ExportColumnInfo { Name = "Altura (cm)" });
            columns.Add(new ExportColumnInfo { Name = "Largura (cm)"});
            columns.Add(new ExportColumnInfo { Name = "Profundidade (cm)"});
            columns.Add(new ExportColumnInfo { Name = "Peso (Kg)"});
            columns.Add(new ExportColumnInfo { Name = "Vender no Marketplace" });
            columns.Add(new ExportColumnInfo { Name = "Tipo"});
            columns.Add(new ExportColumnInfo { Name = "NCM"});
            columns.Add(new ExportColumnInfo { Name = "Origem"});
            columns.Add(new ExportColumnInfo { Name = "CEST"});
            columns.Add(new ExportColumnInfo { Name = "Image1"});
            columns.Add(new ExportColumnInfo { Name = "Image2" });
            columns.Add(new ExportColumnInfo { Name = "Image3"});
            columns.Add(new ExportColumnInfo { Name = "Image4"});
            columns.Add(new ExportColumnInfo { Name = "Descrição do Produto"});

            // The header "Erros" matches the read-only Errors column, so an error sheet passes the
            // header check when it is uploaded again after fixes.
            if (showErrorsColumn)
            {
                columns.Add(new ExportColumnInfo { Name = "Erros" });
            }

            for (int i = 0; i < columns.Count; i++)
            {
                NPOI.SS.UserModel.ICell cell = row.CreateCell(i);
                cell.SetCellValue(columns[i].Name);
                cell.CellStyle = cellStyleBlack;
            }

            foreach (var item in list)
            {
                currentRowNumber++;
                row = sheet.CreateRow(currentRowNumber);

                // Cell positions 0 to 21 must stay in the same order as the header names added
                // above, since the header text is what identifies each column on re-import.
                row.CreateCell(0).SetCellValue(item.InternalCode);
                row.CreateCell(1).SetCellValue(item.BarCode);
                row.CreateCell(2).SetCellValue(item.ItemName);
                row.CreateCell(3).SetCellValue(item.Brand);
                row.CreateCell(4).SetCellValue(item.Unit);
                row.CreateCell(5).SetCellValue(item.MovementStock);
                row.CreateCell(6).SetCellValue(item.QuantityStock);
                row.CreateCell(7).SetCellValue(item.MarketplacePrice);
                row.CreateCell(8).SetCellValue(item.Heigth);
                row.CreateCell(9).SetCellValue(item.Width);
                row.CreateCell(10).SetCellValue(item.Depth);
                row.CreateCell(11).SetCellValue(item.Weight);
                row.CreateCell(12).SetCellValue(item.SellMarketplace);
                row.CreateCell(13).SetCellValue(item.Type);
                row.CreateCell(14).SetCellValue(item.Ncm);
                row.CreateCell(15).SetCellValue(item.Origin);
                row.CreateCell(16).SetCellValue(item.Cest);
                row.CreateCell(17).SetCellValue(item.Image1);
                row.CreateCell(18).SetCellValue(item.Image2);
                row.CreateCell(19).SetCellValue(item.Image3);
                row.CreateCell(20).SetCellValue(item.Image4);
                row.CreateCell(21).SetCellValue(item.Description);

                if (showErrorsColumn)
                {
                    row.CreateCell(22).SetCellValue(item.Error);
                }
            }

            // Pads the sheet to at least row 12 with blank-looking cells: with three items, rows 4
            // to 12 get a single space in their first two cells; with 15 items nothing is added.
            while (currentRowNumber < 12 )
            {
                currentRowNumber++;
                row = sheet.CreateRow(currentRowNumber);

                row.CreateCell(0).SetCellValue(" ");
                row.CreateCell(1).SetCellValue(" ");
            }

            // Autosizing runs after all rows exist so each width fits the longest value, header
            // included.
            for (int i = 0; i < columns.Count; i++)
            {
                sheet.AutoSizeColumn(i);
            }

            byte[] bytes;


            // The workbook is serialised into memory and returned as a byte array; nothing is
            // written to disk.
            using (MemoryStream memoryStream = new MemoryStream())
            {
                workBook.Write(memoryStream);
                bytes = memoryStream.ToArray();
            }

            return bytes;
        }

        /// <summary>
        /// Defines the expected headers for import. A new list is built on each call because
        /// ValidateImportFile writes ColumnIndex into these objects; every column is required
        /// except "Erros".
        /// </summary>
        public List<FileCollumn> ListFileColumns()
        {
            List<FileCollumn> fileColumnsList = new List<FileCollumn>() {
                new FileCollumn(FileCollumnTypes.InternalCode, "Código Interno",false),
                new FileCollumn(FileCollumnTypes.BarCode, "Código de Barras",false),
                new FileCollumn(FileCollumnTypes.ItemName, "Nome no Marketplace",false),
                new FileCollumn(FileCollumnTypes.Brand, "Marca",false),
                new FileCollumn(FileCollumnTypes.Unit, "Unidade",false),
                new FileCollumn(FileCollumnTypes.MovementStock, "Movimenta Estoque",false),
                new FileCollumn(FileCollumnTypes.QuantityStock, "Quantidade Estoque",false),
                new FileCollumn(FileCollumnTypes.MarketplacePrice, "Preço Marketplace",false),
                new FileCollumn(FileCollumnTypes.Height, "Altura (cm)",false),
                new FileCollumn(FileCollumnTypes.Width, "Largura (cm)",false),
                new FileCollumn(FileCollumnTypes.Depth, "Profundidade (cm)",false),
                new FileCollumn(FileCollumnTypes.Weight, "Peso (Kg)",false),
                new FileCollumn(FileCollumnTypes.SellMarketplace, "Vender no Marketplace",false),
                new FileCollumn(FileCollumnTypes.Type, "Tipo",false),
                new FileCollumn(FileCollumnTypes.NCM, "NCM",false),
                new FileCollumn(FileCollumnTypes.Origin, "Origem",false),
                new FileCollumn(FileCollumnTypes.CEST, "CEST",false),
                new FileCollumn(FileCollumnTypes.Description, "Descrição do Produto",false),
                new FileCollumn(FileCollumnTypes.Image1, "Image1",false),
                new FileCollumn(FileCollumnTypes.Image2, "Image2",false),
                new FileCollumn(FileCollumnTypes.Image3, "Image3",false),
                new FileCollumn(FileCollumnTypes.Image4, "Image4",false),
                new FileCollumn(FileCollumnTypes.Errors, "Erros",true),
            };

            return fileColumnsList;
        }

        /// <summary>
        /// Returns the first column of the requested type; when required is false a missing type
        /// yields null instead of an exception.
        /// </summary>
        private FileCollumn FindFileColumn(FileCollumnTypes columnType, List<FileCollumn> list, bool required = true)
        {
            var column = list.FirstOrDefault(a => a.ColumnType == columnType);

            if (column == null && required)
            {
                throw new InvalidOperationException($"Collumn { columnType } not configured in list");
            }
            return column;
        }

        /// <summary>
        /// Reads one cell as a trimmed string. It dereferences the found column directly, so the
        /// requested type must be present in the list and its ColumnIndex already resolved, which
        /// the header check in ValidateImportFile guarantees for every required column.
        /// </summary>
        private void GetRowValue(FileCollumnTypes fileCollumnType, List<FileCollumn> fileColumnsList, System.Data.DataRow row, out FileCollumn fileCollumn, out string rowValue)
        {
            fileCollumn = FindFileColumn(fileCollumnType, fileColumnsList, false);

            rowValue = row[fileCollumn.ColumnIndex].ToString().Trim();
        }

        /// <summary>
        /// Renders a stored catalog item as the strings a sheet row would hold, for comparison with
        /// an uploaded row. Zero dimensions become empty strings, so a blank cell, which
        /// InsertForImport stores as 0, compares equal to what is stored.
        /// </summary>
        public MarketplaceItemXls buildItemXls(RalsaZo.Models.Catalog.Item item)
        {
            Brand brand = null;
            // The unit is fetched by id and its name is dereferenced below, so the item's
            // ItemUnitID must refer to an existing unit.
            ItemUnit itemUnit = new RalsaZo.DataAccess.Catalog.ItemUnitDataAccess(installAttributes, logger).Get(item.ItemUnitID);

            if (item.BrandID != null)
            {
                brand = new RalsaZo.DataAccess.Catalog.BrandDataAccess(installAttributes, logger).Get(item.BrandID.Value);
            }

            RalsaZo.Models.Marketplace.MarketplaceItemSubcategory marketplaceSubcategory = null;

            if (item.MarketplaceSubcategoryID != null)
            {
                marketplaceSubcategory = new RalsaZo.DataAccess.Marketplace.MarketplaceItemSubcategoryDataAccess(installAttributes, logger).Get(item.MarketplaceSubcategoryID, "");

            }
           
            MarketplaceItemXls marketplaceItemXls = new RalsaZo.Models.Marketplace.MarketplaceItemXls();

            marketplaceItemXls.InternalCode = item.InternalCode;
            marketplaceItemXls.BarCode = item.BarCode;
            marketplaceItemXls.Brand = brand != null ? brand.Name : string.Empty;
            marketplaceItemXls.Description =  item.Description;
            marketplaceItemXls.Unit = itemUnit.Name.ToUpper();
            marketplaceItemXls.Depth = item.Length == 0 ? string.Empty : item.Length.ToString();
            marketplaceItemXls.Heigth = item.Heigth == 0 ? string.Empty : item.Heigth.ToString();
            marketplaceItemXls.Width = item.Width == 0 ? string.Empty : item.Width.ToString();
            marketplaceItemXls.Weight = item.GrossWeith == 0 ? string.Empty : item.GrossWeith.ToString();
            // Booleans are rendered as "SIM" and "NÃO", the same values the sheet accepts.
            marketplaceItemXls.SellMarketplace = item.MarketplaceActive ? "SIM" : "NÃO";
            marketplaceItemXls.MovementStock = item.InStock ? "SIM" : "NÃO";
            // Decimals are rendered with the current culture and their stored scale, e.g. 12.50m
            // becomes "12,50" under pt-BR and "12.50" under the invariant culture.
            marketplaceItemXls.QuantityStock = item.StockCurrent.ToString();
            marketplaceItemXls.ItemName = item.EcommerceName;
            marketplaceItemXls.MarketplacePrice = item.MarketplacePrice.ToString();
            // A missing TaxItemTypeID is treated as 0, which GetTaxItemTypeValueByInItemType
            // renders as an empty string.
            marketplaceItemXls.Type = GetTaxItemTypeValueByInItemType(item.TaxItemTypeID.HasValue ? item.TaxItemTypeID.Value : 0);
            marketplaceItemXls.Ncm = item.Ncm != null ? item.Ncm.NcmCode : null;
            // Origin is taken from CstID, using the same texts as the import.
            var dictCest = new Dictionary<int, string>() { { 0, "nacional" }, { 1, "estrangeira - importacao direta" }, { 2, "estrangeira - adquirida no mercado interno" } };
            // A CstID outside the three known keys, or a null CstID, leaves Origin null.
            marketplaceItemXls.Origin = item.CstID != null && dictCest.ContainsKey(Convert.ToInt32(item.CstID)) ? dictCest[Convert.ToInt32(item.CstID)] : null;
            marketplaceItemXls.Cest = item.Cest != null ? item.Cest.CestCode : null;

            if(item.ItemImageList != null)
            {
                // Image columns take the stored images in list order, preferring OriginalUrlImage
                // and falling back to Image; slots beyond the list become "". When the list itself
                // is null all four stay null.
                marketplaceItemXls.Image1 = item.ItemImageList.Count > 0 ? !string.IsNullOrEmpty(item.ItemImageList[0].OriginalUrlImage) ? item.ItemImageList[0].OriginalUrlImage : item.ItemImageList[0].Image : "";
                marketplaceItemXls.Image2 = item.ItemImageList.Count > 1 ? !string.IsNullOrEmpty(item.ItemImageList[1].OriginalUrlImage) ? item.ItemImageList[1].OriginalUrlImage : item.ItemImageList[1].Image : "";
                marketplaceItemXls.Image3 = item.ItemImageList.Count > 2 ? !string.IsNullOrEmpty(item.ItemImageList[2].OriginalUrlImage) ? item.ItemImageList[2].OriginalUrlImage : item.ItemImageList[2].Image : "";
                marketplaceItemXls.Image4 = item.ItemImageList.Count > 3 ? !string.IsNullOrEmpty(item.ItemImageList[3].OriginalUrlImage) ? item.ItemImageList[3].OriginalUrlImage : item.ItemImageList[3].Image : "";
            }
            return marketplaceItemXls;
        }

        /// <summary>
        /// Inverse of GetTaxItemTypeValueByType: maps a stored type id to the label the sheet uses.
        /// Ids without a case, 0 included, give an empty string.
        /// </summary>
        private string GetTaxItemTypeValueByInItemType(int inItemType)
        {
            switch (inItemType)
            {
                case 1:
                    return "Mercadoria para Revenda";

                case 2:
                    return "Matéria-Prima";

                case 3:
                    return "Embalagem";

                case 4:
                    return "Produto em Processo";

                case 5:
                    return "Produto Acabado";

                case 6:
                    return "Subproduto";

                case 7:
                    return "Produto Intermediário";

                case 8:
                    return "Material de Uso e Consumo";

                case 9:
                    return "Ativo Imobilizado";

                case 10:
                    return "Serviços";

                case 11:
                    return "Outros Insumos";

                case 12:
                    return "Outras";

                case 16:
                    return "Garrafa";

                default:
                    return "";
            }
        }

        /// <summary>
        /// Accepts exactly the three origin texts that InsertForImport and UpdateForImport map to
        /// CstID, compared after ToUpper with the current culture, so "Nacional" and "NACIONAL"
        /// both pass but "importação direta" with accents does not.
        /// </summary>
        private bool VerifyCestValid(string cest)
        {
            switch (cest.ToUpper())
            {
                case "NACIONAL":
                    return true;
                case "ESTRANGEIRA - IMPORTACAO DIRETA":
                    return true;
                case "ESTRANGEIRA - ADQUIRIDA NO MERCADO INTERNO":
                    return true;
                default:
                    return false;
            }
        }


        /// <summary>
        /// Maps a sheet type label to its id after ToUpper with the current culture, e.g.
        /// "matéria-prima" becomes "MATÉRIA-PRIMA" and gives 2. Unknown labels give null, which
        /// validation reports as "Tipo Inválido".
        /// </summary>
        private int? GetTaxItemTypeValueByType(string Type)
        {
            switch (Type.ToUpper())
            {
                case "MERCADORIA PARA REVENDA":
                    return 1;

                case "MATÉRIA-PRIMA":
                    return 2;

                case "EMBALAGEM":
                    return 3;

                case "PRODUTO EM PROCESSO":
                    return 4;

                case "PRODUTO ACABADO":
                    return 5;

                case "SUBPRODUTO":
                    return 6;

                case "PRODUTO INTERMEDIÁRIO":
                    return 7;

                case "MATERIAL DE USO E CONSUMO":
                    return 8;

                case "ATIVO IMOBILIZADO":
                    return 9;


                case "SERVIÇOS":
                    return 10;

                case "OUTROS INSUMOS":
                    return 11;

                case "OUTRAS":
                    return 12;

                case "GARRAFA":
                    return 16;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Second phase of the import. Reads the validation result cached under this client and
        /// process id, then inserts rows marked Insert and updates rows marked Update, skipping
        /// NoChange and Delete. The first failing row stops the loop and is rethrown as
        /// InvalidOperationException with its message.
        /// </summary>
        public void ImportXlsUsingUrl(string processId)
        {
            string cacheKey = string.Format(CACHE_KEY_VALIDATION, installAttributes.ClientId, processId);
            RalsaZo.Models.General.ImportTableValidate result;
            Stopwatch sw = Stopwatch.StartNew();

            try
            {
                sw = Stopwatch.StartNew();
                // Any exception from the cache read is treated the same way as a missing entry and
                // asks the user to restart.
                result = RalsaZo.Utils.RedisHelper.GetCache<RalsaZo.Models.General.ImportTableValidate>(logger, cacheKey);
                sw.Stop();
            }
            catch (Exception exc)
            {
                logger.WriteMessage($" Importação Itens para o marketplace -- O resultado da validação do arquivo não estava no Redis, o usuário pode ter demorado de mais para concluir o processo", $"ProccessID={processId}, CacheKey={cacheKey}, MaxCache={EXPIRATION_MINUTES_CACHE_VALIDATION} minutes", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
                throw new InvalidOperationException($"Erro ao recuperar a chave do processo de importação, tente reiniciar o processo", exc);
            }

            // A null result means the key was never written or has expired after
            // EXPIRATION_MINUTES_CACHE_VALIDATION minutes.
            if (result == null)
            {
                logger.WriteMessage($" Importação Itens para o marketplace -- O resultado da validação do arquivo não estava no Redis, o usuário pode ter demorado de mais para concluir o processo", $"ProccessID={processId}, CacheKey={cacheKey}, MaxCache={EXPIRATION_MINUTES_CACHE_VALIDATION} minutes", MethodBase.GetCurrentMethod());
                throw new InvalidOperationException($"Chave do processo de importação não encontrada tente reiniciar o processo");
            }

            // A cached result with no rows cannot be imported.
            if (result.ItemsMarketplace == null || result.ItemsMarketplace.Count == 0)
            {
                throw new InvalidOperationException($"Não há registros para importar");
            }

            foreach(var item in result.ItemsMarketplace)
            {
                // Only Insert and Update rows reach the database; each is timed and logged
                // individually.
                if (item.RecordOperation != RecordOperations.NoChange &&
                   item.RecordOperation != RecordOperations.Delete)
                {
                    if (item.RecordOperation == RecordOperations.Insert)
                    {
                        try
                        {
                            sw = Stopwatch.StartNew();                               
                            this.InsertForImport(item);
                            sw.Stop();

                            this.logger.WriteMessage($" Importação Itens para o marketplace -- item incluido", $"Item={JsonHelper.Serialize(item)}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
                        }
                        catch (Exception exc)
                        {
                            logger.WriteError(exc, $"Importar itens -- Erro ao inserir fornecedor -- { exc.Message }", $"item={JsonHelper.Serialize(item)}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
                            throw new InvalidOperationException($"Erro ao  inserir Item para o marketplace -- {exc.Message}", exc);
                        }
                    }
                    else if (item.RecordOperation == RecordOperations.Update)
                    {
                        try
                        {
                            sw = Stopwatch.StartNew();
                            this.UpdateForImport(item);
                            sw.Stop();
                            // The log lists the changed fields exactly as cached from the database
                            // comparison.
                            this.logger.WriteMessage($" Importação Itens para o marketplace -- item atualizado", $"Campos alterados={String.Join(", ", item.RecordDifferentFields)}, Item={JsonHelper.Serialize(item)}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
                        }
                        catch (Exception exc)
                        {
                            logger.WriteError(exc, $"Importar Itens para o marketplace -- Erro ao atualizar item -- { exc.Message }", $"Item={JsonHelper.Serialize(item)}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
                            throw new InvalidOperationException($"Erro ao atualizar Item ({item.ItemID}) -- { exc.Message }", exc);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a new catalog item from one validated sheet row. It finds or creates the brand,
        /// resolves the unit by name, parses numbers with Convert.ToDecimal, maps type, NCM, origin
        /// and CEST to ids, creates one image record per filled image column, and saves everything
        /// through ItemBusiness.
        /// </summary>
        public void InsertForImport(MarketplaceItemXls itemMktp)
        {
            var ncmList = new RalsaZo.Business.Tax.NcmBusiness(installAttributes, logger).List();
            var cestList = new RalsaZo.Business.Tax.CestBusiness(installAttributes, logger).List();
            // Same origin texts as buildItemXls and VerifyCestValid; the key becomes CstID.
            var dictCest = new Dictionary<int, string>() { { 0, "nacional" }, { 1, "estrangeira - importacao direta" }, { 2, "estrangeira - adquirida no mercado interno" } };
            var imageBusiness = new RalsaZo.Business.Image.ImageBusiness(installAttributes, logger);

            RalsaZo.Models.Catalog.Item item = new RalsaZo.Models.Catalog.Item();

            item.ItemImageList = new List<ItemImage>();

            item.ItemID = 0;
            // The sheet name is used for Name, EcommerceName and RalsaZoName alike.
            item.Name = itemMktp.ItemName;
            item.EcommerceName = itemMktp.ItemName;
            item.RalsaZoName = itemMktp.ItemName;
            item.BarCode = itemMktp.BarCode;
            item.InternalCode = itemMktp.InternalCode;
            item.ItemTypeID = 1;

            if (!String.IsNullOrEmpty(itemMktp.Brand))
            {
                var brandBusiness = new RalsaZo.Business.Catalog.BrandBusiness(installAttributes, logger);
                // The brand match here is an exact, case-sensitive Equals, so "acme" does not
                // reuse a stored "ACME" and a new brand is saved.
                var brand = brandBusiness.List().Where(x => x.Name.Equals(itemMktp.Brand)).FirstOrDefault();

                if (brand == null)
                {
                    brand = new RalsaZo.Models.Catalog.Brand();
                    brand.BrandID = 0;
                    brand.Name = itemMktp.Brand;
                    brand = brandBusiness.Save(brand);
                }
                
                item.Brand = brand;
                item.BrandID = brand.BrandID;
            }

            // The result of GetByName is dereferenced directly, so the unit name must match an
            // existing unit.
            var itemUnit = new RalsaZo.Business.Catalog.ItemUnitBusiness(installAttributes, logger).GetByName(itemMktp.Unit);
            item.ItemUnit = itemUnit;
            item.ItemUnitID = itemUnit.ItemUnitID;

            // Blank or "NÃO" (after ToUpper) turns stock movement off; any other text turns it on.
            if (String.IsNullOrEmpty(itemMktp.MovementStock) || itemMktp.MovementStock.ToUpper().Equals("NÃO"))
            {
                item.InStock = false;
            }
            else
            {
                item.InStock = true;
            }

            // Convert.ToDecimal parses with the thread's current culture, so the decimal separator
            // expected in the sheet follows the server culture; blanks become 0.
            item.StockCurrent = String.IsNullOrEmpty(itemMktp.QuantityStock) ? 0 : Convert.ToDecimal(itemMktp.QuantityStock);
            // Unlike the optional numbers, the price has no blank fallback: Convert.ToDecimal
            // throws FormatException on an empty string. The sale value is set to the same price.
            item.MarketplacePrice = Convert.ToDecimal(itemMktp.MarketplacePrice);
            item.SaleValue = Convert.ToDecimal(itemMktp.MarketplacePrice);
            item.Width = String.IsNullOrEmpty(itemMktp.Width) ? 0 : Convert.ToDecimal(itemMktp.Width);
            item.Heigth = String.IsNullOrEmpty(itemMktp.Heigth) ? 0 : Convert.ToDecimal(itemMktp.Heigth);
            item.GrossWeith = String.IsNullOrEmpty(itemMktp.Weight) ? 0 : Convert.ToDecimal(itemMktp.Weight);
            item.Length = String.IsNullOrEmpty(itemMktp.Depth) ? 0 : Convert.ToDecimal(itemMktp.Depth);
            item.Description = itemMktp.Description;
            // New items are always created active.
            item.IsActive = true;

            // Blank or "NÃO" keeps the item off the marketplace; any other text puts it on.
            if (String.IsNullOrEmpty(itemMktp.SellMarketplace) || itemMktp.SellMarketplace.ToUpper().Equals("NÃO"))
            {
                item.MarketplaceActive = false;
            }
            else
            {
                item.MarketplaceActive = true;
            }

            // An unrecognised type label falls back to the InItemType value of the new item.
            item.TaxItemTypeID = GetTaxItemTypeValueByType(itemMktp.Type) != null ? GetTaxItemTypeValueByType(itemMktp.Type) : item.InItemType;
            // Exact match on the NCM code; no match leaves NcmID null.
            item.NcmID = ncmList.Where(n => n.NcmCode.Equals(itemMktp.Ncm)).FirstOrDefault()?.NcmID;
            // FirstOrDefault on a dictionary yields a default pair with Key 0 when nothing
            // matches, so a blank or unknown origin is stored as CstID 0, the same as "nacional".
            item.CstID = dictCest.Where(o => o.Value.Equals(itemMktp.Origin, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault().Key;
            // Each stored CEST code is passed through RemoveSpecialCharacters before a
            // case-insensitive compare with the cell as typed; no match leaves CestID null.
            item.CestID = cestList.Where(o => StringExtensions.RemoveSpecialCharacters(o.CestCode, false, true, false, false).Equals(itemMktp.Cest, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault()?.CestID;

            
            //estou considerando o primeiro elemento da lista como principal

            if (!String.IsNullOrEmpty(itemMktp.Image1))
            {
                // Only filled columns create images, and only Image1 passes true as the last
                // argument; if Image1 is blank and Image2 is filled, the item gets one image,
                // created with false.
                var imageItem = imageBusiness.Create(0, 0, 0, itemMktp.Image1, false, true);
                item.ItemImageList.Add(imageItem);
            }

            if (!String.IsNullOrEmpty(itemMktp.Image2))
            {
                var imageItem = imageBusiness.Create(0, 0, 0, itemMktp.Image2, false, false);
                item.ItemImageList.Add(imageItem);
            }

            if (!String.IsNullOrEmpty(itemMktp.Image3))
            {
                var imageItem = imageBusiness.Create(0, 0, 0, itemMktp.Image3, false, false);

                item.ItemImageList.Add(imageItem);
            }

            if (!String.IsNullOrEmpty(itemMktp.Image4))
            {
                var imageItem = imageBusiness.Create(0, 0, 0, itemMktp.Image4, false, false);
                item.ItemImageList.Add(imageItem);
            }


            // ItemBusiness saves the item together with the image list built above.
            item = new RalsaZo.Business.Catalog.ItemBusiness(installAttributes, logger).Save(item);
        }

        /// <summary>
        /// Applies one validated Update row to its stored item. Only fields named in
        /// RecordDifferentFields are copied; an item that no longer exists is skipped without
        /// error. Every update clears MarketplacePublished before saving.
        /// </summary>
        public void UpdateForImport(MarketplaceItemXls itemMktp)
        {            
            var itemDataAccess = new RalsaZo.DataAccess.Catalog.ItemDataAccess(installAttributes, logger);
            // ItemID is set for every row the validation marked Update, so Value is read without a
            // check.
            var item = itemDataAccess.Get(itemMktp.ItemID.Value);

            if (item == null)
                return;

            if (item.ItemImageList == null)
            {
                item.ItemImageList = new List<ItemImage>();
            }

            var apiBrandDataAccess = new RalsaZo.DataAccess.Catalog.BrandDataAccess(installAttributes, logger);

            var imageBusiness = new RalsaZo.Business.Image.ImageBusiness(installAttributes, logger);

            var marketplaceItemSubcategoryDataAccess = new RalsaZo.DataAccess.Marketplace.MarketplaceItemSubcategoryDataAccess(installAttributes, logger).List();

            var ncmList = new RalsaZo.Business.Tax.NcmBusiness(installAttributes, logger).List();
            var cestList = new RalsaZo.Business.Tax.CestBusiness(installAttributes, logger).List();

            foreach (var field in itemMktp.RecordDifferentFields)
            {
                // Keeps the text before the first "(", upper-cased and trimmed: an entry starting
                // "Altura (cm)" gives "ALTURA" and "Peso (Kg)" gives "PESO". An entry with no "("
                // yields "" and matches no case, so that field is not applied.
                var fieldName = new System.Text.RegularExpressions.Regex("^(.*?)" + System.Text.RegularExpressions.Regex.Escape("(")).Match(field).Groups[1].Value.ToUpper().Trim();

                switch (fieldName)
                {
                    // Case labels must equal the upper-cased header text before any parenthesis,
                    // e.g. "Código Interno" becomes "CÓDIGO INTERNO".
                    case "CÓDIGO INTERNO":
                        item.InternalCode = itemMktp.InternalCode;
                        break;

                    case "CÓDIGO DE BARRAS":
                        item.BarCode = itemMktp.BarCode;
                        break;
                    case "NOME NO MARKETPLACE":
                        item.EcommerceName = itemMktp.ItemName;
                        break;
                    // Brands are matched case-insensitively here; when none matches, a new brand
                    // with the sheet's name is inserted through the data access layer and assigned
                    // to the item.
                    case "MARCA":
                        var brands = apiBrandDataAccess.List();

                        if (brands.Where(b => b.Name.Equals(itemMktp.Brand, StringComparison.CurrentCultureIgnoreCase)).Count() > 0)
                        {
                            item.Brand = brands.Where(b => b.Name.Equals(itemMktp.Brand, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                            item.BrandID = brands.Where(b => b.Name.Equals(itemMktp.Brand, StringComparison.CurrentCultureIgnoreCase)).Select(z => z.BrandID).FirstOrDefault();
                        }
                        else
                        {
                            var brand = new RalsaZo.Models.Catalog.Brand();
                            brand.Name = itemMktp.Brand;
                            apiBrandDataAccess.Insert(brand);
                            item.Brand = brand;
                            item.BrandID = brand.BrandID;
                        }
                        break;

                    case "UNIDADE":
                        // Resolves the unit through the data access layer and dereferences the
                        // result, so the name must match an existing unit.
                        var itemUnit = new RalsaZo.DataAccess.Catalog.ItemUnitDataAccess(installAttributes, logger).GetByName(itemMktp.Unit);
                        item.ItemUnit = itemUnit;
                        item.ItemUnitID = itemUnit.ItemUnitID;
                        break;
                    case "MOVIMENTA ESTOQUE":
                        if (String.IsNullOrEmpty(itemMktp.MovementStock) || itemMktp.MovementStock.ToUpper().Equals("NÃO"))
                        {
                            item.InStock = false;
                        }
                        else
                        {
                            item.InStock = true;
                        }
                        break;
                    case "QUANTIDADE ESTOQUE":
                        // Blank stock becomes 0; otherwise parsed with the current culture.
                        item.StockCurrent = !String.IsNullOrEmpty(itemMktp.QuantityStock) ? Convert.ToDecimal(itemMktp.QuantityStock) : 0;
                        break;
                    case "PREÇO MARKETPLACE":
                        // Only MarketplacePrice changes on update; SaleValue, which
                        // InsertForImport sets to the same price, is left as stored.
                        item.MarketplacePrice = Convert.ToDecimal(itemMktp.MarketplacePrice);
                        break;
                    case "ALTURA":
                        item.Heigth = String.IsNullOrEmpty(itemMktp.Heigth) ? 0 : Convert.ToDecimal(itemMktp.Heigth);
                        break;
                    case "LARGURA":
                        item.Width = String.IsNullOrEmpty(itemMktp.Width) ? 0 : Convert.ToDecimal(itemMktp.Width);
                        break;
                    case "PROFUNDIDADE":
                        item.Length = String.IsNullOrEmpty(itemMktp.Depth) ? 0 : Convert.ToDecimal(itemMktp.Depth);
                        break;
                    case "PESO":
                        item.GrossWeith = String.IsNullOrEmpty(itemMktp.Weight) ? 0 : Convert.ToDecimal(itemMktp.Weight);
                        break;
                    case "VENDER NO MARKETPLACE":
                        if (String.IsNullOrEmpty(itemMktp.SellMarketplace) || itemMktp.SellMarketplace.ToUpper().Equals("NÃO"))
                        {
                            item.MarketplaceActive = false;
                        }
                        else
                        {
                            item.MarketplaceActive = true;
                        }
                        break;
                    case "TIPO":
                        // An unrecognised type label falls back to the stored item's InItemType.
                        item.TaxItemTypeID = GetTaxItemTypeValueByType(itemMktp.Type) != null ? GetTaxItemTypeValueByType(itemMktp.Type) : item.InItemType;
                        break;
                    case "NCM":
                        // No matching NCM code leaves NcmID null.
                        item.NcmID = ncmList.Where(n => n.NcmCode.Equals(itemMktp.Ncm)).FirstOrDefault() == null ? null : ncmList.Where(n => n.NcmCode.Equals(itemMktp.Ncm)).FirstOrDefault()?.NcmID;
                        break;
                    case "ORIGEM":
                        var dictCest = new Dictionary<int, string>() { { 0, "nacional" }, { 1, "estrangeira - importacao direta" }, { 2, "estrangeira - adquirida no mercado interno" } };
                        // As in InsertForImport, an unknown or blank origin yields Key 0 from the
                        // default pair.
                        item.CstID = dictCest.Where(o => o.Value.Equals(itemMktp.Origin, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault().Key;
                        break;
                    case "CEST":
                        // Stored CEST codes are stripped with RemoveSpecialCharacters before the
                        // case-insensitive compare; no match leaves CestID null.
                        item.CestID = cestList.Where(o => StringExtensions.RemoveSpecialCharacters(o.CestCode, false, true, false, false).Equals(itemMktp.Cest, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault()?.CestID;
                        break;
                    case "DESCRIÇÃO DO PRODUTO":
                        item.Description = itemMktp.Description;
                        break;
                    case "IMAGE1":
                        // A slot is replaced only when its new URL matches no current image by
                        // OriginalUrlImage or Image, ignoring case. The stored image at that rank
                        // (persisted images ordered by ascending ImageID) is removed and the new
                        // one is added; e.g. with stored ids 10, 11 and 12, a changed Image1
                        // removes 10. A blank new value removes the image without adding one.
                        if (item.ItemImageList.Where(i => (!string.IsNullOrEmpty(i.OriginalUrlImage) && i.OriginalUrlImage.Equals(itemMktp.Image1, StringComparison.CurrentCultureIgnoreCase)) ||  i.Image.Equals(itemMktp.Image1, StringComparison.CurrentCultureIgnoreCase) ).Count() == 0 )
                        {
                            if (item.ItemImageList.Where(z => z.ImageID > 0).Count() > 0)
                            {
                                var hasImgToRemove = item.ItemImageList.Where(img => img.ImageID > 0).OrderBy(o => o.ImageID).FirstOrDefault();
                                item.ItemImageList.Remove(hasImgToRemove);
                            }

                            if (!String.IsNullOrEmpty(itemMktp.Image1))
                            {
                               // The new image is created for this item, and as on insert only the
                               // Image1 slot passes true as the last argument.
                               var itemImage = imageBusiness.Create(item.ItemID, 0, 0, itemMktp.Image1, false , true);
                               item.ItemImageList.Add(itemImage);
                            }
                        }
                        break;

                    case "IMAGE2":
                        if (item.ItemImageList.Where(i => (!string.IsNullOrEmpty(i.OriginalUrlImage) && i.OriginalUrlImage.Equals(itemMktp.Image2, StringComparison.CurrentCultureIgnoreCase)) || i.Image.Equals(itemMktp.Image2, StringComparison.CurrentCultureIgnoreCase)).Count() == 0 )
                        {
                            // Image2 targets the second persisted image by ImageID, so removal
                            // happens only when at least two exist.
                            if (item.ItemImageList.Where(z => z.ImageID > 0).Count() > 1)
                            {
                                var hasImgToRemove = item.ItemImageList.Where(img => img.ImageID > 0).OrderBy(o => o.ImageID).ToArray()[1];
                                item.ItemImageList.Remove(hasImgToRemove);
                            }

                            if (!String.IsNullOrEmpty(itemMktp.Image2))
                            {
                                var itemImage = imageBusiness.Create(item.ItemID, 0, 0, itemMktp.Image2, false, false);
                                item.ItemImageList.Add(itemImage);
                            }
                        }
                        break;
                    case "IMAGE3":
                        if (item.ItemImageList.Where(i => (!string.IsNullOrEmpty(i.OriginalUrlImage) && i.OriginalUrlImage.Equals(itemMktp.Image3, StringComparison.CurrentCultureIgnoreCase)) || i.Image.Equals(itemMktp.Image3, StringComparison.CurrentCultureIgnoreCase)).Count() == 0)
                        {
                            // Image3 targets the third persisted image by ImageID, so removal
                            // happens only when at least three exist.
                            if (item.ItemImageList.Where(z => z.ImageID > 0).Count() > 2)
                            {
                                var hasImgToRemove = item.ItemImageList.Where(img => img.ImageID > 0).OrderBy(o => o.ImageID).ToArray()[2];
                                item.ItemImageList.Remove(hasImgToRemove);
                            }

                            if (!String.IsNullOrEmpty(itemMktp.Image3))
                            {
                                var itemImage = imageBusiness.Create(item.ItemID, 0, 0, itemMktp.Image3, false, false);
                                item.ItemImageList.Add(itemImage);
                            }
                        }
                        break;
                    case "IMAGE4":

                        if (item.ItemImageList.Where(i => (!string.IsNullOrEmpty(i.OriginalUrlImage) && i.OriginalUrlImage.Equals(itemMktp.Image4, StringComparison.CurrentCultureIgnoreCase)) || i.Image.Equals(itemMktp.Image4, StringComparison.CurrentCultureIgnoreCase)).Count() == 0)
                        {
                            // Image4 targets the fourth persisted image by ImageID, so removal
                            // happens only when at least four exist.
                            if (item.ItemImageList.Where(z => z.ImageID > 0).Count() > 3)
                            {
                                var hasImgToRemove = item.ItemImageList.Where(img => img.ImageID > 0).OrderBy(o => o.ImageID).ToArray()[3];
                                item.ItemImageList.Remove(hasImgToRemove);
                            }

                            if (!String.IsNullOrEmpty(itemMktp.Image4))
                            {
                                var itemImage = imageBusiness.Create(item.ItemID, 0, 0, itemMktp.Image4, false, false);
                                item.ItemImageList.Add(itemImage);
                            }
                        }
                        break;
                }
            }
            // The published flag is cleared on every imported update, whichever fields changed.
            item.MarketplacePublished = false;
        
            itemDataAccess.Update(item);
        }
           
        /// <summary>
        /// Writes catalog items to a workbook with the same 22 headers the import expects, required
        /// headers on red and optional ones on grey. Brand and unit names are resolved from lists
        /// loaded once, numbers are written as numeric cells, and the sheet is padded to at least
        /// row 20.
        /// </summary>
        public byte[] Export(DownloadFileInfo downloadFileInfo, List<RalsaZo.Models.Catalog.ItemXls> list, IList<Permission> permissions, bool showErrors = false)
        {
            var configurationBusiness = new RalsaZo.Business.Configuration.PermissionConfigurationBusiness(installAttributes, logger);
            configurationBusiness.GetPermissionValue(permissions, EnumPermissions.Item_Marketplace);

            NPOI.SS.UserModel.IWorkbook workBook = new NPOI.HSSF.UserModel.HSSFWorkbook();

            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                workBook = new NPOI.XSSF.UserModel.XSSFWorkbook();
            }
            var sheet = workBook.CreateSheet("Plan 1");

            //Header da sheet e estilo
            int currentRowNumber = 0;

            var row = sheet.CreateRow(currentRowNumber);

            NPOI.SS.UserModel.ICell cell;

            NPOI.SS.UserModel.IFont font = workBook.CreateFont();
            font.FontHeightInPoints = 12;
            font.FontName = "Arial";
            font.IsBold = true;

            NPOI.SS.UserModel.ICellStyle cellStyleBlack = workBook.CreateCellStyle();
            cellStyleBlack.FillForegroundColor = NPOI.HSSF.Util.HSSFColor.Grey25Percent.Index;
            cellStyleBlack.FillPattern = NPOI.SS.UserModel.FillPattern.SolidForeground;
            cellStyleBlack.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            cellStyleBlack.SetFont(font);


            NPOI.SS.UserModel.ICellStyle cellStyleRed = workBook.CreateCellStyle();
            cellStyleRed.FillForegroundColor = NPOI.HSSF.Util.HSSFColor.Red.Index;
            cellStyleRed.FillPattern = NPOI.SS.UserModel.FillPattern.SolidForeground;
            cellStyleRed.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            cellStyleRed.SetFont(font);


            NPOI.SS.UserModel.IFont fontWhite = workBook.CreateFont();
            fontWhite.FontHeightInPoints = 12;
            fontWhite.FontName = "Arial";
            fontWhite.IsBold = true;

            NPOI.SS.UserModel.ICellStyle cellStyleBlack1 = workBook.CreateCellStyle();
            cellStyleBlack1.FillForegroundColor = NPOI.HSSF.Util.HSSFColor.Grey25Percent.Index;
            cellStyleBlack1.FillPattern = NPOI.SS.UserModel.FillPattern.SolidForeground;
            cellStyleBlack1.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            cellStyleBlack1.SetFont(font);



            var columns = new List<RalsaZo.Models.Common.ExportColumnInfo>();
            columns.Add(new ExportColumnInfo { Name = "Código Interno", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "Código de Barras", IsRequired = true });
            columns.Add(new ExportColumnInfo { Name = "Nome no Marketplace", IsRequired = true });
            columns.Add(new ExportColumnInfo { Name = "Marca", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "Unidade", IsRequired = true });
            columns.Add(new ExportColumnInfo { Name = "Movimenta Estoque", IsRequired = true });
            columns.Add(new ExportColumnInfo { Name = "Quantidade Estoque", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "Preço Marketplace", IsRequired = true });
            columns.Add(new ExportColumnInfo { Name = "Altura (cm)", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "Largura (cm)", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "Profundidade (cm)", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "Peso (Kg)", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "Vender no Marketplace", IsRequired = true });
            columns.Add(new ExportColumnInfo { Name = "Tipo", IsRequired = true });
            columns.Add(new ExportColumnInfo { Name = "NCM", IsRequired = true });
            columns.Add(new ExportColumnInfo { Name = "Origem", IsRequired = true });
            columns.Add(new ExportColumnInfo { Name = "CEST", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "Image1", IsRequired = true });
            columns.Add(new ExportColumnInfo { Name = "Image2", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "Image3", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "Image4", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "Descrição do Produto", IsRequired = false });

            if (showErrors)
            {
                columns.Add(new ExportColumnInfo { Name = "Erro" });
            }

            // Header cells whose IsRequired is false get the grey style; the rest get the red
            // style.
            for (int i = 0; i < columns.Count; i++)
            {
                cell = row.CreateCell(i);
                cell.SetCellValue(columns[i].Name);
                if (columns[i].IsRequired == false)
                {
                    cell.CellStyle = cellStyleBlack;
                }
                else
                {
                    cell.CellStyle = cellStyleRed;
                }
            }

            var itemUnits = new RalsaZo.DataAccess.Catalog.ItemUnitDataAccess(installAttributes, logger).List();
            var brands = new RalsaZo.DataAccess.Catalog.BrandDataAccess(installAttributes, logger).List();

            foreach (var item in list)
            {
                currentRowNumber++;
                row = sheet.CreateRow(currentRowNumber);

                row.CreateCell(0).SetCellValue(item.InternalCode);

                row.CreateCell(1).SetCellValue(item.BarCode);

                // The marketplace name falls back to the plain item name when EcommerceName is
                // null or empty.
                if (!string.IsNullOrEmpty(item.EcommerceName))
                {
                    row.CreateCell(2).SetCellValue(item.EcommerceName);
                }
                else
                {
                    row.CreateCell(2).SetCellValue(item.Name);
                }

                if (item.BrandID != null)
                {
                    // The brand is looked up in the preloaded list and its name dereferenced, so
                    // every BrandID must exist in that list.
                    var brand = brands.FirstOrDefault(x => x.BrandID == item.BrandID.Value);
                    row.CreateCell(3).SetCellValue(brand.Name);
                }
                else
                {
                    row.CreateCell(3).SetCellValue(string.Empty);
                }

                // Same rule for units: ItemUnitID must match a loaded unit.
                var unit = itemUnits.FirstOrDefault(x => x.ItemUnitID == item.ItemUnitID);
                row.CreateCell(4).SetCellValue(unit.Name);
                row.CreateCell(5).SetCellValue(item.InStock ? "SIM" : "NÃO");
                // Decimals are written as doubles so the cells are numeric, not text.
                row.CreateCell(6).SetCellValue((double)item.StockCurrent);
                row.CreateCell(7).SetCellValue((double)item.MarketplacePrice);
                row.CreateCell(8).SetCellValue((double)item.Heigth);
                row.CreateCell(9).SetCellValue((double)item.Width);
                row.CreateCell(10).SetCellValue((double)item.Length);
                row.CreateCell(11).SetCellValue((double)item.GrossWeith);
                row.CreateCell(12).SetCellValue(item.MarketplaceActive ? "SIM" : "NÃO");
                row.CreateCell(13).SetCellValue(item.TaxItemTypeValue);
                row.CreateCell(14).SetCellValue(item.NcmCode);
                row.CreateCell(15).SetCellValue(item.CstDescription);
                row.CreateCell(16).SetCellValue(item.CestCode);

                if (item.ItemImageList == null)
                    item.ItemImageList = new List<ItemImage>();

                // Image columns prefer OriginalUrlImage and fall back to Image, the same rule
                // buildItemXls uses, so a re-uploaded export compares equal to what is stored.
                row.CreateCell(17).SetCellValue(item.ItemImageList.Count() > 0 ? string.IsNullOrEmpty(item.ItemImageList[0].OriginalUrlImage) ? item.ItemImageList[0].Image : item.ItemImageList[0].OriginalUrlImage : "");
                row.CreateCell(18).SetCellValue(item.ItemImageList.Count() > 1 ? string.IsNullOrEmpty(item.ItemImageList[1].OriginalUrlImage) ? item.ItemImageList[1].Image : item.ItemImageList[1].OriginalUrlImage : "");
                row.CreateCell(19).SetCellValue(item.ItemImageList.Count() > 2 ? string.IsNullOrEmpty(item.ItemImageList[2].OriginalUrlImage) ? item.ItemImageList[2].Image : item.ItemImageList[2].OriginalUrlImage : "");
                row.CreateCell(20).SetCellValue(item.ItemImageList.Count() > 3 ? string.IsNullOrEmpty(item.ItemImageList[3].OriginalUrlImage) ? item.ItemImageList[3].Image : item.ItemImageList[3].OriginalUrlImage : "");
                row.CreateCell(21).SetCellValue(item.Description);
            }

            // Pads to at least row 20, e.g. five items leave rows 6 to 20 with a single space in
            // their first two cells.
            while (currentRowNumber < 20)
            {
                currentRowNumber++;
                row = sheet.CreateRow(currentRowNumber);

                row.CreateCell(0).SetCellValue(" ");
                row.CreateCell(1).SetCellValue(" ");
            }

            // Widths are fitted after every row is written.
            for (int i = 0; i < columns.Count; i++)
            {
                sheet.AutoSizeColumn(i);
            }

            byte[] bytes;


            using (MemoryStream memoryStream = new MemoryStream())
            {
                workBook.Write(memoryStream);
                bytes = memoryStream.ToArray();
            }

            return bytes;
        }

        /// <summary>
        /// Writes the same 22 columns as semicolon-separated text: a header row, then one line per
        /// item from ExportItemCSV, with every field, the last included, followed by ";". The bytes
        /// are UTF-8 with its byte order mark prepended.
        /// </summary>
        public byte[] ExportCSV(DownloadFileInfo downloadFileInfo, List<RalsaZo.Models.Catalog.ItemXls> list, IList<Permission> permissions, bool showErrors = false)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("Código Interno");
            sb.Append(";");
            sb.Append("Código de Barras");
            sb.Append(";");
            sb.Append("Nome no Marketplace");
            sb.Append(";");
            sb.Append("Marca");
            sb.Append(";");
            sb.Append("Unidade");
            sb.Append(";");
            sb.Append("Movimenta Estoque");
            sb.Append(";");
            sb.Append("Quantidade Estoque");
            sb.Append(";");
            sb.Append("Preço Marketplace");
            sb.Append(";");
            sb.Append("Altura (cm)");
            sb.Append(";");
            sb.Append("Largura (cm)");
            sb.Append(";");
            sb.Append("Profundidade (cm)");
            sb.Append(";");
            sb.Append("Peso (Kg)");
            sb.Append(";");
            sb.Append("Vender no Marketplace");
            sb.Append(";");
            sb.Append("Tipo");
            sb.Append(";");
            sb.Append("NCM");
            sb.Append(";");
            sb.Append("Origem");
            sb.Append(";");
            sb.Append("CEST");
            sb.Append(";");
            sb.Append("Image1");
            sb.Append(";");
            sb.Append("Image2");
            sb.Append(";");
            sb.Append("Image3");
            sb.Append(";");
            sb.Append("Image4");
            sb.Append(";");
            sb.Append("Descrição do Produto");
            sb.Append(";");
            sb.AppendLine();

            // Units and brands are loaded once and shared by every line instead of queried per
            // item.
            var itemUnits = new RalsaZo.DataAccess.Catalog.ItemUnitDataAccess(installAttributes, logger).List();
            var brands = new RalsaZo.DataAccess.Catalog.BrandDataAccess(installAttributes, logger).List();

            foreach (var item in list)
            {

                sb.AppendLine(ExportItemCSV(item, itemUnits, brands));
            }

            byte[] bytes = Encoding.UTF8.GetBytes(sb.ToString());

            // Prepends the UTF-8 preamble to the encoded text.
            return Encoding.UTF8.GetPreamble().Concat(bytes).ToArray();
        }

        /// <summary>
        /// Builds one CSV line: text fields are wrapped in double quotes, numbers are left unquoted
        /// and formatted with the invariant culture, and each value ends with ";".
        /// </summary>
        private string ExportItemCSV(ItemXls item, List<ItemUnit> itemUnitList, List<RalsaZo.Models.Catalog.Brand> brandList)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat(@"""{0}""", item.InternalCode);
            sb.Append(";");

            sb.AppendFormat(@"""{0}""", item.BarCode);
            sb.Append(";");

            sb.AppendFormat(@"""{0}""", (!string.IsNullOrEmpty(item.EcommerceName) ? item.EcommerceName : item.Name));
            sb.Append(";");

            if (item.BrandID != null)
            {
                var brand = brandList.FirstOrDefault(x => x.BrandID == item.BrandID.Value);
                // The brand name is dereferenced, so BrandID must exist in the loaded brand list;
                // items without a brand get an empty quoted field.
                sb.AppendFormat(@"""{0}""", brand.Name);
                sb.Append(";");
            }
            else
            {
                sb.AppendFormat(@"""{0}""", string.Empty);
                sb.Append(";");
            }

            var unit = itemUnitList.FirstOrDefault(x => x.ItemUnitID == item.ItemUnitID);
            // ItemUnitID must match a loaded unit, since its name is read without a check.
            sb.AppendFormat(@"""{0}""", unit.Name);
            sb.Append(";");

            sb.AppendFormat(@"""{0}""", item.InStock ? "SIM" : "NÃO");
            sb.Append(";");

            // Invariant formatting keeps "." as the decimal separator whatever the server culture:
            // a stock of 3 becomes 3.000 and a price of 12.5 becomes 12.50.
            sb.AppendFormat("{0}", item.StockCurrent.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture));
            sb.Append(";");

            sb.AppendFormat("{0}", item.MarketplacePrice.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
            sb.Append(";");

            sb.AppendFormat("{0}", item.Heigth.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture));
            sb.Append(";");

            sb.AppendFormat("{0}", item.Width.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture));
            sb.Append(";");

            sb.AppendFormat("{0}", item.Length.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture));
            sb.Append(";");

            sb.AppendFormat("{0}", item.GrossWeith.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture));
            sb.Append(";");

            sb.AppendFormat(@"""{0}""", item.MarketplaceActive ? "SIM" : "NÃO");
            sb.Append(";");

            sb.AppendFormat(@"""{0}""", item.TaxItemTypeValue);
            sb.Append(";");

            sb.AppendFormat(@"""{0}""", item.NcmCode);
            sb.Append(";");

            sb.AppendFormat(@"""{0}""", item.CstDescription);
            sb.Append(";");

            sb.AppendFormat(@"""{0}""", item.CestCode);
            sb.Append(";");

            if (item.ItemImageList == null)
                item.ItemImageList = new List<ItemImage>();

            // Image fields follow the same OriginalUrlImage-then-Image rule as the spreadsheet
            // exports.
            sb.AppendFormat(@"""{0}""", item.ItemImageList.Count() > 0 ? string.IsNullOrEmpty(item.ItemImageList[0].OriginalUrlImage) ? item.ItemImageList[0].Image : item.ItemImageList[0].OriginalUrlImage : "");
            sb.Append(";");

            sb.AppendFormat(@"""{0}""", item.ItemImageList.Count() > 1 ? string.IsNullOrEmpty(item.ItemImageList[1].OriginalUrlImage) ? item.ItemImageList[1].Image : item.ItemImageList[1].OriginalUrlImage : "");
            sb.Append(";");

            sb.AppendFormat(@"""{0}""", item.ItemImageList.Count() > 2 ? string.IsNullOrEmpty(item.ItemImageList[2].OriginalUrlImage) ? item.ItemImageList[2].Image : item.ItemImageList[2].OriginalUrlImage : "");
            sb.Append(";");

            sb.AppendFormat(@"""{0}""", item.ItemImageList.Count() > 3 ? string.IsNullOrEmpty(item.ItemImageList[3].OriginalUrlImage) ? item.ItemImageList[3].Image : item.ItemImageList[3].OriginalUrlImage : "");
            sb.Append(";");

            sb.AppendFormat(@"""{0}""", item.Description);
            sb.Append(";");

            return sb.ToString();
        }

        /// <summary>
        /// Takes a data URL such as "data:image/png;base64,...", decodes the part after the first
        /// comma, loads it as an image and uploads it to the marketplace repository as PNG under a
        /// new GUID file name.
        /// </summary>
        private string saveImg64(string ds_base64)
        {


            string base64 = ds_base64;

            string tipo_imagem = base64.Split(',')[0];
            // Spaces are turned back into '+' before decoding, because '+' belongs to the base64
            // alphabet and a space does not; text after a second comma is ignored.
            base64 = base64.Split(',')[1].Replace(' ','+');

            byte[] bytes = Convert.FromBase64String(base64);

            using (MemoryStream stream = new MemoryStream(bytes))
            {
                stream.Write(bytes, 0, bytes.Length);
                System.Drawing.Image image = System.Drawing.Image.FromStream(stream, true);

                // The extension comes from the decoded image, not from the data URL header.
                string fileName = Guid.NewGuid().ToString() + "." + RalsaZo.Utils.ImageManipulation.GetFileExtension(image);

                // Returns whatever UploadImage returns for the stored file.
                return AmazonHelper.UploadImage(S3PlacesEnum.RepositoryMarketplace, installAttributes.ClientId, fileName, image, System.Drawing.Imaging.ImageFormat.Png);
            }
        }

    }
}
