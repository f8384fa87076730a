/*
 * Connects the ERP to a family of delivery partners that share one order API, with one instance
 * per partner. The constructor picks that partner's base and token URLs and its account from the
 * stored lists, and AccountLoad fills those lists from saved company partner config. Auth gets a
 * client-credentials token that GetApiClient adds to each request. ConfigSaveOnly writes the whole
 * account list back, so the token, pause state and geocode date are kept. OpenDeliveryCompanyGet
 * turns company data and the local menu into the partner's company model, which CompanyUpdate and
 * MenuUpdate send section by section to one update endpoint. Orders come in through OrderEventList
 * polling and GetDeliveryAppsOrder mapping, and the Order* overrides post status changes back.
 */
using KellermanSoftware.CompareNetObjects;
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Location;
using RalsaZo.DataAccess.Partners;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Location;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.DeliveryApps;
using RalsaZo.Models.Partners.DeliveryApps.OpenDelivery;
using RalsaZo.Utils;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Method = RestSharp.Method;

namespace RalsaZo.Business.Partners.DeliveryApps
{
    using CompanyConfiguration = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration;
    using CompanyAddress = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress;
    using Image = RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.Image;
    /// <summary>
    /// The base class receives PartnersEnum.OpenDelivery, while the specific partner passed in is
    /// kept in partnerEnum. That partner picks the URLs and is used for catalog ids, prices and
    /// status conversion.
    /// </summary>
    public class OpenDeliveryBusiness : DeliveryAppsIntegrationBusiness
    {
        /// <summary>
        /// The specific partner given to the constructor. Guids in ServiceCreate and MenuGet,
        /// prices and event status conversion read it, while account lookups and some Guids compare
        /// against _account.Partner instead.
        /// </summary>
        protected PartnersEnum partnerEnum;

        /// <summary>
        /// Accounts for every partner of this family, kept together as one JSON list.
        /// ConfigSaveOnly serializes the whole list, so saving one partner also rewrites the
        /// entries of the others.
        /// </summary>
        protected List<DeliveryAppsPartnerAccount> _accountList;

        /// <summary>
        /// Per-partner URL settings loaded from stored config. The constructor reads it only for
        /// partners that have no fixed case in its switch.
        /// </summary>
        protected List<DeliveryAppsOpenDeliveryConfig> _configList;

        /// <summary>
        /// Base URL, token URL and token path used by GetApiClient and Auth. For a partner outside
        /// the switch it stays null when the stored list has no entry for it, and GetApiClient then
        /// throws on its first read.
        /// </summary>
        protected DeliveryAppsOpenDeliveryConfig _config;

        /// <summary>
        /// These static settings are read once, when the type is initialized, and are not read
        /// again by later instances.
        /// </summary>
        private static string _pedeProntoApiUrl = RalsaZo.Library.Configuration.GetString("DeliveryApp:PedePronto:ApiUrl");

        private static string _deliveryLabApiUrl = RalsaZo.Library.Configuration.GetString("DeliveryApp:DeliveryLab:ApiUrl");

        /// <summary>
        /// Token endpoints can differ from the API base URL. The first partner case below uses its
        /// API URL for both.
        /// </summary>
        private static string _deliveryLabApiAuthorizationUrl = RalsaZo.Library.Configuration.GetString("DeliveryApp:DeliveryLab:ApiAuthorizationUrl");

        private static string _appJustoApiUrl = RalsaZo.Library.Configuration.GetString("DeliveryApp:AppJusto:ApiUrl");

        private static string _appJustoApiAuthorizationUrl = RalsaZo.Library.Configuration.GetString("DeliveryApp:AppJusto:ApiAuthorizationUrl");

        /// <summary>
        /// A null partner throws before any field is set, so every instance has a concrete partner
        /// in partnerEnum.
        /// </summary>
        public OpenDeliveryBusiness(InstallAttributes installAttributes, ILogger logger, PartnersEnum? partnerOpenDelivery) : base(installAttributes, logger, PartnersEnum.OpenDelivery)
        {
            if (partnerOpenDelivery == null)
            {
                throw new ArgumentNullException("Partner do OpenDelivery não pode chegar null");
            }
            partnerEnum = partnerOpenDelivery.Value;
            // Lists still null at this point are replaced with empty ones, so the FirstOrDefault
            // lookup below returns null instead of throwing.
            if (_accountList == null)
            {
                _accountList = new List<DeliveryAppsPartnerAccount>();
            }
            if (_configList == null)
            {
                _configList = new List<DeliveryAppsOpenDeliveryConfig>();
            }
            // A found account is the same object held in _accountList. Changes made through
            // _account are therefore already in the list that ConfigSaveOnly serializes.
            _account = _accountList.FirstOrDefault(x => x.Partner == partnerEnum);
            // Three partners get fixed settings built here from the static URLs. Any other partner
            // replaces this new object with its entry from the stored config list.
            _config = new DeliveryAppsOpenDeliveryConfig();
            switch (partnerEnum)
            {
                case PartnersEnum.OpenDeliveryPedePronto:
                    _config.Partner = partnerEnum;
                    _config.Url = _pedeProntoApiUrl;
                    _config.UrlAuthorization = _pedeProntoApiUrl;
                    // AuthorizationParam is the resource path that Auth posts the credentials to.
                    _config.AuthorizationParam = "v1/oauth/token";
                    break;
                case PartnersEnum.OpenDeliveryDeliveryLab:
                    _config.Partner = partnerEnum;
                    _config.Url = _deliveryLabApiUrl;
                    _config.UrlAuthorization = _deliveryLabApiAuthorizationUrl;
                    _config.AuthorizationParam = "v1/oauth/token";
                    break;
                case PartnersEnum.OpenDeliveryAppJusto:
                    _config.Partner = partnerEnum;
                    _config.Url = _appJustoApiUrl;
                    _config.UrlAuthorization = _appJustoApiAuthorizationUrl;
                    // This partner's token path has no v1 prefix, unlike the other two cases.
                    _config.AuthorizationParam = "oauth/token";
                    break;
                default:
                    // This yields null when the stored config list has no entry for this partner.
                    _config = _configList.FirstOrDefault(x => x.Partner == partnerEnum);
                    break;
            }
            // A partner with no stored account gets a blank one tagged with the partner.
            // ConfigSaveOnly adds it to the list on its first save.
            if (_account == null)
            {
                _account = new DeliveryAppsPartnerAccount();
                _account.Partner = partnerEnum;
            }
        }



        /// <summary>
        /// Returns the cached account. The create flag is not read.
        /// </summary>
        public override DeliveryAppsPartnerAccount AccountGet(bool create = false)
        {
            return _account;
        }

        /// <summary>
        /// With create set, the inherited PaymentTypeLoad runs first. In both cases the same list
        /// instance is returned.
        /// </summary>
        public override List<DeliveryAppsPartnerAccount> AccountListGet(bool create = false)
        {
            if (!create)
            {
                return _accountList;
            }
            PaymentTypeLoad();
            return _accountList;
        }

        public override List<DeliveryAppsOpenDeliveryConfig> ConfigGet()
        {
            return _configList;
        }

        /// <summary>
        /// Reads the shared OpenDelivery record first, where accounts and per-partner settings are
        /// stored together. The partner's own record is read only when one of the two lists is
        /// still null, and any non-empty JSON found there replaces what the shared record gave.
        /// </summary>
        protected override void AccountLoad(PartnersEnum partner)
        {
            CompanyPartnerConfig companyPartnerConfig = partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.OpenDelivery);
            if (companyPartnerConfig != null && !string.IsNullOrEmpty(companyPartnerConfig.ConfigJson))
            {
                _accountList = JsonHelper.Deserialize<List<DeliveryAppsPartnerAccount>>(companyPartnerConfig.ConfigJson);
            }
            if (companyPartnerConfig != null && companyPartnerConfig.PartnerConfig != null && !string.IsNullOrEmpty(companyPartnerConfig.PartnerConfig.ConfigJson))
            {
                _configList = JsonHelper.Deserialize<List<DeliveryAppsOpenDeliveryConfig>>(companyPartnerConfig.PartnerConfig.ConfigJson);
            }
            // When the shared record supplied both lists, the partner-specific lookup is skipped
            // and _account is not touched.
            if (_accountList != null && _configList != null)
            {
                return;
            }
            companyPartnerConfig = partnersBusiness.CompanyPartnerConfigGet(partner);
            if (companyPartnerConfig != null && !string.IsNullOrEmpty(companyPartnerConfig.ConfigJson))
            {
                _accountList = JsonHelper.Deserialize<List<DeliveryAppsPartnerAccount>>(companyPartnerConfig.ConfigJson);
            }
            if (companyPartnerConfig != null && companyPartnerConfig.PartnerConfig != null && !string.IsNullOrEmpty(companyPartnerConfig.PartnerConfig.ConfigJson))
            {
                _configList = JsonHelper.Deserialize<List<DeliveryAppsOpenDeliveryConfig>>(companyPartnerConfig.PartnerConfig.ConfigJson);
            }
            // When neither record held anything, the lists stay null and _account is left as it
            // is.
            if (_accountList == null && _configList == null)
            {
                return;
            }
            // Otherwise the current account is tagged with the partner passed in.
            _account.Partner = partner;
        }

        /// <summary>
        /// Adds _account to the list only when no entry for its partner exists. It then stores the
        /// whole list as JSON under the shared PartnersEnum.OpenDelivery key, which is the record
        /// AccountLoad reads first.
        /// </summary>
        protected override void ConfigSaveOnly()
        {
            if (_accountList.FirstOrDefault((DeliveryAppsPartnerAccount x) => x.Partner == _account.Partner) == null)
            {
                _accountList.Add(_account);
            }
            new PartnersBusiness(installAttributes, logger).CompanyPartnerConfigSave(PartnersEnum.OpenDelivery, JsonHelper.Serialize(_accountList, true), null, true);
        }

        protected override string _logMessage { get { return "Integração OpenDelivery API"; } }

        /// <summary>
        /// The incoming account is not read. The cached account is returned unchanged, and tokens
        /// come from Auth instead.
        /// </summary>
        public override DeliveryAppsPartnerAccount UserCodeAuthentication(DeliveryAppsPartnerAccount deliveryAppsPartnerAccount)
        {
            return _account;
        }

        public override DeliveryAppsMerchant MerchantDetail()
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

        /// <summary>
        /// Rejects an account that is neither active nor has a username before making any request.
        /// A new token is requested only when the stored one has expired or forced is true.
        /// </summary>
        public override void Auth(string code = null, bool forced = false)
        {
            if (!_account.IsActive && string.IsNullOrEmpty(_account.Username))
            {
                throw new Exception("Dados de autenticação inválidos");
            }
            // A token that is still valid returns here without a request, unless forced is set.
            if (!_account.IsTokenExpired && !forced)
            {
                return;
            }
            // The token request is form-encoded, with the account's Username and Password sent as
            // client id and secret under the client_credentials grant.
            Dictionary<string, string> headers = new Dictionary<string, string> { 
            { "Content-Type", "application/x-www-form-urlencoded" }
        };
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("grant_type", "client_credentials");
            dictionary.Add("client_id", _account.Username);
            dictionary.Add("client_secret", _account.Password);
            // The form dictionary is sent as the body, and a failure is reported with the
            // ERROR_AUTH message.
            Auth response = GetResponseAPI<Auth, string>(_config.AuthorizationParam, Method.Post, null, ERROR_AUTH, headers, dictionary, true);
            // Expiry is based on local time. For example, expires_in of 3600 sets ExpiredToken one
            // hour after now.
            _account.ExpiredToken = DateTime.Now.AddSeconds(response.expires_in);
            // The token is stored with its type prefix, for example "bearer abc". GetApiClient and
            // OrderEventList later turn a lowercase "bearer" into "Bearer".
            _account.Token = response.token_type + " " + response.access_token;
            // A successful token marks the account active. MerchantStatus, OrderEventList and the
            // catalog status fields read this flag.
            _account.IsActive = true;
            // Persists the token and its expiry in the shared account list that AccountLoad reads
            // back.
            ConfigSaveOnly();
        }

        public void MerchantHealthCheck()
        {
            GetResponseAPI<bool, string>("URL", Method.Get, null, ERROR_MERCHANT_STATUS);
        }

        /// <summary>
        /// Reports the open state without contacting the partner. A stored Merchant's IsOpen wins,
        /// and IsActive is used only when there is no Merchant. When Merchant exists, that same
        /// object is updated in place, including DateUpdated.
        /// </summary>
        public override DeliveryAppsMerchant MerchantStatus()
        {
            DeliveryAppsMerchant merchant = _account.Merchant ?? new DeliveryAppsMerchant();
            merchant.IsOpen = _account.Merchant?.IsOpen ?? _account.IsActive;
            merchant.PartnerID = _account.Partner;
            merchant.DateUpdated = installAttributes.GetNow();
            return merchant;
        }

        public override DeliveryAppsMerchant MerchantInterrupt()
        {
            // A missing Merchant object is created first. The pause is saved locally only and sent to
            // no API. It affects polling through IsOpen.
            _account.Merchant = _account.Merchant ?? new DeliveryAppsMerchant();
            _account.Merchant.IsOpen = false;
            _account.Merchant.Title = "Em pausa indefinida";
            _account.Merchant.SubTitle = "remova a pausa clicando em 'cessar'";
            ConfigSaveOnly();
            // The returned status is the stored Merchant itself, now stamped by MerchantStatus.
            return MerchantStatus();
        }

        /// <summary>
        /// Reopening is saved locally only. OrderEventList starts polling again because IsOpen is
        /// now true.
        /// </summary>
        public override DeliveryAppsMerchant MerchantRemoveInterrupt()
        {
            _account.Merchant = _account.Merchant ?? new DeliveryAppsMerchant();
            _account.Merchant.IsOpen = true;
            _account.Merchant.Title = "Operando normalmente";
            _account.Merchant.SubTitle = "para interromper a atividade click em 'interromper'";
            ConfigSaveOnly();
            return MerchantStatus();
        }

        /// <summary>
        /// The order of steps matters. BasicInfoGet may geocode and write coordinates into
        /// companyAddress before ServiceCreate parses them. Availabilities must exist before
        /// categories and item offers copy their ids. Menus must exist before CategoryCreate
        /// replaces their category lists.
        /// </summary>
        public override RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.Company OpenDeliveryCompanyGet()
        {
            // The configuration fetched with id 1 supplies the CNPJ, names, email and phone
            // numbers used in the basic info.
            CompanyConfiguration companyConfiguration = new CompanyConfigurationBusiness(installAttributes, logger).Get(1);
            CompanyAddress companyAddress = new CompanyAddressBusiness(installAttributes, logger).Get(null, true, false, false);
            List<DeliveryAppsCategory> list = new DeliveryAppsBusiness(installAttributes, logger).MenuGet();
            // Keeps only categories that have at least one item with partner data for this
            // partner.
            list = this.PrepareMenuPartner(list);
            RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.Company company = new RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.Company();
            company.lastUpdate = DateTime.Now;
            company.TTL = 500;
            // The company id is the GetNumericCharacters form of the CNPJ, a hyphen, and the
            // merchant Guid. OrderEventList sends that same Guid as x-polling-merchants.
            company.id = $"{Text.GetNumericCharacters(companyConfiguration.Cnpj)}-{GeneratorAccountGuid(_account.Partner, ServiceType.Merchant).ToString()}";
            company.status = ((!_account.IsActive) ? "UNAVAILABLE" : "AVAILABLE");
            // Runs before ServiceCreate because it may replace companyAddress.Latitude and
            // Longitute with geocoded values that ServiceCreate then parses.
            company.basicInfo = this.BasicInfoGet(companyConfiguration, companyAddress);
            company.services = this.ServiceCreate(company, companyAddress);
            // Built before CategoryCreate and ItemOfferCreate, which copy every id found in
            // company.availabilities.
            company.availabilities = this.AvailabilityCreate();
            // The menu first lists every category of the filtered list. CategoryCreate then
            // overwrites that list with its own.
            company.menus = this.MenuGet(list);
            company.items = this.ItemCreate(list);
            company.categories = this.CategoryCreate(list, company);
            company.itemOffers = this.ItemOfferCreate(list, company);
            company.optionGroups = this.OptionGroupCreate(list);
            // Saves the address back, keeping any coordinates that BasicInfoGet geocoded.
            new CompanyAddressBusiness(installAttributes, logger).Save(companyAddress);
            // Saves the account, keeping LastModifiedAddressDate, so the next build skips
            // geocoding while the address is unchanged and both coordinates are non-zero.
            ConfigSaveOnly();
            return company;
        }


        /// <summary>
        /// Maps company data into the partner's basic info block. As a side effect it may update
        /// companyAddress's coordinates and _account.LastModifiedAddressDate, and the caller saves
        /// both.
        /// </summary>
        protected BasicInfo BasicInfoGet(CompanyConfiguration companyConfiguration, CompanyAddress companyAddress)
        {
            BasicInfo basicInfo = new BasicInfo();
            basicInfo.name = companyConfiguration.AlternativeName;
            basicInfo.document = Text.GetNumericCharacters(companyConfiguration.Cnpj);
            basicInfo.corporateName = companyConfiguration.OfficialName;
            basicInfo.description = _account.MerchantDescription;
            basicInfo.averageTicket = null;
            basicInfo.averagePreparationTime = _account.AveragePreparationTime;
            MinorderValue minorderValue = new MinorderValue();
            // The minimum order value is fixed at 10 BRL, whatever the merchant.
            minorderValue.value = 10m;
            minorderValue.currency = "BRL";
            basicInfo.minOrderValue = minorderValue;
            basicInfo.merchantType = "RESTAURANT";
            // Only active merchant categories are sent, by their English name. A null category
            // list stays null.
            basicInfo.merchantCategories = _account.MerchantCategories?.Where((DeliveryAppsMerchantCategory x) => x.Active).Select((DeliveryAppsMerchantCategory x) => x.English)?.ToList();
            Address address = new Address();
            address.country = "BR";
            // The state is sent with a country prefix, for example "SP" becomes "BR-SP".
            address.state = $"BR-{companyAddress.StateUF}";
            address.city = companyAddress.City;
            address.district = companyAddress.Quarter;
            address.street = companyAddress.StreetName;
            address.number = companyAddress.StreetNumber;
            address.postalCode = companyAddress.ZipCode;
            address.complement = (companyAddress.AddressComplement ?? "");
            // Stored coordinates are parsed with the current culture. Text that fails to parse
            // leaves the field at the model's default.
            if (float.TryParse(companyAddress.Latitude, out var result))
            {
                address.latitude = result;
            }
            if (float.TryParse(companyAddress.Longitute, out result))
            {
                address.longitude = result;
            }
            try
            {
                // Geocodes when either coordinate is 0, or when the address ControlDate (in ticks)
                // is later than the ticks of the last geocoded date. A null
                // LastModifiedAddressDate counts as 0, so any positive ControlDate triggers a
                // lookup on the first build. For example, ControlDate 500 ticks past the stored
                // date forces a new lookup.
                if (address.latitude == 0f || address.longitude == 0f || companyAddress.ControlDate > (_account.LastModifiedAddressDate?.Ticks ?? 0))
                {
                    LocationBusiness locationBusiness = new LocationBusiness(installAttributes, logger);
                    ZipcodeAddressInfo zipcodeAddressInfo = locationBusiness.LatLongGet(companyAddress.StreetName, companyAddress.StreetNumber, companyAddress.Quarter, companyAddress.City, companyAddress.StateUF);
                    address.latitude = zipcodeAddressInfo.Latitude;
                    address.longitude = zipcodeAddressInfo.Longitude;
                    // Writing the result back into companyAddress lets ServiceCreate parse the
                    // same values and lets OpenDeliveryCompanyGet save them.
                    companyAddress.Latitude = zipcodeAddressInfo.Latitude.ToString();
                    companyAddress.Longitute = zipcodeAddressInfo.Longitude.ToString();
                    // Stores the address's own ControlDate, so the tick comparison above stays
                    // false until the address changes again.
                    _account.LastModifiedAddressDate = new DateTime(companyAddress.ControlDate);
                }
            }
            catch
            {
                // A failed lookup sends zero coordinates instead of stopping the company build.
                // companyAddress and the account date are left unchanged, so the next build tries
                // the lookup again.
                address.latitude = 0f;
                address.longitude = 0f;
            }
            basicInfo.address = address;
            basicInfo.contactEmails = new List<string>();
            basicInfo.contactEmails.Add(companyConfiguration.Email);
            basicInfo.contactPhones = new ContactPhones();
            basicInfo.contactPhones.commercialNumber = Text.GetNumericCharacters(companyConfiguration.Phone);
            basicInfo.contactPhones.whatsappNumber = Text.GetNumericCharacters(companyConfiguration.Whatsapp);
            LogoImage logoImage = new LogoImage();
            // The timestamp query parameter changes the logo URL on each build, in the form "?dt="
            // followed by yyyyMMdd-HHmmss local time.
            string text = DateTime.Now.ToString("yyyyMMdd-HHmmss");
            logoImage.URL = $"https://files-cdn.example/files/{installAttributes.ClientId}/profile/logo.png?dt={text}";
            basicInfo.logoImage = logoImage;
            basicInfo.bannerImage = new BannerImage();
            // The banner reuses the exact logo URL, timestamp included.
            basicInfo.bannerImage.URL = logoImage.URL;
            basicInfo.createdAt = null;
            return basicInfo;
        }

        /// <summary>
        /// Builds one delivery service. Its menuId is the same deterministic Guid that MenuGet uses
        /// for menu.id, which ties the service to the single menu.
        /// </summary>
        protected List<Service> ServiceCreate(RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.Company company, CompanyAddress companyAddress)
        {
            List<Service> list = new List<Service>();
            Service service = new Service();
            // Each id comes from a different ServiceType, so changing a ServiceType value changes
            // the id the partner receives.
            service.id = GeneratorAccountGuid(partnerEnum, ServiceType.Company).ToString();
            // The service is marked AVAILABLE or UNAVAILABLE from the account's IsActive flag, the
            // same rule used for company.status.
            service.status = ((!_account.IsActive) ? "UNAVAILABLE" : "AVAILABLE");
            service.serviceType = "DELIVERY";
            service.menuId = GeneratorAccountGuid(partnerEnum, ServiceType.Menu).ToString();
            service.serviceArea = new ServiceArea();
            service.serviceArea.id = GeneratorAccountGuid(partnerEnum, ServiceType.Service).ToString();
            service.serviceArea.geoRadius = new GeoRadius();
            // Reads coordinates after BasicInfoGet has run, so a fresh geocode is used. Empty
            // strings give 0, and non-empty text that doesn't parse throws. float.Parse uses the
            // current culture, matching the ToString that wrote the values.
            service.serviceArea.geoRadius.geoMidpointLatitude = ((!string.IsNullOrEmpty(companyAddress.Latitude)) ? float.Parse(companyAddress.Latitude) : 0f);
            service.serviceArea.geoRadius.geoMidpointLongitude = ((!string.IsNullOrEmpty(companyAddress.Longitute)) ? float.Parse(companyAddress.Longitute) : 0f);
            service.serviceArea.geoRadius.radius = new List<Radius>();
            Radius radius = new Radius();
            radius.size = 10000;
            service.serviceArea.geoRadius.radius.Add(radius);
            service.serviceHours = new ServiceHours();
            service.serviceHours.weekHours = new List<WeekHour>();
            service.serviceHours.holidayHours = new List<HoliDayHour>();
            service.serviceHours.id = GeneratorAccountGuid(partnerEnum, ServiceType.HOUR).ToString();
            // Only active periods become week hours, one entry per period with a single day. With
            // no periods the list is empty.
            if (_account.TimePeriods != null)
            {
                _account.TimePeriods.Where((TimePeriods x) => x.Active).ToList().ForEach(delegate (TimePeriods period)
                {
                    WeekHour weekHour = new WeekHour();
                    weekHour.dayOfWeek = new List<string>();
                    weekHour.dayOfWeek.Add(period.DayOfWeek);
                    weekHour.timePeriods = new Timeperiods();
                    // Service hours are converted to UTC before formatting, and the literal "Z"
                    // labels the result as UTC. AvailabilityCreate converts the same periods the
                    // same way, so the two lists show the same clock times. For example, 18:00
                    // local at UTC-3 is sent here
                    // as "21:00:00.000Z".
                    weekHour.timePeriods.startTime = DateTime.ParseExact(period.StartTime, "yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.CurrentCulture).ToUniversalTime().ToString("HH:mm:ss.000Z");
                    weekHour.timePeriods.endTime = DateTime.ParseExact(period.EndTime, "yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.CurrentCulture).ToUniversalTime().ToString("HH:mm:ss.000Z");
                    service.serviceHours.weekHours.Add(weekHour);
                });
            }
            list.Add(service);
            return list;
        }

        /// <summary>
        /// Produces one menu whose id and externalCode are the same per-partner Guid. The
        /// categoryId list built here is replaced by CategoryCreate inside OpenDeliveryCompanyGet.
        /// </summary>
        protected virtual List<RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.Menu> MenuGet(List<DeliveryAppsCategory> deliveryAppscategories)
        {
            List<RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.Menu> list = new List<RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.Menu>();
            RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.Menu menu = new RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.Menu();
            menu.id = GeneratorAccountGuid(partnerEnum, ServiceType.Menu).ToString();
            menu.name = "Cardápio";
            menu.description = "Cardápio";
            menu.externalCode = GeneratorAccountGuid(partnerEnum, ServiceType.Menu).ToString();
            menu.disclaimer = "";
            menu.categoryId = new List<string>();
            foreach (DeliveryAppsCategory deliveryAppscategory in deliveryAppscategories)
            {
                // Category ids come from CategoryGuid with the client id, the same call
                // CategoryCreate uses, so the ids match.
                menu.categoryId.Add(deliveryAppscategory.CategoryGuid(installAttributes.ClientId).ToString());
            }
            list.Add(menu);
            return list;
        }

        /// <summary>
        /// Converts each category and, as a side effect, sets every menu's categoryId to the ids
        /// converted here, in the same order.
        /// </summary>
        protected List<Category> CategoryCreate(List<DeliveryAppsCategory> deliveryAppscategories, RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.Company company)
        {

            List<Category> list = new List<Category>();
            List<string> menuCategoryId = new List<string>();
            foreach (DeliveryAppsCategory deliveryAppscategory in deliveryAppscategories)
            {
                Category categoryOpenDelivery = new Category();
                categoryOpenDelivery.id = deliveryAppscategory.CategoryGuid(installAttributes.ClientId).ToString();
                categoryOpenDelivery.index = deliveryAppscategory.Sequence;
                categoryOpenDelivery.name = deliveryAppscategory.Name;
                // An empty description falls back to the name, as in ItemCreate and
                // OptionGroupCreate.
                categoryOpenDelivery.description = (!string.IsNullOrEmpty(deliveryAppscategory.Description) ? deliveryAppscategory.Description : deliveryAppscategory.Name);
                categoryOpenDelivery.externalCode = categoryOpenDelivery.id;
                categoryOpenDelivery.status = ((!deliveryAppscategory.IsActive) ? "UNAVAILABLE" : "AVAILABLE");
                categoryOpenDelivery.availabilityId = new List<string>();
                // Every category is linked to all availabilities, so all categories share the same
                // hours.
                company.availabilities.ForEach(delegate (Availability availability)
                {
                    categoryOpenDelivery.availabilityId.Add(availability.id);
                });
                categoryOpenDelivery.itemOfferId = new List<string>();
                // Links offers only for items whose partner data for this partner exists and is
                // active. ItemOfferCreate uses the same filter and the same ItemOfferGuid, so the
                // ids match. For example, an item with no entry for this partner (FindIndex
                // returns -1) is left out.
                deliveryAppscategory.Items.ForEach(delegate (DeliveryAppsItem item)
                {
                    int index = item.PartnersData.FindIndex((DeliveryAppsItemPartnerData itemPartner) => itemPartner.Partner == _account.Partner);
                    if (index != -1 && item.PartnersData[index].IsActive)
                    {
                        categoryOpenDelivery.itemOfferId.Add(item.ItemOfferGuid(installAttributes.ClientId).ToString());
                    }
                });
                menuCategoryId.Add(categoryOpenDelivery.id);
                list.Add(categoryOpenDelivery);
            }
            company.menus.ForEach(delegate (RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.Menu menu)
            {
                // Every menu receives the same list instance.
                menu.categoryId = menuCategoryId;
            });
            return list;
        }

        /// <summary>
        /// Emits one catalog item for each item active for this partner, then one more item for
        /// each eligible option in its groups. OptionGroupCreate sets each option's itemId to that
        /// option's Guid, so those option entries must appear here as items.
        /// </summary>
        protected List<Models.Partners.DeliveryApps.OpenDelivery.Item> ItemCreate(List<DeliveryAppsCategory> deliveryAppscategories)
        {
            List<Models.Partners.DeliveryApps.OpenDelivery.Item> openDeliveryItemList = new List<Models.Partners.DeliveryApps.OpenDelivery.Item>();
            foreach (DeliveryAppsCategory deliveryAppscategory in deliveryAppscategories)
            {
                deliveryAppscategory.Items.ForEach(delegate (DeliveryAppsItem item)
                {
                    // Items need an active partner data entry for this partner. A missing entry
                    // excludes the item.
                    int index = item.PartnersData.FindIndex((DeliveryAppsItemPartnerData itemPartner) => itemPartner.Partner == _account.Partner);
                    if (index != -1 && item.PartnersData[index].IsActive)
                    {
                        Models.Partners.DeliveryApps.OpenDelivery.Item openDeliveryItem = new Models.Partners.DeliveryApps.OpenDelivery.Item();
                        openDeliveryItem.id = item.ItemGuid(installAttributes.ClientId).ToString();
                        openDeliveryItem.name = item.Name;
                        openDeliveryItem.description = (!string.IsNullOrEmpty(item.Description) ? item.Description : item.Name);
                        openDeliveryItem.externalCode = openDeliveryItem.id;
                        if (item.ImageURL != null)
                        {
                            openDeliveryItem.image = new Image
                            {
                                URL = item.ImageURL
                            };
                        }
                        openDeliveryItem.unit = "un";
                        openDeliveryItemList.Add(openDeliveryItem);
                        // The parent item is already in the list before its options are added, so
                        // an item is always followed by its own options.
                        if (item.Groups != null)
                        {
                            item.Groups.ForEach(delegate (DeliveryAppsItemOptionGroup group)
                            {
                                if (group.Options != null)
                                {
                                    group.Options.ForEach(delegate (DeliveryAppsItemOption option)
                                    {
                                        if (group.Options != null && group.Options.Any())
                                        {
                                            int partnerDataIndex = option.PartnersData.FindIndex((DeliveryAppsItemOptionPartnerData itemPartner) => itemPartner.Partner == _account.Partner);
                                            // Options follow a different rule from items. An
                                            // option with no partner data for this partner (index
                                            // -1) is included, and only one with an inactive entry
                                            // is dropped.
                                            if (partnerDataIndex <= -1 || option.PartnersData[partnerDataIndex].IsActive)
                                            {
                                                // openDeliveryItem is reassigned for each option,
                                                // and the earlier reference is already stored in the
                                                // list.
                                                openDeliveryItem = new Models.Partners.DeliveryApps.OpenDelivery.Item();
                                                openDeliveryItem.id = option.OptionGuid(installAttributes.ClientId).ToString();
                                                openDeliveryItem.name = option.Name;
                                                openDeliveryItem.description = (!string.IsNullOrEmpty(option.Description) ? option.Description : option.Name);
                                                openDeliveryItem.externalCode = openDeliveryItem.id;
                                                if (option.ImageURL != null)
                                                {
                                                    openDeliveryItem.image = new Image
                                                    {
                                                        URL = option.ImageURL
                                                    };
                                                }
                                                openDeliveryItem.unit = "un";
                                                openDeliveryItemList.Add(openDeliveryItem);
                                            }
                                        }
                                    });
                                }
                            });
                        }
                    }
                });
            }
            return openDeliveryItemList;
        }

        /// <summary>
        /// Creates one offer per item that is active for this partner. Each offer links the item
        /// id, the price, every availability and the item's option groups.
        /// </summary>
        protected List<Models.Partners.DeliveryApps.OpenDelivery.Itemoffer> ItemOfferCreate(List<DeliveryAppsCategory> deliveryAppscategories, RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.Company company)
        {
            List<Models.Partners.DeliveryApps.OpenDelivery.Itemoffer> openDeliveryItemOfferList = new List<Models.Partners.DeliveryApps.OpenDelivery.Itemoffer>();
            foreach (DeliveryAppsCategory deliveryAppscategory in deliveryAppscategories)
            {
                deliveryAppscategory.Items.ForEach(delegate (DeliveryAppsItem item)
                {
                    int partnerDataIndex = item.PartnersData.FindIndex((DeliveryAppsItemPartnerData itemPartner) => itemPartner.Partner == _account.Partner);
                    if (partnerDataIndex != -1 && item.PartnersData[partnerDataIndex].IsActive)
                    {
                        Models.Partners.DeliveryApps.OpenDelivery.Itemoffer itemOffer = new Models.Partners.DeliveryApps.OpenDelivery.Itemoffer();
                        itemOffer.price = new Models.Partners.DeliveryApps.OpenDelivery.Price();
                        itemOffer.availabilityId = new List<string>();
                        itemOffer.optionGroupsId = new List<string>();
                        itemOffer.id = item.ItemOfferGuid(installAttributes.ClientId).ToString();
                        itemOffer.itemId = item.ItemGuid(installAttributes.ClientId).ToString();
                        itemOffer.index = 0;
                        // Value and original value fall back on each other. Value 0 with original
                        // 25 gives 25 and 25. Value 20 with original 25 gives 20 and 25. Value 20
                        // with original 0 gives 20 and 20.
                        itemOffer.price.value = (GetValue(item, partnerEnum) <= 0m) ? GetOriginalValue(item, partnerEnum) : GetValue(item, partnerEnum);
                        itemOffer.price.originalValue = ((GetOriginalValue(item, partnerEnum) <= 0m) ? GetValue(item, partnerEnum) : GetOriginalValue(item, partnerEnum));
                        itemOffer.price.currency = "BRL";
                        // Every offer lists all availability ids, as the categories do.
                        company.availabilities.ForEach(delegate (Availability availability)
                        {
                            itemOffer.availabilityId.Add(availability.id);
                        });
                        // Option group ids are added only when the item's groups hold at least one
                        // option in total. In that case every group of the item is listed, in
                        // group order.
                        if (item.Groups != null && item.Groups.Count > 0 && item.Groups.SelectMany((DeliveryAppsItemOptionGroup x) => x.Options ?? Enumerable.Empty<DeliveryAppsItemOption>()) != null && item.Groups.SelectMany((DeliveryAppsItemOptionGroup x) => x.Options ?? Enumerable.Empty<DeliveryAppsItemOption>()).ToList().Count > 0)
                        {
                            item.Groups.ForEach(delegate (DeliveryAppsItemOptionGroup group)
                            {
                                itemOffer.optionGroupsId.Add(group.OptionGroupGuid(installAttributes.ClientId).ToString());
                            });
                        }
                        openDeliveryItemOfferList.Add(itemOffer);
                    }
                });
            }
            return openDeliveryItemOfferList;
        }

        /// <summary>
        /// Emits one option group per group that has options, with each eligible option priced the
        /// way ItemOfferCreate prices items. Items are not filtered by their own partner data here,
        /// so every item in the passed categories contributes its groups.
        /// </summary>
        protected List<RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.OptionGroup> OptionGroupCreate(List<DeliveryAppsCategory> deliveryAppscategories)
        {
            List<RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.OptionGroup> openDeliveryOptionGroupList = new List<RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.OptionGroup>();
            foreach (DeliveryAppsCategory deliveryAppscategory in deliveryAppscategories)
            {
                deliveryAppscategory.Items.ForEach(delegate (DeliveryAppsItem item)
                {
                    if (item.Groups != null)
                    {
                        item.Groups.ForEach(delegate (DeliveryAppsItemOptionGroup group)
                        {
                            if (group.Options != null && group.Options.Any())
                            {
                                RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.OptionGroup openDeliveryOptionGroup = new RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.OptionGroup();
                                openDeliveryOptionGroup.id = group.OptionGroupGuid(installAttributes.ClientId).ToString();
                                openDeliveryOptionGroup.index = group.Sequence;
                                openDeliveryOptionGroup.name = group.Name;
                                openDeliveryOptionGroup.description = (!string.IsNullOrEmpty(group.Description) ? group.Description : group.Name);
                                // externalCode is the local group id, not the Guid used for id.
                                openDeliveryOptionGroup.externalCode = group.DeliveryAppsItemOptionGroupID.ToString();
                                openDeliveryOptionGroup.status = (group.IsActive ? "AVAILABLE" : "UNAVAILABLE");
                                group.GetPartnerData(_account.Partner);
                                // The allowed selection range is copied from the group's minimum
                                // and maximum quantities.
                                openDeliveryOptionGroup.minPermitted = group.MinimumQuantity;
                                openDeliveryOptionGroup.maxPermitted = group.MaximumQuantity;
                                openDeliveryOptionGroup.options = new List<Models.Partners.DeliveryApps.OpenDelivery.Option>();
                                group.Options.ForEach(delegate (DeliveryAppsItemOption option)
                                {
                                    if (group.Options != null && group.Options.Any())
                                    {
                                        int index = option.PartnersData.FindIndex((DeliveryAppsItemOptionPartnerData itemPartner) => itemPartner.Partner == _account.Partner);
                                        // Uses the same inclusion rule as ItemCreate, so every
                                        // option listed here has a matching item emitted there.
                                        if (index <= -1 || option.PartnersData[index].IsActive)
                                        {
                                            Models.Partners.DeliveryApps.OpenDelivery.Option openDeliveryOption = new Models.Partners.DeliveryApps.OpenDelivery.Option();
                                            openDeliveryOption.id = option.OptionGuid(installAttributes.ClientId).ToString();
                                            // itemId is the option's own Guid, which ItemCreate
                                            // emitted as an item id.
                                            openDeliveryOption.itemId = openDeliveryOption.id;
                                            openDeliveryOption.price = new Models.Partners.DeliveryApps.OpenDelivery.Price();
                                            // Uses the same price fallback as ItemOfferCreate,
                                            // applied to the option's values for partnerEnum.
                                            openDeliveryOption.price.value = ((GetValue(option, partnerEnum) <= 0m) ? GetOriginalValue(option, partnerEnum) : GetValue(option, partnerEnum));
                                            openDeliveryOption.price.originalValue = ((GetOriginalValue(option, partnerEnum) <= 0m) ? GetValue(option, partnerEnum) : GetOriginalValue(option, partnerEnum));
                                            openDeliveryOption.price.currency = "BRL";
                                            // Each option can be chosen up to the group's maximum
                                            // quantity.
                                            openDeliveryOption.maxPermitted = group.MaximumQuantity;
                                            openDeliveryOptionGroup.options.Add(openDeliveryOption);
                                        }
                                    }
                                });
                                openDeliveryOptionGroupList.Add(openDeliveryOptionGroup);
                            }
                        });
                    }
                });
            }
            return openDeliveryOptionGroupList;
        }

        /// <summary>
        /// Produces a single availability with a per-partner Guid. Each active time period becomes
        /// one hour entry, the same periods ServiceCreate uses for its week hours.
        /// </summary>
        protected List<RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.Availability> AvailabilityCreate()
        {
            RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.Availability availability = new RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.Availability();
            List<RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.Availability> list = new List<RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.Availability>();
            availability.hours = new List<Hour>();
            availability.id = GeneratorAccountGuid(_account.Partner, ServiceType.Availability).ToString();
            if (_account.TimePeriods != null)
            {
                _account.TimePeriods.Where((TimePeriods x) => x.Active).ToList().ForEach(delegate (TimePeriods period)
                {
                    Hour hour = new Hour();
                    hour.dayOfWeek = new List<string>();
                    hour.dayOfWeek.Add(period.DayOfWeek);
                    hour.timePeriods = new Timeperiods();
                    // Like ServiceCreate, this converts to UTC before adding the literal "Z"
                    // suffix. StartTime and EndTime must match
                    // "yyyy-MM-ddTHH:mm:ss.fff" exactly, or ParseExact throws and the whole
                    // company build stops.
                    hour.timePeriods.startTime = DateTime.ParseExact(period.StartTime, "yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.CurrentCulture).ToUniversalTime().ToString("HH:mm:ss.000Z");
                    hour.timePeriods.endTime = DateTime.ParseExact(period.EndTime, "yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.CurrentCulture).ToUniversalTime().ToString("HH:mm:ss.000Z");
                    availability.hours.Add(hour);
                });
            }
            list.Add(availability);
            return list;
        }

        public override void CompanyNotifiction()
        {
            // Authenticates first, then posts an empty object to the merchant update endpoint,
            // with no catalog data.
            Auth();
            object request = new { };
            this.SendCompanyUpdatedInfo(request);
        }

        /// <summary>
        /// Rebuilds the company, which also saves the address and account, then sends only its
        /// services and its availabilities as two separate notifications.
        /// </summary>
        public override void CompanyUpdate()
        {
            Auth();
            RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.Company company = OpenDeliveryCompanyGet();
            Notifiction<List<Service>> serviceNotification = new Notifiction<List<Service>>("AVAILABLE", "SERVICE", company.services);
            this.SendCompanyUpdatedInfo(serviceNotification);
            Notifiction<List<Availability>> availabilityNotification = new Notifiction<List<Availability>>("AVAILABLE", "AVAILABILITY", company.availabilities);
            this.SendCompanyUpdatedInfo(availabilityNotification);
        }

        public override void MenuUpdate()
        {
            Auth();
            RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.Company company = OpenDeliveryCompanyGet();
            // The catalog goes out in six posts in a fixed order: menu, categories, items, item
            // offers, option groups, then options.
            Notifiction<List<RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.Menu>> menuNotification = new Notifiction<List<RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.Menu>>("AVAILABLE", "MENU", company.menus);
            this.SendCompanyUpdatedInfo(menuNotification);
            Notifiction<List<Category>> categoryNotification = new Notifiction<List<Category>>("AVAILABLE", "CATEGORY", company.categories);
            this.SendCompanyUpdatedInfo(categoryNotification);
            Notifiction<List<Models.Partners.DeliveryApps.OpenDelivery.Item>> itemNotification = new Notifiction<List<Models.Partners.DeliveryApps.OpenDelivery.Item>>("AVAILABLE", "ITEM", company.items);
            this.SendCompanyUpdatedInfo(itemNotification);
            Notifiction<List<Models.Partners.DeliveryApps.OpenDelivery.Itemoffer>> itemOfferNotification = new Notifiction<List<Models.Partners.DeliveryApps.OpenDelivery.Itemoffer>>("AVAILABLE", "ITEM_OFFER", company.itemOffers);
            this.SendCompanyUpdatedInfo(itemOfferNotification);
            Notifiction<List<RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.OptionGroup>> optionGroupNotification = new Notifiction<List<RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.OptionGroup>>("AVAILABLE", "OPTION_GROUP", company.optionGroups);
            this.SendCompanyUpdatedInfo(optionGroupNotification);
            // Options are not stored on the company by themselves, so they are collected from
            // every option group in group order.
            Notifiction<List<RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.Option>> optionNotification = new Notifiction<List<RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.Option>>("AVAILABLE", "OPTION", company.optionGroups.SelectMany((RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.OptionGroup x) => x.options).ToList());
            this.SendCompanyUpdatedInfo(optionNotification);
        }

        private void SendCompanyUpdatedInfo(object obj)
        {
            // Every company and catalog notification goes to this one endpoint and differs only in
            // its body.
            GetResponseAPI<bool, object>("v1/merchantUpdate", Method.Post, obj, "Ocorreu um erro ao enviar dados da loja");
        }

        protected Guid GeneratorAccountGuid(PartnersEnum partner, ServiceType serviceType)
        {
            // Builds a deterministic Guid from the client id, the partner's numeric value and the
            // service type, with the last eight bytes zero, so the same inputs give the same id on
            // every build. For example, client id 5, partner value 7 and service type value 2 give
            // 00000005-0007-0002-0000-000000000000.
            return new Guid(installAttributes.ClientId, (short)partner, (short)serviceType, new byte[8]);
        }

        protected virtual string getEventURL()
        {
            // Each partner gets the same four event types in a different query form: a comma list,
            // a percent-encoded JSON array, or a repeated eventType parameter. Any other partner
            // uses the comma list.
            switch (_account.Partner)
            {
                case PartnersEnum.OpenDeliveryPedePronto:
                    return "v1/events:polling?eventType=CANCELLED,CANCELLATION_REQUEST_DENIED,ORDER_CANCELLATION_REQUEST,CREATED";
                case PartnersEnum.OpenDeliveryDeliveryLab:
                    return "v1/events:polling?eventType=%5B%22CREATED%22,%20%22CANCELLED%22,%20%22CANCELLATION_REQUEST_DENIED%22,%20%22ORDER_CANCELLATION_REQUEST%22%5D";
                case PartnersEnum.OpenDeliveryAppJusto:
                    return "v1/events:polling?eventType=CREATED&eventType=CANCELLED&eventType=CANCELLATION_REQUEST_DENIED&eventType=ORDER_CANCELLATION_REQUEST";
                default:
                    return "v1/events:polling?eventType=CANCELLED,CANCELLATION_REQUEST_DENIED,ORDER_CANCELLATION_REQUEST,CREATED";
            }
        }

        /// <summary>
        /// Polls only while the merchant is open, meaning the stored Merchant.IsOpen, or IsActive
        /// when no Merchant exists. A paused merchant makes no request. The method returns null,
        /// not an empty list, when paused or when no events come back.
        /// </summary>
        public override List<DeliveryAppsOrderEvent> OrderEventList()
        {
            if (_account.Merchant?.IsOpen ?? _account.IsActive)
            {
                Auth();
                // This merchant Guid is the same value that forms the suffix of company.id in
                // OpenDeliveryCompanyGet.
                string text = GeneratorAccountGuid(_account.Partner, ServiceType.Merchant).ToString();
                // The authorization header is built here from the token Auth has just refreshed,
                // with a lowercase "bearer" capitalized.
                Dictionary<string, string> headers = new Dictionary<string, string>
            {
                { "x-polling-merchants", text },
                { "authorization", _account.Token.Replace("bearer", "Bearer") }
            };
                List<RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.OrderEvent> list = GetResponseAPI<List<RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.OrderEvent>, string>(getEventURL(), Method.Get, null, ERROR_ORDER_NEW, headers);
                if (list != null && list.Count > 0)
                {
                    List<DeliveryAppsOrderEvent> deliveryAppsOrderEvents = new List<DeliveryAppsOrderEvent>();
                    foreach (RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.OrderEvent item in list)
                    {
                        DeliveryAppsOrderEvent deliveryAppsOrderEvent = new DeliveryAppsOrderEvent();
                        deliveryAppsOrderEvent.Id = item.eventId;
                        deliveryAppsOrderEvent.OrderId = item.orderId;
                        // Converts the partner event type to a local status, with PlacedOrder
                        // passed as the first argument.
                        deliveryAppsOrderEvent.Status = global::RalsaZo.Models.Partners.DeliveryApps.DeliveryAppsOrderStatusEnumExtension.From(DeliveryAppsOrderStatusEnum.PlacedOrder, partnerEnum, item.eventType);
                        deliveryAppsOrderEvent.PartnerStatus = item.eventType;
                        // createdAt goes through Convert.ToDateTime and is then converted to UTC.
                        deliveryAppsOrderEvent.Created = Convert.ToDateTime(item.createdAt).ToUniversalTime();
                        // An event whose type maps to Undefined is logged with its full JSON but
                        // still returned with the others.
                        if (deliveryAppsOrderEvent.Status == DeliveryAppsOrderStatusEnum.Undefined)
                        {
                            logger.WriteError(null, "Invalid Event Type: " + item.eventType, "Order Event: " + JsonHelper.Serialize(item), MethodBase.GetCurrentMethod());
                        }
                        deliveryAppsOrderEvents.Add(deliveryAppsOrderEvent);
                    }
                    return deliveryAppsOrderEvents;
                }
            }
            return null;
        }

        /// <summary>
        /// Fetches the full order behind the event and stores its raw JSON as a partner
        /// transaction. It then maps totals, fees, schedule, delivery way, customer, address,
        /// items, payments and vouchers into the ERP order.
        /// </summary>
        public override DeliveryAppsOrder GetDeliveryAppsOrder(DeliveryAppsOrderEvent orderEvent)
        {
            RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.Order order = OrderGet<RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.Order>(orderEvent.OrderId);
            // The raw payload is saved before mapping, so it is kept even if a later step throws.
            SavePartnerTransaction(order.id, partnerEnum, "PlacedOrder", JsonHelper.Serialize(order));
            DeliveryAppsOrder deliveryAppsOrder = new DeliveryAppsOrder();
            deliveryAppsOrder.DeliveryAddress = new DeliveryAppsOrderAddress();
            deliveryAppsOrder.EventExternalCode = orderEvent.Id;
            deliveryAppsOrder.PartnerID = _account.Partner;
            deliveryAppsOrder.Status = DeliveryAppsOrderStatusEnum.PlacedOrder;
            deliveryAppsOrder.OrderExternalCode = order.id;
            deliveryAppsOrder.CreatedAt = order.createdAt;
            deliveryAppsOrder.Observations = order.extraInfo;
            decimal subTotal;
            // The subtotal prefers the order's itemsPrice. Without it, the items' totalPrice
            // values are summed, for example 12.50 and 7.50 give 20.00.
            if (order.total.itemsPrice != null)
            {
                subTotal = order.total.itemsPrice.value;
            }
            else
            {
                subTotal = order.items.Sum((RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.ItemOrder x) => x.totalPrice.value);
            }
            deliveryAppsOrder.SubTotal = subTotal;
            deliveryAppsOrder.TotalOrder = order.total.orderAmount.value;
            // order.total.discount must be present. Vouchers may later add to Discount.
            deliveryAppsOrder.Discount = order.total.discount.value;
            if (order.otherFees != null)
            {
                // DELIVERY_FEE replaces DeliveryFee, so with two such fees the last one counts.
                // SERVICE_FEE and TIP add to AdditionalFees. For example, fees of 5, 2 and 3 of
                // those types give DeliveryFee 5 and add 5 to AdditionalFees. Matching ignores
                // case, and other or null types are skipped.
                order.otherFees.ForEach(delegate (Otherfee fee)
                {
                    if (fee.type?.Equals("DELIVERY_FEE", StringComparison.CurrentCultureIgnoreCase) ?? false)
                    {
                        deliveryAppsOrder.DeliveryFee = fee.price.value;
                    }
                    if (fee.type?.Equals("SERVICE_FEE", StringComparison.CurrentCultureIgnoreCase) ?? false)
                    {
                        deliveryAppsOrder.AdditionalFees += fee.price.value;
                    }
                    if (fee.type?.Equals("TIP", StringComparison.CurrentCultureIgnoreCase) ?? false)
                    {
                        deliveryAppsOrder.AdditionalFees += fee.price.value;
                    }
                });
            }
            string deliveryWay;
            // The delivery way comes from delivery.deliveredBy first, then takeout.mode, and only
            // then the order type.
            if (order.delivery?.deliveredBy != null || order.takeout?.mode != null)
            {
                string orDefault = order.delivery?.deliveredBy ?? order.takeout?.mode;
                deliveryWay = orDefault;
            }
            else
            {
                deliveryWay = order.type;
            }


            // One partner marks scheduled orders with orderTiming "SCHEDULED". For it, both dates
            // pass through a format-then-parse step, and for a scheduled order CreatedAt becomes
            // the local time of receipt.
            if (partnerEnum == PartnersEnum.OpenDeliveryAppJusto)
            {
                deliveryAppsOrder.IsScheduled = (order.orderTiming == "SCHEDULED");
                if (deliveryAppsOrder.IsScheduled)
                {
                    RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.Delivery delivery = order.delivery;
                    // Formatting adds a literal "Z" without converting the value. DateTime.Parse
                    // then reads the clock time as UTC and returns it as local time, so 15:00
                    // becomes 12:00 at UTC-3. Without a delivery block the string is null and
                    // Parse throws.
                    string utcString = delivery?.estimatedDeliveryDateTime.ToString("yyyy-MM-ddTHH:mm:ss.000Z");
                    DateTime value = DateTime.Parse(utcString, new System.Globalization.CultureInfo("pt-BR"));
                    deliveryAppsOrder.ScheduledDateTime = value;
                    deliveryAppsOrder.CreatedAt = DateTime.Now;
                }
                else
                {
                    // Applies the same UTC-to-local reading to createdAt for immediate orders, for
                    // example 15:00 becomes 12:00 at UTC-3.
                    DateTime createdAt = DateTime.Parse(order.createdAt.ToString("yyyy-MM-ddTHH:mm:ss.000Z"), new System.Globalization.CultureInfo("pt-BR"));
                    deliveryAppsOrder.CreatedAt = createdAt;
                    deliveryAppsOrder.ScheduledDateTime = null;
                }
            }
            else
            {
                // Other partners count an order as scheduled when the estimated delivery is more
                // than one hour ahead. At 13:00, an estimate of 14:30 is scheduled and 13:45 is
                // not. A missing delivery compares now with now plus one hour and is not
                // scheduled.
                deliveryAppsOrder.IsScheduled = ((order.delivery?.estimatedDeliveryDateTime ?? DateTime.Now) > DateTime.Now.AddHours(1.0));
                deliveryAppsOrder.ScheduledDateTime = (deliveryAppsOrder.IsScheduled ? order.delivery?.estimatedDeliveryDateTime : null);
                
            }

            deliveryAppsOrder.DeliveryWay = DeliveryAppsDeliveryEnumExtension.From(DeliveryAppsDeliveryEnum.Undefined, _account.Partner, deliveryWay);
            deliveryAppsOrder.Customer = AddDeliveryAppsOrderCustumer(order.customer);
            // Without a delivery address, the empty address created at the start of the method
            // stays on the order.
            if (order.delivery?.deliveryAddress != null)
            {
                deliveryAppsOrder.DeliveryAddress = AddDeliveryAppsOrderDeliveryAddress(order.delivery.deliveryAddress);
            }
            // Payments must be set before the vouchers are processed, because the voucher step adds
            // to the Payment list built here.
            deliveryAppsOrder.Items = AddDeliveryAppsOrderItems(order.items);
            deliveryAppsOrder.Payment = AddDeliveryAppsOrderPayment(order.payments);
            deliveryAppsOrder.Voucher = AddDeliveryAppsOrderBenefits(order.discounts, deliveryAppsOrder);
            return deliveryAppsOrder;
        }

        /// <summary>
        /// The customer and its phone must both be non-null, because phone.number is read directly.
        /// </summary>
        public DeliveryAppsOrderCustomer AddDeliveryAppsOrderCustumer(RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.Customer custumer)
        {
            return new DeliveryAppsOrderCustomer
            {
                CustomerId = custumer.id,
                Name = custumer.name,
                TaxPayerIdentificationNumber = custumer.documentNumber,
                Phone = custumer.phone.number,
                OrdersCountOnRestaurant = custumer.ordersCountOnMerchant
            };
        }

        /// <summary>
        /// Fields that can arrive under two names are read from district, street and number first,
        /// and from neighborhood, streetName and streetNumber second.
        /// </summary>
        public DeliveryAppsOrderAddress AddDeliveryAppsOrderDeliveryAddress(RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.DeliveryAddress address)
        {
            // Missing coordinates are replaced with a new empty object before they are read, so
            // such an order is imported with default coordinates.
            address.coordinates = address.coordinates ?? new RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.Coordinates();
            // FormattedAddress uses the same fallbacks in the form "street number, district", for
            // example "Rua A 10, Centro".
            return new DeliveryAppsOrderAddress
            {
                Country = (address.country ?? ""),
                State = (address.state ?? ""),
                City = (address.city ?? ""),
                Coordinates = new DeliveryAddressCoordinates
                {
                    Latitude = address.coordinates.latitude.ToString(),
                    Longitude = address.coordinates.longitude.ToString()
                },
                Neighborhood = (address?.district ?? address.neighborhood),
                StreetName = (address?.street ?? address.streetName),
                StreetNumber = (address?.number ?? address.streetNumber),
                Complement = ((_account.Partner != PartnersEnum.OpenDeliveryPedePronto || _account.Partner != PartnersEnum.OpenDeliveryDeliveryLab || _account.Partner != PartnersEnum.OpenDeliveryAppJusto) ? address.complement : address.complement),
                Reference = address.reference,
                PostalCode = address.postalCode,
                FormattedAddress = $"{address.street ?? address.streetName} {address.number ?? address.streetNumber}, {address.district ?? address.neighborhood}"
            };
        }

        /// <summary>
        /// Copies each order item and its options one to one. externalCode fills all three code
        /// fields of an item. Every item and option must carry unitPrice and totalPrice.
        /// </summary>
        public List<DeliveryAppsOrderItem> AddDeliveryAppsOrderItems(List<RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.ItemOrder> items)
        {
            List<DeliveryAppsOrderItem> list = new List<DeliveryAppsOrderItem>();
            items.ForEach(delegate (RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.ItemOrder item)
            {
                DeliveryAppsOrderItem deliveryAppsOrderItem = new DeliveryAppsOrderItem();
                deliveryAppsOrderItem.OrderItemId = item.id;
                deliveryAppsOrderItem.OrderItemName = item.name;
                deliveryAppsOrderItem.OrderItemQuantity = item.quantity;
                deliveryAppsOrderItem.OrderItemPrice = item.unitPrice.value;
                deliveryAppsOrderItem.OrderItemTotalPrice = item.totalPrice.value;
                deliveryAppsOrderItem.OrderItemObservations = item.specialInstructions;
                deliveryAppsOrderItem.OrderItemExternalCodePartner = item.externalCode;
                deliveryAppsOrderItem.OrderItemExternalCode = item.externalCode;
                deliveryAppsOrderItem.EAN = item.ean;
                deliveryAppsOrderItem.ExternalCode = item.externalCode;
                deliveryAppsOrderItem.OrderItemSubItems = new List<DeliveryAppsOrderSubItem>();
                if (item.options != null && item.options.Count > 0)
                {
                    item.options.ForEach(delegate (OptionOrder option)
                    {
                        DeliveryAppsOrderSubItem deliveryAppsOrderSubItem = new DeliveryAppsOrderSubItem();
                        deliveryAppsOrderSubItem.OrderSubItemId = option.id;
                        deliveryAppsOrderSubItem.OrderSubItemName = option.name;
                        deliveryAppsOrderSubItem.OrderSubItemQuantity = option.quantity;
                        deliveryAppsOrderSubItem.OrderSubItemPrice = option.unitPrice.value;
                        deliveryAppsOrderSubItem.OrderSubItemTotalPrice = option.totalPrice.value;
                        deliveryAppsOrderSubItem.OrderSubItemObservations = option.specialInstructions;
                        deliveryAppsOrderSubItem.OrderSubItemExternalCodePartner = option.externalCode;
                        deliveryAppsOrderItem.OrderItemSubItems.Add(deliveryAppsOrderSubItem);
                    });
                }
                list.Add(deliveryAppsOrderItem);
            });
            return list;
        }

        /// <summary>
        /// Builds the voucher list and, as a side effect, adjusts deliveryAppsOrder. Cart vouchers
        /// with a marketplace share become a prepaid payment, other cart vouchers raise Discount,
        /// and delivery-fee vouchers lower DeliveryFee. Returns null when there are no discounts.
        /// Payment must already be built and sponsorshipValues must be non-null.
        /// </summary>
        public List<DeliveryAppsOrderVoucher> AddDeliveryAppsOrderBenefits(List<RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.DiscountOrder> benefits, DeliveryAppsOrder deliveryAppsOrder)
        {
            if (benefits == null || benefits.Count < 1)
            {
                return null;
            }
            List<DeliveryAppsOrderVoucher> list = new List<DeliveryAppsOrderVoucher>();
            foreach (RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.DiscountOrder benefit in benefits)
            {
                DeliveryAppsOrderVoucher deliveryAppsOrderVoucher = new DeliveryAppsOrderVoucher();
                deliveryAppsOrderVoucher.Value = benefit.amount.value;
                deliveryAppsOrderVoucher.Target = benefit.target;
                deliveryAppsOrderVoucher.Sponsor = new VoucherSponsorShipValues();
                // Sponsor shares are summed by name. MARKETPLACE counts toward PARTNER, and names
                // other than the two handled below are ignored.
                foreach (SponsorShipValue sponsorshipValue in benefit.sponsorshipValues)
                {
                    switch (sponsorshipValue.name)
                    {
                        case "MARKETPLACE":
                            deliveryAppsOrderVoucher.Sponsor.PARTNER += sponsorshipValue.amount.value;
                            break;
                        case "MERCHANT":
                            deliveryAppsOrderVoucher.Sponsor.MERCHANT += sponsorshipValue.amount.value;
                            break;
                    }
                }
                switch (deliveryAppsOrderVoucher.Target)
                {
                    case "CART":
                        // Any marketplace share turns the whole voucher value into a payment. A
                        // cart voucher of 10 split 6 marketplace and 4 merchant adds a prepaid
                        // VOUCHER payment of 10 with code "2" and leaves Discount as it is. A
                        // voucher of 10 funded only by the merchant adds 10 to Discount instead.
                        if (deliveryAppsOrderVoucher.Sponsor.PARTNER > 0m)
                        {
                            DeliveryAppsOrderPayment deliveryAppsOrderPayment = new DeliveryAppsOrderPayment();
                            deliveryAppsOrderPayment.PrePaid = true;
                            deliveryAppsOrderPayment.Name = "VOUCHER";
                            deliveryAppsOrderPayment.Code = "2";
                            deliveryAppsOrderPayment.Value = deliveryAppsOrderVoucher.Value;
                            deliveryAppsOrder.Payment.Add(deliveryAppsOrderPayment);
                        }
                        else
                        {
                            deliveryAppsOrder.Discount += deliveryAppsOrderVoucher.Value;
                        }
                        break;
                    case "DELIVERY_FEE":
                        // A delivery fee of 8 with a voucher of 3 becomes 5. Vouchers with other
                        // targets are only recorded in the returned list.
                        deliveryAppsOrder.DeliveryFee -= deliveryAppsOrderVoucher.Value;
                        break;
                }
                list.Add(deliveryAppsOrderVoucher);
            }
            return list;
        }

        /// <summary>
        /// Translates each method name through PaymentMethod, then assigns a local code. Prepaid
        /// orders get the account's PaymentTypeID, and the others are matched against the partner's
        /// configured payment types.
        /// </summary>
        public List<DeliveryAppsOrderPayment> AddDeliveryAppsOrderPayment(RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.Payments payments)
        {
            List<DeliveryAppsPaymentType> paymentTypes = null;
            List<DeliveryAppsOrderPayment> orderPayments = new List<DeliveryAppsOrderPayment>();
            foreach (RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.Method method in payments.methods)
            {
                DeliveryAppsOrderPayment paymentOrder = new DeliveryAppsOrderPayment();
                paymentOrder.Name = PaymentMethod(method.method);
                paymentOrder.Value = method.value;
                paymentOrder.ChangeFor = method.changeFor;
                // Prepaid status is decided once for the whole order, not per method. Prepaid 50
                // with pending 0 marks every method prepaid, while prepaid 30 with pending 20
                // marks none.
                paymentOrder.PrePaid = (payments.prepaid != 0m && payments.pending == 0m);
                paymentOrder.Transaction = null;
                paymentOrder.Issuer = null;
                paymentOrder.AuthorizationCode = null;
                // A prepaid method gets the account's payment type id. Only the others read the
                // payment types.
                if (paymentOrder.PrePaid)
                {
                    paymentOrder.Code = _account.PaymentTypeID.ToString();
                    orderPayments.Add(paymentOrder);
                    continue;
                }
                // The payment type list is loaded at most once per call, and only when a
                // non-prepaid method appears.
                if (paymentTypes == null)
                {
                    paymentTypes = new DeliveryAppsBusiness(installAttributes, logger).PaymentTypeList(_account.Partner);
                }
                DeliveryAppsPaymentType deliveryAppsPaymentType = paymentTypes.FirstOrDefault((DeliveryAppsPaymentType pt) => pt.PartnerPaymentTypeID?.Equals(paymentOrder.Name, StringComparison.CurrentCultureIgnoreCase) ?? false);
                // A method with no matching PartnerPaymentTypeID gets code "1" and a null Name,
                // because Name is replaced by the matched type's name. A match named "credito
                // loja" gives "CREDITO LOJA".
                paymentOrder.Code = ((deliveryAppsPaymentType == null) ? "1" : deliveryAppsPaymentType.PaymentTypeID.ToString());
                paymentOrder.Name = deliveryAppsPaymentType?.PartnerPaymentTypeName?.ToUpper();
                orderPayments.Add(paymentOrder);
            }
            return orderPayments;
        }

        /// <summary>
        /// Maps the partner's method code, compared in upper case, to the local name that payment
        /// types are matched by. Unknown codes, REDEEM and OTHER all map to "OUTROS". A null method
        /// throws on ToUpper.
        /// </summary>
        private string PaymentMethod(string method)
        {
            method = method.ToUpper();
            switch (method)
            {
                case "CREDIT":
                    return "CREDITO";
                case "DEBIT":
                    return "DEBITO";
                case "MEAL_VOUCHER":
                    return "VALE_REFEIÇÃO";
                case "FOOD_VOUCHER":
                    return "VALE_ALIMENTAÇÃO";
                case "DIGITAL_WALLET":
                    return "CARTEIRA_DIGITAL";
                case "PIX":
                    return "PIX";
                case "CASH":
                    return "DINHEIRO";
                case "CREDIT_DEBIT":
                    return "CREDITO_DEBITO";
                case "COUPON":
                    return "CUPOM";
                case "REDEEM":
                    return "OUTROS";
                case "PREPAID_REDEEM":
                    return "PAGO_PELO_APP";
                case "OTHER":
                    return "OUTROS";
                default:
                    return "OUTROS";
            }
        }

        /// <summary>
        /// Refreshes the token if it has expired, then fetches the order by its partner id.
        /// </summary>
        protected override T OrderGet<T>(string reference)
        {
            Auth();
            return GetResponseAPI<T, string>("v1/orders/" + reference, Method.Get, null, ERROR_ORDER_DETAIL);
        }

        /// <summary>
        /// Acknowledges one event by posting a one-element list with its event id, order id and
        /// partner event type. A failure is reported with the ERROR_AUTH message.
        /// </summary>
        protected override void OrderAcknowledgment(DeliveryAppsOrderStatus status)
        {
            Auth();
            List<object> list = new List<object>();
            list.Add(new
            {
                id = status.EventExternalCode,
                orderId = status.OrderExternalCode,
                eventType = status.PartnerStatus
            });
            GetResponseAPI<bool, List<object>>("v1/events/acknowledgment", Method.Post, list, ERROR_AUTH);
        }

        /// <summary>
        /// Confirms the order, sending the event id as orderExternalCode. It doesn't call Auth
        /// itself and uses the token already held on the account.
        /// </summary>
        protected override void OrderConfirmation(DeliveryAppsOrderStatus status)
        {
            RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.OrderConfirm request = new Models.Partners.DeliveryApps.OpenDelivery.OrderConfirm();
            request.createdAt = status.CreatedAt;
            request.orderExternalCode = status.EventExternalCode;
            request.reason = "";
           GetResponseAPI<bool, RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.OrderConfirm>("v1/orders/" + status.OrderExternalCode + "/confirm", Method.Post, request, ERROR_ORDER_STATUS);
        }

        /// <summary>
        /// Posts with no body and without calling Auth, as OrderDispatch also does.
        /// </summary>
        protected override void OrderReadyPickup(DeliveryAppsOrderStatus status)
        {
            GetResponseAPI<bool, string>("v1/orders/" + status.OrderExternalCode + "/readyForPickup", Method.Post, null, ERROR_ORDER_STATUS);
        }

        protected override void OrderDispatch(DeliveryAppsOrderStatus status)
        {
            GetResponseAPI<bool, string>("v1/orders/" + status.OrderExternalCode + "/dispatch", Method.Post, null, ERROR_ORDER_STATUS);
        }

        /// <summary>
        /// Conclusion is not reported to the partner.
        /// </summary>
        protected override void OrderConcluded(DeliveryAppsOrderStatus status)
        {
        }

        /// <summary>
        /// Rejection goes through the cancellation request, so it uses the same fallback reason and
        /// code.
        /// </summary>
        protected override void OrderRejection(DeliveryAppsOrderStatus status)
        {
            OrderCancellationRequest(status);
        }

        /// <summary>
        /// A missing reason or code falls back to a generic operational problem and
        /// "SYSTEMIC_ISSUES", and the mode is set to MANUAL.
        /// </summary>
        protected override void OrderCancellationRequest(DeliveryAppsOrderStatus status)
        {
            CancelationRequest request = new CancelationRequest();
            request.reason = (!string.IsNullOrEmpty(status.RejectionReason) ? status.RejectionReason : "Problema operacional");
            request.mode = "MANUAL";
            request.code = (!string.IsNullOrEmpty(status.RejectionCode) ? status.RejectionCode : "SYSTEMIC_ISSUES");
            GetResponseAPI<bool, CancelationRequest>("v1/orders/" + status.OrderExternalCode + "/requestCancellation", Method.Post, request, ERROR_ORDER_STATUS);
        }


        protected override void OrderConsumerCancellationAccepted(DeliveryAppsOrderStatus status)
        {
            GetResponseAPI<bool, string>("v1/orders/" + status.OrderExternalCode + "/acceptCancellation", Method.Post, null, ERROR_ORDER_STATUS);
        }

        /// <summary>
        /// Denial falls back to "DISH_ALREADY_DONE" with its matching reason when none is given. No
        /// mode is set here.
        /// </summary>
        protected override void OrderConsumerCancellationDenied(DeliveryAppsOrderStatus status)
        {
            RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.CancelationRequest request = new RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.CancelationRequest();
            request.reason = (!string.IsNullOrEmpty(status.RejectionReason) ? status.RejectionReason : "Prato já foi feito");
            request.code = (!string.IsNullOrEmpty(status.RejectionCode) ? status.RejectionCode : "DISH_ALREADY_DONE");
            GetResponseAPI<bool, RalsaZo.Models.Partners.DeliveryApps.OpenDelivery.CancelationRequest>("v1/orders/" + status.OrderExternalCode + "/denyCancellation", Method.Post, request, ERROR_ORDER_STATUS);
        }

        /// <summary>
        /// Integration sends nothing to the partner.
        /// </summary>
        protected override void OrderIntegration(DeliveryAppsOrderStatus status)
        {
        }

        /// <summary>
        /// The menu and partialCategory arguments are not read. OpenDeliveryCompanyGet rebuilds the
        /// catalog from local data and saves the address and account, and then only an empty
        /// company notification is posted.
        /// </summary>
        public override void SyncMenuToPartner(List<DeliveryAppsCategory> menu, DeliveryAppsCategory partialCategory = null)
        {
            Auth();
            this.OpenDeliveryCompanyGet();
            this.CompanyNotifiction();
        }

        /// <summary>
        /// Includes a category when any of its items has partner data for this account's partner,
        /// active or not. Per-item activity is filtered later by the Create methods.
        /// </summary>
        private List<DeliveryAppsCategory> PrepareMenuPartner(List<DeliveryAppsCategory> deliveryAppscategories)
        {
            List<DeliveryAppsCategory> list = new List<DeliveryAppsCategory>();
            foreach (DeliveryAppsCategory deliveryAppscategory in deliveryAppscategories)
            {
                if (deliveryAppscategory.Items.Exists((DeliveryAppsItem x) => x.PartnersData.Any((DeliveryAppsItemPartnerData y) => y.Partner == _account.Partner)))
                {
                    list.Add(deliveryAppscategory);
                }
            }
            return list;
        }

        /// <summary>
        /// Uses the token URL when Authentication is set and the API URL otherwise. Unless skipAuth
        /// is set, the account token must be non-null, because Replace is called on it.
        /// </summary>
        protected override RestClient GetApiClient(bool skipType = false, bool skipAuth = false, bool Authentication = false)
        {
            string baseUrl = _config.Url;
            if (Authentication)
            {
                baseUrl = _config.UrlAuthorization;
            }
            RestClient restClient = new RestClient(baseUrl);
            if (!skipAuth)
            {
                // Replace is case-sensitive and changes every lowercase "bearer", so "bearer abc"
                // becomes "Bearer abc".
                restClient.AddDefaultHeader("authorization", _account.Token.Replace("bearer", "Bearer"));
            }
            if (!skipType)
            {
                restClient.AddDefaultHeader("Content-Type", "application/json");
            }
            return restClient;
        }

        /// <summary>
        /// Records a raw partner payload under a fresh Guid TransactionID. TransactionCpfCnpj
        /// receives the message, then " - Data: " and a yyyy-MM-dd HH:mm local timestamp with a
        /// trailing space.
        /// </summary>
        private void SavePartnerTransaction(string externalReference, PartnersEnum partner, string message, string jsonMessage)
        {
            PartnerTransaction partnerTransaction = new PartnerTransaction();
            partnerTransaction.TransactionID = Guid.NewGuid().ToString();
            partnerTransaction.ExternalReference = externalReference;
            partnerTransaction.PartnerID = partner;
            partnerTransaction.JsonResponse = jsonMessage;
            partnerTransaction.TransactionCpfCnpj = message + " - Data: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm ");
            new PartnerTransactionDataAccess(installAttributes, logger).Save(partnerTransaction);
        }
    }
}
