/*
 * Connects a company to the MyTapp partner: reads its stored setup, caches it, and calls the
 * MyTapp API for clients, categories, products, consumption and sales. Almost every API method
 * does the same steps: load the config through GetConfig, take its token, build a request, and
 * turn a failed response into an Exception carrying the API client's error message. Before
 * sending, document numbers and RFID values have ".", "-" and "/" removed. The menu-sync overrides
 * fetch all categories and products, then either rebuild the local menu from them or push local
 * categories and items to MyTapp.
 */
using System;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library.Models;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.DeliveryApps;
using RalsaZo.Models.Partners.MyTapp;
using RalsaZo.Utils;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;

namespace RalsaZo.Business.Partners
{
    public class MyTappBusiness : DeliveryApps.OpenDeliveryBusiness
    {
        /// <summary>
        /// Built by the constructor for this install; used to read and write the company's MyTapp
        /// config and to check whether the partner is enabled.
        /// </summary>
        public readonly PartnersBusiness partnersBusiness;
        private const string myTappPrefix = "mytapp-";

        /// <summary>
        /// One HTTP client per instance, created with this instance's logger; every API call below
        /// goes through it.
        /// </summary>
        private readonly MyTapp.MyTappApiClient apiClient;
        /// <summary>
        /// Filled lazily by GetAccount from the stored config JSON and kept for the life of this
        /// instance, so later calls skip the config read.
        /// </summary>
        private RalsaZo.Models.Partners.MyTapp.RegisterAccount inviteRequest;

        /// <summary>
        /// Partner id used by SaveAccount, DisableEnable and the menu sync to read and write this
        /// partner's config and menu.
        /// </summary>
        private const PartnersEnum partnerEnum = PartnersEnum.MyTapp;

        public InstallAttributes installAttributes { get; set; }

        public ILogger logger { get; set; }

        /// <summary>
        /// The partner argument goes only to the base class; config and API work below always use
        /// PartnersEnum.MyTapp.
        /// </summary>
        public MyTappBusiness(InstallAttributes installAttributes, ILogger logger, PartnersEnum partner)
            : base(installAttributes, logger, partner)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this.partnersBusiness = new PartnersBusiness(installAttributes, logger);
            this.apiClient = new MyTapp.MyTappApiClient(this.logger);
        }

        /// <summary>
        /// The key is scoped by ClientId, so each company gets its own cache entry, and it expires
        /// after 60 minutes.
        /// </summary>
        private void CacheConfig(RalsaZo.Models.Partners.MyTapp.RegisterAccount userData)
        {
            var cacheKey = $"MyTapp-install-config-{installAttributes.ClientId.ToString()}";
            RedisHelper.SetCache(logger, cacheKey, userData, TimeSpan.FromMinutes(60));
        }

        public RalsaZo.Models.Partners.MyTapp.RegisterAccount GetConfig()
        {
            // The lookup key uses the same prefix that CacheConfig writes.
            var cacheKey = $"MyTapp-install-config-{installAttributes.ClientId.ToString()}";
            // A cache hit returns at once, skipping the enabled check and the database read.
            var userData = RedisHelper.GetCache<RalsaZo.Models.Partners.MyTapp.RegisterAccount>(logger, cacheKey);
            if (userData != null)
                return userData;

            //caso o parceiro não esteja instalado na empresa
            if (partnersBusiness.CompanyPartnerEnabled(PartnersEnum.MyTapp) == false)
                return new RalsaZo.Models.Partners.MyTapp.RegisterAccount();

            // Only reached when the partner is enabled for the company.
            var config = partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.MyTapp);

            var json = config.ConfigJson;
            if (json == null)
                return new RalsaZo.Models.Partners.MyTapp.RegisterAccount();

            // A JSON value that deserializes to null is replaced by an empty account, and that
            // empty account is cached like a real one.
            userData = JsonHelper.Deserialize<RegisterAccount>(json);
            if (userData == null)
                userData = new RalsaZo.Models.Partners.MyTapp.RegisterAccount();

            // Only a config read from storage is cached; the not-enabled and missing-JSON paths
            // return a new empty account without writing to the cache.
            CacheConfig(userData);
            return userData;
        }

        /// <summary>
        /// Callers that already loaded the config pass it in to avoid a second lookup; with no
        /// argument the config comes from GetConfig, cache first.
        /// </summary>
        private string GetAccessToken(RalsaZo.Models.Partners.MyTapp.RegisterAccount userData = null)
        {
            userData = userData ?? GetConfig();

            return userData.myTappConfig.token;
        }

        /// <summary>
        /// Unlike GetConfig, this reads storage directly without the enabled check or the Redis
        /// cache, and returns null when there is no config or no JSON.
        /// </summary>
        public RalsaZo.Models.Partners.MyTapp.RegisterAccount GetAccount()
        {

            // Once loaded, the value stays in the field; later changes to the stored config are
            // not seen by this instance.
            if (inviteRequest == null)
            {
                var config = partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.MyTapp);
                if (config != null && config.ConfigJson != null)
                {
                    inviteRequest = RalsaZo.Utils.JsonHelper.Deserialize<RegisterAccount>(config.ConfigJson);
                }
            }
            return inviteRequest;
        }

        /// <summary>
        /// Serializes the whole account to JSON and saves it with active set to true; the same
        /// object is returned as given.
        /// </summary>
        public RalsaZo.Models.Partners.MyTapp.RegisterAccount SaveAccount(RalsaZo.Models.Partners.MyTapp.RegisterAccount inviteRequest)
        {
            partnersBusiness.CompanyPartnerConfigSave(partnerEnum, JsonConvert.SerializeObject(inviteRequest), null, true);
            return inviteRequest;
        }

        /// <summary>
        /// Despite the name, this only disables: it sets Active to false and saves the current
        /// account JSON with that flag. It returns null when the company has no MyTapp config.
        /// </summary>
        public RalsaZo.Models.Partners.CompanyPartnerConfig DisableEnable()
        {
            // Uses new PartnersBusiness instances rather than the partnersBusiness field, for both
            // the read and the save.
            var save = new RalsaZo.Business.Partners.PartnersBusiness(installAttributes, this.logger);
            var integration = save.CompanyPartnerConfigGet(partnerEnum);

            if (integration == null)
                return null;

            integration.Active = false;

            // The saved JSON comes from GetAccount, so it is the account this instance loaded, not
            // anything read from the Redis cache.
            var config = JsonHelper.Serialize(GetAccount(), false);

            new RalsaZo.Business.Partners.PartnersBusiness(installAttributes, this.logger)
                .CompanyPartnerConfigSave(partnerEnum, config, null, integration.Active);

            return integration;
        }
        /// <summary>
        /// Fills the registration email template and sends it to the partner's fixed registration
        /// address; any failure is logged and swallowed, so callers never see an exception.
        /// </summary>
        public void SendEmailMyTapp(MyTappMail mailMyTapp)
        {
            try
            {
                var emailTemplateContent = Application.GetEmailTemplate($@"UpStore\UpStoreMyTappCadastro.html", installAttributes.SourceId);
                // Each value is HTML-encoded before it replaces its placeholder, so characters
                // such as "<" or "&" in company data cannot break the template markup.
                emailTemplateContent = emailTemplateContent.Replace("[Cnpj]", System.Net.WebUtility.HtmlEncode(mailMyTapp.Cnpj));
                emailTemplateContent = emailTemplateContent.Replace("[RazaoSocial]", System.Net.WebUtility.HtmlEncode(mailMyTapp.OfficialName));
                emailTemplateContent = emailTemplateContent.Replace("[NomeFantasia]", System.Net.WebUtility.HtmlEncode(mailMyTapp.AltenativeName));
                emailTemplateContent = emailTemplateContent.Replace("[Segmento]", System.Net.WebUtility.HtmlEncode(mailMyTapp.Segment));
                emailTemplateContent = emailTemplateContent.Replace("[EnderecoCompleto]", System.Net.WebUtility.HtmlEncode(mailMyTapp.Address));

                var content = EmailConfig.CreateFromAppSettings();
                // The sender address is derived from the install's domain and source, not from the
                // account data.
                content.FromAddress = new MailAddress(Application.GetEmailRedirectClient(installAttributes.Domain, installAttributes.SourceId));
                content.ToAddressList.Add(new MailAddress("registration@partner-mail.example"));

                var attachments = new List<Attachment>();

                var assunto = "[" + Application.GetApplicationName(installAttributes.SourceId) + "] Novo pedido de cadastro no MyTapp";

                Application.SendEmail(logger, content, assunto, emailTemplateContent, true, attachments);

            }
            catch (Exception ex)
            {
                // Logging here is the only trace of a failed send.
                logger.WriteError(ex, "Erro no método SendEmailMyTapp()", null, System.Reflection.MethodInfo.GetCurrentMethod());
            }
        }
        /// <summary>
        /// Pushes the local menu to MyTapp: each active, non-empty category is created or updated
        /// remotely, then each active item is created as a product under it. It returns the same
        /// menu list it was given, or null when that list is null or empty.
        /// </summary>
        protected List<DeliveryAppsCategory> ParseMenutoPartner(List<RalsaZo.Models.Partners.MyTapp.CategoryMyTapp> myTappCategory, List<RalsaZo.Models.Partners.MyTapp.ProductMyTapp> myTappItem, List<DeliveryAppsCategory> menu)
        {
            if (menu == null || menu.Count <= 0)
                return null;
            foreach (var menucateg in menu)
            {
                // Skips null or inactive categories and categories with no items.
                if (menucateg == null || !menucateg.IsActive || menucateg.Items.Count <= 0)
                    continue;
                CategoryMyTapp myTapp = null;

                // The match is by external_id against the local category id as a string, e.g.
                // local id 42 matches a remote category whose external_id is "42"; no match means
                // create, otherwise update.
                if (myTappCategory.FindAll(x => x.external_id == menucateg.DeliveryAppsCategoryID.ToString()).Count <= 0)
                {
                    myTapp = CreateCategory(new CategoryMyTapp()
                    {
                        category_id = menucateg.DeliveryAppsCategoryID,
                        external_id = menucateg.DeliveryAppsCategoryID.ToString(),
                        name = menucateg.Name,
                        visible = menucateg.IsActive
                    });
                }
                else
                {
                    myTapp = UpdateCategory(new CategoryMyTapp()
                    {
                        category_id = menucateg.DeliveryAppsCategoryID,
                        external_id = menucateg.DeliveryAppsCategoryID.ToString(),
                        name = menucateg.Name,
                        visible = menucateg.IsActive
                    });
                }
                // If the API call gave no category back, that category's items are not sent.
                if (myTapp == null)
                    continue;
                foreach (var item in menucateg.Items)
                {
                    // Items that are inactive or have no positive ItemID (null counts as 0) are
                    // skipped.
                    if (item.IsActive == false || item.ItemID.GetValueOrDefault() <= 0)
                        continue;

                    // Each product is linked to exactly one category, the one just created or
                    // updated.
                    List<CategoryMyTapp> categories = new List<CategoryMyTapp>();
                    categories.Add(myTapp);

                    // Every item is sent as a new product, even if it already exists remotely. The
                    // sku comes from the linked item's BarCode, so item.Item must be set.
                    CreateProduct(new ProductMyTapp()
                    {
                        name = item.Name,
                        price = Convert.ToDouble(item.OriginalValue),
                        description = item.Description,
                        sku = item.Item.BarCode.ToString(),
                        type = "product",
                        visible = item.IsActive,
                        category = categories,
                        image_beer = item.ImageURL
                    });
                }
            }
            return menu;
        }
        /// <summary>
        /// Builds local categories from MyTapp data by grouping products under the category whose
        /// id equals the id of the product's first category. A category with no matching products
        /// is left out. The result is null when the product list is null or empty.
        /// </summary>
        protected List<DeliveryAppsCategory> ParseMenuFromPartner(List<CategoryMyTapp> category, List<ProductMyTapp> menu)
        {
            if (menu == null || menu.Count <= 0)
                return null;

            var listCategory = new List<DeliveryAppsCategory>();

            foreach (var cat in category)
            {
                DeliveryAppsCategory categData = ParseCategoryFromPartner(cat);
                foreach (var menuItem in menu)
                {
                    // Products with no categories, or whose first category id is missing or not
                    // positive, are never placed.
                    if (menuItem.category != null && menuItem.category.Count > 0 && menuItem.category[0].category_id.HasValue && menuItem.category[0].category_id.Value > 0 && cat.category_id == menuItem.category[0].category_id)
                    {
                        DeliveryAppsItem item = ParseItemFromPartner(menuItem);
                        categData.Items.Add(item);
                        // The check stops a category from being added again for its second and
                        // later matching products.
                        if (!listCategory.Contains(categData))
                            listCategory.Add(categData);
                    }
                }
            }
            return listCategory;
        }
        /// <summary>
        /// Turns a MyTapp category into an active local category at sequence 0, with an empty item
        /// list. The remote id is kept in PartnersData so the local and remote categories stay
        /// linked.
        /// </summary>
        private DeliveryAppsCategory ParseCategoryFromPartner(CategoryMyTapp category)
        {
            var categoria = new DeliveryAppsCategory
            {
                Name = category.name,
                Description = string.Empty,
                IsActive = true,
                Sequence = 0
            };
            categoria.PartnersData = new List<DeliveryAppsCategoryPartnerData>();
            categoria.PartnersData.Add(new DeliveryAppsCategoryPartnerData
            {
                Partner = PartnersEnum.MyTapp,
                PartnerCategoryID = category.category_id.ToString(),
                ExternalCode = string.Empty,
                IsActive = categoria.IsActive
            });
            categoria.Items = new List<DeliveryAppsItem>();

            return categoria;
        }
        /// <summary>
        /// Turns a MyTapp product into an active local item priced from its price, with no image,
        /// no sale value and no option groups. The product's sales id is used as both the partner
        /// item id and the external code.
        /// </summary>
        private DeliveryAppsItem ParseItemFromPartner(ProductMyTapp item)
        {
            var deliveryAppsItem = new DeliveryAppsItem
            {
                Name = item.name,
                Description = string.Empty,
                IsActive = true,
                ImageURL = null,
                OriginalValue = Convert.ToDecimal(item.price),
                SaleValue = 0,
                IsMultiple = false,
            };
            deliveryAppsItem.PartnersData = new List<DeliveryAppsItemPartnerData>();
            deliveryAppsItem.PartnersData.Add(new DeliveryAppsItemPartnerData
            {
                Partner = PartnersEnum.MyTapp,
                PartnerItemID = item.product_sales_id.ToString(),
                ExternalCode = item.product_sales_id.ToString(),
                IsActive = deliveryAppsItem.IsActive
            });
            deliveryAppsItem.Groups = new List<DeliveryAppsItemOptionGroup>();
            return deliveryAppsItem;
        }
        /// <summary>
        /// Replaces the local MyTapp menu with the remote one. The remote data is fetched and
        /// parsed before MenuDelete runs, so an API failure throws before any local data is
        /// removed.
        /// </summary>
        public override void SyncMenuFromPartner(bool isAutomaticallyImportProducts)
        {
            var integration = DeliveryApps.DeliveryAppsIntegrationBusiness.Factory(partnerEnum, installAttributes, logger);
            var category = GetAllCategory();
            var menu = GetAllProduct();
            var menucateg = ParseMenuFromPartner(category, menu);

            MenuDelete(partnerEnum);
            MenuSave(menucateg, isAutomaticallyImportProducts, false);
        }
        /// <summary>
        /// Creates or updates the remote categories and creates the products for the given local
        /// menu; the fetched categories are what ParseMenutoPartner uses to choose create or
        /// update.
        /// </summary>
        public override void SyncMenuToPartner(List<DeliveryAppsCategory> menu, DeliveryAppsCategory partialCategory = null)
        {
            var integration = DeliveryApps.DeliveryAppsIntegrationBusiness.Factory(partnerEnum, installAttributes, logger);
            var category = GetAllCategory();
            var menuFull = GetAllProduct();
            ParseMenutoPartner(category, menuFull, menu);
        }
        public returnClientMyTapp CreateClient(ClientMyTapp client)
        {
            var userData = GetConfig();
            if (userData == null)
                throw new Exception("MyTapp inexistente");

            var token = GetAccessToken(userData);
            // Digits-only document, e.g. "12.345.678/0001-90" becomes "12345678000190".
            client.document = client.document.Replace(".", "").Replace("-", "").Replace("/", "");
            // The device id is lowercased, stripped of ".", "-" and "/", then cut to its first 10
            // characters; anything shorter than 10 after stripping makes Substring throw.
            client.device_id = client.device_id.ToLower().Replace(".", "").Replace("-", "").Replace("/", "").Substring(0, 10);
            // The birthdate is parsed by DateTime.Parse under the current culture and sent as
            // dd/MM/yyyy, e.g. "1990-03-15" becomes "15/03/1990".
            client.birthdate = DateTime.Parse(client.birthdate).ToString("dd/MM/yyyy");

            MyTappCreateClientRequest request = new MyTappCreateClientRequest();
            request.client = client;
            var response = apiClient.CreateClientMyTapp(token, request);

            if (response.success == false)
                throw new Exception(apiClient.GetErrorMessage(response));

            return response.result;
        }
        public ClientMyTapp UpdateClient(ClientMyTapp client)
        {
            var userData = GetConfig();
            if (userData == null)
                throw new Exception("MyTapp inexistente");

            var token = GetAccessToken(userData);

            var request = new MyTappUpdateClientRequest();
            request.client = client;
            var response = apiClient.UpdateClientMyTapp(token, request);

            if (response.success == false)
                throw new Exception(apiClient.GetErrorMessage(response));

            return response.data;
        }
        public bool RemoveClient(string document)
        {
            var userData = GetConfig();
            if (userData == null)
                throw new Exception("MyTapp inexistente");

            var token = GetAccessToken(userData);
            document = document.Replace(".", "").Replace("-", "").Replace("/", "");
            var response = apiClient.RemoveClientMyTapp(token, document);

            // Success here is judged by the info text "Success", not by the success flag, which is
            // then set to true before returning.
            if (response.info != "Success")
                throw new Exception(apiClient.GetErrorMessage(response));

            response.success = true;
            return response.success;
        }
        public VisitaMyTapp StatusClient(string document, string rfid)
        {
            var userData = GetConfig();
            if (userData == null)
                throw new Exception("MyTapp inexistente");

            var token = GetAccessToken(userData);

            MyTappStatusClientRequest request = new MyTappStatusClientRequest();
            // A null or empty document or RFID is sent as an empty string, so a client can be
            // looked up by either one.
            request.document = !string.IsNullOrEmpty(document) ? document.Replace(".", "").Replace("-", "").Replace("/", "") : "";
            request.rfid = !string.IsNullOrEmpty(rfid) ? rfid.Replace(".", "").Replace("-", "").Replace("/", "") : "";
            var response = apiClient.StatusClientMyTapp(token, request);

            if (response.success == false)
                throw new Exception(apiClient.GetErrorMessage(response));

            return response.data;
        }
        public CategoryMyTapp CreateCategory(CategoryMyTapp category)
        {
            var userData = GetConfig();
            if (userData == null)
                throw new Exception("MyTapp inexistente");

            var token = GetAccessToken(userData);

            MyTappCreateCategoryRequest request = new MyTappCreateCategoryRequest();
            request.category = category;
            var response = apiClient.CreateCategoryMyTapp(token, request);

            if (response.success == false)
                throw new Exception(apiClient.GetErrorMessage(response));

            return response.data;
        }
        public CategoryMyTapp UpdateCategory(CategoryMyTapp category)
        {
            var userData = GetConfig();
            if (userData == null)
                throw new Exception("MyTapp inexistente");

            var token = GetAccessToken(userData);

            var request = new MyTappUpdateCategoryRequest();
            request.category = category;
            var response = apiClient.UpdateCategoryMyTapp(token, request);

            if (response.success == false)
                throw new Exception(apiClient.GetErrorMessage(response));

            return response.data;
        }
        public CategoryMyTapp RemoveCategory(CategoryMyTapp category)
        {
            var userData = GetConfig();
            if (userData == null)
                throw new Exception("MyTapp inexistente");

            var token = GetAccessToken(userData);

            var request = new MyTappRemoveCategoryRequest();
            request.category = category;
            var response = apiClient.RemoveCategoryMyTapp(token, request);

            if (response.success == false)
                throw new Exception(apiClient.GetErrorMessage(response));

            return response.data;
        }
        public List<CategoryMyTapp> GetAllCategory()
        {
            var userData = GetConfig();
            if (userData == null)
                throw new Exception("MyTapp inexistente");

            var token = GetAccessToken(userData);

            var response = apiClient.GetAllCategoryMyTapp(token);

            if (response.success == false)
                throw new Exception(apiClient.GetErrorMessage(response));

            return response.data;
        }
        public ProductMyTapp CreateProduct(ProductMyTapp product)
        {
            var userData = GetConfig();
            if (userData == null)
                throw new Exception("MyTapp inexistente");

            var token = GetAccessToken(userData);

            MyTappCreateProductRequest request = new MyTappCreateProductRequest();
            request.product = product;
            var response = apiClient.CreateProdctMyTapp(token, request);

            if (response.success == false)
                throw new Exception(apiClient.GetErrorMessage(response));

            return response.data;
        }
        public MyTappRemoveProductResponse RemoveProduct(ProductMyTapp product)
        {
            var userData = GetConfig();
            if (userData == null)
                throw new Exception("MyTapp inexistente");

            var token = GetAccessToken(userData);

            var request = new MyTappRemoveProductRequest();
            request.product = product;
            var response = apiClient.RemoveProdctMyTapp(token, request);

            if (response.success == false)
                throw new Exception(apiClient.GetErrorMessage(response));

            // Only the success flag is copied into the returned response; it is always true here,
            // because a failure has already thrown.
            var returnProd = new MyTappRemoveProductResponse();
            returnProd.success = response.success;
            return returnProd;
        }
        public List<ProductMyTapp> GetAllProduct()
        {
            var userData = GetConfig();
            if (userData == null)
                throw new Exception("MyTapp inexistente");

            var token = GetAccessToken(userData);

            var response = apiClient.GetAllProdctMyTapp(token);

            if (response.success == false)
                throw new Exception(apiClient.GetErrorMessage(response));

            return response.data;
        }
        public List<ProductMyTapp> GetProductByCategory(int category_id)
        {
            var userData = GetConfig();
            if (userData == null)
                throw new Exception("MyTapp inexistente");

            var token = GetAccessToken(userData);

            var response = apiClient.GetProductByCategoryMyTapp(token, category_id);

            if (response.success == false)
                throw new Exception(apiClient.GetErrorMessage(response));

            return response.data;
        }
        public ComandaMyTapp SearchConsumptionNotSynchronized(string document, string rfID)
        {
            var userData = GetConfig();
            if (userData == null)
                throw new Exception("MyTapp inexistente");

            var token = GetAccessToken(userData);
            // As in StatusClient, either value may be empty; the non-empty one is stripped of
            // separators.
            document = !string.IsNullOrEmpty(document) ? document.Replace(".", "").Replace("-", "").Replace("/", "") : "";
            rfID = !string.IsNullOrEmpty(rfID) ? rfID.Replace(".", "").Replace("-", "").Replace("/", "") : "";
            var response = apiClient.SearchConsumptionNotSynchronizedMyTapp(token, document, rfID);

            if (response.success == false)
                throw new Exception(apiClient.GetErrorMessage(response));

            return response.data;
        }
        public bool CheckoutConsumption(string document, string payment)
        {
            var userData = GetConfig();
            if (userData == null)
                throw new Exception("MyTapp inexistente");

            var token = GetAccessToken(userData);
            document = document.Replace(".", "").Replace("-", "").Replace("/", "");
            var response = apiClient.CheckoutConsumptionMyTapp(token, document, payment);

            // Success is judged by the info text, as in RemoveClient.
            if (response.info != "Success")
                throw new Exception(apiClient.GetErrorMessage(response));

            response.success = true;
            return response.success;
        }
        public MyTappBuyProductResponse BuyProduct(string document, decimal total, List<BuyProductMyTapp> products)
        {
            var userData = GetConfig();
            if (userData == null)
                throw new Exception("MyTapp inexistente");

            var token = GetAccessToken(userData);
            document = document.Replace(".", "").Replace("-", "").Replace("/", "");
            var response = apiClient.BuyProductMyTapp(token, document, total, products);

            // Success is judged by the exact confirmation message the API returns for a completed
            // purchase; any other info text throws.
            if (response.info != "Compra efetivada com sucesso")
                throw new Exception(apiClient.GetErrorMessage(response));

            response.success = true;
            return response;
        }
        public bool ProductReversal(int sales_id, int person_id, string justification)
        {
            var userData = GetConfig();
            if (userData == null)
                throw new Exception("MyTapp inexistente");

            var token = GetAccessToken(userData);
            // A null or empty justification is replaced by a default cancellation text before the
            // request is sent.
            if (String.IsNullOrEmpty(justification))
                justification = "Cancelamento de venda";

            var response = apiClient.ProductReversalMyTapp(token, sales_id, person_id, justification);

            // Success is judged by the info text "Success"; the flag is then set to true.
            if (response.info != "Success")
                throw new Exception(apiClient.GetErrorMessage(response));

            response.success = true;
            return response.success;
        }
    }
}
