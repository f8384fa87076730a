/*
 * Base class for delivery-app partner integrations. When an instance is built, it loads the
 * partner's account from the stored company partner config into `_account`. `_account.Partner`
 * then keys almost every lookup. `ConfigSave` copies new account data in, makes sure a payment
 * type and a delivery type exist, authenticates through the subclass `Auth`, and stores the
 * account as JSON. `MenuSave` and `PrepareMenu` map partner menus onto local categories, items,
 * groups, options and ERP items. `OrderDetailList` calls `Auth`, pulls order events, acknowledges
 * each one, validates new orders and routes status changes to the abstract hooks that subclasses
 * implement. Pricing helpers, image download and upload, and `GetResponseAPI`, a logged REST
 * wrapper built on the subclass's `GetApiClient`, support those hooks.
 */
using RalsaZo.Business.Catalog;
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Financial;
using RalsaZo.Business.Pos;
using RalsaZo.DataAccess.Catalog;
using RalsaZo.DataAccess.Configuration;
using RalsaZo.DataAccess.Financial;
using RalsaZo.DataAccess.General;
using RalsaZo.DataAccess.Partners;
using RalsaZo.DataAccess.Pos;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.DeliveryApps;
using RalsaZo.Models.Partners.DeliveryApps.IFood;
using RalsaZo.Models.Partners.DeliveryApps.OpenDelivery;
using RalsaZo.Models.Partners.DeliveryApps.Rappi;
using RalsaZo.Models.Partners.DeliveryApps.UberEats;
using RalsaZo.Models.Pos;
using RalsaZo.Utils;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;

namespace RalsaZo.Business.Partners.DeliveryApps
{
    using Method = RestSharp.Method;
    using Item = RalsaZo.Models.Catalog.Item;
    using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;
    using Image = System.Drawing.Image;
    /// <summary>
    /// Subclasses supply authentication, merchant, order and delivery calls for one partner. Every
    /// subclass constructor must pass its partner value here, because the base constructor loads
    /// the stored account for that partner.
    /// </summary>
    public abstract class DeliveryAppsIntegrationBusiness
    {
        #region ERRORS MESSAGEM
        /// <summary>
        /// Holds a {0} placeholder, so it has to go through string.Format with a partner name
        /// before it is shown.
        /// </summary>
        internal static readonly string ERROR_AUTH = "Não acessada tela Autenticação de {0} antes de processar algo";
        /// <summary>
        /// Short Portuguese error texts. They fit the errorMessage argument of GetResponseAPI,
        /// which puts the text between the partner name and the HTTP status and body in both the
        /// log entry and the thrown message.
        /// </summary>
        internal static readonly string ERROR_MENU_GET = "Erro ao retornar Menu";
        internal static readonly string ERROR_MENU_POST = "Erro ao enviar Menu";
        internal static readonly string ERROR_MERCHANT_DETAIL = "Erro ao retornar detalhes do Estabelecimento";
        internal static readonly string ERROR_MERCHANT_STATUS = "Erro ao retornar Status do Estabelecimento";
        internal static readonly string ERROR_MERCHANT_INTERRUPT = "Erro ao retornar Interromper o Estabelecimento";
        internal static readonly string ERROR_MERCHANT_REMOVE_INTERRUPT = "Erro ao retornar remover interrupção Estabelecimento";

        internal static readonly string ERROR_ORDER_NEW = "Erro ao criar um Pedido";
        internal static readonly string ERROR_ORDER_CANCEL = "Erro ao cancelar Pedido";
        internal static readonly string ERROR_ORDER_DETAIL = "Erro ao retornar detalhes do Pedido";
        internal static readonly string ERROR_ORDER_STATUS = "Erro ao retornar Status do Pedido";

        internal static readonly string ERROR_DELIVERY_AVAILABILITIES = "Erro ao retornar disponibilidade do Aplicativo";
        internal static readonly string ERROR_DELIVERY_REQUEST = "Erro ao solicitar Aplicativo";
        internal static readonly string ERROR_DELIVERY_TRACKING = "Erro ao rastrear Pedido";
        #endregion

        /// <summary>
        /// JSON media type shared with subclasses. The base itself attaches request bodies through
        /// RestSharp's AddJsonBody.
        /// </summary>
        protected static readonly string CONTENT_TYPE = "application/json";
        /// <summary>
        /// FactoryActive builds one instance from each entry of this list. Every entry therefore
        /// needs a case in Factory, or FactoryActive throws NotImplementedException.
        /// PartnersEnum.OpenDelivery is not in the list, so FactoryActive never returns an instance
        /// for it.
        /// </summary>
        protected static readonly PartnersEnum[] deliveryAppPartners = 
        {
            PartnersEnum.IFood,
            PartnersEnum.Rappi,
            PartnersEnum.UberEats,
            PartnersEnum.JamesDelivery,
            PartnersEnum.PedePronto,
            PartnersEnum.DeliveryLab,
            PartnersEnum.AppJusto,
            PartnersEnum.AnotaAI
        };
        /// <summary>
        /// Passed to every business and data-access object this class creates. Its ClientId also
        /// forms image file names and the safety-cache key.
        /// </summary>
        protected readonly InstallAttributes installAttributes;
        protected readonly ILogger logger;
        /// <summary>
        /// The current partner account. AccountLoad replaces the whole object when stored JSON
        /// exists, and ConfigSave overwrites it field by field. Subclasses read credentials and
        /// tokens from here.
        /// </summary>
        protected DeliveryAppsPartnerAccount _account;
        protected DeliveryAppsOpenDeliveryConfig byk;
        /// <summary>
        /// Set once in the constructor: true only when Application.GetEnvironment reports
        /// Production.
        /// </summary>
        protected readonly bool isProduction;
        /// <summary>
        /// Unit-of-measure cache, filled lazily by LoadCache. ERP item creation needs the entry
        /// whose ItemUnitID is 1.
        /// </summary>
        protected List<ItemUnit> ItemUnits;
        protected readonly DeliveryAppsDataAccess deliveryAppsDataAccess;
        protected readonly PartnersDataAccess partnersDataAccess;
        protected readonly PartnersBusiness partnersBusiness;
        /// <summary>
        /// Shared ERP item service for barcodes, saving, tax data and internal-code lookups. The
        /// two ParseItem methods create their own local instances instead of using this one.
        /// </summary>
        private readonly ItemBusiness itemBusiness;
        /// <summary>
        /// Title that OrderDetailList uses when it writes errors to the log. Each subclass provides
        /// its own text.
        /// </summary>
        protected abstract string _logMessage { get; }

        /// <summary>
        /// ConfigSave calls this with forced true and then treats an empty _account.Token as bad
        /// credentials. OrderDetailList calls it with the defaults before it reads any events, so
        /// the implementation is expected to leave a usable token in _account.
        /// </summary>
        public abstract void Auth(string code = null, bool forced = false);

        public abstract DeliveryAppsPartnerAccount UserCodeAuthentication(DeliveryAppsPartnerAccount deliveryAppsPartnerAccount);

        public abstract DeliveryAppsMerchant MerchantDetail();

        public abstract DeliveryAppsMerchant MerchantStatus();

        public abstract DeliveryAppsMerchant MerchantInterrupt();

        public abstract DeliveryAppsMerchant MerchantRemoveInterrupt();

        /// <summary>
        /// Any exception thrown here is caught by OrderDetailList and becomes a single Error entry
        /// with an empty ID.
        /// </summary>
        public abstract List<DeliveryAppsOrderEvent> OrderEventList();

        protected abstract T OrderGet<T>(string reference);

        /// <summary>
        /// Also used by OrderStatusUpdate with a synthetic event whose status is Placed, to
        /// re-check whether the partner has already cancelled the order.
        /// </summary>
        public abstract DeliveryAppsOrder GetDeliveryAppsOrder(DeliveryAppsOrderEvent orderEvent);

        /// <summary>
        /// OrderStatusUpdate is the only caller in this class for this hook and those below.
        /// Received maps to acknowledgment, Integration to integration, Confirmed to confirmation,
        /// Rejected to rejection, OutForDelivery to dispatch, Ready to ready-for-pickup, Concluded
        /// to concluded, CancellationRequested to cancellation request, and the
        /// CancellationSolicitation Accepted and Denied statuses to the consumer-cancellation pair.
        /// </summary>
        protected abstract void OrderAcknowledgment(DeliveryAppsOrderStatus status);

        protected abstract void OrderIntegration(DeliveryAppsOrderStatus status);

        protected abstract void OrderConfirmation(DeliveryAppsOrderStatus status);

        protected abstract void OrderRejection(DeliveryAppsOrderStatus status);

        protected abstract void OrderDispatch(DeliveryAppsOrderStatus status);

        protected abstract void OrderReadyPickup(DeliveryAppsOrderStatus status);

        protected abstract void OrderConcluded(DeliveryAppsOrderStatus status);

        protected abstract void OrderCancellationRequest(DeliveryAppsOrderStatus status);

        protected abstract void OrderConsumerCancellationAccepted(DeliveryAppsOrderStatus status);

        protected abstract void OrderConsumerCancellationDenied(DeliveryAppsOrderStatus status);

        /// <summary>
        /// OrderStatusUpdate calls this for RapSolicitado and calls DeliveryRequestDriver for
        /// SentToDriver.
        /// </summary>
        public abstract void DeliveryAvailabilities(DeliveryAppsOrderStatus status);

        public abstract void DeliveryRequestDriver(DeliveryAppsOrderStatus status);

        /// <summary>
        /// Nothing in this class dispatches to DeliveryTracking. Only outside callers reach it.
        /// </summary>
        public abstract void DeliveryTracking(DeliveryAppsOrderStatus status);

        /// <summary>
        /// GetResponseAPI passes (false, false, Authentication) when a call has neither headers nor
        /// parameters, and (true, true, Authentication) otherwise. The flags let the implementation
        /// leave out its default content type and authorization when the caller adds its own.
        /// </summary>
        protected abstract RestClient GetApiClient(bool skipType = false, bool skipAuth = false, bool Authentication = false);

        /// <summary>
        /// Every field that AccountLoad depends on is assigned before AccountLoad is called on the
        /// last line. AccountLoad is virtual and runs from this constructor, so a subclass override
        /// runs before the subclass's own constructor body and cannot rely on the subclass's
        /// fields.
        /// </summary>
        public DeliveryAppsIntegrationBusiness(InstallAttributes installAttributes, ILogger logger, PartnersEnum partner)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            _account = new DeliveryAppsPartnerAccount();
            ItemUnits = new List<ItemUnit>();
            deliveryAppsDataAccess = new DeliveryAppsDataAccess(installAttributes, logger);
            partnersDataAccess = new PartnersDataAccess(installAttributes, logger);
            partnersBusiness = new PartnersBusiness(installAttributes, logger);
            itemBusiness = new ItemBusiness(installAttributes, logger);
            // Read once here. A later change of environment does not affect an existing instance.
            if (Application.GetEnvironment() == ApplicationEnvironmentEnum.Production)
            {
                isProduction = true;
            }
            else
            {
                isProduction = false;
            }
            // If nothing is stored for the partner, the empty account created above is kept, with
            // only its Partner set.
            AccountLoad(partner);
        }

        /// <summary>
        /// Picks the concrete integration for a partner. OpenDeliveryBusiness serves several
        /// partners and receives a partner value that is then stored in the loaded account. Each
        /// call builds a new instance and therefore reloads the stored account.
        /// </summary>
        public static DeliveryAppsIntegrationBusiness Factory(PartnersEnum partnersEnum, InstallAttributes installAttributes, ILogger logger, PartnersEnum? openDeliveryPartnersEnum = null)
        {
            switch (partnersEnum)
            {
                case PartnersEnum.Rappi:
                    return new RappiBusiness(installAttributes, logger);
                case PartnersEnum.IFood:
                    return new IFoodBusiness(installAttributes, logger);
                case PartnersEnum.UberEats:
                    return new UberEatsBusiness(installAttributes, logger);
                case PartnersEnum.OpenDelivery:
                    return new OpenDeliveryBusiness(installAttributes, logger, PartnersEnum.OpenDelivery);
                case PartnersEnum.DeliveryLab:
                    return new OpenDeliveryBusiness(installAttributes, logger, PartnersEnum.DeliveryLab);
                case PartnersEnum.AppJusto:
                    return new OpenDeliveryBusiness(installAttributes, logger, PartnersEnum.AppJusto);
                case PartnersEnum.PedePronto:
                    return new OpenDeliveryBusiness(installAttributes, logger, PartnersEnum.OpenDelivery);
                case PartnersEnum.JamesDelivery:
                    return new JamesDeliveryBusiness(installAttributes, logger);
                case PartnersEnum.AnotaAI:
                    return new AnotaAIBusiness(installAttributes, logger);
                // Any partner without a case, including non-delivery partners, throws
                // NotImplementedException.
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Builds an integration for every partner in deliveryAppPartners and keeps only those
        /// whose stored account is active. An exception while building any single partner
        /// propagates and no list is returned.
        /// </summary>
        public static List<DeliveryAppsIntegrationBusiness> FactoryActive(InstallAttributes installAttributes, ILogger logger, PartnersEnum? openDeliveryEnum = null)
        {
            List<DeliveryAppsIntegrationBusiness> foods = new List<DeliveryAppsIntegrationBusiness>();
            deliveryAppPartners.ToList().ForEach(partner =>
            {
                DeliveryAppsIntegrationBusiness food = Factory(partner, installAttributes, logger, openDeliveryEnum);

                // The comparison with true treats a null result the same as an inactive account.
                if (food?.IsActive() == true)
                    foods.Add(food);
            });
            return foods;
        }

        /// <summary>
        /// The base has no configuration list. Only subclasses that override this support it.
        /// </summary>
        public virtual List<DeliveryAppsOpenDeliveryConfig> ConfigGet()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// When create is true, the partner's payment types are loaded through the data-access
        /// layer first. Either way the same `_account` instance is returned, so callers that change
        /// it also change this integration's state.
        /// </summary>
        public virtual DeliveryAppsPartnerAccount AccountGet(bool create = false)
        {
            if (!create)
                return _account;
            PaymentTypeLoad();
            return _account;
        }

        public virtual List<DeliveryAppsPartnerAccount> AccountListGet(bool create = false)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Saves new partner credentials and settings. First it makes sure the restaurant and
        /// delivery features are enabled when required. Then it copies the fields, activates the
        /// payment and delivery types, and authenticates active accounts. It deactivates the
        /// payment type for inactive accounts and finally stores the account JSON.
        /// </summary>
        public void ConfigSave(DeliveryAppsPartnerAccount deliveryAppsPartnerAccount)
        {
            // Delivery features are required only when PartnerConfigGet finds no partner
            // configuration for this partner.
            bool deliveryMaisRequired = IsDeliveryMaisRequired(deliveryAppsPartnerAccount.Partner);

            // The restaurant-module check runs first, so when both features are off the user sees
            // only this first message.
            if (!CheckBartabPdvEnable() && deliveryMaisRequired)
            {
                throw new InvalidOperationException("Habilite o Módulo Restaurante e o Serviço de Delivery acessando o menu Configurações > Restaurante > Dados Gerais antes de prosseguir com a configuração");
            }

            if (!CheckDeliveryPdvEnable() && deliveryMaisRequired)
            {
                throw new InvalidOperationException("Habilite o Serviço de Delivery acessando o menu Configurações > Restaurante > Dados Gerais antes de prosseguir com a configuração");
            }

            //Atribui conta
            _account.MerchantId = deliveryAppsPartnerAccount.MerchantId;
            _account.Username = deliveryAppsPartnerAccount.Username;
            _account.Password = deliveryAppsPartnerAccount.Password;
            _account.IsActive = deliveryAppsPartnerAccount.IsActive;
            _account.Token = deliveryAppsPartnerAccount.Token;
            _account.AuthorizationCode = deliveryAppsPartnerAccount.AuthorizationCode;
            _account.AuthorizationCodeReturn = deliveryAppsPartnerAccount.AuthorizationCodeReturn;
            _account.AuthorizationUrl = deliveryAppsPartnerAccount.AuthorizationUrl;
            _account.RefreshToken = deliveryAppsPartnerAccount.RefreshToken;
            // ActivatePaymentType saves the payment type as active, creating it if needed, before
            // authentication is tried. The saved ID is written to both the caller's object and
            // `_account`.
            _account.PaymentTypeID = deliveryAppsPartnerAccount.PaymentTypeID = ActivatePaymentType().PaymentTypeID;
            _account.MerchantCategories = deliveryAppsPartnerAccount.MerchantCategories;
            _account.AveragePreparationTime = deliveryAppsPartnerAccount.AveragePreparationTime;
            _account.MerchantDescription = deliveryAppsPartnerAccount.MerchantDescription;
            _account.TimePeriods = deliveryAppsPartnerAccount.TimePeriods;

            // Runs for inactive accounts as well, so a delivery type and a default deliveryman may
            // be created even when the account is being turned off.
            ActivateDeliveryType();

            // Faz a autenticação
            try
            {
                // forced is true here, so the subclass authenticates again instead of reusing an
                // earlier token.
                if (_account.IsActive)
                {
                    Auth(null, true);
                    // From here on the parameter refers to `_account` itself. If the token check
                    // below throws, the catch block turns off `_account.IsActive`. If Auth itself
                    // throws, this line never runs and only the caller's object is changed.
                    deliveryAppsPartnerAccount = _account;

                    if (string.IsNullOrEmpty(deliveryAppsPartnerAccount.Token))
                        throw new InvalidOperationException("Os dados informados para acesso estão inválidos.");
                }
            }
            catch (Exception)
            {
                // The exception is rethrown, so ConfigSaveOnly is skipped and nothing is stored
                // when authentication fails.
                deliveryAppsPartnerAccount.IsActive = false;
                throw;
            }

            // Only the payment type is deactivated. The delivery type created or activated above
            // stays as it is.
            if (!deliveryAppsPartnerAccount.IsActive)
                DeactivatePaymentType();  //Desativa somente Iten Pagamento

            // Stores `_account` only after all validation and authentication above have passed.
            ConfigSaveOnly();

            if (_account.IsActive && !deliveryAppsPartnerAccount.IsActive)
                throw new InvalidOperationException("Os dados informados para acesso estão inválidos.");
        }

        /// <summary>
        /// Serializes the entire `_account` and stores it under `_account.Partner`. AccountLoad
        /// later reads back the same JSON.
        /// </summary>
        protected virtual void ConfigSaveOnly()
        {
            //Salva conta
            var partnerBusiness = new PartnersBusiness(installAttributes, logger);
            partnerBusiness.CompanyPartnerConfigSave(_account.Partner, JsonHelper.Serialize(_account, true, false, false), null, true);
        }
        
        /// <summary>
        /// Replaces `_account` with the stored JSON when there is any. Partner is assigned
        /// afterwards, so the value passed in always wins over whatever the JSON contains.
        /// </summary>
        protected virtual void AccountLoad(PartnersEnum partner)
        {
            var companyPartnerConfig = partnersBusiness.CompanyPartnerConfigGet(partner);
            
            if(!string.IsNullOrEmpty(companyPartnerConfig.ConfigJson))
            {
                _account = JsonHelper.Deserialize<DeliveryAppsPartnerAccount>(companyPartnerConfig.ConfigJson);
            }

            _account.Partner = partner;
        }

        protected bool IsActive()
        {
            return _account.IsActive;
        }

        /// <summary>
        /// Throws when the account is inactive, or when either Username or Password is null or
        /// empty. The inactive check comes first.
        /// </summary>
        protected void NonActive()
        {
            if (!_account.IsActive)
                throw new Exception("Conta desativada!");

            if (string.IsNullOrEmpty(_account.Username) || string.IsNullOrEmpty(_account.Password))
                throw new Exception("Dados de autenticação inválidos");
        }

        #region IMPLEMENTAR

        /// <summary>
        /// Each member in this region throws NotImplementedException in the base. Call them only on
        /// subclasses known to override them.
        /// </summary>
        public virtual RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.Company OpenDeliveryCompanyGet()
        {
            throw new NotImplementedException("Metodo não implementado!");
        }

        public virtual void CompanyNotifiction()
        {
            throw new NotImplementedException("Metodo não implementado!");
        }

        public virtual void CompanyUpdate()
        {
            throw new NotImplementedException("Metodo não implementado!");
        }

        public virtual void MenuUpdate()
        {
            throw new NotImplementedException("Metodo não implementado!");
        }

        public virtual void SyncItemToPartner(List<DeliveryAppsPartnerItem> items)
        {
            throw new NotImplementedException();
        }

        public virtual void SyncMenuToPartner(List<DeliveryAppsCategory> menu, DeliveryAppsCategory partialCategory = null)
        {
            throw new NotImplementedException();
        }

        public virtual void SyncMenuFromPartner(bool isAutomaticallyImportProducts)
        {
            throw new NotImplementedException();
        }

        public virtual void MenuRestoreLastBackup()
        {
            throw new NotImplementedException();
        }

        public virtual void MenuRestoreBackup(int deliveryAppsMenuBackupHistoryID)
        {
            throw new NotImplementedException();
        }

        public virtual void MenuBackup(List<DeliveryAppsCategory> parcialMenu)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Loads every local menu category and removes this partner's data from each category that
        /// has any partner data.
        /// </summary>
        protected void MenuDelete(PartnersEnum partner)
        {
            //Deleta cardapio do parceiro
            var categories = deliveryAppsDataAccess.CategoryList();                        

            if (categories == null)
                return;

            // Apaga somente os dados do parceiro caso o cardapio contenha dados de mais de um parceiro
            foreach (DeliveryAppsCategory deliveryAppsCategory in categories)
            {
                // Passing the partner to CategoryDelete limits the removal to that partner's
                // entries on the category.
                if (deliveryAppsCategory.PartnersData != null && deliveryAppsCategory.PartnersData.Count > 0)
                {
                    deliveryAppsDataAccess.CategoryDelete(deliveryAppsCategory.DeliveryAppsCategoryID, partner);
                }
            }

            // Caso nao exista mais dados de nenhum parceiro, apaga o menu
            foreach (DeliveryAppsCategory deliveryAppsCategory in categories)
            {
                if (deliveryAppsCategory.PartnersData == null && deliveryAppsCategory.PartnersData.Count == 0)
                {
                    deliveryAppsDataAccess.CategoryDelete(deliveryAppsCategory.DeliveryAppsCategoryID, null);
                }
            }
        }

        /// <summary>
        /// Resolves the stored category from the first partner-data entry's PartnerCategoryID. The
        /// category must have at least one PartnersData entry.
        /// </summary>
        protected DeliveryAppsCategory SelectCategory(DeliveryAppsCategory category, PartnersEnum partner)
        {
            return deliveryAppsDataAccess.CategoryPartnerGet(category.PartnersData[0].PartnerCategoryID, partner);
        }

        /// <summary>
        /// Looks up the stored item by the first partner-data entry's PartnerItemID. The item must
        /// have at least one PartnersData entry.
        /// </summary>
        protected DeliveryAppsItem SelectItem(DeliveryAppsItem item, PartnersEnum partner)
        {
            return deliveryAppsDataAccess.ItemPartnerGet(item.PartnersData[0].PartnerItemID, partner);
        }

        /// <summary>
        /// The code given is an ERP internal code. MenuSave builds it as the partner enum name
        /// followed by the partner item or option ID, which is the same format the ParseItem
        /// methods store in InternalCode.
        /// </summary>
        protected Item SelectErpItem(string ds_code)
        {
            return deliveryAppsDataAccess.ItemErpGet(ds_code);
        }

        /// <summary>
        /// Makes sure every category, item, group and option in the menu has a partner-data entry
        /// for `_account.Partner`. The tree is changed in place. Missing entries are created as
        /// active with a new GUID partner ID. Existing entries get their external code recomputed
        /// and a new GUID partner ID on every call.
        /// </summary>
        protected void PrepareMenu(List<DeliveryAppsCategory> menu)
        {
            try

            {
                menu.ForEach(category =>
                {
                    // A new one-element list is built when no entry exists for this partner, and
                    // it replaces whatever PartnersData held before, including entries that belong
                    // to other partners.
                    var partnerCategory = category.GetPartnerData(_account.Partner);

                    if (partnerCategory == null)
                    {
                        partnerCategory = new DeliveryAppsCategoryPartnerData();
                        List <DeliveryAppsCategoryPartnerData> deliveryAppsCategoriesPartnerData = new List<DeliveryAppsCategoryPartnerData>();

                        deliveryAppsCategoriesPartnerData.Clear();

                        partnerCategory.DeliveryAppsCategoryID = category.DeliveryAppsCategoryID;
                        partnerCategory.IsActive = true;
                        partnerCategory.Partner = _account.Partner;
                        partnerCategory.Status = DeliveryAppsStatusEnum.Active;
                        partnerCategory.ExternalCode = new DeliveryAppsBusiness(installAttributes, logger).GetCategoryExternalCode(category.DeliveryAppsCategoryID.ToString());
                        partnerCategory.PartnerCategoryID = Guid.NewGuid().ToString();
                        deliveryAppsCategoriesPartnerData.Add(partnerCategory);

                        category.PartnersData = deliveryAppsCategoriesPartnerData;
                    }
                    else
                    {
                        // Even when an entry already exists, its PartnerCategoryID changes on each
                        // run, so IDs from an earlier run no longer match.
                        partnerCategory.ExternalCode = new DeliveryAppsBusiness(installAttributes, logger).GetCategoryExternalCode(category.DeliveryAppsCategoryID.ToString());
                        partnerCategory.PartnerCategoryID = Guid.NewGuid().ToString();
                    }

                    if (category.Items != null && category.Items.Count > 0)
                    {
                        category.Items.ForEach(item =>
                        {
                            var partnerItem = item.GetPartnerData(_account.Partner);
                            if (partnerItem == null)
                            {
                                partnerItem = new DeliveryAppsItemPartnerData();
                                List<DeliveryAppsItemPartnerData> deliveryAppsItemPartnersData = new List<DeliveryAppsItemPartnerData>();

                                deliveryAppsItemPartnersData.Clear();

                                partnerItem.DeliveryAppsItemID = item.DeliveryAppsItemID;
                                partnerItem.Partner = _account.Partner;
                                partnerItem.IsActive = item.IsActive;
                                partnerItem.Status = DeliveryAppsStatusEnum.Active;
                                partnerItem.SaleValue = item.SaleValue;
                                partnerItem.OriginalValue = item.OriginalValue;
                                partnerItem.ExternalCode = new DeliveryAppsBusiness(installAttributes, logger).GetItemExternalCode(item.DeliveryAppsItemID.ToString());
                                partnerItem.PartnerItemID = Guid.NewGuid().ToString();
                                deliveryAppsItemPartnersData.Add(partnerItem);

                                item.PartnersData = deliveryAppsItemPartnersData;
                            }
                            else
                            {
                                partnerItem.ExternalCode = new DeliveryAppsBusiness(installAttributes, logger).GetItemExternalCode(item.DeliveryAppsItemID.ToString());
                                partnerItem.PartnerItemID = Guid.NewGuid().ToString();
                            }

                            if (item.Groups != null && item.Groups.Count > 0)
                            {
                                item.Groups.ForEach(group =>
                                {
                                    // A group with minimum 0 and maximum 0 gets a maximum of 10
                                    // before its partner data is copied. For example, a group
                                    // stored as 0/0 is sent as optional with up to 10 choices.
                                    // MenuSave applies the same default.
                                    if (group.MinimumQuantity == 0 && group.MaximumQuantity == 0)
                                    {
                                        group.MaximumQuantity = 10;
                                    }

                                    var partnerGroup = group.GetPartnerData(_account.Partner);

                                    if (partnerGroup == null)
                                    {
                                        partnerGroup = new DeliveryAppsItemOptionGroupPartnerData();
                                        List<DeliveryAppsItemOptionGroupPartnerData> deliveryAppsItemOptionGroupPartnersData = new List<DeliveryAppsItemOptionGroupPartnerData>();

                                        deliveryAppsItemOptionGroupPartnersData.Clear();

                                        partnerGroup.DeliveryAppsItemOptionGroupID = group.DeliveryAppsItemOptionGroupID;
                                        partnerGroup.Partner = _account.Partner;
                                        partnerGroup.PartnerItemOptionGroupID = Guid.NewGuid().ToString();
                                        partnerGroup.IsActive = group.IsActive;
                                        partnerGroup.Status = DeliveryAppsStatusEnum.Active;
                                        partnerGroup.MinimumQuantity = group.MinimumQuantity;
                                        partnerGroup.MaximumQuantity = group.MaximumQuantity;
                                        partnerGroup.ExternalCode = new DeliveryAppsBusiness(installAttributes, logger).GetGroupExternalCode(group.DeliveryAppsItemOptionGroupID.ToString());
                                        partnerGroup.PartnerItemOptionGroupID = Guid.NewGuid().ToString();
                                        deliveryAppsItemOptionGroupPartnersData.Add(partnerGroup);

                                        group.PartnersData = deliveryAppsItemOptionGroupPartnersData;
                                    }
                                    else
                                    {
                                        partnerGroup.ExternalCode = new DeliveryAppsBusiness(installAttributes, logger).GetGroupExternalCode(group.DeliveryAppsItemOptionGroupID.ToString());
                                        partnerGroup.PartnerItemOptionGroupID = Guid.NewGuid().ToString();
                                    }

                                    if (group.Options != null && group.Options.Count > 0)
                                    {
                                        group.Options.ForEach(option =>
                                        {
                                            var partnerOption = option.GetPartnerData(_account.Partner);
                                            if (partnerOption == null)
                                            {
                                                partnerOption = new DeliveryAppsItemOptionPartnerData();
                                                List<DeliveryAppsItemOptionPartnerData> deliveryAppsItemOptionPartnersData = new List<DeliveryAppsItemOptionPartnerData>();

                                                deliveryAppsItemOptionPartnersData.Clear();

                                                partnerOption.DeliveryAppsItemOptionID = option.DeliveryAppsItemOptionID;
                                                partnerOption.Partner = _account.Partner;
                                                partnerOption.PartnerItemOptionID = Guid.NewGuid().ToString();
                                                partnerOption.IsActive = option.IsActive;
                                                partnerOption.Status = DeliveryAppsStatusEnum.Active;
                                                partnerOption.SaleValue = option.SaleValue;
                                                partnerOption.OriginalValue = option.OriginalValue;
                                                partnerOption.ExternalCode = new DeliveryAppsBusiness(installAttributes, logger).GetOptionExternalCode(option.DeliveryAppsItemOptionID.ToString());
                                                partnerOption.PartnerItemOptionID = Guid.NewGuid().ToString();
                                                deliveryAppsItemOptionPartnersData.Add(partnerOption);

                                                option.PartnersData = deliveryAppsItemOptionPartnersData;
                                            }
                                            else
                                            {
                                                partnerOption.ExternalCode = new DeliveryAppsBusiness(installAttributes, logger).GetOptionExternalCode(option.DeliveryAppsItemOptionID.ToString());
                                                partnerOption.PartnerItemOptionID = Guid.NewGuid().ToString();
                                            }
                                        });
                                    }
                                });
                            }
                        });
                    }
                });
            }
            catch (Exception ex)
            {
                //Nao possue informacao
                throw new InvalidOperationException(ex.Message.ToString());
            }
        }

        /// <summary>
        /// Stores a menu returned by a partner. For each category it reuses the local category ID,
        /// then saves the category and its items. Items are linked to or created as ERP items, and
        /// optional tax data is saved. Groups and options are saved after their parent so that
        /// parent IDs are known. Finally the caller's list is replaced with the saved rows from the
        /// database.
        /// </summary>
        public void MenuSave(List<DeliveryAppsCategory> menu, bool isAutomaticallyImportProducts = false, bool isInstallationTax = false)
        {
            // The unit cache has to be filled before any ERP item is created.
            LoadCache();
            DeliveryAppsBusiness deliveryAppsBusiness = new DeliveryAppsBusiness(installAttributes, logger);

            // Shared by items and options during this one call, so an item and an option with the
            // same name, ignoring case, end up on a single ERP item.
            List<Item> erpItemsInserted = new List<Item>();

            menu.ForEach(category =>
            {
                //Tratamento para grava Menu de Pedido retornado do Parceiro
                if (category.PartnersData.Count > 0)
                {
                    // Finds an existing local category with the same partner category ID, so that
                    // CategorySave receives the existing local ID instead of the incoming one.
                    DeliveryAppsCategory deliveryAppsCategory = this.SelectCategory(category, this._account.Partner);

                    if (deliveryAppsCategory != null)
                    {
                        category.DeliveryAppsCategoryID = deliveryAppsCategory.DeliveryAppsCategoryID;
                    }

                    deliveryAppsBusiness.CategorySave(category, (int)_account.Partner);
                }
                else
                {
                    // A category without partner data is skipped along with all of its items.
                    return;
                }

                if (category.Items == null || category.Items.Count == 0)
                    return;

                // Salva os itens
                category.Items.ForEach(item =>
                {
                    // Oversized items are logged and skipped. Their groups and options are not
                    // saved either.
                    if (IsInvalidItem(item))
                    {
                        logger.WriteMessage("Item inválido - Limite de caracteres foi excedido. ", "item: " + JsonHelper.Serialize(item) + " PartnersData: " + JsonHelper.Serialize(item.PartnersData), MethodBase.GetCurrentMethod());
                        return;
                    }

                    item.DeliveryAppsCategoryID = category.DeliveryAppsCategoryID;

                    // Ao importar do parceiro, verifica se o item existe no ERP. So cria e sinc se nao existir. Caso exista, apenas sinc.
                    if (item.PartnersData != null && item.PartnersData.Count > 0)
                    {
                        // The key is the partner enum name followed by the partner item ID, for
                        // example "Rappi" and "123" give "Rappi123". It matches the InternalCode
                        // written by ParseItemFromDeliveryAppsItem.
                        string partnerItemId = item.PartnersData[0].Partner.ToString() + item.PartnersData[0].PartnerItemID;
                        if (!string.IsNullOrEmpty(partnerItemId))
                        {
                            Item itemERP = SelectErpItem(partnerItemId);

                            if (itemERP != null)
                            {
                                item.ItemID = itemERP.ItemID;
                            }
                        }
                    }

                    // With auto-import on, an unlinked item becomes a new ERP item, deduplicated
                    // by name within this call. With auto-import off, it is only linked when an
                    // ERP item with the computed internal code already exists. Otherwise ItemID
                    // stays empty.
                    if ((isAutomaticallyImportProducts == true) && (item.ItemID == null || item.ItemID == 0))
                    {
                        AutomaticallyCreateDeliveryAppsItem(item, erpItemsInserted);
                    }
                    if ((isAutomaticallyImportProducts == false) && (item.ItemID == null || item.ItemID == 0))
                    {
                        AutomaticallyImportDeliveryAppsItem(item, null);
                    }

                    // Tax data is saved only during installation and only when the linked Item
                    // object carries both CST and NCM. An item linked above by ItemID alone, with
                    // no Item object, is skipped.
                    if (isInstallationTax && item.ItemID != null && item.Item != null && item.Item.CstID != null && item.Item.NcmID != null)
                    {
                        SaveTax(item.Item);
                    }

                    // The groups are taken off the item so that ItemSave stores the item alone.
                    // The copied list is saved afterwards, once the item's ID is known.
                    var groupsItem = new List<DeliveryAppsItemOptionGroup>();
                    groupsItem.AddRange(item.Groups ?? new List<DeliveryAppsItemOptionGroup>());
                    item.Groups?.Clear();

                    // Reuses the local item ID of an item already stored for this partner item ID.
                    DeliveryAppsItem deliveryAppsItem = this.SelectItem(item, this._account.Partner);

                    if (deliveryAppsItem != null )
                    {
                        item.DeliveryAppsItemID = deliveryAppsItem.DeliveryAppsItemID;
                    }

                    deliveryAppsBusiness.ItemSave(item);

                    if (groupsItem == null || groupsItem.Count == 0)
                        return;

                    // Salva os grupos de cada item
                    groupsItem.ForEach(group =>
                    {
                        if (group.MinimumQuantity == 0 && group.MaximumQuantity == 0)
                        {
                            group.MaximumQuantity = 10;
                        }
                    
                        // Read after ItemSave so that the group points at the item that was just
                        // saved.
                        group.DeliveryAppsItemID = item.DeliveryAppsItemID;
                        var options = new List<DeliveryAppsItemOption>();
                        options.AddRange(group.Options ?? new List<DeliveryAppsItemOption>());
                        // Options are detached in the same way, so the group is saved on its own
                        // and its options are saved afterwards under the group's ID.
                        group.Options?.Clear();

                        deliveryAppsBusiness.ItemOptionGroupSave(group, group.GetPartnerData(_account.Partner));

                        if (options == null || options.Count == 0)
                            return;

                        // Salva os grupos de cada item OPTION
                        options.ForEach(option =>
                        {
                            // Read after ItemOptionGroupSave has run for the parent group.
                            option.DeliveryAppsItemOptionGroupID = group.DeliveryAppsItemOptionGroupID;

                            // Ao importar do parceiro, verifica se o item existe no ERP. So cria e sinc se nao existir. Caso exista, apenas sinc.
                            if (option.PartnersData != null && option.PartnersData.Count > 0)
                            {
                                // The key has the same format as for items, but uses the partner
                                // option ID. It matches the InternalCode written by
                                // ParseItemFromDeliveryAppsItemOption.
                                string partnerItemOptionId = option.PartnersData[0].Partner.ToString() + option.PartnersData[0].PartnerItemOptionID;
                                if (!string.IsNullOrEmpty(partnerItemOptionId))
                                {
                                    Item itemERP = SelectErpItem(partnerItemOptionId);

                                    if (itemERP != null)
                                    {
                                        option.ItemID = itemERP.ItemID;
                                    }
                                }
                            }

                            if ((isAutomaticallyImportProducts == true) && (option.ItemID == null || option.ItemID == 0))
                            {
                                AutomaticallyCreateDeliveryAppsItemOption(option, erpItemsInserted);
                            }
                            if ((isAutomaticallyImportProducts == false) && (option.ItemID == null || option.ItemID == 0))
                            {
                                AutomaticallyImportDeliveryAppsItem(null, option);
                            }

                            if (isInstallationTax && option.ItemID != null && option.Item != null && option.Item.CstID != null && option.Item.NcmID != null)
                            {
                                SaveTax(option.Item);
                            }

                            deliveryAppsBusiness.ItemOptionSave(option);
                        });
                    });
                });
            });

            // Reloads the full menu from the database after saving, so the caller receives stored
            // IDs and not the incoming objects.
            var deliveryAppsDataAccess = new DeliveryAppsDataAccess(installAttributes, logger);
            var listdb = deliveryAppsDataAccess.MenuGet();
            var listCategory = new List<DeliveryAppsCategory>();
            // With more than one incoming category, the caller's list becomes the whole stored
            // menu. With exactly one, only the stored category with the same ID is kept, for
            // example an incoming category 7 gives the stored category 7. With none, the list is
            // left as it is.
            if (menu.Count > 1 )
            {
                listCategory = new List<DeliveryAppsCategory>(listdb);
            }
            else if ( menu.Count == 1 )
            {
                listCategory = new List<DeliveryAppsCategory>();
                listCategory.Clear();
                menu.ForEach(menuCategory =>
                {
                    listdb.ForEach(category =>
                    {
                        if (category.DeliveryAppsCategoryID == menuCategory.DeliveryAppsCategoryID)
                        {
                            listCategory.Add(category);
                        }
                    });
                });
            }
            
            // The caller's list is cleared and refilled only when at least one category was found.
            // Otherwise it keeps the incoming objects.
            if ( listCategory != null && listCategory.Count > 0 )
            { 
                menu.Clear();
                menu.AddRange(listCategory);
            }
        }

        /// <summary>
        /// An item is rejected when its name is over 100 characters, its description is over 1000,
        /// or any partner-data external code is over 25. A null or empty name, description or code
        /// never counts as too long.
        /// </summary>
        private bool IsInvalidItem(DeliveryAppsItem deliveryItem)
        {
            bool deliveryAppsItemPartnerInvalid = false;

            if (deliveryItem.PartnersData != null && deliveryItem.PartnersData.Count > 0)
            {
                deliveryAppsItemPartnerInvalid = deliveryItem.PartnersData.Any(x => !string.IsNullOrEmpty(x.ExternalCode) && x.ExternalCode.Length > 25);
            }

            return ((!string.IsNullOrEmpty(deliveryItem.Name) && deliveryItem.Name.Length > 100) || (!string.IsNullOrEmpty(deliveryItem.Description) && deliveryItem.Description.Length > 1000)) || deliveryAppsItemPartnerInvalid;
        }

        /// <summary>
        /// Only links to an ERP item that already exists. The item or option is turned into an
        /// unsaved Item just to compute its internal code. An ERP item with that code is then
        /// searched for, and nothing is saved when none is found.
        /// </summary>
        private void AutomaticallyImportDeliveryAppsItem(DeliveryAppsItem deliveryAppsItem = null, DeliveryAppsItemOption deliveryAppsItemOption = null)
        {
            if (deliveryAppsItem == null && deliveryAppsItemOption == null) throw new InvalidOperationException("Item não pode ser nulo");

            var itemErpToImport = deliveryAppsItem != null ? ParseItemFromDeliveryAppsItem(deliveryAppsItem) : ParseItemFromDeliveryAppsItemOption(deliveryAppsItemOption);
            Item itemErp = GetItemErp(itemErpToImport);

            if (itemErp != null)
            {
                if (deliveryAppsItem != null)
                {
                    deliveryAppsItem.Item = itemErp;
                    deliveryAppsItem.ItemID = itemErp.ItemID;
                }
                else if (deliveryAppsItemOption != null)
                {
                    deliveryAppsItemOption.Item = itemErp;
                    deliveryAppsItemOption.ItemID = itemErp.ItemID;
                }
            }
        }

        /// <summary>
        /// Reuses an ERP item created earlier in the same MenuSave call when the names match,
        /// ignoring case. Otherwise it saves a new one. If saving returns null, Item and ItemID
        /// both end up null.
        /// </summary>
        private void AutomaticallyCreateDeliveryAppsItem(DeliveryAppsItem deliveryAppsItem, List<Item> erpItemsInserted)
        {
            Item existingErpItem = erpItemsInserted.FirstOrDefault(x => x.Name.Equals(deliveryAppsItem.Name, StringComparison.CurrentCultureIgnoreCase));                       

            if (existingErpItem == null)
            {
                existingErpItem = SaveErpItem(deliveryAppsItem);
                if (existingErpItem != null)
                    erpItemsInserted.Add(existingErpItem);
            }

            deliveryAppsItem.Item = existingErpItem;
            deliveryAppsItem.ItemID = existingErpItem?.ItemID;
        }

        /// <summary>
        /// Works like the item version, and shares the same list with it, so an option named like
        /// an earlier item reuses that item's ERP record.
        /// </summary>
        private void AutomaticallyCreateDeliveryAppsItemOption(DeliveryAppsItemOption deliveryAppsItemOption, List<Item> erpItemsInserted)
        {
            Item existingErpItem = erpItemsInserted.FirstOrDefault(x => x.Name.Equals(deliveryAppsItemOption.Name, StringComparison.CurrentCultureIgnoreCase));

            if (existingErpItem == null)
            {
                existingErpItem = SaveErpItem(null, deliveryAppsItemOption);
                if (existingErpItem != null)
                    erpItemsInserted.Add(existingErpItem);
            }

            deliveryAppsItemOption.Item = existingErpItem;
            deliveryAppsItemOption.ItemID = existingErpItem?.ItemID;
        }

        private void SaveTax(Item item)
        {
            itemBusiness.SaveTaxData(item);
        }

        /// <summary>
        /// Requires either an item or an option, and requires the unit with ID 1 to be cached. The
        /// parsed Item is sent to ItemBusiness.Save, and the saved result is returned.
        /// </summary>
        private Item SaveErpItem(DeliveryAppsItem deliveryAppsItem, DeliveryAppsItemOption deliveryAppsItemOption = null)
        {
            if (deliveryAppsItem == null && deliveryAppsItemOption == null)
                throw new InvalidOperationException("Item não pode ser nulo");

            LoadCache();
            var newSystemBarCode = itemBusiness.GetNewSystemBarcode().ToString();
            var itemUnit = ItemUnits.Where(x => x.ItemUnitID == 1).FirstOrDefault();

            if (itemUnit == null)
                throw new InvalidOperationException("Unidade de medida não pode ser nula");

            var itemErp = new Item();

            itemErp = deliveryAppsItem != null ? ParseItemFromDeliveryAppsItem(deliveryAppsItem) : ParseItemFromDeliveryAppsItemOption(deliveryAppsItemOption);            

            return itemBusiness.Save(itemErp);
        }

        /// <summary>
        /// Builds an unsaved ERP Item from a menu item. It gets the unit with ID 1, a new system
        /// barcode and the price rules below, and an ItemID of 0, which is the value MenuSave
        /// treats as not yet linked.
        /// </summary>
        private Item ParseItemFromDeliveryAppsItem(DeliveryAppsItem deliveryAppsItem)
        {
            ItemBusiness itemBusiness = new ItemBusiness(installAttributes, logger);
            var newSystemBarCode = itemBusiness.GetNewSystemBarcode().ToString();
            var itemUnit = ItemUnits.Where(x => x.ItemUnitID == 1).FirstOrDefault();

            if (itemUnit == null)
                throw new InvalidOperationException("Unidade de medida não pode ser nula");

            var itemErp = new Item();
            if (deliveryAppsItem.PartnersData != null && deliveryAppsItem.PartnersData.Count > 0)
            {
                var partnersItemData = deliveryAppsItem.GetPartnerData(deliveryAppsItem.PartnersData[0].Partner);
                // When partner data exists, the internal code is the first entry's partner name
                // followed by its PartnerItemID. That is the key MenuSave uses with SelectErpItem.
                itemErp.InternalCode = partnersItemData.Partner.ToString() + partnersItemData.PartnerItemID;
            }
            else
            {
                // Without any partner data, the internal code comes from InternalCodeGet, using
                // the external code for this account's partner if there is one.
                var partnersItemData = deliveryAppsItem.GetPartnerData(_account.Partner);
                itemErp.InternalCode = InternalCodeGet(partnersItemData?.ExternalCode);
            }

            itemErp.ItemID = 0;
            itemErp.ItemTypeID = 1;
            itemErp.Name = deliveryAppsItem.Name;
            // A "2" followed by the barcode number left-padded to 12 digits, giving 13 characters.
            // For example, 345 becomes "2000000000345".
            itemErp.BarCode = "2" + newSystemBarCode.PadLeft(12, '0');
            itemErp.ItemUnit = itemUnit;
            itemErp.ItemUnitID = itemUnit.ItemUnitID;
            itemErp.IsActive = true;
            // The promotional SaleValue wins only when it is positive. Otherwise OriginalValue is
            // used. If both are 0 the price becomes 0.01, so no ERP item is created with a zero
            // price.
            itemErp.SaleValue = deliveryAppsItem.SaleValue > 0 ? deliveryAppsItem.SaleValue : deliveryAppsItem.OriginalValue;
            if (itemErp.SaleValue == 0) itemErp.SaleValue = 0.01m;
            itemErp.Description = deliveryAppsItem.Description;

            return itemErp;
        }

        /// <summary>
        /// The same construction as ParseItemFromDeliveryAppsItem, but for an option. The internal
        /// code from partner data uses PartnerItemOptionID.
        /// </summary>
        private Item ParseItemFromDeliveryAppsItemOption(DeliveryAppsItemOption deliveryAppsItemOption)
        {
            ItemBusiness itemBusiness = new ItemBusiness(installAttributes, logger);
            var newSystemBarCode = itemBusiness.GetNewSystemBarcode().ToString();
            var itemUnit = ItemUnits.Where(x => x.ItemUnitID == 1).FirstOrDefault();

            if (itemUnit == null)
                throw new InvalidOperationException("Unidade de medida não pode ser nula");

            var itemErp = new Item();
            if (deliveryAppsItemOption.PartnersData != null && deliveryAppsItemOption.PartnersData.Count > 0)
            {
                var partnersItemData = deliveryAppsItemOption.GetPartnerData(deliveryAppsItemOption.PartnersData[0].Partner);
                itemErp.InternalCode = partnersItemData.Partner.ToString() + partnersItemData.PartnerItemOptionID;
            }
            else
            {
                var partnersItemData = deliveryAppsItemOption.GetPartnerData(_account.Partner);
                itemErp.InternalCode = InternalCodeGet(partnersItemData?.ExternalCode);
            }

            itemErp.ItemID = 0;
            itemErp.ItemTypeID = 1;
            itemErp.Name = deliveryAppsItemOption.Name;
            itemErp.BarCode = "2" + newSystemBarCode.PadLeft(12, '0');
            itemErp.ItemUnit = itemUnit;
            itemErp.ItemUnitID = itemUnit.ItemUnitID;
            itemErp.IsActive = true;
            itemErp.SaleValue = deliveryAppsItemOption.SaleValue > 0 ? deliveryAppsItemOption.SaleValue : deliveryAppsItemOption.OriginalValue;
            if (itemErp.SaleValue == 0) itemErp.SaleValue = 0.01m;
            itemErp.Description = deliveryAppsItemOption.Description;

            return itemErp;
        }

        /// <summary>
        /// Builds an ERP internal code of at most 20 characters when an external code is given. The
        /// partner enum name comes first, then the external code. When the combination is too long,
        /// characters are cut from the start of the external code.
        /// </summary>
        private string InternalCodeGet(string externalCode)
        {
            // Used only when there is no external code. The result is then the partner name
            // followed by a random non-negative int, so two calls give different codes.
            int internalCode = new Random().Next(0, int.MaxValue);

            if (string.IsNullOrEmpty(externalCode))
                return $"{_account.Partner}{internalCode}";

            var partnerLength = _account.Partner.ToString().Length;
            if ((partnerLength + externalCode.Length) > 20)
            {
                // Example: partner "IFood" (5 characters) plus an 18-character code is 23, so
                // Substring(3) keeps the last 15 characters and the result is exactly 20.
                return $"{_account.Partner}{externalCode.Substring((partnerLength + externalCode.Length) - 20)}";
            }
            return $"{_account.Partner}{externalCode}";
        }

        /// <summary>
        /// Looks up ERP items by the internal code and loads the first match by ID to get the full
        /// record. Returns null when nothing matches.
        /// </summary>
        private Item GetItemErp(Item item)
        {
            List<Item> itemList = itemBusiness.ListByInternalCodeList(new List<string>() { item.InternalCode });
            if (itemList != null && itemList.Count > 0)
            {
                return itemBusiness.Get(itemList[0].ItemID);
            }
            return null;
        }

        /// <summary>
        /// Fills the unit cache once. Later calls do nothing while it holds any entries.
        /// </summary>
        protected void LoadCache()
        {
            if (ItemUnits == null || !ItemUnits.Any())
                ItemUnits.AddRange(new ItemUnitBusiness(installAttributes, logger).List());
        }

        public void PaymentTypeLoad()
        {
            deliveryAppsDataAccess.PaymentTypeLoad(_account.Partner);
        }

        /// <summary>
        /// Builds the partner's payment type in memory only; ActivatePaymentType saves it. It is a
        /// predefined, online point-of-sale type named after the partner and linked to it through
        /// PartnerID.
        /// </summary>
        private PaymentType CreatePaymentType()
        {
            PaymentType paymentType = new PaymentType()
            {
                IsPdv = true,
                Name = _account.Partner.ToString(),
                Order = 999,
                IsPreDefined = true,
                EcfAlias = $"FENNOVIO-{_account.Partner}",
                Code = "99",
                IsOnline = true,
                PartnerID = _account.Partner,
                PaymentConditions = new List<PaymentCondition>()
            };

            // The single payment condition is for sales only, not a cash condition, with one
            // installment and a one-day interval and receive period.
            PaymentCondition paymentCondition = new PaymentCondition();
            {
                paymentCondition.Name = string.Format("({0})", _account.Partner);
                paymentCondition.IsActiveSale = true;
                paymentCondition.IsCashCondition = false;
                paymentCondition.IsPreDefined = true;
                paymentCondition.IsActivePurchase = false;
                paymentCondition.InstallmentsQuantity = 1;
                paymentCondition.IntervalFirstDay = 1;
                paymentCondition.ReceiveDays = 1;
            };

            paymentType.PaymentConditions.Add(paymentCondition);

            return paymentType;
        }

        /// <summary>
        /// Loads every payment type and takes the first one that either belongs to this partner
        /// through PartnerID or whose EcfAlias equals GetPaymentName, ignoring case. When the
        /// partner name makes the alias longer than 15 characters, the truncated name no longer
        /// equals the stored alias, and only the PartnerID match can find it.
        /// </summary>
        private PaymentType GetPaymentType()
        {
            return new PaymentTypeBusiness(installAttributes, logger)
               .ListAll()
               .FirstOrDefault(x =>
               (x.PartnerID == _account.Partner) ||
               (string.Equals(x.EcfAlias, GetPaymentName(), StringComparison.CurrentCultureIgnoreCase)));
        }

        /// <summary>
        /// The alias is cut to 15 characters. For example, the prefix plus "IFood" is 14 characters
        /// and stays whole, while a longer partner name is cut.
        /// </summary>
        private string GetPaymentName()
        {
            var paymentName = $"FENNOVIO-{_account.Partner}";

            if (paymentName.Length <= 15)
                return paymentName;

            return paymentName.Substring(0, 15);
        }

        /// <summary>
        /// Reactivates the existing payment type, or creates one, and returns the saved result
        /// whose PaymentTypeID ConfigSave stores.
        /// </summary>
        protected PaymentType ActivatePaymentType()
        {
            var paymentType = GetPaymentType();

            if (paymentType == null)
                paymentType = CreatePaymentType();

            paymentType.Active = true;

            return new PaymentTypeBusiness(installAttributes, logger).Save(paymentType);
        }

        /// <summary>
        /// Returns null without saving anything when the partner has no payment type.
        /// </summary>
        private PaymentType DeactivatePaymentType()
        {
            var paymentType = GetPaymentType();

            if (paymentType == null)
                return null;

            paymentType.Active = false;

            return new PaymentTypeBusiness(installAttributes, logger).Save(paymentType);
        }

        /// <summary>
        /// Reads the company configuration on every call, so a setting changed elsewhere takes
        /// effect immediately.
        /// </summary>
        private bool CheckBartabPdvEnable()
        {
            var configDataAccess = new CompanyConfigurationDataAccess(this.installAttributes, this.logger);
            if (configDataAccess.Get().UseBartab)
            {
                return true;
            }

            return false;
        }

        private bool CheckDeliveryPdvEnable()
        {
            var configDataAccess = new CompanyConfigurationDataAccess(this.installAttributes, this.logger);
            if (configDataAccess.Get().UsePdvDelivery)
            {
                return true;
            }

            return false;
        }

        private List<DeliveryType> GetDeliveryType()
        {
            return new DeliveryConfigurationBusiness(installAttributes, logger)
               .GetDeliveryTypes();
        }

        private List<Deliveryman> GetDeliveryMan(int deliveryTypeID)
        {
            return new DeliveryConfigurationBusiness(installAttributes, logger)
               .GetDeliveryManByDeliveryType(deliveryTypeID);
        }

        /// <summary>
        /// Makes sure a delivery type exists and is active for this partner. When that type is
        /// activated here, it also gets a default active deliveryman if it has none.
        /// </summary>
        private void ActivateDeliveryType()
        {
            string nameDeliveryMan = string.Empty;
            switch (_account.Partner)
            {
                case PartnersEnum.IFood:
                    nameDeliveryMan = "iFood";
                    break;
                case PartnersEnum.Rappi:
                    nameDeliveryMan = "Rappi";
                    break;
                case PartnersEnum.UberEats:
                    nameDeliveryMan = "Uber Eats";
                    break;
                case PartnersEnum.JamesDelivery:
                    nameDeliveryMan = "James Delivery";
                    break;
                case PartnersEnum.OpenDelivery:
                    nameDeliveryMan = "Pede Pronto";
                    break;
                case PartnersEnum.DeliveryLab:
                    nameDeliveryMan = "Delivery Lab";
                    break;
                case PartnersEnum.AppJusto:
                    nameDeliveryMan = "App Justo";
                    break;
                case PartnersEnum.AnotaAI:
                    nameDeliveryMan = "Anota AI";
                    break;
            }

            // Matches the first delivery type whose name contains either the display name chosen
            // above or the partner enum name, both compared in lower case. For example, a type
            // named with a spaced display name is still found even though the enum name has no
            // space.
            var deliveryType = GetDeliveryType()
                .FirstOrDefault(x =>
                    (x.Name?.ToLower().Contains(nameDeliveryMan.ToLower()) == true) ||
                    (x.Name?.ToLower().Contains(_account.Partner.ToString().ToLower()) == true));

            // A newly saved type has only its name set. It goes through the activation branch
            // below unless Save already marks it active.
            if (deliveryType == null)
                deliveryType = new DeliveryTypeBusiness(installAttributes, logger)
                    .Save(new DeliveryType { Name = nameDeliveryMan });

            // Types that are already active are left alone, and their deliverymen are not checked.
            if (!deliveryType.IsActive)
            {
                // Ativa tipo de entrega
                deliveryType.IsActive = true;
                new DeliveryConfigurationBusiness(installAttributes, logger).UpdateDeliveryType(deliveryType);

                //Cadastra um entregador default
                List<Deliveryman> deliveryManList = new List<Deliveryman>();
                deliveryManList = GetDeliveryMan(deliveryType.DeliveryTypeID).Where(x => x.IsActive).ToList();
                // A deliveryman is added only when the type has no active one, so inactive
                // deliverymen do not count.
                if (deliveryManList.Count == 0)
                {
                    var deliveryMan = new Deliveryman {Name = string.Format("ENTREGADOR {0}", _account.Partner), IsActive = true, DeliveryTypeID = deliveryType.DeliveryTypeID};
                    new DeliveryConfigurationBusiness(installAttributes, logger)
                       .DeliverymanInsertWithDeliveryType(deliveryMan);
                }
            }
        }

        private bool IsDeliveryMaisRequired(PartnersEnum partner)
        {
            var partnerBusiness = new Business.Partners.PartnersBusiness(installAttributes, logger);
            var partnerConfig = partnerBusiness.PartnerConfigGet(partner);

            // True means no partner-level configuration exists. ConfigSave then requires the
            // restaurant and delivery features.
            return partnerConfig == null;
        }

        /// <summary>
        /// Collects pending partner events and turns each one into an order result. Every event is
        /// first acknowledged as Received. A Placed event is then fetched in full, mapped to
        /// internal codes, validated and moved to Integration. Other known statuses produce a
        /// minimal status record. Failures are returned as Error or Denied entries instead of being
        /// thrown.
        /// </summary>
        public List<DeliveryAppsOrder> OrderDetailList()
        {
            // Authentication is not inside the try blocks, so an Auth failure propagates to the
            // caller.
            Auth();

            List<DeliveryAppsOrder> responses = new List<DeliveryAppsOrder>();

            //Obtem Lista de Eventos
            List<DeliveryAppsOrderEvent> events = null;
            try
            {
                events = OrderEventList();
            }
            catch(Exception ex)
            {

                // A failure to list events yields a one-entry result with an empty order ID, and
                // no events are processed.
                var reason = $"Ocorreu um erro ao obter lista de eventos - {ex.Message}";
                var error = DeliveryAppsOrderError(string.Empty, reason);
                responses.Add(error);

                logger.WriteError(ex, this._logMessage, reason, MethodBase.GetCurrentMethod());

                return responses;
            }
            if(events == null || !events.Any())
            {
                return responses;
            }

            foreach (var orderEvent in events)
            {

                DeliveryAppsOrder deliveryAppsOrder = null;

                //Ack
                try
                {
                    // The acknowledgment has to succeed first. If it fails, the event gets an
                    // Error entry and its status is not handled at all.
                    OrderStatusUpdate(new DeliveryAppsOrderStatus { EventExternalCode = orderEvent.Id, OrderExternalCode = orderEvent.OrderId, Status = DeliveryAppsOrderStatusEnum.Received, PartnerStatus = orderEvent.PartnerStatus });
                }
                catch (Exception ex)
                {
                    var reason = $"Ocorreu um erro ao realizar alteração no status do pedido";
                    deliveryAppsOrder = DeliveryAppsOrderError(orderEvent.OrderId, reason);
                    responses.Add(deliveryAppsOrder);

                    logger.WriteError(ex, this._logMessage, reason, MethodBase.GetCurrentMethod());

                    continue;
                }

                // Events with a status not listed here, such as Concluded or Prepared, are
                // acknowledged but add nothing to the result.
                switch (orderEvent.Status)
                {
                    case DeliveryAppsOrderStatusEnum.Placed:


                        try
                        {
                            // GetDeliveryAppsOrder also receives the whole event, including its
                            // partner status.
                            deliveryAppsOrder = GetDeliveryAppsOrder(orderEvent);                            
                        }
                        catch (Exception ex)
                        {
                            var reason = $"Ocorreu um erro ao realizar obter detalhe do pedido";
                            deliveryAppsOrder = DeliveryAppsOrderError(orderEvent.OrderId, reason);
                            responses.Add(deliveryAppsOrder);

                            logger.WriteError(ex, this._logMessage, reason, MethodBase.GetCurrentMethod());

                            // This break leaves only the switch, so the loop goes on with the next
                            // event.
                            break;
                        }

                        // The same variable is passed both ways. When validation fails, it is
                        // replaced through ref with a Denied order, which is added without moving
                        // the order to Integration.
                        if (CheckOrderAndApplyItemDetail(deliveryAppsOrder, ref deliveryAppsOrder))
                        {
                            //Integração
                            try
                            {
                                OrderStatusUpdate(new DeliveryAppsOrderStatus { EventExternalCode = orderEvent.Id, OrderExternalCode = orderEvent.OrderId, Status = DeliveryAppsOrderStatusEnum.Integration, PartnerStatus = orderEvent.PartnerStatus });
                                // The order is added only after the Integration update succeeds.
                                // If that update fails, an Error entry takes its place.
                                responses.Add(deliveryAppsOrder);
                            }
                            catch (Exception ex)
                            {
                                var reason = $"Ocorreu um erro ao realizar alteração no status do pedido";
                                deliveryAppsOrder = DeliveryAppsOrderError(orderEvent.OrderId, reason);
                                responses.Add(deliveryAppsOrder);

                                logger.WriteError(ex, this._logMessage, reason, MethodBase.GetCurrentMethod());
                            }
                        }
                        else
                        {
                            responses.Add(deliveryAppsOrder);
                        }

                        break;
                    // Non-Placed statuses need no detail call, so DeliveryAppsOrderStatus builds a
                    // record that uses the order ID for every reference field.
                    case DeliveryAppsOrderStatusEnum.Confirmed:
                        deliveryAppsOrder = DeliveryAppsOrderStatus(orderEvent.OrderId, DeliveryAppsOrderStatusEnum.Confirmed);
                        responses.Add(deliveryAppsOrder);
                        break;
                    case DeliveryAppsOrderStatusEnum.OutForDelivery:
                        deliveryAppsOrder = DeliveryAppsOrderStatus(orderEvent.OrderId, DeliveryAppsOrderStatusEnum.OutForDelivery);
                        responses.Add(deliveryAppsOrder);
                        break;
                    case DeliveryAppsOrderStatusEnum.Ready:
                        deliveryAppsOrder = DeliveryAppsOrderStatus(orderEvent.OrderId, DeliveryAppsOrderStatusEnum.Ready);
                        responses.Add(deliveryAppsOrder);
                        break;
                    case DeliveryAppsOrderStatusEnum.OutForDeliveryReasonCanceled:
                        deliveryAppsOrder = DeliveryAppsOrderStatus(orderEvent.OrderId, DeliveryAppsOrderStatusEnum.OutForDeliveryReasonCanceled);
                        responses.Add(deliveryAppsOrder);
                        break;
                    case DeliveryAppsOrderStatusEnum.Canceled:
                        deliveryAppsOrder = DeliveryAppsOrderStatus(orderEvent.OrderId, DeliveryAppsOrderStatusEnum.Canceled);
                        responses.Add(deliveryAppsOrder);
                        break;
                    case DeliveryAppsOrderStatusEnum.CancellationSolicitationRequested:
                        deliveryAppsOrder = DeliveryAppsOrderStatus(orderEvent.OrderId, DeliveryAppsOrderStatusEnum.CancellationSolicitationRequested);
                        responses.Add(deliveryAppsOrder);
                        break;
                    case DeliveryAppsOrderStatusEnum.CancellationSolicitationRejected:
                        deliveryAppsOrder = DeliveryAppsOrderStatus(orderEvent.OrderId, DeliveryAppsOrderStatusEnum.CancellationSolicitationRejected);
                        responses.Add(deliveryAppsOrder);
                        break;
                    case DeliveryAppsOrderStatusEnum.CancellationSolicitationAccepted:
                        deliveryAppsOrder = DeliveryAppsOrderStatus(orderEvent.OrderId, DeliveryAppsOrderStatusEnum.CancellationSolicitationAccepted);
                        responses.Add(deliveryAppsOrder);
                        break;
                    case DeliveryAppsOrderStatusEnum.CancellationSolicitationDenied:
                        deliveryAppsOrder = DeliveryAppsOrderStatus(orderEvent.OrderId, DeliveryAppsOrderStatusEnum.CancellationSolicitationDenied);
                        responses.Add(deliveryAppsOrder);
                        break;
                    case DeliveryAppsOrderStatusEnum.CooledDown:
                        deliveryAppsOrder = DeliveryAppsOrderStatus(orderEvent.OrderId, DeliveryAppsOrderStatusEnum.CooledDown);
                        responses.Add(deliveryAppsOrder);
                        break;
                    case DeliveryAppsOrderStatusEnum.DriverAssigned:
                        deliveryAppsOrder = DeliveryAppsOrderStatus(orderEvent.OrderId, DeliveryAppsOrderStatusEnum.DriverAssigned);
                        responses.Add(deliveryAppsOrder);
                        break;
                    case DeliveryAppsOrderStatusEnum.ConsumerCancellationRequested:
                        deliveryAppsOrder = DeliveryAppsOrderStatus(orderEvent.OrderId, DeliveryAppsOrderStatusEnum.ConsumerCancellationRequested);
                        responses.Add(deliveryAppsOrder);
                        break;
                }
            }
            return responses;
        }

        /// <summary>
        /// Sends a status change to the partner through the matching hook and returns null. The
        /// exception is an order the partner already reports as Canceled: that order is returned
        /// instead and no hook runs. Statuses without a case here do nothing.
        /// </summary>
        public virtual DeliveryAppsOrder OrderStatusUpdate(DeliveryAppsOrderStatus status)
        {
            //Busca o pedido no parceiro para checkar se é um pedido que foi cancelado
            if (status.Status != DeliveryAppsOrderStatusEnum.Placed &&
                    status.Status != DeliveryAppsOrderStatusEnum.Received &&
                    status.Status != DeliveryAppsOrderStatusEnum.Integration)
            {
                try
                {
                    // The re-check applies only to statuses other than Placed, Received and
                    // Integration. Any error during the fetch is swallowed and processing goes on
                    // as if the order were not cancelled.
                    var order = GetDeliveryAppsOrder(new DeliveryAppsOrderEvent() { OrderId = status.OrderExternalCode, Status = DeliveryAppsOrderStatusEnum.Placed });
                    if (order != null && order.Status == DeliveryAppsOrderStatusEnum.Canceled)
                    {
                        return order;
                    }
                }
                catch
                {

                }
            }

            switch (status.Status)
            {
                case DeliveryAppsOrderStatusEnum.Received:
                    OrderAcknowledgment(status);
                    break;
                case DeliveryAppsOrderStatusEnum.Integration:
                    OrderIntegration(status);
                    break;
                case DeliveryAppsOrderStatusEnum.Confirmed:
                    OrderConfirmation(status);
                    break;
                // Prepared goes to OrderPicking, which throws NotImplementedException unless the
                // subclass overrides it.
                case DeliveryAppsOrderStatusEnum.Prepared:
                    OrderPicking(status);
                    break;
                case DeliveryAppsOrderStatusEnum.Rejected:
                    OrderRejection(status);
                    break;
                case DeliveryAppsOrderStatusEnum.OutForDelivery:
                    OrderDispatch(status);
                    break;
                case DeliveryAppsOrderStatusEnum.Ready:
                    OrderReadyPickup(status);
                    break;
                case DeliveryAppsOrderStatusEnum.Concluded:
                    OrderConcluded(status);
                    break;
                case DeliveryAppsOrderStatusEnum.CancellationRequested:
                    OrderCancellationRequest(status);
                    break;
                // RapSolicitado and SentToDriver go to the delivery hooks instead of the order
                // hooks.
                case DeliveryAppsOrderStatusEnum.RapSolicitado:
                    DeliveryAvailabilities(status);
                    break;
                case DeliveryAppsOrderStatusEnum.SentToDriver:
                    DeliveryRequestDriver(status);
                    break;
                case DeliveryAppsOrderStatusEnum.CancellationSolicitationAccepted:
                    OrderConsumerCancellationAccepted(status);
                    break;
                case DeliveryAppsOrderStatusEnum.CancellationSolicitationDenied:
                    OrderConsumerCancellationDenied(status);
                    break;
            }




            return null;
        }

        /// <summary>
        /// The base throws. Only subclasses that override this support the Prepared status.
        /// </summary>
        protected virtual void OrderPicking(DeliveryAppsOrderStatus status)
        {
            throw new NotImplementedException();
        }

        public virtual void OrderPickedOut(string OrderExternalCode, List<DeliveryAppsPickedOutItem> Items)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// SetMessage and ApplyItemDetail both change the order before any check runs. The checks
        /// then run in order (items, address, customer) and stop at the first failure. That
        /// failure's Denied order is left in order.
        /// </summary>
        internal bool CheckOrderAndApplyItemDetail(DeliveryAppsOrder deliveryAppsOrder, ref DeliveryAppsOrder order)
        {
            SetMessage(deliveryAppsOrder);

            ApplyItemDetail(deliveryAppsOrder);
            return CheckItemExternalCode(deliveryAppsOrder, ref order) && CheckDeliveryAddress(deliveryAppsOrder, ref order) && CheckDeliveryCustumer(deliveryAppsOrder, ref order);
        }

        /// <summary>
        /// Maps each order item and sub-item from partner codes to internal ERP item IDs and
        /// barcodes, using the cached local menu.
        /// </summary>
        private void ApplyItemDetail(DeliveryAppsOrder deliveryAppsOrder)
        {
            var backoffice = new DeliveryAppsBusiness(installAttributes, logger);
            // Uses the cached menu, so menu changes not yet in the cache are not seen here.
            var deliveryAppsMenu = backoffice.MenuGetFromCache();

            foreach (var item in deliveryAppsOrder.Items)
            {
                foreach (var category in deliveryAppsMenu)
                {
                    DeliveryAppsItem internalItem;
                    // Every category is searched and the loop does not stop at the first match, so
                    // a later matching category overwrites the values set by an earlier one. Items
                    // with no match keep whatever OrderItemExternalCode they already had.
                    if (category.TryGetDeliveryAppsItem(_account.Partner, item.OrderItemExternalCodePartner, out internalItem, installAttributes.ClientId))
                    {
                        // Replaces the partner code with the internal ERP ItemID.
                        // CheckItemExternalCode later denies items where this value is empty.
                        item.OrderItemExternalCode = internalItem.ItemID.ToString();
                        item.IsMultiple = internalItem.IsMultiple;
                        item.OrderItemBarCode = internalItem.Item?.BarCode;
                        if (item.OrderItemSubItems != null)
                        {
                            foreach (var option in item.OrderItemSubItems)
                            {
                                DeliveryAppsItemOptionGroup group;
                                DeliveryAppsItemOption optionInternal;
                                DeliveryAppsItemOptionPartnerData optionPartner;
                                if (internalItem.TryGetOptionPartnerData(_account.Partner, option.OrderSubItemExternalCodePartner, out group, out optionInternal, out optionPartner, installAttributes.ClientId))
                                {
                                    option.GroupId = group.DeliveryAppsItemOptionGroupID;
                                    option.OrderSubItemExternalCode = optionInternal.ItemID.ToString();
                                    option.OrderSubItemBarCode = optionInternal.Item?.BarCode;
                                    // A group with a minimum above 0 makes the option required. A
                                    // group with minimum 0 marks it as an extra.
                                    option.IsRequired = group.MinimumQuantity > 0;
                                    option.IsExtra = group.MinimumQuantity == 0;
                                    option.MinimumQuantity = group.MinimumQuantity;
                                    option.MaximumQuantity = group.MaximumQuantity;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Denies orders that have no items, or that have any item without an internal code. A
        /// sub-item is denied only when both its internal code and its partner code are empty.
        /// </summary>
        private bool CheckItemExternalCode(DeliveryAppsOrder deliveryAppsOrder, ref DeliveryAppsOrder order)
        {
            if (deliveryAppsOrder.Items == null || deliveryAppsOrder.Items.Count == 0)
            {
                order = DeliveryAppsOrderDeny(deliveryAppsOrder.OrderExternalCode, $"Pedido esta sem produtos");
                return false;
            }

            foreach (var item in deliveryAppsOrder.Items)
            {
                if (string.IsNullOrEmpty(item.OrderItemExternalCode))
                {
                    order = DeliveryAppsOrderDeny(deliveryAppsOrder.OrderExternalCode, $"O Produto: [{item.OrderItemName}] no cardápio {_account.Partner} ou no cardápio(ERP) está sem o código da aplicação: [{item.OrderItemExternalCodePartner}]");
                    return false;
                }
                if (item.OrderItemSubItems != null)
                {
                    foreach (var option in item.OrderItemSubItems)
                    {
                        if (string.IsNullOrEmpty(option.OrderSubItemExternalCode) && string.IsNullOrEmpty(option.OrderSubItemExternalCodePartner))
                        {
                            order = DeliveryAppsOrderDeny(deliveryAppsOrder.OrderExternalCode, $"O Produto: [{item.OrderItemName}] tem um SubProduto: [{option.OrderSubItemName}] no cardápio {_account.Partner} ou no cardápio(ERP) está sem o código da aplicação: [{option.OrderSubItemExternalCodePartner}]");
                            return false;
                        }
                    }
                }
            }

            order = deliveryAppsOrder;
            return true;
        }

        /// <summary>
        /// Only a missing customer object is checked. Empty customer fields still pass.
        /// </summary>
        private bool CheckDeliveryCustumer(DeliveryAppsOrder deliveryAppsOrder, ref DeliveryAppsOrder order)
        {
            if (deliveryAppsOrder.Customer == null)
            {
                order = DeliveryAppsOrderDeny(deliveryAppsOrder.OrderExternalCode, $"O Pedido está sem os dados do cliente!");
                return false;
            }

            order = deliveryAppsOrder;
            return true;
        }

        /// <summary>
        /// The address is required only for orders delivered by the delivery method. It must have a
        /// street name and a street number. Pickup and other methods pass without one.
        /// </summary>
        private bool CheckDeliveryAddress(DeliveryAppsOrder deliveryAppsOrder, ref DeliveryAppsOrder order)
        {
            if (deliveryAppsOrder.DeliveryWay == DeliveryAppsDeliveryEnum.DELIVERY)
            {
                if (deliveryAppsOrder.DeliveryAddress == null || string.IsNullOrEmpty(deliveryAppsOrder.DeliveryAddress.StreetName) || string.IsNullOrEmpty(deliveryAppsOrder.DeliveryAddress.StreetNumber))
                {
                    order = DeliveryAppsOrderDeny(deliveryAppsOrder.OrderExternalCode, $"O Pedido está sem o endereço de entrega!");
                    return false;
                }
            }

            order = deliveryAppsOrder;
            return true;
        }

        /// <summary>
        /// Only a Canceled order gets a message, and earlier messages on other statuses are left as
        /// they are.
        /// </summary>
        private void SetMessage(DeliveryAppsOrder deliveryAppsOrder)
        {
            if (deliveryAppsOrder.Status == DeliveryAppsOrderStatusEnum.Canceled)
            {
                deliveryAppsOrder.Message = $"Este pedido foi cancelado";
            }
        }

        /// <summary>
        /// The single ID is used as the event code, the order code and the position reference.
        /// </summary>
        protected DeliveryAppsOrder DeliveryAppsOrderStatus(string id, DeliveryAppsOrderStatusEnum status)
        {
            //Usar para pedidos que tem informação basica
            return new DeliveryAppsOrder
            {
                EventExternalCode = id,
                PartnerID = _account.Partner,
                Status = status,
                OrderExternalCode = id,
                PositionReference = id
            };
        }

        /// <summary>
        /// A Denied result carries the reason in Message and IsRead set to false. Unlike the other
        /// two builders, it has no event code or position reference.
        /// </summary>
        protected DeliveryAppsOrder DeliveryAppsOrderDeny(string id, string detail)
        {
            // Rejeição de pedido
            return new DeliveryAppsOrder
            {
                PartnerID = _account.Partner,
                OrderExternalCode = id,
                Status = DeliveryAppsOrderStatusEnum.Denied,
                Message = detail,
                IsRead = false
            };
        }

        /// <summary>
        /// Same shape as DeliveryAppsOrderStatus, with status Error and the reason in Message. The
        /// ID can be empty, as when listing events fails.
        /// </summary>
        protected DeliveryAppsOrder DeliveryAppsOrderError(string id, string detail)
        {
            //Usar para pedidos que tem informacao basica e que deu erro no processamento
            return new DeliveryAppsOrder
            {
                EventExternalCode = id,
                PartnerID = _account.Partner,
                Status = DeliveryAppsOrderStatusEnum.Error,
                OrderExternalCode = id,
                Message = detail,
                PositionReference = id
            };
        }

        #endregion

        #region IItem
        /// <summary>
        /// An item is valid for this partner when it has partner data, both the item and its
        /// partner data are active, and the best price is strictly above zero.
        /// </summary>
        internal bool IsValid(DeliveryAppsItem item)
        {
            var itemPartnerData = item.GetPartnerData(_account.Partner);

            if (itemPartnerData == null)
                return false;

            var price = GetBetterPrice(item);
            return item.IsActive && itemPartnerData.IsActive && price > 0.00M;
        }

        /// <summary>
        /// Unlike items, options may cost zero: a best price of 0.00 still passes.
        /// </summary>
        internal bool IsValid(DeliveryAppsItemOption option)
        {
            var itemPartnerData = option.GetPartnerData(_account.Partner);

            if (itemPartnerData == null)
                return false;

            var price = GetBetterPrice(option);
            return option.IsActive && itemPartnerData.IsActive && price >= 0.00M;
        }

        /// <summary>
        /// True only when at least one group actually contains options. Groups that are empty or
        /// null do not count.
        /// </summary>
        internal bool IsOption(DeliveryAppsItem item)
        {
            if (item.Groups != null && item.Groups.Count > 0)
            {
                IEnumerable<DeliveryAppsItemOptionGroup> groups = item.Groups.Where(s => s.Options != null && s.Options.Count > 0);
                if (groups != null && groups.Count() > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the partner's sale value, falling back to the item's own SaleValue when partner
        /// data is missing or its SaleValue is 0. Returns 0 for a null item.
        /// </summary>
        internal decimal GetValue(DeliveryAppsItem item, PartnersEnum partnerEnum)
        {
            if (item == null)
                return 0;

            var partnerPartnerData = item.GetPartnerData(partnerEnum);

            if (partnerPartnerData == null)
                return item.SaleValue;

            if (partnerPartnerData.SaleValue == 0)
                return item.SaleValue;

            return partnerPartnerData.SaleValue;
        }

        internal decimal GetOriginalValue(DeliveryAppsItem item, PartnersEnum partnerEnum)
        {
            if (item == null)
                return 0;

            var partnerPartnerData = item.GetPartnerData(partnerEnum);

            if (partnerPartnerData == null)
                return item.OriginalValue;

            if (partnerPartnerData.OriginalValue == 0)
                return item.OriginalValue;

            return partnerPartnerData.OriginalValue;
        }

        internal decimal GetBetterPrice(DeliveryAppsItem item)
        {
            return GetBetterPrice(item, _account.Partner);
        }

        /// <summary>
        /// Uses the partner's prices unless partner data is missing or both of its prices are 0. In
        /// those cases the item's own prices are used.
        /// </summary>
        internal decimal GetBetterPrice(DeliveryAppsItem item, PartnersEnum partnerEnum)
        {
            if (item == null)
                return 0;

            var partnerPartnerData = item.GetPartnerData(partnerEnum);

            if (partnerPartnerData == null)
                return GetBetterPrice(item.SaleValue, item.OriginalValue);

            if (partnerPartnerData.OriginalValue == 0 && partnerPartnerData.SaleValue == 0)
                return GetBetterPrice(item.SaleValue, item.OriginalValue);

            return GetBetterPrice(partnerPartnerData.SaleValue, partnerPartnerData.OriginalValue);
        }

        /// <summary>
        /// Converts to integer cents by truncation. For example, 12.345 becomes 1234.
        /// </summary>
        internal int GetBetterPriceInt(DeliveryAppsItem item)
        {
            return (int)(GetBetterPrice(item) * 100);
        }

        /// <summary>
        /// Unlike the item version, missing partner data gives 0 here instead of the option's own
        /// value.
        /// </summary>
        internal decimal GetValue(DeliveryAppsItemOption option, PartnersEnum partnerEnum)
        {
            if (option == null)
                return 0;

            var partnerPartnerData = option.GetPartnerData(partnerEnum);

            if (partnerPartnerData == null)
                return 0;

            if (partnerPartnerData.SaleValue == 0)
                return option.SaleValue;

            return partnerPartnerData.SaleValue;
        }

        internal decimal GetOriginalValue(DeliveryAppsItemOption option, PartnersEnum partnerEnum)
        {
            if (option == null)
                return 0;

            var partnerPartnerData = option.GetPartnerData(partnerEnum);

            if (partnerPartnerData == null)
                return 0;

            if (partnerPartnerData.OriginalValue == 0)
                return option.OriginalValue;

            return partnerPartnerData.OriginalValue;
        }

        internal decimal GetBetterPrice(DeliveryAppsItemOption option)
        {
            return GetBetterPrice(option, _account.Partner);
        }

        /// <summary>
        /// Missing partner data gives 0. Zero partner prices fall back to the option's own prices,
        /// as for items.
        /// </summary>
        internal decimal GetBetterPrice(DeliveryAppsItemOption option, PartnersEnum partnerEnum)
        {
            if (option == null)
                return 0;

            var partnerPartnerData = option.GetPartnerData(partnerEnum);

            if (partnerPartnerData == null)
                return 0;

            if (partnerPartnerData.OriginalValue == 0 && partnerPartnerData.SaleValue == 0)
                return GetBetterPrice(option.SaleValue, option.OriginalValue);

            return GetBetterPrice(partnerPartnerData.SaleValue, partnerPartnerData.OriginalValue);
        }

        internal int GetBetterPriceInt(DeliveryAppsItemOption option)
        {
            return (int)(GetBetterPrice(option) * 100);
        }

        /// <summary>
        /// The sale value is used only when it is positive and below the original. For example,
        /// sale 8 with original 10 gives 8, sale 12 with original 10 gives 10, and sale 0 gives the
        /// original.
        /// </summary>
        private decimal GetBetterPrice(decimal saleValue, decimal originalValue)
        {
            if (saleValue > 0 && saleValue < originalValue)
                return saleValue;

            return originalValue;
        }

        /// <summary>
        /// Downloads an image and returns it in base64, either raw or as a data URI labelled
        /// image/png whatever the real format is. An empty URL gives null. A failed download gives
        /// the fixed string in prefix instead. Bytes that are not an image give null.
        /// </summary>
        public string ConvertImageURLToBase64(string url, bool skipPrefix = false)
        {
            try
            {
                StringBuilder _sb = new StringBuilder();
                var prefix = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAAAMSURBVBhXY/j//z8ABf4C/qc1gYQAAAAASUVORK5CYII=";
                if (string.IsNullOrEmpty(url)) return null;

                byte[] imageBytes = GetImage(url);

                if (imageBytes == null)
                    return skipPrefix ? prefix : $"data:image/png;base64,{prefix}";

                // Used only to validate the bytes. Image.FromStream throws ArgumentException for
                // data that is not an image, and the catch below turns that into null.
                FromByte(imageBytes);

                _sb.Append(Convert.ToBase64String(imageBytes, 0, imageBytes.Length));

                if (skipPrefix)
                    return _sb.ToString();

                return $"data:image/png;base64,{_sb.ToString()}";

            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// Downloads, decodes and uploads an image, and returns the string that the upload helper
        /// returns.
        /// </summary>
        internal string ImageUpload(string url)
        {
            byte[] imageBytes = GetImage(url);
            var image = FromByte(imageBytes);

            return ImageUpload(image);
        }

        /// <summary>
        /// Downloads a URL into memory and returns null on any exception, so callers cannot tell a
        /// network error from a bad response.
        /// </summary>
        internal byte[] GetImage(string url)
        {
            Stream stream = null;
            byte[] buf = null;

            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                HttpWebResponse response = (HttpWebResponse)req.GetResponse();
                stream = response.GetResponseStream();

                using (BinaryReader br = new BinaryReader(stream))
                {
                    // Exactly ContentLength bytes are read. A response without a length reports
                    // -1, ReadBytes rejects that value, and the catch below returns null.
                    int len = (int)(response.ContentLength);
                    buf = br.ReadBytes(len);
                    br.Close();
                }

                stream.Close();
                response.Close();

            }
            catch (Exception)
            {
                buf = null;
            }

            return buf;
        }

        /// <summary>
        /// The file name joins the client ID, the partner and a new GUID, so repeated uploads never
        /// collide. The extension and format come from the decoded image.
        /// </summary>
        private string ImageUpload(Image image)
        {
            var fileName = $"{installAttributes.ClientId}-{_account.Partner}-{Guid.NewGuid()}.{image.GetFileExtension()}";
            var format = image.RawFormat;
            return AmazonHelper.UploadImage(AmazonHelper.S3Places.Mediafile, installAttributes.ClientId, fileName, image, format);
        }

        /// <summary>
        /// Image.FromStream throws ArgumentException for bytes that are not an image.
        /// ConvertImageURLToBase64 depends on that to reject bad downloads.
        /// </summary>
        private Image FromByte(byte[] buf)
        {
            Image image = null;

            MemoryStream ms = new MemoryStream(buf);
            {
                // The stream stays open for the lifetime of the image, as GDI+ requires.
                image = Image.FromStream(ms);
            }

            return image;
        }
        #endregion

        #region REST
        /// <summary>
        /// Hook for subclasses to inspect a response body. It runs before the HTTP status is
        /// checked, so throwing here makes even a successful status fail GetResponseAPI with a
        /// logged error.
        /// </summary>
        protected virtual void NonError(string content) { }

        /// <summary>
        /// Sends one REST call through the subclass's client and logs the request and response.
        /// Content errors from NonError and non-success statuses are turned into exceptions that
        /// carry a reference GUID. Otherwise it returns IsSuccessful when T1 is bool, or the body
        /// deserialized as T1.
        /// </summary>
        protected virtual T1 GetResponseAPI<T1, T2>(string url, Method method, T2 request, string errorMessage, Dictionary<string, string> headers = null, Dictionary<string, string> parameters = null, bool Authentication = false)
        {
            //Prepara log de erro
            var errorRef = Guid.NewGuid().ToString();

            // Stays empty when there is no request body, so the request log shows an empty
            // Content.
            string content = string.Empty;

            //Prepara Http cliente
            var client = (headers == null && parameters == null) ? GetApiClient(false, false, Authentication) : GetApiClient(true, true, Authentication);

            //Prepara Request
            var req = new RestRequest(url, method);

            // Supplying either headers or parameters switches the client to the variant that skips
            // its own content type and authorization.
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
                    // Each parameter is added with encoding turned on.
                    req.AddParameter(parameter.Key, parameter.Value, true);
                }
            }

            if (request != null)
            {
                // Serialized with JsonHelper here, so the log shows exactly the body that is sent.
                content = JsonHelper.Serialize(request);
                req.AddJsonBody(content);
            }

            //Faz a requisição
            var stopwatch = Stopwatch.StartNew();

            // The same reference GUID appears in the request log, the response log and any thrown
            // message, so one call can be followed across all three.
            logger.WriteMessage($"{nameof(DeliveryAppsIntegrationBusiness)} - {_account.Partner} - Request -- GuidRef:{errorRef}", $"UrlBase:{client.Options.BaseUrl} - UrlRelative:{url} - Method:{method} - Content:{content}", MethodBase.GetCurrentMethod());
            var response = client.Execute(req);
            logger.WriteMessage($"{nameof(DeliveryAppsIntegrationBusiness)} - {_account.Partner} - Response -- GuidRef:{errorRef}", $"UrlBase:{client.Options.BaseUrl} - UrlRelative:{url} - Method:{method} - Content:{response.Content}", MethodBase.GetCurrentMethod());

            //Caso o parceiro não siga os retornos conforme document ou não envie dados para validar algo.
            try
            {
                NonError(response.Content);
            }
            catch (Exception e)
            {
                // The exception text from NonError is kept inside brackets after the partner name
                // and the caller's error message.
                var error = $"{_account.Partner} - {errorMessage} - [{e.Message}]";
                logger.WriteError(response.ErrorException, $"{error} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
                throw new Exception($"{error} -- ErrorRef:{errorRef}");
            }

            //Verifica se a requisição retornou erro
            if (!response.IsSuccessful)
            {
                // The status code and the raw body both go into the exception message, so callers
                // and users see the partner's error text.
                var error = $"{_account.Partner} - {errorMessage} - [{response.StatusCode} - {response.Content}]";
                logger.WriteError(response.ErrorException, $"{error} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
                throw new Exception($"{error} -- ErrorRef:{errorRef}");
            }

            //Retorna sem efetua o processamento
            if (typeof(T1) == typeof(bool))
            {
                // Only successful responses get this far, so a bool result is always true.
                return (T1)(object)response.IsSuccessful;
            }

            //Serializa o objeto e retrona
            return JsonHelper.Deserialize<T1>(response.Content);
        }

        /// <summary>
        /// Simple throttle kept in Redis per client. It returns false while a key for this prefix
        /// and client is less than 30 seconds old. Otherwise it sets the key and returns true. For
        /// example, prefix "X" and client 42 use key "X_42".
        /// </summary>
        internal bool CheckAndSetSafetyCache(string keyPrefix)
        {
            // caso esteja no debug, não adiciona safety
            if (Debugger.IsAttached)
                return true;

            // Including the client ID keeps separate installations from blocking each other.
            string safetyCache = $"{keyPrefix}_{installAttributes.ClientId}";
            if (!string.IsNullOrEmpty(RalsaZo.Utils.RedisHelper.GetCacheString(logger, safetyCache)))
                return false;

            // The cached value is the prefix itself. Only the key's presence matters, and it
            // expires after 30 seconds.
            RalsaZo.Utils.RedisHelper.SetCacheString(logger, safetyCache, keyPrefix, TimeSpan.FromSeconds(30));
            return true;
        }


        #endregion
    }
}
