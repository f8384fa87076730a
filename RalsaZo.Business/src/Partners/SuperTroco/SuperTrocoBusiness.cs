/*
 * Connects the point of sale to a partner cash-back program and keeps a local record of the
 * merchant's credit balance. Every partner API call (pre-sale, sale, cancel, query) first gets a
 * MID from AuthenticRequest, which reads it from Redis for up to 55 minutes before asking the API
 * again. Each call then wraps the caller's object in the platinum.supertroco envelope. Sale and
 * cancel also move credit between two stored values through FidelityProgramDataAccess:
 * AmountCanceledPoints acts as the available balance and DistributedPoints as the amount already
 * given out. The account settings are kept as JSON in the partner config. The webhook updates them
 * and makes sure a catalog item exists, and coupon lines are matched against that item's barcode
 * when building purchase requests.
 */
using RalsaZo.Business.Catalog;
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Partners.FidelityProgram;
using RalsaZo.Business.Person;
using RalsaZo.Business.Tax;
using RalsaZo.Business.UpStore;
using RalsaZo.DataAccess.Partners;
using RalsaZo.Library;
using RalsaZo.Library.Extensions;
using RalsaZo.Library.Models;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.FidelityProgram;
using RalsaZo.Models.Partners.SuperTroco;
using RalsaZo.Models.Partners.SuperTroco.Api;
using RalsaZo.Models.Person;
using RalsaZo.Models.Pos;
using RalsaZo.Models.Tax;
using RalsaZo.Models.UpStore;
using RalsaZo.Utils;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using static RalsaZo.Business.Partners.FidelityProgram.FidelityProgramIntegrationBusiness;

namespace RalsaZo.Business.Partners.SuperTroco
{
    using Configuration = RalsaZo.Library.Configuration;
    using Company = RalsaZo.Models.Partners.FidelityProgram.Company;
    using CompanyConfiguration = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration;
    using CompanyAddress = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress;
    using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;
    using Category = RalsaZo.Models.Sync.Category;
    using RalsaZo.InvoiceIssuer.Utility.Tools;
    /// <summary>
    /// Subclass of the shared fidelity-program base; only the partner-specific flows are
    /// implemented here, and the base contract members this partner does not use throw
    /// NotSupportedException.
    /// </summary>
    public class SuperTrocoBusiness : FidelityProgramIntegrationBusiness
    {
        /// <summary>
        /// Loaded once in the constructor from the company configuration with ID 1.
        /// </summary>
        private readonly CompanyConfiguration companyConfiguration;
        /// <summary>
        /// First company address in the list, or null when none is registered.
        /// </summary>
        private readonly CompanyAddress companyAddress;
        private readonly SuperTrocoApiClient apiClient;

        /// <summary>
        /// Per-instance lazy cache filled by GetAccount; SaveAccount does not touch it, so only a
        /// new instance reloads settings stored elsewhere.
        /// </summary>
        private RegisterAccount registerAccount = null;

        /// <summary>
        /// These settings are read from configuration once per instance; versionplat and
        /// pincontrole are copied into every partner API request built below.
        /// </summary>
        string RetailUrl = Configuration.GetString("SuperTroco:RetailUrl");
        string registrationEmail = Configuration.GetString("SuperTroco:RegistrationEmail");
        string termOfMembershipEmail = Configuration.GetString("SuperTroco:TermOfMembershipEmail");
        string versionplat = Configuration.GetString("SuperTroco:VersionPlat");
        string pincontrole = Configuration.GetString("SuperTroco:PinControle");

        /// <summary>
        /// Cached result of the store-signature check made in the constructor.
        /// </summary>
        private bool superTrocoActive = false;

        string superTrocoPaymentTypeAlias = "FENNOVIO-SUPERTROCO";
        /// <summary>
        /// Store entry queried by GetsuperTrocoActive to see whether the signature is active.
        /// </summary>
        UpStoreEnum upStoreEnum = UpStoreEnum.SuperTroco;

        /// <summary>
        /// Redis key format for the cached MID; {0} becomes the ClientId, so ClientId 42 gives a
        /// key ending in _42 and each client has exactly one cached MID, whatever CNPJ it
        /// authenticates with.
        /// </summary>
        const string CACHE_SUPERTROCO_MID = "SuperTrocoMid_{0}";

        /// <summary>
        /// The base constructor runs first, so installAttributes and logger are available to the
        /// lookups below.
        /// </summary>
        public SuperTrocoBusiness(InstallAttributes installAttributes, RalsaZo.Erp.Interfaces.Logging.ILogger logger)
            : base(installAttributes, logger, PartnersEnum.SuperTroco)
        {
            this.companyConfiguration = new CompanyConfigurationBusiness(installAttributes, logger).Get(1);
            this.companyAddress = new CompanyAddressBusiness(installAttributes, logger).List().FirstOrDefault();

            this.superTrocoActive = GetsuperTrocoActive();

            this.apiClient = superTrocoActive ? new SuperTrocoApiClient(logger): null;
            this.apiClient = new SuperTrocoApiClient(logger);
        }
        /// <summary>
        /// Asks UpStoreBusiness on every call, with no caching, whether this store's signature is
        /// active.
        /// </summary>
        public bool GetsuperTrocoActive()
        {
            return new UpStoreBusiness(installAttributes, logger).GetSignatureActive(upStoreEnum, true);
        }
        /// <summary>
        /// Sends the settlement to the API, then registers this client's webhook URL. The message
        /// from the settlement response is returned, and the webhook call's result is not checked.
        /// </summary>
        public string CreateSettlement(CreateSettlementRequestApi createSettlementRequestApi = null)
        {
            //Para encerrar o processo de contrato, é necessário que seja criado um `webhook` para receber as notificações oriundas da rede
            var response = apiClient.CreateSettlement(createSettlementRequestApi);

            // Base URL for the webhook; the client ID is appended as the last path segment, so a
            // base ending in /hook and ClientId 42 give /hook/42.
            var eventType = Configuration.GetString("SuperTroco:apiUrlWebhook");
            WebHookEnabledRequest webHookEnabled = new WebHookEnabledRequest();
            webHookEnabled.Webhook = string.Format(eventType + "/{0}", installAttributes.ClientId);
            apiClient.Webhook(webHookEnabled);

            return response.message;
        }
        /// <summary>
        /// Fills the membership-term HTML template with the company's data and today's date, then
        /// emails it. Any exception is logged and swallowed, so callers never learn that sending
        /// failed.
        /// </summary>
        public void SendEmailTermOfMembership()
        {
            try
            {
                RalsaZo.Models.Person.Company connectionCompany = new CompanyBusiness(installAttributes, logger).GetFull();

                //Montar registro das tags
                string html = Application.GetHtmlTemplate("supertroco\\termo-adesao.html", installAttributes.SourceId);

                // razao social
                html = html.Replace("[RAZAO SOCIAL]", connectionCompany.Name);

                // endereco
                RalsaZo.Models.Person.CompanyAddress address = connectionCompany.BillingAddress;
                // Blank address parts are kept as-is, so an empty Complement leaves two adjacent
                // commas in the text.
                string addressDescription = $"{address.Address}, N° {address.Number}, {address.Complement}, {address.District}, {address.City}, {address.State}, CEP {address.ZipCode}";
                html = html.Replace("[ENDEREÇO COMPLETO]", addressDescription);

                // cpnj
                html = html.Replace("[CNPJ]", connectionCompany.CNPJ);

                // email
                html = html.Replace("[EMAIL]", connectionCompany.Email);

                // razão social
                html = html.Replace("[RAZAO SOCIAL -- FOOTER]", connectionCompany.Name);

                //data
                DateTime dtNow = DateTime.Now;

                // Day, month and year all come from one DateTime.Now reading, so the separate tags
                // and the full date always agree.
                string day = dtNow.ToString("dd");
                html = html.Replace("[DIA]", day);

                // "MMMM" gives the month name in the thread's current culture, so the language of
                // the name depends on the server's culture setting.
                string month = dtNow.ToString("MMMM");
                html = html.Replace("[MES]", month);

                string year = dtNow.ToString("yyyy");
                html = html.Replace("[ANO]", year);

                // Joins the same three parts into the full signature date, formatted as day, "de",
                // month, "de", year.
                string dateFullBR = $"{day} de {month} de {year}";
                html = html.Replace("[DATA ASSINATURA]", dateFullBR);

                //Configuração do Email
                EmailConfig emailConfig = EmailConfig.CreateFromAppSettings(null);

                // The sender address comes from the redirect address configured for this install's
                // domain and source.
                emailConfig.FromAddress = new System.Net.Mail.MailAddress(Application.GetEmailRedirectClient(installAttributes.Domain, installAttributes.SourceId));

                ApplicationEnvironmentEnum env = Application.GetEnvironment();
                // In Development the mail goes to a fixed developer mailbox instead of the
                // configured recipient, so test runs do not reach the real inbox.
                if (env == ApplicationEnvironmentEnum.Development)
                {
                    emailConfig.ToAddressList.Add(new System.Net.Mail.MailAddress("dev@devmail.example"));
                }
                else
                {
                    emailConfig.ToAddressList.Add(new System.Net.Mail.MailAddress(termOfMembershipEmail));
                }
                // No attachments are sent; the empty list is passed only to satisfy SendEmail.
                List<System.Net.Mail.Attachment> attachments = new List<System.Net.Mail.Attachment>();

                string subject = $"[{Application.GetApplicationName(installAttributes.SourceId)}] Novo pedido de cadastro no Super Troco - Termo de adesão";

                Application.SendEmail(logger, emailConfig, subject, html, true, attachments);
            }
            catch (Exception ex)
            {
                logger.WriteError(ex, "Erro no método SendEmailSuperTroco()", null, MethodBase.GetCurrentMethod());
            }
        }
        /// <summary>
        /// Deserializes the stored partner config on first use and keeps it for the life of the
        /// instance. When there is no config or no JSON it returns null and does not cache that
        /// result, so the next call looks again.
        /// </summary>
        public RegisterAccount GetAccount()
        {
            if (registerAccount == null)
            {
              var config = partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.SuperTroco);
                if (config != null && config.ConfigJson != null)
                {
                    registerAccount = JsonHelper.Deserialize<RegisterAccount>(config.ConfigJson);
                }
            }
            return registerAccount;
        }
        /// <summary>
        /// Overwrites the stored partner config with the whole object serialized by Newtonsoft and
        /// returns the same instance. The cached registerAccount is not replaced.
        /// </summary>
        public RegisterAccount SaveAccount(RegisterAccount inviteRequest)
        {
            partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.SuperTroco, JsonConvert.SerializeObject(inviteRequest));
            return inviteRequest;
        }
        /// <summary>
        /// Returns the first catalog item whose Name is exactly "Super Troco" (case-sensitive) and
        /// does not change it. Only when no item matches does it create a zero-cost service item
        /// priced at one cent, with a new system barcode, and save it. Renaming that item would
        /// make the next call create another one.
        /// </summary>
        public Item SaveItemSuperTroco()
        {
            List<Ncm> ncmList = new NcmBusiness(installAttributes, logger).List();
            ItemBusiness itemBusiness = new ItemBusiness(installAttributes, logger);

            Item Item = itemBusiness.List(true).Where(itemType => itemType.Name.Equals("Super Troco")).FirstOrDefault();

            if (Item is not null)
            {
                return Item;
            }

            Item = new Item()
            {
                ItemImageList = new List<ItemImage>()
            };
            Item.ItemID = 0;
            // The barcode is the digit 2 followed by the new system barcode passed through
            // FormatLength(12).
            Item.BarCode = $"2{(itemBusiness.GetNewSystemBarcode()).FormatLength(12)}";
            Item.Name = "Super Troco";
            Item.EcommerceName = "Super Troco";
            Item.RalsaZoName = "Super Troco";
            Item.InternalCode = "SuperTroco";
            // Parsing with InvariantCulture makes the dot in "0.01" the decimal point no matter
            // what culture the server uses.
            Item.SaleValue = decimal.Parse("0.01", CultureInfo.InvariantCulture);
            Item.WholesaleValue = decimal.Parse("0.0", CultureInfo.InvariantCulture);
            Item.WholesaleAmount = 0.0M;
            Item.Cost = decimal.Parse("0.0", CultureInfo.InvariantCulture);
            Item.TaxItemTypeID = 1;

            ItemUnit unit = new ItemUnitBusiness(installAttributes, logger).GetByName("UN");
            // When no unit named "UN" exists, the item is saved with no unit and ItemUnitID 0.
            Item.ItemUnit = unit is not null ? unit : null;

            Item.ItemUnitID = unit is not null ? unit.ItemUnitID : 0;
            Item.InStock = false;
            Item.ItemTypeID = (int)ItemTypeEnum.Service;
            Item.InNf = false;
            Item.IsActive = true;
            Item.InBalance = false;
            Item.StockCurrent = 0.00M;
            Item.MarketplacePrice = 0.00M;
            Item.Width = 0.00M;
            Item.Heigth = 0.00M;
            Item.GrossWeith = 0.00M;
            Item.Length = 0.00M;
            Item.MarketplaceActive = false;
            // Takes the ID of the first NCM whose code equals Item.Ncm, or null when none matches.
            Item.NcmID = ncmList.Where(n => n.NcmCode.Equals(Item.Ncm)).FirstOrDefault()?.NcmID;
            Item.CstID = 0;
            // Keeps the current category only if it already has this name; otherwise a new
            // category with this name is attached, with Visible and Selected both false.
            Item.Category = Item.Category is not null && Item.Category.Name == "Super Troco" ? Item.Category : new Category
            {
                Name = "Super Troco",
                Order = 1,
                Selected = false,
                Visible = false,
            };

            itemBusiness.Save(Item);
            return Item;

        }
        /// <summary>
        /// Marks the stored partner config inactive and saves it with its JSON unchanged. Returns
        /// null when there is no config, otherwise the updated config. Nothing in this method ever
        /// sets Active to true.
        /// </summary>
        public CompanyPartnerConfig DisableEnable()
        {
            var config = new PartnersBusiness(
              installAttributes, 
              logger
              ).CompanyPartnerConfigGet(PartnersEnum.SuperTroco);

            if (config == null) 
            {
                return default;
            }

            config.Active = false;
            string configContent = config.ConfigJson;
            new PartnersBusiness(installAttributes, logger).CompanyPartnerConfigSave(PartnersEnum.SuperTroco, configContent, null, config.Active);

            return config; 
        }
        /// <summary>
        /// Returns the MID for this client, from Redis when possible and otherwise from the partner
        /// API. Passing forceClearCache skips the cache read, but a fresh result is still written
        /// back. It throws when neither source gives a usable MID, so callers can use .mid without
        /// checking for null.
        /// </summary>
        public AuthenticResponse AuthenticRequest(string cnpj, bool forceClearCache = false)
        {
            string cacheAuthentic = string.Format(CACHE_SUPERTROCO_MID, installAttributes.ClientId);

            AuthenticResponse response = null;

            if (!forceClearCache)
            {
                response = RedisHelper.GetCache<AuthenticResponse>(logger, cacheAuthentic);
            }

            if (response == null)
            {
                AuthenticRequest request = new AuthenticRequest();
                DateTime dtNow = DateTime.Now;
                request.transacao = "G17M";
                request.versaoplat = versionplat; //carregar numero da versao do plat Formas
                // Keeps only the digits and pads them on the left with zeros to 15; for example,
                // 12.345.678/0001-90 becomes 012345678000190. The cnpj argument must not be null.
                request.cnpj = cnpj.GetNumericCharacters().PadLeft(15, '0');
                request.dispositivo = "81";
                request.operacao = "01";
                request.processamento = "010070"; //00001/00007/70
                request.pdv = "0001";
                request.nsupdv = "1";
                // The date and time fields come from the same dtNow, so they describe one instant.
                request.datapdv = dtNow.ToString("yyyy-MM-dd").OnlyNumber().ToString();
                request.horapdv = dtNow.ToString("HH-mm-ss").OnlyNumber().ToString();
                request.pincontrole = pincontrole;
                request.generico = " ";
                // The request is nested as platinum.supertroco, the envelope the API client
                // expects; the other request methods build the same shape.
                AuthenticRequestPlatinum supertroco = new AuthenticRequestPlatinum();
                supertroco.supertroco = request;
                AuthenticRequestApi requestApi = new AuthenticRequestApi();
                requestApi.platinum = supertroco;
                var responseApi = apiClient.AuthenticApi(requestApi);

                // A response counts as successful only when every level of the envelope is present
                // and the MID is not blank after trimming; anything else is treated as a failure.
                if (responseApi is not null && responseApi.platinum is not null && responseApi.platinum.supertroco is not null && !string.IsNullOrEmpty(responseApi.platinum.supertroco.mid?.Trim()))
                {
                    response = responseApi.platinum.supertroco;
                    // Only a valid response is cached, and it expires after 55 minutes, which
                    // forces a new authentication.
                    RedisHelper.SetCache(logger, cacheAuthentic, response, TimeSpan.FromMinutes(55));
                }
            }

            if(response == null)
            {
                throw new Exception("Não foi possível recuperar o MID.");
            }

            return response;
        }
        /// <summary>
        /// Requires a request, gets the MID, and then fills the fixed protocol fields directly on
        /// the caller's object, so the caller sees the normalized values afterwards. Returns null
        /// when the response envelope is incomplete.
        /// </summary>
        public PreSaleResponse PreSaleRequest(PreSaleRequest preSale = null)
        {
            if (preSale == null) 
            {
                throw new Exception("Dados da Pré-Venda devem ser informados.");
            }

            // Authenticates with the raw CNPJ before it is normalized; AuthenticRequest normalizes
            // its own copy.
            var authenticResponse = AuthenticRequest(preSale.cnpj);

            preSale.transacao = "G17A";
            preSale.cnpj = preSale.cnpj.GetNumericCharacters().PadLeft(15, '0');
            preSale.versaoplat = versionplat; //carregar numero da versao do plat Formas
            preSale.operacao = "01";
            preSale.processamento = "010070"; //00001/00007/70
            preSale.dispositivo = "81";
            preSale.moeda = "REA";
            preSale.modoentrada = "80";
            preSale.pincontrole = pincontrole;
            preSale.mid = authenticResponse.mid;
            preSale.anterior = "0";
            preSale.generico = " ";

            //Valor de compra ano-valor(sem pontos e sem vírgula)
            //OBS: 1720 – R$ 17,20, 100 – R$ 1,00, 10 – R$ 0,10, 1 – R$ 0,01"
            preSale.valorcompra = preSale.valorcompra.Replace(".", "").Replace(",", "");
            preSale.valormeiopgto = preSale.valorcompra.Replace(".", "").Replace(",", "");

            PreSaleRequestPlatinum supertroco = new PreSaleRequestPlatinum();
            supertroco.supertroco = preSale;
            PreSaleRequestApi requestApi = new PreSaleRequestApi();
            requestApi.platinum = supertroco;
            var responseApi = apiClient.PreSaleApi(requestApi);

            if (responseApi is not null && responseApi.platinum is not null && responseApi.platinum.supertroco is not null) 
            {
                return responseApi.platinum.supertroco;
            }

            return null;
        }
        /// <summary>
        /// Checks the local balance before any API call: a balance of 10.00 with valorsupertroco
        /// 12.50 gives -2.50 and throws. On a complete response it debits the local credit and,
        /// when the printed coupon holds a QR code, adds a base64 image of it. Returns null when
        /// the envelope is incomplete.
        /// </summary>
        public SaleResponse SaleRequest(SaleRequest sale = null)
        {
            if (sale == null)
            {
                throw new Exception("Dados da Venda devem ser informados.");
            }

            // Convert.ToDecimal parses with the current culture. This must run before the
            // separators are stripped below, because after that "12,50" would become 1250.
            decimal creditValue = Convert.ToDecimal(sale.valorsupertroco);
            if ((MerchantPoints() - creditValue) < 0)
            {
                throw new Exception("Saldo Insuficiente.");
            }

            // Authentication comes after the balance check, so a sale with too little balance
            // never reaches the API.
            var authenticResponse = AuthenticRequest(sale.cnpj);

            sale.transacao = "G17V";
            sale.cnpj = sale.cnpj.GetNumericCharacters().PadLeft(15, '0');
            sale.versaoplat = versionplat; //carregar numero da versao do plat Formas
            sale.operacao = "01";
            sale.dispositivo = "81";
            sale.pincontrole = pincontrole;
            sale.modoentrada = "80";
            sale.processamento = "010070"; //00001/00007/70
            sale.mid = authenticResponse.mid;
            sale.generico = " ";
            sale.anterior = "0";
            sale.moeda = "REA";

            //Valor de compra ano-valor(sem pontos e sem vírgula)
            //OBS: 1720 – R$ 17,20, 100 – R$ 1,00, 10 – R$ 0,10, 1 – R$ 0,01"
            sale.valorcompra = sale.valorcompra.Replace(".", "").Replace(",", "");
            sale.valormeiopgto = sale.valorcompra.Replace(".", "").Replace(",", "");
            sale.valorsupertroco = sale.valorsupertroco.Replace(".", "").Replace(",", "");

            SaleRequestPlatinum supertroco = new SaleRequestPlatinum();
            supertroco.supertroco = sale;
            SaleRequestApi requestApi = new SaleRequestApi();
            requestApi.platinum = supertroco;
            var responseApi = apiClient.SaleApi(requestApi);

            if (responseApi is not null && responseApi.platinum is not null && responseApi.platinum.supertroco is not null)
            {
                // The local debit happens only after the API has returned a complete response, and
                // before the QR code is handled.
                FidelityProgramDebitPoints(creditValue);
                // The printed coupon is split on '@' into segments. The first segment that
                // contains a <qr> tag and a non-empty payload has its tags removed and becomes the
                // QR image.
                string[] couponPartnerPrint = responseApi.platinum.supertroco.cupomimp.Split('@');

                foreach (string cPP in couponPartnerPrint)
                {
                    if (cPP.Contains("<qr>"))
                    {
                        string qrCode = cPP.Trim().Replace("<qr>", "").Replace("</qr>", "");
                        if (!string.IsNullOrEmpty(qrCode))
                        {
                            responseApi.platinum.supertroco.qrcode = BarcodeHelper.GetBase64QRcode(qrCode);
                            return responseApi.platinum.supertroco;
                        }
                    }
                }
                // When no segment holds a QR payload, the response is returned without a qrcode.
                return responseApi.platinum.supertroco;
            }

            return null;
        }
        /// <summary>
        /// Cancels a partner sale and, on a complete response, adds the cancelled amount back to
        /// the local balance. There is no balance check, and it returns null when the envelope is
        /// incomplete.
        /// </summary>
        public CancelResponse CancelRequest(CancelRequest cancel = null)
        {
            if (cancel == null)
            {
                throw new Exception("Dados do Cancelamento devem ser informados.");
            }

            // Parsed with the current culture before the separators are stripped, for the same
            // reason as in SaleRequest.
            decimal creditValue = Convert.ToDecimal(cancel.valorsupertrococancela);

            var authenticResponse = AuthenticRequest(cancel.cnpj);

            cancel.cnpj = cancel.cnpj.GetNumericCharacters().PadLeft(15, '0');
            cancel.transacao = "G17C";
            cancel.versaoplat = versionplat; //carregar numero da versao do plat Formas
            cancel.operacao = "01";
            cancel.dispositivo = "81";
            cancel.processamento = "010070"; //00001/00007/70
            cancel.pincontrole = pincontrole;
            cancel.mid = authenticResponse.mid;
            // Unlike the other requests, generico carries a fixed text here instead of a single
            // space.
            cancel.generico = "CANCELAMENTO";
            cancel.anterior = "0";

            //Valor de compra ano-valor(sem pontos e sem vírgula)
            //OBS: 1720 – R$ 17,20, 100 – R$ 1,00, 10 – R$ 0,10, 1 – R$ 0,01"
            cancel.valorsupertrococancela = cancel.valorsupertrococancela.Replace(".", "").Replace(",", "");

            CancelRequestPlatinum supertroco = new CancelRequestPlatinum();
            supertroco.supertroco = cancel;
            CancelRequestApi requestApi = new CancelRequestApi();
            requestApi.platinum = supertroco;
            var responseApi = apiClient.CancelApi(requestApi);

            if (responseApi is not null && responseApi.platinum is not null && responseApi.platinum.supertroco is not null)
            {
                FidelityProgramCancelDebitPoints(creditValue);
                return responseApi.platinum.supertroco;
            }

            return null;
        }
        /// <summary>
        /// Queries the partner API. When no CNPJ is given it uses the company's own CNPJ, and it
        /// returns null when the response envelope is incomplete.
        /// </summary>
        public QueryResponse QueryRequest(QueryRequest query = null)
        {
            if (query == null)
            {
                throw new Exception("Dados da Consulta devem ser informados.");
            }

            // Filling in the CNPJ must happen before AuthenticRequest, which needs a non-null
            // CNPJ.
            if (string.IsNullOrEmpty(query.cnpj))
            {
                CompanyBusiness company = new CompanyBusiness(installAttributes, logger);
                var companyInfo = company.Get(false);
                query.cnpj = companyInfo.CNPJ;
            }

            var authenticResponse = AuthenticRequest(query.cnpj);

            query.transacao = "G17K";
            query.versaoplat = versionplat; //carregar numero da versao do plat Formas
            query.operacao = "01";
            query.dispositivo = "81";
            query.pincontrole = pincontrole;
            query.mid = authenticResponse.mid;
            query.generico = "";
            query.anterior = "0";

            QueryRequestPlatinum supertroco = new QueryRequestPlatinum();
            supertroco.supertroco = query;
            QueryRequestApi requestApi = new QueryRequestApi();
            requestApi.platinum = supertroco;
            var responseApi = apiClient.QueryApi(requestApi);

            if (responseApi is not null && responseApi.platinum is not null && responseApi.platinum.supertroco is not null)
            {
                return responseApi.platinum.supertroco;
            }

            return null;
        }
        /// <summary>
        /// Handles the partner's notification. When stored settings exist, it makes sure the
        /// catalog item exists, records that item and the Enable flag, and saves the whole account.
        /// Without settings it does nothing. accountInformation must not be null in the stored
        /// JSON.
        /// </summary>
        public void WebHook(RalsaZo.Models.Partners.SuperTroco.Api.WebHookRequest request)
        {
            var account = GetAccount();

            if (account is not null)
            {
                account.accountInformation.item = SaveItemSuperTroco();
                account.accountInformation.active = request.Enable;

                SaveAccount(account);
            }
        }
        #region FidelityProgram
        /// <summary>
        /// SendAcceptForm is always true. Enabled and ShowPartnerActive follow the stored active
        /// flag and keep the Company defaults when there is no config or the JSON is empty.
        /// </summary>
        public override Company CompanyGet()
        {
            Company company = new Company();

            company.SendAcceptForm = true;


            var conpanyPartConfig = new PartnersBusiness(installAttributes, logger).CompanyPartnerConfigGet(PartnersEnum.SuperTroco);
            if (conpanyPartConfig != null && !string.IsNullOrEmpty(conpanyPartConfig.ConfigJson))
            {
                var actions = JsonHelper.Deserialize<RegisterAccount>(conpanyPartConfig.ConfigJson);
                company.ShowPartnerActive = actions.accountInformation.active;
                company.Enabled = actions.accountInformation.active;
                return company;
            }

            return company;
        }
        public override SaleFidelity SalePost<T>(T request)
        {
            var items = new List<SaleItems>();
            items.Add(new SaleItems { TotalPoints = 2 });
            return new RalsaZo.Models.Partners.FidelityProgram.SaleFidelity { Items = items, TransactionHoldId = "1", Success = true };
        }
        /// <summary>
        /// Reads the partner data saved on the coupon. When there is none and the client has a
        /// phone, it first tries to register the client. It then builds the purchase request, posts
        /// it, and records the partner transaction for this coupon.
        /// </summary>
        public override SaleFidelity SendSale(RalsaZo.Models.Pos.Coupon coupon, string invoiceJson = null, string transactionCode = null, string id = null)
        {
            PurchaseCashbackRequest purchaseCashbackRequest = JsonHelper.Deserialize<PurchaseCashbackRequest>(coupon.PartnerDataResponseJson);

            if (purchaseCashbackRequest == null && !string.IsNullOrEmpty(coupon.Client.Phone))
            {
                // CheckAndCreateClient swallows every exception, so problems there never stop the
                // sale.
                CheckAndCreateClient(coupon.Client, coupon.PartnerClientCpfCnpj);
            }

            PurchasesPostRequest requestPost = CreateSalePostRequest(coupon, purchaseCashbackRequest?.superTrocoBalance ?? "0");

            RalsaZo.Models.Partners.FidelityProgram.SaleFidelity result = SalePost<PurchasesPostRequest>(requestPost);

            // Links the coupon's offline ID and coupon ID to the hold ID returned by SalePost and
            // to the client's document.
            CreatePartnerTransaction(coupon.OfflineID, result.TransactionHoldId, coupon.CouponID, coupon.PartnerClientCpfCnpj);

            return result;
        }
        /// <summary>
        /// Builds the lookup with the CPF digits and the phone digits prefixed with 55. It saves
        /// the client only when the lookup reports Accept false, and any exception is ignored.
        /// </summary>
        private void CheckAndCreateClient(RalsaZo.Models.Person.Client client, string cpf)
        {
            try
            {
                ClientRequest request = new ClientRequest();
                request.CPF = cpf.GetNumericCharacters();
                request.Phone = "55" + client.Phone.GetNumericCharacters();
                var clientFound = ClientGet(request);
                if (clientFound.Accept == false)
                {
                    ClientSave(request);
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Builds a purchase request from the coupon lines that match the account's item; price and
        /// credits are both the sum of those lines. It also writes that sum to the stored
        /// AmountCanceledPoints value, so even a check that only builds the request changes the
        /// balance row. When no line matches, an empty request is returned and nothing is written.
        /// </summary>
        private PurchasesPostRequest CreateSalePostRequest(Coupon coupon, string superTrocoBalance)
        {
            PurchasesPostRequest purchasesPostRequest = new PurchasesPostRequest();

            var itemViewList = createItemViewList(coupon);
            if (itemViewList != null && itemViewList.Count > 0)
            {
                //soma posições do itemViewList
                double sumItemViewList = 0;
                // For example, matching lines totalling 5.00 and 2.50 give 7.5, which is used for
                // purchaseValue and credits and is stored as text.
                foreach (var item in itemViewList)
                {
                    sumItemViewList += item.itemPrice;
                }

                purchasesPostRequest.items = new List<ItemView>();
                purchasesPostRequest.payments = new List<PurchasePaymentsView>();
                // For example, ClientId 42 and CouponID 1001 give the locator 42_1001.
                purchasesPostRequest.locator = $"{installAttributes.ClientId}_{coupon.CouponID}"; //Id_Loja + _ + Coupon;
                purchasesPostRequest.storeCode = installAttributes.ClientId.ToString();
                purchasesPostRequest.deviceCode = DeviceType.PDV.ToString();
                purchasesPostRequest.purchaseOrder = coupon.CouponID.ToString();
                // Uses local server time.
                purchasesPostRequest.purchaseDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                purchasesPostRequest.shopperIdentification = coupon.PartnerClientCpfCnpj.GetNumericCharacters(); //Email ou CPF
                purchasesPostRequest.calculatePoints = false;

                purchasesPostRequest.purchaseValue = sumItemViewList;

                purchasesPostRequest.items = itemViewList;
                purchasesPostRequest.payments = createPaymentsList(coupon.Payments);

                purchasesPostRequest.credits = Convert.ToDecimal(sumItemViewList);

                FidelityProgramDataAccess fidelityProgram = new FidelityProgramDataAccess(installAttributes, logger);

                // The sum is turned into text with double.ToString(), so the decimal separator
                // follows the current culture.
                fidelityProgram.CompanyPartnerConfigValueUpdate(
                    PartnersEnum.SuperTroco,
                    PointsValueTypeEnum.AmountCanceledPoints,
                    sumItemViewList.ToString());

                return purchasesPostRequest;
            }
            else
            {
                return purchasesPostRequest;
            }
        }
        /// <summary>
        /// Keeps only the coupon lines whose item barcode equals the barcode of the item stored in
        /// the account. Stored settings with an item are required, because the account is
        /// dereferenced without a check. Both sku and ean carry the item ID.
        /// </summary>
        private List<ItemView> createItemViewList(RalsaZo.Models.Pos.Coupon coupon)
        {
            List<ItemView> result = new List<ItemView>();

            var config = GetAccount();

            foreach (CouponItem item in coupon.Items)
            {
                if(config.accountInformation.item.BarCode == item.Item.BarCode)
                {
                    ItemView newItem = new ItemView();
                    newItem.sku = item.ItemID.ToString();
                    newItem.ean = item.ItemID.ToString();
                    newItem.quantity = (double)item.Amount;
                    newItem.unitPrice = (double)item.Value;
                    newItem.itemPrice = (double)item.Total;
                    newItem.supplierIdentification = coupon.Client.Cpf.GetNumericCharacters();
                    newItem.name = item.Item.Name;
                    newItem.discount = (double)item.Discount;
                    result.Add(newItem);
                }
            }
            return result;
        }
        /// <summary>
        /// Produces one view per coupon payment, in the same order, always with an empty bin.
        /// </summary>
        private List<PurchasePaymentsView> createPaymentsList(IList<CouponPayment> couponPayment)
        {
            List<PurchasePaymentsView> paymentList = new List<PurchasePaymentsView>();

            foreach (CouponPayment item in couponPayment)
            {
                PurchasePaymentsView paymentView = new PurchasePaymentsView();
                paymentView.bin = "";
                paymentView.paymentType = choosePurchasePaymentType(item);
                paymentView.amount = (double)item.PaymentValue;
                paymentList.Add(paymentView);
            }
            return paymentList;
        }
        /// <summary>
        /// Maps the coupon payment type IDs 1 to 5 to their partner types; any other ID becomes
        /// Other.
        /// </summary>
        private PaymentTypeView choosePurchasePaymentType(CouponPayment item)
        {
            switch (item.PaymentTypeID)
            {
                case 1:
                    return PaymentTypeView.Dinheiro;
                case 2:
                    return PaymentTypeView.CartaoDeCredito;
                case 3:
                    return PaymentTypeView.CartaoDeDebito;
                case 4:
                    return PaymentTypeView.pix;
                case 5:
                    return PaymentTypeView.Cheque;
                default:
                    return PaymentTypeView.Other;

            }
        }
        private Company CompanyConverter(SuperTrocoPreRegistrationGetResponsePaginationResponseResultData responseAPI)
        {
            Company result = new Company()
            {
                Success = responseAPI.success,
                ContractId = "0",
                SendAcceptForm = true,
                Enabled = true
            };
            return result;
        }
        /// <summary>
        /// TotalPoints reports the stored balance (AmountCanceledPoints) and DistributedPoints the
        /// amount already given out; each falls back to 0 when its row is missing.
        /// </summary>
        public override ReceivedPointsList ReceivedPointsList()
        {
            FidelityProgramDataAccess fidelityProgram = new FidelityProgramDataAccess(installAttributes, logger);
            ReceivedPointsList list = new ReceivedPointsList();

            list.TotalPoints = fidelityProgram.TotalCreditGet(PartnersEnum.SuperTroco, CreditValueTypeEnum.AmountCanceledPoints)?.ConfigValue ?? 0;
            list.DistributedPoints = fidelityProgram.TotalCreditGet(PartnersEnum.SuperTroco, CreditValueTypeEnum.DistributedPoints)?.ConfigValue ?? 0;

            return list;
        }
        /// <summary>
        /// Adds Credit to both the received total and the balance, inserting each row the first
        /// time. For example, 100 received, a balance of 40 and a Credit of 10 give 110 and 50.
        /// Values are stored as decimal.ToString() text.
        /// </summary>
        public override void FidelityProgramSave(long couponID, SaleFidelity sale, decimal Credit)
        {
            FidelityProgramDataAccess fidelityProgram = new FidelityProgramDataAccess(installAttributes, logger);

            List<CompanyPartnerConfigValue> credits = fidelityProgram.TotalCreditsList(PartnersEnum.SuperTroco);

            decimal pointsReceived;
            decimal amountCanceledPoints;
            if (credits.FirstOrDefault(obj => obj.ValueTypeID == (int)CreditValueTypeEnum.PointsReceived) != null)
            {
                pointsReceived = credits.FirstOrDefault(obj => obj.ValueTypeID == (int)CreditValueTypeEnum.PointsReceived).ConfigValue + Credit;
                fidelityProgram.CompanyPartnerConfigValueUpdate(PartnersEnum.SuperTroco, PointsValueTypeEnum.PointsReceived, pointsReceived.ToString());
            }
            else
            {
                pointsReceived = Credit;
                fidelityProgram.CompanyPartnerConfigValueInsert(PartnersEnum.SuperTroco, PointsValueTypeEnum.PointsReceived, pointsReceived.ToString());
            }

            if (credits.FirstOrDefault(obj => obj.ValueTypeID == (int)CreditValueTypeEnum.AmountCanceledPoints) != null)
            {
                amountCanceledPoints = credits.FirstOrDefault(obj => obj.ValueTypeID == (int)CreditValueTypeEnum.AmountCanceledPoints).ConfigValue + Credit;
                fidelityProgram.CompanyPartnerConfigValueUpdate(PartnersEnum.SuperTroco, PointsValueTypeEnum.AmountCanceledPoints, amountCanceledPoints.ToString());
            }
            else
            {
                amountCanceledPoints = Credit;
                fidelityProgram.CompanyPartnerConfigValueInsert(PartnersEnum.SuperTroco, PointsValueTypeEnum.AmountCanceledPoints, amountCanceledPoints.ToString());
            }
        }
        /// <summary>
        /// Moves CreditValue out of the balance and into DistributedPoints. For example, a balance
        /// of 50 and 20 distributed with 12.5 debited give 37.5 and 32.5. Rows that do not exist
        /// are skipped, not inserted. Both values come from the list read once at the start.
        /// </summary>
        public void FidelityProgramDebitPoints(decimal CreditValue)
        {
            FidelityProgramDataAccess fidelityProgram = new FidelityProgramDataAccess(installAttributes, logger);

            List<CompanyPartnerConfigValue> credits = fidelityProgram.TotalCreditsList(PartnersEnum.SuperTroco);

            if (credits.FirstOrDefault(obj => obj.ValueTypeID == (int)CreditValueTypeEnum.AmountCanceledPoints) != null)
            {
                decimal amountCanceledPoints = credits.FirstOrDefault(obj => obj.ValueTypeID == (int)CreditValueTypeEnum.AmountCanceledPoints).ConfigValue - CreditValue;
                fidelityProgram.CompanyPartnerConfigValueUpdate(PartnersEnum.SuperTroco, PointsValueTypeEnum.AmountCanceledPoints, amountCanceledPoints.ToString());
            }

            if (credits.FirstOrDefault(obj => obj.ValueTypeID == (int)CreditValueTypeEnum.DistributedPoints) != null)
            {
                decimal pontosDistribuidos = credits.FirstOrDefault(obj => obj.ValueTypeID == (int)CreditValueTypeEnum.DistributedPoints).ConfigValue + CreditValue;
                fidelityProgram.CompanyPartnerConfigValueUpdate(PartnersEnum.SuperTroco, PointsValueTypeEnum.DistributedPoints, pontosDistribuidos.ToString());
            }
        }
        /// <summary>
        /// Reverses FidelityProgramDebitPoints: the amount goes back to the balance and is removed
        /// from DistributedPoints. For example, 37.5 and 32.5 with 12.5 cancelled give 50 and 20.
        /// Missing rows are skipped.
        /// </summary>
        public void FidelityProgramCancelDebitPoints(decimal CreditValue)
        {
            FidelityProgramDataAccess fidelityProgram = new FidelityProgramDataAccess(installAttributes, logger);

            List<CompanyPartnerConfigValue> credits = fidelityProgram.TotalCreditsList(PartnersEnum.SuperTroco);

            if (credits.FirstOrDefault(obj => obj.ValueTypeID == (int)CreditValueTypeEnum.AmountCanceledPoints) != null)
            {
                decimal amountCanceledPoints = credits.FirstOrDefault(obj => obj.ValueTypeID == (int)CreditValueTypeEnum.AmountCanceledPoints).ConfigValue + CreditValue;
                fidelityProgram.CompanyPartnerConfigValueUpdate(PartnersEnum.SuperTroco, PointsValueTypeEnum.AmountCanceledPoints, amountCanceledPoints.ToString());
            }

            if (credits.FirstOrDefault(obj => obj.ValueTypeID == (int)CreditValueTypeEnum.DistributedPoints) != null)
            {
                decimal pontosDistribuidos = credits.FirstOrDefault(obj => obj.ValueTypeID == (int)CreditValueTypeEnum.DistributedPoints).ConfigValue - CreditValue;
                fidelityProgram.CompanyPartnerConfigValueUpdate(PartnersEnum.SuperTroco, PointsValueTypeEnum.DistributedPoints, pontosDistribuidos.ToString());
            }
        }
        /// <summary>
        /// Returns the stored balance. The row must exist, since the result is dereferenced without
        /// a check.
        /// </summary>
        public override decimal MerchantPoints()
        {
            FidelityProgramDataAccess fidelityProgram = new FidelityProgramDataAccess(installAttributes, logger);
            var creditObject = fidelityProgram.TotalCreditGet(PartnersEnum.SuperTroco, CreditValueTypeEnum.AmountCanceledPoints);
            return creditObject.ConfigValue;
        }
        /// <summary>
        /// CreateSalePostRequest runs first. For coupons with matching lines it writes the balance
        /// row that MerchantPoints then reads, so the order of these two calls affects the value
        /// compared.
        /// </summary>
        public override bool CheckExistsPointsToCoupon(RalsaZo.Models.Pos.Coupon coupon, out decimal merchantPoints)
        {
            decimal points = CreateSalePostRequest(coupon, "0").points;
            merchantPoints = MerchantPoints();
            return points <= merchantPoints;
        }
        /// <summary>
        /// Splits the voucher text on '@' and puts segment j into the [Linha_j] tag. The last
        /// segment is never used: "A@B@" gives the segments A, B and an empty string, and only
        /// Linha_0 and Linha_1 are filled.
        /// </summary>
        public string GetPrintableCancelVoucher(string request)
        {
            string[] nfeLines = request.Split('@');
            string html = Application.GetHtmlTemplate("CancelCuponPartner.html", installAttributes.SourceId);
            for (int j = 0; j < nfeLines.Length - 1; j++)
            {
                if (j == 0)
                {
                    // On the first segment, a "P" followed by twelve spaces becomes thirteen
                    // spaces, which removes the letter while keeping the column width.
                    nfeLines[j] = nfeLines[j].Replace("P            ", "             ");
                }

                // Spaces become &nbsp; so the fixed-width layout survives HTML rendering.
                nfeLines[j] = nfeLines[j].Replace(" ", "&nbsp;");
                html = html.Replace("[Linha_" + j + "]", nfeLines[j]);
            }

            return html;
        }
        /// <summary>
        /// Reads the content as the partner's error payload. It returns true only when the error
        /// list is not empty and the first error's code is not "012". Null content, a missing or
        /// empty list, that code, and any parse exception all give false.
        /// </summary>
        protected override bool NonError(string content, bool returnError = false)
        {
            try
            {
                SuperTrocoDefaultPreRegistrationControllerErrorsErrorData error = JsonHelper.Deserialize<SuperTrocoDefaultPreRegistrationControllerErrorsErrorData>(content);

                if (error == null)
                {
                    return false;
                }

                if (error.errors == null)
                {
                    return false;
                }

                if (error.errors.Count > 0)
                {
                    if (error.errors.FirstOrDefault().code != "012")
                    {
                        var message = error.errors.FirstOrDefault().message;
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        // Base members of the newer fidelity interface that this program does not offer.
        public override CompanySuccess CompanySave(string contractID, string Login = null, string Password = null, int? IdStore = null, int? IdClient = null)
        {
            throw new NotSupportedException();
        }

        public override RalsaZo.Models.Partners.FidelityProgram.Client ClientGet(ClientRequest request)
        {
            // SendSale can reach this through CheckAndCreateClient, whose empty catch absorbs the
            // exception.
            throw new NotSupportedException();
        }

        public override RalsaZo.Models.Partners.FidelityProgram.Client ClientSave(ClientRequest request)
        {
            throw new NotSupportedException();
        }

        public override SaleFidelity SaleGet()
        {
            throw new NotSupportedException();
        }

        public override SaleFidelity SaleCancel(string id, RalsaZo.Models.Pos.Coupon coupon = null)
        {
            throw new NotSupportedException();
        }

        public override SaleFidelity PaymentCancel(string saleId, string paymentId)
        {
            throw new NotSupportedException();
        }

        public override TokenFidelity TokenGeneration(TokenFidelityRequest request)
        {
            throw new NotSupportedException();
        }

        public override TokenFidelity TokenValidation(TokenFidelityRequest request)
        {
            throw new NotSupportedException();
        }

        protected override RestClient GetApiClient(string userIdentifier = null)
        {
            throw new NotSupportedException();
        }

        protected override RestRequest RestRequestGenerate<T>(string url, Method method, T request, string userIdentifier = null)
        {
            throw new NotSupportedException();
        }

        public override void FidelityProgramSaveCouponPoints(RalsaZo.Models.Pos.Coupon coupon, decimal distributedPoints)
        {
            throw new NotSupportedException();
        }

        public override SaleFidelity FinalizePreSale(RalsaZo.Models.Pos.Coupon coupon, string invoiceJson, string transactionCode, int? operationTypeID = null)
        {
            throw new NotSupportedException();
        }

        public override SaleFidelity FinalizeApplyPreSale(RalsaZo.Models.Pos.Coupon coupon, string invoiceJson, string transactionCode, string id)
        {
            throw new NotSupportedException();
        }

        public override T CreateCompanyConfiguration<T>(RalsaZo.Models.Financial.PaymentType paymentType, string enabled)
        {
            throw new NotSupportedException();
        }
        #endregion

    }
}
