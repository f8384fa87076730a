/*
 * Sends a store's data to an external partner API: campaign and user enrolment, store
 * registration, promotion consumption, and bulk uploads of products, payment methods, clients and
 * sales. Every API wrapper follows one token routine. It reads the per-install config from the
 * cache, fetches and caches a token when none is there, renews it when it is close to expiry, and
 * then reads the token back for the request. Four instance lists gather upload entries.
 * ProcessWebHook fills them from a ninety-day data-access query, and SendOperationSyncToPartner
 * fills them from sales operations. Both send clients before sales. CampaignMembershipEnroll
 * chains enrolment, a local config save, store registration and the history upload.
 */
using RalsaZo.Business.UpStore;
using RalsaZo.DataAccess.Partners;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.FourReal;
using RalsaZo.Models.Partners.FourReal.Api;
using RalsaZo.Models.Person;
using RalsaZo.Models.Sync;
using RalsaZo.Models.UpStore;
using RalsaZo.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace RalsaZo.Business.Partners
{
    using Client = RalsaZo.Models.Sync.Client;
    using ClientAddress = RalsaZo.Models.Sync.ClientAddress;
    /// <summary>
    /// Holds per-install state: the install identity, a token kept in the cache and four upload
    /// lists that persist for the life of the instance. Any method that uploads clients or sales
    /// adds to those lists.
    /// </summary>
    public class FourRealBusiness
    {
        /// <summary>
        /// Supplies ClientId, which scopes the cache key and fills cod_loja in every store, client
        /// and sales entry built here.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        private readonly FourReal.FourRealApiClient apiClient;
        private readonly FourRealDataAccess fourRealDataAccess;
        /// <summary>
        /// ProcessWebHook replaces this list with the one from the data-access result instead of
        /// adding to it, so it holds only the latest webhook products.
        /// </summary>
        private List<ProductsLoadIngestionRequest> ListProductsLoadIngestionRequest;
        /// <summary>
        /// Replaced in ProcessWebHook in the same way as the product list.
        /// </summary>
        private List<PaymentMethodsLoadIngestionRequest> ListPaymentMethodsLoadIngestionRequest;
        /// <summary>
        /// Only appended to. Both the webhook builder and the operation builder add here, and the
        /// operation builder also checks it to skip clients already present.
        /// </summary>
        private List<ClientLoadIngestionRequest> ListClientLoadIngestionRequest;
        /// <summary>
        /// Only appended to. The operation builder checks it for duplicates before adding.
        /// </summary>
        private List<SalesTransactionsLoadIngestionRequest> ListSalesTransactionsLoadIngestionRequest;
        private bool fourRealActive;

        /// <summary>
        /// Public so callers can reach partner config storage. CampaignMembershipEnroll uses it to
        /// save the store request under partnerEnum.
        /// </summary>
        public readonly PartnersBusiness partnersBusiness;

        /// <summary>
        /// partnerEnum keys the saved company partner config, and upStoreEnum keys the signature
        /// lookup made at construction.
        /// </summary>
        private const PartnersEnum partnerEnum = PartnersEnum.FourReal;
        private const UpStoreEnum upStoreEnum = UpStoreEnum.FourReal;

        /// <summary>
        /// Builds every collaborator directly from the install attributes and logger. Construction
        /// therefore calls UpStoreBusiness for the signature check before any API work is possible.
        /// </summary>
        public FourRealBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;

            ListProductsLoadIngestionRequest = new List<ProductsLoadIngestionRequest>();
            ListPaymentMethodsLoadIngestionRequest = new List<PaymentMethodsLoadIngestionRequest>();
            ListClientLoadIngestionRequest = new List<ClientLoadIngestionRequest>();
            ListSalesTransactionsLoadIngestionRequest = new List<SalesTransactionsLoadIngestionRequest>();

            // Reads whether the signature is active once, at construction. A change after that is
            // not picked up by this instance.
            fourRealActive = GetFourRealActive();

            // The API client shares this instance's logger and takes the token per call, not at
            // construction.
            apiClient = new FourReal.FourRealApiClient(this.logger);

            partnersBusiness = new PartnersBusiness(installAttributes, logger);

            fourRealDataAccess = new FourRealDataAccess(installAttributes, logger);
        }

        /// <summary>
        /// Public, so code outside this class can read the cached token. Each wrapper below calls
        /// it twice: once to see whether a token exists, and once after ValidateTokenDate to pick
        /// up a possibly renewed token.
        /// </summary>
        public UserConfig GetConfig()
        {
            // The cache key is scoped to each install's ClientId. It must match the key used in
            // CacheConfig, or a saved token is never read back.
            var cacheKeyUserConfig = string.Format("fourReal-install-config-{0}", installAttributes.ClientId.ToString());

            return RedisHelper.GetCache<UserConfig>(logger, cacheKeyUserConfig);
        }

        /// <summary>
        /// The only writer of the config entry. It must build the same key string as GetConfig,
        /// because the two are written out separately.
        /// </summary>
        private void CacheConfig(UserConfig userData)
        {
            var cacheKeyPoliticData = string.Format("fourReal-install-config-{0}", installAttributes.ClientId.ToString());

            // The config lives in the cache for sixty minutes. After that GetConfig returns null,
            // and callers then request a new token.
            RedisHelper.SetCache<UserConfig>(logger, cacheKeyPoliticData, userData, TimeSpan.FromMinutes(60));
        }

        /// <summary>
        /// logMessage only labels the log entry. The cached value is the config object unchanged.
        /// </summary>
        private void SaveConfig(UserConfig userData, string logMessage)
        {
            logger.WriteMessage("fourReal: SaveConfig - " + logMessage, JsonHelper.Serialize(userData), MethodBase.GetCurrentMethod());

            CacheConfig(userData);
        }

        /// <summary>
        /// Passes the fixed upStoreEnum and a literal true to GetSignatureActive and returns its
        /// answer as is.
        /// </summary>
        private bool GetFourRealActive()
        {
            var upStoreBusiness = new UpStoreBusiness(installAttributes, logger);
            var isFourRealActive = upStoreBusiness.GetSignatureActive(upStoreEnum, true);

            return isFourRealActive;
        }

        /// <summary>
        /// Changes the object it is given and returns that same object, so the caller's instance
        /// ends up holding the URL. Example: a null argument becomes a new plan set to
        /// BasicPayment, and its URL is read from the "FourReal:basicPayment" setting. An argument
        /// that already says ProfessionalPayment gets the "FourReal:professionalPayment" value.
        /// </summary>
        public PlanFourReal URLaccessPaymentPlans(PlanFourReal paymentPlan)
        {
            // A missing plan defaults to Basic. An unknown plan value keeps whatever URL it
            // already had. The secret keys are read here but never used.
            if (paymentPlan == null)
            {
                paymentPlan = new PlanFourReal();
                paymentPlan.PaymentPlan = EnumPaymentPLan.BasicPayment;
            }

            switch (paymentPlan.PaymentPlan)
            {
                case EnumPaymentPLan.BasicPayment:
                    paymentPlan.URL = RalsaZo.Library.Configuration.GetString("FourReal:basicPayment");
                    var basicSecretKey = RalsaZo.Library.Configuration.GetString("FourReal:basicSecretKey");

                    break;
                case EnumPaymentPLan.ProfessionalPayment:
                    paymentPlan.URL = RalsaZo.Library.Configuration.GetString("FourReal:professionalPayment");
                    var profissionalSecretKey = RalsaZo.Library.Configuration.GetString("FourReal:professionalSecretKey");

                    break;
                case EnumPaymentPLan.Premiumi:
                    paymentPlan.URL = RalsaZo.Library.Configuration.GetString("FourReal:ninjaPayment");
                    var ninjaSecretKey = RalsaZo.Library.Configuration.GetString("FourReal:ninjaSecretKey");

                    break;
            }

            return paymentPlan;
        }

        /// <summary>
        /// Fetches a new token and caches it for sixty minutes. A cached config is replaced by a
        /// new one that holds only the token. The check on apiClient never fires, because the
        /// constructor always assigns it.
        /// </summary>
        public RalsaZo.Models.Partners.FourReal.TokenResponse GetAccessToken()
        {
            if (apiClient == null)
                return null;

            // A null from TokenGet raises NullReferenceException while the copy below is built,
            // before anything is cached.
            var token = apiClient.TokenGet();

            // The cache gets a field-by-field copy of the token, while the caller gets the object
            // returned by TokenGet.
            var userConfig = new UserConfig
            {
                token = new RalsaZo.Models.Partners.FourReal.TokenResponse()
                {
                    access_token = token.access_token,
                    expire_date = token.expire_date,
                    expires_in = token.expires_in,
                    token_type = token.token_type,
                    create_date = token.create_date
                }
            };

            SaveConfig(userConfig, "save-access-token");

            return token;
        }

        /// <summary>
        /// Relies on a cached config and token. The public wrappers create one through
        /// GetAccessToken before they call this.
        /// </summary>
        private void ValidateTokenDate()
        {
            var configCache = GetConfig();

            // The token is renewed once its expiry lies less than ten minutes ahead. The renewed
            // token goes to the cache, and callers read access_token back from the cache afterwards.
            if (configCache.token.expire_date <= DateTime.Now.AddMinutes(10))
                GetAccessToken();
        }

        /// <summary>
        /// Rejects a null request before any token work, so a missing argument never triggers a
        /// token fetch.
        /// </summary>
        public RalsaZo.Models.Partners.FourReal.Api.StoreLoadIngestionResponse StoreIngestion(StoreLoadIngestionRequest storeIngestion = null)
        {
            if (storeIngestion == null)
                throw new Exception("Dados da loja devem ser informados.");

            var config = GetConfig();

            // With nothing cached, a fresh token is fetched and cached before the expiry check
            // runs. Without this step ValidateTokenDate would read from a null config.
            if (config == null)
            {
                config = new UserConfig();
                config.token = GetAccessToken();
            }

            ValidateTokenDate();

            // ValidateTokenDate may renew the token, so the request reads it back from the cache.
            return apiClient.StoreLoadIngestion(storeIngestion, (GetConfig() ?? config).token.access_token);
        }

        /// <summary>
        /// Collects install summary, company settings, the main company address and the user
        /// registered under the company email into one store record. Text fields that are null
        /// become "", and a few fields get fixed defaults.
        /// </summary>
        private StoreLoadIngestionRequest CreateStoreMembershipRequest()
        {
            // The order matters: the company lookup needs the install's SourceID, and the user
            // lookup needs the company's email.
            var installSummaryInfo = new RalsaZo.Business.Configuration.InstallSummaryInfoBusiness(installAttributes, logger).Get();
            var company = new RalsaZo.Business.Configuration.CompanyConfigurationBusiness(installAttributes, logger).Get(installSummaryInfo.SourceID);
            var address = new RalsaZo.Business.Configuration.CompanyAddressBusiness(installAttributes, logger).Get(null, true);
            var user = new RalsaZo.Business.Security.UserBusiness(installAttributes, logger).UserGetByEmail(company.Email);

            // Example: an alternative name "Loja Sol" has 8 characters, so nome_fantasia falls
            // back to the official name. A street name "Avenida Paulista" gives logradouro
            // "Avenida", and a zip "01310-913" is sent as "01310913". ddd comes from FormatDDD and
            // can be null. The segment name fills both the segment and sub-segment fields.
            var storeMembershipRequest = new StoreLoadIngestionRequest
            {
                cod_rede = "1",
                cod_loja = installAttributes.ClientId.ToString(),
                loja_segmento = installSummaryInfo.SegmentName != null ? installSummaryInfo.SegmentName : "",
                loja_sub_segmento = installSummaryInfo.SegmentName != null ? installSummaryInfo.SegmentName : "",
                razao_social = company.OfficialName != null ? company.OfficialName : "",
                cnpj = company.Cnpj != null ? company.Cnpj : "",
                nome_fantasia = !string.IsNullOrWhiteSpace(company.AlternativeName) && company.AlternativeName.Length >= 10 ? company.AlternativeName : company.OfficialName,
                logradouro = !string.IsNullOrEmpty(address.StreetName) ? address.StreetName.Split(' ')[0] : "Rua",
                endereco = address.StreetName != null ? address.StreetName : "",
                numero_rua = address.StreetNumber != null ? address.StreetNumber : "",
                complemento = address.AddressComplement != null ? address.AddressComplement : "",
                bairro = address.Quarter != null ? address.Quarter : "",
                cidade = address.City != null ? address.City : "",
                uf = !string.IsNullOrWhiteSpace(address.StateUF) ? address.StateUF : "SP",
                cep = !string.IsNullOrWhiteSpace(address.ZipCode) ? address.ZipCode.Replace("-", "") : "01310913",
                ddd = company.Phone != null ? FormatDDD(company.Phone) : "",
                telefone = company.Phone != null ? company.Phone : "",
                data_cadastro = DateTime.Now,
                flag_ativa = "S",
                contato = user != null ? user.Name : "Four Real",
                data_hora_atualizacao = DateTime.Now
            };

            return storeMembershipRequest;
        }

        /// <summary>
        /// Passes the consumption request through to the API client after the shared token routine.
        /// A null request throws before any token is read.
        /// </summary>
        public ConsumptionPromotionResponse ValidateCretePromotionConsumption(ConsumptionPromotionRequest promotionConsumption = null)
        {
            if (promotionConsumption == null)
                throw new Exception("Dados do consumo promoção, devem ser informados.");

            var config = GetConfig();

            if (config == null)
            {
                config = new UserConfig();
                config.token = GetAccessToken();
            }

            ValidateTokenDate();

            return apiClient.ValidateCretePromotionConsumption(promotionConsumption, (GetConfig() ?? config).token.access_token);
        }

        /// <summary>
        /// Same token routine as the validate call, but the request goes to the API client's delete
        /// operation.
        /// </summary>
        public ConsumptionPromotionResponse DeletePromotionConsumption(ConsumptionPromotionRequest promotionConsumption = null)
        {
            if (promotionConsumption == null)
                throw new Exception("Dados do consumo promoção, devem ser informados.");

            var config = GetConfig();

            if (config == null)
            {
                config = new UserConfig();
                config.token = GetAccessToken();
            }

            ValidateTokenDate();

            return apiClient.DeleteCretePromotionConsumption(promotionConsumption, (GetConfig() ?? config).token.access_token);
        }

        /// <summary>
        /// The whole list goes in one API call. Only null is rejected here; an empty list reaches
        /// the API, which is why both batch senders check Count first.
        /// </summary>
        public List<ClientLoadIngestionResponse> ClientIngestion(List<ClientLoadIngestionRequest> clientIngestion = null)
        {
            if (clientIngestion == null)
                throw new Exception("Dados do cliente devem ser informados.");

            var config = GetConfig();

            if (config == null)
            {
                config = new UserConfig();
                config.token = GetAccessToken();
            }

            ValidateTokenDate();

            return apiClient.ClientLoadIngestion(clientIngestion, (GetConfig() ?? config).token.access_token);
        }

        /// <summary>
        /// Sends the product list in a single call with the current token. ProcessWebHook is the
        /// caller in this class, and it skips empty lists.
        /// </summary>
        public List<ProductsLoadIngestionResponse> ProductsIngestion(List<ProductsLoadIngestionRequest> productsIngestion = null)
        {
            if (productsIngestion == null)
                throw new Exception("Dados do produto devem ser informados.");

            var config = GetConfig();

            if (config == null)
            {
                config = new UserConfig();
                config.token = GetAccessToken();
            }

            ValidateTokenDate();

            return apiClient.ProductsLoadIngestion(productsIngestion, (GetConfig() ?? config).token.access_token);
        }

        /// <summary>
        /// Sends the payment method list in a single call. Like the other wrappers, it does the
        /// token fetch and renewal before the request.
        /// </summary>
        public List<PaymentMethodsLoadIngestionResponse> PaymentMethodsIngestion(List<PaymentMethodsLoadIngestionRequest> paymentMethodsIngestion = null)
        {
            if (paymentMethodsIngestion == null)
                throw new Exception("Dados do pagamento devem ser informados.");

            var config = GetConfig();

            if (config == null)
            {
                config = new UserConfig();
                config.token = GetAccessToken();
            }

            ValidateTokenDate();

            return apiClient.PaymentMethodsLoadIngestion(paymentMethodsIngestion, (GetConfig() ?? config).token.access_token);
        }

        /// <summary>
        /// Sends the sales list in a single call. Both ProcessWebHook and
        /// SendOperationSyncToPartner call this last, after clients.
        /// </summary>
        public List<SalesTransactionsLoadIngestionResponse> SalesTransactionsIngestion(List<SalesTransactionsLoadIngestionRequest> salesTransactionsIngestion = null)
        {
            if (salesTransactionsIngestion == null)
                throw new Exception("Dados das vendas devem ser informados.");

            var config = GetConfig();

            if (config == null)
            {
                config = new UserConfig();
                config.token = GetAccessToken();
            }

            ValidateTokenDate();

            return apiClient.SalesTransactionsLoadIngestion(salesTransactionsIngestion, (GetConfig() ?? config).token.access_token);
        }

        /// <summary>
        /// The data-access result carries all four lists that ProcessWebHook uploads.
        /// </summary>
        public FourRealOperationResponse SendPartnerSaleByPosList()
        {
            // The window runs ninety days back from the local time right now; GetTicketMedio uses
            // the same window.
            var dataStart = DateTime.Now.AddDays(-90);
            var dataEnd = DateTime.Now;

            return fourRealDataAccess.SendPartnerSaleByPosList(dataStart, dataEnd);
        }

        /// <summary>
        /// Returns the ninety-day ticket figures that CampaignMembershipEnroll copies into the
        /// enrolment request. A null result leaves the request's ticket fields as they were.
        /// </summary>
        public TicketMedioRequest GetTicketMedio()
        {
            var dataStart = DateTime.Now.AddDays(-90);
            var dataEnd = DateTime.Now;

            return fourRealDataAccess.getTicketMedio(dataStart, dataEnd);
        }

        /// <summary>
        /// Order of work: token routine, request build, ticket figures, enrolment call, then, if
        /// the partner accepts, local config save, store registration and history upload.
        /// StoreIngestion and each upload inside ProcessWebHook run the token routine again.
        /// </summary>
        public CampaignMembership CampaignMembershipEnroll(CampaignMembershipRequest campaignMembershipRequest = null)
        {
            var config = GetConfig();

            if (config == null)
            {
                config = new UserConfig();
                config.token = GetAccessToken();
            }

            ValidateTokenDate();

            // The request is built from company data only when the caller passes none; the ticket
            // figures below are written over it in either case.
            if (campaignMembershipRequest == null)
                campaignMembershipRequest = CreateCampaignMembershipRequest();

            // Fetched even when the caller supplied the request. When this returns null and the
            // request was built here, ticketMedio stays at 0.
            var ticketMedio = GetTicketMedio();

            // The ninety-day ticket average fills both ticketMedio and ticket_Medio_3M.
            if (ticketMedio != null)
            {
                campaignMembershipRequest.ticketMedio = ticketMedio.ticketMedio;
                campaignMembershipRequest.ticket_Medio_3M = ticketMedio.ticketMedio;
                campaignMembershipRequest.menor_Ticket_3M = ticketMedio.menorTicket;
                campaignMembershipRequest.maior_Ticket_3M = ticketMedio.maiorTicket;
                campaignMembershipRequest.numero_Ticket_3M = ticketMedio.numeroTickets;
            }

            var campaignMembership = apiClient.CampaignMembershipEnroll(campaignMembershipRequest, (GetConfig() ?? config).token.access_token);

            // The store is recorded and the history is sent only after the partner accepts the
            // enrolment. The store data is saved locally as JSON before it is sent.
            if (campaignMembership.Success)
            {
                var storeMembershipRequest = CreateStoreMembershipRequest();

                // The local save happens before StoreIngestion. If the registration call throws,
                // the saved config is still in place and the history upload does not run.
                partnersBusiness.CompanyPartnerConfigSave(partnerEnum, JsonConvert.SerializeObject(storeMembershipRequest));

                StoreIngestion(storeMembershipRequest);

                ProcessWebHook(campaignMembershipRequest);
            }

            return campaignMembership;
        }

        /// <summary>
        /// Same token routine and default request as CampaignMembershipEnroll, but without ticket
        /// figures and without store registration or history upload. A request built here carries
        /// ticketMedio 0.
        /// </summary>
        public CampaignMembership UserMembershipEnroll(CampaignMembershipRequest campaignMembershipRequest = null)
        {
            var config = GetConfig();

            if (config == null)
            {
                config = new UserConfig();
                config.token = GetAccessToken();
            }

            ValidateTokenDate();

            if (campaignMembershipRequest == null)
                campaignMembershipRequest = CreateCampaignMembershipRequest();

            return apiClient.UserMembershipEnroll(campaignMembershipRequest, (GetConfig() ?? config).token.access_token);
        }

        /// <summary>
        /// Builds the default enrolment request from install and company data. It differs from the
        /// store request in several ways: Cod_Loja comes from InstallID rather than ClientId,
        /// Nome_Fantasia falls back only on null with no length check, and cep keeps any hyphen.
        /// </summary>
        private CampaignMembershipRequest CreateCampaignMembershipRequest()
        {
            var installSummaryInfo = new RalsaZo.Business.Configuration.InstallSummaryInfoBusiness(installAttributes, logger).Get();
            var company = new RalsaZo.Business.Configuration.CompanyConfigurationBusiness(installAttributes, logger).Get(installSummaryInfo.SourceID);
            var address = new RalsaZo.Business.Configuration.CompanyAddressBusiness(installAttributes, logger).Get(null, true);

            // Both logradouro and endereco get the full company address. Null phone, email,
            // complement, number and zip become "", while nome and CNPJ are passed through even
            // when null.
            var campaignMembershipRequest = new CampaignMembershipRequest
            {
                nome = company.OfficialName,
                Nome_Fantasia = company.AlternativeName != null ? company.AlternativeName : company.OfficialName,
                CNPJ = company.Cnpj,
                Cod_Loja = installSummaryInfo.InstallID,
                cnae = installSummaryInfo.SegmentCode,
                cod_ddd = company.Phone != null ? FormatDDD(company.Phone) : "",
                telefone = company.Phone != null ? company.Phone : "",
                email = company.Email != null ? company.Email : "",
                logradouro = address.CompanyFullAddress != null ? address.CompanyFullAddress : "",
                endereco = address.CompanyFullAddress != null ? address.CompanyFullAddress : "",
                complemento = address.AddressComplement != null ? address.AddressComplement : "",
                numero = address.StreetNumber != null ? address.StreetNumber : "",
                cep = address.ZipCode != null ? address.ZipCode : "",
                ticketMedio = 0,
                tokenCampamha = null,
                dt_adesao = DateTime.Now,
                dt_exclusao = null,
                url_do_site = null
            };

            return campaignMembershipRequest;
        }

        /// <summary>
        /// Sends the last ninety days of products, payment methods, clients and sales to the
        /// partner, in that order. A null list in the response is skipped, and so is an empty one.
        /// </summary>
        public void ProcessWebHook(CampaignMembershipRequest request)
        {
            // A null result skips all four uploads. Each list is checked for null on its own, so a
            // result with only some lists still sends those.
            var webHook = SendPartnerSaleByPosList();

            if (webHook != null)
            {
                if (webHook.ListProductsIngestion != null)
                {
                    // Products and payment methods are taken as given. Clients and sales go
                    // through builders that reshape them.
                    ListProductsLoadIngestionRequest = webHook.ListProductsIngestion;

                    if (ListProductsLoadIngestionRequest.Count > 0)
                    {
                        ProductsIngestion(ListProductsLoadIngestionRequest);
                    }
                }

                if (webHook.ListPaymentMethodsIngestion != null)
                {
                    ListPaymentMethodsLoadIngestionRequest = webHook.ListPaymentMethodsIngestion;

                    if (ListPaymentMethodsLoadIngestionRequest.Count > 0)
                    {
                        PaymentMethodsIngestion(ListPaymentMethodsLoadIngestionRequest);
                    }
                }

                if (webHook.ListClientIngestion != null)
                {
                    // The builder adds to ListClientLoadIngestionRequest and returns that same
                    // list, so this assignment stores the list in itself. The Count check below
                    // then includes any clients added earlier on this instance.
                    ListClientLoadIngestionRequest = CreateListClientWebhookLoadIngestionRequest(webHook.ListClientIngestion);

                    if (ListClientLoadIngestionRequest.Count > 0)
                    {
                        ClientIngestion(ListClientLoadIngestionRequest);
                    }
                }

                if (webHook.ListOperationIngestion != null)
                {
                    // Works the same way as the client step. The Count check covers both old and
                    // new sales entries in the instance list.
                    ListSalesTransactionsLoadIngestionRequest = CreateSalesTransactionsWebhookLoadIngestionRequest(webHook.ListOperationIngestion);

                    if (ListSalesTransactionsLoadIngestionRequest.Count > 0)
                    {
                        SalesTransactionsIngestion(ListSalesTransactionsLoadIngestionRequest);
                    }
                }
            }
        }

        private List<SalesTransactionsLoadIngestionRequest> CreateSalesTransactionsWebhookLoadIngestionRequest(List<FourRealOperationRequest> operation)
        {
            // Builds one transaction, holding a single sold item, for each operation row. Results
            // are appended to the instance list and the same list is returned, so entries built
            // earlier on this instance are kept and sent again.
            operation.ForEach(item =>
            {
                // Numeric ids come from TryParse, so a code such as "1234" gives 1234, and a blank
                // or non-numeric code gives 0. The text codes are also kept in cod_transacao and
                // cod_item.
                var productsSold = new ProductsSold
                {
                    id_item = TryParse(item.id_item),
                    id_loja = installAttributes.ClientId,
                    id_transacao = TryParse(item.cod_transacao),
                    id_produto = TryParse(item.Cod_Bar),
                    cod_rede = "1",
                    cod_loja = installAttributes.ClientId.ToString(),
                    cod_transacao = item.cod_transacao,
                    cod_item = item.Cod_Bar,
                    valor_unitario_pago = Convert.ToDecimal(item.valor_unitario_pago),
                    quantidade = Convert.ToDecimal(item.quantidade),
                    data_hora_atualizacao = item.data_hora_atualizacao
                };

                var listProductsSold = new List<ProductsSold>();

                listProductsSold.Add(productsSold);

                // Fixed values stand in for data the webhook row lacks: num_ticket 0, cod_cliente
                // "1", counter origin and not delivery. The closing time repeats the opening time,
                // valor_total is taken from valor_parcela, and cod_item here uses id_item while
                // the sold item's cod_item uses Cod_Bar.
                var operationRequest = new SalesTransactionsLoadIngestionRequest
                {
                    cod_transacao = item.cod_transacao,
                    cod_rede = "1",
                    cod_loja = installAttributes.ClientId.ToString(),
                    num_ticket = 0,
                    cod_cliente = "1",
                    data_hora_abertura_transacao = item.data_hora_abertura_transacao,
                    data_hora_fechamento_transacao = item.data_hora_abertura_transacao,
                    valor_total = Convert.ToDecimal(item.valor_parcela),
                    valor_descontos = Convert.ToDecimal(item.valor_descontos),
                    flag_cancelamento = item.flag_cancelamento,
                    flag_delivery = "0",
                    origem_venda_delivery = "Balcao",
                    tempo_entrega = 1,
                    cod_meio_pagamento = item.cod_meio_pagamento,
                    valor_parcela = item.valor_parcela,
                    cod_item = item.id_item,
                    valor_unitario_pago = Convert.ToDecimal(item.valor_unitario_pago),
                    quantidade = Convert.ToDecimal(item.quantidade),
                    data_hora_atualizacao = item.data_hora_atualizacao,
                    ListaItensVendidos = listProductsSold
                };

                ListSalesTransactionsLoadIngestionRequest.Add(operationRequest);
            });

            return ListSalesTransactionsLoadIngestionRequest;
        }

        private List<ClientLoadIngestionRequest> CreateListClientWebhookLoadIngestionRequest(List<ClientLoadIngestionRequest> clients)
        {
            // Normalises the webhook clients and appends them to the instance list, which is then
            // returned. Blank fields become "" and the update time is kept from the source.
            clients.ForEach(client =>
            {
                var clientRequest = new ClientLoadIngestionRequest
                {
                    cod_rede = "1",
                    cod_loja = installAttributes.ClientId.ToString(),
                    cod_cliente = client.cod_cliente,
                    nome_cliente = !string.IsNullOrEmpty(client.nome_cliente) && !client.nome_cliente.ToLower().Contains("consumidor") ? client.nome_cliente : "",
                    cpf_cnpj = !string.IsNullOrEmpty(client.cpf_cnpj) ? client.cpf_cnpj : client.cpf_cnpj,
                    e_mail = !string.IsNullOrEmpty(client.e_mail) && client.e_mail.Contains("@") && client.e_mail.Contains(".com") ? client.e_mail : "",
                    telefone = !string.IsNullOrEmpty(client.telefone) ? client.telefone : "",
                    telefone_2 = !string.IsNullOrEmpty(client.telefone_2) ? client.telefone_2 : "",
                    data_cadastro = client.data_cadastro,
                    data_nascimento = client.data_nascimento,
                    valor_ultima_compra = 0,
                    data_ultima_compra = DateTime.Now,
                    genero = "",
                    tipo_endereco = !string.IsNullOrEmpty(client.endereco) ? char.ToUpper(client.endereco.Trim()[0]).ToString() : "R",
                    logradouro = !string.IsNullOrEmpty(client.endereco) ? client.endereco.Split(' ')[0] : "Rua",
                    endereco = !string.IsNullOrEmpty(client.endereco) ? client.endereco : "",
                    numero_rua = !string.IsNullOrEmpty(client.numero_rua) ? client.numero_rua : "",
                    complemento = !string.IsNullOrEmpty(client.complemento) ? client.complemento : "",
                    bairro = !string.IsNullOrEmpty(client.bairro) ? client.bairro : "",
                    cidade = !string.IsNullOrEmpty(client.cidade) ? client.cidade : "",
                    uf = !string.IsNullOrEmpty(client.uf) ? client.uf : "",
                    cep = !string.IsNullOrEmpty(client.cep) ? client.cep : "",
                    data_hora_atualizacao = client.data_hora_atualizacao
                };

                ListClientLoadIngestionRequest.Add(clientRequest);
            });

            return ListClientLoadIngestionRequest;
        }

        /// <summary>
        /// Takes the client's address and the operation's total and date as arguments, so the
        /// caller decides which operation supplies the last-purchase data.
        /// </summary>
        private void CreateListClientLoadIngestionRequest(Client client, ClientAddress address, decimal valueLastPurchase, DateTime dateLastPurchase)
        {
            // && binds tighter than ||, so any client with a CPF passes straight through. The name
            // and email checks apply only to clients that have a CNPJ and no CPF.
            if (!string.IsNullOrEmpty(client.CPF) || !string.IsNullOrEmpty(client.CNPJ) && !string.IsNullOrEmpty(client.Name) && !client.Name.ToLower().Contains("consumidor") && !string.IsNullOrEmpty(client.Email) && client.Email.Contains("@") && client.Email.Contains(".com"))
            {
                // Each client is added only once per instance, keyed on cod_cliente, even if they
                // appear in several operations. The first operation seen supplies the
                // last-purchase value and date.
                if (ListClientLoadIngestionRequest.FirstOrDefault(x => x.cod_cliente == client.ID) == null)
                {
                    // cpf_cnpj prefers CPF over CNPJ. ddd can be null when FormatDDD finds no area
                    // code. When Birthday's string form is empty, data_nascimento becomes
                    // default(DateTime). Registration and update times are the current time, not
                    // source values.
                    var clientRequest = new ClientLoadIngestionRequest
                    {
                        cod_rede = "1",
                        cod_loja = installAttributes.ClientId.ToString(),
                        cod_cliente = client.ID,
                        nome_cliente = !string.IsNullOrEmpty(client.Name) && !client.Name.ToLower().Contains("consumidor") ? client.Name : "",
                        cpf_cnpj = !string.IsNullOrEmpty(client.CPF) ? client.CPF : client.CNPJ,
                        e_mail = !string.IsNullOrEmpty(client.Email) && client.Email.Contains("@") && client.Email.Contains(".com") ? client.Email : "",
                        ddd = !string.IsNullOrEmpty(client.Phone) ? FormatDDD(client.Phone) : "",
                        telefone = !string.IsNullOrEmpty(client.Phone) ? client.Phone : "",
                        telefone_2 = !string.IsNullOrEmpty(client.Mobile) ? client.Mobile : "",
                        data_cadastro = DateTime.Now,
                        data_nascimento = (!string.IsNullOrEmpty(client.Birthday.ToString()) ? Convert.ToDateTime(client.Birthday) : (DateTime?)null).GetValueOrDefault(),
                        valor_ultima_compra = valueLastPurchase,
                        data_ultima_compra = dateLastPurchase,
                        genero = "",
                        tipo_endereco = !string.IsNullOrEmpty(address.Address) ? char.ToUpper(address.Address.Trim()[0]).ToString() : "R",
                        logradouro = !string.IsNullOrEmpty(address.Address) ? address.Address.Split(' ')[0] : "Rua",
                        endereco = !string.IsNullOrEmpty(address.Address) ? address.Address : "",
                        numero_rua = !string.IsNullOrEmpty(address.Number) ? address.Number : "",
                        complemento = !string.IsNullOrEmpty(address.Complement) ? address.Complement : "",
                        bairro = !string.IsNullOrEmpty(address.Quarter) ? address.Quarter : "",
                        cidade = !string.IsNullOrEmpty(address.CityName) ? address.CityName : "",
                        uf = !string.IsNullOrEmpty(address.StateName) ? address.StateName : "",
                        cep = !string.IsNullOrEmpty(address.ZipCode) ? address.ZipCode : "",
                        data_hora_atualizacao = DateTime.Now
                    };

                    ListClientLoadIngestionRequest.Add(clientRequest);
                }
            }
        }

        /// <summary>
        /// Adds one transaction, with a single sold item, for each qualifying line of the
        /// operation, so a sale of three products gives three transactions sharing one
        /// cod_transacao.
        /// </summary>
        private void CreateSalesTransactionsLoadIngestionRequest(Operation operation)
        {
            operation.OperationItemList.ForEach(item =>
            {
                // Canceled items are skipped. The pair of transaction code and barcode is never
                // added twice, so repeated lines of the same product in one operation send only
                // the first.
                if (!item.IsCanceled && ListSalesTransactionsLoadIngestionRequest.FirstOrDefault(x => x.cod_transacao == operation.COO.ToString() && x.cod_item == item.Barcode) == null)
                {
                    // A null COO gives id_transacao 0. The sold item's unit price comes from
                    // UnitValue, and its update time is the current time.
                    var productsSold = new ProductsSold
                    {
                        id_item = item.Item.ItemID,
                        id_loja = installAttributes.ClientId,
                        id_transacao = operation.COO == null ? 0 : (int)operation.COO,
                        id_produto = item.Item.ItemID,
                        cod_rede = "1",
                        cod_loja = installAttributes.ClientId.ToString(),
                        cod_transacao = operation.COO.ToString(),
                        cod_item = item.Barcode,
                        valor_unitario_pago = Convert.ToDecimal(item.UnitValue),
                        quantidade = Convert.ToDecimal(item.Amount),
                        data_hora_atualizacao = DateTime.Now
                    };

                    var listProductsSold = new List<ProductsSold>();

                    listProductsSold.Add(productsSold);

                    // The payment method and installment count come from the first non-canceled
                    // payment. With no such payment they fall back to "0" and 0.
                    var transaction = operation.TransactionList.FirstOrDefault(x => x.IsCanceled == false);

                    // The closing time is set one hour after the operation date. num_ticket is 0
                    // when CouponID is null. The transaction's valor_unitario_pago takes the
                    // item's TotalValue, while the sold item above uses UnitValue.
                    var operationRequest = new SalesTransactionsLoadIngestionRequest
                    {
                        cod_transacao = operation.COO.ToString(),
                        cod_rede = "1",
                        cod_loja = installAttributes.ClientId.ToString(),
                        num_ticket = operation.CouponID == null ? 0 : (int)operation.CouponID,
                        cod_cliente = "1",
                        data_hora_abertura_transacao = operation.Date,
                        data_hora_fechamento_transacao = operation.Date.AddHours(1),
                        valor_total = Convert.ToDecimal(operation.TotalValue),
                        valor_descontos = Convert.ToDecimal(operation.DiscountValue),
                        flag_cancelamento = "0",
                        flag_delivery = operation.IsDelivery ? "1" : "0",
                        origem_venda_delivery = operation.IsDelivery ? "Delivery" : "Balcao",
                        tempo_entrega = 1,
                        cod_meio_pagamento = transaction != null ? transaction.PaymentType.ID : "0",
                        valor_parcela = transaction != null ? transaction.PaymentCondition.NuInstallments : 0,
                        cod_item = item.Item.ItemID.ToString(),
                        valor_unitario_pago = Convert.ToDecimal(item.TotalValue),
                        quantidade = Convert.ToDecimal(item.Amount),
                        data_hora_atualizacao = DateTime.Now,
                        ListaItensVendidos = listProductsSold
                    };

                    ListSalesTransactionsLoadIngestionRequest.Add(operationRequest);
                }
            });
        }

        /// <summary>
        /// Builds transaction and client entries from operations that have items, then sends all
        /// clients before all sales. A null or empty list returns early without calling the
        /// partner. The lists belong to this instance and are never cleared, so a second call on
        /// the same instance sends the earlier entries again.
        /// </summary>
        public void SendOperationSyncToPartner(List<Operation> Operations = null)
        {
            if (Operations == null || Operations.Count < 1)
                return;

            // An operation with no items is skipped entirely, client included. Its client is
            // passed with the operation total and date as the last purchase.
            Operations.ForEach(operation =>
            {
                if (operation.OperationItemList != null && operation.OperationItemList.Count > 0)
                {
                    CreateSalesTransactionsLoadIngestionRequest(operation);

                    if (operation.Client != null)
                    {
                        CreateListClientLoadIngestionRequest(operation.Client, operation.Client.Address, Convert.ToDecimal(operation.TotalValue), operation.Date);
                    }
                }
            });

            // Clients are sent before sales, and each list goes in one call. An exception from the
            // client upload stops the sales upload.
            if (ListClientLoadIngestionRequest.Count > 0)
            {
                ClientIngestion(ListClientLoadIngestionRequest);
            }

            if (ListSalesTransactionsLoadIngestionRequest.Count > 0)
            {
                SalesTransactionsIngestion(ListSalesTransactionsLoadIngestionRequest);
            }
        }

        private string FormatDDD(string phone)
        {
            // Splitting on every non-digit and joining the pieces leaves only digits. Example:
            // "+55 11 98765-4321" becomes "5511987654321", which is thirteen digits, so the area
            // code returned is "55".
            phone = String.Join("", Regex.Split(phone, @"[^\d]")).Trim();

            // Strips every non-digit, then takes the first two digits as the area code. Eight or
            // nine digits count as a number with no area code and give null, as does anything
            // shorter than two digits. Example: "(11) 98765-4321" becomes "11987654321", giving
            // "11"; "98765-4321" becomes "987654321" (nine digits), giving null.
            return phone.Length < 2 || phone.Length == 8 || phone.Length == 9 ? null : phone.Substring(0, 2);
        }

        /// <summary>
        /// NumberStyles.Integer allows surrounding whitespace and a leading sign, read with the
        /// current culture. So " 42 " gives 42, "-7" gives -7, and "4.2" gives 0.
        /// </summary>
        public int TryParse(string s)
        {
            int result;

            // The parse result is ignored, so null, empty, non-numeric or out-of-range input gives
            // 0 instead of throwing. Callers that map codes to ids through this get 0 for any code
            // that is not a plain integer, such as a long barcode.
            int.TryParse(s, NumberStyles.Integer, NumberFormatInfo.CurrentInfo, out result);

            return result;
        }
    }
}
